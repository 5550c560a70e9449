/*
 * Marks a host-side adapter: what the host activates from any add-in pipeline is one of these.
 */
namespace Depiction.Addin.Core
{
    public interface IHostView
    {
    }
}
