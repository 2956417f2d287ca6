/*
 * Supplies per-item settings, input streams and progress reporting for an update that uses no skip
 * or ignore masks. Settings come from the owner's VnQ() entries with owner-wide fallbacks, and
 * cipher bytes are kept per path in its own property cache.
 */
namespace QueryRewriting {
    internal sealed class SimpleUpdateCallback : cfM, cfj {
        private cOi owner;
        private ByteArrayCache propertyCache = new ByteArrayCache();
        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleUpdateCallback"/> class.
        /// </summary>
        public SimpleUpdateCallback(cOi source) {
            owner = source;
        }

        ///<inheritdoc/>
        public int GetItemAttributes(int index) {
            // An attribute of -1, or an index outside VnQ(), falls back to owner.B().
            if (index >= 0 && index < owner.VnQ().Count) {
                cOa entry = (cOa)owner.VnQ()[index];
                int attributes = entry.W();
                if (attributes != -1) {
                    return attributes;
                }
            }
            return owner.B();
        }

        ///<inheritdoc/>
        public int GetItemCompression(int index) {
            if (index >= 0 && index < owner.VnQ().Count) {
                cOa entry = (cOa)owner.VnQ()[index];
                if (entry != null) {
                    int level = entry.u();
                    // Only levels 1 to 5 are accepted from the entry. Example: level 0 uses
                    // ArchiveCore's u().
                    if (level > 0 && level <= 5) {
                        return level;
                    }
                }
            }
            return ((ArchiveCore)owner).u();
        }

        ///<inheritdoc/>
        public bool SupportsStreaming() {
            // These three queries read the owner directly, with no null check.
            bool result = owner.s();
            return result;
        }

        ///<inheritdoc/>
        public bool SupportsUpdate() {
            bool result = owner.r();
            return result;
        }

        ///<inheritdoc/>
        public bool IsCompressed() {
            bool result = owner.C();
            return result;
        }

        ///<inheritdoc/>
        public void ReportWrite(byte[] buffer, int offset, int count) {
            bool noOwner = owner == null;
            if (!noOwner) {
                // Write reports pass the real buffer to yc when L() is true, and a null buffer
                // with zero length otherwise.
                if (((ArchiveCore)owner).L()) {
                    owner.yc(buffer, offset, count);
                }
                else {
                    owner.yc(null, 0, 0);
                }
                owner.VVl(0);
                if (((ArchiveCore)owner).s()) {
                    throw new cOX("User aborted.");
                }
            }
        }

        ///<inheritdoc/>
        public void ReportRead(byte[] buffer, int offset, int count) {
            bool noOwner = owner == null;
            if (!noOwner) {
                // Read reports check for an abort first and only then add count to j, so an
                // aborted read is not counted.
                if (((ArchiveCore)owner).s()) {
                    throw new cOX("User aborted.");
                }
                ((ArchiveCore)owner).j(((ArchiveCore)owner).t() + count);
            }
        }

        ///<inheritdoc/>
        public ByteStream GetInputStream(int index) {
            ByteStream result;
            bool noOwner = owner == null;
            if (!noOwner) {
                result = owner.NH(index);
            }
            else {
                result = null;
            }
            return result;
        }

        /// <inheritdoc/>
        public bool HasItemPath(int index) {
            string path = GetItemPath(index);
            bool result = path != null && path.Length > 0;
            return result;
        }

        /// <inheritdoc/>
        public string GetItemPath(int index) {
            // The entry's non-empty Sq() is used first, otherwise owner.h().
            if (index >= 0 && index < owner.VnQ().Count) {
                cOa entry = (cOa)owner.VnQ()[index];
                if (entry != null) {
                    string path = entry.Sq();
                    if (path != null && path.Length > 0) {
                        return path;
                    }
                }
            }
            return owner.h();
        }

        /// <inheritdoc/>
        public void StoreProperty(string key, byte[] data) {
            // Storing a second time under the same path throws from the underlying Hashtable.
            propertyCache.Store(key, data);
        }

        /// <inheritdoc/>
        public byte[] LoadProperty(string key) {
            byte[] data = propertyCache.Load(key);
            return data;
        }
    }
}
