/*
 * The kinds of OGC server the web-service panel reads from.
 */
namespace Depiction.UIElements.Dialog
{
    public enum ServerType
    {
        WFS,
        WMS
    }
}
