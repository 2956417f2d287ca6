/*
 * Supplies the action that applies temporary credentials to a connection. MR leaves applicability
 * to TZS.V, jt returns CredentialsAction, and jq returns null, so there is no refresh action. The
 * action sets UseOriginalCredentials to true before TZS.J. It then calls TZS.Y unless the
 * connection's BypassTemporaryCreds value, which defaults to false, is true.
 */
using System.Security.Cryptography;
namespace frp230P {
	internal class TemporaryCredentialsAuthHandler : xao {
    	public Ld jt() {
      		Ld action;
      		action = new TemporaryCredentialsAuthHandler.CredentialsAction();
      		return action;
    	}
    	public Ld jq() {
      		Ld action;
      		action = null;
      		return action;
    	}
    	public bool MR(Ha connection) {
      		bool result;
      		result = TZS.V((pu) connection);
      		return result;
    	}

		public sealed class CredentialsAction : Ld {
    		public void Ki(ILZ context) {
      			pu connection;
      			TyB settings;
      			connection = (pu) context.qL("connection");
      			settings = context.Ag();
      			NW.gR(context.AR(), settings, false);
      			settings.jj("UseOriginalCredentials", "true");
      			TZS.J(settings, connection);
      			bool bypass;
      			bypass = connection.DZ("BypassTemporaryCreds", false);
      			bool flag;
      			flag = bypass;
      			if (!flag) {
        			TZS.Y(context, connection, settings);
      			}
    		}
    		public string Uq() {
      			string result;
      			result = null;
      			return result;
    		}
		}
	}
}
