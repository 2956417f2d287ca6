/*
 * Posts one attachment to a record in the Xero Accounting API and outputs the resulting attachment
 * as a cleaned, flattened row. vM checks Table, ObjectId and the file source before building
 * anything. It then sends a POST to the record's Attachments path, named by the file name and
 * optionally carrying IncludeOnline. The body comes either from a file path handed to the request
 * object or, when FilePath is unset, from the FileData text written to the connection.
 * parseFilename, parseFiletype and setContentType fill in a missing name or content type from the
 * path.
 */
using System;
using System.IO;

using System.Xml.Serialization;

using EvdeFen.Xero;

namespace dxo200P {
	class SSw : SSO, DD {
		public string vH() {
			return "";
		}

		public void vM(RGR dxCom) {
			DN(dxCom);			
			
			if (j != SSO.Rw.crN) { throw new vx("XeroOpsPostAttachment", "Attachments are only supported in the Accounting API."); }

			string Table = "";
			string ObjectId = "";
			string Filename = "";
			string ContentType = "";
			string FilePath = "";
			// fileData records the body source. Once it is true, FilePath holds the FileData
			// content instead of a path.
			bool fileData = false;
			bool includeOnline = Fe.hn(dxCom.wU("IncludeOnline"), false);

			Table = Fe.hD(dxCom.wU("Table"), "");
			ObjectId = Fe.hD(dxCom.wU("ObjectId"), "");
			Filename = Fe.hD(dxCom.wU("Filename"), "");
			ContentType = Fe.hD(dxCom.wU("ContentType"), "application/octet-stream");
			FilePath= Fe.hD(dxCom.wU("FilePath"), "");

			// Without FilePath the FileData setting is used, and a Filename is required because no
			// name can be parsed from raw data.
			if (Fe.Dq(FilePath)) {
				fileData = true;
				FilePath = Fe.hD(dxCom.wU("FileData"), "");
				if (Fe.Dq(Filename)) { throw new vx("XeroOpsPostAttachment", "File must be set with either a FilePath or (FileData & ContentType & Filename)."); }
			}
			if (Fe.Dq(Table)) { throw new vx("XeroOpsPostAttachment", "Table must be set."); }
			if (Fe.Dq(ObjectId)) { throw new vx("XeroOpsPostAttachment", "ObjectId must be set."); }
			if (Fe.Dq(FilePath)) { throw new vx("XeroOpsPostAttachment", "File must be set with either a FilePath or (FileData & ContentType & Filename)."); }
			// This line is reached only in path mode, because the FileData branch has already
			// required a Filename. For example, /tmp/docs/invoice.pdf gives invoice.pdf.
			if (Fe.Dq(Filename)) { Filename = parseFilename(FilePath); }
			if (Fe.Dq(ContentType)) {
				// setContentType returns null for an unlisted extension, which leads to the
				// Unsupported filetype error rather than a generic type.
				ContentType = setContentType(parseFiletype(FilePath).ToLower()); 
				if (Fe.Dq(ContentType)) { throw new vx("XeroOpsPostAttachment", "Unsupported filetype."); }
			}

			
			// Build the HTTP request we're going to perform for reading objects
			string requestUrl = "https://api.xero.com/api.xro/2.0/" + Table + "/" + ObjectId + "/Attachments/" + DT(Filename) + "";
			// IncludeOnline is added only as a query flag after the encoded file name.
			if (includeOnline == true) { requestUrl += "?IncludeOnline=true"; }
			Rcx reqCpr = dxCom.DF();
			reqCpr.lx(dxCom.DS());
			De(reqCpr);

			RT creqHTTPInvoker = new RT(reqCpr);
			creqHTTPInvoker.wo(requestUrl);
			creqHTTPInvoker.g(h(requestUrl, "POST"));
			// Exactly one body source is used. In path mode the path goes to the request object,
			// and in FileData mode the bytes from Fe.Un go to the connection once it exists.
			if (fileData == false)  { creqHTTPInvoker.f(FilePath); }
			creqHTTPInvoker.eu(ContentType);
			creqHTTPInvoker.m("application/xml"); 
			p(creqHTTPInvoker, "PostAttachment", true);

			RG connection = new RG(creqHTTPInvoker);
			if (fileData == true) { connection.J(Fe.Un(FilePath)); }

			RN creqResponseStream = new RN();
			connection.X(creqResponseStream);			
			try {
				connection.U();
			} catch (vx soe) {
				this.b = true;
				Y(dxCom, soe, creqResponseStream.h(), connection.b());
			} finally {
				connection.e();
			}

			// Success is set after the send block and before the attachment fields under
			// /Response/Attachments/Attachment are flattened.
			dxCom.Fb("Success", "true");

			// Traverse the response and output to the tabular schema
			MM xDataHandler = new MM(dxCom);
			xDataHandler.g(connection.H());
			xDataHandler.T(creqResponseStream.h(), null, "/Response/Attachments/Attachment", true);

			// Clear out the flattened results
			Rcx xrdcDIR = dxCom.DM();
			xrdcDIR.lF("");	// make sure the no value column gets removed	
			xrdcDIR.lF("_*"); // remove all underscore columns
			xrdcDIR.lF("operation"); // remove the operation column
			dxCom.Dx();
		}

		public string parseFilename(string pFilename) {
			// Only forward slashes split the path. A path such as C:\docs\a.pdf, which has no
			// slash, gives -1, so RDj.s starts at 0.
			int i = pFilename.LastIndexOf('/');
            string filename = RDj.s(pFilename, i + 1); 
			return filename;
		}

		public string parseFiletype(string filename) {
			int i = filename.LastIndexOf('.');
            string filetype = RDj.s(filename, i + 1); 
			return filetype;
		}

		/// <summary>
		/// Uses the same extension table as the Files upload, but an unknown extension yields null
		/// so that vM can reject it.
		/// </summary>
		public string setContentType(string filetype) {
			string contentType;
			if (filetype.Equals("bmp")) {
				contentType = "image/bmp"; 
			}else if (filetype.Equals("csv")) {
				contentType = "text/csv"; 
			}else if (filetype.Equals("doc")) {
				contentType = "application/msword";
			}else if (filetype.Equals("docx")) {
				contentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document"; 
			}else if (filetype.Equals("eml")) {
				contentType = "message/rfc822"; 
			}else if (filetype.Equals("gif")) {
				contentType = "image/gif";
			}else if (filetype.Equals("jpeg") || filetype.Equals("jpg")) {
					contentType = "image/jpeg"; 
			}else if (filetype.Equals("keynote")) {
				contentType = "application/x-iwork-keynote-sffkey"; 
			}else if (filetype.Equals("msg")) {
				contentType = "application/vnd.ms-outlook"; 
			}else if (filetype.Equals("numbers")) {
				contentType = "application/x-iwork-numbers-sffnumbers"; 
			}else if (filetype.Equals("odf")) {
				contentType = "application/vnd.oasis.opendocument.formula"; 
			}else if (filetype.Equals("ods")) {
				contentType = "application/vnd.oasis.opendocument.spreadsheet"; 
			}else if (filetype.Equals("odt")) {
				contentType = "application/vnd.oasis.opendocument.text"; 
			}else if (filetype.Equals("pages")) {
				contentType = "application/x-iwork-pages-sffpages"; 
			}else if (filetype.Equals("pdf")) {
				contentType = "application/pdf"; 
			}else if (filetype.Equals("png")) {
				contentType = "image/png";
			}else if (filetype.Equals("ppt")) {
				contentType = "application/vnd.ms-powerpoint"; 
			}else if (filetype.Equals("pptx")) {
				contentType = "application/vnd.openxmlformats-officedocument.presentationml.presentation"; 
			}else if (filetype.Equals("rar")) {
				contentType = "application/x-rar-compressed";
			}else if (filetype.Equals("rtf") || filetype.Equals("rtf/text")) {
				contentType = "application/rtf";
			}else if (filetype.Equals("tif") || filetype.Equals("tiff")) {
				contentType = "image/tiff";
			}else if (filetype.Equals("txt")) {
				contentType = "text/plain";
			}else if (filetype.Equals("xls")) {
				contentType = "application/vnd.ms-excel";
			}else if (filetype.Equals("xlsx")) {
				contentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"; 
			}else if (filetype.Equals("zip")) {
				contentType = "application/zip";
			}else{
				contentType = null;
			}
			return contentType;
		}
	}
}
