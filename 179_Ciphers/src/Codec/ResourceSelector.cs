/*
 * Reads four length-prefixed fields from an open DataStream into DataBlock, IndexBlock, KeyBlock
 * and TrailerBlock in that order, then calls Initialize. No HeaderBlock is read, so only the
 * reader is created. Also holds a gated ComboBox accessor and two plain data holders.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Codec {
  /// <summary>
  /// Key read from length-prefixed fields of an open stream.
  /// </summary>
  sealed class ResourceSelector : ResourceSection {
    public ResourceSelector(DataStream stream, string product) {
      try {
        // The caller's stream is consumed in place and ends up past the fourth field. Any failed
        // read becomes code 280.
        DataBlock = new BigNumber(1, stream.ReadPrefixedBytes());
        IndexBlock = new BigNumber(1, stream.ReadPrefixedBytes());
        this.KeyBlock = new BigNumber(1, stream.ReadPrefixedBytes());
        TrailerBlock = new BigNumber(1, stream.ReadPrefixedBytes());
      }
      catch (Exception) {
        throw new DecodeException(280, CollectionVisitor.DecodeString(1539194027, 13, 8, '\u001b') as string);
      }

      Initialize(product);
    }

    static ResourceSelector() {
      PacketCodec.RegisterResourceResolver();
    }

    /// <summary>
    /// Get the selected item.
    /// </summary>
    /// <param name="comboBox"></param>
    /// <returns></returns>
    internal static object GetSelectedItem<T0>(T0 comboBox, short key, char seed) where T0 : ComboBox {
      object selected = null;

      // SelectedItem is read only when key XOR seed is 59; otherwise null is returned.
      if ((key ^ seed) - 59 == 0) {
        selected = comboBox.SelectedItem;
      }

      return selected;
    }

    internal sealed class FileLookup {
      internal FileNotFoundException MissingFile;
      internal FileInfo Info;

      internal FileLookup() {
      }
    }

    internal sealed class EntryData {
      internal byte[] Data;
      internal string Label;
      internal int Count;

      internal EntryData() {
      }
    }
  }
}
