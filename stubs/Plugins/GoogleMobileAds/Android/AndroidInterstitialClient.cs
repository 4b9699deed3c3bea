// Stand-in for the Google Mobile Ads plug-in's Android interstitial client: it records what it was
// asked (see AndroidAdClient) and logs when it is shown.
namespace GoogleMobileAds.Android
{
    using UnityEngine;
    using GoogleMobileAds.Common;

    public class AndroidInterstitialClient : AndroidAdClient, IGoogleMobileAdsInterstitialClient
    {
        /// <summary>
        /// The interstitial client made last, so what the game asked of it can be seen.
        /// </summary>
        public static AndroidInterstitialClient Last { get; private set; }

        internal AndroidInterstitialClient(IAdListener listener) : base(listener)
        {
            Last = this;
        }

        public void CreateInterstitialAd(string adUnitId)
        {
            AdUnitId = adUnitId;
        }

        public void ShowInterstitial()
        {
            IsShown = true;
            Debug.Log("AdMob interstitial shown: " + AdUnitId);
        }
    }
}
