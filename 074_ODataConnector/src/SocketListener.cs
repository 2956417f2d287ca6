/*
 * Runs a TCP listening socket on its own thread and hands each accepted connection to a subclass.
 * SetListening(true) resolves the bind address, creates and configures the socket, binds it
 * (walking through an optional port range when a bind fails), then starts ListenLoop and waits
 * until that loop reports it is listening. ListenLoop waits until IsAcceptBlocked allows an
 * accept, accepts one socket and passes it to HandleAccepted, closing it if it is refused or
 * handling fails. StopListening or SetListening(false) clears isListening, closes the socket to
 * end the loop, and waits for the thread to clear listenerThread. The lock on cef guards the
 * settings and the accept hand-off.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ODataConnector
{
    internal abstract class SocketListener : SocketBase
    {
        /// <summary>
        /// ListenLoop keeps waiting while this returns false and accepts only once it returns true.
        /// </summary>
        protected internal abstract bool IsAcceptBlocked();
        protected internal abstract bool HandleAccepted(Socket s);

        /// <summary>
        /// Set by SetListening before the thread starts and cleared by ListenLoop as its last step;
        /// Shutdown(true) waits for it to become null.
        /// </summary>
        public Thread listenerThread = null;

        private Socket listenSocket = null;

        /// <summary>
        /// Controls both socket options together: ExclusiveAddressUse takes this value and
        /// ReuseAddress takes the opposite.
        /// </summary>
        protected internal bool exclusiveAddress = true;

        /// <summary>
        /// Zero means Listen is called with a backlog of 50.
        /// </summary>
        protected internal int backlog = 0;

        protected internal bool isListening = false;

        protected internal bool useDefaultHost = false;
        protected internal bool allowFallbackSocket = false;

        /// <summary>
        /// currentPort keeps the last port that was bound or tried, so a later SetListening with a
        /// port range starts again from that port rather than from the beginning of the range.
        /// </summary>
        private string portRange = "";
        private int currentPort = -1;

        internal SocketListener(object mb, object o) : base(mb, o)
        {
        }

        /// <summary>
        /// When p.X("BindExclusively") is false, the base class answers. Otherwise, if p.r() is
        /// true, the current exclusive flag is returned as text ("True" or "False"); if not, the
        /// flag is set from p.d() and an empty string is returned.
        /// </summary>
        protected internal override string GetBindHost(ConnectionRequest p)
        {
            string ret;

            bool test = !p.X("BindExclusively");
            if (!test)
            {
                test = !p.r();
                if (!test)
                {
                    ret = "" + IsExclusive();
                    return ret;
                }
                SetExclusive(p.d());
            }
            else
            {
                ret = base.GetBindHost(p);
                return ret;
            }

            ret = "";
            return ret;
        }

        /// <summary>
        /// Bind settings are fixed while a listener is running; changing them then throws code 106,
        /// or 107 for the host.
        /// </summary>
        public override void SetLocalPort(int r)
        {
            lock (cef)
            {
                bool test = isListening;
                if (test)
                {
                    throw new ExceptionFormatter(106, "Cannot change LocalPort when Listening is true.");
                }
                base.SetLocalPort(r);
            }
        }

        /// <summary>
        /// While listening, this is the port the socket actually bound, which may differ from the
        /// configured one after a port-range retry.
        /// </summary>
        public override int GetLocalPort()
        {
            int ret;
            lock (cef)
            {
                ret = (isListening ? SocketHelper.l(listenSocket) : base.GetLocalPort());
            }

            return ret;
        }

        public override void SetLocalHost(string value)
        {
            lock (cef)
            {
                bool test = isListening;
                if (test)
                {
                    throw new ExceptionFormatter(107, "Cannot change LocalHost when Listening is true.");
                }
                X = value;
                csg.a(AddressHelper.q(value));
            }
        }

        /// <summary>
        /// The lookup order is the bound socket's address, then the configured host, then the
        /// default host when useDefaultHost is set, and finally an empty string, which SetListening
        /// treats as any address.
        /// </summary>
        public override string GetLocalHost()
        {
            string ret;
	        lock (cef)
            {
                bool cd = isListening;
                if (cd)
                {
                    ret = SocketHelper.u(listenSocket);
                    return ret;
                }

                cd = X != null && X.Length > 0;
                if (cd)
                {
                    ret = X;
                    return ret;
                }

                cd = useDefaultHost;
                if (cd)
                {
                    ret = GetDefaultHost();
                    return ret;
                }

                ret = "";
            }
            return ret;
        }

        protected internal virtual string GetDefaultHost()
        {
            string ret = SocketHelper.u();
            return ret;
        }

        public void SetExclusive(bool v)
        {
            exclusiveAddress = v;
        }

        public bool IsExclusive()
        {
            bool ret = exclusiveAddress;
            return ret;
        }

        /// <summary>
        /// Turning listening on always restarts it: a running listener is stopped first. Every
        /// failure before the thread starts is thrown as an ExceptionFormatter.
        /// </summary>
        public virtual void SetListening(bool v)
        {
            string txt;
            IPAddress ip;
            string addy;
            int port;
            Exception e;

            bool cd = !v;
            if (!cd)
            {
                cd = isListening;
                if (cd)
                {
                    StopListening();
                }
                G();

                // When ctu is set, V() returns 1 and Lb() returns null, the server refuses to
                // start with code 282.
                if (ctu && V() == 1 && Lb() == null)
                {
                    txt = "A valid certificate is required before the server can be " +
                          "activated.";
                    throw new ExceptionFormatter(282, txt);
                }

                ip = null;
                addy = GetLocalHost();
                port = GetLocalPort();
                e = null;

                try
                {
                    // The wildcard address is the default; it is kept for an empty host and for
                    // "localhost", compared without regard to case.
                    ip = a() ? IPAddress.IPv6Any : IPAddress.Any;

                    if (addy.Length > 0)
                    {
                        if (String.Compare(addy, "localhost", true) != 0)
                        {
                            IPHostEntry ipe = Dns.GetHostByName(addy);
                            if (ipe.AddressList.Length > 0)
                            {
                                // The first resolved address of the wanted family is chosen; if
                                // none has that family, the last address in the list is used.
                                for (int i = 0; i < ipe.AddressList.Length; i++)
                                {
                                    ip = ipe.AddressList[i];
                                    if (ipe.AddressList[i].AddressFamily ==
                                        (a() ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
                                        break;
                                }
                            }
                        }
                    }

                    listenSocket = new Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                }
                catch (Exception e0)
                {
                    e = e0;
                    listenSocket = null;
                }

                try
                {
                    // If failed with specific address, try with any address
                    cd = (listenSocket == null && (addy == null || addy.Length == 0) && allowFallbackSocket);
                    if (cd)
                    {
                        ip = FallbackAddress.G();
                        listenSocket = new Socket(ip.AddressFamily, SocketType.Stream,
                            ProtocolType.Tcp);
                    }
                }
                catch (Exception x)
                {
                    e = x;
                    listenSocket = null;
                }

                cd = (listenSocket == null);
                if (cd)
                {
                    txt = "Could not create server socket";

                    cd = (e != null);
                    if (cd)
                    {
                        txt = txt + ": " + ExceptionFormatter.V(e);
                    }
                    else
                    {
                        txt += ".";
                    }
                    // The thrown code is the socket error code when the last failure was a
                    // SocketException, and 0 otherwise.
                    throw new ExceptionFormatter((e is SocketException) ? ((SocketException) e).ErrorCode : 0, txt);
                }
                
				try
				{
					// Mono doesn't know about these parameters, so that would raise an exception
					cd = (Type.GetType("Mono.Runtime", false) == null);
					if (cd)
                    {
						listenSocket.SetSocketOption(SocketOptionLevel.Socket,
							SocketOptionName.ExclusiveAddressUse,
							(exclusiveAddress) ? 1 : 0);
                    }
					// This option is set on every runtime, unlike ExclusiveAddressUse above.
					listenSocket.SetSocketOption(SocketOptionLevel.Socket,
						SocketOptionName.ReuseAddress,
                        (exclusiveAddress) ? 0 : 1);
                }
                catch (Exception e1)
                {
                    e = e1;
                    listenSocket = null;

                    txt = "Could not configure server socket: " + ExceptionFormatter.V(e);
                    throw new ExceptionFormatter((e is SocketException) ? ((SocketException) e).ErrorCode : 0, txt);
                }

                // The first use of a port range starts at its lowest qualifying port (NextPort
                // with -1); later uses start again from currentPort.
                cd = (portRange != null && portRange.Length > 0);
                if (cd)
                {
                    cd = (currentPort == -1);
                    if (cd)
                    {
                        currentPort = NextPort(portRange, currentPort);
                    }
                    port = currentPort;
                }

                // Repeats until a bind and listen succeed; each failure moves to the next port in
                // the range and raises a notice, and without a range or when the range is used up,
                // the last error is thrown.
                while (true)
                {
                    try
                    {
                        listenSocket.Bind(new IPEndPoint(ip, port));
                        listenSocket.Listen((backlog == 0) ? 50 : backlog);
						currentPort = port;
						break;
					}
					catch (Exception x)
					{
						e = x;

						int retCode = ExceptionFormatter.r(e);
						txt = "Could not bind server socket: " + ExceptionFormatter.V(e);

                        // NextPort is called only when a range exists, and it advances currentPort
                        // as a side effect of the test.
                        cd = (((portRange == null) || (portRange.Length == 0) || ((currentPort = NextPort(portRange, currentPort)) == -1)));
                        if (cd)
                        {
                            listenSocket = null;
                            throw new ExceptionFormatter(retCode, txt);
                        }

                        port = currentPort;
                        SendNotice(retCode, txt);
                    }
                }

                try
                {
                    // The wait loop ends when ListenLoop sets isListening at its start; if calling
                    // i() raises an ExceptionFormatter, the listener is stopped and the exception
                    // is thrown again.
                    listenerThread = new Thread(new ThreadStart(ListenLoop));
                    listenerThread.Start();
                    while (!isListening)
                        ((ServerBase) this).i();
                }
                catch (ExceptionFormatter x)
                {
                    StopListening();
                    throw x;
                }
            }
            else
            {
                cd = isListening;
                if (cd)
                {
                    StopListening();
                }
            }
        }

        /// <summary>
        /// ba is a comma-separated list of single ports or "start-end" ranges, and the result is
        /// the next port after r, or -1. With "8000-8002,9000": r = -1 gives 8000, r = 8000 gives
        /// 8001, r = 8002 gives 9000, and r = 9000 gives -1. Entries that cannot be parsed are
        /// skipped.
        /// </summary>
        private static int NextPort(string ba, int r)
        {
            string[] pr = AddressHelper.l(ba, ",", true);

            for (int x = 0; x < pr.Length; x++)
            {
                if (pr[x].Length == 0)
                    continue;

                string[] p = AddressHelper.l(pr[x], "-", true);

                int start = 0, end = 0;
				try
				{
					if (p.Length > 0)
					{
						start = int.Parse(p[0]);
						if (start > r)
						{
							return start;
						}
					}
					
					if (p.Length > 1)
					{
						end = int.Parse(p[1]);
						if (r < end)
						{
							return (r + 1);
						}
					}
					else
					{
						if (start == r)
						{
							continue;
						}
					}
				}
				catch (Exception)
				{
				}
			}
			return -1;
		}

        /// <summary>
        /// Always waits for the listener thread to finish.
        /// </summary>
        protected internal void StopListening()
        {
            Shutdown(true);
        }

        /// <summary>
        /// A second call does nothing because isListening is already false; errors while shutting
        /// down or closing the socket are ignored.
        /// </summary>
        protected internal virtual void Shutdown(bool j)
        {
            lock (cef)
            {
                // Check for already stopped
                bool cd = isListening;
                if (!cd)
                {
                    return;
                }

                isListening = false;

                cd = (listenSocket != null);
                if (cd)
                {
                    try
                    {
                        // Closing the socket makes a pending Accept in ListenLoop throw, which
                        // lets the loop see that isListening is now false and exit.
                        listenSocket.Shutdown(SocketShutdown.Receive);
                    }
                    catch (Exception)
                    {
                    }

                    try
                    {
                        listenSocket.Close();
                    }
                    catch (IOException)
                    {
                    }
                }

                // SocketHelper.P is called with cef here and again when ListenLoop exits.
                SocketHelper.P(cef);

                cd = j;
                if (cd)
                {
                    // Only when j is set does this wait, calling i() until ListenLoop has cleared
                    // listenerThread.
                    while (listenerThread != null)
                    {
                        ((ServerBase) this).i();
                    }
                }
            }
        }

        /// <summary>
        /// Start validating connections for this server.
        /// </summary>
        protected internal virtual void ListenLoop()
        {
            // Setting this flag releases SetListening, which waits for it after starting the
            // thread.
            isListening = true;

            while (isListening)
            {
                lock (cef)
                {
                    // Wait for remote connection
                    while (!IsAcceptBlocked() && isListening)
                    {
                        // The lock is held only while waiting, and Accept below runs outside it,
                        // so Shutdown can take the lock and close the socket during a blocking
                        // accept.
                        SocketHelper.r(cef, 0);
                    }

                    // Exit
                    if (!isListening)
                    {
                        break;
                    }
                }

                Socket s;

                try
                {
                    s = listenSocket.Accept();
                    lock (cef)
                    {
                        try
                        {
                            // A refused socket, or one whose handling throws, is shut down and
                            // closed here. In the error case a notice is also sent and the
                            // exception is passed to l(e), and listening continues either way.
                            if (!HandleAccepted(s))
                            {
                                try
                                {
                                    s.Shutdown(SocketShutdown.Both);
                                }
                                catch (Exception)
                                {
                                }

                                try
                                {
                                    s.Close();
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            try
                            {
                                s.Shutdown(SocketShutdown.Both);
                            }
                            catch (Exception)
                            {
                            }

                            try
                            {
                                s.Close();
                            }
                            catch (Exception)
                            {
                            }

                            string txt = "Listening error: " + ExceptionFormatter.V(e);
                            SendNotice(0, txt);
                            l(e);
                        }
                    }
                }
                catch (SocketException)
                {
                }
                catch (IOException)
                {
                }
                catch (Exception e)
                {
                    SendNotice(0, ExceptionFormatter.V(e));
                }
            }

            // Clean exiting code
            lock (cef)
            {
                listenSocket = null;
                SocketHelper.P(cef);
            }

            // Cleared last and outside the lock; this is the signal that Shutdown(true) waits for.
            listenerThread = null;
        }
    }
}
