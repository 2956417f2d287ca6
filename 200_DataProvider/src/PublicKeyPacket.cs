/*
 * Holds one public key in the fields of its algorithm family, reads it from a packet body and
 * writes it back. It also converts the key to and from RSAParameters, DSAParameters,
 * ElGamalKeyParameters or EccKeyBlob. OnBodyComplete and WriteBody use the same field order for
 * each algorithm; field getters call CompletePacket before reading, and setters call
 * base.BeginWrite after a change. WriteFingerprint hashes either the body or the RSA numbers,
 * depending on version, and caches the result. WriteKeyId takes the last 8 bytes of that
 * fingerprint, or of the modulus for versions 2 and 3.
 */
using System.Security.Cryptography;

namespace DataProvider
{
	internal class PublicKeyPacket : PacketBase
	{
		private int version;
		private long creationTime;
		private int expirationDays;
		/// <summary>
		/// Algorithm selects which fields are used. 1 to 3 use Modulus and Exponent, and 17 uses
		/// Prime, SubgroupOrder, Generator and PublicValue. 16 uses Prime, Generator and
		/// PublicValue, and 18, 19 and 22 use CurveId and EcPoint.
		/// </summary>
		protected internal byte Algorithm;
		/// <summary>
		/// CurveId stays -1 until SetCurveId, SetPublicKeyParameters or a parsed curve OID sets it.
		/// </summary>
		protected internal int CurveId;
		/// <summary>
		/// Caches the hash built by WriteFingerprint.
		/// </summary>
		private TextBuffer fingerprint = new TextBuffer();
		protected internal TextBuilder Modulus = new TextBuilder();
		protected internal TextBuilder Exponent = new TextBuilder();
		protected internal TextBuilder Prime = new TextBuilder();
		protected internal TextBuilder SubgroupOrder = new TextBuilder();
		protected internal TextBuilder Generator = new TextBuilder();
		protected internal TextBuilder PublicValue = new TextBuilder();
		protected internal TextBuilder EcPoint = new TextBuilder();
		/// <summary>
		/// For algorithm 18 this holds a 4-byte block: its own length byte followed by three more
		/// bytes.
		/// </summary>
		protected internal TextBuilder KdfParams = new TextBuilder();

		/// <summary>
		/// New packets default to version 4, algorithm 1, no expiry days and the current Unix time
		/// as creation time.
		/// </summary>
		public PublicKeyPacket()
		{
			SetTag(6);
			version = 4;
			creationTime = PgpUtility.GetUnixTimestamp();
			Algorithm = 1;
			expirationDays = 0;
			CurveId = - 1;
		}

		public int GetVersion()
		{
			CompletePacket();
			int a = version;
			return a;
		}

		public long IsSubpacket()
		{
			CompletePacket();
			long a = creationTime;
			return a;
		}

		public int GetExpirationDays()
		{
			CompletePacket();
			int a = expirationDays;
			return a;
		}

		public byte BuildBytes()
		{
			CompletePacket();
			byte a = Algorithm;
			return a;
		}

		public void SetAlgorithm(byte a)
		{
			if (Algorithm != a)
			{
				Algorithm = a;
				// base.BeginWrite is named explicitly because this class's own BeginWrite returns
				// the modulus bytes.
				base.BeginWrite();
			}
			return;
		}

		public byte[] BeginWrite()
		{
			CompletePacket();
			byte[] a = Modulus.GetBytes();
			return a;
		}

		public int GetModulusLength()
		{
			CompletePacket();
			int a = Modulus.Length();
			return a;
		}

		public void SetModulus(byte[] a, int c)
		{
			Modulus.SetBytes(a, c);
			base.BeginWrite();
			return;
		}

		public byte[] GetPath()
		{
			CompletePacket();
			byte[] a = Exponent.GetBytes();
			return a;
		}

		public int GetExponentLength()
		{
			CompletePacket();
			int a = Exponent.Length();
			return a;
		}

		public void SetExponent(byte[] a, int c)
		{
			Exponent.SetBytes(a, c);
			base.BeginWrite();
			return;
		}

		public byte[] IsComplete()
		{
			CompletePacket();
			byte[] a = Prime.GetBytes();
			return a;
		}

		public int IsReading()
		{
			CompletePacket();
			int a = Prime.Length();
			return a;
		}

		public void SetPrime(byte[] a, int c)
		{
			Prime.SetBytes(a, c);
			base.BeginWrite();
			return;
		}

		public byte[] GetSubgroupOrder()
		{
			CompletePacket();
			byte[] a = SubgroupOrder.GetBytes();
			return a;
		}

		public int BeginRead()
		{
			CompletePacket();
			int a = SubgroupOrder.Length();
			return a;
		}

		public void SetSubgroupOrder(byte[] a, int c)
		{
			SubgroupOrder.SetBytes(a, c);
			base.BeginWrite();
			return;
		}

		public byte[] ResetState()
		{
			CompletePacket();
			byte[] a = Generator.GetBytes();
			return a;
		}

		public int GetGeneratorLength()
		{
			CompletePacket();
			int a = Generator.Length();
			return a;
		}

		public void SetGenerator(byte[] a, int c)
		{
			Generator.SetBytes(a, c);
			base.BeginWrite();
			return;
		}

		public byte[] GetPublicValue()
		{
			CompletePacket();
			byte[] a = PublicValue.GetBytes();
			return a;
		}

		public int GetPublicValueLength()
		{
			CompletePacket();
			int a = PublicValue.Length();
			return a;
		}

		public void SetPublicValue(byte[] a, int c)
		{
			PublicValue.SetBytes(a, c);
			base.BeginWrite();
			return;
		}

		public int GetCurveId()
		{
			CompletePacket();
			int a = CurveId;
			return a;
		}

		/// <summary>
		/// Unlike SetAlgorithm, this calls base.BeginWrite even when the value is unchanged.
		/// </summary>
		public void SetCurveId(int a)
		{
			CurveId = a;
			base.BeginWrite();
			return;
		}

		public byte[] GetEcPoint()
		{
			CompletePacket();
			byte[] a = EcPoint.GetBytes();
			return a;
		}

		public int GetEcPointLength()
		{
			CompletePacket();
			int a = EcPoint.Length();
			return a;
		}

		public void SetEcPoint(byte[] a, int c)
		{
			EcPoint.SetBytes(a, c);
			base.BeginWrite();
			return;
		}

		public byte[] GetKdfParams()
		{
			CompletePacket();
			byte[] a = KdfParams.GetBytes();
			return a;
		}

		public int GetKdfParamsLength()
		{
			CompletePacket();
			int a = KdfParams.Length();
			return a;
		}

		/// <summary>
		/// Returns base.GetPath(); WriteFingerprint uses it as the number of body bytes to hash,
		/// and CopyFrom passes it to the base copy.
		/// </summary>
		public virtual int GetHeaderLength()
		{
			int a = base.GetPath();
			return a;
		}

		/// <summary>
		/// Checks the version, then packs the stored fields into the object type of the current
		/// algorithm. The RSA and DSA structs come back boxed, so callers cast them back.
		/// </summary>
		public object CreatePublicKeyParameters()
		{
			CheckVersion(GetVersion());
			object aa;
			switch (BuildBytes())
			{
				case 1: 
				case 2: 
				case 3: 
				{
					var rsaParameters = new RSAParameters();
					rsaParameters.Modulus = BeginWrite();
					RSAParameters parameters = rsaParameters;
					parameters.Exponent = GetPath();
					RSAParameters rSAParameters;
					aa = rSAParameters = parameters;
					return aa;
				}
				
				case 17: 
				{
					var dsaParameters = new DSAParameters();
					dsaParameters.Y = GetPublicValue();
					DSAParameters parameters = dsaParameters;
					parameters.P = IsComplete();
					parameters.G = ResetState();
					parameters.Q = GetSubgroupOrder();
					DSAParameters dSAParameters;
					aa = dSAParameters = parameters;
					return aa;
				}
				
				case 16: 
				{
					if (ByteConstants.FipsEnforced)
					{
						throw new ArchiveException(109, "ElGamal is not a FIPS compliant algorithm.");
					}
					ElGamalKeyParameters n = new ElGamalKeyParameters();
					n.P = IsComplete();
					n.G = ResetState();
					n.Y = GetPublicValue();
					aa = n;
					return aa;
				}
				
				case 18: 
				case 19: 
				case 22: 
				{
					EccKeyBlob p = new EccKeyBlob();
					p.CurveId = GetCurveId();
					// Edwards curve points are stored encoded and decoded here; points on other
					// curves are imported raw.
					if (p.IsEdwardsCurve())
					{
						p.EdPoint = PgpUtility.DecodeEdPoint(GetEcPoint());
					}
					else
					{
						p.ImportPoint(GetEcPoint());
					}
					aa = p;
					return aa;
				}
				
				default: 
				{
					TextBuilder t = new TextBuilder();
					t.SetText("Unsupport public-key algorithms: ");
					t.AppendText(PgpUtility.GetPublicKeyName(BuildBytes()));
					throw new ArchiveException(109, t.ToText());
				}
				
			}
		}

		public virtual void SetPublicKeyParameters(object a)
		{
			if (a is RSAParameters)
			{
				RSAParameters c = (RSAParameters) a;
                // Leading zero bytes are stripped from the modulus one at a time, so a 257-byte
                // modulus that starts with 0 is stored as 256 bytes.
                while (c.Modulus[0] == 0)
                {
                    byte[] n = new byte[c.Modulus.Length - 1];
                    SystemUtils.CopyBytes(c.Modulus, 1, n, 0, n.Length);
                    c.Modulus = n;
                }
				SetModulus(c.Modulus, c.Modulus.Length);
				SetExponent(c.Exponent, c.Exponent.Length);
				SetAlgorithm((byte) 1);
			}
			else
			{
				if (a is DSAParameters)
				{
					DSAParameters p = (DSAParameters) a;
					SetPublicValue(p.Y, p.Y.Length);
					SetPrime(p.P, p.P.Length);
					SetGenerator(p.G, p.G.Length);
					SetSubgroupOrder(p.Q, p.Q.Length);
					SetAlgorithm((byte) 17);
				}
				else
				{
					if (a is ElGamalKeyParameters)
					{
						if (ByteConstants.FipsEnforced)
						{
							throw new ArchiveException(109, "ElGamal is not a FIPS compliant algorithm.");
						}
						ElGamalKeyParameters t = (ElGamalKeyParameters) a;
						SetPrime(t.P, t.P.Length);
						SetGenerator(t.G, t.G.Length);
						SetPublicValue(t.Y, t.Y.Length);
						SetAlgorithm((byte) 16);
					}
					else
					{
						if (a is EccKeyBlob)
						{
							EccKeyBlob aa = (EccKeyBlob) a;
							// The 25519 curves set the curve id too, so WriteBody finds the curve
							// OID.
							if (aa.IsEd25519() || aa.IsX25519())
							{
								SetCurveId(aa.CurveId);
								byte[] ab = PgpUtility.EncodeEdPoint(aa.EdPoint);
								SetEcPoint(ab, ab.Length);
								// X25519 maps to algorithm 18 and Ed25519 to 22; every other curve
								// takes the branch below as 19.
								SetAlgorithm(aa.IsX25519()?(byte) 18:(byte) 22);
							}
							else
							{
								SetCurveId(aa.CurveId);
								byte[] ab = aa.ExportPoint(false);
								SetEcPoint(ab, ab.Length);
								SetAlgorithm((byte) 19);
							}
						}
						else
						{
							// The message names the current algorithm rather than the type of a,
							// since a matched none of the known parameter types.
							TextBuilder ac = new TextBuilder();
							ac.SetText("Unsupport public-key algorithms: ");
							ac.AppendText(PgpUtility.GetPublicKeyName(BuildBytes()));
							throw new ArchiveException(109, ac.ToText());
						}
					}
				}
			}
			return ;
		}

		/// <summary>
		/// A version 4 key id is the last 8 bytes of the fingerprint, so a fingerprint of N bytes
		/// has its first N-8 removed. Versions 2 and 3 take the last 8 bytes of the modulus.
		/// </summary>
		public void WriteKeyId(TextBuilder a)
		{
			CheckVersion(GetVersion());
			TextBuilder c = new TextBuilder();
			if (GetVersion() == 4)
			{
				WriteFingerprint(c);
				c.RemoveFirst(c.Length() - 8);
				a.AppendBytes(c.GetBytes(), 8);
			}
			else
			{
				CompletePacket();
				a.AppendBytes(Modulus.GetBytesFrom(Modulus.Length() - 8), 8);
			}
			return ;
		}

		/// <summary>
		/// Builds a file name from the key name plus the .key suffix, joins it to directory a and
		/// writes the path into c.
		/// </summary>
		public void WriteKeyFile(string a, TextBuilder c)
		{
			TextBuilder n = new TextBuilder();
			ReadSizedBytes(n);
			n.AppendText(".key");
			PgpUtility.JoinPath(a, n.ToText(), c);
		}

		/// <summary>
		/// This ReadSizedBytes builds a key name from the public parameters; OnBodyComplete calls
		/// base.ReadSizedBytes to reach the base reader instead.
		/// </summary>
		public void ReadSizedBytes(TextBuilder a)
		{
			object c = CreatePublicKeyParameters();
			PacketWriter.WriteKeyName(c, a);
		}

        public void WriteFingerprint(TextBuilder a)
        {
            CheckVersion(GetVersion());
            TextBuilder c;
            CryptoFacade n;
            // The cached fingerprint is reused unless it is empty or IsWriting() reports true.
            if (fingerprint.Length() <= 0 || IsWriting())
            {
                c = new TextBuilder();
                if (GetVersion() == 4)
                {
                    // Version 4 hashes a fixed prefix byte, a 2-byte body length and then the body
                    // bytes from base.BuildBytes; versions 2 and 3 hash the modulus followed by
                    // the exponent.
                    int t = GetHeaderLength();
                    c.AppendByte((byte)153);
                    PacketBase.WriteNumber(c, t, 2);
                }
                
                // Hash provider 2 is chosen for version 4 and 1 for the older versions.
                n = PgpUtility.CreateHashProvider(GetVersion() == 4?2:1);
                try
                {
                    if (GetVersion() == 4)
                    {
                        c.AppendBytes(base.BuildBytes(), GetHeaderLength());
                    }
                    else
                    {
                        if (GetVersion() == 2 || GetVersion() == 3)
                        {
                            c.AppendBytes(BeginWrite(), GetModulusLength());
                            c.AppendBytes(GetPath(), GetExponentLength());
                        }
                    }
                    PgpUtility.FinishCrypto(n, c.GetBytes(), c.Length());
                    PgpUtility.CopyCryptoBytes(n, fingerprint);
                }
                catch (CryptographicException p)
                {
                    // Cryptographic failures are wrapped, so callers see an ArchiveException.
                    throw new ArchiveException(p);
                }
            }
            a.AppendBytes(fingerprint.GetBytes(), fingerprint.Length());
            return ;
        }

		/// <summary>
		/// Accepts versions 2, 3 and 4; any other value raises error 108 naming the version.
		/// </summary>
		private void CheckVersion(int a)
		{
			if ((a != 2) && (a != 3) && (a != 4))
			{
				TextBuilder c = new TextBuilder();
				c.SetText("Do not support version ");
				c.AppendInt(a);
				c.AppendText(" public key or public-subkey packet");
				throw new ArchiveException(108, c.ToText());
			}
			return ;
		}

		/// <summary>
		/// The body is the version, the creation time, for versions 2 and 3 a 2-byte expiry in
		/// days, the algorithm byte, and then the algorithm's fields in the order OnBodyComplete
		/// reads them.
		/// </summary>
		protected internal override void WriteBody(TextBuilder a)
		{
			CheckVersion(version);
            PacketBase.WriteNumber(a, version, 1);
			WriteTime(a, creationTime);
			if ((version == 2) || (version == 3))
			{
				// Versions 2 and 3 write expiry days, as they both read them.
				PacketBase.WriteNumber(a, expirationDays, 2);
			}
			PacketBase.WriteNumber(a, Algorithm, 1);
			switch (Algorithm)
			{
				case 1: 
				case 2: 
				case 3: 
				{
					PacketBase.WriteMpiBytes(a, Modulus.GetBytes(), Modulus.Length());
					PacketBase.WriteMpiBytes(a, Exponent.GetBytes(), Exponent.Length());
					break;
				}
				
				case 17: 
				{
					PacketBase.WriteMpiBytes(a, Prime.GetBytes(), Prime.Length());
					PacketBase.WriteMpiBytes(a, SubgroupOrder.GetBytes(), SubgroupOrder.Length());
					PacketBase.WriteMpiBytes(a, Generator.GetBytes(), Generator.Length());
					PacketBase.WriteMpiBytes(a, PublicValue.GetBytes(), PublicValue.Length());
					break;
				}
				
				case 16: 
				{
					PacketBase.WriteMpiBytes(a, Prime.GetBytes(), Prime.Length());
					PacketBase.WriteMpiBytes(a, Generator.GetBytes(), Generator.Length());
					PacketBase.WriteMpiBytes(a, PublicValue.GetBytes(), PublicValue.Length());
					break;
				}
				
				case 18: 
				case 19: 
				case 22: 
				{
					byte[] c = PgpUtility.GetCurveOid(GetCurveId());
					PacketBase.WriteSizedBytes(a, c);
					PacketBase.WriteMpiBytes(a, EcPoint.GetBytes(), EcPoint.Length());
					// Algorithm 18 adds its 4-byte KDF block; a KdfParams of any other length is
					// replaced by the fixed default block.
					if (Algorithm == 18)
					{
						if (KdfParams.Length() == 4)
						{
							a.AppendBytes(KdfParams.GetBytes(), 4);
						}
						else
						{
							byte[] n;
							{
								byte[] ui_byte = new byte[4]{(byte)3, (byte)1, (byte)8, (byte)9};
								n = ui_byte;
							}
							a.AppendBytes(n, 4);
						}
					}
					break;
				}

				// An unknown algorithm stops the write with error 109.
				default: 
				{
					TextBuilder p = new TextBuilder();
					p.AppendText("Unsupport public-key algorithms: ");
					p.AppendText(PgpUtility.GetPublicKeyName(Algorithm));
					throw new ArchiveException(109, p.ToText());
				}
			}
			return ;
		}

		protected internal override void OnBodyComplete()
		{
            // Parsing mirrors WriteBody; each branch clears its fields first so that a second read
            // does not append to old values.
            version = ReadNumber(1);
			CheckVersion(version);
			creationTime = ReadTime();
			if ((version == 2) || (version == 3))
			{
				expirationDays = ReadNumber(2);
			}
            Algorithm = (byte) ReadNumber(1);
			// An algorithm outside the listed cases leaves all key fields untouched and raises no
			// error here, although WriteBody and CreatePublicKeyParameters throw for it.
			switch (Algorithm)
			{
				case 1: 
				case 2: 
				case 3: 
				{
					Modulus.Clear();
					Exponent.Clear();
					ReadMpi(Modulus);
					ReadMpi(Exponent);
					break;
				}
				
				case 17: 
				{
					Prime.Clear();
					SubgroupOrder.Clear();
					Generator.Clear();
					PublicValue.Clear();
					ReadMpi(Prime);
					ReadMpi(SubgroupOrder);
					ReadMpi(Generator);
					ReadMpi(PublicValue);
					break;
				}
				
				case 16: 
				{
					Prime.Clear();
					Generator.Clear();
					PublicValue.Clear();
					ReadMpi(Prime);
					ReadMpi(Generator);
					ReadMpi(PublicValue);
					break;
				}
				
				case 18: 
				case 19: 
				case 22: 
				{
					TextBuilder a = new TextBuilder();
					EcPoint.Clear();
					// base.ReadSizedBytes reads the size-prefixed curve OID, which GetCurveId maps
					// to CurveId after the point has been read.
					base.ReadSizedBytes(a);
					ReadMpi(EcPoint);
					CurveId = PgpUtility.GetCurveId(a.GetBytes());
					if (Algorithm == 18)
					{
                        // The first byte gives how many bytes follow and is kept in KdfParams
                        // itself, so only a count of 3 yields the required 4 bytes.
                        int c = ReadNumber(1);
						KdfParams.Clear();
						KdfParams.AppendChar((char) c);
						CopyBytesTo(KdfParams, c);
						if (KdfParams.Length() != 4)
						{
							throw new ArchiveException(145, "Invalid KDF parameters.");
						}
					}
					break;
				}
			}
			return ;
		}

		public override string ToString()
		{
			// base.ToString is called for its effect on descriptionBuffer; the key id and
			// fingerprint are recomputed through WriteKeyId and WriteFingerprint.
			base.ToString();
			descriptionBuffer.AppendText("\r\n\tKeyId: ");
			TextBuilder a = new TextBuilder();
			WriteKeyId(a);
			PgpUtility.AppendEncodedBytes(a.GetBytes(), a.Length(), descriptionBuffer);
			descriptionBuffer.AppendText("\r\n\tFingerPrint: ");
			a.Clear();
			WriteFingerprint(a);
			PgpUtility.AppendEncodedBytes(a.GetBytes(), a.Length(), descriptionBuffer);
			descriptionBuffer.AppendText("\r\n\tVersion: ");
			descriptionBuffer.AppendInt(GetVersion());
			descriptionBuffer.AppendText("\r\n\tCreated Time: ");
			PgpUtility.AppendFormattedTime(IsSubpacket(), "dd-MMM-yyyy HH:mm:ss", descriptionBuffer);
			if ((GetVersion() == 2) || (GetVersion() == 3))
			{
				descriptionBuffer.AppendText("\r\n\tExpire Days: ");
				descriptionBuffer.AppendInt(GetExpirationDays());
			}
			descriptionBuffer.AppendText("\r\n\tAlgorithm: ");
			descriptionBuffer.AppendText(PgpUtility.GetPublicKeyName(BuildBytes()));
			switch (BuildBytes())
			{
				case 1: 
				case 2: 
				case 3: 
				{
					descriptionBuffer.AppendText("\r\n\tn: ");
					PgpUtility.AppendEncodedBytes(BeginWrite(), GetModulusLength(), descriptionBuffer);
					descriptionBuffer.AppendText("\r\n\te: ");
					PgpUtility.AppendEncodedBytes(GetPath(), GetExponentLength(), descriptionBuffer);
					break;
				}
				
				case 17: 
				{
					descriptionBuffer.AppendText("\r\n\tp: ");
					PgpUtility.AppendEncodedBytes(IsComplete(), IsReading(), descriptionBuffer);
					descriptionBuffer.AppendText("\r\n\tq: ");
					PgpUtility.AppendEncodedBytes(GetSubgroupOrder(), BeginRead(), descriptionBuffer);
					descriptionBuffer.AppendText("\r\n\tg: ");
					PgpUtility.AppendEncodedBytes(ResetState(), GetGeneratorLength(), descriptionBuffer);
					descriptionBuffer.AppendText("\r\n\ty: ");
					PgpUtility.AppendEncodedBytes(GetPublicValue(), GetPublicValueLength(), descriptionBuffer);
					break;
				}
				
				case 16: 
				{
					descriptionBuffer.AppendText("\r\n\tp: ");
					PgpUtility.AppendEncodedBytes(IsComplete(), IsReading(), descriptionBuffer);
					descriptionBuffer.AppendText("\r\n\tg: ");
					PgpUtility.AppendEncodedBytes(ResetState(), GetGeneratorLength(), descriptionBuffer);
					descriptionBuffer.AppendText("\r\n\ty: ");
					PgpUtility.AppendEncodedBytes(GetPublicValue(), GetPublicValueLength(), descriptionBuffer);
					break;
				}
				
				case 18: 
				case 19: 
				case 22: 
				{
					descriptionBuffer.AppendText("\r\n\tCurve name: ");
					descriptionBuffer.AppendText(PgpUtility.GetCurveName(GetCurveId()));
					descriptionBuffer.AppendText("\r\n\tEC point: ");
					PgpUtility.AppendEncodedBytes(GetEcPoint(), GetEcPointLength(), descriptionBuffer);
					break;
				}
				
				default: 
				{
					descriptionBuffer.AppendText("\r\n\tUnsupported public-key algorithm");
					break;
				}
				
			}
			string c = descriptionBuffer.ToText();
			return c;
		}

		/// <summary>
		/// Copies another packet's base state and every key field. The base copy gets the source's
		/// header length when the source's GetText() is 7 or 5, and -1 otherwise.
		/// </summary>
		public void CopyFrom(PublicKeyPacket a)
		{
			if ((a.GetText() == 7) || (a.GetText() == 5))
			{
				base.CopyFrom(a, a.GetHeaderLength());
			}
			else
			{
				base.CopyFrom(a, - 1);
			}
			version = a.version;
			creationTime = a.creationTime;
			expirationDays = a.expirationDays;
			Algorithm = a.Algorithm;
			fingerprint.AppendBuffer(a.fingerprint);
			Modulus.CopyFrom(a.Modulus);
			Exponent.CopyFrom(a.Exponent);
			Prime.CopyFrom(a.Prime);
			SubgroupOrder.CopyFrom(a.SubgroupOrder);
			Generator.CopyFrom(a.Generator);
			PublicValue.CopyFrom(a.PublicValue);
			CurveId = a.CurveId;
			EcPoint.CopyFrom(a.EcPoint);
			KdfParams.CopyFrom(a.KdfParams);
		}

		/// <summary>
		/// Copies the same fields as CopyFrom, but the base state comes from CopyStateFrom and no
		/// header length is involved.
		/// </summary>
		public virtual void CopyFromCore(PublicKeyPacket a)
		{
			CopyStateFrom(a);
			version = a.version;
			creationTime = a.creationTime;
			expirationDays = a.expirationDays;
			Algorithm = a.Algorithm;
			fingerprint.AppendBuffer(a.fingerprint);
			Modulus.CopyFrom(a.Modulus);
			Exponent.CopyFrom(a.Exponent);
			Prime.CopyFrom(a.Prime);
			SubgroupOrder.CopyFrom(a.SubgroupOrder);
			Generator.CopyFrom(a.Generator);
			PublicValue.CopyFrom(a.PublicValue);
			CurveId = a.CurveId;
			EcPoint.CopyFrom(a.EcPoint);
			KdfParams.CopyFrom(a.KdfParams);
		}
	}
}
