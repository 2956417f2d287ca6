/*
 * Owns the listening TCP socket and the thread that accepts on it, and leaves admission and
 * handling to derived classes through CanAccept and HandleConnection. Start(true) resolves the
 * bind address, creates and configures the socket and binds it, stepping through portRange when
 * one is set. It then starts AcceptLoop and waits until that loop has set IsListening. AcceptLoop
 * waits under the cvu lock while CanAccept is false, accepts outside the lock and calls
 * HandleConnection under it. Stop closes the socket, which makes the blocked Accept throw, and
 * waits for the loop to clear ListenerThread.
 */
using System;
using System.Threading;
using System.Net;
using System.Net.Sockets;

namespace App.Keyed
{
  /// <summary>
  /// Listens on a TCP socket and hands each accepted connection to the derived server.
  /// </summary>
  internal abstract class SocketListener : ConnectionBase
  {

    /// <summary>
    /// Set by Start and cleared by AcceptLoop as its last step; CloseListener(true) waits for that.
    /// </summary>
    public Thread ListenerThread = null;

    Socket listenSocket = null;

    protected internal bool BindExclusively = true;
    /// <summary>
    /// Set by AcceptLoop when it starts and cleared by CloseListener; Start spins until it becomes
    /// true.
    /// </summary>
    protected internal bool IsListening = false;
    /// <summary>
    /// A value of 0 makes Start use a backlog of 50.
    /// </summary>
    protected internal int ListenBacklog = 0;
    protected internal bool UseDefaultHost = false;
    protected internal bool AllowAnyAddress = false;
    /// <summary>
    /// Comma-separated ports or low-high ranges; when this is non-empty, Start takes its ports from
    /// it through NextPort.
    /// </summary>
    private string portRange = "";
    /// <summary>
    /// Last port taken from portRange, or -1 before any; it is kept across Start calls, so a
    /// restart reuses the last bound port.
    /// </summary>
    private int currentPort = -1;

    internal SocketListener(object o, object q) : base(o, q)
    {
    }

    protected internal abstract bool CanAccept();

    protected internal abstract bool HandleConnection(Socket connection);

    protected internal override string GetSetting(ConnectionSettings3 o)
    {
      if (o.n("BindExclusively"))
      {
        if (o.X())
          return GetBindExclusively().ToString();
        else
          SetBindExclusively(o.b());
      }
      else
        return base.GetSetting(o);
      return "";
    }

    /// <summary>
    /// Throws error 106 while listening, so the port can change only between Stop and Start.
    /// </summary>
    public override void SetLocalPort(int o)
    {
      lock (cvu) 
      {
        if (IsListening)
        {
          throw new ExceptionFormatter(106,
            "Cannot change LocalPort when Listening is true.");
        }
        base.SetLocalPort(o);
      }
    }

    public override int GetLocalPort()
    {
      int o;
      lock (cvu) 
      {
        // While listening, the port is read from listenSocket rather than from the configured
        // value.
        o = IsListening ? NetworkHelper.A(listenSocket) : base.GetLocalPort();
      }
      return o;
    }

    public override void SetLocalHost(string o)
    {
      lock (cvu) 
      {
        if (IsListening)
        {
          throw new ExceptionFormatter(107,
            "Cannot change LocalHost when Listening is true.");
        }
        dia = o;
        dib.j(CertificateConverter.W(o));
      }
    }

    /// <summary>
    /// Order of choice: the bound socket's host while listening, then the configured host, then
    /// GetDefaultHost when UseDefaultHost is set, otherwise an empty string.
    /// </summary>
    public override string GetLocalHost()
    {
      string o;
      lock (cvu) 
      {
        if (IsListening)
        {
          o = NetworkHelper.g(listenSocket);
        }
        else if (dia != null && dia.Length > 0)
        {
          o = dia;
        }
        else if (UseDefaultHost)
          o = GetDefaultHost();
        else
          o = "";
      }
      return o;
    }

    protected internal virtual string GetDefaultHost()
    {
      return NetworkHelper.D();
    }

    public void SetBindExclusively(bool o)
    {
      BindExclusively = o;
    }

    public bool GetBindExclusively()
    {
      return BindExclusively;
    }

    public virtual void Start(bool o)
    {
      if (o)
      {
        if (IsListening)
        {
          // A running listener is stopped first, so Start(true) also restarts.
          Stop();
        }
        eY();

        // djl is set by ConnectionManager when the owner is an event sink.
        if (djl && en() == 1 && xP() == null)
        {
          string q = "A valid certificate is required before the server can be activated.";
          throw new ExceptionFormatter(282, q);
        }
        IPAddress x = null;
        string ah = GetLocalHost();
        int ai = GetLocalPort();
        Exception aj = null;

        // Get the IPAddress of the bind host
        try 
        {
          // The default is the any-address of the family that p() selects.
          x = base.p() ? IPAddress.IPv6Any : IPAddress.Any;
          if (ah.Length > 0) 
          {
            // "localhost" in any letter case keeps the any-address; other names are looked up
            // through DNS.
            if (String.Compare(ah, "localhost", true) != 0)
            {
              IPHostEntry ak = Dns.GetHostByName(ah);
              if (ak.AddressList.Length > 0)
              {
                // Takes the first address of the wanted family; if none matches, x ends up as the
                // last address in the list.
                for (int al = 0; al < ak.AddressList.Length; al++)
                {
                  x = ak.AddressList[al];
                  if (ak.AddressList[al].AddressFamily == (base.p() ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
                    break;
                }
              }
            }
          }
          listenSocket = new Socket(x.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
        } 
        catch (Exception am) 
        {
          listenSocket = null;
          aj = am;
        }

        // The fallback applies only when no host was given and AllowAnyAddress is on.
        if (listenSocket == null && (ah == null || ah.Length == 0) && AllowAnyAddress)
        {
          // If no host was given and the socket could not be created, fall back to the default address.
          try 
          {
            x = AddressProvider.Y();
            listenSocket = new Socket(x.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
          }
          catch (Exception ap) 
          {
            listenSocket = null;
            aj = ap;
          }
        }

        // The error code is the SocketException's ErrorCode when the cause was one, otherwise 0.
        if (listenSocket == null) 
        {
          string q = "Could not create server socket";
          if (aj != null) 
          {
            q += ": " + ExceptionFormatter.u(aj);
          }
          else 
          {
            q += ".";
          }
          throw new ExceptionFormatter(
            aj is SocketException ? ((SocketException) aj).ErrorCode : 0,
            q
          );
        }

        try 
        {
          // ExclusiveAddressUse is skipped when the Mono.Runtime type exists; ReuseAddress is
          // always set to the opposite of BindExclusively.
          if (Type.GetType("Mono.Runtime", false) == null) {
            listenSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ExclusiveAddressUse, BindExclusively ? 1 : 0);
          }
          listenSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, BindExclusively ? 0 : 1);
        } 
        catch (Exception ar) 
        {
          listenSocket = null;
          string q = "Could not configure server socket: " + ExceptionFormatter.u(ar);
          throw new ExceptionFormatter(
            ar is SocketException ? ((SocketException) ar).ErrorCode : 0,
            q
          );
        }

        // With a range, the first start takes the first port NextPort yields, so "5000,6000-6002"
        // gives 5000; later starts reuse currentPort.
        if (portRange != null && portRange.Length > 0) 
        {
          if (currentPort == -1)
          {
            currentPort = NextPort(portRange, currentPort);
          }

          ai = currentPort;
        }

        // After each failed bind, retries on the next port from portRange and reports the failure
        // through Pt; without a range, or once the range is used up, the failure throws.
        for (;;) 
        {
          try 
          {
            listenSocket.Bind(new IPEndPoint(x, ai));
            listenSocket.Listen(this.ListenBacklog == 0 ? 50 : this.ListenBacklog);
            currentPort = ai;
            break;
          }
          catch (Exception dh) 
          {
            int ae = ExceptionFormatter.b(dh);
            string q = "Could not bind server socket: " + ExceptionFormatter.u(dh);
            if (portRange != null && portRange.Length > 0 && (currentPort = NextPort(portRange, currentPort)) != -1)
            {
              ai = currentPort;
              Pt(ae, q);
            }
            else
            {
              listenSocket = null;
              throw new ExceptionFormatter(ae, q);
            }
          }
        }

        try 
        {
          // Spin off the main listen loop
          ListenerThread = new Thread(new ThreadStart(AcceptLoop));
          // The new thread sets IsListening itself, so the following loop blocks until AcceptLoop
          // is running.
          ListenerThread.Start();

          // wait for thread to enter
          while (!IsListening) 
          {
            VY();
          }

        }
        catch (ExceptionFormatter af) 
        {
          // Any failure here stops the listener again before rethrowing.
          Stop();
          throw af;
        }
      }
      else 
      {
        if (IsListening) 
        {
          Stop();
        }
      }        

    }

    /// <summary>
    /// Returns the next port after q from the list, or -1 when none is left. A single entry is
    /// returned when it is greater than q. A low-high entry returns its low end when that exceeds
    /// q, otherwise q + 1 while q is below high. For "5000,6000-6002": q -1 gives 5000, 5000 gives
    /// 6000, 6000 gives 6001, 6001 gives 6002, and 6002 gives -1. Empty entries and entries that
    /// fail to parse are skipped.
    /// </summary>
    private static int NextPort(string o, int q)
    {
      string[] x = CertificateConverter.W(o, ",", true);
      int ah = 0;
      for (; ah < x.Length; ah ++)
      {
        if (x[ah].Length == 0)
          continue;
        string[] ai = CertificateConverter.W(x[ah], "-", true);
        int aj = 0, ak = 0;
        try
        {
          if (ai.Length > 0)
          {
            aj = int.Parse(ai[0]);
            if (aj > q)
              return aj;
          }
          if (ai.Length > 1)
          {
            ak = int.Parse(ai[1]);
            if (q < ak)
              return q + 1;
          }
          else if (aj == q)
            continue;
        }
        catch (Exception) {}
      }
      return -1;
    }

    protected internal void Stop()
    {
      CloseListener(true);
    }

    protected internal virtual void CloseListener(bool o)
    {
      lock (cvu) 
      {
        if (!IsListening) 
        {
          return;
        }
        // Cleared under the lock before closing, so AcceptLoop treats the resulting Accept
        // exception as the end of its loop.
        IsListening = false;

        if (listenSocket != null)
        {
          try
          {
            // Shutdown and close failures are swallowed so the rest of the teardown still runs.
            listenSocket.Shutdown(SocketShutdown.Receive);
          }
          catch (Exception)
          {}

          try
          {
            listenSocket.Close();
          }
          catch (System.IO.IOException)
          {}
        }

        NetworkHelper.j(cvu);
        // With o true, the call does not return until AcceptLoop has cleared ListenerThread.
        if (o) 
        {
          while (ListenerThread != null) 
          {
            VY();
          }
        }
      }
    }

    protected internal virtual void AcceptLoop()
    {
      // Signals Start that the accept thread is running.
      IsListening = true;

      while (IsListening) 
      {
        try 
        {
          lock (cvu) 
          {
            // Holds off accepting while the derived server is at capacity; the check repeats until
            // a slot frees or listening stops.
            while (!CanAccept() && IsListening)
              NetworkHelper.X(cvu, 0);

            // Exit loop if we're not listening
            if (!IsListening)
              break;
          }

          // Accept blocks outside the lock so that Stop and other locked methods can run
          // meanwhile; closing the socket makes it throw.
          Socket o = listenSocket.Accept();
          lock (cvu) 
          {
            try 
            {
              // A refused connection is shut down and closed here, and failures while closing are
              // ignored.
              if (!HandleConnection(o)) 
              {
                try 
                {
                  o.Shutdown(SocketShutdown.Both);
                } 
                catch (Exception) 
                {}
                try 
                {
                  o.Close();
                } 
                catch (Exception) 
                {}
              }
            }
            catch (Exception x) 
            {
              // An exception from HandleConnection also closes the socket; it is then reported
              // through Pt with code 0 and passed to s.
              try 
              {
                o.Shutdown(SocketShutdown.Both);
              } 
              catch (Exception) 
              {}
              try 
              {
                o.Close();
              } 
              catch (Exception) 
              {}
              string ah = "Listening error: " + ExceptionFormatter.u(x);
              Pt(0, ah);
              s(x);
            }
          }
        }
        catch (SocketException) 
        {
          // Ignore an abort
        }
        catch (System.IO.IOException) 
        {
          // Ignore an abort
        }
        catch (Exception x) 
        {
          // Other exceptions are reported, and the loop goes on while IsListening stays true.
          Pt(0, ExceptionFormatter.u(x));
        }
      }

      // Cleanup after the loop drops the socket reference under the lock; ListenerThread is
      // cleared last, which releases CloseListener(true).
      lock (cvu) 
      {
        listenSocket = null;
        NetworkHelper.j(cvu);
      }

      ListenerThread = null;
    }

  }

}
