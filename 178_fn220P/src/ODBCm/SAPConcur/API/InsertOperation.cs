/*
 * Sends a POST, with the row's column values as post data, to the table's resource path after
 * checking that the catalog marks the table as insertable. Response rows are collected through
 * AddRow, then the record count is set.
 */
using System.Data.Common;

using ODBCm.Schema;

namespace ODBCm.SAPConcur.API
{
  class InsertOperation : ConcurOperation, ICatalogVisitor, ICallbackHandler {
    public void execute(ISource source) {
      initialize(source);
      query.setTarget(table.getColumns(), table.getTableName());

      bool supportsInsert = evdeFen.Common.StringUtilities.ParseBool(mapEntry.getAttributeValueAsString("other:supportsInsert"), false);
      if (!supportsInsert) {
        throw ExceptionFactory.Create("500", "{0} is not supported for this table.", DriverUtilities.GetFormattedTableName(table.getTableName()));
      }

      // Column values are taken in the order of table.getColumns(), the same list used as the
      // query target above.
      requestParameters.SetValue("postdata", buildPostData(query.getColumnValues(table.getColumns().toArray())));
      requestParameters.SetValue("url", baseUrl + query.getResourcePath());
      requestParameters.SetValue("requesttype", "POST");
      requestParameters.SetValue("repeatElementXPath", @"/json");

      source.executeRequest(new RestRequest(), requestParameters, this);
      SetRecordCount();
    }

    public string GetExpand() {
      string urlExpand = null;
      return urlExpand;
    }

    public void AddRow(IResultMap results) {
      toOutput.Add(results);
    }
  }
}
