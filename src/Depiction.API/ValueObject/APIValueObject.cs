using System.CodeDom.Compiler;
using System.IO;
using System.Windows;
using System.Xml.Schema;
using System.Xml.Serialization;
using Depiction.API.ValueObject;
using NetTopologySuite.Geometries;
using System.Windows.Media.Effects;
using Depiction.API.Interface;

namespace Depiction.API.ValueObject
{
    public enum GeometryType
    {
        /// <summary>
        /// A <c>Point</c> Zone Of Influence
        /// </summary>
        Point,

        /// <summary>
        /// A <c>LineString</c> Zone Of Influence
        /// </summary>
        LineString,

        /// <summary>
        /// A <c>Polygon</c> Zone Of Influence
        /// </summary>
        Polygon,

        /// <summary>
        /// A <c>MultiPoint</c> Zone Of Influence
        /// </summary>
        MultiPoint,

        /// <summary>
        /// A <c>MultiLineString</c> Zone Of Influence
        /// </summary>
        MultiLineString,

        /// <summary>
        /// A <c>MultiPolygon</c> Zone Of Influence
        /// </summary>
        MultiPolygon,

        /// <summary>
        /// A <c>Coverage</c> Zone Of Influence
        /// </summary>
        Coverage,
    }
    public enum IconPathSource
    {
        File,
        EmbeddedResource,
        Story,
    }
    public delegate void MeasurementSystemChangedEvent(object obj);
}
