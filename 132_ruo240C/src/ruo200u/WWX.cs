/*
 * Wraps a YSz instance around the transport and runs its handshake as a small state machine. The
 * constructor configures the instance from the settings. wV receives the bytes YSz produces,
 * carries the first two batches through transport.Py with code 18, feeds each reply back in, and
 * afterwards writes straight to the transport. Cz, wI and wh are allowed only once the state
 * reaches TRANS, and wh also needs a dispatcher set through Xk. hI decides whether a certificate
 * is accepted and logs the details.
 */
using System;

namespace ruo200u
{
    #region Type: ProviderTlsStream
    internal sealed class WWX : WWY, WWE
    {

        public WWX(WEl transport, WYY settings, WWH logger)
        {
            this.transport = transport;
            this.settings = settings;
            this.logger = logger;

            this.tls = new YSz(this, (object)this);

            this.tls.S(true);
            this.tls.K(4032);
            this.tls.p("*");

            this.tls.F("HostName=" + settings.L);
            this.tls.F("SSLIncludeCertChain=True");
            this.tls.F("ReuseSSLSession=False");
            // Debug output is turned on only when settings.h is 5 or more.
            if (settings.h >= 5)
            {
                this.tls.F("DebugEnabled=True");
            }
            if (!ruo200u.Xz.Ho(settings.d))
            {
                // A client certificate is set up only when settings.d is non-empty, and CA
                // certificates are added only when settings.G is non-empty.
                this.tls.M(settings.dja, settings.d, settings.djb, settings.x);
            }
            if (!ruo200u.Xz.Ho(settings.G))
            {
                this.tls.F("SSLServerCACerts=" + ruo200u.Xz.HP(settings.G));
            }

            this.state = NONE;
        }

        public void XE()
        {
            this.tls.F();
        }

        public void Cz(byte[] buffer, int offset, int count)
        {
            if (this.state != TRANS)
            {
                throw new Exception("The Tls handshake process has not been finished.");
            }
            this.tls.L(buffer, offset, count, 1);
        }

        public void wI(byte[] buffer, int offset, int count)
        {
            if (this.state != TRANS)
            {
                throw new Exception("The Tls handshake process has not been finished.");
            }
            this.tls.S(buffer, offset, count);
        }

        public void Xk(WWb ch)
        {
            this.dispatcher = ch;
        }

        public void wh(byte[] buffer, int offset, int count)
        {
            if (this.state != TRANS)
            {
                throw new Exception("The Tls handshake process has not been finished.");
            }
            if (this.dispatcher is null)
            {
                throw new Exception("The Dispatcher has not been set.");
            }
            this.dispatcher.wC(buffer, offset, count);
        }

        public void PV(int errorCode, string msg)
        {
            if (!(this.logger is null))
            {
                this.logger.PC("SSL|Tls error with code " + errorCode + ", " + msg, 0);
            }
        }

        public void z(byte[] certificate, string subjectRDN, string issuerRDN, string status, bool[] acceptFlag)
        {
        }

        public void Xz()
        {
        }

        /// <summary>
        /// Handshake traffic goes through Py, which returns the peer's reply. NONE sends the first
        /// batch and moves to INIT1, and INIT1 sends the second batch and ends at TRANS; only after
        /// that are bytes written straight to the transport with ww. INIT2 is held only while the
        /// second reply is fed back, and a call arriving in that state does nothing.
        /// </summary>
        public void wV(byte[] buffer, int offset, int count)
        {
            if (this.state == NONE)
            {
                // The bytes are copied first because Py takes a whole array, not a slice.
                var inp = new byte[count];

                FCu.M(buffer, offset, inp, 0, count);

                byte[] cliP1 = null;

                try
                {
                    cliP1 = this.transport.Py(inp, 18);
                }
                catch (Exception ex)
                {
                    if (!(this.logger is null))
                    {
                        this.logger.PC(ruo200u.Xz.eP(ex), 0);
                    }
                    // The error is logged and rethrown, which leaves the state at NONE.
                    throw;
                }

                this.state = INIT1;
                this.tls.S(cliP1, 0, cliP1.Length);
            }
            else if (this.state == INIT1)
            {
                var inp = new byte[count];
                FCu.M(buffer, offset, inp, 0, count);

                byte[] cliP2 = null;

                try
                {
                    cliP2 = this.transport.Py(inp, 18);

                    this.state = INIT2;
                }
                catch (Exception ex)
                {
                    if (!(this.logger is null))
                    {
                        this.logger.PC(ruo200u.Xz.eP(ex), 0);
                    }
                    throw;
                }

                this.tls.S(cliP2, 0, cliP2.Length);

                this.state = TRANS;
            }
            else if (this.state == TRANS)
            {
                this.transport.ww(buffer, offset, count);
            }
        }

        public void oI()
        {
        }

        /// <summary>
        /// acceptFlag is a one-element array used for both input and output. A certificate that is
        /// already accepted is left alone; otherwise WY.k checks it against the CA certificates
        /// from settings.G. An Ev thrown there is logged and leaves the flag as it was, and the
        /// certificate details are logged either way.
        /// </summary>
        public void hI(byte[] certificate, string subjectRDN, string issuerRDN, string status, bool[] acceptFlag)
        {
            try
            {
                if (!acceptFlag[0])
                {
                    acceptFlag[0] = WY.k(ruo200u.Xz.HP(this.settings.G), null, certificate, acceptFlag[0]);
                }
            }
            catch (Ev ex)
            {
                if (!(this.logger is null))
                {
                    this.logger.PC(FgF.M(ex), 0);
                }
            }

            if (!(this.logger is null))
            {
                this.logger.PC("SSLServerAuthentication", 2);
                if (!ruo200u.Xz.Ho(this.settings.G))
                {
                    this.logger.PC("User Authorized SSL Cert: [" + this.settings.G + "]", 3);
                }
                this.logger.PC("Server Cert: [" + ruo200u.Xz.eH(certificate) + "]", 3);
                this.logger.PC("Subject: " + subjectRDN, 3);
                this.logger.PC("Issuer: " + issuerRDN, 3);
                this.logger.PC("Status: " + status, 3);
                this.logger.PC("Accept: " + (acceptFlag[0] ? "true" : "false"), 3);
            }
        }

        public void XP(string status)
        {
            if (!(this.logger is null))
            {
                this.logger.PC("fireSSLStatus:" + status, 3);
            }
        }

        /// <summary>
        /// States advance only in the order NONE, INIT1, INIT2, TRANS, and state starts at NONE.
        /// </summary>
        static int @NONE = 0;
        static int @INIT1 = 1;
        static int @INIT2 = 2;
        static int @TRANS = 3;
        private readonly YSz tls;
        private readonly WEl transport;
        private readonly WYY settings;
        private readonly WWH logger;
        private WWb dispatcher;
        private int state;
    }
    #endregion
}
