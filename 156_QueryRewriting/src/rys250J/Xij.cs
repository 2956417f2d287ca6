/*
 * Implements a reliable, ordered datagram connection on top of the base UDP type. It uses a
 * SYN/ACK/RST handshake, per-packet sequence numbers, cumulative and extended acknowledgements,
 * retransmission with backoff, keep-alive and close-wait timers and path-size probing, plus
 * optional payload encryption, an optional TLS layer and optional TURN relaying. Public calls such
 * as O, Kw, LO and Lr become request codes for Execute, which builds packets, moves
 * connectionState between 0 and 5, and sends through Send and nax. Incoming datagrams enter
 * through KE and W into incomingQueue. Lj, driven by a worker thread or by nfa, drains that queue
 * through ProcessPacket, acknowledges, and runs the close-wait, keep-alive and retransmit checks.
 * Received payloads pass through Receive and Deliver either to the secure layer, which returns
 * plaintext through Km, or straight to Dispatch; many steps that touch the queues and sequence
 * numbers hold the elw lock.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Security.Cryptography.X509Certificates;

namespace rys250J
{
    /// <summary>
    /// Holds the transport and secure-layer state of one connection; it also implements rB, the
    /// interface its parent is checked against so that certificate checks and messages can be
    /// forwarded to that parent.
    /// </summary>
    internal class Xij : eSh, hiB, rB
    {
        protected internal int ee;
        /// <summary>
        /// These three strings are cleared by Reset and exposed through VS, Vc and Va.
        /// </summary>
        protected internal string kzx;
        protected internal string kzy;
        protected internal string kzz;
        protected internal String w;
        protected internal String K;
        /// <summary>
        /// When true, nax routes every outgoing packet through s() and the TURN client p instead of
        /// base.nuo.
        /// </summary>
        protected internal bool laa;

        /// <summary>
        /// 0 idle, 1 waiting passively after Lr, 2 after sending the opening SYN, 3 after answering
        /// a SYN, 4 open, 5 after this side sent its closing reset; GG returns it to 0.
        /// </summary>
        private int connectionState = 0;
        /// <summary>
        /// Advances by one only when BuildPacket attaches a payload or BuildKeepAlive runs; bare
        /// acknowledgements, resets and probes reuse the current value.
        /// </summary>
        private long sendSequence = 0;  // Sequence number for outgoing SYN, DATA, and RST packets.
        /// <summary>
        /// Set from InitialSequence on open or listen; sendSequence starts one above it, and
        /// handshake acknowledgements are checked against it.
        /// </summary>
        private long synSequence = 0;  // Sequence number for unacknowledged SYN packet.
        /// <summary>
        /// Announced in the SYN and used in state 3 to accept only sequence numbers up to twice
        /// this count above receiveSequence.
        /// </summary>
        private int maxIncomingOutstanding = 800;
        /// <summary>
        /// Only announced to the peer in the SYN; nothing in this class limits incoming packets by
        /// it.
        /// </summary>
        private int maxIncomingSegmentSize = 1424;
        /// <summary>
        /// Overwritten from offset 13 of the peer's SYN and reported through the
        /// MaxOutgoingOutstandingCount option.
        /// </summary>
        private int maxOutgoingOutstanding = 800; // Outer outstanding max (get from remote peer)

        /// <summary>
        /// Overwritten from offset 15 of the peer's SYN; r() falls back to it when no path size has
        /// been measured, and b() passes it to stats.r on connect.
        /// </summary>
        private int maxOutgoingSegmentSize = 1424; // MTU max (get from remote peer)
        /// <summary>
        /// Bit 0x01 requests sequenced delivery and is written into every SYN this side sends.
        /// </summary>
        private int synFlags = 1;

        /// <summary>
        /// The peer's SYN flags from offset 17; d() tests bit 0x01 to decide whether Receive
        /// delivers strictly in order.
        /// </summary>
        private int remoteFlags = 1;
        /// <summary>
        /// Highest sequence number accepted in order; set to the peer's initial sequence from its
        /// SYN, then advanced one at a time by Receive.
        /// </summary>
        private long receiveSequence = 0;
        /// <summary>
        /// A later SYN repeating this value is treated as a duplicate instead of closing the
        /// connection, in both states 3 and 4.
        /// </summary>
        private long remoteInitialSequence = 0; // First incoming sequence number, sent by SYN.

        /// <summary>
        /// Bit 1 logs every packet sent or processed; bit 2 logs timer, retransmit and keep-alive
        /// events.
        /// </summary>
        private int logOptions = 0;

        /* send_buffer Statistics */
        private int bytesWritten = 0; // actual stream bytes written to buffer (total)

        /* Retransmission management */
        private int maxRetransmitCount = 8;
        /// <summary>
        /// Base interval added to the send time of tracked packets; Retransmit scales it by the
        /// retry count, linearly for G() packets and by powers of two for the rest.
        /// </summary>
        private int retransmitTimeout = 1000;
        /// <summary>
        /// Earliest deadline among unacknowledged packets; Retransmit returns at once until GH()
        /// passes it, so 0 forces a scan.
        /// </summary>
        private double nextRetransmitTime = 0.0d;

        /* Keep Alive management */
        private int keepAliveTime = 7200; //s
        /// <summary>
        /// Multiplied by 1000 to give both the first deadline and the retry spacing of keep-alive
        /// packets.
        /// </summary>
        private int keepAliveInterval = 1;
        /// <summary>
        /// A keep-alive packet resent more times than this makes Retransmit report error 1009.
        /// </summary>
        private int keepAliveRetryCount = 5;

        /// <summary>
        /// 0 disables CheckKeepAlive; ResetKeepAliveTimer sets it to GH() plus keepAliveTime times
        /// 1000 while open and enabled.
        /// </summary>
        private double keepAliveDeadline = 0.0d;

        private bool keepAliveEnabled = false; // If send keep alive after the keep alive time

        /// <summary>
        /// Added as stored to GH() by StartCloseWaitTimer.
        /// </summary>
        private int closeWaitTimeout = 300;
        /// <summary>
        /// 0 while no close is pending; CheckCloseWait finishes the close locally once GH() passes
        /// it.
        /// </summary>
        private double closeWaitDeadline = 0.0d;

        /// <summary>
        /// Set by the listen request; in state 3 a refused answer then returns the connection to
        /// state 1 instead of clearing it.
        /// </summary>
        private bool passiveOpen = false;
        private bool optionEnabled = true;
        /// <summary>
        /// When false, ProcessPacket drops incoming packets that carry a payload unless G(), e() or
        /// z() holds for them.
        /// </summary>
        private bool acceptData = true;
        /// <summary>
        /// When true, a graceful close first waits up to lingerTime times 1000 on the XWP.V() clock
        /// for outstanding acknowledgements.
        /// </summary>
        private bool linger = true;
        private int lingerTime = 1;
        /// <summary>
        /// When true, StartWorker runs WorkerLoop on its own thread; when false, Lj runs inline
        /// from W and nfa.
        /// </summary>
        private bool useWorkerThread = true;

        /// <summary>
        /// Becomes true on a completed connect or when Lq sees an open window, and false when a
        /// non-blocking send fills the window, naQ throws, or GG resets.
        /// </summary>
        private bool readyToSend = false;
        /// <summary>
        /// Lets BuildPacket list the sequence numbers of out-of-order packets in outgoing
        /// acknowledgements.
        /// </summary>
        private bool eackEnabled = true;
        /// <summary>
        /// Lj returns at once while this is set, so a nested call does not start a second drain
        /// pass.
        /// </summary>
        private bool processing = false;
        /// <summary>
        /// Set after the burst of six probes so the state-4 probe handler does not send another
        /// burst.
        /// </summary>
        private bool mtuProbeSent = false;

        /// <summary>
        /// Largest probe size the peer has confirmed; it only grows, through UpdateDetectedMtu.
        /// </summary>
        private int detectedMtu = 0;

        /// <summary>
        /// Raw packets from W wait here until Lj hands them to ProcessPacket.
        /// </summary>
        private Xik incomingQueue = new Xik();
        /// <summary>
        /// Packets sent with tracking, in send order, until Acknowledge or AcknowledgeExtended
        /// removes them; Retransmit walks it along the lbl links.
        /// </summary>
        private Xik unackedQueue = new Xik();
        /// <summary>
        /// Packets received ahead of receiveSequence; Receive drains it as gaps fill, and
        /// BuildPacket lists its sequence numbers.
        /// </summary>
        private Xik outOfOrderQueue = new Xik();

        /// <summary>
        /// Receives each dispatched payload before nav; exceptions it throws are passed to nfE.
        /// </summary>
        private eLm dataListener = null;
        /// <summary>
        /// Its G() feeds r(), its y() decides whether the send window is open, and its O() sets the
        /// pacing delay in SendSegments.
        /// </summary>
        private XiU stats = new XiU();
        private bool printDebugStats = false;
        /// <summary>
        /// Keeps StartStatsThread to a single attempt per instance.
        /// </summary>
        private bool statsThreadStarted = false;

        /// <summary>
        /// Label shown in retransmit log lines through z().
        /// </summary>
        protected internal String kyp = "";
        /// <summary>
        /// Set by StartSsl; once present, SendData hands outgoing bytes to its wB and Deliver feeds
        /// received bytes to its KI instead of dispatching them.
        /// </summary>
        private hem secureLayer = null;

        /// <summary>
        /// Secure-layer progress: Gc moves 1 to 2 and starts the handshake at 2, nnK sets 3, and Li
        /// requires 3 whenever VK() is true.
        /// </summary>
        protected internal int a = 0;

        /// <summary>
        /// 3 leaves the secure layer off, so VK() is false; GS copies any other value into kyq,
        /// turning 0 into 1.
        /// </summary>
        private int sslStartMode = 3;

        /// <summary>
        /// Chosen by GS; Gc starts TLS at once for 1 and consults a for 2.
        /// </summary>
        protected internal int kyq = 3;
        protected internal int o = 1;
        protected internal int kyr = 0;
        private rB owner;
        /// <summary>
        /// Passed to the platform layer constructor through Gz.
        /// </summary>
        internal int kyt = 40;
        /// <summary>
        /// Passed to both secure layers through GO.
        /// </summary>
        internal int kyu = 0;
        /// <summary>
        /// Chain flags for the platform layer, also read and written through the CertChainFlags
        /// option.
        /// </summary>
        internal int kyv = 0;
        /// <summary>
        /// Cipher-suite list handed to the secure layer by nEv and exposed as
        /// SSLEnabledCipherSuites.
        /// </summary>
        public string kyw = "*";
        /// <summary>
        /// Passed to the secure layer through nEH.
        /// </summary>
        public int kyx = 4032;
        /// <summary>
        /// Passed to the internal layer through sT; set by KW.
        /// </summary>
        public int eY = 2048;
        /// <summary>
        /// Last certificate presented to f.
        /// </summary>
        private eLA remoteCertificate = null;
        /// <summary>
        /// Both are handed to the secure layer by StartSsl; sslState is dropped when the platform
        /// layer is chosen and it is neither null nor an htA.
        /// </summary>
        private hhh sslContext = null;
        private object sslState = null;
        /// <summary>
        /// Comma-separated defaults that StartSsl passes to the internal layer; the option setters
        /// run new values through hek helpers before storing them.
        /// </summary>
        private String tls12SignatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
        private String tls12SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
        /// <summary>
        /// Passed to whichever layer StartSsl builds.
        /// </summary>
        private String alpnExtension = "";
        /// <summary>
        /// Filled from the chosen layer after a timed StartSsl succeeds.
        /// </summary>
        private String negotiatedInfo = "";
        private bool allowWeakDhKeys = false;
        private String tls13SignatureAlgorithms = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
        private String tls13SupportedGroups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
        private String tls13KeyShareGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
        /// <summary>
        /// Platform provider name set by bv; "*" makes Vx report a default name.
        /// </summary>
        public string kzh = "*";
        /// <summary>
        /// First certificate f compares against.
        /// </summary>
        private eLA trustedCertificate = null;
        /// <summary>
        /// Second certificate f compares against, after trustedCertificate.
        /// </summary>
        protected internal eLA kzj = null;
        /// <summary>
        /// Certificate handed to the secure layer with nEC; read and written through Gy and Kz.
        /// </summary>
        protected internal eLA kzk = null;
        /// <summary>
        /// Chooses the role for both layers and whether nEa receives eJ() or ex().
        /// </summary>
        private bool sslClient = true;
        private bool sslModeFlag = false;
        private bool sslCompatFlag = false;
        private bool sslChainFlag = false;
        /// <summary>
        /// Makes f accept every certificate before the owner is consulted.
        /// </summary>
        private bool acceptAnyCertificate = false;
        /// <summary>
        /// Passed to the secure layer with nES.
        /// </summary>
        private bool sslVerifyFlag = true;
        private bool sslReuseFlag = false;
        /// <summary>
        /// Passed both to the cipher and to the internal layer.
        /// </summary>
        private bool allowPlatformAes = true;
        /// <summary>
        /// Used with encryptionPassword and encryptionSalt when CreateCipher first runs; later
        /// changes do not affect a cipher that already exists.
        /// </summary>
        private String encryptionAlgorithm = "AES128GCM";
        /// <summary>
        /// A non-empty value turns on payload encryption through VB().
        /// </summary>
        private String encryptionPassword = "";
        private String encryptionSalt = "belbedor,rudp encrypt salt, not secret, just a salt";
        /// <summary>
        /// Smallest pacing delay worth waiting for in SendSegments, and the poll interval in Do.
        /// </summary>
        public static double kxl = 0.001;
        /// <summary>
        /// Created on the first Encrypt or Decrypt and reused afterwards.
        /// </summary>
        private Xin cipher = null;
        /// <summary>
        /// Compared by reference in Execute: passing this exact array makes open and close wait for
        /// completion even without a positive Sp().
        /// </summary>
        public static byte[] Y = new byte[0];
        /// <summary>
        /// Passed by SZ; a close request carrying this exact array drops unacknowledged packets and
        /// closes at once.
        /// </summary>
        public static byte[] kxm = new byte[0];
        protected internal XiW p = null; // Turn Client
        protected internal System.Collections.Hashtable lab = new System.Collections.Hashtable(); // indexed by Permission peer ip:port

        /// <summary>
        /// Sizes the base buffers, records the parent as owner when it implements rB, and loads the
        /// secure-layer, cipher and TURN defaults.
        /// </summary>
        public Xij(object parent, Object context)
            : base(parent, context)
        {
            base.W(262144);
            base.F(262144);
            ((eBg)this).q(65535);
            if (parent is rB)
            {
                owner = (rB)parent;
            }

            Reset();
        }

        /// <summary>
        /// Restores the secure-layer, cipher and TURN settings and clears the permission table;
        /// connection state, queues and sequence numbers are left to GG.
        /// </summary>
        private void Reset()
        {
            ee = 0;
            kyt = 40;
            kyu = 0;
            kyv = 0;
            kyw = "*";
            kyx = 4032;
            eY = 2048;
            remoteCertificate = null;
            sslContext = null;
            sslState = null;
            tls12SignatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
            tls12SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
            alpnExtension = "";
            negotiatedInfo = "";
            allowWeakDhKeys = false;
            tls13SignatureAlgorithms = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
            tls13SupportedGroups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
            tls13KeyShareGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
            kzh = "*";
            trustedCertificate = null;
            kzj = null;
            kzk = null;
            sslClient = true;
            sslModeFlag = false;
            sslCompatFlag = false;
            sslChainFlag = false;
            acceptAnyCertificate = false;
            sslVerifyFlag = true;
            sslReuseFlag = false;
            allowPlatformAes = true;
            encryptionAlgorithm = "AES128GCM";
            encryptionPassword = "";
            encryptionSalt = "belbedor,rudp encrypt salt, not secret, just a salt";
            p = null;
            kzx = "";
            kzy = "";
            kzz = "";
            laa = false;
            lab.Clear();
        }

        /// <summary>
        /// Calls RD until the connection is open, then writes a statistics block to standard error
        /// once a second for as long as it stays open; any exception ends the loop silently.
        /// </summary>
        private void PrintStatsLoop()
        {
            while (! Li())
            {
                RD();
            }

            try
            {
                while (Li())
                {
                    Thread.Sleep(1000);
                    StringBuilder sb = new StringBuilder("===STATS=====");
                    sb.Append("m_DetectedMTU=" + detectedMtu + "\r\n");
                    sb.Append("GetMaxPayloadSize() = " + r() + "\r\n");
                    sb.Append(stats.ToString());
                    Console.Error.WriteLine(sb.ToString());
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The started flag is set before the Xer check, so an Xer instance never starts the thread
        /// and later calls return at once.
        /// </summary>
        private void StartStatsThread()
        {
            if (statsThreadStarted)
            {
                return;
            }
            statsThreadStarted = true;
            if (!(this is Xer))
            {
                new Thread(new ThreadStart(PrintStatsLoop)).Start();
            }
        }

        public void b(bool enabled)
        {
            printDebugStats = enabled;
            stats.d(enabled);
        }
        public bool P()
        {
            return printDebugStats;
        }

        /// <summary>
        /// Local request for sequenced delivery, bit 0x01 of synFlags.
        /// </summary>
        public bool e()
        {
            return (synFlags & 0x01) == 1;
        }

        /// <summary>
        /// Allowed only in state 0 because the bit travels in the SYN, which has already been sent
        /// once connecting begins.
        /// </summary>
        public void P(bool enabled)
        {
            if (connectionState != 0)
            {
                throw new htc(1001, "Cannot change sequenced delivery mode while connected.");
            }
            if (enabled)
            {
                synFlags |= 0x01;
            }
            else
            {
                synFlags &= ~0x01;
            }
        }
        /// <summary>
        /// The peer's sequenced-delivery bit; before any SYN arrives it reflects the initial value
        /// 1.
        /// </summary>
        public bool d()
        {
            return (remoteFlags & 0x01) == 0x01;
        }
        public int W()
        {
            return retransmitTimeout;
        }
        public void i(int value)
        {
            retransmitTimeout = value;
        }

        public int c()
        {
            return maxRetransmitCount;
        }

        public void d(int value)
        {
            maxRetransmitCount = value;
        }
        public int y()
        {
            return maxIncomingSegmentSize;
        }
        public void N(int value)
        {
            maxIncomingSegmentSize = value;
        }
        public int O()
        {
            return maxIncomingOutstanding;
        }
        /// <summary>
        /// Rejected with 117 unless idle, since the count is announced in the SYN and bounds the
        /// state-3 window.
        /// </summary>
        public void O(int value)
        {
            if (connectionState != 0)
            {
                throw new htc(117, "Cannot change the property when RUDP is working.");
            }
            maxIncomingOutstanding = value;
        }
        /// <summary>
        /// Largest payload per packet: the measured size from stats.G() if positive, else
        /// maxOutgoingSegmentSize, minus 13, the amount SendMtuProbe subtracts from a probe size.
        /// With the default 1424 and no measurement this gives 1411.
        /// </summary>
        public int r()
        {
            int ret;
            if (stats.G() <= 0)
            {
                ret = j() - 13;
            }
            else
            {
                ret = stats.G() - 13;
            }
            return ret;
        }
        public int j()
        {
            return maxOutgoingSegmentSize;
        }
        public int q()
        {
            return logOptions;
        }

        public void G(int value)
        {
            logOptions = value;
        }
        public String z()
        {
            return kyp;
        }

        public int LG()
        {
            return bytesWritten;
        }
        public bool LV()
        {
            return readyToSend;
        }
        /// <summary>
        /// Open means state 4 and, when TLS is configured (sslStartMode not 3), a equal to 3 as set
        /// by nnK.
        /// </summary>
        public bool Li()
        {
            return connectionState == 4 &&
                (VK() ? a == 3 : true);
        }

        /// <summary>
        /// Opens to ex() and ea(), or starts a graceful close; Kw uses it to wrap a single send
        /// when not already open.
        /// </summary>
        public void l(bool connect)
        {
            if (connect)
            {
                O(ex(), ea());
            }
            else
            {
                LO();
            }
        }
        public override void nuo(byte[] data)
        {
            nuH(data);
        }
        public bool LP()
        {
            return optionEnabled;
        }
        public void T(bool value)
        {
            optionEnabled = value;
        }
        public bool Le()
        {
            return keepAliveEnabled;
        }
        /// <summary>
        /// Only an actual change has an effect; while open, the deadline is then set to GH() plus
        /// keepAliveTime times 1000.
        /// </summary>
        public void r(bool enabled)
        {
            if (enabled != Le())
            {
                keepAliveEnabled = enabled;
                if (Li())
                {
                    keepAliveDeadline = GH() + keepAliveTime * 1000;
                }
            }
        }
        public bool Ld()
        {
            return linger;
        }
        public void h(bool value)
        {
            linger = value;
        }
        public int LW()
        {
            return keepAliveTime;
        }
        /// <summary>
        /// Same rearming rule as the enable switch: a changed time while open restarts the deadline
        /// from now.
        /// </summary>
        public void F(int value)
        {
            if (value != LW())
            {
                keepAliveTime = value;
                if (Li())
                {
                    keepAliveDeadline = GH() + keepAliveTime * 1000;
                }
            }
        }
        public bool Lc()
        {
            return useWorkerThread;
        }
        /// <summary>
        /// Rejected while connected because StartWorker decides at open time whether WorkerLoop
        /// runs.
        /// </summary>
        public void c(bool value)
        {
            if (value != Lc())
            {
                if (connectionState != 0)
                {
                    throw new htc(1001, "Cannot change UseWorkerThread while connected.");
                }
                useWorkerThread = value;
            }
        }
        public bool Ly()
        {
            return eackEnabled;
        }
        public void A(bool value)
        {
            eackEnabled = value;
        }
        /// <summary>
        /// Changes the drop filter used by ProcessPacket while holding elw, then calls XYA.W on the
        /// same object.
        /// </summary>
        public override void nuY(bool value)
        {
            lock (this.elw)
            {
                this.acceptData = value;
                XYA.W(this.elw);
            }
        }
        public override bool nfK()
        {
            return acceptData;
        }

        /// <summary>
        /// Fails with 1001 unless idle; stores host and port through eL and en, then runs the open
        /// request.
        /// </summary>
        public void O(String host, int port)
        {
            if (connectionState != 0)
            {
                throw new htc(1001, "Connection is already open.");
            }
            eL(host);
            en(port);
            Request(1);
        }


        public override void nuH(byte[] data)
        {
            nug(data);
        }
        /// <summary>
        /// A null array goes on as a zero-length send instead of being rejected.
        /// </summary>
        public override void nug(byte[] data)
        {
            if (data != null)
            {
                Kw(data, 0, data.Length);
            }
            else
            {
                Kw(data, 0, 0);
            }
        }
        /// <summary>
        /// When not open, opens a connection just for this send and closes it in the finally block,
        /// even if the send throws.
        /// </summary>
        public override void Kw(byte[] data, int offset, int length)
        {
            bool connected = false;
            if (!Li())
            {
                l(true);
                connected = true;
            }

            try
            {
                Execute(2, data, offset, length);
            }
            finally
            {
                if (connected)
                {
                    l(false);
                }
            }
        }
        public override void nuL(String text)
        {
            nug(XYn.lt(text, SY()));
        }

        public void LO()
        {
            Request(3);
        }
        public void Lr()
        {
            Request(4);
        }
        /// <summary>
        /// Requests an immediate close by passing the kxm sentinel; htc errors from the close are
        /// ignored so that Rf still runs, all under elw.
        /// </summary>
        public override void SZ()
        {
            lock (this.elw)
            {
                try
                {
                    Request(3, Xij.kxm);
                }
                catch (htc)
                {
                }
                Rf();
            }
        }

        public override void nfv(int value)
        {
        }

        /// <summary>
        /// Reads or writes one named setting. For most names, i() false returns the current value
        /// as text and i() true applies option.c(), W() or e(). Names that can only be read answer
        /// when i() is true; otherwise they fall through the chain to base.nfK.
        /// </summary>
        protected internal override String nfK(XYk option)
        {
            String result = "";
            if (option.T("LogOptions"))
            {
                if (!option.i())
                {
                    result = "" + q();
                }
                else
                {
                    G(option.c());
                }
            }
            else if (option.T("RetransmitTimeout"))
            {
                if (!option.i())
                {
                    result = "" + W();
                }
                else
                {
                    i(option.c());
                }
            }
            else if (option.T("MaxRetransmitCount"))
            {
                if (!option.i())
                {
                    result = "" + c();
                }
                else
                {
                    d(option.c());
                }
            }
            else if (option.T("KeepAliveTime"))
            {
                if (!option.i())
                {
                    result = "" + LW();
                }
                else
                {
                    F(option.c());
                }
            }
            else if (option.T("KeepAliveInterval"))
            {
                if (!option.i())
                {
                    result = "" + keepAliveInterval;
                }
                else
                {
                    keepAliveInterval = option.c();
                }
            }
            else if (option.T("KeepAliveRetryCount"))
            {
                if (!option.i())
                {
                    result = "" + keepAliveRetryCount;
                }
                else
                {
                    keepAliveRetryCount = option.c();
                }
            }
            else if (option.T("CloseWaitTimeout"))
            {
                if (!option.i())
                {
                    result = "" + closeWaitTimeout;
                }
                else
                {
                    closeWaitTimeout = option.c();
                }
            }
            else if (option.T("UDPActive") && option.i())
            {
                result = "" + nfD();
            }
            else if (option.T("UDPAcceptData"))
            {
                if (!option.i())
                {
                    result = "" + nfK();
                }
                else
                {
                    nuY(option.W());
                }
            }
            else if (option.T("SequencedDelivery"))
            {
                if (!option.i())
                {
                    result = "" + e();
                }
                else
                {
                    P(option.W());
                }
            }
            else if (option.T("MaxIncomingSegmentSize"))
            {
                if (!option.i())
                {
                    result = "" + y();
                }
                else
                {
                    N(option.c());
                }
            }
            else if (option.T("MaxIncomingOutstandingCount"))
            {
                if (!option.i())
                {
                    result = "" + O();
                }
                else
                {
                    O(option.c());
                }
            }
            else if (option.T("MaxOutgoingSegmentSize") && option.i())
            {
                result = "" + j();
            }
            else if (option.T("MaxOutgoingOutstandingCount") && option.i())
            {
                result = "" + maxOutgoingOutstanding;
            }
            else if (option.T("MaxPayloadSize") && option.i())
            {
                result = "" + r();
            }
            else if (option.T("UseWorkerThread"))
            {
                if (!option.i())
                {
                    result = "" + Lc();
                }
                else
                {
                    c(option.W());
                }
            }
            else if (option.T("EACKEnabled"))
            {
                if (!option.i())
                {
                    result = "" + Ly();
                }
                else
                {
                    A(option.W());
                }
            }
            else if (option.T("PrintDebugStats"))
            {
                if (!option.i())
                {
                    result = "" + P();
                }
                else
                {
                    b(option.W());
                }
            }
            else if (option.T("ConnectionTimeout"))
            {
                if (!option.i())
                {
                    result = "" + kyr;
                }
                else
                {
                    kyr = option.c();
                }
            }
            else if (option.T("CertChainFlags"))
            {
                if (!option.i())
                {
                    result = "" + kyv;
                }
                else
                {
                    kyv = option.c();
                }
            }
            else if (option.T("TLS12SignatureAlgorithms"))
            {
                if (!option.i())
                {
                    result = this.tls12SignatureAlgorithms;
                }
                else
                {
                    this.tls12SignatureAlgorithms = hek.fD(option.e());
                }
            }
            else if (option.T("ALPNExtension"))
            {
                if (!option.i())
                {
                    result = this.alpnExtension;
                }
                else
                {
                    this.alpnExtension = option.e();
                }
            }
            else if (option.T("AllowWeakDHKeys"))
            {
                if (!option.i())
                {
                    result = "" + this.allowWeakDhKeys;
                }
                else
                {
                    this.allowWeakDhKeys = option.W();
                }
            }
            else if (option.T("TLS13SignatureAlgorithms"))
            {
                if (!option.i())
                {
                    result = this.tls13SignatureAlgorithms;
                }
                else
                {
                    this.tls13SignatureAlgorithms = hek.fk(option.e());
                }
            }
            else if (option.T("TLS13KeyShareGroups"))
            {
                if (!option.i())
                {
                    result = this.tls13KeyShareGroups;
                }
                else
                {
                    this.tls13KeyShareGroups = hek.wX(option.e(), true);
                }
            }
            else if (option.T("TLS13SupportedGroups"))
            {
                if (!option.i())
                {
                    result = this.tls13SupportedGroups;
                }
                else
                {
                    this.tls13SupportedGroups = hek.wX(option.e(), true);
                }
            }
            else if (option.T("TLS12SupportedGroups"))
            {
                if (!option.i())
                {
                    result = this.tls12SupportedGroups;
                }
                else
                {
                    this.tls12SupportedGroups = hek.wX(option.e(), false);
                }
            }
            else if (option.T("SSLEnabledCipherSuites"))
            {
                if (!option.i())
                {
                    result = Gq();
                }
                else
                {
                    bP(option.d());
                }
            }
            else
            {
                // Every name not matched above, except AllowPlatformAES, goes to base.nfK, whose
                // result is returned directly.
                if (!option.T("AllowPlatformAES"))
                {
                    result = base.nfK(option);
                    return result;
                }
                if (!option.i())
                {
                    result = "" + this.allowPlatformAes;
                }
                else
                {
                    this.allowPlatformAes = option.W();
                }
            }
            return result;
        }

        /// <summary>
        /// After the base wait, runs one Lj pass when there is no worker thread and then Lq, so a
        /// waiting caller both drives the protocol and notices a reopened window; the finally block
        /// runs these even if the base wait throws.
        /// </summary>
        internal override void nfa(int timeout)
        {
            try
            {
                base.nfa(timeout);
            }
            finally
            {
                if (!useWorkerThread)
                {
                    Lj();
                }
                Lq();
            }
        }

        /// <summary>
        /// Sends one encoded packet, through TURN via s() when laa is set or through base.nuo
        /// otherwise. An htc with code 135 leads to RD and a resend of the same bytes; any other
        /// code propagates.
        /// </summary>
        protected internal virtual void nax(byte[] packet)
        {
            while (true)
            {
                try
                {
                    if (laa)
                    {
                        s(ex(), ea(), packet);
                    }
                    else
                    {
                        base.nuo(packet);
                    }
                }
                catch (htc error)
                {
                    if (error.q() != 135)
                    {
                        throw;
                    }
                    RD();
                    continue;
                }
                break;
            }
        }


        /// <summary>
        /// Entry for raw datagrams from KE: wraps them in Xim, queues them, runs Lj inline when
        /// there is no worker, then calls XYA.W on elw, all under the lock.
        /// </summary>
        protected internal virtual void W(byte[] data)
        {
            lock (this.elw)
            {
                Xim packet = new Xim(data);
                this.incomingQueue.naC(packet);
                if (!this.useWorkerThread)
                {
                    Lj();
                }
                XYA.W(this.elw);
            }
        }

        /// <summary>
        /// Clears readyToSend before throwing 135, so Lq must see an open window again before nEo
        /// fires.
        /// </summary>
        protected internal virtual void naQ(String message)
        {
            readyToSend = false;
            throw new htc(135, message);
        }

        /// <summary>
        /// Builds a reset answering a raw packet: sequence is its X() plus one and the
        /// acknowledgement is its W(), so BuildReset uses flags 10.
        /// </summary>
        protected internal Xim s(byte[] data)
        {
            Xim packet = new Xim(data);
            Xim ret = BuildReset(packet.X() + 1, packet.W());
            return ret;
        }

        /// <summary>
        /// One pass of protocol work: drains incomingQueue through ProcessPacket, sends at most one
        /// bare acknowledgement for the batch, then runs the close-wait, keep-alive and retransmit
        /// checks.
        /// </summary>
        protected internal void Lj()
        {
            if (this.processing)
            {
                return;
            }
            try
            {
                this.processing = true;
                lock (this.elw)
                {
                    bool acknowledge = false;
                    long previous = this.receiveSequence;
                    while (true)
                    {
                        Xim packet = this.incomingQueue.e();
                        if (packet == null)
                        {
                            break;
                        }
                        // Any packet with a payload earns an acknowledgement, even a duplicate
                        // below receiveSequence, which is then skipped without processing.
                        if (packet.N() > 0)
                        {
                            acknowledge = true;
                            if (packet.W() < this.receiveSequence)
                            {
                                continue;
                            }
                        }
                        ProcessPacket(packet);
                    }
                    // An acknowledgement is also due when processing moved receiveSequence, for
                    // example after a SYN set it to the peer's initial sequence.
                    acknowledge = (acknowledge || previous != this.receiveSequence);
                    if (acknowledge)
                    {
                        Send(BuildPacket(null), false);
                    }
                }
                // The timer checks run outside elw but still inside the processing guard.
                CheckCloseWait();
                CheckKeepAlive();
                Retransmit();
                if (XYA.q() == ems)
                {
                    F();
                }
            }
            finally
            {
                this.processing = false;
            }
        }

        /// <summary>
        /// Checks that socket buffer is not blocked so that it can be written to.
        /// 
        /// 
        /// @returns bool true if socket send buffer is ready to accept new data, 
        /// false if buffer is blocked and we must wait for it to clear.
        /// </summary>
        protected internal bool Lq()
        {
            // Only a change from false to true calls nEo, so listeners hear once each time the
            // window reopens.
            if (!readyToSend)
            {
                if (!Li())
                {
                    readyToSend = false;
                }
                else if (WindowOpen())
                {
                    readyToSend = true;
                    nEo();
                }
            }
            return readyToSend;
        }

        private bool WindowOpen()
        {
            return stats.y();
        }

        /// <summary>
        /// Clock for every retransmit, keep-alive and close-wait deadline in this class.
        /// </summary>
        public static double GH()
        {
            return XiU.V();
        }

        /// <summary>
        /// Spins on a Stopwatch, calling F() each turn, for the milliseconds converted to ticks;
        /// with a Stopwatch.Frequency of 10,000,000, a value of 0.01 gives 100 ticks.
        /// </summary>
        private void Wait(double milliseconds)
        {
            double ticks = Math.Round(milliseconds / 1000.0 * (double)Stopwatch.Frequency);
            Stopwatch stopwatch = Stopwatch.StartNew();
            while (stopwatch.ElapsedTicks < ticks)
            {
                F();
            }
            stopwatch.Stop();
        }

        /// <summary>
        /// Marks large sends in stats (at least one segment, or 16384 bytes with TLS), then either
        /// hands the bytes to the secure layer and returns readyToSend, or splits them through
        /// SendSegments.
        /// </summary>
        private bool SendData(byte[] buffer, int offset, int length, bool blocking)
        {
            stats.A(length >= j() || (VK() && length >= 16384));
            if (this.secureLayer != null)
            {
                this.secureLayer.wB(buffer, offset, length, 0);
                return readyToSend;
            }
            return SendSegments(buffer, offset, length, blocking);
        }

        private void CreateCipher()
        {
            cipher = new Xin();
            cipher.T(encryptionAlgorithm, encryptionPassword, encryptionSalt, allowPlatformAes);
        }
        /// <summary>
        /// Creates the cipher on first use, calls its j with true for this range, and returns the
        /// bytes k produces.
        /// </summary>
        private byte[] Encrypt(byte[] buffer, int offset, int length)
        {
            if (cipher == null)
            {
                CreateCipher();
            }
            cipher.j(true, buffer, offset, length);
            return cipher.k(buffer, offset, length);
        }
        /// <summary>
        /// Mirrors Encrypt with false and c, over the whole array.
        /// </summary>
        private byte[] Decrypt(byte[] buffer)
        {
            if (cipher == null)
            {
                CreateCipher();
            }
            cipher.j(false, buffer, 0, buffer.Length);
            return cipher.c(buffer, 0, buffer.Length);

        }

        /// <summary>
        /// Splits the buffer into packets of at most r() bytes; for example, 3000 bytes with r() at
        /// 1411 give 1411, 1411 and 178. A null or empty buffer sends nothing and returns true.
        /// </summary>
        private bool SendSegments(byte[] buffer, int offset, int length, bool blocking)
        {
            if (buffer != null && buffer.Length != 0)
            {
                // Reset on each call and advanced per packet, so after a false return it tells Do
                // how many bytes went out.
                bytesWritten = 0;
                int maxPayload = r();
                int chunk = maxPayload > length ? length : maxPayload;
                while (chunk > 0)
                {

                    Xim packet = null;

                    // Each packet is built and sent under elw so that its sequence number and its
                    // position in unackedQueue agree.
                    lock (this.elw)
                    {
                        if (VB())
                        {
                            byte[] encrypted = Encrypt(buffer, bytesWritten + offset, chunk);
                            packet = BuildPacket(encrypted);
                        }
                        else
                        {
                            packet = BuildPacket(buffer, bytesWritten + offset, chunk);
                        }
                        Send(packet, true);
                    }
                    bytesWritten += chunk;
                    length -= chunk;
                    chunk = ((maxPayload > length) ? length : maxPayload);
                    F();
                    // Pacing: waits for whatever remains of stats.O() since this packet's send
                    // time when that remainder exceeds kxl.
                    double delay = stats.O() - (GH() - ((Xio)packet).r);
                    if (delay > (double)kxl)
                    {
                        Wait(delay);
                    }
                    // A full window either waits in 0.01 steps when blocking, or clears
                    // readyToSend and returns false with bytesWritten counting the packets already
                    // sent.
                    if (!WindowOpen())
                    {
                        stats.y("no window");
                        if (blocking)
                        {
                            while (!WindowOpen())
                            {
                                Wait(0.01);
                            }
                            continue;
                        }
                        readyToSend = false;
                        return false;
                    }
                }
                // A blocking send also calls RD until every tracked packet has been acknowledged.
                if (blocking)
                {
                    while (unackedQueue.r() > 0)
                    {
                        RD();
                    }
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// Builds a flags-18 packet, the flags BuildKeepAlive also uses, without advancing
        /// sendSequence or tracking it. A probe carries size minus 13 zero bytes; a reply carries
        /// the size as two big-endian bytes, so 2848 becomes 0x0B, 0x20.
        /// </summary>
        private void SendMtuProbe(int size, bool reply)
        {
            Xim probe = new Xim(18, eg(), this.ea(), sendSequence,
                    receiveSequence);
            probe.uN();

            if (reply)
            {
                byte[] payload = new byte[2];
                payload[1] = (byte)(size & 0xff);
                payload[0] = (byte)((size >> 8) & 0xff);
                probe.O(payload);
            }
            else
            {
                byte[] payload = new byte[size - 13];
                probe.O(payload);
            }

            Send(probe, false);
        }

        /// <summary>
        /// Keeps the largest confirmed size and passes it to stats, whose G() then changes the
        /// result of r().
        /// </summary>
        private void UpdateDetectedMtu(int size)
        {
            if (size > detectedMtu)
            {
                detectedMtu = size;
                stats.c(detectedMtu);
            }
        }

        private void Request(int request)
        {
            Execute(request, null, 0, 0);
        }

        private void Request(int request, byte[] data)
        {
            if (data != null)
            {
                Execute(request, data, 0, data.Length);
            }
            else
            {
                Execute(request, null, 0, 0);
            }
        }

        /// <summary>
        /// This does the heavy lifting of actually building and sending
        /// packets according to what the connection state is and what
        /// the user request type is.
        /// </summary>
        private void Execute(int request, byte[] data, int offset, int length)
        {
            // Requests run under an outer timer when emb is positive and emf is zero: SJ before,
            // and in the finally block emf is cleared and SR is called if base.t.
            bool timed = emb > 0 && emf == 0;
            if (timed)
            {
                SJ();
            }
            try
            {
                switch (request)
                {
                    // Active open: chooses a sequence, sends a tracked SYN (flags 1) so it is
                    // retransmitted, enters state 2 and starts the worker, all under elw.
                    case 1:
                        nuI(true);
                        lock (this.elw)
                        {

                            synSequence = InitialSequence();

                            sendSequence = this.synSequence + 1L;
                            this.Send(BuildSyn(false), true);
                            connectionState = 2;
                            StartWorker();
                        }

                        try
                        {
                            // With a positive Sp() or the Y sentinel this blocks until open;
                            // errors 201, 1006 and 1009 clear the state through GG before they
                            // propagate.
                            if (Sp() > 0 || data == Xij.Y)
                            {
                                while (!Li())
                                    RD();
                            }
                        }
                        catch (htc error)
                        {
                            if (error.q() == 201 || error.q() == 1006 || error.q() == 1009)
                            {
                                GG();
                            }
                            throw;
                        }

                        break;
                    // Send: blocks only when Sp() is positive; a false result in non-blocking mode
                    // becomes error 135 through naQ.
                    case 2:
                        if (SendData(data, offset, length, (Sp() > 0)) || Sp() != 0)
                            break;
                        this.naQ("Error: WOULDBLOCK, Please send data later.");
                        break;
                    // Close, chosen by state: idle does nothing, listening clears, a half-open
                    // handshake sends a reset and reports code 1, an open connection closes
                    // gracefully or at once, and a close already under way throws 1001.
                    case 3:
                        bool closeLocked = false;
                        try
                        {
                            // The lock flag lets the finally block release elw only if it was
                            // taken, including when cases 0 to 3 return from inside.
                            Monitor.Enter(this.elw, ref closeLocked);
                            switch (connectionState)
                            {
                                case 0:
                                    return;
                                case 1:
                                    GG();
                                    return;
                                case 2:
                                case 3:
                                    Send(BuildReset(sendSequence, -1), false);
                                    this.b(1, "Error - Disconnect is invoked.");
                                    GG();
                                    return;
                                case 4:
                                    // The kxm sentinel from SZ skips lingering: unacknowledged
                                    // packets are dropped, a reset is sent and the close is
                                    // reported at once.
                                    if (data == kxm)
                                    {
                                        unackedQueue.h();
                                        Send(BuildReset(sendSequence, -1), false);
                                        tS("Close the connection immediately.", 0, "OK");
                                        Ia(0, "OK");
                                        GG();
                                    }
                                    else
                                    {
                                        // A linger timeout is logged and calls IP, but the closing
                                        // reset below is still sent.
                                        if (Ld())
                                        {
                                            try
                                            {
                                                long deadline = XWP.V() + (long)lingerTime * 1000;
                                                while (unackedQueue.r() > 0)
                                                {
                                                    RD();
                                                    if (XWP.V() >= deadline)
                                                    {
                                                        throw new htc(201, "Linger timeout.");
                                                    }
                                                }
                                            }
                                            catch (htc error)
                                            {
                                                nat("Failed to send buffered data: " + htc.T(error));
                                                if (error.q() == 201)
                                                {
                                                    IP();
                                                }
                                            }
                                        }
                                        else if (unackedQueue.r() > 0)
                                        {
                                            v(1006, "There are unacknowledged packets.");
                                        }
                                        // After the reset the connection waits in state 5 for the
                                        // peer's reset or for CheckCloseWait.
                                        Send(BuildReset(sendSequence, -1), false);
                                        connectionState = 5;
                                        StartCloseWaitTimer();
                                    }
                                    break;
                                case 5:
                                    throw new htc(1001, "Connection closing.");
                            }
                        }
                        finally
                        {
                            if (closeLocked)
                            {
                                Monitor.Exit(this.elw);
                            }
                        }

                        // This wait for state 0 happens after elw is released, since WorkerLoop
                        // needs that lock to process the peer's reset.
                        if (Sp() > 0 || data == Xij.Y)
                        {
                            while (connectionState != 0)
                            {
                                RD();
                            }
                        }
                        break;
                    // Listen: picks sequences like the active open but sends nothing and waits in
                    // state 1 for a SYN.
                    case 4:
                        passiveOpen = true;
                        synSequence = InitialSequence();
                        sendSequence = synSequence + 1L;
                        connectionState = 1;
                        StartWorker();
                        break;
                    // Explicit keep-alive: throws 135 if the window is closed, otherwise sends one
                    // tracked flags-18 packet with a deadline of keepAliveInterval times 1000 and
                    // rearms the timer; a positive Sp() then waits for all acknowledgements.
                    case 5:
                        if (!WindowOpen())
                        {
                            naQ("Error: WOULDBLOCK, Please send keep alive later.");
                        }
                        bool keepAliveLocked = false;
                        try
                        {
                            Monitor.Enter(this.elw, ref keepAliveLocked);
                            Send(BuildKeepAlive(), true, keepAliveInterval * 1000);
                            ResetKeepAliveTimer();
                            if (HasLogOption(2))
                            {
                                nat("SendKeepAlive invoked, sent NUL to remote host.");
                            }
                            if (Sp() > 0)
                            {
                                while (unackedQueue.r() > 0)
                                {
                                    RD();
                                }
                            }
                        }
                        finally
                        {
                            if (keepAliveLocked)
                            {
                                Monitor.Exit(this.elw);
                            }
                        }
                        break;
                }
            }
            finally
            {
                if (timed)
                {
                    emf = 0L;
                    if (base.t)
                    {
                        SR();
                    }
                }
            }
        }

        private bool HasLogOption(int option)
        {
            return (logOptions & option) == option;
        }

        /// <summary>
        /// Returns the transport to state 0: clears all three queues, the send sequences, timers
        /// and readiness, then calls nuI(false), the counterpart of nuI(true) in the open request.
        /// receiveSequence and the peer's SYN values stay until the next handshake.
        /// </summary>
        protected internal void GG()
        {
            passiveOpen = false;
            sendSequence = (synSequence = 0L);
            outOfOrderQueue.h();
            unackedQueue.h();
            incomingQueue.h();
            closeWaitDeadline = 0.0;
            connectionState = 0;
            keepAliveDeadline = 0.0;
            readyToSend = false;
            nuI(false);

        }

        private void Send(Xim packet, bool track)
        {
            Send(packet, track, 0);
        }

        /// <summary>
        /// Encodes the packet before any bookkeeping. Tracked packets go to unackedQueue with a
        /// resend deadline Y and a send time r for pacing and statistics; untracked packets are
        /// sent once.
        /// </summary>
        private void Send(Xim packet, bool track, int timeout)
        {
            byte[] bytes = packet.uW();
            if (HasLogOption(1))
            {
                nat(packet.P(true));
            }

            if (track)
            {
                unackedQueue.naC(packet);
                double now = GH();

                // With now at 5000 and the default retransmitTimeout, Y becomes 6000; keep-alives
                // pass keepAliveInterval times 1000 instead.
                packet.Y = ((timeout <= 0) ? (now + (double)W()) : (now + (double)timeout));
                ((Xio)packet).r = now;
                stats.l(packet);
            }
            nax(bytes);
        }

        /// <summary>
        /// Handles one incoming packet according to connectionState, after counting it as activity.
        /// Replies are built from the packet's X() and W() values and the local sequences, and the
        /// state changes made here are what Execute's wait loops and Li observe.
        /// </summary>
        private void ProcessPacket(Xim packet)
        {
            OnPacketReceived();
            // With acceptData false, payload packets are dropped before logging unless G(), e() or
            // z() holds for them; they still reset the keep-alive timer.
            if (!acceptData && !packet.G() && !packet.e() && !packet.z() && packet.N() > 0)
            {
                return;
            }
            if (HasLogOption(1))
            {
                nat(packet.P(false));
            }
            switch (connectionState)
            {
                // Idle: anything but an e() packet is refused. With q() or z() the reset uses X()
                // plus one and no acknowledgement (flags 8); otherwise it uses sequence 0
                // acknowledging receiveSequence (flags 10).
                case 0:
                    if (!packet.e())
                    {
                        if (packet.q() || packet.z())
                        {
                            Send(BuildReset(packet.X() + 1, -1), false);
                        }
                        else
                        {
                            Send(BuildReset(0, receiveSequence), false);
                        }
                    }
                    break;
                // Listening: a G() packet supplies the peer's sequence and SYN values, is answered
                // with a tracked flags-3 SYN, and moves the connection to state 3; q() or z()
                // packets get a reset, and others are ignored.
                case 1:
                    if (!packet.e())
                    {
                        if (packet.q() || packet.z())
                        {
                            Send(BuildReset(packet.X() + 1, -1), false);
                        }
                        else if (packet.G())
                        {
                            receiveSequence = packet.W();
                            remoteInitialSequence = packet.W();
                            // Offsets 13, 15 and 17 hold the outstanding count, segment size and
                            // flags, the order in which BuildSyn writes the local values with k.
                            maxOutgoingOutstanding = packet.T(13);
                            maxOutgoingSegmentSize = packet.T(15);
                            remoteFlags = packet.T(17);
                            nat("SYN received. (MaxOutstandingCount=" + maxOutgoingOutstanding + ",MaxSegmentSize=" + maxOutgoingSegmentSize + ",SequencedDelivery=" + d() + ")");
                            Send(BuildSyn(true), true);
                            connectionState = 3;
                        }
                    }
                    break;
                // After an active open, a q() packet that does not acknowledge synSequence gets a
                // reset; this runs before the e() check, so the same packet can still be handled
                // below.
                case 2:
                    if (packet.q() && !packet.e() && packet.X() != synSequence)
                    {
                        Send(BuildReset(packet.X() + 1, -1), false);
                    }
                    if (packet.e())
                    {
                        // e() together with q() means the peer refused: the state is cleared and
                        // 1009 is reported through nfE.
                        if (packet.q())
                        {
                            tS("SSYN_RRST", 0, "connection refused");
                            GG();
                            nfE(new htc(1009, "Remote host refused the connecting request."));
                        }
                        break;
                    }
                    if (packet.G())
                    {
                        receiveSequence = packet.W();
                        remoteInitialSequence = packet.W();
                        maxOutgoingOutstanding = packet.T(13);
                        maxOutgoingSegmentSize = packet.T(15);
                        remoteFlags = packet.T(17);
                        nat("SYN received. (MaxOutstandingCount=" + maxOutgoingOutstanding + ",MaxSegmentSize=" + maxOutgoingSegmentSize + ",SequencedDelivery=" + d() + ")");
                        // A G() packet with q() completes the open in one step: it acknowledges
                        // the SYN, enters state 4, sends a bare acknowledgement and hands the TLS
                        // start and completion report to the thread pool through
                        // CompleteHandshake.
                        if (packet.q())
                        {
                            Acknowledge(packet.X());
                            connectionState = 4;
                            Send(BuildPacket(null), false);
                            ResetKeepAliveTimer();
                            if (printDebugStats)
                            {
                                StartStatsThread();
                            }
                            ThreadPool.QueueUserWorkItem(CompleteHandshake);
                        }
                        else
                        {
                            // A G() packet without q() is answered as if this side were listening:
                            // the pending SYN is dropped from unackedQueue and replaced with a
                            // tracked flags-3 answer.
                            connectionState = 3;
                            unackedQueue.h();
                            Send(BuildSyn(true), true);
                        }
                    }
                    break;
                case 3:
                    {
                        // Only sequences above receiveSequence and at most twice
                        // maxIncomingOutstanding beyond it go on; with receiveSequence 100 and the
                        // default 800, that is 101 to 1700. Others get a bare acknowledgement.
                        if (packet.W() <= receiveSequence || packet.W() > (long)(receiveSequence + maxIncomingOutstanding * 2))
                        {
                            Send(BuildPacket(null), false);
                            break;
                        }
                        if (packet.e())
                        {
                            // A listener whose answer was refused returns to state 1 and keeps
                            // listening.
                            if (passiveOpen)
                            {
                                connectionState = 1;
                                break;
                            }
                            tS("RSYN_SACK_RRST", 0, "Connection Refused");
                            GG();
                        }
                        else if (packet.G())
                        {
                            // A G() packet repeating the peer's initial sequence is a duplicate
                            // and is ignored; any other one gets a reset and the connection is
                            // cleared.
                            if (packet.W() == remoteInitialSequence)
                            {
                                break;
                            }
                            Send(BuildReset(packet.X() + 1, -1), false);
                            tS("RSYN_SACK_RSYN", 0, "Connection Refused");
                            GG();
                        }
                        else if (packet.M())
                        {
                            Send(BuildReset(packet.X() + 1, -1), false);
                        }
                        else if (packet.q())
                        {
                            if (packet.X() != synSequence)
                            {
                                Send(BuildReset(packet.X() + 1, -1), false);
                            }
                            else
                            {
                                // The acknowledgement of this side's SYN completes the open: state
                                // 4, TLS mode set by GS, success reported through b(0) on this
                                // thread, then six untracked probes of 2848 up to 17088 bytes.
                                Acknowledge(packet.X());
                                connectionState = 4;
                                GS();
                                b(0, "OK");
                                ResetKeepAliveTimer();
                                int step;
                                for (step = 1; step <= 6; step++)
                                {
                                    SendMtuProbe(1424 * step * 2, false);
                                }
                                mtuProbeSent = true;
                                if (printDebugStats)
                                {
                                    StartStatsThread();
                                }
                                // A payload or z() packet carrying this final acknowledgement is
                                // received right away and acknowledged.
                                if (packet.N() > 0 || packet.z())
                                {
                                    Receive(packet);
                                    Send(BuildPacket(null), false);
                                }
                            }
                        }
                        break;
                    }
                case 4:
                    // Open: a z() packet with a payload is a probe or probe reply. A positive
                    // value read through T confirms a size; otherwise the probe is answered with
                    // its N() plus 13. The first such packet also triggers this side's own burst
                    // if it has not been sent.
                    if (packet.z() && packet.N() > 0)
                    {
                        int position = packet.T();
                        int size = packet.T(position);
                        if (size > 0)
                        {
                            UpdateDetectedMtu(size);
                        }
                        else
                        {
                            SendMtuProbe(packet.N() + 13, true);
                        }
                        if (!mtuProbeSent)
                        {
                            mtuProbeSent = true;
                            int step;
                            for (step = 1; step <= 6; step++)
                            {
                                SendMtuProbe(1424 * step * 2, false);
                            }
                        }
                    }
                    else
                    {
                        // Other packets at or below receiveSequence are ignored entirely,
                        // including any acknowledgement they carry.
                        if (packet.W() <= receiveSequence)
                        {
                            break;
                        }
                        if (packet.e())
                        {
                            tS("Remote host disconnected.", 0, "OK");
                            Ia(0, "OK");
                            GG();
                        }
                        else if (packet.z())
                        {
                            // z() packets without a payload go through Receive so that their
                            // sequence number is consumed in order.
                            Receive(packet);
                        }
                        else if (packet.G())
                        {
                            // A repeated peer SYN gets a bare acknowledgement; a different one
                            // gets a reset and closes the connection.
                            if (packet.W() == remoteInitialSequence)
                            {
                                Send(BuildPacket(null), false);
                            }
                            else
                            {
                                Send(BuildReset(packet.X() + 1, -1), false);
                                tS("Remote host disconnected.", 0, "OK");
                                Ia(0, "OK");
                                GG();
                            }
                        }
                        else
                        {
                            // Plain packets: q() acknowledges cumulatively up to X(), M() adds the
                            // numbers listed in uT(), and any payload above receiveSequence goes
                            // to Receive.
                            if (packet.q())
                            {
                                Acknowledge(packet.X());
                            }
                            if (packet.M())
                            {
                                AcknowledgeExtended(packet.X(), packet.uT());
                            }
                            if (packet.N() > 0 && packet.W() > receiveSequence)
                            {
                                Receive(packet);
                            }
                        }
                    }
                    break;
                // Closing: only the peer's e() packet matters; it stops the close-wait timer and
                // finishes the close.
                case 5:
                    if (!packet.e())
                    {
                        break;
                    }
                    StopCloseWaitTimer();
                    tS("Remote host disconnected.", 0, "OK");
                    Ia(0, "OK");
                    GG();
                    break;
            }
        }

        /// <summary>
        /// Runs on the thread pool after an active open: chooses the TLS mode, starts TLS through
        /// Gc, and reports success unless mode 1 was chosen and the connection is still not open
        /// afterwards.
        /// </summary>
        private void CompleteHandshake(Object state)
        {
            GS();
            Gc();
            if (kyq != 1 || Li())
            {
                b(0, "OK");
            }
        }

        /// <summary>
        /// The deadline is GH() plus closeWaitTimeout as stored.
        /// </summary>
        private void StartCloseWaitTimer()
        {
            if (HasLogOption(2))
            {
                nat("Starting CLOSE-WAIT timer.");
            }
            closeWaitDeadline = GH() + closeWaitTimeout;
        }

        private void StopCloseWaitTimer()
        {
            closeWaitDeadline = 0.0;
        }

        /// <summary>
        /// Every processed packet counts as activity: IP is called when V is false and emf is set,
        /// then the keep-alive deadline moves back.
        /// </summary>
        private void OnPacketReceived()
        {
            if (!((eBY)this).V && emf != 0L)
            {
                IP();
            }
            ResetKeepAliveTimer();
        }

        /// <summary>
        /// Arms the deadline only while open with keep-alive enabled; every other case clears it,
        /// which disables CheckKeepAlive.
        /// </summary>
        private void ResetKeepAliveTimer()
        {
            if (Li())
            {
                if (keepAliveEnabled)
                {
                    keepAliveDeadline = GH() + keepAliveTime * 1000;
                }
                else
                {
                    keepAliveDeadline = 0.0;
                }
                return;
            }
            keepAliveDeadline = 0.0;
        }

        /// <summary>
        /// Scans every unacknowledged packet for the smallest Y, or stores 0 when none remain,
        /// which lets the next Retransmit call scan.
        /// </summary>
        private void UpdateNextRetransmitTime()
        {
            if (unackedQueue.r() == 0)
            {
                nextRetransmitTime = 0.0;
                return;
            }
            Xim packet = unackedQueue.i();
            nextRetransmitTime = packet.Y;
            while (packet.lbl != null)
            {
                packet = packet.lbl;
                if (packet.Y < nextRetransmitTime)
                {
                    nextRetransmitTime = packet.Y;
                }
            }
        }

        /// <summary>
        /// Starting sequence from the clock: GH() modulo 65535, truncated to int; 1234567.8 gives
        /// 54937.
        /// </summary>
        private int InitialSequence()
        {
            int sequence = (int)(GH() % 65535.0);
            int result = sequence;
            return result;
        }

        /// <summary>
        /// Flags 1 for an opening SYN, or 3 with receiveSequence when answering one; the body
        /// carries maxIncomingOutstanding, maxIncomingSegmentSize and synFlags in that order. It
        /// always uses synSequence, so a repeated SYN keeps its number.
        /// </summary>
        private Xim BuildSyn(bool acknowledge)
        {
            Xim packet = new Xim(acknowledge ? 3 : 1, eg(), ea(),
                synSequence, acknowledge ? receiveSequence : 0);
            packet.k(maxIncomingOutstanding);
            packet.k(maxIncomingSegmentSize);
            packet.k(synFlags);
            packet.uN();
            return packet;
        }

        /// <summary>
        /// Flags 8, plus 2 when an acknowledgement is given; -1 means none and is sent as 0.
        /// sendSequence is not advanced.
        /// </summary>
        private Xim BuildReset(long sequence, long acknowledgement)
        {
            int flags = 8;
            Xim packet;
            if (acknowledgement == -1)
            {
                acknowledgement = 0L;
            }
            else
            {
                flags |= 2;
            }
            packet = new Xim(flags, eg(), ea(), sequence, acknowledgement);
            packet.uN();
            return packet;
        }

        /// <summary>
        /// Flags 18 with the current sequences; sendSequence advances afterwards, so the peer's
        /// Receive consumes one number per keep-alive.
        /// </summary>
        private Xim BuildKeepAlive()
        {
            Xim packet = new Xim(18, eg(), ea(), sendSequence, receiveSequence);
            packet.uN();
            sendSequence = this.NextSequence(sendSequence);
            return packet;
        }

        private Xim BuildPacket(byte[] data)
        {
            Xim packet = BuildPacket(data, 0, (data != null) ? data.Length : 0);
            return packet;
        }

        /// <summary>
        /// Flags become 6 when out-of-order packets are held, EACK is on and at least 4 bytes of
        /// room remain under r(). The W() of held packets are then appended at 4 bytes each while
        /// room lasts: r() at 1411 and a 1400-byte payload leave 11 bytes, room for two. Only a
        /// non-empty payload advances sendSequence.
        /// </summary>
        private Xim BuildPacket(byte[] data, int offset, int length)
        {
            int flags = 2;
            int room = r() - length;
            if (room >= 4 && eackEnabled && outOfOrderQueue.r() > 0)
            {
                flags |= 6;
            }
            Xim packet = new Xim(flags, eg(), ea(), this.sendSequence, this.receiveSequence);
            Xim pending = outOfOrderQueue.i();
            while (room >= 4 && pending != null)
            {
                packet.c(pending.W());
                room -= 4;
                pending = pending.lbl;
            }
            packet.uN();
            if (data != null && length > 0)
            {
                packet.G(data, offset, length);
                sendSequence = this.NextSequence(sendSequence);
            }
            return packet;
        }

        /// <summary>
        /// Plain increment with no wraparound.
        /// </summary>
        private long NextSequence(long sequence)
        {
            return sequence + 1;
        }

        /// <summary>
        /// Accepts a packet exactly one above receiveSequence, then releases consecutive packets
        /// from outOfOrderQueue and discards stale ones there; a later packet is parked and an
        /// older one dropped. With receiveSequence 10 and 12 and 13 parked, an arriving 11 ends at
        /// 13.
        /// </summary>
        private void Receive(Xim packet)
        {
            long next = NextSequence(this.receiveSequence);
            // In sequenced mode payloads are delivered only in order, including those released
            // from the queue. Otherwise each payload is delivered on arrival even when parked, and
            // the queue only tracks numbers for acknowledgement.
            if (d())
            {
                if (packet.W() == next)
                {
                    receiveSequence = next;
                    if (packet.N() > 0)
                    {
                        Deliver(packet.uX());
                    }
                    for (Xim queued = outOfOrderQueue.i(); queued != null; queued = queued.lbl)
                    {
                        next = NextSequence(receiveSequence);
                        if (queued.W() == next)
                        {
                            receiveSequence = next;
                            if (queued.N() > 0)
                            {
                                Deliver(queued.uX());
                            }
                            outOfOrderQueue.nam(queued);
                            continue;
                        }
                        if (queued.W() <= receiveSequence)
                        {
                            outOfOrderQueue.nam(queued);
                            continue;
                        }
                        break;
                    }
                }
                else
                {
                    if (packet.W() <= receiveSequence)
                    {
                        return;
                    }
                    outOfOrderQueue.naC(packet);
                }
            }
            else
            {
                if (packet.W() == next)
                {
                    receiveSequence = next;
                    for (Xim queued = outOfOrderQueue.i(); queued != null; queued = queued.lbl)
                    {
                        next = NextSequence(receiveSequence);
                        if (queued.W() == next)
                        {
                            receiveSequence = next;
                            outOfOrderQueue.nam(queued);
                            continue;
                        }
                        if (queued.W() <= receiveSequence)
                        {
                            outOfOrderQueue.nam(queued);
                            continue;
                        }
                        break;
                    }
                }
                else
                {
                    if (packet.W() <= receiveSequence)
                    {
                        return;
                    }
                    outOfOrderQueue.naC(packet);
                }
                if (packet.N() > 0)
                {
                    Deliver(packet.uX());
                }
            }
        }

        /// <summary>
        /// With a secure layer, received bytes are first decrypted when a password is set and then
        /// fed to secureLayer.KI, whose plaintext comes back through Km; without one they go
        /// straight to Dispatch.
        /// </summary>
        private void Deliver(byte[] data)
        {
            if (secureLayer != null)
            {
                if (VB())
                {
                    data = Decrypt(data);
                }
                secureLayer.KI(data, 0, data.Length);
            }
            else
            {
                Dispatch(data);
            }
        }

        /// <summary>
        /// Decrypts here only without a secure layer, since Deliver has already done it otherwise;
        /// listener exceptions go to nfE so that nav still runs.
        /// </summary>
        private void Dispatch(byte[] data)
        {
            if (VB() && secureLayer == null)
            {
                data = Decrypt(data);
            }
            if (dataListener != null)
            {
                try
                {
                    if (dataListener != null)
                    {
                        dataListener.nuC(data);
                    }
                }
                catch (Exception error)
                {
                    nfE(error);
                }
            }
            nav(data);
        }

        /// <summary>
        /// Once the close-wait deadline passes, the close is reported and the state cleared without
        /// waiting any longer for the peer.
        /// </summary>
        private void CheckCloseWait()
        {
            if (closeWaitDeadline > 0.0 && GH() > closeWaitDeadline)
            {
                tS("CLOSE-WAIT timer expired, closing the connection.", 0, "OK");
                Ia(0, "OK");
                GG();
                if (HasLogOption(2))
                {
                    nat("CLOSE-WAIT timer expired, connection closed.");
                }
            }
        }

        /// <summary>
        /// When the deadline passes, sends one tracked flags-18 packet and rearms; if it stays
        /// unanswered, Retransmit gives up after keepAliveRetryCount resends.
        /// </summary>
        private void CheckKeepAlive()
        {
            if (keepAliveDeadline > 0.0 && GH() > keepAliveDeadline)
            {
                Send(BuildKeepAlive(), true, keepAliveInterval * 1000);
                ResetKeepAliveTimer();
                if (HasLogOption(2))
                {
                    nat("KEEP-ALIVE timer expired, sent NUL to remote machine.");
                }
            }
        }

        /// <summary>
        /// Resends each unacknowledged packet whose Y has passed, raising lbj each time. Past the
        /// limit, keepAliveRetryCount for z() packets and c() for others, it reports 1009 or 1006
        /// through nfE and returns without updating nextRetransmitTime.
        /// </summary>
        private void Retransmit()
        {
            double now = GH();
            if (now <= nextRetransmitTime)
            {
                return;
            }
            for (Xim packet = unackedQueue.i(); packet != null; packet = packet.lbl)
            {
                if (packet.Y > now)
                {
                    continue;
                }
                packet.lbj++;
                if (packet.z())
                {
                    if (packet.lbj > keepAliveRetryCount)
                    {
                        nfE(new htc(1009, "Remote host is unresponsive - assumed disconnected."));
                        return;
                    }
                }
                else if (packet.lbj > c())
                {
                    nfE(new htc(1006, "Remote host is unresponsive."));
                    return;
                }
                if (HasLogOption(2))
                {
                    nat("[" + z() + "] Retransmit: seq=" + packet.W() + "  times=" + packet.lbj);
                }
                // Send errors are swallowed so the scan goes on, and the next deadline is still
                // set.
                try
                {
                    Send(packet, false);
                }
                catch (Exception)
                {
                }
                // Next wait is keepAliveInterval times 1000 for z(), W() times lbj for G(), and
                // W() times 2 to the lbj otherwise; with the defaults a data packet waits 2000,
                // 4000 and 8000 after its first three resends.
                long interval = 0L;
                if (packet.z())
                {
                    interval = keepAliveInterval * 1000;
                }
                else if (packet.G())
                {
                    interval = W() * packet.lbj;
                }
                else
                {
                    interval = (long)((double)W() * Math.Pow(2.0, packet.lbj));
                }
                packet.Y = now + (double)interval;
            }
            UpdateNextRetransmitTime();
        }

        private void StartWorker()
        {
            if (useWorkerThread)
            {
                new Thread(WorkerLoop).Start();
            }
        }

        /// <summary>
        /// Runs Lj under elw until the state returns to 0, calling XYA.l with elw and 1 between
        /// passes.
        /// </summary>
        private void WorkerLoop()
        {
            while (connectionState != 0)
            {
                lock (this.elw)
                {
                    this.Lj();
                    XYA.l(this.elw, 1);
                }
            }
            if (HasLogOption(2))
            {
                nat("Sender thread exited.");
            }
        }

        /// <summary>
        /// Completion report: code 0 also seeds stats.r with the outgoing segment size, sets
        /// readyToSend and calls nEo.
        /// </summary>
        protected internal virtual void b(int code, string description)
        {
            if (code == 0)
            {
                tS("Remote host connection complete.", code, "OK");
            }
            Iv(code, description);
            if (code == 0)
            {
                stats.r(this.j());
                readyToSend = true;
                nEo();
            }
        }

        /// <summary>
        /// Cumulative: removes packets from the head while their sequence is at most the
        /// acknowledged one; with 5, 6 and 7 queued, acknowledging 6 removes 5 and 6. Only the
        /// exact match goes to stats.b, and nextRetransmitTime is refreshed only if something was
        /// removed.
        /// </summary>
        private void Acknowledge(long sequence)
        {
            bool removed = false;
            Xim packet = unackedQueue.i();
            Xim acknowledged = null;
            stats.P();
            while (packet != null)
            {
                if (packet.W() == sequence)
                {
                    acknowledged = packet;
                }
                else if (packet.W() > sequence)
                {
                    break;
                }
                stats.k(packet);
                unackedQueue.nam(packet);
                packet = packet.lbl;
                removed = true;
            }
            if (removed)
            {
                if (acknowledged != null)
                {
                    stats.b(acknowledged);
                }
                UpdateNextRetransmitTime();
            }
        }

        /// <summary>
        /// Handles the selective list that follows a cumulative acknowledgement; an empty list does
        /// nothing. Each number is searched from the current position and, when found, passed to
        /// stats.k. Packets below both the first listed number and sequence then get Y 0 and lbj
        /// lowered by one, so the next Retransmit resends them without counting the try.
        /// </summary>
        private void AcknowledgeExtended(long sequence, long[] sequences)
        {
            if (sequences.Length == 0)
            {
                return;
            }
            long first = sequences[0];
            double now = GH();
            Xim packet = unackedQueue.i();
            Xim acknowledged = null;
            if (packet != null)
            {
                stats.P();
                for (int index = 0; index < sequences.Length; index++)
                {
                    packet.Y = now;
                    Xim found = unackedQueue.G(packet, sequences[index]);
                    if (found != null)
                    {
                        stats.k(found);
                        if (sequence == found.W())
                        {
                            acknowledged = found;
                        }
                        if (found.lbl != null)
                        {
                            packet = found.lbl;
                        }
                    }
                }
                if (acknowledged != null)
                {
                    stats.b(acknowledged);
                }
            }
            for (packet = unackedQueue.i(); packet != null; packet = packet.lbl)
            {
                if (packet.W() >= first)
                {
                    break;
                }
                if (packet.W() < sequence)
                {
                    packet.Y = 0.0;
                    packet.lbj--;
                    nextRetransmitTime = 0.0;
                }
            }
        }

        /// <summary>
        /// Datagrams from any host or port other than the connected peer are ignored.
        /// </summary>
        public override void KE(byte[] data, String host, int port)
        {
            if (ea() != port || !host.Equals(this.eW()))
            {
                return;
            }
            W(data);
        }
        public virtual void tY(int code, String description, String detail)
        {
        }

        public virtual void nfx()
        {
        }

        /// <summary>
        /// Empty hooks for subclasses: nat receives log text, tS, Iv and Ia receive status reports,
        /// nav each payload and nEo the ready-to-send signal.
        /// </summary>
        public virtual void nat(String message)
        {
        }
        public virtual void Iv(int code, String description)
        {
        }
        public virtual void tS(String message, int code, String description)
        {
        }
        public virtual void nav(byte[] data)
        {
        }
        public virtual void Ia(int code, String description)
        {
        }
        public virtual void nEo()
        {
        }

        /// <summary>
        /// Plaintext from the secure layer: a copy of the given range goes to Dispatch, and the
        /// full length is returned.
        /// </summary>
        public int Km(byte[] buffer, int offset, int length)
        {
            byte[] array = eBg.elh;
            if (length > 0)
            {
                array = XYn.q(buffer, offset, length);
                Dispatch(array);
            }
            return length;
        }

        /// <summary>
        /// Sends a range through repeated non-blocking SendSegments calls. After a false return it
        /// skips the bytesWritten already sent and polls Lq every kxl: 5000 bytes with 2822
        /// accepted before the window filled resume at offset plus 2822 for 2178.
        /// </summary>
        public void Do(byte[] buffer, int offset, int length, int unused, int written)
        {
            int result = 0;
            while (result < length)
            {
                if (SendSegments(buffer, offset + result, length - result, false))
                {
                    result = length;
                    continue;
                }
                result += bytesWritten;
                while (!Lq())
                {
                    Wait(kxl);
                }
            }

            // bytesWritten ends up holding the caller's written value, so LG() reports that number
            // afterwards.
            bytesWritten = written;
        }

        public void nwZ(byte[] data)
        {
        }
        public void nEf(htc error)
        {
        }

        /// <summary>
        /// Marks the secure layer as finished; Li relies on this when VK() is true, and StartSsl's
        /// wait loop stops on it.
        /// </summary>
        public void nnK()
        {
            a = 3;
        }
        public void nEn(bool value)
        {
        }
        public void nnx()
        {
            RD();
        }
        /// <summary>
        /// Builds either the platform layer htS or the internal layer hek, depending on c(), and
        /// configures it under elw. With a positive timeout it then drives nfa until a reaches 3 or
        /// the state changes; if the connection is not open it rethrows the layer's stored error or
        /// 32000, otherwise it records the negotiated details.
        /// </summary>
        private bool StartSsl(int timeout)
        {
            bool result;
            lock (this.elw)
            {
                bool useInternal = ((eBg)this).c();
                bool check = useInternal;
                if (!check)
                {
                    htS platformLayer = new htS(sslClient, sslModeFlag, Gz(),
                        Vx(), GO(), sslCompatFlag, kyv, sslChainFlag);
                    secureLayer = platformLayer;
                    platformLayer.T(alpnExtension);
                    check = (sslState == null || sslState is htA);
                    if (!check)
                    {
                        sslState = null;
                    }
                }
                else
                {
                    hek internalLayer = new hek(VP(), GO());
                    secureLayer = internalLayer;
                    internalLayer.l(allowPlatformAes);
                    internalLayer.G(tls12SignatureAlgorithms);
                    internalLayer.h(tls12SupportedGroups);
                    internalLayer.j(tls13SignatureAlgorithms);
                    internalLayer.W(tls13SupportedGroups);
                    internalLayer.e(tls13KeyShareGroups);
                    internalLayer.X(alpnExtension);
                    internalLayer.N(allowWeakDhKeys);
                    internalLayer.sT(eY);
                }
                secureLayer.nEY(this);
                secureLayer.nEC(kzk);
                secureLayer.nEB(Ga());
                secureLayer.nEm(sslState);
                secureLayer.nEg(sslContext);
                secureLayer.nEH(kyx);
                // The server role passes eJ(), the client role ex().
                secureLayer.nEa((!sslClient) ? eJ() : ex());
                secureLayer.nEL(sslCompatFlag);
                secureLayer.nEI(sslChainFlag);
                secureLayer.nEv(kyw);
                secureLayer.nES(sslVerifyFlag);
                secureLayer.nEt(this);
                if (timeout > 0)
                {
                    // The deadline is timeout times 1000 on the XWP.V() clock, and each nfa call
                    // receives the time that remains.
                    long deadline = XWP.V() + (long)(timeout * 1000);
                    int startState = connectionState;
                    while (a != 3 && connectionState == startState)
                    {
                        nfa((int)(deadline - XWP.V()));
                    }
                    if (connectionState != 4)
                    {
                        if (!useInternal)
                        {
                            htS failedPlatform = (htS)(object)secureLayer;
                            check = (((eBg)failedPlatform).A() != null);
                            if (check)
                            {
                                throw ((eBg)failedPlatform).A();
                            }
                        }
                        else
                        {
                            hek failedInternal = (hek)(object)secureLayer;
                            check = (failedInternal.hwk != null);
                            if (check)
                            {
                                throw failedInternal.hwk;
                            }
                        }
                        throw new htc(32000, "Remote host disconnected during SSL negotiation.");
                    }
                    if (!useInternal)
                    {
                        negotiatedInfo = ((htS)(object)secureLayer).V();
                    }
                    else
                    {
                        negotiatedInfo = ((hek)(object)secureLayer).nnR();
                    }
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Copies sslStartMode into kyq, treating 0 as 1.
        /// </summary>
        internal virtual void GS()
        {
            kyq = ((sslStartMode != 0) ? sslStartMode : 1);
        }

        /// <summary>
        /// Timeout is 20 unless emf is set, when emb is used, and a positive nEY() overrides both.
        /// Mode 1 starts TLS at once; mode 2 starts only when a is 2 and otherwise moves a from 1
        /// to 2. Errors go to nfE instead of the caller.
        /// </summary>
        public void Gc()
        {
            try
            {
                int timeout = (emf == 0L) ? 20 : emb;
                if (nEY() > 0)
                {
                    timeout = nEY();
                }
                switch (kyq)
                {
                    case 1:
                        StartSsl(timeout);
                        break;
                    case 2:
                        switch (a)
                        {
                            case 2:
                                StartSsl(timeout);
                                break;
                            case 1:
                                a = 2;
                                break;
                        }
                        break;
                }
            }
            catch (Exception error)
            {
                nfE(error);
            }
        }

        public void KW(int value)
        {
            eY = value;
        }
        public bool Ga()
        {
            return sslReuseFlag;
        }
        public void Ks(bool value)
        {
            sslReuseFlag = value;
        }
        public eLA Gy()
        {
            return kzk;
        }
        public void Kz(eLA value)
        {
            kzk = value;
        }

        public void bJ(int value)
        {
            kyu = value;
        }
        public int GO()
        {
            return kyu;
        }

        public int Gf()
        {
            return kyx;
        }
        public void bK(int value)
        {
            kyx = value;
        }

        public void bb(eLA value)
        {
            remoteCertificate = value;
        }
        public eLA Gr()
        {
            return kzj;
        }

        public eLA Gj()
        {
            return trustedCertificate;
        }

        public bool Gu()
        {
            return acceptAnyCertificate;
        }
        public String Gq()
        {
            return kyw;
        }

        public void bP(String value)
        {
            kyw = value;
        }
        public void bi(int value)
        {
            kyt = value;
        }

        public int Gz()
        {
            return kyt;
        }
        public String VH()
        {
            return tls12SupportedGroups;
        }

        public void bd(String value)
        {
            tls12SupportedGroups = value;
        }
        public String VL()
        {
            return tls13SignatureAlgorithms;
        }

        public void bx(String value)
        {
            tls13SignatureAlgorithms = value;
        }
        public String VG()
        {
            return tls13KeyShareGroups;
        }

        public void bN(String value)
        {
            tls13KeyShareGroups = value;
        }
        public String VV()
        {
            return tls13SupportedGroups;
        }

        public void bO(String value)
        {
            tls13SupportedGroups = value;
        }
        public bool Vi()
        {
            return sslChainFlag;
        }

        public void bG(bool value)
        {
            sslChainFlag = value;
        }
        public bool Vt()
        {
            return sslCompatFlag;
        }

        public void bl(bool value)
        {
            sslCompatFlag = value;
        }
        public bool VP()
        {
            return sslClient;
        }

        public void bT(bool value)
        {
            sslClient = value;
        }
        public bool Ve()
        {
            return sslVerifyFlag;
        }

        public void br(bool value)
        {
            sslVerifyFlag = value;
        }
        public void bm(int value)
        {
            sslStartMode = value;
        }

        public int Vn()
        {
            return sslStartMode;
        }

        /// <summary>
        /// True whenever TLS is configured; every mode but 3 counts.
        /// </summary>
        public bool VK()
        {
            return sslStartMode != 3;
        }

        /// <summary>
        /// Writes the static eBg.O, so the choice applies to every instance; "Internal" selects
        /// false.
        /// </summary>
        public void bv(String provider)
        {
            lock (this.elw)
            {
                if (XYn.lj(provider, "Internal"))
                {
                    eBg.O = false;
                }
                else
                {
                    eBg.O = true;
                    kzh = XYn.nmD(provider);
                }
            }
        }
        /// <summary>
        /// Reports "Internal" when c() is true, a fixed platform provider name when kzh is "*", and
        /// kzh otherwise.
        /// </summary>
        public String Vx()
        {
            if (((eBg)this).c())
            {
                return "Internal";
            }
            if (kzh.Equals("*"))
            {
                return "Microsoft Unified Security Protocol Provider";
            }
            return kzh;
        }

        /// <summary>
        /// Copies only the chain flag from the other connection.
        /// </summary>
        public void bh(Xij other)
        {
            bG(other.Vi());
        }

        public virtual int nEY()
        {
            return kyr;
        }

        public virtual void naa(int value)
        {
            kyr = value;
        }

        /// <summary>
        /// Forwards to the owner when there is one; otherwise the message is dropped.
        /// </summary>
        public virtual void x(String message)
        {
            if (owner != null)
            {
                owner.x(message);
            }
        }

        /// <summary>
        /// Accept-any wins outright. Otherwise trustedCertificate and then kzj are compared byte
        /// for byte with the presented encoding, and a stored encoding equal to hej.Y accepts at
        /// once. The certificate is then stored with bb, and the owner, if any, sees accept[0] last
        /// and may change it.
        /// </summary>
        public virtual void f(byte[] certificateData, String serverName, String certificateInfo, String errors, bool[] accept)
        {
            eLA trusted = Gj();
            eLA cert = new eLA(certificateData);
            if (Gu())
            {
                accept[0] = true;
            }
            else
            {
                if (trusted != null)
                {
                    byte[] encoded = trusted.eL();
                    // An accept[0] already true on entry is kept, and an empty stored encoding is
                    // skipped.
                    if (!accept[0] && encoded.Length > 0)
                    {
                        if (XYn.z(encoded, hej.Y))
                        {
                            accept[0] = true;
                        }
                        else
                        {
                            accept[0] = XYn.b(encoded, cert.eL());
                        }
                    }
                }
                if (!accept[0] && Gr() != null)
                {
                    byte[] encoded = Gr().eL();
                    if (encoded.Length > 0)
                    {
                        if (XYn.z(encoded, hej.Y))
                        {
                            accept[0] = true;
                        }
                        else
                        {
                            accept[0] = XYn.b(encoded, cert.eL());
                        }
                    }
                }
            }
            bb(cert);
            if (this.owner != null)
            {
                this.owner.f(certificateData, serverName, certificateInfo, errors, accept);
            }
        }

        public void bQ(String value)
        {
            encryptionAlgorithm = value;
        }
        public String Vd()
        {
            return encryptionAlgorithm;
        }

        public void bE(String value)
        {
            encryptionPassword = value;
        }
        public String VW()
        {
            return encryptionPassword;
        }

        /// <summary>
        /// Payload encryption is on exactly when encryptionPassword is non-empty.
        /// </summary>
        public bool VB()
        {
            return !(encryptionPassword == null || encryptionPassword.Length <= 0);
        }

        public int Vm()
        {
            return ee;
        }

        public string VS()
        {
            return kzx;
        }

        public String Vc()
        {
            return kzy;
        }

        // TURN relayed address
        public String Va()
        {
            return kzz;
        }

        // TURN user name
        public string Vy()
        {
            return w;
        }

        // Server realm
        public string VO()
        {
            return K;
        }
        /// <summary>
        /// Relays through TURN: when a channel is known for this host and port the data goes
        /// through p.V, otherwise p.l receives the address; throws when TURN is off.
        /// </summary>
        public void s(String host, int port, byte[] data)
        {
            if (!laa)
            {
                throw new htc("TURN is not enabled");
            }
            String peer = FindChannel(host, port);

            if (!XYn.nHS(peer))
            {
                p.V(peer, data);
            }
            else
            {
                p.l(host, port, data);
            }
        }
        /// <summary>
        /// Looks up lab with a lower-cased host:port key, so "HostA" and 3478 give "hosta:3478";
        /// returns "" when no entry exists.
        /// </summary>
        private String FindChannel(String host, int port)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(host.ToLower(CultureInfo.InvariantCulture));
            sb.Append(":");
            sb.Append(port);
            String key = sb.ToString();
            var channel = XYA.e(this.lab, key);
            if (channel != null)
            {
                return channel.ToString();
            }
            else
            {
                return "";
            }
        }

    }
}
