/*
 * Runs the operation named by the request's operationname value. dw sets W and J from the request,
 * clears Q, hands E.f of the name to Gn with this object as callback, and then calls C. Items
 * passed to dA are kept in Q as pxR rows, and C then copies them one by one onto new targets from
 * W.OA().
 */
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Security.Cryptography;
using rn2aw85u;
using t5l3541k;
using stx0;

namespace rno150y {
	/// <summary>
	/// quickbooksonlineadoOnlineExecuteProc
	/// </summary>
  class pEi : pWs, Rs, Wv {
		public void dw(pxk request) {
			W = request;
			J = request.OO();
			pWy.h(request, J);
			// token and secret_key on J are set to empty strings before the call, so Gn receives
			// them blanked.
			J.SetAttr("token", "");
			J.SetAttr("secret_key", "");
			pon.fp(request.OX(), J, false);
			string operationName = request.Om("operationname");
			Q.Clear();
			((pxj) request).Gn(E.f(operationName), J, this);
			C();
		}

		public void C() {
			for (int i = 0; i < Q.Y(); i++) {
				pxR source = (pxR) Q.E(i);
				pxR target = ((pkA) W.OA()).f();
				target.U(source.Or());
				W.Oc();
			}
		}

		public string AG() {
			pTQ info = new pTQ();
			info.cT("<rsb:info                     desc='Executes a stored procedure.'>");
			info.cT("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
			info.cT("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.cT("<output name='id'             desc='Id of the returned entity.' />");
			info.cT("<output name='*'              desc='Entities may be returned with many values.' />");
			info.cT("</rsb:info>");
			string result = info.ToString();
			return result;
		}

		public void dA(pkn item) {
			pxR row = ((pkA) item).f();
			Q.Add(row);
		}
	}
}
