/*
 * Weight levels from Add to User, each pinned to an explicit value.
 */
namespace Depiction.API.Enums
{
    public enum SetWeight
    {
        Add = 0,
        Low = 1,
        Medium = 2,
        High = 3,
        User = 4
    }
}
