/*
 * Drives the floating dialog used to create or edit one annotation. The constructor either raises
 * the dialog that is already open for the annotation, or builds a new one. It then binds the
 * accept, delete and color commands to the handlers below, places the dialog near the mouse on the
 * menu canvas and focuses the text box. The color handlers change only the dialog's preview
 * colors. The annotation itself is updated only when the user accepts, so closing the dialog any
 * other way leaves it unchanged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using Depiction.UI.Core.Interface;
using Depiction.UIElements.Dialog;
using Depiction.VisualModel.Command.AnnotationCommand;
using Depiction.VisualModel.Command.ElementCommand;


namespace Depiction.VisualModel.DialogActions
{
    class AnnotationDialogActions
    {
        private readonly AnnotationElement annotation;
        private AnnotationDialog annotationDialog;
        /// <summary>
        /// True when an existing annotation is being edited, and false when a new annotation is
        /// being created; this decides both the dialog offset and whether OK adds the annotation to
        /// the backdrop.
        /// </summary>
        private bool editingAnnotation;

        public AnnotationDialogActions(AnnotationElement Annotation, bool edit)
        {
            annotation = Annotation;
            editingAnnotation = edit;
            if (Annotation.AnnotationDialogVisible)
            {
                // In this branch no new dialog is built, so this instance's annotationDialog stays
                // null and none of its handlers are bound.
                Annotation.AnnotationDialogVisible = true; // Brings Annotation Dialog to front
            }
            else
            {
                annotationDialog = new AnnotationDialog();
                //Set the hooks so if the user uses a keyboard shortcut, the action actually occurs!
                var bindings = annotationDialog.CommandBindings;
                bindings.Add(new CommandBinding(AnnotationDialog.AcceptAnnotationCommand, btnOKButton_Click));
                bindings.Add(new CommandBinding(AnnotationDialog.DeleteAnnotationCommand, btnDeleteButton_Click, DeleteAnnotation_CanExecute));
                bindings.Add(new CommandBinding(AnnotationDialog.SelectForegroundCommand, btnForeground_Click));
                bindings.Add(new CommandBinding(AnnotationDialog.SelectBackgroundCommand, btnBackground_Click));
                //end keyboard shortcut hooks
                annotationDialog.AnnotationBackground = annotation.BackgroundColor;
                annotationDialog.AnnotationForeground = annotation.ForegroundColor;
                annotationDialog.SetOwningAnnotation(annotation);
                // Clearing the flag when the dialog closes lets the next constructor call build a
                // fresh dialog instead of only raising the old one.
                annotationDialog.Closed += (s, e) => annotation.AnnotationDialogVisible = false;
                if (!VisualAccess.MenuCanvas.Children.Contains(annotationDialog))
                {
                    VisualAccess.MenuCanvas.Children.Add(annotationDialog);
                    // The position is taken relative to the dialog's parent panel, which is the
                    // menu canvas it was just added to.
                    Point adPoint = Mouse.GetPosition((Panel)annotationDialog.Parent);
                    double offset = 0.0;
                    // For example, a new annotation started with the mouse at (300, 200) puts the
                    // dialog's top-left corner at (250, 150), while an edit puts it at (300, 200).
                    if (!edit)
                        offset = 50;//so when user creates new annotation, it does no obstruct new annotation marker from being seen
                    Canvas.SetLeft(annotationDialog, adPoint.X - offset);
                    Canvas.SetTop(annotationDialog, (adPoint.Y - offset));
                    annotationDialog.IsShown = true;
                    annotation.AnnotationDialogVisible = true;
                }
                annotationDialog.ResetTransform();  // Prevents the context menu from being transformed (scaled) with the world canvas
                annotationDialog.txtAnnotationText.Text = annotation.AnnotationText;
                annotationDialog.txtAnnotationText.SelectAll();
                annotationDialog.txtAnnotationText.Focus();
            }
        }
        
        private void DeleteAnnotation_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delete is enabled only once the annotation is part of the story's annotation list,
            // so it stays disabled while a new annotation is still being created.
            e.CanExecute = Core.CommonData.Story.Annotations.Contains(annotation);
        }

        /// <summary>
        /// Method to handle delete annotation button click event.
        /// Creates a Delete Command for the selected annotation
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Event arguments.</param>
        private void btnDeleteButton_Click(object sender, ExecutedRoutedEventArgs e)
        {
            var deleteAnnotation = new DeleteAnnotationCommand(annotation);
            deleteAnnotation.ExecuteCommand();
            ApplicationCommands.Stop.Execute(null, annotationDialog);
        }

        private void btnForeground_Click(object sender, ExecutedRoutedEventArgs e)
        {
            SolidColorBrush newColor = PickColor(annotationDialog.AnnotationForeground);
            // A null result means the picker was cancelled or failed, and the current preview
            // color is kept.
            if (newColor != null)
                annotationDialog.AnnotationForeground = newColor;
        }

        private void btnBackground_Click(object sender, ExecutedRoutedEventArgs e)
        {
            SolidColorBrush newColor = PickColor(annotationDialog.AnnotationBackground);
            if (newColor != null)
                annotationDialog.AnnotationBackground = newColor;
        }

        /// <summary>
        /// Returns a new brush for the chosen color, or null when no owning Window is found, the
        /// picker is cancelled, or any exception occurs.
        /// </summary>
        private SolidColorBrush PickColor(SolidColorBrush currentColor)
        {
            try
            {
                var drawingAttributes = new System.Windows.Ink.DrawingAttributes();
                drawingAttributes.Color = currentColor.Color;

                // get a parent window to the annotation dialog
                object parentWindow = annotationDialog.Parent;
                try
                {
                    // Walks up the logical parent chain until it reaches a Window; a
                    // non-FrameworkElement parent ends the walk with null.
                    while (parentWindow != null && !(parentWindow is System.Windows.Window))
                    {
                        parentWindow = parentWindow is FrameworkElement ? ((FrameworkElement)parentWindow).Parent : null;
                    }
                }
                catch (Exception e)
                {
                    System.Console.WriteLine(e.StackTrace);
                }
                 
                // The color picker is shown modally and needs a Window as its owner, so no picker
                // appears when the dialog is not hosted in one.
                if (parentWindow is Window)
                {
                    Depiction.UIElements.Dialog.ColorComb.ColorPickerDialog colorPicker = new Depiction.UIElements.Dialog.ColorComb.ColorPickerDialog
                                                                        {
                                                                            Owner = (Window)parentWindow,
                                                                            SelectedDrawingAttributes = drawingAttributes
                                                                        };
                    bool? valueToReturn = colorPicker.ShowDialog();
                    // ShowDialog returns true only when the user confirms a color, so false leads
                    // to the null return below.
                    if (valueToReturn.Value)
                    {
                        var toReturn = new SolidColorBrush(colorPicker.SelectedDrawingAttributes.Color);
                        return toReturn;
                    }
                }
            }
            catch (Exception)
            {
                // if something went wrong, just return null
                return null;
            }
            return null;
        }

        /// <summary>
        /// Method to handle OK button click event.
        /// Adds the new/edited annotation to WorldCanvas children and update annotation info 
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Router event arguments.</param>
        private void btnOKButton_Click(object sender, RoutedEventArgs e)
        {
            annotation.AnnotationText = annotationDialog.txtAnnotationText.Text;
            annotation.BackgroundColor = annotationDialog.AnnotationBackground;
            annotation.ForegroundColor = annotationDialog.AnnotationForeground;
            // Only a newly created annotation is added to the backdrop; an edited one is already
            // shown and only has its fields updated.
            if (!editingAnnotation && VisualAccess.WorldCanvas.Backdrop != null)
            {
                VisualAccess.WorldCanvas.Backdrop.AddAnnotation(annotation);
            }
            // Issues the Stop command with the dialog as its target after the changes have been
            // copied to the annotation.
            ApplicationCommands.Stop.Execute(null, annotationDialog);
        }

    }
}
