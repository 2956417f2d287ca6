/*
 * Sends a DELETE for the targeted row of a catalog table, refusing tables whose catalog entry does
 * not mark them as deletable. Rows the response returns are collected through AddRow before the
 * record count is set.
 */
using System;
using System.Data;
using System.Data.Common;

using ODBCm.Schema;

namespace ODBCm.SAPConcur.API
{
  class DeleteOperation : ConcurOperation, ICatalogVisitor, ICallbackHandler {
    public string GetExpand() {
      string urlExpand = null;
      return urlExpand;
    }

    public void execute(ISource source) {
      initialize(source);
      query.setTarget(table.getColumns(), table.getTableName());

      // A missing attribute counts as false, so a table without the flag cannot be deleted.
      bool supportsDelete = evdeFen.Common.StringUtilities.ParseBool(mapEntry.getAttributeValueAsString("other:supportsDelete"), false);
      if (!supportsDelete) {
        throw ExceptionFactory.Create("500", "{0} is not supported for this table.", DriverUtilities.GetFormattedTableName(table.getTableName()));
      }
      requestParameters.SetValue("url", baseUrl + query.getResourcePath());
      requestParameters.SetValue("repeatElementXPath", @"/json");
      requestParameters.SetValue("requesttype", "DELETE");

      // Only ListItems gets an explicit Content-Type: XML when useXML parses as true, JSON
      // otherwise.
      if (evdeFen.Common.StringUtilities.EqualsIgnoreCase(tableName, "ListItems")) {
        requestParameters.SetValue("header:name", "Content-Type");
        requestParameters.SetValue("header:value", evdeFen.Common.StringUtilities.ParseBool(requestParameters.GetValue("useXML"), false) ? "application/xml" : "application/json");
      }

      source.executeRequest(new RestRequest(), requestParameters, this);
      SetRecordCount();
    }

    public void AddRow(IResultMap results) {
      toOutput.Add(results);
    }
  }
}
