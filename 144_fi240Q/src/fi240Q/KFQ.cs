/*
 * Models a signature packet in two layouts, version 3 and version 4, and can build, sign and
 * verify it. MUU parses the bytes into fields and two subpacket lists, and MfP writes them back.
 * MfP records in hashedDataLength where the hashed prefix ends. ComputeHash and
 * ComputeCertificationHash feed that prefix and a version trailer into a hash, and SignHash or
 * VerifyHash then produce or check the signature. Setters change state and call base.o only when
 * the value differs. Accessors for time, expiry, flags, preferences and revocation return fixed
 * defaults for version 3 or when FindSubpacket finds nothing.
 */
using System;

namespace fi240Q
{
	internal sealed class KFQ : KOV
	{
		private int version;

		private int signatureType;

		private int publicKeyAlgorithm;

		private int hashAlgorithm;

		private CLQ hashedSubpackets = new CLQ();

		private CLQ unhashedSubpackets = new CLQ();

		/// <summary>
		/// SignHash stores the first 2 digest bytes here, and VerifyHash requires exactly 2 bytes
		/// that match the freshly computed digest.
		/// </summary>
		private IGF hashLeft16 = new IGF();

		/// <summary>
		/// For public-key algorithms 17, 19 and 22, SignHash splits the signature output across
		/// signedData1 and signedData2. For other algorithms, signedData1 holds all of it and
		/// signedData2 is emptied.
		/// </summary>
		private IGF signedData1 = new IGF();

		private IGF signedData2 = new IGF();

		/// <summary>
		/// Written and read as a fixed field only for version 3; I(byte[],int) also fills it when
		/// the issuer is set in any version.
		/// </summary>
		private IGF issuerKeyId = new IGF();

		private long creationTime;

		/// <summary>
		/// Count of leading packet bytes covered by the hash, set by MfP after the hashed
		/// subpackets or by MUU from RL.
		/// </summary>
		private int hashedDataLength;

		public KFQ()
		{
			this.F(2);
			this.version = 4;
			this.signatureType = 0;
			this.publicKeyAlgorithm = 1;
			this.hashAlgorithm = 2;
			this.hashedDataLength = 0;
			this.creationTime = KhA.C();
		}

		public int I()
		{
			base.j();
			int num = this.version;
			return num;
		}

		/// <summary>
		/// CheckVersion runs before assignment, so any value other than 3 or 4 throws and leaves
		/// version unchanged; a change to 3 also calls base.k(false).
		/// </summary>
		public void s(int value)
		{
			if (this.version != value)
			{
				this.CheckVersion(value);
				this.version = value;
				if (this.version <= 3)
				{
					base.k(false);
				}
				base.o();
			}
		}

		public int r()
		{
			base.j();
			int num = this.signatureType;
			return num;
		}

		public void k(int value)
		{
			if (this.signatureType != value)
			{
				this.signatureType = value;
				base.o();
			}
		}

		public int j()
		{
			base.j();
			int num = this.publicKeyAlgorithm;
			return num;
		}

		public void T(int value)
		{
			if (this.publicKeyAlgorithm != value)
			{
				this.publicKeyAlgorithm = value;
				base.o();
			}
		}

		public int C()
		{
			base.j();
			int num = this.hashAlgorithm;
			return num;
		}

		public void g(int value)
		{
			if (this.hashAlgorithm != value)
			{
				this.hashAlgorithm = value;
				base.o();
			}
		}

		public CLQ y()
		{
			base.j();
			CLQ list = this.hashedSubpackets;
			return list;
		}

		public CLQ e()
		{
			base.j();
			CLQ list = this.unhashedSubpackets;
			return list;
		}

		public byte[] F()
		{
			base.j();
			byte[] array = this.hashLeft16.p();
			return array;
		}

		public int x()
		{
			base.j();
			int num = this.hashLeft16.y();
			return num;
		}

		public void F(byte[] data, int length)
		{
			this.hashLeft16.g(data, length);
			base.o();
		}

		public byte[] u()
		{
			base.j();
			byte[] array = this.signedData1.p();
			return array;
		}

		public int o()
		{
			base.j();
			int num = this.signedData1.y();
			return num;
		}

		public byte[] Q()
		{
			base.j();
			byte[] array = this.signedData2.p();
			return array;
		}

		public int L()
		{
			base.j();
			int num = this.signedData2.y();
			return num;
		}

		/// <summary>
		/// ComputeHash and ComputeCertificationHash hash this many bytes of base.C(); base.C is
		/// called before the count is returned.
		/// </summary>
		public int D()
		{
			base.j();
			base.C();
			int num = this.hashedDataLength;
			return num;
		}

		/// <summary>
		/// Appends a creation-time subpacket in every case. For sigType 16 to 19 it also appends
		/// symmetric (11), hash (21) and compression (22) preferences, features (30) and key server
		/// preferences (23). It never removes existing entries, so a second call leaves duplicates,
		/// and FindSubpacket then returns the first one.
		/// </summary>
		public void p(int sigType)
		{
			KFZ creationTimeSubpacket = (KFZ)KFQ.CreateSubpacket(2, false);
			creationTimeSubpacket.D(KhA.C());
			this.hashedSubpackets.Add(creationTimeSubpacket);
			if (sigType <= 19 && sigType >= 16)
			{
				KFY symmetricPreferences = (KFY)KFQ.CreateSubpacket(11, false);
				// When CtB.J is set, every listed algorithm must pass KhA.Dl or error 125 is
				// thrown; the creation-time subpacket has already been added by then.
				if (CtB.J)
				{
					byte[] algorithms = KhA.j();
					for (int i = 0; i < algorithms.Length; i++)
					{
						if (!KhA.Dl(KhA.D(), algorithms[i]))
						{
							throw new IUF(125, KhA.kT(algorithms[i]) + " is not a FIPS compliant algorithm.");
						}
					}
				}
				symmetricPreferences.m(KhA.j(), KhA.u());
				this.hashedSubpackets.Add(symmetricPreferences);
				KFL hashPreferences = (KFL)KFQ.CreateSubpacket(21, false);
				// The same check applies to hash algorithms, which throw error 126 on the first
				// one that fails.
				if (CtB.J)
				{
					byte[] algorithms = KhA.s();
					for (int i = 0; i < algorithms.Length; i++)
					{
						if (!KhA.Dl(KhA.n(), algorithms[i]))
						{
							throw new IUF(126, KhA.kh(algorithms[i]) + " is not a FIPS compliant algorithm.");
						}
					}
				}
				hashPreferences.m(KhA.s(), KhA.x());
				this.hashedSubpackets.Add(hashPreferences);
				KFx compressionPreferences = (KFx)KFQ.CreateSubpacket(22, false);
				compressionPreferences.m(KhA.B(), KhA.h());
				this.hashedSubpackets.Add(compressionPreferences);
				KhU features = (KhU)KFQ.CreateSubpacket(30, false);
				// One array is passed to both subpackets, first holding 1 for features and then
				// 128 for key server preferences.
				byte[] flags = new byte[]
				{
					1
				};
				features.m(flags, 1);
				this.hashedSubpackets.Add(features);
				Khd keyServerPreferences = (Khd)KFQ.CreateSubpacket(23, false);
				flags[0] = 128;
				keyServerPreferences.m(flags, 1);
				this.hashedSubpackets.Add(keyServerPreferences);
			}
		}

		/// <summary>
		/// Verifies a signature over data that the caller has already put into hash; ComputeHash
		/// adds this packet's hashed part and trailer, then VerifyHash checks the digest.
		/// </summary>
		public bool j(KFV key, CQO hash)
		{
			KWZ digest = new KWZ();
			this.ComputeHash(hash, digest);
			bool result = this.VerifyHash(key, digest.j(), digest.D());
			return result;
		}

		/// <summary>
		/// Verifies a certification in a newly created hash whose content depends on the packet
		/// type of target; see ComputeCertificationHash.
		/// </summary>
		public bool g(KFV key, KOV target)
		{
			KWZ digest = new KWZ();
			this.ComputeCertificationHash(key, target, digest);
			bool result = this.VerifyHash(key, digest.j(), digest.D());
			return result;
		}

		/// <summary>
		/// The version is set before hashing, either to 3 or to the value from secretKey.e(),
		/// because the trailer that ComputeHash appends depends on the version.
		/// </summary>
		public void m(KFW secretKey, string passphrase, bool useVersion3, CQO hash)
		{
			KWZ digest = new KWZ();
			if (useVersion3)
			{
				this.s(3);
			}
			else
			{
				this.s(secretKey.e());
			}
			this.ComputeHash(hash, digest);
			this.SignHash(secretKey, passphrase, digest.j(), digest.D());
		}

		/// <summary>
		/// Version 3 keeps the issuer in a fixed field. Version 4 looks for subpacket 16, hashed
		/// first, and returns CjA.c when none is found.
		/// </summary>
		public byte[] IP()
		{
			if (this.I() == 3)
			{
				return this.issuerKeyId.p();
			}
			Kht issuerSubpacket = (Kht)this.FindSubpacket(16);
			return (issuerSubpacket != null) ? issuerSubpacket.y() : CjA.c;
		}

		/// <summary>
		/// A new issuer subpacket goes into the unhashed list, which MfP writes after
		/// hashedDataLength, so it stays outside the hashed bytes. An existing issuer subpacket is
		/// updated wherever FindSubpacket found it. Because SignHash calls this after signing, that
		/// placement matters.
		/// </summary>
		public void I(byte[] keyId, int length)
		{
			Kht issuerSubpacket = (Kht)this.FindSubpacket(16);
			if (issuerSubpacket == null)
			{
				issuerSubpacket = (Kht)KFQ.CreateSubpacket(16, false);
				issuerSubpacket.o(keyId, length);
				this.e().Add(issuerSubpacket);
			}
			else
			{
				issuerSubpacket.o(keyId, length);
			}
			this.issuerKeyId.g(keyId, length);
			base.o();
		}

		/// <summary>
		/// Version 3 returns the fixed creationTime field; version 4 reads subpacket 2 and returns
		/// 0 when it is missing.
		/// </summary>
		public long II()
		{
			if (this.I() == 3)
			{
				return this.creationTime;
			}
			KFZ creationTimeSubpacket = (KFZ)this.FindSubpacket(2);
			return (creationTimeSubpacket == null) ? 0L : creationTimeSubpacket.o();
		}

		/// <summary>
		/// Returns 0 for version 3 and when subpacket 9 is missing.
		/// </summary>
		public uint Ir()
		{
			if (this.I() == 3)
			{
				return 0u;
			}
			KhC expirationSubpacket = (KhC)this.FindSubpacket(9);
			return (expirationSubpacket == null) ? 0u : expirationSubpacket.m();
		}

		public bool Ij()
		{
			return this.I() != 3 && this.FindSubpacket(27) != null;
		}

		/// <summary>
		/// Returns 15 when no flags are known. Otherwise only the first byte of subpacket 27
		/// counts, so bytes 03 01 give 3.
		/// </summary>
		public int IC()
		{
			if (this.I() == 3)
			{
				return 15;
			}
			KhP keyFlags = (KhP)this.FindSubpacket(27);
			if (keyFlags == null)
			{
				return 15;
			}
			return keyFlags.j()[0] & 255;
		}

		/// <summary>
		/// Unlike the neighbouring accessors, this has no version 3 branch: it returns the first
		/// byte of subpacket 30, or 0.
		/// </summary>
		public int It()
		{
			KhU features = (KhU)this.FindSubpacket(30);
			if (features == null)
			{
				return 0;
			}
			return features.j()[0] & 255;
		}

		public byte[] IK()
		{
			if (this.I() == 3)
			{
				return CjA.c;
			}
			KFM revocationKey = (KFM)this.FindSubpacket(12);
			return (revocationKey == null) ? CjA.c : revocationKey.n();
		}

		/// <summary>
		/// Iy and IV read the code and the text from the same subpacket 29, returning 0 and "" when
		/// it is missing or the version is 3.
		/// </summary>
		public int Iy()
		{
			if (this.I() == 3)
			{
				return 0;
			}
			KFe revocationReason = (KFe)this.FindSubpacket(29);
			return (revocationReason == null) ? 0 : revocationReason.n();
		}

		public string IV()
		{
			if (this.I() == 3)
			{
				return "";
			}
			KFe revocationReason = (KFe)this.FindSubpacket(29);
			return (revocationReason == null) ? "" : revocationReason.B();
		}

		/// <summary>
		/// For version 3 only the default is written. When no subpacket is found, the default is
		/// written.
		/// </summary>
		public void Q(IGF output)
		{
			if (this.I() == 3)
			{
				output.F(KhA.D());
				return;
			}
			KFY symmetricPreferences = (KFY)this.FindSubpacket(11);
			if (symmetricPreferences == null)
			{
				output.F(KhA.D());
				return;
			}
			output.s(symmetricPreferences.j(), symmetricPreferences.p());
		}

		/// <summary>
		/// Follows the same fallback pattern as Q, for hash preferences from subpacket 21, with
		/// KhA.n() as the default.
		/// </summary>
		public void y(IGF output)
		{
			if (this.I() == 3)
			{
				output.F(KhA.n());
				return;
			}
			KFL hashPreferences = (KFL)this.FindSubpacket(21);
			if (hashPreferences == null)
			{
				output.F(KhA.n());
				return;
			}
			output.s(hashPreferences.j(), hashPreferences.p());
		}

		/// <summary>
		/// The default here is the first 4 bytes of KOR.A, used for version 3 or when subpacket 22
		/// is missing.
		/// </summary>
		public void A(IGF output)
		{
			if (this.I() == 3)
			{
				output.s(KOR.A, 4);
				return;
			}
			KFx compressionPreferences = (KFx)this.FindSubpacket(22);
			if (compressionPreferences == null)
			{
				output.s(KOR.A, 4);
				return;
			}
			output.s(compressionPreferences.j(), compressionPreferences.p());
		}

		/// <summary>
		/// Only 3 and 4 pass; any other value throws error 108 with the number in its message.
		/// </summary>
		private void CheckVersion(int value)
		{
			if (!(value == 3 | value == 4))
			{
				IGF message = new IGF();
				message.A("Do not support version ");
				message.h(value);
				message.B("  signature packet");
				throw new IUF(108, message.r());
			}
		}

		/// <summary>
		/// Hashed subpackets are searched before unhashed ones. A duplicate type in the hashed
		/// area therefore takes priority over the unhashed one.
		/// </summary>
		private KOV FindSubpacket(int type)
		{
			CLQ list = this.y();
			for (int i = 0; i < list.Count; i++)
			{
				KOV subpacket = (KOV)list[i];
				if (subpacket.Q() == type)
				{
					KOV result = subpacket;
					return result;
				}
			}
			list = this.e();
			for (int i = 0; i < list.Count; i++)
			{
				KOV subpacket = (KOV)list[i];
				if (subpacket.Q() == type)
				{
					KOV result = subpacket;
					return result;
				}
			}
			return null;
		}

		/// <summary>
		/// The stored 2 bytes are compared with the digest first, and any mismatch returns false
		/// without calling KhA.C. For example, a digest starting 3A 7F needs hashLeft16 to be
		/// exactly 3A 7F. KhA.C then receives the public key, both signature parts, the digest and
		/// the hash name.
		/// </summary>
		private bool VerifyHash(KFV key, byte[] digest, int length)
		{
			this.CheckVersion(this.I());
			if (length < 2 || this.x() != 2 || digest[0] != this.F()[0] || digest[1] != this.F()[1])
			{
				return false;
			}
			object publicKey = key.eu();
			bool result = KhA.C(publicKey, this.u(), this.o(), this.Q(), this.L(), digest, length, KhA.kh(this.C()));
			return result;
		}

		/// <summary>
		/// The first 2 digest bytes are stored before signing. A CryptographicException is wrapped
		/// as IUF 120. On success, the key id from secretKey becomes the issuer through
		/// I(byte[],int).
		/// </summary>
		private void SignHash(KFW secretKey, string passphrase, byte[] digest, int length)
		{
			this.CheckVersion(this.I());
			this.F(digest, 2);
			try
			{
				object privateKey = secretKey.j(passphrase);
				int algorithm = this.j();
				IGF signature = new IGF();
				KhA.Q(privateKey, digest, length, KhA.kh(this.C()), signature);
				if (algorithm != 17 && algorithm != 19 && algorithm != 22)
				{
					this.signedData1.g(signature.p(), signature.y());
					this.signedData2.v();
				}
				else
				{
					// Integer halving puts any extra byte in the second part: 64 bytes give 32 and
					// 32, and 65 bytes give 32 and 33.
					int half = signature.y() / 2;
					this.signedData1.g(signature.p(), half);
					this.signedData2.g(signature.FK(half), signature.y() - half);
				}
			}
			catch (System.Security.Cryptography.CryptographicException innerException)
			{
				throw new IUF(innerException, 120, KhA.PT(120));
			}
			IGF keyId = new IGF();
			secretKey.j(keyId);
			this.I(keyId.p(), keyId.y());
		}

		/// <summary>
		/// The caller's hash must already hold the signed data. For version 4 it then receives the
		/// first D() bytes of this packet, the bytes 4 and 255, and D() with width 4. For version 3
		/// it receives the signature type as one byte and the creation time. A null hash throws
		/// 508, and crypto failures are wrapped in IUF.
		/// </summary>
		private void ComputeHash(CQO hash, KWZ digest)
		{
			if (hash == null)
			{
				throw new IUF(508, "hash is null.");
			}
			this.CheckVersion(this.I());
			byte[] trailer = new byte[2];
			try
			{
				IGF buffer = new IGF();
				if (this.I() == 4)
				{
					trailer[0] = 4;
					trailer[1] = 255;
					KhA.r(hash, base.C(), 0, this.D());
					KhA.I(hash, trailer, 2);
					KOV.w(buffer, this.D(), 4);
				}
				else
				{
					if (this.I() == 3)
					{
						KOV.w(buffer, this.r(), 1);
						KOV.s(buffer, this.II());
					}
				}
				KhA.r(hash, buffer.p(), buffer.y());
				KhA.A(hash, digest);
			}
			catch (System.Security.Cryptography.CryptographicException innerException)
			{
				throw new IUF(innerException);
			}
		}

		/// <summary>
		/// Creates its own hash from C(), the hash algorithm id. Unless target is type 11, it first
		/// hashes 153, the key length with width 2 and the key bytes. Type 13 needs signature type
		/// 16 to 19 and hashes 180 and a 4-wide length (version 4 only), then the target bytes.
		/// Types 5, 6, 7 and 14 need 24, 25, 40, 32 or 31, and for 24, 25 or 40 they hash the
		/// subkey like the key. Type 11 needs 0 or 1 and hashes the literal data. Other types throw
		/// 112.
		/// </summary>
		private void ComputeCertificationHash(KFV key, KOV target, KWZ digest)
		{
			this.CheckVersion(this.I());
			KOV packet = target;
			IGF buffer = new IGF();
			try
			{
				// Sized for the longest list, which has five entries; each caller passes how many
				// are filled, so unfilled zeros never match signature type 0.
				int[] allowedTypes = new int[5];
				byte[] header = new byte[2];
				CQO hash = KhA.A(this.C());
				if (packet.Q() != 11)
				{
					header[0] = 153;
					KhA.I(hash, header, 1);
					buffer.v();
					KOV.w(buffer, key.MUY(), 2);
					KhA.I(hash, buffer.p(), buffer.y());
					KhA.I(hash, ((KOV)key).C(), key.MUY());
				}
				if (packet.Q() == 13)
				{
					allowedTypes[0] = 16;
					allowedTypes[1] = 17;
					allowedTypes[2] = 18;
					allowedTypes[3] = 19;
					header[0] = 180;
					this.CheckSignatureType(allowedTypes, 4);
					if (this.I() == 4)
					{
						KhA.I(hash, header, 1);
						buffer.v();
						KOV.w(buffer, packet.L(), 4);
						KhA.I(hash, buffer.p(), buffer.y());
					}
					KhA.I(hash, packet.C(), packet.L());
				}
				else
				{
					if (packet.Q() == 6 | packet.Q() == 14 | packet.Q() == 5 | packet.Q() == 7)
					{
						allowedTypes[0] = 24;
						allowedTypes[1] = 25;
						allowedTypes[2] = 40;
						allowedTypes[3] = 32;
						allowedTypes[4] = 31;
						this.CheckSignatureType(allowedTypes, 5);
						if (this.r() == 24 | this.r() == 25 | this.r() == 40)
						{
							header[0] = 153;
							KFV subkey = (KFV)packet;
							KhA.I(hash, header, 1);
							buffer.v();
							KOV.w(buffer, subkey.MUY(), 2);
							KhA.I(hash, buffer.p(), buffer.y());
							KhA.I(hash, ((KOV)subkey).C(), subkey.MUY());
						}
					}
					else
					{
						if (packet.Q() == 11)
						{
							allowedTypes[0] = 0;
							allowedTypes[1] = 1;
							KFB literalData = (KFB)packet;
							this.CheckSignatureType(allowedTypes, 2);
							KhA.I(hash, literalData.C(), literalData.I());
						}
						else
						{
							throw new IUF(112, "Unsupported signature type.");
						}
					}
				}
				// The same version trailer as in ComputeHash closes the hash input.
				if (this.I() == 4)
				{
					header[0] = 4;
					header[1] = 255;
					KhA.I(hash, base.C(), this.D());
					KhA.I(hash, header, 2);
					buffer.v();
					KOV.w(buffer, this.D(), 4);
				}
				else
				{
					if (this.I() == 3)
					{
						buffer.v();
						KOV.w(buffer, this.r(), 1);
						KOV.s(buffer, this.II());
					}
				}
				KhA.r(hash, buffer.p(), buffer.y());
				KhA.A(hash, digest);
			}
			catch (System.Security.Cryptography.CryptographicException innerException)
			{
				throw new IUF(innerException);
			}
		}

		/// <summary>
		/// Compares only the first count entries; a null array or no match throws 111.
		/// </summary>
		private void CheckSignatureType(int[] allowedTypes, int count)
		{
			if (allowedTypes != null)
			{
				for (int i = 0; i < count; i++)
				{
					if (this.r() == allowedTypes[i])
					{
						return;
					}
				}
			}
			throw new IUF(111, "Unexpected signature type.");
		}

		/// <summary>
		/// Writes in order: the version, a byte 5 for version 3, the type, the creation time and
		/// issuer id for version 3, both algorithm bytes, both subpacket areas for version 4, the 2
		/// left hash bytes, and any non-empty signature parts.
		/// </summary>
		protected internal override void MfP(IGF output)
		{
			this.CheckVersion(this.version);
			KOV.w(output, this.version, 1);
			if (this.version == 3)
			{
				KOV.w(output, 5, 1);
			}
			KOV.w(output, this.signatureType, 1);
			if (this.version == 3)
			{
				KOV.s(output, this.creationTime);
				KOV.s(output, this.issuerKeyId.p(), this.issuerKeyId.y());
			}
			KOV.w(output, this.publicKeyAlgorithm, 1);
			KOV.w(output, this.hashAlgorithm, 1);
			if (this.version == 4)
			{
				KFQ.WriteSubpackets(output, this.hashedSubpackets);
				// Captured between the two subpacket areas, so the hashed prefix ends right after
				// the hashed subpackets and excludes the unhashed ones.
				this.hashedDataLength = output.y();
				KFQ.WriteSubpackets(output, this.unhashedSubpackets);
			}
			output.s(this.hashLeft16.p(), this.hashLeft16.y());
			if (this.signedData1.y() > 0)
			{
				KOV.L(output, this.signedData1.p(), this.signedData1.y());
			}
			if (this.signedData2.y() > 0)
			{
				KOV.L(output, this.signedData2.p(), this.signedData2.y());
			}
		}

		/// <summary>
		/// Reads in the same order MfP writes. Version 3 input must have 5 after the version byte,
		/// or error 105 is thrown. Each signature part is read only when RQ() returns true.
		/// </summary>
		protected internal override void MUU()
		{
			this.version = this.v(1);
			this.CheckVersion(this.version);
			if (this.version == 3 && this.v(1) != 5)
			{
				throw new IUF(105, "Unexpected data.");
			}
			this.signatureType = this.v(1);
			if (this.version == 3)
			{
				this.creationTime = this.RD();
				this.issuerKeyId.v();
				base.A(this.issuerKeyId);
			}
			this.publicKeyAlgorithm = this.v(1);
			this.hashAlgorithm = this.v(1);
			if (this.version == 4)
			{
				this.hashedSubpackets.Clear();
				this.ReadSubpackets(this.hashedSubpackets);
				this.hashedDataLength = this.RL();
				this.unhashedSubpackets.Clear();
				this.ReadSubpackets(this.unhashedSubpackets);
			}
			this.hashLeft16.v();
			this.p(this.hashLeft16, 2);
			this.signedData1.v();
			if (this.RQ())
			{
				this.B(this.signedData1);
			}
			this.signedData2.v();
			if (this.RQ())
			{
				this.B(this.signedData2);
			}
		}

		/// <summary>
		/// Reads a total length with width 2 and then consumes entries until that many bytes are
		/// used. Each entry is a length, a type byte and a body.
		/// </summary>
		private void ReadSubpackets(CLQ list)
		{
			this.o(2);
			int totalLength = this.v(2);
			if (totalLength > 0)
			{
				this.o(totalLength);
				int end = this.P + totalLength;
				while (this.P < end)
				{
					// A first byte below 192 is the length itself. 192 to 223 takes a second byte,
					// so C5 10 gives ((197-192)<<8)+16+192 = 1488. 255 is followed by 4 length
					// bytes.
					int length = base.C()[this.P++] & 255;
					if (length >= 192 && length <= 223)
					{
						length = ((length - 192) << 8) + (base.C()[this.P++] & 255) + 192;
					}
					else
					{
						if (length == 255)
						{
							length = KhA.o(base.C(), this.P, 4);
							this.P += 4;
						}
					}
					byte typeByte = base.C()[this.P++];
					// The low 7 bits pick the class, so 0x9B gives type 27; WriteSubpackets sets
					// bit 128 for critical entries.
					KOV subpacket = KFQ.CreateSubpacket(typeByte & 127, KhA.DF(typeByte, 7));
					// The encoded length includes the type byte, so one is subtracted before the
					// body is read.
					length--;
					subpacket.u(KWe.B(base.C(), this.P, length), length);
					this.P += length;
					list.Add(subpacket);
				}
			}
		}

		/// <summary>
		/// Throws 106 when any subpacket's D() is false. Each entry is written as a length equal to
		/// the body plus 1, the type byte and the body. The whole area is prefixed with its total
		/// length at width 2.
		/// </summary>
		private static void WriteSubpackets(IGF output, CLQ subpackets)
		{
			IGF encoded = new IGF();
			IGF body = new IGF();
			int i = 0;
			while (subpackets != null && i < subpackets.Count)
			{
				KOV subpacket = (KOV)subpackets[i];
				if (!subpacket.D())
				{
					throw new IUF(106, KhA.PT(106));
				}
				body.g(subpacket.C(), subpacket.L());
				int length = body.y() + 1;
				// 8383 is the largest two-byte value: (31<<8)+255+192. For example, 1488 gives
				// offset 1296 and bytes 197 and 16, which the reader decodes back to 1488.
				if (length > 8383)
				{
					encoded.x(255);
					KhA.u(encoded, (long)length, 4);
				}
				else
				{
					if (length >= 192)
					{
						int offset = length - 192;
						encoded.x((byte)((offset >> 8) + 192));
						encoded.x((byte)(offset & 255));
					}
					else
					{
						encoded.x((byte)(length & 255));
					}
				}
				byte typeByte = (byte)(subpacket.Q() & 255);
				if (subpacket.k())
				{
					typeByte |= 128;
				}
				encoded.x(typeByte);
				encoded.s(body.p(), body.y());
				i++;
			}
			KOV.w(output, encoded.y(), 2);
			output.s(encoded.p(), encoded.y());
		}

		/// <summary>
		/// Maps a type code to its class. The critical flag is applied only in the default branch,
		/// where an unknown code becomes a plain KOV.
		/// </summary>
		private static KOV CreateSubpacket(int type, bool critical)
		{
			KOV subpacket = null;
			switch (type)
			{
			case 2:
				subpacket = new KFZ();
				break;
			case 3:
				subpacket = new KhB();
				break;
			case 4:
				subpacket = new KhO();
				break;
			case 5:
				subpacket = new KFR();
				break;
			case 6:
				subpacket = new KhF();
				break;
			case 7:
				subpacket = new Khh();
				break;
			case 9:
				subpacket = new KhC();
				break;
			case 10:
				subpacket = new KhI();
				break;
			case 11:
				subpacket = new KFY();
				break;
			case 12:
				subpacket = new KFM();
				break;
			case 16:
				subpacket = new Kht();
				break;
			case 20:
				subpacket = new KFA();
				break;
			case 21:
				subpacket = new KFL();
				break;
			case 22:
				subpacket = new KFx();
				break;
			case 23:
				subpacket = new Khd();
				break;
			case 24:
				subpacket = new KhG();
				break;
			case 25:
				subpacket = new Khj();
				break;
			case 26:
				subpacket = new KhV();
				break;
			case 27:
				subpacket = new KhP();
				break;
			case 28:
				subpacket = new KhW();
				break;
			case 29:
				subpacket = new KFe();
				break;
			case 30:
				subpacket = new KhU();
				break;
			case 31:
				subpacket = new KFs();
				break;
			case 32:
				subpacket = new KhK();
				break;
			case 33:
				subpacket = new KFN();
				break;
			default:
				subpacket = new KOV();
				subpacket.L(type, critical);
				break;
			}
			KOV result = subpacket;
			return result;
		}

		public override string ToString()
		{
			base.ToString();
			this.W.B("\r\n\tVersion: ");
			this.W.h(this.I());
			this.W.B("\r\n\tSignature Type: ");
			this.W.h(this.r());
			this.W.B(", ");
			this.W.B(KhA.Pm(this.r()));
			this.W.B("\r\n\tPublic-key Algorithm: ");
			this.W.B(KhA.kB(this.j()));
			this.W.B("\r\n\tHash Algorithm: ");
			this.W.B(KhA.kh(this.C()));
			// Version 4 lists both subpacket areas; version 3 prints the creation time and the
			// issuer id with length 8.
			if (this.I() == 4)
			{
				KOV.x("Hashed Subpacket", this.y(), this.W);
				KOV.x("Unhashed Subpacket", this.e(), this.W);
			}
			else
			{
				if (this.I() == 3)
				{
					this.W.B("\r\n\tCreation Time: ");
					KhA.Q(this.II(), "dd-MMM-yyyy HH:mm:ss", this.W);
					this.W.B("\r\n\tIssuer KeyId: ");
					KhA.L(this.IP(), 8, this.W);
				}
			}
			this.W.B("\r\n\tLeft 16 bits Hash: ");
			KhA.L(this.F(), this.x(), this.W);
			if (this.o() > 0)
			{
				this.W.B("\r\n\tSigned Data1: ");
				KhA.L(this.u(), this.o(), this.W);
			}
			if (this.L() > 0)
			{
				this.W.B("\r\n\tSigned Data2: ");
				KhA.L(this.Q(), this.L(), this.W);
			}
			string result = this.W.r();
			return result;
		}
	}
}
