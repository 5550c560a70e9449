/*
 * Builds a single road-network element for a requested region from OpenStreetMap map data, which
 * it fetches in fixed 0.03-degree square tiles. GatherElements turns the region's edges into tile
 * columns and rows. It reads each tile from the file cache, or downloads and caches it through
 * getXML, and parses it with getNodesAndWays. Nodes and ways are merged by ID across tiles. Ways
 * with an accepted highway tag are split into two-point segments and passed to the librarian.
 * Cancel sets a flag that every stage polls, and a cancelled gather returns null.
 */
using System.AddIn;
using System.Xml;
using Depiction.API;
using Depiction.API.ValueObject;
using Depiction.API.Interface;
using Depiction.API.Service;
using Depiction.ElementGatherer.AddinView.V101j;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Net;

namespace OpenStreetMapRoadNetworkGatherer
{
    [AddIn("OpenStreetMapRoadNetworkGatherer.6")]
    public class OpenStreetMapRoadNetworkGatherer : ElementGathererAddinView, IElementGatherer, IElementGathererChangeTitle, IDataRequestView
    {
        /// <summary>
        /// Used as the display, tooltip and hover text, and as the name given to the generated
        /// road-network element.
        /// </summary>
        private const string name = "Road Network (OpenStreetMap)";

		/// <summary>
		/// One parsed OSM node: its ID and position, plus the author and timestamp attributes read
		/// from the XML.
		/// </summary>
		protected class OSMNode
		{
			private long _NodeID;
			private LatitudeLongitude _latlong;
			private string _User;
			private DateTime _TimeStamp;

			public long NodeID
			{
				get { return _NodeID; }
				set { _NodeID = value; }
			}

			public LatitudeLongitude LatLong
			{
				get { return _latlong; }
				set { _latlong = value; }
			}

			public string User
			{
				get { return _User; }
				set { _User = value; } 
			}
			
			public DateTime TimeStamp
			{
				get { return _TimeStamp; }
				set { _TimeStamp = value; }
			}
		}

		/// <summary>
		/// One parsed OSM way: the ordered IDs of the nodes it runs through and its key/value tags,
		/// which decide whether it counts as a road.
		/// </summary>
		protected class OSMWay
		{
			private long _WayID;
			private DateTime _TimeStamp;
			private string _User;
			private long[] _NodeIDs;
			private Dictionary<string, string> _Tags;

			public long WayID
			{
				get { return _WayID; }
				set { _WayID = value; }
			}

			public DateTime TimeStamp
			{
				get { return _TimeStamp; }
				set { _TimeStamp = value; }
			}
			public string User
			{
				get { return _User; }
				set { _User = value; }
			}

			public long[] NodeIDs
			{
				get { return _NodeIDs; }
				set { _NodeIDs = value; }
			}

			public Dictionary<string, string> Tags
			{
				get { return _Tags; }
				set { _Tags = value; }
			}
		}

        /// <summary>
        /// Tile edge length in degrees. Columns count eastward from longitude -180 and rows count
        /// southward from latitude 80, so every tile has a stable cache file name.
        /// </summary>
        private const double cachedTileSize = 0.03;
		
        public event Action<int> ReportProgress;
        public event Action<String> ChangeTitle;

        public bool IsRefreshable { get { return false; } }
        public bool IsQuickStart { get { return false; } }

        public IElement[] GatherElements(BoundingBox Region, Dictionary<string, string> Parameters)
        {
			Dictionary<long, OSMNode> nodes = new Dictionary<long, OSMNode>();
        	Dictionary<long, OSMWay> ways = new Dictionary<long, OSMWay>();
			
			string url = "http://api.openstreetmap.org/api/0.6/map?bbox={0},{1},{2},{3}";

            // Tiles.
            int x1 = getColumn (Region.Left);
            int x2 = getColumn (Region.Right);
            // Row numbers grow southward, so the region's Top gives the smaller row and the loops
            // below run from y1 up to y2.
            int y1 = getRow (Region.Top);
            int y2 = getRow (Region.Bottom);
			
			// For example, columns 1921 to 1922 and rows 1080 to 1082 give 2 * 3 = 6 tiles.
			double total_tiles = (x2 - x1 + 1) * (y2 - y1 + 1);
			double tilesDone = 0;

            for (int x = x1; x <= x2; x++)
                for (int y = y1; y <= y2; y++)
				{
					// The tile phase reports 0 to 95 percent. With 4 tiles and 2 done, 2/4*95 =
					// 47.5, which Convert.ToInt32 rounds to 48.
					if (ReportProgress != null) ReportProgress(Convert.ToInt32(tilesDone / total_tiles * 95));
					if (IsCanceled) return null;
					
					string cacheFileName = String.Concat("OSMRoadNetwork_row_", y, "_col_", x, ".xml");
                    // A cached tile is reused without touching the network. Only a missing one is
                    // downloaded, using the tile's own bounds rather than the requested region.
                    string path = DepictionAccess.RetrieveCachedFilePath(cacheFileName);
					if (path == null)
					{
						BoundingBox bb = getBoundingBox(x, y);
                        // The bbox query takes left, bottom, right, top. InvariantCulture keeps
                        // the decimal point a dot whatever the machine's locale is.
                        path = getXML(String.Format(CultureInfo.InvariantCulture, url, bb.Left, bb.Bottom, bb.Right, bb.Top), cacheFileName, 0);
					}
					if (path == null) return null;
					try
					{
                        // Grab nodes and ways from file.
						OSMNode[] nodesInFile;
						OSMWay [] waysInFile;
						getNodesAndWays(path, out nodesInFile, out waysInFile);
						
						// For each node in file, create a local dictionary entry of NodeID and lat/long value.
						foreach (OSMNode node in nodesInFile)
						{
							// Neighbouring tiles can return the same nodes and ways, because a way
							// crossing a tile edge is returned with its nodes. The first copy seen
							// is kept.
							if (!nodes.ContainsKey(node.NodeID))
								nodes.Add(node.NodeID, node); 
						}
						foreach (OSMWay way in waysInFile)
						{
							if (!ways.ContainsKey(way.WayID))
								ways.Add(way.WayID, way);
						}
					}
					catch (Exception) { DepictionAccess.DeleteCachedFile(cacheFileName); }
					
					if (IsCanceled) return null;
					
					tilesDone++;
				}

			// Create collection of latitude/longitudes along roads.
			var roadNetworkPoints = new List<LatitudeLongitude[]>();

			// http://wiki.openstreetmap.org/wiki/Map_Features#Highway
			// "motorway", "motorway_link", "trunk", "trunk_link", 
			// "primary", "primary_link", "secondary", "tertiary", 
			// "unclassified", "road", "residential", "living_street", 
			// "service", "track", 
			string[] validHighwayValues = new [] { "motorway", "motorway_link", "trunk",  "trunk_link", "primary", "primary_link", 
				"secondary", "tertiary", "unclassified", "road", "residential", "living_street", "service", "track" };

			// The count uses the same filter as the loop below so that the second progress phase
			// ends at 100.
			double w_count = ways.Count(w => w.Value.Tags.ContainsKey("highway") && validHighwayValues.Contains(w.Value.Tags["highway"]));
			double wayindex = 0;
			foreach (OSMWay way in ways.Select(w => w.Value).Where(w => w.Tags.ContainsKey("highway") && validHighwayValues.Contains(w.Tags["highway"])))
			{
				if (ReportProgress != null) ReportProgress(Convert.ToInt32(wayindex / w_count * 5) + 95);
				if (IsCanceled) return null;
				
				// Consecutive node pairs become segments, so a way through nodes a, b, c gives
				// [a,b] and [b,c]. A way with fewer than two nodes adds nothing.
				for (int w_index = 0; w_index < way.NodeIDs.Length-1; w_index++)
				{
					roadNetworkPoints.Add(
						new[]
						{
							new LatitudeLongitude(nodes[way.NodeIDs[w_index]].LatLong.Latitude, nodes[way.NodeIDs[w_index]].LatLong.Longitude),
							new LatitudeLongitude(nodes[way.NodeIDs[w_index+1]].LatLong.Latitude, nodes[way.NodeIDs[w_index+1]].LatLong.Longitude)
						});
				}
				
				wayindex++;
			}
			// A null result from the librarian, or a cancel that arrives during generation, makes
			// the gather return null.
			var rn = DepictionAccess.Librarian.GenerateRoadNetworkElement(roadNetworkPoints.ToArray(), name);

			if (rn == null) return null;
			if (IsCanceled) return null;
			return new[] { rn };
        }

        public bool CanBeUsedForDetails { get { return false; } }
        public bool IsLiveFeed { get { return false; } }

        private static int getColumn(double Longitude)
        {
            // For example, longitude -122.35 gives (57.65 / 0.03) floored, which is column 1921.
            return Convert.ToInt32(Math.Floor((Longitude + 180) / cachedTileSize));
        }

        private static int getRow(double Latitude)
        {
            // For example, latitude 47.6 gives |47.6 - 80| / 0.03 = 1080, so row 1080.
            return Convert.ToInt32(Math.Floor(Math.Abs(Latitude - 80) / cachedTileSize));
        }

        private static BoundingBox getBoundingBox(int column, int row)
        {
            // This inverts getColumn and getRow. Row 1080 and column 1921 give a top-left corner
            // of about (47.6, -122.37), and the box spans 0.03 degrees south and east of that
            // corner.
            LatitudeLongitude BoundingBoxTopLeft = new LatitudeLongitude(80 - (row * cachedTileSize), (column * cachedTileSize) - 180);
            return new BoundingBox(BoundingBoxTopLeft, new LatitudeLongitude(BoundingBoxTopLeft.Latitude - cachedTileSize, BoundingBoxTopLeft.Longitude + cachedTileSize));
        }

        string getXML(string url, string fileName, int exceptionCount)
        {
			WebClient client = new WebClient();
			byte[] osmXml = new byte[0];
            try
            {
				osmXml = client.DownloadData(url);
            }
            catch (WebException)
            {
				// Retry up to three times
				if (IsCanceled) return null;
				// Each WebException leads to a recursive retry while exceptionCount is below 3, so
				// there are at most four attempts in all.
				if (exceptionCount < 3) return getXML(url, fileName, exceptionCount + 1);
            }
			
			if (IsCanceled) return null;
			// If the file already exists in the cache, that path wins. Otherwise the downloaded
			// bytes are stored and the new cache path is returned.
			return DepictionAccess.RetrieveCachedFilePath(fileName) ?? DepictionAccess.CacheFile(osmXml, fileName);
        }
		
		void getNodesAndWays(string xmlPath, out OSMNode [] nodesInFile, out OSMWay [] waysInFile)
		{
			var nList = new List<OSMNode>();
			var wList = new List<OSMWay>();
				
			using (XmlTextReader reader = new XmlTextReader(xmlPath))
			{
				// Without a resolver the reader does not fetch external DTDs or entities named in
				// the downloaded file.
				reader.XmlResolver = null;
				while (reader.Read())
				{
					if (IsCanceled)
					{
						// A cancel makes both outputs null instead of returning partial arrays.
						nodesInFile = null;
						waysInFile = null;
						return;
					}
					
					if (reader.NodeType != XmlNodeType.Element) 
						continue;
					
					if (reader.Name == "node")
					{
						OSMNode o_node = ExtractNode(reader);
						nList.Add(o_node);
					}
					
					// ExtractWay consumes the way's child elements itself, so the outer loop
					// continues after the way's end tag.
					if (reader.Name == "way")
					{
						OSMWay o_way = ExtractWay(reader);
						wList.Add(o_way);
					}
				}
			}
			
			nodesInFile = nList.ToArray();
			waysInFile = wList.ToArray();
		}
		
		static OSMNode ExtractNode(XmlTextReader reader)
		{
			string id = reader.GetAttribute("id");
			string lat = reader.GetAttribute("lat");
			string lon = reader.GetAttribute("lon");
			string timestamp = reader.GetAttribute("timestamp");
			string user = reader.GetAttribute("user");

			return new OSMNode
			{
				LatLong = new LatitudeLongitude(lat, lon),
				NodeID = Convert.ToInt64(id),
				TimeStamp = Convert.ToDateTime(timestamp),
				User = user
			};
		}

		static OSMWay ExtractWay(XmlTextReader reader)
		{
			string id = reader.GetAttribute("id");
			string timestamp = reader.GetAttribute("timestamp");
			string user = reader.GetAttribute("user");

			List<long> nds = new List<long>();
			Dictionary<string, string> tags = new Dictionary<string, string>();

			while (reader.Read())
			{
				// The nd and tag children are empty elements, so the first EndElement reached is
				// the closing tag of the way itself.
				if (reader.NodeType == XmlNodeType.EndElement)
				{
					return new OSMWay
					{
						NodeIDs = nds.ToArray(),
						Tags = tags,
						TimeStamp = Convert.ToDateTime(timestamp),
						User = user,
						WayID = Convert.ToInt64(id)
					};
				}

				if (reader.NodeType != XmlNodeType.Element)
					continue;

				if (reader.Name == "nd")
					nds.Add(Convert.ToInt64(reader.GetAttribute("ref")));

				if (reader.Name != "tag") continue;
				string k = reader.GetAttribute("k");
				string v = reader.GetAttribute("v");

				if (!tags.ContainsKey(k))
					tags.Add(k, v);
				else
				{
					// A repeated key with the same value is ignored. A conflicting value throws,
					// and GatherElements catches that and drops the tile from the cache.
					if (!tags[k].Equals(v))
						throw new Exception(String.Format("Could not add ({0}, {1}), since ({0},{2}) already exists in tags.", k, v, tags[k]));
				}
			}

			// This is reached only if the reader runs out before the way's end tag.
			return new OSMWay
			{
				NodeIDs = nds.ToArray(),
				Tags = tags,
				TimeStamp = Convert.ToDateTime(timestamp),
				User = user,
				WayID = Convert.ToInt64(id)
			};
		}

        bool canceled;

        public void Cancel()
        {
            // Only sets the flag. Work in progress stops at the next IsCanceled check in the tile
            // loop, the road loop, the download or the parser.
            IsCanceled = true;
        }

        public bool IsCanceled { get => canceled; private set { canceled = value; } }

        public string ToolTipText { get { return name; } }
        public string DisplayName { get { return name; } }
        public string HoverText { get { return name; } }
    }
}
