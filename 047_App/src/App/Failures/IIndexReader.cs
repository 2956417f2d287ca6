/*
 * Returns an int index from a parameterless ReadIndex call.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IIndexReader {
    int ReadIndex();
  }
}
