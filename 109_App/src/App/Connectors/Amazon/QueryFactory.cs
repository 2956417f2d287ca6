/*
 * cS hands back a new SimpleDbDataProvider on every call.
 */
using App.Connectors.Amazon;
using System.Xml.Schema;

namespace App.Connectors.Amazon
{
  internal sealed class QueryFactory : IQueryFactory
  {
    public override QueryExecutor cS ()
    {
      QueryExecutor executor = new SimpleDbDataProvider();
      return executor;
    }

    public QueryFactory ()
    {
    }
  }
}
