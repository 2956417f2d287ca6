/*
 * Declares delegate signatures and a small struct nested in the partial class BGw, most delegates
 * taking a BGw.nk first and returning an int.
 */
using System.Runtime.CompilerServices;

namespace fi220i {
    internal partial class BGw {
        /// <summary>
        /// wd and fs share this signature but are distinct delegate types, so one cannot be
        /// assigned to the other without wrapping.
        /// </summary>
        public delegate void wd(BGw.iCC p0, int p1, BGw.iiz[] p2);
        /// <summary>
        /// The ref parameter lets the callee write an int back to the caller alongside the return
        /// value.
        /// </summary>
        public delegate int we(BGw.nk p0, ref int p1);
        public delegate void wf(object p0, string p1, long p2);
        public delegate void fs(BGw.iCC p0, int p1, BGw.iiz[] p2);
        public delegate int wi(object p0, long p1, object p2, object p3);
        public delegate int gc(BGw.nk p0, ref long p1);
        public delegate int wl(object p0, int p1, string p2, int p3, string p4);
        public delegate int ge(BGw.nk p0, byte[] p1, int p2, long p3);
        public delegate void wt(object p0, int p1, string p2, string p3, long p4);
        public delegate void wu(ref string p0);
        public delegate void eg(ref object p0);
        /// <summary>
        /// ga, wy and wz have identical signatures.
        /// </summary>
        public delegate int ga(BGw.nk p0);
        public delegate int wy(BGw.nk p0);
        public delegate int wz(BGw.nk p0);

        /// <summary>
        /// Because zO is a struct, assignment copies all three fields.
        /// </summary>
        public struct zO {
            public BGw.zf p;
            public int x;
            public string A;
        }
    }
}
