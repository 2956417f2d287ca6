/*
 * Lists the tenants the current token can reach, one output row per tenant. ResolveTenants first
 * GETs the connections endpoint and parses it with onConnections set, so LoadResponse appends
 * tenantId, tenantType and id to three lists that stay index-aligned. Then, for each tenant, it
 * can GET Organisations with that tenant's header, with onConnections cleared so that LoadResponse
 * captures the name into tenantName. Finally it writes the row. The flag must be set before each
 * Parse, since it alone decides which branch LoadResponse takes.
 */
using System;

namespace ProviderSettings {
  internal class TenantListRequest : XeroOperationBase, IErrorHandler, IOperation  {
    private bool onConnections;
    private ItemList<string> tenantIds;
    private ItemList<string> tenantTypes;
    private ItemList<string> connectionIds;
    private string tenantName;

    public string GetDefaultValue() {
      return "";
    }

    public void ResolveTenants(OperationContext c) {
      LoadContext(c);
      QueryParameters headers = c.NewParameters();
      headers.CopyFrom(c.GetConfigParameters());
      SetUserAgentHeader(headers);
      XeroRequest xwr = new XeroRequest(headers, XeroMetadata.GetRequestSettings(c));
      xwr.SetUrl("https://api.xero.com/connections");
      QueryContext conn = (QueryContext) c.GetParam("connection");

      // The active tenant is the TenantId parameter, or else the connection's Tenant property. It
      // is sent as a header only when AuthScheme, taken as PKCE when unset, equals OAuthClient.
      string curTenantId = NameEncoder.GetDefaultString(c.Param("TenantId"), conn.FindProperty("Tenant"));

      if (NameEncoder.AreEqual(NameEncoder.GetDefaultString(conn.FindProperty("AuthScheme"), "PKCE"), "OAuthClient")) {
        if (curTenantId != null) {
          xwr.AddHeader("Xero-tenant-id", curTenantId);
        }
      }

      xwr.SetAuthorization(BuildAuthorizationHeader());
      xwr.SetAccept("application/json");

      XeroHttpClient rawResponse = new XeroHttpClient(xwr);

      ResponseCollector rawResponseSB = new ResponseCollector();
      rawResponse.SetResponseCollector(rawResponseSB);
      try {
        rawResponse.Execute();
      } catch (XeroException se) {
        hasRetried = true;
        HandleErrorResponse(c, se, rawResponseSB, rawResponse.GetResponseHeaders());
      } finally {
        rawResponse.Close();
      }

      string responseText = rawResponseSB.GetText();
      string contentType = rawResponse.GetContentType();
      ResultMapper mapper = new ResultMapper(c);
      mapper.SetContentType(contentType);
      mapper.SetErrorHandler(this);
      mapper.SetCallBack(true);
      try {
        // The lists are recreated before each connections parse, so results from an earlier call
        // are not mixed in.
        tenantIds = new ItemList<string>();
        tenantTypes = new ItemList<string>();
        connectionIds = new ItemList<string>();
        onConnections = true;
        mapper.Parse(responseText, "/");
      } catch (XeroException e) {
        if (NameEncoder.GetMessage(e).Contains("Unbalanced element tag")) {
          return;
        }
        throw;
      }

      // Names are looked up by default, which costs one extra request per tenant; connection ids
      // are left out unless requested.
      bool resolveTenantNames = NameEncoder.GetBool(c.Param("ResolveTenantNames"), true);
      bool resolveConnectionIds = NameEncoder.GetBool(c.Param("ResolveConnectionIds"), false);
      for (int i = 0; i < tenantIds.Size(); i++) {
        string curTenant = tenantIds.Get(i);
        string curTenantType = tenantTypes.Get(i);
        string curConnectionId = connectionIds.Get(i);

        if (resolveTenantNames) {
          headers = c.NewParameters();
          headers.CopyFrom(c.GetConfigParameters());
          SetUserAgentHeader(headers);
          xwr = new XeroRequest(headers, XeroMetadata.GetRequestSettings(c));
          xwr.SetUrl("https://api.xero.com/api.xro/2.0/Organisations");
          xwr.SetAuthorization(BuildAuthorizationHeader());
          xwr.SetAccept("application/json");
          xwr.AddHeader("Xero-tenant-id", curTenant);

          rawResponse = new XeroHttpClient(xwr);

          rawResponseSB = new ResponseCollector();
          rawResponse.SetResponseCollector(rawResponseSB);
          try {
            rawResponse.Execute();
          } catch (XeroException se) {
            hasRetried = true;
            HandleErrorResponse(c, se, rawResponseSB, rawResponse.GetResponseHeaders());
          } finally {
            RateLimitTracker.RecordRateLimits(c, rawResponse.GetResponseHeaders());
            rawResponse.Close();
          }

          responseText = rawResponseSB.GetText();
          contentType = rawResponse.GetContentType();
          mapper = new ResultMapper(c);
          mapper.SetContentType(contentType);
          mapper.SetErrorHandler(this);
          mapper.SetCallBack(true);
          try {
            onConnections = false;
            mapper.Parse(responseText, "/Organisations");
          } catch (XeroException e) {
            // An unbalanced tag here ends the whole method, so tenants after this one get no row.
            if (NameEncoder.GetMessage(e).Contains("Unbalanced element tag")) {
              return;
            }
            throw;
          }
        }

        QueryParameters row = c.GetCurrentRow();
        row.SetHandledMeta(false);
        row.Set("tenantid", curTenant);
        row.Set("type", curTenantType);
        if (resolveConnectionIds) {
          row.Set("connectionid", curConnectionId);
        }
        if (resolveTenantNames) {
          row.Set("name", tenantName);
        }
        // Compares against the tenant chosen above, so only the matching tenant reads true.
        row.Set("isactive", curTenant.Equals(curTenantId) ? "true" : "false");
        c.SubmitRow();
      }
    }

    /// <summary>
    /// While the base class is executing, rows go to its handler; otherwise onConnections picks the
    /// branch.
    /// </summary>
    public void LoadResponse(OperationContext c) {
      if (isExecuting) {
        base.LoadResponse(c);
      } else {
        if (onConnections) {
          tenantIds.Add(c.GetCurrentRow().Get("tenantId"));
          tenantTypes.Add(c.GetCurrentRow().Get("tenantType"));
          connectionIds.Add(c.GetCurrentRow().Get("id"));
        } else {
          // Later organisation rows overwrite earlier ones, so tenantName holds the last name
          // parsed.
          tenantName = c.GetCurrentRow().Get("name");
        }
      }
    }
  }
}
