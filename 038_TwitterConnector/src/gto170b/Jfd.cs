/*
 * Holds the Twitter authentication setup and sends signed GET or POST requests under per-endpoint
 * rate limits shared by all instances. The constructor picks app-only mode with a token, or OAuth
 * 1 endpoints with either x_auth credentials or a stored token, secret and verifier. T finds the
 * RateLimit record for the endpoint and waits or throws when it is spent. It then builds the
 * query, sends the request, and updates the record from the x-rate-limit headers; a Too Many
 * Requests failure is retried once. t starts this with retried set to false.
 */
using System;
using System.Collections;

using static exageraciones.Jwz;
using static arritmia.JtP;
using static ceno.JkN;
using static oposicion.Jx;

namespace gto170b {
  internal class Jfd: Jfl {
    internal JJE p;

    internal Jfd(JJE settings) {
      bool appOnly = false;
      // App-only mode needs both the flag and a token; e.g. the flag true with an empty token
      // falls through to OAuth 1.
      if(!vR.hT(settings.AH("use_app_only_authentication"))) {
        appOnly = vR.Tf(settings.AH("use_app_only_authentication"), false);
      }
      if(appOnly && !vR.hT(settings.AH("token"))) {
        h("2.0");
        k("https://api.twitter.com/oauth2/token");
        this.C(vR.hk(settings.AH("token")));
      }else{
        y(settings.AH("oauth_client_id"));
        t(settings.AH("oauth_client_secret"));
        k("https://api.twitter.com/oauth/access_token");
        U("https://api.twitter.com/oauth/authorize");
        J("https://api.twitter.com/oauth/request_token");
        S(settings.AH("callbackurl"));
        // authmode defaults to Web and is upper-cased, so "app" also counts as APP; APP skips the
        // credential branch, leaving only client id, secret, endpoints and callback.
        string authMode = vR.TP(settings.AH("authmode"), "Web").ToUpper();
        if(!authMode.Equals("APP")) {
          string user = settings.AH("user");
          string password = settings.AH("password");
          // x_auth is used only when both user and password are set; if either is empty, the
          // stored token, secret_key and verifier are applied instead.
          if(!vR.hT(user) && !vR.hT(password)) {
            string body = "x_auth_mode=client_auth&x_auth_username=";
            body += JRt.d(user);
            body += "&x_auth_password=";
            body += JRt.d(password);
            P(body);
          }else{
            this.C(settings.AH("token"));
            d(settings.AH("secret_key"));
            M(settings.AH("verifier"));
          }
        }
      }
    }

    public string t(RC request, string method, string url, JPR parameters, JJE settings) {
      string response = T(request, method, url, parameters, settings, false);
      return response;
    }

    public string T(RC request, string method, string url, JPR parameters, JJE settings, bool retried) {
      // maxDelay is in seconds, since the reset gap it is compared with is multiplied by 1000 for
      // Thread.Sleep.
      int maxDelay = 60;
      if(!vR.hT(settings.AH("maxRateLimitDelay"))) {
        maxDelay = vR.G(settings.AH("maxRateLimitDelay"), maxDelay);
      }
      // The query is stripped so ".../ids.json?cursor=5" and ".../ids.json" share one record; the
      // key is also prefixed with Io().
      string endpoint = url;
      if(url.IndexOf("?") > -1) {
        endpoint = Jix.V(url, 0, url.IndexOf("?"));
      }
      Jfd.RateLimit limit = null;
      // The map is static, so all instances share records; the lock makes two threads using the
      // same key get the same record.
      lock(rateLimitLock) {
        if(rateLimits.ContainsKey(Io() + "_" + endpoint)) {
          limit = rateLimits.o(Io() + "_" + endpoint);
        }else{
          limit = new Jfd.RateLimit();
          rateLimits.o(Io() + "_" + endpoint, limit);
        }
      }
      // E.g. Remaining 0, Reset 1000: with now 970 the gap of 30 is within 60, so it sleeps 30000
      // ms; with now 900 the gap of 100 throws 429. A new record has Remaining 1 and never waits.
      if(limit.Remaining < 1) {
        long resetTime = limit.Reset;
        long now = vE.C().kf();
        if(resetTime - now > maxDelay) {
          object[] args = new object[3];
          args[0] = limit.Limit;
          args[1] = endpoint;
          args[2] = vE.a(limit.Reset, true).ToString();
          throw Jfa.d("429", "The request limit of [{0}] has been reached for endpoint [{1}]. Please wait until {2} to submit additional requests.", args);
        }
        if(resetTime - now > 0) {
          try {
            System.Threading.Thread.Sleep((int) (resetTime - now) * 1000);
          }catch(System.Exception) {
          }
        }
      }
      p = settings;
      string query = "";
      // E.g. count=5000 and cursor=-1 give "count=5000&cursor=-1"; each value goes through JRt.d,
      // and the range stops one short so the trailing & is left off.
      if(parameters != null && parameters.S() != 0) {
        Jih builder = new Jih();
        foreach(System.Collections.DictionaryEntry entry in parameters) {
          builder.cq(entry.Key.ToString() + "=");
          builder.cq(JRt.d(entry.Value.ToString()));
          builder.cq("&");
        }
        query = Jix.o(builder, 0, builder.V() - 1);
      }
      method = method.ToUpper();
      string response = "";
      if(method.Equals("GET")) {
        url += query.Length > 0 ? "?" + query : "";
      }else if(method.Equals("POST")) {
        request.e(query);
        P(query);
        // A ContentType already on the request is kept; with none, form-urlencoded is used.
        if(!vR.hT((string) request.o().t("ContentType"))) {
          request.X((string) request.o().t("ContentType"));
        }else{
          request.X("application/x-www-form-urlencoded");
          L("application/x-www-form-urlencoded");
        }
        P(query);
      }
      request.G(Jvm.X(this, method, url));
      bool retry = false;
      try {
        if(method.Equals("GET")) {
          request.o(url);
        }else if(method.Equals("POST")) {
          request.M(url);
        }
      }catch(vt ex) {
        string message = vR.dL(ex);
        // Only a first attempt failing with Too Many Requests is retried; other vt errors, and any
        // failure on the retry, are rethrown.
        if(retried || !message.Contains("Too Many Requests")) {
          throw;
        }
        retry = true;
      }finally{
        // The finally block runs on failure too, so headers from a rejected request update the
        // record before the retry consults it.
        lock(rateLimitLock) {
          JPR headers = request.d();
          // Limit is filled only while still -1. Remaining and Reset are overwritten by each
          // response carrying them, with the current value passed to vR.G and vR.z as the
          // fallback.
          if(limit.Limit == -1 && headers.ContainsKey("x-rate-limit-limit")) {
            limit.Limit = vR.G((string) headers.t("x-rate-limit-limit"), limit.Limit);
          }
          if(headers.ContainsKey("x-rate-limit-remaining")) {
            limit.Remaining = vR.G((string) headers.t("x-rate-limit-remaining"), limit.Remaining);
          }
          if(headers.ContainsKey("x-rate-limit-reset")) {
            limit.Reset = vR.z((string) headers.t("x-rate-limit-reset"), limit.Reset);
          }
        }
      }
      if(retry) {
        // The retry goes back through T, so the updated record decides whether to sleep until
        // reset or throw 429.
        response = T(request, method, endpoint, parameters, settings, true);
      }else{
        response = request.r();
      }
      return response;
    }

    private static bfO<string, Jfd.RateLimit> rateLimits = new bfO<string, Jfd.RateLimit>();
    private static string rateLimitLock = "";
    /// <summary>
    /// Reset and Limit start at -1 while no headers have arrived; Remaining starts at 1 so a new
    /// endpoint is not blocked.
    /// </summary>
    internal sealed class RateLimit {
      public long Reset = -1;
      public int Remaining = 1;
      public int Limit = -1;
      public RateLimit() {
      }
    }

  }
}
