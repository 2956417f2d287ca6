/*
 * Builds bearer-token Dropbox HTTP requests from WPX settings, and looks up, caches and returns
 * the team namespace id used when team resources are included.
 */
namespace rxo200P
{
	internal sealed class WTj
	{
		/// <summary>
		/// Private, so the class is used only through its static methods.
		/// </summary>
		private WTj ()
		{
		}
		
		public static Wi t (WPX settings, bool download)
		{
			Wi http = new Wi (settings.p ());
			
			// Read token
			string token = settings.U("token");
			if (token == null)
			{
				throw new HB ("500", 
					"You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
			}
			http.k ("Bearer " + token);
			
			// set http headers differently, based on the usage (download or listing)
			if (download)
			{
				// Downloads go to the content endpoint with Ap set to 10000000, while listing
				// requests only get a JSON type through ld and take their URL from the caller.
				http.Ap (10000000);
				http.Av ("https://content.dropboxapi.com/2/files/download");
			} else {
				http.ld ("application/json");
			}
			
			// The error tag path and the error summary path are registered with lj under the keys
			// errorcodepath and errormessagepath.
			iii<string, string[]> errorPaths = new iii<string, string[]> ();
			errorPaths.d("errorcodepath", new string[] { "/json/error/path/.tag" });
	        errorPaths.d("errormessagepath", new string[] { "/json/error_summary" });
	        http.lj(errorPaths);
	        
			bool teamResources = LF.Cf(settings.U("IncludeTeamResources"), false);
			if (teamResources)
			{
				http.l ("Dropbox-API-Path-Root", 
					"{\".tag\": \"namespace_id\", \"namespace_id\": \"" + F(settings) + "\"}");
			}
		
			return http;
		}
		
		public static string F (WPX settings)
		{
			bool fetch;
			
			iVj context = settings.n ();
			Bg connection = (Bg) context.bf ("connection");
			string namespaceId = (string) Wyg.J (connection.mJ (), "TeamNamespaceID");
			
			// don't have the team namespace id yet? Obtain it...
			fetch = LF.Sk(namespaceId) && !LF.Sk (settings.U("token"));
			// The id is cached in the connection properties under TeamNamespaceID, so only the
			// first call that needs it makes the account request; with no token and no cached id,
			// the empty value is returned unchanged.
			if (fetch)
			{
				Wi http = new Wi (settings.p ());
				http.Av ("https://api.dropboxapi.com/2/users/get_current_account");
				http.k ("Bearer " + settings.U ("token"));
				http.ld ("");
				
				iN client = new iN ();
				string response = client.m (new iP(http), "POST");
				
				Wg parser = new Wg (settings.n ());
				parser.t((iPF) null, "/json/root_info", true);
				parser.r (response);
				ked<iBq> rows = parser.T ();
				
				// Fails when the response yields no row at /json/root_info or that row lacks
				// root_namespace_id.
				fetch = (rows.EL() == 0 || LF.Sk(rows.GD(0).bP("root_namespace_id")));
				if (fetch)
				{
					throw new HB ("500", "Unable to obtain team namespace id!");
				}
				
				namespaceId = rows.GD(0).bP("root_namespace_id");
				Wyg.m (connection.mJ (), "TeamNamespaceID", namespaceId);
			}
			
			string result = namespaceId;
			return result;
		}
	}
}
