/*
 * Declares a context with a display name and description, string values read and written by name,
 * child Pgv objects, and item lookups keyed by a catalog, schema and name triple. It also exposes
 * a session, a writer and a history blob writer.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IBaseContext {
    string GetDisplayName();
    string GetDescription();
    CellList<string> GetNames();
    string GetValueByName(string name);
    void SetValueByName(string name,string value);
    Pgv[] GetChildren();

    PnF[] GetItems(string name);
    /// <summary>
    /// FindItems and FindAllItems take identical parameters and both return PnC[].
    /// </summary>
    PnC[] FindItems(string catalog,string schema,string name);
    PnC[] FindAllItems(string catalog,string schema,string name);
    ColumnInfo[] FindGroups(string catalog,string schema,string name);
    Pns[] FindEntries(string catalog,string schema,string name);
    PnH[] FindLinks(string catalog,string schema,string name);
    object GetObject(PgY key);
    void SetSession(ISqlCommand command);
    ISessionFactory GetWriter(Node node);
    IBlobWriter GetHistory();
  }
}
