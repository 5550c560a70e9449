/*
 * Defines an area measurement in square feet, square inches, square meters or square centimeters,
 * converted by pure scaling. BaseMeasurement does the storage, conversion and formatting. This
 * class supplies only the factor table, an all-zero offset table and the unit names.
 */
using System;

using Depiction.API.ExtensionMethods;
using Depiction.API.Enums;
using Depiction.API.Interface;
using System.ComponentModel;

namespace Depiction.API.ValueObject
{
    [Serializable]
    [TypeConverterAttribute("Depiction.API.TypeConverter.AreaConverter")]
    public class Area : BaseMeasurement
    {
        #region Constructors
        public Area() {}

        public Area(MeasurementSystemAndScale systemAndScale, double value)
        {
            this.value = value;
            internalSystemAndScale = systemAndScale;
        }
        #endregion

        /// <summary>
        /// The row is the stored scale and the column the target, both indexed by the scale's
        /// integer value, so the row order must match the enum. Example: 2 square meters to square
        /// feet is 2 × 10.7639104 = 21.5278208.
        /// </summary>
        private static readonly double[,] conversionFactors =
        {
            // To:        imperial,    imperialSmall, metric,    metricSmall
            /* imperial  */ {1,            144,        0.09290304,    929.0304 },
            /* imperialSmall */ {0.00694444444,  1,           0.00064516, 6.4516 },
            /* metric    */ {10.7639104, 1550.0031,   1,               10000 },
            /* metricSmall */ {0.00107639104, 0.15500031,  0.0001,         1 }
        };
        private static readonly double[,] offsetFactors = new double[4, 4];

        protected override double[,] ConversionFactors { get { return conversionFactors; } }
        protected override double[,] OffsetFactors { get { return offsetFactors; } }

        public override string GetUnits(MeasurementSystemAndScale systemAndScale)
        {
            // GetSystem keeps the stored size: for a MetricSmall area, asking for Imperial gives
            // ImperialSmall and so "square inches". A large scale has no name here and yields an
            // empty string.
            systemAndScale = GetSystem(systemAndScale);
            switch (systemAndScale)
            {
                case MeasurementSystemAndScale.Imperial: return "square feet";
                case MeasurementSystemAndScale.Metric: return "square meters";
                case MeasurementSystemAndScale.ImperialSmall: return "square inches";
                case MeasurementSystemAndScale.MetricSmall: return "square centimeters";
            }
            return "";
        }

        public override IMeasurement Clone()
        {
            return new Area(internalSystemAndScale, value);
        }
    }
}
