/*
 * Holds static provider setup: the settings table v, filled with fixed option values; the map e,
 * which links operation names to the classes that run them; and V, which builds a chain of FT
 * wrappers around connection a.
 */
using System;

using MelmeTro;
using XMLSchema;
using RSBCommons40m;
using RSBCommons40i;

namespace bn200L {
	internal class KGO {
		public static ibz<string, System.Type> e = new ibz<string, System.Type>();
		public static ibz<string, Type> B = null;

		public static bOd v = new bOd();

		static KGO() {
			v.Q((bOT)64, bHa.bsq);

			v.Q((bOT)81, new string[] { "Tables", "Views", "Columns" });
			v.Q((bOT)74, new string[] { "yyyy-MM-dd'T'HH:mm:sszzzz" });
			v.Q((bOT)140, "*");
			v.Q((bOT)3, (object)false);
			v.Q((bOT)1, (object)false);
			v.Q((bOT)92, (object)true);
			v.Q((bOT)93, new string[] { "sys_updated_on" });
			v.Q((bOT)97, (object)true);
			v.Q((bOT)114, lH.bhp);
			v.Q((bOT)80, typeof(KGT));
			v.Q((bOT)58, new string[] { "Instance" });
			v.Q((bOT)78, bXy.o);
			v.Q((bOT)29, new string[] { "SupportGetDeleted=SupportGetDeleted" });

			// Keys are upper-case operation names, and each maps to the handler type created for
			// that operation; for example the SELECT name maps to KGG, which runs table reads.
			e.s("MELMETRO.SERVICENOWADOOPS.SELECT", typeof(KGG));
			e.s("MELMETRO.SERVICENOWADOOPS.INSERT", typeof(KGK));
			e.s("MELMETRO.SERVICENOWADOOPS.UPDATE", typeof(KGq));
			e.s("MELMETRO.SERVICENOWADOOPS.DELETE", typeof(KGX));
			e.s("MELMETRO.SERVICENOWADOOPS.GETDELETED", typeof(KGi));
			e.s("MELMETRO.SERVICENOWADOOPS.EXECUTEOPERATION", typeof(KGb));
			e.s("MELMETRO.SERVICENOWADOOPS.LISTCOLUMNS", typeof(KGM));
			e.s("MELMETRO.SERVICENOWADOOPS.LISTTABLES", typeof(KGF));
			e.s("MELMETRO.SERVICENOWADOOPS.TESTCONNECTION", typeof(KGJ));
			e.s("COREOPS.CREATESCHEMA", typeof(yi));
		}

		public static FT V(de a, bOH c) {
			FT first, second, third, fourth, outer;

			// Each wrapper takes the previous one as its inner link, so wT is always outermost and
			// bMv innermost; iKe is inserted between bMi and pO only when c is bOH.k.
			if (c == bOH.k) {
				first = new bMv(a, null);
				second = new bMi(a, first);
				third = new iKe(a, second);
				fourth = new pO(a, third);
				outer = new wT(a, fourth);
			} else {
				first = new bMv(a, null);
				second = new bMi(a, first);
				fourth = new pO(a, second);
				outer = new wT(a, fourth);
			}

			return outer;
		}
	}
}
