/*
 * A local file as the data of a request: the converter reads the path.
 */
using System.IO;
using Depiction.API;
using Depiction.DomainModel.Enumerations;
using Depiction.DomainModel.Interface;

namespace Depiction.DomainModel.Data.DataProviders
{
    /// <summary>
    /// Holds only the name, path and kind of data; the file itself is not opened or checked until
    /// GetData.
    /// </summary>
    public class FileDataProvider : IDataProvider
    {
        public FileDataProvider(string name, string filePath, DataClass dataClass)
        {
            Name = name;
            FilePath = filePath;
            DataClass = dataClass;
        }

        public string Name { get; private set; }
        public string FilePath { get; private set; }
        public DataClass DataClass { get; private set; }

        /// <summary>
        /// Returns the path, not the contents, so the converter paired with this provider must take
        /// a path string; a missing file gives null after telling the user.
        /// </summary>
        public object GetData(RequestData requestData)
        {
            if (File.Exists(FilePath))
                return FilePath;
            DepictionAccess.NotificationService.SendNotification(string.Format("{0} not found: {1}", Name, FilePath));
            return null;
        }

        /// <summary>
        /// Nothing to stop, since GetData only checks that the file exists.
        /// </summary>
        public void Cancel()
        {
        }
    }
}
