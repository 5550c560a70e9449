using System;
using System.Linq;
using Depiction.API;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using System.IO;
using System.Windows.Threading;
using Depiction.Core.ValueObject;
using Depiction.Core.Entity;
using Depiction.UI.Core;

namespace Depiction.Core
{
	/// <summary>
	/// Allows any part of Depiction API access to non-UI dependent functionality that is located in this DLL
	/// </summary>
	public class DepictionAccessInternal : IDepictionAccess
	{
		private const string WarpFileHeader = "WRP1";

		public UserConfigurableProperties UserConfigurableProperties { get; set; }
		public INotificationService NotificationService { get; set; }
		public Dispatcher ForegroundThreadDispatcher { get; set; }
		public ISpatialOps SpatialOps { get; set; }
		public IDepiction Depiction { get; set; }
		public ILibrarian Librarian { get; set; }
		public LatitudeLongitude LastMouseUpLatLon { get; set; }
		public IZoneOfInfluenceFactory ZoneOfInfluenceFactory { get; set; }
		public IGeoConverter PixelConverter { get; set; }
		public IWfsElementFactory WfsElementFactory { get; set; }
		public IPortalElementRetriever PortalElementRetriever { get; set; }
		public IArcImsImageRetriever ArcImsImageRetriever { get; set; }
		public IImageWarper ImageWarper { get; set; }
		public IPropertyFactory PropertyFactory { get; set; }
		public IFileBrowser FileBrowser { get; set; }
		public IColorMapFactory ColorMapFactory { get; set; }
		public IApplicationPathService ApplicationPathService { get; set; }

		public void Clear()
		{
			UserConfigurableProperties = new UserConfigurableProperties();
			Depiction = null;
		}

		/// <summary>
		/// Saves the provided file using the provided filename to the tile cache directory if
		/// the byte array is not null or 0-length
		/// </summary>
		/// <param name="buffer"></param>
		/// <param name="fileName"></param>
		/// <returns>Saved path if the file was cached, or null if it was not cached</returns>
		public string CacheFile(byte[] buffer, string fileName)
		{
			if (buffer == null || buffer.Length == 0)
				return null;

			var path = PathToTileFile(fileName);
			using (var fs = new FileStream(path, FileMode.Create))
				fs.Write(buffer, 0, buffer.Length);

			return path;
		}

		/// <summary>
		/// If a file exists in the cache directory with the given file name, its file path is returned
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns>Saved path if the file was cached, or null if it was not cached</returns>
		public string RetrieveCachedFilePath(string fileName)
		{
			var path = PathToTileFile(fileName);
			if (!File.Exists(path))
				return null;

			return path;
		}

		public DepictionAccessInternal()
		{
			UserConfigurableProperties = new UserConfigurableProperties();
		}

		/// <summary>
		/// Lazy-initialized TileCacheDirectory is not located in the application
		/// directory, but in the user's appdata directory.
		/// </summary>
		private string tileCacheDirectory;
		private string TileCacheDirectory
		{
			get
			{
				if (string.IsNullOrEmpty(tileCacheDirectory))
				{
					var appdataTileCachePath = Path.Combine(CommonData.depictionAccessInternalHandle.ApplicationPathService.AppdataDirectoryPath, "TileCache");
					if (!Directory.Exists(appdataTileCachePath)) Directory.CreateDirectory(appdataTileCachePath);

					tileCacheDirectory = appdataTileCachePath;
				}
				return tileCacheDirectory;
			}
		}

		public string CacheTile(System.Drawing.Bitmap tileToCache, string tileKey)
		{
			var path = PathToTileFile(tileKey);

			try
			{
				// this might fail if the user doesn't have permission
				tileToCache.Save(path);
			}
			catch (System.Runtime.InteropServices.ExternalException ex)
			{
				ExceptionHandler.HandleException(ex, false);
			}
			catch
			{
				NotificationService.SendNotification(string.Format("{0} has recovered from an error that occurred while saving a cached tile.", UIAccess.Product.ProductName));
			}

			return path;
		}

		public void CacheTerrainFile(string filename, string tileKey)
		{
			var path = PathToTileFile(tileKey);

			try
			{
				// this might fail if the user doesn't have permission
				if (File.Exists(filename))
				{
					File.Copy(filename, path);
				}
			}
			catch (System.Runtime.InteropServices.ExternalException ex)
			{
				ExceptionHandler.HandleException(ex, false);
			}
			catch
			{
				NotificationService.SendNotification(string.Format("{0} has recovered from an error that occurred while saving a cached tile.", UIAccess.Product.ProductName));
			}
		}

		public string RetrieveCachedTile(string tileKey)
		{
			var path = PathToTileFile(tileKey);
			if (!File.Exists(path)) return null;

			return path;
		}

		/// <summary>
		/// Need to cache latlongs of cropped image for preferential entry next time
		/// </summary>
		public void CacheWarp(string tileKey, LatitudeLongitude topLeft, LatitudeLongitude bottomRight)
		{
			using (var fileStream = File.Create(PathToTileFile(tileKey + ".wrp")))
			using (var writer = new BinaryWriter(fileStream))
			{
				writer.Write(WarpFileHeader);
				writer.Write(topLeft.Latitude);
				writer.Write(topLeft.Longitude);
				writer.Write(bottomRight.Latitude);
				writer.Write(bottomRight.Longitude);
			}
		}

		/// <summary>
		/// Retrieves the croppped image latlong location from cache
		/// </summary>
		public BoundingBox RetrieveCachedWarp(string tileKey)
		{
			var fileName = tileKey + ".wrp";
			var path = PathToTileFile(fileName);

			if (!File.Exists(path)) return null;

			var buffer = File.ReadAllBytes(path);
			using (var memoryStream = new MemoryStream(buffer))
			using (var reader = new BinaryReader(memoryStream))
			{
				if (reader.ReadString() != WarpFileHeader) return null;
				var topLeft = new LatitudeLongitude(reader.ReadDouble(), reader.ReadDouble());
				var bottomRight = new LatitudeLongitude(reader.ReadDouble(), reader.ReadDouble());
				var boundingBox = new BoundingBox(topLeft, bottomRight);
				return boundingBox;
			}
		}

		/// <summary>
		/// Delete file from cache, if it exists.
		/// </summary>
		/// <param name="fileName"></param>
		public void DeleteCachedFile(string fileName)
		{
			string path = PathToTileFile(fileName);
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}

		private string PathToTileFile(string fileName)
		{
			return Path.Combine(TileCacheDirectory, fileName);
		}
	}
}
