/*
 * Drives a SharePoint document library through two channels. The first is form-encoded RPC posts
 * that PostRpcRequest sends to the site's author.dll endpoint or to the dwu override. The second
 * is SOAP calls built through the base class, used for list queries, version history and the SOAP
 * check-in and checkout. Most public operations first call EnsureLibrary, which resolves the
 * configured library name once and caches it in libraryUrl; request paths are then that URL, a
 * slash and the bracket-escaped document name. RPC operations share the request, requestBody and
 * response buffers, and most pass the reply to CheckResponse. Options are read and written by name
 * through GetQueryProperty, and version results are both stored and forwarded to the
 * IDocumentOperation given to the constructor.
 */
namespace SharePointConnector
{
    using System;

    internal class DocumentLibraryClient : ServiceBase
    {
        /// <summary>
        /// Sent as checkoutToLocal by the SOAP checkout only; the RPC checkout ignores it. The
        /// constructor sets it to false, and only the CheckOutToLocal setting changes it.
        /// </summary>
        private bool checkOutToLocal;
        /// <summary>
        /// Chooses SOAP over RPC for CheckIn and CheckOut only; every other operation keeps its
        /// fixed channel. Reset does not touch it, so the choice survives between requests.
        /// </summary>
        private bool useSoap;
        private bool includeOrderById;
        private bool includeFieldsWithViewId;
        /// <summary>
        /// When true, DownloadFile runs even without a local path, a stream or the DownloadDocument
        /// command name.
        /// </summary>
        private bool allowTransferEventOnly;
        /// <summary>
        /// Check-in type for the SOAP CheckInFile call. The constructor value -1 means the
        /// CheckinType parameter is left out, and Reset does not restore it.
        /// </summary>
        private int checkInType;
        /// <summary>
        /// Chooses which field list the DocumentField* settings read: a negative value means
        /// fieldValues, otherwise the entry at this index in documentFields. Reset sets it to -1.
        /// </summary>
        private int documentIndex;
        /// <summary>
        /// Set by UploadFile and consumed by the next PostRpcRequest, which attaches the file only
        /// while it is true and then clears it.
        /// </summary>
        private bool isUpload;
        /// <summary>
        /// When true, library names are matched against the site's list collection; when false they
        /// are only copied with some characters dropped. The constructor sets it to true and Reset
        /// leaves it alone.
        /// </summary>
        private bool resolveLibraryNames;
        private bool reservedFlag;
        private bool storeDocumentList;
        /// <summary>
        /// Number parsed from the status line of the last RPC reply, or 0 when the reply had none;
        /// each CheckResponse call overwrites it.
        /// </summary>
        private int lastStatus;
        /// <summary>
        /// Byte offset where DownloadFile starts reading; when positive it becomes an open-ended
        /// HTTP Range header. Reset sets it to 0.
        /// </summary>
        private long rangeOffset;
        /// <summary>
        /// True while EnsureLibrary is resolving the library, from its first step until it returns
        /// normally.
        /// </summary>
        public bool InLibraryLookup;
        /// <summary>
        /// Builds a client with no owner; the two-argument constructor does all the setup.
        /// </summary>
        public DocumentLibraryClient(object operation) : this(operation, null)
        {
        }
        /// <summary>
        /// Receives version events from ForwardDocumentEvent. It stays null when the constructor
        /// argument is not an IDocumentOperation, and events are then dropped.
        /// </summary>
        private IDocumentOperation operation = null;
        /// <summary>
        /// Configured library name. EnsureLibrary refuses to run while it is empty, and
        /// ResolveLibraryUrl turns it into libraryUrl.
        /// </summary>
        private TextBuilder libraryName = new TextBuilder();
        private TextBuilder rawEntry = new TextBuilder();
        private TextBuilder subfolder = new TextBuilder();
        /// <summary>
        /// pagingId holds the raw item id; pagingPosition is the paging string that SetPagingId
        /// builds from it and BuildQueryOptions sends.
        /// </summary>
        private TextBuilder pagingId = new TextBuilder();
        private TextBuilder scope = new TextBuilder();
        private TextBuilder docMetaInfo = new TextBuilder();
        private TextBuilder docComment = new TextBuilder();
        private TextBuilder rowLimit = new TextBuilder();
        /// <summary>
        /// Cached library path that every request URL starts with. It is filled on first use,
        /// cleared by SetLibrary when the name changes, written directly by the LibraryName
        /// setting, and not touched by Reset.
        /// </summary>
        private TextBuilder libraryUrl = new TextBuilder();
        private TextBuilder viewId = new TextBuilder();
        private TextBuilder lastModified = new TextBuilder();
        private TextBuilder query = new TextBuilder();
        private TextBuilder pagingPosition = new TextBuilder();
        /// <summary>
        /// VersionInfo entries from the last LoadVersions call, read back by index through the
        /// GetVersion* accessors.
        /// </summary>
        private ItemList versions = new ItemList();
        private ItemList documentFields = new ItemList();
        /// <summary>
        /// Shared buffers: request is assembled by each operation, some callers copy it into
        /// requestBody, PostRpcRequest posts it, and the reply lands in response. Each operation
        /// overwrites them.
        /// </summary>
        private TextBuilder response = new TextBuilder();
        private TextBuilder requestBody = new TextBuilder();
        private TextBuilder request = new TextBuilder();
        private TextBuilder reservedText = new TextBuilder();
        private TextBuilder documentPath = new TextBuilder();
        /// <summary>
        /// Address of a specific version to download. When set, DownloadFile uses it instead of the
        /// library path and clears it after a completed download.
        /// </summary>
        private TextBuilder versionUrl = new TextBuilder();
        /// <summary>
        /// Compared by DownloadFile with DownloadDocument; that command name removes the need for a
        /// local target.
        /// </summary>
        private TextBuilder commandName = new TextBuilder();
        private StringList documentFileNames = new StringList();
        private StringList documentFileRefs = new StringList();
        private StringList documentCreated = new StringList();
        private StringList documentModified = new StringList();
        private StringList documentAuthors = new StringList();
        private StringList documentCheckedOutBy = new StringList();
        private StringList documentVersions = new StringList();
        private StringList documentIsFolder = new StringList();
        /// <summary>
        /// Field name/value pairs that the DocumentField* settings read while documentIndex is
        /// negative.
        /// </summary>
        private DualValueList fieldValues = new DualValueList();
        /// <summary>
        /// Stores the handler only if it has the right type, runs Reset, then sets the options
        /// Reset never touches. Because later Reset calls skip these options, they keep whatever
        /// values were set through GetQueryProperty.
        /// </summary>
        public DocumentLibraryClient(object operation, object owner) : base(owner)
        {
            if (operation is IDocumentOperation)
            {
                this.operation = (IDocumentOperation)operation;
            }
            this.Reset();
            resolveLibraryNames = true;
            checkOutToLocal = false;
            useSoap = false;
            checkInType = -1;
            storeDocumentList = false;
        }
        public int CountVersions()
        {
            return versions.S();
        }
        /// <summary>
        /// Each GetVersion* accessor casts the entry at index to VersionInfo. Indexes follow the
        /// order in which LoadVersions received the versions, from 0 to CountVersions() - 1.
        /// </summary>
        public string GetVersionId(int index)
        {
            return ((VersionInfo)versions.L(index)).L();
        }
        public string GetVersionUrl(int index)
        {
            return ((VersionInfo)versions.L(index)).d();
        }
        public string GetVersionAuthor(int index)
        {
            return ((VersionInfo)versions.L(index)).V();
        }
        public int GetVersionSize(int index)
        {
            return ((VersionInfo)versions.L(index)).x();
        }
        public string GetVersionComment(int index)
        {
            return ((VersionInfo)versions.L(index)).Q();
        }
        public string GetVersionDate(int index)
        {
            return ((VersionInfo)versions.L(index)).E();
        }
        /// <summary>
        /// GetDocumentPath and GetDocumentUrl both read documentPath, the local file that
        /// UploadFile, CheckIn and DownloadFile work with.
        /// </summary>
        public string GetDocumentPath()
        {
            return documentPath.t();
        }
        public string GetDocumentUrl()
        {
            return documentPath.t();
        }
        protected internal string GetLibraryName()
        {
            return libraryName.t();
        }
        /// <summary>
        /// Resolves and caches the library URL on first use, falling back to the library name when
        /// resolution yields nothing. Unlike EnsureLibrary, it does not check that a library name
        /// is set.
        /// </summary>
        private string GetLibraryUrl()
        {
            if (libraryUrl.r() == 0)
            {
                ResolveLibraryUrl(libraryName.t(), libraryUrl);
                if (libraryUrl.r() == 0)
                {
                    libraryUrl.M(libraryName.t());
                }
            }
            return libraryUrl.t();
        }
        public void SetDocumentPath(string path)
        {
            documentPath.M(path);
        }
        public void SetCommandName(string name)
        {
            commandName.M(name);
        }
        /// <summary>
        /// Keeps pagingPosition in step with the id. An empty id clears it. With an existing
        /// position, only the value after p_ID= is swapped and the text from the next &amp; onward
        /// is carried over. With no position, a new string is started. The +5 skips the five
        /// characters of p_ID=.
        /// </summary>
        public void SetPagingId(string id)
        {
            pagingId.M(id);
            if (pagingId.r() == 0)
            {
                pagingPosition.d();
            }
            else if (pagingPosition.r() > 0)
            {
                TextBuilder rest = new TextBuilder();
                int start = pagingPosition.FI("p_ID=") + 5;
                rest.M(pagingPosition.t());
                pagingPosition.L(0, start);
                pagingPosition.p(id);
                int end = rest.M("&", start);
                if (end > 0)
                {
                    rest.Z(end);
                    pagingPosition.p(rest.t());
                }
            }
            else
            {
                // First paging request: for example, id 42 starts the position as Paged=TRUE&p_ID=
                // followed by 42.
                pagingPosition.p("Paged=TRUE&p_ID=");
                pagingPosition.p(id);
            }
        }
        /// <summary>
        /// Clears per-request state (names, query inputs, results, buffers and the document lists)
        /// and restores flags such as includeOrderById (true), documentIndex (-1) and rangeOffset
        /// (0). useSoap, checkInType, resolveLibraryNames, docMetaInfo, docComment, versionUrl and
        /// libraryUrl keep their values.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            documentPath.d();
            reservedText.M("");
            libraryName.M("");
            rawEntry.M("");
            subfolder.M("");
            pagingId.M("");
            scope.M("");
            versions.Clear();
            documentFields.Clear();
            fieldValues.ClearAll();
            response.M("");
            requestBody.M("");
            request.M("");
            viewId.M("");
            query.M("");
            pagingPosition.d();
            documentFileNames.p();
            documentFileRefs.p();
            documentCreated.p();
            documentModified.p();
            documentAuthors.p();
            documentCheckedOutBy.p();
            documentVersions.p();
            documentIsFolder.p();
            isUpload = false;
            includeOrderById = true;
            reservedFlag = false;
            includeFieldsWithViewId = false;
            allowTransferEventOnly = false;
            InLibraryLookup = false;
            lastStatus = 0;
            rangeOffset = 0L;
            documentIndex = -1;
            g.M("LinkFilename,Created Date,Last Modified,Editor,CheckoutUser,owshiddenversion,FSObjType");
        }
        /// <summary>
        /// Checks one RPC reply. An empty reply throws 909. Otherwise the decoded text is searched
        /// for a status line, whose number goes into lastStatus, and for a msg= line, whose text
        /// becomes the message of a 909 exception. A reply with a status but no msg= line passes.
        /// </summary>
        private void CheckResponse(string responseText)
        {
            if (((FieldMapper)this).H(responseText) == 0)
            {
                throw new ServiceException(909, "Request error, empty http response.");
            }
            string decoded = ODataHelper.hL(responseText);
            TextBuilder message = new TextBuilder();
            message.M(decoded);
            TextBuilder status = new TextBuilder();
            status.M(decoded);
            int statusIndex = status.FI("<li>status=");
            if (statusIndex > 0)
            {
                // The number starts 11 characters after the match, the length of <li>status=, and
                // runs to the next newline.
                status.L(statusIndex + 11, status.a('\n', statusIndex));
                lastStatus = status.B();
            }
            else
            {
                lastStatus = 0;
            }
            int messageIndex = message.FI("msg=");
            if (messageIndex > 0)
            {
                // 4 is the length of msg=; the message runs up to the next newline.
                message.L(messageIndex + 4, message.a('\n', messageIndex));
                throw new ServiceException(909, message.t());
            }
        }
        /// <summary>
        /// Posts body and stores the reply text in result. The target is dwu when set, otherwise
        /// dwt with _vti_bin/_vti_aut/author.dll appended. For uploads, the file at documentPath is
        /// attached, or, when there is no path, the stream from FieldMapper.Z().
        /// </summary>
        private void PostRpcRequest(TextBuilder body, TextBuilder result)
        {
            this.k();
            this.Ct(1);
            W(base.W());
            base.a(this.S());
            this.CC("application/x-vermeer-urlencoded");
            this.V("X-Vermeer-Content-Type", "application/x-vermeer-urlencoded");
            this.x(0);
            this.tY();
            Z();
            // isUpload is set only by UploadFile, and it is cleared at the end of this method so
            // the next request carries no file.
            if (isUpload)
            {
                if (documentPath.r() > 0)
                {
                    CR(GetDocumentPath());
                    CH(false);
                }
                else if (((FieldMapper)this).Z() != null)
                {
                    CF(((FieldMapper)this).Z());
                    CH(false);
                }
            }
            CW(body.U());
            if (dwu.r() > 0)
            {
                r(dwu.t());
                this.CY(2);
            }
            else
            {
                TextBuilder url = new TextBuilder();
                url.M(dwt.t());
                url.p("_vti_bin/_vti_aut/author.dll");
                r(url.t());
                this.CY(2);
            }
            result.M(o());
            isUpload = false;
        }
        /// <summary>
        /// Appends text to result with a backslash before each [ or ] that the input does not
        /// already escape: a[1] becomes a\[1\], and a\[ stays as it is. RPC requests use [ and ] as
        /// list delimiters, so names pass through here before going into a request.
        /// </summary>
        private void EscapeBrackets(string text, TextBuilder result)
        {
            int length = ((FieldMapper)this).H(text);
            for (int index = 0; index < length; index++)
            {
                char current = text[index];
                if (current == '[' || current == ']')
                {
                    // Checks the input, not the output, so the backslash just written is not
                    // counted.
                    char previous = index > 0 ? text[index - 1] : '\0';
                    if (previous != '\\')
                    {
                        result.H('\\');
                    }
                }
                result.H(current);
            }
        }
        /// <summary>
        /// Uploads documentPath or the stream under remoteName with put_option=overwrite. The
        /// DocMetaInfo setting goes into meta_info and the DocComment setting into comment, and the
        /// reply is then checked. ValidateFileNames runs first, so an empty remote name fails with
        /// 908.
        /// </summary>
        public void UploadFile(string remoteName)
        {
            xH(false);
            TextBuilder fileName = new TextBuilder();
            fileName.M(remoteName);
            EnsureLibrary();
            ValidateFileNames(GetDocumentUrl(), remoteName);
            if (fileName.r() == 0)
            {
                fileName.M(GetDocumentUrl());
                int backslash = fileName.Ft('\\');
                int slash = fileName.Ft('/');
                if (backslash != -1 && backslash > slash)
                {
                    fileName.FB(backslash + 1);
                }
                else if (slash != -1)
                {
                    fileName.FB(slash + 1);
                }
            }
            // Must be set before PostRpcRequest, which attaches the file only when it sees this
            // flag.
            isUpload = true;
            TextBuilder escaped = new TextBuilder();
            EscapeBrackets(fileName.t(), escaped);
            request.M("method=put+document%3a5%2e0%2e2%2e6738&service_name=&document=[document_name=");
            request.FQ(GetLibraryUrl());
            request.FQ("/");
            request.FQ(escaped.t());
            request.p(";meta_info=[");
            request.FE(docMetaInfo.t());
            request.p("]]&put_option=overwrite&comment=");
            request.FE(docComment.t());
            request.p("&keep_checked_out=false\n");
            requestBody.M(request.t());
            PostRpcRequest(requestBody, response);
            CheckResponse(response.t());
        }
        /// <summary>
        /// Creates one folder under the library, with meta_info marking it browsable and
        /// scriptable. EnsureLibrary runs before the name check, so a missing library (904) is
        /// reported ahead of an empty folder name (903).
        /// </summary>
        public void CreateFolder(string folderName)
        {
            EnsureLibrary();
            if (((FieldMapper)this).H(folderName) <= 0)
            {
                throw new ServiceException(903, "The folder name you provided was invalid.");
            }
            TextBuilder escaped = new TextBuilder();
            EscapeBrackets(folderName, escaped);
            request.d();
            request.p("method=create+url-directories%3a5%2e0%2e2%2e6738&urldirs=[[url=");
            request.FQ(GetLibraryUrl());
            request.FQ("/");
            request.FQ(escaped.t());
            request.p(";meta_info=[vti_isbrowsable;BR|true;");
            request.p("vti_isscriptable;BR|true]]]");
            requestBody.M(request.t());
            PostRpcRequest(requestBody, response);
            CheckResponse(response.t());
        }
        /// <summary>
        /// When documentPath is set, the file is uploaded first under the same name and then
        /// checked in. useSoap sends the check-in through CheckInWithSoap; otherwise it is an RPC
        /// checkin with keep_checked_out=false.
        /// </summary>
        public void CheckIn(string remoteName, string comment)
        {
            EnsureLibrary();
            if (remoteName == null || remoteName.Length == 0)
            {
                throw new ServiceException(908, "The remote filename you provided is invalid.");
            }
            if (documentPath.r() != 0)
            {
                UploadFile(remoteName);
            }
            if (useSoap)
            {
                CheckInWithSoap(remoteName, comment, checkInType);
            }
            else
            {
                TextBuilder escaped = new TextBuilder();
                EscapeBrackets(remoteName, escaped);
                request.M("method=checkin+document%3a5%2e0%2e2%2e6738&document_name=");
                request.FQ(GetLibraryUrl());
                request.FQ("/");
                request.FQ(escaped.t());
                request.p("&comment=");
                request.FQ(comment);
                request.p("&keep_checked_out=false\n");
                base.A = false;
                PostRpcRequest(request, response);
                CheckResponse(response.t());
            }
        }
        /// <summary>
        /// pageUrl is the full address: dwt, the library URL, a slash and the name. CheckinType is
        /// sent only when type is not -1.
        /// </summary>
        private void CheckInWithSoap(string remoteName, string comment, int type)
        {
            TextBuilder command = new TextBuilder();
            TextBuilder pageUrl = new TextBuilder();
            TextBuilder typeText = new TextBuilder();
            typeText.B(type);
            pageUrl.M(dwt.t());
            pageUrl.FE(GetLibraryUrl());
            pageUrl.p("/");
            pageUrl.FE(remoteName);
            this.t();
            this.t("CheckInFile", command);
            this.f("pageUrl", pageUrl.t());
            this.f("comment", comment);
            if (type != -1)
            {
                this.f("CheckinType", typeText.t());
            }
            this.d(dwl.t(), command.t());
        }
        /// <summary>
        /// With useSoap, CheckOutWithSoap also sends checkOutToLocal and the LastModified setting;
        /// the RPC path sends only the document name.
        /// </summary>
        public void CheckOut(string remoteName)
        {
            EnsureLibrary();
            if (useSoap)
            {
                CheckOutWithSoap(remoteName, checkOutToLocal, lastModified.t());
            }
            else
            {
                TextBuilder escaped = new TextBuilder();
                EscapeBrackets(remoteName, escaped);
                request.M("method=checkout+document%3a5%2e0%2e2%2e6738&document_name=");
                request.FQ(GetLibraryUrl());
                request.FQ("/");
                request.FQ(escaped.t());
                base.A = false;
                PostRpcRequest(request, response);
                CheckResponse(response.t());
            }
        }
        private void CheckOutWithSoap(string remoteName, bool toLocal, string modified)
        {
            TextBuilder command = new TextBuilder();
            TextBuilder pageUrl = new TextBuilder();
            pageUrl.M(dwt.t());
            pageUrl.FE(GetLibraryUrl());
            pageUrl.p("/");
            pageUrl.FE(remoteName);
            this.t();
            this.t("CheckOutFile", command);
            this.f("pageUrl", pageUrl.t());
            this.f("checkoutToLocal", toLocal ? "true" : "false");
            this.f("lastmodified", modified);
            this.d(dwl.t(), command.t());
        }
        /// <summary>
        /// Releases a checkout with the RPC uncheckout method and rlsshortterm=false; it always
        /// uses RPC, whatever useSoap holds.
        /// </summary>
        public void UndoCheckOut(string remoteName)
        {
            EnsureLibrary();
            if (remoteName.Length == 0)
            {
                throw new ServiceException(908, "The remote filename you provided is invalid.");
            }
            TextBuilder escaped = new TextBuilder();
            EscapeBrackets(remoteName, escaped);
            request.M("method=uncheckout+document%3a5%2e0%2e2%2e6738&rlsshortterm=false&document_name=");
            request.FQ(GetLibraryUrl());
            request.FQ("/");
            request.FQ(escaped.t());
            base.A = false;
            PostRpcRequest(request, response);
            CheckResponse(response.t());
        }
        /// <summary>
        /// Removes one document, sent as a one-entry url_list; an error line in the reply becomes a
        /// ServiceException through CheckResponse.
        /// </summary>
        public void DeleteDocument(string remoteName)
        {
            EnsureLibrary();
            if (remoteName.Length == 0)
            {
                throw new ServiceException(908, "The remote filename you provided is invalid.");
            }
            TextBuilder escaped = new TextBuilder();
            EscapeBrackets(remoteName, escaped);
            request.M("method=remove+documents%3a5%2e0%2e2%2e6738&url_list=[");
            request.FQ(GetLibraryUrl());
            request.FQ("/");
            request.FQ(escaped.t());
            request.p("]");
            base.A = false;
            PostRpcRequest(request, response);
            CheckResponse(response.t());
        }
        /// <summary>
        /// Fetches a document with a plain request, writing into the stream from wH() when there is
        /// one and into documentPath otherwise. A local target is required unless commandName is
        /// DownloadDocument or AllowTransferEventOnly is set. An empty remote name throws 908.
        /// </summary>
        public void DownloadFile(string remoteName)
        {
            EnsureLibrary();
            if (!commandName.Fx("DownloadDocument") && !allowTransferEventOnly && documentPath.r() == 0 && wH() == null)
            {
                throw new ServiceException(908, "The local filename you provided is invalid.");
            }
            if (remoteName.Length == 0)
            {
                throw new ServiceException(908, "The remote filename you provided is invalid.");
            }
            this.k();
            this.Ct(1);
            W(base.W());
            base.a(this.S());
            this.tY();
            Z();
            bool rangeSet = false;
            // A positive rangeOffset asks for the file from that byte to its end: 1024 gives
            // bytes=1024-. 0 sends no Range header.
            if (rangeOffset > 0L)
            {
                this.V("Range", "bytes=" + rangeOffset + "-");
                rangeSet = true;
            }
            if (wH() != null)
            {
                Ce(wH());
            }
            else
            {
                this.Cx(GetDocumentPath());
            }
            // Without a version URL, the address is built from the library path. When B() returns
            // 7, the path goes through _layouts/download.aspx as SourceUrl; otherwise it is
            // appended directly.
            if (versionUrl.r() == 0)
            {
                request.M(dwt.t());
                if (B() == 7)
                {
                    request.p("_layouts/download.aspx?SourceUrl=");
                    request.FE(GetLibraryUrl() + "/" + remoteName);
                }
                else
                {
                    request.FQ(GetLibraryUrl());
                    request.p("/");
                    request.FQ(remoteName);
                }
            }
            else
            {
                request.x(versionUrl);
            }
            base.A = false;
            r(request.t());
            Cl(operation);
            try
            {
                this.CY(1);
            }
            finally
            {
                if (rangeSet)
                {
                    this.V("Range", (string)null);
                }
            }
            // The version URL is cleared only after the request returns, so one setting applies to
            // one completed download.
            if (versionUrl.r() > 0)
            {
                versionUrl.d();
            }
            // Pairs with the Cx(GetDocumentPath()) call above, which runs when no stream is given.
            this.Cx(null);
        }
        /// <summary>
        /// Rejects an empty local name unless a stream from FieldMapper.Z() stands in for it, and
        /// rejects an empty remote name; both use code 908.
        /// </summary>
        private void ValidateFileNames(string localName, string remoteName)
        {
            if (localName.Length == 0 && ((FieldMapper)this).Z() == null)
            {
                throw new ServiceException(908, "The local filename you provided is invalid.");
            }
            if (remoteName.Length == 0)
            {
                throw new ServiceException(908, "The remote filename you provided is invalid.");
            }
        }
        /// <summary>
        /// Precondition for most operations. It throws 904 when no library name is set; otherwise
        /// it fills libraryUrl once, falling back to the raw name when resolution finds nothing.
        /// Later calls reuse the cached URL until SetLibrary changes the name.
        /// </summary>
        private void EnsureLibrary()
        {
            InLibraryLookup = true;
            Q();
            if (libraryName.r() == 0)
            {
                throw new ServiceException(904, "No Library has been specified.");
            }
            if (libraryUrl.r() == 0)
            {
                ResolveLibraryUrl(libraryName.t(), libraryUrl);
                if (libraryUrl.r() == 0)
                {
                    libraryUrl.M(libraryName.t());
                }
            }
            InLibraryLookup = false;
        }
        /// <summary>
        /// Clears the cached URL only when the new name compares different from the current one, so
        /// setting the same name again keeps the cache. SetLibraryName below stores the name
        /// without clearing it, so a URL resolved earlier stays in use.
        /// </summary>
        public void SetLibrary(string name)
        {
            if (this.S(name, libraryName.t()) != 0)
            {
                libraryUrl.d();
                libraryName.M(name);
            }
        }
        public void SetLibraryName(string name)
        {
            libraryName.M(name);
        }
        /// <summary>
        /// Sends the same request as a move, with docopy set to true.
        /// </summary>
        public void CopyDocument(string sourceName, string targetLibrary, string newName)
        {
            MoveDocument(sourceName, targetLibrary, newName, true);
        }
        /// <summary>
        /// Looks up one item by its file name (LinkFilename) and returns Id, FileRef, and the
        /// document ID values when present. It returns an empty table when nothing matches. The
        /// folder part of the name replaces subfolder, which Reset is the only thing to
        /// clear.
        /// </summary>
        public MessageTable<string, string> GetDocumentInfo(string documentName)
        {
            TextBuilder command = new TextBuilder();
            TextBuilder queryText = new TextBuilder();
            TextBuilder metaInfo = new TextBuilder();
            TextBuilder line = new TextBuilder();
            TextBuilder queryOptions = new TextBuilder();
            MessageTable<string, string> info = new MessageTable<string, string>();
            this.t();
            // The folder is the part before the last slash and the file name the part after it:
            // Reports/q1.docx gives Reports and q1.docx. A name without a slash gives no folder
            // and leaves subfolder as it was.
            string folder = StringUtil.H(documentName, 0, documentName.LastIndexOf("/") < 0 ? 0 : documentName.LastIndexOf("/"));
            if (!ODataHelper.hY(folder))
            {
                subfolder.M(dwt.t());
                subfolder.p(GetLibraryUrl());
                subfolder.p("/");
                subfolder.p(folder);
            }
            BuildQueryOptions(queryOptions);
            queryText.M("<Query><Where><Eq><FieldRef Name='LinkFilename'/><Value Type='Text'>");
            // The file name is XML-escaped with SecurityElement.Escape, so characters such as &
            // and < cannot break the CAML query.
            queryText.p(System.Security.SecurityElement.Escape(StringUtil.G(documentName, documentName.LastIndexOf("/") + 1)));
            queryText.p("</Value></Eq></Where></Query>");
            this.t("GetListItems", command);
            this.f("listName", GetLibraryName());
            W("queryOptions", queryOptions.t());
            W("query", queryText.t());
            this.CO(true);
            // Only the first returned row is used; any other matching rows are ignored.
            this.d(dwl.t(), "/soap:Envelope/soap:Body/GetListItemsResponse/GetListItemsResult/listitems/rs:data/*/");
            if (dvy.Ds() <= 0)
            {
                return info;
            }
            PropertyBag row = dvy.bh(0);
            info.S("Id", row.vR("ows_ID"));
            string fileRef = row.vR("ows_FileRef");
            // FileRef comes back as id;#path, and only the text after ;# is kept: 12;#Docs/a.docx
            // gives Docs/a.docx.
            if (ODataHelper.Pu(fileRef, ";#", false))
            {
                fileRef = StringUtil.G(fileRef, fileRef.IndexOf(";#") + 2);
            }
            info.S("FileRef", fileRef);
            metaInfo.M(row.vR("ows_MetaInfo"));
            if (metaInfo.r() > 0)
            {
                LineReader reader = new LineReader(metaInfo.t(), "\r\n");
                while (reader.d())
                {
                    line.M(reader.V());
                    // The offsets 14 and 17 each lie three characters past the end of their keys
                    // (_dlc_DocId: is 11 characters long, _dlc_DocIdUrl: is 14). The URL value
                    // stops at the first comma-space.
                    if (line.I("_dlc_DocId:"))
                    {
                        line.Z(14);
                        info.S("DocumentId", line.t());
                    }
                    else if (line.I("_dlc_DocIdUrl:"))
                    {
                        line.L(17, line.FI(", "));
                        info.S("DocumentIdUrl", line.t());
                    }
                }
            }
            else
            {
                // Without MetaInfo, the ows__dlc_DocIdUrl column is split on comma-space: the
                // first part is stored as the URL and the second as the id.
                string idUrl = row.vR("ows__dlc_DocIdUrl");
                if (!ODataHelper.hY(idUrl) && ODataHelper.Pu(idUrl, ", ", false))
                {
                    string[] parts = ODataHelper.Lh(idUrl, ", ");
                    info.S("DocumentIdUrl", parts[0]);
                    info.S("DocumentId", parts[1]);
                }
            }
            return info;
        }
        /// <summary>
        /// Replaces versions with the file's history from the GetVersions SOAP call. The file name
        /// is the library URL, a slash only if it does not already end with one, and the name. Each
        /// result row becomes a VersionInfo that is stored and passed to ForwardDocumentEvent in
        /// the same loop. versions is cleared before the call, so a failed request leaves it empty.
        /// </summary>
        public void LoadVersions(string remoteName)
        {
            TextBuilder command = new TextBuilder();
            TextBuilder fileName = new TextBuilder();
            EnsureLibrary();
            versions.Clear();
            this.t();
            this.t("GetVersions", command);
            fileName.M(GetLibraryUrl());
            if (!fileName.J("/"))
            {
                fileName.p("/");
            }
            fileName.FQ(remoteName);
            this.f("fileName", fileName.t());
            this.CO(true);
            this.d(base.X.t(), command.t() + "/results;" + command.t() + "/results/result");
            for (int index = 0; index < dvy.Ds(); index++)
            {
                VersionInfo version = new VersionInfo();
                dvz = dvy.bh(index);
                version.o(this.I("version"));
                version.U(this.I("url"));
                version.a(this.I("createdBy"));
                version.r(this.I("comments"));
                version.S(this.I("createdRaw"));
                // size goes through FieldMapper.B; every other value is stored as the text read
                // from the row.
                version.M(((FieldMapper)this).B(this.I("size")));
                versions.Add(version);
                ForwardDocumentEvent(version.L(), version.d(), version.V(), version.x(), version.Q(), version.E());
            }
        }
        /// <summary>
        /// Requests metadata for one document by RPC, including hidden documents and link info. The
        /// escaped name goes into url_list as given, without the library URL that the other RPC
        /// calls put in front.
        /// </summary>
        public void GetDocsMetaInfo(string documentName)
        {
            EnsureLibrary();
            TextBuilder escaped = new TextBuilder();
            if (((FieldMapper)this).H(documentName) == 0)
            {
                throw new ServiceException(908, "The document name you provided is invalid.");
            }
            EscapeBrackets(documentName, escaped);
            request.M("method=getDocsMetaInfo:");
            request.p("&url_list=[");
            request.p(escaped.t());
            request.p("]");
            request.p("&listHiddenDocs=true&listLinkInfo=true");
            request.p("\n");
            requestBody.M(request.t());
            base.A = false;
            PostRpcRequest(requestBody, response);
            CheckResponse(response.t());
        }
        /// <summary>
        /// Sends a get document request for the library URL, a slash and the escaped name, with
        /// get_option=none.
        /// </summary>
        public void GetDocument(string documentName)
        {
            EnsureLibrary();
            TextBuilder escaped = new TextBuilder();
            if (((FieldMapper)this).H(documentName) == 0)
            {
                throw new ServiceException(908, "The document name you provided is invalid.");
            }
            EscapeBrackets(documentName, escaped);
            request.M("method=get document:");
            request.p("&service_name=/");
            request.p("&document_name=");
            request.FE(GetLibraryUrl());
            request.p("/");
            request.FE(escaped.t());
            request.p("&get_option=none");
            request.p("\n");
            requestBody.M(request.t());
            PostRpcRequest(requestBody, response);
        }
        /// <summary>
        /// Moves or copies a document within the library or into another one. An empty target
        /// library keeps the current library. A resolved target goes into the request only; the
        /// cached libraryUrl stays on the current library.
        /// </summary>
        private void MoveDocument(string sourceName, string targetLibrary, string newName, bool copy)
        {
            EnsureLibrary();
            TextBuilder oldUrl = new TextBuilder();
            TextBuilder newUrl = new TextBuilder();
            TextBuilder escapedSource = new TextBuilder();
            TextBuilder escapedTarget = new TextBuilder();
            if (((FieldMapper)this).H(sourceName) == 0)
            {
                throw new ServiceException(908, "The document name you provided is invalid.");
            }
            if (((FieldMapper)this).H(newName) == 0)
            {
                throw new ServiceException(908, "The new document name you provided is invalid.");
            }
            EscapeBrackets(sourceName, escapedSource);
            oldUrl.M(GetLibraryUrl());
            oldUrl.p("/");
            oldUrl.p(escapedSource.t());
            // Target choice: an empty target keeps the current library, resolution off uses the
            // text verbatim, and otherwise the text is resolved like a library name with the raw
            // text as fallback.
            if (targetLibrary == null || targetLibrary.Length == 0)
            {
                newUrl.M(GetLibraryUrl());
            }
            else if (!resolveLibraryNames)
            {
                newUrl.M(targetLibrary);
            }
            else
            {
                TextBuilder resolved = new TextBuilder();
                ResolveLibraryUrl(targetLibrary, resolved);
                if (resolved.r() == 0)
                {
                    resolved.M(targetLibrary);
                }
                newUrl.M(resolved.t());
            }
            // With library URL Shared Documents, source a.docx, target Archive (resolved to
            // itself) and new name b.docx, oldUrl becomes Shared Documents/a.docx and newUrl
            // Archive/b.docx.
            EscapeBrackets(newName, escapedTarget);
            newUrl.p("/");
            newUrl.p(escapedTarget.t());
            request.M("method=move+document%3a5%2e0%2e2%2e6738");
            request.p("&service_name=/");
            request.p("&oldUrl=");
            request.FQ(oldUrl.t());
            request.p("&newUrl=");
            request.FQ(newUrl.t());
            request.p("&url_list=[]");
            request.p("&rename_option=findbacklinks");
            request.p("&docopy=");
            request.p(copy ? "true" : "false");
            requestBody.M(request.t());
            base.A = false;
            PostRpcRequest(requestBody, response);
            CheckResponse(response.t());
        }
        /// <summary>
        /// When names are resolved, the first list whose title or folder matches the part before
        /// any slash is used. The rest of the path is then appended to it. If no list matches,
        /// nothing remains. When names are not resolved, the name is copied with characters above
        /// 128 and NUL dropped.
        /// </summary>
        private void ResolveLibraryUrl(string name, TextBuilder target)
        {
            // Issues a GetListCollection call every time this branch runs; results are cached only
            // when the caller stores target in libraryUrl.
            if (resolveLibraryNames)
            {
                TextBuilder command = new TextBuilder();
                TextBuilder title = new TextBuilder();
                TextBuilder viewUrl = new TextBuilder();
                TextBuilder prefix = new TextBuilder();
                TextBuilder suffix = new TextBuilder();
                prefix.M(name);
                // Splits at the first slash: Docs/Sub/A gives prefix Docs, which is matched, and
                // suffix /Sub/A, which is appended to the match.
                int slash = prefix.FI("/");
                if (slash != -1)
                {
                    suffix.M(name);
                    prefix.L(0, slash);
                    suffix.Z(slash);
                }
                this.t();
                this.t("GetListCollection", command);
                this.CO(true);
                this.d(dwl.t(), command.t() + "/Lists/*/");
                for (int index = 0; index < dvy.Ds(); index++)
                {
                    dvz = dvy.bh(index);
                    viewUrl.M(this.I("DefaultViewUrl"));
                    title.M(this.I("Title"));
                    // The folder is cut from DefaultViewUrl before /Forms/ and then after the last
                    // remaining slash: /sites/team/Shared Documents/Forms/AllItems.aspx gives
                    // Shared Documents. A list whose view URL lacks /Forms/ can never match.
                    if (viewUrl.FI("/Forms/") > 0)
                    {
                        viewUrl.L(0, viewUrl.FJ("/Forms/"));
                        viewUrl.Z(viewUrl.FJ("/") + 1);
                    }
                    else
                    {
                        viewUrl.d();
                    }
                    if (viewUrl.r() > 0 && (title.FM(prefix.t()) || viewUrl.FM(prefix.t())))
                    {
                        target.M(viewUrl.t());
                        break;
                    }
                }
                if (suffix.r() > 0 && target.r() > 0)
                {
                    target.p(suffix.t());
                }
                this.x((int)base.M());
            }
            else
            {
                TextBuilder source = new TextBuilder();
                target.d();
                source.M(name);
                for (int index = 0; index < source.r(); index++)
                {
                    char current = source.Q(index);
                    if (current > '\0' && current <= 128)
                    {
                        target.H(current);
                    }
                }
            }
        }
        /// <summary>
        /// Writes the QueryOptions element for GetListItems. It contains a Folder when subfolder is
        /// set, the Paging position built by SetPagingId, and a ViewAttributes scope, each only
        /// when its value is non-empty.
        /// </summary>
        private void BuildQueryOptions(TextBuilder options)
        {
            options.M("<QueryOptions>");
            if (subfolder.r() > 0)
            {
                TextBuilder folder = new TextBuilder();
                // When resolution is on, a subfolder that starts with the library name has that
                // prefix swapped for the library URL: library Docs resolved to Shared Documents
                // turns Docs/Reports into Shared Documents/Reports.
                if (subfolder.I(GetLibraryName()) && resolveLibraryNames)
                {
                    TextBuilder rest = new TextBuilder();
                    rest.p(subfolder.t());
                    rest.Z(GetLibraryName().Length);
                    folder.p(GetLibraryUrl());
                    folder.p(rest.t());
                }
                else
                {
                    folder.M(subfolder.t());
                }
                options.p("<Folder>");
                xy(folder);
                options.p(folder.t());
                options.p("</Folder>");
            }
            // The paging string goes through FH before it enters the attribute, while scope is
            // inserted exactly as stored.
            if (pagingPosition.r() > 0)
            {
                options.p("<Paging ListItemCollectionPositionNext=\"");
                options.FH(pagingPosition.t());
                options.p("\" />");
            }
            if (scope.r() > 0)
            {
                options.p("<ViewAttributes Scope=\"");
                options.p(scope.t());
                options.p("\" />");
            }
            options.p("</QueryOptions>");
        }
        /// <summary>
        /// Reads or writes one named option. When setting.H() is true, a branch returns the stored
        /// value; otherwise it stores the new value and the method returns an empty string. Names
        /// not handled here go to the base class.
        /// </summary>
        protected internal override string GetQueryProperty(SettingRequest setting)
        {
            int index;
            DualValueList documentFieldList;
            if (setting.M("RowLimit"))
            {
                if (setting.H())
                {
                    return rowLimit.t();
                }
                rowLimit.M(setting.Z());
            }
            else if (setting.M("RawEntry"))
            {
                if (setting.H())
                {
                    return rawEntry.t();
                }
                rawEntry.M(setting.Z());
            }
            else if (setting.M("Subfolder"))
            {
                if (setting.H())
                {
                    return subfolder.t();
                }
                subfolder.M(setting.Z());
            }
            else if (setting.M("DocMetaInfo"))
            {
                if (setting.H())
                {
                    return docMetaInfo.t();
                }
                docMetaInfo.M(setting.Z());
            }
            else if (setting.M("DocComment"))
            {
                if (setting.H())
                {
                    return docComment.t();
                }
                docComment.M(setting.Z());
            }
            else if (setting.M("PagingId"))
            {
                if (setting.H())
                {
                    return pagingId.t();
                }
                // Goes through SetPagingId so that pagingPosition is rebuilt along with the id.
                SetPagingId(setting.Z());
            }
            else if (setting.M("Scope"))
            {
                if (setting.H())
                {
                    return scope.t();
                }
                scope.M(setting.Z());
            }
            else if (setting.M("VersionURL"))
            {
                if (setting.H())
                {
                    return versionUrl.t();
                }
                versionUrl.M(setting.n());
            }
            else if (setting.M("ResolveLibraryNames"))
            {
                if (setting.H())
                {
                    return resolveLibraryNames.ToString();
                }
                resolveLibraryNames = setting.RM();
            }
            else if (setting.M("LibraryName"))
            {
                // Reading LibraryName runs EnsureLibrary and returns the resolved URL. Writing it
                // sets libraryUrl directly, which skips resolution and leaves libraryName as it
                // was.
                if (setting.H())
                {
                    EnsureLibrary();
                    return libraryUrl.t();
                }
                libraryUrl.M(setting.n());
            }
            else if (setting.M("ViewId"))
            {
                if (setting.H())
                {
                    return viewId.t();
                }
                viewId.M(setting.Z());
            }
            else if (setting.M("UseSOAP"))
            {
                if (setting.H())
                {
                    return useSoap.ToString();
                }
                useSoap = setting.RM();
            }
            else if (setting.M("CheckInType"))
            {
                if (setting.H())
                {
                    return checkInType.ToString();
                }
                checkInType = setting.RH();
            }
            else if (setting.M("CheckOutToLocal"))
            {
                if (setting.H())
                {
                    return checkOutToLocal.ToString();
                }
                checkOutToLocal = setting.RM();
            }
            else if (setting.M("LastModified"))
            {
                if (setting.H())
                {
                    return lastModified.t() ?? "";
                }
                lastModified.M(setting.n());
            }
            else if (setting.M("StoreDocumentList"))
            {
                if (setting.H())
                {
                    return storeDocumentList.ToString();
                }
                storeDocumentList = setting.RM();
            }
            else if (setting.M("DocumentCount"))
            {
                if (setting.H())
                {
                    return documentFileNames.S().ToString();
                }
            }
            else if (setting.M("DocumentIndex"))
            {
                if (setting.H())
                {
                    return documentIndex.ToString();
                }
                documentIndex = setting.RH();
            }
            else if (setting.M("DocumentFileName"))
            {
                // The indexed reads take setting.M() as the index and return an empty string
                // outside 0 to count - 1; writes to these names are ignored.
                if (setting.H())
                {
                    index = setting.M();
                    if (index >= 0 && index < documentFileNames.S())
                    {
                        return documentFileNames.S(index);
                    }
                    return "";
                }
            }
            else if (setting.M("DocumentFileReference"))
            {
                if (setting.H())
                {
                    index = setting.M();
                    if (index >= 0 && index < documentFileRefs.S())
                    {
                        return documentFileRefs.S(index);
                    }
                    return "";
                }
            }
            else if (setting.M("DocumentCreated"))
            {
                if (setting.H())
                {
                    index = setting.M();
                    if (index >= 0 && index < documentCreated.S())
                    {
                        return documentCreated.S(index);
                    }
                    return "";
                }
            }
            else if (setting.M("DocumentModified"))
            {
                if (setting.H())
                {
                    index = setting.M();
                    if (index >= 0 && index < documentModified.S())
                    {
                        return documentModified.S(index);
                    }
                    return "";
                }
            }
            else if (setting.M("DocumentAuthor"))
            {
                if (setting.H())
                {
                    index = setting.M();
                    if (index >= 0 && index < documentAuthors.S())
                    {
                        return documentAuthors.S(index);
                    }
                    return "";
                }
            }
            else if (setting.M("DocumentCheckedOutBy"))
            {
                if (setting.H())
                {
                    index = setting.M();
                    if (index >= 0 && index < documentCheckedOutBy.S())
                    {
                        return documentCheckedOutBy.S(index);
                    }
                    return "";
                }
            }
            else if (setting.M("DocumentSourceControlVersion"))
            {
                if (setting.H())
                {
                    index = setting.M();
                    if (index >= 0 && index < documentVersions.S())
                    {
                        return documentVersions.S(index);
                    }
                    return "";
                }
            }
            else if (setting.M("DocumentIsFolder"))
            {
                if (setting.H())
                {
                    index = setting.M();
                    if (index >= 0 && index < documentIsFolder.S())
                    {
                        return documentIsFolder.S(index);
                    }
                    return "";
                }
            }
            else if (setting.M("IncludeOrderById"))
            {
                if (setting.H())
                {
                    return includeOrderById.ToString();
                }
                includeOrderById = setting.RM();
            }
            else if (setting.M("DocumentFieldCount"))
            {
                // documentIndex chooses the source: a negative value reads fieldValues, a valid
                // index reads the list stored there in documentFields, and an index past the end
                // gives 0.
                if (setting.H())
                {
                    if (documentIndex < 0)
                    {
                        return fieldValues.GetCount().ToString();
                    }
                    if (documentFields.S() > documentIndex)
                    {
                        return ((DualValueList)documentFields.p(documentIndex)).GetCount().ToString();
                    }
                    return "0";
                }
            }
            else if (setting.M("DocumentFieldName"))
            {
                if (setting.H())
                {
                    if (documentIndex < 0)
                    {
                        return fieldValues.GetFirstValue(setting.M());
                    }
                    if (documentFields.S() > documentIndex)
                    {
                        documentFieldList = (DualValueList)documentFields.p(documentIndex);
                        return documentFieldList.GetFirstValue(setting.M());
                    }
                    return "";
                }
            }
            else if (setting.M("DocumentFieldValue"))
            {
                if (documentIndex < 0)
                {
                    return fieldValues.GetSecondValue(setting.M());
                }
                if (documentFields.S() > documentIndex)
                {
                    documentFieldList = (DualValueList)documentFields.p(documentIndex);
                    return documentFieldList.GetSecondValue(setting.M());
                }
                return "";
            }
            else if (setting.M("Query"))
            {
                if (setting.H())
                {
                    return query.t();
                }
                query.M(setting.n());
            }
            else if (setting.M("GetDocsMetaInfo"))
            {
                if (!setting.H())
                {
                    GetDocsMetaInfo(setting.n());
                }
            }
            else if (setting.M("GetDocument"))
            {
                if (!setting.H())
                {
                    GetDocument(setting.n());
                }
            }
            else if (setting.M("IncludeFieldsWithViewId"))
            {
                if (setting.H())
                {
                    return includeFieldsWithViewId.ToString();
                }
                includeFieldsWithViewId = setting.RM();
            }
            else if (setting.M("AllowTransferEventOnly"))
            {
                if (setting.H())
                {
                    return allowTransferEventOnly.ToString();
                }
                allowTransferEventOnly = setting.RM();
            }
            else
            {
                return base.GetQueryProperty(setting);
            }
            return "";
        }
        /// <summary>
        /// Passes one version's details to the handler, or does nothing when the constructor
        /// received no IDocumentOperation.
        /// </summary>
        public void ForwardDocumentEvent(string id, string url, string author, long size, string comment, string date)
        {
            if (operation != null)
            {
                operation.N(id, url, author, size, comment, date);
            }
        }
    }
}
