/*
 * Outcome of one data request: the file it wrote and whether it succeeded or was cancelled.
 */
namespace Depiction.Core.Entity
{
    public class Response
    {
        public string ResponseFile { get; set; }
        public bool IsRequestSuccessful { get; set; }
        public bool IsRequestCanceled { get; set; }
    }
}
