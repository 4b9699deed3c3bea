// Stand-in for the Google Mobile Ads plug-in's InterstitialAd (the part src's copy lacks).
namespace GoogleMobileAds.Api
{
    using System;
    using GoogleMobileAds.Common;

    /// <summary>
    /// A full-screen ad; the work is handed on to the client that GoogleMobileAdsClientFactory
    /// builds, and AdLoaded tells when the ad can be shown.
    /// </summary>
    public class InterstitialAd : IAdListener
    {
        private IGoogleMobileAdsInterstitialClient client;

        public event EventHandler<EventArgs> AdLoaded;

        public InterstitialAd(string adUnitId)
        {
            client = GoogleMobileAdsClientFactory.GetGoogleMobileAdsInterstitialClient(this);
            client.CreateInterstitialAd(adUnitId);
        }

        public void LoadAd(AdRequest request)
        {
            client.LoadAd(request);
        }

        public void Show()
        {
            client.ShowInterstitial();
        }

        void IAdListener.FireAdLoaded()
        {
            if (AdLoaded != null)
            {
                AdLoaded(this, EventArgs.Empty);
            }
        }
    }
}
