/*
 * Shows one shared print dialog centered on the menu canvas. When its print command fires, it
 * prints either the whole layout grid or only the world canvas holder. The static dialog is
 * created once and reused, and the instance field only marks DoPrintSequence as running.
 */
using System.Windows.Input;
using Depiction.API;
using Depiction.UIElements.Dialog;
using System;
using System.Windows.Controls;
using Depiction.UIElements.Extensions;
using Depiction.VisualModel.Command;
using PrintDialog = Depiction.UIElements.Dialog.PrintDialog;

namespace Depiction.VisualModel.DialogActions
{
    public class PrintDialogActions
    {
        /// <summary>
        /// Non-null only while DoPrintSequence is running; Busy reports it under the lock.
        /// </summary>
        private static PrintDialogActions instance = null;

        private static object lockobj = new object();

        private static PrintDialog dialog = null;

        /// <summary>
        /// The dialog and its print binding are created on the first construction only, so DoPrint
        /// is bound once however many times the sequence runs.
        /// </summary>
        protected PrintDialogActions()
        {
            if (dialog == null)
            {
                dialog = new PrintDialog();

                dialog.CommandBindings.Add(new CommandBinding(PrintDialog.DoPrintCommand, DoPrint));
            }
        }

        public static bool Busy
        {
            get
            {
                lock (lockobj)
                {
                    return instance != null;
                }
            }
        }

        public static void DoPrintSequence()
        {
            lock (lockobj)
            {
                // A call made while another is in progress returns at once.
                if (instance != null) return;
                instance = new PrintDialogActions();
            }

            dialog.ResetTransform();

            // Centers the dialog: a 1000-wide canvas and a 400-wide dialog give left = 500 - 200 =
            // 300.
            var left = VisualAccess.MenuCanvas.ActualWidth / 2 - dialog.Width / 2;
            var top = VisualAccess.MenuCanvas.ActualHeight / 2 - dialog.Height / 2;

            Canvas.SetLeft(dialog, left);
            Canvas.SetTop(dialog, top);

            if (!VisualAccess.MenuCanvas.Children.Contains(dialog))
            {
                VisualAccess.MenuCanvas.Children.Add(dialog);
            }
            dialog.IsShown = true;

            // Cleared once the dialog is shown, so Busy is false while the dialog stays open.
            lock (lockobj)
            {
                instance = null;
            }
        }

        private static void DoPrint(object sender, EventArgs e)
        {
            var printDialog = (PrintDialog)sender;

            // IncludeMenus selects the whole layout; otherwise only the world canvas holder is
            // printed.
            Panel toPrint = printDialog.IncludeMenus ? VisualAccess.LayoutRootGrid : VisualAccess.WorldCanvasHolderGrid;
            // Stop is raised on the dialog before the print command runs.
            ApplicationCommands.Stop.Execute(null, printDialog);

            new PrintCommand(toPrint).ExecuteCommand();
        }
    }
}
