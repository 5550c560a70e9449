namespace Depiction.API.Entity
{
    /// <summary>A position on the Universal Transverse Mercator grid.</summary>
    public class UTMLocation
    {
        public double Easting { get; set; }
        public double Northing { get; set; }
        public int UTMZoneNumber { get; set; }
        public string UTMZoneLetter { get; set; }
    }
}
