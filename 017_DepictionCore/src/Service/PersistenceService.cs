using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Depiction.API;


namespace Depiction.Core.Service
{
    public class PersistenceService<T> : IPersistenceService<T> where T : new()
    {
        private readonly IFormatter formatter;

        public PersistenceService()
        {
            formatter = new BinaryFormatter();
        }

        #region IPersistenceService<T> Members

        public T Retrieve(string fileName)
        {
            using (Stream Filestream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                T result = (T)formatter.Deserialize(Filestream);
                return result;
            }
        }

        public void Save(T objectToSave, string fileName)
        {
            try
            {
                using (Stream Filestream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    formatter.Serialize(Filestream, objectToSave);
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException("Unable to save object", exception, false);
            }
        }

        #endregion
    }
}
