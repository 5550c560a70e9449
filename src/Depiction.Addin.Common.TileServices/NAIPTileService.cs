/*
 * Supplies aerial imagery tiles on a spherical Mercator grid. The base TileService picks a zoom
 * and a tile range through the override methods, and GetTile turns each row, column and zoom into
 * a latitude/longitude box. A tile already in the Depiction tile cache is returned by its file
 * name. Otherwise GetNAIPImage asks the ArcIMS image retriever for the box with the two layer
 * lists below, crops the result to 256 by 256 pixels and caches it.
 */
using System;
using System.Collections.Generic;

using Depiction.API;
using Depiction.API.ValueObject;
using Depiction.API.Entity;
using System.Drawing;

namespace Depiction.Addin.Common.TileServices
{
	public class NAIPTileService : TileService
	{
		private const string webServiceURL =
			"http://gdw.apfo.usda.gov/servlet/com.esri.esrimap.Esrimap?ServiceName=NAIP_Viewer";

		/// <summary>
		/// Layer names sent as visible with every image request; the list is static, so all
		/// instances share it.
		/// </summary>
		private static readonly List<string> visibleLayers = new List<string>() { "UTM10NAIP4MNC","UTM11NAIP4MNC","UTM12NAIP4MNC","UTM13NAIP4MCIR","UTM13NAIP4MNC",
																			 "UTM14NAIP4MCIR","UTM14NAIP4MNC","UTM15NAIP4MCIR","UTM15NAIP4MNC","UTM16NAIP4MNC",
																			 "UTM17NAIP4MNC", "UTM18NAIP4MNC","UTM19NAIP4MNC","UTM10NAIP1MNC","UTM10NAIP2MNC",
																			 "UTM11NAIP1MNC","UTM11NAIP2MNC","UTM12NAIP1MNC","UTM12NAIP2MNC","UTM13NAIP1MNC",
																			 "UTM13NAIP2MCIR","UTM13NAIP2MNC","UTM14NAIP1MNC","UTM14NAIP2MCIR","UTM14NAIP2MNC",
																			 "UTM15NAIP1MNC", "UTM15NAIP2MCIR","UTM15NAIP2MNC","UTM16NAIP1MNC","UTM16NAIP2MNC",
																			 "UTM17NAIP1MNC","UTM17NAIP2MNC","UTM18NAIP1MNC","UTM18NAIP2MNC","UTM19NAIP1MNC" };

		private static readonly List<string> hiddenLayers = new List<string>() { "county_usda_admin" };

		/// <summary>
		/// Returns the first zoom i from 1 at which the box's longitude span covers more than
		/// minTilesAcross tiles of 360/2^i degrees, or maxZoomLevel if none below it does. Example:
		/// a 10 degree span with minTilesAcross 4 gives 3.56 tiles at zoom 7 and 7.11 at zoom 8, so
		/// the result is 8.
		/// </summary>
		protected override int GetZoomLevel(BoundingBox boundingBox, int minTilesAcross, int maxZoomLevel)
		{
			int i;
			for (i = 1; i < maxZoomLevel; i++)
			{
				var tilesAcross = (Math.Abs(boundingBox.Left - boundingBox.Right))
					* (1 << i) / 360.0;

				if (tilesAcross > minTilesAcross) { break; }
			}

			return i;
		}

		protected override int LongitudeToColAtZoom(LatitudeLongitude latLong, int zoom)
		{
			// Resolution is the metres per tile at this zoom on a sphere of radius 6378137 m, and
			// world is half the circumference. Adding world makes longitude -180 column 0, and
			// longitude 0 at zoom 1 becomes column 1.
			var resolution = (2.0 * Math.PI * 6378137) / (1 << zoom);
			var world = 2.0 * Math.PI * 6378137 / 2.0;
			var x = 6378137.0 * DegToRad(latLong.Longitude);

			var col = (int)((world + x) / resolution);
			return col;
		}

		protected override int LatitudeToRowAtZoom(LatitudeLongitude latLong, int zoom)
		{
			var lat = DegToRad(latLong.Latitude);
			var resolution = (2.0 * Math.PI * 6378137) / (1 << zoom);
			var world = 2.0 * Math.PI * 6378137 / 2.0;
			// t is the Mercator y of the latitude. Subtracting it from the top edge makes rows
			// grow southward, so the equator at zoom 1 is row 1.
			var t = Math.Log(Math.Tan(lat) + 1.0 / Math.Cos(lat));
			var y = 6378137.0 * t;

			var row = (int)((world - y) / resolution);
			return row;
		}

		protected override double TileColToTopLeftLong(int col, int zoomLevel)
		{
			var resolution = (2.0 * Math.PI * 6378137) / (1 << zoomLevel);
			var world = 2.0 * Math.PI * 6378137 / 2.0;
			var x = (col * resolution) - world;
			var longitude = x / 6378137.0;
			var topLeftLong = RadToDeg(longitude);

			return topLeftLong;
		}

		protected override double TileRowToTopLeftLat(int row, int zoom)
		{
			var resolution = (2.0 * Math.PI * 6378137) / (1 << zoom);
			var world = 2.0 * Math.PI * 6378137 / 2.0;
			var y = world - (row * resolution);
			// atan(sinh) inverts the Mercator formula; row 0 gives about 85.05 degrees north.
			var latitude = Math.Atan(Math.Sinh(y / 6378137.0));
			var topLeftLat = RadToDeg(latitude);

			return topLeftLat;
		}

		protected override TileData GetTile(int row, int column, int zoom)
		{
			var northWest = new LatitudeLongitude(TileRowToTopLeftLat(row, zoom), TileColToTopLeftLong(column, zoom));
			var southEast = new LatitudeLongitude(TileRowToTopLeftLat(row + 1, zoom), TileColToTopLeftLong(column + 1, zoom));

			var filename = "NAIP_" + row + "_" + column + "_" + zoom + ".jpg";

			var existing = DepictionAccess.RetrieveCachedTile(filename);
			if (existing != null)
				return new TileData(zoom.ToString(), filename, existing, northWest, southEast);

			var bb = new BoundingBox(northWest, southEast);
			bb.MapImageSize = new System.Windows.Size(256, 256);
			var imageInfo = GetNAIPImage(bb);
			// A fresh tile takes its corners from the cropped image rather than from the computed
			// northWest/southEast.
			return new TileData(zoom.ToString(), filename, DepictionAccess.CacheTile((Bitmap)imageInfo.Map, filename), imageInfo.TopLeft, imageInfo.BottomRight);
		}

		protected override double PixelsPerTile
		{
			get { return 256d; }
		}
		public ImageElementInfo GetNAIPImage(BoundingBox boundingBox)
		{
			BoundingBox resultingBox;
			var bmp = DepictionAccess.ArcImsImageRetriever.GetTile(webServiceURL, boundingBox, visibleLayers, hiddenLayers,
				out resultingBox);

			var imageInfo = new ImageElementInfo("NAIP", "Imagery (NAIP)");
			imageInfo.SetMap(resultingBox.TopLeft, resultingBox.BottomRight, bmp);
			imageInfo.Crop(boundingBox, boundingBox.MapImageSize.Width, boundingBox.MapImageSize.Height);

			return imageInfo;
		}
	}
}
