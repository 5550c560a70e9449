/*
 * Imports a file the user picked into the story, choosing a loader from the requested element type
 * and the file's extension. The constructor sets a coverage type for the image and elevation
 * element types, and AddContent hands those straight to the image or elevation commands. For the
 * AutoDetect prototype it also tries image and elevation extensions, then falls through to a
 * switch over .csv, .kmz, .shp, .kml and .gml. Each of those vector paths builds a data provider
 * and converter pair and passes it to RequestAndAddElements, which runs a data request over the
 * story's region extent. A .kmz is unzipped into a new temp folder, and its first .kml is fed back
 * into AddContent.
 */
#region

using System;
using System.IO;
using System.Reflection;
using System.Windows;
using Depiction.API;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Enumerations;
using Depiction.Core.Interface;
using Depiction.DataAdapter.Access;
using Depiction.DataAdapter.Access.CsvParser;
using Depiction.DataExport;
using Depiction.DataProvider;
using Depiction.DomainModel.Data;
using Depiction.DomainModel.Data.Adapters;
using Depiction.DomainModel.Data.Converters;
using Depiction.DomainModel.Data.DataProviders;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.Enumerations;
using Depiction.DomainModel.Interface;
using Depiction.DomainModel.UnifiedDepictionWebService;
using Depiction.DomainModel.WebService;
using ICSharpCode.SharpZipLib.Zip;
using Depiction.UI.Core;
using Depiction.VisualModel.Command.ImageCommand;
using Depiction.VisualModel.Data;

#endregion

namespace Depiction.VisualModel.Command.ElementCommand
{
    /// <summary>
    /// The user has specified a file to load in the AddElementPanel
    /// Could be an Image, Tile, or CSV and should behave accordingly
    /// </summary>
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    public class AddElementsFromFileCommand : AbstractBaseCommand
    {
        /// <summary>
        /// Not readonly because GetCsv can switch it to AutoDetect, and the converter built
        /// afterwards in the same instance uses the new value.
        /// </summary>
        private string elementType;
        private readonly string filePath;
        /// <summary>
        /// Stays None unless the constructor matches one of its two exact type strings; None sends
        /// AddContent down the prototype and extension path.
        /// </summary>
        private readonly CoverageType coverageType = CoverageType.None;
        
        public AddElementsFromFileCommand(string fullFileName, string elementType)
        {
            filePath = fullFileName;
            this.elementType = elementType;
            // string.Equals here is case-sensitive, so a differently cased type name leaves
            // coverageType at None.
            if (elementType.Equals("Depiction.Plugin.Image"))
            {
                coverageType = CoverageType.Image;
            }
            if (elementType.Equals("Depiction.Plugin.Elevation"))
            {
                coverageType = CoverageType.Elevation;
            }
        }

        protected override CommandResult Execute()
        {
            return AddContent(filePath);
        }

        /// <summary>
        /// Public and re-entered by GetKmz with the extracted .kml path, so the coverage type and
        /// element type from the constructor also apply to that second pass.
        /// </summary>
        public CommandResult AddContent(string filePathToLoad)
        {
            FileInfo fileInfo = new FileInfo(filePathToLoad);
            // The metric is logged before any dispatch, so failed imports are counted too; a .kmz
            // logs twice, first ".kmz" and then ".kml" on re-entry.
            WebServiceFacade.LogUsageMetric(MetricType.StoryElementAdded, fileInfo.Extension);

            // Image and elevation types skip the prototype lookup and extension checks, and unlike
            // the AutoDetect branches they send no notification on failure.
            if (coverageType == CoverageType.Image)
            {
                CommandResult result = new AddImageFromFileCommand(filePathToLoad).ExecuteCommand();
                return result;
            }
            if (coverageType == CoverageType.Elevation)
            {
                CommandResult result = new AddElevationFromFileCommand(filePathToLoad).ExecuteCommand();
                return result;
            }
            // The prototype is needed both for the AutoDetect test below and for the ShowIcon
            // check in GetCsv.
            IElementInternal prototype = CommonData.ElementLibrarian.GetPrototype(elementType);
            
            // Only AutoDetect sniffs image and elevation extensions; any other prototype given
            // such a file reaches the switch and, with an unlisted extension, gets a false result.
            if (prototype.ElementType == "Depiction.Plugin.AutoDetect")
            {
                // The extension keeps its leading dot and is lowercased, so ".TIF" and ".tif" look
                // up the same string.
                if (UIAccess.ImageFileTypes.Contains(fileInfo.Extension.ToLower()))
                {
                    CommandResult result = new AddImageFromFileCommand(filePathToLoad).ExecuteCommand();
                    if (!result.Succeeded)
                        DepictionAccess.NotificationService.SendNotificationDialog(string.Format("Cannot open file {0}", filePathToLoad));
                    return result;
                }
                
                if (AddElevationFromFileCommand.ElevationFileTypes.Contains(fileInfo.Extension.ToLower()))
                {
                    CommandResult result = new AddElevationFromFileCommand(filePathToLoad).ExecuteCommand();
                    // A Cancel return means the user backed out of the elevation import, so no
                    // error dialog is shown in that case.
                    if (!result.Succeeded && !MessageBoxResult.Cancel.Equals(result.ReturnableResult))
                        DepictionAccess.NotificationService.SendNotificationDialog(string.Format("Cannot open file {0}", filePathToLoad));
                    return result;
                }
            }

            // An extension outside these five cases ends in a false result with no message to the
            // user.
            switch (fileInfo.Extension.ToLower())
            {
                case ".csv":
                    return GetCsv(prototype, fileInfo);
                case ".kmz":
                    return GetKmz(fileInfo);
                case ".shp":
                    return GetShp(fileInfo);
                case ".kml":
                    return GetKml(fileInfo);
                case ".gml":
                    return GetGml(fileInfo);
            }
            return new CommandResult(false);
        }

        private CommandResult GetGml(FileSystemInfo fileInfo)
        {
            // The warning names the constructor's filePath, so on KMZ re-entry it shows the .kmz,
            // not the extracted .kml.
            GiveMayTakeSomeTimeWarning(filePath);
            // GML is read directly, while KML and SHP go through an adapter first, so all three
            // end up with the same GMLFileToElementConverter.
            IDataProvider dataProvider = new FileDataProvider("GML File", fileInfo.FullName, DataClass.Connection);
            IDataConverter dataConverter = new GMLFileToElementConverter(elementType);
            return RequestAndAddElements(dataProvider, dataConverter, fileInfo.FullName);
        }

        private CommandResult GetKml(FileSystemInfo fileInfo)
        {
            GiveMayTakeSomeTimeWarning(filePath);
            // The KML provider is wrapped in the adapter so its output reaches the GML converter
            // used for every vector format here.
            IDataProvider dataProvider = new LineStringHostSideViewToGMLFileDataAdapter(new KmlFileDataProvider(), fileInfo.FullName);
            IDataConverter dataConverter = new GMLFileToElementConverter(elementType);
            return RequestAndAddElements(dataProvider, dataConverter, fileInfo.FullName);
        }

        private CommandResult GetShp(FileSystemInfo fileInfo)
        {
            GiveMayTakeSomeTimeWarning(filePath);
            IDataProvider dataProvider = new LineStringHostSideViewToGMLFileDataAdapter(new ShapeFileDataProvider(), fileInfo.FullName);
            IDataConverter dataConverter = new GMLFileToElementConverter(elementType);
            return RequestAndAddElements(dataProvider, dataConverter, fileInfo.FullName);
        }

        private CommandResult GetKmz(FileSystemInfo fileInfo)
        {
            //Get a temp folder
            string tempDir = Path.Combine(DepictionAccess.ApplicationPathService.TempFolderPath, Guid.NewGuid().ToString());
            // A fresh Guid folder keeps each extraction apart, so repeated imports of the same
            // .kmz don't overwrite one another.
            Directory.CreateDirectory(tempDir);

            //Create a substitute unpacker for the zip files
            FastZip unpack = new FastZip
            {
                CreateEmptyDirectories = true,
                RestoreDateTimeOnExtract = true,
                RestoreAttributesOnExtract = true
            };
            unpack.ExtractZip(fileInfo.FullName, tempDir, "");
            
            //Unpack the .kmz file that the user added
            //Find the first .kml file recursively and pretend the user added it
            string doc = RecursivelyFindFirstFileWithExtension(tempDir, ".kml");
            // Re-entering AddContent keeps this instance's elementType, so the extracted .kml is
            // imported as the type the user chose for the .kmz.
            if (doc != null)
            {
                //Pretend the user added it.
                return AddContent(doc);
            }

            // No .kml files?  I guess this was an invalid .kmz file.
            GiveMayTakeSomeTimeWarning(filePath);
            // Reached only when no .kml exists anywhere in the extracted tree.
            DepictionAccess.NotificationService.SendNotification(string.Format("Invalid .kml file: {0}", fileInfo.Name));
            return new CommandResult(false);
        }

        private CommandResult GetCsv(IElementInternal prototype, FileSystemInfo fileInfo)
        {
            string nonGeocodableExplanation;
            // Geocodability is checked before the time warning, so a rejected file shows only the
            // explanation dialog.
            if (!CsvParserStrategy.FileIsGeocodeable(fileInfo.FullName, out nonGeocodableExplanation))
            {
                DepictionMessageBox.Show(System.Windows.Application.Current.MainWindow, nonGeocodableExplanation, "Unable to Geocode", System.Windows.MessageBoxButton.OK);
                return new CommandResult(false);
            }
            GiveMayTakeSomeTimeWarning(filePath);

            //This is the section of the code that warns a user that a forceicon element is being used
            //and that it is "being adjusted" for the file that's being added.
            if (prototype.GetProperty("ShowIcon") != null && prototype.GetProperty("ShowIcon").Value != null && !(bool)prototype.GetProperty("ShowIcon").Value)
            {
                // Only a ShowIcon value of false causes the switch; a missing property or a null
                // value keeps the chosen element type.
                String warningMessage = String.Format("Point data from a csv file cannot use selected element definition \"{0}\". Switching to AutoDetect.", elementType);
                DepictionAccess.NotificationService.SendNotification(warningMessage, 15);
                // Changes the field, so this command's later conversions and any re-run of it use
                // AutoDetect too.
                elementType = "Depiction.Plugin.AutoDetect";
            }

            // CSV uses the Streaming data class, while GML uses Connection.
            IDataProvider dataProvider = new FileDataProvider("Csv File", fileInfo.FullName, DataClass.Streaming);
            IDataConverter dataConverter = new CsvFileToElementConverter(elementType);
            return RequestAndAddElements(dataProvider, dataConverter, fileInfo.FullName);
        }

        /// <summary>
        /// Returns success once the fulfiller's call returns, whatever it finds; the case of no
        /// matching data is left to the fulfiller, which gets the message built below.
        /// </summary>
        private static CommandResult RequestAndAddElements(IDataProvider dataProvider, IDataConverter dataConverter, string filePath)
        {
            // Both auto-add flags are on, so converted elements go into the backdrop and the story
            // without a further step.
            RequestData reqData = new RequestData {SourceName = filePath, SourceType = SourceType.LocalApplicationData, AutoAddToBackdrop = true, RegionExtent = CommonData.Story.RegionExtent, AutoAddToStory = true};
            // The placeholders are out of order on purpose: {1} is the story name and {0} the
            // path, giving "This file contains no data in the <story name> area: <path>".
            string noDataString = string.Format("This file contains no data in the {1} area: {0}", filePath, UIAccess.Product.StoryName);

            IDataRequest dataRequest = DataRequestFactory.CreateDataRequest(dataProvider, dataConverter, reqData);
            FeatureRequestFulfiller featureRequestFulfiller = new FeatureRequestFulfiller(dataRequest, noDataString);
            
            featureRequestFulfiller.RequestAndAddElements();
            return new CommandResult(true);
        }

        /// <summary>
        /// FileInfo turns a relative path into a full one before it goes into the message.
        /// </summary>
        public static void GiveMayTakeSomeTimeWarning(string file)
        {
            DepictionAccess.NotificationService.SendNotification(string.Format("Importing from {0}\n\nThis may take several minutes.\nYou may continue to use {1} during import.", new System.IO.FileInfo(file).FullName, UIAccess.Product.ProductName), 10);
        }

        /// <summary>
        /// Depth-first: files at one level are checked before any subfolder, so a top-level .kml
        /// wins over nested ones; the lowercased extension is compared to the argument, so callers
        /// must pass it in lowercase, and null means nothing matched.
        /// </summary>
        private string RecursivelyFindFirstFileWithExtension(string folder, string fileExtension)
        {
            string[] files = Directory.GetFiles(folder);
            foreach (string file in files)
            {
                if (Path.GetExtension(file).ToLower() == fileExtension)
                    return file;
            }
            string[] subFolders = Directory.GetDirectories(folder);
            foreach (string subFolder in subFolders)
            {
                string file = RecursivelyFindFirstFileWithExtension(subFolder, fileExtension);
                if (file != null)
                    return file;
            }
            return null;
        }
    }
}
