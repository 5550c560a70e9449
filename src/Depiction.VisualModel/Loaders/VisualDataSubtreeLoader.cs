/*
 * Saves and reloads the memento's visual data under the "VisualData" name, storing it in the
 * subtree's XML file and data folder.
 */
using System.IO;
using System.Reflection;
using Depiction.Core.Service;
using Depiction.DomainModel.Interface;
using Depiction.DomainModel.ValueObject;
using Depiction.VisualModel.Entity;

namespace Depiction.VisualModel.Loaders
{
    /// <summary>
    /// Saves and loads all stuff under a story project's visualData folder
    /// </summary>
    [Obfuscation(StripAfterObfuscation = true, ApplyToMembers = true, Exclude = true)]
    public class VisualDataSubtreeLoader : BaseSubtreeLoader
    {
        public override void SaveSubtree(PersistenceMemento memento, SubtreeInfo subtreeInfo)
        {
            // The as cast yields null when the memento's visual data is not a VisualData instance,
            // and that null is then passed on for serialization.
            SerializationService.SerializeToFolder<VisualData>("VisualData", memento.VisualData as VisualData, subtreeInfo.XMLFileName, subtreeInfo.DataPath);
        }

        protected override void Load(PersistenceMemento memento, Stream stream, SubtreeInfo subtreeInfo)
        {
            // Load replaces the memento's visual data outright rather than merging into it.
            memento.VisualData = SerializationService.DeserializeFromFolder<VisualData>("VisualData",
                stream, subtreeInfo.DataPath);
        }
    }
}
