/*
 * Converts distance measurements to and from strings for ComponentModel type conversion. Output
 * joins the measurement's value and unit text with a space in the given culture. Input is split
 * into number and unit by a shared helper, the unit is mapped to one of six measurement systems
 * and scales, and the number becomes a Distance.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.Service;
using Depiction.API.ValueObject;
using Depiction.API;

namespace Depiction.API.TypeConverter
{
    public class DistanceConverter : System.ComponentModel.TypeConverter
    {
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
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
                var distance = (IMeasurement)value;
                // The cast requires value to implement IMeasurement, and any other object throws.
                return string.Format(culture, "{0} {1}", distance.GetValue(), distance.GetUnits());
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo info, object value)
        {
            if (value is string)
            {
                string unit;
                // The category passed to the helper is "Distance". A null numeric part makes this
                // method return null instead of a Distance.
                string val = DepictionTypeConverter.GetTheValue(value, "Distance", out unit);
                if (val == null) return null;
                MeasurementSystemAndScale mass;
                // Matching is case-insensitive and covers small, base and large scales for both
                // metric and imperial. For example, "KM" selects MetricLarge, and a lone
                // apostrophe or double quote stands for feet or inches. Unknown units throw with
                // the unit quoted in the message.
                switch (unit.ToLower())
                {
                    case "m":
                    case "meter":
                    case "meters":
                    case "metre":
                    case "metres":
                    case "metric":
                        mass = Enums.MeasurementSystemAndScale.Metric;
                        break;
                    case "ft":
                    case "feet":
                    case "foot":
                    case "'":
                    case "imperial":
                        mass = Enums.MeasurementSystemAndScale.Imperial;
                        break;
                    case "in":
                    case "inch":
                    case "inches":
                    case "\"":
                    case "imperialsmall":
                        mass = Enums.MeasurementSystemAndScale.ImperialSmall;
                        break;
                    case "cm":
                    case "centimeter":
                    case "centimeters":
                    case "centimetre":
                    case "centimetres":
                    case "metricsmall":
                        mass = Enums.MeasurementSystemAndScale.MetricSmall;
                        break;
                    case "mi":
                    case "mile":
                    case "miles":
                    case "imperiallarge":
                        mass = Enums.MeasurementSystemAndScale.ImperialLarge;
                        break;
                    case "km":
                    case "kilometer":
                    case "kilometers":
                    case "kilometre":
                    case "kilometres":
                    case "metriclarge":
                        mass = Enums.MeasurementSystemAndScale.MetricLarge;
                        break;
                    default:
                        throw new Exception(string.Format("Distance cannot use units of \"{0}\".", unit));
                }
                double dVal;
                // The number is parsed with NumberStyles.Any in the supplied culture, so "2.5"
                // with unit "mi" in an English culture yields an ImperialLarge distance of 2.5.
                // Unparseable numbers fall through to the base converter, which throws.
                if (double.TryParse(val, NumberStyles.Any, info, out dVal))
                    return new Distance(mass, dVal);
            }
            return base.ConvertFrom(context, info, value);
        }
    }
}
