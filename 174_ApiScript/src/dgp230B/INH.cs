/*
 * Holds one signature packet in version 3 or version 4 layout, reads and writes its body, and
 * computes, signs and verifies digests over it. KCY parses the body and KMw writes it. In version
 * 4 both set hashedLength, the byte count up to the end of the hashed subpackets, and the digest
 * code hashes exactly that prefix of base.q() plus a trailer. Version 3 keeps creation time and
 * issuer key ID in fields, while version 4 keeps them as subpackets in two kMT lists, which the
 * queries search hashed list first. Signing fills the two-byte digest prefix, then the signature
 * value, then the issuer ID.
 */
using System;
namespace dgp230B
{
	internal sealed class INH : Ice
	{
		private int version;
		private int signatureType;
		private int publicKeyAlgorithm;
		private int hashAlgorithm;
		private long creationTime;
		/// <summary>
		/// Assigned only in KMw and KCY, so it stays 0 until the body has been written or read.
		/// </summary>
		private int hashedLength;
		private kMT hashedSubpackets = new kMT();
		private kMT unhashedSubpackets = new kMT();
		/// <summary>
		/// First two digest bytes; VerifyDigest compares them before doing any full verification.
		/// </summary>
		private IPv hashLeft16 = new IPv();
		/// <summary>
		/// Holds the whole signature value, or only its first half for public-key algorithms 17, 19
		/// and 22.
		/// </summary>
		private IPv signedData1 = new IPv();
		private IPv signedData2 = new IPv();
		private IPv issuerKeyId = new IPv();
		public INH()
		{
			this.b(2);
			this.version = 4;
			this.signatureType = 0;
			this.publicKeyAlgorithm = 1;
			this.hashAlgorithm = 2;
			this.hashedLength = 0;
			this.creationTime = IRc.EL();
		}
		public int k()
		{
			base.p();
			int result = this.version;
			return result;
		}
		/// <summary>
		/// An equal value does nothing. Any value other than 3 or 4 throws Ibk 108 before the field
		/// changes, and moving to version 3 also calls f(false).
		/// </summary>
		public void KMH(int value)
		{
			bool flag = this.version == value;
			if (!flag)
			{
				this.CheckVersion(value);
				this.version = value;
				flag = (this.version > 3);
				if (!flag)
				{
					this.f(false);
				}
				this.c();
			}
		}
		public int a()
		{
			base.p();
			int result = this.signatureType;
			return result;
		}
		public void KMC(int value)
		{
			bool flag = this.signatureType == value;
			if (!flag)
			{
				this.signatureType = value;
				this.c();
			}
		}
		public int o()
		{
			base.p();
			int result = this.publicKeyAlgorithm;
			return result;
		}
		public void KMM(int value)
		{
			bool flag = this.publicKeyAlgorithm == value;
			if (!flag)
			{
				this.publicKeyAlgorithm = value;
				this.c();
			}
		}
		public int i()
		{
			base.p();
			int result = this.hashAlgorithm;
			return result;
		}
		public void KMj(int value)
		{
			bool flag = this.hashAlgorithm == value;
			if (!flag)
			{
				this.hashAlgorithm = value;
				this.c();
			}
		}
		public kMT L()
		{
			base.p();
			kMT result = this.hashedSubpackets;
			return result;
		}
		public kMT U()
		{
			base.p();
			kMT result = this.unhashedSubpackets;
			return result;
		}
		public byte[] f()
		{
			base.p();
			byte[] result = this.hashLeft16.L();
			return result;
		}
		public int n()
		{
			base.p();
			int result = this.hashLeft16.S();
			return result;
		}
		public void b(byte[] data, int length)
		{
			this.hashLeft16.D(data, length);
			this.c();
		}
		public byte[] D()
		{
			base.p();
			byte[] result = this.signedData1.L();
			return result;
		}
		public int q()
		{
			base.p();
			int result = this.signedData1.S();
			return result;
		}
		public byte[] p()
		{
			base.p();
			byte[] result = this.signedData2.L();
			return result;
		}
		public int y()
		{
			base.p();
			int result = this.signedData2.S();
			return result;
		}
		public int v()
		{
			base.p();
			base.q();
			int result = this.hashedLength;
			return result;
		}
		/// <summary>
		/// Always adds a type 2 subpacket stamped with IRc.EL() to the hashed list. For values 16
		/// through 19 it also adds the type 11, 21 and 22 preference lists from IRc, a type 30
		/// subpacket holding byte 1 and a type 23 subpacket holding byte 128.
		/// </summary>
		public void KMx(int value)
		{
			IRW creationTimePacket = (IRW)INH.CreateSubpacket(2, false);
			creationTimePacket.X(IRc.EL());
			this.hashedSubpackets.Add(creationTimePacket);
			bool flag = value <= 19 && value >= 16;
			if (flag)
			{
				INa symmetricPacket = (INa)INH.CreateSubpacket(11, false);
				// When vZv.w is set, each symmetric algorithm from IRc.E() must pass IRc.o against
				// IRc.U(). The first one that fails throws Ibk 125, and the type 2 subpacket
				// already added stays in the list.
				flag = vZv.w;
				if (flag)
				{
					byte[] algorithms = IRc.E();
					for (int i = 0; i < algorithms.Length; i++)
					{
						flag = !IRc.o(IRc.U(), algorithms[i]);
						if (flag)
						{
							throw new Ibk(125, IRc.GS(algorithms[i]) + " is not a FIPS compliant algorithm.");
						}
					}
				}
				symmetricPacket.S(IRc.E(), IRc.b());
				this.hashedSubpackets.Add(symmetricPacket);
				INF hashPacket = (INF)INH.CreateSubpacket(21, false);
				// The same check runs for hash algorithms from IRc.R() against IRc.i() and fails
				// with Ibk 126. By then the type 11 subpacket is already in the list.
				flag = vZv.w;
				if (flag)
				{
					byte[] algorithms = IRc.R();
					for (int i = 0; i < algorithms.Length; i++)
					{
						flag = !IRc.o(IRc.i(), algorithms[i]);
						if (flag)
						{
							throw new Ibk(126, IRc.Go(algorithms[i]) + " is not a FIPS compliant algorithm.");
						}
					}
				}
				hashPacket.S(IRc.R(), IRc.p());
				this.hashedSubpackets.Add(hashPacket);
				INZ compressionPacket = (INZ)INH.CreateSubpacket(22, false);
				compressionPacket.S(IRc.c(), IRc.a());
				this.hashedSubpackets.Add(compressionPacket);
				IRM featuresPacket = (IRM)INH.CreateSubpacket(30, false);
				byte[] flags = new byte[1]
				{
					1
				};
				featuresPacket.S(flags, 1);
				this.hashedSubpackets.Add(featuresPacket);
				IRG keyServerPacket = (IRG)INH.CreateSubpacket(23, false);
				flags[0] = 128;
				keyServerPacket.S(flags, 1);
				this.hashedSubpackets.Add(keyServerPacket);
			}
		}
		/// <summary>
		/// The caller has already fed the signed data into hash. This appends the trailer, finishes
		/// the digest and hands it to VerifyDigest.
		/// </summary>
		public bool L(INe publicKey, kyy hash)
		{
			bbP digest = new bbP();
			this.ComputeDigest(hash, digest);
			bool result = this.VerifyDigest(publicKey, digest.h(), digest.v());
			return result;
		}
		/// <summary>
		/// Builds its own hash over the signer key, the target and the trailer, then verifies the
		/// result.
		/// </summary>
		public bool m(INe publicKey, Ice target)
		{
			bbP digest = new bbP();
			this.ComputeCertificationDigest(publicKey, target, digest);
			bool result = this.VerifyDigest(publicKey, digest.h(), digest.v());
			return result;
		}
		/// <summary>
		/// The version is set first because ComputeDigest picks its trailer from it. Legacy forces
		/// version 3; otherwise the key's W() value is used, and KMH rejects it unless it is 3 or
		/// 4.
		/// </summary>
		public void f(INs secretKey, string passphrase, bool legacy, kyy hash)
		{
			bbP digest = new bbP();
			bool flag = legacy;
			if (flag)
			{
				this.KMH(3);
			}
			else
			{
				this.KMH(((INe)secretKey).W());
			}
			this.ComputeDigest(hash, digest);
			this.SignDigest(secretKey, passphrase, digest.h(), digest.v());
		}
		/// <summary>
		/// Version 4 returns the type 16 subpacket from either list, or kjR.t when there is none.
		/// </summary>
		public byte[] z()
		{
			bool flag = this.k() == 3;
			byte[] result;
			if (flag)
			{
				result = this.issuerKeyId.L();
			}
			else
			{
				IRX issuer = (IRX)this.FindSubpacket(16);
				result = ((issuer == null) ? kjR.t : issuer.i());
			}
			return result;
		}
		/// <summary>
		/// Updates an existing type 16 subpacket, or adds a new one to the unhashed list. The field
		/// copy keeps version 3 output in step.
		/// </summary>
		public void S(byte[] keyId, int length)
		{
			IRX issuer = (IRX)this.FindSubpacket(16);
			bool flag = issuer == null;
			if (flag)
			{
				IRX newIssuer = (IRX)INH.CreateSubpacket(16, false);
				newIssuer.f(keyId, length);
				this.U().Add(newIssuer);
			}
			else
			{
				issuer.f(keyId, length);
			}
			this.issuerKeyId.D(keyId, length);
			this.c();
		}
		/// <summary>
		/// In version 4 the constructor's creationTime is ignored. The type 2 subpacket is read
		/// instead, giving 0 when it is absent.
		/// </summary>
		public long ak()
		{
			bool flag = this.k() == 3;
			long result;
			if (flag)
			{
				result = this.creationTime;
			}
			else
			{
				IRW creationTimePacket = (IRW)this.FindSubpacket(2);
				result = ((creationTimePacket == null) ? 0L : creationTimePacket.q());
			}
			return result;
		}
		public uint aa()
		{
			bool flag = this.k() == 3;
			uint result;
			if (flag)
			{
				result = 0u;
			}
			else
			{
				IRI expirationPacket = (IRI)this.FindSubpacket(9);
				result = ((expirationPacket == null) ? 0u : expirationPacket.L());
			}
			return result;
		}
		public bool @as()
		{
			bool result = this.k() != 3 && this.FindSubpacket(27) != null;
			return result;
		}
		/// <summary>
		/// Falls back to 15, the low four bits set, for version 3 or when no type 27 subpacket
		/// exists. Otherwise only the first byte of that subpacket counts.
		/// </summary>
		public int aj()
		{
			bool flag = this.k() == 3;
			int result;
			if (flag)
			{
				result = 15;
			}
			else
			{
				IRO keyFlagsPacket = (IRO)this.FindSubpacket(27);
				flag = (keyFlagsPacket == null);
				if (flag)
				{
					result = 15;
				}
				else
				{
					result = (keyFlagsPacket.W()[0] & 255);
				}
			}
			return result;
		}
		public int ax()
		{
			IRM featuresPacket = (IRM)this.FindSubpacket(30);
			bool flag = featuresPacket == null;
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				result = (featuresPacket.W()[0] & 255);
			}
			return result;
		}
		public byte[] ao()
		{
			bool flag = this.k() == 3;
			byte[] result;
			if (flag)
			{
				result = kjR.t;
			}
			else
			{
				INL revocationKeyPacket = (INL)this.FindSubpacket(12);
				result = ((revocationKeyPacket == null) ? kjR.t : revocationKeyPacket.S());
			}
			return result;
		}
		/// <summary>
		/// This query and aw read the same type 29 subpacket. They return 0 and empty text for
		/// version 3 or when the subpacket is missing.
		/// </summary>
		public int ai()
		{
			bool flag = this.k() == 3;
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				INN reasonPacket = (INN)this.FindSubpacket(29);
				result = ((reasonPacket == null) ? 0 : reasonPacket.k());
			}
			return result;
		}
		public string aw()
		{
			bool flag = this.k() == 3;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				INN reasonPacket = (INN)this.FindSubpacket(29);
				result = ((reasonPacket == null) ? "" : reasonPacket.c());
			}
			return result;
		}
		/// <summary>
		/// For version 3 only the default is written; otherwise it is written when subpacket 11 is
		/// missing.
		/// </summary>
		public void KMT(IPv output)
		{
			bool flag = this.k() == 3;
			if (flag)
			{
				output.X(IRc.U());
				return;
			}
			INa symmetricPacket = (INa)this.FindSubpacket(11);
			flag = (symmetricPacket == null);
			if (flag)
			{
				output.X(IRc.U());
			}
			else
			{
				output.o(symmetricPacket.W(), symmetricPacket.c());
			}
		}
		/// <summary>
		/// Same pattern as KMT, applied to the type 21 list with IRc.i() as the default.
		/// </summary>
		public void KMA(IPv output)
		{
			bool flag = this.k() == 3;
			if (flag)
			{
				output.X(IRc.i());
				return;
			}
			INF hashPacket = (INF)this.FindSubpacket(21);
			flag = (hashPacket == null);
			if (flag)
			{
				output.X(IRc.i());
			}
			else
			{
				output.o(hashPacket.W(), hashPacket.c());
			}
		}
		/// <summary>
		/// The type 22 list defaults to four bytes from IcT.V.
		/// </summary>
		public void KMs(IPv output)
		{
			bool flag = this.k() == 3;
			if (flag)
			{
				output.o(IcT.V, 4);
				return;
			}
			INZ compressionPacket = (INZ)this.FindSubpacket(22);
			flag = (compressionPacket == null);
			if (flag)
			{
				output.o(IcT.V, 4);
			}
			else
			{
				output.o(compressionPacket.W(), compressionPacket.c());
			}
		}
		/// <summary>
		/// Every digest path, KMw and KCY call this before relying on the version.
		/// </summary>
		private void CheckVersion(int value)
		{
			bool flag = value == 3 || value == 4;
			if (!flag)
			{
				IPv message = new IPv();
				message.E("Do not support version ");
				message.o(value);
				message.U("  signature packet");
				throw new Ibk(108, message.b());
			}
		}
		/// <summary>
		/// Hashed subpackets are searched first, so a hashed entry of a type hides an unhashed
		/// one of the same type.
		/// </summary>
		private Ice FindSubpacket(int type)
		{
			kMT list = this.L();
			for (int i = 0; i < list.Count; i++)
			{
				Ice ice = (Ice)list[i];
				bool flag = ice.i() != type;
				if (!flag)
				{
					return ice;
				}
			}
			list = this.U();
			for (int i = 0; i < list.Count; i++)
			{
				Ice ice = (Ice)list[i];
				bool flag = ice.i() != type;
				if (!flag)
				{
					return ice;
				}
			}
			return null;
		}
		/// <summary>
		/// The cheap check runs first: the stored prefix must be two bytes long and match the first
		/// two digest bytes, or false returns without touching the key. Only then does IRc.b
		/// receive the key, both signature parts and the hash algorithm name.
		/// </summary>
		private bool VerifyDigest(INe publicKey, byte[] digest, int length)
		{
			this.CheckVersion(this.k());
			bool flag = length >= 2 && this.n() == 2;
			bool result;
			if (flag)
			{
				flag = (digest[0] != this.f()[0] || digest[1] != this.f()[1]);
				if (!flag)
				{
					object key = publicKey.Pc();
					bool verified = false;
					verified = IRc.b(key, this.D(), this.q(), this.p(), this.y(), digest, length, IRc.Go(this.i()));
					result = verified;
					return result;
				}
			}
			result = false;
			return result;
		}
		/// <summary>
		/// The prefix is stored before signing, so it is already set even if signing later throws.
		/// A CryptographicException from unlocking or signing becomes Ibk 120.
		/// </summary>
		private void SignDigest(INs secretKey, string passphrase, byte[] digest, int length)
		{
			this.CheckVersion(this.k());
			this.b(digest, 2);
			try
			{
				object key = secretKey.f(passphrase);
				int algorithm = this.o();
				IPv signature = new IPv();
				IRc.L(key, digest, length, IRc.Go(this.i()), signature);
				// These algorithms split the value at the floor midpoint, so 64 bytes become 32
				// and 32, and 65 become 32 and 33.
				bool flag = algorithm == 17 || algorithm == 19 || algorithm == 22;
				if (flag)
				{
					int half = signature.S() / 2;
					this.signedData1.D(signature.L(), half);
					this.signedData2.D(signature.Xc(half), signature.S() - half);
				}
				else
				{
					this.signedData1.D(signature.L(), signature.S());
					// Clearing the second part keeps an earlier split value from being written
					// out.
					this.signedData2.m();
				}
			}
			catch (System.Security.Cryptography.CryptographicException innerException)
			{
				throw new Ibk(innerException, 120, IRc.Gk(120));
			}
			// When no type 16 subpacket exists, S adds one to the unhashed list, which lies past
			// hashedLength and so outside the digest just signed.
			IPv keyId = new IPv();
			secretKey.b(keyId);
			this.S(keyId.L(), keyId.S());
		}
		/// <summary>
		/// A null hash throws Ibk 508. The version then decides the trailer added to what the
		/// caller already hashed.
		/// </summary>
		private void ComputeDigest(kyy hash, bbP digest)
		{
			bool flag = hash == null;
			if (flag)
			{
				throw new Ibk(508, "hash is null, should not happen!");
			}
			this.CheckVersion(this.k());
			byte[] trailer = new byte[2];
			try
			{
				IPv buffer = new IPv();
				flag = (this.k() == 4);
				if (flag)
				{
					// Version 4 hashes the first hashedLength bytes of base.q(), then the bytes 4
					// and 255, then that count as four bytes. For example, a hashed part that ends
					// at byte 40 adds those 40 bytes, 4, 255 and 40.
					trailer[0] = 4;
					trailer[1] = 255;
					IRc.L(hash, base.q(), 0, this.v());
					IRc.L(hash, trailer, 2);
					Ice.c(buffer, this.v(), 4);
				}
				else
				{
					// Version 3 hashes only the signature type as one byte, followed by the
					// creation time.
					flag = (this.k() == 3);
					if (flag)
					{
						Ice.c(buffer, this.a(), 1);
						Ice.S(buffer, this.ak());
					}
				}
				IRc.E(hash, buffer.L(), buffer.S());
				IRc.a(hash, digest);
			}
			catch (System.Security.Cryptography.CryptographicException innerException)
			{
				throw new Ibk(innerException);
			}
		}
		/// <summary>
		/// Chooses what to hash from the target's i() type and checks that this packet's signature
		/// type fits that target, then appends the same trailer as ComputeDigest.
		/// </summary>
		private void ComputeCertificationDigest(INe publicKey, Ice target, bbP digest)
		{
			this.CheckVersion(this.k());
			Ice ice = target;
			IPv buffer = new IPv();
			try
			{
				int[] allowed = new int[5];
				byte[] header = new byte[2];
				kyy hash = IRc.R(this.i());
				// Unless the target is type 11, the signer key is hashed first: byte 153, its
				// KCZ() length as two bytes, then its bytes.
				bool flag = ice.i() != 11;
				if (flag)
				{
					header[0] = 153;
					IRc.L(hash, header, 1);
					buffer.m();
					Ice.c(buffer, publicKey.KCZ(), 2);
					IRc.L(hash, buffer.L(), buffer.S());
					IRc.L(hash, publicKey.q(), publicKey.KCZ());
				}
				// Type 13 targets require signature types 16 to 19. Version 4 adds byte 180 and a
				// four-byte length in front of the target bytes; version 3 hashes them bare.
				flag = (ice.i() == 13);
				if (flag)
				{
					allowed[0] = 16;
					allowed[1] = 17;
					allowed[2] = 18;
					allowed[3] = 19;
					header[0] = 180;
					this.CheckSignatureType(allowed, 4);
					flag = (this.k() == 4);
					if (flag)
					{
						IRc.L(hash, header, 1);
						buffer.m();
						Ice.c(buffer, ice.R(), 4);
						IRc.L(hash, buffer.L(), buffer.S());
					}
					IRc.L(hash, ice.q(), ice.R());
				}
				else
				{
					// Key targets allow five signature types, but only 24, 25 and 40 hash the
					// target key as well. Types 32 and 31 cover only the signer key.
					flag = (ice.i() == 6 || ice.i() == 14 || ice.i() == 5 || ice.i() == 7);
					if (flag)
					{
						allowed[0] = 24;
						allowed[1] = 25;
						allowed[2] = 40;
						allowed[3] = 32;
						allowed[4] = 31;
						this.CheckSignatureType(allowed, 5);
						flag = (this.a() == 24 || this.a() == 25 || this.a() == 40);
						if (flag)
						{
							header[0] = 153;
							INe subKey = (INe)ice;
							IRc.L(hash, header, 1);
							buffer.m();
							Ice.c(buffer, subKey.KCZ(), 2);
							IRc.L(hash, buffer.L(), buffer.S());
							IRc.L(hash, subKey.q(), subKey.KCZ());
						}
					}
					else
					{
						// Type 11 allows signature types 0 and 1 and hashes only the literal's h()
						// content. Any other target type throws Ibk 112.
						flag = (ice.i() == 11);
						if (flag)
						{
							allowed[0] = 0;
							allowed[1] = 1;
							INP literal = (INP)ice;
							this.CheckSignatureType(allowed, 2);
							IRc.L(hash, literal.h(), literal.E());
						}
						else
						{
							throw new Ibk(112, "Unsupported signature type.");
						}
					}
				}
				// The buffer is cleared first because it still holds a length written above.
				flag = (this.k() == 4);
				if (flag)
				{
					header[0] = 4;
					header[1] = 255;
					IRc.L(hash, base.q(), this.v());
					IRc.L(hash, header, 2);
					buffer.m();
					Ice.c(buffer, this.v(), 4);
				}
				else
				{
					flag = (this.k() == 3);
					if (flag)
					{
						buffer.m();
						Ice.c(buffer, this.a(), 1);
						Ice.S(buffer, this.ak());
					}
				}
				IRc.E(hash, buffer.L(), buffer.S());
				IRc.a(hash, digest);
			}
			catch (System.Security.Cryptography.CryptographicException innerException)
			{
				throw new Ibk(innerException);
			}
		}
		/// <summary>
		/// Passes when a() equals one of the first count entries, and a null array or no match
		/// throws Ibk 111. The count keeps the unused zero slots of the five-slot array from
		/// matching signature type 0.
		/// </summary>
		private void CheckSignatureType(int[] allowed, int count)
		{
			bool flag = allowed != null;
			if (flag)
			{
				for (int i = 0; i < count; i++)
				{
					flag = (this.a() == allowed[i]);
					if (flag)
					{
						return;
					}
				}
			}
			throw new Ibk(111, "Unexpected signature type.");
		}
		/// <summary>
		/// The field order must mirror KCY. Version 3 adds the byte 5, the creation time and the
		/// issuer ID; version 4 adds the two subpacket blocks.
		/// </summary>
		protected internal override void KMw(IPv buffer)
		{
			this.CheckVersion(this.version);
			Ice.c(buffer, this.version, 1);
			bool flag = this.version == 3;
			if (flag)
			{
				Ice.c(buffer, 5, 1);
			}
			Ice.c(buffer, this.signatureType, 1);
			flag = (this.version == 3);
			if (flag)
			{
				Ice.S(buffer, this.creationTime);
				Ice.S(buffer, this.issuerKeyId.L(), this.issuerKeyId.S());
			}
			Ice.c(buffer, this.publicKeyAlgorithm, 1);
			Ice.c(buffer, this.hashAlgorithm, 1);
			flag = (this.version == 4);
			if (flag)
			{
				INH.WriteSubpackets(buffer, this.hashedSubpackets);
				// The digest code hashes this many bytes from the start of base.q(), so the count
				// covers everything written so far, not just the subpackets.
				this.hashedLength = buffer.S();
				INH.WriteSubpackets(buffer, this.unhashedSubpackets);
			}
			// The prefix is written raw. Each signature part goes through Ice.p only when it is
			// non-empty.
			buffer.o(this.hashLeft16.L(), this.hashLeft16.S());
			flag = (this.signedData1.S() > 0);
			if (flag)
			{
				Ice.p(buffer, this.signedData1.L(), this.signedData1.S());
			}
			flag = (this.signedData2.S() > 0);
			if (flag)
			{
				Ice.p(buffer, this.signedData2.L(), this.signedData2.S());
			}
		}
		/// <summary>
		/// A bad version throws Ibk 108 before any other field is read, and a version 3 body whose
		/// next byte is not 5 throws Ibk 105.
		/// </summary>
		protected internal override void KCY()
		{
			this.version = this.S(1);
			this.CheckVersion(this.version);
			bool flag = this.version == 3;
			if (flag)
			{
				flag = (this.S(1) != 5);
				if (flag)
				{
					throw new Ibk(105, "Unexpected data.");
				}
			}
			this.signatureType = this.S(1);
			flag = (this.version == 3);
			if (flag)
			{
				this.creationTime = this.RS();
				this.issuerKeyId.m();
				this.y(this.issuerKeyId);
			}
			this.publicKeyAlgorithm = this.S(1);
			this.hashAlgorithm = this.S(1);
			flag = (this.version == 4);
			if (flag)
			{
				this.hashedSubpackets.Clear();
				this.ReadSubpackets(this.hashedSubpackets);
				// Taken from base.z() right after the hashed block and before the unhashed block
				// is read.
				this.hashedLength = base.z();
				this.unhashedSubpackets.Clear();
				this.ReadSubpackets(this.unhashedSubpackets);
			}
			this.hashLeft16.m();
			this.h(this.hashLeft16, 2);
			this.signedData1.m();
			// Each part is read only when RR() is true; otherwise it stays empty after the reset.
			flag = this.RR();
			if (flag)
			{
				this.n(this.signedData1);
			}
			this.signedData2.m();
			flag = this.RR();
			if (flag)
			{
				this.n(this.signedData2);
			}
		}
		/// <summary>
		/// Reads a two-byte total, then parses subpackets until C reaches the end of the block. Any
		/// length that would run past the end throws Ibk 105.
		/// </summary>
		private void ReadSubpackets(kMT list)
		{
			this.X(2);
			int total = this.S(2);
			bool flag = total > 0;
			if (flag)
			{
				this.X(total);
				int end = this.C + total;
				while (this.C < end)
				{
					byte[] data = base.q();
					int position = this.C;
					this.C = position + 1;
					int length = data[position] & 255;
					// A first byte from 192 to 223 starts a two-byte length, ((first - 192) << 8)
					// + second + 192. For example, 197 then 16 give 1280 + 16 + 192 = 1488.
					flag = (length >= 192 && length <= 223);
					if (flag)
					{
						flag = (this.C >= end);
						if (flag)
						{
							throw new Ibk(105, "Unexpected data.");
						}
						int high = length - 192 << 8;
						data = base.q();
						position = this.C;
						this.C = position + 1;
						int combined = high + (data[position] & 255) + 192;
						length = combined;
					}
					else
					{
						flag = (length == 255);
						if (flag)
						{
							flag = (end - this.C < 4);
							if (flag)
							{
								throw new Ibk(105, "Unexpected data.");
							}
							length = IRc.h(base.q(), this.C, 4);
							this.C += 4;
						}
					}
					// The length counts the tag byte, so 0 is rejected and 1 means an empty body.
					flag = (length < 1 || length > end - this.C);
					if (flag)
					{
						throw new Ibk(105, "Unexpected data.");
					}
					data = base.q();
					position = this.C;
					this.C = position + 1;
					byte tag = data[position];
					// The low seven bits of the tag choose the class, and bit 7 is passed on as
					// the critical flag.
					Ice ice = INH.CreateSubpacket(tag & 127, IRc.U(tag, 7));
					length--;
					ice.R(bIR.J(base.q(), this.C, length), length);
					this.C += length;
					list.Add(ice);
				}
			}
		}
		/// <summary>
		/// Writes a two-byte total, then a length, tag and body for each subpacket. A subpacket
		/// whose D() is false throws Ibk 106, and a null list writes a zero total.
		/// </summary>
		private static void WriteSubpackets(IPv output, kMT list)
		{
			IPv packets = new IPv();
			IPv body = new IPv();
			for (int i = 0; list != null && i < list.Count; i++)
			{
				Ice ice = (Ice)list[i];
				bool flag = ice.D();
				if (!flag)
				{
					throw new Ibk(106, IRc.Gk(106));
				}
				body.D(ice.q(), ice.R());
				// The length includes the tag byte. Values under 192 take one byte. Values up to
				// 8383, the two-byte maximum ((223 - 192) << 8) + 255 + 192, take two: 1000 gives
				// offset 808, then bytes 195 and 40. Larger values are written as 255 and four
				// bytes.
				int length = body.S() + 1;
				flag = (length <= 8383);
				if (flag)
				{
					flag = (length < 192);
					if (flag)
					{
						packets.J((byte)(length & 255));
					}
					else
					{
						int offset = length - 192;
						packets.J((byte)((offset >> 8) + 192));
						packets.J((byte)(offset & 255));
					}
				}
				else
				{
					packets.J(byte.MaxValue);
					IRc.a(packets, (long)length, 4);
				}
				byte tag = (byte)(ice.i() & 255);
				flag = ice.h();
				if (flag)
				{
					tag |= 128;
				}
				packets.J(tag);
				packets.o(body.L(), body.S());
			}
			Ice.c(output, packets.S(), 2);
			output.o(packets.L(), packets.S());
		}
		/// <summary>
		/// Types without their own class get a plain Ice that records the type and the critical
		/// flag.
		/// </summary>
		private static Ice CreateSubpacket(int type, bool critical)
		{
			Ice ice = null;
			switch (type)
			{
			case 2:
				ice = new IRW();
				break;
			case 3:
				ice = new IRP();
				break;
			case 4:
				ice = new IRj();
				break;
			case 5:
				ice = new INT();
				break;
			case 6:
				ice = new IRv();
				break;
			case 7:
				ice = new IRk();
				break;
			case 9:
				ice = new IRI();
				break;
			case 10:
				ice = new IRb();
				break;
			case 11:
				ice = new INa();
				break;
			case 12:
				ice = new INL();
				break;
			case 16:
				ice = new IRX();
				break;
			case 20:
				ice = new INc();
				break;
			case 21:
				ice = new INF();
				break;
			case 22:
				ice = new INZ();
				break;
			case 23:
				ice = new IRG();
				break;
			case 24:
				ice = new IRD();
				break;
			case 25:
				ice = new IRu();
				break;
			case 26:
				ice = new IRe();
				break;
			case 27:
				ice = new IRO();
				break;
			case 28:
				ice = new IRs();
				break;
			case 29:
				ice = new INN();
				break;
			case 30:
				ice = new IRM();
				break;
			case 31:
				ice = new INR();
				break;
			case 32:
				ice = new IRy();
				break;
			case 33:
				ice = new INQ();
				break;
			default:
				ice = new Ice();
				ice.q(type, critical);
				break;
			}
			return ice;
		}
		/// <summary>
		/// Version 4 lists both subpacket blocks, and version 3 shows the creation time and an
		/// 8-byte issuer ID.
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			this.jmo.U("\r\n\tVersion: ");
			this.jmo.o(this.k());
			this.jmo.U("\r\n\tSignature Type: ");
			this.jmo.o(this.a());
			this.jmo.U(", ");
			this.jmo.U(IRc.Gi(this.a()));
			this.jmo.U("\r\n\tPublic-key Algorithm: ");
			this.jmo.U(IRc.Gm(this.o()));
			this.jmo.U("\r\n\tHash Algorithm: ");
			this.jmo.U(IRc.Go(this.i()));
			bool flag = this.k() == 4;
			if (flag)
			{
				Ice.b("Hashed Subpacket", this.L(), this.jmo);
				Ice.b("Unhashed Subpacket", this.U(), this.jmo);
			}
			else
			{
				flag = (this.k() == 3);
				if (flag)
				{
					this.jmo.U("\r\n\tCreation Time: ");
					IRc.z(this.ak(), "dd-MMM-yyyy HH:mm:ss", this.jmo);
					this.jmo.U("\r\n\tIssuer KeyId: ");
					IRc.EL(this.z(), 8, this.jmo);
				}
			}
			this.jmo.U("\r\n\tLeft 16 bits Hash: ");
			IRc.EL(this.f(), this.n(), this.jmo);
			flag = (this.q() > 0);
			if (flag)
			{
				this.jmo.U("\r\n\tSigned Data1: ");
				IRc.EL(this.D(), this.q(), this.jmo);
			}
			flag = (this.y() > 0);
			if (flag)
			{
				this.jmo.U("\r\n\tSigned Data2: ");
				IRc.EL(this.p(), this.y(), this.jmo);
			}
			string result = this.jmo.b();
			return result;
		}
	}
}
