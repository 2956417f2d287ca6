/*
 * A static constructor runs once, before the class is first used. It passes a fixed setting string
 * to y.h, hands a new Gqu to Ct.A, and fills m with three upper-case operation names mapped to the
 * adapter types Gqa, GqX and Gqm.
 */
using System;
using MelmeTro;

namespace dzo150j
{
	// Registers the schema implementation and the operation adapters.
	class GqO
	{
		public static bool a = false;
		public static bool Y = false;
		public static string[] s = new string[]{};
		public static string[] R = new string[]{};
		public static GaC<string, System.Type> m = new GaC<string, System.Type>();
		public static GaC<string, System.Type> P = null;
		public static qp y = new qp();
		static GqO()
		{
			y.h("UseOAuth=*");
			Ct.A(new Gqu());

			m.P("MELMETRO.GOOGLEADWORDSADOOPS.GETADWORDSREPORTDATA", typeof(Gqa));
			m.P("MELMETRO.GOOGLEADWORDSADOOPS.OAUTH", typeof(GqX));
			m.P("MELMETRO.GOOGLEADWORDSADOOPS.TESTCONNECTION", typeof(Gqm));
		}
	}
}
