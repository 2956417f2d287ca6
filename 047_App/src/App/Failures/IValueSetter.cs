/*
 * Sets text at an int index, with the index first.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IValueSetter {
    void SetValueText(int index,string text);
  }
}
