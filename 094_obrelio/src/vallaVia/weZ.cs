/*
 * Produces the user authorization URL. sq builds a wfA from the input, and o sets "2.0" and the
 * dialog address and adds Scope and Auth_Type when they are given. The URL that wfP.r returns is
 * stored as the url output.
 */
namespace vallaVia {
	internal class weZ : RN {
		public string Hm() {
			wSS builder = new wSS();
			builder.jb("<rsb:info desc='Generate user authorization url.'>");
			builder.jb("<input name='Scope' desc='The specific permissions request from the user.'/>");
			builder.jb("<input name='Auth_Type' desc='An optional parameter to pass Facebook. Set the value to rerequest to request the same permissions again if the user declined some of them.'/>");
			builder.jb("<input name='client_id' required='true' desc='The client id.'/>");
			builder.jb("<input name='callback_url' desc='The callback URL.'/>");
			builder.jb("<input name='grant_type' values='Code,Implicit' default='Code' desc='Authorization grant type. Only available for OAUTH v2.0.'/>");
			builder.jb("<output name='url' desc='The URL used to be user authorization.'/>");
			builder.jb("</rsb:info>");
			
			string info = builder.ToString();
			return info;
		}

		public void sq(wMP input) {
			wfA oauth =
				wfA.Lh(input);

			input.Ns("url", o(oauth, input));
			input.Cj();
		}
		
		/// <summary>
		/// Facebook URL Builder.
		/// </summary>
		public static string o(wfA oauth, wMP input) {
			// These settings must be in place before wfP.r builds the URL. Scope and Auth_Type
			// enter the parameters only when their inputs pass the check.
			oauth.y("2.0");
			oauth.c("https://www.facebook.com/v2.2/dialog/oauth");

			if (!wIl.rm(input.Cd("Scope"))) {
				oauth.Cg().B("scope", input.Cd("Scope"));
			}
			if (!wIl.rm(input.Cd("Auth_Type"))) {
				oauth.Cg().B("auth_type", input.Cd("Auth_Type"));
			}
		
			string url = wfP.r(oauth, input, true);
			return url;
		}
	}
}
