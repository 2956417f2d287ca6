/*
 * Runs the server side of TCP connections. Accept weighs capacity and the observer's verdict, then
 * builds a connection carrying the server's settings. It registers the connection in Connections
 * under the socket's hash code as text and queues ProcessConnection on the thread pool.
 * Connections and PendingCloses are shared by the accept path, the close callbacks and
 * DisconnectAll; RemoveConnection and CloseConnection change them under the aah lock. Events go to
 * the owner when it implements ConnectionObserver or ServerCallbacks, and GetSetting reads or
 * writes named options, passing unknown names to the base class.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Net.Sockets;
using System.Threading;

namespace CertificateSelection {
  /// <summary>
  /// Base class for a TCP server that tracks its client connections.
  /// </summary>
  internal class ConnectionServer : ServerBase {

    /// <summary>
    /// Accept and HasCapacity check this against Connections.Count; SetMaxConnections and
    /// GetMaxConnections take the aah lock.
    /// </summary>
    protected internal int MaxConnections = 100000;
    
    /// <summary>
    /// Set under aah while DisconnectAll runs, so a concurrent or nested call returns at once; it
    /// is cleared in DisconnectAll's finally block.
    /// </summary>
    private bool disconnecting = false;


    protected internal bool AcceptingConnections = false;

    protected internal ServerCallbacks Callbacks = null;

    protected ByteBufferPool BufferPool = new ByteBufferPool();

    private int preferredDHGroupBits = 1024;
    
    /// <summary>
    /// Keyed by connection id text; Accept adds entries, and RemoveConnection with a nonzero code
    /// or CloseConnection removes them.
    /// </summary>
    public Hashtable Connections = new Hashtable();
    
    /// <summary>
    /// Holds ids reported with code 0 that are still in Connections; DisconnectAll compares its
    /// count with Connections.Count.
    /// </summary>
    public PendingCloseList PendingCloses = new PendingCloseList();
    
    private byte[] banner = ImapSessionCore.zx;
    
    private bool enabled = false;
    
    private int logLevel = 0;
       
    private int maxLineLength = 2048;
    
    private ConnectionObserver observer = null;
        
    /// <summary>
    /// The owner is checked separately against ConnectionObserver and ServerCallbacks, so one
    /// object can fill both roles; without either, the event methods below do nothing.
    /// </summary>
    public ConnectionServer(object owner, object context) : base(owner, context) {

      if (owner is ConnectionObserver) {
        observer = (ConnectionObserver) owner;
      }

      U(0);

      if (RuntimeInfo.k() >= 6) {
        kj(16384);
        kk(16384);
      }

      P = false;
      v = true;

      if (owner is ServerCallbacks) {
        Callbacks = (ServerCallbacks) owner;
        
        ji(false);
        adi = true;
      }
    }

    /// <summary>
    /// All connections are dropped before the base class handles the shutdown, unless aag is set.
    /// </summary>
    public override void HandleShutdown(bool shuttingDown) {
      if (shuttingDown && !aag) {
        DisconnectAll();
      }
      
      base.HandleShutdown(shuttingDown);
    }
        
    /// <summary>
    /// CRLF is appended before the line is handed on; an unknown id throws ImapException 126 from
    /// GetConnection.
    /// </summary>
    public void SendLine(object connectionId, string line) {
      GetConnection(connectionId).jH(ResponseTextDecoder.p(line + "\r\n"));
    }

    public void Stop() {
      DisconnectAll();
    }
    
    public virtual void DisconnectAll() {
      lock (aah) {

        if (disconnecting) {
          return;
        }
        else {
          disconnecting = true;
        }

        try {
          // An ImapException here is ignored, so the connections below are still closed.
          G(false);
        } catch (ImapException) {
        }
      }
     
      try {
        
        // A snapshot is used because closing can remove entries from Connections during the loop.
        Hashtable snapshot = (Hashtable) Connections.Clone();

        foreach (Object key in snapshot.Keys) {
          // Each key is checked again because an earlier close may already have removed it.
          if (Connections.ContainsKey(key)) GetConnection(key).p(false, false);
        }

        // This then waits until every closed connection has a pending close or is gone.
        while (PendingCloses.c() < Connections.Count) {          
          VV();
        }

        // Once the counts match, VV keeps being called until every entry is gone, and the pending
        // list is then cleared.
        while (Connections.Count > 0) {
          VV();
        }

        PendingCloses.Clear();
      }
      finally {
        disconnecting = false;
      }
    }

    public override void SetAcceptingConnections(bool accepting) {
      AcceptingConnections = accepting;
    }
    
    public override bool IsAcceptingConnections() {
      return AcceptingConnections;
    }
    
    /// <summary>
    /// Each recognised name either returns its current value as text when option.p() is true, or
    /// applies the option's value and returns an empty string; reading MaxConnections gives
    /// "100000" by default.
    /// </summary>
    protected internal override string GetSetting(ImapOptionContext option) {
      if (option.o("MaxConnections")) {
        
        if (option.p()) {
          return "" + GetMaxConnections();
        }
        
        SetMaxConnections(option.e());
      }
      else if (option.o("MaxLineLength") || option.o("DefaultMaxLineLength")) {

        // MaxLineLength and DefaultMaxLineLength both map to maxLineLength.
        if (option.p()) {
          return "" + GetMaxLineLength();
        }
        
        SetMaxLineLength(option.e());
      }
      else if (option.o("PreferredDHGroupBits")) {

        if (option.p()) {
          return "" + preferredDHGroupBits;
        }
        
        // Only stored here; Accept assigns it to each new connection's acp field.
        preferredDHGroupBits = option.e();
      }
      else if (option.o("SSLProvider")) {
        
        if (option.p()) {
          return "" + bT();
        }
        
        ba(option.N());
      }
      else if (option.o("SSLCipherStrength")) {
        
        if (option.p()) {
          return "" + bw();
        }
        
        bb(option.e());
      }
      else if (option.o("SSLEnabledProtocols")) {
        
        if (option.p()) {
          return "" + bE();
        }
        
        bO(option.e());
      }
      else if (option.o("SSLSecurityFlags")) {
        
        if (option.p()) {
          return "" + bg();
        }
        
        bs(option.e());
      }
      else if (option.o("SSLClientMode")) {
        
        if (option.p()) {
          return "" + bj();
        }
        
        ji(option.H());
      }
      else if (option.o("KeepAlive")) {
        
        if (option.p()) {
          return "" + qa();
        }
        
        jO(option.H());
      }
      else if (option.o("Linger")) {
        
        if (option.p()) {
          return "" + qJ();
        }
        
        jP(option.H());
      }
      else {
        return base.GetSetting(option);
      }

      return "";
    }


    public byte[] GetBanner() {
      return banner;
    }
    
    public void SetBanner(byte[] value) {
      banner = value;
    } 
    
    public bool IsEnabled() {
      return enabled;
    }

    public void SetEnabled(bool value) {
      enabled = value;
    }

    public int GetLogLevel() {
      return logLevel;
    }
    
    public virtual void SetLogLevel(int value) {
      logLevel = value;

      ServerFlags.sr(value > 0);
    }

    public int GetMaxLineLength() {
      return maxLineLength;
    }

    public void SetMaxLineLength(int value) {
      maxLineLength = value;
    }

    /// <summary>
    /// Reads Connections.Count without taking aah.
    /// </summary>
    protected internal override bool HasCapacity() {
      return Connections.Count < MaxConnections;
    }
    
    protected internal override bool Accept(Socket socket) {
      bool[] accept;
      string connectionId;
      Connection connection;
      
      // The array lets OnAuthenticate, and through it the observer, override the capacity verdict
      // by writing accept[0].
      accept = new bool[]{Connections.Count < MaxConnections};
                          
      OnAuthenticate(HashtableHelper.G(socket), HashtableHelper.e(socket), accept);
      
      if (accept[0]) {
        // The socket's hash code as decimal text, such as "12345678", becomes the key that every
        // method taking connectionId uses.
        connectionId = "" + socket.GetHashCode();
        connection = CreateConnection(socket, connectionId);
        connection.i(false);
        connection.U(GetLogLevel());
        connection.ja(GetBanner());
        connection.N(IsEnabled());
        connection.jE(GetMaxLineLength());
        connection.jP(qJ());
        connection.jf(qV());
        connection.ki(bc());
        connection.jZ(qZ());
        connection.jO(qa());
        connection.kk(bX());
        connection.kj(bq());
        connection.W(H());
        connection.kt(bN());
        connection.I(((ImapSessionCore) this).o());
        connection.N(((ImapSessionCore) this).V());
        connection.u(this.f());
        connection.x(((SettingsBase) this).e());
        connection.k(q());
        connection.ba(bT());
        connection.bb(bw());
        connection.jQ(qO());
        connection.bO(bE());
        connection.bs(bg());
        connection.f(((Connection) this).V());
        connection.Z(Z());
        connection.ba(bT());
        connection.ji(false);
        connection.bT(bK());
        connection.SetAcceptingConnections(this.IsAcceptingConnections());
        connection.R(base.J());
        connection.jj(qc());
                
        connection.acp = preferredDHGroupBits;
        
        // The connection is stored before its work item is queued, so lookups by id made while it
        // is processed can find it.
        HashtableHelper.C(Connections, connectionId, connection);        
        ThreadPool.QueueUserWorkItem(new WaitCallback(ProcessConnection), connection);        
      }
      
      return accept[0];
    }
    
    protected internal virtual void ProcessConnection(Object state) {

      try {
        // An invalid culture name throws, and the empty catch swallows it, so the connection is
        // still processed.
        if (!StringHelper.hO(((SettingsBase) this).e())) {
          Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(((SettingsBase) this).e());
        }        
        
        if (!StringHelper.hO(this.f())) {
          Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(this.f());
        }
      } catch {
      }

      ServerConnection connection = (ServerConnection) state;
      
      lock (connection.B()) {
        connection.p(true, false);
      }
    }

    /// <summary>
    /// The new connection gets the shared aah lock and this server's BufferPool; subclasses can
    /// override this to supply another Connection type.
    /// </summary>
    protected internal virtual Connection CreateConnection(Socket socket, string connectionId) {
      ServerConnection connection = new ServerConnection(this, socket, aah, connectionId);
      connection.jY(BufferPool);
      return connection;
    }

    public void SetMaxConnections(int value) {
      lock (aah) {
        MaxConnections = value;
      }
    }
    
    public int GetMaxConnections() {
      int value;
      
      lock (aah) {
        value = this.MaxConnections;
      }
      
      return value;
    }

    /// <summary>
    /// Only the lookup runs under aah; a missing id throws ImapException 126.
    /// </summary>
    protected internal Connection GetConnection(object connectionId) {      
      object connection = null;

      lock (aah) {
        connection = HashtableHelper.u(Connections, connectionId);
      }
      
      if (connection == null) {
        throw new ImapException(126, "Invalid connectionID.");
      }
      
      return (Connection) connection;
    }
    
    /// <summary>
    /// Without an observer, accept[0] keeps the value Accept gave it.
    /// </summary>
    protected internal virtual void OnAuthenticate(string address, int port, bool[] accept) {

      if (observer != null) {
        observer.X(address, port, accept);
      }
    }
    
    /// <summary>
    /// A code of 0 marks the id as pending and leaves it in Connections; any other code removes it
    /// after OnDisconnect runs. Unknown ids are ignored.
    /// </summary>
    public void RemoveConnection(object connectionId, int code, string description) {
      
      if (Connections.ContainsKey(connectionId)) {
      
        if (code == 0) {
          lock (aah) {
            PendingCloses.Add(connectionId);
          }
        }

        OnDisconnect((string) connectionId, code, description);

        lock (aah) {
          if (code != 0 && Connections.ContainsKey(connectionId)) {
            Connections.Remove(connectionId);
          }
        }
      }
    }
    
    protected internal virtual void OnDisconnect(string connectionId, int code, string description) {
      
      if (observer != null) {
        observer.I(connectionId, code, description);
      }
    }
    
    public void SendData(object connectionId, byte[] data, bool endOfLine) {
      OnSendData((string) connectionId, data, endOfLine);
    }
    
    protected internal virtual void OnSendData(string connectionId, byte[] data, bool endOfLine) {

      if (observer != null) {
        observer.U(connectionId, data, endOfLine);
      }
    }
    
    /// <summary>
    /// Unlike RemoveConnection, this removes the id from both PendingCloses and Connections once
    /// OnClosed returns.
    /// </summary>
    public void CloseConnection(object connectionId, int code, string description) {
      
      if (Connections.ContainsKey(connectionId)) {
        OnClosed((string) connectionId, code, description);
      
        lock (aah) {
      
          if (PendingCloses.Contains(connectionId)) {
            PendingCloses.l(connectionId);
          }

          Connections.Remove(connectionId);
        }
      }
    }
    
    protected internal virtual void OnClosed(string connectionId, int code, string description) {
      
      if (observer != null) {
        observer.z(connectionId, code, description);
      }
    }
    

    public void KickConnection(object connectionId) {
      OnKicked((string) connectionId);
    }
    
    public virtual void OnKicked(string connectionId) {
      
      if (observer != null) {
        observer.Pj(connectionId);
      }
    }
    
    public void NotifyMessage(object connectionId, int code, string message) {
      OnMessage((string) connectionId, code, message);
    }

    /// <summary>
    /// The id is prefixed to the observer's message, so id "7" and "timeout" give "7: timeout".
    /// </summary>
    protected internal virtual void OnMessage(string connectionId, int code, string message) {

      if (observer != null) {
        observer.ba(connectionId, code, connectionId + ": " + message);
      }
    }

    /// <summary>
    /// Server-wide status is reported under the id "0".
    /// </summary>
    public override void ReportStatus(int code, string message) {
      OnMessage("0", code, message);
    } 
    
    public virtual void NotifyStatus(object connectionId, string status) {
      if (Callbacks != null) {
        Callbacks.bL((string) connectionId, status);
      }      
    }

    public virtual void OnRequest(object connectionId, byte[] data, string verb, string path, string extra, bool[] result) {
      if (Callbacks != null) {
        Callbacks.P((string) connectionId, data, verb, path, extra, result);
      }      
    } 
  }
  
  /// <summary>
  /// Turns a running count into a percentage of Total and remembers the last result.
  /// </summary>
  internal class PercentageCalculator {
    internal long Total = 0;
    private int lastPercent = -1;
    
    /// <summary>
    /// Multiplying before dividing keeps integer precision: Total 200 and current 50 give 100 * 50
    /// / 200 = 25, where 50 / 200 first would give 0. When Total or current is not positive, the
    /// previous value, initially -1, is returned.
    /// </summary>
    internal int ComputePercent(long current) {
      if (Total > 0 && current > 0) {
        lastPercent = (int) (100 * current / Total);
      }     
      return lastPercent;
    }
  }
}
