/*
 * Weight levels from Add to User, each pinned to an explicit value, then the weights of prototypes,
 * interactions, behaviours and the program's own fixed values.
 */
namespace Depiction.API.Enums
{
    public enum SetWeight
    {
        Add = 0,
        Low = 1,
        Medium = 2,
        High = 3,
        User = 4,
        /// <summary>Values a prototype (element definition) gives.</summary>
        Prototype,
        /// <summary>The first values a gatherer gives a new element.</summary>
        FirstTime,
        /// <summary>Values an interaction writes back.</summary>
        Interaction,
        /// <summary>Values a behaviour writes back.</summary>
        Behavior,
        NextStrongest,
        StronglyPreferred,
        /// <summary>Values the program fixes, such as the name of a generated element.</summary>
        Unmodifiable,
        /// <summary>Values the visual model sets while placing an element.</summary>
        VISUAL_MODEL
    }
}
