using System;

namespace Codec {
  /// <summary>
  /// Key read from a stream of length-prefixed fields.
  /// </summary>
  sealed class ResourceTable : ResourceSection {
    internal static char[] CharTable;

    /// <summary>
    /// Reads two leading values and then the five key parts.
    /// </summary>
    /// <param name="data"></param>
    /// <param name="product"></param>
    public ResourceTable(byte[] data, string product) {
      object stream = new DataStream(data);

      try {
        (stream as DataStream).ReadInt32();
        (stream as DataStream).ReadInt32();

        // The field order is fixed: data, key, index, trailer, header. Reordering these reads
        // would swap parts.
        DataBlock = new BigNumber(1, (stream as DataStream).ReadBitField());
        this.KeyBlock = new BigNumber(1, (stream as DataStream).ReadBitField());
        IndexBlock = new BigNumber(1, (stream as DataStream).ReadBitField());
        TrailerBlock = new BigNumber(1, (stream as DataStream).ReadBitField());
        HeaderBlock = new BigNumber(1, (stream as DataStream).ReadBitField());
      }
      catch (Exception) {
        // A short or malformed stream fails here with code 280 before Initialize runs.
        throw new DecodeException(280, (string)CollectionVisitor.DecodeString(1539194021, 12, 6, 'r'));
      }

      Initialize(product);
    }
  }
}
