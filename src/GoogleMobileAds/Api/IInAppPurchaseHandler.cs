namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Android In App Purchase Handler
    /// </summary>
    public interface IInAppPurchaseHandler
    {
        /// <summary>
        /// This method is called to provide the client with an <see cref="IInAppPurchaseResult"/> object.
        /// </summary>
        /// <param name="result"><see cref="IInAppPurchaseResult"/>.</param>
        void OnInAppPurchaseFinished(IInAppPurchaseResult result);

        /// <summary>
        /// Return true if the product is a valid purchase, otherwise return false.
        /// </summary>
        /// <returns>Return true if the product is a valid purchase, otherwise return false.</returns>
        /// <param name="sku">Sku.</param>
        bool IsValidPurchase(string sku);

        /// <summary>
        /// Gets the android public key.
        /// If this value is null or white space, purchase signatures will not be verify.
        /// </summary>
        /// <value>The android public key.</value>
        string AndroidPublicKey
        {
            // Only a getter is declared, so callers can read the key but never set it through this
            // interface.
            get;
        }
    }
}
