using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Globalization;

namespace ConnectionProperties
{
	/// <remarks>
	/// A class provides utility functions for certificate store operations.
	/// </remarks>
	internal sealed partial class CertificateChainValidator2
	{
		public static int[] KeyUsageBits = { (int) 128, (int) 64, (int) 32, (int) 16, (int) 8, (int) 4, (int) 2, (int) 1 };

		public static string[] AlgorithmNames = new string[] { "Digital Signatures", "Key Authentication", "Key Encryption", "Data Encryption", "Key Agreement", "Certificate Signing", "Key Signing", "Encryption Only" };

		public static string DecodeErrorMessage = "Error decoding key: The specified password is not correct.";

		public static string CipherUnavailableMessage = "Cannot open certificate store: PPK version 3 is not supported in FIPS compliance mode.";

		public static string KdfUnavailableMessage = "Cannot open certificate store: PPK version 3 is not supported with platform crypto API.";

		protected internal static Hashtable OidNames = new Hashtable();

		public static int ReservedCounter = 0;

		private static object CipherLock = new object();

		/// <summary>
		/// Maps OIDs to the short names used when formatting and parsing DNs. FindOidForName
		/// searches this table in reverse.
		/// </summary>
		static CertificateChainValidator2()
		{
			SystemUtil.SyncSet(OidNames, "1.2.840.113549.1.9.1", "E");
			SystemUtil.SyncSet(OidNames, "2.5.4.3", "CN");
			SystemUtil.SyncSet(OidNames, "2.5.4.6", "C");
			SystemUtil.SyncSet(OidNames, "2.5.4.7", "L");
			SystemUtil.SyncSet(OidNames, "2.5.4.8", "S");
			SystemUtil.SyncSet(OidNames, "2.5.4.9", "STREET");
			SystemUtil.SyncSet(OidNames, "2.5.4.10", "O");
			SystemUtil.SyncSet(OidNames, "2.5.4.11", "OU");
			SystemUtil.SyncSet(OidNames, "2.5.4.12", "T");
			SystemUtil.SyncSet(OidNames, "2.5.4.17", "PostalCode");
			SystemUtil.SyncSet(OidNames, "2.5.4.20", "Phone");
			SystemUtil.SyncSet(OidNames, "2.5.4.4", "SN");
			SystemUtil.SyncSet(OidNames, "2.5.4.42", "G");
			SystemUtil.SyncSet(OidNames, "2.5.4.43", "I");
			SystemUtil.SyncSet(OidNames, "0.9.2342.19200300.100.1.25", "DC");
			SystemUtil.SyncSet(OidNames, "0.9.2342.19200300.100.1.1", "UID");
			SystemUtil.SyncSet(OidNames, "2.5.4.5", "SERIALNUMBER");
		}

		/// <remarks>
		/// Determines whether an asn1 tag is a string tag.
		/// </remarks>
		/// <param name="o">The asn.1 tag.</param>
		/// <returns>
		/// a value indicating whether the asn1 tag is a valid string type.
		/// </returns>
		public static bool IsStringTagType(int o)
		{
			bool p;
			p = o == 12 || o == 21 || o == 19 || o == 18 || o == 20 || o == 22 ||
						o == 26 || o == 0x1e || o == 28 || o == 27 || o == 25;
			return p;
		}

		/// <remarks>
		/// Parses a timestamp into a date object.
		/// </remarks>
		/// <param name="o">An asn.1 tag.</param>
		/// <param name="p">The timestamp string.</param>
		/// <returns>A DateTime representing the timestamp.</returns>
		public static DateTime ParseAsn1Time(int o, string p)
		{
			string[] q;

			if (o == 24)
			{
				q = new string[] {
					"yyyyMMddHH",
					"yyyyMMddHHmm",
					"yyyyMMddHHmmss",
					"yyyyMMddHHmmss.fff",
					"yyyyMMddHHZ",
					"yyyyMMddHHmmZ",
					"yyyyMMddHHmmssZ",
					"yyyyMMddHHmmss.ffZ",
					"yyyyMMddHHmmss.fffZ"
				};
				return DateFormatter.b(p, q, true);
			}
			else
			{
				// The first two digits of a UTCTime give the year. Values under 50 are read as
				// 20xx, so "491231235959Z" means 2049, while values of 50 and above are left for
				// DateFormatter.F to handle.
				int r = StringUtil.Gw(StringUtil.wt(p, 0, 2));
				if (r < 50)
				{
					p = "20" + p;
				}
				return DateFormatter.F(p);
			}
		}

		/// <remarks>
		/// Converts an Oid string to the LDAP key name of a distinguished name attribute.
		/// </remarks>
		/// <param name="o">The Oid string.</param>
		/// <returns>The LDAP key name, or null when the Oid is unknown.</returns>
		public static string GetOidName(string o)
		{
			string p = (string)SystemUtil.SyncGet(OidNames, o);
			return p;
		}

		/// <remarks>
		/// Determines whether a string contains invalid characters for a DN string.
		/// </remarks>
		/// <param name="o">The string to verify.</param>
		/// <param name="p">Indicates whether the string is a DN value or field.</param>
		/// <returns>A value indicating whether the string contains invalid characters.</returns>
		public static bool NeedsDnEscaping(string o, bool p)
		{
			bool q;
			if (p)
			{
				// For a value, the first and last characters, which are assumed to be quotes, are
				// dropped before the check. The string must be at least 2 characters long.
				o = StringUtil.wt(o, 1, o.Length - 1);
			}

			q = o.Contains(",") || o.Contains("+") || o.Contains("=") || o.Contains("#")
				|| o.Contains("<") || o.Contains(">") || o.Contains("\"")
				|| o.StartsWith(" ", StringComparison.Ordinal) || o.EndsWith(" ", StringComparison.Ordinal);
			return q;
		}

		/// <remarks>
		/// Parses a DN string.
		/// </remarks>
		/// <param name="o">The string to parse.</param>
		/// <returns>The dn tokens in a list.</returns>
		public static DistinguishedName ParseDistinguishedName(string o)
		{
			DistinguishedName p = new DistinguishedName();

			TextBuilder q = new TextBuilder();
			TextBuilder r = new TextBuilder();

			// u is true while reading the attribute name, w is true inside double quotes, and z
			// marks that the current attribute is complete.
			bool u = true;
			bool w = false;
			bool z = false;
			for (int ah = 0; ah < o.Length; ah++)
			{
				char ao = o[ah];
				if (u)
				{
					// Only the first '=' ends the name; later ones become part of the value.
					// Spaces anywhere in the name are dropped.
					if (ao == '=')
					{
						u = false;
					}
					else if (ao != ' ')
					{
						q.YIA(ao);
					}
				}
				else
				{
					if (w)
					{
						if (ao == '"')
						{
							w = false;
							r.YIA(ao);
						}
						else
						{
							r.YIA(ao);
						}
					}
					else
					{
						if (ao == '"')
						{
							w = true;
							r.YIA(ao);
						}
						else if (ao == ',')
						{
							u = true;
							z = true;
						}
						else
						{
							r.YIA(ao);
						}
					}

					// The attribute is also emitted at the last character. Input that ends while
					// still inside the name, for example "CN" with no '=', produces nothing.
					if (ah == o.Length - 1)
					{
						z = true;
					}

					if (z)
					{
						AttributeAsn aq = new AttributeAsn();
						// Unknown names are kept as given and used as the OID string.
						string at = FindOidForName(q.g());
						string az = r.g();
						aq.j.o = at;
						// The tag is chosen from the value as it still holds its quotes. A quote
						// character is outside the PrintableString set, so any quoted value gets
						// tag 12.
						aq.B.X = GetAttributeValueTag(at, az);
						// Quotes are removed only when the inner text needs DN escaping, so a
						// value like "abc" with quotes keeps them.
						if (az.StartsWith("\"", StringComparison.Ordinal) && az.EndsWith("\"", StringComparison.Ordinal) && NeedsDnEscaping(az, true))
						{
							az = StringUtil.wt(az, 1, az.Length - 1);
							if (az.Contains("\\\""))
							{
								az = az.Replace("\\\"", "\"");
							}
						}

						// Tag 12 (UTF8String) values are stored as UTF-8; all others go through
						// nF.
						aq.B.l = (aq.B.X == 12 ? StringUtil.nU(az) : StringUtil.nF(az));
						RdnAsn ba = new RdnAsn();
						ba.c(aq);
						p.c(ba);
						z = false;
						q = new TextBuilder();
						r = new TextBuilder();
					}
				}
			}
			return p;
		}

		/// <remarks>
		/// Builds a DN string.
		/// </remarks>
		/// <param name="o">The parsed DN to build the string from.</param>
		/// <returns>The built DN string.</returns>
		public static string FormatDistinguishedName(DistinguishedName o)
		{
			string p = FormatDnWithOptions(o, false);
			return p;
		}

		/// <remarks>
		/// Builds a DN string.
		/// </remarks>
		/// <param name="o">The parsed DN to build the string from.</param>
		/// <param name="p">Indicates whether the DN string should be built in reverse.</param>
		/// <returns>The built DN string.</returns>
		public static string FormatDnWithOptions(DistinguishedName o, bool p)
		{
			string q = BuildNameString(o, false, p);
			return q;
		}

		/// <remarks>
		/// Builds a DN string.
		/// </remarks>
		/// <param name="o">The byte array to build the DN from.</param>
		/// <param name="p">Indicates whether to write the values of unnamed attributes as hex.</param>
		/// <returns>The built DN string.</returns>
		public static string FormatEncodedName(byte[] o, bool p)
		{
			DistinguishedName q = new DistinguishedName();
			q.E(o);
			string r = FormatNameSequence(q, p);
			return r;
		}

		/// <remarks>
		/// Builds a DN string.
		/// </remarks>
		/// <param name="o">The asn.1 tokens to build the DN string from.</param>
		/// <param name="p">Indicates whether to write the values of unnamed attributes as hex.</param>
		/// <returns>The built DN string.</returns>
		public static string FormatNameSequence(DistinguishedName o, bool p)
		{
			string q = BuildNameString(o, p, false);
			return q;
		}

		/// <remarks>
		/// Builds a DN string.
		/// </remarks>
		/// <param name="o">The asn.1 tokens to build the DN string from.</param>
		/// <param name="p">Indicates whether to write the values of unnamed attributes as hex.</param>
		/// <param name="q">Indicates whether the DN string should be built in reverse.</param>
		/// <returns>The built DN string.</returns>
		public static string BuildNameString(DistinguishedName o, bool p, bool q)
		{
			ObjectList r = o.W;
			string u = "";
			for (int w = 0; w < r.Count; w++)
			{
				RdnAsn z = (RdnAsn)r[w];
				ObjectList ah = z.W;
				string ao = "";
				for (int aq = 0; aq < ah.Count; aq++)
				{
					AttributeAsn at = (AttributeAsn)ah[aq];
					string az = at.j.o;
					string ba = "";
					bool bb = false;
					if (GetOidName(az) != null)
					{
						az = GetOidName(az);
						bb = true;
					}

					// Only attributes with no short name are written as hex "#..." of their DER
					// encoding, and only when p is set.
					if (!bb && p)
					{
						ba = "#" + StringUtil.ni(at.B.L().j);
					}
					else
					{
						ba = FormatAttributeValue(at.B);
					}

					// A value containing a comma is quoted unless it already starts or ends with a
					// quote.
					if (ba.IndexOf(",", StringComparison.Ordinal) >= 0 && !ba.StartsWith("\"", StringComparison.Ordinal) && !ba.EndsWith("\"", StringComparison.Ordinal))
					{
						ba = "\"" + ba + "\"";
					}

					ao += (ao.Length > 0 ? " " : "") + az + "=" + ba;
				}

				// When q is set, each RDN is prepended, so the order is reversed: with RDNs A,B
				// the result is "B, A". Several attributes in one RDN are joined with a space, not
				// '+'.
				if (q)
				{
					u = ao + (u.Length > 0 ? ", " : "") + u;
				}
				else
				{
					u = u + (u.Length > 0 ? ", " : "") + ao;
				}
			}

			return u;
		}

		/// <remarks>
		/// Converts a DirectoryRdn object back to a string without converting '"' to '\"'.
		/// </remarks>
		/// <param name="o">The DirectoryRdn object to convert</param>
		/// <returns>The converted string.</returns>
		private static string FormatAttributeValue(Asn1Collection o)
		{
			string p;
			// Tag 0x1e (BMPString) is decoded as UTF-16BE and tag 12 as UTF-8.
			if (o.X == 0x1e)
			{
				p = StringUtil.Dn(o.l, "UTF-16BE");
			}
			else if (o.X == 12)
			{
				p = StringUtil.ny(o.l);
			}
			else
			{
				p = StringUtil.nR(o.l);
			}
			return p;
		}

		/// <remarks>
		/// Converts an LDAP key name to its Oid string.
		/// </remarks>
		/// <param name="o">The LDAP key name.</param>
		/// <returns>The corresponding Oid string, or the given name when it is unknown.</returns>
		private static string FindOidForName(string o)
		{
			IEnumerator p = SystemUtil.GetDictionaryEnumerator(OidNames);
			while (p.MoveNext())
			{
				string q = (string)p.Current;
				string r = (string)SystemUtil.SyncGet(OidNames, q);
				// Returns the first OID whose short name matches. The match uses DP, which is also
				// used elsewhere for case-insensitive algorithm names.
				if (StringUtil.DP(o, r))
				{
					return q;
				}
			}
			return o;
		}

		/// <summary>
		/// Determines the asn.1 tag of a string.
		/// </summary>
		/// <param name="o">The string OID.</param>
		/// <param name="p">The string to analyze.</param>
		private static int GetAttributeValueTag(string o, string p)
		{
			bool q = true;
			// Email, domain component and the other OIDs listed here always get tag 22, whatever
			// the value holds.
			if ((o.Equals("1.2.840.113549.1.9.1")) || (o.Equals("0.9.2342.19200300.100.1.25")) ||
				o.Equals("0.9.2342.19200300.100.1.3") || (o.Equals("1.2.840.113549.1.9.2")))
			{
				return 22;
			}

			for (int r = 0; r < p.Length; r++)
			{
				char u = p[r];
				// If every character is in the PrintableString set, the value gets tag 19; any
				// other character makes it 12.
				if (!((u >= 'A' && u <= 'Z') || (u >= 'a' && u <= 'z') || (u >= '0' && u <= '9') ||
					(u == ' ') || (u == '\'') || (u == '(') || (u == ')') || (u == '+') ||
					(u == ',') || (u == '-') || (u == '.') || (u == '/') || (u == ':') ||
					(u == '=') || (u == '?')))
				{
					q = false;
					break;
				}
			}

			if (q)
			{
				return 19;
			}
			return 12;
		}

		/// <remarks>
		/// Builds a asn.1 timestap string appropriate for a time.
		/// </remarks>
		/// <param name="o">The timestamp to build the string for.</param>
		/// <param name="p">The asn.1 tag for the string.</param>
		/// <returns>The built asn.1 timestamp string.</returns>
		public static string FormatUtcTime(DateTime o, int[] p)
		{
			// The value is formatted as it stands, with no conversion to UTC before the 'Z' is
			// appended.
			string q = o.ToString("yyMMddHHmmss", DateTimeFormatInfo.InvariantInfo) + 'Z';
			string r = o.ToString("yyyyMMddHHmmss", DateTimeFormatInfo.InvariantInfo) + 'Z';

			string u;
			// This mirrors ParseAsn1Time: years up to 2049 are written as a 2-digit UTCTime (tag
			// 0x17), and 2050 or later as GeneralizedTime (tag 0x18). The chosen tag is returned
			// through p[0], so p needs at least one element.
			if (o.Year < 2050)
			{
				p[0] = 0x17;
				u = q;
			}
			else
			{
				p[0] = 0x18;
				u = r;
			}
			return u;
		}

		/// <summary>
		/// Retrieves the RSA parameters from the certificate.
		/// </summary>
		/// <param name="o">The certificate to retrieve the parameters from.</param>
		/// <returns>The object containing the parameters (RSAParameters).</returns>
		public static object ExtractRsaKey(Certificate o)
		{
			object p = ExtractRsaParameters(o, false);
			return p;
		}

		/// <summary>
		/// Retrieves the RSA parameters from the certificate.
		/// </summary>
		/// <param name="o">The certificate to retrieve the parameters from.</param>
		/// <param name="p">Indicates whether to retrieve the public parameters only.</param>
		/// <returns>The object containing the parameters (RSAParameters)</returns>
		public static object ExtractRsaParameters(Certificate o, bool p)
		{
			RsaKey q = p ? null : (RsaKey)o.hU();
			RsaPublicKey r = (RsaPublicKey)o.hM();

			// An empty KX() drops the public key and a false KO() drops the private key. When both
			// are dropped, the caller gets null.
			if (o.KX().Length == 0)
			{
				r = null;
			}

			if (!o.KO())
			{
				q = null;
			}

			object u = BuildRsaParameters(q, r);
			return u;
		}

		/// <summary>
		/// Initializes the RSA parameters from the given key containers.
		/// </summary>
		/// <param name="o">The private key, or null when unavailable.</param>
		/// <param name="p">The public key, or null when unavailable.</param>
		/// <returns>The RSA parameters object, or null when both key objects are null.</returns>
		public static object BuildRsaParameters(RsaKey o, RsaPublicKey p)
		{
			if ((o == null) && (p == null))
			{
				return null;
			}

			RSAParameters q = new RSAParameters();
			if (p != null)
			{
				q.Modulus = ToByteArrayOrNull(p.zG());
				q.Exponent = ToByteArrayOrNull(p.zt());
			}

			if (o != null)
			{
				// When a private key is present, its modulus replaces the one from the public key.
				q.Modulus = ToByteArrayOrNull(o.zG());
				q.D = ToByteArrayOrNull(o.zI());

				if (o is RsaPrivateKey)
				{
					RsaPrivateKey r = (RsaPrivateKey)o;
					q.Exponent = ToByteArrayOrNull(r.zA());
					q.P = ToByteArrayOrNull(r.zh());
					q.Q = ToByteArrayOrNull(r.zu());
					q.DP = ToByteArrayOrNull(r.zd());
					q.DQ = ToByteArrayOrNull(r.zq());
					q.InverseQ = ToByteArrayOrNull(r.zk());
				}
			}
			return q;
		}

		/// <summary>
		/// Retrieves the DSA parameters from the certificate.
		/// </summary>
		/// <param name="o">The certificate to retrieve the parameters from.</param>
		/// <returns>The certificate's DSA parameters.</returns>
		public static object ExtractDsaKey(Certificate o)
		{
			DsaPrivateKey p = (DsaPrivateKey)o.hU();
			DsaPublicKey q = (DsaPublicKey)o.hM();

			if (o.KX().Length == 0)
			{
				q = null;
			}

			if (!o.KO())
			{
				p = null;
			}

			object r = BuildDsaParameters(p, q);
			return r;
		}

		/// <summary>
		/// Initializes the DSA parameters from the given key containers.
		/// </summary>
		/// <param name="o">The private key, or null if unavailable.</param>
		/// <param name="p">The public key, or null if unavailable.</param>
		/// <returns>The DSA parameters, or null if both key objects are null.</returns>
		public static object BuildDsaParameters(DsaPrivateKey o, DsaPublicKey p)
		{
			if ((o == null) && (p == null))
			{
				return null;
			}

			DSAParameters q = new DSAParameters();
			DsaParameterSet r = null;

			if (p != null)
			{
				q.Y = ToByteArrayOrNull(p.ze());
				r = p.zo();
			}

			if (o != null)
			{
				q.X = ToByteArrayOrNull(o.zX());
				r = o.zo();
			}

			if (r != null)
			{
				q.P = ToByteArrayOrNull(r.zr());
				q.G = ToByteArrayOrNull(r.zS());
				q.Q = ToByteArrayOrNull(r.zC());
			}
			return q;
		}

		/// <summary>
		/// Retrieves the EC private key parameters from the certificate.
		/// </summary>
		/// <param name="o">The certificate to retrieve the parameters from.</param>
		/// <returns>The certificate's EC private key parameters.</returns>
		public static object ExtractEcKey(Certificate o)
		{
			object p = ExtractEcParameters(o, false);
			return p;
		}

		/// <summary>
		/// Retrieves the EC key parameters from the certificate.
		/// </summary>
		/// <param name="o">The certificate to retrieve the parameters from.</param>
		/// <param name="p">Indicates whether to retrieve the public parameters only.</param>
		/// <returns>The certificate's EC key parameters.</returns>
		public static object ExtractEcParameters(Certificate o, bool p)
		{
			// Despite the type names, hU() supplies the private scalar and curve, and hM()
			// supplies the public point.
			EcPublicKeyInfo q = p ? null : (EcPublicKeyInfo)o.hU();
			EcPrivateKeyInfo r = (EcPrivateKeyInfo)o.hM();

			if (o.KX().Length == 0)
			{
				r = null;
			}

			if (!o.KO())
			{
				q = null;
			}

			object u = BuildEcParameters(q, r);
			return u;
		}

		/// <summary>
		/// Initializes the EC private key parameters from the given key containers.
		/// </summary>
		/// <param name="o">The private key, or null if unavailable.</param>
		/// <param name="p">The public key, or null if unavailable.</param>
		/// <returns>The EC private key parameters, or null if both key objects are null.</returns>
		public static object BuildEcParameters(EcPublicKeyInfo o, EcPrivateKeyInfo p)
		{
			if ((o == null) && (p == null))
			{
				return null;
			}

			EcKey q = new EcKey();
			EcCurveOid r = null;
			int u = -1;

			if (o != null)
			{
				r = o.zJ();
				u = CurveIds.M(r);
				// Each value is padded to the curve's field length taken from the curve id. When
				// there is a private key, its curve id takes precedence.
				q.PrivateKey = EcKey.PadToLength(ToByteArrayOrNull(o.zV()), EcKey.GetByteLength(u));
			}

			if (p != null)
			{
				r = p.zJ();
				if (u == -1)
				{
					u = CurveIds.M(r);
				}

				q.PublicX = EcKey.PadToLength(ToByteArrayOrNull(p.zB().P()), EcKey.GetByteLength(u));
				q.PublicY = EcKey.PadToLength(ToByteArrayOrNull(p.zB().D()), EcKey.GetByteLength(u));
			}

			// A known curve OID that CurveIds cannot map is an error, but when both keys are
			// absent, r stays null and no curve id is set.
			if (r != null)
			{
				if (u == -1)
				{
					throw new PgpException(280, "Error decoding key: Unsupported EC algorithm.");
				}
				q.CurveId = u;
			}

			return q;
		}

		/// <summary>
		/// Retrieves the EdDSA private key parameters from the certificate.
		/// </summary>
		/// <param name="o">The certificate to retrieve the parameters from.</param>
		/// <returns>The certificate's EdDSA private key parameters.</returns>
		public static object ExtractEdKey(Certificate o)
		{
			Ed25519PrivateKey p = (Ed25519PrivateKey)o.hU();
			Ed25519PublicKey q = (Ed25519PublicKey)o.hM();

			if (o.KX().Length == 0)
			{
				q = null;
			}

			if (!o.KO())
			{
				p = null;
			}

			object r = BuildEdParameters(p, q);
			return r;
		}

		/// <summary>
		/// Initializes the EdDSA private key parameters from the given key containers.
		/// </summary>
		/// <param name="o">The private key, or null if unavailable.</param>
		/// <param name="p">The public key, or null if unavailable.</param>
		/// <returns>The EdDSA private key parameters, or null if both key objects are null.</returns>
		public static object BuildEdParameters(Ed25519PrivateKey o, Ed25519PublicKey p)
		{
			if ((o == null) && (p == null))
			{
				return null;
			}

			EcKey q = new EcKey();
			EdCurveOid r = null;
			int u = -1;

			if (o != null)
			{
				r = o.j();
				u = r.y();
				q.EncodedPrivateKey = o.a();
			}

			if (p != null)
			{
				r = p.R();
				if (u == -1)
				{
					u = r.y();
				}
				q.EncodedPublicKey = p.y();
			}

			// Unlike EC, a missing curve id always throws here.
			if (u == -1)
			{
				throw new PgpException(280, "Error decoding key: Unsupported EdDSA algorithm.");
			}
			q.CurveId = u;

			return q;
		}

		/// <summary>
		/// Retrieves the certificate public key XML representation of the certificate's public key.
		/// </summary>
		/// <param name="o">The certificate to retrieve the key from.</param>
		/// <param name="p">Indicates whether to include the private key in the certificate.</param>
		/// <returns>The certificate key data in XML format.</returns>
		public static string ToXmlKeyString(Certificate o, bool p)
		{
			object q, u;
			if (o == null)
			{
				return "";
			}
			else if (o.Kw() == 1)
			{
				q = ExtractRsaKey(o);
				if (q == null)
				{
					return "";
				}

				RSAParameters r = (RSAParameters)q;
				return RsaToXml(r, p);
			}
			else if (o.Kw() == 2)
			{
				u = ExtractDsaKey(o);
				if (u == null)
				{
					return "";
				}

				DSAParameters w = (DSAParameters)u;
				return DsaToXml(w, p);
			}
			return "";
		}

		/// <summary>
		/// Retrieves the XML representation of the given RSA parameters.
		/// </summary>
		/// <param name="o">The parameters to retrieve the XML representation of.</param>
		/// <param name="p">Indicates whether to include the private key in the certificate.</param>
		/// <returns>The given parameters in XML format.</returns>
		public static string RsaToXml(RSAParameters o, bool p)
		{
			TextBuilder q = new TextBuilder();
			// The parameters are passed through BlobHelper before the elements are written.
			BlobHelper.IO(ref o);
			q.YIA("<RSAKeyValue>");
			WriteXmlElement(q, "Modulus", o.Modulus);
			WriteXmlElement(q, "Exponent", o.Exponent);

			if (p)
			{
				WriteXmlElement(q, "P", o.P);
				WriteXmlElement(q, "Q", o.Q);
				WriteXmlElement(q, "DP", o.DP);
				WriteXmlElement(q, "DQ", o.DQ);
				WriteXmlElement(q, "InverseQ", o.InverseQ);
				WriteXmlElement(q, "D", o.D);
			}

			q.YIA("</RSAKeyValue>");
			string r = q.g();
			return r;
		}

		/// <summary>
		/// Retrieves the XML representation of the given DSA parameters.
		/// </summary>
		/// <param name="o">The parameters to retrieve the XML representation of.</param>
		/// <param name="p">Indicates whether to include the private key in the certificate.</param>
		/// <returns>The given parameters in XML format.</returns>
		public static string DsaToXml(DSAParameters o, bool p)
		{
			BlobHelper.IQ(ref o);
			TextBuilder q = new TextBuilder();
			q.YIA("<DSAKeyValue>");

			WriteXmlElement(q, "P", o.P);
			WriteXmlElement(q, "Q", o.Q);
			WriteXmlElement(q, "G", o.G);
			WriteXmlElement(q, "Y", o.Y);
			// The private X is written last and only when p is set.
			WriteXmlElement(q, "J", o.J);

			if (p)
			{
				WriteXmlElement(q, "X", o.X);
			}

			q.YIA("</DSAKeyValue>");
			string r = q.g();
			return r;
		}

		private static void WriteXmlElement(TextBuilder o, string p, byte[] q)
		{
			// Null or empty fields are left out of the XML entirely.
			if ((q != null) && (q.Length > 0))
			{
				o.YIA("<" + p + ">");
				o.YIA(StringUtil.nM(StringUtil.D(q, false)));
				o.YIA("</" + p + ">");
			}
		}

		/// <remarks>
		/// Converts an asn.1 integer to a byte array.
		/// </remarks>
		/// <param name="o">The integer to convert.</param>
		/// <returns>A byte array containing the integer's data (without asn.1 header tags).</returns>
		private static byte[] ToByteArrayOrNull(BigNumber o)
		{
			byte[] p;
			if (o == null)
			{
				p = null;
			}
			else
			{
				p = o.T();
			}
			return p;
		}

		/// <summary>
		/// Reads all data from the given file.
		/// </summary>
		/// <param name="o">The path of the file to read.</param>
		/// <returns>A byte array containing the contents of the given file.</returns>
		public static byte[] ReadAllFileBytes(string o)
		{
			FileByteSource p = null;
			try
			{
				p = new FileByteSource(o);
			}
			catch (System.IO.IOException q)
			{
				string r = "Could not open file (" + o + ").";
				throw new PgpException(303, r);
			}

			FilePath u = new FilePath(o);
			// The buffer is sized from the file length before reading. Files over int.MaxValue
			// bytes do not fit.
			byte[] w = new byte[(int)u.T()];

			int z = 0;
			int ah = 0;
			try
			{
				// Reading continues until the buffer is full or a read returns 0. A short file
				// triggers the EOF error below.
				while (((z = p.pm(w, ah, w.Length - ah)) > 0) && (ah < w.Length))
				{
					ah += z;
				}
			}
			catch (System.IO.IOException bc)
			{
				throw new PgpException(305, "Could not read file contents (" + o + ").");
			}
			finally
			{
				// Close errors are ignored, so a successful read is not lost because closing the
				// file failed.
				try
				{
					p.Yml();
				}
				catch (System.IO.IOException bd)
				{
				}
			}

			if (ah < w.Length)
			{
				string r = "Could not read file contents: Reached unexpected EOF (" + o + ").";
				throw new PgpException(305, r);
			}

			byte[] bb = w;
			return bb;
		}

		/// <remarks>
		/// Calculates a hash.
		/// </remarks>
		/// <param name="o">The string identifier for the hash algorithm.</param>
		/// <param name="p">The data to hash.</param>
		/// <returns>The calculated hash.</returns>
		public static string DecryptBytesToString(string o, byte[] p)
		{
			if ((p == null) || (p.Length == 0))
			{
				return "";
			}

			// If CipherEngine.c throws, the result is the text of an empty array rather than an
			// exception.
			byte[] q = ConfigurableBase.EmptyBytes;
			try
			{
				q = CipherEngine.c(o, p);
			}
			catch (System.Exception)
			{
			}
			return StringUtil.nR(StringUtil.x(8, q, 0, q.Length));
		}

		protected internal static byte[] UnwrapPrivateKeyInfo(byte[] o)
		{
			ObjectList p = new ObjectList();
			ObjectList q = new ObjectList();
			ObjectList r = new ObjectList();
			// If PEM blocks are found, the first decoded block is returned; otherwise the input
			// comes back unchanged.
			if (ReadPemBlocks(StringUtil.nM(o), p, q, r))
			{
				return (byte[])r[0];
			}
			else
			{
				return o;
			}
		}

		public static byte[] NormalizeKeyBytes(byte[] o)
		{
			// Input that GF rejects is converted with StringUtil.c(1, ...).
			if (!StringUtil.GF(o))
			{
				o = StringUtil.c(1, o);
			}
			return o;
		}

		/// <summary>
		/// Decrypts data encrypted with the EVP_BytesToKey algorithm.
		/// </summary>
		/// <param name="o">The data to decrypt.</param>
		/// <param name="p">The password to derive the key from.</param>
		/// <param name="q">The data encryption algorithm.</param>
		/// <param name="r">The IV.</param>
		/// <param name="u">True to use an 8-byte zero IV instead of r; DES and RC2 derive their IV.</param>
		/// <returns>The decrypted data.</returns>
		public static byte[] DecryptKeyBlob(byte[] o, string p, string q, byte[] r, bool u)
		{
			byte[] w = DecryptWithPassword(o, p, q, r, u, null, 0, null);
			return w;
		}

		public static byte[] DecryptWithPassword(byte[] o, string p, string q, byte[] r, bool u, string w, int z, byte[] ah)
		{
			// Null or "none", compared case-insensitively, means the data is not encrypted and is
			// returned as is.
			if ((q != null) && !(StringUtil.DP(q, "none")))
			{
				CipherEngine ao = new CipherEngine();
				byte[] aq = null;
				byte[] at = null;
				string az = "";
				int ba = 0;
				bool bb = false;
				System.Security.Cryptography.PaddingMode bd = System.Security.Cryptography.PaddingMode.None;

				// These three names are matched case-sensitively, while the others use DP. Only
				// the CBC form of 3DES gets PKCS7 padding, so 3des-cbc and CFB data leave any
				// trailing bytes in place.
				if (q.Equals("DES-EDE3-CBC") || q.Equals("3des-cbc") || q.Equals("DES-EDE3-CFB"))
				{
					az = "3des";
					ba = 24;
					if (q.Equals("DES-EDE3-CBC"))
					{
						bd = System.Security.Cryptography.PaddingMode.PKCS7;
					}
				}
				else if (StringUtil.DP(q, "AES-128-CBC"))
				{
					az = "aes";
					ba = 16;
					bd = System.Security.Cryptography.PaddingMode.PKCS7;
				}
				else if (StringUtil.DP(q, "AES-256-CBC"))
				{
					az = "aes";
					ba = 32;
					bd = System.Security.Cryptography.PaddingMode.PKCS7;
				}
				else if (StringUtil.DP(q, "DES-CBC") || StringUtil.DP(q, "RC2-CBC"))
				{
					az = (StringUtil.DP(q, "DES-CBC") ? "des" : "rc2");
					// Sixteen bytes are derived even though DES and RC2 use 8-byte keys, because
					// the second half supplies the IV.
					ba = 16;
					bd = System.Security.Cryptography.PaddingMode.PKCS7;
					bb = true;
				}
				else
				{
					string be = "Cannot open certificate store: Unknown algorithm identifer \"" + q + "\".";
					throw new PgpException(271, be);
				}

				aq = new byte[ba];
				if (u)
				{
					at = new byte[8];
				}

				try
				{
					byte[] bf = r;
					// A KDF name containing "hmac" takes the PBKDF2-style path with the whole r as
					// salt and z as the iteration count. Any other name falls through to the older
					// derivation, which FIPS mode rejects.
					if (!StringUtil.qR(w) && w.Contains("hmac"))
					{
						aq = CipherEngine.YJ(w, StringUtil.nx(p), bf, z, aq.Length);
					}
					else
					{
						if (ConfigurableBase.UseFipsCompliant)
						{
							throw new PgpException(4001, "PBKDF1 is not supported in FIPS approved mode");
						}

						// Only the first 8 bytes of r serve as the salt here, for example a
						// 16-byte AES IV read from the key file header. The full r is still used
						// as the IV below.
						if ((r != null) && (r.Length > 8))
						{
							bf = StringUtil.w(r, 0, 8);
						}

						PbeKeyDeriver bg = new PbeKeyDeriver();
						if (w != null)
						{
							bg.P(w);
						}

						bg.y(p);
						bg.U(bf);
						bg.y(z, aq, null, u);
					}
					// When u is set, the IV is the 8-byte zero array at, which the deriver never
					// fills; otherwise it is r itself. A non-empty ah overrides both.
					byte[] bh = (u ? at : r);
					if ((ah != null) && (ah.Length > 0))
					{
						bh = ah;
					}

					// For DES and RC2 the 16-byte derived output is split in two: bytes 8..15
					// become the IV and bytes 0..7 the key. The IV must be taken first, before the
					// key is cut down to 8 bytes.
					if (bb)
					{
						bh = StringUtil.w(aq, 8, 8);
						aq = StringUtil.w(aq, 0, 8);
					}

					// The decrypt runs under a shared static lock, so only one thread at a time
					// decrypts through this class.
					lock (CipherLock)
					{
						ao.L(az, aq, bh, true, (q.EndsWith("CFB", StringComparison.Ordinal) ? System.Security.Cryptography.CipherMode.CFB : System.Security.Cryptography.CipherMode.CBC), bd);

						// The input array is replaced by the decrypted result, and that result is
						// what gets returned.
						o = ao.s(o, 0, o.Length, true);
					}
				}
				catch (System.Exception bj)
				{
					// The FIPS error is rethrown unchanged so callers still see code 4001. Every
					// other failure, including a wrong password that shows up as bad padding,
					// becomes code 271.
					if ((bj is PgpException) && (((PgpException)bj).w() == 4001))
					{
						throw (PgpException)bj;
					}
					else
					{
						string be = "Cannot open certificate store: Could not decrypt data (" + PgpException.c(bj) + ").";
						throw new PgpException(bj, 271, be);
					}
				}
			}

			byte[] bk = o;
			return bk;
		}

		/// <summary>
		/// Encrypts data with the EVP_BytesToKey algorithm.
		/// </summary>
		/// <param name="o">The data to encrypt.</param>
		/// <param name="p">The password to derive the encryption key from.</param>
		/// <param name="q">The data encryption algorithm.</param>
		/// <param name="r">The IV.</param>
		/// <param name="u">True to use an 8-byte zero IV instead of r.</param>
		/// <returns>The encrypted data.</returns>
		public static byte[] EncryptWithPassword(byte[] o, string p, string q, byte[] r, bool u, string w, int z, byte[] ah)
		{
			CipherEngine ao = new CipherEngine();
			byte[] aq = null;
			byte[] at = null;
			string az = "";
			int ba = 0;

			// An empty or null algorithm name means 3DES, and null is also checked before the CFB
			// test below. Unlike decryption, this method has no "none" path and no DES or RC2.
			if (StringUtil.qR(q) || q.Equals("DES-EDE3-CBC") || q.Equals("3des-cbc") ||
				q.Equals("DES-EDE3-CFB"))
			{
				az = "3des";
				ba = 24;
			}
			else if (StringUtil.DP(q, "AES-128-CBC"))
			{
				az = "aes";
				ba = 16;
			}
			else if (StringUtil.DP(q, "AES-256-CBC"))
			{
				az = "aes";
				ba = 32;
			}
			else
			{
				string bb = "Cannot open certificate store: Unknown algorithm identifer \"" + q + "\".";
				throw new PgpException(271, bb);
			}

			aq = new byte[ba];
			if (u)
			{
				at = new byte[8];
			}

			try
			{
				PbeKeyDeriver bd = new PbeKeyDeriver();
				if (w != null)
				{
					bd.P(w);
				}

				bd.y(p);
				// The salt is cut to 8 bytes, matching the older-KDF branch of
				// DecryptWithPassword, so the output can be decrypted there with the same
				// arguments.
				if ((r != null) && (r.Length > 8))
				{
					bd.U(StringUtil.w(r, 0, 8));
				}
				else
				{
					bd.U(r);
				}

				bd.y(z, aq, null, u);

				byte[] be = (u ? at : r);
				if ((ah != null) && (ah.Length > 0))
				{
					be = ah;
				}

				ao.L(az, aq, be, false, ((q != null && q.EndsWith("CFB", StringComparison.Ordinal)) ? System.Security.Cryptography.CipherMode.CFB : System.Security.Cryptography.CipherMode.CBC), System.Security.Cryptography.PaddingMode.PKCS7);

				o = ao.x(o, 0, o.Length, true);
			}
			catch (System.Exception bf)
			{
				string bb = "Could not encrypt data (" + PgpException.c(bf) + ").";
				throw new PgpException(271, bb);
			}

			byte[] bg = o;
			return bg;
		}

		/// <summary>
		/// Decrypts AES-256-CBC encrypted data.
		/// </summary>
		/// <param name="o">The data to decrypt.</param>
		/// <param name="p">The derived key and IV, or null to derive the key from the passphrase.</param>
		/// <param name="q">The passphrase.</param>
		/// <param name="r">The data encryption algorithm.</param>
		/// <returns>The decrypted data.</returns>
		public static byte[] DecryptAes256WithKey(byte[] o, byte[] p, string q, string r)
		{
			if ((r != null) && !(StringUtil.DP(r, "none")))
			{
				r = r.ToLower(CultureInfo.InvariantCulture);
				CipherEngine u = new CipherEngine();
				if (r.Equals("aes256-cbc"))
				{
					try
					{
						byte[] w = new byte[32];
						// The IV stays all zero when the key is derived from the passphrase; only
						// a caller-supplied 48-byte block sets it, with key bytes 0..31 and IV
						// bytes 32..47.
						byte[] z = new byte[16];
						if (p != null)
						{
							// The supplied block must hold at least 48 bytes, or the copy fails
							// and the error is rethrown as code 271.
							IoUtil.CopyArray((System.Array)p, 0, (System.Array)w, 0, 32);
							IoUtil.CopyArray((System.Array)p, 32, (System.Array)z, 0, 16);
						}
						else
						{
							byte[] ah = StringUtil.nx(q);
							CipherEngine ao = new CipherEngine();
							ao.b("SHA1");
							ao.a(new byte[] { 0, 0, 0, 0 }, 0, 4, false);
							// Key half one: SHA-1 over a 4-byte big-endian counter of 0 followed
							// by the passphrase bytes; all 20 bytes of the digest fill bytes 0..19
							// of the 32-byte AES key.
							ao.Q(ah, true);
							SystemUtil.CopyBytes(ao.O(), 0, w, 0, 20);

							ao.g();
							// Key half two: counter 1 then the passphrase again; only the first 12
							// of the 20 digest bytes are kept, filling bytes 20..31 so that 20 +
							// 12 = 32.
							ao.a(new byte[] { 0, 0, 0, 1 }, 0, 4, false);
							ao.Q(ah, true);
							SystemUtil.CopyBytes(ao.O(), 0, w, 20, 12);
						}
						lock (CipherLock)
						{
							// No padding is removed, so the output is the same length as the input
							// and the input must be a whole number of 16-byte blocks.
							u.L("aes", w, z, true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);

							o = u.s(o, 0, o.Length, true);
						}
					}
					catch (System.Exception af)
					{
						string az = "Cannot open certificate store: Could not decrypt data (" + PgpException.c(af) + ").";
						throw new PgpException(af, 271, az);
					}
				}
				else
				{
					string az = "Cannot open certificate store: Unknown algorithm identifer \"" + r + "\".";
					throw new PgpException(271, az);
				}
			}

			byte[] ag = o;
			return ag;
		}

		/// <summary>
		/// Retrieves the RSA private key encodeable form of the specified RSA parameters.
		/// </summary>
		/// <param name="o">The parameters to encode.</param>
		/// <returns>The parameters in encodeable form.</returns>
		private static PrivateKeyStructure CreateRsaKeyInfo(RSAParameters o)
		{
			RsaPrivateKeyAsn p = new RsaPrivateKeyAsn();
			// The RSAPrivateKey version is 0 and the optional field is left out.
			p.n.o = 0;
			p.j.l = OW(o.Modulus);
			p.s.l = OW(o.Exponent);
			p.f.l = OW(o.D);
			p.h.l = OW(o.P);
			p.E.l = OW(o.Q);
			p.g.l = OW(o.DP);
			p.w.l = OW(o.DQ);
			p.N.l = OW(o.InverseQ);
			p.U.t = false;

			PrivateKeyStructure q = new PrivateKeyStructure();
			q.B.o = 0;
			// The key is wrapped with the rsaEncryption algorithm OID.
			q.M.n.o = "1.2.840.113549.1.1.1";
			q.n.l = p.R();
			q.idl.t = true;

			PrivateKeyStructure r = q;
			return r;
		}

		/// <summary>
		/// Retrieves the DSA private key encodeable form of the specified DSA parameters.
		/// </summary>
		/// <param name="o">The parameters to encode.</param>
		/// <returns>The parameters in encodeable form.</returns>
		private static PrivateKeyStructure CreateDsaKeyInfo(DSAParameters o)
		{
			DsaParametersAsn p = new DsaParametersAsn();
			p.a.l = OW(o.G);
			p.B.l = OW(o.P);
			p.f.l = OW(o.Q);

			DsaPrivateKeyAsn q = new DsaPrivateKeyAsn();
			q.l = OW(o.X);

			PrivateKeyStructure r = new PrivateKeyStructure();
			r.B.o = 0;
			// The DSA domain parameters go in the algorithm identifier, and the private value X
			// alone goes in the key octets.
			r.M.n.o = "1.2.840.10040.4.1";
			r.M.c = p;
			r.n.l = q.R();
			r.idl.t = true;

			PrivateKeyStructure u = r;
			return u;
		}

		/// <summary>
		/// Retrieves the EC private key encodeable form of the specified EC private parameters.
		/// </summary>
		/// <param name="o">The parameters to encode.</param>
		/// <returns>The parameters in encodeable form.</returns>
		private static PrivateKeyStructure CreateEcKeyInfo(EcKey o)
		{
			PrivateKeyStructure p = new PrivateKeyStructure();
			p.B.o = 0;
			if (o.IsEdwards())
			{
				Asn1Stream q = new Asn1Stream();
				q.KY(o.EncodedPrivateKey);
				p.n.l = q.ce();
				p.M.n.o = o.GetCurveOid();
				p.M.c.t = false;
				p.idl.t = false;
				if (o.HasPublicKey())
				{
					// Including the public key raises the structure version to 1 and stores the
					// key under tag 129.
					p.B.o = 1;
					Asn1Stream r = new Asn1Stream();
					// The implicit BIT STRING content starts with the unused-bits byte.
					byte[] publicBits = new byte[o.EncodedPublicKey.Length + 1];
					Array.Copy(o.EncodedPublicKey, 0, publicBits, 1, o.EncodedPublicKey.Length);
					r.y(publicBits, 129);
					p.idm = r.ce();
				}
			}
			else
			{
				Asn1Stream s = new Asn1Stream();
				// This builds an ECPrivateKey sequence: version 1, the private key padded as an
				// OCTET STRING, then the uncompressed public point as a BIT STRING inside context
				// tag [1].
				s.cD();
				s.Kw(1);
				byte[] u = EcKey.PadToLength(o.PrivateKey, EcKey.GetByteLength(o.GetCurveCode()));
				s.y(u, 4);
				byte[] w = o.EncodePoint(false);
				s.Ks(0xa1);
				s.v(w, 0x03);
				s.cq();
				s.cr();
				p.n.l = s.ce();

				AlgorithmParamsAsn z = new AlgorithmParamsAsn();
				z.o = o.GetCurveOid();
				// The algorithm is id-ecPublicKey, with the named curve OID as its parameter.
				p.M.n.o = "1.2.840.10045.2.1";
				p.M.c = z;
				p.idl.t = true;
			}

			PrivateKeyStructure ah = p;
			return ah;
		}
	}
}
