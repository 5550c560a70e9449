/*
 * Serves the same spherical Mercator tile grid and the same cache-then-fetch flow as
 * NAIPTileService, but gets imagery by calling ExportMapImage on a NAIP_Coverage_MapServer object.
 * GetTile builds a 256 by 256 box for a tile and passes it to GetNAIPImage. GetNAIPImage calls
 * GetNAIPBitmap and then crops the returned image to the requested box. The server object is
 * created lazily and kept for the life of the instance.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows;
using Depiction.Addin.Common.TileServices.NAIP_MapServer;

using Depiction.API;
using Depiction.API.ValueObject;
using Depiction.API.Entity;
using Depiction.API.Service;


namespace Depiction.Addin.Common.TileServices
{
	public class NAIPTileServiceV2 : TileService
	{
		/// <summary>
		/// Picks the first zoom from 1 at which the span covers more than minTilesAcross tiles of
		/// 360/2^i degrees. If no zoom below maxZoomLevel qualifies, the loop runs out and
		/// maxZoomLevel is returned.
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
			// Metres per tile at this zoom on a sphere of radius 6378137 m. Adding half the
			// circumference to x makes longitude -180 column 0.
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
			// Mercator y of the latitude. Subtracting it from the top edge makes rows grow
			// southward, so latitude 0 at zoom 2 is row 2.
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
			// Inverse Mercator: row 0 maps to about 85.05 degrees north.
			var latitude = Math.Atan(Math.Sinh(y / 6378137.0));
			var topLeftLat = RadToDeg(latitude);

			return topLeftLat;
		}

		protected override TileData GetTile(int row, int column, int zoom)
		{
			var northWest = new LatitudeLongitude(TileRowToTopLeftLat(row, zoom), TileColToTopLeftLong(column, zoom));
			var southEast = new LatitudeLongitude(TileRowToTopLeftLat(row + 1, zoom), TileColToTopLeftLong(column + 1, zoom));

			// The NAIPV2_ prefix keeps these cache entries apart from the NAIP_ tiles that
			// NAIPTileService stores.
			var filename = "NAIPV2_" + row + "_" + column + "_" + zoom + ".jpg";

			var existing = DepictionAccess.RetrieveCachedTile(filename);
			if (existing != null)
				return new TileData(zoom.ToString(), filename, existing, northWest, southEast);

			var bb = new BoundingBox(northWest, southEast);
			bb.MapImageSize = new System.Windows.Size(256, 256);
			var imageInfo = GetNAIPImage(bb);
			// A fresh tile takes its corners from the cropped image, not from the computed
			// northWest/southEast.
			return new TileData(zoom.ToString(), filename, DepictionAccess.CacheTile((Bitmap)imageInfo.Map, filename), imageInfo.TopLeft, imageInfo.BottomRight);
		}

		protected override double PixelsPerTile
		{
			get { return 256d; }
		}

		private NAIP_Coverage_MapServer server;
		/// <summary>
		/// Creates the server proxy on first use and reuses it for every later request on this
		/// instance.
		/// </summary>
		private NAIP_Coverage_MapServer Server
		{
			get
			{
				if (server == null)
					server = new NAIP_Coverage_MapServer();
				return server;
			}
		}

		/// <summary>
		/// Requests one JPEG image of the box from the map server and reports, through
		/// resultingBox, the extent the server actually returned. On any exception it returns null
		/// and leaves resultingBox as a new default BoundingBox.
		/// </summary>
		private Bitmap GetNAIPBitmap(BoundingBox boundingBox, out BoundingBox resultingBox)
		{
			resultingBox = new BoundingBox();

			try
			{
				// retrieve the default map name and describe the requested map
				String name = Server.GetDefaultMapName();
				MapDescription md = new MapDescription();
				MapExtent ext = new MapExtent();
				EnvelopeN bBox = new EnvelopeN();
				// X comes from the box's left/right edges and Y from its bottom/top edges, so the
				// envelope is in the same coordinates as the box.
				bBox.XMin = boundingBox.Left;
				bBox.XMax = boundingBox.Right;
				bBox.YMin = boundingBox.Bottom;
				bBox.YMax = boundingBox.Top;
				ext.Extent = bBox;
				md.MapArea = ext;
				md.Name = name;

				// Sets visibility per layer ID: the first seven listed are hidden and the last ten
				// are shown.
				LayerDescription[] layerDescriptions = new LayerDescription[] {
					new LayerDescription() { LayerID = 2, Visible = false },
					new LayerDescription() { LayerID = 3, Visible = false },
					new LayerDescription() { LayerID = 4, Visible = false },
					new LayerDescription() { LayerID = 5, Visible = false },
					new LayerDescription() { LayerID = 6, Visible = false },
					new LayerDescription() { LayerID = 7, Visible = false },
					new LayerDescription() { LayerID = 8, Visible = false },
					new LayerDescription() { LayerID = 390, Visible = true },
					new LayerDescription() { LayerID = 391, Visible = true },
					new LayerDescription() { LayerID = 392, Visible = true },
					new LayerDescription() { LayerID = 393, Visible = true },
					new LayerDescription() { LayerID = 394, Visible = true },
					new LayerDescription() { LayerID = 395, Visible = true },
					new LayerDescription() { LayerID = 396, Visible = true },
					new LayerDescription() { LayerID = 397, Visible = true },
					new LayerDescription() { LayerID = 398, Visible = true },
					new LayerDescription() { LayerID = 399, Visible = true },
				};

				md.LayerDescriptions = layerDescriptions;

				// Create the ImageDescription to request a JPEG image 
				ImageDescription imageDesc = new ImageDescription();
				ImageDisplay imgDisplay = new ImageDisplay();

				imgDisplay.ImageDPI = 96.0;
				// Pixel size is MapImageSize truncated to int; GetTile sets it to 256 by 256.
				imgDisplay.ImageHeight = (int) boundingBox.MapImageSize.Height;
				imgDisplay.ImageWidth = (int) boundingBox.MapImageSize.Width;

				imageDesc.ImageDisplay = imgDisplay;

				ImageType imgType = new ImageType();
				imgType.ImageFormat = esriImageFormat.esriImageJPG;
				// Mime data asks for the image bytes inside the response, which ImageData holds
				// below.
				imgType.ImageReturnType = esriImageReturnType.esriImageReturnMimeData;
				imageDesc.ImageType = imgType;

				// get the map image
				MapImage mapImage = Server.ExportMapImage(md, imageDesc);

				// The returned extent can differ from the requested one, so it is copied out for
				// GetNAIPImage to place and crop the image.
				resultingBox.Left = ((EnvelopeN) mapImage.Extent).XMin;
				resultingBox.Right = ((EnvelopeN) mapImage.Extent).XMax;
				resultingBox.Top = ((EnvelopeN) mapImage.Extent).YMax;
				resultingBox.Bottom = ((EnvelopeN) mapImage.Extent).YMin;

				//get the map's image bytes and make an image out of them
				MemoryStream ms = new MemoryStream(mapImage.ImageData);
				// The stream is left open, because a GDI+ Bitmap built from a stream needs that
				// stream for as long as the bitmap is used.
				Bitmap img = new Bitmap(ms);
				return img;
			}
			catch (Exception)
			{
			}

			return null;
		}

		/// <summary>
		/// Places the bitmap at the extent the server reported, then crops it to the requested box
		/// at MapImageSize pixels.
		/// </summary>
		public ImageElementInfo GetNAIPImage(BoundingBox boundingBox)
		{
			BoundingBox resultingBox;
			var bmp = GetNAIPBitmap(boundingBox, out resultingBox);

			var imageInfo = new ImageElementInfo("NAIP", "Imagery (NAIP)");
			imageInfo.SetMap(resultingBox.TopLeft, resultingBox.BottomRight, bmp);
			imageInfo.Crop(boundingBox, boundingBox.MapImageSize.Width, boundingBox.MapImageSize.Height);

			return imageInfo;
		}
	}
}
