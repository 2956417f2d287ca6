/*
 * Owns the listening TCP socket for a server. SetActive(true) resolves the local address, creates
 * and configures the socket, binds it and starts a thread running RunListenLoop. Binding can walk
 * a port range. The loop accepts clients and, under the B lock, asks the derived class through
 * HasConnectionSlot and IsConnectionAllowed whether to keep each one. StopListening clears
 * Listening, closes the socket and waits for the loop to clear ListenerThread. Listening,
 * serverSocket and ListenerThread are the state the activating caller and the listener thread
 * share.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace DataProviderSettings
{
    abstract class ListenerBase : ConnectionBase
    {
        internal ListenerBase(object uemn, object eixml) : base(uemn, eixml) { }

        public Thread ListenerThread = null;
        Socket serverSocket = null;
        /// <summary>
        /// Drives ExclusiveAddressUse and the inverse of ReuseAddress when the socket is
        /// configured.
        /// </summary>
        protected internal bool ExclusiveBinding = true;
        /// <summary>
        /// 0 means the Listen call uses a backlog of 50.
        /// </summary>
        protected internal int Backlog = 0;
        /// <summary>
        /// Set true only by RunListenLoop; SetActive spins until it sees this.
        /// </summary>
        protected internal bool Listening = false;
        protected internal bool UseDefaultAddress = false;
        protected internal bool PreferAnyAddress = false;
        /// <summary>
        /// When non-empty, the bind port comes from n(localPortRange, boundPort) instead of
        /// GetLocalPort.
        /// </summary>
        string localPortRange = "";
        int boundPort = -1;
        bool useBackgroundThread = false;

        protected internal override string ApplySetting(ServerOptions attribute)
        {
            if (attribute.n("BindExclusively"))
            {
                if (attribute.R()) return "" + IsExclusiveBinding();
                else SetExclusiveBinding(attribute.q());
            }
            else if (attribute.n("ShareLocalPort"))
            {
                // ShareLocalPort is the negation of BindExclusively and writes the same field.
                if (attribute.R()) return IsExclusiveBinding() ? "false" : "true";
                else SetExclusiveBinding(!attribute.q());
            }
            else if (attribute.n("ServerSocketHandle") && attribute.R())
            {
                // Read-only setting: the condition includes attribute.R(), so a write with this
                // name falls through to the base class. The result is "" when no socket is open.
                return (serverSocket != null && serverSocket.Handle != IntPtr.Zero) ? serverSocket.Handle.ToString() : "";
            }
            else if (attribute.n("UseBackgroundThread"))
            {
                if (attribute.R()) return "" + useBackgroundThread;
                else useBackgroundThread = attribute.q();
            }
            else return base.ApplySetting(attribute);
            return "";
        }

        public override void SetLocalPort(int value)
        {
            // Rejected with ServerException 106 while Listening; the check and the change happen
            // under the same B lock.
            bool sf = false; object bxah = null; try { Monitor.Enter(bxah = this.B, ref sf); if (Listening) throw new ServerException(106, "Cannot change LocalPort when Listening is true."); base.SetLocalPort(value); } finally { if (sf) Monitor.Exit(bxah); }
        }

        public override void SetLocalHost(string ctnn)
        {
            // Rejected with ServerException 107 while Listening; otherwise the value is stored in
            // dky and passed on through dla.eH.
            bool bzo = false; object ayi = null; try { Monitor.Enter(ayi = this.B, ref bzo); if (Listening) throw new ServerException(107, "Cannot change LocalHost when Listening is true."); dky = ctnn; dla.eH(StringHelper.J(ctnn)); } finally { if (bzo) Monitor.Exit(ayi); }
        }

        public override int GetLocalPort()
        {
            // While listening, the port is read from the live socket, which matters when the
            // configured port differs from the one bound.
            bool jzvyo = false; object yzhwn = null; try { Monitor.Enter(yzhwn = this.B, ref jzvyo); return Listening ? SocketHelper.W(serverSocket) : base.GetLocalPort(); } finally { if (jzvyo) Monitor.Exit(yzhwn); }
        }

        public override string GetLocalHost()
        {
            // Precedence is the live socket's address, then the configured dky, then
            // GetDefaultHost when UseDefaultAddress is set, and otherwise "".
            bool yzni = false; object dsqm = null; try { Monitor.Enter(dsqm = this.B, ref yzni); if (Listening) return SocketHelper.J(serverSocket); if (dky != null && dky.Length > 0) return dky; if (this.UseDefaultAddress) return this.GetDefaultHost(); return ""; } finally { if (yzni) Monitor.Exit(dsqm); }
        }

        protected internal virtual string GetDefaultHost() { return SocketHelper.M(); }

        public void SetExclusiveBinding(bool isexex) { ExclusiveBinding = isexex; }
        public bool IsExclusiveBinding() { return ExclusiveBinding; }
        public bool IsListening() { return Listening; }

        public virtual void SetActive(bool tzwd)
        {
            if (tzwd)
            {
                // Any running listener is torn down first, so a repeated SetActive(true) rebinds
                // from scratch.
                if (Listening) StopListening();
                Kw();
                // When Sv() is 0 or 1, a null Kt() stops activation with ServerException 282.
                if (Sv() == 1 || Sv() == 0)
                {
                    if (Kt() == null)
                    {
                        string msg = "A valid certificate is required before the server can be activated.";
                        throw new ServerException(282, msg);
                    }
                    ConnectionBase.y(((SyncBase)this).f(), SP());
                }
                IPAddress address = null;
                string localHost = GetLocalHost();
                int port = GetLocalPort();
                Exception createError = null;
                try
                {
                    // With no local host, the wildcard address is used: IPv6Any when Sj() is true,
                    // otherwise Any.
                    address = Sj() ? IPAddress.IPv6Any : IPAddress.Any;
                    if (localHost.Length > 0)
                    {
                        // TryParse's out parameter overwrites address and leaves it null when
                        // localHost is not an IP literal; only then is DNS consulted.
                        bool needsLookup = !IPAddress.TryParse(localHost.Trim(), out address);
                        IPHostEntry hostEntry = needsLookup ? Dns.GetHostEntry(localHost) : null;
                        if (hostEntry != null && hostEntry.AddressList.Length > 0)
                        {
                            address = hostEntry.AddressList[0];
                            for (int i = 0; i < hostEntry.AddressList.Length; i++)
                                if (hostEntry.AddressList[i].AddressFamily == (Sj() ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
                                {
                                    address = hostEntry.AddressList[i];
                                    break;
                                }
                        }
                    }
                    // If DNS returned no addresses, address is still null and this throws; the
                    // catch keeps the exception as createError.
                    serverSocket = new Socket(address.AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
                }
                catch (Exception ex)
                {
                    serverSocket = null;
                    createError = ex;
                }
                try
                {
                    // The fallback applies only when creation failed, no local host was configured
                    // and PreferAnyAddress is set.
                    if (serverSocket == null && (localHost == null || localHost.Length == 0) && PreferAnyAddress)
                    {
                        address = AddressProvider.L();
                        serverSocket = new Socket(address.AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
                    }
                }
                catch (Exception ex)
                {
                    serverSocket = null;
                    createError = ex;
                }
                if (serverSocket == null)
                {
                    string message = "Could not create server socket";
                    if (createError != null) message = message + ": " + ServerException.L(createError);
                    else message = message + ".";
                    // The error code comes from ServerException.y only for SocketException, and is
                    // 0 otherwise.
                    throw new ServerException(createError is SocketException ? ServerException.y(createError) : 0, message);
                }
                try
                {
                    try
                    {
                        // When SM() is 2, an IPv6 socket also accepts IPv4 clients; failure to set
                        // this is ignored.
                        if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 && (this.SM() == 2))
                            serverSocket.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.IPv6Only, false);
                    }
                    catch (Exception) { }
                    try
                    {
                        // Skipped when the Mono.Runtime type is present.
                        if (System.Type.GetType("Mono.Runtime", false) == null) serverSocket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ExclusiveAddressUse, ExclusiveBinding ? 1 : 0);
                    }
                    catch (System.TypeLoadException) { }
                    // ReuseAddress is made the opposite of ExclusiveBinding. For example, with
                    // ExclusiveBinding true and ReuseAddress at 1, both read as true, so it is set
                    // to 0; if it is already 0, nothing changes.
                    bool reuseAddress = (int)serverSocket.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReuseAddress) == 1;
                    if (reuseAddress == ExclusiveBinding)
                    {
                        serverSocket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReuseAddress, ExclusiveBinding ? 0 : 1);
                    }
                }
                catch (Exception ex)
                {
                    serverSocket = null;
                    string msg = "Could not configure server socket: " + ServerException.L(ex);
                    throw new ServerException(ex is SocketException ? ServerException.y(ex) : 0, msg);
                }
                // With a range, the first candidate port replaces GetLocalPort's value.
                if (localPortRange != null && localPortRange.Length > 0)
                {
                    boundPort = n(localPortRange, boundPort);
                    port = boundPort;
                }
                // firstPort remembers where the walk began, so the loop can stop once the range
                // wraps back to it.
                for (int firstPort = boundPort; true; port = boundPort)
                {
                    try
                    {
                        serverSocket.Bind(new IPEndPoint(address, port));
                        serverSocket.Listen(Backlog == 0 ? 50 : Backlog);
                        boundPort = port;
                        break;
                    }
                    catch (Exception ex)
                    {
                        int errorCode = ServerException.y(ex);
                        string message = "Could not bind server socket: " + ServerException.L(ex);
                        // Without a range, or when n returns -1 for no further port, the bind
                        // failure is fatal.
                        if (localPortRange == null || localPortRange.Length == 0 || (boundPort = n(localPortRange, boundPort)) == -1) { serverSocket = null; throw new ServerException(errorCode, message); }
                        // Returning to the first candidate means every port in the range failed.
                        if (boundPort == firstPort) { serverSocket = null; throw new ServerException(errorCode, message); }
                        port = boundPort;
                        // Each skipped port is reported through OnError before the next candidate
                        // is tried.
                        OnError(errorCode, message);
                    }
                }
                try
                {
                    ListenerThread = new Thread(new ThreadStart(RunListenLoop));
                    ListenerThread.IsBackground = (useBackgroundThread);
                    // After Start, SetActive spins with Tick(1) until RunListenLoop sets
                    // Listening, so it returns only once the loop is running.
                    ListenerThread.Start();
                    while (!Listening) Tick(1);
                }
                catch (ServerException ex)
                {
                    // A ServerException during startup closes whatever was opened before the
                    // exception is rethrown.
                    this.StopListening();
                    throw ex;
                }
            }
            else
            {
                if (Listening) StopListening();
            }
        }

        protected internal void StopListening() { CloseListener(true); }
        /// <summary>
        /// With waitForThread set, this returns only after the listener thread has cleared
        /// ListenerThread.
        /// </summary>
        protected internal virtual void CloseListener(bool waitForThread)
        {
            bool sf = false; object bxah = null;
            try
            {
                Monitor.Enter(bxah = this.B, ref sf);
                // Nothing to do when neither the flag nor a thread remains, which makes repeated
                // calls harmless.
                if (!Listening && ListenerThread == null) return;
                Listening = false;
                // Closing the socket makes the blocked Accept fail, and the loop then sees
                // Listening false and exits.
                if (serverSocket != null) try { serverSocket.Close(); } catch (System.IO.IOException) { }
                SocketHelper.n(this.B);
                if (waitForThread)
                {
                    // Spins on GG until RunListenLoop's exit path sets ListenerThread to null.
                    while (ListenerThread != null) { this.GG(); }
                }
            }
            finally { if (sf) Monitor.Exit(bxah); }
        }

        protected internal abstract bool HasConnectionSlot();
        protected internal abstract bool IsConnectionAllowed(Socket dtovcn);

        protected internal virtual void RunListenLoop()
        {
            object syncRoot = null;
            // Setting this releases the spin in SetActive.
            Listening = true;
            while (Listening)
            {
                bool checkTaken = false;
                try
                {
                    Monitor.Enter(syncRoot = this.B, ref checkTaken);
                    // Rechecked under B so that a CloseListener that took the lock first ends the
                    // loop before the next Accept.
                    if (!Listening) break;
                }
                finally { if (checkTaken) Monitor.Exit(syncRoot); }
                try
                {
                    // Accept blocks outside the lock so that setters and CloseListener can take B
                    // meanwhile. The SocketException and IOException it raises after a close are
                    // swallowed, and the loop condition ends the loop.
                    Socket client = serverSocket.Accept();
                    bool taken = false;
                    try
                    {
                        Monitor.Enter(syncRoot = this.B, ref taken);
                        // A full server reports through OnError and closes the client without
                        // asking IsConnectionAllowed.
                        if (!HasConnectionSlot())
                        {
                            OnError(0, "Out of connection slots.");
                            try { client.Shutdown(SocketShutdown.Both); } catch (Exception) { }
                            try { client.Close(); } catch (Exception) { }
                        }
                        else
                        {
                            try
                            {
                                if (!IsConnectionAllowed(client))
                                {
                                    try { client.Shutdown(SocketShutdown.Both); } catch (Exception) { }
                                    try { client.Close(); } catch (Exception) { }
                                }
                                // If listening was stopped while this client was handled, the
                                // thread clears its state and returns at once.
                                if (!Listening) { serverSocket = null; ListenerThread = null; SocketHelper.n(this.B); return; }
                            }
                            catch (Exception error)
                            {
                                try { client.Shutdown(SocketShutdown.Both); } catch (Exception) { }
                                try { client.Close(); } catch (Exception) { }
                                string msg = "Listening error: " + ServerException.L(error);
                                OnError(0, msg);
                                // An exception from IsConnectionAllowed closes the client, is
                                // reported through OnError and is passed to R, and the loop keeps
                                // running.
                                R(error);
                            }
                        }
                    }
                    finally { if (taken) Monitor.Exit(syncRoot); }
                }
                catch (SocketException) { }
                catch (System.IO.IOException) { }
                catch (Exception ex) { OnError(0, ServerException.L(ex)); }
            }
            bool endTaken = false;
            // serverSocket is cleared under B, and ListenerThread is cleared last because
            // CloseListener waits for exactly that.
            try { Monitor.Enter(syncRoot = this.B, ref endTaken); serverSocket = null; SocketHelper.n(this.B); } finally { if (endTaken) Monitor.Exit(syncRoot); }
            ListenerThread = null;
        }
    }
}
