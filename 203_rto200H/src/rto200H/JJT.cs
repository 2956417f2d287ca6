/*
 * Holds static provider settings and a registry mapping three operation names to their handler
 * types, both filled once by the static constructor.
 */
using System;

namespace rto200H
{
	class JJT
	{
		public static ddW<string, System.Type> W = new ddW<string, System.Type>();
		public static ddW<string, System.Type> E = null;
		public static EGr C = new EGr();
		/// <summary>
		/// Builds a chain where each provider wraps the previous one, starting from ENK; mode EGq.p
		/// inserts dJh between lF and uW, other modes skip it.
		/// </summary>
		public static qF x(pZ provider, EGq mode)
		{
			if (mode == EGq.p)
			{
				ENK first = new ENK(provider, null);
				ENd second = new ENd(provider, first);
				lF third = new lF(provider, second);
				dJh fourth = new dJh(provider, third);
				uW result = new uW(provider, fourth);
				return result;
			}
			else
			{
				ENK first = new ENK(provider, null);
				ENd second = new ENd(provider, first);
				lF third = new lF(provider, second);
				uW result = new uW(provider, third);
				return result;
			}
		}
		static JJT()
		{
			C.r((EGS)140, "*");
			C.r((EGS)52, true);
			C.r((EGS)64, Eov.D(""));
			C.r((EGS)74, new string[] { "ddd MMM dd HH:mm:ss zzzz yyyy", "UNIXMILIS" });
			C.r((EGS)117, true);
			C.r((EGS)58, new string[] { "AccountId", "User" });
			C.r((EGS)43, new string[] { "ITERATOR_SHALLOW_CLONE_RESULTS" });
			W.f("MELMETRO.TWITTERADOOPS.OPERATION", typeof(JJh));
			W.f("MELMETRO.TWITTERADOOPS.GETACCESSTOKEN", typeof(JJY));
			W.f("MELMETRO.TWITTERADOOPS.TESTCONNECTION", typeof(JJB));
		}
	}
}
