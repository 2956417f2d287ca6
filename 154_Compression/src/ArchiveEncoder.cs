/*
 * Builds an archive's header structures and writes them, together with encoded entry data, to one
 * of two sinks: a SeekableFile or a ByteStream. AddFolder appends each entry to Files and encodes
 * any stream data straight to the sink through MeasureFolderSize, which records the folder in
 * FolderStates and its sizes in UnpackSizes. EncodeArchive then serializes those lists into
 * headerBuffer with the private Write helpers. When asked to, it packs that header, writes it to
 * the sink and describes it with a second short header. It then writes the final header and
 * patches the start header. WriteSignatureHeader has to put its 32 bytes at the start of the sink
 * first, because WriteStartHeader overwrites bytes 8 to 31 in place.
 */
namespace Compression {
  using System;
  using System.IO;

  internal sealed class ArchiveEncoder {
    private byte versionMajor = ((byte)0);

    private byte versionMinor = ((byte)3);

    /// <summary>
    /// The six bytes WriteSignatureHeader writes first, ahead of the two version bytes.
    /// </summary>
    private byte[] signature = new byte[]{55, 122, 188, 175, 39, 28};

    /// <summary>
    /// Starts as the summed pack sizes returned by WriteHeader, so it is measured from where pack
    /// data begins, not from the start of the sink.
    /// </summary>
    private long nextHeaderOffset = 0;

    private long nextHeaderSize = 0;

    private int nextHeaderCrc = 0;

    private SeekableFile seekableFile = null;

    private ByteStream byteStream = null;

    /// <summary>
    /// True selects byteStream as the sink and false selects seekableFile. The sink-less
    /// constructor also sets it true with a null byteStream, so sink writes are skipped while
    /// entryInfo is still notified.
    /// </summary>
    private bool useByteStream = false;

    /// <summary>
    /// Receives every byte from WriteByte, WriteBuffer and the number writers. EncodeArchive
    /// replaces it with a new BufferStream on each call.
    /// </summary>
    private BufferStream headerBuffer = null;

    /// <summary>
    /// Gets the data of each WriteBytes call made with notify set, and is passed on to coder setup
    /// and to the counting streams.
    /// </summary>
    private IEntryInfo entryInfo = null;

    /// <summary>
    /// Handed to EncodeFolderData for every entry folder; the header uses the separate
    /// headerPassword instead.
    /// </summary>
    private string password = null;

    /// <summary>
    /// Gets one item per AddFolder call, including entries without stream data; the header lists
    /// entries in this order.
    /// </summary>
    internal FileEntryList Files = new FileEntryList();

    internal FolderList FolderStates = new FolderList();

    /// <summary>
    /// Collects each folder's UnpackSizes; WriteHeader sums their Size values to get the length of
    /// all pack data.
    /// </summary>
    internal UnpackInfo UnpackSizes = new UnpackInfo();

    public ArchiveEncoder(SeekableFile file, IEntryInfo info, string folderPassword) {
      seekableFile = file;
      useByteStream = false;
      entryInfo = info;
      password = folderPassword;
    }

    public ArchiveEncoder(ByteStream stream, IEntryInfo info, string folderPassword) {
      byteStream = stream;
      useByteStream = true;
      entryInfo = info;
      password = folderPassword;
    }

    public ArchiveEncoder(IEntryInfo info, string folderPassword) {
      byteStream = null;
      useByteStream = true;
      entryInfo = info;
      password = folderPassword;
    }

    /// <summary>
    /// Returns true for the ByteStream and sink-less constructors and false for the SeekableFile
    /// one.
    /// </summary>
    public bool GetFileBacking() {
      return useByteStream;
    }

    /// <summary>
    /// Header encoding is used whenever encryptHeader is set, but with compressHeader only when
    /// Files.i() exceeds 1. In the encoded case the plain header from WriteHeader is packed,
    /// written to the sink as pack data, and replaced by a short header that points at it.
    /// </summary>
    public void EncodeArchive(bool compressHeader, bool encryptHeader, string headerPassword) {
      BufferStream buffer = new BufferStream();
      SetHeaderBuffer(buffer);
      bool encodeHeader = false;

      if(compressHeader && (Files.i() > 1)) {
        encodeHeader = true;
      }
      if(encryptHeader) {
        encodeHeader = true;
      }

      // Writes the plain header into the new buffer and returns the summed pack sizes, which
      // become the offset of the header data that follows all pack streams. With no files it
      // returns 0 and writes nothing.
      nextHeaderOffset = (WriteHeader(Files, FolderStates, UnpackSizes));
      nextHeaderSize = 0;
      nextHeaderCrc = 0;

      if(encodeHeader) {
        byte[] header = headerBuffer.j();
        headerBuffer.G();

        UnpackInfo packStreams = new UnpackInfo();
        FolderList folders = new FolderList();
        CoderList coders = new CoderList();

        // LZMA always comes first. AES is appended only with a non-empty headerPassword, so
        // encryptHeader with a null or empty password gives a compressed but unencrypted header.
        if(compressHeader || encryptHeader) {
          coders.e(new LzmaEncoder());
          if(encryptHeader) {
            if((headerPassword != null) && (headerPassword.Length > 0)) {
              AesCoder aes = new AesCoder(true);
              aes.SetFilePath(headerPassword);

              try {
                // Called here so that a CryptographicException surfaces as PgpException before any
                // header data is encoded.
                aes.GetStreamCount();
              } catch(System.Security.Cryptography.CryptographicException ex) {
                throw new PgpException((System.Exception)ex);
              }

              coders.e(aes);
            }
          }
        }

        // Leaves the packed header bytes in headerBuffer and fills packStreams and folders with
        // one folder that describes them.
        EncodeHeader(header, packStreams, folders, coders);
        if((folders.i() == 0)) {
          throw new PgpException("encode header error");
        }

        byte[] encodedHeader = headerBuffer.j();
        // The packed header goes to the sink as ordinary pack data, directly after the entry data.
        WriteBytes(encodedHeader, 0, encodedHeader.Length, true);
        headerBuffer.G();
        // Id 23 opens the short header that describes the packed header. Its pack info points at
        // nextHeaderOffset, which at this point is still the end of the entry data.
        WriteByte(23);
        WritePackInfo(nextHeaderOffset, packStreams);
        WriteUnpackInfo(folders);
        WriteByte(0);
        // Adds the packed header's sizes so the start header points past them to the short header
        // written next. Example: entry data totalling 1000 bytes and a 60-byte packed header give
        // an offset of 1060.
        for(int index = 0; index < packStreams.i(); index++) {
          nextHeaderOffset += ((packStreams.a(index)).Size);
        }
      }

      // Whatever header is now in headerBuffer, plain or short, is written to the sink, and its
      // size and CRC go into the start header.
      byte[] headerBytes = headerBuffer.j();
      WriteBytes(headerBytes, 0, headerBytes.Length, true);
      nextHeaderSize = headerBytes.Length;
      nextHeaderCrc = ComputeCrc(headerBytes, 0, headerBytes.Length);
      WriteStartHeader(nextHeaderOffset, nextHeaderSize, nextHeaderCrc);
    }

    /// <summary>
    /// A new FolderCoder is made per call, so no coder state carries over from one folder to the
    /// next.
    /// </summary>
    public static void EncodeFolderData(FolderInfo folder, InStream input, string folderPassword, OutStream output) {
      FolderCoder coder = new FolderCoder();
      coder.SetPassword(folderPassword);
      coder.ResetState();
      coder.Encode(folder, input, output);
      coder.h();
    }

    /// <summary>
    /// Encodes through a CountingWriteStream over the current sink and returns counter.qUV(). The
    /// folder and its UnpackSizes are recorded only after encoding returns, so an exception leaves
    /// FolderStates and UnpackSizes unchanged.
    /// </summary>
    public long MeasureFolderSize(FolderInfo folder, InStream input, string folderPassword, IEntryInfo info) {
      CountingWriteStream counter = null;
      long size;
      if(GetFileBacking()) {
        counter = new CountingWriteStream(byteStream, info);
      }else {
        counter = new CountingWriteStream(seekableFile, info);
      }

      EncodeFolderData(folder, input, folderPassword, (OutStream)counter);
      counter.Flush();
      FolderStates.e(folder);
      UnpackSizes.l((ItemList3)(folder.UnpackSizes));

      size = (counter.qUV());

      return size;
    }

    /// <summary>
    /// Every entry is appended to Files. Only entries whose m() is true are encoded, at once, into
    /// a folder of their own, and the size result is stored in entry.log.
    /// </summary>
    public void AddFolder(CodingRequest entry) {
      int entryIndex = (Files.i());
      Files.e(entry);

      // Entries without stream data get no folder.
      if(!entry.m()) {
        return;
      }

      FolderInfo folder = new FolderInfo();
      // entryIndex was taken before appending, so it is this entry's position in Files;
      // WriteSubStreamsInfo reads SubStreamCounts back as file indices.
      folder.SubStreamCounts.e(((object)(entryIndex)));

      CoderConfigurator.ConfigureCoders(entry, entryInfo, folder);

      ProgressReadStream input = new ProgressReadStream(folder, Files, entryInfo);

      // The input stream is closed in finally, even when encoding throws.
      try {
        entry.log = (MeasureFolderSize(folder, (InStream)input, password, entryInfo));
      } finally {
        input.Close();
      }
    }

    /// <summary>
    /// Writes 32 bytes: 6 signature bytes, 2 version bytes and 24 zero bytes held for the start
    /// header. WriteStartHeader fills those in later, which is why it seeks to offset 6 + 2 = 8.
    /// </summary>
    public void WriteSignatureHeader() {
      byte[] version = new byte[] {0, 3};
      byte[] startHeader = new byte[24];

      WriteBytes(this.signature, 0, this.signature.Length, true);
      WriteBytes(version, 0, version.Length, true);
      WriteBytes(startHeader, 0, 24, true);
    }

    /// <summary>
    /// An IOException from either sink is rethrown wrapped in PgpException; a null byteStream is
    /// skipped.
    /// </summary>
    public void CloseSink() {
      if(useByteStream) {
        if((byteStream) != null) {
          try {
            byteStream.ZA();
          } catch(System.IO.IOException ex) {
            throw new PgpException((System.Exception)ex);
          }
        }
      }else {
        try {
          seekableFile.T();
        } catch(System.IO.IOException ex) {
          throw new PgpException((System.Exception)ex);
        }
      }
    }

    public void ClearAll() {
      Files.j();
      FolderStates.j();
      UnpackSizes.j();
    }

    /// <summary>
    /// IOExceptions from the sink or the notification are rethrown as PgpException.
    /// WriteStartHeader passes notify false, so the patched start header is not reported to
    /// entryInfo.
    /// </summary>
    public void WriteBytes(byte[] data, int offset, int count, bool notify) {
      try {
        if(useByteStream) {
          if((byteStream) != null) {
            byteStream.CK(data, offset, count);
          }
        }else {
          seekableFile.e(data, offset, count);
        }
        if(((notify) && (entryInfo != null))) {
          entryInfo.bH(data, offset, count);
        }
      } catch(System.IO.IOException ex) {
        throw new PgpException((System.Exception)ex);
      }
    }

    /// <summary>
    /// Runs the header bytes through EncodeFolderData with the given coders and an empty password,
    /// using in-memory CoderStreams, then appends the packed bytes to headerBuffer with
    /// WriteBuffer.
    /// </summary>
    private void EncodeHeader(byte[] header, UnpackInfo packStreams, FolderList folders, CoderList coders) {
      CoderStream input = new CoderStream("");
      input.Write(header, 0, header.Length);
      CoderStream output = new CoderStream("");
      FolderInfo folder = new FolderInfo();
      folder.Folders.l((ItemList3)coders);
      try {
        EncodeFolderData(folder, (InStream)input, "", (OutStream)output);
      } finally {
        input.Close();
      }
      byte[] encoded = (output.GetBuffer());

      WriteBuffer(encoded, 0, encoded.Length);
      folder.IsCompressed = true;
      // The CRC covers the unpacked header. IsCompressed marks it as defined, so WriteUnpackInfo
      // emits it as the folder's digest.
      folder.Crc = (ComputeCrc(header, 0, header.Length));

      folders.e(folder);
      folder.SubStreamCounts.e((object)0);
      packStreams.l((ItemList3)(folder.UnpackSizes));
    }

    private void SetHeaderBuffer(BufferStream buffer) {
      headerBuffer = buffer;
    }

    /// <summary>
    /// Produces 24 bytes: the CRC of the 20 field bytes comes first, then offset (8), size (8) and
    /// crc (4), all least significant byte first. headerBuffer serves as scratch space here, after
    /// EncodeArchive has already written its header out.
    /// </summary>
    private byte[] BuildStartHeader(long offset, long size, int crc) {
      headerBuffer.G();
      WriteUInt64(offset);
      WriteUInt64(size);
      WriteUInt32(crc);
      byte[] fields = (headerBuffer.j());
      headerBuffer.G();
      int fieldsCrc = (ComputeCrc(fields, 0, (fields.Length)));
      WriteUInt32(fieldsCrc);
      try {
        headerBuffer.LL(fields);
      } catch(System.IO.IOException) {
        // On IOException it returns 24 zero bytes, the same size as the placeholder.
        return new byte[24];
      }

      byte[] startHeader = (headerBuffer.j());
      headerBuffer.G();
      return startHeader;
    }

    private void WriteStartHeader(long offset, long size, int crc) {
      // When the ByteStream's underlying stream cannot seek, the zero placeholder from
      // WriteSignatureHeader stays in place.
      if(useByteStream && (byteStream != null) && !(byteStream.O.CanSeek)) {
        return;
      }

      try {
        if(useByteStream) {
          if((byteStream) != null) {
            byteStream.O.Seek(((long)8), SeekOrigin.Begin);
          }
        }else {
          seekableFile.T(((long)8));
        }
      } catch(System.Exception) {
        // A failed seek leaves the placeholder unchanged instead of throwing.
        return;
      }

      byte[] startHeader = (BuildStartHeader(offset, size, crc));
      WriteBytes(startHeader, 0, startHeader.Length, false);
    }

    /// <summary>
    /// Returns the Crc32 result cast to int, so values above int.MaxValue come out negative; the
    /// writers still emit the same 32 bits.
    /// </summary>
    private static int ComputeCrc(byte[] data, int offset, int count) {
      Crc32 crc = new Crc32();
      crc.B(data, ((uint)offset), ((uint)count));
      int value = (((int)(crc.T())));
      return value;
    }

    /// <summary>
    /// Each section starts with an id byte, and the header opened by id 1 ends with the two 0 bytes
    /// at the end of this method.
    /// </summary>
    private long WriteHeader(FileEntryList files, FolderList folders, UnpackInfo packStreams) {
      long total;

      // With no files nothing is written, so EncodeArchive records a header size of 0.
      if((files.i() == 0)) {
        return ((long)0);
      }

      total = ((long)0);
      for(int index = 0; index < packStreams.i(); index++) {
        total += ((packStreams.a(index)).Size);
      }
      long packSize = (total);

      this.WriteByte(1);

      if((folders.i() > 0)) {
        this.WriteByte(4);
        this.WritePackInfo(0, packStreams);
        WriteUnpackInfo(folders);

        UnpackSizeList sizes = new UnpackSizeList();
        BoolVector digestsDefined = new BoolVector();
        IndexList digests = new IndexList();

        // Only entries with stream data contribute, so digestsDefined and digests are indexed by
        // position among folder entries rather than by file index.
        for(int index = 0; index < files.i(); index++) {
          CodingRequest entry = (files.a(index));
          if(entry.m()) {
            sizes.e(((object)(entry.lod)));
            digestsDefined.e(((object)(entry.lof)));
            digests.e(((object)(entry.loe)));
          }
        }
        WriteSubStreamsInfo(files, folders, digestsDefined, digests);
        this.WriteByte(0);
      }

      if((files.i() == 0)) {
        this.WriteByte(0);
        return packSize;
      }

      this.WriteByte(5);
      this.WriteNumber(files.i());
      BoolVector emptyStreams = new BoolVector();

      int emptyStreamCount = 0;
      for(int index = 0; index < files.i(); index++) {
        CodingRequest entry = files.a(index);
        if(entry.m()) {
          emptyStreams.e(((object)(false)));
        }else {
          emptyStreams.e(((object)(true)));
          emptyStreamCount++;
        }
      }

      // The vector has one bit per file, set for entries without stream data. Example: 10 files
      // need (10 + 7) / 8 = 2 bytes.
      if((emptyStreamCount > 0)) {
        this.WriteByte(14);
        this.WriteNumber((this.GetBitVectorLength(emptyStreams)));
        WriteBitVector(emptyStreams);
        BoolVector emptyFiles = new BoolVector();

        int emptyFileCount = 0;
        for(int index = 0; index < files.i(); index++) {
          CodingRequest entry = files.a(index);
          if(!entry.m()) {
            // Among entries without stream data, the bit is set for non-directories, since
            // CreateEntry stores isDirectory in t.
            emptyFiles.e(((object)(!entry.t)));
            if(!(entry.t)) {
              emptyFileCount++;
            }
          }
        }
        if((emptyFileCount > 0)) {
          this.WriteByte(15);
          this.WriteNumber((this.GetBitVectorLength(emptyFiles)));
          WriteBitVector(emptyFiles);
        }
      }

      // Names, stored as null-terminated UTF-16 strings.
      long namesSize = ((long)0);
      for(int index = 0; index < files.i(); index++) {
        string name = (files.a(index).lnz);
        // Each name takes two bytes per UTF-16 code unit plus a two-byte terminator. The extra
        // byte added below is the 0 written after the size. Example: names "ab" and "c" give 6 + 4
        // + 1 = 11.
        namesSize += (((name.Length + 1) * 2));
      }
      if((namesSize > 0)) {
        namesSize++;
        this.WriteByte(17);
        this.WriteNumber(namesSize);
        this.WriteByte(0);
        for(int index = 0; index < files.i(); index++) {
          string name = (files.a(index).lnz + "\0");

          byte[] nameBytes = null;
          nameBytes = System.Text.Encoding.Unicode.GetBytes(name);

          if((nameBytes != null)) {
            WriteBuffer(nameBytes, 0, nameBytes.Length);
          }
        }
      }

      // Modification times
      UnpackSizeList times = new UnpackSizeList();
      for(int index = 0; index < files.i(); index++) {
        CodingRequest entry = (files.a(index));
        // A zero loi means no time, and WriteTimes leaves such entries out of its defined vector.
        if((entry.loi) != ((long)0)) {
          times.e((((object)(CodingRequest.m(entry.loi)))));
        }else {
          times.e(((object)(((long)0))));
        }
      }
      WriteTimes(times, 20);

      // Attributes
      BoolVector attributesDefined = new BoolVector();
      int attributeCount = 0;
      for(int index = 0; index < files.i(); index++) {
        // CreateEntry sets loa to true for every entry it builds.
        bool defined = (files.a(index).loa);
        attributesDefined.e(((object)(defined)));
        if(defined) {
          attributeCount++;
        }
      }
      if((attributeCount > 0)) {
        WriteVectorHeader(attributesDefined, attributeCount, 21, 4);
        for(int index = 0; index < files.i(); index++) {
          CodingRequest entry = files.a(index);
          if(entry.loa) {
            WriteUInt32(entry.loc);
          }
        }
      }
      // The first 0 closes the file properties, and the second closes the header opened by id 1.
      this.WriteByte(0);
      this.WriteByte(0);
      return packSize;
    }

    /// <summary>
    /// Writes the sizes and digests of the entries inside each folder. The count section, id 13,
    /// appears only if some folder does not hold exactly one entry, and it then lists the counts of
    /// all folders once.
    /// </summary>
    private void WriteSubStreamsInfo(FileEntryList files, FolderList folders, BoolVector digestsDefined, IndexList digests) {
      this.WriteByte(8);

      for(int index = 0; index < folders.i(); index++) {
        FolderInfo folder = (folders.Q(index));
        if(!((folder.SubStreamCounts.i()) == 1)) {
          this.WriteByte(13);
          for(int other = 0; other < folders.i(); other++) {
            this.WriteNumber((folders.Q(other).SubStreamCounts.i()));
          }
          break;
        }
      }

      bool first = (true);

      for(int index = 0; index < folders.i(); index++) {
        FolderInfo folder = (folders.Q(index));
        for(int sub = 0; sub < (folder.SubStreamCounts.i()); sub++) {
          // The last entry of each folder has no size written. Example: a folder holding entries
          // of sizes 5, 7 and 9 writes only 5 and 7.
          if((sub == ((folder.SubStreamCounts.i()) - 1))) {
            continue;
          }

          CodingRequest entry = (files.a(folder.SubStreamCounts.c(sub)));

          // Id 9 is written once, before the first size, and not at all if no folder holds more
          // than one entry.
          if(first) {
            this.WriteByte(9);
            first = (false);
          }

          this.WriteNumber((entry.lod));
        }
      }

      BoolVector definedFlags = new BoolVector();
      IndexList values = new IndexList();

      int position = 0;
      for(int index = 0; index < folders.i(); index++) {
        FolderInfo folder = (folders.Q(index));

        int count = (folder.SubStreamCounts.i());
        // Single-entry folders marked IsCompressed are skipped because WriteUnpackInfo already
        // wrote their CRC. position still advances so that digestsDefined and digests stay
        // aligned.
        if((count == 1) && (folder.IsCompressed)) {
          position++;
          continue;
        }

        for(int sub = 0; sub < count; sub++) {
          definedFlags.e(((object)(digestsDefined.m(position))));
          values.e(((object)(digests.c(position))));
          position++;
        }
      }
      this.WriteDigests(definedFlags, values);
      this.WriteByte(0);
    }

    /// <summary>
    /// Writes nothing for an empty list. Otherwise it writes each folder, then the pack sizes after
    /// id 12, then folder CRCs marked defined by IsCompressed.
    /// </summary>
    private void WriteUnpackInfo(FolderList folders) {
      if((folders.i() == 0)) {
        return;
      }

      this.WriteByte(7);
      this.WriteByte(11);
      this.WriteNumber((folders.i()));
      this.WriteByte(0);

      for(int index = 0; index < folders.i(); index++) {
        WriteFolder((folders.Q(index)));
      }
      this.WriteByte(12);

      for(int index = 0; index < folders.i(); index++) {
        FolderInfo folder = (folders.Q(index));
        // Within each folder, PackSizes are written from the last index down to 0.
        for(int sizeIndex = ((folder.PackSizes.i()) - 1); sizeIndex >= 0; sizeIndex--) {
          long size = (folder.PackSizes.m(sizeIndex));
          this.WriteNumber(size);
        }
      }

      BoolVector crcDefined = new BoolVector();
      IndexList crcs = new IndexList();

      for(int index = 0; index < folders.i(); index++) {
        FolderInfo folder = (folders.Q(index));
        crcDefined.e(((object)(folder.IsCompressed)));
        crcs.e(((object)(folder.Crc)));
      }
      this.WriteDigests(crcDefined, crcs);
      this.WriteByte(0);
    }

    /// <summary>
    /// Writes nothing if no flag is set. When all flags are set, a single 1 byte replaces the bit
    /// vector, and 4-byte values follow only for set flags. Example: flags true, false, true write
    /// 10, 0, the bit byte 0xA0 and then two values.
    /// </summary>
    private void WriteDigests(BoolVector defined, IndexList digests) {
      int definedCount = 0;

      for(int index = 0; index < (defined.i()); index++) {
        if((defined.m(index))) {
          definedCount++;
        }
      }

      if(definedCount == 0) {
        return;
      }

      this.WriteByte(10);

      if((definedCount == (defined.i()))) {
        this.WriteByte(1);
      }else {
        this.WriteByte(0);
        WriteBitVector(defined);
      }
      for(int index = 0; index < (digests.i()); index++) {
        if((defined.m(index))) {
          WriteUInt32((digests.c(index)));
        }
      }
    }

    private int GetBitVectorLength(BoolVector bits) {
      // Example: 9 bits need (9 + 7) / 8 = 2 bytes.
      int length = ((((((bits.i()) + 7)) / 8)));

      return length;
    }

    /// <summary>
    /// Least significant byte first. WriteByte keeps only the low 8 bits, so the sign-extending
    /// shift does not change the output.
    /// </summary>
    private void WriteUInt32(int value) {
      for(int index = 0; index < 4; index++) {
        this.WriteByte(value);
        value >>= 8;
      }
    }

    private void WriteUInt64(long value) {
      for(int index = 0; index < 8; index++) {
        this.WriteByte((((int)(((((long)255)) & value)))));
        value >>= 8;
      }
    }

    /// <summary>
    /// Times equal to 0 count as undefined, and with none defined the property is omitted. Each
    /// defined time takes 8 bytes.
    /// </summary>
    private void WriteTimes(UnpackSizeList times, int propertyId) {
      int definedCount = 0;
      BoolVector defined = new BoolVector();

      for(int index = 0; index < times.i(); index++) {
        if(((times.m(index)) != ((long)0))) {
          definedCount++;
          defined.e(((object)(true)));
        }else {
          defined.e(((object)(false)));
        }
      }
      if(definedCount == 0) {
        return;
      }

      WriteVectorHeader(defined, definedCount, propertyId, 8);
      for(int index = 0; index < defined.i(); index++) {
        if((defined.m(index))) {
          WriteUInt64((times.m(index)));
        }
      }
    }

    private void WriteVectorHeader(BoolVector defined, int definedCount, int propertyId, int itemSize) {
      // vectorLength is 0 when every item is defined, since a 1 byte then replaces the bit vector.
      // dataSize counts the items and that vector, plus 2 bytes for the all-defined flag and the
      // trailing 0. Example: 3 of 3 attributes give 3 * 4 + 0 + 2 = 14.
      int vectorLength = (definedCount == ((defined.i()))) ? 0 : (this.GetBitVectorLength(defined));
      long dataSize = (((((long)definedCount * ((long)itemSize)) + vectorLength) + ((long)2)));
      SkipAlign((3 + vectorLength + GetNumberSize(dataSize)), itemSize);

      this.WriteByte(propertyId);

      this.WriteNumber(dataSize);

      if(definedCount == (defined.i())) {
        this.WriteByte(1);
      }else {
        this.WriteByte(0);
        WriteBitVector(defined);
      }
      this.WriteByte(0);
    }

    /// <summary>
    /// Gives the number of bytes WriteNumber uses for value: the smallest n from 1 to 9 with value
    /// below 2^(7n). Example: 127 needs 1 byte and 200 needs 2.
    /// </summary>
    private static int GetNumberSize(long value) {
      int size = 1;
      for(; size < 9; size++) {
        if((value < (((long)1) << (size * 7)))) {
          break;
        }
      }

      return size;
    }

    private void SkipAlign(int position, int alignment) {
    }

    /// <summary>
    /// Packs bits most significant first, eight to a byte, and pads the last byte with zeros.
    /// Example: true, false, true becomes 0xA0.
    /// </summary>
    private void WriteBitVector(BoolVector bits) {
      int value = 0;

      int mask = 128;

      for(int index = 0; index < (bits.i()); index++) {
        if((bits.m(index))) {
          value |= (mask);
        }
        mask >>= 1;
        if((mask == 0)) {
          this.WriteByte(value);
          mask = 128;
          value = 0;
        }
      }
      if(mask != 128) {
        this.WriteByte(value);
      }
    }

    private void WriteFolder(FolderInfo folder) {
      // An empty PackStreams is filled from the coder list with each coder's info and properties,
      // so later calls reuse that list.
      if(((folder.PackStreams.i()) == 0)) {
        for(int index = 0; index < (folder.Folders.i()); index++) {
          CoderBase coder = (folder.Folders.GetFolder(index));
          CoderInfo info = (coder.GetInfo());
          info.Properties = (folder.Folders.GetFolder(index).GetProperties());
          folder.PackStreams.e(info);
        }
      }

      this.WriteNumber((folder.PackStreams.i()));

      // Coders are written from the last to the first.
      for(int index = (folder.PackStreams.i()) - 1; index >= 0; index--) {
        CoderInfo info = (folder.PackStreams.B(index));

        byte[] properties = (info.Properties);
        long propertiesSize = properties.Length;
        long methodId = info.MethodId;

        // Number of bytes needed for the method id
        int idSize = 1;
        // idSize is the smallest byte count, from 1 to 8, that holds methodId, and the bytes are
        // then stored most significant first. Example: 0x1234 gives idSize 2 and the bytes 12 34.
        for(; idSize < 8; idSize++) {
          if(((long)(methodId >> (8 * idSize))) == 0) {
            break;
          }
        }

        byte[] idBytes = new byte[15];

        for(int position = idSize - 1; position >= 0; position--) {
          idBytes[position] = ((byte)((((int)(methodId & ((long)0xFF))))));
          methodId >>= 8;
        }

        // The low four bits hold idSize. 0x10 marks a coder not limited to single streams, which
        // then writes its stream counts, and 0x20 marks that properties are present.
        byte flags = (((byte)((((int)(idSize & 0xF))))));
        bool isComplex = !info.HasSingleStreams();
        flags |= (byte)((isComplex ? 0x10 : 0));
        flags |= (byte)((propertiesSize != ((long)0)) ? 0x20 : 0);

        this.WriteByte(flags);
        WriteBuffer(idBytes, 0, idSize);
        if(isComplex) {
          this.WriteNumber((info.NumOutStreams));
          this.WriteNumber((info.NumInStreams));
        }
        if(propertiesSize != 0) {
          this.WriteNumber(propertiesSize);
          WriteBuffer(properties, 0, ((int)propertiesSize));
        }
      }

      for(int index = 0; index < (folder.BindPairs.i()); index++) {
        StreamTotals pair = (folder.BindPairs.G(index));
        this.WriteNumber((pair.InIndex));
        this.WriteNumber((pair.OutIndex));
      }

      // Packed stream indices are written only when there is more than one.
      if(!((folder.PackedStreamIndices.i()) <= 1)) {
        for(int index = 0; index < (folder.PackedStreamIndices.i()); index++) {
          this.WriteNumber((folder.PackedStreamIndices.c(index)));
        }
      }
    }

    private void WritePackInfo(long offset, UnpackInfo packStreams) {
      // Writes nothing when packStreams.o() is true. Otherwise it writes id 6, the offset, the
      // count, id 9, each Size and a closing 0.
      if(packStreams.o()) {
        return;
      }

      this.WriteByte(6);
      this.WriteNumber(offset);
      this.WriteNumber((packStreams.i()));
      this.WriteByte(9);

      for(int index = 0; index < (packStreams.i()); index++) {
        this.WriteNumber(((packStreams.a(index)).Size));
      }
      this.WriteByte(0);
    }

    // Writes a variable-length number.
    private void WriteNumber(long value) {
      // Example: 5 is the single byte 0x05. 200 is not below 128, so the first byte gets 0x80; 200
      // is below 16384, so 200 >> 8 = 0 fills its low bits, and one more byte 0xC8 follows. Each
      // extra byte adds a marker bit to the first byte, and the extra bytes are written least
      // significant first.
      int firstByte = 0;

      int mask = 128;

      int extraBytes = 0;
      for(; extraBytes < 8; extraBytes++) {
        if((value < (((long)1) << (7 * (extraBytes + 1))))) {
          firstByte |= ((((int)((value >> (8 * extraBytes)) & 255))));
          break;
        }
        firstByte |= (mask);
        mask >>= 1;
      }
      this.WriteByte(firstByte);
      for(; extraBytes > 0; extraBytes--) {
        this.WriteByte((((int)(value & 255))));
        value >>= 8;
      }
    }

    /// <summary>
    /// Only the low 8 bits of value reach headerBuffer.
    /// </summary>
    private void WriteByte(int value) {
      headerBuffer.LL(value & 255);
    }

    private void WriteBuffer(byte[] data, int offset, int count) {
      headerBuffer.CK(data, offset, count);
    }
  }
}
