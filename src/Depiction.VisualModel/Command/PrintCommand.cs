using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Depiction.API;
using Depiction.API.Entity;
using Depiction.API.Enums;
using Depiction.UI.Core.Interface;
using Depiction.UI.Core.Entity;
using Depiction.DomainModel.Entity;
using Depiction.API.ValueObject;
using Depiction.UI.Core;

namespace Depiction.VisualModel.Command
{
    /// <summary>
    /// Command to Print the vellum
    /// </summary>
    public class PrintCommand : AbstractBaseCommand
    {
        private readonly Panel element;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="elementToPrint">The element to print</param>
        public PrintCommand(Panel elementToPrint)
        {
            element = elementToPrint;
        }

        /// <summary>
        /// Execute method for the print command
        /// </summary>
        /// <returns></returns>
        protected override CommandResult Execute()
        {
            FrameworkElement ownerPanel = null;
            Border border = null;
            try
            {
                // Create a print dialog
                PrintDialog pd = new PrintDialog();

                // Show the dialog and check if the user didn't cancel
                if (pd.ShowDialog().Value)
                {
                    // Get the size of the paper
                    Size paperSize = new Size(pd.PrintableAreaWidth, pd.PrintableAreaHeight);

                    // Get the size of the element
                    Size elementSize =
                        new Size(element.ActualWidth,
                                 element.ActualHeight);

                    // Calculate the scale value to be uesd for printing
                    double scale = ScaleToFit(paperSize, elementSize, 48);

                    // Create the transforms
                    TransformGroup transforms = new TransformGroup();
                    transforms.Children.Add(new ScaleTransform(scale, scale));
                    transforms.Children.Add(new TranslateTransform(48, 48));

                    ownerPanel = element.Parent as FrameworkElement;

                    if (ownerPanel != null) ownerPanel.Visibility = Visibility.Hidden;

                    border = new Border();
                    border.BorderBrush = new SolidColorBrush(Colors.Black);
                    border.BorderThickness = new Thickness(1 / scale);
                    border.SnapsToDevicePixels = true;

                    element.Children.Add(border);
                    element.UpdateLayout(); // Do a forced update


                    // Create the visual that we will print from
                    // Create a bitmap of the visual control.
                    RenderTargetBitmap bmp = new RenderTargetBitmap((int)element.ActualWidth,
                                                                    (int)element.ActualHeight,
                                                                    96, 96, PixelFormats.Pbgra32);
                    bmp.Render(element);

                    // Create a drawing visual and draw the image on it.
                    DrawingVisual dv = new DrawingVisual();
                    dv.Transform = transforms;

                    DrawingContext dc = dv.RenderOpen();
                    dc.DrawImage(bmp, new Rect(elementSize));
                    dc.Close();

                    // Send the printed document to the printer
                    // Use application name as the name of the document for the print queue
                    try
                    {
                        pd.PrintVisual(dv, UIAccess.Product.ProductName);
                    }
                    catch (ArgumentNullException) { }
                }

                return new CommandResult(true);
            }
            catch (Exception ex)
            {
                DepictionAccess.NotificationService.SendNotification(string.Format("Could not print\nbecause {0}", ex.Message));
                return new CommandResult(false);
            }
            finally
            {
                if (border != null) element.Children.Remove(border);

                if (ownerPanel != null) ownerPanel.Visibility = Visibility.Visible;
            }
        }

        private static double ScaleToFit(Size paperSize, Size elementSize, double margin)
        {
            // Subtract the margins from the paper size
            double paperWidth = paperSize.Width - (margin * 2);
            double paperHeight = paperSize.Height - (margin * 2);

            // Calculate the scales for width and height
            double scaleX = paperWidth / elementSize.Width;
            double scaleY = paperHeight / elementSize.Height;

            // Return the smallest scale
            return Math.Min(scaleX, scaleY);
        }
    }
}
