/*
 * Carries a byte stream through an SSH connection, optionally with SSL on top, using buffers and a
 * monitor in the same way as the socket transport. Open creates both ByteQueues and the
 * NativeConnection. It then reads the SSH, authentication, client certificate, firewall, SSL,
 * timeout and internalconfig settings from the BlockContext and applies them in a fixed order,
 * ending with the Yt, Q and X calls. Write collects bytes in inputBuffer, and Flush passes them to
 * the connection. Received bytes reach outputBuffer through EnqueueInput, which pulses initFlag to
 * wake Read. Read returns up to the requested length once any data is buffered or the deadline
 * passes.
 */
namespace DataProviders {
    /// <summary>
    /// TSocket implementation with SSH wrapper channel support over the stream.
    /// </summary>
    internal class SshTunnelTransport : TransportBase, ISshTransportChannel {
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
        internal static char[] separators;

        public SshTunnelTransport(string host, int port, BlockContext properties, IErrorHandler callback) {
            this.host = host;
            this.port = port;
            this.prop = properties;
            this.messageCallback = callback;
        }

        /// <summary>
        /// Sets a debugging log stream.
        /// </summary>
        /// <param name="stream"></param>
        public void SetCallback(IMessageWriter stream) {
            this.logStream = stream;
        }

        /// <summary>
        /// Connects to the server.
        /// </summary>
        /// <exception cref="HttpTransportException"></exception>
        public override void Open() {
            try {
                this.inputBuffer = new ByteQueue();
                this.outputBuffer = new ByteQueue();

                // Initializes the SSH connection.
                this.ssh = new NativeConnection(this.host, this.port);
                ssh.K(true);
                ssh.Ya(this);
                // Verbosity only matters at 5 or more. At that level it adds LogSSHPackets=true,
                // and with UseSSL it also calls ssh.Y().
                int logLevel = NameComparer.QR(prop.bV("Verbosity"), 0);
                string sshServer = prop.bV("SSHServer");
                int sshPort = NameComparer.QR(prop.bV("SSHPort"), 22);
                string sshUser = prop.bV("SSHUser");
                string authMode = prop.bV("SSHAuthMode");
                string sshPassword = prop.bV("SSHPassword");
                string sshFp = prop.bV("SSHServerFingerPrint");
                int certType = NameComparer.Fy(prop.bV("SSHClientCertType"));
                string clientCert = prop.bV("SSHClientCert");
                string certPassword = prop.bV("SSHClientCertPassword");
                string certSubject = prop.bV("SSHClientCertSubject");
                string proxyServer = prop.bV("FirewallServer");
                int proxyPort = NameComparer.QR(prop.bV("FirewallPort"), 0);
                string proxyUser = prop.bV("FirewallUser");
                string proxyPassword = prop.bV("FirewallPassword");
                string proxyType = prop.bV("FirewallType");
                if (logStream != null) {
                    this.ssh.Yr(logStream);
                }

                // Unlike the socket and SSL transports, this one passes the message callback only
                // when it is not null.
                if (this.messageCallback != null) {
                    this.ssh.i(this.messageCallback);
                }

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

                this.timeout = NameComparer.QR(prop.bV("Timeout"), 30) * 1000;

                // Specifies the SSH settings.
                ssh.O(sshServer);
                ssh.X(sshPort);
                ssh.Q(sshUser);
                // SSHPassword is passed when SSHAuthMode is empty per NameComparer.uh or matches
                // Password per QO. So a connection with no mode set still sends the password.
                if (NameComparer.uh(authMode) || NameComparer.QO("Password", authMode)) {
                    ssh.r(sshPassword);
                }

                ssh.N(sshFp);

                // LogLevel 5 includes all SSH packet details.
                if (logLevel >= 5) {
                    ssh.j("LogSSHPackets=true");
                }

                // If a client certificate is used for public key
                // user authentication, loads the certificate.
                if (!NameComparer.uh(clientCert) && NameComparer.QO("Public_Key", authMode)) {
                    // The client certificate is loaded only when SSHClientCert is set and
                    // SSHAuthMode matches Public_Key. A certificate configured alongside Password
                    // mode is ignored.
                    ssh.P(certType, clientCert, certPassword, certSubject);
                }

                // Sets the authentication mode when one is specified.
                if (!NameComparer.uh(authMode)) {
                    // The mode is passed after the password and certificate, and only when it is
                    // set. An empty mode leaves ssh.v uncalled.
                    ssh.v(authMode);
                }

                // UseSSL defaults to false. When it is true, the SSL certificate settings are
                // applied on top of the SSH ones, EXPLICIT is set, and ssh.X() runs after ssh.Q()
                // below.
                bool useSsl = NameComparer.QG(prop.bV("UseSSL"), false);
                if (useSsl) {
                    string sslCert = prop.bV("SSLCert");
                    string sslClientCert = prop.bV("SSLClientCert");
                    string sslCertSubject = prop.bV("SSLClientCertSubject");
                    string sslCertPassword = prop.bV("SSLClientCertPassword");
                    int sslCertType = NameComparer.Fy(prop.bV("SSLClientCertType"));
                    ssh.F(sslCert);
                    if (!NameComparer.uh(sslClientCert)) {
                        ssh.r(sslCertType, sslClientCert, sslCertPassword, sslCertSubject);
                    }

                    if (logLevel >= 5) {
                        ssh.Y();
                    }

                    ssh.Yg("EXPLICIT");
                }

                // Applies the internal configuration settings.
                if (this.prop.bt("internalconfig") > 0) {
                    // Entries 0 through count - 1 of internalconfig go to ssh.j in index order,
                    // after all named SSH, firewall and SSL settings.
                    int configCount = this.prop.bt("internalconfig");
                    for (int index = 0; index < configCount; index++) {
                        ssh.j(this.prop.kH("internalconfig", index));
                    }
                }

                // These calls run only after every setting above has been applied. With useSsl,
                // X() follows Q().
                ssh.Yt(true);
                ssh.Q();
                if (useSsl) {
                    ssh.X();
                }
            } catch (AnalysisException ex) {
                // Only AnalysisException is converted here, and the original is not kept as the
                // inner exception. Other exception types propagate from Open exactly as thrown.
                throw new HttpTransportException(NameComparer.hJ(ex));
            }
        }

        /// <exception cref="HttpTransportException"></exception>
        public override void Close() {
            if (ssh != null) {
                ssh.O();
                ssh = null;
            }
        }

        /// <exception cref="HttpTransportException"></exception>
        public override int Read(byte[] buffer, int offset, int length) {
            int size = outputBuffer.O();
            /*
             * With shell mode, the connection is OPENED until the connection
             * passes the user authentication. So I need to wait until the data is received after the authentication.
             */
            long endTime = timeout + ArrayCopier.O();
            // Unlike the socket transport, the wait ends as soon as any byte is buffered, and the
            // deadline applies whatever timeout holds. With a timeout of 0, endTime equals the
            // first ArrayCopier.O() reading, so the loop can end without waiting at all.
            while (size == 0 && endTime > ArrayCopier.O()) {
                lock (initFlag) {
                    System.Threading.Monitor.Wait(initFlag, 20);
                    size = outputBuffer.O();
                }
            }

            lock (initFlag) {
                // Partial reads are allowed. Example: with 10 bytes buffered and length 4, the
                // method returns 4 and keeps 6. An empty buffer after the deadline returns 0 and
                // consumes nothing.
                int toRead = size > length ? length : size;
                byte[] buf = outputBuffer.N(0, toRead);
                ArrayCopier.O(buf, 0, buffer, offset, toRead);
                outputBuffer.e(0, toRead);
                return toRead;
            }
        }

        /// <exception cref="HttpTransportException"></exception>
        public override void Write(byte[] buffer, int offset, int length) {
            try {
                inputBuffer.P(buffer, offset, length);
            } catch (AnalysisException ex) {
                throw new HttpTransportException(NameComparer.hJ(ex));
            }
        }

        /// <exception cref="HttpTransportException"></exception>
        public override void Flush() {
            try {
                // The whole of inputBuffer goes out in one YY call before inputBuffer.Y(). If YY
                // throws, Y is skipped.
                byte[] buf = this.inputBuffer.K();
                ssh.YY(buf);
                inputBuffer.Y();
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

                // A matched message becomes the inner exception, wrapped in a new exception with
                // category "Transport". An unmatched message keeps ex as the inner exception.
                throw new HttpTransportException(NameComparer.hJ(ex), (cause == null) ? ex : cause);
            }
        }

        /// <summary>
        /// Write the data in to the input buffer of ShellChannel.
        /// With shell channel the input thread will consume the data in the input
        /// buffer and send it to the result data stream.
        /// </summary>
        /// <param name="buf"> received data </param>
        /// <param name="off"> </param>
        /// <param name="len"></param>
        public bool EnqueueInput(byte[] buf, int off, int len) {
            // Returns true in every case. The slice is appended under initFlag, and Pulse wakes
            // one Read that is waiting to check the size again.
            lock (initFlag) {
                outputBuffer.P(buf, off, off + len);
                System.Threading.Monitor.Pulse(initFlag);
                return true;
            }
        }

        /// <summary>
        /// Returns the socket connection state.
        /// </summary>
        /// <returns></returns>
        public override bool IsOpen() {
            // Requires a non-null ssh, so this is false after Close or before the first Open, and
            // otherwise depends on ssh.K().
            return ssh != null && ssh.K();
        }

        protected override void OnDispose(bool disposing) {
            this.Close();
        }
    }

}
