/*
 * Converts key-store contents into serialized key and certificate formats, creates new keys from
 * algorithm names, and assembles certificate chains. ExportKey dispatches on a format name to
 * per-format exporters and calls itself again to resolve PEM. BuildKeyFromAlgorithm tags keys with
 * the same family codes that GetAlgorithmIdFromOid returns. BuildChain is the shared issuer
 * walker: AppendIssuers and ExtendChainToTrusted run it from the last certificate of a list and
 * append what it finds, while BuildCertificateChainPkcs7 uses its own issuer search. The remaining
 * static methods read tagged key data, XML and PEM text, or compare and locate certificates and
 * keys, and they share no fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using QueryRewriting;

namespace QueryRewriting
{
	internal sealed partial class KeyFormatter
	{
		/// <summary>
		/// Serializes the store's content in the format named by f. g asks for the private key, and
		/// h is the password handed to every encrypting exporter. i holds the options "Comment",
		/// "FakeCertSubject" and "CertAttrs", and j and o go only to BuildPfx. Every "Unsupported
		/// export format" error carries code 292 and every other rejection carries 288. Most names
		/// are tested with StringHelper2.GM, but the OpenSSH and SSH2 names are matched by
		/// lowercase prefix so they can carry a suffix.
		/// </summary>
		public static byte[] ExportKey(CertificateKeyStore e, string f, bool g, string h, Hashtable i, string j, string o)
		{
			ContentInfo contentInfo;
			string _skString;
			string text;
			global::Certificate fakeCertificate;
			byte[] _encData;
			// The empty-store check runs before any format test, so an empty store fails even when
			// the format name is unknown.
			if (e.IsEmpty())
			{
				throw new PgpException(288, "A valid certificate must be loaded before exporting.");
			}
			// A private-key request is refused outright when the store has a trust entry, before
			// the format is considered.
			if (g && e.HasTrustEntry())
			{
				throw new PgpException(288, "Cannot export PKCS#11 certificate's private key");
			}
			// A missing "Comment" option becomes an empty string; text is used only by the SSH
			// public-key, SSH2 private-key and PPK exports.
			if ((string)DictionaryHelper.Y(i, "Comment") == null)
			{
				text = "";
			}
			else
			{
				text = (string)DictionaryHelper.Y(i, "Comment");
			}
			// Auto tries three routes in turn: a PFX when g is set and a primary key exists, then
			// the certificate bytes through StringHelper2.l, then a PKCS8 key. Because certificate
			// bytes are checked before g is looked at again, a store with certificate bytes and no
			// primary key yields the certificate even when g is true.
			if (StringHelper2.GM(f, "Auto"))
			{
				if (e.HasPrimaryKey() && g)
				{
					_encData = BuildPfx(e.GetCertificate().Certificate.iey, h, e.GetActiveKey(), null, j, o);
				}
				else if (e.GetCertificateBytes().Length > 0)
				{
					_encData = StringHelper2.l(e.GetCertificateBytes(), "CERTIFICATE");
				}
				else
				{
					if (!e.HasPublicKeyEntry())
					{
						throw new PgpException(292, "Unsupported export format: " + f);
					}
					if (g)
					{
						if (!e.HasOtherKey())
						{
							throw new PgpException(288, "Cannot export public key to PKCS8 private key format.");
						}
						_encData = StringHelper2.al(ExportPkcs8Encrypted(e.GetActiveKey(), h));
					}
					else
					{
						_encData = StringHelper2.al(ExportPkcs8Unencrypted(e.GetActiveKey()));
					}
				}
			}
			else if (StringHelper2.GM(f, "PFX") || StringHelper2.GM(f, "PKCS12"))
			{
				// With a primary key, the PFX holds the certificate and the active key. A store
				// with only a public key gets a self-signed certificate built from the
				// "FakeCertSubject" option so that a PFX can still be produced. A certificate-only
				// store yields a PFX with no key.
				if (e.HasPrimaryKey())
				{
					_encData = BuildPfx(e.GetCertificate().Certificate.iey, h, e.GetActiveKey(), null, j, o);
				}
				else if (e.HasPublicKeyEntry())
				{
					_skString = (string)DictionaryHelper.Y(i, "FakeCertSubject");
					fakeCertificate = CreateSelfSignedCertificate(e.GetActiveKey(), _skString);
					// The active key's S() result decides whether the key is written next to the
					// generated certificate; otherwise only the certificate goes in.
					if (e.GetActiveKey().S())
					{
						_encData = BuildPfx(fakeCertificate, h, e.GetActiveKey(), null, j, o);
					}
					else
					{
						_encData = BuildPfx(fakeCertificate, h, null, null, j, o);
					}
				}
				else
				{
					if (!e.HasCertificateEntry())
					{
						throw new PgpException(292, "Unsupported export format: " + f);
					}
					_encData = BuildPfx(e.GetCertificate().Certificate.iey, h, null, null, j, o);
				}
			}
			else if (StringHelper2.GM(f, "P7B"))
			{
				// A store with a leaf entry returns its raw data unchanged; otherwise a new
				// content structure is created from PfxStoreAccess.R and given the certificate
				// bytes.
				if (e.HasLeafEntry())
				{
					_encData = e.GetRawData();
				}
				else
				{
					if (e.HasPublicKeyEntry())
					{
						throw new PgpException(288, "Cannot export key to P7B format.");
					}
					contentInfo = PfxStoreAccess.R();
					byte[] array = e.GetCertificateBytes();
					PfxStoreAccess.V(contentInfo, array);
					_encData = contentInfo.A();
				}
			}
			else if (StringHelper2.GM(f, "X509"))
			{
				if (e.HasPublicKeyEntry())
				{
					throw new PgpException(288, "Cannot export key to X509 format.");
				}
				_encData = StringHelper2.l(e.GetCertificateBytes(), "CERTIFICATE");
			}
			else if (StringHelper2.GM(f, "XML"))
			{
				// For a public export, certificate bytes win and are wrapped in an X509Data
				// element. With g set, or with no certificate bytes, the active key is written as
				// RSA or DSA key XML; other key types are rejected.
				if (!g && e.GetCertificateBytes().Length > 0)
				{
					_encData = StringHelper2.al("<X509Data><X509Certificate>" + StringHelper2.aU(StringHelper2.R(e.GetCertificateBytes())) + "</X509Certificate></X509Data>");
				}
				else
				{
					if (e.GetActiveKey() == null)
					{
						throw new PgpException(292, "Unsupported export format: " + f);
					}
					if (g && !e.HasOtherKey())
					{
						throw new PgpException(288, "Cannot export public key to XML private key format.");
					}
					if (e.HasRsaKey())
					{
						if (g)
						{
							_encData = StringHelper2.al(RsaParametersToXml(e.ExportRsaParametersPrivate(), true));
						}
						else
						{
							_encData = StringHelper2.al(RsaParametersToXml(e.ExportRsaParameters(), false));
						}
					}
					else
					{
						if (!e.HasDsaKey())
						{
							throw new PgpException(288, "Cannot export ECDSA key or EdDSA key to XML format.");
						}
						if (g)
						{
							_encData = StringHelper2.al(DsaParametersToXml(e.ExportDsaParametersPrivate(), true));
						}
						else
						{
							_encData = StringHelper2.al(DsaParametersToXml(e.ExportDsaParameters(), false));
						}
					}
				}
			}
			else if (StringHelper2.GM(f, "PKCS8"))
			{
				if (e.GetActiveKey() == null)
				{
					throw new PgpException(288, "Cannot export certificate to PKCS8 format.");
				}
				if (g)
				{
					if (!e.HasOtherKey())
					{
						throw new PgpException(288, "Cannot export public key to PKCS8 private key format.");
					}
					_encData = StringHelper2.al(ExportPkcs8Encrypted(e.GetActiveKey(), h));
				}
				else
				{
					_encData = StringHelper2.al(ExportPkcs8Unencrypted(e.GetActiveKey()));
				}
			}
			else if (StringHelper2.GM(f, "PEM"))
			{
				// PEM is resolved by calling ExportKey again with a concrete format. Keys whose
				// c() or k() is true go to PKCS1 and others to PKCS8, and a public export prefers
				// X509 when a certificate exists. For example, f = "PEM" with g = false and a
				// certificate present re-enters with "X509".
				if (g)
				{
					_encData = ExportKey(e, (e.GetActiveKey().c() || e.GetActiveKey().k()) ? "PKCS1" : "PKCS8", true, h, i, j, o);
				}
				else if (e.GetCertificate() != null)
				{
					_encData = ExportKey(e, "X509", false, h, i, j, o);
				}
				else
				{
					if (e.GetActiveKey() == null)
					{
						throw new PgpException(292, "Unsupported export format: " + f);
					}
					_encData = ExportKey(e, (e.GetActiveKey().c() || e.GetActiveKey().k()) ? "PKCS1" : "PKCS8", false, h, i, j, o);
				}
			}
			else if (StringHelper2.GM(f, "PKCS1"))
			{
				if (e.GetActiveKey() == null)
				{
					throw new PgpException(288, "Cannot export certificate to PKCS1 format.");
				}
				if (g)
				{
					if (!e.HasOtherKey())
					{
						throw new PgpException(288, "Cannot export public key to PKCS1/PEM private key format.");
					}
					_encData = StringHelper2.al(ExportTraditionalPem(e.GetActiveKey(), h));
				}
				else
				{
					_encData = StringHelper2.al(ExportPkcs1(e.GetActiveKey()));
				}
			}
			else if (f.ToLower(CultureInfo.InvariantCulture).StartsWith("openssh", StringComparison.Ordinal))
			{
				// The default 72 is passed to ExportSshPublicKey unless StringHelper2.U splits the
				// format on '|' into more than one part, in which case the second part is parsed
				// with int.Parse. A split of "OpenSSH|64" into {"OpenSSH", "64"} would pass 64,
				// and a non-numeric part throws FormatException.
				int num = 72;
				if (e.GetActiveKey() == null)
				{
					throw new PgpException(288, "Cannot export certificate to OpenSSH format.");
				}
				if (g)
				{
					if (!e.HasOtherKey())
					{
						throw new PgpException(288, "Cannot export public key to OpenSSHPrivateKey format.");
					}
					string text2;
					// The private OpenSSH export takes its comment from the active key's own table
					// a, not from the "Comment" option used by the public form.
					if ((string)DictionaryHelper.Y(e.GetActiveKey().a, "comment") == null)
					{
						text2 = "";
					}
					else
					{
						text2 = (string)DictionaryHelper.Y(e.GetActiveKey().a, "comment");
					}
					_encData = StringHelper2.al(ExportOpenSshPrivateKey(e.GetActiveKey(), h, text2));
				}
				else
				{
					string[] array = StringHelper2.U(f, "|", true);
					if (array.Length > 1)
					{
						num = int.Parse(array[1]);
					}
					_encData = StringHelper2.al(ExportSshPublicKey(e.GetActiveKey(), false, num, text));
				}
			}
			else if (f.ToLower(CultureInfo.InvariantCulture).StartsWith("ssh2publickey", StringComparison.Ordinal))
			{
				// The SSH2 public export shares the 72 default and the '|' handling, but it
				// ignores g and passes true to ExportSshPublicKey.
				int num2 = 72;
				if (e.GetActiveKey() == null)
				{
					throw new PgpException(288, "Cannot export certificate to SSH2PublicKey format.");
				}
				string[] array2 = StringHelper2.U(f, "|", true);
				if (array2.Length > 1)
				{
					num2 = int.Parse(array2[1]);
				}
				_encData = StringHelper2.al(ExportSshPublicKey(e.GetActiveKey(), true, num2, text));
			}
			else if (f.ToLower(CultureInfo.InvariantCulture).StartsWith("ssh2privatekey", StringComparison.Ordinal))
			{
				// The SSH2 private export also ignores g; it always writes the key through
				// ExportSshEncryptedKey with h, and it does not consult HasOtherKey.
				int num3 = 72;
				if (e.GetActiveKey() == null)
				{
					throw new PgpException(288, "Cannot export certificate to SSH2PublicKey format.");
				}
				string[] array3 = StringHelper2.U(f, "|", true);
				if (array3.Length > 1)
				{
					num3 = int.Parse(array3[1]);
				}
				_encData = StringHelper2.al(ExportSshEncryptedKey(e.GetActiveKey(), num3, text, h));
			}
			else if (StringHelper2.GM(f, "JWK"))
			{
				if (e.GetActiveKey() == null)
				{
					throw new PgpException(288, "Cannot export certificate to JWK format.");
				}
				// The "CertAttrs" option is assigned to the active key before the private-key
				// check, so the assignment happens even when the call then throws. Both branches
				// call ExportJwk with g; the private branch only adds the HasOtherKey check.
				e.GetActiveKey().a = (Hashtable)DictionaryHelper.Y(i, "CertAttrs");
				if (g)
				{
					if (!e.HasOtherKey())
					{
						throw new PgpException(288, "Cannot export public key to JWK private key format.");
					}
					_encData = StringHelper2.al(ExportJwk(e.GetActiveKey(), g));
				}
				else
				{
					_encData = StringHelper2.al(ExportJwk(e.GetActiveKey(), g));
				}
			}
			else
			{
				// PPK is the last recognised name. It always writes the private key, whatever g
				// says, and it requires HasOtherKey.
				if (!StringHelper2.GM(f, "PPK"))
				{
					throw new PgpException(292, "Unsupported export format: " + f);
				}
				if (e.GetActiveKey() == null)
				{
					throw new PgpException(288, "Cannot export certificate to PPK format.");
				}
				if (!e.HasOtherKey())
				{
					throw new PgpException(288, "Cannot export public key to PPK format.");
				}
				_encData = ExportPuttyKey(e.GetActiveKey(), h, text);
			}
			return _encData;
		}

		/// <summary>
		/// Generates a new key for the algorithm name e and records its family in gnu: 1 for RSA, 2
		/// for DSA, 3 for ECDSA, and 4 for both the Ed and X names. The size f is used only for RSA
		/// and DSA. The curve-based branches map the exact name to a curve number for
		/// CryptoEngine.CreateEdCurve. Any unlisted name throws CryptographicException, even one
		/// that starts with a known prefix, such as "ECDSA_P999".
		/// </summary>
		public static AsymmetricKey BuildKeyFromAlgorithm(string e, int f)
		{
			AsymmetricKey key = new AsymmetricKey();
			if (StringHelper2.GM(e, "RSA"))
			{
				RSAParameters pk = CryptoEngine.GenerateRsaParameters(f);
				key.gnu = 1;
				key.gnv = pk;
			}
			else if (StringHelper2.GM(e, "DSA"))
			{
				DSAParameters pk2 = CryptoEngine.GenerateDsaParameters(f);
				key.gnu = 2;
				key.t = pk2;
			}
			else if (e.ToUpper(CultureInfo.InvariantCulture).StartsWith("ECDSA", StringComparison.Ordinal))
			{
				// The numbers are not in list order; for example, secp256k1 is 10 and secp160k1 is
				// 7. The number, not the position in this chain, is what reaches CreateEdCurve.
				int num;
				if (StringHelper2.GM(e, "ECDSA_P256"))
				{
					num = 0;
				}
				else if (StringHelper2.GM(e, "ECDSA_P384"))
				{
					num = 1;
				}
				else if (StringHelper2.GM(e, "ECDSA_P521"))
				{
					num = 2;
				}
				else if (StringHelper2.GM(e, "ECDSA_secp256k1"))
				{
					num = 10;
				}
				else if (StringHelper2.GM(e, "ECDSA_secp224k1"))
				{
					num = 9;
				}
				else if (StringHelper2.GM(e, "ECDSA_secp192k1"))
				{
					num = 8;
				}
				else if (StringHelper2.GM(e, "ECDSA_secp160k1"))
				{
					num = 7;
				}
				else if (StringHelper2.GM(e, "ECDSA_BRAINPOOLP160R1"))
				{
					num = 11;
				}
				else if (StringHelper2.GM(e, "ECDSA_BRAINPOOLP192R1"))
				{
					num = 12;
				}
				else if (StringHelper2.GM(e, "ECDSA_BRAINPOOLP224R1"))
				{
					num = 13;
				}
				else if (StringHelper2.GM(e, "ECDSA_BRAINPOOLP256R1"))
				{
					num = 14;
				}
				else if (StringHelper2.GM(e, "ECDSA_BRAINPOOLP320R1"))
				{
					num = 15;
				}
				else if (StringHelper2.GM(e, "ECDSA_BRAINPOOLP384R1"))
				{
					num = 16;
				}
				else if (StringHelper2.GM(e, "ECDSA_BRAINPOOLP512R1"))
				{
					num = 17;
				}
				else if (StringHelper2.GM(e, "ECDSA_BRAINPOOLP160T1"))
				{
					num = 18;
				}
				else if (StringHelper2.GM(e, "ECDSA_BRAINPOOLP192T1"))
				{
					num = 19;
				}
				else if (StringHelper2.GM(e, "ECDSA_BRAINPOOLP224T1"))
				{
					num = 20;
				}
				else if (StringHelper2.GM(e, "ECDSA_BRAINPOOLP256T1"))
				{
					num = 21;
				}
				else if (StringHelper2.GM(e, "ECDSA_BRAINPOOLP320T1"))
				{
					num = 22;
				}
				else if (StringHelper2.GM(e, "ECDSA_BRAINPOOLP384T1"))
				{
					num = 23;
				}
				else
				{
					if (!StringHelper2.GM(e, "ECDSA_BRAINPOOLP512T1"))
					{
						throw new CryptographicException("Unsupported public key algorithm.");
					}
					num = 24;
				}
				EcKey pk3 = CryptoEngine.CreateEdCurve(num);
				key.gnu = 3;
				key.p = pk3;
			}
			else if (e.ToUpper(CultureInfo.InvariantCulture).StartsWith("ED", StringComparison.Ordinal))
			{
				int num2;
				if (StringHelper2.GM(e, "Ed25519"))
				{
					num2 = 3;
				}
				else
				{
					if (!StringHelper2.GM(e, "Ed448"))
					{
						throw new CryptographicException("Unsupported public key algorithm.");
					}
					num2 = 4;
				}
				EcKey pk4 = CryptoEngine.CreateEdCurve(num2);
				key.gnu = 4;
				key.gnw = pk4;
			}
			else
			{
				// The Ed and X branches both store into gnw with gnu 4, so here they differ only
				// in the curve number passed: 3 and 4 for Ed, 5 and 6 for X.
				if (!e.ToUpper(CultureInfo.InvariantCulture).StartsWith("X", StringComparison.Ordinal))
				{
					throw new CryptographicException("Unsupported public key algorithm.");
				}
				int num3;
				if (StringHelper2.GM(e, "X25519"))
				{
					num3 = 5;
				}
				else
				{
					if (!StringHelper2.GM(e, "X448"))
					{
						throw new CryptographicException("Unsupported public key algorithm.");
					}
					num3 = 6;
				}
				EcKey pk5 = CryptoEngine.CreateEdCurve(num3);
				key.gnu = 4;
				key.gnw = pk5;
			}
			return key;
		}

		/// <summary>
		/// Only e[0] is tested, so at most one leading zero byte is dropped; an empty array throws
		/// IndexOutOfRangeException at that test.
		/// </summary>
		private static byte[] TrimLeadingZero(byte[] e)
		{
			byte[] result;
			if (e[0] == 0)
			{
				result = StringHelper2.W(e, 1, e.Length - 1);
			}
			else
			{
				result = e;
			}
			return result;
		}

		/// <summary>
		/// Returns the identifier held as the first element of the first top-level element. That
		/// element must carry tag 48 (SEQUENCE), and its own first element must carry tag 6 (OBJECT
		/// IDENTIFIER). Any other layout, and any exception while reading, gives "" instead of an
		/// error, so callers must treat "" as unknown.
		/// </summary>
		public static string GetPrivateKeyAlgorithmOid(byte[] e)
		{
			string result;
			try
			{
				Asn1Validator reader = new Asn1Validator(e);
				reader.qX();
				if (reader.qN() > 0 && reader.jj(0).gln == 48)
				{
					reader.jj(0).qX();
					if (reader.jj(0).qN() > 0 && reader.jj(0).jj(0).gln == 6)
					{
						result = reader.jj(0).jj(0).qq();
						return result;
					}
				}
			}
			catch (Exception)
			{
			}
			result = "";
			return result;
		}

		/// <summary>
		/// Performs the same lookup one position later. The top level needs at least two elements,
		/// tag 2 (INTEGER) followed by tag 48 (SEQUENCE), and the identifier is read from the start
		/// of that SEQUENCE. Failures also return "".
		/// </summary>
		public static string GetPublicKeyAlgorithmOid(byte[] e)
		{
			string result;
			try
			{
				Asn1Validator reader = new Asn1Validator(e);
				reader.qX();
				if (reader.qN() >= 2 && reader.jj(0).gln == 2 && reader.jj(1).gln == 48)
				{
					reader.jj(1).qX();
					if (reader.jj(1).qN() > 0 && reader.jj(1).jj(0).gln == 6)
					{
						result = reader.jj(1).jj(0).qq();
						return result;
					}
				}
			}
			catch (Exception)
			{
			}
			result = "";
			return result;
		}

		/// <summary>
		/// Maps an identifier string to the family codes that BuildKeyFromAlgorithm writes to gnu.
		/// Two strings map to 1 and four map to 4. Anything unrecognised, including the "" returned
		/// by the lookups above, gives 0, and a null e throws NullReferenceException.
		/// </summary>
		public static int GetAlgorithmIdFromOid(string e)
		{
			int result;
			if (e.Equals("1.2.840.113549.1.1.1") || e.Equals("1.2.840.113549.1.1.10"))
			{
				result = 1;
			}
			else if (e.Equals("1.2.840.10040.4.1"))
			{
				result = 2;
			}
			else if (e.Equals("1.2.840.10045.2.1"))
			{
				result = 3;
			}
			else if (e.Equals("1.3.101.112") || e.Equals("1.3.101.113"))
			{
				result = 4;
			}
			else if (e.Equals("1.3.101.110") || e.Equals("1.3.101.111"))
			{
				result = 4;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Parses e with DerSequenceBuilder.b and writes one text block per entry of builder.j in
		/// reverse order, each followed by CRLF. For entries [c0, c1, c2] the output is c2, c1, c0,
		/// and an empty list gives "".
		/// </summary>
		public static string EncodeCertificateChainPem(byte[] e)
		{
			StringBuilder stringBuilder = new StringBuilder();
			DerSequenceBuilder builder = new DerSequenceBuilder();
			builder.b(e);
			ObjectList2 j = builder.j;
			for (int i = j.Count - 1; i >= 0; i--)
			{
				global::Certificate certificate = (global::Certificate)j[i];
				Certificate cert = new Certificate(certificate.A());
				stringBuilder.Append(StringHelper2.Uz(cert.Lk()) + "\r\n");
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Starts the chain with e and searches e.Z() for a certificate that VerifyCertificate
		/// accepts against the current one. Each hit goes into chain through TC with index 0 and
		/// becomes current. The scan ends when a full pass finds nothing, or at once on a
		/// CryptographicException. The collected entries are then wrapped one by one and encoded by
		/// builder.A().
		/// </summary>
		public static byte[] BuildCertificateChainPkcs7(Certificate e)
		{
			DerSequenceBuilder builder = new DerSequenceBuilder();
			Certificate[] array = e.Z();
			ObjectList2 chain = new ObjectList2();
			chain.Add(e);
			Certificate current = e;
			for (int i = 0; i < array.Length; i++)
			{
				Certificate candidate = array[i];
				// Candidates for which StringHelper2.GG returns true against the current
				// certificate's LW() are never passed to VerifyCertificate.
				if (!StringHelper2.GG(current.LW(), candidate.LW()))
				{
					try
					{
						if (VerifyCertificate(current.LW(), candidate.LW()))
						{
							chain.TC(candidate, 0);
							current = candidate;
							// Setting i to -1 makes the next pass start again at array[0], because
							// an entry listed before the one just found may verify against the new
							// current certificate.
							i = -1;
						}
					}
					catch (CryptographicException)
					{
						break;
					}
				}
			}
			// Entries reach builder.j in the order that chain has after the search.
			for (int i = 0; i < chain.Count; i++)
			{
				Certificate candidate = (Certificate)chain[i];
				global::Certificate certificate = new global::Certificate();
				certificate.b(candidate.LW());
				builder.j.Add(certificate);
			}
			return builder.A();
		}

		/// <summary>
		/// Appends e to g, then repeatedly searches a private copy of f for a certificate whose
		/// jC() matches the current js() under DnEquals and that VerifyCertificate accepts. Each
		/// match is appended to g, becomes current and is removed from the copy, so no certificate
		/// is used twice and the loop must end. The walk stops when current.kH() is true or nothing
		/// matches, and f itself is never modified.
		/// </summary>
		public static void BuildChain(Certificate e, List<Certificate> f, ObjectList2 g)
		{
			g.Add(e);
			if (f != null && f.Count != 0)
			{
				List<Certificate> list = new List<Certificate>();
				list.AddRange(f);
				Certificate current = e;
				while (true)
				{
					if (!current.kH())
					{
						int i;
						for (i = 0; i < list.Count; i++)
						{
							Certificate candidate = list[i];
							try
							{
								if (DnEquals(candidate.jC(), current.js()) && VerifyCertificate(current.LW(), candidate.LW()))
								{
									current = candidate;
									g.Add(candidate);
									break;
								}
							}
							catch (CryptographicException)
							{
								// A CryptographicException leaves i on the candidate that threw.
								// The code below then removes that candidate, and the search
								// restarts from the same current certificate instead of stopping.
								break;
							}
						}
						// Reaching the end of the copy means no issuer was found for current,
						// which ends the walk.
						if (i >= list.Count)
						{
							break;
						}
						list.RemoveAt(i);
						continue;
					}
					break;
				}
			}
		}

		/// <summary>
		/// Extends e in place with what BuildChain finds above e's last element, skipping chain[0]
		/// because it is that element. Returns false and leaves e unchanged when f is null or
		/// empty, when last.kH() is true, or when nothing is found. e must be non-empty, because
		/// e[e.Count - 1] throws otherwise.
		/// </summary>
		public static bool AppendIssuers(List<Certificate> e, List<Certificate> f)
		{
			Certificate last = e[e.Count - 1];
			bool result;
			if (f != null && f.Count != 0 && !last.kH())
			{
				ObjectList2 chain = new ObjectList2();
				BuildChain(last, f, chain);
				if (chain.Count > 1)
				{
					for (int i = 1; i < chain.Count; i++)
					{
						e.Add((Certificate)chain[i]);
					}
					result = true;
				}
				else
				{
					result = false;
				}
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Works like AppendIssuers but without the kH() test, and with a fallback when no issuer
		/// can be appended. The fallback truncates e after the member nearest its end that equals
		/// some entry of f on jC(), js() and kA(). For example, e = [A, B, C] with B matching
		/// becomes [A, B] and the method returns true. f must not be null, because f.Count is read
		/// first.
		/// </summary>
		public static bool ExtendChainToTrusted(List<Certificate> e, List<Certificate> f)
		{
			bool result;
			if (f.Count == 0)
			{
				result = false;
			}
			else
			{
				Certificate last = e[e.Count - 1];
				ObjectList2 chain = new ObjectList2();
				BuildChain(last, f, chain);
				if (chain.Count > 1)
				{
					for (int i = 1; i < chain.Count; i++)
					{
						e.Add((Certificate)chain[i]);
					}
					result = true;
				}
				else
				{
					// Scanning from the end means the match nearest the end wins, so as few
					// entries as possible are removed.
					for (int i = e.Count - 1; i >= 0; i--)
					{
						Certificate member = e[i];
						int j;
						for (j = 0; j < f.Count; j++)
						{
							Certificate trusted = f[j];
							if (DnEquals(member.jC(), trusted.jC()) && DnEquals(member.js(), trusted.js()) && member.kA().Equals(trusted.kA()))
							{
								for (int k = e.Count - 1; k > i; k--)
								{
									e.RemoveAt(k);
								}
								return true;
							}
						}
					}
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Requires kA() to be equal under Equals and both jC() and js() to be equal under
		/// DnEquals. kA() is tested first, and the &amp;&amp; chain stops at the first mismatch.
		/// </summary>
		public static bool IsSameCertificate(Certificate e, Certificate f)
		{
			return e.kA().Equals(f.kA()) && DnEquals(e.jC(), f.jC()) && DnEquals(e.js(), f.js());
		}

		/// <summary>
		/// Two nulls count as equal and a single null as different. Otherwise both arrays become
		/// BigNumber values built with a first argument of 1 and are compared with Equals, not byte
		/// by byte.
		/// </summary>
		public static bool AreKeyDataEqual(byte[] e, byte[] f)
		{
			bool result;
			if (e == null && f == null)
			{
				result = true;
			}
			else if (e == null || f == null)
			{
				result = false;
			}
			else
			{
				BigNumber first = new BigNumber(1, e);
				BigNumber value = new BigNumber(1, f);
				result = first.Equals(value);
			}
			return result;
		}

		/// <summary>
		/// Reads fields from reader strictly in this order: a value from c() that is discarded, the
		/// field that becomes the AlgorithmIdentifier2, coefficients A and B with an optional
		/// further value, the point, the order, and an optional last number. Each read consumes the
		/// next field, so reordering the calls would misread every later one.
		/// </summary>
		public static AlgorithmIdentifier ParseEcKeyInfo(byte[] e)
		{
			AlgorithmIdentifier result = null;
			Asn1Validator reader = new Asn1Validator(e);
			reader.c();
			Asn1Validator oidReader = new Asn1Validator(reader.Z());
			oidReader.qM();
			byte[] oidBytes = oidReader.Z();
			BigNumber oid = new BigNumber(1, oidBytes);
			AlgorithmIdentifier2 algorithm = new AlgorithmIdentifier2(oid);
			Asn1Validator curveReader = new Asn1Validator(reader.Z());
			byte[] bytes = curveReader.Z();
			BigNumber coefficientA = new BigNumber(1, bytes);
			byte[] bytes2 = curveReader.Z();
			BigNumber coefficientB = new BigNumber(1, bytes2);
			byte[] array = null;
			if (!curveReader.I())
			{
				array = curveReader.qK();
			}
			EcPrivateKeyParams curve = new EcPrivateKeyParams(algorithm, coefficientA, coefficientB, array);
			byte[] array2 = reader.Z();
			// The point must start with byte 4 and then split evenly. A 65-byte value gives num =
			// 32, with X from bytes 1 to 32 and Y from bytes 33 to 64. Any other first byte throws
			// PgpException.
			int num = (array2.Length - 1) / 2;
			byte[] array3 = new byte[num];
			byte[] array4 = new byte[num];
			if (array2[0] == 4)
			{
				ArrayUtil.U(array2, 1, array3, 0, num);
				ArrayUtil.U(array2, 1 + num, array4, 0, num);
			}
			else
			{
				throw new PgpException("Unsupported ECPoint format.");
			}
			EcPoint point = new EcPoint(new BigNumber(1, array3), new BigNumber(1, array4));
			BigNumber order = new BigNumber(1, reader.Z());
			// num2 stays 1 unless reader.I() is false, in which case the next value from c()
			// replaces it.
			int num2 = 1;
			if (!reader.I())
			{
				num2 = reader.c();
			}
			result = new AlgorithmIdentifier(curve, point, order, num2);
			return result;
		}

		/// <summary>
		/// Proceeds only if e contains DSAKeyValue, RSAKeyValue or X509Data as an ordinal,
		/// case-sensitive substring. It then walks the parsed nodes, using pending as a stack,
		/// adding certificates to f and RSA or DSA keys to g. A node matching one of those names is
		/// consumed whole; any other node pushes every node.LO(i) so the walk continues below it.
		/// Finding nothing throws PgpException 271.
		/// </summary>
		public static void ParseXmlKey(string e, ObjectList2 f, ObjectList2 g)
		{
			if (e.IndexOf("DSAKeyValue", StringComparison.Ordinal) >= 0 || e.IndexOf("RSAKeyValue", StringComparison.Ordinal) >= 0 || e.IndexOf("X509Data", StringComparison.Ordinal) >= 0)
			{
				DavXmlReader xmlReader = new DavXmlReader(null, new object());
				xmlReader.qm(true);
				xmlReader.due(e);
				ObjectList2 pending = new ObjectList2();
				if (xmlReader.hyg != null)
				{
					pending.Add(xmlReader.hyg);
				}
				while (pending.Count > 0)
				{
					// Taking from the end makes the walk depth-first. Items are pushed in index
					// order, so the last one pushed is handled first, and results among siblings
					// reach f and g in reverse order.
					XmlElement node = (XmlElement)pending[pending.Count - 1];
					pending.RemoveAt(pending.Count - 1);
					if (node.q("X509Data"))
					{
						XmlElement certNode = node.LS("X509Certificate");
						if (certNode != null)
						{
							f.Add(new CertificateEntry(StringHelper2.p(certNode.Cb())));
						}
					}
					else if (node.q("RSAKeyValue"))
					{
						AsymmetricKey rsaKey = new AsymmetricKey();
						rsaKey.gnu = 1;
						// Names not listed here are ignored, and a missing name leaves that
						// RSAParameters field unset. DSAKeyValue is read the same way for P, Q, G,
						// Y and X.
						for (int i = 0; i < node.CN(); i++)
						{
							XmlElement child = node.LO(i);
							if (child.q("Modulus"))
							{
								rsaKey.gnv.Modulus = StringHelper2.p(child.Cb());
							}
							else if (child.q("Exponent"))
							{
								rsaKey.gnv.Exponent = StringHelper2.p(child.Cb());
							}
							else if (child.q("D"))
							{
								rsaKey.gnv.D = StringHelper2.p(child.Cb());
							}
							else if (child.q("P"))
							{
								rsaKey.gnv.P = StringHelper2.p(child.Cb());
							}
							else if (child.q("Q"))
							{
								rsaKey.gnv.Q = StringHelper2.p(child.Cb());
							}
							else if (child.q("DP"))
							{
								rsaKey.gnv.DP = StringHelper2.p(child.Cb());
							}
							else if (child.q("DQ"))
							{
								rsaKey.gnv.DQ = StringHelper2.p(child.Cb());
							}
							else if (child.q("InverseQ"))
							{
								rsaKey.gnv.InverseQ = StringHelper2.p(child.Cb());
							}
						}
						g.Add(rsaKey);
					}
					else if (node.q("DSAKeyValue"))
					{
						AsymmetricKey dsaKey = new AsymmetricKey();
						dsaKey.gnu = 2;
						for (int i = 0; i < node.CN(); i++)
						{
							XmlElement child = node.LO(i);
							if (child.q("P"))
							{
								dsaKey.t.P = StringHelper2.p(child.Cb());
							}
							else if (child.q("Q"))
							{
								dsaKey.t.Q = StringHelper2.p(child.Cb());
							}
							else if (child.q("G"))
							{
								dsaKey.t.G = StringHelper2.p(child.Cb());
							}
							else if (child.q("Y"))
							{
								dsaKey.t.Y = StringHelper2.p(child.Cb());
							}
							else if (child.q("X"))
							{
								dsaKey.t.X = StringHelper2.p(child.Cb());
							}
						}
						g.Add(dsaKey);
					}
					else
					{
						for (int i = 0; i < node.CN(); i++)
						{
							pending.Add(node.LO(i));
						}
					}
				}
				// The substring test above can pass on text that yields no certificate or key, for
				// instance when the name appears only inside a text value, so emptiness is checked
				// again here.
				if (f.Count <= 0 && g.Count <= 0)
				{
					throw new PgpException(271, "Cannot open certificate store: XML encoding method is unknown.");
				}
			}
			else
			{
				throw new PgpException(271, "Cannot open certificate store: XML encoding method is unknown.");
			}
		}

		/// <summary>
		/// Returns the index of the entry whose ToPemString text matches the filter f, or -1. Null
		/// entries are skipped. A null, empty or "*" filter selects the first non-null entry.
		/// Otherwise the first entry accepted by DnContains, either raw or after
		/// NormalizeDistinguishedName, returns at once. Failing that, the first entry whose text
		/// contains f case-insensitively is remembered and returned after the loop.
		/// </summary>
		public static int FindCertificateIndex(ObjectList2 e, string f)
		{
			int result;
			if (e.Count == 0)
			{
				result = -1;
			}
			else
			{
				int num = -1;
				for (int i = 0; i < e.Count; i++)
				{
					if (e[i] != null)
					{
						PrivateKeyInfo keyInfo = (PrivateKeyInfo)e[i];
						string text = ToPemString(keyInfo.iey.T.M.c);
						if (f == null || f.Length == 0 || f.Equals("*"))
						{
							result = i;
							return result;
						}
						if (DnContains(text, f) || DnContains(NormalizeDistinguishedName(text), NormalizeDistinguishedName(f)))
						{
							result = i;
							return result;
						}
						// num keeps only the first loose match, but a later DnContains match still
						// wins. For example, a loose match at index 0 and a DnContains match at
						// index 2 return 2.
						if (num < 0)
						{
							if (text.ToLower(CultureInfo.InvariantCulture).Contains(f.ToLower(CultureInfo.InvariantCulture)) || NormalizeDistinguishedName(text).ToLower(CultureInfo.InvariantCulture).Contains(NormalizeDistinguishedName(f.ToLower(CultureInfo.InvariantCulture))))
							{
								num = i;
							}
						}
					}
				}
				result = num;
			}
			return result;
		}

		/// <summary>
		/// Places the text from f up to the next CR or LF into g[0] through StringHelper2.Cg, and
		/// returns where the following line starts. CRLF is skipped as one break, while a lone CR
		/// or LF counts as one character. For "AB\r\nCD", starting at 0 stops at index 2 and
		/// returns 4; starting at 4 reaches the end and returns 6, the string length.
		/// </summary>
		private static int ReadPemLine(string e, int f, string[] g)
		{
			g[0] = "";
			int i;
			for (i = f; i < e.Length; i++)
			{
				if (e[i] == '\r' || e[i] == '\n')
				{
					break;
				}
			}
			g[0] = StringHelper2.Cg(e, f, i);
			int result;
			if (i + 1 < e.Length && e[i] == '\r' && e[i + 1] == '\n')
			{
				result = i + 2;
			}
			else if (i < e.Length)
			{
				result = i + 1;
			}
			else
			{
				result = i;
			}
			return result;
		}

		/// <summary>
		/// Accepts only A-Z, a-z, 0-9, '+' and '/', with '=' allowed only as the final character or
		/// the final two. An empty string returns true. "QQ==" passes at index 2 because e[3] is
		/// also '=', while "Q=Q" fails. Length and whitespace are not checked.
		/// </summary>
		private static bool IsBase64String(string e)
		{
			bool result = true;
			for (int num = 0; num < e.Length; num++)
			{
				char c = e[num];
				if (c == '/' || c == '+' || (c >= '0' && c <= '9') || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'))
				{
					continue;
				}
				if (c == '=' && num + 1 == e.Length)
				{
					result = true;
					break;
				}
				if (c == '=' && num + 2 == e.Length && e[num + 1] == '=')
				{
					result = true;
					break;
				}
				result = false;
				break;
			}
			return result;
		}

		/// <summary>
		/// Returns the first index at or after f that is not a space, tab, CR or LF, or e.Length
		/// when only such characters remain. An f already at or past the end is returned unchanged.
		/// </summary>
		private static int SkipWhitespace(string e, int f)
		{
			while (f < e.Length && (e[f] == ' ' || e[f] == '\t' || e[f] == '\r' || e[f] == '\n'))
			{
				f++;
			}
			return f;
		}
	}
}
