/*
 * Turns a fetched map image with its corners into an image element through the librarian.
 */
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Entity;
using Depiction.DomainModel.Interface;

namespace Depiction.DomainModel.Data.Converters
{
    public class RasterImageToElementConverter : IDataConverter
    {
        public ImportedElements ConvertToElements(object data, RequestData requestData)
        {
            var result = new ImportedElements();
            var element = CommonData.ElementLibrarian.CreateImageElement((ImageElementInfo)data);
            if (element != null)
                result.GeocodedElements.Add(element);
            return result;
        }
    }
}
