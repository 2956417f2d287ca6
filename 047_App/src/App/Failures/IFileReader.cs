/*
 * Declares sixteen void Read methods that take their data as parameters rather than returning it,
 * so values are pushed in by the caller. The shapes match write-style members elsewhere: counts,
 * indexed names, pairs, triples, flags by name, blobs with flag arrays, binary ranges with a long
 * offset, and records of up to seven strings and a flag.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IFileReader {
    void ReadNamedValue(int index,string name);
    void ReadKeyedValue(string name,int index,string value);
    void ReadTagValue(int index,string name);
    void ReadFullRecord(string name,string value,string text,string detail,string extra,string note,string label,bool flag);
    void ReadCount(int count);
    void ReadNamedText(int index,string name);
    void ReadPair(string name,string value);
    void ReadTripleRecord(int index,string name,string value);
    void ReadFlagsByName(string name,bool[] flags);
    void ReadShortRecord(string name,string value,string text,string detail,string extra,bool flag);
    void ReadBlob(byte[] data,string name,string value,string text,bool[] flags);
    void ReadName(string name);
    void ReadIndex(int index);
    void ReadKeyedText(string name,int index,string value);
    void ReadBinaryRecord(int index,long offset,int count,byte[] data);
    void ReadLongRecord(string name,string value,string text,long offset,string detail,string extra);
  }
}
