using System;
using System.Security.Cryptography;

namespace Compression
{
	/// <summary>
	/// Packet tag 6 holding a version 2, 3 or 4 public key; the algorithm id picks which of the key
	/// fields are used.
	/// </summary>
	class PublicKeyPacket : Packet
	{
		private int version;
		private long creationTime;
		private int expireDays;
		protected internal byte Algorithm;
		protected internal int CurveId;
		private ByteBuffer2 fingerprint = new ByteBuffer2();
		protected internal TextBuffer Modulus = new TextBuffer();
		protected internal TextBuffer Exponent = new TextBuffer();
		protected internal TextBuffer PrimeP = new TextBuffer();
		protected internal TextBuffer PrimeQ = new TextBuffer();
		protected internal TextBuffer Generator = new TextBuffer();
		protected internal TextBuffer PublicValue = new TextBuffer();
		protected internal TextBuffer EcPoint = new TextBuffer();
		protected internal TextBuffer KdfParameters = new TextBuffer();
		public PublicKeyPacket()
		{
			this.SetTag(6);
			version = 4;
			// A new key takes its creation time from ERR.X() and an expiry of 0 days, which is
			// only written for version 3.
			creationTime = ERR.X();
			Algorithm = 1;
			expireDays = 0;
			// -1 marks that no curve has been set.
			CurveId = -1;
		}

		/// <summary>
		/// Export version of 'Public-Key Packet'.
		/// </summary>
		/// <returns>Version of 'Public-Key Packet'.</returns>
		public int IsBuffering()
		{
			ParseIfPending();
			int d = version;
			return d;
		}

		/// <summary>
		/// Export the timestamp of 'Public-Key Packet'.
		/// </summary>
		/// <returns>Datetime value of 'Public-Key Packet'.</returns>
		public long GetLength()
		{
			ParseIfPending();
			long d = creationTime;
			return d;
		}

		/// <summary>
		/// Export the expiration days of 'Public-Key Packet'.
		/// </summary>
		/// <returns>Expiration time of 'Public-Key Packet'.</returns>
		public int ClearState()
		{
			ParseIfPending();
			int d = expireDays;
			return d;
		}

		/// <summary>
		/// Export the algorithm of 'Public-Key Packet'.
		/// </summary>
		/// <returns>Algorithm identifier of 'Public-Key Packet'.</returns>
		public byte IsCritical()
		{
			ParseIfPending();
			byte d = Algorithm;
			return d;
		}

		/// <summary>
		/// Import the algorithm of 'Public-Key Packet'.
		/// </summary>
		/// <param name="d">The value of algorithm of 'Public-Key Packet'.</param>
		public void SetAlgorithm(byte d)
		{
			bool p = Algorithm == d;
			if (!p)
			{
				Algorithm = d;
				this.BeginBuffering();
			}
		}

		/// <summary>
		/// Export byte array of 'Public-Key Packet's modulus.
		/// </summary>
		/// <returns>Byte array of 'Public-Key Packet's modulus.</returns>
		public byte[] GetTag()
		{
			ParseIfPending();
			byte[] d = Modulus.w();
			return d;
		}

		/// <summary>
		/// Export length of 'Public-Key Packet's modulus.
		/// </summary>
		/// <returns>Length of 'Public-Key Packet's modulus.</returns>
		public int GetModulusLength()
		{
			ParseIfPending();
			int d = Modulus.a();
			return d;
		}

		/// <summary>
		/// Import byte array of 'Public-Key Packet's modulus.
		/// </summary>
		/// <param name="d">Byte array to import.</param>
		/// <param name="p">Length of byte array to import.</param>
		public void SetModulus(byte[] d, int p)
		{
			Modulus.v(d, p);
			this.BeginBuffering();
		}

		/// <summary>
		/// Export byte array of 'Public-Key Packet's exponent.
		/// </summary>
		/// <returns>Byte array of 'Public-Key Packet's exponent.</returns>
		public byte[] IsNewFormat()
		{
			ParseIfPending();
			byte[] d = Exponent.w();
			return d;
		}

		/// <summary>
		/// Export length of 'Public-Key Packet's exponent.
		/// </summary>
		/// <returns>Length of 'Public-Key Packet's exponent.</returns>
		public int GetExponentLength()
		{
			ParseIfPending();
			int d = Exponent.a();
			return d;
		}

		/// <summary>
		/// Import byte array of 'Public-Key Packet's exponent.
		/// </summary>
		/// <param name="d">Byte array to import.</param>
		/// <param name="p">Length of byte array to import.</param>
		public void SetExponent(byte[] d, int p)
		{
			Exponent.v(d, p);
			this.BeginBuffering();
		}

		/// <summary>
		/// Export byte array of 'Public-Key Packet's prime p.
		/// </summary>
		/// <returns>Byte array of 'Public-Key Packet's prime p.</returns>
		public byte[] GetPrimeP()
		{
			ParseIfPending();
			byte[] d = PrimeP.w();
			return d;
		}

		/// <summary>
		/// Export length of 'Public-Key Packet's prime p.
		/// </summary>
		/// <returns>Length of 'Public-Key Packet's prime p.</returns>
		public int GetPrimePLength()
		{
			ParseIfPending();
			int d = PrimeP.a();
			return d;
		}

		/// <summary>
		/// Import byte array of 'Public-Key Packet's prime p.
		/// </summary>
		/// <param name="d">Byte array to import.</param>
		/// <param name="p">Length of byte array to import.</param>
		public void SetPrimeP(byte[] d, int p)
		{
			PrimeP.v(d, p);
			this.BeginBuffering();
		}

		/// <summary>
		/// Export byte array of 'Public-Key Packet's subgroup order q.
		/// </summary>
		/// <returns>Byte array of 'Public-Key Packet's subgroup order q.</returns>
		public byte[] Reset()
		{
			ParseIfPending();
			byte[] d = PrimeQ.w();
			return d;
		}

		/// <summary>
		/// Export length of 'Public-Key Packet's subgroup order q.
		/// </summary>
		/// <returns>Length of 'Public-Key Packet's subgroup order q.</returns>
		public int GetPrimeQLength()
		{
			ParseIfPending();
			int d = PrimeQ.a();
			return d;
		}

		/// <summary>
		/// Import byte array of 'Public-Key Packet's subgroup order q.
		/// </summary>
		/// <param name="d">Byte array to import.</param>
		/// <param name="p">Length of byte array to import.</param>
		public void SetPrimeQ(byte[] d, int p)
		{
			PrimeQ.v(d, p);
			this.BeginBuffering();
		}

		/// <summary>
		/// Export byte array of 'Public-Key Packet's generator g.
		/// </summary>
		/// <returns>Byte array of 'Public-Key Packet's generator g.</returns>
		public byte[] GetGenerator()
		{
			ParseIfPending();
			byte[] d = Generator.w();
			return d;
		}

		/// <summary>
		/// Export length of 'Public-Key Packet's generator g.
		/// </summary>
		/// <returns>Length of 'Public-Key Packet's generator g.</returns>
		public int GetGeneratorLength()
		{
			ParseIfPending();
			int d = Generator.a();
			return d;
		}

		/// <summary>
		/// Import byte array of 'Public-Key Packet's generator g.
		/// </summary>
		/// <param name="d">Byte array to import.</param>
		/// <param name="p">Length of byte array to import.</param>
		public void SetGenerator(byte[] d, int p)
		{
			Generator.v(d, p);
			this.BeginBuffering();
		}

		/// <summary>
		/// Export byte array of 'Public-Key Packet's public value y.
		/// </summary>
		/// <returns>Byte array of 'Public-Key Packet's public value y.</returns>
		public byte[] GetPublicValue()
		{
			ParseIfPending();
			byte[] d = PublicValue.w();
			return d;
		}

		/// <summary>
		/// Export length of 'Public-Key Packet's public value y.
		/// </summary>
		/// <returns>Length of 'Public-Key Packet's public value y.</returns>
		public int GetPublicValueLength()
		{
			ParseIfPending();
			int d = PublicValue.a();
			return d;
		}

		/// <summary>
		/// Import byte array of 'Public-Key Packet's public value y.
		/// </summary>
		/// <param name="d">Byte array to import.</param>
		/// <param name="p">Length of byte array to import.</param>
		public void SetPublicValue(byte[] d, int p)
		{
			PublicValue.v(d, p);
			this.BeginBuffering();
		}

		/// <summary>
		/// Export curve oid of 'Public-Key Packet'.
		/// </summary>
		/// <returns>Curve oid of 'Public-Key Packet'.</returns>
		public int GetCurveId()
		{
			ParseIfPending();
			int d = CurveId;
			return d;
		}

		/// <summary>
		/// Import curve oid to 'Public-Key Packet'.
		/// </summary>
		/// <param name="d">Curve oid to import.</param>
		public void SetCurveId(int d)
		{
			CurveId = d;
			this.BeginBuffering();
		}

		/// <summary>
		/// Export byte array of 'Public-Key Packet's EC curve point.
		/// </summary>
		/// <returns>Byte array of 'Public-Key Packet's EC curve point.</returns>
		public byte[] GetEcPoint()
		{
			ParseIfPending();
			byte[] d = EcPoint.w();
			return d;
		}

		/// <summary>
		/// Export length of 'Public-Key Packet's EC curve point.
		/// </summary>
		/// <returns>Length of 'Public-Key Packet's EC curve point.</returns>
		public int GetEcPointLength()
		{
			ParseIfPending();
			int d = EcPoint.a();
			return d;
		}

		/// <summary>
		/// Import byte array of 'Public-Key Packet's EC curve point.
		/// </summary>
		/// <param name="d">Byte array to import.</param>
		/// <param name="p">Length of byte array to import.</param>
		public void SetEcPoint(byte[] d, int p)
		{
			EcPoint.v(d, p);
			this.BeginBuffering();
		}

		/// <summary>
		/// Export byte array of 'Public-Key Packet's KDF Parameters.
		/// </summary>
		/// <returns>Byte array of 'Public-Key Packet's KDF Parameters.</returns>
		public byte[] GetKdfParameters()
		{
			ParseIfPending();
			byte[] d = KdfParameters.w();
			return d;
		}

		/// <summary>
		/// Export length of 'Public-Key Packet's KDF Parameters.
		/// </summary>
		/// <returns>Length of 'Public-Key Packet's KDF Parameters.</returns>
		public int GetKdfParametersLength()
		{
			ParseIfPending();
			int d = KdfParameters.a();
			return d;
		}

		/// <summary>
		/// Compute the length of the key body of 'Public-Key Packet'.
		/// </summary>
		/// <returns>The length of 'Public-Key Packet'.</returns>
		public virtual int GetKeyBodyLength()
		{
			// Subclasses may override this; the fingerprint and the key id of version 4 keys hash
			// exactly this many body bytes.
			int d = base.GetLength();
			return d;
		}

		/// <summary>
		/// Create a the public key pair object in current public key packet.
		/// </summary>
		/// <returns>Public key pair.</returns>
		public object CreatePublicKeyParameters()
		{
			CheckVersion(this.IsBuffering());
			ElGamalKey aa;
			EcKeyParameters ad;
			TextBuffer ae;
			object ag;
			byte ah = this.IsCritical();
			bool ai;
			switch (ah)
			{
				case 1:
				case 2:
				case 3:
					ag = new RSAParameters()
					{
						Modulus = GetTag(),
						Exponent = this.IsNewFormat()
					};
					break;

				case 17:
					ag = new DSAParameters()
					{
						Y = GetPublicValue(),
						P = GetPrimeP(),
						G = this.GetGenerator(),
						Q = Reset()
					};
					break;

				case 16:
					// ElGamal keys are refused only when ByteDefaults.ekm is set; the other FIPS
					// check used by the session key packet is not made here.
					ai = !ByteDefaults.ekm;
					if (!ai)
					{
						throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
					}

					aa = new ElGamalKey();
					aa.H = GetPrimeP();
					aa.a = this.GetGenerator();
					aa.L = GetPublicValue();
					ag = aa;
					break;

				case 18:
				case 19:
				case 22:
					ad = new EcKeyParameters();
					ad.fmc = this.GetCurveId();
					// The two branches load the EC point in the two forms the curve may use.
					ai = !ad.vi();
					if (!ai)
					{
						ad.fma = ERR.i(this.GetEcPoint());
					}
					else
					{
						ad.D(this.GetEcPoint());
					}

					ag = ad;
					break;

				default:
					ae = new TextBuffer();
					ae.o("Unsupport public-key algorithms: ");
					ae.w(ERR.Rc(this.IsCritical()));
					throw new PgpException(109, ae.e());
			}

			return ag;
		}

		/// <summary>
		/// Create a new public key pair object to the current public key packet.
		/// </summary>
		/// <param name="d">New public key pair.</param>
		public virtual void LoadPublicKeyParameters(object d)
		{
			RSAParameters p;
			byte[] aa;
			DSAParameters ad;
			ElGamalKey ae;
			EcKeyParameters ag;
			byte[] ah;
			TextBuffer ai;
			bool ao = !(d is RSAParameters);
			if (!ao)
			{
				p = (RSAParameters)d;
				// Leading zero bytes are removed from the RSA modulus one at a time, so its MPI
				// and the version 3 key id use its significant bytes. An all-zero modulus would
				// run out of bytes and fail.
				while (p.Modulus[0] == 0)
				{
					aa = new byte[p.Modulus.Length - 1];
					EdiHashLookup.f(p.Modulus, 1, aa, 0, aa.Length);
					p.Modulus = aa;
				}

				this.SetModulus(p.Modulus, p.Modulus.Length);
				SetExponent(p.Exponent, p.Exponent.Length);
				// RSA keys are always stored as algorithm 1, whatever RSA id they had before.
				this.SetAlgorithm((byte)1);
			}
			else
			{
				ao = !(d is DSAParameters);
				if (!ao)
				{
					ad = (DSAParameters)d;
					SetPublicValue(ad.Y, ad.Y.Length);
					this.SetPrimeP(ad.P, ad.P.Length);
					SetGenerator(ad.G, ad.G.Length);
					SetPrimeQ(ad.Q, ad.Q.Length);
					this.SetAlgorithm((byte)17);
				}
				else
				{
					ao = !(d is ElGamalKey);
					if (!ao)
					{
						ao = !ByteDefaults.ekm;
						if (!ao)
						{
							throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
						}

						ae = (ElGamalKey)d;
						this.SetPrimeP(ae.H, ae.H.Length);
						SetGenerator(ae.a, ae.a.Length);
						SetPublicValue(ae.L, ae.L.Length);
						this.SetAlgorithm((byte)16);
					}
					else
					{
						ao = !(d is EcKeyParameters);
						if (!ao)
						{
							ag = (EcKeyParameters)d;
							// Keys of either kind tested here set the curve, keep only the point and
							// get algorithm 18 or 22; other EC keys set the curve and become
							// algorithm 19.
							ao = !ag.vd() && !ag.m();
							if (!ao)
							{
								SetCurveId(ag.fmc);
								ah = ERR.c(ag.fma);
								SetEcPoint(ah, ah.Length);
								this.SetAlgorithm(ag.m() ? (byte)18 : (byte)22);
							}
							else
							{
								SetCurveId(ag.fmc);
								ah = ag.e(false);
								SetEcPoint(ah, ah.Length);
								this.SetAlgorithm((byte)19);
							}
						}
						else
						{
							ai = new TextBuffer();
							ai.o("Unsupport public-key algorithms: ");
							ai.w(ERR.Rc(this.IsCritical()));
							throw new PgpException(109, ai.e());
						}
					}
				}
			}
		}

		/// <summary>
		/// Compute the 8 bytes of key-id.
		/// </summary>
		/// <param name="d">The computation result.</param>
		public void WriteKeyId(TextBuffer d)
		{
			CheckVersion(this.IsBuffering());
			TextBuffer p = new TextBuffer();
			bool aa = !(this.IsBuffering() == 4);
			if (!aa)
			{
				ComputeFingerprint(p);
				// A version 4 key id is the last 8 bytes of the fingerprint.
				p.gf(p.a() - 8);
				d.e(p.w(), 8);
			}
			else
			{
				ParseIfPending();
				// Versions 2 and 3 take the key id from the low 8 bytes of the RSA modulus, which
				// needs at least 8 modulus bytes.
				d.e(Modulus.gc(Modulus.a() - 8), 8);
			}
		}

		/// <summary>
		/// Save the exported public key under a ".key" name.
		/// </summary>
		/// <param name="d">The name passed along with the exported key.</param>
		/// <param name="p">The result.</param>
		public void SaveToKeyFile(string d, TextBuffer p)
		{
			TextBuffer aa = new TextBuffer();
			this.ExportPublicKey(aa);
			// The ".key" suffix is appended to the exported text before it is passed with d to
			// ERR.h.
			aa.w(".key");
			ERR.h(d, aa.e(), p);
		}

		/// <summary>
		/// Write the public key parameters of 'Public-Key Packet'.
		/// </summary>
		/// <param name="d">The export result.</param>
		public void ExportPublicKey(TextBuffer d)
		{
			object p = this.CreatePublicKeyParameters();
			KeyWriter.a(p, d);
		}

		/// <summary>
		/// Compute the fingerprint of a public key packet.
		/// </summary>
		/// <param name="d">The fingerprint of a public key packet.</param>
		public void ComputeFingerprint(TextBuffer d)
		{
			CheckVersion(this.IsBuffering());
			TextBuffer p;
			CfbCipher aa;
			// The cached fingerprint is reused only while something is cached and the packet is
			// not being buffered; any setter forces a recompute.
			bool ae = fingerprint.f() > 0 && !base.IsBuffering();
			if (!ae)
			{
				p = new TextBuffer();
				ae = !(this.IsBuffering() == 4);
				if (!ae)
				{
					// Version 4 hashes 0x99 (153), a 2-byte body length and the body; for a
					// 269-byte body the prefix is 99 01 0D.
					p.s(153);
					Packet.WriteOctets(p, GetKeyBodyLength(), 2);
				}

				// Version 4 and the older versions use different hash ids (2 against 1).
				aa = ERR.B(this.IsBuffering() == 4 ? 2 : 1);
				try
				{
					ae = !(this.IsBuffering() == 4);
					if (!ae)
					{
						p.e(GetBody(), GetKeyBodyLength());
					}
					else
					{
						// Versions 2 and 3 hash only the modulus and exponent bytes, without MPI
						// length prefixes.
						ae = this.IsBuffering() != 2 && !(this.IsBuffering() == 3);
						if (!ae)
						{
							p.e(GetTag(), GetModulusLength());
							p.e(IsNewFormat(), GetExponentLength());
						}
					}

					ERR.i(aa, p.w(), p.a());
					ERR.e(aa, fingerprint);
				}
				catch (CryptographicException ad)
				{
					// Hash failures are turned into PgpException.
					throw new PgpException(ad);
				}
			}

			d.e(fingerprint.v(), fingerprint.f());
		}

		/// <summary>
		/// Only versions 2, 3 and 4 pass; any other version throws with code 108.
		/// </summary>
		private void CheckVersion(int d)
		{
			TextBuffer p;
			bool aa = d == 2 || d == 3 || d == 4;
			if (!aa)
			{
				p = new TextBuffer();
				p.o("Do not support version ");
				p.B(d);
				p.w(" public key or public-subkey packet");
				throw new PgpException(108, p.e());
			}
		}

		/// <summary>
		/// Export byte array of 'Public-Key Packet'.
		/// </summary>
		/// <param name="d">Result to export 'Public-Key Packet'.</param>
		protected internal override void WriteBody(TextBuffer d)
		{
			CheckVersion(version);
			Packet.WriteOctets(d, version, 1);
			Packet.WriteTimestamp(d, creationTime);
			byte[] p, aa;
			TextBuffer ad;
			bool ae = version != 2 && !(version == 3);
			if (!ae)
			{
				// Versions 2 and 3 write the 2-byte expiry days, as parsing reads it for both.
				Packet.WriteOctets(d, expireDays, 2);
			}

			Packet.WriteOctets(d, (int)Algorithm, 1);
			switch (Algorithm)
			{
				case 1:
				case 2:
				case 3:
					Packet.WriteMpiBytes(d, Modulus.w(), Modulus.a());
					Packet.WriteMpiBytes(d, Exponent.w(), Exponent.a());
					break;

				case 17:
					Packet.WriteMpiBytes(d, PrimeP.w(), PrimeP.a());
					Packet.WriteMpiBytes(d, PrimeQ.w(), PrimeQ.a());
					Packet.WriteMpiBytes(d, Generator.w(), Generator.a());
					Packet.WriteMpiBytes(d, PublicValue.w(), PublicValue.a());
					break;

				case 16:
					Packet.WriteMpiBytes(d, PrimeP.w(), PrimeP.a());
					Packet.WriteMpiBytes(d, Generator.w(), Generator.a());
					Packet.WriteMpiBytes(d, PublicValue.w(), PublicValue.a());
					break;

				case 18:
				case 19:
				case 22:
					p = ERR.xm(this.GetCurveId());
					Packet.WriteLengthPrefixed(d, p);
					Packet.WriteMpiBytes(d, EcPoint.w(), EcPoint.a());
					ae = !(Algorithm == 18);
					if (!ae)
					{
						// Algorithm 18 always writes 4 KDF bytes; when none are stored, a default
						// block of 3, 1, 8, 9 is used.
						ae = !(KdfParameters.a() == 4);
						if (!ae)
						{
							d.e(KdfParameters.w(), 4);
						}
						else
						{
							aa = new byte[4];
							aa[0] = 3;
							aa[1] = 1;
							aa[2] = 8;
							aa[3] = 9;
							d.e(aa, 4);
						}
					}

					break;

				default:
					ad = new TextBuffer();
					ad.w("Unsupport public-key algorithms: ");
					ad.w(ERR.Rc(Algorithm));
					throw new PgpException(109, ad.e());
			}
		}

		/// <summary>
		/// Parse 'Public-Key Packet'.
		/// </summary>
		protected internal override void OnBodyParsed()
		{
			version = ReadLengthOctets(1);
			CheckVersion(version);
			creationTime = this.ReadTimestamp();
			TextBuffer d;
			int p;
			// Versions 2 and 3 carry a 2-byte expiry in days after the timestamp.
			bool aa = version != 2 && !(version == 3);
			if (!aa)
			{
				expireDays = ReadLengthOctets(2);
			}

			Algorithm = (byte)ReadLengthOctets(1);
			// Unknown algorithm ids are parsed with no key fields and no error, but writing or
			// building parameters later throws.
			switch (Algorithm)
			{
				case 1:
				case 2:
				case 3:
					Modulus.D();
					Exponent.D();
					ReadMpi(Modulus);
					ReadMpi(Exponent);
					break;

				case 17:
					PrimeP.D();
					PrimeQ.D();
					Generator.D();
					PublicValue.D();
					ReadMpi(PrimeP);
					ReadMpi(PrimeQ);
					ReadMpi(Generator);
					ReadMpi(PublicValue);
					break;

				case 16:
					PrimeP.D();
					Generator.D();
					PublicValue.D();
					ReadMpi(PrimeP);
					ReadMpi(Generator);
					ReadMpi(PublicValue);
					break;

				case 18:
				case 19:
				case 22:
					d = new TextBuffer();
					EcPoint.D();
					CopyLengthPrefixed(d);
					ReadMpi(EcPoint);
					// The oid is read before the point, but the curve id is resolved only after
					// the point is read.
					CurveId = ERR.xN(d.w());
					aa = !(Algorithm == 18);
					if (!aa)
					{
						p = ReadLengthOctets(1);
						KdfParameters.D();
						// The KDF block keeps its own length byte at the front, so the stored
						// block is 4 bytes and the length byte read must be 3.
						KdfParameters.i((char)p);
						CopyBytes(KdfParameters, p);
						aa = KdfParameters.a() == 4;
						if (!aa)
						{
							throw new PgpException(145, "Invalid KDF parameters.");
						}
					}

					break;
			}
		}

		/// <summary>
		/// Stringify the 'Public-Key Packet'.
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			Output.w("\r\n\tKeyId: ");
			TextBuffer d = new TextBuffer();
			WriteKeyId(d);
			ERR.e(d.w(), d.a(), Output);
			Output.w("\r\n\tFingerPrint: ");
			d.D();
			ComputeFingerprint(d);
			ERR.e(d.w(), d.a(), Output);
			Output.w("\r\n\tVersion: ");
			Output.B(this.IsBuffering());
			Output.w("\r\n\tCreated Time: ");
			ERR.u(GetLength(), "dd-MMM-yyyy HH:mm:ss", Output);
			string p;
			bool aa = this.IsBuffering() != 2 && !(this.IsBuffering() == 3);
			if (!aa)
			{
				Output.w("\r\n\tExpire Days: ");
				Output.B(this.ClearState());
			}

			Output.w("\r\n\tAlgorithm: ");
			Output.w(ERR.Rc(this.IsCritical()));
			switch (this.IsCritical())
			{
				case 1:
				case 2:
				case 3:
					Output.w("\r\n\tn: ");
					ERR.e(GetTag(), GetModulusLength(), Output);
					Output.w("\r\n\te: ");
					ERR.e(IsNewFormat(), GetExponentLength(), Output);
					break;

				case 17:
					Output.w("\r\n\tp: ");
					ERR.e(GetPrimeP(), GetPrimePLength(), Output);
					Output.w("\r\n\tq: ");
					ERR.e(Reset(), GetPrimeQLength(), Output);
					Output.w("\r\n\tg: ");
					ERR.e(GetGenerator(), GetGeneratorLength(), Output);
					Output.w("\r\n\ty: ");
					ERR.e(GetPublicValue(), GetPublicValueLength(), Output);
					break;

				case 16:
					Output.w("\r\n\tp: ");
					ERR.e(GetPrimeP(), GetPrimePLength(), Output);
					Output.w("\r\n\tg: ");
					ERR.e(GetGenerator(), GetGeneratorLength(), Output);
					Output.w("\r\n\ty: ");
					ERR.e(GetPublicValue(), GetPublicValueLength(), Output);
					break;

				case 18:
				case 19:
				case 22:
					Output.w("\r\n\tCurve name: ");
					Output.w(ERR.RB(this.GetCurveId()));
					Output.w("\r\n\tEC point: ");
					ERR.e(this.GetEcPoint(), this.GetEcPointLength(), Output);
					break;

				default:
					Output.w("\r\n\tUnsupported public-key algorithm");
					break;
			}

			p = Output.e();
			return p;
		}

		/// <summary>
		/// Copy the key information of another packet to current instance.
		/// </summary>
		/// <param name="d">The packet to copy from.</param>
		public void CopyFrom(PublicKeyPacket d)
		{
			// Tags 5 and 7 are copied only up to the key body length, so the parts after the
			// public key are left out; other tags copy the whole body.
			bool p = ((Packet)d).GetTag() != 7 && !(((Packet)d).GetTag() == 5);
			if (!p)
			{
				CopyFromPartial(d, d.GetKeyBodyLength());
			}
			else
			{
				CopyFromPartial(d, -1);
			}

			version = d.version;
			creationTime = d.creationTime;
			expireDays = d.expireDays;
			Algorithm = d.Algorithm;
			// The cached fingerprint is copied too, so the copy does not recompute it until a
			// setter marks it as buffering.
			fingerprint.c(d.fingerprint);
			Modulus.gr(d.Modulus);
			Exponent.gr(d.Exponent);
			PrimeP.gr(d.PrimeP);
			PrimeQ.gr(d.PrimeQ);
			Generator.gr(d.Generator);
			PublicValue.gr(d.PublicValue);
			CurveId = d.CurveId;
			EcPoint.gr(d.EcPoint);
			KdfParameters.gr(d.KdfParameters);
		}

		/// <summary>
		/// Copy the whole packet and its key information to current instance.
		/// </summary>
		/// <param name="d">The packet to copy from.</param>
		public virtual void CopyState(PublicKeyPacket d)
		{
			// Unlike CopyFrom, this copies the whole base packet state, whatever the tag.
			CopyFrom((Packet)d);
			version = d.version;
			creationTime = d.creationTime;
			expireDays = d.expireDays;
			Algorithm = d.Algorithm;
			fingerprint.c(d.fingerprint);
			Modulus.gr(d.Modulus);
			Exponent.gr(d.Exponent);
			PrimeP.gr(d.PrimeP);
			PrimeQ.gr(d.PrimeQ);
			Generator.gr(d.Generator);
			PublicValue.gr(d.PublicValue);
			CurveId = d.CurveId;
			EcPoint.gr(d.EcPoint);
			KdfParameters.gr(d.KdfParameters);
		}
	}

	/// <summary>
	/// Packet tag 14; it has the same body as a public key packet.
	/// </summary>
	sealed class PublicSubkeyPacket : PublicKeyPacket
	{
		public PublicSubkeyPacket()
		{
			this.SetTag(14);
		}
	}
}
