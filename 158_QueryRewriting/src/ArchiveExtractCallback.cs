/*
 * Serves an extraction run by handing out one output stream per selected item, passing per-item
 * status to the owner and closing each file when its item ends. The constructor builds the
 * selection list with one false entry per owner VnQ() item. Callers then mark items and call
 * ComputePackSizes, and the extraction drives GetFileStream, WriteData and FinishItem for each
 * index in that order. outputStream and targetFile carry the current item between those calls, so
 * only one item is open at a time. An abort surfaces as cOX from WriteData after the open file is
 * closed and passed to h().
 */
namespace QueryRewriting {
    /// <summary>
    /// Callback that writes the selected archive items to files.
    /// </summary>
    internal sealed class ArchiveExtractCallback : cfs, cfj {
        /// <summary>
        /// Every method except the property ones reads this object's VnQ() entries, and most cast
        /// it to ArchiveCore, so a source that is not an ArchiveCore throws InvalidCastException on
        /// first use.
        /// </summary>
        private cOi owner;
        private ByteArrayCache propertyCache = new ByteArrayCache();
        private ByteStream outputStream = null;
        /// <summary>
        /// Holds one boxed bool per owner item, indexed like VnQ(), read through W and written
        /// through i.
        /// </summary>
        private caU selection = new caU();
        private ArchiveFile targetFile = null;
        /// <summary>
        /// Initializes a new instance of the <see cref="ArchiveExtractCallback"/> class with the
        /// specified argument.
        /// </summary>
        /// <param name="source">The parent object.</param>
        public ArchiveExtractCallback(cOi source) {
            owner = source;
            // Every item starts as false, so nothing counts as selected until SetItemSkipped or
            // MarkAllSkipped writes true.
            for (int i = 0; i < source.VnQ().Count; i++) {
                selection.P((object)false);
            }
        }

        /// <summary>
        /// Marks every item as selected.
        /// </summary>
        public void MarkAllSkipped() {
            // Writes true for every index, which is the value ComputePackSizes, GetFileStream and
            // WriteData treat as selected.
            for (int i = 0; i < owner.VnQ().Count; i++) {
                selection.i(i, (object)true);
            }
        }

        /// <inheritdoc/>
        public void SetItemSkipped(int index, bool value) {
            // The value is stored as given: true makes the item count as selected in
            // ComputePackSizes and GetFileStream, and false leaves it out.
            selection.i(index, (object)value);
        }

        /// <inheritdoc/>
        public bool IsItemSelected(int index) {
            bool result = selection.W(index);
            return result;
        }

        /// <summary>
        /// Sets the total progress size from the selected items.
        /// </summary>
        public void ComputePackSizes() {
            ((ArchiveCore)owner).E(0L);
            ((ArchiveCore)owner).j(0L);
            // E starts at zero and grows by each selected entry's h(), read back through B(),
            // while j is reset here and later advanced by GetFileStream and WriteData. Example:
            // entries with h() 10, 20 and 30, with only the first and third selected, leave E at
            // 40.
            for (int i = 0; i < owner.VnQ().Count; i++) {
                cOa entry = (cOa)owner.VnQ()[i];
                bool notSelected = !selection.W(i);
                if (!notSelected) {
                    ((ArchiveCore)owner).E(((ArchiveCore)owner).B() + entry.h());
                }
            }
        }

        /// <inheritdoc/>
        public ByteStream GetFileStream(int index, bool isDirectory) {
            cOa entry = (cOa)owner.VnQ()[index];
            bool skipped = !selection.W(index);
            // A one-element array lets owner.j overwrite the decision, which starts as the negated
            // selection.
            bool[] skip = new bool[1];
            skip[0] = skipped;
            // After this call skip[0] may differ from skipped. The two checks below add entry.h()
            // to j exactly when a selected item is dropped here or an unselected item is kept.
            // Example: a selected entry of size 500 that owner.j marks skipped adds 500 and
            // returns null.
            owner.j(index, skip);
            if (skip[0]) {
                if (!skipped) {
                    ((ArchiveCore)owner).j(((ArchiveCore)owner).t() + entry.h());
                }
                return null;
            }
            if (skipped) {
                ((ArchiveCore)owner).j(((ArchiveCore)owner).t() + entry.h());
            }
            // Runs before both the directory branch and GetTargetFile read entry.G(), so both see
            // the result of Dk.
            if (owner.D()) {
                entry.ii(owner.Dk(entry.G()));
            }
            if (isDirectory) {
                // A directory is created only when its name is non-empty and r() is true, with Y()
                // prepended to the name. A failed SL() is reported to owner.u with code 113 rather
                // than thrown, and directories always end with a null return.
                if (entry.G().Length > 0 && ((ArchiveCore)owner).r()) {
                    string path = owner.Y() + entry.G();
                    if (!new ArchiveFile(path).G()) {
                        bool created = new ArchiveFile(path).SL();
                        if (!created) {
                            owner.u(113, "Failed to create necessary directories.");
                        }
                    }
                }
            }
            else {
                // When L() is true no file is opened and null is returned.
                if (((ArchiveCore)owner).L()) {
                    return null;
                }
                // GetTargetFile returns null when the owner declines the item, and then no stream
                // is created and null is returned below.
                targetFile = this.GetTargetFile(index);
                if (targetFile != null) {
                    try {
                        outputStream = new FileOutput(targetFile);
                        // The owner is called once with a null buffer and zero count as soon as
                        // the file is open, before any data arrives.
                        owner.E(index, (byte[])null, 0, 0);
                        return outputStream;
                    }
                    catch(System.IO.FileNotFoundException ex) {
                        throw new PgpException((System.Exception)ex);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the local file for the item at the specified index.
        /// </summary>
        /// <param name="index">The item index.</param>
        /// <returns>The file, or <c>null</c> if the item is not to be written.</returns>
        private ArchiveFile GetTargetFile(int index) {
            // Builds the same path as the directory branch of GetFileStream, adding Y() only when
            // the name is non-empty and r() is true, and passes it to owner.i before owner.B can
            // veto or rewrite it.
            cOa entry = (cOa)owner.VnQ()[index];
            string path = entry.G();
            if (!path.Equals("") && ((ArchiveCore)owner).r()) {
                path = owner.Y() + path;
            }
            owner.i(path);
            // owner.B can replace the path in place through this array, and the value left in
            // paths[0] after a true result is the one opened. A false result returns null, so
            // GetFileStream opens nothing.
            string[] paths = new string[1];
            paths[0] = path;
            try {
                if (!owner.B(paths, index, false)) {
                    return null;
                }
            }
            catch(System.IO.IOException ex) {
                throw new PgpException((System.Exception)ex);
            }
            path = paths[0];
            return new ArchiveFile(path);
        }

        /// <inheritdoc/>
        public void WriteData(int index, byte[] buffer, int offset, int count) {
            // With no owner nothing happens, not even the abort check.
            bool noOwner = owner == null;
            if (!noOwner) {
                // j grows by count whenever a stream is open or L() is true, so bytes of an item
                // with no open stream are not counted while L() is false. Example: a 4096-byte
                // chunk with an open stream adds 4096.
                if (!(outputStream == null && !((ArchiveCore)owner).L())) {
                    ((ArchiveCore)owner).j(((ArchiveCore)owner).t() + count);
                }
                // For selected items the real bytes reach owner.E only when L() is true; otherwise
                // E gets a null buffer with zero length.
                if (selection.W(index)) {
                    if (((ArchiveCore)owner).L()) {
                        owner.E(index, buffer, offset, count);
                    }
                    else {
                        owner.E(index, (byte[])null, 0, 0);
                    }
                }
                // The abort check runs after every chunk, and when s() is true the current file is
                // closed and passed to h() before cOX ends the extraction.
                owner.VVl(0);
                if (((ArchiveCore)owner).s()) {
                    if (outputStream != null) {
                        try {
                            outputStream.VKO();
                            outputStream.VKd();
                        }
                        catch(System.IO.IOException ex) {
                            throw new PgpException((System.Exception)ex);
                        }
                    }
                    if (targetFile != null) {
                        targetFile.h();
                    }
                    throw new cOX("User aborted.");
                }
            }
        }

        /// <inheritdoc/>
        public void FinishItem(int index, int crc) {
            // Runs for every index, whether written or not. The stream is closed and cleared
            // first, so the next GetFileStream starts with no open stream.
            if (outputStream != null) {
                try {
                    outputStream.VKO();
                    outputStream.VKd();
                    outputStream = null;
                }
                catch(System.IO.IOException ex) {
                    throw new PgpException((System.Exception)ex);
                }
            }
            cOa entry = (cOa)owner.VnQ()[index];
            // The CRC, date and x steps are skipped when no file was opened or s() is true, but
            // owner s(index) at the end always runs.
            if (targetFile != null && !((ArchiveCore)owner).s()) {
                // Only the low 32 bits of r() are compared, and a stored 0 turns the check off.
                // Example: r() of 0x100000005 gives 5, so crc must be 5.
                int expected = (int)(entry.r() & 4294967295L);
                bool valid = expected == 0 || expected == crc;
                if (!valid) {
                    throw new PgpException("The CRC check is incorrect.");
                }
                // The date is applied only when owner.j() is true and P() is non-zero, after
                // conversion through DosTimeConverter.h. A false result from Y() and any exception
                // both become the same warning with code 128, so a date failure never stops
                // extraction.
                if (owner.j()) {
                    try {
                        long time = entry.P();
                        if (time != 0L) {
                            time = DosTimeConverter.h(time);
                            bool set = targetFile.Y(time);
                            if (!set) {
                                owner.j("Unable to set file date.", 128, index, entry.G());
                            }
                        }
                    }
                    catch(System.Exception) {
                        owner.j("Unable to set file date.", 128, index, entry.G());
                    }
                }
                try {
                    // Runs after the stream is closed and the date is set, and targetFile is
                    // cleared afterwards so the next item starts without one.
                    owner.x(targetFile, entry.F());
                }
                catch(System.IO.IOException ex) {
                    throw new PgpException((System.Exception)ex);
                }
                targetFile = null;
            }
            ((ArchiveCore)owner).s(index);
        }

        /// <inheritdoc/>
        public string GetItemPath(int index) {
            // The index is not used, so every item gets owner.h().
            string path = owner.h();
            return path;
        }

        /// <inheritdoc/>
        public void StoreProperty(string key, byte[] data) {
            // Backed by ByteArrayCache, so storing the same key twice throws.
            this.propertyCache.Store(key, data);
        }

        /// <inheritdoc/>
        public byte[] LoadProperty(string key) {
            byte[] data = this.propertyCache.Load(key);
            return data;
        }
    }
}
