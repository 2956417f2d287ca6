/*
 * An exception that carries a code next to its message; details joins them as code, " -- ",
 * message, with a null code written as empty.
 */
namespace QueryEngine
{
    using System;

    internal class IteratorException : Exception
    {
        private String code;
        private String details;

        public IteratorException(String code, String message) : base(message)
        {
            this.code = code;
            this.details = (code == null ? "" : code) + " -- " + message;
        }
    }
}
