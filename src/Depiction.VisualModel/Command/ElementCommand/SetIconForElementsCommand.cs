/*
 * Sets one icon path and icon size on a group of elements through a DoUndoBlock that can reverse
 * the change. The size is applied to each element and its direct children, but the path only to
 * the elements themselves. Prior paths and sizes are recorded on the first Do, so Undo can restore
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Depiction.API;
using Depiction.API.ExtensionMethods;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using Depiction.Core.Utility;
using Depiction.DomainModel.Entity;

namespace Depiction.VisualModel.Command.ElementCommand
{
    public class SetIconForElementsCommand : AbstractBaseCommand
    {
        private readonly IEnumerable<IElement> elements;
        private readonly IconPath iconPath;
        private readonly double size;
        public SetIconForElementsCommand(IEnumerable<IElement> elements, IconPath iconPath, double size)
        {
            this.elements = elements;
            this.iconPath = iconPath;
            this.size = size;
        }

        protected override CommandResult Execute()
        {
            // The command's result is whatever DoBlock returns.
            SetBitmapIconDoUndoBlock doUndoBlock = new SetBitmapIconDoUndoBlock(elements, iconPath, size);
            return new CommandResult(doUndoBlock.DoBlock());
        }

        private class SetBitmapIconDoUndoBlock : DoUndoBlock
        {
            private readonly IEnumerable<IElement> elements;
            private IconPath iconPath;
            private readonly double iconSize;
            /// <summary>
            /// Filled once, on the first Do, keyed by element; Undo reads these.
            /// </summary>
            private Dictionary<IElement, double> priorIconSizes;
            private Dictionary<IElement, string> priorIconPaths;

            public SetBitmapIconDoUndoBlock(IEnumerable<IElement> elements, IconPath iconPath, double newSize)
            {
                this.elements = elements;
                this.iconPath = iconPath;
                this.iconSize = newSize;
            }

            protected override bool Do()
            {
                // The null check keeps a repeated Do from overwriting the original values with
                // already-changed ones.
                if (priorIconPaths == null)
                {
                    priorIconPaths = new Dictionary<IElement, string>();
                    priorIconSizes = new Dictionary<IElement, double>();
                    foreach (IElement element in elements)
                    {
                        var priorIconPath = element.Query<string>(".IconPath");
                        priorIconPaths.Add(element, priorIconPath);

                        // An element with no IconSize is recorded with Constants.DefaultIconSize,
                        // so Undo sets that explicitly.
                        priorIconSizes.Add(element, element.Query<double>(".IconSize", Constants.DefaultIconSize));
                    }
                }

                bool iconPathsEmpty = true;

                // Only a non-empty, valid path is applied; for a path from the story, the bitmap
                // is first added to or replaced in the story's resources under its own path.
                if (iconPath != null && !String.IsNullOrEmpty(iconPath.Path) && iconPath.IsValid)
                {

                    if (iconPath.Source == IconPathSource.Story)
                    {
                        RasterImageElementProcessor.AddReplaceBitmapResourceToStory(iconPath.Path, iconPath.Path);
                    }
                    iconPathsEmpty = false;
                }
                if (iconPathsEmpty)
                {
                    // Any null, empty or invalid path becomes null, which clears the icon on every
                    // element.
                    iconPath = null; //clear out the icon path
                }
                foreach (IElementInternal element in elements)
                {
                    // Children get the new size but keep their own icon paths.
                    element.SetRequiredProperty("IconSize", iconSize, false);
                    IElement[] kids = element.Children;
                    foreach (IElement e in kids)
                    {
                        IElementInternal ie = (e as IElementInternal);
                        if (ie != null)
                            ie.SetRequiredProperty("IconSize", iconSize, false);
                    }

                    element.SetElementIconPath(iconPath);
                }
               
                return true;
            }

            protected override bool Undo()
            {
                foreach (IElementInternal element in elements)
                {
                    double priorSize;
                    if (priorIconSizes.TryGetValue(element, out priorSize))
                    {
                        element.SetRequiredProperty("IconSize", priorSize, false);
                        IElement[] kids = element.Children;
                        foreach (var kid in kids)
                        {
                            IElementInternal kie = kid as IElementInternal;
                            if (kie != null) kie.SetRequiredProperty("IconSize", priorSize, false);
                        }
                    }
                    string eiPath;
                    if (priorIconPaths.TryGetValue(element, out eiPath))
                    {
                        // The previous path is restored only if it parses as valid. An element
                        // that had no valid icon keeps the icon set by Do, while its size is still
                        // reverted.
                        IconPath path = IconPath.Parse(eiPath);
                        if (path.IsValid)
                        {
                            element.SetElementIconPath(path);
                            element.NotifyPropertyChanged("IconSource");
                        }
                    }
                }
                return true;
            }
        }
    }
}
