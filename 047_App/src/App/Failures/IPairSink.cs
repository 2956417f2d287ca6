/*
 * Writes an indexed header name or a long offset with a count, the same shapes as IPairWriter.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IPairSink {
    void WriteHeaderEntry(int index,string name);
    void WriteOffset(long offset,int count);
  }
}
