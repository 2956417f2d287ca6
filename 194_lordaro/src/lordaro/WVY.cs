/*
 * Works with remote files through the Dropbox HTTP API on top of an inherited HTTP and JSON
 * client. Options are held in validated fields, and Af exposes them as named settings. Each file
 * call runs the caller's value through NormalizeResource, writes a JSON argument, and sends it
 * through Lf. Lf adds authorization from the oauth helper, applies the one-shot omit flags, moves
 * query pairs out of the URL, and calls Dw afterwards. Listing and metadata replies are parsed
 * into WWW objects, kept in resources and forwarded to the listener. Uploads either go out as a
 * single request or as a session that uploadSessionId and ems carry across yf calls.
 */
using System;
namespace lordaro 
{
    /// <summary>
    /// Options set here persist across calls until Reset. The omit flags last for one request only,
    /// because Dw clears them after each send.
    /// </summary>
    internal class WVY : WUJ, WAl, VKp, UJ
    {
        /// <summary>
        /// Only read through the AccountHomeNamespace, AccountHomePath and AccountRootNamespace
        /// settings, and cleared by Reset.
        /// </summary>
        private WWV accountInfo = new WWV();
        private bool allowCopySharedFolders;
        private bool allowFolderDownloads;
        private bool allowOwnershipTransfers;
        /// <summary>
        /// Holds any authorization value the caller set explicitly through uK; while its p() is
        /// non-zero, Lf does not ask oauth for one.
        /// </summary>
        private IAK authorization = new IAK();
        /// <summary>
        /// Cursor for continuing a mode 0 listing; W(string) and d(string) keep it from coexisting
        /// with a non-empty changesMarker.
        /// </summary>
        private IAK listMarker = new IAK();
        private IAK createLinkExpiration = new IAK();
        private IAK createLinkPassword = new IAK();
        private IAK dateFormat = new IAK();
        /// <summary>
        /// Accepted values are 0 to 2, enforced by r(int).
        /// </summary>
        private int createLinkVisibility;
        /// <summary>
        /// Picks the Wf endpoint for files: 0 is plain download or export, 1 is thumbnail and 2 is
        /// preview; Reset sets 0.
        /// </summary>
        private int downloadType;
        private IAK ifRevision = new IAK();
        private bool includeDeleted;
        private bool includeMounted;
        /// <summary>
        /// 0 lets ListResources choose the revisions mode from the path; 1 and 2 force path or id.
        /// </summary>
        private int listRevisionsMode;
        /// <summary>
        /// -1 means no limit field is sent; the setters reject 0 and values beyond each endpoint's
        /// maximum.
        /// </summary>
        private int maxResults;
        private int maxRevisionResults;
        private int maxSearchResults;
        private bool muteFileUploads;
        private bool permanentlyDelete;
        /// <summary>
        /// Each entry is passed to sH by name and value in BuildUrl, before any query pairs.
        /// </summary>
        private WKI customHeaders = new WKI();
        /// <summary>
        /// Holds WWW objects parsed from the most recent listing, or from several listings when
        /// pages are appended; FindCachedResource searches it.
        /// </summary>
        private WKI resources = new WKI();
        private WKI sharedLinks = new WKI();
        /// <summary>
        /// Cursor kept after a mode 0 listing has no more pages, and used to start the next mode 0
        /// request from there.
        /// </summary>
        private IAK changesMarker = new IAK();
        private egX uploadData = new egX();
        /// <summary>
        /// Cursor for continuing a mode 1 folder listing; ListResources overwrites it after each
        /// response.
        /// </summary>
        private IAK folderListMarker = new IAK();
        private IAK searchCategories = new IAK();
        private IAK searchExtensions = new IAK();
        /// <summary>
        /// Search cursor; while its p() is positive, a mode 3 listing calls the continue endpoint
        /// instead of starting a new search.
        /// </summary>
        private IAK searchMarker = new IAK();
        private IAK extraOptions = new IAK();
        private bool recurseSubfolders;
        private bool renameIfExists;
        private IAK clientModifiedTime = new IAK();
        private int searchFileStatus;
        /// <summary>
        /// Session id of a resumable upload; yf fills it from the start response, and UploadFile
        /// clears it after finish.
        /// </summary>
        private IAK uploadSessionId = new IAK();
        private bool searchFilenameOnly;
        private int thumbnailFormat;
        private int thumbnailMode;
        private int thumbnailSize;
        private WWU oauth;
        /// <summary>
        /// These three flags affect only the next request: Lf and BuildUrl honour them, and Dw
        /// resets them afterwards.
        /// </summary>
        private bool omitAuthorization;
        private bool omitContentType;
        private bool omitUrlParameters;
        /// <summary>
        /// Mode of the previous ListResources call; -1 after Reset, so the first listing never
        /// appends to resources.
        /// </summary>
        private int lastListMode;
        /// <summary>
        /// Stays null unless the owner implements WAl; BJ, L and w forward events only when it is
        /// set.
        /// </summary>
        private WAl listener = null;

        public WVY(object owner, object settings) : base(owner, settings)
        {
            // An owner that implements WAl becomes the receiver of the progress and resource
            // events this class forwards.
            bool notListener = !(owner is WAl);
            if (!notListener) 
            {
                this.listener = (WAl)owner;
            }
            // The helper gets this instance as its third argument and the same settings object as
            // this class.
            this.oauth = new WWU(null, settings, this);
            // Reset sets the same authorize and token endpoints again, so they also hold after uu.
            this.oauth.I("https://www.dropbox.com/oauth2/authorize", "https://api.dropboxapi.com/oauth2/token", "");
            this.Reset();
        }

        private void Reset()
        {
            this.allowCopySharedFolders = false;
            this.allowFolderDownloads = false;
            this.allowOwnershipTransfers = false;
            this.createLinkVisibility = 0;
            this.downloadType = 0;
            this.omitAuthorization = false;
            this.omitContentType = false;
            this.omitUrlParameters = false;
            this.includeDeleted = false;
            // Mounted folders are included in listings by default; all other boolean options start
            // false.
            this.includeMounted = true;
            this.lastListMode = -1;
            this.listRevisionsMode = 0;
            this.maxResults = -1;
            this.maxRevisionResults = -1;
            this.maxSearchResults = -1;
            this.muteFileUploads = false;
            this.permanentlyDelete = false;
            this.recurseSubfolders = false;
            this.renameIfExists = false;
            this.searchFileStatus = 0;
            this.searchFilenameOnly = false;
            this.thumbnailFormat = 0;
            this.thumbnailMode = 0;
            // Size 1 has no case of its own in GetThumbnailSizeName and falls to the w64h64
            // default.
            this.thumbnailSize = 1;
            // Requests carry a JSON content type by default; UploadFile switches it to
            // octet-stream for the duration of an upload.
            this.uy("application/json");
            this.accountInfo.s();
            this.listMarker.x();
            this.createLinkExpiration.x();
            this.createLinkPassword.x();
            this.dateFormat.x();
            this.ifRevision.x();
            this.changesMarker.x();
            this.customHeaders.Clear();
            this.resources.Clear();
            this.uploadData.LJH();
            this.folderListMarker.x();
            this.searchCategories.x();
            this.searchExtensions.x();
            this.searchMarker.x();
            this.sharedLinks.Clear();
            this.extraOptions.x();
            this.clientModifiedTime.x();
            this.uploadSessionId.x();
            this.authorization.x();
            this.oauth.I("https://www.dropbox.com/oauth2/authorize", "https://api.dropboxapi.com/oauth2/token", "");
        }

        public override void uK(string value)
        {
            // The copy kept here makes Lf skip oauth. Lf itself calls base.uK directly, so a token
            // obtained from oauth never lands in this field.
            this.authorization.r(value);
            base.uK(value);
        }

        public override string Dn()
        {
            string value = this.authorization.W();
            return value;
        }

        public string W()
        {
            string value = this.listMarker.W();
            return value;
        }

        public void W(string marker)
        {
            // The list and changes markers are exclusive. When b is positive for both the new
            // marker and the current changes marker, the changes marker is cleared first. d("")
            // cannot call back here, because its own check fails on an empty value.
            bool keepOther = ((WNK)this).b(marker) <= 0 || !(((WNK)this).b(this.v()) > 0);
            if (!keepOther) 
            {
                this.d("");
            }
            this.listMarker.r(marker);
        }

        public int l()
        {
            int value = this.createLinkVisibility;
            return value;
        }

        public void r(int visibility)
        {
            // Only 0, 1 and 2 pass; for example, 3 or -1 throws IgK 202.
            bool valid = visibility >= 0 && !(visibility > 2);
            if (!valid) 
            {
                throw new IgK(202, "CreateLinkVisibility must be set to 0, 1, or 2.");
            }
            this.createLinkVisibility = visibility;
        }

        public string x()
        {
            string value = this.ifRevision.W();
            return value;
        }

        public void x(string revision)
        {
            // An empty revision clears the option; any other value must pass IsRevision, so it
            // needs the rev: prefix plus at least one more character.
            bool valid = ((WNK)this).b(revision) <= 0 || this.IsRevision(revision);
            if (!valid) 
            {
                throw new IgK(202, "Invalid revision Id, must start with \"rev:\".");
            }
            this.ifRevision.r(revision);
        }

        public int e()
        {
            int value = this.listRevisionsMode;
            return value;
        }

        public void p(int mode)
        {
            bool valid = mode >= 0 && !(mode > 2);
            if (!valid) 
            {
                throw new IgK(202, "ListRevisionsMode must be set to 0, 1, or 2.");
            }
            this.listRevisionsMode = mode;
        }

        public int k()
        {
            int value = this.maxResults;
            return value;
        }

        public void j(int limit)
        {
            // -1 means no limit; 0 fails both parts of the first test, and 2001 fails the upper
            // bound.
            bool valid = (limit == -1 || limit >= 1) && !(limit > 2000);
            if (!valid) 
            {
                throw new IgK(202, "Valid values for MaxResults are -1 or 1-2000 (inclusive).");
            }
            this.maxResults = limit;
        }

        public int F()
        {
            int value = this.maxRevisionResults;
            return value;
        }

        public void b(int limit)
        {
            // Same rule as MaxResults but capped at 100, so 100 passes and 101 throws.
            bool valid = (limit == -1 || limit >= 1) && !(limit > 100);
            if (!valid) 
            {
                throw new IgK(202, "Valid values for MaxRevisionResults are -1 or 1-100 (inclusive).");
            }
            this.maxRevisionResults = limit;
        }

        public int a()
        {
            int value = this.maxSearchResults;
            return value;
        }

        public void a(int limit)
        {
            // Same rule capped at 1000.
            bool valid = (limit == -1 || limit >= 1) && !(limit > 1000);
            if (!valid) 
            {
                throw new IgK(202, "Valid values for MaxSearchResults are -1 or 1-1000 (inclusive).");
            }
            this.maxSearchResults = limit;
        }

        public string v()
        {
            string value = this.changesMarker.W();
            return value;
        }

        public void d(string marker)
        {
            // Mirror of W(string): a non-empty changes marker clears a non-empty list marker, so
            // only one cursor drives mode 0 listings.
            bool keepOther = ((WNK)this).b(marker) <= 0 || !(((WNK)this).b(this.W()) > 0);
            if (!keepOther) 
            {
                this.W("");
            }
            this.changesMarker.r(marker);
        }

        public bool g()
        {
            bool value = this.renameIfExists;
            return value;
        }

        public void Q(bool rename)
        {
            this.renameIfExists = rename;
        }

        public string r()
        {
            string value = this.folderListMarker.W();
            return value;
        }

        public void k(string marker)
        {
            this.folderListMarker.r(marker);
        }

        public WKI C()
        {
            WKI value = this.resources;
            return value;
        }

        public void z(string marker)
        {
            this.searchMarker.r(marker);
        }

        public int b()
        {
            int value = this.thumbnailFormat;
            return value;
        }

        public void Wy(int format)
        {
            // 0 maps to jpeg and 1 to png in GetThumbnailFormatName.
            bool valid = format >= 0 && !(format > 1);
            if (!valid) 
            {
                throw new IgK(202, "ThumbnailFormat must be set to 0 or 1");
            }
            this.thumbnailFormat = format;
        }

        public int N()
        {
            int value = this.thumbnailMode;
            return value;
        }

        public void WW(int mode)
        {
            // 0 is strict, 1 bestfit and 2 fitone_bestfit in GetThumbnailModeName.
            bool valid = mode >= 0 && !(mode > 2);
            if (!valid) 
            {
                throw new IgK(202, "ThumbnailMode must be set to 0, 1, or 2.");
            }
            this.thumbnailMode = mode;
        }

        public int I()
        {
            int value = this.thumbnailSize;
            return value;
        }

        public void WG(int size)
        {
            // Each value 0 to 8 selects one size string in GetThumbnailSizeName.
            bool valid = size >= 0 && !(size > 8);
            if (!valid) 
            {
                throw new IgK(202, "ThumbnailSize must be set to a value in the range 0-8 (inclusive).");
            }
            this.thumbnailSize = size;
        }

        public override void uu()
        {
            // The base state is reset before this class's own fields, which also re-registers the
            // oauth endpoints.
            base.uu();
            this.Reset();
        }

        /// <summary>
        /// Each branch checks the setting's name. When setting.h() is true it returns the current
        /// value as text; otherwise it stores the new value and returns an empty string. Names not
        /// matched here go to oauth and then to the base class.
        /// </summary>
        protected internal override string Af(egg setting)
        {
            // The three Account settings answer only when h() is true; otherwise they match
            // nothing here and fall through to the oauth and base checks.
            if (setting.N("AccountHomeNamespace") && setting.h()) 
            {
                return this.accountInfo.g();
            }
            if (setting.N("AccountHomePath") && setting.h()) 
            {
                return this.accountInfo.O();
            }
            if (setting.N("AccountRootNamespace") && setting.h()) 
            {
                return this.accountInfo.M();
            }
            if (setting.N("AllowCopySharedFolders")) 
            {
                if (setting.h()) 
                {
                    return (this.allowCopySharedFolders ? "True" : "False");
                }
                this.allowCopySharedFolders = setting.r();
                return "";
            }
            if (setting.N("AllowFolderDownloads")) 
            {
                if (setting.h()) 
                {
                    return (this.allowFolderDownloads ? "True" : "False");
                }
                this.allowFolderDownloads = setting.r();
                return "";
            }
            if (setting.N("AllowOwnershipTransfers")) 
            {
                if (setting.h()) 
                {
                    return (this.allowOwnershipTransfers ? "True" : "False");
                }
                this.allowOwnershipTransfers = setting.r();
                return "";
            }
            if (setting.N("ClientModifiedTime")) 
            {
                if (setting.h()) 
                {
                    return this.clientModifiedTime.W();
                }
                this.clientModifiedTime.r(setting.Y());
                return "";
            }
            if (setting.N("CreateLinkExpiration")) 
            {
                if (setting.h()) 
                {
                    return this.createLinkExpiration.W();
                }
                this.createLinkExpiration.r(setting.Y());
                return "";
            }
            if (setting.N("CreateLinkPassword")) 
            {
                if (setting.h()) 
                {
                    return this.createLinkPassword.W();
                }
                this.createLinkPassword.r(setting.Y());
                return "";
            }
            if (setting.N("CreateLinkVisibility")) 
            {
                if (setting.h()) 
                {
                    return this.l().ToString();
                }
                // Goes through the validating setter, so an out-of-range number throws IgK 202
                // instead of being stored.
                this.r(setting.x());
                return "";
            }
            if (setting.N("DateFormat")) 
            {
                if (setting.h()) 
                {
                    return this.dateFormat.W();
                }
                this.dateFormat.r(setting.Y());
                return "";
            }
            if (setting.N("IfRevision")) 
            {
                if (setting.h()) 
                {
                    return this.x();
                }
                // A value without the rev: prefix is rejected by x(string).
                this.x(setting.Y());
                return "";
            }
            if (setting.N("IncludeDeleted")) 
            {
                if (setting.h()) 
                {
                    return (this.includeDeleted ? "True" : "False");
                }
                this.includeDeleted = setting.r();
                return "";
            }
            if (setting.N("IncludeMounted")) 
            {
                if (setting.h()) 
                {
                    return (this.includeMounted ? "True" : "False");
                }
                this.includeMounted = setting.r();
                return "";
            }
            if (setting.N("ListRevisionsMode")) 
            {
                if (setting.h()) 
                {
                    return this.e().ToString();
                }
                this.p(setting.x());
                return "";
            }
            if (setting.N("MaxResults")) 
            {
                if (setting.h()) 
                {
                    return this.k().ToString();
                }
                this.j(setting.x());
                return "";
            }
            if (setting.N("MaxRevisionResults")) 
            {
                if (setting.h()) 
                {
                    return this.F().ToString();
                }
                this.b(setting.x());
                return "";
            }
            if (setting.N("MaxSearchResults")) 
            {
                if (setting.h()) 
                {
                    return this.a().ToString();
                }
                this.a(setting.x());
                return "";
            }
            if (setting.N("MuteFileUploads")) 
            {
                if (setting.h()) 
                {
                    return (this.muteFileUploads ? "True" : "False");
                }
                this.muteFileUploads = setting.r();
                return "";
            }
            if (setting.N("PermanentlyDelete")) 
            {
                if (setting.h()) 
                {
                    return (this.permanentlyDelete ? "True" : "False");
                }
                this.permanentlyDelete = setting.r();
                return "";
            }
            if (setting.N("RecurseSubfolders")) 
            {
                if (setting.h()) 
                {
                    return (this.recurseSubfolders ? "True" : "False");
                }
                this.recurseSubfolders = setting.r();
                return "";
            }
            if (setting.N("RenameIfExists")) 
            {
                if (setting.h()) 
                {
                    return (this.g() ? "True" : "False");
                }
                this.Q(setting.r());
                return "";
            }
            if (setting.N("ThumbnailFormat")) 
            {
                if (setting.h()) 
                {
                    return this.b().ToString();
                }
                this.Wy(setting.x());
                return "";
            }
            if (setting.N("ThumbnailMode")) 
            {
                if (setting.h()) 
                {
                    return this.N().ToString();
                }
                this.WW(setting.x());
                return "";
            }
            if (setting.N("ThumbnailSize")) 
            {
                if (setting.h()) 
                {
                    return this.I().ToString();
                }
                this.WG(setting.x());
                return "";
            }
            // Any setting the oauth helper recognizes is answered entirely by it, and the base
            // class never sees it.
            if (this.oauth != null && this.oauth.g(setting)) 
            {
                return this.oauth.O(setting);
            }
            // A LogLevel write is given to oauth and then also to the base class, so both see the
            // new level.
            if (setting.N("LogLevel") && !setting.h()) 
            {
                this.oauth.O(setting);
            }
            return base.Af(setting);
        }

        /// <summary>
        /// Copies a resource. The source may be a path or a bare id. The destination may be a path
        /// or an id-based path, and a bare id only when renameIfExists is set. The id of the new
        /// item is returned from /json/metadata/id of the response.
        /// </summary>
        public string k(string source, string destination)
        {
            IAK fromPath = new IAK();
            IAK toPath = new IAK();
            this.NormalizeResource("FromResource", source, true, false, true, false, false, fromPath);
            this.NormalizeResource("ToResourcePath", destination, true, true, this.renameIfExists, false, false, toPath);
            this.CopyOrMove(fromPath.W(), toPath.W(), true);
            base.d("/json/metadata/id");
            string id = this.d();
            return id;
        }

        /// <summary>
        /// Creates a folder and returns its id. An id-based path such as id:abc/new is first
        /// rewritten by ResolveIdPath, so the request always carries a real path.
        /// </summary>
        public string WE(string folderPath)
        {
            IAK path = new IAK();
            this.NormalizeResource("NewFolderPath", folderPath, true, true, false, false, false, path);
            this.ResolveIdPath(path);
            base.Q();
            this.X.UU();
            this.I("path", path.W());
            this.M("autorename", this.renameIfExists);
            this.X.UA();
            this.Y("https://api.dropboxapi.com/2/files/create_folder_v2", 2, this.X.U());
            base.d("/json/metadata/id");
            string id = this.d();
            return id;
        }

        public void Wr(string resource)
        {
            IAK path = new IAK();
            this.NormalizeResource("Resource", resource, true, true, true, false, false, path);
            base.Q();
            this.X.UU();
            this.I("path", path.W());
            // When ifRevision.p() exceeds 4, the rev: prefix is dropped, so rev:abc sends abc as
            // parent_rev; otherwise an empty string is passed with option 2.
            this.x("parent_rev", this.ifRevision.p() > 4 ? this.ifRevision.W().Substring(4) : "", 2);
            this.X.UA();
            // PermanentlyDelete chooses between the permanent delete endpoint and delete_v2; the
            // request body is the same for both.
            this.Y(this.permanentlyDelete ? "https://api.dropboxapi.com/2/files/permanently_delete" : "https://api.dropboxapi.com/2/files/delete_v2", 2, this.X.U());
        }

        /// <summary>
        /// Downloads a resource. Revisions are accepted as input, and metadata comes from the
        /// resources cache or from get_metadata. A folder is fetched as a zip and a file as
        /// download, export, thumbnail or preview, depending on its metadata and downloadType.
        /// </summary>
        public void Wf(string resource)
        {
            IAK path = new IAK();
            this.NormalizeResource("Resource", resource, true, true, true, true, false, path);
            WWW metadata = new WWW();
            this.LoadResource(path.W(), metadata);
            // Type 1 is treated as a folder; it needs AllowFolderDownloads and always goes to
            // download_zip, whatever downloadType is.
            bool isFolder = metadata.Oy() == 1;
            bool isExport;
            bool check = !isFolder || this.allowFolderDownloads;
            if (!check) 
            {
                throw new IgK(607, "The AllowDownloadFolders configuration setting must be enabled before attempting to download a folder resource.");
            }
            // A file whose metadata v() passes the b check is sent to the export endpoint instead
            // of download when downloadType is 0.
            isExport = (!isFolder && ((WNK)this).b(metadata.v()) > 0);
            base.Q();
            this.X.UU();
            this.I("path", path.W());
            // Thumbnail options are added only for files with downloadType 1. The path buffer is
            // reused as scratch space here, which works only because "path" has already been
            // written into the argument.
            check = isFolder || !(this.downloadType == 1);
            if (!check) 
            {
                this.GetThumbnailFormatName(this.thumbnailFormat, path);
                this.I("format", path.W());
                this.GetThumbnailModeName(this.thumbnailMode, path);
                this.I("mode", path.W());
                this.GetThumbnailSizeName(this.thumbnailSize, path);
                this.I("size", path.W());
            }
            this.X.UA();
            this.sH("arg", this.X.U());
            check = !isFolder;
            if (!check) 
            {
                this.Download("https://content.dropboxapi.com/2/files/download_zip", false);
            }
            else 
            {
                // When exporting to a local file named by emo and S is null, the export extension
                // is appended unless the name already ends with it. For example, report with
                // extension docx becomes report.docx before uc is called.
                check = !isExport || this.emo.O() <= 0 || this.S != null;
                if (!check) 
                {
                    IAK extension = new IAK();
                    IAK localFile = new IAK();
                    extension.r(".");
                    extension.s(metadata.v());
                    extension.a();
                    localFile.r(this.emo.g());
                    localFile.a();
                    check = localFile.sM(extension.W());
                    if (!check) 
                    {
                        this.emo.l(".");
                        this.emo.l(metadata.v());
                        this.uc(this.emo);
                    }
                }
                switch (this.downloadType) 
                {
                    case 0:
                        // Only a plain download is marked resumable; export, thumbnail and preview
                        // always start from the beginning.
                        this.Download((isExport ? "https://content.dropboxapi.com/2/files/export" : "https://content.dropboxapi.com/2/files/download"), !isExport);
                        break;
                    case 1:
                        this.Download("https://content.dropboxapi.com/2/files/get_thumbnail", false);
                        break;
                    case 2:
                        this.Download("https://content.dropboxapi.com/2/files/get_preview", false);
                        break;
                }
            }
        }

        public void Wx(string folder)
        {
            IAK path = new IAK();
            // Empty input is allowed here, so the root folder is listed as an empty path; mode 1
            // uses folderListMarker to continue paging.
            this.NormalizeResource("FolderResource", folder, true, true, true, false, true, path);
            this.ListResources(1, path.W(), "");
        }

        /// <summary>
        /// Moves a resource, normalizing paths the same way as the copy method. Ownership transfer
        /// is governed by AllowOwnershipTransfers instead of the shared-folder flag, and no id is
        /// returned.
        /// </summary>
        public void h(string source, string destination)
        {
            IAK fromPath = new IAK();
            IAK toPath = new IAK();
            this.NormalizeResource("FromResource", source, true, false, true, false, false, fromPath);
            this.NormalizeResource("ToResourcePath", destination, true, true, this.renameIfExists, false, false, toPath);
            this.CopyOrMove(fromPath.W(), toPath.W(), false);
        }

        public string WL(string fileResource)
        {
            // Write mode: a set ifRevision gives update. Otherwise, when renameIfExists is false
            // and emp is true, overwrite is used, and add in every other case.
            IAK mode = new IAK();
            bool noRevision = this.ifRevision.p() <= 0;
            if (!noRevision) 
            {
                mode.r("update");
            }
            else 
            {
                noRevision = (this.renameIfExists || !this.emp);
                if (!noRevision) 
                {
                    mode.r("overwrite");
                }
                else 
                {
                    mode.r("add");
                }
            }
            IAK path = new IAK();
            // Only update and overwrite may target an existing item by bare id; add needs a path
            // or an id-based path.
            this.NormalizeResource("NewFileResource", fileResource, true, true, !mode.sO("add"), false, false, path);
            this.UploadFile(path.W(), mode.W());
            base.d("/json/id");
            string id = this.d();
            return id;
        }

        /// <summary>
        /// Writes the upload argument into result. For a resumable upload (length above 0 and emu
        /// set) it wraps the commit fields in a cursor holding session_id and offset. The same test
        /// must hold at both ends of the method so that the extra closing call matches the commit
        /// wrapper.
        /// </summary>
        private void BuildUploadArg(string path, string mode, long length, IAK result)
        {
            base.Q();
            this.X.UU();
            bool single = length <= 0L || !this.emu;
            if (!single) 
            {
                bool hasSession = !(this.uploadSessionId.p() == 0);
                if (!hasSession) 
                {
                    throw new IgK(508, "UploadSessionId must be set before attempting to commit a resumable upload.");
                }
                this.X.gE("cursor");
                this.X.UU();
                this.I("session_id", this.uploadSessionId.W());
                // The offset sent at finish is the whole file length, since every chunk has
                // already been appended by then.
                this.Y("offset", length);
                this.X.UA();
                this.X.gE("commit");
                this.X.UU();
            }
            this.I("path", path);
            bool notUpdate = !(this.t(mode, "update") == 0);
            if (!notUpdate) 
            {
                this.X.gE("mode");
                this.X.UU();
                this.I(".tag", mode);
                // Substring(4) drops the rev: prefix. WL picks update only when ifRevision is set,
                // and x(string) accepts only values that pass IsRevision.
                this.I("update", this.ifRevision.W().Substring(4));
                this.X.UA();
            }
            else 
            {
                this.I("mode", mode);
            }
            this.M("autorename", this.renameIfExists);
            // The caller's time is converted from DateFormat into the ISO-like form the API takes;
            // ConvertDate returns it unchanged when any of its inputs fails the b check.
            this.x("client_modified", this.ConvertDate(this.clientModifiedTime.W(), this.dateFormat.W(), "yyyy-MM-ddTHH:mm:ssZ"), 2);
            this.M("mute", this.muteFileUploads);
            this.X.UA();
            single = (length <= 0L || !this.emu);
            if (!single) 
            {
                this.X.UA();
            }
            result.r(this.X.U());
        }

        /// <summary>
        /// Writes the accepted form of value into result or throws IgK 604 naming the parameter.
        /// One trailing slash is removed first. Then empty input (when allowed), id paths, ids and
        /// revisions are kept as they are. Anything else becomes a path with a leading slash and
        /// must pass IsPath. For example, docs/a.txt becomes /docs/a.txt.
        /// </summary>
        private void NormalizeResource(string parameterName, string value, bool allowPath, bool allowIdPath, bool allowId, bool allowRevision, bool allowEmpty, IAK result)
        {
            IAK trimmed = new IAK();
            trimmed.r(value);
            // Only one trailing slash is removed, so /docs/ becomes /docs and a lone / becomes
            // empty.
            bool noTrailingSlash = trimmed.p() <= 0 || !(trimmed.sB(trimmed.p() - 1) == '/');
            if (!noTrailingSlash) 
            {
                trimmed.W(0, trimmed.p() - 1);
            }
            bool needsPath;
            if (allowEmpty && trimmed.p() == 0) 
            {
                needsPath = false;
            }
            else if (allowIdPath && this.IsIdPath(trimmed.W())) 
            {
                needsPath = false;
            }
            else if (allowId && this.IsId(trimmed.W())) 
            {
                needsPath = false;
            }
            else 
            {
                // Unless a revision is allowed and matches, the value still has to pass as a path
                // below.
                needsPath = (!allowRevision || !this.IsRevision(trimmed.W()));
            }
            if (!needsPath) 
            {
                result.r(trimmed.W());
                return;
            }
            // Empty input without allowEmpty skips this block and always throws, because there is
            // no path to build.
            if (allowPath && trimmed.p() > 0) 
            {
                bool hasLeadingSlash = trimmed.sB(0) == '/';
                if (!hasLeadingSlash) 
                {
                    result.r("/");
                }
                result.s(trimmed.W());
                if (this.IsPath(result.W())) 
                {
                    return;
                }
                // The partial value is cleared before the throw so that result never holds a path
                // that was rejected.
                result.x();
            }
            trimmed.k("Invalid value \"%s\" provided for the '%s' parameter.", new object[]
            {
                value,
                parameterName
            });
            throw new IgK(604, trimmed.W());
        }

        private void CopyOrMove(string fromPath, string toPath, bool copy)
        {
            base.Q();
            this.X.UU();
            this.I("from_path", fromPath);
            this.I("to_path", toPath);
            this.M("autorename", this.renameIfExists);
            // A copy sends allow_shared_folder from AllowCopySharedFolders; a move sends
            // allow_ownership_transfer from AllowOwnershipTransfers.
            this.M(copy ? "allow_shared_folder" : "allow_ownership_transfer", copy ? this.allowCopySharedFolders : this.allowOwnershipTransfers);
            this.X.UA();
            this.Y(copy ? "https://api.dropboxapi.com/2/files/copy_v2" : "https://api.dropboxapi.com/2/files/move_v2", 2, this.X.U());
        }

        /// <summary>
        /// Sends one download request. The caller's extra headers are saved and restored in
        /// finally, even if the request throws. The received data is handed to C with uploadData
        /// only after a successful send.
        /// </summary>
        private void Download(string url, bool resumable)
        {
            IAK headers = new IAK();
            IAK savedHeaders = new IAK();
            try 
            {
                this.rF(resumable);
                savedHeaders.r(this.DB());
                // When ems is above 0, a Range header resumes from that byte. For example, ems
                // 1000 adds Range: bytes=1000-, separated by CRLF from any existing headers.
                bool fromStart = this.ems <= 0L;
                if (!fromStart) 
                {
                    headers.r(this.DB());
                    fromStart = (headers.p() <= 0 || headers.sM("\r\n"));
                    if (!fromStart) 
                    {
                        headers.s("\r\n");
                    }
                    headers.s("Range: bytes=");
                    headers.N(this.ems);
                    headers.s("-\r\n");
                    this.uP(headers.W());
                }
                // The content type is left off this one request; Dw turns the flag back off after
                // Lf finishes.
                this.omitContentType = true;
                this.rE(resumable);
                this.M(url, 2, "", false);
            }
            finally
            {
                this.uP(savedHeaders.W());
                this.NJ();
            }
            this.C(this.uploadData, resumable);
        }

        /// <summary>
        /// Returns the first cached resource for which any of the three comparisons against h(),
        /// k() or M() gives 0, or null when key fails the b check or nothing matches. The search is
        /// a linear scan in list order.
        /// </summary>
        private WWW FindCachedResource(string key)
        {
            bool empty = ((WNK)this).b(key) == 0;
            if (empty) 
            {
                return null;
            }
            for (int index = 0; index < this.resources.Count; index++) 
            {
                WWW resource = (WWW)this.resources[index];
                bool differs = (this.t(key, resource.h()) != 0 && ((WNK)this).j(key, resource.k()) != 0 && this.t(key, resource.M()) != 0);
                if (!differs) 
                {
                    return resource;
                }
            }
            return null;
        }

        /// <summary>
        /// A cached match is copied into the caller's object by UN; otherwise the metadata is
        /// fetched from the server, which adds a request.
        /// </summary>
        private void LoadResource(string path, WWW resource)
        {
            WWW cached = this.FindCachedResource(path);
            bool notCached = cached == null;
            if (!notCached) 
            {
                resource.UN(cached);
            }
            else 
            {
                this.g(path, resource);
            }
        }

        private string ConvertDate(string value, string fromFormat, string toFormat)
        {
            // The value is returned untouched when it or either format fails the b check, so an
            // unset DateFormat means no conversion.
            bool convert = ((WNK)this).b(value) != 0 && ((WNK)this).b(fromFormat) != 0 && ((WNK)this).b(toFormat) != 0;
            if (!convert) 
            {
                return value;
            }
            WKY date = new WKY(value, fromFormat);
            return date.N(toFormat);
        }

        /// <summary>
        /// Mode 0 has no name here; ListResources replaces 0 with 1 or 2 before calling, and any
        /// other value throws IgK 508.
        /// </summary>
        private void GetRevisionsModeName(int mode, IAK result)
        {
            bool notPath = mode != 1;
            if (!notPath) 
            {
                result.r("path");
            }
            else 
            {
                bool notId = mode != 2;
                if (!notId) 
                {
                    result.r("id");
                }
                else 
                {
                    throw new IgK(508, "Invalid list revisions mode.");
                }
            }
        }

        private void GetFileStatusName(int status, IAK result)
        {
            // Only status 1 gives deleted; every other value, 0 included, gives active.
            bool active = status != 1;
            if (!active) 
            {
                result.r("deleted");
            }
            else 
            {
                result.r("active");
            }
        }

        /// <summary>
        /// Fetches metadata for one path, or for deleted items too when IncludeDeleted is set, and
        /// parses the /json root of the reply into resource.
        /// </summary>
        protected internal void g(string path, WWW resource)
        {
            base.Q();
            this.X.UU();
            this.I("path", path);
            this.M("include_deleted", this.includeDeleted);
            this.X.UA();
            this.Y("https://api.dropboxapi.com/2/files/get_metadata", 2, this.X.U());
            this.ParseMetadata("/json", resource);
        }

        private void GetThumbnailFormatName(int format, IAK result)
        {
            // Any format other than 1 gives jpeg.
            bool jpeg = format != 1;
            if (!jpeg) 
            {
                result.r("png");
            }
            else 
            {
                result.r("jpeg");
            }
        }

        private void GetThumbnailModeName(int mode, IAK result)
        {
            switch (mode) 
            {
                case 1:
                    result.r("bestfit");
                    break;
                case 2:
                    result.r("fitone_bestfit");
                    break;
                default:
                    result.r("strict");
                    break;
            }
        }

        /// <summary>
        /// Sizes 0 and 2 to 8 have their own strings; 1 and anything else fall to w64h64.
        /// </summary>
        private void GetThumbnailSizeName(int size, IAK result)
        {
            switch (size) 
            {
                case 0:
                    result.r("w32h32");
                    break;
                case 2:
                    result.r("w128h128");
                    break;
                case 3:
                    result.r("w256h256");
                    break;
                case 4:
                    result.r("w480h320");
                    break;
                case 5:
                    result.r("w640h480");
                    break;
                case 6:
                    result.r("w960h640");
                    break;
                case 7:
                    result.r("w1024h768");
                    break;
                case 8:
                    result.r("w2048h1536");
                    break;
                default:
                    result.r("w64h64");
                    break;
            }
        }

        private bool IsPath(string value)
        {
            int length = ((WNK)this).b(value);
            bool result = length == 0 || (length > 1 && this.I("/", value, 1) == 0 && !value.Contains("id:"));
            return result;
        }

        private bool IsIdPath(string value)
        {
            // Needs length over 6, the id: check over three characters, and a '/' at index 4 or
            // later, so a value like id:abc/x qualifies.
            bool result = ((WNK)this).b(value) > 6 && this.I("id:", value, 3) == 0 && value.IndexOf('/', 4) >= 4;
            return result;
        }

        private bool IsId(string value)
        {
            // Same prefix test as IsIdPath, but requires no '/' at all, so id:abc passes and
            // id:abc/x does not.
            bool result = ((WNK)this).b(value) > 3 && this.I("id:", value, 3) == 0 && value.IndexOf('/') == -1;
            return result;
        }

        private bool IsRevision(string value)
        {
            // Needs more than four characters, so a bare rev: is not a revision.
            bool result = ((WNK)this).b(value) > 4 && this.I("rev:", value, 4) == 0;
            return result;
        }

        /// <summary>
        /// Sends one listing request. Mode 0 is a listing continued by listMarker or changesMarker,
        /// 1 a folder listing, 2 revisions and 3 search. The reply replaces or extends resources,
        /// and the next cursor is stored for the following call.
        /// </summary>
        private void ListResources(int mode, string path, string query)
        {
            IAK url = new IAK();
            IAK option = new IAK();
            bool isContinuation = false;
            base.Q();
            this.X.UU();
            bool skip;
            switch (mode) 
            {
                case 0:
                case 1:
                {
                    IAK cursor = new IAK();
                    skip = mode != 1;
                    if (!skip) 
                    {
                        isContinuation = (this.folderListMarker.p() > 0);
                        cursor.sT(this.folderListMarker);
                    }
                    else 
                    {
                        // A pending page cursor wins over the changes cursor. Only the former
                        // counts as a continuation, so results after a changes cursor replace
                        // resources instead of appending.
                        isContinuation = (this.listMarker.p() > 0);
                        cursor.sT(isContinuation ? this.listMarker : this.changesMarker);
                    }
                    url.r("https://api.dropboxapi.com/2/files/list_folder");
                    // With a cursor, only the cursor is sent to the /continue endpoint; path,
                    // flags and limit apply only to a fresh listing.
                    skip = cursor.p() <= 0;
                    if (!skip) 
                    {
                        url.s("/continue");
                        this.I("cursor", cursor.W());
                    }
                    else 
                    {
                        this.I("path", path);
                        this.M("recursive", this.recurseSubfolders);
                        this.M("include_deleted", this.includeDeleted);
                        this.M("include_mounted_folders", this.includeMounted);
                        skip = (this.maxResults <= 0);
                        if (!skip) 
                        {
                            this.Q("limit", this.maxResults);
                        }
                    }
                    break;
                }
                case 2:
                {
                    // With mode 0, a bare id path selects mode 2 (id) and anything else mode 1
                    // (path); for example, id:abc lists by id.
                    int revisionsMode = ((this.listRevisionsMode != 0) ? this.listRevisionsMode : (this.IsId(path) ? 2 : 1));
                    url.r("https://api.dropboxapi.com/2/files/list_revisions");
                    this.GetRevisionsModeName(revisionsMode, option);
                    this.I("path", path);
                    this.I("mode", option.W());
                    skip = (this.maxRevisionResults <= 0);
                    if (!skip) 
                    {
                        this.Q("limit", this.maxRevisionResults);
                    }
                    break;
                }
                case 3:
                {
                    skip = this.searchMarker.p() <= 0;
                    if (!skip) 
                    {
                        isContinuation = true;
                        url.r("https://api.dropboxapi.com/2/files/search/continue_v2");
                        this.I("cursor", this.searchMarker.W());
                    }
                    else 
                    {
                        egR values = new egR();
                        url.r("https://api.dropboxapi.com/2/files/search_v2");
                        this.I("query", query);
                        this.X.gE("options");
                        this.X.UU();
                        this.x("path", path, 2);
                        this.GetFileStatusName(this.searchFileStatus, option);
                        this.I("file_status", option.W());
                        this.M("filename_only", this.searchFilenameOnly);
                        // The same buffer is filled from SearchCategories and then from
                        // SearchExtensions; each field is sent with option 2.
                        this.l(this.searchCategories.W(), ",", values);
                        this.r("file_categories", values, 2);
                        this.l(this.searchExtensions.W(), ",", values);
                        this.r("file_extensions", values, 2);
                        skip = (this.maxSearchResults <= 0);
                        if (!skip) 
                        {
                            this.Q("max_results", this.maxSearchResults);
                        }
                        this.X.UA();
                    }
                    break;
                }
            }
            this.X.UA();
            this.Y(url.W(), 2, this.X.U());
            // Pages are appended only when emf is set, the mode matches the previous call and a
            // cursor was used; any other case starts resources afresh.
            bool append = (this.emf && this.lastListMode == mode && isContinuation);
            if (!append) 
            {
                this.resources.Clear();
            }
            this.ParseEntries();
            bool isRevisions = (mode == 2);
            if (!isRevisions) 
            {
                // Revisions have no cursor. For the other modes the cursor is kept only while
                // has_more is true, so an empty marker means the listing is complete.
                bool hasMore = this.b("/json/has_more") && this.z();
                switch (mode) 
                {
                    case 0:
                        // In mode 0 a cursor with more pages goes to listMarker; the final cursor
                        // goes to changesMarker, so a later call starts from it as a new listing.
                        this.W((hasMore && this.b("/json/cursor")) ? this.d() : "");
                        this.d((!hasMore && this.b("/json/cursor")) ? this.d() : "");
                        break;
                    case 1:
                        this.k((hasMore && this.b("/json/cursor")) ? this.d() : "");
                        break;
                    case 3:
                        this.z((hasMore && this.b("/json/cursor")) ? this.d() : "");
                        break;
                }
            }
            this.lastListMode = mode;
        }

        /// <summary>
        /// Matches from a search reply, or entries from a listing reply, are parsed at 1-based
        /// indexes. Each is added to resources and reported through L with its fields. A true
        /// is_deleted at the top of the reply marks every entry deleted.
        /// </summary>
        private void ParseEntries()
        {
            IAK entryPath = new IAK();
            bool deleted = this.b("/json/is_deleted") && this.z();
            bool matches = this.b("/json/matches");
            if (!matches) 
            {
                base.d("/json/entries");
            }
            int count = base.x();
            for (int index = 1; index <= count; index++) 
            {
                WWW resource = new WWW();
                entryPath.k(matches ? "/json/matches/[%d]/metadata/metadata" : "/json/entries/[%d]", new object[]
                {
                    index
                });
                this.ParseMetadata(entryPath.W(), resource);
                bool notDeleted = !deleted;
                if (!notDeleted) 
                {
                    resource.W(true);
                }
                this.resources.Add(resource);
                this.L(resource.h(), resource.s(), resource.k(), resource.Oy(), resource.I(), resource.z(), resource.t(), resource.M(), resource.Q(), resource.g());
            }
        }

        /// <summary>
        /// Fills resource from the JSON object at path; absent fields are left unset. The .tag
        /// decides the deleted flag and type 0 (file) or 1 (folder). Deleted entries stop after
        /// name and path_lower, so they have no id, access or file details.
        /// </summary>
        private void ParseMetadata(string path, WWW resource)
        {
            IAK value = new IAK();
            bool isFile = true;
            bool missing = !this.N(path, "/.tag");
            if (!missing) 
            {
                value.r(this.d());
                resource.W(value.sO("deleted"));
                isFile = !value.sO("folder");
            }
            resource.z((isFile ? 0 : 1));
            missing = !this.N(path, "/name");
            if (!missing) 
            {
                resource.d(this.d());
            }
            missing = !this.N(path, "/path_lower");
            if (!missing) 
            {
                resource.l(this.d());
            }
            bool notDeleted = !resource.g();
            if (!notDeleted) 
            {
                return;
            }
            missing = !this.N(path, "/id");
            if (!missing) 
            {
                resource.g(this.d());
            }
            // Access defaults to 0. traverse_only gives 2 and no_access gives 3, both for folders
            // only; read_only gives 1 for either type. The first true flag in that order wins.
            resource.N(0);
            missing = !this.N(path, "/sharing_info");
            if (!missing) 
            {
                missing = (isFile || !this.N(path, "/sharing_info/traverse_only") || !this.z());
                if (!missing) 
                {
                    resource.N(2);
                }
                else 
                {
                    missing = (isFile || !this.N(path, "/sharing_info/no_access") || !this.z());
                    if (!missing) 
                    {
                        resource.N(3);
                    }
                    else 
                    {
                        missing = (!this.N(path, "/sharing_info/read_only") || !this.z());
                        if (!missing) 
                        {
                            resource.N(1);
                        }
                    }
                }
                missing = (isFile || !this.N(path, "/sharing_info/shared_folder_id"));
                if (!missing) 
                {
                    resource.Q(this.d());
                }
                missing = !this.N(path, "/sharing_info/parent_shared_folder_id");
                if (!missing) 
                {
                    resource.O(this.d());
                }
            }
            bool isFolder = !isFile;
            if (!isFolder) 
            {
                missing = !this.N(path, "/client_modified");
                if (!missing) 
                {
                    // Dates arrive in the ISO-like format and are converted to DateFormat, or kept
                    // as is when DateFormat is unset.
                    resource.U(this.ConvertDate(this.d(), "yyyy-MM-ddTHH:mm:ssZ", this.dateFormat.W()));
                }
                missing = !this.N(path, "/export_info/export_as");
                if (!missing) 
                {
                    resource.I(this.d());
                }
                missing = !this.N(path, "/content_hash");
                if (!missing) 
                {
                    resource.e(this.d());
                }
                missing = !this.N(path, "/server_modified");
                if (!missing) 
                {
                    resource.Y(this.ConvertDate(this.d(), "yyyy-MM-ddTHH:mm:ssZ", this.dateFormat.W()));
                }
                missing = !this.N(path, "/rev");
                if (!missing) 
                {
                    // The revision is stored with a rev: prefix so it can be passed straight to
                    // IfRevision; an empty rev leaves value at four characters and nothing is
                    // stored.
                    value.r("rev:");
                    value.s(this.d());
                    missing = value.p() <= 4;
                    if (!missing) 
                    {
                        resource.C(value.W());
                    }
                }
                missing = !this.N(path, "/size");
                if (!missing) 
                {
                    resource.p(this.WW());
                }
            }
        }

        /// <summary>
        /// Only id-based paths change. The leading id segment, cut at the index sJ returns for '/',
        /// is looked up with get_metadata and replaced in path by that metadata's k() value.
        /// </summary>
        private void ResolveIdPath(IAK path)
        {
            bool isIdPath = this.IsIdPath(path.W());
            if (!isIdPath) 
            {
                return;
            }
            IAK id = new IAK();
            WWW metadata = new WWW();
            id.r(path.W());
            id.W(0, id.sJ('/'));
            this.g(id.W(), metadata);
            path.g(id.W(), metadata.k());
        }

        private void UploadFile(string path, string mode)
        {
            // Resuming (emu set with ems above 0) needs an existing session id; otherwise IgK 609
            // is thrown before any state changes.
            bool canResume = !this.emu || this.ems <= 0L || this.uploadSessionId.p() != 0;
            if (!canResume) 
            {
                throw new IgK(609, "UploadSessionId must be set before attempting to resume an upload.");
            }
            this.NC();
            IAK tempFile = new IAK();
            bool tempCreated = false;
            long length = this.rm(this.uploadData);
            bool direct = length <= 0L && ((WNm)this).I == null || !((WNm)this).Q();
            if (!direct) 
            {
                this.rJ(tempFile);
                this.Y(tempFile.W(), true, this.uploadData, ((WNm)this).I);
                tempCreated = true;
                length = this.rY(tempFile.W());
            }
            IAK savedContentType = new IAK();
            IAK savedHeaders = new IAK();
            int savedTimeout = this.sQ();
            try 
            {
                // Content type, headers and timeout are saved before the upload changes them, and
                // are restored in finally. Setting f keeps Lf from clearing headers between
                // requests.
                savedContentType.r(base.DL());
                savedHeaders.r(base.DB());
                this.Na();
                this.uy("application/octet-stream");
                base.f = true;
                IAK arg = new IAK();
                bool single = length <= 0L || !this.emu;
                if (!single) 
                {
                    // For a resumable upload the timeout is set to 0 and the chunks are sent
                    // through h. The finish call then commits them, and the session id is cleared
                    // so a later upload starts a new session.
                    this.Yd(0);
                    this.h(length, this.uploadData, tempFile.W());
                    this.BuildUploadArg(path, mode, length, arg);
                    this.sH("arg", arg.W());
                    this.Y("https://content.dropboxapi.com/2/files/upload_session/finish", 2, "");
                    this.uploadSessionId.x();
                }
                else 
                {
                    this.BuildUploadArg(path, mode, length, arg);
                    this.sH("arg", arg.W());
                    this.UploadSingle(length, tempFile.W());
                }
            }
            finally
            {
                // The temporary file is removed whether or not the upload succeeded.
                bool deleteTemp = tempCreated;
                if (deleteTemp) 
                {
                    this.rt(tempFile.W());
                }
                this.uy(savedContentType.W());
                this.uP(savedHeaders.W());
                this.Yd(savedTimeout);
                base.f = false;
                this.Dw();
            }
        }

        private void UploadSingle(long length, string tempFile)
        {
            try 
            {
                this.ro(length);
                // rh decides whether the bytes come from uploadData in memory or from the
                // temporary file; ro and Nk bracket the request either way.
                bool inMemory = this.rh(tempFile);
                bool fromFile = !inMemory;
                if (!fromFile) 
                {
                    this.Lf("https://content.dropboxapi.com/2/files/upload", 2, this.uploadData.LJG(), this.uploadData.LJy(), true);
                }
                else 
                {
                    this.Y("https://content.dropboxapi.com/2/files/upload", 2, "");
                }
            }
            finally
            {
                this.Nk();
            }
        }

        /// <summary>
        /// Sends one chunk of a resumable upload. With no session it calls upload_session/start and
        /// stores the session_id from the reply. Otherwise it calls append_v2 with a cursor at
        /// offset ems. ems then grows by the chunk length; for example, after a first 4096-byte
        /// chunk the next append sends offset 4096.
        /// </summary>
        protected internal override void yf(egX data, long offset)
        {
            bool isStart = this.uploadSessionId.p() == 0;
            bool skip = isStart;
            if (!skip) 
            {
                IAK arg = new IAK();
                arg.k("{\"cursor\":{\"session_id\":\"%s\",\"offset\":%lld}}", new object[]
                {
                    this.uploadSessionId.W(),
                    this.ems
                });
                this.sH("arg", arg.W());
            }
            this.Lf(isStart ? "https://content.dropboxapi.com/2/files/upload_session/start" : "https://content.dropboxapi.com/2/files/upload_session/append_v2", 2, data.LJG(), data.LJy(), isStart);
            skip = !isStart;
            if (!skip) 
            {
                bool hasSession = this.b("/json/session_id");
                if (!hasSession) 
                {
                    // A start reply without session_id ends the upload with IgK 600, since later
                    // appends would have no session to name.
                    throw new IgK(600, "Failed to create upload session.");
                }
                this.uploadSessionId.r(this.d());
            }
            this.ems += data.LJy();
        }

        /// <summary>
        /// Writes the final URL into result. Custom headers go to sH first. Any query string is
        /// removed from the URL and its pairs also go to sH. Parameters from emx are then appended
        /// as a fresh query. With omitUrlParameters set, the bare URL is returned and none of this
        /// happens.
        /// </summary>
        private void BuildUrl(string url, IAK result)
        {
            result.r(url);
            result.b();
            bool skip = this.omitUrlParameters;
            if (skip) 
            {
                return;
            }
            for (int index = 0; index < this.customHeaders.Count; index++) 
            {
                WWX header = (WWX)this.customHeaders[index];
                this.sH(header.Dc(), header.Do());
            }
            int queryStart = result.sJ('?');
            bool noQuery = queryStart <= -1;
            if (!noQuery) 
            {
                egR pairs = new egR();
                this.l(result.sC(queryStart + 1), "&", pairs);
                result.W(0, queryStart);
                IAK name = new IAK();
                IAK value = new IAK();
                for (int index = 0; index < pairs.j(); index++) 
                {
                    name.r(pairs.W(index));
                    int separator = name.sJ('=');
                    // A pair without '=' or with nothing after it is sent whole with an empty
                    // value, while a pair like =x with an empty name is skipped.
                    bool hasValue = separator >= 0 && separator < name.p() - 1;
                    if (!hasValue) 
                    {
                        value.x();
                    }
                    else 
                    {
                        bool emptyName = separator <= 0;
                        if (emptyName) 
                        {
                            continue;
                        }
                        value.r(name.sC(separator + 1));
                        name.W(0, separator);
                    }
                    this.sH(name.W(), value.W());
                }
            }
            for (int index = 0; index < this.emx.Count; index++) 
            {
                WWX parameter = (WWX)this.emx[index];
                result.sy((index > 0) ? '&' : '?');
                result.sk(parameter.Dc());
                result.sy('=');
                result.sk(parameter.Do());
            }
        }

        /// <summary>
        /// Common send path. A negative length means the whole array. Authorization comes from
        /// oauth unless the caller set one, it is omitted or oauth.g() is false. Omitted values are
        /// blanked for the request and restored in finally, and Dw then clears the one-shot flags.
        /// </summary>
        protected internal override void Lf(string url, int method, byte[] data, int length, bool flag)
        {
            bool hasLength = length >= 0;
            if (!hasLength) 
            {
                length = data.Length;
            }
            bool skipAuthorization = !this.oauth.g() || this.omitAuthorization || this.authorization.p() != 0;
            if (!skipAuthorization) 
            {
                // When oauth.M() is true, oauth.s(false) runs before its value is taken. Only the
                // base is given that value, so authorization stays empty and the next call asks
                // oauth again.
                bool current = !this.oauth.M();
                if (!current) 
                {
                    this.oauth.s(false);
                }
                base.uK(this.oauth.h());
            }
            IAK fullUrl = new IAK();
            IAK savedAuthorization = new IAK();
            IAK savedContentType = new IAK();
            try 
            {
                bool keep = !this.omitAuthorization;
                if (!keep) 
                {
                    savedAuthorization.r(base.Dn());
                    base.uK("");
                }
                keep = !this.omitContentType;
                if (!keep) 
                {
                    savedContentType.r(base.DL());
                    this.uy("");
                }
                this.BuildUrl(url, fullUrl);
                this.dw(fullUrl.W());
                this.h(data, 0, length);
                this.r(method, flag);
            }
            finally
            {
                bool nothingSaved = savedAuthorization.p() <= 0;
                if (!nothingSaved) 
                {
                    base.uK(savedAuthorization.W());
                }
                nothingSaved = savedContentType.p() <= 0;
                if (!nothingSaved) 
                {
                    this.uy(savedContentType.W());
                }
                // Headers are cleared after each request except during an upload, where base.f
                // keeps them for the following chunk or finish call.
                bool keepHeaders = base.f;
                if (!keepHeaders) 
                {
                    this.Na();
                }
                this.NB();
                this.Dw();
            }
        }

        protected internal override void Dw()
        {
            this.omitAuthorization = false;
            this.omitContentType = false;
            this.omitUrlParameters = false;
            base.Dw();
        }

        /// <summary>
        /// Always throws IgK with a message such as Server Error [tag]: user message, or the error
        /// summary plus a period when there is no user message. Access-token errors get code 603
        /// and all others 600. A reply that cannot be parsed gives a fixed message.
        /// </summary>
        protected internal override void uo(IAK response)
        {
            IAK message = new IAK();
            base.k();
            try 
            {
                base.q.d(response.W());
                base.q.UN();
                base.q.nQ("/json/error/.tag");
                message.k("Server Error [%s]", new object[]
                {
                    this.d()
                });
                bool noUserMessage = !this.b("/json/user_message");
                if (!noUserMessage) 
                {
                    message.Q(": %s", new object[]
                    {
                        this.d()
                    });
                }
                else 
                {
                    bool noSummary = !this.b("/json/error_summary");
                    if (!noSummary) 
                    {
                        message.Q(": %s", new object[]
                        {
                            this.d()
                        });
                        message.sX('.');
                    }
                }
            }
            catch (Exception)
            {
                message.r("Unable to parse the response error from the received data.");
            }
            bool notAuthError = !message.su("invalid_access_token") && !message.su("expired_access_token");
            if (!notAuthError) 
            {
                throw new IgK(603, message.W());
            }
            throw new IgK(600, message.W());
        }

        /// <summary>
        /// Progress events reach the owner only when it implements WAl; the cancel array is passed
        /// through so the listener can set it.
        /// </summary>
        public override void BJ(int direction, int percentDone, bool[] cancel)
        {
            bool noListener = this.listener == null;
            if (!noListener) 
            {
                this.listener.BJ(direction, percentDone, cancel);
            }
        }

        /// <summary>
        /// Called by ParseEntries for each parsed entry; without a listener the values are dropped,
        /// but the entry stays in resources.
        /// </summary>
        public void L(string id, string name, string path, int type, string modified, long size, int access, string revision, string folderId, bool deleted)
        {
            bool noListener = this.listener == null;
            if (!noListener) 
            {
                this.listener.L(id, name, path, type, modified, size, access, revision, folderId, deleted);
            }
        }

        /// <summary>
        /// Forwards shared-link details to the listener when there is one; without a listener
        /// nothing happens.
        /// </summary>
        public void w(string id, string url, string name, string path, int kind, int access, string expires)
        {
            bool noListener = this.listener == null;
            if (!noListener) 
            {
                this.listener.w(id, url, name, path, kind, access, expires);
            }
        }
    }
}
