/*
 * Exception type that hands its message and inner exception to FatalException unchanged.
 */
using System;

namespace DataProvider
{
    internal class ConnectorException : FatalException
    {
        public ConnectorException(string message, Exception innerException) : base(message, innerException) { }
    }
}
