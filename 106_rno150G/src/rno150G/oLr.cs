/*
 * Fetches a report from the QuickBooks Online v3 reports endpoint and pushes its contents into an
 * oQY context; oLQ separately produces an OAuth 1.0 authorization URL. oLr.ga keeps the context in
 * h and opens an ovo connection. RetrieveReport then turns the non-empty filter inputs into query
 * keys, sends a GET, and parses the XML reply into an oLF tree. From that tree it pushes either
 * one record per data row through l, or a single record listing every column through
 * CollectColumns and oLW. oLQ.ga builds an oLK from the context, gets the URL from oLG.O and
 * outputs it with the token pair. Each Ym returns the markup that describes its operation's inputs
 * and outputs.
 */
using System;
using System.Web;

namespace rno150G
{
    /// <summary>
    /// RetrieveReport reads every input through h, which ga assigns before calling it.
    /// </summary>
    internal class oLr : oJJ, nx
    {
        /// <summary>
        /// Entry point: stores the context, opens the connection from h.oL(), runs the report and
        /// always tidies up the connection.
        /// </summary>
        public void ga(oQY context)
        {
            this.h = context;
            ovo web = new ovo(this.h.oL());

            try
            {
                this.RetrieveReport(web);
            }
            catch (Exception ex)
            {
                // Any failure, whether from the request, the parse or a thrown oYY, is rewrapped
                // as an oYY whose message comes from oYG.nX(ex).
                throw new oYY(oYG.nX(ex));
            }
            finally
            {
                // Runs on both success and failure; d() is called only when iY() returns false.
                if (!web.iY())
                {
                    web.d();
                }
            }
        }

        private void RetrieveReport(ovo modHTTP)
        {
            string text = "";
            this.t(true);
            odv dictionary = new odv();

            // Each optional input is copied only when oYG.ud is false for it. It goes under a
            // lower-case, underscore-separated key, with its value passed through oLG.t first.
            // Unset inputs add no key, so an empty dictionary sends the URL with no query string.
            if (!oYG.ud(this.h.oD("Account")))
                dictionary.K("account", oLG.t(this.h.oD("Account")));

            if (!oYG.ud(this.h.oD("AccountType")))
                dictionary.K("account_type", oLG.t(this.h.oD("AccountType")));
            
            if (!oYG.ud(this.h.oD("AccountingMethod")))
                dictionary.K("accounting_method", oLG.t(this.h.oD("AccountingMethod")));
            
            if (!oYG.ud(this.h.oD("AgingMethod")))
                dictionary.K("aging_method", oLG.t(this.h.oD("AgingMethod")));

            if (!oYG.ud(this.h.oD("AgingPeriod")))
                dictionary.K("aging_period", oLG.t(this.h.oD("AgingPeriod")));
            
            if (!oYG.ud(this.h.oD("APPaid")))
                dictionary.K("appaid", oLG.t(this.h.oD("APPaid")));

            if (!oYG.ud(this.h.oD("ARPaid")))
                dictionary.K("arpaid", oLG.t(this.h.oD("ARPaid")));

            if (!oYG.ud(this.h.oD("Class")))
                dictionary.K("class", oLG.t(this.h.oD("Class")));

            if (!oYG.ud(this.h.oD("Columns")))
                dictionary.K("columns", oLG.t(this.h.oD("Columns")));

            if (!oYG.ud(this.h.oD("Customer")))
                dictionary.K("customer", oLG.t(this.h.oD("Customer")));

            if (!oYG.ud(this.h.oD("DateMacro")))
                dictionary.K("date_macro", oLG.t(this.h.oD("DateMacro")));

            if (!oYG.ud(this.h.oD("Department")))
                dictionary.K("department", oLG.t(this.h.oD("Department")));

            if (!oYG.ud(this.h.oD("DueDateMacro")))
                dictionary.K("duedate_macro", oLG.t(this.h.oD("DueDateMacro")));

            if (!oYG.ud(this.h.oD("Employee")))
                dictionary.K("employee", oLG.t(this.h.oD("Employee")));

            if (!oYG.ud(this.h.oD("EndDate")))
                dictionary.K("end_date", oLG.t(this.h.oD("EndDate")));

            if (!oYG.ud(this.h.oD("EndDueDate")))
                dictionary.K("end_duedate", oLG.t(this.h.oD("EndDueDate")));

            if (!oYG.ud(this.h.oD("Item")))
                dictionary.K("item", oLG.t(this.h.oD("Item")));

            if (!oYG.ud(this.h.oD("NumPeriods")))
                dictionary.K("num_periods", oLG.t(this.h.oD("NumPeriods")));
            
            if (!oYG.ud(this.h.oD("PastDue")))
                dictionary.K("past_due", oLG.t(this.h.oD("PastDue")));

            if (!oYG.ud(this.h.oD("PaymentMethod")))
                dictionary.K("payment_method", oLG.t(this.h.oD("PaymentMethod")));

            if (!oYG.ud(this.h.oD("ReportDate")))
                dictionary.K("report_date", oLG.t(this.h.oD("ReportDate")));

            if (!oYG.ud(this.h.oD("ShipVia")))
                dictionary.K("shipvia", oLG.t(this.h.oD("ShipVia")));

            if (!oYG.ud(this.h.oD("SortBy")))
                dictionary.K("sort_by", oLG.t(this.h.oD("SortBy")));

            if (!oYG.ud(this.h.oD("SortOrder")))
                dictionary.K("sort_order", oLG.t(this.h.oD("SortOrder")));

            if (!oYG.ud(this.h.oD("SourceAcount")))
                dictionary.K("source_account", oLG.t(this.h.oD("SourceAcount")));

            if (!oYG.ud(this.h.oD("SourceAcountType")))
                dictionary.K("source_account_type", oLG.t(this.h.oD("SourceAcountType")));

            if (!oYG.ud(this.h.oD("StartDate")))
                dictionary.K("start_date", oLG.t(this.h.oD("StartDate")));
            
            if (!oYG.ud(this.h.oD("StartDueDate")))
                dictionary.K("start_duedate", oLG.t(this.h.oD("StartDueDate")));

            if (!oYG.ud(this.h.oD("SummarizeColumnsBy")))
                dictionary.K("summarize_column_by", oLG.t(this.h.oD("SummarizeColumnsBy")));

            if (!oYG.ud(this.h.oD("Term")))
                dictionary.K("term", oLG.t(this.h.oD("Term")));

            if (!oYG.ud(this.h.oD("Vendor")))
                dictionary.K("vendor", oLG.t(this.h.oD("Vendor")));
            
            // Production host by default. The sandbox host is used only when usesandbox is set and
            // oYG.K, given false as its fallback, returns true for it.
            string text2 = "https://quickbooks.api.intuit.com";

            if (!oYG.ud(this.h.oD("usesandbox")) && oYG.K(this.h.oD("usesandbox"), false))
                text2 = "https://sandbox-quickbooks.api.intuit.com";
            
            // With realmid "123" and reporttype "BalanceSheet", and oYG.uW leaving them unchanged,
            // the URL ends in "/v3/company/123/reports/BalanceSheet".
            string text3 = text2 + "/v3/company/" + oYG.uW(this.h.oD("realmid")) + "/reports/" + oYG.uW(this.h.oD("reporttype"));
            
            // The filters travel as GET query parameters; qbedition is the fourth argument and the
            // body is empty.
            text = this.y(modHTTP, "GET", text3, dictionary, this.h.oD("qbedition"), "");
            oLF xmlnode = new oLF(this.h);
            xmlnode.l("", "Report", text);
            // Rows are the default. The lower-cased PushType must equal "columns" to switch modes,
            // so any other value, or none, keeps row output.
            bool flag = true;

            if (!oYG.ud(this.h.oD("PushType")))
                flag = !this.h.oD("PushType").ToLower().Equals("columns");

            // The root must exist and have more than two children, because H(1) and H(2) are read
            // below. A reply whose root has two children or fewer raises the error in the else
            // branch before anything is pushed.
            if (xmlnode.l() != null && xmlnode.l().l() > 2)
            {
                if (flag)
                {
                    // Row mode walks only the H(2) subtree and returns, so the column code below
                    // never runs in the same call.
                    this.l(xmlnode.l().H(2), this.h);
                    return;
                }

                odG<oLW> arraylist = new odG<oLW>();

                // Each child of H(1) is a top-level column definition; nested groups are expanded
                // with an empty starting prefix.
                for (int i = 0; i < xmlnode.l().H(1).j.l(); i++)
                {
                    this.CollectColumns(xmlnode.l().H(1).j.H(i), arraylist, "");
                }

                // Two Lg calls per column under the fixed keys "columnname#" and "columntype#", in
                // collection order. For two columns that is four Lg calls followed by one ok().
                for (int j = 0; j < arraylist.l(); j++)
                {
                    this.h.Lg("columnname#", arraylist.n(j).P);
                    this.h.Lg("columntype#", arraylist.n(j).q);
                }
                
                this.h.ok();
            }
            else
            {
                throw new oYY("A problem was encountered while retrieving the report. Unable to retrieve column metadata.");
            }
        }

        /// <summary>
        /// Recursively walks a data subtree. It pushes one record for each node whose direct
        /// children include ColData entries, numbering values ColumnValue1, ColumnValue2 and so on.
        /// </summary>
        public void l(oLo node, oQY context)
        {
            bool flag = false;
            // The counter is local to this call. It runs across all ColData children of this node
            // and restarts at 1 in each recursive call.
            int num = 1;

            for (int i = 0; i < node.j.l(); i++)
            {
                oLo xmlnode2 = node.j.H(i);

                if (xmlnode2.q.Equals("ColData"))
                {
                    for (int j = 0; j < xmlnode2.s.l(); j++)
                    {
                        // Only entries of s named "value" count toward the numbering; other
                        // entries are ignored.
                        if (xmlnode2.s.H(j).q.Equals("value"))
                        {
                            // Empty values are not written, but num still advances. For values
                            // "A", "", "C" the outputs are ColumnValue1=A and ColumnValue3=C,
                            // keeping each value at its column position.
                            if (!oYG.ud(xmlnode2.s.H(j).B))
                                context.Lg("ColumnValue" + num, oYG.ul(xmlnode2.s.H(j).B));

                            num++;

                            // Set even when the value is empty, so a row whose values are all
                            // empty still produces an ok() call.
                            if (!flag)
                                flag = true;
                        }
                    }
                }
                else
                {
                    // Children other than ColData are searched recursively with their own counter
                    // and flag, so each nested row is pushed as a separate record.
                    this.l(xmlnode2, context);
                }
            }

            // A node with no ColData value entries among its direct children pushes nothing
            // itself.
            if (flag)
                context.ok();
        }

        /// <summary>
        /// Flattens one column definition into leaf entries in alist. text carries the joined
        /// titles of the enclosing groups.
        /// </summary>
        private void CollectColumns(oLo node, odG<oLW> alist, string text)
        {
            // If a node has several Columns children, the last one wins, because each match
            // overwrites xmlnode; the same holds for ColType and str1.
            oLo xmlnode = null;
            string str1 = "";
            int num = 0;

            while (num < node.j.l())
            {
                oLo xmlnode2 = node.j.H(num);

                if (xmlnode2.q.Equals("Columns"))
                {
                    xmlnode = xmlnode2;
                }
                else if (xmlnode2.q.Equals("ColTitle") && !oYG.ud(xmlnode2.B))
                {
                    // The "_" goes only between titles, and empty ColTitle values are skipped, so
                    // no doubled or leading separator appears. text is this call's own copy, so
                    // sibling groups each start from the parent's prefix.
                    if (text.Length > 0)
                    {
                        text += "_";
                    }
                    text += oYG.ul(xmlnode2.B);
                }
                else if (xmlnode2.q.Equals("ColType"))
                {
                    str1 = oYG.ul(xmlnode2.B);
                }

                num++;
            }

            // A node with a Columns child is a group. It contributes only its title to the prefix,
            // its Column children are expanded, and the node itself is not added.
            if (xmlnode != null)
            {
                int i = 0;

                while (i < xmlnode.j.l())
                {
                    if (xmlnode.j.H(i).q.Equals("Column"))
                    {
                        this.CollectColumns(xmlnode.j.H(i), alist, text);
                    }

                    i++;
                }
                return;
            }
            // A leaf becomes one entry. With a parent title "Total", a leaf title "Amount" and
            // type "Money", text is "Total_Amount" (after oYG.ul) and the name is oYG.uV of it. A
            // leaf with no titles at all uses "Money" as its name.
            oLW column = new oLW();
            column.q = str1;
            if (oYG.ud(text))
            {
                column.P = str1;
            }
            else
            {
                column.P = oYG.uV(text);
            }
            alist.Add(column);
        }
        
        /// <summary>
        /// Builds the descriptor from shared fragments in oJJ and fixed input lines; no context
        /// value is read.
        /// </summary>
        public string Ym()
        {
            ohP modStringBuilder = new ohP();

            modStringBuilder.kh("<rsb:info desc='Performs retrieve operations against QuickBooks. May be used to retrieve a specific object or several objects based on filter inputs.'>");
            modStringBuilder.kh(oJJ.byc);
            modStringBuilder.kh(oJJ.P);
            modStringBuilder.kh(oJJ.i);
            modStringBuilder.kh(oJJ.B);
            modStringBuilder.kh(oJJ.D);
            modStringBuilder.kh("<rsb:input name=PushType                   desc=\"The type of push to execute. Select either columns or rows.\" values=\"columns,rows\" default=\"rows\" />");
            modStringBuilder.kh("<rsb:input name=ReportType                 desc='The name of the report in QuickBooks. Casing does matter.' required=true");
            modStringBuilder.kh("<input name=\"Account\"                    desc=\"Filters report contents to include information for specified accounts. This is a comma separated list of one or more Item IDs.\"/>");
            modStringBuilder.kh("<input name=\"AccountType\"                desc=\"Account type from which transactions are included in the report. This is a comma separated list including: Bank, AccountsReceivable, OtherCurrentAsset, FixedAsset, OtherAsset, AccountsPayable, CreditCard, OtherCurrentLiability, LongTermLiability, Equity, Income, CostOfGoodsSold, Expense, OtherIncome, OtherExpense, NonPosting.\"/>");
            modStringBuilder.kh("<input name=\"AccountingMethod\"           desc=\"The accounting method used in the report.\" values=\"Cash,Accrual\"/>");
            modStringBuilder.kh("<input name=\"AgingMethod\"                desc=\"The date upon which aging is determined.\" values=\"Report_Date,Current\"/>");
            modStringBuilder.kh("<input name=\"AgingPeriod\"                desc=\"The number of days in the aging period.\"/>");
            modStringBuilder.kh("<input name=\"APPaid\"                     desc=\"The status of the balance.\" values=\"Paid,Unpaid,All\" />");
            modStringBuilder.kh("<input name=\"ARPaid\"                     desc=\"The accounts receivable paid status.\" values=\"All,Paid,Unpaid\"/>");
            modStringBuilder.kh("<input name=\"Class\"                      desc=\"Filters report contents to include information for specified classes if so configured in the company file. This is a comma separated list of one or more Class IDs.\"/>");
            modStringBuilder.kh("<input name=\"Columns\"                    desc=\"Column types to be shown in the report. A comma separated list of one or more of the following: tx_date, txn_type, doc_num, create_date, create_by, last_mod_date, last_mod_by, name, dept_name, class_name, memo, split_acc, pmt_mthd, subt_nat_amount, rbal_nat_amount, tax_code, tax_amount, net_amount.\"/>");
            modStringBuilder.kh("<input name=\"Customer\"                   desc=\"Filters report contents to include information for specified customers. This is a comma separated list of one or more Customer IDs.\"/>");
            modStringBuilder.kh("<input name=\"DateMacro\"                  desc=\"A predefined date range. Use this if you want the report to cover a standard report date range. Otherwise, use the StartDate and EndDate to cover an explicit range.\"  values=\"Today,Yesterday,This Week,This Week-to-date,Last Week,Last Week-to-date,Next Week,Next 4 Weeks,This Month,This Month-to-date,Last Month,Last Month-to-date,Next Month,This Fiscal Quarter,This Fiscal Year,This Fiscal Year-to-date,Last Fiscal Year,Last Fiscal Year-to-date,Next Fiscal Year\"/>");
            modStringBuilder.kh("<input name=\"Department\"                 desc=\"Filters report contents to include information for specified departments if so configured in the company file. This is a comma separated list of one or more Department IDs.\"/>");
            modStringBuilder.kh("<input name=\"DueDateMacro\"               desc=\"A predefined date range. Use this if you want the report to cover a standard report date range. Otherwise, use the StartDate and EndDate to cover an explicit range.\"  values=\"Today,Yesterday,This Week,This Week-to-date,Last Week,Last Week-to-date,Next Week,Next 4 Weeks,This Month,This Month-to-date,Last Month,Last Month-to-date,Next Month,This Fiscal Quarter,This Fiscal Year,This Fiscal Year-to-date,Last Fiscal Year,Last Fiscal Year-to-date,Next Fiscal Year\"/>");
            modStringBuilder.kh("<input name=\"Employee\"                   desc=\"Filters report contents to include information for specified employees. This is a comma separated list of one or more Item IDs.\"/>");
            modStringBuilder.kh("<input name=\"EndDate\"                    desc=\"The enddate of the report. EndDate must be greater than StartDate.\"/>");
            modStringBuilder.kh("<input name=\"EndDueDate\"                 desc=\"The enddate of the report. EndDate must be greater than StartDate.\"/>");
            modStringBuilder.kh("<input name=\"Item\"                       desc=\"Filters report contents to include information for specified items. This is a comma separated list of one or more Item IDs.\"/>");
            modStringBuilder.kh("<input name=\"NumPeriods\"                 desc=\"The number of periods to be shown in the report.\"/>");
            modStringBuilder.kh("<input name=\"PastDue\"                    desc=\"Filters report contents based on minimum days past due.\"/>");
            modStringBuilder.kh("<input name=\"PaymentMethod\"              desc=\"Filter report contents based on payment method. This is a comma separated list including: Cash, Check, Dinners Club, AmericanExpress, Discover, MasterCard, Visa.\"/>");
            modStringBuilder.kh("<input name=\"ReportDate\"                 desc=\"Start date to use for the report.\"/>");
            modStringBuilder.kh("<input name=\"ShipVia\"                    desc=\"Filter by the shipping method as specified in Invoice's ShipMethodRef. This is the name of the shipping method.\"/>");
            modStringBuilder.kh("<input name=\"SortBy\"                     desc=\"The column type used in sorting report rows. Specify one of the Columns from the Columns input.\"/>");
            modStringBuilder.kh("<input name=\"SortOrder\"                  desc=\"The sort ordering.\" values=\"ascend,descend\"/>");
            modStringBuilder.kh("<input name=\"SourceAcount\"               desc=\"Filters report contents to include information for specified accounts. This is a comma separated list of one or more Account IDs.\"/>");
            modStringBuilder.kh("<input name=\"SourceAcountType\"           desc=\"Account type from which transactions are included in the report. This is a comma separated list and may include: Bank,AccountsReceivable,OtherCurrentAsset,FixedAsset,OtherAsset,AccountsPayable,CreditCard,OtherCurrentLiability,LongTermLiability,Equity,Income,CostOfGoodsSold,Expense,OtherIncome,OtherExpense,NonPosting.\"/>");
            modStringBuilder.kh("<input name=\"StartDate\"                  desc=\"The startdate of the report. StartDate must be less than EndDate.\"/>");
            modStringBuilder.kh("<input name=\"StartDueDate\"               desc=\"The startdate of the report. StartDate must be less than EndDate.\"/>");
            modStringBuilder.kh("<input name=\"SummarizeColumnsBy\"         desc=\"The criteria by which to group the report results.\" values=\"Total,Month,Week,Days,Quarter,Year,Customers,Vendors,Classes,Departments,Employees,ProductsAndServices\"/>");
            modStringBuilder.kh("<input name=\"Term\"                       desc=\"Filters report contents to include information for specified term or terms supplied. This is a comma separated list of one or more Term IDs.\"/>");
            modStringBuilder.kh("<input name=\"Vendor\"                     desc=\"Filters report contents to include information for specified vendors. This is a comma separated list of one or more Vendor IDs.\"/>");
            modStringBuilder.kh("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            modStringBuilder.kh("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
                "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
                "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
"<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
"<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
"<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
"<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
"<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            modStringBuilder.kh("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
                "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
                "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
                "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
                "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            modStringBuilder.kh("<output name='*' desc='*'/>");
            modStringBuilder.kh("</rsb:info>");
            
            string result = modStringBuilder.ToString();
            
            return result;
        }

    }

    /// <summary>
    /// One flattened report column: P is its display name and q its column type. Both default to
    /// empty strings.
    /// </summary>
    internal sealed class oLW
    {
        public string P = "";
        
        public string q = "";
    }


    /// <summary>
    /// Operation that returns the OAuth 1.0 authorization URL along with the request token and its
    /// secret.
    /// </summary>
    internal class oLQ : nx
    {
        /// <summary>
        /// Static descriptor; its three outputs match the keys ga writes.
        /// </summary>
        public string Ym()
        {
            ohP modStringBuilder = new ohP();
            modStringBuilder.kh("<rsb:info desc='Generate user authorization url. Only available for OAUTH v1.0.'>");
            modStringBuilder.kh("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            modStringBuilder.kh("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
                "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
                "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
"<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
"<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
"<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
"<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
"<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            modStringBuilder.kh("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
                "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
                "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
                "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
                "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            modStringBuilder.kh("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
            modStringBuilder.kh("<input name='callbackurl' desc='For OAuth 1.0a compliance, The value you specify here will be used as the URL a user is redirected to should they approve your application&apos;s access to their account.' />");
            modStringBuilder.kh("<input name='oauth_client_id' desc='The consumer key for your twitter app.'/>");
            modStringBuilder.kh("<input name='oauth_client_secret' desc='The consumer secret key for your twitter app.'/>");
            modStringBuilder.kh("<output name='url' desc='The URL used to be user authorization.'/>");
            modStringBuilder.kh("<output name='token' desc='The request token.'/>");
            modStringBuilder.kh("<output name='secret_key' desc='The request token secret.'/>");
            modStringBuilder.kh("</rsb:info>");
            string result = modStringBuilder.ToString();
            return result;
        }

        public void ga(oQY context)
        {
            oLK oauth = new oLK(context);
            // oLG.O receives the configured oLK, the context and true; its return value becomes
            // the url output.
            string text = oLG.O(oauth, context, true);
            // Both oauth_client_id and oauth_client_secret must pass the oYG.ud check, or the call
            // throws before any output is written.
            bool flag = !oYG.ud(context.oD("oauth_client_id")) && !oYG.ud(context.oD("oauth_client_secret"));

            if (!flag)
            {
                throw new oYY("An OAuth Client ID and OAuth Client Secret must be specified.");
            }

            // The values are written under token and secret_key, matching the outputs declared
            // in Ym().
            context.Lg("url", text);
            // Ly and LU read oauth's token and tokenSecret as they stand after oLG.O. Their
            // starting values are the constructor's token and secret_key inputs when authmode is
            // not APP.
            context.Lg("token", oauth.Ly());
            context.Lg("secret_key", oauth.LU());
            // One ok() pushes url, token and secret_key together as a single record.
            context.ok();
        }
    }
}
