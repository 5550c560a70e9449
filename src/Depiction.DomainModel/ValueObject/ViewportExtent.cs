/*
 * The part of the map a view shows: its corners in latitude and longitude and its size on the
 * screen, saved with the story's view.
 */
using System.Runtime.Serialization;
using Depiction.API.ValueObject;
using Depiction.Core.Interface;

namespace Depiction.DomainModel.ValueObject
{
    /// <summary>
    /// Only the four edges and the two pixel sizes are data members. The corners, center and spans
    /// are worked out from the edges on every read, so a deserialized extent gives back the same
    /// values.
    /// </summary>
    [DataContract]
    public class ViewportExtent : IGeoExtent
    {
        [DataMember] private double top;
        [DataMember] private double left;
        [DataMember] private double bottom;
        [DataMember] private double right;

        public ViewportExtent(BoundingBox extent, double widthInPixels, double heightInPixels)
        {
            top = extent.Top;
            left = extent.Left;
            bottom = extent.Bottom;
            right = extent.Right;
            WidthInPixels = widthInPixels;
            HeightInPixels = heightInPixels;
        }

        public LatitudeLongitude NorthWest { get { return new LatitudeLongitude(top, left); } }
        public LatitudeLongitude SouthWest { get { return new LatitudeLongitude(bottom, left); } }
        public LatitudeLongitude SouthEast { get { return new LatitudeLongitude(bottom, right); } }
        public LatitudeLongitude NorthEast { get { return new LatitudeLongitude(top, right); } }
        /// <summary>
        /// Center averages opposite edges: top 48, bottom 46, left -124 and right -122 give (47,
        /// -123).
        /// </summary>
        public LatitudeLongitude Center { get { return new LatitudeLongitude((top + bottom) / 2, (left + right) / 2); } }

        /// <summary>
        /// Width and Height are spans in degrees, not pixels, and both are 2 for the example edges.
        /// The constructor copies the box's edges without checking them, so these spans keep
        /// whatever sign the box gives.
        /// </summary>
        public double Width { get { return right - left; } }
        public double Height { get { return top - bottom; } }

        [DataMember] public double WidthInPixels { get; set; }
        [DataMember] public double HeightInPixels { get; set; }
    }
}
