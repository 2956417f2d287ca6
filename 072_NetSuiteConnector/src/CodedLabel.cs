/*
 * A sealed ErrorFormatter subtype whose constructor forwards its code and text unchanged to the
 * base.
 */
using System.Data.Common;
using System.Runtime.Remoting;

namespace NetSuiteConnector
{
    internal sealed class CodedLabel : ErrorFormatter
    {
        /// <summary>
        /// Static, so every CodedLabel shares this one array.
        /// </summary>
        internal static char[] Delimiters;

        public CodedLabel(int code, string text)
            : base(code, text)
        {
        }
    }
}
