/*
 * Lets the user place an element either by typing an address or by clicking the map. A single
 * static dialog is shared by all instances; each new command hides the previous dialog and
 * replaces it. It binds the dialog's two routed commands to this instance, so whichever command
 * was created last handles the dialog.
 */
using System.Reflection;
using System.Windows.Input;
using System.Windows;
using Depiction.API;
using Depiction.API.Enums;
using Depiction.API.ExtensionMethods;
using Depiction.API.Service;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.DomainModel;
using Depiction.DomainModel.Entity;
using Depiction.Core.Interface;
using Depiction.Resources;
using Depiction.UI.Core;
using Depiction.UIElements.Dialog;


namespace Depiction.VisualModel.Command.ElementCommand
{
    internal class GeolocateElementCommand : BaseModalCommand
    {
        /// <summary>
        /// Static so that only one geolocate dialog exists at a time.
        /// </summary>
        static GeolocateElementDialog geolocateDialog;
        readonly IElementInternal element;

        public GeolocateElementCommand(IElementInternal elementToGeolocate)
        {
            if (geolocateDialog != null)
                geolocateDialog.IsShown = false;

            geolocateDialog = new GeolocateElementDialog();
            geolocateDialog.CommandBindings.Add(new CommandBinding(GeolocateElementDialog.GeolocateFromTextCommand, cmdBinding_Executed));
            geolocateDialog.CommandBindings.Add(new CommandBinding(GeolocateElementDialog.GeolocateWithMouseCommand, locateWithMouse));

            element = elementToGeolocate;
        }

        private void locateWithMouse(object sender, ExecutedRoutedEventArgs e)
        {
            // Hands placement to AddElementToVellumCommand with its flag set to true, then fires
            // Stop at the dialog.
            AddElementToVellumCommand cmd = new AddElementToVellumCommand(element, true);
            cmd.ExecuteCommand();
            System.Windows.Input.ApplicationCommands.Stop.Execute(null, geolocateDialog);
        }
        protected override CommandResult Execute()
        {
            // The dialog joins the menu canvas only once; later runs just centre it again.
            if (!VisualAccess.MenuCanvas.Children.Contains(geolocateDialog))
            {
                VisualAccess.MenuCanvas.Children.Add(geolocateDialog);
                geolocateDialog.IsShown = true;
            }

            geolocateDialog.Center();

            return new CommandResult(true);
        }
        private void cmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Geocodes whatever text is in the address box; both failure paths below return early
            // and leave the dialog open.
            var geocodeResults = DomainAccess.DepictionGeocoder.GeocodeAddress(geolocateDialog.txtAddress.Text);
            if (!geocodeResults.IsValid)
            {
                DepictionAccess.NotificationService.SendNotification(string.Format("{0} is unable to geocode the address you have entered. This may indicate a problem with the geocoding service or the address.", UIAccess.Product.ProductName));
                return;
            }
            // A position outside the region is still accepted if the user answers Yes.
            if (!VisualAccess.IsInRegion(geocodeResults.Position))
            {
                MessageBoxResult result = DepictionMessageBox.Show(string.Format(StringConstants.LatLongNotInRegion, geocodeResults.Position), StringConstants.LatLongNotInRegionTitle, MessageBoxButton.YesNo);
                if (result == MessageBoxResult.No)
                    return;
            }
            var addNewElementToVellumCommand = new AddElementAtLatLongLocationCommand(element, SourceType.Manual, geocodeResults.Position);
            addNewElementToVellumCommand.ExecuteCommand();
            // After placement by address, Draggable is set to false at Prototype weight.
            // PixelLocation is then raised so the view repositions the element.
            element.GetProperty("Draggable").Set(false, SetWeight.Prototype);
            element.NotifyPropertyChanged("PixelLocation");
            System.Windows.Input.ApplicationCommands.Stop.Execute(null, geolocateDialog);
        }
    }
}
