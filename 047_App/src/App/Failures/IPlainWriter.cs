/*
 * Declares fourteen void writes, many with the same signature as an IExtendedWriter member, such
 * as keyed values, pairs, triples, flags by name and the six-part flagged record. Its binary write
 * differs: an index, a long offset, an int count and then the bytes. WritePlainValue,
 * WritePlainTag and WriteNamedValue all take an int and a string. WritePlainKeyed and
 * WriteKeyedText share a name, index and string signature.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IPlainWriter {
    void WritePlainValue(int index,string value);
    void WritePlainKeyed(string name,int index,string value);
    void WritePlainTag(int index,string name);
    void WriteCount(int count);
    void WriteNamedValue(int index,string name);
    void WritePair(string name,string value);
    void WriteTriple(int index,string name,string value);
    void WriteFlagsByName(string name,bool[] flags);
    void WritePlainRecord(string name,string value,string text,string detail,string extra,bool flag);
    void WriteBlob(byte[] data,string name,string value,string text,bool[] flags);
    void WriteName(string name);
    void WriteIndex(int index);
    void WriteKeyedText(string name,int index,string text);
    void WriteBinary(int index,long offset,int count,byte[] data);
  }
}
