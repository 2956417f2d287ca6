/*
 * Declares five void writes: flags at an index, an index, a name-index-count-value record with
 * flags, names with flags, and bytes with a long offset.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IBatchSink {
    void WriteFlagBatch(int index,bool[] flags);
    void WriteBatchIndex(int index);
    void WriteBatchRecord(string name,int index,int count,string value,bool[] flags);
    void WriteNameBatch(string[] names,bool[] flags);
    void WriteBatchBlob(byte[] data,string name,long offset,int count);
  }
}
