/*
 * Collects shared building blocks for OFX procedure descriptions and connections: integer codes
 * for firewall and loan types, fixed XML fragments for rsb:info inputs and outputs, and parameter
 * builders that emit one required input element with an optional default. ApplyConnectionSettings
 * reads logging, timeout, proxy, firewall and internalconfig values from a ProcedureContext and
 * passes them to an IConnectionSettings one call at a time, finishing with a fixed UserAgent
 * string. ListTransactionsProcedure.Describe concatenates the fragments, and its Run uses the loan
 * codes and repeats the same connection steps inline against OfxClient.
 */
using System;

namespace OfxRequests {
	/// <summary>
	/// The class is sealed and made only of static members, so callers use OfxSchema.Member
	/// directly; the public fields are not readonly, so every reader sees whatever value they
	/// currently hold.
	/// </summary>
	sealed class OfxSchema {

		  /// <summary>
		  /// Firewall codes 0 to 3 are the same numbers ApplyConnectionSettings and
		  /// ListTransactionsProcedure pass for none, tunnel, socks4 and socks5, though both write
		  /// the literals instead of these fields.
		  /// </summary>
		  public static int FirewallNone = 0;
		  public static int FirewallTunnel = 1;
		  public static int FirewallSocks4 = 2;
		  public static int FirewallSocks5 = 3;
		
		  //LoanType
		  public static int LoanAuto=0;
		  /// <summary>
		  /// Loan codes run 0 to 8 in the same order as the values listed in LoanTypeInput;
		  /// ListTransactionsProcedure.Run maps each exact loantype name to the matching field and
		  /// passes it to ofx.j.
		  /// </summary>
		  public static int LoanConsumer=1;
		  public static int LoanMortgage=2;
		  public static int LoanCommercial=3;
		  public static int LoanStudent=4;
		  public static int LoanMilitary=5;
		  public static int LoanSmallBusiness=6;
		  public static int LoanConstruction=7;
		  public static int LoanHomeEquity=8;

				
		/// <summary>
		/// ListTransactionsProcedure.Describe writes this declaration right after the opening
		/// rsb:info tag, before any input.
		/// </summary>
		public static String OfxNamespaceDeclaration="<ns prefix=ofx name=http://www.melmetro.com/ns?OfxOps/v1/>";
			
		/// <summary>
		/// Builds one fi_url input element. defaultValue must not be null, since calling Equals on
		/// a null reference throws NullReferenceException. For example, FiUrlParameter("") yields
		/// &lt;input name=fi_url desc='...' required=true/&gt;, while FiUrlParameter("x") inserts
		/// default='x' before required=true.
		/// </summary>
		public static String FiUrlParameter(String defaultValue){
    		String input="<input name=fi_url"+
    			"         desc='URL of the OFX Financial Institution to sign on and fetch data.'";
    		// defaultValue is inserted as given between single quotes, so it should contain no
    		// single quote or other markup.
    		if(!defaultValue.Equals("")){
    			input +=" default='"+defaultValue+"'";
    		}
            // required=true is appended on both paths, so supplying a default never makes the
            // input optional in the emitted text.
            input+=" required=true";	
            input+="/>";
            return input;
            }
			
		/// <summary>
		/// Same construction as FiUrlParameter, for fi_id: the optional default, then required=true
		/// and the closing /&gt;.
		/// </summary>
		public static String FiIdParameter(String defaultValue){
    		String input="<input name=fi_id"+
    			"        desc='Financial institution identifier used to sign on.'";
    		if(!defaultValue.Equals("")){
    			input +=" default='"+defaultValue+"'";
    		}
            input+=" required=true";	
            input+="/>";
			return input;
		}
				
		/// <summary>
		/// fi_orgname version of the pattern; the extra spaces after the name only pad the emitted
		/// text.
		/// </summary>
		public static String OrgNameParameter(String defaultValue){
    		String input="<input name=fi_orgname"+
    			"  desc='Financial institution organization name used to sign on.'";
    		if(!defaultValue.Equals("")){
    			input +=" default='"+defaultValue+"'";
    		}
            input+=" required=true";	
            input+="/>";
			return input;
	    }
				
		/// <summary>
		/// appid version; ListTransactionsProcedure passes QWIN, so its element carries
		/// default='QWIN'.
		/// </summary>
		public static String AppIdParameter(String defaultValue){
    		String input="<input name=appid"+
    			"  desc='Unique identifier of your OFX application.'";
    		if(!defaultValue.Equals("")){
    			input +=" default='"+defaultValue+"'";
    		}
            input+=" required=true";	
            input+="/>";
			return input;
			}
			
		/// <summary>
		/// appversion version; with 1400 as argument the element ends in default='1400'
		/// required=true/&gt;.
		/// </summary>
		public static String AppVersionParameter(String defaultValue){
    		String input="<input name=appversion"+
    			"  desc='Version of your OFX application.'";
    		if(!defaultValue.Equals("")){
    			input +=" default='"+defaultValue+"'";
    		}
            input+=" required=true";	
            input+="/>";
			return input;
			}
				
		/// <summary>
		/// bankid version; its description contains parentheses but no quotes, so it fits inside
		/// the single-quoted desc.
		/// </summary>
		public static String BankIdParameter(String defaultValue){
            String input="<input name=bankid"+
                    "  desc='Number that identifies the bank. (Has different meanings depending on the location of the bank)'";
            if(!defaultValue.Equals("")){
                input +=" default='"+defaultValue+"'";
            }
            input+=" required=true";	
            input+="/>";
			return input;
		}
			
		/// <summary>
		/// accountid version; ListTransactionsProcedure passes an empty default, so its accountid
		/// input is required with no default.
		/// </summary>
		public static String AccountIdParameter(String defaultValue){
            String input="<input name=accountid"+
                    "  desc='The account number for which to download transactions from.'";
            if(!defaultValue.Equals("")){
                input +=" default='"+defaultValue+"'";
            }
            input+=" required=true";	
            input+="/>";
			return input;
	    }
			
		/// <summary>
		/// brokerid version of the same pattern, with required=true always added.
		/// </summary>
		public static String BrokerIdParameter(String defaultValue){
		    String input="<input name=brokerid"+
                    "    desc='Broker ID of the financial institution.'";
            if(!defaultValue.Equals("")){
                input +=" default='"+defaultValue+"'";
            }
            input+=" required=true";	
            input+="/>";
			return input;
		}

        /// <summary>
        /// Applies the connection inputs in a fixed order: logging flags, timeout, proxy autodetect
        /// or explicit proxy, firewall, internalconfig entries, then UserAgent. Each step is
        /// skipped when its input fails its check, so if every check fails the only call made is
        /// the final UserAgent one. ctx and settings must not be null, since members are called on
        /// both.
        /// </summary>
        public static void ApplyConnectionSettings(ProcedureContext ctx,IConnectionSettings settings) {
    		// When StringUtil.UL is false for logtofile, two De strings are sent:
    		// AllowHTTPCompression=false first, then RecordToFile followed by the raw logtofile
    		// value.
    		if(!StringUtil.UL(ctx.JK("logtofile"))) {
    			settings.De("AllowHTTPCompression=false");
    			settings.De("RecordToFile=" + ctx.JK("logtofile"));
            }
            // Only a NumberUtil.d result above zero reaches qU; for example, 0 or -5 leaves qU
            // uncalled.
            int timeout = NumberUtil.d(ctx.JK("timeout"));
            if(timeout >0) {
            	settings.qU(timeout);
            }
    		// proxy_auto must equal the exact text true, since String.Equals is ordinal and
    		// case-sensitive; the match adds two De strings and also blocks the explicit proxy
    		// branch below.
    		if(ctx.JK("proxy_auto").Equals("true")) {
    			settings.De("RaiseProxyReadErrors=false");
    			settings.De("ProxyAutoDetect=true");
            }
            // ProxyServer and ProxyPort are always sent as a pair here; the remaining proxy values
            // are each optional.
            if(!StringUtil.UL(ctx.JK("proxy_server")) && !ctx.JK("proxy_auto").Equals("true")) {
                settings.De("ProxyServer=" + ctx.JK("proxy_server"));
                settings.De("ProxyPort=" + ctx.JK("proxy_port"));
                String authScheme = ctx.JK("");
                // Scheme names are tried in order with TextUtil.v, and the first match sends
                // ProxyAuthScheme 0 through 4 (basic, digest, proprietary, none, ntlm); no match
                // sends nothing for the scheme.
                if( !StringUtil.UL(authScheme) ){
                    if (TextUtil.v(authScheme, "basic")) {
                        settings.De("ProxyAuthScheme=" + 0);
                    }else if (TextUtil.v(authScheme, "digest")) {
                        settings.De("ProxyAuthScheme=" + 1);
                    }else if (TextUtil.v(authScheme, "proprietary")) {
                        settings.De("ProxyAuthScheme=" + 2);
                    }else if (TextUtil.v(authScheme, "none")) {
                        settings.De("ProxyAuthScheme=" + 3);
                    }else if (TextUtil.v(authScheme, "ntlm")) {
                        settings.De("ProxyAuthScheme=" + 4);
                    }
                }
                // User, password and token are checked separately, so any subset of them can be
                // sent.
                if( !StringUtil.UL(ctx.JK("proxy_user")) ){
                    settings.De("ProxyUser=" + ctx.JK("proxy_user"));
                }
                if( !StringUtil.UL(ctx.JK("proxy_password")) ){
                    settings.De("ProxyPassword=" + ctx.JK("proxy_password"));
                }
                String authToken = ctx.JK("proxy_authtoken");
                if( !StringUtil.UL(authToken) ){
                    settings.De("ProxyAuthorization=" + authToken);
                }
                // sslType is tested without the UL check used above; auto, always, never and
                // tunnel send ProxySSLType 0 to 3, and anything else sends none.
                String sslType = ctx.JK("proxy_ssltype");
                if( TextUtil.v(sslType, "auto") ){
                    settings.De("ProxySSLType=" + 0);
                }else if( TextUtil.v(sslType, "always") ){
                    settings.De("ProxySSLType=" + 1);
                }else if( TextUtil.v(sslType, "never") ){
                    settings.De("ProxySSLType=" + 2);
                }else if( TextUtil.v(sslType, "tunnel") ){
                    settings.De("ProxySSLType=" + 3);
                }
            }
            // settings.N() is called before FD, Fm and the rest, and only when firewall_server
            // passes the check; the port always goes through NumberUtil.d.
            String firewallServer = ctx.JK("firewall_server");
            if(!StringUtil.UL(firewallServer)) {
            	settings.N();
                settings.FD(firewallServer);
                settings.Fm(NumberUtil.d(ctx.JK("firewall_port")));
                String firewallUser = ctx.JK("firewall_user");
                // Fh receives firewall_password only when firewall_user passes the check; a
                // password alone is dropped.
                if(!StringUtil.UL(firewallUser)) {
                    settings.Fg(firewallUser);
                    settings.Fh(ctx.JK("firewall_password"));
                }
                // Uses the same none, tunnel, socks4 and socks5 to 0 to 3 mapping as
                // ListTransactionsProcedure; no match makes no Fq call.
                String firewallType = ctx.JK("firewall_type");
                if( TextUtil.v(firewallType, "none") ){
                    settings.Fq(0);
                }else if( TextUtil.v(firewallType, "tunnel") ){
                    settings.Fq(1);
                }else if( TextUtil.v(firewallType, "socks4") ){
                    settings.Fq(2);
                }else if( TextUtil.v(firewallType, "socks5") ){
                    settings.Fq(3);
                }
            }
            // Jm must report above zero before the count from Sb is read; entries 0 to count-1
            // then go to De one by one in index order, each as a whole string.
            if(ctx.Jm("internalconfig") >0) {
                int configCount = ctx.Jh().Sb("internalconfig");
                for (int i = 0; i < configCount; i++) {
                    settings.De(ctx.hO("internalconfig",i));
                }
            }
          // UserAgent is sent last, after every internalconfig entry, on every call of this method
          // regardless of the inputs.
          settings.De("UserAgent=MelmeTro Data Provider Engine - www.melmetro.com");
		}
			
		/// <summary>
		/// The output fragments below are fixed strings of &lt;output name=... desc='...'/&gt;
		/// elements with no logic; ListTransactionsProcedure.Describe appends several of them after
		/// its inputs.
		/// </summary>
		public static String AvailBalanceOutput="<output name=availbalance      desc='Indicates the available balance.'/>";
		public static String AvailBalanceDateOutput="<output name=availbalancedate  desc='Date of the available balance.'/>";
		public static String LedgerBalanceOutput="<output name=ledgerbalance     desc='Indicates the ledger balance.'/>";
		public static String LedgerBalanceDateOutput="<output name=ledgerbalancedate desc='Date of the ledger balance.'/>";
		/// <summary>
		/// PrinBalanceOutput and PrinBalanceDateOutput name the prinbalance and prinbalancedate
		/// columns that ListTransactionsProcedure.Run writes.
		/// </summary>
		public static String PrinBalanceOutput="<output name=prinbalance       desc='Indicates the principal balance.'/>";
		public static String PrinBalanceDateOutput="<output name=prinbalancedate   desc='Date of the principal balance.'/>";
		public static String TotalPrincipalLtdOutput="<output name=totalprincipalltd desc='Total principal paid loan to date.'/>";
		public static String TotalPrincipalYtdOutput="<output name=totalprincipalytd desc='Total principal paid year to date.'/>";
		public static String CurrencyCodeOutput="<output name=currencycode      desc='Default currency code for transactions.'/>";
		public static String StatementDateOutput="<output name=statementdate     desc='Date and time for the statement download.' />";
		/// <summary>
		/// These eleven names match the per-transaction columns that ListTransactionsProcedure.Run
		/// writes with cmd.hi for each row.
		/// </summary>
		public static String TransactionOutputs="<output name=aggregate      desc='Transaction information aggregate.'/><output name=amount       desc='Amount of money exchanged during a given transaction.'/><output name=date         desc='Date the transaction was made by the account holder as recorded by the financial institution.'/><output name=dateposted   desc='Date the transaction was posted to the financial institution.'/><output name=escrow       desc='Total amount of payment applied to escrow.'/><output name=fitid        desc='Transaction ID assigned by the financial institution.'/><output name=interest     desc='Amount of payment applied to interest. (Loan statements only)'/><output name=memo         desc='Notice from the payee to the customer.'/><output name=payeename    desc='Name of Payee.'/><output name=principal    desc='Amount of payment applied to principal (Loan statements only)'/><output name=txntypedesc  desc='Description of the transaction type.'/>";
		public static String CheckTransactionOutputs="<output name=checknumber    desc='Check number of the original check.'/><output name=imageref     desc='Unique identifier for transaction image.'/><output name=imagereftype desc='Transaction image retrieval method.'/>";
		/// <summary>
		/// Multi-element blocks like this one hold every element in one string; the \" escapes put
		/// double quotes inside the single-quoted desc value.
		/// </summary>
		public static String AccountOutputs="<output name=accounttype        desc='Indicates the type of account.'/><output name=aggregate        desc='Account information aggregate.'/><output name=bankid           desc='If \"ServiceType\" is \"BANK\" this idicates routing and transit number. If \"ServiceType\" is \"INVESTMENT\" this indicates broker id.'/><output name=branchid         desc='Bank branch ID, only applicable for bank accounts.'/><output name=checking         desc='Whether the account has check writing privileges.'/><output name=description      desc='Account description.'/><output name=id               desc='Account number.'/><output name=istransferdest   desc='Whether this account is the transfer destination.'/><output name=istransfersrc    desc='Whether this account is the transfer source.'/><output name=key              desc='Account Key.'/><output name=phone            desc='Telephone number for the account.'/><output name=servicetype      desc='Service-specific account type.'/><output name=status           desc='Status of the account.'/><output name=supportdownload  desc='Whether the account supports transaction detail downloads.'/><output name=usproducttype    desc='Investment account classification.'/>";
		public static String InvestmentTransactionOutputs="<output   name=aggregate   desc='Transaction information aggregate.' /><output name=dateposted  desc='Date when the transaction trade occured.' /><output name=datesettle  desc='Date when the settlement occured. For stock splits, this is the execution date.' /><output name=fitid       desc='Transaction ID assigned by the financial institution.' /><output name=memo        desc='Information regarding the transaction from the broker to the customer.' /><output name=name        desc='Name for the transaction, if provided by the server.' /><output name=securityid  desc='Security ID for this investment transaction.' /><output name=subacctfund desc='Sub-account associated with the funds for the transaction.' /><output name=subacctsec  desc='Sub-account type for the security.' /><output name=total       desc='Transaction amount including fees, commissions, taxes, etc.' /><output name=typedesc    desc='Description of the transaction type.' /><output name=unitprice   desc='Price per commonly-quoted unit, excluding markup/markdown.' /><output name=units       desc='The quantity for security-based actions other than stock splits.' />";
		public static String PositionOutputs="<output   name=aggregate     desc='Positions information aggregate.' /><output name=account       desc='Indicates the type of sub-account where the position is held in.' /><output name=datepriceasof desc='Date and time of unit price and market value. Can be 0 if unit price and market value are unknown.' /><output name=marketvalue   desc='Current market value of this position.' /><output name=memo          desc='Memo regarding this position.' /><output name=option        desc='Indicates position type for the given sub-account where this position takes place.' /><output name=securityid    desc='Security ID for this investment transaction.' /><output name=typedesc      desc='Description of the transaction type.' /><output name=unitprice     desc='Unit price of the position.' /><output name=units         desc='Quantity of positions (stock, bonds or options).' />";
		public static String OpenOrderOutputs="<output   name=aggregate   desc='Open orders information aggregate.' /><output name=buytype     desc='Type of purchase for this open order.' /><output name=dateplaced  desc='Date and time the order was placed.' /><output name=duration    desc='Indicates how long the open order is good for.' /><output name=fitid       desc='Transaction Id assigned by the financial institution.' /><output name=memo        desc='Other information about an open order.' /><output name=restriction desc='Special restriction on the open order.' /><output name=securityid  desc='Security ID for this open order.' /><output name=selltype    desc='Type of sale.' /><output name=subaccttype desc='This identifies the type of a sub-account.' /><output name=typedesc    desc='Description of the open order type.' /><output name=unitprice   desc='Quantity of the security the open order is for.' /><output name=units       desc='What the units represent (shares and currency).' />";
		/// <summary>
		/// Every name in this block carries the sec_ prefix, unlike the other output blocks.
		/// </summary>
		public static String SecurityOutputs="<output   name=sec_aggregate     desc='Security information aggregate.' /><output name=sec_assetclass    desc='Asset Class for the security.' /><output name=sec_name          desc='Full name of the security.' /><output name=sec_ticker        desc='Ticker symbol of the security.' /><output name=sec_unitprice     desc='This is the current unit price of the security as provided by the server. It may be a real-time or delayed quote.' /><output name=sec_yield         desc='Current yield reported as portion of the fund&apos;s assets.' />";
		public static String BalanceOutputs="<output   name=aggregate       desc='Open orders information aggregate.' /><output name=name            desc='The name for the current balance.' /><output name=amount          desc='The value of the current balance.' /><output name=description     desc='Description of the current balance.' /><output name=typedescription desc='Description of the balance type. (Dollars, percentage, etc)' />";
		public static String StatementPeriodOutputs="<output   name=aggregate       desc='Open orders information aggregate.' /><output name=balanceopening  desc='Opening statement balance.' /><output name=dateopen        desc='Opening statement date.' /><output name=dateclose       desc='Closing statement date.' /><output name=datestart       desc='Start date of transaction data for this statement.' /><output name=dateend         desc='End date of transaction data for this statement.' />";
		public static String BankStatementOutputs="<output   name=balanceclosing desc='Closing statement balance.' /><output name=totalcredit    desc='Total credit posted on the account for this statement (period indicated by DateStart and DateEnd).' /><output name=totaldebit     desc='Total of debit posted on the account for this statement (period indicated by DateStart and DateEnd).' /><output name=totalfees      desc='Total fees.' /><output name=totalinterest  desc='Total interest.' />";
		public static String CreditCardStatementOutputs="<output   name=balanceclosing desc='Closing statement balance.' /><output name=datedue        desc='Next payment due date.' /><output name=minimumpayment desc='Next minimum amount due.' /><output name=creditlimit    desc='Current credit limit.' /><output name=totalcredit    desc='Total credit posted on the account for this statement (period indicated by DateStart and DateEnd).' /><output name=totaldebit     desc='Total of debit posted on the account for this statement (period indicated by DateStart and DateEnd).' /><output name=totalfees      desc='Total fees.' />";
		public static String LoanPaymentOutputs="<output name=datedue            desc='Next payment due date.' /><output name=minimumpayment   desc='Next minimum amount due.' /><output name=interestrate     desc='Current loan interest rate.' /><output name=interestratetype desc='Type of the current loan interest rate.' /><output name=totalinterest    desc='Total interest.' />";
		
				
		/// <summary>
		/// The input fragments below are complete &lt;input .../&gt; elements; &amp;apos; stands
		/// for an apostrophe inside the single-quoted desc, and user and password also carry a
		/// source attribute and required=true.
		/// </summary>
		public static String UserInput= "<input name=user"+
        		"        desc='Your user ID used when signing on to the OFX Financial Institution&apos;s service.' source='ofx_user' required=true/>";
			
		public static String PasswordInput="<input name=password"+
    		"    desc='Your password used when signing on to the OFX Financial Institution&apos;s service.' source='ofx_password' required=true/>";
				
		/// <summary>
		/// The listed values 102 through 211 are offered with 102 as default; nothing in this class
		/// checks a chosen value.
		/// </summary>
		public static String OfxVersionInput="<input name=ofxversion"+
    		"  desc='The OFX API version used in all requests sent to the OFX Financial Institution&apos;s service.' values='102,103,200,201,203,210,211' default='102' required=true/>";
	 
        /// <summary>
        /// Two input elements are joined in one string. ListTransactionsProcedure.Run picks its
        /// read path or request path by a check on ofxreadfile, and calls ofx.qq with ofxwritefile
        /// after a request.
        /// </summary>
        public static String OfxFileInputs="<input name=ofxreadfile desc='A filepath to read a local file containing OFX data. If specified, transactions will be read from the file instead of contacting the bank directly.' />"+
				"<input name=ofxwritefile desc='A filepath to write a local file containing OFX data. This will cause the provider to log the OFX response returned by the Financial Institution.' />";
				
		/// <summary>
		/// ListTransactionsProcedure.Run writes request and response details through LogWriter.o
		/// when logfile passes its check.
		/// </summary>
		public static String LogFileInput="<input name=logfile     desc='Filepath to log the full request and responses, including the OFX data.' />";
				
		/// <summary>
		/// ListTransactionsProcedure.Run writes content into the aggregate column only when
		/// outputagg is exactly TRUE.
		/// </summary>
		public static String OutputAggInput="<input name=outputagg   desc='Whether to output aggregates' values='TRUE,FALSE' default=FALSE />";
		
		public static String AccountTypeInput="<input name=accounttype desc='The account type of the bank account.' values='CHECKING,SAVINGS,MONEY MARKET,LINE OF CREDIT' default='CHECKING' required=true/>";
		
		public static String CreditCardNumberInput ="<input name=ccnumber    desc='Credit card number.' required=true />";
				
		public static String SortTxnsInput="<input name=sorttxns    desc='Sorts the transactions by date.' values='ASC,DESC' default='ASC' />";
	
		/// <summary>
		/// The nine listed values are the exact strings ListTransactionsProcedure.Run compares,
		/// including the spaces in SMALL BUSINESS and HOME EQUITY, and their order matches the Loan
		/// codes 0 to 8.
		/// </summary>
		public static String LoanTypeInput="<input name=loantype    desc='The type of loan associated with the account.' values='AUTO,CONSUMER,MORTGAGE,COMMERCIAL,STUDENT,MILITARY,SMALL BUSINESS,CONSTRUCTION,HOME EQUITY' default='AUTO' required=true/>";
			 
		/// <summary>
		/// Run compares each row index against StringUtil.UU of this value and stops writing rows
		/// at that count.
		/// </summary>
		public static String MaxRowsInput="<input name=filter_maxrows desc='Maximum number of rows returned by the query' required=false />";
				
		/// <summary>
		/// Run forwards this value as ClientUID= followed by the value through ofx.qG when it
		/// passes the UL check.
		/// </summary>
		public static String ClientUidInput="<input name=ClientUID   desc='Unique ID identifying the OFX client.  Only required when ClientUidReq is true.' required=false />";
		
		/// <summary>
		/// The start and end inputs are independent; Run passes each through OfxDate.T and then Y
		/// with the MM/dd/yyyy hh:mm:ss tt pattern.
		/// </summary>
		public static String DateRangeInputs="<input name=filter_startdate desc='Start date of requested transaction list.' />"+
				"<input name=filter_enddate desc='End date of requested transaction list.' />";
		public static String AsOfDateInput="<input name=asofdate desc='Date for returned list of positions' />";
		


		}
}
