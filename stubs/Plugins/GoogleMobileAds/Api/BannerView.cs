// Stand-in for the Google Mobile Ads plug-in's BannerView (the part src's copy lacks).
namespace GoogleMobileAds.Api
{
    using GoogleMobileAds.Common;

    /// <summary>
    /// A banner ad; the work is handed on to the client that GoogleMobileAdsClientFactory builds.
    /// </summary>
    public class BannerView : IAdListener
    {
        private IGoogleMobileAdsBannerClient client;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            client = GoogleMobileAdsClientFactory.GetGoogleMobileAdsBannerClient(this);
            client.CreateBannerView(adUnitId, adSize, position);
        }

        public void LoadAd(AdRequest request)
        {
            client.LoadAd(request);
        }

        public void Show()
        {
            client.ShowBannerView();
        }

        /// <summary>
        /// A loaded banner waits for Show, so nothing more is done here.
        /// </summary>
        void IAdListener.FireAdLoaded()
        {
        }
    }
}
