/*
 * Lists the tenants the current token can reach and emits one output row per tenant. A GET to the
 * connections endpoint is parsed with this object as the row callback, and while
 * readingConnections is true me collects tenantId, tenantType and id into three parallel lists.
 * For each tenant, when ResolveTenantNames is on, a second GET to the Organisations endpoint
 * carrying the Xero-tenant-id header is parsed with readingConnections false, so me stores the
 * organisation name in tenantName instead. Each row is then filled from the lists, tenantName and
 * a comparison with the TenantId setting.
 */
using System;
using dxo230F;

namespace dxo230F {

internal class kHB : kHj, xZ, us
{
  /// <summary>
  /// Switches me between collecting connection entries (true) and capturing an organisation name
  /// (false), so it must be set before each parse call.
  /// </summary>
  private bool readingConnections;
  /// <summary>
  /// Parallel lists filled by me in the order the connections appear; index i in each list belongs
  /// to the same tenant.
  /// </summary>
  private vHL<String> tenantIds, tenantTypes, connectionIds;
  /// <summary>
  /// Name from the most recent Organisations parse; it is overwritten for every tenant and read
  /// right after that parse.
  /// </summary>
  private string tenantName;

  public string UJ()
  {
    string returnThis = "";
    return returnThis;
  }

  // From
  // https://developer.xero.com/documentation/oauth2/auth-flow#step-4---calling-xero-apis
  // Step 4 - Calling Xero APIs
  public void ki(CGt context)
  {
    l(context);
    // Read before the loop so each tenant can be flagged isactive by exact string equality with
    // it.
    string currentTenantId = context.Yf("TenantId");
    ktM settings = context.pd();
    settings.TR(context.ps());
    this.H(settings);
    ki httpRequest = new ki(settings, OH.ts(context));
    httpRequest.Gu("https://api.xero.com/connections");
    httpRequest.D(x());
    httpRequest.u("application/json");
    kj httpCall = new kj(httpRequest);
    kL responseBody = new kL();
    httpCall.c(responseBody);
    try {
      httpCall.I();
    } catch (yw requestError) {
      A = true;
      E(context, requestError, responseBody, httpCall.N());
    } finally {
      httpCall.O();
    }
    string body = responseBody.M();
    String responseType = httpCall.v();
    NQ parser = new NQ(context);
    parser.I(responseType);
    parser.a((xZ) this);
    parser.j(true);
    int i;
    bool check;
    try {
      // Recreated on every call so tenants from an earlier run are not repeated.
      tenantIds = new vHL<String>();
      tenantTypes = new vHL<String>();
      connectionIds = new vHL<String>();
      readingConnections = true;
      parser.l(body, "/");
    } catch (yw parseError) {
      // A parse error whose message contains "Unbalanced element tag" ends the method quietly with
      // no rows; any other parse error is rethrown.
      check = !AQ.pR(parseError).Contains("Unbalanced element tag");
      if (!check) {
        return;
      }
      throw;
    }
    bool resolveNames;
    // ResolveTenantNames is read with fallback true and ResolveConnectionIds with fallback false.
    resolveNames = AQ.HF(context.Yf("ResolveTenantNames"), true);
    bool resolveConnectionIds = AQ.HF(context.Yf("ResolveConnectionIds"), false);
    // One output row per collected connection; with no connections nothing is emitted.
    for (i = 0; i < tenantIds.ho(); ++i) {
      string tenantId = tenantIds.fC(i);
      string tenantType = tenantTypes.fC(i);
      string connectionId = connectionIds.fC(i);
      check = resolveNames;
      if (check) {
        settings = context.pd();
        settings.TR(context.ps());
        this.H(settings);
        httpRequest = new ki(settings, OH.ts(context));
        httpRequest.Gu("https://api.xero.com/api.xro/2.0/Organisations");
        httpRequest.D(x());
        httpRequest.u("application/json");
        // The tenant header scopes the Organisations call, so the name captured belongs to this
        // tenantId.
        httpRequest.r("Xero-tenant-id", tenantId);
        httpCall = new kj(httpRequest);
        responseBody = new kL();
        httpCall.c(responseBody);
        try {
          httpCall.I();
        } catch (yw requestError) {
          A = true;
          E(context, requestError, responseBody, httpCall.N());
        } finally {
          // Rate-limit headers of this response are recorded under the TenantId setting, not under
          // the tenant being looped over.
          kHr.G(context, httpCall.N());
          httpCall.O();
        }
        body = responseBody.M();
        responseType = httpCall.v();
        parser = new NQ(context);
        parser.I(responseType);
        parser.a((xZ) this);
        parser.j(true);
        try {
          // Cleared before parsing so me records the organisation name rather than appending to
          // the lists.
          readingConnections = false;
          parser.l(body, "/Organisations");
        } catch (yw parseError) {
          check = !AQ.pR(parseError).Contains("Unbalanced element tag");
          if (!check) {
            return;
          }
          throw;
        }
      }
      ktM row = context.pk();
      row.Tm(false);
      row.ff("tenantid", tenantId);
      row.ff("type", tenantType);
      check = resolveConnectionIds;
      if (check) {
        row.ff("connectionid", connectionId);
      }
      check = resolveNames;
      if (check) {
        row.ff("name", tenantName);
      }
      // Example: with TenantId set to the second tenant's id, only the second row gets isactive
      // true.
      row.ff("isactive", tenantId.Equals(currentTenantId) ? "true" : "false");
      context.pf();
    }
  }

  public void me(CGt context)
  {
    bool check;
    check = O;
    if (check) {
      base.me(context);
      return;
    }
    // During the connections parse each element adds one entry to all three lists, keeping them
    // aligned.
    check = readingConnections;
    if (check) {
      tenantIds.Add(context.pk().YL("tenantId"));
      tenantTypes.Add(context.pk().YL("tenantType"));
      connectionIds.Add(context.pk().YL("id"));
      return;
    }
    // Organisations parse: the last element seen wins.
    tenantName = context.pk().YL("name");
  }
}
}
