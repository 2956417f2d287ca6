/*
 * Serves one client over a length-prefixed packet protocol. eq appends incoming bytes to
 * inputBuffer, ReadResponse cuts off one complete packet at a time, and HandlePacket turns it into
 * a reply through protocol. The reply is written to the socket or, when there is no socket, passed
 * to cjo. Before login, packets form the handshake, which j and Q check; after login they are
 * commands, logged through c. D(bool) must run first because it creates protocol, and D() tears
 * this state down.
 */
using System;
using System.Collections;
using System.Net.Sockets;

namespace rno150J {
internal abstract class XMM : XMY {
	protected internal XSp cjo = null;
	private int connectionId = 0;
	private pWp protocol = null;
	private pWJ handler = null;
	private byte sequence = 0;
	private XOX inputBuffer = null;
	/// <summary>
	/// Holds a reply that is built but not yet sent. A new packet is only read while this is null,
	/// and a failed send leaves it set for the next attempt.
	/// </summary>
	private byte[] pendingResponse = null;
	private XSH createdAt = null, lastActivity = null;
	private bool loggedIn = false;
	private bool sslAllowed = false;
	private bool sslRequested = false;
	private byte[] tag = null;
	private static object idLock = new object();
	private static int lastId = 0;
	/// <summary>
	/// Handshake state: 0 before any handshake, 1 once ProcessInput starts it, and 2 after eW sees
	/// it complete; while it is 1, eq stops draining the buffer.
	/// </summary>
	private int sslState = 0;
	protected internal pWC e = null;
	protected internal XFb a = null;
	protected internal bool cju = false;
	private bool closed = false;
	private bool hasSocket = false;

	public XMM(XMZ server, System.Net.Sockets.Socket socket, string connectionName) : base(server, socket, connectionName, connectionName) {
		if (server is XSp) {
			cjo = (XSp)server;
		}
		connectionId = NextConnectionId();
		protocol = null;
		handler = null;
		sequence = 0;
		inputBuffer = null;
		pendingResponse = null;
		createdAt = lastActivity = null;
		loggedIn = false;
		sslAllowed = false;
		sslRequested = false;
		sslState = 0;
		tag = null;
		e = null;
		a = null;
		cju = false;
		closed = false;
		hasSocket = (socket != null);
	}
	public virtual bool D(bool useSsl) {
		sslAllowed = useSsl;
		createdAt = lastActivity = XSH.f();
		try {
			protocol = new pWp(useSsl, this);
			handler = new pWJ(cjo.c(), this);
			return true;
		} catch (XZS) {
			return false;
		}
	}
	public bool T() {
		return cjo.l();
	}
	public pWJ A() {
		return cjo.c();
	}
	public pWJ K() {
		return handler;
	}
	public byte[] v() {
		return tag;
	}
	public void l(byte[] value) {
		tag = value;
	}
	/// <summary>
	/// Builds the entry list on demand; a null entry gives an empty name.
	/// </summary>
	public string[] l() {
		if (cjo != null) {
			EnsureEntries();
			int index;
			string[] names = new string[a == null ? 0 : a.f()];
			for (index = 0; index < names.Length; ++index) {
				XMv entry = (XMv)a.E(index);
				names[index] = (entry == null ? "" : entry.l());
			}
			return names;
		}
		return new string[0];
	}
	public XMv m(string name) {
		EnsureEntries();
		int index;
		for (index = 0; ((name != null) && (a != null) && (index < a.f())); index++) {
			XMv entry = (XMv)a.E(index);
			if ((entry != null) && XFY.i(name, entry.l())) {
				return entry;
			}
		}
		return null;
	}
	/// <summary>
	/// Runs only while a is null. hT fills a, the list is sorted by name, and the string hash of
	/// all names joined in that order is reported to cjo with the connection name.
	/// </summary>
	private void EnsureEntries() {
		if (a == null) {
			hT();
			if (a == null) {
				return;
			}
			a.Sort(new NameComparer());
			int index;
			string names = "";
			for (index = 0; index < a.f(); index++) {
				names += ((XMv)a.E(index)).l();
			}
			cjo.v(base.y, names.GetHashCode());
		}
	}
	/// <summary>
	/// While a handshake is in progress, the next connected event marks it complete and replaces
	/// the reported message.
	/// </summary>
	public override void eW(int code, string message) {
		if (sslState == 1) {
			sslState = 2;
			message = "SSL Handshake OK";
		}
		cjo.r(j(), code, message);
	}
	public override void Rh() {
		Flush();
	}
	/// <summary>
	/// One ProcessInput pass handles at most one packet, so the loop repeats for further packets in
	/// the same chunk. It stops when a pass leaves the buffer length unchanged, as with an
	/// incomplete packet, or once a handshake has started.
	/// </summary>
	public override void eq(byte[] data, bool last) {
		lock (Y) {
			cjo.o(j(), data);
			AppendInput(data, false);
			ProcessInput();
			while (HasBufferedInput() && (sslState != 1)) {
				long before = inputBuffer.X();
				ProcessInput();
				if (!HasBufferedInput() || (inputBuffer.X() == before)) {
					break;
				}
			}
		}
	}
	internal void y(byte[] data) {
		if (!closed && (data != null)) {
			try {
				j(data, 1);
			} catch (Exception ex) {
				f(2001, XTv.c(ex));
			}
		}
	}
	/// <summary>
	/// The reply is prepared first, then a requested handshake is started, and only then is the
	/// reply sent. Each step reports its exception through f with code 2001 and carries on.
	/// </summary>
	private void ProcessInput() {
		Exception error;
		if (pendingResponse == null) {
			try {
				pendingResponse = ReadResponse();
			} catch (Exception ex) {
				error = ex;
				f(2001, XTv.c(error));
			}
		}
		if (sslAllowed && sslRequested && (sslState == 0)) {
			sslState = 1;
			try {
				((XMR)this).j();
			} catch (Exception ex) {
				error = ex;
				f(2001, XTv.c(error));
			}
		}
		if (!closed && (pendingResponse != null)) {
			try {
				if (hasSocket) {
					j(pendingResponse, 1);
				} else {
					cjo.E(j(), pendingResponse);
				}
				pendingResponse = null;
			} catch (Exception ex) {
				error = ex;
				f(2001, XTv.c(error));
			}
		}
	}
	private bool HasBufferedInput() {
		return (inputBuffer != null) && (inputBuffer.X() > 0);
	}
	public override void es(int code, string message) {
		D();
		cjo.v(j(), code, message);
	}
	/// <summary>
	/// An unknown user and a wrong password raise the same message; reason is set only when the
	/// check or hT throws. On success, e holds the account and its entries are loaded.
	/// </summary>
	public virtual void j(string database, string user, string plugin, byte[] scramble, byte[] salt) {
		e = null;
		bool granted = false;
		string reason = null;
		pWC account = cjo.b(user);
		if (account != null) {
			try {
				if (Q(account.D(), scramble, salt)) {
					e = account;
					hT();
					granted = true;
				}
			} catch (Exception ex) {
				reason = XTv.c(ex);
			}
		}
		if (!granted) {
			throw new XZZ(XSR.l.b(XSY.p("Access denied for user '{0}'@'{1}'.{2}", user, rc(), reason)));
		}
	}
	/// <summary>
	/// An empty scramble passes only if the stored hash is null or empty. Otherwise the hash of
	/// salt plus stored hash is XORed byte by byte with the scramble, hashed again and compared
	/// with the stored hash. A length mismatch gives false, and so does an exception, which is
	/// first reported through f with code -1.
	/// </summary>
	internal bool Q(string storedPassword, byte[] scramble, byte[] salt) {
		byte[] storedHash = pWC.l(storedPassword);
		if (scramble.Length == 0) {
			if ((storedHash != null) && (storedHash.Length > 0)) {
				return false;
			} else {
				return true;
			}
		}
		else if (storedHash != null) {
			try {
				System.Security.Cryptography.HashAlgorithm hasher = System.Security.Cryptography.HashAlgorithm.Create();
				XOX buffer = new XOX();
				buffer.BF(salt);
				buffer.BF(storedHash);
				byte[] digest = hasher.ComputeHash(buffer.m());
				int index;
				for (index = 0; (index < digest.Length); index++) {
					digest[index] = (byte)((int)scramble[index] ^ (int)digest[index]);
				}
				digest = hasher.ComputeHash(digest);
				if (storedHash.Length == digest.Length) {
					for (index = 0; (index < storedHash.Length); index++) {
						if (storedHash[index] != digest[index]) {
							return false;
						}
					}
					return true;
				}
			} catch (Exception ex) {
				f(-1, XTv.c(ex));
			}
		}
		return false;
	}
	private void AppendInput(byte[] data, bool reset) {
		lastActivity = XSH.f();
		if (inputBuffer == null) {
			inputBuffer = new XOX();
		}
		if (reset) {
			inputBuffer.o();
		}
		try {
			inputBuffer.BF(data);
		} catch (System.IO.IOException) {}
	}
	/// <summary>
	/// Sends a waiting reply, first building one from buffered input if none is waiting; it always
	/// sends through j, whatever hasSocket says.
	/// </summary>
	private void Flush() {
		try {
			if (pendingResponse == null) {
				pendingResponse = ReadResponse();
			}
			if (!closed && (pendingResponse != null)) {
				j(pendingResponse, 1);
			}
			pendingResponse = null;
		} catch (Exception ex) {
			f(2001, XTv.c(ex));
		}
	}
	/// <summary>
	/// With no buffer yet, the first packet comes from protocol.A via HandlePacket(null). Otherwise
	/// header[0] is the payload length and header[1] the sequence, and a packet is that length plus
	/// four header bytes, so a length of 5 needs 9 buffered bytes. With fewer bytes, null is
	/// returned and nothing is consumed.
	/// </summary>
	private byte[] ReadResponse() {
		lock (Y) {
			if (inputBuffer == null) {
				inputBuffer = new XOX();
				return HandlePacket(null);
			}
			if (inputBuffer.X() > 0) {
				byte[] buffer = inputBuffer.m();
				int[] header = new int[2];
				try {
					protocol.m(buffer, header);
				} catch (XZS ex) {
					f(XSR.R.u(), XTv.c(ex));
					// A header that cannot be parsed yields an error reply numbered one past the
					// last sequence, and its bytes stay buffered.
					return protocol.r((byte)(sequence+1), XSR.R.b(XTv.c(ex)));
				}
				int packetLength = header[0] + 3 + 1;
				sequence = (byte)header[1];
				if (packetLength <= buffer.Length) {
					byte[] packet = new byte[packetLength];
					byte[] rest = new byte[buffer.Length - packetLength];
					XAY.T(buffer, 0, packet, 0, packetLength);
					XAY.T(buffer, packetLength, rest, 0, buffer.Length - packetLength);
					// The leftover bytes replace the buffer, so the next call starts at the
					// following packet.
					AppendInput(rest, true);
					return HandlePacket(packet);
				}
			}
		}
		return null;
	}
	public void D() {
		lock (Y) {
			closed = true;
			if (protocol != null) {
				protocol.X();
			}
			protocol = null;
			pendingResponse = null;
			if (inputBuffer != null) {
				try {
					inputBuffer.Ba();
				} catch (System.IO.IOException) {}
				inputBuffer = null;
			}
		}
	}
	internal XSH z() {
		return createdAt;
	}
	public virtual bool o(string database, string user, string host) {
		return true;
	}
	internal abstract XZp RB();
	internal abstract XZq RL();
	/// <summary>
	/// sequence rises on entry for a real packet and again in finally. An incoming 0 therefore gets
	/// a reply numbered 1 and leaves 2 for the next packet.
	/// </summary>
	private byte[] HandlePacket(byte[] packet) {
		try {
			if (packet != null) {
				sequence++;
			}
			byte[] response = null;
			XSR error = null;
			if (!loggedIn) {
				if (packet == null) {
					try {
						return protocol.A(sequence, connectionId);
					} catch (XZS ex) {
						error = XSR.E.b(XTv.c(ex));
					}
				}
				else {
					bool accepted = false;
					try {
						accepted = protocol.N(packet);
						// Bit 2048 of protocol.c() marks an SSL request, which ProcessInput acts
						// on after this reply is built.
						sslRequested = ((protocol.c() & 2048) == 2048);
					} catch (XZS ex) {
						error = XSR.E.b(XTv.c(ex));
					} catch (XZZ ex) {
						error = ex.p();
					}
					if (error == null) {
						loggedIn = accepted;
						// A login rejected without an exception gets no reply.
						if (!loggedIn) {
							return null;
						}
						return protocol.E(sequence, false);
					}
				}
			} else {
				try {
					XZC command = protocol.y(packet);
					if (command != null) {
						int commandType = command.j();
						// Type 3 logs its text and 22 logs its name and text. Type 1 is logged,
						// rt() is called and no reply is sent. Other types log only their name.
						if (commandType == 3) {
							c(0, command.H());
						} else if (commandType == 22) {
							c(0, XZC.m(commandType) + ":" + command.H());
						} else if (commandType == 1) {
							c(0, XZC.m(commandType));
							rt();
							return null;
						} else {
							c(0, XZC.m(commandType));
						}
					}
					return protocol.c(sequence, command);
				} catch (XZS ex) {
					error = XSR.R.b(XTv.c(ex));
				}
			}
			if (error == null) {
				response = protocol.r(sequence, XSR.R);
				f(2002, XSY.p("Unknown command.", new object[] {}));
			}
			else {
				response = protocol.r(sequence, error);
				f(2002, error.A());
			}
			return response;
		} finally {
			sequence++;
		}
	}

	internal void c(int code, string message) {
		if (cjo != null) {
			cjo.Q(j(), code, message);
		}
	}

	internal void f(int code, string message) {
		if (cjo != null) {
			cjo.N(j(), code, message);
		}
	}

	internal void N(object value) {
		if (cjo != null) {
			cjo.D(j(), value);
		}
	}

	protected internal virtual void hT() {
		a = null;
		if (e != null) {
			a = new XFb();
			XFW<XMv> entries = cjo.u(e.f());
			foreach (XMv entry in entries) {
				a.Add(entry);
			}
		}
	}
	/// <summary>
	/// Clearing a makes the next EnsureEntries rebuild and re-report the list.
	/// </summary>
	internal void hA() {
		cju = false;
		a = null;
	}
	internal pWC hK() {
		return e;
	}
	/// <summary>
	/// Ids run from 1 to 16777215 and then start again at 1. The lock stops constructors running at
	/// the same time from receiving the same id.
	/// </summary>
	private static int NextConnectionId() {
		lock(idLock) {
			if (lastId >= 16777215) {
				lastId = 0;
			}
			return ++lastId;
		}
	}

	private sealed class NameComparer : System.Collections.IComparer {
		public int Compare(object first, object second) {
			if ((first == null) || !(first is XMv)) {
				return -1;
			}
			if ((second == null) || !(first is XMv)) {
				return 1;
			}
			return ((XMv)first).l().CompareTo(((XMv)second).l());
		}
	}
}
}
