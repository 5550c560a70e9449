/*
 * Where an element type sorts in the lists that offer element types: Low ones go last.
 */
namespace Depiction.UI.Core.ValueObject
{
    public enum SortPriority
    {
        High,
        Normal,
        Low
    }
}
