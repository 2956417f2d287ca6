/*
 * Declares twelve void writes, ten shared with IFullRecordWriter. Its own two are WriteSevenPart
 * (three strings, an index, a string, a long offset and a string) and WriteQuadPart (three strings
 * and an index). IPartialSink declares both of those shapes as well.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IFullWriter {
    void WriteCount(int count);
    void WriteNamedValue(int index,string name);
    void WriteFlags(int index,int count,bool[] flags);
    void WritePair(string name,string value);
    void WriteTriple(int index,string name,string value);
    void WriteRange(int index,long offset,long length,int count);
    void WriteSevenPart(string name,string value,string text,int index,string detail,long offset,string extra);
    void WriteQuadPart(string name,string value,string text,int index);
    void WriteBlob(byte[] data,string name,string value,string text,bool[] flags);
    void WriteName(string name);
    void WriteIndex(int index);
    void WriteBinary(int index,long offset,int count,byte[] data);
  }
}
