/*
 * Fetches the request target with GET and writes the response as JSON under the "/json" path,
 * using the context's item context.
 */
namespace App.Hcm {
  internal class JsonFetchHandler : BaseHandler {
    public void HandleRequest(HttpRequestInfo request, SqlParser query, ContextInfo context) {
      UrlTarget target = ListHelpers.j(request, "", true);
      JsonBodyWriter output = new JsonBodyWriter(context.p());
      output.U("/json");
      ResultWriter writer = new ResultWriter(target, output);
      writer.G(new JsonWriterOptions());
      writer.j("GET");
    }
  }
}
