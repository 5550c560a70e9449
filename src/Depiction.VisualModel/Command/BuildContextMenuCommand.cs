/*
 * Builds the list of context menus for a mouse click, in a fixed order. The world canvas menu
 * comes first. If any elements were hit, a separator-only menu follows, then one menu per element,
 * then one menu per annotation. Everything goes into the shared VisualAccess.ContextMenuList,
 * which is cleared at the start of each run, so each click replaces the previous menus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;
using Depiction.API.ValueObject;
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.Factory;
using Depiction.UI.Core.Interface;
using Depiction.VisualModel.Factory;
using Depiction.VisualModel.Command.ElementCommand;
using Depiction.VisualModel.Command.AnnotationCommand;

namespace Depiction.VisualModel.Command
{
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
// ReSharper disable RedundantNameQualifier
    public class BuildContextMenuCommand : AbstractBaseCommand
    {
        /// <summary>
        /// Elements under the click, whose menus come from ElementContextMenuFactory.
        /// </summary>
        private readonly List<IElementInternal> elements;
        /// <summary>
        /// Annotations under the click; only those that are concrete AnnotationElement instances
        /// get a menu.
        /// </summary>
        private readonly List<IAnnotationElement> annotations;
        /// <summary>
        /// Click event passed to the world canvas so it can build its menu for that position.
        /// </summary>
        private readonly MouseButtonEventArgs mouseEvent;

        public BuildContextMenuCommand(MouseButtonEventArgs e, List<IElementInternal> Elements, List<IAnnotationElement> Annotations)
        {
            mouseEvent = e;
            elements = Elements;
            annotations = Annotations;
        }
        protected override CommandResult Execute()
        {
            // Clearing first means menus from an earlier click never stay in the list.
            VisualAccess.ContextMenuList.Clear();
            if (VisualAccess.WorldCanvas != null)
            {
                // With no world canvas, the list starts with element or annotation menus instead.
                VisualAccess.ContextMenuList.Add(VisualAccess.WorldCanvas.BuildContextMenu(VisualAccess.WorldCanvas, mouseEvent));
            }
            // The separator goes in only when at least one element was hit, so it divides the
            // canvas menu from the element menus.
            if (elements.Count() > 0)
                AddLineContextMenu();

            foreach (IElementInternal e in elements)
            {
                System.Windows.Controls.ContextMenu m = ElementContextMenuFactory.GenerateContextMenuForElement(e);
                
                // The factory may return null for an element; such elements add nothing.
                if (m != null)
                    VisualAccess.ContextMenuList.Add(m);
            }

            foreach (IAnnotationElement p in annotations)
            {

                // Annotations of any other IAnnotationElement implementation are silently skipped.
                AnnotationElement e = p as AnnotationElement;
                
                if (e != null)
                    VisualAccess.ContextMenuList.Add(BuildAnnotationContextMenu(e));
            }

            return new CommandResult(true);
        }

        private void AddLineContextMenu()
        {
            // A menu holding only a Separator, used as a visual divider inside the list.
            System.Windows.Controls.ContextMenu cmenu = new System.Windows.Controls.ContextMenu();
            cmenu.Items.Add(new Separator());
            VisualAccess.ContextMenuList.Add(cmenu);
        }
        private System.Windows.Controls.ContextMenu BuildAnnotationContextMenu(AnnotationElement Annotation)
        {
            var menuCommandItems = new List<MenuCommandItem>();
            menuCommandItems.Add(new MenuCommandItem(new EditAnnotationCommand(Annotation, true), "Edit annotation"));
            // The middle item's label and meaning follow the current state: a collapsed annotation
            // offers Expand, any other state offers Collapse, and both use the same toggle
            // command.
            if (Annotation.Collapsed == System.Windows.Visibility.Collapsed)
                menuCommandItems.Add(new MenuCommandItem(new ToggleAnnotationCollapsed(Annotation), "Expand annotation"));
            else
                menuCommandItems.Add(new MenuCommandItem(new ToggleAnnotationCollapsed(Annotation), "Collapse annotation"));

            menuCommandItems.Add(new MenuCommandItem(new DeleteAnnotationCommand(Annotation), "Delete annotation"));
            System.Windows.Controls.ContextMenu cmenu = ContextMenuFactory.BuildContextMenuFromMenuCommandItems(menuCommandItems.ToArray());
            // Tag labels the menu with the annotation text. The text is trimmed, its CRLF pairs
            // become spaces, and the result is passed to Truncate with a limit of 30, so a
            // multi-line note reads as one short line.
            cmenu.Tag = string.Format("Annotation: {0}", Factory.StringTurncate.Truncate(Annotation.AnnotationText.Trim().Replace("\r\n"," "), 30));
            return cmenu;
        }

    }
}
