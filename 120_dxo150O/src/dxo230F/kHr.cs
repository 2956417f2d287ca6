/*
 * Keeps the last rate-limit response headers seen for each tenant in the connection's cache under
 * the key xerolimits. G creates that cache entry on first use and overwrites the tenant's row
 * after each call, and t copies the stored rows into output rows. Both return without doing
 * anything when there is no connection.
 */
using System;
using dxo230F;

namespace dxo230F {

internal class kHr : Os
{
  // rate limit values per tenant id
  private CHH<String, ktM> limitsByTenant = new CHH<String, ktM>();

  // rate limit header names, each followed by its output column name
  private static readonly String[] limitHeaders = {
    "x-appminlimit-remaining", "appremaining",
    "x-minlimit-remaining", "minuteremaining",
    "x-daylimit-remaining", "dayremaining",
    "retry-after", "retryafter"
  };

  public void ki()
  {
  }

  public static void t(CGt context)
  {
    ry connection = (ry) context.YJ("connection");
    bool check;
    check = connection == null;
    if (check) {
      return;
    }
    vNv cache = connection.et();
    // Nothing has been recorded yet, so no rows are emitted.
    kHr limits = (kHr) cache.dh("xerolimits");
    check = limits == null;
    if (check) {
      return;
    }
    // Each stored tenant row is copied into a new output row.
    string[] tenantIds = AQ.a<String, ktM>(limits.limitsByTenant, true);
    int i;
    for (i = 0; i < tenantIds.Length; ++i) {
      string tenantId = tenantIds[i];
      AQ.bl(limits.limitsByTenant.H(tenantId), context.pk(), false);
      context.pf();
    }
  }

  public static void G(CGt context, kCB headers)
  {
    // The key is the TenantId setting, or an empty string when it is unset, so calls without a
    // tenant share one entry.
    string tenantId = AQ.HP(context.Yf("TenantId"), "");
    ry connection = (ry) context.YJ("connection");
    bool check;
    check = connection == null;
    if (check) {
      return;
    }
    vNv cache = connection.et();
    kHr limits = (kHr) cache.dh("xerolimits");
    check = limits == null;
    if (check) {
      limits = new kHr();
      cache.ge("xerolimits", limits);
    }
    check = !limits.limitsByTenant.ContainsKey(tenantId);
    if (check) {
      limits.limitsByTenant.K(tenantId, context.pd());
    }
    ktM tenantLimits = limits.limitsByTenant.H(tenantId);
    tenantLimits.ff("tenantid", tenantId);
    int i;
    // Steps by two through the header and column pairs; a missing header stores -1, so a response
    // without retry-after gives retryafter -1.
    for (i = 0; i < limitHeaders.Length; i += 2) {
      string key = limitHeaders[i];
      string value = limitHeaders[i + 1];

      check = headers.ContainsKey(key);
      if (check) {
        tenantLimits.ff(value, (string) headers.x(key));
      } else {
        tenantLimits.ff(value, "-1");
      }
    }
    // A lastmodified value from yQ.K().c() is written on every update.
    tenantLimits.ff("lastmodified", yQ.K().c() + "");
  }
}
}
