/*
 * Hands out colour maps that blend between the given domain points and colours; each call builds a
 * new ColorInterpolator and keeps no state.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Depiction.API.Interface;

namespace Depiction.VisualModel.Command.Thematic
{
    /// <summary>
    /// The colour ramps of thematic mapping (DepictionAccess.ColorMapFactory).
    /// </summary>
    public class ColorMapFactory : IColorMapFactory
    {
        public IColorMap GetColorMap(IList<object> domainPoints, IList<Color> colorPoints)
        {
            return new ColorInterpolator(domainPoints, colorPoints);
        }
    }
}
