/*
 * Connects a QUIC connection to a TLS handler. StartHandshake configures TlsProtocolHandler and
 * collects the first flight, and the handler's callbacks send later handshake output, certificate
 * decisions and events back to the connection. The class also derives and stores the packet
 * protection keys for the Initial, Handshake and application levels. Initial keys come from the
 * connection id and initialSalt, while Handshake and application keys are built from handler
 * secrets once they exist. RotateKeys and the BeginKeyUpdate and EndKeyUpdate pair track a key
 * update. ResetHandshake returns most state to its constructed values.
 */
using System;
using System.Collections;

namespace DataProvider
{
    internal sealed partial class TlsHandshake : ITlsCallbacks, IChunkSink, IBufferWriter2
    {
        public static byte[] SeedBytesA = new byte[]
        {
            204,
            206,
            24,
            126,
            208,
            154,
            9,
            208,
            87,
            40,
            21,
            90,
            108,
            185,
            107,
            225
        };

        public static byte[] SeedBytesB = new byte[]
        {
            229,
            73,
            48,
            249,
            127,
            33,
            54,
            240,
            83,
            10,
            140,
            28
        };

        public static byte[] SeedBytesC = new byte[]
        {
            77,
            50,
            236,
            219,
            42,
            33,
            51,
            200,
            65,
            228,
            4,
            61,
            242,
            125,
            68,
            48
        };

        public static byte[] SeedBytesD = new byte[]
        {
            77,
            22,
            17,
            208,
            85,
            19,
            165,
            82,
            197,
            135,
            213,
            117
        };

        public static byte[] SeedBytesE = new byte[]
        {
            195,
            238,
            247,
            18,
            199,
            46,
            187,
            90,
            17,
            167,
            210,
            67,
            43,
            180,
            99,
            101,
            190,
            249,
            245,
            2
        };

        private bool isClient;

        private byte[] peerData;

        private byte[] localData;

        /// <summary>
        /// Holds the value given to SetServerName; StartHandshake passes it to the handler as the
        /// application protocols.
        /// </summary>
        private string applicationProtocols;

        private TransportParameters transportParameters;

        private TlsProtocolHandler tls;

        /// <summary>
        /// Collects handler output while the handshake is starting; StartHandshake returns it and
        /// then empties it.
        /// </summary>
        private ByteBuffer handshakeBuffer;

        /// <summary>
        /// Reset together with handshakeBuffer in ResetHandshake.
        /// </summary>
        private ByteBuffer incomingData;

        // 0:not connected, 1: handshaking, 2: connected
        private int state;

        private PacketKeys initialKeys;

        /// <summary>
        /// Initial-level keys for each side, built in SetInitialSecret.
        /// </summary>
        private PacketKeys clientInitialKeys;

        private PacketKeys serverInitialKeys;

        /// <summary>
        /// Handshake-level keys, built once by DeriveHandshakeKeys and dropped whenever Initial
        /// keys are rebuilt.
        /// </summary>
        private PacketKeys clientHandshakeKeys;

        private PacketKeys serverHandshakeKeys;

        /// <summary>
        /// Application-level keys, built by DeriveApplicationKeys and replaced by RotateKeys.
        /// </summary>
        private PacketKeys clientAppKeys;

        private PacketKeys serverAppKeys;

        private byte[] initialSalt;

        private byte[] retryKey;

        private byte[] retryNonce;

        /// <summary>
        /// The connection id the Initial keys were last derived from; a call with equal content is
        /// skipped.
        /// </summary>
        private byte[] lastConnectionId;

        /// <summary>
        /// Key update bookkeeping: set by BeginKeyUpdate and cleared by EndKeyUpdate.
        /// </summary>
        private bool keyUpdating;

        private int keyPhase;

        private long keyUpdateDeadline;

        /// <summary>
        /// The server application keys from before the last RotateKeys call, kept until
        /// EndKeyUpdate.
        /// </summary>
        private PacketKeys previousKeys;

        private long keyUpdatePacketNumber;

        /// <summary>
        /// When set, OnEnvelope accepts every peer certificate.
        /// </summary>
        private bool acceptAnyCertificate;

        /// <summary>
        /// Assigned to retryKey in the constructor and in ResetHandshake.
        /// </summary>
        public static byte[] SeedBytesG = new byte[]
        {
            190,
            12,
            105,
            11,
            159,
            102,
            87,
            90,
            29,
            118,
            107,
            84,
            227,
            104,
            200,
            78
        };

        /// <summary>
        /// Assigned to retryNonce in the constructor and in ResetHandshake.
        /// </summary>
        public static byte[] SeedBytesH = new byte[]
        {
            70,
            21,
            153,
            211,
            93,
            99,
            43,
            242,
            35,
            152,
            37,
            187
        };

        /// <summary>
        /// Assigned to initialSalt in the constructor and in ResetHandshake.
        /// </summary>
        public static byte[] SeedBytesI = new byte[]
        {
            56,
            118,
            44,
            247,
            245,
            89,
            52,
            179,
            77,
            23,
            154,
            230,
            164,
            200,
            12,
            173,
            204,
            187,
            127,
            10
        };

        /// <summary>
        /// The certificate that OnEnvelope checks peer certificates against.
        /// </summary>
        private CertStoreSettings trustedCertificate;

        /// <summary>
        /// The last certificate received in OnEnvelope.
        /// </summary>
        private CertStoreSettings peerCertificate;

        private CertStoreSettings clientCertificate;

        public TlsHandshake(QuicConnection2 owner)
        {
            this.isClient = true;
            this.peerData = ByteConstants.DefaultKey;
            this.localData = ByteConstants.DefaultKey;
            this.applicationProtocols = "";
            this.transportParameters = null;
            this.tls = null;
            this.handshakeBuffer = new ByteBuffer();
            this.incomingData = new ByteBuffer();
            this.state = 0;
            this.initialKeys = null;
            this.clientInitialKeys = null;
            this.serverInitialKeys = null;
            this.clientHandshakeKeys = null;
            this.serverHandshakeKeys = null;
            this.clientAppKeys = null;
            this.serverAppKeys = null;
            this.initialSalt = SeedBytesI;
            this.retryKey = SeedBytesG;
            this.retryNonce = SeedBytesH;
            this.lastConnectionId = ByteConstants.DefaultKey;
            this.connection = null;
            this.keyUpdating = false;
            this.keyPhase = 0;
            this.keyUpdateDeadline = 0L;
            this.previousKeys = null;
            this.keyUpdatePacketNumber = -1L;
            this.acceptAnyCertificate = false;
            this.trustedCertificate = null;
            this.peerCertificate = null;
            this.clientCertificate = null;
            this.connection = owner;
        }

        public PacketKeys GetInitialKeys()
        {
            PacketKeys result = this.initialKeys;
            return result;
        }

        public PacketKeys GetActiveKeys()
        {
            PacketKeys result = this.initialKeys;
            return result;
        }

        public PacketKeys GetClientInitialKeys()
        {
            PacketKeys result = this.clientInitialKeys;
            return result;
        }

        public PacketKeys GetServerInitialKeys()
        {
            PacketKeys result = this.serverInitialKeys;
            return result;
        }

        public PacketKeys GetClientHandshakeKeys()
        {
            PacketKeys result = this.clientHandshakeKeys;
            return result;
        }

        public PacketKeys GetServerHandshakeKeys()
        {
            PacketKeys result = this.serverHandshakeKeys;
            return result;
        }

        public PacketKeys GetClientAppKeys()
        {
            PacketKeys result = this.clientAppKeys;
            return result;
        }

        public PacketKeys GetServerAppKeys()
        {
            PacketKeys result = this.serverAppKeys;
            return result;
        }

        /// <summary>
        /// Stores the value that StartHandshake later gives to SetApplicationProtocols.
        /// </summary>
        public void SetServerName(string value)
        {
            this.applicationProtocols = value;
        }

        public int GetKeyPhase()
        {
            int result = this.keyPhase;
            return result;
        }

        public bool IsKeyUpdating()
        {
            bool result = this.keyUpdating;
            return result;
        }

        public long GetKeyUpdatePacketNumber()
        {
            long result = this.keyUpdatePacketNumber;
            return result;
        }

        public PacketKeys GetPreviousKeys()
        {
            PacketKeys result = this.previousKeys;
            return result;
        }

        public long GetKeyUpdateDeadline()
        {
            long result = this.keyUpdateDeadline;
            return result;
        }

        public Hashtable GetTlsExtensions()
        {
            Hashtable result = this.tls.GetNegotiatedProperties();
            return result;
        }

        /// <summary>
        /// Returns null while the handler has no transport parameters; otherwise each call decodes
        /// a new TransportParameters.
        /// </summary>
        public TransportParameters ReadTransportParameters()
        {
            byte[] data = this.tls.GetTransportParameters();
            bool missing = data == null;
            TransportParameters result;
            if (missing)
            {
                result = null;
            }
            else
            {
                TransportParameters parameters = new TransportParameters();
                parameters.Decode(data);
                result = parameters;
            }

            return result;
        }

        /// <summary>
        /// Levels 0, 1 and 2 select Initial, Handshake and application keys. Sending selects this
        /// side's keys and receiving selects the peer's. Other levels, or keys not yet derived,
        /// leave nothing updated.
        /// </summary>
        public void SetKeyPacketNumber(int level, bool sending, long packetNumber)
        {
            PacketKeys keys = null;
            switch (level)
            {
                case 0:
                    {
                        if (sending)
                        {
                            keys = (this.connection.IsClient() ? this.GetClientInitialKeys() : this.GetServerInitialKeys());
                        }
                        else
                        {
                            keys = (this.connection.IsClient() ? this.GetServerInitialKeys() : this.GetClientInitialKeys());
                        }

                        break;
                    }
                case 1:
                    {
                        if (sending)
                        {
                            keys = (this.connection.IsClient() ? this.GetClientHandshakeKeys() : this.GetServerHandshakeKeys());
                        }
                        else
                        {
                            keys = (this.connection.IsClient() ? this.GetServerHandshakeKeys() : this.GetClientHandshakeKeys());
                        }

                        break;
                    }
                case 2:
                    {
                        if (sending)
                        {
                            keys = (this.connection.IsClient() ? this.GetClientAppKeys() : this.GetServerAppKeys());
                        }
                        else
                        {
                            keys = (this.connection.IsClient() ? this.GetServerAppKeys() : this.GetClientAppKeys());
                        }

                        break;
                    }
            }

            if (keys != null)
            {
                keys.lastPacketNumber = packetNumber;
            }
        }

        public bool HasClientHandshakeSecrets()
        {
            bool result = this.tls.GetClientHandshakeSecret() != null && this.tls.GetServerHandshakeSecret() != null;
            return result;
        }

        public bool HasApplicationSecrets()
        {
            bool result = this.tls.GetClientTrafficSecret() != null && this.tls.GetServerTrafficSecret() != null;
            return result;
        }

        /// <summary>
        /// Does nothing when connectionId matches the last one. Otherwise it derives a secret from
        /// initialSalt and the id, expands 32-byte client and server secrets, and builds keys with
        /// the defaults CreateFromSecret uses for a null suite. Handshake and application keys are
        /// cleared, so the Derive methods rebuild them. A failure is swallowed and leaves the
        /// earlier keys and lastConnectionId in place.
        /// </summary>
        public void SetInitialSecret(byte[] connectionId)
        {
            bool same = ByteBuffer.ContentEquals(connectionId, this.lastConnectionId);
            if (!same)
            {
                try
                {
                    byte[] secret = CipherSuite.F(3, this.initialSalt, connectionId);
                    byte[] clientSecret = PacketKeys.ExpandLabel(3, secret, "client in", 32);
                    byte[] serverSecret = PacketKeys.ExpandLabel(3, secret, "server in", 32);
                    this.clientInitialKeys = PacketKeys.CreateFromSecret(clientSecret, null);
                    this.serverInitialKeys = PacketKeys.CreateFromSecret(serverSecret, null);
                    this.lastConnectionId = connectionId;
                    this.clientHandshakeKeys = null;
                    this.serverHandshakeKeys = null;
                    this.clientAppKeys = null;
                    this.serverAppKeys = null;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Builds both Handshake key sets only while the client set is still null, using the
        /// handler's secrets and active cipher. It expects those secrets to exist, which
        /// HasClientHandshakeSecrets reports.
        /// </summary>
        public void DeriveHandshakeKeys()
        {
            bool missing = this.clientHandshakeKeys == null;
            if (missing)
            {
                this.clientHandshakeKeys = PacketKeys.CreateFromSecret(this.tls.GetClientHandshakeSecret(), this.tls.GetActiveCipher());
                this.serverHandshakeKeys = PacketKeys.CreateFromSecret(this.tls.GetServerHandshakeSecret(), this.tls.GetActiveCipher());
            }
        }

        /// <summary>
        /// Same pattern at application level; HasApplicationSecrets reports whether the traffic
        /// secrets exist.
        /// </summary>
        public void DeriveApplicationKeys()
        {
            bool missing = this.clientAppKeys == null;
            if (missing)
            {
                this.clientAppKeys = PacketKeys.CreateFromSecret(this.tls.GetClientTrafficSecret(), this.tls.GetActiveCipher());
                this.serverAppKeys = PacketKeys.CreateFromSecret(this.tls.GetServerTrafficSecret(), this.tls.GetActiveCipher());
            }
        }

        /// <summary>
        /// Passes peer handshake bytes to the handler and rethrows any failure wrapped in
        /// ArchiveException.
        /// </summary>
        public void ProcessHandshakeData(byte[] data)
        {
            try
            {
                this.tls.BufferIncomingData(data);
            }
            catch (Exception ex)
            {
                throw new ArchiveException(ex);
            }
        }

        /// <summary>
        /// The order of steps matters. state is 1 while BeginHandshake runs, so OnDataReceived
        /// buffers the first flight instead of sending it; after state becomes 2, later output goes
        /// straight to the connection. Any exception returns null and leaves state at 1.
        /// </summary>
        public byte[] StartHandshake(TransportParameters parameters)
        {
            byte[] result;
            try
            {
                this.state = 1;
                this.tls = new TlsProtocolHandler(this.isClient, 0);
                this.tls.SetServerName(this.connection.qm());
                this.tls.SetEventListeners(this);
                this.tls.SetSendClientCert(true);
                this.tls.SetProtocolFlags(12288);
                this.tls.SetCipherPattern("TLS_AES_128_GCM_SHA256;TLS_AES_256_GCM_SHA384;TLS_CHACHA20_POLY1305_SHA256");
                this.tls.SetKeyExchangeGroupsTls13("ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1");
                this.tls.SetApplicationProtocols(this.applicationProtocols);
                this.tls.SetTransportParameters(parameters.Encode());
                this.tls.BeginHandshake(this);
                byte[] flight = this.handshakeBuffer.ToArray();
                this.handshakeBuffer.ResetCapacity();
                this.state = 2;
                result = flight;
            }
            catch (Exception)
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Builds the input as one length byte, the original connection id, then the packet bytes.
        /// It uses that input as associated data for an AES-128-GCM suite keyed with retryKey and
        /// retryNonce, and returns the suite's output as the tag. An exception returns
        /// ByteConstants.DefaultKey.
        /// </summary>
        public byte[] ComputeRetryIntegrityTag(byte[] originalConnectionId, byte[] packet)
        {
            byte[] result;
            try
            {
                PacketBuffer buffer = new PacketBuffer();
                buffer.WriteByteValue(originalConnectionId.Length);
                buffer.Append(originalConnectionId);
                buffer.Append(packet);
                CipherSuite suite = PacketKeys.CreateAes128Suite();
                bool isGcm = suite.j() is AesGcmCipher;
                if (isGcm)
                {
                    ((AesGcmCipher)suite.j()).r(false);
                }

                suite.U(this.retryKey, ByteConstants.DefaultKey);
                suite.j(this.retryNonce, buffer.ToArray(), null);
                result = suite.B(ByteConstants.DefaultKey);
            }
            catch (Exception)
            {
                result = ByteConstants.DefaultKey;
            }

            return result;
        }

        /// <summary>
        /// Rotates both application key sets through PacketKeys.UpdateKeys. The old server set is
        /// kept in previousKeys until EndKeyUpdate clears it.
        /// </summary>
        public void RotateKeys()
        {
            this.clientAppKeys = PacketKeys.UpdateKeys(this.clientAppKeys);
            this.previousKeys = this.serverAppKeys;
            this.serverAppKeys = PacketKeys.UpdateKeys(this.serverAppKeys);
        }

        /// <summary>
        /// Only one update may be in progress, so a second call throws. The deadline is the current
        /// UtcNowMillis plus a value taken from the connection's congestion state.
        /// </summary>
        public void BeginKeyUpdate(long packetNumber, int phase)
        {
            bool updating = this.keyUpdating;
            if (updating)
            {
                throw new ArchiveException("startKeyUpdating: IsKeyUpdating is true");
            }

            this.keyUpdating = true;
            this.keyUpdateDeadline = IoUtil.UtcNowMillis() + this.connection.GetCongestionState().U(0L);
            this.keyUpdatePacketNumber = packetNumber;
            this.keyPhase = phase;
            this.connection.LogVerbose("KeyUpdate Start: PktNum(" + packetNumber + "), KeyPhase(" + phase + ")");
        }

        /// <summary>
        /// Throws unless an update is in progress, then clears the deadline, the packet number and
        /// previousKeys.
        /// </summary>
        public void EndKeyUpdate()
        {
            bool notUpdating = !this.keyUpdating;
            if (notUpdating)
            {
                throw new ArchiveException("endKeyUpdating: IsKeyUpdating is false");
            }

            this.keyUpdating = false;
            this.keyUpdateDeadline = 0L;
            this.keyUpdatePacketNumber = -1L;
            this.previousKeys = null;
            this.connection.LogVerbose("KeyUpdate End");
        }

        /// <summary>
        /// isClient, applicationProtocols, acceptAnyCertificate, trustedCertificate and
        /// clientCertificate are left untouched, so those settings survive a reset.
        /// </summary>
        public void ResetHandshake()
        {
            this.peerData = ByteConstants.DefaultKey;
            this.localData = ByteConstants.DefaultKey;
            this.transportParameters = null;
            this.tls = null;
            this.handshakeBuffer.ResetCapacity();
            this.incomingData.ResetCapacity();
            this.state = 0;
            this.initialKeys = null;
            this.clientInitialKeys = null;
            this.serverInitialKeys = null;
            this.clientHandshakeKeys = null;
            this.serverHandshakeKeys = null;
            this.clientAppKeys = null;
            this.serverAppKeys = null;
            this.initialSalt = SeedBytesI;
            this.retryKey = SeedBytesG;
            this.retryNonce = SeedBytesH;
            this.lastConnectionId = ByteConstants.DefaultKey;
            this.keyUpdating = false;
            this.keyPhase = 0;
            this.keyUpdateDeadline = 0L;
            this.previousKeys = null;
            this.keyUpdatePacketNumber = -1L;
            this.peerCertificate = null;
        }

        public int ReadHandshakeBytes(byte[] buffer, int offset, int count)
        {
            // Always returns 0 and reads nothing.
            int result = 0;
            return result;
        }

        public void OnDataReceived(byte[] data, int offset, int count, int level, int flags)
        {
            // Output is buffered in states 0 and 1 and sent at once in state 2. level and flags
            // are ignored.
            bool connected = this.state == 2;
            if (connected)
            {
                this.connection.SendHandshakeFlight(data);
            }
            else
            {
                this.handshakeBuffer.Append(data);
            }
        }

        public void OnSessionTicket(byte[] ticket)
        {
        }

        public void OnAlert(ArchiveException error)
        {
        }

        public void OnHandshakeComplete()
        {
            // Completion is reported straight to the connection.
            this.connection.CompleteHandshake();
        }

        public void OnHelloRetry(bool retry)
        {
        }

        public void OnCertificateRequest()
        {
        }

        public void OnMessage(string message)
        {
            this.connection.OnNotice(message);
        }

        /// <summary>
        /// The decision goes into accept[0], and acceptAnyCertificate forces true. Otherwise, with
        /// a trusted certificate set, accept[0] still false and trusted bytes non-empty, it becomes
        /// true when StringHelper.Ox matches QuicErrorNames.t; if not, it takes the result of
        /// StringHelper.Oj on the trusted and received encodings. The received certificate is
        /// stored, and the connection then sees accept with this decision.
        /// </summary>
        public void OnEnvelope(byte[] certificate, string subject, string issuer, string status, bool[] accept)
        {
            CertStoreSettings received = new CertStoreSettings(certificate);
            bool check = this.acceptAnyCertificate;
            if (check)
            {
                accept[0] = true;
            }
            else
            {
                check = (this.trustedCertificate != null);
                if (check)
                {
                    byte[] trusted = this.trustedCertificate.C();
                    check = (!accept[0] && trusted.Length > 0);
                    if (check)
                    {
                        check = StringHelper.Ox(trusted, QuicErrorNames.t);
                        if (check)
                        {
                            accept[0] = true;
                        }
                        else
                        {
                            accept[0] = StringHelper.Oj(trusted, received.C());
                        }
                    }
                }
            }

            this.peerCertificate = received;
            this.connection.OnHandshakeData(certificate, subject, issuer, status, accept);
        }

        public void WriteBinaryRow(string name, byte[] certificate, string subject, string issuer, string status, bool[] accept)
        {
            // Forwards the certificate validation callback unchanged to the connection.
            this.connection.OnCertificateValidation(name, certificate, subject, issuer, status, accept);
        }

        public void WriteAttribute(string name, string value)
        {
            this.connection.OnPeerNameChanged(name, value);
        }

        public void WriteTableRow(string name, string type, string value, int[] codes, string[] names, string[] values, string[] extra)
        {
            // Forwards the negotiation result fields unchanged to the connection.
            this.connection.OnNegotiationResult(name, type, value, codes, names, values, extra);
        }
    }
}
