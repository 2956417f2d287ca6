/*
 * Keeps the latest Xero rate-limit figures for each tenant in the connection's shared store under
 * the key xerolimits. RecordRateLimits runs after requests: it creates the tracker on first use
 * and overwrites that tenant's record from the response headers. ApplyStoredLimits later emits one
 * row per stored tenant.
 */
namespace ProviderSettings {
  internal class RateLimitTracker : RateLimitBase {
    /// <summary>
    /// Flat pairs of a response header name followed by its stored field name, read two at a time.
    /// </summary>
    private static readonly string[] LimitHeaders = new string[] {
      "x-appminlimit-remaining", "appremaining",
      "x-minlimit-remaining", "minuteremaining",
      "x-daylimit-remaining", "dayremaining",
      "retry-after", "retryafter"
    };

    private LookupTable<string, QueryParameters> limits = new LookupTable<string, QueryParameters>();

    public void Initialize() {
    }

    public static void ApplyStoredLimits(OperationContext c) {
      QueryContext conn = (QueryContext) c.GetParam("connection");
      if (conn != null) {
        ConnectionStore store = conn.GetConnectionStore();
        RateLimitTracker tracker = (RateLimitTracker) store.Get("xerolimits");
        if (tracker != null) {
          string[] tenantIds = NameEncoder.GetKeys<string, QueryParameters>(tracker.limits, true);
          foreach (string tenantId in tenantIds) {
            NameEncoder.CopyFields(tracker.limits.Get(tenantId), c.GetCurrentRow(), false);
            c.SubmitRow();
          }
        }
      }
    }

    public static void RecordRateLimits(OperationContext c, HeaderCollection headers) {
      string tenantId = NameEncoder.GetDefaultString(c.Param("TenantId"), "");
      QueryContext conn = (QueryContext) c.GetParam("connection");
      if (conn != null) {
        ConnectionStore store = conn.GetConnectionStore();
        RateLimitTracker tracker = (RateLimitTracker) store.Get("xerolimits");
        if (tracker == null) {
          tracker = new RateLimitTracker();
          store.Set("xerolimits", tracker);
        }
        // Requests without a TenantId all share one record.
        if (!tracker.limits.ContainsKey(tenantId)) {
          tracker.limits.Put(tenantId, c.NewParameters());
        }
        QueryParameters record = tracker.limits.Get(tenantId);
        record.Set("tenantid", tenantId);
        // A header missing from the response sets its field to -1, so every field is rewritten on
        // each call. For example, no retry-after header gives retryafter -1.
        for (int i = 0; i + 1 < LimitHeaders.Length; i += 2) {
          string header = LimitHeaders[i];
          string field = LimitHeaders[i + 1];
          if (headers.ContainsKey(header)) {
            record.Set(field, (string) headers.Get(header));
          } else {
            record.Set(field, "-1");
          }
        }
        record.Set("lastmodified", "" + DateTimeParser.Now().GetTime());
      }
    }
  }
}
