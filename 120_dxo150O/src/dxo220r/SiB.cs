/*
 * Lists the attachments of one record. After checking the API mode and the Table and ObjectId
 * inputs, it sends a URL of the form .../2.0/{Table}/{ObjectId}/Attachments/ and records
 * rate-limit headers through SiO.d whether or not the call failed. The XML reply is then parsed at
 * /Response/Attachments/Attachment, with this object handed to the parser so that fx runs for the
 * rows.
 */
namespace dxo220r {
	using acl220r;
	using ncq220r;
	using pir220r;

	internal class SiB : Snf, Jr,SY {
		public string Vq() {
			string a = "";
			return a;
		}
		public void lj(XWG context) {
			this.h(context);
			if (L != Xo.Online) {
				throw new BL("XeroOpsPostAttachment", "Attachments are only supported in the Accounting API.");
			}
			string table = nG.FT(context.mA("Table"), "");
			string objectId = nG.FT(context.mA("ObjectId"), "");
			if (nG.FR(table)) {
				throw new BL("XeroOpsListAttachments", "Table must be set.");
			}
			if (nG.FR(objectId)) {
				throw new BL("XeroOpsListAttachments", "ObjectId must be set.");
			}
			XAX headers = context.kq();
			headers.nt(context.kA());
			this.J(headers);
			// Table and ObjectId are concatenated without escaping, so each must already be a
			// valid URL path segment.
			string url = "https://api.xero.com/api.xro/2.0/"+table+"/"+objectId+"/Attachments/";
			SX request = new SX(headers);
			request.on(url);
			request.dr(this.E());
			request.M("application/xml");
			this.p(request,"ListAttachments",true);
			Xk client = new Xk(request);
			XE response = new XE();
			client.U(response);
			try {
				client.K();
			} catch(BL ex) {
				this.y = true;
				this.U(context, ex, response, client.w());
			} finally {
				SiO.d(context, client.w());
				client.o();
			}
			OC parser = new OC(context);
			parser.d(client.c());
			parser.N(this);
			parser.W(response.p(),null,"/Response/Attachments/Attachment",true);
		}
		public void ff(DCO<XAX> rows) {
		}
		public void fx(XWG context) {
			XAX row = context.kB();
			row.nC("");
			row.nC("_*");
			row.nC("operation");
			context.kI();
		}
	}
}
