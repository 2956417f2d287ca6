/*
 * Tracks accepted client sockets as connection objects keyed by an id string, and passes their
 * lifecycle events on to the owner. The listener base calls CanAccept and HandleConnection from
 * its accept loop. HandleConnection lets OnAuthorize decide, builds a connection through
 * CreateConnection, copies the listener's settings onto it, stores it in Connections and runs
 * ProcessConnection on the thread pool. AddConnection, ReceiveData, RemoveConnection,
 * CloseConnection and NotifyError are entry points that fire the virtual On... hooks, which by
 * default forward to the owner when it is an IConnectionObserver. ShutdownConnections stops the
 * listener, then closes every stored connection and waits until the dictionary is empty.
 */
using System;
using System.Net.Sockets;

using System.Collections;

using System.Threading;

namespace App.Keyed
{
  /// <summary>
  /// Keeps track of the client connections accepted by the listener.
  /// </summary>
  internal class ConnectionManager : SocketListener
  {

    /// <summary>
    /// Upper bound used by CanAccept and by the default authorization in HandleConnection;
    /// SetMaxConnections and GetMaxConnections access it under the cvu lock.
    /// </summary>
    protected internal int MaxConnections = 100000;
    /// <summary>
    /// Raised by AddConnection on a zero code and lowered by RemoveConnection; ShutdownConnections
    /// resets it to 0 once Connections is empty.
    /// </summary>
    protected internal int ActiveConnections = 0;

    /// <summary>
    /// Set only when the owner passed to the constructor implements IEventSink; SendMessage and
    /// SendRequest do nothing while it is null.
    /// </summary>
    protected internal IEventSink EventSink = null;

    protected ProtocolOptions ConnectionOptions = new ProtocolOptions();

    // the client connections
    public ConnectionDictionary Connections = new ConnectionDictionary ();

    /// <summary>
    /// Handed to each new connection by HandleConnection through GetBuffer.
    /// </summary>
    private byte[] buffer = CertificateGeneratorBase.h;
    private bool flagged = false;
    private int maxLineLength = 0;
    /// <summary>
    /// Defaults to 2048; the MaxLineLength and DefaultMaxLineLength settings read and write this
    /// value, and HandleConnection passes it to each connection.
    /// </summary>
    private int bufferSize = 2048;

    /// <summary>
    /// The owner, if it implements IConnectionObserver; the default On... hooks forward to it and
    /// do nothing when it is null.
    /// </summary>
    private IConnectionObserver observer = null;

    /// <summary>
    /// Keeps ShutdownConnections from running a second time while a shutdown is already in
    /// progress.
    /// </summary>
    private bool shuttingDown = false;
    protected internal bool AcceptingConnections = false;

    /// <summary>
    /// The owner x is checked separately for IConnectionObserver and IEventSink, so one object can
    /// fill both roles.
    /// </summary>
    public ConnectionManager(object x, object ah)
      : base(x, ah) 
    {
      if (x is IConnectionObserver)
      {
        observer = (IConnectionObserver) x;
      }

      ey(0);
      if (Runtime2.q() >= 6)
      {
        ml(16384);
        mf(16384);
      }
      UseDefaultHost = false;
      // AllowAnyAddress lets SocketListener.Start fall back to a default address when no host is
      // set and the first socket cannot be created.
      AllowAnyAddress = true;

      // With an event sink, djl is set, which makes Start require a certificate when en() is 1 and
      // xP() is null.
      if (x is IEventSink) 
      {
        this.EventSink = (IEventSink) x;
        k(false);
        djl = true;
      }
    }

    public override void ApplyEnabledState(bool x)
    {
      if (!x || I) {
        ShutdownConnections();
      }
      base.ApplyEnabledState(x);
    }

    /// <summary>
    /// An unknown id throws through GetConnection.
    /// </summary>
    public void DisableConnection(object x)
    {
      GetConnection(x).md(false);
    }

    public void CloseConnections()
    {
      ShutdownConnections();
    }

    public virtual void ShutdownConnections()
    {
      lock(cvu) 
      {
        // A second caller during a running shutdown returns at once instead of closing the same
        // connections twice.
        if (shuttingDown)
        {
          return;
        }
        shuttingDown = true;
        try
        {
          // Stops the listener first so no new sockets arrive while the existing ones are being
          // closed; an ExceptionFormatter from that stop is ignored.
          Start(false);
        }
        catch (ExceptionFormatter)
        {}
      }

      try
      {
        // go thru and close each client
        ConnectionDictionary cloneCC = (ConnectionDictionary) Connections.Clone ();
        // Enumerates a copy because closing a connection can remove it from Connections; the
        // ContainsKey check skips ids that are already gone.
        IEnumerator connectionIDs = NetworkHelper.v(cloneCC);
        while (connectionIDs.MoveNext()) 
        {
          object connectionID = connectionIDs.Current;
          if (Connections.ContainsKey(connectionID))
          {
            GetConnection(connectionID).m(false, false);
          }
        }
        // Blocks, calling VY on each pass, until every connection has removed itself from the
        // dictionary.
        while (NetworkHelper.m(Connections)>0)
        {
          VY();
        }
        ActiveConnections = 0;
      }
      finally 
      {
        // Cleared in finally so that a later call can shut down again even if closing threw.
        shuttingDown = false;
      }
    }

    public override void SetAccepting(bool x)
    {
      AcceptingConnections = x;
    }

    public override bool GetAccepting()
    {
      return AcceptingConnections;
    }

    /// <summary>
    /// o.X() chooses between reading, which returns the current value as text, and writing, which
    /// applies o's value and then reaches the empty-string return. Names not matched here go to the
    /// base class. For example, reading MaxConnections gives "100000" by default.
    /// </summary>
    protected internal override string GetSetting(ConnectionSettings3 o)
    {
      if (o.n("MaxConnections"))
      {
        if (o.X())
          return GetMaxConnections().ToString();
        else
          SetMaxConnections(o.v());
      }
      else if (o.n("MaxLineLength") || o.n("DefaultMaxLineLength"))
      {
        // Both of these names map to bufferSize, not to maxLineLength.
        if (o.X())
          return GetBufferSize().ToString();
        else
          SetBufferSize(o.v());
      }
      else if (o.n("SSLProvider"))
      {
        // An unset provider reads as an empty string rather than null.
        if (o.X())
          return fB() == null ? "" : fB();
        else
          de(o.n());
      }
      else if (o.n("SSLCipherStrength"))
      {
        if (o.X())
          return fZ().ToString();
        else
          dd(o.v());
      }
      else if (o.n("SSLEnabledProtocols"))
      {
        if (o.X())
          return xJ().ToString();
        else
          df(o.v());
      }
      else if (o.n("SSLSecurityFlags"))
      {
        if (o.X())
          return xN().ToString();
        else
          dx(o.v());
      }
      else if (o.n("SSLClientMode"))
      {
        if (o.X())
          return xH().ToString();
        else
          k(o.b());
      }
      else
        return base.GetSetting(o);
      return "";
    }

    public byte[] GetBuffer()
    {
      return buffer;
    }

    public bool IsFlagged()
    {
      return flagged;
    }

    public int GetMaxLineLength()
    {
      return maxLineLength;
    }

    /// <summary>
    /// The value reaches new connections through HandleConnection; dib.aI receives false for 0 or
    /// any negative value.
    /// </summary>
    public virtual void SetMaxLineLength(int x)
    {
      maxLineLength = x;
      dib.aI(x > 0);
    }

    public int GetBufferSize()
    {
      return bufferSize;
    }

    public void SetBufferSize(int x)
    {
      bufferSize = x;
    }

    /// <summary>
    /// Called by the accept loop under the lock; while this returns false, the loop waits instead
    /// of accepting.
    /// </summary>
    protected internal override bool CanAccept()
    {
      return this.Connections.Count < MaxConnections;
    }

    protected internal override bool HandleConnection(Socket x)
    {
      // A one-element array lets OnAuthorize overwrite the decision; it starts as whether the
      // connection limit still has room.
      bool[] ah = new bool[1] {this.Connections.Count < MaxConnections};
      OnAuthorize(NetworkHelper.D(x), NetworkHelper.R(x), ah);

      if (ah[0])
      {
        // The id is the socket's hash code as text; it becomes the key in Connections and the
        // string passed to every event.
        string ai = x.GetHashCode().ToString();
        ConnectionBase aj = this.CreateConnection(x, ai);
        // Copies the listener's current configuration onto the new connection before it is stored
        // and started.
        aj.p(false);
        aj.ey(GetMaxLineLength());
        aj.mw(GetBuffer());
        aj.v(IsFlagged());
        aj.mX(GetBufferSize());
        aj.mN(YQ());
        aj.mv(YJ());
        aj.mr(YL());
        aj.mj(Ya());
        aj.ma(Yd());
        aj.mf(Yb());
        aj.ml(YF());
        aj.s(F());
        aj.I(base.n());
        aj.de(fB());
        aj.dd(this.fZ());
        aj.my(this.eI());
        aj.df(xJ());
        aj.dx(xN());
        aj.l(z());
        aj.g(this.en());
        aj.de(fB());
        aj.k(false);
        aj.dH(xP());
        aj.SetAccepting(GetAccepting());
        // Stored before being queued, so ProcessConnection and later callbacks can find it by id.
        NetworkHelper.E(this.Connections, ai, aj);
        System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(ProcessConnection), aj);
      }
      // A false result makes the accept loop shut down and close the socket.
      return ah[0];
    }

    /// <summary>
    /// Runs on a thread-pool thread and holds the connection's own lock object while m(true, false)
    /// runs; ShutdownConnections calls m(false, false) on the same connection.
    /// </summary>
    protected internal virtual void ProcessConnection(object x)
    {
      ConnectionSession ah = (ConnectionSession)x;
      lock(ah.s()) 
      {
        ah.m(true, false);
      }
    }

    /// <summary>
    /// Overridable factory; the default builds a ConnectionSession that shares cvu and uses
    /// ConnectionOptions.
    /// </summary>
    protected internal virtual ConnectionBase CreateConnection(Socket x, string ah)
    {
      ConnectionSession ai = new ConnectionSession(this, x, cvu, ah);
      ai.mm(ConnectionOptions);
      ConnectionBase aj = ai;
      return aj; 
    }

    public void SetMaxConnections(int x)
    {
      lock(cvu) 
      {
        MaxConnections = x;
      }
    }

    public int GetMaxConnections()
    {
      int x;
      lock(cvu) 
      {
        x = MaxConnections;
      }
      return x;
    }

    public ConnectionDictionary GetConnections()
    {
      return this.Connections;
    }

    /// <summary>
    /// The lookup runs under the lock; a missing id raises error 126.
    /// </summary>
    protected internal ConnectionBase GetConnection(object x)
    {
      object ah = null;
      lock(cvu) 
      {
        ah = NetworkHelper.W(Connections, x);
      }
      if (ah == null)
      {
        throw new ExceptionFormatter(126, "Invalid connectionID.");
      }
      return (ConnectionBase) ah;
    }

    protected internal virtual void OnAuthorize(string x, int ah, bool[] ai)
    {
      if (observer != null)
      {
        observer.i(x, ah, ai);
      }
    }

    /// <summary>
    /// Only ids still in Connections are handled. A zero code increments ActiveConnections; any
    /// other code is reported through OnConnectionOpened and the entry is then removed.
    /// </summary>
    public void AddConnection(object x, int ah, string ai)
    {
      if (this.Connections.ContainsKey(x))
      {
        if (ah == 0)
          this.ActiveConnections++;
        this.OnConnectionOpened((string) x, ah, ai);
        if (ah != 0 && this.Connections.ContainsKey(x)) //check again because exception handler may remove connection
          this.Connections.A(x);
      }
    }

    protected internal virtual void OnConnectionOpened(string x, int ah, string ai)
    {
      if (observer != null)
      {
        observer.W(x, ah, ai);
      }
    }

    public void ReceiveData(object x, byte[] ah, bool ai)
    {
      OnDataReceived((string)x, ah, ai);
    }

    protected internal virtual void OnDataReceived(string x, byte[] ah, bool ai)
    {
      if (observer != null)
      {
        observer.b(x, ah, ai);
      }
    }

    /// <summary>
    /// Unknown ids are ignored, so a second call for the same id does not decrement
    /// ActiveConnections twice.
    /// </summary>
    public void RemoveConnection(object x, int ah, string ai)
    {
      if (this.Connections.ContainsKey(x))
      {
        this.OnConnectionClosed((string)x, ah, ai);
        this.ActiveConnections--;
        this.Connections.A(x);
      }
    }

    protected internal virtual void OnConnectionClosed(string x, int ah, string ai)
    {
      if (observer != null)
      {
        observer.C(x, ah, ai);
      }
    }

    public void CloseConnection(object x)
    {
      OnDisconnect((string)x);
    }

    public virtual void OnDisconnect(string x)
    {
      if (observer != null)
      {
        observer.K(x);
      }
    }

    public void NotifyError(object x, int ah, string ai)
    {
      this.OnError((string)x, ah, ai);
    }

    /// <summary>
    /// The observer gets the code and a text of the form id, colon, message; id "123" with message
    /// "timeout" gives "123: timeout".
    /// </summary>
    protected internal virtual void OnError(string x, int ah, string ai)
    {
      if (observer != null)
      {
        observer.U(ah, x + ": " +ai);
      }
    }

    /// <summary>
    /// Forwarded only when the owner is an IEventSink; otherwise the message is dropped.
    /// </summary>
    public virtual void SendMessage(object x, string ah)
    {
      if (EventSink != null)
      {
        EventSink.e((string)x, ah);
      }
    }

    public virtual void SendRequest(object x, byte[] ah, string ai, string aj, string ak, bool[] al)
    {
      if (EventSink != null)
      {
        EventSink.o((string)x, ah, ai, aj, ak, al);
      }
    }

  }

}
