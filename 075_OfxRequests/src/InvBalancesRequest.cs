/*
 * Three procedure classes share one pattern: BuildInfoRequest returns a markup description of the
 * procedure's inputs and outputs, and a Run method turns context values into output rows. Each Run
 * method assigns the context to the inherited ConnectionSettings member, configures a new
 * IConnectionSettings from context values, then takes one of two paths chosen by StringUtil.UL on
 * ofxreadfile: call H with optional logging and an optional Di call for ofxwritefile, or pass Dc
 * the result of context.Jb for ofxreadfile. Rows are then emitted as runs of context.hi calls,
 * each closed by context.JS. Any failure leaves a Run method as a ProcedureException that carries
 * only the message text.
 */
using System;

	namespace OfxRequests {
		/// <summary>
		/// Balance listing procedure; among the five boolean request flags only FL is set true, and
		/// each output row corresponds to one index below request.l().
		/// </summary>
		internal class InvBalancesRequest: CertificateAwareResponse,IProcedure,IRequestContext{
			/// <summary>
			/// Hands each fragment to Wh in a fixed order, opening rsb:info first and closing it
			/// last, and returns the builder's ToString; moving the closing tag would leave later
			/// fragments outside the element.
			/// </summary>
			public string BuildInfoRequest() 
			{
			
				DescriptionBuilder sb = new DescriptionBuilder();
				sb.Wh("<rsb:info desc='Lists account information and available services for account accessible by the user.'>");
				sb.Wh(OfxSchema.OfxNamespaceDeclaration);
				// The FI parameters get fixed default values here; AccountIdParameter is given an
				// empty string, so no account is preset.
				sb.Wh(OfxSchema.FiUrlParameter("https://ofxs.ameritrade.com/cgi-bin/apps/OFX"));
				sb.Wh(OfxSchema.OrgNameParameter("ameritrade.com"));
				sb.Wh(OfxSchema.FiIdParameter("5024"));
				sb.Wh(OfxSchema.BrokerIdParameter("ameritrade.com"));
				sb.Wh(OfxSchema.AccountIdParameter(""));
				sb.Wh(OfxSchema.AppIdParameter("QWIN"));
				sb.Wh(OfxSchema.AppVersionParameter("1400"));
				sb.Wh(OfxSchema.UserInput);
				sb.Wh(OfxSchema.PasswordInput);
				sb.Wh(OfxSchema.OfxVersionInput);
				// This procedure advertises AsOfDateInput, matching the asofdate value the run
				// method reads.
				sb.Wh(OfxSchema.AsOfDateInput);
				sb.Wh(OfxSchema.SortTxnsInput);
				sb.Wh(OfxSchema.MaxRowsInput);
				sb.Wh(OfxSchema.OfxFileInputs);
				sb.Wh(OfxSchema.LogFileInput);
				sb.Wh(OfxSchema.ClientUidInput);
				sb.Wh(OfxSchema.OutputAggInput);
				// The timeout, proxy, firewall and sslcert inputs are written as literal markup
				// rather than through OfxSchema helpers, so any change to them must be made in all
				// three classes.
				sb.Wh("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
				sb.Wh("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
				sb.Wh("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
				sb.Wh("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
				sb.Wh("<input name=internalconfig#     desc='Sets a configuration setting on component.'/>");
				// Output columns follow the inputs: statement date and currency code, then the
				// balance columns that the row loop fills.
				sb.Wh(OfxSchema.StatementDateOutput);
				sb.Wh(OfxSchema.CurrencyCodeOutput);
				sb.Wh(OfxSchema.BalanceOutputs);
				sb.Wh("</rsb:info>");
				string info = sb.ToString();
				return info;
			}
			
			
			/// <summary>
			/// Runs the balance query and writes one output row per balance index, reading from
			/// either a live exchange or ofxreadfile content depending on the branch below.
			/// </summary>
			public void RunBalanceQuery(ProcedureContext context)
			{
				try
				{
					// A new settings object is created for every call, so no request state carries
					// over between runs.
					IConnectionSettings request = new IConnectionSettings();
					// The context is assigned before this instance is passed to T, so anything
					// reached through the instance afterwards sees the current context.
					ConnectionSettings=context;
					request.T(this);
					// The branch depends on ofxreadfile: when StringUtil.UL holds for it, the
					// request is configured and H is called; otherwise only Dc is given the
					// content from context.Jb.
					if ( StringUtil.UL(context.JK("ofxreadfile")) )
					{
					// Each value JK returns for a context key is passed unchanged to its own
					// setter on the request.
					request.FA(context.JK("fi_url"));
					request.FF(context.JK("fi_orgname"));
					request.FT(context.JK("fi_id"));
					request.FK(context.JK("appid"));
					request.FB(context.JK("appversion"));
					request.FY(context.JK("user"));
					request.Fw(context.JK("password"));
					request.Y(context.JK("brokerid"));
					request.q(context.JK("accountid"));
					// Of these five flags only FL is true here; the open-orders class sets only Fe
					// and the positions class only Fc, so these calls are what tell the three
					// requests apart.
					request.Fp(false);
					request.Fe(false);
					request.Fc(false);
					request.FL(true);
					request.Fi(false);
						// De receives a single name=value string here, while later calls give De
						// only a name and use its string result.
						if ( !StringUtil.UL(context.JK("ClientUID")) )
							request.De((string)"ClientUID=" + context.JK("ClientUID"));
						// A .NET custom format pattern with a 12-hour clock (hh) and an AM/PM
						// designator (tt); every date handed to the request uses it.
						string dateFormat = (string)"MM/dd/yyyy hh:mm:ss tt";
					// Each date filter is applied only when its key has a value; the parsed date
					// is then formatted with the shared pattern.
					if ( !StringUtil.UL(context.JK("filter_startdate")) )
					{
						OfxDate startDate = new OfxDate();
						startDate=OfxDate.T(context.JK("filter_startdate"));
						request.qO(startDate.Y((string)dateFormat));
					}
					if ( !StringUtil.UL(context.JK("filter_enddate")) )
					{
						OfxDate endDate = new OfxDate();
						endDate=OfxDate.T(context.JK("filter_enddate"));
						request.j(endDate.Y((string)dateFormat));
					}
					// asofdate is handled like the range filters but goes to g.
					if ( !StringUtil.UL(context.JK("asofdate")) )
					{
						OfxDate asOfDate = new OfxDate();
						asOfDate=OfxDate.T(context.JK("asofdate"));
						request.g(asOfDate.Y((string)dateFormat));
					}
					// Applied after all query fields are set and before H, so the connection
					// settings are in place when the call runs.
					OfxSchema.ApplyConnectionSettings(context,request);
					// Holds a failure from the try block so that logging in finally and the
					// ofxwritefile step still run before the error is raised.
					OfxException requestError;
					requestError = null;
					string logFile = StringUtil.R(context.JK("logfile"),(string)"");
					// Logging is skipped entirely when StringUtil.UL holds for the value R
					// returned for logfile.
					try
					{
						if ( !StringUtil.UL((string)logFile) )
						{
							LogWriter logger = LogWriter.o((string)(""+logFile));
							logger.w(
								2,
								(string)((string)("[Request] {0} " + "{1}")),
								(string)("GET"),
								(string)("" + request.I()));
						}
						// An exception from H or from the request log entry above is caught next
						// and not rethrown at this point.
						request.H();
					}
					catch(Exception ex)
					{
						// Wraps the caught exception with a procedure-specific prefix; the other
						// classes use ListInvOpenOrders and ListInvPositions.
						requestError=new OfxException(
							(string)("ListInvBalances:" + ExceptionInfo.u(ex)), 
							ExceptionInfo.d(ex));
					}
					finally
					{
						// Runs on success and failure alike, so the status line, headers and body
						// returned by De are logged even when H threw.
						if ( !StringUtil.UL((string)logFile) )
						{
							LogWriter logger = LogWriter.o((string)(""+logFile));
							logger.w(
								2,
								(string)((string)("[Response] {0}" + "")),
								(string)("" + request.De("StatusLine")));
							// Every occurrence of the password is masked in the copy that gets
							// logged; with password abc, a body containing abc twice is logged
							// with ******** in both places.
							string sentRequest = request.De("TransferredRequest");
							string password = context.JK("password");
							// The null check protects Replace, and masking is skipped when
							// StringUtil.UL holds for the password.
							if ( sentRequest != null && !StringUtil.UL(password) )
								sentRequest = sentRequest.Replace(password, "********");
							// The full dumps pass 3 as the first argument, while the one-line
							// entries above pass 2.
							LogWriter.o((string)(""+logFile)).M(
								3,
								(string)((string)("[Request]\r\n" + "[HTTP Headers]" + "\r\n" + "")) +
								(string)(request.De("SentHeaders") + "\r\n" + sentRequest));
							LogWriter.o((string)(""+logFile)).M(
								3,
								(string)((string)("[Response]" + "\r\n" + "[HTTP Headers]" + "\r\n" + "")) +
								(string)(request.De("StatusLine") + "\r\n" + request.De("TransferredHeaders") + "\r\n" + request.De("TransferredData")));
						}
					}
					// Runs after finally and before the stored error is thrown, so Di is called
					// even after a failed exchange.
					if ( !StringUtil.UL(context.JK("ofxwritefile")) )
						{
						request.Di((string)("" + context.JK("ofxwritefile")));
					}
					// Raising the stored error only here keeps the logging and the Di call from
					// being skipped; the outer catch then converts it.
					if ( requestError!= null )
						throw requestError;

						}
						else
						{
						// The file branch sets no FI, credential or date fields and calls neither
						// H nor the logging code.
						request.Dc(context.Jb(context.JK("ofxreadfile")));
					}
					// Load rows.
					int row = (int)(0);
					// The row limit is checked only when filter_maxrows has a value, parsed on
					// each pass through StringUtil.UU; the loop also stops at request.l(), so the
					// response count always bounds it.
					for ( ; (StringUtil.UL(context.JK("filter_maxrows")) || !(row>StringUtil.UU(context.JK("filter_maxrows")))) && (row < request.l()); row++ )
					{
						// Statement date and currency code take no row index, so every row repeats
						// the same two values.
						context.hi((string)("statementdate"),
							request.X());
						context.hi((string)("currencycode"),
							request.T());
							// The comparison is exact and case-sensitive: outputagg TRUE emits
							// A(row), while true or FALSE emits an empty aggregate.
							if ( context.JK("outputagg").Equals("TRUE") ) 
								context.hi((string)("aggregate"),
									request.A(row));
							else
								context.hi((string)("aggregate"),
									(string)(""));
						context.hi((string)("amount"),
							request.e(row));
						context.hi((string)("description"),
							request.c(row));
						context.hi((string)("name"),
							request.B(row));
						context.hi((string)("typedescription"),
							request.w(row));
						// JS is called once per row, after every column of that row has been given
						// to hi.
						context.JS();
							}
									}
			catch(Exception ex)
			{
				// Only ex.Message is passed on, so the original exception type and inner details
				// are not kept in the ProcedureException.
				throw new ProcedureException(
					(string)(ex.Message));
			}
					}
		
		}
		/// <summary>
		/// Open-orders procedure; only Fe is set true, and rows are taken in order of a sort over
		/// the values Fr returns, with security columns joined through an index map.
		/// </summary>
		internal class OpenOrdersRequest: CertificateAwareResponse,IProcedure,IRequestContext{
			/// <summary>
			/// Built like the balance description but with DateRangeInputs in place of
			/// AsOfDateInput and OpenOrderOutputs as the row columns.
			/// </summary>
			public string BuildInfoRequest() 
			{
			
				DescriptionBuilder sb = new DescriptionBuilder();
				sb.Wh("<rsb:info desc='Lists account information and available services for account accessible by the user.'>");
				sb.Wh(OfxSchema.OfxNamespaceDeclaration);
				sb.Wh(OfxSchema.FiUrlParameter("https://ofxs.ameritrade.com/cgi-bin/apps/OFX"));
				sb.Wh(OfxSchema.OrgNameParameter("ameritrade.com"));
				sb.Wh(OfxSchema.FiIdParameter("5024"));
				sb.Wh(OfxSchema.BrokerIdParameter("ameritrade.com"));
				sb.Wh(OfxSchema.AccountIdParameter(""));
				sb.Wh(OfxSchema.AppIdParameter("QWIN"));
				sb.Wh(OfxSchema.AppVersionParameter("1400"));
				sb.Wh(OfxSchema.UserInput);
				sb.Wh(OfxSchema.PasswordInput);
				sb.Wh(OfxSchema.OfxVersionInput);
				// Only the start and end date filters are advertised here, matching the run
				// method, which reads no asofdate.
				sb.Wh(OfxSchema.DateRangeInputs);
				sb.Wh(OfxSchema.SortTxnsInput);
				sb.Wh(OfxSchema.MaxRowsInput);
				sb.Wh(OfxSchema.OfxFileInputs);
				sb.Wh(OfxSchema.LogFileInput);
				sb.Wh(OfxSchema.ClientUidInput);
				sb.Wh(OfxSchema.OutputAggInput);
				sb.Wh("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
				sb.Wh("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
				sb.Wh("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
				sb.Wh("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
				sb.Wh("<input name=internalconfig#     desc='Sets a configuration setting on component.'/>");
				sb.Wh(OfxSchema.StatementDateOutput);
				sb.Wh(OfxSchema.CurrencyCodeOutput);
				sb.Wh(OfxSchema.OpenOrderOutputs);
				sb.Wh("</rsb:info>");
				string info = sb.ToString();
				return info;
			}
			
			
			/// <summary>
			/// Runs the open-orders query; rows are emitted in sorted order, and each row combines
			/// an order's columns with those of its matching security.
			/// </summary>
			public void RunOpenOrdersQuery(ProcedureContext context)
			{
				try
				{
					IConnectionSettings request = new IConnectionSettings();
					ConnectionSettings=context;
					request.T(this);
					if ( StringUtil.UL(context.JK("ofxreadfile")) )
					{
					request.FA(context.JK("fi_url"));
					request.FF(context.JK("fi_orgname"));
					request.FT(context.JK("fi_id"));
					request.FK(context.JK("appid"));
					request.FB(context.JK("appversion"));
					request.FY(context.JK("user"));
					request.Fw(context.JK("password"));
					request.Y(context.JK("brokerid"));
					request.q(context.JK("accountid"));
					request.Fp(false);
					// Fe is the only flag set true here, unlike FL for balances and Fc for
					// positions.
					request.Fe(true);
					request.Fc(false);
					request.FL(false);
					request.Fi(false);
						if ( !StringUtil.UL(context.JK("ClientUID")) )
							request.De((string)"ClientUID=" + context.JK("ClientUID"));
						string dateFormat = (string)"MM/dd/yyyy hh:mm:ss tt";
					if ( !StringUtil.UL(context.JK("filter_startdate")) )
					{
						OfxDate startDate = new OfxDate();
						startDate=OfxDate.T(context.JK("filter_startdate"));
						request.qO(startDate.Y((string)dateFormat));
					}
					if ( !StringUtil.UL(context.JK("filter_enddate")) )
					{
						OfxDate endDate = new OfxDate();
						endDate=OfxDate.T(context.JK("filter_enddate"));
						request.j(endDate.Y((string)dateFormat));
					}
					// Applied after the date filters and before H, as in the other classes.
					OfxSchema.ApplyConnectionSettings(context,request);
					OfxException requestError;
					requestError = null;
					string logFile = StringUtil.R(context.JK("logfile"),(string)"");
					try
					{
						if ( !StringUtil.UL((string)logFile) )
						{
							LogWriter logger = LogWriter.o((string)(""+logFile));
							logger.w(
								2,
								(string)((string)("[Request] {0} " + "{1}")),
								(string)("GET"),
								(string)("" + request.I()));
						}
						request.H();
					}
					catch(Exception ex)
					{
						// Same capture-then-throw scheme as the balance query, with its own
						// message prefix.
						requestError=new OfxException(
							(string)("ListInvOpenOrders:" + ExceptionInfo.u(ex)), 
							ExceptionInfo.d(ex));
					}
					finally
					{
						if ( !StringUtil.UL((string)logFile) )
						{
							LogWriter logger = LogWriter.o((string)(""+logFile));
							logger.w(
								2,
								(string)((string)("[Response] {0}" + "")),
								(string)("" + request.De("StatusLine")));
							string sentRequest = request.De("TransferredRequest");
							string password = context.JK("password");
							if ( sentRequest != null && !StringUtil.UL(password) )
								sentRequest = sentRequest.Replace(password, "********");
							LogWriter.o((string)(""+logFile)).M(
								3,
								(string)((string)("[Request]\r\n" + "[HTTP Headers]" + "\r\n" + "")) +
								(string)(request.De("SentHeaders") + "\r\n" + sentRequest));
							LogWriter.o((string)(""+logFile)).M(
								3,
								(string)((string)("[Response]" + "\r\n" + "[HTTP Headers]" + "\r\n" + "")) +
								(string)(request.De("StatusLine") + "\r\n" + request.De("TransferredHeaders") + "\r\n" + request.De("TransferredData")));
						}
					}
					// The Di call still happens after a failed H, since requestError is thrown
					// only after it.
					if ( !StringUtil.UL(context.JK("ofxwritefile")) )
						{
						request.Di((string)("" + context.JK("ofxwritefile")));
					}
					if ( requestError!= null )
						throw requestError;

						}
						else
						{
						request.Dc(context.Jb(context.JK("ofxreadfile")));
					}
					// Populate sorted array.
					TransactionList sortedOrders = new TransactionList();
					// Each sort key pairs an order index with the value Fr returns for it, the
					// same value later emitted as dateplaced; GetOrdinal recovers the index after
					// sorting.
					for (Int32 i1 = (int)(0); i1 < request.f(); i1++ )
					{
						sortedOrders.Add(new TransactionSortKey(i1, request.Fr((int)(i1))));
					}
					// Sorting must finish before the row loop, which reads positions of the sorted
					// list rather than raw order indices.
					sortedOrders.Sort();
					IndexMap securityIndex = new IndexMap();
					// Maps each value qV returns to its index, so an order's securityid can be
					// matched to a security row; the map is filled for every security before any
					// lookup.
					for (Int32 i1 = (int)(0); i1 < request.o(); i1++ )
					{
						Int32 index = (int)(i1);
						securityIndex.d(request.qV((int)(i1)),index);
					}
					// Load rows.
					int orderRow = (int)(0);
					int row = (int)(0);
					// The limit is bound by request.f(), the same count used to build the sorted
					// list, so every position read from it exists.
					for ( ; (StringUtil.UL(context.JK("filter_maxrows")) || !(row>StringUtil.UU(context.JK("filter_maxrows")))) && (row < request.f()); row++ )
					{
						// When the comparison holds, the sorted list is read from its end: with
						// three orders, row 0 reads position 2 and row 2 reads position 0;
						// otherwise row n reads position n.
						if ( context.JK("").Equals("ASC") ) 
							orderRow = (int)(((TransactionSortKey)sortedOrders.B((int)(request.f() - 1 - row))).GetOrdinal());
						else
							orderRow = (int)(((TransactionSortKey)sortedOrders.B((int)(row))).GetOrdinal());
						context.hi((string)("statementdate"),
							request.X());
						context.hi((string)("currencycode"),
							request.T());
							// Every column below uses orderRow, the index recovered from the sort
							// key, not the loop counter row.
							if ( context.JK("outputagg").Equals("TRUE") ) 
								context.hi((string)("aggregate"),
									request.FV((int)(orderRow)));
							else
								context.hi((string)("aggregate"),
									(string)(""));
						context.hi((string)("buytype"),
							request.FS((int)(orderRow)));
						context.hi((string)("dateplaced"),
							request.Fr((int)(orderRow)));
						context.hi((string)("duration"),
							request.Fx((int)(orderRow)));
						context.hi((string)("fitid"),
							request.FO((int)(orderRow)));
						context.hi((string)("memo"),
							request.FU((int)(orderRow)));
						context.hi((string)("restriction"),
							request.Fn((int)(orderRow)));
						context.hi((string)("securityid"),
							request.Fj((int)(orderRow)));
						context.hi((string)("selltype"),
							request.Fz((int)(orderRow)));
						context.hi((string)("subaccttype"),
							request.qT((int)(orderRow)));
						context.hi((string)("typedesc"),
							request.qF((int)(orderRow)));
						context.hi((string)("unitprice"),
							request.qD((int)(orderRow)));
						context.hi((string)("units"),
							request.qq((int)(orderRow)));
						// The lookup key is the value Fj returns, the same value emitted as
						// securityid, so the sec_ columns describe that order's security.
						Int32 securityRow = (int)(securityIndex.M((string)(request.Fj((int)(orderRow)))));
							// sec_aggregate gets a value only when outputagg is exactly TRUE;
							// unlike aggregate, no empty value is written otherwise.
							if ( context.JK("outputagg").Equals("TRUE") ) 
								context.hi((string)("sec_aggregate"),
									request.qB((int)(securityRow)));
						context.hi((string)("sec_assetclass"),
							request.qw((int)(securityRow)));
						context.hi((string)("sec_name"),
							request.qY((int)(securityRow)));
						context.hi((string)("sec_ticker"),
							request.qS((int)(securityRow)));
						context.hi((string)("sec_unitprice"),
							request.qr((int)(securityRow)));
						context.hi((string)("sec_yield"),
							request.qx((int)(securityRow)));
						// Closes the row after the order and security columns have all been given
						// to hi.
						context.JS();
							}
									}
			catch(Exception ex)
			{
				// As in the other classes, only the message survives the conversion to
				// ProcedureException.
				throw new ProcedureException(
					(string)(ex.Message));
			}
					}
		
		}
		/// <summary>
		/// Positions procedure; only Fc is set true, rows follow response order without sorting,
		/// and each row is joined to its security through an index map.
		/// </summary>
		internal class PositionsRequest: CertificateAwareResponse,IProcedure,IRequestContext{
			/// <summary>
			/// Same layout as the balance description, ending with both PositionOutputs and
			/// SecurityOutputs, which match the position and sec_ columns the run method writes.
			/// </summary>
			public string BuildInfoRequest() 
			{
			
				DescriptionBuilder sb = new DescriptionBuilder();
				sb.Wh("<rsb:info desc='Lists account information and available services for account accessible by the user.'>");
				sb.Wh(OfxSchema.OfxNamespaceDeclaration);
				sb.Wh(OfxSchema.FiUrlParameter("https://ofxs.ameritrade.com/cgi-bin/apps/OFX"));
				sb.Wh(OfxSchema.OrgNameParameter("ameritrade.com"));
				sb.Wh(OfxSchema.FiIdParameter("5024"));
				sb.Wh(OfxSchema.BrokerIdParameter("ameritrade.com"));
				sb.Wh(OfxSchema.AccountIdParameter(""));
				sb.Wh(OfxSchema.AppIdParameter("QWIN"));
				sb.Wh(OfxSchema.AppVersionParameter("1400"));
				sb.Wh(OfxSchema.UserInput);
				sb.Wh(OfxSchema.PasswordInput);
				sb.Wh(OfxSchema.OfxVersionInput);
				sb.Wh(OfxSchema.AsOfDateInput);
				sb.Wh(OfxSchema.SortTxnsInput);
				sb.Wh(OfxSchema.MaxRowsInput);
				sb.Wh(OfxSchema.OfxFileInputs);
				sb.Wh(OfxSchema.LogFileInput);
				sb.Wh(OfxSchema.ClientUidInput);
				sb.Wh(OfxSchema.OutputAggInput);
				sb.Wh("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
				sb.Wh("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
				sb.Wh("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
				sb.Wh("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
				sb.Wh("<input name=internalconfig#     desc='Sets a configuration setting on component.'/>");
				sb.Wh(OfxSchema.StatementDateOutput);
				sb.Wh(OfxSchema.CurrencyCodeOutput);
				// Security outputs follow the position outputs, as the sec_ values come after the
				// position values in each row.
				sb.Wh(OfxSchema.PositionOutputs);
				sb.Wh(OfxSchema.SecurityOutputs);
				sb.Wh("</rsb:info>");
				string info = sb.ToString();
				return info;
			}
			
			
			/// <summary>
			/// Runs the positions query and writes one row per position index below request.q(),
			/// taking the security columns from the row found through the index map.
			/// </summary>
			public void RunPositionsQuery(ProcedureContext context)
			{
				try
				{
					IConnectionSettings request = new IConnectionSettings();
					ConnectionSettings=context;
					request.T(this);
					if ( StringUtil.UL(context.JK("ofxreadfile")) )
					{
					request.FA(context.JK("fi_url"));
					request.FF(context.JK("fi_orgname"));
					request.FT(context.JK("fi_id"));
					request.FK(context.JK("appid"));
					request.FB(context.JK("appversion"));
					request.FY(context.JK("user"));
					request.Fw(context.JK("password"));
					request.Y(context.JK("brokerid"));
					request.q(context.JK("accountid"));
					request.Fp(false);
					request.Fe(false);
					// Fc is the only flag set true here, which is what separates this request from
					// the balance and open-orders ones.
					request.Fc(true);
					request.FL(false);
					request.Fi(false);
						if ( !StringUtil.UL(context.JK("ClientUID")) )
							request.De((string)"ClientUID=" + context.JK("ClientUID"));
						string dateFormat = (string)"MM/dd/yyyy hh:mm:ss tt";
					if ( !StringUtil.UL(context.JK("filter_startdate")) )
					{
						OfxDate startDate = new OfxDate();
						startDate=OfxDate.T(context.JK("filter_startdate"));
						request.qO(startDate.Y((string)dateFormat));
					}
					if ( !StringUtil.UL(context.JK("filter_enddate")) )
					{
						OfxDate endDate = new OfxDate();
						endDate=OfxDate.T(context.JK("filter_enddate"));
						request.j(endDate.Y((string)dateFormat));
					}
					if ( !StringUtil.UL(context.JK("asofdate")) )
					{
						OfxDate asOfDate = new OfxDate();
						asOfDate=OfxDate.T(context.JK("asofdate"));
						request.g(asOfDate.Y((string)dateFormat));
					}
					// Applied after the date filters, including asofdate, and before H.
					OfxSchema.ApplyConnectionSettings(context,request);
					OfxException requestError;
					requestError = null;
					string logFile = StringUtil.R(context.JK("logfile"),(string)"");
					try
					{
						if ( !StringUtil.UL((string)logFile) )
						{
							LogWriter logger = LogWriter.o((string)(""+logFile));
							logger.w(
								2,
								(string)((string)("[Request] {0} " + "{1}")),
								(string)("GET"),
								(string)("" + request.I()));
						}
						request.H();
					}
					catch(Exception ex)
					{
						// Failure is captured under the ListInvPositions prefix and thrown only
						// after logging and the ofxwritefile step.
						requestError=new OfxException(
							(string)("ListInvPositions:" + ExceptionInfo.u(ex)), 
							ExceptionInfo.d(ex));
					}
					finally
					{
						if ( !StringUtil.UL((string)logFile) )
						{
							LogWriter logger = LogWriter.o((string)(""+logFile));
							logger.w(
								2,
								(string)((string)("[Response] {0}" + "")),
								(string)("" + request.De("StatusLine")));
							string sentRequest = request.De("TransferredRequest");
							string password = context.JK("password");
							if ( sentRequest != null && !StringUtil.UL(password) )
								sentRequest = sentRequest.Replace(password, "********");
							LogWriter.o((string)(""+logFile)).M(
								3,
								(string)((string)("[Request]\r\n" + "[HTTP Headers]" + "\r\n" + "")) +
								(string)(request.De("SentHeaders") + "\r\n" + sentRequest));
							LogWriter.o((string)(""+logFile)).M(
								3,
								(string)((string)("[Response]" + "\r\n" + "[HTTP Headers]" + "\r\n" + "")) +
								(string)(request.De("StatusLine") + "\r\n" + request.De("TransferredHeaders") + "\r\n" + request.De("TransferredData")));
						}
					}
					if ( !StringUtil.UL(context.JK("ofxwritefile")) )
						{
						request.Di((string)("" + context.JK("ofxwritefile")));
					}
					if ( requestError!= null )
						throw requestError;

						}
						else
						{
						request.Dc(context.Jb(context.JK("ofxreadfile")));
					}
					// Populate lookup table.
					IndexMap securityIndex = new IndexMap();
					// Maps each value qV returns to its security index, filled for every security
					// before the row loop starts.
					for (Int32 i1 = (int)(0); i1 < request.o(); i1++ )
					{
						Int32 index = (int)(i1);
						securityIndex.d(request.qV((int)(i1)),index);
					}
					// Load rows.
					for ( Int32 row = (int)(0); (StringUtil.UL(context.JK("filter_maxrows")) || !(row>StringUtil.UU(context.JK("filter_maxrows")))) && (row < request.q()); row++ )
					{
						// Rows follow response order directly, with no sort step as in the
						// open-orders class; the loop stops at request.q() and, when
						// filter_maxrows has a value, at the limit parsed through StringUtil.UU.
						context.hi((string)("statementdate"),
							request.X());
						context.hi((string)("currencycode"),
							request.T());
							// Only the exact text TRUE for outputagg emits qm(row); any other
							// value gives an empty aggregate.
							if ( context.JK("outputagg").Equals("TRUE") ) 
								context.hi((string)("aggregate"),
									request.qm((int)(row)));
							else
								context.hi((string)("aggregate"),
									(string)(""));
						context.hi((string)("account"),
							request.qh((int)(row)));
						context.hi((string)("datepriceasof"),
							request.qg((int)(row)));
						context.hi((string)("marketvalue"),
							request.qA((int)(row)));
						context.hi((string)("memo"),
							request.qL((int)(row)));
						context.hi((string)("option"),
							request.qp((int)(row)));
						context.hi((string)("securityid"),
							request.qe((int)(row)));
						context.hi((string)("typedesc"),
							request.qc((int)(row)));
						context.hi((string)("unitprice"),
							request.qi((int)(row)));
						context.hi((string)("units"),
							request.qK((int)(row)));
						// The key is the value qe returns for this row, the same value emitted as
						// securityid, so the security columns describe that position's security.
						Int32 securityRow = (int)(securityIndex.M((string)(request.qe((int)(row)))));
							// sec_aggregate gets a value only when outputagg is exactly TRUE, and
							// is not written otherwise.
							if ( context.JK("outputagg").Equals("TRUE") ) 
								context.hi((string)("sec_aggregate"),
									request.qB((int)(securityRow)));
						context.hi((string)("sec_assetclass"),
							request.qw((int)(securityRow)));
						context.hi((string)("sec_name"),
							request.qY((int)(securityRow)));
						context.hi((string)("sec_ticker"),
							request.qS((int)(securityRow)));
						context.hi((string)("sec_unitprice"),
							request.qr((int)(securityRow)));
						context.hi((string)("sec_yield"),
							request.qx((int)(securityRow)));
						// Called once per position row after all of its columns have been given to
						// hi.
						context.JS();
							}
									}
			catch(Exception ex)
			{
				// The conversion keeps only ex.Message, so callers see neither the original
				// exception type nor its inner exception.
				throw new ProcedureException(
					(string)(ex.Message));
			}
					}
		
		}
}
