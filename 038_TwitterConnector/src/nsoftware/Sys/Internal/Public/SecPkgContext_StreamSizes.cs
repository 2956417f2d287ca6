/*
 * Holds header, trailer, maximum message, buffer count and block size figures for a native secure
 * stream, in sequential layout for marshaling.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
    internal struct SecPkgContext_StreamSizes
    {
        public int cbHeader;
        public int cbTrailer;
        public int cbMaximumMessage;
        public int cBuffers;
        public int cbBlockSize;
    }
}
