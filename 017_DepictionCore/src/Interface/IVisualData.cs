/*
 * The map's saved view: its layers and its translation and scale.
 */
using Depiction.API.ValueObject;
using Depiction.UI.Core.Interface;

namespace Depiction.Core.Interface
{
    public interface IVisualData
    {
        ThreadSafeObservableCollection<IRevealer> RevealerCollection { get; set; }
        IElementDisplayer PrimaryDisplayer { get; set; }
        double ScaleX { get; set; }
        double ScaleY { get; set; }
        double TransX { get; set; }
        double TransY { get; set; }
    }
}
