/*
 * Stand-in for the CarbonTools geodata SDK, which is not served: only the members the program
 * calls. This file holds the shared parts: the feature tree (members holding elements, members and
 * geometries, the geometries being NetTopologySuite's), the handler base that reads on the
 * caller's thread or in the background and then raises OperationDone, and the bounding box.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using CarbonTools.Content.Features;

namespace CarbonTools
{
    public class CarbonToolsException : Exception
    {
        public CarbonToolsException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class BoundingBox : ICloneable
    {
        public double MinX { get; set; }
        public double MinY { get; set; }
        public double MaxX { get; set; }
        public double MaxY { get; set; }

        public void Set(double minX, double minY, double maxX, double maxY)
        {
            MinX = minX;
            MinY = minY;
            MaxX = maxX;
            MaxY = maxY;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}

namespace CarbonTools.Data
{
    /// <summary>Reads a source, on the caller's thread or, unless Synchronous, in the background.</summary>
    public abstract class Handler
    {
        protected Handler()
        {
            Synchronous = true;
        }

        public bool Synchronous { get; set; }
        public object Data { get; protected set; }
        public event EventHandler OperationDone;

        /// <summary>
        /// Reads, then raises OperationDone. A failed read throws a CarbonToolsException on the
        /// caller's thread; in the background it leaves Data null, and what a listener throws
        /// there goes no further.
        /// </summary>
        protected void Run(Func<object> read)
        {
            if (Synchronous)
            {
                Data = Read(read);
                if (OperationDone != null)
                    OperationDone(this, EventArgs.Empty);
                return;
            }
            new Thread(() =>
            {
                try
                {
                    Data = Read(read);
                }
                catch (CarbonToolsException)
                {
                    Data = null;
                }
                try
                {
                    if (OperationDone != null)
                        OperationDone(this, EventArgs.Empty);
                }
                catch (Exception)
                {
                    // a listener's failure must not end the program from this thread; the listener reports its own outcome
                }
            }) { IsBackground = true }.Start();
        }

        private static object Read(Func<object> read)
        {
            try
            {
                return read();
            }
            catch (CarbonToolsException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new CarbonToolsException(e.Message, e);
            }
        }
    }

    /// <summary>The data of a handler, or the data itself.</summary>
    public class GeoObject
    {
        public GeoObject(object source)
        {
            var handler = source as Handler;
            Data = handler != null ? handler.Data : source;
        }

        public object Data { get; private set; }
    }
}

namespace CarbonTools.Content.Features
{
    public class Item
    {
        public string Name { get; set; }
        public string Prefix { get; set; }
        public ItemMember Parent { get; internal set; }
    }

    public class ItemList : Collection<Item>
    {
        private readonly ItemMember owner;

        public ItemList()
        {
        }

        internal ItemList(ItemMember owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, Item item)
        {
            if (owner != null)
                item.Parent = owner;
            base.InsertItem(index, item);
        }
    }

    public class ItemMember : Item
    {
        public ItemMember()
        {
            Items = new ItemList(this);
            Attributes = new Dictionary<string, string>();
        }

        public ItemList Items { get; private set; }
        public Dictionary<string, string> Attributes { get; set; }
    }

    public class ItemElement : Item
    {
        public string Value { get; set; }
    }

    public class ItemGeometry : Item
    {
        public NetTopologySuite.Geometries.Geometry GeometryObject { get; set; }
    }

    public class DataFeatures
    {
        public ItemList Features { get; set; }

        public bool HasData()
        {
            return Features != null && Features.Count > 0;
        }
    }

    public static class FeatureAnalysis
    {
        /// <summary>Every element under the member, depth first.</summary>
        public static List<ItemElement> GetAllElements(ItemMember member)
        {
            var result = new List<ItemElement>();
            foreach (var item in member.Items)
            {
                if (item is ItemElement) result.Add((ItemElement)item);
                else if (item is ItemMember) result.AddRange(GetAllElements((ItemMember)item));
            }
            return result;
        }

        /// <summary>Every geometry under the member, depth first; null when there is none.</summary>
        public static List<ItemGeometry> GetAllGeometries(ItemMember member)
        {
            var result = new List<ItemGeometry>();
            Collect(member, result);
            return result.Count == 0 ? null : result;
        }

        public static ItemGeometry GetGeometry(ItemMember member)
        {
            if (member == null) return null;
            var all = GetAllGeometries(member);
            return all == null ? null : all.First();
        }

        private static void Collect(ItemMember member, List<ItemGeometry> result)
        {
            foreach (var item in member.Items)
            {
                if (item is ItemGeometry) result.Add((ItemGeometry)item);
                else if (item is ItemMember) Collect((ItemMember)item, result);
            }
        }
    }
}

namespace CarbonTools.Geometries
{
    public class Point
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }
}
