/*
 * Shared helpers for feed operations: the nolocal URL check, copying per-feed credentials and
 * proxy overrides from a request into its FeedRequestBatch, and running FeedWorkItem instances on
 * the thread pool. RunWorkItem gives each pooled item a new context from ExecuteFeedQuery before
 * fetching. It records any exception in Error and always sets Completed, which WaitForAll and
 * WaitOne callers block on. Callers pair SaveProxySettings with RestoreProxySettings in a finally
 * block.
 */
using System;
using System.Threading;

namespace App.Reporting {
  internal class FeedOperationBase {

    /**
    Ensures that only remote feeds over HTTP/S are specified.
    */
    public static void ValidateLocalFeeds(string[] feeds) {
      for (int index = 0; index < feeds.Length; index++) {
        string feed = feeds[index];
        if (!(feed.StartsWith("http://") || feed.StartsWith("https://"))) {
          throw new FeedException("feed:access_to_local_feed_denied",
            "Access to operations is restricted. Only remote feeds over HTTP/S may be accessed.");
        } // if
      } // for
    }

    public static void ApplyAuthentication(IRequestContext node) {
      FeedRequestBatch batch = ((IFeedHost) node).E();

      // One AuthenticationSettings is registered per feed# index, keyed to that URL, even when no
      // credentials are given; an unrecognised scheme leaves N unset.
      for (int index = 0; index < node.le("feed"); ++index) {
        string user = node.Xi("user", index);
        string password = node.Xi("password", index);
        string authScheme = node.Xi("auth", index);
        string authToken = node.Xi("authtoken", index);
        string headers = node.Xi("http_headers", index);

        AuthenticationSettings auth = new AuthenticationSettings();
        auth.E = user;
        auth.U = password;
        auth.bfb = node.Xi("feed", index);
        auth.F = authToken;
        auth.t = headers;

        if (authScheme != null) {
          if (authScheme.ToLower().Equals("basic")) {
            auth.N = 0;
          } else if (authScheme.ToLower().Equals("digest")) {
            auth.N = 1;
          } else if (authScheme.ToLower().Equals("ntlm")) {
            auth.N = 4;
          } // if
        } // if

        batch.U(auth);
      } // for
    }

    public static ProxySettings SaveProxySettings(IRequestContext node) {
      FeedRequestBatch batch = ((IFeedHost) node).E();
      ProxySettings saved = new ProxySettings(); // Return Value

      // Only a request with proxy_server saves the current batch values and overwrites them.
      // Otherwise null is returned, and RestoreProxySettings treats null as nothing to undo.
      if (node.lG("proxy_server") != null) {
        RequestSettings settings = batch.a();

        saved.User = settings.bes;
        saved.Server = settings.n;
        saved.Port = settings.D;
        saved.Password = settings.bet;
        saved.Auto = settings.b;
        saved.AuthScheme = settings.t;
        saved.Ssl = settings.f;
        saved.Type = settings.x;

        settings.bes = node.lG("proxy_server");
        settings.n = node.lG("proxy_user");
        settings.D = node.lG("proxy_password");
        settings.bet = node.lG("proxy_port");
        settings.b = node.lG("proxy_type");
        settings.t = node.lG("proxy_auto");
        settings.f = node.lG("proxy_authscheme");
        settings.x = node.lG("proxy_ssl");

        return saved;
      } // if
      return null;
    }

    public static void RestoreProxySettings(IRequestContext node, ProxySettings addr) {

      if (addr == default(ProxySettings)) {
        return;
      } // if

      FeedRequestBatch batch = ((IFeedHost) node).E();

      RequestSettings settings = batch.a();
      // Each saved value goes back into the same settings member it was read from, which returns
      // the batch to its state before SaveProxySettings.
      settings.bes = addr.User;
      settings.n = addr.Server;
      settings.D = addr.Port;
      settings.bet = addr.Password;
      settings.t = addr.AuthScheme;
      settings.f = addr.Ssl;
      settings.x = addr.Type;
      settings.b = addr.Auto;
    }

    // fields
    public IRequestContext Context = null;

    // methods

    /**
    For internal use.
    */
    internal static void QueueWork(FeedWorkItem newOp) {
      // The item travels as the pool callback state and is cast back in RunWorkItem.
      ThreadPool.QueueUserWorkItem(new WaitCallback(RunWorkItem), newOp);
    }

    /**
    For internal use.
    */
    internal static void RunWorkItem(object state) {
      FeedWorkItem o = (FeedWorkItem) state;

      try {
        // Connection is replaced by a new context from ExecuteFeedQuery, while Input keeps the
        // original request, so pooled items do not fetch through the shared context.
        o.Connection = ExecuteFeedQuery(o.Input, o);
        o.Fetch();
      } catch (Exception exp) {
        o.Error = exp;
      } finally {
        // Completed is set even when the fetch throws, so waiters never hang on a failed item.
        o.Completed.Set();
      } // try
    }

    /**
    For internal use.
    */
    internal static void WaitForAll(FeedWorkItem[] ops) {
      WaitHandle[] opWaitHandles = new WaitHandle[ops.Length];

      for (int count = 0; count < opWaitHandles.Length; count++) {
        opWaitHandles[count] = ops[count].Completed;
      } // for

      // WaitHandle.WaitAll accepts at most 64 handles and throws NotSupportedException on an STA
      // thread when given more than one.
      WaitHandle.WaitAll(opWaitHandles);
    }

    /**
    For internal use.
    */
    public static IRequestContext ExecuteFeedQuery(IRequestContext node, IFeedItemSink callback) {
      FeedRequestBatch batch = ((IFeedHost) node).E();
      FeedRequestBatch cloneParams = batch.T(new qqP(callback), null, null);
      FeedResponse nodeInput = batch.g("_input");
      nodeInput.XA(batch.p(), true);
      // The returned context is a new IFeedHost over the batch returned by T, distinct from node.
      IRequestContext remotingNode = new IFeedHost(cloneParams);

      return remotingNode;
    }
  } // FeedOperationBase
} // ns
