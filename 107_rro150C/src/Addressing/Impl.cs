/*
 * Wraps a Windows CryptoAPI provider and key handle, and implements several feed operations that
 * fetch remote feeds and then pass through, merge, intersect or diff their items. Each operation's
 * Execute reads its inputs from a RequestContext, registers per-feed credentials and proxy values
 * on the shared FeedSession, and then starts a fetch with itself or a helper object as the
 * IItemSink. FeedOperationHelper holds the shared steps. Proxy values are saved and overwritten
 * before a fetch and put back in a finally block afterwards, so one request's proxy does not
 * remain on the session. For parallel runs, AsyncFeedOperation objects go to the thread pool,
 * record any exception in their error field, and signal their done event; the caller waits on that
 * event and then rethrows the recorded error as a FeedException.
 */
using System;
using nsoftware.Sys.Internal.Public;

namespace Addressing {
    /// <summary>
    /// Owns at most one provider handle and one key handle at a time. Each handle is zero whenever
    /// nothing is held, which lets Release be called any number of times.
    /// </summary>
    internal sealed class CryptoProvider {
        private IntPtr providerHandle;
        private IntPtr keyHandle;


        internal CryptoProvider() {
            providerHandle = IntPtr.Zero;
            keyHandle = IntPtr.Zero;
        }


        /// <summary>
        /// Finalizer backstop: if the owner never calls Release, any handle still held is freed
        /// here. Release zeroes each field, so a later explicit call does nothing more.
        /// </summary>
        ~CryptoProvider() {
            Release();
        }


        /// <summary>
        /// Returns the current provider handle. It is IntPtr.Zero before a successful acquire and
        /// after Release.
        /// </summary>
        internal IntPtr GetProviderHandle() {
            IntPtr handle = providerHandle;
            return handle;
        }


        /// <summary>
        /// Frees the provider context first, then the key. Each step checks its own field for zero
        /// and clears it afterwards.
        /// </summary>
        internal void Release() {
            ReleaseProvider();
            DestroyKey();
        }


        /// <summary>
        /// Only calls the release function when a context is held, then zeroes the field so the
        /// same handle is never released twice.
        /// </summary>
        private void ReleaseProvider() {
            if (providerHandle != IntPtr.Zero) {
                WinSSL.CryptReleaseContext.Invoke(providerHandle, 0u);
                providerHandle = IntPtr.Zero;
            }
        }


        /// <summary>
        /// Same guard-and-clear pattern as ReleaseProvider, applied to the key handle.
        /// </summary>
        private void DestroyKey() {
            if (keyHandle != IntPtr.Zero) {
                WinSSL.CryptDestroyKey.Invoke(keyHandle);
                keyHandle = IntPtr.Zero;
            }
        }


        /// <summary>
        /// Shorthand for AcquireContext with no flags, which allows the keyset-creating retry in
        /// AcquireContext.
        /// </summary>
        internal void AcquireDefaultContext(string providerName, string containerName) {
            AcquireContext(providerName, containerName, 0);
        }


        /// <summary>
        /// Acquires a context for the named container. If this fails because of the specific
        /// last-error value tested below, it retries once with bit 8 added to the flags. Any
        /// handles already held are released first, so calling this again replaces the previous
        /// context.
        /// </summary>
        internal void AcquireContext(string providerName, string containerName, uint flags) {
            Release();
            string message;
            uint providerType = 1u;
            // An empty provider name is passed as null, which makes CryptAcquireContext use the
            // default provider of the given type.
            if ((providerName == null) || (providerName.Length == 0)) {
                providerName = null;
            }
            if ((!WinSSL.CryptAcquireContext.Invoke(ref providerHandle, containerName, providerName, providerType, flags))) {
                // When bit 16 is set in the flags, a failure is ignored and nothing is thrown. In
                // every other case a failure either throws or leads to the retry.
                if ((flags & 16u) != 16u) {
                    // Any error other than this specific last-error value is reported at once with
                    // code 221. Only this value triggers the second attempt, and a failed second
                    // attempt is reported as a keyset-creation failure.
                    if (-2146893802 != NSSystem.GetLastError()) {
                        message = string.Format("Could not acquire CSP: {0}", (object)(NSSystem.FormatLastError()));
                        throw new ErrorMessageHelper(221, message);
                    }
                    else if ((!WinSSL.CryptAcquireContext.Invoke(ref providerHandle, containerName, providerName, providerType, (flags | 8u)))) {
                        message = string.Format("Could not create new keyset: {0}", (object)(NSSystem.FormatLastError()));
                        throw new ErrorMessageHelper(221, message);
                    }
                }
            }
        }


        /// <summary>
        /// Generates a key with flag value 1 in the low bits; see GenerateKeyWithFlags for how the
        /// length and flags are packed.
        /// </summary>
        internal void GenerateKey(int algorithmId, uint keyLength) {
            GenerateKeyWithFlags(algorithmId, keyLength, 1);
        }


        /// <summary>
        /// The key length goes into the upper 16 bits and the flags into the lower bits. For
        /// example, keyLength 2048 with flags 1 gives 2048 &lt;&lt; 16 | 1 = 134217729. The new key
        /// replaces keyHandle without destroying any key that was held before.
        /// </summary>
        internal void GenerateKeyWithFlags(int algorithmId, uint keyLength, int flags) {
            uint keyFlags = keyLength << 16 | (uint)flags;
            bool success = WinSSL.CryptGenKey.Invoke(providerHandle, algorithmId, keyFlags, ref keyHandle);
            if ((!success)) {
                throw new ErrorMessageHelper(222, "Could not generate key.");
            }
        }


        /// <summary>
        /// Imports a key blob into the current provider without an import key. On failure it throws
        /// with the raw last-error code, unlike GenerateKey, which uses a fixed code 222.
        /// </summary>
        internal void ImportKey(byte[] keyBlob, uint flags) {
            bool success = WinSSL.CryptImportKey.Invoke(providerHandle, keyBlob, keyBlob.Length, IntPtr.Zero, flags, ref keyHandle);
            if ((!success)) {
                throw new LabeledIndex(NSSystem.GetLastError(), "Could not import key.");
            }
        }
    }
    /// <summary>
    /// Single-feed fetch driven by a stored connection item rather than by request inputs. Execute
    /// configures the session and starts the fetch with this object as the sink, and HandleItem
    /// sees every fetched item.
    /// </summary>
    internal class GetFeedOperation : IOperation, IItemSink {
        private RequestContext context;


        public string GetInfo() {
            string info = "";
            return info;
        }


        /// <summary>
        /// Reads the "_connection" item from the "language.service" config. It turns that item's
        /// url, auth, timeout, header and credential attributes into a RequestSettings registered
        /// on the session, configures either a firewall or a proxy (never both), and then fetches
        /// the url.
        /// </summary>
        public void Execute(RequestContext closure) {
            ConfigElement config = (ConfigElement)closure.gx("language.service");
            FeedItem connectionInfo = config.gw("_connection");
            FeedSession session = ((ContextAdapter)closure).f();
            RequestSettings serverInfo = new RequestSettings();
            if (ValueHelper.pX(connectionInfo.GetAttr("url"))) {
                throw new FeedException("GetFeed", "A Url must be specified");
            }
            serverInfo.j = connectionInfo.GetAttr("url");
            // Scheme names are compared case-insensitively and mapped to 0 for basic, 1 for digest
            // and 4 for ntlm. Any other non-empty value throws instead of falling back to a
            // default.
            if ((!ValueHelper.pX(connectionInfo.GetAttr("authscheme")))) {
                string authscheme = connectionInfo.GetAttr("authscheme");
                if (authscheme.ToLower() == "basic") {
                    serverInfo.X = 0;
                }
                else if (authscheme.ToLower() == "digest") {
                    serverInfo.X = 1;
                }
                else if (authscheme.ToLower() == "ntlm") {
                    serverInfo.X = 4;
                }
                else {
                    throw new FeedException("proxy:auth", "Only 'basic', 'ntlm', and 'digest' authentication schemes are supported in this version.");
                }
            }
            if ((!ValueHelper.pX(connectionInfo.GetAttr("timeout")))) {
                serverInfo.p = ValueHelper.pf(connectionInfo.GetAttr("timeout"));
            }
            if ((!ValueHelper.pX(connectionInfo.GetAttr("otherheaders")))) {
                serverInfo.n = connectionInfo.GetAttr("otherheaders");
            }
            if ((!ValueHelper.pX(connectionInfo.GetAttr("user")))) {
                serverInfo.i = connectionInfo.GetAttr("user");
            }
            if ((!ValueHelper.pX(connectionInfo.GetAttr("password")))) {
                serverInfo.D = connectionInfo.GetAttr("password");
            }
            if ((!ValueHelper.pX(connectionInfo.GetAttr("authtoken")))) {
                serverInfo.G = connectionInfo.GetAttr("authtoken");
            }
            // The server settings are registered before the firewall or proxy block, so an error
            // thrown below still leaves them on the session.
            session.b(serverInfo);
            // Firewall branch: a firewall type other than empty or "none" is taken. Before taking
            // it, all six proxy attributes must be empty, otherwise the request is rejected.
            if (!(ValueHelper.pX(connectionInfo.GetAttr("firewalltype")) || connectionInfo.GetAttr("firewalltype").ToLower().Equals("none"))) {
                if ((!(ValueHelper.pX(connectionInfo.GetAttr("proxyauthscheme")) && ValueHelper.pX(connectionInfo.GetAttr("proxypassword")) && ValueHelper.pX(connectionInfo.GetAttr("proxyport")) && ValueHelper.pX(connectionInfo.GetAttr("proxyserver")) && ValueHelper.pX(connectionInfo.GetAttr("proxyssltype")) && ValueHelper.pX(connectionInfo.GetAttr("proxyuser"))))) {
                    throw new FeedException("GetFeed", "Values found for proxy settings although firewall type is set.  Setting both firewall and proxy is not currently supported.");
                }
                session.bje.bdt = connectionInfo.GetAttr("firewalltype");
                if ((!ValueHelper.pX(connectionInfo.GetAttr("firewallserver")))) {
                    session.bje.u = connectionInfo.GetAttr("firewallserver");
                }
                if ((!ValueHelper.pX(connectionInfo.GetAttr("firewalluser")))) {
                    session.bje.W = connectionInfo.GetAttr("firewalluser");
                }
                if ((!ValueHelper.pX(connectionInfo.GetAttr("firewallpassword")))) {
                    session.bje.F = connectionInfo.GetAttr("firewallpassword");
                }
                if ((!ValueHelper.pX(connectionInfo.GetAttr("firewallport")))) {
                    session.bje.S = connectionInfo.GetAttr("firewallport");
                }
            }
            else {
                // Proxy branch: any of the four firewall attributes being set causes rejection.
                // The type then defaults to "http" unless a firewalltype value is present, and
                // that value overrides the default further down.
                if ((!(ValueHelper.pX(connectionInfo.GetAttr("firewallpassword")) && ValueHelper.pX(connectionInfo.GetAttr("firewalluser")) && ValueHelper.pX(connectionInfo.GetAttr("firewallserver")) && ValueHelper.pX(connectionInfo.GetAttr("firewallport"))))) {
                    throw new FeedException("GetFeed", "Values found for firewall found. Setting both firewall and proxy is not currently supported.");
                }
                session.bje.bdt = "http";
                if ((!ValueHelper.pX(connectionInfo.GetAttr("proxyserver")))) {
                    session.bje.u = connectionInfo.GetAttr("proxyserver");
                }
                if ((!ValueHelper.pX(connectionInfo.GetAttr("proxyuser")))) {
                    session.bje.W = connectionInfo.GetAttr("proxyuser");
                }
                if ((!ValueHelper.pX(connectionInfo.GetAttr("proxypassword")))) {
                    session.bje.F = connectionInfo.GetAttr("proxypassword");
                }
                if ((!ValueHelper.pX(connectionInfo.GetAttr("proxyport")))) {
                    session.bje.S = connectionInfo.GetAttr("proxyport");
                }
                if ((!ValueHelper.pX(connectionInfo.GetAttr("firewalltype")))) {
                    session.bje.bdt = connectionInfo.GetAttr("firewalltype");
                }
                if ((!ValueHelper.pX(connectionInfo.GetAttr("proxyautodetect")))) {
                    session.bje.J = connectionInfo.GetAttr("proxyautodetect");
                }
                if ((!ValueHelper.pX(connectionInfo.GetAttr("proxyauthscheme")))) {
                    session.bje.H = connectionInfo.GetAttr("proxyauthscheme");
                }
                if ((!ValueHelper.pX(connectionInfo.GetAttr("proxyssltype")))) {
                    session.bje.Q = connectionInfo.GetAttr("proxyssltype");
                }
            }
            // The context must be stored before the fetch starts, because HandleItem uses it for
            // every item that the fetch delivers to this sink.
            this.context = closure;
            ((ContextAdapter)closure).S(connectionInfo.GetAttr("url"), closure.lZ(), this);
        }


        /// <summary>
        /// Counts items delivered so far, so that the channel title fix below runs only for the
        /// first item.
        /// </summary>
        private int itemCount = 0;


        /// <summary>
        /// On the first item only, when the root element carries more than one rss:title value, the
        /// title is replaced by the value at index 1. For example, titles ["A","B"] become "B".
        /// Each item then goes on through gI.
        /// </summary>
        public void HandleItem(FeedItem item) {
            if (itemCount == 0) {
                FeedItem rootTag = this.context.gw();
                if (rootTag.GetAttrCount("rss:title") > 1) {
                    rootTag.SetAttr("rss:title", rootTag.GetAttr("rss:title", 1));
                }
            }
            this.context.gI();
            itemCount++;
        }
    }
    /// <summary>
    /// Static registration data. The static constructor maps the name
    /// "MELMETRO.RSSPROVIDEROPS.GETFEED" to GetFeedOperation, which is the only type it registers,
    /// and sets CanProcessQuery=false. Caching and tracing start off.
    /// </summary>
    internal class OperationRegistry {
        public static bool EnableCache;
        public static bool EnableTrace;
        public static string[] ProviderAliases;
        public static string[] OperationAliases;
        public static TypeRegistry<string, System.Type> OperationTypes;
        public static TypeRegistry<string, System.Type> OperationTypeCache;
        public static PropertyBag OperationSettings;
        static OperationRegistry() {
            EnableCache = false;
            EnableTrace = false;
            ProviderAliases = null;
            OperationAliases = null;
            OperationTypes = new TypeRegistry<string, System.Type>();
            OperationTypeCache = null;
            OperationSettings = new PropertyBag();
            OperationSettings.v("CanProcessQuery=false");
            OperationTypes.i("MELMETRO.RSSPROVIDEROPS.GETFEED", typeof(GetFeedOperation));
        }
    }
    /// <summary>
    /// Base for one feed fetch that may run on a pool thread. The creator fills in context, url
    /// and, before Run, feedContext. error and done are how the result reaches the waiting thread.
    /// </summary>
    internal abstract class AsyncFeedOperation : IItemSink {
        public System.Exception error;
        public RequestContext context;
        public RequestContext feedContext;
        public string url;
        /// <summary>
        /// Created unsignaled. It is set by RunQueuedOperation when the work finishes, or by hand
        /// for an operation run inline, and WaitForOperations and WaitOne block on it.
        /// </summary>
        public System.Threading.ManualResetEvent done = new System.Threading.ManualResetEvent(false);


        public abstract void HandleItem(FeedItem item);


        /// <summary>
        /// Registers the per-feed credentials, swaps in request-level proxy values, fetches url
        /// with this object as the sink, and puts the proxy values back even when the fetch throws.
        /// </summary>
        public virtual void Run() {
            FeedOperationHelper.ApplyRequestSettings(this.feedContext);
            SavedProxySettings current = FeedOperationHelper.SaveProxySettings(this.feedContext);
            // The fetch calls HandleItem for each item it produces. Any exception propagates to
            // the caller after the finally block restores the proxy.
            try {
                ((ContextAdapter)feedContext).f(url, feedContext.gQ(), (IItemSink)this, feedContext.gj(), feedContext.gQ());
            }
            finally {
                FeedOperationHelper.RestoreProxySettings(feedContext, current);
            }
        }
    }
    /// <summary>
    /// Shared steps for the operations: URL validation, credential and proxy setup and restore, and
    /// the thread-pool fan-out used for parallel fetches. currentContext is used by
    /// FeedUnionOperation to emit items from HandleItem.
    /// </summary>
    internal class FeedOperationHelper {
        public RequestContext currentContext = null;
        public static void ValidateRemoteUrls(string[] urls) {
            for (int i = 0; (i < urls.Length); i++) {
                string url = urls[i];
                if ((!(url.StartsWith("http://") || url.StartsWith("https://")))) {
                    throw new FeedException("feed:access_to_local_feed_denied", "Access to operations is restricted. Only remote feeds over HTTP/S may be accessed.");
                }
            }
        }


        /// <summary>
        /// For each feed index i, builds a RequestSettings from the indexed inputs user#,
        /// password#, auth#, authtoken# and http_headers# and registers it for that feed's URL. An
        /// auth value other than basic, digest or ntlm, or none at all, leaves X unset rather than
        /// failing.
        /// </summary>
        public static void ApplyRequestSettings(RequestContext op) {
            FeedSession session = ((ContextAdapter)op).f();
            for (int i = 0; (i < op.gk("feed")); i++) {
                string user = op.IQ("user", i);
                string password = op.IQ("password", i);
                string auth = op.IQ("auth", i);
                string authToken = op.IQ("authtoken", i);
                string headers = op.IQ("http_headers", i);
                RequestSettings settings = new RequestSettings();
                settings.i = user;
                settings.D = password;
                settings.j = op.IQ("feed", i);
                settings.G = authToken;
                settings.n = headers;
                if ((auth != null)) {
                    if (auth.ToLower().Equals("basic")) {
                        settings.X = 0;
                    }
                    else if (auth.ToLower().Equals("digest")) {
                        settings.X = 1;
                    }
                    else if (auth.ToLower().Equals("ntlm")) {
                        settings.X = 4;
                    }
                }
                session.b(settings);
            }
        }


        /// <summary>
        /// Only acts when proxy_server is supplied. It copies the session's current eight proxy
        /// fields into a SavedProxySettings, overwrites them with the request inputs, and returns
        /// the saved copy. Otherwise it returns null and changes nothing.
        /// </summary>
        public static SavedProxySettings SaveProxySettings(RequestContext op) {
            FeedSession session = ((ContextAdapter)op).f();
            SavedProxySettings saved = new SavedProxySettings();
            if ((op.gp("proxy_server") != null)) {
                ProxySettings proxy = session.Be();
                saved.E = proxy.u;
                saved.B = proxy.W;
                saved.C = proxy.F;
                saved.p = proxy.S;
                saved.M = proxy.bdt;
                saved.g = proxy.J;
                saved.L = proxy.H;
                saved.U = proxy.Q;
                proxy.u = op.gp("proxy_server");
                proxy.W = op.gp("proxy_user");
                proxy.F = op.gp("proxy_password");
                proxy.S = op.gp("proxy_port");
                proxy.bdt = op.gp("proxy_type");
                proxy.J = op.gp("proxy_auto");
                proxy.H = op.gp("");
                proxy.Q = op.gp("proxy_ssl");
                return saved;
            }
            return null;
        }


        /// <summary>
        /// Undoes SaveProxySettings. A null snapshot means nothing was overwritten, so it returns
        /// at once, which keeps it valid in a finally block after a failed or skipped save.
        /// </summary>
        public static void RestoreProxySettings(RequestContext op, SavedProxySettings saved) {
            if ((saved == null)) {
                return;
            }
            FeedSession session = ((ContextAdapter)op).f();
            ProxySettings proxy = session.Be();
            proxy.u = saved.E;
            proxy.W = saved.B;
            proxy.F = saved.C;
            proxy.S = saved.p;
            proxy.J = saved.g;
            proxy.H = saved.L;
            proxy.Q = saved.U;
            proxy.bdt = saved.M;
        }


        /// <summary>
        /// Queues the operation for a pool thread and returns at once. The caller must wait on
        /// operation.done before reading error or any collected results.
        /// </summary>
        internal static void QueueOperation(AsyncFeedOperation operation) {
            System.Threading.ThreadPool.QueueUserWorkItem(RunQueuedOperation, operation);
        }


        /// <summary>
        /// Runs on a pool thread. It gives the operation its own child context and then runs it.
        /// Exceptions are stored rather than thrown, because nothing on a pool thread would catch
        /// them. done is set in finally so that waiters wake even after a failure.
        /// </summary>
        internal static void RunQueuedOperation(object state) {
            AsyncFeedOperation operation = (AsyncFeedOperation)(state);
            try {
                operation.feedContext = FeedOperationHelper.CreateOperationContext(operation.context, operation);
                operation.Run();
            }
            catch (System.Exception e) {
                operation.error = e;
            }
            finally {
                operation.done.Set();
            }
        }


        /// <summary>
        /// Blocks until every operation's done event is set. WaitHandle.WaitAll accepts at most 64
        /// handles, so this limits how many feeds can be waited on together.
        /// </summary>
        internal static void WaitForOperations(AsyncFeedOperation[] operations) {
            System.Threading.WaitHandle[] handles = new System.Threading.WaitHandle[operations.Length];
            for (int i = 0; (i < handles.Length); i++) {
                handles[i] = operations[i].done;
            }
            System.Threading.WaitHandle.WaitAll(handles);
        }


        /// <summary>
        /// Builds a child session whose items go to the given sink through ItemSinkAdapter. It
        /// calls IB on the parent's "_input" element with the session's o() value, then wraps the
        /// child in a new ContextAdapter.
        /// </summary>
        public static RequestContext CreateOperationContext(RequestContext parent, IItemSink sink) {
            FeedSession session = ((ContextAdapter)parent).f();
            FeedSession childSession = session.c(new ItemSinkAdapter(sink), null, null);
            FeedElement input = session.e("_input");
            input.IB(session.o(), true);
            RequestContext op = new ContextAdapter(childSession);
            return op;
        }
    }
    /// <summary>
    /// Intersection of feeds: the "feedUnion" run delivers items that carry feed:source values, and
    /// HandleItem passes on only items that list every requested feed URL.
    /// </summary>
    internal class FeedUnionOperation : FeedOperationHelper, IOperation, IItemSink {
        private string[] feedUrls = null;


        public string GetInfo() {
            string info = "<rsb:info desc='Gets the items that exist in all the feeds, or in other words the intersection of the feeds specified.'><ns prefix='feed' name='http://www.melmetro.com/ns?RsbOps/v2/'/><input name=user# desc='The user requesting authentication.'/><input name=password# desc='The password to use for authentication.'/><input name=auth# desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=http_headers# desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=feed# desc='The urls of the feeds to compare.' required=true/><input name=filter desc='List of attributes used to determine commonality. for e.g. cust:name, cust:email' default='rss:guid' /><output name='feed:source#' desc='The source feeds of the item.' /><output name='feed:title' desc='The title of the feed that the item belongs to. Note this is the channel title.'/><output name='feed:description' desc='The description of the feed that the item belongs to. Note this is the channel description.'/><output name='feed:link' desc='The link of the feed that the item belongs to. Note this is the channel link.'/><output name='feed:count' desc='The number of repetitions of this item.' /><output name='*:*' desc='Attributes from the feeds specified.'/></rsb:info>";
            return info;
        }


        /// <summary>
        /// Stores the context for HandleItem, registers the credentials, swaps the proxy, collects
        /// the feed URLs, checks them when nolocal is "true", then runs "feedUnion" with this
        /// object as the sink. The proxy values are restored in finally.
        /// </summary>
        public void Execute(RequestContext closure) {
            if (OperationInitializer.T()) {
                OperationInitializer.IT(closure, null);
            }
            this.currentContext = closure;
            SavedProxySettings old = null;
            try {
                FeedOperationHelper.ApplyRequestSettings(closure);
                old = FeedOperationHelper.SaveProxySettings(closure);
                feedUrls = new string[closure.gk("feed")];
                for (int i = 0; (i < feedUrls.Length); i++) {
                    feedUrls[i] = closure.IQ("feed", i);
                }
                // Only the exact string "true" turns on the remote-only check. Values such as
                // "TRUE" or "1" skip it.
                if ("true".Equals(closure.gp("nolocal"))) {
                    FeedOperationHelper.ValidateRemoteUrls(feedUrls);
                }
                ((ContextAdapter)closure).S("feedUnion", closure.lZ(), this);
            }
            finally {
                FeedOperationHelper.RestoreProxySettings(closure, old);
            }
        }


        /// <summary>
        /// An item is emitted only if each requested URL matches one of its feed:source values. For
        /// URLs ["a","b"] and sources ["b","a"] the item passes. With sources ["a"], the search for
        /// "b" ends with j == 1 == count and the method returns without emitting.
        /// </summary>
        public void HandleItem(FeedItem item) {
            for (int i = 0; (i < feedUrls.Length); i++) {
                int j = 0;
                for (j = 0; (j < item.GetAttrCount("feed:source")); j++) {
                    if (item.GetAttr("feed:source", j).Equals(feedUrls[i])) {
                        break;
                    }
                }
                if ((j == item.GetAttrCount("feed:source"))) {
                    return;
                }
            }
            currentContext.gI();
        }
    }
    /// <summary>
    /// Concatenates feeds: one FeedSourceOperation per feed, run one after another or on pool
    /// threads. Every operation shares feedLock, so items from different feeds are not written into
    /// the output at the same time.
    /// </summary>
    internal class FeedConcatOperation : FeedOperationHelper, IOperation {
        public string GetInfo() {
            string info = "<rsb:info desc='Concatenates the feeds specified.'><ns prefix='feed' name='http://www.melmetro.com/ns?RsbOps/v2/'/><input name=user# desc='The user requesting authentication.'/><input name=password# desc='The password to use for authentication.'/><input name=auth# desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=http_headers# desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=feed# desc='The urls of the feeds to be concatenated.' required=true /><input name=maxitems# desc='The maximum number of items to picked from each feed, use -1 for all.' default='-1'/><input name=parallel desc='If true, fetch feeds in parallel using multiple threads' values='true,false' default='false' req='false'/><output name='feed:source' desc='The feed that the item belongs to.'/><output name='feed:title' desc='The title of the feed that the item belongs to. Note this is the channel title.'/><output name='feed:description' desc='The description of the feed that the item belongs to. Note this is the channel description.'/><output name='feed:link' desc='The link of the feed that the item belongs to. Note this is the channel link.'/><output name='*:*' desc='Attributes from the feeds specified.'/></rsb:info>";
            return info;
        }


        /// <summary>
        /// A single lock shared by every FeedSourceOperation created by this instance, used to
        /// serialize their HandleItem bodies.
        /// </summary>
        private object feedLock = new object();


        /// <summary>
        /// Builds one fetch per feed index, checks URLs when nolocal is "true", and then runs all
        /// but the last either inline or on the pool. The last one runs on the calling thread. In
        /// parallel mode it waits for all of them and rethrows the first recorded error.
        /// </summary>
        public void Execute(RequestContext closure) {
            long maxitems = -1;
            if (OperationInitializer.T()) {
                OperationInitializer.IT(closure, null);
            }
            FeedSourceOperation[] temp = new FeedSourceOperation[closure.gk("feed")];
            string[] urls = new string[closure.gk("feed")];
            for (int i = 0; (i < temp.Length); i++) {
                // maxitems is read per feed index. A missing or unparseable value falls back to
                // -1, meaning no limit for that feed.
                string maxitemstring = closure.IQ("maxitems", i);
                if ((maxitemstring == null)) {
                    maxitems = -1;
                }
                else {
                    try {
                        maxitems = ValueConverter.i(maxitemstring);
                    }
                    catch (System.Exception) {
                        maxitems = -1;
                    }
                }
                FeedSourceOperation operation = new FeedSourceOperation();
                // Both contexts start as closure. A queued operation gets its feedContext replaced
                // by a child context in RunQueuedOperation, while an inline one keeps closure.
                operation.feedContext = operation.context = closure;
                operation.url = closure.IQ("feed", i);
                operation.maxItems = maxitems;
                operation.lockObject = this.feedLock;
                temp[i] = operation;
                urls[i] = closure.IQ("feed", i);
            }
            if ("true".Equals(closure.gp("nolocal"))) {
                FeedOperationHelper.ValidateRemoteUrls(urls);
            }
            bool parallel = ValueConverter.G(closure.gp("parallel"));
            // The loop stops one short of the end, because the last feed always runs on this
            // thread below. At least one feed value is therefore expected here.
            for (int i = 0; (i < (temp.Length - 1)); i++) {
                FeedSourceOperation operation = temp[i];
                if (parallel) {
                    FeedOperationHelper.QueueOperation(operation);
                }
                else {
                    operation.Run();
                }
            }
            temp[(temp.Length - 1)].Run();
            // The last operation never passes through RunQueuedOperation, so its done event is set
            // by hand, otherwise WaitForOperations would block forever. An exception from its Run
            // propagates directly and skips this line.
            temp[(temp.Length - 1)].done.Set();
            if (parallel) {
                FeedOperationHelper.WaitForOperations(temp);
                // Only the queued operations can have a recorded error. Errors from inline runs,
                // or from the last feed, have already been thrown.
                for (int i = 0; (i < (temp.Length - 1)); i++) {
                    FeedSourceOperation operation = temp[i];
                    if ((operation.error != null)) {
                        throw new FeedException("feed:concat", ErrorMessageHelper.L(operation.error));
                    }
                }
            }
        }
    }
    /// <summary>
    /// Fetches one feed for FeedConcatOperation. It enforces that feed's item limit and tags each
    /// emitted item with the channel title, description, link and source URL.
    /// </summary>
    internal sealed class FeedSourceOperation : AsyncFeedOperation {
        public object lockObject;
        internal static char[] urlSeparators;
        public long maxItems = -1;
        public int itemsSeen = 0;


        /// <summary>
        /// itemsSeen is incremented before the limit check. With maxItems 2, items 1 and 2 are
        /// emitted and item 3 is dropped. maxItems 0, or any negative value other than -1, emits
        /// nothing.
        /// </summary>
        public override void HandleItem(FeedItem item) {
            itemsSeen++;
            if ((((maxItems == -1) || (itemsSeen <= maxItems)) == false)) {
                return;
            }
            bool lockTaken = false;
            object lockTarget = null;
            try {
                System.Threading.Monitor.Enter(lockTarget = lockObject, ref lockTaken);
                // On a pool thread, feedContext is a child context, so the item has to be copied
                // into the parent's current item. In an inline run both are closure and the copy
                // is skipped.
                if ((this.context != this.feedContext)) {
                    this.context.gj().CopyFrom(item);
                }
                FeedElement channel = ((ContextAdapter)feedContext).f().h();
                // A missing channel field becomes "" so the feed:* output attributes are always
                // written, even for channels without that element.
                string title = channel.IN("rss:title", false) == null ? "" : channel.IN("rss:title", false);
                string description = channel.IN("rss:description", false) == null ? "" : channel.IN("rss:description", false);
                string link = channel.IN("rss:link", false) == null ? "" : channel.IN("rss:link", false);
                this.context.II("feed:title", title);
                this.context.II("feed:description", description);
                this.context.II("feed:link", link);
                this.context.II("feed:source", this.url);
                this.context.gI();
            }
            finally {
                if (lockTaken)
                    System.Threading.Monitor.Exit(lockTarget);
            }
        }
    }
    internal class ReservedOperation {
    }
    /// <summary>
    /// Returns items present in the feed input but not in base. It fetches both feeds into lists,
    /// indexes the feed items by a key built from the filter attributes, and then removes every key
    /// that also occurs in base.
    /// </summary>
    internal class FeedDiffOperation : FeedOperationHelper, IOperation {
        public string GetInfo() {
            string info = "<rsb:info desc='Gets the difference between two feeds, returning items that are present in feed but not in base.'><ns prefix='feed' name='http://www.melmetro.com/ns?RsbOps/v2/'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=feed desc='The url of the feed that is the superset.' required=true/><input name=base desc='The url of the feed that is the subset.' required=true/><input name=feed:user desc='The user requesting authentication.'/><input name=feed:password desc='The password to use for authentication.'/><input name=feed:auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=base:user desc='The user requesting authentication.'/><input name=base:password desc='The password to use for authentication.'/><input name=base:auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=filter desc='A comma separated list of attributes used to determine commonality. for e.g. cust:name, cust:email' default='rss:guid' /><input name=parallel desc='If true, fetch feeds in parallel using multiple threads' values='true,false' default='false' req='false'/><output name='feed:source' desc='The source feed of the item.' /><output name='*:*' desc='Attributes from the feeds specified.'/></rsb:info>";
            return info;
        }


        /// <summary>
        /// Maps a filter key to an ItemGroup. After both passes of Execute, it holds only the keys
        /// that were not found in base.
        /// </summary>
        private ItemIndex index = new ItemIndex();
        private StringList filterAttributes = new StringList();
        private string feedUrl = "";
        private string baseUrl = "";
        private int itemCounter = 0;
        /// <summary>
        /// True while indexing the feed side, so new keys are added. It is false for the base side,
        /// so matching keys are removed instead.
        /// </summary>
        internal bool keepUnmatched = true;
        /// <summary>
        /// Fetches base, on the pool when parallel, and feed on this thread. It indexes the feed
        /// items, waits for base, removes the matches and emits one output item per remaining key.
        /// The filter is split on spaces and commas.
        /// </summary>
        public void Execute(RequestContext closure) {
            if (OperationInitializer.T()) {
                OperationInitializer.IT(closure, null);
            }
            string[] urls = new string[2];
            bool parallel = ValueConverter.G(closure.gp("parallel"));
            filterAttributes = OperationInitializer.II(closure.gp("filter"), " ,");
            FeedFetchOperation left = new FeedFetchOperation();
            left.feedContext = left.context = closure;
            left.url = this.feedUrl = closure.gp("feed");
            left.attributePrefix = "feed:";
            FeedFetchOperation right = new FeedFetchOperation();
            right.feedContext = right.context = closure;
            right.url = this.baseUrl = closure.gp("base");
            right.attributePrefix = "base:";
            urls[0] = this.feedUrl;
            urls[1] = this.baseUrl;
            if ("true".Equals(closure.gp("nolocal"))) {
                FeedOperationHelper.ValidateRemoteUrls(urls);
            }
            if (parallel) {
                FeedOperationHelper.QueueOperation(right);
            }
            else {
                right.Run();
            }
            left.Run();
            // This checks an error only if base has already failed by this point. The check after
            // WaitOne catches failures that finish later.
            if ((parallel && (right.error != null))) {
                throw new FeedException("feed:diff", ErrorMessageHelper.L(right.error));
            }
            for (int i = 0; (i < left.collectedItems.P()); i++) {
                FeedItem item = (FeedItem)left.collectedItems.q(i);
                CollectKeys(item);
            }
            if (parallel) {
                right.done.WaitOne();
                if ((right.error != null)) {
                    throw new FeedException("feed:diff", ErrorMessageHelper.L(right.error));
                }
            }
            // The counter is reset so base items get their own sequence numbers for the
            // missing-attribute part of their keys.
            this.itemCounter = 0;
            this.keepUnmatched = false;
            for (int i = 0; (i < right.collectedItems.P()); i++) {
                FeedItem item = (FeedItem)right.collectedItems.q(i);
                CollectKeys(item);
            }
            KeyEnumerator it = this.index.i();
            while (it.gk()) {
                // All attributes of the current item are cleared before each emission so nothing
                // carries over from the previous group.
                closure.gj().ClearAttrs("*");
                string key = (string)it.gN();
                ItemGroup group = (ItemGroup)this.index.h(key);
                closure.II("feed:count", ("" + group.feedSources.P()));
                for (int i = 0; (i < group.feedSources.P()); i++) {
                    closure.wl("feed:source", (string)group.feedSources.q(i), i);
                }
                closure.gj().CopyFrom(group.item);
                closure.gI();
            }
        }


        /// <summary>
        /// The key concatenates each filter name plus ":" plus that attribute's values, joined
        /// without a separator. For example, filter [rss:guid] with guid "a1" gives "rss:guid:a1".
        /// An item without the attribute gets the running counter instead, e.g. "rss:guid:3".
        /// </summary>
        public void CollectKeys(FeedItem item) {
            FeedItem orig = item;
            string key = "";
            this.itemCounter++;
            for (int j = 0; (j < filterAttributes.u()); j++) {
                string el = (string)filterAttributes.P(j);
                key += (el + ":");
                if ((item.GetAttrCount(el) == 0)) {
                    key += ("" + this.itemCounter);
                }
                for (int k0 = 0; (k0 < item.GetAttrCount(el)); k0++) {
                    key += item.GetAttr(el, k0);
                }
            }
            // In the feed pass, the first item seen for a key is kept and later duplicates are
            // ignored. In the base pass, a key is removed when matched and unknown keys are
            // ignored.
            ItemGroup data = (ItemGroup)this.index.h(key);
            if ((data == null)) {
                if (keepUnmatched) {
                    data = new ItemGroup();
                    data.item = orig;
                    data.feedSources.Add(this.feedUrl);
                    this.index.v(key, data);
                }
            }
            else {
                if ((!keepUnmatched)) {
                    this.index.J(key);
                }
            }
        }


        /// <summary>
        /// One output item per key. feedSources gets feedUrl once when the group is created, which
        /// becomes the feed:count and feed:source values.
        /// </summary>
        internal sealed class ItemGroup {
            public ItemList feedSources = new ItemList();
            public FeedItem item;
        }
    }
    /// <summary>
    /// Fetches one side of a diff. It registers credentials read from the attributePrefix inputs
    /// and stores copies of the fetched items in collectedItems instead of emitting them.
    /// </summary>
    internal sealed class FeedFetchOperation : AsyncFeedOperation {
        public string attributePrefix;
        public ItemList collectedItems = new ItemList();
        /// <summary>
        /// The credentials are registered under a lock on the shared parent context, so the two
        /// sides of a diff do not update the session at the same time. They are registered only
        /// when user, password and auth are all present. The base Run then performs the fetch
        /// outside the lock.
        /// </summary>
        public override void Run() {
            bool lockTaken = false;
            RequestContext lockTarget = default;
            try {
                System.Threading.Monitor.Enter(lockTarget = this.context, ref lockTaken);
                string user = this.context.gp(attributePrefix + "user");
                string password = this.context.gp(attributePrefix + "password");
                string auth = this.context.gp(attributePrefix + "auth");
                if (((user == null) || (password == null) || (auth == null)) == false) {
                    RequestSettings serverInfo = new RequestSettings();
                    serverInfo.i = user;
                    serverInfo.D = password;
                    serverInfo.j = this.url;
                    if (auth.ToLower().Equals("basic")) {
                        serverInfo.X = 0;
                    }
                    else if (auth.ToLower().Equals("digest")) {
                        serverInfo.X = 1;
                    }
                    else if (auth.ToLower().Equals("ntlm")) {
                        serverInfo.X = 4;
                    }
                    FeedSession session = ((ContextAdapter)feedContext).f();
                    session.b(serverInfo);
                }
            }
            finally {
                if (lockTaken)
                    System.Threading.Monitor.Exit(lockTarget);
            }
            base.Run();
        }


        /// <summary>
        /// Copies each fetched item into the FeedItem returned by feedContext.gQ() and appends it.
        /// FeedDiffOperation reads collectedItems only after this operation's Run has returned or
        /// its done event is set.
        /// </summary>
        public override void HandleItem(FeedItem item) {
            FeedItem newitem = this.feedContext.gQ();
            newitem.CopyFrom(item);
            this.collectedItems.Add(newitem);
        }
    }
}
