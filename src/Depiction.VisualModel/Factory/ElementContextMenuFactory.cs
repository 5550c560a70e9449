/*
 * Builds a right-click context menu for one element, choosing between two command sets by its
 * classification. Annotation elements get a delete command and an image geoalignment command. All
 * other elements get copy, geolocate, delete and any commands the element supplies itself. Both
 * paths tag the menu with the element's one-line hover text, cut to a fixed length by the Truncate
 * extension below.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Depiction.API.Enums;
using Depiction.API.ExtensionMethods;
using Depiction.API.Interface;
using Depiction.Core.Interface;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.Factory;
using Depiction.VisualModel.Command.ElementCommand;
using Depiction.VisualModel.Command.ImageCommand;

namespace Depiction.VisualModel.Factory
{
    public class ElementContextMenuFactory
    {
        /// <summary>
        /// Hover text longer than this many characters is cut when it is used as the menu tag.
        /// </summary>
        private const int contextMenuTextMaxLength = 32;

        public static ContextMenu GenerateContextMenuForElement(IElementInternal element)
        {
            List<MenuCommandItem> commandsList = new List<MenuCommandItem>();

            // The properties command is added first, so it leads the menu in both branches.
            commandsList.Add(new MenuCommandItem(new ShowElementPropertiesCommand(new List<IElement>(new IElementInternal[] {element})), "View/Edit properties..."));

            // The three annotation classifications (plain, ellipse and polygon) skip this branch
            // and fall through to the image commands below.
            if(element.Classification() != ElementClassification.Annotation && element.Classification() != ElementClassification.AnnotationEllipse && element.Classification() != ElementClassification.AnnotationPolygon)
            {
                bool isDraggable = element.Query<bool>(".PlaceableWithMouse");
                if (isDraggable)
                {
                    commandsList.Add(new MenuCommandItem(new CopyElementToLibraryCommand(element), "Copy element to library"));
                }

                // Geolocation is offered only for elements whose zone of influence is a single
                // point.
                if(element.ZoneOfInfluence.GeometryType == Depiction.API.ValueObject.GeometryType.Point)
                    commandsList.Add(new MenuCommandItem(new GeolocateElementCommand(element), "Geolocate element"));

                if (element.ShowDeleteInContextMenu())
                {
                    commandsList.Add(new MenuCommandItem(new DeleteElementsCommand(new IElementInternal[] {element}), "Delete element"));
                }

                if (element.ContextMenuCommands != null)
                {
                    foreach (var command in element.ContextMenuCommands)
                    {
                        // Element-supplied commands are appended last, each labelled with its own
                        // display name.
                        commandsList.Add(new MenuCommandItem(command as AbstractBaseCommand, command.DisplayName));
                    }
                }

                var contextMenu = ContextMenuFactory.BuildContextMenuFromMenuCommandItems(commandsList.ToArray());
                contextMenu.Tag = element.HoverTextOneLine.Truncate(contextMenuTextMaxLength);
                return contextMenu;
            }

            if (element.ShowDeleteInContextMenu())
            {
                commandsList.Add(new MenuCommandItem(new DeleteElementsCommand(new IElementInternal[] { element }), "Delete element"));
            }

            // The label depends on whether the image is already georeferenced, but both labels run
            // the same RegisterImageCommand.
            if (element.ImageMetaData.IsGeoReferenced)
            {
                commandsList.Add(new MenuCommandItem(new RegisterImageCommand(element), "Re-geoalign Image"));
            }
            else
            {
                commandsList.Add(new MenuCommandItem(new RegisterImageCommand(element), "Geoalign Image"));
            }

            var contextMenu2 = ContextMenuFactory.BuildContextMenuFromMenuCommandItems(commandsList.ToArray());
            contextMenu2.Tag = element.HoverTextOneLine.Truncate(contextMenuTextMaxLength);
            return contextMenu2;
        }
    }

    public static class StringTurncate
    {
        public static string Truncate(this string str, int MaxLength)
        {
            // Example: a 40-character string with MaxLength 32 returns its first 32 characters
            // plus " ...", which is 36 characters. A string of exactly 32 characters is returned
            // unchanged.
            if (str.Length > MaxLength)
            {
                return str.Substring(0, MaxLength) + " ...";
            }
            return str;
        }
    }
}
