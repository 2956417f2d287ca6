/*
 * Runs a posting-transaction summary search, pages through its results, and can convert each row's
 * amount into the currency of a chosen subsidiary. Yq configures the request and runs the search.
 * If the server rejects a stale operation id, Yq retries with a fresh one. gc collects the
 * returned rows into dhu. When ConvertToSubsidiary is given, P fills the exchange-rate and
 * subsidiary-currency caches, W stamps original and converted amounts on each row, and i writes
 * the rows out; otherwise i writes them unchanged. Both caches are static and keyed by a
 * login-derived prefix, so every instance shares them.
 */
using System;
using System.Collections.Generic;
using EvdeFenBase;

namespace dno220A {
	/// <summary>
	/// Implements API call to List/GetPostTransactionSummary
	/// Used to retrieve posted amounts per account.
	/// </summary>
	internal class Blq : BMq, Wl, Gi {
		#region ATTRIBUTE DECLARATIONS

		/// <summary>
		/// Zero means no limit. It is set from dhw.M().E() only when that value is positive, and i
		/// compares it against rowIndex.
		/// </summary>
		private int rowLimit = 0;
		/// <summary>
		/// Position of the next row counted across pages, starting at the first row of the
		/// requested page.
		/// </summary>
		private int rowIndex = 0;
		private double versionNumber = Biy.R;
		private string version = "2021_2";
		private string userKey = null;
		/// <summary>
		/// Set after a permission failure in X; later subsidiary currency lookups on this instance
		/// then return at once.
		/// </summary>
		private bool currencyLookupDenied = false;
		/// <summary>
		/// Keyed by login prefix, period, source subsidiary and target subsidiary; only rates with
		/// a nonzero Rate are stored.
		/// </summary>
		private static UEM<string, Blq.ExchangeRate> exchangeRates = new UEM<string, Blq.ExchangeRate>();
		/// <summary>
		/// Maps login prefix plus subsidiary id to that subsidiary's currency id, or to an empty
		/// string when the search gave none.
		/// </summary>
		private static UEM<string, string> subsidiaryCurrencies = new UEM<string, string>();
		/// <summary>
		/// Lock object that P holds while it reads and fills exchangeRates.
		/// </summary>
		private static string cacheLock = "";
        #endregion

        #region OP EXECUTION CALLS

        public string gS() {
			string result = "";

			return result;
		}

		public void Yq(UJv request) {
			A(request);
			// Prefix for the cache keys written by X, built the same way as the username strings
			// in the other methods.
			userKey = dhv.mc("user") + "_" + dhv.mc(Biy.dlk);

			version = BMq.ji(dhv);
			versionNumber = BMq.jG(version);
			// Versions below 2017.2 are raised to 2017_2, and the raised value is stored as
			// nsversion.
			if (versionNumber < 2017.2) {
				version = "2017_2";
				l.tg("nsversion", version);
			}

			BRK builder = new BRK();

			builder.K(dhv);

			// Only the request kind yNW.KQ is accepted; any other raises a 500 error that names
			// the request.
			if(dhw.G() != yNW.KQ) {
				throw BiU.A("500", "Unsupported request: {0}.", dhw.i());
			}

			builder.G(dhw.M().pz().M(), CR.q((lM)request.JH("connection"), null, null, dhw.M().V(), true, true));
			builder.j(dhw.M().pz().M(), CR.M(request, dhw.M().V()));
			builder.V(dhw.M());

			builder.y();
			string filters = builder.y();
			string fields = builder.T();

			this.l.tg("filters", filters);
			// When the builder yields no field list, a default selection is sent: period, account,
			// parent item, item, entity, department, class, location, subsidiary and book.
			this.l.tg("fields", (ap.uW(fields) ? "        <platformCore:period>true</platformCore:period>\r\n        <platformCore:account>true</platformCore:account>\r\n        <platformCore:parentItem>true</platformCore:parentItem>\r\n        <platformCore:item>true</platformCore:item>\r\n        <platformCore:entity>true</platformCore:entity>\r\n        <platformCore:department>true</platformCore:department>\r\n        <platformCore:class>true</platformCore:class>\r\n        <platformCore:location>true</platformCore:location>\r\n        <platformCore:subsidiary>true</platformCore:subsidiary>\r\n        <platformCore:book>true</platformCore:book>\r\n" : fields));

			// The paging token has the form page|operationId. For example, "3|abc" sets
			// operationid to "abc" and pageindex to "3". An empty token means page 1, and a token
			// with no '|' after its first character is used whole as the page.
			string pageIndex = request.Jt("rows@next");
			if (ap.uW(pageIndex)) {
				pageIndex = "1";
			} else if (pageIndex.IndexOf('|') > 0) {
				l.tg("operationid", pageIndex.Substring(pageIndex.IndexOf('|') + 1));
				pageIndex = pageIndex.Substring(0, pageIndex.IndexOf('|'));
			}
			l.tg("pageindex", pageIndex);

			// With a positive row limit, rowIndex starts at the requested page assuming 1000 rows
			// per page; page 3 gives (3 - 1) * 1000 = 2000.
			if(dhw.M().E() > 0) {
				this.rowLimit = dhw.M().E();
				this.rowIndex = (ap.Iu(pageIndex, 0) - 1) * (1000);
			}

			try {
				// Rows arrive through gc into dhu, so dhu is emptied before the search.
				dhu.Clear();
				X(new BoJ(), request, l, this);
			}
			catch (To ex) {
				string message = ap.bd(ex);
				// If the server rejects the operation id and one was supplied, page 1 is fetched
				// without it to get a new id from the first row. The requested page is then
				// fetched again with that id. If page 1 returns no rows, or the error is anything
				// else, the original exception is rethrown.
				if(!ap.uW(message) && message.IndexOf("Invalid getPostingTransactionSummary operation.") > -1 && !ap.uW(l.JD("operationid"))) {
					dhu.Clear();
					l.Ja("operationid");
					l.tg("pageindex", "1");
					X(new BoJ(), request, l, this);
					if(dhu.E() > 0) {
						string operationId = dhu.s(0).JD("operationid");
						l.tg("operationid", operationId);
						l.tg("pageindex", pageIndex);
						dhu.Clear();
						X(new BoJ(), request, l, this);
					}
					else {
						throw ex;
					}
				}
				else {
					throw ex;
				}
			}

			string toSubsidiary = CR.dq(dhw.M().Ol(), "ConvertToSubsidiary");

			if (!ap.uW(toSubsidiary)) {
				G(request, "Attempting to convert to currency " + toSubsidiary + ".", dhv.mc("Logfile"));
                // P and the lookups it triggers clear dhu before each search, so the rows are
                // copied first.
                UGl<UHE> results = CopyList(dhu);
				string rateType = CR.dq(dhw.M().Ol(), "ConvertToRateType");
				// Rates must be cached before W reads them.
				P(results, rateType, toSubsidiary);
				G(request, "Updating amounts for " + results.E() + " results.", dhv.mc("Logfile"));

				UGl<UHE> converted = W(results, toSubsidiary, rateType);

				i(converted, true);
			}
			else {
				G(request, "No ConvertToSubsidiary input, outputting currency as is.", dhv.mc("Logfile"));
				// dhu is replaced rather than cleared, because i can trigger currency lookups that
				// clear dhu while these rows are still being written.
				UGl<UHE> original = dhu;
				dhu = new UGl<UHE>();
				i(original, false);
			}
		}
		#endregion

		#region OVERRIDE BASE FUNCTIONS

		/// <summary>
		/// Appends each row it receives to dhu, which Yq, X and P read as the search results.
		/// </summary>
		public void gc(UHE row) {
			dhu.Add(row);
		}
        #endregion

        #region CURRENCY CONVERSION

        /**
         * Loads subisidary list into static dictionary;
         */
        public void T(UGl<UHE> rows, string subsidiaryId) {
			// Currencies are fetched only for a non-empty subsidiary id that is not yet cached.
			// All the given rows go to X, so every subsidiary they mention is fetched at once.
			if (!ap.uW(subsidiaryId)) {
				string username = dhv.mc("user") + "_" + dhv.mc(Biy.dlk);
				if (!subsidiaryCurrencies.ContainsKey(username + "_" + subsidiaryId)) {
					X(rows);
				}
			}
		}

		/// <summary>
		/// Collects the distinct subsidiary_internalid values of the rows, searches those
		/// subsidiaries in one request, and caches each one's currency. If there are no ids, no
		/// search is made.
		/// </summary>
		public void X(UGl<UHE> rows) {
			if (currencyLookupDenied) {
				return;
			}
            List<string> subsidiaryIds = new List<string>();

			string subsidiaryId = null;
			foreach (UHE row in rows) {
				subsidiaryId = row.JD("subsidiary_internalid");
				if (!ap.uW(subsidiaryId) && !subsidiaryIds.Contains(subsidiaryId)) {
					subsidiaryIds.Add(subsidiaryId);
				}
			}

			Uvf values = new Uvf();
			foreach (string id in subsidiaryIds) {
				values.cw(string.Format("          <platformCore:searchValue platformCore:internalId=\"{0}\"/>\r\n", id));
			}

			if (values.b() > 0) {
				string criteria = "    <platformSearch:criteria>\r\n" +
					"      <platformSearch:basic>\r\n" +
					"        <platformCommon:internalId platformCommon:operator=\"anyOf\">\r\n" +
					values.ToString() +
					"        </platformCommon:internalId>\r\n" +
					"      </platformSearch:basic>\r\n" +
					"    </platformSearch:criteria>\r\n";

				string query = String.Format("<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n" +
					"  <searchRecord xmlns:platformSearch=\"urn:accounting_{1}.lists.webservices.netsuite.com\" xsi:type=\"platformSearch:{2}\">\r\n" +
					"    {3}  </searchRecord>\r\n" +
					"</search>", version, version, "SubsidiarySearchAdvanced", criteria);

				l.tg("query", query);

				dhu.Clear();
				try {
					X(new Bia(), q, l, this);
				} catch(To ex) {
					string convertToCurrency = CR.dq(dhw.M().Ol(), "converttocurrency");
					// A permission violation is tolerated only when there is no converttocurrency
					// input: it is logged and further lookups on this instance stop. Any other
					// failure is rethrown.
					if (ap.uW(convertToCurrency) && ap.bd(ex).StartsWith("Permission Violation")) {
						G(q, ap.bd(ex), dhv.mc("Logfile"));
						currencyLookupDenied = true;
					}
					else {
						throw ex;
					}
				}
				for (int x = 0; x < dhu.E(); x++) {
					UHE row = dhu.s(x);
					
					if (!ap.uW(row.JD("currency_internalid"))) {
						subsidiaryCurrencies.L(userKey + "_" + row.JD("searchrow_internalid"), row.JD("currency_internalid"));
					}
					else {
						// A subsidiary without a currency is cached as an empty string, so it
						// counts as known and T does not search it again.
						subsidiaryCurrencies.L(userKey + "_" + row.JD("searchrow_internalid"), "");
					}
				}
			}
		}
        
        /// <summary>
        /// Fetches consolidated exchange rates for every uncached pair of period and source
        /// subsidiary in rows. It then resolves source and target currencies and stores the rates
        /// for W.
        /// </summary>
        public void P(UGl<UHE> rows, string rateType, string toSubsidiary) {
			string username = dhv.mc("user") + "_" + dhv.mc(Biy.dlk);
			lock (cacheLock) {
				UEM<string, Blq.ExchangeRate> pending = new UEM<string, Blq.ExchangeRate>();

				//Build unique subsidiary/period list to retrieve rates for
				for (int x = 0; x < rows.E(); x++) {
					UHE row = rows.s(x);
					string subsidiaryId = row.JD("subsidiary_internalid");
					string periodId = row.JD("period_internalid");
					// Rows missing a period or subsidiary are skipped, as are rows already in the
					// target subsidiary and keys already cached or pending. For example, prefix
					// "U_K", period 12, subsidiary 3 and target 1 give the key "U_K_12_3_1".
					if (!ap.uW(periodId) && !ap.uW(subsidiaryId)) {
						string key = username + "_" + periodId + "_" + subsidiaryId + "_" + toSubsidiary;
						if (!toSubsidiary.Equals(subsidiaryId) && !exchangeRates.ContainsKey(key) && !pending.Contains(key)) {
							pending.L(key, new ExchangeRate(periodId, subsidiaryId, toSubsidiary));
						}
					}
				}

				// With nothing pending, no search is made.
				if (pending.X() > 0) {
					yXR<string> periods = new yXR<string>();
					yXR<string> toSubsidiaries = new yXR<string>();
					yXR<string> fromSubsidiaries = new yXR<string>();

					UGi keys = pending.d();
					while (keys.Fq()) {
						ExchangeRate rate = pending.E((string)keys.FD());
						if (!periods.Contains(rate.Period)) {
							periods.Add(rate.Period);
						}
						if (!rate.FromSubsidiary.Equals(rate.ToSubsidiary)) {
							if (!toSubsidiaries.Contains(rate.ToSubsidiary)) {
								toSubsidiaries.Add(rate.ToSubsidiary);
							}
							if (!fromSubsidiaries.Contains(rate.FromSubsidiary)) {
								fromSubsidiaries.Add(rate.FromSubsidiary);
							}
						}
						else {
							rate.Rate = 1;
						}
					}

					// Each distinct period, target and source becomes an anyOf value, so one
					// search covers every combination. Result rows that match no pending key are
					// ignored below.
					Uvf periodValues = new Uvf();
					UGH<string> values = periods.M();
					try {
						while (values.MoveNext()) {
							periodValues.cw("\r\n          " + String.Format("<platformCore:searchValue platformCore:internalId=\"{0}\"></platformCore:searchValue>", values.Current));
						}
					} finally {
						if (values != null) {
							((IDisposable)values).Dispose();
						}
					}
					Uvf toValues = new Uvf();
					values = toSubsidiaries.M();
					try {
						while (values.MoveNext()) {
							toValues.cw("\r\n          " + String.Format("<platformCore:searchValue platformCore:internalId=\"{0}\"></platformCore:searchValue>", values.Current));
						}
					} finally {
						if (values != null) {
							((IDisposable)values).Dispose();
						}
					}
					Uvf fromValues = new Uvf();
					values = fromSubsidiaries.M();
					try {
						while (values.MoveNext()) {
							fromValues.cw("\r\n          " + String.Format("<platformCore:searchValue platformCore:internalId=\"{0}\"></platformCore:searchValue>", values.Current));
						}
					} finally {
						if (values != null) {
							((IDisposable)values).Dispose();
						}
					}

					string criteria = "    <platformSearch:criteria>\r\n" +
						"      <platformSearch:basic>\r\n" +
						"        <platformCommon:toSubsidiary platformCommon:operator=\"anyOf\">" + toValues.ToString() + "\r\n" +
						"        </platformCommon:toSubsidiary>\r\n" +
						"        <platformCommon:fromSubsidiary platformCommon:operator=\"anyOf\">" + fromValues.ToString() + "\r\n" +
						"        </platformCommon:fromSubsidiary>\r\n" +
						"        <platformCommon:period platformCommon:operator=\"anyOf\">" + periodValues.ToString() + "\r\n" +
						"        </platformCommon:period>\r\n" +
						"      </platformSearch:basic>\r\n" +
						"    </platformSearch:criteria>\r\n";

					string query = String.Format("<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n" +
						"  <searchRecord xmlns:platformSearch=\"urn:accounting_{1}.lists.webservices.netsuite.com\" xsi:type=\"platformSearch:{2}\">\r\n" +
						"    {3}  </searchRecord>\r\n" +
						"</search>", version, version, "ConsolidatedExchangeRateSearchAdvanced", criteria);

					l.tg("query", query);
					dhu.Clear();
					X(new Bia(), q, l, this);

					string periodId = null;
					for (int x = 0; x < dhu.E(); x++) {
						UHE row = dhu.s(x);
						// Result rows are matched back to pending entries by postingPeriod and
						// fromsubsidiary. A rateType matching "average" or "historical" picks that
						// column; anything else, including empty, picks currentrate.
						periodId = row.JD("postingPeriod");
						string fromSubsidiary = row.JD("fromsubsidiary");
						string key = username + "_" + periodId + "_" + fromSubsidiary + "_" + toSubsidiary;
						if (pending.ContainsKey(key)) {
							ExchangeRate rate = pending.E(key);
							if (!ap.uW(rateType) && ap.IO(rateType, "average")) {
								rate.Rate = ap.IT(row.JD("averagerate"), 1);
							}
							else if (!ap.uW(rateType) && ap.IO(rateType, "historical")) {
								rate.Rate = ap.IT(row.JD("historicalrate"), 1);
							}
							else {
								rate.Rate = ap.IT(row.JD("currentrate"), 1);
							}
						}
					}

					// Cached currencies are applied now. Subsidiaries still without one are
					// gathered once each for a single subsidiary search.
					yXR<string> missing = new yXR<string>();

					keys = pending.d();
					while (keys.Fq()) {
						ExchangeRate rate = pending.E((string)keys.FD());
						if (subsidiaryCurrencies.ContainsKey(username + "_" + rate.FromSubsidiary)) {
							rate.FromCurrency = subsidiaryCurrencies.E(username + "_" + rate.FromSubsidiary);
						}
						else if (!missing.Contains(rate.FromSubsidiary)) {
							missing.Add(rate.FromSubsidiary);
						}
						if (subsidiaryCurrencies.ContainsKey(username + "_" + rate.ToSubsidiary)) {
							rate.ToCurrency = subsidiaryCurrencies.E(username + "_" + rate.ToSubsidiary);
						}
						else if (!missing.Contains(rate.ToSubsidiary)) {
							missing.Add(rate.ToSubsidiary);
						}
					}

					if (missing.pu() > 0) {
						Uvf missingValues = new Uvf();
						values = missing.M();
						try {
							while (values.MoveNext()) {
								missingValues.cw(String.Format("          <platformCore:searchValue platformCore:internalId=\"{0}\"/>\r\n", values.Current));
							}
						} finally {
							if (values != null) {
								((IDisposable)values).Dispose();
							}
						}

						string subsidiaryCriteria = "    <platformSearch:criteria>\r\n" +
							"      <platformSearch:basic>\r\n" +
							"        <platformCommon:internalId platformCommon:operator=\"anyOf\">\r\n" +
							missingValues.ToString() +
							"        </platformCommon:internalId>\r\n" +
							"      </platformSearch:basic>\r\n" +
							"    </platformSearch:criteria>\r\n";

						string subsidiaryQuery = String.Format("<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n" +
							"  <searchRecord xmlns:platformSearch=\"urn:accounting_{1}.lists.webservices.netsuite.com\" xsi:type=\"platformSearch:{2}\">\r\n" +
							"    {3}  </searchRecord>\r\n" +
							"</search>", version, version, "SubsidiarySearchAdvanced", subsidiaryCriteria);

						l.tg("query", subsidiaryQuery);
						dhu.Clear();
						X(new Bia(), q, l, this);
						for (int x = 0; x < dhu.E(); x++) {
							UHE row = dhu.s(x);
							subsidiaryCurrencies.L(username + "_" + row.JD("searchrow_internalid"), row.JD("currency_internalid"));
						}
					}

					// Currencies are applied again so that subsidiaries found by the second search
					// are filled in.
					keys = pending.d();
					while (keys.Fq()) {
						ExchangeRate rate = pending.E((string)keys.FD());
						if (subsidiaryCurrencies.ContainsKey(username + "_" + rate.FromSubsidiary)) {
							rate.FromCurrency = subsidiaryCurrencies.E(username + "_" + rate.FromSubsidiary);
						}
						if (subsidiaryCurrencies.ContainsKey(username + "_" + rate.ToSubsidiary)) {
							rate.ToCurrency = subsidiaryCurrencies.E(username + "_" + rate.ToSubsidiary);
						}
						// Not cached when no rate row came back, so such rows keep their amount.
						if (rate.Rate != 0) {
							exchangeRates.L(username + "_" + rate.Period + "_" + rate.FromSubsidiary + "_" + rate.ToSubsidiary, rate);
						}
					}
				}
			}
		}

		/// <summary>
		/// Annotates each row in place with original and converted amounts, currencies, target
		/// subsidiary and rate type, and returns the same row objects in a new list.
		/// </summary>
		public UGl<UHE> W(UGl<UHE> rows, string toSubsidiary, string rateType) {
			string username = dhv.mc("user") + "_" + dhv.mc(Biy.dlk);
			UGl<UHE> converted = new UGl<UHE>(rows.E());
			for (int x = 0; x < rows.E(); x++) {
				UHE row = rows.s(x);
				string subsidiaryId = row.JD("subsidiary_internalid");
				string periodId = row.JD("period_internalid");
				double amount = ap.IT(row.JD("amount"), 0);
				ExchangeRate rate = exchangeRates.E(username + "_" + periodId + "_" + subsidiaryId + "_" + toSubsidiary);

				if (rate != null) {
					row.tg("originalamount", string.Empty + amount);
					// The converted amount is the amount times the cached rate, so 100 at a rate
					// of 1.25 gives 125. An empty rate type is reported as Current.
					row.tg("convertedamount", string.Empty + ((amount != 0) ? amount * rate.Rate : 0));
					row.tg("originalcurrency", rate.FromCurrency);
					row.tg("convertedcurrency", rate.ToCurrency);
					row.tg("converttosubsidiary", rate.ToSubsidiary);
					row.tg("converttoratetype", ap.uW(rateType) && !ap.uW(rate.ToSubsidiary) ? "Current" : rateType);
				}
				else {
					// Without a cached rate the amount passes through unchanged. Both currency
					// columns get the target subsidiary's currency when it can be found.
					row.tg("originalamount", string.Empty + amount);
					row.tg("convertedamount", string.Empty + amount);
					row.tg("converttosubsidiary", toSubsidiary);
					row.tg("converttoratetype", ap.uW(rateType) && !ap.uW(toSubsidiary) ? "Current" : rateType);
					if (!ap.uW(toSubsidiary)) {
						T(dhu, toSubsidiary);
						if (subsidiaryCurrencies.ContainsKey(username + "_" + toSubsidiary)) {
							string currency = subsidiaryCurrencies.E(username + "_" + toSubsidiary);
							row.tg("originalcurrency", currency);
							row.tg("convertedcurrency", currency);
						}
					}
				}
				converted.Add(row);
			}

			return converted;
		}
        #endregion

        #region OUTPUTTING RESULTS

        /// <summary>
        /// Passes every value of every column of each row to q.Bl along with the value's index. For
        /// unconverted rows it also adds originalamount and the source subsidiary's currency.
        /// </summary>
        public void i(UGl<UHE> rows, bool converted) {
			string username = dhv.mc("user") + "_" + dhv.mc(Biy.dlk);
			if(converted) {
				G(q, "Outputting results with converted currency.", dhv.mc("Logfile"));
			}
			else {
				G(q, "Outputting results as is. Currency was not converted.", dhv.mc("Logfile"));
			}

			for(int x = 0; x < rows.E(); x++) {
				UHE row = rows.s(x);
				string[] columns = row.JS("*");

				for(int y = 0; y < columns.Length; y++) {
					string outputName = columns[y];
					string column = columns[y];
					for(int v = 0; v < row.Jq(column); v++) {
						q.Bl(outputName, row.tY(column, v), v);
					}
				}

				if(!converted) {
					string subsidiaryId = row.JD("subsidiary_internalid");
					q.ne("originalamount", row.JD("amount"));

					if (!ap.uW(subsidiaryId)) {
						T(rows, subsidiaryId);
						if (subsidiaryCurrencies.ContainsKey(username + "_" + subsidiaryId)) {
							q.ne("originalcurrency", subsidiaryCurrencies.E(username + "_" + subsidiaryId));
						}
					}
				}


				// Rows are written only while rowIndex is below a nonzero rowLimit, and rowIndex
				// advances even for rows not written. A row carries the paging token only if it
				// has a pageindex and is not the last row allowed. With rowLimit 5 and rowIndex
				// starting at 0, rows 0 to 4 are written and rows 0 to 3 carry rows@next.
				if (this.rowLimit == 0 || rowIndex < this.rowLimit) {
					if (!ap.uW(row.JD("pageindex")) && (this.rowLimit == 0 || rowIndex < this.rowLimit - 1)) {
						string nextPage = row.JD("pageindex");
						string operationId = row.JD("operationid");
						// The token is either the page alone or page|operationId, which is the
						// form Yq splits on the next request.
						q.ne("rows@next", nextPage + (ap.uW(operationId) ? "" : "|" + operationId));
					}
					q.Fx();
				}
				rowIndex++;
			}

		}
    #endregion

    #region HELPER FUNCTIONS

    /// <summary>
    /// The list is new but holds the same row objects.
    /// </summary>
    private UGl<UHE> CopyList(UGl<UHE> source) {
			UGl<UHE> copy = new UGl<UHE>(source.E());
			for (int x = 0; x < source.E(); x++) {
				copy.Add(source.s(x));
			}
			return copy;
		}

		/// <summary>
		/// One cached rate per login, period, source and target subsidiary; Rate stays 0 until a search
		/// result sets it, and is 1 when source and target match.
		/// </summary>
		internal sealed class ExchangeRate {
			public string FromSubsidiary = "";
			public string FromCurrency = "";
			public string ToSubsidiary = "";
			public string ToCurrency = "";
			public string Period = "";
			public double Rate = 0;

			public ExchangeRate(string period, string fromSubsidiary, string toSubsidiary) {
				this.Period = period;
				this.FromSubsidiary = fromSubsidiary;
				this.ToSubsidiary = toSubsidiary;
			}
		}
        #endregion
    }
}
