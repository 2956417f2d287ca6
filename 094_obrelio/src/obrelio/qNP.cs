/*
 * Produces a Facebook OAuth 2.0 authorization address. dC gets a qdu from the arguments through
 * qdu.Qj. X sets version 2.0 and the dialog endpoint, adds optional scope and auth_type
 * parameters, and builds the address with qdW.D. dC stores that address as the url output and then
 * calls jf. RV describes the inputs and that one output.
 */
#pragma warning disable 169,219
#pragma warning disable 1591


namespace obrelio {
	/// <summary> Generates the user authorization URL. </summary>
	internal class qNP : oH {
	    #region Public Methods

		public string RV() {
			qcA info = new qcA();
			info.fl(@"<rsb:info desc='Generate user authorization url.'>");
			info.fl(@"<input name='Scope' desc='The specific permissions request from the user.'/>");
			info.fl(@"<input name='Auth_Type' desc='An optional parameter to pass Facebook. Set the value to rerequest to request the same permissions again if the user declined some of them.'/>");

			info.fl(@"<input name='client_id' required='true' desc='The client id.'/>");
			info.fl(@"<input name='callback_url' desc='The callback URL.'/>");
			info.fl(@"<input name='grant_type' values='Code,Implicit' default='Code' desc='Authorization grant type. Only available for OAUTH v2.0.'/>");

			info.fl(@"<output name='url' desc='The URL used to be user authorization.'/>");
			info.fl(@"</rsb:info>");
			return info.ToString();
		}

		public void dC(qWW arg) {
			qdu oauth = qdu.Qj(arg);
			// The url output is written through Hd before jf is called.
			arg.Hd("url", X(oauth, arg));
			arg.jf();
		}
		#endregion

		#region Helper Methods

		public static string X(qdu oauth, qWW arg) {
			// Version and endpoint are set before qdW.D builds the address. Scope and auth_type
			// are added through lj only when their inputs fail the qrM.lx test.
			oauth.s("2.0");
			oauth.G("https://www.facebook.com/v2.2/dialog/oauth");
            if (!qrM.lx(arg.jg("Scope"))) {
                oauth.lj().i("scope", arg.jg("Scope"));
            }
			if (!qrM.lx(arg.jg("Auth_Type"))) {
				oauth.lj().i("auth_type", arg.jg("Auth_Type"));
			}

			string url = qdW.D(oauth, arg, true);
			return url;
		}
	    #endregion
    }
}
