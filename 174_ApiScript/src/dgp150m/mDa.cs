/*
 * Acts as the network client for one server. The constructor copies timeout, logging, the usessl
 * choice and optional firewall_* settings out of an mjB, and u sends one encoded mlg. u and t
 * share the state field. u clears response and sets state to 1 before writing. t collects incoming
 * bytes into response and sets state to 0 once complete, or to 2 with the caught exception. u
 * keeps calling this.d() until state leaves 1.
 */
using System;
using System.Security.Cryptography;
using odbcdm;

namespace dgp150m {
    sealed class mDa : ao {
        private int state = 0; // zero: reply received; one: awaiting reply; two: connection error
        private mjo lastError = null;
        private mlm response = null;

        private string logFile;
        private int verbosity;

        private mjB connectionSettings;

        private static char[] HexDigits = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        // Constructors
        public mDa(string host, int port, mjB settings) {
            connectionSettings = settings;
            this.m(false);
            this.f(host);
            this.b(port);

            // timeout defaults to 30 and verbosity to 0 when absent. u compares verbosity against
            // 3 for text logging and 4 for hex dumps.
            Q(mPo.f(settings.vX("timeout"), 30));


            logFile = settings.vX("logfile");
            verbosity = mPo.f(settings.vX("verbosity"), 0);

            bool u = mPo.yi(settings.vX("usessl"), false);
            if (u) {
                l("AUTOMATIC");
            } else {
                l("NONE");
            }

            //Integrate Porxy setting

            string server = settings.vX("firewall_server");
            // Firewall settings apply only when firewall_server is given. The user and password
            // are set only when mPo.e(user) is false, and any firewall_type other than the four
            // listed leaves R uncalled.
            if (!mPo.Nl(server)) {
                x(server);
                this.e(mPo.H(settings, "firewall_port", "firewall"));
                string user = settings.vX("firewall_user");

                string password = settings.vX("firewall_password");
                if (!mPo.e(user)) {
                    g(user);
                    V(password);
                }

                string type = settings.vX("firewall_type");
                if (mBr.o(type, "none"))
                    R(0);
                else if (mBr.o(type, "tunnel"))
                    R(1);
                else if (mBr.o(type, "socks4"))
                    R(2);
                else if (mBr.o(type, "socks5"))
                    R(3);
            }
        }

        /// <summary>
        /// response.g() decides whether the bytes go to A or to d. Once response.m() holds, state
        /// drops to 0 and releases the wait loop in u. An mjo raised here sets state to 2 and keeps
        /// the exception for u to rethrow.
        /// </summary>
        public override void t(byte[] allPackets, bool packetChunked) {
            try {
                if (allPackets == null)
                    return;

                if (response == null)
                    response = new mlm();

                if (response.g())
                    response.A(allPackets);
                else
                    response.d(allPackets);
                if (response.m())
                    state = 0;
            } catch (mjo ee) {
                state = 2;
                lastError = ee;
            }
        }

        /// <summary>
        /// Writes the result of odbcdm.mlo._P back into password[0]. If that call throws,
        /// password[0] keeps its old value.
        /// </summary>
        public override void S(byte[] buffer, string serverName, string serverDisplayName, string serverVersion, bool[] password) {
            try {
                password[0] = odbcdm.mlo._P(connectionSettings, buffer, password[0]);
            } catch (Exception ee) {
            }
        }

        /// <summary>
        /// lastError and response are reset first, so nothing from an earlier request is returned.
        /// With sendMessageReq false, u returns null right after writing. Otherwise a positive j()
        /// sets a deadline through mPr, and passing it throws mDn.T, while j() of 0 or less waits
        /// with no limit.
        /// </summary>
        public mlm u(mlg OP, bool sendMessageReq) {
            lastError = null;
            this.response = null;
            state = 1;
            byte[] protocol = OP.x();

            try {
                if (verbosity >= 3) {
                    Log(OP.ToString(), 3);
                }
                if (verbosity >= 4) {
                    LogPacket(protocol, 4);
                }

                w(protocol);

                if (sendMessageReq) {
                    mPr TimerResult = null;
                    int TotTime = this.j();
                    if (TotTime > 0) {
                        TimerResult = mPr.m();
                        TimerResult.C(TotTime);
                    }

                    while (state == 1) {
                        if (TimerResult != null) {
                            if (TimerResult.R(mPr.m()) < 0) {
                                throw new mPB(mDn.T);
                            }
                        }
                        this.d();
                    }

                    if (state == 0) {
                        if (verbosity >= 4 && response != null) {
                            byte[] mlmByte = response.j();
                            if (verbosity >= 4) {
                                LogPacket(mlmByte, 4);
                            }
                        }
                        return response.i();
                    } else {
                        // state == 2
                        if (lastError != null) {
                            throw lastError;
                        } else {
                            throw new mPB(mDn.E);
                        }
                    }
                }
                return null;
            } finally {
                // Runs on every exit, including timeouts and rethrown errors, and logs whatever
                // reply has been collected.
                if (verbosity >= 3 && response != null)
                    Log(response.ToString(), 3);
            }
        }

        /// <summary>
        /// Writes only when logfile was set. Any exception while writing is caught, so logging
        /// never ends a request.
        /// </summary>
        private void Log(string message, int level) {
            if (!mPo.Nl(logFile)) {
                try {
                    string logMode = mPo.yj(mPo.x(), mPo.C);

                    mUa knp = mUa.P(logFile);

                    knp.y(level, message, null);
                } catch (Exception ee) {
                }
            }
        }

        /// <summary>
        /// Writes each byte as two uppercase hex digits, high nibble first, separated by spaces,
        /// with a line break after every 16th byte. For example, byte 0x3C becomes "3C ".
        /// </summary>
        private void LogPacket(byte[] packet, int level) {
            mBU sb = new mBU();

            sb.Sr("Message Raw: \r\n");
            int counter = 1;
            for (int n = 0; n < packet.Length; n++) {
                byte packetByte = packet[n];
                sb.Sr(HexDigits[((packetByte & 0xF0) >> 4)]);
                sb.Sr(HexDigits[(packetByte & 0xF)]);
                sb.Sr(" ");
                if (counter % 16 == 0) {
                    sb.Sr("\r\n");
                }
                counter++;
            }
            Log(sb.ToString(), level);
        }
    }
}
