using System.Reflection;
using Depiction.API.ValueObject;
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using Depiction.DomainModel.Entity;

namespace Depiction.VisualModel.Command.ElementCommand
{
    /// <summary>
    /// Calls up a modal dialog to copy the given element to the library,
    /// fleshing out the dialog with properties taken from the element when
    /// the dialog comes up.
    /// </summary>
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    public class CopyElementToLibraryCommand : BaseModalCommand
    {
        readonly IElementInternal elementToSave;

        public CopyElementToLibraryCommand(IElementInternal elementToSave)
        {
            this.elementToSave = elementToSave;
        }
        protected override CommandResult Execute()
        {
            VisualAccess.DepictionCopyElementToLibrary.NewElementTypeName = elementToSave.TypeDisplayName;
            VisualAccess.DepictionCopyElementToLibrary.Author = string.Empty;

            if (elementToSave.GetProperty("description") != null)
                VisualAccess.DepictionCopyElementToLibrary.Description = elementToSave.GetProperty("description").Value as string;
            else
                VisualAccess.DepictionCopyElementToLibrary.Description = string.Empty;

            VisualAccess.DepictionCopyElementToLibrary.ElementToSave = elementToSave;
            VisualAccess.DepictionCopyElementToLibrary.Center();
            VisualAccess.DepictionCopyElementToLibrary.IsShown = true;

            return new CommandResult(true);
        }
    }
}
