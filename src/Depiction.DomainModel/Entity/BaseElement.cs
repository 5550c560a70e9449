/*
 * An element of a story: a typed node of the element tree with named properties, a position, an
 * icon, an optional image, a zone of influence, alarms, a label and context-menu commands. Its
 * action lists (create, click, delete, generate zone of influence) are run by
 * CommonData.ActionRunner; changes that other elements may react to raise DoInteraction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Depiction.API;
using Depiction.API.Entity;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using Depiction.Core.Service;
using Depiction.DomainModel.Data.Converters;
using Depiction.DomainModel.Factory;
using Depiction.UI.Core.Interface;

namespace Depiction.DomainModel.Entity
{
    public class BaseElement : IElementInternal, IElementView, IXmlSerializable
    {
        public const string PositionPropertyName = "Position";
        public const string IconPathPropertyName = "IconPath";

        private readonly List<IProperty> properties = new List<IProperty>();
        private readonly List<IElement> children = new List<IElement>();
        private readonly List<string> alarms = new List<string>();
        private readonly List<IDelegateActionCommand> contextMenuCommands = new List<IDelegateActionCommand>();
        private IZoneOfInfluence zoneOfInfluence;
        private ImageObjectMetadata imageMetaData;
        private BitmapSource imageBitmap;
        private Visibility visibility = Visibility.Visible;
        private string labelData;
        private string elementKey = Guid.NewGuid().ToString();
        private LatitudeLongitude zonePosition;

        public BaseElement(string elementType)
        {
            ElementType = elementType;
            TypeDisplayName = elementType;
            ClickActions = new SerializableDictionary<string, string[]>();
            CreateActions = new SerializableDictionary<string, string[]>();
            DeleteActions = new SerializableDictionary<string, string[]>();
            GenerateZoiActions = new SerializableDictionary<string, string[]>();
            SetZoneOfInfluence(new ZoneOfInfluence(), false);
        }

        #region Tree

        public IElement[] Children { get { return children.ToArray(); } }
        public IElement Parent { get; set; }
        public event Action<IElement> ChildAdded;
        public event Action<IElement> ChildRemoved;

        public void AddChild(IElement child)
        {
            InsertChild(children.Count, child);
        }

        public void InsertChild(int index, IElement child)
        {
            child.Parent = this;
            children.Insert(Math.Min(Math.Max(index, 0), children.Count), child);
            if (ChildAdded != null) ChildAdded(child);
            NotifyPropertyChanged("Children");
        }

        public void RemoveChild(IElement child)
        {
            if (!children.Remove(child)) return;
            child.Parent = null;
            if (ChildRemoved != null) ChildRemoved(child);
            NotifyPropertyChanged("Children");
        }

        #endregion

        #region Properties

        public IProperty[] Properties { get { return properties.ToArray(); } }

        /// <summary>
        /// Finds a property by its internal name, whatever its case.
        /// </summary>
        public IProperty GetProperty(string propertyName)
        {
            return properties.FirstOrDefault(p => string.Equals(p.Name, propertyName, StringComparison.OrdinalIgnoreCase));
        }

        public IProperty GetPropertyByDisplayName(string displayName)
        {
            return properties.FirstOrDefault(p => string.Equals(p.DisplayName, displayName, StringComparison.OrdinalIgnoreCase));
        }

        public bool HasProperty(string propertyName)
        {
            return GetProperty(propertyName) != null;
        }

        public bool AddProperty(IProperty propertyToAdd)
        {
            if (propertyToAdd == null || HasProperty(propertyToAdd.Name)) return false;
            propertyToAdd.Element = this;
            properties.Add(propertyToAdd);
            NotifyPropertyChanged(propertyToAdd.Name);
            return true;
        }

        public bool RemoveProperty(IProperty propertyToRemove)
        {
            if (!properties.Remove(propertyToRemove)) return false;
            propertyToRemove.Element = null;
            NotifyPropertyChanged(propertyToRemove.Name);
            return true;
        }

        public void SetRequiredProperty(string propertyName, object value, bool visible)
        {
            var property = GetProperty(propertyName);
            if (property != null && property.Set(value, false, property.SetWeight).IsValid)
            {
                var settable = property as Property;
                if (settable != null) settable.Visible = visible;
                return;
            }
            if (property != null) RemoveProperty(property);
            AddProperty(new Property(propertyName, propertyName, value, null, null, false) { Visible = visible });
        }

        /// <summary>
        /// Drops the properties that only describe a generated zone of influence, together with the
        /// actions that generate it, so that a zone the user draws stays as drawn.
        /// </summary>
        public void DeletePropertiesForCustomZoi()
        {
            foreach (var property in properties.Where(p => p.DeleteIfEditZoi).ToArray())
                RemoveProperty(property);
            GenerateZoiActions.Clear();
        }

        public bool AddPropertiesOnImport { get; set; }

        #endregion

        #region Identity and text

        public string ElementType { get; set; }
        public string TypeDisplayName { get; set; }
        /// <summary>
        /// A new element gets a new key; an element read back (a story file, an import that carries its
        /// ElementKey) is given the key it was saved with, as tags and revealers find elements by key.
        /// </summary>
        public string ElementKey { get { return elementKey; } set { elementKey = value; } }

        public string GetUniqueKey()
        {
            return elementKey;
        }

        private IEnumerable<string> HoverTextLines()
        {
            var lines = properties.Where(p => p.IsHoverText && p.Value != null).Select(p => string.Format("{0}: {1}", p.DisplayName, p.Value)).ToList();
            if (lines.Count == 0)
            {
                var displayName = GetProperty("DisplayName");
                lines.Add(displayName != null && displayName.Value != null ? displayName.Value.ToString() : TypeDisplayName);
            }
            return lines.Concat(alarms);
        }

        public string HoverText { get { return string.Join(Environment.NewLine, HoverTextLines()); } }
        public string HoverTextOneLine { get { return string.Join(", ", HoverTextLines()); } }

        public void AddAlarm(string alarm)
        {
            if (alarms.Contains(alarm)) return;
            alarms.Add(alarm);
            NotifyPropertyChanged("HoverText");
        }

        public void RemoveAlarm(string alarm)
        {
            if (alarms.Remove(alarm)) NotifyPropertyChanged("HoverText");
        }

        public string LabelData
        {
            get { return labelData; }
            set { labelData = value; NotifyPropertyChanged("LabelData"); }
        }

        public double LabelWidth { get; private set; }
        public double LabelHeight { get; private set; }

        /// <summary>
        /// Gives the element a label of the given size that shows the text beside it on the map
        /// layers that show the element; the label is kept with the element in the story file.
        /// </summary>
        public void CreateLabel(string labelData, double labelWidth, double labelHeight)
        {
            LabelWidth = labelWidth;
            LabelHeight = labelHeight;
            NotifyPropertyChanged("LabelWidth");
            NotifyPropertyChanged("LabelHeight");
            LabelData = labelData;
            if (LabelElement == null) LabelElement = new ElementLabel(this);
            if (LabelElement != null && LabelShown != null)
                LabelShown(LabelElement, true);
        }

        public ILabelElement LabelElement { get; set; }

        public event Func<ILabelElement, bool, bool> LabelShown;

        #endregion

        #region Position, zone of influence and interactions

        public LatitudeLongitude Position
        {
            get
            {
                var position = GetProperty(PositionPropertyName);
                return position == null ? null : position.Value as LatitudeLongitude;
            }
        }

        public bool IsGeoLocated
        {
            get { return (Position != null && Position.IsValid()) || !zoneOfInfluence.IsEmpty; }
        }

        /// <summary>
        /// Moves the element (its zone of influence follows, see ZoneFollowsPosition), runs the
        /// Position property's post-set actions, then the interactions.
        /// </summary>
        public void SetPosition(LatitudeLongitude newPosition)
        {
            var position = GetProperty(PositionPropertyName);
            if (position == null)
                AddProperty(new Property(PositionPropertyName, PositionPropertyName, newPosition, null, null, false) { Visible = false });
            else
                position.Set(newPosition, true, SetWeight.User);
            UpdateInteractions();
        }

        /// <summary>
        /// After the Position property changes, a point zone of influence goes to the new position
        /// and any other zone moves with the element.
        /// </summary>
        private void ZoneFollowsPosition()
        {
            var newPosition = Position;
            if (newPosition == null) return;
            if (zoneOfInfluence.IsEmpty || zoneOfInfluence.GeometryType == GeometryType.Point)
                zoneOfInfluence.SetGeometry(DepictionAccess.ZoneOfInfluenceFactory.CreatePointZoneOfInfluence(newPosition).Geometry);
            else if (zonePosition != null)
                zoneOfInfluence.Translate(new LatitudeLongitude(newPosition.Latitude - zonePosition.Latitude, newPosition.Longitude - zonePosition.Longitude));
            zonePosition = newPosition;
        }

        /// <summary>
        /// Place on the world canvas, through the pixel converter.
        /// </summary>
        public Point PixelLocation
        {
            get { return Position == null ? new Point() : CommonData.PixelConverter.WorldToGeoCanvas(Position); }
            set { SetPosition(CommonData.PixelConverter.GeoCanvasToWorld(value)); }
        }

        public IZoneOfInfluence ZoneOfInfluence { get { return zoneOfInfluence; } }

        public void SetZoneOfInfluence(ZoneOfInfluence zoi, bool triggerChangedEvent)
        {
            if (zoneOfInfluence != null) zoneOfInfluence.ZoneOfInfluenceChanged -= ZoneOfInfluenceChanged;
            zoneOfInfluence = zoi;
            zoneOfInfluence.ZoneOfInfluenceChanged += ZoneOfInfluenceChanged;
            NotifyPropertyChanged("ZoneOfInfluence");
            if (triggerChangedEvent) UpdateInteractions();
        }

        private void ZoneOfInfluenceChanged(IZoneOfInfluence zoi)
        {
            NotifyPropertyChanged("ZoneOfInfluence");
        }

        public void ClearZoneOfInfluence()
        {
            zoneOfInfluence.SetGeometry((IDepictionSpatialData)null);
        }

        public bool Intersects(IElement otherElement)
        {
            return otherElement != null && zoneOfInfluence.Intersects(otherElement.ZoneOfInfluence);
        }

        public int NumberIncomingEdgesFired { get; set; }

        /// <summary>
        /// Raised when the element has changed in a way other elements may react to.
        /// </summary>
        public event Action<IElementInternal> DoInteraction;

        public void UpdateInteractions()
        {
            if (DoInteraction != null) DoInteraction(this);
        }

        #endregion

        #region Actions

        public SerializableDictionary<string, string[]> ClickActions { get; set; }
        public SerializableDictionary<string, string[]> CreateActions { get; set; }
        public SerializableDictionary<string, string[]> DeleteActions { get; set; }
        public SerializableDictionary<string, string[]> GenerateZoiActions { get; set; }

        private void RunActions(IEnumerable<KeyValuePair<string, string[]>> actions, bool runInteractionsIfHasChanged)
        {
            if (CommonData.ActionRunner != null)
                CommonData.ActionRunner.RunActions(this, actions, runInteractionsIfHasChanged);
        }

        public void RunCreateActions(bool runInteractionsIfHasChanged)
        {
            RunActions(CreateActions, runInteractionsIfHasChanged);
        }

        public void GenerateZoiIfApplicable()
        {
            if (GenerateZoiActions.Count > 0) RunActions(GenerateZoiActions, false);
        }

        public void RunClickActions()
        {
            RunActions(ClickActions, true);
        }

        /// <summary>
        /// A click on the element's drawing runs its click actions; they act on the element, not
        /// on the place clicked.
        /// </summary>
        public void RunClickActionsOnElement(Point clickPosition)
        {
            RunClickActions();
        }

        /// <summary>
        /// Drawing order among the map's elements: raised while the element is being edited.
        /// </summary>
        public int ZIndex { get; private set; }

        public void ElementToFront()
        {
            ZIndex = 1;
            NotifyPropertyChanged("ZIndex");
        }

        public void ElementToNormal()
        {
            ZIndex = 0;
            NotifyPropertyChanged("ZIndex");
        }

        public IEnumerable<IDelegateActionCommand> ContextMenuCommands { get { return contextMenuCommands; } }

        public void AddCommand(string displayName, Func<object, CommandResult> executeAction, object commandData)
        {
            contextMenuCommands.Add(new DelegateActionCommand(displayName, executeAction, commandData));
        }

        public event DeletedEvent OnDeleted;

        public void Delete()
        {
            RunActions(DeleteActions, false);
            if (OnDeleted != null) OnDeleted(this);
        }

        #endregion

        #region Icon, image and visibility

        /// <summary>
        /// Sets the element's icon; a null path (the properties dialog's, when the icon is not
        /// changed) leaves the icon as it is.
        /// </summary>
        public void SetElementIconPath(IconPath iconPath)
        {
            if (iconPath == null) return;
            SetRequiredProperty(IconPathPropertyName, iconPath.ToString(), false);
            InvalidateIcon();
        }

        public void InvalidateIcon()
        {
            NotifyPropertyChanged("IconSource");
            NotifyPropertyChanged("GroupIconSource");
        }

        /// <summary>
        /// The element's image when it has one; else the icon named by the IconPath property: an
        /// application resource ("xaml:"), a bitmap of the story ("story:") or a file of the user's
        /// icon folder ("file:").
        /// </summary>
        public ImageSource IconSource
        {
            get
            {
                if (ImageBitmap != null) return ImageBitmap;
                var iconProperty = GetProperty(IconPathPropertyName);
                var iconPath = IconPath.Parse(iconProperty == null ? null : iconProperty.Value as string);
                if (!iconPath.IsValid) return null;
                switch (iconPath.Source)
                {
                    case IconPathSource.Story:
                        return CommonData.Story == null ? null : CommonData.Story.BitmapResources[iconPath.Path] as ImageSource;
                    case IconPathSource.File:
                        var file = Path.Combine(DepictionAccess.ApplicationPathService.ImagesDirectoryPath, iconPath.Path);
                        return File.Exists(file) ? new BitmapImage(new Uri(file)) : null;
                    default:
                        return Application.Current == null ? null : Application.Current.TryFindResource(iconPath.Path) as ImageSource;
                }
            }
        }

        public ImageSource GroupIconSource { get { return IconSource; } }

        public Visibility Visibility
        {
            get { return visibility; }
            set { visibility = value; NotifyPropertyChanged("Visibility"); }
        }

        public ImageObjectMetadata ImageMetaData
        {
            get { return imageMetaData; }
            set { SetImage(value); }
        }

        public string ImagePath { get { return imageMetaData == null ? null : imageMetaData.ImageFilename; } }

        /// <summary>
        /// The image file, read once and frozen, so that every view of the element can share it.
        /// </summary>
        private BitmapSource ImageBitmap
        {
            get
            {
                if (imageBitmap == null && ImagePath != null && File.Exists(ImagePath))
                {
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.UriSource = new Uri(Path.GetFullPath(ImagePath));
                    bitmap.EndInit();
                    bitmap.Freeze();
                    imageBitmap = bitmap;
                }
                return imageBitmap;
            }
        }

        /// <summary>
        /// The image in world-canvas pixels: it fills the box between the metadata's corners, turned
        /// by Rotation degrees about its centre. Each reader (the backdrop's and each revealer's
        /// image layer) gets an Image of its own over the one bitmap.
        /// </summary>
        public Image ElementImage
        {
            get
            {
                if (ImageBitmap == null) return null;
                var elementImage = new Image { Source = ImageBitmap, Stretch = Stretch.Fill };
                var converter = CommonData.PixelConverter;
                if (converter != null && imageMetaData.TopLeft != null && imageMetaData.BottomRight != null)
                {
                    var box = new Rect(converter.WorldToGeoCanvas(imageMetaData.TopLeft), converter.WorldToGeoCanvas(imageMetaData.BottomRight));
                    elementImage.Width = box.Width;
                    elementImage.Height = box.Height;
                    var placement = new TransformGroup();
                    placement.Children.Add(new RotateTransform(imageMetaData.Rotation, box.Width / 2, box.Height / 2));
                    placement.Children.Add(new TranslateTransform(box.Left, box.Top));
                    elementImage.RenderTransform = placement;
                }
                return elementImage;
            }
        }

        /// <summary>
        /// Gives the element an image that covers the box between the metadata's corners; the
        /// element's zone of influence becomes that box.
        /// </summary>
        public bool SetImage(ImageObjectMetadata visual)
        {
            imageMetaData = visual;
            imageBitmap = null;
            if (visual != null && visual.TopLeft != null && visual.BottomRight != null)
                zoneOfInfluence.SetGeometry(new DepictionGeometry(visual.TopLeft, visual.BottomRight));
            NotifyPropertyChanged("ImageMetaData");
            NotifyPropertyChanged("ElementImage");
            InvalidateIcon();
            return visual != null;
        }

        /// <summary>
        /// Tells the views that the image's corners or rotation changed in place (after a
        /// geo-alignment): the zone of influence becomes the new box and the image is placed again.
        /// </summary>
        public void ImageUpdated()
        {
            SetImage(imageMetaData);
        }

        #endregion

        #region Saved with the story

        private BaseElement() : this(null)
        {
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// The element as the story file holds it: its key; its type, properties and actions as an
        /// element definition holds them (a value that has no text form is left out: a terrain grid
        /// goes to the part's binaryFiles as a GeoTIFF, a road graph is rebuilt on load from the road
        /// segments its zone holds); its zone of influence (WKT and colours); its image (the
        /// file goes to the part's binaryFiles) with its corners, rotation and geo-referencing; its
        /// label's text and size; its children.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("elementKey", ElementKey);
            var definition = PrototypeRepository.CreateDefinition(this);
            definition.Properties.RemoveAll(p => p.Value != null && !TypeDescriptor.GetConverter(p.PropertyType).CanConvertFrom(typeof(string)));
            definition.ToXml().WriteTo(writer);
            writer.WriteStartElement("zoneOfInfluence");
            writer.WriteAttributeString("fillColor", zoneOfInfluence.FillColor);
            writer.WriteAttributeString("strokeColor", zoneOfInfluence.StrokeColor);
            var geometry = zoneOfInfluence.Geometry as DepictionGeometry;
            if (geometry != null && !geometry.IsEmpty)
                writer.WriteString(geometry.Geometry.AsText());
            writer.WriteEndElement();
            if (imageMetaData != null && File.Exists(ImagePath))
            {
                var fileName = ElementKey + Path.GetExtension(ImagePath);
                SerializationService.SaveBinaryFile(fileName, path => { File.Copy(ImagePath, path, true); return true; });
                var corner = TypeDescriptor.GetConverter(typeof(LatitudeLongitude));
                writer.WriteStartElement("image");
                writer.WriteAttributeString("file", fileName);
                writer.WriteAttributeString("retrievedFrom", imageMetaData.RetrievedFrom ?? string.Empty);
                if (imageMetaData.TopLeft != null) writer.WriteAttributeString("topLeft", corner.ConvertToInvariantString(imageMetaData.TopLeft));
                if (imageMetaData.BottomRight != null) writer.WriteAttributeString("bottomRight", corner.ConvertToInvariantString(imageMetaData.BottomRight));
                writer.WriteAttributeString("rotation", Convert.ToString(imageMetaData.Rotation, CultureInfo.InvariantCulture));
                writer.WriteAttributeString("isGeoReferenced", imageMetaData.IsGeoReferenced.ToString());
                writer.WriteEndElement();
            }
            var terrain = GetProperty("Terrain")?.Value as ITerrain;
            if (terrain != null)
            {
                var terrainFile = ElementKey + ".terrain.tif";
                SerializationService.SaveBinaryFile(terrainFile, path => CoverageDataToTerrainDataConverter.WriteGeoTiff(terrain, path));
                writer.WriteElementString("terrain", terrainFile);
            }
            if (GetProperty("RoadGraph")?.Value is IWeightedGraph)
                writer.WriteElementString("roadGraph", string.Empty);
            if (LabelElement != null)
            {
                writer.WriteStartElement("label");
                writer.WriteAttributeString("width", Convert.ToString(LabelWidth, CultureInfo.InvariantCulture));
                writer.WriteAttributeString("height", Convert.ToString(LabelHeight, CultureInfo.InvariantCulture));
                writer.WriteString(labelData);
                writer.WriteEndElement();
            }
            SerializationService.SerializeHeterogeneousItemList("children", "child", children, writer);
        }

        public void ReadXml(XmlReader reader)
        {
            reader.ReadStartElement();
            reader.MoveToContent();
            ElementKey = reader.ReadElementContentAsString();
            reader.MoveToContent();
            PrototypeRepository.Fill(this, ElementDefinition.Read((XElement)XNode.ReadFrom(reader)));
            reader.MoveToContent();
            var zoi = new ZoneOfInfluence { FillColor = reader.GetAttribute("fillColor"), StrokeColor = reader.GetAttribute("strokeColor") };
            var wkt = reader.ReadElementContentAsString();
            if (!string.IsNullOrEmpty(wkt))
                zoi.SetGeometry(new NetTopologySuite.IO.WKTReader().Read(wkt));
            SetZoneOfInfluence(zoi, false);
            reader.MoveToContent();
            if (reader.LocalName == "image")
            {
                var corner = TypeDescriptor.GetConverter(typeof(LatitudeLongitude));
                var fileName = reader.GetAttribute("file");
                var imagePath = Path.Combine(DepictionAccess.ApplicationPathService.TempFolderPath, fileName);
                SerializationService.ReadBinaryFile(fileName, path => { File.Copy(path, imagePath, true); return true; });
                Func<string, LatitudeLongitude> readCorner = name => reader.GetAttribute(name) == null ? null : (LatitudeLongitude)corner.ConvertFromInvariantString(reader.GetAttribute(name));
                imageMetaData = new ImageObjectMetadata(imagePath, readCorner("topLeft"), readCorner("bottomRight"), reader.GetAttribute("retrievedFrom"))
                                    {
                                        // Missing from older files: 0 and false; a corner is missing while the image waits to be geo-aligned.
                                        Rotation = Convert.ToDouble(reader.GetAttribute("rotation"), CultureInfo.InvariantCulture),
                                        IsGeoReferenced = Convert.ToBoolean(reader.GetAttribute("isGeoReferenced"))
                                    };
                reader.Skip();
                reader.MoveToContent();
            }
            if (reader.LocalName == "terrain")
            {
                var terrainFile = reader.ReadElementContentAsString();
                SerializationService.ReadBinaryFile(terrainFile, path => { SetRequiredProperty("Terrain", CoverageDataToTerrainDataConverter.ReadTerrain(path, "m", null), false); return true; });
                reader.MoveToContent();
            }
            if (reader.LocalName == "roadGraph")
            {
                var zone = zoneOfInfluence.Geometry as DepictionGeometry;
                var segments = zone == null ? new NetTopologySuite.Geometries.LineString[0] : Enumerable.Range(0, zone.NumGeometries).Select(zone.Geometry.GetGeometryN).OfType<NetTopologySuite.Geometries.LineString>().ToArray();
                SetRequiredProperty("RoadGraph", CommonData.RoadGraphFactory.BuildRoadGraph(segments), false);
                reader.Skip();
                reader.MoveToContent();
            }
            if (reader.LocalName == "label")
            {
                var width = Convert.ToDouble(reader.GetAttribute("width"), CultureInfo.InvariantCulture);
                var height = Convert.ToDouble(reader.GetAttribute("height"), CultureInfo.InvariantCulture);
                CreateLabel(reader.ReadElementContentAsString(), width, height);
                reader.MoveToContent();
            }
            foreach (var child in SerializationService.DeserializeHeterogeneousItemList<IElement>("children", "child", reader))
                AddChild(child);
            reader.ReadEndElement();
            Restore();
        }

        #endregion

        #region Copies and change notification

        public event Action<IElementView, string> OnHideElement;

        /// <summary>True while the element is only shown as it is being placed.</summary>
        public bool IsElementPreview { get; set; }

        public void Hide(string canvasGuid)
        {
            if (OnHideElement != null)
                OnHideElement(this, canvasGuid);
        }

        public IElementInternal Clone()
        {
            var copy = new BaseElement(ElementType)
                           {
                               TypeDisplayName = TypeDisplayName,
                               AddPropertiesOnImport = AddPropertiesOnImport,
                               ClickActions = new SerializableDictionary<string, string[]>(ClickActions),
                               CreateActions = new SerializableDictionary<string, string[]>(CreateActions),
                               DeleteActions = new SerializableDictionary<string, string[]>(DeleteActions),
                               GenerateZoiActions = new SerializableDictionary<string, string[]>(GenerateZoiActions),
                               imageMetaData = imageMetaData
                           };
            foreach (var property in properties)
                copy.AddProperty(property.Clone());
            foreach (var child in children.OfType<IElementInternal>())
                copy.AddChild(child.Clone());
            copy.SetZoneOfInfluence(new ZoneOfInfluence(zoneOfInfluence.Geometry)
                                        {
                                            FillColor = zoneOfInfluence.FillColor,
                                            StrokeColor = zoneOfInfluence.StrokeColor
                                        }, false);
            return copy;
        }

        /// <summary>
        /// Joins a loaded element back together: its properties and children point at it again.
        /// </summary>
        public void Restore()
        {
            foreach (var property in properties)
                property.Element = this;
            zonePosition = Position;
            foreach (var child in children)
            {
                child.Parent = this;
                var internalChild = child as IElementInternal;
                if (internalChild != null) internalChild.Restore();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            var positionChanged = string.Equals(propertyName, PositionPropertyName, StringComparison.OrdinalIgnoreCase);
            if (positionChanged) ZoneFollowsPosition();
            if (PropertyChanged == null) return;
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            if (positionChanged) PropertyChanged(this, new PropertyChangedEventArgs("PixelLocation"));
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", HoverTextOneLine, ElementType);
        }

        #endregion
    }
}
