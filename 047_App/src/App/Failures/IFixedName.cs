/*
 * Declares one string setter and no matching getter.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IFixedName {
    void SetFixedName(string name);
  }
}
