/*
 * Init loads an interstitial with adUnitId and shows it only from the AdLoaded handler, once
 * loading finishes; ShowBanner creates, loads and shows a bottom banner with the same adUnitId.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;

/// <summary>
/// AdMob広告の表示。マイページにインタースティシャル用とバナー用を一つずつ置き、
/// 広告ユニットIDはそれぞれインスペクタで設定する。
/// </summary>
public class AdMobManager : MonoBehaviour {

	[SerializeField] string adUnitId;	// 広告ユニットID

	private InterstitialAd interstitial;
	private BannerView bannerView;

	// インタースティシャル広告を読み込み、読み込めたら表示する
	public void Init(){
		// Each Init call replaces the held interstitial and subscribes the handler only to the new
		// one.
		interstitial = new InterstitialAd(adUnitId);
		interstitial.AdLoaded += OnInterstitialLoaded;
		interstitial.LoadAd(new AdRequest.Builder().Build());
	}

	private void OnInterstitialLoaded(object sender, EventArgs args){
		interstitial.Show();
	}

	// バナー広告を画面下に表示する
	public void ShowBanner(){
		bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);
		bannerView.LoadAd(new AdRequest.Builder().Build());
		bannerView.Show();
	}
}
