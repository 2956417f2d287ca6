/*
 * Records, for each side of a comparison that is an XpY, its resolved column in W; one comparison
 * adds zero, one or two entries.
 */
namespace EvdeFen.ODBCm.Snowflake
{
	internal sealed class GTU : XkT
	{
		public void XR(XEG resolver, Xpd comparison)
		{
			XpI left = comparison.I();
			XpI right = comparison.C();
			bool flag = left is XpY;
			if (flag)
			{
				W.Add(resolver.k((XpY)left));
			}
			flag = (right is XpY);
			if (flag)
			{
				W.Add(resolver.k((XpY)right));
			}
		}

		public readonly XEA<XWs> W = new XEA<XWs>();
	}
}
