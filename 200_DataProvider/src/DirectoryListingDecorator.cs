/*
 * Wraps another IPool and passes every operation straight through except Copy. For a source
 * directory, Copy lists the whole tree, temporarily widening the shared listing settings, and
 * copies each file one by one to a path under destination plus the source's name. For a single
 * file, Copy appends the file name to the destination path. Both cases build EntryKind.AzureBlob
 * items for the destination.
 */
using static System.FormattableString;

namespace DataProvider
{
    internal class DirectoryListingDecorator : IPool, IResettable
    {
        public DirectoryListingDecorator(IPool inner, ConnectionSettings4 settings)
        {
            this.inner = inner;
            this.settings = settings;
        }

        public void Download(RemoteItem item)
        {
            inner.Download(item);
        }

        public FilteredNodeList List(RemoteItem item)
        {
            FilteredNodeList result = inner.List(item);

            return result;
        }

        public void Flush()
        {
            inner.Flush();
        }

        public bool Exists(RemoteItem item)
        {
            bool result = inner.Exists(item);

            return result;
        }

        public void Copy(RemoteItem source, RemoteItem destination)
        {
            if (source.IsDirectory())
            {
                // The current values are read as parsed values so they can be written back after
                // the listing.
                bool includeSubdirectories = StringUtil.tX(settings.I("IncludeSubdirectories"), false);
                int directoryRetrievalDepth = StringUtil.tk(settings.I("DirectoryRetrievalDepth"), -1);

                FilteredNodeList listToCopy = null;
                try
                {
                    // Unlimited depth and subdirectories are forced on the settings, which
                    // inner.List also reads, so the listing covers the whole tree.
                    settings.bC().XP("DirectoryRetrievalDepth", "-1");
                    settings.bC().XP("IncludeSubdirectories", "true");
                    listToCopy = inner.List(source);
                }
                finally
                {
                    // Written back as strings of the parsed values: false becomes "False", and an
                    // unset depth becomes "-1", not its original absent state.
                    settings.bC().XP("IncludeSubdirectories", string.Concat(includeSubdirectories));
                    settings.bC().XP("DirectoryRetrievalDepth", string.Concat(directoryRetrievalDepth));
                }

                // If List returns null that means the directory does not exist.
                // No error is thrown here, so anything that calls this method
                // can be the one to handle the error.
                if (listToCopy != null)
                {
                    // The source path length is used to cut the source root from each listed
                    // item's path.
                    int rootPathLength = source.GetFullPath().Length;
                    ItemEnumerator<RemoteItem> items = listToCopy.CreateEnumerator();
                    try
                    {
                        while (items.MoveNext())
                        {
                            RemoteItem item = items.Current;
                            // Only files are copied. Directories appear only as parts of the
                            // destination paths.
                            if (item.IsFile())
                            {
                                // Copies happen on the server side, so the file name
                                // is added onto the destination path here.
                                string pathToAppend = destination.GetFullPath() + "/" + source.GetFileName() + "/" + item.GetFullPath().Substring(rootPathLength);
                                // For source "c/docs" named "docs", destination "d/bak" and item
                                // "c/docs/a/b.txt", the input is "d/bak/docs//a/b.txt". It passes
                                // through StringUtil.tX with the pattern and "/", and then one
                                // trailing slash is dropped.
                                string destPath = StringUtil.tX(pathToAppend, "\\/+", "/");
                                if (destPath.EndsWith("/"))
                                {
                                    destPath = StringSlicer.g(destPath, 0, destPath.Length - 1);
                                }

                                inner.Copy(item, new RemoteItem(EntryKind.AzureBlob, destPath, item.GetFileName(), item.IsFile()));
                            }
                        }
                    }
                    finally
                    {
                        if (items != null)
                        {
                            ((System.IDisposable)items).Dispose();
                        }
                    }
                }
            }
            else
            {
                string destPath = destination.GetFullPath();

                // Append a '/' if it doesn't end in one
                if (!destPath.EndsWith("/"))
                {
                    // A slash is added only when missing, so "d/bak" and "d/bak/" both give
                    // "d/bak/" plus the file name.
                    destPath = destPath + "/";
                }

                destPath = destPath + source.GetFileName();

                // The new item takes its fourth argument from destination.IsFile(), not from the
                // source.
                inner.Copy(source, new RemoteItem(EntryKind.AzureBlob, destPath, source.GetFileName(), destination.IsFile()));
            }
        }

        public void Move(RemoteItem source, RemoteItem destination)
        {
            inner.Move(source, destination);
        }

        public void Upload(RemoteItem item, DataStream stream)
        {
            inner.Upload(item, stream);
        }

        public void ClearValue()
        {
            inner.ClearValue();
        }

        private readonly IPool inner;

        private readonly ConnectionSettings4 settings;
    }
}
