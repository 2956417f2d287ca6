/*
 * Reads, writes and edits tar archives, optionally gzip- or bzip2-compressed, on top of the shared
 * ArchiveBase machinery. Reading goes through ReadEntries, which decompresses to a temporary file
 * if needed and then walks 512-byte headers with ReadHeader, building tarEntries and the base
 * entry list n in matching index order. SaveArchive writes each selected entry through WriteEntry,
 * which builds headers with CreateHeader and pads data to 512-byte blocks. AppendFile and
 * DeleteEntries edit an uncompressed archive file in place and then call OpenArchive again. The
 * kds field is set to 1 after a read, to 2 while writing, and to 0 afterwards, and several methods
 * check it before deciding whether to reread.
 */
using System;
using System.Collections;
using System.IO;

namespace QueryRewriting  {
	/// <summary>
	///  Provides operations for adding to, removing from, and extracting files from .tar files.
	/// </summary>
    internal class TarArchive : ArchiveBase, csj, IArchiveCallbacks, csQ
    {

  /// <summary>
  /// Positioned stream over the tar data (the file, the caller's stream, or the decompressed
  /// temporary copy); every header and field reader seeks it absolutely before reading.
  /// </summary>
  internal  SeekableStream archiveStream;
  private int symlinkAction;


    private bool useGzip = false;
    private bool useBzip2 = false;
    private int blockSize = 9;
    /// <summary>
    /// Set by PrepareArchive for compressed archives so that ReopenArchive keeps the already
    /// decompressed stream instead of reopening the file.
    /// </summary>
    private bool compressedStreamOpen = false;
    private bool storeFilePermissions = false;
    private string invalidCharReplacement = "";
    /// <summary>
    /// Path of the temporary uncompressed copy produced by DecompressToTemp; ReopenArchive reads
    /// from it whenever gzip or bzip2 is enabled.
    /// </summary>
    internal string tempArchivePath = "";
    private string tempPath = "";
    /// <summary>
    /// Set when PrepareArchive took over an uncompressed file stream; ReleaseStream then only
    /// clears the flag rather than calling j on the stream.
    /// </summary>
    private bool streamKeptOpen = false;
    /// <summary>
    /// Timestamp of the archive file recorded in PrepareArchive and compared by IsArchiveModified
    /// and ReopenArchive; zero means nothing is recorded.
    /// </summary>
    private long archiveLastModified = 0L;
    /// <summary>
    /// Count of zero bytes written after the last entry by SaveArchive and AppendFile; the default
    /// 1024 equals two 512-byte blocks.
    /// </summary>
    private int extraNullBytes = 1024;


    /// <summary>
    /// Temporary files made by CreateTempFile, deleted by CleanUpTempFiles.
    /// </summary>
    private ArrayList tempFiles = new ArrayList();

  /// <summary>
  /// Holds an As4Exception caught inside a progress callback so that it can be thrown after
  /// decompression finishes, rather than inside the compressor's own code.
  /// </summary>
  internal As4Exception deferredException = null;


  /// <summary>
  /// Parsed headers in archive order; index i here matches index i of n, which ExtractEntry and
  /// DeleteEntries depend on.
  /// </summary>
  internal AssertionList tarEntries;


  /// <summary>
  /// Non-null only during DecompressToTemp, so that ReleaseCompressors can reach an active
  /// decompressor; the bzip2 field below works the same way.
  /// </summary>
  internal cOR gzipWriter = null;


  internal cOQ bzip2Writer = null;

      /// <summary>
      /// T is assigned only when callbacks is a cXU; any other object leaves it null, and
      /// OnBytesProcessed then skips the progress forward.
      /// </summary>
      public TarArchive(object callbacks, object owner) : base(owner)
      {
         if (callbacks is cXU)
         {
            T = (cXU) callbacks;
         }
         this.O = true;
         symlinkAction = 0;
      }

      /// <summary>
      /// The VQc call is wrapped so that its failure cannot stop the temporary files below from
      /// being deleted.
      /// </summary>
      public override  void CleanUpTempFiles( bool disposing)
      {
         try
         {
            this.VQc("");
         }
         catch (System.Exception)
         {
         }
         foreach (ExpiryParser tempFile in tempFiles)
         {
            tempFile.h();
         }
         tempFiles.Clear();
      }

      /// <summary>
      /// Forwards raw bytes to q together with the archive name keg and the running byte count kef.
      /// </summary>
      public  void WriteBytes( byte[] data,  int offset,  int count)
      {
         this.q(data, count, this.keg, this.kef);
      }



  /// <summary>
  /// Reads bytes from the current position up to the first NUL, or at most 100 bytes (the width of
  /// the name field), and decodes them as a name. If the stream ends before a NUL, this throws
  /// instead of returning a partial name.
  /// </summary>
  private string ReadNullTerminatedString()
  {
      int value = 0;
      int count = 0;
      BufferUtils buffer = new BufferUtils();
      // Stops at a NUL (0), at end of stream (-1), or after 100 bytes; after 100 non-NUL bytes
      // value is still positive, so the check below does not throw.
      while (count < 100 && (value = this.archiveStream.t()) > 0) {
  buffer.j((byte) (value & 255));
  count++;
      }
      if (value == -1) {
  throw new System.IO.IOException("Expected null character not found.");
      }
      string text = this.DecodeName(buffer.u());
      return text;
  }



  /// <summary>
  /// Parses an octal text field of length bytes at entryStart + offset. Spaces and NULs are skipped
  /// wherever they appear, so "   755 \0" gives 493; any other byte raises error 103 naming the
  /// entry start and offset.
  /// </summary>
  private long ReadOctalField(long entryStart,  long offset,  int length)
  {
      long result = 0L;
      long position = entryStart + offset;
      this.archiveStream.D(position);
      for ( int index = 0 ; index < length ; index++) {
  byte digit = (byte) this.archiveStream.t();
  // Bytes 48 to 55 are ASCII '0' to '7'; each one shifts the result left by one octal digit.
  if (digit >= 48 && digit <= 55) {
      result = result * 8L + (digit - 48);
  } else {
      if (!(digit == 32 || digit == 0)) {
  int errorCode = 103;
  object[] parts = new object[4];
  parts[0] = "A numeric field in the header contains non-numeric data. The file entry starts at pos:";
  parts[1] = entryStart;
  parts[2] = ", off=";
  parts[3] = offset;
  throw new As4Exception(errorCode, string.Concat(parts));
      }
  }
      }
      long fieldValue = result;
      return fieldValue;
  }



  /// <summary>
  /// Builds base-8 digits by repeated division, prepending each remainder; for example, 10 gives
  /// remainder 2, then 1, which yields "12". Zero is handled separately because the loop would
  /// otherwise return an empty string.
  /// </summary>
  private string ToOctalString(long value)
  {
      if (value == 0L) {
  return "0";
      }
      string digits = "";
      while (value != 0L) {
  long quotient = value / 8L;
  digits = string.Concat((object)(value - quotient * 8L), (object)digits);
  value = quotient;
      }
      string octal = digits;
      return octal;
  }


  /// <summary>
  /// Returns the offset of the header after an entry whose header starts at headerOffset: the
  /// 512-byte header plus dataSize, rounded up to a 512 multiple. For example, header 0 with size
  /// 700 gives end 1212, remainder 188, next 1536. It returns -1 when that point is at or past the
  /// stream length, and ReadEntries treats -1 as the end.
  /// </summary>
  private long NextHeaderOffset(long headerOffset,  long dataSize)
  {
      long aligned;
      long end = headerOffset + 512L + dataSize;
      long remainder = end % 512L;
      if (remainder == 0L) {
  aligned = end;
      } else {
  aligned = end + (512L - remainder);
      }
      long next;
      if (aligned < this.archiveStream.Y()) {
  next = aligned;
      } else {
  next = -1L;
      }
      return next;
  }


  /// <summary>
  /// Builds a numeric id field holding a single zero: spaces, then ASCII '0' at length-3 and NUL at
  /// the end, so for 8 bytes the digit sits at index 5.
  /// </summary>
  private byte[] CreateZeroIdField( int length)
  {
      byte[] field = new byte[length];
      for ( int index = 0 ; index < length ; index++) {
  field[index] = (byte)32;
      }
      field[length - 3] = (byte) 48;
      field[length - 1] = (byte) 0;
      byte[] result = field;
      return result;
  }



  /// <summary>
  /// Right-aligns the octal digits so that the last digit sits at length-2 and the final byte stays
  /// a space. For example, value 10 with length 12 gives 9 spaces, "12", then a space. At most
  /// length-1 digits fit, otherwise it throws.
  /// </summary>
  private byte[] FormatOctalField(long value,  int length)
  {
      byte[] field = new byte[length];
      for ( int index = 0 ; index < length - 1 ; index++) {
  field[index] = 32;
      }
      field[length - 1] = (byte) 32;
      string octal = this.ToOctalString(value);
      if (octal.Length > length - 1) {
  throw new System.IO.IOException("Value too large");
      }
      ArrayCopier.u(StringHelper.qL(octal), 0, field, length - 1 - octal.Length, octal.Length);
      byte[] result = field;
      return result;
  }


  /// <summary>
  /// Checksum layout: six octal digits right-aligned in bytes 0 to 5, NUL at 6, space at 7. For
  /// example, 4000 is octal "7640" and is written as two spaces, "7640", NUL, space.
  /// </summary>
  private byte[] FormatChecksum(long checksum)
  {
      byte[] field = new byte[8];
      for ( int index = 0 ; index < 8 ; index++) {
  field[index] = (byte)32;
      }
      field[6] = 0;
      string octal = this.ToOctalString(checksum);
      if (octal.Length > 6) {
  throw new System.IO.IOException("Checksum too large");
      }
      ArrayCopier.u(StringHelper.qL(octal), 0, field, 6 - octal.Length, octal.Length);
      byte[] result = field;
      return result;
  }


  /// <summary>
  /// Sums every header byte. It is called while the checksum field at 148 to 155 is still zero, and
  /// the added 256 equals eight spaces (8 × 32), which is how tar counts that field during
  /// checksumming.
  /// </summary>
  internal long ComputeChecksum(byte[] header)
  {
      long sum = 0L;
      for ( int index = 0 ; index < header.Length ; index++) {
  sum += header[index];
      }
      long checksum = sum + 256L;
      return checksum;
  }


  /// <summary>
  /// Base-256 form for numbers too big for 11 octal digits: a 0x80 marker, three zero bytes, then
  /// the value big-endian in bytes 4 to 11. IsBinaryField and ReadBinaryField read the same layout
  /// back.
  /// </summary>
  private byte[] EncodeBinarySize(long value)
  {
      byte[] field = new byte[12];
      field[0] = 128;
      field[1] = field[2] = field[3] = 0;
      for ( int index = 0 ; index < 8 ; index++) {
  field[11 - index] = (byte) (value & 255L);
  value >>= 8;
      }
      byte[] result = field;
      return result;
  }


  private byte[] EncodeName(string name)
  {
      byte[] bytes = StringHelper.qE(this.kdt) ? StringHelper.qL(name) : StringHelper.NN(name, this.kdt);
      return bytes;
  }


  /// <summary>
  /// Builds a 512-byte header. Name is at 0, mode at 100, two zero id fields at 108 and 116, size
  /// at 124, mtime at 136, checksum at 148, type flag at 156, link name at 157. Names longer than
  /// 99 bytes are reported with u(103), so one byte is left for the terminating NUL.
  /// </summary>
  private byte[] CreateHeader(cOw entry)
  {
      byte[] header = new byte[512];
      for ( int index = 0 ; index < 512 ; index++) {
  header[index] = 0;
      }
      byte[] nameBytes = this.EncodeName(entry.E);
      if (nameBytes.Length > 99) {
  this.u(103, "Compressed name of file is too long for tar header.");
      }
      ArrayCopier.u(nameBytes, 0, header, 0, nameBytes.Length);
      ArrayCopier.u(entry.w, 0, header, 100, 8);
      ArrayCopier.u(this.CreateZeroIdField(8), 0, header, 108, 8);
      ArrayCopier.u(this.CreateZeroIdField(8), 0, header, 116, 8);
      // 8589934592 is 8^11, the first value that does not fit in 11 octal digits, so from there on
      // the size is written in base-256.
      if (entry.V >= 8589934592L) {
  byte[] binaryField = this.EncodeBinarySize(entry.V);
  ArrayCopier.u(binaryField, 0, header, 124, 12);
      } else {
  ArrayCopier.u(this.FormatOctalField(entry.V, 12), 0, header, 124, 12);
      }
      // entry.K is taken as milliseconds here and stored in seconds; headers read back by
      // ReadHeader hold seconds, which is why ReadEntries and ExtractEntry multiply by 1000.
      long modifiedSeconds = entry.K / 1000L;
      if (modifiedSeconds >= 8589934592L) {
  byte[] binaryField = this.EncodeBinarySize(modifiedSeconds);
  ArrayCopier.u(binaryField, 0, header, 136, 12);
      } else {
  ArrayCopier.u(this.FormatOctalField(modifiedSeconds, 12), 0, header, 136, 12);
      }
      // Type flag ASCII '2' marks a symbolic link (target in B), '1' a hard link (target in lki),
      // and '5' a directory; a regular file leaves the byte 0.
      if (!entry.B.Equals("")) {
  header[156] = 50;
  byte[] symlinkBytes = this.EncodeName(entry.B);
  if (symlinkBytes.Length > 99) {
      this.u(103, "SymLink name of file is too long for tar header.");
  }
  ArrayCopier.u(symlinkBytes, 0, header, 157, symlinkBytes.Length);
      } else if (!entry.lki.Equals("")) {
  header[156] = 49;
  byte[] hardlinkBytes = this.EncodeName(entry.lki);
  if (hardlinkBytes.Length > 99) {
      this.u(103, "HardLink name of file is too long for tar header.");
  }
  ArrayCopier.u(hardlinkBytes, 0, header, 157, hardlinkBytes.Length);
      } else if (entry.j) {
  header[156] = 53;
      }
      // Must be the last step: the checksum covers every other byte already placed in the header.
      long checksum = this.ComputeChecksum(header);
      ArrayCopier.u(this.FormatChecksum(checksum), 0, header, 148, 8);
      byte[] result = header;
      return result;
  }

      public override AssertionList GetEntries()
      {
        return n;
      }

  /// <summary>
  /// Compressed archives only set compressedStreamOpen, because their data already lives in the
  /// temporary copy. For file-based archives it calls j on the stream, marks streamKeptOpen and
  /// records the file timestamp for later change checks.
  /// </summary>
  protected internal override  void PrepareArchive()
  {
      if (this.useGzip || this.useBzip2) {
  this.compressedStreamOpen = true;
  return;
      }
      if (base.w == null) {
  this.archiveStream.j();
  streamKeptOpen = true;
  archiveLastModified = new ExpiryParser(this.keg).L();
      }
  }


  /// <summary>
  /// Undoes PrepareArchive. When the file stream was kept open and the archive is not compressed,
  /// only the flag is cleared; otherwise j is called on the stream. The recorded timestamp is reset
  /// in both cases.
  /// </summary>
  protected internal  void ReleaseStream()
  {
      if (this.streamKeptOpen && (!this.compressedStreamOpen)) {
  this.streamKeptOpen = false;
      } else {
  this.archiveStream.j();
  this.compressedStreamOpen = false;
      }
      this.archiveLastModified = 0L;
  }


  /// <summary>
  /// Makes archiveStream readable from the start again. A caller stream (w) without compression is
  /// just rewound. Otherwise the file or the temporary copy is opened again, and if the last
  /// operation was not a read (kds not 1) and the file timestamp changed, the entries are parsed
  /// again.
  /// </summary>
  protected internal override  void ReopenArchive()
  {
      this.streamKeptOpen = false;
      if (this.compressedStreamOpen) {
  return;
      }
      if (!(this.useGzip || this.useBzip2 || base.w == null)) {
  this.archiveStream.D(0L);
      } else {
  ExpiryParser archiveFile = new ExpiryParser(this.useGzip || this.useBzip2 ? this.tempArchivePath : this.keg);
  this.archiveStream = new SeekableStream(archiveFile, "r");
  // The stream is handed to j before ReadEntries, which opens its own stream; on an IOException j
  // is called on the stream before the error is rethrown.
  if (this.kds != 1 && this.archiveLastModified != archiveFile.L()) {
      try {
  this.archiveStream.j();
  this.ReadEntries();
      } catch (System.IO.IOException error) {
  this.archiveStream.j();
  throw error;
      }
  }
      }
  }


  /// <summary>
  /// Compressed archives are never reported as modified. After ReleaseStream the recorded time is
  /// 0, so any file with a nonzero timestamp counts as modified, and AppendFile then rereads it.
  /// </summary>
  private bool IsArchiveModified()
  {
      bool modified;
      if (this.compressedStreamOpen) {
  modified = false;
      } else {
  modified = this.archiveLastModified != new ExpiryParser(this.keg).L();
      }
      return modified;
  }


  public   bool GetUseGzip()
  {
      bool value = this.useGzip;
      return value;
  }


  public   void SetUseGzip( bool value)
  {
      if (this.C()) {
  this.u(125, "Component is busy.");}
      this.useGzip = value;
  }




  /// <summary>
  /// The BZip2 files. This property indicates whether to create
  /// or read .bz2 (BZip2 compressed) tar files.
  /// </summary>
  public   bool GetUseBzip2()
  {
      bool value = this.useBzip2;
      return value;
  }


  public   void SetUseBzip2( bool value)
  {
      if (this.C()) {
  this.u(125, "Component is busy.");
      }
      this.useBzip2 = value;
  }



  /// <summary>
  /// The block size. This property indicates the block size to be
  /// used in the (Un)BZip2 algorithms.
  /// </summary>
  public   int GetBlockSize()
  {
      int value = this.blockSize;
      return value;
  }


  public   void SetBlockSize( int value)
  {
      if (this.C()) {
  this.u(125, "Component is busy.");
      }
      this.blockSize = value;
  }


  public   bool GetFilePermissions()
  {
      bool value = this.storeFilePermissions;
      return value;
  }


  /// <summary>
  /// Only false is accepted; true raises error 131, so ExtractEntry never reaches ApplyPermissions
  /// through this setter.
  /// </summary>
  public   void SetFilePermissions( bool value)
  {
      if (value) {
  throw new As4Exception(131, "Tar permissions not supported in .NET.");
      }
      this.storeFilePermissions = value;
  }


  public   string GetInvalidCharReplacement()
  {
      string value = this.invalidCharReplacement;
      return value;
  }


  public   void SetInvalidCharReplacement( string value)
  {
      this.invalidCharReplacement = value;
  }



      /// <summary>
      /// The temporary directory. This property indicates
      /// where Tar should place temporary files when placing .tar.gz or .tar.bz2 files.
      /// </summary>
      public string GetTempPath()
  {
      string value = this.tempPath;
      return value;
  }


  public  void SetTempPath( string value)
  {
      this.tempPath = value;
  }



  /// <summary>
  /// This property specifies what to do when Tar extracts a file entry that was
  /// stored with a symbolic link.
  /// </summary>
  public   void SetSymlinkAction( int value)
  {
      this.symlinkAction = value;
  }


  public   int GetSymlinkAction()
  {
      int value = this.symlinkAction;
      return value;
  }


  protected internal override  void AddNewEntry()
  {
      this.n.Add((cOe) new cOe());
  }

  /// <summary>
  /// Decompresses the archive (caller stream w, or the file keg) into a new registered temporary
  /// file whose path goes to tempArchivePath. Progress errors saved in deferredException during the
  /// run are thrown once the decompressor has been torn down.
  /// </summary>
  private  void DecompressToTemp()
  {
      ExpiryParser tempFile = this.CreateTempFile("tmp", ".tmp");
      this.tempArchivePath = tempFile.B();
      this.deferredException = null;
      // A caller-supplied stream takes precedence over the file name keg.
      CipherStream source = base.w;
      if (source == null) {
  source = new FileReaderStream(this.keg);
      }
      if (this.useGzip) {
  cis gzipCallbacks = new cis(this);
  this.gzipWriter = new cOR(gzipCallbacks, this);
  this.gzipWriter.VQS(source);
  this.gzipWriter.mW();
  this.gzipWriter.x(this.tempArchivePath);
  this.gzipWriter.z();
  this.gzipWriter.VQc("");
  this.gzipWriter = null;
      } else if (this.useBzip2) {
  ciQ bzip2Callbacks = new ciQ(this);
  this.bzip2Writer = new cOQ(bzip2Callbacks, this);
  this.bzip2Writer.VQS(source);
  this.bzip2Writer.E();
  this.bzip2Writer.t(this.tempArchivePath);
  this.bzip2Writer.o();
  this.bzip2Writer.VQc("");
  this.bzip2Writer = null;
      }
      if (this.deferredException != null) {
  throw this.deferredException;
      }
  }


      public  void WriteFromBuffer( byte[] data)
  {
      if (this.C()) {
  this.u(125, "Component is busy.");}
      try {
  base.r();
  this.i();
  this.D(data);
  this.keg = "";
      } catch (System.IO.IOException error) {
  this.k(error);
      }
  }


  /// <summary>
  /// Also passes the call to any decompressor running inside DecompressToTemp, so the release
  /// reaches it.
  /// </summary>
  public override  void ReleaseCompressors()
  {
      base.ReleaseCompressors();
      if (this.gzipWriter != null) {
  this.gzipWriter.ReleaseCompressors();
      }
      if (this.bzip2Writer != null) {
  this.bzip2Writer.ReleaseCompressors();
      }
  }



  /// <summary>
  /// Opens the right source, then walks headers from offset 0. A header with type 'L' carries the
  /// long name of the following entry: its name is held in longName and replaces the next real
  /// entry's name rather than being listed. An empty stream starts with offset -1, so no headers
  /// are read.
  /// </summary>
  private  void ReadEntries()
  {
      long offset = 0L;
      string longName = null;
      cOw entry;

      // If kdu is set during decompression, the method returns before any entries are parsed.
      if (this.useGzip || this.useBzip2) {
  this.DecompressToTemp();
  if (this.kdu) {
      return;
  }
  this.archiveStream = new SeekableStream(this.tempArchivePath, "r");
      } else if (base.w != null) {
  this.archiveStream = new SeekableStream(base.w);
      } else {
  this.archiveStream = new SeekableStream(this.keg, "r");
      }
      this.tarEntries = new AssertionList();
      if (this.archiveStream.Y() == 0L) {
  offset = -1L;
      }
      while (offset != -1L) {
  entry = null;
  try {
      entry = this.ReadHeader(offset);
  } catch (As4Exception error) {
      this.j(error.t(), error.N(), this.tarEntries.Count, "");
  }
  // A failed header (error already reported through j) is retried once at the next 512-byte block;
  // a second failure, or an empty-name block as found in the end-of-archive zeros, ends the walk.
  if (entry == null) {
      offset = this.NextHeaderOffset(offset, 0L);
      if (offset != -1L) {
  try {
      entry = this.ReadHeader(offset);
  } catch (As4Exception retryError) {
      this.j(retryError.t(), retryError.N(), this.tarEntries.Count, "");
  }
      }
  }
  if (entry == null) {
      break;
  }
  if (entry.x) {
      longName = entry.E;
  } else {
      if (!StringHelper.qE(longName)) {
  entry.E = longName;
  longName = null;
      }
      this.tarEntries.Add((object)entry);
  }
  offset = this.NextHeaderOffset(offset, entry.V);
      }
      // Rebuilds n so that each base entry lines up with tarEntries by index. Times are converted
      // from header seconds to milliseconds before DosTimeConverter.E. The link targets and mode
      // bytes are copied across, and the value E returns after A(size) is passed to iN.
      this.n.Clear();
      for ( int index = 0 ; index < this.tarEntries.Count ; index++) {
  entry = (cOw) this.tarEntries[index];
  this.n.Add((cOe) new cOe());
  ((cOe) this.n.D(index)).G(DosTimeConverter.E(entry.K * 1000L));
  ((cOe) this.n[index]).x(this.F(entry.E));
  ((cOe) this.n[index]).ii(this.t(entry.E));
  ((cOe) this.n[index]).A(entry.V);
  ((cOe) this.n[index]).iN(((cOe) this.n[index]).E());
  ((cOe) this.n[index]).Y(0);
  ((cOe) this.n[index]).iQ(entry.w);
  ((cOe) this.n[index]).iG(entry.B);
  ((cOe) this.n[index]).iD(entry.lki);
      }
  }


  /// <summary>
  /// True when the four bytes at position are 128, 0, 0, 0, the base-256 marker written by
  /// EncodeBinarySize.
  /// </summary>
  private bool IsBinaryField(long position)
  {
      this.archiveStream.D(position);
      bool isBinary;
      if (this.archiveStream.t() == 128 && ((byte) this.archiveStream.t()) == 0 && ((byte) this.archiveStream.t()) == 0 && ((byte) this.archiveStream.t()) == 0) {
  isBinary = true;
      } else {
  isBinary = false;
      }
      return isBinary;
  }


  /// <summary>
  /// Reads eight bytes big-endian; callers pass the field start plus 4 to skip the marker bytes.
  /// </summary>
  private long ReadBinaryField(long position)
  {
      this.archiveStream.D(position);
      long value = 0L;
      for ( int index = 0 ; index < 8 ; index++) {
  value <<= 8;
  value |= this.archiveStream.t();
      }
      long result = value;
      return result;
  }


  /// <summary>
  /// Whether qE holds for kdt selects the StringHelper call used, and EncodeName makes the same
  /// choice, so names written and names read go through matching paths.
  /// </summary>
  private string DecodeName(byte[] bytes)
  {
      string name = StringHelper.qE(this.kdt) ? StringHelper.qu(bytes) : StringHelper.Nj(bytes, this.kdt);
      return name;
  }


  /// <summary>
  /// Leaves the name unchanged when no replacement is set. Otherwise "*" and each of \ / : ? " &lt;
  /// &gt; | is replaced; with "_", "a/b:c" becomes "a_b_c", which also flattens directory
  /// separators.
  /// </summary>
  private string ReplaceInvalidChars(string name)
  {
      string invalidChars;
      if (StringHelper.qE(this.GetInvalidCharReplacement())) {
  return name;
      }
      name = name.Replace("*", this.GetInvalidCharReplacement());
      invalidChars = "\\/:?\"<>|";
      for ( int index = 0 ; index < invalidChars.Length ; index++) {
  name = name.Replace(string.Concat((object)invalidChars[index]), this.GetInvalidCharReplacement());
      }
      string result = name;
      return result;
  }


  /// <summary>
  /// Parses one header at offset; entry.T is set to offset+512, where the data begins. It returns
  /// null when the name is empty, which is how ReadEntries detects the zero blocks at the end of an
  /// archive.
  /// </summary>
  private cOw ReadHeader(long offset)
  {
      long bytesRead;
      this.archiveStream.D(offset);
      cOw entry = new cOw();
      entry.T = offset + 512L;
      entry.E = this.ReplaceInvalidChars(this.ReadNullTerminatedString());
      if (!entry.E.Equals("")) {
  if (this.IsBinaryField(offset + 124L)) {
      entry.V = this.ReadBinaryField(offset + 124L + 4L);
  } else {
      entry.V = this.ReadOctalField(offset, 124L, 12);
  }
  if (this.IsBinaryField(offset + 136L)) {
      entry.K = this.ReadBinaryField(offset + 136L + 4L);
  } else {
      entry.K = this.ReadOctalField(offset, 136L, 12);
  }
  entry.d = this.ReadOctalField(offset, 148L, 8);
  // The type flag byte sits at 156; for links the reads that follow continue straight into the
  // link name at 157 and stop at the first NUL.
  this.archiveStream.D(offset + 156L);
  byte typeFlag = this.archiveStream.G();
  if (typeFlag == 50) {
      BufferUtils linkBuffer = new BufferUtils();
      while ((typeFlag = this.archiveStream.G()) > 0) {
  linkBuffer.A((int) typeFlag);
      }
      entry.B = this.DecodeName(linkBuffer.u());
  } else if (typeFlag == 49) {
      BufferUtils linkBuffer = new BufferUtils();
      while ((typeFlag = this.archiveStream.G()) > 0) {
  linkBuffer.A((int) typeFlag);
      }
      entry.lki = this.DecodeName(linkBuffer.u());
  } else {
      // ASCII '5' marks a directory and 'L' a long-name record; mode bytes are read only for these
      // non-link types.
      entry.j = typeFlag == 53;
      entry.x = typeFlag == 76;
      this.archiveStream.D(offset + 100L);
      if (this.archiveStream.i(entry.w, 0, 8) < 8) {
  throw new As4Exception(103, "Unable to read Tar headers.");
      }
      if (typeFlag == 76) {
  // A long-name record's size includes its NUL, so V-1 bytes are read. Sizes below 1, above int
  // range, or running past the end of the stream are rejected before the buffer is allocated.
  if (entry.V < 1L || entry.V - 1L > int.MaxValue || entry.V > this.archiveStream.Y() - entry.T) {
      throw new As4Exception(103, "Unable to read Tar headers.");
  }
  this.archiveStream.D(entry.T);
  byte[] longNameBytes = new byte[(int) entry.V - 1];
  bytesRead = this.archiveStream.i(longNameBytes);
  if (bytesRead > 0) {
      entry.E = this.DecodeName(longNameBytes);
  }
      }
  }
  return entry;
      }
      cOw none = null;
      return none;
  }



      /// <summary>
      /// Checks that the component is idle and that a caller stream or an existing file is given.
      /// It then reads all entries with kds set to 1 and releases the stream; on an IOException it
      /// clears n before reporting through k.
      /// </summary>
      public override  void OpenArchive()
  {
      this.kdu = false;
      if (this.C()) {
  this.u(125, "Component is busy.");}
      if ((base.w == null && this.keg.Equals(""))) {
  this.u(119, "A valid archive filename must be specified.");}
      if ((base.w == null && (!(new ExpiryParser(this.keg)).G()))) {
  this.u(119, "Archive does not exist. Please specify a valid archive filename.");}
      try {
  if (!(this.archiveStream == null)) {
      this.ReleaseStream();}
  this.kds = 1;
  this.kdu = false;
  this.ReadEntries();
  this.ReleaseStream();
      } catch (System.IO.IOException error) {
  this.n.Clear();
  this.i();
  this.k(error);
      }
  }


  /// <summary>
  /// Each named setting is read when setting.q() is true, returning the value as a string, or
  /// written otherwise, returning ""; names not listed here go to the base class.
  /// </summary>
  protected internal override  string ApplySetting(ConfigReader2 setting)
  {
      string result;
      if (setting.k("setfilepermissions")) {
  if (setting.q()) {
      result = this.GetFilePermissions() + "";
  } else {
      this.SetFilePermissions(setting.W());
      result = "";
  }
      } else if (setting.k("writetoprogressevent")) {
  if (setting.q()) {
      result = ((ArchiveCore) this).L() + "";
  } else {
      ((ArchiveCore) this).B(setting.W());
      result = "";
  }
      } else if (setting.k("extranullbytes")) {
  if (setting.q()) {
      result = this.extraNullBytes + "";
  } else {
      this.extraNullBytes = setting.E();
      result = "";
  }
      } else if (setting.k("UseBzip2Compression")) {
  if (setting.q()) {
      result = this.GetUseBzip2() + "";
  } else {
      this.SetUseBzip2(setting.W());
      result = "";
  }
      } else if (setting.k("BlockSize")) {
  if (setting.q()) {
      result = this.GetBlockSize() + "";
  } else {
      this.SetBlockSize(setting.E());
      result = "";
  }
      } else if (setting.k("TempPath")) {
  if (setting.q()) {
      result = this.GetTempPath() + "";
  } else {
      this.SetTempPath(setting.P());
      result = "";
  }
      } else if (setting.k("SymlinkAction")) {
  if (setting.q()) {
      result = this.GetSymlinkAction() + "";
  } else {
      this.SetSymlinkAction(setting.E());
      result = "";
  }
      } else if (setting.k("CompressionLevel")) {
  if (setting.q()) {
      result = ((ArchiveCore) this).u() + "";
  } else {
      this.VQa(setting.E());
      result = "";
  }
      } else if (setting.k("InvalidCharReplacement")) {
  if (setting.q()) {
      result = this.GetInvalidCharReplacement() + "";
  } else {
      this.SetInvalidCharReplacement(setting.P());
      result = "";
  }
      } else {
  result = base.ApplySetting(setting);
      }
      return result;
  }


  private  void ApplyPermissions( int index)
  {
      throw new As4Exception(131, "Tar permissions are not supported in .NET.");
  }


  /// <summary>
  /// Directories are created under keh; symlinks and hard links are reported through r and j
  /// instead of being written, with symlinkAction == 0 passed to r. File data is exposed as an
  /// EntryStream of V bytes starting at the entry's data offset T, and header seconds are turned
  /// into milliseconds.
  /// </summary>
  protected internal override  void ExtractEntry( int index)
  {
      cOw entry = (cOw) this.tarEntries[index];
      if (entry.j) {
  string directoryPath = this.keh + ((cOe) this.n[index]).G();
  ExpiryParser directory = new ExpiryParser(directoryPath);
  directory.SL();
  if (!directory.Su()) {
      this.u(113, "Failed to create necessary directories.");
  }
      } else if (entry.B.Length > 0) {
  this.r("The current file is a symlink, and extracting symlinked files is not supported on the current platform.", 134, index, entry.E, this.symlinkAction == 0);
      } else if (entry.lki.Length > 0) {
  this.j("The current file is a hardlink, and extracting hardlinked files is not supported on the current platform.", 135, index, entry.E);
      } else {
  CipherStream entryData = new EntryStream(this.archiveStream, entry.T, entry.V);
  this.B(((cOe) this.n[index]).G(), ((cOe) this.n[index]).W(), entryData, entry.K * 1000L, index, (CipherStream) null);
      }
      if (this.storeFilePermissions) {
  this.ApplyPermissions(index);
      }
  }




  protected internal override  void CloseResources()
  {
      if (!(this.archiveStream == null)) {
  this.ReleaseStream();}
      this.tarEntries = null;
  }


  /// <summary>
  /// Writes one entry of n to output. A link entry gets a header only, with size 0. For other
  /// entries the skip flag is built up and passed to j; the header is written, then the data, then
  /// zeros up to the next 512-byte boundary. For uncompressed archives, the raw bytes also go to q
  /// when kee is set.
  /// </summary>
  private  void WriteEntry( int index, CipherStream output)
  {
      cOe fileEntry = (cOe) this.n[index];
      string localPath = fileEntry.G();
      cOw header = new cOw();
      header.E = this.F(fileEntry.W());
      // An entry counts as regular only when SE and So are both empty.
      bool isRegularEntry = fileEntry.SE().Equals("") && fileEntry.So().Equals("");
      if (!isRegularEntry) {
  header.V = 0L;
  header.K = ArrayCopier.r();
  header.B = fileEntry.SE();
  header.lki = fileEntry.So();
  byte[] linkHeader = this.CreateHeader(header);
  if (output != null) {
      output.VOw(linkHeader);
  }
  if (this.kee) {
      this.q(linkHeader, linkHeader.Length, this.keg, this.kef);
  }
  return;
      }
      bool[] skip = new bool[1];
      skip[0] = this.u(localPath, index);
      // Entries that Qs rejects (reported as a relative path outside the root) are always skipped,
      // whatever u returned.
      if (!this.Qs(index)) {
  skip[0] = true;
  this.r("File has relative path outside the root folder.", 136, index, ((FileEntry2) this.n[index]).W(), true);
      }
      this.j(index, skip);
      if (skip[0]) {
  return;
      }
      ExpiryParser file = new ExpiryParser(localPath);
      CipherStream source = fileEntry.SG();
      byte[] mode = fileEntry.SP();
      if (mode != null) {
  header.w = mode;
      }
      // Size and time come from one of three sources: a directory (size 0, flagged as a
      // directory), a supplied stream (VKV for the length, entry time through DosTimeConverter),
      // or the file on disk.
      if (file.Su()) {
  header.V = 0L;
  header.N();
  header.j = true;
  header.K = file.L();
      } else if (source != null) {
  header.V = source.VKV();
  header.K = DosTimeConverter.h(fileEntry.P());
      } else {
  header.V = file.q();
  header.K = file.L();
      }
      // Negative times are clamped to 0 so that FormatOctalField never sees a negative value.
      if (header.K < 0L) {
  header.K = 0L;
      }
      fileEntry.A(header.V);
      fileEntry.iN(header.V);
      if (source == null && !file.G()) {
  throw new As4Exception(111, "File not found: " + localPath);
      }
      byte[] fileHeader = this.CreateHeader(header);
      if (output != null) {
  output.VOw(fileHeader);
      }
      if (!this.useGzip && !this.useBzip2 && this.kee) {
  this.q(fileHeader, fileHeader.Length, this.keg, this.kef);
      }
      if (file.Su()) {
  return;
      }
      byte[] buffer = new byte[ArchiveCore.keb];
      int bytesRead = 0;
      if (source == null) {
  source = new FileReaderStream(localPath);
      }
      int padding = 0;
      long total = 0L;
      // Reading stops at end of source or when kdu is set. When kee is false, q gets null with the
      // running count, so progress is still reported.
      while ((bytesRead = source.pU(buffer, 0, ArchiveCore.keb)) != -1 && !this.kdu) {
  this.kef = this.kef + bytesRead;
  if (!this.kee) {
      this.q((byte[]) null, 0, this.keg, this.kef);
  } else if (!this.useGzip && !this.useBzip2) {
      this.q(buffer, bytesRead, this.keg, this.kef);
  }
  if (output != null) {
      output.pp(buffer, 0, bytesRead);
  }
  // The padding is taken from the total written so far. A padding of 512 means the data is
  // already aligned, so that case is treated as 0 below.
  total += bytesRead;
  padding = (int) (512L - total % 512L);
  this.VVl(0);
      }
      source.VKd();
      // Padding comes from the bytes written: 1000 bytes gives 512 - 488 = 24 zeros, and 1024
      // gives 512, which is turned into 0. An empty source never enters the loop, so padding stays
      // 0.
      if (padding == 512) {
  padding = 0;
      }
      byte[] zeroes = new byte[padding];
      for ( int position = 0 ; position < padding ; position++) {
  zeroes[position] = 0;
      }
      if (output != null) {
  output.VOw(zeroes);
      }
      if (!this.useGzip && !this.useBzip2 && this.kee) {
  this.q(zeroes, padding, this.keg, this.kef);
      }
      ((ArchiveCore) this).s(index);
  }


  /// <summary>
  /// Derives the inner tar name for the gzip header: "a.tar.gz" gives "a.tar", "a.tgz" gives
  /// "a.tar", any other name gets ".temp.tar" appended, and an empty name gives "temp.tar". Dk is
  /// applied to the name first.
  /// </summary>
  private string GetTarNameForGzip(string archiveName)
  {
      string tarName;
      if (archiveName.Equals("")) {
  tarName = "temp.tar";
      } else {
  archiveName = this.Dk(archiveName);
  if (archiveName.EndsWith(".tar.gz", StringComparison.Ordinal)) {
      tarName = StringHelper.Lw(archiveName, 0, archiveName.Length - 3);
  } else if (archiveName.EndsWith(".tgz", StringComparison.Ordinal)) {
      tarName = StringHelper.Lw(archiveName, 0, archiveName.Length - 4) + ".tar";
  } else {
      tarName = archiveName + ".temp.tar";
  }
      }
      return tarName;
  }


  /// <summary>
  /// Works only on uncompressed archives. It copies the header and data of every entry it keeps
  /// into a temporary file, skips the bytes of entries it removes, then replaces the archive file
  /// with the temporary one and reopens it.
  /// </summary>
  public  void DeleteEntries( string pattern)
  {
      if (this.C()) {
  this.u(125, "Component is busy.");
      }
      if (this.useGzip) {
  this.u(122, ".tar.gz files cannot be deleted from.");
      }
      if (this.useBzip2) {
  this.u(122, ".bz2 files cannot be deleted from.");
      }
      try {
  this.kdu = false;
  this.OpenArchive();
  this.ReopenArchive();
  this.kds = 2;
  ExpiryParser tempFile = ExpiryParser.k("ipwz", "tmp");
  CertFileWriter output = new CertFileWriter(tempFile);
  this.archiveStream.D(0L);
  byte[] buffer = new byte[1024];
  for ( int index = 0 ; index < this.n.Count ; index++) {
      long entryLength;
      // Entry lengths are measured between header starts (T minus 512). For the last entry, the
      // length runs from its header to the end of the stream, so the trailing zero blocks are
      // copied with it.
      if (index == this.tarEntries.Count - 1) {
  entryLength = this.archiveStream.Y() - ((cOw) this.tarEntries[index]).T + 512L;
      } else {
  entryLength = ((cOw) this.tarEntries[index + 1]).T - ((cOw) this.tarEntries[index]).T;
      }
      string entryName = ((cOe) this.n[index]).W();
      // An entry is removed when its name matches pattern and does not match V.
      bool remove = this.E(entryName, pattern, false) && !this.E(entryName, this.V, false);
      if (remove) {
  this.archiveStream.N((int) entryLength);
      } else {
  int remaining = (int) entryLength;
  while (remaining > 0 && !this.kdu) {
      int chunk = remaining < 1024 ? remaining : 1024;
      this.archiveStream.i(buffer, 0, chunk);
      output.pp(buffer, 0, chunk);
      remaining -= chunk;
      this.VVl(0);
  }
  // On cancel, the partial temporary file is deleted and the archive is left as it was, with kds
  // back to 1.
  if (this.kdu) {
      output.VKd();
      tempFile.h();
      this.kdu = false;
      this.kds = 1;
      return;
  }
      }
  }
  // The output is closed and the source released before the original is deleted and replaced by
  // the temporary file through M.
  output.VKd();
  this.ReleaseStream();
  new ExpiryParser(this.keg).h();
  tempFile.M(new ExpiryParser(this.keg));
  this.archiveStream = new SeekableStream(this.keg, "r");
  this.kds = 1;
  this.OpenArchive();
      } catch (System.IO.IOException error) {
  this.k(error);
      }
  }


  /// <summary>
  /// Appends one file to an uncompressed archive on disk. The archive is reread first if it is
  /// stale. The new header is written over the archive's trailing zeros, followed by the data,
  /// padding and extraNullBytes zeros, and the archive is then reread.
  /// </summary>
  public  void AppendFile( string path,  string entryName)
  {
      if (this.C()) {
  this.u(125, "Component is busy.");
      }
      if (this.useGzip) {
  this.u(121, ".tar.gz files cannot be appended to.");
      }
      if (this.useBzip2) {
  this.u(121, ".bz2 files cannot be appended to.");
      }
      this.kdu = false;
      try {
  try {
      this.kef = 0L;
      this.K = new ExpiryParser(path).q();
      // A reread is needed when the last operation was not a read or the file's timestamp changed
      // since PrepareArchive.
      if (this.kds != 1 || this.IsArchiveModified()) {
  this.OpenArchive();
      }
      this.kds = 2;
      this.archiveStream = new SeekableStream(this.keg, "rw");
      cOw header = new cOw();
      header.E = entryName;
      ExpiryParser file = new ExpiryParser(path);
      header.K = file.L();
      if (header.K < 0L) {
  header.K = 0L;
      }
      if (this.QB(path)) {
  header.V = 0L;
      } else {
  header.V = file.q();
      }
      if (!new ExpiryParser(path).G()) {
  throw new As4Exception(111, "File not found: " + path);
      }
      byte[] headerBytes = this.CreateHeader(header);
      // Scans backward to the last nonzero byte and places the new header at the next 512-byte
      // boundary, so trailing zero blocks get overwritten. For example, a last nonzero byte at
      // 1500 gives 1500/512 = 2, +1, ×512 = 1536; an all-zero file gives 0.
      long position = this.archiveStream.Y();
      while (--position >= 0L) {
  this.archiveStream.D(position);
  byte value = this.archiveStream.G();
  if (value != 0) {
      break;
  }
      }
      position = position < 0L ? 0L : (position / 512L + 1L) * 512L;
      this.archiveStream.Y(position);
      this.archiveStream.D(position);
      this.archiveStream.t(headerBytes);
      if (this.kee) {
  this.q(headerBytes, headerBytes.Length, this.keg, this.kef);
      }
      if (this.QB(path)) {
  return;
      }
      FileReaderStream source = new FileReaderStream(path);
      byte[] buffer = new byte[ArchiveCore.keb];
      int bytesRead = 0;
      while ((bytesRead = source.pU(buffer, 0, ArchiveCore.keb)) != -1 && !this.kdu) {
  this.kef += bytesRead;
  if (this.kee) {
      this.q(buffer, bytesRead, this.keg, this.kef);
  } else {
      this.q((byte[]) null, 0, this.keg, this.kef);
  }
  this.archiveStream.N(buffer, 0, bytesRead);
  this.VVl(0);
      }
      source.VKd();
      // On cancel, position is passed back to Y, the point where the header was written.
      if (this.kdu) {
  this.archiveStream.Y(position);
  this.ReleaseStream();
  this.kds = 0;
  return;
      }
      // Padding is based on the file's size from q. For example, 700 bytes gives 512 - 188 = 324
      // zeros, and exact multiples of 512 get none.
      int padding = (int) (512L - file.q() % 512L);
      if (padding == 512) {
  padding = 0;
      }
      byte[] trailer = new byte[padding + this.extraNullBytes];
      for ( int index = 0 ; index < padding + this.extraNullBytes ; index++) {
  trailer[index] = 0;
      }
      this.archiveStream.t(trailer);
      if (this.kee) {
  this.q(trailer, padding, this.keg, this.kef);
      }
      this.ReleaseStream();
      this.kds = 0;
      this.OpenArchive();
  } catch (System.IO.IOException error) {
      this.k(error);
  }
      } finally {
  if (this.kds != 1) {
      this.kds = 0;
  }
      }
  }


      /// <summary>
      /// Writes every entry whose S flag is set into the target (the caller stream c, or a new file
      /// at keg), wrapped in a gzip or bzip2 writer when enabled, then appends extraNullBytes
      /// zeros. If kdu is set afterwards, the archive file is deleted and Vnf is called.
      /// </summary>
      public override  void SaveArchive()
      {
  if (this.C()) {
      this.u(125, "Component is busy.");}
  CipherStream output = null;
  try {
      if (!this.Vny()) {
  return;
      }
      this.kds = 2;
      // The caller stream c wins over the file name; with neither, output is null and WriteEntry
      // only reports progress.
      CipherStream target = (!(this.c == null)) ? this.c : ((!this.keg.Equals("")) ? (new CertFileWriter(this.keg)) : null);
      if (this.useGzip) {
  output = new ciD(target, this.kdt, (IArchiveCallbacks) (this.kee ? this : null));
  ((ciD) output).t(this.GetTarNameForGzip(this.keg));
  ((cgD) (ciD) output).i(((ArchiveCore) this).u());
  ((ciD) output).G(((!(this.c != null)) || (this.kdw)));
      } else if (this.useBzip2) {
  output = new cgl(target, this.blockSize, this.kee ? this : null);
  ((cgl) output).G(((!(this.c != null)) || (this.kdw)));
      } else {
  output = target;
      }
      for ( int index = 0 ; index < this.n.Count ; index++) {
  if (this.S[index] && (!this.kdu)) {
      this.WriteEntry(index, output);}
      }
      if (this.extraNullBytes > 0) {
  byte[] zeroes = new byte[this.extraNullBytes];
  for ( int position = 0 ; position < this.extraNullBytes ; position++) {
      zeroes[position] = (byte) 0;
  }
  if (output != null) {
      output.pp(zeroes, 0, this.extraNullBytes);
  }
  if (!this.useGzip && !this.useBzip2 && this.kee) {
      this.q(zeroes, this.extraNullBytes, this.z(), this.kef);
  }
      }
      // A caller-supplied stream is closed only when it was wrapped for compression or kdw is set;
      // file and compressed outputs are always closed.
      if ((this.useGzip || this.useBzip2 || (this.c == null) || (this.kdw)) && output != null) {
  output.VKd();}
  } catch (System.Exception error) {
      try {
  if ((this.useGzip || this.useBzip2 || (this.c == null) || (this.kdw)) && output != null) {
      output.VKd();}
      } catch (System.Exception) {
      }
      this.k(error);
  } finally {
      this.kds = 0;
  }
  if (this.kdu) {
      try {
  (new ExpiryParser(this.keg)).h();
      } catch (System.Exception) {
      }
      this.Vnf();
  }
  }


  /// <summary>
  /// Forwards progress to T when present, then calls VVl(0). An As4Exception from VVl is stored in
  /// deferredException instead of being thrown; DecompressToTemp throws it afterwards.
  /// OnBytesReported below works the same way.
  /// </summary>
  public  void OnBytesProcessed( long bytesProcessed,  int percentDone)
  {
      if (this.T != null) {
  this.T.gT(null, "", bytesProcessed, percentDone);}
      try {
  this.VVl(0);
      } catch (As4Exception error) {
  this.deferredException = error;
      }
  }


  public  void OnBytesReported( long bytesProcessed,  int percentDone)
  {
      if (this.T != null) {
  this.T.gT(null, "", bytesProcessed, percentDone);}
      try {
  this.VVl(0);
      } catch (As4Exception error) {
  this.deferredException = error;
      }
  }


  /// <summary>
  /// Creates the file in the default temporary location when no temp path is set, otherwise inside
  /// that directory, and registers it so that CleanUpTempFiles deletes it.
  /// </summary>
  private ExpiryParser CreateTempFile(string prefix,  string suffix)
  {
      ExpiryParser tempFile = null;
      if (StringHelper.qE(this.GetTempPath())) {
  tempFile = ExpiryParser.k(prefix, suffix);
      } else {
  ExpiryParser directory = new ExpiryParser(this.GetTempPath());
  tempFile = ExpiryParser.M(prefix, suffix, directory);
      }
      this.tempFiles.Add((object)tempFile);
      ExpiryParser result = tempFile;
      return result;
  }

  }

}
