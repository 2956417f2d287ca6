/*
 * Declares delegate signatures and two plain data structs nested in a partial class, plus a static
 * method that returns a constant. Nothing here holds state or runs logic beyond that method; the
 * delegates only fix the parameter and return types that any method bound to them must match.
 */
namespace rxo220u {
    internal partial class Aet {
        /// <summary>
        /// The text parameter is by ref, so a bound method can replace the caller's string variable
        /// as well as return an int.
        /// </summary>
        public delegate int za(Aet.bbo source, ref string text, Aet.zo options);
        public delegate byte[] ke(byte[] buffer, int length);
        public delegate void xp(Aet.bbe item);
        public delegate int kj(Aet.bbv target, int count, Aet.bHz[] items, long offset);
        public delegate int zx(Aet.biH item);
        /// <summary>
        /// Because the buffer is passed by ref, a bound method may substitute a different array,
        /// not just change its contents.
        /// </summary>
        public delegate void kl(ref byte[] buffer);
        public delegate void kn();
        public delegate Aet.biH zp(int index);
        public delegate int kq();
        public delegate int zd(object state);
        public delegate void ku(object state);
        public delegate int[] kv(int count);
        public delegate int yf(object state, Aet.biF entry);
        public delegate void kz(Aet.biH item);
        /// <summary>
        /// A mutable struct: copies do not share field changes, though every copy shares the array
        /// that U refers to.
        /// </summary>
        public struct gq {
            public int V;
            public byte[] U;
            public long m;
            public uint a;
            public uint N;
            public ushort v;
            public ushort her;
            public ushort hes;
            public ushort p;
        }
        public struct ov {
            public Aet.bbo f;
            public string u;
        }
        public delegate void ha(object sender, int code, string first, string second, string third, string fourth);
        public delegate int zA(Aet.bHq handle, ref Aet.bAe result);
        public delegate int zH(Aet.bHq handle, Aet.bHc value);
        public delegate void zM(Aet.biD page, uint flags);
        public delegate void zX(Aet.biD page, Aet.biF entry, bool enabled);
        public delegate bool zb(Aet.biH item);
        public delegate Aet.biD zc(int index, bool create);
        public delegate bool zi(Aet.biH item);
        public delegate void zj(object state);
        /// <summary>
        /// By-ref page lets a bound method swap the caller's reference.
        /// </summary>
        public delegate void zl(ref Aet.biD page);
        public delegate void zn(Aet.biD page, int value);
        public delegate int zt(Aet.biD page);
        public delegate Aet.biF zu(Aet.biD page, uint position, int length);
        public delegate void zv(Aet.biD page, Aet.biF entry, uint start, uint end);
        public delegate int zw(object state);
    }
    internal static class AeI {
        /// <summary>
        /// Always returns false.
        /// </summary>
        public static bool G() {
            bool result = false;
            return result;
        }
    }
}
