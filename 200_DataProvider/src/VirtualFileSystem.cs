/*
 * Maps slash-separated paths to item ids for a BoxFileClient, caching the pairs in two parallel
 * string lists seeded with root "/" as "d:0". Every public method except the constructor first
 * calls ResolvePath. ResolvePath answers from the cache, or walks up to the nearest cached
 * ancestor and lists each folder down the path, caching every child it sees. Once an id is found,
 * each method makes the matching base-class request and then adds, renames or drops cache entries
 * for the paths it changed. An unresolvable path raises ArchiveException 604 unless Exists
 * swallows it.
 */
using System;
using DataProvider;

namespace DataProvider {
    internal sealed class VirtualFileSystem : BoxFileClient {
        /// <summary>
        /// Suppressed starts false; Purge is the only method here that raises it, and only while it
        /// resolves its path.
        /// </summary>
        public VirtualFileSystem(object parent, object settings) : base(parent, settings) {
            this.Suppressed = false;
        }

        /// <summary>
        /// Empties both lists together and reseeds the root, so right after a reset index 0 pairs
        /// "/" with "d:0".
        /// </summary>
        private void ResetPathCache() {
            this.pathCache.Clear();
            this.idCache.Clear();
            this.pathCache.Add("/");
            this.idCache.Add("d:0");
        }

        /// <summary>
        /// Appends the pair only when the path is new; an existing entry keeps its first id until
        /// that entry is removed.
        /// </summary>
        private void CachePath(string path, string id) {
            bool flag = this.pathCache.IndexOf(path) >= 0;
            if (!flag) {
                this.pathCache.Add(path);
                this.idCache.Add(id);
            }
        }

        /// <summary>
        /// Non-recursive mode drops just the exact path. Recursive mode scans every entry and drops
        /// each one for which NC on the stored path against the given path holds. Removing at the
        /// same index from both lists keeps them aligned.
        /// </summary>
        private void RemoveCachedPath(string path, bool recursive) {
            bool flag = !recursive;
            if (flag) {
                int i = this.pathCache.IndexOf(path);
                flag = i <= -1;
                if (!flag) {
                    this.pathCache.RemoveAt(i);
                    this.idCache.RemoveAt(i);
                }
            } else {
                TextBuilder cachedPath = new TextBuilder();
                int num = 0;
                while (num < this.pathCache.Count()) {
                    cachedPath.C(this.pathCache.GetItem(num));
                    flag = cachedPath.NC(path);
                    if (flag) {
                        this.pathCache.RemoveAt(num);
                        this.idCache.RemoveAt(num);
                        // Steps back so the entry shifted into this slot by RemoveAt is examined
                        // next instead of skipped.
                        num--;
                    }
                    num++;
                }
            }
        }

        /// <summary>
        /// Leaves id untouched when the path isn't cached, so callers detect a miss by checking x
        /// on id.
        /// </summary>
        private void LookupCachedId(string path, TextBuilder id) {
            // When m returns zero for the path, the root path is looked up instead.
            bool flag = this.m(path) != 0;
            if (!flag) {
                path = "/";
            }
            int i = this.pathCache.IndexOf(path);
            flag = i <= -1;
            if (!flag) {
                id.C(this.idCache.GetItem(i));
            }
        }

        /// <summary>
        /// Resolves recursively: on a cache miss, the parent part is resolved first into the same
        /// id builder, and that value is then replaced by the child's id. A path whose parent is
        /// cached needs one listing; each uncached ancestor adds one more level of recursion and
        /// listing.
        /// </summary>
        private void ResolvePath(string path, TextBuilder id, bool reset) {
            // An empty cache is reseeded too, so the root entry is present before the first
            // lookup.
            bool flag = reset || this.pathCache.Count() == 0;
            if (flag) {
                this.ResetPathCache();
            }
            this.LookupCachedId(path, id);
            flag = id.x() <= 0;
            if (flag) {
                TextBuilder parentPath = new TextBuilder();
                TextBuilder name = new TextBuilder();
                TextBuilder childPath = new TextBuilder();
                TransferBase.SplitLastSegment(path, parentPath, name, false);
                this.ResolvePath(parentPath.E(), id, false);
                flag = id.x() > 0;
                if (flag) {
                    bool found = false;
                    // Lists the folder page by page; every child seen is cached, even ones that
                    // don't match, so its siblings resolve later without another listing.
                    do {
                        base.ListFolderItems(id.E());
                        int num = 0;
                        while (num < this.GetEncryptionKey().Count) {
                            BoxItem item = (BoxItem)this.GetEncryptionKey()[num];
                            childPath.C(parentPath.E());
                            childPath.Np('/');
                            childPath.q(item.rC());
                            this.CachePath(childPath.E(), item.rr());
                            // Ns compares the built child path with the requested path; on a
                            // match, the child's id overwrites the parent's id in the shared
                            // builder.
                            flag = !childPath.Ns(path);
                            if (!flag) {
                                id.C(item.rr());
                                found = true;
                                break;
                            }
                            num++;
                        }
                        // Another listing pass happens only while no match was found and m of
                        // GetMarker() is positive.
                        flag = !found && this.m(this.GetMarker()) > 0;
                    } while (flag);
                    flag = !found;
                    if (flag) {
                        // s is called on id before the 604 exception naming the path is thrown.
                        id.s();
                        TextBuilder message = new TextBuilder();
                        message.C("File not found: ");
                        message.q(path);
                        throw new ArchiveException(604, message.E());
                    }
                }
            }
        }

        /// <summary>
        /// Removes only the exact cache entry after the delete; SetInitializationVector uses the
        /// recursive pass instead.
        /// </summary>
        public void Delete(string path) {
            TextBuilder id = new TextBuilder();
            this.ResolvePath(path, id, false);
            bool flag = id.x() <= 0;
            if (!flag) {
                this.DeleteResource(id.E());
                this.RemoveCachedPath(path, false);
            }
        }

        /// <summary>
        /// Takes a path rather than an id, resolves it, and hands the resulting id to DownloadFile.
        /// </summary>
        public void ListFolderItems(string path) {
            TextBuilder id = new TextBuilder();
            this.ResolvePath(path, id, false);
            bool flag = id.x() <= 0;
            if (!flag) {
                this.DownloadFile(id.E());
            }
        }

        public bool Exists(string path) {
            TextBuilder id = new TextBuilder();
            try {
                this.ResolvePath(path, id, false);
            } catch (ArchiveException) {
                // The failure is swallowed only when m of ms() is nonzero and d of GH(ms())
                // against "404" or against "200" gives zero; otherwise it is rethrown. When
                // swallowed, the result depends on id, on which ResolvePath calls s before its own
                // 604 throw.
                bool flag = this.m(this.ms()) == 0 || (this.d(this.GH(this.ms()), "404") != 0 && this.d(this.GH(this.ms()), "200") != 0);
                if (flag) {
                    throw;
                }
            }
            return id.x() > 0;
        }

        /// <summary>
        /// Lowers Suppressed in finally, so it is reset even when resolution throws; the base
        /// listing then repeats while m of GetMarker() stays positive, without caching anything.
        /// </summary>
        public void Purge(string path) {
            TextBuilder id = new TextBuilder();
            try {
                this.Suppressed = true;
                this.ResolvePath(path, id, false);
            } finally {
                this.Suppressed = false;
            }
            bool flag = id.x() <= 0;
            if (!flag) {
                do {
                    base.ListFolderItems(id.E());
                    flag = this.m(this.GetMarker()) > 0;
                } while (flag);
            }
        }

        /// <summary>
        /// Creates folderName inside the folder at path, then fetches the new item and caches it
        /// under the name from rC rather than under the folderName argument.
        /// </summary>
        public void SetHeaderIfValue(string path, string folderName) {
            TextBuilder id = new TextBuilder();
            this.ResolvePath(path, id, false);
            bool flag = id.x() <= 0;
            if (!flag) {
                string newId = this.CreateFolder(folderName, id.E());
                BoxItem item = new BoxItem();
                this.FetchResource(newId, item);
                TextBuilder childPath = new TextBuilder();
                childPath.C(path);
                childPath.Np('/');
                childPath.q(item.rC());
                this.CachePath(childPath.E(), item.rr());
            }
        }

        /// <summary>
        /// Deletes the item at path; the recursive pass also drops entries that NC matches, not
        /// only the exact path.
        /// </summary>
        public void SetInitializationVector(string path) {
            TextBuilder id = new TextBuilder();
            this.ResolvePath(path, id, false);
            bool flag = id.x() <= 0;
            if (!flag) {
                this.DeleteResource(id.E());
                this.RemoveCachedPath(path, true);
            }
        }

        /// <summary>
        /// Renames by fetching the item, applying Dm with newName and passing its id to
        /// SetLocalFile. The old entry is removed non-recursively, and the new key is built from
        /// the parent part of path plus rC of the updated item.
        /// </summary>
        public void Overwrite2(string path, string newName) {
            TextBuilder id = new TextBuilder();
            this.ResolvePath(path, id, false);
            bool flag = id.x() <= 0;
            if (!flag) {
                BoxItem item = new BoxItem();
                this.FetchResource(id.E(), item);
                item.Dm(newName);
                // Clearing first leaves the fetched item as the only list entry when SetLocalFile
                // runs.
                this.GetEncryptionKey().Clear();
                this.GetEncryptionKey().Add(item);
                this.SetLocalFile(item.rr());
                this.RemoveCachedPath(path, false);
                TextBuilder parentPath = new TextBuilder();
                TextBuilder name = new TextBuilder();
                TransferBase.SplitLastSegment(path, parentPath, name, false);
                parentPath.Np('/');
                parentPath.q(item.rC());
                this.CachePath(parentPath.E(), item.rr());
            }
        }

        /// <summary>
        /// Caches path + "/" + fileName with the id returned by CreateEmptyFile directly, without
        /// fetching the item as SetHeaderIfValue does.
        /// </summary>
        public void SetHeader(string path, string fileName) {
            TextBuilder id = new TextBuilder();
            this.ResolvePath(path, id, false);
            bool flag = id.x() <= 0;
            if (!flag) {
                string newId = this.CreateEmptyFile(fileName, id.E());
                TextBuilder childPath = new TextBuilder();
                childPath.C(path);
                childPath.q("/");
                childPath.q(fileName);
                this.CachePath(childPath.E(), newId);
            }
        }

        /// <summary>
        /// Uses the same single-item list setup as Overwrite2, but applies no change to the item
        /// and updates no cache entry.
        /// </summary>
        public void SetPassword(string path) {
            TextBuilder id = new TextBuilder();
            this.ResolvePath(path, id, false);
            bool flag = id.x() <= 0;
            if (!flag) {
                BoxItem item = new BoxItem();
                this.FetchResource(id.E(), item);
                this.GetEncryptionKey().Clear();
                this.GetEncryptionKey().Add(item);
                this.SetLocalFile(id.E());
            }
        }

        /// <summary>
        /// Copies the item at path into the folder part of targetPath, naming it with the last
        /// segment. The folder part is passed through A with "/%s" before it is resolved into
        /// targetFolderId.
        /// </summary>
        public void CopyTo(string path, string targetPath) {
            TextBuilder id = new TextBuilder();
            TextBuilder targetFolderId = new TextBuilder();
            this.ResolvePath(path, id, false);
            bool flag = id.x() <= 0;
            if (!flag) {
                TextBuilder targetFolder = new TextBuilder();
                TextBuilder targetName = new TextBuilder();
                TransferBase.SplitLastSegment(targetPath, targetFolder, targetName, false);
                targetFolder.A("/%s", new object[] { targetFolder.E() });
                this.ResolvePath(targetFolder.E(), targetFolderId, false);
                this.CopyFile(id.E(), targetFolderId.E(), targetName.E());
            }
        }

        /// <summary>
        /// False from construction, and true only while Purge resolves its path.
        /// </summary>
        public bool Suppressed;

        /// <summary>
        /// Parallel to pathCache: the id at index i belongs to the path at index i, and each add or
        /// remove touches both lists at the same index.
        /// </summary>
        private StringList idCache = new StringList();

        /// <summary>
        /// Cached paths, seeded with "/" and looked up by exact match through IndexOf.
        /// </summary>
        private StringList pathCache = new StringList();
    }
}
