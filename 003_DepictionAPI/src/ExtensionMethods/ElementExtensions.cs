/*
 * Shortcuts to an element's well-known properties by name.
 */
using Depiction.API.Interface;
using Depiction.API.Service;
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

        public static string DisplayName(this IElement element)
        {
            return PropertyValue(element, "DisplayName") as string;
        }

        /// <summary>
        /// Reads a value by path: ".Name" is the element's own property Name. A missing property
        /// gives defaultValue; a value of another type is converted to T.
        /// </summary>
        public static T Query<T>(this IElement element, string path, T defaultValue)
        {
            object value = PropertyValue(element, path.TrimStart('.'));
            if (value == null) return defaultValue;
            return value is T ? (T)value : (T)DepictionTypeConverter.ChangeType(value, typeof(T));
        }

        public static T Query<T>(this IElement element, string path)
        {
            return Query(element, path, default(T));
        }

        private static object PropertyValue(IElement element, string propertyName)
        {
            var property = element.GetProperty(propertyName);
            return property == null ? null : property.Value;
        }
    }
}
