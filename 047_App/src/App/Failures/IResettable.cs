/*
 * One parameterless ResetState call with no return value.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IResettable {
    void ResetState();
  }
}
