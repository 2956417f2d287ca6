/*
 * Uploads one file to the Xero Files API as a multipart/form-data POST and turns the response
 * fields into output columns. vM rejects any API other than the Files one. It then settles the
 * record name, content type and body bytes from the Name, ContentType, FileData and Filename
 * settings, builds the request through inherited helpers, and hands the body to WriteFileData. The
 * boundary string is chosen once and used both in the request's content type and inside the body,
 * so the two always match.
 */
using System;
using System.IO;

using System.Xml.Serialization;

using EvdeFen.Xero;

namespace dxo200P {
	class SSa : SSO, Sx, DD {
		public string vH() {
			return "";
		}

		public void vM(RGR dxCom) {
			base.DN(dxCom);

			if (j != SSO.Rw.crv) { throw new vx("Xero", "File uploading is only supported in the Files API."); }

			string Name = Fe.hD(dxCom.wU("Name"), ""); 
			string contentType = Fe.hD(dxCom.wU("ContentType"), ""); 
			string fileData = Fe.hD(dxCom.wU("FileData"), ""); 
			string filename = Fe.hD(dxCom.wU("Filename"), ""); 
			// When Fe.Dq(filename) is true the body bytes come from the FileData setting through
			// Fe.Un. Otherwise they come from Fe.n with the filename.
			bool useFileData = Fe.Dq(filename);

			// Get the filename or record name 
			string recordName = Name;
			// Name wins when set. Only without it is the record name taken from Filename, and with
			// neither set vM stops before any request is built.
			if (Fe.Dq(recordName)) {
				if (Fe.Dq(filename)) {
					throw new vx("Xero", "Filename must be provided if Name is not provided");
				}
				try {
					recordName = Fe.h(filename);
				} catch (Exception ex) {
					throw new vx("Xero", "Could not get value for Filename parameter: " + Fe.aY(ex));
				}
			}

			// content-type comes next
			if (Fe.Dq(contentType)) {
				// The extension is lowercased because GetContentType compares against lowercase
				// literals with case-sensitive Equals. For example, report.PDF gives pdf, which
				// maps to application/pdf.
				contentType = GetContentType(GetFiletype(recordName).ToLower());
			}
			
			// Build the HTTP request we're going to perform for reading objects
			string requestUrl = "https://api.xero.com/files.xro/1.0/Files";	
			Rcx reqCpr = dxCom.DF();
			reqCpr.lx(dxCom.DS());
			De(reqCpr);

			RT creqHTTPInvoker = new RT(reqCpr);
			creqHTTPInvoker.wo(requestUrl);
			creqHTTPInvoker.g(h(requestUrl, "POST"));
			p(creqHTTPInvoker, "UploadFile", true);

			string boundaryToken = dxCom.wU("FixedMimeDelimiter");
			if (Fe.Dq(boundaryToken)) {
				// Without FixedMimeDelimiter, the boundary puts the current tick count between two
				// fixed markers, so runs normally differ. A fixed delimiter makes the body bytes
				// repeatable.
				boundaryToken = "EvdeFen.Xero" + Convert.ToString(DateTime.Now.Ticks) + ".EvdeFen.Xero";
			}
			creqHTTPInvoker.eu("multipart/form-data;boundary=" + boundaryToken);

			RG connection = new RG(creqHTTPInvoker);

			// -- Write File data --
			byte[] bytes;
			if (useFileData){
				bytes = Fe.Un(fileData);
			} else {
				bytes = Fe.n(dxCom, filename);
			}
			WriteFileData(connection, recordName, boundaryToken, contentType, bytes);
			// ---- END WRITE ----
			
			RN creqResponseStream = new RN();
			connection.X(creqResponseStream);
			// A vx from the send sets b and passes the error and any response text to Y.
			// connection.e() runs in finally whether or not the send failed.
			try {
				connection.U();
			} catch (vx exOnError) {
				this.b = true;
				Y(dxCom, exOnError, creqResponseStream.h(), connection.b());
			} finally {
				connection.e();
			}
			
			// Traverse the response and output to the tabular schema
			SN xDataHandler = new SN(dxCom);
			// Each entry maps a response path to an output column, for example /User/FullName to
			// User_FullName.
			RlP xFieldMap = new RlP();
			xFieldMap.C("/Id", "FileId");
			xFieldMap.C("/Name", "Name");
			xFieldMap.C("/FolderId", "FolderId");
			xFieldMap.C("/MimeType", "MimeType");
			xFieldMap.C("/Size", "Size");
			xFieldMap.C("/User/Id", "User_Id");
			xFieldMap.C("/User/Name", "User_Name");
			xFieldMap.C("/User/FirstName", "User_FirstName");
			xFieldMap.C("/User/LastName", "User_LastName");
			xFieldMap.C("/User/FullName", "User_FullName");
			xFieldMap.C("/UpdatedDateUtc", "Updated");
			xFieldMap.C("/CreatedDateUtc", "Created");
			xDataHandler.OF(xFieldMap);
			xDataHandler.u(this);
			xDataHandler.Y(creqResponseStream.h());
		}

		/// <summary>
		/// Adds a success entry to the current record, using the current count of Dl() as its
		/// position and true as its value, then closes the record with Dx.
		/// </summary>
		public void OR(RGR e) {
			Rcx xr = e.DM();
			xr.Dl().Add("success", xr.Dl().Count);
			xr.DD().Add("true");
			e.Dx();
		}

		private void WriteFileData(RG zConnection, string pName, string boundaryToken, string pContentType, byte[] fileBytes) {
			byte[] lbBuffer;
			byte[] lbBodyPart1 = Fe.Kp("--" + boundaryToken, "UTF-8");
			byte[] lbBodyPart2 = Fe.Kp("Content-Disposition: form-data; name=Xero filename=" + Fe.Ua(pName) + "" + 
									   "\r\nContent-Type: " + pContentType + "\r\n\r\n", "UTF-8");

			// The size matches the writes below exactly: boundary, CRLF, headers, file bytes,
			// CRLF, boundary, two dashes. With boundary B (so "--B" is 3 bytes), 50 header bytes
			// and a 10-byte file, the size is 3+2+50+10+3+4 = 72, and k ends at 72.
			lbBuffer = new byte[lbBodyPart1.Length + 2 + lbBodyPart2.Length + fileBytes.Length + lbBodyPart1.Length + 4]; 

			int k = 0;
			for (int i = 0; i < lbBodyPart1.Length; i++)
				lbBuffer[k++] = lbBodyPart1[i];

			lbBuffer[k++] = 13;
			lbBuffer[k++] = 10;

			for (int i = 0; i < lbBodyPart2.Length; i++)
				lbBuffer[k++] = lbBodyPart2[i];

			for (int i = 0; i < fileBytes.Length; i++)
				lbBuffer[k++] = fileBytes[i];

			// If a part written here is added or removed, the size above must change with it, or k
			// runs past the end of the buffer.
			lbBuffer[k++] = 13;
			lbBuffer[k++] = 10;

			for (int i = 0; i < lbBodyPart1.Length; i++)
				lbBuffer[k++] = lbBodyPart1[i];

			// Two dashes after the repeated boundary make it the closing delimiter.
			lbBuffer[k++] = 45;
			lbBuffer[k++] = 45;


			zConnection.J(lbBuffer);
		}

		private string GetFiletype(string recordName) {
            // With no dot, LastIndexOf returns -1, so RDj.s is called with a start of 0.
            int i = recordName.LastIndexOf('.');
            string filetype = RDj.s(recordName, i + 1); 
			return filetype;
		}

		/// <summary>
		/// Matching is exact. Any unlisted extension, including an empty one, falls back to
		/// application/octet-stream, so the upload always gets a content type.
		/// </summary>
		private string GetContentType(string filetype) {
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
				contentType = "application/octet-stream";
			}
			return contentType;
		}
	}
}
