/*
 * Opens a password-protected key store. Load checks the outer structure, compares a stored HMAC
 * against one computed over the protected block, and decrypts that block. It then hands each
 * stored entry to ReadEntry, which fills the certificate and private-key lists. Every key comes
 * from DeriveKey, which runs PBKDF2 over the stored password followed by a purpose label, so the
 * integrity key and each encryption key are derived from different inputs. LeafCertificate and
 * Store are filled only by a successful Load.
 */
namespace QueryRewriting
{
	using global::System;
	using global::System.IO;
	using global::System.Security;
	using global::System.Security.Cryptography;
	using global::System.Runtime.InteropServices;
	internal sealed class BcfksStoreLoader
	{
		/// <summary>
		/// ReadEntry adds each certificate of a private-key entry here. ReadPrivateKey adds each
		/// decrypted private key to PrivateKeys as a PEM string.
		/// </summary>
		public ObjectList2 Certificates = new ObjectList2();
		public ObjectList2 PrivateKeys = new ObjectList2();
		public byte[] RawData = CryptoSettings.EmptyBytes;
		public CertificateEntry LeafCertificate = null;
		public AsymmetricKey Store = null;
		private string password = "";
		private string keyAlgorithmOid = "";
		public BcfksStoreLoader()
		{
		}
		public void Load(byte[] d, string e)
		{
			Asn1Validator f;
			AlgorithmIdentifier3 g;
			string h;
			byte[] i;
			AlgorithmIdentifier3 j;
			string k;
			byte[] l;
			byte[] m;
			byte[] o;
			int p;
			string q;
			string r;
			int u;
			bool x = d != null && d.Length != 0;
			if (!x)
			{
				return;
			}
			this.password = e;
			f = new Asn1Validator(d);
			f.Parse();
			// The outer element needs at least two children: the protected block (algorithm
			// identifier plus encrypted octets) and the integrity block, which must hold exactly
			// three children.
			x = f.ChildCount() >= 2;
			if (!x)
			{
				throw new PgpException(447, "No more data.");
			}
			f.Child(0).Parse();
			x = f.Child(0).ChildCount() == 2;
			if (!x)
			{
				throw new PgpException(447, "No more data.");
			}
			g = new AlgorithmIdentifier3();
			g.Decode(f.Child(0).Child(0).GetEncoded());
			h = g.Oid.Value;
			x = h.Equals("1.2.840.113549.1.5.13");
			if (!x)
			{
				throw new PgpException("BCFKS KeyStore cannot recognize protection algorithm.");
			}
			f.Child(0).Child(1).Parse();
			i = f.Child(0).Child(1).GetOctets();
			f.Child(1).Parse();
			x = f.Child(1).ChildCount() == 3;
			if (!x)
			{
				throw new PgpException(447, "No more data.");
			}
			j = new AlgorithmIdentifier3();
			j.Decode(f.Child(1).Child(0).GetEncoded());
			k = j.Oid.Value;
			j = new AlgorithmIdentifier3();
			j.Decode(f.Child(1).Child(1).GetEncoded());
			f.Child(1).Child(2).Parse();
			l = f.Child(1).Child(2).GetOctets();
			// The MAC covers the raw encoding of the whole protected block and is compared before
			// any decryption. Altered bytes or a different password therefore stop here with the
			// corruption message.
			m = this.ComputeMac(f.Child(0).Raw, k, j);
			x = StringHelper2.BytesEqual(l, m);
			if (!x)
			{
				throw new PgpException("BCFKS KeyStore corrupted: MAC calculation failed.");
			}
			// The store key uses the label STORE_ENCRYPTION. DecryptData returns null instead of
			// throwing, which is turned into an exception just below.
			o = this.DecryptData(i, "STORE_ENCRYPTION", g.Parameters);
			x = !(o == null);
			if (!x)
			{
				throw new PgpException("Decrypted failed.");
			}
			f = new Asn1Validator(o);
			f.Parse();
			p = f.Child(0).ToInt();
			q = StringHelper2.ToAsciiString(f.Child(2).GetOctets());
			r = StringHelper2.ToAsciiString(f.Child(3).GetOctets());
			f.Child(4).Parse();
			for (u = 0; u < f.Child(4).ChildCount(); u++)
			{
				f.Child(4).Child(u).Parse();
				this.ReadEntry(f.Child(4).Child(u));
			}
			this.RawData = d;
			// The first certificate added becomes the leaf, so entry order decides it. A store
			// without certificates throws here after RawData has already been set.
			this.LeafCertificate = ((this.Certificates.Count == 0) ? null : new CertificateEntry((PrivateKeyInfo) this.Certificates[0]));
			x = !(this.LeafCertificate == null);
			if (!x)
			{
				throw new PgpException("error");
			}
			this.Store = new AsymmetricKey();
			// PrivateKeys is indexed directly, so the store must contain at least one private-key
			// entry.
			KeyFormatter.LoadPemKey(this.Store, (string) this.PrivateKeys[0]);
		}

		/// <summary>
		/// Reads one entry by position: child 0 is the type number and child 4 the payload. A sixth
		/// child is read as UTF-8 only when exactly six are present. Types 1 and 3 carry an
		/// encrypted private key followed by a certificate list, types 2 and 4 go to ReadSecretKey,
		/// and any other type throws.
		/// </summary>
		private void ReadEntry(Asn1Validator d)
		{
			int e = d.Child(0).ToInt();
			string f = StringHelper2.ToUtf8String(d.Child(1).GetOctets());
			string g = StringHelper2.ToAsciiString(d.Child(2).GetOctets());
			string h = StringHelper2.ToAsciiString(d.Child(3).GetOctets());
			byte[] i = d.Child(4).GetOctets();
			string j = "";
			Asn1Validator k;
			int l;
			PrivateKeyInfo m;
			Asn1Validator o;
			bool p = !(d.ChildCount() == 6);
			if (!p)
			{
				j = StringHelper2.ToUtf8String(d.Child(5).GetOctets());
			}
			p = e != 1 && !(e == 3);
			if (!p)
			{
				k = new Asn1Validator(i);
				k.Parse();
				k.Child(0).Parse();
				this.ReadPrivateKey(k.Child(0));
				k.Child(1).Parse();
				for (l = 0; l < k.Child(1).ChildCount(); l++)
				{
					m = new PrivateKeyInfo();
					m.Decode(k.Child(1).Child(l).GetEncoded());
					this.Certificates.Add(m);
				}
			}
			else
			{
				p = e != 2 && !(e == 4);
				if (!p)
				{
					o = new Asn1Validator(i);
					o.Parse();
					this.ReadSecretKey(o);
				}
				else
				{
					throw new PgpException("BCFKS KeyStore unable to recover secret key: type not recognized");
				}
			}
		}
		private void ReadSecretKey(Asn1Validator d)
		{
			AlgorithmIdentifier3 e = new AlgorithmIdentifier3();
			e.Decode(d.Child(0).GetEncoded());
			string f = e.Oid.Value;
			bool g = f.Equals("1.2.840.113549.1.5.13");
			if (!g)
			{
				throw new PgpException("BCFKS KeyStore cannot recognize protection algorithm.");
			}
			byte[] h = d.Child(1).GetOctets();
			byte[] i = this.DecryptData(h, "SECRET_KEY_ENCRYPTION", e.Parameters);
			Asn1Validator j = new Asn1Validator(i);
			j.ParseNested();
			string k = j.Child(0).GetOid();
			byte[] l = j.Child(1).GetOctets();
		}
		private void ReadPrivateKey(Asn1Validator d)
		{
			AlgorithmIdentifier3 e = new AlgorithmIdentifier3();
			e.Decode(d.Child(0).GetEncoded());
			string f = e.Oid.Value;
			bool g = f.Equals("1.2.840.113549.1.5.13");
			if (!g)
			{
				throw new PgpException("BCFKS KeyStore cannot recognize protection algorithm.");
			}
			byte[] h = d.Child(1).GetOctets();
			byte[] i = this.DecryptData(h, "PRIVATE_KEY_ENCRYPTION", e.Parameters);
			PrivateKeyInfoReader j = new PrivateKeyInfoReader();
			j.Decode(i);
			this.keyAlgorithmOid = j.PrivateKeyAlgorithm.Oid.Value;
			this.PrivateKeys.Add(StringHelper2.GetString(StringHelper2.WrapPem(j.GetEncoded(), "PRIVATE KEY")));
		}
		/// <summary>
		/// Derives the integrity key and returns the HMAC of d. The derivation OID in f is checked
		/// before the try block and throws if unrecognised. Its parameters give salt, iteration
		/// count, an optional key length and the PRF passed to DeriveKey.
		/// </summary>
		private byte[] ComputeMac(byte[] d, string e, AlgorithmIdentifier3 f)
		{
			byte[] g = null;
			int h = 0;
			int i = 0;
			AlgorithmIdentifier3 j = new AlgorithmIdentifier3();
			Asn1Validator k;
			byte[] m;
			bool o = !f.Oid.Value.Equals("1.2.840.113549.1.5.12");
			if (!o)
			{
				k = new Asn1Validator(f.Parameters.GetEncoded());
				k.ParseNested();
				g = k.Child(0).GetOctets();
				h = k.Child(1).ToInt();
				// With three parameters, i keeps its initial 0. With four, the key length is third
				// and the PRF fourth.
				o = !(k.ChildCount() == 3);
				if (!o)
				{
					j.Decode(k.Child(2).GetEncoded());
				}
				else
				{
					o = !(k.ChildCount() == 4);
					if (!o)
					{
						i = k.Child(2).ToInt();
						j.Decode(k.Child(3).GetEncoded());
					}
				}
			}
			else
			{
				throw new PgpException("BCFKS KeyStore: unrecognized MAC PBKD.");
			}
			try
			{
				o = !e.Equals("1.2.840.113549.2.11");
				if (!o)
				{
					m = CryptoEngine.ComputeHmac("HMACSHA512", this.DeriveKey("INTEGRITY_CHECK", g, h, i, j.Oid.Value), d);
				}
				else
				{
					throw new PgpException("HMAC algorithm \"" + e + "\" is not supported.");
				}
			}
			catch (System.Exception)
			{
				// Any failure inside the try block, including the unsupported-HMAC exception
				// thrown there, ends as null instead of an exception.
				m = null;
			}
			return m;
		}
		/// <summary>
		/// Decrypts d with AES-CCM. Child 0 of f gives the key derivation (salt, iterations,
		/// optional key length, PRF). Child 1 gives the cipher (nonce and an integer passed to
		/// SetNonce). Values not found keep their defaults.
		/// </summary>
		private byte[] DecryptData(byte[] d, string e, Asn1Object f)
		{
			byte[] g = null;
			int h = 0;
			// Derived key length in bytes when the KDF parameters have three elements, so such a
			// store gets a 32-byte key.
			int i = 32;
			AlgorithmIdentifier3 j = new AlgorithmIdentifier3();
			byte[] k = null;
			int l = 12;
			Asn1Validator m = new Asn1Validator(f.GetEncoded());
			m.ParseNested();
			byte[] r;
			bool u = !m.Child(0).Child(0).GetOid().Equals("1.2.840.113549.1.5.12");
			if (!u)
			{
				g = m.Child(0).Child(1).Child(0).GetOctets();
				h = m.Child(0).Child(1).Child(1).ToInt();
				u = !(m.Child(0).Child(1).ChildCount() == 3);
				if (!u)
				{
					j.Decode(m.Child(0).Child(1).Child(2).GetEncoded());
				}
				else
				{
					u = !(m.Child(0).Child(1).ChildCount() == 4);
					if (!u)
					{
						i = m.Child(0).Child(1).Child(2).ToInt();
						j.Decode(m.Child(0).Child(1).Child(3).GetEncoded());
					}
				}
			}
			u = !m.Child(1).Child(0).GetOid().Equals("2.16.840.1.101.3.4.1.47");
			if (!u)
			{
				k = m.Child(1).Child(1).Child(0).GetOctets();
				l = m.Child(1).Child(1).Child(1).ToInt();
			}
			byte[] o = this.DeriveKey(e, g, h, i, j.Oid.Value);
			try
			{
				CryptoEngine p = new CryptoEngine();
				p.InitSymmetric("aes-ccm", o, k, true, global::System.Security.Cryptography.CipherMode.ECB, global::System.Security.Cryptography.PaddingMode.None);
				p.SetNonce(k, l, new byte[0]);
				r = p.DecryptBlockData(d, 0, d.Length, true);
			}
			catch (System.Exception)
			{
				r = null;
			}
			return r;
		}
		/// <summary>
		/// Builds the PBKDF2 input as the UTF-16BE bytes of the password followed by those of label
		/// d. The PRF OID h picks HMACSHA512 or HMACSHA3_512; any other OID, or any exception,
		/// returns null. Example: password ab and label X give 00 61 00 62 00 00 00 58 00 00, ten
		/// bytes.
		/// </summary>
		private byte[] DeriveKey(string d, byte[] e, int f, int g, string h)
		{
			byte[] i = EncodeUtf16Be(this.password);
			byte[] j = EncodeUtf16Be(d);
			byte[] k = new byte[i.Length + j.Length];
			ArrayUtil.Copy(i, 0, k, 0, i.Length);
			ArrayUtil.Copy(j, 0, k, i.Length, j.Length);
			byte[] q = null;
			bool o = !h.Equals("1.2.840.113549.2.11");
			if (!o)
			{
				try
				{
					q = CryptoEngine.Pbkdf2Derive("HMACSHA512", k, e, f, g);
				}
				catch (System.Exception)
				{
					q = null;
				}
			}
			else
			{
				o = !h.Equals("2.16.840.1.101.3.4.2.16");
				if (!o)
				{
					try
					{
						q = CryptoEngine.Pbkdf2Derive("HMACSHA3_512", k, e, f, g);
					}
					catch (System.Exception)
					{
						q = null;
					}
				}
			}
			return q;
		}
		/// <summary>
		/// Writes each UTF-16 code unit high byte first. The array has room for one extra unit, so
		/// non-empty input ends with two zero bytes, while an empty string gives an empty array
		/// with no terminator.
		/// </summary>
		public static byte[] EncodeUtf16Be(string d)
		{
			byte[] e;
			int f;
			bool g = d.Length <= 0;
			if (!g)
			{
				byte[] h = new byte[(d.Length + 1) * 2];
				for (f = 0; f != d.Length; f++)
				{
					h[f * 2] = (byte) (d[f] >> 8);
					h[f * 2 + 1] = (byte) d[f];
				}
				e = h;
			}
			else
			{
				e = new byte[0];
			}
			return e;
		}
	}
}
