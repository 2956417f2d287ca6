/*
 * Compresses one source (a file, a stream or a byte array) into a gzip item, or extracts gzip
 * items from an archive given as a stream, a file name or bytes. A second mode sends both
 * directions through ArchiveCodec instead. Setters fill fields such as uncompressedFileName,
 * nativeFileName, basePath and decomprBytes, which Compress, AppendCompressed and CompressEntry
 * then read. Extraction keeps one GzipReader in gzipFile, opened lazily by EnsureReader, and each
 * item runs PrepareArchive to read its header before CompressEntry writes its data. The jjq field
 * moves between 0, 1, 2 and 3 around these operations, and most setters and operations first
 * consult j() and call xS with code 125 when it reports true.
 */
using System;
using System.IO;

namespace Archiving
{

  /// <summary>
  /// Implements IArchiveCallback so that this instance can be handed to GzipCompressor; see Sl for
  /// when that happens.
  /// </summary>
  internal sealed class ArchiveCompressor : ComponentBase, IArchiveCallback
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    public ArchiveCompressor(object fileConfObj, object comp)
      : base(comp)
    {
      // A fileConfObj of any other type, including null, leaves jjx untouched; jjx is passed on to
      // ArchiveCodec by CompressUnix and DecompressUnix.
      if (fileConfObj is CompressionBase)
      {
        jjx = (CompressionBase)fileConfObj;
      }
    }

    /// <summary>
    /// Forwards progress from the compressor.
    /// </summary>
    public void Sl(byte[] outBytes, int offset, int count)
    {
      // Compress and AppendCompressed pass this instance to GzipCompressor only when R is true,
      // and in that case they skip their own per-chunk U call, so progress reaches U through one
      // path or the other. jkb is the count of source bytes read so far.
      U(outBytes, count, jkd, jkb);
    }

    /// <summary>
    /// Gets the native file name for the compressed item.
    /// </summary>
    public string OutputName()
    {
      string retval = nativeFileName;
      return retval;
    }

    /// <summary>
    /// Sets the compressed path name.  This determines the rename of the compression item. (Should be used for streaming data only.)
    /// The physical source file will not be renamed on compression; only the item will be renamed.
    /// </summary>
    public void SetOutputName(string value)
    {
      if (j())
      {
        xS(125, "Component is busy.");
      }

      // G is applied before storing; Compress and AppendCompressed derive a name with
      // GetCompressedName only while nativeFileName is still empty, so a name set here wins.
      nativeFileName = G(value);
    }

    /// <summary>
    /// Get the source file name for the specified compression item.
    /// </summary>
    public string FileName()
    {
      string retval = uncompressedFileName;
      return retval;
    }

    /// <summary>
    /// Sets the source file name of the compression item.
    /// </summary>
    public void SetFileName(string value)
    {
      // This setter tests jjq == 2, the state Compress and AppendCompressed hold while their
      // source is open, rather than j() as the other setters do.
      if (jjq == 2)
      {
        xS(125, "Component is busy.");
      }

      uncompressedFileName = base.K(value);
    }

    /// <summary>
    /// Gets the decompressed byte size of the compression item.
    /// </summary>
    public long Size()
    {
      long retval;
      // Once PrepareArchive has read an entry header, the size comes from gzipFile.H(); otherwise
      // FileHelper is asked about the file named by FileName, and -1 is returned when its G() is
      // false.
      if (entryPrepared)
      {
        retval = gzipFile.H();
      }
      else
      {
        FileHelper file = new FileHelper(FileName());

        if (file.G())
        {
          retval = file.I();
        }
        else
        {
          retval = -1;
        }
      }
      return retval;
    }

    /// <summary>
    /// Gets the compression level (aka mode).
    /// </summary>
    public int Operation()
    {
      int retval = this.compressionMode;
      return retval;
    }

    /// <summary>
    /// Sets the compression level (aka mode).
    /// </summary>
    public void SetOperation(int value)
    {
      // Any value other than 0 or 1 is ignored and the mode stays unchanged; 1 sends Compress,
      // ProcessEntries, CompressEntry and PrepareArchive down the ArchiveCodec path and makes
      // AppendCompressed throw code 702.
      if (value == 0 || value == 1)
      {
        compressionMode = value;
      }
    }

    /// <summary>
    /// Initializes the input data from a byte array, this may be faster than providing the data via a stream.
    /// </summary>
    public void SetPayload(byte[] inBytes)
    {
      if (j())
      {
        xS(125, "Component is busy.");
      }

      // base.K() runs before the new source is installed; the bytes are kept in payloadBytes for
      // GetPayload and also wrapped as a ByteStream, so Compress reads them instead of
      // uncompressedFileName.
      base.K();

      NativeStream inStream = new ByteStream(inBytes);
      payloadBytes = inBytes;
      SetInputStream(inStream);
    }

    /// <summary>
    /// Gets the input bytes.
    /// </summary>
    public byte[] GetPayload()
    {
      byte[] decompBytes;

      // With no payload set, AuthenticatorBase.d is returned, the same value Reset stores, so the
      // result is never the null field itself.
      if (payloadBytes == null)
      {
        decompBytes = AuthenticatorBase.d;
      }
      else
      {
        decompBytes = payloadBytes;
      }

      return decompBytes;
    }

    /// <summary>
    /// Opens the compressed reader if it is not open yet.
    /// </summary>
    private void EnsureReader()
    {
      // Nothing happens while a reader is already open; dQB, dRS and a header error in
      // PrepareArchive set gzipFile back to null so the next call opens the current source.
      if (gzipFile == null)
      {
        try
        {
          // Sources are tried in the order jju, jkd, decomprBytes; if none is set, gzipFile stays
          // null and HasMoreEntries returns false.
          if (jju != null)
          {
            gzipFile = new GzipReader(jju);
            // The flag i is passed only for a caller-supplied stream; DecompressUnix uses the same
            // i to decide whether it closes jju.
            gzipFile.duR(i);
          }
          else if (jkd.Length > 0)
          {
            gzipFile = new GzipReader(new ContentReader(jkd));
          }
          else if (((decomprBytes != null) && (decomprBytes.Length > 0)))
          {
            gzipFile = new GzipReader(new ByteStream(decomprBytes));
          }
        }
        catch (System.IO.IOException e)
        {
          // A reader that was partly built is closed with any close error dropped, so the original
          // IOException is the one wrapped in EdiException.
          try
          {
            if (gzipFile != null)
            {
              gzipFile.ddm();
            }
          }
          catch (System.IO.IOException)
          {
          }

          throw new EdiException(e);
        }

        // The entry counter and the prepared flag are reset only when a new reader is opened, so
        // reopening after dQB starts counting and naming from entry 0.
        gzipTotalEntries = 0;
        entryPrepared = false;
      }
    }

    /// <summary>
    /// Returns true if another compressed item is available.
    /// </summary>
    public bool HasMoreEntries()
    {
      // Errors from EnsureReader are swallowed, so a source that cannot be opened simply reads as
      // having no more entries.
      try
      {
        EnsureReader();
      }
      catch (EdiException)
      {
      }

      // False when no reader exists or when the reader, seen as a StoredEncoder, reports D();
      // otherwise the answer is gzipFile.M().
      bool retval = ((gzipFile != null) && (!((StoredEncoder)gzipFile).D()) ? gzipFile.M() : false);

      return retval;
    }

    /// <summary>
    /// Handles four named items and passes every other name to the base class. When dlz() is true
    /// the current value is returned as a string; otherwise the value from dlist is stored and an
    /// empty string is returned. FileDecompressedSize is read-only, so a write to it falls through
    /// to the base class.
    /// </summary>
    protected internal override string ddB(ConfigItem dlist)
    {
      string retval = "";

      if (dlist.dCh("writetoprogressevent"))
      {
        if (dlist.dlz())
        {
          // writetoprogressevent reads through Fe() and writes through L; Reset calls L(false).
          retval = string.Concat(Fe());
        }
        else
        {
          L(dlist.dSi());
        }
      }
      else if (dlist.dCh("FileComment"))
      {
        if (dlist.dlz())
        {
          retval = gzipFileComment;
        }
        else
        {
          gzipFileComment = dlist.dSW();
        }
      }
      else if (dlist.dCh("FileDecompressedSize") && dlist.dlz())
      {
        retval = string.Concat(Size());
      }
      else if (dlist.dCh("SuggestCompressedName"))
      {
        if (dlist.dlz())
        {
          retval = string.Concat(suggestCompressedName);
        }
        else
        {
          suggestCompressedName = dlist.dSi();
        }
      }
      else
      {
        retval = base.ddB(dlist);
      }

      return retval;
    }

    /// <summary>
    /// Sets the data source to a compressed file.
    /// </summary>
    public override void dQB(string value)
    {
      // base.dQB runs first, then decomprBytes is cleared so EnsureReader cannot fall back to
      // bytes from an earlier source.
      base.dQB(value);

      decomprBytes = null;

      if (gzipFile != null)
      {
        try
        {
          gzipFile.ddm();
        }
        catch (System.IO.IOException e)
        {
          throw new EdiException(e);
        }
        finally
        {
          // gzipFile is cleared even when closing throws, so a later EnsureReader opens the new
          // source instead of reusing the old reader.
          gzipFile = null;
        }
      }
    }

    /// <summary>
    /// Initializes the archive data from a byte array, this may be faster than providing the data via a stream.
    /// </summary>
    public void SetInputBytes(byte[] inBytes)
    {
      if (j())
      {
        xS(125, "Component is busy.");
      }

      base.K();

      // EnsureReader reads decomprBytes only when jju is null and jkd is empty, hence jkd is
      // cleared here; an already open gzipFile is not closed, so these bytes are used only once
      // the reader has been dropped.
      decomprBytes = inBytes;

      jkd = "";
    }

    /// <summary>
    /// Sets the base path, adding a trailing directory delimiter when missing.
    /// </summary>
    public void SetBasePath(string value)
    {
      // Example: "out" becomes "out" followed by ComponentBase.jjy, while "out/" and "out\" are
      // kept as K returns them, and "" stays empty, which is how Reset clears the path; the
      // separator test looks at value, not at the K result.
      basePath = base.K(value);

      bool b = value.Equals("") || EndsWithSeparator(value);

      if (!b)
      {
        basePath = string.Concat(basePath, ComponentBase.jjy);
      }
    }

    /// <summary>
    /// Gets the base path.
    /// </summary>
    public string BasePath()
    {
      string retval = basePath;
      return retval;
    }

    /// <summary>
    /// Whether or not there is a trailing directory delimeter.
    /// </summary>
    protected internal bool EndsWithSeparator(string str)
    {
      char c;
      bool b;

      if (str.Length == 0)
      {
        b = false;
      }
      else
      {
        c = str[str.Length - 1];
        // Both slash and backslash count on every platform; an empty string has no trailing
        // separator.
        b = (c == '/') || (c == '\\');
      }

      return b;
    }

    /// <summary>
    /// Gets the last modified timestamp of the compression item.
    /// </summary>
    public long GetDecompressedSize()
    {
      // Returns remoteFileLastModified, taken from the gzip header by PrepareArchive, passed
      // through TimeConverter.H; the field is 0 before any entry is read and after Reset.
      long retval = TimeConverter.H(remoteFileLastModified);

      return retval;
    }

    /// <summary>
    /// Sets the input data stream. If set then data will be read here instead of from a file.
    /// </summary>
    public void SetInputStream(NativeStream s)
    {
      // When set, Compress and AppendCompressed read from this stream instead of opening
      // uncompressedFileName, close it when they finish, and skip the file-time header field.
      uncomprInStream = s;
    }

    /// <summary>
    /// Compress and add file.
    /// </summary>
    public void Compress()
    {
      // Mode 1 is dispatched before the j() check and dRN(), so CompressUnix runs without those
      // guards.
      if (compressionMode == 1)
      {
        CompressUnix();
        return;
      }

      if (j())
      {
        xS(125, "Component is busy.");
      }

      // Fields are copied to locals so that cleanup acts on the streams this call used; a
      // caller-supplied k is closed here only when p is set.
      NativeStream archiveOutStreamCpy = k;

      GzipCompressor comp_out = null;

      NativeStream uncomprInStreamCpy = uncomprInStream;

      try
      {
        // Returning here still passes through finally, which sets jjq to 1.
        if (!dRN())
        {
          return;
        }

        // Compares FileHelper.Ne() of the archive name and the source name so a file is not read
        // and written at once; with a stream source the source side is the empty string.
        if (!jkd.Equals(""))
        {
          string origArchiveFileName = new FileHelper(jkd).Ne();
          string origFileName = (uncomprInStreamCpy != null ? "" : new FileHelper(uncompressedFileName).Ne());
          if (origArchiveFileName.Equals(origFileName))
          {
            xS(112, "File cannot be compressed to itself.");
          }
        }

        // xN receives index 0 and may set cancelflagout[0], which ends the call before any stream
        // is opened.
        bool[] cancelflagout = new bool[1];

        xN(0, cancelflagout);

        if (cancelflagout[0])
        {
          return;
        }

        // jkc holds the expected total for progress: the length of the source file, or dmv() of
        // the stream, with 0 when dmv() throws.
        if (uncomprInStreamCpy == null)
        {
          jkc = new FileHelper(uncompressedFileName).I();
        }
        else
        {
          try
          {
            jkc = uncomprInStreamCpy.dmv();
          }
          catch (System.Exception)
          {
            jkc = 0;
          }
        }

        // State 2 marks compression in progress; SetFileName refuses changes while it holds.
        jjq = 2;

        if (archiveOutStreamCpy == null)
        {
          // With no k and an empty jkd the output is null, and GzipCompressor receives null.
          archiveOutStreamCpy = (!jkd.Equals("") ? new EdiWriter(jkd) : null);
        }

        comp_out = new GzipCompressor(archiveOutStreamCpy, jjr, (R ? this : null));

        if (uncomprInStreamCpy == null)
        {
          uncomprInStreamCpy = new ContentReader(uncompressedFileName);
        }

        // A derived name stays in nativeFileName for later calls until Reset or SetOutputName
        // changes it.
        if (nativeFileName.Equals(""))
        {
          nativeFileName = GetCompressedName();
        }

        comp_out.w(gzipFileComment);
        comp_out.c(nativeFileName);

        // This tests the field uncomprInStream, not the local copy, so the file time from M() is
        // written only when the source is uncompressedFileName.
        if (uncomprInStream == null)
        {
          comp_out.s(new FileHelper(uncompressedFileName).M());
        }

        comp_out.r(jka);

        byte[] buffer = new byte[ComponentBase.d];
        int bytesread;

        // Reads up to ComponentBase.d bytes at a time until the source returns 0 or f is set; jkb
        // grows by each chunk, e.g. a 10-byte source read in 4-byte chunks passes 4, 8 and then
        // 10.
        while ((bytesread = uncomprInStreamCpy.kQ(buffer, 0, ComponentBase.d)) > 0 && (!f))
        {
          jkb = jkb + bytesread;

          if (!R)
          {
            U(null, 0, jkd, jkb);
          }

          comp_out.kE(buffer, 0, bytesread);

          ddC(0);
        }

        uncomprInStreamCpy.ddm();
        comp_out.ddm();

        // The output is closed when this method opened it (k was null) or when p is set for a
        // supplied stream.
        if (k == null || p)
        {
          archiveOutStreamCpy.ddm();
        }

        // After a stop through f, b decides whether FileHelper.e() is applied to the archive jkd,
        // and f is then cleared for the next call.
        if (f && b)
        {
          new FileHelper(jkd).e();
          f = false;
        }

        jjq = 1;
        base.H(0);
        ddC(0);
      }
      catch (Exception e)
      {
        // Every stream this call may have opened, and any open reader, is closed with errors
        // ignored; the original exception then goes to P.
        try
        {
          if (uncomprInStreamCpy != null)
          {
            uncomprInStreamCpy.ddm();
          }

          if (comp_out != null)
          {
            comp_out.ddm();
          }

          if (archiveOutStreamCpy != null)
          {
            archiveOutStreamCpy.ddm();
          }

          if (gzipFile != null)
          {
            gzipFile.ddm();
          }
        }
        catch (Exception)
        {
        }

        P(e);
      }
      finally
      {
        jjq = 1;
      }
    }


    /// <summary>
    /// Compresses the source with the Unix compress method.
    /// </summary>
    private void CompressUnix()
    {
      // Unlike Compress, this path has no j() check, dRN() call, xN event or same-file check, and
      // its finally closes the output even when it came from k.
      NativeStream archiveOutStreamCpy = k;

      if (archiveOutStreamCpy == null)
      {
        try
        {
          archiveOutStreamCpy = new EdiWriter(jkd);
        }
        catch (System.IO.IOException)
        {
          // A failure to open jkd becomes code 112; a failure to open the source file becomes code
          // 111.
          throw new EdiException(112, "Unable to write to specified archive file.");
        }
      }

      NativeStream uncomprInStreamCpy = uncomprInStream;

      if (uncomprInStreamCpy == null)
      {
        try
        {
          uncomprInStreamCpy = new ContentReader(uncompressedFileName);
        }
        catch (System.IO.IOException)
        {
          throw new EdiException(111, "File " + uncompressedFileName + " not found.");
        }
      }

      try
      {
        try
        {
          jkc = uncomprInStreamCpy.dmv();
        }
        catch (System.Exception)
        {
          jkc = 0;
        }

        // ArchiveCodec.e does the whole transfer with jjx from the constructor and the length jkc;
        // an IOException from it is rethrown as code 150 carrying the original message.
        ArchiveCodec.e(uncomprInStreamCpy, archiveOutStreamCpy, jjx, jkc);
      }
      catch (System.IO.IOException e)
      {
        throw new EdiException(150, e.Message);
      }
      finally
      {
        try
        {
          if (archiveOutStreamCpy != null)
          {
            archiveOutStreamCpy.ddm();
          }

          if (uncomprInStreamCpy != null)
          {
            uncomprInStreamCpy.ddm();
          }
        }
        catch (System.IO.IOException)
        {
        }
      }
    }


    /// <summary>
    /// Decompress the contents of the compressed archive.
    /// </summary>
    public void ProcessEntries()
    {
      ((AuthenticatorBase)this).j();
      // Mode 1 extracts a single item through DecompressUnix and returns; the gzip path below may
      // extract several.
      if (compressionMode == 1)
      {
        DecompressUnix();
        return;
      }

      EnsureReader();

      ((AuthenticatorBase)this).j();

      try
      {
        // PrepareArchive reads the next header and CompressEntry writes that item's data, then
        // clears entryPrepared so that the next pass reads a new header; the PrepareArchive call
        // inside CompressEntry does nothing while the entry is already prepared.
        while (HasMoreEntries())
        {
          PrepareArchive();
          CompressEntry();
        }
      }
      catch (EdiException e)
      {
        // A code 102 error after at least one complete item is passed to D with code 154 and the
        // item count instead of being thrown, so items before the junk stay extracted; the same
        // error on the first item is rethrown.
        if (gzipTotalEntries > 0 && e.G() == 102)
        {
          D("Trailing garbage data detected.", 154, gzipTotalEntries, "");
        }
        else
        {
          throw e;
        }
      }

      try
      {
        // The reader is closed once all items are done, but gzipFile keeps the reference until dQB
        // or dRS clears it.
        if (gzipFile != null)
        {
          gzipFile.ddm();
        }
      }
      catch (System.IO.IOException)
      {
      }
    }

    /// <summary>
    /// Decompresses the next item from the archive.
    /// </summary>
    public void CompressEntry()
    {
      // f is cleared first so that a stop left from an earlier call does not end this item at
      // once.
      f = false;

      if (j())
      {
        xS(125, "Component is busy.");
      }

      // jju, jkd or a non-empty decomprBytes must name the archive; otherwise xS is called with
      // code 119.
      if (jju == null && jkd.Equals("") && (decomprBytes == null || decomprBytes.Length == 0))
      {
        xS(119, "A valid archive stream or filename must be specified.");
      }

      if (compressionMode == 1)
      {
        DecompressUnix();
        return;
      }

      try
      {
        jkb = 0;
        // Progress restarts at 0, and jkc takes the length of the archive file named by jkd, not
        // the length of the item.
        jkc = new FileHelper(jkd).I();

        EnsureReader();
        PrepareArchive();
        // State 3 marks the extraction of one item.
        jjq = 3;

        bool[] cancelflagout = new bool[1];

        xN(gzipTotalEntries, cancelflagout);

        // When the xN listener cancels, the item's data is read through DrainStream without being
        // written anywhere.
        if (cancelflagout[0])
        {
          DrainStream(gzipFile, 0);
        }
        else
        {
          if (!basePath.Equals(""))
          {
            // WG() is called on a FileHelper for basePath before writing; basePath already ends in
            // a separator from SetBasePath, so the target is a plain concatenation, e.g. "out/" +
            // "data.txt".
            new FileHelper(basePath).WG();
          }

          String eafp = (basePath.Length > 0 ? basePath + uncompressedFileName : uncompressedFileName);

          // F receives the target path, the item name, the reader and the header time; a true
          // result sends the rest of the data through DrainStream.
          bool lcancel = F(eafp, nativeFileName, gzipFile, gzipFile.U(), 0, false, null);

          if (lcancel)
          {
            DrainStream(gzipFile, 0);
          }
        }

        // After a stop through f, the item is not counted and dlm() and n() are skipped.
        if (!f)
        {
          gzipFile.dlm();
          gzipFile.n();

          // H receives the index before the increment: the first item reports 0 and leaves
          // gzipTotalEntries at 1, which GetUncompressedName then uses for the next name.
          base.H(gzipTotalEntries++);

          ddC(0);
        }

        jjq = 1;
        entryPrepared = false;
      }
      catch (Exception e)
      {
        try
        {
          if (gzipFile != null)
          {
            gzipFile.ddm();
          }
        }
        catch (Exception)
        {
        }

        P(e);
      }
      finally
      {
        // The finally overwrites the 1 set above with 0, so a finished extraction ends in state 0;
        // DecompressUnix treats any state other than 1 as needing PrepareArchive.
        jjq = 0;
      }
    }

    /// <summary>
    /// Reads and discards the rest of s, which must be a GzipReader because of the cast; each chunk
    /// updates jkb from dTa() and calls ddC(0), and f ends the loop early.
    /// </summary>
    private void DrainStream(NativeStream s, int reserved)
    {
      byte[] bytesRead = new byte[ComponentBase.d];

      while (s.kQ(bytesRead, 0, bytesRead.Length) > 0 && (!f))
      {
        jkb = ((GzipReader)s).dTa();
        ddC(0);
      }
    }

    /// <summary>
    /// Fills nativeFileName, uncompressedFileName, gzipFileComment and remoteFileLastModified for
    /// the next item and sets entryPrepared; while entryPrepared is true, further calls change
    /// nothing.
    /// </summary>
    public void PrepareArchive()
    {
      if (j())
      {
        xS(125, "Component is busy.");
      }

      if (jju == null && jkd.Equals("") && (decomprBytes == null || decomprBytes.Length == 0))
      {
        xS(119, "A valid archive filename must be specified.");
      }

      try
      {
        if (entryPrepared == false)
        {
          if (compressionMode == 1)
          {
            string decompressedfilename = "";
            if (!jkd.Equals(""))
            {
              decompressedfilename = D(jkd);

              // Applied to the result of D(jkd): a trailing ".Z" (ordinal, case-sensitive) is cut,
              // so "data.Z" gives "data", while any other name such as "data.z" becomes
              // "data.z.uncompressed".
              if (decompressedfilename.EndsWith(".Z", System.StringComparison.Ordinal))
              {
                decompressedfilename = decompressedfilename.Substring(0, decompressedfilename.LastIndexOf(".Z", System.StringComparison.Ordinal));
              }
              else
              {
                decompressedfilename = decompressedfilename + ".uncompressed";
              }
            }
            else
            {
              // With neither a name nor bytes, the method returns without marking the entry
              // prepared.
              if (decomprBytes == null || decomprBytes.Length == 0)
              {
                return;
              }
              decompressedfilename = "temp.uncompressed";
            }

            // In this mode the item name and the output name are the same; DecompressUnix writes
            // to basePath followed by this name.
            nativeFileName = decompressedfilename;
            uncompressedFileName = decompressedfilename;

            this.entryPrepared = true;

            return;
          }
          else
          {
            EnsureReader();

            // When no item remains, the name and time fields keep their old values but
            // entryPrepared is still set.
            if (HasMoreEntries())
            {
              gzipFile.duT(jjr);

              gzipFile.D();

              gzipFileComment = gzipFile.A();
              nativeFileName = gzipFile.b();

              // The header name is replaced by GetCompressedName only when ByteConverter.wM
              // accepts it and SuggestCompressedName was switched on through ddB.
              if (ByteConverter.wM(nativeFileName) && suggestCompressedName)
              {
                nativeFileName = GetCompressedName();
              }

              // Computed after nativeFileName, because GetUncompressedName prefers that name.
              uncompressedFileName = GetUncompressedName();

              remoteFileLastModified = gzipFile.U();
            }

            this.entryPrepared = true;
          }
        }
      }
      catch (System.IO.IOException e)
      {
        try
        {
          if (gzipFile != null)
          {
            gzipFile.ddm();
          }
        }
        catch (System.IO.IOException)
        {
        }

        // The reader is dropped after any header error, so the next EnsureReader starts over from
        // the source.
        gzipFile = null;
        throw new EdiException(e);
      }
    }

    /// <summary>
    /// Returns the component to its defaults: dQB("") closes and forgets the reader and the
    /// in-memory archive, the mode goes back to 0, and names, paths, streams and the timestamp are
    /// cleared; payloadBytes goes back to AuthenticatorBase.d rather than null.
    /// </summary>
    public void Reset()
    {
      dQB("");

      j(false);

      L(false);
      SetBasePath("");

      base.X("");

      f = false;

      compressionMode = 0;

      uncomprInStream = null;
      decomprBytes = null;

      payloadBytes = AuthenticatorBase.d;

      gzipFileComment = "";

      uncompressedFileName = "";
      nativeFileName = "";

      remoteFileLastModified = 0;

      entryPrepared = false;
    }

    /// <summary>
    /// Chooses the name written into a gzip header: uncompressedFileName when set; otherwise jkd
    /// without a ".gz" ending, checked case-insensitively and only when jkd is longer than 4
    /// characters; otherwise jkd + ".zipped". D is applied last. E.g. jkd "Logs.GZ" gives "Logs",
    /// and jkd "a.gz" (4 characters) gives "a.gz.zipped".
    /// </summary>
    private string GetCompressedName()
    {
      string csFileName = jkd + ".zipped";

      if (!uncompressedFileName.Equals(""))
      {
        csFileName = uncompressedFileName;
      }
      else
      {
        if (jkd.Length > 4)
        {
          string jarfilelower = jkd.ToLower(System.Globalization.CultureInfo.InvariantCulture);

          if (jarfilelower.EndsWith(".gz", System.StringComparison.Ordinal))
          {
            csFileName = jkd.Substring(0, jkd.Length - 3);
          }
        }
      }

      String retval = D(csFileName);

      return retval;
    }

    /// <summary>
    /// Chooses the output name for an extracted item: the header name when set; otherwise jkd
    /// without ".gz", plus "." and the item index for items after the first; otherwise jkd + "." +
    /// index + ".unzipped". E.g. jkd "x.tar.gz" gives "x.tar" for item 0 and "x.tar.2" for item 2,
    /// and jkd "a.gz" gives "a.gz.0.unzipped".
    /// </summary>
    private string GetUncompressedName()
    {
      string ucFileName = jkd + "." + gzipTotalEntries + ".unzipped";
      if (!nativeFileName.Equals(""))
      {
        ucFileName = nativeFileName;
      }
      else
      {
        if (jkd.Length > 4)
        {
          string jarfilelower = jkd.ToLower(System.Globalization.CultureInfo.InvariantCulture);
          if (jarfilelower.EndsWith(".gz", System.StringComparison.Ordinal))
          {
            ucFileName = jkd.Substring(0, jkd.Length - 3) + (gzipTotalEntries > 0 ? "." + gzipTotalEntries : "");
          }
        }
      }

      ucFileName = D(ucFileName);

      return ucFileName;
    }

    /// <summary>
    /// Decompresses an archive made with the Unix compress method.
    /// </summary>
    private void DecompressUnix()
    {
      if (j())
      {
        xS(125, "Component is busy.");
      }

      // This check does not count jju, so a stream-only source still needs jkd or decomprBytes to
      // pass it.
      if (jkd.Equals("") && (decomprBytes == null || decomprBytes.Length == 0))
      {
        xS(119, "A valid archive filename must be specified.");
      }

      // Any state other than 1 triggers PrepareArchive, so uncompressedFileName is derived from
      // jkd before the output file is created.
      if (jjq != 1)
      {
        PrepareArchive();
      }

      NativeStream fileInStreamCpy = null;
      NativeStream uncomprOutStreamCpy = null;
      bool closeInputStream = true;


      try
      {
        // A supplied jju comes first and is closed afterwards only when i is true; otherwise the
        // file jkd is used, and failing that the bytes.
        if (jju != null)
        {
          fileInStreamCpy = jju;
          closeInputStream = i;
        }
        else
        {
          if (!jkd.Equals(""))
          {
            fileInStreamCpy = new ContentReader(jkd);
          }
          else
          {
            fileInStreamCpy = new ByteStream(decomprBytes);
          }
        }

        // An IOException from opening either side, including this output file, is reported as code
        // 119 naming jkd.
        uncomprOutStreamCpy = new EdiWriter(basePath + uncompressedFileName);
      }
      catch (System.IO.IOException)
      {
        throw new EdiException(119, "Archive file " + jkd + " was not found.");
      }

      try
      {
        try
        {
          jkc = fileInStreamCpy.dmv();
        }
        catch (System.Exception)
        {
          jkc = 0;
        }
        // ArchiveCodec.n does the whole transfer with jjx and the input length jkc, which is 0
        // when dmv() throws.
        ArchiveCodec.n(fileInStreamCpy, uncomprOutStreamCpy, jjx, jkc);
      }
      catch (System.IO.IOException e)
      {
        throw new EdiException(e);
      }
      finally
      {
        try
        {
          if (closeInputStream && (fileInStreamCpy != null))
          {
            fileInStreamCpy.ddm();
          }

          if (uncomprOutStreamCpy != null)
          {
            uncomprOutStreamCpy.ddm();
          }
        }
        catch (System.IO.IOException)
        {
        }
      }
    }

    /// <summary>
    /// Compresses the source and appends it to the archive file.
    /// </summary>
    public void AppendCompressed()
    {
      // The checks run in this order before any stream is opened: mode 1 throws code 702, then xS
      // is called with 121 for in-memory archives, 119 for an empty jkd and 125 when j() is true,
      // and finally the xN event may cancel.
      bool[] cancelflagout = new bool[1];

      if (compressionMode == 1)
      {
        throw new EdiException(702, "Append is not supported by the UnixCompress compression method.");
      }

      if ((decomprBytes != null) && (decomprBytes.Length > 0))
      {
        xS(121, "Append not supported for in-memory archives.");
      }

      if (jkd.Length == 0)
      {
        xS(119, "A valid archive filename must be specified.");
      }

      if (j())
      {
        xS(125, "Component is busy.");
      }

      xN(0, cancelflagout);

      if (cancelflagout[0])
      {
        return;
      }

      NativeStream zosCpy = null;
      GzipCompressor zipcomp_out = null;

      NativeStream uncomprInStreamCpy = uncomprInStream;

      try
      {
        jkb = 0;

        if (!jkd.Equals(""))
        {
          string origArchiveFileName = new FileHelper(jkd).Ne();
          string origFileName = (uncomprInStreamCpy != null ? "" : new FileHelper(uncompressedFileName).Ne());
          if (origArchiveFileName.Equals(origFileName))
          {
            xS(112, "File cannot be compressed to itself.");
          }
        }

        if (uncomprInStreamCpy == null)
        {
          jkc = new FileHelper(uncompressedFileName).I();
        }
        else
        {
          try
          {
            jkc = uncomprInStreamCpy.dmv();
          }
          catch (System.Exception)
          {
            jkc = 0;
          }
        }

        jjq = 2;

        // k is not used here; the writer for jkd always gets true as its second argument, unlike
        // the one in Compress.
        zosCpy = (!jkd.Equals("") ? new EdiWriter(jkd, true) : null);

        zipcomp_out = new GzipCompressor(zosCpy, jjr, (R ? this : null));

        if (uncomprInStreamCpy == null)
        {
          uncomprInStreamCpy = new ContentReader(uncompressedFileName);
        }

        if (nativeFileName.Equals(""))
        {
          nativeFileName = GetCompressedName();
        }

        zipcomp_out.w(gzipFileComment);
        zipcomp_out.c(nativeFileName);

        if (uncomprInStream == null)
        {
          zipcomp_out.s(new FileHelper(uncompressedFileName).M());
        }

        zipcomp_out.r(jka);

        byte[] buffer = new byte[ComponentBase.d];
        int bytesread;

        while ((bytesread = uncomprInStreamCpy.kQ(buffer, 0, ComponentBase.d)) > 0 && (!f))
        {
          jkb = jkb + bytesread;

          if (!R)
          {
            U(null, 0, jkd, jkb);
          }

          zipcomp_out.kE(buffer, 0, bytesread);

          ddC(0);
        }

        uncomprInStreamCpy.ddm();
        zipcomp_out.ddm();

        // Always closed, because this method always opens the output itself.
        zosCpy.ddm();

        if (f && b)
        {
          new FileHelper(jkd).e();
          f = false;
        }

        jjq = 1;

        base.H(0);
      }
      catch (System.Exception e)
      {
        try
        {
          if (uncomprInStreamCpy != null)
          {
            uncomprInStreamCpy.ddm();
          }

          if (zipcomp_out != null)
          {
            zipcomp_out.ddm();
          }

          if (zosCpy != null)
          {
            zosCpy.ddm();
          }

          if (gzipFile != null)
          {
            gzipFile.ddm();
          }
        }
        catch (System.Exception)
        {
        }
        P(e);
      }
      finally
      {
        jjq = 1;
      }
    }

    /// <summary>
    /// Releasing the gzipFile by calling its close() method
    /// </summary>

    protected internal override void dRS()
    {
      // gzipFile is null afterwards even if closing throws, and that error is wrapped in
      // EdiException.
      if (gzipFile != null)
      {
        try
        {
          gzipFile.ddm();
        }
        catch (System.Exception e)
        {
          throw new EdiException(e);
        }
        finally
        {
          gzipFile = null;
        }
      }
    }

    /// <summary>
    /// Number of gzip items fully extracted from the current reader; reset when EnsureReader opens
    /// one, and used by GetUncompressedName and for the count passed to D.
    /// </summary>
    private int gzipTotalEntries = 0;
    /// <summary>
    /// True from PrepareArchive reading a header until CompressEntry finishes that item; Size uses
    /// it to choose between the reader and the source file.
    /// </summary>
    private bool entryPrepared = false;
    /// <summary>
    /// Reader over the archive; null until EnsureReader runs and again after dQB, dRS or a header
    /// error.
    /// </summary>
    private GzipReader gzipFile = null;
    protected internal string basePath = "";
    /// <summary>
    /// 0 selects gzip and 1 the ArchiveCodec path; only SetOperation and Reset change it.
    /// </summary>
    private int compressionMode = 0;
    private NativeStream uncomprInStream = null;
    /// <summary>
    /// In-memory archive for extraction, used by EnsureReader only when jju is null and jkd is
    /// empty.
    /// </summary>
    private byte[] decomprBytes = null;
    private byte[] payloadBytes = AuthenticatorBase.d;
    /// <summary>
    /// Set through the SuggestCompressedName item in ddB.
    /// </summary>
    private bool suggestCompressedName = false;
    private String gzipFileComment = "";
    /// <summary>
    /// Name written into the gzip header when compressing; when extracting, the name read from it.
    /// </summary>
    private String nativeFileName = "";
    /// <summary>
    /// Source path when compressing; output name under basePath when extracting.
    /// </summary>
    private String uncompressedFileName = "";
    private long remoteFileLastModified = 0;
  }
}
