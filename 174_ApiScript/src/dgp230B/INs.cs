  /*
   * Holds the secret part of a key packet: the S2K usage byte, the symmetric cipher number, the
   * S2K specifier and the stored secret bytes, plus plain secret values kept per algorithm (RSA d
   * and u, x for algorithms 16 and 17, a kIP scalar). KCY parses the packet body into secretData,
   * and KMw writes it back in the same layout, recording where the secret part starts. k decrypts
   * secretData into the value buffers, or, after a has loaded key text, imports parameters
   * instead. f then merges those values with the parameter object from Pc. KMN stores values taken
   * from key parameter objects, and EncryptSecretData and EncryptVersion3 turn them back into
   * secretData.
   */
  using global::System;
  using global::System.Configuration;
  using global::System.Data;
  using global::System.Data.Common;
  using global::System.Data.Odbc;
  using global::System.Diagnostics;
  using global::System.Collections;
  using global::System.Collections.Generic;
  using global::System.Security.Cryptography;
  using global::System.Security.Policy;
  using global::System.Text;
  using global::System.Transactions;
  using global::System.Web.Security;
namespace dgp230B
{
	using dgp230B;

	internal class INs : INe
	{
		/// <summary>
		/// Zero means secretData is stored plain. 254 and 255 mean a cipher byte and an S2K
		/// specifier follow in the packet. Any other value is itself the cipher number, as KCY
		/// shows.
		/// </summary>
		private int s2kUsage;

		/// <summary>
		/// Cipher number for secretData. KCY sets it to 0 for plain data, and to s2kUsage when the
		/// usage is neither 254 nor 255.
		/// </summary>
		private int cipherAlgorithm;

		/// <summary>
		/// Position where the secret part begins, in the output for KMw or in the stream (via z)
		/// for KCY; KCZ returns it.
		/// </summary>
		private int secretDataOffset;

		/// <summary>
		/// Set only by a. When it is non-null, k imports parameters from it instead of decrypting
		/// secretData, and KMw accepts an empty secretData.
		/// </summary>
		private IND importedKey = null;

		private IRF s2kSpecifier = new IRF();

		/// <summary>
		/// Secret fields exactly as stored in the packet, encrypted unless s2kUsage is 0.
		/// </summary>
		private IPv secretData = new IPv();

		/// <summary>
		/// RSA private exponent, filled by k, DecryptVersion3 or KMN; together with coefficientU it
		/// tells U that an RSA key is already in plain form.
		/// </summary>
		private IPv exponentD = new IPv();

		/// <summary>
		/// RSA coefficient, which KMN computes from the primes j and jod instead of reading it from
		/// the parameters.
		/// </summary>
		private IPv coefficientU = new IPv();

		/// <summary>
		/// Secret x for algorithms 16 and 17.
		/// </summary>
		private IPv secretX = new IPv();

		/// <summary>
		/// Secret value for kIP keys, algorithms 18, 19 and 22.
		/// </summary>
		private IPv secretScalar = new IPv();

		private IPv reserved = new IPv();

		public INs()
		{
			// Defaults to usage 254 with cipher 3, so a new packet is written with an S2K
			// specifier; INM later replaces the 5 passed to b with 7.
			this.b(5);
			this.s2kUsage = 254;
			this.cipherAlgorithm = 3;
			this.secretDataOffset = 0;
			this.importedKey = null;
		}

		public int L()
		{
			this.p();
			int num = this.s2kUsage;
			return num;
		}

		/// <summary>
		/// Calls Ice.c only when the usage actually changes. It leaves cipherAlgorithm alone, so
		/// EncryptVersion3 passes the cipher number itself to get the single-byte form.
		/// </summary>
		public void G(int value)
		{
			if (this.s2kUsage != value)
			{
				this.s2kUsage = value;
				((Ice)this).c();
			}
		}

		public int i()
		{
			this.p();
			int num = this.cipherAlgorithm;
			return num;
		}

		public IRF f()
		{
			this.p();
			IRF iRF = this.s2kSpecifier;
			return iRF;
		}

		public byte[] D()
		{
			this.p();
			byte[] numArray = this.exponentD.L();
			return numArray;
		}

		public int o()
		{
			this.p();
			int num = this.exponentD.S();
			return num;
		}

		/// <summary>
		/// Each value setter (U, X, o, S) replaces its buffer and always calls Ice.c afterwards,
		/// even when the bytes are the same.
		/// </summary>
		public void U(byte[] value, int length)
		{
			this.exponentD.D(value, length);
			((Ice)this).c();
		}

		public byte[] b()
		{
			this.p();
			byte[] numArray = this.coefficientU.L();
			return numArray;
		}

		public int k()
		{
			this.p();
			int num = this.coefficientU.S();
			return num;
		}

		public void X(byte[] value, int length)
		{
			this.coefficientU.D(value, length);
			((Ice)this).c();
		}

		public byte[] c()
		{
			this.p();
			byte[] numArray = this.secretX.L();
			return numArray;
		}

		public int t()
		{
			this.p();
			int num = this.secretX.S();
			return num;
		}

		public void o(byte[] value, int length)
		{
			this.secretX.D(value, length);
			((Ice)this).c();
		}

		public byte[] h()
		{
			this.p();
			byte[] numArray = this.secretScalar.L();
			return numArray;
		}

		public int R()
		{
			this.p();
			int num = this.secretScalar.S();
			return num;
		}

		public void S(byte[] value, int length)
		{
			this.secretScalar.D(value, length);
			((Ice)this).c();
		}

		/// <summary>
		/// Calls q and p before returning the offset recorded by the last KCY or KMw.
		/// </summary>
		public override int KCZ()
		{
			this.q();
			this.p();
			int num = this.secretDataOffset;
			return num;
		}

		/// <summary>
		/// RSA counts as plain only when both d and u are present, while x or the kIP scalar alone
		/// is enough; f uses this test to skip decryption.
		/// </summary>
		public bool U()
		{
			bool flag = (this.o() > 0 && this.k() > 0) || this.t() > 0 || this.R() > 0;
			return flag;
		}

		/// <summary>
		/// Decrypts on first use, then fills the secret members of the object from Pc. Each cast
		/// requires Pc to return the type that matches base.b(); an unknown number throws code 109.
		/// </summary>
		public object f(string passphrase)
		{
			if (!this.U())
			{
				this.k(passphrase);
			}
			object obj = this.Pc();
			this.CheckVersion(base.W());
			switch (base.b())
			{
				case 1:
				case 2:
				case 3:
				{
					RSAParameters rsaParameters = (RSAParameters)obj;
					rsaParameters.D = this.D();
					rsaParameters.P = base.L();
					rsaParameters.Q = base.R();
					return rsaParameters;
				}
				case 17:
				{
					DSAParameters dsaParameters = (DSAParameters)obj;
					dsaParameters.X = this.c();
					return dsaParameters;
				}
				case 16:
				{
					// vZv.w blocks ElGamal here and also in KMN and ImportKey.
					if (vZv.w)
					{
						throw new Ibk(109, "ElGamal is not a FIPS compliant algorithm.");
					}
					kIa elGamalKey = (kIa)obj;
					elGamalKey.s = this.c();
					return elGamalKey;
				}
				case 18:
				{
					kIP eccKey = (kIP)obj;
					// When q() is true, the stored scalar goes through bIR.q and bIR.Lp into fav.
					// KMN applies the same two calls before storing, so both places must stay in
					// step.
					if (!eccKey.q())
					{
						eccKey.u = this.h();
					}
					else
					{
						eccKey.fav = bIR.q(this.h());
						bIR.Lp(eccKey.fav);
					}
					return eccKey;
				}
				case 19:
				{
					kIP eccKey = (kIP)obj;
					eccKey.u = this.h();
					return eccKey;
				}
				case 22:
				{
					kIP eccKey = (kIP)obj;
					eccKey.fav = this.h();
					return eccKey;
				}
				default:
				{
					IPv message = new IPv();
					message.E("Unsupport public-key algorithms: ");
					message.U(IRc.Gm(base.b()));
					throw new Ibk(109, message.b());
				}
			}
		}

		/// <summary>
		/// Stores the secret values from a key parameter object and passes an algorithm number to
		/// L: RSAParameters give 1, DSAParameters 17, kIa 16, and kIP 22, 19 or 18. Any other type
		/// throws code 109. base.KMN runs before the type is checked.
		/// </summary>
		public override void KMN(object keyParameters)
		{
			int num;
			base.KMN(keyParameters);
			if (!(keyParameters is RSAParameters))
			{
				if (!(keyParameters is DSAParameters))
				{
					if (!(keyParameters is kIa))
					{
						if (!(keyParameters is kIP))
						{
							IPv message = new IPv();
							message.E("Unsupport public-key algorithms: ");
							message.U(IRc.Gm(base.b()));
							throw new Ibk(109, message.b());
						}
						else
						{
							kIP eccKey = (kIP)keyParameters;
							// E() is tested before q(), so a kIP with E() true takes 22 and stores
							// fav unchanged, whatever q() returns.
							if (!eccKey.E())
							{
								if (!eccKey.q())
								{
									this.S(eccKey.u, eccKey.u.Length);
									num = 19;
								}
								else
								{
									byte[] numArray = bIR.q(eccKey.fav);
									bIR.Lp(numArray);
									this.S(numArray, numArray.Length);
									num = 18;
								}
							}
							else
							{
								this.S(eccKey.fav, eccKey.fav.Length);
								num = 22;
							}
							this.L((byte)num);
						}
					}
					else
					{
						if (vZv.w)
						{
							throw new Ibk(109, "ElGamal is not a FIPS compliant algorithm.");
						}
						kIa elGamalKey = (kIa)keyParameters;
						this.o(elGamalKey.s, elGamalKey.s.Length);
						this.L((byte)16);
					}
				}
				else
				{
					DSAParameters dsaParameters = (DSAParameters)keyParameters;
					this.o(dsaParameters.X, dsaParameters.X.Length);
					this.L((byte)17);
				}
			}
			else
			{
				RSAParameters rsaParameters = (RSAParameters)keyParameters;
				// Only D, P and Q are read from the parameters; u is recomputed through
				// ComputeInverse from the stored j and jod.
				IPv coefficient = new IPv();
				this.U(rsaParameters.D, rsaParameters.D.Length);
				this.D(rsaParameters.P, rsaParameters.P.Length);
				base.o(rsaParameters.Q, rsaParameters.Q.Length);
				this.ComputeInverse(this.j, this.jod, coefficient);
				this.X(coefficient.L(), coefficient.S());
				this.L((byte)1);
			}
		}

		/// <summary>
		/// For versions other than 3, an IRc.GL passphrase forces usage 0, and usage 0 with a
		/// passphrase is raised to 254. The values are written with Ice.p and followed by an
		/// IRc.R(2) hash when usage is 254, or by IRc.U's check value otherwise. With a nonzero
		/// usage the result is encrypted in CFB mode, and secretData becomes the IV followed by the
		/// ciphertext. Failures are rethrown as code 123.
		/// </summary>
		private void EncryptSecretData(string passphrase)
		{
			if (base.W() != 3)
			{
				if (IRc.GL(passphrase))
				{
					this.G(0);
				}
				else if (this.L() == 0)
				{
					this.G(254);
				}
				IPv plain = new IPv();
				try
				{
					switch (base.b())
					{
						case 1:
						case 2:
						case 3:
						{
							Ice.p(plain, this.D(), this.o());
							// Primes are written smaller first. When p is not less than q, q goes
							// first and the coefficient is recomputed with the roles swapped, so
							// the written coefficient matches the written order while coefficientU
							// stays the same.
							if (this.IsPLessThanQ())
							{
								Ice.p(plain, base.L(), base.c());
								Ice.p(plain, base.R(), this.a());
								Ice.p(plain, this.b(), this.k());
							}
							else
							{
								IPv coefficient = new IPv();
								Ice.p(plain, base.R(), this.a());
								Ice.p(plain, base.L(), base.c());
								this.ComputeInverse(this.jod, this.j, coefficient);
								Ice.p(plain, coefficient.L(), coefficient.S());
							}
							break;
						}
						case 16:
						case 17:
						{
							Ice.p(plain, this.c(), this.t());
							break;
						}
						case 18:
						case 19:
						case 22:
						{
							Ice.p(plain, this.h(), this.R());
							break;
						}
						default:
						{
							IPv message = new IPv();
							message.E("Unsupport public-key algorithms: ");
							message.U(IRc.Gm(base.b()));
							throw new Ibk(109, message.b());
						}
					}
					if (this.L() == 254)
					{
						kyy hash = IRc.R(2);
						IRc.E(hash, plain.L(), plain.S());
						IRc.k(hash, plain);
					}
					else
					{
						IRc.U(plain.L(), plain.S(), plain);
					}
					if (this.L() != 0)
					{
						bbP key = new bbP();
						// Usage 254 or 255 derives the key from the S2K specifier with IRc.GV of
						// the cipher. Other nonzero values use a single IRc.R(1) hash of the
						// passphrase bytes, as version 3 does.
						if (this.L() == 254 || this.L() == 255)
						{
							this.f().E(key, passphrase, IRc.GV(this.i()));
						}
						else
						{
							IPv passphraseBytes = new IPv();
							IRc.t(passphraseBytes, passphrase);
							kyy hash = IRc.R(1);
							IRc.E(hash, passphraseBytes.L(), passphraseBytes.S());
							IRc.a(hash, key);
						}
						IPv iv = new IPv();
						// The IV is one cipher block: IRc.i gives bits, so 128 would give a
						// 16-byte IV from IRc.n.
						IRc.n(iv, IRc.i(this.i()) / 8);
						kyy cipher = IRc.U(this.i(), key.h(), iv.L(), false, CipherMode.CFB, PaddingMode.None);
						IPv encrypted = new IPv();
						encrypted.f(cipher.o(plain.L(), 0, plain.S(), true));
						// plain is emptied and reused to hold the IV followed by the ciphertext,
						// the layout that k hands to IND.Q.
						plain.m();
						plain.o(iv.L(), iv.S());
						plain.o(encrypted.L(), encrypted.S());
					}
					this.secretData.D(plain.L(), plain.S());
					((Ice)this).c();
				}
				catch (Exception exception)
				{
					throw new Ibk(exception, 123, IRc.q(123, Ibk.q(exception)));
				}
			}
			else
			{
				// Version 3 refuses an IRc.GL passphrase unless usage is already 0;
				// EncryptVersion3 then sets usage to the cipher number anyway.
				if (IRc.GL(passphrase) && this.L() != 0)
				{
					throw new Ibk(122, IRc.Gk(122));
				}
				this.EncryptVersion3(passphrase);
			}
		}

		/// <summary>
		/// Fills the plain value buffers after checking the version. With an imported key it
		/// imports instead. Otherwise secretData must be nonempty (code 508), and an IRc.GL
		/// passphrase is accepted only with usage 0 (code 122). Version 4 data is decrypted by
		/// IND.Q and read back in the order EncryptSecretData writes it; version 3 goes to
		/// DecryptVersion3.
		/// </summary>
		public void k(string passphrase)
		{
			this.CheckVersion(base.W());
			if (!this.HasImportedKey())
			{
				if (this.secretData.S() <= 0)
				{
					throw new Ibk(508, "No secret key data, should not happen!");
				}
				if (IRc.GL(passphrase) && this.L() != 0)
				{
					throw new Ibk(122, IRc.Gk(122));
				}
				if (base.W() != 3)
				{
					IPv decrypted = new IPv();
					try
					{
						IND.Q(this.i(), this.L(), passphrase, this.f(), this.secretData.L(), this.secretData.S(), decrypted);
						Ice reader = new Ice();
						reader.R(decrypted.L(), decrypted.S());
						switch (base.b())
						{
							case 1:
							case 2:
							case 3:
							{
								// Buffers are emptied before reading; RSA values come in the order
								// d, j, jod, u.
								this.exponentD.m();
								this.j.m();
								this.jod.m();
								this.coefficientU.m();
								reader.n(this.exponentD);
								reader.n(this.j);
								reader.n(this.jod);
								reader.n(this.coefficientU);
								break;
							}
							case 16:
							case 17:
							{
								this.secretX.m();
								reader.n(this.secretX);
								break;
							}
							case 18:
							case 19:
							case 22:
							{
								this.secretScalar.m();
								reader.n(this.secretScalar);
								break;
							}
							default:
							{
								IPv message = new IPv();
								message.E("Unsupport public-key algorithms: ");
								message.U(IRc.Gm(base.b()));
								throw new Ibk(109, message.b());
							}
						}
					}
					catch (Exception exception)
					{
						// Every failure, a wrong passphrase or malformed data alike, becomes code
						// 122, so callers cannot tell them apart.
						throw new Ibk(exception, 122, IRc.Gk(122));
					}
				}
				else
				{
					this.DecryptVersion3(passphrase);
				}
			}
			else
			{
				this.ImportKey(passphrase, false);
			}
		}

		/// <summary>
		/// Loads key text into a new IND and calls n; after this, k takes the ImportKey path
		/// instead of using secretData.
		/// </summary>
		public void a(string keyText)
		{
			this.importedKey = new IND();
			this.importedKey.U(keyText);
			this.n();
		}

		/// <summary>
		/// secretData is split into an IV of one cipher block, a middle part read as d, p, q and u,
		/// and a final 2-byte check value. With a 16-byte IV and 300 bytes of secretData, the
		/// middle part is bytes 16 to 297 (282 bytes) and the check value is bytes 298 and 299.
		/// </summary>
		private void DecryptVersion3(string passphrase)
		{
			if (base.b() != 1)
			{
				throw new Ibk(109, "Version 3 key packet only support RSA public-key algorithm.");
			}
			try
			{
				IPv iv = new IPv();
				IPv encrypted = new IPv();
				IPv checksum = new IPv();
				iv.D(this.secretData.L(), IRc.i(this.i()) / 8);
				encrypted.D(this.secretData.Xc(iv.S()), this.secretData.S() - iv.S() - 2);
				checksum.D(this.secretData.Xc(iv.S() + encrypted.S()), 2);
				Ice reader = new Ice();
				reader.R(encrypted.L(), encrypted.S());
				IPv d = new IPv();
				IPv p = new IPv();
				IPv q = new IPv();
				IPv u = new IPv();
				IPv decrypted = new IPv();
				reader.D(d, false);
				reader.D(p, false);
				reader.D(q, false);
				reader.D(u, false);
				// The key is one IRc.R(1) hash of the passphrase bytes; version 3 has no S2K
				// specifier.
				bbP key = new bbP();
				IPv passphraseBytes = new IPv();
				IRc.t(passphraseBytes, passphrase);
				kyy hash = IRc.R(1);
				IRc.E(hash, passphraseBytes.L(), passphraseBytes.S());
				IRc.a(hash, key);
				// Each value is decrypted by a new CFB cipher whose IV is the last block of the
				// previous value's ciphertext, matching EncryptVersion3. The IV is taken from each
				// value before Xy replaces it with the plaintext.
				kyy cipher = IRc.U(this.i(), key.h(), iv.L(), true, CipherMode.CFB, PaddingMode.None);
				decrypted.m();
				decrypted.f(cipher.S(d.L(), 0, d.S(), true));
				iv.D(d.Xc(d.S() - iv.S()), iv.S());
				d.Xy(decrypted);
				cipher = IRc.U(this.i(), key.h(), iv.L(), true, CipherMode.CFB, PaddingMode.None);
				decrypted.m();
				decrypted.f(cipher.S(p.L(), 0, p.S(), true));
				iv.D(p.Xc(p.S() - iv.S()), iv.S());
				p.Xy(decrypted);
				cipher = IRc.U(this.i(), key.h(), iv.L(), true, CipherMode.CFB, PaddingMode.None);
				decrypted.m();
				decrypted.f(cipher.S(q.L(), 0, q.S(), true));
				iv.D(q.Xc(q.S() - iv.S()), iv.S());
				q.Xy(decrypted);
				cipher = IRc.U(this.i(), key.h(), iv.L(), true, CipherMode.CFB, PaddingMode.None);
				decrypted.m();
				decrypted.f(cipher.S(u.L(), 0, u.S(), true));
				u.Xy(decrypted);
				encrypted.m();
				Ice.p(encrypted, d.L(), d.S());
				Ice.p(encrypted, p.L(), p.S());
				Ice.p(encrypted, q.L(), q.S());
				Ice.p(encrypted, u.L(), u.S());
				// The check value is recomputed over the decrypted values written again with
				// Ice.p.
				IPv computed = new IPv();
				IRc.U(encrypted.L(), encrypted.S(), computed);
				if (!checksum.X(computed.L(), computed.S()))
				{
					// On a mismatch, d is kept only when its length is not a multiple of 8 and it
					// passes IsRsaExponentValid; p, q and u are then emptied. Otherwise code 122
					// is thrown.
					if (d.S() % 8 == 0 || !this.IsRsaExponentValid(d.L()))
					{
						throw new Ibk(122, IRc.Gk(122));
					}
					else
					{
						p.m();
						q.m();
						u.m();
					}
				}
				this.j.Xy(p);
				this.jod.Xy(q);
				this.coefficientU.Xy(u);
				this.exponentD.Xy(d);
			}
			catch (Exception exception)
			{
				throw new Ibk(exception, 122, IRc.Gk(122));
			}
		}

		/// <summary>
		/// Gives the passphrase to IND.D, then acts on the kind from IND.a. Kind 1 gives RSA and
		/// kind 2 DSA parameters, both passed through kks before KMN; kind 3 gives a kIP, and kind
		/// 4 a kIa, which vZv.w blocks. Other kinds change nothing. With encrypt true the values
		/// are also written into secretData.
		/// </summary>
		private void ImportKey(string passphrase, bool encrypt)
		{
			this.importedKey.D(passphrase);
			int num = this.importedKey.a();
			if (num != 1)
			{
				if (num != 2)
				{
					if (num != 3)
					{
						if (num == 4)
						{
							if (vZv.w)
							{
								throw new Ibk(109, "ElGamal is not a FIPS compliant algorithm.");
							}
							kIa elGamalKey = new kIa();
							this.importedKey.o(ref elGamalKey);
							this.KMN(elGamalKey);
						}
					}
					else
					{
						byte algorithm = base.b();
						kIP eccKey = new kIP();
						this.importedKey.y(ref eccKey);
						this.KMN(eccKey);
						// KMN picks 18 or 19 from the kIP itself, so a number of 18 or 19 read
						// before the call is put back afterwards.
						if (algorithm == 18 || algorithm == 19)
						{
							this.L(algorithm);
						}
					}
				}
				else
				{
					DSAParameters dsaParameters = new DSAParameters();
					this.importedKey.q(ref dsaParameters);
					kks.Cy(ref dsaParameters);
					this.KMN(dsaParameters);
				}
			}
			else
			{
				RSAParameters rsaParameters = new RSAParameters();
				this.importedKey.a(ref rsaParameters);
				kks.CL(ref rsaParameters);
				this.KMN(rsaParameters);
			}
			if (encrypt)
			{
				this.EncryptSecretData(passphrase);
			}
		}

		/// <summary>
		/// Tests d with the public exponent G and modulus y by encrypting a fixed sample through
		/// kyy and decrypting it again. A CryptographicException gives false; other exceptions
		/// reach the caller's catch.
		/// </summary>
		private bool IsRsaExponentValid(byte[] exponent)
		{
			bool flag;
			try
			{
				kyy rsa = new kyy();
				RSAParameters rsaParameters = new RSAParameters()
				{
					D = exponent,
					Exponent = this.G(),
					Modulus = this.y()
				};
				rsa.f(rsaParameters);
				IPv sample = new IPv();
				sample.E("Hello Kitty");
				byte[] encrypted = rsa.D(sample.L());
				byte[] decrypted = rsa.o(encrypted);
				flag = sample.XS(decrypted);
			}
			catch (CryptographicException)
			{
				flag = false;
			}
			return flag;
		}

		/// <summary>
		/// Writes the RSA values in the layout DecryptVersion3 reads. The IV comes first; then, for
		/// each of d, p, q and u, Ice.L's output for the plain value followed by its ciphertext;
		/// then IRc.U's check value over the plain values. Usage is set to the cipher number, so
		/// KMw writes a single cipher byte.
		/// </summary>
		private void EncryptVersion3(string passphrase)
		{
			if (base.b() != 1)
			{
				throw new Ibk(109, "Version 3 key packet only support RSA public-key algorithm.");
			}
			this.G(this.i());
			try
			{
				bbP key = new bbP();
				IPv passphraseBytes = new IPv();
				IRc.t(passphraseBytes, passphrase);
				kyy hash = IRc.R(1);
				IRc.E(hash, passphraseBytes.L(), passphraseBytes.S());
				IRc.a(hash, key);
				IPv iv = new IPv();
				IPv chainedIv = new IPv();
				IRc.n(iv, IRc.i(this.i()) / 8);
				kyy cipher = IRc.U(this.i(), key.h(), iv.L(), false, CipherMode.CFB, PaddingMode.None);
				IPv encryptedD = new IPv();
				encryptedD.f(cipher.o(this.D(), 0, this.o(), true));
				// The next IV is the last block of the previous ciphertext, taken from the end of
				// encryptedD with the length of iv.
				chainedIv.D(encryptedD.Xc(encryptedD.S() - iv.S()), iv.S());
				IPv encryptedP = new IPv();
				cipher = IRc.U(this.i(), key.h(), chainedIv.L(), false, CipherMode.CFB, PaddingMode.None);
				encryptedP.f(cipher.o(base.L(), 0, base.c(), true));
				chainedIv.D(encryptedP.Xc(encryptedP.S() - iv.S()), iv.S());
				IPv encryptedQ = new IPv();
				cipher = IRc.U(this.i(), key.h(), chainedIv.L(), false, CipherMode.CFB, PaddingMode.None);
				encryptedQ.f(cipher.o(base.R(), 0, this.a(), true));
				chainedIv.D(encryptedQ.Xc(encryptedQ.S() - iv.S()), iv.S());
				IPv encryptedU = new IPv();
				cipher = IRc.U(this.i(), key.h(), chainedIv.L(), false, CipherMode.CFB, PaddingMode.None);
				encryptedU.f(cipher.o(this.b(), 0, this.k(), true));
				this.secretData.m();
				this.secretData.o(iv.L(), iv.S());
				Ice.L(this.secretData, this.D(), this.o());
				this.secretData.o(encryptedD.L(), encryptedD.S());
				Ice.L(this.secretData, base.L(), base.c());
				this.secretData.o(encryptedP.L(), encryptedP.S());
				Ice.L(this.secretData, base.R(), this.a());
				this.secretData.o(encryptedQ.L(), encryptedQ.S());
				Ice.L(this.secretData, this.b(), this.k());
				this.secretData.o(encryptedU.L(), encryptedU.S());
				IPv plain = new IPv();
				Ice.p(plain, this.D(), this.o());
				Ice.p(plain, base.L(), base.c());
				Ice.p(plain, base.R(), this.a());
				Ice.p(plain, this.b(), this.k());
				IRc.U(plain.L(), plain.S(), this.secretData);
				((Ice)this).c();
			}
			catch (Exception exception)
			{
				throw new Ibk(exception, 123, IRc.Gk(123));
			}
		}

		/// <summary>
		/// Only versions 3 and 4 pass; any other version throws code 108.
		/// </summary>
		private void CheckVersion(int version)
		{
			if (version != 3 && version != 4)
			{
				IPv message = new IPv();
				message.E("Do not support version ");
				message.o(version);
				message.U(" secret key or secret-subkey packet");
				throw new Ibk(108, message.b());
			}
		}

		/// <summary>
		/// True when RY, comparing j with jod as kDk numbers, returns a negative value.
		/// </summary>
		private bool IsPLessThanQ()
		{
			bool flag;
			kDk p = new kDk(1, this.j.L());
			kDk q = new kDk(1, this.jod.L());
			flag = p.RY(q) < 0;
			return flag;
		}

		private void ComputeInverse(IPv value, IPv modulus, IPv result)
		{
			result.f(IRc.D((new kDk(1, value.L())).a(new kDk(1, modulus.L()))));
		}

		/// <summary>
		/// Appends the secret part after base.KMw and records its start offset. Usage 0 writes only
		/// that byte; 254 or 255 writes usage, cipher and the S2K specifier; any other value writes
		/// only the cipher byte, which KCY reads back as both usage and cipher. For example, usage
		/// 7 with cipher 7 gives a single byte 7. secretData follows, and it must be nonempty
		/// unless a key was imported (code 113).
		/// </summary>
		protected internal override void KMw(IPv output)
		{
			base.KMw(output);
			this.secretDataOffset = output.S();
			if (this.s2kUsage != 0)
			{
				if (this.s2kUsage == 254 || this.s2kUsage == 255)
				{
					Ice.c(output, this.s2kUsage, 1);
					Ice.c(output, this.cipherAlgorithm, 1);
					Ice.c(output, this.s2kSpecifier);
				}
				else
				{
					Ice.c(output, this.cipherAlgorithm, 1);
				}
			}
			else
			{
				Ice.c(output, this.s2kUsage, 1);
			}
			if (this.secretData.S() <= 0 && !this.HasImportedKey())
			{
				throw new Ibk(113, IRc.Gk(113));
			}
			output.o(this.secretData.L(), this.secretData.S());
		}

		/// <summary>
		/// Mirrors KMw. It reads one usage byte, then the cipher and S2K specifier for 254 and 255;
		/// other nonzero usage also serves as the cipher, and 0 sets the cipher to 0. secretData is
		/// emptied and refilled through h, and nothing is decrypted until k runs.
		/// </summary>
		protected internal override void KCY()
		{
			base.KCY();
			this.secretDataOffset = this.z();
			this.s2kUsage = this.S(1);
			if (this.s2kUsage != 0)
			{
				if (this.s2kUsage == 254 || this.s2kUsage == 255)
				{
					this.cipherAlgorithm = this.S(1);
					this.R(this.s2kSpecifier);
				}
				else
				{
					this.cipherAlgorithm = this.s2kUsage;
				}
			}
			else
			{
				this.cipherAlgorithm = 0;
			}
			this.secretData.m();
			((Ice)this).h(this.secretData, -1);
		}

		private bool HasImportedKey()
		{
			bool flag = this.importedKey != null;
			return flag;
		}

		/// <summary>
		/// base.ToString is called for what it puts in the shared jmo buffer, and its return value
		/// is dropped; the secret fields are appended after it.
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			this.jmo.U("\r\n\tS2K Usage: ");
			this.jmo.o(this.L());
			this.jmo.U("\r\n\tSecret-Key Encryption: ");
			if (this.L() != 0)
			{
				if (this.L() != 254 && this.L() != 255)
				{
					this.jmo.U("\r\n\t\tSymmetric Alg: ");
					this.jmo.U(IRc.GS(this.i()));
				}
				else
				{
					this.jmo.U("\r\n\t\tSymmetric Alg: ");
					this.jmo.U(IRc.GS(this.i()));
					this.jmo.U("\r\n\t\tS2K: ");
					this.jmo.U(this.s2kSpecifier.ToString());
				}
			}
			else
			{
				this.jmo.U("Unencrypted");
			}
			// Prints only the encrypted length while d and x are both empty; otherwise it prints
			// the values for the algorithm.
			if (this.o() <= 0 && this.t() <= 0)
			{
				this.jmo.U("\r\n\t[Encrypted Data] len: ");
				this.jmo.o(this.secretData.S());
			}
			else
			{
				switch (base.b())
				{
					case 1:
					case 2:
					case 3:
					{
						this.jmo.U("\r\n\td: ");
						IRc.EL(this.D(), this.o(), this.jmo);
						this.jmo.U("\r\n\tp: ");
						IRc.EL(base.L(), base.c(), this.jmo);
						this.jmo.U("\r\n\tq: ");
						IRc.EL(base.R(), this.a(), this.jmo);
						this.jmo.U("\r\n\tu: ");
						IRc.EL(this.b(), this.k(), this.jmo);
						break;
					}
					case 16:
					case 17:
					{
						this.jmo.U("\r\n\tx: ");
						IRc.EL(this.c(), this.t(), this.jmo);
						break;
					}
					case 18:
					case 19:
					case 22:
					{
						this.jmo.U("\r\n\tsk: ");
						IRc.EL(this.h(), this.R(), this.jmo);
						break;
					}
					default:
					{
						this.jmo.U("\r\n\tUnsupported public-key algorithm!!!");
						break;
					}
				}
			}
			string str = this.jmo.b();
			return str;
		}

		/// <summary>
		/// Copies secret state only when source.i() is 5 or 7, the numbers INs and INM pass to b.
		/// Buffers are copied with Xy, and a non-null imported key goes into a new IND through J.
		/// </summary>
		public override void Ve(INe source)
		{
			base.Ve(source);
			if (source.i() == 7 || source.i() == 5)
			{
				INs other = (INs)source;
				this.s2kUsage = other.s2kUsage;
				this.cipherAlgorithm = other.cipherAlgorithm;
				this.s2kSpecifier.v(other.s2kSpecifier);
				this.secretData.Xy(other.secretData);
				this.exponentD.Xy(other.exponentD);
				this.coefficientU.Xy(other.coefficientU);
				this.secretX.Xy(other.secretX);
				this.secretScalar.Xy(other.secretScalar);
				this.secretDataOffset = other.secretDataOffset;
				if (other.importedKey == null)
				{
					this.importedKey = null;
				}
				else
				{
					this.importedKey = new IND();
					this.importedKey.J(other.importedKey);
				}
			}
		}
	}
}
