/*
 * Sends one request to the "Currencies" URL with its "{ID}" placeholder removed and no response
 * reader. Failures are reported through n and rethrown as EvT.
 */
using System;
using EvdeFen.ODBCm.Workday;
using EvdeFen.ODBCm.Workday.a;

namespace jwo230I {
	internal class DlS: DNN, bP {
		
		public void xw(fbM execution) {
			jw(execution);
			
			fIq info = lP.s(this.A, this.A.Ao(), "REST", "Currencies", true, true);
			string url = DNN.S(b, i, info);
			string requestUrl = url.Replace("{ID}", "");
			
			Dc request = e(requestUrl);
			VELRIVIA client = new VELRIVIA(request, null);
			
			try {
				client.H();
			}
			catch(wv ex) {
				n(client, ex);
				throw new EvT(Hw.ta(ex));
			}

		}
		
		public string PB() {
			string result = "";
			return result;
		}
		
	}
}
