/*
 * Its static constructor runs once. It registers lKx through wj.Or, adds three OAuth settings to
 * r, and fills O with operation names mapped to the handler classes in this code.
 */
using melmetro;
using rsscommon;
using System;

namespace cy160x
{
	internal class lKR
	{
		public static bool a = false;

		public static bool K = true;

		public static string[] G = null;

		public static string[] o = new string[0];

		public static lbG<string, Type> O = new lbG<string, Type>();

		public static lbG<string, Type> c = null;

		public static KP r = new KP();

		static lKR()
		{
			wj.Or(new lKx());
			lKR.r.S("UseOAuth=*");
			lKR.r.S("UseOAuthForSchemaQuery=true");
			lKR.r.S("HasEmbeddedOAuthToken=True");
			// Each key maps to one handler class: lKH, lKc, lKO, lKN, lKD and lKA.
			lKR.O.Y("MELMETRO.ETRADEADOOPS.EXECUTEOPERATION", typeof(lKH));
			lKR.O.Y("MELMETRO.ETRADEADOOPS.TESTCONNECTION", typeof(lKc));
			lKR.O.Y("MELMETRO.ETRADEADOOPS.SELECT", typeof(lKO));
			lKR.O.Y("MELMETRO.ETRADEADOOPS.INSERT", typeof(lKN));
			lKR.O.Y("MELMETRO.ETRADEADOOPS.UPDATE", typeof(lKD));
			lKR.O.Y("MELMETRO.ETRADEADOOPS.DELETE", typeof(lKA));
		}
	}
}
