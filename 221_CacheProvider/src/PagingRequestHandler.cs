/*
 * Sends one HTTP request built from context settings (url, requesttype, postdata, username and
 * password) and hands the response and its JSON paging fields to a PagedReader, with ProcessPage
 * as the per-row step. GET and DELETE send the plain JSON media type, while POST and PATCH send
 * the item media type with the post data as body. Counters carried across rows decide whether the
 * last row of a page gets a 'rows@next' value of 'nextOffset|rowsSoFar', which SelectCommand reads
 * to resume.
 */
namespace CacheProvider {
  using System;
  using System.Web;

  internal class PagingRequestHandler : ICommand, IPagedHandler {
    public readonly String JsonMediaType = "application/json";
    public readonly String ItemMediaType = "application/vnd.oracle.adf.resourceitem+json";

    PagedReader reader;
    /// <summary>
    /// __count__ is read only from the first row. When rowCount reaches it, __hasmore__ is true and
    /// the limit is not yet reached, the next marker is written. For example, with offset 25,
    /// resultssofar 25, count 25 and limit 100, row 25 writes '50|50'.
    /// </summary>
    public void ProcessPage(ExecutionContext context) {
      rowCount++;
      
      ConnectionSettings row = context.Cs();
      if (totalCount == -1)
        totalCount = StringUtil.O(row.qN("__count__"), 0);

      if (rowCount == totalCount && !((rowCount + resultsSoFar) >= limit && limit != -1))
      {
        if (StringUtil.a(row.qN("__hasmore__"), false))
        {
          Int32 nextOffset = rowCount + StringUtil.pF(row.qN("__offset__"));
          context.JX("rows@next", nextOffset + "|" + (rowCount + resultsSoFar));
        }
      }

      context.CG();
    }

    /// <summary>
    /// A value of -1 means no limit. Execute overrides it when the 'limit' setting is present.
    /// </summary>
    Int32 limit = -1;
    Int32 rowCount = 0;
    Int32 resultsSoFar = 0;
    Int32 totalCount = -1;

    public void Execute(ExecutionContext context) {
      HttpRequestClient client = new HttpRequestClient(context.Cm());
      client.SetSessionFile(JsonMediaType);
      // The Basic authorization value is StringUtil.gv applied to 'username:password'.
      client.SetAuthorization("Basic " + StringUtil.gv(context.qD("username") + ":" + context.qD("password")));
      String requestType = context.qD("requesttype");
      String postData = context.qD("postdata");
      String response = "";
      try
      {
      if (requestType.Equals("GET"))
      {
        client.AddRawHeader(JsonMediaType);
        response = client.Get();
      }
      else if (requestType.Equals("POST")) {
        client.AddRawHeader(ItemMediaType);
        client.LoadPostFile(postData);
        response = client.Post();
      }
      else if (requestType.Equals("DELETE")){
        client.AddRawHeader(JsonMediaType);
        response = client.Delete();
      }
      else if (requestType.Equals("PATCH")){
        client.AddRawHeader(ItemMediaType);
        client.LoadPostFile(postData);
        response = client.Patch();
      }
      }
      catch (ConnectorException)
      {
      }
      if (!IsSuccess(client.GetStatusCode()) && StringUtil.pb(context.qD("")))
      {
        throw new ConnectorException("" + client.GetStatusCode(), client.GetStatusCode() == 401 ? "You are not authorized to access API." : client.GetResponseBody());
      }
      
      reader = new PagedReader(context);
      reader.V(this);
      
      if (!StringUtil.pb(context.qD("limit")))
        limit = StringUtil.pF(context.qD("limit"));
      if (!StringUtil.pb(context.qD("resultssofar")))
        resultsSoFar = StringUtil.pF(context.qD("resultssofar"));
      
      NameMap pagingPaths = new NameMap();
      pagingPaths.I("/json/hasMore", "__hasmore__");
      pagingPaths.I("/json/count", "__count__");
      pagingPaths.I("/json/offset", "__offset__");

      NameMap aggregates = new NameMap();
      // Aggregate paths and names are paired by their shared index.
      for(Int32 i = 0; i < context.qs("aggregatexpaths"); i++)
      {
        aggregates.I(context.JK("aggregatexpaths", i), context.JK("aggregatenames", i));
      }

      reader.Y(aggregates);

      reader.F(true);

      String repeatPath = context.qD("repeatElementXpath");

      reader.e(response, pagingPaths, repeatPath, true);
    }

    /// <summary>
    /// Only statuses 200, 201, 204 and 304 count as success.
    /// </summary>
    Boolean IsSuccess(Int32 statusCode)
    {
      if (statusCode == 200 || statusCode == 201 || statusCode == 204 || statusCode == 304)
        return true;
      return false;
    }

    public String GetInfo() {
      String result = "";
      return result;
    }

    public void OnRows(EntityList<ConnectionSettings> rows) {
    }
  }
}
