/*
 * A source of information about a place on the map (the terrain's elevation, ...) that the mouse
 * tracker shows for the position under the mouse; "Unknown" where it has none.
 */
using Depiction.API.ValueObject;

namespace Depiction.UI.Core.Interface
{
    public interface IMouseTrackerInput
    {
        string GetValueForDisplay(LatitudeLongitude position);
    }
}
