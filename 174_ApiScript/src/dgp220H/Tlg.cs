using System;
using System.Collections;

namespace dgp220H {  internal sealed class Tlg : XZ, Xu {

  // public:

  // Class constructor. Needs the listener to notify and the settings that select
  // the transport used for requests.
  public Tlg(Object c, Object d, Tlq settings) : base() {
    this.settings = settings;
    if (c is TyD) {
      listener = (TyD) c;
    }
    if (this.settings.T() == 3) {
      socket = null;
      http = new lKc(this, d);
      http.nl(true);
    }
    else {
      http = null;
      socket = new lKO(this, d);
      if (this.settings.T() == 2) {
        socket.nl(true);
      }
    }
  }

  // Returns the active state of this control.
  public bool K() {
    return active;
  }

  // Activate or deactivate the control. Activating an already active control
  // results in an exception.
  public void T(bool value) {
    if (K() && value) {
      throw new TNK(104, "Control is already Active.");
    }
    if (socket != null) {
      socket.HV(((lKi) settings).Q());
    }
    if (http != null) {
      http.HV(((lKi) settings).Q());
    }
    active = value;
    buffers = new System.Collections.Hashtable();
  }

  public void p(byte[] packet, int length) {
    // Return immediately if there is no packet to send.
    if ((packet == null) || (length == 0)) {
      return;
    }
    // Host address and port for each packet sent by the caller.
    string host = settings.ah();
    int port = settings.aQ();
    // Extend array with 2-byte length field at the front for DNS TCP packets.
    if (socket != null) {
      byte[] lengthField = TDD.PF(length, 2);
      packet = TDD.PL(lengthField, packet);
      length += 2;
      socket.Hl(0);
      if (socket.ES()) {
        if (!socket.EL().Equals(host) || socket.Ep() != port) {
          SetConnected(false);
          socket.Sh(host);
          socket.SV(port);
          SetConnected(true);
        }
      }
      else {
        socket.rE(settings.aa());
        socket.rM(settings.aV());
        socket.Sh(host);
        socket.SV(port);
        SetConnected(true);
      }
      socket.Y(packet, 0, length);
    }
    else if (http != null) {
      if (settings.D() == 0) {
        http.vs(settings.Q());
        http.f(packet, 0, length);
        http.vG("application/dns-message");
        http.vk("application/dns-message");
        http.vy(2);
      }
      else if (settings.D() == 1) {
        http.vs(TDD.PQ(settings.Q() + "?dns=" + TDD.a(packet), new char[] {'='}));
        http.vk("application/dns-message");
        http.vy(1); // GET request.
      }
      else if (settings.D() == 2) {
        string url = settings.Q() + "?name=" + settings.I() + "&ct=application/dns-json&do=false&cd=1" + "&type=" + settings.G();
        http.vs(url);
        http.vy(1);
      }
      Receive(http.Xp(), http.EL(), http.Ep());
    }
  }

  // Connect or disconnect the socket transport, using a temporary timeout of 60
  // and restoring the configured timeout afterwards.
  private void SetConnected(bool connected) {
    socket.HV(60);
    socket.rN(connected);
    socket.HV(((lKi) settings).Q());
  }

  // Open request connection.
  public void B() {
    if (socket != null) {
      socket.z();
    }
    if (http != null) {
      http.X();
    }
  }

  // Shut down the request connection of the active transport.
  public void U() {
    if (socket != null) {
      socket.tJ();
    }
    if (http != null) {
      http.tJ();
    }
  }

  // Give processing time to the active transport.
  public void Y() {
    if (socket != null) {
      socket.X();
    }
    if (http != null) {
      ((lKi) http).X();
    }
  }

  private void Receive(byte[] data, string host, int port) {
    string key = host + ":" + port;
    // Do not create the dictionary key/value pair more than once.
    TDc buffer;
    if (!buffers.ContainsKey(key)) {
      buffer = new TDc();
      TDu.Y(buffers, key, buffer);
    }
    else {
      buffer = (TDc) TDu.R(buffers, key);
    }
    // Append the received bytes to the buffer of this host.
    buffer.D(data);
    if (socket != null) {
      int packetLength = TDD.K(buffer.Y(), 0, 2); // Expect a 2-byte length field.
      if (buffer.U() - 2 >= packetLength) {
        // Notify client of another packet.
        byte[] packet = new byte[packetLength];
        Array.Copy(buffer.Y(), 2, packet, 0, packetLength); // skip length field
        settings.Od(packet, host, port);
        // Remove the packet that was just notified, including its length field.
        buffer.a(0, packetLength + 2);
        try {
          socket.v(false, false);
        }
        catch (TNK) {
        }
      }
    }
    else if (http != null) {
      // Notify client of the whole response.
      settings.Od(buffer.Y() /* no length field */, host, port);
      // Reset HTTP Object for next request.
      try {
        http.v(false, false);
      }
      catch (TNK) {
      }
      buffer.R();
    }
  }

  public void A(int code, string description) {
  }

  public void s(string host, int port, string description) {
  }

  public void b() {
  }

  public void b(int code, string description) {
  }

  public void g(byte[] data, bool last) {
    Receive(data, socket.EL(), socket.Ep());
  }

  public void k(int code, string description) {
    if (listener != null) {
      listener.gZ(code, description);
    }
  }

  public void s(string message) {
    if (listener != null) {
      if (socket != null) {
        listener.EA(socket.Ef(), socket.Ep(), message);
      }
      if (http != null) {
        listener.EA(http.EL(), http.Ep(), message);
      }
    }
  }

  public void F(byte[] certificate, string subject, string issuer, string status, bool[] accept) {
    if (listener != null) {
      if (socket != null) {
        listener.O(socket.EL(), socket.Ep(), certificate, subject, issuer, status, accept);
      }
      if (http != null) {
        listener.O(http.EL(), http.Ep(), certificate, subject, issuer, status, accept);
      }
    }
  }

  // Listener notified of transport events.
  private TyD listener = null;

  // Settings of this control; also receives the resolved packets.
  private Tlq settings = null;
  private lKO socket = null;
  private lKc http = null;
  private System.Collections.Hashtable buffers = new System.Collections.Hashtable();
  private bool active = false;
}}
