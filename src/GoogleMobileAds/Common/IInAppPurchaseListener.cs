namespace GoogleMobileAds.Common
{
    using GoogleMobileAds.Api;
    
    // This interface defines the functionality required of a Google Mobile Ads SDK
    // client that receives In-App purchase request
    internal interface IInAppPurchaseListener
    {
        /// <summary>
        /// These mirror the two IInAppPurchaseHandler methods, with matching parameters and return
        /// types.
        /// </summary>
        void FireOnInAppPurchaseFinished(IInAppPurchaseResult result);
        bool FireIsValidPurchase(string sku);
    }
}
