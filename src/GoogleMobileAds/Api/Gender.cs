namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Gender enum.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Values are explicit, so reordering members leaves each number unchanged.
        /// </summary>
        Unknown = 0,
        Male = 1,
        Female = 2,
    };
}
