/*
 * Sends a PUT with the row's column values to the table's resource path, after checking that the
 * catalog marks the table as updatable, and collects response rows through AddRow. A raw request
 * whose response returns no rows still produces one output row, built from the query's key values,
 * before SetRecordCount runs.
 */
using System.Data.Common;

using ODBCm.Schema;

namespace ODBCm.SAPConcur.API
{
  class UpdateOperation : ConcurOperation, ICatalogVisitor, ICallbackHandler
  {
    public string GetExpand()
    {
      string urlExpand = null;
      return urlExpand;
    }

    public void execute(ISource source)
    {
      initialize(source);
      query.setTarget(table.getColumns(), table.getTableName());

      bool supportsUpdate = evdeFen.Common.StringUtilities.ParseBool(mapEntry.getAttributeValueAsString("other:supportsUpdate"), false);

      if (!supportsUpdate)
      {
        throw ExceptionFactory.Create("500", "{0} is not supported for this table.", DriverUtilities.GetFormattedTableName(table.getTableName()));
      }

      requestParameters.SetValue("postdata", buildPostData(query.getColumnValues(table.getColumns().toArray())));
      requestParameters.SetValue("url", baseUrl + query.getResourcePath());
      requestParameters.SetValue("requesttype", "PUT");
      requestParameters.SetValue("repeatElementXPath", @"/json");

      context.executeRequest(new RestRequest(), requestParameters, this);

      // Example: a raw update keyed by an id that returns no rows yields one output row holding
      // that id column and its value.
      if (toOutput.Size() == 0 && query.isRawRequest()) {
        IResultMap om = source.newOutputRow();
        // Zero-row counting is turned on for this synthesized row.
        om.setAddZeroRowCount(true);
        OrderedMap<string, string> hash = query.getKeyValues();
        IKeyEnumerator itor = hash.GetKeyEnumerator();
        for (; itor.MoveNext(); ) {
          string key = (string)itor.GetCurrent();
          om.SetValue(key, hash.Get(key));
        }
        toOutput.Add(om);
      }
      SetRecordCount();
    }

    public void AddRow(IResultMap results)
    {
      toOutput.Add(results);
    }
  }
}
