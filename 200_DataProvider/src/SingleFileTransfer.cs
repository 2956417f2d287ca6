/*
 * Serves a Download request whose path may lead into archives. A plain path, or a path that ends
 * at a gzip file, is downloaded directly, with buffer decoding on only for gzip names. Otherwise
 * ExtractToTemp extracts each archive level in turn into temporary folders until it reaches the
 * target entry. That file is then read through a LocalFileStorage and passed to DeleteTempFile
 * afterwards.
 */
using System;

namespace DataProvider
{
    internal sealed class SingleFileTransfer : ArchiveTransferBase
    {

        //----------------------------------------------------------------------
        public SingleFileTransfer(IPool provider, ConnectionSettings4 nodeAttributes, ConnectionHandler2 state) : base(provider, nodeAttributes, state)
        {
        }

        //----------------------------------------------------------------------
        protected internal override void TransferEntry(RemoteItem root)
        {
            DownloadNode(session, state, root);
        }

        //----------------------------------------------------------------------
        protected internal override void TransferArchive(RemoteItem root, ArchiveFormat compression, string archivePath, string[] sourceTree, int startOfPath, string archiveRootDir)
        {
            // A path ending at a gzip file downloads the file itself, decoded, instead of
            // extracting its single entry.
            if (startOfPath == sourceTree.Length && compression == ArchiveFormat.Gzip)
            {
                this.TransferEntry(root);
                return;
            }

            string contentFile = null;
            try
            {
                contentFile = this.ExtractToTemp(compression, archivePath, sourceTree, startOfPath);

                this.DownloadLocalFile(contentFile, root.GetFullPath());
            }
            catch (Exception e)
            {
                throw new ParseException(e);
            }
            finally
            {
                // contentFile is still null if ExtractToTemp threw. The extracted file is handed
                // to DeleteTempFile only when StringUtil.vO does not hold for it.
                if (!StringUtil.vO(contentFile))
                    this.DeleteTempFile(contentFile);
            }
        }

        //----------------------------------------------------------------------
        private static void DownloadNode(IPool provider, ConnectionHandler2 state, RemoteItem node)
        {
            try
            {
                // Decoding is on only for Gzip names, not Tar_Gzip, and the finally switches it
                // off again so later downloads on the same state start undecoded.
                state.SetBufferDecoding(ArchiveTransferBase.DetectArchiveFormat(node.GetFullPath()) == ArchiveFormat.Gzip);
                provider.Download(node);
            }
            finally
            {
                state.SetBufferDecoding(false);
            }
        }

        //----------------------------------------------------------------------
        private void DownloadLocalFile(string tempContentsDir, string path)
        {
            // Stops here when no file was extracted; the message names the requested path, not the
            // temporary one.
            if (StringUtil.vO(tempContentsDir))
                throw new ParseException("Unable to find the file located in '" + path + "'");

            IPool cargador = null;
            try
            {
                RemoteItem root = new RemoteItem(EntryKind.Local, tempContentsDir, StringUtil.v(tempContentsDir), true);
                // The local read uses its own ConnectionHandler2 and storage, and the storage is
                // released through ClearValue in the finally.
                ConnectionHandler2 localState = new ConnectionHandler2(settings);

                cargador = new LocalFileStorage(settings, localState);

                DownloadNode(cargador, localState, root);
            }
            finally
            {
                if (cargador != null)
                    cargador.ClearValue();
            }
        }


        //----------------------------------------------------------------------
        private string ExtractToTemp(ArchiveFormat compression, string archivePath, string[] sourceTree, int startOfPath)
        {
            // Starts empty and ends as the path of the innermost extracted file.
            string contentFile = "";
            IArchiveReader impl = CreateReader(archivePath, compression);

            string tmpDir = StringUtil.F(StringUtil.U(), StringUtil.H());
            try
            {
                SqlBuilder partialPath = new SqlBuilder();
                ArchiveFormat nestedCompressionType = ArchiveFormat.None;
                // A gzip's only entry is selected by its name. startOfPath is not advanced, so the
                // same parts are searched in the inner archive.
                if (compression == ArchiveFormat.Gzip)
                {
                    impl.Reset();
                    string thisPath = impl.GetEntryName(0);
                    partialPath.NM(thisPath);
                    nestedCompressionType = ArchiveTransferBase.DetectArchiveFormat(thisPath);
                }
                else
                {
                    // Joins parts into an entry path until one of them is an archive. Example:
                    // parts dir, inner.tar, f.txt from startOfPath 0 give dir, separator,
                    // inner.tar. inner.tar is extracted, and the nested call starts at index 2
                    // with f.txt, which gives None and becomes the result.
                    for (; startOfPath < sourceTree.Length; ++startOfPath)
                    {
                        if (partialPath.I() > 0)
                        {
                            partialPath.NM(PathSeparators.B());
                        }
                        partialPath.NM(sourceTree[startOfPath]);
                        nestedCompressionType = ArchiveTransferBase.DetectArchiveFormat(sourceTree[startOfPath]);

                        if (nestedCompressionType != ArchiveFormat.None)
                        {
                            break;
                        }
                    }
                }


                string entryFile = ResolveEntryPath(tmpDir, partialPath.ToString());
                impl.SetTempDirectory(tmpDir);
                impl.SelectEntry(partialPath.ToString());

                archivePath = entryFile;

                // Recurses into the extracted copy; because contentFile is still empty, the result
                // is the final file path.
                if (nestedCompressionType != ArchiveFormat.None)
                {
                    contentFile += this.ExtractToTemp(nestedCompressionType, archivePath, sourceTree, 
                        compression == ArchiveFormat.Gzip ? startOfPath : startOfPath + 1);
                }
                else
                {
                    contentFile = archivePath;
                }

            }
            catch (Exception e)
            {
                throw new ParseException(e);
            }
            finally
            {
                // The folder is kept once the parts are used up, because the returned file lies
                // inside it; DeleteTempFile handles it after the download.
                if (startOfPath < sourceTree.Length)
                    StringUtil.SE(tmpDir);

                impl.Dispose();
            }

            return contentFile;
        }

        //----------------------------------------------------------------------
        private static string ResolveEntryPath(string baseDir, string entryName)
        {
            // Rejects an entry name that is rooted, or whose full path falls outside baseDir. The
            // separator appended to root stops a sibling folder from passing the prefix test: with
            // root /tmp/x/, a target resolving to /tmp/xy/f is rejected. The comparison is
            // ordinal, so it is case-sensitive.
            string target = StringUtil.F(baseDir, entryName);
            string root = System.IO.Path.GetFullPath(baseDir);
            if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                root += System.IO.Path.DirectorySeparatorChar;

            if (System.IO.Path.IsPathRooted(entryName) || !System.IO.Path.GetFullPath(target).StartsWith(root, StringComparison.Ordinal))
                throw new ParseException("The entry '" + entryName + "' lies outside the extraction folder.");

            return target;
        }

		//----------------------------------------------------------------------
		private void DeleteTempFile(String iFileName) 
        {
            // After the file, the name after the length of StringUtil.U() up to the first
            // PathSeparators.B() is taken. This mirrors how ExtractToTemp builds tmpDir from
            // StringUtil.U() and StringUtil.H(), so that folder is passed to StringUtil.SE too,
            // when StringUtil.Y holds.
            StringUtil.SH(iFileName);

            string name = StringSlicer.j(iFileName, StringUtil.U().Length);
            string dirOne = name.Contains(PathSeparators.B()) ? StringSlicer.g(name, 0, name.IndexOf(PathSeparators.B())) : name;
            if (!StringUtil.vO(dirOne))
            {
                String pathOne = StringUtil.F(StringUtil.U(), dirOne);
                if (StringUtil.Y(pathOne))
                    StringUtil.SE(pathOne);
            }
		}
    }
}
