/*
 * Enables writes and writes an offset-count buffer range. It positions or rewinds, commits or
 * discards, sets and tests a label, and checks for end.
 */
namespace App.Failures {
  using System.Windows.Forms;
  using System.Net.Sockets;

  internal interface IStreamState {
    void SetEnabled(bool enabled);
    void WriteBuffer(byte[] buffer,int offset,int count);
    void SetPosition(int position);
    void Rewind();
    void Commit();
    void SetLabel(string label);
    bool HasLabel(string label);
    void Discard();
    bool IsAtEnd();
  }
}
