/*
 * Two-way conversion between WGS84 latitude and longitude and pixel positions on the map canvas,
 * plus read-only canvas offsets. A round trip goes through WorldToGeoCanvas and then
 * GeoCanvasToWorld.
 */
using System.Windows;
using Depiction.API.ValueObject;

namespace Depiction.API.Interface
{
    /// <summary>
    /// Interface for converting from Geo coordinates to canvas pixels.
    /// </summary>
    public interface IGeoConverter
    {
        /// <summary>
        /// Convert from WGS84 geodetic lat/lon to Goeg Canvas x/y pixel.
        /// </summary>
        /// <param name="latLon">Passed world file coordinate.</param>
        /// <returns>Canvas equivalent.</returns>
        Point WorldToGeoCanvas(LatitudeLongitude latLon);

        /// <summary>
        /// Convert from a Geo point x/y to WGS84 world lat/lon
        /// </summary>
        /// <param name="p">Passed canvas pixel.</param>
        /// <returns>Lat/lon equivalent</returns>
        LatitudeLongitude GeoCanvasToWorld(Point p);
        /// <summary>
        /// Read-only offsets along x and y that are exposed beside the conversions; nothing in this
        /// contract sets them.
        /// </summary>
        double Offsetx { get; }
        double Offsety { get;}
    }
}
