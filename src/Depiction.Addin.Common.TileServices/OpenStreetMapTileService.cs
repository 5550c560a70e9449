/*
 * Supplies OpenStreetMap tiles in the standard slippy-map numbering. The override methods convert
 * between latitude/longitude and tile row and column at a zoom. GetTile returns a cached tile, or
 * downloads a 256 by 256 image and caches it; either way it gives the tile the corners of its row
 * and column.
 */
using System;
using System.Globalization;

using Depiction.API;
using Depiction.API.Entity;
using Depiction.API.Service;
using Depiction.API.ValueObject;

namespace Depiction.Addin.Common.TileServices
{
	public class OpenStreetMapTileService : TileService
	{
		protected override double PixelsPerTile
		{
			get { return 256d; }
		}

		protected override int LongitudeToColAtZoom(LatitudeLongitude latLong, int zoom)
		{
			// Longitudes from -180 to 180 map linearly onto 2^zoom columns; longitude 0 at zoom 2
			// gives 0.5*4 = column 2.
			return (int)Math.Floor(((latLong.Longitude + 180) / 360) * Math.Pow(2, zoom));
		}

		protected override int LatitudeToRowAtZoom(LatitudeLongitude latLong, int zoom)
		{
		    // Mercator row counted from the top: the equator at zoom 1 gives (1 - 0)/2 * 2 = row
		    // 1.
		    return (int) Math.Floor(
		                    (1
		                     - Math.Log(Math.Tan(latLong.Latitude * Math.PI / 180)
		                                + 1 / Math.Cos(latLong.Latitude * Math.PI / 180))/Math.PI
		                    )/2
		                    *
		                    Math.Pow(2, zoom));
		}

		protected override double TileColToTopLeftLong(int col, int zoomLevel)
		{
		    return (col/Math.Pow(2, zoomLevel))*360.0 - 180;
		}

		protected override double TileRowToTopLeftLat(int row, int zoom)
		{
		    var n = Math.PI - ((2.0*Math.PI*row)/Math.Pow(2.0, zoom));
			// 0.5*(e^n - e^-n) is sinh(n), so this is atan(sinh(n)); row 0 gives about 85.05
			// degrees.
			return (180.0/Math.PI)*Math.Atan(0.5*(Math.Exp(n) - Math.Exp(-n)));
		}

		protected override TileData GetTile(int row, int column, int zoom)
		{
			var filename = "OpenStreetMapTileService_" + row + "_" + column + "_" + zoom + ".jpg";
			
			var existing = DepictionAccess.RetrieveCachedTile(filename);
			if (existing != null)
				return new TileData(zoom.ToString(), filename, existing,
				                    new LatitudeLongitude(TileRowToTopLeftLat(row, zoom), TileColToTopLeftLong(column, zoom)),
				                    new LatitudeLongitude(TileRowToTopLeftLat(row + 1, zoom), TileColToTopLeftLong(column + 1, zoom)));

			const string urlTemplate = @"http://b.tile.openstreetmap.org/{0}/{1}/{2}.png";
			
			// The URL takes zoom, column and row in that order. Invariant culture keeps the
			// numbers free of local formatting.
			using (var image = ImageDownloadService.DownloadImage(string.Format(CultureInfo.InvariantCulture, urlTemplate, zoom, column, row), 256, 256))
			{
				return new TileData(zoom.ToString(), filename, DepictionAccess.CacheTile(image, filename),
									new LatitudeLongitude(TileRowToTopLeftLat(row, zoom), TileColToTopLeftLong(column, zoom)),
									new LatitudeLongitude(TileRowToTopLeftLat(row + 1, zoom), TileColToTopLeftLong(column + 1, zoom)));
			}
		}

		/// <summary>
		/// Returns the first zoom from 1 at which the span exceeds minTilesAcross tiles of 360/2^i
		/// degrees, or maxZoomLevel if none does.
		/// </summary>
		protected override int GetZoomLevel(BoundingBox boundingBox, int minTilesAcross, int maxZoomLevel)
		{
			int i;
			for (i = 1; i < maxZoomLevel; i++)
			{
				var tilesAcross = (Math.Abs(boundingBox.Left - boundingBox.Right))
					* (1 << i) / 360.0;

				if(tilesAcross > minTilesAcross) { break; }
			}
			
			return i;
		}
	}
}
