/*
 * Resolves a request path that may run through archive files. ProcessRequest scans the parts of
 * the path for the first one with an archive extension. With none, it hands the request to
 * TransferEntry unchanged. Otherwise it makes sure the archive is available as a local file,
 * downloading it first on remote connections, and calls TransferArchive with the index of the
 * parts that follow the archive. Subclasses supply these two steps, share session, settings and
 * state, and use CreateReader, CombinePath and DetectArchiveFormat while walking archive contents.
 * The nested reader classes bind the three entry adapters to the single IArchiveReader interface.
 */
using System;

namespace DataProvider
{
    internal abstract partial class ArchiveTransferBase
    {
        /// <summary>
        /// Provider that performs the real List and Download calls; ProcessRequest also downloads
        /// remote archives through it.
        /// </summary>
        protected internal readonly IPool session;

        protected internal readonly ConnectionSettings4 settings;

        /// <summary>
        /// Holds the response stream; ProcessRequest swaps it for a file sink while fetching an
        /// archive and puts the previous stream back afterwards.
        /// </summary>
        protected internal readonly ConnectionHandler2 state;

        protected internal readonly string pathSeparator;

        protected internal readonly bool usesForwardSlash;

        //----------------------------------------------------------------------
        public ArchiveTransferBase(IPool provider, ConnectionSettings4 providerSettings, ConnectionHandler2 state)
        {
            session = provider;
            settings = providerSettings;
            this.state = state;

            // True for every connection kind except EntryKind.Local and EntryKind.None. It selects
            // "/" as the separator, and it makes ProcessRequest and the subclasses copy an archive
            // into a local file before a reader opens it, because OpenArchive takes a file path.
            usesForwardSlash = (settings.I() != EntryKind.Local
                && settings.I() != EntryKind.None);

            pathSeparator = usesForwardSlash ? "/" : PathSeparators.B();
        }

        //----------------------------------------------------------------------
        protected internal abstract void TransferEntry(RemoteItem root);

        //----------------------------------------------------------------------
        protected internal abstract void TransferArchive(RemoteItem root, ArchiveFormat compression, string archivePath, string[] sourceTree, int startOfPath, string archiveRootDir);

        //----------------------------------------------------------------------
        public void ProcessRequest(RemoteItem limitation)
        {
            // The loop below rejoins the elements of tree with pathSeparator, checking each
            // element for an archive extension.
            string[] tree = StringUtil.ti(limitation.GetFullPath(), true, pathSeparator);
            // When StringUtil.o() is not "Windows" on a local or none connection, an empty first
            // element is inserted. The loop adds a separator before every element after the first,
            // so the rebuilt root then begins with pathSeparator.
            if (!StringUtil.o().Equals("Windows") && !usesForwardSlash)
            {
                string[] u = new string[tree.Length + 1];
                u[0] = "";
                for (int i = 0; i < tree.Length; ++i) u[i + 1] = tree[i];
                tree = u;
            }

            SqlBuilder root = new SqlBuilder();
            ArchiveFormat compressionType = ArchiveFormat.None;
            string archivePath = null;
            int startOfLimitation = 0;

            // Stops at the first archive part. Example: tree ["", "data", "a.zip", "docs",
            // "f.txt"] leaves root as the path up to and including a.zip, archivePath "a.zip", and
            // startOfLimitation 3, the index of "docs". If the archive is the last part,
            // startOfLimitation equals tree.Length, which subclasses read as a request for the
            // whole archive.
            for (; startOfLimitation < tree.Length; ++startOfLimitation)
            {
                if (startOfLimitation > 0)
                    root.NM(pathSeparator);

                string token = tree[startOfLimitation];
                root.NM(token);

                compressionType = ArchiveTransferBase.DetectArchiveFormat(token);
                if (compressionType != ArchiveFormat.None)
                {
                    archivePath = token;
                    ++startOfLimitation;
                    break;
                }
            }

            // No part of the path has an archive extension, so no reader is needed.
            bool bCompressed = (compressionType != ArchiveFormat.None);
            if (!bCompressed)
            {
                this.TransferEntry(limitation);
                return;
            }
            else
            {
                // Starts as the archive's own path; on remote connections it is replaced below by
                // a local copy.
                string archiveRootDir = root.ToString();

                try
                {
                    if (this.usesForwardSlash)
                    {
                        // The archive is fetched into archiveRootDir while a FileSink2 is the
                        // response stream. The finally releases the sink and restores the caller's
                        // stream even if Download throws.
                        archiveRootDir = StringUtil.F(StringUtil.U(), archivePath);

                        IStreamSink archiveRootNode = state.GetResponseStream();
                        RemoteItem src = new RemoteItem(settings.I(), root.ToString(), archivePath, true);
                        FileSink2 archiveRootDirAsDl = new FileSink2(archiveRootDir, false);
                        state.SetResponseStream(archiveRootDirAsDl);
                        try
                        {
                            session.Download(src);
                        }
                        finally
                        {
                            archiveRootDirAsDl.ClearValue();
                            state.SetResponseStream(archiveRootNode);
                        }
                    }

                    // archiveRootDir is the local file the reader opens. root.ToString(), the path
                    // up to and including the archive, is passed as the last argument, and
                    // DirectoryArchiveTransfer uses it as the base path for the items it creates.
                    this.TransferArchive(limitation, compressionType, archiveRootDir, tree, startOfLimitation, root.ToString());
                }
                catch (Exception e)
                {
                    // Any failure, whether from the download or from the subclass, reaches the
                    // caller as a ParseException.
                    throw new ParseException(e);
                }
                finally
                {
                    // Only the usesForwardSlash branch made a local copy. Otherwise archiveRootDir
                    // is the archive itself, so only the copy is ever handed to StringUtil.SH.
                    if (this.usesForwardSlash && StringUtil.Y(archiveRootDir))
                        StringUtil.SH(archiveRootDir);
                }

            }
        }

        //----------------------------------------------------------------------
        protected internal static ArchiveFormat DetectArchiveFormat(string path)
        {
			// Matching ignores case. The order of the tests matters: ".tar.gz" is tested before
			// ".gz", so "Backup.TAR.GZ" gives Tar_Gzip rather than Gzip. Any other ending gives
			// None.
			path = path.ToLower();
            if (path.EndsWith(".zip"))
                return ArchiveFormat.Zip;
            else if (path.EndsWith(".tar.gz"))
                return ArchiveFormat.Tar_Gzip;
            else if (path.EndsWith(".tar"))
                return ArchiveFormat.Tar;
            else if (path.EndsWith(".gzip") || path.EndsWith(".gz"))
                return ArchiveFormat.Gzip;
            else
                return ArchiveFormat.None;
        }

        //----------------------------------------------------------------------
        protected internal string CombinePath(string parentDir, string path)
        {
            // A leading pathSeparator is dropped from path, and one is added to parentDir when
            // missing, so exactly one separator joins the two parts. With usesForwardSlash, path
            // is also passed through StringUtil.ty with PathSeparators.B() and "/".
            if (path.StartsWith(pathSeparator))
                path = StringSlicer.j(path, 1);

            if (this.usesForwardSlash)
                path = StringUtil.ty(path, PathSeparators.B(), "/");

            if (!parentDir.EndsWith(pathSeparator))
                parentDir += pathSeparator;
            
            return parentDir + path;
        }

        //----------------------------------------------------------------------
        protected internal IArchiveReader CreateReader(string path, ArchiveFormat compression)
        {
            if (compression == ArchiveFormat.None)
                throw new ParseException("The '" +  path + "' is not supported.");

            IArchiveReader impl = null;

            if (compression == ArchiveFormat.Zip)
                impl = new ZipArchiveReader();
            else if (compression == ArchiveFormat.Tar || compression == ArchiveFormat.Tar_Gzip)
            {
                TarArchiveReader tkm = new TarArchiveReader();
                // Tar and Tar_Gzip share one reader class; only the compressed flag differs.
                tkm.SetCompressed(compression == ArchiveFormat.Tar_Gzip);
                impl = tkm;
            }
            else if (compression == ArchiveFormat.Gzip)
                impl = new GzipArchiveReader();

            // The reader is opened on path before it is returned. A format other than the four
            // handled here leaves impl null, and null is returned. The caller owns the reader and
            // must call Dispose, which every caller in these files does in a finally.
            if (impl != null)
                impl.OpenArchive(path);
            return impl;
        }

        //----------------------------------------------------------------------
        internal interface IArchiveReader
        {
            /// <summary>
            /// Points to the archive file.
            /// </summary>
            void OpenArchive(string path);

            /// <summary>
            /// Every caller runs Reset before EntryCount and GetEntryName. After SetTempDirectory,
            /// callers expect SelectEntry to write the named entry at the path ResolveEntryPath
            /// computes inside that folder, and they then open that path as the next archive.
            /// </summary>
            void Reset();
            int EntryCount();
            string GetEntryName(int item);
            void SelectEntry(string path);

            void SetTempDirectory(string path);

            void Dispose();
        }

        //----------------------------------------------------------------------
        internal sealed class TarArchiveReader : TarEntryAdapter, IArchiveReader
        {
            
        }

        //----------------------------------------------------------------------
        internal sealed class ZipArchiveReader : ZipEntryAdapter, IArchiveReader
        {

        }

        //----------------------------------------------------------------------
        internal sealed class GzipArchiveReader : GzipEntryAdapter, IArchiveReader
        {
            /// <summary>
            /// The count is fixed at 1. GetEntryName ignores the index and SelectEntry ignores the
            /// path, running SelectDefault instead.
            /// </summary>
            public int EntryCount()
            {
                return 1;
            }

			public string GetEntryName(int item)
			{
                return this.CurrentEntryName();
			}

            public void SelectEntry(string path)
            {
                this.SelectDefault();
            }
        }
    }
}
