/*
 * Runs a paged posting-transaction summary request and can convert its amounts into the currency
 * of a chosen subsidiary. FE builds the filters, fields and page cursor, then runs the request so
 * that returned rows collect in C through GT. It then either passes the rows through, or calls e
 * to load exchange rates, u to convert each row and W to write output rows with a rows@next
 * cursor. Exchange rates and subsidiary currencies are kept in static caches keyed by user and
 * account, so later instances reuse earlier lookups. Every helper query clears and refills C, so
 * result rows are moved out of C before any lookup runs.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Timers;
using System.Security.Cryptography;

namespace dno230Y
{
    internal class qJf : qmf, Vc, Aey
    {
        /// <summary>
        /// Row limit taken from Y.b().p() in FE; 0 means no limit, and W emits rows only while
        /// m_iRow is below it.
        /// </summary>
        private int m_iTop = 0;
        /// <summary>
        /// Running row count across pages; FE seeds it from the page number so the limit in m_iTop
        /// also counts rows from earlier pages.
        /// </summary>
        private int m_iRow = 0;
        private double m_dVersionNum = qyP.p;
        /// <summary>
        /// Version string placed in the search namespaces of the subsidiary and exchange-rate
        /// queries; FE overwrites it from the connection's version.
        /// </summary>
        private String m_sVersion = "2021_2"; 
        /// <summary>
        /// User and account prefix that W(qhu) uses as the start of subsidiary currency cache keys;
        /// FE sets it.
        /// </summary>
        private string m_sPrefix = null;
        /// <summary>
        /// Set only when a subsidiary lookup fails with a permission violation; once true, W(qhu)
        /// skips every further currency lookup for this instance.
        /// </summary>
        private bool m_oParametersDone = false;


        public qJf()
        {
        }

        public String GD()
        {
            String sErrorMessage = "";
            return sErrorMessage;
        }
        public void FE(hKf f)
        {

            // J runs before any of the base members N, Y or dhh are read below.
            J(f);

            //These are required to identify values even if there are the same since requests are grouped into 1.

            m_sPrefix = base.N.oG("user") + "_" + base.N.oG(qyP.T);

            m_dVersionNum = qmf.nG(base.N);

            m_sVersion = qmf.nS(m_dVersionNum);

            // Versions below 2017.2 are raised to 2017_2, both for the lookup namespaces and for
            // the nsversion request value; e.g. 2016.1 becomes 2017_2.
            if (m_dVersionNum < 2017.2)
            {
                m_sVersion = "2017_2";

                dhh.PP("nsversion", m_sVersion);
            }

            qJR qQR = new qJR();

            qQR.Y(base.N);

            // Only requests of kind AyG.d are handled; any other kind fails with a 500 error
            // naming the request.
            if (Y.l() != AyG.d)
            {
                throw qyc.X("500", "Unsupported request: {0}.", Y.O());
            }

            // qQR gets the connection-derived values, the input-derived values and the query
            // before its filter and field XML is read.
            qQR.u(Y.b().hV().O(), yX.s((cq)f.jU("connection"), null, null, Y.b().Y(), true, true));
            qQR.s(Y.b().hV().O(), yX.n(f, Y.b().Y()));
            qQR.W(Y.b());
            qQR.v();

            string sFilters = qQR.v();
            string sFields = qQR.W();

            dhh.PP("filters", sFilters);
            // When no fields are selected, a fixed set of ten summary columns is requested
            // instead.
            dhh.PP("fields", string.IsNullOrEmpty(sFields) ? @"        <platformCore:period>true</platformCore:period>
        <platformCore:account>true</platformCore:account>
        <platformCore:parentItem>true</platformCore:parentItem>
        <platformCore:item>true</platformCore:item>
        <platformCore:entity>true</platformCore:entity>
        <platformCore:department>true</platformCore:department>
        <platformCore:class>true</platformCore:class>
        <platformCore:location>true</platformCore:location>
        <platformCore:subsidiary>true</platformCore:subsidiary>
        <platformCore:book>true</platformCore:book>
" : sFields);

            // The cursor is a page number, optionally followed by '|' and an operation id, as W
            // writes it; e.g. "3|abc" sends operationid abc and pageindex 3. An empty cursor
            // starts at page 1, and a cursor beginning with '|' is not split because the index
            // must be above 0.
            string sCursor = f.wm("rows@next");

            if (String.IsNullOrEmpty(sCursor))
            {
                sCursor = "1";
            }
            else if (sCursor.IndexOf('|') > 0)
            {
                dhh.PP("operationid", sCursor.Substring(sCursor.IndexOf('|') + 1));
                sCursor = sCursor.Substring(0, sCursor.IndexOf('|'));
            }
            dhh.PP("pageindex", sCursor);

            // With a row limit, m_iRow starts at 1000 per earlier page, so the limit spans all
            // pages; e.g. page 3 gives (3 - 1) * 1000 = 2000.
            if (Y.b().p() > 0)
            {
                m_iTop = Y.b().p();
                m_iRow = (wn.s(sCursor, 0) - 1) * 1000;
            }

            qhu<qeR> tblResults = null;
            try
            {
                // C must start empty because GT appends each returned row to it.
                C.Clear();

                d(new qyt(), f, dhh, this);
            }
            catch (DD e)
            {
                string sMessage = wn.gC(e);
                //stale operation id call to get new one
                if (!String.IsNullOrEmpty(sMessage) && (sMessage.IndexOf("Invalid getPostingTransactionSummary operation.") > -1) && !String.IsNullOrEmpty(dhh.jQ("operationid"))) 
                {
                    // A stale operation id is recovered once: the request reruns at page 1 without
                    // an id to obtain a fresh one, and any other error rethrows.
                    C.Clear();
                    dhh.jK("operationid");
                    dhh.PP("pageindex", "1");
                    d(new qyt(), f, dhh, this);

                    if (C.C() > 0)
                    {
                        // The first returned row supplies the fresh id, and the request reruns at
                        // the cursor's page with it; if the page-1 rerun returns no rows, the
                        // original error is rethrown.
                        string sOperationid = C.l(0).jQ("operationid");

                        dhh.PP("operationid", sOperationid);
                        dhh.PP("pageindex", sCursor);
                        C.Clear();
                        d(new qyt(), f, dhh, this);
                    }
                    else
                    {
                        throw;
                    }
                }
                else
                {
                    throw;
                }
            }

            // A non-empty ConvertToSubsidiary value selects conversion; the rate and currency
            // lookups below clear C, so the rows are copied out of it first.
            string sConvertToSubsidiary = yX.GG(Y.b().hm(), "ConvertToSubsidiary");

            if (!String.IsNullOrEmpty(sConvertToSubsidiary))
            {
                s(f, "Attempting to convert to currency " + sConvertToSubsidiary + ".", base.N.oG("Logfile"));

                tblResults = CopyRows(C);

                string sConvertToRateType = yX.GG(Y.b().hm(), "ConvertToRateType");

                // Loads missing rates and currencies into the static caches before u reads them
                // row by row.
                e(tblResults, sConvertToRateType, sConvertToSubsidiary);

                s(f, "Updating amounts for " + tblResults.C() + " results.", base.N.oG("Logfile"));

                qhu<qeR> tblUpdatedResults = u(tblResults, sConvertToSubsidiary, sConvertToRateType);

                W(tblUpdatedResults, true);
            }
            else
            {
                //Convert currency wasn't sepcified. Ouput values as is.
                s(f, "No ConvertToSubsidiary input, outputting currency as is.", base.N.oG("Logfile"));

                // C is replaced before output because W may run a subsidiary currency lookup that
                // clears C, which would empty this list while it is being written.
                qhu<qeR> tblResults2 = C;

                C = new qhu<qeR>();

                W(tblResults2, false);
            }
                

        }

        //retrieves currency by subsidiary id
        public void s(qhu<qeR> f, string i)
        {
            // A lookup runs only when i is not yet cached. The query in W covers the
            // subsidiary_internalid values of f's rows, not i itself, so i is filled only if one
            // of those rows carries it.
            if (!String.IsNullOrEmpty(i))
            {
                string sPrefix = base.N.oG("user") + "_" + base.N.oG(qyP.T);

                if (!s_oSubsidiaryCurrencies.ContainsKey(sPrefix + "_" + i))
                {

                    W(f);

                }
            }
        }
        //memoized function to retreive and save currency by subsidiary id
        public void W(qhu<qeR> f)
        {
            // After a permission violation this lookup is skipped for the rest of the instance's
            // life, so callers then find no cached currency for new subsidiaries.
            if (m_oParametersDone)
            {
                return;
            }
            // Distinct non-empty subsidiary ids from f form the anyOf list; when there are none,
            // no query is sent.
            qhu<string> subIDs = new qhu<string>();

            string subID = null;

            foreach (qeR r in f)
            {
                subID = r.jQ("subsidiary_internalid");

                if (!String.IsNullOrEmpty(subID) && !subIDs.Contains(subID))
                {
                    subIDs.Add(subID);
                }

            }

            qqX contentBuilder = new qqX();

            foreach (string subId in subIDs)
            {
                contentBuilder.yi(String.Format(@"          <platformCore:searchValue platformCore:internalId=""{0}""/>
", subId));
            }

            if (contentBuilder.b() > 0)
            {

                string search_criteria = @"    <platformSearch:criteria>
      <platformSearch:basic>
        <platformCommon:internalId platformCommon:operator=""anyOf"">
" + contentBuilder.ToString() + @"        </platformCommon:internalId>
      </platformSearch:basic>
    </platformSearch:criteria>
";

                string sQuery = wn.cJ(@"<search xmlns=""urn:messages_{0}.platform.webservices.netsuite.com"">
  <searchRecord xmlns:platformSearch=""urn:accounting_{1}.lists.webservices.netsuite.com"" xsi:type=""platformSearch:{2}"">
    {3}  </searchRecord>
</search>", m_sVersion, m_sVersion, "SubsidiarySearchAdvanced", search_criteria);

                dhh.PP("query", sQuery);

                // Response rows land in C via GT and replace whatever C held before.
                C.Clear();
                try
                {
                    d(new qyy(), c, dhh, this);
                }
                catch (DD e)
                {
                    // A permission violation is tolerated only when no converttocurrency input was
                    // given: it is logged and further lookups are switched off, while every other
                    // error propagates.
                    string convRateType = yX.GG(Y.b().hm(), "converttocurrency");
                    if (String.IsNullOrEmpty(convRateType) && wn.gC(e).StartsWith("Permission Violation"))
                    {
                        s(c, wn.gC(e), base.N.oG("Logfile"));

                        m_oParametersDone = true;
                    }
                    else
                    {
                        throw;
                    }

                }

                // Subsidiaries without a currency are cached as an empty string, so ContainsKey
                // becomes true and s does not query them again.
                for (int idx = 0; idx < C.C(); idx++)
                {
                    qeR r = C.l(idx);

                    if (!String.IsNullOrEmpty(r.jQ("currency_internalid")))
                    {
                        s_oSubsidiaryCurrencies.H(m_sPrefix + "_" + r.jQ("searchrow_internalid"), r.jQ("currency_internalid"));
                    }
                    else
                    {
                        s_oSubsidiaryCurrencies.H(m_sPrefix + "_" + r.jQ("searchrow_internalid"), "");
                    }
                }
            }
        }

        //For Memoized data.
        private static hXJ<string, qJf.ExchangeRateEntry> s_oExchangeRates = new hXJ<string, qJf.ExchangeRateEntry>();
        /// <summary>
        /// Subsidiary currency ids keyed by user_account_subsidiary; shared by all instances and
        /// filled by W(qhu) and e.
        /// </summary>
        private static hXJ<string, string> s_oSubsidiaryCurrencies = new hXJ<string, string>();
        
        /// <summary>
        /// Lock object that e holds while it reads and fills both caches.
        /// </summary>
        private static string s_oLock = "";

        //retreives exchange rates based on subisidiary ids and period ids
        public void e(qhu<qeR> data, string rateType, string convertToSubsidiary)
        {
            // Pending keys are "user_account_period_subsidiary"; rate cache keys add the target
            // subsidiary. The caches are shared across instances but kept apart per user and
            // account.
            string sPrefix = base.N.oG("user") + "_" + base.N.oG(qyP.T);

            //criteria filtering should contain list of all consolidated exchange rates by combinations of subsidiaries and periods.

            hXJ<string, qJf.ExchangeRateEntry> to_combinations = new hXJ<string, qJf.ExchangeRateEntry>();

            // Held for the whole method, so another call to e waits until this one has finished
            // all of its lookups.
            lock (s_oLock)
            {
                // Rows that lack a period or a subsidiary get no combination, and u later passes
                // them through unconverted.
                for (int idx = 0; idx < data.C(); idx++)
                {
                    qeR r = data.l(idx);
                    string subsidiary = r.jQ("subsidiary_internalid");
                    string period = r.jQ("period_internalid");

                    if (!(String.IsNullOrEmpty(period) || String.IsNullOrEmpty(subsidiary)))
                    {
                        string sCombination = sPrefix + "_" + period + "_" + subsidiary;

                        //if sub to sub first leg then skip, it's the same. Sub to sub then second leg should proceed, sub to sub won't find anything.
                        //if the combination of sub and period already exists from a previous request in this session we don't need to calculate it it wills till be available. 
                        if (!(convertToSubsidiary.Equals(subsidiary) || s_oExchangeRates.ContainsKey(sCombination + "_" + convertToSubsidiary) || to_combinations.Contains(sCombination)))
                        {
                            to_combinations.H(sCombination, new ExchangeRateEntry(period, subsidiary, convertToSubsidiary));
                        }
                    }
                }

                // When there are no new combinations, no query is sent and the cached entries
                // serve u.
                if (to_combinations.a() > 0)
                {
                    // Three distinct lists feed the anyOf criteria below: periods, source
                    // subsidiaries and target subsidiaries.
                    AXI<string> subQueue = new AXI<string>();

                    AXI<string> fromSubQueue = new AXI<string>();

                    AXI<string> toSubQueue = new AXI<string>();

                    qhI keys = to_combinations.f();
                    while (keys.TG())
                    {
                        qJf.ExchangeRateEntry aRow = to_combinations.M((string)keys.TF());

                        if (!subQueue.Contains(aRow.Period))
                        {
                            subQueue.Add(aRow.Period);
                        }
                        if (!aRow.Subsidiary.Equals(aRow.ToSubsidiary))
                        {
                            if (!toSubQueue.Contains(aRow.ToSubsidiary))
                            {
                                toSubQueue.Add(aRow.ToSubsidiary);
                            }
                            if (!fromSubQueue.Contains(aRow.Subsidiary))
                            {
                                fromSubQueue.Add(aRow.Subsidiary);
                            }
                        }
                        else
                        {
                            aRow.Rate = 1;
                        }
                    }

                    qqX subQueryContent = new qqX();
                    foreach (string sub in subQueue)
                    {
                        subQueryContent.yi(@"
          <platformCore:searchValue platformCore:internalId=""" + sub + @"""></platformCore:searchValue>");
                    }

                    qqX fromSubQueryContent = new qqX();
                    foreach (string sub in fromSubQueue)
                    {
                        fromSubQueryContent.yi(@"
          <platformCore:searchValue platformCore:internalId=""" + sub + @"""></platformCore:searchValue>");
                    }

                    qqX toSubQueryContent = new qqX();
                    foreach (string sub in toSubQueue)
                    {
                        toSubQueryContent.yi(@"
          <platformCore:searchValue platformCore:internalId=""" + sub + @"""></platformCore:searchValue>");
                    }

                    //Only the currency of the relevant subsidiaries. Not actual conversion because we only need to multiply by the conversion rate.
                    string search_criteria = @"    <platformSearch:criteria>
      <platformSearch:basic>
        <platformCommon:toSubsidiary platformCommon:operator=""anyOf"">" + toSubQueryContent.ToString() + @"
        </platformCommon:toSubsidiary>
        <platformCommon:fromSubsidiary platformCommon:operator=""anyOf"">" + fromSubQueryContent.ToString() + @"
        </platformCommon:fromSubsidiary>
        <platformCommon:period platformCommon:operator=""anyOf"">" + subQueryContent.ToString() + @"
        </platformCommon:period>
      </platformSearch:basic>
    </platformSearch:criteria>
";

                    string sQuery = wn.cJ(@"<search xmlns=""urn:messages_{0}.platform.webservices.netsuite.com"">
  <searchRecord xmlns:platformSearch=""urn:accounting_{1}.lists.webservices.netsuite.com"" xsi:type=""platformSearch:{2}"">
    {3}  </searchRecord>
</search>", m_sVersion, m_sVersion, "ConsolidatedExchangeRateSearchAdvanced", search_criteria);

                    dhh.PP("query", sQuery);

                    C.Clear();
                    // One search covers every period and source pair in the product of the lists,
                    // which can include pairs that were not asked for; the key check below ignores
                    // those.
                    d(new qyy(), c, dhh, this);

                    //sets memorized values
                    for (int idx = 0; idx < C.C(); idx++)
                    {
                        qeR exchangeRate = C.l(idx);
                        // The key is built from the postingPeriod value and then the
                        // fromsubsidiary value, matching the period-then-subsidiary order of the
                        // combination keys; the target is not part of the key, because one call
                        // has a single target.
                        string subsidiary = exchangeRate.jQ("postingPeriod");
                        string period = exchangeRate.jQ("fromsubsidiary");


                        if (to_combinations.ContainsKey(sPrefix + "_" + subsidiary + "_" + period))
                        {
                            ExchangeRateEntry curVal = to_combinations.M(sPrefix + "_" + subsidiary + "_" + period);

                            // Rate type matching is exact and case-sensitive, so anything other
                            // than average or historical, including an empty value, uses
                            // currentrate.
                            if (!String.IsNullOrEmpty(rateType) && String.Equals(rateType, "average"))
                            {
                                curVal.Rate = wn.v(exchangeRate.jQ("averagerate"), 1);
                            }
                            else if (!String.IsNullOrEmpty(rateType) && String.Equals(rateType, "historical"))
                            {
                                curVal.Rate = wn.v(exchangeRate.jQ("historicalrate"), 1);
                            }
                            else
                            {
                                curVal.Rate = wn.v(exchangeRate.jQ("currentrate"), 1);
                            }
                        }
                    }

                    // Source or target subsidiaries whose currency is not cached are collected for
                    // a single batch lookup.
                    AXI<string> subCurrQueue = new AXI<string>();

                    //set all currency the mapped subsidiary in memorzed object
                    keys = to_combinations.f();
                    while (keys.TG())
                    {
                        qJf.ExchangeRateEntry aRow = to_combinations.M((string)keys.TF());

                        if (s_oSubsidiaryCurrencies.ContainsKey(sPrefix + "_" + aRow.Subsidiary))
                        {
                            aRow.FromCurrency = s_oSubsidiaryCurrencies.M(sPrefix + "_" + aRow.Subsidiary);
                        }
                        else
                        {
                            if (!subCurrQueue.Contains(aRow.Subsidiary))
                            {
                                subCurrQueue.Add(aRow.Subsidiary);
                            }
                        }

                        if (s_oSubsidiaryCurrencies.ContainsKey(sPrefix + "_" + aRow.ToSubsidiary))
                        {
                            aRow.ToCurrency = s_oSubsidiaryCurrencies.M(sPrefix + "_" + aRow.ToSubsidiary);
                        }
                        else
                        {
                            if (!subCurrQueue.Contains(aRow.ToSubsidiary))
                            {
                                subCurrQueue.Add(aRow.ToSubsidiary);
                            }
                        }
                    }

                    //retreive missing currency.

                    if (subCurrQueue.hw() > 0)
                    {
                        qqX content = new qqX();

                        //currency retrieval loop.
                        foreach (string aSub in subCurrQueue)
                        {
                            content.yi(string.Format(@"          <platformCore:searchValue platformCore:internalId=""{0}""/>
", aSub));
                        }

                        search_criteria = @"    <platformSearch:criteria>
      <platformSearch:basic>
        <platformCommon:internalId platformCommon:operator=""anyOf"">
" + content.ToString() + @"        </platformCommon:internalId>
      </platformSearch:basic>
    </platformSearch:criteria>
";

                        sQuery = wn.cJ(@"<search xmlns=""urn:messages_{0}.platform.webservices.netsuite.com"">
  <searchRecord xmlns:platformSearch=""urn:accounting_{1}.lists.webservices.netsuite.com"" xsi:type=""platformSearch:{2}"">
    {3}  </searchRecord>
</search>", m_sVersion, m_sVersion, "SubsidiarySearchAdvanced", search_criteria);

                        dhh.PP("query", sQuery);

                        C.Clear();
                        d(new qyy(), c, dhh, this);

                        for(int idx = 0; idx < C.C(); idx++)
                        {
                            qeR r = C.l(idx);

                            // Results go into the shared cache under this user and account prefix,
                            // so later calls, and W, skip these subsidiaries.
                            s_oSubsidiaryCurrencies.H(sPrefix + "_" + r.jQ("searchrow_internalid"), r.jQ("currency_internalid"));
                        }
                    }

                    //set the object currency's found in the previous request

                    keys = to_combinations.f();
                    // A combination the rate search did not return keeps Rate at 0 and is not
                    // cached, so its amounts stay unchanged.
                    while (keys.TG())
                    {
                        qJf.ExchangeRateEntry aRow = to_combinations.M((string)keys.TF());

                        if (s_oSubsidiaryCurrencies.ContainsKey(sPrefix + "_" + aRow.Subsidiary))
                        {
                            aRow.FromCurrency = s_oSubsidiaryCurrencies.M(sPrefix + "_" + aRow.Subsidiary);
                        }
                        if (s_oSubsidiaryCurrencies.ContainsKey(sPrefix + "_" + aRow.ToSubsidiary))
                        {
                            aRow.ToCurrency = s_oSubsidiaryCurrencies.M(sPrefix + "_" + aRow.ToSubsidiary);
                        }

                        if (aRow.Rate != 0)
                        {
                            // The cache key adds the target to the combination; e.g. period 12,
                            // subsidiary 3 and target 1 give user_account_12_3_1, which is the key
                            // u looks up.
                            s_oExchangeRates.H(sPrefix + "_" + aRow.Period + "_" + aRow.Subsidiary + "_" + aRow.ToSubsidiary, aRow);
                        }
                    }
                }
            }
        }

        //converts the data
        public qhu<qeR> u(qhu<qeR> f, string i, string j)
        {
            // Rows are updated in place and gathered into a new list of the same rows; i is the
            // target subsidiary and j the rate type.
            string sPrefix = base.N.oG("user") + "_" + base.N.oG(qyP.T);

            qhu<qeR> x = new qhu<qeR>(f.C());

            for (int idx = 0; idx < f.C(); idx++)
            {
                qeR row = f.l(idx);
                
                string subsidiary = row.jQ("subsidiary_internalid");
                string period = row.jQ("period_internalid");
                double amount = wn.v(row.jQ("amount"), 0);

                // A null result takes the pass-through branch below.
                ExchangeRateEntry goodVals = s_oExchangeRates.M(sPrefix + "_" + period + "_" + subsidiary + "_" + i);

                if (goodVals != null)
                {
                    row.PP("originalamount", amount + "");
                    // E.g. an amount of 100 with Rate 0.8 gives a convertedamount of 80; a zero
                    // amount is written as "0" without multiplying.
                    row.PP("convertedamount", amount != 0 ? amount * goodVals.Rate + "" : "0");
                    row.PP("originalcurrency", goodVals.FromCurrency);
                    row.PP("convertedcurrency", goodVals.ToCurrency);
                    row.PP("converttosubsidiary", goodVals.ToSubsidiary);
                    // An empty rate type is reported as Current whenever a target exists, which
                    // matches e's fallback to currentrate.
                    row.PP("converttoratetype", String.IsNullOrEmpty(j) && !String.IsNullOrEmpty(goodVals.ToSubsidiary) ? "Current" : j);
                }
                else
                {
                    // Without a cached rate (the subsidiary is the target, the period is missing,
                    // or no rate was returned), the amount passes through unchanged.
                    row.PP("originalamount", amount + "");
                    row.PP("convertedamount", amount + "");
                    row.PP("converttosubsidiary", i);
                    row.PP("converttoratetype", String.IsNullOrEmpty(j) && !String.IsNullOrEmpty(i) ? "Current" : j);
                    if (!String.IsNullOrEmpty(i))
                    {
                        //This may not even be necessary if the user is using convert to currency. Analysis may be better done by caller. But this will always work.
                        s(C, i);

                        // Both currency columns are set to the target subsidiary's cached currency
                        // when one is known.
                        if (s_oSubsidiaryCurrencies.ContainsKey(sPrefix + "_" + i))
                        {
                            string curr = s_oSubsidiaryCurrencies.M(sPrefix + "_" + i);
                            row.PP("originalcurrency", curr);
                            row.PP("convertedcurrency", curr);
                        }
                    }

                    
                }
                
                x.Add(row);
            }
            return x;
        }

        //ouputs the results

        public void W(qhu<qeR> f, bool output_converted)
        {
            string sPrefix = base.N.oG("user") + "_" + base.N.oG(qyP.T);
            if (output_converted)
            {
                s(this.c, "Outputting results with converted currency.", base.N.oG("Logfile"));
            } else
            {
                s(this.c, "Outputting results as is. Currency was not converted.", base.N.oG("Logfile"));
            }

            // Each column is copied with all of its values by index, so multi-valued fields keep
            // every entry.
            for (int i = 0; i < f.C(); i++)
            {
                qeR row = f.l(i);

                string[] columns = row.jB("*");

                for (int j = 0; j < columns.Length; j++) {
                    string c_name = columns[j];
                    string field = columns[j];

                    for (int k = 0; k < row.jh(field); k++)
                    {
                        this.c.oc(c_name, row.PN(field, k), k);
                    }
                }

                // Pass-through rows get originalamount from amount and, when it can be found, the
                // subsidiary's currency; finding it may query subsidiaries, which clears C.
                if (!output_converted) {
                    string subsidiary = row.jQ("subsidiary_internalid");

                    this.c.NB("originalamount", row.jQ("amount"));

                    if (!String.IsNullOrEmpty(subsidiary))
                    {
                        s(f, subsidiary);

                        if (s_oSubsidiaryCurrencies.ContainsKey(sPrefix + "_" + subsidiary))
                        {
                            this.c.NB("originalcurrency", s_oSubsidiaryCurrencies.M(sPrefix + "_" + subsidiary));
                        }
                    }
                }

                // Rows are emitted only below the limit, while m_iRow counts every row; e.g. with
                // m_iTop 5 and m_iRow starting at 0, rows 0 to 3 carry rows@next, row 4 is emitted
                // without it, and later rows are dropped.
                if (m_iTop == 0 || m_iRow < m_iTop)
                {
                    if (!String.IsNullOrEmpty(row.jQ("pageindex")) && (m_iTop == 0 || (m_iRow < m_iTop - 1)))
                    {
                        string index = row.jQ("pageindex");

                        string operationid = row.jQ("operationid");

                        // Written as page|operationid, the format that FE splits when the next
                        // call arrives.
                        this.c.NB("rows@next", index + (String.IsNullOrEmpty(operationid) ? "" : "|" + operationid));
                    }
                    this.c.yK();
                }
                m_iRow++;
            }
        }

        public void GT(qeR f)
        {
            // Callback from d for each returned row, which is why every query in this class clears
            // C before it runs.
            C.Add(f);
        }


        private qhu<qeR> CopyRows(qhu<qeR> x)
        {
            // A new list holding the same rows in the same order, so clearing C afterwards leaves
            // it intact.
            qhu<qeR> _x = new qhu<qeR>(x.C());

            for (int i = 0; i < x.C(); i++)
            {
                _x.Add(x.l(i));
            }

            return _x;
        }

        /// <summary>
        /// One cache entry per subsidiary, period and target; Rate stays 0 until a rate is found,
        /// or is 1 when the subsidiary is its own target.
        /// </summary>
        internal sealed class ExchangeRateEntry
        {
            public String Subsidiary = "";

            /// <summary>
            /// Filled from the subsidiary currency cache in e; stays empty when that currency is
            /// not found, as does ToCurrency.
            /// </summary>
            public String FromCurrency = "";

            public String ToSubsidiary = "";

            public String ToCurrency = "";

            public String Period = "";

            public double Rate = 0;

            public ExchangeRateEntry(String period, String subsidiary, String toSubsidiary)
            {
                this.Period = period;

                Subsidiary = subsidiary;

                ToSubsidiary = toSubsidiary;
            }
        }
    }
}
