/*
 * Carries out IPool operations against Azure Blob Storage through one AzureBlobSession created in
 * the constructor. Each operation splits a full path into a container name, from
 * PathUtils.GetContainerName, and the rest of the path. Download requests the blob as consecutive
 * byte ranges and keeps its position in two fields. A later Download call then resumes where a
 * failure stopped, until the object from settings.x() (or settings.o()) changes. List pages
 * through blob entries and prefixes. Upload sends small-chunk cases through a fresh session and
 * hands the rest to AzureBlobUploader. ClearValue resets the state and disposes the session.
 */
using static System.FormattableString;

namespace DataProvider
{
    internal class AzureBlobStorageProvider : IPool, IResettable
    {
        /// <summary>
        /// Shared by every operation except the ChunkSize -1 upload, which builds its own session;
        /// ClearValue disposes it.
        /// </summary>
        private readonly AzureBlobSession session;
        private readonly ConnectionSettings4 settings;
        private readonly ConnectionHandler2 handler;
        /// <summary>
        /// Object returned by settings.x(), or by settings.o() when that is null, as seen at the
        /// last reset. ResetDownloadState compares it by reference to decide whether saved download
        /// progress still applies.
        /// </summary>
        private object currentTarget;
        /// <summary>
        /// Index of the final byte to fetch. Zero means the size has not been read yet, so the next
        /// Download asks the session for it.
        /// </summary>
        private long lastByteIndex = 0;
        /// <summary>
        /// First byte of the next range to request. It survives a failed Download so that a retry
        /// continues from here.
        /// </summary>
        private long nextByteIndex = 0;

        public AzureBlobStorageProvider(ConnectionSettings4 settings, ConnectionHandler2 handler)
        {
            this.settings = settings;
            this.handler = handler;
            session = new AzureBlobSession(settings);

            currentTarget = settings.x();

            if (currentTarget == null)
            {
                currentTarget = settings.o();
            }
        }

        public void Download(RemoteItem item)
        {
            // Passing false keeps the saved byte positions unless the settings target object has
            // changed since the last call.
            ResetDownloadState(false);
            string text = item.GetFullPath();
            string bucketName = PathUtils.GetContainerName(text, settings.p());
            string relativePath;
            if (StringUtil.vO(bucketName))
            {
                throw new ParseException("Could not find Blob container!");
            }

            // The container name's length is cut from the front of the full path, and the result
            // goes through StringUtil.rt with '/' to form the blob path.
            relativePath = StringUtil.rt(StringSlicer.j(text, bucketName.Length), '/');
            if (StringUtil.vO(relativePath))
            {
                throw new ParseException("Could not find Blob path!");
            }

            // The handler is put in non-auto-respond mode and then registered as the session's
            // callback target before any range is requested.
            handler.SetAutoRespond(false);
            session.AddEntry(bucketName);
            session.SetCallbackTarget(handler);
            // The size is fetched only on a fresh start. On a resumed download lastByteIndex is
            // already set, so the earlier value is reused.
            if (lastByteIndex == 0L)
            {
                session.RemoveFilter(relativePath);
                // The last index is the reported size minus one. For a 2,500,000,000-byte blob it
                // is 2,499,999,999.
                lastByteIndex = session.GetEntrySize(0) - 1;
            }

            try
            {
                long rangeEnd;
                // Requests ranges of DownloadRangeSize bytes until the last index is passed. For
                // the blob above the ranges are 0-1048575999, 1048576000-2097151999 and
                // 2097152000-2499999999. A zero-byte size gives lastByteIndex -1, so no range is
                // requested.
                while (nextByteIndex <= lastByteIndex)
                {
                    long rangeStart = nextByteIndex;
                    rangeEnd = System.Math.Min((nextByteIndex + DownloadRangeSize) - 1, lastByteIndex);
                    // The range is written as "start-end" and formatted with the invariant
                    // culture, so the digits do not depend on the current culture.
                    session.SetAlias(Invariant($"{rangeStart}-{rangeEnd}"));
                    session.AddFilter(relativePath);
                    // The position moves only after AddFilter returns, so a throwing request
                    // leaves nextByteIndex at the start of that range.
                    nextByteIndex = rangeEnd + 1;
                }
            }
            catch (System.Exception)
            {
                // Adds the bytes the handler received during the failed range, so a later call
                // restarts at the first byte not yet delivered rather than at the range start.
                nextByteIndex += handler.GetCurrentBytes();
                throw;
            }

            // Reached only after every range succeeded. On failure the handler session stays open
            // for the caller.
            handler.CloseSession();
        }

        public FilteredNodeList List(RemoteItem item)
        {
            string text = item.GetFullPath();
            // The path gets a trailing slash so that the remainder is a directory-style prefix. An
            // empty path stays empty.
            if (text.Length > 0 && !text.EndsWith("/"))
            {
                text += "/";
            }

            string containerName = PathUtils.GetContainerName(text, settings.p());
            if (StringUtil.vO(containerName))
            {
                throw new ParseException("Could not find Blob container!");
            }

            string relativePath = StringUtil.rt(StringSlicer.j(text, containerName.Length), '/');
            session.AddEntry(containerName);
            session.SetTitle(relativePath);
            session.SetWorkstation("/");
            // Asks the session to collect prefixes as well as blobs. The finally block turns this
            // off again, even when listing throws.
            session.SendCommand("StorePrefixList=true");

            FilteredNodeList result = StorageHelper.U(settings);
            try
            {
                int itemCount;
                int prefixCount;
                // Each pass reads one page of results. Paging continues until StringUtil.vO
                // returns true for GetServerName().
                while (true)
                {
                    session.Flush();
                    itemCount = session.GetHeaderCount();
                    prefixCount = StringUtil.tk(session.SendCommand("PrefixCount"), 0);
                    // Stops when the page holds exactly one entry and no prefixes, and that entry
                    // is the requested path itself, with or without a trailing slash. The listing
                    // then names the blob, not something beneath it, and nothing is added.
                    if (itemCount == 1 && prefixCount == 0 && relativePath != null && (session.GetEntryPath(0).Equals(relativePath) || (session.GetEntryPath(0) + "/").Equals(relativePath)))
                    {
                        break;
                    }

                    for (int k = 0; k < itemCount; k++)
                    {
                        // The entry name is the blob path with the requested prefix cut off.
                        // Entries equal to the prefix itself then yield a name that the vO check
                        // below can skip.
                        string name = (relativePath != null) ? session.GetEntryPath(k).Substring(relativePath.Length) : session.GetEntryPath(k);
                        if (!StringUtil.vO(name))
                        {
                            // The values from GetEntryType and GetEntryName go through
                            // DateTimeParser.q; when StringUtil.vO returns true for them, -1 is
                            // used instead.
                            long createTime = (!StringUtil.vO(session.GetEntryType(k))) ? DateTimeParser.q(session.GetEntryType(k)).Er() : -1;
                            long modTime = (!StringUtil.vO(session.GetEntryName(k))) ? DateTimeParser.q(session.GetEntryName(k)).Er() : -1;
                            // Blob entries are added with true as the fourth RemoteItem argument,
                            // the same argument that RemoteItem.IsFile reflects in
                            // DirectoryListingDecorator.
                            result.Add(new RemoteItem(settings.I(), containerName + "/" + session.GetEntryPath(k), name, true, createTime, modTime));
                        }
                    }

                    for (int j = 0; j < prefixCount; j++)
                    {
                        string prefix = session.SendCommand("Prefix[" + j + "]");
                        string name = (relativePath != null) ? StringSlicer.j(prefix, relativePath.Length) : prefix;
                        if (!StringUtil.vO(name))
                        {
                            // Prefixes are added with false as that argument, and without the two
                            // time values.
                            result.Add(new RemoteItem(settings.I(), containerName + "/" + prefix, name, false));
                        }
                    }

                    if (StringUtil.vO(session.GetServerName()))
                    {
                        break;
                    }
                }
            }
            finally
            {
                session.SendCommand("StorePrefixList=false");
            }

            return result;
        }

        public void Flush()
        {
            // Any transfer in progress on the handler is aborted before the session itself is
            // reset.
            if (handler != null)
            {
                handler.AbortSession();
            }

            session.Reset();
        }

        public bool Exists(RemoteItem item)
        {
            string master = item.GetFullPath();
            string bucketName = PathUtils.GetContainerName(master, settings.p());
            // Unlike the other operations, the blob path here is formed with StringUtil.rU and the
            // string "/".
            string remoteFile = StringUtil.rU(StringSlicer.j(master, bucketName.Length), "/");
            try
            {
                session.AddEntry(bucketName);
                session.Register(remoteFile, 0, "", 15);
                session.SetPair(remoteFile, 0);
            }
            catch (System.Exception x)
            {
                StorageHelper.o(settings.bU(), x);
                return false;
            }

            return true;
        }

        public void Copy(RemoteItem source, RemoteItem destination)
        {
            string sourcePath = source.GetFullPath();
            string sourceContainer = PathUtils.GetContainerName(sourcePath, settings.p());
            string sourceBlob = StringUtil.rt(StringSlicer.j(sourcePath, sourceContainer.Length), '/');
            string destPath = destination.GetFullPath();
            string destContainer = PathUtils.GetContainerName(destPath, settings.p());
            string destBlob = StringUtil.rt(StringSlicer.j(destPath, destContainer.Length), '/');
            session.AddEntry(sourceContainer);
            session.SetWorkstation("/");
            // The copy runs between containers on the server side. Only the source container is
            // set on the session; the destination container is passed directly.
            session.Resolve(sourceBlob, destBlob, destContainer);
        }

        public void Move(RemoteItem source, RemoteItem destination)
        {
            throw new ParseException("The 'MOVE' operation is not supported for this storage.");
        }

        public void Upload(RemoteItem item, DataStream stream)
        {
            string master = item.GetFullPath();
            string bucketName = PathUtils.GetContainerName(master, settings.p());
            string blobName = StringUtil.rt(StringSlicer.j(master, bucketName.Length), '/');
            // ChunkSize is read from settings.I first, then from settings.x, and falls back to 64
            // when neither gives a value.
            int size = StringUtil.tk(settings.I("ChunkSize"), StringUtil.tk(settings.x("ChunkSize"), 64));
            // A ChunkSize of -1 sends the whole stream through one new session instead of through
            // parallel blocks.
            if (size == -1)
            {
                AzureBlobSession uploadSession = new AzureBlobSession(settings);
                uploadSession.AddEntry(bucketName);
                uploadSession.SetEnabled(true);

                // The stream is wrapped in a BufferedStream before the session loads it, and the
                // blob name is set afterwards with SetRange.
                uploadSession.LoadStream(new System.IO.BufferedStream(stream));

                uploadSession.SetRange(blobName, 0, 0);
            }
            else
            {
                new AzureBlobUploader(settings).UploadFile(bucketName, blobName, stream);
            }
        }

        public void ClearValue()
        {
            // Forcing the reset drops any saved download progress, even when the settings target
            // is unchanged.
            ResetDownloadState(true);
            if (handler != null)
            {
                handler.CloseSession();
            }

            // The shared session is disposed here, so this provider cannot run further operations
            // afterwards.
            session.Dispose();
        }

        private void ResetDownloadState(bool force)
        {
            object target = settings.x();
            if (target == null)
            {
                target = settings.o();
            }

            // Progress is cleared when forced or when the target object is a different instance.
            // An equal but distinct object also counts as a change.
            if (force || currentTarget != target)
            {
                nextByteIndex = 0L;
                lastByteIndex = 0L;
                currentTarget = target;
            }
        }

        /// <summary>
        /// Returns a new one-element array holding EntryKind.AzureBlob on each call.
        /// </summary>
        public static EntryKind[] GetEntryKinds()
        {
            EntryKind[] result;

            EntryKind[] kinds = new EntryKind[1];
            kinds[0] = EntryKind.AzureBlob;
            result = kinds;
            return result;
        }

        // Size of each byte range requested while downloading
        private static long DownloadRangeSize = 1048576000L;
    }
}
