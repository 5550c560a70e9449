/*
 * Loads terrain elevation from a file chosen by its extension. For a recognised extension it warns
 * that loading may take time and asks whether the values are in meters. A yes gives "m" and a no
 * gives "ft"; the file and unit then go to GetTerrainDataFromFileCommand, whose result is
 * returned. Any other extension fails with a message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Depiction.VisualModel.Command.Data;
using Depiction.VisualModel.Command.ElementCommand;
using Depiction.API.ExtensionMethods;
using Depiction.API;
using Depiction.API.Entity;
using Depiction.API.Enums;
using Depiction.DomainModel.Entity;
using Depiction.UI.Core;
using Depiction.UI.Core.Entity;
using Microsoft.Win32;
using Depiction.API.ValueObject;

namespace Depiction.VisualModel.Command.ImageCommand
{
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    
    public class AddElevationFromFileCommand : AbstractBaseCommand
    {
        private readonly string filePath;
        
        public AddElevationFromFileCommand(string fullFileName)
        {
            filePath = fullFileName;
        }

        /// <summary>
        /// Lowercase, dot-prefixed extensions matching the cases of the switch below.
        /// </summary>
        static public readonly List<string> ElevationFileTypes = new List<string> {".adf", ".tiff", ".tif", ".gtiff", ".hgt", ".dem", ".bt"};

        protected override CommandResult Execute()
        {
            return AddContent();
        }

        protected CommandResult AddContent()
        {
            var fileInfo = new FileInfo(filePath);

            // Lowercasing lets ".TIF" match the ".tif" case.
            switch (fileInfo.Extension.ToLower())
            {
                case ".adf":    //10m Arc/Info ADF
                case ".tiff":   //30m GeoTIFF
                case ".tif":    //30m GeoTIFF
                case ".gtiff":  //30m GeoTIFF
                case ".hgt":    //30m or 90 USFederal depiction model
                case ".dem":    //30m DEM USGS depiction model
                case ".bt":     //30m BT file Terragen terrain editing software
                    AddElementsFromFileCommand.GiveMayTakeSomeTimeWarning(filePath);
                    var elevationUnit = UIAccess.DefaultConfirmer.Confirm("Elevation data units", "Depiction only supports units of METER or FEET for elevation data. Does this file contain elevation in METERS?")
                                      ? "m"
                                      : "ft";
                    return new GetTerrainDataFromFileCommand(fileInfo.FullName, elevationUnit).ExecuteCommand();
            }
            // The message shows the extension in its original case.
            return new CommandResult(false, string.Format("Unknown file extension when loading coverage, {0}.", Path.GetExtension(filePath)));
        }
    }
}
