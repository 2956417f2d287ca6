/*
 * Declares fourteen void writes: indexed values, tags and text, keyed values and text, and pairs
 * and triples. It also covers a name with a flag array, a six-part record ending in a flag, a byte
 * blob with flags, and a single name, index or count. WriteExtendedBytes takes an index and then a
 * byte range given by offset and count.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IExtendedWriter {
    void WriteExtendedValue(int index,string value);
    void WriteExtendedKeyed(string name,int index,string value);
    void WriteExtendedTag(int index,string name);
    void WriteExtendedText(int index,string text);
    void WriteExtendedPair(string name,string value);
    void WriteExtendedTriple(int index,string name,string value);
    void WriteExtendedFlags(string name,bool[] flags);
    void WriteExtendedRecord(string name,string value,string text,string detail,string extra,bool flag);
    void WriteExtendedBlob(byte[] data,string name,string value,string text,bool[] flags);
    void WriteExtendedName(string name);
    void WriteExtendedIndex(int index);
    void WriteExtendedCount(int count);
    void WriteExtendedKeyedText(string name,int index,string text);
    void WriteExtendedBytes(int index,byte[] data,int offset,int count);
  }
}
