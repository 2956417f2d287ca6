/*
 * Builds and sends SharePoint REST requests for attachment, file, folder, check-in and download
 * operations, and also obtains OAuth tokens and posts attachments over SOAP. Most operation
 * classes derive from Buf. Each reads inputs from the AyI operation and fills a URL template. It
 * then calls Buf.T(operation, url), which leaves a prepared request in field j, sends it, and
 * writes Success back onto the operation before calling ub. Some classes also write fields parsed
 * from the "/json/d" node of the response. Downloads derive from BuI: the subclass computes the
 * URL in Oa, and Buu fetches it; Buu also acts as the streaming HTTP callback for BuN's
 * current-user query. BuO first probes the site for its realm and client id through the
 * www-authenticate header, then requests tokens.
 */
namespace drarozo {
    /// <summary>
    /// T(operation, url) must run before T(method) or any use of j, since it sets both j and the
    /// context that T(method) writes results to.
    /// </summary>
    internal class Buf {
        /// <summary>
        /// Built by T(operation, url); subclasses send it through j.F(), j.B(...) or sJ().y(j,
        /// "POST") and read its status with j.Q().
        /// </summary>
        protected internal Bu j;
        /// <summary>
        /// Captured so that T(string method) can later write ErrorCode, ErrorMessage and Success to
        /// the same operation.
        /// </summary>
        private AyI context;
        public void T(AyI operation, string url) {
            context = operation;
            Kw connection = (Kw)operation.kd("connection");
            sd settings = NB.DL(connection);
            settings.vB(BuG.i());
            settings.vY("application/json");

            // useBearer is false for the SharePointOnPremise edition (as judged by lT.DW) or when
            // BEK.s accepts the connection; only then is a request digest fetched instead of
            // sending the OAuthAccessToken bearer value.
            bool useBearer = !lT.DW(operation.kj("Edition"), "SharePointOnPremise") && !BEK.s((rE)connection);

            if (!useBearer) {
                // AddRequestDigest uses and changes this same settings object, so it must run
                // before the nJ(url) below, which points settings back at the real target.
                AddRequestDigest(settings, url);
            } else {
                settings.vv("Bearer " + operation.kj("OAuthAccessToken"));
            }
            
            // Both values ask for verbose OData JSON, which is why parsing elsewhere starts at
            // "/json/d".
            settings.vU("application/json;odata=verbose");
            settings.w("application/json;odata=verbose");
            settings.nJ(url);
            j = new Bu(settings);
        }
        private void AddRequestDigest(sd settings, string url) {
            // Only URLs containing "/_api/" get a digest; any other URL goes out with neither
            // X-RequestDigest nor a bearer value.
            bool skip = !url.Contains("/_api/");
            if (!skip) {
                url = BBN.L(url, 0, url.IndexOf("/_api/")+6);
                settings.nJ(url + "contextinfo");
                Bu digestRequest = new Bu(settings);

                string response = new sJ().D(digestRequest);
                crO reader = new crO();
                reader.mA(response);
                // With no FormDigestValue node the header is skipped without error, and the later
                // request proceeds without it.
                skip = !reader.mp("/GetContextWebInformation/FormDigestValue");
                if (!skip) {
                    reader.z("/GetContextWebInformation/FormDigestValue");
                    // Set on the shared settings, so the header is part of the request T builds
                    // afterwards.
                    settings.J("X-RequestDigest", reader.F());
                }
            }
        }
        /// <summary>
        /// Sends j with the given HTTP method and turns most failure statuses into output instead
        /// of exceptions.
        /// </summary>
        protected internal void T(string method) {
            bool success = true;
            try {
                j.T(method);
            } catch (Jy ex) {
                int status = j.Q();
                string message = lT.XH(ex);
                // Statuses other than 401 and 500 become ErrorCode and ErrorMessage with Success
                // "false"; for example, a 404 yields ErrorCode "404", and execution continues to
                // the Success write.
                bool rethrow = status == 401 || status == 500;
                if (!rethrow) {
                    success = false;
                    context.IC("ErrorCode", string.Concat(status));
                    context.IC("ErrorMessage", message);
                } else {
                    // A 401 whose message lT.h matches against "The token is expired." becomes an
                    // fO with code "401"; every other 401 and every 500 rethrows the original Jy.
                    bool notExpired = status != 401 || !lT.h(message, "The token is expired.", true);
                    if (!notExpired) {
                        throw new fO("401", message);
                    }
                    throw;
                }
            }
            // Reached only when no exception escaped, so Success is "true" after a clean send and
            // "false" after a handled failure.
            context.IC("Success", string.Concat(success));
            context.ub();
        }
    }

    /// <summary>
    /// Adds content as a list item attachment by POSTing its bytes to AttachmentFiles/add;
    /// implements xp so GO can shape the parsed row.
    /// </summary>
    internal class Buh : Buf, yB, xp {
        public void Xv(AyI operation) {
            string siteUrl = operation.kj("Url");
            // ListTitle and FileName are placed inside single-quoted segments of the template,
            // hence the lT calls with "'"/"''" and then "+"/"%20".
            string listTitle = lT.DT(lT.kd(lT.DT(operation.kj("ListTitle"), "'", "''")), "+", "%20");
            string itemId = operation.kj("ItemId");
            string fileName = lT.DT(lT.kd(lT.DT(operation.kj("FileName"), "'", "''")), "+", "%20");
            string inputFilePath = operation.kj("InputFilePath");
            AOw content = (AOw)operation.kd("stream:content");
            // Passes when an InputFilePath is given or a stream:content object exists; with
            // neither, a 500 Jy is thrown before any request is built.
            bool check = !lT.ks(inputFilePath) || content != null;

            if (!check) {
                throw new Jy("500", "Either InputFilePath or Content is required.");
            }

            // A given InputFilePath takes precedence: content is reopened from that path even if
            // stream:content was also supplied.
            check = lT.ks(inputFilePath);
            if (!check) {
                content = (AOw)GAs.A(operation, inputFilePath, 2);
                Kw connection = (Kw)operation.kd("connection");
                connection.Q(Zl.Y, "AddAttachment");
            }
            
            // The formatted URL is stored back into the urlFormat field declared at the end of the
            // class, and that field is what T receives.
            urlFormat = lT.sx(urlFormat, siteUrl, listTitle, itemId, fileName);


            BsT body = new BsT();
            // The whole content is read into one byte array and copied into the body before T
            // prepares j.
            byte[] bytes = lT.e(content);
            body.o(bytes, 0, bytes.Length);
            T(operation, this.urlFormat);
            
            j.B(body.T());
            string response = new sJ().y(j, "POST");

            // Only status 200 leads to parsing; any other status produces no output row from this
            // method.
            check = !(j.Q() == 200);
            if (!check) {
                cG parser = new cG(operation);
                parser.R(this);
                // The parser gets this object through R and reads the response from /json/d.
                parser.x(response, "/json/d");
            }
        }
        public string qf() {
            string result = null;
            return result;
        }
        /// <summary>
        /// Reads ServerRelativeUrl from the current output row, clears the row's entries, and
        /// republishes the value as RelativeUrl with Success "true".
        /// </summary>
        public void GO(AyI operation) {
            string relativeUrl = operation.uq().jW("ServerRelativeUrl");
            operation.uq().uj().Clear();
            operation.uq().jq("*");
            operation.IC("RelativeUrl", relativeUrl);
            operation.IC("Success", "true");
            operation.ub();
        }
        private string urlFormat = "{0}/_api/web/lists/GetByTitle('{1}')/items({2})/AttachmentFiles/add(FileName='{3}')";
    }

    /// <summary>
    /// Checks in a file named by RelativeUrl and DocumentName with a Comment, and reports Success
    /// from the status code.
    /// </summary>
    internal class Bul : Buf, yB {
        private static readonly string urlFormat = "{0}/_api/web/GetFileByServerRelativeUrl('/{1}/{2}')/CheckIn(comment='{3}',checkintype=0)";

        public void Xv(AyI operation) {
            string siteUrl = operation.kj("Url");
            bool check = !lT.y(siteUrl, "/", false);
            if (!check) {
                siteUrl = BBN.L(siteUrl, 0, siteUrl.Length - 1);
            }
            
            // All three values sit in single-quoted URL segments, so each passes through lT.DT
            // with "'" and "''" before lT.kO.
            string relativeUrl = lT.kO(lT.DT(operation.kj("RelativeUrl"), "'", "''"));
            string documentName = lT.kO(lT.DT(operation.kj("DocumentName"), "'", "''"));
            string comment = lT.kO(lT.DT(operation.kj("Comment"), "'", "''"));

            // urlFormat is static readonly here, so the formatted URL goes straight to T instead
            // of being stored.
            T(operation, lT.sx(urlFormat, siteUrl, relativeUrl, documentName, comment));
            j.F();
            // Success is "true" only for 200; any other status that j.F() returns without throwing
            // gives "false".
            check = !(j.Q() == 200);
            if (!check) {
                operation.uq().YY("Success", "true");
            } else {
                operation.uq().YY("Success", "false");
            }
            operation.ub();
        }
        public string qf() {
            string result = null;
            return result;
        }
    }

    /// <summary>
    /// Checks out a file with the same status-200 rule; the site URL is used as given, with no
    /// trailing-slash removal.
    /// </summary>
    internal class Bud : Buf, yB {
        private string urlFormat = "{0}/_api/web/GetFileByServerRelativeUrl('/{1}/{2}')/CheckOut()";

        public void Xv(AyI operation) {
            string siteUrl = operation.kj("Url");
            string relativeUrl = lT.DT(lT.kd(lT.DT(operation.kj("RelativeUrl"), "'", "''")), "+", "%20");
            string documentName = lT.DT(lT.kd(lT.DT(operation.kj("DocumentName"), "'", "''")), "+", "%20");
            
            urlFormat = lT.sx(urlFormat, siteUrl, relativeUrl, documentName);
            T(operation, urlFormat);
            j.F();
            bool check = !(j.Q() == 200);

            if (!check) { 
                operation.uq().YY("Success", "true");
            } else {
                operation.uq().YY("Success", "false");
            }
            operation.ub();
        }
        public string qf() {
            string result = null;
            return result;
        }
    }

    /// <summary>
    /// Copies the file at SourceFileRelativeUrl to DestFileRelativeUrl, with Success from status
    /// 200.
    /// </summary>
    internal class Buv : Buf, yB {
        private string urlFormat = "{0}/_api/web/GetFileByServerRelativeUrl('{1}')/copyTo('{2}')";

        public void Xv(AyI operation) {
            string siteUrl = operation.kj("Url");
            
            // These paths get only the lT.DT call with " " and "%20", not the quote handling the
            // other operations apply.
            string sourceUrl = lT.DT(operation.kj("SourceFileRelativeUrl"), " ", "%20");
            string destinationUrl = lT.DT(operation.kj("DestFileRelativeUrl"), " ", "%20");
            
            urlFormat = lT.sx(urlFormat, siteUrl, sourceUrl, destinationUrl);

            T(operation, urlFormat);
            j.F();

            bool check = !(j.Q() == 200);
            if (!check) {
                operation.uq().YY("Success", "true");
            } else {
                operation.uq().YY("Success", "false");
            }
            operation.ub();
        }
        public string qf() {
            string result = null;
            return result;
        }
    }
    /// <summary>
    /// Creates a folder by POSTing an SP.Folder JSON body; the template takes only the site URL,
    /// and the location travels in the body.
    /// </summary>
    internal class BuM : Buf, yB, xp {
        private string urlFormat = "{0}/_api/web/folders";

        public void Xv(AyI operation) {
            string siteUrl = operation.kj("Url");
            string folderName = lT.DT(lT.kd(lT.DT(operation.kj("FolderName"), "'", "''")), "+", "%20");
            string relativeUrl = lT.DT(lT.kd(lT.DT(operation.kj("RelativeUrl"), "'", "''")), "+", "%20");
            urlFormat = lT.sx(urlFormat, siteUrl);
            T(operation, urlFormat);
            ch body = new ch();
            body.D("/json/__metadata/type", "SP.Folder", xw<xy>.akz);
            // The new folder's ServerRelativeUrl is the processed RelativeUrl and FolderName
            // joined with "/".
            body.D("/json/ServerRelativeUrl", relativeUrl + "/" + folderName, xw<xy>.akz);

            j.A(body.ToString());
            string response = new sJ().y(j, "POST");

            // Compared with 201, the Created status, rather than 200; any other status yields no
            // row.
            bool check = !(j.Q() == 201);
            
            if (!check) {
                cG parser = new cG(operation);
                parser.R(this);
                parser.x(response, "/json/d");
            }
        }
        public string qf() {
            string result = null;
            return result;
        }
        /// <summary>
        /// Publishes the new item's UniqueId as Id with Success "true".
        /// </summary>
        public void GO(AyI operation) {
            string uniqueId = operation.uq().jW("UniqueId");
            operation.uq().uj().Clear();
            operation.uq().jq("*");          
            operation.IC("Id", uniqueId);
            operation.IC("Success", "true");
            operation.ub();
        }
    }
    /// <summary>
    /// Targets one attachment of a list item by file name, issues j.B() with no body, and reports
    /// Success from status 200.
    /// </summary>
    internal class Bup : Buf, yB {
        private string urlFormat = "{0}/_api/web/lists/GetByTitle('{1}')/items({2})/AttachmentFiles('{3}')";

        public void Xv(AyI operation) {
            string siteUrl = operation.kj("Url");
            string listTitle = lT.DT(lT.kd(lT.DT(operation.kj("ListTitle"), "'", "''")), "+", "%20");
            string itemId = operation.kj("ItemId");
            string fileName = lT.DT(lT.kd(lT.DT(operation.kj("FileName"), "'", "''")), "+", "%20");
            
            urlFormat = lT.sx(urlFormat, siteUrl, listTitle, itemId, fileName);
            T(operation, urlFormat);
            j.B();
            bool check = !(j.Q() == 200);

            if (!check) {
                operation.uq().YY("Success", "true");
            } else {
                operation.uq().YY("Success", "false");
            }
            operation.ub();
        }
        public string qf() {
            string result = null;
            return result;
        }
    }
    /// <summary>
    /// Deletes or recycles a file by server-relative path; failures go through Buf.T(method), so
    /// they surface as ErrorCode and ErrorMessage.
    /// </summary>
    internal class Bur : Buf, yB {
        public void Xv(AyI operation) {
            string siteUrl = operation.kj("Url");
            siteUrl = lT.y(siteUrl, "/", false) ? BBN.L(siteUrl, 0, siteUrl.Length - 1) : siteUrl;
            
            string relativePath = operation.kj("RelativePath");
            
            relativePath = lT.x(relativePath, "", true) ? relativePath : "/" + relativePath;
            
            relativePath = lT.DT(relativePath, "'", "''");
            string sitePath = lT.DT(siteUrl, lT.DK(siteUrl, true), "");
            
            // When sitePath is non-empty and relativePath does not already match it per lT.h,
            // sitePath is prefixed so the path is server-relative.
            if (!(lT.ks(sitePath) || lT.h(relativePath, sitePath, true))) {
                relativePath = sitePath + relativePath;
            }
            relativePath = lT.kO(relativePath);
            
            // lT.DD gets false as its fallback, so the recycle() form is used unless Permanently
            // is set.
            bool recycle = !lT.DD(operation.kj("Permanently"), false);

            string url;
            if (!recycle) {
                // With Permanently set, the DELETE targets the file itself, otherwise its
                // recycle() action; both pass the path in the single-quoted @p1 alias.
                url = "{0}/_api/web/GetFileByServerRelativePath(decodedUrl=@p1)/?@p1='{1}'";
            } else {
                url = "{0}/_api/web/GetFileByServerRelativePath(decodedUrl=@p1)/recycle()?@p1='{1}'";
            }
            url = lT.sx(url, siteUrl, relativePath);
            T(operation, url);

            T("DELETE");
        }
        public string qf() {
            string result = null;
            return result;
        }
    }

    internal class Buq : Buf, yB {
        private string urlFormat = "{0}/_api/web/GetFileByServerRelativeUrl('/{1}/{2}')/UndoCheckOut()";

        public void Xv(AyI operation) {
            string siteUrl = operation.kj("Url");
            string relativeUrl = lT.DT(lT.kd(lT.DT(operation.kj("RelativeUrl"), "'", "''")), "+", "%20");
            string documentName = lT.DT(lT.kd(lT.DT(operation.kj("DocumentName"), "'", "''")), "+", "%20");
            
            urlFormat = lT.sx(urlFormat, siteUrl, relativeUrl, documentName);

            T(operation, urlFormat);
            j.F();
            bool check = !(j.Q() == 200);

            if (!check) {
                operation.uq().YY("Success", "true");
            } else {
                operation.uq().YY("Success", "false");
            }
            operation.ub();
        }
        public string qf() {
            string result = null;
            return result;
        }
    }

    /// <summary>
    /// Base for downloads: Xv calls the subclass's Oa, which sets ekr (request URL) and D (optional
    /// local path), then fetches ekr through Buu.
    /// </summary>
    internal abstract class BuI : yB {
        /// <summary>
        /// Set in Xv before Oa so subclasses can read inputs through it.
        /// </summary>
        protected internal AyI r;
        protected internal string ekr;
        /// <summary>
        /// Taken from the "file" input; when empty and no stream:FileStream is given, no output
        /// stream is attached to the downloader.
        /// </summary>
        protected internal string D;
        public abstract void Oa();        
        public void Xv(AyI operation) {
            r = operation;
            Oa();

            bool check = lT.ks(D);
            // A local path means a file is written, so the connection is notified with the
            // operation name first.
            if (!check) {
                Kw connection = (Kw)operation.kd("connection");
                connection.Q(Zl.Y, operation.kj("operationname"));
            }

            // A supplied stream:FileStream wins over D; GAs.i opens D only when no stream was
            // supplied.
            Buu downloader = new Buu();
            check = operation.kd("stream:FileStream") == null;
            if (!check) {
                downloader.s((AOw)operation.kd("stream:FileStream"));
            } else {
                check = lT.ks(D);
                if (!check) {
                    downloader.s((AOw)GAs.i(operation, D, 2));
                }
            }

            // downloader.s must precede p, because Prepare inside p reads the stored stream when
            // building the settings.
            byte[] data = downloader.p(operation, ekr, "GET");
            
            // Null or zero-length data leaves FileData unset.
            check = data == null || !(data.Length > 0);
            if (!check) {              
                // Encoding "NONE" per lT.DW selects lT.Xj; any other value, including empty,
                // selects lT.Hb.
                check = !lT.DW(operation.kj("Encoding"), "NONE");
                if (!check) {
                    operation.IC("FileData", lT.Xj(data));
                } else {                 
                    operation.IC("FileData", lT.Hb(data));
                }
            }
            
            // The stream is closed with uW, and any exception from that is ignored so Success is
            // still written.
            check = downloader.B() == null;
            if (!check) {
                try {
                    downloader.B().uW();
                } catch { }
            }

            // Written as "true" whenever the download returned; errors only surface as exceptions
            // above.
            operation.IC("Success", "true");
            operation.ub();
        }
       
        protected internal static string B(string url) {
            string result;
            bool check = !lT.y(url, "/", false);
            if (!check) {
                result = BBN.L(url, 0, url.Length - 1);
            } else {
                result = url;
            }
            return result;
        }
        public string qf() {
            string result = null;
            return result;
        }
    }

    internal class BuE : BuI {
        private static readonly string urlFormat = "{0}/_api/web/GetFileByServerRelativeUrl(@v)/$value?@v='{1}'";
        public static string[] eks = new string[] { "remotefile" };

        public override void Oa() {
            // Each required input is checked first, and an empty one throws with its name in the
            // message.
            foreach (string input in eks) {
                if (lT.ks(base.r.kj(input))) {
                    {
                        throw BOp.o("500", "The input, '{0}' must be specified.", input);
                    }
                }
            }
            
            D = base.r.kj("file");
            string remoteFile = base.r.kj("remotefile");
            string siteUrl = BuI.B(base.r.kj("url"));
            string hostPart = lT.DK(remoteFile, true);

            // A non-empty host part from lT.DK is cut out of remoteFile so an absolute URL becomes
            // a path.
            if (!lT.ks(hostPart)) {
                remoteFile = lT.DT(remoteFile, hostPart, "");
            }

            ekr = lT.sx(urlFormat, new string[] { siteUrl, lT.kc(ToRelativePath(remoteFile, siteUrl)) });
        }

        private string ToRelativePath(string remoteFile, string siteUrl) {
            string path = remoteFile;
            if (lT.x(remoteFile, "", true) || lT.x(remoteFile, "", true)) {
                // When lT.h matches "/Lists", everything from the first "/lists" on is kept in
                // lower case: "/sites/a/Lists/T/f.txt" gives "/lists/t/f.txt".
                if (lT.h(remoteFile, "/Lists", true)) {
                    path = remoteFile.ToLower().Substring(remoteFile.ToLower().IndexOf("/lists"));
                } else if (lT.h(remoteFile, siteUrl, true)) {
                    // Otherwise a match on siteUrl removes siteUrl, both compared in lower case,
                    // so the result is lower case as well.
                    path = lT.DT(remoteFile.ToLower(), siteUrl.ToLower(), "");
                } else {
                    // Neither match leaves the path unresolved, and a BOp error naming RemoteFile
                    // is thrown.
                    throw BOp.o("DownloadAttachment", "Please provide correct input for {0}.", "RemoteFile");
                }
            } else {
                // The lT.DT call with "\\" and "/" handles backslashes, and "/" is prefixed when
                // lT.x does not report a leading one.
                path = lT.DT(path, "\\", "/");
                
                if (!lT.x(path, "", false)) {
                    path = "/" + path;
                }
            }
            return path;
      }
    }

    /// <summary>
    /// Downloads from a library: the library name is resolved through the connection's metadata,
    /// then x builds the GetFileByServerRelativePath URL.
    /// </summary>
    internal class BuK : BuI {
        private static readonly string urlFormat = "{0}/_api/web/GetFileByServerRelativePath(decodedurl=@p1)/$value?@p1='{1}'";
        public static string[] ekt = new string[] { "library", "remotefile"};

        public override void Oa() {
            foreach (string input in ekt) {
                if (lT.ks(base.r.kj(input))) {
                    throw BOp.o("500", "The input, '{0}' must be specified.", input);
                }
            }

            D = base.r.kj("file");
            string siteUrl = base.r.kj("url");
            string remoteFile = base.r.kj("remotefile");           
            string library = ResolveLibrary(base.r.kj("library"));
            ekr = BuK.x(siteUrl, library, remoteFile);
        }

        /// <summary>
        /// Works out both the site URL to call and the server-relative path inside it.
        /// </summary>
        public static string x(string siteUrl, string library, string remoteFile) {
            siteUrl = BuI.B(siteUrl);
            string path;
            string sitePath;
            if (lT.x(remoteFile, "", true) || lT.x(remoteFile, "", true)) {
                // Here remoteFile must match library per lT.h, or a consistency error is thrown;
                // the site URL is then cut from remoteFile between where siteUrl and library
                // occur, compared in lower case.
                if (lT.h(remoteFile, library, true)) {
                    path = lT.DT(remoteFile, lT.DK(remoteFile, true), "");
                    siteUrl = BBN.L(remoteFile, remoteFile.ToLower().IndexOf(siteUrl.ToLower()), remoteFile.ToLower().IndexOf(library.ToLower()) - 1);
                } else {
                    throw BOp.o("DownloadDocument", "The input '{0}' must be consistent with the input '{1}'.", "Library", "RemoteFile");
                }
            } else {
                sitePath = "";
                int slashIndex = siteUrl.IndexOf("/", 8);
                if (slashIndex > -1) {
                    sitePath = "/" + BBN.L(siteUrl, slashIndex + 1);
                }

                // Matches only when siteUrl has no path after the host; the library and the first
                // segment of remoteFile are then appended to siteUrl.
                if (siteUrl.ToLower().EndsWith("-my.sharepoint.com")) {
                    siteUrl = siteUrl + "/" + library + "/" + BuK.GetFirstSegment(remoteFile);
                }

                remoteFile = lT.DT(remoteFile, "\\", "/");
                if (!lT.x(remoteFile, "", false)) {
                    remoteFile = "/" + remoteFile;
                }
                // Example: sitePath "/sites/team", library "Docs" and remoteFile "/a/b.txt" give
                // "/sites/team/Docs/a/b.txt".
                path = sitePath + "/" + library + remoteFile;
            }
            try {
                // If lT.kl throws, the failure is ignored and path keeps its previous value.
                path = lT.kl(path);
            } catch { };
            // Quote doubling comes after lT.kl and before lT.kc, and the result fills the
            // single-quoted @p1 value.
            path = lT.DT(path, "'", "''");
            path = lT.kc(path);
            string result = lT.sx(BuK.urlFormat, siteUrl, path);
            return result;
        }
        /// <summary>
        /// Returns text from index 1 (0 without a leading "/") up to the next "/" found from index
        /// 1, or "" when there is none; path must be non-empty, since path[0] is read.
        /// </summary>
        private static string GetFirstSegment(string path) {
            int slashIndex = path.IndexOf('/', 1);
            int start = path[0] == '/' ? 1 : 0;
            string segment;
            if (slashIndex > -1) {
                segment = BBN.L(path, start, slashIndex);
            } else {
                segment = "";
            }
            return segment;
        }
        /// <summary>
        /// Looks the lower-cased library up in the metadata; a non-empty entity type name is passed
        /// to ByT.B, and that result replaces the input. A metadata failure becomes a
        /// DownloadDocument BOp error with the original message.
        /// </summary>
        private string ResolveLibrary(string library) {          
            string result = library;
            Kw connection = (Kw)base.r.kd("connection");
            GpM metadata; 
            try {
                metadata = new GpM(connection.tY(null, null, null));
            } catch (System.Exception ex) {
                throw BOp.o("DownloadDocument", lT.XH(ex));
            }
            if (metadata.V(library.ToLower())) {
                string entityName = metadata.HO(library.ToLower(), "other:entitytypename");
                if (!lT.ks(entityName)) {
                    result = ByT.B(entityName);
                }
            }
            return result;
        }
        
    }

    /// <summary>
    /// HTTP helper that either returns a body as bytes (p) or streams and parses it into rows (Xv),
    /// acting as its own callback for header and body events.
    /// </summary>
    internal class Buu :  yB, Bh, Bf, sZ {
        /// <summary>
        /// Caught inside the W body callback and kept so the transfer can finish; Xv throws it
        /// afterwards.
        /// </summary>
        private System.Exception error;
        private hw textDecoder = null;
        /// <summary>
        /// Holds the start of the body; W stops adding once e() reports 2048 or more.
        /// </summary>
        private hB headBuffer = new hB();
        private cr responseParser;
        private AyI operation;
        private Bu httpRequest;

        /// <summary>
        /// Optional destination set through s before p or Xv; Prepare hands it to the settings.
        /// </summary>
        private AOw outputStream;
        public void Xv(AyI request) {
            // Order matters: Prepare builds httpRequest, InitParser creates the parser the
            // callbacks use, and this object is registered as Bh before w() sends.
            Prepare(request, request.kj("url"));
            InitParser(request);
            httpRequest.s((Bh)this);
            try {
                httpRequest.w();
            } finally {
                // g() runs in finally, so it happens even when w() throws.
                httpRequest.g();
            }
            bool check = outputStream == null;
            if (!check) {
                try {
                    outputStream.uW();
                } catch { }
            }
            // A stored body error is raised only after the stream is closed, wrapped in a Jy with
            // code "ExecuteRequest".
            check = error == null;
            if (!check) {
                throw new Jy("ExecuteRequest", lT.XH(error));
            }
            responseParser.s();
        }
        
        /// <summary>
        /// Prepares the request and has sh send it with the given method, returning the bytes; no
        /// parser is created on this path.
        /// </summary>
        public byte[] p(AyI request, string url, string method) {       
            Prepare(request, url);
            byte[] data = new sh().s(httpRequest, method);
            return data;
        }
        private void Prepare(AyI request, string url) {
            string edition = request.kj("edition");
            string accessToken = request.kj("OAuthAccessToken");

            // Throws only when the edition is SharepointOnline per lT.DW, the token is empty, and
            // UseSSO is not set; every other combination continues.
            bool check = !lT.DW(edition, "SharepointOnline") || !lT.ks(accessToken) || lT.Ds(request.kj("UseSSO"), false);
            if (!check) {
                throw new Jy("500", "Access token is required.");
            }

            operation = request;
            textDecoder = new hw("UTF8", (sZ)this);

            sd settings = new sd(operation.uX(), NB.DM(operation));

            check = lT.ks(accessToken);
            if (!check) {
                settings.vv("Bearer " + accessToken);
            }

            settings.nJ(url);

            bool isDownload = lT.DW(operation.kj("operationname"), "DownloadDocument") || lT.DW(operation.kj("operationname"), "DownloadAttachment");

            check = !isDownload;
            if (!check) {
                // Only for DownloadDocument and DownloadAttachment; -1 is the fallback, and only
                // positive values reach nf, so "30000" is applied while "0" or a missing value is
                // not.
                int readTimeout = lT.z(request.kj("ReadTimeout"), -1);

                check = readTimeout <= 0;
                if (!check) {
                    settings.nf(readTimeout);
                }
            }

            check = outputStream == null;
            if (!check) {
                settings.xw(outputStream);
            }

            httpRequest = new Bu(settings);
        }

        /// <summary>
        /// The parser repeats on the repeatElementXPath input, which BuN sets to
        /// "/entry/content/properties/".
        /// </summary>
        private void InitParser(AyI request) {
            responseParser = new cr(request);
            responseParser.J(true);
            responseParser.m(new BBv(), operation.kj("repeatElementXPath"), true);
        }

        public AOw B() {
            AOw result = outputStream;
            return result;
        }
        public void s(AOw stream) {
            outputStream = stream;
        }

        public void GP(int code, string text) { }
        
        public void f(string name, int code, string text) { }


        public void GG(int code, string text) { }

        
        public void S(int code) {
        }

        
        public void Gt(int code, string text) { }

        public void GH(string name, string value) {
            // Only content-type is passed on, giving the parser the response's content type.
            bool check = !lT.DW(name, "content-type");
            if (!check) {
                responseParser.A(value);
            }
        }
        
        public void k(int code, string name, string value) { }

        
        public void GW(string name, bool[] flags) { }

        
        public void t(string first, string second, string third, string fourth, string fifth, bool flag) { }

        public void W(byte[] data, string first, string second, string third, bool[] flags) { }

        public void Z(string text) {
        }

        
        public void GP(int code) {
        }
      
        public void j(string name, int code, string text) {
        }
      

        public void W(int kind, long position, int length, byte[] data) {
            // Only kind 1 events are handled; exceptions go into error instead of propagating.
            bool check = !(kind == 1);

            if (!check) {
                try {
                    // Past 2048 the chunks stop going into headBuffer but still reach the decoder.
                    check = headBuffer.e() >= 2048;
                    if (!check) {
                        headBuffer.c(data);
                    }
                    textDecoder.m(data, 0, data.Length);
                } catch (System.Exception ex) {
                    error = ex;
                }
            }
        }

        public string qf() {
            string result = null;
            return result;
        }
        

        public void GP(char[] buffer, int offset, int count) {
            // Decoded characters are pushed into the parser as they arrive.
            responseParser.J(buffer, offset, count);
        }
    }

    /// <summary>
    /// Queries /_api/web/currentuser through a nested Buu run and publishes Id, Title, Email and
    /// IsSiteAdmin.
    /// </summary>
    internal class BuN : yB, GGf {
        private AyI operation;
        public void Xv(AyI request) {
            operation = request;
            BGA inputs = operation.uY();
            
            lT.Dz(operation.uX(), inputs, false);

            string siteUrl = operation.kj("url");
            string currentUserUrl = lT.sO("{0}/_api/web/currentuser", siteUrl);
            
            inputs.YY("Url", currentUserUrl);
            inputs.YY("repeatElementXPath", "/entry/content/properties/");
            // This object is passed as the GGf handler alongside the prepared inputs.
            operation.Wf((yB) new Buu(), inputs, (GGf) this);
        }
        public string qf() {
            string result =null;
            return result; 
        }

        /// <summary>
        /// Copies the four user fields onto the operation, after handing fresh BBv and BBs objects
        /// to the output row through jb and ja.
        /// </summary>
        public void qu(BGA row) {
            string id = row.jW("Id");
            string title = row.jW("Title");
            string email = row.jW("Email");
            string isSiteAdmin = row.jW("IsSiteAdmin");

            operation.uq().jb(new BBv());
            operation.uq().ja(new BBs());

            operation.IC("Id", id);
            operation.IC("Title", title);
            operation.IC("Email", email);
            operation.IC("IsSiteAdmin", isSiteAdmin);
            operation.ub();
        }
    }

    /// <summary>
    /// Hands BuG("AccessToken") to the inherited D; YS supplies lT.DK of the connection's url.
    /// </summary>
    internal class Buw : Bph, yB {
        public string qf() {
            string result = "";
            return result;
        }

        public override string YS(rE connection, BrA settings) {
            string host = lT.DK(connection.WX("url"), true);
            return host;
        }

        public void Xv(AyI operation) {
            D(operation, new BuG("AccessToken"));
        }
    }
    /// <summary>
    /// Requests tokens from the accesscontrol.windows.net endpoint with the "CLIENT" flow, using
    /// the realm and client id the site reports.
    /// </summary>
    internal class BuO : yB {
        private string tokenUrlFormat = "https://accounts.accesscontrol.windows.net/{0}/tokens/OAuth/2";
        /// <summary>
        /// Filled by GetRealm from the quoted client_id value; Xv reads it only after GetRealm has
        /// run.
        /// </summary>
        private string resourceClientId;

        public void Xv(AyI operation) {
            // Retrieving Host name and Realm from input url.
            string host = this.GetHost(operation.kj("url"));
            // GetRealm also sets resourceClientId, which the resource value below depends on.
            string realm = this.GetRealm(operation, operation.kj("url"));

            bool check = !lT.ks(host);
            if (!check) {
                throw new Jy("500", "Retrieving SharePoint host name failed.");
            }

            check = !lT.ks(realm);
            if (!check) {
                throw new Jy("500", "Retrieving SharePoint realm failed.");
            }
                        
            // Creating BEA object and assigning values to it.
            BEA oauth = BEA.Qg(operation);
            oauth.oS("CLIENT");
            // Client id is qualified with the realm, so id "C" and realm "R" give "C@R"; the token
            // URL embeds the realm too.
            oauth.J(operation.kj("OAuthClientId") + "@" + realm);
            oauth.g(operation.kj("OAuthClientSecret"));
            oauth.U(operation.kj("CallbackUrl"));
            oauth.F(lT.sx(tokenUrlFormat, realm));

            // Adding resource value.
            BBv extraParams = new BBv();
            // Resource takes the form resourceClientId/host@realm, for example
            // "S/h.example.com@R".
            extraParams.T("resource", resourceClientId + "/" + host + "@" + realm);
            oauth.ot(extraParams);

            BIw.i(oauth, operation, true, 0);

            WriteTokens(operation, oauth);
        }

        /// <summary>
        /// Sends a request with a bare "Bearer" value and ignores the exception, since only the
        /// www-authenticate response header is needed.
        /// </summary>
        private string GetRealm(AyI operation, string url) {
            BGA inputs = operation.uY();
            lT.Dz(operation.uX(), inputs, false);
            sd settings = new sd(inputs, NB.DM(operation));

            Bu request = new Bu(settings);
            
            try {
                settings.vv("Bearer");
                settings.nJ(url);
                request.w();
            } catch { }
            
            BBv headers = request.T();
            BBf keys = headers.s();
            string authenticate = null;
            string realm = null;
            // Names are matched through lT.DW; if several match, the last one's value is kept.
            while (keys.vW()) {

                string key = (string) keys.vH();
                if (lT.DW("www-authenticate", key)) {
                    authenticate = (string) headers.x(key);
                }
            }
            if (!lT.ks(authenticate)) {
                string[] parts = BBN.D(authenticate, ",");
                if (parts != null && parts.Length > 0) {
                    for (int index = 0; index < parts.Length; index++) {
                        string part = parts[index];
                        // "Bearer realm=" is 13 characters, so the value starts at 13, and
                        // surrounding quotes are then dropped.
                        if (part.StartsWith("Bearer realm=")) {
                            realm = BBN.L(part, 13);
                            if (realm.StartsWith("\"")) {
                                realm = BBN.L(realm, 1, realm.Length - 1);
                            }
                        } else if (part.StartsWith("client_id=")) {
                            // "client_id=" is 10 characters; resourceClientId is set only when the
                            // value starts with a quote.
                            string clientId = BBN.L(part, 10);
                            if (clientId.StartsWith("\"")) {
                                resourceClientId = BBN.L(clientId, 1, clientId.Length - 1);
                            }
                        }
                    }
                }
            }
            return realm;
        }

        private string GetHost(string url) {
            int schemeEnd = url.IndexOf("//");

            string host;
            if (schemeEnd != -1) {
                int colonIndex = url.IndexOf(':', schemeEnd + 2);
                int slashIndex = url.IndexOf('/', schemeEnd + 2);
                if (colonIndex == -1) {
                    host = slashIndex == -1 ? BBN.L(url, schemeEnd + 2) : BBN.L(url, schemeEnd + 2, slashIndex);
                } else {
                    host = BBN.L(url, schemeEnd + 2, slashIndex);
                }
            } else {
                host = null;
            }
            return host;
        }
        
        /// <summary>
        /// Publishes the access token plus refresh_token and expires_in from the token response.
        /// </summary>
        private void WriteTokens(AyI operation, BEA oauth) {
            operation.IC("OAuthAccessToken", oauth.J());
            operation.IC("OAuthRefreshToken", (string) oauth.ga().x("refresh_token"));
            operation.IC("ExpiresIn", (string) oauth.ga().x("expires_in"));
            operation.ub();
        }
        public string qf() {
            string result = null;
            return result;
        }
    }

    internal class Buy : Bpd, yB {
        public string qf() {
            string result = "";
            return result;
        }

        public override string YZ(rE connection, BrA settings) {
            string host = lT.DK(connection.WX("url"), true);
            return host;
        }

        public void Xv(AyI operation) {
            D(operation, new BuG("AuthURL"));
        }
    }

    /// <summary>
    /// Moves a file into a folder for MoveAttachmentOrDocument and otherwise renames it in place,
    /// both via moveto with flags=1.
    /// </summary>
    internal class BuZ : Buf, yB, xp {
        private string urlFormat = "{0}/_api/web/getfilebyserverrelativeurl('{1}')/moveto(newurl='{2}',flags=1)";

        public string qf() {
            string result = null;
            return result;
        }

        public void Xv(AyI operation) {
            string siteUrl = operation.kj("url");
            string sourceFileUrl = operation.kj("sourcefileurl");
            
            string fileName;
            try {
                // An IOException from lT.p becomes a 500 Jy asking for a proper file URL.
                fileName = lT.p(sourceFileUrl);
            } catch (System.IO.IOException) {
                throw new Jy("500", "Please provide proper File Url with correct filename and extension.");
            }

            string destination;
            bool check = !lT.DW(operation.kj("operationname"), "MoveAttachmentOrDocument");
            if (!check) {
                // Folder "/sites/a/Docs2" with file "r.txt" gives "/sites/a/Docs2/r.txt"; a folder
                // already ending in "/" gets no extra slash.
                destination = operation.kj("DestinationFolderURL") + (lT.y(operation.kj("DestinationFolderURL"),"/", true) ? fileName : "/" + fileName);
            } else {
                // For a rename, lT.DT swaps the file name for newFileName: "/sites/a/Docs/r.txt"
                // with "s.txt" gives "/sites/a/Docs/s.txt".
                destination = lT.DT(sourceFileUrl, fileName, operation.kj("newFileName"));
            }
            
            urlFormat = lT.DT(lT.sx(urlFormat, siteUrl, sourceFileUrl, destination), " ", "%20");

            T(operation, urlFormat);
            j.F();
            // Written as "true" whenever j.F() returns; no status check is made.
            operation.IC("Success", "true");
            operation.ub();
        }

        public void GO(AyI operation) { }
    }
    
    /// <summary>
    /// Uploads content into the folder at RelativeUrl with AddUsingPath, then publishes the new
    /// file's UniqueId.
    /// </summary>
    internal class BNT : Buf, yB, xp {
        private string urlFormat ="{0}/_api/web/GetFolderByServerRelativePath(decodedurl='{1}')/Files/AddUsingPath(decodedurl='{2}',overwrite={3})";

        public void Xv(AyI operation) {
            string siteUrl = operation.kj("Url");
            string fileName = lT.DT(lT.kd(lT.DT(operation.kj("FileName"), "'", "''")), "+", "%20");
            string relativeUrl = lT.DT(lT.kd(lT.DT(operation.kj("RelativeUrl"), "'", "''")), "+", "%20");
            string inputFilePath = operation.kj("InputFilePath");            
            // Defaults to "true" when empty; any supplied text is put into the URL as given.
            string overwrite = !lT.ks(operation.kj("Overwrite")) ? operation.kj("Overwrite") : "true";
            AOw content = (AOw)operation.kd("stream:content");

            // A given InputFilePath replaces any stream:content object with the file at that path.
            bool check = lT.ks(inputFilePath);
            if (!check) {
                Kw connection = (Kw)operation.kd("connection");
                connection.Q(Zl.Y, "UploadDocument");
                content = (AOw)GAs.A(operation, inputFilePath, 2);
            }

            urlFormat = lT.sx(urlFormat, siteUrl, relativeUrl, fileName, overwrite);

            BsT body = new BsT();
            byte[] bytes = lT.e(content);
            body.o(bytes, 0, bytes.Length);
            T(operation, urlFormat);

            j.B(body.T());
            string response = new sJ().y(j, "POST");

            // Only status 200 is parsed into output; other statuses yield no row here.
            check = !(j.Q() == 200);

            if (!check) {
                cG parser = new cG(operation);
                parser.R(this);
                parser.x(response, "/json/d");
            }            
        }

        public string qf() {
            string result = null;
            return result;
        }

        public void GO(AyI operation) {
            string uniqueId = operation.uq().jW("UniqueId");
            operation.uq().uj().Clear();
            operation.uq().jq("*");
            operation.IC("Id", uniqueId);
            operation.IC("Success", "true");
            operation.ub();
        }
    }

    /// <summary>
    /// Adds an attachment through the ByN SOAP client, then builds the url output from the site URL
    /// and AddAttachmentResult.
    /// </summary>
    internal class BNG : yB, xp {
        /// <summary>
        /// Set in Xv and read by GO, so GO depends on Xv having run first.
        /// </summary>
        private string siteUrl;

        public void Xv(AyI operation) {
            ByN client = new ByN((object) this);

            Byv.N(operation, client);
            // When lT.L() is true, the client is told to use the platform HTTP client.
            if (lT.L()) {
                lT.Lu(operation, null);
                client.Mo("UsePlatformHTTPClient=true");
            }

            string cookies = client.Mo("HttpCookies");
            if (!lT.ks(cookies)) {
                client.Mo("HttpCookies=" + cookies);
            }

            // Missing list, itemid and file inputs become empty strings, and backslashes in file
            // become forward slashes.
            string list = operation.kj("list") == null ? "" : operation.kj("list");
            string itemId = operation.kj("itemid") == null ? "" : operation.kj("itemid");
            string file = operation.kj("file") == null ? "" : operation.kj("file").Replace("\\", "/");

            bool check = lT.ks(file);

            if (!check) {
                Kw connection = (Kw)operation.kd("connection");
                connection.Q(Zl.Y, "AddAttachment");
            }

            try {
                siteUrl = operation.kj("siteurl");

                check = !lT.ks(siteUrl);
                if (!check) {
                    throw BOp.o("SharePoint Exception", "URL is null or empty.");
                }

                // A trailing "/" is ensured because GO appends the result directly after siteUrl.
                siteUrl = siteUrl.EndsWith("/") ? siteUrl : siteUrl + "/";
                client.DJ(this);
                client.A(list);
                client.DT("/soap:Envelope/soap:Body/AddAttachmentResponse/");

                // With stream:content present, filename is required (error 908 otherwise) and
                // replaces file as the name sent with the content.
                check = operation.kd("stream:content") == null;

                if (!check) {
                    check = !lT.ks(operation.kj("filename"));
                    if (!check) {
                        throw new ByB(908, "FileName is required when content is not null");
                    }                        
                    file = operation.kj("filename");
                    client.o((AOw) operation.kd("stream:content"));
                }

                client.x(itemId, file);
            } catch (ByB ex) {
                Byv.p(operation, client, ex);
                Byv.B(operation, ex);
            } catch (Jy ex) {
                Byv.p(operation, client, ex);
                throw;
            }
            Byv.p(operation, client);
        }

        public string qf() {
            return null;
        }

        /// <summary>
        /// An empty addattachmentresult gives Success "false"; otherwise url is siteUrl followed by
        /// the result.
        /// </summary>
        public void GO(AyI operation) {
            BGA row = operation.uq();
            string result = row.jW("addattachmentresult");
            row.jY(false);

            bool check = !lT.ks(result);
            if (!check) {
                row.YY("Success", "false");
            } else {
                row.YY("url", siteUrl + result);
                row.YY("Success", "true");
            }
            operation.ub();
        }
    }
}
