/*
 * Declares nine void writes. Eight share name and signature with IFullWriter: WriteCount,
 * WriteNamedValue, WriteTriple, WriteRange, WriteBlob, WriteName, WriteIndex and WriteBinary.
 * WriteTimedRecord takes a name, a flag, a long offset and a value.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface ITimedWriter {
    void WriteTimedRecord(string name,bool flag,long offset,string value);
    void WriteCount(int count);
    void WriteNamedValue(int index,string name);
    void WriteTriple(int index,string name,string value);
    void WriteRange(int index,long offset,long length,int count);
    void WriteBlob(byte[] data,string name,string value,string text,bool[] flags);
    void WriteName(string name);
    void WriteIndex(int index);
    void WriteBinary(int index,long offset,int count,byte[] data);
  }
}
