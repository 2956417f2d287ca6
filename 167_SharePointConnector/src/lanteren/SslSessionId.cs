/*
 * Holds one SSL session's ID and master secret, stamped with LPK.E() when created. SslSessionCache
 * keys entries by ToKey of the ID, drops entries that IsValid rejects, and prunes the oldest entry
 * found with IsOlderThan.
 */
namespace lanteren {
    using System;
    /* A class for holding the session parameters for SSL sessions.
     */
    internal sealed class SslSessionId {

        public SslSessionId(byte[] a, byte[] b) {
            id = (a);
            masterSecret = (b);
            created = (LPK.E());
        }

        public byte[] GetId() {
            return id;
        }

        public byte[] GetMasterSecret() {
            return masterSecret;
        }

        public void SetPeer(string a) {
            peer = (a);
        }

        public bool MatchesPeer(string a) {
            // A null argument never matches, even when no peer has been set.
            bool result = (((a != null) && a.Equals(peer)));

            return result;
        }

        public string GetKey() {
            return ToKey(id);
        }

        public bool IsValid() {
            if (id == null || id.Length == 0) {
                return false;
            }
            // A session stays valid only while LPK.E() is below created plus Lifetime. Lifetime is
            // static, so one value applies to every session.
            return (LPK.E() < created + Lifetime);
        }

        public bool IsOlderThan(SslSessionId a) {
            // A null argument counts as newer than anything, so Prune can start with no candidate
            // and take the first session it checks.
            if (a == null) {
                return true;
            }
            return (created < a.created);
        }

        public static string ToKey(byte[] a) {
            return LBh.FX(LTP.d(a, true));
        }

        public bool HasId(byte[] a) {
            if (a.Length != id.Length) {
                return false;
            }
            for (int i = 0; i < a.Length; ++i) {
                if (a[i] != id[i]) {
                    return false;
                }
            }
            return true;
        }

        private byte[] id, masterSecret;
        private long created; // creation timestamp

        private string peer = null;

        public static long Lifetime = 36000000L;
    }
}
