/*
 * Weight measurement that keeps a value and its unit scale, and supplies BaseMeasurement with the
 * conversion and offset tables for tons, pounds, metric tons and kilograms. The constructor writes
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
    [Serializable, TypeConverter("Depiction.API.TypeConverter.WeightConverter")]
    public class Weight : BaseMeasurement
    {
        public Weight() : base() {}

        public Weight(MeasurementSystemAndScale measurementSystemAndScale, double value) : base()
        {
            this.internalSystemAndScale = measurementSystemAndScale;
            this.value = value;
        }

        protected override double[,] ConversionFactors
        {
            get { return conversionFactors; }
        }

        protected override double[,] OffsetFactors
        {
            get { return offsetFactors; }
        }

        /// <summary>
        /// The scale passes through GetSystem first, and any result outside the four listed scales,
        /// such as MetricLarge, yields an empty string.
        /// </summary>
        public override string GetUnits(MeasurementSystemAndScale systemAndScale)
        {
            systemAndScale = GetSystem(systemAndScale);
            switch (systemAndScale)
            {
                case (MeasurementSystemAndScale.Imperial):
                    return "tons";
                case (MeasurementSystemAndScale.Metric):
                    return "metric tons";
                case (MeasurementSystemAndScale.ImperialSmall):
                    return "pounds";
                case (MeasurementSystemAndScale.MetricSmall):
                    return "kg";
                default:
                    return "";
            }
        }

        public override IMeasurement Clone() {
            return new Weight(internalSystemAndScale, value);
        }

        /// <summary>
        /// Rows and columns follow Imperial, ImperialSmall, Metric, MetricSmall, from source to
        /// target. Row Imperial, column ImperialSmall is 2000, so a ton here is 2000 pounds, and
        /// row ImperialSmall, column MetricSmall gives 1 pound = 0.45359237 kg.
        /// </summary>
        private static readonly double[,] conversionFactors = {
          /* IMPERIAL     */ {1.000000, 2000.000000, 0.90718474, 907.18474},
          /* IMPERIALSMALL*/ {0.0005, 1.000000, 0.00045359237, 0.45359237},
          /* METRIC       */ {1.10231131, 2204.62262, 1.000000, 1000},
          /* METRICSMALL  */ {0.00110231131, 2.20462262, 0.001000000, 1.000000}
        };

        /// <summary>
        /// All zeros because weights share a zero point, so only the factor applies.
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
