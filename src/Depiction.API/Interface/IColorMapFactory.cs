/*
 * Builds an IColorMap from a list of domain points and a matching list of colors.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace Depiction.API.Interface
{
    public interface IColorMapFactory
    {
        IColorMap GetColorMap(IList<object> domainPoints, IList<Color> colorPoints);
    }
}
