/*
 * Holds a ZOI polygon as an outer ring of coordinates, plus inner rings that are cut out of it.
 */
using System.Windows;

namespace DepictionSilverlight.Data
{
    public class ZOIGeometry
    {
        /// <summary>
        /// The boundary of the ZOI
        /// </summary>
        public LatitudeLongitude[] Outline { get; set; }

        /// <summary>
        /// Sets of coordinates that describe holes in the ZOI
        /// </summary>
        public LatitudeLongitude[][] Holes { get; set; }
    }
}
