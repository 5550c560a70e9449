/*
 * Holds element prototypes and, as an IElementFactory, creates elements from them. Prototypes can
 * be filtered by a predicate, loaded from or saved to the library, saved to a directory, cleared,
 * merged in from another repository, or added from plain elements. Saving a single element reports
 * its outcome as a CommandResult.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Depiction.API.Interface;
using Depiction.API.ValueObject;

namespace Depiction.Core.Interface
{
    public interface IPrototypeRepository : IElementFactory, INotifyPropertyChanged
    {
        ICollection<IElementInternal> AvailableElementPrototypes { get; }
        IEnumerable<IElementInternal> GetFilteredElementPrototypes(Func<IElementInternal, bool> predicate);
        CommandResult SaveElementToLibrary(IElementInternal elementToSave);
        void LoadAllPrototypesFromLibrary();
        void ClearPrototypes();
        void SavePrototypesToDirectory(string path);
        void MergePrototypes(IPrototypeRepository repository);
        void AddPrototypes(IEnumerable<IElement> newProtoTypes);
    }
}
