/*
 * Converts strings made of a number and a weight unit into Weight measurements, and formats a
 * measurement as its stored value and unit. After DepictionTypeConverter.GetTheValue separates the
 * number from the unit text, the unit selects a scale: metric tonnes map to Metric, kilograms to
 * MetricSmall, tons to Imperial and pounds to ImperialSmall. The number is then parsed with the
 * caller's culture.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Depiction.API.Enums;
using Depiction.API.Service;
using Depiction.API.ValueObject;


namespace Depiction.API.TypeConverter
{
    public class WeightConverter : System.ComponentModel.TypeConverter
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
                // Any object that isn't an IMeasurement makes this cast throw. The output keeps
                // the internal scale, so a weight stored in kilograms prints its kilogram figure
                // rather than tonnes.
                Interface.IMeasurement weight = (Interface.IMeasurement)value;
                
                return string.Format(culture, "{0} {1}", weight.GetValue(), weight.GetUnits());
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo info, object value)
        {
            if (value is string)
            {
                string parsedUnits;
                string parsedValue = DepictionTypeConverter.GetTheValue(value, "Weight", out parsedUnits);
                if (parsedValue == null)
                    return null;

                MeasurementSystemAndScale systemAndScale;
                // Here the plain scale is the large unit and the small scale is the everyday one,
                // so "5 kg" becomes 5 in MetricSmall and "2 t" becomes 2 in Metric. "#" is
                // accepted for pounds, and unknown units throw.
                switch (parsedUnits.ToLower())
                {
                    case "metric tons":
                    case "metric ton":
                    case "metric tonnes":
                    case "metric tonne":
                    case "t":
                    case "metric":
                        systemAndScale = MeasurementSystemAndScale.Metric;
                        break;
                    case "kilograms":
                    case "kilogrammes":
                    case "kilogram":
                    case "kilogramme":
                    case "kg":
                    case "metricsmall":
                        systemAndScale = MeasurementSystemAndScale.MetricSmall;
                        break;
                    case "tons":
                    case "ton":
                    case "imperial":
                        systemAndScale = MeasurementSystemAndScale.Imperial;
                        break;
                    case "pound":
                    case "pounds":
                    case "lb":
                    case "lbm":
                    case "#":
                    case "imperialsmall":
                        systemAndScale = MeasurementSystemAndScale.ImperialSmall;
                        break;
                    default:
                        throw new Exception(String.Format("Weight cannot use units of \"{0}\".", parsedUnits));
                }

                double valueAsDouble;
                // When the number part won't parse with NumberStyles.Any in the given culture, the
                // string goes on to base.ConvertFrom.
                if (Double.TryParse(parsedValue, NumberStyles.Any, info, out valueAsDouble))
                    return new Weight(systemAndScale, valueAsDouble);
            }

            return base.ConvertFrom(context, info, value);
        }


    }
}
