/*
 * Gender values with fixed numbers: Unknown is 0, Male is 1, Female is 2.
 */
namespace GoogleMobileAds.Api
{
    public enum Gender
    {
        Unknown = 0,
        Male = 1,
        Female = 2
    };
}
