/*
 * Reports binding state, binds values and text from an IQueryResult, and returns the bound
 * ColumnInfo.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IValueBinder {
    bool IsBound();
    object BindValue(IQueryResult result,int index);
    string GetBoundText(IQueryResult result);
    ColumnInfo GetBoundField();
  }
}
