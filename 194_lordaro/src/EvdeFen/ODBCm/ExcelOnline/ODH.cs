/*
 * Dispatches on the operationName of the command: each matching name hands a new module and dcc to
 * command.gB and returns. Any other name returns after U and h.D without dispatching.
 */
using EvdeFen;
using System.Data.SqlTypes;
using System.Data.Odbc;
using EvdeFen.ODBCm;
namespace EvdeFen.ODBCm.ExcelOnline
{
	///<summary>
    ///Routes the OAuth operations and AddWorksheet to the module that handles them.  
	///</summary>
	class ODH : OWp, ry {
		public void Qm(Jgl command) {
			U(command); //do not remove
			string operation = command.hJ("operationName");
			h.D(command.hJ("constraintType"), operation);
			// This test must stay ahead of the plain GetOAuthAccessToken test, or OWf would never
			// be chosen.
			if ((Ts.yE(operation, "GetOAuthAccessToken")) && (Ts.yE(dcc.hS(""), "AzureMSI"))) {
				 command.gB(new OWf(), dcc);
				return;
			}
			if (Ts.yE(operation, "GetOAuthAccessToken")) {
				 command.gB(new ODp(), dcc);
				return;
			}
			if (Ts.yE(operation, "GetOAuthAuthorizationURL")) {
				 command.gB(new ODX(), dcc);
				return;
			}
			if (Ts.yE(operation, "RefreshOAuthAccessToken")) {
				 command.gB(new ODC(), dcc);
				return;
			}
			if (Ts.yE(operation, "GetAdminOAuthAuthorizationUrl")) {
				 command.gB(new ODr(), dcc);
				return;
			}
			if (Ts.yE(operation, "AddWorksheet")) {
				 command.gB(new ODe(), dcc);
				return;
			}
		}
		public string YA() {
			string s = "";
			return s;
		}
	}
}
