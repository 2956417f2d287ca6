/*
 * Manages one TCP connection for a SecureTcpClient owner. It stores endpoint and socket settings,
 * resolves host names on background threads, binds and connects on a separate thread, and then
 * moves bytes through asynchronous receives and looping sends. Nearly all members take the monitor
 * on base.x, which is also where caller threads wait for the resolver, connect and write-poll
 * threads. Host and port setters refuse changes while a socket exists in igs; option setters store
 * a value, apply it to a connected socket, and ApplySocketOptions replays the stored values once a
 * connection completes. StartConnect needs a resolved remote address and hands off to
 * ConnectWorker and OnConnected; replacing or nulling igs makes older workers, callbacks and
 * pollers return without acting.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.IO;
using System.Timers;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.Net.NetworkInformation;

namespace QueryRewriting
{
    /// <summary>
    /// Socket state lives in base-class fields: igs holds the Socket, igw the receive buffer, and
    /// igr is used for waiting, logging and passing resolution errors back. This class adds
    /// endpoint settings, stored option values, and the connect, receive and send logic around
    /// them.
    /// </summary>
    internal class TcpSocketClient : TransportBase
    {
        /// <summary>
        /// Identity of the latest remote lookup. SetRemoteHost creates a new object before starting
        /// the resolver and clears it afterwards; ResolveRemoteHost compares the token it was given
        /// and drops its result when they differ.
        /// </summary>
        private object remoteResolveToken = null;
        private IPAddress remoteAddress = null;
        /// <summary>
        /// Same scheme as remoteResolveToken, for SetLocalHost and ResolveLocalHost.
        /// </summary>
        private object localResolveToken = null;
        private IPAddress localAddress = null;
        /// <summary>
        /// Created by SetIPVersion(3) and dropped by SetIPVersion with any other value;
        /// StartConnect and ConnectWorker use it only while GetIPVersion() returns 3.
        /// </summary>
        private HappyEyeballsConnector happyEyeballs = null;
        private string remoteHost = "";
        private int remotePort = 0;
        /// <summary>
        /// Chooses the family of the default wildcard local address and which resolved address the
        /// resolvers prefer.
        /// </summary>
        private bool useIPv6 = false;
        /// <summary>
        /// Takes 0 to 3. Values 1 and 2 start with useIPv6 set; with 2 the family then follows what
        /// the remote host turns out to be (see SetRemoteHost and ResolveRemoteHost); 3 enables the
        /// HappyEyeballsConnector path in StartConnect.
        /// </summary>
        private int ipVersion = 0;
        private string localHost = "";
        private int localPort = 0;
        /// <summary>
        /// Default buffer sizes depend on whether Argon2Constants.A() returns less than 6: 65536
        /// for both in that case, otherwise 1048576 for receive and 262144 for send.
        /// </summary>
        private int receiveBufferSize = Argon2Constants.A() < 6 ? 65536 : 1048576;
        private int sendBufferSize = Argon2Constants.A() < 6 ? 65536 : 262144;
        /// <summary>
        /// With linger true and lingerTime 0, SetLinger and ApplySocketOptions install
        /// LingerOption(false, 0), so the defaults leave lingering off.
        /// </summary>
        private bool linger = true;
        private int lingerTime = 0;
        private bool debug = false;
        private bool keepAlive = false;
        /// <summary>
        /// Keep-alive time and interval are in milliseconds; zero means no custom value, and
        /// ApplyKeepAlive then substitutes 7200000 and 1000 when it builds the KeepAliveValues
        /// block.
        /// </summary>
        private int keepAliveTime = 0;
        private int keepAliveInterval = 0;
        /// <summary>
        /// True from the moment ConnectWorker takes the socket until OnConnected runs; CloseSocket
        /// skips both Shutdown calls while it is set and the socket is not yet connected.
        /// </summary>
        protected bool connectPending = false;
        /// <summary>
        /// Selects the Send overload that reports errors through lastSendError instead of throwing;
        /// a WouldBlock result then hands the wait to a thread-pool poller.
        /// </summary>
        protected bool sendNonBlocking = false;
        protected SocketError lastSendError = SocketError.Success;
        private AsyncCallback receiveCallback = null;
        /// <summary>
        /// Microsecond timeout for each Socket.Poll in SendData's wait for writability; the default
        /// of 1000 waits 1 ms per poll.
        /// </summary>
        public int writePollTimeout = 1000;
        /// <summary>
        /// When positive, SendData passes this to igr.WaitWithTimeout between unsuccessful polls;
        /// zero or negative, including the default -1, makes it call igr.@as() instead.
        /// </summary>
        public int writeRetryDelay = -1;
        internal TcpSocketClient(SecureTcpClient owner, System.Net.Sockets.Socket socket, object state)
                : base(owner, socket, state)
        {
            // Built once so each BeginReceive in StartReceive reuses the same delegate.
            this.receiveCallback = new AsyncCallback(this.OnReceive);
        }
        public override void SetSuspended(bool suspended)
        {
            base.SetSuspended(suspended);
        }
        /// <summary>
        /// Returns the connected peer's address text while a socket with a remote endpoint exists,
        /// otherwise the string last given to SetRemoteHost; for a resolved name the two differ, a
        /// host name before connecting and an address after.
        /// </summary>
        public string GetRemoteHost()
        {
            object lockObj = default(object);
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                if ((this.igs != null) && (this.igs.RemoteEndPoint != null))
                {
                    try
                    {
                        // The cast assumes an IP endpoint; any failure here is rethrown wrapped in
                        // PgpException.
                        return ((IPEndPoint)this.igs.RemoteEndPoint).Address.ToString();
                    }
                    catch (System.Exception ex)
                    {
                        throw new PgpException(ex);
                    }
                }
                return this.remoteHost;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
        }
        /// <summary>
        /// Stores the remote host and turns it into remoteAddress, which StartConnect requires.
        /// Null becomes empty and leaves the address null, so a later connect fails with 102. An IP
        /// literal is parsed in place; any other text is resolved on a background thread while this
        /// call blocks until an address or an error in igr.Q appears.
        /// </summary>
        public virtual void SetRemoteHost(string host)
        {
            object lockObj = default(object);
            var lockTaken = false;
            System.Threading.ThreadStart resolver = null;
            lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                // The target cannot change while any socket exists, connected or still connecting.
                if (this.igs != null)
                {
                    throw new PgpException(101, "Cannot change the RemoteHost at this time. A connection is in progress.");
                }
                this.remoteHost = host != null ? host : "";
                this.remoteAddress = null;
                if (this.remoteHost.Length == 0)
                {
                    return;
                }
                else if (IPAddress.TryParse(this.remoteHost, out this.remoteAddress))
                {
                    // Mode 2 lets the literal decide the family: for example "::1" sets useIPv6,
                    // and a previously chosen IPv4 local address is then dropped so StartConnect
                    // falls back to a matching wildcard.
                    if (this.ipVersion == 2)
                    {
                        this.useIPv6 = (this.remoteAddress.AddressFamily == AddressFamily.InterNetworkV6);
                        if ((this.localAddress != null) && (this.localAddress.AddressFamily != this.remoteAddress.AddressFamily))
                        {
                            this.localAddress = null;
                        }
                    }
                    return;
                }
                this.remoteAddress = null;
                // A new token per call means a resolver still running from an earlier call finds a
                // mismatch and discards its result.
                this.remoteResolveToken = new object();
                try
                {
                    this.igr.ResetNegotiation();
                    if (resolver == null)
                    {
                        resolver = new System.Threading.ThreadStart(this.ResolveRemoteHostThread);
                    }
                    (new System.Threading.Thread(resolver)).Start();
                    // The caller holds base.x while it waits; the resolver pulses base.x when
                    // done. A failed resolution leaves remoteAddress null and stores the error in
                    // igr.Q, which also ends this loop.
                    while ((this.remoteAddress == null) && (this.igr.Q == null))
                    {
                        this.igr.@as();
                    }
                }
                finally
                {
                    // Cleared on every exit, including an exception during the wait, so a late
                    // resolver result is ignored.
                    this.remoteResolveToken = null;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
        }
        /// <summary>
        /// Falls back in three steps: the bound local address of the current socket, then the
        /// configured host string, then the machine name from Dns.GetHostName when no local host
        /// was set.
        /// </summary>
        public string GetLocalHost()
        {
            object lockObj = default(object);
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                if ((this.igs != null) && (this.igs.LocalEndPoint != null))
                {
                    try
                    {
                        return ((IPEndPoint)this.igs.LocalEndPoint).Address.ToString();
                    }
                    catch (System.Exception ex)
                    {
                        throw new PgpException(ex);
                    }
                }
                if (this.localHost.Length > 0)
                {
                    return this.localHost;
                }
                return System.Net.Dns.GetHostName();
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
        }
        /// <summary>
        /// Mirrors SetRemoteHost for the local side: empty clears the binding address so
        /// StartConnect uses a wildcard, a literal is used as is, and a name is resolved in the
        /// background while the caller waits. No address-family adjustment follows here, unlike the
        /// remote side.
        /// </summary>
        public void SetLocalHost(string host)
        {
            object lockObj = default(object);
            System.String message;
            var lockTaken = false;
            System.Threading.ThreadStart resolver = null;
            lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                if (this.igs != null)
                {
                    message = "Cannot change the LocalHost at this time. A connection is in progress.";
                    throw new PgpException(1119, message);
                }
                if (host == null)
                {
                    host = "";
                }
                this.localHost = host;
                this.localAddress = null;
                if (this.localHost.Length == 0)
                {
                    return;
                }
                if (IPAddress.TryParse(this.localHost, out this.localAddress))
                {
                    return;
                }
                this.localResolveToken = new object();
                try
                {
                    this.igr.ResetNegotiation();
                    if (resolver == null)
                    {
                        resolver = new System.Threading.ThreadStart(this.ResolveLocalHostThread);
                    }
                    (new System.Threading.Thread(resolver)).Start();
                    // Like the remote wait, this loop also ends when the resolver stores an
                    // error in igr.Q.
                    while ((this.localAddress == null) && (this.igr.Q == null))
                    {
                        this.igr.@as();
                    }
                }
                finally
                {
                    this.localResolveToken = null;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
        }
        /// <summary>
        /// After a bind the socket's actual port is returned, which differs from a configured 0
        /// once the system or ConnectWorker picked a port.
        /// </summary>
        public int GetLocalPort()
        {
            object lockObj = default(object);
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                if ((this.igs != null) && (this.igs.LocalEndPoint != null))
                {
                    try
                    {
                        return ((IPEndPoint)this.igs.LocalEndPoint).Port;
                    }
                    catch (System.Exception ex)
                    {
                        throw new PgpException(ex);
                    }
                }
                return this.localPort;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
        }
        /// <summary>
        /// No range check here; the value first reaches IPEndPoint in ConnectWorker, where an
        /// out-of-range port makes the constructor throw and is recorded as connection failure 700.
        /// </summary>
        public virtual void SetRemotePort(int port)
        {
            System.String message;
            var lockTaken = false;
            object lockObj = default(object);
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                if (this.igs == null)
                {
                    this.remotePort = port;
                }
                else
                {
                    message = "Cannot change the RemotePort at this time. A connection is in progress.";
                    throw new PgpException(100, message);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
        }
        /// <summary>
        /// Zero lets ConnectWorker choose: it either scans ports 512 to 1023 (when this.A() returns
        /// true) or binds port 0.
        /// </summary>
        public void SetLocalPort(int port)
        {
            System.String message;
            var lockTaken = false;
            object lockObj = default(object);
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                if (this.igs != null)
                {
                    message = "Cannot change the LocalPort at this time. A connection is in progress.";
                    throw new PgpException(106, message);
                }
                this.localPort = port;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
        }
        /// <summary>
        /// Unlocked; maps true to ipVersion 1 and false to 0 and leaves happyEyeballs as it is.
        /// </summary>
        public void SetUseIPv6(bool value)
        {
            this.useIPv6 = value;
            this.ipVersion = value ? 1 : 0;
        }
        public bool GetUseIPv6()
        {
            System.Boolean result = this.useIPv6;
            return result;
        }
        /// <summary>
        /// Accepts 0 to 3 and otherwise throws a plain Exception. For example 2 sets useIPv6 until
        /// SetRemoteHost sees the real family, and 3 clears it and replaces any
        /// HappyEyeballsConnector, discarding its cached addresses.
        /// </summary>
        public void SetIPVersion(int version)
        {
            var valid = (version == 0) || (version == 1) || (version == 2) || (version == 2) || (version == 3);
            if (!valid)
            {
                throw new System.Exception("Invalid IPVersion value.");
            }
            this.ipVersion = version;
            this.useIPv6 = (version == 1) || (version == 2);
            this.happyEyeballs = (this.ipVersion == 3) ? new HappyEyeballsConnector() : null;
        }
        public int GetIPVersion()
        {
            System.Int32 result = this.ipVersion;
            return result;
        }
        /// <summary>
        /// Length of the igw array actually used for receives; it can differ from
        /// GetReceiveBufferSize after TrySetReceiveBufferSize, since only SetReceiveBufferSize
        /// reallocates igw.
        /// </summary>
        public int GetReceiveBufferLength()
        {
            bool lockTaken = false;
            System.Int32 result;
            object lockObj = default(object);
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                result = this.igw.Length;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
            return result;
        }
        /// <summary>
        /// Allowed only before a connection: sets the OS option on an unconnected socket, letting
        /// any error propagate, and replaces igw with a new array of size bytes.
        /// </summary>
        public void SetReceiveBufferSize(int size)
        {
            bool lockTaken = false;
            object lockObj = default(object);
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                if ((this.igs != null) && this.igs.Connected)
                {
                    throw new PgpException(0, "Cannot change the RecvBufferSize at this time. A connection is in progress.");
                }
                if (this.igs != null)
                {
                    this.igs.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, size);
                }
                this.receiveBufferSize = size;
                this.igw = new byte[size];
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
        }
        /// <summary>
        /// Tolerant variant for live connections: sizes of 2048 or less and OS errors are ignored
        /// for the socket, the stored size is updated anyway, and igw keeps its old length. On an
        /// unconnected socket nothing is set now; ApplySocketOptions applies the size after
        /// connecting.
        /// </summary>
        public void TrySetReceiveBufferSize(int size)
        {
            bool lockTaken = false;
            object lockObj = default(object);
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                if ((this.igs != null) && this.igs.Connected)
                {
                    try
                    {
                        if (size > 2048)
                        {
                            this.igs.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, size);
                        }
                    }
                    catch
                    {
                    }
                }
                this.receiveBufferSize = size;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
        }
        public int GetReceiveBufferSize()
        {
            bool lockTaken = false;
            System.Int32 result;
            object lockObj = default(object);
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                result = this.receiveBufferSize;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
            return result;
        }
        /// <summary>
        /// Same rules as TrySetReceiveBufferSize for the send side; there is no send array to
        /// resize.
        /// </summary>
        public void SetSendBufferSize(int size)
        {
            bool lockTaken = false;
            object lockObj = default(object);
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                if ((this.igs != null) && this.igs.Connected)
                {
                    try
                    {
                        if (size > 2048)
                        {
                            this.igs.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, size);
                        }
                    }
                    catch
                    {
                    }
                }
                this.sendBufferSize = size;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
        }
        public int GetSendBufferSize()
        {
            bool lockTaken = false;
            System.Int32 result;
            object lockObj = default(object);
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                result = this.sendBufferSize;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
            return result;
        }
        /// <summary>
        /// Applies only when this.AB() is true and stores nothing, so ApplySocketOptions does not
        /// repeat it on a later connection; failures surface with 202.
        /// </summary>
        public void SetOutOfBandInline(bool value)
        {
            System.String message;
            bool lockTaken = false;
            object lockObj = default(object);
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                if (this.AB())
                {
                    try
                    {
                        this.igs.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.OutOfBandInline, value ? 1 : 0);
                    }
                    catch (System.Exception ex)
                    {
                        message = "Could not set OutOfBand: " + ex.Message;
                        throw new PgpException(202, message);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
        }
        /// <summary>
        /// Maps the flag to a LingerOption: true with lingerTime 0 gives (false, 0), true with
        /// lingerTime 30 gives (true, 30), and false gives (true, 0), which under standard socket
        /// behavior makes Close drop unsent data and reset the connection. Socket errors are
        /// ignored; the flag is stored either way and replayed by ApplySocketOptions.
        /// </summary>
        public void SetLinger(bool value)
        {
            System.Net.Sockets.LingerOption option;
            bool lockTaken = false;
            object lockObj = default(object);
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                if ((this.igs != null) && this.igs.Connected)
                {
                    try
                    {
                        option = null;
                        if (value)
                        {
                            if (this.lingerTime == 0)
                            {
                                option = new System.Net.Sockets.LingerOption(false, 0);
                            }
                            else
                            {
                                option = new System.Net.Sockets.LingerOption(true, this.lingerTime);
                            }
                        }
                        else
                        {
                            option = new System.Net.Sockets.LingerOption(true, 0);
                        }
                        this.igs.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, option);
                    }
                    catch
                    {
                    }
                }
                this.linger = value;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
        }
        public bool GetLinger()
        {
            bool lockTaken = false;
            System.Boolean result;
            object lockObj = default(object);
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                result = this.linger;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
            return result;
        }
        /// <summary>
        /// Seconds, as LingerOption expects. The write is unlocked, and SetLinger then reapplies
        /// the current flag so a connected socket picks up the new time.
        /// </summary>
        public void SetLingerTime(int seconds)
        {
            this.lingerTime = seconds;
            this.SetLinger(this.linger);
        }
        public int GetLingerTime()
        {
            bool lockTaken = false;
            System.Int32 result;
            object lockObj = default(object);
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                result = this.lingerTime;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
            return result;
        }
        /// <summary>
        /// Two paths on a connected socket: when CryptoSettings.N() is true, keep-alive is being
        /// enabled and a custom time or interval exists, a KeepAliveValues block goes through
        /// IOControl; otherwise only the plain KeepAlive option is switched. Errors are swallowed
        /// and keepAlive is stored regardless, so a later connection tries again through
        /// ApplySocketOptions.
        /// </summary>
        public void ApplyKeepAlive(bool value)
        {
            System.Byte[] settings;
            bool lockTaken = false;
            object lockObj = default(object);
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                if ((this.igs != null) && this.igs.Connected)
                {
                    try
                    {
                        if (CryptoSettings.N() && value && ((this.keepAliveTime > 0) || (this.keepAliveInterval > 0)))
                        {
                            // Three UInt32 values in machine byte order: on/off at offset 0, idle
                            // time at 4, interval at 8. Example: time 0 and interval 5000 produce
                            // 1, 7200000 and 5000.
                            settings = new System.Byte[12];
                            BitConverter.GetBytes((System.UInt32)(value ? 1 : 0)).CopyTo(settings, 0);
                            BitConverter.GetBytes((System.UInt32)(this.keepAliveTime > 0 ? this.keepAliveTime : 7200000)).CopyTo(settings, 4);
                            BitConverter.GetBytes((System.UInt32)(this.keepAliveInterval > 0 ? this.keepAliveInterval : 1000)).CopyTo(settings, 8);
                            this.igs.IOControl(IOControlCode.KeepAliveValues, settings, null);
                        }
                        else
                        {
                            this.igs.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, value ? 1 : 0);
                        }
                    }
                    catch
                    {
                    }
                }
                this.keepAlive = value;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
        }
        public bool GetKeepAlive()
        {
            bool lockTaken = false;
            System.Boolean result;
            object lockObj = default(object);
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                result = this.keepAlive;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
            return result;
        }
        /// <summary>
        /// Setting a time turns keep-alive on: with keepAlive false and interval 0,
        /// SetKeepAliveTime(30000) calls ApplyKeepAlive(true). A time of 0 turns it off only when
        /// the interval is 0 and keepAlive was already false; once on, zeroing both values leaves
        /// it on. The nested call re-enters the same monitor.
        /// </summary>
        public void SetKeepAliveTime(int time)
        {
            bool lockTaken = false;
            object lockObj = default(object);
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                this.keepAliveTime = time;
                this.ApplyKeepAlive(time > 0 || this.keepAliveInterval > 0 || this.keepAlive);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
        }
        public int GetKeepAliveTime()
        {
            bool lockTaken = false;
            System.Int32 result;
            object lockObj = default(object);
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                result = this.keepAliveTime;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
            return result;
        }
        /// <summary>
        /// Same rule as SetKeepAliveTime with time and interval swapped.
        /// </summary>
        public void SetKeepAliveInterval(int interval)
        {
            bool lockTaken = false;
            object lockObj = default(object);
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                this.keepAliveInterval = interval;
                this.ApplyKeepAlive(this.keepAliveTime > 0 || interval > 0 || this.keepAlive);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
        }
        public int GetKeepAliveInterval()
        {
            bool lockTaken = false;
            System.Int32 result;
            object lockObj = default(object);
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                result = this.keepAliveInterval;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
            return result;
        }
        /// <summary>
        /// Sets Debug at the Tcp level on a connected socket and ignores failures;
        /// ApplySocketOptions replays the stored flag and, if that fails, reads the socket's value
        /// back into it.
        /// </summary>
        public void SetDebug(bool value)
        {
            bool lockTaken = false;
            object lockObj = default(object);
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                if ((this.igs != null) && this.igs.Connected)
                {
                    try
                    {
                        this.igs.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, value);
                    }
                    catch
                    {
                    }
                }
                this.debug = value;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
        }
        public bool GetDebug()
        {
            bool lockTaken = false;
            System.Boolean result;
            object lockObj = default(object);
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                result = this.debug;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
            return result;
        }
        /// <summary>
        /// igu holds the wanted mode for later sockets, because ApplySocketOptions copies it onto
        /// each new connection; the live socket changes only when this.AB() is true.
        /// </summary>
        public void SetBlocking(bool value)
        {
            bool lockTaken = false;
            object lockObj = default(object);
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                if (this.AB())
                {
                    this.igs.Blocking = value;
                }
                this.igu = value;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
        }
        /// <summary>
        /// Prefers the live socket's mode over the stored igu whenever a socket exists, connected
        /// or not.
        /// </summary>
        public bool GetBlocking()
        {
            object lockObj = default(object);
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                if (this.igs != null)
                {
                    return this.igs.Blocking;
                }
                return this.igu;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
        }
        public bool CanReceive()
        {
            System.Boolean result = this.Aw();
            return result;
        }
        /// <summary>
        /// Keeps at most one receive outstanding: ihc must be set and is cleared here; the
        /// synchronous path below and OnConnected set it again. this.AA() gives the byte count, and
        /// zero or less requests nothing.
        /// </summary>
        public override void StartReceive()
        {
            System.Int32 count;
            System.Byte[] buffer;
            System.Int32 offset, read;
            if (!this.ihc)
            {
                return;
            }
            count = this.AA();
            if (count <= 0)
            {
                return;
            }
            this.ihc = false;
            buffer = this.igw;
            offset = this.iha;
            // When iht exists and reports IsEnd(), data is read from it straight into igw at
            // offset iha and handed to igr.J without touching the socket. Otherwise the socket
            // reads into the separate ihu buffer, from its start and for its full length, instead
            // of igw.
            if (this.iht != null)
            {
                if (this.iht.IsEnd())
                {
                    read = this.iht.Read(buffer, offset, count);
                    this.igr.J(1, buffer, offset, read);
                    // iha advances through this.A(iha, read) rather than by plain addition.
                    this.iha = this.A(this.iha, read);
                    this.ihc = true;
                    base.k();
                    return;
                }
                buffer = this.ihu;
                offset = 0;
                count = this.ihu.Length;
            }
            try
            {
                // Passing the socket as async state lets OnReceive ignore a completion that
                // belongs to a socket since replaced.
                this.igs.BeginReceive(buffer, offset, count, SocketFlags.None, this.receiveCallback, this.igs);
            }
            catch (System.Exception ex)
            {
                // The error goes to djv; then ihg is set when ihf and CanReceive() are both true,
                // otherwise k(false, false) runs. Anything thrown by those calls is ignored.
                this.djv(new PgpException(ex));
                try
                {
                    if (this.ihf && this.CanReceive())
                    {
                        this.ihg = true;
                    }
                    else
                    {
                        this.k(false, false);
                    }
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Synchronous out-of-band send; null or empty data, or this.AB() returning false, makes it
        /// a no-op, and errors are wrapped with 0.
        /// </summary>
        public void SendUrgentData(System.Byte[] data)
        {
            System.String message;
            if ((data != null) && (data.Length > 0) && this.AB())
            {
                try
                {
                    this.igs.Send(data, 0, data.Length, SocketFlags.OutOfBand);
                }
                catch (System.Exception ex)
                {
                    message = "Error sending TCP urgent data: " + ex.Message;
                    throw new PgpException(0, message);
                }
            }
        }
        /// <summary>
        /// Blocking mode loops until all count bytes from offset are sent, waiting for writability
        /// between attempts; non-blocking mode makes one attempt and returns. igv totals bytes sent
        /// by this call, B marks a send in progress for CloseSocket and OnReceive, and ihd keeps
        /// the object DictionaryHelper.I() returned so CloseSocket can recognise it. Failures other
        /// than the would-block cases close the socket, report through UQ and throw.
        /// </summary>
        public override void SendData(byte[] buffer, int offset, int count, int mode, bool blocking)
        {
            System.Object lockObj = default(System.Object);
            System.Int32 sent;
            PgpException error;
            System.Boolean errorLockTaken;
            System.Exception waitError;
            TcpSocketClient.WritePollWorker worker;
            System.Boolean workerLockTaken;
            System.Byte[] sentBytes;
            System.Boolean statsLockTaken, failLockTaken;
            TcpSocketClient.WritePollThread pollThread;
            System.Boolean pollLockTaken;
            this.igv = 0;
            try
            {
                this.B = true;
                this.ihd = DictionaryHelper.I();
                // The socket is captured once; each pass compares it with igs, so a close or
                // reconnect during the send ends the loop with 1117 rather than writing to a new
                // connection.
                var socket = this.igs;
                while (count > 0)
                {
                    System.Boolean lockTaken = false;
                    try
                    {
                        System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                        // Blocking sends wait here until Poll reports writable, an error appears
                        // in ihe, or the socket changes. With writePollTimeout 1000 each Poll
                        // waits 1 ms, then writeRetryDelay or igr.@as() spaces the retries.
                        while ((this.ihe == null) && blocking && (this.igs != null) && (object)socket == (object)this.igs)
                        {
                            if (this.igs.Poll(this.writePollTimeout, SelectMode.SelectWrite))
                            {
                                break;
                            }
                            if (this.writeRetryDelay > 0)
                            {
                                this.igr.WaitWithTimeout(this.writeRetryDelay);
                                continue;
                            }
                            this.igr.@as();
                        }
                        if (this.ihe != null)
                        {
                            throw this.ihe;
                        }
                        this.AJ();
                        if (((object)socket != (object)this.igs) || (this.igs == null))
                        {
                            throw new PgpException(1117, "Action impossible while not connected.");
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            System.Threading.Monitor.Exit(lockObj);
                        }
                    }
                    try
                    {
                        sent = 0;
                        if (this.sendNonBlocking)
                        {
                            this.lastSendError = SocketError.Success;
                            // This overload reports failure through lastSendError instead of
                            // throwing, so WouldBlock can be told apart from real errors.
                            sent = this.igs.Send(buffer, offset, count, SocketFlags.None, out this.lastSendError);
                            if (this.lastSendError != SocketError.Success)
                            {
                                if (this.lastSendError != SocketError.WouldBlock)
                                {
                                    // Any other error closes the socket and notifies UQ, but only
                                    // while it still counts as connected; CloseSocket nulls igs,
                                    // so a second failure does not repeat the close.
                                    error = new PgpException((System.Int32)this.lastSendError, "Send error");
                                    errorLockTaken = false;
                                    try
                                    {
                                        System.Threading.Monitor.Enter(lockObj = base.x, ref errorLockTaken);
                                        this.B = false;
                                        if ((this.igs != null) && this.igs.Connected)
                                        {
                                            this.CloseSocket();
                                            this.UQ(error);
                                        }
                                    }
                                    finally
                                    {
                                        if (errorLockTaken)
                                        {
                                            System.Threading.Monitor.Exit(lockObj);
                                        }
                                    }
                                    throw error;
                                }
                                workerLockTaken = false;
                                try
                                {
                                    System.Threading.Monitor.Enter(lockObj = base.x, ref workerLockTaken);
                                    // WouldBlock: a thread-pool WritePollWorker polls until the
                                    // socket is writable and sets igt. A non-blocking caller
                                    // returns at once after AI(); a blocking caller waits for igt
                                    // in WaitWithTimeout(10) steps, consumes it, and retries the
                                    // same bytes through continue.
                                    worker = new TcpSocketClient.WritePollWorker();
                                    worker.owner = this;
                                    worker.state = new TcpSocketClient.WritePollState(this.igs, blocking);
                                    System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(worker.PollWrite), null);
                                    if (!blocking)
                                    {
                                        this.AI();
                                        return;
                                    }
                                    while (!this.igt)
                                    {
                                        try
                                        {
                                            this.igr.WaitWithTimeout(10);
                                        }
                                        catch (System.Exception ex)
                                        {
                                            waitError = ex;
                                            // Clearing isWaiting tells the poller nobody waits any
                                            // more, so once writable it calls AN() itself.
                                            worker.state.isWaiting = false;
                                            throw waitError;
                                        }
                                    }
                                    this.igt = false;
                                }
                                finally
                                {
                                    if (workerLockTaken)
                                    {
                                        System.Threading.Monitor.Exit(lockObj);
                                    }
                                }
                                continue;
                            }
                        }
                        else
                        {
                            sent = this.igs.Send(buffer, offset, count, SocketFlags.None);
                        }
                        this.igr.dje(sent);
                        // Unless mode is 1, W receives the sent bytes: buffer itself when sent is
                        // at least buffer.Length, otherwise a copy of the sent slice from
                        // StringHelper2.W. Example: a 100-byte buffer with sent 40 passes a
                        // 40-byte copy; sent 100 passes buffer.
                        if (mode != 1)
                        {
                            if (sent < buffer.Length)
                            {
                                sentBytes = StringHelper2.W(buffer, offset, sent);
                            }
                            else
                            {
                                sentBytes = buffer;
                            }
                            this.W(sent, sentBytes);
                        }
                        // Example: count 1000 and a send of 600 move offset by 600 and leave count
                        // 400, so a blocking call loops again while a non-blocking call stops with
                        // igv 600.
                        this.igv = this.igv + sent;
                        offset = offset + sent;
                        count = count - sent;
                        statsLockTaken = false;
                        try
                        {
                            // e takes ArrayUtil.t() and ihn accumulates bytes sent across calls;
                            // both change only under the lock.
                            System.Threading.Monitor.Enter(lockObj = base.x, ref statsLockTaken);
                            this.e = ArrayUtil.t();
                            this.ihn = this.ihn + sent;
                        }
                        finally
                        {
                            if (statsLockTaken)
                            {
                                System.Threading.Monitor.Exit(lockObj);
                            }
                        }
                        if (!blocking)
                        {
                            break;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // A SocketException for which PgpException.I returns 10035 is treated as
                        // retryable; any other exception closes the socket and is thrown as
                        // PgpException.
                        if (!((ex is System.Net.Sockets.SocketException) && PgpException.I(ex) == 10035))
                        {
                            error = new PgpException(ex);
                            failLockTaken = false;
                            try
                            {
                                System.Threading.Monitor.Enter(lockObj = base.x, ref failLockTaken);
                                this.B = false;
                                if ((this.igs != null) && this.igs.Connected)
                                {
                                    this.CloseSocket();
                                    this.UQ(error);
                                }
                            }
                            finally
                            {
                                if (failLockTaken)
                                {
                                    System.Threading.Monitor.Exit(lockObj);
                                }
                            }
                            throw error;
                        }
                        pollLockTaken = false;
                        try
                        {
                            System.Threading.Monitor.Enter(lockObj = base.x, ref pollLockTaken);
                            // Here a dedicated background WritePollThread waits for writability. A
                            // non-blocking caller gets 135 after AI(); a blocking caller waits for
                            // igt through igr.@as(), resets it, and the outer loop resends.
                            pollThread = new TcpSocketClient.WritePollThread();
                            pollThread.owner = this;
                            pollThread.state = new TcpSocketClient.WritePollState(this.igs, blocking);
                            (new System.Threading.Thread(new System.Threading.ThreadStart(pollThread.PollWriteThreadBody))).Start();
                            if (!blocking)
                            {
                                this.AI();
                                throw new PgpException(135, "Operation would block.");
                            }
                            while (!this.igt)
                            {
                                try
                                {
                                    this.igr.@as();
                                }
                                catch (System.Exception waitEx)
                                {
                                    waitError = waitEx;
                                    pollThread.state.isWaiting = false;
                                    throw waitError;
                                }
                            }
                            this.igt = false;
                        }
                        finally
                        {
                            if (pollLockTaken)
                            {
                                System.Threading.Monitor.Exit(lockObj);
                            }
                        }
                    }
                }
                // Left set after a completed pass, including a non-blocking break, so the next
                // wait on igt in SendData or WaitForWritable ends without polling until something
                // clears it.
                this.igt = true;
            }
            finally
            {
                // Cleared on every exit, throws included, so CloseSocket no longer waits on this
                // send.
                this.B = false;
                this.ihd = null;
            }
        }
        /// <summary>
        /// Forwards the stream to H together with the current receive buffer size.
        /// </summary>
        public void SendPacket(IBinaryStream stream)
        {
            this.H(stream, this.receiveBufferSize);
        }
        /// <summary>
        /// Resets the counters, requires remoteAddress and settles the local address family before
        /// creating or adopting a socket. A socket already held in C is used as is; otherwise mode
        /// 3 may connect through HappyEyeballsConnector, and other cases create a new TCP socket
        /// for remoteAddress's family. A connected socket goes straight to OnConnected on this
        /// thread; otherwise ConnectThread binds and connects in the background.
        /// </summary>
        protected override void StartConnect()
        {
            IPAddress local, remote;
            System.Threading.ThreadStart connector = null;
            // Clearing igr.Q discards an error left by earlier resolution.
            this.igr.Q = null;
            this.igy = this.igz = this.iha = 0;
            this.ihb = 0;
            // Null means no remote host was set or it could not be resolved; the message names the
            // FirewallHost when igr reports an active firewall.
            if (this.remoteAddress == null)
            {
                if (this.igr.IsFirewallActive())
                {
                    throw new PgpException(102, "The FirewallHost address is invalid.");
                }
                throw new PgpException(102, "The RemoteHost address is invalid.");
            }
            if (this.localAddress == null)
            {
                this.localAddress = this.useIPv6 ? IPAddress.IPv6Any : IPAddress.Any;
            }
            if (this.localAddress == IPAddress.IPv6Any && !this.useIPv6)
            {
                this.localAddress = IPAddress.Any;
            }
            else if (this.localAddress == IPAddress.Any && this.useIPv6)
            {
                this.localAddress = IPAddress.IPv6Any;
            }
            if (this.C != null)
            {
                this.igs = this.C;
                this.C = null;
            }
            else
            {
                // Mode 3: when SelectAddresses reports the hosts resolved, addresses cached by an
                // earlier successful TryConnect replace the current ones; after a host change
                // those are null and the resolved addresses stay. Otherwise TryConnect tries a
                // direct connection, and on failure both hosts are looked up again through
                // DictionaryHelper.A with false, ignoring lookup errors.
                if (this.GetIPVersion() == 3)
                {
                    this.igr.LogEvent(3, "HappyEyeballs: Local Address: " + this.localHost + ", Remote Address: " + this.remoteHost, "Info");
                    this.happyEyeballs.SelectAddresses(this.localHost, this.remoteHost);
                    if (this.happyEyeballs.IsResolved())
                    {
                        if (this.happyEyeballs.GetRemoteAddress() != null)
                        {
                            this.remoteAddress = this.happyEyeballs.GetRemoteAddress();
                            this.localAddress = this.happyEyeballs.GetLocalAddress();
                        }
                        this.igr.LogEvent(3, "HappyEyeballs: Connect to remote host with " + (this.happyEyeballs.IsIPv6() ? "IPv6" : "IPv4"), "Info");
                    }
                    else
                    {
                        this.igs = this.happyEyeballs.TryConnect(this.localPort, this.remotePort, base.l());
                        if (this.igs == null)
                        {
                            this.igr.LogEvent(3, "HappyEyeballs: Failed to connected to remote host with IPv6", "Info");
                            try
                            {
                                local = StringHelper2.Ha(this.localHost) ? IPAddress.Any : DictionaryHelper.A(this.localHost, false);
                                remote = DictionaryHelper.A(this.remoteHost, false);
                                this.remoteAddress = remote;
                                this.localAddress = local;
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                        else
                        {
                            this.igr.LogEvent(3, "HappyEyeballs: Connected to remote host with IPv6 successfully", "Info");
                        }
                    }
                }
                // Creates a socket unless TryConnect returned a connected one; the family follows
                // remoteAddress, which the mode-3 fallback may just have replaced.
                if (this.igs == null || !this.igs.Connected)
                {
                    this.igs = new System.Net.Sockets.Socket(this.remoteAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                }
                // ReuseAddress is set whenever base.l() is true, also on a socket TryConnect
                // already connected.
                if (base.l())
                {
                    this.igs.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
                }
            }
            // Bind and connect block, so they run on a background thread; an already connected
            // socket skips straight to OnConnected here.
            if (!this.igs.Connected)
            {
                if (connector == null)
                {
                    connector = new System.Threading.ThreadStart(this.ConnectThread);
                }
                (new System.Threading.Thread(connector)).Start();
            }
            else
            {
                this.OnConnected(this.igs);
            }
        }
        /// <summary>
        /// Runs on the connect thread with the socket igs held when the thread started; a different
        /// igs by then means the attempt was superseded, and it returns untouched. Bind and connect
        /// failures are stored in ihe rather than thrown, and OnConnected is called either way to
        /// report the outcome. Mode 3 then records that outcome in happyEyeballs.
        /// </summary>
        private void ConnectWorker(object socket)
        {
            object lockObj = default(object);
            System.Boolean bound;
            System.Int32 startPort, attempt, port;
            System.Boolean connected = false;
            System.Exception error;
            var lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                if (socket != this.igs)
                {
                    return;
                }
                this.connectPending = true;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
            try
            {
                if (!this.igs.Connected)
                {
                    // Local port 0 with this.A() true binds a port in 512 to 1023, starting at 512
                    // plus ArrayUtil.t() modulo 512 and wrapping. Example: startPort 1000 and
                    // attempt 30 give 1030, which wraps to 518. The 512 attempts reach each port
                    // in the range once; ports in TimeWait toward the same remote endpoint are
                    // skipped, and a bind error calls igr.dje(0) before moving on.
                    if ((this.localPort == 0) && this.A())
                    {
                        bound = false;
                        startPort = 512 + (System.Int32)(ArrayUtil.t() % 512);
                        attempt = 0;
                        while ((!bound) && (attempt < 512))
                        {
                            port = startPort + attempt;
                            if (port > 1023)
                            {
                                port = 512 + (port - 1024);
                            }
                            try
                            {
                                if (!IsPortInTimeWait(port, this.remoteAddress, this.remotePort))
                                {
                                    this.igs.Bind(new IPEndPoint(this.localAddress, port));
                                    bound = true;
                                }
                            }
                            catch (System.Net.Sockets.SocketException)
                            {
                                this.igr.dje(0);
                            }
                            attempt++;
                        }
                        // Running out of ports leaves the socket unbound and sets 5001, which also
                        // skips the Connect below.
                        if (!bound)
                        {
                            this.ihe = new PgpException(5001, "All addresses are in use at this moment.");
                        }
                    }
                    else
                    {
                        try
                        {
                            this.igs.Bind(new IPEndPoint(this.localAddress, this.localPort));
                        }
                        catch (System.Exception ex)
                        {
                            error = ex;
                            // When CryptoSettings.U() is true and no port was requested, a bind
                            // failure is ignored and Connect proceeds, which binds the socket
                            // implicitly.
                            if (!(CryptoSettings.U() && this.localPort == 0))
                            {
                                if (this.localPort == 0)
                                {
                                    this.ihe = new PgpException(error, 5001, string.Format("Could not bind to LocalAddress ({0}). Error: {1}", this.localAddress, error.Message));
                                }
                                else
                                {
                                    this.ihe = new PgpException(error, 5001, string.Format("Could not bind to LocalAddress or LocalPort ({0}:{1}). Error: {2}", this.localAddress, this.localPort, error.Message));
                                }
                            }
                        }
                    }
                    // Connect runs only when binding left no error; an invalid remotePort also
                    // ends here as failure 700, because the IPEndPoint constructor throws inside
                    // the try.
                    if (this.ihe == null)
                    {
                        try
                        {
                            this.igs.Connect(new IPEndPoint(this.remoteAddress, this.remotePort));
                        }
                        catch (System.Exception ex)
                        {
                            error = ex;
                            this.ihe = new PgpException(error, 700, "Connection failed: " + error.Message);
                        }
                    }
                }
                // igx gets an array the size of igw only when igr.ReduceMemoryAllocation is set;
                // otherwise it is null.
                this.igx = this.igr.ReduceMemoryAllocation ? new byte[this.igw.Length] : null;
                connected = this.igs.Connected;
                // OnConnected tells success from failure by igs.Connected; the empty catch keeps
                // any exception from leaving the background thread.
                this.OnConnected(this.igs);
            }
            catch
            {
            }
            // A failed mode-3 attempt resets happyEyeballs so the next StartConnect classifies the
            // hosts again; success marks it resolved with the family actually used, and cached
            // addresses are reused only if TryConnect stored them.
            if (this.GetIPVersion() == 3)
            {
                if (connected)
                {
                    this.happyEyeballs.SetResolved(true);
                    this.happyEyeballs.SetIPv6(this.remoteAddress.AddressFamily == AddressFamily.InterNetworkV6);
                    this.igr.LogEvent(3, "HappyEyeballs: Connected to remote host with " + (this.happyEyeballs.IsIPv6() ? "IPv6" : "IPv4") + " successfully", "Info");
                }
                else
                {
                    this.igr.LogEvent(3, "Failed to connect to the remote host", "Info");
                    this.happyEyeballs.Reset();
                }
            }
        }
        /// <summary>
        /// Scans the machine's active TCP connections for one in TimeWait with this local port and
        /// the same remote address and port; the local address is not compared. Any failure while
        /// querying returns false, so the port is tried anyway.
        /// </summary>
        private static bool IsPortInTimeWait(int localPort, System.Net.IPAddress remoteAddress, int remotePort)
        {
            System.Net.NetworkInformation.IPGlobalProperties properties;
            System.Net.NetworkInformation.TcpConnectionInformation[] connections;
            try
            {
                properties = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties();
                connections = properties.GetActiveTcpConnections();
                foreach (System.Net.NetworkInformation.TcpConnectionInformation connection in connections)
                {
                    if ((connection.State == System.Net.NetworkInformation.TcpState.TimeWait) && (connection.LocalEndPoint.Port == localPort) && (connection.RemoteEndPoint.Port == remotePort) && connection.RemoteEndPoint.Address.Equals(remoteAddress))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Copies the stored settings onto a freshly connected socket; OnConnected calls it under
        /// the lock. When the socket rejects an option, the field is overwritten with the socket's
        /// actual value where that can be read, so later getters report what the socket uses.
        /// Buffer sizes of 2048 or less are not applied.
        /// </summary>
        private void ApplySocketOptions()
        {
            System.Net.Sockets.LingerOption option;
            // Unlike the options below, a failure here is not caught in this method.
            this.igs.Blocking = this.igu;
            try
            {
                this.igs.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, this.debug ? 1 : 0);
            }
            catch
            {
                try
                {
                    this.debug = ((System.Int32)this.igs.GetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug) == 1);
                }
                catch
                {
                }
            }
            try
            {
                this.ApplyKeepAlive(this.keepAlive);
            }
            catch
            {
                try
                {
                    this.keepAlive = ((System.Int32)this.igs.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive) == 1);
                }
                catch
                {
                }
            }
            try
            {
                if (this.receiveBufferSize > 2048)
                {
                    this.igs.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, this.receiveBufferSize);
                }
            }
            catch
            {
                try
                {
                    this.receiveBufferSize = (System.Int32)this.igs.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer);
                }
                catch
                {
                }
            }
            try
            {
                if (this.sendBufferSize > 2048)
                {
                    this.igs.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, this.sendBufferSize);
                }
            }
            catch
            {
                try
                {
                    this.sendBufferSize = (System.Int32)this.igs.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer);
                }
                catch
                {
                }
            }
            option = null;
            try
            {
                if (this.linger)
                {
                    if (this.lingerTime == 0)
                    {
                        option = new System.Net.Sockets.LingerOption(false, 0);
                    }
                    else
                    {
                        option = new System.Net.Sockets.LingerOption(true, this.lingerTime);
                    }
                }
                else
                {
                    option = new System.Net.Sockets.LingerOption(true, 0);
                }
                // Same LingerOption mapping as SetLinger; a failure is ignored without reading the
                // value back.
                this.igs.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, option);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Tears down the current socket and resets the counters. Receive is shut down first, then
        /// the method waits while a send is in progress (B) and ihb is neither 0 nor 2, so a
        /// running SendData can finish, then send is shut down. Each step's error goes to djv
        /// instead of stopping the close.
        /// </summary>
        protected override void CloseSocket()
        {
            // Clearing ihc stops StartReceive from issuing another receive.
            this.ihc = this.L = false;
            System.Exception error;
            if (this.igs != null)
            {
                // A socket that ConnectWorker has not yet connected is closed without any Shutdown
                // call.
                if (!(this.connectPending && !this.igs.Connected))
                {
                    try
                    {
                        this.igs.Shutdown(SocketShutdown.Receive);
                    }
                    catch (System.Exception ex)
                    {
                        error = ex;
                        this.djv(new PgpException(error));
                    }
                    // The wait ends at once when DictionaryHelper.I() yields the same object
                    // SendData stored in ihd.
                    while (this.B && this.ihb != 0 && this.ihb != 2)
                    {
                        if ((object)this.ihd == (object)DictionaryHelper.I())
                        {
                            break;
                        }
                        this.igr.@as();
                    }
                    try
                    {
                        this.igs.Shutdown(SocketShutdown.Send);
                    }
                    catch (System.Exception ex)
                    {
                        error = ex;
                        this.djv(new PgpException(error));
                    }
                }
                try
                {
                    this.igs.Close();
                }
                catch (System.Exception ex)
                {
                    error = ex;
                    this.djv(new PgpException(error));
                }
                // Nulling igs makes pending receive callbacks, write pollers and connect threads
                // see a different socket and return.
                this.igs = null;
            }
            this.igy = this.igz = this.iha = 0;
            this.ihb = 0;
        }
        /// <summary>
        /// Runs on a background thread under the lock; a token different from localResolveToken
        /// means the request was superseded. The first listed address is the fallback and the first
        /// of the preferred family replaces it. Example: with useIPv6 false and a list of one IPv6
        /// then one IPv4 address, the IPv4 one is taken; with only IPv6 entries the first stays.
        /// Errors, including an empty list, land in igr.Q, ending the setter's wait.
        /// </summary>
        private void ResolveLocalHost(object token)
        {
            object lockObj = default(object);
            System.Net.IPHostEntry entry;
            System.Int32 index;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                if (token != this.localResolveToken)
                {
                    return;
                }
                try
                {
                    entry = System.Net.Dns.GetHostEntry(this.localHost);
                    this.localAddress = entry.AddressList[0];
                    for (index = 0; index < entry.AddressList.Length; index++)
                    {
                        if (entry.AddressList[index].AddressFamily == (this.useIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
                        {
                            this.localAddress = entry.AddressList[index];
                            break;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    this.igr.Q = new PgpException(ex);
                }
                // Cleared here as well as in SetLocalHost's finally, before DictionaryHelper.Y is
                // called on base.x.
                this.localResolveToken = null;
                DictionaryHelper.Y(base.x);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
        }
        /// <summary>
        /// Same address selection as ResolveLocalHost, applied to remoteAddress. In mode 2 the
        /// family found then sets useIPv6 and drops a local address of the other family.
        /// remoteResolveToken is left for SetRemoteHost's finally to clear.
        /// </summary>
        private void ResolveRemoteHost(object token)
        {
            object lockObj = default(object);
            System.Net.IPHostEntry entry;
            System.Int32 index;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                if (token != this.remoteResolveToken)
                {
                    return;
                }
                try
                {
                    entry = System.Net.Dns.GetHostEntry(this.remoteHost);
                    this.remoteAddress = entry.AddressList[0];
                    for (index = 0; index < entry.AddressList.Length; index++)
                    {
                        if (entry.AddressList[index].AddressFamily == (this.useIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
                        {
                            this.remoteAddress = entry.AddressList[index];
                            break;
                        }
                    }
                    if (this.ipVersion == 2)
                    {
                        this.useIPv6 = (this.remoteAddress.AddressFamily == AddressFamily.InterNetworkV6);
                        if ((this.localAddress != null) && (this.localAddress.AddressFamily != this.remoteAddress.AddressFamily))
                        {
                            this.localAddress = null;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    this.igr.Q = new PgpException(ex);
                }
                DictionaryHelper.Y(base.x);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
        }
        /// <summary>
        /// Completion callback for BeginReceive, run under the lock. It applies the culture names
        /// from igr.Y() and igr.U() to this thread, ignoring invalid names, drops results for a
        /// socket other than igs, and hands EndReceive's count, or 0 after an error, to Um.
        /// </summary>
        private void OnReceive(IAsyncResult result)
        {
            object lockObj = default(object);
            System.Int32 received;
            var lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                try
                {
                    if (!StringHelper2.Ha(this.igr.Y()))
                    {
                        Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(this.igr.Y());
                    }
                    if (!StringHelper2.Ha(this.igr.U()))
                    {
                        Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(this.igr.U());
                    }
                }
                catch
                {
                }
                if (result.AsyncState != this.igs)
                {
                    return;
                }
                received = 0;
                try
                {
                    received = this.igs.EndReceive(result);
                }
                catch (System.Exception ex)
                {
                    // When q() is true, SocketExceptions whose PgpException.I value is 995, 10052,
                    // 10053 or 10054 are discarded unless a send is in progress (B), so Um sees 0
                    // bytes with ihe unchanged; other errors go to ihe.
                    if (this.q() && (ex is System.Net.Sockets.SocketException))
                    {
                        switch (PgpException.I(ex))
                        {
                            case 995:
                            case 10052:
                            case 10053:
                            case 10054:
                                if (!this.B)
                                {
                                    ex = null;
                                }
                                break;
                        }
                    }
                    if (ex != null)
                    {
                        this.ihe = new PgpException(ex);
                    }
                }
                this.Um(received);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
        }
        /// <summary>
        /// Poller for both write-poll helpers, run under the lock. It polls until igt is set and
        /// leaves as soon as igs is null or differs from the socket in pollState. With
        /// sendNonBlocking it polls for 100 microseconds per pass; otherwise it polls for 1 ms,
        /// calls DictionaryHelper.c(base.x, 10), and when nobody waits also calls
        /// igr.WaitWithTimeout(1). Poll errors are ignored and the loop repeats.
        /// </summary>
        private void WaitForWritable(object state)
        {
            object lockObj = default(object);
            TcpSocketClient.WritePollState pollState = (TcpSocketClient.WritePollState)state;
            object socket = pollState.targetSocket;
            var lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                while (!this.igt)
                {
                    if (this.igs == null || socket != this.igs)
                    {
                        return;
                    }
                    try
                    {
                        if (this.sendNonBlocking)
                        {
                            this.igt = this.igs.Poll(100, SelectMode.SelectWrite);
                            continue;
                        }
                        this.igt = this.igs.Poll(1000, SelectMode.SelectWrite);
                        DictionaryHelper.c(base.x, 10);
                        if (!pollState.isWaiting)
                        {
                            this.igr.WaitWithTimeout(1);
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
                // isWaiting false covers a non-blocking send, which already returned, and a
                // blocking send whose wait failed; in both cases AN() is called here once the
                // socket is writable.
                if (socket != this.igs)
                {
                    return;
                }
                this.igt = true;
                if (!pollState.isWaiting)
                {
                    this.AN();
                }
                DictionaryHelper.Y(base.x);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(lockObj);
                }
            }
        }
        /// <summary>
        /// Finishes a connection attempt under the lock. On success it applies stored options, sets
        /// ihb to 1, sets igt and ihc, and runs AP(). If AP() throws a PgpException whose D() is
        /// 303 while igr.J() names a file that does not exist, Af() runs and UU gets the error;
        /// other such exceptions are rethrown. A socket replaced during AP() returns quietly;
        /// otherwise base.k() follows. On failure Af() runs, and ihe goes to UU and is cleared.
        /// </summary>
        private void OnConnected(object socket)
        {
            System.Boolean lockTaken;
            object lockObj = default(object);
            try
            {
                lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(lockObj = base.x, ref lockTaken);
                    this.connectPending = false;
                    if ((this.igs != null) && this.igs.Connected)
                    {
                        this.ApplySocketOptions();
                        this.ihb = 1;
                        this.igt = this.ihc = true;
                        try
                        {
                            this.AP();
                        }
                        catch (PgpException ex)
                        {
                            if (((ex.D() != 303) || (this.igr.J().Length <= 0)) || System.IO.File.Exists(this.igr.J()))
                            {
                                throw ex;
                            }
                            try
                            {
                                this.Af();
                            }
                            catch
                            {
                            }
                            this.UU(ex);
                            return;
                        }
                        if (socket != this.igs)
                        {
                            return;
                        }
                        base.k();
                    }
                    else
                    {
                        this.Af();
                        this.UU(this.ihe);
                        this.ihe = null;
                    }
                    DictionaryHelper.Y(base.x);
                }
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(lockObj);
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Background threads do not keep the process alive; each helper reads its token or socket
        /// only when the thread starts running.
        /// </summary>
        private void ResolveRemoteHostThread()
        {
            System.Threading.Thread.CurrentThread.IsBackground = true;
            this.ResolveRemoteHost(this.remoteResolveToken);
        }
        private void ResolveLocalHostThread()
        {
            System.Threading.Thread.CurrentThread.IsBackground = true;
            this.ResolveLocalHost(this.localResolveToken);
        }
        private void ConnectThread()
        {
            System.Threading.Thread.CurrentThread.IsBackground = true;
            this.ConnectWorker(this.igs);
        }
        /// <summary>
        /// Per-wait data for WaitForWritable: targetSocket is the socket the sender used, and
        /// isWaiting starts as the send's blocking flag and is cleared when a blocked sender gives
        /// up.
        /// </summary>
        private sealed class WritePollState
        {
            public object targetSocket = null;
            public bool isWaiting = false;
            public WritePollState(object socket, bool waiting)
            {
                this.targetSocket = socket;
                this.isWaiting = waiting;
            }
        }
        /// <summary>
        /// Cache and dual-stack connect helper for mode 3. SelectAddresses classifies the host
        /// strings, TryConnect attempts a direct connection and stores the addresses that worked,
        /// and ConnectWorker records the final outcome through SetResolved and SetIPv6 or clears it
        /// with Reset.
        /// </summary>
        private sealed class HappyEyeballsConnector
        {
            public bool IsResolved()
            {
                bool result = this.resolved;
                return result;
            }
            public void SetResolved(bool value)
            {
                this.resolved = value;
            }
            public bool IsIPv6()
            {
                bool result = this.preferIPv6;
                return result;
            }
            public void SetIPv6(bool value)
            {
                this.preferIPv6 = value;
            }
            public IPAddress GetLocalAddress()
            {
                IPAddress result = this.localAddress;
                return result;
            }
            public IPAddress GetRemoteAddress()
            {
                IPAddress result = this.remoteAddress;
                return result;
            }
            public void SelectAddresses(string local, string remote)
            {
                bool localEmpty, localIsIPv4, localIsIPv6, remoteIsIPv4, remoteIsIPv6;
                if (!(this.localHost.Equals(local) && this.remoteHost.Equals(remote)))
                {
                    this.localHost = local;
                    this.remoteHost = remote;
                    this.localAddress = null;
                    this.remoteAddress = null;
                    localEmpty = local.Length == 0;
                    localIsIPv4 = this.IsIPv4Literal(local);
                    localIsIPv6 = this.IsIPv6Literal(local);
                    remoteIsIPv4 = this.IsIPv4Literal(remote);
                    remoteIsIPv6 = this.IsIPv6Literal(remote);
                    if (localEmpty && (remoteIsIPv4 || remoteIsIPv6))
                    {
                        this.resolved = true;
                        this.preferIPv6 = remoteIsIPv6;
                    }
                    else if (!localEmpty && (localIsIPv4 || localIsIPv6 || remoteIsIPv4 || remoteIsIPv6))
                    {
                        this.resolved = true;
                        this.preferIPv6 = remoteIsIPv6;
                    }
                    else
                    {
                        this.resolved = false;
                        this.preferIPv6 = true;
                    }
                }
            }
            /// <summary>
            /// Empty host strings make the next SelectAddresses recompute for any non-empty host;
            /// the cached addresses remain until then.
            /// </summary>
            public void Reset()
            {
                this.resolved = false;
                this.preferIPv6 = false;
                this.localHost = "";
                this.remoteHost = "";
            }
            /// <summary>
            /// Looks up both hosts through DictionaryHelper.A with true, binding to IPv6Any when no
            /// local host is set, then binds and connects a new socket. Success sets resolved and
            /// preferIPv6 and caches both addresses; any exception returns null with preferIPv6
            /// false, and StartConnect then falls back.
            /// </summary>
            public Socket TryConnect(int localPort, int remotePort, bool reuseAddress)
            {
                IPAddress local = IPAddress.IPv6Any;
                IPAddress remote = null;
                System.Net.Sockets.Socket socket;
                try
                {
                    if (!StringHelper2.Ha(this.localHost))
                    {
                        local = DictionaryHelper.A(this.localHost, true);
                    }
                    remote = DictionaryHelper.A(this.remoteHost, true);
                    socket = new Socket(remote.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    if (reuseAddress)
                    {
                        socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
                    }
                    socket.Bind(new IPEndPoint(local, localPort));
                    socket.Connect(new IPEndPoint(remote, remotePort));
                    this.preferIPv6 = true;
                    this.resolved = true;
                    this.localAddress = local;
                    this.remoteAddress = remote;
                    return socket;
                }
                catch (System.Exception)
                {
                    this.preferIPv6 = false;
                    return null;
                }
            }
            /// <summary>
            /// Empty strings and host names return false; only text that IPAddress.TryParse accepts
            /// with the IPv6 family counts.
            /// </summary>
            private bool IsIPv6Literal(string host)
            {
                IPAddress address;
                if (host.Length == 0)
                {
                    return false;
                }
                address = null;
                if (!IPAddress.TryParse(host, out address))
                {
                    return false;
                }
                return address.AddressFamily == AddressFamily.InterNetworkV6;
            }
            /// <summary>
            /// Same test as IsIPv6Literal for the IPv4 family.
            /// </summary>
            private bool IsIPv4Literal(string host)
            {
                IPAddress address;
                if (host.Length == 0)
                {
                    return false;
                }
                address = null;
                if (!IPAddress.TryParse(host, out address))
                {
                    return false;
                }
                return address.AddressFamily == AddressFamily.InterNetwork;
            }
            private string localHost = "";
            private string remoteHost = "";
            private bool resolved = false;
            private bool preferIPv6 = false;
            /// <summary>
            /// Read through GetLocalAddress and GetRemoteAddress; only TryConnect sets them and
            /// only SelectAddresses clears them.
            /// </summary>
            public IPAddress localAddress = null;
            public IPAddress remoteAddress = null;
        }
        /// <summary>
        /// Thread-pool entry used after a WouldBlock from the non-throwing Send; its argument is
        /// unused.
        /// </summary>
        private sealed class WritePollWorker
        {
            public TcpSocketClient.WritePollState state;
            public TcpSocketClient owner;
            public void PollWrite(object unused)
            {
                this.owner.WaitForWritable(this.state);
            }
        }
        /// <summary>
        /// Dedicated background-thread entry used after a would-block SocketException from the
        /// throwing Send.
        /// </summary>
        private sealed class WritePollThread
        {
            public TcpSocketClient.WritePollState state;
            public TcpSocketClient owner;
            public void PollWriteThreadBody()
            {
                System.Threading.Thread.CurrentThread.IsBackground = true;
                this.owner.WaitForWritable(this.state);
            }
        }
    }
}
