/*
 * Keeps a pool of NetSuite session ids per connection in a SharedCache record keyed by the
 * connection's session key, where slot i is described by the entries sessionid i,
 * sessiontimeoutinminutes i, inuse i and sessionlastmodified i. AcquireSession waits in
 * WaitForSession, which calls TryLockSession every 500 ms, and TryLockSession uses
 * GetOrCreateSessions and FindAvailableSlot to claim a slot. AcquireSession then logs in again
 * when the slot's id has expired, and MarkSessionIdle or ReleaseSession later mark the slot free.
 * Each read-modify-write of the record sits between a Flush and a Close call on the store, with
 * Close in a finally block. SortedInserter places keyed items into a sorted list and suffixes
 * equal keys with a counter, while RecordRequestHandler turns a modify statement into record or
 * list write requests and reports the rows collected through AddResultRow.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data;
using System.Transactions;
using System.Web;

using System.IO;
using System.Management;
using System.Security.Cryptography.X509Certificates;

namespace NetSuiteConnector {
    /// <summary>
    /// Bundles looked-up schema pieces for reuse: a SearchQueryBuilder, column definitions, record
    /// metadata and two nested lookups keyed by two strings that end in FieldInfo2 entries. All
    /// seven fields start null, and ClearAll sets them back to null.
    /// </summary>
    internal sealed class MetadataCache : GeneratorBase {
        public SearchQueryBuilder Schema = null;
        public ColumnDefinition2[] Columns = null;
        public RecordMetadata Index = null;
        public LookupTable<string, LookupTable<string, FieldInfo2>> RecordFields = null;
        public LookupTable<string, LookupTable<string, FieldInfo2>> ListFields = null;
        public ItemList<RecordTypeInfo> ListEntries = null;
        public ItemList<FieldInfo2> FieldEntries = null;

        /// <summary>
        /// Only drops references and disposes nothing, so afterwards all seven fields are null
        /// whatever their prior state.
        /// </summary>
        public void ClearAll() {
            if (this.Schema != null) {
                this.Schema = null;
            }
            if (this.RecordFields != null) {
                this.RecordFields = null;
            }
            if (ListFields != null) {
                ListFields = null;
            }
            if (FieldEntries != null) {
                FieldEntries = null;
            }
            if (Columns != null) {
                Columns = null;
            }
            if (Index != null) {
                Index = null;
            }
            if (ListEntries != null) {
                ListEntries = null;
            }
        }
    }

    /// <summary>
    /// Strings start empty rather than null, so they can be compared or concatenated without null
    /// checks, and Position starts at -99.
    /// </summary>
    internal sealed class FieldInfo2 {
        internal string Label = "";
        internal string Name = "";
        internal int Position = -99;
    }

    /// <summary>
    /// All six descriptive fields default to the empty string rather than null.
    /// </summary>
    internal sealed class RecordTypeInfo {
        internal string Id = "";
        internal string Title = "";
        internal string Kind = "";
        internal string Prefix = "";
        internal string Path = "";
        internal string Description = "";
    }

    /// <summary>
    /// Apart from the mode flag, all pool state lives in sessionStore rather than in fields, so
    /// every method reads the record again before it changes anything.
    /// </summary>
    internal class NetSuiteSessionPool { // A class to manage all stateful sessions for a specific connection string
        /// <summary>
        /// The constructor throws rather than leave this null.
        /// </summary>
        private SharedCache sessionStore = null; // A file containing all stateful sessions (per connection string).
        /// <summary>
        /// Only the value "live" sends real login and logout requests; with any other value Login
        /// builds its single result row locally and Logout sends nothing.
        /// </summary>
        private string mode = "live"; // Mode. A setting used for debugging.

        /// <summary>
        /// The session key comes from NetSuiteOAuth. When the key fails the first check, no store
        /// is opened, sessionStore stays null and the credentials error below is raised.
        /// </summary>
        public NetSuiteSessionPool(DataConnection connection) {
            try {
                string sessionKey = NetSuiteOAuth.GetSessionKey(connection);
                string directory = connection.GetStringProperty(ProviderConstants2.SessionDirectorySetting);
                if (!StringUtil.Ot(sessionKey)) {
                    // The configured session directory is used when it passes the check; otherwise
                    // the store opens in the folder from Path.GetTempPath.
                    if (StringUtil.Ot(directory))
                        sessionStore = SharedCache.Open(sessionKey, System.IO.Path.GetTempPath(), TypeMapper.ub(connection));
                    else
                        sessionStore = SharedCache.Open(sessionKey, directory, TypeMapper.ub(connection));
                }
            } catch (Exception) {
                // Any exception while reading settings or opening the store falls back to
                // SharedCache.Create(), so a failed open does not surface here.
                sessionStore = SharedCache.Create();
            }
            if (sessionStore == null) {
                throw ErrorMessages2.CreateException("", "Specify the user, password, and account Id to authenticate to NetSuite. Otherwise, specify the account Id and Token credentials to authenticate.", new object[0]);
            }
        }

        /// <summary>
        /// Logs out idle slots and drops their entries. A slot counts as idle when its id passes
        /// the check and its inuse entry is exactly "false", so slots marked "true" are left alone.
        /// </summary>
        public void CleanupSessions(ConfigSource act, SearchRow loginRow) { // A method to expire all existing 'stateful' sessions
            if (sessionStore == null)
                return;
            DataConnection connection = (DataConnection)act.nB("connection");
            string sessionKey = NetSuiteOAuth.GetSessionKey(connection);
            try {
                int expired = 0;
                sessionStore.Flush(); // Lock it
                SearchRow sessions = sessionStore.Get(sessionKey);
                if (sessions != null) {
                    // sessioncount is the slot count that GetOrCreateSessions wrote; with "3" the
                    // loop visits slots 0, 1 and 2.
                    int count = StringUtil.hF(sessions.Fa("sessioncount"));
                    for (var i = 0; i < count; i++) {
                        if (!StringUtil.Ot(sessions.Fa("sessionid" + i)) && "false".Equals(sessions.Fa("inuse" + i))) {
                            // Logout sends nothing for ids beginning "sessionlock", because those
                            // are the pool's own placeholder names.
                            Logout(act, loginRow, sessions.Fa("sessionid" + i));
                            sessions.Fj("sessionid" + i);
                            sessions.Fj("sessiontimeoutinminutes" + i);
                            sessions.Fj("inuse" + i);
                            sessions.Fj("sessionlastmodified" + i);
                            expired++;
                        }
                    }
                    // A sessioncount of "-1" makes GetOrCreateSessions replace the whole record
                    // with a fresh one on its next call.
                    if (expired > count && expired > 0)
                        sessions.qB("sessioncount", "-1");
                    // The record is written back before the finally block reaches Close, so later
                    // readers see the slots dropped above.
                    sessionStore.Put(sessionKey, sessions); // And save changes
                }
            } finally {
                // Runs even when a Logout call throws, so the Flush above is always paired with
                // this Close.
                sessionStore.Close(); // Unlock
            }
        }

        /// <summary>
        /// Unlike MarkSessionIdle, this replaces the matching slot's id with the session key
        /// itself. The next AcquireSession that takes this slot then finds the id equal to the key,
        /// treats the slot as holding no live session and logs in again. Every matching slot within
        /// the scanned range changes, not just the first.
        /// </summary>
        public void ReleaseSession(string sessionid, ConfigSource act, DataConnection connection, SearchRow loginRow) { // Frees a 'stateful' session (based on sessionid)
            if (sessionStore == null)
                return;
            if (StringUtil.Ot(sessionid))
                return;
            try {
                string sessionKey = NetSuiteOAuth.GetSessionKey(connection);
                sessionStore.Flush(); // Lock it
                SearchRow sessions = sessionStore.Get(sessionKey);
                if (sessions != null) {
                    // The scan bound comes from ResolveLoginAttempts, the same figure
                    // AcquireSession passes on as the slot count, rather than the stored
                    // sessioncount.
                    int maxConnections = NetSuiteOAuth.ResolveLoginAttempts(act, connection, loginRow);

                    for (int i = 0; i < maxConnections; i++) {
                        if (sessionid.Equals(sessions.Fa("sessionid" + i))) {
                            sessions.qB("sessionid" + i, sessionKey);
                            sessions.qB("inuse" + i, "false");
                        }
                    }
                    sessionStore.Put(sessionKey, sessions); // And save changes
                }
            } finally {
                sessionStore.Close(); // Unlock
            }
        }

        /// <summary>
        /// Only inuse flips to "false". The slot keeps its id, expiry and stamp, so the next caller
        /// who claims it reuses the same NetSuite session until its expiry ticks pass. The scan
        /// stops at the first match.
        /// </summary>
        public void MarkSessionIdle(string sessionid, ConfigSource act, DataConnection connection, SearchRow loginRow) { // Given an existing 'stateful' session (based on sessionid), unlock this connection for other threads to use
            if (sessionStore == null)
                return;
            if (StringUtil.Ot(sessionid))
                return;
            try {
                string sessionKey = NetSuiteOAuth.GetSessionKey(connection);
                sessionStore.Flush(); // Lock it
                SearchRow sessions = sessionStore.Get(sessionKey);
                if (sessions != null) {
                    int maxConnections = NetSuiteOAuth.ResolveLoginAttempts(act, connection, loginRow);

                    for (int i = 0; i < maxConnections; i++) {
                        if (sessionid.Equals(sessions.Fa("sessionid" + i))) {
                            sessions.qB("inuse" + i, "false"); // Release the lock
                            break;
                        }
                    }

                    sessionStore.Put(sessionKey, sessions); // And save changes
                }
            } finally {
                sessionStore.Close(); // Unlock
            }
        }

        /// <summary>
        /// Must run between the store's Flush and Close, as TryLockSession and Login call it. A
        /// missing record, or one whose sessioncount is "-1", is replaced by a new row from
        /// act.Pq() that holds only the slot count (maxConnections 4 stores "4") and is stored at
        /// once; FindAvailableSlot sets up the slots themselves later.
        /// </summary>
        private static SearchRow GetOrCreateSessions(ConfigSource act, string sessionKey, int maxConnections, SharedCache store) {
            if (store == null)
                return null; // No data source

            SearchRow sessions = store.Get(sessionKey);
            if (sessions == null || sessions.Fa("sessioncount").Equals("-1")) {
                sessions = act.Pq();
                sessions.qB("sessioncount", maxConnections + ""); // Create a new session data store (File)
                store.Put(sessionKey, sessions);
            }

            return sessions;
        }

        /// <summary>
        /// Blocks until a slot is free, then returns a reused NetSuite session id, a freshly
        /// logged-in one, or a "sessionlock" placeholder when ShouldUseSessions is false. Returns
        /// the empty string without touching the pool when the session key fails the check. Apart
        /// from the cleanup in the finally block below, the slot stays marked in use until
        /// MarkSessionIdle or ReleaseSession is called with the returned id.
        /// </summary>
        public string AcquireSession(ConfigSource act, SearchRow loginRow) { // Acquires a sessionid for this connection, from a pool of sessions.
            if (sessionStore == null)
                return "";
            DataConnection connection = (DataConnection)act.nB("connection");
            string sessionId = "";
            int NSUITE_MAXCONN = NetSuiteOAuth.ResolveLoginAttempts(act, connection, loginRow);
            string sessionKey = NetSuiteOAuth.GetSessionKey(connection);
            bool useSessions = NetSuiteOAuth.ShouldUseSessions(connection, loginRow);
            SearchRow sessions = null;
            if (!StringUtil.Ot(sessionKey)) {
                // Both timeouts count minutes. sessionTimeout sets how far ahead a new session's
                // expiry ticks are placed, and lastModifiedTimeout sets how long a busy slot may
                // go without a new stamp before FindAvailableSlot frees it.
                double sessionTimeout = 10.0;
                double lastModifiedTimeout = 10.0;
                if (!StringUtil.Ot(connection.GetStringProperty(ProviderConstants2.SessionTimeoutSetting))) {
                    if (StringUtil.hi(connection.GetStringProperty(ProviderConstants2.SessionTimeoutSetting))) {
                        sessionTimeout = StringUtil.yy(connection.GetStringProperty(ProviderConstants2.SessionTimeoutSetting), sessionTimeout); // Default to 10 if there is no valid value specified
                    }
                }
                if (!StringUtil.Ot(connection.GetStringProperty(ProviderConstants2.SessionLastmodifiedTimeoutSetting))) {
                    if (StringUtil.hi(connection.GetStringProperty(ProviderConstants2.SessionLastmodifiedTimeoutSetting))) {
                        lastModifiedTimeout = StringUtil.yy(connection.GetStringProperty(ProviderConstants2.SessionLastmodifiedTimeoutSetting), lastModifiedTimeout); // Default to 10 if there is no valid value specified
                        // A zero would free every busy slot on the next scan, because
                        // FindAvailableSlot tests the stamp plus this many minutes against the
                        // current ticks.
                        if (lastModifiedTimeout == 0)
                            lastModifiedTimeout = 10.0; // Don't allow 0 for sessiontimeout
                    }
                }

                // The value -1, like a zero or negative setting, leaves WaitForSession without a
                // deadline, because it only sets one for positive values.
                int timeout = -1;
                if (!StringUtil.Ot(connection.GetStringProperty("Timeout"))) {
                    timeout = StringUtil.hF(connection.GetStringProperty("Timeout"));
                }

                // Returns a slot that is already marked "true" in the store, or throws the timeout
                // error.
                SessionLease lease = WaitForSession(act, sessionKey, timeout, NSUITE_MAXCONN, sessionStore, useSessions, sessionTimeout, lastModifiedTimeout);


                // failed is set only by a ConnectorException2, and usedAsLock only when a real id
                // was swapped for a placeholder; the finally block uses both to decide how much of
                // the slot to undo.
                bool failed = false, usedAsLock = false;

                try {
                    int expiry = -1;
                    // A slot whose id equals the session key holds the placeholder written by
                    // FindAvailableSlot, TryLockSession or ReleaseSession, not a logged-in
                    // session. expiry therefore stays -1, and the test below forces a login when
                    // sessions are used.
                    if (!StringUtil.Ot(sessionKey) && sessionKey.Equals(lease.SessionId)) {
                        expiry = -1; // Get whatever sessionid is available (may be null)
                    } else {
                        // Otherwise expiry comes from comparing the stored expiry with now: it is
                        // positive while the expiry is still ahead, and zero or negative once it
                        // is reached. Stored ticks of 0 give DateTime(0), so expiry is negative
                        // and a login follows.
                        if (lease.ExpiryTicks > -1) {
                            DateTime now = default(DateTime), expires = default(DateTime);
                            expires = new DateTime(lease.ExpiryTicks);
                            now = DateTime.Now;
                            expiry = expires.CompareTo(now);
                        }
                    }
                    // The held id is kept only when it has not expired and is not a "sessionlock"
                    // placeholder. In every other case, when sessions are used, the old id is
                    // logged out (except when it is the session key placeholder) and Login fills
                    // the slot. When Login yields nothing, the 500 error is raised and the finally
                    // block treats the attempt as failed.
                    if (!(expiry >= 1 && (StringUtil.Ot(lease.SessionId) || !lease.SessionId.StartsWith("sessionlock"))) && useSessions) {
                        if (!lease.SessionId.Equals(sessionKey))
                            Logout(act, loginRow, lease.SessionId); // Discard this session 
                        lease.SessionId = Login(act, loginRow, sessionTimeout, sessionKey, NSUITE_MAXCONN, lease.Slot);
                        if (StringUtil.Ot(lease.SessionId)) {
                            throw ErrorMessages2.CreateException("500", "Unable to obtain a valid session from NetSuite.", new object[0]); // No session. Should never happen but this has to be checked
                        } else {
                            // The new expiry is now plus sessionTimeout minutes; with the default
                            // of 10 that is 6,000,000,000 ticks ahead.
                            lease.ExpiryTicks = GetExpiryTicks(sessionTimeout);
                        }
                        // Update the state info.
                        try {
                            // The record is read again instead of reusing an earlier copy, because
                            // WaitForSession closed the store after claiming the slot and other
                            // callers may have written it since.
                            sessionStore.Flush();
                            sessions = sessionStore.Get(sessionKey);
                            sessions.qB("inuse" + lease.Slot, "true");
                            sessions.qB("sessionid" + lease.Slot, lease.SessionId);
                            sessions.qB("sessiontimeoutinminutes" + lease.Slot, lease.ExpiryTicks + "");
                            sessions.qB("sessionlastmodified" + lease.Slot, GetExpiryTicks(0) + "");
                            sessionStore.Put(sessionKey, sessions);
                        } finally {
                            sessionStore.Close();
                        }
                    }
                    else {
                        // With sessions turned off, a real id left in the slot is logged out and
                        // replaced by the slot's "sessionlock" name. usedAsLock then sends the
                        // finally block down its first branch for this slot.
                        if (!useSessions && !StringUtil.Ot(lease.SessionId) && !lease.SessionId.StartsWith("sessionlock")) {
                            Logout(act, loginRow, lease.SessionId); // Discard this session - it is only being used as a lock per lease.SessionId (see below)
                            lease.SessionId = "sessionlock" + lease.Slot; // Use a lock, instead of a valid sessionid - the sessionid should NOT be used externally
                            usedAsLock = true;
                        }
                    }

                    sessionId = lease.SessionId;
                } catch (ConnectorException2) {
                    failed = true;
                    throw;
                } finally {
                    // Runs on every exit after WaitForSession. The first branch handles a slot
                    // handed back as a lock or one that still holds the session key placeholder.
                    // After a failed attempt, an in-use slot is marked "false" so other callers
                    // can claim it. When nothing changed, the record is not written back.
                    try {
                        sessionStore.Flush();
                        sessions = sessionStore.Get(sessionKey);
                        bool changed = false;
                        if (usedAsLock || sessionKey.Equals(sessions.Fa("sessionid" + lease.Slot))) {
                            changed = true;
                            sessions.Fj("sessionid" + lease.Slot);
                            sessions.Fj("sessiontimeoutinminutes" + lease.Slot);
                            sessions.Fj("inuse" + lease.Slot);
                            sessions.Fj("sessionlastmodified" + lease.Slot);
                        }
                        else {
                            if (failed) {
                                if ("true".Equals(sessions.Fa("inuse" + lease.Slot))) {
                                    changed = true;
                                    sessions.qB("inuse" + lease.Slot, "false"); // Release the session
                                }
                            }
                        }
                        if (changed) {
                            sessionStore.Put(sessionKey, sessions);
                        }
                    } finally {
                        sessionStore.Close();
                    }
                }
            }

            // sessionId is left empty only when the session key fails the check; every other path
            // either assigns it or throws.
            return sessionId;
        }

        /// <summary>
        /// Each attempt brackets TryLockSession with the store's Flush and Close, and the thread
        /// sleeps 500 ms between attempts. Without a positive timeout the loop keeps polling until
        /// a slot frees up, which includes another caller's slot going stale in FindAvailableSlot.
        /// </summary>
        private static SessionLease WaitForSession(ConfigSource act, string sessionid, int timeout, int NSUITE_MAXCONN, SharedCache store, bool useSessions, double sessionTimeout, double lastModifiedTimeout) { // Return a new, unused and unlocked session - a container for a SearchRow
            if (store == null)
                return null; // No data source

            long deadline = -1;
            // With timeout 30 the deadline is Clock.u() plus 30000, and it is checked against
            // later Clock.u() readings before each attempt.
            if (timeout > 0) {
                deadline = Clock.u() + (timeout * 1000);
            }
            SessionLease lease = null;
            while (true) {
                if (deadline > -1 && deadline < Clock.u())
                    throw ErrorMessages2.CreateException("500", "The connection has timed out attempting to find a valid connection to NetSuite.", new object[0]);

                try {
                    store.Flush();
                    lease = NetSuiteSessionPool.TryLockSession(sessionid, act, NSUITE_MAXCONN, store, useSessions, sessionTimeout, lastModifiedTimeout);
                    // The break leaves from inside the try, so the finally block still runs Close
                    // before the lease is returned.
                    if (lease != null)
                        break;
                } finally {
                    store.Close();
                }

                try {
                    System.Threading.Thread.Sleep(500);
                } catch (Exception) {
                }
            }

            return lease;
        }

        /// <summary>
        /// Claims the slot that FindAvailableSlot chose, but only when its inuse entry is exactly
        /// "false". Otherwise it returns null and writes nothing, which sends WaitForSession into
        /// another sleep. Edits that FindAvailableSlot made to the record reach the store only
        /// through the Put below.
        /// </summary>
        private static SessionLease TryLockSession(string sessionid, ConfigSource act, int NSUITE_MAXCONN, SharedCache store, bool useSessions, double sessionTimeout, double lastModifiedTimeout) {
            if (store == null)
                return null; // No data source

            SessionLease lease = null;

            SearchRow sessions = GetOrCreateSessions(act, sessionid, NSUITE_MAXCONN, store);

            // When every slot is busy and none is stale, this returns 0 while slot 0 is still
            // "true", so no lease is made.
            int slot = NetSuiteSessionPool.FindAvailableSlot(act, sessionid, NSUITE_MAXCONN, sessions, useSessions, sessionTimeout, lastModifiedTimeout);


            if ("false".Equals(sessions.Fa("inuse" + slot))) {
                // The lease copies the stored id, expiry ticks and stamp before the slot is marked
                // in use.
                lease = new SessionLease(sessions.Fa("sessionid" + slot), StringUtil.yN(sessions.Fa("sessiontimeoutinminutes" + slot), 0L), StringUtil.yN(sessions.Fa("sessionlastmodified" + slot), 0L), true, slot);
                sessions.qB("inuse" + slot, "true");
                lease.LastModifiedTicks = GetExpiryTicks(0);
                // A slot with no id gets the session key when sessions are used, or "sessionlock"
                // plus the slot number otherwise, for example "sessionlock2" for slot 2.
                if (lease.SessionId == null) {
                    lease.SessionId = useSessions ? sessionid : "sessionlock" + slot;
                    sessions.qB("sessionid" + slot, lease.SessionId);
                }
                sessions.qB("sessionlastmodified" + slot, StringUtil.Ok(lease.LastModifiedTicks));
                store.Put(sessionid, sessions);
            }

            return lease;
        }

        /// <summary>
        /// Scans slots from 0 up to the slot count (at least one). It stops at the first slot that
        /// is free, stale or lacks a usable inuse entry, and returns 0 when none is found. The
        /// edits made here reach the store only when TryLockSession saves the record.
        /// </summary>
        private static int FindAvailableSlot(ConfigSource act, string sessionid, int NSUITE_MAXCONN, SearchRow sessions, bool useSessions, double sessionTimeout, double lastModifiedTimeout) { // Finds an available session given all sessions.
            int slot = 0;
            int count = 1;
            if (NSUITE_MAXCONN > 1)
                count = NSUITE_MAXCONN;
            for (var i = 0; i < count; i++) {
                bool available = false;
                // Only the exact string "false" counts as free; "true" and any other value go on
                // to the staleness test.
                if ("false".Equals(sessions.Fa("inuse" + i))) // An existing session is not in use
                    available = true;
                else {
                    long lastModified = StringUtil.yN(sessions.Fa("sessionlastmodified" + i), 0L);
                    // A busy slot is stale when its stamp is set and the stamp plus
                    // lastModifiedTimeout minutes lies before now. A slot stamped at T with the
                    // 10-minute default frees at T plus 6,000,000,000 ticks, even if its holder
                    // never released it.
                    if (lastModified != 0 && (lastModified + NetSuiteSessionPool.MinutesToTicks(lastModifiedTimeout)) < NetSuiteSessionPool.GetExpiryTicks(0)) {
                        sessions.qB("sessionlastmodified" + i, GetExpiryTicks(0) + ""); // Renew..
                        sessions.qB("inuse" + i, "false"); // No act.
                        available = true;
                    }
                }
                if (available) {
                    slot = i;
                    break;
                }

                // A slot whose inuse entry fails this check is set up fresh with a placeholder id,
                // an expiry sessionTimeout minutes ahead, inuse "false" and a current stamp, so
                // TryLockSession can claim it at once. Because the scan stops here, later slots
                // are not examined.
                if (StringUtil.Ot(sessions.Fa("inuse" + i))) // This session is empty, so don't set the sessionid to the current one being looked for
                {
                    slot = i;
                    sessions.qB("sessionid" + i, useSessions ? sessionid : "sessionlock" + i);
                    sessions.qB("sessiontimeoutinminutes" + i, GetExpiryTicks(sessionTimeout) + "");
                    sessions.qB("inuse" + i, "false");
                    sessions.qB("sessionlastmodified" + i, GetExpiryTicks(0) + "");
                    break;
                }
            }
            return slot;
        }

        /// <summary>
        /// Returns the cookie string of a usable session, or the empty string when there is no
        /// result, the retry fails, or a locked session is already in use. sessionid is the pool's
        /// session key and is passed on so the slot record can be read.
        /// </summary>
        private string Login(ConfigSource act, SearchRow loginRow, double sessionTimeout, string sessionid /* For reuse of existing session*/, int NSUITE_MAXCONN, int slot) {
            SearchRow[] results = null;
            string cookies = "";
            if (sessionStore == null)
                return "";
            // No request is sent on this path; a single result row with a cookies entry is built
            // locally instead.
            if (!mode.Equals("live")) {
                // Debug Mode
                results = new SearchRow[1];
                results[0] = act.Pq();
                results[0].qB("cookies", "JSESSIONID=" + StringUtil.C() + "; NS_VER=2019.2.0;");
            }
            else {
                results = act.qa(new LoginHandler(), loginRow); // LogIn
            }
            if (results.Length > 0) {
                SearchRow result = results[0];
                if (StringUtil.Ot(result.Fa("errorcode"))) {
                    // No error
                    if (!StringUtil.Ot(result.Fa("cookies"))) {
                        cookies = result.Fa("cookies");
                    }
                }
                else {
                    // 'Error' - possibly just a NSApplicationLockException
                    string lockedSession = result.Fa("cookies"); // Actually that's the lock issue
                    // Try to use an existing session (that was locked)
                    bool found = false;
                    // On an error, the result's cookies name an already open session. If a pool
                    // slot holds that id and is not marked "true", it is claimed and reused. A
                    // matching slot that is in use leaves the return value empty, which makes
                    // AcquireSession raise its 500 error.
                    try {
                        sessionStore.Flush();
                        SearchRow sessions = GetOrCreateSessions(act, sessionid, NSUITE_MAXCONN, sessionStore);
                        for (var i = 0; i < NSUITE_MAXCONN; i++) {
                            if (lockedSession.Equals(sessions.Fa("sessionid" + i))) {
                                found = true;
                                if (!"true".Equals(sessions.Fa("inuse" + i))) // Use it
                                {
                                    sessions.qB("inuse" + i, "true");
                                    sessionStore.Put(sessionid, sessions);
                                    cookies = lockedSession;
                                }
                                break; // Woo-hoo!
                            }
                        }
                    } finally {
                        sessionStore.Close();
                    }

                    // When no slot holds the id, the code waits 5 seconds, logs that session out
                    // and tries one more login. Its cookies are used only if the retry passes the
                    // same cookie and error code checks as the first result.
                    if (!found) {
                        // Wait 1)
                        try {
                            System.Threading.Thread.Sleep(5000); // 5 seconds
                        } catch (Exception) {
                        }
                        Logout(act, loginRow, lockedSession); // Discard the session here otherwise we'll be locked out for 5 minutes.
                        loginRow.Fj("cookies");
                        results = act.qa(new LoginHandler(), loginRow); // LogIn
                        if (results.Length > 0 && !StringUtil.Ot(results[0].Fa("cookies")) && StringUtil.Ot(results[0].Fa("errorcode"))) {
                            cookies = results[0].Fa("cookies");
                        }
                    }
                }
            }
            return cookies;
        }

        /// <summary>
        /// Placeholder ids that start with "sessionlock", and any mode other than live, send
        /// nothing. Otherwise LogoutHandler runs with loginRow carrying the id under cookies.
        /// </summary>
        private void Logout(ConfigSource act, SearchRow loginRow, string cookies) { // Logouts out
            if (!cookies.StartsWith("sessionlock") && mode.Equals("live")) {
                loginRow.qB("cookies", cookies);
                act.qa(new LogoutHandler(), loginRow);
            }
        }

        /// <summary>
        /// One minute is 60 seconds of 10,000,000 ticks, which is 600,000,000 ticks, the product of
        /// 100 × 60 × 100000. Ten minutes give 6,000,000,000 ticks and 0.5 gives 300,000,000, with
        /// any fraction of a tick dropped by the cast.
        /// </summary>
        public static long MinutesToTicks(double minutes) {
            long ticks = (long)((minutes * (100.0 * 60.0) * 100000)); // 'sessiontimeoutinminutes' converted to ticks
            return ticks;
        }

        /*
         * Returns the current time in ticks, plus the given number of minutes when positive.
         */
        public static long GetExpiryTicks(double minutes) {
            // Zero and negative minutes both return the bare current ticks. DateTime.Now is local
            // time, and AcquireSession compares these values against DateTime.Now, so both sides
            // must stay on local time.
            long ticks = 0;
            if (minutes > 0) {
                ticks = System.DateTime.Now.Ticks + NetSuiteSessionPool.MinutesToTicks(minutes);
            }
            else {
                ticks = System.DateTime.Now.Ticks;
            }
            return ticks;
        }
    }

    /// <summary>
    /// Snapshot of one claimed slot, taken by TryLockSession. AcquireSession changes SessionId and
    /// ExpiryTicks on it after a login, while the store record remains the shared copy.
    /// </summary>
    internal sealed class SessionLease {
        public string SessionId;
        public long ExpiryTicks;
        public long LastModifiedTicks;
        public bool IsOwned;
        public int Slot = -1;

        public SessionLease(string sessionId, long expiryTicks, long lastModifiedTicks, bool isOwned, int slot) {
            this.Slot = slot;
            this.SessionId = sessionId;
            this.ExpiryTicks = expiryTicks;
            this.IsOwned = isOwned;
            this.LastModifiedTicks = lastModifiedTicks;
        }
    }

    /// <summary>
    /// Binary search over the list's keys, compared with TextSlicer.cj when ignoreCase is set and
    /// with string.CompareTo otherwise. An equal key goes to InsertDuplicate when renameDuplicates
    /// is set; otherwise it is handed to list.d at the matching index.
    /// </summary>
    internal class SortedInserter { // An imnplementation of binary sort/search - used to allow for duplicates (other than those originally provided by the table definition)
        public static void InsertSorted(ItemList<KeyBase> list, KeyBase item, bool ignoreCase, bool renameDuplicates) {
            bool found = false;

            if (list.cc() == 0) {
                list.Add(item);
            } else {
                // step and index both start at half the count. Each pass halves step and adds the
                // odd remainder back, so the probe can still reach every position. Example with
                // keys b, d, f, h and new key e: the probe at 2 (f) moves index to 1, the probe at
                // 1 (d) moves it to 2, the loop ends, and since e sorts before f the item goes to
                // list.d at 2.
                int step = list.cc() / 2;
                int index = list.cc() / 2;
                int remainder = 0;
                string key = item.IB();
                while (step > 0) {
                    remainder = step % 2;
                    step = step / 2;
                    if ((ignoreCase ? TextSlicer.cj(key, list.qP(index).IB()) : key.CompareTo(list.qP(index).IB())) < 0) {
                        index = index - step - remainder;
                    } else if ((ignoreCase ? TextSlicer.cj(key, list.qP(index).IB()) : key.CompareTo(list.qP(index).IB())) == 0) {
                        found = true;
                        break;
                    } else {
                        index = index + step + remainder;
                    }
                } // while
                if (found) {
                    if (renameDuplicates) {
                        InsertDuplicate(list, item, index, ignoreCase);
                    } else {
                        list.d(index, item);
                    }
                } else {
                    // An index past the end appends the item; otherwise the last comparison
                    // decides whether it goes at index or just after it.
                    if (index >= list.cc()) {
                        list.Add(item);
                    } else {
                        if ((ignoreCase ? TextSlicer.cj(key, list.qP(index).IB()) : key.CompareTo(list.qP(index).IB())) < 0) {
                            list.d(index, item);
                        } else {
                            list.d(index + 1, item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks forward over the run of entries named name plus counter that follows the match,
        /// raising counter each time, then uses the first unused suffix. With Name at index 4 and
        /// Name2 at 5, the walk ends at 5 with counter 3, so the item becomes Name3 and goes to
        /// list.d at 6.
        /// </summary>
        private static void InsertDuplicate(ItemList<KeyBase> list, KeyBase item, int index, bool ignoreCase) {
            // The suffix starts at 2, and rises by one for each following item that already
            // carries that suffix. Example: "Name" beside one equal entry becomes "Name2".
            int counter = 2;
            string name = item.IB();
            while (index + 1 < list.cc()) {
                if (!(ignoreCase ? TextSlicer.cm(name + counter, list.qP(index + 1).IB()) : (name + counter).Equals(list.qP(index + 1).IB())))
                    break;
                counter++;
                index++;
            }

            item.Eh(name + counter); // Add a counter to the end of the database name

            // When the match is at index 0, the renamed item goes to position 0, ahead of the
            // match; any other index puts it right after the last suffixed entry found.
            if (index >= list.cc()) {
                list.Add(item); // This shouldn't happen
            } else {
                if (index == 0) {
                    list.d(0, item);
                } else {
                    list.d(index + 1, item);
                }
            }
        }
    }

    /// <summary>
    /// Handles modify statements. ProcessRecordRequest prepares the rows and passes them, with this
    /// object as the result sink, to the build methods. AddResultRow collects the returned rows
    /// into PendingRecords, which ReportAffectedRows reads.
    /// </summary>
    internal class RecordRequestHandler : NetSuiteRequest, IRecordHandler, IResultSink {
        /// <summary>
        /// Kept from ProcessRecordRequest so ReportAffectedRows writes its headers and result rows
        /// to the same statement context.
        /// </summary>
        private ConfigSource requestContext;

        public string GetListName() {
            return "";
        }

        public void ProcessRecordRequest(ConfigSource act) {
            /*
             * This method builds a list of SearchRow instances, representing rows,
             * and passes that collection to a method for creating the XML request for SOAP
             * and another for executing the same.
             */
            requestContext = act; // This is the ODBC statement

            Initialize(act);

            // Only OperationKind.Modify statements pass; the Address table is rejected next, with
            // a pointer to its child tables.
            if (Query.C() != OperationKind.Modify) {
                throw ErrorMessages2.CreateException("500", "Unsupported request: {0}.", new object[] { Query.J() });
            }
            if (StringUtil.yW("Address", Query.K().C())) {
                throw ErrorMessages2.CreateException("500", "Address is not available for insert/update/delete operations. Use the appropriate child tables such as Customer_addressbookList to insert/update/delete addressses.", new object[] { Query.J() });
            }

            IRecordHandler writer = null;
            bool useAsync = false;
            // Asynchronous services are considered only when Query.KK().p() is non-null and the
            // setting is present. When the setting is on, StandardRecordWriter is used; otherwise
            // ExtendedRecordWriter is used.
            if (Query.KK().p() != null && !StringUtil.Ot(Connection.GetStringProperty(ProviderConstants2.UseAsyncServicesSetting))) {
                useAsync = StringUtil.yV(Connection.GetStringProperty(ProviderConstants2.UseAsyncServicesSetting), false);
            }
            if (useAsync) {
                writer = new StandardRecordWriter();
            } else {
                writer = new ExtendedRecordWriter();
            }

            RecordMetadata table = TypeMapper.h((NetSuiteConnector.Connection)act.nB("connection"), (string)null, (string)null, Query.K().C(), true, true);
            string tableName = table.J();
            if (table.p()) {
                throw ErrorMessages2.CreateException("500", "The table {0} is currently marked as hidden. To display child tables, set the IncludeChildTables connection property to True.", new object[] { tableName });
            }

            LookupTable<int, int> positions = new LookupTable<int, int>();
            // For custom tables the table's internal id is kept as customId. tableName becomes
            // "CustomRecord" only after LoadColumns, so LoadColumns still receives the original
            // table name.
            bool isCustom = StringUtil.yV(table.go("other:iscustomtable"), false);
            string customId = "";
            if (isCustom) {
                customId = StringUtil.yh(table.go("other:internalid"), "");
            }
            ItemList2<ColumnDefinition2> columns = new ItemList2<ColumnDefinition2>();
            ItemList2<string> listColumns = new ItemList2<string>();
            LookupTable<string, string> fieldPaths = new LookupTable<string, string>();
            string listName = "";
            // The list name comes from the table's listname property; a custom table searched with
            // GetList that has none uses customValueList.
            if (!StringUtil.Ot(table.go("other:listname"))) {
                listName = StringUtil.yh(table.go("other:listname"), "");
            } else if (isCustom && "GetList".Equals(table.go("other:searchname"))) {
                listName = "customValueList";
            }
            LoadColumns(columns, listColumns, fieldPaths, act, tableName);
            if (isCustom) {
                tableName = "CustomRecord";
            }
            string namespaceUri = StringUtil.yh(table.go("other:namespaceuri"), "");
            SearchRow[] rows = new SearchRow[1];
            string statementId = "";
            // Without Query.KK().p(), one row is built from the statement by a SearchQueryBuilder
            // registered with the table's search metadata and record type. Otherwise the rows come
            // from ReadBulkResults, with positions passed along, and statementId is taken from
            // that statement.
            if (Query.KK().p() == null) {
                SearchQueryBuilder builder = new SearchQueryBuilder();
                builder.RegisterSearchMetadata(Query.K().tg().b(), TypeMapper.h((NetSuiteConnector.Connection)Connection, (string)null, (string)null, Query.K().C(), true, true));
                builder.RegisterRecordType(Query.K().tg().b(), TypeMapper.Q(act, Query.K().C()));
                builder.LoadSettings(Connection);
                rows[0] = builder.CreateRequest(Query.K(), Context);
            } else {
                statementId = ((StatementMetadata)Query.KK().p()).C();
                rows = ReadBulkResults(Query.KK().p().tg(), positions, false, Query.KK().p().tt(), Query.KK().tt());
            }

            string recordType = tableName;
            // A custom table with no list name goes straight to BuildInsertRequest as
            // CustomRecord; every other case first builds records against a model.
            if (isCustom && listName.Equals("")) {
                BuildInsertRequest(Query.K().tt(), "CustomRecord", namespaceUri, table.J(), customId, rows, writer, this, StringUtil.Ot(listName), positions, useAsync, Query.KK().p() != null, rows.Length);
            } else {
                if (!StringUtil.Ot(listName)) {
                    Record.qB("listnames", listName);
                    if (tableName.IndexOf('_') > -1) {
                        recordType = TextSlicer.l(tableName, 0, tableName.IndexOf('_'));
                    }
                }
                // Custom lists resolve against the customList model; all other tables resolve
                // against the record type.
                QueryNode model = null;
                if (isCustom) {
                    model = this.FindRecordModel("customList");
                } else {
                    model = this.FindRecordModel(recordType);
                }
                LookupTable<string, SearchRow> listRecords = new LookupTable<string, SearchRow>();
                ItemList2<SearchRow> records = new ItemList2<SearchRow>();
                // For list tables, the distinct internal ids of all rows are gathered in
                // first-seen order, and MergeListValues then fills the records that
                // BuildSearchCriteria returned. Other tables go through BuildSearchResults.
                if (!StringUtil.Ot(listName)) {
                    ItemList2<string> valueColumns = new ItemList2<string>();
                    ItemList2<string> internalIds = new ItemList2<string>();
                    for (int i = 0; i < rows.Length; i++) {
                        if (!internalIds.Contains(rows[i].Fa("internalid"))) {
                            internalIds.Add(rows[i].Fa("internalid"));
                        }
                    }
                    listRecords = BuildSearchCriteria(columns, model, table, internalIds, valueColumns, this, listName, isCustom);
                    this.MergeListValues(listRecords, rows, valueColumns, fieldPaths, model, isCustom);
                } else {
                    records = BuildSearchResults(fieldPaths, rows, model, listName);
                }
                // Aggregate columns are collected only for plain record tables, not for list
                // tables.
                if (listName.Equals("")) {
                    CollectAggregateColumns(fieldPaths, tableName, this, listColumns, columns, records, null);
                }
                if (listRecords.u() > 0) {
                    records = CollectRecords(listRecords);
                }
                BuildRecordList(columns, model, records, namespaceUri, isCustom ? StringUtil.yh(table.go("other:internalid"), "") : "", "", writer, table.J(), this, StringUtil.Ot(listName), statementId, positions, useAsync, Query.KK().p() != null, rows.Length);
            }

            // Affected rows are reported only on the single-statement path; when Query.KK().p() is
            // set, nothing is written back here.
            if (Query.KK().p() == null) {
                ReportAffectedRows();
            }
        }

        /// <summary>
        /// Copies each row's column values into the list record with the same key, which is
        /// "customList" for custom lists and the row's internalid otherwise; rows with no matching
        /// record are skipped. Columns mapped in fieldPaths are serialized to XML through the
        /// model. Value columns go to the position given by listid or to the entry whose valueid
        /// matches, and every other column is set directly.
        /// </summary>
        private void MergeListValues(LookupTable<string, SearchRow> listRecords, SearchRow[] rows, ItemList2<string> valueColumns, LookupTable<string, string> fieldPaths, QueryNode model, bool isCustom) {
            for (int i = 0; i < rows.Length; i++) {
                SearchRow row = rows[i];
                string key = isCustom ? "customList" : row.Fa("internalid");
                string listId = row.Fa("listid");
                string valueId = row.Fa("valueid");
                if (listRecords.ContainsKey(key)) {
                    SearchRow target = listRecords.w(key);
                    string[] names = row.Ph();
                    int valueIndex = -1;
                    for (int j = 0; j < names.Length; j++) {
                        if (fieldPaths.ContainsKey(names[j].ToLower())) {
                            string path = fieldPaths.w(names[j].ToLower());
                            QueryNode node = model;
                            // The mapped path names nested fields joined by underscores. Each pass
                            // resolves one level through FindChildField until the path is used up,
                            // so node ends at this column's field.
                            while (path.Length > 0) {
                                string part = "";
                                if (path.IndexOf('_') > 0) {
                                    part = TextSlicer.l(path, 0, path.IndexOf('_'));
                                } else {
                                    part = path;
                                }
                                node = NetSuiteRequest.FindChildField(node, part);
                                if (path.IndexOf('_') > 0) {
                                    path = TextSlicer.cD(path, part.Length + 1);
                                } else {
                                    path = TextSlicer.cD(path, part.Length);
                                }
                            }
                            XmlReaderWrapper reader = new XmlReaderWrapper();
                            reader.kN("ResolveXPathOnSet=false");
                            reader.kO(NetSuiteRequest.GetFieldValue(row, names[j], 0));
                            LookupTable<string, string> namespaces = new LookupTable<string, string>();
                            // The three platform namespaces are built from the NetSuite version
                            // configured on the connection.
                            namespaces.J("platformMsgs", string.Format("urn:messages_{0}.platform.webservices.netsuite.com", NetSuiteRequest.GetNsVersionFromConnection(Connection)));
                            namespaces.J("platformCore", string.Format("urn:core_{0}.platform.webservices.netsuite.com", NetSuiteRequest.GetNsVersionFromConnection(Connection)));
                            namespaces.J("platformCommon", string.Format("urn:common_{0}.platform.webservices.netsuite.com", NetSuiteRequest.GetNsVersionFromConnection(Connection)));
                            reader.ki("/[1]");
                            string xml = SerializeRecord(node, "            ", reader, false, namespaces, false);
                            // The index passed to DW is one below the listid value, so a listid of
                            // 1 gives 0.
                            int listIndex = StringUtil.hF(listId);
                            target.DW(names[j], xml, listIndex - 1);
                        } else if (valueColumns.Contains(names[j].ToLower()) && !StringUtil.Ot(listId)) {
                            int listIndex = StringUtil.hF(listId);
                            target.DW(names[j], NetSuiteRequest.GetFieldValue(row, names[j], 0), listIndex - 1);
                        } else if (valueColumns.Contains(names[j].ToLower()) && !StringUtil.Ot(valueId)) {
                            if (valueIndex > -1) {
                                target.DW(names[j], NetSuiteRequest.GetFieldValue(row, names[j], 0), valueIndex);
                            } else {
                                for (int k = 0; k < target.FD("valueid"); k++) {
                                    if (valueId.Equals(target.qX("valueid", k))) {
                                        valueIndex = k;
                                        target.DW(names[j], NetSuiteRequest.GetFieldValue(row, names[j], 0), valueIndex);
                                    }
                                }
                            }
                        } else {
                            target.qB(names[j], NetSuiteRequest.GetFieldValue(row, names[j], 0));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The affected-row count is the number of rows AddResultRow collected, and each of those
        /// rows becomes one row of a new result set.
        /// </summary>
        private void ReportAffectedRows() {
            /* Now insert the inserted values into the Headers */
            requestContext.qY("@affectedrows", this.PendingRecords.N() + "");

            /*
             * Return affected record's inserted internal Ids based on querying the record
             * that was just submitted
             */

            requestContext.Pc(); // Create a new resultset
            for (var i = 0; i < this.PendingRecords.N(); i++) {
                SearchRow row = this.PendingRecords.C(i);

                requestContext.Pj().Fq(true); // Create a new row, and mark it as the 'current row'
                if (i == 0) {
                    requestContext.Pj().Fc(row.Pn()); // The 'row count' (ie: the number of rows in the collection)
                }
                requestContext.Pj().Fg(row.PF()); // The row number within the collection

                // Only rows whose baseref_internalid passes the check set internalid; the other
                // rows still get a result row.
                if (!StringUtil.Ot(row.Fa("baseref_internalid"))) {
                    requestContext.qY("internalid", row.Fa("baseref_internalid")); // The one we were looking for - now set as the current column[1,1]
                }

                requestContext.Pc(); // Set to the next result set 'column[1,2]' for the next row
            }
        }

        /// <summary>
        /// Rows are kept in call order, and ReportAffectedRows returns them in that same order.
        /// </summary>
        public void AddResultRow(SearchRow p) {
            this.PendingRecords.Add(p);
        }
    }
}
