/*
 * The service reference of the product's web service (SOAP over HTTP): its contract and the data
 * it carries. The same file is compiled into the stand-in service under stubs/DepictionWebService,
 * so both ends speak one contract.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using Depiction.DomainModel.WebService;

namespace Depiction.DomainModel.UnifiedDepictionWebService
{
    [DataContract(Namespace = ServiceNamespace.Name)]
    public enum MetricType
    {
        [EnumMember] Started,
        [EnumMember] TrialCompleted,
        [EnumMember] NavigateMenu,
        [EnumMember] StoryElementAdded
    }

    [DataContract(Namespace = ServiceNamespace.Name)]
    public class UsageMetric
    {
        [DataMember] public string Key { get; set; }
        [DataMember] public MetricType Type { get; set; }
        [DataMember] public string Detail { get; set; }
        [DataMember] public DateTime Time { get; set; }
    }

    [DataContract(Namespace = ServiceNamespace.Name)]
    public class PublishedDepiction
    {
        [DataMember] public string UserName { get; set; }
        [DataMember] public string Password { get; set; }
        [DataMember] public string Title { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public string FileName { get; set; }
        [DataMember] public string[] Tags { get; set; }
        [DataMember] public byte[] Depiction { get; set; }
        [DataMember] public byte[] WebSite { get; set; }
    }

    [ServiceContract(Namespace = ServiceNamespace.Name)]
    public interface IUnifiedDepictionWebService
    {
        [OperationContract]
        void LogMetrics(UsageMetric[] metrics);

        [OperationContract]
        string[] GetRegionCodes(double top, double left, double bottom, double right);

        [OperationContract]
        QuickstartItem[] GetQuickstartSources(string[] regionCodes);

        /// <summary>Latitude and longitude of the address; empty when it is not known.</summary>
        [OperationContract]
        double[] Geocode(string address);

        [OperationContract]
        void PublishToWeb(PublishedDepiction depiction);
    }

    public static class ServiceNamespace
    {
        public const string Name = "http://www.mapstory.example/webservice";
    }
}

namespace Depiction.DomainModel.WebService
{
    /// <summary>
    /// A source of Quickstart data for a region: a portal catalogue entry, an element gatherer or a geocoder.
    /// </summary>
    [DataContract(Namespace = Depiction.DomainModel.UnifiedDepictionWebService.ServiceNamespace.Name)]
    public class QuickstartItem
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public string ElementType { get; set; }
        [DataMember] public string DataFacade { get; set; }
        [DataMember] public Dictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>();
    }
}
