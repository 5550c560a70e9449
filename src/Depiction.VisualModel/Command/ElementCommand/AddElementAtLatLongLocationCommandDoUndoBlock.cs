/*
 * Undoable step that puts an element at given coordinates and registers it in the story. The
 * constructor notes whether the element sat in the unregistered repository, or else its current
 * position, so that Undo can restore that state. It also prepares a properties dialog when the
 * element asks for one. Do runs AddAndPlaceElement, which checks dependencies and sets the
 * position. It then either registers the element at once or leaves that to DoneSettingProperties
 * after the dialog closes. Every path except an internal exception reports through DoComplete.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Depiction.API.ExtensionMethods;
using Depiction.API;
using Depiction.API.Enums;
using Depiction.UI.Core.Entity;
using Depiction.UI.Core.Interface;
using Microsoft.Win32;
using Depiction.Core;
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.DomainModel;


namespace Depiction.VisualModel.Command.ElementCommand
{
    internal class AddElementAtLatLongLocationCommandDoUndoBlock : DoUndoBlock
    {
        /// <summary>
        /// Marker text searched for in elevation display values and in the unmet-dependency
        /// message.
        /// </summary>
        private const string Unknown = "Unknown";
        public Action<CommandResult> DoComplete;
        /// <summary>
        /// Set when the dependency check fails, an exception is caught, or the dialog is cancelled;
        /// the finally block reads it to turn interactions back on.
        /// </summary>
        private bool addCancelled = false;
        private readonly LatitudeLongitude desiredElementLatLon;
        private readonly IElement elementDesired;
        private readonly SourceType sourceType;
        private readonly ShowElementPropertiesCommand showProperties;
        private readonly bool wasUnregistered;
        private LatitudeLongitude positionValue;
        /// <summary>
        /// Allows for undo/redo of the addition of a predefined element to a specific coordinates
        /// Used when mouse input can't be called.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="sourceType"></param>
        /// <param name="latLon"></param>
        public AddElementAtLatLongLocationCommandDoUndoBlock(IElement element, SourceType sourceType, LatitudeLongitude latLon)
        {
            elementDesired = element;
            // The cast requires the element to implement IElementInternal; a failed cast throws.
            wasUnregistered = CommonData.Story.UnregisteredElementRepository.AllElements.Contains((IElementInternal)element);
            if(!wasUnregistered)
            {
                // A position is kept only for elements not in the unregistered repository; if it
                // stays null, Undo deletes the element instead of moving it back.
                IProperty elementWithPosition = element.GetProperty("Position");
                if(elementWithPosition != null) 
                    this.positionValue = elementWithPosition.Value as LatitudeLongitude;
            }
            bool isNewElement = !CommonData.Story.ElementRepository.AllElements.Contains((IElementInternal)element);

            // isNewElement tells the dialog whether the element is already in the element
            // repository.
            if (element is IElementInternal && elementDesired.ShowElementPropertiesOnCreate())
                showProperties = new ShowElementPropertiesCommand(new List<IElement> { element }, isNewElement, false);
            this.sourceType = sourceType;
            desiredElementLatLon = latLon;
        }
        protected override bool Undo()
        {
            // Undo handles three cases. An unregistered element is deleted, loses its Position,
            // becomes draggable again and goes back to the unregistered repository. An element
            // with a saved position is moved back. Any other element is deleted.
            if (wasUnregistered)
            {
                ((IDeleteable)elementDesired).Delete();
                elementDesired.RemoveProperty(elementDesired.GetProperty("Position"));
                elementDesired.GetProperty("Draggable").Set(true, SetWeight.VISUAL_MODEL);
                CommonData.Story.UnregisteredElementRepository.Add(elementDesired, "", SourceType.Undo);
            }
            else if(positionValue != null) elementDesired.SetPosition(this.positionValue);
            else ((IDeleteable)elementDesired).Delete();
            return true;
        }
        protected override bool Do()
        {
            // Returns false whenever the dialog takes over, even if the dialog later succeeds.
            return AddAndPlaceElement(elementDesired, sourceType, desiredElementLatLon);
        }
        private bool AddAndPlaceElement(IElement element, SourceType SourceType, LatitudeLongitude newLatLon)
        {
            if (element != null)
            {
                try
                {
                    // Interactions stay off while the element is placed. The finally block turns
                    // them back on unless a dialog is pending, in which case DoneSettingProperties
                    // does it.
                    DomainAccess.Router.InteractionsDisabled = true;

                    string unmetDependency;

                    if (!CheckForMissingDependencies(element, out unmetDependency, newLatLon)) 
                    {
                        // With "Elevation data is Unknown" the user is told to pick a location
                        // with known values; with a bare missing tag such as "Elevation" the user
                        // is told to load that element.
                        if (unmetDependency.Contains(Unknown))
                        {
                            DepictionAccess.NotificationService.SendNotification(string.Format("Please place {0} on a location of known values.",
                                                                                               element.DisplayName()));
                        }
                        else
                        {
                            DepictionAccess.NotificationService.SendNotification(string.Format("Please load the {0} element before placing a {1}.",
                                                                                          unmetDependency, element.DisplayName()));
                        }
                        ((IDeleteable) element).Delete();
                        // The element is deleted and the step reports failure with the element
                        // attached.
                        addCancelled = true;
                        if (DoComplete != null)
                            DoComplete(new CommandResult(false, element));

                        return false;
                    }

                    // The position is set before branching, so a deferred add keeps its location.
                    element.SetPosition(newLatLon);

                    if (showProperties != null)
                    {
                        showProperties.PropertySettingDialogClosed += DoneSettingProperties;
                        showProperties.ExecuteCommand();
                        // addCancelled is still false and showProperties is set, so the finally
                        // block leaves interactions off for DoneSettingProperties.
                        return false;
                    }

                    // Registered first, then removed from the unregistered repository.
                    CommonData.Story.ElementRepository.Add(element, "", SourceType);
                    CommonData.Story.UnregisteredElementRepository.DeleteElement(element);
                    if (DoComplete != null)
                        DoComplete(new CommandResult(true));

                    return true;
                }
                catch(Exception e)//This should never happen so I don't want to localize this exception or do anything other than the following.
                {
                    // The exception is only reported as a notification. DoComplete is not called
                    // on this path, and the method falls through to return false.
                    DepictionAccess.NotificationService.SendNotification("Internal error: Element definition cannot be loaded.");
                    addCancelled = true;
                }
                finally
                {
                    if (showProperties == null || addCancelled)
                    {
                        DomainAccess.Router.InteractionsDisabled = false;
                        element.UpdateInteractions();
                    }
                }
            }
            return false;
        }
        private void DoneSettingProperties(CommandResult result)
        {
            // Interactions come back on first, whether the dialog succeeded or not.
            DomainAccess.Router.InteractionsDisabled = false;
            IElement elementMade = null;
            var returnElements = result.ReturnableResult as List<IElement>;

            // An element is taken from the result only when exactly one comes back; otherwise
            // DoComplete gets a null element.
            if (returnElements != null && returnElements.Count == 1 )
            {
                elementMade = returnElements[0];
            }
            if (result.Succeeded)
            {
                if (returnElements != null && returnElements.Count == 1)
                {
                    elementMade = returnElements[0];
                    CommonData.Story.ElementRepository.Add(elementMade, "", this.sourceType);
                    CommonData.Story.UnregisteredElementRepository.DeleteElement(elementMade);
                    elementMade.UpdateInteractions();
                }

                if (DoComplete != null)
                    DoComplete(new CommandResult(true, elementMade));
            }
            else
            {
                // A cancelled dialog leaves the element unregistered and reports failure.
                addCancelled = true;
                if (DoComplete != null)
                    DoComplete(new CommandResult(false, elementMade));
            }
        }

        /// <summary>
        /// Each dependency must match an element tagged with it in the story. For "Elevation",
        /// every mouse-tracker input is also read at the location and appended to one string.
        /// Example: inputs giving "12 m" then "Unknown" build ", Terrain: 12 m, Terrain: Unknown",
        /// so the check fails at the second input. Because the string accumulates, any Unknown
        /// among the inputs fails the check. The first unmet dependency ends the search; success
        /// leaves unmetDependency null.
        /// </summary>
        private static bool CheckForMissingDependencies(IElement element, out string unmetDependency, LatitudeLongitude mousePosition)
        {
            var dependencies = element.Dependencies();
            if (dependencies != null)
            {                
                foreach (var dependency in dependencies)
                {
                    if (CommonData.Story.Tags.GetFirstElementByTag(dependency) == null)
                    {
                        unmetDependency = (dependency);
                        return false;
                    }
                    string equality = string.Empty;
                    if (dependency.Equals("Elevation"))
                    {
                        foreach(var elevationElement in MouseTracker.AllMouseTrackerInputs)
                        {                            
                            equality += (", Terrain: " + elevationElement.GetValueForDisplay(mousePosition));
                            if (equality.Contains(Unknown))
                            {
                                unmetDependency = (dependency + " data is Unknown");
                                return false;
                            }
                        }
                    }                    
                }
            }
            unmetDependency = null;
            return true;
        }
    }
}
