/*
 * Runs a QuickBooks report request and turns the reply into pushed output. ht stores the input in
 * d, opens an XYH from d.Bn() and hands it to RetrieveReport. RetrieveReport copies each non-empty
 * filter input into an XFA under a snake_case query key, builds the report URL from realmid and
 * reporttype, and fetches it through u. The reply is loaded into an XYq. PushType then chooses
 * between two paths: K walks the report rows, adding ColumnValue entries and calling BL per row
 * that holds values; CollectColumns flattens nested column headers into XRY name/type pairs. ea
 * returns the descriptor text that names these inputs.
 */
using System;

namespace rno150J 
{
    /// <summary>
    /// ht assigns d before calling RetrieveReport, which reads d throughout and passes it on to K,
    /// so ht is the entry point that must run first.
    /// </summary>
    class XRR : XRU, vb
    {
        public void ht(XqY i)
        {
            // d is set before the XYH is built because the XYH's argument comes from d.Bn(), and
            // RetrieveReport reads d again afterwards.
            d = i;
            XYH b = new XYH(d.Bn());
            try
            {
                this.RetrieveReport(b);
            }
            catch (Exception e)
            {
                // The catch takes every exception, including the XUW that RetrieveReport throws
                // itself, and rethrows a new XUW built from XUG.Wx(e), so callers only ever see
                // XUW from this method.
                throw new XUW(XUG.Wx(e));
            }
            finally
            {
                // The finally block runs on both paths, so whenever b.S() is false, b.f() is
                // reached after a successful retrieval and after a failed one alike.
                if (!b.S())
                {
                    b.f();
                }
            }
        }

        private void RetrieveReport(XYH s)
        {
            string F = "";

            this.K(true);

            XFA sr = new XFA();

            // Each block below follows one pattern: the input is read through d.Bg, skipped
            // entirely when XUG.DB flags it, and otherwise stored as XYF.v of its value under the
            // query key on the left. For example, input SortOrder becomes the sort_order entry,
            // and an empty input is left out rather than sent blank.
            if (!XUG.DB(d.Bg("Account")))
            {
                sr.v("account", XYF.v(d.Bg("Account")));
            }

            if (!XUG.DB(d.Bg("AccountType")))
            {
                sr.v("account_type", XYF.v(d.Bg("AccountType")));
            }

            if (!XUG.DB(d.Bg("AccountingMethod")))
            {
                sr.v("accounting_method", XYF.v(d.Bg("AccountingMethod")));
            }

            if (!XUG.DB(d.Bg("AgingMethod")))
            {
                sr.v("aging_method", XYF.v(d.Bg("AgingMethod")));
            }

            if (!XUG.DB(d.Bg("AgingPeriod")))
            {
                sr.v("aging_period", XYF.v(d.Bg("AgingPeriod")));
            }

            if (!XUG.DB(d.Bg("APPaid")))
            {
                sr.v("appaid", XYF.v(d.Bg("APPaid")));
            }

            if (!XUG.DB(d.Bg("ARPaid")))
            {
                sr.v("arpaid", XYF.v(d.Bg("ARPaid")));
            }

            if (!XUG.DB(d.Bg("Class")))
            {
                sr.v("class", XYF.v(d.Bg("Class")));
            }

            if (!XUG.DB(d.Bg("Columns")))
            {
                sr.v("columns", XYF.v(d.Bg("Columns")));
            }

            if (!XUG.DB(d.Bg("Customer")))
            {
                sr.v("customer", XYF.v(d.Bg("Customer")));
            }

            if (!XUG.DB(d.Bg("DateMacro")))
            {
                sr.v("date_macro", XYF.v(d.Bg("DateMacro")));
            }

            if (!XUG.DB(d.Bg("Department")))
            {
                sr.v("department", XYF.v(d.Bg("Department")));
            }

            if (!XUG.DB(d.Bg("DueDateMacro")))
            {
                sr.v("duedate_macro", XYF.v(d.Bg("DueDateMacro")));
            }

            if (!XUG.DB(d.Bg("Employee")))
            {
                sr.v("employee", XYF.v(d.Bg("Employee")));
            }

            if(!XUG.DB(d.Bg("EndDate")))
            {
                sr.v("end_date", XYF.v(d.Bg("EndDate")));
            }

            if (!XUG.DB(d.Bg("EndDueDate")))
            {
                sr.v("end_duedate", XYF.v(d.Bg("EndDueDate")));
            }

            if (!XUG.DB(d.Bg("Item")))
            {
                sr.v("item", XYF.v(d.Bg("Item")));
            }

            if (!XUG.DB(d.Bg("NumPeriods")))
            {
                sr.v("num_periods", XYF.v(d.Bg("NumPeriods")));
            }

            if (!XUG.DB(d.Bg("PastDue")))
            {
                sr.v("past_due", XYF.v(d.Bg("PastDue")));
            }

            if (!XUG.DB(d.Bg("PaymentMethod")))
            {
                sr.v("payment_method", XYF.v(d.Bg("PaymentMethod")));
            }

            if (!XUG.DB(d.Bg("ReportDate")))
            {
                sr.v("report_date", XYF.v(d.Bg("ReportDate")));
            }

            if (!XUG.DB(d.Bg("ShipVia")))
            {
                sr.v("shipvia", XYF.v(d.Bg("ShipVia")));
            }

            if (!XUG.DB(d.Bg("SortBy")))
            {
                sr.v("sort_by", XYF.v(d.Bg("SortBy")));
            }

            if (!XUG.DB(d.Bg("SortOrder")))
            {
                sr.v("sort_order", XYF.v(d.Bg("SortOrder")));
            }

            // The input name read here is spelled SourceAcount, the same spelling ea declares, so
            // a caller has to supply that exact name for the filter to be copied.
            if (!XUG.DB(d.Bg("SourceAcount")))
            {
                sr.v("source_account", XYF.v(d.Bg("SourceAcount")));
            }

            if (!XUG.DB(d.Bg("SourceAcountType")))
            {
                sr.v("source_account_type", XYF.v(d.Bg("SourceAcountType")));
            }

            if (!XUG.DB(d.Bg("StartDate")))
            {
                sr.v("start_date", XYF.v(d.Bg("StartDate")));
            }

            if (!XUG.DB(d.Bg("StartDueDate")))
            {
                sr.v("start_duedate", XYF.v(d.Bg("StartDueDate")));
            }

            if(!XUG.DB(d.Bg("SummarizeColumnsBy")))
            {
                // The query key here is summarize_column_by, singular, while the input name
                // SummarizeColumnsBy is plural.
                sr.v("summarize_column_by", XYF.v(d.Bg("SummarizeColumnsBy")));
            }

            if (!XUG.DB(d.Bg("Term")))
            {
                sr.v("term", XYF.v(d.Bg("Term")));
            }

            if (!XUG.DB(d.Bg("Vendor")))
            {
                sr.v("vendor", XYF.v(d.Bg("Vendor")));
            }

            string baseurl = "https://quickbooks.api.intuit.com";
            // The production host is the default. The sandbox host replaces it only when
            // usesandbox is non-empty and XUG.Ce(value, false) returns true; the double negation
            // in the condition cancels out.
            if (!XUG.DB(d.Bg("usesandbox")) && !(!XUG.Ce(d.Bg("usesandbox"), false)))
            {
                baseurl = "https://sandbox-quickbooks.api.intuit.com";
            }

            // realmid and reporttype pass through XUG.DJ and are joined into the path
            // /v3/company/{realmid}/reports/{reporttype}. For example, realmid 123 and reporttype
            // ProfitAndLoss give a path ending /v3/company/123/reports/ProfitAndLoss. The filters
            // are not part of this string; they travel separately in sr.
            string url = baseurl + "/v3/company/" + XUG.DJ(d.Bg("realmid")) + "/reports/" + XUG.DJ(d.Bg("reporttype"));
            // u receives GET, the URL, the filter set, qbedition and an empty body; F holds the
            // reply text that is handed to the XYq next.
            F = this.u(s, "GET", url, sr, d.Bg("qbedition"), "");

            XYq ax = new XYq(d);
            ax.r("", "Report", F);
            bool SetColsOnly = true;
            if (!XUG.DB(d.Bg("PushType")))
            {
                // PushType defaults to rows. SetColsOnly stays true when PushType is empty and
                // becomes false only when PushType lowercases to exactly columns. So Columns or
                // COLUMNS select the column branch, and any other text selects the row branch.
                SetColsOnly = !d.Bg("PushType").ToLower().Equals("columns");
            }
            // Both branches read ax.c().A(1) or A(2), so the guard requires a non-null ax.c()
            // whose b() exceeds 2. Anything else falls to the XUW in the else branch, which ht
            // then wraps again.
            if (ax.c() != null && ax.c().b() > 2)
            {
                // Rows are taken only from the entry at index 2, while column headers come only
                // from the entry at index 1.
                if (SetColsOnly)
                {
                    // push the report rows
                    this.K(ax.c().A(2), d);
                }
                else
                {
                    //got report- retrieve column metadata
                    XFW<XRY> columnCache = new XFW<XRY>();
                    // Each entry of A(1).u starts a fresh header walk with an empty prefix, so
                    // titles from one top-level column never carry into the next; columnCache
                    // receives leaf columns in walk order.
                    for (int i = 0; i < ax.c().A(1).u.b(); i++)
                    {
                        this.CollectColumns(ax.c().A(1).u.A(i), columnCache, "");
                    }
                    // Every name/type pair goes into d under the fixed keys columnname# and
                    // columntype#, and d.BL() is called once after the loop rather than once per
                    // column.
                    for (int i = 0; i < columnCache.b(); i++)
                    {
                        d.nh("columnname#", columnCache.G(i).Name);
                        d.nh("columntype#", columnCache.G(i).Type);
                    }
                    d.BL();
                }
            }
            else
            {
                throw new XUW("A problem was encountered while retrieving the report. Unable to retrieve column metadata.");
            }
        }

        /// <summary>
        /// Walks data.u depth first. A ColData entry contributes each of its j entries whose T is
        /// value, numbered ColumnValue1, ColumnValue2 and so on across every ColData handled by
        /// this call. Any other entry goes to a recursive K with its own counter and its own BL.
        /// i.BL() runs at the end only if at least one value entry was seen, so an entry holding
        /// only nested entries makes no BL call of its own.
        /// </summary>
        public void K(XRH data, XqY i)
        {
            bool foundRow = false;
            int g = 1;
            for (int k = 0; k < data.u.b(); k++)
            {
                XRH row = data.u.A(k);
                // Verify format
                if (row.T.Equals("ColData"))
                {
                    for (int c = 0; c < row.j.b(); c++)
                    {
                        if (row.j.A(c).T.Equals("value"))
                        {
                            if (!XUG.DB(row.j.A(c).h))
                            {
                                i.nh("ColumnValue" + g, XUG.WD(row.j.A(c).h));
                            }
                            // g advances even when the value is empty, which keeps each number
                            // tied to its position. For example, values A, empty and C give
                            // ColumnValue1 = A and ColumnValue3 = C, with no ColumnValue2.
                            g += 1;
                            // foundRow is set for empty values too, so a ColData whose values are
                            // all empty still leads to a BL call with no ColumnValue entries
                            // added.
                            if (!foundRow)
                            {
                                foundRow = true;
                            }
                        }
                    }
                }
                else
                {
                    // The nested call finishes, including its own BL, before this call reaches its
                    // BL, even when ColData values from this call were already added to i.
                    this.K(row, i);
                }
            }
            if (foundRow)
            {
                i.BL();
            }
        }

        /// <summary>
        /// Flattens one header entry into leaf columns. It first scans el.u: the last Columns entry
        /// found is kept, every non-empty ColTitle is appended to chpar, and the last ColType wins.
        /// With a Columns entry it recurses into each Column inside it, passing the extended
        /// prefix; without one, el is a leaf and exactly one XRY is added. Because chpar is a
        /// string parameter, additions stay local to this call, so sibling columns each start from
        /// their parent's prefix.
        /// </summary>
        private void CollectColumns(XRH el, XFW<XRY> lstCols, string chpar)
        {
            XRH columns = null;
            string coltypetmp = "";
            for (int i = 0; i < el.u.b(); i++)
            {
                XRH cur = el.u.A(i);
                if (cur.T.Equals("Columns"))
                {
                    columns = cur;
                }
                else if (cur.T.Equals("ColTitle") && !(XUG.DB(cur.h)))
                {
                    // The underscore goes only between titles: prefix Total plus title Amount
                    // gives Total_Amount, while an empty prefix plus Amount gives just Amount.
                    if (chpar.Length > 0)
                    {
                        chpar += "_";
                    }
                    chpar += XUG.WD(cur.h);
                }
                else if (cur.T.Equals("ColType"))
                {
                    coltypetmp = XUG.WD(cur.h);
                }
            }

            // A node with a Columns entry adds no XRY itself and its own ColType is dropped; only
            // its title reaches its descendants through chpar.
            if (columns != null)
            {
                for (int i = 0; i < columns.u.b(); i++)
                {
                    if (columns.u.A(i).T.Equals("Column"))
                    {
                        this.CollectColumns(columns.u.A(i), lstCols, chpar);
                    }
                }
            }
            else
            {
                XRY c = new XRY();
                c.Type = coltypetmp;

                // With no title anywhere on the path, the type doubles as the name, so ColType
                // Money with no titles gives Name Money. Otherwise the joined titles go through
                // XUG.Du, as with Total_Amount for a Money column under a Total header.
                if (XUG.DB(chpar))
                {
                    c.Name = coltypetmp;
                }
                else
                {

                    c.Name = XUG.Du(chpar);
                }
                lstCols.Add(c);
            }

        }

        /// <summary>
        /// Returns descriptor text assembled in this order: the opening info tag, the five XRU
        /// strings, the PushType and ReportType inputs, one input for each filter RetrieveReport
        /// reads (under the same names), then timeout, proxy and firewall inputs, a wildcard
        /// output, and the closing tag. The PushType default of rows matches RetrieveReport, which
        /// takes the row branch when PushType is empty.
        /// </summary>
        public string ea()
        {
            XOW sb = new XOW();
            sb.CB("<rsb:info desc='Performs retrieve operations against QuickBooks. May be used to retrieve a specific object or several objects based on filter inputs.'>");
            sb.CB(XRU.a);
            sb.CB(XRU.t);
            sb.CB(XRU.n);
            sb.CB(XRU.h);
            sb.CB(XRU.e);
            sb.CB("<rsb:input name=PushType                   desc=\"The type of push to execute. Select either columns or rows.\" values=\"columns,rows\" default=\"rows\" />");
            sb.CB("<rsb:input name=ReportType                 desc='The name of the report in QuickBooks. Casing does matter.' required=true");

            sb.CB("<input name=\"Account\"                    desc=\"Filters report contents to include information for specified accounts. This is a comma separated list of one or more Item IDs.\"/>");
            sb.CB("<input name=\"AccountType\"                desc=\"Account type from which transactions are included in the report. This is a comma separated list including: Bank, AccountsReceivable, OtherCurrentAsset, FixedAsset, OtherAsset, AccountsPayable, CreditCard, OtherCurrentLiability, LongTermLiability, Equity, Income, CostOfGoodsSold, Expense, OtherIncome, OtherExpense, NonPosting.\"/>");
            sb.CB("<input name=\"AccountingMethod\"           desc=\"The accounting method used in the report.\" values=\"Cash,Accrual\"/>");
            sb.CB("<input name=\"AgingMethod\"                desc=\"The date upon which aging is determined.\" values=\"Report_Date,Current\"/>");
            sb.CB("<input name=\"AgingPeriod\"                desc=\"The number of days in the aging period.\"/>");
            sb.CB("<input name=\"APPaid\"                     desc=\"The status of the balance.\" values=\"Paid,Unpaid,All\" />");
            sb.CB("<input name=\"ARPaid\"                     desc=\"The accounts receivable paid status.\" values=\"All,Paid,Unpaid\"/>");
            sb.CB("<input name=\"Class\"                      desc=\"Filters report contents to include information for specified classes if so configured in the company file. This is a comma separated list of one or more Class IDs.\"/>");
            sb.CB("<input name=\"Columns\"                    desc=\"Column types to be shown in the report. A comma separated list of one or more of the following: tx_date, txn_type, doc_num, create_date, create_by, last_mod_date, last_mod_by, name, dept_name, class_name, memo, split_acc, pmt_mthd, subt_nat_amount, rbal_nat_amount, tax_code, tax_amount, net_amount.\"/>");
            sb.CB("<input name=\"Customer\"                   desc=\"Filters report contents to include information for specified customers. This is a comma separated list of one or more Customer IDs.\"/>");
            sb.CB("<input name=\"DateMacro\"                  desc=\"A predefined date range. Use this if you want the report to cover a standard report date range. Otherwise, use the StartDate and EndDate to cover an explicit range.\"  values=\"Today,Yesterday,This Week,This Week-to-date,Last Week,Last Week-to-date,Next Week,Next 4 Weeks,This Month,This Month-to-date,Last Month,Last Month-to-date,Next Month,This Fiscal Quarter,This Fiscal Year,This Fiscal Year-to-date,Last Fiscal Year,Last Fiscal Year-to-date,Next Fiscal Year\"/>");
            sb.CB("<input name=\"Department\"                 desc=\"Filters report contents to include information for specified departments if so configured in the company file. This is a comma separated list of one or more Department IDs.\"/>");
            sb.CB("<input name=\"DueDateMacro\"               desc=\"A predefined date range. Use this if you want the report to cover a standard report date range. Otherwise, use the StartDate and EndDate to cover an explicit range.\"  values=\"Today,Yesterday,This Week,This Week-to-date,Last Week,Last Week-to-date,Next Week,Next 4 Weeks,This Month,This Month-to-date,Last Month,Last Month-to-date,Next Month,This Fiscal Quarter,This Fiscal Year,This Fiscal Year-to-date,Last Fiscal Year,Last Fiscal Year-to-date,Next Fiscal Year\"/>");
            sb.CB("<input name=\"Employee\"                   desc=\"Filters report contents to include information for specified employees. This is a comma separated list of one or more Item IDs.\"/>");
            sb.CB("<input name=\"EndDate\"                    desc=\"The enddate of the report. EndDate must be greater than StartDate.\"/>");
            sb.CB("<input name=\"EndDueDate\"                 desc=\"The enddate of the report. EndDate must be greater than StartDate.\"/>");
            sb.CB("<input name=\"Item\"                       desc=\"Filters report contents to include information for specified items. This is a comma separated list of one or more Item IDs.\"/>");
            sb.CB("<input name=\"NumPeriods\"                 desc=\"The number of periods to be shown in the report.\"/>");
            sb.CB("<input name=\"PastDue\"                    desc=\"Filters report contents based on minimum days past due.\"/>");
            sb.CB("<input name=\"PaymentMethod\"              desc=\"Filter report contents based on payment method. This is a comma separated list including: Cash, Check, Dinners Club, AmericanExpress, Discover, MasterCard, Visa.\"/>");
            sb.CB("<input name=\"ReportDate\"                 desc=\"Start date to use for the report.\"/>");
            sb.CB("<input name=\"ShipVia\"                    desc=\"Filter by the shipping method as specified in Invoice's ShipMethodRef. This is the name of the shipping method.\"/>");
            sb.CB("<input name=\"SortBy\"                     desc=\"The column type used in sorting report rows. Specify one of the Columns from the Columns input.\"/>");
            sb.CB("<input name=\"SortOrder\"                  desc=\"The sort ordering.\" values=\"ascend,descend\"/>");
            sb.CB("<input name=\"SourceAcount\"               desc=\"Filters report contents to include information for specified accounts. This is a comma separated list of one or more Account IDs.\"/>");
            sb.CB("<input name=\"SourceAcountType\"           desc=\"Account type from which transactions are included in the report. This is a comma separated list and may include: Bank,AccountsReceivable,OtherCurrentAsset,FixedAsset,OtherAsset,AccountsPayable,CreditCard,OtherCurrentLiability,LongTermLiability,Equity,Income,CostOfGoodsSold,Expense,OtherIncome,OtherExpense,NonPosting.\"/>");
            sb.CB("<input name=\"StartDate\"                  desc=\"The startdate of the report. StartDate must be less than EndDate.\"/>");
            sb.CB("<input name=\"StartDueDate\"               desc=\"The startdate of the report. StartDate must be less than EndDate.\"/>");
            sb.CB("<input name=\"SummarizeColumnsBy\"         desc=\"The criteria by which to group the report results.\" values=\"Total,Month,Week,Days,Quarter,Year,Customers,Vendors,Classes,Departments,Employees,ProductsAndServices\"/>");
            sb.CB("<input name=\"Term\"                       desc=\"Filters report contents to include information for specified term or terms supplied. This is a comma separated list of one or more Term IDs.\"/>");
            sb.CB("<input name=\"Vendor\"                     desc=\"Filters report contents to include information for specified vendors. This is a comma separated list of one or more Vendor IDs.\"/>");
           
            sb.CB("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            sb.CB("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            sb.CB("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");

            // The wildcard output fits RetrieveReport, whose keys vary with the report:
            // ColumnValue1 upward in the row branch, and columnname# and columntype# in the column
            // branch.
            sb.CB("<output name='*' desc='*'/>");
            sb.CB("</rsb:info>");
            string ret = sb.ToString();

            return ret;
        }
    }

    /// <summary>
    /// Holds one flattened report column, filled only by CollectColumns. Name is either the joined
    /// title path after XUG.Du or, when there are no titles, the column type; both fields start as
    /// empty strings rather than null.
    /// </summary>
    sealed class XRY
    {
        public string Name = "";
        public string Type = "";
    }
}
