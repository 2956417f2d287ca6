/*
 * Plain set of boolean switches, filled by JJp.m, choosing which metadata kinds get cached.
 */
namespace rxo220u
{
    internal class JJd
    {
        public bool e;
        public bool G;
        public bool r;
        public bool f;
        public bool w;
        public bool d;
        public bool P;
        public bool k;
        public bool U;
    }
}
