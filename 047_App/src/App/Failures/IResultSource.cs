/*
 * Returns PnH results as an array, or one object by name and index or by index.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IResultSource {
    PnH[] GetResults();
    object GetResultByName(string name,int index);
    object GetResultByIndex(int index);
  }
}
