/*
 * Tests the connection with one GET through Vpe: the URL is sites/root under VfN.g when
 * IncludeSharepointSites is true, otherwise the one M(null) returns.
 */
namespace lordaro
{
	using System.Security;

	using MelmeTroClr;

	internal class Vfp : VfU, mH
	{
		public void wn(VAz context)
		{
			U(context);
			bool includeSharepointSites = dN.Mn(G.BB("IncludeSharepointSites"), false);
			string url = (includeSharepointSites ? (VfN.g + "sites/root") : M(null));
			y.JT("url", url);
			y.JT("requesttype", "GET");
			context.Jm(new Vpe(), y);
		}

		public string wm()
		{
			return "";
		}
	}
}
