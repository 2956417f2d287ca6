/*
 * Widest context contract: extends IBaseContext and IErrorLog. It adds accessors for providers,
 * maps, a cache, layout, view, mapping and extras objects, typed getters with defaults, setters,
 * ClearAll and Refresh. GetValueByName and GetWriter repeat signatures already declared on
 * IBaseContext, so one public method in an implementing class satisfies both. The typed getters
 * take a string name or a PgY key plus a default of the matching type.
 */
namespace App.Failures {
  using System;
  using System.Windows.Forms;

  internal interface IFullContext : IBaseContext, IErrorLog {


    ExportProvider GetPrimary();
    ExportProvider GetSecondary();
    gWn GetRegistry();
    TableCreator GetIdFlagged(bool flag);
    gEK GetCache();
    string GetValueByName(string name);
    bool GetBoolValue(string name,bool defaultValue);
    int GetIntValue(string name,int defaultValue);
    object GetObjectValue(PgY key);
    string GetStringValue(PgY key,string defaultValue);
    string[] GetStringArray(PgY key,string[] defaultValue);
    bool GetFlagValue(PgY key,bool defaultValue);
    int GetCountValue(PgY key,int defaultValue);
    bool HasName(string name);
    string GetTitle();
    PnQ GetOptions();
    nnP GetPrimaryMap();
    nnP GetSecondaryMap();
    ISessionFactory GetWriter(Node node);
    IDocumentProvider GetSchema();
    nKQ GetFilter();
    ngB GetLayout();
    nYQ GetView();
    gBO GetMapping();
    object GetTypedValue(System.Type type);
    void SetDetails(string name,int index,string value,string text);
    void ClearAll();
    void SetTriple(string name,string value,string text);
    KeyValueMap<string, IndexList> GetLookup(Node node);
    ngU GetExtras();
    uint GetVersion();
    gmt GetStamp();
    void Refresh();
    gWg GetHandle();
    CellList<string> GetNamedList(string name);
  }
}
