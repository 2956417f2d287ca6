/*
 * Declares eight void methods: indexed text, keyed records, byte blobs with one flag or a flag
 * array, indexed items and entries, a name, and a parameterless Finish. WriteMixedItem and
 * WriteMixedEntry share one signature.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IMixedSink {
    void WriteMixedText(int index,string text);
    void WriteMixedRecord(string name,int index,string value);
    void WriteBlobFlag(byte[] data,bool flag);
    void WriteMixedItem(int index,string name);
    void WriteMixedEntry(int index,string name);
    void Finish();
    void WriteMixedBlob(byte[] data,string name,string value,string text,bool[] flags);
    void WriteMixedName(string name);
  }
}
