// Stand-in for the Google Mobile Ads plug-in's IGoogleMobileAdsInterstitialClient (the part src's
// copy lacks).
namespace GoogleMobileAds.Common
{
    using GoogleMobileAds.Api;

    // This interface defines the functionality required of a Google Mobile Ads SDK
    // client that shows interstitial ads.
    internal interface IGoogleMobileAdsInterstitialClient
    {
        void CreateInterstitialAd(string adUnitId);
        void LoadAd(AdRequest request);
        void ShowInterstitial();
    }
}
