/*
 * Two independent bool queries, IsOpen and IsClosed.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IStatusFlags {
    bool IsOpen();
    bool IsClosed();
  }
}
