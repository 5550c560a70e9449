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
    }
}
