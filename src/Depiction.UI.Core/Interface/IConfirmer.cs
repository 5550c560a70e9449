/*
 * Asks the user a yes-or-no question.
 */
namespace Depiction.UI.Core.Interface
{
    public interface IConfirmer
    {
        bool Confirm(string title, string message);
    }
}
