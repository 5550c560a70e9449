/*
 * Parses text made of a number and a temperature unit into a Temperature measurement, and formats
 * any measurement back as its stored value and unit name. ConvertFrom hands the raw string to
 * DepictionTypeConverter.GetTheValue, which splits off the number and the unit text. The unit text
 * picks the Metric or Imperial scale, and the number is parsed with the caller's culture. Only
 * strings are accepted as source or destination.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Depiction.API.Enums;
using Depiction.API.Service;
using Depiction.API.ValueObject;


namespace Depiction.API.TypeConverter
{
    public class TemperatureConverter : System.ComponentModel.TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
        {
            return destType == typeof(string);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType.Equals(typeof(string)))
            {
                // The cast is not checked, so a value that isn't an IMeasurement throws
                // InvalidCastException. The output is the stored value in its own internal scale,
                // not in the user's chosen system.
                Interface.IMeasurement temperature = (Interface.IMeasurement)value;              
                return string.Format(culture, "{0} {1}", temperature.GetValue(), temperature.GetUnits());
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo info, object value)
        {
            if (value is string)
            {
                string parsedUnits;
                string parsedValue = DepictionTypeConverter.GetTheValue(value, "Temperature", out parsedUnits);
                if (parsedValue == null)
                    return null;

                MeasurementSystemAndScale systemAndScale;
                // Matching ignores case, so "°C" and "Degrees Celsius" both select Metric. Any
                // unit not listed throws instead of falling back to a default.
                switch (parsedUnits.ToLower())
                {
                    case "celsius":
                    case "centigrade":
                    case "c":
                    case "°celsius":
                    case "°centigrade":
                    case "°c":
                    case "degrees celsius":
                    case "degrees centigrade":
                    case "degrees c":
                    case "metric":
                        systemAndScale = MeasurementSystemAndScale.Metric;
                        break;
                    case "fahrenheit":
                    case "f":
                    case "°fahrenheit":
                    case "°f":
                    case "degrees fahrenheit":
                    case "degrees f":
                    case "imperial":
                        systemAndScale = MeasurementSystemAndScale.Imperial;
                        break;
                    default:
                        throw new Exception(String.Format("Temperature cannot use units of \"{0}\".", parsedUnits));
                }

                double valueAsDouble;
                // NumberStyles.Any allows signs, thousands separators and currency symbols under
                // the given culture. If the number still fails to parse, control falls through to
                // the base converter instead of returning a Temperature.
                if (Double.TryParse(parsedValue, NumberStyles.Any, info, out valueAsDouble))
                    return new Temperature(systemAndScale, valueAsDouble);
            }

            return base.ConvertFrom(context, info, value);
        }


    }
}
