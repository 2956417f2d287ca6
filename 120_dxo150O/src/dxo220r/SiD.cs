/*
 * Downloads one named attachment and delivers it in one of three ways picked from the inputs:
 * written to DownloadPath, streamed into a caller-supplied FileStream, or returned in the FileData
 * output. Table, ObjectId and Filename are all required, and the Online check runs before any
 * input is read.
 */
namespace dxo220r {
	using pir220r;

	internal class SiD : Snf, Jr {
		public string Vq() {
			string a = "";
			return a;
		}
		public void lj(XWG context) {
			this.h(context);
			string table = "";
			string objectId = "";
			string fileName = "";
			string downloadPath = "";
			if (L != Xo.Online) {
				throw new BL("XeroOpsPostAttachment", "Attachments are only supported in the Accounting API.");
			}
			table = nG.FT(context.mA("Table"), "");
			objectId = nG.FT(context.mA("ObjectId"), "");
			fileName = nG.FT(context.mA("Filename"), "");
			downloadPath = nG.FT(context.mA("DownloadPath"), "");
			XGq fileStream = (XGq)context.nx("stream:FileStream");
			if (nG.FR(table)) {
				throw new BL("XeroOpsGetAttachment", "Table must be set.");
			}
			if (nG.FR(objectId)) {
				throw new BL("XeroOpsGetAttachment", "ObjectId must be set.");
			}
			if (nG.FR(fileName)) {
				throw new BL("XeroOpsGetAttachment", "FileName must be specified.");
			}
			// A non-empty DownloadPath wins (mode 0) even when a FileStream is also given.
			// Otherwise a FileStream gives mode 1, and with neither the bytes go to FileData (mode
			// 2).
			int mode;
			if (nG.FR(downloadPath)) {
				if (fileStream != null) {
					mode = 1;
				} else {
					mode = 2;
				}
			} else {
				mode = 0;
			}
			if (mode == 0) {
				LX connection = (LX)context.nx("connection");
				connection.J(AT.azr, "DownloadAttachment");
			}
			XAX headers = context.kq();
			headers.nt(context.kA());
			this.J(headers);
			string url = "https://api.xero.com/api.xro/2.0/"+table+"/"+objectId+"/Attachments/"+this.i(fileName);
			SX request = new SX(headers);
			request.on(url);
			request.dr(this.E());
			if (mode == 1) {
				request.HQ(fileStream);
			}
			Xk client = new Xk(request);
			XE response = new XE();
			client.U(response);
			this.p(request,"DownloadAttachment",true);
			try {
				client.K();
				if (mode == 0) {
					EC.fY(context, response.b(), downloadPath, 2);
				} else {
					if (mode == 2) {
						context.SH("FileData",nG.Sp(response.b()));
					}
				}
			} catch(BL ex) {
				this.y = true;
				this.U(context, ex, response, client.w());
			} finally {
				SiO.d(context, client.w());
				client.o();
			}
			// Success is set after the try statement, so it is written only when control leaves
			// that statement normally.
			context.SH("Success","true");
			context.kI();
		}
	}
}
