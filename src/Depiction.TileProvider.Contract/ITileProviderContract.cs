/*
 * The tile-provider pipeline's contract between the add-in-side and host-side adapters.
 */
using System;
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using Depiction.API.Entity;
using Depiction.API.Interface;
using Depiction.API.ValueObject;

namespace Depiction.TileProvider.Contract
{
    [AddInContract]
    public interface ITileProviderContract : IContract
    {
        string SourceName { get; }
        void RetrieveTiles(BoundingBox boundingBox);
        void RetrieveTiles(BoundingBox boundingBox, int minTilesAcross);
        void RetrieveTilesAsync(BoundingBox boundingBox);
        void RetrieveTilesAsync(BoundingBox boundingBox, int minTilesAcross);
        void CancelRequest();
        /// <summary>
        /// Every retrieval method returns void, so tiles come back only through this event, each
        /// together with the ITileService that supplied it.
        /// </summary>
        event Action<TileData, ITileService> TileReceived;
    }
}
