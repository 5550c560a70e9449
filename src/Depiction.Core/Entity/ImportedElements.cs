/*
 * Elements read by one import, split into those with a place on the map and those without.
 */
using System.Collections.Generic;
using Depiction.API.Interface;

namespace Depiction.Core.Entity
{
    public class ImportedElements
    {
        public ImportedElements()
        {
            GeocodedElements = new List<IElement>();
            UngeocodedElements = new List<IElement>();
        }

        public List<IElement> GeocodedElements { get; private set; }
        public List<IElement> UngeocodedElements { get; private set; }

        public int Count { get { return GeocodedElements.Count + UngeocodedElements.Count; } }
        public int GeocodedElementCount { get { return GeocodedElements.Count; } }

        public IElement GetFirstGeocodedElement()
        {
            return GeocodedElements.Count == 0 ? null : GeocodedElements[0];
        }
    }
}
