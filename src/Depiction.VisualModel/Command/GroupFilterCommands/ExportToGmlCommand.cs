/*
 * Exports a group of elements to a GML file after the user confirms and picks a file. It reports
 * success only when both the confirmation and the save dialog are accepted and the export call
 * returns.
 */
using Depiction.DataExport;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.DomainModel.Entity;
using System.Windows;
using System.Collections.Generic;
using Microsoft.Win32;
using static Depiction.UI.Core.UIAccess;

namespace Depiction.VisualModel.Command.GroupFilterCommands
{
    public class ExportToGmlCommand : AbstractBaseCommand
    {
        private readonly IEnumerable<IElement> group;
        private readonly Window ownerWindow;
        
        public ExportToGmlCommand(IEnumerable<IElement> group, Window ownerWindow)
        {
            this.group = group;
            this.ownerWindow = ownerWindow;
        }

        protected override CommandResult Execute()
        {
            // The confirmation text warns that some element kinds cannot be stored. Declining
            // skips the save dialog entirely and gives a false result.
            if (DefaultConfirmer.Confirm("Export element(s) to a GML file", "Geography Markup Language (GML) is an industry standard for exchanging information between different systems.\n\nThe GML file:\n    - Might not retain some of the rich properties and behaviors of certain\n      elements.\n    - Cannot store Route, Elevation data or Image elements.\n\nDo you want to continue exporting?"))
            {
                var dlgFile = new SaveFileDialog { Filter = "GML file (*.gml)|*.gml", AddExtension = true, DefaultExt = "gml" };
                var result = dlgFile.ShowDialog(ownerWindow);
                // ShowDialog returns a nullable bool, and a null result is treated the same as
                // Cancel, falling through to the false result.
                if (result ?? false)
                {
                    ElementExporter.ExportToGml(group, dlgFile.FileName);
                    return new CommandResult(true);
                }
            }
            return new CommandResult(false);
        }
    }
}
