/*
 * Defines a sealed type whose constructor only forwards a numeric code and text to its OnP base.
 */
using System.Data.SqlTypes;
using System.Data.Odbc;

namespace lanteren
{
    sealed class CodedEntry : OnP
    {
        public CodedEntry(int code, string text)
            : base(code, text)
        {
        }
    }
}
