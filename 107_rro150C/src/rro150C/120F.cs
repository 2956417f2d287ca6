/*
 * Holds the shared plumbing for the feed operations: a FeedFetcher base that downloads one feed
 * URL, and static helpers for credentials, proxy settings, local-feed checks and thread-pool
 * fetching. Fetch applies the context's feed credentials and proxy settings to its engine, calls i
 * with the fetcher itself as handler, and restores the previous proxy values in a finally block.
 * For parallel work, QueueFetch sends a fetcher to FetchWorker, which gives it a child context
 * built from Caller, records any exception in Error and sets Done in finally. WaitForAll then
 * blocks until every Done is signalled.
 */
namespace rro150C {
    using System;
    using System.Threading;
    using Wid;


    /// <summary>
    /// Caller is the context that receives results. Context is the one the fetch runs against:
    /// either Caller itself or a child context made by FetchWorker. Done starts unsignalled and is
    /// set by FetchWorker or by the operation itself. uZ takes one WMW item, and each subclass
    /// overrides it.
    /// </summary>
    internal abstract class FeedFetcher : fx {
        public Exception Error = null;
        public WdK Caller = null;
        public WdK Context = null;
        public string FeedUrl = null;
        public ManualResetEvent Done = new ManualResetEvent(false);
        
        public abstract void uZ(WMW item);

        /// <summary>
        /// The saved proxy is null when there is no proxy_server input, and in that case the
        /// restore in finally does nothing.
        /// </summary>
        public virtual void Fetch() {
            FeedOperationBase.ApplyFeedCredentials(this.Context);
            BBt savedProxy = FeedOperationBase.ApplyProxySettings(this.Context);

            try {
                ((WdV)this.Context).i(this.FeedUrl, this.Context.mO(), this, this.Context.mS(), this.Context.mO());
            }
            finally {
                FeedOperationBase.RestoreProxySettings(this.Context, savedProxy);
            }
        }
    }


    internal class FeedOperationBase {

        public static void EnsureRemoteFeeds(string[] feeds) {

            int index;
            for (index = 0; index < feeds.Length; index++) {
                string feed = feeds[index];
                bool remote = feed.StartsWith("http://") || feed.StartsWith("https://");

                if (!remote) {
                    throw new CodedException("feed:access_to_local_feed_denied", "Access to operations is restricted. Only remote feeds over HTTP/S may be accessed.");
                }
            }
        }

        /// <summary>
        /// Registers one ZN with the engine for each feed# index. It carries that index's user,
        /// password, auth token, headers and feed URL.
        /// </summary>
        public static void ApplyFeedCredentials(WdK context) {

            WBK engine = ((WdV)context).p();

            int index;
            for (index = 0; index < context.mN("feed"); index++) {
                string user = context.HO("user", index);
                string password = context.HO("password", index);
                string auth = context.HO("auth", index);
                string authToken = context.HO("authtoken", index);
                string headers = context.HO("http_headers", index);
                ZN credentials = new ZN();
                credentials.U = user;
                credentials.i = password;
                credentials.bgr = context.HO("feed", index);
                credentials.P = authToken;
                credentials.G = headers;

                // auth is compared case-insensitively: basic sets K to 0, digest to 1 and ntlm to
                // 4. A null or unrecognised value leaves K at its default, but the credentials are
                // still registered.
                bool skip = auth == null;
                if (!skip)
                {
                    skip = !auth.ToLower().Equals("basic");

                    if (!skip) {
                        credentials.K = 0;
                    }
                    else {
                        skip = !auth.ToLower().Equals("digest");

                        if (!skip) {
                            credentials.K = 1;
                        }
                        else {
                            skip = !auth.ToLower().Equals("ntlm");

                            if (!skip) {
                                credentials.K = 4;
                            }
                        }
                    }
                }

                engine.f(credentials);
            }
        }

        /// <summary>
        /// Acts only when proxy_server is set. It copies the eight current proxy fields into a BBt,
        /// then overwrites all of them from context values, so an absent proxy_user, for example,
        /// replaces the old value with null. Returns null when proxy_server is absent, which
        /// RestoreProxySettings treats as nothing to restore.
        /// </summary>
        public static BBt ApplyProxySettings(WdK context) {

            WBK engine = ((WdV)context).p();
            BBt saved = new BBt();
            bool hasProxy = context.mX("proxy_server") != null;

            if (hasProxy) {
                VZ proxy = engine.Ec();
                saved.e = proxy.w;
                saved.P = proxy.bgk;
                saved.F = proxy.V;
                saved.d = proxy.bgj;
                saved.A = proxy.d;
                saved.Q = proxy.T;
                saved.b = proxy.L;
                saved.m = proxy.G;
                proxy.w = context.mX("proxy_server");
                proxy.bgk = context.mX("proxy_user");
                proxy.V = context.mX("proxy_password");
                proxy.bgj = context.mX("proxy_port");
                proxy.d = context.mX("proxy_type");
                proxy.T = context.mX("proxy_auto");
                proxy.L = context.mX("");
                proxy.G = context.mX("proxy_ssl");

                return saved;
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Writes each saved field back to the proxy field it was read from in ApplyProxySettings.
        /// </summary>
        public static void RestoreProxySettings(WdK context, BBt saved) {
            
            bool hasSaved = saved != null;

            if (!hasSaved) {
                return;
            }

            WBK engine = ((WdV)context).p();
            VZ proxy = engine.Ec();
            proxy.w = saved.e;
            proxy.bgk = saved.P;
            proxy.V = saved.F;
            proxy.bgj = saved.d;
            proxy.T = saved.Q;
            proxy.L = saved.b;
            proxy.G = saved.m;
            proxy.d = saved.A;
        }

        internal static void QueueFetch(FeedFetcher fetcher) {

            ThreadPool.QueueUserWorkItem(FetchWorker, fetcher);
        }

        /// <summary>
        /// state must be a FeedFetcher. Context is replaced here, so a queued fetcher runs against
        /// a new WdV over a child engine rather than against Caller.
        /// </summary>
        internal static void FetchWorker(object state) {

            FeedFetcher fetcher = (FeedFetcher)state;
            try {
                fetcher.Context = CreateChildContext(fetcher.Caller, fetcher);
                fetcher.Fetch();
            }
            catch (Exception error) {
                fetcher.Error = error;
            }
            finally {
                // Because Done is set in finally, WaitForAll is released even when building the
                // context or fetching throws. The exception is left in Error for the operation to
                // rethrow.
                fetcher.Done.Set();
            }
        }

        /// <summary>
        /// Every fetcher's Done must be set at some point, including any fetcher run on the calling
        /// thread, or this call blocks indefinitely.
        /// </summary>
        internal static void WaitForAll(FeedFetcher[] fetchers) {
            
            WaitHandle[] handles = new WaitHandle[fetchers.Length];
            int index;

            for (index = 0; index < handles.Length; index++) {
                handles[index] = fetchers[index].Done;
            }

            WaitHandle.WaitAll(handles);
        }

        public static WdK CreateChildContext(WdK context, fx handler) {
            
            WBK engine = ((WdV)context).p();
            WBK childEngine = engine.W(new Wdf(handler), null, null);
            WWu input = engine.T("_input");
            input.HB(engine.f(), true);
            WdK child = new WdV(childEngine);
            
            return child;
        }

        /// <summary>
        /// Instance context for operations that act as their own handler. FeedIntersectOperation
        /// sets it in uF.
        /// </summary>
        public WdK Context = null;

        public FeedOperationBase() {
        }
    }
}
