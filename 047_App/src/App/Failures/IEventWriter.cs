/*
 * Declares nine void writes: keyed values, a record with a flag, long offset and text, a count,
 * indexed text or items, a byte blob with flags, a name, an index, and a binary range.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IEventWriter {
    void WriteEventKeyed(string name,int index,string value);
    void WriteEventRecord(string name,string value,bool flag,long offset,string text);
    void WriteCount(int count);
    void WriteEventText(int index,string text);
    void WriteEventItem(int index,string name);
    void WriteEventBlob(byte[] data,string name,string value,string text,bool[] flags);
    void WriteName(string name);
    void WriteIndex(int index);
    void WriteBinary(int index,long offset,int count,byte[] data);
  }
}
