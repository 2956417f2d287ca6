/*
 * Holds one public-key packet's fields: a version, creation time, expiry days for versions 2 and
 * 3, an algorithm byte, a curve code and eight hXc buffers whose meaning depends on the algorithm.
 * nEC parses a packet body into these fields and naK writes them back in the same order. ly and It
 * convert between the buffers and RSAParameters, DSAParameters, ePY or eXk objects. lP hashes
 * version-specific data into the cached fingerprint field, and T derives an 8-byte key ID from
 * that fingerprint or, for versions 2 and 3, from kwf. Getters call base.l() before reading and
 * setters call base.F() after writing.
 */
using System.Security.Cryptography;

namespace rys250J
{
	internal class XQL : XBk
	{
		/// <summary>
		/// Starts as Xih.A() at construction; nEC, F and nDE overwrite it.
		/// </summary>
		private long createdTime;

		/// <summary>
		/// Parsed and serialized only for versions 2 and 3.
		/// </summary>
		private int expireDays;

		/// <summary>
		/// Packet version; CheckVersion accepts only 2, 3, 4 and 6. Starts at 4.
		/// </summary>
		protected internal int kwe;

		/// <summary>
		/// Algorithm byte that selects which hXc buffers carry the key; starts at 1.
		/// </summary>
		protected internal byte f;

		/// <summary>
		/// Curve code; -1 means none, which makes c() measure kwf or kwg instead.
		/// </summary>
		protected internal int C;

		/// <summary>
		/// Cache filled by lP and reused while it is non-empty and base.i() is false.
		/// </summary>
		private XYZ fingerprint = new XYZ();

		/// <summary>
		/// Modulus for algorithms 1-3; for versions 2 and 3 it also supplies the key ID in T.
		/// </summary>
		protected internal hXc kwf = new hXc();

		/// <summary>
		/// Public exponent for algorithms 1-3.
		/// </summary>
		protected internal hXc L = new hXc();

		/// <summary>
		/// p for algorithms 16 and 17.
		/// </summary>
		protected internal hXc kwg = new hXc();

		/// <summary>
		/// q, used only by algorithm 17.
		/// </summary>
		protected internal hXc kwh = new hXc();

		/// <summary>
		/// g for algorithms 16 and 17.
		/// </summary>
		protected internal hXc kwi = new hXc();

		/// <summary>
		/// y for algorithms 16 and 17.
		/// </summary>
		protected internal hXc t = new hXc();

		/// <summary>
		/// Encoded EC point or fixed-length key bytes for algorithms 18-28.
		/// </summary>
		protected internal hXc kwj = new hXc();

		/// <summary>
		/// For algorithm 18, four KDF bytes with the length byte included.
		/// </summary>
		protected internal hXc K = new hXc();

		public XQL()
			: base()
		{
			base.l(6);
			kwe = 4;
			createdTime = Xih.A();
			f = 1;
			expireDays = 0;
			C = -1;
		}

		public int l()
		{
			base.l();
			int version = kwe;
			return version;
		}

		/// <summary>
		/// Validates before assigning, so an unsupported version throws with kwe untouched; passing
		/// the current version is a no-op with no F() call. Versions 2 and 3 (kwe &lt;= 3) also
		/// call G(false).
		/// </summary>
		public void d(int version)
		{
			bool unchanged = kwe == version;
			if (!unchanged)
			{
				CheckVersion(version);
				kwe = version;
				unchanged = kwe > 3;
				if (!unchanged)
				{
					G(false);
				}
				base.F();
			}
		}

		public long G()
		{
			base.l();
			long time = createdTime;
			return time;
		}

		public int s()
		{
			base.l();
			int days = expireDays;
			return days;
		}

		/// <summary>
		/// Unlike d, no range check is made; only an actual change calls base.F().
		/// </summary>
		public void k(int days)
		{
			bool unchanged = expireDays == days;
			if (!unchanged)
			{
				expireDays = days;
				base.F();
			}
		}

		public byte e()
		{
			base.l();
			byte algorithm = f;
			return algorithm;
		}

		public void V(byte algorithm)
		{
			bool unchanged = f == algorithm;
			if (!unchanged)
			{
				f = algorithm;
				base.F();
			}
		}

		/// <summary>
		/// With a curve set, the size is eXk.W(C) bytes times 8. Otherwise the size is taken from
		/// kwf, or from kwg when kwf is empty, after skipping leading zero bytes: a 257-byte kwf
		/// with one leading zero gives (257 - 1) * 8 = 2048. If both are empty the result is 0.
		/// </summary>
		public int c()
		{
			base.l();
			hXc value;
			int index;
			int bits;
			bool noCurve = C == -1;
			if (!noCurve)
			{
				bits = eXk.W(C) * 8;
			}
			else
			{
				noCurve = kwf.q() > 0 || kwg.q() > 0;
				if (!noCurve)
				{
					bits = 0;
				}
				else
				{
					value = kwf.q() > 0 ? kwf : kwg;
					index = 0;
					while (value.s()[index] == 0)
					{
						index++;
					}
					bits = (value.q() - index) * 8;
				}
			}
			return bits;
		}

		public byte[] y()
		{
			base.l();
			byte[] value = kwf.s();
			return value;
		}

		public int P()
		{
			base.l();
			int length = kwf.q();
			return length;
		}

		/// <summary>
		/// It strips leading zero bytes from the modulus before calling this.
		/// </summary>
		public void l(byte[] value, int length)
		{
			kwf.d(value, length);
			base.F();
		}

		public byte[] i()
		{
			base.l();
			byte[] value = L.s();
			return value;
		}

		public int j()
		{
			base.l();
			int length = L.q();
			return length;
		}

		public void G(byte[] value, int length)
		{
			L.d(value, length);
			base.F();
		}

		public byte[] A()
		{
			base.l();
			byte[] value = kwg.s();
			return value;
		}

		public int F()
		{
			base.l();
			int length = kwg.q();
			return length;
		}

		public void s(byte[] value, int length)
		{
			kwg.d(value, length);
			base.F();
		}

		public byte[] U()
		{
			base.l();
			byte[] value = kwh.s();
			return value;
		}

		public int d()
		{
			base.l();
			int length = kwh.q();
			return length;
		}

		public void e(byte[] value, int length)
		{
			kwh.d(value, length);
			base.F();
		}

		public byte[] b()
		{
			base.l();
			byte[] value = kwi.s();
			return value;
		}

		public int z()
		{
			base.l();
			int length = kwi.q();
			return length;
		}

		public void c(byte[] value, int length)
		{
			kwi.d(value, length);
			base.F();
		}

		public byte[] lH()
		{
			base.l();
			byte[] value = t.s();
			return value;
		}

		public int ll()
		{
			base.l();
			int length = t.q();
			return length;
		}

		public void y(byte[] value, int length)
		{
			t.d(value, length);
			base.F();
		}

		public int lG()
		{
			base.l();
			int curve = C;
			return curve;
		}

		/// <summary>
		/// Unlike the other scalar setters, this calls base.F() even when the value does not
		/// change.
		/// </summary>
		public void N(int curve)
		{
			C = curve;
			base.F();
		}

		public byte[] ls()
		{
			base.l();
			byte[] value = kwj.s();
			return value;
		}

		public int le()
		{
			base.l();
			int length = kwj.q();
			return length;
		}

		public void P(byte[] value, int length)
		{
			kwj.d(value, length);
			base.F();
		}

		public byte[] lo()
		{
			base.l();
			byte[] value = K.s();
			return value;
		}

		public int lc()
		{
			base.l();
			int length = K.q();
			return length;
		}

		public virtual int nEI()
		{
			int length = k();
			return length;
		}

		/// <summary>
		/// Revalidates the version, then maps f to a parameter object. Algorithms 1-3 share the RSA
		/// shape and 17 uses DSAParameters. The 18/19/22 cases build an eXk from the curve and kwj,
		/// and 25-28 build an eXk with a fixed curve code. Any other value throws code 109.
		/// </summary>
		public object ly()
		{
			CheckVersion(l());
			ePY elGamal;
			eXk ecKey, edKey;
			hXc message;
			object result;
			byte algorithm = this.e();
			bool notFips;
			switch(algorithm)
			{
				case 1:
				case 2:
				case 3:
					result = new System.Security.Cryptography.RSAParameters
					{
						Modulus = y(),
						Exponent = i()
					};
					break;
				case 17:
					result = new System.Security.Cryptography.DSAParameters
					{
						Y = lH(),
						P = A(),
						G = b(),
						Q = U()
					};
					break;

				case 16:
					// When eBg.D is true, ElGamal and the four fixed-curve algorithms below are
					// rejected with code 109.
					notFips = !eBg.D;
					if (!notFips)
					{
						throw new htc(109, "ElGamal is not a FIPS compliant algorithm.");
					}
					elGamal = new ePY();
					elGamal.e = A();
					elGamal.V = b();
					elGamal.t = lH();
					result = elGamal;
					break;

				case 18:
				case 19:
				case 22:
					ecKey = new eXk();
					ecKey.B = lG();
					// If ecKey.lH() is true, fsj gets the kwj bytes converted by Xih.U; otherwise
					// r parses them into the key.
					notFips = !ecKey.lH();
					if (!notFips)
					{
						ecKey.fsj = Xih.U(ls());
					}
					else
					{
						ecKey.r(ls());
					}
					result = ecKey;
					break;
				case 25:
					notFips = !eBg.D;
					if (!notFips)
					{
						throw new htc(109, "X25519 is not a FIPS compliant algorithm.");
					}
					edKey = new eXk();
					// The curve code is fixed per algorithm (25→5, 26→6, 27→3, 28→4), the same
					// codes nEC assigns when parsing.
					edKey.B = 5;
					edKey.fsj = ls();
					result = edKey;
					break;
				case 26:
					notFips = !eBg.D;
					if (!notFips)
					{
						throw new htc(109, "X448 is not a FIPS compliant algorithm.");
					}
					edKey = new eXk();
					edKey.B = 6;
					edKey.fsj = ls();
					result = edKey;
					break;
				case 27:
					notFips = !eBg.D;
					if (!notFips)
					{
						throw new htc(109, "Ed25519 is not a FIPS compliant algorithm.");
					}
					edKey = new eXk();
					edKey.B = 3;
					edKey.fsj = ls();
					result = edKey;
					break;
				case 28:
					notFips = !eBg.D;
					if (!notFips)
					{
						throw new htc(109, "Ed448 is not a FIPS compliant algorithm.");
					}
					edKey = new eXk();
					edKey.B = 4;
					edKey.fsj = ls();
					result = edKey;
					break;
				default:
					message = new hXc();
					message.c("Unsupport public-key algorithms: ");
					message.G(Xih.rQ(this.e()));
					throw new htc(109, message.V());
			}
			return result;
		}

		/// <summary>
		/// Inverse of ly: unpacks a parameter object into the buffers for the given algorithm. The
		/// cast throws if the object type does not match the algorithm.
		/// </summary>
		public virtual void It(int algorithm, object parameters)
		{
			// Because f is set first, the error text built from e() in the unsupported branch
			// names the rejected algorithm.
			V((byte) algorithm);
			System.Security.Cryptography.RSAParameters rsa;
			byte[] trimmed;
			System.Security.Cryptography.DSAParameters dsa;
			ePY elGamal;
			eXk ecKey;
			byte[] encoded;
			eXk edKey;
			hXc message;
			bool other = !(algorithm == 1);
			if (!other)
			{
				rsa = (System.Security.Cryptography.RSAParameters) parameters;
				// Drops leading zero bytes one at a time, so a 257-byte modulus starting with 0x00
				// is stored as 256 bytes.
				while (rsa.Modulus[0] == 0)
				{
					trimmed = new byte[rsa.Modulus.Length - 1];
					XYA.e(rsa.Modulus, 1, trimmed, 0, trimmed.Length);
					rsa.Modulus = trimmed;
				}
				l(rsa.Modulus, rsa.Modulus.Length);
				G(rsa.Exponent, rsa.Exponent.Length);
			}

			else
			{
				other = !(algorithm == 17);
				if (!other)
				{
					dsa = (System.Security.Cryptography.DSAParameters) parameters;
					// The setters map DSA Y, P, G and Q to t, kwg, kwi and kwh, the same buffers
					// naK writes in p, q, g, y order.
					y(dsa.Y, dsa.Y.Length);
					s(dsa.P, dsa.P.Length);
					c(dsa.G, dsa.G.Length);
					this.e(dsa.Q, dsa.Q.Length);
				}

				else
				{
					other = !(algorithm == 16);
					if (!other)
					{
						other = !eBg.D;
						if (!other)
						{
							throw new htc(109, "ElGamal is not a FIPS compliant algorithm.");
						}
						elGamal = (ePY) parameters;
						s(elGamal.e, elGamal.e.Length);
						c(elGamal.V, elGamal.V.Length);
						y(elGamal.t, elGamal.t.Length);
					}

					else
					{
						// Both EC branches copy the curve with N before storing the encoded point
						// through P.
						other = algorithm != 22 && algorithm != 18 && !(algorithm == 19);
						if (!other)
						{
							ecKey = (eXk) parameters;
							// The curve is copied from the key. When either z() or F() is true,
							// the raw fsj value is encoded directly; otherwise the point is taken
							// from V(false).
							other = !ecKey.z() && !ecKey.F();
							if (!other)
							{
								N(ecKey.B);
								encoded = Xih.y(ecKey.fsj);
								P(encoded, encoded.Length);
							}

							else
							{
								N(ecKey.B);
								encoded = ecKey.V(false);
								P(encoded, encoded.Length);
							}
						}

						else
						{
							other = algorithm != 25 && algorithm != 26 && algorithm != 27 && !(algorithm == 28);
							if (!other)
							{
								edKey = (eXk) parameters;
								N(edKey.B);
								P(edKey.fsj, edKey.fsj.Length);
							}

							else
							{
								message = new hXc();
								message.c("Unsupport public-key algorithms: ");
								message.G(Xih.rQ(this.e()));
								throw new htc(109, message.V());
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes the 8-byte key ID. For version 6 it is the first 8 fingerprint bytes. For version
		/// 4, GP is called with the fingerprint length minus 8 before 8 bytes are taken. Versions 2
		/// and 3 read kwf from position q() - 8.
		/// </summary>
		public void T(hXc output)
		{
			CheckVersion(l());
			hXc print = new hXc();
			bool other = !(l() == 6);
			if (!other)
			{
				this.j(print);
				output.k(print.s(), 8);
			}

			else
			{
				other = !(l() == 4);
				if (!other)
				{
					this.j(print);
					print.GP(print.q() - 8);
					output.k(print.s(), 8);
				}

				else
				{
					base.l();
					output.k(kwf.GV(kwf.q() - 8), 8);
				}
			}
		}

		/// <summary>
		/// Builds a file name from the c() output plus ".key" and hands it with the folder to
		/// Xih.r.
		/// </summary>
		public void i(string folder, hXc result)
		{
			hXc name = new hXc();
			c(name);
			name.G(".key");
			Xih.r(folder, name.V(), result);
		}

		public void c(hXc output)
		{
			object parameters = ly();
			XQX.P(parameters, output);
		}

		public void j(hXc output)
		{
			output.V(lP());
		}

		/// <summary>
		/// Returns the cached fingerprint unless it is empty or base.i() reports a change;
		/// otherwise it rebuilds the hashed data and stores the digest in fingerprint.
		/// CryptographicException is rewrapped as htc.
		/// </summary>
		public byte[] lP()
		{
			CheckVersion(l());
			int hashAlgorithm;
			hXc data;
			edS hash;
			byte[] result;
			bool cached = fingerprint.A() > 0 && !base.i();
			if (!cached)
			{
				data = new hXc();
				cached = !(l() == 6);
				if (!cached)
				{
					// Version 6 prefixes one byte and a 4-byte length, and hashes with algorithm
					// id 8.
					data.j((byte) 155);
					XBk.k(data, nEI(), 4);
					hashAlgorithm = 8;
				}

				else
				{
					cached = !(l() == 4);
					if (!cached)
					{
						// Version 4 uses a different prefix byte, a 2-byte length and hash
						// algorithm id 2.
						data.j((byte) 153);
						XBk.k(data, nEI(), 2);
						hashAlgorithm = 2;
					}

					else
					{
						// Versions 2 and 3 hash with algorithm id 1 and no prefix.
						hashAlgorithm = 1;
					}
				}
				hash = Xih.G(hashAlgorithm);
				try
				{
					// Versions 4 and 6 hash the nEI() bytes from base.d(), matching the length in
					// the prefix; versions 2 and 3 hash only the modulus followed by the exponent.
					cached = l() != 4 && !(l() == 6);
					if (!cached)
					{
						data.k(base.d(), nEI());
					}

					else
					{
						cached = l() != 2 && !(l() == 3);
						if (!cached)
						{
							data.k(y(), P());
							data.k(i(), this.j());
						}
					}
					Xih.c(hash, data.s(), data.q());
					Xih.j(hash, fingerprint);
				}
				catch (System.Security.Cryptography.CryptographicException ex)
				{
					throw new htc(ex);
				}
			}
			result = fingerprint.j();
			return result;
		}

		/// <summary>
		/// Throws code 108 for any version other than 2, 3, 4 or 6.
		/// </summary>
		private void CheckVersion(int version)
		{
			hXc message;
			bool supported = version == 2 || version == 3 || version == 4 || version == 6;
			if (!supported)
			{
				message = new hXc();
				message.c("Do not support version ");
				message.i(version);
				message.G(" public key or public-subkey packet");
				throw new htc(108, message.V());
			}
		}

		/// <summary>
		/// Writes the packet body: version, creation time, expiry days (v2 and v3 only), algorithm, then
		/// the key material. Version 6 adds a 4-byte length before the key material.
		/// </summary>
		protected internal override void naK(hXc output)
		{
			CheckVersion(kwe);
			XBk.k(output, kwe, 1);
			XBk.X(output, createdTime);
			hXc body;
			byte[] oid, kdf;
			hXc message;
			bool flag = kwe != 2 && !(kwe == 3);
			if (!flag)
			{
				// Written only for versions 2 and 3, mirroring nEC.
				XBk.k(output, expireDays, 2);
			}
			XBk.k(output, (int) f, 1);
			body = new hXc();
			switch(f)
			{
				case 1:
				case 2:
				case 3:
					XBk.O(body, kwf.s(), kwf.q());
					XBk.O(body, L.s(), L.q());
					break;

				case 17:
					XBk.O(body, kwg.s(), kwg.q());
					XBk.O(body, kwh.s(), kwh.q());
					XBk.O(body, kwi.s(), kwi.q());
					XBk.O(body, t.s(), t.q());
					break;

				case 16:
					XBk.O(body, kwg.s(), kwg.q());
					XBk.O(body, kwi.s(), kwi.q());
					XBk.O(body, t.s(), t.q());
					break;

				case 18:
				case 19:
				case 22:
					// The curve code is turned back into OID bytes, which precede the point.
					oid = Xih.Vt(lG());
					XBk.W(body, oid);
					XBk.O(body, kwj.s(), kwj.q());
					flag = !(f == 18);
					if (!flag)
					{
						// A stored K of exactly 4 bytes is written as is; otherwise a default
						// 4-byte value is written and also saved in K so later writes and copies
						// match.
						flag = !(K.q() == 4);
						if (!flag)
						{
							body.k(K.s(), 4);
						}

						else
						{
							kdf = new byte[4];
							kdf[0] = 3;
							kdf[1] = 1;
							kdf[2] = 8;
							kdf[3] = 9;
							K.y(kdf);
							body.k(kdf, 4);
						}
					}
					break;

				case 25:
				case 26:
				case 27:
				case 28:
					body.k(kwj.s(), kwj.q());
					break;

				default:
					message = new hXc();
					message.G("Unsupport public-key algorithms: ");
					message.G(Xih.rQ(f));
					throw new htc(109, message.V());
			}

			flag = !(kwe == 6);
			if (!flag)
			{
				XBk.k(output, body.q(), 4);
			}
			output.k(body.s(), body.q());
		}

		/// <summary>
		/// Reads fields in the same order naK writes them. Each buffer is cleared before it is
		/// refilled, so a reused instance does not keep earlier key bytes.
		/// </summary>
		protected internal override void nEC()
		{
			kwe = s(1);
			CheckVersion(kwe);
			createdTime = ka();
			int keyLength;
			hXc oid;
			int kdfLength;
			hXc skipped;
			bool flag = kwe != 2 && !(kwe == 3);
			if (!flag)
			{
				expireDays = s(2);
			}
			f = (byte) s(1);
			keyLength = 0;
			flag = !(kwe == 6);
			if (!flag)
			{
				// The 4-byte length is only used to skip the key material of an unknown algorithm
				// under version 6.
				keyLength = s(4);
			}

			switch(f)
			{
				case 1:
				case 2:
				case 3:
					kwf.c();
					L.c();
					base.c(kwf);
					base.c(L);
					break;

				case 17:
					kwg.c();
					kwh.c();
					kwi.c();
					t.c();
					base.c(kwg);
					base.c(kwh);
					base.c(kwi);
					base.c(t);
					break;

				case 16:
					kwg.c();
					kwi.c();
					t.c();
					base.c(kwg);
					base.c(kwi);
					base.c(t);
					break;

				case 18:
				case 19:
				case 22:
					oid = new hXc();
					kwj.c();
					this.e(oid);
					base.c(kwj);
					// The OID bytes are mapped to the curve code that naK and ly later use.
					C = Xih.VO(oid.s());
					flag = !(f == 18);
					if (!flag)
					{
						// K is rebuilt as the length byte followed by that many bytes and must
						// total 4, so only a length byte of 3 is accepted; anything else throws
						// code 145.
						kdfLength = s(1);
						K.c();
						K.r((char) kdfLength);
						base.y(K, kdfLength);
						flag = K.q() == 4;
						if (!flag)
						{
							throw new htc(145, "Invalid KDF parameters.");
						}
					}
					break;

				case 25:
					kwj.c();
					// Fixed-length keys: 32 bytes for 25 and 27, 56 for 26 and 57 for 28. Each
					// sets the matching curve code.
					base.y(kwj, 32);
					C = 5;
					break;

				case 26:
					kwj.c();
					base.y(kwj, 56);
					C = 6;
					break;

				case 27:
					kwj.c();
					base.y(kwj, 32);
					C = 3;
					break;

				case 28:
					kwj.c();
					base.y(kwj, 57);
					C = 4;
					break;

				default:
					// An unknown algorithm is skipped only under version 6, using keyLength; other
					// versions leave its bytes unread.
					flag = !(kwe == 6);
					if (!flag)
					{
						skipped = new hXc();
						base.y(skipped, keyLength);
					}
					break;
			}
		}

		/// <summary>
		/// When W() is true, only the dirty notice is returned. Otherwise the key ID, fingerprint,
		/// version, time, expiry (versions 2 and 3), algorithm and key values are appended to
		/// base.U.
		/// </summary>
		public override string ToString()
		{
			hXc buffer;
			string result;
			bool flag = !this.W();
			if (!flag)
			{
				result = "Dirty public key packet.";
			}

			else
			{
				base.ToString();
				base.U.G("\r\n\tKeyId: ");
				buffer = new hXc();
				T(buffer);
				Xih.HH(buffer.s(), buffer.q(), base.U);
				base.U.G("\r\n\tFingerPrint: ");
				buffer.c();
				this.j(buffer);
				Xih.HH(buffer.s(), buffer.q(), base.U);
				base.U.G("\r\n\tVersion: ");
				base.U.i(l());
				base.U.G("\r\n\tCreated Time: ");
				Xih.HS(G(), "dd-MMM-yyyy HH:mm:ss", base.U);
				flag = l() != 2 && !(l() == 3);
				if (!flag)
				{
					base.U.G("\r\n\tExpire Days: ");
					base.U.i(this.s());
				}
				base.U.G("\r\n\tAlgorithm: ");
				base.U.G(Xih.rQ(this.e()));
				switch(this.e())
				{
					case 1:
					case 2:
					case 3:
						base.U.G("\r\n\tn: ");
						Xih.HH(y(), P(), base.U);
						base.U.G("\r\n\te: ");
						Xih.HH(i(), this.j(), base.U);
						break;

					case 17:
						base.U.G("\r\n\tp: ");
						Xih.HH(A(), F(), base.U);
						base.U.G("\r\n\tq: ");
						Xih.HH(U(), this.d(), base.U);
						base.U.G("\r\n\tg: ");
						Xih.HH(b(), z(), base.U);
						base.U.G("\r\n\ty: ");
						Xih.HH(lH(), ll(), base.U);
						break;

					case 16:
						base.U.G("\r\n\tp: ");
						Xih.HH(A(), F(), base.U);
						base.U.G("\r\n\tg: ");
						Xih.HH(b(), z(), base.U);
						base.U.G("\r\n\ty: ");
						Xih.HH(lH(), ll(), base.U);
						break;

					case 18:
					case 19:
					case 22:
					case 25:
					case 26:
					case 27:
					case 28:
						base.U.G("\r\n\tCurve name: ");
						base.U.G(Xih.VK(lG()));
						base.U.G("\r\n\tEC key: ");
						Xih.HH(ls(), le(), base.U);
						break;

					default:
						base.U.G("\r\n\tUnsupported public-key algorithm");
						break;
				}
				result = base.U.V();
			}
			return result;
		}

		/// <summary>
		/// Copies every field from source. The base copy gets source.nEI() as its length when
		/// source.N() is 5 or 7, and -1 otherwise.
		/// </summary>
		public void F(XQL source)
		{
			bool other = source.N() != 7 && !(source.N() == 5);
			if (!other)
			{
				base.l((XBk) source, source.nEI());
			}

			else
			{
				base.l((XBk) source, -1);
			}
			kwe = source.kwe;
			createdTime = source.createdTime;
			expireDays = source.expireDays;
			f = source.f;
			fingerprint.l(source.fingerprint);
			kwf.LO(source.kwf);
			L.LO(source.L);
			kwg.LO(source.kwg);
			kwh.LO(source.kwh);
			kwi.LO(source.kwi);
			t.LO(source.t);
			C = source.C;
			kwj.LO(source.kwj);
			K.LO(source.K);
		}

		/// <summary>
		/// Same field copy as F, but the base part is copied with base.F instead of base.l.
		/// </summary>
		public virtual void nDE(XQL source)
		{
			base.F((XBk) source);
			kwe = source.kwe;
			createdTime = source.createdTime;
			expireDays = source.expireDays;
			f = source.f;
			fingerprint.l(source.fingerprint);
			kwf.LO(source.kwf);
			L.LO(source.L);
			kwg.LO(source.kwg);
			kwh.LO(source.kwh);
			kwi.LO(source.kwi);
			t.LO(source.t);
			C = source.C;
			kwj.LO(source.kwj);
			K.LO(source.K);
		}
	}

}
