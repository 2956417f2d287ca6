/*
 * Runs Kerberos login for a connection and reads result sets page by page. joT gets its settings
 * from the owning SD connection the first time a() is called. It writes them into a VEf instance
 * as "name=value" strings, then tries KDC host pairs until one kerberos.N() call succeeds, and
 * returns the bytes from kerberos.d(). joN picks a credentials cache file for a principal by
 * walking the binary entries of each candidate file. joX, joQ and joE build a tree of named nodes
 * that hold key/value entries, and return the values found by node name and key. joZ is an
 * abstract row cursor over TRowSet pages that builds column metadata from the table schema and,
 * when present, the parsed query.
 */
namespace esp220t {

    /// <summary>
    /// Authenticator that needs a() called before any settings exist; m() returns null until then.
    /// </summary>
    internal class joT : jok {
        private Ej logger;
        private VEf kerberos;
        /// <summary>
        /// Raw setting strings that Authenticate applies after Configure and before any KDC
        /// attempt, but only when the list is non-null and has entries.
        /// </summary>
        private uDo<string> extraSettings;
        /// <summary>
        /// Left null by the constructor and filled from the connection on the first a() call.
        /// </summary>
        private joo settings;
        private SD connection;

        /// <summary>
        /// owner.kh() is called on owner here, so owner must not be null; connection keeps the same
        /// reference for the later settings lookup.
        /// </summary>
        public joT(SD owner) {
            this.settings = null;
            kerberos = new VEf();
            this.connection = owner;
            this.logger = owner.kh();
        }

        /// <summary>
        /// The order of steps matters: settings are loaded, then written into kerberos, and only
        /// then is a KDC contacted. If every attempt fails, Authenticate throws gT with the last
        /// attempt's exception inside it.
        /// </summary>
        public byte[] a() {
            byte[] bytes;
            // Settings are read only once; later calls reuse the cached joo but still run
            // Configure and Authenticate again.
            if (this.settings == null && this.connection != null) {
                this.settings = joo.d(this.connection);
            }
            this.Configure();
            bytes = this.Authenticate();
            return bytes;
        }

        public joo m() {
            joo kerberosSettings;
            kerberosSettings = this.settings;
            return kerberosSettings;
        }

        /// <summary>
        /// Sends the string to kerberos.S, the same call that receives the "name=value" strings,
        /// and returns what S gives back.
        /// </summary>
        public string H(string setting) {
            string result;
            result = kerberos.S(setting);
            return result;
        }

        /// <summary>
        /// Written at level 0, with the code and message joined into one string.
        /// </summary>
        public void MC(int errorcode, string message) {
            if (this.logger != null) {
                this.logger.yk(0, "[Kerberos Log] ", " Error code: " + errorcode + "Error message: " + message);
            }
        }

        /// <summary>
        /// Writes msg at the level the caller passes in.
        /// </summary>
        public void ks(int logLevel, string msg, string format) {
            if (this.logger != null) {
                this.logger.yk(logLevel, "[Kerberos Log] ", msg);
            }
        }

        /// <summary>
        /// Writes msg at level 3 under the Kerberos prefix.
        /// </summary>
        public void My(int logLevel, string msg) {
            if (this.logger != null) {
                this.logger.yk(3, "[Kerberos Log] ", msg);
            }
        }

        /// <summary>
        /// Writes every setting from settings into kerberos and collects a one-line summary that is
        /// logged at level 2 once the main settings are set. This instance is passed to kerberos.N
        /// before any strings are written.
        /// </summary>
        private void Configure() {
            this.kerberos.N(this);
            bio summary;
            string keytabFile, credCacheFile, userRealm, serviceRealm, serviceSPN;
            uDo<jop> irealms;
            jop irealm;
            // At settings.c() of 3 or more, packet logging is turned on together with log level 3.
            if (this.settings.c() >= 3) {
                this.kerberos.S("LogLevel=3");
                this.kerberos.S("LogKerberosPackets=true");
            }

            // summary only collects text for the level-2 log line; nothing here reads it back.
            summary = new bio();
            summary.Aq("KerberosUser: ").Aq(this.settings.H()).Aq(", ").Aq("Kerberos AuthType: ");
            if (this.settings.Y()) {
                this.kerberos.S("UsePlatformKerberosAPI=True");
                summary.Aq("Platform").Aq(", ");
            }
            keytabFile = this.settings.F();
            credCacheFile = this.settings.i();
            // Only one credential source is used, in this order: the credentials cache path, then
            // the keytab path, each when it passes the same two Ho checks. Otherwise the password
            // from settings.E() goes to kerberos.w. A cache path that passes wins even when a
            // keytab is also set.
            if (!Ho.LO(credCacheFile) && Ho.O(credCacheFile)) {
                this.kerberos.S("CredentialsCacheFile=" + credCacheFile);
                summary.Aq("Credentials Cache File [").Aq(credCacheFile).Aq("], ");
            }
            else if (!Ho.LO(keytabFile) && Ho.O(keytabFile)) {
                this.kerberos.S("KerberosKeytabFile=" + keytabFile);
                summary.Aq("Keytab File [").Aq(keytabFile).Aq("], ");
            }
            else {
                this.kerberos.w(this.settings.E());
                summary.Aq("Password").Aq(", ");
            }
            userRealm = this.settings.l();
            serviceRealm = this.settings.d();
            serviceSPN = this.settings.P();
            // An SPN without a realm gets one added: the service realm when it is set (TGSRealm is
            // also written), otherwise the user realm. For example "svc/h" with service realm "R2"
            // becomes "svc/h@R2".
            if (serviceSPN.IndexOf('@') < 0) {
                if (!Ho.LO(serviceRealm)) {
                    serviceSPN = serviceSPN + "@" + serviceRealm;
                    this.kerberos.S("TGSRealm=" + serviceRealm);
                }
                else {
                    serviceSPN = serviceSPN + "@" + userRealm;
                }
            }
            // The summary logs the SPN with its realm, before the realm part is handled below.
            summary.Aq("KerberosServiceSPN: ").Aq(serviceSPN).Aq(", ");
            // When '@' is found after position 0, the SPN and the index of '@' go to biA.B, and
            // that result is what kerberos.d receives.
            if (serviceSPN.IndexOf('@') > 0) {
                serviceSPN = biA.B(serviceSPN, 0, serviceSPN.IndexOf('@'));
            }
            this.kerberos.d(serviceSPN);
            this.kerberos.i(this.settings.H());
            this.kerberos.r(this.settings.S());
            // A retry count is written only when it is positive; zero or less leaves whatever
            // default kerberos has.
            if (this.settings.V() > 0) {
                this.kerberos.S("MaxAuthRetryCount=" + this.settings.V());
            }

            // This is the transport chosen at the start; TryAuthenticate may switch USETCP between
            // its two tries.
            if (this.settings.K()) {
                this.kerberos.S("USETCP=True");
            }
            else {
                this.kerberos.S("USETCP=False");
            }
            if (this.settings.O()) {
                this.kerberos.S("KDCOptions=0x40000000");
            }
            // The encryption type list is fixed here and is not read from settings; the summary
            // text repeats the same list.
            this.kerberos.S("KerberosEncryptionTypes=aes256-cts-hmac-sha1-96,aes128-cts-hmac-sha1-96,rc4-hmac,des-cbc-md5");
            summary.Aq("Kerberos encryption types: aes256-cts-hmac-sha1-96,aes128-cts-hmac-sha1-96,rc4-hmac,des-cbc-md5");
            if (this.logger != null) {
                this.logger.yk(2, "[Kerberos]", summary.ToString());
            }
            // The count is written first, then the realm, host and port for each index from 0, so
            // the indices run from 0 to count-1.
            irealms = this.settings.xc();
            if (irealms != null && irealms.Mo() > 0) {
                this.kerberos.S("IntermediateTGSCount=" + irealms.Mo());
                for (int nIndex = 0; nIndex < irealms.Mo(); nIndex++) {
                    irealm = irealms.Iv(nIndex);
                    this.kerberos.S("IntermediateTGSRealms[" + nIndex + "]=" + irealm.s);
                    this.kerberos.S("IntermediateTGSKDCHosts[" + nIndex + "]=" + irealm.i);
                    this.kerberos.S("IntermediateTGSKDCPorts[" + nIndex + "]=" + irealm.d);
                    if (this.logger != null) {
                        this.logger.Cb(3, "[Kerberos Log] ", "Config intermediate realm {0}, Host: {1}:{2}.", new string[] { irealm.s, irealm.i, Ho.LU(irealm.d) });
                    }
                }
            }
        }

        private void Log(string message, int logLevel) {
            if (this.logger != null) {
                this.logger.yk(logLevel, "[Kerberos]", message);
            }
        }

        /// <summary>
        /// Tries KDC hosts until one attempt succeeds. Only the exception from the last failed
        /// attempt is kept.
        /// </summary>
        private byte[] Authenticate() {
            System.Collections.Generic.IList<string> userKdcList, serviceKdcList;
            System.Exception exception;
            bool bMatch;
            byte[] byteBuf;
            bim<string> enumerator;
            // The extra strings go in after Configure, so they are written after every setting it
            // made.
            if (this.extraSettings != null && this.extraSettings.Mo() > 0) {
                enumerator = this.extraSettings.B();
                try {
                    while (enumerator.MoveNext()) {
                        this.kerberos.S(enumerator.Current);
                    }
                }
                finally {
                    if (enumerator != null) {
                        ((System.IDisposable)enumerator).Dispose();
                    }
                }
            }

            // Both lists are logged at level 3 joined with ';' before any attempt, which helps
            // when a later failure has to be traced.
            userKdcList = this.settings.xH();
            serviceKdcList = this.settings.xE();
            if (this.logger != null) {
                this.logger.Cb(3, "[Kerberos Log] ", "User's KDC List: {0}.", new string[] { Ho.fL(";", userKdcList) });
                this.logger.Cb(3, "[Kerberos Log] ", "Service's KDC List: {0}.", new string[] { Ho.fL(";", serviceKdcList) });
            }
            exception = null;
            // When Ho.Lv holds for the user realm and the service realm, each user KDC is also
            // used as the service KDC, so one list is walked.
            if (Ho.Lv(this.settings.l(), this.settings.d())) {
                foreach (string userKdc in userKdcList) {
                    exception = this.TryAuthenticate(userKdc, userKdc);
                    if (exception == null) {
                        break;
                    }
                }
            }
            else {
                // Otherwise every user KDC is tried against every service KDC in order, and the
                // first success stops both loops. For example, user [a,b] and service [x,y] are
                // tried as a/x, a/y, b/x, b/y.
                foreach (string userKdc in userKdcList) {
                    bMatch = false;
                    foreach (string serviceKdc in serviceKdcList) {
                        exception = this.TryAuthenticate(userKdc, serviceKdc);
                        if (exception == null) {
                            bMatch = true;
                            break;
                        }
                    }
                    if (bMatch) {
                        break;
                    }
                }
            }

            // If both KDC lists are empty, no attempt runs, exception stays null, and control goes
            // straight on to kerberos.d().
            if (exception != null) {
                throw new gT("CoreException", "Kerberos authentication failed.", exception);
            }
            // The returned bytes come only from kerberos.d() after the successful attempt.
            byteBuf = this.kerberos.d();
            return byteBuf;
        }

        /// <summary>
        /// Returns null on success or the last exception on failure. It never throws for an
        /// authentication error, which lets Authenticate move on to the next KDC pair.
        /// </summary>
        private System.Exception TryAuthenticate(string userKdcString, string serviceKdcString) {
            this.SetUserRealmKdc(userKdcString);
            this.SetServiceRealmKdc(serviceKdcString);
            int nRetryTimes;
            System.Exception retException;
            string exToString;
            int iNativeErrorCode;
            // Allows at most two calls to kerberos.N(): the first try and one retry that may use a
            // different transport.
            nRetryTimes = 2;
            retException = null;
            while (nRetryTimes > 0) {
                try {
                    nRetryTimes--;
                    this.kerberos.N();
                    // Success clears any exception from the first try, so an earlier failure does
                    // not count as the result.
                    retException = null;
                    break;
                }
                catch (System.Exception exNew) {
                    retException = exNew;
                    if (this.logger != null) {
                        this.logger.yk(3, "[Kerberos Log] ", "Received Exception: " + Ho.Gf(exNew));
                    }
                    // Only VQN exceptions change the transport; any other exception just uses up a
                    // try with the same settings.
                    if (exNew is VQN) {
                        exToString = Ho.Gf(exNew);
                        iNativeErrorCode = ((VQN)exNew).V();
                        // The test uses the configured settings.K() and not the current USETCP
                        // value. A TCP setup falls back to UDP for the retry unless the native
                        // code is 952. A UDP setup switches to TCP only when the text names one of
                        // the too-big errors.
                        if (this.settings.K()) {
                            if (iNativeErrorCode != 952) {
                                this.kerberos.S("USETCP=False");
                            }
                        }
                        else if (Ho.F(exToString, "KRB_ERR_REP_TOO_BIG", true) || Ho.F(exToString, "KRB_ERR_RESPONSE_TOO_BIG", true)) {
                            this.kerberos.S("USETCP=True");
                        }
                    }
                }
            }
            return retException;
        }

        /// <summary>
        /// Splits "host:port" with Ho.eN on ':'. Only a split into exactly two parts takes a port,
        /// taken from Ho.E with 88 as its second argument. Anything else keeps the whole string as
        /// the host with port 88. For example "k1:750" gives host k1 and port 750, and "k1" gives
        /// port 88.
        /// </summary>
        private void SetUserRealmKdc(string userRealmKdcUrl) {
            int nPort;
            string[] strArray;
            nPort = 0;
            strArray = Ho.eN(userRealmKdcUrl, true, ":");
            if (strArray.Length == 2) {
                userRealmKdcUrl = strArray[0].Trim();
                nPort = Ho.E(strArray[1].Trim(), 88);
            }
            // A zero or negative port is replaced by 88.
            if (nPort <= 0) {
                nPort = 88;
            }
            this.kerberos.E(userRealmKdcUrl);
            this.kerberos.l(nPort);
            this.Log("Using KDC for User Realm " + this.settings.l() + ": " + userRealmKdcUrl, 2);
        }

        /// <summary>
        /// Parses the host and port the same way as SetUserRealmKdc, but writes them as TGSKDCHost
        /// and TGSKDCPort strings instead of through E and l.
        /// </summary>
        private void SetServiceRealmKdc(string serviceRealmKdcUrl) {
            int nPort;
            string[] strArray;
            nPort = 0;
            strArray = Ho.eN(serviceRealmKdcUrl, true, ":");
            if (strArray.Length == 2) {
                serviceRealmKdcUrl = strArray[0].Trim();
                nPort = Ho.E(strArray[1].Trim(), 88);
            }
            if (nPort <= 0) {
                nPort = 88;
            }
            this.kerberos.S("TGSKDCHost=" + serviceRealmKdcUrl);
            this.kerberos.S("TGSKDCPort=" + nPort);
            this.Log("Using KDC for Service Realm " + this.settings.d() + ": " + serviceRealmKdcUrl, 2);
        }
    }


    /// <summary>
    /// Tree builder driven by events. keys holds pending entry keys, nodes holds the nodes still
    /// open, and finished top-level nodes go into roots under their names. Calls must be paired:
    /// every vb needs a matching jC, and every vh needs an earlier vk.
    /// </summary>
    internal sealed class joX : jTZ {
        private biy<string> keys;
        private biy<joQ> nodes;
        private byE<string, joQ> roots;

        public joX() {
            this.keys = new biy<string>();
            this.nodes = new biy<joQ>();
            this.roots = new byE<string, joQ>();
        }

        /// <summary>
        /// With a null name, the node takes its name from keys.B(), so a vk call must come before
        /// it.
        /// </summary>
        public void vb(string name) {
            string key;
            joQ node;
            if (name == null) {
                key = this.keys.B();
                node = new joQ(key);
                this.nodes.a(node);
            }
            else {
                node = new joQ(name);
                this.nodes.a(node);
            }
        }

        /// <summary>
        /// At depth 1 the node from nodes.B() is stored in roots under its own name, and a later
        /// root with the same name goes to roots.G under that name again. At any other depth the
        /// node from B() is attached to the node from nodes.J() as a child.
        /// </summary>
        public void jC() {
            int depth = this.nodes.F();
            joQ root, child, parent;
            if (depth == 1) {
                root = this.nodes.B();
                this.roots.G(root.B(), root);
            }
            else {
                child = this.nodes.B();
                parent = this.nodes.J();
                parent.K(child);
            }
        }

        public void vk(string key) {
            this.keys.a(key);
        }

        /// <summary>
        /// Pairs the key from keys.B() with value and adds the entry to the node from nodes.J(), so
        /// a node must be open.
        /// </summary>
        public void vh(string value) {
            string key = this.keys.B();
            joQ node = this.nodes.J();
            node.P(key, value);
        }

        /// <summary>
        /// A null name returns null without touching roots.
        /// </summary>
        public joQ G(string name) {
            joQ node;
            if (name != null) {
                node = this.roots.c(name);
            }
            else {
                node = null;
            }
            return node;
        }
    }

    /// <summary>
    /// Named tree node holding a list of key/value entries and a list of child nodes. Both lists
    /// keep duplicates in the order they were added.
    /// </summary>
    internal sealed class joQ {
        private string name;
        private uDo<joE> entries;
        private uDo<joQ> children;

        public joQ(string name) {
            this.name = name;
            this.entries = new uDo<joE>();
            this.children = new uDo<joQ>();
        }

        public string B() {
            string result;
            result = this.name;
            return result;
        }

        public uDo<joQ> m() {
            uDo<joQ> result;
            result = this.children;
            return result;
        }

        public uDo<joE> Y() {
            uDo<joE> result;
            result = this.entries;
            return result;
        }

        public bool V() {
            bool hasChildren;
            if (this.children.Mo() > 0) {
                hasChildren = true;
            } else {
                hasChildren = false;
            }
            return hasChildren;
        }

        public void P(string key, string value) {
            this.entries.Add(new joE(key, value));
        }

        public void K(joQ child) {
            this.children.Add(child);
        }

        /// <summary>
        /// A null key adds nothing. With a null nodeName, only this node's own entries are
        /// searched. Otherwise only the descendants are searched, never this node's own entries.
        /// Matches are appended to results, which the caller owns.
        /// </summary>
        public void J(string nodeName, string key, uDo<string> results) {
            if (key != null) {
                if (nodeName == null) {
                    joQ.CollectValues(this.entries, key, results);
                }
                else if (this.V()) {
                    joQ.CollectFromChildren(this.children, nodeName, key, results);
                }
            }
        }

        /// <summary>
        /// Searches depth first in child order. A node whose name matches gives only its own
        /// entries, and its children are not searched. A node that does not match is searched
        /// further when it has children. Names are compared with string.Equals, which is
        /// case-sensitive.
        /// </summary>
        private static void CollectFromChildren(uDo<joQ> nodes, string nodeName, string key, uDo<string> results) {
            joQ node = null;
            for (int i = 0; i < nodes.Mo(); i++) {
                node = nodes.Iv(i);
                if (node.B().Equals(nodeName)) {
                    joQ.CollectValues(node.Y(), key, results);
                }
                else if (node.V()) {
                    joQ.CollectFromChildren(node.m(), nodeName, key, results);
                }
            }
        }

        /// <summary>
        /// Appends every entry whose key equals key, case-sensitively, so duplicate keys give
        /// several values in list order.
        /// </summary>
        private static void CollectValues(uDo<joE> entries, string key, uDo<string> results) {
            joE entry = null;
            for (int i = 0; i < entries.Mo(); i++) {
                entry = entries.Iv(i);
                if (entry.m().Equals(key)) {
                    results.Add(entry.P());
                }
            }
        }
    }

    /// <summary>
    /// Immutable key/value pair stored in a joQ node.
    /// </summary>
    internal sealed class joE {
        private string key;
        private string value;

        public joE(string key, string value) {
            this.key = key;
            this.value = value;
        }

        public string m() {
            string result;
            result = this.key;
            return result;
        }

        public string P() {
            string result;
            result = this.value;
            return result;
        }
    }

    /// <summary>
    /// Picks a credentials cache file for a principal. It walks the binary entries of each
    /// candidate file and stops at the first file whose entries name that principal.
    /// </summary>
    internal sealed class joN {
        /// <summary>
        /// Returns cachePath itself when it passes the Ho.B and Ho.O checks. Otherwise it scans
        /// every name from Ho.U(cachePath, "*") and returns the first file that holds the
        /// principal, or null when none does.
        /// </summary>
        public static string c(string cachePath, string principal) {
            string[] files;
            string found, file, result;
            // "DIR::" is tested before "DIR:" because both share a start. The value passed to
            // biA.H is the length of the marker that matched, 5 or 4.
            if (Ho.K(cachePath, "DIR::", true)) {
                cachePath = biA.H(cachePath, 5);
            }
            else if (Ho.K(cachePath, "DIR:", true)) {
                cachePath = biA.H(cachePath, 4);
            }
            if (!Ho.B(cachePath) && Ho.O(cachePath)) {
                result = cachePath;
            }
            else {
                files = Ho.U(cachePath, "*");
                found = null;
                for (int p = 0; p < files.Length; p++) {
                    file = files[p];
                    if (joN.ContainsPrincipal(principal, file)) {
                        found = file;
                        break;
                    }
                }
                result = found;
            }
            return result;
        }

        /// <summary>
        /// Only files whose first TI value is 1284 are walked; any other value returns false
        /// without further reads. The reads below must follow the file's field order exactly, or
        /// every later entry is read out of step.
        /// </summary>
        private static bool ContainsPrincipal(string principal, string file) {
            bool found = false;
            jfV reader = new jfV(Ho.w((boA)new biQ(file)));
            int version = reader.TI();
            int headerLength;
            int tagLength;
            joi server;
            if (version == 1284) {
                headerLength = reader.TI();
                if (headerLength >= 0) {
                    // Each header tag reduces the remaining length by 4 plus its own length. For
                    // example, a header length of 12 with one 8-byte tag ends after one pass.
                    while (headerLength > 0) {
                        reader.TI();
                        tagLength = reader.TI();
                        reader.fx(tagLength);
                        headerLength -= 4 + tagLength;
                    }
                    // One joi.l read comes before the entry loop and its result is not kept.
                    joi.l(reader);
                    // Each entry starts with two joi.l reads, and only the second one's E field is
                    // compared with principal through Ho.Lt. On a match the loop stops before the
                    // rest of that entry is read.
                    while (reader.Tg()) {
                        joi.l(reader);
                        server = joi.l(reader);
                        if (Ho.Lt(server.E, principal)) {
                            found = true;
                            break;
                        }
                        joN.SkipKey(reader);
                        joN.SkipTimes(reader);
                        joN.SkipIsSessionKey(reader);
                        joN.SkipFlags(reader);
                        joN.SkipAddresses(reader);
                        joN.SkipAuthData(reader);
                        joN.SkipData(reader);
                        joN.SkipData(reader);
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Two fixed 2-unit reads, then a length from TI and that many units through fW.
        /// </summary>
        private static void SkipKey(jfV reader) {
            reader.fW(2);
            reader.fW(2);
            int keyLength = reader.TI();
            reader.fW(keyLength);
        }

        private static void SkipTimes(jfV reader) {
            reader.fW(16);
        }

        private static void SkipIsSessionKey(jfV reader) {
            reader.fW(1);
        }

        private static void SkipFlags(jfV reader) {
            reader.fW(4);
        }

        /// <summary>
        /// Reads a count from TM, then one address per count, each a TI value followed by a
        /// length-prefixed block.
        /// </summary>
        private static void SkipAddresses(jfV reader) {
            int count;
            count = reader.TM();
            for (int i = 0; i < count; i++) {
                joN.SkipAddress(reader);
            }
        }

        private static void SkipAddress(jfV reader) {
            reader.TI();
            joN.SkipData(reader);
        }

        /// <summary>
        /// Same layout as the addresses: a count from TM, then per entry a TI value and a
        /// length-prefixed block.
        /// </summary>
        private static void SkipAuthData(jfV reader) {
            int count;
            count = reader.TM();
            for (int i = 0; i < count; i++) {
                joN.SkipAuthDataEntry(reader);
            }
        }

        private static void SkipAuthDataEntry(jfV reader) {
            reader.TI();
            joN.SkipData(reader);
        }

        /// <summary>
        /// Reads a TM length, then passes exactly that many units from fx to Ho.Ga.
        /// </summary>
        public static string a(jfV reader) {
            int length;
            string result;
            length = reader.TM();
            result = Ho.Ga(reader.fx(length));
            return result;
        }

        /// <summary>
        /// A length-prefixed block: the TM length decides how far fW moves.
        /// </summary>
        private static void SkipData(jfV reader) {
            int length;
            length = reader.TM();
            reader.fW(length);
        }
    }
    internal abstract class joZ : yp {
        protected internal TTableSchema L;
        protected internal uLQ T;
        /// <summary>
        /// Column metadata built once in the constructor; its order follows the schema's column
        /// order.
        /// </summary>
        protected internal uEL[] t;
        protected internal int dtw;
        protected internal int I;
        protected internal int p;

        protected internal TRowSet G = null;
        protected internal Ef dtx;
        protected internal jpm C;
        protected internal TOperationHandle s;
        protected internal object dua = new object();
        /// <summary>
        /// Lowercased column name to index map, built the first time c() is called.
        /// </summary>
        protected internal biV H;
        protected internal LH dty;
        /// <summary>
        /// When true, BuildColumns strips the qualifier from schema columns that are not found
        /// among the query's own column names.
        /// </summary>
        protected internal bool Y;
        protected internal jpb dtz;

        /// <summary>
        /// Wraps one fixed rowset; dtz stays null, so bo() stops at the end of this page.
        /// </summary>
        protected internal joZ(TTableSchema schema, TRowSet rowSet, jpf nameMap, kH connectionProps) {
            this.L = schema;
            this.G = rowSet;

            // The row count comes from P, which reads column vectors first and rows otherwise.
            this.I = P(this.G);

            if (connectionProps != null)
                this.dty = connectionProps.hs();

            if (connectionProps != null)
                this.Y = connectionProps.xB();

            t = BuildColumns(T, this.L, nameMap);

            this.p = this.L.a().Count;
            this.dtw = -1;
            this.dtx = Ef.c(connectionProps);

            if (connectionProps != null)
                this.dtx.P(connectionProps.yn((uEg)109, true));
        }

        protected internal joZ(uLQ query, TTableSchema schema, TOperationHandle operationHandle, jpm client, int pageSize, int maxPreFetchRows, jpf nameMap, kH connectionProps) {
            this.L = schema;
            this.T = query;
            this.C = client;
            this.s = operationHandle;

            if (connectionProps != null)
                this.dty = connectionProps.hs();

            if (connectionProps != null)
                this.Y = connectionProps.xB();

            t = BuildColumns(T, this.L, nameMap);

            this.p = this.L.a().Count;
            this.dtw = -1;

            this.dtx = Ef.c(connectionProps);

            if (connectionProps != null)
                this.dtx.P(connectionProps.yn((uEg)109, true));

            // When either HTTP test-file property is set, prefetching is limited to one row.
            if (!Ho.LO(connectionProps.be("HTTPTestFile")) || !Ho.LO(connectionProps.be("GenerateHTTPTestFile"))) {
                maxPreFetchRows = 1;
            }
            this.dtz = new jpb(pageSize, maxPreFetchRows, connectionProps, client);
            this.dtz.P(this.s);
        }

        /// <summary>
        /// Moves back one row only inside the current page. From row 0 or before the first row it
        /// returns false without moving.
        /// </summary>
        public bool bT() {
            bool moved;
            if (this.dtw > 0) {
                this.dtw--;
                moved = true;
            } else {
                moved = false;
            }
            return moved;
        }

        /// <summary>
        /// Advances within the page while possible. Otherwise it fetches the next page and loops to
        /// step onto its first row. For example, with I=3, calls move dtw from -1 to 0, 1 and 2;
        /// the fourth call fetches a page of 5, resets dtw to -1 and lands on 0. A null or empty
        /// page ends the loop and returns false.
        /// </summary>
        public virtual bool bo() {
            bool bRetVal = false;
            TRowSet rowSet;
            while (true) {
                if (this.dtw < (this.I - 1)) {
                    this.dtw++;
                    bRetVal = true;
                    break;
                }
                if (this.dtz == null) {
                    break;
                }
                rowSet = this.dtz.G(this.s);
                if (rowSet == null || joZ.P(rowSet) == 0) {
                    break;
                }
                this.G = rowSet;
                this.I = joZ.P(this.G);
                this.dtw = -1;
            }
            return bRetVal;
        }

        /// <summary>
        /// Positions only within the current page; an index outside 0..I-1 leaves dtw unchanged and
        /// returns false.
        /// </summary>
        public bool bk(int rowIndex) {
            bool bRetVal;
            if ((rowIndex > -1) && (rowIndex < this.I)) {
                this.dtw = rowIndex;
                bRetVal = true;
            } else {
                bRetVal = false;
            }
            return bRetVal;
        }

        /// <summary>
        /// Clears the schema's column list and the current page. dtz.O is called only when there is
        /// a client, C.jx() holds and an operation handle exists.
        /// </summary>
        public void bv() {
            this.L.a().Clear();
            this.dtw = -1;
            if (this.G != null) {
                this.G = null;
            }
            if ((this.C != null) && this.C.jx() && (this.s != null)) {
                this.dtz.O(this.s);
            }
        }

        public uQi[] bj() {
            uQi[] columns = this.t;
            return columns;
        }

        /// <summary>
        /// -99 tells CD to use the column's own type, which d() then resolves.
        /// </summary>
        public object bh(int columnIndex) {
            object value = this.CD(columnIndex, -99);
            return value;
        }

        public int bD() {
            int columnCount = this.p;
            return columnCount;
        }

        /// <summary>
        /// Returns -1 when there is at least one column and 0 when there are none.
        /// </summary>
        public int bp() {
            int result = this.t.Length > 0 ? -1 : 0;
            return result;
        }

        public void bn(Er listener) {
        }

        /// <summary>
        /// Lookup ignores case because both the stored names and the asked name are lowercased.
        /// When names repeat, the first column wins. An unknown name or a null column array gives
        /// -1.
        /// </summary>
        public int c(string columnName) {
            int nCol;
            if (this.t != null) {
                if (this.H == null) {
                    this.H = new biV();
                    for (int i = 0; i < this.t.Length; i++) {
                        uEL col = this.t[i];
                        string colName = col.H().ToLower();
                        if (!this.H.ContainsKey(colName)) {
                            this.H.V(colName, i);
                        }
                    }
                }

                if (this.H.ContainsKey(columnName.ToLower())) {
                    nCol = (int)this.H.c(columnName.ToLower());
                } else {
                    nCol = -1;
                }
            } else {
                nCol = -1;
            }
            return nCol;
        }

        /// <summary>
        /// -99 is the marker for "use the type from metadata"; any other value is used as given.
        /// </summary>
        protected internal int d(int dataType, int columnIndex) {
            int result;
            if (dataType != -99) {
                result = dataType;
            } else {
                result = this.t[columnIndex].V();
            }
            return result;
        }

        public abstract object CD(int columnIndex, int dataType);

        /// <summary>
        /// Null values and types not listed are returned unchanged. Type 16 goes through xb on the
        /// object itself, and every other listed type is passed to dtx.K as a string with the same
        /// type code.
        /// </summary>
        protected internal object K(object value, int dataType) {
            if (value != null) {
                switch (dataType) {
                case 16:
                    value = this.dtx.xb(value);
                    break;
                case 11:
                    value = this.dtx.K(value.ToString(), 11, 0);
                    break;
                case 12:
                    value = this.dtx.K(value.ToString(), 12, 0);
                    break;
                case 3:
                    value = this.dtx.K(value.ToString(), 3, 0);
                    break;
                case 1:
                    value = this.dtx.K(value.ToString(), 1, 0);
                    break;
                case 5:
                    value = this.dtx.K(value.ToString(), 5, 0);
                    break;
                case 7:
                    value = this.dtx.K(value.ToString(), 7, 0);
                    break;
                case 8:
                    value = this.dtx.K(value.ToString(), 8, 0);
                    break;
                case 15:
                    value = this.dtx.K(value.ToString(), 15, 0);
                    break;
                case 10:
                    value = this.dtx.K(value.ToString(), 10, 0);
                    break;
                case 17:
                    value = this.dtx.K(value.ToString(), 17, 0);
                    break;
                case 6:
                    value = this.dtx.K(value.ToString(), 6, 0);
                    break;
                case 2:
                    value = this.dtx.K(value.ToString(), 2, 0);
                    break;
                }
            }
            return value;
        }

        /// <summary>
        /// Each schema column gets one uEL, in schema order. The qualifier is stripped only when Y
        /// is set, a parsed query exists, and the column's lowercased name is missing from the
        /// query's named non-uki columns.
        /// </summary>
        private uEL[] BuildColumns(uLQ query, TTableSchema schema, jpf nameMap) {
            uDo<uEL> columns = new uDo<uEL>();
            biV dictionaryTree = null;
            uwT<uwE> queryColumns;
            int i;
            uDo<TColumnDesc> colList;
            TColumnDesc col;
            if (this.Y && query != null && query.U() != null) {
                dictionaryTree = new biV();
                queryColumns = query.U().Mz();
                for (i = 0; i < queryColumns.K(); i++) {
                    if (!(queryColumns.H(i) is uki) && queryColumns.H(i).N() != null) {
                        dictionaryTree.V(queryColumns.H(i).N().ToLower(), queryColumns.H(i));
                    }
                }
            }

            colList = (uDo<TColumnDesc>)schema.a();
            for (i = 0; i < colList.Mo(); i++) {
                col = colList.Iv(i);
                if (dictionaryTree == null) {
                    columns.Add(CreateColumn(i, false, col, query, nameMap));
                } else {
                    if (dictionaryTree.ContainsKey(col.Y().ToLower())) {
                        columns.Add(CreateColumn(i, false, col, query, nameMap));
                    } else {
                        columns.Add(CreateColumn(i, true, col, query, nameMap));
                    }
                }
            }

            return columns.U();
        }

        /// <summary>
        /// Keeps the text after the first '.', so "a.b.c" becomes "b.c"; text without a dot is
        /// returned unchanged.
        /// </summary>
        private string StripQualifier(string hiddenStr) {
            string columnDesc;
            if (hiddenStr.Contains(".")) {
                columnDesc = hiddenStr.Substring(hiddenStr.IndexOf(".") + 1);
            } else {
                columnDesc = hiddenStr;
            }
            return columnDesc;
        }

        /// <summary>
        /// Builds one column's metadata. The name comes from the schema, mapped through nameMap
        /// when one is given. The type is 16 unless the schema has exactly one primitive type
        /// entry.
        /// </summary>
        private uEL CreateColumn(int index, bool stripQualifier, TColumnDesc desc, uLQ query, jpf nameMap) {
            string catalogName = null;
            string schemaName = null;
            string tableName = null;
            string tableAlias = null;
            string columnDesc;
            int dataType;
            string displayTypeName = null;
            object charlen = null, decimaldigits = null;
            uDo<TTypeEntry> lstTypeEntry;
            TTypeEntry te;
            TPrimitiveTypeEntry tpe;
            TTypeQualifiers tqs;
            System.Collections.Generic.IDictionary<string, TTypeQualifierValue> dict;
            uwT<uwE> columns;
            uwE col;
            ukf tableDesc;
            int ndotIndex;
            biC keys;
            string key, columnName;
            uwg typeInfo;
            uDo<string> columnAttributes;
            int columnSize, decimalDigits, radix;
            uEL column;

            if (nameMap != null) {
                columnDesc = nameMap.r(desc.Y());
            } else {
                columnDesc = desc.Y();
            }

            dataType = 16;
            lstTypeEntry = (uDo<TTypeEntry>)desc.w().H();
            if (lstTypeEntry.Mo() == 1) {
                te = lstTypeEntry.Iv(0);
                if (te.__isset.primitiveEntry) {
                    tpe = te.H();
                    dataType = jpp.V(tpe.V());
                    displayTypeName = jpp.H(tpe.V());
                    tqs = tpe.r();
                    if (tqs != null) {
                        dict = tqs.a();
                        // For type 7, precision and scale fill charlen and decimaldigits; for
                        // other types only characterMaximumLength is taken.
                        foreach (System.Collections.Generic.KeyValuePair<string, TTypeQualifierValue> entry in dict) {
                            if (dataType == 7) {
                                if (Ho.Lt(entry.Key, "precision")) {
                                    charlen = entry.Value;
                                }
                                if (Ho.Lt(entry.Key, "scale")) {
                                    decimaldigits = entry.Value;
                                }
                            } else {
                                if (Ho.Lt(entry.Key, "characterMaximumLength")) {
                                    charlen = entry.Value;
                                }
                            }
                        }
                    }
                }
            }
            if (query != null && query.U() != null) {
                columns = query.U().Mz();
                col = null;
                tableDesc = null;
                // The query column is matched by position, so schema and query must list columns
                // in the same order. A column without its own table falls back to query.U().MR().
                if (index < columns.K()) {
                    col = query.U().Mz().H(index);
                    if (!(col is uki)) {
                        tableDesc = col.Lx();
                        if (col.Lx() == null) {
                            tableDesc = query.U().MR();
                        }
                    }
                }
                if (tableDesc != null) {
                    catalogName = tableDesc.t();
                    schemaName = tableDesc.H();
                    if (nameMap != null) {
                        tableName = nameMap.m(tableDesc.Y());
                        tableAlias = nameMap.m(tableDesc.a());
                    } else {
                        tableName = tableDesc.Y();
                        tableAlias = tableDesc.a();
                    }
                } else {
                    // Without a table description, the table name is the text before the first
                    // '.', when that dot is not at position 0.
                    ndotIndex = columnDesc.IndexOf('.');
                    if (ndotIndex > 0) {
                        tableName = biA.B(columnDesc, 0, ndotIndex);
                        tableAlias = tableName;
                    }
                }
                // For a missing or uki query column, the table prefix is removed from the name.
                // With nameMap, the first key that starts the name followed by '.' is used.
                // Without it, tableName is used: "t1.id" with tableName "t1" becomes "id".
                if (col == null || col is uki) {
                    if (nameMap != null) {
                        keys = nameMap.u.O();
                        while (keys.fR()) {
                            key = (string)keys.fp();
                            if (columnDesc.ToLower().StartsWith(key.ToLower() + ".")) {
                                columnDesc = biA.H(columnDesc, key.Length + 1);
                                tableName = nameMap.m(key);
                                tableAlias = nameMap.m(key);
                                break;
                            }
                        }
                    } else {
                        if (tableName != null && columnDesc.ToLower().StartsWith(tableName.ToLower() + ".")) {
                            columnDesc = biA.H(columnDesc, tableName.Length + 1);
                        }
                    }
                }
            }
            if (stripQualifier) {
                columnDesc = this.StripQualifier(columnDesc);
            }
            columnName = desc.X();

            // With dty, size and digits come from GetTypeInfo using the schema qualifiers, and any
            // failure is rethrown as gT "RSBException". Without dty, the type alone decides them
            // through LA.
            if (dty != null) {
                typeInfo = null;
                try {
                    if (charlen != null && charlen is TTypeQualifierValue) {
                        charlen = ((TTypeQualifierValue)charlen).jC();
                    }
                    if (decimaldigits != null && decimaldigits is TTypeQualifierValue) {
                        decimaldigits = ((TTypeQualifierValue)decimaldigits).jC();
                    }
                    typeInfo = this.GetTypeInfo(dataType, charlen, decimaldigits);
                }
                catch (System.Exception ex) {
                    throw new gT("RSBException", ex.Message);
                }

                columnAttributes = null;
                // A display type name is attached only when present, as the pair "displayDataType"
                // and the name.
                if (!Ho.LO(displayTypeName)) {
                    columnAttributes = new uDo<string>();
                    columnAttributes.K(0, "displayDataType");
                    columnAttributes.K(1, displayTypeName);
                }

                column = new uEL(index, catalogName, schemaName, tableName, tableAlias, columnDesc, columnDesc,
                                            dataType, 0,
                                            typeInfo.h,
                                            typeInfo.e,
                                            typeInfo.f,
                                            false, false, false, true, false, false, false, columnName, null, columnAttributes);
            } else {
                columnSize = LA.r(dataType);
                decimalDigits = LA.G(dataType, columnSize);
                radix = LA.O(dataType);
                column = new uEL(index, catalogName, schemaName, tableName, tableAlias, columnDesc, columnDesc, dataType, 0, columnSize, decimalDigits, radix, false, false, false, true, false, false, false, columnName, null, null);
            }

            return column;

        }

        /// <summary>
        /// Tests one bit, with the low bit of each byte first. For example, bit 10 checks byte 1
        /// against mask 0x4. Bits past the end of the array count as false.
        /// </summary>
        protected internal static bool r(int bit, byte[] nulls) {
            int nulllen = nulls.Length * 8;
            bool bRetVal;
            if (bit < nulllen) {
                if ((nulls[bit / 8] & joZ.bitMasks[bit % 8]) != 0) {
                    bRetVal = true;
                } else {
                    bRetVal = false;
                }
            }
            else {
                bRetVal = false;
            }

            return bRetVal;
        }
        /// <summary>
        /// Counts rows from the first column's filled vector when columns exist, otherwise from the
        /// row list. For example, a string column of 4 values gives 4. A first column with no known
        /// vector set gives 0.
        /// </summary>
        protected internal static int P(TRowSet rows) {
            int rowCount;
            if (rows.B() == null || rows.B().Count <= 0) {
                rowCount = rows.d() == null ? 0 : rows.d().Count;
            } else {
                TColumn column = rows.B()[0];
                if (column.__isset.stringVal) {
                    rowCount = column.N().t().Count;
                } else if (column.__isset.binaryVal) {
                    rowCount = column.c().S().Count;
                } else if (column.__isset.boolVal) {
                    rowCount = column.G().J().Count;
                } else if (column.__isset.byteVal) {
                    rowCount = column.J().P().Count;
                } else if (column.__isset.doubleVal) {
                    rowCount = column.O().P().Count;
                } else if (column.__isset.i16Val) {
                    rowCount = column.Y().N().Count;
                } else if (column.__isset.i32Val) {
                    rowCount = column.V().G().Count;
                } else if (column.__isset.i64Val) {
                    rowCount = column.i().N().Count;
                } else {
                    rowCount = 0;
                }
            }
            return rowCount;
        }

        /// <summary>
        /// Chooses which of length and scale reach dty.d for each type. Types 3 and 5 and every
        /// unlisted type get neither.
        /// </summary>
        private uwg GetTypeInfo(int dataType, object length, object scale) {
            uwg cal = null;
            uwg tmpCal1;
            switch (dataType) {
            case 2:
            case 8:
            case 10:
            case 11:
            case 12:
            case 15:
                cal = this.dty.d(dataType, null, length, null);
                break;
            case 7:
                cal = this.dty.d(dataType, null, length, scale);
                break;
            case 6:
                cal = this.dty.d(dataType, null, null, scale);
                break;
            case 1:
            case 16:
                cal = this.dty.d(dataType, length, null, null);
                break;
            case 3:
            case 5:
                cal = this.dty.d(dataType, null, null, null);
                break;
            default:
                cal = this.dty.d(dataType, null, null, null);
                break;
            }
            tmpCal1 = cal;
            return tmpCal1;
        }

        /// <summary>
        /// One mask per bit position inside a byte, indexed by bit % 8 in r.
        /// </summary>
        private static sbyte[] bitMasks = new sbyte[] {
      unchecked((sbyte)(0x1)),
      unchecked((sbyte)(0x2)),
      unchecked((sbyte)(0x4)),
      unchecked((sbyte)(0x8)),
      unchecked((sbyte)(0x10)),
      unchecked((sbyte)(0x20)),
      unchecked((sbyte)(0x40)),
      unchecked((sbyte)(0x80))
    };
    }
}
