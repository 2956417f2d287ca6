/*
 * Mirrors a native record of a negotiated secure channel's protocol and its cipher, hash and
 * key-exchange algorithms with their strengths, laid out sequentially for marshaling.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
    internal struct SecPkgContext_ConnectionInfo
    {
        public uint dwProtocol;
        public ushort aiCipher;
        public uint dwCipherStrength;
        public ushort aiHash;
        public uint dwHashStrength;
        public ushort aiExch;
        public uint dwExchStrength;
    }
}
