/*
 * A story (a depiction): its region, its elements (placed and not yet placed), annotations, the
 * element types and interaction rules it uses, and the bitmaps and vector icons it draws with. It
 * is also what add-ins see as the IDepiction. Its own part of the story file holds the region,
 * the region codes and the annotations (text, place, colours, collapsed); the elements, rules, types and images have parts of their own.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using Depiction.Core.Service;
using Depiction.DomainModel.Repository;
using Depiction.DomainModel.Service;

namespace Depiction.DomainModel.Entity
{
    /// <summary>
    /// Keeps one story's state behind setters that raise PropertyChanged, so listeners can follow
    /// changes to the name, repositories, region, bitmaps and the NeedSaving flag. Imported
    /// elements go to ElementRepository when geocoded and to UnregisteredElementRepository when
    /// not, and both add paths set NeedSaving. The merge path first folds each element whose key is
    /// already held into that element, then passes only the rest to the plain add. ClearStory
    /// resets the state in place for the next story. ReadXml expects exactly the element sequence
    /// WriteXml produces: an optional region, then region codes, then an annotations list.
    /// </summary>
    public class Story : IStory, IDepiction, IXmlSerializable
    {
        /// <summary>
        /// Readonly and cleared or filled in place, never replaced, so anyone holding this
        /// collection keeps seeing the current annotations.
        /// </summary>
        private readonly ThreadSafeObservableCollection<AnnotationElement> annotations = new ThreadSafeObservableCollection<AnnotationElement>();
        /// <summary>
        /// Unlike the vector dictionary this one can be swapped through BitmapResources; ClearStory
        /// empties whichever dictionary is current at the time.
        /// </summary>
        private ResourceDictionary bitmapResources = new RasterImageResourceDictionary();
        private readonly ResourceDictionary vectorResources = new ResourceDictionary();
        private IElementRepository elementRepository;
        private IElementRepository unregisteredElementRepository;
        private BoundingBox regionExtent;
        private string currentStoryName;
        private bool needSaving;

        public Story()
        {
            // The repositories exist before the icons load, and the icon folder is read from disk
            // here, so a missing folder makes the constructor throw.
            ElementRepository = new ElementRepository();
            UnregisteredElementRepository = new UnregisteredElementRepository();
            LoadVectorResources();
        }

        public string[] RegionCodes { get; private set; }

        public void AddRegionCodes(string[] regionCodes)
        {
            // The array is kept as given, not copied, so later changes by the caller show through.
            RegionCodes = regionCodes;
        }

        public string CurrentStoryName
        {
            get { return currentStoryName; }
            set { currentStoryName = value; NotifyPropertyChanged("CurrentStoryName"); }
        }

        public IElementRepository ElementRepository
        {
            get { return elementRepository; }
            set { elementRepository = value; NotifyPropertyChanged("ElementRepository"); }
        }

        public IElementRepository UnregisteredElementRepository
        {
            get { return unregisteredElementRepository; }
            set { unregisteredElementRepository = value; NotifyPropertyChanged("UnregisteredElementRepository"); }
        }

        public ThreadSafeObservableCollection<AnnotationElement> Annotations { get { return annotations; } }

        public BoundingBox RegionExtent
        {
            get { return regionExtent; }
            set
            {
                regionExtent = value;
                NotifyPropertyChanged("RegionExtent");
                // HasRegion is derived from regionExtent, so it needs its own notification;
                // setting null turns it to false.
                NotifyPropertyChanged("HasRegion");
            }
        }

        public bool HasRegion { get { return regionExtent != null; } }

        public ResourceDictionary BitmapResources
        {
            get { return bitmapResources; }
            set { bitmapResources = value; NotifyPropertyChanged("BitmapResources"); }
        }

        public ResourceDictionary VectorResources { get { return vectorResources; } }

        public bool NeedSaving
        {
            get { return needSaving; }
            set { needSaving = value; NotifyPropertyChanged("NeedSaving"); }
        }

        /// <summary>
        /// Loads the vector icons: every resource dictionary (.xaml) in the user's icon folder.
        /// </summary>
        public void LoadVectorResources()
        {
            var iconFolder = CommonData.depictionAccessInternalHandle.ApplicationPathService.ImagesDirectoryPath;
            // Each file's root must be a ResourceDictionary or the cast throws; where keys repeat,
            // dictionaries merged later take precedence.
            foreach (var file in Directory.GetFiles(iconFolder, "*.xaml"))
                using (var stream = File.OpenRead(file))
                    vectorResources.MergedDictionaries.Add((ResourceDictionary)XamlReader.Load(stream));
        }

        /// <summary>
        /// Empties the story for a new one: elements, annotations, tags, bitmaps, region and name.
        /// Element types and vector icons stay.
        /// </summary>
        public void ClearStory()
        {
            ElementRepository.Clear();
            UnregisteredElementRepository.Clear();
            annotations.Clear();
            bitmapResources.Clear();
            // The rule repository is only set from outside, so it may still be null here.
            if (InteractionRuleRepository != null) InteractionRuleRepository.Clear();
            RegionCodes = null;
            RegionExtent = null;
            CurrentStoryName = null;
            // Reset last, so the emptied story counts as unchanged even though the setters above
            // ran.
            NeedSaving = false;
        }

        public Tags Tags { get { return ElementRepository.Tags; } }

        public IInteractionRuleRepository InteractionRuleRepository { get; set; }

        public IPrototypeRepository PrototypeRepository { get; set; }

        public void AddElementsToRepositories(ImportedElements importedElements, string sourceName, SourceType sourceType, bool autoAdd)
        {
            ElementRepository.AddElementList(importedElements.GeocodedElements, sourceName, sourceType, autoAdd);
            UnregisteredElementRepository.AddElementList(importedElements.UngeocodedElements, sourceName, sourceType, autoAdd);
            // Set even when both lists are empty.
            NeedSaving = true;
        }

        /// <summary>
        /// As AddElementsToRepositories, but an element the story already holds (same key) takes
        /// over the new element's property values and zone of influence instead of being added
        /// twice.
        /// </summary>
        public void AddAndMergeElementsToRepositories(ImportedElements importedElements, string sourceName, SourceType sourceType, bool autoAdd)
        {
            var merged = new ImportedElements();
            // Where is lazy, so merging happens as AddRange enumerates, once per element. Geocoded
            // elements are matched only against ElementRepository and ungeocoded ones only against
            // the unregistered repository, so a key held in the other repository is added as new.
            merged.GeocodedElements.AddRange(importedElements.GeocodedElements.Where(e => !MergeIntoExisting(ElementRepository, e)));
            merged.UngeocodedElements.AddRange(importedElements.UngeocodedElements.Where(e => !MergeIntoExisting(UnregisteredElementRepository, e)));
            AddElementsToRepositories(merged, sourceName, sourceType, autoAdd);
        }

        private static bool MergeIntoExisting(IElementRepository repository, IElement newElement)
        {
            // Linear scan by key; the first element found takes the merge.
            var existing = repository.AllElements.FirstOrDefault(e => e.ElementKey == newElement.ElementKey);
            if (existing == null) return false;
            foreach (var property in newElement.Properties)
            {
                // Missing properties are added as clones, so the new element's property objects
                // are not shared; present ones take the new value and set weight.
                var existingProperty = existing.GetProperty(property.Name);
                if (existingProperty == null)
                    existing.AddProperty(property.Clone());
                else
                    existingProperty.Set(property.Value, false, property.SetWeight);
            }
            // Only a non-empty new zone replaces the shape, so an import without geometry keeps
            // the existing zone.
            if (newElement.ZoneOfInfluence != null && !newElement.ZoneOfInfluence.IsEmpty)
                existing.ZoneOfInfluence.SetGeometry(newElement.ZoneOfInfluence.Geometry);
            // Called once, after all properties and the zone are updated.
            existing.UpdateInteractions();
            return true;
        }

        public IElement GetFirstElementByTag(string tag)
        {
            return Tags.GetFirstElementByTag(tag);
        }

        public IElement[] GetElementsByType(string elementType)
        {
            // Exact, case-sensitive type match over placed elements only; gives an empty array
            // when none match.
            return ElementRepository.AllElements.Where(e => e.ElementType == elementType).Cast<IElement>().ToArray();
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // Consumes the story's wrapper element; regionExtent is optional because WriteXml
            // leaves it out when null.
            reader.ReadStartElement();
            reader.MoveToContent();
            if (reader.LocalName == "regionExtent")
                RegionExtent = SerializationService.Deserialize<BoundingBox>("regionExtent", reader);
            // Always present because WriteXml writes an empty array for null, so a story saved
            // with no codes loads with an empty array rather than null.
            RegionCodes = SerializationService.Deserialize<string[]>("regionCodes", reader);
            reader.MoveToContent();
            // An empty annotations element has no end tag, so this must be checked before
            // ReadStartElement moves past it; the loop and the closing ReadEndElement are then
            // skipped.
            bool noAnnotations = reader.IsEmptyElement;
            reader.ReadStartElement("annotations");
            reader.MoveToContent();
            while (!noAnnotations && reader.NodeType == XmlNodeType.Element)
            {
                var annotation = new AnnotationElement(XmlConvert.ToDouble(reader.GetAttribute("onePixel")))
                                     {
                                         PixelLocation = new Point(XmlConvert.ToDouble(reader.GetAttribute("x")), XmlConvert.ToDouble(reader.GetAttribute("y")))
                                     };
                // Without a background attribute the annotation keeps its default colours and
                // visibility; with it, foreground and collapsed are read as well.
                if (reader.GetAttribute("background") != null)
                {
                    annotation.BackgroundColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(reader.GetAttribute("background")));
                    annotation.ForegroundColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(reader.GetAttribute("foreground")));
                    annotation.Collapsed = (Visibility)Enum.Parse(typeof(Visibility), reader.GetAttribute("collapsed"));
                }
                // Reads the text and moves past the annotation's end tag, so the loop advances to
                // the next sibling or the closing tag.
                annotation.AnnotationText = reader.ReadElementContentAsString();
                annotations.Add(annotation);
                reader.MoveToContent();
            }
            if (!noAnnotations) reader.ReadEndElement();
            // Closes the wrapper element opened at the start.
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            if (regionExtent != null)
                SerializationService.Serialize("regionExtent", regionExtent, writer);
            SerializationService.Serialize("regionCodes", RegionCodes ?? new string[0], writer);
            writer.WriteStartElement("annotations");
            foreach (var annotation in annotations)
            {
                writer.WriteStartElement("annotation");
                writer.WriteAttributeString("x", XmlConvert.ToString(annotation.PixelLocation.X));
                writer.WriteAttributeString("y", XmlConvert.ToString(annotation.PixelLocation.Y));
                writer.WriteAttributeString("onePixel", XmlConvert.ToString(annotation.CurrentOnePixelInWorldCanvasCoordinates));
                // Color.ToString gives a hex form that ColorConverter parses back in ReadXml, and
                // the Visibility name below is what Enum.Parse expects.
                writer.WriteAttributeString("background", annotation.BackgroundColor.Color.ToString());
                writer.WriteAttributeString("foreground", annotation.ForegroundColor.Color.ToString());
                writer.WriteAttributeString("collapsed", annotation.Collapsed.ToString());
                writer.WriteString(annotation.AnnotationText);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
