/*
 * Adds an indexed string-array write to the five methods of IRawSink.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IRawListSink:IRawSink {
    void WriteRawList(int index,string[] values);
  }
}
