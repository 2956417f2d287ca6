/*
 * Defines a procedure that describes a transaction listing as an rsb:info descriptor and, when
 * executed, emits one row per transaction from an OfxClient. Each row also repeats the account's
 * available and ledger balances. Execute reads input from a file given by ofxreadfile, or sets up
 * the client from connection, proxy, firewall and internalconfig inputs and runs it with nd.d.
 * Failures are held until the exchange has been logged and any ofxwritefile output saved.
 * Transactions are ordered through TransactionSortKey entries and trimmed by filter_maxrows, and
 * any exception leaves as a ProcedureException carrying only its message.
 */
using OfxRequests;
using System;
using System.Management;
using System.Security.Cryptography.X509Certificates;

namespace OfxRequests
{
	/// <summary>
	/// Holds no fields itself; Execute stores the context in the inherited ConnectionSettings
	/// before handing the instance to the client.
	/// </summary>
	internal class TransactionsRequest : CertificateAwareResponse, IProcedure, IOfxCallback
	{
		/// <summary>
		/// Concatenates the fixed input declarations and the output declarations for balances,
		/// currency and transaction fields into one rsb:info document and returns it as a string.
		/// </summary>
		public string BuildInfo()
		{
			DescriptionBuilder cPf = new DescriptionBuilder();
			cPf.Wh("<rsb:info desc='Gets transactions of a bank account during a period of time.'>");
			cPf.Wh(OfxSchema.OfxNamespaceDeclaration);
			cPf.Wh(OfxSchema.FiUrlParameter("https://online.americanexpress.com/myca/ofxdl/desktop/desktopDownload.do?request_type=nl_ofxdownload"));
			cPf.Wh(OfxSchema.OrgNameParameter("AMEX"));
			cPf.Wh(OfxSchema.FiIdParameter("3101"));
			cPf.Wh(OfxSchema.AppIdParameter("QWIN"));
			cPf.Wh(OfxSchema.AppVersionParameter("1400"));
			cPf.Wh(OfxSchema.UserInput);
			cPf.Wh(OfxSchema.PasswordInput);
			cPf.Wh(OfxSchema.BankIdParameter(""));
			cPf.Wh(OfxSchema.AccountTypeInput);
			cPf.Wh(OfxSchema.AccountIdParameter(""));
			cPf.Wh(OfxSchema.OfxVersionInput);
			cPf.Wh(OfxSchema.DateRangeInputs);
			cPf.Wh(OfxSchema.SortTxnsInput);
			cPf.Wh(OfxSchema.MaxRowsInput);
			cPf.Wh(OfxSchema.OfxFileInputs);
			cPf.Wh(OfxSchema.LogFileInput);
			cPf.Wh(OfxSchema.ClientUidInput);
			cPf.Wh("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			cPf.Wh("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			cPf.Wh("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			cPf.Wh("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
			cPf.Wh("<input name=internalconfig#     desc='Sets a configuration setting on component.'/>");
			cPf.Wh(OfxSchema.AvailBalanceOutput);
			cPf.Wh(OfxSchema.AvailBalanceDateOutput);
			cPf.Wh(OfxSchema.PrinBalanceOutput);
			cPf.Wh(OfxSchema.PrinBalanceDateOutput);
			cPf.Wh(OfxSchema.TotalPrincipalLtdOutput);
			cPf.Wh(OfxSchema.TotalPrincipalYtdOutput);
			cPf.Wh(OfxSchema.CurrencyCodeOutput);
			cPf.Wh(OfxSchema.TransactionOutputs);
			cPf.Wh("</rsb:info>");
			string result = cPf.ToString();
			return result;
		}
		public void Execute(ProcedureContext a)
		{
			try
			{
				OfxClient nd = new OfxClient();
				// The assignment comes before nd.H(this), so the instance already carries the
				// context when nd receives it.
				this.ConnectionSettings = a;
				nd.H(this);
				// A passing ofxreadfile test bypasses every connection setting and the request
				// itself; rows are then built from whatever nd.ML received.
				if (!StringUtil.UL(a.JK("ofxreadfile")))
				{
					nd.ML(a.Jb(a.JK("ofxreadfile")));
				}
				else
				{
					nd.JQ(a.JK("fi_url"));
					nd.JJ(a.JK("fi_orgname"));
					nd.JH(a.JK("fi_id"));
					nd.Jy(a.JK("appid"));
					nd.JO(a.JK("appversion"));
					nd.Jf(a.JK("user"));
					nd.JP(a.JK("password"));
					nd.P(a.JK("bankid"));
					nd.M(a.JK("accountid"));
					// Exact, case-sensitive comparisons select one of four OfxSchema constants; an
					// unrecognized account type leaves nd.e uncalled.
					string text = a.JK("accounttype");
					if (text.Equals("CHECKING"))
					{
						nd.e(OfxSchema.FirewallNone);
					}
					else
					{
						if (text.Equals("SAVINGS"))
						{
							nd.e(OfxSchema.FirewallTunnel);
						}
						else
						{
							if (text.Equals("MONEY MARKET"))
							{
								nd.e(OfxSchema.FirewallSocks4);
							}
							else
							{
								if (text.Equals("LINE OF CREDIT"))
								{
									nd.e(OfxSchema.FirewallSocks5);
								}
							}
						}
					}
					// Both filter dates are parsed by OfxDate.T and reformatted with this 12-hour,
					// AM/PM pattern before being passed to the client.
					string format = "MM/dd/yyyy hh:mm:ss tt";
					if (!StringUtil.UL(a.JK("filter_startdate")))
					{
						OfxDate cBm2 = OfxDate.T(a.JK("filter_startdate"));
						nd.JG(cBm2.Y(format));
					}
					if (!StringUtil.UL(a.JK("filter_enddate")))
					{
						OfxDate cBm3 = OfxDate.T(a.JK("filter_enddate"));
						nd.Z(cBm3.Y(format));
					}
					if (!StringUtil.UL(a.JK("logtofile")))
					{
						nd.MM("AllowHTTPCompression=false");
						nd.MM("RecordToFile=" + a.JK("logtofile"));
					}
					if (!StringUtil.UL(a.JK("ClientUID")))
					{
						nd.MM("ClientUID=" + a.JK("ClientUID"));
					}
					// Only a positive parsed timeout reaches nd.JI; zero or less keeps the client
					// default.
					int num = NumberUtil.d(a.JK("timeout"));
					if (num > 0)
					{
						nd.JI(num);
					}
					// The check is case-sensitive against "true", and the manual proxy block below
					// repeats it negated, so auto-detection takes precedence over any proxy_server
					// value.
					if (a.JK("proxy_auto").Equals("true"))
					{
						nd.MM("RaiseProxyReadErrors=false");
						nd.MM("ProxyAutoDetect=true");
					}
					if (!StringUtil.UL(a.JK("proxy_server")) && !a.JK("proxy_auto").Equals("true"))
					{
						nd.MM("ProxyServer=" + a.JK("proxy_server"));
						nd.MM("ProxyPort=" + a.JK("proxy_port"));
						// Recognized scheme names become 0 for basic up to 4 for ntlm, following
						// the order of the chain; no setting is added when the value is empty or
						// unrecognized.
						string text2 = a.JK("proxy_authscheme");
						if (!StringUtil.UL(text2))
						{
							if (TextUtil.v(text2, "basic"))
							{
								nd.MM("ProxyAuthScheme=0");
							}
							else
							{
								if (TextUtil.v(text2, "digest"))
								{
									nd.MM("ProxyAuthScheme=1");
								}
								else
								{
									if (TextUtil.v(text2, "proprietary"))
									{
										nd.MM("ProxyAuthScheme=2");
									}
									else
									{
										if (TextUtil.v(text2, "none"))
										{
											nd.MM("ProxyAuthScheme=3");
										}
										else
										{
											if (TextUtil.v(text2, "ntlm"))
											{
												nd.MM("ProxyAuthScheme=4");
											}
										}
									}
								}
							}
						}
						if (!StringUtil.UL(a.JK("proxy_user")))
						{
							nd.MM("ProxyUser=" + a.JK("proxy_user"));
						}
						if (!StringUtil.UL(a.JK("proxy_password")))
						{
							nd.MM("ProxyPassword=" + a.JK("proxy_password"));
						}
						string text3 = a.JK("proxy_authtoken");
						if (!StringUtil.UL(text3))
						{
							nd.MM("ProxyAuthorization=" + text3);
						}
						// Read without an emptiness check; auto, always, never and tunnel become 0
						// to 3, and any other value adds nothing.
						string text4 = a.JK("proxy_ssltype");
						if (TextUtil.v(text4, "auto"))
						{
							nd.MM("ProxySSLType=0");
						}
						else
						{
							if (TextUtil.v(text4, "always"))
							{
								nd.MM("ProxySSLType=1");
							}
							else
							{
								if (TextUtil.v(text4, "never"))
								{
									nd.MM("ProxySSLType=2");
								}
								else
								{
									if (TextUtil.v(text4, "tunnel"))
									{
										nd.MM("ProxySSLType=3");
									}
								}
							}
						}
					}
					string text5 = a.JK("firewall_server");
					// Host and port are set only after nd.f, and the firewall password is
					// forwarded only together with a non-empty firewall user.
					if (!StringUtil.UL(text5))
					{
						nd.f();
						nd.JL(text5);
						nd.JW(NumberUtil.d(a.JK("firewall_port")));
						string text6 = a.JK("firewall_user");
						if (!StringUtil.UL(text6))
						{
							nd.JK(text6);
							nd.Je(a.JK("firewall_password"));
						}
						// none, tunnel, socks4 and socks5 become 0 to 3 in that order; an
						// unmatched type makes no nd.JM call.
						string text7 = a.JK("firewall_type");
						if (TextUtil.v(text7, "none"))
						{
							nd.JM(0);
						}
						else
						{
							if (TextUtil.v(text7, "tunnel"))
							{
								nd.JM(1);
							}
							else
							{
								if (TextUtil.v(text7, "socks4"))
								{
									nd.JM(2);
								}
								else
								{
									if (TextUtil.v(text7, "socks5"))
									{
										nd.JM(3);
									}
								}
							}
						}
					}
					// Raw internalconfig entries are forwarded last, one nd.MM call per index,
					// after every named option has been applied.
					if (a.Jm("internalconfig") > 0)
					{
						int num2 = a.Jh().Sb("internalconfig");
						for (int i = 0; i < num2; i++)
						{
							nd.MM(a.hO("internalconfig", i));
						}
					}
					// Deferring the exception lets the finally block log and the ofxwritefile step
					// run before the failure surfaces.
					OfxException ex = null;
					string file = StringUtil.R(a.JK("logfile"), "");
					try
					{
						if (!StringUtil.UL(file))
						{
							LogWriter.o(file).w(0x2, "[Request] {0} {1}", "GET", nd.q());
						}
						// This is the only step inside the guarded block besides the request log
						// line, so only failures here or in that logging are captured into ex.
						nd.d();
					}
					catch (System.Exception ex2)
					{
						// The operation name prefix is kept in the message text, which is all the
						// outer catch preserves.
						ex = new OfxException("ListBankTransactions:" + ExceptionInfo.u(ex2), ExceptionInfo.d(ex2));
					}
					finally
					{
						// Logging happens on both success and failure; the status line is written
						// once briefly and again with the full headers and transferred data.
						if (!StringUtil.UL(file))
						{
							LogWriter.o(file).w(0x2, "[Response] {0}", nd.MM("StatusLine"));
							string sentRequest = nd.MM("SentHeaders") + "\r\n" + nd.MM("TransferredRequest");
							string password = a.JK("password");
							if (!StringUtil.UL(password))
							{
								// string.Replace swaps each occurrence of the password in the
								// headers and request body for asterisks before they are written.
								sentRequest = sentRequest.Replace(password, "********");
							}
							LogWriter.o(file).M(0x3, "[Request]\r\n[HTTP Headers]\r\n" + sentRequest);
							LogWriter.o(file).M(3, "[Response]\r\n[HTTP Headers]\r\n" + nd.MM("StatusLine") + "\r\n" + nd.MM("TransferredHeaders") + "\r\n" + nd.MM("TransferredData"));
						}
					}
					// The output file is written before the deferred exception is thrown, so it is
					// attempted even when the request failed.
					if (!StringUtil.UL(a.JK("ofxwritefile")))
					{
						nd.Me(a.JK("ofxwritefile"));
					}
					if (ex != null)
					{
						throw ex;
					}
				}
				// Keys combine each row index with its nd.Jc value, the same value emitted as
				// dateposted, so the sort orders transactions by that column.
				TransactionList csd = new TransactionList();
				for (int i = 0; i < nd.P(); i++)
				{
					csd.Add(new TransactionSortKey(i, nd.Jc(i)));
				}
				csd.Sort();
				int num3 = 0;
				for (int i = 0; i < nd.P(); i++)
				{
					// Breaking only once i exceeds the limit lets one row more than the limit
					// through; a limit of 0 still emits row 0.
					if (!StringUtil.UL(a.JK("filter_maxrows")) && i > StringUtil.UU(a.JK("filter_maxrows")))
					{
						break;
					}
					// "ASC" reverses the walk over the sorted list: with 4 rows, i = 1 picks
					// position 2; any other value walks it front to back.
					if (a.JK("").Equals("ASC"))
					{
						num3 = ((TransactionSortKey)csd.B(nd.P() - 1 - i)).GetOrdinal();
					}
					else
					{
						num3 = ((TransactionSortKey)csd.B(i)).GetOrdinal();
					}
					// These four balance values and the currency code take no row index, so each
					// row repeats the same account-level values.
					a.hi("availbalance", nd.l());
					a.hi("availbalancedate", nd.T());
					a.hi("ledgerbalance", nd.o());
					a.hi("ledgerbalancedate", nd.X());
					a.hi("currencycode", nd.I());
					// The aggregate column is filled only for the exact string "TRUE"; otherwise
					// it is written empty so the column still appears on every row.
					if (a.JK("outputagg").Equals("TRUE"))
					{
						a.hi("aggregate", nd.JT(num3));
					}
					else
					{
						a.hi("aggregate", "");
					}
					a.hi("amount", nd.Jn(num3));
					a.hi("date", nd.JA(num3));
					a.hi("dateposted", nd.Jc(num3));
					a.hi("escrow", nd.Jv(num3));
					a.hi("fitid", nd.JR(num3));
					a.hi("interest", nd.Ju(num3));
					a.hi("memo", nd.JB(num3));
					a.hi("payeename", nd.JZ(num3));
					a.hi("principal", nd.MH(num3));
					a.hi("txntypedesc", nd.MJ(num3));
					a.hi("checknumber", nd.Jx(num3));
					a.hi("imageref", nd.Jd(num3));
					a.hi("imagereftype", nd.Js(num3));
					a.JS();
				}
			}
			catch (System.Exception error)
			{
				// Replacing the exception with a ProcedureException keeps only the message, so
				// callers see neither the original type nor its stack trace.
				throw new ProcedureException(error.Message);
			}
		}
	}
}
