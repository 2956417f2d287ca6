/*
 * Loads a password-protected bundle of certificates and private keys. Load decodes the outer
 * structure and walks each content item, decrypting encrypted items through
 * DecryptWithPasswordFallback. ParseSafeContents then sorts the bags into certificate lists and
 * key lists kept in step by index, with key bags decrypted and re-encoded by ReadPrivateKey and
 * stored as PEM text. The first certificate becomes PrimaryCertificate, and Store receives the key
 * whose local key id matches a certificate's. EnsureStore and GetCertificateStore supply fallbacks
 * when none matched.
 */
namespace QueryRewriting
{
	using global::System;
	using global::System.IO;
	using global::System.Security;
	using global::System.Security.Cryptography;
	using global::System.Runtime.InteropServices;
	internal sealed class Pkcs12Loader
	{
		/// <summary>
		/// Each certificate bag adds one element to each of the three certificate lists, and each
		/// key bag one to each of the three key lists. Index i therefore names the same bag within
		/// a group, and an absent attribute is stored as the empty string.
		/// </summary>
		public ObjectList2 CertificateBags = new ObjectList2();
		public ObjectList2 CertLocalKeyIds = new ObjectList2();
		public ObjectList2 CertFriendlyNames = new ObjectList2();
		public ObjectList2 KeyValues = new ObjectList2();
		public ObjectList2 KeyLocalKeyIds = new ObjectList2();
		public ObjectList2 KeyFriendlyNames = new ObjectList2();
		public byte[] LoadedData = CryptoSettings.EmptyBytes;
		public CertificateEntry PrimaryCertificate = null;
		public AsymmetricKey Store = null;
		private string password = "";
		private string keyAlgorithmOid = "";
		public Pkcs12Loader()
		{
		}
		public void Load(byte[] e, string f)
		{
			Pkcs7Reader g;
			ContentInfoList h;
			Asn1Parser j;
			int k;
			ContentInfo l;
			DigestedData o;
			byte[] q;
			bool r = e != null && e.Length != 0;
			if (!r)
			{
				return;
			}
			// Input that IsBinary rejects is converted with DecodeData first, and the converted
			// bytes are what LoadedData keeps.
			r = StringHelper2.IsBinary(e);
			if (!r)
			{
				e = StringHelper2.DecodeData(1, e);
			}
			this.password = f;
			g = new Pkcs7Reader();
			g.Decode(e);
			h = new ContentInfoList();
			// Only AuthSafe content held as an octet string is read. Any other content leaves the
			// list empty, so no certificate is found and Load throws below.
			r = !(g.AuthSafe.Content.Value is OctetStringValue);
			if (!r)
			{
				j = new Asn1Parser(((OctetStringValue)g.AuthSafe.Content.Value).Content);
				h.ReadFrom(j);
			}
			for (k = 0; k < h.ContentInfos.Count; k++)
			{
				l = h.ContentInfos[k];
				// Items with raw content are parsed as they are, and items carrying DigestedData
				// are decrypted first. Items with neither are skipped.
				r = l.RawContent == null;
				if (!r)
				{
					this.ParseSafeContents(l.RawContent);
				}
				else
				{
					r = l.DigestedData == null;
					if (!r)
					{
						o = l.DigestedData;
						q = this.DecryptWithPasswordFallback(o.Content.EncryptedContent.GetBytes(), o.Content.ContentEncryptionAlgorithm);
						this.ParseSafeContents(q);
					}
				}
			}
			this.LoadedData = e;
			// The first certificate bag in file order becomes primary. A file without one throws
			// after LoadedData is set.
			this.PrimaryCertificate = ((this.CertificateBags.Count == 0) ? null : new CertificateEntry((PrivateKeyInfo) this.CertificateBags[0]));
			r = !(this.PrimaryCertificate == null);
			if (!r)
			{
				throw new PgpException("error");
			}
			// The first certificate whose local key id finds a non-empty key value sets Store, and
			// the loop stops. Missing ids are stored as empty strings, so a certificate and a key
			// that both lack the attribute also match. With no match, Store stays null.
			for (k = 0; k < this.CertLocalKeyIds.Count; k++)
			{
				r = StringHelper2.IsNullOrEmpty(this.FindValueByAlias((string) this.CertLocalKeyIds[k]));
				if (!r)
				{
					this.Store = new AsymmetricKey();
					KeyFormatter.LoadPemKey(this.Store, this.FindValueByAlias((string) this.CertLocalKeyIds[k]));
					break;
				}
			}
		}
		/// <summary>
		/// Leaves an existing Store alone; otherwise it loads the first key value, if any exists.
		/// </summary>
		public void EnsureStore()
		{
			bool e = this.Store != null || !(this.KeyValues.Count > 0);
			if (!e)
			{
				this.Store = new AsymmetricKey();
				KeyFormatter.LoadPemKey(this.Store, (string) this.KeyValues[0]);
			}
		}
		/// <summary>
		/// Prefers the private-key Store, then the primary certificate's public-key store, and
		/// returns null when neither exists.
		/// </summary>
		public AsymmetricKey GetCertificateStore()
		{
			AsymmetricKey e;
			bool f = this.Store == null;
			if (!f)
			{
				e = this.Store;
			}
			else
			{
				f = this.PrimaryCertificate == null;
				if (!f)
				{
					e = this.PrimaryCertificate.Store;
				}
				else
				{
					e = null;
				}
			}
			return e;
		}
		/// <summary>
		/// Handles certificate bags of the one accepted certificate type and KeyBag values. Other
		/// bag kinds and certificate types are skipped without error.
		/// </summary>
		private void ParseSafeContents(byte[] e)
		{
			SafeContentsParser f = new SafeContentsParser();
			f.Decode(e);
			for (int g = 0; g < f.GetCount(); g++)
			{
				SafeBagItem h = (SafeBagItem) f.GetItem(g);
				Pkcs9AttributeValue j;
				PrivateKeyInfo k;
				bool l = !(h.BagValue.Value is Pkcs9AttributeValue);
				if (!l)
				{
					j = (Pkcs9AttributeValue) h.BagValue.Value;
					l = !j.CertType.Value.Equals("1.2.840.113549.1.9.22.1");
					if (!l)
					{
						k = new PrivateKeyInfo();
						k.Decode(((EncodedValue2) j.CertValue.Value).Content);
						this.CertLocalKeyIds.Add(this.GetAttributeValue(h.Attributes.Items, "1.2.840.113549.1.9.21"));
						this.CertFriendlyNames.Add(this.GetAttributeValue(h.Attributes.Items, "1.2.840.113549.1.9.20"));
						this.CertificateBags.Add(k);
					}
				}
				else
				{
					l = !(h.BagValue.Value is KeyBag);
					if (!l)
					{
						this.KeyLocalKeyIds.Add(this.GetAttributeValue(h.Attributes.Items, "1.2.840.113549.1.9.21"));
						this.KeyFriendlyNames.Add(this.GetAttributeValue(h.Attributes.Items, "1.2.840.113549.1.9.20"));
						// Both attributes are added before the key value, keeping the three key
						// lists aligned.
						this.KeyValues.Add(StringHelper2.GetString(StringHelper2.WrapPem(this.ReadPrivateKey(h.BagValue.Value.GetEncoded()), "PRIVATE KEY")));
					}
				}
			}
		}
		/// <summary>
		/// Returns the first matching attribute's first value. A local key id with tag 4 comes back
		/// as hex text, and a friendly name with tag 30 as UTF-16BE text. A matching attribute with
		/// any other tag is passed over, and the empty string means not found.
		/// </summary>
		private string GetAttributeValue(ObjectList2 e, string f)
		{
			for (int g = 0; g < e.Count; g++)
			{
				BagAttribute h = (BagAttribute) e[g];
				Asn1Object j;
				byte[] k;
				string l;
				bool q = !h.AttrType.Value.Equals(f);
				if (!q)
				{
					j = h.AttrValues.GetItem(0);
					k = j.Content;
					q = !f.Equals("1.2.840.113549.1.9.21") || !(j.Tag == 4);
					if (!q)
					{
						return string.Concat(StringHelper2.ToHex(k, 0, k.Length));
					}
					q = !f.Equals("1.2.840.113549.1.9.20") || !(j.Tag == 30);
					if (!q)
					{
						l = StringHelper2.DecodeString(k, "UTF-16BE");
						// Trailing NUL characters are dropped, so the bytes 00 41 00 00 decode to
						// A rather than A plus a NUL.
						while (l.Length > 0 && l[l.Length - 1] == 0)
						{
							l = StringHelper2.Substring(l, 0, l.Length - 1);
						}
						return l;
					}
				}
			}
			return "";
		}
		/// <summary>
		/// Decrypts with the stored password. When that password is empty or a single NUL character
		/// and the first result is missing or not valid ASN.1, it retries once with the other of
		/// those two forms. Example: with an empty password, a failed first attempt leads to a
		/// retry with a NUL, and the retry's bytes are kept only if they parse.
		/// </summary>
		private byte[] DecryptWithPasswordFallback(byte[] e, AlgorithmIdentifier f)
		{
			byte[] g = null;
			System.Exception h = null;
			try
			{
				g = this.DecryptData(e, f);
			}
			catch (System.Exception i)
			{
				h = i;
				// A real password gets no second try, so its original exception propagates
				// unchanged.
				if (!(this.password.Equals("") || this.password.Equals("\0")))
				{
					throw;
				}
			}
			bool j = !this.password.Equals("") && !this.password.Equals("\0") || (g != null && Asn1Validator.IsValid(g));
			if (!j)
			{
				string previous;
				string k;
				previous = this.password;
				try
				{
					k = (this.password.Equals("") ? "\0" : "");
					this.password = k;
					byte[] l = this.DecryptData(e, f);
					j = !Asn1Validator.IsValid(l);
					if (!j)
					{
						g = l;
					}
				}
				catch (System.Exception ex)
				{
					// When the retry throws, the first attempt's exception is preferred if there
					// was one. It is rethrown as is when it is already a PgpException and wrapped
					// otherwise.
					j = !(h == null);
					if (!j)
					{
						h = ex;
					}
					j = !(h is PgpException);
					if (!j)
					{
						throw (PgpException) h;
					}
					throw new PgpException(h);
				}
				finally
				{
					// The caller's password is restored whatever the outcome, so later bags start
					// from it again.
					this.password = previous;
				}
			}
			return g;
		}

		/// <summary>
		/// The PBES2 branch reads salt, iterations, PRF and cipher from the parameters and accepts
		/// one PRF and three ciphers. It then passes the IV octets from the scheme parameters to
		/// KeyFormatter.DecryptEncryptedData. Any other OID takes the PBES1 branch: SHA1-based key
		/// and IV derivation followed by RC4, triple-DES or RC2 chosen from the OID.
		/// </summary>
		private byte[] DecryptData(byte[] e, AlgorithmIdentifier f)
		{
			string g = f.AlgorithmOid;
			PbeKeyInfo h;
			byte[] j;
			int k;
			string l;
			string o;
			Asn1Validator q;
			byte[] r;
			int s;
			EncodedBlob u;
			PbeKeyDerivation y;
			byte[] z;
			byte[] ae;
			CryptoEngine af;
			string ag;
			byte[] ak;
			bool al = !g.Equals("1.2.840.113549.1.5.13");
			if (!al)
			{
				h = (PbeKeyInfo) f.ParameterObject;
				j = h.Derivation.Salt;
				k = h.Derivation.IterationCount;
				l = h.Derivation.Prf.AlgorithmOid;
				o = h.Scheme.AlgorithmOid;
				q = new Asn1Validator(h.Scheme.Parameters);
				r = q.GetOctets();
				// Only the PRF OID mapped to hmacsha256 is accepted; any other throws code 271
				// naming the OID.
				al = !l.Equals("1.2.840.113549.2.9");
				if (!al)
				{
					l = "hmacsha256";
				}
				else
				{
					throw new PgpException(271, "Cannot open certificate store: The specified hash algorithm is not supported for PBES2, oid=" + l);
				}
				al = !o.Equals("2.16.840.1.101.3.4.1.42");
				if (!al)
				{
					o = "AES-256-CBC";
				}
				else
				{
					al = !o.Equals("2.16.840.1.101.3.4.1.2");
					if (!al)
					{
						o = "AES-128-CBC";
					}
					else
					{
						al = !o.Equals("1.2.840.113549.3.7");
						if (!al)
						{
							o = "DES-EDE3-CBC";
						}
						else
						{
							throw new PgpException(271, "Cannot open certificate store: The specified encryption algorithm is not supported for PBES2, oid=" + o);
						}
					}
				}
				ak = KeyFormatter.DecryptEncryptedData(e, this.password, o, j, false, l, k, r);
			}
			else
			{
				// FIPS mode refuses every PBES1 scheme with code 9999 before any key is derived.
				al = !CryptoSettings.FipsMode;
				if (!al)
				{
					throw new PgpException(9999, "PBES1 algorithm " + g + " is not supported in FIPS mode.");
				}
				// Key size in bits per OID. For example, the third OID gives 192 bits, hence 24
				// key bytes and the tripledes cipher below.
				s = 0;
				al = !g.Equals("1.2.840.113549.1.12.1.1");
				if (!al)
				{
					s = 128;
				}
				else
				{
					al = !g.Equals("1.2.840.113549.1.12.1.2");
					if (!al)
					{
						s = 40;
					}
					else
					{
						al = !g.Equals("1.2.840.113549.1.12.1.3");
						if (!al)
						{
							s = 192;
						}
						else
						{
							al = !g.Equals("1.2.840.113549.1.12.1.4");
							if (!al)
							{
								s = 128;
							}
							else
							{
								al = !g.Equals("1.2.840.113549.1.12.1.5");
								if (!al)
								{
									s = 128;
								}
								else
								{
									al = !g.Equals("1.2.840.113549.1.12.1.6");
									if (!al)
									{
										s = 40;
									}
								}
							}
						}
					}
				}
				u = (EncodedBlob) f.ParameterObject;
				y = new PbeKeyDerivation();
				y.SetSalt(u.Data);
				y.SetHashAlgorithm("SHA1");
				y.SetPassword(this.password);
				try
				{
					z = y.DeriveKey(u.Count, s / 8);
					ae = y.DeriveIv(u.Count, 8);
					af = new CryptoEngine();
					ag = "";
					al = !g.Equals("1.2.840.113549.1.12.1.1") && !g.Equals("1.2.840.113549.1.12.1.2");
					if (!al)
					{
						ag = "rc4";
					}
					else
					{
						al = !g.Equals("1.2.840.113549.1.12.1.3") && !g.Equals("1.2.840.113549.1.12.1.4");
						if (!al)
						{
							ag = "tripledes";
						}
						else
						{
							al = !g.Equals("1.2.840.113549.1.12.1.5") && !g.Equals("1.2.840.113549.1.12.1.6");
							if (!al)
							{
								ag = "rc2";
							}
							else
							{
								// An OID outside the six listed returns the empty byte array
								// rather than throwing, after a zero-length key derivation.
								ak = CryptoSettings.EmptyBytes;
								return ak;
							}
						}
					}
					af.InitSymmetric(ag, z, ae, true, global::System.Security.Cryptography.CipherMode.CBC, global::System.Security.Cryptography.PaddingMode.PKCS7);
					ak = af.DecryptAead(e, 0, e.Length, true);
				}
				catch (System.Exception ah)
				{
					// Exceptions are mapped in order. Code 9999 passes through, and a
					// CryptographicException with exactly that Bad Data message becomes code 500.
					// An inner FIPS-validation message gives 9999, and anything else reports a
					// wrong password with code 271.
					al = !(ah is PgpException) || !(((PgpException) ah).GetCode() == 9999);
					if (!al)
					{
						throw (PgpException) ah;
					}
					al = !(ah is System.Security.Cryptography.CryptographicException) || !ah.Message.Equals("Bad Data.\r\n");
					if (!al)
					{
						throw new PgpException(500, "Private key could not be parsed.");
					}
					al = ah.InnerException == null || !ah.InnerException.Message.Contains("This implementation is not part of the Windows Platform FIPS validated cryptographic algorithms.");
					if (!al)
					{
						throw new PgpException(9999, "Platform error: " + ah.InnerException.Message);
					}
					throw new PgpException(ah, 271, "Cannot open certificate store: The specified password is not correct.");
				}
			}
			return ak;
		}
		/// <summary>
		/// The matching index is read from KeyValues, relying on both lists being filled in step.
		/// The first match wins, and the empty string means no match.
		/// </summary>
		public string FindValueByAlias(string e)
		{
			for (int f = 0; f < this.KeyLocalKeyIds.Count; f++)
			{
				string g = (string) this.KeyLocalKeyIds[f];
				bool j = !g.Equals(e);
				if (!j)
				{
					return (string) this.KeyValues[f];
				}
			}
			return "";
		}

		/// <summary>
		/// Decrypts a key bag, decodes its private key info and re-encodes it in a fresh structure
		/// chosen by algorithm OID. The first three OIDs get version 0, and the two OID pairs
		/// further down get version 1 with a public key field. Any other algorithm yields null.
		/// </summary>
		private byte[] ReadPrivateKey(byte[] e)
		{
			byte[] f = null;
			SignedPayload g;
			PrivateKeyInfoReader h;
			byte[] k;
			PrivateKeyInfoReader l;
			PrivateKeyInfoReader o;
			EcKey q;
			Asn1Validator r;
			Asn1Validator s;
			byte[] u;
			bool y = e == null;
			if (!y)
			{
				g = new SignedPayload();
				g.Read(new Asn1Parser(e));
				f = this.DecryptWithPasswordFallback(g.Data, g.Header);
			}
			h = new PrivateKeyInfoReader();
			try
			{
				h.Decode(f);
			}
			catch (System.Exception)
			{
				throw new PgpException(500, "Private key could not be parsed.");
			}
			this.keyAlgorithmOid = h.PrivateKeyAlgorithm.Oid.Value;
			// Only the OID value is copied into the new structure here, while the next two
			// branches copy the whole algorithm identifier object.
			y = !this.keyAlgorithmOid.Equals("1.2.840.113549.1.1.1");
			if (!y)
			{
				k = StringHelper2.CloneBytes(h.PrivateKey.Content);
				h = new PrivateKeyInfoReader();
				h.Version.Value = 0;
				h.PrivateKeyAlgorithm.Oid.Value = this.keyAlgorithmOid;
				h.PrivateKey.Content = k;
				u = StringHelper2.CloneBytes(h.GetEncoded());
			}
			else
			{
				y = !this.keyAlgorithmOid.Equals("1.2.840.10040.4.1");
				if (!y)
				{
					k = StringHelper2.CloneBytes(h.PrivateKey.Content);
					l = new PrivateKeyInfoReader();
					l.Version.Value = 0;
					l.PrivateKeyAlgorithm = h.PrivateKeyAlgorithm;
					l.PrivateKey.Content = k;
					u = StringHelper2.CloneBytes(l.GetEncoded());
				}
				else
				{
					y = !this.keyAlgorithmOid.Equals("1.2.840.10045.2.1");
					if (!y)
					{
						k = StringHelper2.CloneBytes(h.PrivateKey.Content);
						o = new PrivateKeyInfoReader();
						o.Version.Value = 0;
						o.PrivateKeyAlgorithm = h.PrivateKeyAlgorithm;
						o.PrivateKey.Content = k;
						u = StringHelper2.CloneBytes(o.GetEncoded());
					}
					else
					{
						y = !this.keyAlgorithmOid.Equals("1.3.101.112") && !this.keyAlgorithmOid.Equals("1.3.101.113");
						if (!y)
						{
							k = StringHelper2.CloneBytes(h.PrivateKey.Content);
							o = new PrivateKeyInfoReader();
							o.Version.Value = 1;
							o.PrivateKeyAlgorithm = h.PrivateKeyAlgorithm;
							o.PrivateKey.Content = k;
							// When no public key is present, one is computed from the inner
							// private key octets for the curve named by the algorithm OID.
							// h.PublicKey is updated too, so the assignment after the block covers
							// both cases.
							y = h.PublicKey != null && h.PublicKey.Length != 0;
							if (!y)
							{
								q = new EcKey();
								q.SetCurve(h.PrivateKeyAlgorithm.Oid.Value);
								r = new Asn1Validator(k);
								q.PrivateKey = r.GetOctets();
								q.ComputePublicKey();
								s = new Asn1Validator();
								// Tag 129 is the context-specific [1] public key field of the
								// version-1 layout. Its BIT STRING content starts with the
								// unused-bits byte.
								byte[] publicBits = new byte[q.PublicKey.Length + 1];
								Array.Copy(q.PublicKey, 0, publicBits, 1, q.PublicKey.Length);
								s.SetContent(publicBits, 129);
								h.PublicKey = s.Encode();
							}
							o.PublicKey = h.PublicKey;
							u = StringHelper2.CloneBytes(o.GetEncoded());
						}
						else
						{
							y = !this.keyAlgorithmOid.Equals("1.3.101.110") && !this.keyAlgorithmOid.Equals("1.3.101.111");
							if (!y)
							{
								k = StringHelper2.CloneBytes(h.PrivateKey.Content);
								o = new PrivateKeyInfoReader();
								o.Version.Value = 1;
								o.PrivateKeyAlgorithm = h.PrivateKeyAlgorithm;
								o.PrivateKey.Content = k;
								y = h.PublicKey != null && h.PublicKey.Length != 0;
								if (!y)
								{
									q = new EcKey();
									q.SetCurve(h.PrivateKeyAlgorithm.Oid.Value);
									r = new Asn1Validator(k);
									q.PrivateKey = r.GetOctets();
									q.ComputePublicKey();
									s = new Asn1Validator();
									byte[] publicBits = new byte[q.PublicKey.Length + 1];
									Array.Copy(q.PublicKey, 0, publicBits, 1, q.PublicKey.Length);
									s.SetContent(publicBits, 129);
									h.PublicKey = s.Encode();
								}
								o.PublicKey = h.PublicKey;
								u = StringHelper2.CloneBytes(o.GetEncoded());
							}
							else
							{
								u = null;
							}
						}
					}
				}
			}
			return u;
		}
	}
}
