/*
 * Runs an in-place registration of an image element on the map. Execute creates a widget on the
 * menu canvas and subscribes to its complete and cancel events. It then hides menus, dialogs and
 * every displayed copy of the element while the user positions the image. Both outcomes
 * unsubscribe the handlers and restore the interface. On completion the widget's pixel corners
 * become latitude/longitude in the element's image metadata; an element that wasn't geolocated
 * moves from the unregistered repository into the main one, while a located one is told its image
 * changed.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Windows;
using Depiction.API;
using Depiction.API.Entity;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Interface;
using static Depiction.DomainModel.DomainAccess;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.Repository;
using Depiction.Resources;
using Depiction.UI.Core.Interface;
using Depiction.UIElements;
using Depiction.UIElements.CommandAccess;
using Depiction.UIElements.ImageRegistrationControls;

#endregion

// Hides all other context menus and windows for duration of the registration

namespace Depiction.VisualModel.Command.ImageCommand
{
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    public class RegisterImageCommand : AbstractBaseCommand
    {
        private readonly IElement element;
        /// <summary>
        /// Static, so each Execute replaces the widget that any earlier command left here.
        /// </summary>
        public static RegisterInPlaceWidget registerInPlaceWidget;
        private readonly ICollection<IElementDisplayer> displayersThatHadImage = new List<IElementDisplayer>();
        /// <summary>
        /// Set only when some displayer held the element, so restoring re-shows the element only if
        /// this command hid it.
        /// </summary>
        private bool elementWasShown;

        public RegisterImageCommand(IElement element) {
            this.element = element;
        }

        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "Depiction.API.DepictionAccess.NotificationService.SendNotification(System.String)")]
        protected override CommandResult Execute()
        {
            try
            {
                // A true result means only that the widget is showing; the registration itself
                // finishes later in RegistrationComplete or CancelRegistration.
                registerInPlaceWidget = new RegisterInPlaceWidget(VisualAccess.MenuCanvas);
                registerInPlaceWidget.RegistrationComplete += RegistrationComplete;
                registerInPlaceWidget.RegistrationCancelled += CancelRegistration;
                ShowRegisterInPlaceWidget(element);

                return new CommandResult(true);
            }
            catch (Exception e)
            {
                DepictionAccess.NotificationService.SendNotification(string.Format("Could not register image: {0}", e.Message));
                return new CommandResult(false);
            }
        }

        private void HideAllOtherDialogsAndMenus() {
            // Clearing the canvas also removes any earlier widget, which is why
            // ShowRegisterInPlaceWidget adds the new one back afterwards.
            VisualAccess.MenuCanvas.Children.Clear();
            VisualAccess.MainDialogCanvas.Visibility = Visibility.Hidden;
            DepictionRoutedCommands.DisplayDepictionMenuCommand.Execute(false, VisualAccess.DepictionMenuControl);

            // A revealer and the primary displayer can both hold the element; each match hides it
            // and records that displayer.
            foreach (IRevealer revealer in VisualData.RevealerCollection)
            {
                if (revealer.ContainsElement(element))
                {
                    elementWasShown = true;
                    element.Visibility = Visibility.Hidden;
                    displayersThatHadImage.Add(revealer);
                }
            }

            if (VisualData.PrimaryDisplayer.ContainsElement(element))
            {
                elementWasShown = true;
                element.Visibility = Visibility.Hidden;
                displayersThatHadImage.Add(VisualData.PrimaryDisplayer);
            }
        }

        private void RestoreAllOtherDialogsAndMenus() {
            // Undoes the hiding step, but the menu canvas children cleared earlier are not put
            // back.
            DepictionRoutedCommands.DisplayDepictionMenuCommand.Execute(true, VisualAccess.DepictionMenuControl);

            VisualAccess.MainDialogCanvas.Visibility = Visibility.Visible;
            if (elementWasShown) element.Visibility = Visibility.Visible;
        }

        private void CancelRegistration() {
            // Unsubscribing stops a later event from the static widget from reaching this finished
            // command.
            registerInPlaceWidget.RegistrationComplete -= RegistrationComplete;
            registerInPlaceWidget.RegistrationCancelled -= CancelRegistration;
            RestoreAllOtherDialogsAndMenus();
        }

        private void ShowRegisterInPlaceWidget(IElement rasterImage)
        {
            HideAllOtherDialogsAndMenus();
            // The hide step just cleared the canvas, so this normally adds the widget; the check
            // guards against adding it twice.
            if (!VisualAccess.MenuCanvas.Children.Contains(registerInPlaceWidget))
                VisualAccess.MenuCanvas.Children.Add(registerInPlaceWidget);

            VisualAccess.MenuCanvas.Visibility = Visibility.Visible;

            // The element's IconSource is the picture the user drags into place.
            registerInPlaceWidget.SetUpRegistrationImage(rasterImage.IconSource);
            registerInPlaceWidget.Visibility = Visibility.Visible;
        }

        private void RegistrationComplete(RegistrationCompleteEventArgs rcEventArgs)
        {
            registerInPlaceWidget.RegistrationComplete -= RegistrationComplete;
            registerInPlaceWidget.RegistrationCancelled -= CancelRegistration;
            // The corners, rotation and georeferenced flag below are written onto the metadata
            // obtained from the element.
            ImageObjectMetadata metaData = element.ImageMetaData;
            // The widget's corners are on MenuCanvas, below the menu bar; the converter measures on the map's panel.
            LatitudeLongitude topLeft = VisualAccess.ScreenPixelConverter.GeoCanvasToWorld(VisualAccess.MenuCanvas.TranslatePoint(rcEventArgs.TopLeftPixelPosition, VisualAccess.WorldCanvasHolderGrid));
            // Same conversion for the bottom-right corner: from menu-canvas coordinates into the
            // map panel, then to world coordinates.
            LatitudeLongitude bottomRight = VisualAccess.ScreenPixelConverter.GeoCanvasToWorld(VisualAccess.MenuCanvas.TranslatePoint(rcEventArgs.BottomRightPixelPosition, VisualAccess.WorldCanvasHolderGrid));
            metaData.TopLeft = topLeft;
            metaData.BottomRight = bottomRight;
            metaData.Rotation = rcEventArgs.Rotation;
            metaData.IsGeoReferenced = true;

            // The interface is restored before the repositories change, so the element's
            // visibility is reset first.
            RestoreAllOtherDialogsAndMenus();

            // A not-yet-located element is dropped from the unregistered repository only when it
            // is an IElementInternal, then gets the metadata and is added under its RetrievedFrom
            // source.
            if (!element.IsGeoLocated)
            {
                if (element is IElementInternal)
                    ((UnregisteredElementRepository)CommonData.Story.UnregisteredElementRepository).DeleteElement(element);
                element.SetImage(metaData);
                ((ElementRepository)CommonData.Story.ElementRepository).Add(element, element.ImageMetaData.RetrievedFrom, SourceType.LocalApplicationData);
            }
            else
            {
                // Already located elements get a refresh call only if they are BaseElement; other
                // implementations keep the new metadata without it.
                if (element as BaseElement != null)
                {
                    ((BaseElement)element).ImageUpdated();
                }
            }
        }
    }
}
