namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents an in app purchase request result.
    /// In-App Limitation : don't support consumable item.
    /// </summary>
    public interface IInAppPurchaseResult
    {
        /// <summary>
        /// Completes a pending consumable purchase that has been previously set using <see cref="GoogleMobileAds.Api.BannerView.SetPendingConsumable"/> or
        /// <see cref="GoogleMobileAds.Api.InterstitialAd.SetPendingConsumable"/>. You must call this method after delivering appropriate content
        /// and before calling either <see cref="GoogleMobileAds.Api.BannerView.LoadAd"/> or <see cref="GoogleMobileAds.Api.InterstitialAd.LoadAd"/>.
        /// </summary>
        void FinishPurchase();

        /// <summary>
        /// Gets the product id of the purchased item.
        /// </summary>
        /// <value>The product identifier.</value>
        string ProductId
        {
            // Only a getter is declared, so the product id cannot be changed through this
            // interface.
            get;
        }
    }
}
