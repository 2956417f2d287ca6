/*
 * Returns ColumnInfo rows, or two PnC variants, for a catalog, schema and name.
 */
namespace App.Failures {
  internal interface IRowProvider {



    ColumnInfo[] GetRows(string catalog,string schema,string name);
    PnC[] GetRowsA(string catalog,string schema,string name);
    PnC[] GetRowsB(string catalog,string schema,string name);
  }
}
