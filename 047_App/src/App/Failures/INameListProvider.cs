/*
 * Returns a string array of names from one parameterless call.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface INameListProvider {
    string[] GetNameList();
  }
}
