/*
 * Drives document library operations on a server: uploading, folder creation, check-in, check-out
 * and undoing it, removal, copying, downloading, version listing, document ID lookup and metadata
 * requests. Write-style operations build a form-encoded command in the shared command buffer and
 * hand it to SendRequest, which posts it to the author.dll endpoint (or to base.v when that is
 * set). CheckResponse then turns an error message in the reply into an SGu exception. Check-in and
 * check-out switch to the SOAP CheckInFile and CheckOutFile calls when UseSOAP is set, and version
 * listing, ID lookup and library name resolution also go over SOAP. Most operations start with
 * ValidateLibrary, which needs a library set through QO and caches its resolved server name in
 * libraryName; settings and results are exchanged by name through the BI override, and BZ resets
 * per-operation state.
 */
using System;

namespace rxo220u
{
    /// <summary>
    /// Holds one library session: the configured and resolved library names, reusable request and
    /// response buffers, settings read through BI, and the results of the last version or document
    /// listing.
    /// </summary>
    internal class SuX : SuA
    {
        #region Member Variables
        /// <summary>
        /// Receives version events through E; set only when the constructor's owner is an SRG, and
        /// left null otherwise, so E then raises nothing.
        /// </summary>
        private SRG eventSink = null;
        /// <summary>
        /// The library as the caller named it; QO replaces it, and ValidateLibrary refuses to go on
        /// while it is empty.
        /// </summary>
        private SuY library = new SuY();
        private SuY rawEntry = new SuY();
        /// <summary>
        /// Set through the Subfolder property and sent as the Folder element of the SOAP query
        /// options; a leading library name is swapped for the resolved name there.
        /// </summary>
        private SuY subfolder = new SuY();
        /// <summary>
        /// The raw paging id from the PagingId property; A turns it into pagingQuery.
        /// </summary>
        private SuY pagingId = new SuY();
        /// <summary>
        /// Sent as the Scope attribute of ViewAttributes in the query options when set.
        /// </summary>
        private SuY scope = new SuY();
        /// <summary>
        /// Sent inside the meta_info brackets of the put document command built by QJ.
        /// </summary>
        private SuY docMetaInfo = new SuY();
        /// <summary>
        /// Sent as the comment of the upload in QJ; check-in takes its comment as an argument
        /// instead.
        /// </summary>
        private SuY docComment = new SuY();
        private SuY rowLimit = new SuY();
        /// <summary>
        /// Server-side library name used in every command path; empty until ValidateLibrary or
        /// GetLibraryName resolves it, and dropped by QO when the library changes so the new name
        /// gets resolved.
        /// </summary>
        private SuY libraryName = new SuY();
        private SuY viewId = new SuY();
        /// <summary>
        /// Passed as the lastmodified argument of the SOAP check-out; set through the LastModified
        /// property.
        /// </summary>
        private SuY lastModified = new SuY();
        private SuY query = new SuY();
        /// <summary>
        /// Paging position built by A, for example "Paged=TRUE&amp;p_ID=10", and sent as
        /// ListItemCollectionPositionNext in the query options.
        /// </summary>
        private SuY pagingQuery = new SuY();
        /// <summary>
        /// One SuO per version from the last Qv call, read by index through the accessors below.
        /// </summary>
        private cup versions = new cup();
        /// <summary>
        /// Per-document field lists, picked by documentIndex when the DocumentField properties are
        /// read.
        /// </summary>
        private cup documentFields = new cup();
        /// <summary>
        /// response, request and command are shared by all operations, so each call overwrites what
        /// the previous one left there.
        /// </summary>
        private SuY response = new SuY();
        private SuY request = new SuY();
        private SuY command = new SuY();
        /// <summary>
        /// Result of Qc; reset at the start of each lookup so an earlier id cannot satisfy its
        /// checks.
        /// </summary>
        private SuY documentId = new SuY();
        /// <summary>
        /// Local path for uploads and downloads; set by T and read back through U and p, which
        /// return the same value.
        /// </summary>
        private SuY localFile = new SuY();
        /// <summary>
        /// When set through VersionURL, QL downloads from this address instead of the library path
        /// and empties it after a download that returns normally, so it applies to one download.
        /// </summary>
        private SuY versionUrl = new SuY();

        /// <summary>
        /// True while ValidateLibrary runs; set back to false at its end and by BZ.
        /// </summary>
        public bool e = false;
        /// <summary>
        /// These parallel lists back the Document* properties; each read checks the index against
        /// its own list and answers an empty string when it is out of range.
        /// </summary>
        private Suc docFileNames = new Suc();
        private Suc docFileReferences = new Suc();
        private Suc docCreated = new Suc();
        private Suc docModified = new Suc();
        private Suc docAuthors = new Suc();
        private Suc docCheckedOutBy = new Suc();
        private Suc docVersions = new Suc();
        private Suc docIsFolder = new Suc();

        /// <summary>
        /// Field list answered by the DocumentField properties while documentIndex is negative.
        /// </summary>
        private SuV defaultFields = new SuV();
        /// <summary>
        /// Passed as checkoutToLocal to the SOAP check-out.
        /// </summary>
        private bool checkOutToLocal = false;
        /// <summary>
        /// Chooses the SOAP calls over author.dll commands for check-in and check-out.
        /// </summary>
        private bool useSoap = false;
        private bool includeOrderById = false;
        private bool includeFieldsWithViewId = false;
        /// <summary>
        /// Lets QL start a download with neither a local file nor a TB() target.
        /// </summary>
        private bool allowTransferEventOnly = false;

        /// <summary>
        /// -1 leaves the CheckinType argument out of the SOAP check-in; other values are sent as
        /// text.
        /// </summary>
        private int checkInType = -1;
        /// <summary>
        /// -1 selects defaultFields for the DocumentField properties; values at or past the number
        /// of documentFields entries yield "0" or an empty string.
        /// </summary>
        private int documentIndex = -1;
        /// <summary>
        /// Set by QJ just before SendRequest, which then attaches the file body and clears the flag
        /// after the reply is read.
        /// </summary>
        private bool isUpload = false;
        /// <summary>
        /// When true, library names are looked up through GetListCollection; when false,
        /// ResolveLibrary only filters characters.
        /// </summary>
        private bool resolveLibraryNames = false;
        private bool storeDocumentList = false;
        /// <summary>
        /// Status value parsed by the last CheckResponse, 0 when the reply had no status marker.
        /// </summary>
        private int lastStatus = 0;
        /// <summary>
        /// Starting byte for a resumed download in QL; BZ puts it back to 0.
        /// </summary>
        private long resumeOffset = 0;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public SuX(object owner) : this(owner, null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SuX(object owner, object context)
            : base (context)
        {
            // Any other owner type leaves eventSink null.
            if (owner is SRG) eventSink = (SRG) owner;
            // BZ runs first and the settings below are given defaults afterwards; BZ does not
            // touch these five fields, so later BZ calls keep whatever the caller has set.
            BZ();

            resolveLibraryNames = true;
            checkOutToLocal = false;
            useSoap = false;
            checkInType = -1;
            storeDocumentList = false;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Number of versions stored by the last Qv call.
        /// </summary>
        public int R()
        {
            int count = versions.O();
            return count;
        }

        /// <summary>
        /// b, G, O, w, E and f read the version, url, author, size, comment and created values of
        /// the entry at index, the same six values Qv passes to E for that entry.
        /// </summary>
        public string b(int index)
        {
            string version = ((SuO) versions.R(index)).n();
            return version;
        }

        public string G(int index)
        {
            string url = ((SuO) versions.R(index)).E();
            return url;
        }

        public string O(int index)
        {
            string author = ((SuO) versions.R(index)).x();
            return author;
        }

        public int w(int index)
        {
            int size = ((SuO) versions.R(index)).m();
            return size;
        }

        public string E(int index)
        {
            string comment = ((SuO) versions.R(index)).G();
            return comment;
        }

        public string f(int index)
        {
            string created = ((SuO) versions.R(index)).h();
            return created;
        }

        public string U()
        {
            string fileName = localFile.q();
            return fileName;
        }

        public string p()
        {
            string fileName = localFile.q();
            return fileName;
        }

        /// <summary>
        /// The library as configured, without resolution; Qc sends it as the SOAP listName and
        /// BuildQueryOptions compares the subfolder with it.
        /// </summary>
        private string GetLibrary()
        {
            string name = this.library.q();
            return name;
        }

        /// <summary>
        /// Resolves the library name on first use and caches it in libraryName; when resolution
        /// gives nothing, the configured name is used as it is.
        /// </summary>
        private string GetLibraryName()
        {
            string name;
            if (libraryName.O() == 0)
            {
                ResolveLibrary(this.library.q(), libraryName);

                if (libraryName.O() == 0)
                    libraryName.h(this.library.q());
            }

            name = libraryName.q();
            return name;
        }


        /// <summary>
        /// Sets the local path used by QJ and QL; m uploads first whenever it is set.
        /// </summary>
        public void T(string fileName)
        {
            localFile.h(fileName);
        }

        /// <summary>
        /// Rebuilds pagingQuery from a new id. An empty id drops it; with no existing query it
        /// starts as "Paged=TRUE&amp;p_ID=" plus the id; otherwise only the value after "p_ID=" is
        /// swapped and any parameters from the next '&amp;' on are kept.
        /// </summary>
        public void A(string id)
        {
            pagingId.h(id);
            if (pagingId.O() == 0)
                pagingQuery.l();
            else if (pagingQuery.O() > 0)
            {
                SuY previous = new SuY();
                // 5 is the length of "p_ID=". For "Paged=TRUE&p_ID=10&x=1" and id 20, start is 11
                // + 5 = 16, the query is cut to "Paged=TRUE&p_ID=", 20 is appended, and the '&' at
                // 18 in the saved copy brings back "&x=1", giving "Paged=TRUE&p_ID=20&x=1".
                int start = pagingQuery.Y("p_ID=") + 5;
                previous.h(pagingQuery.q());
                pagingQuery.f(0, start);
                pagingQuery.C(id);
                // previous keeps the old query because pagingQuery has already been cut; with no
                // later '&', nothing more is appended.
                int rest = previous.C("&", start);
                if (rest > 0)
                {
                    previous.S(rest);
                    pagingQuery.C(previous.q());
                }
            }
            else
            {
                pagingQuery.C("Paged=TRUE&p_ID=");
                pagingQuery.C(id);
            }
        }

        /// <summary>
        /// Resets per-operation state after base.BZ: buffers, paging, version and document lists,
        /// flags and the field list in dkx. library is emptied, but libraryName and the settings
        /// given defaults in the constructor are kept.
        /// </summary>
        public override void BZ()
        {
            base.BZ();
            localFile.l();
            documentId.h("");
            library.h("");
            rawEntry.h("");
            subfolder.h("");
            pagingId.h("");
            scope.h("");
            versions.Clear();
            documentFields.Clear();
            defaultFields.w();
            response.h("");
            request.h("");
            command.h("");
            viewId.h("");
            query.h("");
            pagingQuery.l();
            docFileNames.b();
            docFileReferences.b();
            docCreated.b();
            docModified.b();
            docAuthors.b();
            docCheckedOutBy.b();
            docVersions.b();
            docIsFolder.b();
            isUpload = false;
            includeOrderById = true;
            includeFieldsWithViewId = false;
            allowTransferEventOnly = false;
            e = false;
            lastStatus = 0;
            resumeOffset = 0;
            documentIndex = -1;
            dkx.h("LinkFilename,Created Date,Last Modified,Editor,CheckoutUser,owshiddenversion,FSObjType");
        }

        /// <summary>
        /// Checks a reply from author.dll. An empty reply throws code 909; otherwise the decoded
        /// text is searched for a status value and for an error message, and a message is raised as
        /// an SGu with code 909.
        /// </summary>
        private void CheckResponse(string responseText)
        {
            if (this.S(responseText) == 0)
            {
                throw new SGu(909, "Request error, empty http response.");
            }

            // Two copies of the decoded text are kept because each is cut down separately, one to
            // the status and one to the message.
            string decoded = pO.YT(responseText);

            SuY message = new SuY();
            message.h(decoded);

            SuY status = new SuY();
            status.h(decoded);

            // 11 is the length of "<li>status="; the status text runs from there to the next
            // newline.
            int statusPos = status.Y("<li>status=");
            if (statusPos > 0)
            {
                status.f(statusPos + 11, status.p('\n', statusPos));
                // lastStatus is stored before the message check, so it holds the reply's status
                // even when the call then throws.
                lastStatus = status.f();
            }
            else
            {
                lastStatus = 0;
            }

            // 4 is the length of "msg="; the message likewise ends at the next newline.
            int messagePos = message.Y("msg=");
            if (messagePos > 0)
            {
                message.f(messagePos + 4, message.p('\n', messagePos));
                throw new SGu(909, message.q());
            }
        }

        /// <summary>
        /// Posts an author.dll command with the vermeer form content type and copies the reply into
        /// responseData. For uploads, the local file, or else the TJ() object, is attached before
        /// the command.
        /// </summary>
        private void SendRequest(SuY requestData, SuY responseData)
        {
            this.f();
            mm(1);
            d(base.i());

            U(this.Y());

            // Set MIMETYPE: application/x-vermeer-urlencoded
            q("application/x-vermeer-urlencoded");
            this.R("X-Vermeer-Content-Type", "application/x-vermeer-urlencoded");

            x(0);

            base.U();
            C();

            // isUpload is set only by QJ, so other commands attach no file.
            if (isUpload)
            {
                if (localFile.O() > 0)
                {
                    mE(U());
                }
                else if (TJ() != null)
                {
                    mj(TJ());
                }
            }

            // Invoke internal request
            C(requestData.R());
            // A non-empty base.v replaces the default endpoint; otherwise the path
            // _vti_bin/_vti_aut/author.dll is appended to B.
            if (base.v.O() > 0)
            {
                base.A(base.v.q());
                this.p(2);
            }
            else
            {
                SuY url = new SuY();
                url.h(B.q());
                url.C("_vti_bin/_vti_aut/author.dll");
                base.A(url.q());
                this.p(2);
            }

            responseData.h(G());
            // Cleared so the next request does not attach the file again.
            isUpload = false;
        }

        // escape '[' and ']' with a backslash unless already escaped
        private void EscapeBrackets(string text, SuY result)
        {
            // Appends to result without emptying it, so callers pass a fresh buffer. For "a[1]"
            // the result is "a\[1\]"; for "a\[1]" the existing backslash is kept and only ']'
            // gains one, which also gives "a\[1\]".
            int length = this.S(text);
            for (int pos = 0; pos < length; pos++)
            {
                char current = text[pos];
                if (current == '[' || current == ']')
                {
                    char previous = pos > 0 ? text[pos - 1] : '\0';
                    if (previous != '\\')
                    {
                        result.A('\\');
                    }
                }

                result.A(current);
            }
        }

        /// <summary>
        /// Uploads the local file. An empty remoteName is refused by ValidateFileNames, so the
        /// fallback to the last path segment of the local file name, split at whichever of '\' or
        /// '/' comes later, is not reached.
        /// </summary>
        public void QJ(string remoteName)
        {
            SuY name = new SuY();
            name.h(remoteName);
            // The library is checked before the file names, so a missing library is reported with
            // 904 ahead of any 908.
            ValidateLibrary();

            // Validate file names
            ValidateFileNames(this.p(), remoteName);

            if (name.O() == 0)
            {
                name.h(this.p());
                int backslash = name.d((char)0x5c);
                int slash = name.d((char)0x2f);
                if (backslash != -1 && backslash > slash)
                {
                    name.qq(backslash + 1);
                }
                else if (slash != -1)
                {
                    name.qq(slash + 1);
                }
            }

            // Set just before SendRequest so that this request carries the file body.
            isUpload = true;

            SuY escaped = new SuY();
            EscapeBrackets(name.q(), escaped);
            // The document path is the resolved library name, a '/', and the bracket-escaped name;
            // the meta_info block comes from DocMetaInfo, the comment from DocComment, and
            // put_option=overwrite is requested.
            command.h("method=put+document%3a5%2e0%2e2%2e6738&service_name=&document=[document_name=");
            command.qE(GetLibraryName());
            command.C("/");
            command.qE(escaped.q());
            command.C(";meta_info=[");
            command.qE(docMetaInfo.q());
            command.C("]]&put_option=overwrite&comment=");
            command.qE(docComment.q());
            command.C("&keep_checked_out=false\n");
            // The command is copied to request and sent from there; CheckResponse throws if the
            // reply carries an error message.
            request.h(command.q());
            SendRequest(request, response);
            CheckResponse(response.q());
        }

        /// <summary>
        /// Creates a folder in the library; the bracket-escaped name is appended to the resolved
        /// library name.
        /// </summary>
        public void QQ(string folderName)
        {
            ValidateLibrary();
            // Refused with code 903 before any command is built.
            if (this.S(folderName) <= 0)
                throw new SGu(903, "The folder name you provided was invalid.");

            SuY escaped = new SuY();
            EscapeBrackets(folderName, escaped);
            
            command.l();
            command.C("method=create+url-directories%3a5%2e0%2e2%2e6738&urldirs=[[url=");
            command.qE(GetLibraryName());
            command.C("/");
            command.qE(escaped.q());
            // The meta_info block marks the new directory as browsable and scriptable.
            command.C(";meta_info=[vti_isbrowsable;BR|true;");
            command.C("vti_isscriptable;BR|true]]]");

            request.h(command.q());
            SendRequest(request, response);
        }

        /// <summary>
        /// Checks in remoteName. When a local file is set it is uploaded first through QJ, so the
        /// check-in follows the new content; then either the SOAP call or the author.dll command is
        /// used, depending on useSoap.
        /// </summary>
        public void m(string remoteName, string comment)
        {
            ValidateLibrary();
            
            if (remoteName == null || remoteName.Length == 0)
            {
                throw new SGu(908, "The remote filename you provided is invalid.");
            }

            // QJ validates again and may throw, in which case no check-in is attempted.
            if (localFile.O() != 0)
            {
                this.QJ(remoteName);
            }

            // The SOAP path returns here and does not go through CheckResponse.
            if (useSoap)
            {
                CheckInSoap(remoteName, comment, checkInType);
                return;
            }

            // perform legacy checkin operation
            
            SuY escaped = new SuY();
            EscapeBrackets(remoteName, escaped);
            // The legacy command goes out straight from command, without being copied into
            // request.
            command.h("method=checkin+document%3a5%2e0%2e2%2e6738&document_name=");
            command.qE(GetLibraryName());
            command.C("/");
            command.qE(escaped.q());
            command.C("&comment=");
            command.qE(comment);
            command.C("&keep_checked_out=false\n");

            // dkc is set false here, as in the check-out, undo, remove, metadata and move
            // commands.
            dkc = false;

            SendRequest(command, response);
            CheckResponse(response.q());
        }

        // perform checkin operation using SharePoint SOAP service
        private void CheckInSoap(string remoteName, string comment, int type)
        {
            // Sends CheckInFile over SOAP. pageUrl is B, the resolved library name, '/', and
            // remoteName without bracket escaping.
            SuY method = new SuY();
            SuY pageUrl = new SuY();
            SuY typeText = new SuY();

            typeText.w(type);
            pageUrl.h(B.q());
            pageUrl.qE(GetLibraryName());

            pageUrl.C("/");
            pageUrl.qE(remoteName);

            S();
            K("CheckInFile", method);

            l("pageUrl", pageUrl.q());
            l("comment", comment);

            // -1, the constructor default, leaves CheckinType out of the call.
            if (type != -1)
            {
                l("CheckinType", typeText.q());
            }

            // The call is sent to the address held in dky.
            V(dky.q(), method.q());
        }

        /// <summary>
        /// Checks out remoteName, through the author.dll command by default or through CheckOutSoap
        /// when UseSOAP is true.
        /// </summary>
        public void Qb(string remoteName)
        {
            ValidateLibrary();
            
            if (!useSoap)
            {
                SuY escaped = new SuY();
                EscapeBrackets(remoteName, escaped);
                command.h("method=checkout+document%3a5%2e0%2e2%2e6738&document_name=");
                command.qE(GetLibraryName());
                command.C("/");
                command.qE(escaped.q());

                dkc = false;

                SendRequest(command, response);
                CheckResponse(response.q());
            }
            else
            {
                // checkOutToLocal and the LastModified value come from properties set beforehand.
                CheckOutSoap(remoteName, checkOutToLocal, lastModified.q());
            }
        }

        // perform checkout operation using SharePoint SOAP service 
        private void CheckOutSoap(string remoteName, bool toLocal, string modified)
        {
            // Builds the same pageUrl as the SOAP check-in and sends the three CheckOutFile
            // arguments to dky.
            SuY method = new SuY();
            SuY pageUrl = new SuY();

            pageUrl.h(B.q());
            pageUrl.qE(GetLibraryName());

            pageUrl.C("/");
            pageUrl.qE(remoteName);

            S();

            K("CheckOutFile", method);

            l("pageUrl", pageUrl.q());
            // The flag is sent as lowercase "true" or "false".
            l("checkoutToLocal", toLocal ? "true" : "false");
            l("lastmodified", modified);

            V(dky.q(), method.q());
        }

        /// <summary>
        /// Undoes a check-out of remoteName in the resolved library; an empty name throws 908 after
        /// the library check.
        /// </summary>
        public void Qr(string remoteName)
        {
            ValidateLibrary();
            
            if (remoteName.Length == 0)
            {
                throw new SGu(908, "The remote filename you provided is invalid.");
            }

            SuY escaped = new SuY();
            EscapeBrackets(remoteName, escaped);
            command.h("method=uncheckout+document%3a5%2e0%2e2%2e6738&rlsshortterm=false&document_name=");
            command.qE(GetLibraryName());
            command.C("/");
            command.qE(escaped.q());

            dkc = false;

            SendRequest(command, response);
            CheckResponse(response.q());
        }

        /// <summary>
        /// Removes one document: url_list holds a single bracketed path made of the resolved
        /// library name and the escaped name.
        /// </summary>
        public void QG(string remoteName)
        {
            ValidateLibrary();
            
            if (remoteName.Length == 0)
            {
                throw new SGu(908, "The remote filename you provided is invalid.");
            }

            SuY escaped = new SuY();
            EscapeBrackets(remoteName, escaped);
            command.h("method=remove+documents%3a5%2e0%2e2%2e6738&url_list=[");
            command.qE(GetLibraryName());
            command.C("/");
            command.qE(escaped.q());
            command.C("]");

            dkc = false;

            SendRequest(command, response);
            CheckResponse(response.q());
        }

        /// <summary>
        /// Downloads remoteName by requesting its URL directly rather than by sending an author.dll
        /// command.
        /// </summary>
        public void QL(string remoteName)
        {
            ValidateLibrary();
            
            // Without AllowTransferEventOnly, a local file or a TB() target is required; the
            // remote name is checked only after that, so a missing local target is reported first.
            if (!allowTransferEventOnly && localFile.O() == 0 && TB() == null)
            {
                throw new SGu(908, "The local filename you provided is invalid.");
            }
            else if (remoteName.Length == 0)
            {
                throw new SGu(908, "The remote filename you provided is invalid.");
            }

            this.f();
            mm(1);
            d(base.i());
            
            U(this.Y());
            base.U();
            C();

            bool rangeSet = false;
            // A positive resumeOffset asks the server for the bytes from that offset on, for
            // example "bytes=1024-" to resume after 1 KB. The header is removed in the finally
            // block so later requests do not inherit it.
            if (resumeOffset > 0)
            {
                this.R("Range", "bytes=" + resumeOffset + "-");
                rangeSet = true;
            }

            // A TB() target takes precedence over the local file path.
            if (TB() != null)
            {
                mk(TB());
            }
            else
            {
                mw(U());
            }

            // Without a version URL, the address is B plus either the download.aspx form, when A()
            // returns 7, or the library path; the remote name here is not bracket-escaped.
            if (versionUrl.O() == 0)
            {
                command.h(B.q());
                if (A() == 7)
                {
                    command.C("_layouts/download.aspx?SourceUrl=");
                    command.qE(GetLibraryName() + "/" + remoteName);
                }
                else
                {
                    command.qE(GetLibraryName());
                    command.C("/");
                    command.qE(remoteName);
                }
            }
            else
            {
                command.q(versionUrl);
            }

            base.A(command.q());
            try
            {
                this.p(1);
            }
            finally
            {
                if (rangeSet)
                    base.R("Range", null);
            }

            // Reached only when the request returned normally, so a failed download keeps the
            // version URL for another attempt.
            if (versionUrl.O() > 0)
            {
                versionUrl.l();
            }
        }

        private void ValidateFileNames(string localName, string remoteName)
        {
            // An empty local name is accepted when TJ() supplies an object, the same object
            // SendRequest attaches for uploads.
            if (localName.Length == 0 && TJ() == null)
                throw new SGu(908, "The local filename you provided is invalid.");

            if (remoteName.Length == 0)
                throw new SGu(908, "The remote filename you provided is invalid.");
        }

        /// <summary>
        /// Prepares a library operation: it requires a configured library (904 otherwise) and fills
        /// libraryName once, reusing it until QO changes the library or the LibraryName property
        /// sets it.
        /// </summary>
        private void ValidateLibrary()
        {
            e = true;
            this.h();
            if (library.O() == 0)
                throw new SGu(904, "No Library has been specified.");
            if (libraryName.O() == 0)
            {
                ResolveLibrary(library.q(), libraryName);

                if (libraryName.O() == 0)
                    libraryName.h(library.q());
            }

            e = false;
        }

        /// <summary>
        /// Sets the library; when q reports the new name as different from the current one, the
        /// cached libraryName is dropped so the next validation resolves it again.
        /// </summary>
        public void QO(string name)
        {
            if (q(name, library.q()) != 0)
            {
                libraryName.l();
                library.h(name);
            }
        }

        /// <summary>
        /// Copies rather than moves: MoveDocument is called with copy true, which sends
        /// docopy=true.
        /// </summary>
        public void T(string documentName, string targetLibrary, string newName)
        {
            MoveDocument(documentName, targetLibrary, newName, true);
        }

        /// SharePoint SOAP service + Document IDs
        public string Qc(string fileName)
        {
            // Looks up the Document ID of fileName with a GetListItems query on LinkFilename. It
            // does not call ValidateLibrary and sends the configured, unresolved library name as
            // listName. Rows are read until one yields an id; if none does, it throws 909.
            SuY method = new SuY();
            SuY camlQuery = new SuY();
            SuY value = new SuY();
            SuY token = new SuY();
            SuY options = new SuY();
            documentId.h("");
            camlQuery.h("<Query><Where><Eq><FieldRef Name='LinkFilename'/><Value Type='Text'>");
            // The file name is inserted into the CAML query with XML escaping.
            camlQuery.C(System.Security.SecurityElement.Escape(fileName));
            camlQuery.C("</Value></Eq></Where></Query>");
            S();

            K("GetListItems", method);
            BuildQueryOptions(options);
            l("listName", GetLibrary());
            base.m("queryOptions", options.q());
            base.m("query", camlQuery.q());
            mA(true);
            V(dky.q(), "/soap:Envelope/soap:Body/GetListItemsResponse/GetListItemsResult/listitems/rs:data/z:row/*/");

            method.C("/listitems/rs:data");

            // The rows enumerator is disposed in the finally block even when reading a row throws.
            cue<cOA> rows = dkj.U();
            try
            {
                while (rows.MoveNext())
                {
                    cOA row = rows.Current;

                    // Two reply shapes are handled: an ows_MetaInfo block, or else an
                    // ows__dlc_DocIdUrl value.
                    value.h(row.MH("ows_MetaInfo"));

                    if (value.O() > 0)
                    {
                        // The block is split into lines; the first line matched against _dlc_DocId
                        // gives the id after its first 14 characters. If no line matches,
                        // ows_UniqueId of the same row is used.
                        cun tokens = new cun(value.q(), "\r\n");
                        while (tokens.f())
                        {
                            token.h(tokens.K());
                            if (token.E("_dlc_DocId"))
                            {
                                token.S(14);
                                documentId.q(token);
                                break;
                            }
                        }

                        // check if we located value
                        if (documentId.O() == 0)
                        {
                            // Use the unique ID attribute value if column has no value
                            documentId.h(row.MH("ows_UniqueId"));
                        }
                    }
                    else
                    {
                        // MOSS-based systems" response
                        value.h(row.MH("ows__dlc_DocIdUrl"));
                        if (value.O() > 0)
                        {
                            // The value is split at commas; the first part is skipped, and the
                            // second, after j(), becomes the id.
                            cun tokens = new cun(value.q(), ",");
                            for (int part = 0; tokens.f(); part++)
                            {
                                token.h(tokens.K());

                                if (part > 0)
                                {
                                    token.j();
                                    documentId.q(token);
                                    break;
                                }
                            }
                        }
                    }

                    // The first row that produces an id ends the search.
                    if (documentId.O() > 0)
                        break;
                }
            }
            finally
            {
                if (rows != null)
                    ((IDisposable)rows).Dispose();
            }

            if (documentId.O() == 0)
            {
                throw new SGu(909, "Cannot retrieve the Document ID. Please make sure the Document ID Service has been properly configured.");
            }

            string result = documentId.q();
            return result;
        }

        /// <summary>
        /// Lists the versions of fileName through the SOAP GetVersions call, stores each as an SuO
        /// and reports each to the owner through E.
        /// </summary>
        public void Qv(string fileName)
        {
            SuY method = new SuY();
            SuY path = new SuY();
            ValidateLibrary();

            // Emptied first, so R and the accessors reflect only this call.
            versions.Clear();

            S();
            K("GetVersions", method);
            path.h(GetLibraryName());
            if (!path.O("/"))
                path.C("/");

            path.qE(fileName);
            l("fileName", path.q());
            mA(true);
            // The reply is read at method/results/result, one row per version, and the call goes
            // to the dle address rather than dky.
            V(dle.q(), method.q() + "/results;" + method.q() + "/results/result");

            for (int row = 0; row < dkj.oc(); row++)
            {
                SuO version = new SuO();

                // dkk must point at the current row before mF reads its attributes.
                dkk = dkj.Nu(row);

                version.A(mF("version"));
                version.G(mF("url"));
                version.O(mF("createdBy"));
                version.Y(mF("comments"));
                version.w(mF("created"));
                // size is converted to a number with this.w before it is stored.
                version.p(this.w(mF("size")));

                versions.Add(version);
                E(version.n(), version.E(), version.x(), version.m(), version.G(), version.h());

            }
        }

        /// <summary>
        /// Requests metadata for documentName with getDocsMetaInfo; the url_list entry is the
        /// bracket-escaped name alone, without the library name in front. Setting the
        /// GetDocsMetaInfo property calls this.
        /// </summary>
        public void Qw(string documentName)
        {
            ValidateLibrary();

            SuY escaped = new SuY();
            if (this.S(documentName) == 0)
            {
                throw new SGu(908, "The document name you provided is invalid.");
            }

            EscapeBrackets(documentName, escaped);
            command.h("method=getDocsMetaInfo:");
            command.C("&url_list=[");
            command.C(escaped.q());
            command.C("]");
            command.C("&listHiddenDocs=true&listLinkInfo=true");
            command.C("\n");

            request.h(command.q());

            dkc = false;

            SendRequest(request, response);
            CheckResponse(response.q());
        }

        /// <summary>
        /// Fetches a document with get document and get_option=none; setting the GetDocument
        /// property calls this, and the reply stays in response.
        /// </summary>
        public void QP(string documentName)
        {
            ValidateLibrary();
            
            SuY escaped = new SuY();
            if (this.S(documentName) == 0)
            {
                throw new SGu(908, "The document name you provided is invalid.");
            }

            EscapeBrackets(documentName, escaped);
            command.h("method=get document:");
            command.C("&service_name=/");
            command.C("&document_name=");
            command.qE(GetLibraryName());
            command.C("/");
            command.qE(escaped.q());
            command.C("&get_option=none");
            command.C("\n");

            request.h(command.q());
            SendRequest(request, response);
        }

        /// <summary>
        /// Moves or copies a document to newName, in the current library or in targetLibrary; copy
        /// selects docopy true or false, and T calls it with true.
        /// </summary>
        private void MoveDocument(string documentName, string targetLibrary, string newName, bool copy)
        {
            ValidateLibrary();

            SuY oldUrl = new SuY();
            SuY newUrl = new SuY();
            SuY escapedOld = new SuY();
            SuY escapedNew = new SuY();
            
            // Both names are checked after the library, and each is refused with 908.
            if (this.S(documentName) == 0)
            {
                throw new SGu(908, "The document name you provided is invalid.");
            }

            if (this.S(newName) == 0)
            {
                throw new SGu(908, "The new document name you provided is invalid.");
            }

            EscapeBrackets(documentName, escapedOld);
            oldUrl.h(GetLibraryName());
            oldUrl.C("/");
            oldUrl.qE(escapedOld.q());

            // Target library: none given uses the current resolved name; with resolution switched
            // off the text is used as given; otherwise ResolveLibrary runs, and an empty result
            // falls back to the given text.
            if (targetLibrary == null || targetLibrary.Length == 0)
            {
                newUrl.h(GetLibraryName());
            }
            else if (!resolveLibraryNames)
            {
                newUrl.h(targetLibrary);
            }
            else
            {
                SuY resolved = new SuY();
                ResolveLibrary(targetLibrary, resolved);
                if (resolved.O() == 0)
                    resolved.h(targetLibrary);
                newUrl.h(resolved.q());
            }

            EscapeBrackets(newName, escapedNew);
            newUrl.C("/");
            newUrl.qE(escapedNew.q());

            // oldUrl and newUrl are appended as built, together with rename_option=findbacklinks
            // and an empty url_list.
            command.h("method=move+document%3a5%2e0%2e2%2e6738&service_name=&oldUrl=");
            command.C(oldUrl.q());
            command.C("&newUrl=");
            command.C(newUrl.q());
            command.C("&url_list=[]&rename_option=findbacklinks&docopy=");
            command.C(copy ? "true" : "false");
            command.C("\n");

            request.h(command.q());

            dkc = false;

            SendRequest(request, response);
            CheckResponse(response.q());
        }

        /// <summary>
        /// Maps a library name to the URL segment the server uses. With resolution on it queries
        /// GetListCollection; with resolution off it only copies characters.
        /// </summary>
        private void ResolveLibrary(string name, SuY result)
        {
            if (resolveLibraryNames)
            {
                SuY method = new SuY();
                SuY title = new SuY();
                SuY viewUrl = new SuY();
                SuY listName = new SuY();
                SuY folderPath = new SuY();
                // A name with a '/' is split at the first one: "Docs/Sub/A" gives listName "Docs"
                // and folderPath "/Sub/A", which is added back after a match.
                listName.h(name);
                int slash = listName.Y("/");
                if (slash != -1)
                {
                    folderPath.h(name);
                    listName.f(0, slash);
                    folderPath.S(slash);
                }

                S();
                K("GetListCollection", method);
                mA(true);
                V(dky.q(), method.q() + "/Lists/*/");
                
                for (int row = 0; row < dkj.oc(); row++)
                {
                    dkk = dkj.Nu(row);
                    viewUrl.h(mF("DefaultViewUrl"));
                    title.h(mF("Title"));
                    // The part of DefaultViewUrl before "/Forms/" is kept from after its last '/':
                    // "/sites/a/Shared Documents/Forms/AllItems.aspx" becomes "Shared Documents".
                    // A list whose view URL has no "/Forms/" cannot match.
                    if (viewUrl.Y("/Forms/") > 0)
                    {
                        viewUrl.f(0, viewUrl.U("/Forms/"));
                        viewUrl.S(viewUrl.U("/") + 1);
                    }
                    else
                        viewUrl.l();

                    // A list matches when its title or that segment matches listName; the segment,
                    // not the title, is returned, so a list titled differently from its URL
                    // resolves to the URL form. The first match wins.
                    if (viewUrl.O() > 0 && (title.n(listName.q()) || viewUrl.n(listName.q())))
                    {
                        result.h(viewUrl.q());
                        break;
                    }
                }

                // The subfolder part is appended only when a list matched, so an unmatched name
                // leaves result empty.
                if (folderPath.O() > 0 && result.O() > 0)
                {
                    result.C(folderPath.q());
                }

                x((int)q());
            }
            else
            {
                // With resolution off, result is emptied and only characters with codes 1 through
                // 128 are copied, so "Docsé" becomes "Docs".
                SuY source = new SuY();
                result.l();
                source.h(name);
                for (int pos = 0; pos < source.O(); pos++)
                {
                    char current = source.b(pos);
                    if (current > 0 && current <= 128)
                    {
                        result.A(current);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the QueryOptions XML for GetListItems with up to three children in fixed order:
        /// Folder, Paging and ViewAttributes. Each is added only when its source is set.
        /// </summary>
        private void BuildQueryOptions(SuY options)
        {
            options.h("<QueryOptions>");
            if (subfolder.O() > 0)
            {
                SuY folder = new SuY();
                // When the subfolder begins with the configured library name and resolution is on,
                // that prefix is swapped for the resolved name: with library "Documents" resolving
                // to "Shared Documents", "Documents/Reports" becomes "Shared Documents/Reports".
                if (subfolder.E(GetLibrary()) && resolveLibraryNames)
                {
                    SuY rest = new SuY();
                    rest.C(subfolder.q());
                    rest.S(GetLibrary().Length);
                    folder.C(GetLibraryName());
                    folder.C(rest.q());
                }
                else
                {
                    folder.h(subfolder.q());
                }

                options.C("<Folder>");
                mv(folder);
                options.C(folder.q());
                options.C("</Folder>");
            }

            if (pagingQuery.O() > 0)
            {
                options.C("<Paging ListItemCollectionPositionNext=\"");
                options.qO(pagingQuery.q());
                options.C("\" />");
            }

            if (scope.O() > 0)
            {
                options.C("<ViewAttributes Scope=\"");
                options.C(scope.q());
                options.C("\" />");
            }

            options.C("</QueryOptions>");
        }

        // protected internal method
        override protected internal string BI(SGO property)
        {
            // Reads or writes a named setting or result. In each branch, a true property.w()
            // returns the current value; otherwise the supplied value is stored and an empty
            // string is returned. Names not listed go to base.BI, and booleans read back as "True"
            // or "False".
            int index;
            SuV fields;

            if (property.n("RowLimit"))
            {
                if (property.w())
                {
                    return rowLimit.q();
                }
                rowLimit.h(property.G());
            }
            else if (property.n("RawEntry"))
            {
                if (property.w())
                {
                    return rawEntry.q();
                }
                rawEntry.h(property.G());
            }
            else if (property.n("Subfolder"))
            {
                if (property.w())
                {
                    return subfolder.q();
                }

                subfolder.h(property.G());
            }
            else if (property.n("DocMetaInfo"))
            {
                if (property.w())
                {
                    return docMetaInfo.q();
                }
                docMetaInfo.h(property.G());
            }
            else if (property.n("DocComment"))
            {
                if (property.w())
                {
                    return docComment.q();
                }
                docComment.h(property.G());
            }
            else if (property.n("PagingId"))
            {
                if (property.w())
                {
                    return pagingId.q();
                }

                // Written through A, so pagingQuery is rebuilt along with the id.
                A(property.G());
            }
            else if (property.n("Scope"))
            {
                if (property.w())
                {
                    return scope.q();
                }
                scope.h(property.G());
            }
            else if (property.n("VersionURL"))
            {
                if (property.w())
                {
                    return versionUrl.q();
                }

                // Consumed by the next QL, which empties it after a normal download.
                versionUrl.h(property.K());
            }
            else if (property.n("ResolveLibraryNames"))
            {
                if (property.w())
                {
                    return "" + resolveLibraryNames;
                }

                resolveLibraryNames = property.h();
            }
            else if (property.n("LibraryName"))
            {
                if (property.w())
                {
                    // Reading runs ValidateLibrary first, so it can throw 904 or trigger a
                    // GetListCollection request before answering.
                    ValidateLibrary();
                    return libraryName.q();
                }

                // Writing stores the name directly and skips resolution; ValidateLibrary then uses
                // it as long as it is not empty.
                libraryName.h(property.K());
            }
            else if (property.n("ViewId"))
            {
                if (property.w())
                {
                    return viewId.q();
                }

                viewId.h(property.G());
            }
            else if (property.n("UseSOAP"))
            {
                if (property.w())
                {
                    return "" + useSoap;
                }

                useSoap = property.h();
            }
            else if (property.n("CheckInType"))
            {
                if (property.w())
                {
                    return "" + checkInType;
                }

                // Any integer is stored; -1 omits CheckinType from the SOAP check-in.
                checkInType = property.R();
            }
            else if (property.n("CheckOutToLocal"))
            {
                if (property.w())
                {
                    return "" + checkOutToLocal;
                }

                checkOutToLocal = property.h();
            }
            else if (property.n("LastModified"))
            {
                if (property.w())
                {
                    return lastModified.q() == null ? "" : lastModified.q();
                }

                lastModified.h(property.K());
            }
            else if (property.n("StoreDocumentList"))
            {
                if (property.w())
                {
                    return "" + storeDocumentList;
                }

                storeDocumentList = property.h();
            }
            else if (property.n("DocumentCount"))
            {
                if (property.w())
                {
                    // The count is that of docFileNames; the other Document* lists are checked
                    // against their own counts.
                    return "" + docFileNames.l();
                }
            }
            else if (property.n("DocumentIndex"))
            {
                if (property.w())
                {
                    return "" + documentIndex;
                }

                index = property.R();
                // Stored without range checks; the DocumentField reads compare it with the number
                // of documentFields entries.
                documentIndex = index;
            }
            else if (property.n("DocumentFileName"))
            {
                if (property.w())
                {
                    index = property.b();
                    // property.b() supplies the index; outside 0 to count − 1, the answer is an
                    // empty string.
                    if (index < 0 || index >= docFileNames.l()) return "";

                    return docFileNames.E(index);
                }
            }
            else if (property.n("DocumentFileReference"))
            {
                if (property.w())
                {
                    index = property.b();
                    if (index < 0 || index >= docFileReferences.l()) return "";
                    return docFileReferences.E(index);
                }
            }
            else if (property.n("DocumentCreated"))
            {
                if (property.w())
                {
                    index = property.b();
                    if (index < 0 || index >= docCreated.l()) return "";
                    return docCreated.E(index);
                }
            }
            else if (property.n("DocumentModified"))
            {
                if (property.w())
                {
                    index = property.b();
                    if (index < 0 || index >= docModified.l()) return "";
                    return docModified.E(index);
                }
            }
            else if (property.n("DocumentAuthor"))
            {
                if (property.w())
                {
                    index = property.b();
                    if (index < 0 || index >= docAuthors.l()) return "";
                    return docAuthors.E(index);
                }
            }
            else if (property.n("DocumentCheckedOutBy"))
            {
                if (property.w())
                {
                    index = property.b();
                    if (index < 0 || index >= docCheckedOutBy.l()) return "";

                    return docCheckedOutBy.E(index);
                }
            }
            else if (property.n("DocumentSourceControlVersion"))
            {
                if (property.w())
                {
                    index = property.b();
                    if (index < 0 || index >= docVersions.l()) return "";
                    return docVersions.E(index);
                }
            }
            else if (property.n("DocumentIsFolder"))
            {
                if (property.w())
                {
                    index = property.b();
                    if (index < 0 || index >= docIsFolder.l()) return "";
                    return docIsFolder.E(index);
                }
            }
            else if (property.n("IncludeOrderById"))
            {
                if (property.w())
                {
                    return "" + includeOrderById;
                }

                includeOrderById = property.h();
            }
            else if (property.n("DocumentFieldCount"))
            {
                if (property.w())
                {
                    // A negative index reads defaultFields; an index past the stored lists answers
                    // "0".
                    if (documentIndex < 0) return "" + defaultFields.p();
                    if (documentFields.O() <= documentIndex) return "0";
                    return "" + ((SuV) documentFields.C(documentIndex)).p();
                }
            }
            else if (property.n("DocumentFieldName"))
            {
                if (property.w())
                {
                    if (documentIndex < 0) return defaultFields.O(property.b());
                    if (documentFields.O() <= documentIndex) return "";
                    fields = (SuV) documentFields.C(documentIndex);
                    return fields.O(property.b());
                }
            }
            else if (property.n("DocumentFieldValue"))
            {
                if (documentIndex < 0) return defaultFields.V(property.b());
                if (documentFields.O() <= documentIndex) return "";

                fields = (SuV) documentFields.C(documentIndex);
                return fields.V(property.b());
            }
            else if (property.n("Query"))
            {
                if (property.w())
                {
                    return query.q();
                }

                query.h(property.K());
            }
            else if (property.n("GetDocsMetaInfo"))
            {
                // Setting GetDocsMetaInfo or GetDocument runs Qw or QP with the value; reading
                // either one returns an empty string.
                if (!property.w())
                {
                    Qw(property.K());
                }
            }
            else if (property.n("GetDocument"))
            {
                if (!property.w())
                {
                    QP(property.K());
                }
            }
            else if (property.n("IncludeFieldsWithViewId"))
            {
                if (property.w())
                {
                    return "" + includeFieldsWithViewId;
                }

                includeFieldsWithViewId = property.h();
            }
            else if (property.n("AllowTransferEventOnly"))
            {
                if (property.w())
                {
                    return "" + allowTransferEventOnly;
                }

                allowTransferEventOnly = property.h();
            }
            else
            {
                return base.BI(property);
            }

            return "";
        }

        /// <summary>
        /// Forwards one version's details to the owner; Qv calls it once per version, and nothing
        /// happens when the owner is not an SRG.
        /// </summary>
        public void E(string version, string url, string author, long size, string comment, string created)
        {
            if (eventSink != null)
            {
                eventSink.M(version, url, author, size, comment, created);
            }
        }

 #endregion
    }
}
