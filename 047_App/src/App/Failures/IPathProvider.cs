/*
 * Returns a ColumnInfo array from one parameterless call.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IPathProvider {
    ColumnInfo[] GetPaths();
  }
}
