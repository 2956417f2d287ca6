/*
 * Getter and setter pairs for nine kinds of schema data. Each setter takes the same key parameters
 * as its getter and then, as the last argument, an array of the getter's element type. Keys widen
 * from none for schemas, to a name, to catalog, schema and name. GetSchemaDetails adds a string
 * array to the key and GetSchemaRows adds an int index.
 */
namespace App.Failures {
  internal interface ISchemaStore {
    Pgv[] GetSchemas();
    PnF[] GetSchemaByName(string name);
    PnC[] GetSchemaDetails(string catalog,string schema,string name,string[] values);
    Pns[] GetSchemaLinks(string catalog,string schema,string name);
    ColumnInfo[] GetSchemaFields(string catalog,string schema,string name);
    PnH[] GetSchemaIndexes(string catalog,string schema,string name);
    PgE[] GetSchemaViews(string catalog,string schema,string name);
    Pna[] GetSchemaTriggers(string catalog,string schema,string name);
    Pgx[] GetSchemaRows(string catalog,string schema,string name,int index);
    void SetSchemas(Pgv[] schemas);
    void SetSchemaByName(string name,PnF[] items);
    void SetSchemaDetails(string catalog,string schema,string name,string[] values,PnC[] items);
    void SetSchemaLinks(string catalog,string schema,string name,Pns[] items);
    void SetSchemaFields(string catalog,string schema,string name,ColumnInfo[] items);
    void SetSchemaIndexes(string catalog,string schema,string name,PnH[] items);
    void SetSchemaViews(string catalog,string schema,string name,PgE[] items);
    void SetSchemaTriggers(string catalog,string schema,string name,Pna[] items);
    void SetSchemaRows(string catalog,string schema,string name,int index,Pgx[] items);
  }
}
