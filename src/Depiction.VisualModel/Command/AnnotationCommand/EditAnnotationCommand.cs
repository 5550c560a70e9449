/*
 * Opens the annotation dialog for one annotation. Constructing AnnotationDialogActions is the
 * command's whole effect, and it reports success whatever the user does there.
 */
using Depiction.API.ValueObject;
using Depiction.Core.Entity;
using Depiction.DomainModel.Entity;
using Depiction.VisualModel.DialogActions;

namespace Depiction.VisualModel.Command.AnnotationCommand
{
    internal class EditAnnotationCommand : BaseModalCommand
    {
        private readonly AnnotationElement annotation;
        /// <summary>
        /// Passed through to the dialog; AddAnnotationCommand supplies false for a new annotation.
        /// </summary>
        private readonly bool editAnnotation;

        public EditAnnotationCommand(AnnotationElement Annotation, bool edit)
        {
            annotation = Annotation;
            editAnnotation = edit;        
        }

        protected override CommandResult Execute()
        {
            // The instance is not kept; only its construction matters here.
            new AnnotationDialogActions(annotation, editAnnotation);
            return new CommandResult(true);
        }
    }
}
