/*
 * Client for the Dropbox HTTP API that copies, moves, creates, deletes, lists, searches, shares,
 * uploads and downloads resources, and long-polls for changes. Public operations first pass every
 * caller path through NormalizeResourcePath, then assemble a request body and send it with
 * SendMessage or DispatchMessage, both of which reach the SendRequest override. That override adds
 * the token, the Path-Root and Select-User headers and the query string from BuildUrl, and
 * restores whatever it changed once the request ends. Responses are read back through the parse
 * helpers into metadataEntries, sharedLinks and accountInfo. The cursor fields carry paging state
 * from one list call to the next, and ResetFields returns all per-session settings to their
 * defaults.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Security;
using System.Threading;

namespace QueryRewriting
{
    /// <summary>
    /// Settings live in fields that are changed through the Get/Set pairs and through ApplyOption.
    /// The skip flags apply to one request only, because ResetState clears them after every send.
    /// </summary>
    internal class DropboxApiClient :
    BoxClientBase, IAuditNotifier, IBoxRequestHandler, IStreamWriter2
    {
        /// <summary>
        /// Filled by FetchAccountInfo and returned as the same instance by GetAccountInfo, so
        /// callers see later refreshes in the object they already hold.
        /// </summary>
        AccountInfo accountInfo = new AccountInfo();

        /// <summary>
        /// Name/value pairs added through AddHeader; BuildUrl copies each of them into ExtraHeaders
        /// on every request.
        /// </summary>
        ObjectList2 customHeaders = new ObjectList2();
        /// <summary>
        /// Results of the most recent list, search or metadata call. The cache lookup in
        /// FindCachedMetadata also scans this list.
        /// </summary>
        ObjectList2 metadataEntries = new ObjectList2();
        ObjectList2 sharedLinks = new ObjectList2();

        /// <summary>
        /// Token set by the caller. When it is non-empty, SendRequest does not ask the OAuth helper
        /// for a token.
        /// </summary>
        TextBuilder2 accessToken = new TextBuilder2();
        /// <summary>
        /// latestCursor and nextChangeMarker are kept mutually exclusive: setting either one to a
        /// non-empty value clears the other.
        /// </summary>
        TextBuilder2 latestCursor = new TextBuilder2();
        TextBuilder2 createLinkExpiration = new TextBuilder2();
        TextBuilder2 createLinkPassword = new TextBuilder2();
        TextBuilder2 dateFormat = new TextBuilder2();
        TextBuilder2 ifRevision = new TextBuilder2();
        TextBuilder2 nextChangeMarker = new TextBuilder2();

        ByteBuffer3 contentData = new ByteBuffer3();

        TextBuilder2 folderCursor = new TextBuilder2();
        TextBuilder2 fileCategories = new TextBuilder2();
        TextBuilder2 fileExtensions = new TextBuilder2();
        TextBuilder2 searchCursor = new TextBuilder2();
        TextBuilder2 sharedLinksCursor = new TextBuilder2();
        TextBuilder2 clientModifiedTime = new TextBuilder2();
        TextBuilder2 uploadSessionId = new TextBuilder2();
        TextBuilder2 rootPath = new TextBuilder2();
        TextBuilder2 namespacePath = new TextBuilder2();
        TextBuilder2 selectTeamUser = new TextBuilder2();

        /// <summary>
        /// These flags feed the autorename, allow_shared_folder and allow_ownership_transfer body
        /// values and the folder-download guard.
        /// </summary>
        bool allowCopySharedFolders, allowFolderDownloads, allowOwnershipTransfers;
        int createLinkVisibility, downloadType;
        bool includeDeleted, includeMounted;
        /// <summary>
        /// A value of -1 means no limit: the limit or max_results key is written only when the
        /// value is greater than zero.
        /// </summary>
        int listRevisionsMode, maxResults, maxRevisionResults, maxSearchResults;
        bool muteFileUploads, permanentlyDelete, recurseSubfolders, renameIfExists;
        int searchMode;
        bool filenameOnly;
        int thumbnailFormat, thumbnailMode, thumbnailSize;
        bool addPathHeaders;

        OAuthAuthenticator oauth;

        /// <summary>
        /// One-shot switches read by the SendRequest override. ResetState clears them after each
        /// request, so they must be set just before the send they are meant to affect.
        /// </summary>
        bool skipAuthorization, skipContentType, skipParameters;

        /// <summary>
        /// Kind of the previous ListEntries call (0 list, 1 continue, 2 revisions, 3 search), or -1
        /// after a reset. It decides whether results may be appended to the earlier page.
        /// </summary>
        int lastListKind;

        /// <summary>
        /// Set only when the first constructor argument implements IAuditNotifier; when it stays
        /// null, every Notify forwarder does nothing.
        /// </summary>
        IAuditNotifier notifier = null;

        /// <summary>
        /// The OAuth helper is configured with the authorize and token endpoints before ResetFields
        /// runs. ResetFields uses this helper only when base.OAuthResetData is set.
        /// </summary>
        public DropboxApiClient(object z, object ap) :

            base(z,ap)
        {
            if (z is IAuditNotifier)
                notifier = (IAuditNotifier)z;

            oauth = new OAuthAuthenticator(null, ap, this);

            oauth.c("https://www.dropbox.com/oauth2/authorize",
                "https://api.dropboxapi.com/oauth2/token", "");

            oauth.t().F(0);
            ResetFields();
        }

        /// <summary>
        /// Restores the defaults: mounted folders included, path headers added, thumbnail size 1
        /// (which maps to w64h64), and all limits at -1. rootPath, namespacePath and selectTeamUser
        /// are not touched here, so they keep their values across Restart.
        /// </summary>
        private void ResetFields()
        {
            allowCopySharedFolders = false;
            allowFolderDownloads = false;
            allowOwnershipTransfers = false;
            createLinkVisibility = 0;
            downloadType = 0;
            skipAuthorization = false;
            skipContentType = false;
            skipParameters = false;
            includeDeleted = false;
            includeMounted = true;
            lastListKind = -1;
            listRevisionsMode = 0;
            maxResults = -1;
            maxRevisionResults = -1;
            maxSearchResults = -1;
            muteFileUploads = false;
            permanentlyDelete = false;
            recurseSubfolders = false;
            renameIfExists = false;
            searchMode = 0;
            filenameOnly = false;
            addPathHeaders = true;
            thumbnailFormat = 0;
            thumbnailMode = 0;
            thumbnailSize = 1;

            dnn("application/json");

            accountInfo.p();

            latestCursor.c();
            createLinkExpiration.c();
            createLinkPassword.c();
            dateFormat.c();
            ifRevision.c();
            nextChangeMarker.c();

            customHeaders.Clear();
            metadataEntries.Clear();

            contentData.Y();

            folderCursor.c();
            fileCategories.c();
            fileExtensions.c();
            searchCursor.c();

            sharedLinks.Clear();

            sharedLinksCursor.c();
            clientModifiedTime.c();
            uploadSessionId.c();

            accessToken.c();

            // Repeats the constructor's OAuth setup only when the base class reports that its
            // OAuth data was reset.
            if (base.OAuthResetData)
            {
                oauth.c("https://www.dropbox.com/oauth2/authorize",
                    "https://api.dropboxapi.com/oauth2/token", "");

                oauth.t().F(0);
            }
        }

        public AccountInfo GetAccountInfo()
        {
            AccountInfo z = accountInfo;

            return z;
        }

        public override void SetAccessToken(string z)
        {
            accessToken.V(z);

            base.SetAccessToken(z);
        }

        public override string GetAccessToken()
        {
            string z = accessToken.b();

            return z;
        }

        public string GetLatestCursor()
        {
            string z = latestCursor.b();

            return z;
        }

        /// <summary>
        /// Non-empty values clear nextChangeMarker, so only one cursor source is active at a time.
        /// ListEntries relies on this when it chooses which cursor to continue from.
        /// </summary>
        public void SetLatestCursor(string z)
        {
            if (((CryptoSettings)this).W(z) > 0 && ((CryptoSettings)this).W(GetNextChangeMarker()) > 0)
                SetNextChangeMarker("");

            latestCursor.V(z);
        }

        public int GetCreateLinkVisibility()
        {
            int z = createLinkVisibility;

            return z;
        }

        /// <summary>
        /// 0, 1 and 2 map through VisibilityToString to public, team_only and password.
        /// CreateSharedLink additionally requires a password when the value is 2.
        /// </summary>
        public void SetCreateLinkVisibility(int z)
        {
            if (z < 0 || z > 2)
                throw new PgpException(202, "CreateLinkVisibility must be set to 0, 1, or 2.");

            createLinkVisibility = z;
        }

        public int GetDownloadType()
        {
            int z = downloadType;

            return z;
        }

        public void SetDownloadType(int z)
        {
            if (z < 0 || z > 2)

                throw new PgpException(202, "DownloadType must be set to 0, 1, or 2.");

            downloadType = z;
        }

        public string GetIfRevision()
        {
            string z = ifRevision.b();

            return z;
        }

        /// <summary>
        /// An empty value is accepted, which disables conditional operations. A non-empty value
        /// must pass IsRevision: "rev:0a1b" is accepted, "0a1b" throws error 202.
        /// </summary>
        public void SetIfRevision(string z)
        {
            if (((CryptoSettings)this).W(z) > 0 && !IsRevision(z))
                throw new PgpException(202, "Invalid revision Id, must start with \"rev:\".");

            ifRevision.V(z);
        }

        public int GetListRevisionsMode()
        {
            int z = listRevisionsMode;

            return z;
        }

        public void SetListRevisionsMode(int z)
        {
            if (z < 0 || z > 2)
                throw new PgpException(202, "ListRevisionsMode must be set to 0, 1, or 2.");

            listRevisionsMode = z;
        }

        public int GetMaxResults()
        {
            int z = maxResults;

            return z;
        }

        /// <summary>
        /// Accepts -1 or 1 through 2000. For example, 0 and 2001 both throw error 202, and 500 is
        /// stored and later written as the limit.
        /// </summary>
        public void SetMaxResults(int z)
        {
            if ((z != -1) && (z < 1 || z > 2000))

                throw new PgpException(202, "Valid values for MaxResults are -1 or 1-2000 (inclusive).");

            maxResults = z;
        }

        public int GetMaxRevisionResults()
        {
            int z = maxRevisionResults;

            return z;
        }

        public void SetMaxRevisionResults(int z)
        {
            if ((z != -1) && (z < 1 || z > 100))

                throw new PgpException(202, "Valid values for MaxRevisionResults are -1 or 1-100 (inclusive).");

            maxRevisionResults = z;
        }

        public int GetMaxSearchResults()
        {
            int z = maxSearchResults;

            return z;
        }

        public void SetMaxSearchResults(int z)
        {
            if ((z != -1) && (z < 1 || z > 1000))

                throw new PgpException(202, "Valid values for MaxSearchResults are -1 or 1-1000 (inclusive).");

            maxSearchResults = z;
        }

        public string GetNextChangeMarker()
        {
            string z = nextChangeMarker.b();

            return z;
        }

        /// <summary>
        /// Mirror of SetLatestCursor. A non-empty marker clears latestCursor, so the next
        /// ListFolder starts a fresh listing from the marker rather than continuing the earlier
        /// page set.
        /// </summary>
        public void SetNextChangeMarker(string z)
        {
            if (((CryptoSettings)this).W(z) > 0 && ((CryptoSettings)this).W(GetLatestCursor()) > 0)
                SetLatestCursor("");

            nextChangeMarker.V(z);
        }

        public ObjectList2 GetCustomHeaders()
        {
            ObjectList2 z = customHeaders;

            return z;
        }

        public bool GetRenameIfExists()
        {
            bool z = renameIfExists;

            return z;
        }

        public void SetRenameIfExists(bool z)
        {
            renameIfExists = z;
        }

        public byte[] GetUploadContent()
        {
            byte[] z = contentData.c();

            return z;
        }

        public void SetUploadContent(byte[] z)
        {
            contentData.b(z);
        }

        public string GetFolderCursor()
        {
            string z = folderCursor.b();

            return z;
        }

        public void SetFolderCursor(string z)
        {
            folderCursor.V(z);
        }

        public ObjectList2 GetMetadataEntries()
        {
            ObjectList2 z = metadataEntries;

            return z;
        }

        public string GetFileCategories()
        {
            string z = fileCategories.b();

            return z;
        }

        public void SetFileCategories(string z)
        {
            fileCategories.V(z);
        }

        public string GetFileExtensions()
        {
            string z = fileExtensions.b();

            return z;
        }

        public void SetFileExtensions(string z)
        {
            fileExtensions.V(z);
        }

        public int GetSearchMode()
        {
            int z = searchMode;

            return z;
        }

        public void SetSearchMode(int z)
        {
            if (z < 0 || z > 1)
                throw new PgpException(202, "SearchMode must be set to 0 or 1.");

            searchMode = z;
        }

        public string GetSearchCursor()
        {
            string z = searchCursor.b();

            return z;
        }

        public void SetSearchCursor(string z)
        {
            searchCursor.V(z);
        }

        public bool GetFilenameOnly()
        {
            bool z = filenameOnly;

            return z;
        }

        public void SetFilenameOnly(bool z)
        {
            filenameOnly = z;
        }

        public string GetSharedLinksCursor()
        {
            string z = sharedLinksCursor.b();

            return z;
        }

        public void SetSharedLinksCursor(string z)
        {
            sharedLinksCursor.V(z);
        }

        public ObjectList2 GetSharedLinks()
        {
            ObjectList2 z = sharedLinks;

            return z;
        }

        public int GetThumbnailFormat()
        {
            int z = thumbnailFormat;

            return z;
        }

        public void SetThumbnailFormat(int z)
        {
            if (z < 0 || z > 1)

                throw new PgpException(202, "ThumbnailFormat must be set to 0 or 1");

            thumbnailFormat = z;
        }

        public int GetThumbnailMode()
        {
            int z = thumbnailMode;

            return z;
        }

        public void SetThumbnailMode(int z)
        {
            if (z < 0 || z > 2)

                throw new PgpException(202, "ThumbnailMode must be set to 0, 1, or 2.");

            thumbnailMode = z;
        }

        public int GetThumbnailSize()
        {
            int z = thumbnailSize;

            return z;
        }

        /// <summary>
        /// Accepts 0 through 8; ThumbnailSizeToString turns each value into a size token, with 1
        /// and any unlisted value falling back to w64h64.
        /// </summary>
        public void SetThumbnailSize(int z)
        {
            if (z < 0 || z > 8)

                throw new PgpException(202, "ThumbnailSize must be set to a value in the range 0-8 (inclusive).");

            thumbnailSize = z;
        }

        public string GetUploadSessionId()
        {
            string z = uploadSessionId.b();

            return z;
        }

        public void SetUploadSessionId(string z)
        {
            uploadSessionId.V(z);
        }

        public HttpSettings GetSessionConfig()
        {
            HttpSettings z = oauth.t();

            return z;
        }

        /// <summary>
        /// The base state is reset before this class's own fields, so ResetFields sees the base
        /// OAuthResetData flag as the base Restart leaves it.
        /// </summary>
        public override void Restart()
        {
            base.Restart();

            ResetFields();
        }

        /// <summary>
        /// Each branch either returns the current value as text, when z.k() is true, or stores the
        /// value read from z. Unknown names fall through to OAuth options and then to the base
        /// class.
        /// </summary>
        protected internal override string ApplyOption(ConfigReader z)
        {
            string ap = "";

            // The three Account* names are read-only: they match only in the query case, so
            // setting them falls through to the later branches.
            if (z.U("AccountHomeNamespace") && z.k())
                ap = accountInfo.A();

            else if (z.U("AccountHomePath") && z.k())
                ap = accountInfo.W();

            else if (z.U("AccountRootNamespace") && z.k())
                ap = accountInfo.l();

            else if (z.U("AllowCopySharedFolders"))
            {
                if (z.k())

                    ap = allowCopySharedFolders ? "True" : "False";
                else
                    allowCopySharedFolders = z.X();
            }
            else if (z.U("AllowFolderDownloads"))
            {
                if (z.k())
                    ap = allowFolderDownloads ? "True" : "False";
                else
                    allowFolderDownloads = z.X();
            }
            else if (z.U("AllowOwnershipTransfers"))
            {
                if (z.k())
                    ap = allowOwnershipTransfers ? "True" : "False";
                else
                    allowOwnershipTransfers = z.X();
            }
            else if (z.U("ClientModifiedTime"))
            {
                if (z.k())
                    ap = clientModifiedTime.b();
                else
                    clientModifiedTime.V(z.J());
            }
            else if (z.U("CreateLinkExpiration"))
            {
                if (z.k())
                    ap = createLinkExpiration.b();
                else
                    createLinkExpiration.V(z.J());
            }
            else if (z.U("CreateLinkPassword"))
            {
                if (z.k())
                    ap = createLinkPassword.b();
                else
                    createLinkPassword.V(z.J());
            }
            else if (z.U("CreateLinkVisibility"))
            {
                // Integer options go through their setters so that the range checks also apply to
                // values coming from configuration.
                if (z.k())
                    ap = GetCreateLinkVisibility().ToString();
                else
                    SetCreateLinkVisibility(z.l());
            }
            else if (z.U("DateFormat"))
            {
                if (z.k())
                    ap = dateFormat.b();
                else
                    dateFormat.V(z.J());
            }
            else if (z.U("IfRevision"))
            {
                if (z.k())
                    ap = GetIfRevision();
                else
                    SetIfRevision(z.J());
            }
            else if (z.U("IncludeDeleted"))
            {
                if (z.k())
                    ap = includeDeleted ? "True" : "False";
                else
                    includeDeleted = z.X();
            }
            else if (z.U("IncludeMounted"))
            {
                if (z.k())
                    ap = includeMounted ? "True" : "False";
                else
                    includeMounted = z.X();
            }
            else if (z.U("ListRevisionsMode"))
            {
                if (z.k())
                    ap = GetListRevisionsMode().ToString();
                else
                    SetListRevisionsMode(z.l());
            }
            else if (z.U("MaxResults"))
            {
                if (z.k())
                    ap = GetMaxResults().ToString();
                else
                    SetMaxResults(z.l());
            }
            else if (z.U("MaxRevisionResults"))
            {
                if (z.k())
                    ap = GetMaxRevisionResults().ToString();
                else
                    SetMaxRevisionResults(z.l());
            }
            else if (z.U("MaxSearchResults"))
            {
                if (z.k())
                    ap = GetMaxSearchResults().ToString();
                else
                    SetMaxSearchResults(z.l());
            }
            else if (z.U("MuteFileUploads"))
            {
                if (z.k())
                    ap = muteFileUploads ? "True" : "False";
                else
                    muteFileUploads = z.X();
            }
            else if (z.U("PermanentlyDelete"))
            {
                if (z.k())
                    ap = permanentlyDelete ? "True" : "False";
                else
                    permanentlyDelete = z.X();
            }
            else if (z.U("RecurseSubfolders"))
            {
                if (z.k())
                    ap = recurseSubfolders ? "True" : "False";
                else
                    recurseSubfolders = z.X();
            }
            else if (z.U("RenameIfExists"))
            {
                if (z.k())
                    ap = GetRenameIfExists() ? "True" : "False";
                else
                    SetRenameIfExists(z.X());
            }
            else if (z.U("ThumbnailFormat"))
            {
                if (z.k())
                    ap = GetThumbnailFormat().ToString();
                else
                    SetThumbnailFormat(z.l());
            }
            else if (z.U("ThumbnailMode"))
            {
                if (z.k())
                    ap = GetThumbnailMode().ToString();
                else
                    SetThumbnailMode(z.l());
            }
            else if (z.U("ThumbnailSize"))
            {
                if (z.k())
                    ap = GetThumbnailSize().ToString();
                else
                    SetThumbnailSize(z.l());
            }
            else if (z.U("AddDropboxPathHeaders"))
            {
                if (z.k())
                    ap = addPathHeaders ? "True" : "False";
                else
                    addPathHeaders = z.X();
            }
            else if (z.U("DropboxRootPath"))
            {
                if (z.k())
                    ap = rootPath.b();
                else
                    rootPath.V(z.J());
            }
            else if (z.U("DropboxNamespacePath"))
            {
                if (z.k())
                    ap = namespacePath.b();
                else
                    namespacePath.V(z.J());
            }
            else if (z.U("SelectTeamUser"))
            {
                if (z.k())
                    ap = selectTeamUser.b();
                else
                    selectTeamUser.V(z.J());
            }
            else if (oauth != null && oauth.b(z))
                ap = oauth.X(z);

            else if (z.U("LogLevel"))
            {
                // On assignment, LogLevel is applied to the OAuth helper first and then to the
                // base class, so both log at the same level.
                if (z.k())
                    ap = base.ApplyOption(z);
                else
                {
                    oauth.X(z);

                    ap = base.ApplyOption(z);
                }
            }
            else
                ap = base.ApplyOption(z);

            return ap;
        }

        public void AddHeader(string z, string ap)
        {
            SetHeader(customHeaders, z, ap, false);
        }

        /// <summary>
        /// Adds the Select-User header to the OAuth helper's headers only when a team user is set.
        /// It then calls oauth.J(true) and hands the token from oauth.A() to the base client.
        /// </summary>
        public void ApplySelectUserHeader()
        {
            TextBuilder2 z;

            if (selectTeamUser.S() > 0)
            {
                z = new TextBuilder2();

                z.V(oauth.Bx());

                // A line break is appended if the existing header text does not already end in
                // one, so the new header starts on its own line.
                if (z.S() > 0 && !z.yc("\r\n"))
                    z.R("\r\n");

                z.m("Dropbox-API-Select-User: %s", selectTeamUser.b());

                oauth.dnu(z.b());
            }

            oauth.J(true);

            base.SetAccessToken(oauth.A());
        }

        /// <summary>
        /// The source accepts a bare id but not an id with a path. The destination accepts an id
        /// with a path, and a bare id only when renameIfExists is set. Returns the id read from the
        /// response metadata.
        /// </summary>
        public string CopyFile(string z, string ap)
        {
            TextBuilder2 aq = new TextBuilder2();
            TextBuilder2 be = new TextBuilder2();

            NormalizeResourcePath("FromResource", z, true, false, true, false, false, aq);
            NormalizeResourcePath("ToResourcePath", ap, true, true, renameIfExists, false, false, be);

            CopyOrMove(aq.b(), be.b(), true);

            D("/json/metadata/id");

            string bf = base.D();

            return bf;
        }

        /// <summary>
        /// An id-with-path destination such as "id:abc/new" is first rewritten by ResolveIdPath, so
        /// the create_folder_v2 body carries a value derived from the fetched metadata.
        /// </summary>
        public string CreateFolder(string z)
        {
            TextBuilder2 ap = new TextBuilder2();

            NormalizeResourcePath("NewFolderPath", z, true, true, false, false, false, ap);

            ResolveIdPath(ap);

            V();

            fkl.Tb();

            X("path", ap.b());
            Y("autorename", renameIfExists);

            fkl.TD();

            SendMessage("https://api.dropboxapi.com/2/files/create_folder_v2", 2, fkl.k());

            D("/json/metadata/id");

            string aq = base.D();

            return aq;
        }

        public string CreateSharedLink(string z)
        {
            TextBuilder2 ap = new TextBuilder2();

            NormalizeResourcePath("Resource", z, true, true, true, false, false, ap);

            // Visibility 2 means password, so a link request without a password is rejected before
            // any network call.
            if (createLinkVisibility == 2 && createLinkPassword.S() == 0)
            {
                throw new PgpException(202,
"Must set CreateLinkPassword before calling this method when CreateLinkVisibility is set to 2.");
            }

            V();

            fkl.Tb();

            X("path", ap.b());

            fkl.Z("settings");

            fkl.Tb();

            // ap is reused here: once the path is written it is overwritten with the visibility
            // token, then with the password or an empty value.
            VisibilityToString(createLinkVisibility, ap);

            X("requested_visibility", ap.b());

            ap.V(createLinkVisibility == 2 ? createLinkPassword.b() : "");

            A("link_password", ap.b(), 2);
            A("expires", createLinkExpiration.b(), 2);

            fkl.TD();

            fkl.TD();

            SendMessage("https://api.dropboxapi.com/2/sharing/create_shared_link_with_settings", 2, fkl.k());

            D("/json/url");

            string aq = base.D();

            return aq;
        }

        public void DeleteResource(string z)
        {
            TextBuilder2 ap = new TextBuilder2();

            NormalizeResourcePath("Resource", z, true, true, true, false, false, ap);

            V();

            fkl.Tb();

            X("path", ap.b());

            // parent_rev gets the revision without its four-character "rev:" prefix. For example
            // "rev:015a" gives "015a", while an empty ifRevision gives an empty value.
            A("parent_rev", ifRevision.S() > 4 ? ifRevision.b().Substring(4) : "", 2);

            fkl.TD();

            // permanentlyDelete chooses between the permanently_delete and delete_v2 endpoints;
            // the body is the same for both.
            SendMessage(permanentlyDelete ? "https://api.dropboxapi.com/2/files/permanently_delete" :
                "https://api.dropboxapi.com/2/files/delete_v2", 2, fkl.k());
        }

        /// <summary>
        /// Looks up the resource type, using the cached metadata when present. Folders are
        /// downloaded as a zip. Files with an export format use the export endpoint, and other
        /// files use the download, thumbnail or preview endpoint chosen by downloadType.
        /// </summary>
        public void DownloadResource(string z)
        {
            TextBuilder2 ap = new TextBuilder2();

            NormalizeResourcePath("Resource", z, true, true, true, true, false, ap);

            FileMetadata aq = new FileMetadata();

            GetMetadataCached(ap.b(), aq);

            bool be = (aq.Se() == 1);
            bool bf;

            // Error 607 is raised before any request body is built, so a folder download with the
            // flag off sends nothing.
            if (be && !allowFolderDownloads)
            {
                throw new PgpException(607,
"The AllowDownloadFolders configuration setting must be enabled before " +
"attempting to download a folder resource.");
            }

            // Export applies only to files whose metadata value aq.V() is non-empty; for folders
            // bf is always false.
            bf = !be && ((CryptoSettings)this).W(aq.V()) > 0;

            V();

            fkl.Tb();

            X("path", ap.b());

            // The condition reduces to "not a folder and downloadType is 1": thumbnail format,
            // mode and size are sent only for thumbnail downloads.
            if (!(be || downloadType != 1))
            {
                ThumbnailFormatToString(thumbnailFormat, ap);

                X("format", ap.b());

                ThumbnailModeToString(thumbnailMode, ap);

                X("mode", ap.b());

                ThumbnailSizeToString(thumbnailSize, ap);

                X("size", ap.b());
            }

            fkl.TD();

            this.AddExtraHeader("arg", fkl.k());

            if (be)
                this.RunDownload("https://content.dropboxapi.com/2/files/download_zip", false);
            else
            {
                // For exports written to a local file rather than a stream, the export extension
                // is appended to LocalPath unless the path already carries it. Listeners are told
                // through OnLocalLocationChanged.
                if (bf && LocalPath.F() > 0 && DownloadStream == null)
                {
                    TextBuilder2 bg = new TextBuilder2();
                    TextBuilder2 bh = new TextBuilder2();

                    bg.V(".");
                    bg.R(aq.V());
                    bg.O();
                    bh.V(LocalPath.p());
                    bh.O();

                    if (!bh.yc(bg.b()))
                    {
                        LocalPath.k(".");
                        LocalPath.k(aq.V());

                        this.OnLocalLocationChanged(LocalPath);
                    }
                }

                switch (downloadType)
                {
                    case 0:
                        // Plain downloads pass true so they may resume from StartByte. Exports,
                        // thumbnails, previews and zips pass false.
                        this.RunDownload(bf ? "https://content.dropboxapi.com/2/files/export" :
                            "https://content.dropboxapi.com/2/files/download" ,! bf);

                        break;
                    case 1:
                        this.RunDownload("https://content.dropboxapi.com/2/files/get_thumbnail", false);
                        break;
                    case 2:
                        this.RunDownload("https://content.dropboxapi.com/2/files/get_preview", false);
                        break;
                }
            }
        }

        /// <summary>
        /// Runs two requests, current account and space usage, with logging suppressed.
        /// skipContentType is set before each send because ResetState clears it after every
        /// request.
        /// </summary>
        public void FetchAccountInfo()
        {
            try
            {
                SuppressLog = true;

                ClearLogs();

                accountInfo.p();
                skipContentType = true;

                SendMessage("https://api.dropboxapi.com/2/users/get_current_account", 2, "");

                ParseAccount(accountInfo);
                skipContentType = true;

                SendMessage("https://api.dropboxapi.com/2/users/get_space_usage", 2, "");

                ParseSpaceUsage(accountInfo);
            }
            finally
            {
                SuppressLog = false;
            }
        }

        /// <summary>
        /// Sends the same options as a fresh ListFolder but to get_latest_cursor. The result is
        /// stored as nextChangeMarker, which clears latestCursor, ready for WaitForChanges or a
        /// later ListFolder.
        /// </summary>
        public void GetLatestFolderCursor(string z)
        {
            TextBuilder2 ap = new TextBuilder2();

            NormalizeResourcePath("FolderResource", z, true, true, true, false, true, ap);

            TextBuilder2 aq = new TextBuilder2();

            aq.V("https://api.dropboxapi.com/2/files/list_folder");
            aq.R("/get_latest_cursor");

            V();

            fkl.Tb();

            X("path", ap.b());
            Y("recursive", recurseSubfolders);
            Y("include_deleted", includeDeleted);
            Y("include_mounted_folders", includeMounted);

            if (maxResults > 0)
                S("limit", maxResults);

            fkl.TD();

            SendMessage(aq.b(), 2, fkl.k());

            SetNextChangeMarker(k("/json/cursor") ? D() : "");
        }

        /// <summary>
        /// Always fetches from the server rather than the cache. The result replaces
        /// metadataEntries entirely, so the list then holds this single entry.
        /// </summary>
        public void GetResourceMetadata(string z)
        {
            TextBuilder2 ap = new TextBuilder2();

            NormalizeResourcePath("Resource", z, true, true, true, true, false, ap);

            FileMetadata aq = new FileMetadata();

            FetchMetadata(ap.b(), aq);

            metadataEntries.Clear();
            metadataEntries.Add(aq);

            NotifyDetail(aq.m(), aq.H(), aq.Z(), aq.Se(), aq.A(), aq.SI(), aq.I(), aq.Sf(), aq.X(), aq.b());
        }

        public void ListFolder(string z)
        {
            TextBuilder2 ap = new TextBuilder2();

            // An empty folder argument is allowed (last flag true) and stands for the root.
            NormalizeResourcePath("FolderResource", z, true, true, true, false, true, ap);

            ListEntries(0, ap.b(), "");
        }

        /// <summary>
        /// Continues from folderCursor when it is set; otherwise ListEntries falls back to a fresh
        /// listing of the given folder.
        /// </summary>
        public void ListFolderContinue(string z)
        {
            TextBuilder2 ap = new TextBuilder2();

            NormalizeResourcePath("FolderResource", z, true, true, true, false, true, ap);

            ListEntries(1, ap.b(), "");
        }

        public void ListRevisions(string z)
        {
            TextBuilder2 ap = new TextBuilder2();

            NormalizeResourcePath("FileResource", z, true, true, true, false, false, ap);

            ListEntries(2, ap.b(), "");
        }

        /// <summary>
        /// The body holds the cursor when one is set, otherwise the path. With neither, the request
        /// is sent with no body and no content type.
        /// </summary>
        public void ListSharedLinks(string z)
        {
            TextBuilder2 ap = new TextBuilder2();

            NormalizeResourcePath("Resource", z, true, true, true, false, true, ap);

            V();

            if (sharedLinksCursor.S() > 0)
            {
                fkl.Tb();

                X("cursor", sharedLinksCursor.b());

                fkl.TD();
            }
            else if (ap.S() > 0)
            {
                fkl.Tb();

                X("path", ap.b());

                fkl.TD();
            }
            else
                skipContentType = true;

            SendMessage("https://api.dropboxapi.com/2/sharing/list_shared_links", 2, fkl.k());

            // Existing links are kept only when pages accumulate and this call continued from a
            // cursor. The cursor is read before it is overwritten below.
            if (!AccumulatePages ||  (sharedLinksCursor.S() == 0))
                sharedLinks.Clear();

            ParseSharedLinks();

            // The cursor is kept only when has_more is true, so an empty SharedLinksCursor means
            // the last page has been read.
            SetSharedLinksCursor(k("/json/has_more") && base.b() && k("/json/cursor") ? D() : "");
        }

        public void MoveFile(string z, string ap)
        {
            TextBuilder2 aq = new TextBuilder2();
            TextBuilder2 be = new TextBuilder2();

            NormalizeResourcePath("FromResource", z, true, false, true, false, false, aq);
            NormalizeResourcePath("ToResourcePath", ap, true, true, renameIfExists, false, false, be);

            CopyOrMove(aq.b(), be.b(), false);
        }

        /// <summary>
        /// The revision argument is accepted only in its rev: form, since every other path option
        /// is off for it. The destination must be a plain path, and the new file's id is returned.
        /// </summary>
        public string RestoreFile(string z, string ap)
        {
            TextBuilder2 aq = new TextBuilder2();
            TextBuilder2 be = new TextBuilder2();
               
            NormalizeResourcePath("Revision", z, false, false, false, true, false, aq);
            NormalizeResourcePath("ToResourcePath", ap, true, false, false, false, false, be);

            aq.Z(4);

            V();

            fkl.Tb();

            X("rev", aq.b());
            X("path", be.b());

            fkl.TD();

            SendMessage("https://api.dropboxapi.com/2/files/restore", 2, fkl.k());

            D("/json/id");

            string bf = base.D();

            return bf;
        }

        /// <summary>
        /// The URL is sent as given, with no path normalisation.
        /// </summary>
        public void RevokeSharedLink(string z)
        {
            ValidateArgument(z, "Invalid value provided for SharedLink.");

            V();

            fkl.Tb();

            X("url", z);

            fkl.TD();

            DispatchMessage("https://api.dropboxapi.com/2/sharing/revoke_shared_link", 2, fkl.k(), false);
        }

        public void SearchFolder(string z, string ap)
        {
            TextBuilder2 aq = new TextBuilder2();

            NormalizeResourcePath("FolderResource", z, true, true, true, false, true, aq);

            ListEntries(3, aq.b(), ap);
        }

        /// <summary>
        /// The method must map to 1 or 2 (GET or POST). A relative path gets a leading slash:
        /// "users/get_current_account" becomes the API base, then "/users/get_current_account". The
        /// response body goes into contentData, which GetUploadContent then returns.
        /// </summary>
        public void SendRequest(string z, string ap, string aq)
        {
            int be = ParseHttpAction(z, 2);

            if (be != 1 && be != 2)
                throw new PgpException(202, "HttpMethod must be GET or POST.");

            if (((CryptoSettings)this).W(ap) == 0)
                throw new PgpException(202, "RequestPath must not be empty.");

            TextBuilder2 bf = new TextBuilder2();

            bf.V("https://api.dropboxapi.com/2");

            if (ap[0] != '/')
                bf.t('/');

            bf.R(ap);

            // An empty body is sent without a Content-Type header.
            if (((CryptoSettings)this).W(aq) == 0)
                skipContentType = true;

            RunTransfer(false, -1L, false);

            DispatchMessage(bf.b(), be, aq, false);

            CompleteDownload(contentData, false);

            if (base.G())
            {
                TextBuilder2 bg = new TextBuilder2();

                ReadErrorText(bg);

                HandleSuccessResponse(bg);
            }
        }

        /// <summary>
        /// Mode is update when IfRevision is set, overwrite when Overwrite is on and renameIfExists
        /// is off, and add otherwise. A bare id is accepted as the target only when the mode is not
        /// add. Returns the uploaded file's id.
        /// </summary>
        public string UploadFile(string z)
        {
            TextBuilder2 ap = new TextBuilder2();
            TextBuilder2 aq;

            if (ifRevision.S() > 0)
                ap.V("update");

            else if (!renameIfExists && base.Overwrite)
                ap.V("overwrite");
            else
                ap.V("add");

            aq= new TextBuilder2();

            NormalizeResourcePath("NewFileResource", z, true, true, !ap.yR("add"), false, false, aq);

            UploadCore(aq.b(), ap.b());

            D("/json/id");

            string bf = base.D();

            return bf;
        }

        /// <summary>
        /// Long-polls for changes after nextChangeMarker. The timeout must be 30 through 480
        /// seconds. Returns true only when the response reports changes.
        /// </summary>
        public bool WaitForChanges(int z)
        {
            bool ap;
            int aq;

            if (z < 30 || z > 480)
                throw new PgpException(202, "Timeout must be a value in the range 30-480 (inclusive).");

            if (nextChangeMarker.S() == 0)
                throw new PgpException(202, "NextChangeMarker must be populated before calling this method.");

            V();

            fkl.Tb();

            X("cursor", nextChangeMarker.b());

            S("timeout", z);

            fkl.TD();

            ap = false;

            aq = ay();

            try
            {
                // Allows 90 seconds beyond the server-side wait: a 60-second wait sets 150. The
                // earlier value from ay() is put back in the finally block even when the poll
                // fails.
                djf(z + 90);

                // The request goes out without the access token; SendRequest puts the token back
                // when it finishes.
                skipAuthorization = true;

                SendMessage("https://notify.dropboxapi.com/2/files/list_folder/longpoll", 2, fkl.k());

                ap = k("/json/changes") && base.b();
            }
            finally
            {
                djf(aq);
            }

            return ap;
        }

        /// <summary>
        /// Writes the upload arg. When a fragmented upload is finishing (aq &gt; 0 and
        /// transferring), the path and mode are nested under commit next to a cursor that holds the
        /// session id and the final offset.
        /// </summary>
        private void BuildUploadArg(string z, string ap, long aq, TextBuilder2 be)
        {
            V();

            fkl.Tb();

            if (aq > 0 && isTransferring)
            {
                // Error 508 is raised here because committing a fragmented upload needs the
                // session created by OnFragmentReceived.
                if (uploadSessionId.S() == 0)
                    throw new PgpException(508, "UploadSessionId must be set before attempting to commit a resumable upload.");

                fkl.Z("cursor");

                fkl.Tb();

                X("session_id", uploadSessionId.b());
                A("offset", aq);

                fkl.TD();

                fkl.Z("commit");

                fkl.Tb();
            }

            X("path", z);

            if (D(ap, "update") == 0)
            {
                fkl.Z("mode");

                fkl.Tb();

                X(".tag", ap);
                // The update value is the revision without "rev:", so "rev:7c" is sent as "7c".
                X("update", ifRevision.b().Substring(4));

                fkl.TD();
            }
            else
                X("mode", ap);

            Y("autorename", renameIfExists);
            // The caller's client-modified time is converted from DateFormat to the ISO-like
            // server pattern. ConvertDate returns it unchanged when either the value or DateFormat
            // is empty.
            A("client_modified", ConvertDate(clientModifiedTime.b(), dateFormat.b(), "yyyy-MM-ddTHH:mm:ssZ"), 2);
            Y("mute", muteFileUploads);

            fkl.TD();

            // Closes the commit object opened above, so the nesting matches the fragmented case.
            if (aq > 0 && isTransferring)
                fkl.TD();

            be.V(fkl.k());
        }

        /// <summary>
        /// z names the parameter for error text, ap is the raw value and bk receives the result.
        /// The flags are: add a leading slash, allow id-with-path, allow id only, allow a revision,
        /// allow empty. Any single trailing slash is removed first.
        /// </summary>
        private void NormalizeResourcePath(string z, string ap, bool aq, bool be, bool bf, bool bg, bool bh, TextBuilder2 bk)
        {
            TextBuilder2 bl = new TextBuilder2();
            bool bq;

            bl.V(ap);

            if (bl.S() > 0 && bl.RB(bl.S() - 1) == '/')
                bl.X(0, bl.S() - 1);

            // Checks run in a fixed order and the first allowed form wins: empty, id-with-path, id
            // only, revision. Such values are copied as they are, without a slash prefix.
            if (bh && (bl.S() == 0))
                bq = true;

            else if (be && IsIdWithPath(bl.b()))
                bq = true;

            else if (bf && IsIdOnly(bl.b()))
                bq = true;
            else
                bq = bg && IsRevision(bl.b());

            if (bq)
            {
                bk.V(bl.b());

                return;
            }

            // Plain paths get a leading slash and must then pass IsValidPath: "Photos/" becomes
            // "/Photos". A lone "/" is emptied by the trimming step and is accepted only when
            // empty values are allowed.
            if (aq && bl.S() > 0)
            {
                if (bl.RB(0) != '/')
                    bk.V("/");

                bk.R(bl.b());

                if (IsValidPath(bk.b()))
                    return;

                bk.c();
            }

            // Error 604 names both the rejected value and the parameter, and is raised for every
            // form that did not match.
            bl.Y("Invalid value \"%s\" provided for the '%s' parameter.", ap, z);

            throw new PgpException(604, bl.b());
        }

        private void CopyOrMove(string z, string ap, bool aq)
        {
            V();

            fkl.Tb();

            X("from_path", z);
            X("to_path", ap);
            Y("autorename", renameIfExists);
            // Copy sends allow_shared_folder from AllowCopySharedFolders, while move sends
            // allow_ownership_transfer from AllowOwnershipTransfers.
            Y(aq ? "allow_shared_folder" : "allow_ownership_transfer", aq ? allowCopySharedFolders : allowOwnershipTransfers);

            fkl.TD();

            SendMessage(aq ? "https://api.dropboxapi.com/2/files/copy_v2" :
                    "https://api.dropboxapi.com/2/files/move_v2", 2, fkl.k());
        }

        private void RunDownload(string z, bool ap)
        {
            TextBuilder2 aq = new TextBuilder2();
            TextBuilder2 be = new TextBuilder2();

            try
            {
                PrepareResume(ap);

                // A resumed download asks only for the remaining bytes. StartByte 1000 gives
                // "Range: bytes=1000-".
                // The header text from before the Range line is kept and restored in the
                // finally block.
                be.V(Bx());
                if (StartByte > 0)
                {
                    aq.V(Bx());

                    if (aq.S() > 0  && !aq.yc("\r\n"))
                        aq.R("\r\n");

                    aq.R("Range: bytes=");
                    aq.A(StartByte);
                    aq.R("-\r\n");

                    dnu(aq.b());
                }
                // Content-Type is dropped for this request only, since downloads send their
                // argument through the arg value and no body.
                skipContentType = true;

                StartTransfer(ap);
                DispatchMessage(z, 2, "", false);
            }
            finally
            {
                dnu(be.b());

                CleanupTransfer();
            }

            // Runs after the headers are restored, so a failed transfer throws before anything is
            // written to contentData.
            CompleteDownload(contentData, ap);
        }

        /// <summary>
        /// Linear search of metadataEntries. The first entry with any of the three compared values
        /// equal to z is returned; an empty z returns null without scanning.
        /// </summary>
        private FileMetadata FindCachedMetadata(string z)
        {
            int ap;
            FileMetadata aq;

            if (((CryptoSettings)this).W(z) == 0)
                return null;

            for (ap = 0 ; ap < metadataEntries.Count; ap++)
            {
                aq = (FileMetadata)metadataEntries[ap];

                if (D(z, aq.m()) == 0 || I(z, aq.Z()) == 0 || D(z, aq.Sf()) == 0)
                    return aq;
            }

            return null;
        }

        /// <summary>
        /// Prefers an earlier list or metadata result, which saves a get_metadata call in
        /// DownloadResource.
        /// </summary>
        private void GetMetadataCached(string z, FileMetadata ap)
        {
            FileMetadata aq = FindCachedMetadata(z);

            if (aq != null)

                ap.uD(aq);
            else
                FetchMetadata(z, ap);
        }

        /// <summary>
        /// Parses z with the source pattern ap and formats it in UTC with aq. When any of the three
        /// is empty, z is returned as it is.
        /// </summary>
        private string ConvertDate(string z, string ap, string aq)
        {
            DateTimeValue be;
            string bf;

            if (((CryptoSettings)this).W(z) == 0 || ((CryptoSettings)this).W(ap) == 0 || ((CryptoSettings)this).W(aq) == 0)

                bf = z;
            else
            {
                be = new DateTimeValue(z, ap);

                bf = be.FormatUtc(aq);
            }

            return bf;
        }

        /// <summary>
        /// basic maps to 0, pro to 1, and any other tag to 2.
        /// </summary>
        private int ParseAccountType(string z)
        {
            int ap;

            if (D(z, "basic") == 0)

                ap = 0;

            else if (D(z, "pro") == 0)
                ap = 1;
            else
                ap = 2;

            return ap;
        }

        /// <summary>
        /// Unknown tags map to 4. VisibilityToString maps 4 back to shared_folder_only, so an
        /// unrecognised tag is not preserved on the way back.
        /// </summary>
        private int ParseVisibility(string z)
        {
            int ap;

            if (D(z, "public") == 0)

                ap = 0;

            else if (D(z, "team_only") == 0)
                ap = 1;

            else if (D(z, "password") == 0)
                ap = 2;

            else if (D(z, "team_and_password") == 0)
                ap = 3;
            else
                ap = 4;

            return ap;
        }

        private void VisibilityToString(int z, TextBuilder2 ap)
        {
            switch (z)
            {
                case 1:
                    ap.V("team_only");
                    break;
                case 2:
                    ap.V("password");
                    break;
                case 3:
                    ap.V("team_and_password");
                    break;
                case 4:
                    ap.V("shared_folder_only");
                    break;
                default:
                    ap.V("public");
                    break;
            }
        }

        /// <summary>
        /// Only 1 (path) and 2 (id) are valid here. ListEntries replaces 0 before calling, so error
        /// 508 marks a value outside that mapping.
        /// </summary>
        private void RevisionsModeToString(int z, TextBuilder2 ap)
        {
            if (z == 1)

                ap.V("path");

            else if (z == 2)
                ap.V("id");
            else
                throw new PgpException(508, "Invalid list revisions mode.");
        }

        private void SearchModeToString(int z, TextBuilder2 ap)
        {
            if (z == 1)

                ap.V("deleted");

            else
                ap.V("active");
        }

        /// <summary>
        /// Always asks the server. include_deleted follows IncludeDeleted, so deleted resources can
        /// be resolved when it is on.
        /// </summary>
        protected internal void FetchMetadata(string z, FileMetadata ap)
        {
            V();

            fkl.Tb();

            X("path", z);
            Y("include_deleted", includeDeleted);

            fkl.TD();

            SendMessage("https://api.dropboxapi.com/2/files/get_metadata", 2, fkl.k());

            ParseMetadata("/json", ap);
        }

        private void ThumbnailFormatToString(int z, TextBuilder2 ap)
        {
            if (z == 1)

                ap.V("png");
            else
                ap.V("jpeg");
        }

        private void ThumbnailModeToString(int z, TextBuilder2 ap)
        {
            switch (z)
            {
                case 1:
                    ap.V("bestfit");
                    break;
                case 2:
                    ap.V("fitone_bestfit");
                    break;
                default:
                    ap.V("strict");
                    break;
            }
        }

        /// <summary>
        /// Value 1 has no case and falls to the default w64h64, which is also the ResetFields
        /// default.
        /// </summary>
        private void ThumbnailSizeToString(int z, TextBuilder2 ap)
        {
            switch(z)
            {
                case 0:
                    ap.V("w32h32");
                    break;
                case 2:
                    ap.V("w128h128");
                    break;
                case 3:
                    ap.V("w256h256");
                    break;
                case 4:
                    ap.V("w480h320");
                    break;
                case 5:
                    ap.V("w640h480");
                    break;
                case 6:
                    ap.V("w960h640");
                    break;
                case 7:
                    ap.V("w1024h768");
                    break;
                case 8:
                    ap.V("w2048h1536");
                    break;
                default:
                    ap.V("w64h64");
                    break;
            }
        }

        /// <summary>
        /// An empty string counts as valid (the root). Otherwise the path needs more than one
        /// character, a leading "/" and no "id:" anywhere, so "/" alone and "/a/id:x" are both
        /// rejected.
        /// </summary>
        private bool IsValidPath(string z)
        {
            int ap = ((CryptoSettings)this).W(z);
            bool aq = ap == 0 || (ap > 1 && I("/", z, 1) == 0 && !z.Contains("id:"));

            return aq;
        }

        /// <summary>
        /// Requires the id: prefix and a '/' at index 4 or later. For "id:abc/x" the slash is at 6,
        /// which passes; "id:abc" has no slash and fails.
        /// </summary>
        private bool IsIdWithPath(string z)
        {
            bool ap = ((CryptoSettings)this).W(z) > 6 && I("id:", z, 3) == 0 && z.IndexOf('/', 4) >= 4;

            return ap;
        }

        /// <summary>
        /// The id: prefix with no '/' at all, such as "id:abc". Any slash makes this false, even
        /// inside the id part.
        /// </summary>
        private bool IsIdOnly(string z)
        {
            bool ap = ((CryptoSettings)this).W(z) > 3 && I("id:", z, 3) == 0 && z.IndexOf('/') == -1;

            return ap;
        }

        /// <summary>
        /// Only the prefix and a length over four are checked, so "rev:" alone is rejected and
        /// "rev:x" passes.
        /// </summary>
        private bool IsRevision(string z)
        {
            bool ap = ((CryptoSettings)this).W(z) > 4 && I("rev:", z, 4) == 0;

            return ap;
        }

        /// <summary>
        /// z picks the request: 0 list folder, 1 continue from folderCursor, 2 list revisions, 3
        /// search. ap is the normalised path and aq the search query. bg records whether a
        /// continuation cursor was used, which controls result accumulation.
        /// </summary>
        private void ListEntries(int z, string ap, string aq)
        {
            TextBuilder2 be = new TextBuilder2();
            TextBuilder2 bf = new TextBuilder2();

            bool bg = false;

            V();

            fkl.Tb();

            switch (z)
            {
                case 0:
                case 1:
                    TextBuilder2 bh = new TextBuilder2();

                    // Kind 1 continues only from folderCursor. Kind 0 uses latestCursor when set
                    // and otherwise nextChangeMarker, but only latestCursor counts as a
                    // continuation for accumulation.
                    if (z == 1)
                    {
                        bg = folderCursor.S() > 0;

                        bh.ym(folderCursor);
                    }
                    else
                    {
                        bg = latestCursor.S() > 0;

                        bh.ym(bg ? latestCursor : nextChangeMarker);
                    }

                    be.V("https://api.dropboxapi.com/2/files/list_folder");

                    // With a cursor the continue endpoint is called with only the cursor. Without
                    // one the full listing options are sent.
                    if (bh.S() > 0)
                    {
                        be.R("/continue");

                        X("cursor", bh.b());
                    }
                    else
                    {
                        X("path", ap);
                        Y("recursive", recurseSubfolders);
                        Y("include_deleted", includeDeleted);
                        Y("include_mounted_folders", includeMounted);

                        if (maxResults > 0)
                            S("limit", maxResults);
                    }
                    break;
                case 2:
                    // Mode 0 is automatic: a bare id such as "id:abc" uses id mode (2), and
                    // anything else uses path mode (1).
                    int bk = listRevisionsMode != 0 ? listRevisionsMode : (IsIdOnly(ap) ? 2 : 1);

                    be.V("https://api.dropboxapi.com/2/files/list_revisions");

                    RevisionsModeToString(bk, bf);

                    X("path", ap);
                    X("mode", bf.b());

                    if (maxRevisionResults > 0)
                        S("limit", maxRevisionResults);

                    break;
                case 3:
                    if (searchCursor.S() > 0)
                    {
                        bg = true;

                        be.V("https://api.dropboxapi.com/2/files/search/continue_v2");

                        X("cursor", searchCursor.b());
                    }
                    else
                    {
                        StringList3 bl = new StringList3();

                        be.V("https://api.dropboxapi.com/2/files/search_v2");

                        X("query", aq);

                        fkl.Z("options");

                        fkl.Tb();

                        A("path", ap, 2);

                        SearchModeToString(searchMode, bf);

                        X("file_status", bf.b());
                        Y("filename_only", filenameOnly);

                        // Categories and extensions are comma-separated strings, each split into
                        // its own list before being written.
                        ReadLinesInto(fileCategories.b(), ",", bl);

                        I("file_categories", bl, 2);
                        
                        ReadLinesInto(fileExtensions.b(), ",", bl);

                        I("file_extensions", bl, 2);

                        if (maxSearchResults > 0)
                            S("max_results", maxSearchResults);

                        fkl.TD();
                    }
                    break;
            }

            fkl.TD();

            SendMessage(be.b(), 2, fkl.k());

            // Earlier entries are kept only when AccumulatePages is on, the previous call was the
            // same kind, and this call continued from a cursor. Anything else starts a fresh list.
            if (!(AccumulatePages && lastListKind == z && bg))
                metadataEntries.Clear();

            ParseEntries();

            // Revisions return no cursor, so only kinds 0, 1 and 3 update paging state.
            if (z != 2)
            {
                bool bm = k("/json/has_more") && base.b();

                switch (z)
                {
                    case 0:
                        // For kind 0, a response with more pages stores its cursor in
                        // latestCursor. The final page's cursor goes to nextChangeMarker, which
                        // then feeds WaitForChanges and later ListFolder calls.
                        SetLatestCursor(bm && k("/json/cursor") ? D() : "");

                        SetNextChangeMarker(!bm && k("/json/cursor") ? D() : "");

                        break;
                    case 1:
                        SetFolderCursor(bm && k("/json/cursor") ? D() : "");

                        break;
                    case 3:
                        SetSearchCursor(bm && k("/json/cursor") ? D() : "");

                        break;
                }
            }


            lastListKind = z;
        }

        /// <summary>
        /// Each field is copied only when its path is present in the JSON, so values missing from
        /// the response keep whatever accountInfo held.
        /// </summary>
        private void ParseAccount(AccountInfo z)
        {
            if (k("/json/country"))

                z.I(D());

            if (k("/json/name/display_name"))

                z.b(D());

            if (k("/json/email"))

                z.Y(D());

            if (k("/json/name/given_name"))

                z.c(D());

            if (k("/json/root_info/home_path"))

                z.m(D());

            if (k("/json/root_info/home_namespace_id"))

                z.S(D());

            if (k("/json/account_id"))

                z.E(D());

            if (k("/json/name/surname"))

                z.O(D());

            if (k("/json/root_info/root_namespace_id"))

                z.q(D());

            if (k("/json/team/id"))

                z.l(D());

            if (k("/json/team_member_id"))

                z.t(D());

            if (k("/json/team/name"))

                z.J(D());

            if (k("/json/account_type/.tag"))

                z.xb(ParseAccountType(D()));
        }

        /// <summary>
        /// Individual accounts take the allocation directly. Team accounts record team allocation
        /// and usage and the user's share within the team. When z.UB() is zero, the value from
        /// z.Up() is used.
        /// </summary>
        private void ParseSpaceUsage(AccountInfo z)
        {
            if (k("/json/used"))

                z.xY(Z());

            D("/json/allocation/.tag");

            if (D("individual", D()) == 0)
            {
                if (k("/json/allocation/allocated"))

                    z.xI(Z());
            }
            else
            {
                if (k("/json/allocation/allocated"))

                    z.p(Z());

                if (k("/json/allocation/used"))

                    z.H(Z());

                if (k("/json/allocation/user_within_team_space_allocated"))

                    z.xI(Z());

                if (z.UB() == 0)

                    z.xI(z.Up());
            }
        }

        /// <summary>
        /// Reads either search matches or folder entries, using 1-based indices: the first item is
        /// at /json/matches/[1]/metadata/metadata or /json/entries/[1]. An is_deleted flag on the
        /// response marks every parsed entry.
        /// </summary>
        private void ParseEntries()
        {
            TextBuilder2 z = new TextBuilder2();
            bool ap = k("/json/is_deleted") && base.b(), aq = k("/json/matches");
            int be, bf;
            FileMetadata bg;

            if (!aq)
                D("/json/entries");

            be = E();

            for (bf = 1; (bf <= be); bf++)
            {
                bg = new FileMetadata();

                z.Y(aq ? "/json/matches/[%d]/metadata/metadata" : "/json/entries/[%d]", bf);

                ParseMetadata(z.b(), bg);

                if (ap)
                    bg.D(true);

                metadataEntries.Add(bg);

                // Each entry is reported to the notifier as it is parsed, before the next one is
                // read.
                NotifyDetail(bg.m(), bg.H(), bg.Z(), bg.Se(), bg.A(), bg.SI(), bg.I(), bg.Sf(), bg.X(), bg.b());
            }
        }

        /// <summary>
        /// The .tag decides deleted and folder state: a folder sets type 1, and anything else,
        /// including a missing tag, sets 0. Returns early when ap.b() is true, and folders skip the
        /// file-only fields.
        /// </summary>
        private void ParseMetadata(string z, FileMetadata ap)
        {
            TextBuilder2 aq = new TextBuilder2();
            bool be = true;

            if (J(z, "/.tag"))
            {
                aq.V(D());

                ap.D(aq.yR("deleted"));

                be = !aq.yR("folder");
            }

            ap.uA(be ? 0 : 1);

            if (J(z, "/name"))

                ap.p(D());

            if (J(z, "/path_lower"))

                ap.G(D());

            if (ap.b())
                return;

            if (J(z, "/id"))

                ap.I(D());

            // Permission codes: 0 by default, 1 read_only, 2 traverse_only, 3 no_access. Traverse
            // and no-access apply only to folders and are tested before read_only.
            ap.c(0);

            if (J(z, "/sharing_info"))
            {
                if (!be && J(z, "/sharing_info/traverse_only") && base.b())

                    ap.c(2);

                else if (!be && J(z, "/sharing_info/no_access") && base.b())

                    ap.c(3);

                else if (J(z, "/sharing_info/read_only") && base.b())

                    ap.c(1);

                if (!be && J(z, "/sharing_info/shared_folder_id"))

                    ap.Z(D());

                if (J(z, "/sharing_info/parent_shared_folder_id"))

                    ap.k(D());
            }

            if (!be)
                return;

            if (J(z, "/client_modified"))

                ap.A(ConvertDate(D(), "yyyy-MM-ddTHH:mm:ssZ", dateFormat.b()));

            if (J(z, "/export_info/export_as"))

                ap.Y(D());

            if (J(z, "/content_hash"))

                ap.E(D());

            if (J(z, "/server_modified"))

                ap.N(ConvertDate(D(), "yyyy-MM-ddTHH:mm:ssZ", dateFormat.b()));

            // The revision is stored with a "rev:" prefix, so the value can be passed straight to
            // SetIfRevision, which checks for that prefix. An empty rev leaves the length at 4 and
            // is skipped.
            if (J(z, "/rev"))
            {
                aq.V("rev:");
                aq.R(D());

                if (aq.S() > 4)

                    ap.S(aq.b());
            }

            if (J(z, "/size"))

                ap.uc(Z());
        }

        /// <summary>
        /// Appends to sharedLinks rather than replacing it; ListSharedLinks decides beforehand
        /// whether to clear the list.
        /// </summary>
        private void ParseSharedLinks()
        {
            TextBuilder2 z = new TextBuilder2();

            D("/json/links");

            int ap = E();

            for (int aq = 1; (aq <= ap); aq++)
            {
                SharedLinkMetadata be = new SharedLinkMetadata();

                z.Y("/json/links/[%d]", aq);

                ParseSharedLink(z.b(), be);

                sharedLinks.Add(be);

                NotifySummary(be.J(), be.k(), be.p(), be.c(), be.O(), be.A(), be.N());
            }
        }

        private void ParseSharedLink(string z, SharedLinkMetadata ap)
        {
            // A link without .tag raises error 600. A tag of file sets 0, and any other tag sets
            // 1.
            if (!J(z, "/.tag"))

                throw new PgpException(600, "Cannot parse shared link.");

            ap.Y(D("file", D()) == 0 ? 0 : 1);

            if (J(z, "/link_permissions/can_revoke"))

                ap.D(base.b());

            if (J(z, "/expires"))

                ap.I(D());

            if (J(z, "/id"))

                ap.A(D());

            if (J(z, "/name"))

                ap.b(D());

            if (J(z, "/path_lower"))

                ap.U(D());

            if (J(z, "/url"))

                ap.N(D());

            if (J(z, "/link_permissions/resolved_visibility/.tag"))

                ap.J(ParseVisibility(D()));
        }

        /// <summary>
        /// Only id-with-path values are changed. The id portion is cut out, its metadata is
        /// fetched, and that id text in z is replaced with a value from the metadata. Other values
        /// pass through unchanged.
        /// </summary>
        private void ResolveIdPath(TextBuilder2 z)
        {
            TextBuilder2 ap;
            FileMetadata aq;

            if (!IsIdWithPath(z.b()))
                return;

            ap = new TextBuilder2();
            aq = new FileMetadata();

            ap.V(z.b());
            ap.X(0, ap.yX('/'));

            FetchMetadata(ap.b(), aq);

            z.A(ap.b(), aq.Z());
        }

        private void UploadCore(string z, string ap)
        {
            TextBuilder2 aq;
            bool be;
            long bf;
            TextBuilder2 bg, bh;
            int bk;
            TextBuilder2 bl;

            // Resuming a fragmented upload from a non-zero StartByte needs the earlier session id.
            if (isTransferring && StartByte > 0 && uploadSessionId.S() == 0)
                throw new PgpException(609, "UploadSessionId must be set before attempting to resume an upload.");

            CheckLocalFileReadable();

            aq = new TextBuilder2();

            be = false;

            bf = GetRemainingLength(contentData);

            // With encryption on, the content is first written to a temporary file, its length
            // becomes the upload length, and the file is deleted in the finally block.
            if ((bf > 0 || UploadStream != null) && IsEncryptionEnabled())
            {
                ReadTempFile(aq);

                this.TransformFile(aq.b(), true, contentData, UploadStream);

                be = true;

                bf = GetLocalFileLength(aq.b());
            }

            bg = new TextBuilder2();
            bh = new TextBuilder2();

            bk = Ig();

            try
            {
                // The content type, headers and the Ig() value are saved before the upload and put
                // back in the finally block, along with the log setting and the request state.
                bg.V(Bv());
                bh.V(Bx());

                ClearLogs();

                this.dnn("application/octet-stream");

                SuppressLog = true;

                bl = new TextBuilder2();

                // Fragmented uploads send the chunks through TransferFragments, which calls
                // OnFragmentReceived. They then finish with an arg that holds the session id and
                // the total length as offset, and clear the session id once the finish succeeds.
                if (bf > 0 && isTransferring)
                {
                    Ri(0);

                    TransferFragments(bf, contentData, aq.b());

                    BuildUploadArg(z, ap, bf, bl);

                    this.AddExtraHeader("arg", bl.b());

                    SendMessage("https://content.dropboxapi.com/2/files/upload_session/finish", 2, "");

                   uploadSessionId.c();
                }
                else
                {
                    BuildUploadArg(z, ap, bf, bl);

                    this.AddExtraHeader("arg", bl.b());

                    UploadSimple(bf,aq.b());
                }
            }
            finally
            {
                if (be)
                    DeleteLocalFile(aq.b());

                this.dnn(bg.b());
                dnu(bh.b());

                Ri(bk);

                SuppressLog = false;

                ResetState();
            }
        }

        /// <summary>
        /// Progress is reported around the send. When OpenUploadSource is true the bytes in
        /// contentData are sent; otherwise the message is sent with an empty body.
        /// </summary>
        private void UploadSimple(long z, string ap)
        {
            try
            {
                BeginProgress(z);

                bool aq = OpenUploadSource(ap);

                if (aq)

                    this.SendRequest("https://content.dropboxapi.com/2/files/upload",
                        2, contentData.c(), contentData.J(), true);
                else
                    SendMessage("https://content.dropboxapi.com/2/files/upload", 2, "");
            }
            finally
            {
                EndProgress();
            }
        }

        /// <summary>
        /// The first fragment starts a session and stores its id. Each later fragment is appended
        /// with the current StartByte as offset. With 4 MiB chunks, the second append is sent with
        /// offset 4194304.
        /// </summary>
        protected internal override void OnFragmentReceived(ByteBuffer3 z, long ap)
        {
            bool aq = uploadSessionId.S() == 0;
            TextBuilder2 be;

            if (!aq)
            {
                be = new TextBuilder2();

                be.Y(
"{\"cursor\":{\"session_id\":\"%s\",\"offset\":%lld}}",
uploadSessionId.b(), StartByte);

                this.AddExtraHeader("arg", be.b());
            }

            this.SendRequest(aq ? "https://content.dropboxapi.com/2/files/upload_session/start" :
                "https://content.dropboxapi.com/2/files/upload_session/append_v2",
                2, z.c(), z.J(), aq);

            if (aq)
            {
                // Error 600 is raised if no session id comes back, because every later append and
                // the finish need it.
                if (!k("/json/session_id"))

                    throw new PgpException(600, "Failed to create upload session.");

                uploadSessionId.V(D());
            }

            StartByte += z.J();
        }

        /// <summary>
        /// Rebuilds the URL from z. Custom headers and any query-string pairs on z are added to
        /// ExtraHeaders, and every ExtraHeaders pair is then appended as an encoded query
        /// parameter, the first after '?' and the rest after '&amp;'.
        /// </summary>
        private void BuildUrl(string z, TextBuilder2 ap)
        {
            ap.V(z);
            ap.E();
            int aq;
            NameValuePair be;
            int bf;
            StringList3 bg;
            TextBuilder2 bh, bk;
            int bl;

            if (skipParameters)
                return;

            for (aq = 0; aq < customHeaders.Count; aq++)
            {
                be = (NameValuePair)customHeaders[aq];

                this.AddExtraHeader(be.D(), be.I());
            }

            bf = ap.yX('?');

            if (bf > -1)
            {
                bg = new StringList3();
                this.ReadLinesInto(ap.RU(bf + 1), "&", bg);
                ap.X(0, bf);

                bh = new TextBuilder2();
                bk = new TextBuilder2();

                for (aq = 0; aq < bg.X(); aq++)
                {
                    bh.V(bg.c(aq));

                    bl = bh.yX('=');

                    // A pair with no '=' or with '=' as its last character gets an empty value
                    // ("b" or "b=" gives b with no value). A pair starting with '=' has no name
                    // and is skipped.
                    if (bl < 0 || bl >= bh.S() - 1)

                        bk.c();

                    else if (bl > 0)
                    {
                        bk.V(bh.RU(bl + 1));
                        bh.X(0, bl);
                    }
                    else
                        continue;

                     this.AddExtraHeader(bh.b(), bk.b());
                }
            }

            for (aq = 0; aq < ExtraHeaders.Count; aq++)
            {
                be = (NameValuePair)ExtraHeaders[aq];

                ap.t(aq > 0 ? '&' : '?');
                ap.Rg(be.D());
                ap.t('=');
                ap.Rg(be.I());
            }
        }

        /// <summary>
        /// be &lt; 0 means send the whole array. A token is obtained from the OAuth helper when it
        /// is active, not skipped for this request, and no caller token is set. Every header, token
        /// and content-type change made here is undone in the finally block.
        /// </summary>
        protected internal override void SendRequest(string z, int ap, byte[] aq, int be, bool bf)
        {
            TextBuilder2 bg, bh, bk, bl, bm;

            if (be < 0)
                be = aq.Length;

            if (oauth.b() && !skipAuthorization && accessToken.S() == 0)
            {
                if (oauth.X())
                    oauth.J(false);

                base.SetAccessToken(oauth.A());
            }

            bg = new TextBuilder2();
            bh = new TextBuilder2();
            bk = new TextBuilder2();
            bl = new TextBuilder2();
            bm = new TextBuilder2();

            try
            {
                // The current token is set aside and cleared for this request, which is how the
                // long-poll is sent without one.
                if (skipAuthorization)
                {
                    bk.V(base.GetAccessToken());

                    base.SetAccessToken("");
                }

                if (skipContentType)
                {
                    bl.V(Bv());

                    this.dnn("");
                }

                bh.V(Bx());
                bm.V(Bx());

                // A Path-Root header is added unless one is already present: rootPath selects
                // root, else namespacePath selects namespace_id, else home.
                if (addPathHeaders && !bh.yt("Dropbox-API-Path-Root:"))
                {
                    bm.V(Bx());

                    if (bh.S() > 0 && !bh.yc("\r\n"))
                        bh.R("\r\n");

                    if (rootPath.S() > 0)
                        bh.m("Dropbox-API-Path-Root: {\".tag\": \"root\", \"root\": \"%s\"}", rootPath.b());
                    else if (namespacePath.S() > 0)
                        bh.m("Dropbox-API-Path-Root: {\".tag\": \"namespace_id\", \"namespace_id\": \"%s\"}", namespacePath.b());
                    else
                        bh.R("Dropbox-API-Path-Root: {\".tag\": \"home\"}");

                    dnu(bh.b());
                }
                if (selectTeamUser.S() > 0 && !bh.yt("Dropbox-API-Select-User:"))
                {
                    bh.V(Bx());

                    if (bh.S() > 0 && !bh.yc("\r\n"))
                        bh.R("\r\n");

                    bh.m("Dropbox-API-Select-User: %s", selectTeamUser.b());

                    dnu(bh.b());
                }
                
                BuildUrl(z,bg);

                Nd(bg.b());

                A(aq, 0, be);

                this.ExecuteRequest(ap, bf);
            }
            finally
            {
                if (bk.S() > 0)

                    base.SetAccessToken(bk.b());

                if (bl.S() > 0)

                    this.dnn(bl.b());

                dnu(bm.b());

                // Logs are cleared after each request unless a caller has suppressed logging to
                // cover several requests, as FetchAccountInfo and UploadCore do.
                if (!SuppressLog)
                    ClearLogs();

                LogTransaction();
                ResetState();
            }
        }

        protected internal override void ResetState()
        {
            skipAuthorization = false;
            skipContentType = false;
            skipParameters = false;

            base.ResetState();
        }

        /// <summary>
        /// Builds "Server Error [tag]" followed by user_message, or else error_summary. A reported
        /// root namespace id is stored in rootPath so that later Path-Root headers use it. It
        /// always throws: 603 for invalid or expired tokens, and 600 for anything else.
        /// </summary>
        protected internal override void HandleErrorResponse(TextBuilder2 z)
        {
            TextBuilder2 ap = new TextBuilder2();

            base.l();

            try
            {
                base.C.I(z.b());

                base.C.Tm();

                base.C.O("/json/error/.tag");

                ap.Y("Server Error [%s]", D());

                if (k("/json/user_message"))

                    ap.m(": %s", D()); 


                else if (k("/json/error_summary"))
                {
                    ap.m(": %s", D());

                    ap.yN('.');
                }

                if (k("/json/error/invalid_root/root_namespace_id"))

                    rootPath.V(D());
            }
            catch (System.Exception)
            {
                ap.V("Unable to parse the response error from the received data.");
            }

            if (ap.yt("invalid_access_token") || ap.yt("expired_access_token"))

                throw new PgpException(603, ap.b() );

            throw new PgpException(600, ap.b());
        }

        public override void OnFragmentProgress(int z, int ap, bool[] aq)
        {
            if (notifier != null)
                notifier.NotifyCounters(z, ap, aq);
        }

        /// <summary>
        /// Interface calls go back through OnFragmentProgress to the notifier supplied at
        /// construction, not to this instance's own handlers.
        /// </summary>
        void IAuditNotifier.NotifyCounters(int z, int ap, bool[] aq)
        {
            OnFragmentProgress(z, ap, aq);
        }

        /// <summary>
        /// Forwarders to the constructor's notifier; they do nothing when the constructor argument
        /// did not implement IAuditNotifier.
        /// </summary>
        public void NotifyDetail(string z, string ap, string aq, int be, 
                string bf, long bg, int bh, string bk, string bl, bool bm)
        {
            if (notifier != null)
                notifier.NotifyDetail(z, ap, aq, be, bf, bg, bh, bk, bl, bm);
        }

        public void NotifySummary(string z, string ap, string aq, string be, 
                int bf, int bg, string bh)
        {
            if (notifier != null)
                notifier.NotifySummary(z, ap, aq, be, bf, bg, bh);
        }
    }
}
