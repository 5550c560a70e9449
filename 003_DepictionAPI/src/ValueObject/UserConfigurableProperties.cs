/*
 * The user's display settings that measurements read: the unit system they are shown in and the
 * number of decimals.
 */
using Depiction.API.Enums;

namespace Depiction.API.ValueObject
{
    public class UserConfigurableProperties
    {
        private MeasurementSystemAndScale measurementSystemAndScale = MeasurementSystemAndScale.Imperial;

        public event MeasurementSystemChangedEvent MeasurementSystemChanged;

        public MeasurementSystemAndScale MeasurementSystemAndScale
        {
            get { return measurementSystemAndScale; }
            set
            {
                measurementSystemAndScale = value;
                if (MeasurementSystemChanged != null) MeasurementSystemChanged(this);
            }
        }

        public int Precision { get; set; } = 2;
    }
}
