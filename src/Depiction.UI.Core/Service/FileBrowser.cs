/*
 * Asks the user for a file to open or save with the system's file dialogs. Properties carries the
 * dialog settings a caller wants for its next call ("DefaultExt", "AddExtension").
 */
using System.Collections.Generic;
using System.Linq;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Microsoft.Win32;

namespace Depiction.UI.Core.Service
{
    public class FileBrowser : IFileBrowser
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        /// <summary>
        /// Nothing clears this dictionary, so a value set before one dialog applies to every later
        /// dialog from this instance.
        /// </summary>
        public Dictionary<string, object> Properties
        {
            get { return properties; }
        }

        public string ChooseFile(string defaultDirectory, FileFilter[] fileFilters)
        {
            return Show(new OpenFileDialog { CheckFileExists = true }, defaultDirectory, fileFilters);
        }

        public string GetSaveFileName(string defaultDirectory, FileFilter[] fileFilters)
        {
            return Show(new SaveFileDialog { OverwritePrompt = true }, defaultDirectory, fileFilters);
        }

        private string Show(FileDialog dialog, string defaultDirectory, FileFilter[] fileFilters)
        {
            if (!string.IsNullOrEmpty(defaultDirectory)) dialog.InitialDirectory = defaultDirectory;
            if (fileFilters != null && fileFilters.Length > 0)
            {
                // Builds the dialog's filter string from description|wildcard pairs. For example,
                // ("Maps", "*.dpn") and ("All", "*.*") give "Maps|*.dpn|All|*.*".
                dialog.Filter = string.Join("|", fileFilters.Select(f => f.Description + "|" + f.Wildcard));
                var selected = System.Array.FindIndex(fileFilters, f => f.Selected);
                // FilterIndex is one-based. The first filter marked Selected at array index 1
                // gives 2. With none marked, FindIndex returns -1 and the first filter is used.
                dialog.FilterIndex = selected < 0 ? 1 : selected + 1;
            }
            object value;
            // The casts throw InvalidCastException if a value of another type was stored under
            // these keys.
            if (properties.TryGetValue("DefaultExt", out value)) dialog.DefaultExt = (string)value;
            if (properties.TryGetValue("AddExtension", out value)) dialog.AddExtension = (bool)value;
            // ShowDialog returns a nullable bool, so cancelling or closing gives the caller null,
            // not an empty string.
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }
    }
}
