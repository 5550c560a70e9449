/*
 * The program's client of the product's web service: usage metrics (sent at once or queued until
 * the program closes), the region codes of a box and the Quickstart sources of those regions, and
 * publishing a depiction to the web. The service's address is Settings.WebServiceAddress.
 * Metrics and Quickstart look-ups never stop the caller when the service can't be reached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using Depiction.API;
using Depiction.API.ValueObject;
using Depiction.DomainModel.Properties;
using Depiction.DomainModel.UnifiedDepictionWebService;

namespace Depiction.DomainModel.WebService
{
    public static class WebServiceFacade
    {
        private static readonly List<UsageMetric> queuedMetrics = new List<UsageMetric>();

        internal static T Call<T>(Func<IUnifiedDepictionWebService, T> call)
        {
            var binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue, SendTimeout = TimeSpan.FromMinutes(10) };
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            var factory = new ChannelFactory<IUnifiedDepictionWebService>(binding, new EndpointAddress(Settings.Default.WebServiceAddress));
            try
            {
                var result = call(factory.CreateChannel());
                factory.Close();
                return result;
            }
            catch
            {
                factory.Abort();
                throw;
            }
        }

        private static T CallOrDefault<T>(Func<IUnifiedDepictionWebService, T> call, string what)
        {
            try
            {
                return Call(call);
            }
            catch (Exception ex) when (ex is CommunicationException || ex is TimeoutException)
            {
                DepictionAccess.Instance?.NotificationService?.WriteToLog("Web service: could not " + what, ex);
                return default(T);
            }
        }

        public static UsageMetric Metric(MetricType type, string detail, string key)
        {
            return new UsageMetric { Key = key, Type = type, Detail = detail, Time = DateTime.UtcNow };
        }

        /// <summary>Sends the metrics when use is logged (a trial), keyed by its activation code.</summary>
        public static void LogUsageMetric(MetricType type, string detail)
        {
            if (DomainAccess.LogUse) SendMetrics(Metric(type, detail, DomainAccess.LogKey));
        }

        /// <summary>Keeps the metric, when use is logged, until LogQueuedMetrics sends the queue.</summary>
        public static void QueueUsageMetric(MetricType type, string detail)
        {
            if (!DomainAccess.LogUse) return;
            lock (queuedMetrics) queuedMetrics.Add(Metric(type, detail, DomainAccess.LogKey));
        }

        public static void LogQueuedMetrics()
        {
            UsageMetric[] metrics;
            lock (queuedMetrics)
            {
                metrics = queuedMetrics.ToArray();
                queuedMetrics.Clear();
            }
            if (metrics.Length > 0) SendMetrics(metrics);
        }

        public static void SendMetrics(params UsageMetric[] metrics)
        {
            CallOrDefault(s => { s.LogMetrics(metrics); return true; }, "log usage metrics");
        }

        /// <returns>The codes of the regions the box lies in, or null when the service can't be reached.</returns>
        public static string[] GetRegionCodesForRegion(BoundingBox region)
        {
            return CallOrDefault(s => s.GetRegionCodes(region.Top, region.Left, region.Bottom, region.Right), "get the region codes");
        }

        /// <returns>The Quickstart sources of the regions, or null when the service can't be reached.</returns>
        public static QuickstartItem[] GetQuickstartSourcesByRegionCodes(string[] regionCodes)
        {
            return CallOrDefault(s => s.GetQuickstartSources(regionCodes ?? new string[0]), "get the Quickstart sources");
        }

        /// <summary>
        /// Uploads the depiction file and its web-viewer site zip. A refusal by the service comes back as a FaultException.
        /// </summary>
        public static void DoPublishToWeb(string userName, string password, string title, string description, string fileName,
                                          string[] tags, string depictionFile, string webSiteZipFile)
        {
            var depiction = new PublishedDepiction
            {
                UserName = userName, Password = password, Title = title, Description = description, FileName = fileName,
                Tags = tags, Depiction = File.ReadAllBytes(depictionFile), WebSite = File.ReadAllBytes(webSiteZipFile)
            };
            Call(s => { s.PublishToWeb(depiction); return true; });
        }
    }
}
