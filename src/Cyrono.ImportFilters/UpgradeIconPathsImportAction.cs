/*
 * Rewrites old icon identifiers to their current names. DoImportAction loads the element
 * repository from the source Elements folder, runs UpgradeIcon on every element, and saves the
 * result to the Elements folder of toDirectory. It then loads the prototypes from the source
 * ElementTypes folder, upgrades them the same way, and saves them to the ElementTypes folder of
 * toDirectory. UpgradeIcon replaces an IconPath value that is a key in lookups and then recurses
 * into children.
 */
using System.Collections.Generic;
using System.IO;
using Depiction.API.Interface;
using Depiction.Core.Interface;
using Depiction.Core.Service;
using Depiction.DomainModel.Factory;
using Depiction.DomainModel.Repository;

namespace Cyrono.ImportFilters
{
    public class UpgradeIconPathsImportAction : IImportAction
    {
        /// <summary>
        /// Maps an old IconPath value to its replacement by exact, case-sensitive string. No
        /// replacement is itself a key, so applying the map twice gives the same result as applying
        /// it once. For example, xaml:Cyrono.Fire becomes xaml:Cyrono.FireReport and then stays
        /// that way.
        /// </summary>
        private readonly Dictionary<string, string> lookups = new Dictionary<string, string>
                                                    {
                                                        { "xaml:BlankDot", "xaml:Cyrono.BlankDot" },
                                                        { "xaml:Cyrono.Core.Entity.AnnotationElement", "xaml:Cyrono.Notes" },
                                                        { "xaml:Cyrono.DownedPowerLine", "xaml:Cyrono.PowerLineDown" },
                                                        { "xaml:Cyrono.EicBuilding", "xaml:Cyrono.IncidentCommandPost" },
                                                        { "xaml:Cyrono.EocBuilding", "xaml:Cyrono.EmergencyOperationsCenter" },
                                                        { "xaml:Cyrono.Fire", "xaml:Cyrono.FireReport" },
                                                        { "xaml:Cyrono.Handicapped", "xaml:Cyrono.SpecialNeedsPerson" },
                                                        { "xaml:Cyrono.Police", "xaml:Cyrono.PoliceUnit" },
                                                        { "xaml:Cyrono.PolygonalBarrier", "xaml:Cyrono.Shapes" },
                                                        { "xaml:Cyrono.PowerOutage", "xaml:Cyrono.PowerOutageReport" },
                                                        { "xaml:Cyrono.RedCrossStreetSheets", "xaml:Cyrono.RedCrossERV" },
                                                        { "xaml:Cyrono.USNationalWeatherService", "xaml:Cyrono.USNationalWeatherService24HourForecast" },
                                                        { "xaml:Cyrono.WaterBodies", "xaml:Cyrono.Waterbody" },
                                                        { "xaml:Cyrono.Waypoint", "xaml:Cyrono.RouteWayPoint" }
                                                    };

        public void DoImportAction(string directory, string toDirectory)
        {
            string elementDir = Path.Combine(directory, "Elements");
            var repository =
                SerializationService.DeserializeFromFolder<ElementRepository>(
                    "ElementRepository", "Elements.xml", elementDir);

            // A null repository ends the action here, so the ElementTypes templates are not
            // upgraded or saved either.
            if (repository == null) return;
            // for each element -- find ICONPATH property and lookup upgraded path
            foreach (var element in repository.AllElements)
                UpgradeIcon(element);

            // upgrade elements
            string newDirectory = Path.Combine(toDirectory, "Elements");
            SerializationService.SerializeToFolder("ElementRepository", repository,
                                                        "Elements.xml", newDirectory);

            // upgrade dmls templates
            string originalDirectory = Path.Combine(directory, "ElementTypes");

            var prototypes = new PrototypeRepository();
            prototypes.LoadPrototypesFromDirectory(originalDirectory);

            // Templates go through the same recursive UpgradeIcon as saved elements, so both get
            // identical mappings.
            foreach (var elm in prototypes.AvailableElementPrototypes)
            {
                UpgradeIcon(elm);
            }

            string saveDirectory = Path.Combine(toDirectory, "ElementTypes");
            prototypes.SavePrototypesToDirectory(saveDirectory);

        } // DoImportAction

        void UpgradeIcon(IElement element)
        {
            var iconProperty = element.GetProperty("IconPath");
            // Returning here also skips the children. Within this recursion, children of an
            // element that has no IconPath property are not visited.
            if (iconProperty == null) return;
            // Values with no entry, such as paths already upgraded, are left unchanged. When a
            // value is replaced, the property's current SetWeight is passed back in.
            if (lookups.ContainsKey((string)iconProperty.Value))
                iconProperty.Set(lookups[(string)iconProperty.Value], false, iconProperty.SetWeight);

            foreach (var child in element.Children)
                UpgradeIcon(child);
        }
    }
}
