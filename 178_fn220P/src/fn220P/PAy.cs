/*
 * Declares plain data structs and callback delegate signatures nested in the partial class PAy;
 * none of them carries behavior.
 */
namespace fn220P
{
    partial class PAy
    {
        public struct hT
        {
            public int D;
            /// <summary>
            /// Copying an hT copies only this array reference, so the copies share one buffer.
            /// </summary>
            public byte[] R;
            public long fgc;
            public uint b;
            public uint u;
            public ushort Q;
            public ushort c;
            public ushort fgd;
            public ushort G;
        }
        public delegate int hV(object p0, int p1);
        public delegate void iv(object p0, sR p1, int p2, string p3);
        public delegate void hh(object p0, int p1, string p2, string p3, string p4, string p5);
        public struct hq
        {
            public sR s;
            public string ffs;
        }
        public delegate int jn(object p0, int p1, string p2, int p3, string p4);
        /// <summary>
        /// The string is passed by ref, so a target can replace the caller's variable.
        /// </summary>
        public delegate void hz(ref string p0);
        public struct abi
        {
            public sp T;
            public int X;
            public string D;
        }
    }
}
