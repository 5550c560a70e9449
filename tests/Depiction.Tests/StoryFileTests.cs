/*
 * Exercises the ways a story is stored: packing a folder tree into one file and unpacking it,
 * writing and reading repositories with SerializationService, reading item lists from XML, binary
 * persistence of a single object, and the version check and upgrade that StoryPersistence runs on
 * a tree. Tree() makes each test's folder with a story file that carries only a version. The tests
 * share the static CommonData handle and StoryPersistence's recorded original version. That is why
 * the class sits in the CommonData collection: xUnit runs the tests of one collection one after
 * another.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Linq;
using Depiction.API;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Service;
using Depiction.DomainModel;
using Depiction.DomainModel.DepictionExceptions;
using Depiction.DomainModel.Interaction;
using Depiction.DomainModel.Repository;
using Xunit;

namespace Depiction.Tests
{
    // Story files: the zip container, the parts written by SerializationService as the subtree
    // loaders write them, and the version check with the import filters on old trees.
    [Collection("CommonData")]
    public class StoryFileTests
    {
        /// <summary>
        /// With a null version no story file is written, which leaves an empty folder. Otherwise
        /// the story file holds only a storyMemento root with the version attribute, which is all
        /// UpgradeTree's version check reads in these tests.
        /// </summary>
        internal static string Tree(TestFolder folder, string name, int? version)
        {
            var tree = Path.Combine(folder.Root, name);
            Directory.CreateDirectory(tree);
            if (version != null)
                new XDocument(new XElement("storyMemento", new XAttribute("version", version))).Save(Path.Combine(tree, StoryPersistence.StoryFilename));
            return tree;
        }

        [Fact]
        public void APackedTreeUnpacksWithItsFilesAndEmptyFolders()
        {
            using (var folder = new TestFolder())
            {
                CommonData.depictionAccessInternalHandle.ApplicationPathService = folder;
                var tree = Tree(folder, "tree", StoryPersistence.CurrentFileVersion);
                Directory.CreateDirectory(Path.Combine(tree, "RasterImages", "binaryFiles"));
                // The bytes include 0 and 255, so a copy that alters binary content would show in
                // the comparison after unpacking.
                File.WriteAllBytes(Path.Combine(tree, "RasterImages", "binaryFiles", "0.png"), new byte[] { 137, 80, 78, 71, 0, 255 });
                // An empty folder is added to check that folders holding no files survive the
                // round trip.
                Directory.CreateDirectory(Path.Combine(tree, "ElementTypes"));
                var file = Path.Combine(folder.Root, "story.dpn");

                StoryPersistence.PackTree(tree, file);
                var unpacked = Path.Combine(folder.Root, "unpacked");
                StoryPersistence.UnpackTree(file, unpacked);

                Assert.Equal(new byte[] { 137, 80, 78, 71, 0, 255 }, File.ReadAllBytes(Path.Combine(unpacked, "RasterImages", "binaryFiles", "0.png")));
                // The story file must come back with exactly the text it was packed with.
                Assert.Equal(File.ReadAllText(Path.Combine(tree, StoryPersistence.StoryFilename)), File.ReadAllText(Path.Combine(unpacked, StoryPersistence.StoryFilename)));
                Assert.True(Directory.Exists(Path.Combine(unpacked, "ElementTypes")));
            }
        }

        [Fact]
        public void InteractionRulesWrittenToTheirFolderReadBackFromTheFileStream()
        {
            using (var folder = new TestFolder())
            {
                var dataPath = Path.Combine(folder.Root, "tree", "InteractionRules");
                var rules = new InteractionRuleRepository();
                rules.LoadRules(new[] { InteractionRuleTests.Rule("Flood", "Depiction.Plugin.Elevation", "Depiction.Plugin.Flood", "Depiction.Plugin.RoadNetwork") });

                // The read is given the same element name and data path as the write.
                SerializationService.SerializeToFolder("InteractionRules", rules, "InteractionRules.xml", dataPath);
                InteractionRuleRepository read;
                using (var stream = File.OpenRead(Path.Combine(dataPath, "InteractionRules.xml")))
                    read = SerializationService.DeserializeFromFolder<InteractionRuleRepository>("InteractionRules", stream, dataPath);

                var rule = read.InteractionRules.Single();
                Assert.Equal("Flood", rule.Name);
                Assert.Equal("Depiction.Plugin.Elevation", rule.Publisher);
                // Subscribers come back in the order they were given.
                Assert.Equal(new[] { "Depiction.Plugin.Flood", "Depiction.Plugin.RoadNetwork" }, rule.Subscribers);
            }
        }

        [Fact]
        public void AnItemListThatFailsPartwayThrowsAndAMissingOneReadsEmpty()
        {
            // Every element sits in the namespace the reader is then moved to; {0} takes either a
            // second item or nothing.
            const string strings = "<list xmlns='http://www.mapstory.example'><String>a</String>{0}</list>";
            var reader = XmlReader.Create(new StringReader(string.Format(strings, "<Int32>5</Int32>")));
            reader.ReadToFollowing("list", "http://www.mapstory.example");
            // An Int32 item cannot be read as a string, so reading the list fails after its first
            // item with a SerializationException.
            Assert.Throws<SerializationException>(() => SerializationService.DeserializeItemList<string>("list", typeof(string), reader));

            reader = XmlReader.Create(new StringReader(string.Format(strings, "")));
            reader.ReadToFollowing("list", "http://www.mapstory.example");
            // Asking for an element name that is not at the reader gives an empty list and leaves
            // the reader on list, so the next call still reads its one item. Swapping these two
            // calls would change what the first one sees.
            Assert.Empty(SerializationService.DeserializeItemList<string>("missing", typeof(string), reader));
            Assert.Equal(new[] { "a" }, SerializationService.DeserializeItemList<string>("list", typeof(string), reader));
        }

        [Fact]
        public void APersistedObjectReadsBackAndAFileOfOtherTypesIsRefused()
        {
            using (var folder = new TestFolder())
            {
                var file = Path.Combine(folder.Root, "box.bin");
                var persistence = new PersistenceService<BoundingBox>();
                var box = new BoundingBox(new LatitudeLongitude(10, 20), new LatitudeLongitude(6, 26)) { MapImageSize = new System.Windows.Size(800, 600) };
                persistence.Save(box, file);
                // The box is compared after a save and a retrieve through the same file.
                Assert.Equal(box, persistence.Retrieve(file));

                // The file is overwritten with a binary-serialized Version, a readable object of
                // another type. Retrieve must refuse it with a SerializationException rather than
                // return it.
                using (var stream = File.Create(file))
                    new BinaryFormatter().Serialize(stream, new Version(1, 2));
                Assert.Throws<SerializationException>(() => persistence.Retrieve(file));
            }
        }

        [Fact]
        public void ACurrentTreeLoadsAsItIsAndANewerOneIsRefused()
        {
            using (var folder = new TestFolder())
            {
                var current = Tree(folder, "current", StoryPersistence.CurrentFileVersion);
                // A tree already at the current version is returned under its own path, with no
                // copy made, and the current version is recorded as the original.
                Assert.Equal(current, StoryPersistence.UpgradeTree(current));
                Assert.Equal(StoryPersistence.CurrentFileVersion, StoryPersistence.OriginalVersionOfCurrentLoadedDepiction);

                // A version above the current one and version 0 are both refused with
                // DepictionDeserializationException.
                var newer = Tree(folder, "newer", StoryPersistence.CurrentFileVersion + 1);
                Assert.Throws<DepictionDeserializationException>(() => StoryPersistence.UpgradeTree(newer));
                var unknown = Tree(folder, "unknown", 0);
                Assert.Throws<DepictionDeserializationException>(() => StoryPersistence.UpgradeTree(unknown));
            }
        }

        [Fact]
        public void AVersion4TreeIsUpgradedOnACopyByTheImportFilters()
        {
            using (var folder = new TestFolder())
            {
                CommonData.depictionAccessInternalHandle.ApplicationPathService = folder;
                // The old tree gets one interaction rule, an empty element repository and one
                // element type file, written by the same serialization calls the loaders read
                // with.
                var old = Tree(folder, "old", 4);
                var rules = new InteractionRuleRepository();
                rules.AddInteractionRule(new InteractionRule
                                             {
                                                 Name = "Calculate line of sight when elevation data changes", Author = "Cyrono, Inc.", Publisher = "Cyrono.Plugin.Elevation",
                                                 Description = "Any line-of-sight element, e.g. Tower, will automatically recalculate its coverage whenever a change is made to the underlying elevation data."
                                             }, false);
                SerializationService.SerializeToFolder("InteractionRules", rules, "InteractionRules.xml", Path.Combine(old, "InteractionRules"));
                SerializationService.SerializeToFolder("ElementRepository", new ElementRepository(), "Elements.xml", Path.Combine(old, "Elements"));
                Directory.CreateDirectory(Path.Combine(old, "ElementTypes"));
                File.WriteAllText(Path.Combine(old, "ElementTypes", "Cyrono.Plugin.Tower.dml"), "<elementDefinition />");

                // UpgradeTree works on a copy: the returned path differs from the old one, and 4
                // is recorded as the loaded story's original version.
                var upgraded = StoryPersistence.UpgradeTree(old);

                Assert.NotEqual(old, upgraded);
                Assert.Equal(4, StoryPersistence.OriginalVersionOfCurrentLoadedDepiction);
                var upgradedRules = SerializationService.DeserializeFromFolder<InteractionRuleRepository>("InteractionRules", "InteractionRules.xml", Path.Combine(upgraded, "InteractionRules"));
                // In the upgraded copy the rule carries its new name, with "arc" added. The
                // element type file is gone, and the empty repository still reads back.
                Assert.Equal(new[] { "Calculate line of sight arc when elevation data changes" }, upgradedRules.InteractionRules.Select(r => r.Name));
                Assert.False(File.Exists(Path.Combine(upgraded, "ElementTypes", "Cyrono.Plugin.Tower.dml")));
                var elements = SerializationService.DeserializeFromFolder<ElementRepository>("ElementRepository", "Elements.xml", Path.Combine(upgraded, "Elements"));
                Assert.Empty(elements.AllElements);
            }
        }
    }
}
