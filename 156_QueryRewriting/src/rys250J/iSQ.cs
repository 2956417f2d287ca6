/*
 * Builds and configures a fresh iAh client, held in H, from a keyed option set and opens it
 * against one server endpoint. X drives the whole setup: it stores the options in ebd, creates a
 * new iAh on every call without any cache lookup, passes "Name=value" strings to H.W and fills an
 * iLU settings object. Along the way it calls U for firewall strings and j for proxy strings, then
 * picks the endpoint. The callback av records errors, Zo forwards log messages, and l turns an iAh
 * type constant into a display name.
 */
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using System;
using EvdeFen.ODBC;

namespace rys250J {
    class iSQ : iAc, iAn, inc {
        /// <summary>
        /// Logger from connection.wp(); both the logging strings in X and Zo require it to be
        /// non-null.
        /// </summary>
        protected internal dQ h;
        /// <summary>
        /// Returns normally only after a successful endpoint branch; a missing endpoint, an invalid
        /// ConnectionType or a failing Su call throws.
        /// </summary>
        protected internal void X(iej options) {
            ebd = options;
            // Clears the error flag that av sets, so it reflects only callbacks raised after this
            // point.
            ebc = false;
            // A new iAh is built on each call, with this as its first constructor argument,
            // replacing any previous H.
            H = new iAh(this, new object());
            H.SK();
            // n keeps the connectionId for Zo, which passes it to VF.u.xt when logging.
            n = options.RC("connectionId");

            bool logSapData = tQ.ES(options.RC("LogSapData"), true);

            nm connection = (nm)options.Ro("connection");
            h = connection.wp();
            this.Q = connection.eB();

            // Logging strings need both a logger and LogSapData; with Q at 3 this adds LogRawData
            // and LogProcess on top of LogPerformanceData, while LogStructureParse below depends
            // on LogSapData alone.
            if (h != null && logSapData) {
                H.W("LogPerformanceData=true");

                if (this.Q > 2) {
                    H.W("LogRawData=True");
                    H.W("LogProcess=True");
                }
            }

            // The connection's own Charset value is passed to H.j here, before any option is
            // examined.
            string charset = connection.tL("Charset");
            H.j(charset);

            if (logSapData)
                H.W("LogStructureParse=True");

            // The timeout string built by tQ.P is passed through the inA view of H.
            if (!tQ.nd(options.RC("timeout"))) {
                ((inA)H).W(tQ.P(options, "timeout", "sapops"));
            }

            if (!tQ.nd(options.RC("charset"))) {
                charset = options.RC("charset");
            }

            // Case-insensitive: "little" gives IntType=0, "big" gives IntType=1, and other values
            // send nothing.
            if (!tQ.nd(options.RC("EndianType"))) {
                if (options.RC("EndianType").ToLower().Equals("little")) {
                    H.W("IntType=" + 0);
                } else if (options.RC("EndianType").ToLower().Equals("big")) {
                    H.W("IntType=" + 1);
                }
            }

            iLU settings = new iLU();
            H.l(settings);

            if (!tQ.nd(options.RC("Language"))) {
                settings.V(options.RC("Language"));
            }

            // Starts true; CLASSIC clears it, then UseUnicodeRFC can override it with the current
            // value as fallback, so CLASSIC without UseUnicodeRFC sends NonUnicodeMode=True.
            bool useUnicode = true;

            if (!tQ.nd(options.RC("ConnectionType"))) {
                // Matching is case-insensitive through ToUpper; values other than the five names
                // throw.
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

            if (!tQ.nd(options.RC("UseUnicodeRFC"))) {
                useUnicode = tQ.ES(options.RC("UseUnicodeRFC"), useUnicode);
            }

            if (!useUnicode) {
                H.W("NonUnicodeMode=True");
            }

            // Firewall strings, then proxy strings, then RecordToFile, then each internalconfig
            // entry by index are passed to H.W in that order.
            U(options);
            this.j(options);
            string recordFile = options.RC("RecordToFile");

            if (!tQ.nd(recordFile)) {
                H.W("RecordToFile=\"" + recordFile + "\"");
            }

            if (options.RB("internalconfig") > 0) {
                int configCount = options.ot().pn("internalconfig");

                for (int i = 0; i < configCount; i++) {
                    H.W(options.tm("internalconfig", i));
                }
            }

            // Client is always passed to settings; X509Certificate, when set, replaces User and
            // Password, which are then not read.
            settings.j(options.RC("Client"));

            if (!tQ.nd(options.RC("X509Certificate"))) {
                H.W("X509Cert=" + options.RC("X509Certificate"));
            } else {
                settings.h(options.RC("User"));
                settings.U(options.RC("Password"));
            }

            // SystemNumber falls back to 0 through tQ.Ev.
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

            // bool.ToString yields "True", giving SncMode="True"; the optional SNC entries are
            // sent only inside this branch.
            if (sncMode) {
                H.W("SncMode=\"" + sncMode + "\"");

                if (!tQ.nd(options.RC("SNCName"))) {
                    H.W("SncName=\"" + options.RC("SNCName") + "\"");
                }

                if (!tQ.nd(options.RC("SNCQOP"))) {
                    H.W("SncQop=\"" + options.RC("SNCQOP") + "\"");
                }

                if (!tQ.nd(options.RC("SNCPartnerName"))) {
                    H.W("SncPartnerName=\"" + options.RC("SNCPartnerName") + "\"");
                }

                if (!tQ.nd(options.RC("SNCLibPath"))) {
                    H.W("SncLibPath=\"" + options.RC("SNCLibPath") + "\"");
                }

                string sncSso = options.RC("");

                if (!tQ.nd(sncSso)) {
                    H.W("SncSSO=\"" + sncSso + "\"");
                }
            }

            // The first present endpoint wins: RFCUrl, Host, MessageServer, Destination. RFCUrl
            // forces Th(3) and skips Su; the others call Su and turn any failure into an Fe,
            // replacing a message that carries the IntType hint with one that names EndianType.
            if (!tQ.nd(options.RC("RFCUrl"))) {
                settings.l(options.RC("RFCUrl"));
                settings.Th(3);
            } else if (!tQ.nd(options.RC("Host"))) {
                settings.G(options.RC("Host"));
                // Missing SAPEdition and CloudServerPort fall back to "onPremise" and "443".
                H.W("SAPEdition=\"" + tQ.Ec(options.RC("SAPEdition"), "onPremise") + "\"");
                H.W("CloudServerPort=\"" + tQ.Ec(options.RC("CloudServerPort"), "443") + "\"");

                try {
                    H.Su();
                } catch (Exception ex) {
                    string message = tQ.Px(ex);

                    if (message.Contains("please set the IntType config manually")) {
                        message = "Unable to determine the EndianType for the server. Please set the EndianType connection property manaully.";
                    }

                    throw new Fe(message);
                }
            } else if (!tQ.nd(options.RC("MessageServer"))) {
                // MessageServer is always sent in quotes; SystemId and Group are sent only when
                // present.
                H.W("MessageServer=\"" + options.RC("MessageServer") + "\"");

                if (!tQ.nd(options.RC("MessageServerService"))) {
                    H.W("MessageServerService=\"" + options.RC("MessageServerService") + "\"");
                }

                string systemId = options.RC("SystemId");

                if (!tQ.nd(systemId)) {
                    H.W("SystemID=\"" + systemId + "\"");
                }

                string group = options.RC("Group");

                if (!tQ.nd(group)) {
                    H.W("Group=\"" + group + "\"");
                }

                try {
                    H.Su();
                } catch (Exception ex) {
                    string message = tQ.Px(ex);

                    if (message.Contains("please set the IntType config manually")) {
                        message = "Unable to determine the EndianType for the server. Please set the EndianType connection property manaully.";
                    }

                    throw new Fe(message);
                }
            } else if (!tQ.nd(options.RC("Destination"))) {
                // Destination is set on the settings object rather than sent as a string.
                settings.e(options.RC("Destination"));

                try {
                    H.Su();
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
        }

        /// <summary>
        /// When proxy_auto is true, only the auto-detect pair is sent; otherwise proxy strings are
        /// sent only when proxy_server is set, with scheme names basic 0, digest 1, none 3 and ntlm
        /// 4 matched case-insensitively.
        /// </summary>
        protected internal void j(iej options) {
            bool autoDetect = tQ.ES(options.RC("proxy_auto"), false);

            if (autoDetect) {
                H.W("RaiseProxyReadErrors=false");
                H.W("ProxyAutoDetect=True");
            } else {
                if (!tQ.nd(options.RC("proxy_server"))) {
                    string authScheme = options.RC("");

                    if (!tQ.nd(authScheme)) {
                        if (authScheme.ToLower().Equals("basic")) {
                            H.W("ProxyAuthScheme=" + 0);
                        } else if (authScheme.ToLower().Equals("digest")) {
                            H.W("ProxyAuthScheme=" + 1);
                        } else if (authScheme.ToLower().Equals("none")) {
                            H.W("ProxyAuthScheme=" + 3);
                        } else if (authScheme.ToLower().Equals("ntlm")) {
                            H.W("ProxyAuthScheme=" + 4);
                        }
                    }

                    // Server and port are sent whenever proxy_server is set, even with an
                    // unrecognised or absent scheme.
                    H.W("ProxyServer=" + options.RC("proxy_server"));
                    H.W("ProxyPort=" + options.RC("proxy_port"));

                    if (!tQ.nd(options.RC("proxy_user"))) {
                        H.W("ProxyUser=proxy_user");
                        H.W("ProxyPassword=proxy_password");
                    }

                    if (!tQ.nd(options.RC("proxy_authtoken"))) {
                        H.W("ProxyAuthorization=proxy_authtoken");
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when firewall_server is set; firewall_type maps none 0, tunnel 1, socks4 2 and
        /// socks5 3, case-insensitively, and host and port are sent in every case.
        /// </summary>
        protected internal void U(iej options) {
            if (!tQ.nd(options.RC("firewall_server"))) {
                string firewallType = options.RC("firewall_type");

                if (!tQ.nd(firewallType)) {
                    if (firewallType.ToLower().Equals("none")) {
                        H.W("FirewallType=" + 0);
                    } else if (firewallType.ToLower().Equals("tunnel")) {
                        H.W("FirewallType=" + 1);
                    } else if (firewallType.ToLower().Equals("socks4")) {
                        H.W("FirewallType=" + 2);
                    } else if (firewallType.ToLower().Equals("socks5")) {
                        H.W("FirewallType=" + 3);
                    }
                }

                H.W("FirewallHost=" + options.RC("firewall_server"));
                H.W("FirewallPort=" + options.RC("firewall_port"));

                if (!tQ.nd(options.RC("firewall_user"))) {
                    H.W("FirewallUser=firewall_user");
                    H.W("FirewallPassword=firewall_password");
                }
            }
        }

        /// <summary>
        /// Compares type against the iAh constants in order and returns the first matching name,
        /// e.g. iAh.dzf gives "Date"; an unmatched value returns an empty string.
        /// </summary>
        protected internal string l(int type) {
            string name = "";

            if (type == iAh.dzh) {
                name = "Binary";
            } else if (type == iAh.d) {
                name = "Characters";
            } else if (type == iAh.dzf) {
                name = "Date";
            } else if (type == iAh.Q) {
                name = "DecF16";
            } else if (type == iAh.o) {
                name = "DecF34";
            } else if (type == iAh.dzj) {
                name = "Float";
            } else if (type == iAh.C) {
                name = "Int1";
            } else if (type == iAh.r) {
                name = "Int2";
            } else if (type == iAh.P) {
                name = "Integer";
            } else if (type == iAh.J) {
                name = "Null";
            } else if (type == iAh.U) {
                name = "Number";
            } else if (type == iAh.i) {
                name = "PackedDecimal";
            } else if (type == iAh.F) {
                name = "String";
            } else if (type == iAh.dzk) {
                name = "Structure";
            } else if (type == iAh.dzi) {
                name = "Table";
            } else if (type == iAh.dzg) {
                name = "Time";
            } else if (type == iAh.dzl) {
                name = "XMLData";
            } else if (type == iAh.dzm) {
                name = "XString";
            }

            string result = name;
            return result;
        }

        /// <summary>
        /// Error callback: sets ebc and stores the code in B and the description in f, the reverse
        /// of the field roles in iAZ.
        /// </summary>
        public void av(int code, string description) {
            ebc = true;
            B = code;
            f = description;
        }

        /// <summary>
        /// Logs only when a logger exists and Q is at least 2; with the default Q of 1, messages
        /// are dropped.
        /// </summary>
        public void Zo(string message) {
            if (h != null && this.Q >= 2)
                h.nn(2, VF.u.xt(n), message, new object[0]);
        }

        /// <summary>
        /// Empty handlers; calls to nJ and ZB have no effect here.
        /// </summary>
        public void nJ(byte[] data, string first, string second, string third, bool[] flags) {
        }

        public void ZB(string message) {
        }

        /// <summary>
        /// Client created in X and used by U and j, which X calls only after assigning it.
        /// </summary>
        protected internal iAh H = null;
        /// <summary>
        /// Error state from av: ebc flags it, B holds the code and f the description.
        /// </summary>
        protected internal bool ebc = false;
        protected internal int B = 0;
        protected internal string f = "";
        protected internal string n = "";
        /// <summary>
        /// Log level from connection.eB(); 2 or more enables Zo, and anything above 2 adds raw and
        /// process logging in X.
        /// </summary>
        protected internal int Q = 1;
        protected internal string D = "";
        /// <summary>
        /// Options passed to the most recent X call.
        /// </summary>
        protected internal iej ebd = null;
    }
}
