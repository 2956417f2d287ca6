/*
 * Writes one string value at an int index, matching IValueWriter's signature.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IFieldWriter {
    void WriteField(int index,string value);
  }
}
