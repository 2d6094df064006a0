using System;

namespace GoogleMobileAds.Common
{
    using GoogleMobileAds.Api;

    // Defines a native ad loader. Other native ad formats should define an interface which extends
    // this interface.
    public interface IAdLoaderClient
    {
        // Raised when an ad request fails to load.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Raised when an custom native ad is received.
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        // Requests ad loader to load an ad.
        void LoadAd(AdRequest request);
    }
}
