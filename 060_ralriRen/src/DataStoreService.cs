/*
 * Configures, starts and stops an fdY server object from settings read through fdx, and records
 * whether it is running. ur passes the port, connection limit, hosts with their tags, users and
 * SSL choice to the server, then calls hr() and sets the flag. Any exception makes ur return
 * false, with a message box unless silent is set. OW calls J(-1) and q() and clears the flag,
 * discarding any failure. uZ always returns true; Ol returns the flag.
 */
using System;
using System.Windows.Forms;

namespace ralriRen {
    internal sealed class DataStoreService : fQg {
        private fdo server = new fdY();
        private bool isRunning = false;
        private static object syncRoot = new object();

        [System.Runtime.CompilerServices.SpecialName]
        public bool uZ() {
            return true;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public bool Ol() {
            return isRunning;
        }
        /// <summary>
        /// All settings are read before the server is touched; a failure partway through
        /// configuration leaves the earlier calls applied and isRunning unchanged.
        /// </summary>
        public bool ur(bool silent) {
            try {
                int port = fdx.B();
                int maxConnections = fdx.J();
                string[] hosts = fdx.i();
                bool requireSsl = fdx.P();
                fCB trustedCert = fdx.q();

                server.c(port);
                server.v(maxConnections);
                // A null host list skips the loop; for each host, fdx.g returns its value plus
                // tags, and each tag is added with server.x(host, tag).
                if ((hosts != null)) {
                    foreach (string host in hosts) {
                        string[] hostTags;
                        string hostValue = fdx.g(host, out hostTags);
                        server.n(host, hostValue);
                        foreach (string tag in hostTags) {
                            server.x(host, tag);
                        }
                    }
                }
                fdn[] allowedUsers = fdx.d();
                if ((allowedUsers != null)) {
                    foreach (fdn user in allowedUsers) {
                        server.q(user.e(), user.g());
                    }
                }
                // When SSL is required but no certificate is set, neither P nor the
                // "RequireSSL=false" option reaches the server.
                if ((requireSsl)) {
                    if ((trustedCert != null)) {
                        string thumbprint = trustedCert.Ds();
                        string serialNumber = BoE.n(trustedCert.w());
                        string issuer = trustedCert.k();
                        server.P(1, serialNumber, issuer, thumbprint);
                    }
                }
                else {
                    server.x("RequireSSL=false");
                }
                server.x("EnableGrant=true");
                server.J(20);

                server.hr();
                isRunning = true;
                return true;
            }
            catch (Exception exception) {
                // The message box has its own try so that a failure while showing it still lets
                // the method return false.
                try {
                    if ((!silent)) {
                        MessageBox.Show(exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                catch {
                }
                return false;
            }
        }
        public void OW() {
            try {
                // isRunning is cleared only when both J and q return normally; an exception leaves
                // it true and is discarded.
                if ((server != null)) {
                    server.J(-1);
                    server.q();
                    isRunning = false;
                }
            }
            catch {
            }
        }
    }
}
