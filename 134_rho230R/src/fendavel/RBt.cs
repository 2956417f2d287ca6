/*
 * RBt - Scan Table Rows
 * 
*/
using rkb1s;
using rc3s2;
using rgo14;
using rfo1u;
using rbg1i;
using rrovtiz;
using rhrofiy;
using rrov5iz;
using rdlof0j;
using rijgk2j;
using rtbzc5j;
using rb1ztyj;
using rozu90j;
using rq1z10j;
using rxhvtsj;

namespace fendavel {
	/// <summary>
	/// Each call to gZ builds the scan settings in dmc and then runs RBi with this object as the
	/// callback. FZ passes each result row straight on through J.Qg.
	/// </summary>
	internal class RBt : BriroTo, xM, Uts {	// Select
		private int pageCount = 0;
		private int scannerLimit = 0;

		public void FZ(RGt result) {
            J.Qg();
		}

		public string Fy() {
			string result = null;
			return result;
		}

		public void gZ(RRY request) {
			Y(request);

			// Page Next
			if (!vE.DZ(dmc.IK("rows@next"))) {
				// The "rows@next" value is split on "|" into a URL, a page count and a scanner
				// limit, so "u|2|50" sets url to u, pushCount to 3 and scannerLimit to 50. When
				// this branch runs, TableName and Parameter are not read again.
				string[] next = vE.Mu(dmc.IK("rows@next"), false, "|");
				dmc.cr("url", next[0]);
				// The stored count is one past the value in the token, which advances the page
				// number on each resumed scan.
				pageCount = vE.DQ (next [1]) + 1;
				dmc.cr ("pushCount", vE.DO(pageCount));
				scannerLimit = vE.DQ (next [2]);
				dmc.cr ("scannerLimit", vE.DO(scannerLimit));
			} else {
				// get the Table Name
				string TableName = vE.IM (dmc.IK("TableName"), "");
				
				// A fresh scan cannot start without a table name, so this fails before any request
				// is built.
				if (vE.DZ(TableName)) {
					throw new WY ("ApacheHBaseScanTable", "TableName can not be empty.");
				}

				// Reset the Count Option after getting the Table Name
				dmc.cr ("pushCount", vE.DO(pageCount));

				// Get Options from the Parameter property
				string CustomOptions = vE.IM (dmc.IK("Parameter"), "");
				// When Parameter is set, LIMIT, STARTROW and STOPROW each use only their first
				// value. COLUMNS writes every value by its position, and TIMERANGE needs both a
				// first and a second value.
				if (!vE.DZ(CustomOptions)) {
					RBR Analyzer = new RBR ();
					RBE parser = new RBE (CustomOptions, Analyzer);
					
					parser.p ();
					
					kJB <string, UfJ<string>> items = Analyzer.e ();
					
					if (items.w ("LIMIT") != null) {
						dmc.cr ("scannerLimit", items.w ("LIMIT").cc (0));
					}
					
					if (items.w ("STARTROW") != null) {
						dmc.cr ("scannerStartRow", items.w ("STARTROW").cc (0));
					}
					
					if (items.w ("STOPROW") != null) {
						dmc.cr ("scannerStopRow", items.w ("STOPROW").cc (0));
					}
					
					if (items.w ("COLUMNS") != null) {
						for (int i = 0; i < items.w ("COLUMNS").hg(); i++) {
							dmc.yb ("columns", items.w ("COLUMNS").cc (i), i);
						}
					}
					
					if (items.w ("TIMERANGE") != null) {
						dmc.cr ("scannerStartTimestamp", items.w ("TIMERANGE").cc (0));
						dmc.cr ("scannerStopTimestamp", items.w ("TIMERANGE").cc (1));
					}
					
					// Filter text collected by the analyzer is parsed separately, and its Kt form
					// is stored as the scanner filter.
					if (Analyzer.f() != null) {
						RBU filterParser = new RBU ();
						Rcx filter = filterParser.Y (Analyzer.f ());
						
						dmc.cr ("scannerFilter", filter.Kt ());	
					}
				}
			}

			// Any failure from the request is rethrown as a WY under the scan-table code, keeping
			// the original exception as the inner one.
			try {
                J.yS(new RBi(), dmc, this);
			} catch(System.Exception e) {
				throw new WY("ApacheHBaseScanTable", e.Message, e);
			}
		}
	}

}
