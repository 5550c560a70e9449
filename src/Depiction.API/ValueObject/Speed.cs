/*
 * Speed in miles per hour, feet per second, kilometers per hour or meters per second; the tables
 * follow the first four members of MeasurementSystemAndScale.
 */
using System;
using Depiction.API.Enums;
using Depiction.API.Interface;

namespace Depiction.API.ValueObject
{
    [Serializable]
    public class Speed : BaseMeasurement
    {
        /// <summary>
        /// Meters per second in one of each unit, in the same order as the units array. For
        /// example, 60 miles per hour is 60 × 0.44704 = 26.8224 m/s, which at 1000/3600 m/s per
        /// km/h is about 96.56 km/h.
        /// </summary>
        private static readonly double[] metersPerSecondPerUnit = { 0.44704, 0.3048, 1000.0 / 3600.0, 1 };
        private static readonly string[] units = { "miles per hour", "feet per second", "kilometers per hour", "meters per second" };
        private static readonly double[,] conversionFactors = RatioTable(metersPerSecondPerUnit);
        /// <summary>
        /// Zero offsets: every speed unit has the same zero point.
        /// </summary>
        private static readonly double[,] offsetFactors = new double[4, 4];

        public Speed() {}

        public Speed(MeasurementSystemAndScale systemAndScale, double value)
        {
            internalSystemAndScale = systemAndScale;
            this.value = value;
        }

        protected override double[,] ConversionFactors { get { return conversionFactors; } }
        protected override double[,] OffsetFactors { get { return offsetFactors; } }

        public override string GetUnits(MeasurementSystemAndScale systemAndScale)
        {
            // Unlike in Distance, the system goes through TableIndex before it indexes the four
            // unit names.
            return units[TableIndex(GetSystem(systemAndScale))];
        }

        public override IMeasurement Clone()
        {
            return new Speed(internalSystemAndScale, value);
        }
    }
}
