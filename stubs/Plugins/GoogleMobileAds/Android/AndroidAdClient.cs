// Stand-in for what the Google Mobile Ads plug-in's Android clients share. There is no ad service
// here: a client records what it was asked and answers every load as loaded.
namespace GoogleMobileAds.Android
{
    using GoogleMobileAds.Api;
    using GoogleMobileAds.Common;

    public abstract class AndroidAdClient
    {
        private IAdListener listener;

        public string AdUnitId { get; protected set; }
        public bool IsShown { get; protected set; }

        internal AndroidAdClient(IAdListener listener)
        {
            this.listener = listener;
        }

        public void LoadAd(AdRequest request)
        {
            listener.FireAdLoaded();
        }
    }
}
