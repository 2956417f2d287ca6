/*
 * Shared static helpers for EWS operations. They configure an EwsHttpClient from provider inputs,
 * and build SOAP fragments for parent folders, impersonation and field URI lists. They also map
 * folder names to item types and XPaths, log requests and responses with credential headers
 * masked, and read the WinINet cookie cache. Recurrence type and duration live in static fields
 * that OutputFolderDefinition or the setters write and the getters read. Those values are shared
 * by every operation in the process, so they must be set before a path with recurrence
 * placeholders is expanded. The XmlLog, XmlCredentials and XmlConnection strings are input
 * descriptions that operations concatenate into their info XML.
 */
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Runtime.InteropServices;

namespace EvdeFen.ODBC.Exchange.Base
{
	internal sealed class EwsHelper
	{
		#region Internal Properties

		public static string ServiceName = "ews";

		public static string XmlLog = "<input name=logfile      desc='Specifies a file where the request and response XML is logged.'/>" +
									  "<input name=verbosity    desc='An integer describing the level of logging detail to use.'/>";
		
		public static string XmlCredentials = "<input name=server         desc='The URL to use for connecting to the Exchange server.' required=true />" +
													"<input name=user           desc='The user to use for authenticating to the Exchange server.' required=false />" +
													"<input name=password       desc='The password to use for authenticating to the Exchange server.' required=false />";

		/// <summary>
		/// Includes XmlCredentials at the start and XmlLog at the end, so an operation that embeds
		/// XmlConnection also describes the credential and logging inputs.
		/// </summary>
		public static string XmlConnection = XmlCredentials +
													  "<input name=cookies        desc='The cookies to use for authenticating to the online Exchange server.' />" +
													  "<input name=authscheme\t\t  desc='The scheme to use when authenticating to the Exchange server.' values='BASIC,DIGEST,FORMS,NONE,NTLM,NEGOTIATE,PROPRIETARY' default='BASIC' />" +
													  "<input name=kerberosspn    desc='The Service Principal Name for the Kerberos Domain Controller.' />" +
													  "<input name=usesso         desc='Whether or not to use Single Sign-On to authenticate to Exchange.' />" +
													  "<input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/>" +
													  "<input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/>" +

													  "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
													  "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
													  "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
													  "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
													  "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" +
													  
													  "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
													  "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
													  "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
													  "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
													  "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
													  "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
											   		  "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
											  		  "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" +
											  		   XmlLog;

		/// <summary>
		/// {0} is the element name taken from ImpersonationType and {1} is the user value, so the
		/// same template covers each identifier kind.
		/// </summary>
		private static string ImpersonationStanza = "    <t:ExchangeImpersonation>\r\n" +
													"      <t:ConnectingSID>\r\n" +
													"        <t:{0}>{1}</t:{0}>\r\n" +
													"      </t:ConnectingSID>\r\n" +
													"    </t:ExchangeImpersonation>\r\n";

		/// <summary>
		/// Used for well-known folder names from vsAllFolders; ParentFolderXml is used for explicit
		/// folder ids.
		/// </summary>
		private static string DistinguishedParentFolderXml = "        <t:DistinguishedFolderId Id=\"{0}\"/>\r\n";
		
		private static string ParentFolderXml = "        <t:FolderId Id=\"{0}\"/>\r\n";

		/// <summary>
		/// Item XPaths returned by GetRecordsetPath; Message is the fallback for any unrecognised
		/// folder.
		/// </summary>
		private static string vsXPathItem = "/Items/Message";

		private static string vsXPathContact = "/Items/Contact";
		
		private static string vsXPathCalendar = "/Items/CalendarItem";
		
		private static string vsXPathTask = "/Items/Task";
		
		private static string vsXPathFolder = "/Folders/Folder";

		public static string XPathFault = "/Envelope/Body/Fault";
		
		public static string XmlOps = "ewsops";
		
		private static string vsRecurrenceTypes = "RelativeYearlyRecurrence,AbsoluteYearlyRecurrence,RelativeMonthlyRecurrence,AbsoluteMonthlyRecurrence,WeeklyRecurrence,DailyRecurrence";

		private static string vsRecurrenceDurationTypes = "NoEndRecurrence,EndDateRecurrence,NumberedRecurrence";

		private static string vsCalendarRecurrenceType = "";

		private static string vsCalendarRecurrenceDuration = "";

		private static string vsCalendarRecordsetPath = "";

		private static string vsTaskRecurrenceType = "";

		private static string vsTaskRecurrenceDuration = "";

		private static string vsTaskRecordsetPath = "";

		/// <summary>
		/// Written by SetRecurrenceType and read by GetRecurrenceType. Being static, a value
		/// persists between operations until it is overwritten.
		/// </summary>
		private static string vsRecurrenceType = "";

		private static string vsRecurrenceDuration = "";
		
		public static string DefaultDateTimeFormat = "yyyy-MM-dd HH:mm:ss";

		public static string DefaultAltTimeFormat = "M/d/yyyy h:mm:ss tt";
				
		public static string vsTitleField = "_item_title_";

		public static string vsDescField = "_item_desc_";

		/// <summary>
		/// Lowercase whitelist checked by BuildFolderList in parent mode with exact, case-sensitive
		/// comparison, so callers must lowercase names first.
		/// </summary>
		public static string vsAllFolders = "calendar,contacts,deleteditems,drafts,inbox,journal,notes,outbox,sentitems,tasks,msgfolderroot,root,junkemail,searchfolders,voicemail,recoverableitemsroot,recoverableitemsdeletions,recoverableitemsversions,recoverableitemspurges,archiveroot,archivemsgfolderroot,archivedeleteditems,archiveinbox,archiverecoverableitemsroot,archiverecoverableitemsdeletions,archiverecoverableitemsversions,archiverecoverableitemspurges,syncissues,conflicts,localfailures,serverfailures,recipientcache,quickcontacts,conversationhistory,adminauditlogs,todosearch,mycontacts,directory,imcontactlist,peopleconnect,favorites";
		/// <summary>
		/// Checked with a substring search, not a list split.
		/// </summary>
		public static string vsMiscFields = "Recurrence_Type,Recurrence_Duration";
		
		/// <summary>
		/// Version string sent when the platform input is "Exchange_Online".
		/// </summary>
		public static string vsProvidersToVersionTable = "Exchange2013_SP1";

		#endregion
		
		#region public methods

		/// <summary>
		/// Copies connection, logging, auth, firewall and proxy settings from provider inputs onto
		/// the client. The timeout is parsed as a long and cast to int. Auth scheme names are
		/// compared in lowercase, with "proprietary" mapping to Forms; a value matching none of the
		/// branches leaves AuthType untouched.
		/// </summary>
		public static void SetCredentials(IProvider prov, EwsHttpClient webServRef)
		{
			webServRef.SetUrl(prov.GetValue("server"));
			webServRef.SetTimeout((int)NumberUtil.ParseLong(prov.GetValue("timeout")));

			webServRef.SetUser(prov.GetValue("user"));
			webServRef.SetPassword(prov.GetValue("password"));

			webServRef.SetContentType("text/xml; charset=utf-8");

			string cookieVal = prov.GetValue("cookies");

			if (!Utilities.IsNullOrWhitespaceCustom(cookieVal))
			{
				// "*" means the cookies are taken from the local WinINet cache for the server URL.
				// A null lookup result concatenates as empty.
				if (cookieVal.Equals("*"))
					cookieVal = GetCurrentCookie(prov.GetValue("server"));
 
                    webServRef.Config("HttpCookies=" + cookieVal);
			}

			// Enabling TransferredRequest makes the request body available later, when
			// LogRequestResponse reads it through Config.
			if (!Utilities.IsNullOrWhitespaceCustom(prov.GetValue("logfile")))
                 webServRef.Config("TransferredRequest=On");

			String recordToFileVal = prov.GetValue("recordtofile");
			if (!Utilities.IsNullOrWhitespaceCustom(recordToFileVal))
                 webServRef.Config("RecordToFile=\"" + recordToFileVal + "\"");

             webServRef.Config("UserAgent=MelmeTro Data Provider Engine - www.melmetro.com");

            String authScheme = prov.GetValue("AuthScheme").ToLower();

			if (authScheme.Equals("basic"))
                 webServRef.AuthType = AuthType.Basic;
			else if (authScheme.Equals("digest"))
                webServRef.AuthType = AuthType.Digest;
			else if (authScheme.Equals("proprietary"))
                webServRef.AuthType = AuthType.Forms;
			else if (authScheme.Equals("none"))
                webServRef.AuthType = AuthType.None;
			else if (authScheme.Equals("ntlm"))
                webServRef.AuthType = AuthType.NTLM;
			else if (authScheme.Equals("negotiate"))
                webServRef.AuthType = AuthType.Negotiate;

			String kerberosSPN = prov.GetValue("kerberosspn");

			if (!Utilities.IsNullOrWhitespaceCustom(kerberosSPN))
                 webServRef.Config("KerberosSPN=\"" + kerberosSPN + "\"");

			// Firewall settings apply only when a host is given. A type other than tunnel, socks4
			// or socks5 leaves the client's type unchanged.
			String firewallHostVal = prov.GetValue("firewall_server");
			if (!Utilities.IsNullOrWhitespaceCustom(firewallHostVal))
			{
                 webServRef.EnableFirewall();
				 webServRef.SetFirewallHost(prov.GetValue("firewall_server"));
                 webServRef.SetFirewallPort((int)NumberUtil.ParseLong(prov.GetValue("firewall_port")));
				 webServRef.SetFirewallUser(prov.GetValue("firewall_user"));
				 webServRef.SetFirewallPassword(prov.GetValue("firewall_password"));

				String firewallTypeVal = prov.GetValue("firewall_type").ToLower();
				if (firewallTypeVal.Equals("tunnel"))
					 webServRef.SetFirewallType(FirewallTypes.Tunnel);
				else if (firewallTypeVal.Equals("socks4"))
                     webServRef.SetFirewallType(FirewallTypes.Socks4);
				else if (firewallTypeVal.Equals("socks5"))
                     webServRef.SetFirewallType(FirewallTypes.Socks5);
			}

			// Proxy settings apply only when a proxy server is given, and proxy SSL is always set
			// to Automatic here.
			String proxyServerVal = prov.GetValue("proxy_server");
			if (!Utilities.IsNullOrWhitespaceCustom(proxyServerVal))
			{
                webServRef.EnableProxy();
				webServRef.SetProxyServer(prov.GetValue("proxy_server"));
                webServRef.SetProxyPort((int)NumberUtil.ParseLong(prov.GetValue("proxy_port")));
                webServRef.SetProxyUser(prov.GetValue("proxy_user"));
                webServRef.SetProxyPassword(prov.GetValue("proxy_password"));
                webServRef.SetProxySSL(ProxySSLTypes.Automatic);

				// If proxy_authscheme is blank, proxyAuth stays empty, matches no branch, and the
				// client's proxy scheme is left as it was.
				String proxyAuth = "";
				if (!Utilities.IsNullOrWhitespaceCustom(prov.GetValue("proxy_authscheme")))
				{
                    proxyAuth = prov.GetValue("proxy_authscheme").ToLower();
				}

				if (proxyAuth.Equals("basic"))
                     webServRef.SetProxyAuthScheme(ProxyAuthSchemes.Basic);
				else if (proxyAuth.Equals("digest"))
                     webServRef.SetProxyAuthScheme(ProxyAuthSchemes.Digest);
				else if (proxyAuth.Equals("proprietary"))
                     webServRef.SetProxyAuthScheme(ProxyAuthSchemes.Proprietary);
				else if (proxyAuth.Equals("none"))
                     webServRef.SetProxyAuthScheme(ProxyAuthSchemes.None);
                else if (proxyAuth.Equals("ntlm"))
                     webServRef.SetProxyAuthScheme(ProxyAuthSchemes.Ntlm);
                else if (proxyAuth.Equals("negotiate"))
                     webServRef.SetProxyAuthScheme(ProxyAuthSchemes.Negotiate);
			}
		}


		/// <summary>
		/// In parent mode, vsAllFolders is walked in its own order, so the output follows that
		/// order: "inbox,calendar" gives calendar, then inbox. Unknown names are dropped, a name
		/// repeated in the input is emitted once, and "*" emits every listed folder. Otherwise each
		/// comma-separated part is emitted verbatim as a FolderId, duplicates included.
		/// </summary>
		public static string BuildFolderList(String folders, bool isParent)
		{
			string output = "";
			string template;

			if (isParent)
			{
				template = DistinguishedParentFolderXml;
				
				foreach (string fld in vsAllFolders.Split(','))
				{
					if (folders.Equals("*"))
						output += String.Format(template, fld);
					else
					{
						foreach (string _fld in folders.Split(','))
						{
							if (fld.Equals(_fld))
							{
								output += String.Format(template, _fld);
								break;
							}
						}
					}
				}
			}
			else
			{
				template = ParentFolderXml;
				
				foreach (string fld in folders.Split(','))
					output += String.Format(template, fld);
			}

			return output;
		}

		/// <summary>
		/// Returns an empty string when the user is blank, so no impersonation header is added.
		/// </summary>
		public static string GetImpersonationStanza(string user, string userType)
		{
			if (!Utilities.IsNullOrWhitespaceCustom(user))
				return String.Format(ImpersonationStanza, userType, user);
			else
				return String.Empty;
		}

		/// <summary>
		/// Writes the redacted sent headers and request body, then the redacted response headers
		/// and normalized body, at level 2. Any exception during logging is swallowed, so logging
		/// cannot change the caller's outcome.
		/// </summary>
		public static void LogRequestResponse(IProvider prov, EwsHttpClient webServRef)
		{
			try
			{
				string logFile = prov.GetValue("logfile");
				
				if (!Utilities.IsNullOrWhitespaceCustom(logFile))
				{
					string verb = prov.GetValue("verbosity");

					Logger.GetLogger(logFile).Log(2, "\r\nRequest:" + RedactCredentials(webServRef.Config("SentHeaders")) +
													 "\r\n" + webServRef.Config("TransferredRequest"));

					Logger.GetLogger(logFile).Log(2, "\r\nResponse:" + RedactCredentials(webServRef.GetTransferredHeaders()) +
													"\r\n" + Utilities.GetNormalizedOutput(webServRef.GetTransferredData()));

				}
			}
			catch (Exception e)
			{
			}
		}

		/// <summary>
		/// Logs the exception message at level 3 and swallows any exception raised while logging.
		/// </summary>
		public static void LogException(IProvider prov, Exception ex)
		{
			try
			{
				string logFile = prov.GetValue("logfile");
				
				if (!Utilities.IsNullOrWhitespaceCustom(logFile))
				{
					Logger.GetLogger(logFile).Log(3, "\r\nError returned:" + ex.Message);
				}
			}
			catch (Exception e)
			{
			}
		}

		/// <summary>
		/// Writes the request and response first, then the error, so the exception follows its
		/// exchange in the log.
		/// </summary>
		public static void LogRequestResponse(IProvider prov, EwsHttpClient webServRef, Exception ex)
		{
			LogRequestResponse(prov, webServRef);
			LogException(prov, ex);
		}

		/// <summary>
		/// Builds FieldURI or IndexedFieldURI lines for the lowercased select input. The last
		/// alternative of the condition accepts any non-empty select on its own, so the loop runs
		/// whenever select has text. A field is kept if it has a fielduri and select is "*" or
		/// contains the lowercased field name as a substring. For example, select "subject" with
		/// fieldname Subject and fielduri item:Subject yields one FieldURI line.
		/// </summary>
		public static string GetSelectedParameters(IProvider prov)
		{
			string fieldsAvailable = prov.GetValue("select");
			
			string fieldNameTemplate =
					"          <t:FieldURI FieldURI=\"{0}\" />\r\n";
			
			string indexFieldNameTemplate =
					"          <t:IndexedFieldURI FieldURI=\"{0}\" " + 
							"FieldIndex=\"{1}\" />\r\n";

			fieldsAvailable = fieldsAvailable.ToLower();
			string fieldsXml = "";
			
			if ( (fieldsAvailable.IndexOf("itemid") > 0
					&& fieldsAvailable.IndexOf("itemchangekey") > 0
					&& fieldsAvailable.Length > "itemid".Length + ",".Length + "itemchangeky".Length)
				 || ( fieldsAvailable.IndexOf("itemid") > 0
					&& fieldsAvailable.Length > "itemid".Length)
					|| (fieldsAvailable.IndexOf("itemchangekey") > 0
						&& fieldsAvailable.Length > "itemchangekey".Length)
						|| fieldsAvailable.Length > 0)
			{
				for (int i = 0; i < prov.GetValueCount("fieldname"); ++i)
				{
					string name = prov.GetValues("fieldname", i).ToLower();

					if (Utilities.IsNullOrWhitespaceCustom(prov.GetValues("fielduri", i)) 
							|| (!fieldsAvailable.Equals("*") 
                               && fieldsAvailable.IndexOf(name) <= -1))
					{
						continue;
					}

					if (Utilities.IsNullOrWhitespaceCustom(prov.GetValues("fieldindex", i)))
					{
						// Duplicates are suppressed by searching the XML accumulated so far for
						// the exact line.
						if (fieldsXml.IndexOf(String.Format(fieldNameTemplate, prov.GetValues("fielduri", i))) < 0)
                            fieldsXml += String.Format(fieldNameTemplate, prov.GetValues("fielduri", i));
					}
					else
					{
						if (fieldsXml.IndexOf(String.Format(indexFieldNameTemplate, prov.GetValues("fielduri", i), prov.GetValues("fieldindex", i))) < 0)
                            fieldsXml += String.Format(indexFieldNameTemplate, prov.GetValues("fielduri", i), prov.GetValues("fieldindex", i));
					}
				}
			}

			return fieldsXml;
		}

		/// <summary>
		/// Cuts fieldName from the first "recordset/" onward, which must be present, since
		/// Substring(-1) would throw. When idx is set and a bracket pair follows position 0, the
		/// path is cut at '['. For example, "/Items/Contact/EmailAddresses/Entry[1]" with "Contact"
		/// and an index gives "Contact/EmailAddresses/Entry".
		/// </summary>
		public static string TrimFieldName(string recordset, string fieldName, string idx)
		{
			int ndx = fieldName.IndexOf("" + recordset + "/");

			string output = fieldName.Substring(ndx);
			ndx = output.IndexOf("[");
			int endndx = output.IndexOf("]");

		    if (ndx > 0 && endndx > 0 && !Utilities.IsNullOrWhitespaceCustom(idx))
		    {
		    	output = output.Substring(0, ndx);
		    }

			return output;
		}

		/// <summary>
		/// Matches case-insensitively and returns the Message path for any other folder.
		/// </summary>
		public static string GetRecordsetPath(String folder)
		{
			if (folder.ToLower().Equals("calendar"))
                return vsXPathCalendar; 
			else if (folder.ToLower().Equals("contacts"))
                return vsXPathContact; 
			else if (folder.ToLower().Equals("tasks"))
                return vsXPathTask; 
			else if (folder.ToLower().Equals("folders"))
                return vsXPathFolder; 
			else
                return vsXPathItem; 
		}

		/// <summary>
		/// Contacts are matched by substring, so "mycontacts" and "quickcontacts" also give
		/// Contact. The other names need an exact case-insensitive match, and Message is the
		/// fallback.
		/// </summary>
		public static string GetRecordsetItemType(String folder)
		{
			if (folder.ToLower().Equals("calendar"))
                return "CalendarItem"; 
			else if (folder.ToLower().IndexOf("contact") > -1)
                return "Contact"; 
			else if (folder.ToLower().Equals("tasks"))
                return "Task"; 
			else if (folder.ToLower().Equals("folders"))
                return "Folder"; 
			else
                return "Message"; 
		}
		
		public static void OutputFolderDefinition(IProvider prov, String folder)
		{
			OutputFolderDefinition(prov, folder, "");
		}

		/// <summary>
		/// With a blank idx, scans the fields case-insensitively for Recurrence_Type and
		/// Recurrence_Duration and stores their values in the shared static fields; if one is
		/// repeated, the last value wins. Otherwise only "Calendar" and "Tasks" (case-sensitive)
		/// get a schema set up.
		/// </summary>
		public static void OutputFolderDefinition(IProvider prov, String folder, string idx)
		{
			if (Utilities.IsNullOrWhitespaceCustom(idx))
			{
				for(int x = 0 ; x < prov.GetValueCount("fieldname") ; ++x)
				{
					if (Utilities.EqualsIgnoreCase(prov.GetValues("fieldname", x), "Recurrence_Type"))
					{
						SetRecurrenceType(prov.GetValues("fieldvalue", x));
					} else if (Utilities.EqualsIgnoreCase(prov.GetValues("fieldname", x), "Recurrence_Duration"))
					{
						SetRecurrenceDuration(prov.GetValues("fieldvalue", x));
					}
				}
			}
			else
			{
				TempOutputSchema tempOutput = new TempOutputSchema();
				XmlRecordset recordset = new XmlRecordset(prov);

				if (folder.Equals("Calendar"))
				{
					tempOutput.SetColumnField(vsCalendarRecurrenceType, "rec_type");
					tempOutput.SetColumnField(vsCalendarRecurrenceDuration, "rec_dur");

					recordset.SetOutputSchema(tempOutput, vsCalendarRecordsetPath, false);
				} 
				else if (folder.Equals("Tasks"))
				{
					tempOutput.SetColumnField(vsTaskRecurrenceType, "rec_type");
					tempOutput.SetColumnField(vsTaskRecurrenceDuration, "rec_dur");

					recordset.SetOutputSchema(tempOutput, vsTaskRecordsetPath, false);
				} 
			}
		}

		public static void SetRecurrenceType(string recurrenceType)
		{
			vsRecurrenceType = recurrenceType;
		}

		public static void SetRecurrenceDuration(string recurrenceDuration)
		{
			vsRecurrenceDuration = recurrenceDuration;
		}

		/// <summary>
		/// Throws when the type is blank. Because the field is static, a value left by an earlier
		/// operation is returned if nothing has replaced it.
		/// </summary>
		public static string GetRecurrenceType()
		{
			if (Utilities.IsNullOrWhitespaceCustom(vsRecurrenceType))
			{
				throw new ExchangeError("ExchangeError", "Recurrence_Type field must be set.");
			}

			return vsRecurrenceType;
		} 

		public static string GetRecurrenceDuration()
		{
			if (Utilities.IsNullOrWhitespaceCustom(vsRecurrenceDuration))
			{
				throw new ExchangeError("ExchangeError", "Recurrence_Duration field must be set.");
			}

			return vsRecurrenceDuration;
		} 

		#endregion
		#region private methods

		/// <summary>
		/// Returns an empty string for a blank URL without querying the cookie cache.
		/// </summary>
		private static string GetCurrentCookie(string url)
		{
			string cookieValue = "";

			if (!Utilities.IsNullOrWhitespaceCustom(url))
			{
				cookieValue = CookieHelper.GetUriCookieContainer(url);
			}

			return cookieValue;
		}

		/// <summary>
		/// Multiline, case-insensitive match on header lines starting with Authorization,
		/// Proxy-Authorization or Cookie, e.g. "Authorization: Basic abc" becomes "Authorization:
		/// ***". Null or empty input is returned unchanged.
		/// </summary>
		private static string RedactCredentials(string headers)
		{
			if (String.IsNullOrEmpty(headers))
				return headers;

			return Regex.Replace(headers, @"(?im)^((?:Proxy-)?Authorization|Cookie):[^\r\n]*", "$1: ***");
		}

		#endregion
	}

	internal static class CookieHelper
	{
		[DllImport("wininet.dll", SetLastError = true)]
		extern static bool InternetGetCookieEx(
			string pchURL, string pchCookieName, StringBuilder pchCookieData, ref int pcchCookieData, int dwFlags, IntPtr lpReserved
		);

		/// <summary>
		/// Starts with a 512-character buffer. If the call fails, the size it wrote back is used
		/// for one retry with a buffer of that size. Returns null if that size is negative or the
		/// retry also fails.
		/// </summary>
		public static string GetUriCookieContainer(string uri)
		{
			int datasize = 512;
			StringBuilder cookieData = new StringBuilder(datasize);

			if (!InternetGetCookieEx(
				uri, null, cookieData, ref datasize, 0x00002000, IntPtr.Zero))
			{
				if (datasize < 0)
					return null;

				cookieData = new StringBuilder(datasize);
				if (!InternetGetCookieEx(
					uri, null, cookieData, ref datasize, 0x00002000, IntPtr.Zero))
					return null;
			}

			return cookieData.ToString();
		}
	}
}
