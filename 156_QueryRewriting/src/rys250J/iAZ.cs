/*
 * Builds and configures a client object, held in eay, from a keyed option set, then opens it
 * against one of several server endpoints. h first tries to reuse a client found in the
 * connection's cache under a key built by q, and creates a new one through iSg.T only when none is
 * usable. It then passes a series of "Name=value" strings to eay.W and fills an iLU settings
 * object, calling r, b and F along the way, and ends by taking exactly one endpoint branch. The
 * callbacks af, Zt, at, uC and Df let the client report back; the last three forward to virtual
 * hooks meant for subclasses.
 */
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using System;
using EvdeFen.ODBC;

namespace rys250J {
    class iAZ : iAc, iAm, inc {
        /// <summary>
        /// Connection taken from the "connection" option at the start of h; r, GetCachedClient and
        /// the cache key all read from it, so it must be assigned before they run.
        /// </summary>
        protected internal nm eaz;
        /// <summary>
        /// Logger object from eaz.wp(); Zt writes to it only when it is non-null.
        /// </summary>
        protected internal dQ eba;
        /// <summary>
        /// Copies per-connection values from eaz and optional overrides from options into fields;
        /// entries that fail the !tQ.nd check leave the field defaults in place, e.g. Q stays
        /// "UTF-8" and ebb stays "_".
        /// </summary>
        protected internal void r(iej options) {
            eba = eaz.wp();
            // u comes from eaz.eB() and later gates the logging strings in h and the Zt callback,
            // so r has to run before both.
            u = eaz.eB();
            string separator;

            if (!tQ.nd(options.RC("charset"))) {
                this.Q = options.RC("charset");
            }

            if (!tQ.nd(options.RC("WhitespaceToNull"))) {
                H = tQ.ES(options.RC("WhitespaceToNull"), false);
            }

            // The assignment inside the test reads BAPINameSeparator once and reuses that value
            // for ebb.
            if (!tQ.nd(separator = options.RC("BAPINameSeparator"))) {
                ebb = separator;
            }
        }

        /// <summary>
        /// Returns the configured client only after a successful endpoint branch; a missing
        /// endpoint, an invalid ConnectionType or a failing Su call throws instead.
        /// </summary>
        protected internal inA h(iej options, iSY clientType, object owner) {
            eaz = (nm)options.Ro("connection");
            // Clears the error flag that af sets, so S reflects only callbacks raised during this
            // setup.
            S = false;
            string transactionId = options.RC("transaction_id");
            // Requires a non-null connection, because GetCachedClient calls ea on it without a
            // check.
            eay = GetCachedClient(eaz);

            // A new client is created when there is no cached one, when iSg.j rejects the cached
            // client for clientType, or when its Tj call returns false; otherwise the cached
            // client is kept.
            if (eay == null || !iSg.j(clientType, eay) || !eay.Tj()) {
                try {
                    eay = iSg.T(clientType, owner);
                    eay.Za(false);
                    eay.T(this);
                    // Only a newly created client is given the transaction id; the reuse branch
                    // does not pass it.
                    if (!tQ.nd(transactionId))
                        eay.s(transactionId);
                } catch (Exception ex) {
                    // Any exception from the creation steps is handed to eo.Bd together with a riW
                    // message, and the result is thrown.
                    throw eo.Bd(ex, new riW("Failed to create client instance"));
                }
            } else {
                // The reuse branch repeats the same two calls that a newly created client
                // receives.
                eay.Za(false);
                eay.T(this);
            }

            // r runs only now because it reads eaz and sets u, which the logging block right after
            // depends on.
            r(options);
            bool logSapData = tQ.ES(options.RC("LogSapData"), true);

            // With u at 3 this sends LogPerformanceData, LogRawData, LogStructureParse and
            // LogLevel=3; at the default u of 1, LogRawData is left out and LogLevel=1 is sent.
            if (logSapData) {
                eay.W("LogPerformanceData=true");

                if (u > 2)
                    eay.W("LogRawData=True");

                eay.W("LogStructureParse=True");
                eay.W("LogLevel=" + u);
            }

            bool keepAlive = tQ.ES(options.RC(""), true);

            if (keepAlive) {
                eay.W("KeepAlive=True");
            }

            string recordFile = options.RC("RecordToFile");

            if (!tQ.nd(recordFile)) {
                eay.W("RecordToFile=\"" + recordFile + "\"");
            }

            // Case-insensitive: "Little" gives IntType=0, "BIG" gives IntType=1, and any other
            // value sends nothing.
            if (!tQ.nd(options.RC("EndianType"))) {
                if (options.RC("EndianType").ToLower().Equals("little")) {
                    eay.W("IntType=" + 0);
                } else if (options.RC("EndianType").ToLower().Equals("big")) {
                    eay.W("IntType=" + 1);
                }
            }

            // The settings object is handed to eay before it is filled; every later setter call on
            // it happens after that hand-off.
            iLU settings = new iLU();
            eay.l(settings);

            if (!tQ.nd(options.RC("Language"))) {
                settings.V(options.RC("Language"));
            }

            // Starts true; only CLASSIC clears it, and UseUnicodeRFC can then override it either
            // way, with the current value as the fallback given to ES. Example: CLASSIC with no
            // UseUnicodeRFC ends false and sends NonUnicodeMode=True.
            bool useUnicode = true;

            if (!tQ.nd(options.RC("ConnectionType"))) {
                // ToUpper makes the match case-insensitive, so "Classic_Unicode" selects 2; an
                // unrecognised value throws.
                string connectionType = options.RC("ConnectionType").ToUpper();

                if (connectionType.Equals("NETWEAVER")) {
                    settings.Th(0);
                } else if (connectionType.Equals("CLASSIC")) {
                    settings.Th(1);
                    useUnicode = false;
                } else if (connectionType.Equals("CLASSIC_UNICODE")) {
                    settings.Th(2);
                } else if (connectionType.Equals("SOAP")) {
                    settings.Th(3);
                } else if (connectionType.Equals("JCO")) {
                    settings.Th(4);
                } else {
                    throw iSW.j("The connection type {0} is invalid. Valid values are Netweaver, Classic, Classic_Unicode, Soap, or Jco", new object[] { options.RC("ConnectionType") });
                }
            }

            if (!tQ.nd(options.RC("timeout"))) {
                eay.W(tQ.P(options, "timeout", "sapops"));
            }

            if (!tQ.nd(options.RC("UseUnicodeRFC"))) {
                useUnicode = tQ.ES(options.RC("UseUnicodeRFC"), useUnicode);
            }

            if (!useUnicode) {
                eay.W("NonUnicodeMode=True");
            }

            // Firewall strings are sent before proxy strings, and both before the internalconfig
            // entries.
            b(options);
            F(options);

            // Each internalconfig entry, at indexes 0 up to the count from ot().pn minus one, is
            // passed to eay.W unchanged after all the named settings.
            if (options.RB("internalconfig") > 0) {
                int configCount = options.ot().pn("internalconfig");

                for (int i = 0; i < configCount; i++) {
                    eay.W(options.tm("internalconfig", i));
                }
            }

            settings.j(options.RC("Client"));

            // Certificate and user/password are exclusive: when X509Certificate is set, User and
            // Password are never read.
            if (!tQ.nd(options.RC("X509Certificate"))) {
                eay.W("X509Cert=" + options.RC("X509Certificate"));
            } else {
                settings.h(options.RC("User"));
                settings.U(options.RC("Password"));
            }

            // SystemNumber goes through tQ.Ev with 0 as the fallback.
            settings.TU(tQ.Ev(options.RC("SystemNumber"), 0));

            if (!tQ.nd(options.RC("GatewayHost"))) {
                settings.s(options.RC("GatewayHost"));
            }

            if (!tQ.nd(options.RC("GatewayService"))) {
                settings.A(options.RC("GatewayService"));
            }

            bool sncMode = false;

            if (!tQ.nd(options.RC("SNCMode"))) {
                sncMode = tQ.ES(options.RC("SNCMode"), false);
            }

            // bool.ToString gives "True", so this sends SncMode="True"; the other SNC entries are
            // sent only when set and only inside this branch.
            if (sncMode) {
                eay.W("SncMode=\"" + sncMode + "\"");

                if (!tQ.nd(options.RC("SNCName"))) {
                    eay.W("SncName=\"" + options.RC("SNCName") + "\"");
                }

                if (!tQ.nd(options.RC("SNCQOP"))) {
                    eay.W("SncQop=\"" + options.RC("SNCQOP") + "\"");
                }

                if (!tQ.nd(options.RC("SNCPartnerName"))) {
                    eay.W("SncPartnerName=\"" + options.RC("SNCPartnerName") + "\"");
                }

                if (!tQ.nd(options.RC("SNCLibPath"))) {
                    eay.W("SncLibPath=\"" + options.RC("SNCLibPath") + "\"");
                }

                string sncSso = options.RC("");

                if (!tQ.nd(sncSso)) {
                    eay.W("SncSSO=\"" + sncSso + "\"");
                }
            }

            // Endpoint precedence is RFCUrl, then Host, then MessageServer, then Destination, and
            // only the first present one is used. The RFCUrl branch forces Th(3) over any
            // ConnectionType choice and does not call Su.
            if (!tQ.nd(options.RC("RFCUrl"))) {
                settings.l(options.RC("RFCUrl"));
                settings.Th(3);
            } else if (!tQ.nd(options.RC("Host"))) {
                settings.G(options.RC("Host"));
                // Missing SAPEdition and CloudServerPort fall back to "onPremise" and "443"
                // through tQ.Ec.
                eay.W("SAPEdition=\"" + tQ.Ec(options.RC("SAPEdition"), "onPremise") + "\"");
                eay.W("CloudServerPort=\"" + tQ.Ec(options.RC("CloudServerPort"), "443") + "\"");

                try {
                    eay.Su();
                } catch (Exception ex) {
                    // Any Su failure becomes an Fe carrying the text from tQ.Px; a message
                    // containing the IntType hint is replaced by one that points to the EndianType
                    // property.
                    string message = tQ.Px(ex);

                    if (message.Contains("please set the IntType config manually")) {
                        message = "Unable to determine the EndianType for the server. Please set the EndianType connection property manaully.";
                    }

                    throw new Fe(message);
                }
            } else if (!tQ.nd(options.RC("MessageServer"))) {
                // Message-server values are sent in quotes; SystemId and Group are optional.
                eay.W("MessageServer=\"" + options.RC("MessageServer") + "\"");

                if (!tQ.nd(options.RC("MessageServerService"))) {
                    eay.W("MessageServerService=\"" + options.RC("MessageServerService") + "\"");
                }

                string systemId = options.RC("SystemId");

                if (!tQ.nd(systemId)) {
                    eay.W("SystemID=\"" + systemId + "\"");
                }

                string group = options.RC("Group");

                if (!tQ.nd(group)) {
                    eay.W("Group=\"" + group + "\"");
                }

                try {
                    eay.Su();
                } catch (Exception ex) {
                    string message = tQ.Px(ex);

                    if (message.Contains("please set the IntType config manually")) {
                        message = "Unable to determine the EndianType for the server. Please set the EndianType connection property manaully.";
                    }

                    throw new Fe(message);
                }
            } else if (!tQ.nd(options.RC("Destination"))) {
                // Destination goes into the settings object rather than through eay.W, then Su
                // runs with the same error mapping.
                settings.e(options.RC("Destination"));

                try {
                    eay.Su();
                } catch (Exception ex) {
                    string message = tQ.Px(ex);

                    if (message.Contains("please set the IntType config manually")) {
                        message = "Unable to determine the EndianType for the server. Please set the EndianType connection property manaully.";
                    }

                    throw new Fe(message);
                }
            } else {
                throw iSW.j("The Host, MessageServer, or RFCURL must be specified.", new object[0]);
            }

            inA client = eay;
            return client;
        }

        /// <summary>
        /// Shortcut that builds the client with clientType 0 and this instance as owner.
        /// </summary>
        protected internal inA y(iej options) {
            inA client = h(options, 0, this);
            return client;
        }

        /// <summary>
        /// proxy_auto takes priority: when it is true, only the two auto-detect strings are sent
        /// and the proxy_server branch is skipped.
        /// </summary>
        protected internal void F(iej options) {
            bool autoDetect = tQ.ES(options.RC("proxy_auto"), false);

            if (autoDetect) {
                eay.W("RaiseProxyReadErrors=false");
                eay.W("ProxyAutoDetect=True");
            } else {
                if (!tQ.nd(options.RC("proxy_server"))) {
                    string authScheme = options.RC("");

                    if (!tQ.nd(authScheme)) {
                        // Scheme names match case-insensitively: basic 0, digest 1, none 3, ntlm
                        // 4; any other name sends no scheme.
                        if (authScheme.ToLower().Equals("basic")) {
                            eay.W("ProxyAuthScheme=" + 0);
                        } else if (authScheme.ToLower().Equals("digest")) {
                            eay.W("ProxyAuthScheme=" + 1);
                        } else if (authScheme.ToLower().Equals("none")) {
                            eay.W("ProxyAuthScheme=" + 3);
                        } else if (authScheme.ToLower().Equals("ntlm")) {
                            eay.W("ProxyAuthScheme=" + 4);
                        }
                    }

                    // ProxyPort is sent whenever proxy_server is set, whatever proxy_port holds.
                    eay.W("ProxyServer=" + options.RC("proxy_server"));
                    eay.W("ProxyPort=" + options.RC("proxy_port"));

                    if (!tQ.nd(options.RC("proxy_user"))) {
                        eay.W("ProxyUser=proxy_user");
                        eay.W("ProxyPassword=proxy_password");
                    }

                    if (!tQ.nd(options.RC("proxy_authtoken"))) {
                        eay.W("ProxyAuthorization=proxy_authtoken");
                    }
                }
            }
        }

        /// <summary>
        /// Firewall strings are sent only when firewall_server is set; firewall_type maps none 0,
        /// tunnel 1, socks4 2 and socks5 3, case-insensitively, and other types send no
        /// FirewallType.
        /// </summary>
        protected internal void b(iej options) {
            if (!tQ.nd(options.RC("firewall_server"))) {
                string firewallType = options.RC("firewall_type");

                if (!tQ.nd(firewallType)) {
                    if (firewallType.ToLower().Equals("none")) {
                        eay.W("FirewallType=" + 0);
                    } else if (firewallType.ToLower().Equals("tunnel")) {
                        eay.W("FirewallType=" + 1);
                    } else if (firewallType.ToLower().Equals("socks4")) {
                        eay.W("FirewallType=" + 2);
                    } else if (firewallType.ToLower().Equals("socks5")) {
                        eay.W("FirewallType=" + 3);
                    }
                }

                // Host and port are sent even when firewall_type is absent or unrecognised.
                eay.W("FirewallHost=" + options.RC("firewall_server"));
                eay.W("FirewallPort=" + options.RC("firewall_port"));

                if (!tQ.nd(options.RC("firewall_user"))) {
                    eay.W("FirewallUser=firewall_user");
                    eay.W("FirewallPassword=firewall_password");
                }
            }
        }

        /// <summary>
        /// Callback that records an error: S becomes true, f takes the code and B the description,
        /// until the next h call clears S.
        /// </summary>
        public void af(int code, string description) {
            S = true;
            f = code;
            B = description;
        }

        /// <summary>
        /// Logs only when a logger exists and u is at least 2, so the default u of 1 drops these
        /// messages.
        /// </summary>
        public void Zt(string message) {
            if (eba != null && u >= 2)
                eba.nn(2, VF.TI, message, new object[0]);
        }

        /// <summary>
        /// at, uC and Df forward to the virtual hooks aa, EC and um, dropping the count argument;
        /// the hooks do nothing here, so the data is ignored unless a subclass overrides them.
        /// </summary>
        public void at(string name, byte[] data) {
            aa(name, data);
        }

        /// <summary>
        /// Empty handlers: calls to nJ and ZB have no effect in this class.
        /// </summary>
        public void nJ(byte[] data, string first, string second, string third, bool[] flags) {
        }

        public void ZB(string message) {
        }

        public void uC(string name, int index, int count, byte[] data) {
            EC(name, index, data);
        }

        public void Df(string name, string field, int index, int count, byte[] data) {
            um(name, field, index, data);
        }

        protected internal virtual void um(string name, string field, int index, byte[] data) {
        }

        protected internal virtual void EC(string name, int index, byte[] data) {
        }

        protected internal virtual void aa(string name, byte[] data) {
        }

        /// <summary>
        /// Cache key: iSn.H alone for a null connection, otherwise iSn.H, an underscore and
        /// connection.en().
        /// </summary>
        protected internal string q(nm connection) {
            string key;

            if (connection != null) {
                key = iSn.H + "_" + connection.en();
            } else {
                key = iSn.H;
            }

            return key;
        }

        /// <summary>
        /// True only when the connection, its ea cache and an entry under q's key all exist; a null
        /// connection gives false.
        /// </summary>
        protected internal bool d(nm connection) {
            bool result;

            if (connection != null) {
                ZU cache = connection.ea();
                string key = q(connection);

                if (cache != null && cache.Cv(key) != null) {
                    result = true;
                } else {
                    result = false;
                }
            } else {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Returns null when the cache is missing or holds nothing under the key; a found entry is
        /// cast to iSL and its q result is returned as the client.
        /// </summary>
        private inA GetCachedClient(nm connection) {
            ZU cache = connection.ea();
            iSL entry = null;

            if (cache != null) {
                entry = (iSL)cache.Cv(q(connection));
            }

            inA client;

            if (entry != null) {
                client = entry.q();
            } else {
                client = null;
            }

            return client;
        }

        /// <summary>
        /// Current client, assigned in h and used by every configuration helper, so b and F rely on
        /// h having assigned it first.
        /// </summary>
        protected internal inA eay = null;
        /// <summary>
        /// Error state written by af: S flags it, f holds the code and B the description.
        /// </summary>
        protected internal bool S = false;
        protected internal int f = 0;
        protected internal string B = "";
        /// <summary>
        /// Log level, 1 until r reads eaz.eB(); 2 or more enables Zt logging and anything above 2
        /// adds LogRawData.
        /// </summary>
        protected internal int u = 1;
        /// <summary>
        /// Defaults kept when r finds no matching option: charset "UTF-8", whitespace flag false,
        /// separator "_".
        /// </summary>
        protected internal string Q = "UTF-8";
        protected internal bool H = false;
        protected internal string ebb = "_";
    }
}
