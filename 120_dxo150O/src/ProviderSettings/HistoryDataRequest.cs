/*
 * Reads the change history of one record by reusing the paged reader with its own URL and per-row
 * Id. The URL removes "History" from the resource name, so ContactsHistory with key X becomes
 * .../Contacts/X/history.
 */
using System;

namespace ProviderSettings {
  internal class HistoryDataRequest : PagedDataRequest, IOperation, IOperationContext {
      private int historyCounter = 0;
      private string currentDate = "";

      protected internal override string BuildRequestUrl(OperationContext c, string resourceId, ItemList<string> queryParams) {
        string trimmedResource = ResourceId.Replace("History", "");
        ValidateResourceId(resourceId);
        string url = "https://api.xero.com/";
        if (schema == SchemaKind.PAYROLL) {
          url += "payroll.xro/1.0/" + trimmedResource + "/" + resourceId + "/history";
        } else if (schema == SchemaKind.ACCOUNTING) {
          url += "api.xro/2.0/" + trimmedResource + "/" + resourceId + "/history";
        }
        return url;
      }

      protected internal override void ProcessRecord(OperationContext c) {
        QueryParameters t = c.GetCurrentRow();
        // Adjacent rows with the same Date are numbered 1, 2 and so on, and the count restarts at
        // 1 when the date changes. Two rows dated D for record R get the Ids 1|D/R and 2|D/R.
        if (t.Get("Date").Equals(currentDate)) {
          historyCounter++;
        } else {
          historyCounter = 1;
          currentDate = t.Get("Date");
        }

        c.SetParam("Id", historyCounter + "|" + currentDate + "/" + c.Param("ResourceId"));
        c.SetParam(c.Param("XeroKeyAttr"), c.Param("ResourceId"));
      }
  }
}
