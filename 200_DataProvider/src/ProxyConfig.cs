using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Security.Authentication;
using DataProvider;
namespace DataProvider {
    /// <summary>
    /// This represents a FirewallInfo object for ODBC.
    /// </summary>
    internal sealed class ProxyConfig : BaseComponent {
        private const int Basic = 0;
        private const int Digest = 1;
        private const int Proprietary = 2;
        private const int None = 3;
        private const int Ntlm = 4;
        private const int Negotiate = 5;
        private const int Automatic = 6;

        public string authorizationValue = "";

        private string password = "";

        private int port = 80;

        private string host = "";

        private int flags = 0;

        private string userName = "";

        private int authScheme = 0;

        private string realm = "";

        private bool useDefaultCredentials = false;

        private bool enabled = true;

        /// <summary>
        /// Creates a new FirewallInfo object.
        /// </summary>
        public ProxyConfig() {
        }

        /// <summary>
        /// Creates a new FirewallInfo object.
        /// </summary>
        /// <param name="fwHost"> Host Name </param><param name="fwPort"> Port Number </param>
        public ProxyConfig(string fwHost, int fwPort)
            : this(fwHost, fwPort, "", "", 0, false) {
        }

        /// <summary>
        /// Creates a new FirewallInfo object.
        /// </summary>
        /// <param name="fwHost"> Host Name </param><param name="fwPort"> Port Number </param><param name="fwUser"> User Name </param><param name="fwPassword"> User Password </param><param name="fwProtocol"> Protocol Type </param>
        public ProxyConfig(string fwHost, int fwPort, string fwUser, string fwPassword, int fwProtocol, bool fwEncode) {
            // SetUserName is called after SetPassword. By then both values are present, and
            // UpdateAuthorization can build a Basic value from both.
            this.SetHost(fwHost);
            this.SetPassword(fwPassword);
            this.SetPort(fwPort);
            this.SetFlags(fwProtocol);
            this.SetUserName(fwUser);
            this.SetUseDefaultCredentials(fwEncode);
        }

        /// <summary>
        /// Gets the authentication type used by the client.
        /// </summary>
        public string IsEnabled() {
            string schemeName = GetSchemeName(authScheme);
            return schemeName;
        }

        /// <summary>
        /// Gets the authentication type used by the client.
        /// </summary>
        public int GetText() {
            int scheme = authScheme;
            return scheme;
        }

        /// <summary>
        /// Returns the authentication header string that should be sent to the server.
        /// </summary>
        public string GetPath() {
            string value = this.authorizationValue;
            return value;
        }

        /// <summary>
        /// Returns the password that has been set for the firewall.
        /// </summary>
        public string GetIsDirectory() {
            string fwPassword = password;
            return fwPassword;
        }

        /// <summary>
        /// Returns the port number for the firewall.
        /// </summary>
        public int GetPort() {
            int fwPort = port;
            return fwPort;
        }

        /// <summary>
        /// Returns the hostname of the firewall.
        /// </summary>
        public string GetHost() {
            string fwHost = this.host;
            return fwHost;
        }

        /// <summary>
        /// Gets the protocol type that will be used for connecting to the FireWall.
        /// </summary>
        public int GetFlags() {
            int fwProtocol = flags;
            return fwProtocol;
        }

        public int GetEffectiveFlags(bool defaultifunspecified) {
            int effective;
            // A flags value of 0 means unspecified. When the caller allows it, 0 is treated as 3.
            if (flags == 0 && defaultifunspecified) {
                effective = 3;
            } else {
                effective = flags;
            }
            return effective;
        }

        /// <summary>
        /// Returns the username being used for the firewall.
        /// </summary>
        public string GetUserName() {
            string username = userName;
            return username;
        }

        public bool GetUseDefaultCredentials() {
            bool value = useDefaultCredentials;
            return value;
        }

        /// <summary>
        /// Sets the authentication type to be used by the client.
        /// </summary>
        public void SetAuthScheme(int authType) {
            // Changing the scheme drops any prepared authorization value. Choosing None also
            // clears the credentials.
            if (authScheme != authType) {
                this.authorizationValue = "";
                if (authType == None) {
                    userName = password = "";
                }
            }
            authScheme = authType;
        }

        /// <summary>
        /// Sets the authentication header that should be sent to the server.
        /// </summary>
        public void SetAuthorizationValue(string authHeader) {
            this.authorizationValue = authHeader == null ? "" : authHeader;
            // An explicit header value forces the Proprietary scheme, so UpdateAuthorization will
            // not overwrite it.
            authScheme = Proprietary;
        }

        /// <summary>
        /// Sets the password that should be used for the firewall.
        /// </summary>
        /// <param name="fwPassword"> Firewall Password </param>
        public void SetPassword(string fwPassword) {
            // Each credential change rebuilds the authorization value.
            password = StringHelper.C(fwPassword);
            this.UpdateAuthorization();
        }

        /// <summary>
        /// Sets the port number to be used for contacting the firewall.
        /// </summary>
        /// <param name="port"> Firewall Port </param>
        public void SetPort(int port) {
            this.port = port;
        }

        /// <summary>
        /// Sets the hostname of the firewall.
        /// </summary>
        /// <param name="host"> Firewall Host </param>
        public void SetHost(string host) {
            this.host = host != null ? host : "";
        }

        /// <summary>
        /// Sets the type of protocol to be used for the firewall.
        /// </summary>
        /// <param name="type"> Firewall Connection Type </param>
        public void SetFlags(int type) {
            flags = type;
        }

        /// <summary>
        /// Sets the username that should be used for the firewall.
        /// </summary>
        /// <param name="fwUser"> Firewall Username </param>
        public void SetUserName(string fwUser) {
            userName = StringHelper.C(fwUser);
            this.UpdateAuthorization();
        }

        public void SetEnabled(bool val) {
            enabled = val;
        }

        public void SetRealm(string val) {
            realm = val;
        }

        public string GetRealm() {
            string value = realm;
            return value;
        }

        public void SetUseDefaultCredentials(bool val) {
            useDefaultCredentials = val;
        }

        /// <summary>
        /// Gets the string description of an authentication type.
        /// </summary>
        /// <param name="type"> The authentication type (integer value). </param>
        /// <returns> The name of the authentication type.</returns>
        public static string GetSchemeName(int type) {
            string name;
            switch (type) {
            case Basic:
                name = "Basic";
                break;
            case Digest:
                name = "Digest";
                break;
            case Proprietary:
                name = "Proprietary";
                break;
            case None:
                name = "None";
                break;
            case Ntlm:
                name = "NTLM";
                break;
            case Negotiate:
                name = "Negotiate";
                break;
            case Automatic:
                name = "Automatic";
                break;
            default:
                name = "";
                break;
            }
            return name;
        }

        /// <summary>
        /// Returns a proxy setting from the local machine's settings (if it exists).
        /// </summary>
        /// <param name="setting"> The Key name for the proxy server </param>
        /// <returns>The value (or an empty string if it does not exist).</returns>
        /// <exception cref ="ArchiveException"> </exception>
        public static string GetPolicyValue(string setting, TextBuilder builder) {
            string fwServer;

            // WinHTTP is queried only when the platform check passes. Otherwise the result is
            // always empty.
            if (ByteConstants.W()) {
                fwServer = WinHttpProxyResolver.ResolveProxy(setting, builder);
            } else {
                fwServer = "";
            }

            return fwServer;
        }

        /// <summary>
        /// Returns true if current user is configured to use a proxy server.
        /// <param name="throwIOEx"> If an exception can be thrown </param>
        /// <returns> Indicates if caller is configured to use a proxy server </returns>
        /// <exception cref ="ArchiveException"> </exception>
        /// </summary>
        public static bool IsProxyEnabled(bool throwIOEx) {
            bool proxy;
            try {
                // Only the exact string "1" counts as enabled. A missing value falls to the catch
                // and reads as disabled, unless the caller asked for exceptions.
                proxy = RegistryReader.ReadUserRegistryValue("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyEnable").Equals("1");
            } catch (Exception se) {
                // key not found ignore exception
                if (throwIOEx) {
                    throw new ArchiveException(0, ArchiveException.A(se));
                }
                proxy = false;
            }
            return proxy;
        }

        /// <summary>
        /// Gets the proxy address (server:port) as a string.  If not applicable, returns empty string.
        ///  <param name="throwIOEx"> If an exception can be thrown </param>
        /// <returns> Address as a string.  Empty string if not in use. </returns>
        /// <exception cref ="ArchiveException"> </exception>
        /// </summary>
        public static string GetProxyServer(bool throwIOEx) {
            string proxyServer;
            try {
                proxyServer = RegistryReader.ReadUserRegistryValue("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyServer");
            } catch (Exception se) {
                // key not found ignore exception
                if (throwIOEx) {
                    throw new ArchiveException(0, ArchiveException.A(se));
                }
                proxyServer = "";
            }
            return proxyServer;
        }

        /// <summary>
        /// Determines if the the current host can bypass the use of the proxy (LAN).
        /// </summary>
        /// <param name="remoteHost"> Remote Host </param>
        /// <param name="remotePort"> Remote Port</param>
        /// <param name="protocol"> Connection Protocol (https/http) </param>
        /// <returns> True if no proxy required, otherwise false. </returns>
        public static bool IsBypassed(string remoteHost, int remotePort, string protocol) {
            try {
                string proxyOverride = RegistryReader.ReadUserRegistryValue("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyOverride");
                return MatchesBypassList(proxyOverride, remoteHost, remotePort, protocol);
            } catch (Exception) // if no proxy override exception is likely -- return false
            {
                return false;
            }
        }

        /// <summary>
        /// Determines if the the current host can bypass the use of the proxy (LAN).
        /// </summary>
        /// <param name="proxyOverride"> Patterns for Bypass </param>
        /// <param name="remoteHost"> Remote Host </param>
        /// <param name="remotePort"> Remote Port</param>
        /// <param name="protocol"> Connection Protocol (https/http) </param>
        /// <returns> True if no proxy required, otherwise false. </returns>
        public static bool MatchesBypassList(string proxyOverride, string remoteHost, int remotePort, string protocol) {
            try {
                if (proxyOverride == null || proxyOverride.Trim().Length == 0) {
                    return false;
                }
                // Windows stores bypass entries separated by semicolons. Entries are trimmed and
                // lowercased so that matching ignores case.
                string[] overrides = proxyOverride.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < overrides.Length; ++i) {
                    overrides[i] = overrides[i].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
                }
                if (overrides.Length == 0) {
                    return false;
                }
                if (protocol != null && protocol.Trim().Length > 0) {
                    protocol = protocol.Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
                    if (!protocol.EndsWith("://", StringComparison.Ordinal)) {
                        protocol += "://";
                    }
                    for (int i = 0; i < overrides.Length; ++i) {
                        if (overrides[i].Equals(protocol)) {
                            return true;
                        }
                    }
                }
                if (remotePort > 0) {
                    for (int i = 0; i < overrides.Length; ++i) {
                        // A bare port number in the list bypasses every host on that port.
                        if (overrides[i].Equals("" + remotePort)) {
                            return true;
                        }
                    }
                }
                if (remoteHost != null && remoteHost.Trim().Length > 0) {
                    remoteHost = remoteHost.Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
                    for (int i = 0; i < overrides.Length; ++i) {
                        if (overrides[i].ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals(remoteHost)) {
                            return true;
                        }
                        // Each "*" can match any run of characters, including none. For example,
                        // "*.corp.local" matches "a.corp.local": the stars are dropped, the next
                        // literal is found in the host, and matching goes on from there.
                        if (overrides[i].Contains("*")) {
                            bool wildcardMatch = false;
                            string host = remoteHost;
                            string overrid = overrides[i];
                            while (host.Length > 0 && overrid.Length > 0) {
                                if (overrid == "*") {
                                    wildcardMatch = true;
                                    break;
                                }
                                if (overrid[0] == '*') {
                                    while (overrid.Length > 0 && overrid[0] == '*') {
                                        overrid = StringHelper.ss(overrid, 1);
                                    }
                                    if (overrid.Length == 0) {
                                        wildcardMatch = true;
                                        break;
                                    }
                                    int endInd = overrid.IndexOf("*", StringComparison.Ordinal);
                                    string check = endInd < 0 ? overrid : StringHelper.yN(overrid, 0, endInd);
                                    // The first occurrence of the literal is taken with no
                                    // backtracking. A later occurrence that would have matched can
                                    // therefore be missed.
                                    int z = host.IndexOf(check, StringComparison.Ordinal);
                                    if (z < 0) {
                                        break;
                                    }
                                    host = StringHelper.ss(host, z);
                                    continue;
                                }
                                int j = overrid.IndexOf("*", StringComparison.Ordinal);
                                if (j < 0) {
                                    // Once no "*" is left, the rest of the pattern must equal the
                                    // rest of the host exactly.
                                    wildcardMatch = overrid.Equals(host);
                                    break;
                                }
                                if (StringHelper.yN(host, 0, j).Equals(StringHelper.yN(overrid, 0, j))) {
                                    host = StringHelper.ss(host, j);
                                    overrid = StringHelper.ss(overrid, j);
                                    continue;
                                }
                                break;
                            }
                            if (wildcardMatch) {
                                return true;
                            }
                        }
                    }
                }
                return false;
            } catch (Exception) {
                return false;
            }
        }

        private void UpdateAuthorization() {
            // An empty user name or password clears the value. Without a user name no header is
            // built; a user name with an empty password still gives Basic "user:".
            if (userName.Length == 0 || password.Length == 0) {
                this.authorizationValue = "";
                if (userName.Length == 0) {
                    return;
                }
            }
            switch (authScheme) {
            case Basic:
                // Basic auth sends "Basic " plus base64 of "user:password". For example, "u" and
                // "p" give "Basic dTpw".
                this.authorizationValue = "Basic " + StringHelper.m(1, userName + ":" + password);
                break;
            case Digest:
                break;
            case Proprietary:
                break;
            case None:
                break;
            case Ntlm:
                break;
            }
        }

        public override object Clone()
        {
           // The clone is shallow. The strings are immutable, so a copy shares nothing that can
           // change.
           object c = MemberwiseClone();
           return c;
        }
    }
}
