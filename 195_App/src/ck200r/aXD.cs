/*
 * Declares delegate signatures and two data-only structs for the partial class aXD; nothing here
 * runs code or holds state.
 */
using System;
using System.Runtime.InteropServices;

namespace ck200r
{
    internal partial class aXD
    {
        public delegate void bv(object source, int code, string first, string second, string third, string fourth);
        public delegate int tF(object source, int code, string first, int value, string second);

        /// <summary>
        /// Sequential layout with Pack = 1 makes marshaling keep fields in declaration order with
        /// no alignment padding, so reordering or retyping a field changes the native byte layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct bj
        {
            public int f;
            public byte[] g;
            public long fzc;
            public uint fzd;
            public uint Q;
            public ushort A;
            public ushort U;
            public ushort W;
            public ushort v;
        }
    
        public struct aq
        {
            public aXD.iV e;
            public string L;
        }
    
        public delegate void tU(object source, int code, string text);
        /// <summary>
        /// The ref int lets the callee hand back a second result alongside its int return value.
        /// </summary>
        public delegate int kh(aXD.oU handle, String text, int length, ref int result);
        public delegate void dn(object source, string text, long value);
        public delegate int cs(object source, long position, object first, object second);
        public delegate void cv(object source, long position, int value);
        public delegate int jq(aXD.Fr target, long value);
        public delegate int jo(aXD.Fr target, int value);
        public delegate int du(object source);
        /// <summary>
        /// Passing by ref lets the handler replace the caller's value rather than only read it; cy
        /// does the same for a string.
        /// </summary>
        public delegate void da(ref object value);
        public delegate int tk(object source);
        public delegate void cy(ref string text);
        public delegate int bx(object source, int value);
        public delegate void tc(object source, aXD.iV item, int code, string text);
    }
}
