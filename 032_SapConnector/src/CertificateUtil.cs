/*
 * Certificate and key helpers for the connector, all of them static. It parses and formats subject
 * names, ASN.1 times and SubjectAltName lists. It turns a Certificate's key parts into
 * RSAParameters or DSAParameters and then into padded XML key strings, and it decrypts
 * password-protected 3DES, AES and PuTTY key data. CreatePkcs12 creates a new key pair, has
 * CreateCertificate build and sign an X.509 v3 certificate for it, and packs key, certificate and
 * issuer chain into a password-protected PKCS#12 file with a MAC; VerifySignature checks a
 * certificate against an issuer key. The static constructor must first fill the OID name table and
 * compile the shared patterns.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;

namespace SapConnector
{
	/// <summary>
	/// Holds only static members; everything they read at runtime is set up by the static
	/// constructor below.
	/// </summary>
	internal sealed class CertificateUtil
	{
		/// <summary>
		/// Runs once before any member is used: it fills the two parallel key-usage arrays, builds
		/// the four pattern strings and their compiled forms, and loads OidNames with the attribute
		/// short names that ParseSubject accepts.
		/// </summary>
		static CertificateUtil()
		{
			// KeyUsageBits[i] is the single-bit mask that goes with KeyUsageNames[i], running from
			// the high bit 128 down to 1, so both arrays must keep the same order and the same
			// length of eight.
			CertificateUtil.KeyUsageBits = new int[]
			{
				128,
				64,
				32,
				16,
				8,
				4,
				2,
				1
			};
			CertificateUtil.KeyUsageNames = new string[]
			{
				"Digital Signatures",
				"Key Authentication",
				"Key Encryption",
				"Data Encryption",
				"Key Agreement",
				"Certificate Signing",
				"Key Signing",
				"Encryption Only"
			};
			// PEM block matcher. Group 2 captures the run of four or five dashes and group 3 the
			// label (CERTIFICATE, or an optionally prefixed PUBLIC or PRIVATE KEY). The pieces
			// "\\" + 2 and "\\" + 3 become backreferences, so the END line must repeat exactly the
			// dashes and label of the BEGIN line. Group 8 holds optional "Name: value" header
			// lines with backslash continuation, and group 9 holds the base64 body lines that
			// NormalizeKeyBytes reads.
			CertificateUtil.PemPattern = "((-{4,5})[ \\t]?BEGIN ((((?:(.+) )?(PRIVATE|PUBLIC)) KEY)|CERTIFICATE)[ \\t]?\\" + 2 + ")(?:[\\r\\n|\\r|\\n]*)((?:.*:(?:[ \\t](?:[^\\\\\\r\\n]*(?:\\\\(?:\\r\\n|\\r|\\n)?)?)*)?(?:\\r\\n|\\r|\\n))*)(?:[\\r\\n|\\r|\\n]*)((?:[a-zA-Z0-9+/]+={0,2}(?:[\\r\\n|\\r|\\n]+))+)(\\" + 2 + "[ \\t]?END \\" + 3 + "[ \\t]?\\" + 2 + ")(?:[\\r\\n|\\r|\\n]*)";
			// Matches one header line as found in PEM group 8: group 1 is the name (no colon,
			// blank or line break) and group 2 is the value, which may continue over lines that
			// end in a backslash.
			CertificateUtil.HeaderPattern = "([^: \\t\\r\\n]+)[ \\t]*:((?:[^\\\\\\r\\n]*(?:[ \\t]*\\\\(?:\\r\\n|\\r|\\n))*)+)(?:\\r\\n|\\r|\\n)";
			// Matches a one-line OpenSSH public key: group 1 is the algorithm suffix after "ssh-",
			// group 2 the base64 key blob, and group 3 an optional trailing comment.
			CertificateUtil.OpenSshPattern = "ssh-(rsa|dsa|dss) ([a-zA-Z0-9+/]+={0,2})(?: (.*))?";
			// Matches a whole PuTTY key file in fixed field order. The groups are: format version
			// 1 or 2, key type, encryption (aes256-cbc or none, the two cases DecryptPuttyKey
			// handles), comment, public line count, public base64 lines, private line count,
			// private lines, and an alphanumeric MAC.
			CertificateUtil.PuttyKeyPattern = "PuTTY-User-Key-File-(1|2):[ \\t]*ssh-(rsa|dss)[ \\t]*(?:[\\r\\n|\\r|\\n]*)Encryption:[ \\t]*(aes256-cbc|none)[ \\t]*(?:[\\r\\n|\\r|\\n]*)Comment:[ \\t]*(.*)[ \\t]*(?:[\\r\\n|\\r|\\n]*)Public-Lines:[ \\t]*(\\d+)[ \\t]*(?:[\\r\\n|\\r|\\n]*)([a-zA-Z0-9+/\\s]+={0,2})[ \\t]*(?:[\\r\\n|\\r|\\n]*)Private-Lines:[ \\t]*(\\d+)[ \\t]*(?:[\\r\\n|\\r|\\n]*)([a-zA-Z0-9+/\\s]+={0,2})[ \\t]*(?:[\\r\\n|\\r|\\n]*)Private-MAC:[ \\t]*([a-zA-Z0-9]+)[ \\t]*(?:[\\r\\n|\\r|\\n]*)";
			// Compiled once here so every caller reuses the same matchers; each one pairs with the
			// pattern string of the same name.
			CertificateUtil.PemRegex = new CompiledPattern(CertificateUtil.PemPattern, 6);
			CertificateUtil.HeaderRegex = new CompiledPattern(CertificateUtil.HeaderPattern, 6);
			CertificateUtil.OpenSshRegex = new CompiledPattern(CertificateUtil.OpenSshPattern, 6);
			CertificateUtil.PuttyKeyRegex = new CompiledPattern(CertificateUtil.PuttyKeyPattern, 6);
			CertificateUtil.OidNames = new Hashtable();
			CertificateUtil.Counter = 0;
			// Each pair links an OID to the short key used in subject strings, and FindOidByName
			// searches these pairs in reverse, so CN resolves to 2.5.4.3. A short name must occur
			// only once, or the reverse lookup would depend on Hashtable enumeration order.
			BufferCopier.p(CertificateUtil.OidNames, "1.2.840.113549.1.9.1", "E");
			BufferCopier.p(CertificateUtil.OidNames, "2.5.4.3", "CN");
			BufferCopier.p(CertificateUtil.OidNames, "2.5.4.6", "C");
			BufferCopier.p(CertificateUtil.OidNames, "2.5.4.7", "L");
			BufferCopier.p(CertificateUtil.OidNames, "2.5.4.8", "S");
			BufferCopier.p(CertificateUtil.OidNames, "2.5.4.9", "STREET");
			BufferCopier.p(CertificateUtil.OidNames, "2.5.4.10", "O");
			BufferCopier.p(CertificateUtil.OidNames, "2.5.4.11", "OU");
			BufferCopier.p(CertificateUtil.OidNames, "2.5.4.12", "T");
			BufferCopier.p(CertificateUtil.OidNames, "2.5.4.17", "PostalCode");
		}

		public static string LookupOidName(string oid)
		{
			string result = (string)BufferCopier.Y(CertificateUtil.OidNames, oid);
			return result;
		}

		public static DistinguishedName ParseSubject(string subject)
		{
			DistinguishedName name = new DistinguishedName();
			TextBuilder key = new TextBuilder();
			TextBuilder value = new TextBuilder();
			bool readingKey = true;
			bool inQuotes = false;
			bool complete = false;
			int index = 0;
			while (index < subject.Length)
			{
				char c = subject[index];
				if (readingKey)
				{
					if (c != '=')
					{
						if (c != ' ')
						{
							key.mC(c);
						}
					}
					else
					{
						readingKey = false;
					}
				}
				else
				{
					if (inQuotes)
					{
						if (c != '"')
						{
							value.mC(c);
						}
						else
						{
							inQuotes = false;
						}
					}
					else if (c == '"')
					{
						inQuotes = true;
					}
					else if (c != ',')
					{
						value.mC(c);
					}
					else
					{
						readingKey = true;
						complete = true;
					}
					// The final character closes the pending attribute even without a trailing
					// comma. A trailing key that has no "=" never reaches this branch and is
					// dropped, and an empty subject gives an empty name.
					if (index == subject.Length - 1)
					{
						complete = true;
					}
					if (complete)
					{
						// The key is resolved to an OID (an unknown key passes through unchanged,
						// so a dotted OID also works) and the string tag is chosen from that OID.
						// New builders are then made so the next pair starts empty.
						AttributeTypeValue attribute = new AttributeTypeValue();
						string oid = CertificateUtil.FindOidByName(key.H());
						attribute.a.G = oid;
						attribute.f.A = CertificateUtil.GetValueTag(oid);
						attribute.f.n = CertificateEncoder.vF(value.H());
						RelativeDistinguishedName rdn = new RelativeDistinguishedName();
						rdn.o(attribute);
						name.o(rdn);
						complete = false;
						key = new TextBuilder();
						value = new TextBuilder();
					}
				}
				index++;
			}
			DistinguishedName result = name;
			return result;
		}

		private static string FindOidByName(string name)
		{
			IEnumerator enumerator = BufferCopier.w(CertificateUtil.OidNames);
			while (enumerator.MoveNext())
			{
				string oid = (string)enumerator.Current;
				string shortName = (string)BufferCopier.Y(CertificateUtil.OidNames, oid);
				if (name.Equals(shortName))
				{
					string result = oid;
					return result;
				}
			}
			return name;
		}

		/// <summary>
		/// Picks the ASN.1 string type for a name value: 22 (IA5String) for the four OIDs listed,
		/// the first being the e-mail OID that OidNames maps to E, and 19 (PrintableString) for
		/// every other OID.
		/// </summary>
		private static int GetValueTag(string oid)
		{
			int result;
			if (oid.Equals("1.2.840.113549.1.9.1") || oid.Equals("0.9.2342.19200300.100.1.2.25") || oid.Equals("0.9.2342.19200300.100.1.3") || oid.Equals("1.2.840.113549.1.9.2"))
			{
				result = 22;
			}
			else
			{
				result = 19;
			}
			return result;
		}

		/// <summary>
		/// Encodes an X.509 validity time. Years before 2050 use UTCTime, a two-digit year plus
		/// month, day, hour, minute, second and Z; from 2050 on, GeneralizedTime with a four-digit
		/// year is used. So year 2049 is written as 49 and year 2050 as 2050. The value is
		/// formatted as given, not converted to UTC, which is why CreateCertificate passes UtcNow;
		/// the invariant culture keeps the digits independent of locale.
		/// </summary>
		public static string FormatAsn1Time(DateTime time)
		{
			string utcTime = time.ToString("yyMMddHHmmss", DateTimeFormatInfo.InvariantInfo) + "Z";
			string generalizedTime = time.ToString("yyyyMMddHHmmss", DateTimeFormatInfo.InvariantInfo) + "Z";
			string result;
			if (time.Year < 2050)
			{
				result = utcTime;
			}
			else
			{
				result = generalizedTime;
			}
			return result;
		}

		/// <summary>
		/// Gets a certificate's RSA key as a boxed RSAParameters, or null. The public part is kept
		/// only when dw() is non-empty and the private part only when dL() is true. The casts
		/// assume an RSA certificate, the du() == 1 case that ToXmlKey and VerifySignature check
		/// before calling.
		/// </summary>
		public static object ExtractKeyParameters(Certificate certificate)
		{
			IGroupAccessor privateKey = (IGroupAccessor)certificate.dr();
			IOptionAccessor publicKey = (IOptionAccessor)certificate.da();
			if (certificate.dw().Length <= 0)
			{
				publicKey = null;
			}
			if (!certificate.dL())
			{
				privateKey = null;
			}
			object result = CertificateUtil.BuildRsaParameters(privateKey, publicKey);
			return result;
		}

		/// <summary>
		/// Fills RSAParameters from the accessors and returns null only when both are null. The
		/// private key's modulus overwrites the public one, and only an IExtendedAccessor supplies
		/// Exponent and the CRT values P, Q, DP, DQ and InverseQ. With a plain private key plus a
		/// public key, Exponent still comes from the public key; with a plain private key alone,
		/// Exponent stays null.
		/// </summary>
		public static object BuildRsaParameters(IGroupAccessor privateKey, IOptionAccessor publicKey)
		{
			if (privateKey == null && publicKey == null)
			{
				return null;
			}
			RSAParameters rsaParameters = default(RSAParameters);
			if (publicKey != null)
			{
				rsaParameters.Modulus = CertificateUtil.ToBytes(publicKey.GetBasic());
				rsaParameters.Exponent = CertificateUtil.ToBytes(publicKey.GetOption());
			}
			if (privateKey != null)
			{
				rsaParameters.Modulus = CertificateUtil.ToBytes(privateKey.GetBasic());
				rsaParameters.D = CertificateUtil.ToBytes(privateKey.GetGroup());
				if (privateKey is IExtendedAccessor)
				{
					IExtendedAccessor extended = (IExtendedAccessor)privateKey;
					rsaParameters.Exponent = CertificateUtil.ToBytes(extended.GetPrimary());
					rsaParameters.P = CertificateUtil.ToBytes(extended.GetSecondary());
					rsaParameters.Q = CertificateUtil.ToBytes(extended.GetTertiary());
					rsaParameters.DP = CertificateUtil.ToBytes(extended.GetQuaternary());
					rsaParameters.DQ = CertificateUtil.ToBytes(extended.GetQuinary());
					rsaParameters.InverseQ = CertificateUtil.ToBytes(extended.GetSenary());
				}
			}
			return rsaParameters;
		}

		/// <summary>
		/// DSA counterpart of ExtractKeyParameters, with the same rules for dropping the public or
		/// private part; the casts assume du() == 2.
		/// </summary>
		public static object ExtractDsaParameters(Certificate certificate)
		{
			IPrimaryAccessor privateKey = (IPrimaryAccessor)certificate.dr();
			IFullAccessor publicKey = (IFullAccessor)certificate.da();
			if (certificate.dw().Length <= 0)
			{
				publicKey = null;
			}
			if (!certificate.dL())
			{
				privateKey = null;
			}
			object result = CertificateUtil.BuildDsaParameters(privateKey, publicKey);
			return result;
		}

		/// <summary>
		/// Fills DSAParameters: Y comes from the public key, X from the private key, and P, Q and G
		/// from the domain-parameter set. When both keys are given, the private key's set wins
		/// because it is assigned last. J, Seed and Counter are left unset.
		/// </summary>
		public static object BuildDsaParameters(IPrimaryAccessor privateKey, IFullAccessor publicKey)
		{
			if (privateKey == null && publicKey == null)
			{
				return null;
			}
			DSAParameters dsaParameters = default(DSAParameters);
			IAccessorSet parameterSet = null;
			if (publicKey != null)
			{
				dsaParameters.Y = CertificateUtil.ToBytes(publicKey.GetAccessor());
				parameterSet = publicKey.GetProvider();
			}
			if (privateKey != null)
			{
				dsaParameters.X = CertificateUtil.ToBytes(privateKey.GetPrimaryAccessor());
				parameterSet = privateKey.GetProvider();
			}
			if (parameterSet != null)
			{
				dsaParameters.P = CertificateUtil.ToBytes(parameterSet.GetFirst());
				dsaParameters.G = CertificateUtil.ToBytes(parameterSet.GetThird());
				dsaParameters.Q = CertificateUtil.ToBytes(parameterSet.GetSecond());
			}
			return dsaParameters;
		}

		/// <summary>
		/// Pads DSA values to fixed widths. The key size is P's byte length times 8, plus 8,
		/// rounded down to a multiple of 64, so a leading sign byte is absorbed: 128 bytes gives
		/// 1032/64*64 = 1024, and 129 bytes gives 1040/64*64 = 1024. Y, G and P become keyBits/8
		/// bytes. Q and X become 20, 24 or 32 bytes for keys under 2048 bits, under 3072 bits, and
		/// larger. P must be non-null.
		/// </summary>
		public static void NormalizeDsaParameters(ref DSAParameters parameters)
		{
			int keyBits = (parameters.P.Length * 8 + 8) / 64 * 64;
			parameters.Y = CertificateUtil.PadToLength(keyBits / 8, parameters.Y);
			parameters.G = CertificateUtil.PadToLength(keyBits / 8, parameters.G);
			parameters.P = CertificateUtil.PadToLength(keyBits / 8, parameters.P);
			int qBits;
			if (keyBits < 2048)
			{
				qBits = 160;
			}
			else
			{
				if (keyBits < 3072)
				{
					qBits = 224;
				}
				else
				{
					qBits = 256;
				}
			}
			parameters.Q = CertificateUtil.PadToLength(qBits / 8, parameters.Q);
			parameters.X = CertificateUtil.PadToLength(qBits / 8, parameters.X);
		}

		/// <summary>
		/// Pads RSA values to fixed widths. The modulus length is rounded to the nearest multiple
		/// of 8 bytes, with remainders under 4 rounding down: 129 gives 128 and 127 gives 120 + 8 =
		/// 128, so keyBits = 1024. Modulus and D become 128 bytes and the five CRT values 64 bytes,
		/// while Exponent is left as it is. A null Modulus returns at once, and any other null
		/// field stays null.
		/// </summary>
		public static void NormalizeRsaParameters(ref RSAParameters parameters)
		{
			if (parameters.Modulus == null)
			{
				return;
			}
			int keyBits = (parameters.Modulus.Length - parameters.Modulus.Length % 8 + ((parameters.Modulus.Length % 8 < 4) ? 0 : 8)) * 8;
			int length = keyBits / 8;
			int halfLength = keyBits / 16;
			parameters.Modulus = CertificateUtil.PadToLength(length, parameters.Modulus);
			parameters.D = CertificateUtil.PadToLength(length, parameters.D);
			parameters.P = CertificateUtil.PadToLength(halfLength, parameters.P);
			parameters.Q = CertificateUtil.PadToLength(halfLength, parameters.Q);
			parameters.DQ = CertificateUtil.PadToLength(halfLength, parameters.DQ);
			parameters.InverseQ = CertificateUtil.PadToLength(halfLength, parameters.InverseQ);
			parameters.DP = CertificateUtil.PadToLength(halfLength, parameters.DP);
		}

		/// <summary>
		/// Forces data to exactly length bytes, as a big-endian number: a shorter array gets zero
		/// bytes in front, and a longer one loses its leading bytes. With length 4, {1,2} becomes
		/// {0,0,1,2} and {9,1,2,3,4} becomes {1,2,3,4}. An array already of that length is returned
		/// itself, and null stays null.
		/// </summary>
		public static byte[] PadToLength(int length, byte[] data)
		{
			if (data != null)
			{
				int difference = length - data.Length;
				if (difference == 0)
				{
					return data;
				}
				byte[] padded = new byte[data.Length + difference];
				if (difference > 0)
				{
					ArrayHelper.G(data, 0, padded, difference, data.Length);
				}
				else
				{
					// Negative difference: the first -difference bytes of data are skipped and the
					// rest fills padded.
					ArrayHelper.G(data, -difference, padded, 0, padded.Length);
				}
				return padded;
			}
			return null;
		}

		/// <summary>
		/// Exports the certificate's key as RSAKeyValue or DSAKeyValue XML, with private fields
		/// only when includePrivate is set. du() == 1 selects RSA and 2 selects DSA. A null
		/// certificate, any other du() value, or a certificate with neither key part kept gives an
		/// empty string.
		/// </summary>
		public static string ToXmlKey(Certificate certificate, bool includePrivate)
		{
			if (certificate == null)
			{
				return "";
			}
			if (certificate.du() == 1)
			{
				object rsaObject = CertificateUtil.ExtractKeyParameters(certificate);
				if (rsaObject == null)
				{
					return "";
				}
				RSAParameters rsaParameters = (RSAParameters)rsaObject;
				return CertificateUtil.RsaToXml(rsaParameters, includePrivate);
			}
			else
			{
				if (certificate.du() == 2)
				{
					object dsaObject = CertificateUtil.ExtractDsaParameters(certificate);
					if (dsaObject == null)
					{
						return "";
					}
					DSAParameters dsaParameters = (DSAParameters)dsaObject;
					return CertificateUtil.DsaToXml(dsaParameters, includePrivate);
				}
			}
			return "";
		}

		/// <summary>
		/// Normalizes its own struct copy, so the caller's RSAParameters stays unpadded, and writes
		/// elements in RSAKeyValue order. AppendXmlElement leaves out null or empty fields, so a
		/// public-only key yields just Modulus and Exponent.
		/// </summary>
		public static string RsaToXml(RSAParameters parameters, bool includePrivate)
		{
			TextBuilder builder = new TextBuilder();
			CertificateUtil.NormalizeRsaParameters(ref parameters);
			builder.mC("<RSAKeyValue>");
			CertificateUtil.AppendXmlElement(builder, "Modulus", parameters.Modulus);
			CertificateUtil.AppendXmlElement(builder, "Exponent", parameters.Exponent);
			if (includePrivate)
			{
				CertificateUtil.AppendXmlElement(builder, "P", parameters.P);
				CertificateUtil.AppendXmlElement(builder, "Q", parameters.Q);
				CertificateUtil.AppendXmlElement(builder, "DP", parameters.DP);
				CertificateUtil.AppendXmlElement(builder, "DQ", parameters.DQ);
				CertificateUtil.AppendXmlElement(builder, "InverseQ", parameters.InverseQ);
				CertificateUtil.AppendXmlElement(builder, "D", parameters.D);
			}
			builder.mC("</RSAKeyValue>");
			string result = builder.H();
			return result;
		}

		/// <summary>
		/// Same pattern for DSA. J is written whenever present, even without includePrivate, and
		/// NormalizeDsaParameters does not pad it; only X depends on includePrivate.
		/// </summary>
		public static string DsaToXml(DSAParameters parameters, bool includePrivate)
		{
			CertificateUtil.NormalizeDsaParameters(ref parameters);
			TextBuilder builder = new TextBuilder();
			builder.mC("<DSAKeyValue>");
			CertificateUtil.AppendXmlElement(builder, "P", parameters.P);
			CertificateUtil.AppendXmlElement(builder, "Q", parameters.Q);
			CertificateUtil.AppendXmlElement(builder, "G", parameters.G);
			CertificateUtil.AppendXmlElement(builder, "Y", parameters.Y);
			CertificateUtil.AppendXmlElement(builder, "J", parameters.J);
			if (includePrivate)
			{
				CertificateUtil.AppendXmlElement(builder, "X", parameters.X);
			}
			builder.mC("</DSAKeyValue>");
			string result = builder.H();
			return result;
		}

		/// <summary>
		/// Writes an element named name whose text is CertificateEncoder.q(value, false) passed
		/// through vC; a null or zero-length value writes nothing, not even an empty element.
		/// </summary>
		private static void AppendXmlElement(TextBuilder builder, string name, byte[] value)
		{
			if (value != null && value.Length > 0)
			{
				builder.mC("<" + name + ">");
				builder.mC(CertificateEncoder.vC(CertificateEncoder.q(value, false)));
				builder.mC("</" + name + ">");
			}
		}

		/// <summary>
		/// A missing component gives null instead of throwing, so the Build methods carry absent
		/// CRT or domain values straight through.
		/// </summary>
		private static byte[] ToBytes(BigIntegerBytes value)
		{
			if (value == null)
			{
				return null;
			}
			return value.d();
		}

		/// <summary>
		/// Reads a whole file into one array sized from LengthParser.R() before any read. An open
		/// failure becomes RfcException2 303 and a read failure 305. A file that yields fewer bytes
		/// than that size also gives 305, with an unexpected-EOF message. Errors while closing are
		/// ignored, so they cannot replace the result or an earlier exception.
		/// </summary>
		public static byte[] ReadFileBytes(string path)
		{
			FileSource source = null;
			try
			{
				source = new FileSource(path);
			}
			catch (IOException)
			{
				string message = "Could not open file (" + path + ").";
				throw new RfcException2(303, message);
			}
			LengthParser lengthParser = new LengthParser(path);
			byte[] buffer = new byte[(int)lengthParser.R()];
			int read = 0;
			int total = 0;
			byte[] result;
			try
			{
				// Each read targets the unfilled rest of the buffer; the loop ends when a read
				// returns 0 or the buffer is full, so a file that grows meanwhile is cut at the
				// size taken first.
				while ((read = source.L(buffer, total, buffer.Length - total)) > 0 && total < buffer.Length)
				{
					total += read;
				}
			}
			catch (IOException)
			{
				throw new RfcException2(305, "Could not read file contents (" + path + ").");
			}
			finally
			{
				try
				{
					source.EU();
				}
				catch (IOException)
				{
				}
			}
			if (total < buffer.Length)
			{
				string message2 = "Could not read file contents: reached unexpected EOF (" + path + ").";
				throw new RfcException2(305, message2);
			}
			result = buffer;
			return result;
		}

		/// <summary>
		/// Hashes data with the algorithm named for HashAlgorithm.Create and formats the digest
		/// through CertificateEncoder.b(8, ...) and vG. Null or empty data gives an empty string.
		/// Any failure, including an unknown name (Create then returns null, so ComputeHash
		/// throws), is swallowed, and EmptyBuffers.L is formatted instead.
		/// </summary>
		public static string ComputeHashHex(string algorithm, byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return "";
			}
			byte[] hash = EmptyBuffers.L;
			try
			{
				HashAlgorithm hashAlgorithm = HashAlgorithm.Create(algorithm);
				hash = hashAlgorithm.ComputeHash(data);
			}
			catch (Exception)
			{
			}
			return CertificateEncoder.vG(CertificateEncoder.b(8, hash, 0, hash.Length));
		}

		/// <summary>
		/// Accepts key bytes that are either PEM text or already binary.
		/// CertificateEncoder.vC(data) is matched against PemRegex; on a match, group 9, the base64
		/// body lines, goes through CertificateEncoder.vP and then ToUnsignedDer. Without a match
		/// the input array is returned unchanged.
		/// </summary>
		protected internal static byte[] NormalizeKeyBytes(byte[] data)
		{
			KeyDataReader match = CertificateUtil.PemRegex.g(CertificateEncoder.vC(data));
			if (match.d())
			{
				return CertificateUtil.ToUnsignedDer(CertificateEncoder.vP(match.d(9)));
			}
			return data;
		}

		/// <summary>
		/// CertificateEncoder.x(1, data) is applied only when vY rejects data; otherwise the same
		/// array comes back.
		/// </summary>
		public static byte[] ToUnsignedDer(byte[] data)
		{
			if (!CertificateEncoder.vY(data))
			{
				data = CertificateEncoder.x(1, data);
			}
			return data;
		}

		/// <summary>
		/// Shorthand for DecryptPkcs12Data with no digest name, an iteration count of 0 and no
		/// explicit IV.
		/// </summary>
		public static byte[] DecryptPrivateKey(byte[] data, string password, string algorithm, byte[] salt, bool deriveIv)
		{
			byte[] result = CertificateUtil.DecryptPkcs12Data(data, password, algorithm, salt, deriveIv, null, 0, null);
			return result;
		}

		/// <summary>
		/// Decrypts password-protected key data selected by a cipher name; a null algorithm or one
		/// matching "none" returns data unchanged. DES-EDE3-CBC, 3des-cbc and DES-EDE3-CFB use a
		/// 24-byte 3DES key, and AES-128-CBC a 16-byte AES key; any other name throws RfcException2
		/// 271. Padding is turned off, so data must be a whole number of cipher blocks, and any
		/// padding bytes stay in the returned array for the caller to strip.
		/// </summary>
		public static byte[] DecryptPkcs12Data(byte[] data, string password, string algorithm, byte[] salt, bool deriveIv, string digestName, int iterations, byte[] explicitIv)
		{
			if (algorithm != null && !CertificateEncoder.qr(algorithm, "none"))
			{
				SymmetricAlgorithm symmetricAlgorithm = null;
				byte[] key = null;
				byte[] iv = null;
				string cryptoAlgorithm = "";
				int keyLength = 0;
				if (algorithm.Equals("DES-EDE3-CBC") || algorithm.Equals("3des-cbc") || algorithm.Equals("DES-EDE3-CFB"))
				{
					cryptoAlgorithm = "3des";
					keyLength = 24;
				}
				else
				{
					if (CertificateEncoder.qr(algorithm, "AES-128-CBC"))
					{
						cryptoAlgorithm = "aes";
						keyLength = 16;
					}
					else
					{
						string message = "Cannot open certificate store: unknown algorithm identifer \"" + algorithm + "\".";
						throw new RfcException2(271, message);
					}
				}
				// No IV is derived: when deriveIv is true the IV is 8 zero bytes, even for AES. When
				// deriveIv is false the salt itself is the IV, and a non-empty explicitIv overrides both.
				key = new byte[keyLength];
				if (deriveIv)
				{
					iv = new byte[8];
				}
				try
				{
					symmetricAlgorithm = CryptoUtilities.T(cryptoAlgorithm);
				}
				catch (Exception ex)
				{
					throw new RfcException2(271, RfcException2.t(ex));
				}
				// The mode follows the name: a trailing CFB selects CipherMode.CFB, and every
				// other name gets CBC.
				CryptoUtilities.R(symmetricAlgorithm, (algorithm.EndsWith("CFB") ? CipherMode.CFB : CipherMode.CBC));
				CryptoUtilities.k(symmetricAlgorithm, PaddingMode.None);
				try
				{
					sK deriver = new sK();
					if (digestName != null)
					{
						deriver.f(digestName);
					}
					deriver.W(password);
					// At most the first 8 salt bytes feed the key derivation; a longer salt is cut
					// to 8 here, yet the whole salt still becomes the IV when deriveIv is false.
					if (salt != null && salt.Length > 8)
					{
						deriver.o(CertificateEncoder.P(salt, 0, 8));
					}
					else
					{
						deriver.o(salt);
					}
					// deriver.Q writes the derived bytes into key. Every failure from here to the
					// decryptor, including an IV of the wrong length for the cipher, becomes
					// RfcException2 271 carrying the inner message.
					deriver.Q(iterations, key, null, deriveIv);
					byte[] ivBytes = deriveIv ? iv : salt;
					if (explicitIv != null && explicitIv.Length > 0)
					{
						ivBytes = explicitIv;
					}
					ICryptoTransform cryptoTransform = symmetricAlgorithm.CreateDecryptor(key, ivBytes);
					data = cryptoTransform.TransformFinalBlock(data, 0, data.Length);
				}
				catch (Exception ex2)
				{
					string message2 = "Cannot open certificate store: could not decrypt data (" + RfcException2.t(ex2) + ").";
					throw new RfcException2(271, message2);
				}
			}
			return data;
		}

		/// <summary>
		/// Decrypts the private blob of a PuTTY key file (see PuttyKeyPattern). Only aes256-cbc is
		/// handled, compared in lower case; null or "none" returns data unchanged, and other names
		/// throw RfcException2 271. The 32-byte AES key is the SHA-1 of a 4-byte big-endian counter
		/// 0 plus the passphrase bytes, followed by the first 12 bytes of the SHA-1 with counter 1.
		/// The IV is 16 zero bytes and padding is off, so data must be a multiple of 16 bytes.
		/// </summary>
		public static byte[] DecryptPuttyKey(byte[] data, string passphrase, string encryption)
		{
			if (encryption != null && !CertificateEncoder.qr(encryption, "none"))
			{
				encryption = encryption.ToLower();
				SymmetricAlgorithm symmetricAlgorithm = null;
				if (encryption.Equals("aes256-cbc"))
				{
					try
					{
						symmetricAlgorithm = CryptoUtilities.T("aes");
					}
					catch (Exception ex)
					{
						throw new RfcException2(271, RfcException2.t(ex));
					}
					CryptoUtilities.R(symmetricAlgorithm, CipherMode.CBC);
					CryptoUtilities.k(symmetricAlgorithm, PaddingMode.None);
					try
					{
						byte[] passphraseBytes = CertificateEncoder.vw(passphrase);
						byte[] key = new byte[32];
						byte[] counter = new byte[4];
						Sha1Digest sha1 = new Sha1Digest();
						// TransformBlock also copies the 4 counter bytes into key, its output
						// buffer; the digest copy right after overwrites them, so these calls must
						// stay in this order.
						sha1.TransformBlock(counter, 0, 4, key, 0);
						sha1.TransformFinalBlock(passphraseBytes, 0, passphraseBytes.Length);
						BufferCopier.i(CryptoUtilities.J(sha1), 0, key, 0, 20);
						// Resets the digest so the second round hashes only counter 1 and the
						// passphrase, not a continuation of the first round.
						sha1.Initialize();
						// The counter becomes 00 00 00 01; only 12 of this second digest's 20
						// bytes are needed to reach 32.
						counter[3] = 1;
						sha1.TransformBlock(counter, 0, 4, key, 20);
						sha1.TransformFinalBlock(passphraseBytes, 0, passphraseBytes.Length);
						BufferCopier.i(CryptoUtilities.J(sha1), 0, key, 20, 12);
						ICryptoTransform cryptoTransform = symmetricAlgorithm.CreateDecryptor(key, new byte[16]);
						data = cryptoTransform.TransformFinalBlock(data, 0, data.Length);
					}
					catch (Exception ex2)
					{
						string message = "Cannot open certificate store: could not decrypt data (" + RfcException2.t(ex2) + ").";
						throw new RfcException2(271, message);
					}
				}
				else
				{
					string message2 = "Cannot open certificate store: unknown algorithm identifer \"" + encryption + "\".";
					throw new RfcException2(271, message2);
				}
			}
			return data;
		}

		/// <summary>
		/// Builds a PKCS#8 PrivateKeyInfo for RSA: version 0, algorithm rsaEncryption
		/// (1.2.840.113549.1.1.1), and the encoded RSAPrivateKey from rsaKey.c() as its key octets.
		/// Each component goes through ToPositiveInteger so that a value with its top bit set still
		/// encodes as a positive INTEGER; all eight fields must therefore be non-null and
		/// non-empty.
		/// </summary>
		private static PrivateKeyInfo CreateRsaPrivateKeyInfo(RSAParameters parameters)
		{
			RsaPrivateKey rsaKey = new RsaPrivateKey();
			rsaKey.k.L = 0;
			rsaKey.d.n = CertificateUtil.ToPositiveInteger(parameters.Modulus);
			rsaKey.bau.n = CertificateUtil.ToPositiveInteger(parameters.Exponent);
			rsaKey.A.n = CertificateUtil.ToPositiveInteger(parameters.D);
			rsaKey.R.n = CertificateUtil.ToPositiveInteger(parameters.P);
			rsaKey.v.n = CertificateUtil.ToPositiveInteger(parameters.Q);
			rsaKey.bav.n = CertificateUtil.ToPositiveInteger(parameters.DP);
			rsaKey.baw.n = CertificateUtil.ToPositiveInteger(parameters.DQ);
			rsaKey.t.n = CertificateUtil.ToPositiveInteger(parameters.InverseQ);
			rsaKey.y.asf = false;
			return new PrivateKeyInfo
			{
				P = 
				{
					L = 0
				},
				C = 
				{
					I = 
					{
						G = "1.2.840.113549.1.1.1"
					}
				},
				L = 
				{
					n = rsaKey.c()
				},
				G = 
				{
					asf = true
				}
			};
		}

		/// <summary>
		/// DSA form of the PKCS#8 structure: algorithm 1.2.840.10040.4.1 with the domain parameters
		/// attached and X as the key. The field names do not follow the parameter letters (G goes
		/// to p, P to y, Q to M), and CreateCertificate fills DsaParameterSet the same way, so both
		/// must change together.
		/// </summary>
		private static PrivateKeyInfo CreateDsaPrivateKeyInfo(DSAParameters parameters)
		{
			DsaParameterSet parameterSet = new DsaParameterSet();
			parameterSet.p.n = CertificateUtil.ToPositiveInteger(parameters.G);
			parameterSet.y.n = CertificateUtil.ToPositiveInteger(parameters.P);
			parameterSet.M.n = CertificateUtil.ToPositiveInteger(parameters.Q);
			DsaPublicKey dsaKey = new DsaPublicKey();
			dsaKey.n = CertificateUtil.ToPositiveInteger(parameters.X);
			return new PrivateKeyInfo
			{
				P = 
				{
					L = 0
				},
				C = 
				{
					I = 
					{
						G = "1.2.840.10040.4.1"
					},
					A = parameterSet
				},
				L = 
				{
					n = dsaKey.c()
				},
				G = 
				{
					asf = true
				}
			};
		}

		/// <summary>
		/// Produces a complete PKCS#12 file for a new key pair of keySize bits. The private key
		/// becomes a shrouded key bag (3-key 3DES PBE, 2000 iterations) inside a plain data
		/// ContentInfo. The new certificate and the issuer's chain become cert bags encrypted with
		/// 40-bit RC2 PBE. Both ContentInfos are covered by an HMAC-SHA1 keyed from the password,
		/// and the result is a version 3 PFX.
		/// </summary>
		public static byte[] CreatePkcs12(string subject, int serialNumber, string password, int validDays, Certificate issuer, CertificateInfo certificateInfo, ObjectList extensions, int keySize, string signatureAlgorithm)
		{
			string keyOid = "1.2.840.113549.1.1.1";
			// DSA is chosen when the issuer, or without an issuer certificateInfo, reports
			// X957_DSA, the GetOidDescription name of the DSA OID. An issuer that is not DSA
			// settles on RSA without consulting certificateInfo.
			if (issuer != null && issuer.dI().Equals("X957_DSA"))
			{
				keyOid = "1.2.840.10040.4.1";
			}
			else
			{
				if (certificateInfo != null && certificateInfo.B().Equals("X957_DSA"))
				{
					keyOid = "1.2.840.10040.4.1";
				}
			}
			AsymmetricAlgorithm asymmetricAlgorithm = null;
			object keyParameters = null;
			PrivateKeyInfo privateKeyInfo = null;
			if (keyOid.Equals("1.2.840.113549.1.1.1"))
			{
				asymmetricAlgorithm = new ManagedRsa();
				asymmetricAlgorithm.KeySize = keySize;
				RSAParameters rsaParameters = ((ManagedRsa)asymmetricAlgorithm).ExportParameters(true);
				privateKeyInfo = CertificateUtil.CreateRsaPrivateKeyInfo(rsaParameters);
				keyParameters = rsaParameters;
			}
			else
			{
				if (keyOid.Equals("1.2.840.10040.4.1"))
				{
					asymmetricAlgorithm = new dc();
					asymmetricAlgorithm.KeySize = keySize;
					DSAParameters dsaParameters = ((dc)asymmetricAlgorithm).K(true);
					privateKeyInfo = CertificateUtil.CreateDsaPrivateKeyInfo(dsaParameters);
					keyParameters = dsaParameters;
				}
			}
			PbeParameters pbeParameters = new PbeParameters();
			// 8-byte random salt; pbeParameters records it with 2000 iterations, and the same
			// values go to EncryptWithPassword, so the stored parameters match the encryption.
			byte[] salt = CryptoUtilities.I(8);
			CryptoUtilities.S(salt);
			pbeParameters.f.n = salt;
			pbeParameters.m.L = 2000;
			KeyBag keyBag = new KeyBag();
			keyBag.A.I.G = "1.2.840.113549.1.12.1.3";
			keyBag.A.A = pbeParameters;
			keyBag.n.n = CertificateUtil.EncryptWithPassword(privateKeyInfo.c(), "1.2.840.113549.1.12.1.3", pbeParameters.f.n, pbeParameters.m.L, password);
			SafeBagAttribute localKeyIdAttribute = new SafeBagAttribute();
			localKeyIdAttribute.w.G = "1.2.840.113549.1.9.21";
			mE localKeyId = new mE();
			// localKeyId is CertificateEncoder.vn(16777216). The same attribute object is attached
			// to the key bag and, through AddCertificateBag, to the end-entity cert bag, which is
			// how the file pairs key and certificate.
			localKeyId.n = CertificateEncoder.vn(16777216);
			localKeyIdAttribute.I.o(localKeyId);
			SafeBagAttribute friendlyNameAttribute = new SafeBagAttribute();
			friendlyNameAttribute.w.G = "1.2.840.113549.1.9.20";
			string friendlyName = "";
			Random random = new Random();
			// The friendly name is 18 random decimal digits; Random.Next(0, 9) excludes its upper
			// bound, so each digit is 0 to 8. It is stored as a BMPString (tag 30) in UTF-16BE.
			for (int index = 0; index < 18; index++)
			{
				friendlyName += random.Next(0, 9);
			}
			PublicKeyValue friendlyNameValue = new PublicKeyValue();
			friendlyNameValue.o(30);
			friendlyNameValue.n = CertificateEncoder.qf(friendlyName, "UTF-16BE");
			friendlyNameAttribute.I.o(friendlyNameValue);
			SafeBag keySafeBag = new SafeBag();
			keySafeBag.n.G = "1.2.840.113549.1.12.10.1.2";
			keySafeBag.g.Y = keyBag;
			keySafeBag.a.o(localKeyIdAttribute);
			keySafeBag.a.o(friendlyNameAttribute);
			SafeBagList keyBags = new SafeBagList();
			keyBags.o(keySafeBag);
			PlainSafeContents plainContents = new PlainSafeContents();
			// The key bags are encoded here, before the salt is refilled for the certificate bags.
			// keyBag shares pbeParameters and the salt array, so encoding after the refill would
			// record the second salt next to a key encrypted with the first.
			plainContents.n = keyBags.c();
			ContentInfo keyContentInfo = new ContentInfo();
			keyContentInfo.D.G = "1.2.840.113549.1.7.1";
			keyContentInfo.G.Y = plainContents;
			// The certificate is built and signed from the same parameters that produced
			// privateKeyInfo, so the key bag and the certificate belong together.
			AK certificate = CertificateUtil.CreateCertificate(keyParameters, subject, serialNumber, validDays, issuer, extensions, signatureAlgorithm);
			CertificateData certificateData = new CertificateData();
			certificateData.n = certificate.c();
			SafeBagList certificateBags = new SafeBagList();
			CertificateUtil.AddCertificateBag(certificateBags, localKeyIdAttribute, certificateData);
			// Chain entries get cert bags without localKeyId, so only the new certificate is tied
			// to the key.
			if (issuer != null)
			{
				Certificate[] chain = issuer.c();
				for (int index = 0; index < chain.Length; index++)
				{
					CertificateData chainData = new CertificateData();
					chainData.n = chain[index].e();
					CertificateUtil.AddCertificateBag(certificateBags, null, chainData);
				}
			}
			// A new random salt in the same array and pbeParameters object, used for the 40-bit
			// RC2 encryption of the certificate bags.
			CryptoUtilities.S(salt);
			pbeParameters.f.n = salt;
			EncryptedContent encryptedContent = new EncryptedContent();
			encryptedContent.U.L = 0;
			encryptedContent.bat.o.G = "1.2.840.113549.1.7.1";
			encryptedContent.bat.f.I.G = "1.2.840.113549.1.12.1.6";
			encryptedContent.bat.f.A = pbeParameters;
			encryptedContent.bat.Q.n = CertificateUtil.EncryptWithPassword(certificateBags.c(), "1.2.840.113549.1.12.1.6", pbeParameters.f.n, pbeParameters.m.L, password);
			ContentInfo certificateContentInfo = new ContentInfo();
			certificateContentInfo.D.G = "1.2.840.113549.1.7.6";
			certificateContentInfo.G.Y = encryptedContent;
			SafeContentsList safeContents = new SafeContentsList();
			safeContents.o(keyContentInfo);
			safeContents.o(certificateContentInfo);
			// MAC data uses SHA-1 (1.3.14.3.2.26), a fresh 20-byte salt, and ComputeMac over the
			// encoded SafeContents. The bytes under the MAC must equal the bytes stored in pfx,
			// which is why both come from safeContents.c() after both ContentInfos were added.
			cR macData = new cR();
			macData.P.P.I.G = "1.3.14.3.2.26";
			macData.P.P.A.d(false);
			salt = new byte[20];
			CryptoUtilities.S(salt);
			macData.baj.n = salt;
			macData.P.K.n = CertificateUtil.ComputeMac(safeContents.c(), salt, password);
			macData.n.d(false);
			Pfx pfx = new Pfx();
			// PFX version 3; authSafe is a data ContentInfo holding those same encoded
			// SafeContents.
			pfx.y.L = 3;
			pfx.E.D.G = "1.2.840.113549.1.7.1";
			pfx.E.G.Y = new mE(safeContents.c());
			pfx.bah = macData;
			return pfx.c();
		}

		/// <summary>
		/// Builds and signs an X.509 v3 certificate (version field 2) for keyParameters, which must
		/// be a boxed RSAParameters or DSAParameters. Without an issuer it is self-signed: the
		/// issuer name equals the subject and the subject's own private key signs. With an issuer,
		/// the issuer name comes from issuer.dX() and the issuer's key signs, chosen by du() 1 for
		/// RSA or 2 for DSA. Validity runs from now to now plus validDays in UTC, and DSA keys
		/// always get dsa-with-sha1 (1.2.840.10040.4.3).
		/// </summary>
		public static AK CreateCertificate(object keyParameters, string subject, int serialNumber, int validDays, Certificate issuer, ObjectList extensions, string signatureAlgorithm)
		{
			string keyOid = "1.2.840.113549.1.1.1";
			string signatureOid = CertificateUtil.GetSignatureOid(signatureAlgorithm);
			if (keyParameters is DSAParameters)
			{
				keyOid = "1.2.840.10040.4.1";
				signatureOid = "1.2.840.10040.4.3";
			}
			X509VersionKind version = new X509VersionKind();
			version.L = 2;
			AK certificate = new AK();
			certificate.Q.f.Y = version;
			certificate.Q.x.n = new BigIntegerBytes(1, CertificateEncoder.vn(serialNumber)).d();
			if (issuer == null)
			{
				certificate.Q.I.g = CertificateUtil.ParseSubject(subject);
			}
			else
			{
				certificate.Q.I.g = CertificateUtil.ParseSubject(issuer.dX());
			}
			certificate.Q.T.Y.m = CertificateUtil.FormatAsn1Time(DateTime.UtcNow);
			certificate.Q.T.T.m = CertificateUtil.FormatAsn1Time(DateTime.UtcNow.AddDays((double)validDays));
			certificate.Q.w.g = CertificateUtil.ParseSubject(subject);
			byte[] encoded = null;
			if (keyOid.Equals("1.2.840.113549.1.1.1"))
			{
				RSAParameters rsaParameters = (RSAParameters)keyParameters;
				RsaPublicKeyData rsaPublicKey = new RsaPublicKeyData();
				rsaPublicKey.d.n = CertificateUtil.ToPositiveInteger(rsaParameters.Exponent);
				rsaPublicKey.G.n = CertificateUtil.ToPositiveInteger(rsaParameters.Modulus);
				encoded = rsaPublicKey.c();
				// The subjectPublicKey BIT STRING starts with an unused-bits count, so a zero byte
				// is put in front of the encoded key; the signature gets the same prefix at the
				// end.
				byte[] publicKeyBits = new byte[encoded.Length + 1];
				ArrayHelper.G(encoded, 0, publicKeyBits, 1, encoded.Length);
				certificate.Q.bam.m.I.G = "1.2.840.113549.1.1.1";
				certificate.Q.bam.n.n = publicKeyBits;
				certificate.Q.bam.h = rsaPublicKey;
				certificate.Q.A.I.G = signatureOid;
			}
			else
			{
				if (keyOid.Equals("1.2.840.10040.4.1"))
				{
					DSAParameters dsaParameters = (DSAParameters)keyParameters;
					DsaParameterSet parameterSet = new DsaParameterSet();
					parameterSet.p.n = CertificateUtil.ToPositiveInteger(dsaParameters.G);
					parameterSet.y.n = CertificateUtil.ToPositiveInteger(dsaParameters.P);
					parameterSet.M.n = CertificateUtil.ToPositiveInteger(dsaParameters.Q);
					DsaPublicKeyData dsaPublicKey = new DsaPublicKeyData();
					dsaPublicKey.n = CertificateUtil.ToPositiveInteger(dsaParameters.Y);
					encoded = dsaPublicKey.c();
					byte[] dsaPublicKeyBits = new byte[encoded.Length + 1];
					ArrayHelper.G(encoded, 0, dsaPublicKeyBits, 1, encoded.Length);
					certificate.Q.bam.m.I.G = "1.2.840.10040.4.1";
					certificate.Q.bam.n.n = dsaPublicKeyBits;
					certificate.Q.bam.h = dsaPublicKey;
					certificate.Q.bam.m.A = parameterSet;
					certificate.Q.A.I.G = signatureOid;
				}
			}
			// Extensions are copied in list order as OID, critical flag and value; a critical
			// extension gets the single byte 0xFF, the DER encoding of TRUE.
			if (extensions != null && extensions.Y() > 0)
			{
				certificate.Q.bao.asf = true;
				Asn1Sequence extensionSequence = new Asn1Sequence();
				for (int index = 0; index < extensions.Y(); index++)
				{
					CertificateExtension extension = (CertificateExtension)extensions.d(index);
					string extensionOid = extension.f();
					Asn1Attribute attribute = new Asn1Attribute();
					attribute.i.G = extensionOid;
					attribute.g.n = extension.g();
					if (extension.B())
					{
						attribute.s.asf = true;
						attribute.s.n = new byte[]
						{
							byte.MaxValue
						};
					}
					else
					{
						attribute.s.asf = false;
					}
					extensionSequence.o(attribute);
				}
				certificate.Q.bao.n = extensionSequence.c();
			}
			// The signature covers certificate.Q.c(), the encoded to-be-signed part, so every
			// field of Q must be set before this point.
			if (issuer != null)
			{
				if (issuer.du() == 1)
				{
					certificate.v.I.G = signatureOid;
					RSAParameters issuerRsaParameters = (RSAParameters)CertificateUtil.ExtractKeyParameters(issuer);
					ManagedRsa issuerRsa = new ManagedRsa();
					issuerRsa.ImportParameters(issuerRsaParameters);
					// RSA signing hashes with the digest that matches signatureOid;
					// CreateHashAlgorithm throws for any OID it does not list.
					encoded = issuerRsa.SignMessage(certificate.Q.c(), CertificateUtil.CreateHashAlgorithm(signatureOid));
				}
				else
				{
					if (issuer.du() == 2)
					{
						certificate.v.I.G = signatureOid;
						DSAParameters issuerDsaParameters = (DSAParameters)CertificateUtil.ExtractDsaParameters(issuer);
						dc issuerDsa = new dc();
						issuerDsa.Q(issuerDsaParameters);
						byte[] issuerSignature = issuerDsa.D(certificate.Q.c());
						Fp issuerDsaSignature = new Fp();
						// The DSA signature is split in two halves, r first and s second.
						issuerDsaSignature.d.n = CertificateEncoder.P(issuerSignature, 0, issuerSignature.Length / 2);
						issuerDsaSignature.k.n = CertificateEncoder.P(issuerSignature, issuerSignature.Length / 2, issuerSignature.Length / 2);
						encoded = issuerDsaSignature.c();
					}
				}
			}
			else
			{
				if (keyOid.Equals("1.2.840.113549.1.1.1"))
				{
					certificate.v.I.G = signatureOid;
					ManagedRsa rsa = new ManagedRsa();
					rsa.ImportParameters((RSAParameters)keyParameters);
					encoded = rsa.SignMessage(certificate.Q.c(), CertificateUtil.CreateHashAlgorithm(signatureOid));
				}
				else
				{
					if (keyOid.Equals("1.2.840.10040.4.1"))
					{
						certificate.v.I.G = signatureOid;
						dc dsa = new dc();
						dsa.Q((DSAParameters)keyParameters);
						byte[] signature = dsa.D(certificate.Q.c());
						// Same split into two equal halves as for a DSA issuer, giving the two
						// values stored in the signature structure.
						Fp dsaSignature = new Fp();
						dsaSignature.d.n = CertificateEncoder.P(signature, 0, signature.Length / 2);
						dsaSignature.k.n = CertificateEncoder.P(signature, signature.Length / 2, signature.Length / 2);
						encoded = dsaSignature.c();
					}
				}
			}
			// Every signing path ends here with encoded holding the signature; a zero unused-bits
			// byte in front forms the signatureValue BIT STRING.
			byte[] signatureBits = new byte[encoded.Length + 1];
			ArrayHelper.G(encoded, 0, signatureBits, 1, encoded.Length);
			certificate.T.n = signatureBits;
			AK result = certificate;
			return result;
		}

		/// <summary>
		/// Parses certificateData and checks its signature against the public key of a Certificate
		/// built from issuerData.
		/// </summary>
		public static bool VerifyCertificateSignature(byte[] certificateData, byte[] issuerData)
		{
			CertificateParser parser = new CertificateParser();
			parser.a(certificateData);
			bool result = CertificateUtil.VerifySignature(parser.V, new Certificate(issuerData));
			return result;
		}

		/// <summary>
		/// Verifies a parsed certificate with the issuer's public key: RSA when du() is 1, using
		/// the hash named by the certificate's own signature OID, and DSA when du() is 2. Any other
		/// key type returns false instead of throwing. The signed bytes are re-encoded from
		/// certificate.Q, so verification relies on that encoding reproducing the original
		/// to-be-signed bytes.
		/// </summary>
		public static bool VerifySignature(AK certificate, Certificate issuer)
		{
			if (issuer.du() == 1)
			{
				RSAParameters rsaParameters = (RSAParameters)CertificateUtil.ExtractKeyParameters(issuer);
				ManagedRsa rsa = new ManagedRsa();
				rsa.ImportParameters(rsaParameters);
				// The signature BIT STRING is read from offset 1 to skip the unused-bits byte.
				byte[] signature = CertificateEncoder.P(certificate.T.n, 1, certificate.T.n.Length - 1);
				return rsa.VerifyMessage(certificate.Q.c(), CertificateUtil.CreateHashAlgorithm(certificate.v.I.G), signature);
			}
			if (issuer.du() == 2)
			{
				DSAParameters dsaParameters = (DSAParameters)CertificateUtil.ExtractDsaParameters(issuer);
				dc dsa = new dc();
				dsa.Q(dsaParameters);
				Fp dsaSignature = new Fp();
				// The signature is read from offset 1, past the unused-bits byte, and the two
				// values d.n and k.n are joined back to back, the reverse of the split done when
				// signing.
				dsaSignature.G(certificate.T.n, 1);
				byte[] signature = new byte[dsaSignature.d.n.Length + dsaSignature.k.n.Length];
				ArrayHelper.G(dsaSignature.d.n, 0, signature, 0, dsaSignature.d.n.Length);
				ArrayHelper.G(dsaSignature.k.n, 0, signature, dsaSignature.d.n.Length, dsaSignature.k.n.Length);
				return dsa.D(certificate.Q.c(), signature);
			}
			return false;
		}

		/// <summary>
		/// Maps a signature OID to its digest: MD2, MD5, SHA-1 (also the OIW form 1.3.14.3.2.29),
		/// SHA-256, SHA-384, SHA-512 and SHA-224. Anything else, including the DSA signature OID,
		/// throws CryptographicException, and only the RSA paths call it.
		/// </summary>
		private static HashAlgorithm CreateHashAlgorithm(string oid)
		{
			if (oid.Equals("1.2.840.113549.1.1.2"))
			{
				return new Md2Digest();
			}
			if (oid.Equals("1.2.840.113549.1.1.4"))
			{
				return new Md5Digest();
			}
			if (oid.Equals("1.2.840.113549.1.1.5") || oid.Equals("1.3.14.3.2.29"))
			{
				return new Sha1Digest();
			}
			if (oid.Equals("1.2.840.113549.1.1.11"))
			{
				return new Sha256Digest();
			}
			if (oid.Equals("1.2.840.113549.1.1.12"))
			{
				return new Sha384Digest();
			}
			if (oid.Equals("1.2.840.113549.1.1.13"))
			{
				return new Sha512Digest();
			}
			if (oid.Equals("1.2.840.113549.1.1.14"))
			{
				return new Sha224Digest();
			}
			throw new CryptographicException("Unsupported hash.");
		}

		/// <summary>
		/// Turns a free-form algorithm name into an RSA signature OID by case-insensitive substring
		/// search; the first hit wins, in the order MD2, MD5, SHA1, SHA256, SHA384, SHA512, SHA224.
		/// Example: "sha256WithRSAEncryption" upper-cases to SHA256WITHRSAENCRYPTION and maps to
		/// 1.2.840.113549.1.1.11. Null or empty gives 1.2.840.113549.1.1.5, and an unmatched name
		/// is returned unchanged, so a dotted OID can be passed directly.
		/// </summary>
		public static string GetSignatureOid(string algorithm)
		{
			if (algorithm == null || algorithm.Length <= 0)
			{
				return "1.2.840.113549.1.1.5";
			}
			string upper = algorithm.ToUpper();
			if (upper.IndexOf("MD2") >= 0)
			{
				return "1.2.840.113549.1.1.2";
			}
			if (upper.IndexOf("MD5") >= 0)
			{
				return "1.2.840.113549.1.1.4";
			}
			if (upper.IndexOf("SHA1") >= 0 || upper.IndexOf("SHA-1") >= 0)
			{
				return "1.2.840.113549.1.1.5";
			}
			if (upper.IndexOf("SHA256") >= 0 || upper.IndexOf("SHA-256") >= 0)
			{
				return "1.2.840.113549.1.1.11";
			}
			if (upper.IndexOf("SHA384") >= 0 || upper.IndexOf("SHA-384") >= 0)
			{
				return "1.2.840.113549.1.1.12";
			}
			if (upper.IndexOf("SHA512") >= 0 || upper.IndexOf("SHA-512") >= 0)
			{
				return "1.2.840.113549.1.1.13";
			}
			if (upper.IndexOf("SHA224") >= 0 || upper.IndexOf("SHA-224") >= 0)
			{
				return "1.2.840.113549.1.1.14";
			}
			return algorithm;
		}

		/// <summary>
		/// Runs data through the cipher routine picked by a PKCS#12 password-based OID, with key
		/// and IV from a SHA-1 derivation over password, salt and iterations. The last OID arc sets
		/// the key size: 1, 4 and 5 give 128 bits, 2 and 6 give 40, and 3 gives 192. An unknown OID
		/// keeps 40 bits and returns an empty array. Any exception is reported as RfcException2 271
		/// with a wrong-password message.
		/// </summary>
		private static byte[] EncryptWithPassword(byte[] data, string algorithmOid, byte[] salt, int iterations, string password)
		{
			int keyBits = 40;
			if (algorithmOid.Equals("1.2.840.113549.1.12.1.1"))
			{
				keyBits = 128;
			}
			else
			{
				if (algorithmOid.Equals("1.2.840.113549.1.12.1.2"))
				{
					keyBits = 40;
				}
				else
				{
					if (algorithmOid.Equals("1.2.840.113549.1.12.1.3"))
					{
						keyBits = 192;
					}
					else
					{
						if (algorithmOid.Equals("1.2.840.113549.1.12.1.4"))
						{
							keyBits = 128;
						}
						else
						{
							if (algorithmOid.Equals("1.2.840.113549.1.12.1.5"))
							{
								keyBits = 128;
							}
							else
							{
								if (algorithmOid.Equals("1.2.840.113549.1.12.1.6"))
								{
									keyBits = 40;
								}
							}
						}
					}
				}
			}
			Pkcs12KeyDerivation derivation = new Pkcs12KeyDerivation();
			derivation.J(salt);
			derivation.d("SHA1");
			derivation.w(password);
			byte[] result;
			try
			{
				// The key length is keyBits/8, e.g. 192/8 = 24 bytes for arc 3; iv is always 8
				// bytes, and the route for arcs 1 and 2 does not use it.
				byte[] key = derivation.I(iterations, keyBits / 8);
				byte[] iv = derivation.w(iterations, 8);
				if (algorithmOid.Equals("1.2.840.113549.1.12.1.1") || algorithmOid.Equals("1.2.840.113549.1.12.1.2"))
				{
					result = DesDecryptor.H(data, key);
				}
				else
				{
					if (algorithmOid.Equals("1.2.840.113549.1.12.1.3") || algorithmOid.Equals("1.2.840.113549.1.12.1.4"))
					{
						result = cj.d(data, key, iv);
					}
					else
					{
						if (algorithmOid.Equals("1.2.840.113549.1.12.1.5") || algorithmOid.Equals("1.2.840.113549.1.12.1.6"))
						{
							result = cL.c(data, key, iv, keyBits);
						}
						else
						{
							result = EmptyBuffers.L;
						}
					}
				}
			}
			catch (Exception)
			{
				throw new RfcException2(271, "Cannot open certificate store: The specified password is not correct.");
			}
			return result;
		}

		/// <summary>
		/// Makes a big-endian magnitude encode as a positive DER INTEGER: when the first byte is
		/// 128 or more, a zero byte is put in front, so {0x80, 0x01} becomes {0x00, 0x80, 0x01}.
		/// value must be non-null and non-empty.
		/// </summary>
		private static byte[] ToPositiveInteger(byte[] value)
		{
			if (value[0] >= 128)
			{
				byte[] extended = new byte[value.Length + 1];
				ArrayHelper.G(value, 0, extended, 1, value.Length);
				return extended;
			}
			return value;
		}

		/// <summary>
		/// Wraps one certificate as an x509Certificate CertBag (1.2.840.113549.1.9.22.1) inside a
		/// certBag SafeBag (1.2.840.113549.1.12.10.1.3) and appends it. attribute is attached only
		/// when non-null, which CreatePkcs12 uses to mark the certificate that goes with the key.
		/// </summary>
		private static void AddCertificateBag(SafeBagList bags, SafeBagAttribute attribute, CertificateData certificateData)
		{
			CertBag certBag = new CertBag();
			certBag.T.G = "1.2.840.113549.1.9.22.1";
			certBag.I.Y = certificateData;
			SafeBag safeBag = new SafeBag();
			safeBag.n.G = "1.2.840.113549.1.12.10.1.3";
			safeBag.g.Y = certBag;
			if (attribute != null)
			{
				safeBag.a.o(attribute);
			}
			bags.o(safeBag);
		}

		/// <summary>
		/// PKCS#12 MAC: the 20-byte result of a SHA-1 derivation over password and salt keys dj,
		/// and its ComputeHash over data is the MAC stored in the file. Any failure becomes
		/// RfcException2 222.
		/// </summary>
		private static byte[] ComputeMac(byte[] data, byte[] salt, string password)
		{
			Pkcs12KeyDerivation derivation = new Pkcs12KeyDerivation();
			derivation.J(salt);
			derivation.d("SHA1");
			derivation.w(password);
			try
			{
				byte[] macKey = derivation.u(1, 20);
				dj hmac = new dj(macKey);
				return hmac.ComputeHash(data);
			}
			catch (Exception)
			{
				throw new RfcException2(222, "The specified password is not correct.");
			}
		}

		/// <summary>
		/// Tells whether field occurs in subject. A plain substring hit returns at once. Otherwise
		/// field is rewritten and searched again: blanks at the start of each comma-separated part
		/// are dropped, and quote characters toggle inQuotes so that commas inside quotes count as
		/// text. Each comma outside quotes resets position and goes to normalized.u as ", ". Both
		/// searches are case-sensitive.
		/// </summary>
		public static bool ContainsSubjectField(string field, string subject)
		{
			if (subject.IndexOf(field) >= 0)
			{
				return true;
			}
			TextBuilder normalized = new TextBuilder();
			int position = 0;
			bool inQuotes = false;
			for (int index = 0; index < field.Length; index++)
			{
				char c = field[index];
				if (position == 0 && c == ' ')
				{
					continue;
				}
				if (!inQuotes && c == ',')
				{
					position = 0;
					normalized.u(0, ", ");
				}
				else
				{
					if (c == '"')
					{
						inQuotes = !inQuotes;
					}
					normalized.M(position++, new char[]
					{
						c
					});
				}
			}
			return subject.IndexOf(normalized.H()) >= 0;
		}

		/// <summary>
		/// Maps a dotted OID to a symbolic name; for example, 1.2.840.10040.4.1 gives X957_DSA, the
		/// string CreatePkcs12 compares key algorithms against. Matching is exact, so a prefix such
		/// as 1.2.840.113549.1.1 needs its own entry, and an OID not in the list comes back
		/// unchanged.
		/// </summary>
		public static string GetOidDescription(string oid)
		{
			if (oid.Equals("1.2.840.113549"))
			{
				return "RSA";
			}
			if (oid.Equals("1.2.840.113549.1"))
			{
				return "PKCS";
			}
			if (oid.Equals("1.2.840.113549.2"))
			{
				return "RSA_HASH";
			}
			if (oid.Equals("1.2.840.113549.3"))
			{
				return "RSA_ENCRYPT";
			}
			if (oid.Equals("1.2.840.113549.1.1"))
			{
				return "PKCS_1";
			}
			if (oid.Equals("1.2.840.113549.1.2"))
			{
				return "PKCS_2";
			}
			if (oid.Equals("1.2.840.113549.1.3"))
			{
				return "PKCS_3";
			}
			if (oid.Equals("1.2.840.113549.1.4"))
			{
				return "PKCS_4";
			}
			if (oid.Equals("1.2.840.113549.1.5"))
			{
				return "PKCS_5";
			}
			if (oid.Equals("1.2.840.113549.1.6"))
			{
				return "PKCS_6";
			}
			if (oid.Equals("1.2.840.113549.1.7"))
			{
				return "PKCS_7";
			}
			if (oid.Equals("1.2.840.113549.1.8"))
			{
				return "PKCS_8";
			}
			if (oid.Equals("1.2.840.113549.1.9"))
			{
				return "PKCS_9";
			}
			if (oid.Equals("1.2.840.113549.1.10"))
			{
				return "PKCS_10";
			}
			if (oid.Equals("1.2.840.113549.1.12"))
			{
				return "PKCS_12";
			}
			if (oid.Equals("1.2.840.113549.2.2"))
			{
				return "RSA_MD2";
			}
			if (oid.Equals("1.2.840.113549.2.4"))
			{
				return "RSA_MD4";
			}
			if (oid.Equals("1.2.840.113549.2.5"))
			{
				return "RSA_MD5";
			}
			if (oid.Equals("1.2.840.113549.1.1.1"))
			{
				return "RSA_RSA";
			}
			if (oid.Equals("1.2.840.113549.1.1.2"))
			{
				return "RSA_MD2RSA";
			}
			if (oid.Equals("1.2.840.113549.1.1.3"))
			{
				return "RSA_MD4RSA";
			}
			if (oid.Equals("1.2.840.113549.1.1.4"))
			{
				return "RSA_MD5RSA";
			}
			if (oid.Equals("1.2.840.113549.1.1.5"))
			{
				return "RSA_SHA1RSA";
			}
			if (oid.Equals("1.2.840.113549.1.1.6"))
			{
				return "RSA_SETOAEP_RSA";
			}
			if (oid.Equals("1.2.840.113549.1.1.11"))
			{
				return "RSA_SHA256RSA";
			}
			if (oid.Equals("1.2.840.113549.1.1.12"))
			{
				return "RSA_SHA384RSA";
			}
			if (oid.Equals("1.2.840.113549.1.1.13"))
			{
				return "RSA_SHA512RSA";
			}
			if (oid.Equals("1.2.840.113549.1.1.14"))
			{
				return "RSA_SHA224RSA";
			}
			if (oid.Equals("1.2.840.113549.1.3.1"))
			{
				return "RSA_DH";
			}
			if (oid.Equals("1.2.840.113549.1.7.1"))
			{
				return "RSA_data";
			}
			if (oid.Equals("1.2.840.113549.1.7.2"))
			{
				return "RSA_signedData";
			}
			if (oid.Equals("1.2.840.113549.1.7.3"))
			{
				return "RSA_envelopedData";
			}
			if (oid.Equals("1.2.840.113549.1.7.4"))
			{
				return "RSA_signEnvData";
			}
			if (oid.Equals("1.2.840.113549.1.7.5"))
			{
				return "RSA_digestedData";
			}
			if (oid.Equals("1.2.840.113549.1.7.6"))
			{
				return "RSA_encryptedData";
			}
			if (oid.Equals("1.2.840.113549.1.9.1"))
			{
				return "RSA_emailAddr";
			}
			if (oid.Equals("1.2.840.113549.1.9.2"))
			{
				return "RSA_unstructName";
			}
			if (oid.Equals("1.2.840.113549.1.9.3"))
			{
				return "RSA_contentType";
			}
			if (oid.Equals("1.2.840.113549.1.9.4"))
			{
				return "RSA_messageDigest";
			}
			if (oid.Equals("1.2.840.113549.1.9.5"))
			{
				return "RSA_signingTime";
			}
			if (oid.Equals("1.2.840.113549.1.9.6"))
			{
				return "RSA_counterSign";
			}
			if (oid.Equals("1.2.840.113549.1.9.7"))
			{
				return "RSA_challengePwd";
			}
			if (oid.Equals("1.2.840.113549.1.9.8"))
			{
				return "RSA_unstructAddr";
			}
			if (oid.Equals("1.2.840.113549.1.9.9"))
			{
				return "RSA_extCertAttrs";
			}
			if (oid.Equals("1.2.840.113549.1.9.15"))
			{
				return "RSA_SMIMECapabilities";
			}
			if (oid.Equals("1.2.840.113549.1.9.15.1"))
			{
				return "RSA_preferSignedData";
			}
			if (oid.Equals("1.2.840.113549.3.2"))
			{
				return "RSA_RC2CBC";
			}
			if (oid.Equals("1.2.840.113549.3.4"))
			{
				return "RSA_RC4";
			}
			if (oid.Equals("1.2.840.113549.3.7"))
			{
				return "RSA_DES_EDE3_CBC";
			}
			if (oid.Equals("1.2.840.113549.3.9"))
			{
				return "RSA_RC5_CBCPad";
			}
			if (oid.Equals("1.2.840.10046"))
			{
				return "ANSI_x942";
			}
			if (oid.Equals("1.2.840.10046.2.1"))
			{
				return "ANSI_x942_DH";
			}
			if (oid.Equals("1.2.840.10040"))
			{
				return "X957";
			}
			if (oid.Equals("1.2.840.10040.4.1"))
			{
				return "X957_DSA";
			}
			if (oid.Equals("1.2.840.10040.4.3"))
			{
				return "DATA_STRUCTURE";
			}
			if (oid.Equals("2.5"))
			{
				return "DS";
			}
			if (oid.Equals("2.5.8"))
			{
				return "DSALG";
			}
			if (oid.Equals("2.5.8.1"))
			{
				return "DSALG_CRPT";
			}
			if (oid.Equals("2.5.8.2"))
			{
				return "DSALG_HASH";
			}
			if (oid.Equals("2.5.8.3"))
			{
				return "DSALG_SIGN";
			}
			if (oid.Equals("2.5.8.1.1"))
			{
				return "DSALG_RSA";
			}
			if (oid.Equals("1.3.14"))
			{
				return "OIW";
			}
			if (oid.Equals("1.3.14.3.2"))
			{
				return "OIWSEC";
			}
			if (oid.Equals("1.3.14.3.2.2"))
			{
				return "OIWSEC_md4RSA";
			}
			if (oid.Equals("1.3.14.3.2.3"))
			{
				return "OIWSEC_md5RSA";
			}
			if (oid.Equals("1.3.14.3.2.4"))
			{
				return "OIWSEC_md4RSA2";
			}
			if (oid.Equals("1.3.14.3.2.6"))
			{
				return "OIWSEC_desECB";
			}
			if (oid.Equals("1.3.14.3.2.7"))
			{
				return "OIWSEC_desCBC";
			}
			if (oid.Equals("1.3.14.3.2.8"))
			{
				return "OIWSEC_desOFB";
			}
			if (oid.Equals("1.3.14.3.2.9"))
			{
				return "OIWSEC_desCFB";
			}
			if (oid.Equals("1.3.14.3.2.10"))
			{
				return "OIWSEC_desMAC";
			}
			if (oid.Equals("1.3.14.3.2.11"))
			{
				return "OIWSEC_rsaSign";
			}
			if (oid.Equals("1.3.14.3.2.12"))
			{
				return "OIWSEC_dsa";
			}
			if (oid.Equals("1.3.14.3.2.13"))
			{
				return "OIWSEC_shaDSA";
			}
			if (oid.Equals("1.3.14.3.2.14"))
			{
				return "OIWSEC_mdc2RSA";
			}
			if (oid.Equals("1.3.14.3.2.15"))
			{
				return "OIWSEC_shaRSA";
			}
			if (oid.Equals("1.3.14.3.2.16"))
			{
				return "OIWSEC_dhCommMod";
			}
			if (oid.Equals("1.3.14.3.2.17"))
			{
				return "OIWSEC_desEDE";
			}
			if (oid.Equals("1.3.14.3.2.18"))
			{
				return "OIWSEC_sha";
			}
			if (oid.Equals("1.3.14.3.2.19"))
			{
				return "OIWSEC_mdc2";
			}
			if (oid.Equals("1.3.14.3.2.20"))
			{
				return "OIWSEC_dsaComm";
			}
			if (oid.Equals("1.3.14.3.2.21"))
			{
				return "OIWSEC_dsaCommSHA";
			}
			if (oid.Equals("1.3.14.3.2.22"))
			{
				return "OIWSEC_rsaXchg";
			}
			if (oid.Equals("1.3.14.3.2.23"))
			{
				return "OIWSEC_keyHashSeal";
			}
			if (oid.Equals("1.3.14.3.2.24"))
			{
				return "OIWSEC_md2RSASign";
			}
			if (oid.Equals("1.3.14.3.2.25"))
			{
				return "OIWSEC_md5RSASign";
			}
			if (oid.Equals("1.3.14.3.2.26"))
			{
				return "OIWSEC_sha1";
			}
			if (oid.Equals("1.3.14.3.2.27"))
			{
				return "OIWSEC_dsaSHA1";
			}
			if (oid.Equals("1.3.14.3.2.28"))
			{
				return "OIWSEC_dsaCommSHA1";
			}
			if (oid.Equals("1.3.14.3.2.29"))
			{
				return "OIWSEC_sha1RSASign";
			}
			if (oid.Equals("1.3.14.7.2"))
			{
				return "OIWDIR";
			}
			if (oid.Equals("1.3.14.7.2.1"))
			{
				return "OIWDIR_CRPT";
			}
			if (oid.Equals("1.3.14.7.2.2"))
			{
				return "OIWDIR_HASH";
			}
			if (oid.Equals("1.3.14.7.2.3"))
			{
				return "OIWDIR_SIGN";
			}
			if (oid.Equals("1.3.14.7.2.2.1"))
			{
				return "OIWDIR_md2";
			}
			if (oid.Equals("1.3.14.7.2.3.1"))
			{
				return "OIWDIR_md2RSA";
			}
			if (oid.Equals("2.16.840.1.101.2.1"))
			{
				return "INFOSEC";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.1"))
			{
				return "INFOSEC_sdnsSignature";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.2"))
			{
				return "INFOSEC_mosaicSignature";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.3"))
			{
				return "INFOSEC_sdnsConfidentiality";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.4"))
			{
				return "INFOSEC_mosaicConfidentiality";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.5"))
			{
				return "INFOSEC_sdnsIntegrity";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.6"))
			{
				return "INFOSEC_mosaicIntegrity";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.7"))
			{
				return "INFOSEC_sdnsTokenProtection";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.8"))
			{
				return "INFOSEC_mosaicTokenProtection";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.9"))
			{
				return "INFOSEC_sdnsKeyManagement";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.10"))
			{
				return "INFOSEC_mosaicKeyManagement";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.11"))
			{
				return "INFOSEC_sdnsKMandSig";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.12"))
			{
				return "INFOSEC_mosaicKMandSig";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.13"))
			{
				return "INFOSEC_SuiteASignature";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.14"))
			{
				return "INFOSEC_SuiteAConfidentiality";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.15"))
			{
				return "INFOSEC_SuiteAIntegrity";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.16"))
			{
				return "INFOSEC_SuiteATokenProtection";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.17"))
			{
				return "INFOSEC_SuiteAKeyManagement";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.18"))
			{
				return "INFOSEC_SuiteAKMandSig";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.19"))
			{
				return "INFOSEC_mosaicUpdatedSig";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.20"))
			{
				return "INFOSEC_mosaicKMandUpdSig";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.21"))
			{
				return "INFOSEC_mosaicUpdatedInteg";
			}
			return oid;
		}

		/// <summary>
		/// Parses a comma-separated "type:value" list into name entries. The type before the first
		/// colon is lower-cased and matched by prefix: email 1, dns 2, uri 6, ip 7, rid 8, the
		/// GeneralName choice numbers; "DNS:host" gives tag 2 with p = host. The list is split on
		/// every comma first, so a value cannot contain one. An entry with nothing before its
		/// colon, and dirname, othername or any other type, throws RfcException2.
		/// </summary>
		public static FH ParseSubjectAltNames(string names)
		{
			FH altNames = new FH();
			string[] entries = CertificateEncoder.N(names, ",");
			for (int index = 0; index < entries.Length; index++)
			{
				string entry = entries[index];
				int separator = entry.IndexOf(':');
				if (separator <= 0 || separator >= entry.Length)
				{
					throw new RfcException2("Bad format in SubjectAltNames");
				}
				string type = CertificateEncoder.k(entry, 0, separator).ToLower();
				string value = CertificateEncoder.qq(entry, separator + 1);
				int tag = 0;
				Fm generalName = new Fm();
				generalName.p = value;
				Fm entryName = generalName;
				if (type.StartsWith("email"))
				{
					tag = 1;
				}
				else
				{
					if (type.StartsWith("uri"))
					{
						tag = 6;
					}
					else
					{
						if (type.StartsWith("dns"))
						{
							tag = 2;
						}
						else
						{
							if (type.StartsWith("rid"))
							{
								tag = 8;
							}
							else
							{
								if (type.StartsWith("ip"))
								{
									tag = 7;
								}
								else
								{
									if (type.StartsWith("dirname"))
									{
										throw new RfcException2(type + " not supported.");
									}
									if (type.StartsWith("othername"))
									{
										throw new RfcException2(type + " not supported.");
									}
									throw new RfcException2(type + " not supported.");
								}
							}
						}
					}
				}
				// OR-ing 128 sets the context-specific class bit, so tag 2 becomes 0x82.
				entryName.o(tag | 128);
				altNames.o(entryName);
			}
			return altNames;
		}

		/// <summary>
		/// Reverse of ParseSubjectAltNames for encoded bytes: each entry whose p is not null adds a
		/// prefix chosen by x, then p, with entries joined by commas and no spaces. Tag 4 prints as
		/// dirname although ParseSubjectAltNames rejects that type, and any tag without a case
		/// throws.
		/// </summary>
		public static string FormatSubjectAltNames(byte[] data)
		{
			FH altNames = new FH();
			altNames.a(data);
			string result = "";
			for (int index = 0; index < altNames.x(); index++)
			{
				Fm name = (Fm)altNames.R(index);
				if (name.p != null)
				{
					if (result.Length > 0)
					{
						result += ",";
					}
					switch (name.x)
					{
					case 1:
						result += "email:";
						break;
					case 2:
						result += "dns:";
						break;
					case 4:
						result += "dirname:";
						break;
					case 6:
						result += "uri:";
						break;
					case 7:
						result += "ip:";
						break;
					case 8:
						result += "rid:";
						break;
					default:
						throw new RfcException2("SubjectAltName type is not supported.");
					}
					result += name.p;
				}
			}
			return result;
		}

		/// <summary>
		/// Bit masks paired by index with KeyUsageNames, highest bit first.
		/// </summary>
		public static int[] KeyUsageBits;

		public static string[] KeyUsageNames;

		/// <summary>
		/// Pattern text behind PemRegex; changing its group layout moves the group 9 that
		/// NormalizeKeyBytes reads.
		/// </summary>
		public static string PemPattern;

		public static string HeaderPattern;

		public static string OpenSshPattern;

		public static string PuttyKeyPattern;

		/// <summary>
		/// Compiled from PemPattern in the static constructor; NormalizeKeyBytes matches against
		/// it.
		/// </summary>
		public static CompiledPattern PemRegex;

		public static CompiledPattern HeaderRegex;

		public static CompiledPattern OpenSshRegex;

		public static CompiledPattern PuttyKeyRegex;

		/// <summary>
		/// OID-to-short-name table, filled once in the static constructor and read by LookupOidName
		/// and FindOidByName.
		/// </summary>
		protected internal static Hashtable OidNames;

		public static int Counter;
	}
}
