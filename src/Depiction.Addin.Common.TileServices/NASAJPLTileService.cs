using System;
using System.Collections.Generic;
using System.Globalization;
using Depiction.API;
using Depiction.API.Entity;
using Depiction.API.Service;
using Depiction.API.ValueObject;

namespace Depiction.Addin.Common.TileServices
{
	public class NASAJPLTileService : TileService
	{
		readonly Dictionary<int, double> zoomLevels = new Dictionary<int, double>();

		public NASAJPLTileService()
		{
			buildZoomLevels();
		}

		/// <summary>
		/// Creates a Dictionary of the zoomLevels and how many degrees represent one tile
		/// in the current zoomLevel.
		/// </summary>
		void buildZoomLevels()
		{
			double degreesPerTile = 16;
			for (int x = 0; x < 6; x++) {
				zoomLevels.Add(x + 1, degreesPerTile);
			}

			for (degreesPerTile /= 2; degreesPerTile > (1 / 32.0); degreesPerTile /= 2) {
				zoomLevels.Add(zoomLevels.Count + 1, degreesPerTile);
			}
		}

		protected override double PixelsPerTile
		{
			get { return 512d; }
		}

		protected override int LongitudeToColAtZoom(LatitudeLongitude latLong, int zoom)
		{
			return Convert.ToInt32(Math.Floor((latLong.Longitude + 180) / zoomLevels[zoom]));
		}

		protected override int LatitudeToRowAtZoom(LatitudeLongitude latLong, int zoom)
		{
			double row = (90 - latLong.Latitude) / zoomLevels[zoom];
			row = row > 0 ? Math.Floor(row) : Math.Ceiling(row);
			return Math.Abs(Convert.ToInt32(row));
		}

		protected override double TileColToTopLeftLong(int col, int zoomLevel)
		{
			return zoomLevels[zoomLevel] * col - 180;
		}

		protected override double TileRowToTopLeftLat(int row, int zoom)
		{
			return 90 - zoomLevels[zoom] * row;
		}

		protected override TileData GetTile(int row, int column, int zoom)
		{
			var filename = "NASAJPLTileService_" + row + "_" + column + "_" + zoom + ".jpg";

			var left = TileColToTopLeftLong(column, zoom);
			var top = TileRowToTopLeftLat(row, zoom);

			var right = left + zoomLevels[zoom];
			var bottom = top - zoomLevels[zoom];
			
			var topUsed = top;	// for storing northwest and southeast of bounding box for tile
			var bottomUsed = bottom;	// for storing southeast of bounding box for tile

			// since mosaic doesn't retrieve imagery for higher than 83 latitude or lower than -60 latitude
			// if we go above 83 substitute top which is the maximum possible latitude
			// if we go below -60 substitute bottom which is the minimum possible latitude
			// this is done to avoid a bug that occurs in the proceeding call of GetTile when providing a bounding box with
			// a north latitude value that exceeds 83 or a south latitude value that exceeds -60

			if (top > 83)
				topUsed = 83;

			if (bottom  < -60)
				bottomUsed = -60;

			var existing = DepictionAccess.RetrieveCachedTile(filename);
			if (existing != null)
				return new TileData(zoom.ToString(), filename, existing,
				                    new LatitudeLongitude(topUsed, left),
				                    new LatitudeLongitude(bottomUsed, right));

			NumberFormatInfo invariantFormat = CultureInfo.InvariantCulture.NumberFormat;

			String urlString = @"http://wms.jpl.nasa.gov/wms.cgi?request=GetMap&" +
			                   "layers=global_mosaic&srs=EPSG:4326&width=512&height=512" +
			                   "&bbox={0},{1},{2},{3}" +
			                   "&format=image/jpeg&version=1.1.1&styles=visual";

			using (var image = ImageDownloadService.DownloadImage(string.Format(invariantFormat, urlString, left, bottomUsed, right, topUsed), 512, 512))
			{
				return new TileData(zoom.ToString(), filename, DepictionAccess.CacheTile(image, filename),
				                    new LatitudeLongitude(topUsed, left),
				                    new LatitudeLongitude(bottomUsed, right));
			}
		}

		protected override int GetZoomLevel(BoundingBox boundingBox, int minTilesAcross, int maxZoomLevel)
		{
			int zoomLevel;
			var longitudeDelta = boundingBox.Right - boundingBox.Left;

			//determine zoomLevel
			for (zoomLevel = 1; zoomLevels.ContainsKey(zoomLevel); zoomLevel++) {
				var tilesAcross = longitudeDelta / zoomLevels[zoomLevel];
				if (tilesAcross > minTilesAcross)
					break;
			}

			if (!zoomLevels.ContainsKey(zoomLevel))	// current zoomLevel doesn't exist meaning overzoomed, so use highest
				--zoomLevel;					// zoomLevel instead

			return zoomLevel;
		}
	}
}
