/*
 * Turns the rows of a CSV file into elements of one type, placed from their latitude and
 * longitude or geocoded from their address by the story's geocoder. A row that cannot be placed
 * gives an element that is not geocoded; a placed row outside the story's region is left out.
 */
using System.Linq;
using Depiction.API;
using Depiction.Core.Entity;
using Depiction.DataAdapter.Access.CsvParser;
using Depiction.DomainModel.Interface;

namespace Depiction.DomainModel.Data.Converters
{
    public class CsvFileToElementConverter : IDataConverter
    {
        private readonly string elementType;

        public CsvFileToElementConverter(string elementType)
        {
            this.elementType = elementType;
        }

        public ImportedElements ConvertToElements(object data, RequestData requestData)
        {
            var result = new ImportedElements();
            var region = requestData.RegionExtent;
            foreach (var record in CsvParserStrategy.ReadRecords((string)data))
            {
                var fields = record.NameValuePairs.Where(p => !CsvParserStrategy.IsLocationColumn(p.Key)).ToDictionary(p => p.Key, p => p.Value);
                var element = ImportedElementBuilder.CreateElement(elementType, fields, ElementPropertySource.CSV);
                var position = CsvParserStrategy.FindPosition(record, DomainAccess.DepictionGeocoder);
                if (position == null)
                {
                    result.UngeocodedElements.Add(element);
                    continue;
                }
                if (region != null && (position.Latitude > region.Top || position.Latitude < region.Bottom || position.Longitude < region.Left || position.Longitude > region.Right))
                    continue;
                element.SetPosition(position);
                result.GeocodedElements.Add(element);
            }
            return result;
        }
    }
}
