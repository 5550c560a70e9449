/*
 * The add-ins the program runs (behaviours, conditions, tilers, element gatherers, geocoders and
 * password add-ins), found with System.AddIn in the pipeline folder
 * (ApplicationPathService.AddinPipelinePath) and keyed by their [AddIn] names: the keys that
 * element actions, interaction rules, the tiling setting and quickstart items use. Behaviours,
 * conditions and tilers are activated once each in the program's own application domain
 * (behaviours keep state between runs); element gatherers and geocoders are kept as the means to
 * activate them, which ElementGathererRetriever and GeocoderRetriever use when a request needs one.
 * (No field names a System.AddIn type, so that the repository's type loads where System.AddIn
 * can't.)
 */
using System;
using System.AddIn.Hosting;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Depiction.API;
using Depiction.DomainModel.Pusher;
using Depiction.Behavior.HostView;
using Depiction.Condition.HostView;
using Depiction.PasswordUILess;
using Depiction.ElementGatherer.HostView;
using Depiction.Geocoder.HostView;
using Depiction.TileProvider.HostView;
using Depiction.Utility;

namespace Depiction.DomainModel.Repository
{
    public static class AddinRepository
    {
        /// <summary>
        /// The pipeline the program ships, beside its assemblies (the build writes it to bin/Depiction/AddinPipeline,
        /// beside the program's assemblies in bin/Depiction).
        /// </summary>
        private const string ShippedPipelineFolder = "AddinPipeline";

        public static readonly Dictionary<string, BehaviorHostView> InstalledBehaviors = new Dictionary<string, BehaviorHostView>();
        public static readonly Dictionary<string, ConditionHostView> InstalledConditions = new Dictionary<string, ConditionHostView>();
        /// <summary>Add-ins that supply a user name and password (offered in the settings for the proxy).</summary>
        public static readonly Dictionary<string, IPasswordUILess> PasswordAddins = new Dictionary<string, IPasswordUILess>();
        public static readonly Dictionary<string, TileProviderHostView> InstalledTilers = new Dictionary<string, TileProviderHostView>();
        public static readonly Dictionary<string, Func<ElementGathererProxy>> InstalledElementGatherers = new Dictionary<string, Func<ElementGathererProxy>>();
        public static readonly Dictionary<string, Func<GeocoderHostView>> InstalledGeocoders = new Dictionary<string, Func<GeocoderHostView>>();

        /// <summary>
        /// The names of the add-ins found by the last Initialize.
        /// </summary>
        public static List<string> AvailableAddins { get; private set; } = new List<string>();

        /// <summary>
        /// Copies the shipped pipeline into the pipeline folder, updates (or with rebuild, rebuilds)
        /// the add-in store there, activates the behaviours, conditions and tilers not yet held and
        /// keeps the means to activate the element gatherers and geocoders.
        /// </summary>
        public static void Initialize(bool rebuild)
        {
            var pipelinePath = DepictionAccess.ApplicationPathService.AddinPipelinePath;
            FileSystemHelper.CopyDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ShippedPipelineFolder), pipelinePath, true);

            var warnings = rebuild ? AddInStore.Rebuild(pipelinePath) : AddInStore.Update(pipelinePath);
            foreach (var warning in warnings)
                DepictionAccess.NotificationService.WriteToLog(warning);

            var behaviors = AddInStore.FindAddIns(typeof(BehaviorHostView), pipelinePath);
            var conditions = AddInStore.FindAddIns(typeof(ConditionHostView), pipelinePath);
            var tilers = AddInStore.FindAddIns(typeof(TileProviderHostView), pipelinePath);
            var gatherers = AddInStore.FindAddIns(typeof(ElementGathererHostView), pipelinePath);
            var geocoders = AddInStore.FindAddIns(typeof(GeocoderHostView), pipelinePath);
            var passwordAddins = AddInStore.FindAddIns(typeof(IPasswordUILess), pipelinePath);
            Activate(behaviors, InstalledBehaviors);
            Activate(conditions, InstalledConditions);
            Activate(tilers, InstalledTilers);
            Activate(passwordAddins, PasswordAddins);
            foreach (var token in gatherers)
                InstalledElementGatherers[token.Name] = () => new ElementGathererProxy(token.Activate<ElementGathererHostView>(AppDomain.CurrentDomain), token.Description);
            foreach (var token in geocoders)
                InstalledGeocoders[token.Name] = () => token.Activate<GeocoderHostView>(AppDomain.CurrentDomain);
            AvailableAddins = behaviors.Concat(conditions).Concat(tilers).Concat(gatherers).Concat(geocoders).Concat(passwordAddins).Select(token => token.Name).ToList();
        }

        private static void Activate<T>(IEnumerable<AddInToken> tokens, Dictionary<string, T> installed)
        {
            foreach (var token in tokens.Where(t => !installed.ContainsKey(t.Name)))
                installed[token.Name] = token.Activate<T>(AppDomain.CurrentDomain);
        }

        public static BehaviorHostView GetBehavior(string key)
        {
            return Get(InstalledBehaviors, key, "behaviour");
        }

        public static ConditionHostView GetCondition(string key)
        {
            return Get(InstalledConditions, key, "condition");
        }

        private static T Get<T>(Dictionary<string, T> installed, string key, string kind)
        {
            T addin;
            if (!installed.TryGetValue(key, out addin))
                throw new KeyNotFoundException(string.Format("No {0} add-in named \"{1}\" is installed", kind, key));
            return addin;
        }
    }
}
