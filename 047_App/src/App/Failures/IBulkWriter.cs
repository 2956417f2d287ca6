/*
 * Uses the same five parameter shapes as IBatchSink, IRawSink and IFlagSink, under bulk-prefixed
 * names.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IBulkWriter {
    void WriteBulkFlags(int index,bool[] flags);
    void WriteBulkIndex(int index);
    void WriteBulkRecord(string name,int index,int count,string value,bool[] flags);
    void WriteBulkNames(string[] names,bool[] flags);
    void WriteBulkBlob(byte[] data,string name,long offset,int count);
  }
}
