/*
 * Finds the current user's id and writes it to the userid column of the output table. It first
 * reads the sub field from the decoded second dot-separated part of the access token. If any step
 * throws, it instead requests the profile endpoint, and AddRow takes the id from the response.
 */
using System;
using System.Data;
using System.Data.Common;

using ODBCm.Schema;

namespace ODBCm.SAPConcur.API
{
  class GetUserIdOperation : ConcurOperation, ICallbackHandler {

    internal IResultTable OUTPUT_TABLE;

    public void execute(ISource source) {
      assertConfigured(source);
      OUTPUT_TABLE = DriverUtilities.getTableForReturnType(source);
      string userId = "";
      Exception ex = null;
      try {
        // A token without a dot leaves ja too short, so ja[1] throws and the fallback request runs
        // instead.
        string[] ja = evdeFen.Common.StringUtilities.SafeSplit(requestParameters.GetValue("accesstoken"), '.');
        CharArraySearchAndSwap tmp = new CharArraySearchAndSwap();
        tmp.AddConsumedChars(true);
        tmp.SetSearchString(evdeFen.Common.StringUtilities.DecodeFromString(ja[1]));
        tmp.SetSearchPath("/json/sub");
        userId = evdeFen.Common.StringUtilities.GetStringFromReader(tmp.GetResultReader(), true);
        DriverUtilities.setResultValue(OUTPUT_TABLE, "userid", userId);
      } catch (Exception t) {
        ex = t;
      }
      if(ex != null){
        String url = evdeFen.Common.StringUtilities.ReplaceIgnoreCase(baseUrl, "/api", "") + @"profile/v1/me";
        requestParameters.SetValue("url", url);
        requestParameters.SetValue("requestType", @"GET");
        requestParameters.SetValue("repeatElementXPath", @"/json");
        source.executeRequest(new RestRequest(), requestParameters, this);
      }
    }
    public void AddRow(IResultMap results) {
      DriverUtilities.setResultValue(OUTPUT_TABLE, "userid", results.GetValue("id"));
    }
  }
}
