/*
 * Builds the listing for a List request, treating archives as folders. A plain folder is listed
 * through session, and each archive file in it that lies within the depth limit has its contents
 * added right after it. A path that runs into an archive is answered by reading that archive, and
 * recursively any archives nested in it, which are extracted into a temporary folder at each
 * level. Results collect in entries, which GetEntries returns after ProcessRequest. maxDepth comes
 * from the connection settings and bounds every level of the recursion.
 */
using System;

namespace DataProvider
{
    internal sealed class DirectoryArchiveTransfer : ArchiveTransferBase
    {
        /// <summary>
        /// Result list. It starts as the list from StorageHelper.U so that TransferArchive can add
        /// to it; TransferEntry replaces it.
        /// </summary>
        private FilteredNodeList entries;

        private readonly int maxDepth;

        //----------------------------------------------------------------------
        public DirectoryArchiveTransfer(IPool provider, ConnectionSettings4 nodeAttributes, ConnectionHandler2 state) : base(provider, nodeAttributes, state)
        {
            entries = StorageHelper.U(nodeAttributes);

            // maxDepth is 0 unless StringUtil.tX holds for IncludeSubdirectories; in that case it
            // comes from DirectoryRetrievalDepth through StringUtil.tk, with -1 as the second
            // argument. A negative value switches off the depth tests in the Collect methods, and
            // TransferEntry treats -1 as unlimited.
            maxDepth = StringUtil.tX(nodeAttributes.I("IncludeSubdirectories"), false) ? StringUtil.tk(nodeAttributes.I("DirectoryRetrievalDepth"), -1) : 0;
        }

        //----------------------------------------------------------------------
        protected internal override void TransferEntry(RemoteItem root)
        {
            // An empty listing becomes the result as it is.
            FilteredNodeList listing = session.List(root);

            if (listing.Length() == 0)
            {
                entries = listing;
                return;
            }

            // A new list is built so that each item is followed directly by the contents of the
            // archive it names, in listing order.
            entries = StorageHelper.I();

            for (int i = 0; i < listing.Length(); ++i)
            {
                RemoteItem absoluteEntry = listing.Xy(i);
                entries.Add(absoluteEntry);

                // Read the contents of nested archives
                ArchiveFormat nestedCompressionType = DetectArchiveFormat(absoluteEntry.GetFileName());
                // Folders, and files without an archive extension, are listed but not opened.
                if (!absoluteEntry.IsFile() || nestedCompressionType == ArchiveFormat.None)
                    continue;

                // Depth of the archive's contents, one more than StorageHelper.A returns for the
                // archive. With IncludeSubdirectories off, maxDepth is 0, so an archive for which
                // A returns 0 yields 1 and is listed but not opened. With -1, archives at any
                // depth are opened.
                int relativePath = StorageHelper.A(root.GetFullPath(), absoluteEntry) + 1;
                if (relativePath > this.maxDepth && this.maxDepth != -1)
                    continue;

                string rootArchiveDir = absoluteEntry.GetFullPath();

                try
                {
                    // A remote archive is downloaded into a local file named after it, and the
                    // reader then opens that file. The sink is released in the finally whether or
                    // not Download succeeds.
                    if (this.usesForwardSlash)
                    {
                        rootArchiveDir = StringUtil.F(StringUtil.U(), absoluteEntry.GetFileName());

                        FileSink2 rootArchrive = null;
                        try
                        {
                            rootArchrive = new FileSink2(rootArchiveDir, false);
                            state.SetResponseStream(rootArchrive);
                            session.Download((RemoteItem)absoluteEntry.Clone());
                        }
                        finally
                        {
                            if (rootArchrive != null)
                                rootArchrive.ClearValue();
                        }
                    }

                    // The contents go into a separate list and are appended after the archive
                    // item. Their paths hang under the archive's full path, and their depth starts
                    // at relativePath.
                    FilteredNodeList carga = StorageHelper.U(settings);
                    this.CollectArchiveEntries(absoluteEntry.GetFullPath(), nestedCompressionType, rootArchiveDir, carga, relativePath);
                    entries.AddAll(carga);
                }
                catch (Exception e)
                {
                    throw new ParseException(e);
                }
                finally
                {
                    // Only the downloaded copy is passed to StringUtil.SH; a local archive is its
                    // own path and is left in place.
                    if (this.usesForwardSlash)
                        StringUtil.SH(rootArchiveDir);
                }
            }
        }

        //----------------------------------------------------------------------
        protected internal override void TransferArchive(RemoteItem root, ArchiveFormat compression, string archivePath, string[] sourceTree, int startOfPath, string archiveRootDir)
        {
            // startOfPath equal to the length means the request path ended at the archive, so the
            // whole archive is listed from depth 0. Otherwise only the entries under the remaining
            // parts are matched, with archiveRootDir as the base path.
            if (startOfPath == sourceTree.Length)
                this.CollectArchiveEntries(root.GetFullPath(), compression, archivePath, entries, 0);
            else
                this.CollectMatchingEntries(compression, archivePath, sourceTree, startOfPath, entries, archiveRootDir, 0);
        }

        //----------------------------------------------------------------------
        public FilteredNodeList GetEntries()
        {
            // Before ProcessRequest runs, this is the list made in the constructor.
            return entries;
        }

        //----------------------------------------------------------------------
        private void CollectArchiveEntries(string parentDir, ArchiveFormat compression, string archivePath, FilteredNodeList ret, int pathDepth)
        { 
            // A negative maxDepth disables this test and the other depth tests in this method.
            if (maxDepth >= 0 && pathDepth > maxDepth)
                return;

            IArchiveReader impl = CreateReader(archivePath, compression);

            // Extraction folder for the nested archives of this level. It goes to StringUtil.SE in
            // the finally together with Dispose, so each recursion level handles its own folder.
            string tmpDir = StringUtil.F(StringUtil.U(), StringUtil.H());
            try
            {
                impl.Reset();
                for (int i = 0; i < impl.EntryCount(); ++i)
                {
                    string thisPath = impl.GetEntryName(i);
                    string absolutePath = CombinePath(parentDir, thisPath);
                    
                    // An entry's depth is pathDepth plus the number of parts StringUtil.ti finds
                    // in its name, minus one. With pathDepth 0, an entry that gives three parts,
                    // such as a/b/c.txt, is at depth 2 and is skipped when maxDepth is 1. The loop
                    // still visits the remaining entries.
                    int currentPathDepth = pathDepth + StringUtil.ti(thisPath, true, PathSeparators.B()).Length - 1;
                    if (maxDepth >= 0 && currentPathDepth > maxDepth)
                        continue;

                    ArchiveFormat nestedCompressionType = ArchiveTransferBase.DetectArchiveFormat(thisPath);
                    string relativePath = GetLastSegment(thisPath);
                    if (nestedCompressionType != ArchiveFormat.None)
                    {

                        // The nested archive is extracted into tmpDir and archivePath now names
                        // that copy. The outer reader stays open on its own file for the remaining
                        // entries.
                        string entryFile = ResolveEntryPath(tmpDir, thisPath);
                        impl.SetTempDirectory(tmpDir);
                        impl.SelectEntry(thisPath);
                        archivePath = entryFile;

                        // A gzip wrapper adds no level: its inner archive is listed under
                        // parentDir at the same depth, and no item is made for it. Any other
                        // nested archive is listed as an item, and its contents go one level
                        // deeper under its path.
                        if (compression == ArchiveFormat.Gzip)
                            absolutePath = parentDir;
                        else
                            ret.Add(new RemoteItem(settings.I(), absolutePath, relativePath, !thisPath.EndsWith(PathSeparators.B())));

                        this.CollectArchiveEntries(absolutePath, nestedCompressionType, archivePath, ret, 
                            compression == ArchiveFormat.Gzip ? currentPathDepth : currentPathDepth + 1);
                    }
                    else
                    {

                        // The plain file inside a gzip is not listed, because the gzip file itself
                        // already stands for it one level up.
                        if (compression != ArchiveFormat.Gzip)
                            ret.Add(new RemoteItem(settings.I(), absolutePath, relativePath, !thisPath.EndsWith(PathSeparators.B())));
                    }
                }

            }
            catch (Exception e)
            {
                throw new ParseException(e);
            }
            finally
            {
                impl.Dispose();
                StringUtil.SE(tmpDir);
            }
        }

        //----------------------------------------------------------------------
        private void CollectMatchingEntries(ArchiveFormat compression, string archivePath, string[] sourceTree, int startOfPath, FilteredNodeList ret, string absoluteDir, int curDepth)
        {
            // no limit
            bool bNoLimit = (startOfPath > sourceTree.Length);

            // startOfPath lies beyond the end of sourceTree only after an earlier level has used
            // up the whole request path at a nested archive. Everything in this archive is then
            // listed, limited only by depth.
            if (maxDepth >= 0 && bNoLimit && curDepth > maxDepth)
                return;

            IArchiveReader impl = CreateReader(archivePath, compression);

            string tmpDir = StringUtil.F(StringUtil.U(), StringUtil.H());
            try
            {
                impl.Reset();

                // A nested archive inside a gzip is read at the same path, depth and position in
                // sourceTree. A plain inner file is listed only when no request parts remain, and
                // it is named after the last part of absoluteDir.
                if (compression == ArchiveFormat.Gzip)
                {
                    // A gzip archive holds a single entry
                    string thisPath = impl.GetEntryName(0);

                    ArchiveFormat nestedCompressionType = DetectArchiveFormat(thisPath);
                    if (nestedCompressionType != ArchiveFormat.None)
                    {
                        string entryFile = ResolveEntryPath(tmpDir, thisPath);
                        impl.SetTempDirectory(tmpDir);
                        impl.SelectEntry(thisPath);

                        archivePath = entryFile;
                        CollectMatchingEntries(nestedCompressionType, archivePath, sourceTree, startOfPath, ret, absoluteDir, curDepth);
                    }
                    else
                    {
                        if (bNoLimit)
                            ret.Add(new RemoteItem(settings.I(), absoluteDir, GetLastSegment(absoluteDir, this.usesForwardSlash ? "/" : PathSeparators.B()), true));
                    }
                    return;
                }

                SqlBuilder partialPath = new SqlBuilder();
                bool bWholePath = false;
                // Collects request parts up to and including the next archive part. compression is
                // reused here, so after the loop it holds that part's format, not this archive's.
                // bWholePath records that the parts ended on an archive, and startOfPath has moved
                // past it.
                for (; startOfPath < sourceTree.Length; ++startOfPath)
                {
                    if (partialPath.I() > 0)
                    {
                        partialPath.NM(PathSeparators.B());
                    }
                    partialPath.NM(sourceTree[startOfPath]);

                    compression = ArchiveTransferBase.DetectArchiveFormat(sourceTree[startOfPath]);
                    if (compression != ArchiveFormat.None)
                    {
                        bWholePath = true;
                        ++startOfPath;
                        break;
                    }

                }

                if (!bWholePath)
                {
                    // When the parts name a folder, a trailing separator is added, so "docs"
                    // matches entries under docs but not a sibling such as docs2.
                    partialPath.NM(PathSeparators.B());
                }

                // Find the required path in the compression and go deeper
                for (int i = 0; i < impl.EntryCount(); ++i)
                {
                    string thisPath = impl.GetEntryName(i);

                    bool bMatch = bNoLimit || thisPath.StartsWith(partialPath.ToString());
                    if (bMatch)
                    {
                        string absolutePath = CombinePath(absoluteDir, thisPath);

                        // The depth counts only the parts after the matched prefix and is clamped
                        // at 0. Example: with curDepth 0, if what follows the prefix has two
                        // parts, the entry is at depth 1.
                        int currentPathDepth = System.Math.Max(0, curDepth + StringUtil.ti(StringSlicer.j(thisPath, partialPath.I()), true, PathSeparators.B()).Length - 1);
                        if (maxDepth >= 0 && currentPathDepth > maxDepth)
                            continue;

                        ArchiveFormat nestedCompressionType = ArchiveTransferBase.DetectArchiveFormat(thisPath);
                        string relativePath = GetLastSegment(thisPath);

                        if (nestedCompressionType != ArchiveFormat.None)
                        {
                            // An archive found while listing a folder, that is with the request
                            // parts used up and not ending on an archive, is listed as an item
                            // unless it is gzip, and its contents count one level deeper. When the
                            // parts ended on this archive, it is entered but not listed.
                            if (startOfPath >= sourceTree.Length && !bWholePath)
                            {
                                if (nestedCompressionType != ArchiveFormat.Gzip)
                                {
                                    ret.Add(new RemoteItem(settings.I(), absolutePath, relativePath, !thisPath.EndsWith(PathSeparators.B())));
                                    ++currentPathDepth;
                                }
                            }

                            string entryFile = ResolveEntryPath(tmpDir, thisPath);
                            impl.SetTempDirectory(tmpDir);
                            impl.SelectEntry(thisPath);
                            archivePath = entryFile;

                            // When the request parts are used up, startOfPath + 1 exceeds
                            // sourceTree.Length, so the nested call lists everything the archive
                            // holds.
                            CollectMatchingEntries(nestedCompressionType, archivePath, sourceTree, startOfPath + 1, ret, absolutePath, currentPathDepth);
                        }
                        else
                        {
                            if (!StringSlicer.I(thisPath, partialPath.ToString()))
                                ret.Add(new RemoteItem(settings.I(), absolutePath, relativePath, !thisPath.EndsWith(PathSeparators.B())));
                        }
                    }
                }

            }
            catch (Exception e)
            {
                throw new ParseException(e);
            }
            finally
            {
                impl.Dispose();
                StringUtil.SE(tmpDir);
            }
        }

        //----------------------------------------------------------------------
        private static string GetLastSegment(string absolutePath)
        {
            return GetLastSegment(absolutePath, PathSeparators.B());
        }

        //----------------------------------------------------------------------
        private static string ResolveEntryPath(string baseDir, string entryName)
        {
            string target = StringUtil.F(baseDir, entryName);
            string root = System.IO.Path.GetFullPath(baseDir);
            if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                root += System.IO.Path.DirectorySeparatorChar;

            if (System.IO.Path.IsPathRooted(entryName) || !System.IO.Path.GetFullPath(target).StartsWith(root, StringComparison.Ordinal))
                throw new ParseException("The entry '" + entryName + "' lies outside the extraction folder.");

            return target;
        }

        //----------------------------------------------------------------------
        private static string GetLastSegment(string absolutePath, string dirSep)
        {
            // Returns the last element of what StringUtil.ti gives for the path and separator.
            string[] s = StringUtil.ti(absolutePath, true, dirSep);
            string relativePath = s[s.Length - 1];

            return relativePath;
        }

    }
}
