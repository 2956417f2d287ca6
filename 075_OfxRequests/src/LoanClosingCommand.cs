/*
 * Describes and runs a procedure that yields one output row per loan entry of an OfxClient,
 * carrying balance, date, payment and interest fields. BuildInfoXml returns the rsb:info
 * description of the inputs and outputs. Execute picks a path from the StringUtil.UL test of the
 * ofxreadfile value. It either configures the client inline (loan type, date filters, recording,
 * timeout, proxy, firewall and internalconfig values) and attempts an exchange, or feeds the
 * client from Jb on that value. Both paths end in the same sorted row loop, and any failure leaves
 * as a ProcedureException.
 */
namespace OfxRequests
{
    using System;

    internal class LoanClosingCommand : CertificateAwareResponse, IProcedure, IOfxOperation
    {
        /// <summary>
        /// Returns DescriptionBuilder.ToString after a fixed run of Wh calls between the opening
        /// rsb:info element and its closing tag. The three institution parameters are passed empty
        /// strings, while app id and app version keep fixed defaults.
        /// </summary>
        public string BuildInfoXml()
        {
            DescriptionBuilder datastructure = new DescriptionBuilder();
            datastructure.Wh("<rsb:info desc='Gets transactions of a bank account during a period of time.'>");
            datastructure.Wh(OfxSchema.OfxNamespaceDeclaration);
            datastructure.Wh(OfxSchema.FiUrlParameter(""));
            datastructure.Wh(OfxSchema.OrgNameParameter(""));
            datastructure.Wh(OfxSchema.FiIdParameter(""));
            datastructure.Wh(OfxSchema.AppIdParameter("QWIN"));
            datastructure.Wh(OfxSchema.AppVersionParameter("1400"));
            datastructure.Wh(OfxSchema.UserInput);
            datastructure.Wh(OfxSchema.PasswordInput);
            // Execute maps the loan type input's value to one of nine OfxSchema loan constants.
            datastructure.Wh(OfxSchema.LoanTypeInput);
            datastructure.Wh(OfxSchema.AccountIdParameter(""));
            datastructure.Wh(OfxSchema.OfxVersionInput);
            datastructure.Wh(OfxSchema.DateRangeInputs);
            datastructure.Wh(OfxSchema.SortTxnsInput);
            datastructure.Wh(OfxSchema.MaxRowsInput);
            datastructure.Wh(OfxSchema.OfxFileInputs);
            datastructure.Wh(OfxSchema.LogFileInput);
            datastructure.Wh(OfxSchema.ClientUidInput);
            datastructure.Wh("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            datastructure.Wh("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            datastructure.Wh("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            datastructure.Wh("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
            datastructure.Wh("<input name=internalconfig#     desc='Sets a configuration setting on component.'/>");
            datastructure.Wh(OfxSchema.CurrencyCodeOutput);
            datastructure.Wh(OfxSchema.StatementPeriodOutputs);
            datastructure.Wh(OfxSchema.LoanPaymentOutputs);
            datastructure.Wh("</rsb:info>");
            string text = datastructure.ToString();
            return text;
        }

        /// <summary>
        /// Runs the procedure, making each output row a run of hi calls ended by one JS call. Any
        /// exception, including the error held from a failed exchange, is rethrown as a
        /// ProcedureException that keeps only the message.
        /// </summary>
        public void Execute(ProcedureContext datastructure)
        {
            try
            {
                OfxClient nx = new OfxClient();
                // The context is stored as ConnectionSettings before this object is passed to
                // nx.q, so it is already in place for anything the client does with this instance
                // afterwards.
                this.ConnectionSettings = datastructure;
                nx.q((IOfxOperation) this);
                // When the UL test on ofxreadfile is true, every connection step below runs and an
                // exchange is attempted. Otherwise the else branch feeds the client from Jb and
                // skips them all, including logging and the ofxwritefile step.
                if (StringUtil.UL(datastructure.JK("ofxreadfile")))
                {
                    nx.te(datastructure.JK("fi_url"));
                    nx.tq(datastructure.JK("fi_orgname"));
                    nx.tt(datastructure.JK("fi_id"));
                    nx.tN(datastructure.JK("appid"));
                    nx.tP(datastructure.JK("appversion"));
                    nx.tL(datastructure.JK("user"));
                    nx.ts(datastructure.JK("password"));
                    nx.B(datastructure.JK("accountid"));
                    // Matching is exact and case-sensitive, and the two-word values SMALL BUSINESS
                    // and HOME EQUITY must keep their single space. A value matching none of the
                    // nine makes no nx.j call at all.
                    string loanType = datastructure.JK("loantype");
                    if (loanType.Equals("AUTO"))
                    {
                        nx.j(OfxSchema.LoanAuto);
                    }
                    else if (loanType.Equals("CONSUMER"))
                    {
                        nx.j(OfxSchema.LoanConsumer);
                    }
                    else if (loanType.Equals("MORTGAGE"))
                    {
                        nx.j(OfxSchema.LoanMortgage);
                    }
                    else if (loanType.Equals("COMMERCIAL"))
                    {
                        nx.j(OfxSchema.LoanCommercial);
                    }
                    else if (loanType.Equals("STUDENT"))
                    {
                        nx.j(OfxSchema.LoanStudent);
                    }
                    else if (loanType.Equals("MILITARY"))
                    {
                        nx.j(OfxSchema.LoanMilitary);
                    }
                    else if (loanType.Equals("SMALL BUSINESS"))
                    {
                        nx.j(OfxSchema.LoanSmallBusiness);
                    }
                    else if (loanType.Equals("CONSTRUCTION"))
                    {
                        nx.j(OfxSchema.LoanConstruction);
                    }
                    else if (loanType.Equals("HOME EQUITY"))
                    {
                        nx.j(OfxSchema.LoanHomeEquity);
                    }
                    // Both date filters reformat through this 12-hour pattern with an AM/PM
                    // designator after OfxDate.T parses the input. A filter whose UL test is true
                    // makes no tA or tG call.
                    string format = "MM/dd/yyyy hh:mm:ss tt";
                    if (!StringUtil.UL(datastructure.JK("filter_startdate")))
                    {
                        OfxDate date = new OfxDate();
                        date = OfxDate.T(datastructure.JK("filter_startdate"));
                        nx.tA(date.Y(format));
                    }
                    if (!StringUtil.UL(datastructure.JK("filter_enddate")))
                    {
                        OfxDate date = new OfxDate();
                        date = OfxDate.T(datastructure.JK("filter_enddate"));
                        nx.tG(date.Y(format));
                    }
                    // A logtofile value produces two strings. AllowHTTPCompression=false is always
                    // passed before RecordToFile, and the two are never passed separately.
                    if (!StringUtil.UL(datastructure.JK("logtofile")))
                    {
                        nx.qG("AllowHTTPCompression=false");
                        nx.qG("RecordToFile=" + datastructure.JK("logtofile"));
                    }
                    if (!StringUtil.UL(datastructure.JK("ClientUID")))
                    {
                        nx.qG("ClientUID=" + datastructure.JK("ClientUID"));
                    }
                    // Only a positive number reaches nx.to. Zero or a negative result from
                    // NumberUtil.d skips the call.
                    int timeout = NumberUtil.d(datastructure.JK("timeout"));
                    if (timeout > 0)
                    {
                        nx.to(timeout);
                    }
                    // Only the exact lowercase string 'true' matches, both here and in the proxy
                    // condition below.
                    if (datastructure.JK("proxy_auto").Equals("true"))
                    {
                        nx.qG("RaiseProxyReadErrors=false");
                        nx.qG("ProxyAutoDetect=true");
                    }
                    // The manual proxy settings apply only when proxy_auto did not match 'true',
                    // so auto detection takes precedence over proxy_server. ProxyPort is passed
                    // whenever this block runs.
                    if (!StringUtil.UL(datastructure.JK("proxy_server")) && !datastructure.JK("proxy_auto").Equals("true"))
                    {
                        nx.qG("ProxyServer=" + datastructure.JK("proxy_server"));
                        nx.qG("ProxyPort=" + datastructure.JK("proxy_port"));
                        string authScheme = datastructure.JK("");
                        // Scheme names map to fixed ProxyAuthScheme numbers through TextUtil.v:
                        // basic 0, digest 1, proprietary 2, none 3, ntlm 4. A name matching none
                        // of them adds no ProxyAuthScheme string.
                        if (!StringUtil.UL(authScheme))
                        {
                            if (TextUtil.v(authScheme, "basic"))
                            {
                                nx.qG("ProxyAuthScheme=" + 0);
                            }
                            else if (TextUtil.v(authScheme, "digest"))
                            {
                                nx.qG("ProxyAuthScheme=" + 1);
                            }
                            else if (TextUtil.v(authScheme, "proprietary"))
                            {
                                nx.qG("ProxyAuthScheme=" + 2);
                            }
                            else if (TextUtil.v(authScheme, "none"))
                            {
                                nx.qG("ProxyAuthScheme=" + 3);
                            }
                            else if (TextUtil.v(authScheme, "ntlm"))
                            {
                                nx.qG("ProxyAuthScheme=" + 4);
                            }
                        }
                        // User and password are passed independently, each only when its own UL
                        // test is false.
                        if (!StringUtil.UL(datastructure.JK("proxy_user")))
                        {
                            nx.qG("ProxyUser=" + datastructure.JK("proxy_user"));
                        }
                        if (!StringUtil.UL(datastructure.JK("proxy_password")))
                        {
                            nx.qG("ProxyPassword=" + datastructure.JK("proxy_password"));
                        }
                        // A token is passed as ProxyAuthorization in addition to any user and
                        // password, not in place of them.
                        string authToken = datastructure.JK("proxy_authtoken");
                        if (!StringUtil.UL(authToken))
                        {
                            nx.qG("ProxyAuthorization=" + authToken);
                        }
                        // SSL type names map to ProxySSLType 0 to 3 in the order auto, always,
                        // never, tunnel, and an unmatched name adds nothing. Like the rest of the
                        // proxy steps, this runs only inside the manual proxy block.
                        string sslType = datastructure.JK("proxy_ssltype");
                        if (TextUtil.v(sslType, "auto"))
                        {
                            nx.qG("ProxySSLType=" + 0);
                        }
                        else if (TextUtil.v(sslType, "always"))
                        {
                            nx.qG("ProxySSLType=" + 1);
                        }
                        else if (TextUtil.v(sslType, "never"))
                        {
                            nx.qG("ProxySSLType=" + 2);
                        }
                        else if (TextUtil.v(sslType, "tunnel"))
                        {
                            nx.qG("ProxySSLType=" + 3);
                        }
                    }
                    string firewallServer = datastructure.JK("firewall_server");
                    // The firewall steps run only when the UL test on firewall_server is false.
                    // They begin with nx.f() before the host and port calls, and the port string
                    // goes through NumberUtil.d before tf.
                    if (!StringUtil.UL(firewallServer))
                    {
                        nx.f();
                        nx.tj(firewallServer);
                        nx.tf(NumberUtil.d(datastructure.JK("firewall_port")));
                        string firewallUser = datastructure.JK("firewall_user");
                        // The password is passed only together with a user, so a firewall password
                        // without a user never reaches the client.
                        if (!StringUtil.UL(firewallUser))
                        {
                            nx.td(firewallUser);
                            nx.ty(datastructure.JK("firewall_password"));
                        }
                        // Firewall type names map to tB values: none 0, tunnel 1, socks4 2, socks5
                        // 3. An unmatched name makes no tB call.
                        string firewallType = datastructure.JK("firewall_type");
                        if (TextUtil.v(firewallType, "none"))
                        {
                            nx.tB(0);
                        }
                        else if (TextUtil.v(firewallType, "tunnel"))
                        {
                            nx.tB(1);
                        }
                        else if (TextUtil.v(firewallType, "socks4"))
                        {
                            nx.tB(2);
                        }
                        else if (TextUtil.v(firewallType, "socks5"))
                        {
                            nx.tB(3);
                        }
                    }
                    // Each internalconfig entry goes to qG unchanged, the same call that takes the
                    // fixed Name=value strings above. It runs after them in call order. The guard
                    // uses Jm on the context, while the loop count comes from Sb on Jh(), and both
                    // are given the same key.
                    if (datastructure.Jm("internalconfig") > 0)
                    {
                        int configCount = datastructure.Jh().Sb("internalconfig");
                        for (int i = 0; i < configCount; i++)
                        {
                            nx.qG(datastructure.hO("internalconfig", i));
                        }
                    }
                    // The failure of the argument-free nx.d call is held in error rather than
                    // thrown at once. This lets the finally log writes and the ofxwritefile step
                    // run first.
                    OfxException error = null;
                    string logFile = StringUtil.R(datastructure.JK("logfile"), "");
                    try
                    {
                        if (!StringUtil.UL(logFile))
                        {
                            LogWriter.o(logFile).w(2, "[Request] {0} {1}", new string[2] { "GET", nx.I() });
                        }
                        nx.d();
                    }
                    catch (Exception exception)
                    {
                        // The ListLoanClosingDetails prefix keeps the operation's name in the
                        // message, which is the only part the outer ProcedureException carries.
                        error = new OfxException("ListLoanClosingDetails:" + ExceptionInfo.u(exception), ExceptionInfo.d(exception));
                    }
                    finally
                    {
                        // Because these writes sit in finally, they run whether nx.d completed or
                        // threw. The same qG call that took Name=value strings is here given bare
                        // keys such as StatusLine, and its results are written.
                        if (!StringUtil.UL(logFile))
                        {
                            LogWriter.o(logFile).w(2, "[Response] {0}", new string[1] { nx.qG("StatusLine") });
                            LogWriter.o(logFile).M(3, "[Request]\r\n[HTTP Headers]\r\n" + nx.qG("SentHeaders") + "\r\n" + nx.qG("TransferredRequest"));
                            LogWriter.o(logFile).M(3, "[Response]\r\n[HTTP Headers]\r\n" + nx.qG("StatusLine") + "\r\n" + nx.qG("TransferredHeaders") + "\r\n" + nx.qG("TransferredData"));
                        }
                    }
                    // This runs before the held error is thrown, so the qq call is made even after
                    // a failed exchange.
                    if (!StringUtil.UL(datastructure.JK("ofxwritefile")))
                    {
                        nx.qq(datastructure.JK("ofxwritefile"));
                    }
                    if (error != null)
                    {
                        throw error;
                    }
                }
                else
                {
                    nx.qt(datastructure.Jb(datastructure.JK("ofxreadfile")));
                }
                // Sort keys pair each position with its nx.s value, the same value later output as
                // dateopen. GetOrdinal maps each sorted position back to the client's own index.
                TransactionList sortKeys = new TransactionList();
                int x;
                for (x = 0; x < nx.e(); x++)
                {
                    sortKeys.Add(new TransactionSortKey(x, nx.s(x)));
                }
                sortKeys.Sort();
                int index = 0;
                for (x = 0; x < nx.e(); x++)
                {
                    // A row passes when the UL test on filter_maxrows is true, or while x is at
                    // most UU's number. The first x past it ends the loop, so a number of 3 emits
                    // the rows at x = 0 through 3.
                    if (StringUtil.UL(datastructure.JK("filter_maxrows")) || x <= StringUtil.UU(datastructure.JK("filter_maxrows")))
                    {
                        // This branch reads sort positions from the end. With e() at 4, x = 0
                        // reads position 3, giving the reverse of the else branch.
                        if (datastructure.JK("").Equals("ASC"))
                        {
                            index = ((TransactionSortKey) sortKeys.B(nx.e() - 1 - x)).GetOrdinal();
                        }
                        else
                        {
                            index = ((TransactionSortKey) sortKeys.B(x)).GetOrdinal();
                        }
                        // Only the exact, case-sensitive TRUE fills aggregate. Every other value
                        // writes an empty string.
                        if (datastructure.JK("outputagg").Equals("TRUE"))
                        {
                            datastructure.hi("aggregate", nx.f(index));
                        }
                        else
                        {
                            datastructure.hi("aggregate", "");
                        }
                        // All ten loan fields come from nx accessors called with the same index,
                        // so they describe one entry. Unlike the investment procedure, no security
                        // lookup is involved.
                        datastructure.hi("balanceopening", nx.d(index));
                        datastructure.hi("dateopen", nx.s(index));
                        datastructure.hi("dateclose", nx.e(index));
                        datastructure.hi("datestart", nx.A(index));
                        datastructure.hi("dateend", nx.P(index));
                        datastructure.hi("datedue", nx.N(index));
                        datastructure.hi("minimumpayment", nx.I(index));
                        datastructure.hi("interestrate", nx.o(index));
                        datastructure.hi("interestratetype", nx.c(index));
                        datastructure.hi("totalinterest", nx.k(index));
                        // Each row that passes the limit ends with one JS call. The break below is
                        // reached only through the row limit.
                        datastructure.JS();
                        continue;
                    }
                    break;
                }
            }
            catch (Exception failure)
            {
                // Only the message is carried on. The exception type, and the ExceptionInfo.d
                // value given to any OfxException, are dropped here.
                throw new ProcedureException(failure.Message);
            }
        }
    }
}
