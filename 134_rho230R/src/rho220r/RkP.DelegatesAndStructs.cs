/*
 * Declares delegate signatures and field-only structs nested in the partial class RkP; none of
 * them carries behaviour, so their meaning comes from the code that invokes the delegates or fills
 * the structs.
 */
using rho220r;

namespace rho220r
{
    internal partial class RkP
    {
        public delegate int @if(RkP.Zf p0, int p1);

        /// <summary>
        /// The ref object parameter lets the target replace the caller's object, not only read it.
        /// </summary>
        public delegate int lx(RkP.Zf p0, int p1, int p2, int p3, ref object p4);

        public delegate void il(object p0, string p1, long p2);

        public delegate int lg(RkP.Zf p0);

        public delegate int ip(RkP.Zf p0, byte[] p1, int p2, long p3);

        public delegate string iq(RkP.lKU p0);

        /// <summary>
        /// The ref long parameter lets the target hand a long back alongside its int result.
        /// </summary>
        public delegate int lm(RkP.Zf p0, int p1, ref long p2);

        public delegate int io(object p0);

        public delegate void ld(RkP.lKf p0, int p1, RkP.lKU[] p2);

        /// <summary>
        /// These structs are copied on assignment, so editing a copy's field leaves the original
        /// unchanged.
        /// </summary>
        public struct lXX
        {
            public RkP.lsA d;
            public RkP.lsA L;
        }

        public struct lXl
        {
            public RkP.lss X;
            public bool g;
        }

        public struct lXs
        {
            public int l;
            public RkP.lsr t;
        }

        public struct llK
        {
            public RkP.lll i;
            public int F;
            public string k;
        }
    }
}
