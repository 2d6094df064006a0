namespace GoogleMobileAds.Common
{
    // An interface for the main plugin entry point.
    public interface IMobileAdsClient
    {
        // Initializes the Google mobile ads plugin.
        void Initialize(string appId);

        // Sets the application's volume.
        void SetApplicationVolume(float volume);

        /// <summary>
        /// Sets whether the application's audio is muted.
        /// </summary>
        void SetApplicationMuted(bool muted);
    }
}
