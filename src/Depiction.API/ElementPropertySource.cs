/*
 * Four property origins, each pinned to an explicit integer value.
 */
namespace Depiction.API
{
    public enum ElementPropertySource
    {
        DML = 0,
        OGR = 1,
        CSV = 2,
        EMAIL = 3,
        None = 4
    }
}
