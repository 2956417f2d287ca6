namespace App.Buffering {
  ///<summary>A TCP/IP connection with standard socket functionality.
  ///Manages reading and writing data, and informs the system (and the user) of events affecting the connection.</summary>
  internal class TcpConnection : SocketBase, ISocketConnection {
    /// <summary>
    /// The pending resolution is identified by this token, so a late worker from an earlier
    /// SetRemoteHost call sees a different token and returns without writing remoteAddress.
    /// </summary>
    private object remoteResolveToken = null; //Identifies the pending resolution of the remote host.
    private System.Net.IPAddress remoteAddress = null;
    private object localResolveToken = null; //Identifies the pending resolution of the local host.
    private System.Net.IPAddress localAddress = null;
    private string remoteHost = "";
    private int remotePort = 0;
    private bool useIPv6 = false;
    private string localHost = "";
    private int localPort = 0;
    /// <summary>
    /// Before PlatformInfo.V() reaches 6 both buffer sizes start at 65536; from 6 up they start at
    /// zero, and ApplySocketOptions only passes sizes above 2048, so zero leaves the socket's own
    /// default.
    /// </summary>
    private int receiveBufferSize = PlatformInfo.V() < 6 ? 65536 : 0;
    private int sendBufferSize = PlatformInfo.V() < 6 ? 65536 : 0;
    private bool lingerEnabled = true;
    private int lingerTime = 0;
    private bool debugOption = false;
    private bool keepAlive = false;
    private int keepAliveTime = 0;
    private int keepAliveInterval = 0;
    private bool connecting = false;
    private System.AsyncCallback receiveCallback = null;
    private System.Threading.WaitCallback resolveRemoteCallback = null;
    private System.Threading.WaitCallback resolveLocalCallback = null;
    private System.Threading.WaitCallback pollCallback = null;
    private System.Threading.WaitCallback connectCallback = null;
    /// <summary>
    /// The callbacks are created once here so that every queued work item and BeginReceive reuses
    /// the same delegate instances.
    /// </summary>
    internal TcpConnection(IReceiver owner, System.Net.Sockets.Socket socket, object state) : base(owner, socket, state) {
      receiveCallback = new System.AsyncCallback(OnReceive);
      resolveLocalCallback = new System.Threading.WaitCallback(ResolveLocalHost);
      this.resolveRemoteCallback = new System.Threading.WaitCallback(this.ResolveRemoteHost);
      this.pollCallback = new System.Threading.WaitCallback(this.PollWritable);
      connectCallback = new System.Threading.WaitCallback(ConnectWorker);
    }
    ///<returns> The IP address of the remote host, or the configured RemoteHost while no socket exists.</returns>
    public string GetRemoteAddress() {
      lock (vz) {
        if (aew != null && aew.RemoteEndPoint != null) {
          try {
            return ((System.Net.IPEndPoint)aew.RemoteEndPoint).Address.ToString();
          }
          catch (System.Exception error) {
            throw new ConnectionException2(error);
          }
        }
        return remoteHost;
      }
    }
    ///<summary>Sets the remote host's hostname or IP address in dot format.
    ///If RemoteHost contains a hostname, it is resolved to an IP address.</summary>
    public void SetRemoteHost(string host) {
      lock (vz) {
        // Host, port and address settings are frozen once a socket exists, because OpenConnection
        // and ConnectWorker read them when they bind and connect.
        if (aew != null) {
          throw new ConnectionException2(101, "Cannot change the RemoteHost at this time. A connection is in progress.");
        }
        remoteHost = host != null ? host : "";
        remoteAddress = null;
        if (remoteHost.Length == 0) return;
        // A literal IP address is used as it is; only a name goes to the thread pool for
        // resolution.
        if (System.Net.IPAddress.TryParse(remoteHost, out remoteAddress)) return;
        remoteAddress = null;
        remoteResolveToken = new object();
        try {
          // The caller holds vz while it waits, so ConnectionEvents.e() has to let the resolver
          // thread take the same lock and set remoteAddress.
          ConnectionEvents.W();
          System.Threading.ThreadPool.QueueUserWorkItem(this.resolveRemoteCallback, remoteResolveToken);
          // Like the local loop, this loop ends once remoteAddress is set or a failed lookup
          // stores its error in ConnectionEvents.vo.
          while (remoteAddress == null && ConnectionEvents.vo == null) {
            ConnectionEvents.e();
          }
        }
        finally {
          // Clearing the token in finally means a resolver that has not started yet finds a
          // mismatch and does nothing.
          remoteResolveToken = null;
        }
      }
    }
    ///<returns> The remote port of the connection, or the configured RemotePort while not connected.</returns>
    public int GetRemotePort() {
      lock (vz) {
        if (aew != null && aew.RemoteEndPoint != null) {
          try {
            return ((System.Net.IPEndPoint)aew.RemoteEndPoint).Port;
          }
          catch (System.Exception error) {
            throw new ConnectionException2(error);
          }
        }
        return remotePort;
      }
    }
    ///<returns> The IP address of the local end point, the configured LocalHost, or the machine's host name.</returns>
    public string GetLocalAddress() {
      lock (vz) {
        if (aew != null && aew.LocalEndPoint != null) {
          try {
            return ((System.Net.IPEndPoint)aew.LocalEndPoint).Address.ToString();
          }
          catch (System.Exception error) {
            throw new ConnectionException2(error);
          }
        }
        if (localHost.Length > 0) {
          return localHost;
        }
        // With no socket and no LocalHost, the machine's own host name is returned rather than an
        // address.
        return System.Net.Dns.GetHostName();
      }
    }
    ///<summary>Sets the name or IP address of the local host.
    ///The LocalHost property may be set to a hostname or IP address in dot format; however, usually this property will not need to be set.</summary>
    public void SetLocalHost(string host) {
      string message;
      lock (vz) {
        if (aew != null) {
          message = "Cannot change the LocalHost at this time. A connection is in progress.";
          throw new ConnectionException2(1119, message);
        }
        if (host == null) {
          host = "";
        }
        localHost = host;
        localAddress = null;
        if (localHost.Length == 0) return;
        if (System.Net.IPAddress.TryParse(localHost, out localAddress)) return;
        localResolveToken = new object();
        try {
          ConnectionEvents.W();
          System.Threading.ThreadPool.QueueUserWorkItem(resolveLocalCallback, localResolveToken);
          // The wait ends on success, or when ResolveLocalHost records a failure in
          // ConnectionEvents.vo.
          while (localAddress == null && ConnectionEvents.vo == null) {
            ConnectionEvents.e();
          }
        }
        finally {
          localResolveToken = null;
        }
      }
    }
    ///<returns> The port of the local end point, or the configured LocalPort while not connected.</returns>
    ///<remarks>If the LocalPort property is zero when a connection is established, a port is assigned automatically.</remarks>
    public int GetLocalPort() {
      lock (vz) {
        if (aew != null && aew.LocalEndPoint != null) {
          try {
            return ((System.Net.IPEndPoint)aew.LocalEndPoint).Port;
          }
          catch (System.Exception error) {
            throw new ConnectionException2(error);
          }
        }
        return localPort;
      }
    }
    ///<summary>Sets the port used to connect to the remote host.</summary>
    public void SetRemotePort(int port) {
      string message;
      lock (vz) {
        if (aew == null) {
          remotePort = port;
        }
        else {
          message = "Cannot change the RemotePort at this time. A connection is in progress.";
          throw new ConnectionException2(100, message);
        }
      }
    }
    ///<summary>Sets the local port to bind to; zero lets a port be chosen automatically.</summary>
    public void SetLocalPort(int port) {
      string message;
      lock (vz) {
        if (aew != null) {
          message = "Cannot change the LocalPort at this time. A connection is in progress.";
          throw new ConnectionException2(106, message);
        }
        localPort = port;
      }
    }
    ///<summary>Setting this property to true will cause IPv6 connections and binds to be used.
    ///This applies only to sockets that have not been created.</summary>
    public void SetUseIPv6(bool value) {
      useIPv6 = value;
    }
    ///<returns> true if IPv6 connections should be used; otherwise false.</returns>
    public bool GetUseIPv6() {
      bool value = useIPv6;
      return value;
    }
    ///<returns> The length of the receive buffer.</returns>
    public int GetAvailableBytes() {
      lock (vz) {
        return afb.Length;
      }
    }
    ///<summary>Sets the receive buffer size for the socket. It cannot be changed while connected.</summary>
    public void SetRecvBufferSize(int size) {
      lock (vz) {
        // The size is refused only on a connected socket. An unconnected socket takes the option,
        // and the local receive buffer afb is reallocated to the new size.
        if (aew != null && aew.Connected) {
          throw new ConnectionException2(0, "Cannot change the RecvBufferSize at this time. A connection is in progress.");
        }
        if (aew != null) {
          aew.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveBuffer, size);
        }
        receiveBufferSize = size;
        afb = new byte[size];
      }
    }
    ///<summary>Sets the receive buffer size of the socket.</summary>
    ///<param name="size">integer value indicating the receive buffer size</param>
    ///<remarks>Values of 2048 or less are stored but not passed to the socket.</remarks>
    public void ApplyReceiveBufferSize(int size) {
      lock (vz) {
        if (aew != null && aew.Connected) {
          try {
            // A size of 2048 or less is stored here and never reaches the socket, matching the
            // threshold used in ApplySocketOptions.
            if (size > 2048) {
              aew.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveBuffer, size);
            }
          }
          catch {
          }
        }
        receiveBufferSize = size;
      }
    }
    ///<returns> The receive buffer size of the socket.</returns>
    public int GetReceiveBufferSize() {
      lock (vz) {
        return receiveBufferSize;
      }
    }
    ///<summary>Sets the send buffer size for the socket.</summary>
    ///<remarks>Values of 2048 or less are stored but not passed to the socket.</remarks>
    public void ApplySendBufferSize(int size) {
      lock (vz) {
        if (aew != null && aew.Connected) {
          try {
            if (size > 2048) {
              aew.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.SendBuffer, size);
            }
          }
          catch {
          }
        }
        sendBufferSize = size;
      }
    }
    ///<returns> The send buffer size of the socket.</returns>
    public int GetSendBufferSize() {
      lock (vz) {
        return sendBufferSize;
      }
    }
    ///<summary>Determines whether out-of-band data will be received inline with normal data.</summary>
    ///<param name="value"> true to receive OOB data inline with normal data; false to receive OOB data on an alternate channel.</param>
    public void SetOutOfBandInline(bool value) {
      string message;
      lock (vz) {
        if (d()) {
          try {
            aew.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.OutOfBandInline, value ? 1 : 0);
          }
          catch (System.Exception error) {
            message = "Could not set OutOfBand: " + error.Message;
            throw new ConnectionException2(202, message);
          }
        }
      }
    }
    ///<returns> true if out-of-band data will be received inline with normal data; otherwise false.</returns>
    public bool GetOutOfBandInline() {
      lock (vz) {
        if (d()) {
          return (int)aew.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.OutOfBandInline) != 0;
        }
        return false;
      }
    }
    ///<summary>Enables or disables lingering when the connection is closed.</summary>
    ///<param name="value"> true to enable linger; otherwise false.</param>
    ///<remarks>When enabled, the linger time set by SetLingerTime is used; a linger time of zero leaves lingering off.
    ///When disabled, the connection is closed at once.</remarks>
    public void SetLinger(bool value) {
      System.Net.Sockets.LingerOption option;
      lock (vz) {
        if (aew != null && aew.Connected) {
          try {
            // A linger time of zero switches the linger option off even when lingering is enabled.
            // Disabling linger sends LingerOption(true, 0), which closes the socket at once.
            option = null;
            if (value) {
              if (lingerTime == 0) {
                option = new System.Net.Sockets.LingerOption(false, 0);
              }
              else {
                option = new System.Net.Sockets.LingerOption(true, lingerTime);
              }
            }
            else {
              option = new System.Net.Sockets.LingerOption(true, 0);
            }
            aew.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Linger, option);
          }
          catch {
          }
        }
        lingerEnabled = value;
      }
    }
    ///<returns> true if lingering is enabled; otherwise false.</returns>
    public bool GetLingerEnabled() {
      lock (vz) {
        return lingerEnabled;
      }
    }
    ///<summary>Sets the number of seconds the connection lingers after closing.</summary>
    public void SetLingerTime(int seconds) {
      // Setting the time reapplies the current enabled state so a connected socket picks up the
      // new time.
      lingerTime = seconds;
      this.SetLinger(lingerEnabled);
    }
    ///<returns> The number of seconds the connection lingers after closing.</returns>
    public int GetLingerTime() {
      lock (vz) {
        return lingerTime;
      }
    }
    ///<summary>Indicates whether the operating system should attempt to send keepalive messages on the connection.</summary>
    ///<remarks>If a keepalive time or interval is set, they are passed to the socket; an unset time defaults to 2 hours and an unset interval to 1 second.</remarks>
    ///<param name="value">A Boolean value determining whether to keep the connection alive or not.</param>
    public void ApplyKeepAlive(bool value) {
      byte[] values;
      lock (vz) {
        if (aew != null && aew.Connected) {
          try {
            // A time or interval needs the KeepAliveValues ioctl. Without them, only the plain
            // KeepAlive flag is set.
            if (value && (this.keepAliveTime > 0 || keepAliveInterval > 0)) {
              // The ioctl takes three 32-bit values: the on flag, the idle time and the interval.
              // For example, a time of 0 and an interval of 500 are sent as 1, 7200000 and 500.
              values = new byte[12];
              System.BitConverter.GetBytes((uint)(value ? 1 : 0)).CopyTo(values, 0);
              System.BitConverter.GetBytes((uint)(this.keepAliveTime > 0 ? this.keepAliveTime : 7200000)).CopyTo(values, 4);
              System.BitConverter.GetBytes((uint)(keepAliveInterval > 0 ? keepAliveInterval : 1000)).CopyTo(values, 8);
              aew.IOControl(System.Net.Sockets.IOControlCode.KeepAliveValues, values, null);
            }
            else {
              aew.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.KeepAlive, value ? 1 : 0);
            }
          }
          catch {
          }
        }
        keepAlive = value;
      }
    }
    /// <returns> True if the operating system should attempt to send keepalive messages on the connection, False otherwise. </returns>
    public bool GetKeepAliveEnabled() {
      lock (vz) {
        return keepAlive;
      }
    }
    ///<summary>Sets the period of inactivity, in milliseconds, before a keepalive packet is sent.</summary>
    ///<remarks>If KeepAliveTime or KeepAliveInterval is set to zero, then the default is used.</remarks>
    public void SetKeepAliveTime(int milliseconds) {
      lock (vz) {
        this.keepAliveTime = milliseconds;
        // Setting a positive time or interval turns keepalive on. Setting both to zero keeps the
        // previous enabled state.
        this.ApplyKeepAlive(milliseconds > 0 || keepAliveInterval > 0 || keepAlive);
      }
    }
    ///<returns>The period of inactivity, in milliseconds, before a keepalive packet is sent.</returns>
    public int GetKeepAliveTime() {
      lock (vz) {
        return this.keepAliveTime;
      }
    }
    ///<summary>Sets the interval between keepalive packets, in milliseconds.</summary>
    ///<remarks>If KeepAliveTime or KeepAliveInterval is set to zero, then the default is used.</remarks>
    public void SetKeepAliveInterval(int milliseconds) {
      lock (vz) {
        keepAliveInterval = milliseconds;
        this.ApplyKeepAlive(this.keepAliveTime > 0 || milliseconds > 0 || keepAlive);
      }
    }
    ///<returns>The interval between keepalive packets, in milliseconds.</returns>
    public int GetKeepAliveInterval() {
      lock (vz) {
        return keepAliveInterval;
      }
    }
    ///<summary>Indicates whether the debugging mode is enabled.</summary>
    ///<param name="value"> A boolean: true to turn debugging mode on, false to turn debugging mode off.</param>
    public void SetDebugOption(bool value) {
      lock (vz) {
        if (aew != null && aew.Connected) {
          try {
            aew.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Tcp, System.Net.Sockets.SocketOptionName.Debug, value);
          }
          catch {
          }
        }
        debugOption = value;
      }
    }
    ///<returns> Returns true if debugging mode is turned on, false otherwise.</returns>
    public bool GetDebugOption() {
      lock (vz) {
        return debugOption;
      }
    }
    ///<summary>Sets the socket to blocking or not.</summary>
    ///<param name="value">If true, then the socket will block. If false, then the socket will not block.</param>
    public void SetBlocking(bool value) {
      lock (vz) {
        if (d()) {
          aew.Blocking = value;
        }
        aez = value;
      }
    }
    /// <returns> true if the connection is blocking, false otherwise.</returns>
    public bool GetBlocking() {
      lock (vz) {
        if (aew != null) {
          return aew.Blocking;
        }
        return aez;
      }
    }
    /// <summary>Indicates if the object is connected or not.</summary>
    public bool IsReceiving() {
      bool value = g();
      return value;
    }
    /// <summary>Starts the next read from the socket, or delivers data that the receiver already holds.</summary>
    public override void ContinueReceive() {
      int count;
      byte[] buffer;
      int offset, read;
      // aff marks that no receive is outstanding; it is cleared before reading so only one receive
      // is started at a time.
      if (!aff) return;
      count = V();
      if (count <= 0) return;
      aff = false;
      buffer = afb;
      offset = this.l;
      if (y != null) {
        // When the receiver already holds data, it is delivered synchronously and the next read is
        // chained through GK() without touching the socket.
        if (y.vH()) {
          read = y.E(buffer, offset, count);
          ConnectionEvents.X(1, buffer, offset, read);
          this.l = base.h(this.l, read);
          aff = true;
          GK();
          return;
        }
        // With a receiver present, raw socket bytes go into afw rather than afb.
        buffer = afw;
        offset = 0;
        count = afw.Length;
      }
      try {
        // The socket is passed as the async state so OnReceive can drop results that belong to a
        // socket since replaced.
        aew.BeginReceive(buffer, offset, count, System.Net.Sockets.SocketFlags.None, receiveCallback, aew);
      }
      catch (System.Exception error) {
        ReportException(new ConnectionException2(error));
        try {
          // The close is deferred through afj while afi is set and the connection still reports
          // receiving; otherwise it closes now.
          if (afi && this.IsReceiving()) {
            afj = true;
          }
          else {
            E(false, false);
          }
        }
        catch {
        }
      }
    }
    ///<summary>Sends out-of-band data to the remote host.</summary>
    ///<param name="data"> A byte array that specifies the out-of-band data to send.</param>
    public void SendUrgentData(byte[] data) {
      string message;
      if (data != null && data.Length > 0 && d()) {
        try {
          aew.Send(data, 0, data.Length, System.Net.Sockets.SocketFlags.OutOfBand);
        }
        catch (System.Exception error) {
          message = "Error sending TCP urgent data: " + error.Message;
          throw new ConnectionException2(0, message);
        }
      }
    }
    public override void SendData(byte[] buffer, int offset, int length, int mode, bool wait) {
      afa = 0;
      try {
        R = true;
        afg = ThreadHelper.o();
        // The socket is captured here so a reconnect during the send is detected and aborts the
        // send instead of writing to the new connection.
        System.Net.Sockets.Socket socket = aew;
        while (length > 0) {
          int sent;
          byte[] data;
          ConnectionException2 failure;
          PollState state;
          lock (vz) {
            while (afh == null && wait && aew != null && socket == aew) {
              // In wait mode the sender polls once a millisecond and yields through
              // ConnectionEvents.e() until the socket is writable, an error is stored in afh, or
              // the socket changes.
              if (aew.Poll(1000, System.Net.Sockets.SelectMode.SelectWrite)) break;
              ConnectionEvents.e();
            }
            if (afh != null) {
              throw afh;
            }
            base.h();
            if (socket != aew || aew == null) {
              throw new ConnectionException2(1117, "Action impossible while not connected.");
            }
          }
          try {
            sent = aew.Send(buffer, offset, length, System.Net.Sockets.SocketFlags.None);
            ConnectionEvents.Q(sent);
            if (mode != 1) {
              // On a partial send only the sent slice is copied for ReportSent. Note the
              // comparison is with the whole buffer length, not with length.
              if (sent < buffer.Length) {
                data = StringUtil.T(buffer, offset, sent);
              }
              else {
                data = buffer;
              }
              this.ReportSent(sent, data);
            }
            afa += sent;
            offset += sent;
            length -= sent;
            lock (vz) {
              afq = ArrayHelper.M();
              afn += sent;
            }
            if (!wait) {
              break;
            }
          }
          catch (System.Exception error) {
            // Error 10035 (would block) is not a failure. Every other error closes a connected
            // socket, reports the close, and rethrows.
            if (!(error is System.Net.Sockets.SocketException && ((System.Net.Sockets.SocketException)error).ErrorCode == 10035)) {
              failure = new ConnectionException2(error);
              lock (vz) {
                R = false;
                if (aew != null && aew.Connected) {
                  this.CloseConnection();
                  this.ReportClosed(failure);
                }
              }
              throw failure;
            }
            lock (vz) {
              state = new PollState(aew, wait);
              // A worker polls for writability and sets aey. A non-waiting caller gets error 135
              // at once and is told through ReportReady later.
              System.Threading.ThreadPool.QueueUserWorkItem(this.pollCallback, state);
              if (!wait) {
                throw new ConnectionException2(135, "Operation would block.");
              }
              while (!aey) {
                try {
                  ConnectionEvents.e();
                }
                catch (System.Exception) {
                  // If the wait is interrupted, the poller is marked as not blocking so it reports
                  // readiness through the event path.
                  state.blocking = false;
                  throw;
                }
              }
              aey = false;
            }
          }
        }
        aey = true;
      }
      finally {
        R = false;
        afg = null;
      }
    }
    protected override void OpenConnection() {
      ConnectionEvents.vo = null;
      afc = afd = this.l = 0;
      afe = 0;
      if (remoteAddress == null) {
        throw new ConnectionException2(102, "The RemoteHost address is invalid.");
      }
      if (localAddress == null) {
        // With no LocalHost set, the bind uses the wildcard address of the remote address's family,
        // which the socket is created with.
        localAddress = remoteAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? System.Net.IPAddress.IPv6Any : System.Net.IPAddress.Any;
      }
      // A socket adopted through aex, such as an accepted one, is used instead of creating a new
      // one; if already connected it skips the connect worker.
      if (aex != null) {
        aew = aex;
        aex = null;
      }
      else {
        aew = new System.Net.Sockets.Socket(remoteAddress.AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
      }
      if (!aew.Connected) {
        System.Threading.ThreadPool.QueueUserWorkItem(connectCallback, aew);
      }
      else {
        OnConnected(aew);
      }
    }
    protected override void CloseConnection() {
      aff = Y = false;
      if (aew != null) {
        // A socket still mid-connect is closed without shutdown, because shutdown needs a
        // connected socket.
        if (!(this.connecting && !aew.Connected)) {
          try {
            aew.Shutdown(System.Net.Sockets.SocketShutdown.Receive);
          }
          catch (System.Exception error) {
            ReportException(new ConnectionException2(error));
          }
          // After receive is shut down, this waits for an in-progress send (R) to finish unless
          // the state afe is 0 or 2. It skips the wait when called on the sending thread, which
          // would otherwise wait for itself.
          while (R && afe != 0 && afe != 2) {
            if (object.ReferenceEquals(afg, ThreadHelper.o())) {
              break;
            }
            ConnectionEvents.e();
          }
          try {
            aew.Shutdown(System.Net.Sockets.SocketShutdown.Send);
          }
          catch (System.Exception error) {
            ReportException(new ConnectionException2(error));
          }
        }
        try {
          aew.Close();
        }
        catch (System.Exception error) {
          ReportException(new ConnectionException2(error));
        }
        aew = null;
      }
      afc = afd = this.l = 0;
      afe = 0;
    }
    private void ConnectWorker(object state) {
      bool bound;
      int port;
      lock (vz) {
        // The work item is ignored if the socket it was queued for has since been replaced.
        if (state != aew) {
          return;
        }
        this.connecting = true;
      }
      try {
        if (!aew.Connected) {
          // When iZ() holds and no local port is set, ports below 1000 are tried from a start
          // between 512 and 811, chosen by ArrayHelper.M() modulo 300. For example, 1234 % 300 =
          // 34 starts at 546 and tries 546 to 999.
          if (localPort == 0 && iZ()) {
            bound = false;
            port = 512 + (int)(ArrayHelper.M() % 300L);
            while (!bound && port < 1000) {
              try {
                aew.Bind(new System.Net.IPEndPoint(localAddress, port));
                bound = true;
              }
              catch (System.Net.Sockets.SocketException) {
                ConnectionEvents.Q(0);
              }
              port++;
            }
            // Bind and connect failures are stored in afh rather than thrown; OnConnected reports
            // them, because this runs on a pool thread.
            if (!bound) {
              afh = new ConnectionException2(5001, "All addresses are in use at this moment.");
            }
          }
          else {
            try {
              aew.Bind(new System.Net.IPEndPoint(localAddress, localPort));
            }
            catch (System.Exception error) {
              afh = new ConnectionException2(error, 5001, "Could not bind to LocalPort.");
            }
          }
          if (afh == null) {
            try {
              aew.Connect(new System.Net.IPEndPoint(remoteAddress, remotePort));
            }
            catch (System.Exception error) {
              afh = new ConnectionException2(error, 700, "Connection failed: " + error.Message);
            }
          }
        }
        // OnConnected always runs, even after a failure, so waiters are released and the error is
        // delivered.
        OnConnected(aew);
      }
      catch {
      }
    }
    /// <summary>
    /// Options stored while no socket existed are pushed to the new socket. Where setting one
    /// fails, the field is refreshed from the socket's actual value.
    /// </summary>
    private void ApplySocketOptions() {
      aew.Blocking = aez;
      try {
        aew.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Tcp, System.Net.Sockets.SocketOptionName.Debug, debugOption ? 1 : 0);
      }
      catch {
        try {
          debugOption = (int)aew.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Tcp, System.Net.Sockets.SocketOptionName.Debug) == 1;
        }
        catch {
        }
      }
      try {
        this.ApplyKeepAlive(keepAlive);
      }
      catch {
        try {
          keepAlive = (int)aew.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.KeepAlive) == 1;
        }
        catch {
        }
      }
      System.Net.Sockets.LingerOption option;
      try {
        if (receiveBufferSize > 2048) {
          aew.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveBuffer, receiveBufferSize);
        }
      }
      catch {
        try {
          receiveBufferSize = (int)aew.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveBuffer);
        }
        catch {
        }
      }
      try {
        if (sendBufferSize > 2048) {
          aew.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.SendBuffer, sendBufferSize);
        }
      }
      catch {
        try {
          sendBufferSize = (int)aew.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.SendBuffer);
        }
        catch {
        }
      }
      option = null;
      try {
        if (lingerEnabled) {
          if (lingerTime == 0) {
            option = new System.Net.Sockets.LingerOption(false, 0);
          }
          else {
            option = new System.Net.Sockets.LingerOption(true, lingerTime);
          }
        }
        else {
          option = new System.Net.Sockets.LingerOption(true, 0);
        }
        aew.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Linger, option);
      }
      catch {
      }
    }
    private void ResolveLocalHost(object token) {
      System.Net.IPHostEntry entry;
      lock (vz) {
        if (token != localResolveToken) {
          return;
        }
        try {
          entry = System.Net.Dns.GetHostEntry(localHost);
          // The first address is the fallback; the loop prefers the first one of the family chosen
          // by useIPv6.
          localAddress = entry.AddressList[0];
          for (int i = 0; i < entry.AddressList.Length; i++) {
            if (entry.AddressList[i].AddressFamily == (useIPv6 ? System.Net.Sockets.AddressFamily.InterNetworkV6 : System.Net.Sockets.AddressFamily.InterNetwork)) {
              localAddress = entry.AddressList[i];
              break;
            }
          }
        }
        catch (System.Exception error) {
          ConnectionEvents.vo = new ConnectionException2(error);
        }
        // The token is cleared before the waiting thread is woken with ThreadHelper.I(vz).
        localResolveToken = null;
        ThreadHelper.I(vz);
      }
    }
    private void ResolveRemoteHost(object token) {
      System.Net.IPHostEntry entry;
      lock (vz) {
        if (token != remoteResolveToken) {
          return;
        }
        try {
          entry = System.Net.Dns.GetHostEntry(remoteHost);
          remoteAddress = entry.AddressList[0];
          for (int i = 0; i < entry.AddressList.Length; i++) {
            if (entry.AddressList[i].AddressFamily == (useIPv6 ? System.Net.Sockets.AddressFamily.InterNetworkV6 : System.Net.Sockets.AddressFamily.InterNetwork)) {
              remoteAddress = entry.AddressList[i];
              break;
            }
          }
        }
        catch (System.Exception error) {
          ConnectionEvents.vo = new ConnectionException2(error);
        }
        ThreadHelper.I(vz);
      }
    }
    private void OnReceive(System.IAsyncResult result) {
      int count;
      lock (vz) {
        try {
          // Thread culture is set from ConnectionEvents so messages built on this pool thread
          // follow the configured culture.
          if (!StringUtil.Gy(ConnectionEvents.C())) {
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(ConnectionEvents.C());
          }
          if (!StringUtil.Gy(ConnectionEvents.V())) {
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(ConnectionEvents.V());
          }
        }
        catch {
        }
        // A completion for a socket that has since been closed or replaced is ignored.
        if (result.AsyncState != aew) {
          return;
        }
        count = 0;
        try {
          count = aew.EndReceive(result);
        }
        catch (System.Exception caught) {
          System.Exception error = caught;
          // When Gl() holds, abort and reset errors while no send is in progress (R false) are
          // treated as an ordinary end of the connection, not an error.
          if (this.Gl() && error is System.Net.Sockets.SocketException) {
            switch (((System.Net.Sockets.SocketException)error).ErrorCode) {
              case 995:
              case 10052:
              case 10053:
              case 10054:
                if (!R) {
                  error = null;
                }
                break;
            }
          }
          if (error != null) {
            afh = new ConnectionException2(error);
          }
        }
        // The byte count is still passed on when it is zero or the receive failed, so
        // end-of-stream and stored errors are processed.
        base.h(count);
      }
    }
    private void PollWritable(object state) {
      PollState pollState = (PollState)state;
      object socket = pollState.socket;
      lock (vz) {
        // This polls until writable, sleeping 10 ms under the lock between tries, and stops
        // quietly if the socket changes.
        while (!aey) {
          if (aew == null || socket != aew) {
            return;
          }
          try {
            aey = aew.Poll(1000, System.Net.Sockets.SelectMode.SelectWrite);
            ThreadHelper.C(vz, 10);
            if (!pollState.blocking) {
              ConnectionEvents.R(1);
            }
          }
          catch (System.Exception) {
          }
        }
        if (socket != aew) {
          return;
        }
        aey = true;
        if (!pollState.blocking) {
          ReportReady();
        }
        ThreadHelper.I(vz);
      }
    }
    private void OnConnected(object state) {
      try {
        lock (vz) {
          this.connecting = false;
          if (aew != null && aew.Connected) {
            this.ApplySocketOptions();
            afe = 1;
            aey = aff = true;
            U();
            // State is set before this check so a replaced socket still counts as connected; only
            // the receive start (GK) is skipped.
            if (state != aew) {
              return;
            }
            GK();
          }
          else {
            // A failed connect passes the error stored in afh to T, then clears it so the next
            // attempt starts clean.
            j();
            this.T(afh);
            afh = null;
          }
          ThreadHelper.I(vz);
        }
      }
      catch {
      }
    }

    ///<summary>The socket being polled for writability and whether a sender waits for it.</summary>
    private sealed class PollState {
      public object socket = null;
      public bool blocking = false;
      public PollState(object socket, bool blocking) {
        this.socket = socket;
        this.blocking = blocking;
      }
    }
  }
}
