/*
 * Writes the story's raster image dictionary under the "RasterImages" name. On load it assigns the
 * deserialized dictionary back to the story.
 */
using System.IO;
using System.Reflection;
using Depiction.Core.Service;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.Interface;
using Depiction.DomainModel.Service;
using Depiction.DomainModel.ValueObject;

namespace Depiction.VisualModel.Loaders
{
    /// <summary>
    /// Saves and loads all raster images registered within an entire story project.
    /// </summary>
    [Obfuscation(StripAfterObfuscation = true, ApplyToMembers = true, Exclude = true)]
    public class RasterImagesSubtreeLoader : BaseSubtreeLoader
    {
        public override void SaveSubtree(PersistenceMemento memento, SubtreeInfo subtreeInfo)
        {
            // Both directions cast to concrete types. The story's bitmap resources must be a
            // RasterImageResourceDictionary, and on load the story itself must be a Story;
            // otherwise the cast throws InvalidCastException.
            SerializationService.SerializeToFolder<RasterImageResourceDictionary>("RasterImages",
                (RasterImageResourceDictionary)memento.Story.BitmapResources, subtreeInfo.XMLFileName, subtreeInfo.DataPath);
        }

        protected override void Load(PersistenceMemento memento, Stream stream, SubtreeInfo subtreeInfo)
        {
            ((Story)memento.Story).BitmapResources = SerializationService.DeserializeFromFolder<RasterImageResourceDictionary>("RasterImages", 
                stream, subtreeInfo.DataPath);
        }
    }
}
