/*
 * Converts between latitude/longitude and points on the screen panel that holds the map: the map
 * canvas's own converter, composed with the canvas's pan and zoom transform.
 */
using System.Windows;
using System.Windows.Media;
using Depiction.API.Interface;
using Depiction.API.ValueObject;

namespace Depiction.UI.Core.Factory
{
    public class CompositeCoordinateConverter : IGeoConverter
    {
        private readonly IGeoConverter canvasConverter;
        private readonly Transform canvasToScreen;

        public CompositeCoordinateConverter(IGeoConverter canvasConverter, Transform canvasToScreen)
        {
            this.canvasConverter = canvasConverter;
            this.canvasToScreen = canvasToScreen;
        }

        public Point WorldToGeoCanvas(LatitudeLongitude latLon)
        {
            return canvasToScreen.Transform(canvasConverter.WorldToGeoCanvas(latLon));
        }

        public LatitudeLongitude GeoCanvasToWorld(Point p)
        {
            return canvasConverter.GeoCanvasToWorld(canvasToScreen.Inverse.Transform(p));
        }

        public double Offsetx
        {
            get { return canvasConverter.Offsetx; }
        }

        public double Offsety
        {
            get { return canvasConverter.Offsety; }
        }
    }
}
