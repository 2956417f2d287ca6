/*
 * Builds the base exception with an empty first argument and a message given directly or taken
 * from an inner exception.
 */
namespace cos160A
{
    using System;

    internal class WrappedException : MKl
    {
        public WrappedException(string message) : base("", message)
        {
        }

        public WrappedException(System.Exception inner) : base("", inner.Message, inner)
        {
        }
    }
}
