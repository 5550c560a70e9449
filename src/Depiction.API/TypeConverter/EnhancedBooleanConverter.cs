/*
 * Converts strings to booleans, accepting short yes/no forms in addition to the standard
 * true/false words.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Depiction.API.Service;

namespace Depiction.API.TypeConverter
{
    public class EnhancedBooleanConverter : System.ComponentModel.TypeConverter
    {
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
        {
            return destType == typeof(bool);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo info, object value)
        {
            if (value is string)
                return Parse((string)value);
            return base.ConvertFrom(context, info, value);
        }

        public static object Parse(string s)
        {
            string sTrim = s.Trim();
            // Input is trimmed and lower-cased first, so " Yes " and "T" both give true. Anything
            // else goes to Boolean.TryParse, which accepts "true" or "false" in any case.
            switch (sTrim.ToLower())
            {
                case "yes":
                case "y":
                case "t":
                    return true;
                case "no":
                case "n":
                case "f":
                    return false;
                default:
                    bool returnVal;
                    if (Boolean.TryParse(sTrim, out returnVal)) return returnVal;
                    break;
            }
            // Unrecognised text throws instead of returning a default, and the trimmed input
            // appears in the message.
            throw new Exception(string.Format("\"{0}\" is not a valid boolean value.", sTrim));
        }
    }

}
