/*
 * Display text and cancellation for a data request; after Cancel is called, IsCanceled lets other
 * code check the state.
 */
namespace Depiction.API.Interface
{
    /// <summary>
    /// Interface for interactivity with the DataRequestView.
    /// </summary>
    public interface IDataRequestView
    {
        string ToolTipText { get; }
        string DisplayName { get; }
        string HoverText { get; }
        
        void Cancel();
        bool IsCanceled {get;}
    }
}
