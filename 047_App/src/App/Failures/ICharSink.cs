/*
 * Writes whole char arrays or an offset and count range, with separate flush and close calls.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface ICharSink {
    void WriteCharArray(char[] buffer);
    void WriteCharRange(char[] buffer,int offset,int count);
    void FlushChars();
    void CloseChars();
  }
}
