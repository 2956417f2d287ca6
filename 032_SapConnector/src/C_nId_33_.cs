/*
 * Builds and reads NTLM messages for a client handshake, or hands the whole exchange to the system
 * NTLM layer. Authenticate is the entry point. With an empty token it returns a negotiate message.
 * With the server's challenge token it parses the challenge and returns an authenticate message.
 * Along the way it derives the session, signing and sealing keys that UnwrapMessage later uses to
 * decrypt sealed messages. negotiatedFlags is first set by the negotiate step and then replaced by
 * the server's flags. Every later key decision reads it, so the negotiate, challenge and unwrap
 * calls must come in that order. AvPair and ChannelBindings serialize the small structures placed
 * inside the authenticate message, and NativeNtlmHandler converts the boxed handles for the system
 * calls.
 */
namespace SapConnector
{
    using System;
    using System.Security.Cryptography;
    using nsoftware.Sys.Internal.Public;
    
    /// <summary>
    /// <p>Implements the NTLM challenge-response authentication procedure.</p>
    /// </summary>
    internal sealed class NtlmAuthenticator : PlatformInfo
    {
        
        /// <summary>
        /// Flag word sent in the negotiate message, then overwritten with the server's flags when
        /// the challenge is parsed; each response, session-key and key-length choice below tests
        /// bits of it.
        /// </summary>
        private int negotiatedFlags = 0;
        /// <summary>
        /// Selects which sealing key UnwrapMessage uses and makes the managed Authenticate path
        /// return an empty token instead of building messages.
        /// </summary>
        private bool isServer = false;
        /// <summary>
        /// RC4 decryptors are created lazily on first unwrap and then kept, so the keystream
        /// carries on across successive sealed messages.
        /// </summary>
        private ICryptoTransform clientSealingDecryptor = null;
        private ICryptoTransform serverSealingDecryptor = null;
        /// <summary>
        /// Filled only by CreateAuthenticateMessage, when flag 16 (signing) or 32 (sealing) is
        /// negotiated; they stay null otherwise.
        /// </summary>
        private byte[] clientSigningKey = null;
        private byte[] clientSealingKey = null;
        private byte[] serverSigningKey = null;
        private byte[] serverSealingKey = null;
        /// <summary>
        /// Encoding for domain, user, workstation and target name strings: reset to ASCII by the
        /// negotiate step and switched to UTF-16 when the server sets flag 1.
        /// </summary>
        private string charset = "ASCII";
        /// <summary>
        /// Credentials remembered from the last Authenticate call; the response and hash methods
        /// read these fields rather than their own arguments.
        /// </summary>
        private string user = "";
        private string domain = "";
        private string password = "";
        /// <summary>
        /// Sent in both messages; when it is empty, the negotiate step fills it with the uppercased
        /// local host name.
        /// </summary>
        private string workstation = "";
        private string hostName = "";
        /// <summary>
        /// When true, Authenticate, UnwrapMessage and ReleaseHandles go through NativeNtlmHandler
        /// instead of the managed code.
        /// </summary>
        private bool useSystemNtlm = false;
        private bool nativeOption = false;
        /// <summary>
        /// Only affects the plain (non-524288) response path: true copies the NT response into the
        /// LM slot, false computes a real LM-hash response.
        /// </summary>
        private bool sendNtResponse = true;
        /// <summary>
        /// Boxed handles owned by the system path; they are updated by reference in
        /// NativeNtlmHandler and freed in ReleaseHandles or when a new handshake starts.
        /// </summary>
        private object credentialsHandle = null;
        private object contextHandle = null;
        private int nativeFlags = 0;
        private bool ntlmV2Enabled = false;
        private bool keyExchangeEnabled = false;
        private CertificateHolder channelCertificate = null;
        
        /// <summary>
        /// The trailing NUL is part of each magic string and is included in the bytes hashed by
        /// GetSigningKey and GetSealingKey.
        /// </summary>
        private static string ClientSigningMagic = "session key to client-to-server signing key magic constant\0";
        
        private static string ClientSealingMagic = "session key to client-to-server sealing key magic constant\0";
        
        private static string ServerSigningMagic = "session key to server-to-client signing key magic constant\0";
        
        private static string ServerSealingMagic = "session key to server-to-client sealing key magic constant\0";
        
        /// <summary>
        /// Bit 31 of the flag word; GetSealingKey tests it to pick a 7-byte rather than 5-byte key,
        /// or the other fixed tail bytes on the older path. It is also OR-ed into the initial
        /// negotiate flags.
        /// </summary>
        private static uint NegotiateKey56 = ((uint)(2147483648));
        
        /// <summary>
        /// Version fields written into both messages by WriteVersion.
        /// </summary>
        private static byte ProductMajorVersion = ((byte)(0));
        
        private static byte ProductMinorVersion = ((byte)(0));
        
        private static int ProductBuild = 0;
        
        private static int NtlmRevision = 15;
        
        /// <summary>
        /// Eight-byte block that both halves of the LM hash DES-encrypt in GetLmHash.
        /// </summary>
        private static byte[] LmMagic = new byte[] {
                75,
                71,
                83,
                33,
                64,
                35,
                36,
                37};
        
        /// <summary>
        /// Byte sequence that IsSupportedMechanism searches for inside the mechanism string's
        /// bytes.
        /// </summary>
        private static byte[] KerberosOid = new byte[] {
                42,
                134,
                72,
                134,
                247,
                18,
                1,
                2,
                2};
        
        /// <summary>
        /// isServer and useSystemNtlm are fixed for the object's lifetime; nativeOption is only
        /// passed through to the system token call.
        /// </summary>
        public NtlmAuthenticator(bool isServer, bool useSystemNtlm, bool nativeOption)
        {
            this.isServer = isServer;
            this.useSystemNtlm = useSystemNtlm;
            this.nativeOption = nativeOption;
        }
        
        /// <summary>
        /// Read only by the plain NTLMv1 branch of CreateAuthenticateMessage.
        /// </summary>
        public void SetSendNtResponse(bool value)
        {
            sendNtResponse = value;
        }
        
        /// <summary>
        /// Setting a certificate makes NTLMv2 responses carry a channel-binding AvPair derived from
        /// it; null leaves it out.
        /// </summary>
        public void SetChannelCertificate(CertificateHolder certificate)
        {
            channelCertificate = certificate;
        }
        
        /// <summary>
        /// The finalizer releases any system handles not freed explicitly; ReleaseHandles
        /// suppresses it once it has run.
        /// </summary>
        ~NtlmAuthenticator()
        {
            this.ReleaseHandles();
        }
        
        /// <summary>
        /// <p>Removes the <code>SecHandle</code> entries that were created during the lifetime of this object,
        /// thus cleaning up any memory that system NTLM resources are using.</p>
        /// </summary>
        public void ReleaseHandles()
        {
            // Calls FreeHandles whenever the system path is in use or either handle is still set;
            // it skips the call only when all three checks say there is nothing to free.
            bool condition = !useSystemNtlm && this.credentialsHandle == null && this.contextHandle == null;
            if (!condition)
            {
                NativeNtlmHandler.FreeHandles(ref this.credentialsHandle, ref this.contextHandle);
            }
            // Suppressing finalization here means the finalizer cannot free the handles a second
            // time.
            System.GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Returns false for a null or empty mechanism; otherwise it searches the mechanism's bytes
        /// for KerberosOid.
        /// </summary>
        public static bool IsSupportedMechanism(string mechanism)
        {
            bool result;
            bool condition = !BufferHelper.IsNullOrEmpty(mechanism);
            if (!condition)
            {
                return false;
            }
            result = ByteBuffer.IndexOf(BufferHelper.ToBytes(mechanism), KerberosOid) > 0;
            return result;
        }
        
        /// <summary>
        /// Produces the next outgoing token. The token argument must not be null, because its
        /// length picks the step: empty means a new handshake, non-empty is the peer's reply.
        /// </summary>
        public byte[] Authenticate(string mechanism, string user, string domain, string password, string hostName, byte[] token, object context)
        {
            int separator;
            bool condition = !(domain.Length == 0);
            if (!condition)
            {
                separator = user.IndexOf("\\");
                condition = separator <= -1;
                if (!condition)
                {
                    domain = BufferHelper.Substring(user, 0, separator);
                    user = BufferHelper.Substring(user, separator + 1);
                }
                else
                {
                    separator = user.IndexOf("@");
                    condition = separator <= -1;
                    if (!condition)
                    {
                        domain = BufferHelper.Substring(user, separator + 1);
                        user = BufferHelper.Substring(user, 0, separator);
                    }
                }
            }
            // The caller's credentials replace the cached fields, which later hashing reads
            // through this.user, this.password and so on.
            condition = user.Equals(this.user) && domain.Equals(this.domain) && password.Equals(this.password) && hostName.Equals(this.hostName);
            if (!condition)
            {
                this.user = user;
                this.domain = domain;
                this.password = password;
                this.hostName = hostName;
            }
            // The system path is taken when useSystemNtlm is set, or when both user and password
            // are empty so that managed hashing has nothing to work with.
            condition = (this.user.Length != 0 || this.password.Length != 0) && !this.useSystemNtlm;
            byte[] result;
            if (!condition)
            {
                // An empty token starts a fresh handshake, so the handles from an earlier context
                // are freed before new ones are acquired.
                condition = !(token.Length == 0);
                if (!condition)
                {
                    NativeNtlmHandler.FreeHandles(ref this.credentialsHandle, ref this.contextHandle);
                }
                result = NativeNtlmHandler.GetAuthenticationToken(mechanism, hostName, user, domain, password, token, this.isServer, ref this.credentialsHandle, ref this.contextHandle, context, this.nativeOption, nativeFlags);
                return result;
            }
            // In the managed path, a server gets an empty token, and a client gets type 1 on an
            // empty token or type 3 built from the server's challenge.
            condition = this.isServer;
            if (!condition)
            {
                condition = !(token.Length == 0);
                if (!condition)
                {
                    result = this.CreateNegotiateMessage();
                }
                else
                {
                    result = this.CreateAuthenticateMessage(token);
                }
            }
            else
            {
                result = PlatformInfo.EmptyBytes;
            }
            return result;
        }
        
        /// <summary>
        /// Builds the RC4 decryptor once from serverSealingKey; it does nothing when it already
        /// exists or no key was derived.
        /// </summary>
        private void InitServerDecryptor()
        {
            Rc4Cipher cipher;
            bool condition = this.serverSealingDecryptor != null || this.serverSealingKey == null;
            if (!condition)
            {
                cipher = new Rc4Cipher();
                try
                {
                    cipher.SetKey(serverSealingKey);
                    serverSealingDecryptor = cipher.CreateDecryptor();
                }
                catch (CryptographicException ex)
                {
                    throw new ConnectionException2(ex);
                }
            }
        }
        
        private void InitClientDecryptor()
        {
            Rc4Cipher cipher;
            bool condition = this.clientSealingDecryptor != null || this.clientSealingKey == null;
            if (!condition)
            {
                cipher = new Rc4Cipher();
                try
                {
                    cipher.SetKey(clientSealingKey);
                    clientSealingDecryptor = cipher.CreateDecryptor();
                }
                catch (CryptographicException ex)
                {
                    throw new ConnectionException2(ex);
                }
            }
        }
        
        /// <summary>
        /// Decrypts an incoming sealed message. With system NTLM the context handle does the work,
        /// the result flag goes into success[0], and offset is passed through. In the managed path
        /// the first 16 bytes are taken as the signature and the rest is RC4-decrypted with the
        /// peer's sealing key. If no sealing key was derived, the output array is returned unfilled
        /// (all zeros).
        /// </summary>
        public byte[] UnwrapMessage(byte[] message, int offset, bool[] success)
        {
            bool decrypted;
            byte[] output, signature;
            ICryptoTransform decryptor;
            byte[] result;
            bool condition = !useSystemNtlm;
            if (!condition)
            {
                decrypted = false;
                output = NativeNtlmHandler.DecryptMessage(this.contextHandle, message, offset, ref decrypted);
                success[0] = decrypted;
                result = output;
            }
            else
            {
                // Output length is the message length minus the 16-byte signature; for example, a
                // 116-byte message yields 100 decrypted bytes.
                signature = BufferHelper.SubArray(message, 0, 16);
                output = new byte[message.Length - signature.Length];
                decryptor = null;
                // A server decrypts client-to-server traffic with the client sealing key, and a
                // client uses the server key.
                condition = !isServer;
                if (!condition)
                {
                    this.InitClientDecryptor();
                    decryptor = this.clientSealingDecryptor;
                }
                else
                {
                    this.InitServerDecryptor();
                    decryptor = this.serverSealingDecryptor;
                }
                try
                {
                    condition = decryptor == null;
                    if (!condition)
                    {
                        // TransformBlock on the cached decryptor continues the RC4 keystream from
                        // the previous message, so messages must be unwrapped in the order they
                        // were sealed.
                        decryptor.TransformBlock(message, signature.Length, output.Length, output, 0);
                    }
                }
                catch (System.Exception ex)
                {
                    throw new ConnectionException2(ex);
                }
                result = output;
            }
            return result;
        }
        
        public void SetNtlmV2Enabled(bool value)
        {
            this.ntlmV2Enabled = value;
        }
        
        public bool IsNtlmV2Enabled()
        {
            bool value = this.ntlmV2Enabled;
            return value;
        }
        
        public void SetKeyExchangeEnabled(bool value)
        {
            this.keyExchangeEnabled = value;
        }
        
        public bool IsKeyExchangeEnabled()
        {
            bool value = this.keyExchangeEnabled;
            return value;
        }
        
        /// <summary>
        /// Appends the 8-byte version structure: major, minor, 16-bit build, three zero bytes, then
        /// the revision byte.
        /// </summary>
        private static void WriteVersion(SshBlobReader message)
        {
            message.AppendByte(NtlmAuthenticator.ProductMajorVersion);
            message.AppendByte(NtlmAuthenticator.ProductMinorVersion);
            message.AppendInt16(NtlmAuthenticator.ProductBuild);
            message.AppendBytes(new byte[3]);
            message.AppendInt8(NtlmAuthenticator.NtlmRevision);
        }
        
        /// <summary>
        /// Encodes text and writes it as a field; the flag bit is set only when the encoded bytes
        /// are non-empty.
        /// </summary>
        private static void WriteOptionalString(SshBlobReader message, string text, string encoding, int offset, int[] flags, int flag)
        {
            NtlmAuthenticator.WriteOptionalField(message, NtlmAuthenticator.EncodeString(text, encoding), offset, flags, flag);
        }
        
        /// <summary>
        /// flags is a one-element array so the caller's flag word can be updated in place.
        /// </summary>
        private static void WriteOptionalField(SshBlobReader message, byte[] data, int offset, int[] flags, int flag)
        {
            bool condition = (data.Length <= 0);
            if (!condition)
            {
                NtlmAuthenticator.WriteField(message, data, offset);
                flags[0] = flags[0] | flag;
            }
        }
        
        private static void WriteStringField(SshBlobReader message, string text, string encoding, int offset)
        {
            NtlmAuthenticator.WriteField(message, NtlmAuthenticator.EncodeString(text, encoding), offset);
        }
        
        /// <summary>
        /// Fills the 8-byte field header at offset with a 16-bit length, the same 16-bit length
        /// again, and the 32-bit position where the payload will go (the current message length),
        /// then appends the payload. For example, 6 domain bytes on a 40-byte message give 6, 6,
        /// 40, and the data lands at bytes 40 to 45. Empty data leaves the zero placeholder
        /// unchanged.
        /// </summary>
        private static void WriteField(SshBlobReader message, byte[] data, int offset)
        {
            bool condition = data.Length <= 0;
            if (!condition)
            {
                message.SetInt16At(offset, data.Length);
                message.SetInt16At(offset + 2, data.Length);
                message.SetInt32At(offset + 4, message.GetLength());
                message.AppendBytes(data);
            }
        }
        
        /// <summary>
        /// Builds the type 1 message. After the header come a 32-bit flags slot and two 8-byte
        /// field headers at offsets 16 and 24, then the version. The domain and workstation
        /// payloads are appended after these. It also resets charset and records the offered flags
        /// in negotiatedFlags.
        /// </summary>
        private byte[] CreateNegotiateMessage()
        {
            SshBlobReader message = new BlobBuffer();
            message.AppendString("");
            // Message type 1, followed by a zero placeholder for the flags at offset 12.
            message.AppendInt32(1);
            message.AppendInt32(0);
            message.AppendInt64(0L);
            message.AppendInt64(0L);
            charset = "ASCII";
            string localHost = "";
            // Failure to get the local host name is ignored, leaving an empty name.
            try
            {
                localHost = HashtableHelper.GetLocalHostName();
            }
            catch (System.Exception)
            {
            }
            int[] flags;
            byte[] result;
            bool condition = !isServer;
            if (!condition)
            {
                hostName = localHost;
            }
            else
            {
                // A workstation already set is kept; otherwise the uppercased local host name is
                // used.
                condition = workstation.Length > 0;
                if (!condition)
                {
                    workstation = NtlmAuthenticator.NormalizeName(localHost);
                }
            }
            WriteVersion(message);
            // Base flag set offered by the client, including bits 1 and 2 for both charsets and
            // 524288 and 512 for the two response styles that CreateAuthenticateMessage accepts.
            int[] initialFlags = new int[] {
                    (int)NtlmAuthenticator.NegotiateKey56 | 536870912 | 33554432 | 524288 | 32768 | 512 | 4 | 2 | 1};
            flags = initialFlags;
            // With key exchange enabled, bits 16 and 32 are added, which later trigger signing and
            // sealing key derivation, along with 1073741824, which asks for a random session key.
            condition = !IsKeyExchangeEnabled();
            if (!condition)
            {
                flags[0] = flags[0] | 16 | 32 | 1073741824;
            }
            // negotiatedFlags is stored before the field writes, so it lacks bits 4096 and 8192,
            // which only go into the sent flags.
            negotiatedFlags = flags[0];
            NtlmAuthenticator.WriteOptionalString(message, domain, charset, 16, flags, 4096);
            NtlmAuthenticator.WriteOptionalString(message, workstation, charset, 24, flags, 8192);
            // The flags are written last, because WriteOptionalString may have added bits while
            // writing the fields.
            message.SetInt32At(12, flags[0]);
            result = message.ToArray();
            return result;
        }
        
        /// <summary>
        /// Parses the type 2 challenge, checks that the signature and message type are right, and
        /// settles the charset and response style. It then computes the LM and NT responses for
        /// NTLMv2 or v1 and derives the session key and its signing and sealing keys. The result is
        /// the type 3 message.
        /// </summary>
        private byte[] CreateAuthenticateMessage(byte[] token)
        {
            SshBlobReader challenge = new BlobBuffer(token);
            string signature = challenge.ReadString();
            if (!signature.Equals("NTLMSSP"))
            {
                throw new ConnectionException2(0, "Could not process server\'s NTLM authentication token: invalid signature.");
            }
            else if ((challenge.ReadInt32()) != 2)
            {
                throw new ConnectionException2(0, "Could not process server\'s NTLM authentication token: invalid message type.");
            }
            // Target name field header: length, a second length that is skipped, and the absolute
            // offset used by ReadAt.
            int targetLength = challenge.ReadInt16();
            challenge.ReadInt16();
            int targetOffset = challenge.ReadInt32();
            string targetName = "";
            int serverFlags = challenge.ReadInt32();
            negotiatedFlags = serverFlags;
            // Flag 1 selects UTF-16 and clears bit 2 from the reply flags. Without bit 1, bit 2
            // must be set, otherwise no charset is agreed and the method throws.
            if ((serverFlags & 1) == 1)
            {
                negotiatedFlags = negotiatedFlags & ~2;
                charset = "utf-16";
            }
            else if ((serverFlags & 2) != 2)
            {
                throw new ConnectionException2(0, "Could not process server\'s NTLM authentication token: no charset negotiated.");
            }
            // At least one of 524288 or 512 must be offered by the server.
            if ((serverFlags & 524288) != 524288 && (serverFlags & 512) != 512)
            {
                throw new ConnectionException2(0, "Could not process server\'s NTLM authentication token: no NTLM version negotiated.");
            }
            if ((serverFlags & 524288) != 524288)
            {
                negotiatedFlags = negotiatedFlags & ~524288;
            }
            // The target name is read only when the server sets flag 4; bit 8388608 is then added
            // to the reply flags.
            if ((serverFlags & 4) == 4)
            {
                byte[] targetData = challenge.ReadAt(targetOffset, targetLength);
                targetName = NtlmAuthenticator.DecodeString(targetData, charset);
                negotiatedFlags = negotiatedFlags | 8388608;
            }
            // The 8-byte server challenge and the 8 reserved bytes follow the flags.
            byte[] serverChallenge = challenge.ReadBytes(8);
            byte[] reserved = challenge.ReadBytes(8);
            SshBlobReader targetInfo = null;
            NodeList pairs = new NodeList();
            // Target info is parsed into AvPairs up to the Id 0 terminator. The terminator itself
            // is not kept, so NTLMv2 can add its own pairs before appending a new one.
            if ((serverFlags & 8388608) == 8388608)
            {
                int infoLength = challenge.ReadInt16();
                challenge.ReadInt16();
                int infoOffset = challenge.ReadInt32();
                targetInfo = new BlobBuffer(challenge.ReadAt(infoOffset, infoLength));
                AvPair pair = new AvPair(targetInfo);
                while ((pair.Id != 0))
                {
                    pairs.Append(pair);
                    pair = new AvPair(targetInfo);
                }
            }
            // When flag 33554432 is set, the version structure is read to move past it.
            if ((serverFlags & 33554432) == 33554432)
            {
                byte majorVersion = challenge.ReadOneByte();
                byte minorVersion = challenge.ReadOneByte();
                short build = challenge.ReadInt16();
                byte[] versionReserved = challenge.ReadBytes(3);
                byte revision = challenge.ReadOneByte();
            }
            // Type 3 layout: header, type 3, then six zero 8-byte field headers at offsets 12
            // through 52 (LM, NT, domain, user, workstation, session key), followed by the flags
            // and the version.
            SshBlobReader message = new BlobBuffer();
            message.AppendString("");
            message.AppendInt32(3);
            message.AppendInt64(0L);
            message.AppendInt64(0L);
            message.AppendInt64(0L);
            message.AppendInt64(0L);
            message.AppendInt64(0L);
            message.AppendInt64(0L);
            message.AppendInt32(negotiatedFlags);
            WriteVersion(message);
            // NT hash is MD4 of the UTF-16 password; every response branch below starts from it.
            byte[] ntHash = this.GetNtHash();
            byte[] ntResponse = null;
            byte[] lmResponse = null;
            byte[] encryptedSessionKey = PlatformInfo.EmptyBytes;
            byte[] sessionKey = null;
            // NTLMv2 branch, chosen by the local setting rather than by the server flags.
            if (this.IsNtlmV2Enabled())
            {
                byte[] clientChallenge = SymmetricCipherHelper.RandomBytes(8);
                // HmacMd5 takes the data first and the key second. Here the NT hash keys a MAC
                // over the UTF-16 bytes of the uppercased user followed by the domain as given.
                byte[] v2Hash = NtlmAuthenticator.HmacMd5(NtlmAuthenticator.EncodeString(user.ToUpper() + domain, "utf-16"), ntHash);
                // With bit 8388608 set the LM slot is left empty; otherwise it holds
                // HMAC(serverChallenge || clientChallenge) followed by the 8-byte client
                // challenge, 24 bytes in all.
                if ((negotiatedFlags & 8388608) == 8388608)
                {
                    lmResponse = new byte[0];
                }
                else
                {
                    lmResponse = NtlmAuthenticator.ComputeV2Response(v2Hash, clientChallenge, serverChallenge);
                }
                // The channel-binding hash is added as AvPair Id 10 only when a certificate was
                // set.
                byte[] bindingHash = this.GetChannelBindingHash();
                if (!(bindingHash == null))
                {
                    pairs.Add(new AvPair(10, bindingHash));
                }
                // An AvPair with Id 0 and no value ends the list inside the blob.
                pairs.Add(new AvPair());
                byte[] blob = NtlmAuthenticator.CreateBlob(pairs, clientChallenge);
                // NT response is the 16-byte proof followed by the whole blob, so its length grows
                // with the AvPairs.
                ntResponse = NtlmAuthenticator.ComputeV2Response(v2Hash, blob, serverChallenge);
                // Session keys are derived only when signing (16) or sealing (32) was negotiated;
                // otherwise sessionKey stays null and no keys are made.
                if ((negotiatedFlags & 48) != 0)
                {
                    byte[] baseKey = NtlmAuthenticator.HmacMd5(BufferHelper.Concat(serverChallenge, blob), v2Hash);
                    baseKey = NtlmAuthenticator.HmacMd5(baseKey, v2Hash);
                    sessionKey = baseKey;
                    // With key exchange, a random 16-byte session key is used and sent
                    // RC4-encrypted under the base key; the peer recovers it with the same base
                    // key.
                    if ((negotiatedFlags & 1073741824) == 1073741824)
                    {
                        sessionKey = SymmetricCipherHelper.RandomBytes(16);
                        encryptedSessionKey = this.Rc4Encrypt(baseKey, sessionKey, 0, sessionKey.Length);
                    }
                }
            }
            else
            {
                // NTLMv1 with bit 524288: the NT response DES-encrypts an MD5 over the server and
                // client challenges, and the LM slot carries the client challenge.
                if ((negotiatedFlags & 524288) == 524288)
                {
                    byte[] clientChallenge = SymmetricCipherHelper.RandomBytes(8);
                    SshBlobReader challenges = new BlobBuffer();
                    challenges.AppendBytes(serverChallenge);
                    challenges.AppendBytes(clientChallenge);
                    // DesEncrypt reads only the first 8 bytes of its data, so only the first half
                    // of the 16-byte MD5 affects the response.
                    ntResponse = NtlmAuthenticator.ComputeResponse(ntHash, NtlmAuthenticator.Md5(challenges.ToArray()));
                    // The LM slot is 24 bytes: the 8-byte client challenge followed by 16 zero
                    // bytes.
                    lmResponse = new byte[24];
                    ArrayHelper.Copy(clientChallenge, 0, lmResponse, 0, 8);
                    int index = 8;
                    for (; (index < 24); )
                    {
                        lmResponse[index] = 0;
                        index++;
                    }
                }
                else
                {
                    // Plain v1 DES response over the server challenge alone.
                    ntResponse = NtlmAuthenticator.ComputeResponse(ntHash, serverChallenge);
                    if (sendNtResponse)
                    {
                        lmResponse = ntResponse;
                    }
                    else
                    {
                        byte[] lmHash = NtlmAuthenticator.GetLmHash(password);
                        lmResponse = NtlmAuthenticator.ComputeResponse(lmHash, serverChallenge);
                    }
                }
                // userSessionKey is MD4 of the NT hash, which makes it a double MD4 of the
                // password.
                if ((negotiatedFlags & 48) != 0)
                {
                    byte[] userSessionKey = NtlmAuthenticator.Md4(ntHash);
                    if ((negotiatedFlags & 524288) == 524288)
                    {
                        // This path always sends a random session key, encrypted with the HMAC of
                        // the server challenge plus the first 8 LM bytes (the client challenge),
                        // whether or not flag 1073741824 was negotiated.
                        byte[] baseKey = NtlmAuthenticator.HmacMd5(BufferHelper.Concat(serverChallenge, BufferHelper.SubArray(lmResponse, 0, 8)), userSessionKey);
                        sessionKey = SymmetricCipherHelper.RandomBytes(16);
                        encryptedSessionKey = this.Rc4Encrypt(baseKey, sessionKey, 0, sessionKey.Length);
                    }
                    else
                    {
                        sessionKey = this.ComputeSessionBaseKey(userSessionKey, lmResponse, serverChallenge);
                    }
                }
            }
            // A null sessionKey yields null keys here, because GetSigningKey and GetSealingKey
            // return null for it.
            if ((negotiatedFlags & 16) == 16)
            {
                this.clientSigningKey = this.GetSigningKey(sessionKey, "Client");
                this.serverSigningKey = this.GetSigningKey(sessionKey, "Server");
            }
            if ((negotiatedFlags & 32) == 32)
            {
                this.clientSealingKey = this.GetSealingKey(sessionKey, "Client");
                this.serverSealingKey = this.GetSealingKey(sessionKey, "Server");
            }
            // The payloads are appended in this call order (domain, user, workstation, LM, NT,
            // key), and each one's header records where it landed.
            NtlmAuthenticator.WriteStringField(message, domain, charset, 28);
            NtlmAuthenticator.WriteStringField(message, user, charset, 36);
            NtlmAuthenticator.WriteStringField(message, workstation, charset, 44);
            NtlmAuthenticator.WriteField(message, lmResponse, 12);
            NtlmAuthenticator.WriteField(message, ntResponse, 20);
            NtlmAuthenticator.WriteField(message, encryptedSessionKey, 52);
            byte[] result = message.ToArray();
            return result;
        }
        
        /// <summary>
        /// Returns null when no certificate is set. Otherwise it digests the certificate's
        /// encoding, prefixes the ASCII label "tls-server-end-point:", wraps the result as the
        /// channel-binding application data, and returns MD5 of its serialized form.
        /// </summary>
        private byte[] GetChannelBindingHash()
        {
            byte[] certificateHash;
            System.Security.Cryptography.HashAlgorithm digest;
            byte[] prefix, applicationData;
            ChannelBindings bindings;
            byte[] result;
            bool condition = !(channelCertificate == null);
            if (!condition)
            {
                return null;
            }
            certificateHash = null;
            try
            {
                digest = new Sha256Digest();
                digest.Initialize();
                certificateHash = digest.ComputeHash(channelCertificate.GetEncoded());
            }
            catch (CryptographicException ex)
            {
                throw new ConnectionException2(ex);
            }
            // The label and digest are joined into one array, label first, which becomes
            // applicationData.
            prefix = BufferHelper.GetBytes("tls-server-end-point:");
            applicationData = new byte[prefix.Length + certificateHash.Length];
            ArrayHelper.Copy(prefix, 0, applicationData, 0, prefix.Length);
            ArrayHelper.Copy(certificateHash, 0, applicationData, prefix.Length, certificateHash.Length);
            bindings = new ChannelBindings();
            bindings.applicationData = applicationData;
            result = NtlmAuthenticator.Md5(bindings.Serialize());
            return result;
        }
        
        /// <summary>
        /// Builds the client blob: two version bytes 1 and 1, two zero bytes, a zero 32-bit field,
        /// the 64-bit timestamp, the 8-byte client challenge, a zero 32-bit field, the serialized
        /// AvPairs, and a closing zero 32-bit field.
        /// </summary>
        private static byte[] CreateBlob(NodeList pairs, byte[] clientChallenge)
        {
            BlobBuffer blob = new BlobBuffer();
            blob.AppendInt8(1);
            blob.AppendInt8(1);
            blob.AppendInt8(0);
            blob.AppendInt8(0);
            blob.AppendInt32(0);
            // Current milliseconds plus a fixed millisecond offset, multiplied by 10000 to turn
            // milliseconds into 100-nanosecond units; a clock reading of 0 gives 11644473600000 ×
            // 10000 = 116444736000000000.
            long timestamp = ArrayHelper.CurrentTimeMillis();
            timestamp = timestamp + 11644473600000L;
            timestamp = timestamp * 10000L;
            blob.AppendInt64(timestamp);
            blob.AppendBytes(clientChallenge);
            blob.AppendInt32(0);
            int index;
            AvPair pair;
            byte[] result;
            // A null list writes no pairs but still writes the closing zero field.
            bool condition = pairs == null;
            if (!condition)
            {
                for (index = 0; (index < pairs.Size()); index++)
                {
                    pair = ((AvPair)(pairs.GetAt(index)));
                    blob.AppendBytes(pair.Serialize());
                }
            }
            blob.AppendInt32(0);
            result = blob.GetBlob();
            return result;
        }
        
        /// <summary>
        /// Encoding lookups and conversions that fail are wrapped in ConnectionException2 with the
        /// charset name.
        /// </summary>
        private static byte[] EncodeString(string text, string encoding)
        {
            try
            {
                return System.Text.Encoding.GetEncoding(encoding).GetBytes(text);
            }
            catch (System.Exception ex)
            {
                throw new ConnectionException2(ex, 0, "Could not get bytes for charset \"" + encoding + "\".");
            }
        }
        
        private static string DecodeString(byte[] data, string encoding)
        {
            try
            {
                return System.Text.Encoding.GetEncoding(encoding).GetString(data, 0, data.Length);
            }
            catch (System.Exception ex)
            {
                throw new ConnectionException2(ex, 0, "Could not get string for charset \"" + encoding + "\".");
            }
        }
        
        /// <summary>
        /// Chooses the v1 session key when 524288 is not negotiated. Flag 128 gives two 8-byte DES
        /// encryptions of the first 8 LM-response bytes, keyed from the LM hash and joined into 16
        /// bytes. Flag 4194304 gives the first 7 LM-hash bytes followed by eight zero bytes.
        /// Otherwise the MD4-based user session key is used unchanged.
        /// </summary>
        private byte[] ComputeSessionBaseKey(byte[] userSessionKey, byte[] lmResponse, byte[] serverChallenge)
        {
            byte[] key = null;
            byte[] lmHash = NtlmAuthenticator.GetLmHash(this.password);
            byte[] lmKey, responsePrefix, firstHalf, secondHalf, nonNtKey, result;
            // Flag 128 is tested first, so it wins when both it and 4194304 are set.
            bool condition = !((negotiatedFlags & 128) == 128);
            if (!condition)
            {
                lmKey = BufferHelper.SubArray(lmHash, 0, 7);
                responsePrefix = BufferHelper.SubArray(lmResponse, 0, 8);
                firstHalf = new byte[8];
                NtlmAuthenticator.DesEncrypt(lmKey, responsePrefix, firstHalf, 0);
                secondHalf = new byte[8];
                NtlmAuthenticator.DesEncrypt(BufferHelper.Concat(lmKey, new byte[] {
                                189,
                                189,
                                189,
                                189}), responsePrefix, secondHalf, 0);
                key = BufferHelper.Concat(firstHalf, secondHalf);
            }
            else
            {
                condition = !((negotiatedFlags & 4194304) == 4194304);
                if (!condition)
                {
                    nonNtKey = BufferHelper.SubArray(lmHash, 0, 7);
                    key = BufferHelper.Concat(nonNtKey, new byte[8]);
                }
                else
                {
                    key = userSessionKey;
                }
            }
            result = key;
            return result;
        }
        
        /// <summary>
        /// With 524288 negotiated, the key is MD5 of the session key followed by the client or
        /// server signing magic. The side match ignores case. Without that flag, and for a null
        /// session key, the result is null.
        /// </summary>
        private byte[] GetSigningKey(byte[] sessionKey, string side)
        {
            byte[] key, result;
            bool condition = !(sessionKey == null);
            if (!condition)
            {
                return null;
            }
            key = null;
            condition = !((negotiatedFlags & 524288) == 524288);
            if (!condition)
            {
                condition = !side.ToUpper().Equals("CLIENT");
                if (!condition)
                {
                    key = NtlmAuthenticator.Md5(BufferHelper.Concat(sessionKey, BufferHelper.ToRawBytes(NtlmAuthenticator.ClientSigningMagic)));
                }
                else
                {
                    key = NtlmAuthenticator.Md5(BufferHelper.Concat(sessionKey, BufferHelper.ToRawBytes(NtlmAuthenticator.ServerSigningMagic)));
                }
            }
            else
            {
                key = null;
            }
            result = key;
            return result;
        }
        
        /// <summary>
        /// With 524288, it chooses how much of the session key to use from the flags and then MD5s
        /// that with the side's sealing magic, so the result is always 16 bytes. Without 524288,
        /// the result is an 8-byte copy whose last bytes are replaced by fixed values chosen by bit
        /// 31.
        /// </summary>
        private byte[] GetSealingKey(byte[] sessionKey, string side)
        {
            byte[] key, result;
            bool condition = !(sessionKey == null);
            if (!condition)
            {
                return null;
            }
            key = null;
            condition = !((negotiatedFlags & 524288) == 524288);
            if (!condition)
            {
                // Flag 536870912 uses the full session key; otherwise bit 31 keeps 7 bytes and its
                // absence keeps 5.
                condition = !((536870912 & negotiatedFlags) == 536870912);
                if (!condition)
                {
                    key = sessionKey;
                }
                else
                {
                    condition = !((negotiatedFlags & (long)NtlmAuthenticator.NegotiateKey56) == NtlmAuthenticator.NegotiateKey56);
                    if (!condition)
                    {
                        key = BufferHelper.SubArray(sessionKey, 0, 7);
                    }
                    else
                    {
                        key = BufferHelper.SubArray(sessionKey, 0, 5);
                    }
                }
                condition = !side.ToUpper().Equals("CLIENT");
                if (!condition)
                {
                    key = NtlmAuthenticator.Md5(BufferHelper.Concat(key, BufferHelper.ToRawBytes(NtlmAuthenticator.ClientSealingMagic)));
                }
                else
                {
                    key = NtlmAuthenticator.Md5(BufferHelper.Concat(key, BufferHelper.ToRawBytes(NtlmAuthenticator.ServerSealingMagic)));
                }
            }
            else
            {
                // Older path: both sides get the same 8 bytes, so no side-specific magic is
                // applied.
                condition = !((negotiatedFlags & (long)NtlmAuthenticator.NegotiateKey56) == NtlmAuthenticator.NegotiateKey56);
                if (!condition)
                {
                    key = BufferHelper.SubArray(sessionKey, 0, 8);
                    key[key.Length - 1] = ((byte)(160));
                }
                else
                {
                    key = BufferHelper.SubArray(sessionKey, 0, 8);
                    key[5] = ((byte)(229));
                    key[6] = ((byte)(56));
                    key[7] = ((byte)(176));
                }
            }
            result = key;
            return result;
        }
        
        /// <summary>
        /// Hash failures surface as ConnectionException2.
        /// </summary>
        private static byte[] Md4(byte[] data)
        {
            try
            {
                return new Md4Digest().ComputeHash(data);
            }
            catch (CryptographicException ex)
            {
                throw new ConnectionException2(ex, 0, "Could not create MD4 hash.");
            }
        }
        
        private static byte[] Md5(byte[] data)
        {
            try
            {
                return new Md5Digest().ComputeHash(data);
            }
            catch (CryptographicException ex)
            {
                throw new ConnectionException2(ex, 0, "Could not create MD5 hash.");
            }
        }
        
        /// <summary>
        /// A new RC4 cipher is created on each call, so the keystream always starts fresh, unlike
        /// the cached sealing decryptors.
        /// </summary>
        private byte[] Rc4Encrypt(byte[] key, byte[] data, int offset, int count)
        {
            try
            {
                Rc4Cipher cipher = new Rc4Cipher();
                cipher.SetKey(key);
                System.Security.Cryptography.ICryptoTransform encryptor = cipher.CreateEncryptor();
                return encryptor.TransformFinalBlock(data, offset, count);
            }
            catch (System.Exception ex)
            {
                throw new ConnectionException2(ex);
            }
        }
        
        /// <summary>
        /// Spreads the 56 bits of a 7-byte key over 8 bytes, 7 bits per byte in the high bits, then
        /// sets the low bit where needed so that each byte has odd parity. Example: keyData[0] =
        /// 0xFF gives 0xFE, and its seven 1 bits are already odd, so bit 0 stays clear.
        /// </summary>
        private static byte[] CreateDesKey(byte[] keyData)
        {
            byte[] key = new byte[8];
            key[0] = ((byte)((keyData[0] & 254)));
            key[1] = ((byte)((((keyData[0] << 7) | (keyData[1] & 255) >> 1) & 254)));
            key[2] = ((byte)((((keyData[1] << 6) | (keyData[2] & 255) >> 2) & 254)));
            key[3] = ((byte)((((keyData[2] << 5) | (keyData[3] & 255) >> 3) & 254)));
            key[4] = ((byte)((((keyData[3] << 4) | (keyData[4] & 255) >> 4) & 254)));
            key[5] = ((byte)((((keyData[4] << 3) | (keyData[5] & 255) >> 5) & 254)));
            key[6] = ((byte)((((keyData[5] << 2) | (keyData[6] & 255) >> 6) & 254)));
            key[7] = ((byte)(((keyData[6] << 1) & 254)));
            int index = 0;
            byte[] result;
            for (; (index < key.Length); index++)
            {
                byte current = key[index];
                // Only bits 7 to 1 are folded, so bit 0 is set when those seven bits hold an even
                // number of ones.
                bool evenParity = ((((((((current >> 7) ^ (current >> 6)) ^ (current >> 5)) ^ (current >> 4)) ^ (current >> 3)) ^ (current >> 2)) ^ (current >> 1)) & 1) == 0;
                bool condition = !evenParity;
                if (!condition)
                {
                    key[index] = ((byte)((key[index] | 1)));
                }
            }
            result = key;
            return result;
        }
        
        /// <summary>
        /// DES-ECB encrypts exactly the first 8 bytes of data into output at outputOffset, with no
        /// padding. The key must be 8 bytes.
        /// </summary>
        private static void DesEncrypt(byte[] key, byte[] data, byte[] output, int outputOffset)
        {
            int index;
            DesAlgorithm des;
            // A weak or semi-weak key is not used; those 8 output bytes are zeroed instead.
            bool condition = !DesKeyCheck.IsWeakKey(key) && !DesKeyCheck.IsSemiWeakKey(key);
            if (!condition)
            {
                for (index = outputOffset; (index < outputOffset + 8); index++)
                {
                    output[index] = ((byte)(0));
                }
            }
            else
            {
                try
                {
                    des = new DesAlgorithm();
                    SymmetricCipherHelper.SetPadding(des, System.Security.Cryptography.PaddingMode.None);
                    SymmetricCipherHelper.SetMode(((System.Security.Cryptography.SymmetricAlgorithm)(des)), System.Security.Cryptography.CipherMode.ECB);
                    SymmetricCipherHelper.SetKey(des, key);
                    des.CreateEncryptor().TransformBlock(data, 0, 8, output, outputOffset);
                }
                catch (System.Exception ex)
                {
                    throw new ConnectionException2(ex, 0, "Could not DES-encrypt data.");
                }
            }
        }
        
        /// <summary>
        /// Classic 24-byte response. The 16-byte hash is split into 7, 7 and 2 bytes, the last part
        /// padded with five zeros to 7. Each part becomes a DES key that encrypts the same 8-byte
        /// challenge. The hash must be at least 16 bytes.
        /// </summary>
        private static byte[] ComputeResponse(byte[] hash, byte[] challenge)
        {
            byte[] response = new byte[24];
            byte[] firstKey = BufferHelper.SubArray(hash, 0, 7);
            byte[] secondKey = BufferHelper.SubArray(hash, 7, 7);
            byte[] thirdKey, result;
            byte[] lastPart = new byte[7];
            lastPart[0] = hash[14];
            lastPart[1] = hash[15];
            thirdKey = lastPart;
            NtlmAuthenticator.DesEncrypt(NtlmAuthenticator.CreateDesKey(firstKey), challenge, response, 0);
            NtlmAuthenticator.DesEncrypt(NtlmAuthenticator.CreateDesKey(secondKey), challenge, response, 8);
            NtlmAuthenticator.DesEncrypt(NtlmAuthenticator.CreateDesKey(thirdKey), challenge, response, 16);
            result = response;
            return result;
        }
        
        /// <summary>
        /// Uppercasing is the only normalization applied.
        /// </summary>
        private static string NormalizeName(string name)
        {
            string result = name.ToUpper();
            return result;
        }
        
        /// <summary>
        /// Reads the cached password field, so Authenticate must have stored credentials first.
        /// </summary>
        private byte[] GetNtHash()
        {
            byte[] hash = NtlmAuthenticator.Md4(NtlmAuthenticator.EncodeString(password, "utf-16"));
            return hash;
        }
        
        /// <summary>
        /// Uppercases the password as ASCII and truncates or zero-pads it to 14 bytes. The two
        /// 7-byte halves each key a DES encryption of LmMagic, giving a 16-byte hash. A 3-character
        /// password fills firstKey[0..2] and leaves the rest zero; characters after the 14th are
        /// ignored.
        /// </summary>
        private static byte[] GetLmHash(string password)
        {
            byte[] passwordBytes = NtlmAuthenticator.EncodeString(password.ToUpper(), "US-ASCII");
            byte[] firstKey = new byte[7];
            byte[] secondKey = new byte[7];
            int index = 0;
            int limit = System.Math.Min(7, passwordBytes.Length);
            while ((index < limit))
            {
                firstKey[index] = passwordBytes[index];
                index++;
            }
            for (; (index < 7); )
            {
                firstKey[index] = ((byte)(0));
                index++;
            }
            limit = System.Math.Min(14, passwordBytes.Length);
            while ((index < limit))
            {
                secondKey[index - 7] = passwordBytes[index];
                index++;
            }
            for (; (index < 14); )
            {
                secondKey[index - 7] = ((byte)(0));
                index++;
            }
            byte[] hash, result;
            hash = new byte[16];
            NtlmAuthenticator.DesEncrypt(NtlmAuthenticator.CreateDesKey(firstKey), NtlmAuthenticator.LmMagic, hash, 0);
            NtlmAuthenticator.DesEncrypt(NtlmAuthenticator.CreateDesKey(secondKey), NtlmAuthenticator.LmMagic, hash, 8);
            result = hash;
            return result;
        }
        
        /// <summary>
        /// Argument order is data and then key, which is the reverse of how the callers name HMAC
        /// inputs.
        /// </summary>
        private static byte[] HmacMd5(byte[] data, byte[] key)
        {
            try
            {
                HmacMd5Digest hmac = new HmacMd5Digest(key);
                return hmac.ComputeHash(data);
            }
            catch (CryptographicException ex)
            {
                throw new ConnectionException2(ex);
            }
        }
        
        /// <summary>
        /// Returns HMAC-MD5 of serverChallenge || clientData keyed by hash, followed by clientData.
        /// With an 8-byte challenge and 8 bytes of client data, the HMAC input is 16 bytes and the
        /// response is 16 + 8 = 24 bytes.
        /// </summary>
        private static byte[] ComputeV2Response(byte[] hash, byte[] clientData, byte[] serverChallenge)
        {
            byte[] input = new byte[serverChallenge.Length + clientData.Length];
            ArrayHelper.Copy(serverChallenge, 0, input, 0, serverChallenge.Length);
            ArrayHelper.Copy(clientData, 0, input, serverChallenge.Length, clientData.Length);
            byte[] proof = NtlmAuthenticator.HmacMd5(input, hash);
            byte[] response = new byte[proof.Length + clientData.Length];
            ArrayHelper.Copy(proof, 0, response, 0, proof.Length);
            ArrayHelper.Copy(clientData, 0, response, proof.Length, clientData.Length);
            byte[] result = response;
            return result;
        }
    }

    /// <summary>
    /// Unboxes the object-typed handles, passes them by reference to SystemNTLM, and boxes the
    /// updated values back into the caller's fields.
    /// </summary>
    internal sealed class NativeNtlmHandler
    {
        
        /// <summary>
        /// This method will safely free the two <code>SecHandle</code> objects that were created,
        /// so that GC can collect them and system resources are not consumed.
        /// </summary>
        public static void FreeHandles(ref object credentials, ref object context)
        {
            // The updated handles are written back so that ReleaseHandles and later token calls
            // see their freed state.
            SecHandle credentialsHandle = ((SecHandle)(credentials));
            SecHandle contextHandle = ((SecHandle)(context));
            SystemNTLM.FreeHandles(ref credentialsHandle, ref contextHandle);
            credentials = credentialsHandle;
            context = contextHandle;
        }
        
        /// <summary>
        /// This method returns an authentication token for NTLM communication with a server from the system NTLM resources.
        /// </summary>
        public static byte[] GetAuthenticationToken(string mechanism, string hostName, string user, string domain, string password, byte[] token, bool isServer, ref object credentials, ref object context, object securityContext, bool nativeOption, int nativeFlags)
        {
            // Only credentials and context are stored back; changes to the security handle stay
            // local to this call.
            SecHandle credentialsHandle = ((SecHandle)(credentials));
            SecHandle contextHandle = ((SecHandle)(context));
            SecHandle securityHandle = ((SecHandle)(securityContext));
            byte[] output = SystemNTLM.GetAuthenticationToken(mechanism, hostName, user, domain, password, token, isServer, ref credentialsHandle, ref contextHandle, ref securityHandle, nativeOption, nativeFlags);
            credentials = credentialsHandle;
            context = contextHandle;
            byte[] result = output;
            return result;
        }
        
        /// <summary>
        /// This function is used after sucessful authentication to decrypt messages with the system NTLM resources.
        /// </summary>
        /// <param name="data">The <code>byte[]</code> of encrypted data that should be decrypted.</param>
        /// <param name="offset">The index in the byte array where the data begins</param>
        /// <param name="success">Report the success of failure of the decryption.</param>
        public static byte[] DecryptMessage(object context, byte[] data, int offset, ref bool success)
        {
            SecHandle contextHandle = ((SecHandle)(context));
            byte[] result = SystemNTLM.DecryptMessage(contextHandle, data, offset, ref success);
            return result;
        }
    }
    
    /// <summary>
    /// Attribute-value pair inside the target info and the client blob: 16-bit Id, 16-bit length,
    /// value bytes. Id 0 ends a list.
    /// </summary>
    internal sealed class AvPair
    {
        
        public int Id = 0;
        
        public byte[] Value = PlatformInfo.EmptyBytes;
        
        /// <summary>
        /// Reads one pair from the reader's current position, advancing it by 4 bytes plus the
        /// value length.
        /// </summary>
        internal AvPair(SshBlobReader reader)
        {
            this.Id = reader.ReadInt16();
            int length = reader.ReadInt16();
            Value = reader.ReadBytes(length);
        }
        
        /// <summary>
        /// Terminator pair: Id 0 with an empty value, serialized as four zero bytes.
        /// </summary>
        public AvPair()
        {
            this.Id = 0;
        }
        
        public AvPair(int id, byte[] value)
        {
            this.Id = id;
            this.Value = value;
        }
        
        /// <summary>
        /// A null or empty Value serializes as just the 4-byte header with length 0.
        /// </summary>
        public byte[] Serialize()
        {
            BlobBuffer buffer = new BlobBuffer();
            buffer.AppendInt16(this.Id);
            int length = Value == null ? 0 : Value.Length;
            buffer.AppendInt16(length);
            byte[] result;
            bool condition = length <= 0;
            if (!condition)
            {
                buffer.AppendBytes(Value);
            }
            result = buffer.ToArray();
            return result;
        }
    }

    /// <summary>
    /// Channel-binding structure that GetChannelBindingHash serializes and digests.
    /// </summary>
    internal sealed class ChannelBindings
    {
        
        public byte[] initiatorAddress;
        
        public byte[] acceptorAddress;
        
        public byte[] applicationData;
        
        /// <summary>
        /// Writes, in order, the initiator type and length and address, the acceptor type and
        /// length and address, and the application data length and data. With only applicationData
        /// set, it begins with 16 zero bytes.
        /// </summary>
        public byte[] Serialize()
        {
            BlobBuffer buffer = new BlobBuffer();
            buffer.AppendInt32(initiatorAddressType);
            int initiatorLength = initiatorAddress == null ? 0 : initiatorAddress.Length;
            buffer.AppendInt32(initiatorLength);
            int acceptorLength, dataLength;
            byte[] result;
            bool condition = initiatorLength <= 0;
            if (!condition)
            {
                buffer.AppendBytes(initiatorAddress);
            }
            buffer.AppendInt32(acceptorAddressType);
            acceptorLength = acceptorAddress == null ? 0 : acceptorAddress.Length;
            buffer.AppendInt32(acceptorLength);
            condition = acceptorLength <= 0;
            if (!condition)
            {
                buffer.AppendBytes(acceptorAddress);
            }
            dataLength = applicationData == null ? 0 : applicationData.Length;
            buffer.AppendInt32(dataLength);
            condition = dataLength <= 0;
            if (!condition)
            {
                buffer.AppendBytes(applicationData);
            }
            result = buffer.ToArray();
            return result;
        }
        
        /// <summary>
        /// Address types default to 0 and are not set in any shown code.
        /// </summary>
        public int initiatorAddressType = 0;
        
        public int acceptorAddressType = 0;
    }
}
