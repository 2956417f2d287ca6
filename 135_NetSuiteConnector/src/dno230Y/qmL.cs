/*
 * Fetches consolidated exchange rates, either by placing the query's criteria straight into the
 * filter or by querying one accounting period at a time. When the criteria are empty or start with
 * periodname, an accounting period search runs first and period ids are picked from its results.
 * Each picked id is then put into the filter and fetched with its own call. WriteRows copies every
 * named value of each collected result into an output row.
 */
namespace dno230Y {
	using System;
	/// <summary>
	/// Methods for retrieving consolidated exchange rates per accounting period.
	/// </summary>
	internal class qmL : qmf, Vc, Aey {
		public string GD() {
			return "";
		}
		
		public void FE(hKf request) {
			J(request);

			qqX filter = new qqX();

			qJR query = new qJR();
			query.Y(N);
 
			// Only requests whose Y.l() equals AyG.u are handled; any other request throws a 500
			// error.
			if (Y.l() != AyG.u)
				throw qyc.X("500", "Unsupported request: {0}.", Y.O());
			
			query.u(Y.b().hV().O(), yX.s((cq)request.jU("connection"), null, null, Y.b().Y(), true, true));

			query.s(Y.b().hV().O(), yX.n(request, Y.b().Y()));

			query.v(Y.b());

			query.v();
			string criteria = query.v();

			filter.yi("        <platformCore:consolidatedExchangeRateFilter>\r\n");

			int startYear = 0;
			
			if (!wn.sT(request.wm("startyear")))
				startYear = wn.s(request.wm("startyear"), startYear);
				
			AXI<string> periodIds = new AXI<string>();
				
			// Example: empty criteria select fiscal-year periods, and criteria beginning with
			// periodname select one period by name; any other criteria skip the period search.
			if (wn.sT(criteria) || qqw.W(criteria, 0, 10).Equals("periodname")) {
				string version = qmf.nG(N);
				
				string periodSearch = "<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n  <searchRecord xmlns:platformSearch=\"urn:accounting_{1}.lists.webservices.netsuite.com\" xsi:type=\"platformSearch:{2}\">\r\n  </searchRecord>\r\n</search>";
				periodSearch = string.Format(periodSearch, version, version, "AccountingPeriodSearchAdvanced");
				dhh.PP("query", periodSearch);
				
				C.Clear();
				
				d(new qyy(), c, dhh, this);

				if (wn.sT(criteria)) {
					for (int i = 0; i < C.C(); i++) {
						qeR period = C.l(i);
						string periodName = period.jQ("periodname");
						
						// A period is kept when its name starts with FY and either startYear is 0
						// or the text after the first space, read by wn.s with default 0, is at
						// least startYear. Example: with startyear 2020, FY 2019 is skipped and FY
						// 2021 is kept.
						if (qqw.W(periodName, 0, 2).Equals("FY") && !(startYear != 0 && !(startYear <= wn.s(qqw.t(periodName, periodName.IndexOf(' ') + 1), 0)))) {
							periodIds.Add(period.jQ("searchrow_internalid"));
						}
					}
				} else {
					for (int i = 0; i < C.C(); i++) {
						qeR period = C.l(i);
						// The name is compared, ignoring case, with qqw.t(criteria, 11), and only
						// the first match is kept.
						if (period.jQ("periodname").ToUpper().Equals(qqw.t(criteria, 11).ToUpper())) {
							periodIds.Add(period.jQ("searchrow_internalid"));
							break;
						}
					}
				}
			} else {
				// Other criteria close the filter at once, and a single fetch writes all rows.
				filter.yi(criteria);	   
				filter.yi("\r\n       </platformCore:consolidatedExchangeRateFilter>");
				dhh.PP("consolidatedexchangeratefilter", filter.ToString());
				C.Clear();
				d(new quK(), request, dhh, this);
				WriteRows();
				return;
			}

			// Slot {0} takes each period id in turn. If no period matched, periodIds is empty and
			// no rate request is made.
			filter.yi("        <platformCore:period internalId=\"{0}\" />\r\n       </platformCore:consolidatedExchangeRateFilter>");
			string filterTemplate = filter.ToString();
			foreach (string periodId in periodIds) {
				string periodFilter = string.Format(filterTemplate, periodId);
				
				dhh.PP("consolidatedexchangeratefilter", periodFilter);

				C.Clear();

				d(new quK(), request, dhh, this);

				WriteRows();
			}
		}

		/// <summary>
		/// Writes one output row per result in C, with one NB call for each name returned by yy.
		/// </summary>
		private void WriteRows() {
			for (int i = 0; i < C.C(); i++) {
				qeR result = C.f(i);
				string[] names = result.yy();

				for (int j = 0; j < names.Length; j++) {
					string name = names[j];
					
					c.NB(name, result.jQ(name));
				}
				
				c.yK();
			}
		}

		public void GT(qeR result) {
			C.Add(result);
		}
	}
}
