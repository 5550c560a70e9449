using System.Collections.Generic;
using Depiction.API.ExtensionMethods;
using Depiction.API;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.Core;
using Depiction.DomainModel.Entity;
using Depiction.UI.Core.Entity;
using Depiction.UI.Core.Interface;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Depiction.API.ValueObject;

namespace Depiction.VisualModel.Command.ElementCommand
{
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    
    public class AddElementToVellumCommand : AbstractBaseCommand
    {
        private readonly string elementType;
        private readonly bool addMultiple;
        private IElement singleAddElement;
        private bool relocate;
        private readonly System.Action onCloseAction;
        private static AddElementToVellumCommand listeningCommand;

        /// <summary>
        /// Call this to add a new element to the vellum
        /// </summary>
        /// <param name="elementType">The element type to add</param>
        /// <param name="addMultiple">Is this an element that we will allow multiple instances of</param>
        /// <param name="onCloseAction">An action to take place onClose</param>
        public AddElementToVellumCommand(string elementType, bool addMultiple, System.Action onCloseAction)
        {
            this.elementType = elementType;
            this.addMultiple = addMultiple;
            singleAddElement = null;
            this.onCloseAction = onCloseAction;
        }

        /// <summary>
        /// Call this to add a new element to the vellum
        /// </summary>
        /// <param name="elementPrototype">The element prototype to add</param>
        /// <param name="addMultiple">Is this an element that we will allow multiple instances of</param>
        /// <param name="onCloseAction">An action to take place onClose</param>
        public AddElementToVellumCommand(IElement elementPrototype, bool addMultiple, System.Action onCloseAction)
        {
            elementType = elementPrototype.ElementType;
            this.addMultiple = addMultiple;
            singleAddElement = null;
            this.onCloseAction = onCloseAction;
        }
        

        /// <summary>
        /// Call this to add an element to the vellum when you already have one created.
        /// </summary>
        /// <param name="singleElementToAdd">The single element to add to the vellum</param>
        /// <param name="relocateElement">Determines if we will allow for plotting a new element or if we're just relocating an element with a new location</param>
        public AddElementToVellumCommand(IElement singleElementToAdd, bool relocateElement)
        {
            elementType = null;
            singleAddElement = singleElementToAdd;
            addMultiple = false;
            onCloseAction = null;
            relocate = relocateElement;
        }

        /// <summary>
        /// When looking for a new element on the vellum this method will start the event listener.
        /// </summary>
        protected void StartListenForAdd()
        {
            if (listeningCommand != null)
                listeningCommand.StopListenForAdd();
            VisualAccess.WorldCanvas.ElementAdded += WorldCanvas_ElementAdded;
            listeningCommand = this;
        }
        /// <summary>
        /// When we no longer need to place a new element on the vellum this method will stop listening for the vellum.
        /// </summary>
        protected void StopListenForAdd()
        {
            VisualAccess.WorldCanvas.ElementAdded -= WorldCanvas_ElementAdded;
            if (listeningCommand == this)
                listeningCommand = null;
        }

        protected override CommandResult Execute()
        {
            StartListenForAdd();
            if (singleAddElement == null)
            {
                singleAddElement = CommonData.Story.PrototypeRepository.CreateElement(elementType);                                
            }
            VisualAccess.WorldCanvas.StartAddMode(singleAddElement, addMultiple);
            return null;
        }

        /// <summary>
        /// If the relocate bool is false, we add a new element that has the same properties
        /// as defined by the singleAddelement defined above.
        /// Otherwise we relocate the element since it already exists.
        /// </summary>
        /// <param name="mouseE">Mouse event to retreive the lat long</param>
        /// <param name="typeElement">Element whose type is used for the new element</param>
        private void WorldCanvas_ElementAdded(MouseButtonEventArgs mouseE, IElement typeElement)
        {
            if (!relocate)
            {
                Point pt = mouseE.GetPosition(VisualAccess.WorldCanvas);
                IElement newElement = CommonData.Story.PrototypeRepository.CreateElement(typeElement.ElementType);

                var latlong = VisualAccess.PixelConverter.GeoCanvasToWorld(pt);
                var addCommand = new AddElementAtLatLongLocationCommand(newElement, SourceType.User,
                                                                        new LatitudeLongitude(latlong.Latitude, latlong.Longitude));
                addCommand.AddComplete += AddDone;
                var elementView = newElement as IElementView;
                if (elementView != null) elementView.IsElementPreview = true; //never store that we are adding here
                VisualAccess.WorldCanvas.Backdrop.AddElementVisuals(new List<IElement> { newElement });
                addCommand.ExecuteCommand();
            }
            else
            {
                Point pt = mouseE.GetPosition(VisualAccess.WorldCanvas);
                var latlong = VisualAccess.PixelConverter.GeoCanvasToWorld(pt);
                singleAddElement.SetPosition(latlong);                
                CommonData.Story.UnregisteredElementRepository.DeleteElement(singleAddElement);
                CommonData.Story.ElementRepository.Add(singleAddElement, "", SourceType.User);
                StopListenForAdd();
            }
        }

        private static void AddDone(CommandResult result)
        {
            IElement elementMade = result.ReturnableResult as IElement;
            if (elementMade == null) return;
            var elementView = elementMade as IElementView;
            if (elementView != null) elementView.IsElementPreview = false;

            VisualAccess.WorldCanvas.Backdrop.RemoveElementVisuals(new List<IElement> { elementMade });
            if (result.Succeeded)
                VisualAccess.WorldCanvas.Backdrop.AddElements(new List<IElement> { elementMade });
        }
    }
}
