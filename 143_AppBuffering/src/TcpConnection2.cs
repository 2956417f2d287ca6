/*
 * Manages one TCP connection. It resolves the remote and local host names, connects on a
 * thread-pool thread, receives into a circular byte buffer, and hands received bytes out as lines,
 * delimiter-terminated records or plain chunks. Sends pass through a single-sender gate. A connect
 * runs Disconnect(true, …), then PrepareConnect, OnConnectCompleted and FinishConnect. After that,
 * ScheduleProcess drains buffered bytes and StartReceive posts a socket read, whose completion
 * goes through OnReceiveCompleted and HandleReceived back into ScheduleProcess. An optional
 * IStreamFilter can sit between the socket and the buffer until MarkFilterComplete clears it.
 * Methods lock the monitor on base.O around shared state, and activeSocket also serves as a token
 * so that callbacks from a replaced socket are ignored.
 */
namespace App.Buffering
{
  using System;
  using System.Net;
  using System.Net.Sockets;
  using System.Threading;

  internal class TcpConnection2 : SocketBase2, IDataSink
  {
    /// <summary>
    /// 0 when Disconnect(true, true) blocks until connected, 1 when the connect only starts and the
    /// caller returns at once; OnConnected and OnConnectFailed branch on it.
    /// </summary>
    private int
      connectMode;
    internal bool
      isEnabled = false;

    protected internal Socket
      activeSocket = null;
    private Socket
      pendingSocket = null;
    private object
      remoteResolveToken = null;
    private IPAddress
      remoteAddress = null;
    private string
      remoteHost = "";
    private int
      remotePort = 0;
    private object
      localResolveToken = null;
    private IPAddress
      localAddress = null;
    private bool
      useIPv6 = false;
    private string
      localHost = "";
    private int
      localPort = 0;
    private int
      receiveBufferSize = 65536;
    private int
      sendBufferSize = 65536;
    private bool
      allowReuse = false;
    private bool
      useLineDelimiter = false;
    private byte[]
      delimiter = ConnectionContext.h;
    private int
      maxReadLength = 2048;
    /// <summary>
    /// When above zero, it caps each chunk or record together with maxReadLength, and the smaller
    /// of the two wins.
    /// </summary>
    private int
      readLimit = 0;
    /// <summary>
    /// Byte value (10 or 13) that ended the last line delivered by ReadLine, or -1;
    /// ProcessPendingData uses it to skip the second byte of a two-byte line break.
    /// </summary>
    private int
      lastLineEnd = -1;
    private bool
      receiveEnabled = true;
    private bool
      linger = true;
    private bool
      debug = false;
    private bool
      keepAlive = false;
    private bool
      blocking = true;
    /// <summary>
    /// Circular receive buffer indexed by readStart, readPosition and writePosition; one slot is
    /// always left free so that readStart == writePosition means empty.
    /// </summary>
    private byte[]
      receiveBuffer = null;
    /// <summary>
    /// Start of the bytes not yet delivered; advanced to readPosition after each delivery.
    /// </summary>
    private int
      readStart = 0;
    /// <summary>
    /// Scan cursor between readStart and writePosition, kept across calls so a partial line or
    /// record is not rescanned from the start.
    /// </summary>
    private int
      readPosition = 0;
    /// <summary>
    /// Next index the socket or WriteBuffered writes to.
    /// </summary>
    private int
      writePosition = 0;
    /// <summary>
    /// Send gate: SendInternal takes it under the lock and throws "would block" if it is already
    /// taken; SendData and WaitWritable set it back.
    /// </summary>
    private bool
      canSend = false;
    private bool
      sending = false;
    private int
      bytesSent = 0;
    /// <summary>
    /// True when no socket read is outstanding and StartReceive may post one; StartReceive clears
    /// it before BeginReceive and HandleReceived sets it again.
    /// </summary>
    internal bool
      hasPendingData = false;
    /// <summary>
    /// Guards ProcessPendingData against re-entry from the OnDataReceived callbacks it raises.
    /// </summary>
    private bool
      processing = false;
    /// <summary>
    /// Set while OnConnectCompleted may be inside Socket.Connect; ShutdownSocket waits for it to
    /// clear before closing the socket.
    /// </summary>
    private bool
      connecting = false;
    /// <summary>
    /// 0 = not connected, 1 = connected, 2 = the peer closed or a read failed while bytes may still
    /// wait in the buffer.
    /// </summary>
    private int
      state = 0;
    private bool
      ignoreErrors = true;
    /// <summary>
    /// True when a read into receiveBuffer was already in flight as the filter was attached, so
    /// that read's bytes are fed to the filter from receiveBuffer instead of filterBuffer.
    /// </summary>
    internal bool
      usePendingBuffer = false;
    /// <summary>
    /// Set by MarkFilterComplete so the next HandleReceived tears down the filter state and moves
    /// any bytes read into filterBuffer into the ring.
    /// </summary>
    private bool
      filterComplete = false;
    private IStreamFilter
      dataFilter = null;
    /// <summary>
    /// Read target used while a filter is active; raw socket bytes land here and go to the filter,
    /// not to the ring.
    /// </summary>
    private byte[]
      filterBuffer = null;
    private bool
      paused = false;
    private bool
      suspended = false;
    private AsyncCallback
      receiveCallback = null;
    private WaitCallback
      remoteResolveCallback = null;
    private WaitCallback
      localResolveCallback = null;
    private WaitCallback
      writableCallback = null;
    private WaitCallback
      connectCallback = null;
    private IConnectionHost
      host = null;
    private ConnectionException
      lastError = null;

    /// <summary>
    /// Keeps the given socket as pendingSocket; PrepareConnect adopts it instead of creating a new
    /// socket. Each callback delegate is created once here and reused for every queued work item.
    /// </summary>
    internal TcpConnection2(IConnectionHost connectionHost, Socket socket, object owner) :
      base(owner)
    {
      this.host = connectionHost;
      this.pendingSocket = socket;
      // 65537 bytes give a usable capacity of 65536, because GetFreeSpace always leaves one slot
      // free.
      this.receiveBuffer = new byte[65537];
      this.receiveCallback = new AsyncCallback(this.OnReceiveCompleted);
      this.localResolveCallback = new WaitCallback(this.OnLocalResolved);
      this.remoteResolveCallback = new WaitCallback(this.OnRemoteResolved);
      this.writableCallback = new WaitCallback(this.WaitWritable);
      this.connectCallback = new WaitCallback(this.OnConnectCompleted);
    }

    /// <summary>
    /// Closes any current connection, raising OnFailed with the stored error, and then queues the
    /// new socket for the next PrepareConnect.
    /// </summary>
    internal void AttachSocket(Socket socket)
    {
      this.Disconnect(false, false);
      this.activeSocket = null;
      this.pendingSocket = socket;
    }

    internal Socket GetSocket()
    {
      Socket socket = this.activeSocket;

      return socket;
    }

    internal IStreamFilter GetDataFilter()
    {
      IStreamFilter filter = this.dataFilter;

      return filter;
    }

    /// <summary>
    /// An empty value clears the address, and an IP literal is parsed without DNS. Any other name
    /// is resolved on a thread-pool thread while this call keeps calling host.oo(), so the setter
    /// returns only with an address or with an error stored in the host's q field.
    /// </summary>
    internal void SetRemoteHost(string value)
    {
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        if (this.activeSocket != null) {
          throw new ConnectionException(0x65, "Cannot change the RemoteHost at this time. A connection is in progress.");
        }
        this.remoteHost = (value != null ? value : "");
        this.remoteAddress = null;
        if (this.remoteHost.Length == 0) {
          return;
        }
        if (IPAddress.TryParse(this.remoteHost, out this.remoteAddress)) {
          return;
        }
        // A fresh token per resolve; OnRemoteResolved drops any work item whose token no longer
        // matches, so a late result from an earlier name cannot overwrite this one.
        this.remoteResolveToken = new object();
        try
        {
          this.host.s();
          ThreadPool.QueueUserWorkItem(this.remoteResolveCallback, this.remoteResolveToken);
          // Loops until OnRemoteResolved stores an address. Like SetLocalHost, this loop also
          // stops when the resolver stored an error on the host.
          while (this.remoteAddress == null && ((ConnectionContext)this.host).q == null) {
            this.host.oo();
          }
        }
        finally
        {
          // Clearing the token here makes any resolver result that arrives after this call has
          // returned a no-op.
          this.remoteResolveToken = null;
        }
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }
    }

    /// <summary>
    /// Thread-pool half of SetRemoteHost; it runs under the same monitor and stores either the
    /// address or a ConnectionException in the host's q field, which ends the waiting loop.
    /// </summary>
    internal void OnRemoteResolved(object token)
    {
      IPHostEntry entry;
      int index;
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        if (token != this.remoteResolveToken) {
          return;
        }
        try
        {
          entry = Dns.GetHostEntry(this.remoteHost);
          this.remoteAddress = entry.AddressList[0];
          for (index = 0; index < entry.AddressList.Length; index++)
          {
            if (entry.AddressList[index].AddressFamily == (this.useIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
            {
              this.remoteAddress = entry.AddressList[index];
              break;
            }
          }
        }
        catch (Exception ex)
        {
          ((ConnectionContext)this.host).q = new ConnectionException(ex);
        }

        LockHelper.V(base.O);
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }
    }

    /// <summary>
    /// Only allowed with no active socket; the port is used by the next Socket.Connect in
    /// OnConnectCompleted.
    /// </summary>
    internal void SetRemotePort(int value)
    {
      string message;
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        if (this.activeSocket == null) {
          this.remotePort = value;
        }
        else {
          message = "Cannot change the RemotePort at this time. A connection is in progress.";
          throw new ConnectionException(0x64, message);
        }
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }
    }

    /// <summary>
    /// Returns the bound local address of a live socket if there is one, else the configured
    /// LocalHost, else the machine's DNS host name.
    /// </summary>
    internal string GetLocalHost()
    {
      string result;
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        if (this.activeSocket != null && this.activeSocket.LocalEndPoint != null)
        {
          try
          {
            result = ((IPEndPoint)this.activeSocket.LocalEndPoint).Address.ToString();
          }
          catch (Exception ex)
          {
            throw new ConnectionException(ex);
          }
        }
        else if (this.localHost.Length > 0)
        {
          result = this.localHost;
        }
        else
        {
          result = Dns.GetHostName();
        }
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }

      return result;
    }

    internal void SetUseIPv6(bool value)
    {
      this.useIPv6 = value;
    }

    internal bool IsUsingIPv6()
    {
      bool value = this.useIPv6;

      return value;
    }

    internal bool GetIgnoreErrors()
    {
      bool value = this.ignoreErrors;

      return value;
    }

    internal void SetIgnoreErrors(bool value)
    {
      this.ignoreErrors = value;
    }

    internal bool GetAllowReuse()
    {
      bool value = this.allowReuse;

      return value;
    }

    internal void SetAllowReuse(bool value)
    {
      this.allowReuse = value;
    }

    /// <summary>
    /// Same flow as SetRemoteHost, with OnLocalResolved as the resolver and localAddress as the
    /// result.
    /// </summary>
    internal void SetLocalHost(string value)
    {
      string message;
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        if (this.activeSocket != null)
        {
          message = "Cannot change the LocalHost at this time. A connection is in progress.";
          throw new ConnectionException(0x45F, message);
        }
        if (value == null) {
          value = "";
        }
        this.localHost = value;
        this.localAddress = null;
        if (this.localHost.Length == 0) {
          return;
        }
        if (IPAddress.TryParse(this.localHost, out this.localAddress)) {
          return;
        }
        this.localResolveToken = new object();
        try
        {
          this.host.s();
          ThreadPool.QueueUserWorkItem(this.localResolveCallback, this.localResolveToken);
          while (this.localAddress == null && ((ConnectionContext)this.host).q == null) {
            this.host.oo();
          }
        }
        finally
        {
          this.localResolveToken = null;
        }
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }
    }

    /// <summary>
    /// Thread-pool half of SetLocalHost; the family choice and fallback to AddressList[0] match
    /// OnRemoteResolved, and failures go to the host's q field.
    /// </summary>
    internal void OnLocalResolved(object token)
    {
      IPHostEntry entry;
      int index;
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        if (token != this.localResolveToken) {
          return;
        }
        try
        {
          entry = Dns.GetHostEntry(this.localHost);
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
        catch (Exception ex)
        {
          ((ConnectionContext)this.host).q = new ConnectionException(ex);
        }
        this.localResolveToken = null;

        LockHelper.V(base.O);
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }
    }

    /// <summary>
    /// Returns the real port of a bound socket, which can differ from the configured one when
    /// localPort was 0; otherwise returns the configured value.
    /// </summary>
    internal int GetLocalPort()
    {
      int result;
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        if (this.activeSocket != null && this.activeSocket.LocalEndPoint != null)
        {
          try
          {
            result = ((IPEndPoint)this.activeSocket.LocalEndPoint).Port;
          }
          catch (Exception ex)
          {
            throw new ConnectionException(ex);
          }
        }
        else
        {
          result = this.localPort;
        }
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }

      return result;
    }

    internal void SetLocalPort(int value)
    {
      string message;
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        if (this.activeSocket != null)
        {
          message = "Cannot change the LocalPort at this time. A connection is in progress.";
          throw new ConnectionException(0x6a, message);
        }
        this.localPort = value;
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }
    }

    /// <summary>
    /// The limit is clamped to receiveBuffer.Length - 1 (65536), the most the ring can hold, so a
    /// larger limit could never be reached. ScheduleProcess re-runs delivery because data already
    /// buffered may now form a full chunk.
    /// </summary>
    protected internal void SetMaxReadLength(int value)
    {
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        if (value >= this.receiveBuffer.Length) {
          value = this.receiveBuffer.Length - 1;
        }
        this.maxReadLength = value;
        if (this.receiveEnabled) {
          this.ScheduleProcess();
        }
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }
    }

    /// <summary>
    /// Applies the size to a connected socket at once, ignoring failures, and always stores it so
    /// that ApplySocketOptions uses it on the next connect.
    /// </summary>
    protected internal void SetReceiveBufferSize(int value)
    {
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        if (this.activeSocket != null && this.activeSocket.Connected)
        {
          try
          {
            // Sizes of 2048 (0x800) or less are only stored, and exactly 65536 is also skipped
            // when PlatformInfo.o() returns 6 or more; the same rule is used in
            // ApplySocketOptions.
            if (value > 0x800 && (value != 65536 || PlatformInfo.o() < 6)) {
              this.activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, value);
            }
          }
          catch
          {
          }
        }
        this.receiveBufferSize = value;
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }
    }

    protected internal int GetReceiveBufferSize()
    {
      int value;
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        value = this.receiveBufferSize;
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }

      return value;
    }

    protected internal void SetSendBufferSize(int value)
    {
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        if (this.activeSocket != null && this.activeSocket.Connected)
        {
          try
          {
            if (value > 0x800 && (value != 65536 || PlatformInfo.o() < 6)) {
              this.activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, value);
            }
          }
          catch
          {
          }
        }
        this.sendBufferSize = value;
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }
    }

    protected internal int GetSendBufferSize()
    {
      int value;
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        value = this.sendBufferSize;
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }

      return value;
    }

    /// <summary>
    /// Switching line mode on or off can turn buffered bytes into deliverable lines, so processing
    /// is rescheduled.
    /// </summary>
    internal void SetUseDelimiter(bool value)
    {
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        this.useLineDelimiter = value;
        if (this.receiveEnabled) {
          this.ScheduleProcess();
        }
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }
    }

    /// <summary>
    /// An empty array turns off record splitting; ReadAvailable then returns whatever is buffered
    /// instead of waiting for a delimiter.
    /// </summary>
    protected internal void SetDelimiter(byte[] value)
    {
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        this.delimiter = value;
        if (this.receiveEnabled) {
          this.ScheduleProcess();
        }
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }
    }

    internal void SetLinger(bool value)
    {
      LingerOption option;
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        if (this.activeSocket != null && this.activeSocket.Connected)
        {
          try
          {
            // The linger timeout is always 0 seconds; only the enabled flag comes from the caller.
            option = new LingerOption(value, 0);
            this.activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, option);
          }
          catch
          {
          }
        }
        this.linger = value;
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }
    }

    /// <summary>
    /// Refreshes the cached flag from a connected socket so it reflects what the socket actually
    /// accepted.
    /// </summary>
    internal bool GetLinger()
    {
      LingerOption option;
      bool value;
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        if (this.activeSocket != null && this.activeSocket.Connected)
        {
          try
          {
            option = (LingerOption)this.activeSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger);
            this.linger = option.Enabled;
          }
          catch
          {
          }
        }
        value = this.linger;
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }

      return value;
    }

    internal void SetKeepAlive(bool value)
    {
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        if (this.activeSocket != null && this.activeSocket.Connected)
        {
          try
          {
            this.activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, value ? 1 : 0);
          }
          catch
          {
          }
        }
        this.keepAlive = value;
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }
    }

    internal bool GetKeepAlive()
    {
      bool value;
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        value = this.keepAlive;
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }

      return value;
    }

    internal void SetDebug(bool value)
    {
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        if (this.activeSocket != null && this.activeSocket.Connected)
        {
          try
          {
            this.activeSocket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, value);
          }
          catch
          {
          }
        }
        this.debug = value;
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }
    }

    internal bool GetDebug()
    {
      bool value;
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        value = this.debug;
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }

      return value;
    }

    /// <summary>
    /// Enabling restarts delivery of bytes buffered while receiving was off; disabling only stops
    /// ProcessPendingData at its next check.
    /// </summary>
    internal void SetReceiveEnabled(bool value)
    {
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        this.receiveEnabled = value;
        if (value) {
          this.ScheduleProcess();
        }
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }
    }

    internal bool IsConnected()
    {
      bool value;
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        value = this.state == 1;
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }

      return value;
    }

    /// <summary>
    /// With connect true, it starts a connection, blocking when wait is true until state becomes 1
    /// or the socket is dropped. With connect false, it closes any active socket and raises
    /// OnFailed with the last stored error.
    /// </summary>
    internal void Disconnect(bool connect, bool wait)
    {
      if (connect)
      {
        this.connectMode = wait ? 0 : 1;
        this.canSend = false;
        try
        {
          this.PrepareConnect();
          if (this.connectMode == 0)
          {
            // FinishConnect sets state 1 on success; on failure it closes the connection and
            // activeSocket becomes null, which ends this loop with an exception.
            while (!this.IsConnected())
            {
              if (this.activeSocket == null)
              {
                throw new ConnectionException(0x460, "Connection dropped by remote host.");
              }
              this.host.oo();
            }
          }
        }
        catch (ConnectionException ex)
        {
          // Any connect error closes the half-made socket before rethrowing, so a retry starts
          // from a clean state.
          this.CloseConnection();
          throw ex;
        }
      }
      else
      {
        if (this.activeSocket != null)
        {
          this.CloseConnection();
          this.OnFailed(this.lastError);
        }
      }
    }

    /// <summary>
    /// Resets the ring and the stored host error, requires a resolved remote address, and then
    /// hands the socket to a thread-pool connect. The socket itself is the work item state, so
    /// OnConnectCompleted can tell whether it is still current.
    /// </summary>
    internal void PrepareConnect()
    {
      ((ConnectionContext)this.host).q = null;
      this.readStart = this.readPosition = this.writePosition = 0;
      this.state = 0;
      if (this.remoteAddress == null) {
        throw new ConnectionException(0x66, "The RemoteHost address is invalid.");
      }
      if (this.localAddress == null) {
        // No local host set: bind to any address of the remote address's family, as the socket is.
        this.localAddress = this.remoteAddress.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any;
      }
      if (this.pendingSocket != null)
      {
        this.activeSocket = this.pendingSocket;
        this.pendingSocket = null;
      }
      else
      {
        this.activeSocket = new Socket(this.remoteAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
      }
      ThreadPool.QueueUserWorkItem(this.connectCallback, this.activeSocket);
    }

    /// <summary>
    /// Applies to the live socket only when connected; the stored value is pushed by
    /// ApplySocketOptions on the next connect.
    /// </summary>
    internal void SetBlocking(bool value)
    {
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        if (this.IsConnected()) {
          this.activeSocket.Blocking = value;
        }
        this.blocking = value;
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }
    }

    internal bool GetBlocking()
    {
      bool value;
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        if (this.activeSocket != null)
        {
          value = this.activeSocket.Blocking;
        }
        else
        {
          value = this.blocking;
        }
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }

      return value;
    }

    /// <summary>
    /// Runs on a thread-pool thread. An adopted socket that is already connected skips Connect. A
    /// socket error is kept as lastError (code 700) and reported through FinishConnect.
    /// </summary>
    internal void OnConnectCompleted(object socket)
    {
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        if (socket != this.activeSocket) {
          return;
        }
        // Set under the lock before the blocking Connect, so that ShutdownSocket on another thread
        // waits instead of closing the socket mid-connect.
        this.connecting = true;
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }

      try
      {
        if (!this.activeSocket.Connected)
        {
          if (this.lastError == null)
          {
            try
            {
              this.activeSocket.Connect(new IPEndPoint(this.remoteAddress, this.remotePort));
            }
            catch (Exception ex)
            {
              this.lastError = new ConnectionException(ex, 700, "Connection failed: " + ex.Message);
            }
          }
        }
        this.FinishConnect(this.activeSocket);
      }
      catch
      {
      }
    }

    /// <summary>
    /// Success pushes the stored options, marks the connection usable for sending and receiving,
    /// and raises OnConnected. The socket check after the callback stops processing if OnConnected
    /// replaced the connection. Failure closes the socket, raises OnConnectFailed and clears
    /// lastError for the next attempt. Exceptions are swallowed because this runs on a pool thread.
    /// </summary>
    private void FinishConnect(object socket)
    {
      try
      {
        object syncRoot;

        Monitor.Enter(syncRoot = base.O);
        try
        {
          this.connecting = false;
          if (this.activeSocket != null && this.activeSocket.Connected)
          {
            this.ApplySocketOptions();
            this.state = 1;
            // hasPendingData true lets the ScheduleProcess below post the first socket read.
            this.canSend = this.hasPendingData = true;
            this.OnConnected();
            if (socket != this.activeSocket) {
              return;
            }
            this.ScheduleProcess();
          }
          else
          {
            this.CloseConnection();
            this.OnConnectFailed(this.lastError);
            this.lastError = null;
          }
          LockHelper.V(base.O);
        }
        finally
        {
          Monitor.Exit(syncRoot);
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Moves step bytes from position and returns the new index only if at least required unread
    /// bytes remain from it to writePosition, else -1. With writePosition 10, NextIndex(7, 1, 2)
    /// gives 8 (two bytes left), while NextIndex(8, 1, 2) gives -1.
    /// </summary>
    private int NextIndex(int position, int step, int required)
    {
      int next = this.WrapIndex(position, step);

      int result = (this.WrapIndex(this.writePosition, -next) >= required ? next : -1);

      return result;
    }

    /// <summary>
    /// Copies count bytes starting at readStart, in two parts when the data wraps past the end of
    /// the buffer. Callers pass a count no larger than the bytes buffered.
    /// </summary>
    internal void CopyReceived(byte[] target, int count)
    {
      int remainder;

      if (this.writePosition > this.readStart) {
        Array.Copy(this.receiveBuffer, this.readStart, target, 0, count);
      }
      else
      {
        if ((this.readStart + count) <= this.receiveBuffer.Length) {
          Array.Copy(this.receiveBuffer, this.readStart, target, 0, count);
        }
        else
        {
          // Wrapped case, e.g. with buffer length 65537, readStart 65535 and count 5: two bytes
          // come from the tail and the remaining three from indexes 0 to 2.
          Array.Copy(this.receiveBuffer, this.readStart, target, 0, this.receiveBuffer.Length - this.readStart);
          remainder = count - (this.receiveBuffer.Length - this.readStart);
          Array.Copy(this.receiveBuffer, 0, target, this.receiveBuffer.Length - this.readStart, remainder);
        }
      }
    }

    /// <summary>
    /// Adds offset and wraps once in either direction. WrapIndex(65530, 10) gives 3 and
    /// WrapIndex(5, -65530) gives 12, which is how buffered byte counts are computed across the
    /// wrap.
    /// </summary>
    internal int WrapIndex(int position, int offset)
    {
      int index = position + offset;
      int result;

      if (index < 0) {
        index += this.receiveBuffer.Length;
      }
      else
      {
        if (index >= this.receiveBuffer.Length) {
          index -= this.receiveBuffer.Length;
        }
      }
      result = index;

      return result;
    }

    /// <summary>
    /// Scans from readPosition for the delimiter and returns the bytes before it, with found set
    /// true and readPosition moved past the delimiter. It returns null when too few bytes remain to
    /// compare a full pattern. It returns exactly limit bytes, with found left false, once the scan
    /// reaches limit bytes without a match.
    /// </summary>
    private byte[] ReadUntilDelimiter(byte[] pattern, ref bool found)
    {
      int next;
      int step = 0;
      int patternLength = pattern.Length;
      byte[] data = null;
      int limit = this.maxReadLength;
      int index, matched, length;

      if (this.readLimit > 0) {
        limit = Math.Min(this.readLimit, limit);
      }
      // The first pass uses step 0, so the byte at the saved readPosition is re-checked; a
      // delimiter whose start was seen earlier without enough bytes to compare it is not skipped.
      while ((next = this.NextIndex(this.readPosition, step, patternLength)) != -1)
      {
        this.readPosition = next;
        if (limit > 0 && this.WrapIndex(this.readPosition, -this.readStart) == limit)
        {
          data = new byte[limit];
          this.CopyReceived(data, limit);
          break;
        }
        index = this.readPosition;
        matched = 0;
        while (matched < patternLength && this.receiveBuffer[index] == pattern[matched])
        {
          index = this.WrapIndex(index, 1);
          matched++;
        }
        if (matched == patternLength)
        {
          // Example: readStart 0, bytes "ab" then a two-byte delimiter at 2. The match ends with
          // index 4, so length is 4 - 2 = 2 and readPosition becomes 4.
          length = this.WrapIndex(index, -this.readStart) - patternLength;
          data = new byte[length];
          this.CopyReceived(data, length);
          this.readPosition = index;
          found = true;
          break;
        }
        step = 1;
      }

      return data;
    }

    /// <summary>
    /// Returns the bytes before the first byte 10 or 13, and null if neither has arrived yet. The
    /// terminator is consumed but not returned, and is remembered in lastLineEnd.
    /// </summary>
    private byte[] ReadLine()
    {
      int next;
      int step = 0;
      byte[] line = null;
      int value;
      int length;

      while ((next = this.NextIndex(this.readPosition, step, 1)) != -1)
      {
        this.readPosition = next;
        value = (int)this.receiveBuffer[this.readPosition];

        if (value == 10 || value == 13)
        {
          this.readPosition = this.WrapIndex(this.readPosition, 1);
          // For "ab" followed by a terminator at index 2, readPosition becomes 3 and length is 3 -
          // 0 - 1 = 2.
          length = this.WrapIndex(this.readPosition, -this.readStart) - 1;
          line = new byte[length];
          this.CopyReceived(line, length);
          this.lastLineEnd = value;
          break;
        }
        step = 1;
      }

      return line;
    }

    /// <summary>
    /// Fallback when no line or record was found. It returns a full limit-sized chunk when that
    /// many bytes are buffered, and everything buffered when no delimiter is configured. It returns
    /// null while a delimiter is configured and fewer than limit bytes wait.
    /// </summary>
    internal byte[] ReadAvailable()
    {
      byte[] data;
      int limit = this.maxReadLength;
      int length;
      byte[] result;

      if (this.readLimit > 0) {
        limit = Math.Min(this.readLimit, limit);
      }
      if (this.WrapIndex(this.writePosition, -this.readStart) >= limit)
      {
        data = new byte[limit];
        this.CopyReceived(data, limit);
        this.readPosition = this.WrapIndex(this.readStart, limit);
        result = data;
      }
      else
      {
        if (this.delimiter.Length == 0)
        {
          length = this.WrapIndex(this.writePosition, -this.readStart);
          data = new byte[length];
          this.CopyReceived(data, length);
          this.readPosition = this.writePosition;
          result = data;
        }
        else {
          result = null;
        }
      }

      return result;
    }

    internal void ScheduleProcess()
    {
      this.ProcessPendingData(true);
    }

    /// <summary>
    /// Delivers buffered bytes to OnDataReceived in order, trying line mode, then the delimiter,
    /// then ReadAvailable, until nothing more can be taken. Afterwards it closes a connection in
    /// state 2 once its buffer is empty, or posts the next read in state 1. handleState false skips
    /// the state checks at the start and the end.
    /// </summary>
    internal void ProcessPendingData(bool handleState)
    {
      Socket socket;
      byte[] data;
      bool found;

      if (handleState && this.state == 0)
      {
        return;
      }

      // A re-entrant call, or a call from a thread other than host.cda when that is set, does no
      // delivery; it only calls LockHelper.V and returns.
      if (this.processing || (this.host.cda != null && Thread.CurrentThread != this.host.cda))
      {
        LockHelper.V(base.O);
        return;
      }

      this.processing = true;
      try
      {
        socket = this.activeSocket;
        // Stops if an OnDataReceived handler closed or replaced the connection, since the indexes
        // then belong to a new socket.
        while (socket == this.activeSocket)
        {
          if (this.lastLineEnd != -1)
          {
            if (this.readPosition == this.writePosition) {
              break;
            }
            // lastLineEnd is 10 or 13 here, so a sum of 23 means the next byte is the other half
            // of a 13/10 or 10/13 pair; it is skipped so a two-byte line break does not yield an
            // extra empty line.
            if ((this.lastLineEnd + this.receiveBuffer[this.readPosition]) == 23) {
              this.readStart = (this.readPosition = this.NextIndex(this.readPosition, 1, 0));
            }
            this.lastLineEnd = -1;
          }
          if (!this.receiveEnabled) {
            break;
          }
          if (this.readStart != this.writePosition)
          {
            if (this.useLineDelimiter)
            {
              data = this.ReadLine();
              if (data != null)
              {
                // Committing readStart before the callback marks these bytes consumed, even if the
                // handler disconnects.
                this.readStart = this.readPosition;
                this.host.X(data.Length);
                this.OnDataReceived(data, true);
                continue;
              }
            }
            if (this.delimiter.Length != 0)
            {
              found = false;
              data = this.ReadUntilDelimiter(this.delimiter, ref found);
              if (data != null)
              {
                this.readStart = this.readPosition;
                this.host.X(data.Length);
                this.OnDataReceived(data, found);
                continue;
              }
            }
            data = this.ReadAvailable();
            if (data != null)
            {
              this.readStart = this.readPosition;
              this.host.X(data.Length);
              this.OnDataReceived(data, false);
              continue;
            }
          }
          // After the peer closed, bytes that cannot form a full line or record are discarded, so
          // the close below can proceed.
          if (handleState && this.state == 2) {
            this.readStart = (this.readPosition = this.writePosition);
          }
          break;
        }
      }
      finally
      {
        this.processing = false;
      }
      if (handleState && this.state == 2 && this.readStart == this.writePosition)
      {
        this.CloseConnection();
        this.OnFailed(this.lastError);
        this.lastError = null;
      }
      if (handleState && this.state == 1) {
        this.StartReceive();
      }
    }

    /// <summary>
    /// Returns the contiguous free bytes from writePosition, without wrapping, always leaving one
    /// slot empty. With readStart 0 and writePosition 0 it gives 65537 - 0 - 1 = 65536; with
    /// readStart 100 and writePosition 50 it gives 100 - 50 - 1 = 49.
    /// </summary>
    internal int GetFreeSpace()
    {
      int free, result;

      if (this.writePosition >= this.readStart)
      {
        free = this.receiveBuffer.Length - this.writePosition;
        if (this.readStart == 0) {
          free--;
        }
      }
      else {
        free = this.readStart - this.writePosition - 1;
      }
      result = free;

      return result;
    }

    public void SetPaused(bool value)
    {
      this.paused = value;
    }

    public bool IsPaused()
    {
      bool value = this.paused;

      return value;
    }

    public void SetSuspended(bool value)
    {
      this.suspended = value;
    }

    public bool IsSuspended()
    {
      bool value = this.suspended;

      return value;
    }

    /// <summary>
    /// Switches the socket to blocking mode and routes further socket reads through filterBuffer to
    /// the filter. If a read into the ring is already outstanding (hasPendingData false), its bytes
    /// are passed to the filter when it completes. Otherwise a new read into filterBuffer is
    /// started here.
    /// </summary>
    internal void BeginFilter(IStreamFilter filter)
    {
      this.activeSocket.Blocking = true;
      this.filterBuffer = new byte[20480];
      this.usePendingBuffer = !this.hasPendingData;
      this.filterComplete = false;
      this.dataFilter = filter;
      this.dataFilter.xv(this);
      if (this.hasPendingData)
      {
        this.processing = false;
        this.StartReceive();
      }
    }

    /// <summary>
    /// Posts at most one socket read at a time, gated by hasPendingData, into the free contiguous
    /// space of the ring or into filterBuffer while a filter is active. A full ring posts nothing;
    /// ProcessPendingData calls this again after freeing space.
    /// </summary>
    internal void StartReceive()
    {
      int count;
      byte[] buffer;
      int offset, received;

      if (!this.hasPendingData) {
        return;
      }
      count = this.GetFreeSpace();
      if (count > 0)
      {
        this.hasPendingData = false;
        buffer = this.receiveBuffer;
        offset = this.writePosition;
        if (this.dataFilter != null)
        {
          // When dataFilter.xi() returns true, the bytes come from dataFilter.Gc straight into the
          // ring, and processing is rescheduled with no socket read.
          if (this.dataFilter.xi())
          {
            received = this.dataFilter.Gc(buffer, offset, count);
            this.host.d(1, buffer, offset, received);
            this.writePosition = this.WrapIndex(this.writePosition, received);
            this.hasPendingData = true;
            this.ScheduleProcess();
            return;
          }

          buffer = this.filterBuffer;
          offset = 0;
          count = this.filterBuffer.Length;
        }
        try
        {
          // The socket is passed as the async state, so OnReceiveCompleted can drop completions
          // from a socket that has since been replaced.
          this.activeSocket.BeginReceive(buffer, offset, count, SocketFlags.None, this.receiveCallback, this.activeSocket);
        }
        catch (Exception ex)
        {
          this.OnReceiveError(new ConnectionException(ex));
          try
          {
            this.Disconnect(false, false);
          }
          catch
          {
          }
        }
      }
    }

    /// <summary>
    /// Completes a socket read under the lock. A failed read counts as zero bytes, so
    /// HandleReceived treats it as a close. The error is kept in lastError unless ignoreErrors is
    /// on, the socket error code is 0x2744, 0x2745 or 0x2746, and no send is in progress.
    /// </summary>
    internal void OnReceiveCompleted(IAsyncResult result)
    {
      int received;
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        if (result.AsyncState != this.activeSocket) {
          return;
        }

        received = 0;
        try
        {
          received = this.activeSocket.EndReceive(result);
        }
        catch (Exception ex)
        {
          if (this.ignoreErrors)
          {
            if (ex is SocketException)
            {
              switch (((SocketException)ex).ErrorCode)
              {
              case 0x2744:
              case 0x2745:
              case 0x2746:
                {
                  if (!this.sending) {
                    ex = null;
                  }
                  break;
                }
              }
            }
          }

          if (ex != null) {
            this.lastError = new ConnectionException(ex);
          }
        }
        this.HandleReceived(received);
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }
    }

    /// <summary>
    /// A positive count appends bytes to the ring, or feeds them to the filter, and allows the next
    /// read. A count of zero sets state 2. Either way ScheduleProcess runs, which delivers what
    /// remains and closes when a closed connection's buffer is empty.
    /// </summary>
    private void HandleReceived(int count)
    {
      try
      {
        if (count > 0)
        {
          if (this.dataFilter != null)
          {
            if (this.usePendingBuffer)
            {
              this.dataFilter.Gu(this.receiveBuffer, this.writePosition, count);
              this.usePendingBuffer = false;
            }
            else {
              this.dataFilter.Gu(this.filterBuffer, 0, count);
            }
            // Filtered bytes are not added to the ring here; count 0 makes the steps below write
            // nothing.
            count = 0;
          }

          // Set by MarkFilterComplete. Bytes read into filterBuffer after the filter was cleared
          // are moved into the ring; they are written at writePosition as one block.
          if (this.filterComplete)
          {
            if (this.filterBuffer != null) {
              Array.Copy(this.filterBuffer, 0, this.receiveBuffer, this.writePosition, count);
            }
            else {
              count = 0;
            }
            this.filterComplete = false;
            this.dataFilter = null;
            this.filterBuffer = null;
          }
          if (this.dataFilter == null) {
            this.host.d(1, this.receiveBuffer, this.writePosition, count);
          }
          this.writePosition = this.WrapIndex(this.writePosition, count);
          this.hasPendingData = true;
        }
        else {
          this.state = 2;
        }
        this.ScheduleProcess();
      }
      catch
      {
      }
    }

    /// <summary>
    /// Lets an active filter finish only while the connection is live (state 1), then drops all
    /// filter state so the next connection starts unfiltered, and shuts the socket down.
    /// </summary>
    private void CloseConnection()
    {
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        if (this.dataFilter != null)
        {
          if (this.state != 0 && this.state != 2) {
            this.dataFilter.xv();
          }
          this.dataFilter = null;
          this.filterBuffer = null;
          this.filterComplete = this.usePendingBuffer = false;
        }
        this.ShutdownSocket();
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }
    }

    /// <summary>
    /// Waits for a pending connect before shutting down receiving and for a running send before
    /// shutting down sending, then closes the socket. A socket that is already disposed is ignored,
    /// and other errors go to OnReceiveError without stopping the teardown. The ring and state are
    /// reset even when there is no socket.
    /// </summary>
    private void ShutdownSocket()
    {
      this.hasPendingData = false;

      if (this.activeSocket != null)
      {
        while (this.connecting) {
          this.host.oo();
        }
        try
        {
          this.activeSocket.Shutdown(SocketShutdown.Receive);
        }
        catch (ObjectDisposedException)
        {
        }
        catch (Exception ex)
        {
          this.OnReceiveError(new ConnectionException(ex));
        }

        while (this.sending) {
          this.host.oo();
        }
        try
        {
          this.activeSocket.Shutdown(SocketShutdown.Send);
        }
        catch (ObjectDisposedException)
        {
        }
        catch (Exception ex)
        {
          this.OnReceiveError(new ConnectionException(ex));
        }

        try
        {
          this.activeSocket.Close();
        }
        catch (ObjectDisposedException)
        {
        }
        catch (Exception ex)
        {
          this.OnReceiveError(new ConnectionException(ex));
        }
        this.activeSocket = null;
      }
      this.readStart = this.readPosition = this.writePosition = 0;
      this.state = 0;
    }

    internal int GetBytesSent()
    {
      int value = this.bytesSent;

      return value;
    }

    /// <summary>
    /// Throws NullReferenceException for a null array, since data.Length is read before any check.
    /// </summary>
    internal void SendAll(byte[] data)
    {
      this.SendBytes(data, 0, data.Length);
    }

    /// <summary>
    /// Fails fast when not connected, then sends with the waiting behaviour given by the blocking
    /// setting and mode 1, which raises no OnDataSent.
    /// </summary>
    internal void SendBytes(byte[] data, int offset, int count)
    {
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        if (this.activeSocket == null) {
          throw new ConnectionException(0x45D, "Action impossible while not connected.");
        }
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }
      this.SendInternal(data, offset, count, 1, this.blocking);
    }

    internal void SendPart(byte[] data, int offset, int count, int mode)
    {
      this.SendInternal(data, offset, count, mode, true);
    }

    /// <summary>
    /// Takes the send gate, reports the outgoing bytes to host.d with 0, and passes them to the
    /// filter if one is active, otherwise sends them on the socket. A second sender arriving while
    /// the gate is held gets "Operation would block." (135) instead of interleaving.
    /// </summary>
    internal void SendInternal(byte[] data, int offset, int count, int mode, bool waitForSend)
    {
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      bool ready;
      try
      {
        ready = this.canSend;
        if (!ready) {
          throw new ConnectionException(135, "Operation would block.");
        }
        this.canSend = false;
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }

      this.host.d(0, data, offset, count);
      if (this.dataFilter != null) {
        this.dataFilter.Z(data, offset, count, mode);
      }
      else {
        this.SendData(data, offset, count, mode, waitForSend);
      }
    }

    /// <summary>
    /// Thread-pool helper queued by SendData after a send that returned error code 0x2733. It polls
    /// for writability while the lock is held and opens the send gate when the socket is writable.
    /// For a non-waiting sender it raises OnWritable so the caller can retry. It quits if the
    /// socket is closed or replaced.
    /// </summary>
    private void WaitWritable(object value)
    {
      TcpConnection2.AsyncSendState sendState = (TcpConnection2.AsyncSendState)value;
      object owner = sendState.Owner;
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        while (!this.canSend)
        {
          if (this.activeSocket == null || owner != this.activeSocket) {
            return;
          }
          try
          {
            // The Poll timeout is 1000 microseconds, so each pass checks for writability for at
            // most 1 ms.
            this.canSend = this.activeSocket.Poll(1000, SelectMode.SelectWrite);
            LockHelper.e(base.O, 10);
            if (!sendState.IsBlocking) {
              this.host.uJ(1);
            }
          }
          catch
          {
          }
        }

        if (owner != this.activeSocket) {
          return;
        }
        this.canSend = true;
        if (!sendState.IsBlocking) {
          this.OnWritable();
        }
        LockHelper.V(base.O);
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }
    }

    /// <summary>
    /// Pushes every stored option onto a newly connected socket. When the socket refuses a setting,
    /// the field is refreshed from the socket's actual value, so the getters report what is really
    /// in effect.
    /// </summary>
    internal void ApplySocketOptions()
    {
      this.activeSocket.Blocking = this.blocking;

      try
      {
        this.activeSocket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, (this.debug ? 1 : 0));
      }
      catch
      {
        try
        {
          this.debug = (int)this.activeSocket.GetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug) == 1;
        }
        catch
        {
        }
      }

      try
      {
        this.activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, (this.keepAlive ? 1 : 0));
      }
      catch
      {
        try
        {
          this.keepAlive = (int)this.activeSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive) == 1;
        }
        catch
        {
        }
      }

      try
      {
        if (this.receiveBufferSize > 0x800 && (this.receiveBufferSize != 65536 || PlatformInfo.o() < 6)) {
          this.activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, this.receiveBufferSize);
        }
      }
      catch
      {
        try
        {
          this.receiveBufferSize = (int)this.activeSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer);
        }
        catch
        {
        }
      }

      try
      {
        if (this.sendBufferSize > 0x800 && (this.sendBufferSize != 65536 || PlatformInfo.o() < 6)) {
          this.activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, this.sendBufferSize);
        }
      }
      catch
      {
        try
        {
          this.sendBufferSize = (int)this.activeSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer);
        }
        catch
        {
        }
      }
      LingerOption option = null;

      try
      {
        option = new LingerOption(this.linger, 0);
        this.activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, option);
      }
      catch
      {
        try
        {
          option = (LingerOption)this.activeSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger);
          this.linger = option.Enabled;
        }
        catch
        {
        }
      }
    }

    /// <summary>
    /// For a blocking connect, it calls LockHelper.V before the callbacks. OnDisconnected is raised
    /// with a null error to mean success. OnWritable follows only if that handler left the socket
    /// open.
    /// </summary>
    internal void OnConnected()
    {
      if (this.connectMode == 0) {
        LockHelper.V(base.O);
      }
      this.host.X(0);
      this.OnDisconnected(null);
      if (this.activeSocket != null) {
        this.OnWritable();
      }
    }

    /// <summary>
    /// For a blocking connect, it keeps the first error in the host's q field without overwriting
    /// an earlier one, and then raises OnDisconnected with the error.
    /// </summary>
    internal void OnConnectFailed(ConnectionException error)
    {
      if (this.connectMode == 0)
      {
        if (((ConnectionContext)this.host).q == null) {
          ((ConnectionContext)this.host).q = error;
        }
      }
      this.OnDisconnected(error);

      LockHelper.V(base.O);
    }

    public virtual void OnDisconnected(ConnectionException error) {}
    public virtual void OnFailed(ConnectionException error) {}
    public virtual void OnDataReceived(byte[] data, bool complete) {}
    public virtual void OnReceiveError(ConnectionException error) {}
    public virtual void OnWritable() {}
    public virtual void OnDataSent(int count, byte[] data) {}

    /// <summary>
    /// Sends until count bytes are out, or after the first Send when waitForSend is false, and adds
    /// each sent amount to bytesSent. Before each Send it waits for writability and aborts on a
    /// stored error or a replaced socket. On success it reopens the send gate.
    /// </summary>
    public void SendData(byte[] data, int offset, int count, int mode, bool waitForSend)
    {
      this.bytesSent = 0;
      try
      {
        this.sending = true;
        Socket socket = this.activeSocket;
        while (count > 0)
        {
          int sent;
          byte[] part;
          ConnectionException error;
          TcpConnection2.AsyncSendState sendState;
          object syncRoot;

          Monitor.Enter(syncRoot = base.O);
          try
          {
            while (this.lastError == null && waitForSend && this.activeSocket != null && socket == this.activeSocket)
            {
              // Poll waits up to 1 ms per pass; host.oo() runs between passes until the socket is
              // writable, an error is stored, or the socket changes.
              if (this.activeSocket.Poll(1000, SelectMode.SelectWrite)) {
                break;
              }
              this.host.oo();
            }
            if (this.lastError != null) {
              throw this.lastError;
            }
            if (socket != this.activeSocket || this.activeSocket == null) {
              throw new ConnectionException(0x45D, "Action impossible while not connected.");
            }
          }
          finally
          {
            Monitor.Exit(syncRoot);
          }

          try
          {
            sent = this.activeSocket.Send(data, offset, count, SocketFlags.None);
            this.host.X(sent);
            // Mode 1 (from SendBytes) skips OnDataSent. Other modes report each partial send,
            // passing a copy of the sent part when fewer bytes than data.Length went out.
            if (mode != 1)
            {
              if (sent < data.Length) {
                part = ByteArrayHelper.k(data, offset, sent);
              }
              else {
                part = data;
              }
              this.OnDataSent(sent, part);
            }
            this.bytesSent += sent;
            offset += sent;
            count -= sent;
            if (!waitForSend) {
              break;
            }
          }
          catch (Exception ex)
          {
            // Any error other than socket code 0x2733 ends the connection: the socket is shut
            // down, OnFailed is raised and the error is rethrown to the caller.
            if (!(ex is SocketException) || ((SocketException)ex).ErrorCode != 0x2733)
            {
              error = new ConnectionException(ex);

              Monitor.Enter(syncRoot = base.O);
              try
              {
                this.sending = false;
                if (this.activeSocket != null && this.activeSocket.Connected)
                {
                  this.ShutdownSocket();
                  this.OnFailed(error);
                }
              }
              finally
              {
                Monitor.Exit(syncRoot);
              }
              throw error;
            }

            Monitor.Enter(syncRoot = base.O);
            try
            {
              // For code 0x2733, WaitWritable is queued to reopen the gate. A non-waiting caller
              // gets error 135 at once; a waiting caller loops on host.oo() until canSend is set
              // and then takes the gate again.
              sendState = new TcpConnection2.AsyncSendState(this.activeSocket, waitForSend);
              ThreadPool.QueueUserWorkItem(this.writableCallback, sendState);
              if (!waitForSend) {
                throw new ConnectionException(135, "Operation would block.");
              }

              while (!this.canSend)
              {
                try
                {
                  this.host.oo();
                }
                catch (Exception waitError)
                {
                  // If waiting is interrupted by an exception, the work item is switched to
                  // non-blocking, so WaitWritable later raises OnWritable instead of leaving the
                  // gate for a caller that is gone.
                  sendState.IsBlocking = false;
                  throw waitError;
                }
              }
              this.canSend = false;
            }
            finally
            {
              Monitor.Exit(syncRoot);
            }
          }
        }
        this.canSend = true;
      }
      finally
      {
        this.sending = false;
      }
    }

    /// <summary>
    /// Appends bytes to the ring as if they had arrived from the socket, limited to the contiguous
    /// free space, and triggers delivery. It returns how many were taken: with 10 free bytes and
    /// count 30 it writes 10 and the caller must offer the remaining 20 again.
    /// </summary>
    public int WriteBuffered(byte[] data, int offset, int count)
    {
      int written = Math.Min(count, this.GetFreeSpace());
      Array.Copy(data, offset, this.receiveBuffer, this.writePosition, written);
      this.host.d(1, data, offset, written);
      this.writePosition = this.WrapIndex(this.writePosition, written);
      this.ScheduleProcess();
      int result = written;

      return result;
    }

    /// <summary>
    /// After the send, bytesSent is replaced with the caller's count, so NotifySent reports that
    /// number instead of the raw bytes written.
    /// </summary>
    public void SendWithCount(byte[] data, int offset, int count, int mode, int reportedCount)
    {
      this.SendData(data, offset, count, mode, true);
      this.bytesSent = reportedCount;
    }

    public void NotifySent(byte[] data)
    {
      this.OnDataSent(this.bytesSent, data);
    }

    public void OnSocketError(ConnectionException error) {}
    public void OnFinished() {}

    /// <summary>
    /// Clears the filter under the lock and sets filterComplete, so HandleReceived finishes the
    /// teardown on the next read. With closed true and the connection paused, state becomes 2, so
    /// ProcessPendingData closes the connection once its buffer is empty.
    /// </summary>
    public void MarkFilterComplete(bool closed)
    {
      object syncRoot;

      Monitor.Enter(syncRoot = base.O);
      try
      {
        this.filterComplete = true;
        this.usePendingBuffer = false;
        this.dataFilter = null;
        LockHelper.V(base.O);
      }
      finally
      {
        Monitor.Exit(syncRoot);
      }

      if (closed && this.paused) {
        this.state = 2;
      }
    }

    public void PollHost()
    {
      this.host.oo();
    }

    /// <summary>
    /// Work item for WaitWritable: Owner is the socket the send used, so a replaced socket is
    /// ignored, and IsBlocking says whether a thread is waiting or OnWritable must be raised
    /// instead.
    /// </summary>
    private sealed class AsyncSendState
    {
      public object
        Owner = null;
      public bool
        IsBlocking = false;

      public AsyncSendState(object owner, bool isBlocking)
      {
        this.Owner = owner;
        this.IsBlocking = isBlocking;
      }
    }
  }
}
