/*
 * Adapts an add-in tile provider contract so the host can use it as an ITileProvider. Each call
 * passes straight through to the contract. Tiles the contract raises are re-raised through this
 * adapter's own TileReceived event. The two synchronous retrieval calls wrap any failure in an
 * exception that names the source.
 */
using System;
using System.AddIn.Pipeline;
using Depiction.API.Entity;
using Depiction.API.ValueObject;
using Depiction.Addin.Core;
using Depiction.API.Interface;
using Depiction.TileProvider.Contract;
using Depiction.TileProvider.HostView;

namespace Depiction.TileProvider.HostSideAdapter
{
    [HostAdapter]
    public class TileProviderHostSideAdapter : TileProviderHostView, IHostView, ITileProvider
    {
        private readonly ITileProviderContract contract;        

        public TileProviderHostSideAdapter(ITileProviderContract contract) 
        {
            this.contract = contract;
            // The handler is attached once, when the adapter is built, and this class never
            // removes it.
            this.contract.TileReceived += new Action<TileData, ITileService>(Contract_TileReceived);
        }


        #region ITileProvider Members

        private void Contract_TileReceived(TileData tileData, ITileService tileService)
        {
            // When no host listener has subscribed, the tile is not forwarded and is dropped.
            if(TileReceived != null)
                TileReceived(tileData, tileService);
        }

        public string SourceName
        {
            get { return contract.SourceName; }
        }

        public void RetrieveTiles(BoundingBox boundingBox)
        {            
            try
            {
                contract.RetrieveTiles(boundingBox);
            }
            catch (Exception ex)
            {
                // The source name is read from the contract again, and the original exception is
                // kept as the inner exception.
                throw new Exception(string.Format("Failure while tiling from {0}.",SourceName), ex);
            }
        }

        public void RetrieveTiles(BoundingBox boundingBox, int minTilesAcross)
        {
            try
            {
                contract.RetrieveTiles(boundingBox, minTilesAcross);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Failure while tiling from {0}.", SourceName), ex);
            }
        }       

        /// <summary>
        /// Unlike the synchronous overloads, exceptions from the contract here reach the caller
        /// unwrapped.
        /// </summary>
        public void RetrieveTilesAsync(BoundingBox boundingBox)
        {
            contract.RetrieveTilesAsync(boundingBox);
        }

        public void RetrieveTilesAsync(BoundingBox boundingBox, int minTilesAcross)
        {
            contract.RetrieveTilesAsync(boundingBox, minTilesAcross);
        }

        public void CancelRequest()
        {
            contract.CancelRequest();
        }

        public event Action<TileData, ITileService> TileReceived;

        #endregion       
    }
}
