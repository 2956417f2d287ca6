using System;
using System.Windows.Forms;
using System.Threading;
using System.Net.Sockets;
using System.Security;
using System.Web;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Transactions;
namespace App.Events
{
    /// <summary>
    /// An implementation of the TSocket which supports timeout, 
    /// and also support the aborting of the socket connection.
    /// </summary>
    internal class SocketTransport : Transport, IProxyAware
    {

        /// <summary>
        /// The TCP/IP based socket to use.
        /// </summary>
        private FirewallSocket socket;

        /// <summary>
        /// The property store of the connection.
        /// It contains everything about the connection needed to establish.
        /// </summary>
        private qyA properties;

        /// <summary>
        /// The timeout for connection
        /// </summary>
        private int timeout;

        // Write and Read Buffer
        private VJ writeBuffer;
        private VJ readBuffer;

        private int port;

        private string hostName;

        private ConnectionLogger logger;

        private DC loginTimeout;

        /// <summary>
        /// Lock the transport object for read and write.
        /// </summary>
        private object syncLock = new object();

        #region constructors.
        /// <summary>
        /// Constructs a new TSocket.
        /// </summary>
        /// <param name="hostName">
        /// The name of the host.
        /// </param>
        /// <param name="port">
        /// The port number to connect to.
        /// </param>
        /// <param name="prop">
        /// The properties containing everything about the connection setup.
        /// </param>
        /// <param name="logger">The log file output object.</param>
        public SocketTransport(string hostName, int port, qyA prop, ConnectionLogger logger)
        {
            this.hostName = hostName;
            this.port = port;
            this.properties = prop;
            this.logger = logger;
        }
        #endregion

        #region Timeout operation.
        /// <summary>
        /// Set the login timeout for the connection.
        /// </summary>
        /// <param name="time">The timeout value.</param>
        public void SetProxy(DC time)
        {
            loginTimeout = time;
        }
        #endregion

        #region TTransport Members
        /// <summary>
        /// Open the transport link. Open / Connect the TCP/IP based socket to the Hive server.
        /// </summary>
        public override void Open()
        {
            try
            {
                // Initialize the Read and Write buffer.
                writeBuffer = new VJ();
                readBuffer = new VJ();

                // Create the Tcp/IP based socket for transport.
                socket = new FirewallSocket(this.hostName, port);
                if (null != loginTimeout)
                {
                    //give the login timeout value to the socket object.
                    socket.sN(loginTimeout);
                }

                string firewallServer = this.properties.gq("FirewallServer");
                int firewallPort = KeywordValidator.ED(this.properties.gq("FirewallPort"), 0);
                string firewallUser = this.properties.gq("FirewallUser");
                string firewallPassword = this.properties.gq("FirewallPassword");
                string firewallType = this.properties.gq("FirewallType");
                if (!KeywordValidator.gx(firewallServer))
                {
                    socket.sb(firewallServer);
                    socket.sQ(firewallPort);

                    if (!KeywordValidator.gx(firewallUser))
                    {
                        socket.sc(firewallUser);
                        socket.sH(firewallPassword);
                    }

                    if (StringHelper.ct(firewallType, "none"))
                    {
                        socket.sU(0);
                    }
                    else if (StringHelper.ct(firewallType, "tunnel"))
                    {
                        socket.sU(1);
                    }
                    else if (StringHelper.ct(firewallType, "socks4"))
                    {
                        socket.sU(2);
                    }
                    else if (StringHelper.ct(firewallType, "socks5"))
                    {
                        socket.sU(3);
                    }
                }

                // Get the socket timeout.
                timeout = KeywordValidator.ED(this.properties.gq("Timeout"), 30) * 1000;

                // Wire the log file object with the socket object.
                socket.P(this.logger);
                socket.J(this);

                socket.G(this.timeout);

                // check if there are some internal options to set the options.
                if (this.properties.gc("internalconfig") > 0)
                {
                    int Total = this.properties.gc("internalconfig");
                    for (int i = 0; i < Total; i++)
                    {
                        socket.y(this.properties.qf("internalconfig", i));
                    }
                }

                socket.sT(true);
            }
            catch (System.Exception ex)
            {
                throw new TransportException(KeywordValidator.pj(ex), ex);
            }
        }

        /// <summary>
        /// Close the transport and release all the resources used by transport socket object.
        /// </summary>
        public override void Close()
        {
            if (null != socket)
            {
                socket.w();
                socket = null;
            }
        }

        /// <summary>
        /// Attempt to read at most the specified number of bytes of data from input
        /// stream, place it into buf, begin from the specified offset.
        /// </summary>
        /// <param name="buf">The buffer to store the data.</param>
        /// <param name="off">The location in buffer to store them.</param>
        /// <param name="len">The maximum number of bytes would be read.</param>
        public override int Read(byte[] buf, int off, int len)
        {
            long protectedZoneEndTime = -1;
            if (timeout > 0)
            {
                protectedZoneEndTime = Clock.J() + timeout;
            }

            int availableBytes = readBuffer.x();

            while (availableBytes < len)
            {
                lock (this.syncLock)
                {
                    System.Threading.Monitor.Wait(this.syncLock, 20);
                    availableBytes = readBuffer.x();
                }

                if (protectedZoneEndTime > 0 && Clock.J() > protectedZoneEndTime)
                {
                    break;
                }
            }

            lock (this.syncLock)
            {
                if (availableBytes >= len)
                {
                    byte[] consumed = readBuffer.m(0, len);
                    Clock.r(consumed, 0, buf, off, len);
                    readBuffer.F(0, len);
                    return len;
                }
            }

            return 0;
        }

        /// <summary>
        /// Write the specified number of bytes of data in the output stream,
        /// starts from the specified position.
        /// </summary>
        /// <param name="buf">The data to write.</param>
        /// <param name="off">The position to write the data from.</param>
        /// <param name="len">The maximum number of bytes should write.</param>
        public override void Write(byte[] buf, int off, int len)
        {
            try
            {
                writeBuffer.J(buf, off, len);
            }
            catch (HiveException stcEx)
            {
                throw new TransportException(KeywordValidator.pj(stcEx), stcEx);
            }
        }

        /// <summary>
        /// Sends the written data through the socket.
        /// </summary>
        public override void Flush()
        {
            try
            {
                byte[] buf = writeBuffer.V();
                socket.sk(buf);

                writeBuffer.n();
            }
            catch (System.Exception ex)
            {
                string msg = null;
                if (ex is PSA)
                {
                    msg = ex.Message;
                }

                System.Exception trasException = null;
                if (msg != null)
                {
                    if (msg.Equals("Action impossible while not connected."))
                    {
                        trasException = new ConnectionException("Transport", msg);
                    }
                    else if (msg.StartsWith("Connection failed: A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond"))
                    {
                        trasException = new ConnectionException("Transport", msg);
                    }
                    else if (msg.StartsWith("Connection failed: An existing connection was forcibly closed") || msg.StartsWith("Connection failed: Connection reset by peer"))
                    {
                        trasException = new ConnectionException("Transport", msg);
                    }
                    else if (msg.StartsWith("Connection Closed"))
                    {
                        trasException = new ConnectionException("Transport", msg);
                    }
                    else if (msg.Contains("An established connection was aborted by the software in your host machine"))
                    {
                        trasException = new ConnectionException("Transport", msg);
                    }
                }

                throw new TransportException(KeywordValidator.pj(ex), trasException == null ? ex : trasException);
            }
        }

        /// <summary>
        /// Appends the received data to the input buffer and wakes up a waiting reader.
        /// </summary>
        public bool Enqueue(byte[] data)
        {
            lock (this.syncLock)
            {
                readBuffer.V(data);
                System.Threading.Monitor.Pulse(this.syncLock);
                return true;
            }
        }

        /// <summary>
        /// Check whether the socket is connected.
        /// </summary>
        /// <returns>True if the socket is connected.</returns>
        [System.Runtime.CompilerServices.SpecialName]
        public override bool IsOpen()
        {
            bool result = (socket != null && socket.n());
            return result;
        }

        protected override void Dispose(bool disposing)
        {
            this.Close();
        }
        #endregion 
    }
}
