namespace GoogleMobileAds.Common
{
    using System.Collections.Generic;

    // Defines a custom native template ad.
    public interface ICustomNativeTemplateClient
    {
        // Returns the ID of the custom native ad template.
        string GetTemplateId();

        // Returns a byte array for the Image with a given key, or null if the Image does not exist.
        byte[] GetImageByteArray(string key);

        // Returns the available image and string assets by their keys.
        List<string> GetAvailableAssetNames();

        // Returns the string asset with a given key, or null if the asset does not exist.
        string GetText(string key);

        // Signals the SDK that a click happened on a particular asset.
        void PerformClick(string assetName);

        // Records an impression on this native ad. It should be called after the ad is rendered.
        // A click performed on an Image or String asset will automatically record an impression.
        void RecordImpression();
    }
}
