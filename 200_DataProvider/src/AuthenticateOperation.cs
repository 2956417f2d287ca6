/*
 * Authenticates against a SharePoint site and returns the resulting security cookie and its expiry
 * as one output row. Accept checks the user, password and site URL inputs. It then picks one of
 * two flows: the on-premise federated flow when edition, with spaces removed, equals
 * SharePointOnPremise ignoring case, or otherwise an online flow driven by option strings on a
 * ListsSoapClient. Both flows return a cookie and expiry pair, which WriteCookies turns into
 * output values. The connection's event log is fetched first so the online flow can record
 * diagnostics, and the moderation callbacks from IDiagnosticLog do nothing.
 */
using System;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Web;

using System.Security.Policy;

namespace DataProvider
{
		internal class AuthenticateOperation : global::DataProvider.IIdentified, global::DataProvider.IDiagnosticLog
		{
			private global::DataProvider.RequestContext context;

			/// <summary>
			/// Substring searched for in DetailedException messages; a match turns the failure into
			/// a ParseErrorDetails instead of rethrowing the original exception.
			/// </summary>
			private static readonly string SslHandshakeError = "Cannot conclude ssl handshake.";

			private global::DataProvider.Logger logger;

	        public string GetIdentifier()
	        {
	            string identifier = "";
	            return identifier;
	        }

	        public void Accept(global::DataProvider.RequestContext context)
	        {
			    this.context = context;

			    // Expects a ConnectionContext stored under "connection"; the cast throws if
			    // another type is stored there. The logger is used later by AuthenticateOnline
			    // when a log file is configured.
			    this.logger = ((global::DataProvider.ConnectionContext) this.context.GetObject("connection")).GetEventLog();

		        string user = context.GetInput("user");
		        string password = context.GetInput("password");
		        string siteUrl = context.GetInput("siteurl");
		        // Spaces are stripped so that an edition written as "SharePoint On Premise" still
		        // becomes "SharePointOnPremise" and matches the case-insensitive comparison below.
		        string edition = global::DataProvider.StringUtil.Replace(context.GetInput("edition"), " ", "");
		        bool useSso = global::DataProvider.StringUtil.ToBool(context.GetInput("usesso"), false);

				// Without SSO, all three of user, password and site URL are required; with SSO
				// only the site URL is checked, so user and password may be empty.
				if(!useSso && (global::DataProvider.StringUtil.IsNullOrEmpty(user) || global::DataProvider.StringUtil.IsNullOrEmpty(password) || global::DataProvider.StringUtil.IsNullOrEmpty(siteUrl)))
		            throw global::DataProvider.SharePointMessages.CreateException("SharePoint Exception", "The user, password, or site URL cannot be empty.", new object[0]);
				if(useSso && global::DataProvider.StringUtil.IsNullOrEmpty(siteUrl))
		            throw global::DataProvider.SharePointMessages.CreateException("SharePoint Exception", "The site URL cannot be empty.", new object[0]);

				String[] cookies = null;
			    try
			    {
					// Any other edition, including an empty or missing one, takes the online path.
					if(global::DataProvider.StringUtil.EqualsIgnoreCase("SharePointOnPremise", edition))
					{
							cookies = this.AuthenticateOnPremise(context, user, password, siteUrl);
					}
					else
					{
			        	cookies = this.AuthenticateOnline(context, user, password, siteUrl, useSso);
					}
			    }

		        catch (global::DataProvider.DetailedException error)
		        {
		            // Other DetailedExceptions are rethrown unchanged; exceptions of other types
		            // are not caught here at all.
		            if (error.GetMessage().Contains(SslHandshakeError))
		                throw new global::DataProvider.ParseErrorDetails(error);
		            throw;
		        }

				// Relies on both flows returning at least two elements: index 0 is the cookie and
				// index 1 is the expiry text.
				this.WriteCookies(context, cookies[0], cookies[1]);
            }

			/// <summary>
			/// Configures the client entirely through option strings, then reads the
			/// SPOnlineSecurityCookies and SPOnlineSecurityExpires options back as the result once
			/// every other option has been set.
			/// </summary>
			private String[] AuthenticateOnline(global::DataProvider.RequestContext context, string user, string password, string siteUrl, bool useSso)
			{
			    global::DataProvider.ListsSoapClient client = new global::DataProvider.ListsSoapClient((global::System.Object) this);
			    global::DataProvider.RequestDispatcher.Initialize(context, client);

		        ((global::DataProvider.SharePointClient) client).SetMethodNamespace(user);
				client.SetSiteUrl(siteUrl);
				client.ReadOption("SPOnlineAuth=true");

		        client.GetFirstCharCode(password);
		        
		        // The STS option is sent only when an stsURL value is supplied.
		        string stsUrl = context.GetInput("stsURL");
                if(!global::DataProvider.StringUtil.IsNullOrEmpty(stsUrl))
		                client.ReadOption("SPOnlineSTS=" + stsUrl);

		        if(useSso)
		        {
					client.ReadOption("SPOnlineSSO=true");
					client.ReadOption("FollowRedirects=1");

                    // The scheme is lowercased, or "none" when empty; "negotiate" and "kerberos"
                    // select scheme option 5, and every other value, including "none", selects 4.
                    global::System.String authScheme = !global::DataProvider.StringUtil.IsNullOrEmpty(context.GetInput("")) ? context.GetInput("").ToLower() : "none";
                    if (authScheme.Equals("negotiate") || authScheme.Equals("kerberos"))
                    {
                        client.ReadOption("SPOnlineADFSAuthScheme=5");
                    }
                    else
					{
						client.ReadOption("SPOnlineADFSAuthScheme=4");
					}
				}

		        var useSystemSspi = global::DataProvider.StringUtil.ToBool(context.GetInput("usesystemsspi"), false);
		        if (useSystemSspi)
	            {
		            client.ReadOption("UseSystemSSPI=True");
	            }

    			// Logging is best-effort: any exception while reading the recorded exchange or
    			// writing the log is swallowed, so it cannot fail authentication.
    			try
    			{
    				var logFile = context.GetInput("logfile");
    				if (!global::DataProvider.StringUtil.IsNullOrEmpty(logFile))
    				{
						// The recorded exchange is read only when a log file is set, and it is
						// written at level 2 with the connection id as prefix.
						var record = client.ReadOption("RecordToString");
						if (!global::DataProvider.StringUtil.IsNullOrEmpty(record))
						{
							string connectionId = context.GetInput("ConnectionId");
							this.logger.Log(2, DataProvider.LogEntry.AuthLog.WithPrefix(connectionId), global::DataProvider.StringUtil.FormatForLog(record) + "\r\n", new object[0]);
						}
					}
    			}
    			catch (global::System.Exception)
    			{
    			}
		        
			    String[] result = new string[] { client.ReadOption("SPOnlineSecurityCookies"), client.ReadOption("SPOnlineSecurityExpires") };
			    return result;
			}

			/// <summary>
			/// Federated on-premise login. It finds the relying party in the SSOProperties
			/// connection string and copies all inputs into a new record with authscheme forced to
			/// NONE. It then hands both, with SSOLoginUrl and the connection logger, to
			/// FederatedAuthenticator.
			/// </summary>
			private String[] AuthenticateOnPremise(global::DataProvider.RequestContext context, string user, string password, string siteUrl)
			{
				string ssoProperties = context.GetInput("SSOProperties");
				string relyingParty = null;

				global::DataProvider.ConnectionStringParser parser;
			    try
			    {
					parser = new global::DataProvider.ConnectionStringParser(ssoProperties);

					global::DataProvider.SettingEntry entry;
					// Reads pairs until the first one whose Value is URNAddress or RelyingParty in
					// any case, and takes that pair's Label as the relying party; later matches
					// are ignored.
					for (entry = parser.ReadPair(); entry != null; entry = parser.ReadPair())
					{
						if (global::DataProvider.StringUtil.EqualsIgnoreCase("URNAddress", entry.Value) || global::DataProvider.StringUtil.EqualsIgnoreCase("RelyingParty", entry.Value))
						{
							relyingParty = entry.Label;
							break;
						}
					}
				}
				catch (global::System.Exception error)
				{
					// Parse failures are rewrapped as DetailedException, so the SSL handshake
					// check in Accept also sees them.
					throw new global::DataProvider.DetailedException("SharePoint Exception", global::DataProvider.StringUtil.GetMessage(error), error);
				}

			    global::DataProvider.AttributeCollection2 properties = context.CreateRecord();
			    properties.AddAll(context.GetInputRecord());
			    properties.Set("authscheme", "NONE");
			    
			    string loginUrl = context.GetInput("SSOLoginUrl");
				// The login URL is checked before the relying party, so when both are missing only
				// the login URL error is reported.
				if (global::DataProvider.StringUtil.IsNullOrEmpty(loginUrl))
				    throw new global::DataProvider.DetailedException("SharePoint Exception", "The SSOLoginUrl must be specified to use SharePoint premise ADFS Authentication.");
				if (global::DataProvider.StringUtil.IsNullOrEmpty(relyingParty))
				    throw new global::DataProvider.DetailedException("SharePoint Exception", "The RelyingParty must be specified to use SharePoint premise ADFS Authentication.");

				String[] result = global::DataProvider.FederatedAuthenticator.GetFederatedCookies(user, password, siteUrl, properties, loginUrl, relyingParty, global::DataProvider.ConnectionHelper.GetConnectionLogger(context));
				return result;
			}

			/// <summary>
			/// Writes one row with the cookie as given and the expiry converted to whole minutes,
			/// or an empty expiry when none was returned.
			/// </summary>
			private void WriteCookies(global::DataProvider.RequestContext context, string cookie, string expires)
			{
				context.SetOutputValue("cookie", cookie);
				if(global::DataProvider.StringUtil.IsNullOrEmpty(expires))
					context.SetOutputValue("expires", "");
				else
				{
					global::DataProvider.DateTimeParser date = global::DataProvider.DateTimeParser.Parse(expires);
					global::System.Int64 seconds = date.GetSeconds();
					// Integer division truncates: 3599 seconds becomes "59", and 60 seconds
					// becomes "1".
					context.SetOutputValue("expires", "" + seconds/60);
				}

				context.PushRow();
			}

            /// <summary>
            /// IDiagnosticLog moderation callbacks are ignored by this operation.
            /// </summary>
            public void SetModerationComments(string comments)
            {
            }

            public void SetModerationStatus(int status, string message)
            {
            }

            public void SetModerationResult(int status, string message, string comments, string detail)
            {
            }
        }
}
