/*
 * Runs the server side of one SSH connection: it answers the client's key exchange, authenticates
 * the user, opens channels, and forwards session events to its owning ServerHost under the
 * connection id. ResetSessionState drives the sequence: a base reset, then AuthenticateClient
 * under SyncRoot, then Jl. During key exchange, ProcessKexMessage moves SessionState from 1 to 2
 * to 3 as the group-exchange or plain DH messages arrive, and HandleDhKeyExchange signs the reply
 * and installs keys through OnRekeyComplete. Once SessionState is 4, ProcessMessage handles
 * service and global requests and leaves the rest to SshSession. Authentication decisions, channel
 * approval, data and log output all go to host methods together with connectionId.
 */
using System;
using System.Globalization;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading;
using ConnectionProperties;

namespace ConnectionProperties
{
    /// <summary>
    /// Clone is declared through ICloneable but always throws, so a connection cannot be copied.
    /// </summary>
    internal class SshServerConnection : SshSession, ICloneable
    {
        /// <summary>
        /// The owning server; the constructor sets it from owner with an "as" cast, so it is null
        /// for any other owner type.
        /// </summary>
        private ServerHost host = null;
        /// <summary>
        /// The connection's id; each channel id is this id plus "." plus the channel's table key,
        /// and every host callback receives it.
        /// </summary>
        protected internal string connectionId = null;
        /// <summary>
        /// Returned by GetCompressionAlgorithms and handed to channel.RF for each channel this
        /// connection creates.
        /// </summary>
        private bool ready = false;
        /// <summary>
        /// An auth failure is counted only when this is above zero, so zero or a negative value
        /// allows unlimited attempts.
        /// </summary>
        private int maxAuthAttempts = 3;
        /// <summary>
        /// Passed to KexAlgorithms.L when GSSAPI authentication picks its mechanism.
        /// </summary>
        private int serviceIndex = 0;
        /// <summary>
        /// Returned by GetTargetHost; under a context.w() result of true, GSSAPI uses it as the
        /// target name.
        /// </summary>
        private string targetHost = "";
        /// <summary>
        /// A comma-separated list of allowed user-auth methods; AuthenticateClient checks requests
        /// against it and sends it in every failure reply.
        /// </summary>
        private string authMethods = "";
        /// <summary>
        /// Text the host can set while ReportAuthentication runs; CheckAuthentication sends it to
        /// the client as a message of type 53 and then clears it.
        /// </summary>
        private string pendingMessage = "";
        /// <summary>
        /// The keyboard-interactive prompts as RemoteEntry items: GetFullPath is the prompt text
        /// and IsDirectoryEntry is its echo flag.
        /// </summary>
        private ObjectList prompts = new ObjectList();

        /// <summary>
        /// The id passed here is stored in connectionId and also passed to the base constructor.
        /// </summary>
        internal SshServerConnection(object owner, Socket socket, string id)
            : base(owner, socket, id)
        {
            this.host = owner as ServerHost;
            this.connectionId = id;
            this.w(false);
        }

        public string GetConnectionId() { return this.connectionId; }

        public int GetServiceIndex() { return this.serviceIndex; }

        public void SetServiceIndex(int value) { this.serviceIndex = value; }

        public string GetCompressionList() { return this.authMethods; }

        public void SetCompressionAlgorithms(string value) { this.authMethods = value; }

        public override string GetTargetHost() { return this.targetHost; }

        public void SetTargetHost(string value) { this.targetHost = value; }

        public string GetPendingMessage() { return this.pendingMessage; }

        public void SetPendingMessage(string value) { this.pendingMessage = value; }

        public void SetMaxAuthAttempts(int value) { this.maxAuthAttempts = value; }

        public bool GetCompressionAlgorithms() { return this.ready; }

        public void SetReady(bool value) { this.ready = value; }

        /// <summary>
        /// Defers entirely to host.Jr(), with no local state involved.
        /// </summary>
        public override bool IsAvailable() { return this.host.Jr(); }

        public override void SetTimeout(int timeout)
        {
            // Only negative values are rejected; zero passes through to the base.
            if (timeout < 0)
            {
                throw new PgpException(202, "Timeout must be a positive value.");
            }
            base.SetTimeout(timeout);
        }

        /// <summary>
        /// Runs the whole post-connect handshake and never rethrows: any failure is logged with the
        /// "SSH handshake failed" prefix, and N(false, false) is then tried, with a PgpException
        /// from that call ignored.
        /// </summary>
        protected internal override void ResetSessionState()
        {
            try
            {
                this.eA(true);
                base.ResetSessionState();
                // Authentication runs while SyncRoot is held, so SendChannelDataWindowed, which
                // also locks SyncRoot, cannot send until AuthenticateClient returns or throws.
                lock (SyncRoot)
                {
                    this.AuthenticateClient();
                }
                this.Jl();
            }
            catch (Exception ex)
            {
                string msg = "SSH handshake failed: " + PgpException.c(ex);
                this.LogInfo(msg);
                try
                {
                    this.N(false, false);
                }
                catch (PgpException)
                {
                }
            }
        }

        /// <summary>
        /// The BigNumber overloads store the DH values: this one writes ServerExchangeValue, the
        /// value HandleGroupExchangeRequest produces through SetMaxPacketSize.
        /// </summary>
        public override void SetLocalPublicValue(BigNumber value) { ServerExchangeValue = value; }

        /// <summary>
        /// Stores the client's DH value; HandleDhKeyExchange calls this with the number read from
        /// the client's init packet, and PrepareKeyExchange reads it.
        /// </summary>
        public override void SetLocalSecretValue(BigNumber value) { ClientExchangeValue = value; }

        /// <summary>
        /// The byte overloads hold the elliptic-curve values: this one receives the encoded server
        /// public key from ReadRemoteAlgorithms, and HandleDhKeyExchange writes it into the reply.
        /// </summary>
        public override void SetLocalPublicValue(byte[] value) { SecretPrefix = value; }

        /// <summary>
        /// Holds the client's raw EC public value from the init packet; PrepareKeyExchange rebuilds
        /// an EcKey from it on HostPublicKey's curve.
        /// </summary>
        public override void SetLocalSecretValue(byte[] value) { SecretSuffix = value; }

        /// <summary>
        /// Computes the shared secret into HostKeyNumber. Failures are reported through
        /// NotifyStatus with code 1038 (EC) or 1034 (DH) and are not thrown.
        /// </summary>
        public override void PrepareKeyExchange()
        {
            // The branch taken for the names ReadRemoteAlgorithms maps to curves: the
            // ecdh-sha2-nistp variants and curve25519.
            if (KexAlgorithms.M(NegotiatedKex))
            {
                byte[] secret = null;
                try
                {
                    secret = CipherEngine.dY(HostPublicKey, new EcKey(HostPublicKey.CurveId, SecretSuffix));
                }
                catch (Exception ex)
                {
                    this.NotifyStatus(1038, PgpException.c(ex));
                }
                // Sign 1 makes the secret bytes read as a non-negative number.
                HostKeyNumber = new BigNumber(1, secret);
            }
            else
            {
                // The finite-field branch uses the client's value, this side's private value and
                // the group's PrimeModulus and Generator, so a group must already be chosen by
                // SelectDhGroup or HandleGroupExchangeRequest.
                try
                {
                    HostKeyNumber = CipherEngine.K(ClientExchangeValue, base.PrivateExchangeValue, PrimeModulus, Generator);
                }
                catch (Exception ex2)
                {
                    this.NotifyStatus(1034, PgpException.c(ex2));
                }
            }
        }

        /// <summary>
        /// Version and KEXINIT setters store this side as "Server" and the peer as "Client", the
        /// inputs the exchange hash needs.
        /// </summary>
        public override void SendVersionString(string version) { ServerVersion = version; }

        public override void StoreRemoteVersion(string version) { ClientVersion = version; }

        /// <summary>
        /// Returns the peer's version string, which on a server is the client's.
        /// </summary>
        public override string GetHostVersion() { return ClientVersion; }

        public override void StoreLocalKexInit(byte[] data) { ServerKexInit = data; }

        public override void StoreRemoteKexInit(byte[] data) { ClientKexInit = data; }

        public string GetBanner2() { return this.host.rv(); }

        /// <summary>
        /// Returns this connection's prompts when any are set, otherwise the host's list from
        /// host.Ma().
        /// </summary>
        public ObjectList GetEncryptionAlgorithms()
        {
            if (this.prompts != null && this.prompts.Count > 0)
            {
                return this.prompts;
            }
            return this.host.Ma();
        }

        /// <summary>
        /// Builds the prompt list as text that SetKeyExchangeAlgorithms can parse back. Entries are
        /// separated by ';', and each is its prompt with backslash, comma and semicolon escaped by
        /// a backslash, followed by ",echo=true" or ",echo=false". For example, prompts ("Pin;1",
        /// echo off) and ("OTP", echo on) give "Pin\;1,echo=false;OTP,echo=true". With no prompts
        /// set, it returns an empty string rather than the host's list.
        /// </summary>
        public string GetSignatureAlgorithms()
        {
            if (this.prompts == null || this.prompts.Count == 0)
            {
                return "";
            }
            ByteBuffer2 builder = new ByteBuffer2();
            for (int i = 0; i < this.prompts.Count; i++)
            {
                if (i > 0)
                {
                    builder.T(';');
                }
                RemoteEntry entry = (RemoteEntry)this.prompts[i];
                string text = entry.GetFullPath();
                for (int j = 0; j < text.Length; j++)
                {
                    char c = text[j];
                    if (c == '\\' || c == ',' || c == ';')
                    {
                        builder.T('\\');
                    }
                    builder.T(c);
                }
                builder.j(",echo=" + (entry.IsDirectoryEntry() ? "true" : "false"));
            }
            return builder.a();
        }

        /// <summary>
        /// Replaces the prompt list by parsing the format produced by GetSignatureAlgorithms. The
        /// list is cleared first, so input rejected by StringUtil.qR, input that is all whitespace,
        /// or malformed input leaves fewer or no entries. Parsing stops at the first bad option
        /// name or value and keeps the entries finished before it.
        /// </summary>
        public void SetKeyExchangeAlgorithms(string value)
        {
            this.prompts.Clear();
            if (StringUtil.qR(value))
            {
                return;
            }
            value = value.Trim();
            if (value.Length == 0)
            {
                return;
            }
            ByteBuffer2 prompt = new ByteBuffer2();
            ByteBuffer2 option = new ByteBuffer2();
            // State 0 reads escaped prompt text, state 1 reads the option name up to '=', and
            // state 2 reads the value up to ';'.
            int state = 0;
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                if (state != 0)
                {
                    if (state != 1)
                    {
                        // After option.v() and option.H(), the value must match "true" or "false";
                        // the entry is then added, and both buffers are reset for the next prompt.
                        if (state == 2)
                        {
                            if (c == ';')
                            {
                                option.v();
                                option.H();
                                if (!option.R("true") && !option.R("false"))
                                {
                                    // A value other than true or false ends parsing; this entry
                                    // and any after it are dropped.
                                    break;
                                }
                                this.prompts.Add(new RemoteEntry(prompt.a(), option.R("true")));
                                prompt.g();
                                option.g();
                                state = 0;
                            }
                            else
                            {
                                option.T(c);
                            }
                        }
                    }
                    else
                    {
                        // After normalisation, the only option name accepted is "echo"; any other
                        // name stops parsing.
                        if (c != '=')
                        {
                            option.T(c);
                        }
                        else
                        {
                            option.v();
                            option.H();
                            if (!option.R("echo"))
                            {
                                break;
                            }
                            option.g();
                            state = 2;
                        }
                    }
                }
                else
                {
                    // A backslash takes the next character literally, so "a\,b" yields the prompt
                    // "a,b". A backslash as the final character is kept as itself.
                    if (c == '\\' && i < value.Length - 1)
                    {
                        i++;
                        prompt.T(value[i]);
                    }
                    else
                    {
                        // An unescaped comma ends the prompt text and starts the option part.
                        if (c == ',')
                        {
                            state = 1;
                        }
                        else
                        {
                            prompt.T(c);
                        }
                    }
                }
            }
            // The last entry needs no trailing ';'. For example, "Code:,echo=true" ends in state 2
            // with value "true" and adds one echoing prompt.
            if ((option.R("true") || option.R("false")) && state == 2)
            {
                this.prompts.Add(new RemoteEntry(prompt.a(), option.R("true")));
            }
        }

        /// <summary>
        /// The remote list is passed first and the local list second, so the peer's (the client's)
        /// side is the first argument to SshSession.FirstMatchingPattern.
        /// </summary>
        protected internal override string ChooseAlgorithm(string[] local, string[] remote)
        {
            return SshSession.FirstMatchingPattern(remote, local);
        }

        /// <summary>
        /// Runs after the base has negotiated algorithms and prepares this side's key material for
        /// the chosen exchange.
        /// </summary>
        protected internal override void ReadRemoteAlgorithms(SshPacket packet)
        {
            base.ReadRemoteAlgorithms(packet);
            // Each curve name maps to a CipherEngine.bM index and a hash name for HashEngine.b:
            // nistp256 gives 0 with SHA256, nistp384 gives 1 with SHA384, nistp521 gives 2 with
            // SHA512, and either curve25519 name gives 5 with SHA256.
            if (KexAlgorithms.M(NegotiatedKex))
            {
                try
                {
                    if (NegotiatedKex.Equals("ecdh-sha2-nistp256"))
                    {
                        HostPublicKey = CipherEngine.bM(0);
                        this.HashEngine.b("SHA256");
                    }
                    else
                    {
                        if (NegotiatedKex.Equals("ecdh-sha2-nistp384"))
                        {
                            HostPublicKey = CipherEngine.bM(1);
                            this.HashEngine.b("SHA384");
                        }
                        else
                        {
                            if (NegotiatedKex.Equals("ecdh-sha2-nistp521"))
                            {
                                HostPublicKey = CipherEngine.bM(2);
                                this.HashEngine.b("SHA512");
                            }
                            else
                            {
                                if (NegotiatedKex.Equals("curve25519-sha256") || NegotiatedKex.Equals("curve25519-sha256@libssh.org"))
                                {
                                    HostPublicKey = CipherEngine.bM(5);
                                    this.HashEngine.b("SHA256");
                                }
                            }
                        }
                    }
                    // curve25519 sends EncodedPublicKey as it is, while the NIST curves send
                    // EncodePoint(false); the result becomes the value HandleDhKeyExchange puts in
                    // its reply.
                    byte[] publicValue;
                    if (NegotiatedKex.Equals("curve25519-sha256") || NegotiatedKex.Equals("curve25519-sha256@libssh.org"))
                    {
                        publicValue = HostPublicKey.EncodedPublicKey;
                    }
                    else
                    {
                        publicValue = HostPublicKey.EncodePoint(false);
                    }
                    this.SetLocalPublicValue(publicValue);
                }
                catch (Exception ex)
                {
                    // eA(false) is called before the failure becomes a PgpException with code
                    // 1038.
                    this.eA(false);
                    throw new PgpException(1038, PgpException.c(ex));
                }
            }
            else
            {
                // Plain DH picks its group now with SelectDhGroup; group exchange waits for the
                // client's size request, which HandleGroupExchangeRequest handles.
                if (!KexAlgorithms.c(NegotiatedKex))
                {
                    this.SelectDhGroup();
                }
            }
        }

        /// <summary>
        /// Handles the client's group-size request and replies with the chosen prime and generator.
        /// The old form (type 30) carries only the preferred size, so MinDhBits and MaxDhBits are
        /// fixed at 1024 and 8192; the new form reads min, preferred and max in that order. The
        /// group is chosen from the preferred size alone.
        /// </summary>
        protected internal void HandleGroupExchangeRequest(SshPacket packet, bool oldRequest)
        {
            base.UseFixedDhGroup = oldRequest;
            base.MinDhBits = (oldRequest ? 1024 : packet.H());
            base.PreferredDhBits = packet.H();
            base.MaxDhBits = (oldRequest ? 8192 : packet.H());
            int index = -1;
            this.LogInfo("Received Diffie-Hellman group exchange request (" + base.MinDhBits + "<" + base.PreferredDhBits + "<" + base.MaxDhBits + ").");
            // Chooses the first KexAlgorithms.lmt entry at or above the preferred size;
            // KexAlgorithms.lmz holds the matching prime in hex at the same index.
            for (int i = 0; i < KexAlgorithms.lmt.Length; i++)
            {
                if (KexAlgorithms.lmt[i] >= base.PreferredDhBits)
                {
                    index = i;
                    break;
                }
            }
            // When no entry is large enough, a preferred size under 1024 gets index 0 and any
            // other gets the last index.
            if (index < 0)
            {
                if (base.PreferredDhBits < 1024)
                {
                    index = 0;
                }
                else
                {
                    index = KexAlgorithms.lmt.Length - 1;
                }
            }
            // In FIPS mode the index steps down until the entry is at most 4096.
            while (ConfigurableBase.UseFipsCompliant && KexAlgorithms.lmt[index] > 4096)
            {
                index--;
            }
            base.PrimeModulus = new BigNumber(KexAlgorithms.lmz[index], 16);
            // The generator is always 2, whatever prime was chosen.
            base.Generator = new BigNumber("2", 10);
            int bits = base.PrimeModulus.c();
            // SetMaxPacketSize, despite its name, passes the hash name to HashEngine.b and stores
            // this side's exchange values for the new group; its argument is the modulus bit
            // count.
            this.SetMaxPacketSize(base.PrimeModulus.c());
            this.LogInfo("Sending Diffie-Hellman group exchange init message. Server selected safe prime with order of " + bits + " bits.");
            // The group reply carries the prime first and then the generator.
            packet = SshSession.CreatePacket(31);
            packet.tM(base.PrimeModulus.T());
            packet.tM(base.Generator.T());
            this.SendPacketWithFlag(packet, true);
        }

        /// <summary>
        /// Passes "SHA256" to HashEngine.b when NegotiatedKex equals KexAlgorithms.lmb, and "SHA1"
        /// otherwise. It then stores the first value returned by CipherEngine.D as
        /// PrivateExchangeValue and the second as ServerExchangeValue. A CryptographicException
        /// becomes PgpException 1006; other exceptions pass through.
        /// </summary>
        protected internal void SetMaxPacketSize(int bits)
        {
            try
            {
                if (NegotiatedKex.Equals(KexAlgorithms.lmb))
                {
                    this.HashEngine.b("SHA256");
                }
                else
                {
                    this.HashEngine.b("SHA1");
                }
                BigNumber[] values = CipherEngine.D(Generator, PrimeModulus, bits);
                base.PrivateExchangeValue = values[0];
                this.SetLocalPublicValue(values[1]);
            }
            catch (CryptographicException ex)
            {
                string msg = "Cannot set diffie-hellman group: " + PgpException.c(ex);
                throw new PgpException(1006, msg);
            }
        }

        /// <summary>
        /// Answers the client's DH or ECDH init with a signed reply, then installs the new keys.
        /// Any failure after EnsureExchangeHash is rethrown as PgpException 1000, with the inner
        /// message included.
        /// </summary>
        protected internal void HandleDhKeyExchange(SshPacket packet)
        {
            // The host key blob is computed once; it goes to SetSessionIdentifier and is also the
            // first field of the reply.
            byte[] hostKey = this.GetCertificateBlob(base.ServerHostKeyAlgorithm);
            byte replyType = 31;
            this.SetSessionIdentifier(hostKey);
            // The client's value is kept as raw bytes for the EC branch and as a non-negative
            // BigNumber for DH; PrepareKeyExchange later reads whichever one is set.
            if (KexAlgorithms.M(NegotiatedKex))
            {
                this.SetLocalSecretValue(packet.R());
            }
            else
            {
                this.SetLocalSecretValue(new BigNumber(1, packet.R()));
            }
            this.EnsureExchangeHash();
            try
            {
                // The reply type is 33 for group exchange and 31 otherwise.
                if (KexAlgorithms.c(NegotiatedKex))
                {
                    replyType = 33;
                }
                SshPacket reply = SshSession.CreatePacket(replyType);
                reply.tM(hostKey);
                // The reply's second field is this side's public value: SecretPrefix for EC, or
                // the encoded result of GetClientPublicValue for DH.
                if (KexAlgorithms.M(NegotiatedKex))
                {
                    reply.tM(SecretPrefix);
                }
                else
                {
                    reply.tM(this.GetClientPublicValue().T());
                }
                // The exchange hash is signed with the negotiated host-key algorithm, so the
                // client can check the reply against the host key sent in the first field.
                this.SignData(reply, this.GetExchangeHash(), base.ServerHostKeyAlgorithm);
                this.LogInfo("Sending Diffie-Hellman key exchange reply.");
                this.SendPacketWithFlag(reply, true);
                this.LogInfo("Diffie-Hellman key exchange complete.");
                // Keys are derived only after the reply has been sent.
                this.DeriveKeys();
                // When ReExchangeOnDemand is set, this side's new-keys message is not sent from
                // here.
                if (!ReExchangeOnDemand)
                {
                    this.OnRekeyComplete();
                }
            }
            catch (Exception ex)
            {
                string msg = "Diffie-Hellman key exchange failed: " + PgpException.c(ex);
                throw new PgpException(1000, msg);
            }
        }

        /// <summary>
        /// Switches the inbound direction to the client-to-server cipher, IV, key, MAC and
        /// compression.
        /// </summary>
        protected internal override void OnNewKeysReceived()
        {
            this.LogInfo("Received new key packet from client. Setting client keys.");
            this.InitializeDecryption(ClientCipherName, this.IvClientToServer, ClientEncryptionKey, ClientMacName, MacKeyClientToServer, ClientCompression);
        }

        /// <summary>
        /// Sends type 21 before switching the outbound keys, so that packet still goes out under
        /// the old keys and everything after it uses the new ones.
        /// </summary>
        protected internal override void OnRekeyComplete()
        {
            this.LogInfo("Sending new key packet to client. Setting server keys.");
            this.SendPacketWithFlag(SshSession.CreatePacket(21), true);
            this.InitializeEncryption(ServerCipherName, IvServerToClient, EncryptionKeyServerToClient, ServerMacName, MacKeyServerToClient, ServerCompression);
            // When extensions apply, a type 7 packet with one entry, "server-sig-algs", lists the
            // base's enabled signature algorithms; it goes out after the switch, under the new
            // keys.
            if (base.ExtInfoSupported && base.ExtensionsEnabled)
            {
                if (this.GetLogLevel() >= 2)
                {
                    this.LogMessage(2, "Sending enabled public key signature algorithms.");
                }
                SshPacket extInfo = SshSession.CreatePacket(7);
                extInfo.tg(1);
                extInfo.tL("server-sig-algs");
                extInfo.tL(base.GetSignatureAlgorithms());
                this.SendPacketWithFlag(extInfo, true);
            }
        }

        /// <summary>
        /// Finds a free slot by probing from ChannelIndex, wrapping modulo GetMaxChannelCount. For
        /// example, with ChannelIndex 3 and slots 3 and 4 in use, index 5 is chosen and the channel
        /// id becomes connectionId + ".5". Coming back to the start index means every slot is in
        /// use, and PgpException 1020 is thrown.
        /// </summary>
        public override SshChannel AllocateChannel(string channelType)
        {
            int index = base.ChannelIndex;
            while (SystemUtil.SyncGet(Channels, string.Concat(new object[] { index })) != null)
            {
                index = (index + 1) % this.GetMaxChannelCount();
                if (index == base.ChannelIndex)
                {
                    throw new PgpException(1020, "No channels available.");
                }
            }
            // ChannelIndex keeps the slot just used, so the next probe starts there, finds it
            // taken and moves on.
            base.ChannelIndex = index;
            string key = string.Concat(new object[] { base.ChannelIndex });
            string channelId = this.connectionId + "." + key;
            this.LogInfo("Attempting to open \"" + channelType + "\" channel [" + channelId + "].");
            SshChannel channel = this.CreateChannelObject(this, channelType, channelId);
            // The local window here comes from GetMaxWindowSize, unlike the fixed 1048576 used for
            // channels the client opens.
            channel.U(base.ChannelIndex, (long)this.GetMaxWindowSize(), this.GetMaxPacketSize());
            channel.RF(this.GetCompressionAlgorithms());
            SystemUtil.SyncSet(Channels, key, channel);
            return channel;
        }

        /// <summary>
        /// Handles a channel opened by the client, using the same slot probe as AllocateChannel but
        /// recording a full table instead of throwing.
        /// </summary>
        protected internal override void HandleChannelOpen(SshPacket packet)
        {
            int index = base.ChannelIndex;
            bool noChannel = false;
            while (SystemUtil.SyncGet(Channels, string.Concat(new object[] { index })) != null)
            {
                index = (index + 1) % this.GetMaxChannelCount();
                if (index == base.ChannelIndex)
                {
                    noChannel = true;
                    break;
                }
            }
            // When the table is full, the probe stopped back at its start, so ChannelIndex is left
            // unchanged.
            base.ChannelIndex = index;
            string key = string.Concat(new object[] { base.ChannelIndex });
            string channelId = this.connectionId + "." + key;
            string channelType = packet.w();
            int senderChannel = packet.H();
            long windowSize = packet.H();
            int maxPacket = packet.H();
            // The bytes after the fixed fields are passed to the host as extra, type-specific
            // data.
            byte[] extra = packet.j(packet.D(), packet.g() - packet.D());
            // A one-element array serves as an out flag for the host; it stays false when there is
            // no slot, because the host is never asked.
            bool[] approved = new bool[1];
            if (!noChannel)
            {
                this.ApproveChannelOpen(channelId, channelType, extra, approved);
            }
            if (!approved[0])
            {
                packet = SshSession.CreatePacket(92);
                packet.tg(senderChannel);
                // A refusal is sent as type 92 with the client's channel number, reason 4 when no
                // slot was free or reason 2 when refused, a message, and an empty language tag.
                if (noChannel)
                {
                    packet.tg(4);
                    packet.tL("No channels available.");
                }
                else
                {
                    packet.tg(2);
                    packet.tL("Connection denied by software.");
                }
                packet.tL("");
            }
            else
            {
                SshChannel channel = this.CreateChannelObject(this, channelType, channelId);
                // The local side gets a window of 1048576 bytes, and the client's window and
                // packet limit from its request are recorded on the channel.
                channel.U(base.ChannelIndex, 1048576L, this.GetMaxPacketSize());
                channel.D(senderChannel, windowSize, maxPacket);
                channel.RF(this.GetCompressionAlgorithms());
                SystemUtil.SyncSet(Channels, key, channel);
                // The type 91 confirmation carries four channel values, after which the host is
                // told the channel is open.
                packet = SshSession.CreatePacket(91);
                packet.tg(channel.D());
                packet.tg(channel.j());
                packet.tg(channel.U());
                packet.tg(channel.M());
                this.OnChannelOpened(channel);
            }
            this.SendPacket(packet);
        }

        /// <summary>
        /// The host decides through host.An whether the named service is accepted; if so, the name
        /// is echoed back in a type 6 packet, and otherwise the connection is closed with code 7.
        /// </summary>
        private void HandleServiceRequest(SshPacket packet)
        {
            string service = packet.w();
            bool[] accepted = new bool[1];
            this.host.An(this.connectionId, service, accepted);
            if (accepted[0])
            {
                packet = SshSession.CreatePacket(6);
                packet.tL(service);
                this.SendPacket(packet);
                return;
            }
            this.DisconnectAndClose(7, "Service \"" + service + "\" is not available.");
        }

        /// <summary>
        /// Loops over auth requests (type 50) until one succeeds or the attempt limit is reached.
        /// Each request is read as user, service and method; the user is read as UTF-8 when
        /// host.M() is true. Results come back from the host through the one-element success and
        /// partial arrays.
        /// </summary>
        private void AuthenticateClient()
        {
            int attempts = 0;
            while (true)
            {
                SshPacket packet = this.WaitForPacketType(50);
                string user = null;
                if (this.host.M())
                {
                    user = packet.tO("UTF-8");
                }
                else
                {
                    user = packet.w();
                }
                string service = packet.w();
                string method = packet.w().ToLower(CultureInfo.InvariantCulture);
                // GetCompressionList supplies the allowed-method list; it is wrapped in an array
                // so the host can change it during checks, and the failure reply sends the
                // possibly changed list.
                string[] methods = new string[] { this.GetCompressionList() };
                bool[] success = new bool[1];
                bool[] partial = new bool[1];
                // A "none" request may succeed if the host allows it; otherwise a failure is sent
                // and the next request is read in its place without counting an attempt. The
                // method from that second read is not lowercased.
                if (StringUtil.DP(method, "none"))
                {
                    this.CheckAuthentication(user, service, method, "", success, partial, methods, "");
                    if (!success[0])
                    {
                        this.SendAuthFailure(methods, false);
                        packet = this.WaitForPacketType(50);
                        if (this.host.M())
                        {
                            user = packet.tO("UTF-8");
                        }
                        else
                        {
                            user = packet.w();
                        }
                        service = packet.w();
                        method = packet.w();
                    }
                }
                if (!StringUtil.DP(method, "none"))
                {
                    // The method must appear in the comma-separated allowed list before any of the
                    // handlers below will run.
                    string[] allowed = StringUtil.Dm(methods[0], ",");
                    bool hasSignature = false;
                    // A method outside the allowed list gets no reply here. success is still
                    // false, so the failure sent at the end of the round answers it.
                    if (!StringUtil.Da(allowed, method))
                    {
                    }
                    else if (StringUtil.DP(method, "password"))
                    {
                        // For password, the flag read first is not used afterwards; the password
                        // follows it.
                        hasSignature = packet.N();
                        string password = null;
                        if (this.host.M())
                        {
                            password = packet.tO("UTF-8");
                        }
                        else
                        {
                            password = packet.w();
                        }
                        this.CheckAuthentication(user, service, method, password, success, partial, methods, "");
                    }
                    else if (StringUtil.DP(method, "publickey"))
                    {
                        // For publickey, the request holds the signature flag, the algorithm and
                        // the key blob. The host is asked about the key only if the algorithm is
                        // enabled, and an empty GetSignatureList result allows every algorithm.
                        bool algorithmEnabled = true;
                        hasSignature = packet.N();
                        string algorithm = packet.w();
                        string[] enabled = this.GetSignatureList();
                        if (enabled.Length > 0 && !StringUtil.Da(enabled, algorithm))
                        {
                            string[] parts = new string[]
                            {
                                "Cannot perform public key authentication: Client used a public key signature algorithm that is not enabled (client: ",
                                algorithm,
                                " server: ",
                                StringUtil.DD(",", enabled),
                                ")"
                            };
                            this.LogInfo(string.Concat(parts));
                            algorithmEnabled = false;
                        }
                        // keyText is built from keyBlob by StringUtil.y and nR, with the label
                        // "CERTIFICATE" for X.509 algorithms and "SSH2 PUBLIC KEY" otherwise; this
                        // text is what the host is shown.
                        byte[] keyBlob = packet.R();
                        string keyText = null;
                        if (SshSession.IsX509Algorithm(algorithm))
                        {
                            keyText = StringUtil.nR(StringUtil.y(keyBlob, "CERTIFICATE", 4));
                        }
                        else
                        {
                            keyText = StringUtil.nR(StringUtil.y(keyBlob, "SSH2 PUBLIC KEY", 4));
                        }
                        if (algorithmEnabled)
                        {
                            this.CheckAuthentication(user, service, method, keyText, success, partial, methods, algorithm);
                        }
                        if (success[0] || partial[0])
                        {
                            // An unsigned request is a probe: the key is acknowledged with type
                            // 60, and the client's signed follow-up is read in its place.
                            if (!hasSignature)
                            {
                                SshPacket keyOk = SshSession.CreatePacket(60);
                                keyOk.tL(algorithm);
                                keyOk.tM(keyBlob);
                                string probedUser = user;
                                string probedAlgorithm = algorithm;
                                packet = this.SendAndWaitForType(keyOk, 50);
                                if (this.host.M())
                                {
                                    user = packet.tO("UTF-8");
                                }
                                else
                                {
                                    user = packet.w();
                                }
                                service = packet.w();
                                method = packet.w().ToLower(CultureInfo.InvariantCulture);
                                hasSignature = packet.N();
                                algorithm = packet.w();
                                // Reads the key blob so the packet position is at the signature.
                                // A request naming another user, algorithm or key counts as
                                // unsigned.
                                byte[] signedKey = packet.R();
                                if (user != probedUser || algorithm != probedAlgorithm
                                    || !System.Linq.Enumerable.SequenceEqual(signedKey, keyBlob))
                                {
                                    hasSignature = false;
                                }
                            }
                            // The signed data is the session id followed by the request bytes read
                            // before the signature. The verification result replaces whichever
                            // flag the host set, so an accepted key with a bad signature fails.
                            if (hasSignature)
                            {
                                Certificate certificate = null;
                                if (SshSession.IsX509Algorithm(algorithm))
                                {
                                    certificate = new Certificate(keyBlob);
                                }
                                else
                                {
                                    // A non-X.509 key blob is wrapped in a Certificate built with
                                    // 10, "" and "*".
                                    certificate = new Certificate(10, keyBlob, "", "*");
                                }
                                SshPacket signedData = new SshPacket();
                                signedData.tM(this.GetSessionId());
                                signedData.O(packet.j(0, packet.D()));
                                byte[] data = signedData.M();
                                byte[] signature = packet.R();
                                if (success[0])
                                {
                                    success[0] = this.VerifySignature(certificate, algorithm, signature, data);
                                }
                                else if (partial[0])
                                {
                                    partial[0] = this.VerifySignature(certificate, algorithm, signature, data);
                                }
                            }
                            else
                            {
                                if (success[0])
                                {
                                    success[0] = false;
                                }
                                else if (partial[0])
                                {
                                    partial[0] = false;
                                }
                            }
                            // When GetBlockingOverridden is true, the host gets a second call with
                            // the method "sigstatus" and "1" or "0" for the signature result, so
                            // it can still change success or partial.
                            if (algorithmEnabled && this.GetBlockingOverridden())
                            {
                                method = "sigstatus";
                                keyText = ((success[0] || partial[0]) ? "1" : "0");
                                this.CheckAuthentication(user, service, method, keyText, success, partial, methods, algorithm);
                            }
                        }
                    }
                    else if (StringUtil.DP(method, "keyboard-interactive"))
                    {
                        // promptIndex counts prompts already sent and responseIndex numbers the
                        // answers across rounds. The host may add prompts during its checks, and
                        // the next round sends only the new ones.
                        int promptIndex = 0;
                        int responseIndex = 0;
                        do
                        {
                            // Each info request has an empty name, GetBanner2 as the instruction
                            // and an empty language tag, followed by the count of unsent prompts
                            // and each prompt's text and echo flag.
                            SshPacket request = SshSession.CreatePacket(60);
                            request.T("", "UTF-8");
                            request.T(this.GetBanner2(), "UTF-8");
                            request.tL("");
                            ObjectList list = this.GetEncryptionAlgorithms();
                            request.tg(list.Count - promptIndex);
                            for (; promptIndex < list.Count; promptIndex++)
                            {
                                RemoteEntry entry = (RemoteEntry)list[promptIndex];
                                request.T(entry.GetFullPath(), "UTF-8");
                                request.E(entry.IsDirectoryEntry());
                            }
                            packet = this.SendAndWaitForType(request, 61);
                            int count = packet.H();
                            // Each answer is checked as "keyboard-interactive-N", numbered from 1.
                            // For example, two prompts give the checks -1 and -2, and the host
                            // must set success for each one or the rounds stop.
                            for (int k = 0; k < count; k++, responseIndex++)
                            {
                                string response = packet.tO("UTF-8");
                                this.CheckAuthentication(user, service, "keyboard-interactive-" + (responseIndex + 1), response, success, partial, methods, "");
                                if (!success[0])
                                {
                                    break;
                                }
                            }
                            if (!success[0])
                            {
                                break;
                            }
                            // Once every prompt has been answered, a final check with the plain
                            // method name and an empty credential makes the decision for the
                            // request.
                            if (promptIndex >= this.GetEncryptionAlgorithms().Count)
                            {
                                this.CheckAuthentication(user, service, "keyboard-interactive", "", success, partial, methods, "");
                            }
                        }
                        while (promptIndex < this.GetEncryptionAlgorithms().Count);
                    }
                    else if (ConfigurableBase.UseManagedSecurity && StringUtil.DP(method, "gssapi-with-mic") && ConfigurableBase.IsWindowsPlatform())
                    {
                        this.AuthenticateGssapi(user, service, packet, success, partial, methods);
                    }
                }
                // Channel opens are allowed only after a successful authentication.
                this.ChannelOpenAllowed = success[0];
                if (success[0])
                {
                    this.SendPacket(SshSession.CreatePacket(52));
                    if (ClientCompression.Equals("zlib@openssh.com"))
                    {
                        this.ResetCompressionStreams();
                    }
                    return;
                }
                this.SendAuthFailure(methods, partial[0]);
                // For example, with a limit of 3, the third failed request is answered with a
                // failure reply, then the connection is closed with code 11 and PgpException 1300
                // is thrown.
                if (this.maxAuthAttempts > 0 && ++attempts >= this.maxAuthAttempts)
                {
                    this.DisconnectAndClose(11, "The maximum number of authentication attempts has been reached.");
                    throw new PgpException(1300, "Could not authenticate client.");
                }
            }
        }

        /// <summary>
        /// Runs the GSSAPI exchange with the client and reports the result to the host. The
        /// exchange goes in this order: mechanism choice, token rounds, then the MIC check.
        /// </summary>
        private void AuthenticateGssapi(string user, string service, SshPacket packet, bool[] success, bool[] partial, string[] methods)
        {
            string mechanism = KexAlgorithms.L(packet, this.GetServiceIndex());
            GssapiContext context = new GssapiContext();
            context.w(mechanism);
            this.LogInfo("Starting GSSAPI authentication for user " + user + " using " + mechanism + ".");
            SshPacket response = SshSession.CreatePacket(60);
            // Which of the two OIDs is sent in the type 60 reply depends on context.w().
            string oid = (context.w() ? "1.2.840.113554.1.2.2" : "1.3.6.1.4.1.311.2.2.10");
            Asn1Stream asn1 = new Asn1Stream();
            asn1.KC(oid);
            response.tM(asn1.ce());
            string targetName = (context.w() ? this.GetTargetHost() : "");
            bool continueNeeded = true;
            // Tokens pass back and forth until context.K reports that no more are needed. While
            // the exchange continues, the next packet is sent by SendAndWaitForType at the top of
            // the loop; the last token is sent here directly.
            while (continueNeeded)
            {
                packet = this.SendAndWaitForType(response, 61);
                byte[] clientToken = packet.R();
                byte[] serverToken = null;
                this.LogInfo("Calling AcceptSecurityContext. Client token has " + clientToken.Length + " bytes.");
                continueNeeded = context.K(targetName, false, true, clientToken, out serverToken);
                if (serverToken != null && serverToken.Length > 0)
                {
                    response = SshSession.CreatePacket(61);
                    response.tM(serverToken);
                    if (!continueNeeded)
                    {
                        this.SendPacket(response);
                    }
                }
            }
            // After the token rounds, a type 66 packet is read and its token checked against MIC
            // data built from the session id, the byte 50, the user, the service and the method
            // name.
            packet = this.WaitForPacketType(66);
            SshPacket micData = new SshPacket();
            micData.tM(this.GetSessionId());
            micData.H(50);
            micData.T(user, "UTF-8");
            micData.T(service, "US-ASCII");
            micData.tL("gssapi-with-mic");
            this.LogInfo("Processing GSSAPI MIC packet.");
            context.y(micData.M(), packet.R());
            // The user reported to the host is replaced by the value from context.c.
            user = context.c();
            this.LogInfo("GSSAPI authentication for user " + user + " was successful.");
            // The handle from context.M is passed as uppercase hexadecimal in place of a
            // credential, and it goes back to context.j in the finally block even when
            // ReportAuthentication throws.
            IntPtr token = context.M();
            try
            {
                string authenticatedState = token.ToInt64().ToString("X");
                this.ReportAuthentication(user, service, "gssapi-with-mic", authenticatedState, success, partial, methods, "");
            }
            finally
            {
                context.j(token);
            }
        }

        /// <summary>
        /// Reports not ready while ForceRekey is set, even when the base transport is ready.
        /// </summary>
        protected internal override bool IsTransportReady()
        {
            return base.IsTransportReady() && !base.ForceRekey;
        }

        /// <summary>
        /// A failure reply (type 51) carries the current allowed-method list and whether the last
        /// step was a partial success.
        /// </summary>
        private void SendAuthFailure(string[] methods, bool partialSuccess)
        {
            SshPacket packet = SshSession.CreatePacket(51);
            packet.tL(methods[0]);
            packet.E(partialSuccess);
            this.SendPacket(packet);
        }

        /// <summary>
        /// Every host auth check in this class goes through here, except the GSSAPI report. Any
        /// text the host puts in pendingMessage is sent as a type 53 message, with a newline added
        /// if missing (so "Welcome" is sent as "Welcome\n") and the language tag "us-en"; the field
        /// is then cleared.
        /// </summary>
        private void CheckAuthentication(string user, string service, string method, string credential, bool[] success, bool[] partial, string[] methods, string algorithm)
        {
            this.pendingMessage = "";
            this.ReportAuthentication(user, service, method, credential, success, partial, methods, algorithm);
            if (this.pendingMessage.Length <= 0)
            {
                return;
            }
            if (!this.pendingMessage.EndsWith("\n", StringComparison.Ordinal))
            {
                this.pendingMessage += "\n";
            }
            SshPacket packet = SshSession.CreatePacket(53);
            packet.tM(StringUtil.nU(this.pendingMessage));
            packet.tL("us-en");
            this.pendingMessage = "";
            this.SendPacket(packet);
        }

        /// <summary>
        /// In any SessionState other than 4, messages go to ProcessKexMessage. In state 4, service
        /// requests (5) and global requests (80) are handled here, and everything else goes to the
        /// base.
        /// </summary>
        protected internal override bool ProcessMessage(SshPacket packet)
        {
            bool handled;
            if (SessionState != 4)
            {
                handled = this.ProcessKexMessage(packet);
            }
            else
            {
                switch (SshSession.GetPacketType(packet))
                {
                    case 5:
                        this.HandleServiceRequest(packet);
                        return true;
                    case 80:
                        this.HandleGlobalRequest(packet);
                        return true;
                    default:
                        handled = base.ProcessMessage(packet);
                        break;
                }
            }
            return handled;
        }

        private bool ProcessKexMessage(SshPacket packet)
        {
            bool handled;
            // When the client guessed the exchange wrongly, the first packet in state 1 that is
            // not type 2 is discarded.
            if (SessionState == 1 && KexGuessWrong && SshSession.GetPacketType(packet) != 2)
            {
                KexGuessWrong = false;
                this.LogInfo("Drop the first key exchanging packet.");
                handled = true;
            }
            else
            {
                // For group exchange: a request (30 or 34) is accepted only in state 1 and moves
                // to state 2, and the init (32) is accepted only in state 2 and moves to state 3.
                // Out-of-order messages throw 13003.
                if (KexAlgorithms.c(NegotiatedKex))
                {
                    switch (SshSession.GetPacketType(packet))
                    {
                        case 30:
                            if (SessionState != 1)
                            {
                                throw new PgpException(13003, "Received unexpected message SSH_MSG_KEX_DH_GEX_REQUEST_OLD from client.");
                            }
                            this.HandleGroupExchangeRequest(packet, true);
                            SessionState = 2;
                            return true;
                        case 34:
                            if (SessionState != 1)
                            {
                                throw new PgpException(13003, "Received unexpected message SSH_MSG_KEX_DH_GEX_REQUEST from client.");
                            }
                            this.HandleGroupExchangeRequest(packet, false);
                            SessionState = 2;
                            return true;
                        case 32:
                            if (SessionState != 2)
                            {
                                throw new PgpException(13003, "Received unexpected message SSH_MSG_KEX_DH_GEX_INIT from client.");
                            }
                            this.HandleDhKeyExchange(packet);
                            SessionState = 3;
                            return true;
                        default:
                            handled = base.ProcessMessage(packet);
                            return handled;
                    }
                }
                else
                {
                    // Plain DH shares type 30 with the old group-exchange request; here it is the
                    // init, accepted only in state 1, and it moves straight to state 3.
                    if (SshSession.GetPacketType(packet) != 30)
                    {
                        handled = base.ProcessMessage(packet);
                    }
                    else
                    {
                        if (SessionState != 1)
                        {
                            throw new PgpException(13003, "Received unexpected message SSH_MSG_KEXDH_INIT from client.");
                        }
                        this.LogInfo("Received Diffie-Hellman key exchange initialization request from client.");
                        this.HandleDhKeyExchange(packet);
                        SessionState = 3;
                        handled = true;
                    }
                }
            }
            return handled;
        }

        /// <summary>
        /// Answers client global requests. Only tcpip-forward and cancel-tcpip-forward are handled,
        /// and any other name gets a failure (82) if the client asked for a reply.
        /// </summary>
        protected internal void HandleGlobalRequest(SshPacket packet)
        {
            string requestName = packet.w();
            bool wantReply = packet.N();
            if (requestName.Equals("tcpip-forward"))
            {
                string inAddress = packet.w();
                // The port is passed in a one-element array so the host can return the port it
                // actually bound, which goes into the success reply.
                int[] port = new int[] { packet.H() };
                bool[] accepted = new bool[1];
                this.RequestPortForward(inAddress, 1, port, accepted);
                if (accepted[0])
                {
                    if (wantReply)
                    {
                        SshPacket reply = SshSession.CreatePacket(81);
                        reply.tg(port[0]);
                        this.SendPacket(reply);
                    }
                    return;
                }
                if (wantReply)
                {
                    this.SendPacket(SshSession.CreatePacket(82));
                }
            }
            else
            {
                // A cancel is always answered with success when a reply is wanted; the host call
                // does not report an outcome.
                if (requestName.Equals("cancel-tcpip-forward"))
                {
                    string inAddress2 = packet.w();
                    int inPort = packet.H();
                    this.CancelPortForward(inAddress2, inPort);
                    if (wantReply)
                    {
                        this.SendPacket(SshSession.CreatePacket(81));
                    }
                }
                else
                {
                    if (wantReply)
                    {
                        this.SendPacket(SshSession.CreatePacket(82));
                    }
                }
            }
        }

        /// <summary>
        /// Sends data in pieces sized by channel.g from the remaining length and GetMaxPacketSize,
        /// sending each under SyncRoot. When channel.Ra() is zero or channel.L() is true, the
        /// unsent rest, starting at offset plus sent, goes to channel.s under the channel's lock
        /// and the loop ends.
        /// </summary>
        protected internal override void SendChannelDataWindowed(SshChannel channel, byte[] data, int offset, int length)
        {
            int sent = 0;
            int chunk = 0;
            while (sent < length)
            {
                if (channel.Ra() == 0L || channel.L())
                {
                    lock (channel)
                    {
                        channel.s(data, offset + sent, length - sent);
                    }
                    break;
                }
                lock (SyncRoot)
                {
                    chunk = channel.g(length - sent, this.GetMaxPacketSize());
                    this.SendChannelData(channel, data, offset + sent, chunk);
                    sent += chunk;
                }
            }
        }

        /// <summary>
        /// Socket closure is reported to the host along with the connection id, code and message.
        /// </summary>
        public override void OnSocketClosed(int code, string message)
        {
            this.host.c(this.connectionId, code, message);
        }

        public override void OnSocketError(int code, string message)
        {
            // Channel opens are blocked before the host hears of the error; the host call is
            // skipped when host is null.
            this.ChannelOpenAllowed = false;
            if (this.host != null)
            {
                this.host.w(this.connectionId, code, message);
            }
        }

        /// <summary>
        /// The default check asks the host, which sets success, partial and possibly the method
        /// list through the arrays; this method is virtual, so a subclass can decide without the
        /// host.
        /// </summary>
        protected internal virtual void ReportAuthentication(string user, string service, string method, string credential, bool[] success, bool[] partial, string[] methods, string algorithm)
        {
            this.host.A(this.connectionId, user, service, method, credential, success, partial, methods, algorithm);
        }

        protected internal override void OnChannelOpened(SshChannel channel)
        {
            this.host.Q(this.connectionId, channel);
        }

        protected internal override void OnChannelClosed(SshChannel channel)
        {
            this.host.CB(this.connectionId, channel);
        }

        /// <summary>
        /// The host gets the channel's id from channel.i() and the payload from the packet, not the
        /// channel object.
        /// </summary>
        protected internal override void HandleChannelData(SshChannel channel, SshPacket packet)
        {
            this.host.Af(this.connectionId, channel.i(), packet.R());
        }

        /// <summary>
        /// The host sets accepted[0] to answer the channel request.
        /// </summary>
        protected internal override void HandleChannelRequest(SshChannel channel, string requestType, SshPacket packet, bool[] accepted)
        {
            this.host.fz(this.connectionId, channel.i(), requestType, packet.M(), accepted);
        }

        protected internal override void HandleWantReply(SshChannel channel, string requestType, SshPacket packet)
        {
            this.host.pC(this.connectionId, channel.i(), requestType, packet.M());
        }

        protected internal override void WriteLog(string message)
        {
            this.host.CJ(this.connectionId, message);
        }

        public override void NotifyRequestFailure(int code, string message, string detail)
        {
            this.host.pS(this.connectionId, code, message, detail);
        }

        protected internal override void OnChannelEndOfData(SshChannel channel)
        {
            this.host.Ce(this.connectionId, channel.i());
        }

        /// <summary>
        /// The host answers through approved[0]; HandleChannelOpen refuses the channel when it
        /// stays false.
        /// </summary>
        protected internal override void ApproveChannelOpen(string channelId, string channelType, byte[] extra, bool[] approved)
        {
            this.host.fV(this.connectionId, channelId, channelType, extra, approved);
        }

        /// <summary>
        /// The host receives the full channel id, built from connectionId, "." and channel.j().
        /// </summary>
        protected internal override void OnChannelReady(SshChannel channel)
        {
            this.host.K(this.connectionId, this.connectionId + "." + channel.j());
        }

        /// <summary>
        /// Virtual: by default the host binds the forward, writes the bound port to boundPort[0]
        /// and sets accepted[0].
        /// </summary>
        public virtual void RequestPortForward(string address, int port, int[] boundPort, bool[] accepted)
        {
            this.host.c(this.connectionId, port, address, boundPort, accepted);
        }

        public virtual void CancelPortForward(string address, int port)
        {
            this.host.K(this.connectionId, address, port);
        }

        /// <summary>
        /// Always throws PgpException 702; connections cannot be cloned.
        /// </summary>
        public object Clone()
        {
            throw new PgpException(702, "Clone is not supported by SSHConnection.");
        }
    }
}
