/*
 * Maps one input string to one output string.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface ITextTransform {
    string Transform(string text);
  }
}
