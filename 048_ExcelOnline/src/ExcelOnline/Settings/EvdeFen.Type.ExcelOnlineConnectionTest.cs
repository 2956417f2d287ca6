/*
 * Checks the connection by sending one GET search on the drive for '.xls' items, asking for only
 * the id of the first match.
 */
using System.Dynamic;


namespace ExcelOnline.Settings {
  internal class ExcelOnlineProbe : WorkbookReader, IExecutor {
    public void ExecuteProbe(ConnectorContext context) {
      Initialize(context);
      RequestNode.SetValue("url", GetDrivePath(null) + "/root/search(q='.xls')?select=id&top=1");
      RequestNode.SetValue("requesttype", "GET");
      context.ExecuteRequest(new ODataRequestHandler(), RequestNode);
    }

    public string GetDefaultValue() {
      return "";
    }
  }
}
