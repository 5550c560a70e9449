/*
 * Gatherer add-on covering a modal configuration dialog and a refresh period; it does not inherit
 * IElementGatherer or IDataRequestView.
 */
using System;

namespace Depiction.API.Interface
{
    public interface IElementGathererExtension
    {
        bool HasConfigDialog { get; } // returns false if the extension does not create a config dialog
        void ConfigDialogShowModal(); // method called by the ribbon group to display configuration dialog
        TimeSpan RefreshInterval { get; } // returns TimeSpan.Zero if element extension is not refreshable
    }
}
