/*
 * Getter and setter pairs for a binding string, a gEv.kW kind, a ColumnInfo source and a CellList
 * of names.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IRecordBinder {
    string GetBinding();
    gEv.kW GetBindingKind();
    ColumnInfo GetBindingSource();
    CellList<string> GetBindingNames();



    void SetBinding(string binding);
    void SetBindingKind(gEv.kW kind);
    void SetBindingSource(ColumnInfo source);
    void SetBindingNames(CellList<string> names);
  }
}
