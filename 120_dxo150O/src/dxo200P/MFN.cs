/*
 * Declares delegate types nested in MFN; they hold no logic and only fix the parameter and return
 * shapes that bound methods must match.
 */
namespace dxo200P {
    internal partial class MFN {
        public delegate void nM(object p0, string p1, long p2);
        public delegate void nP(object p0, dg p1, int p2, string p3);
        public delegate int nQ(object p0);
        public delegate void nR(object p0, int p1, string p2);
        public delegate string nT(Zo p0);
        public delegate void nU(object p0, long p1, int p2);
        public delegate void nV(ZQ p0);
        public delegate int nY(object p0);
        /// <summary>
        /// The ref int lets the target hand back a second value alongside its int return.
        /// </summary>
        public delegate int nZ(cr p0, ref int p1);
        public delegate void na(object p0, string p1);
        /// <summary>
        /// Through ref, the target can replace the caller's string.
        /// </summary>
        public delegate void ne(ref string p0);
        public delegate void ng(object p0, int p1, string p2, string p3, long p4);
        public delegate int nh(object p0, int p1);
        public delegate void nn(object p0);
        public delegate int no(object p0, long p1, object p2, object p3);
        public delegate void ns(ref object p0);
        public delegate int nx(object p0, int p1, string p2, int p3, string p4);
    }
}
