/*
 * Turns an arbitrary value into a WPF Color, and IColorMapFactory builds instances from domain
 * points paired with colors.
 */
using System.Windows.Media;

namespace Depiction.API.Interface
{
    public interface IColorMap
    {
        /// <summary>
        /// Given an object, find the appropriate color from the map; color points should be interpolated between
        /// domain points.
        /// </summary>
        /// <param name="value">value to find color for</param>
        /// <returns>appropriate color</returns>
        Color GetColorForValue(object value);
    }
}
