/*
 * Weight levels from Add to User, then those that behaviours and interactions set with, each
 * pinned to an explicit value.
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
        Behavior = 5,
        Interaction = 6,
        StronglyPreferred = 7,
        NextStrongest = 8
    }
}
