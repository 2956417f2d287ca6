/*
 * Holds static setup for the connector. E is a settings object filled by G, and y maps operation
 * names to handler types. w assembles the layered sL object for a context. The static constructor
 * fills E and y once, before any member is first used.
 */
using System;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using melmetro;

namespace alviNor
{
	internal class WLz
	{
		
		public static xxQ E = new xxQ();
		
		public static xjF<string, Type> y = new xjF<string, Type>();
		
		protected internal static xjF<string, Type> e = null;
		
		private static string[] q = new string[] {"OAuthISU"};
		static WLz()
		{
			WLz.G(WLz.E);
			WLz.y.j("MELMETRO.WORKDAYADOOPS.LISTCOLUMNS", typeof(WiO));
			WLz.y.j("MELMETRO.WORKDAYADOOPS.LISTVIEWS", typeof(WiP));
			WLz.y.j("MELMETRO.WORKDAYADOOPS.LISTSCHEMAS", typeof(Wiv));
			WLz.y.j("MELMETRO.WORKDAYADOOPS.SELECT", typeof(WiB));
			WLz.y.j("MELMETRO.WORKDAYADOOPS.INSERT", typeof(Wiu));
			WLz.y.j("MELMETRO.WORKDAYADOOPS.UPDATE", typeof(WiH));
			WLz.y.j("MELMETRO.WORKDAYADOOPS.DELETE", typeof(Wix));
			WLz.y.j("MELMETRO.WORKDAYADOOPS.TESTCONNECTION", typeof(Wig));
			WLz.y.j("MELMETRO.WORKDAYADOOPS.EXECUTEOPERATION", typeof(WiW));
		}
		public static void G(xxQ settings)
		{
			// G only sets values. WiY sets its own keys on a fresh xxQ and then calls G to add
			// these shared ones.
			settings.s((xxu) v.hG, "*");
			settings.s((xxu) v.Iz, RLF.cel);
			settings.s((xxu) v.d, typeof(WzN));
			settings.s((xxu) v.f, RtP.f);
			settings.s((xxu) v.B, true);
			settings.s((xxu) v.a, new string[]{"ResponseGroup"});
			settings.s((xxu) v.e, new string[]{"yyyy-MM-ddzzz"});
			settings.s((xxu) v.C, true);
			settings.s((xxu) v.w, new string[]{"lastFunctionallyUpdated"});
			settings.s((xxu) v.b, typeof(WiY));
			settings.s((xxu) v.k, q);
			settings.s((xxu) v.o, q);
			settings.s((xxu) v.m, true);
			settings.s((xxu) v.g, new string[]{"CreateWQLSchema.RSB"});
		}
		
		/// <summary>
		/// Each new sL wraps the previous one, so Reu is innermost and the last object created is
		/// returned. Example: kind xxW.v, azuread auth and schema kind 2 give Reu, ReC, xgP, zz
		/// with D(3), RRD and WzR, from inside out.
		/// </summary>
		protected internal static sL w(DW context, xxW kind)
		{
			string authScheme = WiR.T(context);
			bool needsAuthWrapper = sR.wd(WiR.dsl, authScheme, true);
			string wsdlText = WiR.s(context);
			if (!sR.TV(wsdlText))
			{
				context.gz("schema", wsdlText);
			}
			sL res = new Reu(context, null);
			res = new ReC(context, res);
			if (kind == xxW.v)
			{
				xgg threadOptions = xgg.I.dN();
				// Unless Hk.h(context) holds, MaxThreads from context, combined by sR.Rm with
				// threadOptions.k(), sets the count; otherwise the count is fixed at 1.
				if (!Hk.h(context))
				{
					int maxThreads = sR.Rm(context.JJ("MaxThreads"), threadOptions.k());
					threadOptions.e(true);
					threadOptions.x(maxThreads);
				}
				else
				{
					threadOptions.x(1);
				}
				res = new xgP(context, res, threadOptions);
			}
			if (needsAuthWrapper)
			{
				res = new zz(context, res);
				if (sR.Rj("azuread", authScheme))
				{
					((zz)res).D(3);
				}
			}
			res = new RRD(context, res);
			int schemaKind = WiR.f(context);
			// Kind 2 is the value WiY maps to its rest mode.
			if (schemaKind == 2)
			{
				res = new WzR(context, res);
			}
			return res;
		}
	}
}
