/*
 * HV returns one key linking SiteId to SharePointSites.Id only when the IncludeSharePointSites
 * setting is true and a matches Drives per lQ.xj; otherwise it returns an empty list.
 */
using System.Runtime.CompilerServices;

namespace fx200S
{
	internal class CSw : CCG
	{
		public CSw(mr a, Sm e) : base(a, e)
		{
		}
		public override XvA<CCG.XH> HV(string a)
		{
			XvA<CCG.XH> keys = new XvA<CCG.XH>();
			if (lQ.e(g.mQ("IncludeSharePointSites"), false) && lQ.xj(a, "Drives"))
			{
				keys.Add(new CCG.XH("SiteId", "SharePointSites", "Id"));
			}
			return keys;
		}
	}
}
