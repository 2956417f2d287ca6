/*
 * Uploads a file to a SharePoint document library in fixed-size chunks through the client.svc
 * ProcessQuery endpoint, one multipart XOP request per chunk. K sets the chunk size and e splits
 * the target path into folder and file name; these feed every request body, so they must be called
 * before i, which reads the site path from the input URL and starts the loop in Ir. Ir reads the
 * input, picks StartUpload, ContinueUpload or FinishUpload for each chunk, builds the body with
 * BuildMultipartBody and BuildRequestXml, and sends it through SendChunk. Each request gets a form
 * digest header from p, which caches the digest on the connection, and Q turns an ErrorInfo in the
 * JSON reply into an exception.
 */
namespace dwo240f
{
	using MelmeTro;
	using System;
	using System.Security;
	
	class VqE : VJZ, gDu {
		// Fields
		private int chunkSize = 0;
        private string fileName;
        /// <summary>
        /// Folder part of the target path, without leading or trailing slash handling; stays unset
        /// when e gets a path with no slash.
        /// </summary>
        private string folderPath;
        private string sitePath;
        public fk a;

		#region Methods		
		public VqE(object aa):base(aa) {}
		
		public void i(MelmeTro.RSBContext context) {
			a = (fk) context.GetObject("connection");
			string siteUrl = context.GetInput("siteUrl");

			bool noSites = !LA.ob(siteUrl, "sites", true);
			if (!noSites) {
				// The index is found on a lower-cased copy so a mixed-case "Sites" still matches,
				// while the substring keeps the original casing.
				sitePath = JqD.H(siteUrl, siteUrl.ToLower().IndexOf("sites"));
			}

			Ir();
		}

		public void Ir() {
			byte[] buffer = new byte[chunkSize];

			long offset = 0;
			int bytesRead;
			bool isFirst = true;
			bool isLast = false;

			JDW input = n();
			int requestId = 10000, contentId = 10000 + 100000;
			string uploadId = LA.F();
			// The isLast test lets one more pass run after a short read returns 0, so FinishUpload
			// is still sent. With a 10 MB chunk and a 4 MB file: pass one reads 4 MB, sets isLast
			// but sends StartUpload; pass two reads 0, sends FinishUpload with length 0 at offset
			// 4 MB, clears isLast, and the next read of 0 ends the loop.
			while ((bytesRead = LA.U(input, buffer)) > 0 || isLast == true) {
				l();
				// The digest headers are set again for every chunk, so a digest that ages out
				// during a long upload is refreshed before the next request.
				p(dlh);
				if (bytesRead < chunkSize) {
					isLast = true;
				}

				if (isFirst) {
					BuildMultipartBody(buffer, requestId, uploadId, offset, contentId, bytesRead, VqL.StartUpload);
					isFirst = false;
					requestId++;
					contentId++;
				} else if (isLast) {
					BuildMultipartBody(buffer, requestId, uploadId, offset, contentId, bytesRead, VqL.FinishUpload);
					// Cleared so that the loop stops once the following read returns 0.
					isLast = false;
				} else {
					BuildMultipartBody(buffer, requestId, uploadId, offset, contentId, bytesRead, VqL.ContinueUpload);
					requestId++;
					contentId++;
				}

				// Offset is advanced after the body is built, so each request carries the position
				// where its own chunk starts: with 10 MB chunks the second chunk is sent at offset
				// 10485760.
				offset += bytesRead;

				SendChunk();
				// A fresh buffer per chunk keeps the previous request's data untouched.
				buffer = new byte[chunkSize];
			}
		}

		private void SendChunk() {
			gqW query = new gqW((kE) a, this);

			try {
				query.qZ();
			} catch (RSBException) {
				throw;
			} catch (Exception ex) {
				// Only non-RSBException errors are wrapped; RSBExceptions, including those thrown
				// by Q, pass through unchanged.
				throw new RSBException("MultipartUploadDocument", LA.hx(ex));
			}

			gEA<Er> errors = query.a();
			// Errors collected by the query without throwing are also fatal; only the first is
			// reported.
			if (errors.Lq() > 0) {
				throw new RSBException("MultipartUploadDocument", LA.hx(errors.EN(0)));
			}
		}

		public void qZ() {
			PrepareRequest();
			// The response from x() is checked for a CSOM ErrorInfo, so a failed chunk surfaces as
			// an exception.
			Q(x());
		}

		public gEA<MelmeTro.RSBItem> Es()
		{
			gEA<MelmeTro.RSBItem> items = null;
			return items;
		}

		protected internal void Q(string response) {
			Dk json = new Dk();
			json.j("StringProcessingOptions=1");
			json.f(response);

			// CSOM replies are a JSON array whose first element holds ErrorInfo; a missing or
			// empty ErrorInfo means success.
			if (json.T("$.[0].ErrorInfo")) {
				json.C("$.[0].ErrorInfo");

				if (json.f() > 0) {
					string message = "";
					string typeName = "";

					for (int index = 0; index < json.f(); index++)
					{
						if (LA.NL("ErrorMessage", json.l(index)))
						{
							message = json.t(index);
						}
						else if (LA.NL("ErrorTypeName", json.l(index)))
						{
							typeName = json.t(index);
						}
					}

					// Throws when either field is non-empty. The message is "TypeName: Message",
					// e.g. "X: Y"; with only a type it is "X", with only a message ": Y".
					if (!(LA.Gh(message) && LA.Gh(typeName))) {
						throw new RSBException("MultipartUploadDocument", (LA.Gh(typeName) ? "" : typeName) + (LA.Gh(message) ? "" : ": " + message));
					}
				}
			}
		}

		private void PrepareRequest() {
			Em(1);
			p(F());
			n(x());
			Q(0);
			pD();
			b();
			Eo(true);

			// When s has a non-zero e(), its S() value is used as the request URL as given;
			// otherwise ProcessQuery is appended to dmp.S().
			if (s.e() > 0) {
                base.e(s.S());
                Ep(2);
            } else {
                VqW url = new VqW();
                url.c(dmp.S());
                url.R("_vti_bin/client.svc/ProcessQuery");
                base.e(url.S());
                Ep(2);
            }
        }

		internal void p(VJ request)
		{
			gJE cache = a.BL();
			string digest = (string) IO.aX(cache, "X-Request-Digest");

			// A refresh happens when no digest is cached or the cached expiry is below the current
			// value minus 1800; a missing expiry parses as 0 and so always forces a refresh.
			if (LA.Gh(digest) || LA.LO((string) IO.aX(cache, "X-Request-Digest-Expire-Time"), 0L) < Af.gf().DP() - 1800) {
				pD();
				b();

				if (s.e() > 0) {
					request.jQ(s.S() + "_vti_bin/sites.asmx");
				} else {
					request.jQ(dmp.S() + "_vti_bin/sites.asmx");
				}

				Ju soapRequest = new Ju(request);
				soapRequest.c("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">\n  <soap:Body>\n "
						+ "<GetUpdatedFormDigestInformation xmlns=\"http://schemas.microsoft.com/sharepoint/soap/\" />\n  </soap:Body>\n</soap:Envelope>");

				string soapResponse = new JZ().gu(soapRequest);
				VuJ xml = new VuJ();
				xml.ID(soapResponse);

				// If the reply has no DigestValue the cache is left alone and whatever digest was
				// already read, possibly empty, is still sent.
				if (xml.T("/soap:Envelope/soap:Body/GetUpdatedFormDigestInformationResponse/GetUpdatedFormDigestInformationResult/DigestValue")) {
					xml.C("/soap:Envelope/soap:Body/GetUpdatedFormDigestInformationResponse/GetUpdatedFormDigestInformationResult/DigestValue");
					digest = xml.T();

					IO.vG(cache, "X-Request-Digest", digest);
					// The expiry is parsed from the text after the first comma of the digest value
					// and stored next to it in the connection cache, so later requests on the same
					// connection reuse it.
					IO.vG(cache, "X-Request-Digest-Expire-Time", LA.GG(Af.a(JqD.H(digest, digest.IndexOf(",") + 1)).DP()));
				}
			}

			request.G("X-RequestDigest", digest);
			request.G("X-RequestForceAuthentication", "true");
			request.G("X-FORMS_BASED_AUTH_ACCEPTED", "f");
			request.G("Expect", "100-continue");
		}

		private void BuildMultipartBody(byte[] data, int requestId, string uploadId, long offset, int contentId, int length, VqL uploadType) {
			JqO header = new JqO();
			JqO footer = new JqO();

			System.IO.Stream[] streams = new System.IO.Stream[3];
			byte[] trimmed = new byte[]{};

			string boundary = "####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####";
			// The start parameter names the XML part by requestId, so the root part's Content-ID
			// below must use the same number.
			dlh.Wv("multipart/related;type=\"application/xop+xml\";boundary=\"" + boundary + "\";start=\"<http://sharepoint.microsoft.com/client/" + requestId + ">\";start-info=\"application/xml\"");

			string requestXml = BuildRequestXml(uploadId, uploadType, offset, contentId);
			string xmlPart = "--" + boundary + "\r\nContent-ID: <http://sharepoint.microsoft.com/client/" + requestId + ">\r\nContent-Transfer-Encoding: 8bit\r\nContent-Type: application/xop+xml;charset=utf-8;type=\"application/xml\"\r\nContent-Length: " 
					+ requestXml.Length + "\r\n\r\n";
			// The binary part's Content-ID uses contentId, matching the Include href written into
			// the request XML for this chunk.
			string binaryPart = "\r\n--" + boundary + "\r\nContent-ID: <http://sharepoint.microsoft.com/" + contentId + ">\r\nContent-Transfer-Encoding: binary\r\nContent-Type: application/octet-stream\r\nContent-Length: " 
					+ (length > 0 ? length : 0) + "\r\n\r\n";

			header.Pu(xmlPart).Pu(requestXml).Pu(binaryPart);
			// A short final read leaves stale trailing space in the buffer; only the first length
			// bytes are copied out. When length is 0 an empty stream is sent instead.
			if (data.Length > length && length > 0) {
				trimmed = TrimBuffer(data, length);
			}
			
			Jqq binaryStream = new Jqq(length > 0 ? (trimmed.Length > 0 ? trimmed : data) : new byte[]{});

			// StartUpload's XML creates the file through AddUsingPath with a Binary parameter
			// pointing at cid 5000, so that request alone carries this extra empty part.
			if (uploadType == VqL.StartUpload) {
				footer.Pu("\r\n--").Pu(boundary).Pu("\r\nContent-ID: <http://sharepoint.microsoft.com/5000>\r\nContent-Transfer-Encoding: binary\r\n").Pu("Content-Type: application/octet-stream").Pu("\r\nContent-Length: 0\r\n\r\n");
			}

			footer.Pu("\r\n--").Pu(boundary).Pu("--");
			streams[0] = new Jqq(LA.EI(header.ToString(), LA.A));
			streams[1] = binaryStream;
			streams[2] = new Jqq(LA.EI(footer.ToString(), LA.A));
			// The header, chunk bytes and footer streams are joined in that order as the request
			// body.
			dlh.G(new qB(streams));
		}

		private byte[] TrimBuffer(byte[] data, int length) {
			byte[] result = new byte[length];
			JAA.c(data, 0, result, 0, length);
			return result;
		}

		private string BuildRequestXml(string uploadId, VqL uploadType, long offset, int contentId) {
			JqO builder = new JqO();
			string library = SecurityElement.Escape(c());
			string escapedSite = SecurityElement.Escape(sitePath);
			string escapedFolder = SecurityElement.Escape(folderPath);
			string escapedFile = SecurityElement.Escape(fileName);
			string result;

			// All three bodies address the same file as "/" + site + "/" + library + "/" + folder
			// + "/" + file, e.g. "/sites/team/Docs/a/b/x.txt", skipping site and folder segments
			// that are empty. StartUpload instead resolves the folder and adds the file to it with
			// Overwrite true before starting the session on it.
			switch (uploadType) {
				case VqL.StartUpload:
					builder.Pu("<Request AddExpandoFieldTypeSuffix=\"true\" SchemaVersion=\"15.0.0.0\" LibraryVersion=\"16.0.0.0\" xmlns=\"http://schemas.microsoft.com/sharepoint/clientquery/2009\">")
							.Pu("<Actions>").Pu("<ObjectPath Id=\"2\" ObjectPathId=\"1\"/>").Pu("<ObjectPath Id=\"4\" ObjectPathId=\"3\"/>").Pu("<ObjectPath Id=\"6\" ObjectPathId=\"5\"/>")
							.Pu("<ObjectIdentityQuery Id=\"7\" ObjectPathId=\"5\"/>").Pu("<ObjectPath Id=\"9\" ObjectPathId=\"8\"/>").Pu("<ObjectPath Id=\"11\" ObjectPathId=\"10\"/>")
							.Pu("<Method Name=\"StartUpload\" Id=\"13\" ObjectPathId=\"10\">").Pu("<Parameters>").Pu("<Parameter Type=\"Guid\">{").Pu(uploadId).Pu("}</Parameter>")
							.Pu("<Parameter Type=\"Binary\">").Pu("<Include href=\"cid:http://sharepoint.microsoft.com/").Pu(contentId).Pu("\"/>").Pu("</Parameter>").Pu("</Parameters>")
							.Pu("</Method>").Pu("</Actions>").Pu("<ObjectPaths>").Pu("<StaticProperty Id=\"1\" TypeId=\"{3747adcd-a3c3-41b9-bfab-4a64dd2f1e0a}\" Name=\"Current\"/>")
							.Pu("<Property Id=\"3\" ParentId=\"1\" Name=\"Web\"/>").Pu("<Method Id=\"5\" ParentId=\"3\" Name=\"GetFolderByServerRelativeUrl\">").Pu("<Parameters>").Pu("<Parameter Type=\"String\">/");

					if (!LA.Gh(sitePath)) {
						builder.Pu(escapedSite).Pu("/");
					}

					// The library name comes from c() and is XML-escaped like the other path
					// parts.
					builder.Pu(library).Pu("/");

					if (!LA.Gh(folderPath)) {
						builder.Pu(escapedFolder);
					}

					builder.Pu("</Parameter>").Pu("</Parameters>").Pu("</Method>").Pu("<Property Id=\"8\" ParentId=\"5\" Name=\"Files\"/>").Pu("<Method Id=\"10\" ParentId=\"8\" Name=\"AddUsingPath\">")
							.Pu("<Parameters>").Pu("<Parameter ")
							.Pu("<Property Name=\"DecodedUrl\" Type=\"String\">").Pu(escapedFile).Pu("</Property>").Pu("</Parameter>")
							.Pu("<Parameter TypeId=\"{19eccee3-91d5-4335-9afc-cd7fe47e5493}\">").Pu("<Property Name=\"Overwrite\" Type=\"Boolean\">true</Property>")
							.Pu("</Parameter>").Pu("<Parameter Type=\"Binary\">").Pu("<Include href=\"cid:http://sharepoint.microsoft.com/5000\"/>")
							.Pu("</Parameter>").Pu("</Parameters>").Pu("</Method>").Pu("</ObjectPaths>").Pu("</Request>");
					break;
				case VqL.ContinueUpload:
					builder.Pu("<Request AddExpandoFieldTypeSuffix=\"true\" SchemaVersion=\"15.0.0.0\" LibraryVersion=\"16.0.0.0\" xmlns=\"http://schemas.microsoft.com/sharepoint/clientquery/2009\">")
							.Pu("<Actions>").Pu("<ObjectPath Id=\"17\" ObjectPathId=\"16\" />").Pu("<ObjectIdentityQuery Id=\"18\" ObjectPathId=\"16\"/>")
							.Pu("<Method Name=\"ContinueUpload\" Id=\"19\" ObjectPathId=\"16\">").Pu("<Parameters>").Pu("<Parameter Type=\"Guid\">{").Pu(uploadId).Pu("}</Parameter>")
							.Pu("<Parameter Type=\"Int64\">").Pu(offset).Pu("</Parameter>").Pu("<Parameter Type=\"Binary\">").Pu("<Include href=\"cid:http://sharepoint.microsoft.com/").Pu(contentId).Pu("\" />")
							.Pu("</Parameter>").Pu("</Parameters>").Pu("</Method>").Pu("</Actions>").Pu("<ObjectPaths>")
							.Pu("<Method Id=\"16\" ParentId=\"3\" Name=\"GetFileByServerRelativeUrl\">").Pu("<Parameters>").Pu("<Parameter Type=\"String\">/");
					if (!LA.Gh(sitePath)) {
						builder.Pu(escapedSite).Pu("/");
					}

					builder.Pu(library).Pu("/");

					if (!LA.Gh(folderPath)) {
						builder.Pu(escapedFolder).Pu("/");
					}

					builder.Pu(escapedFile).Pu("</Parameter>").Pu("</Parameters>").Pu("</Method>").Pu("<Property Id=\"3\" ParentId=\"1\" Name=\"Web\" />")
							.Pu("<StaticProperty Id=\"1\" TypeId=\"{3747adcd-a3c3-41b9-bfab-4a64dd2f1e0a}\" Name=\"Current\" />").Pu("</ObjectPaths>").Pu("</Request>");
					break;
				case VqL.FinishUpload:
					builder.Pu("<Request AddExpandoFieldTypeSuffix=\"true\" SchemaVersion=\"15.0.0.0\" LibraryVersion=\"16.0.0.0\" xmlns=\"http://schemas.microsoft.com/sharepoint/clientquery/2009\">")
							.Pu("<Actions>").Pu("<ObjectPath Id=\"21\" ObjectPathId=\"20\" />").Pu("<ObjectIdentityQuery Id=\"22\" ObjectPathId=\"20\"/>").Pu("<ObjectPath Id=\"24\" ObjectPathId=\"23\" />")
							.Pu("</Actions>").Pu("<ObjectPaths>").Pu("<Method Id=\"20\" ParentId=\"3\" Name=\"GetFileByServerRelativeUrl\">").Pu("<Parameters>").Pu("<Parameter Type=\"String\">/");
					if (!LA.Gh(sitePath)) {
						builder.Pu(escapedSite).Pu("/");
					}

					builder.Pu(library).Pu("/");

					if (!LA.Gh(folderPath)) {
						builder.Pu(escapedFolder).Pu("/");
					}

					builder.Pu(escapedFile).Pu("</Parameter>").Pu("</Parameters>").Pu("</Method>").Pu("<Method Id=\"23\" ParentId=\"20\" Name=\"FinishUpload\">").Pu("<Parameters>")
							.Pu("<Parameter Type=\"Guid\">{").Pu(uploadId).Pu("}</Parameter>").Pu("<Parameter Type=\"Int64\">").Pu(offset).Pu("</Parameter>").Pu("<Parameter Type=\"Binary\">")
							.Pu("<Include href=\"cid:http://sharepoint.microsoft.com/").Pu(contentId).Pu("\" />").Pu("</Parameter>").Pu("</Parameters>").Pu("</Method>")
							.Pu("<Property Id=\"3\" ParentId=\"1\" Name=\"Web\" />")
							.Pu("<StaticProperty Id=\"1\" TypeId=\"{3747adcd-a3c3-41b9-bfab-4a64dd2f1e0a}\" Name=\"Current\" />").Pu("</ObjectPaths>").Pu("</Request>");
					break;
				default:
					throw new ArgumentException("Invalid upload type: " + uploadType);
			}

			result = builder.ToString();
			return result;
		}

		public void K(int megabytes)
		{
			// Converts megabytes to bytes, e.g. 10 gives 10485760; values of 2048 or more exceed
			// int range in this arithmetic.
			chunkSize = (megabytes * 1024 * 1024);
		}

		public void e(string path) {
			// Splits on the last slash: "a/b/x.txt" gives folder "a/b" and file "x.txt".
			if (LA.ob(path, "/", true)) {
				fileName = JqD.H(path, path.LastIndexOf("/") + 1);
				folderPath = JqD.Q(path, 0, path.LastIndexOf("/"));
			} else {
				fileName = path;
			}
		}
		#endregion
	}
}
