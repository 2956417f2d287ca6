/*
 * Reads and writes zip archives kept in a file, a caller-supplied stream or an in-memory byte
 * array, and can also append to, delete from and update an archive file. Entries live in the base
 * list n. OpenReader and LoadEntries fill that list from a ZipFile reader, and ExtractEntry and
 * TestEntries read data back through the same reader. SaveArchive picks a writer for the output.
 * It then calls WriteEntry for each selected item, and WriteEntry calls CreateEntry to build the
 * ZipEntry header and copy the data. The field kds is set to 1 while a reader is open, 2 while
 * writing or removing, and 0 otherwise. The kdu flag stops copy loops and is cleared after append,
 * delete and update. UpdateEntries needs a prior scan, which LoadEntries marks in scanned.
 */
using System;

namespace QueryRewriting {
  using System.IO;

  /// <summary>
  /// Settings are kept in fields and handed to each entry, writer and compressor when an operation
  /// starts, so changing one affects only later operations.
  /// </summary>
  internal class ZipArchive : ArchiveBase, IArchiveCallbacks {
    /// <summary>
    /// Holds the open archive. AppendEntries replaces it with a ZipFileWriter and later casts it
    /// back to that type, so it must not be reassigned between those steps.
    /// </summary>
    protected internal ZipFile reader;
    /// <summary>
    /// When this array is non-empty, OpenReader reads from it instead of the file name, and append,
    /// delete and update refuse to run.
    /// </summary>
    private byte[] inMemoryData = null;
    protected internal String archiveComment = "";
    internal bool markAsText = false;
    internal bool streamingEncryption = false;
    internal bool aesUniqueKeys = false;
    private bool ignoreVersion = false;
    private bool useFileModifiedByte = false;
    private bool inheritPermissions = false;
    private String password = "";
    private int encryptionStrength = 0;
    private long startOffset = 0;
    private int compressionMethod = 0;
    /// <summary>
    /// subAllocSize and maximumModelOrder are used only when compressionMethod is 1, and blockSize
    /// only when it is 2. They are passed to the compressor made by CreateCompressor.
    /// </summary>
    private int subAllocSize = 64;
    private int maximumModelOrder = 16;
    private int blockSize = 9;
    private bool closeAfterCompress = true;
    /// <summary>
    /// A value of 0 makes SaveArchive set up a new writer. A value of 1 means the previous save
    /// left activeWriter open because closeAfterCompress was false, so the next save reuses it.
    /// </summary>
    private int saveState = 0;
    private bool forceZip64 = false;
    /// <summary>
    /// Consulted by GetEncodingName only when kdt is empty.
    /// </summary>
    private bool useIbm437Encoding = true;
    /// <summary>
    /// Set by LoadEntries and cleared by ResetArchive. UpdateEntries refuses to run without it, and
    /// TestEntries opens the reader first when it is false.
    /// </summary>
    private bool scanned = false;
    private bool enableDeleteFileEvents = false;
    private bool usePlatformCompressionApi = false;
    private string tempPath = null;
    /// <summary>
    /// Writer left open between SaveArchive calls when closeAfterCompress is false.
    /// </summary>
    internal IEntryCallback activeWriter = null;
    internal CipherStream outputStream = null;
    /// <summary>
    /// Set only when SaveArchive writes through a DiskStream. GetOutputPosition and RewindToMark
    /// need it, so rewinding after a failed entry works only in that case.
    /// </summary>
    internal DiskStream outputFile = null;

    /// <summary>
    /// Hands the data and count, together with keg and the running byte total kef, to q.
    /// CreateEntry calls the same routine with null data to report progress.
    /// </summary>
    public void WriteData(byte[] data, int offset, int count) {
      q(data, count, keg, kef);
    }

    public String GetTempPath() {
      String result = tempPath;
      return result;
    }

    public void SetTempPath(String value) {
      tempPath = value;
    }

    public void SetStartOffset(long value) {
      startOffset = value;
    }

    public long GetStartOffset() {
      long result = startOffset;
      return result;
    }

    public bool GetInheritPermissions() {
      bool result = inheritPermissions;
      return result;
    }

    public void SetInheritPermissions(bool value) {
      inheritPermissions = value;
    }

    public string GetPassword() {
      string result = password;
      return result;
    }

    /// <summary>
    /// A null value is stored as "", which later code treats as having no archive password. The
    /// value is also pushed to every entry already in the list, so those entries extract with it.
    /// </summary>
    public virtual void SetPassword(string value) {
      if (value == null) {
        value = "";
      }

      password = value;
      // Only entries that already exist get the password here. LoadEntries applies the current
      // password to entries loaded afterwards.
      for (int index = 0; index < base.n.Count; index++) {
        ((FileEntry2)(base.n[index])).iS(value);
      }
    }

    public bool GetEnableDeleteFileEvents() {
      bool result = enableDeleteFileEvents;
      return result;
    }

    public bool GetCloseArchiveAfterCompress() {
      bool result = closeAfterCompress;
      return result;
    }

    public void SetCloseArchiveAfterCompress(bool value) {
      closeAfterCompress = value;
    }

    public int GetCompressionMethod() {
      int result = compressionMethod;
      return result;
    }

    public void SetCompressionMethod(int value) {
      compressionMethod = value;
    }

    public int GetSubAllocSize() {
      int result = subAllocSize;
      return result;
    }

    public void SetSubAllocSize(int value) {
      subAllocSize = value;
    }

    public int GetMaximumModelOrder() {
      int result = maximumModelOrder;
      return result;
    }

    public void SetMaximumModelOrder(int value) {
      maximumModelOrder = value;
    }

    public int GetEncryptionStrength() {
      int result = encryptionStrength;
      return result;
    }

    public void SetEncryptionStrength(int value) {
      encryptionStrength = value;
    }

    public string GetArchiveComment() {
      string result = archiveComment;
      return result;
    }

    /// <summary>
    /// Null is stored as "", because EncodeString and the writers call methods on the comment
    /// without checking for null.
    /// </summary>
    public void SetArchiveComment(string value) {
      if (value == null) {
        value = "";
      }

      archiveComment = value;
    }

    public override AssertionList GetEntries() {
      AssertionList entries = base.n;
      return entries;
    }

    /// <summary>
    /// LoadEntries casts each new item to FileEntry2, so a FileItem is expected to be a FileEntry2.
    /// </summary>
    protected internal override void AddEntry() {
      base.n.Add(new FileItem());
    }

    /// <summary>
    /// Converts a password to the bytes the reader takes. Empty text gives an empty array at once.
    /// Otherwise StringHelper.qL is used when kdt is empty, and NN with kdt as the encoding name
    /// when it is not.
    /// </summary>
    private byte[] EncodeString(String text) {
      byte[] bytes;
      if (text.Equals("")) {
        bytes = new byte[0];
        return bytes;
      }

      if (kdt.Equals("")) {
        bytes = StringHelper.qL(text);
      } else {
        bytes = StringHelper.NN(text, kdt);
      }

      return bytes;
    }

    public void SetMarkAsText(bool value) {
      markAsText = value;
    }

    public bool GetMarkAsText() {
      bool result = markAsText;
      return result;
    }

    public void SetStreamingEncryption(bool value) {
      streamingEncryption = value;
    }

    public bool GetStreamingEncryption() {
      bool result = streamingEncryption;
      return result;
    }

    /// <summary>
    /// Like SetPassword, the flag is copied to every entry already in the list.
    /// </summary>
    public void SetAesGenerateUniqueKeys(bool value) {
      aesUniqueKeys = value;
      for (int index = 0; index < base.n.Count; index++) {
        ((FileEntry2)(base.n[index])).D(value);
      }
    }

    public bool GetAesGenerateUniqueKeys() {
      bool result = aesUniqueKeys;
      return result;
    }

    /// <summary>
    /// Dropping the in-memory bytes makes OpenReader read the named file instead of older bytes
    /// loaded by LoadFromBytes.
    /// </summary>
    public override void SetFileName(String value) {
      base.SetFileName(value);
      inMemoryData = null;
    }

    /// <summary>
    /// Clears the current state with r() and i() before storing the array, then empties keg so that
    /// OpenReader uses the bytes and not an earlier file name. An IOException from those steps is
    /// passed to k.
    /// </summary>
    public void LoadFromBytes(byte[] data) {
      if (C()) {
        u(125, "Component is busy.");
      }

      try {
        r();
        i();
        inMemoryData = data;
        keg = "";
      } catch (System.IO.IOException ex) {
        k(ex);
      }
    }

    /// <summary>
    /// Never returns null: with no bytes loaded it returns EmptyArrays.edg. Otherwise it returns
    /// the stored array itself.
    /// </summary>
    public byte[] GetBytes() {
      byte[] result;
      if (inMemoryData == null) {
        result = EmptyArrays.edg;
        return result;
      }

      result = inMemoryData;
      return result;
    }

    /// <summary>
    /// Each branch matches a setting name with k. When q() is true, the call is a read and returns
    /// the current value as a string. Otherwise the new value is parsed with u(), W(), E() or P()
    /// and stored, and "" is returned. Names not listed here go to the base class. For example,
    /// reading "CompressionMethod" with default settings returns "0".
    /// </summary>
    protected internal override String ApplySetting(ConfigReader2 setting) {
      byte[] salt;
      if (setting.k("StartingOffset")) {
        if (setting.q()) {
          return GetStartOffset().ToString();
        }

        SetStartOffset(setting.u());
      } else if (setting.k("markastext")) {
        if (setting.q()) {
          return GetMarkAsText().ToString();
        }

        SetMarkAsText(setting.W());
      } else if (setting.k("writetoprogressevent")) {
        if (setting.q()) {
          return ((ArchiveCore)this).L().ToString();
        }

        ((ArchiveCore)this).B(setting.W());
      } else if (setting.k("enablestreamingencryption")) {
        if (setting.q()) {
          return GetStreamingEncryption().ToString();
        }

        SetStreamingEncryption(setting.W());
      } else if (setting.k("aesgenerateuniquekeys")) {
        if (setting.q()) {
          return GetAesGenerateUniqueKeys().ToString();
        }

        SetAesGenerateUniqueKeys(setting.W());
      } else if (setting.k("ignoreversion")) {
        if (setting.q()) {
          return ignoreVersion.ToString();
        }

        ignoreVersion = setting.W();
      } else if (setting.k("Files.CompressionLevel")) {
        // o() is the entry index. A read returns that entry's compression level, and a write
        // stores E() as the new level.
        if (setting.q() && setting.o() < base.n.Count) {
          return ((FileItem)(base.n[setting.o()])).u().ToString();
        }

        ((FileItem)(base.n[setting.o()])).B(setting.E());
      } else if (setting.k("Files.Salt")) {
        if (setting.q() && setting.o() < base.n.Count) {
          salt = ((FileItem)(base.n[setting.o()])).SW();
          return StringHelper.qp(StringHelper.W(8, salt));
        }

        // On write, the text from P() goes through StringHelper.qr and then G(8, ...) before it is
        // stored as the entry's salt. The read path applies W(8, ...) and qp in the other
        // direction.
        salt = StringHelper.G(8, StringHelper.qr(setting.P()));
        ((FileItem)(base.n[setting.o()])).iV(salt);
      } else if (setting.k("UseFileModifiedByte")) {
        if (setting.q()) {
          return useFileModifiedByte.ToString();
        }

        useFileModifiedByte = setting.W();
      } else if (setting.k("InheritPermissions")) {
        if (setting.q()) {
          return inheritPermissions.ToString();
        }

        inheritPermissions = setting.W();
      } else if (setting.k("CompressionMethod")) {
        if (setting.q()) {
          return GetCompressionMethod().ToString();
        }

        SetCompressionMethod(setting.E());
      } else if (setting.k("SubAllocSize")) {
        if (setting.q()) {
          return GetSubAllocSize().ToString();
        }

        SetSubAllocSize(setting.E());
      } else if (setting.k("MaximumModelOrder")) {
        if (setting.q()) {
          return GetMaximumModelOrder().ToString();
        }

        SetMaximumModelOrder(setting.E());
      } else if (setting.k("BlockSize")) {
        if (setting.q()) {
          return blockSize.ToString();
        }

        blockSize = setting.E();
      } else if (setting.k("CloseArchiveAfterCompress")) {
        if (setting.q()) {
          return GetCloseArchiveAfterCompress().ToString();
        }

        SetCloseArchiveAfterCompress(setting.W());
      } else if (setting.k("Files.FileHash")) {
        if (setting.q() && setting.o() < base.n.Count) {
          return ((FileItem)(base.n[setting.o()])).Sr();
        }
      } else if (setting.k("forceZip64Format")) {
        if (setting.q()) {
          return forceZip64.ToString();
        }

        forceZip64 = setting.W();
      } else if (setting.k("usePlatformCompressionApi")) {
        if (setting.q()) {
          return usePlatformCompressionApi.ToString();
        }

        usePlatformCompressionApi = setting.W();
      } else if (setting.k("EnableDeleteFileEvents")) {
        if (setting.q()) {
          return enableDeleteFileEvents.ToString();
        }

        enableDeleteFileEvents = setting.W();
      } else if (setting.k("VerifyPassword")) {
        if (setting.q()) {
          return TestEntries(setting.o()).ToString();
        }
      } else if (setting.k("UseIBM437AsDefaultEncoding")) {
        if (setting.q()) {
          return useIbm437Encoding.ToString();
        }

        useIbm437Encoding = setting.W();
      } else if (setting.k("TempPath")) {
        if (setting.q()) {
          // A null temp path is reported as "".
          return tempPath == null ? "" : tempPath;
        }

        tempPath = setting.P();
      } else {
        return base.ApplySetting(setting);
      }

      return "";
    }

    /// <summary>
    /// Only a ProgressCallback is kept in base.T. Any other object is ignored, and
    /// RequestNameChange then does nothing.
    /// </summary>
    public ZipArchive(object callback, object owner) : base(owner) {
      if (callback is ProgressCallback) {
        base.T = (ProgressCallback)callback;
      }
    }

    /// <summary>
    /// Computes the CRC-32 of a file or stream in blocks of ArchiveCore.keb until pU returns -1.
    /// For a file, a new reader is opened and closed here. For a stream, the bytes read are
    /// counted, and VOe is given minus that count (for 10,000 bytes, -10,000). This happens before
    /// CreateEntry copies the same stream, so the stream must be readable again. An error 106 is
    /// raised when VKT reports no seeking support.
    /// </summary>
    private long ComputeCrc(String path, CipherStream stream) {
      if (stream == null) {
        FileReaderStream input = new FileReaderStream(path);
        byte[] buffer = new byte[ArchiveCore.keb];
        int read;
        Crc32Calculator crc = new Crc32Calculator();
        while ((read = input.pU(buffer, 0, ArchiveCore.keb)) != -1) {
          crc.pf(buffer, 0, read);
        }

        input.VKd();
        long checksum = crc.Vdb();
        return checksum;
      } else {
        long total = 0;
        byte[] buffer = new byte[ArchiveCore.keb];
        int read;
        Crc32Calculator crc = new Crc32Calculator();
        while ((read = stream.pU(buffer, 0, ArchiveCore.keb)) != -1) {
          total += read;
          crc.pf(buffer, 0, read);
        }

        stream.VOe(-total);
        if (!stream.VKT()) {
          throw new As4Exception(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
        }

        long checksum = crc.Vdb();
        return checksum;
      }
    }

    /// <summary>
    /// Builds the header for one entry and, for files, copies the data through writer. It returns
    /// null when the pre-pass CRC fails, when copying fails, or when kdu is set. Callers then skip
    /// the entry. Progress is reported only when writer is an EntryWriter or a ZipFileWriter.
    /// </summary>
    public ZipEntry CreateEntry(String entryName, String filePath, int attributes, String entryComment, CipherStream stream, long modified, IEntryCallback writer, int strength, String entryPassword, bool aesUnique, int level, bool openFromFile, byte[] salt, int index) {
      bool reportProgress = writer is EntryWriter || writer is ZipFileWriter;
      ZipEntry entry = new ZipEntry(entryName);
      // The given time is used when data comes from a stream or is not read from a file. Otherwise
      // the file's own time from ExpiryParser.L() is used.
      if (stream != null || !openFromFile) {
        entry.wz(modified);
      } else {
        entry.wz(new ExpiryParser(filePath).L());
      }

      entry.wi(attributes);
      entry.wF(entryComment);
      entry.wu(GetMarkAsText());
      // A directory, detected by QB or by attribute bit 16, gets method 0 and zero values from u
      // and i. Only the header is written, with no data and no encryption.
      if (QB(filePath) || (attributes & 16) == 16) {
        entry.M(0);
        entry.wG(10);
        entry.u(0);
        entry.i(0);
        writer.Vwp(entry);
      } else {
        // A negative level means the default in ked.
        if (level < 0) {
          level = ked;
        }

        entry.v(level);
        // Level 0 always stores with method 0, whatever compressionMethod is. Otherwise
        // compressionMethod 0, 1 and 2 give ZIP method ids 8, 98 and 12. Only method 8 passes the
        // level to the writer. Any other compressionMethod value leaves M unset here.
        if (level == 0) {
          entry.M(0);
          entry.wG(10);
        } else {
          switch (compressionMethod) {
            case 0:
              entry.M(8);
              writer.VwO(level);
              break;
            case 1:
              entry.M(98);
              break;
            case 2:
              entry.M(12);
              break;
          }
        }

        // A non-empty archive password wins over the entry password, and then aesUniqueKeys and
        // encryptionStrength replace the per-entry values. For example, with password "" and
        // entryPassword "x", the entry uses "x", aesUnique and strength as passed in.
        if (!password.Equals("") || !entryPassword.Equals("")) {
          entry.wj(kdt);
          entry.wL(password.Equals("") ? entryPassword : password);
          entry.F(true);
          entry.r(password.Equals("") ? aesUnique : aesUniqueKeys);
          entry.z(salt);
          strength = password.Equals("") ? strength : encryptionStrength;
          // A strength of 0 needs the CRC before the data is written, so ComputeCrc makes an extra
          // pass over the file or stream. With useFileModifiedByte set, k(true) is set instead and
          // no pre-pass is made. A CRC failure reports error 111 and skips the entry.
          if (strength == 0) {
            if (!useFileModifiedByte) {
              try {
                entry.o(ComputeCrc(filePath, stream));
              } catch (System.Exception crcError) {
                j(As4Exception.t(crcError), 111, index, filePath);
                return null;
              }
            } else {
              entry.k(true);
            }
          } else {
            entry.h(strength);
          }
        }

        if (stream != null) {
          // Data over 4,200,000,000 bytes sets the same j flag that forceZip64 sets. A
          // 4,300,000,000-byte file therefore gets it, and a 4,000,000,000-byte file does not
          // unless forceZip64 is on.
          if (stream.h.Length > 4200000000) {
            entry.j(true);
          }
        } else {
          if (new ExpiryParser(filePath).q() > 4200000000) {
            entry.j(true);
          }
        }

        if (forceZip64) {
          entry.j(true);
        }

        // The position and a mark named after this entry are taken before its header is written,
        // so a failed copy can rewind the output to that point. Both stay unset (-1) unless
        // outputFile exists.
        long startPosition = GetOutputPosition();
        string markName = "start entry i=" + entry.DO();
        MarkPosition(markName);

        writer.Vwp(entry);
        bool ownsStream = false;
        try {
          // Only a stream opened here counts as owned for the error path. The inner finally closes
          // whichever stream was copied, whether the caller supplied it or it was opened here.
          if (stream == null && openFromFile) {
            stream = new FileReaderStream(filePath);
            ownsStream = true;
          }

          if (stream != null) {
            System.Security.Cryptography.HashAlgorithm hash = null;
            // A hash is computed only when W() names an algorithm. A name CipherFactory cannot
            // create raises error 300 before any data is copied.
            if (!StringHelper.qE(((ArchiveCore)this).W())) {
              try {
                hash = CipherFactory.i(((ArchiveCore)this).W());
              } catch (System.Security.Cryptography.CryptographicException) {
                throw new As4Exception(300, "Not supported hash algorithm:" + ((ArchiveCore)this).W());
              }
            }

            byte[] buffer = new byte[ArchiveCore.keb];
            int read;
            try {
              // Copying stops at end of input (-1) or as soon as kdu is set. kef keeps the running
              // byte count for progress reports. The hash output buffer is not used; only the
              // final Hash is kept.
              while ((read = stream.pU(buffer, 0, ArchiveCore.keb)) != -1 && !kdu) {
                kef += read;
                if (reportProgress) {
                  q(null, 0, keg, kef);
                }

                if (read > 0 && hash != null) {
                  try {
                    byte[] output = new byte[ArchiveCore.keb];
                    hash.TransformBlock(buffer, 0, read, output, 0);
                  } catch (System.Security.Cryptography.CryptographicException hashError) {
                    throw new As4Exception(301, "Error computing hash:" + As4Exception.t(hashError));
                  }
                }

                writer.pp(buffer, 0, read);
                VVl(0);
              }

              if (hash != null) {
                try {
                  hash.TransformFinalBlock(EmptyArrays.edg, 0, 0);
                } catch (System.Security.Cryptography.CryptographicException hashError) {
                  throw new As4Exception(301, "Error computing hash:" + As4Exception.t(hashError));
                }

                // The digest of the copied bytes is stored on the entry, where Files.FileHash can
                // read it after the list is updated.
                entry.q(hash.Hash);
              }
            } finally {
              stream.VKd();
            }
          }
        } catch (System.Exception error) {
          if (ownsStream && stream != null) {
            try {
              stream.VKd();
            } catch (System.Exception) {
            }
          }

          if (kdu) {
            return null;
          }

          String message = As4Exception.t(error);
          j(message, 112, index, entryName);
          entry.wM(true);
          writer.VyI();
          if (startPosition >= 0) {
            long currentPosition = GetOutputPosition();
            if (!RewindToMark(markName)) {
              writer.Vwy(currentPosition);
            }
          }

          return null;
        }

        if (kdu) {
          return null;
        }

        // Finishes the entry only after a copy that succeeded and was not cancelled.
        writer.VyI();
      }

      return entry;
    }

    /// <summary>
    /// Writes list item index through writer. The item is skipped when u says so or when Qs finds
    /// its path outside the root (error 136), and then j may still change the decision. The skip
    /// flag is a one-element array so j can write it back.
    /// </summary>
    protected internal virtual void WriteEntry(int index, IEntryCallback writer) {
      bool[] skip = new bool[1] { u(((FileEntry2)(base.n[index])).G(), index) };
      if (!Qs(index)) {
        skip[0] = true;
        r("File has relative path outside the root folder.", 136, index, ((FileEntry2)(base.n[index])).W(), true);
      }

      j(index, skip);
      if (skip[0]) {
        return;
      }

      // Attributes are read from disk only for a file path with no stream supplied, so stream
      // entries keep the attributes they were given.
      if (QB(((FileEntry2)(base.n[index])).G()) && ((FileEntry2)(base.n[index])).SG() == null) {
        int fileAttributes = v(new ExpiryParser(((FileEntry2)(base.n[index])).G()), true);
        ((FileEntry2)(base.n[index])).Y(fileAttributes);
      }

      int attributes = ((FileEntry2)(base.n[index])).F();
      String entryPassword = ((FileEntry2)(base.n[index])).Sq();
      if (entryPassword == null) {
        entryPassword = "";
      }

      // RequestNameChange may replace the single element, letting the callback supply a different
      // password for this entry.
      String[] newPassword = new string[] { entryPassword };
      RequestNameChange(index, newPassword);
      if (!entryPassword.Equals(newPassword[0])) {
        entryPassword = newPassword[0];
      }

      ZipEntry entry = CreateEntry(((FileEntry2)(base.n[index])).W(), ((FileEntry2)(base.n[index])).G(), attributes, ((FileEntry2)(base.n[index])).k(), ((FileEntry2)(base.n[index])).SG(), DosTimeConverter.h(((FileEntry2)(base.n[index])).P()), writer, ((FileEntry2)(base.n[index])).z(), entryPassword, ((FileEntry2)(base.n[index])).q(), ((FileEntry2)(base.n[index])).u(), ((FileEntry2)(base.n[index])).o(), ((FileEntry2)(base.n[index])).SW(), index);
      if (entry == null) {
        return;
      }

      // After a write that was not cancelled, the values the writer filled in on the ZipEntry are
      // copied back to the list item, which is marked with t(true).
      if (!kdu) {
        ((FileEntry2)(base.n[index])).ie(entry.i());
        ((FileEntry2)(base.n[index])).A(entry.t());
        ((FileEntry2)(base.n[index])).iN(entry.s());
        ((FileEntry2)(base.n[index])).t(true);
        ((FileEntry2)(base.n[index])).iH(entry.W());
        ((ArchiveCore)this).s(index);
      }
    }

    /// <summary>
    /// Linear scan with string.Equals, so the match is exact and case-sensitive. An empty list
    /// gives false.
    /// </summary>
    public bool ContainsEntry(String name) {
      for (int index = 0; index < base.n.Count; index++) {
        if (((FileEntry2)(base.n[index])).W().Equals(name)) {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Adds list items to an existing archive file. Existing entries are loaded into a second
    /// ZipArchive so this list keeps the items to add. Existing entries being replaced are removed
    /// first. Selected items are then written through a ZipFileWriter, which is finished with Vyb,
    /// or with v when cancelled. Finally the reader is reopened. In-memory data, a base stream, an
    /// empty name or a missing file are reported through u.
    /// </summary>
    public void AppendEntries() {
      if (C()) {
        u(125, "Component is busy.");
      }

      if (inMemoryData != null && inMemoryData.Length != 0) {
        u(121, "Append not supported for in-memory archives.");
      } else if (base.w != null) {
        u(121, "Append not supported for streamed archives.");
      } else if (keg.Length == 0) {
        u(121, "Append not supported for in-memory archives.");
      } else if (!new ExpiryParser(keg).G()) {
        u(119, "A valid archive filename must be specified.");
      }

      bool completed = false;
      try {
        ZipArchive existing = new ZipArchive(base.T, new object());
        existing.SetInheritPermissions(GetInheritPermissions());
        ((ArchiveBase)existing).B(base.L());
        existing.SetFileName(z());
        if (C()) {
          u(125, "Component is busy.");
        }

        // Both branches build a fresh ZipFileWriter over keg and load it into existing. The else
        // branch also sets kds to 1 first.
        if (kds == 1 && !reader.HasChangedOnDisk()) {
          reader = new ZipFileWriter(keg, CreateCompressor(), kdt, base.T);
          existing.LoadEntries(reader);
        } else {
          kds = 1;
          reader = new ZipFileWriter(keg, CreateCompressor(), kdt, base.T);
          existing.LoadEntries(reader);
        }

        // selected has one slot per list item and removed one per existing entry. K collects the
        // byte total of items to add, and count how many there are.
        bool[] selected = new bool[base.n.Count];
        bool[] removed = new bool[reader.EntryCount];
        bool removeExisting = false;
        int count = 0;
        K = 0;
        kef = 0;
        for (int index = 0; index < base.n.Count; index++) {
          selected[index] = false;
          if (v(index)) {
            continue;
          }

          FileEntry2 file = (FileEntry2)(base.n[index]);
          // Items with C(), a path or a stream are marked with N(true). The rest are name-only
          // items: a name ending in a slash gets directory bit 16, and a zero time becomes the
          // current time in DOS form. For example, "docs/" with attributes 0 ends with 16.
          if (file.C() || !StringHelper.qE(file.G()) || file.SG() != null) {
            file.N(true);
          } else {
            file.N(false);
            if (file.W().EndsWith("/", System.StringComparison.Ordinal) || file.W().EndsWith("\\", System.StringComparison.Ordinal)) {
              file.Y(file.F() | 16);
            }

            if (file.P() == 0) {
              long now = ArrayCopier.r();
              now = DosTimeConverter.E(now);
              file.G(now);
            }
          }

          // An item is added by default unless o() is set. For a non-C item that u does not skip,
          // a name not yet in the archive is added. A name already present goes to N, which may
          // rename it or allow overwrite, starting from U. Otherwise error 133 is reported and the
          // item is skipped.
          bool add = !file.o();
          if (!file.C() && !u(file.G(), index)) {
            if (!existing.ContainsEntry(file.W())) {
              add = true;
            } else {
              String oldName = file.W();
              String[] names = new string[] { oldName };
              bool[] overwrite = new bool[] { U };
              N(names, overwrite);
              bool renamed = !oldName.Equals(names[0]);
              bool replace = overwrite[0];
              if (replace || renamed) {
                if (renamed) {
                  add = true;
                  file.x(names[0]);
                } else if (replace) {
                  add = true;
                  int entryIndex;
                  // Only the first existing entry with the old name is marked for removal.
                  for (entryIndex = 0; entryIndex < reader.EntryCount; entryIndex++) {
                    if (oldName.Equals(reader.GetEntry(entryIndex).j())) {
                      removed[entryIndex] = true;
                      break;
                    }
                  }

                  removeExisting = true;
                }
              }
            }

            if (!add) {
              j("File already exists in the archive.", 133, index, file.W());
            }
          }

          if (!add) {
            continue;
          }

          selected[index] = true;
          if (file.SG() != null) {
            // A stream item counts its stream length and a file item counts its size from h(), so
            // K predicts the growth used by the Zip64 check.
            K = K + file.SG().h.Length;
          } else {
            K = K + file.h();
          }

          count++;
        }

        // Replaced entries are removed and the archive is flushed before a new ZipFileWriter is
        // opened. Writing therefore starts from the archive without those entries.
        if (removeExisting) {
          kds = 2;
          reader.RemoveEntries(removed, existing);
          FlushArchive();
          reader = new ZipFileWriter(keg, CreateCompressor(), kdt, base.T);
          kds = 1;
        }

        if (count > 0) {
          ((ZipFileWriter)(this.reader)).Vwg(GetArchiveComment());
          // Zip64 is switched on when the current file size plus K exceeds 4,200,000,000. For
          // example, 4,100,000,000 plus 200,000,000 gives 4,300,000,000.
          if (new ExpiryParser(keg).q() + K > 4200000000) {
            ((ZipFileWriter)(this.reader)).VwU(true);
          }

          // Count is doubled before the comparison, so more than 32,767 items turns Zip64 on. For
          // example, 32,768 items give 65,536.
          if (base.n.Count + base.n.Count > 65534) {
            ((ZipFileWriter)(this.reader)).VwU(true);
          }

          kds = 2;
          for (int index = 0; index < base.n.Count; index++) {
            if (!selected[index]) {
              continue;
            }

            // Unlike WriteEntry, u is not consulted again here, because the selection loop already
            // did. Entries are written with an empty comment.
            bool[] skip = new bool[1];
            if (!Qs(index)) {
              skip[0] = true;
              r("File has relative path outside the root folder.", 136, index, ((FileEntry2)(base.n[index])).W(), true);
            }

            j(index, skip);
            if (skip[0]) {
              continue;
            }

            FileEntry2 file = (FileEntry2)(base.n[index]);
            int attributes = file.F();
            ZipEntry entry = CreateEntry(file.W(), file.G(), attributes, "", file.SG(), DosTimeConverter.h(file.P()), (IEntryCallback)reader, file.z(), file.Sq(), file.q(), file.u(), file.o(), file.SW(), index);
            if (entry == null) {
              continue;
            }

            if (!kdu) {
              file.t(true);
              ((ArchiveCore)this).s(index);
            }
          }

          if (kdu) {
            ((ZipFileWriter)(this.reader)).v();
          } else {
            ((ZipFileWriter)(this.reader)).Vyb();
          }
        }

        // The flag is set only after the flush, so the finally block flushes again only when
        // something earlier threw. kdu is cleared so the next operation is not taken as cancelled.
        FlushArchive();
        completed = true;
        kds = 0;
        if (!kdu) {
          OpenReader();
        }

        kdu = false;
      } catch (System.IO.IOException ex) {
        k(ex);
      } finally {
        // A kds value of 1 marks an open reader and is kept. Any other state goes back to 0.
        if (kds != 1) {
          kds = 0;
        }

        if (!completed) {
          try {
            FlushArchive();
          } catch (System.IO.IOException ex) {
            k(ex);
          }
        }
      }
    }

    /// <summary>
    /// Removes entries whose name matches pattern but not the exclusion pattern in V. Names are
    /// checked with E and its third argument false. The reader is refreshed first so the decision
    /// uses the current list, and it is reopened afterwards unless cancelled.
    /// </summary>
    public void RemoveMatching(string pattern) {
      if (C()) {
        u(125, "Component is busy.");
      }

      if (inMemoryData != null && inMemoryData.Length != 0) {
        u(122, "Delete not supported for in-memory archives.");
      }

      try {
        OpenReader();
        reader.Refresh();
        kds = 2;
        bool[] remove = new bool[base.n.Count];
        for (int index = 0; index < base.n.Count; index++) {
          remove[index] = E(((FileEntry2)(base.n[index])).W(), pattern, false) && !E(((FileEntry2)(base.n[index])).W(), V, false);
        }

        reader.RemoveEntries(remove, this);
        kds = 1;
        if (!kdu) {
          OpenReader();
        }

        kdu = false;
      } catch (System.IO.IOException ex) {
        k(ex);
      } finally {
        if (kds != 1) {
          kds = 0;
        }
      }
    }

    /// <summary>
    /// Like RemoveMatching, but the matching entries are updated. A scan is required first. Each
    /// item is copied with Clone, and when Clone throws the item itself is kept, so an original may
    /// share its object with the list.
    /// </summary>
    public void UpdateEntries(string pattern) {
      if (C()) {
        u(125, "Component is busy.");
      }

      if (inMemoryData != null && inMemoryData.Length != 0) {
        u(122, "Delete not supported for in-memory archives.");
      }

      if (!scanned) {
        u(116, "Please scan the archive first before updating.");
      }

      try {
        AssertionList originals = new AssertionList();
        for (int index = 0; index < base.n.Count; index++) {
          try {
            originals.Add(((FileEntry2)(base.n[index])).Clone());
          } catch (System.Exception) {
            originals.Add((FileEntry2)(base.n[index]));
          }
        }

        OpenReader();
        reader.Refresh();
        kds = 2;
        bool[] update = new bool[base.n.Count];
        for (int index = 0; index < base.n.Count; index++) {
          update[index] = E(((FileEntry2)(base.n[index])).W(), pattern, false) && !E(((FileEntry2)(base.n[index])).W(), V, false);
        }

        reader.UpdateEntries(update, originals, this);
        kds = 1;
        if (!kdu) {
          OpenReader();
        }

        kdu = false;
      } catch (System.IO.IOException ex) {
        k(ex);
      } finally {
        if (kds != 1) {
          kds = 0;
        }
      }
    }

    /// <summary>
    /// Maps compressionMethod 0, 1 and 2 to a store, model-based and block-size compressor. Any
    /// other value falls back to StoreCompressor.
    /// </summary>
    public ICompressor CreateCompressor() {
      ICompressor compressor;
      switch (compressionMethod) {
        case 0:
          compressor = new StoreCompressor();
          break;
        case 1:
          compressor = new DeflateCompressor(GetMaximumModelOrder(), GetSubAllocSize());
          break;
        case 2:
          compressor = new Bzip2Compressor(blockSize);
          break;
        default:
          compressor = new StoreCompressor();
          break;
      }

      return compressor;
    }

    /// <summary>
    /// Returns -1 when there is no disk output or B() throws. Callers read any negative value as
    /// having no position.
    /// </summary>
    private long GetOutputPosition() {
      long position;
      if (outputFile != null) {
        try {
          position = outputFile.B();
        } catch (System.Exception) {
          position = -1L;
        }
      } else {
        position = -1L;
      }
      return position;
    }

    /// <summary>
    /// Only one mark is remembered: a new mark replaces the previous label and position.
    /// </summary>
    private string markLabel = null;
    private long markPosition = -1L;

    /// <summary>
    /// When no position is available, the earlier mark is left in place.
    /// </summary>
    private void MarkPosition(String label) {
      long position = GetOutputPosition();
      if (position >= 0) {
        markLabel = label;
        markPosition = position;
      }
    }

    /// <summary>
    /// Seeks back only when label equals the most recent mark and that mark has a position. A
    /// failed seek returns false, and the caller then falls back to Vwy.
    /// </summary>
    private bool RewindToMark(String label) {
      if (outputFile == null) {
        return false;
      } else {
        if (markLabel != null && markLabel.Equals(label) && markPosition >= 0) {
          try {
            outputFile.L(markPosition);
            return true;
          } catch (System.Exception) {
            return false;
          }
        } else {
          return false;
        }
      }
    }

    /// <summary>
    /// A fresh save (saveState 0) checks Vny and chooses the output. With kee and stream c, a
    /// ZipStreamWriter reports to this object. With c alone it has no callback. With kee and no
    /// file name it gets no stream. With kee and a file name it writes through CertFileWriter. Only
    /// the plain file case uses DiskStream with EntryWriter and sets outputFile.
    /// </summary>
    public override void SaveArchive() {
      try {
        if (saveState == 0) {
          if (!Vny()) {
            return;
          }

          kds = 2;
          ExpiryParser archiveFile = !keg.Equals("") ? new ExpiryParser(keg) : null;
          ICompressor compressor = CreateCompressor();
          if (kee && c != null) {
            activeWriter = new ZipStreamWriter(c, compressor, kdt, this);
            outputStream = c;
            outputFile = null;
          } else {
            if (c != null) {
              activeWriter = new ZipStreamWriter(c, compressor, kdt, null);
              outputStream = c;
              outputFile = null;
            } else {
              if (kee && archiveFile == null) {
                activeWriter = new ZipStreamWriter(null, compressor, kdt, this);
                outputStream = null;
                outputFile = null;
              } else {
                if (kee) {
                  outputStream = new CertFileWriter(archiveFile);
                  outputFile = null;
                  activeWriter = new ZipStreamWriter(outputStream, compressor, kdt, this);
                } else {
                  outputFile = new DiskStream(archiveFile, "rw");
                  outputStream = null;
                  activeWriter = new EntryWriter(outputFile, compressor, kdt);
                }
              }
            }
          }

          // The writer gets the start offset, a true flag from Vwn, the comment and the Zip64 flag
          // before any entry is written.
          activeWriter.Vwy(GetStartOffset());
          activeWriter.Vwn(true);
          activeWriter.Vwg(archiveComment);
          if (K > 4200000000 || forceZip64) {
            activeWriter.VwU(true);
          }

          // Zip64 is switched on at 65,534 entries or more, or when the byte total K or forceZip64
          // calls for it.
          if (base.n.Count >= 65534) {
            activeWriter.VwU(true);
          }

          // With a password and stream output, streamingEncryption must be on, or error 106 is
          // reported.
          if (!password.Equals("")) {
            if (kee || c != null) {
              if (!streamingEncryption) {
                u(106, "Streaming not supported while encrypting zip files.");
              }
            }
          }

          // With closeAfterCompress off, the writer stays open and saveState becomes 1. The next
          // call then skips setup, calls base.W() and writes more entries to the same writer.
          if (!closeAfterCompress) {
            saveState = 1;
          }
        } else {
          base.W();
        }

        // Only items flagged in S are written, and none once kdu is set.
        for (int index = 0; index < base.n.Count; index++) {
          if (S[index] && !kdu) {
            WriteEntry(index, activeWriter);
          }
        }

        // The writer is finished with Vyb unless cancelled. It is closed only when there is no
        // caller stream or kdw is set, so a caller-supplied stream stays open otherwise.
        if (closeAfterCompress) {
          if (!kdu) {
            activeWriter.Vyb();
          }

          if (c == null || kdw) {
            activeWriter.VKd();
          }

          activeWriter = null;
          saveState = 0;
        }
      } catch (System.Exception error) {
        // A failure resets saveState and closes the writer under the same ownership rule.
        // IOExceptions go to k and As4Exceptions are rethrown. Any other error is wrapped as error
        // 700 with its type name.
        saveState = 0;
        try {
          if (c == null || kdw) {
            if (activeWriter != null) {
              activeWriter.VKd();
            }
          }
        } catch (System.Exception) {
        }

        kds = 0;
        if (error is System.IO.IOException) {
          k((System.IO.IOException)error);
        } else {
          if (error is As4Exception) {
            throw (As4Exception)error;
          } else {
            String typeName = error.GetType().Name;
            String message = "Unknown exception type (" + typeName + "): " + As4Exception.t(error);
            throw new As4Exception(700, message);
          }
        }
      }

      kds = 0;
      // After cancellation, h() is called on the archive path, ignoring any error, and the whole
      // object is reset.
      if (kdu) {
        try {
          new ExpiryParser(keg).h();
        } catch (System.Exception) {
        }
        ResetArchive();
      }
    }

    /// <summary>
    /// kdt wins when it is non-empty. Otherwise "IBM437" is used when useIbm437Encoding is set.
    /// With the flag off, the empty kdt is returned.
    /// </summary>
    private String GetEncodingName() {
      String encoding;
      if (!StringHelper.qE(kdt)) {
        encoding = kdt;
      } else {
        if (useIbm437Encoding) {
          encoding = "IBM437";
        } else {
          encoding = kdt;
        }
      }
      return encoding;
    }

    private void LoadEntries(ZipFile archive) {
      base.n.Clear();
      for (int index = 0; index < archive.EntryCount; index++) {
        ZipEntry entry = archive.GetEntry(index);
        AddEntry();
        ((FileEntry2)(base.n.D(index))).G(DosTimeConverter.E(entry.Dh()));
        ((FileEntry2)(base.n[index])).x(base.F(entry.j()).Replace('\u00A0', 'á'));
        ((FileEntry2)(base.n[index])).ii(base.t(entry.j()).Replace('\u00A0', 'á'));
        ((FileEntry2)(base.n[index])).A(entry.t());
        ((FileEntry2)(base.n[index])).iN(entry.s());
        ((FileEntry2)(base.n[index])).Y(entry.DV());
        ((FileEntry2)(base.n[index])).j(entry.Di());
        ((FileEntry2)(base.n[index])).iS(password);
        ((FileEntry2)(base.n[index])).ij(entry.F());
        ((FileEntry2)(base.n[index])).ie(entry.i());
        ((FileEntry2)(base.n[index])).it(entry.DD() ? entry.Dj() : 0);
        ((FileEntry2)(base.n[index])).t(true);
      }

      archiveComment = archive.ArchiveComment;
      scanned = true;
    }

    /// <summary>
    /// Sets kds to 1 and flushes any previous reader. It then reads from the base stream w if set,
    /// else the file keg when no bytes are loaded, else the in-memory bytes. An empty name with
    /// neither source gives error 119. The reader is suspended after loading, and BeginReading and
    /// EndReading refresh and suspend it around each use. On failure the list is cleared, i() is
    /// called and the error goes to k.
    /// </summary>
    public override void OpenReader() {
      if (C()) {
        u(125, "Component is busy.");
      }

      kds = 1;
      try {
        if (reader != null) {
          FlushArchive();
        }

        if (base.w != null) {
          reader = new ZipFile(base.w, GetEncodingName(), base.T, ignoreVersion);
        } else {
          if (inMemoryData == null || inMemoryData.Length == 0) {
            if (keg.Equals("")) {
              u(119, "A valid archive filename must be specified.");
            }

            reader = new ZipFile(keg, GetEncodingName(), base.T, ignoreVersion);
          } else {
            reader = new ZipFile(inMemoryData, GetEncodingName(), base.T, ignoreVersion);
          }
        }

        reader.SetSkipVerification(usePlatformCompressionApi);
        LoadEntries(reader);
        reader.Suspend();
      } catch (System.Exception error) {
        base.n.Clear();
        i();
        k(error);
      }
    }

    /// <summary>
    /// An empty entry password leaves the reader's current password in place.
    /// </summary>
    protected internal override void ApplyEntryPassword(int index) {
      string entryPassword = ((FileEntry2)(base.n[index])).Sq();
      if (entryPassword.Equals("")) {
        return;
      }

      reader.SetPassword(EncodeString(entryPassword));
    }

    protected internal override void BeginReading() {
      reader.Refresh();
    }

    protected internal override void EndReading() {
      reader.Suspend();
    }

    /// <summary>
    /// Resumes the reader when one exists and does nothing otherwise. Callers use it to release the
    /// archive before reopening or rewriting it.
    /// </summary>
    protected internal void FlushArchive() {
      bool closed = (reader == null);
      if (!closed) {
        reader.Resume();
      }
    }

    /// <summary>
    /// A directory entry (bit 16) creates its folder under keh only when kdy is set, the path is
    /// non-empty and Sh() is null. It raises error 113 if the folder cannot be made. A file is
    /// written by B from the entry stream, and x then applies the stored attributes to the
    /// extracted file under the same conditions.
    /// </summary>
    protected internal override void ExtractEntry(int index) {
      try {
        ZipEntry entry = reader.GetEntry(index);
        if ((entry.DV() & 16) != 0) {
          if (((FileEntry2)(base.n[index])).G().Length > 0 && kdy && ((FileEntry2)(base.n[index])).Sh() == null) {
            String directory = keh + ((FileEntry2)(base.n[index])).G();
            bool exists = new ExpiryParser(directory).G();
            if (!exists) {
              exists = new ExpiryParser(directory).SL();
              if (!exists) {
                u(113, "Failed to create necessary directories.");
              }
            }
          }
        } else {
          bool extracted = B(((FileEntry2)(base.n[index])).G(), ((FileEntry2)(base.n[index])).W(), reader.OpenEntryStream(index), reader.GetEntry(index).Dh(), index, ((FileEntry2)(base.n[index])).Sh());
          if (((FileEntry2)(base.n[index])).Sh() == null && extracted && !kdu && kdy && !((FileEntry2)(base.n[index])).G().Equals("")) {
            x(new ExpiryParser(keh + ((FileEntry2)(base.n[index])).G()), ((FileEntry2)(base.n[index])).F());
          }
        }
      } catch (System.IO.IOException ex) {
        k(ex);
      } catch (As4Exception ex) {
        // On error 105, the callback is asked for a password through a one-element array that
        // starts empty. An empty answer rethrows. Otherwise the password is stored, applied and
        // the extraction retried, so the callback is asked again each time the error repeats.
        if (ex.N() == 105) {
          String[] newPassword = new String[] { "" };
          RequestNameChange(index, newPassword);
          if (newPassword[0].Length == 0) {
            throw ex;
          }

          ((FileEntry2)(base.n[index])).iS(newPassword[0]);
          ApplyEntryPassword(index);
          ExtractEntry(index);
        } else {
          throw ex;
        }
      }
    }

    /// <summary>
    /// Closing means flushing the reader when one exists.
    /// </summary>
    protected internal override void CloseArchive() {
      bool closed = (reader == null);
      if (!closed) {
        FlushArchive();
      }
    }

    /// <summary>
    /// Besides the base reset, this clears the password on all entries, the comment, the text flag,
    /// the temp path, the offset, save state, Zip64, scan and event flags. Compression and
    /// encryption-strength settings keep their values.
    /// </summary>
    public override void ResetArchive() {
      base.ResetArchive();
      SetPassword("");
      SetArchiveComment("");
      SetMarkAsText(false);
      SetTempPath("");
      startOffset = 0;
      saveState = 0;
      forceZip64 = false;
      scanned = false;
      enableDeleteFileEvents = false;
      usePlatformCompressionApi = false;
    }
    
    /// <summary>
    /// A negative index tests all entries. Only encrypted entries are checked, by opening their
    /// data, and testing stops at the first one that fails. Any other error also gives false.
    /// </summary>
    public bool TestEntries(int index) {
      bool valid = true;
      // Without a prior scan the reader is opened first, which also loads the list.
      if (!scanned) {
        OpenReader();
      }

      try {
        reader.Refresh();
        for (int entryIndex = 0; entryIndex < reader.Entries.Length; entryIndex++) {
          if (index >= 0 && index != entryIndex) {
            continue;
          }

          ZipEntry entry = reader.Entries[entryIndex];
          // The entry's own password is applied before the check, so an entry with a per-entry
          // password is tested with it.
          ApplyEntryPassword(entryIndex);
          if (entry.F()) {
            bool failed = false;
            CipherStream stream = null;
            try {
              // Opening the entry stream is the whole test, and the stream is closed at once
              // without reading data.
              stream = reader.OpenEntryStream(entryIndex);
            } catch (System.Exception) {
              valid = false;
              failed = true;
            } finally {
              if (stream != null) {
                try {
                  stream.VKd();
                } catch (System.Exception) {
                }
              }
            }

            if (failed) {
              break;
            }
          }
        }
      } catch (System.Exception) {
        valid = false;
      }
      finally {
        // The reader is always suspended again, even after an error, matching the state OpenReader
        // leaves it in.
        try {
          reader.Suspend();
        } catch (System.Exception)
        {
        }
      }

      return valid;
    }

    /// <summary>
    /// The ProgressCallback may overwrite names[0]. With no callback the array is returned
    /// unchanged. WriteEntry uses it for a replacement password, and ExtractEntry uses it after
    /// error 105.
    /// </summary>
    public void RequestNameChange(int index, string[] names) {
      if (base.T != null && base.T is ProgressCallback) {
        ((ProgressCallback)base.T).mK(index, names);
      }
    }
  }
}
