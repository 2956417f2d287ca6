/*
 * Writes an indexed value, or a name and value with a string array.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IPairWriter2 {
    void WritePairValue(int index,string value);
    void WritePairList(string name,string value,string[] values);
  }
}
