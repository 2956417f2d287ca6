/*
 * Base for the credential mechanisms: each subclass reads the user and password from the
 * connection settings when it is built and implements Authenticate against one database. Create
 * picks the subclass from the mechanism name, CheckOk reads a reply's ok field, and BuildSaslStart
 * builds the first SASL command that the PLAIN and SCRAM-SHA-1 subclasses share.
 */
namespace DataProvider {
    internal abstract class SaslAuthenticator {

        protected internal readonly MongoConnection2 context;

        protected internal readonly string userName;

        protected internal readonly string password;

        /// <summary>
        /// Reply columns ok, code and errmsg in that order; subclasses reach them by name or by
        /// position.
        /// </summary>
        protected internal static PathNode OkFields = PathNode.ParseDotted("ok, code, errmsg", "ok, code, errmsg");

        /// <summary>
        /// When it returns false, it appends a readable reason to errors.
        /// </summary>
        public abstract bool Authenticate(string database, TextBuilder errors);

        protected internal SaslAuthenticator(MongoConnection2 connection) {
            context = connection;
            userName = connection.GetSettings().User;
            password = connection.GetSettings().Password;
        }

        /// <summary>
        /// Names are compared without regard to case; any name other than PLAIN or SCRAM-SHA-1
        /// falls back to the nonce-based challenge-response authenticator.
        /// </summary>
        internal static SaslAuthenticator Create(MongoConnection2 connection, string mechanism) {
            if (NameUtil.EqualsIgnoreCase("PLAIN", mechanism)) {
                return new PlainAuthenticator(connection);
            }
            if (NameUtil.EqualsIgnoreCase("SCRAM-SHA-1", mechanism)) {
                return new ScramSha1Authenticator(connection);
            }
            return new MongoCrAuthenticator(connection);
        }

        /// <summary>
        /// True only when NameUtil.ToInt of the value, with default 0, equals 1; the cast needs the
        /// stored value to be a string or null.
        /// </summary>
        internal static bool CheckOk(CommandExchange exchange, int index) {
            if (NameUtil.ToInt((string)exchange.GetValue(index), 0) != 1) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds {saslStart: int32 1, mechanism: string, payload: binary subtype 0}; the payload
        /// text is sent as its UTF-8 bytes.
        /// </summary>
        protected internal static byte[] BuildSaslStart(string mechanism, string payload) {
            BsonDocumentWriter writer = new BsonDocumentWriter(null);
            writer.BeginDocument();
            writer.BeginElement("saslStart", 16);
            writer.SetValue("1");
            writer.EndElement();
            writer.BeginElement("mechanism", 2);
            writer.SetValue(mechanism);
            writer.EndElement();
            writer.BeginElement("payload", 5);
            writer.SetValue(payload);
            writer.EndElement();
            writer.EndDocument();
            byte[] bytes = writer.ToBytes();
            return bytes;
        }
    }
}
