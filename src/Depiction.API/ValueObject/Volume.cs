/*
 * Volume measurement that keeps a value and its unit scale, and supplies BaseMeasurement with the
 * conversion and offset tables for gallons, ounces, liters and milliliters. The constructor writes
 * the inherited fields directly, and Clone copies both into a new instance.
 */
using System;
using System.ComponentModel;
using Depiction.API.Enums;
using Depiction.API.Interface;

namespace Depiction.API.ValueObject
{
    /// <summary>
    /// The converter is named by a string and found at run time, so a renamed converter type gives
    /// no compile error.
    /// </summary>
    [Serializable, TypeConverter("Depiction.API.TypeConverter.VolumeConverter")]
    public class Volume : BaseMeasurement
    {
        public Volume() : base() {}

        public Volume(MeasurementSystemAndScale measurementSystemAndScale, double value) : base()
        {
            this.internalSystemAndScale = measurementSystemAndScale;
            this.value = value;
        }

        protected override double[,] ConversionFactors
        {
            get {return conversionFactors;}
        }

        protected override double[,] OffsetFactors
        {
            get { return offsetFactors; }
        }

        /// <summary>
        /// The scale passes through GetSystem before the switch, and any result outside the four
        /// listed scales, such as ImperialLarge, yields an empty string.
        /// </summary>
        public override string GetUnits(MeasurementSystemAndScale systemAndScale)
        {
            systemAndScale = GetSystem(systemAndScale);
            switch (systemAndScale)
            {
                case(MeasurementSystemAndScale.Imperial):
                    return "gallons";
                case(MeasurementSystemAndScale.Metric):
                    return "liters";
                case(MeasurementSystemAndScale.ImperialSmall):
                    return "ounces";
                case (MeasurementSystemAndScale.MetricSmall):
                    return "milliliters";
                default:
                    return "";
            }
        }

        public override IMeasurement Clone() {
            return new Volume(internalSystemAndScale, value);
        }

        /// <summary>
        /// The row is the source scale and the column the target, both ordered Imperial,
        /// ImperialSmall, Metric, MetricSmall. Each entry is target units per source unit, so row
        /// Imperial, column Metric gives 1 gallon = 3.78541178 liters.
        /// </summary>
        private static readonly double[,] conversionFactors =
        {
          /* IMPERIAL     */  {1.000000, 128.000000, 3.78541178, 3785.41178},
          /* IMPERIALSMALL*/  {0.0078125, 1.000000, 0.0295735296, 29.5735296   },
          /* METRIC       */  {0.264172052, 33.8140227, 1.000000, 1000 },
          /* METRICSMALL  */  {0.000264172052, 0.0338140227, 0.001000000, 1.000000}
        };

        /// <summary>
        /// All zeros because these units share a zero point, so a conversion needs only the factor.
        /// </summary>
        private static readonly double[,] offsetFactors =
        {
          /*IMPERIAL      */  {0.000000, 0.000000, 0.000000, 0.000000},
          /*IMPERIALSMALL */  {0.000000, 0.000000, 0.000000, 0.000000},
          /*METRIC        */  {0.000000, 0.000000, 0.000000, 0.000000},
          /*METRICSMALL   */  {0.000000, 0.000000, 0.000000, 0.000000}

        }; 
    }
}
