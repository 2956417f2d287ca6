/*
 * Owns one ArchiveEncoder over the chosen sink and drives it. Complete clears the encoder's lists
 * and writes the signature header, and AddEntry builds an entry and has its data encoded at once.
 * WriteArchive writes the header with flags and a password taken from entryInfo, and Close closes
 * the sink.
 */
namespace Compression {

  internal sealed class ArchiveWriter {
    private IEntryInfo entryInfo = null;

    private ArchiveEncoder encoder = null;

    private string basePath = "";

    public ArchiveWriter(SeekableFile file, IEntryInfo info, string password) {
      this.entryInfo = info;
      encoder = new ArchiveEncoder(file, info, password);
    }

    public ArchiveWriter(ByteStream stream, IEntryInfo info, string password) {
      this.entryInfo = info;
      encoder = new ArchiveEncoder(stream, info, password);
    }

    public ArchiveWriter(IEntryInfo info, string password) {
      this.entryInfo = info;
      encoder = new ArchiveEncoder(info, password);
    }

    public void Close() {
      encoder.CloseSink();
    }

    public void WriteArchive() {
      encoder.EncodeArchive(this.entryInfo.qRA(), this.entryInfo.qRZ(), this.entryInfo.qUn(-1));
    }

    /// <summary>
    /// Entry data added after this call lands after the 32 bytes that WriteStartHeader patches
    /// later.
    /// </summary>
    public void Complete() {
      encoder.ClearAll();
      encoder.WriteSignatureHeader();
    }

    public CodingRequest AddEntry(IEntryInfo info, bool isDirectory, int index, string name, int attributes, ByteStream data, long size, long modified) {
      CodingRequest entry = CreateEntry(encoder, basePath, info, isDirectory, index, name, attributes, data, size, modified);
      return entry;
    }

    public static CodingRequest CreateEntry(ArchiveEncoder encoder, string basePath, IEntryInfo info, bool isDirectory, int index, string name, int attributes, ByteStream data, long size, long modified) {
      CodingRequest entry = new CodingRequest();
      entry.loh = index;

      if(isDirectory) {
        if(name.EndsWith("\\", System.StringComparison.Ordinal) || name.EndsWith("/", System.StringComparison.Ordinal)) {
          name = ArrayUtilities.k(name, 0, (((name.Length) - 1)));
        }
      }

      entry.lnz = name;
      entry.loc = attributes;
      entry.loa = (true);
      // A non-negative size is used as given. Otherwise data.Zt() is tried and, if that is
      // negative, it falls back to the negative size; with no data the size is 0.
      if(size >= 0) {
        entry.lod = size;
      }else if(data != null) {
        entry.lod = (data.Zt());
        if(entry.lod < 0) {
          entry.lod = size;
        }
      }else {
        entry.lod = ((long)0);
      }
      entry.loi = ((modified != ((long)0)) ? FileTimeConverter.m(modified) : ((long)0));
      entry.i = (data);

      // Unknown size of a streamed entry.
      if((entry.lod < ((long)0)) && (entry.i != null)) {
        entry.lod = ((long)0x7FFFFFFFFFFFFFFF);
      }
      entry.t = (isDirectory);

      // The entry's data is encoded into the sink here, so entries reach the archive in the order
      // of the calls.
      encoder.AddFolder(entry);
      return entry;
    }
  }
}
