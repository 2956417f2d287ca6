/*
 * Holds the values of one authentication exchange: credentials and authorization id, the challenge
 * fields (realm, nonce, cnonce, uri, digest, qop, algorithm, opaque, domain, charset), a byte key
 * with a mode, a label, a tag, an option header set and an authenticated flag. Each value is
 * reached through a pair of same-named methods. The one without an argument reads the field and
 * the one with an argument replaces it. No setter checks its input and none depends on another, so
 * fields may be set in any order.
 */
using System;
using System.Runtime.InteropServices.ComTypes;

namespace Compression
{
    /// <summary>
    /// Each string field starts as an empty string instead of null, so a reader can test Length on
    /// any field that no caller has set.
    /// </summary>
    internal sealed class AuthState
    {
        /// <summary>
        /// Until Key(byte[]) is called, the key is the ByteDefaults.ekh array reference itself, not
        /// a private copy made here.
        /// </summary>
        private byte[] key = ByteDefaults.ekh;
        private int mode = 0;

        private string username = "";
        private string password = "";
        private string authzId = "";
        private string realm = "";
        private string nonce = "";
        private string cnonce = "";

        private string uri = "";
        private string digest = "";
        private string qop = "";
        private string algorithm = "";
        private string opaque = "";
        private string domain = "";

        private string charset = "";
        private bool isAuthenticated = false;

        private string label = "";
        private string tag = "";
        /// <summary>
        /// Every instance starts with its own empty HeaderCollection; Options(HeaderCollection)
        /// replaces the whole set.
        /// </summary>
        private HeaderCollection options = new HeaderCollection();

        internal AuthState()
        {
        }

        public string Label()
        {
            string get_label_v = label;
            return get_label_v;
        }

        public void Label(string value_v)
        {
            label = value_v;
        }

        public string Tag()
        {
            string get_tag_v = tag;
            return get_tag_v;
        }

        public void Tag(string value_v)
        {
            tag = value_v;
        }

        /// <summary>
        /// Returns the stored array reference, so writes into the returned array also change this
        /// object's key.
        /// </summary>
        public byte[] Key()
        {
            byte[] get_key_v = key;
            return get_key_v;
        }

        /// <summary>
        /// Stores the value returned by ArrayUtilities.Q for the given array rather than the
        /// argument itself.
        /// </summary>
        public void Key(byte[] value_v)
        {
            key = ArrayUtilities.Q(value_v);
        }

        public string Username()
        {
            string get_username_v = username;
            return get_username_v;
        }

        public void Username(string value_v)
        {
            username = value_v;
        }

        public string Password()
        {
            string get_password_v = password;
            return get_password_v;
        }

        public void Password(string value_v)
        {
            password = value_v;
        }

        public HeaderCollection Options()
        {
            HeaderCollection get_options_v = options;
            return get_options_v;
        }

        /// <summary>
        /// Accepts null, after which Options() returns null instead of a collection.
        /// </summary>
        public void Options(HeaderCollection value_v)
        {
            options = value_v;
        }

        public string AuthzId()
        {
            string get_authz_id_v = authzId;
            return get_authz_id_v;
        }

        public void AuthzId(string value_v)
        {
            authzId = value_v;
        }

        public string Realm()
        {
            string get_realm_v = realm;
            return get_realm_v;
        }

        public void Realm(string value_v)
        {
            realm = value_v;
        }

        public string Nonce()
        {
            string get_nonce_v = nonce;
            return get_nonce_v;
        }

        public void Nonce(string value_v)
        {
            nonce = value_v;
        }

        public void Mode(int value_v)
        {
            mode = value_v;
        }

        public string Cnonce()
        {
            string get_cnonce_v = cnonce;
            return get_cnonce_v;
        }

        public void Cnonce(string value_v)
        {
            cnonce = value_v;
        }

        public string Uri()
        {
            string get_uri_v = uri;
            return get_uri_v;
        }

        public void Uri(string value_v)
        {
            uri = value_v;
        }

        public string Digest()
        {
            string get_digest_v = digest;
            return get_digest_v;
        }

        public void Digest(string value_v)
        {
            digest = value_v;
        }

        public string Qop()
        {
            string get_qop_v = qop;
            return get_qop_v;
        }

        public void Qop(string value_v)
        {
            qop = value_v;
        }

        public string Algorithm()
        {
            string get_algorithm_v = algorithm;
            return get_algorithm_v;
        }

        public void Algorithm(string value_v)
        {
            algorithm = value_v;
        }

        public string Opaque()
        {
            string get_opaque_v = opaque;
            return get_opaque_v;
        }

        public void Opaque(string value_v)
        {
            opaque = value_v;
        }

        public string Charset()
        {
            string get_charset_v = charset;
            return get_charset_v;
        }

        public void Charset(string value_v)
        {
            charset = value_v;
        }

        public void Domain(string value_v)
        {
            domain = value_v;
        }

        /// <summary>
        /// The flag is only what the last IsAuthenticated(bool) call stored, and it starts false;
        /// no other method here changes it.
        /// </summary>
        public bool IsAuthenticated()
        {
            bool get_is_authenticated_v = isAuthenticated;
            return get_is_authenticated_v;
        }

        public void IsAuthenticated(bool value_v)
        {
            isAuthenticated = value_v;
        }
    }
}
