/*
 * Creates a new annotation at a given pixel point and opens it for editing straight away. The
 * command only builds the element with placeholder text and the world canvas's current horizontal
 * scale, then hands it to EditAnnotationCommand with the edit flag set to false.
 */
using System.Reflection;
using System.Windows;
using Depiction.API.ValueObject;
using Depiction.Core.Entity;
using Depiction.DomainModel.Entity;

namespace Depiction.VisualModel.Command.AnnotationCommand
{
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    
    class AddAnnotationCommand : BaseModalCommand
    {
        /// <summary>
        /// Pixel point captured at construction; it becomes the new annotation's PixelLocation.
        /// </summary>
        private readonly Point location;

        public AddAnnotationCommand(Point Location)
        {
            location = Location;
        }

        protected override CommandResult Execute()
        {
            // The world canvas's ScaleX at the moment of creation is passed to the element's
            // constructor.
            var newAnnotation = new AnnotationElement(VisualAccess.WorldCanvas.Scale.ScaleX)
                                {
                                    AnnotationText = "Enter annotation text here",
                                    PixelLocation = location
                                };
            // The false flag is passed unchanged to AnnotationDialogActions as its edit argument,
            // marking a freshly made annotation.
            new EditAnnotationCommand(newAnnotation, false).ExecuteCommand();
            // Always reports success; nothing from the edit dialog reaches this result.
            return new CommandResult(true);
        }
    }
}
