/*
 * Sets up connection properties for either basic authentication (user and password) or
 * access-token authentication, chosen in Qp. bt normalizes a URL to https with a trailing slash.
 */
using System;

namespace fu220A
{
	internal class Ytg : Ypf
	{
		private cra connectionQuery;
		public override void Qp(cra a, tc e, cQJ i)
		{
			if (pf.vH(e.cl(""), "Basic"))
				dig = Ypf.wU.zk;			
			else
				dig = Ypf.wU.zQ;
			connectionQuery = a;
			base.Qp(a, e, i);
		}

		public override void ml()
		{
			A("user", dig == Ypf.wU.zk);
			A("password", dig == Ypf.wU.zk);
			n("url", true, true);
			A("accesstoken", dig == Ypf.wU.zQ);
			base.g("RowScanDepth");
			base.g("TypeDetectionScheme");
			base.g("accesstoken");

			y(g, false, null, false, "false");
			base.g(p);

			if (dig == Ypf.wU.zQ)
				dih.bY("authscheme", "accesstoken");

		}
		

		protected internal override string bt(string a, bool e)
		{
			if (e)
			{
				if (!a.StartsWith("http") && !a.StartsWith("https"))
					a = "https://" + a;
				if (!a.EndsWith("/"))
					a += "/";
			}
			return a;
		}
		public static string p = "UseJobs";
		public static string g = "IncludeInternalFields";
	}
}
