/*
 * Starts and stops a server through one IServerSetup instance. Start reads port, connection limit,
 * database names, SSL flag and certificate from ServerConfigReader, then pushes per-database
 * passwords and permissions, grant entries and SSL options into m_jobThread before calling nO.
 * m_isaved, which IsRunning reports, turns true only when Start finishes and false after Stop. Any
 * exception in Start makes it return false, with a message box unless passive is set, and Stop
 * swallows all errors.
 */
using System;

namespace OfxRequests
{
#pragma warning disable 1591
    internal sealed class ServerLauncher : LauncherBase
    {
        public bool CanConfigure() { return true; }

        public bool IsRunning() { return m_isaved; }

        public bool Start (bool passive)
        {
            try {
                // These five settings are read before any call on m_jobThread, so a failure here
                // throws before the setup is touched.
                int port = ServerConfigReader.P();
                int maxConnections = ServerConfigReader.e();
                string [] databaseNames = ServerConfigReader.s();
                bool trySSL = ServerConfigReader.l();
                CertificateInfo certificateForUpdate = ServerConfigReader.g();

                m_jobThread.R(port);
                m_jobThread.k(maxConnections);

                // A null name list skips this block; each name gets one v call with its password,
                // then one g call per permission string.
                if (databaseNames != null) {
                    foreach (string db_name in databaseNames) {
                        string db_password;
                        string [] db_perms;

                        db_password = ServerConfigReader.d(db_name, out db_perms);

                        m_jobThread.v(db_name, db_password);

                        foreach (string perm_string in db_perms) {
                            m_jobThread.g(db_name, perm_string);
                        }
                    }
                }

                GrantEntry [] db_users = ServerConfigReader.k();

                if (db_users != null) {
                    foreach (GrantEntry u in db_users) {
                        m_jobThread.I(u.B(), u.P());
                    }
                }

                // With SSL on but no certificate, neither H nor the RequireSSL option is sent.
                if (trySSL) {
                    if (certificateForUpdate != null) {
                        string serverCert;
                        string serverCertPass;
                        string serverCertFile;

                        serverCert = certificateForUpdate.CE();
                        serverCertPass = CertificateFormatter.tW(certificateForUpdate.P());
                        serverCertFile = certificateForUpdate.I();

                        m_jobThread.H(1, serverCertPass, serverCertFile, serverCert);
                    }
                }
                else {
                    m_jobThread.o("RequireSSL=false");
                }

                // Enable grant
                m_jobThread.o("EnableGrant=true");

                m_jobThread.u(20);

                m_jobThread.nO();

                // Set only after nO returns without throwing, so a failed start leaves IsRunning
                // false.
                m_isaved = true;

                return true;
            }
            catch (Exception e) {

                // The inner try keeps a failing message box from escaping; Start still returns
                // false.
                try {
                    if (!passive)
                        System.Windows.Forms.MessageBox.Show(e.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
                catch (Exception) {}

                return false;
            }

        }

        public void Stop ()
        {
            try {
                if (m_jobThread != null) {
                    m_jobThread.u(-1);
                    m_jobThread.A();
                    // Reset saved parameters.
                    m_isaved = false;
                }
            }
            catch {}
        }

        /// <summary>
        /// Created with the launcher and reused by every Start and Stop.
        /// </summary>
        private IServerSetup m_jobThread = new ServerSetup();
        private bool m_isaved = false;
    }
#pragma warning restore 1591
}
