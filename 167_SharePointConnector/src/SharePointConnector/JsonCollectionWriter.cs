/*
 * Turns the JSON feed writer into a writer for service-operation results. Initialize sets A to a
 * Collection(...) name built from g, W and "Output", turns cvx off and, when cvu is present,
 * refills X with one property entry per operation in cvu.dcn, keyed by lower-cased name.
 * CompleteDocument writes a 204 status instead of closing the feed when nothing was produced.
 */
using System;

namespace SharePointConnector {
  internal sealed class JsonCollectionWriter : JsonFeedWriter {
    public override void Initialize(ODataContext context) {
      base.Initialize(context);
      cvx = false;
      string[] parts = new string[5];
      parts[0] = "Collection(";
      parts[1] = g;
      parts[2] = ".";
      parts[3] = ((ODataWriterBase)this).W;
      parts[4] = "Output)";
      // A is reassigned only after base.Initialize has built entityUri from it, so entityUri keeps
      // the earlier A; for example, with g "Sales" and W "Orders", A becomes
      // "Collection(Sales.OrdersOutput)".
      A = string.Concat(parts);
      if (cvu != null) {
        X.Clear();
        for (int index = 0; index < cvu.dcn.S(); index++) {
          ServiceOperationInfo operation = (ServiceOperationInfo)cvu.dcn.p(index);
          string name = operation.n;
          string displayName = operation.y;
          // When ODataHelper.hY holds for y, the name n doubles as the display name.
          if (ODataHelper.hY(displayName)) {
            displayName = operation.n;
          }

          string typeName = operation.F;
          X.S(name.ToLower(), new ResponseWriterBase.PropertyEntry(displayName, typeName));
        }
      }
    }
    /// <summary> Called when an output call is completed. </summary>
    ///  <param name="context"></param>
    public override void CompleteDocument(ODataContext context) {
      ODataMessage response;
      // Output counts as present when cwc is set, cvu is null, cvu.dcn has items, or WriteEntry
      // has raised O above zero; otherwise status 204 is set, but only if a _response message
      // exists.
      bool hasResults = cwc || cvu == null || cvu.dcn != null && cvu.dcn.S() != 0 ||
        this.O > 0;
      if (!hasResults) {
        response = context.I("_response");
        bool missing = response == null;
        if (!missing) {
          response.bi("statuscode", "204");
        }
      }
      else
        base.CompleteDocument(context);
    }

    protected internal override void SetStatusCode(ODataContext context, bool failed) {
      ODataMessage response = context.I("_response");
      bool skip = response == null;
      if (!skip) {
        skip = !failed;
        if (!skip) {
          response.bi("statuscode", "400");
        }
        else {
          response.bi("statuscode", "200");
        }
      }
    }
  }
}
