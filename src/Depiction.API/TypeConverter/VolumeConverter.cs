/*
 * Turns text made of a number and a volume unit into a Volume measurement, and writes any
 * measurement back as its stored value and unit name. DepictionTypeConverter.GetTheValue splits
 * the string into number and unit text. The unit text selects one of four scales: liters or
 * gallons for the plain scales, milliliters or ounces for the small ones. The number is then
 * parsed with the supplied culture.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Depiction.API.Enums;
using Depiction.API.Service;
using Depiction.API.ValueObject;


namespace Depiction.API.TypeConverter
{
    public class VolumeConverter : System.ComponentModel.TypeConverter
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
                // The cast is not checked, so anything that isn't an IMeasurement throws. The text
                // uses the internal scale, so a volume stored in milliliters prints its milliliter
                // figure.
                Interface.IMeasurement volume = (Interface.IMeasurement)value;
               
                return string.Format(culture, "{0} {1}", volume.GetValue(), volume.GetUnits());
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo info, object value)
        {
            if (value is string)
            {
                string parsedUnits;
                string parsedValue = DepictionTypeConverter.GetTheValue(value, "Volume", out parsedUnits);
                // When the helper yields no value part, the result is null rather than an
                // exception.
                if (parsedValue == null)
                    return null;

                MeasurementSystemAndScale systemAndScale;
                // Matching is case-insensitive. The words "metric", "imperial", "metricsmall" and
                // "imperialsmall" name a scale directly, so "2 MetricSmall" gives 2 in the
                // MetricSmall scale. Unknown units throw.
                switch (parsedUnits.ToLower())
                {
                    case "liters":
                    case "liter":
                    case "litres":
                    case "litre":
                    case "l":
                    case "metric":
                        systemAndScale = MeasurementSystemAndScale.Metric;
                        break;
                    case "gallons":
                    case "gallon":
                    case "gal":
                    case "imperial":
                        systemAndScale = MeasurementSystemAndScale.Imperial;
                        break;
                    case "ounces":
                    case "ounce":
                    case "oz":
                    case "imperialsmall":
                        systemAndScale = MeasurementSystemAndScale.ImperialSmall;
                        break;
                    case "milliliters":
                    case "milliliter":
                    case "millilitres":
                    case "millilitre":
                    case "ml":
                    case "metricsmall":
                        systemAndScale = MeasurementSystemAndScale.MetricSmall;
                        break;
                    default:
                        throw new Exception(String.Format("Volume cannot use units of \"{0}\".", parsedUnits));
                }

                double valueAsDouble;
                // A number that fails to parse under NumberStyles.Any and the given culture leaves
                // the method through base.ConvertFrom rather than returning null.
                if (Double.TryParse(parsedValue, NumberStyles.Any, info, out valueAsDouble))
                    return new Volume(systemAndScale, valueAsDouble);
            }

            return base.ConvertFrom(context, info, value);
        }


    }
}
