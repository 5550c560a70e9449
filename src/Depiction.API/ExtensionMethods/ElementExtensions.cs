/*
 * Shortcuts to an element's well-known properties by name.
 */
using System.Linq;
using Depiction.API.Enums;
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

        /// <summary>
        /// The tags (such as "Elevation" or "RoadNetwork") of elements the story must hold before
        /// this element can be placed, from its "Dependencies" property; null when it has none.
        /// </summary>
        public static string[] Dependencies(this IElement element)
        {
            var dependencies = PropertyValue(element, "Dependencies") as string;
            if (string.IsNullOrEmpty(dependencies)) return null;
            return dependencies.Split(',').Select(d => d.Trim()).Where(d => d.Length > 0).ToArray();
        }

        public static bool ShowElementPropertiesOnCreate(this IElement element)
        {
            return Query(element, ".ShowElementPropertiesOnCreate", false);
        }

        /// <summary>Whether the element's context menu offers to delete it.</summary>
        public static bool ShowDeleteInContextMenu(this IElement element)
        {
            return Query(element, ".ShowDeleteInContextMenu", false);
        }

        public static ElementClassification Classification(this IElement element)
        {
            return Query(element, ".ElementClassification", ElementClassification.SimObject);
        }

        /// <summary>
        /// Whether the user may reshape the element's zone of influence on the map.
        /// </summary>
        public static bool CanEditZoi(this IElement element)
        {
            return Query(element, ".CanEditZoi", false);
        }

        public static DataCategory GetDataCategory(this IElement element)
        {
            return Query(element, ".DataCategory", DataCategory.None);
        }

        /// <summary>
        /// Casts an object to the type of the example, so that an anonymous type handed through an
        /// object (a worker's argument) can be read back.
        /// </summary>
        public static T Cast<T>(this object obj, T example)
        {
            return (T)obj;
        }

        private static object PropertyValue(IElement element, string propertyName)
        {
            var property = element.GetProperty(propertyName);
            return property == null ? null : property.Value;
        }
    }
}
