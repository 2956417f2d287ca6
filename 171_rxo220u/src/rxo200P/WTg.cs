/*
 * Lists and downloads files from Google Drive through its v3 REST endpoints. A listing fetches the
 * root folder id, queries every folder in parallel tasks and links them into a ResourceTree under
 * the root and a synthetic SharedWithMe node. The tree is cut to the requested path and depth,
 * files whose parents lie in that subtree are queried, and the result is flattened into WPB
 * entries plus a map from path to file id. X runs a depth-0 listing of the object's parent folder
 * and uses that map to find the id it downloads.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using System.Runtime.Versioning;
using rxo200P;

namespace rxo200P {
    sealed class WTg {
        /// <summary>
        /// Runs Drive file queries on a thread pool and gathers the results; the constructor used
        /// picks the queries: given parent ids, shared-with-me items only, or all folders.
        /// </summary>
        private sealed class ResourceLister : cW {
            private readonly iVj nextLevelConnection;
            private readonly iBq connInfo;
            private readonly ked<string> queryClauses;
            private readonly bool sharedWithMeOnly;
            private readonly ked<DriveResource> resources = new ked<DriveResource>();
            /// <summary>
            /// Counts finished tasks, successful or failed, and is what DownloadProcess waits on;
            /// queryException keeps only the last failure.
            /// </summary>
            private int numQueries = 0;
            private System.Exception queryException = null;

            public ResourceLister(iVj nextLevelConnection, iBq connInfo) {
                this.nextLevelConnection = nextLevelConnection;
                this.connInfo = connInfo;
                this.queryClauses = null;
                this.sharedWithMeOnly = false;
            }

            public ResourceLister(iVj nextLevelConnection, iBq connInfo, bool sharedWithMeOnly) {
                this.nextLevelConnection = nextLevelConnection;
                this.connInfo = connInfo;
                this.queryClauses = null;
                this.sharedWithMeOnly = sharedWithMeOnly;
            }

            public ResourceLister(iVj nextLevelConnection, iBq connInfo, ked<string> queryClauses) {
                this.nextLevelConnection = nextLevelConnection;
                this.connInfo = connInfo;
                this.queryClauses = queryClauses;
                this.sharedWithMeOnly = false;
            }

            public ked<DriveResource> DownloadProcess() {
                ked<string> queries = new ked<string>();
                if (queryClauses != null && queryClauses.EL() > 0) {
                    // Parent ids are grouped 50 per query, so 120 ids give three queries covering
                    // 50, 50 and 20. Each reads like mimeType!='…folder' AND ('id1' in parents or
                    // 'id2' in parents).
                    int batchSize = 50;
                    int objIndex = 0;
                    while (objIndex < queryClauses.EL()) {
                        iPT data = new iPT("mimeType!='application/vnd.google-apps.folder'");
                        data.bz(" AND (");
                        int csvIndex = 0;
                        for (int i = objIndex; i < objIndex + batchSize && i < queryClauses.EL(); ++i) {
                            // The synthetic SharedWithMe id is no Drive folder, so it is left out;
                            // a batch holding only that id adds no query.
                            if (LF.CY(queryClauses.GD(i), "SharedWithMe")) continue;
                            if (csvIndex > 0) {
                                data.bz(" or ");
                            }
                            ++csvIndex;
                            data.bz("'").bz(queryClauses.GD(i)).bz("' in parents");
                        }
                        data.bz(")");
                        if (csvIndex > 0) {
                            queries.Add(data.ToString());
                        }
                        objIndex += batchSize;
                    }
                } else {
                    // With no parent ids, the query is either the non-folder items marked
                    // sharedWithMe or every folder.
                    if (sharedWithMeOnly) {
                        queries.Add("mimeType!='application/vnd.google-apps.folder' AND sharedWithMe=true");
                    } else {
                        queries.Add("mimeType='application/vnd.google-apps.folder'");
                    }
                }

                // The pool size comes from MaxThreads, with 5 given to LF.Ch next to it.
                kHV threadExecutor = new kHV(this, LF.Ch(connInfo.bP("MaxThreads"), 5));
                try {
                    int queryCount = queries.EL();
                    for (int i = 0; i < queries.EL(); ++i) {
                        threadExecutor.s(new ListTask(i, queries.GD(i), nextLevelConnection, connInfo, resources));
                    }
                    // Loops on LF.n until numQueries, raised in ya and wL, reaches the task count,
                    // so each task must end in one of those two calls. When no query was built,
                    // queryCount is 0 and the loop exits after one pass.
                    do {
                        LF.n(new object(), 20);
                    } while (this.numQueries < queryCount);
                    // A failure surfaces only after every task has finished, wrapped in HB.
                    if (queryException != null) {
                        throw new HB("", LF.jQ(queryException));
                    }
                } finally {
                    threadExecutor.t();
                }

                return resources;
            }

            public void Rx(cZ runner) {
            }

            public void RS(cZ runner) {
            }

            public void Rj(cZ runner) {
            }

            public void yy(cZ runner, ci task) {
            }

            /// <summary>
            /// Interlocked keeps the count right when tasks finish on different threads.
            /// </summary>
            public void ya(cZ runner, ci task) {
                System.Threading.Interlocked.Increment(ref numQueries);
            }

            public void wL(cZ runner, ci task, System.Exception e) {
                System.Threading.Interlocked.Increment(ref numQueries);
                this.queryException = e;
            }

            private sealed class ListTask : ci, WB {
                private readonly int taskIndex;
                private readonly string queryClause;
                private readonly iVj nextLevelConnection;
                private readonly iBq connInfo;
                private readonly ked<DriveResource> resources;

                public ListTask(int taskIndex, string queryClause, iVj nextLevelConnection, iBq connInfo, ked<DriveResource> resources) {
                    this.taskIndex = taskIndex;
                    this.queryClause = queryClause;
                    this.nextLevelConnection = nextLevelConnection;
                    this.resources = resources;
                    // Each task keeps the iBq from keV.d() after LF.XC has been given the shared
                    // connInfo, rather than the shared object itself.
                    iBq newConnInfo = keV.d();
                    LF.XC(connInfo, newConnInfo, false);
                    this.connInfo = newConnInfo;
                }

                public void RT(cZ runner) {
                    // List files.
                    string pageToken = null;
                    // Pages through files.list 1000 items at a time, asking only for id, name,
                    // parents, shared and modifiedTime, and repeats with the returned
                    // nextPageToken until LF.Sk holds for it.
                    do {
                        ked<ON> data = new ked<ON>();
                        data.Add(new ON("supportsAllDrives", "true"));
                        data.Add(new ON("corpora", "user"));
                        data.Add(new ON("fields", "files(id,name,parents,shared,modifiedTime),nextPageToken"));
                        data.Add(new ON("pageSize", "1000"));
                        data.Add(new ON("includeItemsFromAllDrives", "true"));
                        if (pageToken != null) data.Add(new ON("pageToken", pageToken));
                        data.Add(new ON("q", queryClause));

                        WN clh = new WN(nextLevelConnection);
                        clh.d("/json/files");
                        clh.t("/json/nextPageToken");
                        clh.I(false);
                        // clh.e receives this task, whose Hw turns an entry's fields into a
                        // DriveResource added to resources.
                        clh.e(this);

                        Wi conn = new Wi(connInfo);
                        conn.Av("https://www.googleapis.com/drive/v3/files" + Mc.A(data));
                        conn.k("Bearer " + connInfo.bP("token"));
                        conn.n("application/json");
                        conn.ld("application/json");
                        WyT request = new WyT(conn, clh);
                        request.X();

                        pageToken = clh.W();
                    } while (!LF.Sk(pageToken));
                }

                public void Hw(iVj conn) {
                    iBq connInfo = conn.Ka();
                    // -1 marks a missing modifiedTime, the same value DriveResource uses by
                    // default.
                    long modifiedTimeMs = !LF.Sk(connInfo.bP("modifiedTime")) ? HT.h(connInfo.bP("modifiedTime")).ey() : -1;
                    DriveResource resource = new DriveResource(connInfo.bP("id"), connInfo.bP("name"), modifiedTimeMs);
                    bool shared = LF.Cf(connInfo.bP("shared"), false);
                    int parentCount = connInfo.bG("parents");
                    string[] parentIds = new string[0];
                    // A shared item with no parents gets the parent SharedWithMe so it lands under
                    // that synthetic node; an unshared item with no parents keeps an empty array
                    // and matches no node. Items with several parents keep them all.
                    if (parentCount == 0 && shared) {
                        parentIds = new[] { "SharedWithMe" };
                    } else if (parentCount > 0) {
                        parentIds = new string[parentCount];
                        for (int i = 0; i < parentCount; ++i) parentIds[i] = connInfo.PK("parents", i);
                    }
                    resource.SetParentIds(parentIds);
                    this.resources.Add(resource);
                }

                public string Pu() {
                    // For task 3 the name is GetGoogleDriveResources-3.
                    string name = "GetGoogleDriveResources-" + this.taskIndex;
                    return name;
                }
            }
        }

        /// <summary>
        /// Hierarchy built from flat Drive listings by matching each item's parent ids against node
        /// ids. fileIds is filled by GetTables and maps each file's path to its Drive id.
        /// </summary>
        private sealed class ResourceTree {
            private readonly DriveResource root;
            private readonly iii<string, string> fileIds = new iii<string, string>();

            public ResourceTree(DriveResource root) {
                this.root = root;
            }

            public ResourceTree(string rootId) {
                this.root = new DriveResource(rootId, "root", -1);
                // The SharedWithMe node has the root as parent and is the root's first child,
                // which AddFolders relies on by starting from child 0.
                root.AddChild(new DriveResource("SharedWithMe", "SharedWithMe", new string[]{rootId}));
            }

            /// <summary>
            /// Works through searchStack from the root and SharedWithMe. Each folder listing the
            /// current node's id among its parents is queued, so its own subfolders are found next,
            /// and is added under every node with a matching id. Folders reachable from neither
            /// start are left out.
            /// </summary>
            public void AddFolders(ked<DriveResource> values) {
                iTX<DriveResource> searchStack = new iTX<DriveResource>();
                searchStack.Add(this.root);
                searchStack.Add(this.root.GetChildren().GD(0));
                while (searchStack.c() > 0) {
                    DriveResource searchItem = searchStack.n(0);
                    foreach (DriveResource value in values.l()) {
                        if (!LF.CX(value.GetParentIds(), searchItem.GetId())) continue;
                        searchStack.Add(value);
                        // AddFolder receives the id in its parameter called name and the display
                        // name in the one called path.
                        this.AddFolder(this.root, value.GetId(), value.GetName(), value.GetModifiedTimeMs(), value.GetParentIds());
                    }
                }
            }

            /// <summary>
            /// Files go under every node whose id is among their parents; files whose parents are
            /// absent from the tree are dropped.
            /// </summary>
            public void AddFiles(ked<DriveResource> values) {
                foreach (DriveResource value in values.l()) this.AddResource(this.root, value.GetId(), value.GetName(), true, value.GetModifiedTimeMs(), value.GetParentIds());
            }

            /// <summary>
            /// An unknown path gives null. Otherwise depth -1 keeps every level, 0 keeps only the
            /// subtree root, and 1 keeps the root and its direct children.
            /// </summary>
            public ResourceTree GetSubTree(string locPath, int depth) {
                ResourceTree subTree = this.FindSubTree(locPath);
                if (subTree != null) this.LimitDepth(subTree.root, 0, depth);
                return subTree;
            }

            public ked<string> GetIds() {
                ked<string> ids = new ked<string>();
                this.CollectIds(this.root, ids);
                return ids;
            }

            public ked<WPB> GetTables(string currentSchema) {
                ked<WPB> locations = new ked<WPB>();
                this.CollectTables(this.root, currentSchema, locations);
                return locations;
            }

            public iii<string, string> GetFileIds() {
                return fileIds;
            }

            public bool ContainsId(string id) {
                bool found = this.ContainsId(this.root, id);
                return found;
            }

            private void AddFolder(DriveResource containingRoot, string name, string path, long modifiedTimeMs, string[] parentIds) {
                this.AddResource(containingRoot, name, path, false, modifiedTimeMs, parentIds);
            }

            /// <summary>
            /// Recurses through the whole tree, so an item whose parent appears at several places
            /// is added under each of them.
            /// </summary>
            private void AddResource(DriveResource containingRoot, string name, string path, bool isFile, long modifiedTimeMs, string[] parentIds) {
                if (LF.CX(parentIds, containingRoot.GetId())) {
                    containingRoot.AddChild(new DriveResource(name, path, isFile, parentIds, modifiedTimeMs));
                }

                foreach (DriveResource location in containingRoot.GetChildren().l()) {
                    this.AddResource(location, name, path, isFile, modifiedTimeMs, parentIds);
                }
            }

            private ResourceTree FindSubTree(string path) {
                ResourceTree subRoot = null;
                string[] locPathParts = LF.Dn(path, "/");
                int p = 0;
                iTX<DriveResource> searchStack = new iTX<DriveResource>();
                searchStack.Add(this.root);
                while (searchStack.c() > 0) {
                    DriveResource searchItem = searchStack.n(0);
                    // An empty path returns the whole tree; otherwise each step looks among the
                    // current node's children for the next path part. With locPathParts {"a","b"}
                    // the walk goes root, a, b and returns the subtree at b; if a part matches no
                    // child, nothing is queued and the result is null.
                    if (p == locPathParts.Length || LF.Sk(path)) {
                        subRoot = new ResourceTree(searchItem);
                        break;
                    }

                    foreach (DriveResource location in searchItem.GetChildren().l()) {
                        if (LF.CY(location.GetName(), locPathParts[p])) {
                            searchStack.Add(location);
                            p++;
                            break;
                        }
                    }
                }

                return subRoot;
            }

            /// <summary>
            /// s is subRoot's level below the subtree root, starting at 0.
            /// </summary>
            private void LimitDepth(DriveResource subRoot, int s, int depth) {
                if (depth != -1 && s + 1 > depth) {
                    subRoot.ClearChildren();
                    return;
                }
                foreach (DriveResource location in subRoot.GetChildren().l()) this.LimitDepth(location, s + 1, depth);
            }

            private void CollectIds(DriveResource currentRoot, ked<string> ids) {
                ids.Add(currentRoot.GetId());
                foreach (DriveResource location in currentRoot.GetChildren().l()) this.CollectIds(location, ids);
            }

            /// <summary>
            /// Paths join folder names with "/" under currentPath, the requested folder path: in
            /// "docs", a file a.txt inside folder x becomes docs/x/a.txt. Only files become
            /// entries; folders just extend the path.
            /// </summary>
            private void CollectTables(DriveResource currentRoot, string currentPath, ked<WPB> locations) {
                foreach (DriveResource location in currentRoot.GetChildren().l()) {
                    string locName = !LF.Sk(currentPath) ? currentPath + "/" + location.GetName() : location.GetName();
                    if (location.IsFile()) {
                        // The same path goes into fileIds, which is how X finds the Drive id for a
                        // name.
                        WPB locTable = new WPB(5, locName, location.GetName(), true, location.GetModifiedTimeMs());
                        fileIds.d(locName, location.GetId());
                        locations.Add(locTable);
                    } else {
                        this.CollectTables(location, locName, locations);
                    }
                }
            }

            private bool ContainsId(DriveResource currentRoot, string id) {
                bool foundId = currentRoot.GetId().Equals(id);
                foreach (DriveResource location in currentRoot.GetChildren().l()) {
                    foundId |= this.ContainsId(location, id);
                }

                return foundId;
            }
        }

        private sealed class DriveResource {
            private readonly string id;
            private readonly string name;
            private string[] parentIds;
            private readonly bool isFile;
            /// <summary>
            /// -1 stands for no known time and is kept by the constructor that takes parentIds.
            /// </summary>
            private long modifiedTimeMs = -1;
            private ked<DriveResource> children = new ked<DriveResource>();

            public DriveResource(string id, string name, long modifiedTimeMs) {
                this.id = id;
                this.name = name;
                this.isFile = false;
                this.parentIds = null;
                this.modifiedTimeMs = modifiedTimeMs;
            }

            public DriveResource(string id, string name, string[] parentIds) {
                this.id = id;
                this.name = name;
                this.isFile = false;
                this.parentIds = parentIds;
            }

            public DriveResource(string id, string name, bool isFile, string[] parentIds, long modifiedTimeMs) {
                this.id = id;
                this.name = name;
                this.isFile = isFile;
                this.parentIds = parentIds;
                this.modifiedTimeMs = modifiedTimeMs;
            }

            public void AddChild(DriveResource value) {
                this.children.Add(value);
            }

            public string GetId() {
                string id = this.id;
                return id;
            }

            public string GetName() {
                string name = this.name;
                return name;
            }

            public ked<DriveResource> GetChildren() {
                ked<DriveResource> children = this.children;
                return children;
            }

            public string[] GetParentIds() {
                string[] parentIds = this.parentIds;
                return parentIds;
            }

            public void SetParentIds(string[] parentIds) {
                this.parentIds = parentIds;
            }

            public bool IsFile() {
                bool isFile = this.isFile;
                return isFile;
            }

            /// <summary>
            /// Swaps in a new list instead of emptying the old one, so a list got earlier from
            /// GetChildren keeps its items.
            /// </summary>
            public void ClearChildren() {
                this.children = new ked<DriveResource>();
            }

            public long GetModifiedTimeMs() {
                long modifiedTimeMs = this.modifiedTimeMs;
                return modifiedTimeMs;
            }
        }

        /// <summary>
        /// Set by each A call and left empty when no subtree was found; X reads it right after
        /// calling A.
        /// </summary>
        private iii<string,string> fileIds = null;
        /// <summary>
        /// Holds only the latest request: GetRootId sets it, X then replaces it with the download,
        /// and ListTask requests never land here. o and k act on whatever it holds.
        /// </summary>
        private WyT request;
        private readonly iVj nextLevelConnection;
        private readonly iBq connInfo;

        public WTg(iVj nextLevelConnection, iBq connInfo) {
            this.nextLevelConnection = nextLevelConnection;
            this.connInfo = connInfo;
        }

        public void X(string objectName, WPg lW) {
            // For docs/x/a.txt the parent path is docs/x; a name with no "/" lists the top level.
            string parentFolderPath = objectName.Contains("/") ? objectName.Substring(0, objectName.LastIndexOf("/")) : "";

            // List the parent folder to look up the file id.
            this.A(parentFolderPath, 0);

            // Download the file.
            string fileId = fileIds.F(objectName);
            // When LF.Sk holds for the looked-up id, nothing is downloaded and no error is raised.
            bool missing = LF.Sk(fileId);
            if (!missing) {
                Wi conn = new Wi(connInfo);
                conn.Av("https://www.googleapis.com/drive/v3/files/" + fileId + "?alt=media&supportsAllDrives=true");
                conn.k("Bearer " + connInfo.bP("token"));
                request = new WyT(conn, null);
                request.A().p(lW);
                request.X();
            }
        }

        public ked<WPB> Y(string parentFolderPath) {
            // Subfolders count only when IncludeSubdirectories is set; then
            // DirectoryRetrievalDepth sets the depth, otherwise 0 keeps the listing to the
            // folder's own files.
            int depth = LF.Cf(connInfo.bP("IncludeSubdirectories"), false) ? LF.Ch(connInfo.bP("DirectoryRetrievalDepth"), -1) : 0;
            ked<WPB> currentLocationList = this.A(parentFolderPath, depth);
            return currentLocationList;
        }

        public ked<WPB> A(string parentFolderPath, int depth) {
            // One trailing and one leading "/" are removed, so "/docs/" and "docs" name the same
            // folder.
            if (parentFolderPath.EndsWith("/")) {
                parentFolderPath = parentFolderPath.Substring(0, parentFolderPath.Length - 1);
            }
            if (parentFolderPath.StartsWith("/")) {
                parentFolderPath = parentFolderPath.Substring(1);
            }

            string rootId = GetRootId();

            // Folders are listed and linked first, because the subtree chosen from them decides
            // which parent ids the file query uses.
            ked<DriveResource> resources = new WTg.ResourceLister(nextLevelConnection, connInfo).DownloadProcess();
            var root = new WTg.ResourceTree(rootId);
            root.AddFolders(resources);
            root = root.GetSubTree(parentFolderPath, depth);

            ked<WPB> locations = new ked<WPB>();
            // Reset before the subtree check, so a path that doesn't exist leaves no stale ids
            // behind.
            fileIds = new iii<string, string>();
            if (root != null) {
                ked<string> ids = root.GetIds();

                ked<DriveResource> files = new WTg.ResourceLister(nextLevelConnection, connInfo, ids).DownloadProcess();
                root.AddFiles(files);

                // Shared items with no parents sit only under SharedWithMe, so the extra query
                // runs only while the subtree still holds that node; a depth of 0 at the top level
                // clears it.
                if (root.ContainsId("SharedWithMe")) {
                    ked<DriveResource> sharedWithMeFiles = new WTg.ResourceLister(nextLevelConnection, connInfo, true).DownloadProcess();
                    root.AddFiles(sharedWithMeFiles);
                }

                locations = root.GetTables(parentFolderPath);
                fileIds = root.GetFileIds();
            }

            return locations;
        }

        private string GetRootId() {
            Wg foundResource = new Wg(nextLevelConnection);
            foundResource.t((iPF)null, "/json", true);
            Wi conn = new Wi(connInfo);
            conn.Av("https://www.googleapis.com/drive/v3/files/root?fields=id&supportsAllDrives=true");
            conn.k("Bearer " + connInfo.bP("token"));
            conn.n("application/json");
            conn.ld("application/json");
            request = new WyT(conn, foundResource);
            request.X();
            // The id is read from the first item that foundResource.T() returns.
            string id = foundResource.T().GD(0).bP("Id");
            return id;
        }

        public void o() {
            this.request.o();
        }

        public void k() {
            this.request.m();
        }
    }
}
