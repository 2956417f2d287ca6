/*
 * Opens a session to a document database server, authenticates databases on it, and builds and
 * sends the binary requests it needs. ServerSession keeps the address, credentials and options.
 * Connect creates a ServerConnection, and Authenticate tries SCRAM-SHA-1 first and then a
 * nonce-based challenge-response login, caching each database that passes. AuthCommands builds the
 * command documents and reads reply fields. Every request is an OpRequest that pairs a 16-byte
 * MessageHeader with one WireMessage body and writes them in that order. ServerConnection sends
 * those bytes and waits until OnReceive has assembled a complete reply, recorded an error, or the
 * timeout has passed. SetOptions must come before Connect, and Connect before any authentication
 * call.
 */
using System;
using System.Text;
namespace App.CertificateSelection
{
    /// <summary>
    /// Holds one server address, credentials and options. It owns at most one ServerConnection at a
    /// time and remembers which databases have been authenticated on it.
    /// </summary>
    internal class ServerSession
    {
        private string host;
        private int port;
        private string database;
        private string userName;
        private string password;
        /// <summary>
        /// Null until Connect runs and null again after Disconnect. EnsureConnected dereferences
        /// it, so both authentication methods need a prior Connect.
        /// </summary>
        private ServerConnection connection;
        /// <summary>
        /// Names of databases that passed either login path, stored upper-cased. A hit makes both
        /// authentication methods return true without any network traffic, so "admin" and "Admin"
        /// share one entry.
        /// </summary>
        private ElementList authenticatedDatabases;
        private ExecutionContext options;
        /// <summary>
        /// Compared with 3 in Authenticate to decide whether SCRAM is tried. Only SetWireVersion
        /// changes it after construction.
        /// </summary>
        private int wireVersion;
        /// <summary>
        /// Written by AuthenticateScram after the first saslContinue and read by Authenticate
        /// straight afterwards. A true value stops the fallback to the challenge-response login.
        /// </summary>
        private bool serverSignatureRejected;
        /// <summary>
        /// userName and password start null. Until SetUserName is called, Authenticate therefore
        /// succeeds without sending any credentials.
        /// </summary>
        public ServerSession(string host, int port, string database)
        {
            this.host = host;
            this.port = port;
            this.database = database;
            this.userName = null;
            this.password = null;
            this.authenticatedDatabases = new ElementList();
            this.wireVersion = 2;
        }
        public string GetDatabase()
        {
            string result = this.database;
            return result;
        }
        public void SetUserName(string value)
        {
            this.userName = value;
        }
        public void SetPassword(string value)
        {
            this.password = value;
        }
        /// <summary>
        /// The ServerConnection constructor reads this context during Connect, so it must be set
        /// first. A null context fails on the constructor's first lookup.
        /// </summary>
        public void SetOptions(ExecutionContext value)
        {
            this.options = value;
        }
        /// <summary>
        /// Refuses to replace a connection for which R() returns true, throwing ConnectionOpened.
        /// Otherwise it drops any stale instance and builds a fresh one.
        /// </summary>
        public void Connect()
        {
            bool isClosed = this.connection == null || !this.connection.R();
            if (!isClosed)
            {
                throw new MongoBsonException(ErrorMessages.ConnectionOpened);
            }
            // Here the connection is null or R() is false, so Disconnect only clears the field.
            this.Disconnect();
            // The constructor applies timeout, TLS, logging and firewall settings from options
            // before C is called.
            this.connection = new ServerConnection(this.host, this.port, this.options);
            this.connection.C(this.host, this.port);
            // Success is judged only by R() after C. On failure the new instance stays in the
            // field, and a later Connect replaces it because R() is false.
            bool isOpen = this.connection.R();
            if (!isOpen)
            {
                throw new MongoBsonException(ErrorMessages.ConnectionFailed);
            }
        }
        /// <summary>
        /// Calls o() only when R() returns true, then always nulls the field. Calling it on a
        /// closed or never-opened session just leaves connection null.
        /// </summary>
        public void Disconnect()
        {
            bool isClosed = this.connection == null || !this.connection.R();
            if (!isClosed)
            {
                this.connection.o();
            }
            this.connection = null;
        }
        /// <summary>
        /// SCRAM is tried only when the wire version is 3 or higher. The constructor sets it to 2,
        /// so SCRAM runs only after SetWireVersion raises it. If SCRAM throws or returns false, the
        /// challenge-response scheme is tried next, unless the server signature did not match. When
        /// both fail, the SCRAM exception is rethrown
        /// if there was one, otherwise a generic failure is thrown.
        /// </summary>
        public void Authenticate(string database)
        {
            bool authenticated = false;
            OperationException failure = null;
            // Reset on every call, so a mismatch from an earlier attempt cannot block this
            // attempt's fallback.
            this.serverSignatureRejected = false;
            // With the constructor's value of 2 this is true, and SCRAM is skipped entirely.
            bool skipScram = this.wireVersion < 3;
            if (!skipScram)
            {
                try
                {
                    authenticated = this.AuthenticateScram(database);
                }
                catch (OperationException ex)
                {
                    failure = ex;
                    authenticated = false;
                }
            }
            // Runs after a skipped SCRAM, a false SCRAM result or a caught OperationException, but
            // not after a server signature mismatch. Exceptions from this call are not caught.
            if (!authenticated && !this.serverSignatureRejected)
            {
                authenticated = this.AuthenticateMongoCr(database);
            }
            if (!authenticated)
            {
                // A SCRAM exception caught above takes precedence over the generic
                // ConnectionFailed error.
                if (failure == null)
                {
                    failure = new OperationException("Authentication", ErrorMessages.ConnectionFailed);
                }
                throw failure;
            }
        }
        /// <summary>
        /// Challenge-response login. It fetches a server nonce with getnonce, then sends
        /// authenticate with a key derived from that nonce, the user and the password.
        /// </summary>
        public bool AuthenticateMongoCr(string database)
        {
            // Throws ConnectionNotOpened when R() is false, so no request is built on a closed
            // connection.
            this.EnsureConnected();
            bool result;
            // Lookup and storage both use ToUpper, so database names differing only in case share
            // one cached result.
            bool notAuthenticated = !this.authenticatedDatabases.Contains(database.ToUpper());
            if (!notAuthenticated)
            {
                result = true;
                return result;
            }
            result = false;
            // Without a user name no request is sent, and the database is recorded as
            // authenticated.
            bool hasUser = this.userName != null;
            if (hasUser)
            {
                OpRequest nonceRequest = AuthCommands.GetNonceCommand(database);
                // Both requests wait for a reply. GetNonceFromReply throws when ok is not 1.0 or
                // the nonce field is missing, so the authenticate command is only sent with a
                // nonce taken from the server.
                MongoReply reply = this.SendRequest(nonceRequest, true);
                string nonce = AuthCommands.GetNonceFromReply(reply);
                OpRequest authRequest = AuthCommands.BuildAuthenticateCommand(database, this.userName, this.password, nonce);
                reply = this.SendRequest(authRequest, true);
                // CheckOkResult either returns true or throws, so a rejected login leaves this
                // method as an exception rather than a false result.
                result = AuthCommands.CheckOkResult(reply);
            }
            else
            {
                result = true;
            }
            if (result)
            {
                // Recording the database here makes later calls for it return true without network
                // traffic.
                this.authenticatedDatabases.Add(database.ToUpper());
                result = true;
                return result;
            }
            result = false;
            return result;
        }
        /// <summary>
        /// SCRAM-SHA-1 exchange. saslStart sends client-first. The first saslContinue sends
        /// client-final with the proof and checks the server signature. A last empty saslContinue
        /// must report done. Any mismatch or a missing done returns false rather than throwing.
        /// Authenticate then falls back to the challenge-response scheme, except when the server
        /// signature did not match.
        /// </summary>
        public bool AuthenticateScram(string database)
        {
            this.EnsureConnected();
            bool result;
            // Same upper-cased cache check as AuthenticateMongoCr, so a database that passed
            // either path is not authenticated again.
            bool notAuthenticated = !this.authenticatedDatabases.Contains(database.ToUpper());
            if (!notAuthenticated)
            {
                result = true;
                return result;
            }
            // With no user the method returns false without sending anything. Authenticate then
            // runs AuthenticateMongoCr, which records the database.
            bool hasUser = this.userName != null;
            if (hasUser)
            {
                // The gs2 header "n,," declares no channel binding and no authorization identity.
                // It prefixes only the client-first message sent to the server.
                string gs2Header = "n,,";
                // The same text feeds the c= attribute of the client-final message.
                string channelBinding = "n,,";
                // These tag strings are passed to EncodeWithTag with the salted password to derive
                // the client key and the server key.
                string clientKeyName = "Client Key";
                string serverKeyName = "Server Key";
                // One nonce is reused for both clientFirst and clientFirstBare. If they differed,
                // authMessage would not match what the server signs.
                string clientNonce = AuthCommands.GenerateClientNonce();
                string clientFirst = AuthCommands.BuildScramMessage(gs2Header, this.userName, null, clientNonce);
                OpRequest startRequest = AuthCommands.SaslStartCommand(database, clientFirst);
                MongoReply reply = this.SendRequest(startRequest, true);
                // Salt and iteration count come from the server-first reply. They are combined
                // with ComputeMongoKey's value, not the raw password, and the result is the salted
                // password that every later key derives from.
                byte[] saltedPassword = AuthCommands.EncodeSignedPayload(AuthCommands.ComputeMongoKey(this.userName, this.password), MongoHelper.rw(AuthCommands.GetSalt(reply)), AuthCommands.GetIterationCount(reply));
                byte[] clientKey = AuthCommands.EncodeWithTag(saltedPassword, clientKeyName);
                // storedKey is derived from clientKey. The client signature is then taken over
                // authMessage with storedKey.
                byte[] storedKey = AuthCommands.EncodeBytes(clientKey);
                // Built only from the server's r= nonce, with the header and the user left null.
                string clientFinalWithoutProof = AuthCommands.BuildScramMessage(null, null, channelBinding, AuthCommands.GetServerNonce(reply));
                // The same attributes as clientFirst but without the gs2 header. This bare form,
                // not the text sent, is what enters authMessage.
                string clientFirstBare = AuthCommands.BuildScramMessage(null, this.userName, null, clientNonce);
                // authMessage joins client-first-bare, the server-first payload and
                // client-final-without-proof, in that order and separated by commas. Both
                // signatures are taken over it, so a change in any piece breaks the proof and the
                // signature check.
                string authFormat = "{0},{1},{2}";
                string[] args = new string[3];
                args[0] = clientFirstBare;
                args[1] = AuthCommands.GetPayload(reply);
                args[2] = clientFinalWithoutProof;
                string authMessage = MongoHelper.BP(authFormat, args);
                byte[] clientSignature = AuthCommands.EncodeWithTag(storedKey, authMessage);
                // XorBytes throws unless clientKey and clientSignature have the same length.
                byte[] clientProof = AuthCommands.XorBytes(clientKey, clientSignature);
                string proofFormat = "{0},p=";
                args = new string[1];
                args[0] = clientFinalWithoutProof;
                // client-final is the text "<withoutProof>,p=" followed by the proof bytes from
                // MongoHelper.TB, joined at byte level by ConcatBytes.
                byte[] clientFinal = AuthCommands.ConcatBytes(MongoHelper.BA(MongoHelper.BP(proofFormat, args), "UTF-8"), MongoHelper.TB(clientProof));
                // The expected server signature is computed locally before sending, so it can be
                // compared with the server's v= field in the reply.
                byte[] serverKey = AuthCommands.EncodeWithTag(saltedPassword, serverKeyName);
                byte[] serverSignature = AuthCommands.EncodeWithTag(serverKey, authMessage);
                // The conversation id comes from the saslStart reply. GetConversationId throws if
                // that reply's ok is not 1.0.
                OpRequest continueRequest = AuthCommands.SaslContinueCommand(database, AuthCommands.GetConversationId(reply), clientFinal);
                reply = this.SendRequest(continueRequest, true);
                // SecureEquals throws when the reply has no v= field. A reply without a verifier
                // therefore ends as an exception, not as a mismatch.
                bool signatureMismatch = !AuthCommands.SecureEquals(reply, serverSignature);
                // Stored before the branch, so Authenticate still sees a mismatch even though this
                // method then returns false.
                this.serverSignatureRejected = signatureMismatch;
                if (!signatureMismatch)
                {
                    // The last step sends an empty payload. The database is recorded only if that
                    // reply carries done set to true.
                    OpRequest finalRequest = AuthCommands.SaslContinueCommand(database, AuthCommands.GetConversationId(reply), new byte[0]);
                    reply = this.SendRequest(finalRequest, true);
                    bool notDone = !AuthCommands.IsSaslDone(reply);
                    if (!notDone)
                    {
                        this.authenticatedDatabases.Add(database.ToUpper());
                        result = true;
                        return result;
                    }
                }
            }
            // Reached for a missing user, a signature mismatch or a final reply without done.
            result = false;
            return result;
        }
        public int GetWireVersion()
        {
            int result = this.wireVersion;
            return result;
        }
        /// <summary>
        /// A value of 3 or more makes Authenticate try SCRAM before the challenge-response login.
        /// </summary>
        public void SetWireVersion(int value)
        {
            this.wireVersion = value;
        }
        /// <summary>
        /// Passes the request straight to the current connection without any state check. The
        /// authentication methods call EnsureConnected before using it. With waitForReply false,
        /// Exchange returns null.
        /// </summary>
        internal MongoReply SendRequest(OpRequest request, bool waitForReply)
        {
            MongoReply reply = this.connection.Exchange(request, waitForReply);
            return reply;
        }
        private void EnsureConnected()
        {
            bool isOpen = this.connection.R();
            if (!isOpen)
            {
                throw new MongoBsonException(ErrorMessages.ConnectionNotOpened);
            }
        }
    }
    /// <summary>
    /// Carries one request and response at a time over ConnectionBase. The state, error and reply
    /// fields are shared between Exchange, which sends and waits, and OnReceive, which fills them
    /// as data arrives.
    /// </summary>
    internal sealed class ServerConnection : ConnectionBase
    {
        private string logFile;
        private int verbosity;
        private ExecutionContext context;
        /// <summary>
        /// 0 when the reply is complete or nothing is pending, 1 while Exchange waits, and 2 after
        /// OnReceive caught an OperationException. Exchange keeps looping while the value is 1.
        /// </summary>
        private int state = 0;
        /// <summary>
        /// Set only together with state 2, and rethrown by Exchange.
        /// </summary>
        private OperationException error = null;
        /// <summary>
        /// Created by the first non-null chunk and cleared at the start of every Exchange, so
        /// chunks never join an earlier reply.
        /// </summary>
        private MongoReply reply = null;
        /// <summary>
        /// Copies settings from the context: timeout, log file, verbosity, TLS use and optional
        /// firewall settings. The context is also kept for certificate checks.
        /// </summary>
        public ServerConnection(string host, int port, ExecutionContext context)
        {
            this.context = context;
            this.A(false);
            this.t(host);
            this.U(port);
            this.I(MongoHelper.t(context.Of("timeout"), 30));
            this.logFile = context.Of("logfile");
            // verbosity controls logging in Exchange. At 3 or more the request and reply are
            // logged as text; at 4 or more hex dumps of the raw bytes are added.
            this.verbosity = MongoHelper.t(context.Of("verbosity"), 0);
            // usessl chooses which of the strings "AUTOMATIC" or "NONE" is passed to k.
            bool useSsl = MongoHelper.s(context.Of("usessl"), false);
            if (useSsl)
            {
                this.k("AUTOMATIC");
            }
            else
            {
                this.k("NONE");
            }
            string firewallServer = context.Of("firewall_server");
            // All firewall settings are applied only when MongoHelper.PX returns false for
            // firewall_server. The port is read with the key "firewall_port" and the extra
            // argument "firewall".
            bool noFirewall = MongoHelper.PX(firewallServer);
            if (!noFirewall)
            {
                this.X(firewallServer);
                this.d(MongoHelper.X(context, "firewall_port", "firewall"));
                string firewallUser = context.Of("firewall_user");
                string firewallPassword = context.Of("firewall_password");
                // Credentials are set only when MongoHelper.Y returns false for firewall_user, and
                // the password is then passed as it was read.
                bool noUser = MongoHelper.Y(firewallUser);
                if (!noUser)
                {
                    this.M(firewallUser);
                    this.e(firewallPassword);
                }
                string firewallType = context.Of("firewall_type");
                // firewall_type values none, tunnel, socks4 and socks5 map to 0, 1, 2 and 3
                // through the StringUtil.n comparisons. Any other value leaves p uncalled.
                bool other = !StringUtil.n(firewallType, "none");
                if (!other)
                {
                    this.p(0);
                }
                else
                {
                    other = !StringUtil.n(firewallType, "tunnel");
                    if (!other)
                    {
                        this.p(1);
                    }
                    else
                    {
                        other = !StringUtil.n(firewallType, "socks4");
                        if (!other)
                        {
                            this.p(2);
                        }
                        else
                        {
                            other = !StringUtil.n(firewallType, "socks5");
                            if (!other)
                            {
                                this.p(3);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Called as data arrives. It collects the chunks into reply and sets state to 0 once
        /// IsComplete reports true, which ends the wait loop in Exchange.
        /// </summary>
        public override void OnReceive(byte[] data, bool last)
        {
            try
            {
                // A null chunk changes nothing, including state.
                bool check = data == null;
                if (!check)
                {
                    check = this.reply == null;
                    if (check)
                    {
                        this.reply = new MongoReply();
                    }
                    // Chunks go to AddData while the reply reports IsAwaitingData, and to
                    // AppendBuffer otherwise.
                    check = !this.reply.IsAwaitingData();
                    if (!check)
                    {
                        this.reply.AddData(data);
                    }
                    else
                    {
                        this.reply.AppendBuffer(data);
                    }
                    check = !this.reply.IsComplete();
                    if (!check)
                    {
                        this.state = 0;
                    }
                }
            }
            catch (OperationException ex)
            {
                this.state = 2;
                this.error = ex;
            }
        }
        /// <summary>
        /// accept is a one-element in/out array. Its current value goes to CertificateValidator.M
        /// together with the saved context, and the result is written back. Any exception writes
        /// false, which rejects the certificate.
        /// </summary>
        public override void ValidateCertificate(byte[] certificate, string host, string subject, string issuer, bool[] accept)
        {
            try
            {
                accept[0] = CertificateValidator.M(this.context, certificate, accept[0]);
            }
            catch (Exception)
            {
                accept[0] = false;
            }
        }
        /// <summary>
        /// Sends one request and, when waitForReply is true, waits for the reply that OnReceive
        /// builds. It returns the parsed reply, or null when no reply is awaited.
        /// </summary>
        public MongoReply Exchange(OpRequest request, bool waitForReply)
        {
            // All three shared fields are reset before sending, so a previous exchange's reply or
            // error can never be returned by this one.
            this.error = null;
            this.reply = null;
            this.state = 1;
            byte[] message = request.ToBytes();
            DateTimeFormatter deadline;
            int timeout;
            byte[] received;
            MongoReply result;
            bool skip;
            try
            {
                // Level 3 logs the request as text, and level 4 adds a hex dump of the bytes about
                // to be sent.
                skip = this.verbosity < 3;
                if (!skip)
                {
                    this.Log(request.ToString(), 3);
                }
                skip = this.verbosity < 4;
                if (!skip)
                {
                    this.LogBytes(message, 4);
                }
                this.q(message);
                skip = !waitForReply;
                if (!skip)
                {
                    // X() supplies the timeout. With a value of 0 or less, deadline stays null and
                    // the loop waits with no limit.
                    deadline = null;
                    timeout = this.X();
                    skip = timeout <= 0;
                    if (!skip)
                    {
                        deadline = DateTimeFormatter.G();
                        deadline.H(timeout);
                    }
                    // Each pass checks the deadline first, then calls V() and tests state again;
                    // only OnReceive moves state away from 1. CommandTimeout is thrown once Tl
                    // against a new G() value goes negative.
                    while (this.state == 1)
                    {
                        skip = deadline == null;
                        if (!skip)
                        {
                            skip = deadline.Tl(DateTimeFormatter.G()) >= 0;
                            if (!skip)
                            {
                                throw new MongoBsonException(ErrorMessages.CommandTimeout);
                            }
                        }
                        this.V();
                    }
                    // State 0 means a complete reply. Its raw bytes are dumped at level 4 before
                    // Parse builds the result.
                    skip = !(this.state == 0);
                    if (!skip)
                    {
                        skip = this.verbosity < 4 || this.reply == null;
                        if (!skip)
                        {
                            received = this.reply.GetBytes();
                            skip = this.verbosity < 4;
                            if (!skip)
                            {
                                this.LogBytes(received, 4);
                            }
                        }
                        result = this.reply.Parse();
                        return result;
                    }
                    // State 2 rethrows the exception stored by OnReceive. Without a stored error,
                    // SendingFailed is thrown.
                    skip = this.error == null;
                    if (!skip)
                    {
                        throw this.error;
                    }
                    throw new MongoBsonException(ErrorMessages.SendingFailed);
                }
                result = null;
            }
            finally
            {
                // The finally block logs the reply text at level 3 on every exit path, including
                // timeouts and errors, whenever a partial or complete reply exists.
                skip = this.verbosity < 3 || this.reply == null;
                if (!skip)
                {
                    this.Log(this.reply.ToString(), 3);
                }
            }
            return result;
        }
        /// <summary>
        /// Writes only when MongoHelper.PX returns false for the log file. Every exception from the
        /// logging call is swallowed, so logging never makes an exchange fail.
        /// </summary>
        private void Log(string message, int level)
        {
            bool noLog = MongoHelper.PX(this.logFile);
            if (!noLog)
            {
                try
                {
                    Logger.q(this.logFile).B(level, message, null);
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Hex dump in which each byte becomes two uppercase digits and a space. Example: 0x3F
        /// gives (0x3F &gt;&gt; 4) &amp; 15 = 3, which is '3', and 0x3F &amp; 15 = 15, which is
        /// 'F', so the output is "3F ".
        /// </summary>
        private void LogBytes(byte[] data, int level)
        {
            PathBuilder text = new PathBuilder();
            text.rT("Message Raw: \r\n");
            int column = 1;
            for (int index = 0; index < data.Length; index++)
            {
                byte value = data[index];
                text.rT(ServerConnection.HexDigits[(value >> 4) & 15]);
                text.rT(ServerConnection.HexDigits[value & 15]);
                text.rT(" ");
                // column starts at 1, so a line break follows bytes 16, 32 and so on, and never
                // comes before the first byte.
                bool notLineEnd = !(column % 16 == 0);
                if (!notLineEnd)
                {
                    text.rT("\r\n");
                }
                column++;
            }
            this.Log(text.ToString(), level);
        }
        /// <summary>
        /// Indexes 0 to 15 map a 4-bit value to its uppercase hexadecimal digit.
        /// </summary>
        private static char[] HexDigits = new char[]
        {        '0',
        '1',
        '2',
        '3',
        '4',
        '5',
        '6',
        '7',
        '8',
        '9',
        'A',
        'B',
        'C',
        'D',
        'E',
        'F'    };
    }
    /// <summary>
    /// Static helpers that build command documents for the "$cmd" collection and read fields from
    /// replies. Each reply reader throws on a null reply and, when ok is not 1.0, throws with the
    /// reply's code and error message.
    /// </summary>
    internal sealed class AuthCommands
    {
        /// <summary>
        /// getnonce with the value 1.0. Like every command here, it is sent as a query with
        /// numberToReturn -1 and slaveOk false.
        /// </summary>
        public static OpRequest GetNonceCommand(string database)
        {
            BsonDocument document = new BsonDocument();
            document.AppendDouble(AuthCommands.NonceCommandName, (double)1);
            OpRequest request = OpRequest.CreateQuery(database, AuthCommands.CommandCollection, document, -1, false);
            return request;
        }
        public static OpRequest IsMasterCommand(string database)
        {
            BsonDocument document = new BsonDocument();
            document.AppendDouble("isMaster", (double)1);
            OpRequest request = OpRequest.CreateQuery(database, AuthCommands.CommandCollection, document, -1, false);
            return request;
        }
        /// <summary>
        /// saslStart fixes the mechanism to SCRAM-SHA-1. The client-first text goes out as a binary
        /// payload after MongoHelper.BA with "UTF-8".
        /// </summary>
        public static OpRequest SaslStartCommand(string database, string payload)
        {
            BsonDocument document = new BsonDocument();
            document.AppendInt32("saslStart", 1);
            document.AppendString("mechanism", "SCRAM-SHA-1");
            document.AppendBinary("payload", new BsonBinary(MongoHelper.BA(payload, "UTF-8")));
            OpRequest request = OpRequest.CreateQuery(database, AuthCommands.CommandCollection, document, -1, false);
            return request;
        }
        /// <summary>
        /// saslContinue carries the conversation id from the previous reply and the raw payload
        /// bytes. AuthenticateScram sends an empty array for its last step.
        /// </summary>
        public static OpRequest SaslContinueCommand(string database, int conversationId, byte[] payload)
        {
            BsonDocument document = new BsonDocument();
            document.AppendInt32("saslContinue", 1);
            document.AppendInt32(AuthCommands.ConversationIdField, conversationId);
            document.AppendBinary(AuthCommands.PayloadField, new BsonBinary(payload));
            OpRequest request = OpRequest.CreateQuery(database, AuthCommands.CommandCollection, document, -1, false);
            return request;
        }
        /// <summary>
        /// Compares TB's form of the locally computed signature with the UTF-8 bytes of the reply's
        /// v= field. A length difference returns false, and so does the first byte that differs.
        /// </summary>
        public static bool SecureEquals(MongoReply reply, byte[] signature)
        {
            byte[] expected = MongoHelper.TB(signature);
            byte[] actual = MongoHelper.BA(AuthCommands.GetServerSignature(reply), "UTF-8");
            bool lengthDiffers = expected.Length != actual.Length;
            if (lengthDiffers)
            {
                return false;
            }
            for (int index = 0; index < expected.Length; index++)
            {
                if (expected[index] != actual[index])
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// AuthenticateScram passes ComputeMongoKey's string, the server salt and the iteration
        /// count here, and uses the result as the salted password.
        /// </summary>
        public static byte[] EncodeSignedPayload(string key, byte[] salt, int iterations)
        {
            BinaryEncoder encoder = new BinaryEncoder();
            encoder.d(0);
            encoder.I(1);
            encoder.n(160);
            encoder.q(key);
            encoder.G(salt);
            encoder.H(iterations);
            encoder.G();
            byte[] result = encoder.s();
            return result;
        }
        /// <summary>
        /// Called with the salted password and the tags "Client Key" and "Server Key" to get the
        /// two keys. Called again with storedKey or serverKey over authMessage to get the two
        /// signatures.
        /// </summary>
        public static byte[] EncodeWithTag(byte[] key, string data)
        {
            TaggedEncoder encoder = new TaggedEncoder();
            encoder.A(11);
            encoder.U(key);
            encoder.Y(data);
            encoder.o(false);
            encoder.V();
            byte[] result = encoder.l();
            return result;
        }
        /// <summary>
        /// AuthenticateScram derives storedKey from clientKey through this method.
        /// </summary>
        public static byte[] EncodeBytes(byte[] data)
        {
            TaggedEncoder encoder = new TaggedEncoder();
            encoder.A(0);
            encoder.V(data);
            encoder.o(false);
            encoder.V();
            byte[] result = encoder.l();
            return result;
        }
        /// <summary>
        /// ComputeMongoKey passes its joined bytes through here, and MongoHelper.rC turns the
        /// encoder output into the returned string.
        /// </summary>
        public static string EncodeBase64(byte[] data)
        {
            TaggedEncoder encoder = new TaggedEncoder();
            encoder.A(7);
            encoder.V(data);
            encoder.o(true);
            encoder.V();
            string result = MongoHelper.rC(encoder.l());
            return result;
        }
        /// <summary>
        /// Byte-wise XOR of two arrays of equal length; a length mismatch throws. Example: 0x0F and
        /// 0xFF give 0xF0. AuthenticateScram forms the client proof with it.
        /// </summary>
        public static byte[] XorBytes(byte[] first, byte[] second)
        {
            int length = first.Length;
            int otherLength = second.Length;
            byte[] result = new byte[length];
            bool lengthDiffers = length != otherLength;
            if (!lengthDiffers)
            {
                for (int index = 0; index < length; index++)
                {
                    result[index] = (byte)(first[index] ^ second[index]);
                }
                return result;
            }
            throw new MongoBsonException(ErrorMessages2.XorLengthMismatchMessage);
        }
        /// <summary>
        /// Returns a new array holding first's bytes and then second's; neither input changes.
        /// Example: {1,2} and {3} give {1,2,3}.
        /// </summary>
        public static byte[] ConcatBytes(byte[] first, byte[] second)
        {
            byte[] result = new byte[first.Length + second.Length];
            for (int index = 0; index < first.Length; index++)
            {
                result[index] = first[index];
            }
            for (int index = 0; index < second.Length; index++)
            {
                result[first.Length + index] = second[index];
            }
            return result;
        }
        /// <summary>
        /// The input is the user name, ":mongo:" and the password, joined as bytes. The encoded
        /// result is lower-cased before it feeds the salted password.
        /// </summary>
        public static string ComputeMongoKey(string user, string password)
        {
            byte[] data = AuthCommands.ConcatBytes(MongoHelper.BA(user, "UTF-8"), MongoHelper.BA(":mongo:", "UTF-8"));
            data = AuthCommands.ConcatBytes(data, MongoHelper.BA(password, "UTF-8"));
            string result = AuthCommands.EncodeBase64(data).ToLower();
            return result;
        }
        /// <summary>
        /// Each byte from MongoHelper.rG of a fresh random hex string maps to printable ASCII 33 to
        /// 125 through (b % 93) + 33. Example: byte 200 gives 14 + 33 = 47, which is '/'.
        /// </summary>
        public static string GenerateClientNonce()
        {
            PathBuilder text = new PathBuilder("");
            byte[] bytes = MongoHelper.rG(AuthCommands.GenerateRandomHex());
            for (int index = 0; index < bytes.Length; index++)
            {
                char ch = (char)((bytes[index] & 255) % 93 + 33);
                bool isComma = ch == ',';
                if (isComma)
                {
                    // A comma would split SCRAM attributes, so it is raised to '-'. Example: byte
                    // 11 gives 44, a comma, which becomes 45.
                    ch += '\u0001';
                }
                text.rT(ch);
            }
            string result = text.ToString();
            return result;
        }
        /// <summary>
        /// Draws 16 bytes from the platform RandomNumberGenerator and writes each as two lowercase
        /// hex digits, so the result always has 32 characters.
        /// </summary>
        public static string GenerateRandomHex()
        {
            byte[] bytes = new byte[16];
            using (System.Security.Cryptography.RandomNumberGenerator random = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            StringBuilder text = new StringBuilder();
            foreach (byte value in bytes)
            {
                text.Append(value.ToString("x2"));
            }
            string result = text.ToString();
            return result;
        }
        /// <summary>
        /// Appends the header as given, then the patterns "n={0},", "c={0}," and "r={0},", in that
        /// fixed order. Null or empty arguments are skipped, and channelBinding passes through
        /// MongoHelper.TX first.
        /// </summary>
        public static string BuildScramMessage(string header, string user, string channelBinding, string nonce)
        {
            PathBuilder text = new PathBuilder("");
            bool present = header != null && header.Length > 0;
            if (present)
            {
                text.rT(MongoHelper.BP("{0}", new string[]
                {
                    header
                }));
            }
            present = user != null && user.Length > 0;
            if (present)
            {
                text.rT(MongoHelper.BP("n={0},", new string[]
                {
                    user
                }));
            }
            present = channelBinding != null && channelBinding.Length > 0;
            if (present)
            {
                text.rT(MongoHelper.BP("c={0},", new string[]
                {
                    MongoHelper.TX(channelBinding)
                }));
            }
            present = nonce != null && nonce.Length > 0;
            if (present)
            {
                text.rT(MongoHelper.BP("r={0},", new string[]
                {
                    nonce
                }));
            }
            string message = text.ToString();
            // The last character, the trailing comma, is cut when user, channelBinding or nonce is
            // non-null. A header-only call keeps its text whole, and an empty message comes back
            // as "" because Substring gets end -1.
            present = user != null || channelBinding != null || nonce != null;
            string result;
            if (present)
            {
                result = AuthCommands.Substring(message, 0, message.Length - 1);
                return result;
            }
            result = message;
            return result;
        }
        /// <summary>
        /// Throws for a null reply, for an ok other than 1.0, and for a missing nonce field. The
        /// error text puts the code first and the message second.
        /// </summary>
        public static string GetNonceFromReply(MongoReply reply)
        {
            bool isNull = !(reply != null);
            if (!isNull)
            {
                double ok = reply.GetDouble(AuthCommands.OkField, (double)0);
                bool succeeded = ok == 1.0;
                if (!succeeded)
                {
                    string errorMessage = reply.GetString("ERRMSG", "");
                    int code = reply.GetInt("CODE", 0);
                    throw new MongoBsonException(MongoHelper.BP(ErrorMessages2.InvalidNonceMessage + ErrorMessages2.ErrorCodeFormat, new string[]
                    {
                        code.ToString(),
                        errorMessage
                    }));
                }
                string nonce = reply.GetString(AuthCommands.NonceField, null);
                bool hasNonce = nonce != null;
                if (!hasNonce)
                {
                    throw new MongoBsonException(ErrorMessages2.InvalidNonceMessage);
                }
                string result = nonce;
                return result;
            }
            throw new MongoBsonException(ErrorMessages2.NullReplyMessage);
        }
        /// <summary>
        /// A missing conversationId field yields 0 instead of an error.
        /// </summary>
        public static int GetConversationId(MongoReply reply)
        {
            bool isNull = !(reply != null);
            if (!isNull)
            {
                double ok = reply.GetDouble(AuthCommands.OkField, (double)0);
                bool succeeded = ok == 1.0;
                if (!succeeded)
                {
                    string errorMessage = reply.GetString("ERRMSG", "");
                    int code = reply.GetInt("CODE", 0);
                    throw new MongoBsonException(MongoHelper.BP(ErrorMessages2.InvalidConversationMessage + ErrorMessages2.ErrorCodeFormat, new string[]
                    {
                        code.ToString(),
                        errorMessage
                    }));
                }
                int result = reply.GetInt(AuthCommands.ConversationIdField, 0);
                return result;
            }
            throw new MongoBsonException(ErrorMessages2.NullReplyMessage);
        }
        /// <summary>
        /// A reply without maxWireVersion gives -1.
        /// </summary>
        public static int GetMaxWireVersion(MongoReply reply)
        {
            bool isNull = !(reply != null);
            if (!isNull)
            {
                double ok = reply.GetDouble(AuthCommands.OkField, (double)0);
                bool succeeded = ok == 1.0;
                if (!succeeded)
                {
                    string errorMessage = reply.GetString("ERRMSG", "");
                    int code = reply.GetInt("CODE", 0);
                    throw new MongoBsonException(MongoHelper.BP(ErrorMessages2.InvalidMaxWireVersionMessage + ErrorMessages2.ErrorCodeFormat, new string[]
                    {
                        code.ToString(),
                        errorMessage
                    }));
                }
                int result = reply.GetInt(AuthCommands.MaxWireVersionField, -1);
                return result;
            }
            throw new MongoBsonException(ErrorMessages2.NullReplyMessage);
        }
        /// <summary>
        /// A missing done field counts as false, so AuthenticateScram then returns false.
        /// </summary>
        public static bool IsSaslDone(MongoReply reply)
        {
            bool isNull = !(reply != null);
            if (!isNull)
            {
                double ok = reply.GetDouble(AuthCommands.OkField, (double)0);
                bool succeeded = ok == 1.0;
                if (!succeeded)
                {
                    string errorMessage = reply.GetString("ERRMSG", "");
                    int code = reply.GetInt("CODE", 0);
                    throw new MongoBsonException(MongoHelper.BP(ErrorMessages2.InvalidDoneMessage + ErrorMessages2.ErrorCodeFormat, new string[]
                    {
                        code.ToString(),
                        errorMessage
                    }));
                }
                bool done = reply.GetBool(AuthCommands.DoneField, false);
                bool result = done;
                return result;
            }
            throw new MongoBsonException(ErrorMessages2.NullReplyMessage);
        }
        /// <summary>
        /// A missing payload throws InvalidPayloadMessage. The payload bytes are turned into the
        /// returned string by MongoHelper.rC.
        /// </summary>
        public static string GetPayload(MongoReply reply)
        {
            bool isNull = !(reply != null);
            if (!isNull)
            {
                double ok = reply.GetDouble(AuthCommands.OkField, (double)0);
                bool succeeded = ok == 1.0;
                if (!succeeded)
                {
                    string errorMessage = reply.GetString("ERRMSG", "");
                    int code = reply.GetInt("CODE", 0);
                    throw new MongoBsonException(MongoHelper.BP(ErrorMessages2.InvalidPayloadMessage + ErrorMessages2.ErrorCodeFormat, new string[]
                    {
                        code.ToString(),
                        errorMessage
                    }));
                }
                BsonBinary payload = reply.GetObject(AuthCommands.PayloadField, null);
                bool hasPayload = payload != null;
                if (!hasPayload)
                {
                    throw new MongoBsonException(ErrorMessages2.InvalidPayloadMessage);
                }
                string result = MongoHelper.rC(payload.GetData());
                return result;
            }
            throw new MongoBsonException(ErrorMessages2.NullReplyMessage);
        }
        /// <summary>
        /// Checks each part that StringUtil.I returns for the payload and ",". The first part whose
        /// character just before its first '=' equals name wins. Example: in "s=xyz" the '=' sits
        /// at index 1 after 's', so name 's' yields "xyz".
        /// </summary>
        public static string GetScramField(MongoReply reply, char name, string missingMessage)
        {
            string payload;
            try
            {
                payload = AuthCommands.GetPayload(reply);
                bool isEmpty = payload == null || payload.Equals("");
                if (!isEmpty)
                {
                    string[] parts = StringUtil.I(payload, ",");
                    for (int index = 0; index < parts.Length; index++)
                    {
                        int position = parts[index].IndexOf("=");
                        bool matches = (position > 0 && parts[index].ToCharArray()[position - 1] == name);
                        if (matches)
                        {
                            string value = AuthCommands.Substring(parts[index], position + 1, parts[index].Length);
                            return value;
                        }
                    }
                }
            }
            catch (OperationException ex)
            {
                throw new MongoBsonException(ex.C());
            }
            throw new MongoBsonException(missingMessage);
        }
        /// <summary>
        /// Reads the combined client and server nonce from the r= attribute of the server-first
        /// payload.
        /// </summary>
        public static string GetServerNonce(MongoReply reply)
        {
            string result = AuthCommands.GetScramField(reply, 'r', ErrorMessages2.InvalidNonceMessage);
            return result;
        }
        /// <summary>
        /// Reads the s= attribute, which AuthenticateScram passes through MongoHelper.rw before
        /// use.
        /// </summary>
        public static string GetSalt(MongoReply reply)
        {
            string result = AuthCommands.GetScramField(reply, 's', ErrorMessages2.InvalidSaltMessage);
            return result;
        }
        /// <summary>
        /// Reads the v= attribute, which SecureEquals compares with the locally computed server
        /// signature.
        /// </summary>
        public static string GetServerSignature(MongoReply reply)
        {
            string result = AuthCommands.GetScramField(reply, 'v', ErrorMessages2.InvalidVerifierMessage);
            return result;
        }
        /// <summary>
        /// A non-numeric i= value is reported as InvalidIterationCountMessage. A value outside the
        /// int range raises OverflowException, which is not caught here.
        /// </summary>
        public static int GetIterationCount(MongoReply reply)
        {
            try
            {
                return int.Parse(AuthCommands.GetScramField(reply, 'i', ErrorMessages2.InvalidIterationCountMessage));
            }
            catch (FormatException)
            {
                throw new MongoBsonException(ErrorMessages2.InvalidIterationCountMessage);
            }
        }
        /// <summary>
        /// The key is md5hex(nonce + user + md5hex(user + ":mongo:" + password)), with each digest
        /// written as 32 lowercase hex characters. Only the user, the nonce and this key go into
        /// the document.
        /// </summary>
        public static OpRequest BuildAuthenticateCommand(string database, string user, string password, string nonce)
        {
            BsonDocument document = new BsonDocument();
            document.AppendDouble(AuthCommands.AuthenticateCommandName, 1.0);
            document.AppendString(AuthCommands.UserField, user);
            document.AppendString(AuthCommands.NonceField, nonce);
            document.AppendString(AuthCommands.KeyField, AuthCommands.Md5Hex(nonce + user + AuthCommands.Md5Hex(user + ":mongo:" + password)));
            OpRequest request = OpRequest.CreateQuery(database, AuthCommands.CommandCollection, document, -1, false);
            return request;
        }
        /// <summary>
        /// Copies characters from start up to but not including end, with end clamped to the text
        /// length. A start below 0 or above end yields "". Example: Substring("r=abc", 2, 5) gives
        /// "abc", and an end of 99 gives the same result.
        /// </summary>
        public static string Substring(string text, int start, int end)
        {
            PathBuilder builder = new PathBuilder("");
            int limit = (end < text.Length) ? end : text.Length;
            bool outOfRange = start < 0 || start > end;
            if (outOfRange)
            {
                string empty = "";
                return empty;
            }
            for (int index = start; index < limit; index++)
            {
                builder.rT(text[index]);
            }
            string result = builder.ToString();
            return result;
        }
        /// <summary>
        /// Returns true when ok is 1.0, and otherwise throws AuthenticationFailedMessage with the
        /// code and error message. It never returns false.
        /// </summary>
        public static bool CheckOkResult(MongoReply reply)
        {
            bool isNull = !(reply != null);
            if (!isNull)
            {
                double ok = reply.GetDouble(AuthCommands.OkField, (double)0);
                bool succeeded = ok == 1.0;
                if (!succeeded)
                {
                    string errorMessage = reply.GetString("ERRMSG", "");
                    int code = reply.GetInt("CODE", 0);
                    throw new MongoBsonException(MongoHelper.BP(ErrorMessages2.AuthenticationFailedMessage + ErrorMessages2.ErrorCodeFormat, new string[]
                    {
                        code.ToString(),
                        errorMessage
                    }));
                }
                bool result = true;
                return result;
            }
            throw new MongoBsonException(ErrorMessages2.NullReplyMessage);
        }
        /// <summary>
        /// Hashes the bytes from BsonWriter.EncodeUtf8 and writes each of the 16 digest bytes as
        /// two lowercase hex digits. Any failure, including a null digest from ComputeMd5, is
        /// rethrown wrapped in MongoBsonException.
        /// </summary>
        private static string Md5Hex(string text)
        {
            string result;
            try
            {
                byte[] data = BsonWriter.EncodeUtf8(text);
                byte[] hash = AuthCommands.ComputeMd5(data, 0, data.Length);
                PathBuilder builder = new PathBuilder();
                for (int index = 0; index < hash.Length; index++)
                {
                    string hex = string.Format("{0:x2}", hash[index]);
                    builder.rT(hex);
                }
                result = builder.ToString().ToLower();
            }
            catch (Exception ex)
            {
                throw new MongoBsonException(ex);
            }
            return result;
        }
        /// <summary>
        /// Returns null instead of throwing when data is null, when offset plus count exceeds the
        /// array, or when hashing fails.
        /// </summary>
        private static byte[] ComputeMd5(byte[] data, int offset, int count)
        {
            bool valid = data != null && data.Length >= offset + count;
            if (!valid)
            {
                byte[] none = null;
                return none;
            }
            try
            {
                System.Security.Cryptography.HashAlgorithm algorithm = System.Security.Cryptography.HashAlgorithm.Create("MD5");
                byte[] hash = algorithm.ComputeHash(data, offset, count);
                return hash;
            }
            catch (Exception)
            {
                byte[] none = null;
                return none;
            }
        }
        public AuthCommands()
        {
        }
        public static string SystemNamespaces = "system.namespaces";
        public static string SystemIndexes = "system.indexes";
        public static string SystemProfile = "system.profile";
        public static string SystemUsers = "system.users";
        public static string SystemJs = "system.js";
        /// <summary>
        /// Every command in this class is sent as a query on this collection of the target
        /// database.
        /// </summary>
        public static string CommandCollection = "$cmd";
        private static string NonceCommandName = "getnonce";
        private static string AuthenticateCommandName = "authenticate";
        private static string ConversationIdField = "conversationId";
        private static string MaxWireVersionField = "maxWireVersion";
        private static string PayloadField = "payload";
        private static string NonceField = "nonce";
        private static string DoneField = "done";
        private static string UserField = "user";
        private static string KeyField = "key";
        private static string OkField = "ok";
    }
    /// <summary>
    /// Holds four 32-bit fields, written and read in the order length, request id, response-to, op
    /// code. messageLength counts the header's own 16 bytes plus the body.
    /// </summary>
    internal sealed class MessageHeader
    {
        private int messageLength;
        private int requestId;
        private int responseTo;
        private int opCode;
        public MessageHeader(int opCode)
        {
            // 16 alone stands for an empty body, and SetBodyLength adds the body size. Example: a
            // 60-byte body gives 76.
            this.messageLength = 16;
            // requestId and responseTo stay 0 for every request OpRequest builds.
            this.requestId = 0;
            this.responseTo = 0;
            this.opCode = opCode;
        }
        public int GetMessageLength()
        {
            int result = this.messageLength;
            return result;
        }
        public int GetRequestId()
        {
            int result = this.requestId;
            return result;
        }
        public int GetResponseTo()
        {
            int result = this.responseTo;
            return result;
        }
        public int GetOpCode()
        {
            int result = this.opCode;
            return result;
        }
        public void SetMessageLength(int value)
        {
            this.messageLength = value;
        }
        public void SetBodyLength(int value)
        {
            this.SetMessageLength(16 + value);
        }
        /// <summary>
        /// Reads the fields in the same order WriteTo writes them. An IOException is wrapped in
        /// MongoBsonException.
        /// </summary>
        public void ReadFrom(ByteReader reader)
        {
            try
            {
                this.messageLength = reader.ReadInt32();
                this.requestId = reader.ReadInt32();
                this.responseTo = reader.ReadInt32();
                this.opCode = reader.ReadInt32();
            }
            catch (System.IO.IOException ex)
            {
                throw new MongoBsonException(ex);
            }
        }
        public void WriteTo(BsonWriter writer)
        {
            try
            {
                writer.WriteInt32(this.messageLength);
                writer.WriteInt32(this.requestId);
                writer.WriteInt32(this.responseTo);
                writer.WriteInt32(this.opCode);
            }
            catch (System.IO.IOException ex)
            {
                throw new MongoBsonException(ex);
            }
        }
    }
    /// <summary>
    /// The body of one request. Subclasses must keep GetLength equal to the bytes WriteBody
    /// produces, because OpRequest stores GetLength in the header before anything is written.
    /// </summary>
    internal abstract class WireMessage : BsonDocument
    {
        protected internal int Flags;
        protected internal WireMessage()
        {
            this.Flags = 0;
        }
        public virtual int GetLength()
        {
            int length = 0;
            return length;
        }
        public virtual void WriteBody(BsonWriter writer)
        {
        }
        /// <summary>
        /// Stores flags in Flags. OpRequest calls it after construction to apply option bits.
        /// </summary>
        public void GetTypeName(int flags)
        {
            this.Flags = flags;
        }
    }
    internal sealed class QueryMessage : WireMessage
    {
        private string fullCollectionName;
        private int numberToSkip;
        private int numberToReturn;
        private BsonDocument query;
        private BsonDocument returnFieldsSelector;
        /// <summary>
        /// fullCollectionName is the database and collection joined by a dot, so "admin" and "$cmd"
        /// give "admin.$cmd".
        /// </summary>
        public QueryMessage(int flags, string database, string collection, BsonDocument query, int numberToSkip, int numberToReturn, BsonDocument returnFieldsSelector)
        {
            this.Flags = flags;
            this.fullCollectionName = database + "." + collection;
            this.numberToSkip = numberToSkip;
            this.numberToReturn = numberToReturn;
            this.query = query;
            this.returnFieldsSelector = returnFieldsSelector;
        }
        /// <summary>
        /// Mirrors WriteBody: 4 bytes for flags, the name as a C string, 4 bytes each for the skip
        /// and return counts, the query, and the selector only when present.
        /// </summary>
        public override int GetLength()
        {
            int length = 4;
            length += BsonValue.GetStringSize(this.fullCollectionName, true);
            length += 4;
            length += 4;
            length += this.query.GetSize();
            bool hasSelector = this.returnFieldsSelector != null;
            int result;
            if (hasSelector)
            {
                length += this.returnFieldsSelector.GetSize();
            }
            result = length;
            return result;
        }
        public override void WriteBody(BsonWriter writer)
        {
            try
            {
                writer.WriteInt32(this.Flags);
                writer.WriteCString(this.fullCollectionName);
                writer.WriteInt32(this.numberToSkip);
                writer.WriteInt32(this.numberToReturn);
                // The header length depends on each document's GetSize matching the length of the
                // bytes serialized here.
                BsonSerializer serializer = new BsonSerializer();
                byte[] queryBytes = serializer.Serialize(this.query);
                writer.WriteBytes(queryBytes);
                bool hasSelector = this.returnFieldsSelector != null;
                if (hasSelector)
                {
                    byte[] selectorBytes = serializer.Serialize(this.returnFieldsSelector);
                    writer.WriteBytes(selectorBytes);
                }
            }
            catch (System.IO.IOException ex)
            {
                throw new MongoBsonException(ex);
            }
        }
        public override string ToString()
        {
            string result = "QueryMessage Query:\r\n" + this.query.ToString();
            return result;
        }
    }
    internal sealed class GetMoreMessage : WireMessage
    {
        private string fullCollectionName;
        private int numberToReturn;
        private long cursorId;
        public GetMoreMessage(string database, string collection, int numberToReturn, long cursorId)
        {
            this.fullCollectionName = database + "." + collection;
            this.numberToReturn = numberToReturn;
            this.cursorId = cursorId;
        }
        /// <summary>
        /// Counts 4 bytes for the leading zero, the name, 4 bytes for numberToReturn and 8 for the
        /// 64-bit cursor id. Flags is never written for this message.
        /// </summary>
        public override int GetLength()
        {
            int length = 4;
            length += BsonValue.GetStringSize(this.fullCollectionName, true);
            length += 4;
            length += 8;
            int result = length;
            return result;
        }
        public override void WriteBody(BsonWriter writer)
        {
            try
            {
                writer.WriteInt32(0);
                writer.WriteCString(this.fullCollectionName);
                writer.WriteInt32(this.numberToReturn);
                writer.WriteInt64(this.cursorId);
            }
            catch (System.IO.IOException ex)
            {
                throw new MongoBsonException(ex);
            }
        }
    }
    internal sealed class UpdateMessage : WireMessage
    {
        private string fullCollectionName;
        private BsonDocument selector;
        private BsonDocument update;
        public UpdateMessage(string database, string collection, BsonDocument update, BsonDocument selector)
        {
            this.Flags = 0;
            this.fullCollectionName = database + "." + collection;
            this.update = update;
            this.selector = selector;
        }
        /// <summary>
        /// Wire order is reserved zero, name, Flags, selector, update, although the constructor
        /// takes update before selector. Both documents must be non-null because GetLength calls
        /// GetSize on them.
        /// </summary>
        public override int GetLength()
        {
            int length = 4;
            length += BsonValue.GetStringSize(this.fullCollectionName, true);
            length += 4;
            length += this.selector.GetSize();
            length += this.update.GetSize();
            int result = length;
            return result;
        }
        public override void WriteBody(BsonWriter writer)
        {
            try
            {
                writer.WriteInt32(0);
                writer.WriteCString(this.fullCollectionName);
                writer.WriteInt32(this.Flags);
                BsonSerializer serializer = new BsonSerializer();
                byte[] selectorBytes = serializer.Serialize(this.selector);
                writer.WriteBytes(selectorBytes);
                byte[] updateBytes = serializer.Serialize(this.update);
                writer.WriteBytes(updateBytes);
            }
            catch (System.IO.IOException ex)
            {
                throw new MongoBsonException(ex);
            }
        }
        public override string ToString()
        {
            PathBuilder text = new PathBuilder();
            text.rT("UpdateMessage Selector:\r\n" + this.selector.ToString()).rT("\r\n");
            text.rT("UpdateMessage UpdateRecord:\r\n" + this.update.ToString()).rT("\r\n");
            string result = text.ToString();
            return result;
        }
    }
    internal sealed class InsertMessage : WireMessage
    {
        private string fullCollectionName;
        private BsonDocument[] documents;
        public InsertMessage(string database, string collection, BsonDocument[] documents)
        {
            this.Flags = 0;
            this.fullCollectionName = database + "." + collection;
            this.documents = documents;
        }
        /// <summary>
        /// Flags, the name, and then every document back to back with no count field. An empty
        /// array gives just flags plus the name, and a null array fails.
        /// </summary>
        public override int GetLength()
        {
            int length = 4;
            length += BsonValue.GetStringSize(this.fullCollectionName, true);
            for (int index = 0; index < this.documents.Length; index++)
            {
                length += this.documents[index].GetSize();
            }
            int result = length;
            return result;
        }
        public override void WriteBody(BsonWriter writer)
        {
            try
            {
                writer.WriteInt32(this.Flags);
                writer.WriteCString(this.fullCollectionName);
                BsonSerializer serializer = new BsonSerializer();
                for (int index = 0; index < this.documents.Length; index++)
                {
                    byte[] documentBytes = serializer.Serialize(this.documents[index]);
                    writer.WriteBytes(documentBytes);
                }
            }
            catch (System.IO.IOException ex)
            {
                throw new MongoBsonException(ex);
            }
        }
        public override string ToString()
        {
            PathBuilder text = new PathBuilder();
            for (int index = 0; index < this.documents.Length; index++)
            {
                text.rT("InsertMessage InsertRecord:\r\n" + this.documents[index].ToString()).rT("\r\n");
            }
            string result = text.ToString();
            return result;
        }
    }
    internal sealed class DeleteMessage : WireMessage
    {
        private string fullCollectionName;
        private BsonDocument selector;
        public DeleteMessage(string database, string collection, BsonDocument selector)
        {
            this.Flags = 0;
            this.fullCollectionName = database + "." + collection;
            this.selector = selector;
        }
        /// <summary>
        /// Reserved zero, name and Flags, then the selector only when it is non-null, matching
        /// WriteBody.
        /// </summary>
        public override int GetLength()
        {
            int length = 4;
            length += BsonValue.GetStringSize(this.fullCollectionName, true);
            length += 4;
            bool hasSelector = this.selector != null;
            int result;
            if (hasSelector)
            {
                length += this.selector.GetSize();
            }
            result = length;
            return result;
        }
        public override void WriteBody(BsonWriter writer)
        {
            try
            {
                writer.WriteInt32(0);
                writer.WriteCString(this.fullCollectionName);
                writer.WriteInt32(this.Flags);
                bool hasSelector = this.selector != null;
                if (hasSelector)
                {
                    BsonSerializer serializer = new BsonSerializer();
                    byte[] selectorBytes = serializer.Serialize(this.selector);
                    writer.WriteBytes(selectorBytes);
                }
            }
            catch (System.IO.IOException ex)
            {
                throw new MongoBsonException(ex);
            }
        }
        public override string ToString()
        {
            PathBuilder text = new PathBuilder();
            text.rT("DeleteMessage Selector:\r\n" + this.selector.ToString()).rT("\r\n");
            string result = text.ToString();
            return result;
        }
    }
    /// <summary>
    /// Only the static factories create instances. Each one sets the message first and then a
    /// header whose length comes from that message.
    /// </summary>
    internal sealed class OpRequest
    {
        private MessageHeader header;
        private WireMessage message;
        private OpRequest()
        {
        }
        public static OpRequest CreateQuery(string database, string collection, BsonDocument query, int numberToReturn, bool slaveOk)
        {
            OpRequest request = OpRequest.BuildQuery(database, collection, query, 0, numberToReturn, null, slaveOk);
            return request;
        }
        /// <summary>
        /// slaveOk sets the bit with value 4 in the query flags; otherwise flags stay 0. Op code
        /// 2004 is paired with QueryMessage.
        /// </summary>
        public static OpRequest BuildQuery(string database, string collection, BsonDocument query, int numberToSkip, int numberToReturn, BsonDocument returnFieldsSelector, bool slaveOk)
        {
            OpRequest request = new OpRequest();
            int flags = 0;
            bool noSlaveOk = !slaveOk;
            if (!noSlaveOk)
            {
                flags |= 4;
            }
            request.message = new QueryMessage(flags, database, collection, query, numberToSkip, numberToReturn, returnFieldsSelector);
            request.header = new MessageHeader(2004);
            request.header.SetBodyLength(request.message.GetLength());
            OpRequest result = request;
            return result;
        }
        /// <summary>
        /// Op code 2005 is paired with GetMoreMessage, and no flags are set.
        /// </summary>
        public static OpRequest CreateGetMore(string database, string collection, int numberToReturn, long cursorId)
        {
            OpRequest request = new OpRequest();
            request.message = new GetMoreMessage(database, collection, numberToReturn, cursorId);
            request.header = new MessageHeader(2005);
            request.header.SetBodyLength(request.message.GetLength());
            OpRequest result = request;
            return result;
        }
        /// <summary>
        /// upsert sets bit value 1 and multiupdate sets bit value 2, so both together give flags 3.
        /// Op code 2001 is used.
        /// </summary>
        public static OpRequest CreateUpdate(string database, string collection, BsonDocument update, BsonDocument selector, ElementDictionary options)
        {
            OpRequest request = new OpRequest();
            request.message = new UpdateMessage(database, collection, update, selector);
            int flags = 0;
            bool notSet = !OpRequest.HasOption(options, "upsert");
            if (!notSet)
            {
                flags |= 1;
            }
            notSet = !OpRequest.HasOption(options, "multiupdate");
            if (!notSet)
            {
                flags |= 2;
            }
            // Flags are applied after construction. They do not change GetLength, so their order
            // relative to SetBodyLength does not matter.
            request.message.GetTypeName(flags);
            request.header = new MessageHeader(2001);
            request.header.SetBodyLength(request.message.GetLength());
            OpRequest result = request;
            return result;
        }
        /// <summary>
        /// continueonerror sets bit value 1, and op code 2002 is used.
        /// </summary>
        public static OpRequest CreateInsert(string database, string collection, BsonDocument[] documents, ElementDictionary options)
        {
            OpRequest request = new OpRequest();
            request.message = new InsertMessage(database, collection, documents);
            int flags = 0;
            bool notSet = !OpRequest.HasOption(options, "continueonerror");
            if (!notSet)
            {
                flags |= 1;
            }
            request.message.GetTypeName(flags);
            request.header = new MessageHeader(2002);
            request.header.SetBodyLength(request.message.GetLength());
            OpRequest result = request;
            return result;
        }
        /// <summary>
        /// singleremove sets bit value 1, and op code 2006 is used.
        /// </summary>
        public static OpRequest CreateDelete(string database, string collection, BsonDocument selector, ElementDictionary options)
        {
            OpRequest request = new OpRequest();
            request.message = new DeleteMessage(database, collection, selector);
            int flags = 0;
            bool notSet = !OpRequest.HasOption(options, "singleremove");
            if (!notSet)
            {
                flags |= 1;
            }
            request.message.GetTypeName(flags);
            request.header = new MessageHeader(2006);
            request.header.SetBodyLength(request.message.GetLength());
            OpRequest result = request;
            return result;
        }
        public WireMessage GetMessage()
        {
            WireMessage result = this.message;
            return result;
        }
        /// <summary>
        /// Writes the header first and then the body into one BsonWriter. The header's length was
        /// fixed when the factory ran.
        /// </summary>
        public byte[] ToBytes()
        {
            BsonWriter writer = new BsonWriter();
            this.header.WriteTo(writer);
            this.message.WriteBody(writer);
            byte[] result = writer.ToArray();
            return result;
        }
        /// <summary>
        /// Looks up the upper-cased name, so callers must store their keys upper-cased. A present
        /// key's value is cast to bool, and a non-bool value throws InvalidCastException. options
        /// must not be null.
        /// </summary>
        private static bool HasOption(ElementDictionary options, string name)
        {
            string key = name.ToUpper();
            bool result;
            bool found = options.ContainsKey(key);
            if (found)
            {
                result = (bool)options.k(key);
                return result;
            }
            result = false;
            return result;
        }
        /// <summary>
        /// Used by Exchange's level-3 logging. It prints the header fields and then the message's
        /// own ToString.
        /// </summary>
        public override string ToString()
        {
            PathBuilder text = new PathBuilder();
            text.rT("RequestHeader\r\n");
            text.rT("MessageLength: ").rT(this.header.GetMessageLength()).rT("\r\n");
            text.rT("OpCode: ").rT(this.header.GetOpCode()).rT("\r\n");
            text.rT("RequestId: ").rT(this.header.GetRequestId()).rT("\r\n");
            text.rT("ResponseTo: ").rT(this.header.GetResponseTo()).rT("\r\n");
            text.rT("RequestBody\r\n");
            text.rT(this.GetMessage().ToString()).rT("\r\n");
            string result = text.ToString();
            return result;
        }
    }
}
