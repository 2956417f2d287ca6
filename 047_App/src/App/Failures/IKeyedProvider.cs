/*
 * Extends IContextHolder with PnC and ColumnInfo lookups by catalog, schema and name.
 */
namespace App.Failures {
  internal interface IKeyedProvider : IContextHolder {
    PnC GetKeyed(string catalog,string schema,string name);
    ColumnInfo[] GetKeyedList(string catalog,string schema,string name);
  }
}
