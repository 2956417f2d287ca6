/*
 * Uploads a file to SharePoint in fixed-size chunks, sending one multipart XOP request per loop
 * pass to the client.svc ProcessQuery endpoint. Initialize takes the connection and a site path
 * from the request context and starts UploadInChunks at once. UploadInChunks reads the input
 * stream into a buffer and, for each pass, sets the form digest headers, builds the body with
 * BuildChunkRequest and BuildRequestXml, and sends it through ExecuteChunk. The first chunk
 * creates the file and starts the upload, and middle chunks continue it. A chunk shorter than the
 * buffer leads to a finishing request, and all requests share one upload id and a running byte
 * offset.
 */
using System;
using System.IO;
namespace SharePointConnector {
    internal class MultipartDocumentUploader : ClientObjectBase, IUploadTarget
    {
        /// <summary>
        /// Buffer length in bytes, set by SetChunkSizeMegabytes. A read that returns fewer bytes
        /// than this is taken as the end of the data, so it must be set before Initialize starts
        /// the upload.
        /// </summary>
        private int chunkSize;
        /// <summary>
        /// Last path segment of the file url from SetFileUrl, written into every request XML.
        /// </summary>
        private string fileName;
        /// <summary>
        /// Part of the file url before its last slash. It stays unset when SetFileUrl gets a url
        /// with no slash, and BuildRequestXml then leaves it out of the path.
        /// </summary>
        private string folderPath;
        /// <summary>
        /// Optional prefix for the server-relative paths in the request XML. It is set only when
        /// the site url passes the "sites" check in Initialize.
        /// </summary>
        private string sitePath;
        /// <summary>
        /// Source of the header collection that caches the form digest between chunks. It is also
        /// handed to each ChunkUploadExecutor.
        /// </summary>
        public ClientConnection Connection;
        public MultipartDocumentUploader(object owner): base(owner)
        {
        }
        public void Initialize(RequestContext context)
        {
            // The connection must be assigned before UploadInChunks, because EnsureRequestDigest
            // and ExecuteChunk both read it.
            this.Connection = (ClientConnection)context.Yl("connection");
            string siteUrl = context.YY("siteUrl");
            bool noSites = !StringHelper.Pu(siteUrl, "sites", true);
            if (!noSites){
                // The start position is found in a lowercased copy of the url, so the index still
                // lines up with the original text when the url's letter case differs.
                this.sitePath = global::StringUtil.G(siteUrl, siteUrl.ToLower().IndexOf("sites"));
            }
            // The upload runs inside Initialize, so the chunk size and file url have to be set on
            // this object beforehand.
            this.UploadInChunks();
        }
        public void UploadInChunks()
        {
            byte[] buffer = new byte[this.chunkSize];
            long offset = 0L;
            bool isFirstChunk = true;
            bool isLastChunk = false;
            InputStream stream = base.Z();
            // Content-IDs for the XML part and the binary part of each request. The binary id is
            // kept 100000 above the XML id, so for example the first pass uses 10000 and 110000
            // and the second pass uses 10001 and 110001.
            int xmlPartId = 10000;
            int binaryPartId = xmlPartId + 100000;
            // A single upload id is reused by the create, continue and finish requests so the
            // server can tie the chunks together.
            string uploadId = StringHelper.M();
            int bytesRead;
            // Only when isLastChunk is still true does the loop run again after a read that yields
            // no bytes. This happens when the first chunk was already short: that pass sends
            // CREATE, and the next pass sends FINISH with an empty binary part.
            while ((bytesRead = StringHelper.I(stream, buffer)) > 0 || isLastChunk){
                base.k();
                this.EnsureRequestDigest(base.N);
                // Example with a 10 MB chunk size and a 25 MB file: the passes read 10, 10 and 5
                // MB. They send CREATE at offset 0, CONTINUE at offset 10485760 and FINISH at
                // offset 20971520.
                if (bytesRead < this.chunkSize){
                    isLastChunk = true;
                }
                if (isFirstChunk){
                    this.BuildChunkRequest(buffer, xmlPartId, uploadId, offset, binaryPartId, bytesRead, UploadPhase.CREATE);
                    isFirstChunk = false;
                    xmlPartId++;
                    binaryPartId++;
                }else if (isLastChunk){
                    this.BuildChunkRequest(buffer, xmlPartId, uploadId, offset, binaryPartId, bytesRead, UploadPhase.FINISH);
                    // Resetting the flag ensures that a further read yielding no bytes ends the
                    // loop instead of sending another FINISH.
                    isLastChunk = false;
                }else 
                {
                    this.BuildChunkRequest(buffer, xmlPartId, uploadId, offset, binaryPartId, bytesRead, UploadPhase.CONTINUE);
                    xmlPartId++;
                    binaryPartId++;
                }
                // The offset is advanced only after the request is built, so CONTINUE and FINISH
                // carry the number of bytes sent before this chunk.
                offset += (long)(bytesRead);
                this.ExecuteChunk();
                // Each pass gets a fresh array, so the array handed to the previous chunk's body
                // stream is never written to again.
                buffer = new byte[this.chunkSize];
            }
        }
        /// <summary>
        /// Sends the request built for the current chunk. An exception or a reported error stops
        /// the whole upload, because UploadInChunks does not catch it.
        /// </summary>
        private void ExecuteChunk()
        {
            ChunkUploadExecutor executor = new ChunkUploadExecutor(this.Connection, this);
            try{
                executor.Fl();
            }catch (ConnectorException){
                throw;
            }catch (System.Exception ex){
                throw new ConnectorException("MultipartUploadDocument", StringHelper.YQ(ex));
            }
            // The executor's error list is checked after the call, so a request that completes
            // without throwing can still fail the upload.
            global::ColumnList<ErrorInfo> errors = executor.Q();
            bool flag = errors.Ds() > 0;
            if (flag){
                throw new ConnectorException("MultipartUploadDocument", StringHelper.YQ(errors.bh(0)));
            }
        }
        public void SendQuery()
        {
            // Prepares the ProcessQuery request first, then passes the response text from base.o
            // to ThrowOnErrorResponse.
            this.ConfigureRequest();
            this.ThrowOnErrorResponse(base.o());
        }
        public global::ColumnList<BatchPart> GetResults()
        {
            global::ColumnList<BatchPart> result = null;
            return result;
        }

        /// <summary>
        /// Parses the response as JSON and looks at the ErrorInfo of its first element. It throws
        /// when an error message or error type name is present.
        /// </summary>
        protected internal void ThrowOnErrorResponse(string response)
        {
            JsonPathReader reader = new JsonPathReader();
            reader.g("StringProcessingOptions=1");
            reader.S(response);
            bool flag = !reader.l("$.[0].ErrorInfo");
            if (!flag){
                reader.t("$.[0].ErrorInfo");
                flag = reader.c() <= 0;
                if (!flag){
                    string errorMessage = "";
                    string errorTypeName = "";
                    // Scans the ErrorInfo entries for the ErrorMessage and ErrorTypeName names. A
                    // later match for the same name replaces an earlier one.
                    for (int i = 0; i < reader.c(); i++){
                        flag = !StringHelper.Ko("ErrorMessage", reader.r(i));
                        if (!flag){
                            errorMessage = reader.V(i);
                        }else 
                        {
                            flag = !StringHelper.Ko("ErrorTypeName", reader.r(i));
                            if (!flag){
                                errorTypeName = reader.V(i);
                            }
                        }
                    }
                    // No exception is raised when hY holds for both values. Otherwise the text is
                    // the type name followed by ": " and the message, and each part is dropped
                    // when hY holds for it.
                    flag = (StringHelper.hY(errorMessage) && StringHelper.hY(errorTypeName));
                    if (!flag){
                        throw new ConnectorException("MultipartUploadDocument", (StringHelper.hY(errorTypeName) ? "" : errorTypeName) + (StringHelper.hY(errorMessage) ? "" : ": " + errorMessage));
                    }
                }
            }
        }
        private void ConfigureRequest()
        {
            this.Ct(1);
            this.W(base.W());
            base.a(this.S());
            this.x(0);
            this.tY();
            base.Z();
            this.CH(true);
            // The endpoint is built from the site url plus _vti_bin/client.svc/ProcessQuery when
            // WebUrlProvider.r is not positive. Otherwise the web url from WebUrlProvider is used
            // as it stands.
            bool flag = WebUrlProvider.r() <= 0;
            if (flag){
                ProcessQueryBuilder queryBuilder = new ProcessQueryBuilder();
                queryBuilder.M(SiteUrlProvider.t());
                queryBuilder.p("_vti_bin/client.svc/ProcessQuery");
                this.r(queryBuilder.t());
                this.CY(2);
            }else 
            {
                this.r(WebUrlProvider.t());
                this.CY(2);
            }
        }
        /// <summary>
        /// Adds the digest and authentication headers to the given request. The digest is fetched
        /// again only when the cached one fails the hY check or its stored expire time is below
        /// DateTimeProvider.C().Ym() minus 1800.
        /// </summary>
        internal void EnsureRequestDigest(HttpRequest request)
        {
            ClientHeaders headers = this.Connection.pk();
            string text = (string)Capabilities.sM(headers, "X-Request-Digest");
            bool flag = StringHelper.KU((string)Capabilities.sM(headers, "X-Request-Digest-Expire-Time"), 0L) < DateTimeProvider.C().Ym() - 1800L;
            bool flag2 = !StringHelper.hY(text) && !flag;
            if (!flag2){
                this.tY();
                base.Z();
                flag = (WebUrlProvider.r() <= 0);
                if (flag){
                    // The digest service address follows the same site-or-web choice as
                    // ConfigureRequest.
                    request.BI(SiteUrlProvider.t() + "_vti_bin/sites.asmx");
                }else 
                {
                    request.BI(WebUrlProvider.t() + "_vti_bin/sites.asmx");
                }
                HttpExecutor httpExecutor = new HttpExecutor(request);
                // SOAP call to the SharePoint sites web service method that returns a fresh form
                // digest.
                httpExecutor.G("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">\n  <soap:Body>\n <GetUpdatedFormDigestInformation xmlns=\"http://schemas.microsoft.com/sharepoint/soap/\" />\n  </soap:Body>\n</soap:Envelope>");
                string stuffData = new HttpRequestSender().x(httpExecutor);
                FormDigestCache digestCache = new FormDigestCache();
                digestCache.fD(stuffData);
                flag2 = digestCache.ft("/soap:Envelope/soap:Body/GetUpdatedFormDigestInformationResponse/GetUpdatedFormDigestInformationResult/DigestValue");
                // When the response has no DigestValue node, the header cache is left as it was
                // and the old value in text is still sent below.
                if (flag2){
                    digestCache.M("/soap:Envelope/soap:Body/GetUpdatedFormDigestInformationResponse/GetUpdatedFormDigestInformationResult/DigestValue");
                    text = digestCache.k();
                    Capabilities.Ow(headers, "X-Request-Digest", text);
                    // The expire time is derived from the part of the digest after its first
                    // comma, parsed through DateTimeProvider.y. It is stored beside the digest in
                    // the connection's headers for the next pass.
                    Capabilities.Ow(headers, "X-Request-Digest-Expire-Time", StringHelper.hP(DateTimeProvider.y(global::StringUtil.G(text, text.IndexOf(",") + 1)).Ym()));
                }
            }
            request.f("X-RequestDigest", text);
            request.f("X-RequestForceAuthentication", "true");
            request.f("X-FORMS_BASED_AUTH_ACCEPTED", "f");
            // With 100-continue, the server can answer before the chunk body is transmitted.
            request.f("Expect", "100-continue");
        }
        /// <summary>
        /// Builds the body from three streams: a text header holding the XML part and the binary
        /// part header, the chunk bytes, and a text footer. The content type's start parameter
        /// names the XML part's Content-ID, and the XML's Include href points to the binary part's
        /// Content-ID.
        /// </summary>
        private void BuildChunkRequest(byte[] buffer, int xmlPartId, string uploadId, long offset, int binaryPartId, int bytesRead, UploadPhase phase)
        {
            global::TextBuilder header = new global::TextBuilder();
            global::TextBuilder footer = new global::TextBuilder();
            System.IO.Stream[] streams = new System.IO.Stream[3];
            byte[] truncated = new byte[0];
            string boundary = "####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####";
            base.N.xj("multipart/related;type=\"application/xop+xml\";boundary=\"" + boundary + "\";start=\"<http://sharepoint.microsoft.com/client/" + xmlPartId + ">\";start-info=\"application/xml\"");
            string requestXml = this.BuildRequestXml(uploadId, phase, offset, binaryPartId);
            string xmlPartHeader = string.Concat(new object[]{
                "--",
                boundary,
                "\r\nContent-ID: <http://sharepoint.microsoft.com/client/",
                xmlPartId,
                ">\r\nContent-Transfer-Encoding: 8bit\r\nContent-Type: application/xop+xml;charset=utf-8;type=\"application/xml\"\r\nContent-Length: ",
                requestXml.Length,
                "\r\n\r\n"
            });
            string binaryPartHeader = string.Concat(new object[]{
                "\r\n--",
                boundary,
                "\r\nContent-ID: <http://sharepoint.microsoft.com/",
                binaryPartId,
                ">\r\nContent-Transfer-Encoding: binary\r\nContent-Type: application/octet-stream\r\nContent-Length: ",
                (bytesRead > 0) ? bytesRead : 0,
                "\r\n\r\n"
            });
            header.vc(xmlPartHeader).vc(requestXml).vc(binaryPartHeader);
            // The buffer is copied only when it is partly filled. For example, a 10485760-byte
            // buffer holding 5242880 read bytes yields a 5242880-byte array, so the part length
            // matches its Content-Length.
            bool flag = buffer.Length <= bytesRead || !(bytesRead > 0);
            if (!flag){
                truncated = this.CopyBytes(buffer, bytesRead);
            }
            ByteStream chunkStream = new ByteStream((bytesRead > 0) ? ((truncated.Length > 0) ? truncated : buffer) : new byte[0]);
            // Only CREATE adds an empty part with Content-ID 5000, which the AddUsingPath call in
            // the create XML references as the initial file content.
            flag = (phase != UploadPhase.CREATE);
            if (!flag){
                footer.vc("\r\n--").vc(boundary).vc("\r\nContent-ID: <http://sharepoint.microsoft.com/5000>\r\nContent-Transfer-Encoding: binary\r\n").vc("Content-Type: application/octet-stream").vc("\r\nContent-Length: 0\r\n\r\n");
            }
            // The closing boundary, with its trailing dashes, ends the multipart body in every
            // phase.
            footer.vc("\r\n--").vc(boundary).vc("--");
            streams[0] = new ByteStream(StringHelper.gY(header.ToString(), StringHelper.avk));
            streams[1] = chunkStream;
            streams[2] = new ByteStream(StringHelper.gY(footer.ToString(), StringHelper.avk));
            base.N.S(new CompositeStream(streams));
        }
        private byte[] CopyBytes(byte[] source, int length)
        {
            byte[] array = new byte[length];
            ArrayCopier.a(source, 0, array, 0, length);
            return array;
        }
        /// <summary>
        /// Produces the ProcessQuery XML for one phase. CREATE adds the file to the folder with
        /// overwrite on and calls StartUpload. CONTINUE calls ContinueUpload on the file found by
        /// path, and FINISH calls FinishUpload the same way. CONTINUE and FINISH also pass the byte
        /// offset.
        /// </summary>
        private string BuildRequestXml(string uploadId, UploadPhase phase, long offset, int binaryPartId)
        {
            global::TextBuilder builder = new global::TextBuilder();
            string directoryName = base.y();
            UploadPhase currentPhase = phase;
            string result;
            bool flag;
            if (currentPhase != UploadPhase.CREATE){
                switch (currentPhase){
                case UploadPhase.CONTINUE:
                    builder.vc("<Request AddExpandoFieldTypeSuffix=\"true\" SchemaVersion=\"15.0.0.0\" LibraryVersion=\"16.0.0.0\" xmlns=\"http://schemas.microsoft.com/sharepoint/clientquery/2009\">").vc("<Actions>").vc("<ObjectPath Id=\"17\" ObjectPathId=\"16\" />").vc("<ObjectIdentityQuery Id=\"18\" ObjectPathId=\"16\"/>").vc("<Method Name=\"ContinueUpload\" Id=\"19\" ObjectPathId=\"16\">").vc("<Parameters>").vc("<Parameter Type=\"Guid\">{").vc(uploadId).vc("}</Parameter>").vc("<Parameter Type=\"Int64\">").vc(offset).vc("</Parameter>").vc("<Parameter Type=\"Binary\">").vc("<Include href=\"cid:http://sharepoint.microsoft.com/").vc(binaryPartId).vc("\" />").vc("</Parameter>").vc("</Parameters>").vc("</Method>").vc("</Actions>").vc("<ObjectPaths>").vc("<Method Id=\"16\" ParentId=\"3\" Name=\"GetFileByServerRelativeUrl\">").vc("<Parameters>").vc("<Parameter Type=\"String\">/");
                    // With site path s, directory d, folder f and file n, this builds /s/d/f/n.
                    // Each optional segment and its slash are left out when hY holds for it.
                    flag = !StringHelper.hY(this.sitePath);
                    if (flag){
                        builder.vc(this.sitePath).vc("/");
                    }
                    builder.vc(directoryName).vc("/");
                    flag = !StringHelper.hY(this.folderPath);
                    if (flag){
                        builder.vc(this.folderPath).vc("/");
                    }
                    builder.vc(this.fileName).vc("</Parameter>").vc("</Parameters>").vc("</Method>").vc("<Property Id=\"3\" ParentId=\"1\" Name=\"Web\" />").vc("<StaticProperty Id=\"1\" TypeId=\"{3747adcd-a3c3-41b9-bfab-4a64dd2f1e0a}\" Name=\"Current\" />").vc("</ObjectPaths>").vc("</Request>");
                    break;
                case UploadPhase.FINISH:
                    builder.vc("<Request AddExpandoFieldTypeSuffix=\"true\" SchemaVersion=\"15.0.0.0\" LibraryVersion=\"16.0.0.0\" xmlns=\"http://schemas.microsoft.com/sharepoint/clientquery/2009\">").vc("<Actions>").vc("<ObjectPath Id=\"21\" ObjectPathId=\"20\" />").vc("<ObjectIdentityQuery Id=\"22\" ObjectPathId=\"20\"/>").vc("<ObjectPath Id=\"24\" ObjectPathId=\"23\" />").vc("</Actions>").vc("<ObjectPaths>").vc("<Method Id=\"20\" ParentId=\"3\" Name=\"GetFileByServerRelativeUrl\">").vc("<Parameters>").vc("<Parameter Type=\"String\">/");
                    flag = !StringHelper.hY(this.sitePath);
                    if (flag){
                        builder.vc(this.sitePath).vc("/");
                    }
                    builder.vc(directoryName).vc("/");
                    flag = !StringHelper.hY(this.folderPath);
                    if (flag){
                        builder.vc(this.folderPath).vc("/");
                    }
                    builder.vc(this.fileName).vc("</Parameter>").vc("</Parameters>").vc("</Method>").vc("<Method Id=\"23\" ParentId=\"20\" Name=\"FinishUpload\">").vc("<Parameters>").vc("<Parameter Type=\"Guid\">{").vc(uploadId).vc("}</Parameter>").vc("<Parameter Type=\"Int64\">").vc(offset).vc("</Parameter>").vc("<Parameter Type=\"Binary\">").vc("<Include href=\"cid:http://sharepoint.microsoft.com/").vc(binaryPartId).vc("\" />").vc("</Parameter>").vc("</Parameters>").vc("</Method>").vc("<Property Id=\"3\" ParentId=\"1\" Name=\"Web\" />").vc("<StaticProperty Id=\"1\" TypeId=\"{3747adcd-a3c3-41b9-bfab-4a64dd2f1e0a}\" Name=\"Current\" />").vc("</ObjectPaths>").vc("</Request>");
                    break;
                default:
                    // CREATE is handled after this switch, so any phase other than the three
                    // listed ends here.
                    throw new System.ArgumentException("Invalid upload type: " + phase);
                }
                result = builder.ToString();
                return result;
            }
            // The create path stops at the folder, giving /s/d/f with no trailing slash after f.
            // The file name goes into AddUsingPath's DecodedUrl instead.
            builder.vc("<Request AddExpandoFieldTypeSuffix=\"true\" SchemaVersion=\"15.0.0.0\" LibraryVersion=\"16.0.0.0\" xmlns=\"http://schemas.microsoft.com/sharepoint/clientquery/2009\">").vc("<Actions>").vc("<ObjectPath Id=\"2\" ObjectPathId=\"1\"/>").vc("<ObjectPath Id=\"4\" ObjectPathId=\"3\"/>").vc("<ObjectPath Id=\"6\" ObjectPathId=\"5\"/>").vc("<ObjectIdentityQuery Id=\"7\" ObjectPathId=\"5\"/>").vc("<ObjectPath Id=\"9\" ObjectPathId=\"8\"/>").vc("<ObjectPath Id=\"11\" ObjectPathId=\"10\"/>").vc("<Method Name=\"StartUpload\" Id=\"13\" ObjectPathId=\"10\">").vc("<Parameters>").vc("<Parameter Type=\"Guid\">{").vc(uploadId).vc("}</Parameter>").vc("<Parameter Type=\"Binary\">").vc("<Include href=\"cid:http://sharepoint.microsoft.com/").vc(binaryPartId).vc("\"/>").vc("</Parameter>").vc("</Parameters>").vc("</Method>").vc("</Actions>").vc("<ObjectPaths>").vc("<StaticProperty Id=\"1\" TypeId=\"{3747adcd-a3c3-41b9-bfab-4a64dd2f1e0a}\" Name=\"Current\"/>").vc("<Property Id=\"3\" ParentId=\"1\" Name=\"Web\"/>").vc("<Method Id=\"5\" ParentId=\"3\" Name=\"GetFolderByServerRelativeUrl\">").vc("<Parameters>").vc("<Parameter Type=\"String\">/");
            bool flag2 = !StringHelper.hY(this.sitePath);
            if (flag2){
                builder.vc(this.sitePath).vc("/");
            }
            builder.vc(directoryName).vc("/");
            flag2 = !StringHelper.hY(this.folderPath);
            if (flag2){
                builder.vc(this.folderPath);
            }
            builder.vc("</Parameter>").vc("</Parameters>").vc("</Method>").vc("<Property Id=\"8\" ParentId=\"5\" Name=\"Files\"/>").vc("<Method Id=\"10\" ParentId=\"8\" Name=\"AddUsingPath\">").vc("<Parameters>").vc("").vc("<Property Name=\"DecodedUrl\" Type=\"String\">").vc(this.fileName).vc("</Property>").vc("</Parameter>").vc("<Parameter TypeId=\"{19eccee3-91d5-4335-9afc-cd7fe47e5493}\">").vc("<Property Name=\"Overwrite\" Type=\"Boolean\">true</Property>").vc("</Parameter>").vc("<Parameter Type=\"Binary\">").vc("<Include href=\"cid:http://sharepoint.microsoft.com/5000\"/>").vc("</Parameter>").vc("</Parameters>").vc("</Method>").vc("</ObjectPaths>").vc("</Request>");
            result = builder.ToString();
            return result;
        }
        public void SetChunkSizeMegabytes(int megabytes)
        {
            // Converts megabytes to bytes: 10 gives 10485760. The result fits in an int only for
            // values up to 2047.
            this.chunkSize = megabytes * 1024 * 1024;
        }
        public void SetFileUrl(string fileUrl)
        {
            // When the "/" check passes, the url is split at its last slash. For "a/b/x.pdf", with
            // the slash at index 3, fileName is taken from position 4 and folderPath from
            // positions 0 to 3.
            bool flag = !StringHelper.Pu(fileUrl, "/", true);
            if (!flag){
                this.fileName = global::StringUtil.G(fileUrl, fileUrl.LastIndexOf("/") + 1);
                this.folderPath = global::StringUtil.H(fileUrl, 0, fileUrl.LastIndexOf("/"));
            }else 
            {
                this.fileName = fileUrl;
            }
        }
    }
}
