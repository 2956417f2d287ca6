/*
 * Provides token actions for connections that use the two Cognito schemes. MR decides whether the
 * handler applies; jt yields an action that obtains tokens and jq one built with refresh set.
 * Either action runs a TZx client on the connection and stores the access, id and refresh tokens
 * on the connection. It then reports the expiry and one combined token string through
 * context.Ay(), and calls context.AW() last.
 */
using System;
using System.Security.Cryptography;
namespace frp230P {
	internal class CognitoAuthHandler : xao {
    	public Ld jt() {
      		Ld action;
      		action = new CognitoAuthHandler.TokenAction();
      		return action;
    	}
    	public Ld jq() {
      		Ld action;
      		action = new CognitoAuthHandler.TokenAction(true);
      		return action;
    	}
    	/// <summary>
    	/// Applicability is decided by handing both scheme names and connection.HR("") to NW.uY.
    	/// </summary>
    	public bool MR(Ha connection) {
      		string[] schemes;
      		bool result;
      		schemes = new String[] {
        		"AwsCognitoBasic", "AwsCognitoSrp"
      		};
      		result = NW.uY(schemes, connection.HR(""));
      		return result;
    	}
  		sealed class TokenAction : Ld {
    		/// <summary>
    		/// Picks the client call in Ki: true runs client.w(), false runs client.G().
    		/// </summary>
    		readonly bool refresh;
    		public TokenAction() {
      			refresh = false;
    		}
    		public TokenAction(bool refresh) {
      			this.refresh = refresh;
    		}
    		public void Ki(ILZ context) {
      			pu connection;
      			TZx client;
      			bool flag;
      			string format, accessToken, idToken;
      			connection = (pu) context.qL("connection");
      			client = new TZx(connection);
      			flag = !refresh;
      			if (!flag) {
        			client.w();
      			} else {
        			client.G();
      			}
      			connection.Dv("_accessToken", client.B());
      			connection.Dv("_idToken", client.GG());
      			connection.Dv("_refreshToken", client.Gm());
      			context.Ay().jj("credentialsexpiresin", client.Gf());
      			format = "_accessToken={0};_idToken={1};_refreshToken={2};";
      			accessToken = client.B();
      			idToken = client.GG();
      			string refreshToken;
      			string[] tokens;
      			refreshToken = client.Gm();
      			tokens = new String[] {
        			accessToken, idToken, refreshToken
      			};
      			// The combined value holds all three tokens in the shape of format. context.AW()
      			// runs only after the connection and both context values are set.
      			context.Ay().jj("credentialstoken", NW.xu(format, tokens));
      			context.AW();
    		}
    		public string Uq() {
      			string result;
      			result = null;
      			return result;
    		}
  		}
	}
}
