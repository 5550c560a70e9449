/*
 * A canvas that scales its content; InverseScale is one screen pixel in canvas units.
 */
namespace Depiction.UI.Core.Interface
{
    public interface IScaleTransCanvas
    {
        double InverseScale { get; }
    }
}
