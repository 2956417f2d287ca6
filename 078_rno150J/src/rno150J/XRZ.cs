/*
 * Fills the XRS settings from the step input and sends requests to the service. The constructor
 * copies the client credentials, callback and log settings, sets the token and authorization
 * endpoints, and, outside APP mode, also copies the token, secret and verifier. G builds the query
 * string, attaches it or a body according to the verb, and returns the reply text.
 */
using System;

namespace rno150J {
    class XRZ : XRS {
        internal XqY e;

        internal XRZ(XqY i) {
            e = i;
            nc(i);
            this.K(i.Bg("oauth_client_id"));
            E(i.Bg("oauth_client_secret"));
            y("https://oauth.intuit.com/oauth/v1/get_access_token");
            // auth_url replaces the default authorization endpoint only when it is non-empty.
            if (!XUG.DB(i.Bg("auth_url"))) {
                D(i.Bg("auth_url"));
            } else {
                D("https://appcenter.intuit.com/Connect/Begin");
            }
            T("https://oauth.intuit.com/oauth/v1/get_request_token");
            z(i.Bg("callbackurl"));
            // authmode defaults to Web through XUG.Ci and is upper-cased before the comparison, so
            // app or App also skip the token, secret and verifier inputs, leaving those fields
            // empty.
            string tmp = XUG.Ci(i.Bg("authmode"), "Web").ToUpper();

            if (!tmp.Equals("APP")) {
                ay(i.Bg("token"));
                aT(i.Bg("secret_key"));
                c(i.Bg("verifier"));
            }
            nT(i.Bg("logfile"));
            nD(i.Bg("verbosity"));
        }

        public string G(XYH s, string strTransferType, string url, XFA parameters, string qbedition, string inputBody) {
			s.c("UsePlatformSecurityAPI=true");
			s.c("UserAgent=MelmeTro Data Provider Engine - www.melmetro.example");
            string contenttype = "application/xml";
            s.T(contenttype);
            // Get the parameter string
            string paramstr = "";
            // Each pair is written as key=value followed by '&'. For example, entries account 5
            // and sort_order ascend produce account=5& and sort_order=ascend& before XFY.p is
            // applied with the bound sb.j() - 1.
            if( parameters != null && parameters.c() != 0 ) {
                XOW sb = new XOW();
                foreach( System.Collections.DictionaryEntry de in parameters ) {
                    sb.CB( de.Key.ToString() + "=" );
                    sb.CB( de.Value.ToString() );
                    sb.CB( "&" );
                }
                paramstr = XFY.p( sb, 0, sb.j() - 1 );
            }

			// The verb is upper-cased, so get and GET behave alike. A verb other than GET or POST
			// sends nothing, and the method returns an empty string.
			strTransferType = strTransferType.ToUpper();
			string response = "";
            
			if( strTransferType.Equals("GET") ) {
				url += (paramstr.Length > 0 ? "?" + paramstr : "");
			} else if( strTransferType.Equals("POST") ) {
				s.i(inputBody);
			}

            // XYF.K receives the URL after the query string has been appended, so the value passed
            // to s.j is derived from the full request URL.
            string tmp = XYF.K(this, strTransferType, url);
			s.j( tmp );
			if( strTransferType.Equals("GET") ) {
				response = s.b( url );
			} else if( strTransferType.Equals("POST") ) {
				response = s.N( url );
			}
		
			return response;
        }
    }
}
