using System.Windows;
using System.Reflection;
using System.Windows.Controls;
using Depiction.API.ValueObject;
using Depiction.Core.Entity;
using Depiction.DomainModel.Entity;

namespace Depiction.VisualModel.Command
{
    /// <summary>
    /// A command to do the appropriate actions when a search coordinate is used (which is to jump the viewport to the search location).
    /// </summary>
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    public class JumpWorldCanvasToLocationCommand : AbstractBaseCommand
    {
        readonly LatitudeLongitude latlongCoord;
 
        public JumpWorldCanvasToLocationCommand(LatitudeLongitude latlongCoord)
        {
            this.latlongCoord = latlongCoord;
        }

        /// <summary>
        /// Find the current scale/offset of the worldcanvas.
        /// Move the worldcanvas such that the provided coordinate is in the center of the viewable area.
        /// </summary>
        protected override CommandResult Execute()
        {
            Point worldPoint = VisualAccess.PixelConverter.WorldToGeoCanvas(latlongCoord);

            Point pt = VisualAccess.WorldCanvas.Scale.Transform(worldPoint);

            Rect rect = new Rect(0, 0, ((Panel)VisualAccess.WorldCanvas.Parent).ActualWidth, ((Panel)VisualAccess.WorldCanvas.Parent).ActualHeight);                  // get visible region rectangle
            double cenx = (rect.Right - rect.Left) / 2;
            double ceny = (rect.Bottom - rect.Top) / 2;                         // now, find center coordinates
            Point centerOfRect = new Point(cenx, ceny);                                 // create center point
            Vector offset = new Vector(centerOfRect.X - VisualAccess.WorldCanvas.Translate.X, centerOfRect.Y - VisualAccess.WorldCanvas.Translate.Y);      // find translation required
            offset.X -= pt.X;
            offset.Y -= pt.Y;

            VisualAccess.WorldCanvas.IncrementWorldTranslationTransform(offset.X, offset.Y);

            return new CommandResult(true);
        }

    }
}
