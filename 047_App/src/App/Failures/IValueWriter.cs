/*
 * Writes a string value at an int index, the same signature as IFieldWriter.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IValueWriter {
    void WriteValue(int index,string value);
  }
}
