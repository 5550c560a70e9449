/*
 * What a viewport change hands to its listeners: the part of the world now in view.
 */
using Depiction.API.ValueObject;

namespace Depiction.UI.Core.Interface
{
    public interface IViewportWatcher
    {
        BoundingBox VisibleViewportLatLongSize { get; }
    }
}
