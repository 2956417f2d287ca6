/*
 * Writes indexed text, or a long offset with an int count.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IOffsetWriter {
    void WriteOffsetText(int index,string text);
    void WriteOffsetValue(long offset,int count);
  }
}
