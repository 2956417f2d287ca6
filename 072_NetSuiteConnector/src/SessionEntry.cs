/*
 * Holds one pooled NetSuite session: its token, the user name in lower case, the account id, an
 * expiry in DateTime ticks (-1 until set) and whether a caller holds it.
 */
using System;
using System.ServiceProcess;

namespace NetSuiteConnector
{
    internal sealed class SessionEntry
    {
        public string Token = null;
        public string User = null;
        public string AccountId = null;
        public long Expiry = 0L;
        public bool InUse = false;
        public SessionEntry(string token, string user, string accountId, int expiry, bool inUse)
        {
            this.Token = token;
            this.User = user.ToLower();
            this.AccountId = accountId;
            this.Expiry = expiry;
            this.InUse = inUse;
        }
    }
}
