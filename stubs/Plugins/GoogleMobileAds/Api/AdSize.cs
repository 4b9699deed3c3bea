// Stand-in for the Google Mobile Ads plug-in's AdSize (the part src's copy lacks).
namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Size of a banner in dp.
    /// </summary>
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);

        private int width;
        private int height;

        public AdSize(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }
}
