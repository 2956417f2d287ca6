/*
 * Uses the same five parameter shapes as IBatchSink, IBulkWriter and IRawSink, with a size where
 * those have an index.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IFlagSink {
    void WriteFlagSet(int index,bool[] flags);
    void WriteSize(int size);
    void WriteDetailedRecord(string name,int index,int count,string value,bool[] flags);
    void WriteNameFlags(string[] names,bool[] flags);
    void WriteSizedBlob(byte[] data,string name,long offset,int count);
  }
}
