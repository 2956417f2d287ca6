/*
 * Uploads a request body to a document library in chunks. Initialize takes the connection and site
 * path and then runs UploadChunks at once, so GetVersionCreatedDate and SetFilePath must be called
 * before it. Each chunk becomes one multipart XOP request: EnsureDigest adds the digest headers,
 * BuildChunkBody and BuildRequestXml build a StartUpload, ContinueUpload or FinishUpload body, and
 * SendChunk runs it through a RetryingExecutor and turns any reported errors into a
 * DetailedException.
 */
using System;

namespace DataProvider {

    using System;

    internal class MultipartFileUploader : SharePointListClient, IEntryLoader {
        public MultipartFileUploader(object owner) : base(owner)
{
        }

        /// <summary>
        /// Bytes per chunk, set only by GetVersionCreatedDate. It sizes every read buffer and
        /// decides when a short read marks the last chunk.
        /// </summary>
        private int chunkSize;

        private string fileName;

        private string folderPath;

        /// <summary>
        /// Prefixes every server-relative path in the request XML whenever it is set.
        /// </summary>
        private string sitePath;

        public ConnectionContext Connection;

        public void Initialize(RequestContext context)
{
            Connection = (ConnectionContext)context.Lk("connection");
            string siteUrl = context.La("siteUrl");
            // The position of "sites" is found on the lower-cased URL, so any casing matches, and
            // the cut starts there. A URL that fails the StringUtil.tC check leaves sitePath
            // unset.
            bool noSites = !StringUtil.tC(siteUrl, "sites", true);
            if (!noSites) {
                sitePath = StringSlicer.j(siteUrl, siteUrl.ToLower().IndexOf("sites"));
            }

            this.UploadChunks();
        }

        public void UploadChunks()
{
            // A new buffer is allocated after each send, so the next read never writes into the
            // array the previous request was built from.
            byte[] chunk = new byte[chunkSize];
            long offset = 0L;
            int read = 0;
            bool first = true;
            bool finishPending = false;
            DataStream input = GetRequestBody();
            // The XML part of each request is addressed by requestId and the binary part by
            // binaryId. Both start at 10000 and 110000 and are raised after Start and Continue,
            // but not after Finish.
            int requestId = 10000;
            int binaryId = requestId + 100000;
            // Written as the Guid parameter of every request, which ties the Start, Continue and
            // Finish calls of one upload together.
            string uploadId = StringUtil.H();
            // The loop runs while reads return bytes, or while finishPending is still set after a
            // short first chunk went out as Start. With chunkSize 4,194,304, reads of 4,194,304,
            // 4,194,304 and 1,000 bytes send Start at offset 0, Continue at 4,194,304 and Finish
            // at 8,388,608. A single short read sends Start with the data, then a zero-byte Finish
            // when the next read returns nothing.
            while (((read = StringUtil.E(input, chunk)) > 0) || (finishPending)) {
                ResetRequest();
                // EnsureDigest is called on every pass, so every chunk request receives the digest
                // headers.
                this.EnsureDigest(((SoapRequestHandler)this).settings);
                bool check = read >= chunkSize;
                if (!check) {
                    finishPending = true;
                }

                check = !first;
                if (!check) {
                    BuildChunkBody(chunk, requestId, uploadId, offset, binaryId, read, UploadKind.Start);
                    first = false;
                    requestId++;
                    binaryId++;
                } else {
                    check = !finishPending;
                    if (!check) {
                        BuildChunkBody(chunk, requestId, uploadId, offset, binaryId, read, UploadKind.Finish);
                        finishPending = false;
                    } else {
                        BuildChunkBody(chunk, requestId, uploadId, offset, binaryId, read, UploadKind.Continue);
                        requestId++;
                        binaryId++;
                    }

                }

                // offset counts the bytes sent before the current chunk, so each Continue or
                // Finish states where its bytes begin.
                offset += read;
                SendChunk();
                chunk = new byte[chunkSize];
            }


        }

        private void SendChunk()
{
            // DetailedException from the executor passes through unchanged, and any other
            // exception is rewrapped with "MultipartUploadDocument". Errors the executor collected
            // without throwing are also fatal and are reported through the first one.
            RetryingExecutor executor = new RetryingExecutor((IDatabase)Connection, (IEntryLoader)this);
            try {
                executor.ExecuteWithRetry();
            } catch (DetailedException) {
                throw;
            } catch (Exception ex) {
                throw new DetailedException("MultipartUploadDocument", StringUtil.xB((Exception)ex));
            }

            RecordList2<ParseErrorDetails> errors = executor.GetErrors();
            bool hasErrors = errors.Length() > 0;
            if (hasErrors) {
                throw new DetailedException("MultipartUploadDocument", StringUtil.xB((errors.GetAt(0))));
            }

        }

        public void ExecuteWithRetry()
{
            // Prepares the endpoint and connection settings, then checks the response text, which
            // throws when it carries error info.
            this.PrepareRequest();
            this.SetMethodName(ReadBufferedText());
        }

        public RecordList2<AttributeCollection2> ExecuteQueryWithRetry()
{
            // Always returns null.
            RecordList2<AttributeCollection2> result = null;

            return result;
        }

        protected internal void SetMethodName(string response)
{
            // When the reader reports the "$.[0].ErrorInfo" path, its entries are walked by index,
            // keeping the values named ErrorMessage and ErrorTypeName. Unless StringUtil.vO flags
            // both, the exception text is the type name followed by ": " and the message, with
            // each part left out when flagged. A response without that path returns quietly.
            JsonResponseReader reader = new JsonResponseReader();
            reader.C("StringProcessingOptions=1");
            reader.P(response);
            bool check = !reader.r("$.[0].ErrorInfo");
            if (!check) {
                reader.l("$.[0].ErrorInfo");
                check = reader.P() <= 0;
                if (!check) {
                    string errorMessage = "", errorType = "";
                    int i = 0;
                    while (i < reader.P()) {
                        check = !StringUtil.tA("ErrorMessage", reader.v(i));
                        if (!check) {
                            errorMessage = reader.E(i);
                        } else {
                            check = !StringUtil.tA("ErrorTypeName", reader.v(i));
                            if (!check) {
                                errorType = reader.E(i);
                            }

                        }

                        i++;
                    }

                    check = !(StringUtil.vO(errorMessage) && StringUtil.vO(errorType));
                    if (check) {
                        throw new DetailedException("MultipartUploadDocument", (StringUtil.vO(errorType) ? "" : errorType) + (StringUtil.vO(errorMessage) ? "" : ": " + errorMessage));
                    }
                }
            }
        }

        private void PrepareRequest()
{
            SetBufferSize((1));
            ((SharePointClient)this).LoadSetting(base.GetUserName());
            ApplyPassword((GetPassword()));
            SetTimeout((0));
            EnsureFormCookies();
            EnsureOnlineCookies();
            SetKeepAlive(true);
            // Both branches set HTTP method value 2. A non-empty SiteUrl is used as the endpoint
            // as given; otherwise the ProcessQuery service path is appended to SiteUrlBase.
            bool noSiteUrl = SiteUrl.GetLength() <= 0;
            if (!noSiteUrl) {
                ApplyEndpoint(SiteUrl.GetText());
                SetHttpMethod((2));
            } else {
                TextBuilder3 endpoint = new TextBuilder3();
                endpoint.SetText(SiteUrlBase.GetText());
                endpoint.Append("_vti_bin/client.svc/ProcessQuery");
                ApplyEndpoint(endpoint.GetText());
                SetHttpMethod((2));
            }

        }

        internal void EnsureDigest(HttpRequest2 request)
{
            // The digest and its expiry live in the connection's row cache, so all requests on
            // that connection share them. A cached digest is reused only when StringUtil.vO does
            // not flag it and its stored expiry is not below DateTimeParser.E().EF() minus 1800.
            // Otherwise a GetUpdatedFormDigestInformation SOAP call fetches a new one.
            ICacheEntry cache = Connection.GetRowCache2();
            string digest = (string)ConnectionHelper.GetStoredValue(cache, "X-Request-Digest");
            bool expired = StringUtil.tH(((string)ConnectionHelper.GetStoredValue(cache, "X-Request-Digest-Expire-Time")), 0L) < ((DateTimeParser.E().EF()) - 1800);
            bool valid = !StringUtil.vO(digest) && !expired;
            if (!valid) {
                EnsureFormCookies();
                EnsureOnlineCookies();
                // The SOAP call goes to sites.asmx under SiteUrl when that is non-empty, else
                // under SiteUrlBase. The URL is set on the passed request, from which the new
                // HttpRequest is constructed.
                valid = SiteUrl.GetLength() <= 0;
                if (!valid) {
                    request.SetUrl((SiteUrl.GetText() + "_vti_bin/sites.asmx"));
                } else {
                    request.SetUrl((SiteUrlBase.GetText() + "_vti_bin/sites.asmx"));
                }

                HttpRequest digestRequest = new HttpRequest(request);
                digestRequest.SetBody("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" " +
                      "xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">\n  " +
                      "<soap:Body>\n <GetUpdatedFormDigestInformation xmlns=\"http://schemas.microsoft.com/sharepoint/soap/\" />\n " +
                      " </soap:Body>\n</soap:Envelope>");
                string responseText = new RecordingListener().ba(digestRequest);
                XmlNavigator navigator = new XmlNavigator();
                navigator.Al(responseText);
                valid = !navigator.AO("/soap:Envelope/soap:Body/GetUpdatedFormDigestInformationResponse/GetUpdatedFormDigestInformationResult/DigestValue");
                if (!valid) {
                    navigator.z("/soap:Envelope/soap:Body/GetUpdatedFormDigestInformationResponse/GetUpdatedFormDigestInformationResult/DigestValue");
                    digest = navigator.Y();
                    ConnectionHelper.SetStoredValue(cache, "X-Request-Digest", digest);
                    // The new expiry is derived from the text after the first comma of the digest
                    // value, not from the time of the call.
                    ConnectionHelper.SetStoredValue(cache, "X-Request-Digest-Expire-Time", StringUtil.vk(DateTimeParser.q(StringSlicer.j(digest, digest.IndexOf(",") + 1)).EF()));
                }
            }

            // These headers are set on every call with whatever digest is held at this point. If
            // the response lacked a DigestValue, that is the previously cached value.
            request.SetHeader("X-RequestDigest", digest);
            request.SetHeader("X-RequestForceAuthentication", "true");
            request.SetHeader("X-FORMS_BASED_AUTH_ACCEPTED", "f");
            request.SetHeader("Expect", "100-continue");
        }

        private void BuildChunkBody(byte[] data, int requestId, string uploadId, long offset, int binaryId, int length, UploadKind kind)
{
            // Builds the body as three streams: a head holding the XML part's header, the request
            // XML and the binary part's header; the chunk bytes; and a tail that closes the
            // multipart message. The start parameter of the content type points at the XML part's
            // Content-ID, which is built from requestId.
            SqlBuilder head = new SqlBuilder();
            SqlBuilder tail = new SqlBuilder();
            System.IO.Stream[] parts = new System.IO.Stream[3];
            byte[] prefix = new byte[0];
            string boundary = "####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####";
            HttpRequest2 request = ((SoapRequestHandler)this).settings;
            request.SetContentType((("multipart/related;type=\"application/xop+xml\";boundary=\"" + boundary) + "\";start=\"<http://sharepoint.microsoft.com/client/" + requestId) + ">\";start-info=\"application/xml\"");
            string body = BuildRequestXml(uploadId, kind, offset, binaryId);
            string xmlPartHeader = (("--" + boundary) + "\r\nContent-ID: <http://sharepoint.microsoft.com/client/" + requestId) +
                          ">\r\nContent-Transfer-Encoding: 8bit\r\nContent-Type: application/xop+xml;charset=utf-8;type=\"application/xml\"\r\nContent-Length: " + body.Length + "\r\n\r\n";
            string binaryPartHeader = (("\r\n--" + boundary) + "\r\nContent-ID: <http://sharepoint.microsoft.com/" + binaryId) +
                        ">\r\nContent-Transfer-Encoding: binary\r\nContent-Type: application/octet-stream\r\nContent-Length: " + ((length > 0) ? length : 0) +
                        "\r\n\r\n";
            head.NM(xmlPartHeader).NM(body).NM(binaryPartHeader);
            // When the buffer is longer than the bytes read, only the first length bytes are sent,
            // so a 1,000-byte final read from a 4,194,304-byte buffer gives a 1,000-byte payload.
            // A length of 0 sends an empty payload, and a full buffer is sent as it is.
            if ((data.Length > length) && (length > 0)) {
                prefix = CopyPrefix(data, length);
            }

            BinaryValue payload = new BinaryValue((length > 0) ? (((prefix.Length > 0) ? prefix : data)) : (new byte[0]));
            // Start requests get an extra empty binary part with Content-ID 5000, which the
            // AddUsingPath call in the Start XML references.
            if (kind == UploadKind.Start) {
                tail.NM("\r\n--").NM(boundary).NM("\r\nContent-ID: <http://sharepoint.microsoft.com/5000>\r\nContent-Transfer-Encoding: binary\r\n").
                    NM("Content-Type: application/octet-stream").NM("\r\nContent-Length: 0\r\n\r\n");
            }

            tail.NM("\r\n--").NM(boundary).NM("--");
            parts[0] = (System.IO.Stream)(DataStream)(new BinaryValue(StringUtil.rE(head.ToString(), StringUtil.arv)));
            parts[1] = (System.IO.Stream)(DataStream)(payload);
            parts[2] = (System.IO.Stream)(DataStream)(new BinaryValue(StringUtil.rE(tail.ToString(), StringUtil.arv)));
            ((SoapRequestHandler)this).settings.SetAttachedFile((DataStream)(System.IO.Stream)(new CombinedStream(parts)));
        }

        private byte[] CopyPrefix(byte[] data, int count)
{
            byte[] copy = new byte[count];
            Clock.U(data, 0, copy, 0, count);
            byte[] result = copy;
            return result;
        }

        private string BuildRequestXml(string uploadId, UploadKind kind, long offset, int binaryId)
{
            // The path is "/", then sitePath and "/" when set, then the library name and "/", then
            // folderPath. Start stops there and targets the folder, where AddUsingPath adds
            // fileName with Overwrite true before StartUpload. Continue and Finish add "/" after a
            // set folderPath, then the file name, and pass the upload id, byte offset and binary
            // part. With sitePath "sites/team", library "Docs", folder "a/b" and file "f.txt", the
            // paths are "/sites/team/Docs/a/b" and "/sites/team/Docs/a/b/f.txt".
            SqlBuilder xml = new SqlBuilder();

            string libraryName = GetLibraryName(), result;
            switch (kind) {
            case UploadKind.Start: {
                    xml.NM(("<Request AddExpandoFieldTypeSuffix=\"true\" SchemaVersion=\"15.0.0.0\" LibraryVersion=\"16.0.0.0\" xmlns=\"http://schemas.microsoft.com/sharepoint/clientquery/2009\">")).
                       NM("<Actions>").NM("<ObjectPath Id=\"2\" ObjectPathId=\"1\"/>").NM("<ObjectPath Id=\"4\" ObjectPathId=\"3\"/>").NM("<ObjectPath Id=\"6\" ObjectPathId=\"5\"/>").
                       NM("<ObjectIdentityQuery Id=\"7\" ObjectPathId=\"5\"/>").NM("<ObjectPath Id=\"9\" ObjectPathId=\"8\"/>").NM("<ObjectPath Id=\"11\" ObjectPathId=\"10\"/>").
                       NM("<Method Name=\"StartUpload\" Id=\"13\" ObjectPathId=\"10\">").NM("<Parameters>").NM("<Parameter Type=\"Guid\">{").NM(uploadId).NM("}</Parameter>").
                       NM("<Parameter Type=\"Binary\">").NM("<Include href=\"cid:http://sharepoint.microsoft.com/").NM((object)binaryId).NM("\"/>").NM("</Parameter>").NM("</Parameters>").
                       NM("</Method>").NM("</Actions>").NM("<ObjectPaths>").NM("<StaticProperty Id=\"1\" TypeId=\"{3747adcd-a3c3-41b9-bfab-4a64dd2f1e0a}\" Name=\"Current\"/>").
                       NM("<Property Id=\"3\" ParentId=\"1\" Name=\"Web\"/>").NM("<Method Id=\"5\" ParentId=\"3\" Name=\"GetFolderByServerRelativeUrl\">").NM("<Parameters>").
                       NM("<Parameter Type=\"String\">/");
                    bool empty = StringUtil.vO((sitePath));
                    if (!empty) {
                        xml.NM(sitePath).NM("/");
                    }

                    xml.NM(libraryName).NM("/");
                    empty = StringUtil.vO((folderPath));
                    if (!empty) {
                        xml.NM(folderPath);
                    }

                    xml.NM("</Parameter>").NM("</Parameters>").NM("</Method>").NM("<Property Id=\"8\" ParentId=\"5\" Name=\"Files\"/>").NM("<Method Id=\"10\" ParentId=\"8\" Name=\"AddUsingPath\">").
                       NM("<Parameters>").NM("").NM("<Property Name=\"DecodedUrl\" Type=\"String\">").NM(fileName).NM("</Property>").NM("</Parameter>").
                       NM("<Parameter TypeId=\"{19eccee3-91d5-4335-9afc-cd7fe47e5493}\">").NM("<Property Name=\"Overwrite\" Type=\"Boolean\">true</Property>").NM("</Parameter>").
                       NM("<Parameter Type=\"Binary\">").NM("<Include href=\"cid:http://sharepoint.microsoft.com/5000\"/>").NM("</Parameter>").NM("</Parameters>").
                       NM("</Method>").NM("</ObjectPaths>").NM("</Request>");
                }
                break;

            case UploadKind.Continue: {
                    xml.NM(("<Request AddExpandoFieldTypeSuffix=\"true\" SchemaVersion=\"15.0.0.0\" LibraryVersion=\"16.0.0.0\" xmlns=\"http://schemas.microsoft.com/sharepoint/clientquery/2009\">")).
                       NM("<Actions>").NM("<ObjectPath Id=\"17\" ObjectPathId=\"16\" />").NM("<ObjectIdentityQuery Id=\"18\" ObjectPathId=\"16\"/>").
                       NM("<Method Name=\"ContinueUpload\" Id=\"19\" ObjectPathId=\"16\">").NM("<Parameters>").NM("<Parameter Type=\"Guid\">{").NM(uploadId).NM("}</Parameter>").
                       NM("<Parameter Type=\"Int64\">").NM((object)offset).NM("</Parameter>").NM("<Parameter Type=\"Binary\">").NM("<Include href=\"cid:http://sharepoint.microsoft.com/").NM((object)binaryId).
                       NM("\" />").NM("</Parameter>").NM("</Parameters>").NM("</Method>").NM("</Actions>").NM("<ObjectPaths>").
                       NM("<Method Id=\"16\" ParentId=\"3\" Name=\"GetFileByServerRelativeUrl\">").NM("<Parameters>").NM("<Parameter Type=\"String\">/");
                    bool empty = StringUtil.vO((sitePath));
                    if (!empty) {
                        xml.NM(sitePath).NM("/");
                    }

                    xml.NM(libraryName).NM("/");
                    empty = StringUtil.vO((folderPath));
                    if (!empty) {
                        xml.NM(folderPath).NM("/");
                    }

                    xml.NM(fileName).NM("</Parameter>").NM("</Parameters>").NM("</Method>").NM("<Property Id=\"3\" ParentId=\"1\" Name=\"Web\" />").
                       NM("<StaticProperty Id=\"1\" TypeId=\"{3747adcd-a3c3-41b9-bfab-4a64dd2f1e0a}\" Name=\"Current\" />").NM("</ObjectPaths>").NM("</Request>");
                }
                break;

            case UploadKind.Finish: {
                    xml.NM(("<Request AddExpandoFieldTypeSuffix=\"true\" SchemaVersion=\"15.0.0.0\" LibraryVersion=\"16.0.0.0\" xmlns=\"http://schemas.microsoft.com/sharepoint/clientquery/2009\">")).
                       NM("<Actions>").NM("<ObjectPath Id=\"21\" ObjectPathId=\"20\" />").NM("<ObjectIdentityQuery Id=\"22\" ObjectPathId=\"20\"/>").
                       NM("<ObjectPath Id=\"24\" ObjectPathId=\"23\" />").NM("</Actions>").NM("<ObjectPaths>").
                       NM("<Method Id=\"20\" ParentId=\"3\" Name=\"GetFileByServerRelativeUrl\">").NM("<Parameters>").NM("<Parameter Type=\"String\">/");
                    bool empty = StringUtil.vO((sitePath));
                    if (!empty) {
                        xml.NM(sitePath).NM("/");
                    }

                    xml.NM(libraryName).NM("/");
                    empty = StringUtil.vO((folderPath));
                    if (!empty) {
                        xml.NM(folderPath).NM("/");
                    }

                    xml.NM(fileName).NM("</Parameter>").NM("</Parameters>").NM("</Method>").NM("<Method Id=\"23\" ParentId=\"20\" Name=\"FinishUpload\">").NM("<Parameters>").
                       NM("<Parameter Type=\"Guid\">{").NM(uploadId).NM("}</Parameter>").NM("<Parameter Type=\"Int64\">").NM((object)offset).NM("</Parameter>").NM("<Parameter Type=\"Binary\">").
                       NM("<Include href=\"cid:http://sharepoint.microsoft.com/").NM((object)binaryId).NM("\" />").NM("</Parameter>").NM("</Parameters>").NM("</Method>").NM("<Property Id=\"3\" ParentId=\"1\" Name=\"Web\" />").
                       NM("<StaticProperty Id=\"1\" TypeId=\"{3747adcd-a3c3-41b9-bfab-4a64dd2f1e0a}\" Name=\"Current\" />").NM("</ObjectPaths>").NM("</Request>");
                }
                break;

            default:
                // Any kind other than the three handled above throws ArgumentException.
                throw new ArgumentException("Invalid upload type: " + kind);
            }
            result = xml.ToString();
            return result;
        }

        public void GetVersionCreatedDate(int chunkSizeMb)
{
            // Sets chunkSize from a size in megabytes, so 10 gives 10,485,760 bytes. The product
            // is an int and stays in range only for inputs up to 2047.
            chunkSize = chunkSizeMb * 1024 * 1024;
        }

        public void SetFilePath(string path)
{
            // LastIndexOf("/") is the split point, with the text after it going to fileName and
            // the text before it to folderPath. A path that fails the StringUtil.tC check becomes
            // fileName whole and leaves folderPath as it was.
            bool noFolder = !StringUtil.tC(path, "/", true);
            if (!noFolder) {
                fileName = StringSlicer.j(path, path.LastIndexOf("/") + 1);
                folderPath = StringSlicer.g(path, 0, path.LastIndexOf("/"));
            } else {
                fileName = path;
            }

        }
    }

}
