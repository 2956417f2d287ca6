/*
 * Drives the TLS handshake of a QUIC connection owned by a wlh and holds the packet protection
 * keys it yields: initial keys from the connection id, then handshake and application keys from
 * TLS secrets, plus the state of a key update. R configures and starts NgC and collects its first
 * output, after which TLS output goes straight to the connection. B feeds received handshake data
 * to TLS. The callback methods relay TLS events to the connection, and qZ returns the object to
 * its starting state.
 */
using System;
using System.Collections;

namespace owo230N
{
    sealed class Neh : Ner, gm, rg
    {
        private bool clientMode;
        private string serverName;
        private NgC tls;
        private JTI handshakeOutput;
        private JTI pendingOutput;
        /// <summary>
        /// Holds 0 before the handshake starts, 1 while R sets up TLS, and 2 afterwards.
        /// </summary>
        private int state;
        private New earlyKeys;
        private New initialClientKeys;
        private New initialServerKeys;
        private New handshakeClientKeys;
        private New handshakeServerKeys;
        private New applicationClientKeys;
        private New applicationServerKeys;
        private byte[] initialSalt;
        private byte[] retryKey;
        private byte[] retryNonce;
        private byte[] initialConnectionId;
        private wlh connection;
        /// <summary>
        /// keyUpdating, keyPhase, keyUpdateDeadline, previousServerKeys and keyUpdatePacketNumber
        /// describe a key update in progress; keyUpdatePacketNumber is -1 when none is running.
        /// </summary>
        private bool keyUpdating;
        private int keyPhase;
        private long keyUpdateDeadline;
        private New previousServerKeys;
        private long keyUpdatePacketNumber;
        private bool acceptAnyCertificate;
        private wbT pinnedCertificate;
        private wbT peerCertificate;

        public Neh(wlh owner)
        {
            clientMode = true;
            serverName = "";

            tls = null;
            handshakeOutput = new JTI();
            pendingOutput = new JTI();
            state = 0;

            earlyKeys = null;
            initialClientKeys = null;
            initialServerKeys = null;
            handshakeClientKeys = null;
            handshakeServerKeys = null;
            applicationClientKeys = null;
            applicationServerKeys = null;

            initialSalt = t;
            retryKey = q;
            retryNonce = C;
            initialConnectionId = wgO.dsi;

            connection = owner;

            keyUpdating = false;
            keyPhase = 0;
            keyUpdateDeadline = 0;
            previousServerKeys = null;
            keyUpdatePacketNumber = -1;
            acceptAnyCertificate = false;
            pinnedCertificate = null;
            peerCertificate = null;
        }
        
        public New S()
        {
            New keys = earlyKeys;
            return keys;
        }
        
        public New D()
        {
            New keys = earlyKeys;
            return keys;
        }
        
        public New H()
        {
            New keys = initialClientKeys;
            return keys;
        }
        
        public New J()
        {
            New keys = initialServerKeys;
            return keys;
        }
        
        public New K()
        {
            New keys = handshakeClientKeys;
            return keys;
        }
        
        public New B()
        {
            New keys = handshakeServerKeys;
            return keys;
        }
        
        public New m()
        {
            New keys = applicationClientKeys;
            return keys;
        }
        
        public New e()
        {
            New keys = applicationServerKeys;
            return keys;
        }

        public void i(string name)
        {
            serverName = name;
        }
        
        public int W()
        {
            int phase = keyPhase;
            return phase;
        }
        
        public bool R()
        {
            bool updating = keyUpdating;
            return updating;
        }
        
        public long Z()
        {
            long packetNumber = keyUpdatePacketNumber;
            return packetNumber;
        }
        
        public New qS()
        {
            New keys = previousServerKeys;
            return keys;
        }
        
        public long qD()
        {
            long deadline = keyUpdateDeadline;
            return deadline;
        }

        public Hashtable qH()
        {
            Hashtable table = tls.odz();
            return table;
        }

        public wlw qJ()
        {
            byte[] data = tls.KW();
            if (data == null) return null;
            wlw parameters = new wlw();
            parameters.e(data);
            return parameters;
        }

        /// <summary>
        /// Picks the key set for level 0, 1 or 2 (initial, handshake, application) and records
        /// packetNumber in its g. When connection.S() is true, this side uses the client keys and
        /// the peer the server keys; otherwise they are swapped. Level must be 0 to 2, or keys
        /// stays null.
        /// </summary>
        public void c(int level, bool peer, long packetNumber)
        {
            New keys = null;
            switch (level)
            {
                case 0:
                    if (!peer) keys = connection.S() ? H() : J();
                    else keys = connection.S() ? J() : H();
                    break;
                case 1:
                    if (!peer) keys = connection.S() ? K() : B();
                    else keys = connection.S() ? B() : K();
                    break;
                case 2:
                    if (!peer) keys = connection.S() ? m() : e();
                    else keys = connection.S() ? e() : m();
                    break;
            }
            keys.g = packetNumber;
        }
        
        /// <summary>
        /// Reports whether tls holds both secrets that qm passes to New.S; qB does the same for qe.
        /// </summary>
        public bool qK()
        {
            bool ready = tls.KK() != null && tls.KO() != null;
            return ready;
        }
        
        public bool qB()
        {
            bool ready = tls.Kr() != null && tls.KB() != null;
            return ready;
        }

        /// <summary>
        /// Re-derives initial keys only when the id differs from the last one used. A secret from
        /// NgI.G over initialSalt and the id is expanded into 32-byte "client in" and "server in"
        /// secrets, each turned into a key set with the default suite, and the handshake and
        /// application keys are cleared. Any exception is swallowed before initialConnectionId
        /// changes, so a later call with the same id tries again.
        /// </summary>
        public void O(byte[] connectionId)
        {
            if (!JTI.T(connectionId, initialConnectionId))
            {
                try
                {
                    byte[] secret = NgI.G(3, initialSalt, connectionId);
                    byte[] clientSecret = New.D(3, secret, "client in", 32);
                    byte[] serverSecret = New.D(3, secret, "server in", 32);

                    initialClientKeys = New.S(clientSecret, null);
                    initialServerKeys = New.S(serverSecret, null);
                    initialConnectionId = connectionId;

                    handshakeClientKeys = null;
                    handshakeServerKeys = null;
                    applicationClientKeys = null;
                    applicationServerKeys = null;
                }
                catch (Exception) { }
            }
        }

        public void qm()
        {
            // Derives the handshake keys only once, using tls.Kg() as the suite, until qZ or O
            // clears them.
            if (handshakeClientKeys == null)
            {
                handshakeClientKeys = New.S(tls.KK(), tls.Kg());
                handshakeServerKeys = New.S(tls.KO(), tls.Kg());
            }
        }

        public void qe()
        {
            if (applicationClientKeys == null)
            {
                applicationClientKeys = New.S(tls.Kr(), tls.Kg());
                applicationServerKeys = New.S(tls.KB(), tls.Kg());
            }
        }

        /// <summary>
        /// Feeds received handshake bytes to TLS and rewraps any failure as NTK.
        /// </summary>
        public void B(byte[] data)
        {
            try
            { 
                tls.ooh(data);
            }
            catch (Exception exception)
            {
                throw new NTK(exception);
            }
        }
        
        public byte[] R(wlw transportParameters)
        {
            try
            {
                // state must be 1 before TLS starts, and it may become 2 only after the output
                // gathered during zn has been taken from handshakeOutput. Any exception makes R
                // return null.
                state = 1;
                tls = new NgC(clientMode, 0);
                tls.za(connection.YH());
                tls.zk(this);
                tls.odq(true);
                tls.zI(12288);
                tls.zp("TLS_AES_128_GCM_SHA256;TLS_AES_256_GCM_SHA384;TLS_CHACHA20_POLY1305_SHA256");
                tls.zz("ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1");
                tls.odL(serverName);
                tls.odr(transportParameters.S());
                tls.zn(this);

                byte[] output = handshakeOutput.i();
                handshakeOutput.c();
                state = 2;
                return output;
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Computes the QUIC Retry integrity value. The id's length, the id and the packet are
        /// written in that order as associated data for a fresh 128-bit AES-GCM suite keyed with
        /// retryKey and retryNonce. Any exception returns wgO.dsi.
        /// </summary>
        public byte[] G(byte[] originalConnectionId, byte[] packet)
        {
            try
            {
                wAN writer = new wAN();
                writer.tD(originalConnectionId.Length);
                writer.B(originalConnectionId);
                writer.B(packet);
                NgI suite = New.S();
                object cipher = suite.J();
                if (cipher is wCI) ((wCI)cipher).W(false);
                suite.m(retryKey, wgO.dsi);

                suite.N(retryNonce, writer.e(), (byte[])null);
                return suite.c(wgO.dsi);
            }
            catch (Exception) { return wgO.dsi; }
        }
        
        /// <summary>
        /// Moves both directions to the next key generation through New.D, keeping the current
        /// server keys in previousServerKeys until qR drops them.
        /// </summary>
        public void qW()
        {
            applicationClientKeys = New.D(applicationClientKeys);
            previousServerKeys = applicationServerKeys;
            applicationServerKeys = New.D(applicationServerKeys);
        }

        /// <summary>
        /// Only one key update may run at a time: O throws if one is in progress and qR throws if
        /// none is, and qR then clears the deadline, packet number and previousServerKeys.
        /// </summary>
        public void O(long packetNumber, int phase)
        {
            if (keyUpdating) throw new NTK("startKeyUpdating: IsKeyUpdating is true");
            keyUpdating = true;
            keyUpdateDeadline = JTS.P() + connection.Gd().i(0L);
            keyUpdatePacketNumber = packetNumber;
            keyPhase = phase;
            connection.V("KeyUpdate Start: PktNum(" + packetNumber + "), KeyPhase(" + phase + ")");
        }

        public void qR()
        {
            if (!keyUpdating) throw new NTK("endKeyUpdating: IsKeyUpdating is false");
            keyUpdating = false;
            keyUpdateDeadline = 0;
            keyUpdatePacketNumber = -1;
            previousServerKeys = null;
            connection.V("KeyUpdate End");
        }

        /// <summary>
        /// Resets handshake and key state. serverName, clientMode, connection and the
        /// acceptAnyCertificate and pinnedCertificate settings are left as they are.
        /// </summary>
        public void qZ()
        {
            tls = null;
            handshakeOutput.c();
            pendingOutput.c();
            state = 0;
            earlyKeys = null;
            initialClientKeys = null;
            initialServerKeys = null;
            handshakeClientKeys = null;
            handshakeServerKeys = null;
            applicationClientKeys = null;
            applicationServerKeys = null;
            initialSalt = t;
            retryKey = q;
            retryNonce = C;
            initialConnectionId = wgO.dsi;
            keyUpdating = false;
            keyPhase = 0;
            keyUpdateDeadline = 0;
            previousServerKeys = null;
            keyUpdatePacketNumber = -1;
            peerCertificate = null;
        }

        public int nX(byte[] buffer, int offset, int count)
        {
            return 0;
        }

        /// <summary>
        /// TLS output produced while R is still running is held for R to return; once state is 2 it
        /// goes directly to connection.B.
        /// </summary>
        public void oC(byte[] data, int offset, int count, int type, int level)
        {
            if (state == 2) connection.B(data);
            else handshakeOutput.B(data);
        }

        public void bb(byte[] data) { }

        public void bz(NTK error) { }

        public void odI()
        {
            connection.Gi();
        }

        public void zd(bool value) { }

        public void odj() { }

        public void p(string message)
        {
            connection.bv(message);
        }

        /// <summary>
        /// Certificate callback in which accepted is a one-element in/out verdict. Any certificate
        /// is accepted when acceptAnyCertificate is set. With a pinned certificate whose c() is
        /// non-empty and no earlier acceptance, the verdict is true when JTr.Kr holds for it and
        /// NgT.gis, and otherwise comes from JTr.KO on the pinned and received c() values. The
        /// received certificate is kept, and the connection gets the same array through ov.
        /// </summary>
        public void d(byte[] certificate, string subject, string issuer, string status, bool[] accepted)
        {
            wbT received = new wbT(certificate);
            if (acceptAnyCertificate)
            {
                accepted[0] = true;
            }
            else if (pinnedCertificate != null)
            {
                byte[] expected = pinnedCertificate.c();

                if (!accepted[0] && expected.Length > 0)
                {
                    if (JTr.Kr(expected, NgT.gis))
                    {
                        accepted[0] = true;
                    }
                    else
                    {
                        accepted[0] = JTr.KO(expected, received.c());
                    }
                }
            }
            peerCertificate = received;

            connection.ov(certificate, subject, issuer, status, accepted);
        }

        /// <summary>
        /// These callbacks pass their arguments unchanged to the connection.
        /// </summary>
        public void o(string name, byte[] data, string first, string second, string third, bool[] result)
        {
            connection.l(name, data, first, second, third, result);
        }

        public void M(string name, string value)
        {
            connection.u(name, value);
        }

        public void d(string name, string first, string second, int[] numbers, string[] values1, string[] values2, string[] values3)
        {
            connection.D(name, first, second, numbers, values1, values2, values3);
        }

        public static byte[] gct = new byte[16];
        public static byte[] A = new byte[12];
        public static byte[] gcu = new byte[16];
        public static byte[] gcv = new byte[12];
        public static byte[] gcw = new byte[20];
        public static byte[] q = new byte[16];
        public static byte[] C = new byte[12];
        public static byte[] t = new byte[20];
    }
}
