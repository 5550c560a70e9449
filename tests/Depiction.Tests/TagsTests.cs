/*
 * Checks how saved tags are read back. ReadSavedTags writes key and tag pairs inside a Tags
 * element under the name restoredTags, then reads them with Tags.ReadXml. The test shows that
 * lookups fail until RestoreElements has joined the pairs to loaded elements, and that pairs whose
 * element is not among those elements are dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using Depiction.Core.Service;
using Xunit;

namespace Depiction.Tests
{
    public class TagsTests
    {
        private static Tags ReadSavedTags(params KeyValuePair<string, string>[] elementKeyAndTag)
        {
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text))
            {
                writer.WriteStartElement("Tags");
                SerializationService.Serialize("restoredTags", new List<KeyValuePair<string, string>>(elementKeyAndTag), writer);
                writer.WriteEndElement();
            }
            var tags = new Tags();
            using (var reader = XmlReader.Create(new StringReader(text.ToString())))
            {
                // MoveToContent puts the reader on the Tags element, where ReadXml starts.
                reader.MoveToContent();
                tags.ReadXml(reader);
            }
            return tags;
        }

        [Fact]
        public void SavedTagsAreUsableOnlyOnceJoinedToTheLoadedElementsAndTagsOfMissingElementsGo()
        {
            var tags = ReadSavedTags(new KeyValuePair<string, string>("element-1", "RoadNetwork"),
                                     new KeyValuePair<string, string>("element-2", "Elevation"));

            // xUnit's Assert.Throws matches the exact type, so these lookups must throw a plain
            // Exception, not a subclass of it.
            Assert.Throws<Exception>(() => tags.GetFirstElementByTag("RoadNetwork"));
            Assert.Throws<Exception>(() => tags.GetElementsByTag("Elevation"));

            tags.RestoreElements(new IElementInternal[0]);

            Assert.Null(tags.GetFirstElementByTag("RoadNetwork"));
            Assert.Empty(tags.GetElementsByTag("Elevation"));
            Assert.Equal(0, tags.Count);
        }
    }
}
