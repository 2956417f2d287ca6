/*
 * Fetches a list of Dynamics GP records that match the given criteria and emits one row per
 * record. Run checks criteria and context, and Initialize and GetList send the body from
 * PrepareRequest. The parser callbacks then track element depth and an underscore-joined path that
 * names each text column.
 */
using System;

namespace Aggregates {
  class GetListOperation : GpOperationBase, IRequestHandler {
    private static string ListRequestTemplate = "<Get{0}List xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\">" +
                              "{1}{2}" +
                              "</Get{0}List>";
      private String criteria;
      private String context;
      public String GetResultXml() {
          return null;
      }

      public void Run(RequestContext2 request) {
          this.criteria = request.GetProperty("criteria");
          if (StringUtil.IsNullOrEmpty(this.criteria)) {
              throw new RequestException("Criteria is null or empty.");
          }
          context = request.GetProperty("context");
          if (StringUtil.IsNullOrEmpty(context)) {
              throw new RequestException("Context is null or empty.");
          }
          Initialize(request);
          GetList();
          ResponseBuilder builder = new ResponseBuilder(request);
          builder.SetIncludeAll(true);
          builder.Build(ResponseXml, request.GetProperty("repeatpath"));
      }

    protected internal override void PrepareRequest() {
      // Criteria and context are inserted verbatim as {1} and {2}.
      this.RequestBody = string.Format(ListRequestTemplate, GpObject, this.criteria, context);
    }

    /// <summary>
    /// Wrapper elements ending in ListResult or ListResponse count toward depth but add no path
    /// segment, and depth 3 is the record element. Example: Key then Id under a record give path
    /// Key_Id, so text 100 becomes column Key_Id.
    /// </summary>
    protected internal override void OnElementStart(String name, bool skip) {
          if (skip) {
              return;
          }
          depth++;
          if (name.EndsWith("ListResult") || name.EndsWith("ListResponse")) {
              return;
          }
          if(this.depth == 3) {
              path = "";
          }else if (path.Equals("")) {
              path = name;
          }else {
              path = path + "_" + name;
          }
    }

    protected internal override void OnElementEnd(String name, bool skip) {
          if (skip) {
              return;
          }
          // Closing the depth-3 element emits the row; any other end tag pops its name off the end
          // of the path.
          if (this.depth == 3) {
              this.Request.EmitRow();
          }else if (path.Equals(name)) {
              path = "";
          }else if (path.EndsWith("_" + name, StringComparison.Ordinal)) {
              path = path.Substring(0, path.Length - name.Length - 1);
          }
          depth--;
    }

    protected internal override void OnText(String text) {
      this.Request.AddColumn(path, text);
    }

    private String path = "";
    private int depth = 0;
  }
}
