/*
 * Authenticates a connection with the MongoDB challenge-response exchange. A getnonce command asks
 * the server for a nonce, then an authenticate command sends a key built from that nonce, the user
 * name and the password. Both commands are BSON documents made with BsonDocumentWriter and sent
 * through CommandExchange, and one ConnectionInfo is reused with its pending bytes swapped between
 * the two steps. Failures are appended to the caller's errors text and give false; with no user
 * name configured the result is true and nothing is sent.
 */
using System;
using System.Security.Cryptography;

namespace DataProvider {

    internal sealed class MongoCrAuthenticator : SaslAuthenticator {

        /// <summary>
        /// Reply columns read from the getnonce response, looked up by name with IndexOf.
        /// </summary>
        private static PathNode nonceFields = PathNode.ParseDotted("ok, code, errmsg, nonce", "ok, code, errmsg, nonce");

        private static string authenticateCommand = "authenticate";

        private static string userField = "user";

        public static string NonceField = "nonce";

        private static string keyField = "key";

        protected internal MongoCrAuthenticator(MongoConnection2 connection) : base(connection) {
        }

        /// <summary>
        /// Returns true only when no user is configured or the authenticate reply has ok equal to
        /// 1.
        /// </summary>
        public override bool Authenticate(string database, TextBuilder errors) {
            bool result;
            bool authenticated = false;
            if (userName != null) {
                byte[] nonceCommand = BuildGetNonce();
                ConnectionInfo request = new ConnectionInfo(database, MessageFactory.CommandCollection, context.GetSettings().UseSsl) {
                    receivedCount = -1
                };
                request.pendingBytes = nonceCommand;
                try {
                    CommandExchange nonceExchange = new CommandExchange(context, request, new SingleRowBuilder(context.GetSettings(), nonceFields));
                    string nonce = null;
                    nonceExchange.Execute();
                    // A failed nonce reply ends the attempt before any credentials are sent.
                    if (!SaslAuthenticator.CheckOk(nonceExchange, nonceFields.IndexOf("ok"))) {
                        errors.Append(Messages.Format("The nonce is invalid key for user authentication, {0}, {1}.", new object[] { nonceExchange.GetValue(nonceFields.IndexOf("code")), nonceExchange.GetValue(nonceFields.IndexOf("errmsg")) }));
                        nonceExchange.Close();
                        result = false;
                        return result;
                    }
                    // The nonce text is used as it is, both in the nonce field and in the key.
                    nonce = (string)nonceExchange.GetValue(nonceFields.IndexOf(NonceField));
                    nonceExchange.Close();
                    // Same request object, new payload for the second command.
                    request.pendingBytes = BuildAuthenticate(userName, password, nonce);
                    CommandExchange authExchange = new CommandExchange(context, request, new SingleRowBuilder(context.GetSettings(), SaslAuthenticator.OkFields));
                    authExchange.Execute();
                    // These literal indexes assume ok, code and errmsg are at positions 0, 1 and 2
                    // of OkFields, the order in which its definition lists them.
                    if (!SaslAuthenticator.CheckOk(authExchange, 0)) {
                        errors.Append(Messages.Format("Authentication failed, {0}, {1}.", new object[] { authExchange.GetValue(1), authExchange.GetValue(2) }));
                    } else {
                        authenticated = true;
                    }
                    authExchange.Close();
                } catch (Exception exception) {
                    // An exception from either exchange is added to errors as text, and
                    // authenticated stays false.
                    errors.Append(NameUtil.GetMessage(exception));
                }
            } else {
                authenticated = true;
            }
            result = authenticated;
            return result;
        }

        /// <summary>
        /// Builds {authenticate: 1.0, user, nonce, key}, where key is the hex MD5 of nonce + user +
        /// hex MD5 of "user:mongo:password". For user "u" and password "p" the inner input is
        /// "u:mongo:p", and the outer input is the nonce, then "u", then that 32-character digest.
        /// </summary>
        private static byte[] BuildAuthenticate(string user, string userPassword, string nonce) {
            BsonDocumentWriter writer = new BsonDocumentWriter(null);
            writer.BeginDocument();
            // Type 1 sends the value as the double 1.0.
            writer.BeginElement(authenticateCommand, 1);
            writer.SetValue("1");
            writer.EndElement();
            writer.BeginElement(userField, 2);
            writer.SetValue(user);
            writer.EndElement();
            writer.BeginElement(NonceField, 2);
            writer.SetValue(nonce);
            writer.EndElement();
            writer.BeginElement(keyField, 2);
            writer.SetValue(Md5Hex(nonce + user + Md5Hex(user + ":mongo:" + userPassword)));
            writer.EndElement();
            writer.EndDocument();
            byte[] bytes = writer.ToBytes();
            return bytes;
        }

        /// <summary>
        /// Lowercase hex of the MD5 of the bytes from WireWriter.EncodeCString; {0:x2} pads each
        /// byte to two digits, so a 16-byte hash gives 32 characters. If ComputeMd5 returns null,
        /// reading hash.Length throws and the exception is rethrown as ConnectionTestException.
        /// </summary>
        private static string Md5Hex(string text) {
            string hex;
            try {
                byte[] bytes = WireWriter.EncodeCString(text);
                byte[] hash = ComputeMd5(bytes, 0, bytes.Length);
                TextBuilder builder = new TextBuilder();
                for (int i = 0; i < hash.Length; i++) {
                    string part = string.Format("{0:x2}", hash[i]);
                    builder.Append(part);
                }
                hex = builder.ToString().ToLower();
            } catch (Exception exception) {
                throw new ConnectionTestException(exception);
            }
            return hex;
        }

        /// <summary>
        /// Returns null instead of throwing when data is null, when offset + count runs past its
        /// end, or when the hash cannot be computed.
        /// </summary>
        private static byte[] ComputeMd5(byte[] data, int offset, int count) {
            byte[] hash;
            if (data == null || data.Length < offset + count) {
                hash = null;
            } else {
                try {
                    HashAlgorithm algorithm = HashAlgorithm.Create("MD5");
                    hash = algorithm.ComputeHash(data, offset, count);
                } catch (Exception) {
                    hash = null;
                }
            }
            return hash;
        }

        /// <summary>
        /// Builds {getnonce: 1.0}, 23 bytes in all: the 4-byte length, the type byte, "getnonce"
        /// with its terminator, the 8-byte double and the final 0.
        /// </summary>
        private static byte[] BuildGetNonce() {
            BsonDocumentWriter writer = new BsonDocumentWriter(null);
            writer.BeginDocument();
            writer.BeginElement("getnonce", 1);
            writer.SetValue("1");
            writer.EndElement();
            writer.EndDocument();
            byte[] bytes = writer.ToBytes();
            return bytes;
        }
    }
}
