/*
 * Updates a record with a PATCH to the translated resource path. The body is built from the
 * update's non-path column values, while the path-parameter values are already substituted into
 * the URL.
 */
namespace CacheProvider {
  using System;
  using System.Web;

  internal class UpdateCommand : QueryOperationBase, ICommand {

    public void Execute(ExecutionContext executionContext) {
      Initialize(executionContext);
      this.BuildQuery(executionContext);

      String url = request.qN("hosturl") + queryBuilder.GetResourcePath();
      String body = BuildJsonBody(queryBuilder.GetChildFilters());

      request.mq("postdata", body);
      request.mq("url", url);
      request.mq("requesttype", "PATCH");
      request.mq("repeatElementXpath", "/json");

      context.Jb(new PagingRequestHandler(), request);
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
