/*
 * Creates a revealer on the world canvas, adds it to the shared revealer collection, fills it with
 * the given elements if any, and returns it in the command result.
 */
#region

using System.Collections.Generic;
using System.Reflection;
using Depiction.API;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using static Depiction.DomainModel.DomainAccess;
using Depiction.DomainModel.Entity;
using Depiction.UIElements;
using Depiction.VisualModel.NewWPFOverrides;

#endregion

namespace Depiction.VisualModel.Command.RevealerCommand
{
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    public class CreateRevealerCommand : AbstractBaseCommand
    {
        private readonly IEnumerable<IElement> elements;

        public CreateRevealerCommand(IEnumerable<IElement> elements)
        {
            this.elements = elements;
        }

        protected override CommandResult Execute()
        {
            DepictionRevealerCanvas revealer = new DepictionRevealerCanvas(true);
            VisualAccess.WorldCanvas.AddAndDisplayARevealer(revealer);
            VisualData.RevealerCollection.Add(revealer);
            // A null sequence gives an empty revealer that is still registered and returned.
            if (elements != null)
            {
                revealer.AddElements(elements);
            }

            // Called once the revealer is in place, so the scale values are recomputed with it
            // present.
            VisualAccess.WorldCanvas.SetScaleValuesFromScale();

            // The revealer is the result payload so callers can work with it.
            return new CommandResult(true, revealer);
        }
    }
}
