/*
 * Describes and runs a procedure that produces one output row per investment transaction. Each row
 * carries the transaction's date, ids, units, price and total, joined with fields of its security.
 * BuildInfoXml returns the rsb:info markup listing the procedure's inputs and outputs. Execute
 * picks a path from the StringUtil.UL test of the ofxreadfile value: it either configures an
 * IConnectionSettings client from the context and attempts an exchange, or hands the client the
 * result of Jb on that value. Both paths then share one row loop, which orders transactions
 * through TransactionList sort keys and matches securities through an IndexMap built before the
 * loop.
 */
namespace OfxRequests
{
    using System;

    internal class InvTransactionsCommand : CertificateAwareResponse, IProcedure, IRequestContext
    {
        /// <summary>
        /// Returns DescriptionBuilder.ToString after a fixed run of Wh calls. The fragments open
        /// with an rsb:info element and end with its closing tag. The OfxSchema helpers carry the
        /// fixed parameter defaults, while the inline literals declare the timeout, proxy,
        /// firewall, sslcert and internalconfig# inputs.
        /// </summary>
        public string BuildInfoXml()
        {
            DescriptionBuilder datastructure = new DescriptionBuilder();
            datastructure.Wh("<rsb:info desc='Lists account information and available services for account accessible by the user.'>");
            datastructure.Wh(OfxSchema.OfxNamespaceDeclaration);
            datastructure.Wh(OfxSchema.FiUrlParameter("https://ofxs.ameritrade.com/cgi-bin/apps/OFX"));
            datastructure.Wh(OfxSchema.OrgNameParameter("ameritrade.com"));
            datastructure.Wh(OfxSchema.FiIdParameter("5024"));
            datastructure.Wh(OfxSchema.BrokerIdParameter("ameritrade.com"));
            datastructure.Wh(OfxSchema.AccountIdParameter(""));
            datastructure.Wh(OfxSchema.AppIdParameter("QWIN"));
            datastructure.Wh(OfxSchema.AppVersionParameter("1400"));
            datastructure.Wh(OfxSchema.UserInput);
            datastructure.Wh(OfxSchema.PasswordInput);
            datastructure.Wh(OfxSchema.OfxVersionInput);
            datastructure.Wh(OfxSchema.DateRangeInputs);
            datastructure.Wh(OfxSchema.SortTxnsInput);
            datastructure.Wh(OfxSchema.MaxRowsInput);
            datastructure.Wh(OfxSchema.OfxFileInputs);
            datastructure.Wh(OfxSchema.LogFileInput);
            datastructure.Wh(OfxSchema.ClientUidInput);
            datastructure.Wh(OfxSchema.OutputAggInput);
            datastructure.Wh("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            datastructure.Wh("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            datastructure.Wh("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            datastructure.Wh("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
            datastructure.Wh("<input name=internalconfig#     desc='Sets a configuration setting on component.'/>");
            // Output declarations follow the inputs: first statement date and currency code, which
            // Execute repeats on every row, then the transaction group.
            datastructure.Wh(OfxSchema.StatementDateOutput);
            datastructure.Wh(OfxSchema.CurrencyCodeOutput);
            datastructure.Wh(OfxSchema.InvestmentTransactionOutputs);
            datastructure.Wh("</rsb:info>");
            string text = datastructure.ToString();
            return text;
        }

        /// <summary>
        /// Runs the procedure against the given context, making each output row a run of hi calls
        /// ended by one JS call. Any exception from any step, including the error held from a
        /// failed exchange, is rethrown as a ProcedureException.
        /// </summary>
        public void Execute(ProcedureContext datastructure)
        {
            try
            {
                IConnectionSettings nw = new IConnectionSettings();
                // The context is stored as ConnectionSettings before this object is passed to
                // nw.T, so it is already in place for anything nw does with this instance
                // afterwards.
                this.ConnectionSettings = datastructure;
                nw.T((IRequestContext) this);
                // When the StringUtil.UL test on ofxreadfile is true, the client is configured
                // field by field and an exchange is attempted. Otherwise the else branch feeds the
                // client from Jb, skipping every setting, date filter, log write and the
                // ofxwritefile step below.
                if (StringUtil.UL(datastructure.JK("ofxreadfile")))
                {
                    nw.FA(datastructure.JK("fi_url"));
                    nw.FF(datastructure.JK("fi_orgname"));
                    nw.FT(datastructure.JK("fi_id"));
                    nw.FK(datastructure.JK("appid"));
                    nw.FB(datastructure.JK("appversion"));
                    nw.FY(datastructure.JK("user"));
                    nw.Fw(datastructure.JK("password"));
                    nw.Y(datastructure.JK("brokerid"));
                    nw.q(datastructure.JK("accountid"));
                    // These five flags get the same values on every run, whatever the inputs.
                    nw.Fp(false);
                    nw.Fe(false);
                    nw.Fc(false);
                    nw.FL(false);
                    nw.Fi(true);
                    // ClientUID goes to De as one 'ClientUID=value' string. The same De call later
                    // takes bare keys such as StatusLine when the log is written.
                    if (!StringUtil.UL(datastructure.JK("ClientUID")))
                    {
                        nw.De("ClientUID=" + datastructure.JK("ClientUID"));
                    }
                    // Shaped as a .NET custom pattern: two-digit month, day and hour on a 12-hour
                    // clock, a four-digit year, and an AM/PM designator through tt. Both date
                    // filters below share it, so a change here affects both.
                    string format = "MM/dd/yyyy hh:mm:ss tt";
                    // Each filter date is parsed by OfxDate.T and reformatted with the pattern
                    // before it reaches the client. A filter whose UL test is true makes no qO or
                    // j call at all.
                    if (!StringUtil.UL(datastructure.JK("filter_startdate")))
                    {
                        OfxDate date = new OfxDate();
                        date = OfxDate.T(datastructure.JK("filter_startdate"));
                        nw.qO(date.Y(format));
                    }
                    if (!StringUtil.UL(datastructure.JK("filter_enddate")))
                    {
                        OfxDate date = new OfxDate();
                        date = OfxDate.T(datastructure.JK("filter_enddate"));
                        nw.j(date.Y(format));
                    }
                    // Called after every field call and date filter, with both the context and the
                    // client, and before the exchange attempt, so whatever it applies is in place
                    // first.
                    OfxSchema.ApplyConnectionSettings(datastructure, nw);
                    // An exchange failure is held in error rather than thrown at once. This lets
                    // the finally log writes and the ofxwritefile step still run, and the error is
                    // thrown only after them.
                    OfxException error = null;
                    string logFile = StringUtil.R(datastructure.JK("logfile"), "");
                    try
                    {
                        if (!StringUtil.UL(logFile))
                        {
                            LogWriter.o(logFile).w(2, "[Request] {0} {1}", new string[2] { "GET", nw.I() });
                        }
                        nw.H();
                    }
                    catch (Exception exception)
                    {
                        // The ListInvTransactions prefix tags the message, so the outer
                        // ProcedureException, which keeps only Message, still names the operation
                        // that failed.
                        error = new OfxException("ListInvTransactions:" + ExceptionInfo.u(exception), ExceptionInfo.d(exception));
                    }
                    finally
                    {
                        // Because these writes sit in finally, they happen whether nw.H completed
                        // or threw. The entries built from the StatusLine, SentHeaders,
                        // TransferredRequest, TransferredHeaders and TransferredData keys are
                        // therefore written for a failed exchange too.
                        if (!StringUtil.UL(logFile))
                        {
                            LogWriter.o(logFile).w(2, "[Response] {0}", new string[1] { nw.De("StatusLine") });
                            LogWriter.o(logFile).M(3, "[Request]\r\n[HTTP Headers]\r\n" + nw.De("SentHeaders") + "\r\n" + nw.De("TransferredRequest"));
                            LogWriter.o(logFile).M(3, "[Response]\r\n[HTTP Headers]\r\n" + nw.De("StatusLine") + "\r\n" + nw.De("TransferredHeaders") + "\r\n" + nw.De("TransferredData"));
                        }
                    }
                    // This runs before the held error is thrown, so the Di call is made even when
                    // the exchange failed.
                    if (!StringUtil.UL(datastructure.JK("ofxwritefile")))
                    {
                        nw.Di(datastructure.JK("ofxwritefile"));
                    }
                    if (error != null)
                    {
                        throw error;
                    }
                }
                else
                {
                    nw.Dc(datastructure.Jb(datastructure.JK("ofxreadfile")));
                }
                // Each sort key pairs a transaction's position x with its qj value, the same value
                // later output as date. After Sort, GetOrdinal recovers the original position, so
                // rows come out in sorted order while nw's own indexes stay unchanged.
                TransactionList sortKeys = new TransactionList();
                int x;
                for (x = 0; x < nw.P(); x++)
                {
                    sortKeys.Add(new TransactionSortKey(x, nw.qj(x)));
                }
                sortKeys.Sort();
                // Maps each security's qV key to its row number, so a transaction's DD value, the
                // same value output as securityid, finds its security in one lookup. The extra
                // empty key maps to -1, so a transaction with an empty security id yields blank
                // sec_ fields.
                IndexMap securityIndex = new IndexMap();
                for (x = 0; x < nw.o(); x++)
                {
                    securityIndex.d(nw.qV(x), x);
                }
                securityIndex.d("", -1);
                int index = 0;
                for (x = 0; x < nw.P(); x++)
                {
                    // A row is emitted when the UL test on filter_maxrows is true, or while x is
                    // at most UU's number for it. The first x past that number ends the loop
                    // through break. With a number of 5, the rows at x = 0 through 5 are emitted.
                    if (StringUtil.UL(datastructure.JK("filter_maxrows")) || x <= StringUtil.UU(datastructure.JK("filter_maxrows")))
                    {
                        // This branch reads sort positions from the end. With P() at 3, x = 0, 1
                        // and 2 read positions 2, 1 and 0, reversing the order the else branch
                        // gives.
                        if (datastructure.JK("").Equals("ASC"))
                        {
                            index = ((TransactionSortKey) sortKeys.B(nw.P() - 1 - x)).GetOrdinal();
                        }
                        else
                        {
                            index = ((TransactionSortKey) sortKeys.B(x)).GetOrdinal();
                        }
                        // Statement date and currency code come from nw rather than from the
                        // indexed transaction, so every emitted row repeats the same two values.
                        datastructure.hi("statementdate", nw.X());
                        datastructure.hi("currencycode", nw.T());
                        // Only the exact, case-sensitive string TRUE turns aggregate output on.
                        // Any other value, including 'true', writes an empty aggregate.
                        if (datastructure.JK("outputagg").Equals("TRUE"))
                        {
                            datastructure.hi("aggregate", nw.qn(index));
                        }
                        else
                        {
                            datastructure.hi("aggregate", "");
                        }
                        datastructure.hi("date", nw.qj(index));
                        datastructure.hi("datesettle", nw.qz(index));
                        datastructure.hi("fitid", nw.DT(index));
                        datastructure.hi("memo", nw.DF(index));
                        datastructure.hi("name", nw.Dq(index));
                        datastructure.hi("securityid", nw.DD(index));
                        datastructure.hi("subacctfund", nw.Dh(index));
                        datastructure.hi("subacctsec", nw.Dm(index));
                        datastructure.hi("total", nw.Dg(index));
                        datastructure.hi("typedesc", nw.DA(index));
                        datastructure.hi("unitprice", nw.DL(index));
                        datastructure.hi("units", nw.Dp(index));
                        // securityRow is the IndexMap value for this transaction's DD key, cast to
                        // int. The -1 from the empty-key entry, or any other negative value, makes
                        // every sec_ field below an empty string.
                        int securityRow = (int) securityIndex.M(nw.DD(index));
                        // Unlike aggregate, sec_aggregate is set only when outputagg is TRUE, and
                        // no empty value is written for it otherwise.
                        if (datastructure.JK("outputagg").Equals("TRUE"))
                        {
                            datastructure.hi("sec_aggregate", ((securityRow >= 0) ? nw.qB(securityRow) : ""));
                        }
                        datastructure.hi("sec_assetclass", ((securityRow >= 0) ? nw.qw(securityRow) : ""));
                        datastructure.hi("sec_name", ((securityRow >= 0) ? nw.qY(securityRow) : ""));
                        datastructure.hi("sec_ticker", ((securityRow >= 0) ? nw.qS(securityRow) : ""));
                        datastructure.hi("sec_unitprice", ((securityRow >= 0) ? nw.qr(securityRow) : ""));
                        datastructure.hi("sec_yield", ((securityRow >= 0) ? nw.qx(securityRow) : ""));
                        // Each row that passes the limit ends its run of hi calls with one JS call
                        // and continues. The break below is reached only through the row limit.
                        datastructure.JS();
                        continue;
                    }
                    break;
                }
            }
            catch (Exception failure)
            {
                // Only failure.Message is carried on. The exception type, and the ExceptionInfo.d
                // value given to any OfxException, are not passed to the ProcedureException.
                throw new ProcedureException(failure.Message);
            }
        }
    }
}
