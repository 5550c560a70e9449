/*
 * The map canvas as the viewport commands move it.
 */
namespace Depiction.UI.Core.Interface
{
    public interface IWorldCanvas
    {
        void SetTranslationAndScaleValues(double transX, double transY, double scaleX, double scaleY);
    }
}
