/*
 * Exposes one parameterless method that returns an int count.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface ICountProvider {
    int GetCount();
  }
}
