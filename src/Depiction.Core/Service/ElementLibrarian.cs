using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Depiction.API;
using Depiction.API.Entity;
using Depiction.API.Enums;
using Depiction.API.ExtensionMethods;
using Depiction.API.Interface;
using Depiction.API.Service;
using Depiction.API.ValueObject;
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using Depiction.Core.Utility;
using NetTopologySuite.Geometries;

namespace Depiction.Core.Service
{
    public class ElementLibrarian : ILibrarian
    {
        #region ILibrarian Members

        /// <summary>
        /// Element types that can be placed with the mouse cursor in the map view
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IElementInternal> ElementsPlaceableByMouse()
        {
            return CommonData.Story.PrototypeRepository.AvailableElementPrototypes.Where(
                t => !t.HasProperty("PlaceableWithMouse") || (bool) t.GetProperty("PlaceableWithMouse").Value);
        }

        public IElementInternal GetPrototype(string typeName)
        {
            typeName = typeName.Trim();

            //First try and match the type.
            IElementInternal ret = CommonData.Story.PrototypeRepository.AvailableElementPrototypes.FirstOrDefault(
                t => t.ElementType.Equals(typeName, StringComparison.CurrentCultureIgnoreCase));

            if (ret != null)
            {
                return ret.Clone();
            }

            //Then try to match the display name
            ret = CommonData.Story.PrototypeRepository.AvailableElementPrototypes.FirstOrDefault(
                t => t.TypeDisplayName.Equals(typeName, StringComparison.CurrentCultureIgnoreCase));

            if (ret != null)
            {
                return ret.Clone();
            }

            return null;
        }

        public IElement CreateElement(string typeName)
        {
            return GetPrototype(typeName);
        }

        public IElement CreateImageElement(ImageElementInfo imageElementInfo)
        {
            IElement element = CreateElement("Depiction.Plugin.Image");

            if (element == null)
                return null;

            //map bitmap to a bitmapimage
            Guid imageName = Guid.NewGuid();

            //create the file in the temp folder
            string tempMapFilename = string.Format("{0}.{1}", imageName, imageElementInfo.ImageFormat);
            string imageFullPath = Path.Combine(DepictionAccess.ApplicationPathService.TempFolderPath, tempMapFilename);

            imageElementInfo.Map.Save(imageFullPath, imageElementInfo.ImageFormat);
            ImageObjectMetadata imageObjectMetadata = new ImageObjectMetadata(imageFullPath, imageElementInfo.TopLeft, imageElementInfo.BottomRight, imageElementInfo.RetrievedFrom);
            
            element.SetImage(imageObjectMetadata);
            element.GetProperty("displayname").Set(imageElementInfo.Title, SetWeight.Unmodifiable);
            element.ElementType = imageElementInfo.Title;
            
            return element;
        }

        /// <summary>
        /// Copies an element to the myElements library.
        /// </summary>
        /// <param name="elementToBeCopied">Element to be copied.</param>
        /// <param name="displayNameForNewType">The display name for the type that will be generated from the element.</param>
        /// <param name="author"></param>
        /// <param name="description"></param>
        /// <returns>CommandResult that returns if it is successful or not and reports any error messages.</returns>
        public static CommandResult CopyElementToLibrary(IElementInternal elementToBeCopied, string displayNameForNewType, string author, string description)
        {
            IElementInternal copiedElement = elementToBeCopied.Clone();

            string oldType = copiedElement.ElementType;

            copiedElement.TypeDisplayName = displayNameForNewType;
            copiedElement.ElementType = displayNameForNewType.Replace(" ", string.Empty);
            copiedElement.SetRequiredProperty("Author", author, true);
            copiedElement.SetRequiredProperty("Description", description, true);
            copiedElement.SetRequiredProperty("DisplayName", displayNameForNewType, true);

            //Deal with icons
            string icon = copiedElement.Query<string>(".IconPath");
            IconPath iconPath = IconPath.Parse(icon);

            //Make a copy of the icon to ensure more personal icons work
            if (iconPath.IsValid && iconPath.Source == IconPathSource.Story)
            {
                BitmapSource bitmap = (BitmapSource)CommonData.Story.BitmapResources[iconPath.Path];

                string imageFileName = Path.GetFileName(iconPath.Path);
                string imagePath = Path.Combine(DepictionAccess.ApplicationPathService.ImagesDirectoryPath, imageFileName);

                BitmapSaveToFileHelper.SaveBitmap(bitmap, imagePath);

                iconPath.Path = imageFileName;
                iconPath.Source = IconPathSource.Story;
                IProperty iconProp = copiedElement.GetProperty("IconPath");
                iconProp.Set(iconPath.ToString(), SetWeight.Unmodifiable);
            }

            CommonData.Story.ElementRepository.FireCollectionChangedEvent(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
                                System.Collections.Specialized.NotifyCollectionChangedAction.Reset));

            //Save any interaction rule that was attached to the original element onto the copied element
            CommonData.Story.InteractionRuleRepository.CopyInteractionRules(oldType, copiedElement.ElementType);

            return CommonData.Story.PrototypeRepository.SaveElementToLibrary(copiedElement);
        }

        /// <summary>
        /// Generates a road network element that contains a road graph
        /// </summary>
        /// <param name="roadSegments"></param>
        /// <param name="displayName">The display name of the graph</param>
        /// <returns></returns>
        public IElement GenerateRoadNetworkElement(LatitudeLongitude[][] roadSegments, string displayName)
        {
            IElement el = CreateElement("Depiction.Plugin.RoadNetwork");

            if (el == null)
                return null;

            el.GetProperty("displayname").Set(displayName, SetWeight.Unmodifiable);
            List<LineString> lineStrings = new List<LineString>();

            if (roadSegments != null)
            {
                foreach (LatitudeLongitude[] roadSegment in roadSegments)
                {
                    if (roadSegment != null && roadSegment.Length == 2)
                    {
                        var start = new Coordinate(roadSegment[0].Longitude, roadSegment[0].Latitude);
                        var end = new Coordinate(roadSegment[1].Longitude, roadSegment[1].Latitude);
                        lineStrings.Add(new LineString(new Coordinate[] { start, end }));
                    }
                }
            }

            IWeightedGraph graph = CommonData.RoadGraphFactory.BuildRoadGraph(lineStrings);
            el.AddProperty(new Property("RoadGraph", string.Empty, graph, null, null, false)
            {
                Visible = false
            });

            //Add the zone of influence for selections
            generateZoneOfInfluence(el, lineStrings.ToArray());
            return el;
        }

        /// <summary>
        /// Adds an existing image to the Depiction story. 
        /// </summary>
        /// <param name="iconPath">IconPath representing the image to be added.  A valid source is one of the following: DepictionStory or ElementLibrary</param>
        /// <returns>True on success and false on failure.</returns>
        public bool AddBitmapResourceToStory(Uri iconPath)
        {
            if (!Application.Current.CheckAccess())
            {
                return (bool)Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Func<Uri, bool>(AddBitmapResourceToStory), iconPath);
            }
            return RasterImageElementProcessor.AddBitmapResourceToStory(iconPath);
        }

        /// <summary>
        /// Adds an image to the story and sets the iconpath with the name given from imageKey
        /// by calling the element's SetElementIconPath method.
        /// </summary>
        /// <param name="bitmap">Bitmap to add to the story.</param>
        /// <param name="imageKey">Name to add the bitmap to the story with.</param>
        /// <param name="element">Element to modify</param>
        /// <returns>True on success. False on failure.</returns>
        public bool AddBitmapToElement(IElement element, BitmapSource bitmap, string imageKey)
        {
            if (!System.Windows.Application.Current.CheckAccess())
            {
                return (bool) System.Windows.Application.Current.Dispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Normal, new Func<IElement, BitmapSource, string, bool>(AddBitmapToElement), element, bitmap, imageKey);
            }

            try
            {
                if (!CommonData.Story.BitmapResources.Contains(imageKey))
                {
                    CommonData.Story.BitmapResources.Add(imageKey, bitmap);
                }
                var iconPath = new IconPath()
                                   {

                                       Source = IconPathSource.Story,
                                       Path = imageKey,
                                       IsValid = true
                                   };
                element.SetElementIconPath(iconPath);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }

            return true;
        }
        #endregion
        
        private static void generateZoneOfInfluence(IElement roadNetwork, LineString[] lineStrings)
        {
            GeometryFactory gf = new GeometryFactory();

            if (roadNetwork is IElementInternal)
                ((IElementInternal) roadNetwork).SetZoneOfInfluence(new ZoneOfInfluence(gf.CreateMultiLineString(lineStrings)), false);
        }
    }
}
