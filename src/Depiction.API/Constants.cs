/*
 * Shared literals: an XML namespace, a geolocation error template whose {0} takes the input, and
 * an icon size.
 */
namespace Depiction.API
{
    public static class Constants
    {
        public const string DepictionXmlNameSpace = @"http://geodata.example";
        public const string InvalidGeoLocationText = "Could not find this location, please be more specific: {0}";
        public const double DefaultIconSize = 24;
    }
}
