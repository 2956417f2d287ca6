/*
 * Checks the connection by sending a GET, with no row callback, to the profile endpoint outside
 * the api path.
 */
using System.Data.Common;

using ODBCm.Schema;

namespace ODBCm.SAPConcur.API
{
  class TestConnectionOperation : ConcurOperation, ICatalogVisitor {
    public void execute(ISource source) {
      assertConfigured(source);
      requestParameters.SetValue("url", evdeFen.Common.StringUtilities.ReplaceIgnoreCase(baseUrl, "/api", "") + "profile/v1/me");
      requestParameters.SetValue("requestType", "GET");
      requestParameters.SetValue("repeatElementXPath", "/json/");
      context.executeRequest(new RestRequest(), requestParameters);
    }

    public string GetExpand() {
      string urlExpand = "";
      return urlExpand;
    }
  }
}
