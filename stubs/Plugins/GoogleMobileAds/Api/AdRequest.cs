// Stand-in for the Google Mobile Ads plug-in's AdRequest (the part src's copy lacks).
namespace GoogleMobileAds.Api
{
    /// <summary>
    /// A request for one ad; made only through its Builder. The stand-in ad service needs no
    /// targeting, so it carries none.
    /// </summary>
    public class AdRequest
    {
        private AdRequest()
        {
        }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }
}
