/*
 * Writes an index with a name, or an index on its own.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IIndexSink {
    void WriteIndexed(int index,string name);
    void WriteIndexOnly(int index);
  }
}
