/*
 * Stands for one accepted connection and forwards each socket event to the owning XMZ, tagged with
 * the connection name y so the owner can tell connections apart; cloning is refused.
 */
using System;
using System.Net.Sockets;

/*
	Connection
*/

namespace rno150J {
internal class XMY : XMR, System.ICloneable {
	private XMZ owner = null;
	private int skipCount = 0;
	protected internal bool u = false;
	protected internal string y = null;

	/// <summary>
	/// The base gets null as its first argument; events go to the XMZ held in owner instead.
	/// </summary>
	internal XMY(XMZ server, System.Net.Sockets.Socket socket, object state, string connectionName) : base(null, socket, state) {
		owner = server;
		skipCount = cjn ? 16 : 0;
		y = connectionName;
	}
	public override void Ra(bool value) {
		u = value;
	}
	public override bool VZ() {
		return u;
	}
	public string j() {
		return y;
	}
	public override void eW(int code, string message) {
		owner.r(y, code, message);
	}
	public override void Rh() {
		owner.G(y);
	}
	public override void eq(byte[] data, bool last) {
		// skipCount is set only when cjn is true, and while it is set, a first chunk starting 20,
		// 0, 0, 12 is dropped. Any chunk clears the check, so it applies once.
		if ((skipCount > 0) && (data[0] == 20) && (data[1] == 0) && (data[2] == 0) && (data[3] == 12)) {
			skipCount = 0;
			return;
		}
		skipCount = 0;
		owner.Q(y, data, last);
	}
	public override void es(int code, string message) {
		owner.v(y, code, message);
	}
	public override void eC(int code, string message) {
		owner.K(y, code, message);
	}
	public override void M(byte[] certificate, string subject, string issuer, string status, bool[] accept) {
		owner.L(y, certificate, subject, issuer, status, accept);
	}
	public override void Rn(string text) {
		owner.j(y, text);
	}
	public object Clone() {
		throw new XTv(702, "Clone is not supported by Connection.");
	}
}
}
