/*
 * Fetches integration governance information for a connection once and caches the outcome in a
 * static table shared by all instances. The cache key joins account id, application id, session
 * key and an optional extra value with '|'. AcquireSession runs the request under a lock, and
 * ReceiveRecord stores the returned concurrency limit and limit type in this instance's result,
 * which is cached by reference.
 */
namespace NetSuiteConnector
{
    using System;
    using System.Data.Common;

    internal class SessionManager : NetSuiteRequest, IResultSink
    {
        private LoginResult result = new LoginResult();
        private PathTracker keyBuilder = new PathTracker();
        static object cacheLock = new object();
        /// <summary>
        /// Shared by every instance; all writes in this class happen while cacheLock is held.
        /// </summary>
        static LookupTable<string, LoginResult> cachedResults = new LookupTable<string, LoginResult>();

        public LoginResult AcquireSession(ConfigSource request, SearchRow parameters)
        {
            Connection = (DataConnection)request.GetObject("connection");
            // keyBuilder is instance state, cleared because it still holds the previous key.
            keyBuilder.SetLength(0);
            string sessionKey = NetSuiteOAuth.GetSessionKey(Connection);
            string extra = parameters.Get("");
            keyBuilder.Append(Connection.GetStringProperty(ProviderConstants2.AccountIdSetting)).Append("|");
            if (!StringUtil.IsNullOrEmptyText(Connection.GetStringProperty(ProviderConstants2.ApplicationIdSetting)))
            {
                keyBuilder.Append(Connection.GetStringProperty(ProviderConstants2.ApplicationIdSetting));
            }
            else
            {
                // Without an application id a fixed literal fills this segment, so such
                // connections share an entry per account and session key.
                keyBuilder.Append("YOUR-APPLICATION-ID");
            }
            keyBuilder.Append("|").Append(sessionKey);
            // A non-empty value read from parameters is appended as a fourth segment.
            if (!StringUtil.IsNullOrEmptyText(extra))
            {
                keyBuilder.Append("|").Append(extra);
            }
            string key = keyBuilder.ToString();
            if (!cachedResults.ContainsKey(key))
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(cacheLock, ref lockTaken);
                    // Rechecked after taking the lock because another thread may have cached this
                    // key while this one waited.
                    if (!cachedResults.ContainsKey(key))
                    {
                        try
                        {
                            ExecuteSync(new GetIntegrationGovernanceInfoRequest(), request, parameters, this);
                            cachedResults.Put(key, result);
                        }
                        catch (Exception ex)
                        {
                            string message = StringUtil.GetMessage(ex);
                            // A failed login is rethrown and not cached; a permission error is
                            // cached with status BadRole; any other error is swallowed and leaves
                            // the key uncached, so a later call tries again.
                            if (StringUtil.ContainsText(message, "Invalid login attempt", true))
                            {
                                throw;
                            }
                            if (StringUtil.GetMessage(ex).Contains("Your role does not give you permission"))
                            {
                                result.Status = "BadRole";
                                cachedResults.Put(key, result);
                            }
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(cacheLock);
                    }
                }
            }
            LoginResult cached = cachedResults.Get(key);
            return cached;
        }

        public void ReceiveRecord(SearchRow row)
        {
            // -1 is the fallback passed to ToInt for the concurrency limit.
            result.Code = StringUtil.ToInt(row.Get("integrationconcurrencylimit"), -1);
            result.Status = row.Get("limittype");
        }
    }
}
