/*
 * Binds a source to a target and builds clause, filter and order strings from a catalog, schema
 * and name triple. It creates an IQueryResult from an ISessionContext and CommandParameters, and
 * runs count and non-query calls that take an object state. It also reports three bool states and
 * clears.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IQueryBuilder {
    void Bind(object source,object target);
    string BuildClause(string catalog,string schema,string name);
    string BuildFilter(string catalog,string schema,string name);
    string BuildOrder(string catalog,string schema,string name);
    IQueryResult CreateQuery(ISessionContext session,CommandParameters parameters);
    int ExecuteCount(string catalog,string schema,string name,object state);
    void ExecuteNonQuery(string catalog, string schema,string name,object state);
    bool HasResults();
    bool IsPrepared();
    bool IsValid();
    void Clear();
  }
}
