/*
 * Declares fifteen void writes. Ten of them match IFullWriter members in name and types:
 * WriteCount, WriteNamedValue, WriteFlags, WritePair, WriteTriple, WriteRange, WriteBlob,
 * WriteName, WriteIndex and WriteBinary. One class can therefore implement both with shared
 * methods.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IFullRecordWriter {
    /// <summary>
    /// Widest record: seven strings, with an index after the second and a long offset after the
    /// third, then two flags and a trailing count.
    /// </summary>
    void WriteFullRecordEx(string name,string value,int index,string text,long offset,string detail,string extra,string note,string label,bool flag,bool enabled,int count);
    void WriteRangeRecord(string name,int index,int count);
    void WriteFlaggedRecord(string name,string value,string text,bool flag,int index);
    void WriteCount(int count);
    void WriteNamedValue(int index,string name);
    void WriteFlags(int index,int count,bool[] flags);
    void WritePair(string name,string value);
    void WriteTriple(int index,string name,string value);
    void WriteQuintRecord(string name,string value,string text,string detail,string extra);
    void WriteLabel(string label);
    void WriteRange(int index,long offset,long length,int count);
    void WriteBlob(byte[] data,string name,string value,string text,bool[] flags);
    void WriteName(string name);
    void WriteIndex(int index);
    void WriteBinary(int index,long offset,int count,byte[] data);
  }
}
