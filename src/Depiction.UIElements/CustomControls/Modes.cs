/*
 * The choices of the content panels: how a list is grouped, where new content comes from, and
 * which layer the display panel works on.
 */
namespace Depiction.UIElements.CustomControls
{
    public enum ListByMode
    {
        All,
        Tags,
        Types
    }

    public enum Modality
    {
        None,
        Mouse,
        MultipleMouse,
        Address,
        File,
        LiveReports,
        QuickStart,
        WebService
    }

    public enum DisplayContentModality
    {
        Backdrop,
        Revealer
    }

    public delegate void ListByModeHandler(object sender, ListByMode mode);
}
