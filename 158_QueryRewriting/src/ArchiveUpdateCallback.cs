/*
 * Feeds an archive update by telling ArchiveUpdater which items survive and which take their data
 * from the owner instead of the old archive. It also supplies per-item path, compression and
 * attribute settings and routes progress and abort checks to the owner. ArchiveUpdater sets the
 * input stream and the output around each re-encoded folder, so GetStream and GetInputStream
 * depend on which of these is set at call time. Bytes stored under a path in the property cache
 * are reused by every later folder or item with the same path. HashAndWriteStream runs last to
 * copy the finished archive to owner.z().
 */
namespace QueryRewriting {
    /// <summary>
    /// Callback used while updating an archive.
    /// </summary>
    internal sealed class ArchiveUpdateCallback : cfs, cfM, cfj {
        private ByteArrayCache propertyCache = new ByteArrayCache();
        private cOi owner = null;
        /// <summary>
        /// A true entry makes IsItemSelected return false for that index, while a missing mask or
        /// an out-of-range index counts as selected.
        /// </summary>
        private bool[] skipMask = null;
        private cff inputStream = null;
        /// <summary>
        /// A true entry means the item's data comes from owner.NH and its info is refreshed from
        /// the owner entry in FillItemInfo.
        /// </summary>
        private bool[] ignoreMask = null;
        private cfa outputStream = null;
        /// <summary>
        /// Initializes a new instance of the <see cref="ArchiveUpdateCallback"/> class using the specified
        /// arguments.
        /// </summary>
        /// <param name="source">The parent object.</param>
        public ArchiveUpdateCallback(cOi source) {
            this.owner = source;
        }

        /// <summary>
        /// Sets the flags marking which items are skipped.
        /// </summary>
        /// <param name="mask">The boolean array.</param>
        public void SetSkipMask(bool[] mask) {
            skipMask = mask;
        }

        /// <summary>
        /// Sets the stream that supplies the data of the current folder.
        /// </summary>
        /// <param name="stream">The stream.</param>
        public void SetInputStream(cff stream) {
            inputStream = stream;
        }

        ///<inheritdoc/>
        public ByteStream GetStream(int index, bool skipData) {
            if (skipData) {
                return null;
            }
            // An item gets no stream when the caller asks to skip data, when skipMask marks it, or
            // when ignoreMask marks it. Every other index gets the current input stream's VyQ(),
            // or null once CopyFolders has cleared the input.
            if (skipMask != null && index >= 0 && index < skipMask.Length && skipMask[index]) {
                return null;
            }
            if (ignoreMask != null && index >= 0 && index < ignoreMask.Length && ignoreMask[index]) {
                return null;
            }
            ByteStream result;
            bool noInput = inputStream == null;
            if (!noInput) {
                result = inputStream.VyQ();
            }
            else {
                result = null;
            }
            return result;
        }

        /// <inheritdoc/>
        public void WriteData(int index, byte[] buffer, int offset, int count) {
            // Intentionally left blank.
        }

        ///<inheritdoc/>
        public void FinishItem(int index, int crc) {
            // Intentionally left blank.
        }

        /// <inheritdoc/>
        public void SetItemSkipped(int index, bool skipped) {
            // Stores the negation, so SetItemSkipped(i, true) makes IsItemSelected(i) return true,
            // and indices outside the mask are ignored.
            bool outOfRange = skipMask == null || index < 0 || !(index < skipMask.Length);
            if (!outOfRange) {
                skipMask[index] = !skipped;
            }
        }

        /// <inheritdoc/>
        public bool IsItemSelected(int index) {
            bool outOfRange;
            // No mask, a negative index or an index past the end all count as selected.
            if (skipMask != null && index >= 0) {
                outOfRange = index >= skipMask.Length;
            }
            else {
                outOfRange = true;
            }
            bool result;
            if (!outOfRange) {
                result = !skipMask[index];
            }
            else {
                result = true;
            }
            return result;
        }

        /// <inheritdoc/>
        public string GetItemPath(int index) {
            // The entry's own non-empty Sq() wins, and otherwise, including for indices outside
            // VnQ(), the owner-wide h() is returned.
            if (index >= 0 && index < this.owner.VnQ().Count) {
                cOa entry = (cOa)this.owner.VnQ()[index];
                if (entry != null) {
                    string path = entry.Sq();
                    if (path != null && path.Length > 0) {
                        return path;
                    }
                }
            }
            return this.owner.h();
        }

        ///<inheritdoc/>
        public int GetItemCompression(int index) {
            if (index >= 0 && index < this.owner.VnQ().Count) {
                cOa entry = (cOa)this.owner.VnQ()[index];
                if (entry != null) {
                    int level = entry.u();
                    // Only levels 1 to 5 are taken from the entry, and 0, negative or larger
                    // values fall back to the owner's u(). Example: a level of 7 uses the owner
                    // value.
                    if (level > 0 && level <= 5) {
                        return level;
                    }
                }
            }
            return ((ArchiveCore)this.owner).u();
        }

        /// <inheritdoc/>
        public void StoreProperty(string key, byte[] data) {
            this.propertyCache.Store(key, data);
        }

        /// <inheritdoc/>
        public byte[] LoadProperty(string key) {
            byte[] data = this.propertyCache.Load(key);
            return data;
        }

        /// <inheritdoc/>
        public void SetOutput(cfT stream) {
            this.outputStream = stream;
        }

        /// <summary>
        /// Sets the flags marking which items are taken from their source instead of the archive.
        /// </summary>
        /// <param name="mask">The boolean array.</param>
        public void SetIgnoreMask(bool[] mask) {
            ignoreMask = mask;
        }

        /// <summary>
        /// Copies the size, name and modified time of the source entry into the item.
        /// </summary>
        /// <param name="item">The item to fill.</param>
        public void FillItemInfo(cTR item) {
            FileEntry2 entry;
            bool noOwner = this.owner == null;
            if (!noOwner) {
                // The cast needs the owner's entry at this index to be a FileEntry2; otherwise it
                // throws InvalidCastException.
                entry = (FileEntry2)this.owner.VnQ()[item.B];
                // An item whose entry reports C() false and that is not ignored keeps the values
                // cloned from the old archive. Any other item takes h(), W() and the converted P()
                // from the owner entry.
                bool unchanged = !entry.C() && !this.IsIgnored(item.B);
                if (!unchanged) {
                    item.E = entry.h();
                    item.v = entry.W();
                    item.U = DosTimeConverter.h(entry.P());
                }
            }
        }

        /// <inheritdoc/>
        public bool IsIgnored(int index) {
            bool outOfRange;
            // Unlike the selection test, a missing mask or an out-of-range index reports false
            // here.
            if (ignoreMask != null && index >= 0) {
                outOfRange = index >= ignoreMask.Length;
            }
            else {
                outOfRange = true;
            }
            bool result;
            if (!outOfRange) {
                result = ignoreMask[index];
            }
            else {
                result = false;
            }
            return result;
        }

        /// <inheritdoc/>
        public int GetItemAttributes(int index) {
            if (this.owner == null) {
                return 0;
            }
            // An entry attribute of -1 falls back to owner.B(), and ItemPrepareHelper switches on
            // the returned value to choose the main coder.
            if (index >= 0 && index < this.owner.VnQ().Count) {
                cOa entry = (cOa)this.owner.VnQ()[index];
                int attributes = entry.W();
                if (attributes != -1) {
                    return attributes;
                }
            }
            return this.owner.B();
        }

        /// <inheritdoc/>
        public bool SupportsStreaming() {
            bool result;
            bool noOwner = this.owner == null;
            // Without an owner, SupportsStreaming and SupportsUpdate return true and IsCompressed
            // returns false.
            if (!noOwner) {
                result = this.owner.s();
            }
            else {
                result = true;
            }
            return result;
        }

        /// <inheritdoc/>
        public bool SupportsUpdate() {
            bool result;
            bool noOwner = this.owner == null;
            if (!noOwner) {
                result = this.owner.r();
            }
            else {
                result = true;
            }
            return result;
        }

        /// <inheritdoc/>
        public bool IsCompressed() {
            bool result;
            bool noOwner = this.owner == null;
            if (!noOwner) {
                result = this.owner.C();
            }
            else {
                result = false;
            }
            return result;
        }

        /// <inheritdoc/>
        public void ReportWrite(byte[] buffer, int offset, int count) {
            bool noOwner = this.owner == null;
            if (!noOwner) {
                // Neither report method passes its buffer on, since yc always gets null and zero
                // length, and cOX is thrown when s() is true after VVl.
                this.owner.yc(null, 0, 0);
                this.owner.VVl(0);
                bool aborted = ((ArchiveCore)this.owner).s();
                if (aborted) {
                    throw new cOX("User aborted.");
                }
            }
        }

        /// <inheritdoc/>
        public void ReportRead(byte[] buffer, int offset, int count) {
            bool noOwner = this.owner == null;
            if (!noOwner) {
                this.owner.yc(null, 0, 0);
                this.owner.VVl(0);
                bool aborted = ((ArchiveCore)this.owner).s();
                if (aborted) {
                    throw new cOX("User aborted.");
                }
            }
        }

        /// <summary>
        /// Gets the input stream for the item at the specified index.
        /// </summary>
        /// <param name="index">The item index.</param>
        /// <returns>The input stream.</returns>
        public ByteStream GetInputStream(int index) {
            // Ignored items always read from the owner, even while an output is set. Other items
            // read back the output's Vyl() while one is set, and fall back to the owner otherwise.
            if (ignoreMask != null && index >= 0 && index < ignoreMask.Length && ignoreMask[index] && this.owner != null) {
                return this.owner.NH(index);
            }
            if (this.outputStream != null) {
                return this.outputStream.Vyl();
            }
            if (this.owner != null) {
                return this.owner.NH(index);
            }
            return null;
        }

        /// <inheritdoc/>
        public bool HasItemPath(int index) {
            // True exactly when GetItemPath returns a non-empty string, which is the test
            // ItemPrepareHelper uses before adding a cipher.
            string path = GetItemPath(index);
            bool result = path != null && path.Length > 0;
            return result;
        }

        /// <summary>
        /// Copies the finished archive to the owner's target file, reporting progress.
        /// </summary>
        /// <param name="input">The archive data.</param>
        public void HashAndWriteStream(cfa input) {
            string path = this.owner.z();
            // With no target path the method returns before touching E or j, and nothing is
            // copied.
            if (path == null || path.Length == 0) {
                return;
            }
            ((ArchiveCore)this.owner).E(input.Vyy());
            ((ArchiveCore)this.owner).j(0L);
            // E is set to the total Vyy() and j restarts at 0, then grows by each chunk. Example:
            // a 5000-byte archive is copied as 2048, 2048 and 904 bytes, leaving j at 5000.
            byte[] buffer = new byte[2048];
            try {
                FileOutput output = new FileOutput(path);
                while (true) {
                    int count = input.Read(buffer, 0, buffer.Length);
                    // Stops on the first read that returns zero or less.
                    if (count <= 0) {
                        break;
                    }
                    output.pp(buffer, 0, count);
                    ((ArchiveCore)this.owner).j(((ArchiveCore)this.owner).t() + count);
                    if (((ArchiveCore)this.owner).L()) {
                        this.owner.yc(buffer, 0, count);
                    }
                    else {
                        this.owner.yc(null, 0, 0);
                    }
                    this.owner.VVl(0);
                    // The abort check runs after each chunk, so an abort leaves whatever chunks
                    // were already written at path.
                    if (((ArchiveCore)this.owner).s()) {
                        throw new cOX("User aborted.");
                    }
                }
                // Reached only when the loop ends without an abort or an exception.
                output.VKd();
            }
            catch(System.IO.IOException ex) {
                throw new PgpException((System.Exception)ex);
            }
        }
    }
}
