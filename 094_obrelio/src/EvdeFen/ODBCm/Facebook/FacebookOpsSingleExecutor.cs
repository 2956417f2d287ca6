/*
 * Sends one request and optionally turns the JSON response into in-memory results. ExecuteRequest
 * calls t for AccessToken, appends an access_token parameter unless the URL already contains one,
 * and sends requestData through wfv. When processResponse is true, it then maps the error message
 * and the relative aggregate paths, resolved against jsonDataRoot. Subclasses set requestData, the
 * root and processResponse before calling it.
 */
using EvdeFen.ADO;
using EvdeFen.DbSchema;
using System;

namespace EvdeFen.ODBCm.Facebook {
  abstract class FacebookOpsSingleExecutor : ADOScalarFunctionExecutionPass {

    public abstract string GetStoredProcedureMetadata();

    public void SetResponseJsonPath(string path) {
      jsonDataRoot = path;
    }
    public void SetRequestData(string data) {
      requestData = data;
    }

    public void ExecuteRequest(ADOCommandCallConfiguration cmd, string url) {
      ccmd = cmd;
      t("AccessToken", cmd);
      // The test is a plain substring search, so any URL already containing "access_token=" is
      // sent unchanged.
      bool testifnull = url.IndexOf("access_token=") >= 0;
      if (!testifnull) {
        url = url + "&access_token=" + wIl.rq(cmd.Cd("AccessToken"));
      }
      wfv ddh = new wfv(cmd.CN());
      string response = "";
      ddh.n(requestData);
      try {
        response = ddh.h(url);
      }
      catch (Exception ex) {
        // If ddh.r() is non-empty the failure goes to n and execution continues, so response stays
        // "" and is still processed below.
        testifnull = String.IsNullOrEmpty(ddh.r());
        if (!testifnull) {
          n(ddh.r(), wIl.By(ex));
        } else {
          throw new ADONetException(ex);
        }
      } finally {
        testifnull = ddh.c();
        if (!testifnull) {
          ddh.y();
        }
      }

      // Subclasses can set this flag to false to send the request without parsing or mapping the
      // response.
      if (processResponse) {
        ResultsProcessor df = new ResultsProcessor(cmd);
        wBR errorxpaths = new wBR();
        errorxpaths.Add("/json/error/message", "errormessage");
        df.k(ResultsProcessor.AggregateTypes.inmemory);
        testifnull = String.IsNullOrEmpty(cmd.Cd("AggregateFormat"));
        if (!testifnull) {
          df.gg(cmd.Cd("AggregateFormat"));
        }
        wBR compiledaggregatexpaths = new wBR();
        for (int i = 0;i < cmd.CO("RelativeAggregateXPaths");i++) {
          compiledaggregatexpaths.Add(jsonDataRoot + "/" + cmd.NH("RelativeAggregateXPaths", i), cmd.NH("RelativeAggregateXPathName", i));
        }
        df.gB(compiledaggregatexpaths);
        df.p(response, errorxpaths, jsonDataRoot, true);
      }
    }

    /// <summary>
    /// Defaults to "/json", one level above the "/json/data" default used by FacebookOpsExecutor,
    /// so relative aggregate paths here resolve from the document root.
    /// </summary>
    private string jsonDataRoot = "/json";
    private string requestData = "";
    protected internal bool processResponse = true;
  }
}
