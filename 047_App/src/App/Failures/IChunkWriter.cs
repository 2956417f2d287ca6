/*
 * Byte counterpart of ICharWriter: one write of a buffer range by offset and count.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IChunkWriter {
    void WriteChunkRange(byte[] buffer,int offset,int count);
  }
}
