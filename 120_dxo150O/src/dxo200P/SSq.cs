using System.Xml.Serialization;

using EvdeFen.Xero;

namespace dxo200P {
	class SSq : SSO, DD, SF {
		public string vH() {
			return "";
		}

		public void vM(RGR dxCom) {
			DN(dxCom);
			
			if (j != SSO.Rw.crN) { throw new vx("XeroOpsPostAttachment", "Attachments are only supported in the Accounting API."); }

			string Table = "";
			string ObjectId = "";

			Table = Fe.hD(dxCom.wU("Table"), "");
			ObjectId = Fe.hD(dxCom.wU("ObjectId"), "");
			if (Fe.Dq(Table)) { throw new vx("XeroOpsListAttachments", "Table must be set."); }
			if (Fe.Dq(ObjectId)) { throw new vx("XeroOpsListAttachments", "ObjectId must be set."); }

			// Build the HTTP request we're going to perform 
			Rcx reqCpr = dxCom.DF();
			reqCpr.lx(dxCom.DS());
			De(reqCpr);

			string requestUrl = "https://api.xero.com/api.xro/2.0/" + Table + "/" + ObjectId + "/Attachments/";
			RT creqHTTPInvoker = new RT(reqCpr);
			creqHTTPInvoker.wo(requestUrl);
			creqHTTPInvoker.g(h(requestUrl, "GET"));
			creqHTTPInvoker.m("application/xml"); 
			p(creqHTTPInvoker, "ListAttachments", true);

			RG connection = new RG(creqHTTPInvoker);

			RN creqResponseStream = new RN();
			connection.X(creqResponseStream);			
			try {
				connection.D();
			} catch (vx soe) {
				this.b = true;
				Y(dxCom, soe, creqResponseStream.h(), connection.b());
			} finally {
				connection.e();
			}

			// Traverse the response and output to the tabular schema
			MM xDataHandler = new MM(dxCom);
			xDataHandler.g(connection.H());
			xDataHandler.m(this);
			xDataHandler.T(creqResponseStream.h(), null, "/Response/Attachments/Attachment", true);
		}

/* --------- Dynamic Schema Interface ------------ */

		public void OS(OMl<Rcx> pNS) { }

		public void OR(RGR e)
		{
			Rcx xrdcDIR = e.DM();
			xrdcDIR.lF("");	// make sure the no value column gets removed	
			xrdcDIR.lF("_*"); // remove all underscore columns
			xrdcDIR.lF("operation"); // remove the operation column

			// Close out the record we're adding dir values to
			e.Dx();
		}
	}
}
