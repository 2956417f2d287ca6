/*
 * Authenticates and looks up names over LDAP through the ldap object, which reports outcomes back
 * through the callback methods on this class. Bind and Search reset a flag, issue the call and
 * then check the flag that a callback set while the call ran. Only the bind and search result
 * callbacks and Bu do anything.
 */
using fensato;
using System;

namespace fensato {
    internal class LdapAuthenticator : QV, Edh {
        private hhO ldap;
        private string searchResult;
        private bool bound;
        private bool searchSucceeded;
        public LdapAuthenticator(EUy settings) {
            ldap = new hhO(this);
            ldap.D(settings.lY);
            ldap.e(settings.y);
            ldap.U(3);
            // Failures while looking up or applying the connection are swallowed, leaving aft
            // unset; construction continues.
            try {
                My connection = (My)e.sF("connection");
                Qy.P(ldap, connection);
                aft = Qy.c(connection);
            } catch (Exception) {
            }
            ldap.h("SSLIncludeCertChain=true");
            afu = ldap;
        }
        /// <summary>
        /// A user name with an empty password is rejected before any bind; with no user name, the
        /// bind goes ahead whatever the password.
        /// </summary>
        public void Bind(string user, string password) {
            bound = false;
            if (!string.IsNullOrEmpty(user) && string.IsNullOrEmpty(password)) {
                throw EUU.h("bind", "LDAP bind failed!", new object[0]);
            }
            ldap.S(user);
            ldap.o(password);
            // Success is known only through Wl: bound was reset above and counts only if Wl
            // reports code 0 during this call, otherwise Bind throws.
            ldap.L();
            if (!bound) {
                throw EUU.h("bind", "LDAP bind failed!", new object[0]);
            }
        }
        /// <summary>
        /// Needs a Wi callback with code 0 while these calls run; the name returned is the one from
        /// the last Bu callback, so with several matches the last one wins.
        /// </summary>
        public string Search(string baseName, string filter) {
            searchSucceeded = false;
            searchResult = null;
            ldap.S(baseName);
            ldap.g(filter);
            if (!searchSucceeded) {
                throw EUU.h("search", "LDAP serach failed!", new object[0]);
            }
            return searchResult;
        }
        /// <summary>
        /// Search result callback; any code but 0 leaves searchSucceeded false.
        /// </summary>
        public void Wi(int messageId, string matchedName, int resultCode, string description) {
            if (resultCode == 0) {
                searchSucceeded = true;
            }
        }
        public void Bu(int messageId, string name) {
            searchResult = name;
        }
        /// <summary>
        /// This and the other empty callbacks ignore their notifications.
        /// </summary>
        public void AF(int messageId, string name) {
        }
        public void JF(string name, int code, string text) {
        }
        public void Ap(int messageId, string name) {
        }
        public void Az(int messageId, string name) {
        }
        /// <summary>
        /// Bind result callback; only code 0 counts as success.
        /// </summary>
        public void Wl(int messageId, string matchedName, int resultCode, string description) {
            if (resultCode == 0) {
                bound = true;
            }
        }
        public void Jz(int messageId, string name, string text) {
        }
        public void tu(int messageId, string name, int code, string text, bool[] flags) {
        }
        public void Bt(int messageId, string name) {
        }
        public void d(int messageId, string name, int code, string text, string value, byte[] data) {
        }
        public void qu(string text) {
        }
        public void Jp(string name, string value, string text) {
        }
        public void tt(string name, string value, string text, string extra, string description) {
        }
        public void z(string name, string value, string text, int code, string description) {
        }
    }
}
