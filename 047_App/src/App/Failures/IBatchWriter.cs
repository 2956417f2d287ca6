/*
 * Uses the same parameter shapes as IBatchSink, with a count where that has an index, plus an
 * extra write of an indexed string array. IRawListSink has these six shapes too.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IBatchWriter {
    void WriteBatchFlags(int index,bool[] flags);
    void WriteBatchCount(int count);
    void WriteBatchRecordFlagged(string name,int index,int count,string value,bool[] flags);
    void WriteBatchNames(string[] names,bool[] flags);
    void WriteBatchList(int index,string[] values);
    void WriteBatchBlobSized(byte[] data,string name,long offset,int count);
  }
}
