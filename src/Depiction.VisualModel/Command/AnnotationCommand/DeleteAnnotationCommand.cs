/*
 * Removes one annotation through the world canvas backdrop, and reports failure without changing
 * anything when there is no backdrop.
 */
using Depiction.API.ValueObject;
using Depiction.Core.Entity;
using Depiction.DomainModel.Entity;

namespace Depiction.VisualModel.Command.AnnotationCommand
{
    class DeleteAnnotationCommand : AbstractBaseCommand
    {
        private readonly AnnotationElement annotationToDelete;

        public DeleteAnnotationCommand(AnnotationElement AnnotationToDelete)
        {
            annotationToDelete = AnnotationToDelete;
        }

        protected override CommandResult Execute()
        {
             // With no backdrop there is nothing to delete from, so the command returns a false
             // result rather than throwing.
             if (null != VisualAccess.WorldCanvas.Backdrop)
             {
                 VisualAccess.WorldCanvas.Backdrop.DeleteAnnotation(annotationToDelete);
                 return new CommandResult(true);    
             }
            return new CommandResult(false);
        }
    }
}
