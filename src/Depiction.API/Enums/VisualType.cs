/*
 * Ways an element can be drawn, with XamlAndZOI combining the Xaml and ZOI kinds.
 */
namespace Depiction.API.Enums
{
    public enum VisualType
    {
        None,
        Image,
        ZOI,
        Xaml,
        XamlAndZOI,
    }
}
