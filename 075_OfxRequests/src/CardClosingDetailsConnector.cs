/*
 * Describes and runs a procedure that gets credit card statement closing details over OFX, either
 * live or from a saved OFX file, and emits one output row per statement. BuildInfoRequest returns
 * the rsb:info text that lists the inputs, their fixed defaults and the outputs. Execute hands the
 * connector to a new OfxRequest as its host. It then either configures that request from the
 * context's inputs and sends it through k, or loads the content named by ofxreadfile. Finally it
 * orders the statements by the value also output as dateopen and writes each kept statement's
 * fields to the context.
 */
using System;

namespace OfxRequests {

/// <summary>
/// Lists the closing details of the credit card statements.
/// </summary>
internal class CardClosingDetailsConnector : CertificateAwareResponse, IProcedure, IConnectorHost
{
	/// <summary>
	/// Get component definition
	/// </summary>
	public string BuildInfoRequest()
	{
		// The parts are appended in order and joined by ToString, so the rsb:info opening tag has
		// to go first and the closing tag last.
		DescriptionBuilder builder = new DescriptionBuilder();
		builder.Wh("<rsb:info desc='Lists account information and available services for account accessible by the user.'>");

		builder.Wh(OfxSchema.OfxNamespaceDeclaration);
		// These five entries take fixed literal arguments rather than values supplied by the
		// caller.
		builder.Wh(OfxSchema.FiUrlParameter("https://online.americanexpress.com/myca/ofxdl/desktop/desktopDownload.do?request_type=nl_ofxdownload"));
		builder.Wh(OfxSchema.OrgNameParameter("AMEX"));
		builder.Wh(OfxSchema.FiIdParameter("3101"));
		builder.Wh(OfxSchema.AppIdParameter("QWIN"));
		builder.Wh(OfxSchema.AppVersionParameter("1400"));
		builder.Wh(OfxSchema.UserInput);
		builder.Wh(OfxSchema.PasswordInput);
		builder.Wh(OfxSchema.CreditCardNumberInput);
		builder.Wh(OfxSchema.OfxVersionInput);
		builder.Wh(OfxSchema.DateRangeInputs);
		builder.Wh(OfxSchema.SortTxnsInput);
		builder.Wh(OfxSchema.MaxRowsInput);
		builder.Wh(OfxSchema.OfxFileInputs);
		builder.Wh(OfxSchema.LogFileInput);
		builder.Wh(OfxSchema.ClientUidInput);
		builder.Wh(OfxSchema.OutputAggInput);

		// Execute makes no iu call when the parsed timeout is zero or negative, so the 0 described
		// here and a non-numeric value behave alike.
		builder.Wh("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");

		// Execute applies proxy_server and the settings after it only when proxy_server passes its
		// check and proxy_auto is not exactly true.
		builder.Wh("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />"
			+ "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />"
			+ "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />"
			+ "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />"
			+ "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />"
			+ "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />"
			+ "<input name='proxy_authtoken'   desc='The proxy authentication token.' />"
			+ "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");

		// Execute checks firewall_server first, and the other firewall inputs matter only when
		// that check passes.
		builder.Wh("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />"
			+ "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />"
			+ "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />"
			+ "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />"
			+ "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");

		builder.Wh("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");

		builder.Wh("<input name=internalconfig#     desc='Sets a configuration setting on component.'/>");

		builder.Wh(OfxSchema.CurrencyCodeOutput);
		builder.Wh(OfxSchema.StatementPeriodOutputs);
		builder.Wh(OfxSchema.CreditCardStatementOutputs);
		builder.Wh("</rsb:info>");
		string info = builder.ToString();
		return info;
	}

	/// <summary>
	/// Executes component
	/// </summary>
	public void Execute(ProcedureContext context)
	{
		try
		{
			OfxRequest request = new OfxRequest();
			// ConnectionSettings is assigned from the context before the connector passes itself
			// to request.H as its IConnectorHost.
			this.ConnectionSettings = context;
			request.H((IConnectorHost)this);

			// When ofxreadfile passes the UL check, this branch builds and sends a live request;
			// the else branch instead loads context.Jb for that name and skips all network setup,
			// logging and ofxwritefile.
			if (StringUtil.UL(context.JK("ofxreadfile")))
			{
				request.iK(context.JK("fi_url"));
				request.iT(context.JK("fi_orgname"));
				request.ia(context.JK("fi_id"));
				request.im(context.JK("appid"));
				request.iy(context.JK("appversion"));
				request.ie(context.JK("user"));
				request.iQ(context.JK("password"));
				request.w(context.JK("ccnumber"));

                // This is a month-first, 12-hour pattern with an AM/PM designator, and both filter
                // dates are re-formatted with it before being passed on.
                string dateFormat = "MM/dd/yyyy hh:mm:ss tt";
				if (!(StringUtil.UL(context.JK("filter_startdate"))))
				{
                    OfxDate startDate = new OfxDate();
					// The OfxDate built on the line above is replaced at once, so only the value
					// from OfxDate.T is used.
					startDate = OfxDate.T(context.JK("filter_startdate"));
					request.iV(startDate.Y(dateFormat));
				}

				if (!(StringUtil.UL(context.JK("filter_enddate"))))
				{
                    OfxDate endDate = new OfxDate();
					endDate = OfxDate.T(context.JK("filter_enddate"));
					request.iw(endDate.Y(dateFormat));
				}

				if (!(StringUtil.UL(context.JK("logtofile"))))
				{
					// When logtofile is given, AllowHTTPCompression=false is sent along with
					// RecordToFile, both in Hw's Key=value form.
					request.Hw("AllowHTTPCompression=false");
					request.Hw("RecordToFile=" + context.JK("logtofile"));
				}

				if (!(StringUtil.UL(context.JK("ClientUID"))))
				{
					request.Hw("ClientUID=" + context.JK("ClientUID"));
				}
                // For example, a timeout of 60 leads to iu(60), while a result of 0 or less makes
                // no iu call.
                int timeout = NumberUtil.d(context.JK("timeout"));
				if (!(timeout <= 0))
				{
					request.iu(timeout);
				}

				// Because of the double negation, this runs only when proxy_auto equals the exact
				// lowercase string true; TRUE does not match.
				if (!(!context.JK("proxy_auto").Equals("true")))
				{
					request.Hw("RaiseProxyReadErrors=false");
					request.Hw("ProxyAutoDetect=true");
				}
				// Manual proxy settings apply only when proxy_auto is not exactly true, so
				// automatic detection wins over an explicit server.
				if (!(StringUtil.UL(context.JK("proxy_server")) || context.JK("proxy_auto").Equals("true")))
				{
					request.Hw("ProxyServer=" + context.JK("proxy_server"));
					request.Hw("ProxyPort=" + context.JK("proxy_port"));
                    string authScheme = context.JK("");
					if (!(StringUtil.UL(authScheme)))
					{
						// The first branch whose TextUtil.v check passes sends its number. For
						// example, digest gives ProxyAuthScheme=1, and a value matching none of
						// the five sends nothing.
						if (TextUtil.v(authScheme, "basic"))
						{
							request.Hw("ProxyAuthScheme=" + 0);
						}
						else
							if (TextUtil.v(authScheme, "digest"))
						{
							request.Hw("ProxyAuthScheme=" + 1);
						}
						else
							if (TextUtil.v(authScheme, "proprietary"))
						{
							request.Hw("ProxyAuthScheme=" + 2);
						}
						else
							if (TextUtil.v(authScheme, "none"))
						{
							request.Hw("ProxyAuthScheme=" + 3);
						}
						else
							if (TextUtil.v(authScheme, "ntlm"))
						{
							request.Hw("ProxyAuthScheme=" + 4);
						}
					}

					if (!(StringUtil.UL(context.JK("proxy_user"))))
					{
						request.Hw("ProxyUser=" + context.JK("proxy_user"));
					}
					if (!(StringUtil.UL(context.JK("proxy_password"))))
					{
						request.Hw("ProxyPassword=" + context.JK("proxy_password"));
					}

                    string authToken = context.JK("proxy_authtoken");
					if (!(StringUtil.UL(authToken)))
					{
						request.Hw("ProxyAuthorization=" + authToken);
					}
                    string sslType = context.JK("proxy_ssltype");
					// The SSL type follows the same chain: auto 0, always 1, never 2, tunnel 3.
					// Unlike the auth scheme, this chain has no UL check in front of it.
					if (TextUtil.v(sslType, "auto"))
					{
						request.Hw("ProxySSLType=" + 0);
					}
					else
						if (TextUtil.v(sslType, "always"))
					{
						request.Hw("ProxySSLType=" + 1);
					}
					else
						if (TextUtil.v(sslType, "never"))
					{
						request.Hw("ProxySSLType=" + 2);
					}
					else
						if (TextUtil.v(sslType, "tunnel"))
					{
						request.Hw("ProxySSLType=" + 3);
					}
				}

                string firewallServer = context.JK("firewall_server");
				if (!(StringUtil.UL(firewallServer)))
				{
					// The firewall calls begin with g. Credentials are passed only when
					// firewall_user passes its check, and then firewall_password is passed as
					// read.
					request.g();
					request.@is(firewallServer);
					request.ic(NumberUtil.d(context.JK("firewall_port")));

                    string firewallUser = context.JK("firewall_user");
					if (!(StringUtil.UL(firewallUser)))
					{
						request.iD(firewallUser);
						request.ip(context.JK("firewall_password"));
					}

                    string firewallType = context.JK("firewall_type");

					// The firewall type maps none to 0, tunnel to 1, socks4 to 2 and socks5 to 3
					// for iX; any other value makes no iX call.
					if (TextUtil.v(firewallType, "none"))
					{
						request.iX(0);
					}
					else
						if (TextUtil.v(firewallType, "tunnel"))
					{
						request.iX(1);
					}
					else
						if (TextUtil.v(firewallType, "socks4"))
					{
						request.iX(2);
					}
					else
						if (TextUtil.v(firewallType, "socks5"))
					{
						request.iX(3);
					}
				}

				// Entries are forwarded only when Jm reports more than zero. The loop count comes
				// from Jh().Sb, and each hO entry goes to Hw unchanged.
				if (!(context.Jm("internalconfig") <= 0))
				{
                    int configCount = context.Jh().Sb("internalconfig");
                    for (int i = 0; i < configCount; i++)
					{
						request.Hw(context.hO("internalconfig", i));
					}
				}

                // This holds a failure from the send so that the finally block can log it and
                // ofxwritefile can run before the error is rethrown.
                OfxException error = null;

				try
				{
                    string logFile = StringUtil.R(context.JK("logfile"), "");
					if (!(StringUtil.UL(logFile)))
					{
						LogWriter.o(logFile).w(2, "[Request] {0} {1}", new string[] { "GET", request.I() });
					}
					request.k();
				}
				catch (System.Exception ex)
				{
					// Any exception from k is wrapped with a ListCCClosingDetails: prefix and kept
					// here rather than thrown.
					error = new OfxException("ListCCClosingDetails:" + ExceptionInfo.u(ex), ExceptionInfo.d(ex));
				}
				finally
				{
                    // This runs after success or failure. A non-empty password is replaced by
                    // ******** inside the transferred request text before that text is logged.
                    string logFile = StringUtil.R(context.JK("logfile"), "");
					if (!(StringUtil.UL(logFile)))
					{
						LogWriter.o(logFile).w(2, "[Response] {0}", new string[] { request.Hw("StatusLine") });
						string sentRequest = request.Hw("TransferredRequest");
						string password = context.JK("password");
						if (!StringUtil.UL(password) && sentRequest != null)
						{
							sentRequest = sentRequest.Replace(password, "********");
						}
						LogWriter.o(logFile).M(3, "[Request]\r\n[HTTP Headers]\r\n" + request.Hw("SentHeaders") + "\r\n" + sentRequest);
						LogWriter.o(logFile).M(3, "[Response]\r\n[HTTP Headers]\r\n" + request.Hw("StatusLine") + "\r\n" + request.Hw("TransferredHeaders")
							+ "\r\n" + request.Hw("TransferredData"));
					}
				}

				// This is reached even after a failed send, because the error is thrown only
				// afterwards.
				if (!(StringUtil.UL(context.JK("ofxwritefile"))))
				{
					request.HT(context.JK("ofxwritefile"));
				}

				if (!(error == null))
				{
					throw (error);
				}
			}
			else
			{
				request.Ha(context.Jb(context.JK("ofxreadfile")));
			}

            // Each statement's position is paired with the value later output as dateopen and then
            // sorted, so GetOrdinal maps a sorted position back to a statement index.
            TransactionList sortKeys = new TransactionList();

            for (int i = 0; i < request.w(); i++)
			{
				sortKeys.Add(new TransactionSortKey(i, request.B(i)));
			}

			sortKeys.Sort();

            int index = 0;
            for (int row = 0; row < request.w(); row++)
			{
				// When filter_maxrows passes the UL check, every row is kept. Otherwise a row is
				// kept while it is not above the parsed value; for example, 3 lets rows 0 through
				// 3 through, and later rows are skipped.
				if (StringUtil.UL(context.JK("filter_maxrows")) || !(row > StringUtil.UU(context.JK("filter_maxrows"))))
				{
					// When the value read here equals ASC, positions are taken from the end of the
					// sorted list. With 5 statements, row 0 then maps to sorted position 4, and
					// otherwise to 0.
					if (!(!context.JK("").Equals("ASC")))
					{
						index = ((TransactionSortKey)sortKeys.B(request.w() - 1 - row)).GetOrdinal();
					}
					else
					{
						index = ((TransactionSortKey)sortKeys.B(row)).GetOrdinal();
					}

					// aggregate gets T only when outputagg is exactly TRUE; otherwise it is set to
					// an empty string, so it is still written for every kept row.
					if (!(!context.JK("outputagg").Equals("TRUE")))
					{
						context.hi("aggregate", request.T(index));
					}
					else
					{
						context.hi("aggregate", "");
					}

					context.hi("balanceopening", request.s(index));
					context.hi("dateopen", request.B(index));
					context.hi("dateclose", request.e(index));
					context.hi("datestart", request.R(index));
					context.hi("dateend", request.j(index));
					context.hi("balanceclosing", request.X(index));
					context.hi("datedue", request.u(index));
					context.hi("minimumpayment", request.f(index));
					context.hi("creditlimit", request.c(index));
					context.hi("totalcredit", request.@in(index));
					context.hi("totaldebit", request.ii(index));
					context.hi("totalfees", request.iH(index));
					// JS follows the last value of each kept row.
					context.JS();
				}
			}
		}
		catch (System.Exception e)
		{
			// Every failure, including the rethrown OfxException, becomes a ProcedureException
			// built from e.Message alone.
			throw (new ProcedureException(e.Message));
		}
	}
}

}
