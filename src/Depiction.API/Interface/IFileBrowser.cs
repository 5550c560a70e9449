using System.Collections.Generic;
using Depiction.API.ValueObject;

namespace Depiction.API.Interface
{
    /// <summary>
    /// Interface for a file browser. Can return an OpenFileDialog and a SaveFileDialog
    /// </summary>
    public interface IFileBrowser
    {
        /// <summary>
        /// Launch a file browser that lets the user choose from a specified list of file formats.
        /// </summary>
        /// <param name="defaultDirectory">Passed default directory.</param>
        /// <param name="fileFilters">FileFilters of which filetypes to allow selection.</param>
        /// <returns>Path to a file if successful - cancel if not</returns>
        string ChooseFile(string defaultDirectory, FileFilter[] fileFilters);

        /// <summary>
        /// Launch a file browser that lets the user choose a location to save a file
        /// </summary>
        /// <param name="defaultDirectory">Passed default directory.</param>
        /// <param name="fileFilters">FileFilters of which filetypes to allow selection.</param>
        /// <returns>Path to a file if successful - cancel if not</returns>
        string GetSaveFileName(string defaultDirectory, FileFilter[] fileFilters);

        /// <summary>
        /// A dictionary of properties for the file browser where keys are the names of the properties
        /// and the values are the values.
        /// </summary>
        Dictionary<string, object> Properties { get;  }
    }
}
