/*
 * Converts area measurements to and from strings for ComponentModel type conversion. Output joins
 * the measurement's value and unit text with a space. Input is split into number and unit by a
 * shared helper, the unit text is mapped to a measurement system and scale, and the number is
 * parsed with the supplied culture into an Area.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.Service;
using Depiction.API.ValueObject;

namespace Depiction.API.TypeConverter
{
    public class AreaConverter : System.ComponentModel.TypeConverter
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
                var area = (IMeasurement)value;
                // The value and units are formatted with the given culture. The value must
                // implement IMeasurement, or the cast throws.
                return string.Format(culture, "{0} {1}", area.GetValue(), area.GetUnits());
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo info, object value)
        {
            if (value is string)
            {
                string unit;
                // The helper returns the numeric text and passes the unit text back through unit.
                // When it returns null, this method returns null rather than throwing.
                string val = DepictionTypeConverter.GetTheValue(value, "Area", out unit);
                if (val == null) return null;
                MeasurementSystemAndScale mass;
                // Matching ignores case, so "Sq Ft" lower-cases to "sq ft" and selects Imperial.
                // Each spelling and abbreviation, and the scale names themselves, map to one of
                // four systems. Any other unit throws with the unit quoted in the message.
                switch (unit.ToLower())
                {
                    case "square meters":
                    case "square metres":
                    case "square meter":
                    case "square metre":
                    case "square m":
                    case "sq meters":
                    case "sq metres":
                    case "sq meter":
                    case "sq metre":
                    case "sq m":
                    case "metric":
                        mass = Enums.MeasurementSystemAndScale.Metric;
                        break;
                    case "square feet":
                    case "square ft":
                    case "sq feet":
                    case "sq ft":
                    case "imperial":
                        mass = Enums.MeasurementSystemAndScale.Imperial;
                        break;
                    case "square inches":
                    case "square inch":
                    case "square in":
                    case "sq inches":
                    case "sq inch":
                    case "sq in":
                    case "imperialsmall":
                        mass = Enums.MeasurementSystemAndScale.ImperialSmall;
                        break;
                    case "square centimeters":
                    case "square centimetres":
                    case "square centimeter":
                    case "square centimetre":
                    case "square cm":
                    case "sq centimeters":
                    case "sq centimetres":
                    case "sq centimeter":
                    case "sq centimetre":
                    case "sq cm":
                    case "metricsmall":
                        mass = Enums.MeasurementSystemAndScale.MetricSmall;
                        break;
                    default:
                        throw new Exception(string.Format("Area cannot use units of \"{0}\".", unit));
                }
                double dVal;
                // NumberStyles.Any with the caller's culture accepts signs, thousands separators,
                // currency symbols and exponents, so "1,500" in an English culture parses as 1500.
                // When parsing fails, control falls through to the base converter, which throws
                // for strings it cannot convert.
                if (double.TryParse(val, NumberStyles.Any, info, out dVal))
                    return new Area(mass, dVal);
            }
            return base.ConvertFrom(context, info, value);
        }
    }
}
