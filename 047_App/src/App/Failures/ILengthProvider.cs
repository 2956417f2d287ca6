/*
 * Returns a long length, where ICountProvider returns an int count.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface ILengthProvider {
    long GetLength();
  }
}
