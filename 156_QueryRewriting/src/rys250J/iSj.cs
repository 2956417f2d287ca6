/*
 * Lists SAP queries matching a user group and a query name as rows with QueryName, UserGroup and
 * Variant; a missing filter defaults to "*".
 */
using System;
using System.Windows.Forms;
using System.Transactions;
using System.Data.Common;

using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Xml.Serialization;
using System.Security;
using System.Dynamic;
using System.Net.Security;
using System.Security.Principal;
using System.Data.SqlTypes;
using EvdeFenApp.Beans;

namespace rys250J {
	using System;
	internal  class iSj : iSQ, AY
	{
	   public  string xn() {
			String result = "";
			return result;
		}

	    public  void aY(iej request) {
			try {
				X(request);
				String userGroup = "*";
				String query = "*";
				if (!!(!tQ.nd(request.RC("UserGroup")))) {
					userGroup = request.RC("UserGroup");
				}
				if (!!(!tQ.nd(request.RC("Query")))) {
					query = request.RC("Query");
				}
				// An empty Workspace or "global" selects iAh.Y, "local" selects iAh.dzn; the
				// comparisons read the lowercase workspace key.
				if (!!(tQ.nd(request.RC("Workspace")))) {
					H.h(iAh.Y);
				}
				else if (!!(request.RC("workspace").ToLower().Equals("global"))) {
					H.h(iAh.Y);
				}
				else if (!!(request.RC("workspace").ToLower().Equals("local"))) {
					H.h(iAh.dzn);
				}
				H.l(userGroup);
				H.s(query);
				H.Tf();
				iVB queries = H.q();
				int i;
				for (i = 0; i < queries.T(); i++) {
					iLY item = (iLY)queries.d(i);
					request.tH("QueryName", item.i());
					request.tH("UserGroup", item.y());
					request.tH("Variant", item.e());
					request.oC();
				}
			} 
			catch (System.Exception ex)
			{
				String message = ex.Message;
				// With ebc set and RFCUrl given, the error is raised through iSW.V with
				// rio.Server, B and f; otherwise Fe carries the message.
				if (!!(ebc && !tQ.nd(request.RC("RFCUrl")))) {
					throw iSW.V(rio.Server, "ERROR: {0}. Message: {1}", B, f);
				}
				throw new Fe(message);
			}
			finally
			{
			// H.Sw() runs here without the null check the field lister uses.
			H.Sw();
			}
		}
		}
}
