/*
 * A command that waits for the user in a dialog: the normal cursor shows while it runs.
 */
namespace Depiction.DomainModel.Entity
{
    public abstract class BaseModalCommand : AbstractBaseCommand
    {
        protected override bool ShowsBusyCursor
        {
            get { return false; }
        }
    }
}
