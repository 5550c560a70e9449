/*
 * Fetches GML file data as a string, reports status through an out Response, and can be cancelled.
 */
using Depiction.Core.Entity;

namespace Depiction.Core.Interface
{
    public interface IDataRetriever
    {
        string RequestGMLFileData(string filePath, out Response responseOut);
        void Cancel();
    }
}
