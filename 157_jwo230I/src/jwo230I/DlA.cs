/*
 * Performs an update. Depending on the "other:parentTable" setting, it either hands the work to a
 * DNj handler or builds the request with Dlf, fills a JSON body and sends it through VELRIVIA
 * using the configured update method.
 */
using System;
using EvdeFen.ODBCm.Workday;
using EvdeFen.ODBCm.Workday.a;

namespace jwo230I {
	internal class DlA: DNN, bP, Yj {
		
		public void xw(fbM execution) {
			
			jw(execution);
			
			ERv context = this.k.a();
			U(context);

			if (!Hw.Fe(dqg.Lr("other:parentTable"))) {
				DNj childHandler = new DNj();
				childHandler.H(execution, context, dqg, this.C);
			}else {
			
				Dlf builder = new Dlf(b, i, context, dqg, C);
				builder.U(A.AP("PreferredDateFormats"));
				builder.H();
				builder.b(dwm, w);
				
				string updateMethod = dqg.Lr("other:updateMethod");
				DNz body;
				// For PUT, the body starts from the existing record fetched first. Any other
				// method starts from an empty DNz.
				if (updateMethod.Equals("PUT")) {
					DNK existing = y(builder.wG(), false);
					// If no existing record is found, nothing is sent.
					if (existing == null) return;
					body = existing.U();
					y(body);
				}else {
					body = DNz.J();
				}
				
				DlY parser = new DlY(execution);
				parser.Q(this);
				
				parser.uh(builder.n());
				parser.M(false);
				
				parser.H("/json");
				
				Dc request = e(builder.X());
				request.Fs("application/json");

				VELRIVIA client = new VELRIVIA(request, parser);
				
				builder.n(body, body.t());
				
				client.I(body.ToString());
				
				try {
					client.t(updateMethod);
				}
				catch(wv ex) {
					n(client, ex);
					execution.FE("@affectedrows", "0");
					execution.jL();
				}
			}
			

		}
		
		public void uT(fbM execution) {
			X();
		}
		
		public string PB() {
			string result = "";
			return result;
		}
		
	}
}
