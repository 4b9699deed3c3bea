namespace GoogleMobileAds.Common
{
    using GoogleMobileAds.Api;

    // This interface defines the functionality required of a Google Mobile Ads SDK
    // client that receives Ad Events.
    internal interface IGoogleMobileAdsBannerClient
    {
        /// <summary>
        /// Only this member takes a position, so placement is fixed when the banner is created.
        /// </summary>
        void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position);
        void LoadAd(AdRequest request);
        void ShowBannerView();
        void HideBannerView();
        void DestroyBannerView();
    }
}
