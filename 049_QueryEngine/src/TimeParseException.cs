/*
 * Exception for time text that cannot be parsed; it has an empty code and either a message or an
 * inner exception's message.
 */
namespace QueryEngine
{
    using System;

    [Serializable]
    internal class TimeParseException : SinkException
    {
        public TimeParseException(string message) : base("", message)
        {
        }

        public TimeParseException(Exception inner) : base("", inner.Message, inner)
        {
        }
    }
}
