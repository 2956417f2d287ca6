/*
 * Three classes build on GraphDriveClient to work with files by path. OneDriveResource turns a
 * path into the client's remote path, or item id, and then calls one base operation such as
 * delete, download, create or update. SiteListing keeps drives, resources and sites in its own
 * lists, fills them from JSON responses, and passes events on to an owner that implements
 * IResourceForwarder. SharePointResource walks a path through site, optional subsites, document
 * library and item, caching the ids it finds. It sets pathLevel, which the public operations check
 * before they call the same base actions, so each action must come after the state it needs is
 * set.
 */
using QueryRewriting;
using System;

namespace QueryRewriting {
    internal sealed class OneDriveResource : GraphDriveClient {
        /// <summary>
        /// Kept from the constructor.
        /// </summary>
        private TransferClient transfer;

        /// <summary>
        /// Starts at -1 and is read and written through the OneDriveResourceIndex parameter;
        /// Refresh uses it only when it falls inside the resource list.
        /// </summary>
        private int resourceIndex;

        public OneDriveResource(object owner, object host, TransferClient transferClient) : base(owner, host) {
            transfer = transferClient;
            resourceIndex = -1;
        }

        /// <summary>
        /// Handles the OneDriveResourceIndex name. A read (reader.q() true) returns the index as
        /// text, a write stores reader.E() and returns an empty string, and any other name goes to
        /// the base class.
        /// </summary>
        protected internal override string GetParameterValue(ConfigReader2 reader) {
            string result;
            if (reader.k("OneDriveResourceIndex")) {
                if (reader.q()) {
                    result = resourceIndex + "";
                } else {
                    resourceIndex = reader.E();
                    result = "";
                }
            } else {
                result = base.GetParameterValue(reader);
            }
            return result;
        }

        public void Open(string path) {
            SetRemotePath(path);
            // The remote path must be set first, because DeleteVersion acts on whatever target the
            // client holds at that moment.
            DeleteVersion();
        }

        /// <summary>
        /// Picks the download target in one of two ways. If shared resources are listed and
        /// resourceIndex is within range, the drive id and item id come from that listed item.
        /// Otherwise the path is looked up and becomes the only entry in the resource list.
        /// </summary>
        public void Refresh(string path) {
            ResourceItem item = new ResourceItem();
            if (GetListSharedResources() && resourceIndex >= 0 && resourceIndex < GetResourceCount()) {
                ResourceItem selected = GetResourceAt(resourceIndex);
                SetDriveId(selected.A());
                SetRemoteId(selected.gW());
            } else {
                GetChildItem("", path, "", item);
                GetResourceList().Clear();
                GetResourceList().Add(item);
            }
            try {
                SetRemotePath(path);
                DownloadFile();
            } finally {
                SetDriveId("");
                SetRemoteId("");
            }
        }

        /// <summary>
        /// Checks whether a path exists by attempting a lookup; only As4Exception becomes false,
        /// and any other exception still propagates.
        /// </summary>
        public bool TryExecute(string path) {
            ResourceItem item = new ResourceItem();
            bool found;
            try {
                GetChildItem("", path, "", item);
                found = true;
            } catch (As4Exception) {
                found = false;
            }
            return found;
        }

        /// <summary>
        /// Loads the listing one page at a time, repeating ListChildren while A of the next-page
        /// link returns more than zero.
        /// </summary>
        public void ReadAll(string path) {
            SetRemotePath(path);
            bool more;
            do {
                ListChildren();
                more = ((EmptyArrays)this).A(GetResourcePageLink()) > 0;
            } while (more);
        }

        public void OpenWithFilter(string path, string folderName) {
            SetRemotePath(path);
            CreateFolder(folderName);
        }

        public void OpenAt(string path) {
            Open(path);
        }

        /// <summary>
        /// Looks the item up, sets the new name on that object and makes it the only entry in the
        /// resource list, which UpdateItem then sends for the path.
        /// </summary>
        public void SaveContent(string path, string newName) {
            ResourceItem item = new ResourceItem();
            GetChildItem("", path, "", item);
            item.So(newName);
            GetResourceList().Clear();
            GetResourceList().Add(item);
            SetRemotePath(path);
            UpdateItem();
        }

        public void OpenWithQuery(string path, string fileName) {
            SetRemotePath(path);
            // C(true) is called before CreateFile, on the same path target set just above.
            C(true);
            CreateFile(fileName);
        }

        /// <summary>
        /// Fills a folder buffer and a name buffer from destination through ContentSource.OV, then
        /// looks up the source item and the target folder. The source id is set only for the call
        /// to s, which gets the folder id and the new name, and is cleared straight after.
        /// </summary>
        public void MoveItem(string source, string destination) {
            ResourceItem sourceItem = new ResourceItem();
            ResourceItem targetFolder = new ResourceItem();
            TextBuffer folderPath = new TextBuffer();
            TextBuffer newName = new TextBuffer();
            ContentSource.OV(destination, folderPath, newName, false);
            GetChildItem("", source, "", sourceItem);
            GetChildItem("", folderPath.L(), "", targetFolder);
            SetRemotePath(source);
            SetRemoteId(sourceItem.gW());
            this.s(targetFolder.gW(), newName.L());
            SetRemoteId("");
        }
    }

    /// <summary>
    /// Keeps listing results in three of its own lists instead of the base class's storage: drive
    /// entries, resource entries and site entries. Base-class callbacks fill these lists, and
    /// forwarded events go on to the owner when it implements IResourceForwarder.
    /// </summary>
    internal class SiteListing : GraphDriveClient, IResourceForwarder, IApiSession, IDriveConfigurable {
        private AssertionList drives = new AssertionList();

        private AssertionList resources = new AssertionList();

        private AssertionList sites = new AssertionList();

        /// <summary>
        /// Query text that is appended to "/sites" when sites are listed; ResetState sets it back
        /// to "?search=*".
        /// </summary>
        private TextBuffer listSitesParams = new TextBuffer();

        /// <summary>
        /// Remains null when the owner is not an IResourceForwarder; every Forward method checks it
        /// and then does nothing.
        /// </summary>
        private IResourceForwarder forwarder = null;

        public SiteListing(object owner, object host) : base(owner, host) {
            if (owner is IResourceForwarder) {
                forwarder = (IResourceForwarder)owner;
            }
            ResetState();
        }

        public void SetTarget(string driveId) {
            SetDriveId(driveId);
        }

        /// <summary>
        /// Returns the base class's pending drives link. Paging loops use this as their test for
        /// another page.
        /// </summary>
        public string GetMaxResults() {
            string link = GetPendingDrivesLink();
            return link;
        }

        public override AssertionList GetDriveList() {
            return drives;
        }

        /// <summary>
        /// Returns the same list as GetDriveList.
        /// </summary>
        public AssertionList GetResourceItems() {
            return drives;
        }

        public override AssertionList GetResourceList() {
            return resources;
        }

        /// <summary>
        /// Returns the site list filled by GetCopyStatus.
        /// </summary>
        public AssertionList GetCopyPercentage() {
            return sites;
        }

        /// <summary>
        /// Clears the base state first, then this class's lists and the sites query.
        /// </summary>
        public override void Reset() {
            base.Reset();
            ResetState();
        }

        public void Load() {
            ListDrives();
        }

        /// <summary>
        /// Requests "/sites" plus listSitesParams. The old site list is cleared only after the
        /// request has been issued and just before the new response is read into it.
        /// </summary>
        public void GetDeltaLink() {
            TextBuffer url = new TextBuffer();
            BuildSitesUrl(url);
            this.v(url.L(), 1, "");
            sites.Clear();
            GetCopyStatus();
        }

        /// <summary>
        /// Handles several parameter names. Column names and values share listFieldNames as pairs:
        /// slot 2i holds the name of column i and slot 2i+1 its value. For example, a count of 3
        /// sizes the list to 6 slots, and column 1 uses slots 2 and 3. A write to SitesDisplayName
        /// fails the combined test, goes past every other check here and reaches the base class.
        /// </summary>
        protected internal override string GetParameterValue(ConfigReader2 reader) {
            int index, position;
            string name;
            string result = "";
            if (reader.k("ListSitesParams")) {
                if (reader.q()) {
                    result = listSitesParams.L();
                } else {
                    listSitesParams.k(reader.P());
                }
            } else if (reader.k("SitesDisplayName") && reader.q()) {
                index = reader.o();
                // Site indexes are zero-based and checked against the current site list; error 605
                // is thrown when out of range.
                if (index < 0 || index >= sites.Count) {
                    throw new As4Exception(605, "Invalid index.");
                }
                result = ((SiteEntry)sites[index]).t();
            } else if (reader.k("IncludeResourceColumns")) {
                if (reader.q()) {
                    result = expandListItem ? "True" : "False";
                } else {
                    expandListItem = reader.W();
                }
            } else if (reader.k("ResourceColumnsCount")) {
                if (reader.q()) {
                    // Halves the slot count because each column uses two slots.
                    result = (listFieldNames.k() / 2) + "";
                } else {
                    listFieldNames.D(reader.E() * 2);
                }
            } else if (reader.k("ResourceColumnsName")) {
                index = reader.o();
                if (index < 0 || index * 2 > listFieldNames.k()) {
                    throw new As4Exception(605, "Invalid index.");
                }
                if (reader.q()) {
                    result = listFieldNames.E(index * 2);
                } else {
                    listFieldNames.s(index * 2, reader.k());
                }
            } else if (reader.k("ResourceColumnsValue")) {
                index = reader.o();
                if (index < 0 || index * 2 > listFieldNames.k()) {
                    throw new As4Exception(605, "Invalid index.");
                }
                if (reader.q()) {
                    result = listFieldNames.E(index * 2 + 1);
                } else {
                    // A value write also updates listFieldValues, where the name sits just before
                    // its value. An existing name has the slot after it overwritten; a new name is
                    // appended followed by its value.
                    name = listFieldNames.E(index * 2);
                    listFieldNames.s(index * 2 + 1, reader.k());
                    position = listFieldValues.o(name);
                    if (position >= 0) {
                        listFieldValues.s(position + 1, reader.k());
                    } else {
                        listFieldValues.j(name);
                        listFieldValues.j(reader.k());
                    }
                }
            } else {
                result = base.GetParameterValue(reader);
            }
            return result;
        }

        /// <summary>
        /// Each DriveInfo reported by the base class is wrapped in a LibraryEntry, so drive lookups
        /// in the derived class cast to LibraryEntry.
        /// </summary>
        protected internal override void AddDrive(DriveInfo drive) {
            LibraryEntry entry = new LibraryEntry();
            entry.E(drive);
            drives.Add(entry);
        }

        protected internal override void ClearDrives() {
            drives.Clear();
        }

        /// <summary>
        /// Resources are stored as FileEntry objects, and GetResourceAt casts them back to
        /// ResourceItem.
        /// </summary>
        protected internal override void AddResource(ResourceItem item) {
            FileEntry entry = new FileEntry();
            entry.Sr(item);
            resources.Add(entry);
        }

        protected internal override void ClearResources() {
            resources.Clear();
        }

        protected internal override int GetResourceCount() {
            return resources.Count;
        }

        protected internal override ResourceItem GetResourceAt(int index) {
            ResourceItem item = (ResourceItem)resources[index];
            return item;
        }

        /// <summary>
        /// Forwards drive events as store events; kind is not passed on.
        /// </summary>
        protected internal override void RaiseDriveEvent(string id, string name, string path, int kind, string detail, string extra) {
            ForwardStore(id, name, path, detail, extra);
        }

        protected internal void ClearSites() {
            sites.Clear();
        }

        /// <summary>
        /// Reads the latest JSON response. When "/json/value" exists, the response is taken as a
        /// collection and each element is read with a 1-based path index, so a count of 2 reads [1]
        /// and [2]. Otherwise the whole "/json" object is read as a single site. Each site is
        /// stored and then forwarded.
        /// </summary>
        protected internal void GetCopyStatus() {
            TextBuffer path = new TextBuffer();
            SiteEntry site;
            if (h("/json/value")) {
                M("/json/value");
                int count = v();
                for (int index = 1; index <= count; index++) {
                    site = new SiteEntry();
                    path.C("/json/value/[%d]", new object[] { index });
                    ReadSiteEntry(path.L(), site);
                    sites.Add(site);
                    ForwardSite(site.h(), site.B(), site.P());
                }
            } else {
                site = new SiteEntry();
                ReadSiteEntry("/json", site);
                sites.Add(site);
                ForwardSite(site.h(), site.B(), site.P());
            }
        }

        private void ResetState() {
            drives.Clear();
            resources.Clear();
            sites.Clear();
            // The drive listing scope is set to 2 each time state is reset.
            SetListDrivesScope(2);
            listSitesParams.k("?search=*");
        }

        private void BuildSitesUrl(TextBuffer url) {
            url.k("/sites");
            url.B(listSitesParams.L());
        }

        /// <summary>
        /// Fields missing from the response are left as they are on the entry.
        /// </summary>
        private void ReadSiteEntry(string path, SiteEntry site) {
            if (r(path, "/id")) {
                site.N(E());
            }
            if (r(path, "/name")) {
                site.B(E());
            }
            if (r(path, "/webUrl")) {
                site.v(E());
            }
            if (r(path, "/displayName")) {
                site.L(E());
            }
        }

        public void ForwardStore(string id, string name, string path, string detail, string extra) {
            if (forwarder != null) {
                forwarder.ForwardStore(id, name, path, detail, extra);
            }
        }

        public void ForwardSite(string siteId, string siteName, string webUrl) {
            if (forwarder != null) {
                forwarder.ForwardSite(siteId, siteName, webUrl);
            }
        }

        public override void ForwardFlags(int code, int count, bool[] flags) {
            if (forwarder != null) {
                forwarder.ForwardFlags(code, count, flags);
            }
        }

        /// <summary>
        /// The parent argument is dropped when the insert is forwarded as a record.
        /// </summary>
        public override void ForwardInsert(string id, string name, string path, string parent, int kind, string detail, string extra, long size, string info, bool flag) {
            ForwardRecord(id, name, path, kind, detail, extra, size, info, flag);
        }

        public void ForwardRecord(string id, string name, string path, int kind, string detail, string extra, long size, string info, bool flag) {
            if (forwarder != null) {
                forwarder.ForwardRecord(id, name, path, kind, detail, extra, size, info, flag);
            }
        }
    }

    /// <summary>
    /// Resolves paths of the form site[/subsite...]/library[/item path] against SharePoint through
    /// the Graph client. pathLevel records the depth reached by the last resolution: 0 means no
    /// site, 1 a site, 2 a library root, and 3 an item inside a library.
    /// </summary>
    internal sealed class SharePointResource : SiteListing {
        private TransferClient transfer;

        /// <summary>
        /// Set to true while a path is being resolved and while Traverse lists root sites.
        /// </summary>
        public bool InOperation;

        private int resourceIndex;

        private bool includeSubsites;

        /// <summary>
        /// Starts at -1 and is reset to -1 at the start of each ResolvePath call.
        /// </summary>
        private int pathLevel;

        /// <summary>
        /// Name of the last site found by FindSite and its id. They let a repeated lookup of the
        /// same name skip the site listing.
        /// </summary>
        private TextBuffer cachedSiteName;

        private TextBuffer cachedSiteId;

        /// <summary>
        /// Name of the last matched document library and its drive id, used by FindLibrary in the
        /// same way.
        /// </summary>
        private TextBuffer cachedLibraryName;

        private TextBuffer cachedDriveId;

        /// <summary>
        /// Site path (the site name plus any subsite segments) that ResolveSite last resolved.
        /// TryUseCachedSite compares new paths against it.
        /// </summary>
        private TextBuffer resolvedSitePath;

        public SharePointResource(object owner, object host, TransferClient transferClient) : base(owner, host) {
            transfer = transferClient;
            InOperation = false;
            resourceIndex = -1;
            pathLevel = -1;
            includeSubsites = false;
            cachedSiteName = new TextBuffer();
            cachedSiteId = new TextBuffer();
            cachedLibraryName = new TextBuffer();
            cachedDriveId = new TextBuffer();
            resolvedSitePath = new TextBuffer();
        }

        /// <summary>
        /// Adds the SharePointResourceIndex and IncludeSharePointSubsites names; all other names
        /// are handled by SiteListing.
        /// </summary>
        protected internal override string GetParameterValue(ConfigReader2 reader) {
            string result;
            if (reader.k("SharePointResourceIndex")) {
                if (reader.q()) {
                    result = resourceIndex + "";
                } else {
                    resourceIndex = reader.E();
                    result = "";
                }
            } else if (reader.k("IncludeSharePointSubsites")) {
                if (reader.q()) {
                    result = includeSubsites ? "True" : "False";
                } else {
                    includeSubsites = reader.W();
                    result = "";
                }
            } else {
                result = base.GetParameterValue(reader);
            }
            return result;
        }

        /// <summary>
        /// Only an item inside a library (level 3) can be deleted; sites and library roots are
        /// rejected with error 601.
        /// </summary>
        public void DeleteResource(string path) {
            ResolvePath(path);
            if (pathLevel < 3) {
                throw new As4Exception(601, "Deleting Sites or Document Libraries is not supported. Target must be a resource within a Document Library.");
            }
            DeleteVersion();
        }

        public void DownloadResource(string path) {
            ResolvePath(path);
            if (pathLevel < 3) {
                throw new As4Exception(601, "The specified resource is a folder or container and cannot be downloaded.");
            }
            DownloadFile();
        }

        /// <summary>
        /// Returns false for any As4Exception during resolution, such as a missing site or library.
        /// Only item paths are fetched with GetResource; site and library paths count as found once
        /// resolved.
        /// </summary>
        public bool TryNavigate(string path) {
            bool found;
            try {
                ResolvePath(path);
                if (pathLevel >= 3) {
                    GetResource();
                }
                found = true;
            } catch (As4Exception) {
                found = false;
            }
            return found;
        }

        /// <summary>
        /// Lists what sits under the resolved path. Level 0 lists sites, level 1 lists the site's
        /// libraries, and levels 2 and 3 page through folder children.
        /// </summary>
        public void Traverse(string path) {
            ResolvePath(path);
            bool more;
            switch (pathLevel) {
            case 0:
                InOperation = true;
                // The site query is reset to a full search before listing. The loop after it
                // forwards only sites whose URL is not a subsite URL, because pathLevel is 0 in
                // this branch.
                VVU("ListSitesParams=?search=*");
                GetDeltaLink();
                InOperation = false;
                for (int index = 0; index < GetCopyPercentage().Count; index++) {
                    SiteEntry site = (SiteEntry)GetCopyPercentage()[index];
                    string siteId = site.h();
                    string siteName = site.B();
                    string webUrl = site.P();
                    if (pathLevel > 0 || !IsSubsiteUrl(webUrl)) {
                        ForwardSite(siteId, siteName, webUrl);
                    }
                }
                break;
            case 1:
                // With subsites enabled, the subsites of the current site are requested before its
                // drives are paged in.
                if (includeSubsites) {
                    TextBuffer parameters = new TextBuffer();
                    parameters.k("ListSitesParams=/");
                    parameters.B(GetSiteId());
                    parameters.B("/sites");
                    VVU(parameters.L());
                    GetDeltaLink();
                }
                // Pages through drives while A of the pending drives link returns more than zero.
                do {
                    Load();
                    more = ((EmptyArrays)this).A(GetMaxResults()) > 0;
                } while (more);
                break;
            case 2:
            case 3:
                do {
                    ListChildren();
                    more = ((EmptyArrays)this).A(GetResourcePageLink()) > 0;
                } while (more);
                break;
            }
        }

        /// <summary>
        /// Folders can be created in a library root or below it (level 2 or more), never at site
        /// level.
        /// </summary>
        public void CreateResource(string path, string folderName) {
            ResolvePath(path);
            if (pathLevel < 2) {
                throw new As4Exception(601, "Creating Sites or Document Libraries is not supported. Target must be within an existing Document Library.");
            }
            CreateFolder(folderName);
        }

        public void RemoveEntry(string path) {
            DeleteResource(path);
        }

        /// <summary>
        /// Loads the item into the resource list, renames the first entry and sends it with
        /// UpdateItem.
        /// </summary>
        public void RenameResource(string path, string newName) {
            ResolvePath(path);
            if (pathLevel < 3) {
                throw new As4Exception(601, "Renaming Sites or Document Libraries is not supported. Target must be a resource within a Document Library.");
            }
            GetResource();
            FileEntry entry = (FileEntry)GetResourceList()[0];
            entry.So(newName);
            UpdateItem();
        }

        public void UploadFile(string path, string fileName) {
            ResolvePath(path);
            if (pathLevel < 2) {
                throw new As4Exception(601, "Uploading directly to Sites or Root is not supported. Target must be a Document Library or a folder within it.");
            }
            // C(true) is called before CreateFile, as in the OneDrive upload.
            C(true);
            CreateFile(fileName);
        }

        /// <summary>
        /// The destination folder must be resolved first and its id read from the loaded resource,
        /// because resolving the source afterwards replaces the drive and path targets. s then runs
        /// against the source target with the saved destination id.
        /// </summary>
        public void CopyResource(string source, string destination) {
            TextBuffer destinationFolder = new TextBuffer();
            TextBuffer destinationName = new TextBuffer();
            ContentSource.OV(destination, destinationFolder, destinationName, false);
            ResolvePath(destinationFolder.L());
            if (pathLevel < 2) {
                throw new As4Exception(601, "Copying to Sites or Root is not supported. Destination must be within a Document Library.");
            }
            GetResource();
            string destinationId = ((FileEntry)GetResourceList()[0]).gW();
            ResolvePath(source);
            if (pathLevel < 3) {
                throw new As4Exception(601, "Copying Sites or Document Libraries is not supported. Source must be a resource within a Document Library.");
            }
            this.s(destinationId, destinationName.L());
        }

        /// <summary>
        /// Consumes the path from the front. The cached site prefix is tried first, then site and
        /// subsites, then library and item. For a path with a site, a library and one more segment,
        /// the site step leaves two segments, the library step leaves one, and the level ends at 3.
        /// An empty path stops at level 0.
        /// </summary>
        private void ResolvePath(string path) {
            InOperation = true;
            pathLevel = -1;
            TextBuffer remaining = new TextBuffer();
            remaining.k(path);
            TryUseCachedSite(remaining);
            if (pathLevel != 1) {
                ResolveSite(remaining);
            }
            // Library resolution is skipped when nothing is left or when there is no site.
            if (remaining.q() > 0 && pathLevel != 0) {
                ResolveLibrary(remaining);
            }
            InOperation = false;
        }

        /// <summary>
        /// Compares the path segment by segment with resolvedSitePath. Only if every cached segment
        /// matches does it strip that prefix, set level 1 and reuse the cached site id, so no site
        /// lookup is needed. Any mismatch returns with the path unchanged.
        /// </summary>
        private void TryUseCachedSite(TextBuffer path) {
            if (resolvedSitePath.q() != 0 && cachedSiteId.q() != 0) {
                TextBuffer remaining = new TextBuffer();
                TextBuffer cached = new TextBuffer();
                remaining.k(path.L());
                cached.k(resolvedSitePath.L());
                while (cached.q() > 0) {
                    TextBuffer segment = new TextBuffer();
                    TextBuffer cachedSegment = new TextBuffer();
                    TakeFirstSegment(remaining, segment);
                    TakeFirstSegment(cached, cachedSegment);
                    if (((EmptyArrays)this).j(segment.L(), cachedSegment.L()) != 0) {
                        return;
                    }
                }
                pathLevel = 1;
                path.k(remaining.L());
                SetSiteId(cachedSiteId.L());
            }
        }

        /// <summary>
        /// Resolves the first segment as a top-level site. When subsites are enabled, it keeps
        /// taking further segments while each one names a subsite of the site found so far. A
        /// segment is treated as a subsite only if FindSubsite changed cachedSiteId. If it did not,
        /// the segment is left for library resolution.
        /// </summary>
        private void ResolveSite(TextBuffer path) {
            TextBuffer siteName = new TextBuffer();
            TakeFirstSegment(path, siteName);
            if (siteName.q() == 0) {
                pathLevel = 0;
            } else {
                VVU("ListSitesParams=?search=*");
                FindSite(siteName);
                pathLevel = 1;
                TextBuffer sitePath = new TextBuffer();
                sitePath.k(siteName.L());
                while (path.q() > 0) {
                    TextBuffer nextSegment = new TextBuffer();
                    PeekFirstSegment(path, nextSegment);
                    if (nextSegment.q() == 0 || !includeSubsites) {
                        break;
                    }
                    TextBuffer previousSiteId = new TextBuffer();
                    previousSiteId.k(cachedSiteId.L());
                    FindSubsite(nextSegment);
                    if (((EmptyArrays)this).C(cachedSiteId.L(), previousSiteId.L()) == 0) {
                        break;
                    }
                    TextBuffer subsite = new TextBuffer();
                    TakeFirstSegment(path, subsite);
                    sitePath.B("/");
                    sitePath.B(subsite.L());
                }
                // Saves the full site path so the next ResolvePath can skip these lookups.
                resolvedSitePath.k(sitePath.L());
            }
        }

        private void ResolveLibrary(TextBuffer path) {
            TextBuffer libraryName = new TextBuffer();
            TakeFirstSegment(path, libraryName);
            if (libraryName.q() > 0) {
                FindLibrary(libraryName);
                pathLevel = path.q() > 0 ? 3 : 2;
                SetItemPath(path);
            }
        }

        private void FindSite(TextBuffer siteName) {
            if (cachedSiteName.q() > 0 && cachedSiteName.IB(siteName.L())) {
                SetSiteId(cachedSiteId.L());
            } else {
                bool found = false;
                TextBuffer nextLink = new TextBuffer();
                GetDeltaLink();
                do {
                    for (int index = 0; index < GetCopyPercentage().Count; index++) {
                        SiteEntry site = (SiteEntry)GetCopyPercentage()[index];
                        string webUrl = site.P();
                        string name = site.B();
                        if (pathLevel > 0 || !IsSubsiteUrl(webUrl)) {
                            if (((EmptyArrays)this).j(siteName.L(), name) == 0) {
                                SetSiteId(site.h());
                                cachedSiteName.k(siteName.L());
                                cachedSiteId.k(site.h());
                                cachedLibraryName.v();
                                cachedDriveId.v();
                                found = true;
                                break;
                            }
                        }
                    }
                    nextLink.v();
                    if (!found && E("/json/@odata.nextLink", nextLink)) {
                        // Absolute URL and query-option settings are switched on before the
                        // next-page request is made from the returned link.
                        SetUseAbsoluteUrl(true);
                        SetAppendQueryOptions(true);
                        this.v(nextLink.L(), 1, "");
                        ClearSites();
                        GetCopyStatus();
                    }
                } while (!found && nextLink.q() > 0);
                if (!found) {
                    throw new As4Exception(604, "SharePoint site not found.");
                }
            }
        }

        /// <summary>
        /// Counts '/' characters from the first one after the host, ignoring one trailing slash,
        /// and treats three or more as a subsite. For example, a path of /sites/team gives 2 and
        /// counts as top level; /sites/team/sub gives 3; /sites/team/ also gives 2. URLs that are
        /// empty, have no "://" or have no path are not subsites.
        /// </summary>
        private bool IsSubsiteUrl(string url) {
            TextBuffer buffer = new TextBuffer();
            buffer.k(url);
            bool result;
            if (buffer.q() == 0) {
                result = false;
            } else {
                int schemeEnd = buffer.IF("://");
                if (schemeEnd == -1) {
                    result = false;
                } else {
                    int pathStart = buffer.A("/", schemeEnd + 3);
                    if (pathStart == -1) {
                        result = false;
                    } else {
                        int slashCount = 0, end = buffer.q();
                        if (buffer.JN(end - 1) == '/') {
                            end--;
                        }
                        for (int index = pathStart; index < end; index++) {
                            if (buffer.JN(index) == '/') {
                                slashCount++;
                            }
                        }
                        result = slashCount >= 3;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Limits the site search to children of the current site. If none match, the cached site
        /// id and name are restored, so ResolveSite sees the id unchanged and ends the subsite
        /// walk.
        /// </summary>
        private void FindSubsite(TextBuffer name) {
            TextBuffer savedSiteId = new TextBuffer();
            TextBuffer savedSiteName = new TextBuffer();
            savedSiteId.k(cachedSiteId.L());
            savedSiteName.k(cachedSiteName.L());
            TextBuffer parameters = new TextBuffer();
            parameters.k("ListSitesParams=/");
            parameters.B(savedSiteId.L());
            parameters.B("/sites");
            VVU(parameters.L());
            try {
                FindSite(name);
            } catch (As4Exception) {
                cachedSiteId.k(savedSiteId.L());
                cachedSiteName.k(savedSiteName.L());
            }
        }

        /// <summary>
        /// Looks the library name up among the current site's drives, reusing the cached drive id
        /// when the name matches the last library found. Error 604 is thrown when no drive matches.
        /// </summary>
        private void FindLibrary(TextBuffer libraryName) {
            if (cachedLibraryName.q() > 0 && cachedLibraryName.IB(libraryName.L())) {
                SetTarget(cachedDriveId.L());
            } else {
                bool found = false;
                Load();
                for (int index = 0; index < GetResourceItems().Count; index++) {
                    LibraryEntry library = (LibraryEntry)GetResourceItems()[index];
                    if (((EmptyArrays)this).j(libraryName.L(), library.Y()) == 0) {
                        SetTarget(library.D());
                        cachedLibraryName.k(libraryName.L());
                        cachedDriveId.k(library.D());
                        found = true;
                        break;
                    }
                }
                if (!found) {
                    throw new As4Exception(604, "SharePoint document library not found.");
                }
            }
        }

        /// <summary>
        /// A remaining item path gets a leading "/". With nothing remaining, path and id are
        /// cleared so the target is the library root.
        /// </summary>
        private void SetItemPath(TextBuffer path) {
            if (path.q() > 0) {
                TextBuffer itemPath = new TextBuffer();
                itemPath.k("/");
                itemPath.B(path.L());
                SetRemotePath(itemPath.L());
            } else {
                SetRemotePath("");
                SetRemoteId("");
            }
        }

        /// <summary>
        /// Takes the first segment out of path, leaving only the rest in path.
        /// </summary>
        private void TakeFirstSegment(TextBuffer path, TextBuffer segment) {
            TextBuffer rest = new TextBuffer();
            ContentSource.OV(path.L(), segment, rest, true);
            path.k(rest.L());
        }

        /// <summary>
        /// Like TakeFirstSegment, but path is left unchanged.
        /// </summary>
        private void PeekFirstSegment(TextBuffer path, TextBuffer segment) {
            TextBuffer rest = new TextBuffer();
            ContentSource.OV(path.L(), segment, rest, true);
        }
    }
}
