/*
 * Prepares the Jira connection settings. It runs V, writes a normalized instance URL, and runs
 * JiraAuthenticator. It then registers connector properties through B and writes defaults such as
 * the OAuth scope and the sensitive-value lists. Finally it checks IncludeMetadataDescription.
 * NormalizeInstanceUrl rebuilds the URL with a scheme chosen by UU, takes the address from
 * UrlParser and trims trailing slashes. It turns any unexpected failure into a Jira error with
 * code 327683.
 */
using System;
namespace JiraConnector
{
	internal class JiraConnectionSetup : OAuthConnectorBase
	{
		public override void ApplySettings (OperationRequest request, ConnectionInfo connection, ResultRow settings)
		{
			this.V (request, connection, settings);
			// settings holds the normalized url before JiraAuthenticator receives it.
			string url = NormalizeInstanceUrl (connection.MM ("url"));
			settings.Iz ("url", url);
			JiraAuthenticator authenticator = new JiraAuthenticator (request, connection, settings);
			bool check = !ConnectionStringParser.Kp (connection.MM ("oauthclientid")) || !ConnectionStringParser.Kp (connection.MM ("oauthclientsecret"));
			if (!check) {
				authenticator.SetOAuthCredentials ("<OAUTH_CLIENT_ID>", "<OAUTH_CLIENT_SECRET>", true);
			}

			authenticator.ConfigureAuthentication ();
			// isCloud is read after ConfigureAuthentication and before Authenticate, and it later
			// chooses the default scope.
			bool isCloud = ConnectionStringParser.tn (settings.gk ("IsCloudInstance"), false);
			authenticator.Authenticate ();
			this.B ("notifyUsers", false);
			this.B ("PageSize", false);
			this.B ("IgnorePermissionsErrors", false);
			this.B ("_noCriteriaSpecified", false);
			this.B ("Timezone", false);
			this.B ("UseDefaultOrderBy", false);
			this.B ("MaxThreads", false);
			this.B ("KeyColumnOperators", false);
			this.B ("UseJqlSearchEndpoint", false);
			// When Kp holds for scope, the default is a long list of Jira Cloud scopes for cloud
			// instances, or "READ WRITE ADMIN" otherwise.
			check = !ConnectionStringParser.Kp (settings.gk ("scope"));
			if (!check) {
				this.G ("scope", false, null, false, isCloud ? "read:jira-work manage:jira-project manage:jira-configuration read:jira-user write:jira-work manage:jira-data-provider read:board-scope:jira-software write:board-scope:jira-software read:board-scope.admin:jira-software read:epic:jira-software read:sprint:jira-software write:sprint:jira-software delete:sprint:jira-software read:project:jira read:issue-details:jira read:jql:jira offline_access" : "READ WRITE ADMIN", false);
			}

			string responseAttributes = ConnectionStringParser.tE (settings.gk ("sensitiveresponseattributes"), "");
			// JSESSIONID is added after a comma to whatever each sensitive list already holds.
			settings.Iz ("sensitiveresponseattributes", responseAttributes + ",JSESSIONID");
			string urlParams = ConnectionStringParser.tE (settings.gk ("sensitiveurlparams"), "");
			settings.Iz ("sensitiveurlparams", urlParams + ",JSESSIONID");
			settings.Iz ("HTTPTestFile", connection.MM ("HTTPTestFile"));
			settings.Iz ("GenerateHTTPTestFile", connection.MM ("GenerateHTTPTestFile"));
			settings.Iz ("__SkipAccountHeader", connection.MM ("__SkipAccountHeader"));
			settings.Iz ("acceptLanguage", connection.MM ("acceptLanguage"));
			string metadataDescription = ConnectionStringParser.tE (connection.MM ("IncludeMetadataDescription"), "NONE");
			// IncludeMetadataDescription defaults to NONE. A value Un rejects against none and
			// Columns throws error 327683 quoting the raw connection value.
			check = ConnectionStringParser.Un (new string[]{ "none", "Columns" }, metadataDescription, true);
			if (!check) {
				throw JiraErrors.CreateError (327683, "'{0}' is an Invalid value for IncludeMetadataDescription property, accepted values are None and Columns.", new object[]{ connection.MM ("IncludeMetadataDescription") });
			}

			settings.Iz ("IncludeMetadataDescription", metadataDescription);
		}

		public static string NormalizeInstanceUrl (string url)
		{
			// When UU matches url against the chosen scheme, the text after the first "://" is
			// kept and the scheme is then put back in front.
			string scheme = ConnectionStringParser.UU (url, "", true) ? "http://" : "https://";
			string address = ConnectionStringParser.UU (url, scheme, true) ? StringSlicer.H (url, url.IndexOf ("://") + 3) : url;
			address = scheme + address;
			UrlParser parser;
			string domain, result;
			try {
				parser = new UrlParser (address);
				domain = parser.m ();
				// When the domain from UrlParser.m() satisfies Kp, the URL is rejected with code
				// 327683.
				bool check = !ConnectionStringParser.Kp (domain);
				if (!check) {
					throw JiraErrors.CreateError (327683, "The domain of the url cannot be null.", new object[0]);
				}

				address = parser.D ();
				// The pattern "/+$" matches the run of slashes at the end, e.g. the "//" in
				// "host/jira//".
				result = ConnectionStringParser.UJ (address, "/+$", "");
			} catch (BatchException) {
				throw;
			} catch (System.Exception ex) {
				throw JiraErrors.CreateException (ex, 327683, "Invalid or malformed instance URL.", new object[0]);
			}

			return result;
		}
	}
}
