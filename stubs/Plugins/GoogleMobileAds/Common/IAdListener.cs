// Stand-in for the Google Mobile Ads plug-in's IAdListener (the part src's copy lacks).
namespace GoogleMobileAds.Common
{
    // The ad events a client passes back to the API object that made it.
    internal interface IAdListener
    {
        void FireAdLoaded();
    }
}
