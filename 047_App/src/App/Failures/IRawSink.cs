/*
 * Declares five void raw writes with the parameter shapes of IBatchSink, IBulkWriter and
 * IFlagSink; IRawListSink extends it.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IRawSink {
    void WriteRawBlob(byte[] data,string name,long offset,int count);
    void WriteRawNames(string[] names,bool[] flags);
    void WriteRawRecord(string name,int index,int count,string value,bool[] flags);
    void WriteRawFlags(int index,bool[] flags);
    void WriteRawIndex(int index);
  }
}
