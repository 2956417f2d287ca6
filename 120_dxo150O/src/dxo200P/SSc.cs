using System;

using System.Xml.Serialization;

using EvdeFen.Xero;

namespace dxo200P {
	class SSc : SSO, Sx, DD {
		private bool _CollectingIds;
		private OMl<string> _TenantIdCollection;
		private OMl<string> _TenantTypeCollection;
		private OMl<string> _ConnectionIdCollection;
		private string _TenantName;

		public string vH() {
			return "";
		}

		public void vM(RGR dxCom) {
			DN(dxCom);

			// Verify auth type
			if (Fe.hW(dxCom.wU("XeroAppAuthentication"), "OAUTH2") == false && Fe.hW(dxCom.wU("XeroAppAuthentication"), "PKCE") == false) { throw new vx("ListTenants", "Only OAUTH2 applications can retrieve tenant lists"); }
			string tenantId = dxCom.wU("TenantId");

			// Build request
			Rcx reqCpr = dxCom.DF();
			reqCpr.lx(dxCom.DS());
			De(reqCpr);

			RT creqHTTP = new RT(reqCpr);
			creqHTTP.wo("https://api.xero.com/connections");
			creqHTTP.g(h("https://api.xero.com/connections", "GET"));
			creqHTTP.m("application/json");
			RG conn = new RG(creqHTTP);
			RN respStream = new RN();
			conn.X(respStream);	

			// Send request
			try {
				conn.D();
			} catch (vx soe) {
				this.b = true;
				Y(dxCom, soe, respStream.h(), conn.b());
			} finally {
				conn.e();
			}

			// Pass results through XML handler for follow up steps
			string results = respStream.h();
			string respHeader = conn.H();

			// Traverse the response
			SN xDataHandler = new SN(dxCom);  // tabular schema
			((SI)xDataHandler).Y(respHeader);		   // parse the response header
			xDataHandler.u(this); // dynamic schema flag
			xDataHandler.B(true); //Collect values and make a tenantIds list 
			try {
				_TenantIdCollection = new OMl<string>();
				_TenantTypeCollection = new OMl<string>();
				_ConnectionIdCollection = new OMl<string>();
				_CollectingIds = true;
				xDataHandler.Y(results, "/");
			} catch (vx vex) {
				if (Fe.aY(vex).Contains("Unbalanced element tag") == true) {
					return;
				} else {
					throw vex;
				}
			}

			bool resolveTenantNames = Fe.hn(dxCom.wU("ResolveTenantNames"), true);
			bool resolveConnectionIds = Fe.hn(dxCom.wU("ResolveConnectionIds"), false);

			// For each tenantId, make the call and emit a row
			for (int i = 0; i < _TenantIdCollection.yw(); i++) {
				string tenantIdValue = _TenantIdCollection.xk(i);
				string tenantTypeValue = _TenantTypeCollection.xk(i);
				string connectionIdValue = _ConnectionIdCollection.xk(i);

				// Handle name resolution
				if (resolveTenantNames) {
					reqCpr = dxCom.DF();
					reqCpr.lx(dxCom.DS());
					De(reqCpr);

					creqHTTP = new RT(reqCpr);
					creqHTTP.wo("https://api.xero.com/api.xro/2.0/Organisations");
					creqHTTP.g(h("https://api.xero.com/connections", "GET"));
					creqHTTP.m("application/json");
					creqHTTP.o("Xero-tenant-id", tenantIdValue);
					conn = new RG(creqHTTP);
					respStream = new RN();
					conn.X(respStream);	

					// Send request
					try {
						conn.D();
					} catch (vx soe) {
						this.b = true;
						Y(dxCom, soe, respStream.h(), conn.b());
					} finally {
						conn.e();
					}

					// Pass results through XML handler for follow up steps
					results = respStream.h();
					respHeader = conn.H();

					// Traverse the response
					xDataHandler = new SN(dxCom);  // tabular schema
					((SI)xDataHandler).Y(respHeader);		   // parse the response header
					xDataHandler.u(this); // dynamic schema flag
					xDataHandler.B(true);
					try {
						_CollectingIds = false;
						xDataHandler.Y(results, "/Organisations");
					} catch (vx vex) {
						if (Fe.aY(vex).Contains("Unbalanced element tag") == true) {
							return;
						} else {
							throw vex;
						}
					}
				}

				Rcx xr = dxCom.DM();
				xr.la(false);
				xr.xI("tenantid", tenantIdValue);
				xr.xI("type", tenantTypeValue);
				if (resolveConnectionIds) {
					xr.xI("connectionid", connectionIdValue);
				}
				if (resolveTenantNames) {
					xr.xI("name", _TenantName);
				}
				xr.xI("isactive", tenantIdValue.Equals(tenantId) ? "true" : "false");

				dxCom.Dx();
			}
		}

		/* --------- Dynamic Schema Interface ------------ */
    
		public void OR(RGR e) {
			if (crp)  { base.OR(e); return; }
			if (_CollectingIds) {
				_TenantIdCollection.Add(e.DM().lS("tenantId"));  // we need the tenantId for additional lookups
				_TenantTypeCollection.Add(e.DM().lS("tenantType"));  // we need the tenantType for additional lookups
				_ConnectionIdCollection.Add(e.DM().lS("id"));  // we need the id for additional lookups
				return;
			}
			
			_TenantName = e.DM().lS("name");
		}
	}
}
