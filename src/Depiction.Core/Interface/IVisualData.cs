/*
 * The map's saved view: its layers, its translation and scale, and the extent it shows.
 */
using Depiction.API.Interface;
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
        IGeoExtent ViewportExtent { get; set; }
    }
}
