/*
 * Bridges a connection and its TLS handshake: it owns the handshake handler, derives packet
 * protection keys for each encryption level and relays the handler's callbacks to QuicConnection.
 * DeriveInitialKeys builds the initial keys from a connection id. StartHandshake creates the
 * handler and returns the first handshake message, and ProvideHandshakeData feeds received bytes
 * to it. DeriveHandshakeKeys and DeriveApplicationKeys build keys from the handler's secrets,
 * whose presence HasCredentials and HasPeerCredentials report. The handler writes its output back
 * through ProcessBlockRange, which buffers it during StartHandshake and forwards it afterwards;
 * Reset returns every field to its pre-handshake value.
 */
namespace QueryRewriting
{
    using System;
    using global::System.Collections;

    internal sealed class TlsSession : IBlockProcessor, IStreamWriter2, IBlockWriter
    {
        public TlsSession(QuicConnection connection)
        {
            m_connection = connection;
        }

        public long GetVersion()
        {
            long version = m_connection.GetQuicVersion();
            return version;
        }

        public PacketProtection GetZeroRttReadKeys()
        {
            PacketProtection zeroRtt = m_zeroRttKeys;
            return zeroRtt;
        }

        public PacketProtection GetZeroRttWriteKeys()
        {
            PacketProtection zeroRtt = m_zeroRttKeys;
            return zeroRtt;
        }

        public PacketProtection GetClientInitialKeys()
        {
            PacketProtection clientInitial = m_clientInitialKeys;
            return clientInitial;
        }

        public PacketProtection GetServerInitialKeys()
        {
            PacketProtection serverInitial = m_serverInitialKeys;
            return serverInitial;
        }

        public PacketProtection GetClientHandshakeKeys()
        {
            PacketProtection clientHS = m_clientHandshakeKeys;
            return clientHS;
        }

        public PacketProtection GetServerHandshakeKeys()
        {
            PacketProtection serverHS = m_serverHandshakeKeys;
            return serverHS;
        }

        public PacketProtection GetClientApplicationKeys()
        {
            PacketProtection clientApp = m_clientAppKeys;
            return clientApp;
        }

        public PacketProtection GetServerApplicationKeys()
        {
            PacketProtection serverApp = m_serverAppKeys;
            return serverApp;
        }

        public void SetServerName(string name)
        {
            m_hostName = name;
        }

        public void SetCipherSuites(string ciphers)
        {
            m_ciphers = ciphers;
        }

        public string GetCipherSuites()
        {
            string myCiphers = m_ciphers;
            return myCiphers;
        }

        public int GetKeyPhase()
        {
            int keyPhase = m_keyPhase;
            return keyPhase;
        }

        public bool IsKeyUpdating()
        {
            bool isKeyUpdating = m_isKeyUpdating;
            return isKeyUpdating;
        }

        /// <summary>
        /// Returns -1 while no key update is in progress.
        /// </summary>
        public long GetKeyUpdatePacketNumber()
        {
            long updatingPacketNumber = m_updatingPacketNumber;
            return updatingPacketNumber;
        }

        /// <summary>
        /// Non-null from RotateKeys until EndKeyUpdating or Reset clears it.
        /// </summary>
        public PacketProtection GetPreviousKeys()
        {
            PacketProtection prevReadKu = m_prevReadKeys;
            return prevReadKu;
        }

        /// <summary>
        /// Zero while no key update is in progress.
        /// </summary>
        public long GetKeyUpdateDeadline()
        {
            long keyUpdatingTime = m_keyUpdatingTime;
            return keyUpdatingTime;            
        }

        public Hashtable GetExtensions()
        {
            // Requires StartHandshake to have created the handler; before that m_tlsImplement is
            // null.
            Hashtable extensions = m_tlsImplement.GetTable();
            return extensions;
        }

        public TransportParameters ParseTransportParameters()
        {
            byte[] strParam = m_tlsImplement.GetTransportParameters();
            // Returns null when the handler has no transport parameters; otherwise each call
            // parses a new object with p().
            if (strParam == null) { return null; }

            TransportParameters param = new TransportParameters();
            param.p(strParam);
            return param;
        }

        public void SetHighestPacketNumber(int type, bool write, long offset)
        {
            PacketProtection secret = null;

            // Types 0, 1 and 2 map to the initial, handshake and application keys. Writing uses
            // this side's keys and reading uses the peer's, so a client reading handshake packets
            // updates the server handshake keys.
            switch (type)
            {
                case 0: // initial
                    if (write == true)
                    {
                        secret = m_connection.IsClient() == true ? GetClientInitialKeys() : GetServerInitialKeys();
                    }
                    else
                    {
                        secret = m_connection.IsClient() == true ? GetServerInitialKeys() : GetClientInitialKeys();
                    }

                    break;
                case 1: // handshake
                    if (write == true)
                    {
                        secret = m_connection.IsClient() == true ? GetClientHandshakeKeys() : GetServerHandshakeKeys();
                    }
                    else
                    {
                        secret = m_connection.IsClient() == true ? GetServerHandshakeKeys() : GetClientHandshakeKeys();
                    }

                    break;                    
                case 2: // short
                    if (write == true)
                    {
                        secret = m_connection.IsClient() == true ? GetClientApplicationKeys() : GetServerApplicationKeys();
                    }
                    else
                    {
                        secret = m_connection.IsClient() == true ? GetServerApplicationKeys() : GetClientApplicationKeys();
                    }

                    break;
            }

            // Precondition: type must be 0 to 2 and the selected keys must already be derived;
            // otherwise secret is null here and the assignment throws NullReferenceException.
            secret.highestPacketNumber = offset;
        }

        public bool HasCredentials()
        {
            // Both handshake secrets must exist before DeriveHandshakeKeys can build keys from
            // them.
            bool b = m_tlsImplement.GetClientHandshakeSecret() != null && m_tlsImplement.GetServerHandshakeSecret() != null;
            return b;
        }

        public bool HasPeerCredentials()
        {
            // The same check for the two traffic secrets that DeriveApplicationKeys reads.
            bool b = m_tlsImplement.GetClientTrafficSecret() != null && m_tlsImplement.GetServerTrafficSecret() != null;
            return b;
        }

        public void DeriveInitialKeys(byte[] connectionID)
        {
            // Repeating the stored connection id does nothing, so initial keys are only rebuilt
            // when the id changes or after Reset.
            bool isSameSID = ByteBuffer2.Y(connectionID, m_connectionId);
            if (isSameSID == true)
            {
                return;
            }

            // Any exception is swallowed; since m_connectionId is only updated at the end, a later
            // call with the same id tries again.
            try
            {
                // The salt is chosen by the same version constant that selects the packet labels.
                byte[] salt = GetVersion() == 1798521807L ? InitialSaltV2 : InitialSaltV1;
                // Hash flag 3 matches the default PacketProtection applies to a null suite; each
                // side gets a 32-byte secret expanded from the one initial secret with its own
                // label.
                byte[] initialSecret = KeyDeriver.S(3, salt, connectionID);
                byte[] clientInitialSecret = PacketProtection.HkdfExpandLabel(3, initialSecret, "client in", 32);
                byte[] serverInitialSecret = PacketProtection.HkdfExpandLabel(3, initialSecret, "server in", 32);
                
                // A null suite selects PacketProtection's defaults, the AES-128-GCM initial-key
                // setup.
                m_clientInitialKeys = PacketProtection.CreateFromSecret(clientInitialSecret, null, GetVersion());
                m_serverInitialKeys = PacketProtection.CreateFromSecret(serverInitialSecret, null, GetVersion());

                // Later-level keys are cleared so that the guards in DeriveHandshakeKeys and
                // DeriveApplicationKeys build them again.
                m_connectionId = connectionID;
                m_clientHandshakeKeys = null;
                m_serverHandshakeKeys = null;
                m_clientAppKeys = null;
                m_serverAppKeys = null;
                
            } catch (System.Exception) { }
        }

        public void DeriveHandshakeKeys()
        {
            // Only the client keys are checked, and both directions are built together with the
            // handler's read cipher, so later calls keep the first keys.
            if (m_clientHandshakeKeys == null)
            {
                m_clientHandshakeKeys = PacketProtection.CreateFromSecret(m_tlsImplement.GetClientHandshakeSecret(), m_tlsImplement.GetReadCipher(), GetVersion());
                m_serverHandshakeKeys = PacketProtection.CreateFromSecret(m_tlsImplement.GetServerHandshakeSecret(), m_tlsImplement.GetReadCipher(), GetVersion());
            }
        }

        public void DeriveApplicationKeys()
        {
            if (m_clientAppKeys == null)
            {
                m_clientAppKeys = PacketProtection.CreateFromSecret(m_tlsImplement.GetClientTrafficSecret(), m_tlsImplement.GetReadCipher(), GetVersion());
                m_serverAppKeys = PacketProtection.CreateFromSecret(m_tlsImplement.GetServerTrafficSecret(), m_tlsImplement.GetReadCipher(), GetVersion());
            }
        }        

        public void ProvideHandshakeData(byte[] data)
        {
            try
            {
                m_tlsImplement.BufferInput(data);
            }
            catch (System.Exception ec)
            {
                // Handler exceptions are rethrown wrapped in PgpException.
                throw new PgpException(ec);
            }
        }

        public byte[] StartHandshake(TransportParameters parameter)
        {
            // Any failure returns null and may leave the state at ClientHelloSent, so later
            // handler output keeps being buffered.
            try
            {
                // The state must be ClientHelloSent before WriteItem runs, so that
                // ProcessBlockRange collects the handler's output into m_clientHelloBuffer instead
                // of forwarding it.
                m_stateTlsExtension = STATE_EXT_ClientHelloSent;
                m_tlsImplement = new TlsProtocolHandler(m_isClient, 0);
                m_tlsImplement.WriteKey(m_connection.Ml());
                m_tlsImplement.SetValue(this);
                m_tlsImplement.SetSessionSetupDone(true);
                m_tlsImplement.WriteNumber(12288);
                // When StringHelper2.Ha(m_ciphers) is true, the three default suites are offered.
                m_tlsImplement.WriteName(StringHelper2.Ha(m_ciphers) ? "TLS_AES_128_GCM_SHA256;TLS_AES_256_GCM_SHA384;TLS_CHACHA20_POLY1305_SHA256" : m_ciphers);
                m_tlsImplement.SetSupportedGroups13("ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1");
                m_tlsImplement.SetApplicationProtocols(m_hostName);
                m_tlsImplement.SetTransportParameters(parameter.H());
                m_tlsImplement.WriteItem(this);
                // Takes the buffered message and calls l() on the buffer, then switches the state
                // so that later handler output goes straight to ProgressHandshake.
                byte[] tlsMsg = m_clientHelloBuffer.b();
                m_clientHelloBuffer.l();
                m_stateTlsExtension = STATE_EXT_ClientHelloReturned;
                return tlsMsg;

            } catch (System.Exception) { return null; }
        }

        public byte[] ComputeRetryTag(byte[] seqNumber, byte[] input)
        {
            // Any exception yields CryptoSettings.a in place of a tag.
            try
            {
                BitBuffer buf = new BitBuffer();
                // The buffer holds the length of seqNumber, then seqNumber, then input; it goes
                // where SealPayload passes the header, with CryptoSettings.a as the data.
                buf.CX(seqNumber.Length);
                buf.b(seqNumber);
                buf.b(input);

                KeyDeriver cs = PacketProtection.CreateAes128GcmSuite();
                // The key and nonce follow the version constant, like the salts.
                byte[] key = GetVersion() == 1798521807L ? RetryKeyV2 : RetryKeyV1;
                byte[] nonce = GetVersion() == 1798521807L ? RetryNonceV2 : RetryNonceV1;
                cs.E(key, CryptoSettings.a);
                cs.I(nonce, buf.J(), null);
                return cs.A(CryptoSettings.a);

            } catch (System.Exception) { return CryptoSettings.a; }
        }

        public void RotateKeys()
		{
            // Both application keys advance together; the old server keys stay in m_prevReadKeys
            // until EndKeyUpdating clears them.
            m_clientAppKeys = PacketProtection.DeriveNextKeys(m_clientAppKeys);
            m_prevReadKeys = m_serverAppKeys;
            m_serverAppKeys = PacketProtection.DeriveNextKeys(m_serverAppKeys);
		}

        public void StartKeyUpdating(long pktNum, int keyPhase)
		{
			// Only one update can run at a time: starting twice, or ending when none is running,
			// throws.
			if (m_isKeyUpdating == true) { throw new PgpException("startKeyUpdating: IsKeyUpdating is true"); }
			m_isKeyUpdating = true;
			// The deadline is one probe timeout from now, computed with zero ack delay; with the
			// default RTT figures that adds 333 + 664 = 997 to the current time.
			m_keyUpdatingTime = ArrayUtil.t() + m_connection.GetRttEstimator().GetProbeTimeout(0);
			m_updatingPacketNumber = pktNum;
			m_keyPhase = keyPhase;

            m_connection.LogVerbose("KeyUpdate Start: PktNum(" + pktNum + "), KeyPhase(" + keyPhase + ")");
        }

        public void EndKeyUpdating()
		{
			if (m_isKeyUpdating == false) { throw new PgpException("endKeyUpdating: IsKeyUpdating is false"); }

			m_isKeyUpdating = false;
			m_keyUpdatingTime = 0;
			m_updatingPacketNumber = -1;
			m_prevReadKeys = null;
			
			m_connection.LogVerbose("KeyUpdate End");
		}

        public void Reset()
        {
            // Also clears m_connectionId, so DeriveInitialKeys rebuilds the keys even for the id
            // used before.
            m_tlsImplement = null;
            m_clientHelloBuffer.l();
            m_stateTlsExtension = STATE_EXT_None;
            m_zeroRttKeys = null;
            m_clientInitialKeys = null;
            m_serverInitialKeys = null;
            m_clientHandshakeKeys = null;
            m_serverHandshakeKeys = null;
            m_clientAppKeys = null;
            m_serverAppKeys = null;
            m_connectionId = CryptoSettings.a;
            m_isKeyUpdating = false;
            m_keyPhase = 0;
            m_keyUpdatingTime = 0;
            m_prevReadKeys = null;
            m_updatingPacketNumber = -1;
        } 

        public int ProcessBlock(byte[] buff, int offset, int count)
        {
            // Always reports zero bytes read.
            int read = 0;
            return read;
        }
        
        public void ProcessBlockRange(byte[] data, int offset, int length, int offset1, int length1)
        {
            // Once StartHandshake has returned, each handler output goes straight to the
            // connection; before that, it accumulates as the first handshake message.
            if (m_stateTlsExtension == STATE_EXT_ClientHelloReturned)
            {
                m_connection.ProgressHandshake(data);
                return;
            }

            m_clientHelloBuffer.q(data);
        }

        public void ProcessBytes(byte[] data)
        {
        }

        public void ProcessSegment(PgpException clientTransportPar)
        {
        }

        public void ResetProcessor()
        {
            // The handler's ResetProcessor call is relayed to the connection as handshake
            // completion.
            m_connection.OnHandshakeComplete();
        }

        public void SetProcessorFlag(bool b)
        {
        }

        public void FinishProcessor()
        {
        }

        public void Open(string sessionKey)
        {
            // The handler's session key is relayed to OnRecordedEvent.
            m_connection.OnRecordedEvent(sessionKey);
        }

        public void WriteBlock(byte[] input, string destIP, string destPort, string sessionKey, bool[] proc_flag)
        {

            Certificate decodeValue = new Certificate(input);
            if (m_didResumption)
            {
                proc_flag[0] = true;
            }
            else if (m_replayInfo != null)
            {
                byte[] checkKey = m_replayInfo.Lk();
                bool shouldCheck = !proc_flag[0] && checkKey.Length > 0;

                if (shouldCheck)
                {
                    bool isAny = StringHelper2.GG(checkKey, TlsUtilities.AnyLabel);
                    if (isAny)
                    {
                        proc_flag[0] = true;
                    }
                    else
                    {
                        proc_flag[0] = StringHelper2.GH(checkKey, decodeValue.Lk());
                    }
                }
            }

            // proc_flag is a one-element array, so any change made above reaches the connection in
            // the same slot.
            m_connection.OnSessionData(input, destIP, destPort, sessionKey, proc_flag);
        }

        public void WriteBlockEntry(string localAddress, byte[] destinationConnectionID, string targetIP, string targetPort, string sessionKey, bool[] proc_flag)
        {
            m_connection.OnSecurityEvent(localAddress, destinationConnectionID, targetIP, targetPort, sessionKey, proc_flag);
        }

        public void WritePairEntry(string targetIP, string targetPort)
        {
            m_connection.OnLogWithSource(targetIP, targetPort);
        }

        public void WriteTable(string rSESSIONKey, string Sdest_IP, string Sdest_Port, int[] Rprotocol, string[] rsesMessageType, string[] rsesStateCode, string[] rsesMessage)
        {
            m_connection.OnTrace(rSESSIONKey, Sdest_IP, Sdest_Port, Rprotocol, rsesMessageType, rsesStateCode, rsesMessage);
        }

        public static byte[] RetryKeyV1 = new byte[16]; // V1
        public static byte[] RetryNonceV1 = { 0x46, 0x15, 0x99, 0xd3, 0x5d, 0x63, 0x2b, 0xf2, 0x23, 0x98, 0x25, 0xbb }; // V1
        public static byte[] InitialSaltV1 = new byte[20]; // V1
        public static byte[] RetryKeyV2 = new byte[16]; // V2
        public static byte[] RetryNonceV2 = { 0xd8, 0x69, 0x69, 0xbc, 0x2d, 0x7c, 0x6d, 0x99, 0x90, 0xef, 0xb0, 0x4a }; // V2
        public static byte[] InitialSaltV2 = new byte[20];// V2

        /// <summary>
        /// Output states read by ProcessBlockRange: None before StartHandshake and after Reset,
        /// ClientHelloSent while the first message is written, ClientHelloReturned afterwards.
        /// </summary>
        private const int STATE_EXT_None = 0;
        private const int STATE_EXT_ClientHelloSent = 1;
        private const int STATE_EXT_ClientHelloReturned = 2;

        private bool m_isClient = true;
        private string m_hostName = "";
        private string m_ciphers = "";
        private TlsProtocolHandler m_tlsImplement = null;
        private ByteBuffer2 m_clientHelloBuffer = new ByteBuffer2();
        private int m_stateTlsExtension = STATE_EXT_None;
        private PacketProtection m_zeroRttKeys = null;
        private PacketProtection m_clientInitialKeys = null;
        private PacketProtection m_serverInitialKeys = null;
        private PacketProtection m_clientHandshakeKeys = null;
        private PacketProtection m_serverHandshakeKeys = null;
        private PacketProtection m_clientAppKeys = null;
        private PacketProtection m_serverAppKeys = null;
        /// <summary>
        /// DeriveInitialKeys compares each new id against this one.
        /// </summary>
        private byte[] m_connectionId = CryptoSettings.a;
        private QuicConnection m_connection = null;
        private bool m_isKeyUpdating = false;
        private int m_keyPhase = 0;
        private long m_keyUpdatingTime = 0;
        private PacketProtection m_prevReadKeys = null;
        /// <summary>
        /// -1 means no key update is in progress.
        /// </summary>
        private long m_updatingPacketNumber = -1;
        private bool m_didResumption = false;
        private Certificate m_replayInfo = null;
    }
}
