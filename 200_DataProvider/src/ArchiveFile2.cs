/*
 * Reads and writes an archive through a cached storage source and an ArchiveReader, keeping
 * FileEntry4 records in base.Entries. InitializeOperation rebuilds the entries from the archive
 * through LoadEntries. ExtractEntries marks the entries to extract, extracts zero-size ones one at
 * a time, then hands the rest to ExtractAll. Validate writes a new archive with CreateJob and
 * WriteEntry. The field u is set to 1 by InitializeOperation, to 2 while Validate writes, and back
 * to 0 afterwards. GetStorage opens and caches the source, and OnOperationCompleted or
 * ReleaseReader close it so the next call opens it again. String-keyed options pass through
 * GetAttributeValue.
 */
namespace DataProvider
{
    using System;
    using System.IO;

    internal sealed class ArchiveFile2:ArchiveOperation, IArchiveSink
    {
        /// <summary>
        /// Created by InitializeOperation or OnOperationStarting; ReleaseReader sets it to null,
        /// which makes the next operation build a new reader.
        /// </summary>
        private ArchiveReader reader;

        /// <summary>
        /// Copies the requested slice into a new array sized exactly length before passing it to x
        /// with the archive filename jid and O; for example, offset 8 and length 4 give a new
        /// 4-byte array. A null array is passed on as null, and a non-null array with length zero
        /// or less is replaced by ByteConstants.DefaultKey.
        /// </summary>
        public void WriteBytes(byte[] data, int offset, int length)
        {
            byte[] copy;
            if (data != null)
            {
                if (length > 0)
                {
                    copy = new byte[length];
                    IoUtil.CopyRange(data, offset, copy, 0, length);
                    data = copy;
                }
                else
                {
                    data = ByteConstants.DefaultKey;
                }
            }

            this.x(data, length, jid, O);
        }

        /// <summary>
        /// Like WriteBytes, but tags the data with the source name of entry index. An out-of-range
        /// index gives an empty name, and null or empty data is passed through unchanged rather
        /// than substituted.
        /// </summary>
        public void WriteEntryBytes(int index, byte[] data, int offset, int length)
        {
            byte[] copy;
            if (data != null && length > 0)
            {
                copy = new byte[length];
                IoUtil.CopyRange(data, offset, copy, 0, length);
                data = copy;
            }

            string name = "";
            if (index >= 0 && index < base.Entries.Count)
            {
                name = ((TarHeader)base.Entries[index]).GetSourceName();
            }

            this.x(data, length, name, O);
        }

        /// <summary>
        /// Returns the comment field; InitializeOperation and OnOperationStarting pass it to
        /// ArchiveReader.Open.
        /// </summary>
        public string IsGlobalBusy()
        {
            string value = comment;
            return value;
        }

        /// <summary>
        /// Null is stored as an empty string, so LoadEntries never copies a null comment into an
        /// entry.
        /// </summary>
        public void SetComment(string value)
        {
            comment = (value == null) ? "" : value;
        }

        /// <summary>
        /// Returns the version field stored by SetVersion.
        /// </summary>
        public int IsBusy()
        {
            int value = version;
            return value;
        }
        public void SetVersion(int value)
        {
            version = value;
        }

        public override void SetCompressionLevel(int level)
        {
            D = level;
        }

        public override ItemList GetEntries()
        {
            ItemList entries = base.Entries;
            return entries;
        }

        protected internal override void AddNewEntry()
        {
            base.Entries.Add(new FileEntry4());
        }

        /// <summary>
        /// Clearing archiveBytes after the base save means GetStorage no longer opens the in-memory
        /// copy. It falls back to base.c or to the file named jid.
        /// </summary>
        public override void SaveTo(string path)
        {
            base.SaveTo(path);
            archiveBytes = (null);
        }

        /// <summary>
        /// Each recognised key acts as a getter when bare and as a setter otherwise. Setters return
        /// an empty string, and getters return the value's ToString text, so booleans come back as
        /// True or False. Unrecognised keys go to the base implementation.
        /// </summary>
        protected internal override string GetAttributeValue(ConfigEntry entry)
        {
            string value;
            if (entry.KeyIs("EnableFilter"))
            {
                if (entry.IsBareKey())
                {
                    value = "" + GetWriteEntries();
                }
                else
                {
                    SetWriteEntries(entry.GetBoolean());
                    value = "";
                }
            }
            else if (entry.KeyIs("writetoprogressevent"))
            {
                if (entry.IsBareKey())
                {
                    value = "" + this.bq();
                }
                else
                {
                    base.m(entry.GetBoolean());
                    value = "";
                }
            }
            else if (entry.KeyIs("EnableHeaderCompression"))
            {
                if (entry.IsBareKey())
                {
                    value = "" + GetOwnStream();
                }
                else
                {
                    SaveInternal(entry.GetBoolean());
                    value = ("");
                }
            }
            else if (entry.KeyIs("EnableHeaderEncryption"))
            {
                if (entry.IsBareKey())
                {
                    value = "" + GetUseZip64();
                }
                else
                {
                    SetUseZip64(entry.GetBoolean());
                    value = ("");
                }
            }
            else if (entry.KeyIs("TempPath"))
            {
                if (entry.IsBareKey())
                {
                    value = "" + (GetRootFolder() ?? "");
                }
                else
                {
                    SetTempPath(entry.GetRawValue());
                    value = "";
                }
            }
            else if (entry.KeyIs("Files.CompressionLevel"))
            {
                // The entry index comes from the key through ParseIndex. A read returns that
                // entry's IsEnabled result, and a write stores the integer through SetResultCode.
                if (entry.IsBareKey() && entry.ParseIndex() < base.Entries.Count)
                {
                    value = "" + ((TarHeader)base.Entries[entry.ParseIndex()]).IsEnabled();
                }
                else
                {
                    ((TarHeader)base.Entries[entry.ParseIndex()]).SetResultCode(entry.GetInt());
                    value = "";
                }
            }
            else if (entry.KeyIs("InheritPermissions"))
            {
                if (entry.IsBareKey())
                {
                    value = "" + inheritPermissions;
                }
                else
                {
                    inheritPermissions = entry.GetBoolean();
                    value = "";
                }
            }
            else if (entry.KeyIs("IsEncrypted"))
            {
                if (entry.IsBareKey())
                {
                    value = "" + this.HasEncryptedEntries();
                }

                // setting the value is not supported
                else
                {
                    value = "";
                }
            }
            else if (entry.KeyIs("BeginFileOnUpdate"))
            {
                if (entry.IsBareKey())
                {
                    value = "" + beginFileOnUpdate;
                }
                else
                {
                    beginFileOnUpdate = entry.GetBoolean();
                    value = "";
                }
            }
            else
            {
                value = base.GetAttributeValue(entry);
            }

            return value;
        }

        protected internal override void ProcessEntry(int index)
        {
        }

        /// <summary>
        /// Returns true as soon as any entry's verbose flag is set; LoadEntries and WriteEntry copy
        /// that flag from the zip entry's IsDirty. Each entry is cast to FileEntry4, so an entry of
        /// another type throws.
        /// </summary>
        private bool HasEncryptedEntries()
        {
            int i;
            for (i = 0; i < base.Entries.Count; i++)
            {
                FileEntry4 entry = (FileEntry4)base.Entries[i];
                if (entry.IsVerbose())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Option fields exposed through GetAttributeValue. headerCompression backs GetOwnStream
        /// and SaveInternal, headerEncryption backs GetUseZip64 and SetUseZip64, and tempPath backs
        /// GetRootFolder.
        /// </summary>
        private bool writeEntries = true, headerCompression = true, headerEncryption = false;
        private string tempPath = "";
        /// <summary>
        /// In-memory archive image that GetStorage prefers over the filename when it is non-empty;
        /// SaveTo clears it.
        /// </summary>
        private byte[] archiveBytes = null;
        private int version = 0;
        /// <summary>
        /// Source cached by GetStorage. Every place that closes it with j() also sets it to null,
        /// so the next GetStorage builds a new one.
        /// </summary>
        private ArchiveSource storage = null;
        private bool inheritPermissions = false;
        private string comment = "";
        private bool beginFileOnUpdate = true;

        /// <summary>
        /// Settings of any type other than FileSettings are ignored, leaving base.Q as the base
        /// constructor set it.
        /// </summary>
        public ArchiveFile2(object settings, object owner):base(owner)
        {
            if (settings is FileSettings)
            {
                base.Q = (FileSettings)settings;
            }
        }

        /// <summary>
        /// When the entry has no input stream, refreshes its status and length from the file named
        /// by its archive name, through q and W on a FileHandle. Stream-backed entries keep their
        /// stored values. Returns whether that file exists, which is always false for stream-backed
        /// entries.
        /// </summary>
        private bool RefreshEntryInfo(FileEntry4 entry)
        {
            bool exists = false;
            long length = entry.GetLength();
            int status = entry.GetStatus();
            if (entry.GetInputStream() == null)
            {
                exists = FileExists(entry.GetArchiveName());
                status = q(new FileHandle(entry.GetArchiveName()), exists);
                length = UnixTime.FromUnixMillis(new FileHandle(entry.GetArchiveName()).W());
            }

            entry.SetStatus(status);
            entry.SetLength(length);
            return exists;
        }

        public override void Extract()
        {
            ExtractEntries(false, null);
        }

        /// <summary>
        /// Extracts only the entries whose source name passes pattern; see ExtractEntries for the
        /// test.
        /// </summary>
        public override void ExtractTo(string pattern)
        {
            ExtractEntries(true, pattern);
        }

        /// <summary>
        /// Writes the archive. If CollectEntries returns false, the call ends with nothing written
        /// and u unchanged. u stays 2 during writing, so setters that check it refuse, and it is
        /// reset to 0 on both success and failure.
        /// </summary>
        public override void Validate()
        {
            ArchiveBuilder builder = null;
            try
            {
                if (!CollectEntries())
                {
                    return;
                }

                u = 2;

                ProgressContext progress = new ProgressContext(this);
                builder = CreateJob(progress);
                builder.FinishWriting();
                int i;
                // Only entries flagged in EntryFailed are written. Once jhu is set, no further
                // entries are written, although the loop still runs to the end.
                for (i = 0; i < base.Entries.Count; i++)
                {
                    if (base.EntryFailed[i] && !jhu)
                    {
                        WriteEntry(i, builder, progress);
                    }
                }

                // When jhu is set, WriteArchive is skipped, and the code after the try calls j()
                // on the file named jid and resets state.
                if (!jhu)
                {
                    builder.WriteArchive();
                }

                // A builder made on the jhx stream is left open unless w is set; CreateJob uses
                // that stream as the target whenever it is non-null.
                if (jhx == null || w)
                {
                    builder.CloseWriter();
                }
            }
            catch (Exception e)
            {
                // Close failures are swallowed so that the original exception is the one reported.
                try
                {
                    if ((jhx == null || w) && builder != null)
                    {
                        builder.CloseWriter();
                    }
                }
                catch (Exception)
                {
                }

                u = 0;
                // IOExceptions go to q and ArchiveExceptions propagate unchanged. Anything else is
                // wrapped with code 700 and its type name.
                if (e is IOException)
                {
                    q(e);
                }
                else if (e is ArchiveException)
                {
                    throw;
                }
                else
                {
                    string typeName = e.GetType().Name;
                    string message = ("Unknown exception type (" + typeName + "): " +
                        ArchiveException.A(e));
                    throw new ArchiveException(700, message);
                }
            }

            u = 0;
            if (jhu)
            {
                try
                {
                    new FileHandle(jid).j();
                }
                catch (Exception)
                {
                }

                ResetState();
            }
        }

        /// <summary>
        /// Reloads the entry list from scratch. Any previous reader and storage are released first
        /// so GetStorage opens the source again. The reader is then opened with the comment, the
        /// entries are rebuilt, and OnOperationCompleted closes storage and reader. On failure the
        /// list is emptied before A and q run. u is set to 1 even when loading fails.
        /// </summary>
        public override void InitializeOperation()
        {
            if (q())
            {
                o(125, "Component is busy.");
            }

            u = 1;
            try
            {
                if (reader != null)
                {
                    ReleaseReader();
                }

                reader = new ArchiveReader();
                reader.Open(GetStorage(), this.IsGlobalBusy());
                LoadEntries(reader);

                OnOperationCompleted();
            }
            catch (Exception e)
            {
                base.Entries.Clear();
                A();
                q(e);
            }
        }
        /// <summary>
        /// Prepares the reader for extraction. With no reader, a cached storage is closed first so
        /// Open receives a newly opened source; an existing reader is handed the current storage
        /// instead.
        /// </summary>
        protected internal override void OnOperationStarting()
        {
            if (reader == null)
            {
                if (storage != null)
                {
                    storage.j();
                    storage = null;
                }

                reader = new ArchiveReader();
                reader.Open(GetStorage(), this.IsGlobalBusy());
            }
            else
            {
                reader.SetInput(GetStorage());
            }
        }
        /// <summary>
        /// Rewinds and closes the cached storage, then closes the reader. reader must already be
        /// non-null, which both callers here ensure.
        /// </summary>
        protected internal override void OnOperationCompleted()
        {
            if (storage != null)
            {
                storage.p(0);
                storage.j();
                storage = null;
            }

            reader.Close();
        }

        protected internal override void ReleaseDirectory()
        {
            if (reader != null)
            {
                ReleaseReader();
            }
        }

        public override void ResetState()
        {
            base.ResetState();
            SetComment("");
        }

        /// <summary>
        /// Source precedence is the base.c stream, then a non-empty archiveBytes, then the file
        /// named jid opened with mode r; an empty jid is reported as error 119 through o. A newly
        /// made source is positioned with p(0) and cached, and IOExceptions are wrapped in
        /// ArchiveException.
        /// </summary>
        public ArchiveSource GetStorage()
        {
            if (storage != null)
            {
                return storage;
            }

            try
            {
                if (base.c != null)
                {
                    storage = new ArchiveSource(base.c);
                }
                else if (archiveBytes != null && archiveBytes.Length != 0)
                {
                    storage = new ArchiveSource(archiveBytes);
                }
                else
                {
                    if (jid.Equals(""))
                    {
                        o(119,
                            "A valid archive filename must be specified.");
                    }

                    storage = new ArchiveSource(jid, "r");
                }

                storage.p(0);
            }
            catch (IOException e)
            {
                throw new ArchiveException(e);
            }

            return storage;
        }

        public void SetWriteEntries(bool value)
        {
            writeEntries = value;
        }

        public bool GetWriteEntries()
        {
            bool value = writeEntries;
            return value;
        }

        public bool GetOwnStream()
        {
            bool value = headerCompression;
            return value;
        }
        public void SaveInternal(bool value)
        {
            headerCompression = value;
        }

        public bool GetUseZip64()
        {
            bool value = headerEncryption;
            return value;
        }

        public void SetUseZip64(bool value)
        {
            headerEncryption = value;
        }
        public string GetRootFolder()
        {
            string value = tempPath;
            return value;
        }

        public void SetTempPath(string value)
        {
            tempPath = value;
        }

        /// <summary>
        /// Chooses the builder target in order: the jhx stream, then the file named jid opened with
        /// mode rw, then the sink alone when jid is empty. Every builder also receives the value of
        /// GetRootFolder.
        /// </summary>
        public ArchiveBuilder CreateJob(IDataSink sink)
        {
            FileHandle archiveFile = jid.Equals("") ? null : new FileHandle(jid);
            ArchiveBuilder builder = null;
            if (jhx != null)
            {
                builder = new ArchiveBuilder(jhx, sink, GetRootFolder());
            }
            else if (archiveFile != null)
            {
                try
                {
                    builder = new ArchiveBuilder(new FileSink(archiveFile, "rw"), sink, GetRootFolder());
                }
                catch (IOException e)
                {
                    throw new ArchiveException(e);
                }
            }
            else
            {
                builder = new ArchiveBuilder(sink, GetRootFolder());
            }

            return builder;
        }

        /// <summary>
        /// Opens the file named by the entry's archive name; a FileNotFoundException becomes an
        /// ArchiveException.
        /// </summary>
        public FileReadStream OpenEntryStream(int index)
        {
            FileEntry4 entry = (FileEntry4)base.Entries[index];
            try
            {
                return (new FileReadStream(entry.GetArchiveName()));
            }
            catch (FileNotFoundException e)
            {
                throw new ArchiveException(e);
            }
        }

        /// <summary>
        /// Rebuilds base.Entries from the reader. Clearing first keeps reader index i aligned with
        /// the entry AddNewEntry just appended. A zero HeaderOffset leaves the entry's length
        /// untouched. Every entry gets the archive-level comment rather than one of its own, and
        /// both names come from the zip entry's Comment passed through o and B.
        /// </summary>
        private void LoadEntries(ArchiveReader source)
        {
            base.Entries.Clear();
            int count = source.GetFileCount();
            int i;
            for (i = 0; i < count; i++)
            {
                ZipEntry zipEntry = source.GetFile(i);
                AddNewEntry();
                FileEntry4 entry = (FileEntry4)base.Entries[i];
                if (zipEntry.HeaderOffset != 0)
                {
                    entry.SetLength(UnixTime.FromUnixMillis(zipEntry.HeaderOffset));
                }

                entry.SetSourceName((o(zipEntry.Comment)).Replace((char)160, (char)225));
                entry.SetArchiveName((B(zipEntry.Comment)).Replace((char)160, (char)225));
                entry.SetUncompressedSize(zipEntry.LocalHeaderLength);
                entry.SetFileSize(zipEntry.DataLength);
                entry.SetStatus(zipEntry.Version);
                entry.SetComment(comment);
                entry.SetVerbose(zipEntry.IsDirty);
                entry.SetBytesProcessed(zipEntry.Crc);
            }
        }

        /// <summary>
        /// Clears jhu, loads entries if u is not 1, and readies the reader. It then fills the
        /// tracker with the entries to extract, and the selection with the zero-size ones among
        /// them. Those are extracted one at a time before ExtractAll handles the rest. Any failure
        /// other than ArchiveEntryException empties the entry list before A and q run.
        /// </summary>
        private void ExtractEntries(bool selective, string pattern)
        {
            try
            {
                jhu = false;
                if (q())
                {
                    o(125, "Component is busy.");
                }

                if (u != 1)
                {
                    InitializeOperation();
                }

                OnOperationStarting();

                O = 0;
                jic = 0;
                EntryStatusTracker tracker = new EntryStatusTracker(this);
                EntrySelection selection = new EntrySelection();
                if (selective)
                {
                    int i;
                    for (i = 0; i < base.Entries.Count; i++)
                    {
                        FileEntry4 entry = (FileEntry4)base.Entries[i];
                        // An entry is selected when IsExcluded reports true for pattern and false
                        // for TargetFolder; only selected zero-size entries are queued.
                        bool selected = (IsExcluded(entry.GetSourceName(), pattern, false)) &&
                            (!IsExcluded(entry.GetSourceName(), TargetFolder, false));
                        tracker.Ok(i, selected);
                        if ((selected) && (entry.GetSize() == 0))
                        {
                            selection.U(i);
                        }
                    }
                }
                else
                {
                    // Without a pattern, r is called on the tracker and every zero-size entry is
                    // queued.
                    tracker.r();
                    int i;
                    for (i = 0; i < base.Entries.Count; i++)
                    {
                        FileEntry4 entry = (FileEntry4)base.Entries[i];
                        if (entry.GetSize() == 0)
                        {
                            selection.U(i);
                        }
                    }
                }

                // Any entry whose status shares a bit with Attributes is unmarked. For example,
                // Attributes 0x10 unmarks an entry with status 0x30 but keeps one with status
                // 0x20.
                if (Attributes != 0)
                {
                    int i;
                    for (i = 0; i < base.Entries.Count; i++)
                    {
                        FileEntry4 entry = (FileEntry4)base.Entries[i];
                        bool matches = (entry.GetStatus() & Attributes) == 0;
                        if (!matches)
                        {
                            tracker.Ok(i, false);
                        }
                    }
                }

                tracker.C();

                try
                {
                    if (!selection.v())
                    {
                        int i;
                        for (i = 0; i < selection.x(); i++)
                        {
                            if (!jhu)
                            {
                                // While base.IsBusy() is true, queued entries with status bit 0x10
                                // are skipped here.
                                if (base.IsBusy())
                                {
                                    FileEntry4 entry = (FileEntry4)base.Entries[selection.Y(i)];
                                    if ((entry.GetStatus() & 0x10) == 0x10)
                                    {
                                        continue;
                                    }
                                }

                                reader.ExtractEmptyFile(tracker, selection.Y(i));
                            }
                        }
                    }

                    reader.ExtractAll(tracker, GetRootFolder(), GetStorage());
                }
                catch (ArchiveEntryException)
                {
                }

                // Also reached after an ArchiveEntryException, which is swallowed, so storage and
                // reader are closed in that case too.
                OnOperationCompleted();
            }
            catch (Exception e)
            {
                base.Entries.Clear();
                A();
                q(e);
            }
        }

        /// <summary>
        /// Writes one entry through the builder. skip is a one-element array so A can overrule the
        /// decision of CheckReadable and of the root-folder check; an entry outside the root folder
        /// is marked and reported with code 136 before A sees the flag. After AddFile, the returned
        /// Crc, header length, data length and IsDirty are stored back unless jhu is set. An
        /// ArchiveEntryException drops only this entry, so Validate moves on to the next.
        /// </summary>
        private void WriteEntry(int index, ArchiveBuilder builder, IDataSink sink)
        {
            FileEntry4 entry = (FileEntry4)base.Entries[index];
            bool exists = RefreshEntryInfo(entry);
            bool[] skip;
            skip = new bool[1];
            skip[0] = CheckReadable(entry.GetArchiveName(), index);
            ZipEntry written = null;
            if (!base.IsInCurrentFolder(index))
            {
                skip[0] = true;
                I("File has relative path outside the root folder.",
                    136, index, ((TarHeader)base.Entries[index]).GetSourceName(), true);
            }

            A(index, skip);
            if (skip[0])
            {
                return; // skip it
            }

            try
            {
                written = builder.AddFile(sink, exists, index, entry.GetSourceName(), entry.GetStatus(),
                    entry.GetInputStream(), entry.GetSize(), entry.GetLength());
                if (!jhu)
                {
                    entry.SetBytesProcessed(written.Crc);
                    entry.SetUncompressedSize(written.LocalHeaderLength);
                    entry.SetFileSize(written.DataLength);
                    entry.SetVerbose(written.IsDirty);
                    K(index);
                }
            }
            catch (ArchiveEntryException)
            {
            }
        }
        /// <summary>
        /// Drops the reader and closes the cached storage so the next GetStorage opens a new
        /// source.
        /// </summary>
        private void ReleaseReader()
        {
            reader = null;
            if (storage != null)
            {
                storage.j();
                storage = null;
            }
        }
    }
}
