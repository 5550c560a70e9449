/*
 * Edits an annotation on the map: its text and its text and background colours.
 */
using System.Windows.Input;
using System.Windows.Media;
using Depiction.UI.Core.Interface;
using Depiction.UIElements.Extensions;

namespace Depiction.UIElements.Dialog
{
    public partial class AnnotationDialog : DepictionPanel
    {
        /// <summary>
        /// The first argument of each command is the text its button shows; the owner type ties the
        /// commands to this dialog.
        /// </summary>
        public static readonly RoutedUICommand AcceptAnnotationCommand = new RoutedUICommand("OK", "AcceptAnnotation", typeof(AnnotationDialog));
        public static readonly RoutedUICommand DeleteAnnotationCommand = new RoutedUICommand("Delete", "DeleteAnnotation", typeof(AnnotationDialog));
        public static readonly RoutedUICommand SelectForegroundCommand = new RoutedUICommand("Text color", "SelectForeground", typeof(AnnotationDialog));
        public static readonly RoutedUICommand SelectBackgroundCommand = new RoutedUICommand("Background", "SelectBackground", typeof(AnnotationDialog));

        public AnnotationDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Changed only through SetOwningAnnotation, because the setter is private; the dialog
        /// holds the annotation being edited, not a copy of its values.
        /// </summary>
        public IAnnotationElement OwningAnnotation { get; private set; }

        public SolidColorBrush AnnotationForeground
        {
            // The preview's foreground must be a SolidColorBrush; any other brush makes this cast
            // throw InvalidCastException, and the same holds for the background below.
            get { return (SolidColorBrush)previewText.Foreground; }
            set { previewText.Foreground = value; }
        }

        public SolidColorBrush AnnotationBackground
        {
            get { return (SolidColorBrush)preview.Background; }
            set { preview.Background = value; }
        }

        public void SetOwningAnnotation(IAnnotationElement annotation)
        {
            OwningAnnotation = annotation;
        }
    }
}
