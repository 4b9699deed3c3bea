// Stand-in for the Google Mobile Ads plug-in's Android banner client: it records what it was asked
// (see AndroidAdClient) and logs when it is shown.
namespace GoogleMobileAds.Android
{
    using UnityEngine;
    using GoogleMobileAds.Api;
    using GoogleMobileAds.Common;

    public class AndroidBannerClient : AndroidAdClient, IGoogleMobileAdsBannerClient
    {
        /// <summary>
        /// The banner client made last, so what the game asked of it can be seen.
        /// </summary>
        public static AndroidBannerClient Last { get; private set; }

        internal AndroidBannerClient(IAdListener listener) : base(listener)
        {
            Last = this;
        }

        public void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            AdUnitId = adUnitId;
        }

        public void ShowBannerView()
        {
            IsShown = true;
            Debug.Log("AdMob banner shown: " + AdUnitId);
        }

        public void HideBannerView()
        {
            IsShown = false;
        }

        public void DestroyBannerView()
        {
            IsShown = false;
        }
    }
}
