/*
 * Declares delegate signatures nested in the partial class Osd, along with a static method OsP.g
 * that always returns false.
 */
using dpp220Y;

namespace dpp220Y
{
    internal partial class Osd
    {
        public delegate int vX(Osd.zm p0);

        public delegate Osd.zt vZ(Osd.zq p0, uint p1, int p2);

        /// <summary>
        /// Because p0 is passed by ref, a method bound to va can replace the caller's iiK variable
        /// itself, not just a copy.
        /// </summary>
        public delegate void va(ref Osd.iiK p0);

        public delegate byte[] vb(int p0);

        public delegate void vc(Osd.zm p0);

        public delegate Osd.iiK vd(Osd.iiK p0);

        public delegate int ve(Osd.iiG p0, Osd.ibv p1);

        public delegate int vh(byte[] p0);

        public delegate int[] vi(int p0);

        public delegate bool vj(Osd.zm p0);

        public delegate byte[] vm(byte[] p0, int p1);

        public delegate void vr(Osd.zq p0, int p1);

        public delegate int vt();

        public delegate Osd.zq vv(int p0, bool p1);

        public delegate int vw(int p0);

        public delegate Osd.zm vy(int p0);
    }

    internal static class OsP
    {
        /// <summary>
        /// default(bool) is false, so every call returns false.
        /// </summary>
        public static bool g()
        {
            return default(bool);
        }
    }
}
