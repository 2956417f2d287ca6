/*
 * Holds a public key packet: the version, the creation time, the expiry for versions 2 and 3, the
 * algorithm id and the key material, kept in per-algorithm buffers. ReadBody fills these from the
 * packet body and WriteBody emits them in the same order. Getters call EnsureParsed first so
 * parsing happens on demand, and setters call MarkModified so the packet gets re-serialised.
 * GetFingerprint hashes the serialised body (or, for versions 2 and 3, the RSA modulus and
 * exponent) and caches the result until a modification; WriteKeyId and ToString build on it.
 * GetKeyParameters and SetKeyParameters convert between the buffers and RSAParameters,
 * DSAParameters, ElGamalKey or EcKeyParameters.
 */
using QueryRewriting;
using System;
using System.Security.Cryptography;

namespace QueryRewriting
{
	internal class PublicKeyPacket : Failure
	{
		/// <summary>
		/// Written by WriteTime and read by ReadTime; the constructor seeds it with
		/// CryptoUtil.GetCurrentTime.
		/// </summary>
		private long creationTime;

		/// <summary>
		/// Serialised only for versions 2 and 3.
		/// </summary>
		private int expireDays;

		protected internal int Version;

		protected internal byte Algorithm;

		/// <summary>
		/// Cached fingerprint; GetFingerprint reuses it only while it is nonempty and the packet is
		/// unmodified.
		/// </summary>
		private ByteBuffer fingerprint = new ByteBuffer();

		/// <summary>
		/// The RSA modulus and exponent, filled for algorithm ids 1 to 3.
		/// </summary>
		protected internal TextBuffer RsaModulus = new TextBuffer();

		protected internal TextBuffer RsaExponent = new TextBuffer();

		/// <summary>
		/// PrimeP, SubgroupQ, Generator and PublicValue hold the integers for ids 16 and 17; id 16
		/// uses all of them except SubgroupQ.
		/// </summary>
		protected internal TextBuffer PrimeP = new TextBuffer();

		protected internal TextBuffer SubgroupQ = new TextBuffer();

		protected internal TextBuffer Generator = new TextBuffer();

		protected internal TextBuffer PublicValue = new TextBuffer();

		/// <summary>
		/// -1 means no curve; GetKeyBits uses this to choose between the curve size and the integer
		/// length.
		/// </summary>
		protected internal int CurveId;

		/// <summary>
		/// For ids 18, 19 and 22 this is the MPI-encoded point; for ids 25 to 28 it is a
		/// fixed-length raw key.
		/// </summary>
		protected internal TextBuffer EcPoint = new TextBuffer();

		/// <summary>
		/// Used only for id 18: four bytes, a length byte followed by three parameter bytes.
		/// </summary>
		protected internal TextBuffer KdfParameters = new TextBuffer();

		public PublicKeyPacket()
			: base()
		{
			// Defaults for a fresh key: tag 6, version 4, algorithm 1 and no curve.
			this.SetTag(6);
			this.Version = 4;
			this.creationTime = CryptoUtil.GetCurrentTime();
			this.Algorithm = 1;
			this.expireDays = 0;
			this.CurveId = -1;
		}

		public int GetVersion()
		{
			this.EnsureParsed();
			int result = this.Version;
			return result;
		}

		public void SetVersion(int value)
		{
			// Setting an equal value does nothing, so the cached fingerprint stays valid.
			bool flag = this.Version == value;
			if (!flag)
			{
				this.ValidateVersion(value);
				this.Version = value;
				flag = this.Version > 3;
				if (!flag)
				{
					// Versions 2 and 3 force the old packet header format.
					this.SetNewFormat(false);
				}
				this.MarkModified();
			}
		}

		public long GetCreationTime()
		{
			this.EnsureParsed();
			long result = this.creationTime;
			return result;
		}

		public int GetExpireDays()
		{
			this.EnsureParsed();
			int result = this.expireDays;
			return result;
		}

		public void SetExpireDays(int value)
		{
			bool flag = this.expireDays == value;
			if (!flag)
			{
				this.expireDays = value;
				this.MarkModified();
			}
		}

		public byte GetAlgorithm()
		{
			this.EnsureParsed();
			byte result = this.Algorithm;
			return result;
		}

		public void SetAlgorithm(byte value)
		{
			bool flag = this.Algorithm == value;
			if (!flag)
			{
				this.Algorithm = value;
				this.MarkModified();
			}
		}

		public int GetKeyBits()
		{
			this.EnsureParsed();
			int result;
			bool flag = this.CurveId != -1;
			if (flag)
			{
				// When a curve is set, the size comes from the curve table, in bytes times 8.
				result = EcKeyParameters.GetCurveSize(this.CurveId) * 8;
			}
			else
			{
				flag = (this.RsaModulus.GetLength() > 0 || this.PrimeP.GetLength() > 0);
				if (!flag)
				{
					result = 0;
				}
				else
				{
					// Otherwise the RSA modulus takes priority over PrimeP, and leading zero bytes
					// are skipped before counting. Example: a 257-byte modulus starting with one
					// zero byte gives (257 - 1) * 8 = 2048.
					TextBuffer buffer = (this.RsaModulus.GetLength() > 0) ? this.RsaModulus : this.PrimeP;
					int num = 0;
					while (buffer.GetBytes()[num] == 0)
					{
						num++;
					}
					result = (buffer.GetLength() - num) * 8;
				}
			}
			return result;
		}

		public byte[] GetRsaModulus()
		{
			this.EnsureParsed();
			byte[] result = this.RsaModulus.GetBytes();
			return result;
		}

		public int GetRsaModulusLength()
		{
			this.EnsureParsed();
			int result = this.RsaModulus.GetLength();
			return result;
		}

		public void SetRsaModulus(byte[] value, int length)
		{
			this.RsaModulus.Assign(value, length);
			this.MarkModified();
		}

		public byte[] GetRsaExponent()
		{
			this.EnsureParsed();
			byte[] result = this.RsaExponent.GetBytes();
			return result;
		}

		public int GetRsaExponentLength()
		{
			this.EnsureParsed();
			int result = this.RsaExponent.GetLength();
			return result;
		}

		public void SetRsaExponent(byte[] value, int length)
		{
			this.RsaExponent.Assign(value, length);
			this.MarkModified();
		}

		public byte[] GetPrimeP()
		{
			this.EnsureParsed();
			byte[] result = this.PrimeP.GetBytes();
			return result;
		}

		public int GetPrimePLength()
		{
			this.EnsureParsed();
			int result = this.PrimeP.GetLength();
			return result;
		}

		public void SetPrimeP(byte[] value, int length)
		{
			this.PrimeP.Assign(value, length);
			this.MarkModified();
		}

		public byte[] GetSubgroupQ()
		{
			this.EnsureParsed();
			byte[] result = this.SubgroupQ.GetBytes();
			return result;
		}

		public int GetSubgroupQLength()
		{
			this.EnsureParsed();
			int result = this.SubgroupQ.GetLength();
			return result;
		}

		public void SetSubgroupQ(byte[] value, int length)
		{
			this.SubgroupQ.Assign(value, length);
			this.MarkModified();
		}

		public byte[] GetGenerator()
		{
			this.EnsureParsed();
			byte[] result = this.Generator.GetBytes();
			return result;
		}

		public int GetGeneratorLength()
		{
			this.EnsureParsed();
			int result = this.Generator.GetLength();
			return result;
		}

		public void SetGenerator(byte[] value, int length)
		{
			this.Generator.Assign(value, length);
			this.MarkModified();
		}

		public byte[] GetPublicValue()
		{
			this.EnsureParsed();
			byte[] result = this.PublicValue.GetBytes();
			return result;
		}

		public int GetPublicValueLength()
		{
			this.EnsureParsed();
			int result = this.PublicValue.GetLength();
			return result;
		}

		public void SetPublicValue(byte[] value, int length)
		{
			this.PublicValue.Assign(value, length);
			this.MarkModified();
		}

		public int GetCurveId()
		{
			this.EnsureParsed();
			int result = this.CurveId;
			return result;
		}

		public void SetCurveId(int value)
		{
			this.CurveId = value;
			this.MarkModified();
		}

		public byte[] GetEcPoint()
		{
			this.EnsureParsed();
			byte[] result = this.EcPoint.GetBytes();
			return result;
		}

		public int GetEcPointLength()
		{
			this.EnsureParsed();
			int result = this.EcPoint.GetLength();
			return result;
		}

		public void SetEcPoint(byte[] value, int length)
		{
			this.EcPoint.Assign(value, length);
			this.MarkModified();
		}

		public byte[] GetKdfParameters()
		{
			this.EnsureParsed();
			byte[] result = this.KdfParameters.GetBytes();
			return result;
		}

		public int GetKdfParametersLength()
		{
			this.EnsureParsed();
			int result = this.KdfParameters.GetLength();
			return result;
		}

		/// <summary>
		/// Virtual; GetFingerprint and CopyFrom use it as the number of body bytes that are hashed
		/// or copied.
		/// </summary>
		public virtual int GetFingerprintLength()
		{
			int result = this.GetBodyLength();
			return result;
		}

		public object GetKeyParameters()
		{
			// The version is checked first, so an unsupported version throws before any
			// conversion.
			this.ValidateVersion(this.GetVersion());
			object result;
			byte algorithm = this.GetAlgorithm();
			bool flag;
			switch (algorithm)
			{
			// Ids 1 to 3 map to RSAParameters that carry only the public modulus and exponent.
			case 1:
			case 2:
			case 3:
				result = new RSAParameters
				{
					Modulus = this.GetRsaModulus(),
					Exponent = this.GetRsaExponent()
				};
				break;
			// When EmptyArrays.isFipsEnabled is set, the ElGamal id and the fixed-length curve ids
			// throw error 109 instead of returning a key.
			case 16:
				flag = EmptyArrays.isFipsEnabled;
				if (flag)
				{
					throw new As4Exception(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				result = new ElGamalKey
				{
					P = this.GetPrimeP(),
					G = this.GetGenerator(),
					Y = this.GetPublicValue()
				};
				break;
			case 17:
				result = new DSAParameters
				{
					Y = this.GetPublicValue(),
					P = this.GetPrimeP(),
					G = this.GetGenerator(),
					Q = this.GetSubgroupQ()
				};
				break;
			case 18:
			case 19:
			case 22:
			{
				EcKeyParameters ecKey = new EcKeyParameters();
				ecKey.CurveId = this.GetCurveId();
				// Points on curves with native encoding are decoded by CryptoUtil; all others go
				// through SetPoint.
				flag = ecKey.UsesNativeEncoding();
				if (flag)
				{
					ecKey.PublicKey = CryptoUtil.DecodeNativePoint(this.GetEcPoint());
				}
				else
				{
					ecKey.SetPoint(this.GetEcPoint());
				}
				result = ecKey;
				break;
			}
			// Ids 25 to 28 pin the curve id (5, 6, 3 and 4) instead of reading CurveId, and they
			// pass the raw stored bytes as the public key.
			case 25:
			{
				flag = EmptyArrays.isFipsEnabled;
				if (flag)
				{
					throw new As4Exception(109, "X25519 is not a FIPS compliant algorithm.");
				}
				EcKeyParameters ecKey = new EcKeyParameters();
				ecKey.CurveId = 5;
				ecKey.PublicKey = this.GetEcPoint();
				result = ecKey;
				break;
			}
			case 26:
			{
				flag = EmptyArrays.isFipsEnabled;
				if (flag)
				{
					throw new As4Exception(109, "X448 is not a FIPS compliant algorithm.");
				}
				EcKeyParameters ecKey = new EcKeyParameters();
				ecKey.CurveId = 6;
				ecKey.PublicKey = this.GetEcPoint();
				result = ecKey;
				break;
			}
			case 27:
			{
				flag = EmptyArrays.isFipsEnabled;
				if (flag)
				{
					throw new As4Exception(109, "Ed25519 is not a FIPS compliant algorithm.");
				}
				EcKeyParameters ecKey = new EcKeyParameters();
				ecKey.CurveId = 3;
				ecKey.PublicKey = this.GetEcPoint();
				result = ecKey;
				break;
			}
			case 28:
			{
				flag = EmptyArrays.isFipsEnabled;
				if (flag)
				{
					throw new As4Exception(109, "Ed448 is not a FIPS compliant algorithm.");
				}
				EcKeyParameters ecKey = new EcKeyParameters();
				ecKey.CurveId = 4;
				ecKey.PublicKey = this.GetEcPoint();
				result = ecKey;
				break;
			}
			// Any other id throws error 109 naming the algorithm.
			default:
			{
				TextBuffer buffer = new TextBuffer();
				buffer.Assign("Unsupport public-key algorithms: ");
				buffer.Append(CryptoUtil.GetPublicKeyAlgorithmName(this.GetAlgorithm()));
				throw new As4Exception(109, buffer.GetText());
			}
			}
			return result;
		}

		public virtual void SetKeyParameters(int algorithm, object parameters)
		{
			// The algorithm is stored before the type checks, so even an unsupported id is
			// recorded before the exception is thrown.
			this.SetAlgorithm((byte)algorithm);
			bool flag = algorithm == 1;
			if (flag)
			{
				// If the parameter type does not match the id, the unboxing cast throws
				// InvalidCastException.
				RSAParameters rsaParameters = (RSAParameters)parameters;
				// Leading zero bytes are stripped one per pass so the stored modulus has no
				// leading zeros. Example: a 257-byte modulus starting with 0 becomes 256 bytes.
				while (rsaParameters.Modulus[0] == 0)
				{
					byte[] array = new byte[rsaParameters.Modulus.Length - 1];
					DictionaryHelper.Copy(rsaParameters.Modulus, 1, array, 0, array.Length);
					rsaParameters.Modulus = array;
				}
				this.SetRsaModulus(rsaParameters.Modulus, rsaParameters.Modulus.Length);
				this.SetRsaExponent(rsaParameters.Exponent, rsaParameters.Exponent.Length);
			}
			else
			{
				flag = (algorithm == 17);
				if (flag)
				{
					DSAParameters dsaParameters = (DSAParameters)parameters;
					// DSA and ElGamal values are copied as given, without trimming.
					this.SetPublicValue(dsaParameters.Y, dsaParameters.Y.Length);
					this.SetPrimeP(dsaParameters.P, dsaParameters.P.Length);
					this.SetGenerator(dsaParameters.G, dsaParameters.G.Length);
					this.SetSubgroupQ(dsaParameters.Q, dsaParameters.Q.Length);
				}
				else
				{
					flag = (algorithm == 16);
					if (flag)
					{
						flag = EmptyArrays.isFipsEnabled;
						if (flag)
						{
							throw new As4Exception(109, "ElGamal is not a FIPS compliant algorithm.");
						}
						ElGamalKey elGamal = (ElGamalKey)parameters;
						this.SetPrimeP(elGamal.P, elGamal.P.Length);
						this.SetGenerator(elGamal.G, elGamal.G.Length);
						this.SetPublicValue(elGamal.Y, elGamal.Y.Length);
					}
					else
					{
						flag = (algorithm == 22 || algorithm == 18 || algorithm == 19);
						if (flag)
						{
							EcKeyParameters ecKey = (EcKeyParameters)parameters;
							// Edwards and Montgomery points go through native encoding; the curve
							// id is set on both paths.
							flag = (ecKey.IsEdwardsCurve() || ecKey.IsMontgomeryCurve());
							if (flag)
							{
								this.SetCurveId(ecKey.CurveId);
								byte[] array2 = CryptoUtil.EncodeNativePoint(ecKey.PublicKey);
								this.SetEcPoint(array2, array2.Length);
							}
							else
							{
								this.SetCurveId(ecKey.CurveId);
								byte[] array2 = ecKey.GetEncodedPoint(false);
								this.SetEcPoint(array2, array2.Length);
							}
						}
						else
						{
							flag = (algorithm == 25 || algorithm == 26 || algorithm == 27 || algorithm == 28);
							if (flag)
							{
								// Ids 25 to 28 take the curve id and the raw key bytes from the
								// parameters unchanged.
								EcKeyParameters ecKey2 = (EcKeyParameters)parameters;
								this.SetCurveId(ecKey2.CurveId);
								this.SetEcPoint(ecKey2.PublicKey, ecKey2.PublicKey.Length);
							}
							else
							{
								TextBuffer buffer = new TextBuffer();
								buffer.Assign("Unsupport public-key algorithms: ");
								buffer.Append(CryptoUtil.GetPublicKeyAlgorithmName(this.GetAlgorithm()));
								throw new As4Exception(109, buffer.GetText());
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The key ID is 8 bytes: the first 8 of the fingerprint for version 6, the last 8 for
		/// version 4, and the low 8 bytes of the RSA modulus for versions 2 and 3.
		/// </summary>
		public void WriteKeyId(TextBuffer output)
		{
			this.ValidateVersion(this.GetVersion());
			TextBuffer buffer = new TextBuffer();
			bool flag = this.GetVersion() == 6;
			if (flag)
			{
				this.WriteFingerprint(buffer);
				output.AppendBytes(buffer.GetBytes(), 8);
			}
			else
			{
				flag = (this.GetVersion() == 4);
				if (flag)
				{
					this.WriteFingerprint(buffer);
					// RemoveFirst leaves only the final 8 bytes; a 20-byte fingerprint, for
					// instance, loses its first 12.
					buffer.RemoveFirst(buffer.GetLength() - 8);
					output.AppendBytes(buffer.GetBytes(), 8);
				}
				else
				{
					this.EnsureParsed();
					// Versions 2 and 3 read the parsed modulus directly, and no hash is involved.
					output.AppendBytes(this.RsaModulus.GetBytesFrom(this.RsaModulus.GetLength() - 8), 8);
				}
			}
		}

		/// <summary>
		/// Encodes the key parameters through KeyEncoder, appends ".key" to that text and passes
		/// it, with path and output, to CryptoUtil.SaveToFile.
		/// </summary>
		public void SaveToFile(string path, TextBuffer output)
		{
			TextBuffer buffer = new TextBuffer();
			this.WriteKeyParameters(buffer);
			buffer.Append(".key");
			CryptoUtil.SaveToFile(path, buffer.GetText(), output);
		}

		public void WriteKeyParameters(TextBuffer output)
		{
			object obj = this.GetKeyParameters();
			KeyEncoder.Encode(obj, output);
		}

		public void WriteFingerprint(TextBuffer output)
		{
			output.AppendBytes(this.GetFingerprint());
		}

		public byte[] GetFingerprint()
		{
			this.ValidateVersion(this.GetVersion());
			// The fingerprint is recomputed only when nothing is cached or the packet has been
			// modified since.
			bool flag = this.fingerprint.GetLength() > 0 && !this.IsModified();
			if (!flag)
			{
				TextBuffer buffer = new TextBuffer();
				flag = (this.GetVersion() == 6);
				int num;
				if (flag)
				{
					// Version 6 hashes prefix byte 155 plus a 4-byte body length with hash id 8.
					// Version 4 uses 153 plus a 2-byte length with hash id 2, and versions 2 and 3
					// use hash id 1 with no prefix.
					buffer.AppendByte(155);
					PublicKeyPacket.WriteInt(buffer, this.GetFingerprintLength(), 4);
					num = 8;
				}
				else
				{
					flag = (this.GetVersion() == 4);
					if (flag)
					{
						buffer.AppendByte(153);
						PublicKeyPacket.WriteInt(buffer, this.GetFingerprintLength(), 2);
						num = 2;
					}
					else
					{
						num = 1;
					}
				}
				Platform hash = CryptoUtil.CreateHash(num);
				try
				{
					flag = (this.GetVersion() == 4 || this.GetVersion() == 6);
					if (flag)
					{
						// For versions 4 and 6 the hashed data is the prefix followed by
						// GetFingerprintLength bytes taken from GetBody.
						buffer.AppendBytes(base.GetBody(), this.GetFingerprintLength());
					}
					else
					{
						flag = (this.GetVersion() == 2 || this.GetVersion() == 3);
						if (flag)
						{
							// Versions 2 and 3 hash only the modulus bytes and the exponent bytes.
							buffer.AppendBytes(this.GetRsaModulus(), this.GetRsaModulusLength());
							buffer.AppendBytes(this.GetRsaExponent(), this.GetRsaExponentLength());
						}
					}
					CryptoUtil.UpdateHash(hash, buffer.GetBytes(), buffer.GetLength());
					CryptoUtil.FinishHash(hash, this.fingerprint);
				}
				catch (CryptographicException ex)
				{
					// Hash failures are rethrown wrapped in As4Exception.
					throw new As4Exception(ex);
				}
			}
			return this.fingerprint.ToArray();
		}

		private void ValidateVersion(int version)
		{
			// Only versions 2, 3, 4 and 6 are accepted; any other version throws error 108.
			bool flag = version != 2 && version != 3 && version != 4 && version != 6;
			if (flag)
			{
				TextBuffer buffer = new TextBuffer();
				buffer.Assign("Do not support version ");
				buffer.AppendInt(version);
				buffer.Append(" public key or public-subkey packet");
				throw new As4Exception(108, buffer.GetText());
			}
		}

		/// <summary>
		/// Field order must mirror ReadBody: version, time, expiry for versions 2 and 3, algorithm,
		/// then the key material.
		/// </summary>
		protected internal override void WriteBody(TextBuffer output)
		{
			// The version is checked before anything is written. An unsupported algorithm,
			// however, throws only after the version, time and algorithm bytes are already in
			// output.
			this.ValidateVersion(this.Version);
			PublicKeyPacket.WriteInt(output, this.Version, 1);
			PublicKeyPacket.WriteTime(output, this.creationTime);
			bool flag = this.Version == 2 || this.Version == 3;
			if (flag)
			{
				PublicKeyPacket.WriteInt(output, this.expireDays, 2);
			}
			PublicKeyPacket.WriteInt(output, (int)this.Algorithm, 1);
			// The key material is built in a separate buffer so that version 6 can prefix its
			// length.
			TextBuffer body = new TextBuffer();
			switch (this.Algorithm)
			{
			case 1:
			case 2:
			case 3:
				PublicKeyPacket.WriteMpi(body, this.RsaModulus.GetBytes(), this.RsaModulus.GetLength());
				PublicKeyPacket.WriteMpi(body, this.RsaExponent.GetBytes(), this.RsaExponent.GetLength());
				break;
			case 16:
				PublicKeyPacket.WriteMpi(body, this.PrimeP.GetBytes(), this.PrimeP.GetLength());
				PublicKeyPacket.WriteMpi(body, this.Generator.GetBytes(), this.Generator.GetLength());
				PublicKeyPacket.WriteMpi(body, this.PublicValue.GetBytes(), this.PublicValue.GetLength());
				break;
			case 17:
				PublicKeyPacket.WriteMpi(body, this.PrimeP.GetBytes(), this.PrimeP.GetLength());
				PublicKeyPacket.WriteMpi(body, this.SubgroupQ.GetBytes(), this.SubgroupQ.GetLength());
				PublicKeyPacket.WriteMpi(body, this.Generator.GetBytes(), this.Generator.GetLength());
				PublicKeyPacket.WriteMpi(body, this.PublicValue.GetBytes(), this.PublicValue.GetLength());
				break;
			case 18:
			case 19:
			case 22:
			{
				byte[] array = CryptoUtil.GetCurveOid(this.GetCurveId());
				PublicKeyPacket.WriteOid(body, array);
				PublicKeyPacket.WriteMpi(body, this.EcPoint.GetBytes(), this.EcPoint.GetLength());
				flag = (this.Algorithm == 18);
				if (flag)
				{
					// Stored KDF parameters are written verbatim when exactly four bytes long.
					// Otherwise the default block 3, 1, 8, 9 is written and also stored, and its
					// first byte is the length byte that ReadBody expects.
					flag = (this.KdfParameters.GetLength() == 4);
					if (flag)
					{
						body.AppendBytes(this.KdfParameters.GetBytes(), 4);
					}
					else
					{
						byte[] array2 = new byte[4];
						array2[0] = 3;
						array2[1] = 1;
						array2[2] = 8;
						array2[3] = 9;
						this.KdfParameters.Assign(array2);
						body.AppendBytes(array2, 4);
					}
				}
				break;
			}
			case 25:
			case 26:
			case 27:
			case 28:
				// Fixed-length keys are written raw rather than as MPIs, matching the byte counts
				// ReadBody reads.
				body.AppendBytes(this.EcPoint.GetBytes(), this.EcPoint.GetLength());
				break;
			default:
			{
				TextBuffer message = new TextBuffer();
				message.Append("Unsupport public-key algorithms: ");
				message.Append(CryptoUtil.GetPublicKeyAlgorithmName(this.Algorithm));
				throw new As4Exception(109, message.GetText());
			}
			}
			// Only version 6 writes the 4-byte length of the key material, placed between the
			// algorithm byte and the material.
			flag = (this.Version == 6);
			if (flag)
			{
				PublicKeyPacket.WriteInt(output, body.GetLength(), 4);
			}
			output.AppendBytes(body.GetBytes(), body.GetLength());
		}

		protected internal override void ReadBody()
		{
			// ReadBody reads expiry for versions 2 and 3, as WriteBody writes it.
			this.Version = this.ReadInt(1);
			this.ValidateVersion(this.Version);
			this.creationTime = this.ReadTime();
			bool flag = this.Version == 2 || this.Version == 3;
			if (flag)
			{
				this.expireDays = this.ReadInt(2);
			}
			this.Algorithm = (byte)this.ReadInt(1);
			// Length of the key material for version 6; it is used only to skip unknown
			// algorithms.
			int num = 0;
			flag = (this.Version == 6);
			if (flag)
			{
				num = this.ReadInt(4);
			}
			switch (this.Algorithm)
			{
			case 1:
			case 2:
			case 3:
				this.RsaModulus.Clear();
				this.RsaExponent.Clear();
				this.ReadMpi(this.RsaModulus);
				this.ReadMpi(this.RsaExponent);
				break;
			case 16:
				this.PrimeP.Clear();
				this.Generator.Clear();
				this.PublicValue.Clear();
				this.ReadMpi(this.PrimeP);
				this.ReadMpi(this.Generator);
				this.ReadMpi(this.PublicValue);
				break;
			case 17:
				this.PrimeP.Clear();
				this.SubgroupQ.Clear();
				this.Generator.Clear();
				this.PublicValue.Clear();
				this.ReadMpi(this.PrimeP);
				this.ReadMpi(this.SubgroupQ);
				this.ReadMpi(this.Generator);
				this.ReadMpi(this.PublicValue);
				break;
			case 18:
			case 19:
			case 22:
			{
				TextBuffer oid = new TextBuffer();
				this.EcPoint.Clear();
				this.ReadOid(oid);
				this.ReadMpi(this.EcPoint);
				// The curve id comes from the OID, which is read before the point.
				this.CurveId = CryptoUtil.GetCurveIdFromOid(oid.GetBytes());
				flag = (this.Algorithm == 18);
				if (flag)
				{
					// The KDF length byte is kept as the first byte, then that many more bytes are
					// read. The total must be 4, so only a length byte of 3 passes; example: 3
					// gives 1 + 3 = 4.
					int num2 = this.ReadInt(1);
					this.KdfParameters.Clear();
					this.KdfParameters.AppendChar((char)num2);
					this.ReadBytes(this.KdfParameters, num2);
					flag = (this.KdfParameters.GetLength() != 4);
					if (flag)
					{
						throw new As4Exception(145, "Invalid KDF parameters.");
					}
				}
				break;
			}
			// Raw key lengths are 32 bytes for ids 25 and 27, 56 for id 26 and 57 for id 28, each
			// with a fixed curve id matching GetKeyParameters.
			case 25:
				this.EcPoint.Clear();
				this.ReadBytes(this.EcPoint, 32);
				this.CurveId = 5;
				break;
			case 26:
				this.EcPoint.Clear();
				this.ReadBytes(this.EcPoint, 56);
				this.CurveId = 6;
				break;
			case 27:
				this.EcPoint.Clear();
				this.ReadBytes(this.EcPoint, 32);
				this.CurveId = 3;
				break;
			case 28:
				this.EcPoint.Clear();
				this.ReadBytes(this.EcPoint, 57);
				this.CurveId = 4;
				break;
			default:
				// Unknown algorithms are skipped by length only in version 6; earlier versions
				// leave the material unread.
				flag = (this.Version == 6);
				if (flag)
				{
					TextBuffer skipped = new TextBuffer();
					this.ReadBytes(skipped, num);
				}
				break;
			}
		}

		public override string ToString()
		{
			// A dirty packet returns a fixed message without parsing.
			bool flag = base.IsDirty();
			string result;
			if (flag)
			{
				result = "Dirty public key packet.";
			}
			else
			{
				base.ToString();
				this.Output.Append("\r\n\tKeyId: ");
				TextBuffer buffer = new TextBuffer();
				// The key id and the fingerprint are computed here, which may hash the body.
				this.WriteKeyId(buffer);
				CryptoUtil.AppendHex(buffer.GetBytes(), buffer.GetLength(), this.Output);
				this.Output.Append("\r\n\tFingerPrint: ");
				buffer.Clear();
				this.WriteFingerprint(buffer);
				CryptoUtil.AppendHex(buffer.GetBytes(), buffer.GetLength(), this.Output);
				this.Output.Append("\r\n\tVersion: ");
				this.Output.AppendInt(this.GetVersion());
				this.Output.Append("\r\n\tCreated Time: ");
				CryptoUtil.AppendTime(this.GetCreationTime(), "dd-MMM-yyyy HH:mm:ss", this.Output);
				flag = (this.GetVersion() == 2 || this.GetVersion() == 3);
				if (flag)
				{
					this.Output.Append("\r\n\tExpire Days: ");
					this.Output.AppendInt(this.GetExpireDays());
				}
				this.Output.Append("\r\n\tAlgorithm: ");
				this.Output.Append(CryptoUtil.GetPublicKeyAlgorithmName(this.GetAlgorithm()));
				// Each algorithm family prints its own fields as hex, and all the curve ids share
				// one branch.
				switch (this.GetAlgorithm())
				{
				case 1:
				case 2:
				case 3:
					this.Output.Append("\r\n\tn: ");
					CryptoUtil.AppendHex(this.GetRsaModulus(), this.GetRsaModulusLength(), this.Output);
					this.Output.Append("\r\n\te: ");
					CryptoUtil.AppendHex(this.GetRsaExponent(), this.GetRsaExponentLength(), this.Output);
					break;
				case 16:
					this.Output.Append("\r\n\tp: ");
					CryptoUtil.AppendHex(this.GetPrimeP(), this.GetPrimePLength(), this.Output);
					this.Output.Append("\r\n\tg: ");
					CryptoUtil.AppendHex(this.GetGenerator(), this.GetGeneratorLength(), this.Output);
					this.Output.Append("\r\n\ty: ");
					CryptoUtil.AppendHex(this.GetPublicValue(), this.GetPublicValueLength(), this.Output);
					break;
				case 17:
					this.Output.Append("\r\n\tp: ");
					CryptoUtil.AppendHex(this.GetPrimeP(), this.GetPrimePLength(), this.Output);
					this.Output.Append("\r\n\tq: ");
					CryptoUtil.AppendHex(this.GetSubgroupQ(), this.GetSubgroupQLength(), this.Output);
					this.Output.Append("\r\n\tg: ");
					CryptoUtil.AppendHex(this.GetGenerator(), this.GetGeneratorLength(), this.Output);
					this.Output.Append("\r\n\ty: ");
					CryptoUtil.AppendHex(this.GetPublicValue(), this.GetPublicValueLength(), this.Output);
					break;
				case 18:
				case 19:
				case 22:
				case 25:
				case 26:
				case 27:
				case 28:
					this.Output.Append("\r\n\tCurve name: ");
					this.Output.Append(CryptoUtil.GetCurveName(this.GetCurveId()));
					this.Output.Append("\r\n\tEC key: ");
					CryptoUtil.AppendHex(this.GetEcPoint(), this.GetEcPointLength(), this.Output);
					break;
				default:
					this.Output.Append("\r\n\tUnsupported public-key algorithm");
					break;
				}
				result = this.Output.GetText();
			}
			return result;
		}

		public virtual void CopyFrom(PublicKeyPacket other)
		{
			// For tags 5 and 7 the base packet is copied with the other packet's fingerprint
			// length; every other tag passes -1.
			bool flag = other.GetTag() != 7 && other.GetTag() != 5;
			if (!flag)
			{
				base.CopyPacket(other, other.GetFingerprintLength());
			}
			else
			{
				base.CopyPacket(other, -1);
			}
			// The cached fingerprint is copied along with every key field and the curve id.
			this.Version = other.Version;
			this.creationTime = other.creationTime;
			this.expireDays = other.expireDays;
			this.Algorithm = other.Algorithm;
			this.fingerprint.CopyFrom(other.fingerprint);
			this.RsaModulus.CopyFrom(other.RsaModulus);
			this.RsaExponent.CopyFrom(other.RsaExponent);
			this.PrimeP.CopyFrom(other.PrimeP);
			this.SubgroupQ.CopyFrom(other.SubgroupQ);
			this.Generator.CopyFrom(other.Generator);
			this.PublicValue.CopyFrom(other.PublicValue);
			this.CurveId = other.CurveId;
			this.EcPoint.CopyFrom(other.EcPoint);
			this.KdfParameters.CopyFrom(other.KdfParameters);
		}

		public virtual void CopyFromValidated(PublicKeyPacket other)
		{
			// Copies the same fields as CopyFrom, but the base copy goes through
			// CopyPacketChecked.
			this.CopyPacketChecked(other);
			this.Version = other.Version;
			this.creationTime = other.creationTime;
			this.expireDays = other.expireDays;
			this.Algorithm = other.Algorithm;
			this.fingerprint.CopyFrom(other.fingerprint);
			this.RsaModulus.CopyFrom(other.RsaModulus);
			this.RsaExponent.CopyFrom(other.RsaExponent);
			this.PrimeP.CopyFrom(other.PrimeP);
			this.SubgroupQ.CopyFrom(other.SubgroupQ);
			this.Generator.CopyFrom(other.Generator);
			this.PublicValue.CopyFrom(other.PublicValue);
			this.CurveId = other.CurveId;
			this.EcPoint.CopyFrom(other.EcPoint);
			this.KdfParameters.CopyFrom(other.KdfParameters);
		}
	}
}
