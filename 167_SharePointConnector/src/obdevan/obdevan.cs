/*
 * Declares delegate signatures nested in a partial class, plus a static helper whose one method
 * returns a constant false.
 */
namespace obdevan {
    internal partial class XKO {
        public delegate void ln(YP p0);
        /// <summary>
        /// The ref parameter lets a bound method overwrite the caller's variable as well as return
        /// an int.
        /// </summary>
        public delegate int lz(TTx p0, ref uw p1);
        public delegate void nw(rk p0, rm p1, bool p2);
        public delegate void la(YP p0);
        public delegate int mk(TTx p0, TrV p1);
        public delegate int kw(int p0);
        public delegate rk mz(int p0, bool p1);
        public delegate void nx(rk p0, rm p1, uint p2, uint p3);
        public delegate int nd(rk p0);
        public delegate void nz(rk p0, uint p1);
        public delegate int kx();
        public delegate void lk(YP p0);
        public delegate void na(rk p0, int p1);
        public delegate rm nt(rk p0, uint p1, int p2);
        public delegate bool lu(YP p0);
        public delegate int lm(YP p0);
        public delegate int ur(byte[] p0);
        public delegate bool ly(YP p0);
        public delegate void pu(ref rk p0);
        public delegate int ux();
    }
    internal static class XKF {
        /// <summary>
        /// Returns false on every call, since result is never changed before the return.
        /// </summary>
        public static bool J () {
            var result = false;
            return result;
        }
    }
}
