using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace renreVex
{
	/// <summary>
	/// Определяет, что объект является хранилищем сертификатов.
	/// </summary>
	internal sealed class Asw
	{
		// список сертификатов
		// List of certificates
		private AQx certificates = new AQx();
		// subject used for the last selection
		private String subject = "";
		// raw data of the store
		private byte[] storeData = AAD.eqh;
		// text form of the store data
		private String storeText = "";
		// hash algorithm passed to the loader
		private AUE hashAlgorithm = new AUE();
		
		// selected entry index; -1 means none is selected, and the first entry is used
		int selectedIndex = -1;
		// index reported by the loader
		int loadedIndex = -1;
		
		private Asn GetEntry()
		{
			// An out-of-range selectedIndex falls back silently to entry 0, so a stale index never
			// throws. An empty store returns null.
			if (this.selectedIndex >= 0 && this.selectedIndex < this.certificates.T())
				return (Asn)this.certificates.J(this.selectedIndex);
			else if (this.certificates.T() > 0)
				return (Asn)this.certificates.J(0);
			else 
				return null;
		}
		
		/// <summary>
		/// Возвращает сертификат, выбранный в данный момент.
		/// </summary>
		/// <returns>Текущий выбранный сертификат.</returns>
		// by default, the 0th certificate is selected
		public AsA G()
		{
			// if no certificates are in store, return null
			Asn entry = GetEntry();
			if (entry == null)
				return null;

			// if a PKCS#12 store was passed, return its selected certificate
			if (entry.fdo != null)
				return entry.fdo.fdr;

			// if a PKCS#7 bundle of certificates was passed, return its selected certificate
			if (entry.n != null)
				return entry.n.r;

			// if a PKCS#11 store was passed, return its certificate, otherwise return whatever is in h, it could be NULL
			if (entry.T != null)
				return entry.T.e;

			return entry.h;
		}

		/// <summary>
		/// Устанавливает сертификат в качестве текущего. Устанавливается сертификат, 
		/// который соответствует заданному субъекту. Если подходящего сертификата 
		/// нет, выдает исключение.
		/// </summary>
		/// <param name="subject">Subject, которому соответствует искомый сертификат.</param>
		public void Q(string subject)
		{
			// reset the selection
			this.selectedIndex = -1;
			this.subject = subject;
			// A null, empty or "*" subject only clears the selection, so entry 0 is used. It never
			// throws.
			if (subject != null && subject.Length != 0 && !subject.Equals("*") && this.certificates.T() != 0)
			{
				// a single entry: select the certificate inside that store
				if (this.certificates.T() == 1)
				{
					// PKCS#12 certificate store. Need to select a certificate from this one store
					// both private key and certificate are stored in the same certificate store
					if (((Asn)this.certificates.J(0)).fdo != null)
					{
						Asp pkcs12 = ((Asn)this.certificates.J(0)).fdo;
						int index = AQZ.mx(pkcs12.fdp, subject);
						if (index >= 0)
						{
							// For PKCS#12, the private key with the same key id is also loaded
							// into r, so the certificate and key returned later belong together.
							pkcs12.fdr = new AsA((AEo)pkcs12.fdp.J(index));
							pkcs12.r = null;
							if (!Als.ns(pkcs12.D((String)pkcs12.Y.J(index))))
							{
								pkcs12.r = new AsF();
								AQZ.mh(pkcs12.r, pkcs12.D((String)pkcs12.Y.J(index)));
							}
						}
						else
							throw new AlJ(271, "No certificate in the store matches the given subject.");
					}

					// PKCS#7 certificate bundle. Need to select a certificate from this one store
					if (((Asn)this.certificates.J(0)).n != null)
					{
						Asr bundle = ((Asn)this.certificates.J(0)).n;
						int index = AQZ.mx(bundle.fds, subject);
						if (index >= 0)
						{
							bundle.r = new AsA((AEo)bundle.fds.J(index));
						}
						else
							throw new AlJ(271, "No certificate in the store matches the given subject.");
					}
				}
				else
				{
					// Exactly one candidate is added per entry field that is set. A key-only entry
					// adds null, which keeps candidate positions aligned with entry positions when
					// that holds. The match index is then stored as selectedIndex.
					AQx candidates = new AQx();
					for (int i = 0; i < this.certificates.T(); i++)
					{
						Asn entry = (Asn)this.certificates.J(i);
						// PKCS#12 store
						if (entry.fdo != null)
							candidates.Add(entry.fdo.fdr.p);
						// PKCS#7 bundle
						if (entry.n != null)
							candidates.Add(entry.n.r.p);
						// just one single certificate
						if (entry.h != null)
							candidates.Add((AEo)entry.h.p);
						// private key without a certificate
						if (entry.r != null)
							candidates.Add(null);
						// PKCS#11 store
						if (entry.T != null)
							candidates.Add(entry.T.e != null ? entry.T.e.p : null);
					}

					selectedIndex = AQZ.mx(candidates, subject);
					if (selectedIndex < 0)
					{
						throw new AlJ(271, "No certificate in the store matches the given subject.");
					}
				}
			}
		}

		/// <summary>
		/// Возвращает индекс, полученный при загрузке хранилища.
		/// </summary>
		/// <returns>Индекс, полученный при загрузке.</returns>
		public int e()
		{
			return loadedIndex;
		}

		/// <summary>
		/// Возвращает, является ли выбранная запись хранилищем PKCS#12.
		/// </summary>
		public bool D()
		{
			// GetEntry is called twice, and both calls resolve the same entry because nothing
			// changes between them.
			return this.GetEntry() != null && this.GetEntry().fdo != null;
		}

		/// <summary>
		/// Возвращает, является ли выбранная запись набором сертификатов PKCS#7.
		/// </summary>
		public bool h() 
		{
			return this.GetEntry() != null && this.GetEntry().n != null;
		}

		/// <summary>
		/// Возвращает, является ли выбранная запись отдельным сертификатом.
		/// </summary>
		public bool a()
		{
			return this.GetEntry() != null && this.GetEntry().h != null;
		}

		/// <summary>
		/// Возвращает, является ли выбранная запись закрытым ключом.
		/// </summary>
		public bool X()
		{
			return this.GetEntry() != null && this.GetEntry().r != null;
		}

		/// <summary>
		/// Возвращает, является ли выбранная запись хранилищем PKCS#11.
		/// </summary>
		public bool y()
		{
			return this.GetEntry() != null && this.GetEntry().T != null;
		}

		/// <summary>
		/// Возвращает, можно ли экспортировать ключ RSA.
		/// </summary>
		public bool U()
		{
			return this.cJ() != null && this.cJ().I();
		}

		/// <summary>
		/// Возвращает, можно ли экспортировать ключ DSA.
		/// </summary>
		public bool m()
		{
			return this.cJ() != null && this.cJ().l();
		}

		/// <summary>
		/// This reports what G() of the current private key reports. It returns false when there is
		/// no key.
		/// </summary>
		public bool T()
		{
			return this.cJ() != null && this.cJ().G();
		}

		// export RSA key
		public RSAParameters s()
		{
			if (!this.U())
				throw new AlJ(288, "Cannot export RSA key.");

			return this.cJ().W();
		}

		// export DSA key
		public DSAParameters Z()
		{
			if (!this.m())
				throw new AlJ(288, "Cannot export DSA key.");

			return this.cJ().C();
		}
		
		// returns private key. If called before certificate selection, the private key of 0th certificate is returned.
		public AsF cJ()
		{
			// The order of the checks decides the key source. An entry with a key set in r wins
			// over any certificate in the same entry.
			if (X())
				return this.GetEntry().r;
			else if (D())
				return this.GetEntry().fdo.r;
			else if (h())
				return this.GetEntry().n.r.M;
			else if (a())
				return this.GetEntry().h.M;
			else if (y())
				return this.GetEntry().T.r;

				return null;
		}

		// clear the store
		public void cG()
		{
			certificates.Clear();
			subject = "";
			storeData = AAD.eqh;
			this.storeText = "";
			// The hash algorithm object is reset, not replaced, so the loader keeps the same
			// instance.
			hashAlgorithm.s();
			selectedIndex = -1;
		}

		// add a Certificate to the store
		public void r(String text)
		{
			T(Als.ty(text));
		}
		
		// add a Certificate to the store
		public void T(byte[] data)
		{
			h(data, "");
		}

		// add a Certificate to the store
		public void h(byte[] data, String password)
		{
			int[] index = new int[1];
			bool[] textForm = new bool[1];
			// The loader returns its result through one-element arrays: whether the input was
			// text, and an index that e() later reports.
			AQZ.f(this, data, password, hashAlgorithm, textForm, index);
			loadedIndex = index[0];
			if (textForm[0])
			{
				// Text input is stored both as text and as the bytes converted from that text, so
				// storeData is always binary.
				storeText = Als.tJ(data);
				storeData = AQZ.Hl(storeText);
			}
			else
				storeData = data;
		}

		// add an entry to the store
		public void D(Asn entry)
		{
			certificates.Add(entry);
		}
		
		// add a private key to the store
		public void X(AsF key)
		{
			Asn entry = new Asn();
			entry.r = key;
			certificates.Add(entry);
		}

		// remove a private key entry from the store
		public void W(String name)
		{
			for (int i = 0; i < certificates.T(); i++)
			{
				Asn entry = (Asn)certificates.J(i);
				if (entry.r != null && entry.r.Iv().Equals(name))
				{
					// Only the first entry whose key name matches is removed. The loop stops right
					// away, so index shifting does not matter.
					certificates.l(i);
					break;
				}
			}
		}

		// get a private key from the store
		public AsF J(String name)
		{
			for (int i = 0; i < certificates.T(); i++)
			{
				Asn entry = (Asn)certificates.J(i);
				if (entry.r != null && entry.r.Iv().Equals(name))
				{
					return entry.r;
				}
			}
			return null;
		}
		
		// return a list of X509 certificates
		public AQx ce()
		{
			AQx list = new AQx();
			for (int i = 0; i < certificates.T(); i++)
			{
				Asn entry = (Asn)certificates.J(i);
				// add list of certificates from PKCS#12 store
				if (entry.fdo != null)
					for (int j = 0; j < entry.fdo.fdp.T(); j++)
						list.Add(new AsA((AEo)entry.fdo.fdp.J(j)));
				// add a list of certificates from PKCS#7 bundle
				else if (entry.n != null)
					for (int j = 0; j < entry.n.fds.T(); j++)
						list.Add(new AsA((AEo)entry.n.fds.J(j)));
				else if (entry.h != null)
						list.Add(entry.h);
				else if (entry.T != null && entry.T.e != null)
						list.Add(entry.T.e);
			}
			return list;
		}
	}

	/// <summary>
	/// An entry of the certificate store.
	/// </summary>
	sealed class Asn
	{
		public AsF r = null;
		public AsA h = null;
		public Asp fdo = null; // PKCS #12 certificate store
		public Asr n = null; // PKCS #7 certificate bundle
		public AsK T = null; // PKCS #11 certificate store
		public byte[] p = AAD.eqh;
	}

	/// <summary>
	/// PKCS#12 certificate store
	/// </summary>
	sealed class Asp
	{
		// certificates found in the store. The first certificate in the list is used by default.
		public AQx fdp = new AQx();
		// key ids of the certificates
		public AQx Y = new AQx();
		// friendly names of the certificates
		public AQx fdq = new AQx();
		// private keys in PEM form
		public AQx G = new AQx();
		public AQx o = new AQx(); // key ids of the private keys
		public AQx E = new AQx(); // friendly names of the private keys
		public byte[] e = AAD.eqh;
		private string password = "";
		private string keyAlgorithm = "";

		public AsA fdr = null;
		public AsF r = null;

		public void T(byte[] data, String password)
		{
			if (data == null || data.Length == 0)
				return;
			
			// add missing leading 0
			if (!Als.tb(data))
				data = Als.v(1, data);
			
			this.password = password;

			// read the PFX structure and its authenticated safe contents
			AHm pfx = new AHm();
			pfx.C(data);
			AHo safes = new AHo();
			if (pfx.q.K.fve is AEn)
				safes.C(((AEn)pfx.q.K.fve).L);

			for (int i = 0; i < safes.T(); i++)
			{
				AEp content = (AEp)safes.P(i);
				if (content.K.fve is AEn)
					ReadBags(((AEn)content.K.fve).L);
				else if (content.K.fve is AFp)
				{
					AFp encrypted = (AFp)content.K.fve;
					string algorithm = encrypted.q.s.o.o;
					AQp parameters = encrypted.q.s.C;
					// Each encrypted safe is decrypted with the password before its bags are read.
					// Plain safes are read directly.
					byte[] decrypted = DecryptWithFallback(encrypted.q.G.L, algorithm, parameters);
					ReadBags(decrypted);
				}
			}
			
			// set the original data
			e = data;

			// first certificate in the list is the default certificate
			fdr = fdp.T() == 0 ? null : new AsA((AEo)fdp.J(0));

			// load the private key matching the first certificate, if any
			if (fdp.T() == 0 || Als.ns(D((string)this.Y.J(0))))
				return;
			r = new AsF();
			AQZ.mh(r, D((String)this.Y.J(0)));
		}

		// read private keys and certificates from the safe contents
		private void ReadBags(byte[] data)
		{
			AHE bags = new AHE();
			bags.C(data);

			for (int i = 0; i < bags.T(); i++)
			{
				AHF bag = (AHF)bags.P(i);
				if (bag.v.fve is Aow)
				{
					Aow certificateBag = (Aow)bag.v.fve;
					if (certificateBag.U.o.Equals("1.2.840.113549.1.9.22.1"))
					{
						AEo certificate = new AEo();
						certificate.C(((Aop)certificateBag.b.fve).L);

						// certificate key id, specified by localKeyID
						this.Y.Add(GetAttribute(bag.T.N, "1.2.840.113549.1.9.21"));
						// certificate alias, specified by FriendlyName
						fdq.Add(GetAttribute(bag.T.N, "1.2.840.113549.1.9.20"));
						
						// certificate
						fdp.Add(certificate);
					}
				}
				else if (bag.v.fve is AHV)
				{
					// private key: key id, alias and the key itself in PEM form
					o.Add(GetAttribute(bag.T.N, "1.2.840.113549.1.9.21"));
					E.Add(GetAttribute(bag.T.N, "1.2.840.113549.1.9.20"));
					this.G.Add(Als.tP(Als.T(ConvertPrivateKey((AHV)bag.v.fve), "PRIVATE KEY")));
				}
			}
		}

		// retrieve the value of the specified OID from the bag attributes
		private String GetAttribute(AQx attributes, String oid)
		{
			for (int i = 0; i < attributes.T(); i++)
			{
				AHC attribute = (AHC)attributes.J(i);
				if (attribute.x.o.Equals(oid))
				{
					AQp value = attribute.y.P(0);
					byte[] bytes = value.L;
					// A localKeyId is returned in text form only when it is an OCTET STRING (tag
					// 4). A friendlyName is decoded only when it is a BMPString (tag 30). Any
					// other encoding falls through and yields an empty string.
					if (oid.Equals("1.2.840.113549.1.9.21") && value.O == 4)
						return ""+(Als.D(bytes, 0, bytes.Length));
					if (oid.Equals("1.2.840.113549.1.9.20") && value.O == 30)
					{
						// Decode unicode friendly name
						String name = Als.IS(bytes, "UTF-16BE");
						// BMPString names may end in UTF-16 zero terminators, so they are
						// stripped. This keeps the later comparisons against the subject and the
						// key id exact.
						while (name.Length > 0 && name[name.Length-1] == 0)
							name = Als.IG(name, 0, name.Length - 1);
						
						return name;
					}
				}
			}
			return "";
		}
		
		// decrypt with the given password; an empty password is also tried in its other form ("" or "\0")
		private byte[] DecryptWithFallback(byte[] data, String algorithm, AQp parameters)
		{
			byte[] result = null;
			Exception failure = null;
			bool emptyPassword = this.password.Equals("") || this.password.Equals("\0");
			try
			{
				result = Decrypt(data, algorithm, parameters);
			}
			catch (Exception ex)
			{
				if (!emptyPassword)
					throw;
				failure = ex;
			}
			
			// Some tools derive the key from an empty password as no bytes and others as a single
			// terminating zero, so an empty password is retried in the other form. The retry is
			// kept only when its output parses, and any failure in the retry leaves the first
			// result in place.
			if (emptyPassword && (failure != null || !AQE.Qr(result)))
			{
                String saved = this.password;
                try
                {
                    // The field is swapped because Decrypt reads the password from this.password.
                    // The finally block restores it, so later bags start from the caller's
                    // password again.
                    this.password = this.password.Equals("") ? "\0" : "";
                    byte[] retry = Decrypt(data, algorithm, parameters);
                    if (AQE.Qr(retry))
                    {
                        result = retry;
                        failure = null;
                    }
                }
                catch
                {
                }
                finally
                {
                    this.password = saved;
                }
			}

			if (failure != null)
				throw failure;

            return result;
		}
		
		// decrypt data encrypted with PBES2 or with one of the PKCS#12 password based schemes
		// ("1.2.840.113549.1.12.1.1" to "1.2.840.113549.1.12.1.6").
		private byte[] Decrypt(byte[] data, String algorithm, AQp parameters)
		{
			if (algorithm.Equals("1.2.840.113549.1.5.13")) // pkcs-5-PBES2
			{
				AQE scheme = new AQE(parameters.L);
				AQE derivation = scheme.r(0).r(1);
				byte[] salt = derivation.cJ();
				int iterations = derivation.T(); // iteration count
				String prf = derivation.m().ce(); // prf
				AQE cipher = scheme.r(1);
				// read encryption algorithm
				String enc = cipher.ce();
				// read iv value
				byte[] iv = cipher.cJ();

				if (prf.Equals("1.2.840.113549.2.9"))
					prf = "hmacsha256";
				else
					throw new AlJ(271, "Cannot open certificate store: The specified hash algorithm is not supported for PBES2, oid=" + prf);
				// aes256-CBC-PAD
				// 2.16.840.1.101.3.4.1.42
				if (enc.Equals("2.16.840.1.101.3.4.1.42"))
					enc = "AES-256-CBC";
				// aes128-CBC-PAD
				// 2.16.840.1.101.3.4.1.2
				else if (enc.Equals("2.16.840.1.101.3.4.1.2"))
					enc = "AES-128-CBC";
				// des-ede3-cbc
				// 1.2.840.113549.3.7
				else if (enc.Equals("1.2.840.113549.3.7"))
					enc = "DES-EDE3-CBC";
				else
					throw new AlJ(271, "Cannot open certificate store: The specified encryption algorithm is not supported for PBES2, oid=" + enc);
				// PBES2 takes its salt, iteration count and IV from the parameters. Only
				// HMAC-SHA256 is accepted as the PRF, and only AES-256-CBC, AES-128-CBC and
				// DES-EDE3-CBC as the cipher. Anything else throws before any decryption is tried.
				return AQZ.x(data, this.password, enc, salt, false, prf, iterations, iv);
			}

			// key length in bits for pkcs-12
			int keyBits = 0;

			// The key size comes from the scheme: 128 or 40 bits for RC4, 192 or 128 bits for
			// 3-DES, and 128 or 40 bits for RC2. For example, 192 bits gives a 24-byte key at line
			// 597. An unknown OID leaves keyBits at 0 and yields an empty result.
			if (algorithm.Equals("1.2.840.113549.1.12.1.1"))
				keyBits = 128;
			else if (algorithm.Equals("1.2.840.113549.1.12.1.2"))
				keyBits = 40;
			else if (algorithm.Equals("1.2.840.113549.1.12.1.3"))
				keyBits = 192;
			else if (algorithm.Equals("1.2.840.113549.1.12.1.4"))
				keyBits = 128;
			else if (algorithm.Equals("1.2.840.113549.1.12.1.5"))
				keyBits = 128;
			else if (algorithm.Equals("1.2.840.113549.1.12.1.6"))
				keyBits = 40;

			byte[] encoded = parameters.f();
			AHZ pbeParameters = new AHZ();
			pbeParameters.C(encoded);
			// create a PKCS12 parameters block
			Awx generator = new Awx();
			generator.l(pbeParameters.o.L);
			generator.k("SHA1");
			generator.C(this.password);
			byte[] key, iv2;
			byte[] result; // result array

			// Every failure in key derivation or decryption, including a padding error, is
			// reported as a wrong password.
			try
			{
				key = generator.C(pbeParameters.p.C, keyBits / 8);
				// The PKCS#12 KDF always derives an 8-byte IV, which matches the 64-bit block size
				// of both 3-DES and RC2.
				iv2 = generator.r(pbeParameters.p.C, 8);
				ICryptoTransform transform = null;
				if (algorithm.Equals("1.2.840.113549.1.12.1.1") || algorithm.Equals("1.2.840.113549.1.12.1.2"))
				{
					// RC4 decryption
					result = AHJ.I(data, key);
				}
				else if (algorithm.Equals("1.2.840.113549.1.12.1.3") || algorithm.Equals("1.2.840.113549.1.12.1.4"))
				{
					// 3-DES decryption
					SymmetricAlgorithm alg = rVs.e("3des");
					rVs.s(alg, PaddingMode.PKCS7);
					rVs.I(alg, CipherMode.CBC);
					transform = alg.CreateDecryptor(key, iv2);
					result = transform.TransformFinalBlock(data, 0, data.Length);
				}
				else if (algorithm.Equals("1.2.840.113549.1.12.1.5") || algorithm.Equals("1.2.840.113549.1.12.1.6"))
				{
					// RC2 decryption
					SymmetricAlgorithm alg = rVs.e("rc2");
					rVs.s(alg, PaddingMode.PKCS7);
					rVs.I(alg, CipherMode.CBC);
					// RC2 takes its effective key size separately from the key bytes, so the
					// 40-bit and 128-bit variants both need this call.
					rVs.Q(alg, keyBits);
					transform = alg.CreateDecryptor(key, iv2);
					result = transform.TransformFinalBlock(data, 0, data.Length);
				}
				else
					result = AAD.eqh;
			}
			catch (Exception ex)
			{
				throw new AlJ(ex, 271, "Cannot open certificate store: The specified password is not correct.");
			}
			return result;
		}
		
		// decrypt a shrouded key bag and convert the key to the PKCS#8 format
		private byte[] ConvertPrivateKey(AHV bag)
		{
			byte[] decrypted = null;
			if (bag != null)
			{
				String algorithm = bag.J.o.o;
				AQp parameters = bag.J.C;
				decrypted = DecryptWithFallback(bag.i.L, algorithm, parameters);
			}

			AHI info = new AHI();
			try
			{
				info.C(decrypted);
			}
			catch
			{
				throw new AlJ(500, "Private key could not be parsed.");
			}
			this.keyAlgorithm = info.X.o.o;
			
			// For RSA the key is rebuilt with version 0 and only the algorithm OID, so any
			// parameters or attributes from the decrypted key are dropped.
			if (keyAlgorithm.Equals("1.2.840.113549.1.1.1")) // RSA algorithm
			{
				byte[] keyData = Als.W(info.q.L);
				info = new AHI();
				info.l.C = 0;
				info.X.o.o = keyAlgorithm;
				info.q.L = keyData;
				return Als.W(info.f());
			}

			if (keyAlgorithm.Equals("1.2.840.10040.4.1")) // DSA algorithm
			{
				byte[] keyData = Als.W(info.q.L);
				AHI result = new AHI();
				result.l.C = 0;
				result.X = info.X;
				result.q.L = keyData;
				return Als.W(result.f());
			}

			if (keyAlgorithm.Equals("1.2.840.10045.2.1")) // ECDSA algorithm
			{
				byte[] keyData = Als.W(info.q.L);
				AHI result = new AHI();
				result.l.C = 0;
				result.X = info.X;
				result.q.L = keyData;
				return Als.W(result.f());
			}

			// Ed25519 and Ed448 are written with version 1, because that version carries the
			// public key. When the bag omits the public key, it is derived from the private value
			// so the output always includes one.
			if (keyAlgorithm.Equals("1.3.101.112") || keyAlgorithm.Equals("1.3.101.113")) // Ed25519 or Ed448 algorithm
			{
				byte[] keyData = Als.W(info.q.L);
				AHI result = new AHI();
				result.l.C = 1;
				result.X = info.X;
				result.q.L = keyData;
				if (info.K == null || info.K.Length == 0)
				{
					// Public key omitted. Construct it from the private key.
					rVI curve = new rVI();
					curve.a(info.X.o.o);
					AQE privateValue = new AQE(keyData);
					curve.ejf = privateValue.cJ();
					curve.J();
					AQE publicValue = new AQE();
					publicValue.s(curve.eje, 129);
					info.K = publicValue.cs();
				}
				result.K = info.K;
				return Als.W(result.f());
			}

			// Any other key algorithm returns null, and ReadBags then passes that null on to the
			// PEM conversion.
			return null;
		}

		// return the private key in PEM form for the given key id, or an empty string if it was not found
		public String D(String keyId)
		{
			for (int i = 0; i < o.T(); i++)
			{
				String id = (String)o.J(i);
				if (id.Equals(keyId))
				{
					return (String)this.G.J(i);
				}
			}
			return "";
		}
	}

	/// <summary>
	/// References a PKCS#7 certificate bundle
	/// </summary>
	sealed class Asr
	{
		// contains a set of certificates, first of which is our authentication certificate
		public AQx fds = new AQx();
		
		// we need to preserve the original data, in addition to extracting certificates.
		public byte[] D = AAD.eqh;
		
		public AsA r = null;
		
		// parse a PKCS#7 certificate bundle
		public void T(byte[] a)
		{
			AEp info = new AEp();
			info.C(a);
			if (!(info.K.fve is AEI))
				throw new AlJ(271, "Blob is not a correct PKCS7 structure.");
			AEI signedData = (AEI)info.K.fve;
			for (int i = 0; i < signedData.fvw.T(); i++)
				fds.Add(signedData.fvw.P(i));
			// The chain is sorted before r is set, so the default certificate is the first
			// certificate of the sorted chain.
			SortChain(fds);
			// The raw bundle is kept because the certificates alone cannot rebuild the original
			// structure.
			D = a;
			r = fds.T() == 0 ? null : new AsA((AEo)fds.J(0));
		}

		// sort the certificates by subject/issuer into a chain
		private void SortChain(AQx list)
		{
			// nothing to sort
			if (list.T() <= 1)
				return;
			
			AQx sorted = new AQx();
			// move the first certificate to the temp list and remove it from the original storage
			AEo current = (AEo)list.J(0);
			list.l(0);
			sorted.Add(current);
			// add linked certificates to the top of the temp list
			while (true)
			{
				AEo newCert = FindLinked(current, list, true);
				if (newCert != null)
				{
					// new certificate found, continue our search
					current = newCert;
					sorted.T(current, 0);
					continue;
				}
				break;
			}
			
			// take the last certificate and go in the other direction, adding certificates to the bottom of the list
			current = (AEo)sorted.J(sorted.T() - 1);
			while (true)
			{
				AEo newCert = FindLinked(current, list, false);
				if (newCert != null)
				{
					// new certificate found, continue our search
					current = newCert;
					sorted.Add(current);
					continue;
				}
				break;
			}
			
			// copy the contents of the temporary storage back to the original place
			list.Clear();
			for (int j = 0; j < sorted.T(); j++)
				list.Add(sorted.J(j));
		}
		
		// find a certificate linked by name to the given one and remove it from the candidates
		private AEo FindLinked(AEo current, AQx candidates, bool forward)
		{
			String subjectName = AQZ.X(current.r.T.P.t);
			String issuerName = AQZ.X(current.r.T.e.t);
			if (forward)
			{
				for (int i = 0; i < candidates.T(); i++)
				{
					AEo candidate = (AEo)candidates.J(i);
					// check if candidate.subject = current.issuer
					String candidateSubject = AQZ.X(candidate.r.T.P.t);
					if (issuerName.Equals(candidateSubject))
					{
						// Each matched candidate is removed, so every certificate is used at most
						// once and the loops always end. A self-signed certificate matches only if
						// it is still among the candidates.
						candidates.l(i);
						return candidate;
					}
				}
			}
			else
			{
				for (int i = 0; i < candidates.T(); i++)
				{
					AEo candidate = (AEo)candidates.J(i);
					// check if candidate.issuer = current.subject
					String candidateIssuer = AQZ.X(candidate.r.T.e.t);
					if (subjectName.Equals(candidateIssuer))
					{
						candidates.l(i);
						return candidate;
					}
				}
			}
			return null;
		}
	}

	/// <summary>
	/// References a single certificate, both private key and public certificate.
	/// </summary>
	sealed class AsA
	{
		public AEo p = null;
		public AsF M = null;

		// reference the final certificate.
		public AsA(AEo a)
		{
			this.p = a;
			M = new AsF();
			// The public key of the certificate is loaded into M, which is how cJ() and the export
			// methods obtain a key from a certificate.
			AQZ.mw(M, p.r.T.fvm);
		}

		// reference the final certificate.
		public AsA(byte[] a)
		{
			this.p = new AEo();
			M = new AsF();
			this.p.C(a);
			AQZ.mw(M, p.r.T.fvm);
		}

		// export the final certificate to blob form
		public byte[] v()
		{
			return p == null ? AAD.eqh : p.f();
		}
	}

	// private key storage
	sealed class AsY
	{
		public int v;
		// algorithm identifier
		public String h = null;
		public String Q = null;
		public String L = null;
		public String I = null;
		// encoded content of the first element
		public byte[] fdt = null;
		public byte[] m = null;
		
		public AQx e = new AQx();
		public AQx P = new AQx();
		
		public void G(byte[] a)
		{
			AQE root = new AQE(a);
			root.Gc();
			AQE content = root.Qc(0);
			fdt = content.D();
			// optional leading integer
			int i = 0;
			// The leading integer is optional, so i counts the parsed elements. Each later
			// optional field is tested by its tag: 0x17 is UTCTime, 0x30 is SEQUENCE and 0xA0 is
			// context tag 0.
			if (content.Qc(i).e() == 2)
				v = content.Qc(i++).T(0);

			AED algorithm = new AED();
			algorithm.Yo(content.Qc(i++).D(), 0);
			h = algorithm.o.o;
			Pelbedor name = new Pelbedor();
			name.C(content.Qc(i++).D());
			Q = AQZ.Pd(AQZ.X(name));
			AQQ text = new AQQ();
			text.C(content.Qc(i++).D());
			L = text.T();

			if (content.Qc(i).e() == 0x17)
			{
				AQQ optionalText = new AQQ();
				optionalText.C(content.Qc(i++).D());
				I = optionalText.T();
			}

			if (content.Qc(i).e() == 0x30)
			{
				AQE list = content.Qc(i++);
				for (int j = 0; j < list.GG(); j++)
				{
					AQE item = list.Qc(j);
					byte[] id = item.Qc(0).D(0);
					e.Add(id);
					String value = new AQQ(Als.tI(item.Qc(1).D(0))).T();
					P.Add(value);
					if (item.GG() > 2)
					{
						// attributes, skip here
						byte[] attributes = item.Qc(2).D(0);
					}
				}
			}

			if (content.Qc(i).e() == 0xA0)
			{
				byte[] extra = content.Qc(i++).D(0);
			}

			// The content is the first element of the root. The last element becomes m.
			byte[] second = root.Qc(1).D(0);
			m = root.Qc(2).cG();
		}
	}

	/// <summary>
	/// PKCS#11 certificate store (hardware token)
	/// </summary>
	sealed class AsK
	{
		// public certificate only
		public AsA e = null;

		// hardware token certificate object
		public AsF r = null;

		// hardware token key attributes
		public Hashtable p = new Hashtable();

		// parse the PKCS#11 store description: library path on the first line, then the encoded token data
		public void G(String a, String b)
		{
			try
			{
				// EOL conversion (DOS -> UNIX)
				a = a.Replace("\r\n", "\n").Replace("\r", "\n");

				// split the string containing the PKCS#11 structure to two parts
				int idxEOL = a.IndexOf("\n");
				if (idxEOL < 0)
					throw new AlJ(202, "Invalid PKCS#11 certificate store: PKCS#11 Cryptoki library missed.");

				String stPKCS11 = Als.IG(a, 0, idxEOL);
				String stBinary = Als.IG(a, idxEOL + 1, a.Length);

				// process the PKCS#11 part of the storage
				byte[] stBinaryStorage = AQZ.mQ(stBinary, "SECURITY KEY");

				// initialize the handler
				AQE reader = new AQE(stBinaryStorage);
				reader.Gc();
				// Exactly 14 fields are required, because both the reader below and h() assume
				// that fixed order.
				if (reader.GG() != 14)
					throw new AlJ(202, "Invalid PKCS#11 certificate store");

				// fill in the hash table
				All.e(p, "PKCS11_DLL_PATH", stPKCS11);
				All.e(p, "PKCS11_SLOT_ID", reader.Qc(0).T());
				All.e(p, "PKCS11_SLOT_DESC", reader.Qc(1).cJ());
				All.e(p, "PKCS11_MANUFACTURER_ID", reader.Qc(2).cJ());
				All.e(p, "PKCS11_HARDWARE_VERSION", reader.Qc(3).cJ());
				All.e(p, "PKCS11_FIRMWARE_VERSION", reader.Qc(4).cJ());
				All.e(p, "PKCS11_TOKEN_LABEL", reader.Qc(5).cJ());
				All.e(p, "PKCS11_TOKEN_MANUFACTURER_ID", reader.Qc(6).cJ());
				All.e(p, "PKCS11_TOKEN_MODEL", reader.Qc(7).cJ());
				All.e(p, "PKCS11_SERIAL_NUMBER", reader.Qc(8).cJ());
				String cPKCS11 = Als.tP(reader.Qc(9).cJ());
				All.e(p, "PKCS11_PUBLIC_KEY_PEM", cPKCS11);
				All.e(p, "PKCS11_KEY_ID", reader.Qc(10).cJ());
				All.e(p, "PKCS11_CERT_NAME", Als.tJ(reader.Qc(11).cJ()));
				All.e(p, "PKCS11_PRIVATE_KEY_HANDLE", (ulong)Als.ts(Als.tP(reader.Qc(12).cJ())));
				All.e(p, "PKCS11_PUBLIC_KEY_HANDLE", (ulong)Als.ts(Als.tP(reader.Qc(13).cJ())));

				// If the stored PEM is a certificate, its public key becomes r. Otherwise the PEM
				// is loaded as a key directly.
				if (cPKCS11.StartsWith("-----BEGIN CERTIFICATE-----"))
				{
					// Read the PKCS#11 store certificate.
					e = new AsA(Als.IG(Als.tX(cPKCS11), "CERTIFICATE"));
					r = e.M;
				}
				else
				{
					r = new AsF();
					AQZ.mh(r, cPKCS11);
				}
				// The token attributes are attached to the key so that operations on the key can
				// reach the slot and the handles.
				r.K = p;
			}
			catch (Exception exKp)
			{
				// Every parse error, including the ones raised above, is rewrapped with code 202
				// and keeps the inner message.
				throw new AlJ(202, "Failed to parse PKCS11 certificate: " + AlJ.T(exKp));
			}
		}

		// export the store description in the same form as it is read
		public String h(string a)
		{
			String stCal = (String)All.T(p, "PKCS11_DLL_PATH");
			AQE writer = new AQE();
			writer.Ge();
			writer.Z((int)All.T(p, "PKCS11_SLOT_ID"));
			writer.v((byte[])All.T(p, "PKCS11_SLOT_DESC"));
			writer.v((byte[])All.T(p, "PKCS11_MANUFACTURER_ID"));
			writer.v((byte[])All.T(p, "PKCS11_HARDWARE_VERSION"));
			writer.v((byte[])All.T(p, "PKCS11_FIRMWARE_VERSION"));
			writer.v((byte[])All.T(p, "PKCS11_TOKEN_LABEL"));
			writer.v((byte[])All.T(p, "PKCS11_TOKEN_MANUFACTURER_ID"));
			writer.v((byte[])All.T(p, "PKCS11_TOKEN_MODEL"));
			writer.v((byte[])All.T(p, "PKCS11_SERIAL_NUMBER"));
			writer.v(Als.ty((String)All.T(p, "PKCS11_PUBLIC_KEY_PEM")));
			writer.v((byte[])All.T(p, "PKCS11_KEY_ID"));
			writer.v(Als.ty((String)All.T(p, "PKCS11_CERT_NAME")));
			writer.v(Als.ty("" + All.T(p, "PKCS11_PRIVATE_KEY_HANDLE")));
			writer.v(Als.ty("" + All.T(p, "PKCS11_PUBLIC_KEY_HANDLE")));
			writer.Gp();
			// This writes the same 14 fields in the order G reads them, with the library path on
			// the first line, so the output can be read back by G.
			return stCal + "\n-----BEGIN SECURITY KEY-----\n" + Als.D(writer.cs()) + "\n-----END SECURITY KEY-----";
		}
	}

	/// <summary>
	/// Contains certificate store abstract.
	/// </summary>
	abstract class Asb
	{
		protected internal Arb n = null;
		protected internal ArK v = null;
		protected internal int e = 0;
		

		public Arb r()
		{
			return this.n;
		}

		public ArK O()
		{
			return this.v;
		}

		public int G()
		{
			return this.e;
		}

		protected internal static Ars h(String a, String b)
		{
			// Uses Ars.r with b only when b is non-empty. A null or empty b uses Ars.m.
			if (b != null && b.Length > 0)
				return Ars.r(a, b);
			else
				return Ars.m(a);
		}

		public abstract int qF();
	}
}
