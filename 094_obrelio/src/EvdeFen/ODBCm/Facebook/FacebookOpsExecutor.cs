/*
 * Builds an in-memory results representation from a handle, using mapping settings collected on
 * the instance beforehand. The setters fill jsonDataRoot, responseXPath, the column paths, the
 * named mappings and the form data. CreateAggregateRepresentation reads all of them, so they must
 * be called before it. That method also adds fixed error and paging mappings and puts the data
 * root at the front of the column paths, changing the instance state each time it runs.
 */
using EvdeFen.ADO;
using EvdeFen.DbSchema;
using System;

namespace EvdeFen.ODBCm.Facebook {
  abstract class FacebookOpsExecutor : ADOScalarFunctionExecutionPass {

    public void SetResponseJsonPath(string path) {
      jsonDataRoot = path;
    }
    public void AddResponseColumnXPath(string path) {
      responseColumnXPaths.Add(path);
    }
    public void SetRelativePathForDataSectionOfJson(string path) {
      responseXPath = path;
    }
    public void AddNamedSetting(string dataName, string dataSource) {
      aggregatenames2xpaths.Add(dataName, dataSource);
    }
    public void AddPostData(string name, string value) {
      formdata.Add(name, value);
    }
    public void CreateAggregateRepresentation(ADOCommandCallConfiguration cmd, string handle) {
      ccmd = cmd;
      wfv ddh = new wfv(ccmd.CN());
      string handlex;
      ResultsProcessor df;
      wBR compiledaggregatexpaths;
      int i;
      bool testifnull;
      try {
        handlex = ddh.f(handle);
        df = new ResultsProcessor(cmd);
        // Fixed mappings capture the error message and next-page links under both paging
        // locations. They are added to the shared dictionary, so a second call adds them again.
        aggregatenames2xpaths.Add("/json/error/message", "errormessage");
        aggregatenames2xpaths.Add("/json/data/paging/next", "Nextpage");
        aggregatenames2xpaths.Add("/json/paging/next", "Nextpage");
        df.k(ResultsProcessor.AggregateTypes.inmemory);
        testifnull = String.IsNullOrEmpty(cmd.Cd("AggregateFormat"));
        if (!testifnull) {
          df.gg(cmd.Cd("AggregateFormat"));
        }
        compiledaggregatexpaths = new wBR();
        // Each relative path is prefixed with jsonDataRoot and "/". For example, "name" becomes
        // "/json/data/name" by default. Paths and names are read by the same index, so they stay
        // paired.
        for (i = 0;i < cmd.CO("RelativeAggregateXPaths");i++) {
          compiledaggregatexpaths.Add(jsonDataRoot + "/" + cmd.NH("RelativeAggregateXPaths", i), cmd.NH("RelativeAggregateXPathName", i));
        }
        df.gB(compiledaggregatexpaths);
        df.y(formdata);
        testifnull = String.IsNullOrEmpty(responseXPath);
        if (!testifnull) {
          // No separator is added here, so responseXPath needs its own leading "/". For example,
          // "/items" gives "/json/data/items".
          df.a(jsonDataRoot + responseXPath);
        }
        // The data root always takes position 0 of the column paths passed below.
        responseColumnXPaths.Insert(0, jsonDataRoot);
        df.g(handlex, aggregatenames2xpaths, responseColumnXPaths, true);
      }
      catch (Exception ex) {
        // When ddh.r() is non-empty, the error is passed to n together with wIl.By(ex) and not
        // thrown. Only when it is empty is the exception wrapped and rethrown.
        testifnull = String.IsNullOrEmpty(ddh.r());
        if (!testifnull) {
          n(ddh.r(), wIl.By(ex));
        } else {
          throw new ADONetException(ex);
        }
      } finally {
        // ddh.y() runs only when ddh.c() is false, on success and on failure alike.
        testifnull = ddh.c();
        if (!testifnull) {
          ddh.y();
        }
      }
    }

    private string jsonDataRoot = "/json/data";
    private wBN<string> responseColumnXPaths = new wBN<string>();
    private string responseXPath = "";
    private wBR aggregatenames2xpaths = new wBR();
    private wBR formdata = new wBR();
  }
}
