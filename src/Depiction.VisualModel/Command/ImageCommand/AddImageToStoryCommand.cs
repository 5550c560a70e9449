/*
 * Creates an image element from the given metadata and adds it to whichever repository the caller
 * passes in. On success the element is returned in the result; on failure only a message is
 * returned.
 */
using System.Reflection;
using Depiction.API;
using Depiction.API.Entity;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Interface;
using Depiction.DomainModel.Entity;

namespace Depiction.VisualModel.Command.ImageCommand
{
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    
    public class AddImageToStoryCommand : AbstractBaseCommand
    {
        private readonly IElementRepository elementRepository;
        private readonly ImageObjectMetadata imageMetaData;
        private IElement imageElement;

        public AddImageToStoryCommand(IElementRepository elementRepository, ImageObjectMetadata ImageMetaData)
        {
            imageMetaData = ImageMetaData;
            this.elementRepository = elementRepository;
        }

        protected override CommandResult Execute()
        {
            // The element is created only once, so a repeated Execute reuses it.
            if (imageElement == null)
                imageElement = CommonData.Story.PrototypeRepository.CreateElement("Depiction.Plugin.Image");

            if (imageElement.SetImage(imageMetaData))
            {
                // The source path becomes the element type and is also the key used when adding.
                imageElement.ElementType = imageMetaData.RetrievedFrom;
                elementRepository.Add(imageElement, imageMetaData.RetrievedFrom, SourceType.Undo);
                return new CommandResult(true, imageElement);
            }
            // Failure leaves the element out of the repository.
            return new CommandResult(false, "Could not add image to story.");
        }
    }
}
