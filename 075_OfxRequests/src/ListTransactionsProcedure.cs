/*
 * Describe appends OfxSchema fragments and literal input strings to a DescriptionBuilder to form
 * one rsb:info XML description. Run creates an OfxClient, stores the ProcedureContext as this
 * object's ConnectionSettings and hands the object to the client. It then branches on
 * StringUtil.UL of the ofxreadfile value. One path feeds sign-on, account, loan, date, logging,
 * proxy, firewall and internalconfig values to the client and calls ofx.s with logging around it;
 * the other passes cmd.Jb of that value to ofx.qt. Both paths then sort date keys for the client's
 * transactions and write one row per transaction, up to filter_maxrows.
 */
using System;

namespace OfxRequests {
  /// <summary>
  /// Run assigns the ConnectionSettings member inherited from CertificateAwareResponse; Describe
  /// and Run are the two public methods this class defines.
  /// </summary>
  internal class ListTransactionsProcedure : CertificateAwareResponse, IProcedure, IOfxOperation{
    /// <summary>
    /// The builder receives fragments in a fixed order: the opening rsb:info tag and namespace
    /// declaration, sign-on and account inputs, query filters, file and logging inputs, HTTP proxy
    /// and firewall inputs, outputs, then the closing tag. The text returned by ToString keeps that
    /// order.
    /// </summary>
    public String Describe(){
        DescriptionBuilder sysCap = new DescriptionBuilder();
        sysCap.Wh("<rsb:info desc='Gets transactions of a bank account during a period of time.'>");
        sysCap.Wh(OfxSchema.OfxNamespaceDeclaration);
        // The OfxSchema builders add a default attribute only for a non-empty argument, so fi_url,
        // fi_orgname, fi_id and accountid carry none, while required=true is present on every one
        // of them.
        sysCap.Wh(OfxSchema.FiUrlParameter(""));
        sysCap.Wh(OfxSchema.OrgNameParameter(""));
        sysCap.Wh(OfxSchema.FiIdParameter(""));
        // AppIdParameter("QWIN") and AppVersionParameter("1400") produce default='QWIN' and
        // default='1400' on the appid and appversion inputs.
        sysCap.Wh(OfxSchema.AppIdParameter("QWIN"));
        sysCap.Wh(OfxSchema.AppVersionParameter("1400"));
        sysCap.Wh(OfxSchema.UserInput);
        sysCap.Wh(OfxSchema.PasswordInput);
        sysCap.Wh(OfxSchema.LoanTypeInput);
        sysCap.Wh(OfxSchema.AccountIdParameter(""));
        sysCap.Wh(OfxSchema.OfxVersionInput);
        sysCap.Wh(OfxSchema.DateRangeInputs);
        sysCap.Wh(OfxSchema.SortTxnsInput);
        sysCap.Wh(OfxSchema.MaxRowsInput);
        sysCap.Wh(OfxSchema.OfxFileInputs);
        sysCap.Wh(OfxSchema.LogFileInput);
        sysCap.Wh(OfxSchema.ClientUidInput);
        //Common Http Properties
        sysCap.Wh("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
        // Run skips every explicit proxy setting when proxy_auto equals true, which is the
        // precedence the proxy_auto description states.
        sysCap.Wh("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
        sysCap.Wh("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
        sysCap.Wh("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
        sysCap.Wh("<input name=internalconfig#     desc='Sets a configuration setting on component.'/>");
        // Outputs come after all inputs; TransactionOutputs names the same per-transaction fields
        // that Run writes with cmd.hi.
        sysCap.Wh(OfxSchema.AvailBalanceOutput);
        sysCap.Wh(OfxSchema.AvailBalanceDateOutput);
        sysCap.Wh(OfxSchema.LedgerBalanceOutput);
        sysCap.Wh(OfxSchema.LedgerBalanceDateOutput);
        sysCap.Wh(OfxSchema.TotalPrincipalLtdOutput);
        sysCap.Wh(OfxSchema.TotalPrincipalYtdOutput);
        sysCap.Wh(OfxSchema.CurrencyCodeOutput);
        sysCap.Wh(OfxSchema.TransactionOutputs);
        sysCap.Wh(OfxSchema.CheckTransactionOutputs);
        sysCap.Wh("</rsb:info>");
        
        return sysCap.ToString();
    }
      
		/// <summary>
		/// The ProcedureContext cmd supplies every input and receives every output row; the whole
		/// body sits in one try block whose catch takes any Exception, so every failure inside it
		/// leaves Run as a ProcedureException.
		/// </summary>
		public void Run(ProcedureContext cmd) {
  	  try {
            OfxClient ofx = new OfxClient();
            // ConnectionSettings is set before ofx.q(this), so the object already carries cmd when
            // the client receives it.
            this.ConnectionSettings=cmd;
			ofx.q(this);
				
			// A true result from StringUtil.UL for ofxreadfile takes the request path below;
			// otherwise only the else branch at the end runs and ofx.s is never called.
			if(StringUtil.UL(cmd.JK("ofxreadfile"))) {
			
			    // Sign-on and account values go to the client in this order, before any connection
			    // option, each passed without further checking.
			    ofx.te(cmd.JK("fi_url"));
			    ofx.tq(cmd.JK("fi_orgname"));
			    ofx.tt(cmd.JK("fi_id"));
			    ofx.tN(cmd.JK("appid"));
			    ofx.tP(cmd.JK("appversion"));
			    ofx.tL(cmd.JK("user"));
			    ofx.ts(cmd.JK("password"));
			    ofx.B(cmd.JK("accountid"));
			    
                String loantype=cmd.JK("loantype");
		
                // String.Equals is ordinal and case-sensitive, so loantype must match one of the
                // nine names exactly, including the spaces in SMALL BUSINESS and HOME EQUITY. For
                // example, MORTGAGE gives ofx.j(2) through LoanMortgage, while an unmatched value
                // makes no ofx.j call.
                if (loantype.Equals("AUTO")) {
                    ofx.j(OfxSchema.LoanAuto);
                }else if (loantype.Equals("CONSUMER")) {
                    ofx.j(OfxSchema.LoanConsumer);
                }else if (loantype.Equals("MORTGAGE")) {
                    ofx.j(OfxSchema.LoanMortgage);
                }else if (loantype.Equals("COMMERCIAL")) {
                    ofx.j(OfxSchema.LoanCommercial);
                }else if (loantype.Equals("STUDENT")) {
                    ofx.j(OfxSchema.LoanStudent);
                }else if (loantype.Equals("MILITARY")) {
                    ofx.j(OfxSchema.LoanMilitary);
                }else if (loantype.Equals("SMALL BUSINESS")) {
                    ofx.j(OfxSchema.LoanSmallBusiness);
                }else if (loantype.Equals("CONSTRUCTION")) {
                    ofx.j(OfxSchema.LoanConstruction);
                }else if (loantype.Equals("HOME EQUITY")) {
                    ofx.j(OfxSchema.LoanHomeEquity);
                }
		
			    // In .NET custom format syntax this pattern is two-digit month, two-digit day,
			    // four-digit year and a 12-hour clock with an AM/PM designator; it is the argument
			    // given to Y for both date filters.
			    String dateFormat="MM/dd/yyyy hh:mm:ss tt";
			
			    // Each date filter is handled on its own: the start value goes through OfxDate.T
			    // and Y into ofx.tA, the end value the same way into ofx.tG, and either may be
			    // absent without affecting the other.
			    if(!StringUtil.UL(cmd.JK("filter_startdate"))){
				   OfxDate sd=new OfxDate();
					sd=OfxDate.T(cmd.JK("filter_startdate"));
				    ofx.tA(sd.Y(dateFormat));
			    }
			
			    if(!StringUtil.UL(cmd.JK("filter_enddate"))){
				    OfxDate ed=new OfxDate();
					ed=OfxDate.T(cmd.JK("filter_enddate"));
				    ofx.tG(ed.Y(dateFormat));
			    }


			    // When StringUtil.UL is false for logtofile, AllowHTTPCompression=false is sent
			    // before RecordToFile, both as name=value strings through ofx.qG.
			    if(!StringUtil.UL(cmd.JK("logtofile"))){
		            ofx.qG("AllowHTTPCompression=false");
		            ofx.qG("RecordToFile=" + cmd.JK("logtofile"));
                }
                
			    // The raw ClientUID value is appended after ClientUID= with no further checking.
			    if(!StringUtil.UL(cmd.JK("ClientUID"))){
		            ofx.qG("ClientUID=" + cmd.JK("ClientUID"));
                }
			    
                
				// Only a NumberUtil.d result above zero reaches ofx.to; 0 or a negative number
				// leaves it uncalled.
				int timeout = NumberUtil.d(cmd.JK("timeout"));
				if(timeout>0) {
				   ofx.to(timeout);
				}

                // String.Equals is ordinal, so only the exact text true adds these two strings;
                // the same test also blocks the explicit proxy branch below.
                if(cmd.JK("proxy_auto").Equals("true")) {
                    ofx.qG("RaiseProxyReadErrors=false");
                    ofx.qG("ProxyAutoDetect=true");
                }
			
                // This branch needs a proxy_server value passing the UL check and proxy_auto other
                // than exactly true. ProxyServer and ProxyPort are always sent together inside it.
                if(!StringUtil.UL(cmd.JK("proxy_server")) && !cmd.JK("proxy_auto").Equals("true")) {
                    ofx.qG("ProxyServer=" + cmd.JK("proxy_server"));
                    ofx.qG("ProxyPort=" + cmd.JK("proxy_port"));
                    String authScheme = cmd.JK("");
                    
                    // Names are tried in order with TextUtil.v and the first match sends
                    // ProxyAuthScheme 0 through 4 (basic, digest, proprietary, none, ntlm); no
                    // match sends no scheme entry.
                    if( !StringUtil.UL(authScheme) ){
                        if (TextUtil.v(authScheme, "basic")) {
                            ofx.qG("ProxyAuthScheme=" + 0);
                        }else if (TextUtil.v(authScheme, "digest")) {
                            ofx.qG("ProxyAuthScheme=" + 1);
                        }else if (TextUtil.v(authScheme, "proprietary")) {
                            ofx.qG("ProxyAuthScheme=" + 2);
                        }else if (TextUtil.v(authScheme, "none")) {
                            ofx.qG("ProxyAuthScheme=" + 3);
                        }else if (TextUtil.v(authScheme, "ntlm")) {
                            ofx.qG("ProxyAuthScheme=" + 4);
                        }
                    }
				
                    // User, password and authorization token are each checked and sent separately,
                    // so any one can be given without the others.
                    if( !StringUtil.UL(cmd.JK("proxy_user")) ){
                        ofx.qG("ProxyUser=" + cmd.JK("proxy_user"));
                    }
                    if( !StringUtil.UL(cmd.JK("proxy_password")) ){
                        ofx.qG("ProxyPassword=" + cmd.JK("proxy_password"));
                    }
                    String authToken = cmd.JK("proxy_authtoken");
                    if( !StringUtil.UL(authToken) ){
                        ofx.qG("ProxyAuthorization=" + authToken);
                    }
                    // Unlike the values above, sslType has no UL check first; auto, always, never
                    // and tunnel send ProxySSLType 0 to 3, and any other value sends nothing.
                    String sslType = cmd.JK("proxy_ssltype");
                    if( TextUtil.v(sslType, "auto") ){
                        ofx.qG("ProxySSLType=" + 0);
                    }else if( TextUtil.v(sslType, "always") ){
                        ofx.qG("ProxySSLType=" + 1);
                    }else if( TextUtil.v(sslType, "never") ){
                        ofx.qG("ProxySSLType=" + 2);
                    }else if( TextUtil.v(sslType, "tunnel") ){
                        ofx.qG("ProxySSLType=" + 3);
                    }
				
                    
                }
			
                // Firewall settings apply only when firewall_server passes the check. ofx.f()
                // comes first, then host and port, with the port converted by NumberUtil.d.
                String firewallServer = cmd.JK("firewall_server");
                if(!StringUtil.UL(firewallServer)) {
                    ofx.f();
                    ofx.tj(firewallServer);
                    ofx.tf(NumberUtil.d(cmd.JK("firewall_port")));
                    // firewall_password is sent only together with a firewall_user that passes the
                    // check; a password alone is not passed.
                    String firewallUser = cmd.JK("firewall_user");
                    if(!StringUtil.UL(firewallUser)) {
                        ofx.td(firewallUser);
                        ofx.ty(cmd.JK("firewall_password"));
                    }
                    String firewallType = cmd.JK("firewall_type");
                    // The type numbers 0 to 3 equal OfxSchema.FirewallNone through FirewallSocks5,
                    // although the literals are written here; no match makes no ofx.tB call.
                    if( TextUtil.v(firewallType, "none") ){
                        ofx.tB(0);
                    }else if( TextUtil.v(firewallType, "tunnel") ){
                        ofx.tB(1);
                    }else if( TextUtil.v(firewallType, "socks4") ){
                        ofx.tB(2);
                    }else if( TextUtil.v(firewallType, "socks5") ){
                        ofx.tB(3);
                    }
				
                }

                // Each indexed internalconfig entry is passed whole to ofx.qG after all the fixed
                // settings. For example, a count of 2 from Sb passes entries 0 and 1 in that
                // order, so an entry comes after any fixed setting it repeats.
                if(cmd.Jm("internalconfig") >0) {
                    int configCount = cmd.Jh().Sb("internalconfig");
                    for (int i = 0; i < configCount; i++) {
                        ofx.qG(cmd.hO("internalconfig",i));
                    }
                }
			
                // The request error is held here instead of being thrown at once, so the finally
                // logging and the ofxwritefile step still run before it is rethrown.
                OfxException error=null;
                String logFile = StringUtil.R(cmd.JK("logfile"),"");
                try {
                    if(!StringUtil.UL(logFile)) {
                        // The request line is logged before ofx.s runs, with GET and ofx.I() as
                        // its two parts.
                        LogWriter.o(logFile).w(2, "[Request] {0} {1}", new string[]{"GET", ofx.I()} );
                    }
                    ofx.s();
                } catch (Exception e) {
                    // Any exception from the request logging or from ofx.s is stored as an
                    // OfxException built from ExceptionInfo.u and ExceptionInfo.d of the original.
                    error = new OfxException("ListLoanTransactions:" + ExceptionInfo.u(e), ExceptionInfo.d(e));
                } finally {
                    // The finally block runs whether ofx.s succeeded or failed: it logs the status
                    // line, then the sent headers with the transferred request, then the status
                    // line, received headers and data.
                    if(!StringUtil.UL(logFile)) {
                        LogWriter.o(logFile).w(2, "[Response] {0}", new string[]{ofx.qG("StatusLine")} );

                        LogWriter.o(logFile).M(3, "[Request]\r\n[HTTP Headers]\r\n" + ofx.qG("SentHeaders") + "\r\n" + ofx.qG("TransferredRequest"));
                        LogWriter.o(logFile).M(3, "[Response]\r\n[HTTP Headers]\r\n" + ofx.qG("StatusLine") + "\r\n" + ofx.qG("TransferredHeaders") + "\r\n" + ofx.qG("TransferredData"));
                    }
                }

                // ofxwritefile is handled after the logging and before the stored error is thrown,
                // so ofx.qq is called even when the request failed.
                if(!StringUtil.UL(cmd.JK("ofxwritefile"))) {
                    ofx.qq(cmd.JK("ofxwritefile"));
                }
                
                // This throw lands in the outer catch and leaves Run as a ProcedureException built
                // from the stored message.
                if(error != null)
                    throw error;
		    } else {
			    // The read path skips every connection option and the request itself; cmd.Jb of
			    // the ofxreadfile value goes straight to ofx.qt.
			    ofx.qt(cmd.Jb(cmd.JK("ofxreadfile")));
		    }
            // One key is made per transaction index 0 to ofx.R()-1. It records that index together
            // with the OfxDate built from ofx.tW(i), so sorting reorders keys without losing which
            // transaction each came from.
            TransactionList sortKeys = new TransactionList();

            for(int i=0; i<ofx.R(); i++) {
			    sortKeys.Add(new TransactionSortKey(i,ofx.tW(i)));
            }

            // After sorting, a key's position in the list no longer equals its transaction index;
            // GetOrdinal recovers the index.
            sortKeys.Sort();

            int index=0;
            for(int i=0; i<ofx.R(); i++) {
                // The row limit is checked at the top of each pass: if StringUtil.UU gives 3, rows
                // for i = 0, 1 and 2 are written and the loop stops at i = 3.
                if(!StringUtil.UL(cmd.JK("filter_maxrows"))) {
                    if(i >= StringUtil.UU(cmd.JK("filter_maxrows"))) break; //breaks if maximum counts met
                }
		            // This comparison picks which sorted position row i reads: R-1-i walks the
		            // list from its end, i from its start. For example, with R = 5 and i = 0 the
		            // first branch reads position 4 and the second position 0.
		            if (cmd.JK("").Equals("ASC")) {
		                index = ((TransactionSortKey) sortKeys.B(ofx.R()-1-i)).GetOrdinal();
		            } else {
		                index = ((TransactionSortKey) sortKeys.B(i)).GetOrdinal();
                    }
		
			    // These account-level values take no index, so every row repeats the same seven
			    // values.
			    cmd.hi("availbalance", ofx.H());
			    cmd.hi("availbalancedate", ofx.M());
			    cmd.hi("prinbalance", ofx.T());
			    cmd.hi("prinbalancedate", ofx.A());
			    cmd.hi("totalprincipalltd", ofx.c());
			    cmd.hi("totalprincipalytd", ofx.v());
       			cmd.hi("currencycode", ofx.P());
			
			    // Only the exact text TRUE writes the aggregate content; any other value still
			    // writes the aggregate column as an empty string, so every row has the same
			    // columns.
			    if(cmd.JK("outputagg").Equals("TRUE")) {
    			   cmd.hi("aggregate", ofx.tr(index));
			    }else{
    			   cmd.hi("aggregate","");
			    }
			    // Every per-transaction value uses index, the ordinal taken from the sorted key,
			    // not the loop counter i.
			    cmd.hi("amount", ofx.tV(index));
			    cmd.hi("date", ofx.tU(index));
			    cmd.hi("dateposted", ofx.tW(index));
			    cmd.hi("escrow", ofx.tx(index));
			    cmd.hi("fitid", ofx.tm(index));
			    cmd.hi("interest", ofx.tc(index));
			    cmd.hi("memo", ofx.tI(index));
			    cmd.hi("payeename", ofx.tk(index));
			    cmd.hi("principal", ofx.th(index));
			    cmd.hi("txntypedesc", ofx.tz(index));
		  
			    // cmd.JS() is called once per pass, after all of that pass's cmd.hi calls.
			    cmd.JS();
            }
			
    	} catch(Exception ex) {
			// Only ex.Message is handed to the new exception, so the original exception object,
			// including an OfxException thrown above, is not passed along.
			throw new ProcedureException(ex.Message);
		}
	}
	}
}
