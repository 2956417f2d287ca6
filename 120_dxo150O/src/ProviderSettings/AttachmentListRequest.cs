/*
 * Lists the attachments on one Accounting API record. Execute loads the shared operation state,
 * rejects other schemas and requires Table and ObjectId. It then sends a GET for the record's
 * Attachments collection with an XML Accept header and the tenant header, and hands the collected
 * body to an XmlResponseReader that walks each /Response/Attachments/Attachment element. The
 * reader is given this object as its operation context, and LoadResponse is the per-row step that
 * strips the listed extended columns and submits the row.
 */
namespace ProviderSettings {
  internal class AttachmentListRequest : XeroOperationBase, IOperation, IOperationContext {

    public string GetDefaultValue() {
      return "";
    }

    public void Execute(OperationContext c) {
      LoadContext(c);

      if (schema != SchemaKind.ACCOUNTING) {
        throw new XeroException("XeroOpsPostAttachment", "Attachments are only supported in the Accounting API.");
      }

      string table = NameEncoder.GetDefaultString(c.Param("Table"), "");
      string objId = NameEncoder.GetDefaultString(c.Param("ObjectId"), "");

      if (NameEncoder.IsNullOrEmpty(table)) {
        throw new XeroException("XeroOpsListAttachments", "Table must be set.");
      }

      if (NameEncoder.IsNullOrEmpty(objId)) {
        throw new XeroException("XeroOpsListAttachments", "ObjectId must be set.");
      }

      QueryParameters headers = c.NewParameters();
      headers.CopyFrom(c.GetConfigParameters());
      SetUserAgentHeader(headers);

      // Table and ObjectId go into the path as given, so Table "Invoices" with ObjectId "abc"
      // gives .../2.0/Invoices/abc/Attachments/.
      string resource = "https://api.xero.com/api.xro/2.0/" + table + "/" + objId + "/Attachments/";

      XeroRequest xwr = new XeroRequest(headers, XeroMetadata.GetRequestSettings(c));
      xwr.SetUrl(resource);
      xwr.SetAuthorization(BuildAuthorizationHeader());
      xwr.SetAccept("application/xml");
      ApplyTenantHeader(xwr, "ListAttachments", true);

      XeroHttpClient rawResponse = new XeroHttpClient(xwr);

      ResponseCollector rawResponseSB = new ResponseCollector();
      rawResponse.SetResponseCollector(rawResponseSB);
      try {
        rawResponse.Execute();
      } catch (XeroException se) {
        hasRetried = true;
        HandleErrorResponse(c, se, rawResponseSB, rawResponse.GetResponseHeaders());
      } finally {
        // Runs whether or not the request failed, so the rate-limit headers are stored and the
        // client is closed in both cases.
        RateLimitTracker.RecordRateLimits(c, rawResponse.GetResponseHeaders());
        rawResponse.Close();
      }

      XmlResponseReader xeb = new XmlResponseReader(c);
      xeb.SetContentType(rawResponse.GetContentType());
      xeb.SetOperationContext(this);
      xeb.ParseDocuments(rawResponseSB.GetText(), null, "/Response/Attachments/Attachment", true);
    }

    public void SetResponseHandler(ItemList<QueryParameters> handler) {
    }

    public void LoadResponse(OperationContext c) {
      QueryParameters t = c.GetCurrentRow();
      t.DropExtendedColumn("");
      t.DropExtendedColumn("_*");
      t.DropExtendedColumn("operation");
      c.SubmitRow();
    }
  }
}
