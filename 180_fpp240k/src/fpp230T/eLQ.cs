/*
 * Handles one step of a GSS token exchange. A non-empty incoming token is handed to the security
 * context and answered with an empty reply. Otherwise the context, as an XoA, produces the
 * outgoing token.
 */
using System.Data.Odbc;
#region Disable warnings
#pragma warning disable 219, 414
#endregion

namespace fpp230T
{
	internal sealed class eLQ : eLh
	{
		public override byte[] Kp(byte[] token)
		{
            if (token != null && token.Length != 0)
            {
                this.L().hI(token);
                return new byte[0];
            }
            return ((XoA)this.L()).Q();
		}
	}
}
