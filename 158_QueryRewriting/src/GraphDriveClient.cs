/*
 * Runs Microsoft Graph drive and item operations on top of DriveServiceBase: listing drives,
 * children, search results, delta pages and shared items, creating folders and files, uploading,
 * downloading, copying, moving, patching and creating links. Settings live in TextBuffer fields.
 * Each operation builds a relative path through BuildDriveRoot and BuildUrl, writes any JSON body
 * with JsonWriter2, and passes the path, a method code and the body to inherited request helpers.
 * The overridden Kd then completes the URL in BuildRequestUrl and reconciles authorization. Four
 * per-request flags are set just before a call and cleared by Zb when Kd finishes.
 */
using System;
namespace QueryRewriting {
    /// <summary>
    /// Parsed drives and resources are kept in lists and also forwarded through the IEventSink
    /// members, which reach the owner only when the owner itself implements IEventSink.
    /// </summary>
    internal class GraphDriveClient: DriveServiceBase, IEventSink, IApiSession, IDriveConfigurable {
        /// <summary>
        /// Selects the URL that ListDrives builds: 1 lists group drives, 2 lists site drives, and
        /// any other value lists the user's drives; SetListDrivesScope limits it to 0 through 2.
        /// </summary>
        private int listDrivesScope;
        private bool listSharedResources;
        /// <summary>
        /// A value of -1 adds no $top option; values from 1 to 1000 add $top, but only on a first
        /// page, because continuation links are requested without extra query options.
        /// </summary>
        private int maxResults;
        private bool renameIfExists;
        private bool getVersions;
        /// <summary>
        /// When true, GetResource expands the listItem of the item, ParseResource fills listItemId
        /// and the field lists, and PatchItem can then patch list fields instead of drive item
        /// metadata.
        /// </summary>
        protected internal bool expandListItem;
        private OAuthAuthenticator authenticator;
        /// <summary>
        /// decodeQueryValues, omitAuthorization, useAbsoluteUrl and skipQueryOptions apply to one
        /// request only. Kd and BuildRequestUrl read them, and Zb sets all four back to false at
        /// the end of Kd, so callers set them immediately before the request they target.
        /// </summary>
        private bool decodeQueryValues;
        private bool omitAuthorization;
        private bool useAbsoluteUrl;
        private bool skipQueryOptions;
        /// <summary>
        /// Records the list type of the last ListResources call. The starting value -1 matches no
        /// type, so the first listing always clears the resource cache.
        /// </summary>
        private int lastListType;
        /// <summary>
        /// Caches drives from ListDrives and GetDrive; continuation pages may append to it instead
        /// of replacing it (see ListDrives).
        /// </summary>
        private AssertionList drives = new AssertionList();
        /// <summary>
        /// Entries added through OpenWithQuery are written into every request whose query options
        /// are not skipped; InitializeState does not clear this list, so the entries survive Reset.
        /// </summary>
        private AssertionList queryParameters = new AssertionList();
        private AssertionList resources = new AssertionList();
        /// <summary>
        /// Local copy of the value given to VKm. Kd writes it back to the base whenever the base
        /// holds no authorization and the request does not omit it.
        /// </summary>
        private TextBuffer authorization = new TextBuffer();
        /// <summary>
        /// nextLink and deltaLink exclude each other: setting either one to a non-empty value
        /// clears the other.
        /// </summary>
        private TextBuffer nextLink = new TextBuffer();
        private TextBuffer copyResourceId = new TextBuffer();
        private TextBuffer copyPercentage = new TextBuffer();
        private TextBuffer copyStatus = new TextBuffer();
        private TextBuffer copyStatusUrl = new TextBuffer();
        private TextBuffer copyError = new TextBuffer();
        private TextBuffer copyToDrive = new TextBuffer();
        private TextBuffer createLinkScope = new TextBuffer();
        private TextBuffer driveId = new TextBuffer();
        /// <summary>
        /// Continuation link for ListDrives; when set, the next ListDrives call follows it instead
        /// of building a scoped URL.
        /// </summary>
        private TextBuffer pendingDrivesLink = new TextBuffer();
        private TextBuffer graphEndpoint = new TextBuffer();
        private TextBuffer groupId = new TextBuffer();
        private TextBuffer deltaLink = new TextBuffer();
        private TextBuffer relativePath = new TextBuffer();
        private TextBuffer remoteId = new TextBuffer();
        private TextBuffer remotePath = new TextBuffer();
        /// <summary>
        /// Holds upload content for CreateFile and UpdateItem and is the target that
        /// DownloadContent and SendRawRequest pass to L after their requests.
        /// </summary>
        private ByteBuffer fileContent = new ByteBuffer();
        private TextBuffer resourcePageLink = new TextBuffer();
        private TextBuffer resumeUrl = new TextBuffer();
        private TextBuffer searchLink = new TextBuffer();
        private TextBuffer siteId = new TextBuffer();
        private TextBuffer clientCreatedTime = new TextBuffer();
        private TextBuffer clientModifiedTime = new TextBuffer();
        /// <summary>
        /// Filled from expirationDateTime by CreateUploadSession and ParseUploadResponse, and
        /// cleared by AbortUpload.
        /// </summary>
        private TextBuffer uploadExpDate = new TextBuffer();
        private TextBuffer userId = new TextBuffer();
        /// <summary>
        /// Used by BuildUrl only when neither a remote id nor a remote path is given; the relative
        /// path is then appended under the special folder.
        /// </summary>
        private TextBuffer specialFolder = new TextBuffer();
        /// <summary>
        /// Comma-joined version ids gathered by ParseResource when version retrieval is on; read
        /// through the ResourceVersions parameter.
        /// </summary>
        private TextBuffer resourceVersions = new TextBuffer();
        private TextBuffer deleteVersion = new TextBuffer();
        private TextBuffer listItemId = new TextBuffer();
        /// <summary>
        /// listFieldValues is read by PatchItem as alternating name and value entries and is
        /// cleared once a patch body has been built.
        /// </summary>
        protected internal StringList listFieldNames = new StringList();
        protected internal StringList listFieldValues = new StringList();
        private IEventSink eventSink = null;
        /// <summary>
        /// Recomputed by UpdateConflictBehavior before each write that uses it, so its value only
        /// reflects the settings at that moment.
        /// </summary>
        private TextBuffer conflictBehavior = new TextBuffer();

        /// <summary>
        /// The owner doubles as the event sink when it implements IEventSink; otherwise forwarded
        /// events are dropped.
        /// </summary>
        public GraphDriveClient(object owner, object context): base(owner, context) {
            if (owner is IEventSink) {
                eventSink = (IEventSink)owner;
            }

            authenticator = new OAuthAuthenticator(null, context, this);
            // Configures the authenticator with the authorize and token addresses of the
            // common-tenant v2.0 login service and an empty third argument.
            authenticator.h("https://login.microsoftonline.com/common/oauth2/v2.0/authorize", "https://login.microsoftonline.com/common/oauth2/v2.0/token", "");

            // Shared with Reset, so a new client and a reset client start from the same field
            // values.
            this.InitializeState();
        }

        /// <summary>
        /// Restores every setting and cache to its default: copyPercentage "0.0", createLinkScope
        /// "anonymous", the public Graph host as endpoint, maxResults -1 and lastListType -1, with
        /// drives, resources and ekw emptied. queryParameters is left as it is.
        /// </summary>
        private void InitializeState() {
            decodeQueryValues = false;
            omitAuthorization = false;
            useAbsoluteUrl = false;
            skipQueryOptions = false;
            lastListType = -1;
            listDrivesScope = 0;
            listSharedResources = false;
            maxResults = -1;
            renameIfExists = false;
            getVersions = false;
            expandListItem = false;

            // Sets the default content type to JSON; upload paths swap it for an octet-stream type
            // and restore this value afterwards.
            VKJ("application/json");
            uC(1);
            nextLink.v();
            conflictBehavior.v();
            copyResourceId.v();
            copyPercentage.k("0.0");
            copyStatus.v();
            copyStatusUrl.v();
            copyError.v();
            copyToDrive.v();
            createLinkScope.k("anonymous");
            driveId.v();
            drives.Clear();
            pendingDrivesLink.v();
            graphEndpoint.k("https://graph.microsoft.com");
            groupId.v();
            ekw.Clear();
            deltaLink.v();
            relativePath.v();
            remoteId.v();
            remotePath.v();
            resources.Clear();
            fileContent.G();
            resourcePageLink.v();
            resumeUrl.v();
            searchLink.v();
            siteId.v();
            userId.v();
            specialFolder.v();
            clientCreatedTime.v();
            clientModifiedTime.v();
            uploadExpDate.v();
            authorization.v();
            resourceVersions.v();
            deleteVersion.v();
            listFieldNames.B();
            listFieldValues.B();

            // When base.p holds, the authenticator is configured again with the same login
            // addresses the constructor uses.
            if (base.p) {
                authenticator.h("https://login.microsoftonline.com/common/oauth2/v2.0/authorize", "https://login.microsoftonline.com/common/oauth2/v2.0/token", "");
            }
        }

        /// <summary>
        /// Keeps a local copy before passing the value on, so that Kd can put it back into the base
        /// after a request that cleared the base value.
        /// </summary>
        public override void VKm(string value) {
            authorization.k(value);
            base.VKm(value);
        }

        /// <summary>
        /// Returns the local copy, not the base value; Kd reads base.ZQ() directly when it needs to
        /// know what the base currently holds.
        /// </summary>
        public override string ZQ() {
            return authorization.L();
        }

        public string GetNextLink() {
            return nextLink.L();
        }

        /// <summary>
        /// Setting a non-empty next link while a delta link is held clears the delta link.
        /// SetDeltaLink does the reverse. Because each side clears the other with an empty string,
        /// which fails the non-empty check, the two setters never recurse. Example: delta "D" held,
        /// SetNextLink("N") leaves next "N" and delta "".
        /// </summary>
        public void SetNextLink(string value) {
            if (((EmptyArrays)this).A(value) > 0 && ((EmptyArrays)this).A(this.GetDeltaLink()) > 0) {
                SetDeltaLink("");
            }
            nextLink.k(value);
        }

        public string GetCopyResourceId() {
            return copyResourceId.L();
        }

        public string GetCopyPercentage() {
            return copyPercentage.L();
        }

        public string GetCopyStatus() {
            return copyStatus.L();
        }

        public string GetCreateLinkScope() {
            return createLinkScope.L();
        }

        /// <summary>
        /// The value is checked in a scratch buffer after u() is applied, and only that processed
        /// form is stored. A rejected value throws before createLinkScope changes, so a failed call
        /// keeps the previous scope.
        /// </summary>
        public void SetCreateLinkScope(string value) {
            TextBuffer scope = new TextBuffer();
            scope.k(value);
            scope.u();

            if (!(scope.z("anonymous") || scope.z("organization"))) {
                throw new As4Exception(202, "CreateLinkScope must be set to \"anonymous\" or \"organization\".");
            }

            createLinkScope.k(scope.L());
        }

        public string GetDriveId() {
            return driveId.L();
        }

        public void SetDriveId(string value) {
            driveId.k(value);
        }

        public virtual AssertionList GetDriveList() {
            return drives;
        }

        public string GetPendingDrivesLink() {
            return pendingDrivesLink.L();
        }

        public void SetPendingDrivesLink(string value) {
            pendingDrivesLink.k(value);
        }

        public string GetGraphEndpoint() {
            return graphEndpoint.L();
        }

        /// <summary>
        /// An empty value restores the public Graph host. A trailing '/' is cut because
        /// BuildRequestUrl appends "/v1.0" directly; an endpoint ending in '/' would otherwise
        /// produce a double slash before the version segment.
        /// </summary>
        public void SetGraphEndpoint(string value) {
            graphEndpoint.k(value);
            graphEndpoint.o();

            if (graphEndpoint.q() == 0) {
                graphEndpoint.k("https://graph.microsoft.com");
            } else if (graphEndpoint.IA("/")) {
                graphEndpoint.i(0, graphEndpoint.q() - 1);
            }
        }

        public int GetListDrivesScope() {
            return listDrivesScope;
        }

        /// <summary>
        /// Values outside 0 through 2 are rejected before the field changes.
        /// </summary>
        public void SetListDrivesScope(int value) {
            if (!((value >= 0) && (value <= 2))) {
                throw new As4Exception(202, "ListDrivesScope must be set to 0, 1, or 2.");
            }

            listDrivesScope = value;
        }

        public int GetMaxResults() {
            return maxResults;
        }

        /// <summary>
        /// Only -1 (no limit) or 1 through 1000 pass; for example 0 and 1001 both throw, while 1000
        /// is stored.
        /// </summary>
        public void SetMaxResults(int value) {
            if (!((value == -1) || ((value >= 1) && (value <= 1000)))) {
                throw new As4Exception(202, "Valid values for MaxResults are -1 or 1-1000 (inclusive).");
            }

            maxResults = value;
        }

        public string GetDeltaLink() {
            return deltaLink.L();
        }

        /// <summary>
        /// Mirror of SetNextLink: a non-empty delta link clears any held next link, so the next
        /// FetchDeltaPage follows the delta link.
        /// </summary>
        public void SetDeltaLink(string value) {
            if (((EmptyArrays)this).A(value) > 0 && ((EmptyArrays)this).A(this.GetNextLink()) > 0) {
                SetNextLink("");
            }

            deltaLink.k(value);
        }

        public AssertionList GetQueryParameters() {
            return queryParameters;
        }

        /// <summary>
        /// The range text lives in the inherited ekn; DownloadContent adds a Range header when ekn
        /// or ekp is set.
        /// </summary>
        public string GetRange() {
            return ekn.L();
        }

        public void SetRange(string value) {
            ekn.k(value);
        }

        public string GetRemoteId() {
            return remoteId.L();
        }

        public void SetRemoteId(string value) {
            remoteId.k(value);
        }

        public string GetRemotePath() {
            return remotePath.L();
        }

        public void SetRemotePath(string value) {
            remotePath.k(value);
        }

        public bool GetRenameIfExists() {
            return renameIfExists;
        }

        public void SetRenameIfExists(bool value) {
            renameIfExists = value;
        }

        public byte[] GetFileContent() {
            return fileContent.u();
        }

        public void SetFileContent(byte[] value) {
            fileContent.i(value);
        }

        public string GetResourcePageLink() {
            return resourcePageLink.L();
        }

        public void SetResourcePageLink(string value) {
            resourcePageLink.k(value);
        }

        public virtual AssertionList GetResourceList() {
            return resources;
        }

        public string GetResumeUrl() {
            return resumeUrl.L();
        }

        public void SetResumeUrl(string value) {
            resumeUrl.k(value);
        }

        public string GetSearchLink() {
            return searchLink.L();
        }

        public void SetSearchLink(string value) {
            searchLink.k(value);
        }

        public string GetSiteId() {
            return siteId.L();
        }

        public void SetSiteId(string value) {
            siteId.k(value);
        }

        public OAuthSettings GetAuthResult() {
            return authenticator.D();
        }

        public bool GetListSharedResources() {
            return listSharedResources;
        }

        /// <summary>
        /// The flag set here is cleared by Zb after the next request, so it must be set right
        /// before that request.
        /// </summary>
        public void SetUseAbsoluteUrl(bool value) {
            useAbsoluteUrl = value;
        }

        public void SetAppendQueryOptions(bool value) {
            skipQueryOptions = value;
        }

        /// <summary>
        /// Base state is reset first, then this class's fields are reset through InitializeState.
        /// </summary>
        public override void Reset() {
            base.Reset();
            this.InitializeState();
        }

        /// <summary>
        /// Dispatches configuration names in order. Each branch either returns the current value or
        /// stores the supplied one, depending on param.q(). Store branches fall through to the
        /// final empty-string return. Unknown names go to the authenticator when it recognises
        /// them, and otherwise to the base.
        /// </summary>
        protected internal override string GetParameterValue(ConfigReader2 param) {
            if (param.k("ClientCreatedTime")) {
                if (param.q()) {
                    return clientCreatedTime.L();
                }
                clientCreatedTime.k(param.k());
            } else if (param.k("ClientModifiedTime")) {
                if (param.q()) {
                    return clientModifiedTime.L();
                }
                clientModifiedTime.k(param.k());
            } else if (param.k("CopyStatusUrl")) {
                if (param.q()) {
                    return copyStatusUrl.L();
                }
                copyStatusUrl.k(param.k());
            } else if (param.k("CopyToDrive") || param.k("CopyToDocumentLibrary")) {
                if (param.q()) {
                    return copyToDrive.L();
                }
                copyToDrive.k(param.k());
            } else if (param.k("CreateLinkScope")) {
                if (param.q()) {
                    return this.GetCreateLinkScope();
                }
                // Written through SetCreateLinkScope so that the same validation applies as for
                // direct calls.
                SetCreateLinkScope(param.k());
            } else if (param.k("Endpoint") || param.k("URL")) {
                if (param.q()) {
                    return GetGraphEndpoint();
                }
                SetGraphEndpoint(param.k());
            } else if (param.k("GroupId")) {
                if (param.q()) {
                    return groupId.L();
                }
                groupId.k(param.k());
            } else if (param.k("ListDrivesScope")) {
                if (param.q()) {
                    return Convert.ToString(GetListDrivesScope());
                }
                // Goes through SetListDrivesScope, so out-of-range values throw here too;
                // MaxResults below does the same through SetMaxResults.
                SetListDrivesScope(param.E());
            } else if (param.k("ListSharedResources")) {
                if (param.q()) {
                    return (listSharedResources ? "True" : "False");
                }
                listSharedResources = param.W();
            } else if (param.k("MaxResults")) {
                if (param.q()) {
                    return Convert.ToString(this.GetMaxResults());
                }
                SetMaxResults(param.E());
            } else if (param.k("RelativePath")) {
                if (param.q()) {
                    return relativePath.L();
                }
                relativePath.k(param.k());
            } else if (param.k("RenameIfExists")) {
                if (param.q()) {
                    return (GetRenameIfExists() ? "True" : "False");
                }
                SetRenameIfExists(param.W());
            } else if (param.k("ResourceClientCreatedTime") && param.q()) {
                int index = param.o();
                // The index is checked against the cached resource list before indexing, so an
                // empty cache makes every index invalid.
                if (!(index >= 0 && index < GetResourceCount())) {
                    throw new As4Exception(605, "Invalid index.");
                }

                return GetResourceAt(index).Y();
            } else if (param.k("ResourceClientModifiedTime") && param.q()) {
                int index = param.o();
                if (!(index >= 0 && index < GetResourceCount())) {
                    throw new As4Exception(605, "Invalid index.");
                }

                return GetResourceAt(index).r();
            } else if (param.k("SiteId")) {
                if (param.q()) {
                    return siteId.L();
                }
                siteId.k(param.k());
            } else if (param.k("SubSites") && param.q()) {
                TextBuffer result = new TextBuffer();
                ListSubSites(result);
                return result.L();
            } else if (param.k("UploadExpDate")) {
                if (param.q()) {
                    return uploadExpDate.L();
                }
                uploadExpDate.k(param.k());
            } else if (param.k("UsersGroups") && param.q()) {
                TextBuffer result = new TextBuffer();
                ListUserGroups(result);
                return result.L();
            } else if (param.k("Range")) {
                if (param.q()) {
                    return ekn.L();
                }
                ekn.k(param.P());
            } else if (param.k("UserId")) {
                if (param.q()) {
                    return userId.L();
                }
                userId.k(param.P());
            } else if (param.k("SpecialFolders")) {
                if (param.q()) {
                    return specialFolder.L();
                }
                specialFolder.k(param.P());
            } else if (param.k("GetVersions")) {
                if (param.q()) {
                    return (getVersions ? "True" : "False");
                }
                getVersions = param.W();
            } else if (param.k("ResourceVersions") && param.q()) {
                return resourceVersions.L();
            } else if (param.k("DeleteVersion")) {
                if (param.q()) {
                    return deleteVersion.L();
                }
                deleteVersion.k(param.P());
            } else if (authenticator != null && authenticator.B(param)) {
                return authenticator.F(param);
            } else if (param.k("LogLevel")) {
                if (!param.q()) {
                    authenticator.F(param);
                }
                return base.GetParameterValue(param);
            } else {
                return base.GetParameterValue(param);
            }

            return "";
        }

        /// <summary>
        /// Requires a stored resume URL. It sends one request to that URL with method code 6, with
        /// no authorization and no endpoint prefix, then forgets the session: the resume URL, the
        /// expiry and the ekp offset are cleared, so the next upload opens a new session.
        /// </summary>
        public void AbortUpload() {
            hn(resumeUrl.L(), "ResumeURL must be set before calling this method.");

            // The resume URL is already a full URL, so useAbsoluteUrl stops the endpoint prefix.
            // omitAuthorization makes Kd blank the base authorization for this one call.
            // decodeQueryValues makes BuildRequestUrl pass the URL's existing query pairs through
            // s() before re-adding them.
            omitAuthorization = useAbsoluteUrl = decodeQueryValues = true;
            dZ(resumeUrl.L(), 6, "", false);
            resumeUrl.v();
            uploadExpDate.v();
            ekp = 0L;
        }

        /// <summary>
        /// Adds to queryParameters, which BuildRequestUrl applies to every later request whose
        /// query options are not skipped.
        /// </summary>
        public void OpenWithQuery(string name, string value) {
            this.OT(queryParameters, name, value, false);
        }

        /// <summary>
        /// Calls the authenticator with k(true) and installs its t() result as the base
        /// authorization; the local authorization copy is not changed.
        /// </summary>
        public void Authorize() {
            authenticator.k(true);
            base.VKm(authenticator.t());
        }

        /// <summary>
        /// A resource must be selected, and null and empty arguments both count as missing.
        /// Example: CopyItem(null, "") throws 604, while CopyItem("root", null) copies under the
        /// drive root once ResolveRootId replaces "root" with a real id.
        /// </summary>
        public void CopyItem(string parentId, string newName) {
            this.EnsureResourceSelected();
            bool hasTarget = (((newName != null) && (((EmptyArrays)this).A(newName) != 0)) || ((parentId != null) && (((EmptyArrays)this).A(parentId) != 0)));
            if (!hasTarget) {
                throw new As4Exception(604, "At least one of NewName or ParentId must be specified when calling this method.");
            }

            CopyOrMove(parentId, newName, true);
        }

        /// <summary>
        /// No resource selection is required: with no id or path, BuildUrl targets the drive root
        /// or the special folder, and "children" is appended. The conflict behaviour in the body
        /// comes straight from renameIfExists (rename or fail). The new folder id is read from
        /// /json/id of the response.
        /// </summary>
        public string CreateFolder(string folderName) {
            hn(folderName, "FolderName must be specified when calling this method.");

            TextBuffer url = new TextBuffer();
            BuildItemUrl("children", "", url);

            this.UpdateConflictBehavior();
            this.j();
            JsonWriter2.mB();
            JsonWriter2.L("@microsoft.graph.conflictBehavior", (renameIfExists ? "rename" : "fail"), 2);
            JsonWriter2.L("name", folderName, 2);

            // fileSystemInfo is written only when at least one client timestamp is set, and both
            // fields are passed to pT.
            if (clientCreatedTime.q() > 0 || clientModifiedTime.q() > 0) {
                JsonWriter2.F("fileSystemInfo");
                JsonWriter2.mB();
                pT("createdDateTime", clientCreatedTime.L(), 2);
                pT("lastModifiedDateTime", clientModifiedTime.L(), 2);
                JsonWriter2.mq();
            }

            JsonWriter2.L("folder", "{}", 0);
            JsonWriter2.mq();
            this.v(url.L(), 2, JsonWriter2.G());
            this.M("/json/id");
            return E();
        }

        /// <summary>
        /// viewOnly picks a "view" or "edit" link type, and the scope comes from createLinkScope;
        /// the shareable address is read from /json/link/webUrl.
        /// </summary>
        public string CreateLink(bool viewOnly) {
            this.EnsureResourceSelected();

            TextBuffer url = new TextBuffer();
            BuildItemUrl("createLink", "", url);

            this.j();
            JsonWriter2.mB();
            JsonWriter2.L("type", (viewOnly ? "view" : "edit"), 2);
            JsonWriter2.L("scope", createLinkScope.L(), 2);
            JsonWriter2.mq();
            this.v(url.L(), 2, JsonWriter2.G());
            this.M("/json/link/webUrl");
            return E();
        }

        /// <summary>
        /// With a version id set, the request targets that version under the item's versions
        /// collection; with none set, it targets the item's own URL with the same method code.
        /// </summary>
        public void DeleteVersion() {
            this.EnsureResourceSelected();

            TextBuffer url = new TextBuffer();
            BuildItemUrl("", "", url);

            if (deleteVersion.q() > 0) {
                url.B("/versions/");
                url.B(deleteVersion.L());
            }

            this.v(url.L(), 6, "");
        }

        /// <summary>
        /// Item metadata is fetched first so that folders can be rejected and the item size is
        /// known before DownloadContent streams the content.
        /// </summary>
        public void DownloadFile() {
            this.EnsureResourceSelected();

            ResourceItem item = new ResourceItem();
            this.GetChildItem(this.GetRemoteId(), this.GetRemotePath(), relativePath.L(), item);
            if (item.ES() != 0) {
                throw new As4Exception(607, "The currently selected resource is a folder and cannot be downloaded.");
            }

            DownloadContent(item.gz());
        }

        /// <summary>
        /// "latest" is a marker that ListResources turns into a token=latest query. Setting it here
        /// also clears any held delta link, so the request goes to a freshly built delta URL rather
        /// than an old link.
        /// </summary>
        public void SyncToLatest() {
            SetNextLink("latest");
            FetchDeltaPage();
        }

        /// <summary>
        /// Replaces the drive cache with this single drive and raises one drive event for it.
        /// </summary>
        public void GetDrive() {
            TextBuffer url = new TextBuffer();
            DriveInfo drive = new DriveInfo();

            BuildDriveRoot(url);
            this.v(url.L(), 1, "");
            ParseDrive("/json", drive);

            ClearDrives();
            AddDrive(drive);

            this.RaiseDriveEvent(drive.D(), drive.Y(), drive.t(), drive.ie(), drive.j(), drive.G());
        }

        /// <summary>
        /// Replaces the resource cache with the single selected item, fetching versions or the list
        /// item only when getVersions or expandListItem is set, and forwards it as one insert
        /// event.
        /// </summary>
        public void GetResource() {
            this.EnsureResourceSelected();

            ResourceItem item = new ResourceItem();
            GetItemDetails(GetRemoteId(), GetRemotePath(), relativePath.L(), getVersions, expandListItem, item);

            ClearResources();
            AddResource(item);

            this.ForwardInsert(item.gW(), item.gN(), item.gD(), item.D(), item.ES(), item.t(), item.gr(), item.gz(), item.B(), item.M());
        }

        public void FetchDeltaPage() {
            ListResources(0, "");
        }

        /// <summary>
        /// With a pending link, the link is requested as a full URL with no query options.
        /// Otherwise the URL comes from listDrivesScope: group, site or user drives, falling back
        /// to /drives, /sites/root/drives or /me/drives when no id is set.
        /// </summary>
        public void ListDrives() {
            TextBuffer url = new TextBuffer();

            if (pendingDrivesLink.q() > 0) {
                useAbsoluteUrl = true;
                skipQueryOptions = true;
                url.k(pendingDrivesLink.L());
            } else {
                switch (listDrivesScope) {
                    case 1:
                        if (groupId.q() > 0) {
                            url.k("/groups/");
                            url.Ju(groupId.L());
                            url.B("/drives");
                        } else {
                            url.k("/drives");
                        }

                        break;
                    case 2:
                        if (siteId.q() > 0) {
                            url.k("/sites/");
                            url.Ju(siteId.L());
                            url.B("/drives");
                        } else {
                            url.k("/sites/root/drives");
                        }

                        break;

                    default:
                        if (userId.q() > 0) {
                            url.C("/users/%s/drives", userId.L());
                        } else {
                            url.k("/me/drives");
                        }

                        break;
                }

                if (maxResults > 0) {
                    W("$top", maxResults);
                }
            }

            this.v(url.L(), 1, "");

            // When base.H is set and this call followed a pending link, new drives are appended to
            // the earlier pages; in every other case the cache is cleared first.
            if (!(base.H && (pendingDrivesLink.q() != 0))) {
                ClearDrives();
            }

            this.ParseDrives();

            // The next page link, or "" on the last page, so a caller can repeat ListDrives until
            // GetPendingDrivesLink is empty.
            SetPendingDrivesLink(A("/json/@odata.nextLink") ? E() : "");
        }

        /// <summary>
        /// listSharedResources switches from the children listing (type 1) to the shared-with-me
        /// listing (type 3); both continue through resourcePageLink.
        /// </summary>
        public void ListChildren() {
            ListResources((listSharedResources ? 3 : 1), "");
        }

        /// <summary>
        /// A move passes an empty name, and CopyOrMove writes the name field only for copies, so
        /// moving never renames.
        /// </summary>
        public void MoveItem(string parentId) {
            this.EnsureResourceSelected();
            this.XX(parentId, "ParentId must be specified when calling this method.", true);
            CopyOrMove(parentId, "", false);
        }

        /// <summary>
        /// Polls the monitor URL stored by CopyItem as a full URL without authorization. Percentage
        /// is read from percentageComplete, then percentComplete, and otherwise defaults to "0.0".
        /// An error object becomes "code:message" in copyError.
        /// </summary>
        public void PollCopyStatus() {
            hn(copyStatusUrl.L(), "CopyStatusURL must be set before calling this method.");

            omitAuthorization = useAbsoluteUrl = decodeQueryValues = true;
            this.v(copyStatusUrl.L(), 1, "");

            if (!(E("/json/percentageComplete", copyPercentage) || E("/json/percentComplete", copyPercentage))) {
                copyPercentage.k("0.0");
            }

            if (!E("/json/status", copyStatus)) {
                copyStatus.v();
            }

            if (!E("/json/resourceId", copyResourceId)) {
                copyResourceId.v();
            }

            if (h("/json/error")) {
                TextBuffer code = new TextBuffer();
                TextBuffer message = new TextBuffer();

                E("/json/error/code", code);
                E("/json/error/message", message);
                copyError.C("%s:%s", code.L(), message.L());
            }

            // A returned resourceId means the copy exists, so the status is forced to "completed"
            // and the percentage to "100.0" even if the status field was missing. Example: a reply
            // with resourceId "X" and no status gives status "completed", percentage "100.0".
            if (copyResourceId.q() > 0) {
                copyStatus.k("completed");
            }

            if (copyStatus.z("completed")) {
                copyPercentage.k("100.0");
            }
        }

        /// <summary>
        /// Asks the upload URL where to continue; ParseUploadResponse then stores the new expiry
        /// and the next byte offset in ekp.
        /// </summary>
        public void ResumeUpload() {
            hn(resumeUrl.L(), "ResumeURL must be set before calling this method.");

            omitAuthorization = useAbsoluteUrl = decodeQueryValues = true;
            this.v(resumeUrl.L(), 1, "");

            ParseUploadResponse();
        }

        /// <summary>
        /// The query is used only when building a first page; later pages follow searchLink and
        /// ignore it. Example: ListSearch("report") with nothing selected builds the root search
        /// path ending in search(q='report').
        /// </summary>
        public void ListSearch(string query) {
            ListResources(2, query);
        }

        /// <summary>
        /// Method names are converted by B, and only six method codes are accepted. A path that
        /// starts with the configured endpoint is used as a full URL with query-value decoding; any
        /// other path gets a leading '/' if it lacks one and is later prefixed with endpoint and
        /// "/v1.0". Example: "me/drive" becomes "/me/drive".
        /// </summary>
        public void SendRawRequest(string httpMethod, string requestPath, string body) {
            int method = this.B(httpMethod, 1);

            bool valid = ((method == 1) || (method == 3) || (method == 2) || (method == 5) || (method == 7) || (method == 6));
            if (!valid) {
                throw new As4Exception(202, "HttpMethod must be GET, HEAD, POST, PUT, PATCH, or DELETE.");
            }

            if (((EmptyArrays)this).A(requestPath) == 0) {
                throw new As4Exception(202, "RequestPath must not be empty.");
            }

            TextBuffer url = new TextBuffer();

            // The length test comes first so that UZ never compares past the end of a short path.
            if (((EmptyArrays)this).A(requestPath) >= graphEndpoint.q() && UZ(graphEndpoint.L(), requestPath, graphEndpoint.q()) == 0) {
                url.k(requestPath);
                useAbsoluteUrl = true;
                decodeQueryValues = true;
            } else {
                if (requestPath[0] != '/') {
                    url.D('/');
                }

                url.B(requestPath);
            }

            this.j(false, -1L, false);
            dZ(url.L(), method, body, false);
            // The raw response is handed to L with fileContent, so a binary reply ends up in the
            // same buffer that downloads use.
            L(fileContent, false);

            if (W()) {
                TextBuffer response = new TextBuffer();
                sC(response);
                VKZ(response);
            }
        }

        /// <summary>
        /// The selected item must already be in the resource cache from an earlier listing or
        /// GetResource, matched by id, or by path when no id is set. Metadata is patched first. For
        /// a file, the patch response is parsed into a fresh item whose path then drives the
        /// content upload in UploadItem.
        /// </summary>
        public void UpdateItem() {
            this.EnsureResourceSelected();

            ResourceItem item = FindResource(remoteId.L(), remotePath.L());
            if (item == null) {
                TextBuffer message = new TextBuffer();
                message.k("Could not find an item in the Resource");
                message.B("s collection property");
                message.s(" with the specified resource %s.", ((remoteId.q() > 0) ? "id" : "path"));
                throw new As4Exception(604, message.L());
            }

            PatchItem(item);

            if (item.ES() == 0) {
                ResourceItem content = new ResourceItem();
                this.ParseResource("/json", content);
                this.UploadItem(content, false);
            }
        }

        /// <summary>
        /// The item only carries the file name. UploadItem with isNew set creates the file even
        /// when fileContent is empty, and the new id is read from /json/id of the final response.
        /// </summary>
        public string CreateFile(string fileName) {
            hn(fileName, "FileName must be specified when calling this method.");

            ResourceItem item = new ResourceItem();
            item.So(fileName);
            this.UploadItem(item, true);

            this.M("/json/id");
            return E();
        }

        /// <summary>
        /// These cache hooks are virtual, so a subclass can redirect where drives and resources are
        /// stored; every internal add, clear, count and lookup goes through them.
        /// </summary>
        protected internal virtual void AddDrive(DriveInfo drive) {
            drives.Add(drive);
        }

        protected internal virtual void ClearDrives() {
            drives.Clear();
        }

        protected internal virtual void AddResource(ResourceItem item) {
            resources.Add(item);
        }

        protected internal virtual void ClearResources() {
            resources.Clear();
        }

        protected internal virtual int GetResourceCount() {
            return resources.Count;
        }

        protected internal virtual ResourceItem GetResourceAt(int index) {
            return (ResourceItem)resources[index];
        }

        protected internal virtual void RaiseDriveEvent(string id, string name, string owner, int driveType, string description, string state) {
            this.R(id, name, owner, driveType, description, state);
        }

        /// <summary>
        /// Appends a path in Graph colon addressing. Tabs and spaces are handed to Ih, backslashes
        /// become '/', and a ':' is added after the base unless the URL already has one. A slash is
        /// added or dropped so that exactly one joins the parts. Example: "/me/drive/root" plus
        /// "docs\\a.txt" gives "/me/drive/root:/docs/a.txt".
        /// </summary>
        private void AppendPath(string path, TextBuffer url) {
            if (((EmptyArrays)this).A(path) != 0) {
                TextBuffer segment = new TextBuffer();

                segment.k(path);
                segment.Ih("\t ");
                segment.t("\\\\", "/");
                segment.t("\\", "/");

                if (!url.Io(":")) {
                    url.D(':');
                }

                if (url.IA("/") && segment.IW("/")) {
                    segment.h(1);
                } else if (!(url.IA("/") || segment.IW("/"))) {
                    url.D('/');
                }

                url.Ju(segment.L());
            }
        }

        /// <summary>
        /// Chooses the drive by precedence: explicit driveId, then groupId, then siteId, then
        /// userId, and finally the signed-in user's drive.
        /// </summary>
        private void BuildDriveRoot(TextBuffer url) {
            if (driveId.q() > 0) {
                url.k("/drives/");
                url.Ju(driveId.L());
            } else if (groupId.q() > 0) {
                url.k("/groups/");
                url.Ju(groupId.L());
                url.B("/drive");
            } else if (siteId.q() > 0) {
                url.k("/sites/");
                url.Ju(siteId.L());
                url.B("/drive");
            } else if (userId.q() > 0) {
                url.C("/users/%s/drive", userId.L());
            } else {
                url.k("/me/drive");
            }
        }

        /// <summary>
        /// Uses the selected remote id or path, with relativePath as a sub-path under an id or
        /// special folder.
        /// </summary>
        private void BuildItemUrl(string action, string extraPath, TextBuffer url) {
            BuildUrl(action, this.GetRemoteId(), this.GetRemotePath(), relativePath.L(), extraPath, url);
        }

        /// <summary>
        /// Targets an explicit item id or path and ignores relativePath, so items taken from the
        /// cache are addressed exactly.
        /// </summary>
        private void BuildItemUrlFor(string action, string itemId, string itemPath, TextBuffer url) {
            BuildUrl(action, itemId, itemPath, "", "", url);
        }

        /// <summary>
        /// An item id wins over a path, and a path wins over a special folder; the sub-path is
        /// appended under an id or special folder but not under a path. Once colon addressing is
        /// used, the action is placed after a closing ':'. Example: root path "docs/a.txt" with
        /// action "content" gives "/me/drive/root:/docs/a.txt:/content".
        /// </summary>
        private void BuildUrl(string action, string itemId, string itemPath, string subPath, string extraPath, TextBuffer url) {
            BuildDriveRoot(url);

            if (((EmptyArrays)this).A(itemId) > 0) {
                url.B("/items/");
                url.Ju(itemId);
                AppendPath(subPath, url);
            } else if (((EmptyArrays)this).A(itemPath) > 0) {
                url.B("/root");
                AppendPath(itemPath, url);
            } else if (specialFolder.q() > 0) {
                url.s("/special/%s", specialFolder.L());
                AppendPath(subPath, url);
            } else {
                url.B("/root");
            }

            AppendPath(extraPath, url);

            if (((EmptyArrays)this).A(action) > 0) {
                if (url.Io(":")) {
                    if (url.IA("/")) {
                        url.i(0, url.q() - 1);
                    }

                    url.D(':');
                }

                if (!url.IA("/")) {
                    url.D('/');
                }

                url.B(action);
            }
        }

        /// <summary>
        /// Copies use the "copy" action with method code 2 and an asynchronous Prefer header; moves
        /// patch the item itself with code 7. With copyToDrive set, driveId is swapped during
        /// ResolveRootId so that "root" resolves in the target drive, and the finally block
        /// restores it even if that lookup throws.
        /// </summary>
        private void CopyOrMove(string parentId, string newName, bool copy) {
            TextBuffer url = new TextBuffer();
            TextBuffer headers = new TextBuffer();
            TextBuffer savedHeaders = new TextBuffer();
            savedHeaders.k(Zw());
            headers.k(Zw());

            if (copy) {
                // Adds CRLF first so the Prefer header starts on its own line when the existing
                // header text does not end with one.
                if (headers.q() > 0 && !headers.IA("\r\n")) {
                    headers.B("\r\n");
                }

                headers.B("Prefer: respond-async\r\n");
            }

            BuildItemUrl((copy ? "copy" : ""), "", url);
            this.UpdateConflictBehavior();
            this.j();
            JsonWriter2.mB();
            // The value written here comes from UpdateConflictBehavior: rename, then replace when
            // base.K holds, otherwise fail.
            JsonWriter2.L("@microsoft.graph.conflictBehavior", conflictBehavior.L(), 2);

            if (copy) {
                pT("name", newName, 2);
            }

            if (((EmptyArrays)this).A(parentId) > 0) {
                TextBuffer savedDriveId = new TextBuffer();
                TextBuffer parent = new TextBuffer();
                parent.k(parentId);
                JsonWriter2.F("parentReference");
                JsonWriter2.mB();

                if (copy && copyToDrive.q() > 0) {
                    JsonWriter2.L("driveId", copyToDrive.L(), 2);
                    savedDriveId.k(driveId.L());
                    driveId.k(copyToDrive.L());
                }

                try {
                    ResolveRootId(parent);
                } finally {
                    if (copy && copyToDrive.q() > 0) {
                        driveId.k(savedDriveId.L());
                    }
                }

                JsonWriter2.L("id", parent.L(), 2);
                JsonWriter2.mq();
            }

            JsonWriter2.mq();

            // The header text is restored in finally, so the Prefer header never leaks into later
            // requests even when the request throws.
            try {
                VKa(headers.L());
                if (!copy) {
                    this.v(url.L(), 7, JsonWriter2.G());
                } else {
                    this.v(url.L(), 2, JsonWriter2.G());
                }
            } finally {
                VKa(savedHeaders.L());
            }

            // A copy is only started when the server returns a Location monitor address, which is
            // stored for PollCopyStatus; its absence throws 600.
            if (copy) {
                copyStatusUrl.k(this.sX("Location"));
                if (copyStatusUrl.q() == 0) {
                    throw new As4Exception(600, "Server did not return copy status monitor URL.");
                }
            }
        }

        /// <summary>
        /// A Range header is added when a resume offset (ekp) or an explicit range (ekn) is set,
        /// with its value built by sd. Saved headers are restored and Fj runs in finally, and only
        /// after that is the result passed to L with fileContent.
        /// </summary>
        private void DownloadContent(long size) {
            TextBuffer url = new TextBuffer();
            TextBuffer headers = new TextBuffer();
            TextBuffer savedHeaders = new TextBuffer();
            TextBuffer range = new TextBuffer();
            savedHeaders.k(Zw());

            try {
                BuildItemUrl("content", "", url);
                this.sa(true);

                if (ekp > 0L || ekn.q() > 0) {
                    headers.k(Zw());
                    if (headers.q() > 0 && !headers.IA("\r\n")) {
                        headers.B("\r\n");
                    }

                    sd(range);
                    headers.B("Range: ");
                    headers.A(range.M());
                    headers.B("\r\n");
                    VKa(headers.L());
                }

                k(true, size);
                dZ(url.L(), 1, "", false);
            } finally {
                VKa(savedHeaders.L());
                Fj();
            }

            L(fileContent, true);
        }

        /// <summary>
        /// Maps normal to 0, nearing to 1 and critical to 2; any other text, including an empty
        /// one, maps to 3.
        /// </summary>
        private int ParseQuotaState(string state) {
            if (((EmptyArrays)this).C(state, "normal") == 0) {
                return 0;
            }

            if (((EmptyArrays)this).C(state, "nearing") == 0) {
                return 1;
            }

            if (((EmptyArrays)this).C(state, "critical") == 0) {
                return 2;
            }

            return 3;
        }

        /// <summary>
        /// Maps personal to 0 and business to 1; any other drive type maps to 2.
        /// </summary>
        private int ParseDriveType(string driveType) {
            if (((EmptyArrays)this).C(driveType, "personal") == 0) {
                return 0;
            }

            if (((EmptyArrays)this).C(driveType, "business") == 0) {
                return 1;
            }

            return 2;
        }

        /// <summary>
        /// Finds a cached resource, matching the id first when one is given and otherwise the path.
        /// With no id, an empty path can match an item whose path is empty.
        /// </summary>
        private ResourceItem FindResource(string id, string path) {
            bool hasId = (((EmptyArrays)this).A(id) > 0);

            int count = GetResourceCount();
            for (int index = 0; index < count; index++) {
                ResourceItem item = GetResourceAt(index);

                // The first matching entry wins, so duplicate ids or paths later in the cache are
                // never returned.
                if (hasId && ((EmptyArrays)this).C(id, item.gW()) == 0) {
                    return item;
                }

                if (!hasId && ((EmptyArrays)this).C(path, item.gD()) == 0) {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Fetches plain metadata without versions or list item, which is what DownloadFile needs
        /// for the type check and size.
        /// </summary>
        protected internal void GetChildItem(string itemId, string itemPath, string subPath, ResourceItem item) {
            GetItemDetails(itemId, itemPath, subPath, false, false, item);
        }

        protected internal void GetItemDetails(string itemId, string itemPath, string subPath, bool versions, bool withListItem, ResourceItem item) {
            TextBuffer url = new TextBuffer();

            BuildUrl("", itemId, itemPath, subPath, "", url);

            // With versions requested, the URL points at the versions collection, and
            // ParseResource then collects ids from its /value array into resourceVersions.
            if (versions) {
                url.B("/versions");
            }

            if (withListItem) {
                z("expand", "listItem");
            }

            this.v(url.L(), 1, "");
            this.ParseResource("/json", item);
        }

        private void ListSubSites(TextBuffer result) {
            TextBuffer url = new TextBuffer();
            StringList ids = new StringList();

            url.k("/sites");

            if (siteId.q() > 0) {
                url.s("/%s/sites", siteId.L());
            } else {
                z("search", "");
            }

            z("$select", "id");
            this.v(url.L(), 1, "");
            this.M("/json/value");
            int count = this.v();

            // Paging stops on a page with no entries or when no next link is returned; an empty
            // page ends the loop even if a link was present.
            while (count > 0) {
                for (int index = 1; index <= count; index++) {
                    pK("/json/value", index, "/id");
                    ids.j(E());
                }

                if (E("/json/@odata.nextLink", url)) {
                    useAbsoluteUrl = skipQueryOptions = true;
                    this.v(url.L(), 1, "");
                    count = this.v();
                } else {
                    count = 0;
                }
            }

            C(ids, ";", result);
        }

        private void ListUserGroups(TextBuffer result) {
            TextBuffer url = new TextBuffer();
            StringList ids = new StringList();

            if (userId.q() > 0) {
                url.C("/users/%s/memberOf", userId.L());
            } else {
                url.k("/me/memberOf");
            }

            z("$select", "id");
            this.v(url.L(), 1, "");
            this.M("/json/value");
            int count = this.v();

            while (count > 0) {
                for (int index = 1; index <= count; index++) {
                    pK("/json/value", index, "/@odata.type");

                    if (((EmptyArrays)this).C("#microsoft.graph.group", E()) == 0) {
                        pK("/json/value", index, "/id");
                        ids.j(E());
                    }
                }

                if (E("/json/@odata.nextLink", url)) {
                    useAbsoluteUrl = skipQueryOptions = true;
                    this.v(url.L(), 1, "");
                    count = this.v();
                } else {
                    count = 0;
                }
            }

            C(ids, ";", result);
        }

        /// <summary>
        /// listType 0 is delta, 1 children, 2 search and 3 shared-with-me. A stored continuation
        /// link is requested as a full URL without added query options, while a freshly built URL
        /// gets $top when maxResults is set. The reply is parsed into the cache and the next
        /// continuation is stored per type.
        /// </summary>
        private void ListResources(int listType, string query) {
            TextBuffer url = new TextBuffer();
            bool usingLink = true;

            switch (listType) {
                case 0:
                    // The "latest" marker is not a real link: it becomes a token=latest query on a
                    // freshly built delta URL and is cleared so it is not requested as a URL.
                    if (nextLink.IB("latest")) {
                        z("token", "latest");
                        nextLink.v();
                    }

                    if (nextLink.q() > 0) {
                        url.k(nextLink.L());
                    } else if (deltaLink.q() > 0) {
                        url.k(deltaLink.L());
                    } else {
                        BuildItemUrlFor("delta", "", "", url);
                        usingLink = false;
                    }

                    break;
                case 1:
                    if (resourcePageLink.q() > 0) {
                        url.k(resourcePageLink.L());
                    } else {
                        BuildItemUrl("children", "", url);
                        usingLink = false;
                    }

                    break;
                case 3:
                    if (resourcePageLink.q() > 0) {
                        url.k(resourcePageLink.L());
                    } else {
                        if (userId.q() > 0) {
                            url.C("/users/%s/drive/sharedWithMe", userId.L());
                        } else {
                            url.k("/me/drive/sharedWithMe");
                        }

                        usingLink = false;
                    }

                    break;
                case 2:
                    if (searchLink.q() > 0) {
                        url.k(searchLink.L());
                    } else {
                        BuildItemUrl("search", "", url);
                        url.B("(q='");
                        url.Ju(query);
                        url.B("')");
                        usingLink = false;
                    }

                    break;
            }

            if (!usingLink && maxResults > 0) {
                W("$top", maxResults);
            }

            useAbsoluteUrl = usingLink;
            skipQueryOptions = usingLink;
            this.v(url.L(), 1, "");

            // Results are appended only when base.H is set, the same list type ran last, and this
            // call followed a link. Example: two ListChildren calls paging with H set accumulate,
            // while switching to ListSearch clears the cache.
            if (!(base.H && (lastListType == listType) && usingLink)) {
                ClearResources();
            }

            this.ParseResources();

            switch (listType) {
                case 0:
                    // Mid-sequence pages give a next link and an empty delta link;
                    // SetDeltaLink("") then leaves the next link alone. The final page gives an
                    // empty next link and a delta link for later change tracking.
                    SetNextLink(A("/json/@odata.nextLink") ? E() : "");
                    SetDeltaLink(A("/json/@odata.deltaLink") ? E() : "");
                    break;
                case 1:
                case 3:
                    SetResourcePageLink(A("/json/@odata.nextLink") ? E() : "");
                    break;
                case 2:
                    SetSearchLink(A("/json/@odata.nextLink") ? E() : "");
                    break;
            }

            lastListType = listType;
        }

        /// <summary>
        /// Reads each drive at a 1-based index under /json/value, adds it to the cache and raises
        /// its event immediately, so events arrive in response order.
        /// </summary>
        private void ParseDrives() {
            TextBuffer path = new TextBuffer();

            this.M("/json/value");
            int count = this.v();

            for (int index = 1; index <= count; index++) {
                DriveInfo drive = new DriveInfo();

                path.C("/json/value/[%d]", index);
                ParseDrive(path.L(), drive);
                AddDrive(drive);
                this.RaiseDriveEvent(drive.D(), drive.Y(), drive.t(), drive.ie(), drive.j(), drive.G());
            }
        }

        /// <summary>
        /// Only fields present in the reply are set. A group owner's id and name are read after the
        /// user owner's, so they win when both appear.
        /// </summary>
        private void ParseDrive(string path, DriveInfo drive) {
            if (r(path, "/quota/deleted")) {
                drive.r(NN());
            }

            if (r(path, "/description")) {
                drive.u(E());
            }

            if (r(path, "/id")) {
                drive.C(E());
            }

            if (r(path, "/name")) {
                drive.G(E());
            }

            if (r(path, "/owner/user/id")) {
                drive.D(E());
            }

            if (r(path, "/owner/user/displayName")) {
                drive.i(E());
            }

            if (r(path, "/owner/group/id")) {
                drive.D(E());
            }

            if (r(path, "/owner/group/displayName")) {
                drive.i(E());
            }

            if (r(path, "/quota/remaining")) {
                drive.x(NN());
            }

            if (r(path, "/quota/state")) {
                drive.k(ParseQuotaState(E()));
            }

            if (r(path, "/quota/total")) {
                drive.Y(NN());
            }

            if (r(path, "/driveType")) {
                drive.s(ParseDriveType(E()));
            }

            if (r(path, "/quota/used")) {
                drive.N(NN());
            }
        }

        /// <summary>
        /// For the shared listing, item fields sit under remoteItem of each entry, so the parse
        /// path is moved there; each item is cached and forwarded in response order.
        /// </summary>
        private void ParseResources() {
            TextBuffer path = new TextBuffer();

            this.M("/json/value");
            int count = this.v();

            for (int index = 1; index <= count; index++) {
                ResourceItem item = new ResourceItem();

                path.C((listSharedResources ? "/json/value/[%d]/remoteItem" : "/json/value/[%d]"), index);
                this.ParseResource(path.L(), item);
                AddResource(item);
                this.ForwardInsert(item.gW(), item.gN(), item.gD(), item.D(), item.ES(), item.t(), item.gr(), item.gz(), item.B(), item.M());
            }
        }

        private void ParseResource(string path, ResourceItem item) {
            TextBuffer parentPath = new TextBuffer();

            if (r(path, "/folder/childCount")) {
                item.o(NH());
            }

            if (r(path, "/fileSystemInfo/createdDateTime")) {
                item.C(E());
            }

            if (r(path, "/fileSystemInfo/lastModifiedDateTime")) {
                item.q(E());
            }

            if (r(path, "/file/hashes/crc32Hash")) {
                item.F(E());
            }

            if (r(path, "/createdDateTime")) {
                item.k(E());
            }

            // The deleted flag records only whether a deleted facet exists, regardless of its
            // content.
            item.P(r(path, "/deleted"));

            if (r(path, "/description")) {
                item.W(E());
            }

            if (r(path, "/parentReference/driveId")) {
                item.E(E());
            }

            if (r(path, "/eTag")) {
                item.u(E());
            }

            if (r(path, "/id")) {
                item.G(E());
            }

            if (r(path, "/file/mimeType")) {
                item.h(E());
            }

            if (r(path, "/lastModifiedDateTime")) {
                item.z(E());
            }

            if (r(path, "/name")) {
                item.So(E());
            }

            if (r(path, "/parentReference/id")) {
                item.SC(E());
            }

            // The full path is reset first, so an item without parentReference/path ends up with
            // an empty path instead of a stale one.
            item.SF("");

            if (r(path, "/parentReference/path")) {
                parentPath.k(E());
                item.Sq(parentPath.JA(parentPath.Ix(':') + 1));

                if (parentPath.q() > 0) {
                    parentPath.C("%s/%s", item.gM(), item.gN());
                    item.SF(parentPath.L());
                }
            }

            if (r(path, "/file/hashes/quickXorHash")) {
                item.Sk(E());
            }

            if (r(path, "/file/hashes/sha1Hash")) {
                item.SP(E());
            }

            if (r(path, "/size")) {
                item.SW(NN());
            }

            // Entries with a file facet get resource type 0 and all others 1; the code elsewhere
            // treats any non-zero type as a folder.
            item.SE((r(path, "/file") ? 0 : 1));

            if (r(path, "/webUrl")) {
                item.Su(E());
            }

            for (int format = 2; format >= 0; format--) {
                item.r(format);
                if (((EmptyArrays)this).A(item.z()) > 0) {
                    break;
                }
            }

            // Rebuilds resourceVersions as a comma-joined list of the /value entries' ids.
            // Example: versions "1.0" and "2.0" give "1.0,2.0".
            if (getVersions && r(path, "/value")) {
                resourceVersions.v();

                int count = this.v();
                for (int index = 0; index < count; index++) {
                    TextBuffer versionPath = new TextBuffer();

                    versionPath.C("/value/[%d]/id", index + 1);

                    if (r(path, versionPath.L())) {
                        if (resourceVersions.q() > 0) {
                            resourceVersions.B(",");
                        }

                        resourceVersions.B(E());
                    }
                }
            }

            // The list item's id is cleared and then set only when the reply carries /listItem/id,
            // so PatchItem's list-field mode needs a reply that included it.
            if (expandListItem && r(path, "/listItem/fields")) {
                listItemId.v();
                listFieldNames.B();
                listFieldValues.B();

                int count = this.v();
                for (int index = 0; index < count; index++) {
                    listFieldNames.j(((JsonNode)base.B()[index]).M());
                    listFieldNames.j(((JsonNode)base.B()[index]).QY());
                }

                if (r(path, "/listItem/id")) {
                    listItemId.k(E());
                }
            }
        }

        /// <summary>
        /// Keeps the expiry and turns the first nextExpectedRanges entry into the next byte offset
        /// in ekp, using the digits before '-'. Example: "327680-" sets ekp to 327680. An entry
        /// whose dash is missing or comes first throws 600.
        /// </summary>
        private void ParseUploadResponse() {
            TextBuffer range = new TextBuffer();

            X.o("/json/expirationDateTime");
            uploadExpDate.k(X.mP());

            X.o("/json/nextExpectedRanges/[1]");
            range.k(X.mP());

            int dash = range.Ix('-');
            if (dash > 0) {
                range.i(0, dash);
                ekp = range.G();
            } else {
                throw new As4Exception(600, "Could not parse upload response.");
            }
        }

        /// <summary>
        /// Renaming takes precedence over replacing (base.K), and replacing takes precedence over
        /// failing.
        /// </summary>
        private void UpdateConflictBehavior() {
            conflictBehavior.k(renameIfExists ? "rename" : (base.K ? "replace" : "fail"));
        }

        /// <summary>
        /// For a new file the session is opened under the selected location plus the new name, with
        /// the current conflict behaviour. For an existing item it is opened at the item's own path
        /// with "replace" and an If-Match on its eTag when one is present. The session address and
        /// expiry must both come back, or 600 is thrown.
        /// </summary>
        private void CreateUploadSession(ResourceItem item, bool isNew) {
            TextBuffer url = new TextBuffer();
            TextBuffer headers = new TextBuffer();
            TextBuffer savedHeaders = new TextBuffer();

            savedHeaders.k(Zw());
            headers.k(Zw());

            if (headers.q() > 0 && !headers.IA("\r\n")) {
                headers.B("\r\n");
            }

            if (!isNew && (((EmptyArrays)this).A(item.B()) > 0)) {
                headers.s("If-Match: %s\r\n", item.B());
            }

            if (isNew) {
                BuildItemUrl("createUploadSession", item.gN(), url);
            } else {
                BuildItemUrlFor("createUploadSession", "", item.gD(), url);
            }

            this.UpdateConflictBehavior();
            this.j();
            JsonWriter2.mB();
            JsonWriter2.F("item");
            JsonWriter2.mB();
            JsonWriter2.L("@microsoft.graph.conflictBehavior", (isNew ? conflictBehavior.L() : "replace"), 2);

            if (isNew) {
                JsonWriter2.L("name", item.gN(), 2);

                if (clientCreatedTime.q() > 0 || clientModifiedTime.q() > 0) {
                    JsonWriter2.F("fileSystemInfo");
                    JsonWriter2.mB();
                    pT("createdDateTime", clientCreatedTime.L(), 2);
                    pT("lastModifiedDateTime", clientModifiedTime.L(), 2);
                    JsonWriter2.mq();
                }
            }

            JsonWriter2.mq();
            JsonWriter2.mq();

            try {
                VKa(headers.L());
                this.v(url.L(), 2, JsonWriter2.G());
            } finally {
                VKa(savedHeaders.L());
            }

            if (!(E("/json/expirationDateTime", uploadExpDate) && E("/json/uploadUrl", resumeUrl))) {
                throw new As4Exception(600, "Failed to create upload session.");
            }
        }

        /// <summary>
        /// Replaces an id of "root" (as tested by IB) with the drive root's real id through one
        /// extra request; any other id passes through unchanged.
        /// </summary>
        private void ResolveRootId(TextBuffer id) {
            if (id.IB("root")) {
                TextBuffer url = new TextBuffer();

                BuildDriveRoot(url);
                url.B("/root");
                z("$select", "id");
                this.v(url.L(), 1, "");
                this.M("/json/id");
                id.k(E());
            }
        }

        /// <summary>
        /// Only file items are sent, and only when there is content or the file is new. Content may
        /// first go to a temp file when FF() holds. Zero bytes are written directly to the item's
        /// content path; otherwise an upload session is used, in chunks when base.c holds, or in
        /// one request otherwise. The finally block restores content type, headers and mode and
        /// deletes the temp file.
        /// </summary>
        private void UploadItem(ResourceItem item, bool isNew) {
            // Resuming (base.c with a non-zero ekp) needs the earlier session address, because no
            // new session is opened in that case.
            if (base.c && ekp > 0L && resumeUrl.q() == 0) {
                throw new As4Exception(609, "ResumeURL must be set before attempting to resume an upload.");
            }

            Fs();

            TextBuffer tempFile = new TextBuffer();
            bool usedTempFile = false;
            long size = sY(fileContent);

            // An existing file with empty content skips the upload entirely, so UpdateItem then
            // changes only metadata.
            if (item.ES() == 0 && ((size != 0L) || isNew)) {
                if ((size > 0L || eku != null) && FF()) {
                    this.sQ(tempFile);
                    dH(tempFile.L(), true, fileContent, eku);
                    usedTempFile = true;
                    size = sG(tempFile.L());
                }

                TextBuffer savedContentType = new TextBuffer();
                TextBuffer savedHeaders = new TextBuffer();
                int savedMode = Ku();

                try {
                    savedContentType.k(Zl());
                    savedHeaders.k(Zw());

                    FO();
                    // ekx stops Kd from calling FO after each individual request while the upload
                    // runs; the finally block sets it back to false.
                    ekx = true;

                    if (size == 0L) {
                        TextBuffer url = new TextBuffer();

                        BuildItemUrl("content", item.gN(), url);
                        this.UpdateConflictBehavior();
                        z("@microsoft.graph.conflictBehavior", conflictBehavior.L());
                        VKJ("application/octet-stream");

                        try {
                            this.sK(0L);
                            this.v(url.L(), 5, "");
                        } finally {
                            Fg();
                        }
                    } else {
                        // A resumed upload reuses the stored session and continues from ekp
                        // instead of opening a new session.
                        if (!(base.c && ekp > 0L)) {
                            this.CreateUploadSession(item, isNew);
                        }

                        VKJ("application/octet-stream");

                        if (base.c) {
                            uC(0);
                            W(size, fileContent, tempFile.L());
                        } else {
                            this.UploadWhole(size, tempFile.L());
                        }
                    }
                } finally {
                    if (usedTempFile) {
                        sE(tempFile.L());
                    }

                    VKJ(savedContentType.L());
                    VKa(savedHeaders.L());
                    uC(savedMode);
                    ekx = false;
                    Zb();
                }
            }
        }

        /// <summary>
        /// A non-empty remote id or remote path counts as a selection; relativePath alone does not.
        /// </summary>
        private void EnsureResourceSelected() {
            bool selected = (remoteId.q() != 0 || remotePath.q() != 0);
            if (!selected) {
                throw new As4Exception(604, "A resource must be selected using RemoteId or RemotePath before attempting this operation.");
            }
        }

        /// <summary>
        /// Uses list-field mode when expandListItem, siteId, listItemId and pending field values
        /// are all present: the drive's list id is fetched and the fields are patched there.
        /// Otherwise the drive item is patched with If-Match, name, description, parent and client
        /// times. The saved header text is restored in finally.
        /// </summary>
        private void PatchItem(ResourceItem item) {
            TextBuffer url = new TextBuffer();
            TextBuffer headers = new TextBuffer();
            TextBuffer savedHeaders = new TextBuffer();
            TextBuffer parent = new TextBuffer();

            savedHeaders.k(Zw());
            headers.k(Zw());

            if (headers.q() > 0 && !headers.IA("\r\n")) {
                headers.B("\r\n");
            }

            if (expandListItem && siteId.q() > 0 && listItemId.q() > 0 && listFieldValues.k() > 0) {
                BuildDriveRoot(url);
                url.B("?select=id,list&expand=list");
                this.v(url.L(), 1, "");

                TextBuffer listId = new TextBuffer();
                if (r("/json", "/list/id")) {
                    listId.k(E());
                }

                url.C("/sites/%s/lists/%s/items/%s/fields", siteId.L(), listId.L(), listItemId.L());
                this.j();
                JsonWriter2.mB();

                // Steps by two because the list holds name, value pairs. Example: entries Title,
                // A, Status, Done produce the fields Title = "A" and Status = "Done".
                for (int index = 0; index < listFieldValues.k(); index += 2) {
                    JsonWriter2.L(listFieldValues.E(index), listFieldValues.E(index + 1), 2);
                }

                JsonWriter2.mq();
                // Cleared once the body is built, so the same field values are not patched again
                // on the next UpdateItem.
                listFieldValues.B();
            } else {
                if (((EmptyArrays)this).A(item.B()) > 0) {
                    headers.s("If-Match: %s\r\n", item.B());
                }

                BuildItemUrlFor("", item.gW(), item.gD(), url);
                this.UpdateConflictBehavior();
                this.j();
                JsonWriter2.mB();
                JsonWriter2.L("@microsoft.graph.conflictBehavior", conflictBehavior.L(), 2);
                JsonWriter2.L("name", item.gN(), 2);
                pT("description", item.D(), 2);

                // A parent given as "root" is resolved to a real id. Without a parent id, the
                // parent path is sent under the drive root path form instead.
                parent.k(item.gt());
                ResolveRootId(parent);

                if (parent.q() > 0) {
                    JsonWriter2.F("parentReference");
                    JsonWriter2.mB();
                    JsonWriter2.L("id", parent.L(), 2);
                    JsonWriter2.mq();
                } else if (((EmptyArrays)this).A(item.gM()) > 0) {
                    parent.k("/drive/root:");
                    parent.B(item.gM());
                    JsonWriter2.F("parentReference");
                    JsonWriter2.mB();
                    JsonWriter2.L("path", parent.L(), 2);
                    JsonWriter2.mq();
                }

                if (clientCreatedTime.q() > 0 || clientModifiedTime.q() > 0) {
                    JsonWriter2.F("fileSystemInfo");
                    JsonWriter2.mB();
                    pT("createdDateTime", clientCreatedTime.L(), 2);
                    pT("lastModifiedDateTime", clientModifiedTime.L(), 2);
                    JsonWriter2.mq();
                }

                JsonWriter2.mq();
            }

            try {
                VKa(headers.L());
                this.v(url.L(), 7, JsonWriter2.G());
            } finally {
                VKa(savedHeaders.L());
            }

            // The cached item takes the client timestamps that were just sent, so later reads
            // match the patch without another request.
            if (clientCreatedTime.q() > 0) {
                item.C(clientCreatedTime.L());
            }

            if (clientModifiedTime.q() > 0) {
                item.q(clientModifiedTime.L());
            }
        }

        /// <summary>
        /// Sends everything in one request with a Content-Range covering all bytes. Example: size
        /// 10 gives "bytes 0-9/10". It is skipped when the content is held in memory (si) but
        /// fileContent is empty.
        /// </summary>
        private void UploadWhole(long size, string tempFile) {
            SetContentRange(0L, size - 1L, size);

            bool inMemory = this.si(tempFile);
            if (!inMemory || fileContent.D() != 0) {
                try {
                    this.sK(size);
                    omitAuthorization = useAbsoluteUrl = decodeQueryValues = true;

                    if (inMemory) {
                        this.Kd(resumeUrl.L(), 5, fileContent.u(), fileContent.D(), true);
                    } else {
                        this.v(resumeUrl.L(), 5, "");
                    }
                } finally {
                    Fg();
                }
            }
        }

        /// <summary>
        /// Uploads one chunk starting at ekp. Example: ekp 0, a 327680-byte chunk and a total of
        /// 1000000 give "bytes 0-327679/1000000". ekp is then set to the total, and a 202 status
        /// replaces it with the server's next expected offset, so only a final chunk leaves ekp at
        /// the total.
        /// </summary>
        protected internal override void eQ(ByteBuffer chunk, long totalSize) {
            omitAuthorization = useAbsoluteUrl = decodeQueryValues = true;

            SetContentRange(ekp, ekp + chunk.D() - 1L, totalSize);
            Kd(resumeUrl.L(), 5, chunk.u(), chunk.D(), true);

            ekp = totalSize;
            TextBuffer status = new TextBuffer();
            status.k(this.KB());

            if (status.Io("202")) {
                ParseUploadResponse();
            }
        }

        /// <summary>
        /// Builds the header line "Content-Range: bytes start-end/total" with a trailing CRLF and
        /// hands it to VKa.
        /// </summary>
        private void SetContentRange(long start, long end, long total) {
            TextBuffer header = new TextBuffer();

            header.B("Content-Range: bytes ");
            header.P(start);
            header.D('-');
            header.P(end);
            header.D('/');
            header.P(total);
            header.B("\r\n");

            VKa(header.L());
        }

        /// <summary>
        /// Prefixes endpoint and "/v1.0" unless useAbsoluteUrl is set. Unless query options are
        /// skipped, it re-applies queryParameters and splits any query already in the path into
        /// pairs, cutting the URL at '?', and then writes every ekw entry back with '?' and
        /// '&amp;'. A pair with an empty name, such as "=x", is dropped.
        /// </summary>
        private void BuildRequestUrl(string path, TextBuffer url) {
            if (!useAbsoluteUrl) {
                url.k(graphEndpoint.L());
                url.B("/v1.0");
            }

            url.B(path);
            url.k();

            if (!skipQueryOptions) {
                for (int index = 0; index < queryParameters.Count; index++) {
                    QueryParameter param = (QueryParameter)queryParameters[index];
                    z(param.u(), param.A());
                }

                int queryStart = url.Ix('?');
                if (queryStart > -1) {
                    StringList pairs = new StringList();
                    L(url.JA(queryStart + 1), "&", pairs);
                    url.i(0, queryStart);

                    TextBuffer name = new TextBuffer();
                    TextBuffer value = new TextBuffer();

                    for (int index = 0; index < pairs.k(); index++) {
                        name.k(pairs.E(index));

                        int separator = name.Ix('=');
                        if (separator >= 0 && separator < name.q() - 1) {
                            if (separator <= 0) {
                                continue;
                            }

                            value.k(name.JA(separator + 1));
                            name.i(0, separator);
                        } else {
                            value.v();
                        }

                        // With decodeQueryValues set, each name and value from an existing full
                        // URL passes through s(), and through o() as well when StringHelper.XW
                        // accepts the value, before being re-added.
                        if (decodeQueryValues) {
                            name.s();
                            value.s();

                            if (StringHelper.XW(value.M())) {
                                value.o(value.M());
                            }
                        }

                        z(name.L(), value.L());
                    }
                }

                for (int index = 0; index < ekw.Count; index++) {
                    QueryParameter param = (QueryParameter)ekw[index];

                    url.D(index > 0 ? '&' : '?');
                    url.Ju(param.u());
                    url.D('=');
                    url.Ju(param.A());
                }
            }
        }

        /// <summary>
        /// Walks the pairs after '?' and stops at a pair without '=' or with an empty name.
        /// Example: "x?a=1&amp;tempauth=abc" with name "tempauth" returns true on the second pair.
        /// </summary>
        private bool HasQueryParameter(string url, string name) {
            TextBuffer key = new TextBuffer();
            TextBuffer rest = new TextBuffer();

            rest.k(url);

            int position = rest.IF("?");
            if (position < 0) {
                return false;
            }

            rest.h(position + 1);

            while (rest.q() > 0) {
                position = rest.IF("=");
                if (position <= 0) {
                    break;
                }

                key.r(rest.L(), position);
                key.k();

                if (key.z(name)) {
                    return true;
                }

                position = rest.IF("&");
                if (position < 0) {
                    rest.v();
                } else {
                    rest.h(position + 1);
                }
            }

            return false;
        }

        /// <summary>
        /// A negative length means the whole array. Authorization is reconciled before sending: the
        /// local copy is restored when the base lost it, or an authenticator value is installed
        /// when none was given. With omitAuthorization set, the base value is saved, blanked and
        /// restored in finally. Zb in finally ends the per-request flags.
        /// </summary>
        protected internal override void Kd(string path, int method, byte[] data, int length, bool flag) {
            if (length < 0) {
                length = data.Length;
            }

            if (!omitAuthorization && authorization.q() > 0 && base.ZQ().Length == 0) {
                base.VKm(authorization.L());
            }

            // Applies only when no explicit authorization is stored and authenticator.i() holds;
            // k(false) runs first when N() holds, and then t() becomes the base authorization.
            if (authenticator.i() && !omitAuthorization && authorization.q() == 0) {
                if (authenticator.N()) {
                    authenticator.k(false);
                }

                base.VKm(authenticator.t());
            }

            TextBuffer url = new TextBuffer();
            TextBuffer savedAuthorization = new TextBuffer();

            try {
                if (omitAuthorization) {
                    savedAuthorization.k(base.ZQ());
                    base.VKm("");
                }

                BuildRequestUrl(path, url);
                xg(url.L());
                this.j(data, 0, length);
                x(method, flag);
            } finally {
                if (savedAuthorization.q() > 0) {
                    base.VKm(savedAuthorization.L());
                }

                // Skipped while an upload has ekx set, so that UploadItem decides when FO runs.
                if (!ekx) {
                    FO();
                }

                FY();
                Zb();
            }
        }

        /// <summary>
        /// Clears all four per-request flags before the base reset, so none of them carries over to
        /// the next request.
        /// </summary>
        protected internal override void Zb() {
            decodeQueryValues = omitAuthorization = useAbsoluteUrl = skipQueryOptions = false;
            base.Zb();
        }

        /// <summary>
        /// Builds "Server Error [code]: message", or "Server Error: message" when there is no code.
        /// Messages mentioning accessDenied, unauthenticated or Unauthorized throw 603, and all
        /// others 600. An unparsable body gets a fixed text and therefore 600. Example: code
        /// "accessDenied" gives "Server Error [accessDenied]: ..." and 603.
        /// </summary>
        protected internal override void VKH(TextBuffer response) {
            TextBuffer message = new TextBuffer();

            x();

            try {
                this.X.x(response.L());
                this.X.mY();

                message.k("Server Error");
                if (A("/json/error/code")) {
                    message.s(" [%s]: ", E());
                } else {
                    message.B(": ");
                }

                this.X.o("/json/error/message");
                message.B(X.mP());
            } catch (System.Exception) {
                message.k("Unable to parse the response error from the received data.");
            }

            bool denied = (message.Io("accessDenied") || message.Io("unauthenticated") || message.Io("Unauthorized"));
            if (!denied) {
                throw new As4Exception(600, message.L());
            }

            throw new As4Exception(603, message.L());
        }

        /// <summary>
        /// When the URL carries a tempauth query parameter, the base authorization is blanked
        /// before base.el runs; Kd can later restore it from the local copy.
        /// </summary>
        public override void el(string url, bool[] flags) {
            if (HasQueryParameter(url, "tempauth")) {
                base.VKm("");
            }

            base.el(url, flags);
        }

        /// <summary>
        /// Raised for every drive parsed by GetDrive and ParseDrives; nothing happens without an
        /// owner sink.
        /// </summary>
        public void R(string id, string name, string owner, int driveType, string description, string state) {
            if (eventSink != null) {
                eventSink.R(id, name, owner, driveType, description, state);
            }
        }

        public override void ForwardFlags(int first, int second, bool[] flags) {
            if (eventSink != null) {
                eventSink.ForwardFlags(first, second, flags);
            }
        }

        /// <summary>
        /// Virtual so a subclass can intercept each resource the code forwards; by default it
        /// reaches the owner sink only when one exists.
        /// </summary>
        public virtual void ForwardInsert(string id, string name, string path, string description, int resourceType, string created, string modified, long size, string eTag, bool deleted) {
            if (eventSink != null) {
                eventSink.ForwardInsert(id, name, path, description, resourceType, created, modified, size, eTag, deleted);
            }
        }
    }
}
