/*
 * Shortcuts to an element's well-known properties by name.
 */
using Depiction.API.Interface;
using Depiction.API.ValueObject;

namespace Depiction.API.ExtensionMethods
{
    public static class ElementExtensions
    {
        public static LatitudeLongitude Position(this IElement element)
        {
            return PropertyValue(element, "Position") as LatitudeLongitude;
        }

        public static string FillColor(this IElement element)
        {
            return PropertyValue(element, "FillColor") as string;
        }

        public static string StrokeColor(this IElement element)
        {
            return PropertyValue(element, "StrokeColor") as string;
        }

        private static object PropertyValue(IElement element, string propertyName)
        {
            var property = element.GetProperty(propertyName);
            return property == null ? null : property.Value;
        }
    }
}
