/*
 * Fills the adapter properties for authenticated calls from the internal properties and manages
 * the OAuth access token kept among them. SetManagedSecurity copies selected settings across and
 * chooses between configured and built-in client credentials. When doOAuth is set and no usable
 * token is held, it runs FacebookOAuth.Authorize and persists the token and expiry under _persist_
 * attributes. The other helpers read those attributes or resolve target, search terms, page
 * authentication and the default limit.
 */
using System;
using System.Text;

using rsFacebookService;
using SupportClasses;

namespace rsFacebookService
{
	using System;
	using System.Security.Permissions;
	
	
	internal sealed class OAuthHelper { 	
		
		private OAuthHelper() {}

		public static void SetManagedSecurity(WebServiceContext context, DataAdapter internalProps, DataAdapter adapterprops, bool doOAuth )
		{
			// Runs first, so the later SetAttr calls overwrite whatever it put under the same
			// names.
			Utils.FixAdapterProperty(adapterprops, internalProps);
		
			if ( !Utils.IsNullOrEmpty( internalProps.GetAttr( "UseManagedSecurityAPI" ) ) )
			{
				adapterprops.SetAttr("UseManagedSecurityAPI", internalProps.GetAttr("UseManagedSecurityAPI"));
			}
			
			if ( !Utils.IsNullOrEmpty( internalProps.GetAttr( "Version" ) ) )
			{
				adapterprops.SetAttr("Version", internalProps.GetAttr("Version"));
			}
			
			//Override with the internal version if there is one.
			if ( !Utils.IsNullOrEmpty( internalProps.GetAttr( "OAuthAccessToken" ) ) )
			{
				// A configured OAuthAccessToken always replaces AccessToken, whereas callback_url
				// below is only filled in when the adapter has none.
				adapterprops.SetAttr("AccessToken", internalProps.GetAttr("OAuthAccessToken"));
			}
						
			//URI linked properties
			if ( !Utils.IsNullOrEmpty( internalProps.GetAttr( "OAuthCallbackURL" ) ) 
				 && Utils.IsNullOrEmpty( adapterprops.GetAttr( "callback_url" ) ) )
			{
				adapterprops.SetAttr("callback_url", internalProps.GetAttr("OAuthCallbackURL"));
			}
			
			string clientScrKey = "CLIENT_SECRET_PLACEHOLDER";
			byte[] arr = Encoding.UTF8.GetBytes("KEY_PLACEHOLDER");
			string clientId = "CLIENT_ID_PLACEHOLDER";
			string clientSecret = null;

			try
			{
				// The built-in client secret is derived on every call, even when configured
				// credentials replace it; any failure aborts with a WebServiceException whose code
				// is empty.
				clientSecret = Utils.Decode(Cipher.Decrypt(Utils.Decode(arr), clientScrKey));

			}
			catch ( System.Exception e )
			{
				throw new WebServiceException("", Utils.ErrMsg(e) );
			}


			if ( !Utils.IsNullOrEmpty( internalProps.GetAttr( "OAuthClientId" ) ) )
			{
				adapterprops.SetAttr("client_id", internalProps.GetAttr("OAuthClientId"));
			}
			if ( !Utils.IsNullOrEmpty( internalProps.GetAttr( "OAuthClientSecret" ) ) )
			{
				adapterprops.SetAttr("client_secret", internalProps.GetAttr("OAuthClientSecret"));
			}
			
			if ( !Utils.IsNullOrEmpty( internalProps.GetAttr( "OAuthLaunchBrowserCmd" ) ) )
			{
				adapterprops.SetAttr("launch_browser_cmd", internalProps.GetAttr("OAuthLaunchBrowserCmd"));
			}
			
			//Use the built-in client when no client of its own is configured.
			if ( ( Utils.IsNullOrEmpty( internalProps.GetAttr( "OAuthClientId" ) ) 
				   && Utils.IsNullOrEmpty( internalProps.GetAttr( "OAuthClientSecret" ) ) ) 
				   || "CLIENT_ID_PLACEHOLDER".Equals( internalProps.GetAttr( "OAuthClientId" ) ) )
			{
				// Applies when neither OAuthClientId nor OAuthClientSecret is configured, or when
				// OAuthClientId equals the built-in id, and overwrites any client_id and
				// client_secret copied above.
				adapterprops.SetAttr("client_id", clientId);
				adapterprops.SetAttr("client_secret", clientSecret);
			}
					
			
			if ( doOAuth )
			{
				// A configured OAuthAccessToken takes precedence over the persisted one.
				string accessToken = GetAccessToken(internalProps);

				// Authorization is skipped when a token exists and its state is "new" or "na", or
				// when only one of OAuthClientId and OAuthClientSecret is configured and client_id
				// is not the built-in id. Example: a token with 10 minutes left is "old", so
				// Authorize runs.
				if ( !( ( !Utils.IsNullOrEmpty( accessToken ) && !GetExpirationRefresh( internalProps ).Equals( "old" ) )
					|| ( ( Utils.IsNullOrEmpty( internalProps.GetAttr( "OAuthClientId" ) )
						   || Utils.IsNullOrEmpty( internalProps.GetAttr( "OAuthClientSecret" ) ) )
						 && !adapterprops.GetAttr( "client_id" ).Equals( "CLIENT_ID_PLACEHOLDER" ) ) ) )
				{
					FacebookOAuth oauth = new FacebookOAuth();
					string[] result = oauth.Authorize( context, adapterprops, internalProps );
					// Only a two-element result, token then expiry, is persisted; any other result
					// leaves the earlier token, possibly empty, in place.
					if ( result.Length == 2 )
					{
						accessToken = result[0];
						internalProps.SetAttr("_persist_oauthexpiresin", result[1]);
						internalProps.SetAttr("_persist_oauthaccesstoken", accessToken);
					}
				}
				// Stored under "accesstoken", a different key from the "AccessToken" set earlier.
				adapterprops.SetAttr("accesstoken", accessToken);
			}

			if ( !Utils.IsNullOrEmpty( internalProps.GetAttr( "Target" ) ) )
			{
				adapterprops.SetAttr("Target", internalProps.GetAttr("Target"));
			}

			if ( !Utils.IsNullOrEmpty( internalProps.GetAttr( "SearchTerms" ) ) )
			{
				adapterprops.SetAttr("SearchTerms", internalProps.GetAttr("SearchTerms"));
			}

			if ( !Utils.IsNullOrEmpty( internalProps.GetAttr( "httptestfile" ) ) )
			{
				adapterprops.SetAttr("__httptestfile", internalProps.GetAttr("httptestfile"));
			}
		}

		/// <summary>
		/// A non-empty context value wins over the configured SearchTerms; with neither, the result
		/// is "", not null. GetTarget follows the same order.
		/// </summary>
		public static string GetSearchTerms(WebServiceContext context, DataAdapter internalProps)
		{
			string searchTerms = "";
			if ( !Utils.IsNullOrEmpty( context.GetValue( "SearchTerms" ) ) )
			{
				searchTerms = context.GetValue("SearchTerms");
			}
			else if ( !Utils.IsNullOrEmpty( internalProps.GetAttr( "SearchTerms" ) ) )
			{
				searchTerms = internalProps.GetAttr("SearchTerms");
			}
			return searchTerms;
		}

		public static string GetTarget(WebServiceContext context, DataAdapter internalProps)
		{
			string target = "";
			if ( !Utils.IsNullOrEmpty( context.GetValue( "Target" ) ) )
			{
				target = context.GetValue("Target");
			}
			else if ( !Utils.IsNullOrEmpty( internalProps.GetAttr( "Target" ) ) )
			{
				target = internalProps.GetAttr("Target");
			}
			return target;
		}

		public static string GetAccessToken(DataAdapter internalProps)
		{
			string accessToken = "";
			if ( !Utils.IsNullOrEmpty( internalProps.GetAttr( "OAuthAccessToken" ) ) )
			{
				accessToken = internalProps.GetAttr("OAuthAccessToken");
			}
			else if ( !Utils.IsNullOrEmpty( internalProps.GetAttr( "_persist_oauthaccesstoken" ) ) )
			{
				accessToken = internalProps.GetAttr("_persist_oauthaccesstoken");
			}
			return accessToken;
		}

		public static void ClearAccessToken(DataAdapter internalProps)
		{
			// Only the persisted token is cleared; a configured OAuthAccessToken still makes
			// GetAccessToken return a token.
			internalProps.SetAttr("_persist_oauthaccesstoken", "");
		}

		public static string GetExpirationRefresh(DataAdapter internalProps)
		{
			string state = "na";
			if ( !Utils.IsNullOrEmpty( internalProps.GetAttr( "_persist_oauthexpiresin" ) ) )
			{
				// The stored expiry is treated as milliseconds and now as DateTime.Now ticks
				// divided by 10000, both reduced to whole minutes; more than 30 minutes apart
				// gives "new", otherwise "old". A missing value gives "na", and a non-numeric one
				// makes long.Parse throw.
				long expiresIn = long.Parse(internalProps.GetAttr("_persist_oauthexpiresin"));
				long expiresMinutes = expiresIn / 1000L / 60L;
				long nowMillis = DateTime.Now.Ticks / 10000L;
				long nowMinutes = nowMillis / 1000L / 60L;
				if ( expiresMinutes - nowMinutes > 30L )
					state = "new";
				else
					state = "old";
			}
			return state;
		}

		public static string GetPageTokenExpiration(DataAdapter internalProps)
		{
			string state = "old";
			if ( !Utils.IsNullOrEmpty( internalProps.GetAttr( "_persist_page_access_token_expires" ) ) )
			{
				long expires = long.Parse(internalProps.GetAttr("_persist_page_access_token_expires"));
				// Minutes since the Unix epoch from UtcNow; the stored expiry counts as "new" only
				// when it exceeds this by more than 5 minutes, and a missing value gives "old".
				long nowMinutes = (long)TimeSpan.FromTicks(DateTime.UtcNow.Ticks - new DateTime(1970, 1, 1).Ticks).TotalMinutes;
				if ( expires - nowMinutes > 5L )
					state = "new";
				else
					state = "old";
			}
			return state;
		}

		protected internal static bool IsAuthenticateAsPage(DataAdapter internalProps)
		{
			bool asPage = false;
			string page = internalProps.GetAttr("AuthenticateAsPage");
			// Any non-empty AuthenticateAsPage value turns on page authentication.
			if ( !Utils.IsNullOrEmpty( page ) )
			{
				asPage = true;
			}
			return asPage;
		}

		protected internal static void SetPageAccessToken(WebServiceContext context, DataAdapter internalProps, DataAdapter adapterprops)
		{
			string page = internalProps.GetAttr("AuthenticateAsPage");
			FacebookOAuth oauth = new FacebookOAuth();
			string pageToken = oauth.GetPageAccessToken(context, adapterprops, page);
			adapterprops.SetAttr("AccessToken", pageToken);
		}

		protected internal static int GetDefaultLimit(DataAdapter internalProps)
		{
			// 200 unless DefaultLimit is configured, in which case Utils.ToInt converts the
			// configured text.
			int limit = 200;
			if ( !Utils.IsNullOrEmpty( internalProps.GetAttr( "DefaultLimit" ) ) )
			{
				limit = Utils.ToInt(internalProps.GetAttr("DefaultLimit"));
			}
			return limit;
		}
	}
}
