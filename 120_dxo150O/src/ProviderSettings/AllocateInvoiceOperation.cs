/*
 * Allocates an amount from an accounting document to an invoice through the Xero Accounting API.
 * Execute first calls the base LoadContext, then checks four required inputs. It builds an XML
 * body from the amount and invoice ID and posts it to a URL made from Type and DocumentId.
 * Failures go to the base HandleErrorResponse, and rate-limit headers are recorded whether or not
 * the call failed. The response is then handed to an XmlResponseReader for the context.
 */
using System;

#pragma warning disable 1591

namespace ProviderSettings
{
  internal class AllocateInvoiceOperation : XeroOperationBase, IOperation
  {
    public string GetOperationName() {
      string name = "";
      return name;
    }

    public void Execute(OperationContext ctx) {
      LoadContext(ctx);
      string type = "";
      string documentId = "";
      string invoiceId = "";
      string appliedAmount = "";
      // LoadContext must run first because it sets schema; every schema other than Accounting is
      // rejected here.
      if (schema != SchemaKind.Accounting)
      {
        throw new XeroException("XeroOpsAllocate", "Allocations are not supported with the Payroll API.");
      }
      type = NameEncoder.cQ(ctx.Na("Type"), "");
      documentId = NameEncoder.cQ(ctx.Na("DocumentId"), "");
      invoiceId = NameEncoder.cQ(ctx.Na("InvoiceId"), "");
      appliedAmount = NameEncoder.cQ(ctx.Na("AppliedAmount"), "");
      if (NameEncoder.br(type))
      {
        throw new XeroException("XeroOpsAllocate", "Type must be set.");
      }
      if (NameEncoder.br(documentId))
      {
        throw new XeroException("XeroOpsAllocate", "DocumentId must be set.");
      }
      if (NameEncoder.br(invoiceId))
      {
        throw new XeroException("XeroOpsAllocate", "InvoiceId must be set.");
      }
      if (NameEncoder.br(appliedAmount))
      {
        throw new XeroException("XeroOpsAllocate", "AppliedAmount must be set.");
      }
      // Both IDs go through StripIdPrefix before being placed in the body and URL; only values
      // with a '|' after their first character are changed by it.
      invoiceId = StripIdPrefix(invoiceId);
      documentId = StripIdPrefix(documentId);
      AllocationXmlBuilder builder = new AllocationXmlBuilder();
      builder.cG(false);
      builder.Tv("Allocations/Allocation/AppliedAmount", appliedAmount);
      builder.Tv("Allocations/Allocation/Invoice/InvoiceID", invoiceId);
      string body = builder.ToString();

      string[] urlParts = new string[5];

      urlParts[0] = "https://api.xero.com/api.xro/2.0/";

      urlParts[1] = type;

      urlParts[2] = "/";

      urlParts[3] = documentId;

      urlParts[4] = "/Allocations";

      string url = string.Concat(urlParts);

      QueryParameters parameters = ctx.lF();

      parameters.Ub(ctx.lc());

      SetUserAgentHeader(parameters);

      XeroRequest request = new XeroRequest(parameters, XeroMetadata.hK(ctx));

      request.rl(url);

      request.cJ("application/xml");

      request.cg("UTF-8");

      request.cc(BuildAuthorizationHeader());

      request.u("application/xml");

      // TenantId is required here, so a missing tenant throws before any request is sent.
      ApplyTenantHeader(request, "AllocateInvoice", true);

      XeroHttpClient client = new XeroHttpClient(request);

      client.u(NameEncoder.bl(body.Trim()));

      ResponseCollector collector = new ResponseCollector();

      client.K(collector);
      try
      {
        client.Z();
      }
      catch (XeroException ex)
      {
        // Setting hasRetried before HandleErrorResponse disables its quiet return for 404 status
        // lines, so a 404 here still reaches its error reporting.
        hasRetried = true;

        HandleErrorResponse(ctx, ex, collector, client.TO());
      }
      finally
      {
        RateLimitTracker.RecordRateLimits(ctx, client.TO());

        client.Tc();
      }
      // Reached whenever the try block completes or HandleErrorResponse returns without throwing,
      // so Success is set in both cases.
      ctx.ey("Success", "true");

      XmlResponseReader reader = new XmlResponseReader(ctx);

      reader.o(client.Tb());

      reader.v(collector.v(), null, "/Response/Attachments/Attachment", true);

      QueryParameters result = ctx.lO();

      result.UO("");

      result.UO("_*");

      result.UO("operation");

      ctx.lx();
    }
  }
}

#pragma warning restore 1591
