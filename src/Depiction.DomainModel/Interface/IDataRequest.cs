/*
 * A request for elements: a data provider fetches the data, a data converter turns it into
 * elements, and the elements are added to the story as RequestData asks.
 */
using System;
using Depiction.Core.Entity;
using Depiction.DomainModel.Data;

namespace Depiction.DomainModel.Interface
{
    public interface IDataRequest
    {
        string Name { get; set; }
        ImportedElements ElementsCreated { get; }
        DataRequestResponse DataRequestResponse { get; }

        /// <summary>Raised once the elements are made, before they are added to the story.</summary>
        event Action<IDataRequest> AddingElements;
        /// <summary>Raised when the request has ended, with or without elements.</summary>
        event Action<IDataRequest> RequestComplete;

        void RequestSync();
        void RequestAsync();
        void Cancel();
    }
}
