/*
 * Flips an annotation between collapsed and visible by toggling its Collapsed visibility value.
 */
using System.Windows;
using Depiction.API.ValueObject;
using Depiction.Core.Entity;
using Depiction.DomainModel.Entity;

namespace Depiction.VisualModel.Command.AnnotationCommand
{
    internal class ToggleAnnotationCollapsed : AbstractBaseCommand
    {
        private readonly AnnotationElement annotation;

        public ToggleAnnotationCollapsed(AnnotationElement Annotation)
        {
            annotation = Annotation;
        }

        protected override CommandResult Execute()
        {
            // Only Collapsed turns back into Visible; any other value, including Hidden, becomes
            // Collapsed.
            annotation.Collapsed = annotation.Collapsed == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
            return new CommandResult(true);
        }
    }
}
