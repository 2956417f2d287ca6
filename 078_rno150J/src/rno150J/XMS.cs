/*
 * Runs a listening TCP server on top of XMR. c(true) picks the bind address, creates and
 * configures the socket, and binds it, walking a port range if one is set. It then starts thread H
 * on w, which accepts clients and hands each one to RB; c(false) or f stops the server. While cjw
 * is true, the LocalPort and LocalHost setters refuse changes and the getters read the live
 * listener. Y guards the state shared with the accept thread.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceProcess;
using XTv = rno150J.XTv;
using XTN = rno150J.XTN;
using XTH = rno150J.XTH;
using XTK = rno150J.XTK;
using System.Threading;

namespace rno150J {
internal abstract class XMS : XMR {
	protected internal abstract bool RC();
	protected internal abstract bool RB(System.Net.Sockets.Socket socket);

	public System.Threading.Thread H = null;
	private System.Net.Sockets.Socket listener = null;
	protected internal bool t = true;
	/// <summary>
	/// Listen backlog; 0 means 50.
	/// </summary>
	protected internal int y = 0;
	/// <summary>
	/// Set by w itself, so c(true) returns only after the accept loop has started.
	/// </summary>
	protected internal bool cjw = false;
	protected internal bool m = false;
	protected internal bool J = false;
	/// <summary>
	/// Comma-separated ports or low-high ranges walked by NextPort; empty means only the configured
	/// port is used.
	/// </summary>
	private string portRange = "";
	/// <summary>
	/// Stays set after stopping, so a later start reuses the last bound port.
	/// </summary>
	private int boundPort = -1;

	internal XMS(object owner, object state) : base(owner, state) {}
	/// <summary>
	/// When setting.G() is true, t is returned as text; otherwise setting.X() is stored through r
	/// and an empty string is returned.
	/// </summary>
	protected internal override string CC(XTN setting) {
		if (setting.i("BindExclusively")) {
			if (setting.G()) {
				return ""+this.c();
			} else {
				r(setting.X());
			}
		} else {
			return base.CC(setting);
		}
		return "";
	}
	
	public override void Rh(int port) {
		lock(Y) {
			if (cjw) {
				throw new XTv(106, "Cannot change LocalPort when Listening is true.");
			} else {
				base.Rh(port);
			}
		}
	}
	public override int Re() {
		lock(Y) {
			return ((cjw ? XTH.l(listener) : base.Re()));
		}
	}
	public override void Re(string host) {
		lock (Y) {
			if (cjw) {
				throw new XTv(107, "Cannot change LocalHost when Listening is true.");
			} else {
				cif = host;
				cig.f(XTK.N(host));
			}
		}
	}
	/// <summary>
	/// Precedence: the live listener's address, then the configured host, then r() when m is set,
	/// else an empty string.
	/// </summary>
	public override string Rn() {
		lock (Y) {
			if (cjw) {
				return XTH.v(listener);
			}
			if ((cif != null) && (cif.Length > 0)) {
				return cif;
			}
			if (m) {
				return r();
			}
			return "";
		}
	}
	protected internal virtual string r() {
		string host = XTH.A();
		return host;
	}
	public void r(bool exclusive) {
		t = exclusive;
	}
	public bool c() {
		return t;
	}
	public virtual void c(bool active) {
		if (active) {
			if (cjw) {
				f();
			}
			X();
			
			if (cjn && (i() == 1)) {
				if (Rt() == null) {
					string message = "A valid certificate is required before the server can be activated.";
					throw new XTv(282, message);
				}
			}

			System.Net.IPAddress address = null;
			string host = Rn();
			int port = this.Re();
			Exception lastError = null;
			
			try {
				// A host other than localhost is resolved, taking the first address of the family
				// chosen by base.f(), or the last one listed if none match. Otherwise the wildcard
				// address is used.
				address = (base.f() ? System.Net.IPAddress.IPv6Any : System.Net.IPAddress.Any);
				if (host.Length > 0) {
					if (string.Compare(host, "localhost", true) != 0) {
						System.Net.IPHostEntry entry = System.Net.Dns.GetHostByName(host);
						if (entry.AddressList.Length > 0) {
							for (int index = 0; index < entry.AddressList.Length; ++index) {
								address = entry.AddressList[index];
								if (entry.AddressList[index].AddressFamily == (base.f() ? System.Net.Sockets.AddressFamily.InterNetworkV6 : System.Net.Sockets.AddressFamily.InterNetwork)) {
									break;
								}
							}
						}
					}
				}
				listener = new System.Net.Sockets.Socket(address.AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
			} catch (Exception ex) {
				listener = null;
				lastError = ex;
			}
			
			try {
				// The address from XFJ.G() is tried only when creation failed, no host is set and
				// J is true.
				if ((listener == null) && ((host == null) || (host.Length == 0)) && (J)) {
					address = XFJ.G();
					listener = new System.Net.Sockets.Socket(address.AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
				}
			} catch (Exception ex) {
				listener = null;
				lastError = ex;
			}
		
			if (listener == null) {
				string message = "Could not create server socket";
				if (lastError != null) {
					message = (message+": "+XTv.c(lastError));
				} else {
					message += ".";
				}
				throw new XTv((lastError is System.Net.Sockets.SocketException ? ((System.Net.Sockets.SocketException)lastError).ErrorCode : 0), message);
			}

			try {
				// ExclusiveAddressUse is skipped on Mono; ReuseAddress is always set to the
				// opposite of t.
				if (Type.GetType("Mono.Runtime", false) == null) {
					listener.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ExclusiveAddressUse, (t ? 1 : 0));
				}
				listener.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, (t ? 0 : 1));
			} catch (Exception ex) {
				listener = null;
				string message = "Could not configure server socket: "+XTv.c(ex);
				throw new XTv((ex is System.Net.Sockets.SocketException ? ((System.Net.Sockets.SocketException)ex).ErrorCode : 0), message);
			}

			if ((portRange != null) && (portRange.Length > 0)) {
				if (this.boundPort == -1) {
					this.boundPort = NextPort(portRange, this.boundPort);
				}
				port = this.boundPort;
			}
				
			while (true) {
			
				try {
				
					listener.Bind(new System.Net.IPEndPoint(address, port));
					listener.Listen((y == 0 ? 50 : y));
					this.boundPort = port;
					break;
				
				} catch (Exception ex) {
					int code = XTv.w(ex);
					string message = "Could not bind server socket: "+XTv.c(ex);
					// With a range, a bind failure is reported through eC and the next port is
					// tried. Without a range, or once NextPort returns -1, the error is thrown.
					if ((portRange == null) || (portRange.Length == 0) || ((this.boundPort=NextPort(portRange, this.boundPort)) == -1)) {
						listener = null;
						throw new XTv(code, message);
					}
					port = this.boundPort;
					eC(code, message);
				}
			}
			
			try {

				H = new System.Threading.Thread(new System.Threading.ThreadStart(w));
				H.Start();
				while (!cjw) {
					Lv();
				}
			} catch (XTv ex) {
				f();
				throw ex;
			}
		} else {
			if (cjw) {
				f();
			}
		}
	}
	/// <summary>
	/// Returns the port after current. That is a part's low end if it is above current, else
	/// current+1 while current is below that part's high end. A single port equal to current is
	/// skipped, parts that fail to parse are ignored, and -1 means the list is exhausted. For
	/// "5000-5002,6000": -1 gives 5000, 5000 gives 5001, 5002 gives 6000 and 6000 gives -1.
	/// </summary>
	private static int NextPort(string ranges, int current) {
		string[] parts = XTK.o(ranges, ",", true);
		for (int index = 0; index < parts.Length; ++index) {
			if (parts[index].Length == 0) {
				continue;
			}
			string[] bounds = XTK.o(parts[index], "-", true);
			int low = 0;
			int high = 0;
			try {
				if (bounds.Length > 0) {
					low = int.Parse(bounds[0]);
					if (low > current) {
						return low;
					}
				}
				if (bounds.Length > 1) {
					high = int.Parse(bounds[1]);
					if (current < high) {
						return (current + 1);
					}
				} else if (low == current) {
					continue;
				}
			} catch (Exception) {
			}
		}
		return -1;
	}
	protected internal void f() {
		f(true);
	}
	/// <summary>
	/// Closing the listener ends the blocked Accept in w; with wait, Lv runs until w clears H.
	/// </summary>
	protected internal virtual void f(bool wait) {
		lock (Y) {
			if (!cjw) {
				return;
			}
			cjw = false;
			if (listener != null) {
				try {
					listener.Shutdown(System.Net.Sockets.SocketShutdown.Receive);
				} catch (Exception) {}
				try {
					listener.Close();
				} catch (System.IO.IOException) {}
			}
			XTH.c(Y);
			if (wait) {
				while (H != null) {
					Lv();
				}
			}
		}
	}

	/// <summary>
	/// Before each Accept, this waits under Y while RC() is false. A client that RB declines, or
	/// that makes RB throw, is shut down and closed, and a throw is also reported through eC and X.
	/// Socket and IO errors from Accept are ignored.
	/// </summary>
	protected internal virtual void w() {
		cjw = true;
		while (cjw) {
			lock (Y) {
				while ((!RC()) && cjw) {
					XTH.E(Y, 0);
				}
				if (!cjw) {
					break;
				}
			}
			try {
				System.Net.Sockets.Socket client = listener.Accept();
				lock (Y) {
					try {
						if (!RB(client)) {
							try {
								client.Shutdown(System.Net.Sockets.SocketShutdown.Both);
							} catch (Exception) {}
							try {
								client.Close();
							} catch (Exception) {}
						}
					} catch (Exception ex) {
						try {
							client.Shutdown(System.Net.Sockets.SocketShutdown.Both);
						} catch (Exception) {}
						try {
							client.Close();
						} catch (Exception) {}
						string message = "Listening error: " + XTv.c(ex);
						eC(0, message);
						X(ex);
					} 
				}
			} catch (System.Net.Sockets.SocketException) {
			} catch (System.IO.IOException) {
			} catch (Exception ex) {
				eC(0, XTv.c(ex));
			}
		}
		lock (Y) {
			listener = null;
			XTH.c(Y);
		}
		H = null;
	}

}
}
