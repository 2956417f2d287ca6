/*
 * Decompresses one compressed input into a file, either through UncompressStream when
 * compressionMode is 0 or through LzwDecoder when it is 1. The input is taken from the BodyStream
 * in f if set, else from the file path in kii, else from the inputBytes array. Prepare works out
 * the output names once for each entry, guarded by the prepared flag, and Execute then extracts
 * into baseDirectory and advances fileIndex. The decoder field is shared by these methods:
 * OpenDecoder creates it lazily, and ResetAndClose, CloseDecoder and the error paths close and
 * clear it so that the next call reopens it.
 */
using System;

namespace ConnectionProperties {
  internal sealed class UncompressTask : ComponentBase, IComponent {

    /// <summary>
    /// Incremented after each completed Execute, used in suggested output names, and reset to 0
    /// whenever OpenDecoder builds a new decoder.
    /// </summary>
    private int fileIndex = 0;
    /// <summary>
    /// Set by Prepare. It is cleared when a new decoder is opened and after Execute completes, so
    /// the next entry's header is read again.
    /// </summary>
    private bool prepared = false;
    private UncompressStream decoder = null;
    protected internal string baseDirectory = "";
    /// <summary>
    /// 1 selects the LzwDecoder path; any other value uses UncompressStream.
    /// </summary>
    private int compressionMode = 0;
    private BodyStream targetStream = null;
    private byte[] inputBytes = null;
    private byte[] extraBytes = ConfigurableBase.EmptyBytes;
    private bool suggestCompressedName = false;
    private string fileComment = "";
    private string outputPath = "";
    private string fileName = "";
    private long entrySize = 0L;

    /// <summary>
    /// The source is stored in o only when it is a StreamHandle; any other source is ignored.
    /// </summary>
    public UncompressTask(object source, object owner) : base(owner) {
      if (source is StreamHandle) {
        o = (StreamHandle)source;
      }
    }

    /// <summary>
    /// When offset is nonzero, count bytes are copied into a fresh array so that K receives data
    /// starting at index 0. With offset 0 the original buffer is passed as it is, together with
    /// count.
    /// </summary>
    public void WriteBytes(byte[] buffer, int offset, int count) {
      byte[] data = buffer;
      if (offset != 0) {
        data = new byte[count];
        Array.Copy(buffer, offset, data, 0, count);
      }
      K(data, count, kii, kig);
    }

    public void SetOutputPath(string value) {
      if (this.a()) {
        this.O(125, "Component is busy.");
      }
      outputPath = base.E(value);
    }

    public string GetFileName() {
      return fileName;
    }

    public void SetFileName(string value) {
      if (kht == 2) {
        this.O(125, "Component is busy.");
      }
      fileName = U(value);
    }

    /// <summary>
    /// After Prepare the size comes from the decoder. Before that, a FilePath built from the file
    /// name is asked instead, and -1 is returned when its L() check fails.
    /// </summary>
    public long GetDecompressedSize() {
      if (prepared) {
        return this.decoder.F();
      }
      FilePath path = new FilePath(GetFileName());
      if (path.L()) {
        return path.T();
      }
      return -1L;
    }

    /// <summary>
    /// Values other than 0 and 1 are ignored silently, and the previous mode stays.
    /// </summary>
    public void SetCompressionMode(int mode) {
      if (mode == 0 || mode == 1) {
        compressionMode = mode;
      }
    }

    /// <summary>
    /// Does nothing while a decoder exists. If none of the three sources is set, the decoder stays
    /// null. On an IOException any partly built decoder is closed, its close errors are swallowed,
    /// and the error is rethrown as PgpException without resetting fileIndex or prepared.
    /// </summary>
    private void OpenDecoder() {
      if (this.decoder == null) {
        try {
          if (this.f != null) {
            this.decoder = new UncompressStream(this.f);
            this.decoder.U(khw);
          } else if (kii.Length > 0) {
            this.decoder = new UncompressStream(new FileByteSource(kii));
          } else if (inputBytes != null && inputBytes.Length > 0) {
            this.decoder = new UncompressStream(new MemoryByteSource(inputBytes));
          }
        } catch (System.IO.IOException ex) {
          try {
            if (this.decoder != null) {
              this.decoder.Yml();
            }
          } catch (System.IO.IOException) { }
          throw new PgpException(ex);
        }
        fileIndex = 0;
        prepared = false;
      }
    }

    /// <summary>
    /// A PgpException from opening is swallowed, so this returns false when there is no decoder or
    /// when decoder.L() is true, and otherwise returns decoder.U().
    /// </summary>
    public bool TryOpenStream() {
      try {
        OpenDecoder();
      } catch (PgpException) {
      }
      return this.decoder != null && !this.decoder.L() ? this.decoder.U() : false;
    }

    /// <summary>
    /// An entry given only by name reads the property; an entry with a value writes it and returns
    /// "". FileDecompressedSize can only be read: given a value, it falls through to the base
    /// class.
    /// </summary>
    protected internal override string GetStringProperty(SettingEntry entry) {
      if (entry.MatchesKey("writetoprogressevent")) {
        if (entry.IsNameOnly()) {
          return string.Concat(BE());
        }
        s(entry.GetBool());
      } else if (entry.MatchesKey("FileComment")) {
        if (entry.IsNameOnly()) {
          return fileComment;
        }
        fileComment = entry.GetValueAsString();
      } else if (entry.MatchesKey("FileDecompressedSize") && entry.IsNameOnly()) {
        return string.Concat(GetDecompressedSize());
      } else if (entry.MatchesKey("SuggestCompressedName")) {
        if (entry.IsNameOnly()) {
          return string.Concat(suggestCompressedName);
        }
        suggestCompressedName = entry.GetBool();
      } else {
        return base.GetStringProperty(entry);
      }
      return "";
    }

    /// <summary>
    /// The base reset runs first. The decoder is set to null even when closing it throws, so a
    /// later OpenDecoder starts fresh.
    /// </summary>
    public override void ResetAndClose(string value) {
      base.ResetAndClose(value);
      inputBytes = null;

      if (this.decoder != null) {
        try {
          try {
            this.decoder.Yml();
          } catch (System.IO.IOException ex) {
            throw new PgpException(ex);
          }
        } finally {
          this.decoder = null;
        }
      }
    }

    /// <summary>
    /// A separator is appended unless value is empty or already ends in a slash or backslash, so
    /// "out" becomes "out" followed by kid. Execute relies on this when it concatenates
    /// baseDirectory and fileName.
    /// </summary>
    public void SetBaseDirectory(string value) {
      baseDirectory = U(value);
      if (!(value.Equals("") || IsDirectoryPath(value))) {
        baseDirectory = string.Concat(baseDirectory, ComponentBase.kid);
      }
    }

    /// <summary>
    /// An empty path returns false.
    /// </summary>
    protected internal bool IsDirectoryPath(string path) {
      if (path.Length == 0) {
        return false;
      }
      char last = path[path.Length - 1];
      return last == '/' || last == '\\';
    }

    public void Execute() {
      khv = false;
      if (this.a()) {
        this.O(125, "Component is busy.");
      }

      // At least one input source must be set, or O raises error 119.
      if (!(this.f != null || !kii.Equals("") || inputBytes != null && inputBytes.Length > 0)) {
        this.O(119, "A valid archive stream or filename must be specified.");
      }

      if (compressionMode == 1) {
        DecompressLzw();
      } else {
        try {
          try {
            kig = 0L;
            kih = new FilePath(kii).T();
            OpenDecoder();
            Prepare();
            kht = 3;
            // A one-element array is used so that c can report back whether this entry should be
            // skipped.
            bool[] skip = new bool[1];
            c(fileIndex, skip);
            if (skip[0]) {
              // A skipped entry is still read to its end so that the decoder moves past it.
              ReadToEnd(this.decoder, 0);
            } else {
              if (!baseDirectory.Equals("")) {
                new FilePath(baseDirectory).Gj();
              }
              string target = baseDirectory.Length > 0 ? string.Concat(baseDirectory, fileName) : fileName;
              // A target whose full path falls outside baseDirectory, such as one containing
              // "../", is rejected with error 119.
              if (baseDirectory.Length > 0 && !IsWithinBaseDirectory(target)) {
                this.O(119, "Output file name resolves outside of the base directory.");
              }
              // If F returns false, the rest of the entry's data is drained from the decoder.
              if (!F(target, outputPath, this.decoder, this.decoder.c(), 0, false, null)) {
                ReadToEnd(this.decoder, 0);
              }
            }
            // Unless khv is set, the decoder calls Ytm and w, O receives the index before it is
            // incremented, and fileIndex moves on to the next entry.
            if (!khv) {
              this.decoder.Ytm();
              this.decoder.w();
              int index = fileIndex;
              fileIndex = index + 1;
              this.O(index);
              Xz(0);
            }
            kht = 1;
            prepared = false;
          } catch (System.Exception ex) {
            try {
              if (this.decoder != null) {
                this.decoder.Yml();
              }
            } catch (System.Exception) { }
            g(ex);
          }
        } finally {
          kht = 0;
        }
      }
    }

    /// <summary>
    /// Both paths are made absolute, and the root gets a trailing separator so that a base of
    /// C:\out does not match C:\outside\x. The comparison ignores case.
    /// </summary>
    private bool IsWithinBaseDirectory(string target) {
      string root = System.IO.Path.GetFullPath(baseDirectory);
      if (!IsDirectoryPath(root)) {
        root += System.IO.Path.DirectorySeparatorChar;
      }
      string full = System.IO.Path.GetFullPath(target);
      return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Reads chunks until the stream is empty or khv is set. The stream must be an
    /// UncompressStream, or the cast throws InvalidCastException.
    /// </summary>
    private void ReadToEnd(BodyStream stream, int mode) {
      byte[] chunk = new byte[ComponentBase.kic];
      while (stream.pm(chunk, 0, chunk.Length) > 0 && !khv) {
        kig = ((UncompressStream)stream).YGX();
        Xz(0);
      }
    }

    /// <summary>
    /// In LZW mode no stream is opened and only names are derived. With no path and no bytes it
    /// returns without setting prepared. With bytes only, the name is temp.uncompressed. Otherwise,
    /// when c(kii) gives a.bin, the name becomes a.bin.uncompressed.
    /// </summary>
    public void Prepare() {
      if (this.a()) {
        this.O(125, "Component is busy.");
      }
      if (!(this.f != null || !kii.Equals("") || inputBytes != null && inputBytes.Length > 0)) {
        this.O(119, "A valid archive filename must be specified.");
      }
      try {
        if (!prepared) {
          if (compressionMode == 1) {
            string name;
            if (kii.Equals("")) {
              if (!(inputBytes != null && inputBytes.Length > 0)) {
                return;
              }
              name = "temp.uncompressed";
            } else {
              name = c(kii);
              // Names ending in .Z are passed to StringUtil.wt together with the index of their
              // last .Z.
              if (name.EndsWith(".Z", System.StringComparison.Ordinal)) {
                name = StringUtil.wt(name, 0, name.LastIndexOf(".Z", System.StringComparison.Ordinal));
              } else {
                name += ".uncompressed";
              }
            }
            outputPath = name;
            fileName = name;
            prepared = true; // only need to do this once
            return;
          }
          OpenDecoder();
          // Header details are read only when TryOpenStream succeeds, but prepared is set either
          // way.
          if (TryOpenStream()) {
            this.decoder.D(khu);
            this.decoder.H();
            fileComment = this.decoder.K();
            outputPath = this.decoder.E();
            // When StringUtil.qR(outputPath) holds and SuggestCompressedName is on, the stored
            // name is replaced by a suggested one.
            if (StringUtil.qR(outputPath) && suggestCompressedName) {
              outputPath = SuggestCompressedName();
            }
            fileName = SuggestOutputName();
            entrySize = this.decoder.c();
          }
          prepared = true; // only need to do this once
        }
      } catch (System.IO.IOException ex) {
        try {
          if (this.decoder != null) {
            this.decoder.Yml();
          }
        } catch (System.IO.IOException) {
        }
        this.decoder = null;
        throw new PgpException(ex);
      }
    }

    /// <summary>
    /// A set fileName wins. Otherwise a kii longer than four characters that ends in .gz, in any
    /// case, goes through StringUtil.wt with length - 3, and anything else gets .zipped appended,
    /// so a.tar becomes a.tar.zipped.
    /// </summary>
    private string SuggestCompressedName() {
      string name = kii + ".zipped";
      if (!fileName.Equals("")) {
        name = fileName;
      } else if (kii.Length > 4) {
        string lower = kii.ToLower(System.Globalization.CultureInfo.InvariantCulture);
        if (lower.EndsWith(".gz", System.StringComparison.Ordinal)) {
          name = StringUtil.wt(kii, 0, kii.Length - 3);
        }
      }

      return c(name);
    }

    /// <summary>
    /// A set outputPath wins. The default adds the index, so x.bin with fileIndex 2 becomes
    /// x.bin.2.unzipped. The .gz branch adds "." and the index only when the index is above 0.
    /// </summary>
    private string SuggestOutputName() {
      string name = kii + "." + fileIndex + ".unzipped";

      if (!outputPath.Equals("")) {
        name = outputPath;
      } else if (kii.Length > 4) {
        string lower = kii.ToLower(System.Globalization.CultureInfo.InvariantCulture);
        if (lower.EndsWith(".gz", System.StringComparison.Ordinal)) {
          name = StringUtil.wt(kii, 0, kii.Length - 3) + (fileIndex > 0 ? "." + fileIndex : "");
        }
      }

      return c(name);
    }

    /// <summary>
    /// Prepare runs unless kht is already 1. An external stream in f is closed only when khw is
    /// true, while file and memory sources created here are always closed. Output goes to
    /// baseDirectory plus fileName.
    /// </summary>
    private void DecompressLzw() {
      BodyStream input, output;
      bool closeInput;
      if (this.a()) {
        this.O(125, "Component is busy.");
      }
      if (!(this.f != null || !kii.Equals("") || inputBytes != null && inputBytes.Length > 0)) {
        this.O(119, "A valid archive filename must be specified.");
      }
      if (kht != 1) {
        Prepare();
      }
      input = null;
      output = null;
      closeInput = true;
      try {
        if (this.f != null) {
          input = this.f;
          closeInput = khw;
        } else if (!kii.Equals("")) {
          input = new FileByteSource(kii);
        } else {
          input = new MemoryByteSource(inputBytes);
        }
        output = new FileOutputSink(baseDirectory + fileName);
      } catch (System.IO.IOException) {
        // Any IOException while opening either end is reported with error 119 naming kii, even
        // when the input comes from memory.
        throw new PgpException(119, "Archive file " + kii + " was not found.");
      }
      try {
        try {
          try {
            // If the size cannot be read it becomes 0, which keeps the decoder's progress percent
            // at 0.
            kih = input.Ymn();
          } catch (System.Exception) {
            kih = 0L;
          }
          LzwDecoder.Decode(input, output, o, kih);
        } catch (System.IO.IOException ex) {
          throw new PgpException(ex);
        }
      } finally {
        // Both ends are closed even after a failure, and errors from closing are swallowed.
        try {
          if (closeInput && input != null) {
            input.Yml();
          }
          if (output != null) {
            output.Yml();
          }
        } catch (System.IO.IOException) {
        }
      }
    }

    /// <summary>
    /// Wraps any close failure in PgpException and still clears the decoder.
    /// </summary>
    protected internal override void CloseDecoder() {
      if (this.decoder != null) {
        try {
          try {
            this.decoder.Yml();
          } catch (System.Exception ex) {
            throw new PgpException(ex);
          }
        } finally {
          this.decoder = null;
        }
      }
    }
  }

}
