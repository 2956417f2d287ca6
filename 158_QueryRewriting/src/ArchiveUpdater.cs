/*
 * Rebuilds an archive from an existing one. Each old folder is dropped, copied verbatim or
 * re-encoded depending on how many of its items are skipped or ignored, then the remaining
 * selected items are added and the header is written. All output goes through the writer created
 * in OpenOutput, so OpenOutput must run before CopyFolders, and WriteHeader, which closes output
 * and writer, must run last. UpdateArchive performs the whole sequence, while Prepare and
 * FinishUpdate split it just after the folders are copied.
 */
namespace QueryRewriting {
    /// <summary>
    /// Rewrites an archive, copying unchanged folders and re-encoding changed ones.
    /// </summary>
    internal sealed class ArchiveUpdater {
        private SeekableStream stream;
        private caf reader = null;
        private ArchiveUpdateCallback callback = null;
        private string archiveName = "";
        private cae writer = null;
        private cfT output = null;
        private DiskStream diskStream = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="ArchiveUpdater"/> class using the specified arguments.
        /// </summary>
        /// <param name="source">The stream of the existing archive.</param>
        /// <param name="name">The name of the existing archive.</param>
        public ArchiveUpdater(SeekableStream source, string name) {
            // The reader's L() runs here, before CopyFolders or AddNewItems read its folder and
            // item lists.
            stream = source;
            this.reader = new caf(source, name);
            this.reader.L();
        }

        /// <summary>
        /// Writes the updated archive in one pass.
        /// </summary>
        /// <param name="handler">The update callback.</param>
        /// <param name="name">The name of the archive to write.</param>
        public void UpdateArchive(ArchiveUpdateCallback handler, string name) {
            callback = handler;
            archiveName = name;
            OpenOutput();
            CopyFolders();
            AddNewItems();
            this.WriteHeader();
        }

        /// <summary>
        /// Creates an archive item for an existing file.
        /// </summary>
        /// <param name="isDirectory">If <c>true</c> the input is a directory.</param>
        /// <param name="attributes">The attribute data.</param>
        /// <param name="name">The file name.</param>
        /// <param name="time">The time value.</param>
        /// <param name="input">The input stream of the file.</param>
        /// <param name="size">The file size.</param>
        /// <param name="position">The file position.</param>
        /// <param name="versionMadeBy">The version made by field.</param>
        /// <returns>The created item.</returns>
        public cTR BuildItem(bool isDirectory, int attributes, string name, int time, ByteStream input, long size, long position, int versionMadeBy) {
            // The writer, archive name and callback come from fields set by Prepare or
            // UpdateArchive, so this must follow one of them.
            cTR item = caz.S(this.writer, archiveName, callback, isDirectory, attributes, name, time, input, size, position);
            return item;
        }

        /// <summary>
        /// Opens the output and copies the existing folders.
        /// </summary>
        /// <param name="handler">The update callback.</param>
        /// <param name="name">The name of the archive to write.</param>
        public void Prepare(ArchiveUpdateCallback handler, string name) {
            callback = handler;
            archiveName = name;
            OpenOutput();
            CopyFolders();
        }

        /// <summary>
        /// Adds the new items and closes the archive.
        /// </summary>
        public void FinishUpdate() {
            AddNewItems();
            this.WriteHeader();
        }

        public void Update(ArchiveUpdateCallback handler, string name) {
            this.UpdateArchive(handler, name);
        }

        private void OpenOutput() {
            // When output.v() yields a disk stream the writer uses it; otherwise the writer uses
            // output.VyQ(), and WriteHeader later copies the header into output's buffer.
            output = new cfT(archiveName);
            diskStream = output.v();
            bool noDisk = diskStream == null;
            if (!noDisk) {
                this.writer = new cae(diskStream, (cfM)callback, archiveName);
            }
            else {
                this.writer = new cae(output.VyQ(), (cfM)callback, archiveName);
            }
            this.writer.B();
        }

        private void CopyFolders() {
            // Per folder, the counts decide the route. All items skipped drops the folder, any
            // skipped or ignored item forces re-encoding, and otherwise the packed bytes are
            // copied unchanged. Example: a 4-item folder with 1 skipped item is re-encoded with 3
            // items.
            for (int folderIndex = 0; folderIndex < this.reader.lnf.B(); folderIndex++) {
                caw newFolder = new caw();
                caw folder = this.reader.lnf.B(folderIndex);
                int skipped = 0;
                int ignored = 0;
                long extraSize = 0L;
                for (int i = 0; i < folder.lnk.B(); i++) {
                    int itemIndex = folder.lnk.v(i);
                    // Each selected item is cloned with N() into writer.y, and the new folder
                    // records writer.y.B() - 1 as its index. Ignored items also take owner-side
                    // info through FillItemInfo, and extraSize sums their E values.
                    if (!callback.IsItemSelected(itemIndex)) {
                        skipped++;
                    }
                    else {
                        cTR original = this.reader.lng.B(itemIndex);
                        cTR item = (cTR)original.N();
                        this.writer.y.P((object)item);
                        newFolder.lnk.P((object)(this.writer.y.B() - 1));
                        if (callback.IsIgnored(itemIndex)) {
                            ignored++;
                            callback.FillItemInfo(item);
                            extraSize += item.E;
                        }
                    }
                }
                if (skipped == folder.lnk.B()) {
                    continue;
                }
                // The coder infos and the lnm data are carried over from the old folder before the
                // route is chosen.
                for (int i = folder.lnl.B() - 1; i >= 0; i--) {
                    newFolder.lnl.P((object)folder.lnl.h(i));
                }
                newFolder.lnm.B((caM)folder.lnm);
                // Re-encode route: the old folder is decoded into folderOutput, which GetStream
                // hands out while it is set. Ignored items get no stream there, so extraSize is
                // added to folderOutput's size, and a total of zero drops the folder.
                if (!(skipped == 0 && ignored == 0)) {
                    cfT folderOutput = new cfT(archiveName);
                    callback.SetInputStream(folderOutput);
                    cTU source = new cTU(folder, this.reader.lng, callback);
                    caf.E(folder, folderIndex, (cfj)callback, false, "");
                    caf.Y(folder, folder.e, archiveName, stream, (cff)source);
                    callback.SetInputStream(null);
                    folderOutput.VwV(folderOutput.Vyy() + extraSize);
                    if (folderOutput.Vyy() == 0L) {
                        continue;
                    }
                    for (int i = 0; i < newFolder.lnl.B(); i++) {
                        // Encoding coders are built from the old coder infos. A cipher coder takes
                        // its bytes from the cache under the path; on first use s() runs and B()
                        // is stored, so later folders with the same path reuse those bytes.
                        Coder coder = Coder.CreateCoder(newFolder.lnl.h(i), true);
                        newFolder.lnj.P((object)coder);
                        if (coder is cTj) {
                            cTj cipher = (cTj)coder;
                            string path = callback.GetItemPath(folderIndex);
                            cipher.SetFileName(path);
                            byte[] key = callback.LoadProperty(path);
                            if (key == null) {
                                try {
                                    cipher.s();
                                } catch(System.Security.Cryptography.CryptographicException ex) {
                                    throw new PgpException((System.Exception)ex);
                                }
                                callback.StoreProperty(path, cipher.B());
                            }
                            else {
                                cipher.i(key);
                            }
                        }
                    }
                    // While this output is set, GetInputStream for items that are not ignored
                    // reads back the decoded folder. It is cleared after encoding so that later
                    // calls fall through to the owner.
                    callback.SetOutput(folderOutput);
                    cTg input = new cTg(newFolder, this.writer.y, callback);
                    try {
                        this.writer.t(newFolder, (cfa)input, archiveName, (cfM)null);
                    }
                    finally {
                        // Closed in finally so that an encoding failure still closes the input.
                        input.Close();
                    }
                    callback.SetOutput(null);
                }
                else if (skipped == 0) {
                    try {
                        CopyPackedStreams(this.reader, this.writer, folder.e);
                    } catch(System.IO.IOException ex) {
                        throw new PgpException((System.Exception)ex);
                    }
                    for (int i = folder.I.B() - 1; i >= 0; i--) {
                        newFolder.I.P((object)folder.I.N(i));
                    }
                    newFolder.x = folder.x;
                    newFolder.E = folder.E;
                    newFolder.e.B((caM)folder.e);
                    this.writer.K.P((object)newFolder);
                    this.writer.e.B((caM)newFolder.e);
                }
            }
        }

        private void AddNewItems() {
            for (int i = 0; i < this.reader.lng.B(); i++) {
                cTR item = this.reader.lng.B(i);
                // Items with i() true are passed over, and the remaining selected items are
                // cloned, refreshed through FillItemInfo and handed to writer.v.
                if (item.i()) {
                    continue;
                }
                if (!callback.IsItemSelected(i)) {
                    continue;
                }
                cTR copy = (cTR)item.N();
                callback.FillItemInfo(copy);
                this.writer.v(copy);
            }
        }

        private void WriteHeader() {
            // Runs after all folders and items are written, and reader.r() is called once the
            // writer has taken the reader's lnh, F and Y().
            this.writer.j(this.reader.lnh, this.reader.F, this.reader.Y());
            this.reader.r();
            // Without a disk stream, the writer's G() bytes are copied into output's buffer
            // starting at offset 8, over data already written there.
            if (diskStream == null) {
                byte[] buffer = output.u();
                byte[] header = this.writer.G();
                BufferCopy.u(header, 0, buffer, 8, header.Length);
            }
            // With a disk stream, output's size is set from diskStream.F() and the disk stream
            // reference is dropped.
            if (diskStream != null) {
                try {
                    output.VwV(diskStream.F());
                } catch(System.IO.IOException ex) {
                    throw new PgpException((System.Exception)ex);
                }
                diskStream = null;
            }
            // The finished archive goes to the callback before output and writer are closed and
            // cleared, so the updater needs Prepare or UpdateArchive again before it can write
            // another archive.
            callback.HashAndWriteStream(output);
            output.Close();
            output = null;
            this.writer.P();
            this.writer = null;
        }

        private static void CopyPackedStreams(caf source, cae target, cai streams) {
            // Copies each pack stream in 1024-byte chunks until a read returns zero or less,
            // passing false to writer.D each time.
            byte[] buffer = new byte[1024];
            for (int i = 0; i < streams.B(); i++) {
                caK packInfo = streams.i(i);
                cTc input = source.N(packInfo);
                while (true) {
                    int count = input.Read(buffer, 0, buffer.Length);
                    if (count <= 0) {
                        break;
                    }
                    target.D(buffer, 0, count, false);
                }
            }
        }
    }
}
