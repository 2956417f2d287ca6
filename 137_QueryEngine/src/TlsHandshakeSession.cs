/*
 * Links a QUIC connection to the TlsContext engine. It starts the handshake, feeds received
 * handshake bytes in and takes the engine's callbacks, forwarding most of them to the owning
 * connection. From the secrets the engine exposes, it derives initial, handshake and application
 * PacketProtectionKeys for both directions. It also tracks key update state for the application
 * level. StartHandshake must run before anything that reads tlsContext, and ResetState returns the
 * session to its unstarted state.
 */
using System;
using System.Collections;

using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Text;
using System.Timers;

namespace QueryEngine
{
    // TLS Connection State Class
        internal sealed class TlsHandshakeSession : IBlockCodec, IHttp3Connection, IConnectionEvents
        {
            
            /// <summary>
            /// Passed to TlsContext as the role; the per-level key lookups ask
            /// connection.IsServer() instead.
            /// </summary>
            private   bool      isClient                = true;                         // true: client, false: server
            private   byte[]    destinationConnectionId = SessionBase.EmptyBytes;       // Destination Connection ID
            private   byte[]    sourceConnectionId      = SessionBase.EmptyBytes;       // Source Connection ID
            private   string    serverName              = "";
            private   TransportParameters remoteTransportParameters = null;             // Remote Transport Parameters
            private   TlsContext tlsContext             = null;                         // SSL Client or Server
            
            private   ByteBuffer txHandshakeData        = new ByteBuffer();             // Tx Handshake Messages
            private   ByteBuffer rxHandshakeData        = new ByteBuffer();             // Rx Handshake Messages
            
            /// <summary>
            /// OnDataReceived tests for 2: engine output before that is buffered in
            /// txHandshakeData, and later output goes straight to the connection.
            /// </summary>
            private   int       state                   = 0;                            // 0: Not initialized, 1: Initialized, 2: Handshaking
            
            private   PacketProtectionKeys initialKeys         = null;
            private   PacketProtectionKeys clientInitialKeys   = null;                 // Client Initial Secret
            private   PacketProtectionKeys serverInitialKeys   = null;                 // Server Initial Secret
            private   PacketProtectionKeys clientHandshakeKeys = null;                 // Client Handshake Secret
            private   PacketProtectionKeys serverHandshakeKeys = null;                 // Server Handshake Secret
            private   PacketProtectionKeys clientAppKeys       = null;                 // Client Application Secret
            private   PacketProtectionKeys serverAppKeys       = null;                 // Server Application Secret
            
            /// <summary>
            /// These three fields start from the static arrays below, and ResetState restores them
            /// to those arrays.
            /// </summary>
            private   byte[]    initialSalt             = InitialSecretSeed;            // Initial Salt
            private   byte[]    retryKey                = HandshakeSaltBytes;           // Retry Integrity Key
            private   byte[]    retryNonce              = InitialSaltBytes;             // Retry Integrity Nonce
            /// <summary>
            /// Lets DeriveHandshakeKeys skip derivation for the connection ID it already used.
            /// </summary>
            private   byte[]    initialConnectionId     = SessionBase.EmptyBytes;       // Connection ID of the current initial secrets
            
            private   QuicConnection connection         = null;                         // Connection Object
            
            // Key Updating
            private   bool      isKeyUpdating           = false;                        // IsKeyUpdating
            private   int       keyPhase                = 0;                            // KeyPhase
            /// <summary>
            /// Set to the current timestamp plus the probe timeout when an update starts, and 0
            /// while no update is running.
            /// </summary>
            private   long      keyUpdateStartTime      = 0;                            // KeyUpdating TargetMicrosecondTime
            /// <summary>
            /// The server application keys in force before the last RotateKeys, kept until
            /// EndKeyUpdating.
            /// </summary>
            private   PacketProtectionKeys previousAppKeys = null;                      // Server Application Secret Prev
            private   long      keyUpdatePacketNumber   = -1;                           // KeyUpdating Packet Number
            private   bool      acceptAnyCertificate    = false;
            
            /// <summary>
            /// When set, pinnedCertificate is compared with the received certificate in
            /// ForwardPacket. peerCertificate keeps the last received certificate.
            /// </summary>
            private   Certificate pinnedCertificate     = null;                         // Expected server certificate
            private   Certificate peerCertificate       = null;                         // Received server certificate
            private   Certificate reservedCertificate   = null;
            
            public TlsHandshakeSession(QuicConnection owner)
            {
                connection                    = owner;
            }

            public PacketProtectionKeys GetInitialKeys()     { PacketProtectionKeys keys = initialKeys;          return keys; }
            public PacketProtectionKeys GetEarlyKeys()       { PacketProtectionKeys keys = initialKeys;          return keys; }
            public PacketProtectionKeys GetClientInKeys()    { PacketProtectionKeys keys = clientInitialKeys;    return keys; }
            public PacketProtectionKeys GetServerInKeys()    { PacketProtectionKeys keys = serverInitialKeys;    return keys; }
            /// <summary>
            /// The Out getters return handshake-level keys, while the In getters return
            /// initial-level keys.
            /// </summary>
            public PacketProtectionKeys GetClientOutKeys()   { PacketProtectionKeys keys = clientHandshakeKeys;  return keys; }
            public PacketProtectionKeys GetServerOutKeys()   { PacketProtectionKeys keys = serverHandshakeKeys;  return keys; }
            public PacketProtectionKeys GetClientAppKeys()   { PacketProtectionKeys keys = clientAppKeys;        return keys; }
            public PacketProtectionKeys GetServerAppKeys()   { PacketProtectionKeys keys = serverAppKeys;        return keys; }
            public void SetServerName(string name)           { serverName = name; }
            public int GetKeyPhase()                         { int phase = keyPhase;                             return phase; }
            public bool IsKeyUpdating()                      { bool updating = isKeyUpdating;                    return updating; }
            public long GetKeyUpdatePacketNumber()           { long packetNumber = keyUpdatePacketNumber;        return packetNumber; }
            public PacketProtectionKeys GetPreviousKeys()    { PacketProtectionKeys keys = previousAppKeys;      return keys; }

            public long GetKeyUpdateStartTime()              { long time = keyUpdateStartTime;                   return time; }
            public Hashtable GetExtensionTable()             { Hashtable table = tlsContext.GetExtensions();     return table; }
            /// <summary>
            /// Decodes a fresh TransportParameters on every call, or returns null when the engine
            /// has none.
            /// </summary>
            public TransportParameters GetLocalTransportParameters()  { byte[] encoded = tlsContext.GetTransportParameters(); TransportParameters parameters; if (encoded == null) return null; parameters = new TransportParameters(); parameters.Decode(encoded); return parameters; }

            /// <summary>
            /// Level 0 selects initial keys, 1 handshake keys and 2 application keys. A receiver
            /// uses the peer's keys and a sender its own, so a server receiving at level 2 updates
            /// clientAppKeys. Any other level, or keys not yet derived, leaves keys null, and the
            /// assignment throws.
            /// </summary>
            public void SetPacketNumberForLevel(int level, bool isReceive, long packetNumber) { PacketProtectionKeys keys = null; switch(level){case 0: if(isReceive)keys=connection.IsServer()?GetClientInKeys():GetServerInKeys(); else keys=connection.IsServer()?GetServerInKeys():GetClientInKeys(); break;case 1: if(isReceive)keys=connection.IsServer()?GetClientOutKeys():GetServerOutKeys(); else keys=connection.IsServer()?GetServerOutKeys():GetClientOutKeys(); break;case 2: if(isReceive)keys=connection.IsServer()?GetClientAppKeys():GetServerAppKeys(); else keys=connection.IsServer()?GetServerAppKeys():GetClientAppKeys(); break;}               keys.packetNumber = packetNumber; }
            /// <summary>
            /// True once the engine reports both handshake secrets, which EnsureOutKeys needs.
            /// </summary>
            public bool HasHandshakeKeys()    { bool available = tlsContext.GetClientHandshakeSecret() != null && tlsContext.GetServerHandshakeSecret() != null;               return available; }
            public bool HasAppKeys()          { bool available = tlsContext.GetClientAppSecret() != null && tlsContext.GetServerAppSecret() != null;               return available; }

            /// <summary>
            /// Derives the client and server initial keys from connectionId. It runs an HKDF
            /// extract with hash kind 3 over initialSalt, then makes 32-byte expansions labelled
            /// client in and server in, and FromSecret turns each into AES-128 keys. Handshake and
            /// application keys are dropped so they are rebuilt later. Repeating the current ID
            /// does nothing. An exception is swallowed before initialConnectionId changes, so the
            /// same ID is tried again on the next call.
            /// </summary>
            public void DeriveHandshakeKeys(byte[] connectionId)  { if (!ByteBuffer.ContentEquals(connectionId, initialConnectionId)) { try { byte[] initialSecret = CertificateSource.HkdfExtract(3, initialSalt, connectionId); byte[] clientSecret = PacketProtectionKeys.ExpandLabel(3, initialSecret, "client in", 32); byte[] serverSecret = PacketProtectionKeys.ExpandLabel(3, initialSecret, "server in", 32); clientInitialKeys = PacketProtectionKeys.FromSecret(clientSecret, null); serverInitialKeys = PacketProtectionKeys.FromSecret(serverSecret, null); initialConnectionId = connectionId;  clientHandshakeKeys = null;  serverHandshakeKeys = null;  clientAppKeys = null;  serverAppKeys = null; } catch (Exception) { } } }
            /// <summary>
            /// Builds both handshake key sets once, under the negotiated suite. Later calls keep
            /// them until DeriveHandshakeKeys or ResetState clears them.
            /// </summary>
            public void EnsureOutKeys()       { if (clientHandshakeKeys == null) { clientHandshakeKeys = PacketProtectionKeys.FromSecret(tlsContext.GetClientHandshakeSecret(), tlsContext.GetCipherSuite());   serverHandshakeKeys = PacketProtectionKeys.FromSecret(tlsContext.GetServerHandshakeSecret(), tlsContext.GetCipherSuite()); } }
            /// <summary>
            /// Builds both application key sets the same way; RotateKeys later replaces them.
            /// </summary>
            public void EnsureAppKeys()       { if (clientAppKeys == null) { clientAppKeys = PacketProtectionKeys.FromSecret(tlsContext.GetClientAppSecret(), tlsContext.GetCipherSuite());   serverAppKeys = PacketProtectionKeys.FromSecret(tlsContext.GetServerAppSecret(), tlsContext.GetCipherSuite()); } }

            /// <summary>
            /// Any engine failure is rethrown wrapped in a CertificateException.
            /// </summary>
            public void ProvideHandshakeData(byte[] data)         { try { tlsContext.ProcessHandshakeData(data); } catch (Exception ex) { throw new CertificateException(ex); } }
            
            /// <summary>
            /// Configures a new TlsContext with QUIC mode, a 12288-byte buffer, three cipher
            /// suites, four curves, the server name and the encoded transport parameters, and
            /// registers this session for callbacks. Output emitted during setup arrives while
            /// state is 1, so it is collected here, returned and cleared. Any exception, including
            /// one from a null parameters, returns null.
            /// </summary>
            public byte[] StartHandshake(TransportParameters parameters)        { try { state = 1; /* Initialized */ tlsContext = new TlsContext(isClient, 0); tlsContext.SetSession(connection.GetSession()); /* Connection */ tlsContext.SetUserData(this); tlsContext.SetQuicMode(true); /* Quic */ tlsContext.SetBufferSize(12288); tlsContext.SetCipherSuites("TLS_AES_128_GCM_SHA256;TLS_AES_256_GCM_SHA384;TLS_CHACHA20_POLY1305_SHA256"); /* Cipher */ tlsContext.SetCurves("ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1"); /* Curve */ tlsContext.SetServerName(serverName); tlsContext.SetTransportParameters(parameters.Encode()); /* Transport Parameter */ tlsContext.SetEventHandler(this); /* Event Callback */ byte[] handshake = txHandshakeData.ToArray(); txHandshakeData.Clear(); state = 2; /* Handshaking */ return handshake; } catch (Exception) { return null; } }

            /// <summary>
            /// Builds a pseudo packet from the original ID's length byte, the ID itself and the
            /// retry packet. It then opens an empty ciphertext with AES-128-GCM under retryKey and
            /// retryNonce, with the pseudo packet as associated data and tag checking off for an
            /// AeadCipher, and returns what Open yields. For an 8-byte ID the pseudo packet starts
            /// with the byte 8. Any exception yields an empty array.
            /// </summary>
            public byte[] ComputeRetryIntegrityTag(byte[] originalConnectionId, byte[] retryPacket) { try { IBufferCursor pseudoPacket = new IBufferCursor(); pseudoPacket.WriteByte(originalConnectionId.Length); pseudoPacket.WriteBytes(originalConnectionId); pseudoPacket.WriteBytes(retryPacket); CertificateSource suite = PacketProtectionKeys.CreateAes128Suite(); if (suite.GetCipher() is AeadCipher) ((AeadCipher)suite.GetCipher()).SetVerifyTag(false); suite.Initialize(retryKey, SessionBase.EmptyBytes); suite.Initialize(retryNonce, pseudoPacket.GetBytes(), null); return suite.Open(SessionBase.EmptyBytes); } catch (Exception) { return SessionBase.EmptyBytes; } }

            /// <summary>
            /// Advances both directions one key generation. Only the old server keys are kept, as
            /// previousAppKeys, whatever the role.
            /// </summary>
            public void RotateKeys()             { clientAppKeys = PacketProtectionKeys.NextGeneration(clientAppKeys);   previousAppKeys = serverAppKeys;   serverAppKeys = PacketProtectionKeys.NextGeneration(serverAppKeys); }
            /// <summary>
            /// Throws if an update is already running. Otherwise it records the packet number and
            /// phase and sets the deadline to now plus GetProbeTimeout(0).
            /// </summary>
            public void StartKeyUpdating(long packetNumber, int phase)   {                                   if (isKeyUpdating) throw new CertificateException("startKeyUpdating: IsKeyUpdating is true");   isKeyUpdating = true;   keyUpdateStartTime = ArrayCopy.GetTimestamp() + connection.GetRttCalculator().GetProbeTimeout(0);   keyUpdatePacketNumber = packetNumber;   keyPhase = phase;   connection.LogVerbose("KeyUpdate Start: PktNum(" + packetNumber + "), KeyPhase(" + phase + ")"); }
            /// <summary>
            /// Throws unless an update is running, then clears the deadline, packet number and
            /// previous keys.
            /// </summary>
            public void EndKeyUpdating()        {                                   if (!isKeyUpdating) throw new CertificateException("endKeyUpdating: IsKeyUpdating is false");   isKeyUpdating = false;   keyUpdateStartTime = 0;   keyUpdatePacketNumber = -1;   previousAppKeys = null;   connection.LogVerbose("KeyUpdate End"); }
            /// <summary>
            /// Keeps connection, serverName, acceptAnyCertificate, pinnedCertificate and isClient,
            /// so a restarted handshake reuses them.
            /// </summary>
            public void ResetState()          {                                  destinationConnectionId = SessionBase.EmptyBytes;   sourceConnectionId = SessionBase.EmptyBytes;   remoteTransportParameters = null;   tlsContext = null;   txHandshakeData.Clear();   rxHandshakeData.Clear();   state = 0;   initialKeys = null;   clientInitialKeys = null;   serverInitialKeys = null;   clientHandshakeKeys = null;   serverHandshakeKeys = null;   clientAppKeys = null;   serverAppKeys = null;   initialSalt = InitialSecretSeed;   retryKey = HandshakeSaltBytes;   retryNonce = InitialSaltBytes;   initialConnectionId = SessionBase.EmptyBytes;   isKeyUpdating = false;   keyPhase = 0;   keyUpdateStartTime = 0;   previousAppKeys = null;   keyUpdatePacketNumber = -1;   peerCertificate = null; }

            public int ReadPendingCount(byte[] buffer, int offset, int count)
            {
                int pending = 0;
                // Always reports 0, and the arguments are not read.
                return pending;
            }

            /// <summary>
            /// The whole data array is forwarded or buffered; offset, count, level and flags are
            /// not consulted.
            /// </summary>
            public void OnDataReceived(byte[] data, int offset, int count, int level, int flags) { if (state == 2) /* TLS Handshaking */ { connection.SendHandshakeFlight(data); } else { txHandshakeData.AppendBytes(data); } }
            public void OnRecordReceived(byte[] record)   { }
            public void OnError(CertificateException error)      { }
            public void OnHandshakeComplete()                { connection.OnHandshakeConfirmed(); }
            public void OnHelloRetry(bool retry)             { }
            public void OnReady()                         { }
            public void ReportMessage(string message)             { connection.OnStatusChanged(message); }
            /// <summary>
            /// accept is a one-element in/out flag. acceptAnyCertificate forces it true. With a
            /// pinned certificate, a flag that is already true or an empty pin leaves it as is, a
            /// pin matching HashKinds.Any accepts, and any other pin accepts only an exact byte
            /// match. The connection receives the same array last and can still change the
            /// decision.
            /// </summary>
            public void ForwardPacket(byte[] certificateData, string subject, string issuer, string status, bool[] accept)         { Certificate received = new Certificate(certificateData); if (acceptAnyCertificate) { accept[0] = true; } else { if (pinnedCertificate != null) { byte[] pinned = pinnedCertificate.GetRawData(); if (accept[0] || pinned.Length <= 0) { } else if (ByteStringHelper.SameBytes(pinned, HashKinds.Any)) { accept[0] = true; } else accept[0] = ByteStringHelper.BytesEqual(pinned, received.GetRawData()); } } peerCertificate = received;   connection.OnDatagramReceived(certificateData, subject, issuer, status, accept); }
            /// <summary>
            /// These callbacks pass their arguments unchanged to the connection handler named in
            /// each body.
            /// </summary>
            public void OnCertificateRequest(string label, byte[] data, string text1, string text2, string text3, bool[] result)     { connection.OnSecureDataReceived(label, data, text1, text2, text3, result); }
            public void OnNegotiated(string protocol, string cipher)        { connection.OnTicketReceived(protocol, cipher); }
        public void OnPeerParameters(string name, string value, string type, int[] codes, string[] names, string[] values, string[] types)  { connection.OnCertificateRequest(name, value, type, codes, names, values, types); }

            public static byte[] RetryIntegrityKey = new byte[16];
            public static byte[] RetryIntegrityNonce = new byte[12];
            public static byte[] Key128Seed = new byte[16];
            public static byte[] NonceSeedShort = new byte[12];
            public static byte[] SecretSeedLong = new byte[20];
            private   static byte[] reservedSeed = new byte[20];
            /// <summary>
            /// The salt and retry fields reference these shared arrays, not copies, so writing into
            /// an array's bytes would reach every session still holding it.
            /// </summary>
            public static byte[] HandshakeSaltBytes = new byte[16];
            public static byte[] InitialSaltBytes = new byte[12];
            public static byte[] InitialSecretSeed = new byte[20];
    }
}
