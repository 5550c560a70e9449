/*
 * Describes a rectangular map region by its four edges in latitude and longitude, plus the pixel
 * size of the image that shows it. Corner and center points are rebuilt from the edges on each
 * read. MetersPerPixel links ground distance, measured in metric with
 * LatitudeLongitude.DistanceTo, to the image size. The edges and the image size round-trip through
 * XML.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Depiction.API.ExtensionMethods;
using Depiction.API.Enums;
using Depiction.API.Interface;

namespace Depiction.API.ValueObject
{
    [Serializable]
    public class BoundingBox : IRegionExtent, IXmlSerializable
    {
        #region Constructors

        public BoundingBox()
        {
            
        }

        public BoundingBox(LatitudeLongitude topLeft, LatitudeLongitude bottomRight)
        {
            // Top and Bottom take latitudes; Left and Right take longitudes.
            Top = topLeft.Latitude;
            Left = topLeft.Longitude;
            Bottom = bottomRight.Latitude;
            Right = bottomRight.Longitude;
        }
        #endregion

        #region Properties

        private Size mapImageSize = new Size();
        public Size MapImageSize 
        { 
            get { return mapImageSize; } 
            set { mapImageSize = value;} 
        }

        double top;
        public double Top { get => top; set => top = value; }

        double bottom;
        public double Bottom { get => bottom; set => bottom = value; }

        double right;
        public double Right { get => right; set => right = value; }

        double left;
        public double Left { get => left; set => left = value; }


        public LatitudeLongitude TopLeft { get { return new LatitudeLongitude(Top, Left); } }
        public LatitudeLongitude BottomRight { get { return new LatitudeLongitude(Bottom, Right); } }
        public LatitudeLongitude TopRight { get { return new LatitudeLongitude(Top, Right); } }
        public LatitudeLongitude BottomLeft { get { return new LatitudeLongitude(Bottom, Left); } }
        /// <summary>
        /// A plain average of the edges: latitudes 10 and 20 give a center latitude of 15.
        /// </summary>
        public LatitudeLongitude Center { get { return new LatitudeLongitude((Bottom + Top) / 2, (Right + Left) / 2); } }

        /// <summary>
        /// Spans in degrees, made positive whatever the order of the edges.
        /// </summary>
        public double Width { get { return Math.Abs(Right - Left); } }
        public double Height { get { return Math.Abs(Top - Bottom); } }

        public double MetersPerPixel 
        { 
            get 
            { 
                return CalculateMetersPerPixel(MapImageSize); 
            } 
            set 
            {
                // The setter measures the top and left edges, while the getter uses the diagonal,
                // so the image size follows the box's own proportions.
                double Width = this.TopLeft.DistanceTo(this.TopRight, MeasurementSystemAndScale.Metric);
                double Height = this.TopLeft.DistanceTo(this.BottomLeft, MeasurementSystemAndScale.Metric);

                // Writes through the field because Size is a struct, and changing a copy returned
                // by the MapImageSize property would be lost. A top edge of 4000 m at 10 m per
                // pixel gives a width of 400.
                mapImageSize.Width = Width / value;
                mapImageSize.Height = Height / value;
            } 
        }
        #endregion

        #region Methods

        public bool SetBoundingBoxExtents(double northern, double southern, double eastern, double western, Size mapSize)
        {
            // An exception raised after the edges are assigned yields false. In that case the
            // edges keep their new values and the image size stays as before.
            try
            {
                Top = northern;
                Bottom = southern;
                Right = eastern;
                Left = western;

                double metersperpixel = this.CalculateMetersPerPixel(mapSize);
                mapImageSize = mapSize;

                return true;
            }
            catch
            {
                return false;
            }
        }

        private double CalculateMetersPerPixel(Size mapSize)
        {
            // Ground diagonal over pixel diagonal: 5000 m across a 300 × 400 image (diagonal 500)
            // gives 10 m per pixel. A 0 × 0 image makes the double division return infinity or
            // NaN.
            double geographicDisance = this.TopLeft.DistanceTo(this.BottomRight, MeasurementSystemAndScale.Metric);
            double TwoDimensionalDistance = Math.Pow(Math.Pow(mapSize.Width, 2) + Math.Pow(mapSize.Height, 2), .5);
            return geographicDisance / TwoDimensionalDistance;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #region IXmlSerializable Members
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            string ns = Constants.DepictionXmlNameSpace;
            reader.ReadStartElement();
            // The order must match WriteXml: Top, Left, Bottom, Right, then mapImageSize.
            Top = reader.ReadElementContentAsDouble("Top", ns);
            Left = reader.ReadElementContentAsDouble("Left", ns);
            Bottom = reader.ReadElementContentAsDouble("Bottom", ns);
            Right = reader.ReadElementContentAsDouble("Right", ns);
            mapImageSize = Size.Parse(reader.ReadElementContentAsString("mapImageSize", ns));
            reader.ReadEndElement();
        }

        public override bool Equals(object obj)
        {
            BoundingBox BBObj = obj as BoundingBox;
            if (BBObj == null)
                return false;
            // Compares all four edges and the image size exactly.
            return Top == BBObj.Top && Left == BBObj.Left && Bottom == BBObj.Bottom && Right == BBObj.Right && MapImageSize == BBObj.MapImageSize;
        }

        public void WriteXml(XmlWriter writer)
        {
            string ns = Constants.DepictionXmlNameSpace;
            writer.WriteElementString("Top", ns, XmlConvert.ToString(Top));
            writer.WriteElementString("Left", ns, XmlConvert.ToString(Left));
            writer.WriteElementString("Bottom", ns, XmlConvert.ToString(Bottom));
            writer.WriteElementString("Right", ns, XmlConvert.ToString(Right));
            // The size is written with the invariant culture, so its text does not depend on the
            // user's locale.
            writer.WriteElementString("mapImageSize", ns, mapImageSize.ToString(CultureInfo.InvariantCulture));
        }

        #endregion
        #endregion
    }
}
