/*
 * Length measurement over feet, inches, meters, centimeters, miles and kilometers; the tables
 * follow the order of MeasurementSystemAndScale.
 */
using System;
using System.ComponentModel;
using Depiction.API.Enums;
using Depiction.API.Interface;

namespace Depiction.API.ValueObject
{
    [Serializable, TypeConverter("Depiction.API.TypeConverter.DistanceConverter")]
    public class Distance : BaseMeasurement
    {
        /// <summary>
        /// Meters in one of each unit, in the same order as the units array: a mile over a foot
        /// gives 1609.344 / 0.3048 = 5280 feet per mile.
        /// </summary>
        private static readonly double[] metersPerUnit = { 0.3048, 0.0254, 1, 0.01, 1609.344, 1000 };
        private static readonly string[] units = { "feet", "inches", "meters", "centimeters", "miles", "kilometers" };
        /// <summary>
        /// Built by RatioTable from the per-unit sizes, so a new unit means growing both arrays and
        /// the offset table together.
        /// </summary>
        private static readonly double[,] conversionFactors = RatioTable(metersPerUnit);
        /// <summary>
        /// Left all zero: length units share one zero point and differ only by their ratio.
        /// </summary>
        private static readonly double[,] offsetFactors = new double[6, 6];

        public Distance() {}

        public Distance(MeasurementSystemAndScale systemAndScale, double value)
        {
            internalSystemAndScale = systemAndScale;
            this.value = value;
        }

        protected override double[,] ConversionFactors { get { return conversionFactors; } }
        protected override double[,] OffsetFactors { get { return offsetFactors; } }

        public override string GetUnits(MeasurementSystemAndScale systemAndScale)
        {
            // The system GetSystem gives for the scale is used directly as the index into units,
            // so it has to fall between 0 and 5.
            return units[(int)GetSystem(systemAndScale)];
        }

        public override IMeasurement Clone()
        {
            return new Distance(internalSystemAndScale, value);
        }
    }
}
