/*
 * Reads and writes tar archives built from 512-byte ustar headers, with optional gzip or bzip2
 * wrapping. Writing runs through Execute, which wraps the output in a compressor when one is
 * selected. It then has WriteEntry emit each entry's header from BuildHeader, followed by the data
 * and zero padding, and ends with a block of trailing zeros. Reading runs through Prepare and
 * ReadArchive: compressed input is first expanded into a temporary file, then ReadHeader and
 * NextHeaderOffset walk the header blocks and the results are copied into base.Entries.
 * ProcessEntry later extracts entries from the shared reader, whose open and closed state Finish,
 * Initialize and GetAttributeString track between them.
 */
using System;
using System.Collections;
using System.IO;

namespace ConnectionProperties {

internal class TarArchive : ExtractorBase, IArchiveWriter, IArchiveReader, IArchiveSettings {
  internal ArchiveStream reader;
  internal NodeList entries;
  /// <summary>
  /// Passed on as the last argument of V, compared with 0, when a symlink entry is met during
  /// extraction; the constructor sets it to 0.
  /// </summary>
  private int symlinkAction;
  private bool useGzip = false;
  private bool useBzip2 = false;
  private int blockSize = 9;
  /// <summary>
  /// Set by Finish when gzip or bzip2 is on, so that Initialize keeps using the current reader on
  /// the temporary tar instead of reopening it.
  /// </summary>
  private bool compressedPending = false;
  private bool setFilePermissions = false;
  private string invalidCharReplacement = "";
  internal string tempArchivePath = "";
  private string tempPath = "";
  private bool readerClosed = false;
  /// <summary>
  /// Length recorded by Finish for an uncompressed file archive; Initialize rereads the archive
  /// when the file's current C() value no longer matches it, and GetAttributeString sets it back to
  /// 0.
  /// </summary>
  private long archiveLength = 0;
  /// <summary>
  /// Number of zero bytes Execute appends after the last entry; the default 1024 equals two empty
  /// 512-byte blocks, and a value of 0 or less appends nothing.
  /// </summary>
  private int extraNullBytes = 1024;
  private ArrayList tempFiles = new ArrayList();
  /// <summary>
  /// Filled by ReportProgress or ReportCompletion when nO throws, and rethrown by DecompressToTemp
  /// once decompression returns.
  /// </summary>
  internal EdiException pendingException = null;
  internal GzipWriter gzipWriter = null;
  internal BzipWriter bzipWriter = null;

  public TarArchive(object listener, object owner)
    : base(owner) {
    // The listener is kept in jeh only when it implements IProgressListener; any other object is
    // ignored.
    if (listener is IProgressListener) {
      jeh = (IProgressListener) listener;
    }
    jed = true;
    symlinkAction = 0;
  }

  /// <summary>
  /// Any exception from Extract("") is swallowed so that u() is still called on every temporary
  /// file made by CreateTempFile, and the list is then cleared.
  /// </summary>
  public override void Dispose(bool disposing) {
    try {
      Extract("");
    }
    catch (Exception) {
    }
    foreach (FileLocator file in tempFiles) {
      file.u();
    }
    tempFiles.Clear();
  }

  public void WriteBytes(byte[] data, int offset, int count) {
    // N is handed only an array and a count, so a nonzero offset is handled by first copying the
    // requested range into a new array that starts at index 0.
    if (offset != 0) {
      byte[] slice = new byte[count];
      Array.Copy(data, offset, slice, 0, count);
      data = slice;
    }
    this.N(data, count, jen, jel);
  }

  /// <summary>
  /// Reads at most 100 bytes, the size of the tar name field, stopping at the first value that is
  /// not positive; a value of -1 means the data ended before any terminator and raises an
  /// IOException.
  /// </summary>
  private string ReadNullTerminatedString() {
    ByteBuffer2 buffer = new ByteBuffer2();
    int value = 0;
    int count = 0;
    while (count < 100 && (value = reader.D()) > 0) {
      buffer.j((byte) (value & 0xFF));
      count++;
    }
    if (value == -1) {
      throw new IOException("Expected null character not found.");
    }
    return DecodeName(buffer.X());
  }

  /// <summary>
  /// Header numbers are ASCII octal: bytes '0' to '7' (48 to 55) are accumulated, while spaces and
  /// NULs are skipped wherever they appear. For example, "0000644 " gives 6*64 + 4*8 + 4 = 420. Any
  /// other byte throws code 103 with the entry's start and the field offset.
  /// </summary>
  private long ParseOctal(long start, long offset, int length) {
    long result = 0;
    reader.D(start + offset);
    for (int i = 0; i < length; i++) {
      byte digit = (byte) reader.D();
      if (digit >= 48 && digit <= 55) {
        result = result * 8 + (digit - 48);
      }
      else if (digit != 0x20 && digit != 0) {
        throw new EdiException(103, "A numeric field in the header contains non-numeric data. The file entry starts at pos:" + start + ", off=" + offset);
      }
    }
    return result;
  }

  /// <summary>
  /// Builds digits by repeated division by 8, prepending each remainder; for example, 420 gives 4,
  /// then 4, then 6, so the result is "644".
  /// </summary>
  private string ToOctalString(long value) {
    if (value == 0) {
      return "0";
    }
    string result = "";
    while (value != 0) {
      long quotient = value / 8;
      result = string.Concat(value - quotient * 8, result);
      value = quotient;
    }
    return result;
  }

  /// <summary>
  /// An entry takes one 512-byte header plus its data rounded up to whole blocks. For example,
  /// position 0 with size 700 gives end 1212, remainder 188 and a next header at 1536. A result not
  /// below reader.m() is returned as -1, which ends the loop in ReadArchive.
  /// </summary>
  private long NextHeaderOffset(long position, long size) {
    long end = position + 512 + size;
    long remainder = end % 512;
    long next = remainder == 0 ? end : end + (512 - remainder);
    return next < reader.m() ? next : -1;
  }

  /// <summary>
  /// Produces a field of spaces with '0' two bytes before the end and a NUL at the end; for length
  /// 8 this is five spaces, '0', space, NUL, so uid and gid are written as zero.
  /// </summary>
  private byte[] BuildIdField(int length) {
    byte[] field = new byte[length];
    for (int i = 0; i < length; i++) {
      field[i] = 0x20;
    }
    field[length - 3] = 0x30;
    field[length - 1] = 0;
    return field;
  }

  /// <summary>
  /// Right-aligns the octal digits in a space-filled field and keeps the final byte a space. For
  /// example, 8 in a 12-byte field puts "10" at bytes 9 and 10. Values needing more than length-1
  /// digits throw.
  /// </summary>
  private byte[] ToOctalField(long value, int length) {
    byte[] field = new byte[length];
    for (int i = 0; i < length - 1; i++) {
      field[i] = 0x20;
    }
    field[length - 1] = 0x20;
    string octal = ToOctalString(value);
    if (octal.Length > length - 1) {
      throw new IOException("Value too large");
    }
    ArrayUtil.xL(StringUtil.kI(octal), 0, field, length - 1 - octal.Length, octal.Length);
    return field;
  }

  /// <summary>
  /// Writes the checksum in the standard layout: up to six octal digits ending at byte 5, a NUL at
  /// byte 6 and a space at byte 7.
  /// </summary>
  private byte[] ToChecksumField(long value) {
    byte[] field = new byte[8];
    for (int i = 0; i < 8; i++) {
      field[i] = 0x20;
    }
    field[6] = 0;
    string octal = ToOctalString(value);
    if (octal.Length > 6) {
      throw new IOException("Checksum too large");
    }
    ArrayUtil.xL(StringUtil.kI(octal), 0, field, 6 - octal.Length, octal.Length);
    return field;
  }

  /// <summary>
  /// Called while the checksum field at 148 is still all zeros, so the added 256 (eight spaces of
  /// 32) makes the sum match the tar rule that counts the checksum field as spaces.
  /// </summary>
  internal long ComputeChecksum(byte[] header) {
    long sum = 0;
    for (int i = 0; i < header.Length; i++) {
      sum += header[i];
    }
    return sum + 256;
  }

  /// <summary>
  /// Base-256 form for values too large for 11 octal digits: 0x80 marks the field, three zero bytes
  /// follow, and bytes 4 to 11 hold the value big-endian; IsBinaryField and ReadInt64 read the same
  /// layout.
  /// </summary>
  private byte[] ToBinaryField(long value) {
    byte[] field = new byte[12];
    field[0] = 0x80;
    field[1] = 0;
    field[2] = 0;
    field[3] = 0;
    for (int i = 0; i < 8; i++) {
      field[11 - i] = (byte) (value & 0xFF);
      value >>= 8;
    }
    return field;
  }

  /// <summary>
  /// Uses the same choice on x as DecodeName, so names written here decode back the same way when
  /// read.
  /// </summary>
  private byte[] EncodeName(string name) {
    return StringUtil.Gp(x) ? StringUtil.kI(name) : StringUtil.At(name, x);
  }

  /// <summary>
  /// Fills a zeroed 512-byte ustar header: name at 0, mode at 100, ids at 108 and 116, size at 124,
  /// time at 136, checksum at 148, type at 156 and link name at 157. The name limit of 99 leaves
  /// the 100-byte field room for a terminating NUL.
  /// </summary>
  private byte[] BuildHeader(FileEntryInfo info) {
    byte[] header = new byte[512];
    for (int i = 0; i < 512; i++) {
      header[i] = 0;
    }
    byte[] name = EncodeName(info.EntryName);
    if (name.Length > 99) {
      Q(103, "Compressed name of file is too long for tar header.");
    }
    ArrayUtil.xL(name, 0, header, 0, name.Length);
    ArrayUtil.xL(info.Permissions, 0, header, 100, 8);
    ArrayUtil.xL(BuildIdField(8), 0, header, 108, 8);
    ArrayUtil.xL(BuildIdField(8), 0, header, 116, 8);
    // 0x200000000 is 8 to the power 11, the first value that does not fit in 11 octal digits, so
    // larger sizes switch to the binary form.
    if (info.Size < 0x200000000) {
      ArrayUtil.xL(ToOctalField(info.Size, 12), 0, header, 124, 12);
    }
    else {
      ArrayUtil.xL(ToBinaryField(info.Size), 0, header, 124, 12);
    }
    // Offset holds the time in milliseconds here, and the header stores whole seconds.
    long seconds = info.Offset / 1000;
    if (seconds < 0x200000000) {
      ArrayUtil.xL(ToOctalField(seconds, 12), 0, header, 136, 12);
    }
    else {
      ArrayUtil.xL(ToBinaryField(seconds), 0, header, 136, 12);
    }
    // Comment is written as a symlink target (type '2') and Title as a hardlink target (type '1');
    // if Comment is set, Title is ignored, and a directory gets type '5' only when neither is set.
    if (!info.Comment.Equals("")) {
      header[156] = 0x32;
      byte[] symlink = EncodeName(info.Comment);
      if (symlink.Length > 99) {
        Q(103, "SymLink name of file is too long for tar header.");
      }
      ArrayUtil.xL(symlink, 0, header, 157, symlink.Length);
    }
    else if (!info.Title.Equals("")) {
      header[156] = 0x31;
      byte[] hardlink = EncodeName(info.Title);
      if (hardlink.Length > 99) {
        Q(103, "HardLink name of file is too long for tar header.");
      }
      ArrayUtil.xL(hardlink, 0, header, 157, hardlink.Length);
    }
    else if (info.IsDirectory) {
      header[156] = 0x35;
    }
    // The checksum must be computed last, after every other field is in place, because it covers
    // the whole header.
    long checksum = ComputeChecksum(header);
    ArrayUtil.xL(ToChecksumField(checksum), 0, header, 148, 8);
    return header;
  }

  public override NodeList GetEntries() {
    return base.Entries;
  }

  /// <summary>
  /// Compressed archives keep their reader open on the temporary tar. For a plain file archive, the
  /// reader is closed with Q() and the archive's C() value is recorded for Initialize to compare
  /// later.
  /// </summary>
  protected internal override void Finish() {
    if (useGzip || useBzip2) {
      compressedPending = true;
    }
    else if (Y == null) {
      reader.Q();
      readerClosed = true;
      archiveLength = new FileLocator(jen).C();
    }
  }

  /// <summary>
  /// When Finish already closed the reader, only the flag is cleared. Otherwise Q() is called on
  /// the reader here and any pending compressed state is dropped. In both cases archiveLength is
  /// reset.
  /// </summary>
  protected internal void GetAttributeString() {
    if (readerClosed && !compressedPending) {
      readerClosed = false;
    }
    else {
      reader.Q();
      compressedPending = false;
    }
    archiveLength = 0;
  }

  /// <summary>
  /// Reuses the reader when Finish left a compressed reader pending, and calls D(0) on it for a
  /// plain stream source. Otherwise a new reader is opened on the temporary tar or on jen. When jeb
  /// is not 1 and the recorded length differs, the archive is read again, and the reader is closed
  /// with Q() before any IOException is rethrown.
  /// </summary>
  protected internal override void Initialize() {
    readerClosed = false;
    if (compressedPending) {
      return;
    }
    if (!useGzip && !useBzip2 && Y != null) {
      reader.D(0);
    }
    else {
      FileLocator file = new FileLocator(useGzip || useBzip2 ? tempArchivePath : jen);
      reader = new ArchiveStream(file, "r");
      if (jeb != 1 && archiveLength != file.C()) {
        try {
          reader.Q();
          ReadArchive();
        }
        catch (IOException ex) {
          reader.Q();
          throw ex;
        }
      }
    }
  }

  /// <summary>
  /// Stores the value in useGzip, so passing true selects gzip output and gzip input.
  /// </summary>
  public void SetCompressionDisabled(bool value) {
    if (((ArchiveBase) this).G()) {
      Q(125, "Component is busy.");
    }
    useGzip = value;
  }

  public bool IsOverwrite() {
    return useBzip2;
  }

  public void SetUseBzip2(bool value) {
    if (((ArchiveBase) this).G()) {
      Q(125, "Component is busy.");
    }
    useBzip2 = value;
  }

  public int GetMessage() {
    return blockSize;
  }

  public void SetBlockSize(int value) {
    if (((ArchiveBase) this).G()) {
      Q(125, "Component is busy.");
    }
    blockSize = value;
  }

  public bool ComputeSizes() {
    return setFilePermissions;
  }

  /// <summary>
  /// Only false is accepted: true throws code 131 before the field changes, so setFilePermissions
  /// stays false.
  /// </summary>
  public void SetFilePermissions(bool value) {
    if (value) {
      throw new EdiException(131, "Tar permissions not supported in .NET.");
    }
    setFilePermissions = value;
  }

  public string IsCaseInsensitiveOs() {
    return invalidCharReplacement;
  }

  public void SetInvalidCharReplacement(string value) {
    invalidCharReplacement = value;
  }

  /// <summary>
  /// Link entries get a header alone, with size 0 and the current value of ArrayUtil.a() as their
  /// time. Regular entries go through VerifyEntry and IsNameSafe, and H receives the skip flag in
  /// an array so that it can change it. An entry still flagged is not written.
  /// </summary>
  private void WriteEntry(int index, ByteStream output) {
    DefaultSettings settings = (DefaultSettings) base.Entries[index];
    string sourcePath = settings.t();
    FileEntryInfo info = new FileEntryInfo();
    info.EntryName = k(settings.r());
    bool isRegular = settings.Qm().Equals("") && settings.V().Equals("");
    if (!isRegular) {
      info.Size = 0;
      info.Offset = ArrayUtil.a();
      info.Comment = settings.Qm();
      info.Title = settings.V();
      byte[] linkHeader = BuildHeader(info);
      if (output != null) {
        output.hY(linkHeader);
      }
      if (h) {
        this.N(linkHeader, linkHeader.Length, jen, jel);
      }
      return;
    }
    bool[] skip = new bool[] { VerifyEntry(sourcePath, index) };
    if (!base.IsNameSafe(index)) {
      skip[0] = true;
      V("File has relative path outside the root folder.", 0x88, index, ((ArchiveEntry) base.Entries[index]).r(), true);
    }
    this.H(index, skip);
    if (skip[0]) {
      return;
    }
    FileLocator file = new FileLocator(sourcePath);
    ByteStream input = settings.QF();
    byte[] permissions = settings.QY();
    if (permissions != null) {
      info.Permissions = permissions;
    }
    // A directory is written with size 0, added execute bits and type '5', and no data follows its
    // header.
    if (file.D()) {
      info.Size = 0;
      info.AddExecuteBits();
      info.IsDirectory = true;
      info.Offset = file.C();
    }
    else if (input != null) {
      info.Size = input.Zs();
      info.Offset = DateTimeConverter.a(settings.F());
    }
    else {
      info.Size = file.N();
      info.Offset = file.C();
    }
    // Negative times are clamped to 0 because ToOctalString produces no digits that fit a tar
    // field for negative values.
    if (info.Offset < 0) {
      info.Offset = 0;
    }
    settings.r(info.Size);
    settings.F(info.Size);
    if (input == null && !file.o()) {
      throw new EdiException(111, "File not found: " + sourcePath);
    }
    byte[] header = BuildHeader(info);
    if (output != null) {
      output.hY(header);
    }
    // With compression on, header and data bytes are not sent to N; only the running count jel is
    // updated for data.
    if (!useGzip && !useBzip2 && h) {
      this.N(header, header.Length, jen, jel);
    }
    if (file.D()) {
      return;
    }
    byte[] buffer = new byte[ArchiveBase.jeg];
    int count = 0;
    if (input == null) {
      input = new FileInputSource(sourcePath);
    }
    int padding = 0;
    long total = 0;
    // The loop also stops once jec becomes true. The padding is recomputed after every chunk so
    // that the last value pads the total to a 512-byte boundary. For example, a total of 700 gives
    // 324 bytes of padding.
    while ((count = input.MU(buffer, 0, ArchiveBase.jeg)) != -1 && !jec) {
      jel = jel + count;
      if (!h) {
        this.N((byte[]) null, 0, jen, jel);
      }
      else if (!useGzip && !useBzip2) {
        this.N(buffer, count, jen, jel);
      }
      if (output != null) {
        output.MA(buffer, 0, count);
      }
      total += count;
      padding = (int) (512 - total % 512);
      nO(0);
    }
    input.ZL();
    // A total that is already a multiple of 512 yields 512 here, which is turned into no padding;
    // an empty file never enters the loop and keeps 0.
    if (padding == 512) {
      padding = 0;
    }
    byte[] zeros = new byte[padding];
    for (int i = 0; i < padding; i++) {
      zeros[i] = 0;
    }
    if (output != null) {
      output.hY(zeros);
    }
    if (!useGzip && !useBzip2 && h) {
      this.N(zeros, padding, jen, jel);
    }
    e(index);
  }

  /// <summary>
  /// Applied to the result of D(name): "x.tar.gz" becomes "x.tar", "x.tgz" becomes "x.tar", other
  /// names get ".temp.tar" appended, and an empty name gives "temp.tar".
  /// </summary>
  private string GetTempTarName(string name) {
    if (name.Equals("")) {
      return "temp.tar";
    }
    name = D(name);
    if (name.EndsWith(".tar.gz", StringComparison.Ordinal)) {
      return StringUtil.k(name, 0, name.Length - 3);
    }
    if (name.EndsWith(".tgz", StringComparison.Ordinal)) {
      return StringUtil.k(name, 0, name.Length - 4) + ".tar";
    }
    return name + ".temp.tar";
  }

  public override void Execute() {
    ByteStream output = null;
    ByteStream target;
    if (((ArchiveBase) this).G()) {
      Q(125, "Component is busy.");
    }
    try {
      try {
        if (!Validate()) {
          return;
        }
        // jeb is 2 while writing, 1 while Prepare reads, and goes back to 0 in the finally block.
        jeb = 2;
        if (((ArchiveBase) this).O != null) {
          target = ((ArchiveBase) this).O;
        }
        else {
          target = !jen.Equals("") ? new FileOutputStream(jen) : null;
        }
        // The compressor wraps the target, so every entry and the trailer pass through it. For
        // gzip, the inner tar name and the value reported by the CompressionLevel property are set
        // first.
        if (useGzip) {
          GzipEntryWriter gzipOutput = new GzipEntryWriter(target, x, h ? this : null);
          output = gzipOutput;
          gzipOutput.u(GetTempTarName(jen));
          gzipOutput.u(a());
          gzipOutput.t(((ArchiveBase) this).O != null ? this.A : true);
        }
        else if (useBzip2) {
          BzipEntryWriter bzipOutput = new BzipEntryWriter(target, blockSize, h ? this : null);
          output = bzipOutput;
          bzipOutput.t(((ArchiveBase) this).O != null ? this.A : true);
        }
        else {
          output = target;
        }
        for (int i = 0; i < base.Entries.Count; i++) {
          // Only entries whose Skipped flag is true are written, and writing stops once jec is
          // set.
          if (this.Skipped[i] && !jec) {
            WriteEntry(i, output);
          }
        }
        if (extraNullBytes > 0) {
          byte[] trailer = new byte[extraNullBytes];
          for (int i = 0; i < extraNullBytes; i++) {
            trailer[i] = 0;
          }
          if (output != null) {
            output.MA(trailer, 0, extraNullBytes);
          }
          if (!useGzip && !useBzip2 && h) {
            this.N(trailer, extraNullBytes, this.z(), jel);
          }
        }
        // The output is closed when it is a compressor, when no O stream was supplied, or when A
        // is true; a caller's O stream is otherwise left open.
        if ((useGzip || useBzip2 || ((ArchiveBase) this).O == null || this.A) && output != null) {
          output.ZL();
        }
      }
      catch (Exception ex) {
        try {
          // The close in the error path ignores its own failure so that the original exception
          // still reaches t.
          if ((useGzip || useBzip2 || ((ArchiveBase) this).O == null || this.A) && output != null) {
            output.ZL();
          }
        }
        catch (Exception) {
        }
        t(ex);
      }
    }
    finally {
      jeb = 0;
    }
    // After jec was set, u() is called on a locator for jen, with any failure ignored, and the
    // component is Reset.
    if (jec) {
      try {
        new FileLocator(jen).u();
      }
      catch (Exception) {
      }
      Reset();
    }
  }

  /// <summary>
  /// Exceptions thrown by nO are stored rather than propagated, and DecompressToTemp rethrows them
  /// after the compressor returns.
  /// </summary>
  public void ReportProgress(long value, int percent) {
    if (jeh != null) {
      jeh.sZ(null, "", value, percent);
    }
    try {
      nO(0);
    }
    catch (EdiException ex) {
      pendingException = ex;
    }
  }

  public void ReportCompletion(long value, int percent) {
    if (jeh != null) {
      jeh.sZ(null, "", value, percent);
    }
    try {
      nO(0);
    }
    catch (EdiException ex) {
      pendingException = ex;
    }
  }

  /// <summary>
  /// Uses FileLocator.y unless a temp path is set, in which case the file goes into that folder.
  /// Every file is recorded so that Dispose can call u() on it.
  /// </summary>
  private FileLocator CreateTempFile(string prefix, string suffix) {
    FileLocator file;
    if (StringUtil.Gp(GetTempPath())) {
      file = FileLocator.y(prefix, suffix);
    }
    else {
      FileLocator folder = new FileLocator(GetTempPath());
      file = FileLocator.e(prefix, suffix, folder);
    }
    tempFiles.Add(file);
    return file;
  }

  protected internal override void AddNewEntry() {
    base.Entries.Add(new DefaultSettings());
  }

  /// <summary>
  /// The writer object is kept in a field only while decompression runs, so FlushCompressors can
  /// reach it during that time; pendingException is cleared first, so only failures from this run
  /// are rethrown.
  /// </summary>
  private void DecompressToTemp() {
    FileLocator tempFile = CreateTempFile("tmp", ".tmp");
    tempArchivePath = tempFile.S();
    pendingException = null;
    ByteStream source = Y;
    if (source == null) {
      source = new FileInputSource(jen);
    }
    if (useGzip) {
      StatusReporter reporter = new StatusReporter(this);
      gzipWriter = new GzipWriter(reporter, this);
      gzipWriter.YMP(source);
      gzipWriter.w();
      gzipWriter.w(tempArchivePath);
      gzipWriter.H();
      gzipWriter.YMU("");
      gzipWriter = null;
    }
    else if (useBzip2) {
      ProgressReporter reporter = new ProgressReporter(this);
      bzipWriter = new BzipWriter(reporter, this);
      bzipWriter.YMP(source);
      bzipWriter.i();
      bzipWriter.G(tempArchivePath);
      bzipWriter.G();
      bzipWriter.YMU("");
      bzipWriter = null;
    }
    if (pendingException != null) {
      throw pendingException;
    }
  }

  /// <summary>
  /// After loading from memory, jen is cleared so that later reads do not fall back to a file name.
  /// </summary>
  public void LoadFromBytes(byte[] data) {
    if (((ArchiveBase) this).G()) {
      Q(125, "Component is busy.");
    }
    try {
      base.ResetEntries();
      base.w();
      this.F(data);
      jen = "";
    }
    catch (IOException ex) {
      t(ex);
    }
  }

  public override void FlushCompressors() {
    base.FlushCompressors();
    if (gzipWriter != null) {
      gzipWriter.YMP();
    }
    if (bzipWriter != null) {
      bzipWriter.YMP();
    }
  }

  /// <summary>
  /// An empty name marks an empty block; one more block is tried before stopping, so two empty
  /// blocks in a row end the listing. Header errors are reported through k and treated like an
  /// empty block.
  /// </summary>
  private void ReadArchive() {
    long position = 0;
    string longName = null;
    if (useGzip || useBzip2) {
      DecompressToTemp();
      if (jec) {
        return;
      }
      reader = new ArchiveStream(tempArchivePath, "r");
    }
    else if (Y != null) {
      reader = new ArchiveStream(Y);
    }
    else {
      reader = new ArchiveStream(jen, "r");
    }
    entries = new NodeList();
    if (reader.m() == 0) {
      position = -1;
    }
    while (position != -1) {
      FileEntryInfo info = null;
      try {
        info = ReadHeader(position);
      }
      catch (EdiException ex) {
        k(ex.D(), ex.G(), entries.Count, "");
      }
      if (info == null && (position = NextHeaderOffset(position, 0)) != -1) {
        try {
          info = ReadHeader(position);
        }
        catch (EdiException ex) {
          k(ex.D(), ex.G(), entries.Count, "");
        }
      }
      if (info == null) {
        break;
      }
      // A long-name entry (type 'L') is not listed; its name replaces the name of the next real
      // entry and is then cleared.
      if (info.IsEncrypted) {
        longName = info.EntryName;
      }
      else {
        if (!StringUtil.Gp(longName)) {
          info.EntryName = longName;
          longName = null;
        }
        entries.Add(info);
      }
      position = NextHeaderOffset(position, info.Size);
    }
    // Times are stored in seconds in the header and multiplied by 1000 when copied into each
    // entry.
    base.Entries.Clear();
    for (int i = 0; i < entries.Count; i++) {
      FileEntryInfo info = (FileEntryInfo) entries[i];
      base.Entries.Add(new DefaultSettings());
      ((DefaultSettings) base.Entries.GetItem(i)).D(DateTimeConverter.r(info.Offset * 1000));
      DefaultSettings entry = (DefaultSettings) base.Entries[i];
      entry.l(k(info.EntryName));
      entry.j(j(info.EntryName));
      entry.r(info.Size);
      entry.F(entry.e());
      entry.B(0);
      entry.u(info.Permissions);
      entry.gN(info.Comment);
      entry.S(info.Title);
    }
  }

  /// <summary>
  /// Recognises the base-256 marker written by ToBinaryField: 128 followed by three zero bytes.
  /// </summary>
  private bool IsBinaryField(long position) {
    reader.D(position);
    return reader.D() == 128 && (byte) reader.D() == 0 && (byte) reader.D() == 0 && (byte) reader.D() == 0;
  }

  private long ReadInt64(long position) {
    reader.D(position);
    long value = 0;
    for (int i = 0; i < 8; i++) {
      value <<= 8;
      value |= reader.D();
    }
    return value;
  }

  private string DecodeName(byte[] data) {
    return StringUtil.Gp(x) ? StringUtil.kM(data) : StringUtil.Au(data, x);
  }

  /// <summary>
  /// When StringUtil.Gp reports true for the replacement, the name is unchanged. Otherwise '*' and
  /// each of \ / : ? " &lt; &gt; | are replaced, so with "_" the name "a/b:c*" becomes "a_b_c_".
  /// Path separators are replaced as well.
  /// </summary>
  private string ReplaceInvalidChars(string name) {
    if (StringUtil.Gp(IsCaseInsensitiveOs())) {
      return name;
    }
    name = name.Replace("*", IsCaseInsensitiveOs());
    string invalidChars = "\\/:?\"<>|";
    for (int i = 0; i < invalidChars.Length; i++) {
      name = name.Replace(invalidChars[i].ToString(), IsCaseInsensitiveOs());
    }
    return name;
  }

  /// <summary>
  /// ModifiedTime receives the offset of the entry's data, which is the byte just after the
  /// 512-byte header; ProcessEntry and long-name reading start there.
  /// </summary>
  private FileEntryInfo ReadHeader(long position) {
    reader.D(position);
    FileEntryInfo info = new FileEntryInfo();
    info.ModifiedTime = position + 512;
    info.EntryName = ReplaceInvalidChars(ReadNullTerminatedString());
    if (info.EntryName.Equals("")) {
      return null;
    }
    if (IsBinaryField(position + 124)) {
      info.Size = ReadInt64(position + 124 + 4);
    }
    else {
      info.Size = ParseOctal(position, 124, 12);
    }
    if (IsBinaryField(position + 136)) {
      info.Offset = ReadInt64(position + 136 + 4);
    }
    else {
      info.Offset = ParseOctal(position, 136, 12);
    }
    info.Checksum = ParseOctal(position, 148, 8);
    reader.D(position + 156);
    byte type = reader.j();
    // Link targets are read from byte 157 up to the first byte that is not positive; their mode
    // bytes are not read.
    if (type == 0x32) {
      ByteBuffer2 buffer = new ByteBuffer2();
      byte value;
      while ((value = reader.j()) > 0) {
        buffer.N(value);
      }
      info.Comment = DecodeName(buffer.X());
    }
    else if (type == 0x31) {
      ByteBuffer2 buffer = new ByteBuffer2();
      byte value;
      while ((value = reader.j()) > 0) {
        buffer.N(value);
      }
      info.Title = DecodeName(buffer.X());
    }
    else {
      info.IsDirectory = type == 0x35;
      info.IsEncrypted = type == 0x4C;
      reader.D(position + 100);
      if (reader.o(info.Permissions, 0, 8) < 8) {
        throw new EdiException(103, "Unable to read Tar headers.");
      }
      // For a long-name entry, Size - 1 data bytes are read so that the trailing NUL is left out
      // of the name.
      if (type == 0x4C) {
        reader.D(info.ModifiedTime);
        byte[] name = new byte[(int) info.Size - 1];
        int read = reader.G(name);
        if (read > 0) {
          info.EntryName = DecodeName(name);
        }
      }
    }
    return info;
  }

  /// <summary>
  /// A file source must be named and must exist, unless a stream Y is set. Any reader left open
  /// from earlier is closed before ReadArchive runs, and the reader it opens is closed again
  /// afterwards. On IOException the entry list is cleared before t is called.
  /// </summary>
  public override void Prepare() {
    jec = false;
    if (((ArchiveBase) this).G()) {
      Q(125, "Component is busy.");
    }
    if (Y == null && jen.Equals("")) {
      Q(119, "A valid archive filename must be specified.");
    }
    if (Y == null && !new FileLocator(jen).o()) {
      Q(119, "Archive does not exist. Please specify a valid archive filename.");
    }
    try {
      if (reader != null) {
        GetAttributeString();
      }
      jeb = 1;
      jec = false;
      ReadArchive();
      GetAttributeString();
    }
    catch (IOException ex) {
      base.Entries.Clear();
      base.w();
      t(ex);
    }
  }

  /// <summary>
  /// Each known name is read when property.l() is true and returns the value as text; otherwise the
  /// value is written and "" is returned. Names that match none of these go to the base class.
  /// </summary>
  protected internal override string GetProperty(ChannelRequest property) {
    if (property.u("setfilepermissions")) {
      if (property.l()) {
        return string.Concat(ComputeSizes());
      }
      SetFilePermissions(property.G());
      return "";
    }
    if (property.u("writetoprogressevent")) {
      if (property.l()) {
        return string.Concat(this.N());
      }
      l(property.G());
      return "";
    }
    if (property.u("extranullbytes")) {
      if (property.l()) {
        return string.Concat(extraNullBytes);
      }
      extraNullBytes = property.a();
      return "";
    }
    if (property.u("UseBzip2Compression")) {
      if (property.l()) {
        return string.Concat(IsOverwrite());
      }
      SetUseBzip2(property.G());
      return "";
    }
    if (property.u("BlockSize")) {
      if (property.l()) {
        return string.Concat(GetMessage());
      }
      SetBlockSize(property.a());
      return "";
    }
    if (property.u("TempPath")) {
      if (property.l()) {
        return GetTempPath() ?? "";
      }
      SetTempPath(property.t());
      return "";
    }
    if (property.u("SymlinkAction")) {
      if (property.l()) {
        return string.Concat(GetSymlinkAction());
      }
      SetSymlinkAction(property.a());
      return "";
    }
    if (property.u("CompressionLevel")) {
      if (property.l()) {
        return string.Concat(a());
      }
      YMg(property.a());
      return "";
    }
    if (property.u("InvalidCharReplacement")) {
      if (property.l()) {
        return IsCaseInsensitiveOs() ?? "";
      }
      SetInvalidCharReplacement(property.t());
      return "";
    }
    return base.GetProperty(property);
  }

  private void ApplyPermissions(int index) {
    throw new EdiException(131, "Tar permissions are not supported in .NET.");
  }

  /// <summary>
  /// Directories are created under RootFolder, and failure to create them gives code 113. Symlinks
  /// and hardlinks are only reported. Regular files are streamed from the shared reader by data
  /// offset and size, with the time converted from seconds to milliseconds.
  /// </summary>
  protected internal override void ProcessEntry(int index) {
    FileEntryInfo info = (FileEntryInfo) entries[index];
    if (info.IsDirectory) {
      if (!base.IsNameSafe(index)) {
        V("File has relative path outside the root folder.", 0x88, index, info.EntryName, true);
      }
      else {
        string path = RootFolder + ((DefaultSettings) base.Entries[index]).t();
        FileLocator directory = new FileLocator(path);
        directory.fa();
        if (!directory.D()) {
          Q(113, "Failed to create necessary directories.");
        }
      }
    }
    else if (info.Comment.Length > 0) {
      V("The current file is a symlink, and extracting symlinked files is not supported on the current platform.", 0x86, index, info.EntryName, symlinkAction == 0);
    }
    else if (info.Title.Length > 0) {
      k("The current file is a hardlink, and extracting hardlinked files is not supported on the current platform.", 0x87, index, info.EntryName);
    }
    else {
      ByteStream source = new ArchiveSegmentSource(reader, info.ModifiedTime, info.Size);
      WriteFile(((DefaultSettings) base.Entries[index]).t(), ((DefaultSettings) base.Entries[index]).r(), source, info.Offset * 1000, index, null);
    }
    if (setFilePermissions) {
      ApplyPermissions(index);
    }
  }

  /// <summary>
  /// Closes the reader through GetAttributeString so that its flags stay consistent, then drops the
  /// parsed headers; ProcessEntry cannot run again until ReadArchive rebuilds them.
  /// </summary>
  protected internal override void ResetState() {
    if (reader != null) {
      GetAttributeString();
    }
    entries = null;
  }

  public string GetTempPath() {
    return tempPath;
  }

  public void SetTempPath(string value) {
    tempPath = value;
  }

  public void SetSymlinkAction(int value) {
    symlinkAction = value;
  }

  public int GetSymlinkAction() {
    return symlinkAction;
  }
}

}
