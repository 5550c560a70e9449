/*
 * Turns what a data provider fetched into elements, geocoded or not.
 */
using Depiction.Core.Entity;
using Depiction.DomainModel.Data;

namespace Depiction.DomainModel.Interface
{
    public interface IDataConverter
    {
        ImportedElements ConvertToElements(object data, RequestData requestData);
    }
}
