/*
 * Reads and writes tar archives, optionally wrapped in gzip or bzip2, on top of
 * NativeSettingsBase. Open and PrepareRead drive ReadHeaders, which walks 512-byte header blocks
 * through ReadHeader, turning octal or base-256 fields into TarHeader objects kept in Headers and
 * mirrored one-for-one into jke as RecordField entries; ExtractEntry and DeleteFiles later index
 * both lists with the same index. Save walks jke and calls WriteEntry, which builds each header
 * with BuildHeader, streams the data padded to 512 bytes, and finally appends extraNullBytes
 * zeros. Compressed archives are first expanded to a temp file by DecompressToTemp, and temp files
 * made through CreateTempFile are deleted on Dispose. PrepareWrite, CompleteWrite and
 * archiveTimestamp together decide when headers must be reread.
 */
namespace Archiving {
  using System;
  using System.Collections;

  using System.ComponentModel;

  using Hashtable = System.Collections.Hashtable;

  /// <summary>
  /// Instances pass themselves to the compressors in Save and to the decompressors in
  /// DecompressToTemp, and any EdiException raised in ReportWriteProgress or ReportReadProgress is
  /// parked in pendingException.
  /// </summary>
  internal class TarArchive : NativeSettingsBase, IArchiveCallback, IArchiveStatus, FileBlockSink {
    /// <summary>
    /// Stream over the tar data being read; it is rebuilt by ReadHeaders, PrepareRead, DeleteFiles
    /// and AppendFile, and for compressed archives it points at the decompressed temp file rather
    /// than at jkd.
    /// </summary>
    internal ArchiveStream ArchiveStream;
    /// <summary>
    /// Headers from the last ReadHeaders pass, in archive order and without long-name entries;
    /// index i matches jke[i], and Close sets it to null.
    /// </summary>
    internal ObjectList Headers;
    /// <summary>
    /// 0 is the value ExtractEntry compares against when reporting a symlink entry.
    /// </summary>
    private int symlinkAction = 0;
    private bool useGzip = false;
    private bool useBzip2 = false;
    /// <summary>
    /// Passed unchanged to Bzip2Compressor in Save; set through BlockSize or the BlockSize config
    /// item.
    /// </summary>
    private int blockSize = 9;
    /// <summary>
    /// Set by PrepareWrite for compressed archives; while true, PrepareRead returns at once and
    /// ArchiveChanged reports no change, and CompleteWrite clears it.
    /// </summary>
    private bool skipCleanup = false;
    private bool setPermissions = false;
    private string invalidCharReplacement = "";
    /// <summary>
    /// Path of the uncompressed temp tar produced by DecompressToTemp; PrepareRead and ReadHeaders
    /// open it instead of jkd when gzip or bzip2 is on.
    /// </summary>
    internal string tempArchivePath = "";
    private string tempPath = "";
    /// <summary>
    /// True between PrepareWrite and the next CompleteWrite or PrepareRead, only for uncompressed
    /// archives where jju is null.
    /// </summary>
    private bool streamClosedForWrite = false;
    /// <summary>
    /// Value of FileHelper(jkd).M() recorded by PrepareWrite; CompleteWrite resets it to 0, and
    /// ArchiveChanged and PrepareRead compare it with the current value to decide whether headers
    /// must be reread.
    /// </summary>
    private long archiveTimestamp = 0;
    /// <summary>
    /// Count of zero bytes written after the last entry by Save and AppendFile; the default 1024 is
    /// two 512-byte blocks.
    /// </summary>
    private int extraNullBytes = 1024;
    /// <summary>
    /// Files from CreateTempFile, each deleted in Dispose.
    /// </summary>
    private System.Collections.ArrayList tempFiles = new System.Collections.ArrayList();
    /// <summary>
    /// Holds an EdiException caught inside a progress callback so DecompressToTemp can throw it
    /// once the decompressor returns.
    /// </summary>
    internal EdiException pendingException = null;
    /// <summary>
    /// Set and cleared inside DecompressToTemp, so these are non-null only while it runs, which is
    /// when Abort can reach them.
    /// </summary>
    internal ArchiveCompressor GzipWriter = null;
    internal Bzip2Writer Bzip2Writer = null;

    /// <summary>
    /// cSocket is kept in jjx only when it is a RecordBase; otherwise jjx is not assigned here, and
    /// the progress methods skip ReportBlock when it is null.
    /// </summary>
    public TarArchive(object cSocket, object cConfig) : base(cConfig) {
      if (cSocket is RecordBase)
        this.jjx = (RecordBase)cSocket;
      y = true;
    }

    /// <summary>
    /// Errors from dQB are swallowed so that the temp files registered by CreateTempFile are always
    /// removed and the list emptied.
    /// </summary>
    public override void Dispose(bool isConnection) {
      try {
        dQB("");
      } catch (System.Exception) {}
      foreach (FileHelper tempFile in tempFiles)
        tempFile.e();

      tempFiles.Clear();
    }

    public void WriteBytes (byte[] abData, int iOffset, int iLen) {
      U(abData, iLen, this.jkd, this.jkb);
    }

    // A utility function that will read a null-terminated String from the reader.
    private string ReadNullTerminatedString() {
      ArrayComparer output = new ArrayComparer();
      int data = 0;
      int count = 0;
      // Stops at the first byte that is not positive or after 100 bytes, the width of the tar name
      // field, so a name that fills the field with no terminator still ends.
      while (count < 100 && (data = this.ArchiveStream.X()) > 0) {
        output.YL((byte)(data & 0xff));
        count++;
      }
      // Only -1 throws; a zero byte or reaching the 100-byte cap both fall through to decoding.
      if (data == -1)
        throw new System.IO.IOException("Expected null character not found.");

      return DecodeString(output.V());
    }

    // A utility function to convert the given octal field of the TAR header into a long.
    private long ParseOctalField(long startPos, long headerOffset, int length) {
      long result = 0;
      // The field sits at the absolute offset startPos + headerOffset; startPos is kept for the
      // error message.
      long end = startPos + headerOffset;
      this.ArchiveStream.V(end);
      for (int i = 0; i < length; i++) {
        byte val = (byte)this.ArchiveStream.X();
        // Digits accumulate base 8 across the whole field, e.g. "0000644" gives 6*64 + 4*8 + 4 =
        // 420. Spaces and NUL bytes are skipped rather than ending the field, so digits after them
        // are still added.
        if (val >= '0' && val <= '7') {
          result = (long)((result * 8) + (val - '0'));
        }
        else if (val != ' ' && (int)val != 0x00) {
          // Any other byte, such as a base-256 marker, is rejected with code 103; ReadHeader
          // checks IsBinaryNumber first for the size and time fields.
          throw new EdiException(103, "A numeric field in the header contains non-numeric data. The file entry starts at pos:" + startPos + ", off=" + headerOffset);
        }
      }
      return result;
    }

    // Converts a long to a String that contains its value in octal.
    private string ToOctalString (long l) {
      string returnVal;
      // Zero needs its own case because the loop below would produce an empty string for it.
      if (l == 0)
        return "0";
      returnVal = "";
      // Prepends the remainder of each division by 8, e.g. 420 gives remainders 4, 4, 6 and the
      // string "644".
      while (l != 0) {
        long old = (long)(l / 8);
        returnVal = ((long)(l - (old * 8))) + returnVal;
        l = old;
      }
      return returnVal;
    }

    // A file header is always on the first 512 byte boundary. After one header ends, the next one will start on the next boundary
    private long NextHeaderOffset(long curOffset, long numBytes) {
      // Data begins right after the 512-byte header at curOffset and runs numBytes; the sum is
      // rounded up to a multiple of 512, e.g. curOffset 0 with 600 bytes gives 1112, remainder 88,
      // so the next header is at 1536.
      long currentPos = (long)(curOffset + 512 + numBytes);
      long startOfTextRelFile = (long)(currentPos % 512);
      long posOfNextHeader;
      if (startOfTextRelFile == 0) {
        posOfNextHeader = currentPos;
      }
      else {
        posOfNextHeader = (long)(currentPos + (512 - startOfTextRelFile));
      }
      // A position at or past ArchiveStream.b() yields -1, the value ReadHeaders uses to stop its
      // loop.
      if (posOfNextHeader >= this.ArchiveStream.b())
        return -1;

      return posOfNextHeader;
    }

    /// <summary>
    /// Builds an id field of spaces with '0' three bytes from the end and NUL last; for length 8
    /// that is five spaces, '0', a space and NUL. BuildHeader uses it for both user and group id.
    /// </summary>
    private byte[] BuildIdField(int length) {
      byte[] returnVal = new byte[length];
      for (int i = 0; i < length; i++)
        returnVal[i] = (byte)' ';
      returnVal[length - 3] = (byte)'0';
      returnVal[length - 1] = (byte)'\0'; // each value in our buffer needs to end with this character

      return returnVal;
    }

    // Convert the given long to an array of bytes. Fill all empty bytes in this array with spaces.
    // Length should be the total length of the array, including the trailing space.
    private byte[] ToOctalBytes (long l, int length) {
      byte[] returnVal = new byte[length];
      int cnt;
      for (cnt = 0; cnt < length; cnt++) {
        returnVal[cnt] = (byte)' ';
      }
      returnVal[length - 1] = (byte)' ';
      string conv = this.ToOctalString(l);
      // Only length - 1 digits fit; for the 12-byte size and time fields that is 11 octal digits,
      // so 8^11 = 8589934592 is the first value rejected, the threshold BuildHeader checks before
      // choosing base-256.
      if (conv.Length > (length - 1))
        throw new System.IO.IOException("Value too large");

      // The target offset (length - 1) - conv.Length right-aligns the digits before the final
      // space, e.g. 420 in 12 bytes puts "644" at offsets 8 to 10 after eight spaces.
      Tab.H(ByteConverter.sQ(conv), 0, returnVal, (length - 1) - conv.Length, conv.Length);
      return returnVal;
    }

    // Convert the given long to an array of 8 bytes. Fill all empty bytes in this array with spaces, and put
    // a null character at the 7th position.
    private byte[] ToChecksumBytes (long l) {
      byte[] returnVal = new byte[8];
      for (int i = 0; i < 8; i++)
        returnVal[i] = (byte)' ';
      returnVal[6] = 0x00; // null-terminating character, the 8th should already be a space because of the loop above
      string conv = this.ToOctalString(l);
      // At most six digits, ending at offset 5 before the NUL at 6 and the space at 7; a checksum
      // of 4660 becomes "11064" at offsets 1 to 5 after one leading space.
      if (conv.Length > (8 - 2))
        throw new System.IO.IOException("Checksum too large");

      Tab.H(ByteConverter.sQ(conv), 0, returnVal, ((8 - 2) - conv.Length), conv.Length);
      return returnVal;
    }

    // computes the checksum for a tar entry header.
    // The checksum field must be all zeros prior to this happening
    internal long ComputeChecksum(byte[] buf) {
      // Adds every byte of the 512-byte header as an unsigned value. Adding 0x100 counts the eight
      // checksum bytes as spaces (8 * 32 = 256) because BuildHeader calls this while they are
      // still zero.
      long returnVal = 0;
      int cnt;
      for (cnt = 0; cnt < buf.Length; cnt++)
        returnVal += (long)buf[cnt];
      returnVal += (long)0x100; // the checksum field counts as eight spaces

      return returnVal;
    }

    /*
     * Encodes the given value as a 12-byte base-256 field: the bytes 80 00 00 00
     * followed by the value in 8 big-endian bytes.
     * Used for values too large for an 11-digit octal field.
     */
    private byte[] ToBase256Bytes(long len) {
      // For 8589934592 (2^33) this yields 80 00 00 00 then 00 00 00 02 00 00 00 00;
      // ReadBinaryNumber reads back the last eight bytes.
      byte[] outBytes = new byte[12];
      outBytes[0] = 0x80;
      outBytes[1] = outBytes[2] = outBytes[3] = 0x00;
      int cnt;
      // The lowest byte goes to index 11 and each shift brings the next byte down, so only the low
      // 64 bits are kept and the first four bytes are never overwritten.
      for (cnt = 0; cnt < 8; cnt++) {
        outBytes[11 - cnt] = (byte)(len & 0xFF);
        len >>= 8;
      }
      return outBytes;
    }

    // returns an array of the bytes formed by encoding the given String using the 
    // given encoding. If no encoding is specified, the default encoding charset is used
    private byte[] EncodeString(string x) {
      byte[] returnVal = ByteConverter.wM(this.jjr) ? ByteConverter.sQ(x) : ByteConverter.Fg(x, this.jjr);
      return returnVal;
    }

    /*
     * Generate the header for a single TAR entry, using the given TarHeader to generate it.
     * No data will be written, just the 512 headers.
     */
    private byte[] BuildHeader (TarHeader file) {
      // The buffer starts all zero, which ComputeChecksum depends on for the checksum field and
      // which leaves every unused field NUL-filled.
      byte[] buffer = new byte[512];
      for (int cnt = 0; cnt < 512; cnt++)
        buffer[cnt] = 0x00;

      byte[] temp = this.EncodeString(file.k);
      // Names over 99 bytes are refused with code 103 so that byte 99 of the 100-byte name field
      // stays NUL.
      if (temp.Length > (100 - 1))
        this.xS(103, "Compressed name of file is too long for tar header.");

      Tab.H(temp, 0, buffer, 0, temp.Length);

      // Offsets follow the tar header layout: mode at 100, user id 108, group id 116, size 124,
      // modification time 136, checksum 148, type flag 156 and link name from 157.
      Tab.H(file.e, 0, buffer, 100, 8); // file mode
      Tab.H(this.BuildIdField(8), 0, buffer, 108, 8); // user id is set to 0
      Tab.H(this.BuildIdField(8), 0, buffer, 116, 8); // group id is set to 0

      // 8589934592 is 8^11, the first size ToOctalBytes cannot fit in 11 digits, so larger sizes
      // use the base-256 form that IsBinaryNumber recognises on reading.
      if (file.s >= 8589934592L) // too large for an octal field, see ToBase256Bytes
      {
        byte[] b_size = this.ToBase256Bytes(file.s);
        Tab.H(b_size, 0, buffer, 124, 12);
      }
      else
        Tab.H(this.ToOctalBytes(file.s, 12), 0, buffer, (int)124, 12);

      // file.w is divided by 1000 before encoding and ReadHeaders multiplies info.w by 1000 when
      // building entries, so the header holds the coarser unit.
      long time = file.w / 1000;
      if (time >= 8589934592L) {
        byte[] b_time = this.ToBase256Bytes(time);
        Tab.H(b_time, 0, buffer, 136, 12);
      }
      else
        Tab.H(this.ToOctalBytes(time, 12), 0, buffer, (int)136, 12);

      // Type flag '2' (symbolic link) is chosen when i is set, '1' (hard link) when only F is set,
      // and '5' (directory) when kly is set; otherwise byte 156 stays NUL. i is tested first, so
      // it wins when both link names are present.
      if (!file.i.Equals("")) {
        buffer[156] = (byte)'2';
        byte[] symbuf = this.EncodeString(file.i);
        if (symbuf.Length > (100 - 1))
          this.xS(103, "SymLink name of file is too long for tar header.");

        Tab.H(symbuf, 0, buffer, 157, symbuf.Length);
      }
      else if (!file.F.Equals("")) {
        buffer[156] = (byte)'1';
        byte[] hardbuf = this.EncodeString(file.F);
        if (hardbuf.Length > (100 - 1))
          this.xS(103, "HardLink name of file is too long for tar header.");

        Tab.H(hardbuf, 0, buffer, 157, hardbuf.Length);
      }
      else if(file.kly)
        buffer[156] = (byte)'5';

      // The checksum has to be computed last, after every other field is in place, because it sums
      // the whole buffer; writing any field afterwards would leave the stored checksum wrong.
      long chksum = this.ComputeChecksum(buffer);
      Tab.H(this.ToChecksumBytes(chksum), 0, buffer, (int)148, 8); // set the correct checksum
      return buffer;
    }

    public override ObjectList GetEntryList () {
      // Returns jke itself, the list ReadHeaders rebuilds and AddEntry extends.
      ObjectList fdata = jke;
      return fdata;
    }

    protected internal override void PrepareWrite() {
      // Compressed archives are not rewritten in place, so only skipCleanup is set and PrepareRead
      // will return without reopening.
      if (this.useGzip || this.useBzip2) {
        skipCleanup = true; // we don't need to do cleanup and more exploration
        return;
      }
      // When reading from a file rather than jju, the current stream goes through
      // ArchiveStream.H() and the archive's M() value is remembered so that a later read can tell
      // whether the file changed.
      if (this.jju == null) {
        ArchiveStream.H();
        streamClosedForWrite = true;
        archiveTimestamp = new FileHelper(this.jkd).M();
      }
    }

    protected internal void CompleteWrite() {
      // After a PrepareWrite on an uncompressed file the stream already went through H(), so only
      // the flag is cleared; every other path calls H() here and clears skipCleanup.
      if (streamClosedForWrite && !skipCleanup)
        streamClosedForWrite = false;
      else {
        ArchiveStream.H();
        skipCleanup = false; // reset
      }

      // Zeroing the timestamp makes ArchiveChanged compare against 0 until PrepareWrite records a
      // new value.
      archiveTimestamp = 0;
    }

    protected internal override void PrepareRead() {
      streamClosedForWrite = false;
      if (skipCleanup)
        return;

      // A caller-supplied uncompressed stream (jju) is handled with ArchiveStream.V(0) alone, with
      // no header pass.
      if (!this.useGzip && !this.useBzip2 && jju != null) {
        ArchiveStream.V(0);
        return;
      }

      // Compressed archives are read back from the decompressed temp file, uncompressed ones from
      // jkd.
      FileHelper tempFile = new FileHelper(this.useGzip || this.useBzip2 ? this.tempArchivePath : this.jkd);
      this.ArchiveStream = new ArchiveStream(tempFile, "r");
      // Headers are reread only when jjq is not 1 and the M() value differs from the one
      // PrepareWrite stored; on IOException the stream goes through H() before the exception is
      // rethrown.
      if (this.jjq != 1 && this.archiveTimestamp != tempFile.M()) {
        try {
          ArchiveStream.H();
          ReadHeaders();
        } catch (System.IO.IOException ioe) {
          ArchiveStream.H();
          throw ioe;
        }
      }
    }

    /// <summary>
    /// Used by AppendFile to decide whether to call Open again; while skipCleanup is set the
    /// archive never counts as changed.
    /// </summary>
    private bool ArchiveChanged() {
      if (skipCleanup)
        return false;

      return (archiveTimestamp != (new FileHelper(this.jkd).M()));
    }

    public bool GzipCompression() {
      bool returnVal = useGzip;
      return returnVal;
    }

    public void GzipCompression (bool abRet) {
      // Settings are refused with code 125 while j() is true, so compression cannot change in the
      // middle of an operation.
      if (this.j())
        this.xS(125, "Component is busy.");

      useGzip = abRet;
    }

    public bool Bzip2Compression() {
      bool returnVal = useBzip2;
      return returnVal;
    }

    public void Bzip2Compression (bool abRet) {
      if (this.j())
        this.xS(125, "Component is busy.");

      useBzip2 = abRet;
    }

    public int BlockSize() {
      int returnVal = this.blockSize;
      return returnVal;
    }

    public void BlockSize (int iRet) {
      if (this.j())
        this.xS(125, "Component is busy.");

      this.blockSize = iRet;
    }

    public bool FilePermissions() {
      bool returnVal = this.setPermissions;
      return returnVal;
    }

    public void FilePermissions (bool abRet) {
      // Only false is accepted; true throws code 131 before the field is touched.
      if (abRet)
        throw new EdiException(131, "Tar permissions not supported in .NET.");

      this.setPermissions = abRet;
    }

    public string InvalidCharReplacement () {
      string returnVal = invalidCharReplacement;
      return returnVal;
    }

    public void InvalidCharReplacement (string asRet) {
      invalidCharReplacement = asRet;
    }

    /// <summary>
    /// Writes one entry to zo: a header, then the data, then zero padding to a 512-byte boundary.
    /// zo may be null, in which case the data is still read and the per-block bookkeeping still
    /// runs. Link entries stop after the header.
    /// </summary>
    private void WriteEntry (int index, NativeStream zo) {
      RecordField fdata = (RecordField)jke[index];
      string path = fdata.FileName();
      TarHeader file = new TarHeader();
      file.k = this.G(fdata.GroupName());

      // Entries with a MagicValue or LinkName are written as header-only link records with size 0;
      // BuildHeader picks the type flag from i and F.
      if (!fdata.MagicValue().Equals("") || !fdata.LinkName().Equals("")) {
        file.s = 0;
        file.w = Tab.H();
        file.i = fdata.MagicValue();
        file.F = fdata.LinkName();
        byte[] curHeader = this.BuildHeader(file);

        if (zo != null)
          zo.dgJ(curHeader);

        if (R)
          this.U(curHeader, curHeader.Length, this.jkd, this.jkb);

        return;
      }

      // A one-element array lets xN change the abort flag after j() and the K() check set it; the
      // caller reads the element back.
      bool[] abortAction = new bool[]{j(path, index)};

      // When K(index) is false the entry is marked for abort and reported through iN with code
      // 136.
      if (!K(index)) {
        abortAction[0] = true;
        this.iN("File has relative path outside the root folder.", 136, index, ((TarEntry)jke[index]).GroupName(), true);
      }

      xN(index, abortAction);

      if (abortAction[0])
        return;

      FileHelper curFile = new FileHelper(path);

      NativeStream input = fdata.GetDataStream();
      byte[] fileattr = fdata.HeaderBytes();
      if (fileattr != null)
        file.e = fileattr;

      // Size and time come from one of three sources: the branch the existing comment marks as a
      // directory uses size 0, a supplied data stream gives dmv() and a time converted from
      // fdata.FileSize(), and a plain file on disk gives I() and M().
      if (curFile.NP()) {
        file.s = 0;
        file.G();
        file.kly = true; // It's a directory. We call this just in case
        file.w = curFile.M();        
      }
      else if (input != null) {
        file.s = input.dmv();
        file.w = TimeConverter.O(fdata.FileSize());
      }
      else {
        file.s = curFile.I();
        file.w = curFile.M();
      }

      // Negative times are clamped to 0 before BuildHeader encodes them.
      if (file.w < 0)
        file.w = 0;

      // The size is recorded back into fdata twice, through V and I, before the header is built.
      fdata.V(file.s);
      fdata.I(file.s);

      // Without a supplied stream the file must exist, otherwise code 111 is thrown before any
      // header is written.
      if (input == null && !curFile.G())
        throw new EdiException(111, "File not found: " + path);

      byte[] header = this.BuildHeader(file);
      if (zo != null)
        zo.dgJ(header);

      // The header goes to U only for uncompressed output while R holds, matching how the data
      // blocks below are handled.
      if (!this.useGzip && !this.useBzip2 && R)
        this.U(header, header.Length, this.jkd, this.jkb);

      // Directories get no data or padding, and H(index) is not reached for them.
      if (curFile.NP())
        return;

      byte[] ibuf = new byte[ComponentBase.d];
      int len = 0;
      int pad = 0;
      long total = 0;
      if (input == null)
        input = new ContentReader(path);

      // Reads until kQ returns -1 or the flag f is set; jkb accumulates the bytes passed to U, and
      // ddC(0) is called once per block.
      while ((len = input.kQ(ibuf, 0, ComponentBase.d)) != -1 && !((ComponentBase)this).f) {
        this.jkb += len;
        if (!R)
          this.U(null, 0, this.jkd, this.jkb);
        else if (!this.useGzip && !this.useBzip2)
          this.U(ibuf, len, this.jkd, this.jkb);

        if (zo != null)
          zo.kE(ibuf, 0, len);

        total += len;
        // pad is recomputed from the running total after each block, e.g. 1000 bytes leave 488 in
        // the last block and a pad of 24; an exact multiple gives 512, which is reset to 0 below.
        // An empty file leaves pad at 0.
        pad = (int)(512 - total % 512);

        this.ddC(0); // since we're not going through the regular progress events
      }

      input.ddm();

      /* Each file is padded to 512 boundary, even though the number of bytes written is specified in the header. */
      if (pad == 512)
        pad = 0;

      byte[] empty = new byte[pad];
      for (int cnt = 0; cnt < pad; cnt++)
        empty[cnt] = 0x00;

      if (zo != null)
        zo.dgJ(empty);

      if (!this.useGzip && !this.useBzip2 && R)
        this.U(empty, pad, this.jkd, this.jkb);

      this.H(index);
    }

    /*
      * Builds the name of the plain tar file stored inside a compressed archive.
      */
    private string GetTempTarName (string output) {
      // An empty output name gives "temp.tar".
      if (output.Equals(""))
        return "temp.tar";

      output = this.D(output);

      // After D() is applied, "x.tar.gz" loses its last three characters (".gz") to give "x.tar",
      // "x.tgz" loses four and gets ".tar", and any other name gets ".temp.tar" appended. Only
      // these exact-case suffixes match, because the comparison is ordinal.
      if (output.EndsWith(".tar.gz", System.StringComparison.Ordinal))
        return ByteConverter.Nd(output, 0, output.Length - 3);
      else if (output.EndsWith(".tgz", System.StringComparison.Ordinal))
        return ByteConverter.Nd(output, 0, output.Length - 4) + ".tar";
      else
        return (output + ".temp.tar");
    }

    /// <summary>
    /// Rewrites an uncompressed archive without the entries that match tarFile, copying every other
    /// entry byte for byte into a temp file that then replaces the file at jkd.
    /// </summary>
    public void DeleteFiles (string tarFile) {
      if (this.j())
        this.xS(125, "Component is busy.");

      if (this.useGzip)
        this.xS(122, ".tar.gz files cannot be deleted from.");

      if (this.useBzip2)
        this.xS(122, ".bz2 files cannot be deleted from.");

      try {
        ((ComponentBase)this).f = false;
        // Open and PrepareRead make Headers and jke current so that their indexes line up for the
        // copy loop.
        Open();
        PrepareRead();
        jjq = 2;

        FileHelper temp = FileHelper.H("ipwz", "tmp");
        EdiWriter os = new EdiWriter(temp);

        byte[] readBuffer = new byte[1024]; // read/write block size

        ArchiveStream.V(0);

        for (int i = 0; i < jke.Count; i++) {
          long fileLen;
          // Each entry spans from its header to the next header, and x is its data offset, 512
          // bytes after the header, so successive x values differ by that span. The last entry
          // runs to ArchiveStream.b(), so its span includes the trailing null blocks, e.g. x 1536
          // with b() 4096 gives 3072.
          if (i == Headers.Count - 1) {
            fileLen = ArchiveStream.b() - ((TarHeader)Headers[i]).x + 512;
          }
          else {
            fileLen = ((TarHeader)Headers[i + 1]).x - ((TarHeader)Headers[i]).x;
          }

          string nameInArchive = ((RecordField)jke[i]).GroupName();
          // An entry is dropped when n matches its name against tarFile and does not match it
          // against jkg.
          bool skip = n(nameInArchive, tarFile, false) && !n(nameInArchive, this.jkg, false);
          if (skip) {
            this.ArchiveStream.M((int)fileLen); // This skips the tar entry.
            continue;
          }

          int l = (int)fileLen;
          // Copies the span in chunks of at most 1024 bytes, e.g. 3072 bytes in three chunks,
          // stopping early if f is set.
          while (l > 0 && !((ComponentBase)this).f) {
            int read = l < readBuffer.Length ? l : readBuffer.Length;
            ArchiveStream.I(readBuffer, 0, read);
            os.kE(readBuffer, 0, read);
            l -= read;

            this.ddC(0); // since we're not going through the regular progress events
          }
          // On cancel the partial temp file is discarded, the archive at jkd is left as it was and
          // jjq returns to 1.
          if (((ComponentBase)this).f) {
            os.ddm();
            temp.e();
            ((ComponentBase)this).f = false;
            jjq = 1;
            return;
          }
        }

        // Get rid of the tar archive and have our tempfile replace it.
        os.ddm();
        // The stream goes through CompleteWrite before the old file is deleted; the temp file then
        // takes its path and Open rereads the headers from it.
        this.CompleteWrite();
        new FileHelper(this.jkd).e();
        temp.n(new FileHelper(jkd));
        ArchiveStream = new ArchiveStream(jkd, "r");
        this.jjq = 1;
        this.Open();
      }
      catch (System.IO.IOException e) {
        base.P(e);
      }
    }

    /// <summary>
    /// Adds one file from disk to the end of an uncompressed archive in place, stored under the
    /// name given in directory, by writing over the trailing zero blocks.
    /// </summary>
    public void AppendFile (string filename, string directory) {
      if (this.j())
        this.xS(125, "Component is busy.");

      if (this.useGzip)
        this.xS(121, ".tar.gz files cannot be appended to.");

      if (this.useBzip2)
        this.xS(121, ".bz2 files cannot be appended to.");

      ((ComponentBase)this).f = false;

      try {
        jkb = 0;
        jkc = new FileHelper(filename).I();
        // Headers are reloaded when jjq is not 1 or ArchiveChanged reports a different M() value.
        if ((jjq != 1) || this.ArchiveChanged()) {
          this.Open();
        }

        jjq = 2;

        ArchiveStream = new ArchiveStream(jkd, "rw");

        TarHeader file = new TarHeader();
        file.k = directory;
        FileHelper curFile = new FileHelper(filename);
        file.w = curFile.M();
        if (file.w < 0)
          file.w = 0;

        // When Oj(filename) holds, the header records size 0 and no data follows it.
        if (this.Oj(filename))
          file.s = 0;
        else
          file.s = curFile.I();

        // Existence is checked after size and time are taken but before anything is written to the
        // archive.
        if (!new FileHelper(filename).G())
          throw new EdiException(111, "File not found: " + filename);

        byte[] header = this.BuildHeader(file);

        // Skip to the second to last 512 block of data, it may/may not be all 0x00
        long pos = ArchiveStream.b();
        // Scans backward one byte at a time from ArchiveStream.b() for the last nonzero byte,
        // which lies inside the last entry's data or header.
        while (--pos >= 0)
        {
          ArchiveStream.V(pos);
          byte val = ArchiveStream.t();
          if (val != 0)
            break;
        }

        // Increment to next 512 block
        pos = pos < 0 ? 0 : (pos / 512 + 1) * 512;
        // pos is rounded up to the block after the last nonzero byte, e.g. a last nonzero byte at
        // 1535 gives 1536 and one at 1536 gives 2048; an all-zero archive gives 0. ArchiveStream.f
        // is called with that position before the header is written there.
        ArchiveStream.f(pos);
        ArchiveStream.V(pos);

        // Write out the file header
        ArchiveStream.n(header);
        if (R)
          this.U(header, header.Length, this.jkd, this.jkb);

        // Entries for which Oj holds stop after the header; the finally block still resets jjq.
        if (Oj(filename))
          return;


        ContentReader fin = new ContentReader(filename);
        byte[] ibuf = new byte[ComponentBase.d];
        int len;
        while ((len = fin.kQ(ibuf, 0, ComponentBase.d)) != -1 && !((ComponentBase)this).f) {
          jkb += len;
          if (!R)
            this.U(null, 0, this.jkd, this.jkb);
          else
            this.U(ibuf, len, this.jkd, this.jkb);

          ArchiveStream.K(ibuf, 0, len); // write out the contents of the file

          this.ddC(0); // since we're not going through the regular progress events
        }

        fin.ddm();

        // On cancel ArchiveStream.f is called again with the position where the new header began,
        // and the archive is not reopened.
        if (((ComponentBase)this).f) {
          ArchiveStream.f(pos);
          this.CompleteWrite();
          jjq = 0;
          return;
        }

        /* Each file is padded to 512 boundary, even though the number of bytes
           * written is specified in the header. */
        int padding = (int)(512 - curFile.I() % 512);
        // padding comes from curFile.I(), e.g. 700 bytes leave 188 in the last block and need 324;
        // an exact multiple needs none.
        if (padding == 512)// don't need any padding
          padding = 0;

        // The padding and the extraNullBytes zeros go out in one buffer, e.g. 324 + 1024 = 1348
        // bytes, so the archive again ends in zero blocks for the next append to scan past.
        byte[] finalBuffer = new byte[padding + this.extraNullBytes]; // add the extra nulls at the end.

        for (int cnt = 0; cnt < padding + this.extraNullBytes; cnt++)
          finalBuffer[cnt] = 0x00;

        ArchiveStream.n(finalBuffer);
        // Only the padding bytes are reported to U; the extra nulls are written but not passed on.
        if (R)
          this.U(finalBuffer, padding, this.jkd, this.jkb);

        // CompleteWrite, then jjq = 0 and Open, so Headers and jke include the new entry.
        this.CompleteWrite(); // call our internal cleanup method
        jjq = 0;
        this.Open(); // and reset the component state
      }
      catch (System.IO.IOException e) {
        base.P(e);
      }
      finally {
        // Any exit that did not reach the reopened state (jjq 1) leaves jjq at 0 rather than 2.
        if (jjq != 1)
          jjq = 0;
      }
    }

    /// <summary>
    /// Writes every selected entry of jke to a new archive, through a gzip or bzip2 compressor when
    /// enabled, followed by extraNullBytes zeros.
    /// </summary>
    public override void Save () {
      if (this.j())
        this.xS(125, "Component is busy.");

      NativeStream os = null;

      try {
        // Nothing is written when dRN() returns false.
        if (!this.dRN())
          return;

        this.jjq = 2;

        // The target is base.k when set, else a new EdiWriter on jkd, else null; for uncompressed
        // output a null target makes WriteEntry skip its stream writes.
        NativeStream input = base.k != null ? base.k : (!this.jkd.Equals("") ? new EdiWriter(this.jkd) : null);

        if (this.useGzip) {
          GzipCompressor gzip = new GzipCompressor(input, this.jjr, this.R ? this : null);
          // The compressor gets the inner tar name from GetTempTarName and the level from Fj();
          // H() receives p when writing to base.k and true otherwise, as bzip2 does below.
          gzip.c(this.GetTempTarName(this.jkd));
          gzip.r(this.Fj());
          gzip.H(base.k != null ? p : true);
          os = gzip;
        }
        else if (this.useBzip2) {
          Bzip2Compressor bzip2 = new Bzip2Compressor(input, this.blockSize, this.R ? this : null);
          bzip2.H(base.k != null ? p : true);
          os = bzip2;
        }
        else
          os = input;

        // Entries are written only when jkf[fileCount] is true and f is not set; a cancel midway
        // skips the rest but still appends the trailing nulls.
        for (int fileCount = 0; fileCount < this.jke.Count; fileCount++) {
          if (jkf[fileCount] && !((ComponentBase)this).f) // assume user doesn't want it if its not in the dl, or `cancelled'
            this.WriteEntry(fileCount, os);
        }

        if (extraNullBytes > 0) {
          byte[] x = new byte[extraNullBytes];
          for (int cnt = 0; cnt < extraNullBytes; cnt++)
            x[cnt] = 0x00;
          if (os != null)
            os.kE(x, 0, extraNullBytes);

          if (!this.useGzip && !this.useBzip2 && R)
            this.U(x, extraNullBytes, this.FV(), this.jkb);
        }

        // The stream is closed through ddm() when it is compressed, was created here, or p is set;
        // otherwise a caller's base.k is left open.
        if ((this.useGzip || this.useBzip2 || base.k == null || p) && os != null)
          os.ddm();
      }
      catch (System.Exception e) {
        // On failure the same close rule is attempted with its errors ignored, and the original
        // exception goes to base.P.
        try {
          if ((this.useGzip || this.useBzip2 || base.k == null || p) && os != null)
            os.ddm();
        }
        catch (System.Exception) {}
        base.P(e);
      }
      finally {
        this.jjq = 0;
      }

      // After a cancel the partial output at jkd is deleted, ignoring errors, and dRF() is called.
      if (((ComponentBase)this).f) { // user cancelled, so get rid of the output file
        try {
          new FileHelper(this.jkd).e();
        }
        catch (System.Exception) {}
        dRF();
      }
    }

    /// <summary>
    /// Called back by the compressors and decompressors; forwards to jjx.ReportBlock when one is
    /// set. An EdiException from ddC(0) is stored in pendingException instead of propagating into
    /// the caller's code; DecompressToTemp throws it once the decompressor returns.
    /// </summary>
    public void ReportWriteProgress(long llng1, int iint1) {
      if (this.jjx != null)
        this.jjx.ReportBlock(null, "", llng1, iint1);
      try {
        ddC(0);
      } catch (EdiException iwee) {
        this.pendingException = iwee;
      }
    }

    /// <summary>
    /// Same handling as ReportWriteProgress.
    /// </summary>
    public void ReportReadProgress(long llng1, int iint1) {
      if (this.jjx != null)
        this.jjx.ReportBlock(null, "", llng1, iint1);
      try {
        ddC(0);
      } catch (EdiException iwee) {
        this.pendingException = iwee;
      }
    }

    /// <summary>
    /// An empty TempPath selects FileHelper.H, otherwise FileHelper.BQ with TempPath as the
    /// directory; either way the file is tracked so Dispose deletes it.
    /// </summary>
    private FileHelper CreateTempFile (string prefix, string suffix) {
      FileHelper tempFile = null;
      if (ByteConverter.wM(this.TempPath()))
        tempFile = FileHelper.H(prefix, suffix);
      else {
        FileHelper dir = new FileHelper(this.TempPath());
        tempFile = FileHelper.BQ(prefix, suffix, dir);
      }
      this.tempFiles.Add((object)tempFile);
      return tempFile;
    }

    /// <summary>
    /// Adds a blank RecordField, the type that WriteEntry and ReadHeaders cast jke items to.
    /// </summary>
    protected internal override void AddEntry () {
      this.jke.Add((object)new RecordField());
    }

    /*
      * This method is used in cases of a compressed archive, to create an uncompressed TAR archive.
      * Upon successful completion of this method, this.tempArchivePath will be set to the temporary 
      * file created by this method, which is now an uncompressed TAR.
      */
    private void DecompressToTemp () {
      // The temp file is registered so that it is deleted on dispose.
      FileHelper tempFile = this.CreateTempFile("tmp", ".tmp");
      // tempArchivePath is set before decompression so PrepareRead and ReadHeaders can open the
      // same path afterwards.
      this.tempArchivePath = tempFile.Ne();
      // Cleared first so only an exception from this run's progress callbacks is thrown at the
      // end.
      this.pendingException = null;
      NativeStream input = this.jju;
      // Input is jju when supplied, otherwise the file at jkd.
      if (input == null)
        input = new ContentReader(this.jkd);
      if (this.useGzip) {
        // The call order matters: input set with dQT, the archive prepared, output path set to
        // tempArchivePath, CompressEntry run, then dQB. GzipWriter is cleared afterwards so Abort
        // no longer reaches it.
        StreamEventHandler tq = new StreamEventHandler(this);
        this.GzipWriter = new ArchiveCompressor(tq, this);
        GzipWriter.dQT(input); // pass the compressed archive to it
        GzipWriter.PrepareArchive();
        GzipWriter.SetFileName(this.tempArchivePath); // output goes to the temp file
        GzipWriter.CompressEntry();
        GzipWriter.dQB("");
        GzipWriter = null;
      }
      else if (this.useBzip2) {
        // The bzip2 path follows the same order with Bzip2Writer's own methods.
        FileEventHandler ts = new FileEventHandler(this);
        this.Bzip2Writer = new Bzip2Writer(ts, this);
        Bzip2Writer.dQT(input); // pass the compressed archive to it
        Bzip2Writer.dlg();
        Bzip2Writer.A(this.tempArchivePath); // output goes to the temp file
        Bzip2Writer.dld();
        Bzip2Writer.dQB("");
        Bzip2Writer = null;
      }
      if (this.pendingException != null)
        throw this.pendingException;
    }

    /// <summary>
    /// Sets up the component from an in-memory archive through dRo, K and e; jkd is cleared
    /// afterwards so no file name stays attached.
    /// </summary>
    public void Load(byte[] abData) {
      if (this.j())
        this.xS(125, "Component is busy.");

      try {
        this.dRo();

        this.K();

        this.e(abData);
        jkd = "";

      }
      catch (System.IO.IOException e) {
        base.P (e);
      }
    }

    /// <summary>
    /// GzipWriter and Bzip2Writer are non-null only inside DecompressToTemp, so dRB reaches them
    /// only during a decompression.
    /// </summary>
    public override void Abort () {
      base.Abort();
      if (this.GzipWriter != null)
        this.GzipWriter.dRB();
      if (Bzip2Writer != null)
        Bzip2Writer.dRB();
    }

    // Fills this.Headers with TarHeader objects, based on the given TAR archive
    private void ReadHeaders () {
      // Offsets are absolute header positions; 0 is the first header.
      long hOffset = 0; // we already know we're at the beginning
      string longName = null;

      // Compressed input is expanded first; if f is set during that, Headers and jke are left
      // unchanged.
      if (this.useGzip || this.useBzip2) {
        this.DecompressToTemp();
        if (((ComponentBase)this).f)
          return;
        ArchiveStream = new ArchiveStream(tempArchivePath, "r");
      }
      else if (jju != null) // the regular archive was passed in
        ArchiveStream = new ArchiveStream(jju);
      else
        ArchiveStream = new ArchiveStream(this.jkd, "r");

      Headers = new ObjectList();

      // An empty stream gives -1 at once, so Headers and jke end up empty.
      if (this.ArchiveStream.b() == 0) // if there's nothing
        hOffset = -1;

      while (hOffset != -1) { // -1 means go EOF (method handles this)
        TarHeader entry = null;
        // A header that throws EdiException is reported through D with the current header count
        // and treated as missing.
        try {
          // ReadHeader automatically positions the TAR file so it can read the header
          entry = this.ReadHeader(hOffset);
        } catch (EdiException aiwe) {
          this.D(aiwe.r(), aiwe.G(), this.Headers.Count, "");
        }

        // A missing header (empty name) gets one retry at the next 512-byte block, so a single
        // zero block is skipped; two in a row end the scan.
        if (entry == null && (hOffset = this.NextHeaderOffset(hOffset, 0)) != -1) { // try the next header block
          try {
            entry = ReadHeader(hOffset);
          } catch (EdiException aiwe) {
            this.D(aiwe.r(), aiwe.G(), this.Headers.Count, "");
          }
        }

        // There might be random trailing nulls at the tar because it's commonly blocked at a rate of 20
        if (entry == null)
          break;

        // Long-name entries are not kept; their name is held in longName and replaces the name of
        // the next entry that is kept.
        if (entry.a) {
          longName = entry.k;
        }
        else {
          if (!ByteConverter.wM(longName)) // set this from the last entry, if there was any
          {
            entry.k = longName;
            longName = null;
          }
          this.Headers.Add((object)entry);
        }

        // All files will always start at a 512B boundary, starting from 0
        hOffset = NextHeaderOffset(hOffset, entry.s);
      }

      // All headers have been added to this new list, so update the regular array
      this.jke.Clear();

      // jke gets one RecordField per kept header, in the same order, which ExtractEntry and
      // DeleteFiles rely on when indexing both lists; the time is multiplied by 1000, undoing the
      // division in BuildHeader.
      for (int cnt = 0; cnt < this.Headers.Count; cnt++) {
        TarHeader info = (TarHeader)this.Headers[cnt];
        this.jke.Add((object)new RecordField());

        ((RecordField)this.jke.GetItem(cnt)).M(TimeConverter.H(info.w * 1000));
        ((RecordField)this.jke[cnt]).b(this.G(info.k));
        ((RecordField)this.jke[cnt]).y(K(info.k));
        ((RecordField)this.jke[cnt]).V(info.s);
        ((RecordField)this.jke[cnt]).I(((RecordField)this.jke[cnt]).DataOffset());
        ((RecordField)this.jke[cnt]).s(0); // TAR does not support compression
        ((RecordField)this.jke[cnt]).pD(info.e);
        ((RecordField)this.jke[cnt]).pK(info.i);
        ((RecordField)this.jke[cnt]).X(info.F);
      }
    }

    // Checks whether the numeric field at the given offset uses the base-256 encoding.
    private bool IsBinaryNumber (long offset) {
      // Only the exact prefix 80 00 00 00 written by ToBase256Bytes counts; the comparisons stop
      // at the first mismatch.
      ArchiveStream.V(offset);
      if (ArchiveStream.X() == 0x80 && (byte)ArchiveStream.X() == 0x00 && (byte)ArchiveStream.X() == 0x00 && (byte)ArchiveStream.X() == 0x00)
        return true;

      return false;
    }

    /*
      * Reads an 8-byte big-endian number, the reverse of ToBase256Bytes.
      */
    private long ReadBinaryNumber (long headerOffset) {
      // Shifts each of the eight bytes in from the right, e.g. 00 00 00 02 00 00 00 00 gives
      // 8589934592. Callers pass the field offset plus 4 to step over the marker.
      ArchiveStream.V(headerOffset);
      long result = 0;
      for (int i = 0; i < 8; i++) {
        result <<= 8;
        result |= ArchiveStream.X();
      }
      return result;
    }

    // Simple wrapper to convert the given byte array to a String based on the encoding
    // of the component
    private string DecodeString (byte[] a) {
      string returnVal = ByteConverter.wM(this.jjr) ? ByteConverter.sI(a) : ByteConverter.FW(a, this.jjr);
      return returnVal;
    }

    // Replaces any invalid characters in the File path with the InvalidCharReplacement.
    private string ReplaceInvalidChars (string input) {
      // An empty replacement returns the name unchanged.
      if (ByteConverter.wM(this.InvalidCharReplacement()))
        return input; // no replacement, don't bother

      input = input.Replace("*", this.InvalidCharReplacement());
      // Path separators are replaced too, so with "_" the name "dir/a:b" becomes "dir_a_b" and any
      // directory structure in the name is flattened.
      string invalid_chars = "\\/:?\"<>|";
      for (int cnt = 0; cnt < invalid_chars.Length; cnt++)
        input = input.Replace(invalid_chars[cnt].ToString(), InvalidCharReplacement());

      return input;
    }

    /*
      * Reads the header at the given offset. A long-name entry ('L') carries the
      * name of the entry that follows it.
      */
    private TarHeader ReadHeader (long offset) {
      ArchiveStream.V(offset);

      TarHeader current = new TarHeader();
      // x marks where the entry's data begins, right after its 512-byte header; ExtractEntry and
      // DeleteFiles use it.
      current.x = (offset + 512);
      // The name is read first and passed through ReplaceInvalidChars.
      current.k = this.ReplaceInvalidChars(ReadNullTerminatedString());

      // An empty name marks a zero block, and null tells ReadHeaders to retry or stop.
      if (current.k.Equals(""))
        return null;

      if (this.IsBinaryNumber((offset + 124)))
        current.s = this.ReadBinaryNumber(offset + 124 + 4);
      else
        current.s = ParseOctalField(offset, 124, 12);

      if (this.IsBinaryNumber((offset + 136)))
        current.w = this.ReadBinaryNumber(offset + 136 + 4);
      else
        current.w = ParseOctalField(offset, 136, 12);

      // The stored checksum is parsed into c.
      current.c = ParseOctalField(offset, 148, 8);

      ArchiveStream.V(offset + 156); // move to the LinkFlag
      byte b = ArchiveStream.t();
      // For link types the bytes right after the flag, the link name at 157, are collected until
      // the first zero byte.
      if (b == '2') {
        ArrayComparer temp = new ArrayComparer();
        while ((b = ArchiveStream.t()) > 0)
          temp.n(b);
        current.i = DecodeString(temp.V());
      }
      else if (b == '1') {
        ArrayComparer temp = new ArrayComparer();
        while ((b = ArchiveStream.t()) > 0)
          temp.n(b);
        current.F = DecodeString(temp.V());
      }
      else {
        // Other types load the 8 mode bytes at 100 into current.e; fewer than 8 available is code
        // 103.
        current.kly = b == '5';
        current.a = b == 'L'; // This tar entry is actually a Long name for the next tar entry.
        ArchiveStream.V(offset + 100);
        if (ArchiveStream.I(current.e, 0, 8) < 8)
          throw new EdiException(103, "Unable to read Tar headers.");

        // For a long-name entry the size must be at least 1, fit in the bytes after the header and
        // fit an array; s - 1 bytes are then taken from the data, leaving out the final byte, e.g.
        // s 120 gives a 119-byte name. The name is replaced only when the read returns bytes.
        if (b == 'L') {
          long available = ArchiveStream.b() - current.x;
          if (current.s < 1 || current.s > available || current.s - 1 > int.MaxValue)
            throw new EdiException(103, "Unable to read Tar headers.");

          ArchiveStream.V(current.x);
          byte[] file = new byte[(int)(current.s - 1)];
          long read = ArchiveStream.c(file);
          if (read > 0)
            current.k = DecodeString(file); // Will be the real file name for the next tar entry
        }
      }

      return current;
    }

    /// <summary>
    /// Checks that an archive is available, either jju or an existing file at jkd, then rereads
    /// every header with jjq set to 1; an IOException empties jke and goes to base.P.
    /// </summary>
    public override void Open() {
      ((ComponentBase)this).f = false;

      if (this.j())
        this.xS(125, "Component is busy.");

      if (jju == null && this.jkd.Equals(""))
        this.xS(119, "A valid archive filename must be specified.");

      if (jju == null && !new FileHelper(this.jkd).G())
        this.xS(119, "Archive does not exist. Please specify a valid archive filename.");

      try {
        // A stream left from an earlier operation goes through CompleteWrite before ReadHeaders
        // replaces it.
        if (this.ArchiveStream != null)
          this.CompleteWrite();
        jjq = 1;
        ((ComponentBase)this).f = false;
        ReadHeaders();
        this.CompleteWrite();
      }
      catch (System.IO.IOException ioe) {
        this.jke.Clear();
        K();
        base.P (ioe);
      }
    }

    protected internal override string GetProperty (ConfigItem config) {
      string returnVal = "";
      // Each known config name is matched with dCh; when dlz() is true the current value is
      // returned as text, otherwise the value from config is applied and an empty string is
      // returned. Unknown names go to base.GetProperty.
      if (config.dCh("setfilepermissions")) {
        if (config.dlz())
          returnVal = "" + this.FilePermissions();
        else {
          // Passing true here throws code 131 from FilePermissions.
          this.FilePermissions(config.dSi());
          returnVal = "";
        }
      }
      else if (config.dCh("writetoprogressevent")) {
        if (config.dlz())
          returnVal = "" + this.Fe();
        else {
          this.L(config.dSi());
          returnVal = "";
        }
      }
      else if (config.dCh("extranullbytes")) {
        if (config.dlz())
          returnVal = "" + this.extraNullBytes;
        else {
          // The value is taken as given; Save writes the zeros only when it is above 0, while
          // AppendFile adds it to the padding buffer length.
          this.extraNullBytes = config.dSg();
          returnVal = "";
        }
      }
      else if (config.dCh("UseBzip2Compression")) {
        if (config.dlz())
          returnVal = "" + this.Bzip2Compression();
        else {
          this.Bzip2Compression(config.dSi());
          returnVal = "";
        }
      }
      else if (config.dCh("BlockSize")) {
        if (config.dlz())
          returnVal = "" + this.BlockSize();
        else {
          this.BlockSize(config.dSg());
          returnVal = "";
        }
      }
      else if (config.dCh("TempPath")) {
        if (config.dlz())
          returnVal = "" + this.TempPath ();
        else {
          this.TempPath(config.dSW());
          returnVal = "";
        }
      }
      else if (config.dCh("SymlinkAction")) {
        if (config.dlz())
          returnVal = "" + SymlinkAction();
        else {
          this.SymlinkAction(config.dSg());
          returnVal = "";
        }
      }
      else if (config.dCh("CompressionLevel")) {
        if (config.dlz())
          returnVal = "" + this.Fj();
        else {
          this.dQS(config.dSg());
          returnVal = "";
        }
      }
      else if (config.dCh("InvalidCharReplacement")) {
        if (config.dlz())
          returnVal = "" + this.InvalidCharReplacement();
        else {
          this.InvalidCharReplacement(config.dSW());
          returnVal = "";
        }
      }
      else
        returnVal = base.GetProperty(config);

      return returnVal;
    }

    /// <summary>
    /// Always throws code 131.
    /// </summary>
    private void ApplyPermissions (int index) {
      // Unix-style file permissions are not available on this platform.
      throw new EdiException(131, "Tar permissions are not supported in .NET.");
    }

    // Writes the file contents of the Tar entry at the given index, to disk
    protected internal override void ExtractEntry (int index) {
      // index must be valid for Headers, which ReadHeaders keeps aligned with jke.
      TarHeader fileInfo = (TarHeader)this.Headers[index];

      if (fileInfo.kly) {
        // Directories are created under base.l plus the entry's FileName and checked afterwards;
        // failure is reported with code 113.
        string path = base.l + ((RecordField)this.jke[index]).FileName();
        FileHelper dirs = new FileHelper(path);
        dirs.WG();
        if (!dirs.NP())
          this.xS(113, "Failed to create necessary directories.");
      }
      else if (fileInfo.i.Length > 0) {
        // Symlinks are reported with code 134, passing whether symlinkAction is 0; hardlinks get
        // code 135. Neither branch writes data.
        this.iN("The current file is a symlink, and extracting symlinked files is not supported on the current platform.", 134, index, fileInfo.k, symlinkAction == 0);
      }
      else if (fileInfo.F.Length > 0)
        D("The current file is a hardlink, and extracting hardlinked files is not supported on the current platform.", 135, index, fileInfo.k);
      else {
        // Regular files are read from ArchiveStream starting at x for s bytes and handed to f with
        // the time multiplied by 1000.
        NativeStream input = new EntryDataStream(this.ArchiveStream, fileInfo.x, fileInfo.s); // file location and size are what's needed by EntryDataStream

        f(((RecordField)this.jke[index]).FileName(), ((RecordField)this.jke[index]).GroupName(), input, fileInfo.w * 1000, index, null);
      }

      if (this.setPermissions)
        this.ApplyPermissions(index);
    }

    /// <summary>
    /// After Close, Headers is null, so ExtractEntry needs a fresh ReadHeaders through Open.
    /// </summary>
    protected internal override void Close() {
      if (this.ArchiveStream != null)
        this.CompleteWrite();
      Headers = null;
    }

    public string TempPath () {
      string returnVal = tempPath;
      return returnVal;
    }

    public void TempPath (string file) {
      tempPath = file;
    }

    /// <summary>
    /// ExtractEntry passes symlinkAction == 0 to iN for symlink entries; other values are stored
    /// without checks.
    /// </summary>
    public void SymlinkAction (int action) {
      this.symlinkAction = action;
    }

    public int SymlinkAction () {
      int returnVal = this.symlinkAction;
      return returnVal;
    }
  }
}
