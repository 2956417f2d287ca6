/*
 * Sets text at an int index; unlike IValueSetter, the text comes before the index.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface ITextSetter {
    void SetText(string text,int index);
  }
}
