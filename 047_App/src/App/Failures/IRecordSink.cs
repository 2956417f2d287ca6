/*
 * Declares nine void writes, each with a leading name. WriteKeyedRecord, WriteKeyedEntry and
 * WriteNamedEntry share a name, index and value signature. WriteComplexRecord, WriteArrays and
 * WritePairRecord match the three event shapes of IListener.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IRecordSink {
    void WriteKeyedRecord(string name,int index,string value);
    void WriteFlagRecord(string name,int index,bool[] flags);
    void WriteBlobRecord(string name,byte[] data,bool flag);
    void WriteKeyedEntry(string name,int index,string value);
    void WriteNamedEntry(string name,int index,string value);
    void WriteSingle(string name);
    void WriteComplexRecord(string name,byte[] data,string value,string text,string detail,bool[] flags);
    void WriteArrays(string name,string value,string text,int[] codes,string[] names,string[] values,string[] items);
    void WritePairRecord(string name,string value);
  }
}
