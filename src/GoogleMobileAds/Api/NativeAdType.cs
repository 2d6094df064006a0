namespace GoogleMobileAds.Api
{
    /// <summary>
    /// CustomTemplate is the only member, so it is 0 and the default.
    /// </summary>
    public enum NativeAdType
    {
        // Native ad with developer-defined templates (custom templates).
        CustomTemplate,
    };
}
