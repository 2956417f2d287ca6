/*
 * Holds the shared state and helpers that Xero operations such as AllocateInvoiceOperation build
 * on. LoadContext must run first, because it stores the context, resource ID and schema that the
 * later helpers read. Request helpers add the user agent, tenant header and bearer token.
 * HandleErrorResponse turns a failed call's headers and body into a specific XeroException,
 * parsing XML or JSON error payloads along the way. The remaining helpers check, split and
 * percent-encode IDs and values.
 */
using System;
using System.Data;
using System.Text;

#pragma warning disable 1591

namespace ProviderSettings {
  internal partial class XeroOperationBase : IOperationBase, IErrorHandler, IOperationContext {
 
    protected internal string ResourceId;
    protected internal OperationContext context;
    protected internal QueryParameters response;

    protected internal bool isExecuting;
    /// <summary>
    /// Set by a caller before HandleErrorResponse; while it is false, a 404 status line makes that
    /// method return without throwing.
    /// </summary>
    protected internal bool hasRetried;
    protected internal XeroOperationBase.SchemaKind schema;

    protected internal void LoadContext(OperationContext ctx) {
      context = ctx;
      ResourceId = NameEncoder.cQ(context.Na("Resource"), "");
      // Schema names are compared in lower case, so "PayrollAUS" selects Payroll; an unrecognised
      // name leaves schema as it was.
      string schemaName = NameEncoder.cQ(context.Na("Schema"), "Accounting").ToLower();
      if (schemaName.Equals("accounting")) {
        this.schema = SchemaKind.Accounting;
      }
      else if (schemaName.Equals("payrollaus")) {
        this.schema = SchemaKind.Payroll;
      }
      else if (schemaName.Equals("files")) {
        this.schema = SchemaKind.Files;
      }
      else if (schemaName.Equals("assets")) {
        this.schema = SchemaKind.Assets;
      }
      else if (schemaName.Equals("projects")) {
        this.schema = SchemaKind.Projects;
      }
    }

    protected internal void SetUserAgentHeader(QueryParameters parameters) {
      string clientId = NameEncoder.cQ(parameters.Uy("client_id"), "(unknown consumer token)");
      // A UserAgent that is already present is kept; the generated one only fills a null entry and
      // includes the client_id value.
      if (parameters.Uy("UserAgent") == null)
      {
        parameters.eQ("UserAgent", "Consumer " + clientId + " via EvdeFen Provider Engine");
      }
    }

    /// <summary>
    /// When required is false, nothing is checked or added. A TenantId matching "ignore" passes the
    /// check but sends no Xero-tenant-id header.
    /// </summary>
    public void ApplyTenantHeader(XeroRequest request, string operationName, bool required) {
      if (required) {
        string tenantId = NameEncoder.cQ(context.Na("TenantId"), "");
        if (NameEncoder.br(tenantId))
        {
          throw new XeroException("XeroOpsCore", "Tenant ID required when querying " + operationName + " with OAUTH mode");
        }
        if (!NameEncoder.OT(tenantId, "ignore"))
        {
          request.A("Xero-tenant-id", tenantId);
        }
      }
    }

    public string BuildAuthorizationHeader() {
      string accessToken = NameEncoder.cQ(context.Na("OAuthAccessToken"), "");
      string header = "Bearer " + accessToken;
      return header;
    }

    public void HandleErrorResponse(OperationContext ctx, XeroException error, ResponseCollector collector, HeaderCollection headers) {
      // The content type picks the parser: XML payloads are read under /ApiException, JSON goes
      // through JsonResponseReader, and anything else is reported from the raw body.
      string contentType = (string) headers.A("content-type");
      bool isJson = contentType != null && contentType.Contains("json");
      bool isXml = contentType != null && contentType.Contains("xml");
      bool readFailed = false;
      bool retryDailyLimit = NameEncoder.ck(ctx.Na("RetryDailyLimit"), false);
      RateLimitTracker.RecordRateLimits(ctx, headers);
      string body;
      try
      {
        body = collector.v();
      }
      catch (Exception ex)
      {
        // If the body cannot be read, the exception text takes its place and both parser flags are
        // cleared, so that text is never parsed.
        body = NameEncoder.xe(ex);
        readFailed = true;
        isJson = false;
        isXml = false;
      }
      if (error is RateLimitException)
      {
        // A RateLimitException without an x-rate-limit-problem header is rethrown as is. Minute
        // and concurrent problems, and day problems when RetryDailyLimit is set, become a new
        // RateLimitException; any other problem becomes a plain XeroException.
        if (!headers.ContainsKey("x-rate-limit-problem"))
        {
          throw error;
        }
        int retryAfter = 0;
        if (headers.ContainsKey("retry-after"))
        {
          retryAfter = NameEncoder.cN((string) headers.A("retry-after"), 0);
        }
        string problem = (string) headers.A("x-rate-limit-problem");
        if (NameEncoder.OT(problem, "minute"))
        {
          RateLimitException limitError = new RateLimitException("XeroReceiveData", "Exceeded minute limit, try increasing RetryWaitTime");

          // Retry-After is in seconds and is passed on in milliseconds: a header of 30 gives
          // limitError.H(30000).
          if (retryAfter > 0)
          {
            limitError.H(retryAfter * 1000);
          }

          throw limitError;
        }
        if (NameEncoder.OT(problem, "concurrent"))
        {
          RateLimitException limitError = new RateLimitException("XeroReceiveData", "Exceeded concurrent limit, try increasing RetryWaitTime");

          if (retryAfter > 0)
          {
            limitError.H(retryAfter * 1000);
          }

          throw limitError;
        }
        if (retryDailyLimit && NameEncoder.OT(problem, "day"))
        {
          RateLimitException limitError = new RateLimitException("XeroReceiveData", "Exceeded daily limit, try increasing RetryWaitTime");

          if (retryAfter > 0)
          {
            limitError.H(retryAfter * 1000);
          }

          throw limitError;
        }
        throw new XeroException("XeroReceiveData", "Exceeded daily Xero request limit, please see the 'Xero API limits' section in the documentation for advice");
      }
      string statusLine = error.E();
      try
      {
        try
        {
          // isExecuting marks the parse window and is reset in finally even if parsing throws.
          // Parse errors themselves are discarded, so the status line is still reported.
          isExecuting = true;

          if (isXml)
          {
            XmlResponseReader xmlReader = new XmlResponseReader(ctx);

            xmlReader.u((IOperationContext)this);

            xmlReader.J((HeaderCollection)null, "/ApiException", true);

            xmlReader.g(body);

            xmlReader.s();
          }
          else if (isJson)
          {
            // A JSON body that is only a quoted string is stored as a synthetic response, with
            // type "Unknown error" and the string as its detail.
            if (body.StartsWith("\""))
            {
              response = ctx.lF();

              response.eQ("type", "Unknown error");

              response.eQ("detail", NameEncoder.ON(body, true));
            }
            else
            {
              JsonResponseReader jsonReader = new JsonResponseReader(ctx);

              jsonReader.I(this);

              jsonReader.t(true);

              jsonReader.A(1);

              jsonReader.P("/");

              jsonReader.u(body, "/");
            }
          }
        }
        catch (Exception)
        {
        }
      }
      finally
      {
        isExecuting = false;
      }
      // This is the only point where a 404 ends quietly, and only when hasRetried is false.
      if (!hasRetried && statusLine.Contains("404"))
      {
        return;
      }

      string detail = body;

      string message = body;

      if (response != null)
      {
        message = response.Uy("message");
      }

      if (!readFailed)
      {
        try
        {
          detail = NameEncoder.bN(detail);
        }
        catch (Exception) {  }
      }
      if (detail.Equals(""))
      {
        detail = "Please refer to the log file for more information.";
      }
      // With no parsed response, an operation matching "Download", or "GetAttach" with a body that
      // is neither JSON nor XML, reports only the status line. Every other operation appends the
      // detail text.
      if (response == null)
      {
        string operation = ctx.Na("operation");
        if (NameEncoder.Tv(operation, "Download", true) || (NameEncoder.Tv(operation, "GetAttach", true) && !isJson && !isXml))
        {
          throw new XeroException(NameEncoder.bp(operation), statusLine);
        }

        throw new XeroException("XeroReceiveData", statusLine + ": " + detail);
      }
      // A parsed response is checked in a fixed order and the first match wins: XML validation
      // error, first JSON field validation error, detail, then type.
      if (!NameEncoder.br(response.Uy("Elements_DataContractBase_ValidationErrors_ValidationError_Message")))
      {
        string errorSource = "XeroReceiveData";

        string[] parts = new string[5];

        parts[0] = response.Uy("ErrorNumber");

        parts[1] = ": ";

        parts[2] = response.Uy("Message");

        parts[3] = ": ";

        parts[4] = response.Uy("Elements_DataContractBase_ValidationErrors_ValidationError_Message");

        XeroException validationError = new XeroException(errorSource, string.Concat(parts));

        throw validationError;
      }
      if (!NameEncoder.br(response.Uy("fieldValidationErrors.0.title")))
      {
        throw new XeroException("XeroReceiveData", response.Uy("fieldValidationErrors.0.title") + ": " + response.Uy("fieldValidationErrors.0.localisedMessage"));
      }
      if (!NameEncoder.br(response.Uy("detail")))
      {
        string errorType = response.Uy("type");
        if (NameEncoder.br(errorType))
        {
          errorType = "";
        }
        else
        {
          errorType += ": ";
        }

        throw new XeroException("XeroReceiveData", errorType + response.Uy("detail"));
      }
      // A non-empty type other than HighVolumeException reaches the end and the method returns
      // without throwing. Only an empty type falls through to the status-line messages below.
      if (!NameEncoder.br(response.Uy("type")))
      {
        string errorType = response.Uy("type");
        if (NameEncoder.OT(errorType, "HighVolumeException"))
        {
          message = NameEncoder.bM("Your Xero account has exceeded a High Volume Threshold, and certain requests will be rejected by the Xero API. See our documentation for information on how to mitigate these limits. - Original error message: {0}", message);

          throw new XeroException("XeroReceiveData", message);
        }
      }
      else
      {
        if (NameEncoder.br(message))
        {
          throw new XeroException("XeroReceiveData", statusLine + ": " + detail);
        }

        throw new XeroException("XeroReceiveData", statusLine + ": " + message);
      }
    }

    public void SetResponseHandler(ItemList<QueryParameters> items) {
    }

    public void LoadResponse(OperationContext ctx) {
      response = ctx.lO();
    }

    /// <summary>
    /// The id passes only when NameEncoder.bj returns it unchanged.
    /// </summary>
    protected internal void ValidateResourceId(string id) {
      string encoded = NameEncoder.bj(id);
      if (!id.Equals(encoded)) {
        throw new XeroException("XeroOpsReceiveData", id + " is not a valid resource ID");
      }
    }

    /// <summary>
    /// Only a '|' after the first character triggers the split: for "ab|12" the separator is 2 and
    /// IdHelpers.K receives 3. An id that has no '|' or starts with '|' is returned unchanged.
    /// </summary>
    protected internal string StripIdPrefix(string id) {
      int separator = id.IndexOf('|');
      string result;
      if (separator > 0)
      {
        result = IdHelpers.K(id, separator + 1);
      }
      else
      {
        result = id;
      }

      return result;
    }

    protected internal string EncodeUriComponent(string value) {
      QueryStringBuilder builder = new QueryStringBuilder();

      int index = 0;

      while (index < value.Length)
      {
        char ch = value[index];

        // Characters in this set are copied as they are. Every other character is UTF-8 encoded
        // and each byte is written as '%' plus upper-case hex, so a space becomes %20 and 'é'
        // becomes %C3%A9.
        if ("!'()-.,=@;$0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ_abcdefghijklmnopqrstuvwxyz~".IndexOf(ch) >= 0)
        {
          builder.UU(ch);
        }
        else
        {
          byte[] bytes = Encoding.UTF8.GetBytes(ch.ToString());
          int k = 0;
          while (k < bytes.Length)
          {
            byte current = bytes[k];

            builder.UU("%" + Convert.ToString((current > 0 ? current : current + 256), 16).ToUpper());

            k++;

          }
        }

        index++;

      }

      string encoded = builder.ToString();

      return encoded;
    }
  }
}

#pragma warning restore 1591
