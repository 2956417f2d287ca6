/*
 * Runs one TCP connection. Host names are resolved and the connect is made on thread-pool workers.
 * Incoming bytes land in a 65537-byte ring buffer through at most one outstanding BeginReceive,
 * and DispatchReceive cuts them into CR/LF lines, delimiter-ended records or fixed-size chunks for
 * OnDataReceived. Sends pass through SendInternal and SendData, which poll the socket for
 * writability and hand over to a PollWritable worker when a send cannot proceed. A
 * DataStreamHandler bound by BindHandler can take over both directions. Shared state is guarded by
 * the lock bzw, and waits on the calling thread loop on connectionHost.PX().
 */
using System;
using System.Threading;
using System.Net;
using System.Net.Sockets;

namespace App.Session {
  /// <summary>
  /// The virtual On* members do nothing here; they are the points where a subclass observes
  /// connect, close, data, error, writability and sent events.
  /// </summary>
  internal class AsyncTcpClient : SocketBase, IConnectionSink {
    /// <summary>
    /// Used as the default receive chunk size, and as the threshold at or below which a requested
    /// kernel buffer size is stored but never applied to the socket.
    /// </summary>
    private const int DEFAULT_BUFFER_SIZE = 2048;
    /// <summary>
    /// 0 when the connecting caller waits for IsConnected, 1 when it returns at once.
    /// ConfirmConnected calls SyncSignal.L, and HandleConnectError records the error in
    /// connectionHost.bzv, only in mode 0.
    /// </summary>
    private int connectMode;
    internal bool IsActive = false;
    protected internal Socket ActiveSocket = null;
    private Socket pendingSocket = null;
    /// <summary>
    /// Identity token for the current resolve request. ResolveRemoteHost ignores any call whose
    /// token no longer matches, so a late DNS result cannot overwrite a newer setting.
    /// </summary>
    private object remoteResolveToken = null;
    private System.Net.IPAddress remoteAddress = null;
    private string remoteHost = "";
    private int remotePort = 0;
    private object localResolveToken = null;
    private System.Net.IPAddress localAddress = null;
    private bool useIPv6 = false;
    private string localHost = "";
    private int localPort = 0;
    private int receiveBufferSize = 65536;
    private int sendBufferSize = 65536;
    private bool noDelay = false;
    private bool delimitedReceive = false;
    /// <summary>
    /// Record terminator for ExtractDelimited. An empty array turns delimiter splitting off and
    /// lets ReadAvailableChunk hand over whatever is buffered.
    /// </summary>
    private byte[] delimiter = CryptoProviderOptions.u;
    /// <summary>
    /// The effective chunk limit is receiveChunkSize, lowered to chunkLimit whenever chunkLimit is
    /// positive. For example, 2048 and 512 give 512, while 2048 and 0 give 2048.
    /// </summary>
    private int receiveChunkSize = DEFAULT_BUFFER_SIZE;
    private int chunkLimit = 0;
    /// <summary>
    /// Byte value (10 or 13) of the terminator that ended the last line, or -1. DispatchReceive
    /// uses it to swallow the second half of a CR LF or LF CR pair, even when that byte arrives in
    /// a later receive.
    /// </summary>
    private int lastLineTerminator = -1;
    private bool autoReceive = true;
    private bool lingerEnabled = true;
    private bool debugEnabled = false;
    private bool keepAlive = false;
    private bool blocking = true;
    private byte[] buffer = null;
    /// <summary>
    /// Ring cursors: the bytes from readIndex up to writeIndex are unread, and scanIndex marks how
    /// far the extractors have searched, so a partial record is not rescanned from its start. Equal
    /// readIndex and writeIndex mean the ring is empty.
    /// </summary>
    private int readIndex = 0;
    private int scanIndex = 0;
    private int writeIndex = 0;
    /// <summary>
    /// Single-send gate. SendInternal clears it and refuses with error 135 while it is false;
    /// SendData sets it again after a completed send, and PollWritable sets it once the socket is
    /// writable.
    /// </summary>
    private bool readyToSend = false;
    /// <summary>
    /// True while SendData runs. ShutdownSocket waits for it before shutting the send side, and
    /// OnReceiveCompleted keeps reset errors while it is set.
    /// </summary>
    private bool sending = false;
    private int bytesSent = 0;
    /// <summary>
    /// Cleared when BeginReceiving posts a receive or ShutdownSocket runs, and set when a receive
    /// completes or a connection opens. BeginReceiving does nothing while it is false, which keeps
    /// at most one receive outstanding.
    /// </summary>
    internal bool dataAvailable = false;
    /// <summary>
    /// Reentrancy guard, set while DispatchReceive delivers data. A ProcessReceive call made from
    /// inside OnDataReceived therefore returns at once instead of nesting.
    /// </summary>
    private bool dispatching = false;
    /// <summary>
    /// True while ConnectWorker may be using ActiveSocket; ShutdownSocket waits until it clears
    /// before closing.
    /// </summary>
    private bool connecting = false;
    /// <summary>
    /// 0 means not connected and 1 means connected. 2 means end of stream was seen (a zero-byte
    /// receive, or FinishTransfer with graceful shutdown), though buffered data may still await
    /// delivery.
    /// </summary>
    private int connectionState = 0;
    private bool suppressResetErrors = true;
    /// <summary>
    /// Tells HandleReceived that the outstanding receive targets buffer at writeIndex rather than
    /// handlerBuffer.
    /// </summary>
    internal bool usingMainBuffer = false;
    /// <summary>
    /// Set by FinishTransfer. HandleReceived then moves any bytes that still arrived in
    /// handlerBuffer into the main ring and drops the handler state.
    /// </summary>
    private bool transferFinished = false;
    private DataStreamHandler handler = null;
    private byte[] handlerBuffer = null;
    private bool gracefulShutdown = false;
    private bool suspended = false;
    private AsyncCallback receiveCallback = null;
    private WaitCallback resolveRemoteCallback = null;
    private WaitCallback resolveLocalCallback = null;
    private WaitCallback pollCallback = null;
    private WaitCallback connectCallback = null;
    private IConnectionHost connectionHost = null;
    /// <summary>
    /// Error held for the next OnClosed or HandleConnectError call; SendData throws it when it is
    /// set.
    /// </summary>
    private ConnectionError pendingError = null;
    /// <summary>
    /// The buffer has one slot more than the 65536 bytes it can hold, because one slot always stays
    /// free to tell full from empty. Each callback delegate is built once and reused. A non-null
    /// socket is adopted at the first connect instead of creating a new one.
    /// </summary>
    internal AsyncTcpClient(IConnectionHost host, Socket socket, object owner) : base(owner) {
      connectionHost = host;
      pendingSocket = socket;
      buffer = new byte[65537];
      this.receiveCallback = new AsyncCallback(OnReceiveCompleted);
      this.resolveLocalCallback = new WaitCallback(this.ResolveLocalHost);
      this.resolveRemoteCallback = new WaitCallback(ResolveRemoteHost);
      this.pollCallback = new WaitCallback(PollWritable);
      this.connectCallback = new WaitCallback(ConnectWorker);
    }
    /// <summary>
    /// Closes the current connection, raising OnClosed if one was open. The given socket is then
    /// parked, so the next PrepareAndConnect adopts it instead of creating a socket.
    /// </summary>
    internal void ReplaceSocket(System.Net.Sockets.Socket socket) {
      Disconnect(false, false);
      this.ActiveSocket = null;
      this.pendingSocket = socket;
    }
    internal System.Net.Sockets.Socket GetActiveSocket() {
      System.Net.Sockets.Socket socket = this.ActiveSocket;
      return socket;
    }
    internal DataStreamHandler GetActiveHandler() {
      DataStreamHandler activeHandler = this.handler;
      return activeHandler;
    }
    /// <summary>
    /// Null becomes empty, which clears the address. A literal IP address is parsed directly; any
    /// other name is resolved by ResolveRemoteHost on a worker, while this thread loops until an
    /// address, or an error in connectionHost.bzv, appears. On failure remoteAddress stays null, so
    /// a later connect fails with error 102.
    /// </summary>
    internal void SetRemoteHost(string value) {
      lock (bzw) {
        if (this.ActiveSocket != null) {
          throw new ConnectionError(101, "Cannot change the RemoteHost at this time. A connection is in progress.");
        }
        this.remoteHost = (value != null) ? value : "";
        this.remoteAddress = null;
        if (this.remoteHost.Length == 0) {
          return;
        }
        if (System.Net.IPAddress.TryParse(this.remoteHost, out this.remoteAddress)) {
          return;
        }
        this.remoteResolveToken = new object();
        try {
          this.connectionHost.Y();
          ThreadPool.QueueUserWorkItem(this.resolveRemoteCallback, this.remoteResolveToken);
          while (this.remoteAddress == null && this.connectionHost.bzv == null) {
            this.connectionHost.PX();
          }
        } finally {
          // This also runs when the loop throws, so a resolver that completes afterwards finds a
          // different token and leaves remoteAddress alone.
          this.remoteResolveToken = null;
        }
      }
    }
    internal void ResolveRemoteHost(object token) {
      lock (bzw) {
        if (token != this.remoteResolveToken) {
          return;
        }
        try {
          System.Net.IPHostEntry entry;
          entry = System.Net.Dns.GetHostEntry(this.remoteHost);
          this.remoteAddress = entry.AddressList[0];
          int index = 0;
          while (index < entry.AddressList.Length) {
            if (entry.AddressList[index].AddressFamily == (this.useIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork)) {
              this.remoteAddress = entry.AddressList[index];
              break;
            }
            index++;
          }
        } catch (Exception error) {
          this.connectionHost.bzv = new ConnectionError(error);
        }
        SyncSignal.L(bzw);
      }
    }
    internal void SetRemotePort(int value) {
      lock (bzw) {
        if (this.ActiveSocket == null) {
          this.remotePort = value;
        } else {
          string message = "Cannot change the RemotePort at this time. A connection is in progress.";
          throw new ConnectionError(100, message);
        }
      }
    }
    /// <summary>
    /// Prefers the address the live socket is bound to, then the configured LocalHost, then the
    /// machine name from Dns.GetHostName.
    /// </summary>
    internal string GetLocalHost() {
      lock (bzw) {
        if (this.ActiveSocket != null && this.ActiveSocket.LocalEndPoint != null) {
          try {
            return (this.ActiveSocket.LocalEndPoint as System.Net.IPEndPoint).Address.ToString();
          } catch (Exception error) {
            throw new ConnectionError(error);
          }
        } else if (this.localHost.Length > 0) {
          return this.localHost;
        } else {
          return System.Net.Dns.GetHostName();
        }
      }
    }
    internal void SetUseIPv6(bool value) {
      this.useIPv6 = value;
    }
    internal bool IsUsingIPv6() {
      bool value = this.useIPv6;
      return value;
    }
    internal bool IsResetErrorSuppressed() {
      bool value = this.suppressResetErrors;
      return value;
    }
    internal void SetResetErrorSuppressed(bool value) {
      this.suppressResetErrors = value;
    }
    internal bool IsNoDelay() {
      bool value = this.noDelay;
      return value;
    }
    internal void SetNoDelay(bool value) {
      this.noDelay = value;
    }
    /// <summary>
    /// Same flow as SetRemoteHost, with the result going to localAddress. If resolution fails,
    /// localAddress stays null and PrepareAndConnect later falls back to the any-address of the
    /// chosen family.
    /// </summary>
    internal void SetLocalHost(string value) {
      lock (bzw) {
        if (this.ActiveSocket != null) {
          string message = "Cannot change the LocalHost at this time. A connection is in progress.";
          throw new ConnectionError(1119, message);
        }
        if (value == null) {
          value = "";
        }
        this.localHost = value;
        this.localAddress = null;
        if (this.localHost.Length == 0) {
          return;
        }
        if (System.Net.IPAddress.TryParse(this.localHost, out this.localAddress)) {
          return;
        }
        this.localResolveToken = new object();
        try {
          this.connectionHost.Y();
          ThreadPool.QueueUserWorkItem(this.resolveLocalCallback, this.localResolveToken);
          while (this.localAddress == null && this.connectionHost.bzv == null) {
            this.connectionHost.PX();
          }
        } finally {
          this.localResolveToken = null;
        }
      }
    }
    /// <summary>
    /// Chooses the address the same way as ResolveRemoteHost, and additionally clears
    /// localResolveToken itself.
    /// </summary>
    internal void ResolveLocalHost(object token) {
      lock (bzw) {
        if (token != this.localResolveToken) {
          return;
        }
        try {
          System.Net.IPHostEntry entry;
          entry = System.Net.Dns.GetHostEntry(this.localHost);
          this.localAddress = entry.AddressList[0];
          int index = 0;
          while (index < entry.AddressList.Length) {
            if (entry.AddressList[index].AddressFamily == (this.useIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork)) {
              this.localAddress = entry.AddressList[index];
              break;
            }
            index++;
          }
        } catch (Exception error) {
          this.connectionHost.bzv = new ConnectionError(error);
        }
        this.localResolveToken = null;
        SyncSignal.L(bzw);
      }
    }
    /// <summary>
    /// Reports the port actually bound on a live socket, otherwise the configured value.
    /// </summary>
    internal int GetLocalPort() {
      lock (bzw) {
        if (this.ActiveSocket != null && this.ActiveSocket.LocalEndPoint != null) {
          try {
            return (this.ActiveSocket.LocalEndPoint as System.Net.IPEndPoint).Port;
          } catch (Exception error) {
            throw new ConnectionError(error);
          }
        } else {
          return this.localPort;
        }
      }
    }
    internal void SetLocalPort(int value) {
      lock (bzw) {
        if (this.ActiveSocket != null) {
          string message = "Cannot change the LocalPort at this time. A connection is in progress.";
          throw new ConnectionError(106, message);
        }
        this.localPort = value;
      }
    }
    /// <summary>
    /// Values of buffer.Length or more are clamped to 65536, the most unread bytes the ring can
    /// hold, so a full-size chunk can still complete. With autoReceive on, already buffered data is
    /// re-dispatched at once under the new size.
    /// </summary>
    protected internal void SetReceiveChunkSize(int value) {
      lock (bzw) {
        if (value >= this.buffer.Length) {
          value = this.buffer.Length - 1;
        }
        this.receiveChunkSize = value;
        if (this.autoReceive) {
          this.ProcessReceive();
        }
      }
    }
    /// <summary>
    /// On a live connection the value reaches the socket only when it exceeds 2048 and is not
    /// exactly 65536 with OsVersion.d() at least 6; failures are ignored. The value is stored
    /// either way, and ApplySocketOptions applies it under the same conditions at the next connect.
    /// </summary>
    protected internal void SetReceiveBufferSize(int value) {
      lock (bzw) {
        if (this.ActiveSocket != null && this.ActiveSocket.Connected) {
          try {
            if (value > DEFAULT_BUFFER_SIZE && !(value == 65536 && (int)OsVersion.d() >= 6)) {
              this.ActiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, value);
            }
          } catch {}
        }
        this.receiveBufferSize = value;
      }
    }
    protected internal int GetReceiveBufferSize() {
      lock (bzw) {
        return this.receiveBufferSize;
      }
    }
    /// <summary>
    /// Same rules as SetReceiveBufferSize, applied to the send side.
    /// </summary>
    protected internal void SetSendBufferSize(int value) {
      lock (bzw) {
        if (this.ActiveSocket != null && this.ActiveSocket.Connected) {
          try {
            if (value > DEFAULT_BUFFER_SIZE && !(value == 65536 && (int)OsVersion.d() >= 6)) {
              this.ActiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, value);
            }
          } catch {}
        }
        this.sendBufferSize = value;
      }
    }
    protected internal int GetSendBufferSize() {
      lock (bzw) {
        return this.sendBufferSize;
      }
    }
    /// <summary>
    /// Re-dispatches buffered data, so a change of mode also applies to bytes already received.
    /// </summary>
    internal void SetDelimitedReceive(bool value) {
      lock (bzw) {
        this.delimitedReceive = value;
        if (this.autoReceive) {
          this.ProcessReceive();
        }
      }
    }
    /// <summary>
    /// Buffered bytes are re-split with the new delimiter straight away when autoReceive is on.
    /// </summary>
    protected internal void SetDelimiter(byte[] value) {
      lock (bzw) {
        this.delimiter = value;
        if (this.autoReceive) {
          this.ProcessReceive();
        }
      }
    }
    /// <summary>
    /// Uses a LingerOption with a zero timeout, so an enabled linger gives the socket no time to
    /// drain on Close. The option is applied at once on a live connection and stored for
    /// ApplySocketOptions.
    /// </summary>
    internal void SetLingerEnabled(bool value) {
      lock (bzw) {
        if (this.ActiveSocket != null && this.ActiveSocket.Connected) {
          try {
            LingerOption option = new LingerOption(value, 0);
            this.ActiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, option);
          } catch {}
        }
        this.lingerEnabled = value;
      }
    }
    /// <summary>
    /// While connected, the cached flag is refreshed from the socket, so it reflects what the
    /// socket actually uses.
    /// </summary>
    internal bool IsLingerEnabled() {
      lock (bzw) {
        if (this.ActiveSocket != null && this.ActiveSocket.Connected) {
          try {
            System.Net.Sockets.LingerOption option = this.ActiveSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger) as System.Net.Sockets.LingerOption;
            this.lingerEnabled = option.Enabled;
          } catch {}
        }
        return this.lingerEnabled;
      }
    }
    internal void SetKeepAlive(bool value) {
      lock (bzw) {
        if (this.ActiveSocket != null && this.ActiveSocket.Connected) {
          try {
            this.ActiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, value ? 1 : 0);
          } catch {}
        }
        this.keepAlive = value;
      }
    }
    internal bool IsKeepAlive() {
      lock (bzw) {
        return this.keepAlive;
      }
    }
    internal void SetDebugEnabled(bool value) {
      lock (bzw) {
        if (this.ActiveSocket != null && this.ActiveSocket.Connected) {
          try {
            this.ActiveSocket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, value);
          } catch {}
        }
        this.debugEnabled = value;
      }
    }
    internal bool IsDebugEnabled() {
      lock (bzw) {
        return this.debugEnabled;
      }
    }
    /// <summary>
    /// Turning it on delivers data that piled up while it was off. While it is off, received bytes
    /// stay in the ring because DispatchReceive stops before delivering them.
    /// </summary>
    internal void SetAutoReceive(bool value) {
      lock (bzw) {
        this.autoReceive = value;
        if (value) {
          this.ProcessReceive();
        }
      }
    }
    internal bool IsConnected() {
      lock (bzw) {
        return this.connectionState == 1;
      }
    }
    /// <summary>
    /// With connect true this opens a connection rather than closing one. PrepareAndConnect queues
    /// ConnectWorker, and when waitForConnection is true the caller loops on connectionHost.PX()
    /// until connectionState is 1, failing with 1120 if a failed connect clears ActiveSocket first.
    /// Any ConnectionError closes the socket before being rethrown. With connect false, an open
    /// socket is closed and OnClosed raised with pendingError.
    /// </summary>
    internal void Disconnect(bool connect, bool waitForConnection) {
      if (connect) {
        this.connectMode = waitForConnection ? 0 : 1;
        // Cleared so no send can start before CompleteConnect sets it again.
        this.readyToSend = false;
        try {
          this.PrepareAndConnect();
          if (this.connectMode == 0) {
            while (!IsConnected()) {
              if (this.ActiveSocket == null) {
                throw new ConnectionError(1120, "Connection dropped by remote host.");
              }
              this.connectionHost.PX();
            }
          }
        } catch (ConnectionError error) {
          this.CloseConnection();
          throw error;
        }
      } else if (this.ActiveSocket != null) {
        this.CloseConnection();
        this.OnClosed(pendingError);
      }
    }
    /// <summary>
    /// Resets the ring and the state for a fresh connection, and requires a resolved remoteAddress
    /// (error 102 otherwise, for example after an empty or unresolvable RemoteHost). The parked
    /// pendingSocket is used when present, else a new TCP socket of the remote family. That socket
    /// is also the work item's token, so ConnectWorker can tell whether it is still current.
    /// </summary>
    internal void PrepareAndConnect() {
      this.connectionHost.bzv = null;
      this.scanIndex = 0;
      this.readIndex = this.scanIndex;
      this.writeIndex = this.readIndex;
      this.connectionState = 0;
      if (this.remoteAddress == null) {
        throw new ConnectionError(102, "The RemoteHost address is invalid.");
      }
      if (this.localAddress == null) {
        this.localAddress = this.useIPv6 ? System.Net.IPAddress.IPv6Any : System.Net.IPAddress.Any;
      }
      if (this.pendingSocket != null) {
        this.ActiveSocket = this.pendingSocket;
        this.pendingSocket = null;
      } else {
        this.ActiveSocket = new Socket(this.remoteAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
      }
      ThreadPool.QueueUserWorkItem(this.connectCallback, this.ActiveSocket);
    }
    /// <summary>
    /// Applied to the socket only while connected; otherwise it is stored and set by
    /// ApplySocketOptions once a connection is made.
    /// </summary>
    internal void SetBlocking(bool value) {
      lock (bzw) {
        if (this.IsConnected()) {
          this.ActiveSocket.Blocking = value;
        }
        this.blocking = value;
      }
    }
    internal bool IsBlocking() {
      lock (bzw) {
        if (this.ActiveSocket != null) {
          return this.ActiveSocket.Blocking;
        } else {
          return this.blocking;
        }
      }
    }
    /// <summary>
    /// Runs on the thread pool. The connecting flag makes ShutdownSocket wait until this worker is
    /// done with the socket. An already connected socket skips Connect. A failed Connect is kept as
    /// pendingError with code 700 and reported through CompleteConnect. Exceptions escaping here
    /// are swallowed.
    /// </summary>
    internal void ConnectWorker(object socket) {
      lock (bzw) {
        if (socket != this.ActiveSocket) {
          return;
        }
        this.connecting = true;
      }
      try {
        if (!this.ActiveSocket.Connected) {
          if (this.pendingError == null) {
            try {
              this.ActiveSocket.Connect(new System.Net.IPEndPoint(this.remoteAddress, this.remotePort));
            } catch (Exception error) {
              this.pendingError = new ConnectionError(error, 700, "Connection failed: " + error.Message);
            }
          }
        }
        this.CompleteConnect(this.ActiveSocket);
      } catch {}
    }
    /// <summary>
    /// On success, options are applied, sends are unblocked and the connect callbacks run before
    /// ProcessReceive posts the first receive. If a callback replaced the socket, the method
    /// returns early, skipping both ProcessReceive and SyncSignal.L. On failure, the socket is
    /// closed and pendingError goes to HandleConnectError, then it is cleared.
    /// </summary>
    private void CompleteConnect(object socket) {
      lock (bzw) {
        try {
          this.connecting = false;
          if (this.ActiveSocket != null && this.ActiveSocket.Connected) {
            this.ApplySocketOptions();
            this.connectionState = 1;

            this.readyToSend = this.dataAvailable = true;

            this.ConfirmConnected();

            if (socket != this.ActiveSocket) {
              return;
            }
            this.ProcessReceive();
          } else {
            this.CloseConnection();
            this.HandleConnectError(pendingError);
            this.pendingError = null;
          }
          SyncSignal.L(bzw);
        } catch {
        }
      }
    }
    /// <summary>
    /// Moves index by step around the ring and returns the new index only if at least required
    /// unread bytes lie from there to writeIndex, else -1. For example, index 5, step 1, required 1
    /// returns 6 when writeIndex is 7, and -1 when it is 6. With required 0 it always returns the
    /// moved index.
    /// </summary>
    private int AdvanceIfAvailable(int index, int step, int required) {
      int next = this.WrapIndex(index, step);
      int result = WrapIndex(this.writeIndex, -next) >= required ? next : -1;
      return result;
    }
    /// <summary>
    /// Copies count bytes from readIndex into target, splitting the copy when the data wraps past
    /// the end of buffer. For example, readIndex 65530 with count 10 copies 7 bytes from the tail,
    /// then 3 from index 0. count must not exceed the unread byte count.
    /// </summary>
    internal void CopyReceivedData(byte[] target, int count) {
      if (this.writeIndex > this.readIndex) {
        System.Array.Copy(this.buffer, this.readIndex, target, 0, count);
      } else if (this.readIndex + count <= this.buffer.Length) {
        System.Array.Copy(this.buffer, this.readIndex, target, 0, count);
      } else {
        System.Array.Copy(this.buffer, this.readIndex, target, 0, this.buffer.Length - this.readIndex);
        int remaining = count - (this.buffer.Length - this.readIndex);
        System.Array.Copy(this.buffer, 0, target, this.buffer.Length - this.readIndex, remaining);
      }
    }
    /// <summary>
    /// Adds offset with a single wrap, so offsets must lie within plus or minus buffer.Length.
    /// WrapIndex(65530, 10) gives 3. WrapIndex(writeIndex, -readIndex) gives the unread count:
    /// write 3 and read 65530 give 10.
    /// </summary>
    internal int WrapIndex(int index, int offset) {
      int position = index + offset;
      int result;
      if (position < 0) {
        position += this.buffer.Length;
      } else if (position >= this.buffer.Length) {
        position -= this.buffer.Length;
      }
      result = position;
      return result;
    }
    /// <summary>
    /// Searches from scanIndex for pattern, needing pattern.Length bytes at each candidate
    /// position. A match returns the bytes before the pattern, leaves scanIndex just past it and
    /// sets found. Reaching the chunk limit first returns exactly that many bytes with found false.
    /// Otherwise the result is null, and scanIndex rests at the last tried position for the next
    /// call.
    /// </summary>
    private byte[] ExtractDelimited(byte[] pattern, ref bool found) {
      int next = this.scanIndex;
      int step = 0;
      int patternLength = pattern.Length;
      byte[] result = null;
      int limit = this.receiveChunkSize;
      if (this.chunkLimit > 0) {
        limit = System.Math.Min(this.chunkLimit, limit);
      }
      while ((next = this.AdvanceIfAvailable(this.scanIndex, step, patternLength)) != -1) {
        this.scanIndex = next;
        if (limit <= 0 || this.WrapIndex(this.scanIndex, -this.readIndex) != limit) {
          int position = this.scanIndex;
          int matched = 0;
          while (matched < patternLength && this.buffer[position] == pattern[matched]) {
            position = this.WrapIndex(position, 1);
            matched++;
          }
          if (matched == patternLength) {
            // For example, with pattern CR LF, readIndex 0 and the bytes "hi" CR LF, the match
            // starts at 2, position ends at 4, and length is 4 - 0 - 2 = 2.
            int length = this.WrapIndex(position, -this.readIndex) - patternLength;
            result = new byte[length];
            this.CopyReceivedData(result, length);
            this.scanIndex = position;
            found = true;
            break;
          }
          step = 1;
        } else {
          result = new byte[limit];
          this.CopyReceivedData(result, limit);
          break;
        }
      }
      byte[] extracted = result;
      return extracted;
    }
    /// <summary>
    /// Either CR or LF ends a line. For example, with readIndex 0 and "ab" CR LF, the CR at 2 moves
    /// scanIndex to 3 and length is 3 - 0 - 1 = 2; 13 is remembered so DispatchReceive can skip the
    /// following LF. Without a terminator, it returns null.
    /// </summary>
    private byte[] ExtractLine() {
      int next = this.scanIndex;
      int step = 0;
      byte[] line = null;
      while ((next = this.AdvanceIfAvailable(this.scanIndex, step, 1)) != -1) {
        this.scanIndex = next;
        int value = this.buffer[this.scanIndex];
        if (value == 10 || value == 13) {
          this.scanIndex = this.WrapIndex(this.scanIndex, 1);
          int length = this.WrapIndex(this.scanIndex, -this.readIndex) - 1;
          line = new byte[length];
          this.CopyReceivedData(line, length);
          this.lastLineTerminator = value;
          break;
        }
        step = 1;
      }
      byte[] extracted = line;
      return extracted;
    }
    /// <summary>
    /// Tried after the line and delimiter extractors find nothing. It returns exactly the limit
    /// once that many bytes are unread; with an empty delimiter it returns everything unread;
    /// otherwise it returns null. For example, a limit of 2048 and 5000 unread bytes with no
    /// delimiter give 2048, 2048, then 904.
    /// </summary>
    internal byte[] ReadAvailableChunk() {
      byte[] chunk;
      int limit = this.receiveChunkSize;
      if (this.chunkLimit > 0) {
        limit = Math.Min(this.chunkLimit, limit);
      }
      if (this.WrapIndex(this.writeIndex, -this.readIndex) >= limit) {
        chunk = new byte[limit];
        this.CopyReceivedData(chunk, limit);
        this.scanIndex = WrapIndex(this.readIndex, limit);
        return chunk;
      }
      if (this.delimiter.Length == 0) {
        int length = this.WrapIndex(this.writeIndex, -this.readIndex);
        chunk = new byte[length];
        this.CopyReceivedData(chunk, length);
        this.scanIndex = this.writeIndex;
        return chunk;
      }
      return null;
    }
    /// <summary>
    /// Called after any change to the ring or the receive settings. It dispatches buffered data
    /// and, while connected, posts the next receive.
    /// </summary>
    internal void ProcessReceive() {
      this.DispatchReceive(true);
    }
    /// <summary>
    /// Delivers complete units until none is left, a callback changes the socket, or autoReceive is
    /// off. A nested call, or a call from a thread other than connectionHost.cab when that is set,
    /// only calls SyncSignal.L(bzw) and returns. Afterwards, at end of stream with nothing unread,
    /// the connection is closed.
    /// </summary>
    internal void DispatchReceive(bool fromReceive) {
      if (fromReceive && this.connectionState == 0) {
        return;
      }
      if (this.dispatching || (this.connectionHost.cab != null && System.Threading.Thread.CurrentThread != this.connectionHost.cab)) {
        SyncSignal.L(bzw);
        return;
      }
      this.dispatching = true;
      try {
        Socket socket = this.ActiveSocket;
        byte[] data;
        // Stops once a callback has closed or replaced the socket, since ShutdownSocket has reset
        // the ring by then.
        while (socket == this.ActiveSocket) {
          if (this.lastLineTerminator != -1) {
            // If the byte after the terminator has not arrived yet, the loop stops and keeps
            // lastLineTerminator for a later pass.
            if (this.scanIndex == this.writeIndex) {
              break;
            }
            // 13 + 10 = 23, so a CR followed by LF, or an LF followed by CR, counts as one
            // terminator and its second byte is skipped. CR CR or LF LF do not sum to 23 and end
            // two lines.
            if (this.lastLineTerminator + this.buffer[this.scanIndex] == 23) {
              this.readIndex = this.scanIndex = this.AdvanceIfAvailable(this.scanIndex, 1, 0);
            }
            this.lastLineTerminator = -1;
          }
          if (!this.autoReceive) {
            break;
          }
          if (this.readIndex != this.writeIndex) {
            // Line splitting is tried first, then the delimiter, then plain chunks. Each delivery
            // moves readIndex to scanIndex before the callback, which frees the consumed bytes.
            if (this.delimitedReceive) {
              data = ExtractLine();
              if (data != null) {
                this.readIndex = this.scanIndex;
                this.connectionHost.j(data.Length);
                this.OnDataReceived(data, true);
                continue;
              }
            }
            if (this.delimiter.Length != 0) {
              bool found = false;
              data = ExtractDelimited(delimiter, ref found);
              if (data != null) {
                this.readIndex = this.scanIndex;
                this.connectionHost.j(data.Length);
                this.OnDataReceived(data, found);
                continue;
              }
            }
            data = ReadAvailableChunk();
            if (data != null) {
              this.readIndex = this.scanIndex;
              this.connectionHost.j(data.Length);
              this.OnDataReceived(data, false);
              continue;
            }
          }
          // At end of stream, any partial record left is dropped so the close below can happen.
          if (fromReceive && this.connectionState == 2) {
            this.readIndex = this.scanIndex = this.writeIndex;
          }
          break;
        }
      } finally {
        this.dispatching = false;
      }
      
      if (fromReceive && this.connectionState == 2 && this.readIndex == this.writeIndex) {
        this.CloseConnection();
        this.OnClosed(this.pendingError);
        this.pendingError = null;
      }
      // The next receive is posted only after delivery, so a full ring stops receiving until its
      // data is consumed.
      if (fromReceive && this.connectionState == 1) {
        this.BeginReceiving();
      }
    }
    /// <summary>
    /// Returns the contiguous free run at writeIndex rather than the total, because a receive
    /// writes into one block. One slot stays free so writeIndex never lands on readIndex. For
    /// example: read 0, write 0 gives 65536; read 10, write 65000 gives 537; read 100, write 50
    /// gives 49.
    /// </summary>
    internal int GetFreeSpace() {
      int space, result;
      if (this.writeIndex >= this.readIndex) {
        space = this.buffer.Length - this.writeIndex;
        if (this.readIndex == 0) {
          space--;
        }
      } else {
        space = this.readIndex - this.writeIndex - 1;
      }
      result = space; return result;
    }
    public void SetGracefulShutdown(bool value) {
      this.gracefulShutdown = value;
    }
    public bool IsGracefulShutdown() {
      bool value = this.gracefulShutdown;
      return value;
    }
    public void SetSuspended(bool value) {
      this.suspended = value;
    }
    public bool IsSuspended() {
      bool value = this.suspended;
      return value;
    }
    /// <summary>
    /// Forces blocking mode on the socket. If no receive is pending, the next completion wrote into
    /// the main buffer at writeIndex, so usingMainBuffer tells HandleReceived where to find those
    /// bytes.
    /// </summary>
    internal void BindHandler(DataStreamHandler streamHandler) {
      this.ActiveSocket.Blocking = true;
      this.handlerBuffer = new byte[20480];
      // dataAvailable is false while a receive posted by BeginReceiving is outstanding, and that
      // receive targets buffer at writeIndex, so HandleReceived takes the handler's first bytes
      // from there.
      this.usingMainBuffer = !this.dataAvailable;
      this.transferFinished = false;
      this.handler = streamHandler;
      this.handler.be(this);
      // With no receive outstanding, one is posted now. dispatching is cleared so the
      // ProcessReceive calls that follow from BeginReceiving are not turned away as nested.
      if (this.dataAvailable) {
        this.dispatching = false;
        this.BeginReceiving();
      }
    }
    /// <summary>
    /// Posts at most one receive into the free run at writeIndex; with a full ring nothing is
    /// posted, and dataAvailable stays true so a later ProcessReceive retries. With a handler,
    /// handler.by() returning true lets handler.Tu write straight into the ring; otherwise the
    /// socket reads into handlerBuffer. A failed post is reported and closes the connection.
    /// </summary>
    internal void BeginReceiving() {
      if (!this.dataAvailable) {
        return;
      }
      int space = this.GetFreeSpace();
      if (space > 0) {
        this.dataAvailable = false;
        byte[] target = this.buffer;
        int offset = this.writeIndex;
        if (this.handler != null) {
          if (this.handler.by()) {
            int produced = this.handler.Tu(target, offset, space);
            connectionHost.p(1, target, offset, produced);
            this.writeIndex = this.WrapIndex(this.writeIndex, produced);
            this.dataAvailable = true;
            this.ProcessReceive();
            return;
          }
          target = this.handlerBuffer;
          offset = 0;
          space = this.handlerBuffer.Length;
        }
        try {
          this.ActiveSocket.BeginReceive(target, offset, space, System.Net.Sockets.SocketFlags.None, this.receiveCallback, this.ActiveSocket);
        } catch (Exception error) {
          this.OnErrorOccurred(new ConnectionError(error));
          try {
            this.Disconnect(false, false);
          } catch {}
        }
      }
    }
    internal void OnReceiveCompleted(IAsyncResult result) {
      lock (bzw) {
        // Completions from a socket that has since been closed or replaced are ignored.
        if (result.AsyncState != this.ActiveSocket) {
          return;
        }
        int received = 0;
        try {
          received = this.ActiveSocket.EndReceive(result);
        } catch (Exception error) {
          // With suppressResetErrors on, the three listed codes are dropped when no send is
          // running. received then stays 0, and HandleReceived treats it as an orderly end of
          // stream. Any other error is kept in pendingError for OnClosed.
          if (this.suppressResetErrors) {
            if (error is System.Net.Sockets.SocketException) {
              switch ((error as System.Net.Sockets.SocketException).ErrorCode) {
                case 10052:
                case 10053:
                case 10054:
                  if (!this.sending) {
                    error = null;
                  }
                  break;
              }
            }
          }
          if (error != null) {
            this.pendingError = new ConnectionError(error);
          }
        }
        this.HandleReceived(received);
      }
    }
    /// <summary>
    /// Bytes owned by the handler go to handler.Tw and are not added to the ring. After
    /// FinishTransfer, bytes that still arrived in handlerBuffer are copied into the ring at
    /// writeIndex, so they are delivered normally. A zero count sets state 2, and dispatch then
    /// closes the connection. Exceptions are swallowed.
    /// </summary>
    private void HandleReceived(int received) {
      try {
        if (received > 0) {
          if (this.handler != null) {
            if (this.usingMainBuffer) {
              this.handler.Tw(this.buffer, this.writeIndex, received);
              this.usingMainBuffer = false;
            } else {
              this.handler.Tw(this.handlerBuffer, 0, received);
            }
            received = 0;
          }
          if (this.transferFinished) {
            if (this.handlerBuffer != null) {
              System.Array.Copy(this.handlerBuffer, 0, this.buffer, this.writeIndex, received);
            } else {
              received = 0;
            }
            this.transferFinished = false;
            this.handler = null;
            this.handlerBuffer = null;
          }
          if (this.handler == null) {
            this.connectionHost.p(1, this.buffer, this.writeIndex, received);
          }
          this.writeIndex = this.WrapIndex(this.writeIndex, received);
          this.dataAvailable = true;
        } else {
          this.connectionState = 2;
        }
        this.ProcessReceive();
      } catch {
      }
    }
    /// <summary>
    /// handler.be() is called only while connectionState is 1; the handler fields are cleared in
    /// every case before the socket shuts down.
    /// </summary>
    private void CloseConnection() {
      lock (bzw) {
        if (this.handler != null) {
          if (this.connectionState != 0 && this.connectionState != 2) {
            this.handler.be();
          }
          this.handler = null;
          this.handlerBuffer = null;
          this.transferFinished = this.usingMainBuffer = false;
        }
        this.ShutdownSocket();
      }
    }
    /// <summary>
    /// Clearing dataAvailable first stops BeginReceiving from posting again. It waits for
    /// ConnectWorker before shutting the receive side, and for SendData before shutting the send
    /// side, then closes the socket; disposed sockets are ignored. The ring indices and state are
    /// reset for the next connection.
    /// </summary>
    private void ShutdownSocket() {
      this.dataAvailable = false;
      if (this.ActiveSocket != null) {
        while (this.connecting) {
          this.connectionHost.PX();
        }
        try {
          this.ActiveSocket.Shutdown(SocketShutdown.Receive);
        } catch (ObjectDisposedException) {
        } catch (Exception error) {
          this.OnErrorOccurred(new ConnectionError(error));
        }
        while (this.sending) {
          this.connectionHost.PX();
        }
        try {
          this.ActiveSocket.Shutdown(SocketShutdown.Send);
        } catch (ObjectDisposedException) {
        } catch (Exception error) {
          this.OnErrorOccurred(new ConnectionError(error));
        }
        try {
          this.ActiveSocket.Close();
        } catch (ObjectDisposedException) {
        } catch (Exception error) {
          this.OnErrorOccurred(new ConnectionError(error));
        }
        this.ActiveSocket = null;
      }
      this.readIndex = this.scanIndex = this.writeIndex = 0;
      this.connectionState = 0;
    }
    internal int GetBytesSent() {
      int value = this.bytesSent;
      return value;
    }
    internal void SendAll(byte[] data) {
      this.SendRange(data, 0, data.Length);
    }
    /// <summary>
    /// Fails with 1117 when no socket exists. Otherwise it sends with mode 1, so OnDataSent is not
    /// raised, and waits only if blocking is set.
    /// </summary>
    internal void SendRange(byte[] data, int offset, int count) {
      lock (bzw) {
        if (this.ActiveSocket == null) {
          throw new ConnectionError(1117, "Action impossible while not connected.");
        }
      }
      this.SendInternal(data, offset, count, 1, this.blocking);
    }
    /// <summary>
    /// Always waits for the whole range. A mode other than 1 makes SendData raise OnDataSent.
    /// </summary>
    internal void SendCounted(byte[] data, int offset, int count, int mode) {
      this.SendInternal(data, offset, count, mode, true);
    }
    /// <summary>
    /// Only one send may run at a time: a call while readyToSend is false fails with 135. Data goes
    /// through handler.q when a handler is bound, otherwise straight to SendData.
    /// </summary>
    internal void SendInternal(byte[] data, int offset, int count, int mode, bool wait) {
      lock (bzw) {
        if (!this.readyToSend) {
          throw new ConnectionError(135, "Operation would block.");
        }
        this.readyToSend = false;
      }
      this.connectionHost.p(0, data, offset, count);
      if (this.handler != null) {
        this.handler.q(data, offset, count, mode);
      } else {
        this.SendData(data, offset, count, mode, wait);
      }
    }
    /// <summary>
    /// Runs on the thread pool after a send hit error 10035. It polls in 1000-microsecond steps
    /// until the socket is writable or replaced, then sets readyToSend, which releases SendData's
    /// wait loop. For a non-waiting send it also raises OnReadyToSend so the caller can retry.
    /// </summary>
    private void PollWritable(object stateObject) {
      PollState state = stateObject as PollState;
      object target = state.TargetSocket;
      lock (bzw) {
        while (this.readyToSend == false) {
          if (this.ActiveSocket == null || target != this.ActiveSocket) {
            return;
          }
          try {
            this.readyToSend = this.ActiveSocket.Poll(1000, System.Net.Sockets.SelectMode.SelectWrite);
            SyncSignal.A(bzw, 10);
            if (!state.IsBlocking) {
              this.connectionHost.uH(1);
            }
          } catch (Exception) {}
        }
        if (target != this.ActiveSocket) {
          return;
        }
        this.readyToSend = true;
        if (!state.IsBlocking) {
          OnReadyToSend();
        }
        SyncSignal.L(bzw);
      }
    }
    /// <summary>
    /// Pushes each stored option onto the socket. When setting one fails, the current value is read
    /// back into its field so the getters report what the socket uses. A buffer size that reads
    /// back as no integer becomes 0.
    /// </summary>
    internal void ApplySocketOptions() {
      this.ActiveSocket.Blocking = this.blocking;
      try {
        this.ActiveSocket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, this.debugEnabled ? 1 : 0);
      } catch {
        try {
          this.debugEnabled = ((this.ActiveSocket.GetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug) as Int32?) == 1);
        } catch {}
      }
      try {
        this.ActiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, this.keepAlive ? 1 : 0);
      } catch {
        try {
          this.keepAlive = ((this.ActiveSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive) as Int32?) == 1);
        } catch {}
      }
      try {
        if (this.receiveBufferSize > DEFAULT_BUFFER_SIZE && !(this.receiveBufferSize == 65536 && (int)OsVersion.d() >= 6)) {
          this.ActiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, this.receiveBufferSize);
        }
      } catch {
        try {
          this.receiveBufferSize = (this.ActiveSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer) as Int32?).GetValueOrDefault();
        } catch {}
      }
      try {
        if (this.sendBufferSize > DEFAULT_BUFFER_SIZE && !(this.sendBufferSize == 65536 && (int)OsVersion.d() >= 6)) {
          this.ActiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, this.sendBufferSize);
        }
      } catch {
        try {
          this.sendBufferSize = (this.ActiveSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer) as Int32?).GetValueOrDefault();
        } catch {}
      }
      System.Net.Sockets.LingerOption option = null;
      try {
        option = new System.Net.Sockets.LingerOption(this.lingerEnabled, 0);
        this.ActiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, option);
      } catch {
        try {
          option = this.ActiveSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger) as System.Net.Sockets.LingerOption;
          this.lingerEnabled = option.Enabled;
        } catch {}
      }
    }
    /// <summary>
    /// Raises OnConnectCompleted without an error, then OnReadyToSend only if that callback left a
    /// socket in place.
    /// </summary>
    internal void ConfirmConnected() {
      if (this.connectMode == 0) {
        SyncSignal.L(bzw);
      }
      this.connectionHost.j(0);
      this.OnConnectCompleted(null);
      if (this.ActiveSocket != null) {
        OnReadyToSend();
      }
    }
    /// <summary>
    /// A waiting connect sees the error through connectionHost.bzv; an error already stored there
    /// is kept.
    /// </summary>
    internal void HandleConnectError(ConnectionError error) {
      if (this.connectMode == 0) {
        if (this.connectionHost.bzv == null) {
          this.connectionHost.bzv = error;
        }
      }
      this.OnConnectCompleted(error);
      SyncSignal.L(bzw);
    }
    /// <summary>
    /// When raised from OnReceiveCompleted or CompleteConnect, these hooks run while the lock bzw
    /// is held.
    /// </summary>
    public virtual void OnConnectCompleted(ConnectionError error) {}
    public virtual void OnClosed(ConnectionError error) {}
    public virtual void OnDataReceived(byte[] data, bool delimited) {}
    public virtual void OnErrorOccurred(ConnectionError error) {}
    public virtual void OnReadyToSend() {}
    public virtual void OnDataSent(int count, byte[] data) {}
    /// <summary>
    /// Sends until count is used up, or after a single Send call when wait is false, so bytesSent
    /// may end below count. With wait on, each round polls for writability and loops on
    /// connectionHost.PX() between polls. It leaves early on a pending error or a replaced socket.
    /// </summary>
    public void SendData(byte[] data, int offset, int count, int mode, bool wait) {
      this.bytesSent = 0;
      try {
        this.sending = true;
        System.Net.Sockets.Socket socket = this.ActiveSocket;
        while (count > 0) {
          lock (bzw) {
            while (this.pendingError == null && wait != false && this.ActiveSocket != null && socket == this.ActiveSocket) {
              if (this.ActiveSocket.Poll(1000, System.Net.Sockets.SelectMode.SelectWrite)) {
                break;
              }
              this.connectionHost.PX();
            }
            if (this.pendingError != null) {
              throw this.pendingError;
            }
            if (socket != this.ActiveSocket || this.ActiveSocket == null) {
              throw new ConnectionError(1117, "Action impossible while not connected.");
            }
          }
          try {
            int sent = this.ActiveSocket.Send(data, offset, count, System.Net.Sockets.SocketFlags.None);
            connectionHost.j(sent);
            if (mode != 1) {
              byte[] sentData;
              // The comparison is with the whole array length. For example, a 100-byte data array
              // with 60 sent passes ArrayHelper.i(data, offset, 60), while 100 sent passes data
              // itself.
              if (sent < data.Length) {
                sentData = ArrayHelper.i(data, offset, sent);
              } else {
                sentData = data;
              }
              OnDataSent(sent, sentData);
            }
            this.bytesSent += sent;
            offset += sent;
            count -= sent;
            if (!wait) {
              break;
            }
          } catch (Exception sendError) {
            // Only error 10035 is retried. Any other failure closes a connected socket, raises
            // OnClosed and is rethrown.
            if (!(sendError is System.Net.Sockets.SocketException) || (sendError as System.Net.Sockets.SocketException).ErrorCode != 10035) {
              ConnectionError error = new ConnectionError(sendError);
              lock (bzw) {
                this.sending = false;
                if (this.ActiveSocket != null && this.ActiveSocket.Connected) {
                  this.ShutdownSocket();
                  this.OnClosed(error);
                }
              }
              throw error;
            }
            // For error 10035, PollWritable is queued. A non-waiting send fails with 135, and
            // readyToSend stays false until PollWritable sets it. A waiting send loops until then
            // and takes the gate back before retrying.
            lock (bzw) {
              var pollState = new PollState(this.ActiveSocket, wait);
              ThreadPool.QueueUserWorkItem(this.pollCallback, pollState);
              if (wait == false) {
                throw new ConnectionError(135, "Operation would block.");
              }
              while (this.readyToSend == false) {
                try {
                  this.connectionHost.PX();
                } catch (Exception pumpError) {
                  // If the loop is broken by an exception, the poll worker is switched to
                  // non-blocking, so it reports writability through OnReadyToSend instead.
                  pollState.IsBlocking = false;
                  throw pumpError;
                }
              }
              this.readyToSend = false;
            }
          }
        }
        // Reopens the gate that SendInternal closed; this is reached only when the send loop
        // finishes without an exception.
        this.readyToSend = true;
      } finally {
        this.sending = false;
      }
    }
    /// <summary>
    /// Injects bytes into the ring as if received, limited to the contiguous free run, then
    /// dispatches them. For example, offering 100 bytes with 49 free returns 49, and the caller
    /// must offer the remaining 51 again.
    /// </summary>
    public int WriteToBuffer(byte[] data, int offset, int count) {
      int copied = System.Math.Min(count, this.GetFreeSpace());
      System.Array.Copy(data, offset, this.buffer, this.writeIndex, copied);
      this.connectionHost.p(1, data, offset, copied);
      this.writeIndex = this.WrapIndex(this.writeIndex, copied);
      this.ProcessReceive();
      int result = copied;
      return result;
    }
    /// <summary>
    /// Runs a waiting send, then overwrites bytesSent with sentCount, which ReportSent later passes
    /// to OnDataSent.
    /// </summary>
    public void SendAndSetCount(byte[] data, int offset, int count, int mode, int sentCount) {
      this.SendData(data, offset, count, mode, true);
      this.bytesSent = sentCount;
    }
    public void ReportSent(byte[] data) {
      this.OnDataSent(this.bytesSent, data);
    }
    public void OnSendFailed(ConnectionError error) {}
    public void OnDisposed() {}
    /// <summary>
    /// Detaches the handler; with transferFinished set, HandleReceived moves any receive still
    /// outstanding into handlerBuffer over to the ring. With closeAfter and gracefulShutdown both
    /// on, state 2 makes the next dispatch close the connection after delivering the complete units
    /// still buffered.
    /// </summary>
    public void FinishTransfer(bool closeAfter) {
      lock (bzw) {
        this.transferFinished = true;
        this.usingMainBuffer = false;
        this.handler = null;
        SyncSignal.L(bzw);
      }
      if (closeAfter) {
        if (this.gracefulShutdown) {
          this.connectionState = 2;
        }
      }
    }
    public void NotifyHost() {
      connectionHost.PX();
    }
    /// <summary>
    /// Shared by SendData and its PollWritable worker. TargetSocket lets the worker stop when the
    /// socket changes, and SendData can clear IsBlocking while the worker runs.
    /// </summary>
    private sealed class PollState {
      public object TargetSocket = null;
      public bool IsBlocking = false;
      public PollState(object socket, bool isBlocking) {
        TargetSocket = socket;
        IsBlocking = isBlocking;
      }
    }
  }
}
