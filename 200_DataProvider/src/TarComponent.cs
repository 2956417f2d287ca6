/*
 * Reads and writes tar archives, optionally wrapped in a compression layer selected by
 * streamingOutput or useBzip2. On the read side, InitializeOperation calls ReadHeaders, which
 * walks the 512-byte header blocks through ReadHeader and NextHeaderOffset, keeps one TarHeader
 * per real entry in ParsedEntries, and mirrors them into Entries. ProcessEntry later extracts by
 * index from the same Reader. On the write side, Validate opens an output stream, WriteEntry emits
 * a header from BuildHeader plus block-padded data for each entry, and trailing zero bytes close
 * the archive. In compressed modes, reading first inflates the archive into a temp file, and
 * OnOperationStarting, OnOperationCompleted and EndOperation decide through shared flags whether
 * Reader is reused, rewound or reopened.
 */
using System;
using System.Collections;

using System.IO;

namespace DataProvider {
/// <summary>
/// Tar engine on top of ArchiveOperation; it also acts as the progress sink that the compression
/// pipelines call back into while reading or writing.
/// </summary>
internal class TarComponent : ArchiveOperation, IArchiveSink, ICleanable, IArchiveSettings {
  /// <summary>
  /// Random-access source that every header and data read seeks with p before reading; ReadHeaders
  /// and OnOperationStarting replace it.
  /// </summary>
  internal ArchiveSource Reader;
  /// <summary>
  /// One TarHeader per real entry, index-aligned with Entries after ReadHeaders; ProcessEntry looks
  /// up the same index, and ClearEntries sets it to null.
  /// </summary>
  internal ItemList ParsedEntries;
  
  
  //---------properties-----------
  private int symlinkAction;
  /// <summary>
  /// When true, Validate writes through CompressedWriter and ReadHeaders first inflates the archive
  /// through SequentialSink into TempArchivePath.
  /// </summary>
  private bool streamingOutput = false;
  /// <summary>
  /// When true, Validate writes through BlockedWriter with blockSize, and reading goes through
  /// RandomSink into TempArchivePath.
  /// </summary>
  private bool useBzip2 = false;
  /// <summary>
  /// Passed unchanged to BlockedWriter; set through TryWriteEntry or the BlockSize attribute.
  /// </summary>
  private int blockSize = 9; //the tar block size

  /// <summary>
  /// Set by OnOperationCompleted in compressed modes, so the next OnOperationStarting keeps the
  /// current Reader instead of reopening or reinflating.
  /// </summary>
  private bool readerKeptOpen = false;
  
  private bool setFilePermissions = false;
  private string invalidCharReplacement = "";

  
  
  
  /// <summary>
  /// Path of the inflated tar produced by DecompressToTemp; OnOperationStarting reopens it in
  /// compressed modes.
  /// </summary>
  internal string TempArchivePath = "";
  
  //the dir to save temp files to
  private string tempPath = "";


  /// <summary>
  /// readerCached marks a Reader that OnOperationCompleted already closed; EndOperation then clears
  /// the flag instead of closing the Reader again.
  /// </summary>
  private bool readerCached = false;
  /// <summary>
  /// FileHandle.W() of the archive recorded after a completed operation; OnOperationStarting skips
  /// reparsing while the current value still matches, and zero means nothing is recorded.
  /// </summary>
  private long archiveSize = 0L;
  /// <summary>
  /// Zero bytes appended after the last entry; 1024 is two 512-byte blocks. Zero or less writes
  /// nothing. Settable through the extranullbytes attribute.
  /// </summary>
  private int extraNullBytes = 1024;


  //temp files created while reading the archive
  private System.Collections.ArrayList tempFiles = new System.Collections.ArrayList();
  
  /// <summary>
  /// The progress handlers store an ArchiveException here instead of throwing it into the
  /// decompressor; DecompressToTemp clears it before a run and rethrows it afterwards.
  /// </summary>
  internal ArchiveException PendingError = null;



  /// <summary>
  /// Set only while DecompressToTemp runs, so Cleanup reaches whichever pipeline is live at that
  /// moment.
  /// </summary>
  internal CompressionComponent SequentialSink = null;

  internal PartEngine RandomSink = null;



  /// <summary>
  /// aa is stored in Q only when it is an ArchiveHost; otherwise Q keeps its inherited value.
  /// </summary>
  public TarComponent(object aa, object ab) : base(ab) {
    if (aa is ArchiveHost) {
      Q = (ArchiveHost) aa;
    }

    
    base.L = true;
    
    symlinkAction = 0;
  }
  



  //---------public methods-----------


  
  public override void Close(bool aa) {
    // Exceptions from SaveTo("") are swallowed so that the temp-file loop below still runs.
    try {
      SaveTo("");
    } catch (Exception ac) {
    }
    
    // Every handle that CreateTempFile recorded gets j(), and the list is emptied so a later Close
    // does not repeat the call.
    foreach (FileHandle ae in tempFiles) {
      ae.j();
    }
    
    tempFiles.Clear();
  }


  public void WriteBytes(byte[] aa,
                 int ab,
                 int ac) {

    // Forwards the buffer and length to x together with the current archive name jid and running
    // counter O, the same call WriteEntry makes for its own output.
    x(aa,
      ac,
      jid,
      O);
  }






  //---------private methods-----------


  private String ReadNullTerminatedString() {
  
    // Reads at most 100 bytes, the size of the tar name field, and stops at the first value that
    // is zero or less. For example, "abc" followed by a NUL yields three bytes. A return of -1
    // from o raises an IOException.
    ByteBuffer ac = new ByteBuffer();

    
    int ae = 0;
    int count = 0;
    while (count < 100 && (ae = Reader.o()) > 0) {
      ac.AppendByte((byte) (ae & 0xff));
      count++;
    }
    
    if (ae == -1) {
      IOException af = new IOException("Expected null character not found.");
      throw af;
    }
    
    
    return DecodeName(ac.ToArray());
  }


  /// <summary>
  /// Seeks to aa+ab and reads ac bytes, accumulating octal digits. Spaces and NULs are skipped
  /// wherever they appear, so "0000644 " plus a NUL gives 6*64+4*8+4 = 420. Any other byte raises
  /// ArchiveException 103, which names the entry start and the field offset.
  /// </summary>
  private long ReadOctal(long aa, 
                 long ab,
                 int ac) {
    
    long ae = 0;
    long af = aa + ab;
    Reader.p(af);
    for (int ag = 0; ag < ac; ag++) {
      byte ah = (byte) Reader.o();
      if (ah >= '0' && ah <= '7') {
        ae = (ae * 8) + (ah - '0');
      }
      else if (ah != ' ' && ah != '\0') {
        ArchiveException ai = new ArchiveException(103,
                         String.Concat(
                           "A numeric field in the header contains non-numeric data. The file entry starts at pos:",
                           aa,
                           ", off=",
                           ab
                         ));
        throw ai;
      }
    }

    return ae;
  }
  

  /// <summary>
  /// Builds the digits by repeated division, prepending each remainder: 420 gives remainders 4, 4
  /// and 6, producing "644".
  /// </summary>
  private string ToOctalString(long aa) {
    
    if (aa == 0) {
      return "0";
    }
    else {
      string ab = "";
      
      while (aa != 0) {
        long ac = aa / 8L;
        ab = String.Concat(aa - (ac * 8), ab);
        aa = ac;
      }
      return ab;
    }
  }
  
  
  /// <summary>
  /// An entry occupies its 512-byte header plus ab data bytes, rounded up to the next block.
  /// Example: aa=0 and ab=1000 give 1512, remainder 488, so the next header is at 1536. Returns -1
  /// once the result reaches Reader.B(), which ends the loop in ReadHeaders. aa is expected to be
  /// block-aligned.
  /// </summary>
  private long NextHeaderOffset(long aa,
                 long ab) {
    long ac;
    long ae = aa + 512 + ab;
    long af = ae % 512;
    if (af == 0) {
      ac = ae;
    }
    else {
      ac = ae + (512 - af);
    }
    if (ac >= Reader.B()) {
      return -1;
    }
    else {
      return ac;
    }
  }
  
  
  /// <summary>
  /// For aa=8 this yields five spaces, '0', a space and a NUL, the zero value that BuildHeader
  /// writes for the fields at 108 and 116.
  /// </summary>
  private byte[] BlankField(int aa) {
    byte[] ab = new byte[aa];
    
    int ac = 0;
    while (ac < aa) {
      ab[ac] = (byte) 32;
      ac++;
    }
   
    ab[(aa - 3)] = (byte) 48;
    ab[(aa - 1)] = 0;
    
    return ab;
  }
  
  
  /// <summary>
  /// Fills the field with spaces and right-aligns the octal digits just before the final byte,
  /// which stays a space. For 420 in 12 bytes, bytes 8 to 10 hold "644". More than ab-1 digits
  /// raise an IOException, which is why BuildHeader switches to the binary form at large values.
  /// </summary>
  private byte[] FormatOctalField(long aa,
                   int ab) {
    byte[] ac = new byte[ab];
    
    

    //clear
    int ae = 0;
    while (ae < (ab - 1)) {
      ac[ae] = (byte) 32;
      ae++;
    }
   
    
    ac[(ab - 1)] = (byte) 32;
    string af = ToOctalString(aa);

    if (af.Length > (ab - 1)) {
      throw new IOException("Value too large");
    }
    
    IoUtil.CopyRange(StringHelper.rZ(af),
          0,
          ac,
          (ab - 1 - af.Length),
          af.Length);
    
    return ac;
  }
  
  /// <summary>
  /// Checksum layout: up to six octal digits right-aligned ending at index 5, a NUL at index 6 and
  /// a space at index 7.
  /// </summary>
  private byte[] FormatChecksum(long aa) {
    byte[] ab = new byte[8];
    
    //clear
    int ac = 0;
    while (ac < 8) {
      ab[ac] = 32;
      ac++;
    }   
    ab[6] = 0;
    string ae = ToOctalString(aa);
    
    if (ae.Length > 6) {
      throw new IOException("Checksum too large");
    }
    
    IoUtil.CopyRange(StringHelper.rZ(ae),
          0,
          ab,
          (6 - ae.Length),
          ae.Length);
    
    return ab;
  }



  /// <summary>
  /// Sums every header byte as an unsigned value. BuildHeader calls it while the checksum field at
  /// 148..155 is still zero, so the extra 256 (eight spaces of 32) gives the standard sum, in which
  /// that field counts as spaces.
  /// </summary>
  internal long ComputeHeaderChecksum(byte[] aa) {
    long ab = 0L;
    
    int ac = 0;
    while (ac < aa.Length) {
      ab = ab + (aa[ac]);
      ac++;
    }

    long ae = ab + 256L;
    return ae;
  }
  
  /// <summary>
  /// Base-256 form: 0x80, three zero bytes, then the value in eight big-endian bytes. For
  /// 8589934592 (2^33), byte 7 is 0x02 and all others after the marker are zero. IsBinaryField and
  /// ReadBinaryField recognise and decode this layout.
  /// </summary>
  private byte[] FormatBinaryField(long aa) {
    byte[] ab = new byte[12];
    ab[0] = 128;
    ab[1] = ab[2] = ab[3] = 0;
    
    int ac = 0;
    while (ac < 8) {
      //shift
      ab[(11 - ac)] = (byte) (aa & 0xff);
      aa >>= 8;
      ac++;
    }
    byte[] ae = ab;
    
    return ae;
  }





  /// <summary>
  /// Picks StringHelper.rZ or StringHelper.sk with encoding t, depending on StringHelper.yC(t);
  /// DecodeName makes the same choice, so names written here read back through the matching
  /// decoder.
  /// </summary>
  private byte[] EncodeName(String aa) {
    byte[] ab = StringHelper.yC(((ArchiveComponentCore)this).t) ?
      StringHelper.rZ(aa):
      StringHelper.sk(aa, ((ArchiveComponentCore)this).t);
    
    return ab;
  }
  
  /// <summary>
  /// Every field is written before the checksum, because the checksum covers the whole 512-byte
  /// block.
  /// </summary>
  private byte[] BuildHeader(global::TarHeader aa) {
    byte[] ab = new byte[512];
    
    //clear
    int ac = 0;
    while (ac < 512)
    {
      ab[ac] = (byte) 0;
      ac++;
    }
    
    byte[] ae = EncodeName(aa.V);
    // 99 leaves room for the terminating NUL in the 100-byte name field; the same limit applies to
    // link names at 157.
    if (ae.Length > 99) {
        o(103, "Compressed name of file is too long for tar header.");
    }
    IoUtil.CopyRange(ae,
          0,
          ab,
          0,
          ae.Length);
    
    
    
    // The 8 mode bytes from klw are copied verbatim to offset 100; ReadHeader fills klw from the
    // same offset.
    IoUtil.CopyRange(aa.klw,
          0,
          ab,
          100,
          8);
    
    
    // Offsets 108 and 116 (uid and gid) are always written as zero.
    IoUtil.CopyRange(BlankField(8),
          0,
          ab,
          108,
          8);
    
    IoUtil.CopyRange(BlankField(8),
          0,
          ab,
          116,
          8);
    
    

    // 8589934592 is 8^11, the first value that needs twelve octal digits, so larger sizes go into
    // the base-256 form instead.
    if (aa.q >= 8589934592L) {
      byte[] af = FormatBinaryField(aa.q);
      IoUtil.CopyRange(af,
            0,
            ab,
            124,
            12);
    }
    else {
      IoUtil.CopyRange(FormatOctalField(aa.q, 12),
            0,
            ab,
            124,
            12);
    }
    
    
    //tar stores the modification time in seconds
    long ag = (aa.e / 1000);
    // aa.e is in milliseconds, so it is stored in whole seconds; the same 8^11 threshold picks the
    // binary form.
    if (ag >= 8589934592L) {
      byte[] af = FormatBinaryField(ag);
      IoUtil.CopyRange(af,
            0,
            ab,
            136,
            12);
    }
    else {
      IoUtil.CopyRange(FormatOctalField(ag, 12),
            0,
            ab,
            136,
            12);
    }
      
    
    // Type flag at 156: '2' for a symlink, '1' for a hardlink, '5' for a directory; otherwise it
    // stays NUL, a regular file. A symlink target wins when both link names are set.
    if (!(aa.A.Equals(""))) {
      //symlink
      ab[156] = (byte) '2';
      byte[] ah = EncodeName(aa.A);
      if (ah.Length > 99) {
        o(103, "SymLink name of file is too long for tar header.");
      }
      IoUtil.CopyRange(ah,
            0,
            ab,
            157,
            ah.Length);
    }
    else if (!(aa.O.Equals(""))) {
        //hardlink
      ab[156] = (byte) '1';
      byte[] ai = EncodeName(aa.O);
      if (ai.Length > 99) {
        o(103, "HardLink name of file is too long for tar header.");
      }
      IoUtil.CopyRange(ai,
            0,
            ab,
            157,
            ai.Length);
    }
    else {
      if (aa.U) {
        //directory
        ab[156] = (byte) '5';
      }
    }
    
    // The checksum field is still all zeros at this point, which ComputeHeaderChecksum's +256
    // relies on.
    long aj = ComputeHeaderChecksum(ab);
    IoUtil.CopyRange(FormatChecksum(aj),
          0,
          ab,
          148,
          8);
    
    return ab;
  }
  



  //PROPS


  public override ItemList GetEntries() {
    ItemList aa = base.Entries;
    return aa;
  }




  
  //---------PROTECTED METHODS-----------


  protected internal override void OnOperationCompleted() {
    // Compressed modes keep the Reader over the temp tar open for the next operation. Otherwise,
    // when no stream c was supplied, the Reader is closed and W() of the archive is recorded for
    // OnOperationStarting to compare against.
    if (streamingOutput || 
        useBzip2) {
      readerKeptOpen = true;
      return;
    }
        
    
    if (c == null) {
      Reader.j();
      readerCached = true;
      
      //get the size of the archive in case
      //some methods check if the file has
      //changed since this function was called
      archiveSize = new FileHandle(jid).W();
    }
  }
      
  
  
  /// <summary>
  /// A Reader already closed by OnOperationCompleted only needs its flag cleared; otherwise it is
  /// closed here. Clearing archiveSize makes the next OnOperationStarting reparse unless u is 1.
  /// </summary>
  protected internal void EndOperation() {
    if (readerCached && (!readerKeptOpen)) {
      readerCached = false;
    }
    else {
      Reader.j();
      readerKeptOpen = false;
    }
    archiveSize = 0L;
  }

  

  /// <summary>
  /// Three paths: reuse a kept-open Reader; rewind a supplied stream to 0 in plain mode; or open a
  /// fresh Reader on the temp tar or on jid and reparse when u is not 1 and W() changed since
  /// archiveSize was recorded.
  /// </summary>
  protected internal override void OnOperationStarting() {
    readerCached = false;

    if (readerKeptOpen) {
      //the reader is already open
      return;
    }

    if (!(streamingOutput
        || useBzip2
        || c == null)) {
      //reader over a supplied stream
      Reader.p(0L);
    }
    else {
      
      FileHandle aa = new FileHandle((streamingOutput || useBzip2) ? TempArchivePath : jid);

      Reader = new ArchiveSource(aa, "r");
      

      if (!((u == 1)
              || (archiveSize == aa.W()))) {
        try {
          // ReadHeaders replaces Reader, so the one just opened is closed first; on IOException
          // the current Reader is closed before the exception is rethrown.
          Reader.j();
          this.ReadHeaders();          
        }
        catch (IOException ab) {
          Reader.j();

          throw ab;
        }
      }
    }
  }

  
  
  
  
  
  
  
  /// <summary>
  /// When q() is true, o is called with code 125 before the value is stored; SetUseBzip2 and
  /// TryWriteEntry follow the same pattern.
  /// </summary>
  public void SetStreamingOutput(bool aa) {
  
    if (q()) {
      o(125, "Component is busy.");
    }
    
    streamingOutput = aa;
  }


  public bool GetUseBzip2() {
    return useBzip2;
  }
  
  
  public void SetUseBzip2(bool aa) {
    if (q()) {
      o(125, "Component is busy.");
    }
    useBzip2 = aa;
  }


  
  
  public int GetBlockSize() {
    return blockSize;
  }
  
  /// <summary>
  /// Setter for blockSize, reached from the BlockSize attribute.
  /// </summary>
  public void TryWriteEntry(int aa) {
    if (q()) {
      o(125, "Component is busy.");
    }
    
    blockSize = aa;
  }


  public bool GetFilePermissionsSet() {
    return setFilePermissions;
  }
  
  public void SetFilePermissionsSet(bool aa) {
  
    // Only false is accepted; true raises ArchiveException 131, so setFilePermissions stays false.
    if (aa) {
      ArchiveException ab = new ArchiveException(131,
                       "Tar permissions not supported in .NET.");
      throw ab;
    }
    
    setFilePermissions = aa;
  }


  public string GetInvalidCharReplacement() {
    return invalidCharReplacement;
  }
  
  public void SetInvalidCharReplacement(string aa) {
    invalidCharReplacement = aa;
  }









  //---------entries-----------

  
  private void WriteEntry(int aa,
                 StreamWrapper ab) {
    
                 
    // ab may be null, in which case output reaches only the x callbacks, and only when X is set.
    ArchiveItem ac = (ArchiveItem) Entries[aa];
   
    string ae = ac.GetArchiveName();
    

    global::TarHeader af = new global::TarHeader();
    af.V = o(ac.GetSourceName());
    
    // A label or output name marks a link entry: size 0, the current time, a header only, and no
    // data or padding.
    if (!(ac.GetLabel().Equals("")
        && ac.GetOutputName().Equals(""))) {
      //this is a link

      af.q = 0L;
      af.e = IoUtil.UtcNowMillis();
      af.A = ac.GetLabel();
      af.O = ac.GetOutputName();
      byte[] ag = BuildHeader(af);
      

      if (ab != null) {
        ab.Write(ag);
      }

      if (X) {
        this.x(ag,
               ag.Length,
               this.jid,
               this.O);
      }
    }
    else {
      // The single-element array lets A change the skip flag; it starts from CheckReadable, and a
      // path outside the root forces a skip after reporting code 136 through I.
      bool[] ah = { CheckReadable(ae, aa) };

      if (!IsInCurrentFolder(aa)) {
        ah[0] = true;
        this.I("File has relative path outside the root folder.",
               136,
               aa,
               ((TarHeader) Entries[aa]).GetSourceName(),
               true);
      }
      
      A(aa, ah);

      if (!ah[0]) {
        var aj = new FileHandle(ae);
        StreamWrapper ak = ac.GetInputStream();
        byte[] aq = ac.GetModeBytes();
        if (aq != null) {
          af.klw = aq;
        }
        
        
        // Directories get size 0, af.v(), U set and no data blocks.
        if (aj.rd()) {
          af.q = 0;

          af.v();

          af.U = true;
          af.e = aj.W();
        }
        else if (ak != null) {
          //a stream was used
          af.q = ak.RemainingLength();
          // With a stream source, the size comes from RemainingLength and the time from the
          // entry's GetLength value.
          af.e = UnixTime.ToUnixMillis(ac.GetLength());
        }
        else {
          af.q = aj.s();
          af.e = aj.W();
        }
        
        // Negative times become 0, because the octal field has no sign.
        if (af.e < 0) {
          af.e = 0;
        }
        
        ac.SetUncompressedSize(af.q);
        ac.SetFileSize(af.q);
        
        
        // Sizes are recorded on the item before the missing-file check, which raises
        // ArchiveException 111 only when there is neither a stream nor an existing file.
        if (ak == null && !aj.H()) {
          ArchiveException al = new ArchiveException(111,
                           "File not found: " + ae);
          throw al;
        }

        byte[] am = BuildHeader(af);

        if (ab != null) {
          ab.Write(am);
        }

        // In compressed modes the header goes only to the writer ab, which received this as its
        // callback when X is set.
        if (!(streamingOutput || useBzip2) &&
          (X)) {
          this.x(am,
                 am.Length,
                 jid,
                 O);
        }

        //a directory has no data to write
        if (!aj.rd()) {
      
          // Copies in chunks of jhz until ReadInto returns -1 or jhu is set. O accumulates the
          // bytes, and at tracks the padding still needed to reach a block boundary: 1000 bytes
          // give 512-488 = 24.
          byte[] an = new byte[ArchiveComponentCore.jhz];
          int @as = 0;
          
          if (ak == null) {
            ak = new FileReadStream(ae);
          }
          
          

          int at = 0;
          long total = 0;
          while ((@as = ak.ReadInto(an, 0, ArchiveComponentCore.jhz)) != -1 && !jhu) {
            O = O + @as;
            if (!(X)) {
              this.x(null, 0, jid, O);
            }
            else {
              if (!(streamingOutput || useBzip2)) {
                this.x(an, @as, jid, O);
              }
            }

            if (ab != null) {
              ab.WriteRange(an, 0, @as);
            }

            total += @as;
            at = (int) (512 - (total % 512));
            cO(0);
          }

          ak.CloseStream();
          
          // A length that is an exact multiple of 512 leaves at at 512, which means no padding. An
          // empty file never enters the loop, so at stays 0.
          if ((at == 512)) {
            at = 0;
          }

          byte[] au = new byte[at];
          
          int av = 0;
          while (av < at) {
            au[av] = (byte) 0;
            av++;
          }

          if (ab != null) {
            ab.Write(au);
          }

          if (!(streamingOutput || useBzip2) && (X)) {
            this.x(au, at, jid, O);
          }

          // base.K(aa) runs only after the data and padding have been written.
          base.K(aa);
        }
      }
    }
  }






  /// <summary>
  /// Examples: "" gives "temp.tar"; "a.tar.gz" drops ".gz" to give "a.tar"; "a.tgz" gives "a.tar";
  /// "a.bz" gives "a.bz.temp.tar". The name passes through qc first.
  /// </summary>
  private string GetTempArchiveName(string aa) {
    string ab;
    if (aa.Equals("")) {
      ab = "temp.tar";
    }
    else {
      aa = qc(aa);
      if (aa.EndsWith(".tar.gz", StringComparison.Ordinal)) {
        ab = StringHelper.yN(aa, 0, aa.Length - 3);
      }
      else if (aa.EndsWith(".tgz", StringComparison.Ordinal)) {
        ab = StringHelper.yN(aa, 0, aa.Length - 4) + ".tar";
      }
      else {
        ab = aa + ".temp.tar";
      }
    }
    
    return ab;
  }
  
  
  

  /// <summary>
  /// Write path: when CollectEntries returns false, nothing is written. u is 2 while writing and is
  /// reset to 0 in finally, even on failure.
  /// </summary>
  public override void Validate() {
    if (q()) {
      o(125, "Component is busy.");
    }

    StreamWrapper aa = null;
    try {
      if (!(CollectEntries())) {
        return;
      }
      u = 2;

      // Output goes to jhx when set, otherwise to a new FileWriteStream on jid; it is null when
      // jid is empty.
      StreamWrapper ab = jhx == null ? 
        (jid.Equals("") ? null : new FileWriteStream(jid)) :
        jhx;

      // The K flag passed to both wrappers uses the same condition (jhx == null or w) that decides
      // below whether the stream is closed.
      if (streamingOutput) {
        aa = new CompressedWriter(
                     ab,
                     ((ArchiveComponentCore)this).t,
                     X ? this : null);
        ((CompressedWriter)aa).r(GetTempArchiveName(jid));
        ((CompressedWriter)aa).U(this.x());
        ((CompressedWriter)(aa)).K((jhx == null || w));
      }
      else if (useBzip2) {
        aa = new BlockedWriter(
                     ab,
                     blockSize,
                     X ? this : null);
        ((BlockedWriter)(aa)).K((jhx == null || w));
      }
      else {
        aa = ab;
      }

      // Only entries whose EntryFailed flag is set are written, and the loop stops writing once
      // jhu is set.
      for (int i = 0; i < Entries.Count; i +=1) {
        if (EntryFailed[i] && !jhu) {
          WriteEntry(i,
            aa);
        }
      }

      if (extraNullBytes > 0) {
        byte[] ac = new
          byte[extraNullBytes];
        
        int ae = 0;
        while (ae < extraNullBytes) {
          ac[ae] = (byte) 0;
          ae++;
        }

        if (aa != null) {
          aa.WriteRange(ac, 0, extraNullBytes);
        }

        if (!(streamingOutput || useBzip2) && (X)) {
          this.x(ac, extraNullBytes, this.bp(), O);
        }
      }

      // The stream is closed when this component opened it, in compressed modes, or when w is set;
      // a supplied jhx is otherwise left open for the caller.
      if ((streamingOutput || 
          useBzip2 || 
          jhx == null
          || w) && aa != null) {
        aa.CloseStream();
      }
    }
    catch (Exception af) {
      // Errors from closing are swallowed, so q receives the original exception af.
      try {
        if ((streamingOutput || 
            useBzip2 || 
            jhx == null
            || w) && aa != null) {
          aa.CloseStream();
        }
      }
      catch (Exception ag) {
      }
      q(af);
    }
    finally {
      u = 0;
    }
    
    // After a run where jhu was set, FileHandle(jid).j() is called, errors are ignored, and
    // ResetState runs.
    if (jhu) {
      try {
        var ah = new FileHandle(jid);
        ah.j();
      }
      catch (Exception ai) {
      }
      this.ResetState();
    }
  }




  
  /// <summary>
  /// Forwards progress to Q.Db, then runs cO(0). An ArchiveException is parked in PendingError
  /// rather than thrown into the compression pipeline that is calling back.
  /// </summary>
  public void HandleWriteProgress(long aa,
                 int ab)  {
    if (Q != null) {
      Q.Db(null, "", aa, ab);
    }
    
    try {
      cO(0);
    }
    catch (ArchiveException aj) {
      PendingError = aj;
    }
  }
  
  /// <summary>
  /// Same as HandleWriteProgress; DecompressToTemp rethrows anything parked in PendingError after
  /// its pipeline finishes.
  /// </summary>
  public void HandleReadProgress(long aa,
                 int ab)  {
  
    
    if (Q != null) {
      Q.Db(null, "", aa, ab);
    }

    try {
      cO(0);
    }
    catch (ArchiveException aj) {
      PendingError = aj;
    }
  }


  /// <summary>
  /// Uses GetTempPath as the directory when StringHelper.yC does not hold for it, and records every
  /// file in tempFiles so Close reaches it.
  /// </summary>
  private FileHandle CreateTempFile(string aa,
                string ab) {

    FileHandle ac = null;
    if (StringHelper.yC(GetTempPath())) {
      ac = FileHandle.p(aa, ab);
    } 
    else {
      FileHandle ae = new FileHandle(GetTempPath());
      ac = FileHandle.q(aa, ab, ae);
    }
    
    tempFiles.Add(ac);
    
    FileHandle af = ac;
    return af;
  }


  
  
  
  
  
  
  //---------PROTECTED METHODS-----------

          
  protected internal override void AddNewEntry() {

    Entries.Add(new ArchiveItem());
  }

  

  /// <summary>
  /// Inflates the source (stream c, or a FileReadStream on jid) into a fresh temp file through the
  /// pipeline matching the mode. The sink field is nulled afterwards, so Cleanup only touches a
  /// running pipeline. A parked progress error is rethrown once the pipeline returns.
  /// </summary>
  private void DecompressToTemp() {
    FileHandle aa = CreateTempFile("tmp",
               ".tmp");
               
    TempArchivePath = aa.rc();
    
    PendingError = null;
    
    StreamWrapper ab = this.c;
    if (ab == null) {
      ab = new FileReadStream(jid);
    }
     
    if (streamingOutput) {
      SequentialSink ac = new SequentialSink(this);
      this.SequentialSink = new CompressionComponent(ac, this);
      this.SequentialSink.bhw(ab);
      this.SequentialSink.Prepare();
      this.SequentialSink.SetEntryName(TempArchivePath);
      this.SequentialSink.Run();
      this.SequentialSink.ResetArchive("");
      this.SequentialSink = null;
    }
    else if (useBzip2) {
      RandomSink ae = new RandomSink(this);
      this.RandomSink = new PartEngine(ae, this);
      this.RandomSink.bhw(ab);
      this.RandomSink.d();
      this.RandomSink.g(TempArchivePath);
      this.RandomSink.r();
      this.RandomSink.bhX("");
      this.RandomSink = null;
    }
    
    if (PendingError != null) {
      ArchiveException af = this.PendingError;
      throw af;
    }
  }
  
  
  
  /// <summary>
  /// jid is cleared only after l(aa) succeeds; an IOException goes to q.
  /// </summary>
  public void ReadFromBytes(byte[] aa) {
    if (q()) {
      o(125, "Component is busy.");
    }

    try {
      ClearEntryTimes();

      this.A();

      this.l(aa);

      jid = "";
    }
    catch (IOException ab) {
      q(ab);
    }
  }



	
  public override void Cleanup()
  {
    base.Cleanup();
    
    if (SequentialSink != null)
    {
      SequentialSink.Cleanup();
    }
    
    if (RandomSink != null)
    {
      RandomSink.Cleanup();
    }
  }

  
  /// <summary>
  /// Walks the headers block by block. ab holds a pending name from a long-name ('L') entry, which
  /// is applied to the next real entry.
  /// </summary>
  private void ReadHeaders()
  {
    long aa = 0L;
    string ab = null;

    //read headers
    if (streamingOutput || 
        useBzip2) {
      this.DecompressToTemp();
      
      if (jhu) {
        return;
      }
      
      Reader = new ArchiveSource(TempArchivePath, "r");
    }
    else {
      if (c != null) {
        Reader = new ArchiveSource(c);
      }
      else {
        Reader = new ArchiveSource(jid, "r");
      }
    }
    
    ParsedEntries = new ItemList();

    // An empty source starts at -1, so the loop never runs and Entries ends up empty.
    if (Reader.B() == 0L) {
      aa = -1L;
    }
    
    // A header error is reported through r with the current entry count, and one retry is made at
    // the next block (aa+512). Two null headers in a row, such as the zero blocks at the end of an
    // archive, end the walk.
    while (aa != -1L) {
      global::TarHeader ac = null;
      try { 
        ac = this.ReadHeader(aa);
      }
      catch (ArchiveException headerError) {
        this.r(headerError.A(),
               headerError.U(),
               ParsedEntries.Count,
               "");
      }
      
      if (ac == null) {
        aa = this.NextHeaderOffset(aa, 0);
        if (aa != -1L) {
          try {
            ac = this.ReadHeader(aa);
          }
          catch (ArchiveException headerError) {
            this.r(headerError.A(),
                   headerError.U(),
                   ParsedEntries.Count,
                   "");
          }
        }
      }
      

      
      if (ac == null) {
        break;
      }
      
      // Long-name entries are not added; their name replaces the name of the next entry and is
      // then cleared.
      if (ac.klx) {
        ab = ac.V;
      }
      else {
        if (!(StringHelper.yC(ab))) {
          ac.V = ab;
          ab = null;
        }
        
        ParsedEntries.Add(ac);
      }

      // ac.q skips the data blocks; for a long-name entry it skips the name block it carried.
      aa = this.NextHeaderOffset(aa, ac.q);
    }




    
    // Entries is rebuilt index-aligned with ParsedEntries; header times in seconds become
    // milliseconds.
    Entries.Clear();
    

    for (int i = 0; i < ParsedEntries.Count; i +=1) {
      global::TarHeader ac = (global::TarHeader) ParsedEntries[i];
      Entries.Add(new ArchiveItem());
      ((ArchiveItem) Entries.GetAt(i)).SetLength(UnixTime.FromUnixMillis(ac.e * 1000L));
      ((ArchiveItem) Entries[i]).SetSourceName(o(ac.V));
      ((ArchiveItem) Entries[i]).SetArchiveName(base.B(ac.V));
      ((ArchiveItem) Entries[i]).SetUncompressedSize(ac.q);
      ((ArchiveItem) Entries[i]).SetFileSize(((ArchiveItem) Entries[i]).GetUncompressedSize());
      ((ArchiveItem) Entries[i]).SetStatus(0);
      ((ArchiveItem) Entries[i]).SetModeBytes(ac.klw);
      ((ArchiveItem) Entries[i]).SetLabel(ac.A);
      ((ArchiveItem) Entries[i]).SetOutputName(ac.O);
    }
  }
  
  
  
  /// <summary>
  /// Matches the marker written by FormatBinaryField: 128 followed by three zero bytes at the field
  /// start. Any other first byte means octal.
  /// </summary>
  private bool IsBinaryField(long aa) {
    bool ab;
    Reader.p(aa);
    if (Reader.o() != 128
          || (byte) Reader.o() != 0
          || (byte) Reader.o() != 0
          || (byte) Reader.o() != 0) {
      ab = false;
    }
    else {
      ab = true;
    }
    return ab;
  }

  /// <summary>
  /// Reads eight bytes big-endian, starting 4 bytes into the 12-byte field: bytes 00 00 00 02 00 00
  /// 00 00 give 2^33.
  /// </summary>
  private long ReadBinaryField(long aa) {
    Reader.p(aa);
    long ab = 0L;
    
    int ac = 0;
    while (ac < 8) {
      ab <<= 8;
      ab |= Reader.o();
      ac++;
    }
    
    long ae = ab;
    return ae;
  }

  
  /// <summary>
  /// Mirrors the encoder choice in EncodeName, so that names written and read with the same t
  /// match.
  /// </summary>
  private string DecodeName(byte[] aa) {
    string ab = StringHelper.yC(((ArchiveComponentCore)this).t) ? 
      StringHelper.rf(aa):
      StringHelper.sT(aa, ((ArchiveComponentCore)this).t);

    return ab;
  }
  
  
  
  /// <summary>
  /// With an empty replacement the name is returned unchanged. Otherwise * and each of \ / : ? "
  /// &lt; &gt; | are replaced, so "a:b/c.txt" with "_" becomes "a_b_c.txt"; because slashes are
  /// replaced too, nested paths become flat names.
  /// </summary>
  private string ReplaceInvalidChars(string aa) {
    if (StringHelper.yC(this.GetInvalidCharReplacement())) {
      return aa;
    }
    
    aa = aa.Replace("*", this.GetInvalidCharReplacement());
    
    string ab = "\\/:?\"<>|";
    int ac = 0;
    while (ac < ab.Length) {
      aa = aa.Replace(
        String.Concat(ab[ac]), 
        this.GetInvalidCharReplacement());
      ac = (ac + 1);
    }
    
    return aa;
  }
  
  /// <summary>
  /// P records where the data starts, right after the 512-byte header; ProcessEntry and the
  /// long-name branch read from there.
  /// </summary>
  private global::TarHeader ReadHeader(long aa) {
    Reader.p(aa);
    global::TarHeader ab = new global::TarHeader();
    ab.P = aa + 512L;

    ab.V = this.ReplaceInvalidChars(ReadNullTerminatedString());
    
    
    // An empty name ends the walk, which covers the zero blocks at the end of an archive.
    if (ab.V.Equals("")) {
      //probably reached end of archive
      //which is signified by 0x0 * 1024
      global::TarHeader ah = null;
      return ah;
    }

    if (this.IsBinaryField(aa + 124)) {
      //new 12 byte style
      ab.q = this.ReadBinaryField(aa + 124 + 4);
    }
    else {
      ab.q = this.ReadOctal(aa, 124, 12);
    }
    
    
    if (this.IsBinaryField(aa + 136)) {
      //new 12 byte style
      ab.e = this.ReadBinaryField(aa + 136 + 4);
    }
    else {
      ab.e = this.ReadOctal(aa, 136, 12);
    }
    
    // The checksum is read into T from offset 148.
    ab.T = this.ReadOctal(aa, 148, 8);
    Reader.p(aa + 156);
    byte ac = (byte)Reader.W();
    
    // For link types the target is read byte by byte right after the type flag, up to the first
    // zero byte, and the mode bytes are not read.
    if (ac == 50) {
      //2 is symlink
      ByteBuffer ae = new ByteBuffer();
      while ((ac = (byte)Reader.W()) > 0) {
        ae.AppendInt(ac);
      }
      ab.A = DecodeName(ae.ToArray());
    }
    else if (ac == 49) {
      //1 is hardlink
      ByteBuffer ae = new ByteBuffer();
      while ((ac = (byte)Reader.W()) > 0) {
        ae.AppendInt(ac);
      }
      ab.O = DecodeName(ae.ToArray());
    }
    else {
      ab.U = (ac == 53);
      ab.klx = (ac == 76);

      Reader.p(aa + 100);

      // Fewer than 8 mode bytes at offset 100 raise ArchiveException 103.
      if (Reader.U(ab.klw, 0, 8) < 8) {
        ArchiveException af = new ArchiveException(103, "Unable to read Tar headers.");
        throw af;
      }
      
      // The long name is taken from the data block; its size includes a trailing NUL, so a size of
      // 120 reads 119 name bytes.
      if (ac == 76) {
        Reader.p(ab.P);
        byte[] ag = new byte[(int)ab.q - 1];
        int ah = Reader.g(ag);
        if (ah > 0) {
          ab.V = DecodeName(ag);
        }
      }
    }
    
    global::TarHeader ai = ab;
    return ai;
  }
  
  /// <summary>
  /// Read path: it needs either a stream c or an existing jid, closes any previous Reader, parses
  /// with u set to 1, then EndOperation closes the Reader. On IOException, Entries is cleared
  /// before q is called.
  /// </summary>
  public override void InitializeOperation() {
    jhu = false;
    
    if (q()) {
      o(125, "Component is busy.");
    }
    
    if ((c == null)
          && (jid.Equals(""))) {
      o(119, "A valid archive filename must be specified.");
    }
    if ((c == null)
          && (!((new FileHandle(jid)).H()))) {
      o(119, "Archive does not exist. Please specify a valid archive filename.");
    }

    try {
      if (Reader != null) {
        EndOperation();
      }
      
      u = 1;
      jhu = false;
      this.ReadHeaders();
      this.EndOperation();
    }
    catch (IOException ac) {
      Entries.Clear();
      A();
      q(ac);
    }
  }


  /// <summary>
  /// A bare key returns the current value as text; a key with a value applies it through the
  /// matching setter and returns "". Unknown keys go to the base class.
  /// </summary>
  protected internal override string GetAttributeValue(ConfigEntry aa) {
    if (aa.KeyIs("setfilepermissions")) {
      if (aa.IsBareKey()) {
        return GetFilePermissionsSet() + "";
      }
      else {
        SetFilePermissionsSet(aa.GetBoolean());
      }
    }
    else if (aa.KeyIs("writetoprogressevent")) {
      if (aa.IsBareKey()) {
        return bq() + "";
      }
      else {
        base.m(aa.GetBoolean());
      }
    }
    else if (aa.KeyIs("extranullbytes")) {
      if (aa.IsBareKey()) {
        return extraNullBytes + "";
      }
      else {
        extraNullBytes = aa.GetInt();
      }
    }
    else if (aa.KeyIs("UseBzip2Compression")) {
      if (aa.IsBareKey()) {
        return GetUseBzip2() + "";
      }
      else {
        SetUseBzip2(aa.GetBoolean());
      }
    }
    else if (aa.KeyIs("BlockSize")) {
      if (aa.IsBareKey()) {
        return GetBlockSize() + "";
      }
      else {
        TryWriteEntry(aa.GetInt());
      }
    }
    else if (aa.KeyIs("TempPath")) {
      if (aa.IsBareKey()) {
        return GetTempPath() + "";
      }
      else {
        SetTempPath(aa.GetRawValue());
      }
    }
    else if (aa.KeyIs("SymlinkAction")) {
      if (aa.IsBareKey()) {
        return GetSymlinkAction()+ "";
      }
      else {
        SetSymlinkAction(aa.GetInt());
      }
    }
    else if (aa.KeyIs("CompressionLevel")) {
      if (aa.IsBareKey()) {
        return x()+ "";  
      }
      else {
        bhh(aa.GetInt());
      }
    }
    else if (aa.KeyIs("InvalidCharReplacement")) {
      if (aa.IsBareKey()) {
        return GetInvalidCharReplacement() + "";
      }
      else {
        SetInvalidCharReplacement(aa.GetRawValue());
      }
    }
    else {
      return base.GetAttributeValue(aa);
    }
    return "";
  }





  /// <summary>
  /// Compares full paths case-insensitively with trailing separators trimmed; an empty RootFolder
  /// means the current directory. With root C:\out, the path C:\outside\x fails because a match
  /// needs the root itself or the prefix C:\out followed by a separator.
  /// </summary>
  private bool IsUnderRootFolder(string aa) {
    string ab = Path.GetFullPath(string.IsNullOrEmpty(RootFolder) ? "." : RootFolder)
      .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
    string ac = Path.GetFullPath(aa)
      .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
    return ac.Equals(ab, StringComparison.OrdinalIgnoreCase)
      || ac.StartsWith(ab + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
  }

  private void ApplyPermissions(int aa)  {
    throw new ArchiveException(131,
                  "Tar permissions are not supported in .NET.");
  }
  



  /// <summary>
  /// Directories are created under RootFolder after the containment check; symlinks are reported
  /// with code 134 and hardlinks with code 135. Regular files are read through ArchiveEntryReader,
  /// bounded by the data offset P and size q, and their time is converted from seconds to
  /// milliseconds.
  /// </summary>
  protected internal override void ProcessEntry(int aa)  {
    
    global::TarHeader ab = (global::TarHeader) ParsedEntries[aa];
    
    if (ab.U) {
      string ac = RootFolder + ((ArchiveItem) Entries[aa]).GetArchiveName();
      if (!IsUnderRootFolder(ac)) {
        r("File has relative path outside the root folder.",
          136,
          aa,
          ab.V);
      }
      else {
        FileHandle ae = new FileHandle(ac);

        ae.rj();
        if (!ae.rd()) {
          o(113,
            "Failed to create necessary directories.");
        }
      }
    }
    else if (ab.A.Length > 0) {
      this.I("The current file is a symlink, and extracting symlinked files is not supported on the current platform.",
             134,
             aa,
             ab.V,
             symlinkAction == 0);
    }
    else if (ab.O.Length > 0) {
      r("The current file is a hardlink, and extracting hardlinked files is not supported on the current platform.",
        135,
        aa,
        ab.V);
    }
    else {
      StreamWrapper af = new ArchiveEntryReader(Reader, ab.P, ab.q);

      WriteFile(((ArchiveItem) Entries[aa]).GetArchiveName(),
        ((ArchiveItem) Entries[aa]).GetSourceName(),
        af,
        ab.e * 1000L,
        aa,
        null);
    }

    if (setFilePermissions) {
      ApplyPermissions(aa);
    }
  }



  /// <summary>
  /// The Reader is closed through EndOperation before ParsedEntries is dropped, so ProcessEntry
  /// cannot be used until headers are read again.
  /// </summary>
  protected internal override void ClearEntries() {
    if (Reader != null) {
      EndOperation();
    }
    
    ParsedEntries = null;
  }
  
  
  public string GetTempPath() {
    string aa = tempPath;
    return aa;
  }

  public void SetTempPath(string aa) {
    tempPath = aa;
  }

  public void SetSymlinkAction(int aa) {
    symlinkAction = aa;
  }


  public int GetSymlinkAction() {
    int aa = symlinkAction;
    return aa;
  }
}
}
