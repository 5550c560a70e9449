using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Depiction.API;
using Depiction.API.Entity;
using Depiction.API.ExtensionMethods;
using Depiction.Core;
using Depiction.DomainModel.Entity;
using Depiction.UI.Core;
using Depiction.UI.Core.Entity;
using Depiction.API.ValueObject;

namespace Depiction.VisualModel.Command.ImageCommand
{
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    
    public class AddImageFromFileCommand : AbstractBaseCommand
    {
        private readonly string filePath;
        
        public AddImageFromFileCommand(string fullFileName)
        {
            filePath = fullFileName;
        }

        protected override CommandResult Execute()
        {
            return AddContent(filePath);
        }

        protected static CommandResult AddContent(string filePath)
        {
            var fileInfo = new FileInfo(filePath);

            var newPath = Path.Combine(DepictionAccess.ApplicationPathService.TempFolderPath, fileInfo.Name );
            var addImageMetadata = new ImageObjectMetadata {ImageFilename = filePath};

            if (UIAccess.ImageFileTypes.Contains(fileInfo.Extension.ToLower()))
            {
                var extension = fileInfo.Extension;
                var extensionIndex = filePath.LastIndexOf(extension);
                var beforeExtensionPath = filePath.Substring(0, extensionIndex);
                var worldFilePath = beforeExtensionPath + extension + "w"; //USA GIS spec has the original file extension followed by the letter "w", not the mod we seen more frequently

                if (!File.Exists(worldFilePath)) //if the worldfile doesn't exist in the usa spec, try to try to convert the file to world file with the other extension
                {
                    worldFilePath = beforeExtensionPath + GetWorldFileExtension(extension.ToLower());
                }

                if (File.Exists(worldFilePath))
                {
                    var parameters = File.ReadAllLines(worldFilePath);
                    if (parameters != null && parameters.Length >= 6)
                    {
                        var georeferencedMetadata = GeoreferenceImage(filePath, parameters);
                        if (georeferencedMetadata != null)
                            addImageMetadata = georeferencedMetadata;
                    }
                }

                var result = AddImageToStory(fileInfo, addImageMetadata, newPath);
                if (result.Succeeded && !addImageMetadata.IsGeoReferenced)
                    DepictionAccess.NotificationService.SendNotification("To geo-align this image, please go to the Manage Content control's \"elements to geo-align\" tab.");

                return result;
            }
            return new CommandResult(false, string.Format("Unknown file extension when loading coverage, {0}.", fileInfo.Extension));
        }

        private static ImageObjectMetadata GeoreferenceImage(string filePath, string[] parameters)
        {
            LatitudeLongitude centerPoint = CommonData.Story.RegionExtent.Center;
            LatitudeLongitude newLatLon;

            int utmZone = centerPoint.ConvertToUTM().UTMZoneNumber;
            // the band letter tells the north from the south (Sydney's 56H, not 56N)
            string utmZoneLetter = centerPoint.ConvertToUTM().UTMZoneLetter;

            System.Drawing.Image image;
            try
            {
                image = System.Drawing.Image.FromFile(filePath);
            }
            catch (Exception)
            {
                return null;
            }
            
            int imageWidth = image.Width;
            int imageHeight = image.Height;

            UTMLocation UTMCoordinate = new UTMLocation
                                            {
                                                Easting = double.Parse(parameters[4], CultureInfo.InvariantCulture),
                                                Northing = double.Parse(parameters[5], CultureInfo.InvariantCulture),
                                                UTMZoneLetter = utmZoneLetter,
                                                UTMZoneNumber = utmZone
                                            };
            newLatLon = UTMCoordinate.UTMToLatLong();

            UTMCoordinate = new UTMLocation
                                {
                                    Easting = double.Parse(parameters[4], CultureInfo.InvariantCulture) + (double.Parse(parameters[0], CultureInfo.InvariantCulture)) * imageWidth,
                                    Northing = double.Parse(parameters[5], CultureInfo.InvariantCulture) + (double.Parse(parameters[3], CultureInfo.InvariantCulture)) * imageHeight,
                                    UTMZoneLetter = utmZoneLetter,
                                    UTMZoneNumber = utmZone
                                };
            LatitudeLongitude otherNewLatLon = UTMCoordinate.UTMToLatLong();

            return new ImageObjectMetadata()
                       {
                           ImageFilename = filePath,
                           TopLeft = newLatLon,
                           BottomRight = otherNewLatLon,
                           IsGeoReferenced = true
                       };
        }

        private static string GetWorldFileExtension(string extension) // this is our guessing mechanism
        {
            // Takes a file extension with a valid length between 3 and 5, i.e. a "normal" file extension
            // and generates the "world file" of the US GIS world file extension standard, where you take the first letter and the last letter and follow w with an "w"
            // So .png --> ".pgw"; ".tif" --> ".tfw"; ".tiff" --> ".tffw"

            string firstLetter = extension.Substring(1, 1);
            string lastLetter = extension.Substring(extension.Length - 1, 1);
            string worldFileExtension = "." + firstLetter + lastLetter + "w";

            return worldFileExtension;
        }

        private static CommandResult AddImageToStory(FileSystemInfo fileInfo, ImageObjectMetadata imageMetadataToAdd, string newPath)
        {
            imageMetadataToAdd.RetrievedFrom = fileInfo.FullName;
            File.Copy(fileInfo.FullName, newPath, true); // for overwrite mode
            
            // geo-referenced and not geo-referenced*.png images are added to the story with different keys
            AddImageToStoryCommand commandToUse;
            if (imageMetadataToAdd.IsGeoReferenced)
                commandToUse = new AddImageToStoryCommand(CommonData.Story.ElementRepository, imageMetadataToAdd);
            else
                commandToUse = new AddImageToStoryCommand(CommonData.Story.UnregisteredElementRepository, imageMetadataToAdd);

            return commandToUse.ExecuteCommand();
        }
    }
}
