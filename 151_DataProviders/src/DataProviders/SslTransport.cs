/*
 * Carries a byte stream over a NativeConnection set to IMPLICIT, reusing a connection handed to
 * the constructor when one is given. Open creates both ByteQueues and creates a connection only
 * when none is held. It then applies the firewall, certificate, timeout and internalconfig
 * settings from the BlockContext before the final Yt(true). Write collects bytes in inputBuffer
 * for Flush. EnqueueInput adds received bytes to outputBuffer and pulses initFlag, so Read,
 * waiting in 20 millisecond steps, returns up to the requested length once any data is buffered or
 * the timeout passes.
 */
using System;
using System.Threading;

namespace DataProviders {
    internal class SslTransport : TransportBase, ITransportChannel {
        private NativeConnection ssh;
        private int timeout;
        private ByteQueue inputBuffer;
        private ByteQueue outputBuffer;
        private readonly object initFlag = new object();
        private int port;
        private string host;
        private BlockContext prop;
        private IMessageWriter logStream;
        private IErrorHandler messageCallback;

        public SslTransport(string host, int port, BlockContext properties, IErrorHandler callback, NativeConnection connection) {
            this.host = host;
            this.port = port;
            this.prop = properties;
            this.messageCallback = callback;
            // Open uses a supplied connection as it is, and host and port matter only when none
            // was given. After Close sets ssh to null, a later Open builds a new connection from
            // host and port.
            this.ssh = connection;
        }

        /// <summary>
        /// Sets a debugging log stream.
        /// </summary>
        /// <param name="stream"></param>
        public void SetCallback(IMessageWriter stream) {
            this.logStream = stream;
        }

        /// <exception cref="HttpTransportException"></exception>
        public override void Open() {
            try {
                this.inputBuffer = new ByteQueue();
                this.outputBuffer = new ByteQueue();
                if (this.ssh == null) {
                    this.ssh = new NativeConnection(this.host, this.port);
                }

                // These three calls run before the log stream and before every BlockContext
                // setting. The message callback is passed even when it is null.
                this.ssh.Z(this);
                this.ssh.i(this.messageCallback);
                this.ssh.Y();

                if (this.logStream != null) {
                    this.ssh.Yr(this.logStream);
                }

                string sslCert = this.prop.bV("SSLCert");
                string clientCert = this.prop.bV("SSLClientCert");
                string certSubject = this.prop.bV("SSLClientCertSubject");
                string certPassword = this.prop.bV("SSLClientCertPassword");
                string proxyServer = prop.bV("FirewallServer");
                int proxyPort = NameComparer.QR(prop.bV("FirewallPort"), 0);
                string proxyUser = prop.bV("FirewallUser");
                string proxyPassword = prop.bV("FirewallPassword");
                string proxyType = prop.bV("FirewallType");

                // Sets up the firewall proxy.
                if (!NameComparer.uh(proxyServer)) {
                    // Uses tunneling via a proxy server.
                    this.ssh.YK(proxyServer);
                    this.ssh.YO(proxyPort);
                    if (!NameComparer.uh(proxyUser)) {
                        this.ssh.YX(proxyUser);
                        this.ssh.Yw(proxyPassword);
                    }

                    if (StringHelper.r(proxyType, "none")) {
                        ssh.YQ(0);
                    } else if (StringHelper.r(proxyType, "tunnel")) {
                        ssh.YQ(1);
                    } else if (StringHelper.r(proxyType, "socks4")) {
                        ssh.YQ(2);
                    } else if (StringHelper.r(proxyType, "socks5")) {
                        ssh.YQ(3);
                    }
                }

                // With the default argument of 30 this is 30000. Read uses it as the length of its
                // deadline.
                this.timeout = NameComparer.QR(prop.bV("Timeout"), 30) * 1000;
                int certType = NameComparer.Fy(this.prop.bV("SSLClientCertType"));
                // SSLCert is always passed, even when empty. The client certificate, with its
                // type, password and subject, is passed only when NameComparer.uh(clientCert) is
                // false.
                this.ssh.F(sslCert);
                if (!NameComparer.uh(clientCert)) {
                    this.ssh.r(certType, clientCert, certPassword, certSubject);
                }

                // This transport sets IMPLICIT unconditionally, while the SSH tunnel sets EXPLICIT
                // only when UseSSL is true.
                this.ssh.Yg("IMPLICIT");
                if (this.prop.bt("internalconfig") > 0) {
                    // Entries 0 through count - 1 of internalconfig go to ssh.j in index order,
                    // after all named settings.
                    int configCount = this.prop.bt("internalconfig");
                    for (int index = 0; index < configCount; index++) {
                        ssh.j(this.prop.kH("internalconfig", index));
                    }
                }

                ssh.Yt(true);
            } catch (AnalysisException ex) {
                // Only AnalysisException is converted here, with no inner exception kept. Other
                // exception types propagate as thrown.
                throw new HttpTransportException(NameComparer.hJ(ex));
            }
        }

        /// <exception cref="HttpTransportException"></exception>
        public override void Close() {
            if (this.ssh != null) {
                this.ssh.O();
                this.ssh = null;
            }
        }

        /// <exception cref="HttpTransportException"></exception>
        public override int Read(byte[] buffer, int offset, int length) {
            int size = outputBuffer.O();

            /*
             * Waits until data is received or the timeout elapses.
             */
            long endTime = timeout + ArrayCopier.O();
            // The loop stops at the first buffered byte or at the deadline. There is no check for
            // a timeout of 0 or less here, unlike the socket transport.
            while (size == 0 && endTime > ArrayCopier.O()) {
                lock (initFlag) {
                    System.Threading.Monitor.Wait(this.initFlag, 20);
                    size = this.outputBuffer.O();
                }
            }

            lock (initFlag) {
                // Partial reads are allowed. Example: with 10 bytes buffered and length 4, the
                // method returns 4 and keeps 6. An empty buffer after the deadline returns 0.
                int toRead = size > length ? length : size;
                byte[] buf = this.outputBuffer.N(0, toRead);
                ArrayCopier.O(buf, 0, buffer, offset, toRead);
                outputBuffer.e(0, toRead);
                return toRead;
            }
        }

        /// <exception cref="HttpTransportException"></exception>
        public override void Write(byte[] buffer, int offset, int length) {
            try {
                this.inputBuffer.P(buffer, offset, length);
            } catch (AnalysisException ex) {
                throw new HttpTransportException(NameComparer.hJ(ex));
            }
        }

        /// <exception cref="HttpTransportException"></exception>
        public override void Flush() {
            try {
                // The whole of inputBuffer goes out in one YY call. inputBuffer.Y() runs only if
                // YY does not throw.
                byte[] buf = this.inputBuffer.K();
                ssh.YY(buf);
                this.inputBuffer.Y();
            } catch (System.Exception ex) {
                string message = null;
                // Only ClientException messages are matched. For any other exception type, the
                // original stays as the inner exception.
                if (ex is ClientException) {
                    message = ex.Message;
                }

                System.Exception cause = null;
                if (message != null) {
                    if (message.Equals("Action impossible while not connected.")) {
                        cause = new DatabricksException("Transport", message);
                    } else if (message.StartsWith("Connection failed: A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond")) {
                        cause = new DatabricksException("Transport", message);
                    } else if (message.StartsWith("Connection failed: An existing connection was forcibly closed") || message.StartsWith("Connection failed: Connection reset by peer")) {
                        cause = new DatabricksException("Transport", message);
                    } else if (message.StartsWith("Connection Closed")) {
                        cause = new DatabricksException("Transport", message);
                    } else if (message.Contains("An established connection was aborted by the software in your host machine")) {
                        cause = new DatabricksException("Transport", message);
                    }
                }

                throw new HttpTransportException(NameComparer.hJ(ex), (cause == null) ? ex : cause);
            }
        }

        /// <summary>
        /// Appends received data to the output buffer and wakes up a waiting reader.
        /// </summary>
        /// <param name="buf"> received data </param>
        public bool EnqueueInput(byte[] buf) {
            // Returns true in every case. The append happens under initFlag so that it cannot
            // interleave with Read's copy, and Pulse wakes a waiting reader.
            lock (initFlag) {
                outputBuffer.N(buf);
                System.Threading.Monitor.Pulse(initFlag);
                return true;
            }
        }

        /// <summary>
        /// Returns the socket connection state.
        /// </summary>
        /// <returns></returns>
        public override bool IsOpen() {
            // False whenever ssh is null, as after Close. Otherwise the result comes from ssh.K().
            return ssh != null && ssh.K();
        }

        protected override void OnDispose(bool disposing) {
            this.Close();
        }
    }

}
