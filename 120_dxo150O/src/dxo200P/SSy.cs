/*
 * Downloads one named attachment of an Accounting API record with a GET. The bytes are either
 * output as FileData or written to DownloadPath. Table, ObjectId and Filename are required and
 * checked before any request is built, and an unset DownloadPath selects the FileData output.
 */
using System.Xml.Serialization;

using EvdeFen.Xero;

namespace dxo200P {
	class SSy : SSO, DD {
		public string vH() {
			return "";
		}

		public void vM(RGR dxCom) {
			DN(dxCom);			
			
			if (j != SSO.Rw.crN) { throw new vx("XeroOpsPostAttachment", "Attachments are only supported in the Accounting API."); }

			string Table = "";
			string ObjectId = "";
			string Filename = "";
			string DownloadPath = "";
			bool fileData = false;

			Table = Fe.hD(dxCom.wU("Table"), "");
			ObjectId = Fe.hD(dxCom.wU("ObjectId"), "");
			Filename = Fe.hD(dxCom.wU("Filename"), "");
			DownloadPath = Fe.hD(dxCom.wU("DownloadPath"), "");

			if (Fe.Dq(Table)) { throw new vx("XeroOpsGetAttachment", "Table must be set."); }
			if (Fe.Dq(ObjectId)) { throw new vx("XeroOpsGetAttachment", "ObjectId must be set."); }
			if (Fe.Dq(Filename)) { throw new vx("XeroOpsGetAttachment", "FileName must be specified."); }
			if (Fe.Dq(DownloadPath)) {
				fileData = true;
			}
			
			// Build the HTTP request we're going to perform for reading objects
			Rcx reqCpr = dxCom.DF();
			reqCpr.lx(dxCom.DS());
			De(reqCpr);

			string requestUrl = "https://api.xero.com/api.xro/2.0/" + Table + "/" + ObjectId + "/Attachments/" + DT(Filename) + "";
			RT creqHTTPInvoker = new RT(reqCpr);
			creqHTTPInvoker.wo(requestUrl);
			creqHTTPInvoker.g(h(requestUrl, "GET"));

			RG connection = new RG(creqHTTPInvoker);

			RN creqResponseStream = new RN();
			connection.X(creqResponseStream);	
			p(creqHTTPInvoker, "DownloadAttachment", true);
			try {
				connection.D();
				// The body is read inside the try, so a failed send skips both outputs and goes to
				// the vx handler.
				if (fileData) {
					dxCom.Fb("FileData", Fe.Uw(creqResponseStream.D()));
				}else{
					Fe.f(dxCom, creqResponseStream.D(), DownloadPath);
				}
			} catch (vx soe) {
				this.b = true;
				Y(dxCom, soe, creqResponseStream.h(), connection.b());
			} finally {
				connection.e();
			}
			
			// Success and Dx come after the finally block, so they run only after the connection
			// has been closed.
			dxCom.Fb("Success", "true");
			dxCom.Dx();
		}
	}
}
