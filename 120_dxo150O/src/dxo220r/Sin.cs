/*
 * Uploads one attachment to a record. The data comes from, in order of precedence, a FilePath, a
 * FileStream object in the context, or the FileData input. The file name may be derived from
 * FilePath but is required for the other two sources. After Table and ObjectId are checked and a
 * content type is settled, the data is sent as the request body to
 * .../{Table}/{ObjectId}/Attachments/{name}. Rate-limit headers go to SiO.d, and the XML reply is
 * parsed at /Response/Attachments/Attachment before Success is output.
 */
namespace dxo220r {
	using acl220r;
	using ncq220r;
	using pir220r;
	using System;

	internal class Sin : Snf, Jr {
		public string Vq() {
			string a = "";
			return a;
		}
		public void lj(XWG context) {
			this.h(context);
			string table = "";
			string objectId = "";
			string fileName = "";
			XGq data;
			string contentType = "";
			if (L != Xo.Online) {
				throw new BL("XeroOpsPostAttachment", "Attachments are only supported in the Accounting API.");
			}
			bool includeOnline = nG.Fd(context.mA("IncludeOnline"),false);
			table = nG.FT(context.mA("Table"), "");
			objectId = nG.FT(context.mA("ObjectId"), "");
			fileName = nG.FT(context.mA("Filename"), "");
			contentType = nG.FT(context.mA("ContentType"), "application/octet-stream");
			string filePath = context.mA("FilePath");
			if (!nG.FR(filePath)) {
				LX connection = (LX)context.nx("connection");
				connection.J(AT.azr, "UploadAttachment");
				data = (XGq)EC.uq(context, filePath, 2);
				// Only on the FilePath path is a file name derived from the path when Filename is
				// empty. Errors from that derivation are rewrapped as a BL under
				// XeroOpsPostAttachment.
				if (nG.FR(fileName)) {
					try {
						fileName = nG.Q(filePath);
					} catch(System.Exception ex) {
						throw new BL("XeroOpsPostAttachment",nG.BE(ex),ex);
					}
				}
			}else{
				if (context.nx("stream:FileStream") != null) {
					data = (XGq)context.nx("stream:FileStream");
					if (nG.FR(fileName)) {
						throw new BL("XeroOpsPostAttachment", "Filename must be set when using FileStream to provide data.");
					}
				} else{
					string fileData = nG.FT(context.mA("FileData"), "");
					// An empty FileData becomes a zero-length body, so an upload of no bytes is
					// not rejected here.
					byte[] bytes = nG.FR(fileData) ? new byte[0] : nG.Su(fileData);
					data = new XED(bytes);
					if (nG.FR(fileName)) {
						throw new BL("XeroOpsPostAttachment", "Filename must be set when using FileData to provide data.");
					}
				}
			}
			if (nG.FR(table)) {
				throw new BL("XeroOpsPostAttachment", "Table must be set.");
			}
			if (nG.FR(objectId)) {
				throw new BL("XeroOpsPostAttachment", "ObjectId must be set.");
			}
			// This branch runs only when contentType is empty after reading ContentType. The
			// lowercased extension of fileName then picks a type through i, and an extension with
			// no entry ends the call with "Unsupported filetype."
			if (nG.FR(contentType)) {
				contentType = this.i(nG.R(fileName).ToLower());
				if (nG.FR(contentType)) {
					throw new BL("XeroOpsPostAttachment", "Unsupported filetype.");
				}
			}
			// base.i is named explicitly because this class declares its own i, the
			// extension-to-MIME lookup below.
			string url = "https://api.xero.com/api.xro/2.0/"+table+"/"+objectId+"/Attachments/"+base.i(fileName);
			if (includeOnline) {
				url += "?IncludeOnline=true";
			}
			XAX headers = context.kq();
			headers.nt(context.kA());
			this.J(headers);
			SX request = new SX(headers);
			request.on(url);
			request.dr(this.E());
			request.dW(contentType);
			request.M("application/xml");
			// The explicit cast throws InvalidCastException at run time if data is not a
			// System.IO.Stream.
			request.X((System.IO.Stream)data);
			this.p(request,"PostAttachment",true);
			Xk client = new Xk(request);
			XE response = new XE();
			client.U(response);
			try {
				client.J();
			} catch(BL ex) {
				this.y = true;
				this.U(context, ex, response, client.w());
			} finally {
				SiO.d(context, client.w());
				client.o();
			}
			context.SH("Success", "true");
			OC parser = new OC(context);
			parser.d(client.c());
			parser.W(response.p(),null,"/Response/Attachments/Attachment",true);
			XAX row = context.kB();
			row.nC("");
			row.nC("_*");
			row.nC("operation");
			context.kI();
		}
		/// <summary>
		/// Maps a dot-prefixed extension to a MIME type; for example, ".jpg" and ".jpeg" both give
		/// "image/jpeg". Matching uses string.Equals, which is ordinal and case-sensitive, so
		/// ".PDF" finds nothing and the caller lowercases first. Any other extension, such as
		/// ".heic", yields null.
		/// </summary>
		public string i(string extension) {
			if (extension.Equals(".bmp")) {
				return "image/bmp"; 
			}
			if (extension.Equals(".csv")) {
				return "text/csv";
			}
			if (extension.Equals(".doc")) {
				return "application/msword";
			}
			if (extension.Equals(".docx")) {
				return "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
			}
			if (extension.Equals(".eml")) {
				return "message/rfc822"; 
			}
			if (extension.Equals(".gif")) {
				return "image/gif"; 
			}
			if (extension.Equals(".jpeg") || extension.Equals(".jpg")) {
				return "image/jpeg"; 
			}
			if (extension.Equals(".keynote")) {
				return "application/x-iwork-keynote-sffkey"; 
			}
			if (extension.Equals(".msg")) {
				return "application/vnd.ms-outlook";
			}
			if (extension.Equals(".numbers")) {
				return "application/x-iwork-numbers-sffnumbers"; 
			}
			if (extension.Equals(".odf")) {
				return "application/vnd.oasis.opendocument.formula";
			}
			if (extension.Equals(".ods")) {
				return "application/vnd.oasis.opendocument.spreadsheet"; 
			}
			if (extension.Equals(".odt")) {
				return "application/vnd.oasis.opendocument.text"; 
			}
			if (extension.Equals(".pages")) {
				return "application/x-iwork-pages-sffpages"; 
			}
			if (extension.Equals(".pdf")) {
				return "application/pdf";
			}
			if (extension.Equals(".png")) {
				return "image/png"; 
			}
			if (extension.Equals(".ppt")) {
				return "application/vnd.ms-powerpoint";
			}
			if (extension.Equals(".pptx")) {
				return "application/vnd.openxmlformats-officedocument.presentationml.presentation";
			}
			if (extension.Equals(".rar")) {
				return "application/x-rar-compressed";
			}
			if (extension.Equals(".rtf")) {
				return "application/rtf";
			}
			if (extension.Equals(".tif") || extension.Equals(".tiff")) {
				return "image/tiff"; 
			}
			if (extension.Equals(".txt")) {
				return "text/plain";
			}
			if (extension.Equals(".xls")) {
				return "application/vnd.ms-excel";
			}
			if (extension.Equals(".xlsx")) {
				return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
			}
			if (extension.Equals(".zip")) {
				return "application/zip";
			}
			return null;
		}
	}
}
