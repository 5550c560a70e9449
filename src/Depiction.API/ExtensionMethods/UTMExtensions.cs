/*
 * Conversions between latitude/longitude (WGS 84) and UTM grid positions, through ProjNET's
 * transverse Mercator. A position's zone comes from its longitude and its band letter from its
 * latitude; a letter below N marks a southern-hemisphere position, any other text a northern one.
 */
using System;
using Depiction.API.Entity;
using Depiction.API.ValueObject;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace Depiction.API.ExtensionMethods
{
    public static class UTMExtensions
    {
        private const string BandLetters = "CDEFGHJKLMNPQRSTUVWXX";

        public static UTMLocation ConvertToUTM(this LatitudeLongitude latLong)
        {
            int zone = Math.Min(60, (int)Math.Floor((latLong.Longitude + 180) / 6) + 1);
            var band = BandLetters[Math.Max(0, Math.Min(20, (int)Math.Floor((latLong.Latitude + 80) / 8)))];
            var point = ToUTM(zone, latLong.Latitude >= 0).MathTransform.Transform(new[] { latLong.Longitude, latLong.Latitude });
            return new UTMLocation { Easting = point[0], Northing = point[1], UTMZoneNumber = zone, UTMZoneLetter = band.ToString() };
        }

        public static LatitudeLongitude UTMToLatLong(this UTMLocation utm)
        {
            bool south = utm.UTMZoneLetter != null && utm.UTMZoneLetter.Length == 1 && BandLetters.IndexOf(char.ToUpperInvariant(utm.UTMZoneLetter[0])) >= 0
                         && char.ToUpperInvariant(utm.UTMZoneLetter[0]) < 'N';
            var point = ToUTM(utm.UTMZoneNumber, !south).MathTransform.Inverse().Transform(new[] { utm.Easting, utm.Northing });
            return new LatitudeLongitude(point[1], point[0]);
        }

        private static ICoordinateTransformation ToUTM(int zone, bool north)
        {
            return new CoordinateTransformationFactory().CreateFromCoordinateSystems(GeographicCoordinateSystem.WGS84, ProjectedCoordinateSystem.WGS84_UTM(zone, north));
        }
    }
}
