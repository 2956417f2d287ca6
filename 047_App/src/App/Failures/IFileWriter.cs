/*
 * Declares fifteen void writes. WriteFullRecord is the widest: eight strings with a long offset
 * after the third, then two flags. WriteShortRecord puts an index first and the offset after the
 * second string. WriteRange takes a long offset and a long length with an int count.
 * WriteBinaryRecord takes an offset, a count and the bytes.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IFileWriter {
    void WriteHeader(string name, string value, string text, string detail);
    void WriteCount(int count);
    void WriteNamedValue(int index,string name);
    void WriteFlags(int index,int count,bool[] flags);
    void WritePair(string name,string value);
    void WriteTripleRecord(int index,string name,string value);
    void WriteLabel(string name,string value);
    void WriteFullRecord(string name,string value,string text,long offset,string detail,string extra,string note,string label,string tag,bool flag,bool enabled);
    void WriteShortRecord(int index,string name,string value,long offset,string text,string detail,string extra);
    void WriteTag(string name,string value);
    void WriteRange(int index,long offset,long length,int count);
    void WriteBlob(byte[] data,string name,string value,string text,bool[] flags);
    void WriteName(string name);
    void WriteIndex(int index);
    void WriteBinaryRecord(int index,long offset,int count,byte[] data);
  }
}
