/*
 * An ArchiveException subtype that passes its code and message straight to the base.
 */
using System.Runtime.CompilerServices;

namespace DataProvider
{
    internal sealed class MimeSigningException : ArchiveException
    {
        internal MimeSigningException(int i, string m) : base(i, m)
        {
        }
    }
}
