/*
 * Stores ab, ba and bb as a new xU entry in c.ckn, or passes bb to tb once the counter reaches
 * 100.
 */
using System.Security;

namespace rgo150X
{
	internal partial class oDD
	{
		private static void ff(oDD.kg c, int ab, int ba, oDD.kd bb)
		{
            oDD.xU xUleft = new oDD.xU();
            c.e++;

            // The counter is bumped before this check, so only indices up to 99 are written, and
            // it stays incremented even when tb runs.
            if (c.e >= 100)
            {
                tb(c, bb);
            }
            else
            {
                c.ckn[c.e] = xUleft;
                xUleft.t = ab;
                xUleft.I = ba;
                xUleft.U = bb;
            }
		}
	}
}
