/*
 * Closed set of string formats: the private constructor allows only the two shared instances,
 * "uri" and "url".
 */
using System;

namespace fn220P
{
    internal class StringFormat
    {
        private readonly string value;

        private StringFormat(string value)
        {
            this.value = value;
        }

        public static StringFormat Uri = new StringFormat("uri");

        public static StringFormat Url = new StringFormat("url");
    }
}
