/*
 * Holds one public key's parameters in per-algorithm buffers and converts them between the wire
 * body, .NET key parameter objects, and an encoded form used for the fingerprint and key id.
 * ParseBody and WriteBody move the version, creation time, v2/v3 expiry and the algorithm's values
 * (RSA modulus and exponent, DSA or ElGamal group values, or a curve id and EC point with KDF
 * bytes for id 18) in matching order. GetKeyParameters and SetKeyParameters map the same buffers
 * to RSAParameters, DSAParameters, ElGamalParameters or EccParameters. EncodeBody caches its
 * output in public_key_encoded, and WriteKeyId and ToString build on it.
 */
namespace App.ConnectionMetadata
{
	internal class PublicKeyPacket : MpiWriter
	{
		/// <summary>
		/// Defaults are version 4, a creation time from ONE.m(), algorithm 1 with no key material,
		/// and CurveId -1 until SetCurveId, SetKeyParameters or ParseBody sets a curve.
		/// </summary>
		public PublicKeyPacket()
		{
			v(6);
			m_version = 4;
			m_timeDate = ONE.m();
			Algorithm = 1;
			expirationDays = 0;
			CurveId = -1;
		}

		public int GetVersion()
		{
			f();
			int result = m_version;
			return result;
		}

		public long GetCreationTime()
		{
			f();
			long result = m_timeDate;
			return result;
		}

		public int GetExpirationDays()
		{
			f();
			int result = expirationDays;
			return result;
		}

		public byte GetAlgorithm()
		{
			f();
			byte result = Algorithm;
			return result;
		}

		/// <summary>
		/// I() runs only on an actual change, while the buffer setters and SetCurveId call it
		/// unconditionally.
		/// </summary>
		public void SetAlgorithm(byte value)
		{
			bool t = Algorithm == value;
			if (!t)
			{
				Algorithm = value;
				I();
			}
		}

		public byte[] GetModulus()
		{
			f();
			byte[] result = Modulus.N();
			return result;
		}

		public int GetModulusLength()
		{
			f();
			int result = Modulus.P();
			return result;
		}

		public void SetModulus(byte[] data, int len)
		{
			Modulus.v(data, len);
			I();
		}

		public byte[] GetExponent()
		{
			f();
			byte[] result = Exponent.N();
			return result;
		}

		public int GetExponentLength()
		{
			f();
			int result = Exponent.P();
			return result;
		}

		public void SetExponent(byte[] data, int len)
		{
			Exponent.v(data, len);
			I();
		}

		public byte[] GetPrime()
		{
			f();
			byte[] result = Prime.N();
			return result;
		}

		public int GetPrimeLength()
		{
			f();
			int result = Prime.P();
			return result;
		}

		public void SetPrime(byte[] data, int len)
		{
			Prime.v(data, len);
			I();
		}

		public byte[] GetSubgroupOrder()
		{
			f();
			byte[] result = SubgroupOrder.N();
			return result;
		}

		public int GetSubgroupOrderLength()
		{
			f();
			int result = SubgroupOrder.P();
			return result;
		}

		public void SetSubgroupOrder(byte[] data, int len)
		{
			SubgroupOrder.v(data, len);
			I();
		}

		public byte[] GetGenerator()
		{
			f();
			byte[] result = Generator.N();
			return result;
		}

		public int GetGeneratorLength()
		{
			f();
			int result = Generator.P();
			return result;
		}

		public void SetGenerator(byte[] data, int len)
		{
			Generator.v(data, len);
			I();
		}

		public byte[] GetPublicValue()
		{
			f();
			byte[] result = PublicValue.N();
			return result;
		}

		public int GetPublicValueLength()
		{
			f();
			int result = PublicValue.P();
			return result;
		}

		public void SetPublicValue(byte[] data, int len)
		{
			PublicValue.v(data, len);
			I();
		}

		public int GetCurveId()
		{
			f();
			int result = CurveId;
			return result;
		}

		public void SetCurveId(int value)
		{
			CurveId = value;
			I();
		}

		public byte[] GetEcPoint()
		{
			f();
			byte[] result = EcPoint.N();
			return result;
		}

		public int GetEcPointLength()
		{
			f();
			int result = EcPoint.P();
			return result;
		}

		public void SetEcPoint(byte[] data, int len)
		{
			EcPoint.v(data, len);
			I();
		}

		public byte[] GetKdfParameters()
		{
			f();
			byte[] result = KdfParameters.N();
			return result;
		}

		public int GetKdfParametersLength()
		{
			f();
			int result = KdfParameters.P();
			return result;
		}

		public virtual int GetBodyLength()
		{
			int result = v();
			return result;
		}

		/// <summary>
		/// Builds a new parameter object from the buffers for the current Algorithm: ids 1 to 3 all
		/// yield RSAParameters, ids 18, 19 and 22 all yield EccParameters, and unknown ids throw
		/// 109.
		/// </summary>
		public object GetKeyParameters()
		{
			EnsureVersion(GetVersion());
			object t;
			switch (this.GetAlgorithm())
			{
				case 1:
				case 2:
				case 3:
					t = new System.Security.Cryptography.RSAParameters()
					{
						Modulus = this.GetModulus(),
						Exponent = this.GetExponent()
					};
					break;
				case 17:
					t =
						new System.Security.Cryptography.DSAParameters()
						{
							Y = this.GetPublicValue(),
							P = this.GetPrime(),
							G = this.GetGenerator(),
							Q = this.GetSubgroupOrder()
						};
					break;
				case 16:
					// ElGamal is refused here when ElGamalPolicy.E is set, before any parameters
					// are read.
					if (ElGamalPolicy.E)
					{
						throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
					}
					t =
						new ElGamalParameters()
						{
							U = this.GetPrime(),
							A = this.GetGenerator(),
							v = this.GetPublicValue()
						};
					break;
				case 18:
				case 19:
				case 22:
					var t8 = new EccParameters();
					t8.exg = this.GetCurveId();
					// hY() decides whether the stored point is decoded by ONE.N into exf or handed
					// to t8.Q.
					bool t0 = t8.hY();
					if (t0)
					{
						t8.exf = ONE.N(this.GetEcPoint());
					}
					else
					{
						t8.Q(this.GetEcPoint());
					}

					t = t8;
					break;
				default:
					var t7 = new ByteBuffer();
					t7.L("Unsupport public-key algorithms: ");
					t7.Q(ONE.Tk(this.GetAlgorithm()));
					throw new PgpException(109, t7.J());
			}

			return t;
		}

		/// <summary>
		/// Dispatches on the key object's runtime type, fills the matching buffers and sets
		/// Algorithm; an RSA key always becomes id 1, even if the packet held 2 or 3.
		/// </summary>
		public virtual void SetKeyParameters(object key)
		{
			if (key is System.Security.Cryptography.RSAParameters)
			{
				var t = (System.Security.Cryptography.RSAParameters)key;
				// Leading zero bytes are stripped one at a time, so {0, 0, 0xC3, ...} becomes
				// {0xC3, ...}; because RSAParameters is a struct, only the local copy t gets the
				// trimmed array.
				while (0 == (t.Modulus[0] & 255))
				{
					var t0 = new byte[t.Modulus.Length - 1];
					UjQ.Q(t.Modulus, 1, t0, 0, t0.Length);
					t.Modulus = t0;
				}

				this.SetModulus(t.Modulus, t.Modulus.Length);
				this.SetExponent(t.Exponent, t.Exponent.Length);
				this.SetAlgorithm(1);
			}
			else if (key is System.Security.Cryptography.DSAParameters)
			{
				var t1 = (System.Security.Cryptography.DSAParameters)key;
				this.SetPublicValue(t1.Y, t1.Y.Length);
				this.SetPrime(t1.P, t1.P.Length);
				this.SetGenerator(t1.G, t1.G.Length);
				this.SetSubgroupOrder(t1.Q, t1.Q.Length);
				this.SetAlgorithm(17);
			}
			else if (key is ElGamalParameters)
			{
				if (ElGamalPolicy.E)
				{
					throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
				}

				var t2 = (ElGamalParameters)key;
				this.SetPrime(t2.U, t2.U.Length);
				this.SetGenerator(t2.A, t2.A.Length);
				this.SetPublicValue(t2.v, t2.v.Length);
				this.SetAlgorithm(16);
			}
			else if (key is EccParameters)
			{
				var t3 = (EccParameters)key;
				// These curve kinds store the curve id, keep their raw point and get id 18 (ECDH)
				// or 22. Other curves store the curve id and an uncompressed point, algorithm 19.
				if (t3.hq() || t3.hD())
				{
					this.SetCurveId(t3.exg);
					var t4 = ONE.u(t3.exf);
					this.SetEcPoint(t4, t4.Length);
					this.SetAlgorithm(t3.hD() ? (byte)18 : (byte)22);
				}
				else
				{
					this.SetCurveId(t3.exg);
					var t5 = t3.w(false);
					this.SetEcPoint(t5, t5.Length);
					this.SetAlgorithm(19);
				}
			}
			else
			{
				// The message names the packet's current Algorithm, not the rejected key type.
				var t6 = new ByteBuffer();
				t6.L("Unsupport public-key algorithms: ");
				t6.Q(ONE.Tk(this.GetAlgorithm()));
				throw new PgpException(109, t6.J());
			}
		}

		/// <summary>
		/// Appends 8 bytes to keyIdBuf: for version 4 the last 8 bytes of the EncodeBody output,
		/// and for versions 2 and 3 the last 8 bytes of the modulus, so a 256-byte modulus gives
		/// bytes 248 to 255.
		/// </summary>
		public void WriteKeyId(ByteBuffer keyIdBuf)
		{
			EnsureVersion(GetVersion());
			ByteBuffer t = new ByteBuffer();
			bool t0 = !(GetVersion() == 4);
			if (!t0)
			{
				EncodeBody(t);
				t.QD(t.P() - 8);
				keyIdBuf.B(t.N(), 8);
			}
			else
			{
				f();
				keyIdBuf.B(Modulus.QA(Modulus.P() - 8), 8);
			}
		}

		/// <summary>
		/// The key object text with ".key" appended is handed to ONE.g together with path and
		/// outbuf.
		/// </summary>
		public void SaveToFile(string path, ByteBuffer outbuf)
		{
			ByteBuffer t0 = new ByteBuffer();
			WriteKeyObject(t0);
			t0.Q(".key");
			ONE.g(path, t0.J(), outbuf);
		}

		public void WriteKeyObject(ByteBuffer keyFile)
		{
			object t = GetKeyParameters();
			PublicKeyWriter.y(t, keyFile);
		}

		/// <summary>
		/// Recomputes only when public_key_encoded is empty or base.c() is true and otherwise
		/// reuses the cache; either way the cached bytes are appended to outbuf.
		/// </summary>
		public void EncodeBody(ByteBuffer outbuf)
		{
			EnsureVersion(GetVersion());
			bool t = public_key_encoded.P() > 0 && !base.c();
			if (!t)
			{
				// For version 4 the input to t2 is byte 153, the body length in 2 bytes, then the
				// body itself; for versions 2 and 3 it is the modulus followed by the exponent.
				ByteBuffer t0 = new ByteBuffer();
				bool t1 = !(GetVersion() == 4);
				if (!t1)
				{
					t0.QE((byte)153);
					MpiWriter.J(t0, GetBodyLength(), 2);
				}

				// ONE.X receives 2 for version 4 and 1 for versions 2 and 3; ONE.N feeds t0 into
				// the result, and ONE.g writes its output into the cache.
				CfbBlockCipher t2 = ONE.X(GetVersion() == 4 ? 2 : 1);
				try
				{
					t1 = !(GetVersion() == 4);
					if (!t1)
					{
						t0.B(P(), GetBodyLength());
					}
					else
					{
						t1 = GetVersion() != 2 && !(GetVersion() == 3);
						if (!t1)
						{
							t0.B(GetModulus(), GetModulusLength());
							t0.B(GetExponent(), GetExponentLength());
						}
					}

					ONE.N(t2, t0.N(), t0.P());
					ONE.g(t2, public_key_encoded);
				}
				catch (System.Security.Cryptography.CryptographicException t3)
				{
					// Cryptographic failures reach callers as PgpException.
					throw new PgpException(t3);
				}
			}

			outbuf.B(public_key_encoded.Q(), public_key_encoded.P());
		}

		private void EnsureVersion(int version)
		{
			ByteBuffer t0;
			bool t = version == 2 || version == 3 || version == 4;
			if (!t)
			{
				t0 = new ByteBuffer();
				t0.L("Do not support version ");
				t0.o(version);
				t0.Q(" public key or public-subkey packet");
				throw new PgpException(108, t0.J());
			}
		}

		/// <summary>
		/// Writes in the order ParseBody reads; unknown algorithm ids throw 109, but only after
		/// version, time and algorithm are already in pout.
		/// </summary>
		protected internal override void WriteBody(ByteBuffer pout)
		{
			EnsureVersion(m_version);
			MpiWriter.J(pout, m_version, 1);
			// v2 and v3 write an expiry field, as ParseBody reads one for v2 and v3.
			MpiWriter.N(pout, m_timeDate);
			bool t = m_version == 2 || m_version == 3;
			if (t)
			{
				MpiWriter.J(pout, expirationDays, 2);
			}

			MpiWriter.J(pout, Algorithm, 1);
			byte[] t0;
			byte[] t1;
			ByteBuffer t2;
			switch (Algorithm)
			{
				case 1:
				case 2:
				case 3:
					MpiWriter.w(pout, Modulus.N(), Modulus.P());
					MpiWriter.w(pout, Exponent.N(), Exponent.P());
					break;
				case 17:
					MpiWriter.w(pout, Prime.N(), Prime.P());
					MpiWriter.w(pout, SubgroupOrder.N(), SubgroupOrder.P());
					MpiWriter.w(pout, Generator.N(), Generator.P());
					MpiWriter.w(pout, PublicValue.N(), PublicValue.P());
					break;
				case 16:
					MpiWriter.w(pout, Prime.N(), Prime.P());
					MpiWriter.w(pout, Generator.N(), Generator.P());
					MpiWriter.w(pout, PublicValue.N(), PublicValue.P());
					break;
				case 18:
				case 19:
				case 22:
					// EC keys write ONE.gW's encoding of CurveId and then the point as an MPI;
					// ParseBody turns that encoding back into CurveId with ONE.gV.
					t0 = ONE.gW(GetCurveId());
					MpiWriter.y(pout, t0);
					MpiWriter.w(pout, EcPoint.N(), EcPoint.P());

					t = Algorithm == 18;
					if (t)
					{
						// Algorithm 18 always gets exactly 4 KDF bytes: the stored ones when
						// exactly 4 are held, otherwise the fixed default.
						t = KdfParameters.P() == 4;
						if (!t)
						{
							t1 = new byte[] { 3, 1, 8, 9 };
							pout.B(t1, 4);
						}
						else
						{
							pout.B(KdfParameters.N(), 4);
						}
					}

					break;
				default:
					t2 = new ByteBuffer();
					t2.Q("Unsupport public-key algorithms: ");
					t2.Q(ONE.Tk(Algorithm));
					throw new PgpException(109, t2.J());
			}
		}

		/// <summary>
		/// Unknown algorithm ids return right after the algorithm byte without reading any key
		/// values, where WriteBody would throw.
		/// </summary>
		protected internal override void ParseBody()
		{
			m_version = u(1);
			EnsureVersion(m_version);
			m_timeDate = Gw();
			bool t = m_version == 2 || m_version == 3;
			if (t)
			{
				expirationDays = u(2);
			}

			Algorithm = (byte)u(1);
			ByteBuffer t1;
			int t0;

			switch (Algorithm)
			{
				case 1:
				case 2:
				case 3:
					Modulus.o();
					Exponent.o();
					base.I(Modulus);
					base.I(Exponent);
					break;
				case 17:
					Prime.o();
					SubgroupOrder.o();
					Generator.o();
					PublicValue.o();
					base.I(Prime);
					base.I(SubgroupOrder);
					base.I(Generator);
					base.I(PublicValue);
					break;
				case 16:
					Prime.o();
					Generator.o();
					PublicValue.o();
					base.I(Prime);
					base.I(Generator);
					base.I(PublicValue);
					break;
				case 18:
				case 19:
				case 22:
					t1 = new ByteBuffer();
					EcPoint.o();
					Q(t1);
					base.I(EcPoint);
					this.CurveId = ONE.gV(t1.N());
					t = Algorithm == 18;
					if (!t)
					{
						return;
					}
					// The count byte is kept as the first KDF byte and that many bytes follow, so
					// only a count of 3 gives the required 4; a count of 5 gives 6 bytes and
					// throws 145.
					t0 = u(1);
					KdfParameters.o();
					KdfParameters.QQ((char)t0);
					B(KdfParameters, t0);
					t = KdfParameters.P() == 4;
					if (t)
					{
						return;
					}
					else
					{
						throw new PgpException(145, "Invalid KDF parameters.");
					}

				default:
					return;
			}
		}

		/// <summary>
		/// Calls WriteKeyId and EncodeBody, so printing a packet can fill the encoding cache;
		/// expiry is shown only for versions 2 and 3.
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			b.Q("\r\n\tKeyId: ");
			ByteBuffer t = new ByteBuffer();
			WriteKeyId(t);
			ONE.FF(t.N(), t.P(), b);
			b.Q("\r\n\tFingerPrint: ");
			t.o();
			EncodeBody(t);
			ONE.FF(t.N(), t.P(), b);
			b.Q("\r\n\tVersion: ");
			b.o(GetVersion());
			b.Q("\r\n\tCreated Time: ");
			ONE.FK(GetCreationTime(), "dd-MMM-yyyy HH:mm:ss", b);
			bool t0 = GetVersion() == 2 || GetVersion() == 3;
			if (t0)
			{
				b.Q("\r\n\tExpire Days: ");
				b.o(GetExpirationDays());
			}

			b.Q("\r\n\tAlgorithm: ");
			b.Q(ONE.Tk(GetAlgorithm()));
			string t1;
			switch (GetAlgorithm())
			{
				case 1:
				case 2:
				case 3:
					b.Q("\r\n\tn: ");
					ONE.FF(GetModulus(), GetModulusLength(), b);
					b.Q("\r\n\te: ");
					ONE.FF(GetExponent(), GetExponentLength(), b);
					break;
				case 17:
					b.Q("\r\n\tp: ");
					ONE.FF(GetPrime(), GetPrimeLength(), b);
					b.Q("\r\n\tq: ");
					ONE.FF(GetSubgroupOrder(), GetSubgroupOrderLength(), b);
					b.Q("\r\n\tg: ");
					ONE.FF(GetGenerator(), GetGeneratorLength(), b);
					b.Q("\r\n\ty: ");
					ONE.FF(GetPublicValue(), GetPublicValueLength(), b);
					break;
				case 16:
					b.Q("\r\n\tp: ");
					ONE.FF(GetPrime(), GetPrimeLength(), b);
					b.Q("\r\n\tg: ");
					ONE.FF(GetGenerator(), GetGeneratorLength(), b);
					b.Q("\r\n\ty: ");
					ONE.FF(GetPublicValue(), GetPublicValueLength(), b);
					break;
				case 18:
				case 19:
				case 22:
					b.Q("\r\n\tCurve name: ");
					b.Q(ONE.gN(GetCurveId()));
					b.Q("\r\n\tEC point: ");
					ONE.FF(GetEcPoint(), GetEcPointLength(), b);
					break;
				default:
					b.Q("\r\n\tUnsupported public-key algorithm");
					break;
			}

			t1 = b.J();
			return t1;
		}

		/// <summary>
		/// Copies the header through base.S, passing the source body length when publickey.w() is 7
		/// or 5 and -1 otherwise, then copies every field, including the cached encoding.
		/// </summary>
		public void CopyFrom(PublicKeyPacket publickey)
		{
			int t0 = publickey.w();
			bool t = t0 != 7 && !(t0 == 5);
			if (!t)
			{
				base.S(publickey, publickey.GetBodyLength());
			}
			else
			{
				base.S(publickey, -1);
			}

			m_version = publickey.m_version;
			m_timeDate = publickey.m_timeDate;
			expirationDays = publickey.expirationDays;
			Algorithm = publickey.Algorithm;
			public_key_encoded.Aw(publickey.public_key_encoded);
			Modulus.Qv(publickey.Modulus);
			Exponent.Qv(publickey.Exponent);
			Prime.Qv(publickey.Prime);
			SubgroupOrder.Qv(publickey.SubgroupOrder);
			Generator.Qv(publickey.Generator);
			PublicValue.Qv(publickey.PublicValue);
			CurveId = publickey.CurveId;
			EcPoint.Qv(publickey.EcPoint);
			KdfParameters.Qv(publickey.KdfParameters);
		}

		/// <summary>
		/// Copies the same fields as CopyFrom, but takes the header through N(publickey) with no
		/// w() check.
		/// </summary>
		public virtual void CopyFromWithHeader(PublicKeyPacket publickey)
		{
			N(publickey);
			m_version = publickey.m_version;
			m_timeDate = publickey.m_timeDate;
			expirationDays = publickey.expirationDays;
			Algorithm = publickey.Algorithm;
			public_key_encoded.Aw(publickey.public_key_encoded);
			Modulus.Qv(publickey.Modulus);
			Exponent.Qv(publickey.Exponent);
			Prime.Qv(publickey.Prime);
			SubgroupOrder.Qv(publickey.SubgroupOrder);
			Generator.Qv(publickey.Generator);
			PublicValue.Qv(publickey.PublicValue);
			CurveId = publickey.CurveId;
			EcPoint.Qv(publickey.EcPoint);
			KdfParameters.Qv(publickey.KdfParameters);
		}

		/// <summary>
		/// Cache for EncodeBody; CopyFrom and CopyFromWithHeader carry it over with the key fields.
		/// </summary>
		private HashState public_key_encoded = new HashState();

		private int m_version;

		private long m_timeDate;

		private int expirationDays;

		protected internal byte Algorithm;

		protected internal ByteBuffer Modulus = new ByteBuffer();

		protected internal ByteBuffer Exponent = new ByteBuffer();

		protected internal ByteBuffer Prime = new ByteBuffer();

		protected internal ByteBuffer SubgroupOrder = new ByteBuffer();

		protected internal ByteBuffer Generator = new ByteBuffer();

		protected internal ByteBuffer PublicValue = new ByteBuffer();

		/// <summary>
		/// Stays -1 from the constructor until a curve is set.
		/// </summary>
		protected internal int CurveId;

		protected internal ByteBuffer EcPoint = new ByteBuffer();

		/// <summary>
		/// Used only for algorithm 18: the 1-byte count followed by its bytes, 4 bytes in total
		/// after a successful ParseBody.
		/// </summary>
		protected internal ByteBuffer KdfParameters = new ByteBuffer();
	}
}
