/*
 * Takes a single int state in one void call.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IStateSetter {
    void SetState(int state);
  }
}
