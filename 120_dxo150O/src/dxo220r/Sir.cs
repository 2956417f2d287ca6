/*
 * Lists the tenants the current token can reach. One GET to the connections endpoint is parsed
 * with this object as the row hook, so fx fills three parallel lists of tenant id, type and
 * connection id. Each tenant may then get a second request to Organisations, sent with its
 * Xero-tenant-id header, to read its name. One row per tenant is output, with isactive set when
 * its id equals the TenantId input.
 */
namespace dxo220r {
	using ncq220r;
	using pir220r;
	using System;

	internal class Sir : Snf, Su, Jr {
		/// <summary>
		/// Tells fx which reply is being parsed: true for the connections list, false for an
		/// Organisations reply.
		/// </summary>
		private bool readingConnections;
		private DCO<string> tenantIds;
		/// <summary>
		/// These lists are index-aligned with tenantIds: entry n of each comes from the same
		/// connection element.
		/// </summary>
		private DCO<string> tenantTypes, connectionIds;
		private string tenantName;
		public string Vq() {
			string a = "";
			return a;
		}
		public void lj(XWG context) {
			this.h(context);
			string activeTenantId = context.mA("TenantId");
			XAX headers = context.kq();
			headers.nt(context.kA());
			this.J(headers);
			SX request = new SX(headers);
			request.on("https://api.xero.com/connections");
			request.dr(this.E());
			request.M("application/json");
			Xk client = new Xk(request);
			XE response = new XE();
			client.U(response);
			try {
				client.K();
			} catch(BL ex) {
				this.y = true;
				this.U(context, ex, response, client.w());
			} finally {
				client.o();
			}
			string body = response.p();
			string contentType = client.c();
			SE parser = new SE(context);
			parser.i(contentType);
			parser.J(this);
			parser.g(true);
			try {
				this.tenantIds = new DCO<string>();
				tenantTypes = new DCO<string>();
				connectionIds = new DCO<string>();
				this.readingConnections = true;
				parser.d(body, "/");
			} catch(BL ex) {
				// If the parser's message contains "Unbalanced element tag", the method returns
				// with no rows output; any other BL is rethrown.
				if(nG.BE(ex).Contains("Unbalanced element tag")) {
					return;
				}
				throw ex;
			}
			bool resolveNames = nG.Fd(context.mA("ResolveTenantNames"),true);
			bool resolveConnectionIds = nG.Fd(context.mA("ResolveConnectionIds"),false);
			for(int index = 0; index < this.tenantIds.Ck(); index++) {
				string tenantId = this.tenantIds.Ge(index);
				string tenantType = tenantTypes.Ge(index);
				string connectionId = connectionIds.Ge(index);
				if (resolveNames) {
					headers = context.kq();
					headers.nt(context.kA());
					this.J(headers);
					request = new SX(headers);
					request.on("https://api.xero.com/api.xro/2.0/Organisations");
					request.dr(this.E());
					request.M("application/json");
					request.o("Xero-tenant-id", tenantId);
					client = new Xk(request);
					response = new XE();
					client.U(response);
					try {
						client.K();
					} catch(BL ex) {
						this.y = true;
						this.U(context, ex, response, client.w());
					} finally {
						// Only the Organisations calls record rate-limit headers through SiO.d;
						// the connections call above does not.
						SiO.d(context, client.w());
						client.o();
					}
					body = response.p();
					contentType = client.c();
					parser = new SE(context);
					parser.i(contentType);
					parser.J(this);
					parser.g(true);
					try {
						this.readingConnections = false;
						parser.d(body, "/Organisations");
					} catch(BL ex) {
						if(nG.BE(ex).Contains("Unbalanced element tag")) {
							return;
						}
						throw ex;
					}
				}
				XAX row = context.kB();
				row.ne(false);
				row.GV("tenantid", tenantId);
				row.GV("type", tenantType);
				if (resolveConnectionIds) {
					row.GV("connectionid", connectionId);
				}
				if (resolveNames) {
					row.GV("name", tenantName);
				}
				// string.Equals returns false for a null argument, so with no TenantId input every
				// row is "false".
				row.GV("isactive", tenantId.Equals(activeTenantId) ? "true" : "false");
				context.kI();
			}
		}
		public void fx(XWG context) {
			if(this.F) {
				base.fx(context);
			} else{
				if(this.readingConnections) {
					this.tenantIds.Add(context.kB().nS("tenantId"));
					this.tenantTypes.Add(context.kB().nS("tenantType"));
					this.connectionIds.Add(context.kB().nS("id"));
				} else{
					// tenantName is overwritten by each Organisations parse and read right after
					// it for that tenant's row.
					this.tenantName = context.kB().nS("name");
				}
			}
		}
	}
}
