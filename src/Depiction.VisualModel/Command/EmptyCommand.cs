using Depiction.API.ValueObject;
using Depiction.DomainModel.Entity;

namespace Depiction.VisualModel.Command
{
    /// <summary>
    /// The command of a menu entry that only holds others (its children do the work).
    /// </summary>
    public class EmptyCommand : AbstractBaseCommand
    {
        protected override CommandResult Execute()
        {
            return new CommandResult(true);
        }
    }
}
