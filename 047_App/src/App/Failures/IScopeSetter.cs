/*
 * Sets a scope from a single string argument.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IScopeSetter {
    void SetScope(string scope);
  }
}
