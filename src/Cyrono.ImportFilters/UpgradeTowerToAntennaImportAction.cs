/*
 * Converts tower elements into antennas. DoImportAction loads the element repository from the
 * source Elements folder and converts each element of the tower type. It writes the repository to
 * the Elements folder of toDirectory and then deletes the tower template file from the
 * ElementTypes folder of toDirectory. The conversion changes the type strings, reworks
 * HeightTolerance and Range, and adds orientation, field-of-view, sampling, frequency, power,
 * transmit and receive properties. When loading returns null, nothing is written or deleted.
 */
using System.Collections.Generic;
using System.IO;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.Rule;
using Depiction.API.ValueObject;
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using Depiction.Core.Service;
using Depiction.DomainModel.Repository;

namespace Cyrono.ImportFilters
{
    public class UpgradeTowerToAntennaImportAction : IImportAction
    {
        public void DoImportAction(string directory, string toDirectory)
        {
            string elementDir = Path.Combine(directory, "Elements");
            var repository =
                SerializationService.DeserializeFromFolder<ElementRepository>(
                    "ElementRepository", "Elements.xml", elementDir);

            if (repository == null) return;
            foreach (var element in repository.AllElements)
            {
                // Only the exact type string matches, so every other element is saved as loaded.
                if (element.ElementType == "Cyrono.Plugin.Tower")
                    ConvertTowerElementToAntenna(element);
            }

            string newDirectory = Path.Combine(toDirectory, "Elements");
            SerializationService.SerializeToFolder("ElementRepository", repository,
                                                        "Elements.xml", newDirectory);

            //remove the old tower dml file
            string elementTypesDir = Path.Combine(toDirectory, "ElementTypes");
            // The template is removed from the target folder only, and Delete runs only when
            // Exists reports the file.
            var towerDmlFile = new FileInfo(Path.Combine(elementTypesDir, "Cyrono.Plugin.Tower.dml"));
            if (towerDmlFile.Exists)
                towerDmlFile.Delete();
        }

        /// <summary>
        /// Mutates the element in place. The casts below require HeightTolerance to exist as a
        /// Property whose Value is an IMeasurement.
        /// </summary>
        private static void ConvertTowerElementToAntenna(IElement element)
        {
            element.ElementType = "Cyrono.Plugin.Antenna";
            element.TypeDisplayName = "Antenna";
            
            //change the displayname if it has the sample name
            var displayNameProperty = element.GetProperty("DisplayName");
            // A display name the user changed is kept. Only the exact sample text is replaced, and
            // the existing SetWeight is passed through.
            if(displayNameProperty != null && displayNameProperty.Value.Equals("Tower - line of sight"))
                displayNameProperty.Set("Antenna", false, displayNameProperty.SetWeight);

            var validationRules = new List<IValidationRule>
                                      {
                                          new DataTypeValidationRule(typeof (double), "Orientation angle must be a number."),
                                          new RangeValidationRule(0.0, 360.0)
                                      };
            // Orientation starts at 0 and must be a number from 0 to 360.
            element.AddProperty(new Property("Orientation", "Centerline orientation in degrees (0=north)", 0.0, validationRules.ToArray(), null, false));
                                                                          
            
            validationRules = new List<IValidationRule>
                                    {
                                        new DataTypeValidationRule(typeof (double), "Field of view must be a number."),
                                        new RangeValidationRule(1.0, 360.0)
                                    };
            // Width starts at 360, a full-circle field of view, and must be a number from 1 to
            // 360.
            element.AddProperty(new Property("Width", "Field of view in degrees", 360.0, validationRules.ToArray(), null, false));               

            
            // The existing HeightTolerance property is edited in place rather than replaced.
            var property = (Property)element.GetProperty("HeightTolerance");
            property.DisplayName = "Vertical accuracy";
            ((IMeasurement)property.Value).Value = 0.0;
            property.Visible = false;

            var range = element.GetProperty("Range");
            var distance = new Distance(MeasurementSystemAndScale.Metric, 2);
            // The old Range value carries over only when it is a Distance, and it is read and
            // written in metric. For example, an old metric range of 5 becomes a new range of 5,
            // while a missing or non-Distance range leaves the default of 2. The old property is
            // removed either way, so only the rebuilt Range with its minimum-zero rule remains.
            if(range != null)
            {
                var oldDistance = range.Value as Distance;
                if(oldDistance != null)
                    distance.SetValue(oldDistance.GetValue(MeasurementSystemAndScale.Metric), MeasurementSystemAndScale.Metric);
                element.RemoveProperty(range);
            }
            validationRules = new List<IValidationRule>
                                   {
                                       new DataTypeValidationRule(typeof (Distance), "Range must be a distance."),
                                       new MinValueValidationRule(new Distance(MeasurementSystemAndScale.Metric, 0))
                                   };
            element.AddProperty(new Property("Range", "Maximum distance", distance, validationRules.ToArray(), null, false));

            validationRules = new List<IValidationRule>
                                   {
                                       new DataTypeValidationRule(typeof (Distance), "Horizontal sampling must be a distance."),
                                       new MinValueValidationRule(new Distance(MeasurementSystemAndScale.ImperialLarge, 0))
                                   };
            // Resolution defaults to 150 in ImperialLarge, and its minimum rule uses the same
            // system.
            element.AddProperty(new Property("Resolution", "Horizontal sampling (larger => faster)",
                                                 new Distance(MeasurementSystemAndScale.ImperialLarge, 150), validationRules.ToArray(), null, false));

            validationRules = new List<IValidationRule>
                                   {
                                       new DataTypeValidationRule(typeof (double), "Frequency must be a number."),
                                       new MinValueValidationRule(0.0)
                                   };
            // Frequency and Wattage start at 0.0 and must be non-negative numbers. Like Transmit
            // and Receive below, they pass true as the last constructor argument, whereas the
            // earlier added properties pass false.
            element.AddProperty(new Property("Frequency", "Frequency (MHz)", 0.0, validationRules.ToArray(), null, true));

            validationRules = new List<IValidationRule>
                                   {
                                       new DataTypeValidationRule(typeof (double), "Power must be a number"),
                                       new MinValueValidationRule(0.0)
                                   };
            element.AddProperty(new Property("Wattage", "Power (watts)", 0.0, validationRules.ToArray(), null, true));
            
            // Transmit and Receive are booleans that start as false and have no validation rules.
            element.AddProperty(new Property("Transmit", "Transmit", false, null, null, true));
            element.AddProperty(new Property("Receive", "Receive", false, null, null, true));

        }
    }
}
