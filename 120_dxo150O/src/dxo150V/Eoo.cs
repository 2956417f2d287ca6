/*
 * Holds static setup run once by the static constructor. It registers an Eoz with SE.E, adds
 * option strings to chr, and maps upper-case names to handler types in K: EoS, EoW (OAuth) and the
 * base Eou.
 */
using System;

namespace dxo150V {
	internal class Eoo {
		public static bool F = false;
		public static bool P = false;
		public static string[] G = null;
		public static string[] N = null;
		public static MelmeTro.Eml<string, System.Type> K = new MelmeTro.Eml<string, System.Type>();
		public static MelmeTro.Eml<string, System.Type> g = null;
		public static MelmeTro.ot chr = new MelmeTro.ot();

		static Eoo() {
			MelmeTro.SE.E(new Eoz());
			chr.j("UseOAuth=*");
			chr.j("UseOAuthForSchemaQuery=false");
			chr.j("ReplicationTimeCheckColumn="+"UpdatedDateUTC");
			K.K("MELMETRO.XEROADOOPS.XERO", typeof(EoS));
			K.K("MELMETRO.XEROADOOPS.OAUTH", typeof(EoW));
			K.K("MELMETRO.XEROADOOPS.STOREDPROCEDURES", typeof(Eou));
		}
	}
}
