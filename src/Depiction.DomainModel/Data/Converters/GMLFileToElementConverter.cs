/*
 * Turns a GML file into elements of one type: a point feature places the element, any other
 * geometry becomes its zone of influence, and a feature without geometry gives an element that is
 * not geocoded.
 */
using Depiction.API;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core.Entity;
using Depiction.DomainModel.Interface;
using NetTopologySuite.Geometries;

namespace Depiction.DomainModel.Data.Converters
{
    public class GMLFileToElementConverter : IDataConverter
    {
        private readonly string elementType;

        public GMLFileToElementConverter(string elementType)
        {
            this.elementType = elementType;
        }

        public ImportedElements ConvertToElements(object data, RequestData requestData)
        {
            var result = new ImportedElements();
            foreach (var feature in new OgrLayerParserUtility().GetFeaturesFromGmlFile((string)data, requestData.RegionExtent, requestData.SourceName))
            {
                var element = ImportedElementBuilder.CreateElement(elementType, feature.Fields, ElementPropertySource.OGR);
                var point = feature.OgrGeometry as Point;
                if (point != null)
                    element.SetPosition(new LatitudeLongitude(point.Y, point.X));
                else if (feature.OgrGeometry != null && !feature.OgrGeometry.IsEmpty)
                    element.ZoneOfInfluence.SetGeometry(new DepictionGeometry(feature.OgrGeometry));
                if (element.IsGeoLocated)
                    result.GeocodedElements.Add(element);
                else
                    result.UngeocodedElements.Add(element);
            }
            return result;
        }
    }
}
