/*
 * Loads elevation data from a local file as a backdrop. It pairs a file data provider of the
 * Elevation class with a converter that turns coverage data into terrain data in the given unit,
 * and starts the request asynchronously.
 */
using System.Reflection;
using Depiction.API.Enums;
using Depiction.DomainModel.Data;
using Depiction.DomainModel.Data.Converters;
using Depiction.DomainModel.Data.DataProviders;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.Enumerations;
using Depiction.DomainModel.Interface;
using Depiction.API.ValueObject;
// ReSharper disable RedundantNameQualifier

namespace Depiction.VisualModel.Command.Data
{
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    public class GetTerrainDataFromFileCommand : AbstractBaseCommand
    {
        private readonly string fileName;
        /// <summary>
        /// Elevation unit handed to CoverageDataToTerrainDataConverter to interpret the file's
        /// values.
        /// </summary>
        private string unit;

        public GetTerrainDataFromFileCommand(string FileName, string elevationUnit)
        {
            fileName = FileName;
            unit = elevationUnit;
        }

        protected override CommandResult Execute()
        {
            // The request data marks the result as a Backdrop source named after the file, and
            // asks for it to be added to both the backdrop and the story automatically.
            IDataRequest request = DataRequestFactory.CreateDataRequest(new FileDataProvider("Elevation", fileName, DataClass.Elevation), new CoverageDataToTerrainDataConverter("File", unit),
                                                                        new RequestData
                                                                            {
                                                                                SourceName = fileName,
                                                                                SourceType = SourceType.Backdrop,
                                                                                AutoAddToBackdrop = true,
                                                                                AutoAddToStory = true
                                                                            });
            // RequestAsync only starts the load, so the true result means the request was issued,
            // not that the terrain has arrived.
            request.RequestAsync();
            return new CommandResult(true);
        }
    }
}
