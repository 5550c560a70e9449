/*
 * Checks the element definition files. Every shipped definition loads through
 * ElementDefinition.Load, a saved definition reads back unchanged, and XML with a wrong root or an
 * unknown property type is refused with a specific exception.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Depiction.API.Rule;
using Depiction.Core;
using Depiction.DomainModel.Factory;
using Depiction.Resources;
using Xunit;

namespace Depiction.Tests
{
    // The shipped definitions reach a folder the way start-up copies them, then are read as
    // PrototypeRepository reads them (the prototype elements themselves are WPF-typed).
    [Collection("CommonData")]
    public class ElementDefinitionTests
    {
        /// <summary>
        /// Points the shared path service at the test folder, copies the "dml" resources into its
        /// element path, and returns every file there with the definition extension.
        /// </summary>
        private static string[] ShippedDefinitions(TestFolder folder)
        {
            CommonData.depictionAccessInternalHandle.ApplicationPathService = folder;
            DefaultResourceCopier.CopyResourcesToDirectory(folder.DepictionElementPath, "dml", true);
            return Directory.GetFiles(folder.DepictionElementPath, "*" + ElementDefinition.FileExtension);
        }

        [Fact]
        public void EveryShippedDefinitionReadsAndTheTypesTheCodeNamesAreThere()
        {
            using (var folder = new TestFolder())
            {
                // ToDictionary throws on a repeated key, so this line also requires that no two
                // shipped definitions share an element type.
                var definitions = ShippedDefinitions(folder).Select(ElementDefinition.Load).ToDictionary(d => d.ElementType);

                foreach (var type in new[] { "Image", "RouteWaypoint", "FreeformRouteWaypoint", "RoadNetwork", "Elevation", "AutoDetect", "WaterBody",
                                             "USNationalWeatherService24HourForecast", "Antenna", "Tower", "RouteRoadNetwork", "RouteUserDrawn" })
                    Assert.Contains("Depiction.Plugin." + type, definitions.Keys);
                // Every definition must declare a DisplayName property.
                Assert.All(definitions.Values, d => Assert.Contains(d.Properties, p => p.Name == "DisplayName"));
            }
        }

        [Fact]
        public void ASavedDefinitionReadsBackTheSame()
        {
            using (var folder = new TestFolder())
            {
                // The Shape definition is used because it has a property with post-set actions and
                // a validation rule, which the round trip must keep.
                var original = ElementDefinition.Load(ShippedDefinitions(folder).Single(f => f.EndsWith("Depiction.Plugin.Shape.dml")));
                var copyPath = Path.Combine(folder.UserElementsDirectoryPath, "copy.dml");

                original.Save(copyPath);
                var copy = ElementDefinition.Load(copyPath);

                Assert.Equal(original.ElementType, copy.ElementType);
                Assert.Equal(original.TypeDisplayName, copy.TypeDisplayName);
                // Properties are compared in order by text, type and visibility, so Save must not
                // reorder them.
                Assert.Equal(original.Properties.Select(p => p.ToString()), copy.Properties.Select(p => p.ToString()));
                Assert.Equal(original.Properties.Select(p => p.PropertyType), copy.Properties.Select(p => p.PropertyType));
                Assert.Equal(original.Properties.Select(p => p.Visible), copy.Properties.Select(p => p.Visible));
                Assert.Equal(original.GenerateZoiActions["CreateShape"], copy.GenerateZoiActions["CreateShape"]);
                var radius = copy.Properties.Single(p => p.Name == "Radius");
                // Radius keeps both arguments of its "CreateShape" post-set action, in order.
                Assert.Equal(new[] { ".Radius", ".Shape" }, radius.PostSetActions["CreateShape"]);
                Assert.IsType<DataTypeValidationRule>(radius.ValidationRules.Single());
            }
        }

        [Fact]
        public void ADefinitionWithoutItsRootOrWithAnUnknownTypeIsRefused()
        {
            XNamespace ns = "http://geodata.example";
            // The root element is not in the definition namespace, so the definition is refused
            // with a FormatException.
            Assert.Throws<FormatException>(() => ElementDefinition.Read(new XElement("elementDefinition", new XAttribute("elementType", "X"))));
            // The right root but no elementType attribute is also a FormatException.
            Assert.Throws<FormatException>(() => ElementDefinition.Read(new XElement(ns + "elementDefinition")));
            var unknownType = new XElement(ns + "elementDefinition", new XAttribute("elementType", "X"),
                                           new XElement(ns + "property", new XAttribute("name", "P"), new XAttribute("type", "No.Such.Type")));
            // A property type that cannot be resolved surfaces as a TypeLoadException, not a
            // FormatException.
            Assert.Throws<TypeLoadException>(() => ElementDefinition.Read(unknownType));
        }
    }
}
