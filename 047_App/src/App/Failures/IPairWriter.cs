/*
 * Uses the same two signatures as IOffsetWriter, under pair-prefixed names.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IPairWriter {
    void WritePairText(int index, string text);
    void WritePairOffset(long offset,int count);
  }
}
