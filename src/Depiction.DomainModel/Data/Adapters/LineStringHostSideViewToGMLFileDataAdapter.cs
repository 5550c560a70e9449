/*
 * Lets a retriever that writes a GML file (KML, shapefile, WFS) serve as the provider of a data
 * request: the data is the GML file's path.
 */
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using Depiction.DomainModel.Interface;

namespace Depiction.DomainModel.Data.Adapters
{
    public class LineStringHostSideViewToGMLFileDataAdapter : IDataProvider
    {
        private readonly IDataRetriever retriever;
        private readonly string path;

        public LineStringHostSideViewToGMLFileDataAdapter(IDataRetriever retriever, string path)
        {
            this.retriever = retriever;
            this.path = path;
        }

        public object GetData(RequestData requestData)
        {
            Response response;
            string gmlFile = retriever.RequestGMLFileData(path, out response);
            if (response == null || !response.IsRequestSuccessful || response.IsRequestCanceled)
                return null;
            return gmlFile;
        }

        public void Cancel()
        {
            retriever.Cancel();
        }
    }
}
