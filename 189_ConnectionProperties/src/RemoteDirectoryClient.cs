/*
 * Resolves slash-separated paths to remote item ids and runs file operations on those ids. Two
 * parallel lists, cachedPaths and cachedIds, act as a path-to-id cache that is seeded with the
 * root. On a cache miss, ResolveId first resolves the parent path recursively, then pages through
 * that folder's listing and caches every child it sees. Each public operation resolves its path
 * first, does nothing when no id comes back, and then adjusts the cache to match the remote
 * change.
 */
using ConnectionProperties;
namespace ConnectionProperties
{
    internal sealed class RemoteDirectoryClient : BoxResourceManager
    {
        /// <summary>
        /// Set to true only while SetPaginationMarker resolves its path, and reset in a finally
        /// block so an exception cannot leave it set.
        /// </summary>
        public bool IsBulkMode = false;
        /// <summary>
        /// Holds the id for the path at the same index in cachedPaths; every add or removal touches
        /// both lists at that index.
        /// </summary>
        private StringList cachedIds = new StringList();
        private StringList cachedPaths = new StringList();
        public RemoteDirectoryClient(object ac, object ae) : base(ac, ae)
        {
        }
        /// <summary>
        /// Seeds the pair "/" and "d:0" so the root always resolves and the recursion in ResolveId
        /// has a place to stop.
        /// </summary>
        private void ResetCache()
        {
            cachedPaths.m();
            cachedIds.m();
            cachedPaths.a("/");
            cachedIds.a("d:0");
        }
        /// <summary>
        /// Adds the pair only when u on cachedPaths is negative, so a path seen again keeps the id
        /// it was first cached with.
        /// </summary>
        private void CacheEntry(string ac, string ae)
        {
            bool ag = cachedPaths.u(ac) >= 0;
            if (!ag)
            {
                cachedPaths.a(ac);
                cachedIds.a(ae);
            }
        }
        /// <summary>
        /// When ae is false, every cached path that Gl matches against ac is dropped; when ae is
        /// true, only the entry found by u for ac is dropped.
        /// </summary>
        private void RemoveCachedPath(string ac, bool ae)
        {
            TextBuilder iKy;
            if (!ae)
            {
                iKy = new TextBuilder();
                for (int i = 0; i < cachedPaths.w(); i++)
                {
                    iKy.B(cachedPaths.X(i));
                    if (iKy.Gl(ac))
                    {
                        cachedPaths.N(i);
                        cachedIds.N(i);
                        // Steps back so index i is read again after the pair there is taken out;
                        // without this, the entry that follows it would be skipped.
                        i--;
                    }
                }
            }
            else
            {
                int num = cachedPaths.u(ac);
                if (num > -1)
                {
                    cachedPaths.N(num);
                    cachedIds.N(num);
                }
            }
        }
        /// <summary>
        /// Appends an id to ae only on a hit, so the caller can detect a miss by an unchanged ae.
        /// </summary>
        private void LookupCachedId(string ac, TextBuilder ae)
        {
            if (V(ac) == 0)
            {
                ac = "/";
            }
            int num = cachedPaths.u(ac);
            if (num > -1)
            {
                ae.B(cachedIds.X(num));
            }
        }
        /// <summary>
        /// A true ag, or an empty cache, rebuilds the cache from the root before the lookup.
        /// </summary>
        private void ResolveId(string ac, TextBuilder ae, bool ag)
        {
            if (ag || cachedPaths.w() == 0)
            {
                ResetCache();
            }
            LookupCachedId(ac, ae);
            if (ae.H() == 0)
            {
                TextBuilder iKy = new TextBuilder();
                TextBuilder iKy2 = new TextBuilder();
                TextBuilder iKy3 = new TextBuilder();
                // iKy is filled from ac and resolved recursively, and it becomes the prefix of
                // every child path built below.
                ParameterizedRequest.xJ(ac, iKy, iKy2, false);
                ResolveId(iKy.w(), ae, false);
                if (ae.H() > 0)
                {
                    bool flag = false;
                    // Keeps listing pages while GetPaginationMarker is non-empty and no match has
                    // been found; children that precede the match are cached too, so later lookups
                    // of siblings skip the listing.
                    do
                    {
                        ListFolderItems(ae.w());
                        for (int i = 0; i < GetResourceItems().Count; i++)
                        {
                            TransferSettings item = (TransferSettings)GetResourceItems()[i];
                            // Child path is iKy, then '/', then the item's GetChecksum value, and
                            // it is compared to ac with GJ.
                            iKy3.B(iKy.w());
                            iKy3.w('/');
                            iKy3.G(item.GetChecksum());
                            CacheEntry(iKy3.w(), item.GetHashText());
                            if (iKy3.GJ(ac))
                            {
                                ae.B(item.GetHashText());
                                flag = true;
                                break;
                            }
                        }
                    }
                    while (!flag && V(GetPaginationMarker()) > 0);
                    // Clears ae and reports code 604; if the parent itself gave no id, no
                    // exception is raised and ae stays empty.
                    if (!flag)
                    {
                        ae.a();
                        TextBuilder iKy4 = new TextBuilder();
                        iKy4.B("File not found: ");
                        iKy4.G(ac);
                        throw new EdiException(604, iKy4.w());
                    }
                }
            }
        }
        /// <summary>
        /// Passes the resolved id to DeleteResource and then sweeps the cache in the Gl-matching
        /// mode of RemoveCachedPath.
        /// </summary>
        public void ChangeDirectory(string ac)
        {
            TextBuilder iKy = new TextBuilder();
            ResolveId(ac, iKy, false);
            if (iKy.H() > 0)
            {
                DeleteResource(iKy.w());
                RemoveCachedPath(ac, false);
            }
        }
        public void HasName(string ac)
        {
            TextBuilder iKy = new TextBuilder();
            ResolveId(ac, iKy, false);
            if (iKy.H() > 0)
            {
                DownloadFile(iKy.w());
            }
        }
        /// <summary>
        /// An EdiException is swallowed only when Qu is non-empty and eR of it compares equal to
        /// "404" or "200"; any other failure is rethrown, and the result is whether an id was
        /// found.
        /// </summary>
        public bool Exists(string ac)
        {
            TextBuilder iKy = new TextBuilder();
            try
            {
                ResolveId(ac, iKy, false);
            }
            catch (EdiException ex)
            {
                if (V(Qu()) == 0 || (y(eR(Qu()), "404") != 0 && y(eR(Qu()), "200") != 0))
                {
                    throw ex;
                }
            }
            bool result = iKy.H() > 0;
            return result;
        }
        /// <summary>
        /// After resolving with IsBulkMode set, lists the folder page by page until
        /// GetPaginationMarker is empty; nothing is cached here.
        /// </summary>
        public void SetPaginationMarker(string ac)
        {
            TextBuilder iKy = new TextBuilder();
            try
            {
                IsBulkMode = true;
                ResolveId(ac, iKy, false);
            }
            finally
            {
                IsBulkMode = false;
            }
            if (iKy.H() > 0)
            {
                do
                {
                    ListFolderItems(iKy.w());
                }
                while (V(GetPaginationMarker()) > 0);
            }
        }
        /// <summary>
        /// Creates ae under the resolved folder, fetches the new item by the returned name and
        /// caches it under ac, '/' and its checksum.
        /// </summary>
        public void StoreEntry(string ac, string ae)
        {
            TextBuilder iKy = new TextBuilder();
            ResolveId(ac, iKy, false);
            if (iKy.H() > 0)
            {
                TransferSettings item = new TransferSettings();
                TextBuilder iKy2 = new TextBuilder();
                string name = CreateFolder(ae, iKy.w());
                FetchItem(name, item);
                iKy2.B(ac);
                iKy2.w('/');
                iKy2.G(item.GetChecksum());
                CacheEntry(iKy2.w(), item.GetHashText());
            }
        }
        /// <summary>
        /// Unlike ChangeDirectory, drops only the exact cache entry for ac.
        /// </summary>
        public void RemoveRecursive(string ac)
        {
            TextBuilder iKy = new TextBuilder();
            ResolveId(ac, iKy, false);
            if (iKy.H() > 0)
            {
                DeleteResource(iKy.w());
                RemoveCachedPath(ac, true);
            }
        }
        /// <summary>
        /// Sets the fetched item's checksum to ae and pushes it as the sole resource item; the old
        /// cache entries are then dropped and the item is re-cached under the parent path from xJ
        /// plus the new checksum, so the new path resolves without a listing.
        /// </summary>
        public void OverwriteEntry(string ac, string ae)
        {
            TextBuilder iKy = new TextBuilder();
            ResolveId(ac, iKy, false);
            if (iKy.H() > 0)
            {
                TransferSettings item = new TransferSettings();
                TextBuilder iKy2 = new TextBuilder();
                TextBuilder iKy3 = new TextBuilder();
                FetchItem(iKy.w(), item);
                item.SetChecksum(ae);
                GetResourceItems().Clear();
                GetResourceItems().Add(item);
                UpdateItemInCollection(item.GetHashText());
                RemoveCachedPath(ac, false);
                ParameterizedRequest.xJ(ac, iKy2, iKy3, false);
                iKy2.w('/');
                iKy2.G(item.GetChecksum());
                CacheEntry(iKy2.w(), item.GetHashText());
            }
        }
        /// <summary>
        /// Caches the id returned by HasJoinedName under ac, "/" and ae.
        /// </summary>
        public void CreateEntry(string ac, string ae)
        {
            TextBuilder iKy = new TextBuilder();
            ResolveId(ac, iKy, false);
            if (iKy.H() > 0)
            {
                string name = HasJoinedName(ae, iKy.w());
                TextBuilder iKy2 = new TextBuilder();
                iKy2.B(ac);
                iKy2.G("/");
                iKy2.G(ae);
                CacheEntry(iKy2.w(), name);
            }
        }
        /// <summary>
        /// Pushes the fetched item back unchanged, keyed by the resolved id; the cache is left as
        /// it is.
        /// </summary>
        public void ReplaceSelection(string ac)
        {
            TextBuilder iKy = new TextBuilder();
            ResolveId(ac, iKy, false);
            if (iKy.H() > 0)
            {
                TransferSettings item = new TransferSettings();
                FetchItem(iKy.w(), item);
                GetResourceItems().Clear();
                GetResourceItems().Add(item);
                UpdateItemInCollection(iKy.w());
            }
        }
        /// <summary>
        /// Resolves the source from ac and the target folder from the part of ae that xJ puts in
        /// iKy3, then passes the remaining part, iKy4, to CopyFile.
        /// </summary>
        public void LinkEntry(string ac, string ae)
        {
            TextBuilder iKy = new TextBuilder();
            TextBuilder iKy2 = new TextBuilder();
            ResolveId(ac, iKy, false);
            if (iKy.H() > 0)
            {
                TextBuilder iKy3 = new TextBuilder();
                TextBuilder iKy4 = new TextBuilder();
                ParameterizedRequest.xJ(ae, iKy3, iKy4, false);
                TextBuilder iKy5 = iKy3;
                string format = "/%s";
                object[] array = new object[1];
                array[0] = iKy3.w();
                iKy5.G(format, array);
                ResolveId(iKy3.w(), iKy2, false);
                this.CopyFile(iKy.w(), iKy2.w(), iKy4.w());
            }
        }
    }
}
