/*
 * Pools NetSuite login sessions per user and account in one static list shared by every instance,
 * and makes every list change under a lock on syncRoot. AcquireSessionToken, gated by the
 * connection's usesessions value, claims an entry through WaitForSession. WaitForSession polls
 * FindOrCreateSession every 500 ms until it finds a free matching entry or creates one, and marks
 * that entry in use. An entry whose expiry has passed or was never set is logged out and logged in
 * again before its token is returned. Callers later hand tokens back with ClearSessionInUse or
 * ReturnSession, and ReleaseSession logs out and drops one idle entry.
 */
using System;

namespace NetSuiteConnector
{
    internal class SessionManager
    {
        private static TypedList<SessionEntry> sessions = new TypedList<SessionEntry>();
        private static string syncRoot = "";
        /// <summary>
        /// Session length in minutes when sessiontimeout is absent or fails ValueHelper.sn.
        /// </summary>
        private static int defaultSessionTimeout = 10;

        /// <summary>
        /// Removes the first entry for this user and account that no caller holds, logging out its
        /// token when it has one; held entries are skipped, and at most one entry goes per call.
        /// Logout runs while the lock is held, so other pool operations wait for it.
        /// </summary>
        public void ReleaseSession(RequestContext context, SearchRecord record)
        {
            ILanguageService languageService = (ILanguageService)context.oc("language.service");
            SearchRecord connection = languageService.ou("_connection");
            string user = "";
            string accountId;
            SessionEntry entry;
            int index;
            bool skip = ValueHelper.sR(connection.nQ("user"));
            if (!skip) {
                user = connection.nQ("user").ToLower();
            }

            accountId = connection.nQ("accountid");
            lock(SessionManager.syncRoot) {
                entry = null;
                index = 0;
                while (index < SessionManager.sessions.a()) {
                    entry = SessionManager.sessions.m(index);
                    skip = !(entry.User.Equals(user) && entry.AccountId.Equals(accountId)) || entry.InUse;
                    if (!skip) {
                        skip = ValueHelper.sR(entry.Token);
                        if (!skip) {
                            this.Logout(context, record, entry.Token);
                        }

                        SessionManager.sessions.j(index);
                        break;
                    }

                    index++;
                }
            }
        }

        public void ReturnSession(string token)
        {
            int index;
            bool skip = ValueHelper.sR(token);
            if (!skip) {
                lock(SessionManager.syncRoot) {
                    index = 0;
                    while (index < SessionManager.sessions.a()) {
                        skip = !SessionManager.sessions.m(index).Token.Equals(token);
                        if (!skip) {
                            SessionManager.sessions.f(index);
                            break;
                        }

                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Frees the first entry holding token for WaitForSession; its token and expiry stay, so
        /// the next caller can reuse the session without a new login.
        /// </summary>
        public void ClearSessionInUse(string token)
        {
            int index;
            bool skip = ValueHelper.sR(token);
            if (!skip) {
                lock(SessionManager.syncRoot) {
                    index = 0;
                    while (index < SessionManager.sessions.a()) {
                        skip = !SessionManager.sessions.m(index).Token.Equals(token);
                        if (!skip) {
                            SessionManager.sessions.m(index).InUse = false;
                            break;
                        }

                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty string when sessions are off. Otherwise it claims an entry and keeps
        /// its token while the expiry lies ahead; if the expiry has passed it logs out any real
        /// token and logs in again for sessionTimeout minutes.
        /// </summary>
        public string AcquireSessionToken(RequestContext context, SearchRecord record)
        {
            ILanguageService languageService = (ILanguageService)context.oc("language.service");
            SearchRecord connection = languageService.ou("_connection");
            string token = "";
            // The connection's hash code marks an entry that has not logged in yet; such entries
            // are never logged out and are removed in the finally block.
            string placeholder = connection.GetHashCode().ToString();
            bool skip = ValueHelper.sR(connection.nQ("usesessions")) || !ValueHelper.I(connection.nQ("usesessions"), false);
            if (!skip) {
                // Stays -1 when no timeout is given, and WaitForSession then waits with no limit.
                int timeout = -1;
                skip = ValueHelper.sR(connection.nQ("timeout"));
                if (!skip) {
                    timeout = ValueHelper.sK(connection.nQ("timeout"));
                }

                SessionEntry entry = SessionManager.WaitForSession(context, placeholder, timeout);
                try {
                    int sessionTimeout = SessionManager.defaultSessionTimeout;
                    skip = ValueHelper.sR(connection.nQ("sessiontimeout"));
                    if (!skip) {
                        skip = !ValueHelper.sn(connection.nQ("sessiontimeout"));
                        if (!skip) {
                            sessionTimeout = ValueHelper.sK(connection.nQ("sessiontimeout"));
                        }
                    }

                    // A new entry keeps comparison at -1 and so always logs in; only an expiry
                    // strictly after now (CompareTo returns 1) keeps the token.
                    int comparison = -1;
                    skip = entry.Expiry <= -1L;
                    if (!skip) {
                        System.DateTime now = default(System.DateTime);
                        System.DateTime expiry = new System.DateTime(entry.Expiry);
                        now = System.DateTime.Now;
                        comparison = expiry.CompareTo(now);
                    }

                    skip = comparison >= 1;
                    if (!skip) {
                        skip = entry.Token.Equals(placeholder);
                        if (!skip) {
                            this.Logout(context, record, entry.Token);
                        }

                        entry.Token = this.Login(context, record, sessionTimeout);
                        // On a failed login the token is reset to the marker before the throw, so
                        // the finally block removes the entry rather than leaving it held with no
                        // token.
                        skip = !ValueHelper.sR(entry.Token);
                        if (!skip) {
                            entry.Token = placeholder;
                            throw new ConnectorException("Unable to obtain a valid session from NetSuite.");
                        }

                        entry.Expiry = this.ComputeExpiry(sessionTimeout);
                    }

                    token = entry.Token;
                } catch(SoapFaultException ex) {
                    lock(SessionManager.syncRoot) {
                        entry.InUse = false;
                    }

                    throw ex;
                } finally {
                    // If the entry still holds the marker, the login never succeeded. It is
                    // dropped so no half-made entry stays in the pool.
                    lock(SessionManager.syncRoot) {
                        skip = !entry.Token.Equals(placeholder);
                        if (!skip) {
                            SessionManager.sessions.Remove(entry);
                        }
                    }
                }
            }

            return token;
        }

        /// <summary>
        /// A held entry with a real token means the limit for this user and account has been
        /// reached, so the thread sleeps 500 ms and tries again. A free entry or a marker entry is
        /// marked in use inside the same lock and returned.
        /// </summary>
        private static SessionEntry WaitForSession(RequestContext context, string placeholder, int timeout)
        {
            long deadline = -1L;
            // Example: timeout 30 puts the deadline at Clock.P() plus 30000; a timeout of 0 or
            // less leaves it at -1, so the loop never times out.
            bool ok = timeout <= 0;
            if (!ok) {
                deadline = Clock.P() + timeout * 1000;
            }

            SessionEntry entry = null;
            do {
                ok = deadline <= -1L || !(deadline < Clock.P());
                if (!ok) {
                    throw new ConnectorException("The connection has timed out attempting to find a valid connection to NetSuite.");
                }

                lock(SessionManager.syncRoot) {
                    entry = SessionManager.FindOrCreateSession(context, placeholder);
                    ok = entry.InUse && !entry.Token.Equals(placeholder);
                    if (!ok) {
                        entry.InUse = true;
                        return entry;
                    }
                }

                try {
                    System.Threading.Thread.Sleep(500);
                } catch(System.Exception) {
                }
            } while (true);
        }

        /// <summary>
        /// Called only while WaitForSession holds the lock. Returns the first free match; otherwise
        /// the held match that brings the count to MaximumConcurrentSessions; otherwise a new held
        /// marker entry with expiry -1, appended to the pool. Example with limit 2 and one held
        /// match: the count of 1 stays below 2, so a new entry is made. With limit 0 or 1 the first
        /// held match is returned, so only one session per user and account is handed out.
        /// </summary>
        private static SessionEntry FindOrCreateSession(RequestContext context, string placeholder)
        {
            ILanguageService languageService = (ILanguageService)context.oc("language.service");
            SearchRecord connection = languageService.ou("_connection");
            string user = connection.nQ("user");
            string accountId = connection.nQ("accountid");
            int maxSessions = 0;
            bool matches = ValueHelper.sR(connection.nQ("MaximumConcurrentSessions"));
            if (!matches) {
                maxSessions = ValueHelper.P(connection.nQ("MaximumConcurrentSessions"), 0);
            }

            int inUseCount = 0;
            SessionEntry entry = null;
            int index = 0;
            while (index < SessionManager.sessions.a()) {
                matches = SessionManager.sessions.m(index).AccountId.Equals(accountId) && SessionManager.sessions.m(index).User.Equals(user.ToLower());
                if (matches) {
                    entry = SessionManager.sessions.m(index);
                    if (!entry.InUse) {
                        break;
                    }

                    inUseCount += 1;
                    if (inUseCount >= maxSessions) {
                        break;
                    }

                    entry = null;
                }

                index++;
            }

            if (entry == null) {
                entry = new SessionEntry(placeholder, user, accountId, -1, true);
                SessionManager.sessions.Add(entry);
            }

            return entry;
        }

        /// <summary>
        /// Runs LoginOperation and uses the first result's cookies as the token when ValueHelper.sR
        /// holds for its errorcode. On an error, a pool entry already holding the returned cookies
        /// is claimed if it is free, and leaves the token empty if it is held. Unknown cookies lead
        /// to a 5 second pause, a logout of those cookies, nl on the record's cookies and one
        /// retry.
        /// </summary>
        private string Login(RequestContext context, SearchRecord record, int sessionTimeout)
        {
            string token = "";
            SearchRecord[] results = ((IRecordLoader)context).Mo(new LoginOperation(), record);
            bool skip = results.Length <= 0;
            if (!skip) {
                SearchRecord result = results[0];
                skip = !ValueHelper.sR(result.nQ("errorcode"));
                if (!skip) {
                    skip = ValueHelper.sR(result.nQ("cookies"));
                    if (!skip) {
                        token = result.nQ("cookies");
                    }
                } else {
                    string cookies = result.nQ("cookies");
                    bool known = false;
                    int index = 0;
                    lock(SessionManager.syncRoot) {
                        while (index < SessionManager.sessions.a()) {
                            SessionEntry entry = SessionManager.sessions.m(index);
                            skip = !cookies.Equals(entry.Token);
                            if (!skip) {
                                known = true;
                                skip = entry.InUse;
                                if (!skip) {
                                    entry.InUse = true;
                                    token = entry.Token;
                                }

                                break;
                            }

                            index++;
                        }
                    }

                    skip = known;
                    if (!skip) {
                        try {
                            System.Threading.Thread.Sleep(5000);
                        } catch(System.Exception) {
                        }

                        this.Logout(context, record, cookies);
                        record.nl("cookies");
                        results = ((IRecordLoader)context).Mo(new LoginOperation(), record);
                        skip = results.Length <= 0 || ValueHelper.sR(results[0].nQ("cookies")) || !ValueHelper.sR(results[0].nQ("errorcode"));
                        if (!skip) {
                            token = results[0].nQ("cookies");
                        }
                    }
                }
            }

            return token;
        }

        private void Logout(RequestContext context, SearchRecord record, string token)
        {
            record.bu("cookies", token);
            ((IRecordLoader)context).Mo(new LogoutOperation(), record);
        }

        /// <summary>
        /// One minute is 600000000 ticks of 100 ns, so 10 minutes gives now plus 6000000000 ticks.
        /// Zero or negative minutes give the current time, so the next AcquireSessionToken treats
        /// the entry as expired and logs in again.
        /// </summary>
        private long ComputeExpiry(int minutes)
        {
            long expiry = 0L;
            bool noTimeout = minutes <= 0;
            if (!noTimeout) {
                expiry = System.DateTime.Now.Ticks + 600000000L * minutes;
            } else {
                expiry = System.DateTime.Now.Ticks;
            }

            return expiry;
        }
    }
}
