/*
 * Runs a select as a paged GET. The translated resource path and query string form the URL. Paging
 * resumes from a 'rows@next' value when one is present and otherwise starts at the query's offset,
 * with -1 taken as 0. PagingRequestHandler performs the request with this command passed as
 * handler.
 */
namespace CacheProvider {
  using System;
  using System.Web;

  internal class SelectCommand : QueryOperationBase, ICommand, IOperationHandler {

    public void Execute(ExecutionContext executionContext) {
      Initialize(executionContext);
      this.BuildQuery(executionContext);

      String url = request.qN("hosturl") + queryBuilder.GetResourcePath() + "?" + queryBuilder.GetQueryString();
      // Set up paging
      String offset = "0";
      String resultsSoFar = "0";
      if (StringUtil.pb(context.qD("rows@next")) == false)
      {
        // The value has the 'offset|resultsSoFar' form that PagingRequestHandler writes, such as
        // '50|50'.
        String[] parts = StringUtil.Jt(context.qD("rows@next"), "|");
        offset = parts[0];
        resultsSoFar = parts[1];
      }
      else
      {
        Int32 start = queryDefinition.M().k();
        offset = (start == -1 ? "0" : "" + start);
      }
      url = url + ("&offset=" + offset + "&onlyData=true");

      // When BuildResourcePath appended a value to the path, rows are read from '/json' instead of
      // '/json/items'.
      request.mq("repeatElementXpath", queryBuilder.IsPathExtended() ? "/json" : "/json/items");
      request.mq("url", url);
      request.mq("limit", "" + queryDefinition.M().I());
      request.mq("resultssofar", resultsSoFar);
      request.mq("requesttype", "GET");

      context.vK(new PagingRequestHandler(), request, this);
    }

    /// <summary>
    /// Every path-parameter filter value is added to the row under its column name before CG is
    /// called.
    /// </summary>
    public void EmitRows(ConnectionSettings row) {
      for(Int32 i = 0; i < queryBuilder.GetFilters().d(); i++)
      {
        QueryTranslator.FilterItem item = queryBuilder.GetFilters().GA(i);

        context.JX(item.Column.F(), item.Value);
      }

      context.CG();
    }


    public String GetInfo() {
      TextBuilder builder = new TextBuilder();
      builder.Cl("<mirorel:info>");
      builder.Cl("</mirorel:info>");
      String result = builder.ToString();
      return result;
    }
  }
}
