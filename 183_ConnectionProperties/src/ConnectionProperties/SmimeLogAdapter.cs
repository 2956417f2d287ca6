/*
 * Passes S/MIME log messages, prefixed with "SMIME: ", to the session it was built with: an
 * OftpSession2 through ReportError or an OftpSession through NotifyStatus. Each constructor sets
 * exactly one of the two, and the two debug methods do nothing.
 */
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace ConnectionProperties {
    internal sealed class SmimeLogAdapter : IMimeContext {
        private OftpSession2 session2 = null;
        private OftpSession session = null;

        public SmimeLogAdapter(OftpSession2 j) {
            session2 = j;
            session = null;
        }

        public SmimeLogAdapter(OftpSession e) {
            session2 = null;
            this.session = e;
        }
        public void WriteLog(int i, string s) {
            if (session2 != null) {
                session2.ReportError(i, "SMIME: " + s);
            }
            if (session != null) {
                session.NotifyStatus(i, "SMIME: " + s);
            }
        }

        public void LogDebugText(string J, string s, string h, string o) {
        }

        public void LogDebugBytes(string J, string s, string h, byte[] o) {
        }
    }
}
