/*
 * What a data request is for: the source named on its elements, the region they must lie in, and
 * whether they go into the story and onto its backdrop.
 */
using Depiction.API.Enums;
using Depiction.API.ValueObject;

namespace Depiction.DomainModel.Data
{
    public class RequestData
    {
        public string SourceName { get; set; }
        public SourceType SourceType { get; set; }
        public BoundingBox RegionExtent { get; set; }
        public bool AutoAddToStory { get; set; }
        public bool AutoAddToBackdrop { get; set; }
    }

    public class DataRequestResponse
    {
        public DataRequestResponse(RequestData requestData)
        {
            RequestData = requestData;
        }

        public RequestData RequestData { get; private set; }
    }
}
