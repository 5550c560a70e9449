/*
 * A story file that cannot be opened; the message says why ("Could not load this file, because ...").
 */
using System;

namespace Depiction.DomainModel.DepictionExceptions
{
    public class DepictionDeserializationException : Exception
    {
        public DepictionDeserializationException(string message) : base(message)
        {
        }

        public DepictionDeserializationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
