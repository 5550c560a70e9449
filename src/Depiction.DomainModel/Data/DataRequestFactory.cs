/*
 * Builds a DataRequest from a provider, a converter and request data, handing it back as an
 * IDataRequest.
 */
using Depiction.DomainModel.Interface;

namespace Depiction.DomainModel.Data
{
    public static class DataRequestFactory
    {
        public static IDataRequest CreateDataRequest(IDataProvider provider, IDataConverter converter, RequestData requestData)
        {
            return new DataRequest(provider, converter, requestData);
        }
    }
}
