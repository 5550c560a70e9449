/*
 * Temperature in degrees Fahrenheit (the imperial scales) or Celsius (the metric scales); the
 * tables follow the first four members of MeasurementSystemAndScale.
 */
using System;
using System.ComponentModel;
using Depiction.API.Enums;
using Depiction.API.Interface;

namespace Depiction.API.ValueObject
{
    [Serializable, TypeConverter("Depiction.API.TypeConverter.TemperatureConverter")]
    public class Temperature : BaseMeasurement
    {
        /// <summary>
        /// 5/9 scales Fahrenheit degrees to Celsius degrees, and −160/9 is −32 × 5/9, the
        /// freezing-point shift applied after scaling.
        /// </summary>
        private const double FtoC = 5.0 / 9.0, FtoCOffset = -160.0 / 9.0;

        /// <summary>
        /// Rows are the source scale and columns the target. A small scale shares its system's
        /// values, so imperial to imperialSmall is 1 with no offset.
        /// </summary>
        private static readonly double[,] conversionFactors =
        {
            // To:       imperial, imperialSmall, metric, metricSmall
            /* imperial */      { 1, 1, FtoC, FtoC },
            /* imperialSmall */ { 1, 1, FtoC, FtoC },
            /* metric */        { 1.8, 1.8, 1, 1 },
            /* metricSmall */   { 1.8, 1.8, 1, 1 }
        };
        /// <summary>
        /// Each cell pairs with the same cell of conversionFactors. So 212 °F becomes 212 × 5/9 −
        /// 160/9 = 100 °C, and 100 °C becomes 100 × 1.8 + 32 = 212 °F.
        /// </summary>
        private static readonly double[,] offsetFactors =
        {
            { 0, 0, FtoCOffset, FtoCOffset },
            { 0, 0, FtoCOffset, FtoCOffset },
            { 32, 32, 0, 0 },
            { 32, 32, 0, 0 }
        };

        public Temperature() {}

        public Temperature(MeasurementSystemAndScale systemAndScale, double value)
        {
            internalSystemAndScale = systemAndScale;
            this.value = value;
        }

        protected override double[,] ConversionFactors { get { return conversionFactors; } }
        protected override double[,] OffsetFactors { get { return offsetFactors; } }

        public override string GetUnits(MeasurementSystemAndScale systemAndScale)
        {
            // Metric, MetricSmall and MetricLarge give °C; every other member, including any
            // beyond the four table rows, gives °F.
            switch (systemAndScale)
            {
                case MeasurementSystemAndScale.Metric:
                case MeasurementSystemAndScale.MetricSmall:
                case MeasurementSystemAndScale.MetricLarge:
                    return "°C";
                default:
                    return "°F";
            }
        }

        public override IMeasurement Clone()
        {
            return new Temperature(internalSystemAndScale, value);
        }
    }
}
