/*
 * Geometry contract for spatial tests and status: intersection with another instance of this same
 * interface, a bounding geometry, emptiness, validity and a geometry-type name.
 */
using Depiction.API.ValueObject;
using NetTopologySuite.Geometries;

namespace Depiction.API.Interface
{
    /// <summary>
    /// Interface for utility functions that operate on spatial data, most commonly polygons.
    /// </summary>
    public interface IDepictionSpatialData
    {
        /// <summary>
        /// Return true if this interface intersects in any part with a passed geometry.
        /// </summary>
        /// <param name="g">Geometry potentially intersecting this instance.</param>
        /// <returns>True if any part of this is contained in g.</returns>
        bool Intersects(IDepictionSpatialData g);

        /// <summary>
        /// The bounds come back as a DepictionGeometry, not as the BoundingBox type used by the
        /// gatherer and cache methods.
        /// </summary>
        DepictionGeometry BoundingBox {get;}

        bool IsEmpty { get; }

        bool IsValid { get; }

        /// <summary>
        /// A name for the geometry kind, returned as free text rather than an enum.
        /// </summary>
        string GeometryType { get; }

    }
}
