/*
 * Returns error text and accepts an IObjectHolder as its target.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IErrorInfo {
    string GetErrorText();

    void SetErrorTarget(IObjectHolder target);
  }
}
