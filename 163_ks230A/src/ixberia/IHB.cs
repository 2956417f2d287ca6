using System;
using System.IO;

namespace ixberia {
	/// <summary>
	///  This class performs a REST HTTP call to /json to Upload the File.
	/// </summary>
	internal class IHB : IKK, Rs {
		/// <summary>
		/// Performs a REST HTTP call to /json with the procedure's JSON body.
		/// </summary>
		/// <param name="request">The cursor of the original request.</param>
		public void wC(jU request, GZU command, IKF context) {
			IIG parameters = context.G();
			string procName = parameters.AT("procName");
			string urlPath = parameters.AT("urlPath");
			string fileLocation = parameters.AT("FileLocation");
			byte[] content = null;
			// Item batches send only the columns, so no file stream is read.
			if (!OG.YI(procName, "UploadItemBatches")) {
				IWL stream = (IWL)parameters.Aq("stream:content");
				if (!OG.BU(fileLocation)) {
					// A FileLocation value takes priority over a content stream, and the file at
					// that path is read.
					request.d(BB.K, "Upload");
					stream = (IWL)GsI.L(parameters, fileLocation, 2);
				} else if (stream != null) {
					// Content sent as a stream takes its file name from FileName, so the MIME type
					// and name fields can be filled.
					fileLocation = parameters.AT("FileName");
					if (OG.BU(fileLocation)) {
						throw IHT.S("500", "Column {0} is required to execute this Stored Procedure", new object[] { "Content AND FileName" });
					}
				} else if (OG.BU(parameters.AT("FileUrl")) && OG.BU(parameters.AT("Url")) && OG.BU(parameters.AT("Uri"))) {
					throw IHT.S("500", "Column {0} is required to execute this Stored Procedure", new object[] { "FilePath OR (Content AND Name) OR FileUrl OR Url OR URI" });
				}
				if (stream != null) {
					content = OG.hB(stream);
				}
			}
			string requiredId = parameters.AT("requiredId");
			if (!OG.BU(requiredId)) {
				IVq ids = new IVq();
				// Each column named in requiredId adds its value to the URL path, in the order
				// listed.
				foreach (string idColumn in OG.hJ(requiredId, ",")) {
					ids.PD(parameters.AT(idColumn) + ",");
				}
				// The trailing comma is removed before the values are inserted, e.g. "12,34,"
				// becomes "12,34".
				if (ids.H() > 0) {
					ids.d(ids.H() - 1);
					urlPath = OG.XK(urlPath, OG.hJ(ids.ToString(), ","));
				}
			}
			IF httpRequest = IHN.j(request, urlPath, true);
			httpRequest.F("application/json;  boundary=\" + BOUNDARY");
			httpRequest.i("*/*");
			WIc[] columns = As.E(parameters, procName);
			RN handler = IHN.t(parameters, (Rs)this, "/json/", false);
			IKM client = new IKM(httpRequest, (Rd)handler);
			client.c(new IHU());
			client.o(IHK.G(columns, parameters, fileLocation, OG.kf(content)));
			client.d();
		}
		
		/// <summary>
		/// This function processes the result returned back from the agent in order to transmit it to the end-user.
		/// </summary>
		/// <param name="rows">The rows result.</param>
		public void RD(IIG rows) {
			rows.Uk();
		}
		
		/// <summary>
		/// Returns the MIME type for a file extension.
		/// </summary>
		/// <param name="extension">The file extension, including the dot.</param>
		/// <returns>The MIME type, or an empty string if the extension is unknown.</returns>
		public static string G(string extension) {
			// The extension must match a key exactly, including the dot; an unknown one gives an
			// empty content type.
			WNL<string, string> mimeTypes = new WNL<string, string>();
			mimeTypes.v(".aac", "audio/aac");
			mimeTypes.v(".abw", "application/x-abiword");
			mimeTypes.v(".arc", "application/x-freearc");
			mimeTypes.v(".avi", "video/x-msvideo");
			mimeTypes.v(".azw", "application/vnd.amazon.ebook");
			mimeTypes.v(".bin", "application/octet-stream");
			mimeTypes.v(".bmp", "image/bmp");
			mimeTypes.v(".csv", "text/csv");
			mimeTypes.v(".doc", "application/msword");
			mimeTypes.v(".docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document");
			mimeTypes.v(".gif", "image/gif");
			mimeTypes.v(".jpeg", "image/jpeg");
			mimeTypes.v(".jpg", "image/jpeg");
			mimeTypes.v(".json", "application/json");
			mimeTypes.v(".mp3", "audio/mpeg");
			mimeTypes.v(".mp4", "video/mp4");
			mimeTypes.v(".mpeg", "video/mpeg");
			mimeTypes.v(".odp", "application/vnd.oasis.opendocument.presentation");
			mimeTypes.v(".ods", "application/vnd.oasis.opendocument.spreadsheet");
			mimeTypes.v(".odt", "application/vnd.oasis.opendocument.text");
			mimeTypes.v(".png", "image/png");
			mimeTypes.v(".pdf", "application/pdf");
			mimeTypes.v(".ppt", "application/vnd.ms-powerpoint");
			mimeTypes.v(".pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation");
			mimeTypes.v(".rtf", "application/rtf");
			mimeTypes.v(".tif", "image/tiff");
			mimeTypes.v(".tiff", "image/tiff");
			mimeTypes.v(".txt", "text/plain");
			mimeTypes.v(".wav", "audio/wav");
			mimeTypes.v(".weba", "audio/webm");
			mimeTypes.v(".webm", "video/webm");
			mimeTypes.v(".webp", "image/webp");
			mimeTypes.v(".xls", "application/vnd.ms-excel");
			mimeTypes.v(".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
			mimeTypes.v(".xml", "application/xml");
			mimeTypes.v(".3gp", "video/3gpp");
			mimeTypes.v(".3g2", "video/3gpp2");
			if (mimeTypes.ContainsKey(extension)) {
				return mimeTypes.u(extension);
			}
			return "";
		}
		public IHB() {
		}
	}
}
