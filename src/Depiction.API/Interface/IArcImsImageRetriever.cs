/*
 * Fetches one map image for a bounding box from a web service, showing or hiding named layers, and
 * reports through resultingBox the box the returned image covers.
 */
using System.Collections.Generic;
using System.Drawing;
using Depiction.API.ValueObject;

namespace Depiction.API.Interface {
    public interface IArcImsImageRetriever {
        Bitmap GetTile(string webServiceUrl, BoundingBox boundingBox, IEnumerable<string> visibleLayers, IEnumerable<string> hiddenLayers, out BoundingBox resultingBox);
    }
}
