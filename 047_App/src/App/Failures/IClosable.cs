/*
 * Declares one parameterless CloseAll method that returns nothing, so callers get no status back.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IClosable {
    void CloseAll();
  }
}
