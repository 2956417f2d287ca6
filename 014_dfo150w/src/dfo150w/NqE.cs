/*
 * The static constructor sets shared defaults: both flags false, both string arrays and a null, a
 * qq given three settings lines, an Nqk passed to EL.B, and bxy filled with seven upper-case
 * operation keys, each paired with the Type of its handler class.
 */
using System;

namespace dfo150w {
	internal class NqE {
		static NqE() {
			X = false;
			F = false;
			r = null;
			q = null;
			bxy = new Nbb<string, System.Type>();
			a = null;
			I = new qq();
			I.W("UseOAuth=*");
			I.W("XAuthProperties=Token");
			I.W("UseOAuthForSchemaQuery=false");
			EL.B(new Nqk());
			// Each value is a Type, not an instance, so no handler objects are created here.
			NqE.bxy.f("MELMETRO.FRESHBOOKSADOOPS.SELECT", typeof(NqS));
			NqE.bxy.f("MELMETRO.FRESHBOOKSADOOPS.INSERT", typeof(Nqq));
			NqE.bxy.f("MELMETRO.FRESHBOOKSADOOPS.UPDATE", typeof(Nqz));
			NqE.bxy.f("MELMETRO.FRESHBOOKSADOOPS.DELETE", typeof(NqG));
			NqE.bxy.f("MELMETRO.FRESHBOOKSADOOPS.OAUTH", typeof(Nqv));
			NqE.bxy.f("MELMETRO.FRESHBOOKSADOOPS.TESTCONNECTION", typeof(NqM));
			NqE.bxy.f("MELMETRO.FRESHBOOKSADOOPS.GETREPORT", typeof(Nqu));
		}

		public static bool X;
		public static bool F;
		public static string[] r;
		public static string[] q;
		public static Nbb<string, System.Type> bxy;
		public static Nbb<string, System.Type> a;
		public static qq I;
	}
}
