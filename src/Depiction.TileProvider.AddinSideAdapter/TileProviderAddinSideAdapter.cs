/*
 * Exposes a tile provider add-in view through the tile provider contract. Each retrieval and
 * cancel call goes straight to the wrapped view. Tiles the view reports come back through its
 * TileReceived event, which the constructor subscribes to once. They are then relayed to whatever
 * handlers were attached through this adapter's own TileReceived event.
 */
using System;
using System.AddIn.Pipeline;
using System.AddIn.Contract;
using Depiction.TileProvider.Contract;
using Depiction.TileProvider.AddinView;
using Depiction.API.Entity;
using Depiction.API.ValueObject;

namespace Depiction.TileProvider.AddinSideAdapter
{
    /// <summary>
    /// Adapts the tile provider add-in view to the tile provider contract.
    /// </summary>
    [AddInAdapter]
    public class TileProviderAddinSideAdapter : ContractBase, ITileProviderContract
    {
        readonly TileProviderAddinView addinView;
        /// <summary>
        /// Combined delegate of the handlers added through TileReceived; it is null while none are
        /// attached.
        /// </summary>
        private Action<TileData, Depiction.API.Interface.ITileService> tileReceivedHandlers;
                
        /// <summary>
        /// This is the constructor for the adaptor
        /// </summary>
        /// <param name="addinView">
        /// The AddIn View that is being adapted to the
        /// host application's view.
        /// </param>
        public TileProviderAddinSideAdapter(TileProviderAddinView addinView)
        {
            this.addinView = addinView;
            // Subscribing here ties relaying to the adapter's lifetime; handlers added later see
            // only tiles raised after they attach.
            this.addinView.TileReceived += AddinView_TileReceived;
        }

        private void AddinView_TileReceived(TileData tileData, Depiction.API.Interface.ITileService tileService)
        {
            // With no handlers attached the field is null, and invoking it would throw
            // NullReferenceException.
            if (tileReceivedHandlers != null)
            {
                tileReceivedHandlers(tileData, tileService);
            }
        }

        public string SourceName
        {
            get { return addinView.SourceName; }
        }
                
        public void RetrieveTiles(BoundingBox boundingBox)
        {
            addinView.RetrieveTiles(boundingBox);
        }

        /// <summary>
        /// minTilesAcross is passed on unchanged; any range checking is left to the view.
        /// </summary>
        public void RetrieveTiles(BoundingBox boundingBox, int minTilesAcross)
        {
            addinView.RetrieveTiles(boundingBox, minTilesAcross);
        }        

        public void RetrieveTilesAsync(BoundingBox boundingBox)
        {
            addinView.RetrieveTilesAsync(boundingBox);
        }

        public void RetrieveTilesAsync(BoundingBox boundingBox, int minTilesAcross)
        {
            addinView.RetrieveTilesAsync(boundingBox, minTilesAcross);
        }
                
        public void CancelRequest()
        {
            addinView.CancelRequest();
        }
               
        /// <summary>
        /// Handlers are kept in this adapter's own field rather than on the view, so the view holds
        /// a single subscription however many handlers attach.
        /// </summary>
        public event Action<TileData, Depiction.API.Interface.ITileService> TileReceived
        {
            add { tileReceivedHandlers += value; }
            remove { tileReceivedHandlers -= value; }
        }
    }
}
