/*
 * Mirrors a native service entry of name, aliases, port and protocol; its string fields marshal as
 * Unicode.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
        
namespace nsoftware.Sys.Internal.Public
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
    internal struct servent {
            public string name;
            public int aliases;
            public short port;
            public string protocol;
    }
}
