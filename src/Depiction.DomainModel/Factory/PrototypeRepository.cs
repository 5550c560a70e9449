/*
 * The element types a story can create: one prototype element per type, read from the element
 * definition (.dml) files of the program's and the user's element folders, or of a saved story.
 * New elements are copies of their type's prototype.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Depiction.API;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using Depiction.DomainModel.Entity;

namespace Depiction.DomainModel.Factory
{
    public class PrototypeRepository : IPrototypeRepository
    {
        private readonly List<IElementInternal> prototypes = new List<IElementInternal>();
        private readonly object sync = new object();

        private static IApplicationPathService Paths
        {
            get { return CommonData.depictionAccessInternalHandle.ApplicationPathService; }
        }

        public ICollection<IElementInternal> AvailableElementPrototypes
        {
            get { lock (sync) return prototypes.ToList().AsReadOnly(); }
        }

        public IEnumerable<IElementInternal> GetFilteredElementPrototypes(Func<IElementInternal, bool> predicate)
        {
            return AvailableElementPrototypes.Where(predicate);
        }

        /// <summary>
        /// A new element of the type (matched whatever its case), or null for an unknown type.
        /// </summary>
        public IElement CreateElement(string typeName)
        {
            var prototype = FindPrototype(typeName);
            return prototype == null ? null : prototype.Clone();
        }

        private IElementInternal FindPrototype(string typeName)
        {
            lock (sync)
                return prototypes.FirstOrDefault(p => string.Equals(p.ElementType, typeName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The program's element types (copied into the run's element folder at start-up), then the
        /// user's own, which win over the program's of the same name.
        /// </summary>
        public void LoadAllPrototypesFromLibrary()
        {
            LoadPrototypesFromDirectory(Paths.DepictionElementPath);
            LoadPrototypesFromDirectory(Paths.UserElementsDirectoryPath);
        }

        public void LoadPrototypesFromDirectory(string directoryName)
        {
            if (!Directory.Exists(directoryName)) return;
            var loaded = new List<IElement>();
            foreach (var file in Directory.GetFiles(directoryName, "*" + ElementDefinition.FileExtension))
            {
                try
                {
                    loaded.Add(CreatePrototype(ElementDefinition.Load(file)));
                }
                catch (Exception exception)
                {
                    ExceptionHandler.HandleException(string.Format("Could not read the element definition {0}", Path.GetFileName(file)), exception, false);
                }
            }
            AddPrototypes(loaded);
        }

        public static BaseElement CreatePrototype(ElementDefinition definition)
        {
            var prototype = new BaseElement(definition.ElementType);
            Fill(prototype, definition);
            return prototype;
        }

        /// <summary>
        /// Gives the element the definition's type, properties and actions.
        /// </summary>
        public static void Fill(BaseElement element, ElementDefinition definition)
        {
            element.ElementType = definition.ElementType;
            element.TypeDisplayName = definition.TypeDisplayName;
            foreach (var property in definition.Properties)
                element.AddProperty(property);
            element.CreateActions = new SerializableDictionary<string, string[]>(definition.CreateActions);
            element.ClickActions = new SerializableDictionary<string, string[]>(definition.ClickActions);
            element.DeleteActions = new SerializableDictionary<string, string[]>(definition.DeleteActions);
            element.GenerateZoiActions = new SerializableDictionary<string, string[]>(definition.GenerateZoiActions);
        }

        public static ElementDefinition CreateDefinition(IElementInternal element)
        {
            var definition = new ElementDefinition(element.ElementType, element.TypeDisplayName);
            definition.Properties.AddRange(element.Properties.Select(p => p.Clone()).OfType<Property>());
            AddAll(definition.CreateActions, element.CreateActions);
            AddAll(definition.ClickActions, element.ClickActions);
            AddAll(definition.DeleteActions, element.DeleteActions);
            AddAll(definition.GenerateZoiActions, element.GenerateZoiActions);
            return definition;
        }

        private static void AddAll(IDictionary<string, string[]> to, IEnumerable<KeyValuePair<string, string[]>> from)
        {
            foreach (var pair in from)
                to[pair.Key] = pair.Value;
        }

        /// <summary>
        /// Writes the element's type into the user's element folder and makes it available.
        /// </summary>
        public CommandResult SaveElementToLibrary(IElementInternal elementToSave)
        {
            try
            {
                CreateDefinition(elementToSave).Save(DefinitionPath(Paths.UserElementsDirectoryPath, elementToSave.ElementType));
            }
            catch (Exception exception)
            {
                return new CommandResult(false, string.Format("Could not save the element type {0}: {1}", elementToSave.TypeDisplayName, exception.Message));
            }
            AddPrototypes(new IElement[] { elementToSave.Clone() });
            return new CommandResult(true);
        }

        private static string DefinitionPath(string directory, string elementType)
        {
            return Path.Combine(directory, elementType + ElementDefinition.FileExtension);
        }

        public void SavePrototypesToDirectory(string path)
        {
            Directory.CreateDirectory(path);
            foreach (var prototype in AvailableElementPrototypes)
                CreateDefinition(prototype).Save(DefinitionPath(path, prototype.ElementType));
        }

        public void ClearPrototypes()
        {
            lock (sync) prototypes.Clear();
            NotifyPropertyChanged("Prototypes");
        }

        /// <summary>
        /// Takes over the types of the other repository that this one lacks; types this one has
        /// (a story's own) stay as they are.
        /// </summary>
        public void MergePrototypes(IPrototypeRepository repository)
        {
            AddPrototypes(repository.AvailableElementPrototypes.Where(p => FindPrototype(p.ElementType) == null));
        }

        /// <summary>
        /// Adds the prototypes; one of a type already held replaces the old one.
        /// </summary>
        public void AddPrototypes(IEnumerable<IElement> newProtoTypes)
        {
            lock (sync)
            {
                foreach (var prototype in newProtoTypes.OfType<IElementInternal>())
                {
                    prototypes.RemoveAll(p => string.Equals(p.ElementType, prototype.ElementType, StringComparison.OrdinalIgnoreCase));
                    prototypes.Add(prototype);
                }
            }
            NotifyPropertyChanged("Prototypes");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
