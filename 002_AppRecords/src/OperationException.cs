using System;

namespace App.Records
{
    /// <summary>
    /// An operation's failure, with the name of the operation (such as "file:move") it came from.
    /// </summary>
    internal class OperationException : Exception
    {
        public OperationException(string source, string message) : base(message)
        {
            Source = source;
        }

        internal OperationException(string source, string message, Exception inner) : base(message, inner)
        {
            Source = source;
        }
    }
}
