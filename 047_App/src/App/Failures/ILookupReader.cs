/*
 * Lists lookup names and returns the string value for one name.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface ILookupReader {
    CellList<string> GetLookupNames();
    string GetLookupValue(string name);
  }
}
