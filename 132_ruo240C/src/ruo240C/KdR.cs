/*
 * Runs a login handshake that authenticates with an OAuth access token instead of a password. BB
 * sends the pre-login options and rejects servers that do not report the option checked in Rc. It
 * then sets up the handshake object, and when A is not 1 it sends an early login packet to learn
 * the server SPN and STS URL. BT later loads the token from properties and sends it, either inside
 * the login packet (A == 1) or as a separate token packet built by W. The server major version
 * read in Rc chooses the protocol version written by BuildLogin7Packet, so Rc must run first.
 */
using System;

namespace ruo240C {
	internal sealed class KdR : KWC {
		private readonly KxE settings;

		protected internal int A;

		protected internal int x;

		private int serverMajorVersion;

		private il properties;

		private string serverSpn = "";

		private string stsUrl = "";

		private byte[] accessToken = new byte[0];

		/// <summary>
		/// Only one of these three values is used per login, chosen in BuildLogin7Packet by server
		/// major version.
		/// </summary>
		private static long Tds74Version = 1946157060L;

		private static long Tds73BVersion = 1930100739L;

		private static long Tds73AVersion = 1913192450L;

		/// <summary>
		/// Mode g maps to x: 2 gives 2, 3 gives 1, and any other value leaves x at 0; x is sent
		/// only for modes 2 and 3.
		/// </summary>
		public KdR(KdE b, KdU c, KxE e, il f, int g) : base(b, c) {
			this.settings = e;
			this.properties = f;
			this.A = g;
			bool flag = g == 2;
			if (flag) {
				this.x = 2;
			} else {
				flag = g == 3;
				if (flag) {
					this.x = 1;
				}
			}
			// A previously persisted token is used when present; otherwise accessToken stays empty
			// until LoadAccessToken runs.
			string text = this.properties.wl("_persist_oauthaccesstoken");
			flag = UK.Eq(text);
			if (!flag) {
				this.accessToken = KYx.I(text, Kqv.l);
			}
		}

		internal override void BB() {
			this.w = (KWs)1;
			KWB k = this.Re(this.dik, this.settings.din);
			this.Rc(k, this.settings);
			this.w = (KWs)4;
			KWF kWF = new KWP(this.dik, this.settings);
			this.D(kWF);
			bool flag = this.settings.din;
			if (flag) {
				base.d.f(kWF);
			}
			this.dik.D(kWF);
			// Mode 1 sends its token inside the login packet in BT, so it skips this early
			// exchange.
			flag = this.A == 1;
			if (!flag) {
				this.w = (KWs)2;
				KYi kYi = this.BuildLogin7Packet();
				vaG<KsJ> vag = new vaG<KsJ>();
				KqF.r(kYi, vag, this.settings.dir);
				Kdi.D<KsJ>(this.dik.F, null, -1, vag, 2);
				Kdi.A(170, vag);
				Kts<KsJ> kts = vag.v();
				try {
					while (kts.MoveNext()) {
						KsJ current = kts.get_Current();
						flag = current is Kzi;
						if (flag) {
							this.serverSpn = ((Kzi)((object)current)).d;
							this.stsUrl = ((Kzi)((object)current)).s;
							break;
						}
						flag = current is KzJ;
						if (flag) {
							KzJ kzJ = (KzJ)((object)current);
							// A response item with code 20 is turned into an exception carrying
							// the server's error fields.
							flag = kzJ.u == 20;
							if (flag) {
								KsY ksY = (KsY)kzJ.S;
								throw new KWq(ksY.a, ksY.O, ksY.r);
							}
						}
					}
				}
				finally {
					flag = kts != null;
					if (flag) {
						((IDisposable)kts).Dispose();
					}
				}
				this.properties.PZ("_persist_spn", this.serverSpn);
				// AzureTenant is derived from the STS URL only when it is still empty, so a
				// configured value is kept.
				flag = !UK.Eq(this.properties.wl("AzureTenant"));
				if (!flag) {
					this.properties.PZ("AzureTenant", Kdi.C(this.stsUrl));
				}
			}
		}

		internal override void BT() {
			this.LoadAccessToken();
			// Both branches set state 3; they differ only in which packet carries the token.
			bool flag = this.A != 1;
			KzB kzB;
			if (flag) {
				this.w = (KWs)3;
				KYi kYi = this.W();
				kzB = KqF.y(kYi, this.settings.dir);
				this.q(kzB, this.settings);
			} else {
				this.w = (KWs)3;
				KYi kYi = this.BuildLogin7Packet();
				kzB = KqF.y(kYi, this.settings.dir);
				this.q(kzB, this.settings);
			}
			this.w = (KWs)7;
			flag = this.settings.din;
			if (!flag) {
				this.dik.D(null);
			}
		}

		/// <summary>
		/// Scans the server's pre-login reply, which must contain option 6 with a first byte of 1
		/// or the login fails; option 0's first byte becomes serverMajorVersion, or 0 when it is
		/// empty.
		/// </summary>
		protected internal override void Rc(KWB b, KxE c) {
			bool flag = false;
			Kts<KWd> kts = b.p().v();
			try {
				KWd current;
				byte[] array;
				while (kts.MoveNext()) {
					current = kts.get_Current();
					bool flag2 = current.h == 6;
					if (flag2) {
						bool flag3;
						if (current.M is byte[] && (array = (byte[])current.M).Length > 0) {
							flag3 = (array[0] == 1);
						}
						else {
							flag3 = false;
						}
						flag = flag3;
					}
					flag2 = current.h == 0;
					if (flag2) {
						this.serverMajorVersion = ((current.M is byte[] && (array = (byte[])current.M).Length > 0) ? ((int)array[0]) : 0);
					}
				}
			}
			finally {
				bool hasEnumerator = kts != null;
				if (hasEnumerator) {
					((IDisposable)kts).Dispose();
				}
			}
			bool flag4 = !flag;
			if (flag4) {
				throw new tE("FedAuthLOGIN7Impl", "Federated authentication is not supported on server.");
			}
			base.Rc(b, c);
		}

		protected internal override KWB Re(KdE b, bool c) {
			KWU kWU = new KWU();
			vaG<int> vag = new vaG<int>();
			vag.Add(0);
			vag.Add(6);
			vag.Add(1);
			vag.Add(1);
			bool flag = this.settings.dir < KqF.T;
			if (!flag) {
				vag.Add(5);
				vag.Add(36);
			}
			vag.Add(2);
			vag.Add(1);
			vag.Add(3);
			vag.Add(4);
			vag.Add(4);
			vag.Add(1);
			vag.Add(6);
			vag.Add(1);
			// Each (token, length) pair takes five header bytes, plus one terminator byte. Seven
			// pairs give 7*5+1 = 36, so the first data offset is 36; with the extra pair it is
			// 8*5+1 = 41.
			int num = vag.Rl() / 2 * 5 + 1;
			int num2 = 0;
			while (num2 < vag.Rl()) {
				int num3 = vag.Vc(num2);
				int num4 = vag.Vc(num2 + 1);
				kWU.ia(num3);
				kWU.uX(num);
				kWU.uX(num4);
				// Offsets accumulate declared lengths: the first entry at 36 with length 6 puts
				// the next at 42.
				num += num4;
				num2 += 2;
			}
			kWU.ia(255);
			kWU.uw(base.S);
			kWU.uX(this.K);
			kWU.ia(1);
			// The 36-byte block is written only when option 5 was declared above, keeping the
			// offsets consistent.
			flag = this.settings.dir < KqF.T;
			if (!flag) {
				byte[] array = new byte[36];
				Guid guid = Guid.NewGuid();
				Array.Copy(KdR.I(guid), 0, array, 0, 16);
				Guid guid2 = Guid.NewGuid();
				Array.Copy(KdR.I(guid2), 0, array, 16, 16);
				byte[] key = new byte[]
				{
					1,
					0,
					0,
					0
				};
				Array.Copy(key, 0, array, 32, 4);
				kWU.uV(array);
			}
			kWU.ia(0);
			kWU.uw(1);
			kWU.ia(0);
			kWU.ia(1);
			KYi kYi = b.n(kWU.Th(), 18);
			return new KWB(kYi);
		}

		private KYi BuildLogin7Packet() {
			byte b = 224;
			byte b2 = 3;
			byte b3 = (byte)(UK.Xd("ReadOnly", this.settings.ux) ? 32 : 0);
			byte b4 = 16;
			string g = "";
			string i = this.settings.diq;
			string j = UK.Eq(this.settings.o) ? this.settings.x : this.settings.o;
			string n = this.settings.diq;
			string p = this.settings.T;
			int s = 100663296;
			byte[] u = new byte[6];
			KWU kWU = new KWU();
			int num = 0;
			byte b5 = 0;
			int num2 = this.A;
			switch (num2) {
			case 1:
				b5 |= 2;
				// A 100-byte token gives an extension length of 105 (5 extra bytes plus the
				// token).
				num = num + 5 + this.accessToken.Length;
				b5 |= 1;
				kWU.ia(2);
				kWU.iZ(num);
				kWU.ia((int)b5);
				kWU.iZ(this.accessToken.Length);
				kWU.uV(this.accessToken);
				kWU.ia(4);
				kWU.iZ(1);
				kWU.ia(1);
				kWU.ia(9);
				kWU.iZ(1);
				kWU.ia(2);
				kWU.ia(10);
				kWU.iZ(0);
				kWU.ia(11);
				kWU.iZ(0);
				break;
			case 2:
			case 3:
				b5 |= 4;
				num += 2;
				b5 |= 1;
				kWU.ia(2);
				kWU.iZ(num);
				kWU.ia((int)b5);
				kWU.ia(this.x);
				break;
			}
			// Major version 11 or higher selects Tds74Version, 10 selects Tds73BVersion, and
			// anything lower, including 0, selects Tds73AVersion.
			long num3 = (this.serverMajorVersion >= 11) ? Tds74Version : ((this.serverMajorVersion >= 10) ? Tds73BVersion : Tds73AVersion);
			KWU kWU2 = new KWU();
			KqF.h(kWU2, num3, this.settings.R, s, b, b2, b3, b4, g, i, j, n, p, u, kWU.Th());
			byte[] array = kWU2.Th();
			return this.dik.n(array, 16);
		}

		/// <summary>
		/// Sends the token with a total length of token size plus 4 and then its own length; a
		/// 100-byte token writes 104, then 100.
		/// </summary>
		protected internal KYi W() {
			byte[] array = this.accessToken;
			KWU kWU = new KWU();
			kWU.iZ(array.Length + 4);
			kWU.iZ(array.Length);
			kWU.uV(array);
			return this.dik.n(kWU.Th(), 8);
		}

		/// <summary>
		/// Throws when oauthaccesstoken is empty and replaces any persisted token with that value.
		/// </summary>
		private void LoadAccessToken() {
			bool flag = !UK.Eq(this.properties.wl("oauthaccesstoken"));
			if (!flag) {
				throw KqO.D(null, "The OAuth access token is required.", new object[0]);
			}
			this.accessToken = KYx.I(this.properties.wl("oauthaccesstoken"), Kqv.l);
		}

		internal static byte[] I(Guid b) {
			return b.ToByteArray();
		}
	}
}
