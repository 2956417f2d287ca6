/*
 * Signals that PersonNameParser found an empty word or a disallowed character.
 */
namespace QuickBooksAdapter
{
    using System;
    internal sealed class NameParseException : Exception
    {
        public NameParseException()
        {
        }
    }
}
