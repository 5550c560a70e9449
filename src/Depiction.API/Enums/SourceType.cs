/*
 * Serializable data origins, where Web is pinned to 0 and the rest count up from it.
 */
using System;

namespace Depiction.API.Enums
{
    [Serializable]
    public enum SourceType
    {
        Web = 0,
        Email,
        Mouse,
        File,
        Portal,
        Address,
        Quickstart,
        HighResTile,
        User,
        Manual,
        Undo,
        LocalApplicationData,
        Backdrop,
        QuickStartData,
        DataGatherer,
        AddIn,
        WebResource,
        KML_OVERLAY,
        LocationService,
        Unknown,
        DetailTile,
        ElementGatherer,
        ElementSet
    }
}
