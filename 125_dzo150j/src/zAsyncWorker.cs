/*
 * Accepts TCP clients and runs each connection through a length-prefixed, sequence-numbered packet
 * protocol with a greeting, a salted password check and command dispatch. Ghm passes every
 * connection event to the server object, keyed by its connection id, and can drop one first data
 * chunk that matches a fixed four-byte pattern. GhS buffers incoming bytes under the lock H, cuts
 * out each complete packet, lets the GZq protocol object answer it, and sends the reply over its
 * socket or through the server when it has no socket. Ghy binds a listening socket, stepping
 * through an optional port range when binding fails, and runs an accept loop on its own thread
 * that hands each client to MH and closes clients that MH refuses.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.Security.Cryptography;
using System.Threading;

namespace dzo150j {
  #region zAsyncWorker

  /// <summary>
  /// Per-connection adapter: each event override passes the connection id B, with the event's
  /// arguments, to the matching method on the Ght server.
  /// </summary>
  internal class Ghm : GhO, System.ICloneable {
    private Ght server = null;
    /// <summary>
    /// Set to 16 in the constructor when cot is true. Any positive value arms the one-time check in
    /// qL, and the first call to qL clears it.
    /// </summary>
    private int sslProbe = 0;
    protected internal bool cou = false;
    protected internal string B = null;

    #region Constructor

    internal Ghm(Ght server, Socket socket, object state, string connectionId): base(null, socket, state) {
      this.server = server; this.sslProbe = this.cot ? 16 : 0; this.B = connectionId;
    }

    #endregion

    #region Response & Request Interface

    public override void Mq(bool value) {
      this.cou = value;
    }

    public override bool Ma() {
      bool value = this.cou;
      return value;
    }

    public string j() {
      string connectionId = this.B;
      return connectionId;
    }

    public override void qe(int code, string message) {
      this.server.m(this.B, code, message);
    }

    public override void MO() {
      this.server.k(this.B);
    }

    public override void qL(byte[] data, bool last) {
      // Data is forwarded unless the probe is armed and the first four bytes are exactly 20, 0, 0,
      // 12. Only a matching chunk is dropped.
      bool forward = this.sslProbe <= 0 || data[0] != 20 || data[1] != 0 || data[2] != 0 || data[3] != 12;
      // Both branches reset the probe, so at most the first chunk received can ever be dropped.
      if (!forward) {
        this.sslProbe = 0;
      }
      else {
        this.sslProbe = 0;
        this.server.s(this.B, data, last);
      }
    }

    public override void qb(int code, string message) {
      this.server.X(this.B, code, message);
    }

    public override void qf(int code, string message) {
      this.server.j(this.B, code, message);
    }

    public override void J(byte[] encoded, string subject, string issuer, string status, bool[] accept) {
      this.server.O(this.B, encoded, subject, issuer, status, accept);
    }

    public override void MK(string text) {
      this.server.G(this.B, text);
    }

    #endregion

    #region ICloneable Members

    public object Clone() {
      // Cloning is refused with Gup code 702 rather than copying the connection.
      throw new Gup(702, "Clone is not supported by Connection.");
    }

    #endregion
  }

  internal abstract class GhS: Ghm {
    /// <summary>
    /// Set only when the server passed in is a Ghq. The logging helpers P, t and F(object) do
    /// nothing when it is null.
    /// </summary>
    protected internal Ghq C;
    private int connectionNumber;
    private GZq protocol;
    private GZZ session;
    /// <summary>
    /// The current packet sequence number. ProcessInput copies it from each packet header, and
    /// HandlePacket advances it around building the reply.
    /// </summary>
    private byte sequence;
    private GjO inputBuffer;
    /// <summary>
    /// A reply that has been built but not yet written. SendPending and FlushResponse build a new
    /// reply only while this is null, so an unsent reply is not replaced.
    /// </summary>
    private byte[] pendingResponse;
    private GNu connectedAt;
    private GNu lastActivity;
    private bool authenticated;
    private bool sslEnabled;
    private bool sslRequested;
    private byte[] scramble;
    /// <summary>
    /// 0 means no TLS handshake, 1 means a handshake has been started and packet draining in qL
    /// pauses, and 2 means qe has reported it finished.
    /// </summary>
    private int sslState;
    protected internal DWW cpe;
    protected internal GaZ cpf;
    protected internal bool cpg;
    private bool closed;
    /// <summary>
    /// Decides whether SendPending writes replies with F(data, 1) or hands them to C.s.
    /// </summary>
    private bool hasSocket;

    private static object idLock = new object();
    /// <summary>
    /// Shared by all connections and changed only while holding idLock.
    /// </summary>
    private static int lastId = 0;

    #region Abstract Methods

    internal abstract GNq Md();
    internal abstract GNh MH();

    #endregion

    #region Constructor

    public GhS(Ght server, Socket socket, string connectionId): base(server, socket, connectionId, connectionId) {
      if (server is Ghq) {
        this.C = (Ghq)server;
      }
      // Later passed to protocol.I when the greeting packet is built.
      this.connectionNumber = GhS.NextConnectionId();
      this.protocol = null;
      this.session = null;
      this.sequence = 0;
      this.inputBuffer = null;
      this.pendingResponse = null;
      this.connectedAt = this.lastActivity = null;
      this.authenticated = false;
      this.sslEnabled = false;
      this.sslRequested = false;
      this.sslState = 0;
      this.scramble = null;
      this.cpe = null;
      this.cpf = null;
      this.cpg = false;
      this.closed = false;
      this.hasSocket = socket != null;
    }

    #endregion

    #region Authentication

    /// <summary>
    /// Must succeed before any input is processed, because ProcessInput and HandlePacket call the
    /// protocol object. A GZy from either constructor makes it return false and leaves the fields
    /// as they were.
    /// </summary>
    public virtual bool h(bool useSsl) {
      this.sslEnabled = useSsl;
      this.connectedAt = this.lastActivity = GNu.k();
      bool created;
      try {
        this.protocol = new GZq(useSsl, this);
        this.session = new GZZ(this.C.X(), this);
        created = true;
      }
      catch (GZy) {
        created = false;
      }
      return created;
    }

    public bool o() {
      bool value = this.C.m();
      return value;
    }

    public GZZ U() {
      GZZ value = this.C.X();
      return value;
    }

    public GZZ l() {
      GZZ value = this.session;
      return value;
    }

    public byte[] W() {
      byte[] value = this.scramble;
      return value;
    }

    public void P(byte[] value) {
      this.scramble = value;
    }

    /// <summary>
    /// Returns attribute names in the sorted order set by LoadAttributes. It gives an empty array
    /// when C is null or no account is bound, and an empty string for any null entry.
    /// </summary>
    public string[] h() {
      if (this.C == null) {
        return new string[0];
      }
      this.LoadAttributes();
      string[] names = new string[this.cpf == null ? 0 : this.cpf.N()];
      for (int index = 0; index < names.Length; index++) {
        Ghf attribute = (Ghf)this.cpf.o(index);
        names[index] = attribute == null ? "" : attribute.j();
      }
      return names;
    }

    /// <summary>
    /// Linear scan that compares names with Gja.r. It returns null for a null name, when no
    /// attributes are loaded, or when nothing matches.
    /// </summary>
    public Ghf l(string name) {
      this.LoadAttributes();
      int index = 0;
      while (name != null && this.cpf != null && index < this.cpf.N()) {
        Ghf attribute = (Ghf)this.cpf.o(index);
        if (attribute != null && Gja.r(name, attribute.j())) {
          return attribute;
        }
        index++;
      }
      return null;
    }

    #region Attributes Functions

    private void LoadAttributes() {
      if (this.cpf == null) {
        this.I();
        if (this.cpf == null) {
          return;
        }
        this.cpf.Sort(new AttributeComparer());
        string names = "";
        for (int index = 0; index < this.cpf.N(); index++) {
          names += ((Ghf)(this.cpf.o(index))).j();
        }
        this.C.m(this.B, names.GetHashCode());
      }
    }

    #region AttributeComparer Class

    /// <summary>
    /// Orders by the j() name with string CompareTo. A first argument that is null or not a Ghf
    /// sorts before everything.
    /// </summary>
    private sealed class AttributeComparer: System.Collections.IComparer {
      public int Compare(object first, object second) {
        int result;
        bool valid = first != null && first is Ghf;
        if (!valid) {
          result = -1;
        }
        else {
          valid = second != null && first is Ghf;
          if (!valid) {
            result = 1;
          }
          else {
            result = ((Ghf)first).j().CompareTo(((Ghf)second).j());
          }
        }
        return result;
      }
    }

    #endregion

    #endregion

    #endregion

    #region Response & Request Interface

    public override void qe(int code, string message) {
      // The first completion after a handshake starts moves sslState from 1 to 2 and replaces the
      // message with a fixed success text. Draining in qL can then resume.
      if (this.sslState == 1) {
        this.sslState = 2;
        message = "SSL Handshake OK";
      }
      ((Ght)this.C).m(this.j(), code, message);
    }

    public override void MO() {
      this.FlushResponse();
    }

    public override void qL(byte[] data, bool last) {
      object sync;
      // The whole receive path runs under H. ProcessInput takes the same lock again, which works
      // because Monitor locks are reentrant.
      Monitor.Enter(sync = ((Gfm)this).H);
      try {
        // Raw received bytes are reported to C before they are buffered.
        this.C.r(this.j(), data);
        this.AppendInput(data, false);
        this.SendPending();
        // Keeps draining complete packets until the buffer is empty, a handshake is in progress,
        // or a pass fails to shrink the buffer. For example, 30 bytes holding a 14-byte packet
        // plus 16 bytes of a partial one shrink to 16, the next pass leaves 16, and the loop stops
        // instead of spinning.
        while (this.HasBufferedInput() && this.sslState != 1) {
          int remaining = this.inputBuffer.m();
          this.SendPending();
          if (!this.HasBufferedInput() || this.inputBuffer.m() >= remaining) {
            break;
          }
        }
      }
      finally {
        Monitor.Exit(sync);
      }
    }

    /// <summary>
    /// Writes raw bytes through the base send unless the connection is closed. Failures are
    /// reported with code 2001 and not rethrown.
    /// </summary>
    internal void j(byte[] data) {
      if (!this.closed && data != null) {
        try {
          this.F(data, 1);
        }
        catch (Exception e) {
          this.t(2001, Gup.P(e));
        }
      }
    }

    #region SendTaskData

    /// <summary>
    /// Builds the next reply only if none is pending. It then starts the TLS handshake when SSL is
    /// enabled, the client asked for it, and no handshake has run yet. Finally it writes the
    /// pending reply. The handshake starts after the reply is built and before it is written.
    /// </summary>
    private void SendPending() {
      if (this.pendingResponse == null) {
        try {
          this.pendingResponse = this.ProcessInput();
        }
        catch (Exception e) {
          this.t(2001, Gup.P(e));
        }
      }
      if (this.sslEnabled && this.sslRequested && this.sslState == 0) {
        this.sslState = 1;
        try {
          base.h();
        }
        catch (Exception e) {
          this.t(2001, Gup.P(e));
        }
      }
      // The pending reply is cleared only after a successful write. If the write throws, it stays
      // queued and the next call sends it again.
      if (!this.closed && this.pendingResponse != null) {
        try {
          if (this.hasSocket) {
            this.F(this.pendingResponse, 1);
          }
          else {
            this.C.s(this.j(), this.pendingResponse);
          }
          this.pendingResponse = null;
        }
        catch (Exception e) {
          this.t(2001, Gup.P(e));
        }
      }
    }

    private bool HasBufferedInput() {
      bool value = this.inputBuffer != null && this.inputBuffer.m() > 0;
      return value;
    }

    #endregion

    /// <summary>
    /// Marks the connection closed and releases buffers before reporting the disconnect to C.
    /// </summary>
    public override void qb(int code, string message) {
      this.N();
      this.C.X(this.j(), code, message);
    }

    #endregion

    /// <summary>
    /// Looks up the account with C.A and checks the client's scrambled response with W. On success
    /// it binds the account to cpe and reloads attributes. Otherwise it throws GZt with the GNO.R
    /// error text, naming the user, PG() and any exception message as the reason.
    /// </summary>
    public virtual void c(string client, string user, string database, byte[] response, byte[] salt) {
      this.cpe = null;
      bool granted = false; string reason = null; DWW account = this.C.A(user);
      if (account != null) {
        try {
          if (this.W(account.y(), response, salt)) {
            this.cpe = account;
            this.I();
            granted = true;
          }
        }
        catch (Exception e) {
          reason = Gup.P(e);
        }
      }
      if (!granted) {
        GNO error = GNO.R;
        string format = "Access denied for user '{0}'@'{1}'.{2}";
        object[] args = new object[3];
        args[0] = user; args[1] = this.PG(); args[2] = reason;
        throw new GZt(error.B(GNm.A(format, args)));
      }
    }

    /// <summary>
    /// Empty responses pass only when the decoded stored value is null or empty. Otherwise the
    /// digest is hash(salt followed by stored bytes). Each digest byte is XORed with the matching
    /// response byte, the result is hashed again, and it must equal the stored bytes. A too-short
    /// response or any other exception is reported with code -1 and gives false.
    /// </summary>
    internal bool W(string storedHash, byte[] response, byte[] salt) {
      byte[] expected = DWW.j(storedHash);
      if (response.Length == 0) {
        return expected == null || !(expected.Length > 0);
      }
      if (expected != null) {
        try {
          // With no algorithm name, HashAlgorithm.Create returns the platform's default hash
          // algorithm.
          HashAlgorithm hash = HashAlgorithm.Create();
          GjO buffer = new GjO();
          buffer.Kb(salt);
          buffer.Kb(expected);
          byte[] digest = hash.ComputeHash(buffer.D());
          for (int index = 0; index < digest.Length; index++) {
            digest[index] = (byte)(response[index] ^ digest[index]);
          }
          digest = hash.ComputeHash(digest);
          if (expected.Length == digest.Length) {
            for (int index = 0; index < expected.Length; index++) {
              if (expected[index] != digest[index]) {
                return false;
              }
            }
            return true;
          }
        }
        catch (Exception e) {
          this.t(-1, Gup.P(e));
        }
      }
      return false;
    }

    /// <summary>
    /// Every append refreshes lastActivity. With reset true the buffer is cleared first, which
    /// ProcessInput uses to replace the buffer with the leftover bytes. An IOException from the
    /// write is ignored.
    /// </summary>
    private void AppendInput(byte[] data, bool reset) {
      this.lastActivity = GNu.k();
      if (this.inputBuffer == null) {
        this.inputBuffer = new GjO();
      }
      if (reset) {
        this.inputBuffer.c();
      }
      try {
        this.inputBuffer.Kb(data);
      }
      catch (IOException) {}
    }

    /// <summary>
    /// Like SendPending, but it never starts a handshake and always writes through the socket path.
    /// </summary>
    private void FlushResponse() {
      try {
        if (this.pendingResponse == null) {
          this.pendingResponse = this.ProcessInput();
        }
        if (!this.closed && this.pendingResponse != null) {
          this.F(this.pendingResponse, 1);
        }
        this.pendingResponse = null;
      }
      catch (Exception e) {
        this.t(2001, Gup.P(e));
      }
    }

    /// <summary>
    /// On the very first call the buffer is null. The method creates it and returns the greeting by
    /// calling HandlePacket with null. After that it returns at most one reply per call, for the
    /// first complete packet in the buffer.
    /// </summary>
    private byte[] ProcessInput() {
      object sync;
      Monitor.Enter(sync = ((Gfm)this).H);
      try {
        if (this.inputBuffer == null) {
          this.inputBuffer = new GjO();
          return this.HandlePacket(null);
        }
        if (this.inputBuffer.m() > 0) {
          byte[] data = this.inputBuffer.D();
          int[] header = new int[2];
          try {
            this.protocol.m(data, header);
          }
          catch (GZy e) {
            this.t(GNO.Y.E(), Gup.P(e));
            // A header that cannot be parsed gives an error reply numbered one past the current
            // sequence, and the buffer is left unchanged.
            return this.protocol.h((byte)(this.sequence + 1), GNO.Y.B(Gup.P(e)));
          }
          // The packet is the length from header[0] plus four more bytes. For example, header[0] =
          // 10 with 20 buffered bytes gives a 14-byte packet and 6 leftover bytes.
          int packetLength = header[0] + 3 + 1;
          this.sequence = (byte)header[1];
          // If fewer bytes are buffered than the packet needs, nothing is consumed and null is
          // returned, so the method waits for more data.
          if (packetLength <= data.Length) {
            byte[] packet = new byte[packetLength];
            byte[] rest = new byte[data.Length - packetLength];
            Gaa.B(data, 0, packet, 0, packetLength);
            Gaa.B(data, packetLength, rest, 0, data.Length - packetLength);
            this.AppendInput(rest, true);
            return this.HandlePacket(packet);
          }
        }
      }
      finally {
        Monitor.Exit(sync);
      }
      return null;
    }

    /// <summary>
    /// Runs under H so that it cannot interleave with ProcessInput. After this call, SendPending
    /// and FlushResponse no longer write.
    /// </summary>
    public void N() {
      object sync;
      Monitor.Enter(sync = ((Gfm)this).H);
      try {
        this.closed = true;
        if (this.protocol != null) {
          this.protocol.N();
        }
        this.protocol = null;
        this.pendingResponse = null;
        if (this.inputBuffer != null) {
          try {
            this.inputBuffer.Kq();
          }
          catch (System.IO.IOException) {}
          this.inputBuffer = null;
        }
      }
      finally {
        Monitor.Exit(sync);
      }
    }

    internal GNu D() {
      GNu value = this.connectedAt;
      return value;
    }

    /// <summary>
    /// Always allows; the three arguments are ignored here.
    /// </summary>
    public virtual bool m(string first, string second, string third) {
      bool allowed = true;
      return allowed;
    }

    /// <summary>
    /// A real packet advances the sequence before the reply is built, and the finally block
    /// advances it again. For example, a client packet numbered 0 gets a reply numbered 1, and the
    /// next client packet is expected as 2. The greeting, with a null packet, uses the current
    /// number unchanged.
    /// </summary>
    private byte[] HandlePacket(byte[] packet) {
      if (packet != null) {
        this.sequence++;
      }
      byte[] response;
      try {
        GNO error = null;
        // Before authentication, a null packet asks for the greeting. Any other packet goes to
        // protocol.Q, and bit 2048 of protocol.A() records whether the client requested SSL.
        if (!this.authenticated) {
          if (packet == null) {
            try {
              return this.protocol.I(this.sequence, this.connectionNumber);
            }
            catch (GZy e) {
              error = GNO.d.B(Gup.P(e));
            }
          }
          else {
            bool accepted = false;
            try {
              accepted = this.protocol.Q(packet);
              this.sslRequested = (this.protocol.A() & 2048) == 2048;
            }
            catch (GZy e) {
              error = GNO.d.B(Gup.P(e));
            }
            catch (GZt e) {
              error = e.B();
            }
            if (error == null) {
              this.authenticated = accepted;
              // A packet that is neither accepted nor an error produces no reply, and the
              // connection stays unauthenticated.
              if (!this.authenticated) {
                return null;
              }
              return this.protocol.r(this.sequence, false);
            }
          }
        }
        else {
          // After authentication every packet is parsed as a command and logged through P. Type 3
          // logs its text, type 22 logs its name and text, and type 1 logs its name, calls PR and
          // sends no reply.
          try {
            GZW command = this.protocol.k(packet);
            if (command != null) {
              int type = command.o();
              if (type == 3) {
                this.P(0, command.m());
              }
              else if (type == 22) {
                this.P(0, GZW.W(type) + ":" + command.m());
              }
              else if (type == 1) {
                this.P(0, GZW.W(type));
                this.PR();
                return null;
              }
              else {
                this.P(0, GZW.W(type));
              }
            }
            return this.protocol.c(this.sequence, command);
          }
          catch (GZy e) {
            error = GNO.Y.B(Gup.P(e));
          }
        }
        // Errors produce an error packet using the already advanced sequence and are also reported
        // with code 2002.
        if (error != null) {
          response = this.protocol.h(this.sequence, error);
          this.t(2002, error.D());
        }
        else {
          response = this.protocol.h(this.sequence, GNO.Y);
          this.t(2002, GNm.A("Unknown command.", new object[0]));
        }
      }
      finally {
        this.sequence++;
      }
      return response;
    }

    /// <summary>
    /// P sends log messages to C.m, t sends error reports to C.N, and F(object) sends values to
    /// C.D. All three do nothing when C is null.
    /// </summary>
    internal void P(int code, string message) {
      if (this.C != null) {
        this.C.m(this.j(), code, message);
      }
    }

    internal void t(int code, string message) {
      if (this.C != null) {
        this.C.N(this.j(), code, message);
      }
    }

    internal void F(object value) {
      if (this.C != null) {
        this.C.D(this.j(), value);
      }
    }

    #region Attributes Functions

    /// <summary>
    /// Rebuilds cpf from C.r for the bound account, leaving it null when no account is bound.
    /// </summary>
    protected internal virtual void I() {
      this.cpf = null;
      if (this.cpe != null) {
        this.cpf = new GaZ();
        GaX<Ghf> attributes = this.C.r(this.cpe.l());
        foreach (Ghf attribute in attributes) {
          this.cpf.Add(attribute);
        }
      }
    }

    /// <summary>
    /// Clears the cached attributes so that the next LoadAttributes fetches them again.
    /// </summary>
    internal void A() {
      this.cpg = false;
      this.cpf = null;
    }

    #endregion

    internal DWW t() {
      DWW account = this.cpe;
      return account;
    }

    /// <summary>
    /// Ids run from 1 to 16777215 and then wrap. When lastId is 16777215 it is reset to 0 and the
    /// id returned is 1.
    /// </summary>
    private static int NextConnectionId() {
      int id;
      object sync;
      Monitor.Enter(sync = GhS.idLock);
      try {
        if (GhS.lastId >= 16777215) {
          GhS.lastId = 0;
        }
        id = GhS.lastId = GhS.lastId + 1;
      }
      finally {
        Monitor.Exit(sync);
      }
      return id;
    }
  }

  #endregion

  #region zAsyncContext

  /// <summary>
  /// Base for a listening server. o(true) binds and starts the accept thread, and A or m stops it.
  /// </summary>
  internal abstract class Ghy: GhO {

    /// <summary>
    /// The accept thread. l sets it to null as it exits, and A(true) waits for that.
    /// </summary>
    public System.Threading.Thread E = null;

    private Socket listenSocket = null;

    #region Abstract Methods

    protected internal abstract bool MM();

    protected internal abstract bool MH(Socket p0);

    #endregion

    /// <summary>
    /// Exclusive-bind flag, default true. It sets ExclusiveAddressUse and, inverted, ReuseAddress
    /// on the listening socket.
    /// </summary>
    protected internal bool w = true;

    /// <summary>
    /// Listen backlog. Zero means 50.
    /// </summary>
    protected internal int g = 0;

    /// <summary>
    /// True while listening. The accept thread sets it, A clears it, and o(true) spins until it is
    /// set.
    /// </summary>
    protected internal bool t = false;

    /// <summary>
    /// When no local host is configured, Mi reports the machine host from o() instead of an empty
    /// string.
    /// </summary>
    protected internal bool cpi = false;

    /// <summary>
    /// Lets o(true) fall back to the address from GaB.X() when the first socket could not be
    /// created and no host is set.
    /// </summary>
    protected internal bool j = false;

    /// <summary>
    /// Comma-separated entries, each a single port or "low-high". An empty value means only the
    /// configured port is tried.
    /// </summary>
    private string portRange = "";

    /// <summary>
    /// Stays -1 until a port from the range is chosen. It then holds the last port tried or bound,
    /// which the next bind failure advances from.
    /// </summary>
    private int boundPort = -1;

    #region Constructor

    internal Ghy(object owner, object state): base(owner, state) {}

    #endregion

    #region Async Context Server Methods

    /// <summary>
    /// Handles the BindExclusively setting. When D() is true it returns the current flag as text;
    /// otherwise it stores I() into the flag. All other settings go to the base.
    /// </summary>
    protected internal override string dT(GuD setting) {
      if (setting.l("BindExclusively")) {
        if (setting.D()) {
          return "" + this.F();
        }
        this.N(setting.I());
      }
      else {
        return base.dT(setting);
      }
      return "";
    }

    #region Local Port Management

    /// <summary>
    /// Changing the port is refused with Gup code 106 while listening.
    /// </summary>
    public override void Md(int port) {
      object sync;
      Monitor.Enter(sync = ((Gfm)this).H);
      try {
        if (this.t) {
          throw new Gup(106, "Cannot change LocalPort when Listening is true.");
        }
        base.Md(port);
      }
      finally {
        Monitor.Exit(sync);
      }
    }

    /// <summary>
    /// While listening it reports the port the socket actually bound, which can differ from the
    /// configured one when a range is used.
    /// </summary>
    public override int MK() {
      int port;
      object sync;
      Monitor.Enter(sync = ((Gfm)this).H);
      try {
        port = this.t ? Gul.N(this.listenSocket) : base.MK();
      }
      finally {
        Monitor.Exit(sync);
      }
      return port;
    }

    #endregion

    #region Local Host Management

    public override void MO(string host) {
      object sync;
      Monitor.Enter(sync = ((Gfm)this).H);
      try {
        if (this.t) {
          throw new Gup(107, "Cannot change LocalHost when Listening is true.");
        }
        this.H = host; this.cnn.h(Gui.F(host));
      }
      finally {
        Monitor.Exit(sync);
      }
    }

    /// <summary>
    /// Order: the bound socket address while listening, then the configured host, then the machine
    /// host if cpi is set, otherwise an empty string.
    /// </summary>
    public override string Mi() {
      string host;
      object sync;
      Monitor.Enter(sync = ((Gfm)this).H);
      try {
        if (this.t) {
          host = Gul.k(this.listenSocket);
        }
        else if (this.H != null && this.H.Length > 0) {
          host = this.H;
        }
        else if (this.cpi) {
          host = this.o();
        }
        else {
          host = "";
        }
      }
      finally {
        Monitor.Exit(sync);
      }
      return host;
    }

    protected internal virtual string o() {
      string host = Gul.o();
      return host;
    }

    #endregion

    public void N(bool value) {
      this.w = value;
    }

    public bool F() {
      bool value = this.w;
      return value;
    }

    /// <summary>
    /// Listening is restarted if it is already active. The certificate check rejects activation
    /// with Gup code 282 when cot is true, B() is 1 and no certificate is set.
    /// </summary>
    public virtual void o(bool listen) {
      // Listen

      if (listen) {
        if (this.t) {
          this.m();
        }
        ((GhO)this).t();

        // Validate Certificate
        if (this.cot && this.B() == 1 && this.Mq() == null) {
          string text = "A valid certificate is required before the server can be activated.";
          throw new Gup(282, text);
        }

        IPAddress address = null;
        string localHost = this.Mi();
        int localPort = this.MK();
        Exception error = null;
        string message;

        try {
          // Starts from the wildcard address of the family that base.F() selects. When a named
          // host is given, the first resolved address of that family wins. If none matches, the
          // last listed address is kept, so a list of two IPv6 addresses stays on the second.
          address = base.F() ? IPAddress.IPv6Any : IPAddress.Any;
          if (localHost.Length > 0 && string.Compare(localHost, "localhost", true) != 0) {
            IPHostEntry entry = System.Net.Dns.GetHostByName(localHost);
            for (int index = 0; index < entry.AddressList.Length; index++) {
              address = entry.AddressList[index];
              if (entry.AddressList[index].AddressFamily == (base.F() ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork)) {
                break;
              }
            }
          }
          this.listenSocket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
        }
        catch (Exception e) {
          this.listenSocket = null;
          error = e;
        }

        try {
          if (this.listenSocket == null && (localHost == null || localHost.Length == 0) && this.j) {
            address = GaB.X();
            this.listenSocket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
          }
        }
        catch (Exception e) {
          this.listenSocket = null;
          error = e;
        }

        // The thrown code is the socket error code when the cause was a SocketException, and 0
        // otherwise.
        if (this.listenSocket == null) {
          message = "Could not create server socket";
          if (error != null) {
            message = message + ": " + Gup.P(error);
          }
          else {
            message += ".";
          }
          throw new Gup(error is System.Net.Sockets.SocketException ? ((System.Net.Sockets.SocketException)error).ErrorCode : 0, message);
        }

        try {
          // ExclusiveAddressUse is set only when the Mono runtime type is absent. ReuseAddress is
          // always set to the opposite of the exclusive flag.
          if (Type.GetType("Mono.Runtime", false) == null) {
            this.listenSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ExclusiveAddressUse, this.w ? 1 : 0);
          }
          this.listenSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, this.w ? 0 : 1);
        }
        catch (Exception e) {
          this.listenSocket = null;
          message = "Could not configure server socket: " + Gup.P(e);
          throw new Gup(e is System.Net.Sockets.SocketException ? ((System.Net.Sockets.SocketException)e).ErrorCode : 0, message);
        }

        // With a range, the first start binds the range's first port instead of the configured
        // one, and later starts reuse the last port chosen.
        if (this.portRange != null && this.portRange.Length > 0) {
          if (this.boundPort == -1) {
            this.boundPort = Ghy.NextPortInRange(this.portRange, this.boundPort);
          }
          localPort = this.boundPort;
        }

        // Bind and start listen
        while (true) {
          try {
            this.listenSocket.Bind(new System.Net.IPEndPoint(address, localPort));
            this.listenSocket.Listen(this.g == 0 ? 50 : this.g);
            this.boundPort = localPort;
            break;
          }
          catch (Exception e) {
            int code = Gup.k(e);
            message = "Could not bind server socket: " + Gup.P(e);
            if (this.portRange == null || this.portRange.Length == 0 || (this.boundPort = Ghy.NextPortInRange(this.portRange, this.boundPort)) == -1) {
              this.listenSocket = null;
              throw new Gup(code, message);
            }
            localPort = this.boundPort;
            this.qf(code, message);
          }
        }

        // Create listener thread
        try {
          // The new thread sets t in l, and this thread spins on UU until then. A Gup thrown while
          // waiting stops listening before it is rethrown.
          this.E = new Thread(new ThreadStart(this.l));
          this.E.Start();
          while (!this.t) {
            this.UU();
          }
        }
        catch (Gup e) {
          this.m();
          throw e;
        }
      }
      else {
        if (this.t) {
          this.m();
        }
      }
    }

    /// <summary>
    /// Returns the first range start above current, or current + 1 while current is below that
    /// range's end, or -1. For "8000-8002,9000": -1 gives 8000, 8000 gives 8001, 8002 gives 9000,
    /// and 9000 gives -1. Entries that fail to parse are skipped.
    /// </summary>
    private static int NextPortInRange(string ranges, int current) {
      string[] parts = Gui.s(ranges, ",", true);
      for (int index = 0; index < parts.Length; index++) {
        if (parts[index].Length == 0) {
          continue;
        }
        string[] bounds = Gui.s(parts[index], "-", true);
        try {
          if (bounds.Length > 0) {
            int first = int.Parse(bounds[0]);
            if (first > current) {
              return first;
            }
          }
          if (bounds.Length > 1) {
            int last = int.Parse(bounds[1]);
            if (current < last) {
              return current + 1;
            }
          }
        }
        catch (Exception) {}
      }
      return -1;
    }

    /// <summary>
    /// Stops listening and waits for the accept thread to finish.
    /// </summary>
    protected internal void m() {
      this.A(true);
    }

    /// <summary>
    /// Does nothing when not listening. It clears t first, so the accept loop exits once the closed
    /// socket makes Accept fail. It then signals waiters on H through Gul.W, and with wait true it
    /// spins until the thread has cleared E.
    /// </summary>
    protected internal virtual void A(bool wait) {
      object sync;
      Monitor.Enter(sync = ((Gfm)this).H);
      try {
        if (!this.t) {
          return;
        }
        this.t = false;
        if (this.listenSocket != null) {
          try {
            this.listenSocket.Shutdown(SocketShutdown.Receive);
          }
          catch (Exception) {}
          try {
            this.listenSocket.Close();
          }
          catch (System.IO.IOException) {}
        }
        Gul.W(((Gfm)this).H);
        if (wait) {
          while (this.E != null) {
            this.UU();
          }
        }
      }
      finally {
        Monitor.Exit(sync);
      }
    }

    /// <summary>
    /// While t holds, it waits under H for MM() to allow another client, then accepts outside the
    /// lock. Each client goes to MH under H, and clients that are refused or cause an exception are
    /// shut down and closed. Accept errors after close end the loop quietly.
    /// </summary>
    protected internal virtual void l() {
      // Accept loop

      object sync;
      this.t = true;
      while (this.t) {
        Monitor.Enter(sync = ((Gfm)this).H);
        try {
          while (!this.MM() && this.t) {
            Gul.o(((Gfm)this).H, 0);
          }
          if (!this.t) {
            break;
          }
        }
        finally {
          Monitor.Exit(sync);
        }
        try {
          Socket client = this.listenSocket.Accept();
          Monitor.Enter(sync = ((Gfm)this).H);
          try {
            try {
              if (!this.MH(client)) {
                try {
                  client.Shutdown(SocketShutdown.Both);
                }
                catch (Exception) {}
                try {
                  client.Close();
                }
                catch (Exception) {}
              }
            }
            catch (Exception e) {
              try {
                client.Shutdown(SocketShutdown.Both);
              }
              catch (Exception) {}
              try {
                client.Close();
              }
              catch (Exception) {}
              string message = "Listening error: " + Gup.P(e);
              // Handler exceptions are reported through qf and also passed to h.
              this.qf(0, message); this.h(e);
            }
          }
          finally {
            Monitor.Exit(sync);
          }
        }
        catch (System.Net.Sockets.SocketException) {}
        catch (IOException) {}
        catch (Exception e) {
          this.qf(0, Gup.P(e));
        }
      }
      // On exit the socket reference is dropped and waiters on H are signalled. E is cleared last,
      // which releases A(true).
      Monitor.Enter(sync = ((Gfm)this).H);
      try {
        this.listenSocket = null; Gul.W(((Gfm)this).H);
      }
      finally {
        Monitor.Exit(sync);
      }
      this.E = null;
    }

    #endregion
  }
  #endregion
}
