using Depiction.API.ValueObject;

namespace Depiction.API.Interface
{
    /// <summary>What a geocoder found: a position, or the message saying why there is none.</summary>
    public class GeocodeResults
    {
        public GeocodeResults(LatitudeLongitude position)
        {
            Position = position;
        }

        public GeocodeResults(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public LatitudeLongitude Position { get; private set; }
        public string ErrorMessage { get; private set; }
        public bool IsValid { get { return Position != null && Position.IsValid(); } }
    }
}
