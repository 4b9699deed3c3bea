// Stand-in for the Google Mobile Ads plug-in's AdSize (the part src's copy lacks).
namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Size of a banner; there is no ad service here to read it.
    /// </summary>
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }
}
