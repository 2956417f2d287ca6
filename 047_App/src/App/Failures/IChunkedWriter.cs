/*
 * Declares six void writes: byte blobs with a name, value and text plus either an offset and count
 * range or one flag, and indexed, keyed or single-name records.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IChunkedWriter {
    void WriteChunkedBlob(byte[] data,string name,string value,string text,int offset,int count);
    void WriteChunkedFlagged(byte[] data,string name,string value,string text,bool flag);
    void WriteChunkedItem(int index,string name);
    void WriteChunkedRecord(string name,int index,string value,int count);
    void WriteChunkedTriple(int index,string name,string value);
    void WriteChunkedName(string name);
  }
}
