/*
 * CanRead tests an index and count; TryReadText reports a byte slice and its Encoding through out
 * parameters.
 */
namespace App.Failures {
  using System.Text;
  using System.Windows.Forms;

  internal interface IByteReader {
    bool CanRead(int index,int count);
    bool TryReadText(int index,out byte[] buffer,out int offset,out int count,out System.Text.Encoding encoding);
  }
}
