/*
 * Moves with HasNext, HasPrevious, Seek and MoveNext, and reads columns and cells by int index. It
 * reports row and column counts and binds to an IBindingTarget.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IQueryResult {
    bool HasNext();
    bool HasPrevious();
    bool Seek(int position);
    void MoveNext();
    ColumnInfo[] GetRows();
    object GetColumn(int index);
    object GetCell(int row, int column);
    int GetRowCount();
    int GetColumnCount();
    void Bind(IBindingTarget target);
  }
}
