/*
 * Compares two objects under an nYg mode and returns a bool.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IMatcher {
    bool Match(object left,object right,nYg mode);
  }
}
