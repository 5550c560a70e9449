/*
 * Opens an element-information panel (ElementInfo) for a list of elements, or brings back the
 * panel already showing them. Execute does the work once per command instance: it swaps a lone
 * child element for its parent, reuses a matching open panel, enforces a limit of ten open panels,
 * then creates, names, positions and adds a new panel to the dialog canvas. New panels are
 * staggered so they do not stack exactly on each other. When a panel closes, or the limit blocks
 * one from opening, PropertySettingDialogClosed receives a CommandResult that carries the element
 * list.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Depiction.API;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core.Interface;
using Depiction.DomainModel.Entity;
using Depiction.UIElements.CustomControls;
using System.Windows.Media;
using System.Windows.Controls;
using Depiction.VisualModel.UserControlActions;

namespace Depiction.VisualModel.Command.ElementCommand
{
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    public class ShowElementPropertiesCommand : BaseModalCommand
    {
        private bool IsElementNew { get; set; }

        private readonly List<IElement> elements = new List<IElement>();
        readonly bool alwaysOpen;

        /// <summary>
        /// With this constructor or the bool-only one, the element list is empty, so Execute
        /// returns false and shows nothing.
        /// </summary>
        public ShowElementPropertiesCommand()
        {
            IsElementNew = false;
        }
        public ShowElementPropertiesCommand(List<IElement> elements)
        {
            this.elements = elements;
            IsElementNew = false;
        }
        public ShowElementPropertiesCommand(bool isNewElement)
        {
            IsElementNew = isNewElement;
        }
        public ShowElementPropertiesCommand(List<IElement> elements, bool isNewElement, bool alwaysOpen)
        {
            this.elements = elements;
            this.alwaysOpen = alwaysOpen;
            IsElementNew = isNewElement;
            
        }

        /// <summary>
        /// Called with false and the elements when the panel limit blocks opening, or with the
        /// panel's outcome when it closes; it is not called when the list is empty or when an open
        /// panel is reused.
        /// </summary>
        public Action<CommandResult> PropertySettingDialogClosed;

        bool hasBeenRun;

        protected override CommandResult Execute()
        {
            // Only the first Execute does any work; later calls return true without touching the
            // UI.
            if (!hasBeenRun)
            {
                hasBeenRun = true;

                if (elements.Count == 0)
                    return new CommandResult(false);

                // The list is the caller's own object, so swapping the child for its parent here
                // also changes what the caller sees.
                if (elements.Count == 1 && elements[0].Parent != null)
                {
                    elements[0] = elements[0].Parent;
                }

                // An element already shown in a panel gets that panel replayed instead of a second
                // copy, and the result is false because nothing new was opened.
                foreach (ElementInfo depictionElementInfo in VisualAccess.DepictionElementInfo)
                {
                    if (depictionElementInfo.Elements[0].Equals(elements[0]))
                    {
                        depictionElementInfo.DoShowStoryBoard();
                        return new CommandResult(false);
                    }
                }

                // With ten or more panels open, alwaysOpen is the only way to go past the limit;
                // the message differs only in whether the element is new.
                if (VisualAccess.DepictionElementInfo.Count >= 10 && !alwaysOpen)
                {
                    if (IsElementNew)
                        DepictionAccess.NotificationService.SendNotificationDialog(
                            "Cannot add this element, because too many Element Information controls are open.<br/><br/>Please close one or more and try again.");
                    else
                    DepictionAccess.NotificationService.SendNotificationDialog(
                            "Cannot open Element Information for this element, because too many Element Information controls are open.<br/><br/>Please close one or more and try again.");

                    if (PropertySettingDialogClosed != null)
                        PropertySettingDialogClosed(new CommandResult(false, elements));
                    return new CommandResult(false);

                }

                var elementInfo = new ElementInfo(IsElementNew);
                // The counter is static, so names stay unique across all instances: the first
                // panel is ElementInfo0, the next ElementInfo1.
                elementInfo.Name = string.Format("ElementInfo{0}", NumberOfElementInfosCreated++);
                // Positioning runs before the panel joins DepictionElementInfo, so SlotIsUsed
                // never matches the panel against itself.
                SetElementInfoPosition(elementInfo);

                VisualAccess.DepictionElementInfo.Add(elementInfo);
                ElementInfoActions.AttachEvents(elementInfo);
                elementInfo.Elements = elements;

                VisualAccess.MainDialogCanvas.Children.Add(elementInfo);

                // Forcing false first means the following true is always a real change, even when
                // IsShown already held true.
                if (elementInfo.IsShown != null)
                    elementInfo.IsShown = false;
                elementInfo.IsShown = true;

                elementInfo.Closed += DepictionElementInfo_Closed;

                return new CommandResult(true);
            }
            return new CommandResult(true);
        }

        /// <summary>
        /// Cascades panels: the first goes to (50,100); if that slot is taken it tries (70,120),
        /// then (90,140), and so on. Canvas Left and Top are zeroed so the TranslateTransform alone
        /// sets the offset. The offset is applied only when the fourth child of a TransformGroup is
        /// a TranslateTransform.
        /// </summary>
        private static void SetElementInfoPosition(ElementInfo elementInfo)
        {
            Canvas.SetLeft(elementInfo, 0);
            Canvas.SetTop(elementInfo, 0);
            int startX = 50;
            int startY = 100;
            while (SlotIsUsed(startX, startY))
            {
                startX += 20;
                startY += 20;
            }

            TransformGroup transform = elementInfo.RenderTransform as TransformGroup;
            if (transform == null)
                return;

            if (transform.Children.Count >= 4 && transform.Children[3] is TranslateTransform)
            {
                TranslateTransform translate = (TranslateTransform) transform.Children[3];
                translate.X = startX;
                translate.Y = startY;

            }
        }

        /// <summary>
        /// A slot is taken only when an open panel's translate equals the given point exactly.
        /// </summary>
        private static bool SlotIsUsed(int x, int y)
        {
            foreach (var depictionElementInfo in VisualAccess.DepictionElementInfo)
            {
                TransformGroup transform = depictionElementInfo.RenderTransform as TransformGroup;
                if (transform == null)
                    continue;

                if (transform.Children.Count >= 4 && transform.Children[3] is TranslateTransform)
                {
                    TranslateTransform translate = (TranslateTransform)transform.Children[3];
                    if (translate.X.Equals(x) && translate.Y.Equals(y)) return true;

                }

            }
            return false;
        }

        private static int NumberOfElementInfosCreated;

        void DepictionElementInfo_Closed(object sender, EventArgs e)
        {
            ElementInfo elementInfo = sender as ElementInfo;

            bool normalClosing = true;

            if (elementInfo != null)
            {
                // A Cancel result reports false; any other result, or a sender that is not an
                // ElementInfo, reports true.
                if (elementInfo.DialogResult.Equals(System.Windows.MessageBoxResult.Cancel))
                    normalClosing = false;
            }

            if (PropertySettingDialogClosed != null)
                PropertySettingDialogClosed(new CommandResult(normalClosing, elements));
        }


    }
}
