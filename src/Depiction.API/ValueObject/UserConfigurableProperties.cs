/*
 * The user's display settings that measurements read: the unit system they are shown in and the
 * number of decimals; the notation of coordinates, the background tiles, the zoom anchor and the
 * proxy account.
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
        public LatitudeLongitudeFormat LatitudeLongitudeFormat { get; set; }
        public LatitudeLongitudeSeparator LatitudeLongitudeSeparator { get; set; }
        public string TilingSourceName { get; set; }
        public bool ZoomAboutCenter { get; set; }
        public string ProxyUserName { get; set; }
        public string ProxyPassword { get; set; }
    }
}
