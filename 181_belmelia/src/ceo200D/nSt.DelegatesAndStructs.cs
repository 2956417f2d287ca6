/*
 * Declares delegate signatures and one struct nested in the partial class nSt. Each delegate takes
 * an nSt.ra or nSt.hz as its first argument, and several pass values back through ref parameters.
 */
using System;

namespace ceo200D
{
    partial class nSt
    {
        /// <summary>
        /// Besides its Int32 return, a method of this type can hand back a second integer through
        /// ni.
        /// </summary>
        public delegate Int32 qj(nSt.ra r, String s, Int32 i, ref Int32 ni);
        public delegate IntPtr ql(nSt.ra r, String s);
        public delegate IntPtr hd(nSt.ra r, IntPtr s, String ns);
        public delegate Int32 hg(nSt.ra r, ref Double d);
        public delegate Int32 he(nSt.ra r, IntPtr ip);
        public delegate Int32 hh(nSt.ra r, Int32 i, ref String ns);
        public struct rG
        {
            public nSt.rD b;
            public Int32 T;
            public String c;
        }
        public delegate Int32 gy(nSt.hz r);
        public delegate Int32 qw(nSt.hz r, Int32 i);
        public delegate Int32 qz(nSt.ra r, String s, Int64 i);
    }
}
