/*
 * Chooses the processing plan for a query and registers the handler type for each operation. Y
 * builds a chain in which each new stage receives the stage before it, and returns the last one.
 * The static constructor maps operation names in p to handler types, leaves j null, and loads
 * numbered settings into frp, among them a date pattern and the names SearchTerms and
 * SingleEvents.
 */
using System;
using cTm = EvdeFen.Raldebex.GoogleCalendar.cbX;
using EvdeFen.Raldebex.GoogleCalendar;

namespace eg220n {
	internal class aST {
		public static bhw<string, System.Type> p;
		public static bhw<string, System.Type> j;

		// This static method is used to obtain an execution plan on a given table based on
		// the query type indicated.
		public static cSc Y(cnP a, Eyn d)
		{
			cSc first, second, third, fourth, fifth, sixth, plan;

			// use efficient query for SELECT
			if (d == Eyn.Q) {
				// For Eyn.Q the chain has six stages, with Ehu innermost and awZ outermost.
				first = new Ehu(a, null);
				second = new Ehq(a, first); 
				third = new bJb(a, second);
				fourth = new EEc(a, third); 
				fifth = new cZR(a, fourth);
				sixth = new awZ(a, fifth);
				plan = sixth;
			}
			else {
				// Any other query type skips bJb and awZ, so the chain has four stages and ends in
				// cZR.
				first = new Ehu(a, null);
				second = new Ehq(a, first); 
				fourth = new EEc(a, second); 
				fifth = new cZR(a, fourth);
				plan = fifth;
			}	
			return plan;
		}
		
		static aST() {
			p = new bhw<string, System.Type>();
			j = null;
			frp = new EyR();
			frp.a((Eyq)161, "*");
			frp.a((Eyq)71, EnD.H);
			frp.a((Eyq)84, new string[] { "yyyy-MM-dd'T'HH:mm:sszzz" });
			frp.a((Eyq)87, new string[] { "SearchTerms", "SingleEvents" });
			frp.a((Eyq)58, (object)true);
			frp.a((Eyq)92, typeof(aSK));
			frp.a((Eyq)127, EEm.B);
			frp.a((Eyq)7, (object)true);
			// Keys are full upper-case operation names, so SELECT resolves to aSP and
			// LISTTABLECOLUMNS to aSE.
			p.K("MELMETRO.GOOGLECALENDARADOOPS.SELECT", typeof(aSP));
			p.K("MELMETRO.GOOGLECALENDARADOOPS.INSERT", typeof(aSc));
			p.K("MELMETRO.GOOGLECALENDARADOOPS.UPDATE", typeof(aSX));
			p.K("MELMETRO.GOOGLECALENDARADOOPS.DELETE", typeof(awV));
			p.K("MELMETRO.GOOGLECALENDARADOOPS.OAUTH", typeof(aSa));
			p.K("MELMETRO.GOOGLECALENDARADOOPS.LISTTABLES", typeof(aSb));
			p.K("MELMETRO.GOOGLECALENDARADOOPS.LISTTABLECOLUMNS", typeof(aSE));
			p.K("MELMETRO.GOOGLECALENDARADOOPS.TESTCONNECTION", typeof(aSf));
		}

		public static EyR frp;
		
	}

}
