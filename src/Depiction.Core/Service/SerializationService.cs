using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using Depiction.API.Interface;

namespace Depiction.Core.Service
{
    public class SerializationService
    {
        private static readonly Dictionary<Type, DataContractSerializer> serializers =
            new Dictionary<Type, DataContractSerializer>();
        private const string BINARY_FILES_FOLDER_NAME = "binaryFiles";
        private static string rootPath = string.Empty;

        protected static DataContractSerializer GetSerializer(Type type)
        {
            DataContractSerializer result;
            if (!serializers.TryGetValue(type, out result))
            {

                object[] attributes = type.GetCustomAttributes(typeof (XmlRootAttribute), false);
                if (attributes.Length > 0)
                {
                    result = new DataContractSerializer(type, ((XmlRootAttribute) attributes[0]).ElementName, "http://www.mapstory.example");
                }
                else if (type.IsGenericType || type.IsArray)
                {
                    result = new DataContractSerializer(type);
                }
                else
                {
                    result = new DataContractSerializer(type, type.Name, "http://www.mapstory.example");
                }
                serializers.Add(type, result);
            }
            return result;
        }

        private static string BinaryFileFolder
        {
            get { return Path.Combine(rootPath, BINARY_FILES_FOLDER_NAME); }
        }

        private static bool DoBinaryFileSaveLoadOperation(string fileName, FileOperation action)
        {
            string filePath = Path.Combine(BinaryFileFolder, fileName);

            bool actionWasSuccessful = action(filePath);
            
            return actionWasSuccessful;
        }

        private static void AssertReadyToDoBinaryFileOperation()
        {
            if (rootPath == string.Empty)
                throw new Exception("rootPath must be set in SerializationService before doing a binary save or load");
        }

        /// <summary>
        /// Calls a load using the given file operation
        /// </summary>
        /// <param name="fileName">The file being loaded from</param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static bool ReadBinaryFile(string fileName, FileOperation action)
        {
            AssertReadyToDoBinaryFileOperation();

            return DoBinaryFileSaveLoadOperation(fileName, action);
        }

        /// <summary>
        /// Calls a save using the given file operation
        /// </summary>
        /// <param name="fileName">The file being saved to</param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static bool SaveBinaryFile(string fileName, FileOperation action)
        {
            AssertReadyToDoBinaryFileOperation();

            if (!Directory.Exists(BinaryFileFolder))
                Directory.CreateDirectory(BinaryFileFolder);

            return DoBinaryFileSaveLoadOperation(fileName, action);
        }
        /// <summary>
        /// Deserializes using a pre-defined type that must implement ISerializable
        /// </summary>
        /// <param name="localName"></param>
        /// <param name="type"></param>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static object DeserializeObject(string localName, Type type, XmlReader reader)
        {
            string namespaceUriOfTag = "http://www.mapstory.example";
            reader.ReadStartElement(localName, namespaceUriOfTag);
            var result = GetSerializer(type).ReadObject(reader);
            reader.ReadEndElement();
            return result;
        }

        /// <summary>
        /// Deserializes using a pre-defined type that must implement ISerializable
        /// </summary>
        /// <param name="localName"></param>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static T Deserialize<T>(string localName, XmlReader reader)
        {
            string namespaceUriOfTag = "http://www.mapstory.example";
            reader.ReadStartElement(localName, namespaceUriOfTag);
            var result = (T)GetSerializer(typeof(T)).ReadObject(reader);
            reader.ReadEndElement();
            return result;
        }

        /// <summary>
        /// Serializes using a pre-defined type that must implement ISerializable
        /// </summary>
        /// <param name="localName"></param>
        /// <param name="obj"></param>
        /// <param name="writer"></param>
        /// <returns></returns>
        public static void Serialize<T>(string localName, T obj, XmlWriter writer)
        {
            string namespaceUriOfTag = "http://www.mapstory.example";
            writer.WriteStartElement(localName, namespaceUriOfTag);
            GetSerializer(typeof(T)).WriteObject(writer, obj);
            writer.WriteEndElement();
        }

        private static object DeserializeObject(Type type, XmlReader reader)
        {
            return GetSerializer(type).ReadObject(reader);
        }

        private static void SerializeObject(object obj, Type type, XmlWriter writer)
        {
            GetSerializer(type).WriteObject(writer, obj);
        }

        /// <summary>
        /// Serializes using a pre-defined type that must implement ISerializable
        /// </summary>
        /// <param name="localName"></param>
        /// <param name="obj"></param>
        /// <param name="writer"></param>
        /// <returns></returns>
        public static void SerializeObject(string localName, object obj, Type type, XmlWriter writer)
        {
            string namespaceUriOfTag = "http://www.mapstory.example";
            writer.WriteStartElement(localName, namespaceUriOfTag);
            GetSerializer(type).WriteObject(writer, obj);
            writer.WriteEndElement();
        }


        /// <summary>
        /// Saves any story item to disk at the specified file name
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="localName"></param>
        /// <param name="objectToSave"></param>
        /// <param name="xmlFileName"></param>
        /// <param name="folderName"></param>
        public static void SerializeToFolder<T>(string localName, T objectToSave, string xmlFileName, string folderName)
        {
            // Create the folder for saving if it does not exist.
            rootPath = folderName;
            if (!Directory.Exists(rootPath))
                Directory.CreateDirectory(rootPath);
            // Construct the path.
            string filePath = Path.Combine(folderName, xmlFileName);
            // Save the story.
            SaveToXmlFile<T>(objectToSave, filePath, localName);
            // Reset the rootPath since we are creating more than one user folder
            // in a single application.
            rootPath = "";
        }


        /// <summary>
        /// Loads any story item from disk
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="localName"></param>
        /// <param name="xmlFileName"></param>
        /// <param name="folderName"></param>
        /// <returns></returns>
        public static T DeserializeFromFolder<T>(string localName, string xmlFileName, string folderName)
        {
            // Save the root.
            rootPath = folderName;
            // Create the path.
            string filePath = Path.Combine(folderName, xmlFileName);
            // Deserialize the story item.
            T item = LoadFromXmlFile<T>(filePath, localName);
            // Reset the rootPath since we are creating more than one user folder
            // in a single application.
            rootPath = "";
            return item;
        }

        public static T DeserializeFromFolder<T>(string localName, Stream xmlStream, string folderName)
        {
            rootPath = folderName;

            T item;
            using (XmlReader reader = GetXmlReader(xmlStream))
            {
                item = Deserialize<T>(localName, reader);
            }

            rootPath = "";
            return item;
        }

        /// <summary>
        /// Stores an item to a file.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="objectToSave"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static void SaveToXmlFile<T>(T objectToSave, string path, string localName)
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;

            //Make sure number formatting is handled correctly when saving to file.
            try
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

                using (var fs = new FileStream(path, FileMode.Create))
                {
                    using (XmlDictionaryWriter writer = XmlDictionaryWriter.CreateTextWriter(fs))
                    {
                        Serialize(localName, objectToSave, writer);
                    }
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Creates an Xmlreader with a stream and mone with a file path, since StoryDeSerialization requires one, but LoadFromXMLFile requires the other.
        /// </summary>
        /// <param name="stream">The stream to base the xmlreader off of.</param>
        /// <returns>An Xmlstream with the given properties.</returns>
        public static XmlReader GetXmlReader(Stream stream)
        {
            var settings = new XmlReaderSettings
                               {
                                   IgnoreWhitespace = true,
                                   IgnoreComments = true,
                                   CheckCharacters = false
                               };
            return XmlReader.Create(stream, settings);
        }

        /// <summary>
        /// Loads an item from a file.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static T LoadFromXmlFile<T>(string filePath, string localName)
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            //Make sure number formatting is handled correctly when loading from file.
            try
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

                using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    using (var reader = GetXmlReader(fs))
                    {
                        return Deserialize<T>(localName, reader);
                    }
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Extends the Load functionality of XRMLPersistableList
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="localName"></param>
        /// <param name="type"></param>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static IList<T> DeserializeItemList<T>(string localName, Type type, XmlReader reader)
        {
            string namespaceUriOfTag = "http://www.mapstory.example";
            var items = new List<T>();
            // Story attributes may not be present.
            if (reader.NodeType.Equals(System.Xml.XmlNodeType.EndElement) || !reader.IsStartElement(localName, namespaceUriOfTag))
                return items;

            // Cache the value since it is used often.
            bool isEmptyElement = reader.IsEmptyElement;
            // Move to contents for an element.
            reader.ReadStartElement(localName, namespaceUriOfTag);
            if (!isEmptyElement)
            {
                while (reader.NodeType != XmlNodeType.EndElement)
                {
                    var item = DeserializeObject(type, reader);
                    items.Add((T) item);
                    reader.MoveToContent();
                }
                reader.ReadEndElement();
            }
            return items;
        }

        /// <summary>
        /// Extends the save functionality of XrmlPersistableList
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="localName"></param>
        /// <param name="type"></param>
        /// <param name="elementList"></param>
        /// <param name="writer"></param>
        public static void SerializeItemList<T>(string localName, Type type, IEnumerable<T> elementList,
                                                XmlWriter writer)
        {
            string namespaceUriOfTag = "http://www.mapstory.example";
            writer.WriteStartElement(localName, namespaceUriOfTag);
            foreach (T element in elementList)
            {
                SerializeObject(element, type, writer);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Extends the save functionality of XrmlPersistableList
        /// </summary>
        /// <typeparam name="T">Exact type of the objects in the list</typeparam>
        /// <param name="localName">The name of the list</param>
        /// <param name="itemName">The name of the items in the list</param>
        /// <param name="elementList">The list of items</param>
        /// <param name="writer"></param>
        public static void SerializeHeterogeneousItemList<T>(string localName, string itemName, IEnumerable<T> elementList,
                                                XmlWriter writer)
        {
            string namespaceUriOfTag = "http://www.mapstory.example";
            writer.WriteStartElement(localName, namespaceUriOfTag);
            foreach (T element in elementList)
            {
                Type actualTypeOfItem = element.GetType();
                writer.WriteElementString(itemName + "_typeName", namespaceUriOfTag, GetSerializableTypeName(actualTypeOfItem));
                SerializeObject(itemName, element, actualTypeOfItem, writer);
            }
            writer.WriteEndElement();
        }
        
        public static string GetSerializableTypeName(Type type)
        {
            //This way of getting the type name prevents us from having 
            //issues later on with .NET trying to cast or bind, because our type 
            //is compiled against a version of depiction.api that has a higher 
            //version number than the fixed version of the API that is installed on 
            //the client's computer
            //It sucks that the .net framework doesn't know how to borrow types from
            //assemblies when it fails on a name-with-version-and-culture match,
            //but that's how it works
            if (type.Assembly.FullName != null)
            {
                string[] assemblyNameParts = type.Assembly.FullName.Split(new[] {','});
                string fullTypeAssemblyName = string.Format("{0},{1}", type.FullName, assemblyNameParts[0]);
                if (System.Type.GetType(fullTypeAssemblyName) != null)
                    return fullTypeAssemblyName;
            }
            return type.AssemblyQualifiedName;
        }
        /// <summary>
        /// Extends the Load functionality of XrmlPersistableList
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="localName"></param>
        /// <param name="itemName"></param>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static IList<T> DeserializeHeterogeneousItemList<T>(string localName, string itemName, XmlReader reader)
        {
            string namespaceUriOfTag = "http://www.mapstory.example";
            var items = new List<T>();
            
            // Cache the value since it is used often.
            bool isEmptyElement = reader.IsEmptyElement;
            // Move to contents for an element.
            reader.ReadStartElement(localName, namespaceUriOfTag);
            if (!isEmptyElement)
            {
                while (reader.NodeType != XmlNodeType.EndElement)
                {
                    string typeString = reader.ReadElementContentAsString(
                        itemName + "_typeName", namespaceUriOfTag);
                    Type type = Type.GetType(typeString); 
                    if (type == null || !typeof(T).IsAssignableFrom(type))
                        throw new SerializationException(string.Format("Type '{0}' is not a valid item type for list '{1}'", typeString, localName));
                    T element = (T)DeserializeObject(itemName, type, reader);
                    items.Add(element);
                    reader.MoveToContent();
                }
                reader.ReadEndElement();
            }
            return items;
        }
    }
}
