/*
 * bD builds TOE options from bze and R, stores FS's result for the session from f() in bzc, and
 * returns the session's rm result for bzc, bza and bzd.
 */
using frp240r;
#nullable disable

#region


#endregion

namespace frp240r
{
    internal sealed class ObJ : JPi
    {
        public override void bb()
        {
        }

        protected internal override El bD()
        {
            cb session = f();
            TOE options = new TOE(bze, R, null, null);
            bzc = FS(session, options);
            El result = session.rm(bzc, bza, bzd);
            return result;
        }

        public ObJ()
        {
        }
    }
}
