/*
 * Holds buffer fields; CharBuffer is static, so every instance shares one array.
 */
using Compression;

namespace Compression
{
    internal sealed class ReadBuffer
    {
        internal static char[] CharBuffer;
        internal byte[] ByteBuffer = null;

        internal string Text = null;

        internal ContentKind Kind = null;
    }
}
