/*
 * Holds a number together with the measurement scale it was entered in, and converts it to other
 * scales on read through tables each subclass supplies. Subclasses provide a factor table, an
 * offset table and unit names. GetValue looks up the row for the stored scale and the column for
 * the target. The Value and Units properties and ToString read the user's configured system from
 * DepictionAccess. Through GetSystem they keep the stored size (small, plain or large) when
 * switching between metric and imperial. Objects round-trip through XML as the scale name and the
 * raw number.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.Globalization;
using Depiction.API.ExtensionMethods;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.Service;

namespace Depiction.API.ValueObject
{
    [Serializable]
    public abstract class BaseMeasurement : IMeasurement, IXmlSerializable, IFormattable
    {
        /// <summary>
        /// The scale the number was last set in; every conversion starts from this row of the
        /// tables.
        /// </summary>
        protected MeasurementSystemAndScale internalSystemAndScale;
        protected double value;

        protected abstract double[,] ConversionFactors { get; }
        protected abstract double[,] OffsetFactors { get; }
        public abstract string GetUnits(MeasurementSystemAndScale systemAndScale);

        public abstract IMeasurement Clone();

        public string GetUnits()
        {
            return GetUnits(this.internalSystemAndScale);
        }

        #region Properties
        public string Units
        {
            // Passes the user's system straight to the subclass, which applies GetSystem itself,
            // as Area does.
            get { return this.GetUnits(DepictionAccess.UserConfigurableProperties.MeasurementSystemAndScale); }
        }

        public double Value
        {
            get { return GetValue(this.GetSystem(DepictionAccess.UserConfigurableProperties.MeasurementSystemAndScale)); }
            set 
            {          
                // Setting replaces the stored scale as well as the number, so the value is
                // afterwards held in the user's system, not converted back into the old scale.
                SetValue(value, this.GetSystem(DepictionAccess.UserConfigurableProperties.MeasurementSystemAndScale));
                if (value.Equals(double.NaN)) throw new Exception();
            }
        }

        #endregion

        /// <remarks>Generally, SetValue(newValue, InternalSystemAndScale) will work but would be inconsistent.
        /// Conversely, SetValue(350, MeasurementSystemAndScale.Metric) and SetValue(350, MeasurementSystemAndScale.MetricSmall) are the same.</remarks>
        /// <param name="newValue"></param>
        public void SetValue(double newValue, MeasurementSystemAndScale fromSystemAndScale)
        {
            this.internalSystemAndScale = fromSystemAndScale;
            this.value = newValue;
        }

        /// <remarks>Generally, GetValue(InternalSystemAndScale) returns Value, but GetValue(MeasurementSystemAndScale.Metric) 
        ///  will convert the internal value to metric.</remarks>
        /// <param name="returnSystem"></param>
        public double GetValue(MeasurementSystemAndScale toSystemAndScale)
        {
            MeasurementSystemAndScale fromSystemAndScale = internalSystemAndScale;
            int from = TableIndex(fromSystemAndScale), to = TableIndex(toSystemAndScale);
            // Target = stored × factor + offset. For a row with factor 2 and offset 3, a stored 10
            // reads as 23. When the table's diagonal has factor 1 and offset 0, reading in the
            // stored scale returns the value unchanged.
            double toValue = value * ConversionFactors[from, to] + OffsetFactors[from, to];
            return toValue;
        }

        /// <summary>The conversion table between units given by their size in one common unit.</summary>
        protected static double[,] RatioTable(double[] sizeOfUnit)
        {
            // Each entry is sizeOfUnit[from] / sizeOfUnit[to]. Sizes {12, 1} give [0,1] = 12,
            // [1,0] ≈ 0.0833 and 1 on the diagonal. No offsets are produced here.
            var table = new double[sizeOfUnit.Length, sizeOfUnit.Length];
            for (int from = 0; from < sizeOfUnit.Length; from++)
                for (int to = 0; to < sizeOfUnit.Length; to++)
                    table[from, to] = sizeOfUnit[from] / sizeOfUnit[to];
            return table;
        }

        /// <remarks>A table without rows for the large scales reads them as the plain scale of the same system.</remarks>
        protected int TableIndex(MeasurementSystemAndScale systemAndScale)
        {
            // A scale whose integer value is below the table's row count is used as is. Past that,
            // ImperialLarge reads as Imperial and anything else as Metric.
            if ((int)systemAndScale < ConversionFactors.GetLength(0)) return (int)systemAndScale;
            return (int)(systemAndScale == MeasurementSystemAndScale.ImperialLarge ? MeasurementSystemAndScale.Imperial : MeasurementSystemAndScale.Metric);
        }

        /// <remarks>Equivalent to GetValue(InternalSystemAndScale). Preferable to GetValue(GetSystem(InternalSystemAndScale))</remarks>
        public double GetValue()
        {
            return value;
        }

        public MeasurementSystemAndScale InternalSystemAndScale
        {
            get { return internalSystemAndScale; }
        }

        public override bool Equals(object obj)
        {
            BaseMeasurement objBaseMeasurement = obj as BaseMeasurement;
            if (objBaseMeasurement == null)
                return false;
            else 
                return internalSystemAndScale == objBaseMeasurement.internalSystemAndScale && value == objBaseMeasurement.value;
        }

        public override int GetHashCode()
        {
            // Built from the same two fields that Equals compares, so equal objects hash alike.
            return internalSystemAndScale.GetHashCode() ^ value.GetHashCode();
        }

        string IFormattable.ToString(string format, IFormatProvider provider)
        {
            // The format string is ignored; only the provider is used, together with the user's
            // configured system.
            return ToString(provider, DepictionAccess.UserConfigurableProperties.MeasurementSystemAndScale);
        }

        public override string ToString()
        {
            return ToString(System.Globalization.CultureInfo.CurrentCulture, DepictionAccess.UserConfigurableProperties.MeasurementSystemAndScale);
        }

        public string ToString(IFormatProvider provider, MeasurementSystemAndScale systemAndScale)
        {
            // The inner Format builds the pattern from the configured precision: Precision 2 gives
            // "{0:N2} {1}", so 1234.567 prints as "1,234.57" followed by the unit under en-US.
            return string.Format(provider, string.Format(provider, "{{0:N{0}}} {{1}}", DepictionAccess.UserConfigurableProperties.Precision), this.GetValue(GetSystem(systemAndScale)), this.GetUnits(systemAndScale));
        }

        #region IXmlSerializable Members
        System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(System.Xml.XmlReader reader)
        {
            string ns = Constants.DepictionXmlNameSpace;
            reader.ReadStartElement();
            // Elements must arrive in this order, internalSystem as an enum name and then value,
            // matching WriteXml. An unknown name makes Enum.Parse throw.
            internalSystemAndScale = (MeasurementSystemAndScale)Enum.Parse(typeof(MeasurementSystemAndScale), reader.ReadElementContentAsString("internalSystem", ns));
            value = reader.ReadElementContentAsDouble("value", ns);
            reader.ReadEndElement();
        }

        void IXmlSerializable.WriteXml(System.Xml.XmlWriter writer)
        {
            string ns = Constants.DepictionXmlNameSpace;
            // Writes only child elements, since the surrounding element comes from the caller.
            // XmlConvert keeps the number culture-independent.
            writer.WriteElementString("internalSystem", ns, internalSystemAndScale.ToString());
            writer.WriteElementString("value", ns, XmlConvert.ToString(value));
        }
        #endregion

        /// <remarks>Convert MeasurementSystemAndScale.(Metric|Imperial) to MeasurementSystemAndScale.Small or .Large, respectively. Convert to simply 'Metric' or 'Imperial', otherwise.</remarks>
        /// <param name="systemAndScale"></param>
        /// <returns></returns>
        protected MeasurementSystemAndScale GetSystem(MeasurementSystemAndScale systemAndScale)
        {
            // Only a plain Imperial or Metric request is adjusted, to the same size as the stored
            // scale: with MetricSmall stored, Imperial becomes ImperialSmall. Any other request is
            // returned unchanged.
            switch (systemAndScale)
            {
                case MeasurementSystemAndScale.Imperial:
                    switch (internalSystemAndScale)
                    {
                        case MeasurementSystemAndScale.Metric:
                        case MeasurementSystemAndScale.Imperial:
                            return MeasurementSystemAndScale.Imperial;
                        case MeasurementSystemAndScale.MetricSmall:
                        case MeasurementSystemAndScale.ImperialSmall:
                            return MeasurementSystemAndScale.ImperialSmall;
                        case MeasurementSystemAndScale.MetricLarge:
                        case MeasurementSystemAndScale.ImperialLarge:
                            return MeasurementSystemAndScale.ImperialLarge;
                    }
                    break;
                case MeasurementSystemAndScale.Metric:
                    switch (internalSystemAndScale)
                    {
                        case MeasurementSystemAndScale.Metric:
                        case MeasurementSystemAndScale.Imperial:
                            return MeasurementSystemAndScale.Metric;
                        case MeasurementSystemAndScale.MetricSmall:
                        case MeasurementSystemAndScale.ImperialSmall:
                            return MeasurementSystemAndScale.MetricSmall;
                        case MeasurementSystemAndScale.MetricLarge:
                        case MeasurementSystemAndScale.ImperialLarge:
                            return MeasurementSystemAndScale.MetricLarge;
                    }
                    break;
            }

            return systemAndScale;
        }
    }
}
