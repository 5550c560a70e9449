/*
 * Value conversion shared by the measurement converters and property validation: splits text such
 * as "12 sq ft" into its number and its unit, and changes a value to a property's type through the
 * type's own TypeConverter or, for plain types, System.Convert.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Depiction.API.Service
{
    public static class DepictionTypeConverter
    {
        private static readonly Regex numberAndUnit = new Regex(@"^\s*([-+]?(?:\d[\d,]*\.?\d*|\.\d+)(?:[eE][-+]?\d+)?)\s*(.*?)\s*$");

        /// <summary>
        /// Returns the number at the start of value as text and the rest as unit, or null when
        /// value does not start with a number. typeName names the measurement for messages.
        /// </summary>
        public static string GetTheValue(object value, string typeName, out string unit)
        {
            unit = null;
            var match = numberAndUnit.Match(Convert.ToString(value, CultureInfo.InvariantCulture) ?? "");
            if (!match.Success) return null;
            unit = match.Groups[2].Value;
            return match.Groups[1].Value;
        }

        public static object ChangeType(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            var converter = TypeDescriptor.GetConverter(type);
            if (converter.CanConvertFrom(value.GetType()))
                return converter.ConvertFrom(null, CultureInfo.CurrentCulture, value);
            return Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
        }
    }
}
