/*
 * Two writes take a whole byte array and one takes an index and name, matching IKeyProvider's
 * shape.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IByteChunkWriter {
    void WriteBytesA(byte[] data);
    void WriteBytesB(byte[] data);
    void WriteChunkNamed(int index,string name);
  }
}
