/*
 * Fetches the data of a request: a file path, an image, ... for a data converter to read.
 */
using Depiction.DomainModel.Data;

namespace Depiction.DomainModel.Interface
{
    public interface IDataProvider
    {
        /// <summary>The data, or null when there is none.</summary>
        object GetData(RequestData requestData);
        void Cancel();
    }
}
