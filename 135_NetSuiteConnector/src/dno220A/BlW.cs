/*
 * Runs a search driven by the searchtype input and writes out each result row with that search
 * type added. Yq stores the input and starts the search with BoH, and gc handles each returned
 * row.
 */
using System.Web.Services.Protocols;
using EvdeFenBase;
namespace dno220A {
	internal class BlW : BMq, Wl, Gi {
		#region ATTRIBUTE DECLARATIONS

		internal string searchType = null;
        #endregion

        #region OPERATION EXECUTION
        public string gS() {
			string result = "";
			return result;
		}

		public void Yq(UJv request) {
			A(request);
			searchType = CR.dq(dhw.M().Ol(), "searchtype");
			if (!ap.uW(searchType)) {
				l.tg("searchtype", searchType);
			}
			X(new BoH(), request, l, this);
		}
        #endregion

        #region OVERRIDE BASE FUNCTIONS

        public void gc(UHE row) {
			// Rows without an internalid take it from recordref_internalid.
			if (!row.Fe().ContainsKey("internalid")) {
				UGq record = (UGq)row.Fe();
				record.P("internalid", record.b("recordref_internalid"));
			}
			q.cz().ck(true);
			q.cz().cl(row.Fe());
			q.cz().cx(row.Fp());
			q.ne("searchtype", searchType);
			q.Fx();
		}

        #endregion

    }
}
