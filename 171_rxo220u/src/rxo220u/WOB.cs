/*
 * Drives a document library through three kinds of request: a URL-encoded RPC post to author.dll
 * for upload, delete, metadata and get-document calls, a direct request against the document URL
 * for downloads, and GetListItems and GetListCollection web service calls for listings and library
 * lookups. Before most requests CheckLibrary turns the caller's library name into the folder
 * segment of the list's default view URL. That result is cached in libraryName until A(string)
 * changes the library. Settings and listing results go through the string-keyed switch in PP, and
 * listing results are kept in parallel lists indexed by document position. Events are forwarded to
 * the SIZ owner when one was given, and transfer events are held back while erp is set.
 */
using rxo220u;

namespace rxo220u
{
    using System;
    using Microsoft.VisualBasic;

    using System.Security.Cryptography;

    sealed internal class WOB : WOS
    {
        /// <summary>
        /// Set only when the constructor's owner argument is a SIZ. Every forwarder at the end of
        /// the class checks it for null, so with any other owner type those events go nowhere.
        /// </summary>
        private SIZ owner = null;
        private bool checkOutToLocal = false;
        private bool useSoap = false;
        /// <summary>
        /// Library as the caller named it. A(string) clears libraryName when this changes, so the
        /// next request looks the library up again instead of using the old folder.
        /// </summary>
        private AWY library = new AWY();
        /// <summary>
        /// Holds the raw text of the item being processed during A(), read from base.O() for each
        /// item and cleared right after the J event, so it is only meaningful inside that event.
        /// </summary>
        private AWY rawEntry = new AWY();
        private AWY subfolder = new AWY();
        /// <summary>
        /// pagingId holds only the p_ID value, while pagingInfo holds the whole continuation string
        /// sent as ListItemCollectionPositionNext. The PagingId setter goes through p(string) so
        /// that the two stay in step.
        /// </summary>
        private AWY pagingId = new AWY();
        private AWY scope = new AWY();
        private AWY docMetaInfo = new AWY();
        private AWY docComment = new AWY();
        private AWY rowLimit = new AWY();
        private int checkInType;
        private bool includeOrderById;
        /// <summary>
        /// Resolved folder name used in request paths. If it is empty, nothing has been resolved
        /// yet; CheckLibrary and GetLibraryPath fill it, falling back to library itself.
        /// </summary>
        private AWY libraryName = new AWY();
        private AWY viewId = new AWY();
        /// <summary>
        /// -1 makes the DocumentField* properties read currentFields, which holds the last listed
        /// item. Zero or more selects an entry in documentFields instead. A() resets it to -1.
        /// </summary>
        private int documentIndex;
        /// <summary>
        /// When true, QB proceeds even without a local file name or an output stream.
        /// </summary>
        private bool allowTransferEventOnly = false;
        /// <summary>
        /// Set to true for the length of CheckLibrary. Fk, FM and WW check it, so progress and
        /// transfer events caused by the library lookup are not passed to the owner.
        /// </summary>
        public bool erp = false;
        private AWY lastModified = new AWY();
        private AWY query = new AWY();
        /// <summary>
        /// Set by the upload method E(string) and cleared at the end of SendRpcRequest. Only the
        /// upload request therefore attaches the local file; the other RPC calls send the body
        /// alone.
        /// </summary>
        private bool uploadPending = false;
        private AWY pagingInfo = new AWY();
        private Wkh listCache = new Wkh();
        private bool resolveLibraryNames;
        private bool useRawFieldNames = false;
        private bool includeFieldsWithViewId = false;
        /// <summary>
        /// One WOA field map per listed item, filled in the same order as the document* lists below
        /// and only while storeDocumentList is true.
        /// </summary>
        private Wkh documentFields = new Wkh();
        private AWY response = new AWY();
        private AWY requestBody = new AWY();
        private AWY request = new AWY();
        /// <summary>
        /// When false, A() still raises J for every item but does not keep them, so DocumentCount
        /// stays 0 and the indexed Document* properties return empty strings.
        /// </summary>
        private bool storeDocumentList = false;
        /// <summary>
        /// Selects the key and IV sizes in GetKeyAndIv and the transform in CreateDecryptor. Value
        /// 0 is the one CreateDecryptor maps to "AES" and value 8 the one it maps to "tripledes";
        /// values outside 0–9 have no cipher there.
        /// </summary>
        private int encryptionAlgorithm = 0;
        private AWY scratch = new AWY();
        /// <summary>
        /// Taken from the "&lt;li&gt;status=" line of the last RPC reply checked by
        /// CheckRpcResponse, or 0 when the reply has no such line.
        /// </summary>
        private int rpcStatusCode = 0;
        private Atc localFile = new Atc();
        /// <summary>
        /// When set, QB downloads from this URL instead of building one from the library and file
        /// name. It is cleared after each successful download.
        /// </summary>
        private AWY versionUrl = new AWY();
        /// <summary>
        /// A value above zero makes QB add an open-ended Range header starting at this byte.
        /// </summary>
        private long resumeOffset = 0;
        /// <summary>
        /// Key and IV are kept as text and turned into bytes by DecodeBytes before use. Uploads
        /// encrypt only when a password is set or both key and IV are. CryptFile uses the password
        /// whenever it is set and ignores key and IV then.
        /// </summary>
        private AWY encryptionKey = new AWY();
        private AWY encryptionIv = new AWY();
        private AWY encryptionPassword = new AWY();
        private AWY tempPath = new AWY();
        /// <summary>
        /// Parallel lists, one entry per listed item at the same index, filled by A() only when
        /// storeDocumentList is true and read by the indexed Document* properties in PP.
        /// </summary>
        private AtJ documentFileNames = new AtJ();
        private AtJ documentFileReferences = new AtJ();
        private AtJ documentCreatedDates = new AtJ();
        private AtJ documentModifiedDates = new AtJ();
        private AtJ documentAuthors = new AtJ();
        private AtJ documentCheckedOutBy = new AtJ();
        private AtJ documentVersions = new AtJ();
        private AtJ documentIsFolder = new AtJ();
        private WOA currentFields = new WOA();
        /// <summary>
        /// Encrypted downloads land here first and are decrypted into the local file afterwards. An
        /// empty value makes QB create a temporary file, except when resuming.
        /// </summary>
        private AWY downloadTempFile = new AWY();

        /// <summary>
        /// The owner is kept only when it is a SIZ; context goes to the base constructor unchanged.
        /// </summary>
        public WOB(object owner, object context) : base(owner, context)
        {
            if (owner is SIZ)
            {
                this.owner = (SIZ)owner;
            }

            try
            {
                // gv runs first so that the defaults set below take effect after the reset.
                // resolveLibraryNames is not touched by gv, so this is where it gets its default
                // of true. An Adl thrown during the reset is caught here and leaves the later
                // assignments unrun.
                this.gv();
                this.resolveLibraryNames = true;
                this.checkOutToLocal = false;
                this.useSoap = false;
                this.checkInType = -1;
                this.storeDocumentList = false;
            }
            catch (Adl)
            {
            }
        }

        /// <summary>
        /// E and m read localFile through two different members (G and b). Plain uploads and plain
        /// downloads use E, while name validation, the default remote name and CryptFile use m.
        /// </summary>
        public string E()
        {
            string ubResult = this.localFile.G();
            return ubResult;
        }

        public string m()
        {
            string ubResult = this.localFile.b();
            return ubResult;
        }

        private string GetLibrary()
        {
            string ubResult = this.library.R();
            return ubResult;
        }

        /// <summary>
        /// Resolves libraryName lazily, as CheckLibrary does, but without the empty-library check
        /// or the erp flag. When the lookup finds nothing, library itself is stored, so later calls
        /// reuse it rather than querying again.
        /// </summary>
        private string GetLibraryPath()
        {
            string ubResult;
            if (this.libraryName.V() == 0)
            {
                ResolveLibraryName(this.library.R(), this.libraryName);
                if (this.libraryName.V() == 0)
                {
                    this.libraryName.j(this.library.R());
                }
            }

            ubResult = this.libraryName.R();
            return ubResult;
        }

        public void G(string fileName)
        {
            this.localFile.l(fileName);
        }

        public int n()
        {
            int ubResult = this.encryptionAlgorithm;
            return ubResult;
        }

        /// <summary>
        /// EncryptionKey and EncryptionIV in PP go through these methods; the text stays encoded
        /// until DecodeBytes runs in CryptFile or GetKeyAndIv.
        /// </summary>
        public string V()
        {
            string ubResult = this.encryptionKey.R();
            return ubResult;
        }

        public void O(string key)
        {
            this.encryptionKey.j(key);
        }

        public string f()
        {
            string ubResult = this.encryptionIv.R();
            return ubResult;
        }

        public void m(string iv)
        {
            this.encryptionIv.j(iv);
        }

        public string i()
        {
            string ubResult = this.encryptionPassword.R();
            return ubResult;
        }

        public string O()
        {
            string ubResult = this.tempPath.R();
            return ubResult;
        }

        /// <summary>
        /// GF creates its temporary files from this path, both for encrypted uploads and for
        /// encrypted downloads without a DownloadTempFile.
        /// </summary>
        public void Y(string path)
        {
            this.tempPath.j(path);
        }

        /// <summary>
        /// Keeps pagingInfo consistent with a new p_ID value. An empty id clears it. Existing info
        /// has only its p_ID value replaced. With no info yet, a fresh "Paged=TRUE&amp;p_ID="
        /// string is built. For example, "Paged=TRUE&amp;p_ID=12&amp;p_Title=x" with id "40"
        /// becomes "Paged=TRUE&amp;p_ID=40&amp;p_Title=x".
        /// </summary>
        public void p(string id)
        {
            this.pagingId.j(id);
            if (this.pagingId.V() == 0)
            {
                this.pagingInfo.C();
            }
            else if (this.pagingInfo.V() > 0)
            {
                AWY ubRest = new AWY();
                // 5 is the length of "p_ID=", so ubStart lands just after that marker. ubRest
                // keeps the whole original text because pagingInfo is cut down to the prefix
                // before the new id is appended.
                int ubStart = this.pagingInfo.ql("p_ID=") + 5;
                ubRest.j(this.pagingInfo.R());
                this.pagingInfo.O(0, ubStart);
                this.pagingInfo.l(id);
                // The search for '&' starts at ubStart in the copy, which has the same offsets as
                // the original. If no '&' follows the old id, nothing is appended and the old id
                // simply disappears.
                int ubEnd = ubRest.G("&", ubStart);
                if (ubEnd > 0)
                {
                    ubRest.A(ubEnd);
                    this.pagingInfo.l(ubRest.R());
                }
            }
            else
            {
                this.pagingInfo.l("Paged=TRUE&p_ID=");
                this.pagingInfo.l(id);
            }
        }

        /// <summary>
        /// Returns the component to its defaults. Text settings are emptied, result lists cleared,
        /// flags reset, documentIndex set to -1 and includeOrderById set to true.
        /// </summary>
        public override void gv()
        {
            this.localFile.l();
            this.scratch.j("");
            this.library.j("");
            this.rawEntry.j("");
            this.subfolder.j("");
            this.pagingId.j("");
            this.scope.j("");
            this.listCache.Clear();
            this.documentFields.Clear();
            this.currentFields.U();
            this.response.j("");
            this.requestBody.j("");
            this.request.j("");
            this.viewId.j("");
            this.query.j("");
            this.encryptionKey.C();
            this.encryptionIv.C();
            this.encryptionPassword.C();
            this.tempPath.C();
            this.downloadTempFile.C();
            this.pagingInfo.C();
            this.documentFileNames.m();
            this.documentFileReferences.m();
            this.documentCreatedDates.m();
            this.documentModifiedDates.m();
            this.documentAuthors.m();
            this.documentCheckedOutBy.m();
            this.documentVersions.m();
            this.documentIsFolder.m();
            this.uploadPending = false;
            this.includeOrderById = true;
            this.useRawFieldNames = false;
            this.includeFieldsWithViewId = false;
            this.allowTransferEventOnly = false;
            this.erp = false;
            this.rpcStatusCode = 0;
            this.encryptionAlgorithm = 0;
            this.resumeOffset = 0;
            this.documentIndex = -1;
            base.gv();
            // epx is assigned after base.gv. A() splits this comma list into the fields copied
            // into each item's field map, and the same names appear as the fixed ows_ reads there.
            this.epx.j("LinkFilename,Created Date,Last Modified,Editor,CheckoutUser,owshiddenversion,FSObjType");
        }

        /// <summary>
        /// Checks a reply from author.dll. An empty reply throws Adl 909. Otherwise the text goes
        /// through base.h into ubMessage. A "&lt;li&gt;status=" line sets rpcStatusCode, and a
        /// "msg=" entry throws Adl 909 carrying the server's message. A reply with
        /// "&lt;li&gt;status=2\n" and no msg= line leaves rpcStatusCode at 2 and returns normally.
        /// </summary>
        private void CheckRpcResponse(string responseText)
        {
            if (((WfG)this).Y(responseText) == 0)
            {
                throw new Adl(909, "Request error, empty http response.");
            }

            AWY ubMessage = new AWY();
            AWY ubStatus = new AWY();
            base.h(responseText, ubMessage);
            ubStatus.qy(ubMessage);
            int ubStatusPos = ubStatus.ql("<li>status=");
            // The test is greater than zero, so a marker at the very start of the text is treated
            // as missing. 11 is the length of "<li>status=", and the value runs up to the next
            // newline.
            if (ubStatusPos > 0)
            {
                ubStatus.O(ubStatusPos + 11, ubStatus.w('\n', ubStatusPos));
                this.rpcStatusCode = ubStatus.d();
            }
            else
            {
                this.rpcStatusCode = 0;
            }

            // 4 is the length of "msg="; the message text also ends at the next newline before
            // AMf.TM processes it and it is thrown.
            int ubMessagePos = ubMessage.ql("msg=");
            if (ubMessagePos > 0)
            {
                ubMessage.O(ubMessagePos + 4, ubMessage.w('\n', ubMessagePos));
                throw new Adl(909, AMf.TM(ubMessage.O()));
            }
        }

        /// <summary>
        /// Posts an RPC body and copies the reply into result. For an upload with a local file and
        /// no stream, the file is attached as it is, or encrypted into a temporary file first. For
        /// an upload stream, the stream is encrypted into a temporary file and then cleared. The
        /// two branches exclude each other through the emh null checks. The content type is given
        /// both through dX and as an explicit X-Vermeer-Content-Type header line.
        /// </summary>
        private void SendRpcRequest(AWY body, AWY result)
        {
            this.gP();
            this.qe(1);
            base.Y(base.G());
            this.V(this.d());
            this.dX("application/x-vermeer-urlencoded");
            this.qj("X-Vermeer-Content-Type: application/x-vermeer-urlencoded");
            this.qn(0);
            base.E();
            base.C();

            Boolean flag = false;

            AWY ubTempFile = new AWY();

            // uploadPending limits this to requests started by E(string). Encryption needs a
            // password, or both key and IV; a key without an IV uploads the file unencrypted.
            if (this.localFile.V() > 0 && this.emh == null && this.uploadPending)
            {
                if (this.encryptionPassword.V() > 0 || (this.encryptionKey.V() > 0 && this.encryptionIv.V() > 0))
                {
                    flag = true;
                    this.GF(ubTempFile);
                    this.CryptFile(ubTempFile.R(), true);
                    this.l(ubTempFile.R());
                }
                else
                {
                    this.l(this.E());
                }
            }

            // With an upload stream, the encrypted copy replaces the stream: n(null) drops the
            // stream and the temporary file is attached in its place.
            if (this.emh != null && (this.encryptionPassword.V() > 0 || (this.encryptionKey.V() > 0 && this.encryptionIv.V() > 0)))
            {
                flag = true;
                this.GF(ubTempFile);
                this.CryptFile(ubTempFile.R(), true, this.emh);
                this.n((Wkt)null);
                this.l(ubTempFile.R());
            }

            this.dH(body.O());

            if (this.eqh.V() > 0)
            {
                base.G(this.eqh.R());
                this.de(2);
            }
            else
            {
                AWY ubUrl = new AWY();
                ubUrl.j(this.eqg.R());
                ubUrl.l("_vti_bin/_vti_aut/author.dll");
                base.G(ubUrl.R());

                this.de(2);
            }

            // The encrypted temporary copy is deleted once the request has completed.
            if (flag)
            {
                this.GG(ubTempFile.R());
            }

            result.K(this.wV());
            // Cleared so that later RPC calls, such as delete or metadata, do not attach the local
            // file again.
            this.uploadPending = false;
        }

        /// <summary>
        /// Puts a backslash in front of each '[' or ']' unless the character before it is already a
        /// backslash, because the RPC body uses brackets as delimiters, as in document=[...] and
        /// url_list=[...]. "a[1].txt" becomes "a\[1\].txt", while "a\[1" stays as it is.
        /// </summary>
        private void EscapeBrackets(string source, AWY target)
        {
            int ubLength = ((WfG)this).Y(source);
            int ubIndex = 0;

            while (ubIndex < ubLength)
            {
                char ubChar = source[ubIndex];

                if (ubChar == '[' || ubChar == ']')
                {
                    char ubPrevious = (ubIndex > 0) ? source[ubIndex - 1] : '\0';
                    if (ubPrevious != '\\')
                    {
                        target.h('\\');
                    }
                }

                target.h(ubChar);
                ubIndex = ubIndex + 1;
            }
        }

        /// <summary>
        /// Uploads the local file or stream to the library with a "put document" RPC that
        /// overwrites any existing file, attaches docMetaInfo and docComment and does not keep the
        /// file checked out. The reply is checked, so server messages become Adl 909.
        /// </summary>
        public void E(string remoteFile)
        {
            AWY ubRemoteName = new AWY();
            ubRemoteName.j(remoteFile);

            // The upload stream is put aside during CheckLibrary so the library lookup request
            // does not carry it. The finally block puts it back even when the lookup throws.
            Wkt ubSavedStream = this.emh;
            this.emh = null;
            try
            {
                this.CheckLibrary();
            }
            finally
            {
                this.emh = ubSavedStream;
            }

            this.ValidateFileNames(this.m(), remoteFile);

            if (ubRemoteName.V() == 0)
            {
                ubRemoteName.j(this.m());
                // Takes the part after whichever separator comes last. "C:\docs\report.txt"
                // becomes "report.txt", and for "a/b\c.txt" the backslash at 3 beats the slash at
                // 1, giving "c.txt".
                int ubBackslash = ubRemoteName.qM('\\');
                int ubSlash = ubRemoteName.qM('/');
                if ((ubBackslash != -1) && (ubBackslash > ubSlash))
                {
                    ubRemoteName.qI(ubBackslash + 1);
                }
                else if (ubSlash != -1)
                {
                    ubRemoteName.qI(ubSlash + 1);
                }
            }

            // Must be set before SendRpcRequest, which attaches the file only while this flag is
            // true.
            this.uploadPending = true;

            AWY ubFileName = new AWY();
            this.EscapeBrackets(ubRemoteName.R(), ubFileName);

            this.request.j("method=put+document%3a5%2e0%2e2%2e6738&service_name=&document=[document_name=");
            this.request.qS(this.GetLibraryPath());
            this.request.l("/");
            this.request.qS(ubFileName.R());
            this.request.l(";meta_info=[");
            this.request.qS(this.docMetaInfo.R());
            this.request.l("]]&put_option=overwrite&comment=");
            this.request.qS(this.docComment.R());
            // The body ends with a newline after the last parameter, as in z and Gu.
            this.request.l("&keep_checked_out=false\n");
            this.requestBody.j(this.request.R());

            this.SendRpcRequest(this.requestBody, this.response);
            this.CheckRpcResponse(this.response.R());
        }

        /// <summary>
        /// Deletes one document with a "remove documents" RPC. The path is built from the resolved
        /// library folder and the bracket-escaped name, and the reply is checked for status and
        /// message.
        /// </summary>
        public override void Qc(string remoteFile)
        {
            this.CheckLibrary();
            if (remoteFile.Length == 0)
            {
                throw new Adl(908, "The remote filename you provided is invalid.");
            }

            AWY ubFileName = new AWY();
            this.EscapeBrackets(remoteFile, ubFileName);

            this.request.j("method=remove+documents%3a5%2e0%2e2%2e6738&url_list=[");
            this.request.qS(this.GetLibraryPath());
            this.request.l("/");
            this.request.qS(ubFileName.R());
            this.request.l("]");

            this.SendRpcRequest(this.request, this.response);
            this.CheckRpcResponse(this.response.R());
        }

        /// <summary>
        /// Downloads one document. Output goes to the stream in o (wrapped in a decrypting AcR when
        /// encryption settings exist), else to the local file, or, for encrypted files without a
        /// stream, to a temporary file that is decrypted into the local file afterwards. A nonzero
        /// resumeOffset adds a Range header, and the previous header text is restored in the
        /// finally block.
        /// </summary>
        public override void QB(string remoteFile)
        {
            // As in E(string), the output stream is set aside during the library lookup and
            // restored even if the lookup fails.
            Wkt ubSavedStream = ((WOY)this).o;
            ((WOY)this).o = null;
            try
            {
                this.CheckLibrary();
            }
            finally
            {
                ((WOY)this).o = ubSavedStream;
            }

            if (!(this.allowTransferEventOnly || this.localFile.V() > 0 || ((WOY)this).o != null))
            {
                throw new Adl(908, "The local filename you provided is invalid.");
            }

            if (remoteFile.Length == 0)
            {
                throw new Adl(908, "The remote filename you provided is invalid.");
            }

            base.gP();

            this.qe(1);
            base.Y(base.G());
            this.V(this.d());

            base.E();
            base.C();

            AWY ubAllowedExtraHeaders = new AWY();
            AWY ubExtraHeaders = new AWY();
            // The caller's current header text is saved so the finally block can put it back after
            // the Range header was added for this single request.
            ubExtraHeaders.j(base.wX());

            Boolean flag = false;

            // Appends to the existing header text; for example, with "X-A: 1" and offset 1024 the
            // result is "X-A: 1\r\nRange: bytes=1024-\r\n". flag then turns the range handling on
            // through A(true).
            if (this.resumeOffset > 0)
            {
                ubAllowedExtraHeaders.j(base.wX());
                if (ubAllowedExtraHeaders.V() > 0 && !ubAllowedExtraHeaders.d("\r\n"))
                {
                    ubAllowedExtraHeaders.l("\r\n");
                }
                ubAllowedExtraHeaders.l("Range: bytes=");
                ubAllowedExtraHeaders.w(this.resumeOffset);
                ubAllowedExtraHeaders.l("-\r\n");
                flag = true;
            }

            // Any one of password, IV or key counts here, while the upload side needs a password
            // or both key and IV.
            if (this.encryptionPassword.V() > 0 || this.encryptionIv.V() > 0 || this.encryptionKey.V() > 0)
            {
                if (((WOY)this).o != null)
                {
                    ICryptoTransform ubDecryptor = this.CreateDecryptor();
                    Wkt ubTarget = ((WOY)this).o;
                    AcR ubDecryptStream = new AcR(ubTarget, ubDecryptor);
                    this.R((Wkt)ubDecryptStream);
                }
                else
                {
                    // A resumed encrypted download must append to a known partial file, so
                    // resuming without DownloadTempFile throws 914 before anything is requested.
                    if (this.downloadTempFile.V() == 0)
                    {
                        if (this.resumeOffset > 0)
                        {
                            throw new Adl(914, "DownloadTempFile must be specified when resuming download of an encrypted file.");
                        }

                        this.GF(this.downloadTempFile);
                    }
                    this.QF(this.downloadTempFile.R());
                }
            }
            else
            {
                if (((WOY)this).o != null)
                {
                    this.R(((WOY)this).o);
                }
                else if (this.localFile.V() > 0)
                {
                    this.QF(this.E());
                }
            }

            // Without a versionUrl the URL is eqg plus the library folder and file name. When x()
            // returns 7, the file path is passed instead as the SourceUrl query value of
            // _layouts/download.aspx.
            if (this.versionUrl.V() == 0)
            {
                this.request.j(this.eqg.R());
                if (this.x() == 7)
                {
                    this.request.l("_layouts/download.aspx?SourceUrl=");
                    this.request.qS(this.GetLibraryPath() + "/" + remoteFile);
                }
                else
                {
                    this.request.qS(this.GetLibraryPath());
                    this.request.l("/");
                    this.request.qS(remoteFile);
                }
            }
            else
            {
                this.request.qy(this.versionUrl);
            }

            if (flag)
            {
                this.qj(ubAllowedExtraHeaders.R());
            }
            ((WOJ)this).A(flag);
            base.G(this.request.R());

            try
            {
                this.de(1);
            }
            finally
            {
                this.qj(ubExtraHeaders.R());
                ((WOJ)this).A(false);
                if (((WOY)this).o != null && ((WOY)this).o is AcR && !((WfZ)this).I)
                {
                    try
                    {
                        ((WOY)this).o.XI();
                    }
                    catch (Exception)
                    {
                        throw new Adl(2801, "Error during decryption.");
                    }
                }
                this.R((Wkt)null);
            }

            if (this.versionUrl.V() > 0)
            {
                this.versionUrl.C();
            }

            // The encrypted temporary file is decrypted into the local file, deleted, and its name
            // cleared, so the next encrypted download creates a new one.
            if (this.downloadTempFile.V() > 0)
            {
                this.CryptFile(this.downloadTempFile.R(), false);
                this.GG(this.downloadTempFile.R());
                this.downloadTempFile.C();
            }
        }

        /// <summary>
        /// Lists the library's items through GetListItems. It sends view, query, view fields, row
        /// limit and query options, saves the next page position, then for each returned item
        /// builds its field map, raises J with the standard document fields and, when
        /// storeDocumentList is set, appends the item to the parallel lists.
        /// </summary>
        public void A()
        {
          AWY ubResponsePath = new AWY();
          AWY ubPath = new AWY();
          AWY ubQuery = new AWY();

          this.CheckLibrary();
          this.T();

          this.d("GetListItems", ubResponsePath);
          this.p("listName", this.GetLibrary());
          this.p("viewName", this.viewId.R());

          if (this.query.V() > 0)
          {
            this.l("query", this.query.R());
          }
          else
          {
            // With no custom query, ordering by ID is requested unless includeOrderById is false,
            // in which case the query is sent empty.
            this.l("query", this.includeOrderById ? "<Query><OrderBy><FieldRef Name=\"ID\" /></OrderBy></Query>" : "");
          }

          AWY ubViewFields = new AWY();
          this.x(ubViewFields, this.useRawFieldNames);
          // Fields are listed when includeFieldsWithViewId is true. When it is false, they are
          // left out whenever a viewId is given, and listed otherwise.
          this.l("viewFields", this.includeFieldsWithViewId ? ubViewFields.R() : this.viewId.V() > 0 ? "" : ubViewFields.R());

          this.p("rowLimit", this.rowLimit.R());
          this.BuildQueryOptions(ubQuery);
          this.l("queryOptions", ubQuery.R());
          this.p("webID", "");
          jj(this.M.R());

          ubPath.j(ubResponsePath.R());
          ubPath.l("/listitems/rs:data/");
          this.R(ubPath.R());

          AWY ubNextPagingInfo = new AWY();
          this.pagingId.C();
          // The reply's ListItemCollectionPositionNext becomes pagingInfo for the next call.
          // pagingId is cleared first, so on the last page, where no "Paged=TRUE" comes back,
          // PagingId reads empty.
          this.pagingInfo.j(this.jM("ListItemCollectionPositionNext"));
          ubNextPagingInfo.j(this.pagingInfo.R());
          if (ubNextPagingInfo.ql("Paged=TRUE") > -1)
          {
            // As in p(string), 5 skips "p_ID=" and the id ends at the next '&' or at the end of
            // the text. "Paged=TRUE&p_ID=250&p_Title=x" gives pagingId "250".
            int ubStart = ubNextPagingInfo.ql("p_ID=") + 5;
            int ubEnd = ubNextPagingInfo.G("&", ubStart);
            ubNextPagingInfo.O(ubStart, (ubEnd > 0) ? ubEnd : ubNextPagingInfo.V());
            this.pagingId.j(ubNextPagingInfo.R());
          }

          // The old stored results are dropped only when new ones will be stored; otherwise the
          // lists from an earlier listing stay readable.
          if (this.storeDocumentList)
          {
            this.documentFileNames.m();
            this.documentFileReferences.m();
            this.documentCreatedDates.m();
            this.documentModifiedDates.m();
            this.documentAuthors.m();
            this.documentCheckedOutBy.m();
            this.documentVersions.m();
            this.documentIsFolder.m();
            this.documentFields.Clear();
          }

          this.documentIndex = -1;

          // ubMappingSources keeps each epx name as written for use as the field-map key.
          // ubMappingTargets keeps the name passed through Y, or the raw name when
          // useRawFieldNames is set, for matching against the reply attributes.
          AtA ubMappingsTokenizer = new AtA();
          AtJ ubMappingTargets = new AtJ();
          AtJ ubMappingSources = new AtJ();
          ubMappingsTokenizer.G(this.epx.R(), ",");
          while (ubMappingsTokenizer.w())
          {
            string ubMapping = ubMappingsTokenizer.E();
            AWY ubMappingTarget = new AWY();
            ubMappingSources.G(ubMapping);
            if (!this.useRawFieldNames)
            {
              AWY ubMappingSource = new AWY();
              ubMappingSource.j(ubMapping);
              this.Y(ubMappingSource, ubMappingTarget);
              ubMappingTargets.G(ubMappingTarget.R());
            }
            else
            {
              ubMappingTargets.G(ubMapping);
            }
          }

          int ubItemCount = ((WOc)this).h();

          for (int ubItemIndex = 0; ubItemIndex < ubItemCount; ubItemIndex++)
          {
            AWY ubItemXPath = new AWY();
            WOA ubItem = new WOA();

            ubPath.j(ubResponsePath.R());
            // Items are addressed by a 1-based [n] index under rs:data, so ubItemIndex 0 selects
            // [1].
            ubPath.l("/listitems/rs:data/[");
            ubPath.f(ubItemIndex + 1);
            ubPath.l("]");
            this.R(ubPath.R());
            this.rawEntry.j(base.O());
            this.currentFields.U();

            for (int ubMappingIndex = 0; ubMappingIndex < ubMappingTargets.E(); ubMappingIndex++)
            {
              AWY ubAttributeName = new AWY();
              AWY ubAttributeValue = new AWY();
              ubAttributeName.j("ows_");
              ubAttributeName.l(ubMappingTargets.K(ubMappingIndex));
              // The reply attribute is tried first with the "ows_" prefix and then under the bare
              // name. Only non-empty values go into the maps, so a field map can have fewer
              // entries than epx.
              this.ReadFieldValue(ubAttributeName.R(), ubAttributeValue);
              
              if (ubAttributeValue.V() == 0)
              {
                this.ReadFieldValue(ubMappingTargets.K(ubMappingIndex), ubAttributeValue);
              }
              
              if (ubAttributeValue.V() > 0)
              {
                this.currentFields.p(ubMappingSources.K(ubMappingIndex), ubAttributeValue.R());

                if (this.storeDocumentList)
                {
                  ubItem.p(ubMappingSources.K(ubMappingIndex), ubAttributeValue.R());
                }
              }
            }

            AWY ubLinkFilename = new AWY();
            AWY ubFileReference = new AWY();
            AWY ubCreated = new AWY();
            AWY ubModified = new AWY();
            AWY ubAuthor = new AWY();
            AWY ubCheckedOutTo = new AWY();
            AWY ubSourceControlVersion = new AWY();
            AWY ubObjectType = new AWY();

            // Items without LinkFilename, such as list entries that are not files, fall back to
            // NameOrTitle for the file name.
            this.ReadFieldValue("ows_LinkFilename", ubLinkFilename);
            if (ubLinkFilename.V() == 0)
            {
              this.ReadFieldValue("ows_NameOrTitle", ubLinkFilename);
            }

            this.ReadFieldValue("ows_FileRef", ubFileReference);
            this.ReadFieldValue("ows_Created_x0020_Date", ubCreated);
            this.ReadFieldValue("ows_Last_x0020_Modified", ubModified);
            this.ReadFieldValue("ows_Editor", ubAuthor);
            this.ReadFieldValue("ows_CheckoutUser", ubCheckedOutTo);
            this.ReadFieldValue("ows_owshiddenversion", ubSourceControlVersion);
            this.ReadFieldValue("ows_FSObjType", ubObjectType);

            // isFolder is true when FSObjType compares equal to "1". The same comparison gives the
            // "True"/"False" text stored in documentIsFolder.
            this
              .J(ubLinkFilename.R(), 
              ubFileReference.R(), 
              ubCreated.R(), 
              ubModified.R(), 
              ubAuthor.R(), 
              ubCheckedOutTo.R(), 
              ubSourceControlVersion.R(), 
              this.C(ubObjectType.R(), "1") == 0);
            
            // Cleared once the J event has run, so RawEntry is only meaningful inside that event.
            this.rawEntry.C();

            if (this.storeDocumentList)
            {
              this.documentFileNames.G(ubLinkFilename.R());
              this.documentFileReferences.G(ubFileReference.R());
              this.documentCreatedDates.G(ubCreated.R());
              this.documentModifiedDates.G(ubModified.R());
              this.documentAuthors.G(ubAuthor.R());
              this.documentCheckedOutBy.G(ubCheckedOutTo.R());
              this.documentVersions.G(ubSourceControlVersion.R());
              this.documentIsFolder.G(this.C(ubObjectType.R(), "1") == 0 ? "True" : "False");
              this.documentFields.Add(ubItem);
            }
          }

          ((WfG)this).f();
        }

        /// <summary>
        /// Reads an attribute of the current item and drops everything up to and including the
        /// first ";#". "12;#Jane" becomes "Jane", "5;#" becomes empty, and "plain" is left
        /// unchanged.
        /// </summary>
        private void ReadFieldValue(string attributeName, AWY value)
        {
            AWY ubSeparator = new AWY();
            value.j(this.jM(attributeName));
            ubSeparator.j(";#");
            int ubPos = value.ql(ubSeparator.R());
            if (ubPos >= 0)
            {
                if (ubPos + ubSeparator.V() == value.V())
                {
                    value.C();
                }
                else
                {
                    value.A(ubPos + ubSeparator.V());
                }
            }
        }

        /// <summary>
        /// The local name may be empty only when an upload stream in emh supplies the data; the
        /// remote name must never be empty. Both failures throw Adl 908.
        /// </summary>
        private void ValidateFileNames(string localName, string remoteName)
        {
            if (localName.Length == 0 && this.emh == null)
            {
                throw new Adl(908, "The local filename you provided is invalid.");
            }

            if (remoteName.Length == 0)
            {
                throw new Adl(908, "The remote filename you provided is invalid.");
            }
        }

        /// <summary>
        /// Must run before building a request path. It throws 904 when no library was given and
        /// fills libraryName on first use. erp is true for the duration so the lookup request does
        /// not show up as transfer events to the owner.
        /// </summary>
        private void CheckLibrary()
        {
            this.erp = true;
            this.b();

            if (this.library.V() == 0)
            {
                throw new Adl(904, "No Library has been specified.");
            }

            if (this.libraryName.V() == 0)
            {
                ResolveLibraryName(this.library.R(), this.libraryName);
                if (this.libraryName.V() == 0)
                {
                    this.libraryName.j(this.library.R());
                }
            }
            this.erp = false;
        }

        /// <summary>
        /// The cached libraryName is dropped only when the new value differs from the current one,
        /// so setting the same library again keeps the earlier lookup.
        /// </summary>
        public void A(string libraryValue)
        {
            if (((WfG)this).p(libraryValue, this.library.R()) != 0)
            {
                this.libraryName.C();
                this.library.j(libraryValue);
            }
        }

        /// <summary>
        /// Requests document metadata with getDocsMetaInfo. Unlike Gu and Qc, the escaped name goes
        /// into url_list without the library folder in front. The reply is checked for status and
        /// message.
        /// </summary>
        public void z(string documentName)
        {
            this.CheckLibrary();
            if (((WfG)this).Y(documentName) == 0)
            {
                throw new Adl(908, "The document name you provided is invalid.");
            }

            AWY ubFileName = new AWY();
            this.EscapeBrackets(documentName, ubFileName);

            this.request.j("method=getDocsMetaInfo:");
            this.request.l("&url_list=[");
            this.request.l(ubFileName.R());
            this.request.l("]");
            this.request.l("&listHiddenDocs=true&listLinkInfo=true");
            this.request.l("\n");
            this.requestBody.j(this.request.R());

            this.SendRpcRequest(this.requestBody, this.response);
            this.CheckRpcResponse(this.response.R());
        }

        /// <summary>
        /// Requests a document with "get document" and get_option=none, prefixing the name with the
        /// resolved library folder. The reply stays in response without going through
        /// CheckRpcResponse, so rpcStatusCode keeps its earlier value.
        /// </summary>
        public void Gu(string documentName)
        {
            this.CheckLibrary();
            if (((WfG)this).Y(documentName) == 0)
            {
                throw new Adl(908, "The document name you provided is invalid.");
            }

            AWY ubFileName = new AWY();
            this.EscapeBrackets(documentName, ubFileName);

            this.request.j("method=get document:");
            this.request.l("&service_name=/");
            this.request.l("&document_name=");
            this.request.qS(this.GetLibraryPath());
            this.request.l("/");
            this.request.qS(ubFileName.R());
            this.request.l("&get_option=none");
            this.request.l("\n");
            this.requestBody.j(this.request.R());

            this.SendRpcRequest(this.requestBody, this.response);
        }

        /// <summary>
        /// With resolution on, anything from the first "/" on is held back as a suffix, and the
        /// lists from GetListCollection are searched for one whose Title or view folder matches the
        /// rest. For library "Documents/Reports" and a list titled "Documents" with DefaultViewUrl
        /// "/sites/t/Shared Documents/Forms/AllItems.aspx", the result is "Shared
        /// Documents/Reports". With resolution off, only characters from 1 to 128 are copied.
        /// </summary>
        private void ResolveLibraryName(string libraryValue, AWY result)
        {
            if (this.resolveLibraryNames)
            {
                AWY ubFormatTest = new AWY();
                AWY ubPath = new AWY();
                AWY ubTitle = new AWY();
                AWY ubDefaultViewUrl = new AWY();
                AWY ubName = new AWY();
                AWY ubSuffix = new AWY();

                ubName.j(libraryValue);

                int ubSlash = ubName.ql("/");
                if (ubSlash != -1)
                {
                    ubSuffix.j(libraryValue);
                    ubName.O(0, ubSlash);
                    ubSuffix.A(ubSlash);
                }

                this.T();
                this.d("GetListCollection", ubFormatTest);
                jj(this.M.R());

                ubPath.j(ubFormatTest.R());
                ubPath.l("/Lists");
                this.R(ubPath.R());
                                
                int ubListCount = ((WOc)this).h();
                for (int ubListIndex = 0; ubListIndex < ubListCount; ubListIndex++)
                {
                    ubPath.j(ubFormatTest.R());
                    ubPath.l("/Lists/[");
                    ubPath.f(ubListIndex + 1);
                    ubPath.l("]");
                    this.R(ubPath.R());
                    ubDefaultViewUrl.j(this.jM("DefaultViewUrl"));
                    ubTitle.j(this.jM("Title"));
                    // Only lists whose default view lies under "/Forms/" are candidates. The
                    // folder is the path segment just before "/Forms/"; other lists are cleared
                    // here and skipped.
                    if (ubDefaultViewUrl.ql("/Forms/") > 0)
                    {
                        ubDefaultViewUrl.O(0, ubDefaultViewUrl.qN("/Forms/"));
                        ubDefaultViewUrl.A(ubDefaultViewUrl.qN("/") + 1);
                    }
                    else
                    {
                        ubDefaultViewUrl.C();
                    }

                    if (ubDefaultViewUrl.V() > 0 && (ubTitle.S(ubName.R()) || ubDefaultViewUrl.S(ubName.R())))
                    {
                        result.j(ubDefaultViewUrl.R());
                        break;
                    }
                }

                // The suffix is added back only when a list matched; otherwise result stays empty
                // and the callers fall back to the raw library value.
                if (ubSuffix.V() > 0 && result.V() > 0)
                {
                    result.l(ubSuffix.R());
                }

                this.qn(q());
            }
            else
            {
                AWY ubSource = new AWY();
                result.C();
                ubSource.j(libraryValue);

                for (int ubIndex = 0; ubIndex < ubSource.V(); ubIndex++)
                {
                    Char ubChar = ubSource.qC(ubIndex);

                    // Without resolution, the name is copied with NUL and every character above
                    // 128 dropped, so non-ASCII names lose those characters.
                    if (ubChar > '\0' && ubChar <= 128)
                    {
                        result.h(ubChar);
                    }
                }
            }
        }

        private void CryptFile(string path, bool encrypt)
        {
            this.CryptFile(path, encrypt, (Wkt)null);
        }

        /// <summary>
        /// Encrypting reads from the given stream, or from the local file named by m() when there
        /// is none, and writes to path. Decrypting reads path and writes to the local file. The
        /// algorithm number comes from n(). A set password wins; otherwise IV and key are decoded
        /// by DecodeBytes and passed as bytes.
        /// </summary>
        private void CryptFile(string path, bool encrypt, Wkt stream)
        {
            Aln ubRequest = new Aln(null, ((WfG)this).t);
            if (encrypt)
            {
                if (stream != null)
                {
                    ubRequest.yb(((WfZ)this).I);
                    ubRequest.yi(stream);
                    ubRequest.b(path);
                }
                else
                {
                    ubRequest.w(this.m());
                    ubRequest.b(path);
                }
            }
            else
            {
                ubRequest.C(true);
                ubRequest.w(path);
                ubRequest.b(this.m());
            }
            ubRequest.q(this.n());
            if (this.encryptionPassword.V() > 0)
            {
                ubRequest.yn(this.i());
            }
            else
            {
                AWY ubIvBytes = new AWY();
                AWY ubKeyBytes = new AWY();
                this.DecodeBytes(this.encryptionIv.O(), ubIvBytes);
                this.DecodeBytes(this.encryptionKey.O(), ubKeyBytes);
                ubRequest.n(ubIvBytes.O());
                ubRequest.E(ubKeyBytes.O());
            }

            if (encrypt)
            {
                ubRequest.G();
            }
            else
            {
                ubRequest.q();
            }

            ubRequest.C(false);
        }

        /// <summary>
        /// Used to remove temporary files after uploads and downloads. A null or empty path returns
        /// at once, and any exception from the removal is caught, so cleanup failures do not stop
        /// the transfer.
        /// </summary>
        public void GG(string path)
        {
            if (path == null || path.Length == 0)
            {
                return;
            }

            try
            {
                new Atd(path).sWg();
            }
            catch (Exception)
            {
            }
        }
                        
        /// <summary>
        /// Decodes the stored key or IV text into bytes in target. An Adl from the decoder is
        /// caught and WfG.L written to target before the decoder output. The return value never
        /// changes from 0, and neither caller reads it.
        /// </summary>
        private int DecodeBytes(byte[] source, AWY target)
        {
            Int32 ubResult = 0;

            AcS ubDecoder = new AcS(null, new Object());
            ubDecoder.V(false);
            ubDecoder.K(source);
            ubDecoder.m(8);

            try
            {
                ubDecoder.O();
            }
            catch (Adl)
            {
                target.K(WfG.L);
            }

            target.K(ubDecoder.p());
            return ubResult;
        }

        /// <summary>
        /// Builds the QueryOptions XML for GetListItems. It adds Folder when subfolder is set,
        /// Paging from pagingInfo when a continuation exists and ViewAttributes Scope when scope is
        /// set. With no settings the result is just "&lt;QueryOptions&gt;&lt;/QueryOptions&gt;".
        /// </summary>
        private void BuildQueryOptions(AWY options)
        {
            options.j("<QueryOptions>");
            if (this.subfolder.V() > 0)
            {
                AWY ubFolder = new AWY();
                // A subfolder given under the caller's library name gets that prefix swapped for
                // the resolved folder. With library "Documents" resolved to "Shared Documents",
                // "Documents/Reports" becomes "Shared Documents/Reports". Other subfolders are
                // sent as given.
                if (this.subfolder.b(this.GetLibrary()) && this.resolveLibraryNames)
                {
                    AWY ubSuffix = new AWY();
                    ubSuffix.l(this.subfolder.R());
                    ubSuffix.A(((WfG)this).Y(this.GetLibrary()));

                    ubFolder.l(this.GetLibraryPath());
                    ubFolder.l(ubSuffix.R());
                }
                else
                {
                    ubFolder.j(this.subfolder.R());
                }
                options.l("<Folder>");
                this.jw(ubFolder);
                options.l(ubFolder.R());
                options.l("</Folder>");
            }
            if (this.pagingInfo.V() > 0)
            {
                options.l("<Paging ListItemCollectionPositionNext=\"");
                options.qA(this.pagingInfo.R());
                options.l("\" />");
            }
            if (this.scope.V() > 0)
            {
                options.l("<ViewAttributes Scope=\"");
                options.l(this.scope.R());
                options.l("\" />");
            }
            options.l("</QueryOptions>");
        }

        /// <summary>
        /// Dispatches named properties. In each branch, property.K() true means a read into result
        /// and false means a write. DocumentCount, RPCStatusCode and the indexed Document* entries
        /// are read-only, GetDocsMetaInfo and GetDocument start requests on write, and names not
        /// matched here go to base.PP.
        /// </summary>
        protected internal override string PP(AMR property)
        {
            string result = "";
            WOA ubFields;
            if (property.h(("RowLimit")))
            {
                if (property.K())
                {
                    result = this.rowLimit.R();
                }
                else
                {
                    this.rowLimit.j(property.C());
                }
            }
            else if (property.h(("RawEntry")))
            {
                if (property.K())
                {
                    result = this.rawEntry.R();
                }
                else
                {
                    this.rawEntry.j(property.C());
                }
            }
            else if (property.h("Subfolder"))
            {
                if (property.K())
                {
                    result = this.subfolder.R();
                }
                else
                {
                    this.subfolder.j(property.C());
                }
            }
            else if (property.h("DocMetaInfo"))
            {
                if (property.K())
                {
                    result = this.docMetaInfo.R();
                }
                else
                {
                    this.docMetaInfo.j(property.C());
                }
            }
            else if (property.h(("DocComment")))
            {
                if (property.K())
                {
                    result = this.docComment.R();
                }
                else
                {
                    this.docComment.j(property.C());
                }
            }
            else if (property.h("PagingId"))
            {
                if (property.K())
                {
                    result = this.pagingId.R();
                }
                else
                {
                    // PagingId is written through p(string) so that pagingInfo is rebuilt around
                    // the new id rather than left stale.
                    this.p(property.C());
                }
            }
            else if (property.h(("Scope")))
            {
                if (property.K())
                {
                    result = this.scope.R();
                }
                else
                {
                    this.scope.j(property.C());
                }
            }
            else if (property.h("VersionURL"))
            {
                if (property.K())
                {
                    result = this.versionUrl.R();
                }
                else
                {
                    this.versionUrl.j(property.A());
                }
            }
            else if (property.h(("ResolveLibraryNames")))
            {
                if (property.K())
                {
                    result = this.resolveLibraryNames.ToString();
                }
                else
                {
                    this.resolveLibraryNames = property.q();
                }
            }
            else if (property.h("LibraryName"))
            {
                if (property.K())
                {
                    // Reading LibraryName can trigger the GetListCollection lookup through
                    // CheckLibrary, and throws 904 when no library is set.
                    this.CheckLibrary();
                    result = this.libraryName.R();
                }
                else
                {
                    this.libraryName.j(property.A());
                }
            }
            else if (property.h(("ViewId")))
            {
                if (property.K())
                {
                    result = this.viewId.R();
                }
                else
                {
                    this.viewId.j(property.C());
                }
            }
            else if (property.h("UseSOAP"))
            {
                if (property.K())
                {
                    result = this.useSoap.ToString();
                }
                else
                {
                   this.useSoap = property.q();
                }
            }
            else if (property.h("CheckInType"))
            {
                if (property.K())
                {
                    result = this.checkInType.ToString();
                }
                else
                {
                    this.checkInType = property.b();
                }
            }
            else if (property.h(("CheckOutToLocal")))
            {
                if (property.K())
                {
                    result = this.checkOutToLocal.ToString();
                }
                else
                {
                    this.checkOutToLocal = property.q();
                }
            }
            else if (property.h(("LastModified")))
            {
                if (property.K())
                {
                    result = this.lastModified.R() != null ? this.lastModified.R() : "";
                }
                else
                {
                    this.lastModified.j(property.A());
                }
            }
            else if (property.h(("StoreDocumentList")))
            {
                if (property.K())
                {
                    result = this.storeDocumentList.ToString();
                }
                else
                {
                   this.storeDocumentList = property.q();
                }
            }
            else if (property.h(("DocumentCount")))
            {
                if (property.K())
                {
                    // The count comes from documentFileNames, so it stays 0 unless
                    // StoreDocumentList was true during the last listing.
                    result = this.documentFileNames.E().ToString();
                }
            }
            else if (property.h(("DocumentIndex")))
            {
                if (property.K())
                {
                    result = this.documentIndex.ToString();
                }
                else
                {
                    this.documentIndex = property.b();
                }
            }
            else if (property.h(("DocumentFileName")))
            {
                if (property.K())
                {
                    // The index comes from property.G(). Negative or too-large indexes return an
                    // empty string instead of throwing; the other Document* lists below follow the
                    // same rule.
                    int ubIndex = property.G();
                    if (ubIndex >= 0 && ubIndex < this.documentFileNames.E())
                    {
                        result = this.documentFileNames.K(ubIndex);
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (property.h("DocumentFileReference"))
            {
                if (property.K())
                {
                    int ubIndex = property.G();
                    if (ubIndex >= 0 && ubIndex < this.documentFileReferences.E())
                    {
                        result = this.documentFileReferences.K(ubIndex);
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (property.h(("DocumentCreated")))
            {
                if (property.K())
                {
                    int ubIndex = property.G();
                    if (ubIndex >= 0 && ubIndex < this.documentCreatedDates.E())
                    {
                        result = this.documentCreatedDates.K(ubIndex);
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (property.h(("DocumentModified")))
            {
                if (property.K())
                {
                    int ubIndex = property.G();
                    if (ubIndex >= 0 && ubIndex < this.documentModifiedDates.E())
                    {
                        result = this.documentModifiedDates.K(ubIndex);
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (property.h(("DocumentAuthor")))
            {
                if (property.K())
                {
                    int ubIndex = property.G();
                    if (ubIndex >= 0 && ubIndex < this.documentAuthors.E())
                    {
                        result = this.documentAuthors.K(ubIndex);
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (property.h(("DocumentCheckedOutBy")))
            {
                if (property.K())
                {
                    int ubIndex = property.G();
                    if (ubIndex >= 0 && ubIndex < this.documentCheckedOutBy.E())
                    {
                        result = this.documentCheckedOutBy.K(ubIndex);
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (property.h(("DocumentSourceControlVersion")))
            {
                if (property.K())
                {
                    int ubIndex = property.G();
                    if (ubIndex >= 0 && ubIndex < this.documentVersions.E())
                    {
                        result = this.documentVersions.K(ubIndex);
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (property.h(("DocumentIsFolder")))
            {
                if (property.K())
                {
                    int ubIndex = property.G();
                    if (ubIndex >= 0 && ubIndex < this.documentIsFolder.E())
                    {
                        result = this.documentIsFolder.K(ubIndex);
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else if (property.h(("IncludeOrderById")))
            {
                if (property.K())
                {
                    result = this.includeOrderById.ToString();
                }
                else
                {
                    this.includeOrderById = property.q();
                }
            }
            else if (property.h(("DocumentFieldCount")))
            {
                if (property.K())
                {
                    // With documentIndex at -1, the count comes from the last item listed. With an
                    // index set, it comes from that stored item, and an index past the stored
                    // items gives "0". For example, index 2 with three stored items reads the
                    // third item's map.
                    if ((this.documentIndex >= 0))
                    {
                        if ((this.documentFields.p() <= this.documentIndex))
                        {
                            result = "0";
                        }
                        else
                        {
                            result = ((WOA)this.documentFields.A(this.documentIndex)).h().ToString();
                        }
                    }
                    else
                    {
                        result = this.currentFields.h().ToString();
                    }
                }
            }
            else if (property.h(("DocumentFieldName")))
            {
                if (property.K())
                {
                    if ((this.documentIndex >= 0))
                    {
                        if ((this.documentFields.p() <= this.documentIndex))
                        {
                            result = "";
                        }
                        else
                        {
                            // The field position comes from property.G(), and the item from
                            // documentFields at documentIndex.
                            ubFields = (WOA)this.documentFields.A(this.documentIndex);
                            result = ubFields.G(property.G());
                        }
                    }
                    else
                    {
                        result = this.currentFields.G(property.G());
                    }
                }
            }
            else if (property.h(("DocumentFieldValue")))
            {
                // This branch does not check property.K(), so reads and writes both return the
                // value at position property.G() and nothing is ever stored.
                if ((this.documentIndex >= 0))
                {
                    if ((this.documentFields.p() <= this.documentIndex))
                    {
                        result = "";
                    }
                    else
                    {
                        ubFields = (WOA)this.documentFields.A(this.documentIndex);
                        result = ubFields.O(property.G());
                    }
                }
                else
                {
                    result = this.currentFields.O(property.G());
                }
            }
            else if (property.h(("Query")))
            {
                if (property.K())
                {
                    result = this.query.R();
                }
                else
                {
                    this.query.j(property.A());
                }
            }
            else if (property.h(("EncryptionKey")))
            {
                if (property.K())
                {
                    result = this.V();
                }
                else
                {
                    this.O(property.A());
                }
            }
            else if (property.h(("EncryptionIV")))
            {
                if (property.K())
                {
                    result = this.f();
                }
                else
                {
                    this.m(property.A());
                }
            }
            else if (property.h(("TempPath")))
            {
                if (property.K())
                {
                    result = this.O();
                }
                else
                {
                    this.Y(property.A());
                }
            }
            else if (property.h(("RPCStatusCode")))
            {
                if (property.K())
                {
                   result = this.rpcStatusCode.ToString();
                }
            }
            else if (property.h(("DownloadTempFile")))
            {
                if (property.K())
                {
                    result = this.downloadTempFile.R();
                }
                else
                {
                    this.downloadTempFile.j(property.A());
                }
            }
            else if (property.h(("GetDocsMetaInfo")))
            {
                // These entries act only on write. The written value is the document name passed
                // to z or Gu, and a read returns an empty string.
                if (!property.K())
                {
                    this.z(property.A());
                }
            }
            else if (property.h(("GetDocument")))
            {
                if (!property.K())
                {
                    this.Gu(property.A());
                }
            }
            else if (property.h(("IncludeFieldsWithViewId")))
            {
                if (property.K())
                {
                    result = this.includeFieldsWithViewId.ToString();
                }
                else
                {
                    this.includeFieldsWithViewId = property.q();
                }
            }
            else if (property.h(("AllowTransferEventOnly")))
            {
                if (property.K())
                {
                    result = this.allowTransferEventOnly.ToString();
                }
                else
                {
                    this.allowTransferEventOnly = property.q();
                }
            }
            else
            {
                result = base.PP(property);
            }

            return result;
        }

        /// <summary>
        /// The forwarders below pass events to the owner cast to JG, or to SIZ directly for J, IJ
        /// and oX. With no owner each call does nothing.
        /// </summary>
        public override void oB(int code, string description)
        {
            if (this.owner != null)
            {
                ((JG)this.owner).W(code, description);
            }
        }

        public override void oQ(int code, string description)
        {
            if (this.owner != null)
            {
                ((JG)this.owner).D(code, description);
            }
        }

        public void J(string fileName, string fileReference, string created, string modified, string author, string checkedOutBy, string version, bool isFolder)
        {
            if (this.owner != null)
            {
                this.owner.L(fileName, fileReference, created, modified, author, checkedOutBy, version, isFolder);
            }
        }

        /// <summary>
        /// Fk, FM and WW also check erp, so transfer starts, ends and progress caused by the
        /// library lookup are not reported.
        /// </summary>
        public override void Fk(int direction)
        {
            if (this.owner != null && !this.erp)
            {
                ((JG)this.owner).I(direction);
            }
        }

        public override void NX(int code, string description)
        {
            if (this.owner != null)
            {
                ((JG)this.owner).I(code, description);
            }
        }

        public override void FM(int direction)
        {
            if (this.owner != null && !this.erp)
            {
                ((JG)this.owner).H(direction);
            }
        }

        /// <summary>
        /// The percentage is worked out by eml[direction] from the byte count, and the event then
        /// goes through WW, where the erp check applies.
        /// </summary>
        public override void HM(Int32 direction, Int64 bytesTransferred, byte[] text)
        {
            this.WW(direction, bytesTransferred, eml[direction].G(bytesTransferred), text);
        }

        public override void WW(Int32 direction, Int64 bytesTransferred, Int32 percentDone, byte[] text)
        {
            if (this.owner != null && !this.erp)
            {
                ((JG)this.owner).L(direction, bytesTransferred, percentDone, text);
            }
        }

        public override void NZ(string field, string value)
        {
            if (this.owner != null)
            {
                ((JG)this.owner).H(field, value);
            }
        }

        /// <summary>
        /// The base handler runs before the owner sees the log entry.
        /// </summary>
        public override void IJ(int level, string message, string type)
        {
            base.IJ(level, message, type);

            if (this.owner != null)
            {
                this.owner.s(level, message, type);
            }
        }

        /// <summary>
        /// The base handler runs first, then the owner gets the same accept array.
        /// </summary>
        public override void oX(string info, bool[] accept)
        {
            base.oX(info, accept);

            if (this.owner != null)
            {
                this.owner.y(info, accept);
            }
        }

        public override void c(string name, string value, string expires, string domain, string path, bool secure)
        {
            if (this.owner != null)
            {
                ((JG)this.owner).L(name, value, expires, domain, path, secure);
            }
        }

        public override void HJ(string text, Int32 code, string detail)
        {
            if (this.owner != null)
            {
                ((JG)this.owner).W(text, code, detail);
            }
        }

        /// <summary>
        /// The owner receives text, code and detail; extra is not passed on.
        /// </summary>
        public override void DL(string text, Int32 code, string detail, string extra)
        {
            if (this.owner != null)
            {
                ((JG)this.owner).L(text, code, detail);
            }
        }

        /// <summary>
        /// Creates a temporary file under tempPath through Atd.p and stores its name in target. It
        /// makes the same sWg call that GG makes, after the name has been taken.
        /// </summary>
        public void GF(AWY target)
        {
                Atd ubTempFile = Atd.p(this.tempPath.R());
                string ubName = ubTempFile.sDN();
            ubTempFile.sWg();
            target.j(ubName);
        }

        /// <summary>
        /// Explicit key and IV win when both are set and are only decoded. Otherwise Wtk derives
        /// them from the password with sizes chosen by encryptionAlgorithm: 0 and 9 get a 32-byte
        /// key and 16-byte IV, 6 a 256-byte key and no IV, 8 a 24-byte key, 1 a 56-byte key, 3 an
        /// 8-byte key and 2, 4, 5 and 7 a 16-byte key, each of those with an 8-byte IV.
        /// </summary>
        private void GetKeyAndIv(AWY key, AWY iv)
        {
            Wtk ubDeriver = new Wtk();
            byte[] ubKey = null;
            byte[] ubIv = null;
            if (this.encryptionKey.V() > 0 && this.encryptionIv.V() > 0)
            {
                this.DecodeBytes(this.encryptionKey.O(), key);
                this.DecodeBytes(this.encryptionIv.O(), iv);
            }
            else
            {
                ubDeriver.q(this.encryptionPassword.R());

                if (this.encryptionAlgorithm == 0)
                {
                    ubKey = new byte[32];
                    ubIv = new byte[16];
                }
                else if (this.encryptionAlgorithm == 1)
                {
                    ubKey = new byte[56];
                    ubIv = new byte[8];
                }
                else if (this.encryptionAlgorithm == 2)
                {
                    ubKey = new byte[16];
                    ubIv = new byte[8];
                }
                else if (this.encryptionAlgorithm == 3)
                {
                    ubKey = new byte[8];
                    ubIv = new byte[8];
                }
                else if (this.encryptionAlgorithm == 4)
                {
                    ubKey = new byte[16];
                    ubIv = new byte[8];
                }
                else if (this.encryptionAlgorithm == 5)
                {
                    ubKey = new byte[16];
                    ubIv = new byte[8];
                }
                else if (this.encryptionAlgorithm == 6)
                {
                    ubKey = new byte[256];
                    ubIv = new byte[0];
                }
                else if (this.encryptionAlgorithm == 7)
                {
                    ubKey = new byte[16];
                    ubIv = new byte[8];
                }
                else if (this.encryptionAlgorithm == 8)
                {
                    ubKey = new byte[24];
                    ubIv = new byte[8];
                }
                else if (this.encryptionAlgorithm == 9)
                {
                    ubKey = new byte[32];
                    ubIv = new byte[16];
                }

                // A number outside 0–9 leaves both arrays null. Any failure in derivation or
                // copying, including that case, becomes Adl 2801.
                try
                {
                    ubDeriver.n(10, ubKey, ubIv, false);
                    key.K(ubKey);
                    iv.K(ubIv);
                }
                catch (Exception)
                {
                    throw new Adl(2801, "Error when get key and iv.");
                }
            }
        }

        /// <summary>
        /// Builds the decrypting transform QB wraps around an output stream. When WfG.v is set,
        /// only algorithms 0 and 8 are accepted, built through WnQ; every other number, and any
        /// exception, is rethrown as Adl with the message. Otherwise a dedicated transform class
        /// per number 0–9 is used, all in CBC mode with PKCS7 padding.
        /// </summary>
        private ICryptoTransform CreateDecryptor()
        {
            AWY ubKey = new AWY();
            AWY ubIv = new AWY();
            ICryptoTransform ubDecryptor;

            this.GetKeyAndIv(ubKey, ubIv);

            if (WfG.v)
            {
                try
                {
                    if (this.encryptionAlgorithm == 0)
                    {
                        SymmetricAlgorithm ubAlgorithm = WnQ.b("AES");

                        WnQ.A(ubAlgorithm, CipherMode.CBC);
                        WnQ.d(ubAlgorithm, PaddingMode.PKCS7);
                        // The feedback size is set to the block size here, 128 bits for the "AES"
                        // case and 64 for "tripledes". CBC mode does not use it for decryption.
                        ubAlgorithm.FeedbackSize = 128;

                        ubDecryptor = ubAlgorithm.CreateDecryptor(ubKey.O(), ubIv.O());
                    }
                    else if (this.encryptionAlgorithm == 8)
                    {
                        SymmetricAlgorithm ubAlgorithm = WnQ.b("tripledes");

                        WnQ.A(ubAlgorithm, CipherMode.CBC);
                        WnQ.d(ubAlgorithm, PaddingMode.PKCS7);
                        ubAlgorithm.FeedbackSize = 64;

                        ubDecryptor = ubAlgorithm.CreateDecryptor(ubKey.O(), ubIv.O());
                    }
                    else
                    {
                        throw new Adl("FIPS does not support this algorithm.");
                    }
                }
                catch (Exception ubException)
                {
                    throw new Adl(ubException.Message);
                }
            }
            else
            {
                // The last constructor argument is 128 for algorithms 0 and 9 and 64 for the rest,
                // except algorithm 6, which is built without it.
                if (this.encryptionAlgorithm == 0)
                {
                    ubDecryptor = new WhX(ubKey.O(), ubIv.O(), CipherMode.CBC, PaddingMode.PKCS7, 128);
                }
                else if (this.encryptionAlgorithm == 1)
                {
                    ubDecryptor = new WhZ(ubKey.O(), ubIv.O(), CipherMode.CBC, PaddingMode.PKCS7, 64);
                }
                else if (this.encryptionAlgorithm == 2)
                {
                    ubDecryptor = new WnS(ubKey.O(), ubIv.O(), CipherMode.CBC, PaddingMode.PKCS7, 64);
                }
                else if (this.encryptionAlgorithm == 3)
                {
                    ubDecryptor = new WnR(ubKey.O(), ubIv.O(), CipherMode.CBC, PaddingMode.PKCS7, 64);
                }
                else if (this.encryptionAlgorithm == 4)
                {
                    ubDecryptor = new WtB(ubKey.O(), ubIv.O(), CipherMode.CBC, PaddingMode.PKCS7, 64);
                }
                else if (this.encryptionAlgorithm == 5)
                {
                    ubDecryptor = new WIJ(ubKey.O(), ubIv.O(), CipherMode.CBC, PaddingMode.PKCS7, 64);
                }
                else if (this.encryptionAlgorithm == 6)
                {
                    ubDecryptor = new WIA(ubKey.O(), ubIv.O(), CipherMode.CBC, PaddingMode.PKCS7);
                }
                else if (this.encryptionAlgorithm == 7)
                {
                    ubDecryptor = new WRY(ubKey.O(), ubIv.O(), CipherMode.CBC, PaddingMode.PKCS7, 64);
                }
                else if (this.encryptionAlgorithm == 8)
                {
                    ubDecryptor = new Wen(ubKey.O(), ubIv.O(), CipherMode.CBC, PaddingMode.PKCS7, 64);
                }
                else if (this.encryptionAlgorithm == 9)
                {
                    ubDecryptor = new Wee(ubKey.O(), ubIv.O(), CipherMode.CBC, PaddingMode.PKCS7, 128);
                }
                else
                {
                    // Numbers outside 0–9 reach this branch, matching the range GetKeyAndIv
                    // accepts.
                    throw new Adl(2801, "Error when get decryptor.");
                }
            }

            return ubDecryptor;
        }
    }
}
