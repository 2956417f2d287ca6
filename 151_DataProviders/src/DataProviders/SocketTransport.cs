/*
 * Carries a byte stream over a NativeConnection, holding written bytes until Flush and collecting
 * received bytes for readers that wait on them. Open builds both ByteQueues and the connection,
 * then applies the firewall, timeout and internalconfig settings from the BlockContext. Open must
 * run before Read, Write or Flush, because those methods use the fields it sets. Received data
 * enters outputBuffer only through EnqueueInput, which pulses initFlag so that a reader blocked in
 * Read checks again. Flush hands the bytes collected by Write to the connection, and maps a few
 * known failure messages to a new inner exception.
 */
using System;
using System.Threading;

namespace DataProviders {
    /// <summary>
    /// TSocket implementation over a native connection.
    /// </summary>
    internal class SocketTransport : TransportBase, ITransportChannel {
        private NativeConnection ssh;
        private BlockContext prop;
        /// <summary>
        /// Set in Open to the configured Timeout times 1000. When this is 0 or less, Read has no
        /// deadline and waits until enough bytes arrive.
        /// </summary>
        private int timeout;
        /// <summary>
        /// Collects bytes from Write until Flush hands them to ssh.YY.
        /// </summary>
        private ByteQueue inputBuffer;
        /// <summary>
        /// Holds bytes delivered by EnqueueInput until Read consumes them. It is shared between
        /// threads, so EnqueueInput, Read's waits and Read's copy all lock initFlag.
        /// </summary>
        private ByteQueue outputBuffer;
        private readonly object initFlag = new object();
        private int port;
        private string host;
        private IMessageWriter logStream;
        private IErrorHandler messageCallback;

        public SocketTransport(string host, int port, BlockContext properties, IErrorHandler callback) {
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
                outputBuffer = new ByteQueue();

                // Initializes the connection.
                ssh = new NativeConnection(this.host, this.port);
                if (this.logStream != null) {
                    ssh.Yr(this.logStream);
                }

                // Sets up the firewall proxy.
                string proxyServer = this.prop.bV("FirewallServer");
                int proxyPort = NameComparer.QR(prop.bV("FirewallPort"), 0);
                string proxyUser = prop.bV("FirewallUser");
                string proxyPassword = prop.bV("FirewallPassword");
                string proxyType = prop.bV("FirewallType");
                if (!NameComparer.uh(proxyServer)) {
                    // Uses tunneling via a proxy server.
                    ssh.YK(proxyServer);
                    ssh.YO(proxyPort);
                    if (!NameComparer.uh(proxyUser)) {
                        ssh.YX(proxyUser);
                        ssh.Yw(proxyPassword);
                    }

                    // FirewallType picks the YQ argument: none gives 0, tunnel 1, socks4 2 and
                    // socks5 3. Any other value leaves YQ uncalled. This whole block is skipped
                    // when NameComparer.uh(proxyServer) is true.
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

                // With the default argument of 30 the result is 30 * 1000 = 30000. Read uses this
                // same value as the length of its deadline.
                this.timeout = NameComparer.QR(prop.bV("Timeout"), 30) * 1000;

                ssh.i(this.messageCallback);
                ssh.Z(this);

                // Connects to the server with the configured timeout.
                ssh.e(this.timeout);

                // Applies the internal configuration settings.
                if (this.prop.bt("internalconfig") > 0) {
                    // Entries 0 through count - 1 of internalconfig go to ssh.j in index order,
                    // after every named setting above.
                    int configCount = this.prop.bt("internalconfig");
                    for (int index = 0; index < configCount; index++) {
                        ssh.j(this.prop.kH("internalconfig", index));
                    }
                }

                ssh.Yt(true);
            } catch (System.Exception ex) {
                // Any setup failure surfaces as an HttpTransportException with the original as its
                // inner exception. By that point the buffers and ssh may already have been
                // replaced.
                throw new HttpTransportException(NameComparer.hJ(ex), ex);
            }
        }

        /// <exception cref="HttpTransportException"></exception>
        public override void Close() {
            // Setting ssh to null makes a repeated Close do nothing and makes IsOpen return false.
            if (ssh != null) {
                ssh.O();
                ssh = null;
            }
        }

        /// <exception cref="HttpTransportException"></exception>
        public override int Read(byte[] buffer, int offset, int length) {
            long time = -1L;
            if (timeout > 0) {
                // The deadline is computed once per call, so it bounds the whole wait rather than
                // each 20 millisecond step.
                time = ArrayCopier.O() + timeout;
            }

            int size = outputBuffer.O();

            // Waits until the requested amount of data is received or the timeout elapses.
            while (size < length) {
                lock (initFlag) {
                    // Wait releases initFlag for up to 20 milliseconds, or until EnqueueInput
                    // pulses, and then the buffered size is read again under the lock.
                    System.Threading.Monitor.Wait(initFlag, 20);
                    size = outputBuffer.O();
                }

                if (time > 0 && ArrayCopier.O() > time) {
                    break;
                }
            }

            lock (initFlag) {
                // Reads are all or nothing. Example: with 3 bytes buffered and length 4 after the
                // deadline, the method returns 0 and leaves the 3 bytes for a later call.
                if (size >= length) {
                    byte[] buf = outputBuffer.N(0, length);
                    ArrayCopier.O(buf, 0, buffer, offset, length);
                    outputBuffer.e(0, length);
                    return length;
                }

                return 0;
            }
        }

        /// <exception cref="HttpTransportException"></exception>
        public override void Write(byte[] buffer, int offset, int length) {
            try {
                inputBuffer.P(buffer, offset, length);
            } catch (AnalysisException ex) {
                throw new HttpTransportException(NameComparer.hJ(ex), ex);
            }
        }

        /// <exception cref="HttpTransportException"></exception>
        public override void Flush() {
            try {
                // The whole of inputBuffer goes out in one YY call before inputBuffer.Y(). If YY
                // throws, Y is skipped.
                byte[] buf = inputBuffer.K();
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
        /// Appends received data to the output buffer and wakes up a waiting reader.
        /// </summary>
        /// <param name="buf"> received data </param>
        public bool EnqueueInput(byte[] buf) {
            // Returns true in every case. The lock keeps the append from interleaving with Read's
            // size checks and copy, and Pulse wakes one waiting reader.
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
            return ssh != null && ssh.K();
        }

        protected override void OnDispose(bool disposing) {
            this.Close();
        }
    }

}
