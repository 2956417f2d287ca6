/*
 * Manages one outbound TCP connection: it stores host, port, IP-version and socket settings,
 * resolves names, connects, sends, and feeds asynchronous receives into the base class. The
 * setters block until a DNS lookup finishes on a pool thread. OpenConnection either adopts the
 * socket held in eic or creates a new one, then runs ConnectProc on the thread pool, which binds,
 * connects and always ends in CompleteConnection. That step applies the stored options and starts
 * reading through ContinueReceive and ReadCallback. Work items and callbacks compare their socket
 * or token argument with the current value under the due lock, so results from a replaced socket
 * or an old request are dropped.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace QueryEngine {
internal class TcpConnection : CUy, IFieldAccessor
{
    /// <summary>
    /// Token for the newest remote lookup; ResolveIPThread writes a result only while its argument
    /// is this same object.
    /// </summary>
    private object mIPResolveParent = null;

    private IPAddress mIPResolve = null;
    /// <summary>
    /// Token for the newest local lookup, used by ResolveLocalIPThread in the same way as
    /// mIPResolveParent.
    /// </summary>
    private object mLocalIPResolveParent = null;

    private IPAddress mLocalIPResolve = null;

    private string mRemoteHost = "";
    private int mRemotePort = 0;

    /// <summary>
    /// Chooses the address family that name resolution prefers. With mIPVersion 2 it follows the
    /// family of the resolved remote address.
    /// </summary>
    private bool mUseIPv6 = false;
    /// <summary>
    /// 0 means IPv4, 1 means IPv6, and 2 means the family comes from the remote address;
    /// SetIPVersion rejects any other value.
    /// </summary>
    private int mIPVersion = 0;
    private string mLocalHost = "";
    private int mLocalPort = 0;
    /// <summary>
    /// The default depends on CDb.G(): below 6 both buffers start at 65536 bytes, otherwise receive
    /// starts at 1048576 and send at 262144.
    /// </summary>
    private int mRecvBufferSize = CDb.G() < 6 ? 65536 : 1048576;
    private int mSendBufferSize = CDb.G() < 6 ? 65536 : 262144;
    private bool mLingerSocket = true;
    /// <summary>
    /// Linger timeout in seconds, as LingerOption takes it; 0 turns lingering off while linger is
    /// enabled.
    /// </summary>
    private int mLingerTime = 0;
    private bool mSocketDebug = false;
    private bool mTCPKeepAliveSocket = false;
    /// <summary>
    /// Keep-alive idle time and probe interval in milliseconds; 0 falls back to 7200000 and 1000
    /// when sent through KeepAliveValues.
    /// </summary>
    private int mTCPKeepAliveTime = 0;
    private int mTCPKeepAliveInterval = 0;
    /// <summary>
    /// True from the start of ConnectProc until CompleteConnection. While it is set and the socket
    /// is not yet connected, CloseSocket skips the shutdown steps.
    /// </summary>
    private bool mConnecting = false;
    private AsyncCallback mReceiveCallback = null;
    private WaitCallback mIPResolveWaitCallback = null;
    private WaitCallback mLocalIPResolveWaitCallback = null;
    private WaitCallback mWriteWaitCallback = null;
    private WaitCallback mConnectWaitCallback = null;

    /// <summary>
    /// Creates each callback delegate once, so every BeginReceive and pool work item reuses the
    /// same instance.
    /// </summary>
    internal TcpConnection(CDG owner, Socket socket, object parent)
        : base(owner, socket, parent)
    {
        this.mReceiveCallback = new AsyncCallback(this.ReadCallback);
        this.mLocalIPResolveWaitCallback = new WaitCallback(this.ResolveLocalIPThread);
        this.mIPResolveWaitCallback = new WaitCallback(this.ResolveIPThread);
        this.mWriteWaitCallback = new WaitCallback(this.WaitForWritableThread);
        this.mConnectWaitCallback = new WaitCallback(this.ConnectProc);
    }

    public string GetRemoteHost()
    {
        // A live socket's remote endpoint takes priority; without one the stored host string is
        // returned, possibly empty.
        lock (this.due)
        {
            if (!((this.f == null) || (this.f.RemoteEndPoint == null)))
            {
                try
                {
                    return ((IPEndPoint)this.f.RemoteEndPoint).Address.ToString();
                }
                catch (Exception exception1)
                {
                    throw new CryptoException(exception1);
                }
            }
            return this.mRemoteHost;
        }
    }

    /// <summary>
    /// Must be called before connecting. A literal IP is parsed in place; a name is resolved on a
    /// pool thread while the caller waits.
    /// </summary>
    public void SetRemoteHost(string value)
    {
        lock (this.due)
        {
            if (this.f != null)
            {
                throw new CryptoException(101, "Cannot change the RemoteHost at this time. A connection is in progress.");
            }
            // Null is stored as empty, which clears the resolved address and makes OpenConnection
            // fail with code 102 until a host is set.
            this.mRemoteHost = (value == null ? "" : value);
            this.mIPResolve = null;
            if (this.mRemoteHost.Length == 0)
            {
                return;
            }
            if (IPAddress.TryParse(this.mRemoteHost, out this.mIPResolve))
            {
                // In IP-version mode 2 a literal address chooses the family, and a local address
                // of the other family is dropped so OpenConnection picks a wildcard of the
                // matching family.
                if (this.mIPVersion == 2)
                {
                    this.mUseIPv6 = (this.mIPResolve.AddressFamily == AddressFamily.InterNetworkV6);
                    if ((this.mLocalIPResolve != null) && (this.mLocalIPResolve.AddressFamily != this.mIPResolve.AddressFamily))
                    {
                        this.mLocalIPResolve = null;
                    }
                }
                return;
            }
            this.mIPResolve = null;
            // A fresh token for each lookup, so a lookup still running from an earlier call cannot
            // overwrite this result.
            this.mIPResolveParent = new object();
            try
            {
                p.U();
                ThreadPool.QueueUserWorkItem(this.mIPResolveWaitCallback, this.mIPResolveParent);
                // Ends when ResolveIPThread stores an address or p.dub is set by its failure
                // handler.
                while ((this.mIPResolve == null) && (p.dub == null))
                {
                    p.CC();
                }
            }
            finally
            {
                // Clearing the token makes any late worker for this request return without
                // writing.
                this.mIPResolveParent = null;
            }
        }
    }

    public int GetRemotePort()
    {
        lock (this.due)
        {
            if (!((this.f == null) || (this.f.RemoteEndPoint == null)))
            {
                try
                {
                    return ((IPEndPoint)this.f.RemoteEndPoint).Port;
                }
                catch (Exception exception1)
                {
                    throw new CryptoException(exception1);
                }
            }
            return this.mRemotePort;
        }
    }

    /// <summary>
    /// Order of precedence: the bound socket endpoint, then the configured name, then the machine
    /// name from Dns.GetHostName.
    /// </summary>
    public string GetLocalHost()
    {
        lock (this.due)
        {
            if (!((this.f == null) || (this.f.LocalEndPoint == null)))
            {
                try
                {
                    return ((IPEndPoint)this.f.LocalEndPoint).Address.ToString();
                }
                catch (Exception exception1)
                {
                    throw new CryptoException(exception1);
                }
            }
            if (this.mLocalHost.Length > 0)
            {
                return this.mLocalHost;
            }
            return Dns.GetHostName();
        }
    }

    public void SetLocalHost(string value)
    {
        string msg = null;

        lock (this.due)
        {
            if (this.f != null)
            {
                msg = "Cannot change the LocalHost at this time. A connection is in progress.";
                throw new CryptoException(1119, msg);
            }
            if (value == null)
            {
                value = "";
            }
            this.mLocalHost = value;
            this.mLocalIPResolve = null;
            if (this.mLocalHost.Length == 0)
            {
                return;
            }
            // A literal address needs no lookup; a name is resolved by ResolveLocalIPThread while
            // this call waits, as in SetRemoteHost.
            if (IPAddress.TryParse(this.mLocalHost, out this.mLocalIPResolve))
            {
                return;
            }
            this.mLocalIPResolveParent = new object();
            try
            {
                p.U();
                ThreadPool.QueueUserWorkItem(this.mLocalIPResolveWaitCallback, this.mLocalIPResolveParent);
                while ((this.mLocalIPResolve == null) && (p.dub == null))
                {
                    p.CC();
                }
            }
            finally
            {
                this.mLocalIPResolveParent = null;
            }
        }
    }

    public int GetLocalPort()
    {
        lock (this.due)
        {
            if (!((this.f == null) || (this.f.LocalEndPoint == null)))
            {
                try
                {
                    return ((IPEndPoint)this.f.LocalEndPoint).Port;
                }
                catch (Exception exception1)
                {
                    throw new CryptoException(exception1);
                }
            }
            return this.mLocalPort;
        }
    }

    /// <summary>
    /// Unlike the host setter, the port is only stored here; OpenConnection and ConnectProc read it
    /// when connecting.
    /// </summary>
    public void SetRemotePort(int value)
    {
        lock (this.due)
        {
            if (this.f == null)
            {
                this.mRemotePort = value;
            }
            else
            {
                var str = "Cannot change the RemotePort at this time. A connection is in progress.";
                throw new CryptoException(100, str);
            }
        }
    }

    public void SetLocalPort(int value)
    {
        string msg = null;

        lock (this.due)
        {
            if (this.f != null)
            {
                msg = "Cannot change the LocalPort at this time. A connection is in progress.";
                throw new CryptoException(106, msg);
            }
            this.mLocalPort = value;
        }
    }

    /// <summary>
    /// Setting true selects version 1 (IPv6) and false selects 0; the family-following mode 2 can
    /// only be set through SetIPVersion.
    /// </summary>
    public void SetUseIPv6(bool useIPv6)
    {
        this.mUseIPv6 = useIPv6;
        this.mIPVersion = (useIPv6 ? 1 : 0);
    }

    public bool GetUseIPv6()
    {
        var value = this.mUseIPv6;
        return value;
    }

    /// <summary>
    /// Values 1 and 2 both start with IPv6 preferred. Under 2 a later resolution or literal address
    /// can switch mUseIPv6 back to false.
    /// </summary>
    public void SetIPVersion(int value)
    {
        var local1 = (value == 0) || (value == 1) || (value == 2);
        if (local1 == false)
        {
            throw (new Exception("Invalid IPVersion value."));
        }
        this.mIPVersion = value;
        this.mUseIPv6 = (value == 1) || (value == 2);
    }

    public int GetIPVersion()
    {
        var local1 = this.mIPVersion;
        return local1;
    }

    /// <summary>
    /// Reports the real length of eif. That can differ from GetReceiveBufferSize after
    /// SetReceiveBufferOption, which does not reallocate.
    /// </summary>
    public int GetReceiveBufferLength()
    {
        lock (this.due)
        {
            return this.eif.Length;
        }
    }

    /// <summary>
    /// Refused while connected. If an unconnected socket exists the option is set on it, and both
    /// receive arrays are replaced with new ones of this size, so their previous contents are
    /// dropped.
    /// </summary>
    public void SetReceiveBufferSize(int value)
    {
        lock (this.due)
        {
            if ((this.f != null) && this.f.Connected)
            {
                throw (new CryptoException(0, "Cannot change the RecvBufferSize at this time. A connection is in progress."));
            }
            if (this.f != null)
            {
                this.f.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, value);
            }
            this.mRecvBufferSize = value;
            this.eif = new byte[value];
            this.ejb = new byte[value];
        }
    }

    /// <summary>
    /// Only adjusts the kernel buffer on a connected socket and leaves eif and ejb alone. Sizes up
    /// to 2048 are stored but not applied, and failures are ignored.
    /// </summary>
    public void SetReceiveBufferOption(int numBytes)
    {
        lock (this.due)
        {
            if ((this.f != null) && this.f.Connected)
            {
                try
                {
                    if (numBytes > 2048)
                    {
                        this.f.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, numBytes);
                    }
                }
                catch
                {
                }
            }
            this.mRecvBufferSize = numBytes;
        }
    }

    public int GetReceiveBufferSize()
    {
        lock (this.due)
        {
            return this.mRecvBufferSize;
        }
    }

    /// <summary>
    /// Same rule as SetReceiveBufferOption: applied only when connected and above 2048, errors
    /// ignored, and the value is always stored for SetSocketOptions.
    /// </summary>
    public void SetSendBufferSize(int value)
    {
        lock (this.due)
        {
            if ((this.f != null) && this.f.Connected)
            {
                try
                {
                    if (value > 2048)
                    {
                        this.f.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, value);
                    }
                }
                catch
                {
                }
            }
            this.mSendBufferSize = value;
        }
    }

    public int GetSendBufferSize()
    {
        lock (this.due)
        {
            return this.mSendBufferSize;
        }
    }

    /// <summary>
    /// Applied only when W() is true; otherwise the call does nothing and stores nothing, so the
    /// setting is not replayed on the next connection.
    /// </summary>
    public void SetOutOfBandInline(bool outOfBandInline)
    {
        string local1;
        lock (this.due)
        {
            if (this.W())
            {
                try
                {
                    this.f.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.OutOfBandInline, outOfBandInline ? 1 : 0);
                }
                catch (Exception exception1)
                {
                    local1 = "Could not set OutOfBand: " + exception1.Message;
                    throw (new CryptoException(202, local1));
                }
            }
        }
    }

    public bool GetOutOfBandInline()
    {
        lock (this.due)
        {
            if (!this.W())
            {
                return false;
            }
            return ((int)this.f.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.OutOfBandInline)) != 0;
        }
    }

    /// <summary>
    /// Enabled with time 0 gives LingerOption(false, 0), the default close. Enabled with time N
    /// lingers N seconds. Disabled gives LingerOption(true, 0), which on close discards unsent data
    /// and resets the connection.
    /// </summary>
    public void SetLingerEnabled(bool enabled)
    {
        lock (this.due)
        {
            if ((this.f != null) && this.f.Connected)
            {
                try
                {
                    LingerOption option1 = null;
                    if (enabled)
                    {
                        option1 = this.mLingerTime == 0 ? new LingerOption(false, 0) : new LingerOption(true, this.mLingerTime);
                    }
                    else
                    {
                        option1 = new LingerOption(true, 0);
                    }
                    this.f.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, option1);
                }
                catch
                {
                }
            }
            this.mLingerSocket = enabled;
        }
    }

    public bool GetLingerEnabled()
    {
        lock (this.due)
        {
            return this.mLingerSocket;
        }
    }

    /// <summary>
    /// Stores the time, then reapplies linger with the current enabled flag so a connected socket
    /// picks up the new timeout.
    /// </summary>
    public void SetLingerTime(int numSeconds)
    {
        this.mLingerTime = numSeconds;
        SetLingerEnabled(this.mLingerSocket);
    }

    public int GetLingerTime()
    {
        lock (this.due)
        {
            return this.mLingerTime;
        }
    }

    /// <summary>
    /// When a time or interval is set, enabling goes through KeepAliveValues with a 12-byte block
    /// of three uint values: on/off, idle time and interval. For example time 0 and interval 500
    /// sends 1, 7200000, 500. Otherwise only the plain KeepAlive flag is set.
    /// </summary>
    public void SetKeepAliveEnabled(bool enable)
    {
        lock (this.due)
        {
            if ((this.f != null) && this.f.Connected)
            {
                try
                {
                    if (enable && ((this.mTCPKeepAliveTime > 0) || (this.mTCPKeepAliveInterval > 0)))
                    {
                        var buffer1 = new byte[12];
                        BitConverter.GetBytes((uint)(enable ? 1 : 0)).CopyTo(buffer1, 0);
                        BitConverter.GetBytes((uint)((this.mTCPKeepAliveTime > 0) ? this.mTCPKeepAliveTime : 7200000)).CopyTo(buffer1, 4);
                        BitConverter.GetBytes((uint)((this.mTCPKeepAliveInterval > 0) ? this.mTCPKeepAliveInterval : 1000)).CopyTo(buffer1, 8);
                        this.f.IOControl(IOControlCode.KeepAliveValues, buffer1, null);
                    }
                    else
                    {
                        this.f.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, enable ? 1 : 0);
                    }
                }
                catch
                {
                }
            }

            this.mTCPKeepAliveSocket = enable;
        }
    }

    public bool GetKeepAliveEnabled()
    {
        lock (this.due)
        {
            return this.mTCPKeepAliveSocket;
        }
    }

    /// <summary>
    /// Turns keep-alive on as soon as a positive time or interval exists, or reapplies it if it was
    /// already on. Passing 0 with no interval and keep-alive off leaves it off.
    /// </summary>
    public void SetKeepAliveTime(int milliseconds)
    {
        lock (this.due)
        {
            this.mTCPKeepAliveTime = milliseconds;
            SetKeepAliveEnabled((milliseconds > 0) || (this.mTCPKeepAliveInterval > 0) || this.mTCPKeepAliveSocket);
        }
    }

    public int GetKeepAliveTime()
    {
        lock (this.due)
        {
            return this.mTCPKeepAliveTime;
        }
    }

    public void SetKeepAliveInterval(int milliseconds)
    {
        lock (this.due)
        {
            this.mTCPKeepAliveInterval = milliseconds;
            SetKeepAliveEnabled((this.mTCPKeepAliveTime > 0) || (milliseconds > 0) || this.mTCPKeepAliveSocket);
        }
    }

    public int GetKeepAliveInterval()
    {
        lock (this.due)
        {
            return this.mTCPKeepAliveInterval;
        }
    }

    /// <summary>
    /// The option is set at TCP level, matching SetSocketOptions, and failures on a connected
    /// socket are ignored.
    /// </summary>
    public void SetDebug(bool value)
    {
        lock (this.due)
        {
            if ((this.f != null) && this.f.Connected)
            {
                try
                {
                    this.f.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, value);
                }
                catch
                {
                }
            }
            this.mSocketDebug = value;
        }
    }

    public bool GetDebug()
    {
        lock (this.due)
        {
            return this.mSocketDebug;
        }
    }

    /// <summary>
    /// The value is kept in m, so SetSocketOptions applies it to the next socket even when W() is
    /// false now.
    /// </summary>
    public void SetBlocking(bool value)
    {
        lock (this.due)
        {
            if (this.W())
            {
                this.f.Blocking = value;
            }
            this.m = value;
        }
    }

    public bool GetBlocking()
    {
        lock (this.due)
        {
            return this.f != null ? this.f.Blocking : this.m;
        }
    }

    public bool IsReady()
    {
        var local1 = this.a();
        return local1;
    }

    /// <summary>
    /// Only one receive may be pending: r must be set and is cleared here; it is set again by the
    /// eja path below or by CompleteConnection.
    /// </summary>
    public override void ContinueReceive()
    {
        if (!this.r)
        {
            return;
        }

        // C() supplies the byte count to request; 0 or less means nothing is requested and r stays
        // set.
        int count = this.C();
        if (count <= 0)
        {
            return;
        }
        this.r = false;
        byte[] buffer1 = this.eif;
        int offset = this.Q;
        if (this.eja != null)
        {
            // When eja.TO() is true, data comes from eja straight into eif at offset Q and no
            // socket receive is started. Q advances through W, r is re-armed and lY() continues
            // processing.
            if (this.eja.TO())
            {
                int read = this.eja.us(buffer1, offset, count);
                p.n(1, buffer1, offset, read);
                this.Q = W(this.Q, read);
                this.r = true;
                this.lY();
                return;
            }
            // Otherwise, with eja present, raw socket bytes go into the separate ejb array from
            // offset 0 at its full length instead of into eif.
            buffer1 = this.ejb;
            offset = 0;
            count = this.ejb.Length;
        }
        try
        {
            // The socket is passed as the async state so ReadCallback can ignore completions from
            // a socket that has since been replaced.
            this.f.BeginReceive(buffer1, offset, count, SocketFlags.None, this.mReceiveCallback, this.f);
        }
        catch (Exception exception1)
        {
            this.lQ(new CryptoException(exception1));
            try
            {
                // After reporting the error through lQ, F is set when eim is on and IsReady()
                // holds; otherwise bb(false, false) runs. Failures in either step are swallowed.
                if (this.eim && this.IsReady())
                {
                    this.F = true;
                }
                else
                {
                    this.bb(false, false);
                }
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Sends the bytes flagged OutOfBand. Null or empty input, or W() false, makes this a no-op; a
    /// send failure is rethrown as a CryptoException with code 0.
    /// </summary>
    public void SendUrgentData(byte[] value)
    {
        string local1;
        var local2 = ((value != null) && (value.Length > 0)) && this.W();
        if (local2)
        {
            try
            {
                this.f.Send(value, 0, value.Length, SocketFlags.OutOfBand);
            }
            catch (Exception exception1)
            {
                local1 = "Error sending TCP urgent data: " + exception1.Message;
                throw (new CryptoException(0, local1));
            }
        }
    }

    /// <summary>
    /// Loops until dataLen bytes are written, or after one partial write when not blocking. eie
    /// counts bytes sent in this call, and eij with eik mark a send in progress for CloseSocket.
    /// </summary>
    public override void SendData(byte[] value, int dataOffset, int dataLen, int sendPath, bool blocking)
    {
        this.eie = 0;
        try
        {
            this.eij = true;
            this.eik = ArrayUtil.j();
            // Keeps the socket seen on entry; if the connection is reopened during the send, the
            // later identity check fails with code 1117.
            var local4 = this.f;
            while (dataLen > 0)
            {
                lock (this.due)
                {
                    // In blocking mode, polls writability in 1000-microsecond steps. It stops if
                    // eil holds a connect error or f is replaced.
                    while ((this.eil == null) && blocking && (this.f != null) && (local4 == this.f))
                    {
                        if (this.f.Poll(1000, SelectMode.SelectWrite))
                        {
                            break;
                        }
                        p.CC();
                    }
                    if (this.eil != null)
                    {
                        throw this.eil;
                    }

                    // Called under the due lock just before the connection check and the Send.
                    this.o();

                    if (!((local4 == this.f) && (this.f != null)))
                    {
                        throw (new CryptoException(1117, "Action impossible while not connected."));
                    }
                }
                int local1;
                try
                {
                    local1 = this.f.Send(value, dataOffset, dataLen, SocketFlags.None);
                    p.j(local1);
                    if (sendPath != 1)
                    {
                        byte[] buffer2;
                        // The bg notification receives only the bytes written: when Send wrote
                        // fewer than value.Length, ByteConverter.W copies that slice starting at
                        // dataOffset. sendPath 1 skips the notification.
                        if (local1 < value.Length)
                        {
                            buffer2 = ByteConverter.W(value, dataOffset, local1);
                        }
                        else
                        {
                            buffer2 = value;
                        }
                        this.bg(local1, buffer2);
                    }
                    this.eie += local1;
                    dataOffset += local1;
                    dataLen -= local1;
                    lock (this.due)
                    {
                        // The last-activity stamp and eiu running byte total are updated under the
                        // lock, because ReadCallback and other threads share these fields.
                        this.eiw = Clock.F();
                        this.eiu += local1;
                    }
                    if (!blocking)
                    {
                        break;
                    }
                }
                catch (Exception exception1)
                {
                    // Any failure except a SocketException for which CryptoException.o gives 10035
                    // closes a connected socket, reports it through lA and is rethrown.
                    if (!((exception1 is SocketException) && (CryptoException.o(exception1) == 10035)))
                    {
                        var exception2 = new CryptoException(exception1);
                        lock (this.due)
                        {
                            this.eij = false;
                            if ((this.f != null) && this.f.Connected)
                            {
                                this.CloseSocket();
                                this.lA(exception2);
                            }
                        }

                        throw exception2;
                    }
                    // For code 10035 a WaitForWritableThread work item is queued. Non-blocking
                    // callers get code 135 after lE(); blocking callers wait here until the worker
                    // sets eid.
                    lock (this.due)
                    {
                        this.eid = false;
                        var param = new WriteState(this.f, blocking);
                        ThreadPool.QueueUserWorkItem(this.mWriteWaitCallback, param);
                        if (!blocking)
                        {
                            this.lE();
                            throw (new CryptoException(135, "Operation would block."));
                        }
                        while (!this.eid)
                        {
                            try
                            {
                                p.CC();
                            }
                            catch
                            {
                                // If the wait is interrupted, the shared WriteState is marked
                                // non-blocking so the worker finishes with lO() instead of waking
                                // a waiter that has gone.
                                param.IsBlocking = false;
                                throw;
                            }
                        }
                        this.eid = false;
                    }
                }
            }
            this.eid = true;
        }
        finally
        {
            this.eij = false;
            this.eik = null;
        }
    }

    /// <summary>
    /// Clears p.dub and the receive counters so a new attempt starts clean, and requires a resolved
    /// remote address.
    /// </summary>
    protected override void OpenConnection()
    {
        p.dub = null;
        this.eig = this.eih = this.Q = 0;
        this.eii = 0;

        if (this.mIPResolve == null)
        {
            throw new CryptoException(102, "The RemoteHost address is invalid.");
        }
        if (this.mLocalIPResolve == null)
        {
            // With no local address given, binding uses the wildcard address of the remote
            // address's family, which the socket is created with below.
            this.mLocalIPResolve = this.mIPResolve.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any;
        }
        // A socket placed in eic is used once and then cleared; otherwise a new stream socket is
        // created in the remote address's family, with ReuseAddress when lP() is true.
        if (this.eic != null)
        {
            this.f = this.eic;
            this.eic = null;
        }
        else
        {
            this.f = new Socket(this.mIPResolve.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            if (this.lP())
            {
                this.f.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
            }
        }
        // Connecting runs on the thread pool with the socket as its state; a socket that is
        // already connected is completed on this thread at once.
        if (!this.f.Connected)
        {
            ThreadPool.QueueUserWorkItem(this.mConnectWaitCallback, this.f);
        }
        else
        {
            this.CompleteConnection(this.f);
        }
    }

    /// <summary>
    /// Returns at once if OpenConnection or CloseSocket has replaced the socket since this item was
    /// queued.
    /// </summary>
    private void ConnectProc(object state)
    {
        lock (this.due)
        {
            if (state != (object)this.f)
            {
                return;
            }
            this.mConnecting = true;
        }
        try
        {
            if (!this.f.Connected)
            {
                // With no local port and lN() true, tries ports upward from 512 + Clock.F() % 300,
                // so from 512–811, up to 999. For example a remainder of 250 starts at 762 and
                // allows 238 attempts; if none binds, eil gets code 5001.
                if ((this.mLocalPort == 0) && this.lN())
                {
                    var flag1 = false;
                    for (int num2 = 512 + (int)(Clock.F() % 300L); !flag1 && (num2 < 1000); num2++)
                    {
                        try
                        {
                            this.f.Bind(new IPEndPoint(this.mLocalIPResolve, num2));
                            flag1 = true;
                        }
                        catch (SocketException)
                        {
                            p.j(0);
                        }
                    }
                    if (!flag1)
                    {
                        this.eil = new CryptoException(5001, "All addresses are in use at this moment.");
                    }
                }
                else
                {
                    try
                    {
                        this.f.Bind(new IPEndPoint(this.mLocalIPResolve, this.mLocalPort));
                    }
                    catch (Exception exception1)
                    {
                        // With port 0 and CryptoSettings.n() true, a bind failure is ignored and
                        // Connect proceeds on the unbound socket. Otherwise the error goes into
                        // eil and no connect is attempted.
                        if (!CryptoSettings.n() || (this.mLocalPort != 0))
                        {
                            if (this.mLocalPort == 0)
                            {
                                this.eil = new CryptoException(exception1, 5001, "Could not bind to LocalAddress.");
                            }
                            else
                            {
                                this.eil = new CryptoException(exception1, 5001, "Could not bind to LocalAddress or LocalPort.");
                            }
                        }
                    }
                }
                if (this.eil == null)
                {
                    try
                    {
                        this.f.Connect(new IPEndPoint(this.mIPResolve, this.mRemotePort));
                    }
                    catch (Exception exception4)
                    {
                        // Connect errors are kept in eil instead of thrown, so CompleteConnection
                        // can report them through its failure branch.
                        this.eil = new CryptoException(exception4, 700, "Connection failed: " + exception4.Message);
                    }
                }
            }
            // Runs whether or not the connect worked; CompleteConnection tells the cases apart by
            // checking f.Connected.
            this.CompleteConnection(this.f);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Replays the stored settings onto a newly connected socket. When one fails, the setting is
    /// read back from the socket so the getters show the real value.
    /// </summary>
    private void SetSocketOptions()
    {
        this.f.Blocking = this.m;
        try
        {
            this.f.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, this.mSocketDebug ? 1 : 0);
        }
        catch
        {
            try
            {
                this.mSocketDebug = ((int)this.f.GetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug)) == 1;
            }
            catch
            {
            }
        }
        try
        {
            this.SetKeepAliveEnabled(this.mTCPKeepAliveSocket);
        }
        catch
        {
            try
            {
                this.mTCPKeepAliveSocket = ((int)this.f.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive)) == 1;
            }
            catch
            {
            }
        }
        try
        {
            // As with the setters, buffer sizes of 2048 or less are left at the socket's default.
            if (this.mRecvBufferSize > 2048)
            {
                this.f.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, this.mRecvBufferSize);
            }
        }
        catch
        {
            try
            {
                this.mRecvBufferSize = (int)this.f.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer);
            }
            catch
            {
            }
        }
        try
        {
            if (this.mSendBufferSize > 2048)
            {
                this.f.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, this.mSendBufferSize);
            }
        }
        catch
        {
            try
            {
                this.mSendBufferSize = (int)this.f.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer);
            }
            catch
            {
            }
        }
        LingerOption option1 = null;
        try
        {
            if (this.mLingerSocket)
            {
                option1 = (this.mLingerTime == 0) ? new LingerOption(false, 0) : new LingerOption(true, this.mLingerTime);
            }
            else
            {
                option1 = new LingerOption(true, 0);
            }
            this.f.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, option1);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Clears r and g first so no further receive is started, then shuts down receive before send.
    /// </summary>
    protected override void CloseSocket()
    {
        this.r = this.g = false;
        if (this.f != null)
        {
            // A socket still in ConnectProc that is not connected yet is closed directly, with no
            // shutdown.
            if (!(this.mConnecting && !this.f.Connected))
            {
                try
                {
                    this.f.Shutdown(SocketShutdown.Receive);
                }
                catch (Exception exception2)
                {
                    this.lQ(new CryptoException(exception2));
                }

                // Waits for an active SendData (eij) while eii is neither 0 nor 2. It stops early
                // when eik equals ArrayUtil.j(), the value SendData stored on entry.
                while (this.eij && (this.eii != 0) && (this.eii != 2))
                {
                    if ((object)this.eik == (object)ArrayUtil.j())
                    {
                        break;
                    }
                    p.CC();
                }
                try
                {
                    this.f.Shutdown(SocketShutdown.Send);
                }
                catch (Exception exception3)
                {
                    this.lQ(new CryptoException(exception3));
                }
            }
            try
            {
                this.f.Close();
            }
            catch (Exception exception4)
            {
                this.lQ(new CryptoException(exception4));
            }
            this.f = null;
        }
        // Resets the same counters as OpenConnection, so a later reopen starts at offset 0.
        this.eig = this.eih = this.Q = 0;
        this.eii = 0;
    }

    /// <summary>
    /// Runs under the due lock and skips stale requests by token. It takes the first resolved
    /// address, then replaces it with the first one whose family matches mUseIPv6. An empty list or
    /// a DNS error ends in p.dub.
    /// </summary>
    private void ResolveLocalIPThread(object parent)
    {
        lock (this.due)
        {
            if (parent != this.mLocalIPResolveParent)
            {
                return;
            }
            try
            {
                IPHostEntry entry1 = Dns.GetHostEntry(this.mLocalHost);
                this.mLocalIPResolve = entry1.AddressList[0];
                for (int num1 = 0; num1 < entry1.AddressList.Length; num1++)
                {
                    if (entry1.AddressList[num1].AddressFamily == (this.mUseIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
                    {
                        this.mLocalIPResolve = entry1.AddressList[num1];
                        break;
                    }
                }
            }
            catch (Exception exception1)
            {
                p.dub = new CryptoException(exception1);
            }
            // Unlike ResolveIPThread, this clears its own token here; SetLocalHost also clears it
            // in its finally block.
            this.mLocalIPResolveParent = null;
            ArrayUtil.n(this.due);
        }
    }

    private void ResolveIPThread(object parent)
    {
        lock (this.due)
        {
            if (parent != this.mIPResolveParent)
            {
                return;
            }
            try
            {
                // Example: if the lookup returns an IPv6 address then an IPv4 one and mUseIPv6 is
                // false, the IPv4 address is chosen; if no address matches, the first is kept.
                IPHostEntry entry1 = Dns.GetHostEntry(this.mRemoteHost);
                this.mIPResolve = entry1.AddressList[0];
                for (int local1 = 0; local1 < entry1.AddressList.Length; local1++)
                {
                    if (entry1.AddressList[local1].AddressFamily == (this.mUseIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
                    {
                        this.mIPResolve = entry1.AddressList[local1];
                        break;
                    }
                }

                // In mode 2 the chosen address sets the family, and a local address of the other
                // family is cleared, as in SetRemoteHost's literal path.
                if (this.mIPVersion == 2)
                {
                    this.mUseIPv6 = this.mIPResolve.AddressFamily == AddressFamily.InterNetworkV6;
                    if ((this.mLocalIPResolve != null) && (this.mLocalIPResolve.AddressFamily != this.mIPResolve.AddressFamily))
                    {
                        this.mLocalIPResolve = null;
                    }
                }
            }
            catch (Exception exception1)
            {
                p.dub = new CryptoException(exception1);
            }
            ArrayUtil.n(this.due);
        }
    }

    /// <summary>
    /// Completes a BeginReceive from ContinueReceive and passes the byte count to i. A failed
    /// receive passes 0.
    /// </summary>
    private void ReadCallback(IAsyncResult ar)
    {
        lock (this.due)
        {
            try
            {
                // Applies the culture names from p.p() and p.B() to this pool thread unless
                // ByteConverter.lg returns true for them; a bad culture name is ignored.
                if (!ByteConverter.lg(p.p()))
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(p.p());
                }
                if (!ByteConverter.lg(p.B()))
                {
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(p.B());
                }
            }
            catch
            {
            }

            // Completions from a socket that has since been replaced are dropped without calling
            // i.
            if (ar.AsyncState != (object)this.f)
            {
                return;
            }
            int num1 = 0;
            try
            {
                num1 = this.f.EndReceive(ar);
            }
            catch (Exception exception1)
            {
                Exception error = exception1;
                // When lh() is true and no send is in progress, socket codes 995, 10052, 10053 and
                // 10054 are not recorded in eil. Any other failure is stored there.
                if (this.lh() && (exception1 is SocketException))
                {
                    switch (CryptoException.o(exception1))
                    {
                        case 995:
                        case 10052:
                        case 10053:
                        case 10054:
                            if (!this.eij)
                            {
                                error = null;
                            }
                            break;
                    }
                }
                if (error != null)
                {
                    this.eil = new CryptoException(error);
                }
            }

            this.i(num1);
        }
    }

    /// <summary>
    /// Pool worker for SendData's would-block path. It polls writability every 1000 microseconds
    /// under the lock until eid is set, and stops if the socket it was queued for is replaced.
    /// </summary>
    private void WaitForWritableThread(object state)
    {
        var param = (WriteState)state;
        var socket1 = param.Socket;
        lock (this.due)
        {
            while (!this.eid)
            {
                if (!((this.f != null) && (socket1 == (object)this.f)))
                {
                    return;
                }
                try
                {
                    this.eid = this.f.Poll(1000, SelectMode.SelectWrite);
                    ArrayUtil.B(this.due, 10);
                    if (!param.IsBlocking)
                    {
                        // While waiting for a non-blocking sender, p.Rw(1) is called after each
                        // poll; a blocking sender is waiting on eid instead.
                        p.Rw(1);
                    }
                }
                catch (Exception)
                {
                }
            }

            if (socket1 != (object)this.f)
            {
                return;
            }
            // Sets eid for the blocked SendData loop. A non-blocking sender already gave up with
            // code 135, so lO() handles that case.
            this.eid = true;
            if (!param.IsBlocking)
            {
                this.lO();
            }
            ArrayUtil.n(this.due);
        }
    }

    /// <summary>
    /// Called from ConnectProc or straight from OpenConnection. Every exception is swallowed
    /// because it can run on a pool thread with no caller to catch it.
    /// </summary>
    private void CompleteConnection(object socket)
    {
        try
        {
            lock (this.due)
            {
                this.mConnecting = false;
                // On success the options are applied, eii becomes 1, eid and r are set so sending
                // and receiving may start, and x() runs. lY() starts reading only if this socket
                // is still current.
                if ((this.f != null) && this.f.Connected)
                {
                    this.SetSocketOptions();
                    this.eii = 1;
                    this.eid = this.r = true;
                    this.x();
                    if (socket != (object)this.f)
                    {
                        return;
                    }
                    this.lY();
                }
                else
                {
                    // On failure, base.d() runs and H receives the stored bind or connect error,
                    // which may be null; eil is then cleared for the next attempt.
                    base.d();
                    this.H(this.eil);
                    this.eil = null;
                }
                ArrayUtil.n(this.due);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Shared between SendData and WaitForWritableThread: Socket identifies the connection the wait
    /// belongs to, and IsBlocking can be turned off by the sender while the worker runs.
    /// </summary>
    private sealed class WriteState
    {
        public object Socket = null;
        public bool IsBlocking = false;

        public WriteState(object socket, bool isBlocking)
        {
            Socket = socket;
            IsBlocking = isBlocking;
        }
    }
}
}
