/*
 * Authenticates with SCRAM-SHA-1 over three exchanges: saslStart, then two saslContinue commands.
 * The client-first message carries the user name and a random nonce; the server's reply supplies
 * its nonce, a base64 salt and an iteration count, from which the salted password, the client
 * proof and the expected server signature are computed. The client-final message with the proof
 * goes out in the first saslContinue, the server's 'v' value is compared with the expected
 * signature, and only then is an empty saslContinue sent, whose reply needs ok 1 and done true.
 * Messages are comma-separated key=value attributes built by BuildMessage and read by
 * GetAttribute.
 */
using System;
using System.Security.Cryptography;

namespace DataProvider {

    internal sealed class ScramSha1Authenticator : SaslAuthenticator {

        /// <summary>
        /// Reply columns for all three exchanges; payload carries the SCRAM message text.
        /// </summary>
        private static PathNode fields = PathNode.ParseDotted("ok, code, errmsg, conversationId, done, payload", "ok, code, errmsg, conversationId, done, payload");

        protected internal ScramSha1Authenticator(MongoConnection2 connection) : base(connection) {
        }

        /// <summary>
        /// Returns true only when no user is configured or every step succeeds, including the check
        /// of the server signature; each failure appends a reason to errors and gives false.
        /// </summary>
        public override bool Authenticate(string database, TextBuilder errors) {
            bool result;
            bool authenticated = false;
            if (userName != null) {
                // gs2 header "n,,": no channel binding and no authorization identity.
                string header = "n,,";
                string clientNonce = CreateClientNonce();
                // Client-first message, for example "n,,n=u,r=abc" for user u and nonce abc.
                string message = BuildMessage(header, userName, null, clientNonce);
                ConnectionInfo request = new ConnectionInfo(database, MessageFactory.CommandCollection, context.GetSettings().UseSsl) {
                    receivedCount = -1
                };
                int conversationId = 0;
                try {
                    request.pendingBytes = SaslAuthenticator.BuildSaslStart("SCRAM-SHA-1", message);
                    CommandExchange startExchange = new CommandExchange(context, request, new SingleRowBuilder(context.GetSettings(), fields));
                    startExchange.Execute();
                    if (!SaslAuthenticator.CheckOk(startExchange, fields.IndexOf("ok"))) {
                        errors.Append(Messages.Format("The sasl start is invalid for user authentication, {0}, {1}.", new object[] { startExchange.GetValue(fields.IndexOf("code")), startExchange.GetValue(fields.IndexOf("errmsg")) }));
                        startExchange.Close();
                        result = false;
                        return result;
                    }
                    // From here message holds the server-first text, shaped like
                    // "r=<nonce>,s=<salt>,i=<count>".
                    message = (string)startExchange.GetValue(fields.IndexOf("payload"));
                    // int.Parse throws on a missing or non-numeric id, and the catch below turns
                    // that into false.
                    conversationId = int.Parse((string)startExchange.GetValue(fields.IndexOf("conversationId")));
                    startExchange.Close();
                } catch (Exception exception) {
                    errors.Append(NameUtil.GetMessage(exception));
                    result = false;
                    return result;
                }
                CommandExchange continueExchange = null;
                try {
                    // Salted password from the hex MD5 of user:mongo:password, the base64-decoded
                    // salt and the server's iteration count; GetSalt and GetIterationCount throw
                    // when those attributes are missing.
                    byte[] saltedPassword = DeriveKey(HashPassword(userName, password), NameUtil.FromBase64(GetSalt(message)), GetIterationCount(message));
                    string clientKeyName = "Client Key";
                    string serverKeyName = "Server Key";
                    string channelHeader = "n,,";
                    byte[] clientKey = Hmac(saltedPassword, clientKeyName);
                    byte[] storedKey = Sha1(clientKey);
                    // Client-final message without the proof: "c=biws,r=" followed by the server
                    // nonce, since "n,," base64-encodes to "biws".
                    string finalWithoutProof = BuildMessage(null, null, channelHeader, GetServerNonce(message));
                    string firstBare = BuildMessage(null, userName, null, clientNonce);
                    string[] authParts = new string[] { firstBare, message, finalWithoutProof };
                    // AuthMessage joins client-first-bare, server-first and
                    // client-final-without-proof with commas; the proof and the server signature
                    // are both HMACs over it, so each part has to match exactly what was sent or
                    // received.
                    string authMessage = NameUtil.Format("{0},{1},{2}", authParts);
                    byte[] clientSignature = Hmac(storedKey, authMessage);
                    // ClientProof is ClientKey XOR HMAC(StoredKey, AuthMessage); Xor needs both
                    // arrays to have the same length.
                    byte[] clientProof = Xor(clientKey, clientSignature);
                    string[] proofParts = new string[] { finalWithoutProof };
                    // The final payload is the text "c=...,r=...,p=" followed by the base64 of the
                    // proof.
                    byte[] finalMessage = Concat(NameUtil.GetBytes(NameUtil.Format("{0},p=", proofParts), "UTF-8"), NameUtil.ToBase64Bytes(clientProof));
                    byte[] serverKey = Hmac(saltedPassword, serverKeyName);
                    // Computed now and checked against the server's 'v' value after the continue
                    // reply.
                    byte[] serverSignature = Hmac(serverKey, authMessage);
                    byte[] continueCommand = BuildSaslContinue(conversationId, finalMessage);
                    request.pendingBytes = continueCommand;
                    continueExchange = new CommandExchange(context, request, new SingleRowBuilder(context.GetSettings(), fields));
                    continueExchange.Execute();
                    if (!SaslAuthenticator.CheckOk(continueExchange, fields.IndexOf("ok"))) {
                        errors.Append(Messages.Format("The sasl continue is invalid for user authentication, {0}, {1}.", new object[] { continueExchange.GetValue(fields.IndexOf("code")), continueExchange.GetValue(fields.IndexOf("errmsg")) }));
                        continueExchange.Close();
                        result = false;
                        return result;
                    }
                    message = (string)continueExchange.GetValue(fields.IndexOf("payload"));
                    conversationId = int.Parse((string)continueExchange.GetValue(fields.IndexOf("conversationId")));
                    // Built ahead of time with the conversation id from this reply, and only sent
                    // if the signature matches.
                    byte[] emptyContinue = BuildSaslContinue(conversationId, new byte[0]);
                    continueExchange.Close();
                    // Both sides are compared as base64 text bytes: the server's 'v' value and the
                    // base64 of the expected signature.
                    byte[] verifier = NameUtil.GetBytes(GetVerifier(message), "UTF-8");
                    byte[] expected = NameUtil.ToBase64Bytes(serverSignature);
                    if (!BytesEqual(verifier, expected)) {
                        errors.Append(Messages.Format("The sasl server signature verification is failure, {0}, {1}.", new object[] { GetVerifier(message), NameUtil.GetString(expected, "UTF-8") }));
                    } else {
                        request.pendingBytes = emptyContinue;
                        CommandExchange finalExchange = new CommandExchange(context, request, new SingleRowBuilder(context.GetSettings(), fields));
                        finalExchange.Execute();
                        // Completion needs both ok 1 and done true in the last reply.
                        if (!SaslAuthenticator.CheckOk(finalExchange, fields.IndexOf("ok")) || !NameUtil.ToBoolean((string)finalExchange.GetValue(fields.IndexOf("done")), false)) {
                            errors.Append(Messages.Format("The sasl continue is invalid for user authentication, {0}, {1}.", new object[] { finalExchange.GetValue(fields.IndexOf("code")), finalExchange.GetValue(fields.IndexOf("errmsg")) }));
                        } else {
                            authenticated = true;
                        }
                        finalExchange.Close();
                    }
                } catch (Exception exception) {
                    errors.Append(NameUtil.GetMessage(exception));
                    result = false;
                    return result;
                }
            } else {
                authenticated = true;
            }
            result = authenticated;
            return result;
        }

        /// <summary>
        /// Maps each byte b of NameUtil.ToBytes(RandomHex()) to the character (b % 93) + 33, which
        /// falls in 33..125, printable ASCII from '!' to '}'. A comma would split a SCRAM
        /// attribute, so 44 becomes 45: byte 104 gives 104 % 93 + 33 = 44 and is written as '-'. If
        /// ToBytes throws, the nonce is empty and BuildMessage leaves out the r= attribute.
        /// </summary>
        private static string CreateClientNonce() {
            TextBuilder builder = new TextBuilder("");
            byte[] bytes = new byte[0];
            try {
                bytes = NameUtil.ToBytes(RandomHex());
            } catch (Exception) {
            }
            for (int i = 0; i < bytes.Length; i++) {
                char c = (char)(((bytes[i] & 255) % 93) + 33);
                if (c == ',') {
                    c++;
                }
                builder.Append(c);
            }
            string nonce = builder.ToString();
            return nonce;
        }

        /// <summary>
        /// Checks the lengths first, then stops at the first byte that differs.
        /// </summary>
        private static bool BytesEqual(byte[] first, byte[] second) {
            bool equal;
            if (second.Length != first.Length) {
                equal = false;
            } else {
                for (int i = 0; i < second.Length; i++) {
                    if (second[i] != first[i]) {
                        equal = false;
                        return equal;
                    }
                }
                equal = true;
            }
            return equal;
        }

        /// <summary>
        /// The 'v' value of the server-final message; an empty or absent value throws.
        /// </summary>
        private static string GetVerifier(string message) {
            string verifier = GetAttribute(message, 'v');
            if (NameUtil.IsNullOrEmpty(verifier)) {
                throw Messages.CreateError("parseMessage_GetVerifier", "The 'v'(verifier) is invalid key for user authentication.", new object[0]);
            }
            return verifier;
        }

        /// <summary>
        /// 16 bytes from the cryptographic generator as 32 lowercase hex digits, with the dashes of
        /// BitConverter's output removed.
        /// </summary>
        private static string RandomHex() {
            byte[] random = new byte[16];
            using (RandomNumberGenerator generator = RandomNumberGenerator.Create()) {
                generator.GetBytes(random);
            }
            string hex = BitConverter.ToString(random).Replace("-", "").ToLower();
            return hex;
        }

        /// <summary>
        /// Appends the header as it is, then the n=, c= (base64 of channelBinding) and r=
        /// attributes, each followed by a comma, skipping any part that is null or empty. When any
        /// of user, channelBinding or nonce is non-null, the last character is dropped to remove
        /// the trailing comma: (null, "u", null, "abc") builds "n=u,r=abc," and returns
        /// "n=u,r=abc".
        /// </summary>
        private static string BuildMessage(string header, string user, string channelBinding, string nonce) {
            string message;
            TextBuilder builder = new TextBuilder("");
            if (header != null && header.Length != 0) {
                builder.Append(NameUtil.Format("{0}", new string[] { header }));
            }
            if (user != null && user.Length != 0) {
                builder.Append(NameUtil.Format("n={0},", new string[] { user }));
            }
            if (channelBinding != null && channelBinding.Length != 0) {
                string encoded = "";
                try {
                    encoded = NameUtil.ToBase64(channelBinding);
                } catch (Exception) {
                }
                builder.Append(NameUtil.Format("c={0},", new string[] { encoded }));
            }
            if (nonce != null && nonce.Length != 0) {
                builder.Append(NameUtil.Format("r={0},", new string[] { nonce }));
            }
            string text = builder.ToString();
            if (user == null && channelBinding == null && nonce == null) {
                message = text;
            } else {
                message = Slice(text, 0, text.Length - 1);
            }
            return message;
        }

        /// <summary>
        /// Characters from start up to end, not including end, with end clamped to the text length;
        /// the result is empty when start is negative or past end. Slice("r=abc,", 0, 5) returns
        /// "r=abc".
        /// </summary>
        private static string Slice(string text, int start, int end) {
            TextBuilder builder = new TextBuilder("");
            int limit = (end < text.Length ? end : text.Length);
            string result;
            if (start < 0 || start > end) {
                result = "";
            } else {
                for (int i = start; i < limit; i++) {
                    builder.Append(text[i]);
                }
                result = builder.ToString();
            }
            return result;
        }

        /// <summary>
        /// Splits on commas and returns the text after the first '=' of the first part whose
        /// character just before that '=' equals key, so in "s=xyz==" the base64 padding stays in
        /// the value. Returns an empty string when the message is empty or no part matches.
        /// </summary>
        private static string GetAttribute(string message, char key) {
            string value;
            if (!NameUtil.IsNullOrEmpty(message)) {
                string[] parts = ColumnDefinitionBuilder.Split(message, ",");
                for (int i = 0; i < parts.Length; i++) {
                    int index = parts[i].IndexOf("=");
                    if (index > 0 && (parts[i].ToCharArray())[index - 1] == key) {
                        value = Slice(parts[i], index + 1, parts[i].Length);
                        return value;
                    }
                }
            }
            value = "";
            return value;
        }

        /// <summary>
        /// An absent 'i' gives an empty string, which int.Parse rejects with FormatException; that
        /// is reported as an invalid iteration count.
        /// </summary>
        private static int GetIterationCount(string message) {
            int count;
            try {
                count = int.Parse(GetAttribute(message, 'i'));
            } catch (FormatException) {
                throw Messages.CreateError("parseMessage_GetICount", "The 'i'(iteration count) is invalid key for user authentication.", new object[0]);
            }
            return count;
        }

        private static string GetSalt(string message) {
            string salt = GetAttribute(message, 's');
            if (NameUtil.IsNullOrEmpty(salt)) {
                throw Messages.CreateError("parseMessage_GetSalt", "The 's'(salt) is invalid key for user authentication.", new object[0]);
            }
            return salt;
        }

        /// <summary>
        /// The 'r' value, which in server-first is the full nonce that the final message sends
        /// back.
        /// </summary>
        private static string GetServerNonce(string message) {
            string nonce = GetAttribute(message, 'r');
            if (NameUtil.IsNullOrEmpty(nonce)) {
                throw Messages.CreateError("parseMessage_GetNonce2", "The nonce is invalid key for user authentication, {0}, {1}.", new object[0]);
            }
            return nonce;
        }

        /// <summary>
        /// Runs KeyDerivation over the hex password text, the salt and the iteration count and
        /// returns its result as the salted password.
        /// </summary>
        private static byte[] DeriveKey(string passwordText, byte[] salt, int iterations) {
            KeyDerivation derivation = new KeyDerivation();
            derivation.SetMode(0);
            derivation.SetHashAlgorithm(1);
            derivation.SetKeyLength(160);
            derivation.SetPassword(passwordText);
            derivation.SetSalt(salt);
            derivation.SetIterations(iterations);
            derivation.Compute();
            byte[] key = derivation.GetResult();
            return key;
        }

        /// <summary>
        /// StoredKey step: a hash of the client key computed through HashComputer.
        /// </summary>
        private static byte[] Sha1(byte[] data) {
            HashComputer hasher = new HashComputer();
            hasher.SetAlgorithm(0);
            hasher.SetData(data);
            hasher.SetFlag(false);
            hasher.Compute();
            byte[] hash = hasher.GetHash();
            return hash;
        }

        /// <summary>
        /// The input is the UTF-8 bytes of user + ":mongo:" + password; the user part and its
        /// separator are left out when user is null, and the password part when password is null.
        /// For "u" and "p" the input is "u:mongo:p", and the hex result is lowercased.
        /// </summary>
        private static string HashPassword(string user, string userPassword) {
            string hex;
            byte[] bytes = new byte[0];
            if (user != null) {
                bytes = Concat(NameUtil.GetBytes(user, "UTF-8"), NameUtil.GetBytes(":mongo:", "UTF-8"));
            }
            if (userPassword != null) {
                bytes = Concat(bytes, NameUtil.GetBytes(userPassword, "UTF-8"));
            }
            hex = Md5Hex(bytes).ToLower();
            return hex;
        }

        /// <summary>
        /// New array holding first followed by second.
        /// </summary>
        private static byte[] Concat(byte[] first, byte[] second) {
            byte[] result = new byte[first.Length + second.Length];
            for (int i = 0; i < first.Length; i++) {
                result[i] = first[i];
            }
            for (int j = 0; j < second.Length; j++) {
                result[first.Length + j] = second[j];
            }
            return result;
        }

        private static string Md5Hex(byte[] data) {
            HashComputer hasher = new HashComputer();
            hasher.SetAlgorithm(7);
            hasher.SetData(data);
            hasher.SetFlag(true);
            hasher.Compute();
            string hex = NameUtil.ToHex(hasher.GetHash());
            return hex;
        }

        /// <summary>
        /// Keyed hash of the text under key; gives ClientKey, ServerKey, ClientSignature and
        /// ServerSignature.
        /// </summary>
        private static byte[] Hmac(byte[] key, string text) {
            HashComputer hasher = new HashComputer();
            hasher.SetAlgorithm(11);
            hasher.SetKey(key);
            hasher.SetText(text);
            hasher.SetFlag(false);
            hasher.Compute();
            byte[] hash = hasher.GetHash();
            return hash;
        }

        /// <summary>
        /// Bytewise XOR; throws when the lengths differ, before any byte is combined.
        /// </summary>
        private static byte[] Xor(byte[] first, byte[] second) {
            int firstLength = first.Length;
            int secondLength = second.Length;
            byte[] result = new byte[firstLength];
            if (firstLength != secondLength) {
                throw Messages.CreateError("xor", "Two different lenght byte[] occur in XOR computing.", new object[0]);
            }
            for (int i = 0; i < firstLength; i++) {
                result[i] = (byte)(first[i] ^ second[i]);
            }
            return result;
        }

        /// <summary>
        /// Builds {saslContinue: int32 1, conversationId: int32, payload: binary}; the payload
        /// bytes are turned into a UTF-8 string here and back into UTF-8 bytes by the writer.
        /// </summary>
        private static byte[] BuildSaslContinue(int conversationId, byte[] payload) {
            BsonDocumentWriter writer = new BsonDocumentWriter(null);
            writer.BeginDocument();
            writer.BeginElement("saslContinue", 16);
            writer.SetValue("1");
            writer.EndElement();
            writer.BeginElement("conversationId", 16);
            writer.SetValue(conversationId.ToString());
            writer.EndElement();
            writer.BeginElement("payload", 5);
            writer.SetValue(NameUtil.GetString(payload, "UTF-8"));
            writer.EndElement();
            writer.EndDocument();
            byte[] bytes = writer.ToBytes();
            return bytes;
        }
    }
}
