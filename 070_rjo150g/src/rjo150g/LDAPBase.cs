/*
 * Shared base for the LDAP operations. It copies connection and credential inputs from appData
 * into the LDAP object. As that object's CLdapListener it receives connection, result and search
 * callbacks, which only record state: isBindSuccessful, LastException, referral text, appAuthDN,
 * followedReferrals and the current search entry. checkResult turns that state into a thrown
 * exception or a posted referral, so every LDP call is followed by it. Search entries are pushed
 * to appData one at a time, each when the next arrives.
 */
using System;
using System.Text;
using evdefen.util;
using evdefen.api;
using LdapTest;

namespace rjo150g
{
	class LDAPBase : CRData, CLdapListener
	{
		/// <summary>
		/// Created in each subclass's run with this object as listener.
		/// </summary>
		public LDAP LDP = null;
		/// <summary>
		/// Set by log from every result callback, not only from binds. Subclasses report it as the
		/// operation's success.
		/// </summary>
		internal bool isBindSuccessful = false;
		/// <summary>
		/// Makes searchResult log a header once per page; searchPage resets it.
		/// </summary>
		internal bool firstSearchResult = true;
		/// <summary>
		/// Holds the DN found by the authenticate lookup. When it is set, loadInputs binds with it
		/// instead of authdn.
		/// </summary>
		internal String appAuthDN = null;
		/// <summary>
		/// Chooses what searchResult does with each entry and, for setpassword, which credentials
		/// loadInputs uses.
		/// </summary>
		internal String IN_Method = null;
		/// <summary>
		/// Holds the referral text as 'code:description'. checkResult posts it only while it is
		/// still empty, so one referral is reported per run.
		/// </summary>
		internal String connectorCommand = null;
		internal NTList followedReferrals = new NTList();
		/// <summary>
		/// Maximum number of entries pushed per search; 0 means no limit, because both searchResult
		/// and searchPage test for it.
		/// </summary>
		internal int searchPageSize = 0;
		internal int numPushed = 0;
		internal String logFile = null;
		internal int logVerbosity = 0;
		internal int AUTH_SIMPLE    = 0;
		internal int AUTH_DIGESTMD5 = 1;
		internal int AUTH_NEGOTIATE = 2;
		internal HXLdapException LastException = null;
		/// <summary>
		/// Values of the search entry being built, keyed by attribute name plus 'dn'.
		/// </summary>
		internal CMap<String, CList<String>> NL_resultSet = null;
		/// <summary>
		/// These maps are read with lower-cased attribute names and give the output layout and
		/// encoding of each attribute.
		/// </summary>
		internal CStrMap SM_searchAttributeTypes = null;
		internal CStrMap SM_searchAttributeEncodingSpec = null;
		internal CStrMap SM_searchAttributeEncoding = null;
		/// <summary>
		/// Holds log fragments written with log=false until a later logData call with log=true
		/// flushes them.
		/// </summary>
		internal StringBuilder logBuffer = new StringBuilder();

		/// <summary>
		/// Connection inputs shared by every operation, placed into each subclass descriptor right
		/// after its opening rsb:info tag.
		/// </summary>
		protected internal string descRoot = "<ns prefix=ldap name=http://www.melmetro.com/ns?LdapOps/v1/>" +
							"<input name=server                desc='The name or address of the LDAP server.' source=ldap_server required=true/>" +
							"<input name=port                  desc='The LDAP server port.  Try 636 if sslmode is IMPLICIT.' default='389'/>" +
							"<input name=version               desc='The version of LDAP used to connect to and communicate with the server.' values='2,3' default='2' />" +
							"<input name=timeout               desc='Timeout, in seconds, for the operation to complete.' default='60' />" +
							"<input name=sslmode               desc='Whether or not to use SSL to secure the connection.  Possible values are NONE, IMPLICIT, and EXPLICIT.' default='NONE' values='NONE,IMPLICIT,EXPLICIT'  />" +
							"<input name=authmechanism         desc='The authentication mechanism to be used when connecting to the LDAP server.' values='SIMPLE, DIGESTMD5, NEGOTIATE' default='SIMPLE' />" +
							"<input name=usemanagedsecurityapi desc='Whether or not to use the managed or unmanaged security API' default='FALSE' />" +
							"<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" +
							"<input name='verbosity'         desc='The detail level that the connector will use when logging the exchange/transferred data to the LogFile.'/>";

		/// <summary>
		/// Must run after appData and LDP are set. It resets LastException and then copies the
		/// inputs to LDP. An authmechanism other than SIMPLE, DIGESTMD5 or NEGOTIATE leaves
		/// setAuthmech uncalled. version defaults to 2 and verbosity to 0.
		/// </summary>
		protected internal void loadInputs(String method)
		{
			LastException = null;
			if(!CUt.isNUF(appData.getInput("logfile"))) logFile = appData.getInput("logfile");
			logVerbosity = CUt.toInt(appData.getInput("verbosity"),0);
			LDP.setSocketType(getSocketType());
			string b = appData.getInput("authmechanism");
			if (CStr.equalsIgnoreCase(b, "SIMPLE"))
			{
				LDP.setAuthmech(AUTH_SIMPLE);
			} 
			else if (CStr.equalsIgnoreCase(b,"DIGESTMD5"))
			{
				LDP.setAuthmech(AUTH_DIGESTMD5);
			} 
			else if (CStr.equalsIgnoreCase(b,"NEGOTIATE")) 
			{
				LDP.setAuthmech(AUTH_NEGOTIATE);
			}
			LDP.setHost(appData.getInput("server"));
			LDP.setPort(CUt.getIntInput(appData,"port","ldap:"+method));
			LDP.setTimeout(CUt.getIntInput(appData,"timeout","ldap:"+method));
			LDP.setAltProperties("UseManagedSecurityAPI="+appData.getInput("UseManagedSecurityAPI"));
			LDP.setAltProperties("SynchronizeEvents=false");
			// setpassword binds with admindn/adminpassword. Otherwise the bind uses appAuthDN if a
			// lookup found one, else authdn, and both of these use the password input.
			if (method.Equals("setpassword")) 
			{
				LDP.setDN(appData.getInput("admindn"));
				LDP.setPassword(appData.getInput("adminpassword"));
			} 
			else if(!CUt.isNUF(appAuthDN))
			{
				LDP.setDN(appAuthDN);
				LDP.setPassword(appData.getInput("password"));
			}
			else
			{
				LDP.setDN(appData.getInput("authdn"));
				LDP.setPassword(appData.getInput("password"));
			}
			LDP.setVersion(CUt.toInt(appData.getInput("version"),2));
		}
		protected internal void LDAPBindAttempt()
		{
			logData("LDAP Bind Attempt: Host='" + LDP.getHost() + "' Port='" + LDP.getPort() + "' ",3,true,false,true);
			LDP.bind();
			checkResult();
		}
		protected internal void LDAPUnbindAttempt()
		{
			logData("LDAP Unbind Attempt: Host='" + LDP.getHost() + "' Port='" + LDP.getPort() + "' ",3,true,false,true);
			LDP.unbind();
			checkResult();
		}
		/// <summary>
		/// Port 636 takes priority over sslmode: port '636' with sslmode NONE still returns 1, the
		/// same value as IMPLICIT. EXPLICIT gives 2 and any other mode gives 3, with sslmode
		/// compared case-insensitively.
		/// </summary>
		protected internal int getSocketType()
		{
			string sslmode = appData.getInput("sslmode");
			string port = appData.getInput("port");
			int retVal;
			if(port!=null && !port.Equals("") && port.Equals("636"))
			{
				retVal=1;
			}
			else if(sslmode.ToLower().Equals("explicit"))
			{
				retVal =  2;
			}
			else if (sslmode.ToLower().Equals("implicit"))
			{
			    retVal =  1;
			}
			else 
			{   
				retVal =  3;
			}
            return retVal;
		}
		/// <summary>
		/// A callback exception is thrown first, after unbinding if still bound. Status 0 passes.
		/// Status 9 posts referral:Exception and one referral:URLs# per URL, the first time only,
		/// and returns normally. Any other status becomes an exception carrying the status and
		/// description, thrown after unbinding.
		/// </summary>
		protected internal void checkResult()
		{
			if(LastException!=null)
			{
				if(LDP.isBound()) LDP.unbind();
				throw LastException;
			}
			if (LDP.getResultStatus() != 0)
			{
				if (LDP.getResultStatus() == 9)
				{
					if(CUt.isNUF(connectorCommand))
					{
						connectorCommand = CUt.intToStr(LDP.getResultStatus())+":"+LDP.getResultDescription();
						appData.addValue("referral:Exception",connectorCommand);
			            for (int i = 0; i < LDP.getResultURLsCount(); i++) 
						{
							appData.addValue("referral:URLs#", LDP.getResultURLs(i));
				        } 
						appData.post();
					}
				}
				else
				{
					LastException = CExpt.create("LDAP Core Exception", "Status of last server result: {0}. Last result description: {1}", new Object[] { LDP.getResultStatus(), LDP.getResultDescription() });
					if (LDP.isBound())
					LDP.unbind();
					throw LastException;
				}
			}
		}
		/// <summary>
		/// Writes nothing unless logfile is set and logLevel is at most verbosity. Example: with
		/// verbosity 3, searchResult's level-4 attribute fragments are dropped. Its level-3 DN
		/// fragment stays in logBuffer until the next level-3 call with log=true.
		/// </summary>
		protected internal void logData(String logData,int logLevel,Boolean log,Boolean preLine,Boolean preTab)
		{
			if(!CUt.isNUF(logFile))
			{
                if(logLevel<=logVerbosity)
                {
                	if(preLine)
					{
						logBuffer.Append("\r\n");
					}
					logBuffer.Append(logData);
					if(log)
					{
						filelogger.CFileLogger.getInstance(logFile).info(logLevel,logBuffer.ToString(),null,preTab);
						logBuffer.Length = 0;
					}
				}
			}
		}
		/// <summary>
		/// Writes the current entry to appData and posts it. The layout comes from
		/// SM_searchAttributeTypes: delimited gives one value joined with the Delimiter input,
		/// BYCOLUMN gives name_1, name_2 and so on, and anything else gives repeated name# values.
		/// Failures are stored in LastException, not thrown.
		/// </summary>
		protected internal void pushResults()
		{
			try
			{
				if (NL_resultSet != null)
				{
					NList nvp = NL_resultSet.keys();
					while(nvp.hasMore())
					{
						String typeName = (String)nvp.next();
						CList<String> items = NL_resultSet.get(typeName);
						String opt = "HASH";
						if(SM_searchAttributeTypes!=null && SM_searchAttributeTypes.get(typeName.ToLower())!=null)
						{
                            opt = (String)SM_searchAttributeTypes.get(typeName.ToLower());
						}
						if(CStr.equalsIgnoreCase(opt,"delimited"))
						{
							// Example: values a, b, c with Delimiter ';' give 'a;b;c'. A delimiter
							// is added only once items1 is non-empty, so an empty first value is
							// followed by none.
							String items1="";
                            for (int i = 0; i < items.size(); i++)
							{
								if(items1.Length>0)
								items1+=appData.getInput("Delimiter");
								items1+=items.get(i);
							}
							appData.addValue(typeName, items1);
						}
                        else if (CStr.equalsIgnoreCase(opt, "BYCOLUMN"))
                        {
                            for (int i = 0; i < items.size(); i++)
                            {
                                appData.addValue(typeName + "_" + (i + 1), items.get(i));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < items.size(); i++)
                            {
                                appData.addValue(typeName + "#", items.get(i));
                            }
                        }
					}
				}
				if (!CUt.isNUF(connectorCommand))
				{
					appData.addValue("referral:Exception",connectorCommand);
				}
				appData.post();
			}
			catch (Exception e)
			{
				if(e is HXLdapException)
					{
						LastException = (HXLdapException)e;
					}
				else
				{
					LastException = CExpt.create("LDAP Core Exception", "Error pushing LDAP search result: {0}", new Object[] { CUt.errorMessage(e) });
				}
			}
		}
		/// <summary>
		/// Maps a result code to state. Codes 0 and 9 set isBindSuccessful, and 9 also records
		/// connectorCommand. Other codes clear it and set LastException for known ranges: 16–21
		/// attribute, 34 and 36 naming, 49 authentication (checked before the 48–50 security
		/// range), 51–54 service, 64–69 and 71 update. Any other code, such as 32, sets no
		/// exception.
		/// </summary>
		protected internal void log(int resultCode,String v)
		{
			if(resultCode==0) 
			{
				isBindSuccessful=true;
			}
			else if (resultCode == 9)
			{
				isBindSuccessful=true;
				logData("Attempting to follow referral: "+CUt.intToStr(resultCode)+":"+v,3,true,false,true);
				connectorCommand = CUt.intToStr(resultCode)+":"+v;
			}
			else
			{
				isBindSuccessful=false;
				if (resultCode > 15 && resultCode < 22)
				{
					LastException =
						CExpt.create("LDAP Core Exception",
						"LDAP Code: {0}. Error due to an attribute problem: {1}",
						new Object[] { resultCode, v });
				}
				else if ((resultCode > 33 && resultCode < 35) || resultCode == 36)
				{
					LastException =
						CExpt.create("LDAP Core Exception", "LDAP Code: {0}. Error due to a naming problem with the DN: {1}",
						new Object[] { resultCode, v });
				}
				else if (resultCode == 49)
				{
					LastException =
						CExpt.create("LDAP Core Exception", "LDAP Code: {0}. Error authenticating user {1}",
						new Object[] { resultCode, v });
				}
				else if (resultCode > 47 && resultCode < 51)
				{
					LastException =
						CExpt.create("LDAP Core Exception", "LDAP Code: {0}. Error due to a security problem: {1}",
						new Object[] { resultCode, v });
				}
				else if (resultCode > 50 && resultCode < 55)
				{
					LastException =
						CExpt.create("LDAP Core Exception", "LDAP Code: {0}. Error due to a service problem: {1}",
						new Object[] { resultCode, v });
				}
				else if ((resultCode > 63 && resultCode < 70) || resultCode == 71)
				{
					LastException =
						CExpt.create("LDAP Core Exception", "LDAP Code: {0}. Error due to an update problem: {1}.",
						new Object[] { resultCode, v });
				}
			}
		}
		/// <summary>
		/// Connection callbacks only record a non-zero status in LastException, and checkResult
		/// throws it afterwards.
		/// </summary>
		public void connected(int status, String msg)
		{
			logData("LDAP Connected: Status='" + CUt.intToStr(status) + "' Description='" + msg + "'",3,true,false,true);
			if (status != 0)
			{
				LastException = CExpt.create("LDAP Core Exception","LDAP Code: {0}. Connection error: {1}. ",new Object[] { status, msg });
			}                          
		}
		public void connectionStatus(String msgType, int status, String msg)
		{
			if (status != 0)
			{
				LastException =
					CExpt.create("LDAP Core Exception",
					"LDAP Code: {0}. Connection status error: {2}. Connection event: {1}",
					new Object[] { msgType, status, msg });
			}                          
		}
		public void disconnected(int status, String msg)
		{
			logData("LDAP Disconnected: Status='" + CUt.intToStr(status) + "' Description='" + msg + "'",3,true,false,true);
			if (status != 0)
			{
				LastException = CExpt.create("LDAP Core Exception","LDAP Code: {0}. Disconnection error: {1}", new Object[] { status, msg });
			}                          
		}
		public void fireResult(int messageId, String s, int resultCode, String deserr)
		{
			logData("LDAP Fire Result: messageId='" + CUt.intToStr(messageId) + "' DN='" + s + "' resultCode='" + CUt.intToStr(resultCode) + "' Description='" + deserr +"'",3,true,false,true);
			log(resultCode, deserr);
		}
		/// <summary>
		/// Called once per returned entry. The previous entry is pushed before a new map is
		/// started, so each entry reaches appData when the next one arrives.
		/// </summary>
		public void searchResult(int messageId, String s)
		{
			if (firstSearchResult)
			{
				logData("LDAP Search Results: messageId='" + CUt.intToStr(messageId) + "'",3,true,false,true);
				firstSearchResult = false;
			}
			logData("DN='" + s + "'\t",3,false,false,false);
			
			if (NL_resultSet == null)
			{
				NL_resultSet = new CMap<String, CList<String>>();
			}
			else
			{
				pushResults();
				NL_resultSet = new CMap<String, CList<String>>();
			}

			// Behaviour depends on IN_Method: authenticate keeps the latest DN in appAuthDN,
			// authorize appends it to followedReferrals, and search builds the entry's values.
			if (CStr.equalsIgnoreCase(IN_Method, "authenticate"))
			{
				appAuthDN = s;
			}
			else if (CStr.equalsIgnoreCase(IN_Method, "authorize"))
			{
				followedReferrals.Add(s);
			}
			else if (CStr.equalsIgnoreCase(IN_Method, "search"))
			{
				// Once the page size is reached, further entries are ignored, although the
				// previous entry has already been pushed above.
				if ((numPushed >= searchPageSize) && (searchPageSize != 0))
				{
					return;
				}
				numPushed++;
				try
				{
					CList<String> LDAPDNValues = new CList<String>();
					LDAPDNValues.Add(s);
					NL_resultSet.put("dn", LDAPDNValues);
					String attName = "";
					CList<String> LDAPAttributeValues = new CList<String>();
					// Only the first value of an attribute has a name; an empty name means another
					// value of the last named attribute. Example: (mail,a), ('',b), (cn,c) gives
					// mail=[a,b] and cn=[c]. A list is stored when the next name starts, and once
					// more after the loop.
					for (int i = 0; i < LDP.getAttributesCount(); i++)
					{
						if(!CUt.isNUF(LDP.getAttribute(i)))
						{
							if (LDAPAttributeValues.size() > 0)
							{
								NL_resultSet.put(attName,LDAPAttributeValues);
								LDAPAttributeValues = new CList<String>();
							}
							attName = LDP.getAttribute(i);
						}
						// The raw bytes are Base64-encoded when SM_searchAttributeEncoding marks
						// the lower-cased name as BASE64; otherwise the string form is kept.
						if(SM_searchAttributeEncoding!=null && 
							SM_searchAttributeEncoding.get(attName.ToLower())!=null && 
							((String)SM_searchAttributeEncoding.get(attName.ToLower())).Equals("BASE64"))
						{
							LDAPAttributeValues.Add(CUt.toBase64(LDP.getAttributeBytes(i)));
						}
						else
						{
							LDAPAttributeValues.Add(LDP.getAttributeString(i));
						}
						if(!CUt.isNUF(attName))
						{
							logData(attName + "='" + LDP.getAttributeString(i) + "'\t",4,false,false,false);
						}
					}
					logData("",4,true,false,false);

					if (LDAPAttributeValues.size() > 0)
					{
						NL_resultSet.put(attName,LDAPAttributeValues);
					}
				}
				catch (Exception e)
				{
					if(e is HXLdapException)
					{
						LastException = (HXLdapException)e;
					}
					else
					{
						LastException = CExpt.create("LDAP Core Exception", "Error parsing LDAP search result: {0}", new Object[] { CUt.errorMessage(e) });
					}
				}
			}
		}

		/// <summary>
		/// Sets pagingCancelled[0] once the page size is reached (0 means no limit), and re-arms
		/// the search header for the next page.
		/// </summary>
		public void searchPage(int messageId, String s, int resultCode, String deserr, bool[] pagingCancelled)
		{
			logData("LDAP SearchPage: messageId='" + CUt.intToStr(messageId) + "' DN='" + s + "' resultCode='" + CUt.intToStr(resultCode) + "' Description='" + deserr + "'",3,true,true,true);
			log(resultCode, deserr);
			if ((numPushed >= searchPageSize) && (searchPageSize != 0))
			{
				pagingCancelled[0] = true;
			}

			firstSearchResult = true;
		}

		public void searchReferralException(int messageId, String s)
		{
		}

		public void searchDone(int messageId, String s, int resultCode, String deserr)
		{
			logData("LDAP Search Complete: messageId='" + CUt.intToStr(messageId) + "' DN='" + s + "' resultCode='" + CUt.intToStr(resultCode) + "' Description='" + deserr + "'",3,true,true,true);
			log(resultCode, deserr);
		}
		public void extendedOperationResult(int messageId, String dn, int resultCode, String description, String newOID, byte [] newValue)
		{
			logData("LDAP Extended Response: messageId='" + CUt.intToStr(messageId) + "' DN='" + dn + "' resultCode='" + CUt.intToStr(resultCode) + "' Description='" + description + "'",3,true,false,true);
			log(resultCode, description);
		}
		public void extendedOperationIntermediate(int messageId, String dn)
		{
		}
	}
}
