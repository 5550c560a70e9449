/*
 * A text note placed on the map.
 */
namespace Depiction.UI.Core.Interface
{
    public interface IAnnotationElement : IDraggable
    {
        string AnnotationText { get; set; }
        double CurrentOnePixelInWorldCanvasCoordinates { get; set; }
    }
}
