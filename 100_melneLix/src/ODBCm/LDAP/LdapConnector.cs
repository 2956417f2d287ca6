/*
 * Base for every LDAP operation: it holds the LdapClient, the settings applied to it, and the
 * state its event callbacks write. An operation sets What, calls initialize, then ldapBind, its
 * client call and throwLdapException, and finally ldapUnbind. The callbacks run inside those
 * client calls: Parseresults sets success and records errors in exception instead of throwing, and
 * throwLdapException raises them afterward. Search results are gathered per entry in data_output
 * and written to the request item by pushData, using the layout named in connectorItems.
 */
using System;
using System.Text;

namespace ODBCm.LDAP
{
	internal class LdapConnector : General, ILdapEvents
	{
		/// <summary>
		/// Values handed to put_SSLStartMode by chkssl.
		/// </summary>
		private const int SSL_IMPLICIT = 1;
		private const int SSL_EXPLICIT = 2;
		private const int SSL_NONE = 3;

		/// <summary>native LDAP control</summary>
		public LdapClient ldapObject = null;

		/// <summary>last exception raised by the connector or its handlers</summary>
		internal CoreException exception;

		/// <summary>whether the last operation succeeded</summary>
		internal bool success = false;

		/// <summary>whether the next search result is the first one of a page</summary>
		internal bool sawFirstSearchResults = true;

		/// <summary>the operation being performed</summary>
		internal String What = null;
		/// <summary>
		/// Bind DN found by the uid lookup in LdapAuthenticate; when non-empty, initialize binds
		/// with it instead of authdn.
		/// </summary>
		internal String UserDN = null;

		/// <summary>referral information returned by the server</summary>
		internal String newReferral = null;

		/// <summary>DNs returned while authorizing</summary>
		internal ObjectList results = new ObjectList();
		
		/// <summary>used to define a reasonable limit to the search</summary>
		internal int pagesize = 0;
		
		/// <summary>used to keep track of paging in the results</summary>
		internal int pageRead = 0;
		
		/// <summary>
		/// Path of the log; while it is empty, write discards everything.
		/// </summary>
		internal String LogFile = null;
		
		/// <summary>
		/// Highest message level that write records; taken from the verbosity parameter, default 0.
		/// </summary>
		internal int verbosity = 0;
		
		/// <summary>SUPPORTED AUTHENTICATION MECHANISMS</summary>
		internal int SIMPLE = 0;
		/// <summary>
		/// Values passed to put_AuthMechanism for the matching authmechanism text.
		/// </summary>
		internal int NEGOTIATE = 2;
		internal int DIGESTMD5 = 1;

		/// <summary>search results waiting to be pushed</summary>
		internal ValueMap<string, ValueList<string>> data_output = null;
		
		/// <summary>
		/// connectorItems maps a lowercased attribute name to its output layout for pushData.
		/// attrSyntaxOut maps a lowercased name to "BASE64" when that attribute's values should be
		/// returned base64-encoded.
		/// </summary>
		internal ItemMap connectorItems = null;
		internal ItemMap typesOut = null;
		internal ItemMap attrSyntaxOut = null;
		
		/// <summary>buffer for the log output</summary>
		internal TextBuffer sb = new TextBuffer();

		/// <summary>
		/// Inputs shared by every operation; each GetOperationInput inserts this right after its
		/// own rsb:info opening tag.
		/// </summary>
		protected internal String input = "<ns prefix=ldap name=http://schemas.example/ns?LdapOps/v1/>" + "<input name=server                desc='The name or address of the LDAP server.' source=ldap_server required=true/>" + "<input name=port                  desc='The LDAP server port.  Try 636 if sslmode is IMPLICIT.' default='389'/>" + "<input name=version               desc='The version of LDAP used to connect to and communicate with the server.' values='2,3' default='2' />" + "<input name=timeout               desc='Timeout, in seconds, for the operation to complete.' default='60' />" + "<input name=sslmode               desc='Whether or not to use SSL to secure the connection.  Possible values are NONE, IMPLICIT, and EXPLICIT.' default='NONE' values='NONE,IMPLICIT,EXPLICIT'  />" + "<input name=authmechanism         desc='The authentication mechanism to be used when connecting to the LDAP server.' values='SIMPLE, DIGESTMD5, NEGOTIATE' default='SIMPLE' />" + "<input name=usemanagedsecurityapi desc='Whether or not to use the managed or unmanaged security API' default='FALSE' />"+ "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" + "<input name='verbosity'         desc='The detail level that the connector will use when logging the exchange/transferred data to the LogFile.'/>";

		public LdapConnector()
		{
		}

		/// <summary>Initialize the connector settings on the ldapObject.</summary>
		protected internal void  initialize(String action)
		{
            // Clears any error left by an earlier call, so handler errors from a previous run are
            // not rethrown.
            exception = null;

			//initialize logging.
			bool skip = Util.isEmpty(connectorValues.param("logfile"));
		    if (!skip)
			{
			    // LogFile is only ever set, never cleared, so a value from an earlier call stays
			    // in effect when this call gives none.
			    LogFile = connectorValues.param("logfile");
			}
			verbosity = Util.toInt(connectorValues.param("verbosity"), 0);
            ldapObject.put_SSLStartMode(chkssl()); //setup SSL
			
			/*Set the authentication mechanism */
			String authmechanism = connectorValues.param("authmechanism");
			// Text that matches none of the three names makes no put_AuthMechanism call, leaving
			// the client's current mechanism.
			if (StringUtil.areEqual(authmechanism, "SIMPLE"))
			{
				ldapObject.put_AuthMechanism(SIMPLE);
			}
			else if (StringUtil.areEqual(authmechanism, "DIGESTMD5"))
			{
				ldapObject.put_AuthMechanism(DIGESTMD5);
			}
			else if (StringUtil.areEqual(authmechanism, "NEGOTIATE"))
			{
				ldapObject.put_AuthMechanism(NEGOTIATE);
			}
			ldapObject.put_LdapHost(connectorValues.param("server"));
            ldapObject.put_LdapPort(Util.intParam(connectorValues, "port", "ldap:" + action));
			ldapObject.put_Timeout(Util.intParam(connectorValues, "timeout", "ldap:" + action));
			ldapObject.Config("UseManagedSecurityAPI=" + connectorValues.param("UseManagedSecurityAPI"));
            ldapObject.Config("SynchronizeEvents=false");

            // Only the "setpassword" action binds with admindn/adminpassword. Every other action
            // binds as UserDN if a lookup found one, else as authdn, and both cases use the
            // password parameter.
            if (action.Equals("setpassword"))
            {
                //set the bind dn and password
                ldapObject.put_DN(connectorValues.param("admindn"));
                ldapObject.put_Password(connectorValues.param("adminpassword"));
            }
            else
            {
                //set the bind dn and password
                if (!Util.isEmpty(UserDN))
                {
                    ldapObject.put_DN(UserDN);
                    ldapObject.put_Password(connectorValues.param("password"));
                }
                else
                {
                    ldapObject.put_DN(connectorValues.param("authdn"));
                    ldapObject.put_Password(connectorValues.param("password"));
                }
            }
			// Protocol version defaults to 2 when the parameter is missing or not a number.
			ldapObject.put_LdapVersion(Util.toInt(connectorValues.param("version"), 2));
		}
		
		/// <summary>bind to the ldap server.</summary>
		protected internal void  ldapBind()
		{
			// Logged at level 3 and flushed, so it appears when verbosity is 3 or more.
			write("LDAP Bind Attempt: Host='" + ldapObject.get_LdapHost() + "' Port='" + ldapObject.get_LdapPort() + "' ", 3, true, false, true);
            ldapObject.Bind();
			// Surfaces errors from handlers that ran during Bind and from the bind result itself.
			throwLdapException();
		}
		
		/// <summary>unbind from the ldap server.</summary>
		protected internal void  ldapUnbind()
		{
			write("LDAP Unbind Attempt: Host='" + ldapObject.get_LdapHost() + "' Port='" + ldapObject.get_LdapPort() + "' ", 3, true, false, true);
			ldapObject.Unbind();
			throwLdapException();
		}
		
		/// <summary>Determine which SSL mode to use to connect to the LDAP Server</summary>
		protected internal int chkssl()
		{
			String sslmode = connectorValues.param("sslmode");
			String port = connectorValues.param("port");
            
			// Port 636 forces implicit SSL whatever sslmode says. Otherwise sslmode is compared
			// case-insensitively and must be present, since ToLower is called on it. Example: port
			// 389 with 'Explicit' gives SSL_EXPLICIT; port 636 with 'NONE' gives SSL_IMPLICIT.
			if (port != null && port.Equals("") == false && port.Equals("636") == true)
			{
				return SSL_IMPLICIT;
			}
			else if (sslmode.ToLower().Equals("explicit"))
			{
				return SSL_EXPLICIT;
			}
			else if (sslmode.ToLower().Equals("implicit"))
			{
				return SSL_IMPLICIT;
			}
			return SSL_NONE;
		}
		
		/// <summary>Throws a CoreException if a handler failed or ldapObject.get_LdapResultCode() != 0</summary>
		protected internal void  throwLdapException()
		{
			//check for connector exception in LDAPConnector handlers and throw if there is one
			if (exception != null)
			{
				// A handler error takes precedence over the result code. The connection is closed
				// before throwing, so callers never reach their own ldapUnbind on this path.
				if (ldapObject.get_Connected())
				{
                    ldapObject.Unbind();
				}
				throw exception;
			}

		    if (ldapObject.get_LdapResultCode() == 0)
		    {
		        return;
		    }
		    // Code 9 is treated as a referral rather than a failure. The error text and every
		    // referral URL are added to the request item only the first time, while newReferral is
		    // still empty, and then the method returns without throwing.
		    if (ldapObject.get_LdapResultCode() == 9)
		    {
		        //process referrals if there are any
		        if (Util.isEmpty(newReferral))
		        {
		            newReferral = Util.toGlobalErrorText(ldapObject.get_LdapResultCode()) + ":" + ldapObject.get_LdapErrorString();
		            connectorValues.put("referral:Exception", newReferral);
		            for (int i = 0; i < ldapObject.get_ReferralCount(); i++)
		                connectorValues.put("referral:URLs#", ldapObject.get_ReferralURL(i));
		            connectorValues.resetIterator();
		        }
		        return;
		    }
		    // Any other nonzero code becomes an exception carrying the code and server text. It is
		    // stored in the field before being thrown.
		    exception = CoreExceptions.create("LDAP Core Exception", "Status of last server result: {0}. Last result description: {1}", new object[] { ldapObject.get_LdapResultCode(), ldapObject.get_LdapErrorString() });
		    if (ldapObject.get_Connected())
		    {
		        ldapObject.Unbind();
		    }
		    throw exception;
		}
		
		/// <summary>writes data to the log file (param 'LogFile')</summary>
		/// <param name="str">what to print.</param>
		/// <param name="verbosity">amount of data to print to the log.</param>
		/// <param name="flush">whether to write the buffered output to the log now.</param>
		/// <param name="newline">whether to start the output on a new line.</param>
		/// <param name="session">whether to show the connection status info or not</param>
		protected internal void write(String str, int verbosity, bool flush, bool newline, bool session)
		{
		    bool skip = Util.isEmpty(LogFile);
		    if (!skip)
		    {
		        // The verbosity parameter shadows the field. A message is kept only if its level
		        // is at or below the configured one. Example: with verbosity 3, bind messages at
		        // level 3 are written but per-attribute lines at level 4 are dropped.
		        if (verbosity <= this.verbosity)
		        {
		            if (newline)
		                sb.append("\r\n");
		            sb.append(str);
		            // Without flush, text stays in sb and goes out with the next flushed message
		            // at an accepted level; the buffer is emptied after each flush.
		            if (flush)
		            {
		                LogWriter logger = LogWriter.getInstanceForPath(LogFile);
		                logger.write(verbosity, sb.ToString(), null, session);
		                sb.setLength(0);
		            }
		        }
		    }
		}

		/// <summary>Escapes a value for use in an LDAP search filter.</summary>
		protected internal static String escapeFilterValue(String value)
		{
			// Null passes through unchanged.
			if (value == null)
			{
				return value;
			}
			StringBuilder escaped = new StringBuilder();
			foreach (char ch in value)
			{
				switch (ch)
				{
					// Backslash, '*', '(', ')' and NUL become a backslash and two hex digits, and
					// every other character is copied unchanged. Example: a*(b) becomes
					// a\2a\28b\29.
					case '\\': escaped.Append("\\5c"); break;
					case '*': escaped.Append("\\2a"); break;
					case '(': escaped.Append("\\28"); break;
					case ')': escaped.Append("\\29"); break;
					case '\0': escaped.Append("\\00"); break;
					default: escaped.Append(ch); break;
				}
			}
			return escaped.ToString();
		}
		
		/// <summary>Processes all of the search results and pushes them to the connectorValues.</summary>
		protected internal void  pushData()
		{
			try
			{
				if (data_output != null)
				{
					// Writes one search entry, held in data_output, to the request item.
					// LDOnSearchResults calls this before starting each new entry, so the last
					// entry of a search stays in data_output until pushData runs again.
					KeyIterator it = data_output.keyIterator();
					while (it.hasNext())
					{
						String k = (String) it.next();
						ValueList<string> v = data_output.get(k);
						
						String type = "HASH";
						// connectorItems is looked up by the lowercased attribute name; a name
						// with no entry uses the repeated-value layout.
						if (connectorItems != null && connectorItems.get(k.ToLower()) != null)
							type = (String) connectorItems.get(k.ToLower());
						// Example for cn=[John,Dave,Sam] with Delimiter ';': 'delimited' gives
						// cn=John;Dave;Sam, BYCOLUMN gives cn_1, cn_2 and cn_3, and any other
						// layout gives three repeated cn# values.
						if (StringUtil.areEqual(type, "delimited"))
						{
							//cn = John,Dave,Sam
							String str = "";
							for (int i = 0; i < v.size(); i++)
							{
								if (str.Length > 0)
									str += connectorValues.param("Delimiter");
								
								str += v.get(i);
							}
							
							connectorValues.put(k, str);
						}
						else if (StringUtil.areEqual(type, "BYCOLUMN"))
						{
							//cn_1 = John, cn_2 = Dave, cn_3 = Sam
							for (int i = 0; i < v.size(); i++)
                            {
                                connectorValues.put(k + "_" + (i + 1), v.get(i));
                            }
						}
						else
						{
							//PROCESS AS HASH (cn# = John, cn# = Dave, cn# = sam)
							for (int i = 0; i < v.size(); i++)
                            {
                                connectorValues.put(k + "#", v.get(i));
                            }
						}
					}
				}
				
				// The referral text is written again with every entry while a referral has been
				// recorded.
				if (!Util.isEmpty(newReferral))
				{
					connectorValues.put("referral:Exception", newReferral);
				}
				connectorValues.resetIterator();
			}
			catch (System.Exception e)
			{
				// Errors are stored rather than thrown, because this runs inside an event handler;
				// throwLdapException raises them later.
				if (e is CoreException)
				{
					this.exception = (CoreException) e;
				}
				else
				{
					exception = CoreExceptions.create("LDAP Core Exception", "Error pushing LDAP search result: {0}", new object[] { Util.toMessage(exception) });
				}
			}
		}
		
		/// <summary>Handle any errors that occurred with the last ldap server result.  This method is intended to be called once for each LDO Handler, passing in the resultCode and errorString obtained from ldapObject.</summary>
		/// <param name="resultCode">The result code for a given ldap op</param>
		/// <param name="errorString">The description of the result</param>
		protected internal void Parseresults(int resultCode, String errorString)
		{
		    // Sets success and, for some failures, exception; it never throws, so the caller's
		    // next throwLdapException decides what happens. Code 9 counts as success and records
		    // the referral text.
		    if (resultCode == 0)
		    {
		        success = true;
		    }
		    else if (resultCode == 9)
		    {
		        success = true;
		        write("Attempting to follow referral: " + Util.toGlobalErrorText(resultCode) + ":" + errorString, 3, true, false, true);
		        newReferral = Util.toGlobalErrorText(resultCode) + ":" + errorString;
		    }
		    else
		    {
		        success = false;
		        // Ranges checked in order: 16–21, 34 or 36, 49, 48–50, 51–54, and 64–69 or 71.
		        // Code 49 is tested before 48–50, so it gets the authentication message. Any other
		        // failure, such as 32 or 80, sets success to false but creates no exception.
		        if (resultCode > 15 && resultCode < 22)
		        {
		            exception = CoreExceptions.create("LDAP Core Exception", "LDAP Code: {0}. Error due to an attribute problem: {1}", new object[] { resultCode, errorString });
		        }
		        else if ((resultCode > 33 && resultCode < 35) || resultCode == 36)
		        {
		            exception = CoreExceptions.create("LDAP Core Exception", "LDAP Code: {0}. Error due to a naming problem with the DN: {1}", new object[] { resultCode, errorString });
		        }
		        else if (resultCode == 49)
		        {
		            exception = CoreExceptions.create("LDAP Core Exception", "LDAP Code: {0}. Error authenticating user {1}", new object[] { resultCode, errorString });
		        }
		        else if (resultCode > 47 && resultCode < 51)
		        {
		            exception = CoreExceptions.create("LDAP Core Exception", "LDAP Code: {0}. Error due to a security problem: {1}", new object[] { resultCode, errorString });
		        }
		        else if (resultCode > 50 && resultCode < 55)
		        {
		            exception = CoreExceptions.create("LDAP Core Exception", "LDAP Code: {0}. Error due to a service problem: {1}", new object[] { resultCode, errorString });
		        }
		        else if ((resultCode > 63 && resultCode < 70) || resultCode == 71)
		        {
		            exception = CoreExceptions.create("LDAP Core Exception", "LDAP Code: {0}. Error due to an update problem: {1}.", new object[] { resultCode, errorString });
		        }
		    }
		}
		/*
		
		IMPLEMENT THE CALLBACK METHODS INHERITED FROM ILdapEvents: IMPLEMENT PRIMARILY FOR INFO/EXCEPTION HANDLING
		
		*/
        /// <summary>handler for connection events</summary>
        public void LDOnConnected(int status, String description)
        {
            write("LDAP Connected: Status='" + Util.toGlobalErrorText(status) + "' Description='" + description + "'", 3, true, false, true);
            //If the connection attempt is unsuccessful, the int passed to the function indicates the
            //status of the connection as well as why it was refused.
            if (status != 0)
            {
                // Recorded for throwLdapException; a nonzero status means the connection attempt
                // failed.
                exception = CoreExceptions.create("LDAP Core Exception", "LDAP Code: {0}. Connection error: {1}. ", new object[] { status, description });
            }
        }

        public void LDOnConnectionEvent(int messageId, String DN)
        {
        }

        public void LDOnConnectionEventStatus(string status, int eventid, string description)
        {
            if (eventid != 0)
            {
                // In the message, {0} is status, {1} the event id and {2} the description.
                exception = CoreExceptions.create("LDAP Core Exception", "LDAP Code: {0}. Connection status error: {2}. Connection event: {1}", new object[] { status, eventid, description });
            }
        }

        public void LDOnDisconnected(int status, String description)
        {
            write("LDAP Disconnected: Status='" + Util.toGlobalErrorText(status) + "' Description='" + description + "'", 3, true, false, true);
            if (status != 0)
            {
                exception = CoreExceptions.create("LDAP Core Exception", "LDAP Code: {0}. Disconnection error: {1}", new object[] { status, description });
            }
        }

        /// <summary>handler for LDO Result (ADD, DELETE, MODIFY))</summary>
        public void LDOnResult(int messageId, String DN, int resultCode, String description)
        {
            // Sends the result of Add, Delete, Modify or Bind, whichever the client reports here,
            // through Parseresults.
            write("LDAP Fire Result: messageId='" + Util.toGlobalErrorText(messageId) + "' DN='" + DN + "' resultCode='" + Util.toGlobalErrorText(resultCode) + "' Description='" + description + "'", 3, true, false, true);
            Parseresults(resultCode, description);
        }
		
		/// <summary>handler for LDO Search Result</summary>
		public void  LDOnSearchResults(int messageId, String DN)
		{
            // The header is logged once per page; LDOnSearchPage sets the flag back so the next
            // page logs it again.
            if (sawFirstSearchResults == true)
            {
                write("LDAP Search Results: messageId='" + Util.toGlobalErrorText(messageId) + "'", 3, true, false, true);
                sawFirstSearchResults = false;
            }
            write("DN='" + DN + "'" + '\t', 3, false, false, false);

            // The first entry only creates the map. Each later entry first pushes the previous
            // entry's data, then starts a fresh map.
            if (data_output == null)
            {
                data_output = new ValueMap<string, ValueList<string>>();
            }
            else
            {
                pushData();
                data_output = new ValueMap<string, ValueList<string>>();
            }

            //store the DN of authenticate/authorize for possible use later
            if (StringUtil.areEqual(What, "authenticate"))
            {
                UserDN = DN;
            }
            else if (StringUtil.areEqual(What, "authorize"))
            {
                results.Add(DN);
            }
            else if (StringUtil.areEqual(What, "search"))
            {
                // With pagesize 0 every entry is recorded. Otherwise entries past pagesize are
                // skipped, leaving the freshly created empty map. Example: with pagesize 2, the
                // third entry returns here.
                if (!(pageRead < pagesize || pagesize == 0))
                {
                    return;
                }
                pageRead++;
                try
                {
                    ValueList<string> uniqueArray = new ValueList<string>();
                    uniqueArray.Add(DN);
                    data_output.put("dn", uniqueArray);

                    // GET THE ATTRIBUTES TO READ
                    String node = "";
                    ValueList<string> names = new ValueList<string>();
                    // Attribute values arrive as one flat list. A non-empty type starts a new
                    // attribute and flushes the values gathered so far; an empty type adds to the
                    // current one. Example: types [cn, '', sn] with values [A, B, C] give cn=[A,B]
                    // and sn=[C]. Values before any named type are stored under an empty key.
                    for (int v = 0; v < ldapObject.get_AttrCount(); v++)
                    {
                        if (!Util.isEmpty(ldapObject.get_AttrType(v)))
                        {
                            if (names.size() > 0)
                            {
                                data_output.put(node, names);
                                names = new ValueList<string>();

                            }
                            node = ldapObject.get_AttrType(v);
                        }

                        //optionally get a base64 encoded attribute value
                        if (attrSyntaxOut != null && attrSyntaxOut.get(node.ToLower()) != null && ((System.String) attrSyntaxOut.get(node.ToLower())).Equals("BASE64"))
                            names.Add(Util.toBase64(ldapObject.get_AttrValueB(v)));
                        else
                            names.Add(ldapObject.get_AttrValue(v));

                        if (!Util.isEmpty(node))
                        {
                            // The log line always shows the text value, even when the output is
                            // base64.
                            write(node + "='" + ldapObject.get_AttrValue(v) + "'" + '\t', 4, false, false, false);
                        }

                    } //end for loop 
                    write("", 4, true, false, false);

                    // Stores the last attribute, which no following type name flushed.
                    if (names.size() > 0)
                    {
                        data_output.put(node, names);
                    }
                }
                catch (System.Exception e)
                {
                    if (e is CoreException)
                    {
                        this.exception = (CoreException) e;
                    }
                    else
                    {
                        exception = CoreExceptions.create("LDAP Core Exception", "Error parsing LDAP search result: {0}", new object[] { Util.toMessage(e) });
                    }
                }
            }
        }
		
		/// <summary>handler for Paged LDO Search Result</summary>
		public void  LDOnSearchPage(int messageId, String DN, int resultCode, String description, System.Boolean[] searchAgain)
		{
            write("LDAP SearchPage: messageId='" + Util.toGlobalErrorText(messageId) + "' DN='" + DN + "' resultCode='" + Util.toGlobalErrorText(resultCode) + "' Description='" + description + "'", 3, true, true, true);
            Parseresults(resultCode, description);
            // searchAgain is set to true once pagesize entries have been recorded; with pagesize 0
            // it is never touched.
            if ((pageRead >= pagesize && pagesize != 0))
                searchAgain[0] = true;

            sawFirstSearchResults = true;
		}
		
		/// <summary>handler for LDAP Search Complete</summary>
		public void  LDOnSearchComplete(int messageId, String DN, int resultCode, String description)
		{			
			write("LDAP Search Complete: messageId='" + Util.toGlobalErrorText(messageId) + "' DN='" + DN + "' resultCode='" + Util.toGlobalErrorText(resultCode) + "' Description='" + description + "'", 3, true, true, true);
			// Only the final status reaches Parseresults; per-entry errors were stored earlier by
			// LDOnSearchResults.
			Parseresults(resultCode, description);
		}
		
		
		/// <summary>handler for LDAPExtendedResponse</summary>
        public void LDOnExtendedResponse(int messageId, String DN, int resultCode, String description, String oid, byte[] response)
		{
            write("LDAP Extended Response: messageId='" + Util.toGlobalErrorText(messageId) + "' DN='" + DN + "' resultCode='" + Util.toGlobalErrorText(resultCode) + "' Description='" + description + "'", 3, true, false, true);
		    Parseresults(resultCode, description);
		}

        public void LDAPConnectionEventHandler(int messageId, string DN)
        {
        }
        /** end event handler methods **/
	}
}
