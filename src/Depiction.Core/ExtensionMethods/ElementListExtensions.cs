/*
 * What a group of elements has in common, for editing them together: the properties every one of
 * them holds (as the first element holds them) and the tags every one of them carries.
 */
using System.Collections.Generic;
using System.Linq;
using Depiction.API.Interface;

namespace Depiction.Core.ExtensionMethods
{
    public static class ElementListExtensions
    {
        public static IEnumerable<IProperty> CommonProperties(this IList<IElement> elements)
        {
            if (elements.Count == 0) return Enumerable.Empty<IProperty>();
            return elements[0].Properties.Where(property => elements.All(element => element.HasProperty(property.Name)));
        }

        public static IList<string> CommonTags(this IList<IElement> elements)
        {
            if (elements.Count == 0 || CommonData.Story == null) return new List<string>();
            var tags = CommonData.Story.Tags;
            return tags.GetTagsByElement(elements[0]).Where(tag => elements.All(element => tags.GetTagsByElement(element).Contains(tag))).ToList();
        }
    }
}
