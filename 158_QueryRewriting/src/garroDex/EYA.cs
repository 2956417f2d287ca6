/*
 * Turns a parsed query tree into a directory request and streams the returned entries back as
 * rows. EF reads the connection and query tree from the descriptor and builds the request object
 * for select, insert, update or delete. SetCommandDescriptor then fills the command template:
 * server, port, base DN, filter, attribute lists and modification entries. It also picks an
 * operation object for Get, Post, Merge or Delete and runs it through the connection. Rows come
 * back through sb, which derives rdn, baseDN and DN, records referral URLs and expands hash
 * columns into one row per value combination. ReferralURLs and current_url are shared between sb
 * and SetCommandDescriptor, which calls itself again while an unfetched URL remains.
 */
using System;

namespace garroDex
{
	/// <summary>
	/// Legacy ADO command
	/// </summary>
	/// <remarks>Command executes map to LDAP contructs of the request type and object acted on, as well
	/// as the search criteria and columns selected.
	/// Makes lDAPRequest objects, and marshals any need data betwen the connection object and the LDAP request objects.
	/// </remarks>
	
	internal class EYA : fj, ggD
	{
		/// <summary>
		/// Descriptor passed to EF. It supplies the connection, the query tree and fresh templates,
		/// and receives every produced row.
		/// </summary>
		protected internal DuC        CommandDescriptor ;
		/// <summary>
		/// Separator used to split one submitted value into several values of a multivalued
		/// attribute when modifications are written.
		/// </summary>
		protected internal String     Delimiter;
		protected internal bool       SupportEnhancedSQL;
		/// <summary>
		/// Names of columns whose data format is splitDataByRow, filled by LoadColumnFormats. sb
		/// expands each such column into one row per value.
		/// </summary>
		protected internal gYD<String> VirtualTableDataFormatHashColumns = new gYD<String>();
		/// <summary>
		/// Base names (text before the last underscore) of splitDataByCol columns, filled by
		/// LoadColumnFormats and matched by prefix in PrepareVTTableFormat.
		/// </summary>
		protected internal gYD<String> VirtualTableDataFormatByVirtColumns = new gYD<String>();
		/// <summary>
		/// Names of columns with any other data format, filled by LoadColumnFormats.
		/// </summary>
		protected internal gYD<String> VirtualTableDataFormatDelimitedColumns = new gYD<String>();
		/// <summary>
		/// Receives lower-cased column names paired with UTF8 or BASE64 in SetColumnEncoding. It is
		/// read back by lower-cased name when encodings are written.
		/// </summary>
		protected internal EEk  VirtualTableFormatColumnEncoding = new EEk();
		/// <summary>
		/// Referral URLs seen so far. Entries are flagged with X(true) once used, and g() is read
		/// to find the first entry not yet flagged.
		/// </summary>
		protected internal gYD<Referral>   ReferralURLs = new gYD<Referral>();
		protected internal String current_url = null;//URL has NOT been fetched yet                     
		protected internal bool FollowReferrals = false;
		/// <summary>
		/// Running row number used to build the Id prefix while hash columns are expanded. sb
		/// resets it before each expansion.
		/// </summary>
		protected internal int internalCounter = 0;
		/// <summary>
		/// Template that every push-down and request setting is written into. EF takes it from the
		/// connection only when it is still null.
		/// </summary>
		protected internal Epu CommandDescriptorTemplate = null;
		protected internal gSl CommandTree = null;
		protected internal Sv  nativeConn = null;
		protected internal EYb     microsoftRequest = null; 
		/// <summary>
		/// Query operation taken from the tree. Anything other than Select, Insert, Update or
		/// Delete is rejected while the request is built.
		/// </summary>
		protected internal gOY         commandOperation = gOY.None;   // Variable to hold the type of request op.
        private ii Log;
        /// <summary>
        /// Starts true but is overwritten in EF from the connection, so it only gates logging after
        /// EF has run.
        /// </summary>
        protected internal bool isLoggingVerbose = true;
        /// <summary>
        /// Column metadata for the query's table. sb reads it to find columns whose X() is 6.
        /// </summary>
        protected internal ub columnMappings = null;

        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public string sG()
        {
            string phsql = "";
            return phsql;
        }

        /// <summary>
        /// Entry point. It must run before anything else because it sets CommandTree, nativeConn,
        /// Log and microsoftRequest, which the later steps read without a null check. The request
        /// object is built before SetCommandDescriptor, whose Get, Post and Merge branches call
        /// into it.
        /// </summary>
        public void EF(DuC conn)
		{
            this.CommandDescriptor = conn;
            // The native connection is stored in the descriptor under the key "connection" and the
            // parsed query under "query".
            nativeConn = (Sv)conn.kG("connection");
            CommandTree = (gSl)CommandDescriptor.kG("query");
            //Set the command template from the passed in descriptor, if any.
            if (CommandDescriptorTemplate == null)             
                CommandDescriptorTemplate = conn.YD();
            
            CommandDescriptorTemplate.Ju(conn.Yl()); //Pass in the connections runtime data
            isLoggingVerbose = nativeConn.hI(zn.f);
            Log = nativeConn.PY();
            
            // SupportEnhancedSQL is read once here. It later decides which execution errors on a
            // Get are swallowed rather than rethrown.
            SupportEnhancedSQL = nativeConn.NH("SupportEnhancedSQL", true);
            // Initialize the delimiter used to seperate values for multivalued attributes
            ParseMultiValuedAttrDelimiter(lA.Sh(CommandDescriptorTemplate.kH("delimiter"), ";"));
            // Column mappings are built from the query's table so sb can tell which columns to
            // treat specially.
            columnMappings = Oq.o(CommandDescriptor, CommandTree.e().U());
            SetCommandDescriptor(conn, CommandDescriptorTemplate);
        }
        /**
		 * Parse the Command Tree and create the LDAP request for it.
		 * 
		 * @param delimiter
		 *            Delimiter of the values of multivalued attributes
		 */

        private void ParseMultiValuedAttrDelimiter(string delimiter)
        {
            // Builds the request object from the query's statement and table columns, passing the
            // delimiter along. When CommandTree is null or n() is true, nothing is built and
            // microsoftRequest stays null.
            if(null != CommandTree && false == CommandTree.n())
            {
                commandOperation = CommandTree.r();
                if (commandOperation.Equals(gOY.Select) || commandOperation.Equals(gOY.Insert) ||
                        commandOperation.Equals(gOY.Update) || commandOperation.Equals(gOY.Delete))
                {
                    microsoftRequest = new EYb(CommandTree.e(), new ub(GetTableColumns()), commandOperation, delimiter, CommandDescriptorTemplate);
                }
                else
                {                  
				    throw  EYg.L("InvalidStatement", "Only get, post, merge, and delete are valid actions.");   					
                }
            }
        }
		/// <summary>
		/// Fills the template, checks the server name, chooses and runs the operation, then calls
		/// itself again for the next referral URL. Recursive calls reuse the same template, with
		/// rows@next set to the URL to follow.
		/// </summary>
		protected internal void SetCommandDescriptor(DuC connection, Epu commandTemplate)
		{  			
			fj nativeOp;
			String action;
			String dn =	"";
			String server = "";
			// Set the initial command descriptor values from the connection
			// and command template.
			EYk.L(connection,commandTemplate);
			// Follow referrals ?
            FollowReferrals = lA.SP(commandTemplate.kH("FollowReferrals"), false);
			// Get the name of the operation.
			action = commandTemplate.kH("action");
			// Runs on every call, including recursive ones. ContainsColumn checks in
			// LoadColumnFormats keep the format lists from gaining duplicates.
			LoadColumnFormats(commandTemplate);
            // Record the multi-valued attribute delimiter
		    Delimiter = lA.Sh(commandTemplate.kH("delimiter"), ";");
			
            // A non-empty rows@next marks this call as a referral chase. nextURLIsAvailable keeps
            // that fact for the error handling after execution.
            string LDAPlogFileName = commandTemplate.kH("logfile");
	        String RetrieveRowsFromNext = commandTemplate.kH("rows@next");
            bool nextURLIsAvailable = !lA.jw(RetrieveRowsFromNext);
            if(! lA.jw(RetrieveRowsFromNext))
            {
                // With FollowReferrals off, a referral is only logged and the method returns
                // without running any operation.
                if(!FollowReferrals)
                {
                    if (!lA.jw(LDAPlogFileName) && isLoggingVerbose)
                    {
                        Log.x(1, kn.K.e("LDAP"), lA.ve("The LDAP server returned the following referral. To follow referrals automatically, set FollowRedirects=TRUE in the connection string. REF: {0}", this.current_url));
                    }
                    return;
                }

                // If current_url matches a listed referral, that entry is flagged and current_url
                // cleared. This stops the same URL from being chosen again at the end of the call.
                Referral next_url = new Referral(this.current_url);

                var i = this.ReferralURLs.IndexOf(next_url);
                if (i >= 0)
                {
                    this.ReferralURLs.ix(i).X(true);
                    this.current_url = ""; //URL has been fetched from command client
                }

                int beginIndex = 0;
                int finalIndex = 0;

                /* The url is of form-> [ ldap || ldaps ] :// IP or HOST :: PORT / BASEDN */
            
                if(RetrieveRowsFromNext.Contains("ldap://"))
                {
                    beginIndex = RetrieveRowsFromNext.IndexOf("ldap://") + 7;
                }
                else if(RetrieveRowsFromNext.Contains("ldaps://"))
                {
                    beginIndex = RetrieveRowsFromNext.IndexOf("ldaps://") + 8;
                }
                else
                {
                    throw  EYg.L("ADO Exception", "The LDAP referral could not be followed.");
                }
                //we now point to the IP or Host name
                String RetrieveRowsFromNewhost = EEX.Q(RetrieveRowsFromNext, beginIndex);
                // finalIndex ends the host at the first colon, otherwise at a slash, otherwise at
                // a space, otherwise at the end. For the remainder host:389/dc=x, colon is 4 and
                // slash is 8. The port range then runs from 5 to 8 and the base DN starts at 9.
                int colon = RetrieveRowsFromNewhost.IndexOf(":");
                int slash = RetrieveRowsFromNewhost.IndexOf("/");
                int space = RetrieveRowsFromNewhost.IndexOf(" ");

                if(colon >= 0)          
                { 
                    finalIndex = colon;
                }
                else if(slash >= 0)        
                { 
                    finalIndex = RetrieveRowsFromNewhost.IndexOf("/"); 
                }
                else if(space >= 0) 
                { 
                    finalIndex = space;
                }
                else
                { 
                    finalIndex  = RetrieveRowsFromNewhost.Length;
                }

                commandTemplate.@is("server", EEX.c(RetrieveRowsFromNewhost, 0, finalIndex).Trim());

                if(colon >=0)                           // : is found
                {
                    if(slash >= 0)                      // / is found
                    {
                        commandTemplate.@is("port", EEX.c(RetrieveRowsFromNewhost, colon+1, slash).Trim());
                    }                   
                    else if(space >= 0)                 // " " is found
                    {
                        commandTemplate.@is("port", EEX.c(RetrieveRowsFromNewhost, colon+1, space).Trim());
                    }                   
                    else
                    {
                        commandTemplate.@is("port", EEX.Q(RetrieveRowsFromNewhost, colon+1).Trim());
                    }                       
                }

                if(slash >= 0)                      // / is found
                {
                    if(space >= 0)
                    {
                        commandTemplate.@is("basedn", EEX.c(RetrieveRowsFromNewhost, slash + 1, space).Trim());
                    }
                    else
                    {
                        commandTemplate.@is("basedn", EEX.Q(RetrieveRowsFromNewhost, slash + 1).Trim());
                    }
                }
            }

			// If the server is not empty. 
    		if (!lA.jw(commandTemplate.kH("server")))
   			{
                // server is only assigned when the template holds a server. Otherwise it stays
                // empty and the URL built below has nothing between the scheme and the DN.
                server = commandTemplate.kH("server");

				for (int charindex = 0; charindex < server.Length; charindex++ ) 
				{
					char currChar = server[charindex];

					// Only alphanumeric chars, periods(.), hyphens(-), colons(:)
					// and brackets([]) are allowed in server names.
                    if(!(lA.jC(currChar) || lA.jK(currChar.ToString()) || currChar == '.' || currChar == '-' || currChar == ':' || currChar == '[' || currChar == ']'))
						throw  EYg.L("ADO Exception", "Server name or IP invalid: {0}. You can also use the Port and BaseDN connection properties to specify the LDAP directory.", server);
				}
			}
			
            // The DN for the operation comes from the query's DN value. An ID value takes
            // precedence, and the base DN and server are used only when neither is given.
            if(!lA.jw(Oq.j(CommandTree.e().Ab(), "DN")))
            {
                commandTemplate.@is("dn", Oq.j(CommandTree.e().Ab(), "DN"));
            }

			if (!lA.jw(Oq.j(CommandTree.e().Ab(), "ID")))
			{
                string idvalue = Oq.j(CommandTree.e().Ab(), "ID");
                // Ids produced by sb have the form counter|dn, such as 3|cn=a,dc=b. The position
                // after the first bar is passed to EEX.Q so the counter prefix is dropped.
                if(idvalue != null && idvalue.IndexOf("|") != (-1))
				{
				    idvalue = EEX.Q(idvalue, idvalue.IndexOf("|") + 1);
				}

                commandTemplate.@is("dn", idvalue); 
			}
			else if(lA.jw(Oq.j(CommandTree.e().Ab(), "DN")))
			{	
                dn = EYY.p(lA.Sh(commandTemplate.kH("baseDN"), ""), commandTemplate.kH("Server"));
                commandTemplate.@is("dn", dn);
			}

			// j writes into CommandDescriptorTemplate. That is the same object as commandTemplate
			// on the first call from EF, and recursive calls pass the same object on.
			if (action.Equals("Get"))
			{
				// push down the sort attributes, filter and size limit
				this.j();
				// When microsoftRequest.U() is false, the DN is reset to the base-DN form,
				// replacing any DN or ID chosen above.
				if (!microsoftRequest.U())
				{
                    dn = EYY.p(lA.Sh(commandTemplate.kH("baseDN"), ""), commandTemplate.kH("Server"));
                    commandTemplate.@is("dn", dn);
				}
                string filter = Oq.j(CommandTree.e().Ab(), "filter");
				// if the command has a filter defined in the query, then commandTemplate's filter attribute
				// will be overriden with the query's filter attribute value
                if (!lA.jw(filter))
				{
                    commandTemplate.@is("filter", filter);
                }
				else {
					// noUserFilter records that the query itself carried no filter, even if j
					// already wrote a filter taken from the request.
					commandTemplate.@is("noUserFilter", "true");
				}
				//limit the number of attributes to be returned
                //prepare the command descriptor for virtual table data format
				gXD<gXi> rel_cols = CommandTree.e().AY();

				// kZ is applied to each of the five keys before the loop below writes new '#'
				// entries under them.
				commandTemplate.kZ("limitAttributes");

				commandTemplate.kZ("pushDataFormat");

				commandTemplate.kZ("pushDataFormatCol");

				commandTemplate.kZ("encodingCol");

				commandTemplate.kZ("encodingType");
                
				// Each selected column adds one limitAttributes# entry and one
				// pushDataFormat#/pushDataFormatCol# pair. HASH is checked before BYCOLUMN, and
				// DELIMITED is the fallback. A * stops the loop and hands off to
				// PrepareVTTableFormat, while entries written for earlier columns remain.
				for (int i = 0; i < rel_cols.X(); i++)
				{
					String currAttr_in_query = rel_cols.v(i).f().Trim();
					//push 'select * from <vt-name>' query from client
                    if (EEX.e(currAttr_in_query, "*")) {
						PrepareVTTableFormat(commandTemplate);
						break;
					}
					commandTemplate.@is("limitAttributes#", currAttr_in_query);
					//push 'select Hash(<attrname>) from <vt>'
					if (ContainsColumn(VirtualTableDataFormatHashColumns, currAttr_in_query))
					{
						commandTemplate.@is("pushDataFormat#", "HASH");
						commandTemplate.@is("pushDataFormatCol#", currAttr_in_query);
					}
					//push 'select byvirt(<attrname_subfieldname>) from <vt>'
					else if (ContainsColumn(VirtualTableDataFormatByVirtColumns, currAttr_in_query))
					{
						commandTemplate.@is("pushDataFormat#", "BYCOLUMN");
						commandTemplate.@is("pushDataFormatCol#", currAttr_in_query);
					}
                    //no push down possible because attribute requested is a delimited string.
					else
					{
						commandTemplate.@is("pushDataFormat#", "DELIMITED");
						commandTemplate.@is("pushDataFormatCol#", currAttr_in_query);
					}
				}
				// Encoding pairs are written for every column known to the encoding table, not
				// just the selected ones.
				EEn enumerator = VirtualTableFormatColumnEncoding.p();
				while (enumerator.bq())
				{
					String requestedAttr = (String) enumerator.bN();
					commandTemplate.@is("encodingCol#", requestedAttr);
					commandTemplate.@is("encodingType#", (String) VirtualTableFormatColumnEncoding.a(requestedAttr));
				}
				nativeOp = new EYi();
			}
			else if (action.Equals("Post"))
			{
				//get the property token values from the Parameters table.
				gYD<EYb.Bp> memberLDAPProps = microsoftRequest.M(commandTemplate);
				// ADD entries skip properties whose value is empty, so only supplied values are
				// added.
				setPropertyValues(commandTemplate, "ADD", memberLDAPProps);

				nativeOp = new ECH();
			}
			else if (action.Equals("Merge"))
			{
				// Merge needs an ID. An update of only rdn becomes a rename (EYE) using the first
				// property's value. Any other update becomes REPLACE modifications run by EYD.
				if (!lA.jw(Oq.j(CommandTree.e().Ab(), "ID")))
				{
					//get the property token values from the Parameters table.
					gYD<EYb.Bp> memberLDAPProps = microsoftRequest.p();
	                gXD<string> paramsTableCol = CommandTree.ep().Q();
	                if (paramsTableCol != null && lA.YB(paramsTableCol.d(typeof(string[])), "rdn", true))
	                {
	                    // An rdn change combined with any other column is rejected before anything
	                    // is sent.
	                    if(paramsTableCol.Count > 1)
	                    {
							throw  EYg.L("ADO Exception", "When modifying the RDN, other attributes cannot be updated.");
						}
						
						String newRDN =  lA.Sh(memberLDAPProps.ix(0).v, null);
						commandTemplate.@is("newrdn",  newRDN);
						nativeOp =  new EYE();
	                }
	                else
	                {
						setPropertyValues(commandTemplate, "REPLACE", memberLDAPProps);
						nativeOp =  new EYD();
	                }
				}
				else
					throw  EYg.L("ADO Exception", "You must specify the Id of the item you wish to modify.");
			}
			else if (action.Equals("Delete"))
			{
                if (!lA.jw(Oq.j(CommandTree.e().Ab(), "ID")))
                {
                    nativeOp = new EYp();
                }
                else
					throw  EYg.L("ADO Exception", "You must specify the Id of the entry you wish to delete.");
			}
			else
				throw  EYg.L("ADO Exception", "Only get, post, merge, and delete are valid actions.");

            // Only the first call finds the list empty. It records the starting URL already
            // flagged, so the search for unfetched URLs never picks it.
            if (ReferralURLs.AO() == 0)
			{
				String usesecureconn = nativeConn.NH("UseSSL", false) ? "EXPLICIT" : "NONE";
				commandTemplate.@is("SSLMode",usesecureconn);
				
				String portVal = commandTemplate.kH("port");
				bool overrideSecureSettings = false;
				// Use ldaps when SSL is enabled or the port is 636.
				if (!((lA.jw(portVal) ||  !portVal.Equals("636")) && !usesecureconn.Equals("EXPLICIT")))
					overrideSecureSettings = true;
				String url =  "ldap" + (overrideSecureSettings ? "s" : "") + "://" + server + "/" + dn;
				Referral referral = new Referral(url);
				referral.X(true);                 // Since we are just adding this URL, we must set it as fetched
				ReferralURLs.Add(referral);
			}

			try
			{
				connection.Nx(nativeOp, commandTemplate, this, connection.YD());      
			}catch(il ie)
			{
				String execMsg = ie.w();
				// Timeouts always propagate, whether or not a referral is being chased.
				if (execMsg.StartsWith("Timeout"))
				{
					throw;
				}
                // When the failed call was chasing a referral, the error is only logged. Clearing
                // current_url lets the code below move on to the next unfetched URL.
                if (nextURLIsAvailable)
                {
                    this.current_url = "";  // Since we were not able to Fetch ADO, make it chase for another URL
                    if (! lA.jw(LDAPlogFileName) && isLoggingVerbose)
                    {
                        Log.x(1, kn.K.e("LDAP"), lA.ve("Error following referral: {0}", lA.FH(ie)));
                    }
                }
                else
                {
                    // For a Get with SupportEnhancedSQL on, errors with LDAP codes 49 or 52,
                    // connection failures and bind or connection-string errors are rethrown. Any
                    // other error is logged and the method returns, keeping rows already produced
                    // and chasing no further referrals.
                    if(SupportEnhancedSQL && (nativeOp is EYi))//If this is a GetRows catch exception, unwrap inner exceptions and accordingly throw Syntax error in SQL exceptions.
                    {
                        if(execMsg.StartsWith("LDAP Code: 49") || execMsg.StartsWith("LDAP Code: 52"))
				        {
				            throw;
				        }
                        else if(execMsg.Contains("A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond")
                          || execMsg.Contains("No connection could be made because the target machine actively refused it")
                          || execMsg.Contains("Connection refused")
                          || execMsg.Contains("A socket operation was attempted to an unreachable network")
                          || execMsg.Contains("No such host is known")
                          || execMsg.Contains("System error:"))
                        {
				            throw;
				        }
                        else if(execMsg.Contains("The server requires binds to turn on integrity checking if SSL\\TLS are not already active on the connection") || execMsg.Contains("must be specified in connection string."))
                        {
				            throw;
				        }
                        else
                        if(!lA.jw(LDAPlogFileName) && isLoggingVerbose)
                        {
				            Log.x(1, kn.K.e("LDAP"), lA.ve("Error when executing query: {0}", lA.FH(ie)));           
                        }
                        return;
                    }
                    else
                    {
                        // Without SupportEnhancedSQL, or for an operation other than Get, every
                        // non-referral failure propagates.
                        throw;
                    }
                }               
			}

            // At a verbosity above 3, with a log file set, the full referral list and each entry's
            // flag are logged after each execution.
            if(!lA.jw(LDAPlogFileName) && lA.Sv(commandTemplate.kH("Verbosity"), 1) > 3)
			{
				EEH urlDebugInfo = new EEH();

                using (EEm<Referral> enumerator = ReferralURLs.o())
                {
                    while (enumerator.MoveNext()) 
                    {
                        Referral currOne = enumerator.Current;
                        urlDebugInfo.JR("URL: " + currOne.w() + "  -  IsFollowed: " + currOne.g() + "\r\n");
                    }
                }
				Log.x(4, kn.K.e("LDAP"), lA.ve("Referral status: \r\n{0}", urlDebugInfo.ToString()));
			}
			/**
			 **  If we have failed to fetch from this URL, we fetch from another URL. Else, we fetch from the NEXT URL
			 **/  
            if (!lA.jw(this.current_url))
			{
				commandTemplate.@is("rows@next", this.current_url);
				SetCommandDescriptor(connection, commandTemplate);
			}
            else
			{
				int i = allLDAPURLsFetched();
				if (i >= 0) 
				{
					this.current_url = this.ReferralURLs.ix(i).w();
					commandTemplate.@is("rows@next", this.current_url);
					SetCommandDescriptor(connection, commandTemplate);
				}
			}
		}

		/**
		 * Push down the sort attributes, the default filter and the size limit
		 * of the request into the command template.
		 */
		public void j()
		{
			// Sort attributes, the filter and the size limit are read from the request after
			// c(SupportEnhancedSQL) has been passed to it. A filter from the request is written
			// only when the query itself carries none.
			int sizeLimit = CommandTree.X().B();
			string filter = Oq.j(CommandTree.e().Ab(), "filter");
			microsoftRequest.c(SupportEnhancedSQL);
			if (!lA.jw(microsoftRequest.I()))
			{
				CommandDescriptorTemplate.@is("sortattributes", microsoftRequest.I());
			}
			if (lA.jw(filter) && !lA.jw(microsoftRequest.o()))
			{
				CommandDescriptorTemplate.@is("filter", microsoftRequest.o());
			}
			// SizeLimit is written only when it is positive and microsoftRequest.r() is false.
			if (!microsoftRequest.r() && sizeLimit > 0)
			{
				CommandDescriptorTemplate.@is("SizeLimit", sizeLimit.ToString());
			}
		}

		/**
		 * Process one result row of a command. Sets the rdn, baseDN and DN columns,
		 * records referrals and writes the row, expanding multi-valued columns.
		 * 
		 * @param queryResultSet
		 *            The result row.
		 */
		public void sb(Epu queryResultSet)
		{
            // Columns whose mapping has X() equal to 6 and whose value is "0" or
            // "9223372036854775807" are set to null before the row goes anywhere.
            string[] cols = queryResultSet.YR();
            for (int i = 0; i < cols.Length; i++)
            {
                string c = cols[i];
                if (columnMappings.X(c))
                {
                    if (columnMappings.B(c).X() == 6)
                    {
                        if (queryResultSet.kH(c).Equals("0") || queryResultSet.kH(c).Equals("9223372036854775807"))
                        {
                            queryResultSet.@is(c, null);
                        }
                    }
                }
            }
			// A row carrying @affectedrows only forwards that count to the descriptor. No DN or
			// referral handling happens for it.
			if ( !lA.jw( queryResultSet.kH("@affectedrows")))
			{
                CommandDescriptor.Dx("@affectedrows", queryResultSet.kH("@affectedrows"));
				CommandDescriptor.Yi();
			}
            else
            {
                String dn = lA.Sh(queryResultSet.kH("dn"), "");
               
                // A row with no dn but a referral exception only feeds the referral list and
                // produces no output row.
                if (lA.jw(dn) && !lA.jw(queryResultSet.kH("referral:Exception")))
                {
                    SetNextReferralURLData(queryResultSet);
                }
                else
                {
                    //put the baseDN and rdn from the dn
                    String newRdn, newBaseDn;
                    newRdn = newBaseDn = "";

					// The dn is split at its first unescaped comma. For example, cn=a\,b,dc=x
					// gives rdn cn=a\,b and baseDN dc=x. A dn without a comma becomes the rdn,
					// with an empty baseDN.
					if (dn.Contains(","))
					{
						String[] sdn = SelectDNColumn(dn);
                        newRdn = sdn[0];
                        newBaseDn = sdn[1];
					}
					else
					{
						newRdn = dn;
					}
					queryResultSet.@is("baseDN", newBaseDn);
					queryResultSet.@is("rdn", newRdn);

					queryResultSet.@is("DN", dn);

					if (!lA.jw(queryResultSet.kH("referral:Exception")))
					{
                        SetNextReferralURLData(queryResultSet);
					}
						
                    if (lA.jw(dn) == false)
                    {
                        // Each hash column's value count is taken with km. found stays true only
                        // when no count is positive, and then a single row with Id 1|DN is
                        // written.
                        if (VirtualTableDataFormatHashColumns.AO() > 0)
                        {
                            gYD<int> tmpParamStore = new gYD<int>();
                            bool found = true;
                            for (int i = 0; i < VirtualTableDataFormatHashColumns.AO(); i++)
                            {
                                tmpParamStore.Add(queryResultSet.km(VirtualTableDataFormatHashColumns.ix(i)));
                                if(tmpParamStore.ix(i) > 0) 
                                    found = false;
                            }
                        
                            if(found == true)
                            {
                                queryResultSet.@is("Id", "1" + "|" + queryResultSet.kH("DN"));
                                lA.xs(queryResultSet, CommandDescriptor.YE(), false);           
                                CommandDescriptor.Yi();
                            }
                            else
                            {
                                // stack holds one index per hash column and starts at zeros. Each
                                // recursion level advances its own slot.
                                gYD<int> stack = new gYD<int>();
                                for (int i=0; i <  VirtualTableDataFormatHashColumns.AO() ; i++) 
                                    stack.Add(0);

                                Epu workCmdDesc = CommandDescriptor.YD();
                                
                                lA.xs(queryResultSet, workCmdDesc, false);
                                // internalCounter restarts at 0 for every entry, so the Id
                                // prefixes of one entry's rows run 1, 2, 3 and so on.
                                this.internalCounter = 0;
                                recurseAndFetchParamsFromQueryResultSet(workCmdDesc, VirtualTableDataFormatHashColumns, stack, tmpParamStore, 0);
                            }
                        }
                        else 
                        {
                            // Without hash columns, each entry yields exactly one row, with Id
                            // 1|DN.
                            queryResultSet.@is("Id", "1" + "|" + queryResultSet.kH("DN"));
                            lA.xs(queryResultSet, CommandDescriptor.YE(), false);
                            CommandDescriptor.Yi();
                        }
                    }
                }
			}
		}

        /// <summary>
        /// Depth-first walk over every combination of value indices, one hash column per level.
        /// With counts 2 and 3, stack visits (0,0), (0,1), (0,2), (1,0), (1,1), (1,2). That
        /// produces six rows with Ids 1|dn to 6|dn.
        /// </summary>
        private void recurseAndFetchParamsFromQueryResultSet(Epu cloneResultSetDescriptor, gYD<String> parameterSymbols, gYD<int> stack, gYD<int> paramCounts, int pos)
        {
            if (pos >= stack.AO())
                return;
            else
            {
                int iMyDepth = pos;
                pos = pos + 1;
                // The index == 0 clause lets a column with zero values still take one pass at
                // index 0, so the other columns are still expanded.
                for (int index = 0; (index < paramCounts.ix(iMyDepth)) || index == 0; index++)
                {
                    stack.p(iMyDepth, index);
                    if (pos == stack.AO())
                    {
                        // At the deepest level, a new descriptor gets a copy of the cloned row.
                        // Each hash column is then overwritten with its single value at the index
                        // held in stack.
                        Epu cmDesc = CommandDescriptor.YE();
                        lA.xs(cloneResultSetDescriptor, cmDesc, false);
                        for (int i = 0; i < stack.AO(); i++)
                        {
                            cmDesc.@is(parameterSymbols.ix(i), cloneResultSetDescriptor.iE(parameterSymbols.ix(i), stack.ix(i)));
                        }
                        internalCounter++;
                        cmDesc.@is("Id",
                            internalCounter
                            + "|"
                            + cloneResultSetDescriptor.kH("dn"));

                        CommandDescriptor.Yi();
                    }
                    else
                    {
                        recurseAndFetchParamsFromQueryResultSet(cloneResultSetDescriptor, parameterSymbols, stack, paramCounts, pos);
                    }
                }
            }
        }

		/**
		 * Determine if all URLs from referrals have been fetched.
		 * 
		 * @return index of the first referral URL that has not been fetched.
		 *         If all of them have been fetched, this method returns -1.
		 */

		private int allLDAPURLsFetched()
		{
			// Returns the index of the first unflagged referral, or -1 when every entry is flagged
			// or the list is empty.
			for (int i = 0; i < ReferralURLs.AO(); i++) 
			{
				Referral currObj =  ReferralURLs.ix(i);
				if ( ! currObj.g() )
				{
					return i;
				}	
			}
			return -1; //no more URIs available for chasing
		}

		/**
		 * Record the referral URLs returned with a result and select the
		 * first one that has not been fetched yet.
		 */
		private void SetNextReferralURLData(Epu queryResultSet)
		{
			int urlCount = queryResultSet.km("referral:urls");
			if (urlCount == 0)
			{
				string[] lines = lA.YV(queryResultSet.kH("referral:exception"), true, "\n");
				foreach (string line in lines)
				{
					if (line.IndexOf("ldap://") > -1 || line.IndexOf("ldaps://") > -1)
					{
						AddReferralURL(line);
					}
				}
			}
			else
			{
				for (int i = 0; i < urlCount; i++)
				{
					AddReferralURL(queryResultSet.iE("referral:urls", i));
				}
			}
			// current_url becomes the first unflagged URL, or empty if all are flagged. With an
			// empty list the loop body never runs and current_url keeps its previous value.
			for (int i = 0; i < ReferralURLs.AO(); i++)
			{
				if (!ReferralURLs.ix(i).g())
				{
					this.current_url = ReferralURLs.ix(i).w();
					break;
				}
				this.current_url = "";
			}
		}

		private void AddReferralURL(string url)
		{
			Referral referral = new Referral(url);
			// A URL already in the list is not added again, so repeated referrals do not grow the
			// list.
			if (!ReferralURLs.Contains(referral))
			{
				ReferralURLs.Add(referral);
			}
		}

		/**
		 * Write the attribute modifications of an add or replace request into
		 * the command template.
		 */
		private void setPropertyValues(Epu commandTemplate, string modOp, gYD<EYb.Bp> props)
		{
			// Values for BYCOLUMN base columns are gathered here by slot and written after the
			// main loop, one group per base column.
			Epu virtColumnValues = CommandDescriptor.YD();
			Epu currentEntry = null;
			for (int propIndex = 0; propIndex < props.AO(); propIndex++)
			{
				string attrName = props.ix(propIndex).c.w();
				string attrValue = props.ix(propIndex).v;
				string baseName = EYY.g(attrName);
				string lookupName = attrName;
				// For the two group-membership operations, the attribute name is checked on the
				// current entry with a # suffix.
				if (lA.SA(nativeConn.B("opName"), "RemoveMembersFromGroup") || lA.SA(nativeConn.B("opName"), "AddMembersFromGroup"))
				{
					lookupName += "#";
				}
				// An empty value is skipped for ADD. For REPLACE it becomes an empty string, and
				// the current entry is fetched once and cached in currentEntry for later
				// properties.
				if (lA.jw(attrValue))
				{
					if (modOp.Equals("ADD"))
					{
						continue;
					}
					attrValue = "";
					if (currentEntry == null)
					{
						currentEntry = FetchEntry(Oq.j(CommandTree.e().Ab(), "ID"));
					}
				}
				// ID, RDN and BaseDN are never written as attribute modifications.
				if (!EEX.e(baseName, "ID") && !EEX.e(baseName, "RDN") && !EEX.e(baseName, "BaseDN"))
				{
					if (ContainsColumn(VirtualTableDataFormatByVirtColumns, baseName))
					{
						// On the first REPLACE touch of a base column, the entry's existing values
						// are copied in, so slots not named in the update keep their values. The
						// new value then goes to the slot computed from EYY.p(attrName) minus one.
						if (virtColumnValues.km(baseName) <= 0 && EEX.e(modOp, "REPLACE"))
						{
							if (currentEntry == null)
							{
								currentEntry = FetchEntry(Oq.j(CommandTree.e().Ab(), "ID"));
							}
							for (int idx = 0; idx < currentEntry.km(baseName); idx++)
							{
								virtColumnValues.PG(baseName, currentEntry.iE(baseName, idx), idx);
							}
						}
						virtColumnValues.PG(baseName, attrValue, EYY.p(attrName) - 1);
					}
					else
					{
						// Each piece split by Delimiter yields one group of attrModOp#, attrType#,
						// attrEncoding#, attrValue# and pushDataFormat# entries. Only the first
						// piece carries the attribute name, and later pieces get an empty
						// attrType#.
						string[] values = lA.vL(attrValue, Delimiter);
						bool first = true;
						foreach (string value in values)
						{
							if (EEX.e(modOp, "REPLACE"))
							{
								// A REPLACE with an empty value becomes DELETE only when the
								// current entry has the attribute. Otherwise no modification is
								// written for it.
								if (lA.jw(attrValue))
								{
									if (currentEntry != null && !lA.jw(currentEntry.kH(lookupName)))
									{
										commandTemplate.@is("attrModOp#", "DELETE");
									}
									else
									{
										continue;
									}
								}
								else
								{
									commandTemplate.@is("attrModOp#", "REPLACE");
								}
							}
							else
							{
								commandTemplate.@is("attrModOp#", modOp);
							}
							if (first)
							{
								commandTemplate.@is("attrType#", attrName);
								first = false;
							}
							else
							{
								commandTemplate.@is("attrType#", "");
							}
							// Encoding is looked up by lower-cased name, matching how
							// SetColumnEncoding stores it.
							commandTemplate.@is("attrEncoding#", (string)VirtualTableFormatColumnEncoding.a(attrName.ToLower()));
							commandTemplate.@is("attrValue#", value);
							if (ContainsColumn(VirtualTableDataFormatHashColumns, attrName))
							{
								commandTemplate.@is("pushDataFormat#", "HASH");
							}
							else if (ContainsColumn(VirtualTableDataFormatByVirtColumns, attrName))
							{
								commandTemplate.@is("pushDataFormat#", "BYCOLUMN");
							}
							else
							{
								commandTemplate.@is("pushDataFormat#", "DELIMITED");
							}
						}
					}
				}
			}
			// Each base column's slots are written in order with the caller's modOp. Only the
			// first slot carries the column name.
			foreach (string virtColumn in virtColumnValues.YR())
			{
				for (int idx = 0; idx < virtColumnValues.km(virtColumn); idx++)
				{
					if (idx == 0)
					{
						commandTemplate.@is("attrType#", virtColumn);
					}
					else
					{
						commandTemplate.@is("attrType#", "");
					}
					commandTemplate.@is("attrEncoding#", (string)VirtualTableFormatColumnEncoding.a(virtColumn.ToLower()));
					commandTemplate.@is("attrValue#", virtColumnValues.iE(virtColumn, idx));
					commandTemplate.@is("attrModOp#", modOp);
					if (ContainsColumn(VirtualTableDataFormatHashColumns, virtColumn))
					{
						commandTemplate.@is("pushDataFormat#", "HASH");
					}
					else if (ContainsColumn(VirtualTableDataFormatByVirtColumns, virtColumn))
					{
						commandTemplate.@is("pushDataFormat#", "BYCOLUMN");
					}
					else
					{
						commandTemplate.@is("pushDataFormat#", "DELIMITED");
					}
				}
			}
			// When no attrType entries were written, EmptyUpdateBehavior is set to ONEROWSAFFECTED
			// if the current entry exists and has a dn. Otherwise it is NOROWSAFFECTED, which is
			// the case for an ADD that never fetched an entry.
			if (commandTemplate.km("attrType") == 0)
			{
				if (currentEntry == null && EEX.e(modOp, "REPLACE"))
				{
					currentEntry = FetchEntry(Oq.j(CommandTree.e().Ab(), "ID"));
				}
				if (currentEntry == null || lA.jw(currentEntry.kH("dn")))
				{
					commandTemplate.@is("EmptyUpdateBehavior", "NOROWSAFFECTED");
				}
				else
				{
					commandTemplate.@is("EmptyUpdateBehavior", "ONEROWSAFFECTED");
				}
			}
		}

		/**
		 * Read the entry with the given Id from the LDAP server.
		 */
		private Epu FetchEntry(string id)
		{
			// Ids of the form counter|dn have the counter part before the first bar dropped, as in
			// SetCommandDescriptor.
			if (id != null && id.IndexOf("|") != -1)
			{
				id = EEX.Q(id, id.IndexOf("|") + 1);
			}
			Epu searchTemplate = CommandDescriptor.YD();
			EYk.L(CommandDescriptor, searchTemplate);
			searchTemplate.@is("dn", id);
			// A base-object search run with EYi on a fresh template. It throws when no entry is
			// returned and otherwise uses the first one.
			searchTemplate.@is("scope", "BASEOBJECT");
			Epu[] entries = CommandDescriptor.DR(new EYi(), searchTemplate);
			if (entries.Length <= 0)
			{
				throw EYg.L("LDAP ADO Exception", "The distinguished name {0} does not exist on the LDAP server.", searchTemplate.kH("dn"));
			}
			return entries[0];
		}

		/**
		 * Prepare the push down data formats and the limited attributes for
		 * a 'select *' query.
		 */
		private void PrepareVTTableFormat(Epu commandTemplate)
		{
			Epu tableInfo = CommandDescriptor.YD();
			tableInfo.@is("query:table", CommandTree.e().U());
			tableInfo.@is("connectionobject", commandTemplate.kH("connectionobject"));
			// Every column of the table that is not a pseudo column is requested when * is
			// selected; otherwise only the named columns are requested.
			gzq[] columns = GetTableColumns();
			gXD<gXi> selectedColumns = CommandTree.e().AY();
			gYD<string> requestedAttrs = new gYD<string>();
			using (gXn<gXi> selectedEnum = selectedColumns.B())
			{
				while (selectedEnum.MoveNext())
				{
					string selectedName = selectedEnum.Current.f().Trim();
					foreach (gzq column in columns)
					{
						string columnName = column.w();
						if (!lA.SP(column.xC("IsPseudoColumn"), false))
						{
							if (EEX.e(selectedName, "*") || EEX.e(selectedName, columnName))
							{
								requestedAttrs.Add(columnName);
							}
						}
					}
				}
			}
			DCz<string, string> limitAttributes = new DCz<string, string>();
			using (EEm<string> requestedEnum = requestedAttrs.o())
			{
				while (requestedEnum.MoveNext())
				{
					string requestedAttr = requestedEnum.Current;
					bool isVirtColumn = false;
					using (EEm<string> virtEnum = VirtualTableDataFormatByVirtColumns.o())
					{
						while (virtEnum.MoveNext())
						{
							string virtColumn = virtEnum.Current;
							// A column whose name starts with a BYCOLUMN base name plus an
							// underscore pushes BYCOLUMN for the base. For example, addr_city and
							// addr_zip both add addr. Because limitAttributes is filled through p
							// with the base as its key, addr is listed once.
							if (requestedAttr.ToLower().StartsWith(virtColumn.ToLower() + "_"))
							{
								limitAttributes.p(virtColumn, virtColumn);
								commandTemplate.@is("pushDataFormat#", "BYCOLUMN");
								commandTemplate.@is("pushDataFormatCol#", virtColumn);
								isVirtColumn = true;
								break;
							}
						}
					}
					if (!isVirtColumn)
					{
						limitAttributes.p(requestedAttr, requestedAttr);
					}
					// Every requested column also gets a HASH or DELIMITED pair under its full
					// name, after any BYCOLUMN pair written above.
					if (ContainsColumn(VirtualTableDataFormatHashColumns, requestedAttr))
					{
						commandTemplate.@is("pushDataFormat#", "HASH");
						commandTemplate.@is("pushDataFormatCol#", requestedAttr);
					}
					else
					{
						commandTemplate.@is("pushDataFormat#", "DELIMITED");
						commandTemplate.@is("pushDataFormatCol#", requestedAttr);
					}
				}
			}
			// Each entry in limitAttributes ends up as one limitAttributes# value.
			EEn keys = limitAttributes.B();
			while (keys.bq())
			{
				commandTemplate.@is("limitAttributes#", limitAttributes.L((string)keys.bN()));
			}
		}

		protected internal gzq[] GetTableColumns()
		{
			gSj table = CommandTree.e().AJ();
			// The column descriptors for the query's table are fetched from the connection using
			// the table's three name parts.
			return Oq.f(nativeConn, table.X(), table.w(), table.S());
		}

		/**
		 * Read the data format and encoding of each column of the table.
		 */
		private void LoadColumnFormats(Epu commandTemplate)
		{
			Epu tableInfo = CommandDescriptor.YD();
			tableInfo.@is("query:table", CommandTree.e().U());
            tableInfo.@is("connectionobject", lA.Sh(commandTemplate.kH("connectionobject"), ""));

			gzq[] matIDs = GetTableColumns();

			for (int i = 0; i < matIDs.Length; i++) 
			{
				gzq attrDescriptor = matIDs[i];
				String dataFormat = lA.Sh(attrDescriptor.xC("other:dataFormat"), "delimitedData");
                String columnName = attrDescriptor.w();
                String columnEncoding = lA.Sh(attrDescriptor.xC("other:encoding"), "UTF8");
				// splitDataByRow columns go to the hash list and splitDataByCol columns to the
				// BYCOLUMN list. The BYCOLUMN list stores the name up to the last underscore, so
				// addr_city becomes addr. All other formats go to the delimited list.
				if (EEX.e(dataFormat, "splitDataByRow"))
				{
					if (!ContainsColumn(VirtualTableDataFormatHashColumns, columnName))
						VirtualTableDataFormatHashColumns.Add(columnName);
					// Each column's encoding is validated here, so one column with a bad encoding
					// makes the whole command fail.
					SetColumnEncoding(columnEncoding, columnName);
				}
				else if (EEX.e(dataFormat, "splitDataByCol")) 
				{
					if (!ContainsColumn(VirtualTableDataFormatByVirtColumns, EEX.c(columnName, 0, columnName.LastIndexOf("_"))))
						VirtualTableDataFormatByVirtColumns.Add(EEX.c(columnName, 0, columnName.LastIndexOf("_")));

					SetColumnEncoding(columnEncoding, EEX.c(columnName, 0, columnName.LastIndexOf("_")));
				}
				else
				{
					if (!ContainsColumn(VirtualTableDataFormatDelimitedColumns, columnName))
						VirtualTableDataFormatDelimitedColumns.Add(columnName);
                    SetColumnEncoding(columnEncoding, columnName);
				}
			}
		}

		/**
		 * Validate and set the Base64 encoding status for the requested column
		 * 
		 * @param type
		 *            Base64 or UTF8
		 * @param columnName
		 *            Column with encodingType is checked and set
		 * @throws EYg
		 */
		private void SetColumnEncoding(String type, String columnName)
		{
            // Only utf8 and base64, as matched by EEX.e, are accepted. Anything else throws with
            // the type and column named, and the stored key is the lower-cased column name.
            if (EEX.e(type, "utf8"))
            { VirtualTableFormatColumnEncoding.a(columnName.ToLower(), "UTF8"); }
            else if (EEX.e(type, "base64"))
            { VirtualTableFormatColumnEncoding.a(columnName.ToLower(), "BASE64"); }
			else
			throw  EYg.L("Invalid Encoding", "Invalid encoding ' {0} ' specified for column ' {1} '.", type, columnName);
		}

		private bool ContainsColumn(gYD<string> columns, string columnName)
		{
			// Linear scan comparing each entry with EEX.e, stopping at the first match.
			for (int i = 0; i < columns.AO(); i++)
			{
				if (EEX.e(columns.ix(i), columnName))
				{
					return true;
				}
			}
			return false;
		}

		/**
		 * Split a dn into its rdn and its base dn.
		 */
		private string[] SelectDNColumn(string dn)
		{
			char[] chars = dn.ToCharArray();
			EEH rdn = new EEH();
			int i = 0;
			for (; i < chars.Length; i++)
			{
				char currChar = chars[i];
				if (currChar == ',')
				{
					break;
				}
				// A backslash and the character after it are copied together, so an escaped comma
				// stays inside the rdn. A trailing backslash is copied on its own.
				if (currChar == '\\')
				{
					rdn.JR(currChar);
					i++;
					if (i < chars.Length)
					{
						rdn.JR(chars[i]);
					}
				}
				else
				{
					rdn.JR(currChar);
				}
			}
			// When no comma is found, i equals the length and Math.Min keeps the start index at
			// the length, so the base DN is taken from the end of the dn.
			return new string[] { rdn.ToString(), EEX.Q(dn, Math.Min(i + 1, chars.Length)) };
		}
    }
}
