/*
 * Drives a data request built by DataRequestFactory from a stub provider and a converter that
 * records every object it is given. An async run must raise AddingElements and then
 * RequestComplete, and the test waits on an event for that. A sync run whose provider returns null
 * skips conversion but still completes. After Cancel, the provider's Cancel has run and a further
 * request converts nothing.
 */
using System.Collections.Generic;
using System.Threading;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.Core.Entity;
using Depiction.DomainModel.Data;
using Depiction.DomainModel.Interface;
using Xunit;

namespace Depiction.Tests
{
    public class DataRequestTests
    {
        private class FileProvider : IDataProvider
        {
            public string File;
            public bool Canceled;
            /// <summary>
            /// Returns whatever File holds at call time, so the test can switch the provider's
            /// answer between runs.
            /// </summary>
            public object GetData(RequestData requestData) { return File; }
            public void Cancel() { Canceled = true; }
        }

        private class RecordingConverter : IDataConverter
        {
            public readonly List<object> Converted = new List<object>();

            public ImportedElements ConvertToElements(object data, RequestData requestData)
            {
                Converted.Add(data);
                return new ImportedElements();
            }
        }

        [Fact]
        public void ProviderDataIsConvertedAndListenersHearOfItInOrder()
        {
            var provider = new FileProvider { File = "roads.gml" };
            var converter = new RecordingConverter();
            var requestData = new RequestData { SourceName = "roads.gml", SourceType = SourceType.File, AutoAddToStory = false };
            IDataRequest request = DataRequestFactory.CreateDataRequest(provider, converter, requestData);
            var heard = new List<string>();
            request.AddingElements += r => heard.Add("adding " + r.ElementsCreated.Count);
            var done = new ManualResetEvent(false);
            request.RequestComplete += r => { heard.Add("complete"); done.Set(); };

            request.RequestAsync();

            // The five-second timeout fails the test instead of leaving it hung if the request
            // never completes.
            Assert.True(done.WaitOne(5000));
            Assert.Equal(new[] { "adding 0", "complete" }, heard.ToArray());
            Assert.Equal(new object[] { "roads.gml" }, converter.Converted.ToArray());
            Assert.Same(requestData, request.DataRequestResponse.RequestData);
            // The display name shown for the request comes from the request data's SourceName.
            Assert.Equal("roads.gml", ((IDataRequestView)request).DisplayName);

            provider.File = null;
            heard.Clear();
            request.RequestSync();
            // With null data the converter is not called and AddingElements does not fire, but
            // RequestComplete still does.
            Assert.Equal(new[] { "complete" }, heard.ToArray());

            ((IDataRequestView)request).Cancel();
            provider.File = "again.gml";
            request.RequestSync();
            Assert.True(provider.Canceled);
            // Once cancelled, the request with "again.gml" never reaches the converter, so it
            // still holds only the first "roads.gml".
            Assert.Single(converter.Converted);
        }
    }
}
