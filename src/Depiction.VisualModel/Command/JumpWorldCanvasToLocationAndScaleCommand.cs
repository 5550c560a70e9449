using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.NonWPFConverters;
using Depiction.DomainModel.Entity;
using Depiction.UI.Core.Factory;

namespace Depiction.VisualModel.Command
{
    /// <summary>
    /// Centres the world canvas on a place and zooms it so that the given range of longitude fills
    /// the width of the view.
    /// </summary>
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    public class JumpWorldCanvasToLocationAndScaleCommand : AbstractBaseCommand
    {
        private readonly double longitudeRange;
        private readonly LatitudeLongitude center;

        public JumpWorldCanvasToLocationAndScaleCommand(double longitudeRange, LatitudeLongitude center)
        {
            this.longitudeRange = longitudeRange;
            this.center = center;
        }

        /// <summary>
        /// Sets up the canvas's projection, its origin offset by (x, y) pixels: the pixel converter
        /// of the canvas (VisualAccess.PixelConverter, the one add-ins get) and the one of the screen,
        /// through the canvas's pan and zoom transform (VisualAccess.ScreenPixelConverter).
        /// </summary>
        public static void CalcProjectionAndViewport(TransformGroup transGroup, double x, double y)
        {
            var pixelConverter = new MercatorCoordinateConverter(x, y);
            VisualAccess.PixelConverter = pixelConverter;
            CommonData.depictionAccessInternalHandle.PixelConverter = pixelConverter;
            VisualAccess.ScreenPixelConverter = new CompositeCoordinateConverter(pixelConverter, transGroup);
        }

        protected override CommandResult Execute()
        {
            var worldCanvas = VisualAccess.WorldCanvas;
            var view = (FrameworkElement)worldCanvas.Parent;
            if (view == null || longitudeRange <= 0) return new CommandResult(false);

            double scale = view.ActualWidth / (longitudeRange / 360 * MercatorCoordinateConverter.WorldSize);
            Point worldPoint = VisualAccess.PixelConverter.WorldToGeoCanvas(center);
            worldCanvas.SetTranslationAndScaleValues(view.ActualWidth / 2 - worldPoint.X * scale,
                                                     view.ActualHeight / 2 - worldPoint.Y * scale, scale, scale);
            return new CommandResult(true);
        }
    }
}
