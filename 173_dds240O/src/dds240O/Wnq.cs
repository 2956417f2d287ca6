/*
 * Holds the secret half of an OpenPGP-style key packet: the s2k usage byte, the symmetric
 * algorithm, the s2k specifier, the protected secret bytes, and per-algorithm secret values (RSA d
 * and u, a discrete-log x, or an ECC secret). On read, pDr parses the header bytes and keeps the
 * protected bytes as they are. Calling o(passphrase) decrypts them into the secret fields. Q then
 * merges those fields into the public parameters from qi. Going the other way, pDb(object) loads
 * secrets from .NET or library parameter objects. pDc writes the packet back. When a WnB generator
 * is set, o takes the key from the generator instead of decrypting.
 */
using System;
using System.Data.SqlTypes;
using System.Security.Permissions;
using System.IO.Compression;
using System.Net.Mail;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Security.Cryptography;

namespace dds240O {
	internal class Wnq : Wnm {
		/// <summary>
		/// 0 means the secret is stored unencrypted. 254 and 255 mean an algorithm byte and an s2k
		/// specifier follow. pDr treats any other value as the symmetric algorithm id itself.
		/// </summary>
		private int s2kUsage;
		private int symmetricAlgorithm;
		/// <summary>
		/// Position recorded just before the usage byte: output length in pDc, Md() in pDr.
		/// </summary>
		private int secretDataOffset;
		/// <summary>
		/// When non-null, o(passphrase) derives the key from this generator rather than from
		/// encryptedSecretData, and pDc accepts empty encrypted data.
		/// </summary>
		private WnB keyGenerator;
		private WAg s2kSpecifier = new WAg();
		private WLk encryptedSecretData = new WLk();
		private WLk rsaD = new WLk();
		private WLk rsaU = new WLk();
		private WLk dlogX = new WLk();
		private WLk eccSecret = new WLk();
		/// <summary>
		/// Defaults: tag value 5 passed to P, usage 254, symmetric algorithm 3, no generator.
		/// </summary>
		public Wnq()
		{
			this.P(5);
			this.s2kUsage = 254;
			this.symmetricAlgorithm = 3;
			this.secretDataOffset = 0;
			this.keyGenerator = null;
		}
		public int x()
		{
			// Like every getter here, base.x() runs before the field is read.
			base.x();
            int result = this.s2kUsage;
			return result;
		}
		public void s(int usage)
		{
			// R is called only when the usage value actually changes.
			bool same = this.s2kUsage == usage;
			if (!same)
			{
				this.s2kUsage = usage;
				this.R();
			}
		}
		public int a()
		{
			base.x();
            int result = this.symmetricAlgorithm;
			return result;
		}
		public WAg s()
		{
			base.x();
            WAg result = this.s2kSpecifier;
			return result;
		}
		public byte[] k()
		{
			base.x();
            byte[] result = this.rsaD.x();
			return result;
		}
		public int l()
		{
			base.x();
            int result = this.rsaD.l();
			return result;
		}
		/// <summary>
		/// Each secret setter copies the bytes and then calls R.
		/// </summary>
		public void k(byte[] data, int length)
		{
			this.rsaD.h(data, length);
			this.R();
		}
		public byte[] i()
		{
			base.x();
            byte[] result = this.rsaU.x();
			return result;
		}
		public int T()
		{
			base.x();
            int result = this.rsaU.l();
			return result;
		}
		public void o(byte[] data, int length)
		{
			this.rsaU.h(data, length);
			this.R();
		}
		public byte[] d()
		{
			base.x();
            byte[] result = this.dlogX.x();
			return result;
		}
		public int m()
		{
			base.x();
            int result = this.dlogX.l();
			return result;
		}
		public void F(byte[] data, int length)
		{
			this.dlogX.h(data, length);
			this.R();
		}
		public byte[] C()
		{
			base.x();
            byte[] result = this.eccSecret.x();
			return result;
		}
		public int P()
		{
			base.x();
            int result = this.eccSecret.l();
			return result;
		}
		public void a(byte[] data, int length)
		{
			this.eccSecret.h(data, length);
			this.R();
		}
		public override int pDb()
		{
			this.Y();
			base.x();
            int result = this.secretDataOffset;
			return result;
		}
		/// <summary>
		/// Because of operator precedence, this is true when RSA d and u are both non-empty, or x
		/// is non-empty, or the ECC secret is non-empty. For example, d alone without u gives
		/// false.
		/// </summary>
		public bool yx()
		{
			bool result = this.l() > 0 && this.T() > 0 || this.m() > 0 || this.P() > 0;
            return result;
		}
		public object Q(string passphrase)
		{
			// With no secret values loaded yet, the protected bytes are decrypted first. That
			// throws if the passphrase is wrong.
			bool flag = this.yx();
			if (!flag)
			{
				this.o(passphrase);
			}
			object parameters = this.qi();
			this.CheckVersion(this.B());
			// Each case copies only the private fields into the public parameter struct and
			// reassigns it, because the structs are value types. For example, algorithm 1 fills D,
			// P and Q, and leaves the rest from qi.
			switch (this.w())
			{
			case 1:
			case 2:
			case 3:
			{
				System.Security.Cryptography.RSAParameters rsaParameters = (System.Security.Cryptography.RSAParameters)parameters;
				rsaParameters.D = this.k();
				rsaParameters.P = base.m();
				rsaParameters.Q = this.J();
				parameters = rsaParameters;
				break;
			}
			case 17:
			{
				System.Security.Cryptography.DSAParameters dsaParameters = (System.Security.Cryptography.DSAParameters)parameters;
				dsaParameters.X = this.d();
				parameters = dsaParameters;
				break;
			}
			case 16:
			{
				// Ozk.dwv being set blocks ElGamal in both directions.
				flag = Ozk.dwv;
				if (flag)
				{
					throw new WIk(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				dIL elGamalParameters = (dIL)parameters;
				elGamalParameters.e = this.d();
				parameters = elGamalParameters;
				break;
			}
			case 18:
			{
				dWW eccParameters = (dWW)parameters;
				// When i() holds, the stored secret is passed through IWz.Q before use. This is
				// the reverse direction of the conversion pDb(object) applies for algorithm 18.
				flag = eccParameters.i();
				if (flag)
				{
					eccParameters.X = IWz.Q(this.C());
					IWz.Di(eccParameters.X);
				}
				else
				{
					eccParameters.t = this.C();
				}
				parameters = eccParameters;
				break;
			}
			case 19:
			{
				dWW eccParameters = (dWW)parameters;
				eccParameters.t = this.C();
				parameters = eccParameters;
				break;
			}
			case 22:
			{
				dWW eccParameters = (dWW)parameters;
				eccParameters.X = this.C();
				parameters = eccParameters;
				break;
			}
			default:
			{
				WLk message = new WLk();
				message.J("Unsupport public-key algorithms: ");
				message.T(Wsy.kE(this.w()));
				throw new WIk(109, message.R());
			}
			}
			return parameters;
		}
		public override void pDb(object keyParameters)
		{
			// The base call handles the public part; this override sets the secret fields and then
			// the algorithm id via k.
			base.pDb(keyParameters);
			bool flag = !(keyParameters is System.Security.Cryptography.RSAParameters);
			if (!flag)
			{
				System.Security.Cryptography.RSAParameters rsaParameters = (System.Security.Cryptography.RSAParameters)keyParameters;
				WLk coefficient = new WLk();
				this.k(rsaParameters.D, rsaParameters.D.Length);
				base.o(rsaParameters.P, rsaParameters.P.Length);
				this.w(rsaParameters.Q, rsaParameters.Q.Length);
				// u is computed here rather than taken from the parameters: inverse of jiv modulo
				// W, where jiv and W have just been filled from P and Q.
				this.ComputeModInverse(this.jiv, this.W, coefficient);
				this.o(coefficient.x(), coefficient.l());
				this.k(1);
			}
			else
			{
				flag = !(keyParameters is System.Security.Cryptography.DSAParameters);
				if (!flag)
				{
					System.Security.Cryptography.DSAParameters dsaParameters = (System.Security.Cryptography.DSAParameters)keyParameters;
					this.F(dsaParameters.X, dsaParameters.X.Length);
					this.k(17);
				}
				else
				{
					flag = !(keyParameters is dIL);
					if (!flag)
					{
						flag = Ozk.dwv;
						if (flag)
						{
							throw new WIk(109, "ElGamal is not a FIPS compliant algorithm.");
						}
						dIL elGamalParameters = (dIL)keyParameters;
						this.F(elGamalParameters.e, elGamalParameters.e.Length);
						this.k(16);
					}
					else
					{
						flag = !(keyParameters is dWW);
						if (!flag)
						{
							dWW eccParameters = (dWW)keyParameters;
							// ECC parameters map to an algorithm id: U() gives 22 with X as is;
							// otherwise i() gives 18 with X converted by IWz.Q; otherwise 19 with
							// t.
							flag = eccParameters.U();
							if (flag)
							{
								this.a(eccParameters.X, eccParameters.X.Length);
								this.k(22);
							}
							else
							{
								flag = eccParameters.i();
								if (flag)
								{
									byte[] secret = IWz.Q(eccParameters.X);
									IWz.Di(secret);
									this.a(secret, secret.Length);
									this.k(18);
								}
								else
								{
									this.a(eccParameters.t, eccParameters.t.Length);
									this.k(19);
								}
							}
						}
						else
						{
							WLk message = new WLk();
							message.J("Unsupport public-key algorithms: ");
							message.T(Wsy.kE(this.w()));
							throw new WIk(109, message.R());
						}
					}
				}
			}
		}
		/// <summary>
		/// Rebuilds encryptedSecretData from the current secret values. A version-3 packet goes to
		/// EncryptV3 and keeps its usage value. Otherwise the usage is forced to 0 when Wsy.yk
		/// holds for the passphrase, and to 254 when a passphrase is given but usage was 0.
		/// </summary>
		private void EncryptSecretData(string passphrase)
		{
			bool flag = this.B() == 3;
			if (flag)
			{
				flag = (Wsy.yk(passphrase) && this.x() != 0);
				if (flag)
				{
					throw new WIk(122, Wsy.yi(122));
				}
				this.EncryptV3(passphrase);
				return;
			}
			else
			{
				flag = Wsy.yk(passphrase);
				if (flag)
				{
					this.s(0);
				}
				else
				{
					flag = (this.x() == 0);
					if (flag)
					{
						this.s(254);
					}
				}
				WLk plainData = new WLk();
				try
				{
					switch (this.w())
					{
					case 1:
					case 2:
					case 3:
						Wem.T(plainData, this.k(), this.l());
						// The primes are written smaller first. When p is not below q, the order
						// becomes d, q, p, and u is recomputed as q's inverse modulo p. For
						// example, p=11 and q=7 gives u = 11 mod 7 = 4, and the inverse of 4 mod 7
						// is 2, since 4*2=8≡1.
						flag = this.IsPLessThanQ();
						if (flag)
						{
							Wem.T(plainData, base.m(), base.i());
							Wem.T(plainData, this.J(), base.C());
							Wem.T(plainData, this.i(), this.T());
						}
						else
						{
							WLk coefficient = new WLk();
							Wem.T(plainData, this.J(), base.C());
							Wem.T(plainData, base.m(), base.i());
							this.ComputeModInverse(this.W, this.jiv, coefficient);
							Wem.T(plainData, coefficient.x(), coefficient.l());
						}
						break;
					case 16:
					case 17:
						Wem.T(plainData, this.d(), this.m());
						break;
					case 18:
					case 19:
					case 22:
						Wem.T(plainData, this.C(), this.P());
						break;
					default:
					{
						WLk message = new WLk();
						message.J("Unsupport public-key algorithms: ");
						message.T(Wsy.kE(this.w()));
						throw new WIk(109, message.R());
					}
					}
					// Usage 254 appends the digest from hash Wsy.C(2) over the plaintext. Any
					// other usage appends the Wsy.n check value instead.
					flag = (this.x() == 254);
					if (flag)
					{
						dkF hash = Wsy.C(2);
						Wsy.P(hash, plainData.x(), plainData.l());
						Wsy.o(hash, plainData);
					}
					else
					{
						Wsy.n(plainData.x(), plainData.l(), plainData);
					}
					flag = (this.x() != 0);
					if (flag)
					{
						IIW derivedKey = new IIW();
						// Usages 254 and 255 derive the key through the s2k specifier. Other
						// non-zero usages hash the passphrase bytes with Wsy.C(1) directly.
						flag = (this.x() == 254 || this.x() == 255);
						if (flag)
						{
							this.s().F(derivedKey, passphrase, Wsy.yl(this.a()));
						}
						else
						{
							WLk passphraseBytes = new WLk();
							Wsy.F(passphraseBytes, passphrase);
							dkF passphraseHash = Wsy.C(1);
							Wsy.P(passphraseHash, passphraseBytes.x(), passphraseBytes.l());
							Wsy.Q(passphraseHash, derivedKey);
						}
						WLk iv = new WLk();
						// The IV is Wsy.h(algorithm)/8 bytes long. It is stored in front of the
						// ciphertext so decryption can recover it.
						Wsy.w(iv, Wsy.h(this.a()) / 8);
						dkF cipher = Wsy.k(this.a(), derivedKey.Y(), iv.x(), false, CipherMode.CFB, PaddingMode.None);
						WLk encrypted = new WLk();
						encrypted.n(cipher.v(plainData.x(), 0, plainData.l(), true));
						plainData.h();
						plainData.x(iv.x(), iv.l());
						plainData.x(encrypted.x(), encrypted.l());
					}
					this.encryptedSecretData.h(plainData.x(), plainData.l());
					this.R();
				}
				catch (Exception ex)
				{
					// Any failure, including the unsupported-algorithm error above, is rewrapped
					// as error 123.
					throw new WIk(ex, 123, Wsy.d(123, WIk.C(ex)));
				}
				return;
			}
		}
		/// <summary>
		/// Fills the secret fields from encryptedSecretData, or from the generator when one is set.
		/// Errors in decryption or parsing surface as error 122 with the original exception inside.
		/// </summary>
		public void o(string passphrase)
		{
			this.CheckVersion(this.B());
			bool flag = !this.HasKeyGenerator();
			if (!flag)
			{
				this.ApplyGeneratedKey(passphrase, false);
				return;
			}
			int usage = this.x();
			WAg s2k = this.s();
			// With usage 254/255 and s2k.J() true, nothing is decrypted and the secret fields stay
			// as they are.
			flag = ((usage == 255 || usage == 254) && s2k.J());
			if (!flag)
			{
				flag = (this.encryptedSecretData.l() <= 0);
				if (flag)
				{
					throw new WIk(508, "No secret key data.");
				}
				flag = (Wsy.yk(passphrase) && usage != 0);
				if (flag)
				{
					throw new WIk(122, Wsy.yi(122));
				}
				flag = (this.B() == 3);
				if (flag)
				{
					this.DecryptV3(passphrase);
				}
				else
				{
					WLk decrypted = new WLk();
					try
					{
						// WnB.E decrypts and checks the protected bytes for the given usage and
						// s2k. The result is read back as MPIs in the order EncryptSecretData
						// writes them.
						WnB.E(this.a(), usage, passphrase, s2k, this.encryptedSecretData.x(), this.encryptedSecretData.l(), decrypted);
						Wem reader = new Wem();
						reader.m(decrypted.x(), decrypted.l());
						switch (this.w())
						{
						case 1:
						case 2:
						case 3:
							// Fields are cleared before reading so a failed read leaves no stale
							// values from an earlier decryption. The RSA order d, jiv, W, u must
							// match the writer.
							this.rsaD.h();
							this.jiv.h();
							this.W.h();
							this.rsaU.h();
							reader.k(this.rsaD);
							reader.k(this.jiv);
							reader.k(this.W);
							reader.k(this.rsaU);
							break;
						case 16:
						case 17:
							this.dlogX.h();
							reader.k(this.dlogX);
							break;
						case 18:
						case 19:
						case 22:
							this.eccSecret.h();
							reader.k(this.eccSecret);
							break;
						default:
						{
							WLk message = new WLk();
							message.J("Unsupport public-key algorithms: ");
							message.T(Wsy.kE(this.w()));
							throw new WIk(109, message.R());
						}
						}
					}
					catch (Exception ex)
					{
						throw new WIk(ex, 122, Wsy.yi(122));
					}
				}
			}
		}
		/// <summary>
		/// Replaces any existing generator; later calls to o(passphrase) will derive the key from
		/// it.
		/// </summary>
		public void P(string parameters)
		{
			this.keyGenerator = new WnB();
			this.keyGenerator.U(parameters);
			this.o();
		}
		/// <summary>
		/// Layout: IV (Wsy.h(algorithm)/8 bytes), four MPIs whose bodies are encrypted and whose
		/// headers are read as is, then a 2-byte check value. Each MPI is decrypted with a fresh
		/// CFB cipher. The IV for the next one is the last IV-length bytes of the previous
		/// ciphertext.
		/// </summary>
		private void DecryptV3(string passphrase)
		{
			bool flag = this.w() != 1;
			if (flag)
			{
				throw new WIk(109, "Version 3 key packet only support RSA public-key algorithm.");
			}
			try
			{
				WLk iv = new WLk();
				WLk body = new WLk();
				WLk checksum = new WLk();
				iv.h(this.encryptedSecretData.x(), Wsy.h(this.a()) / 8);
				body.h(this.encryptedSecretData.Tn(iv.l()), this.encryptedSecretData.l() - iv.l() - 2);
				checksum.h(this.encryptedSecretData.Tn(iv.l() + body.l()), 2);
				Wem reader = new Wem();
				reader.m(body.x(), body.l());
				WLk secretD = new WLk();
				WLk primeP = new WLk();
				WLk primeQ = new WLk();
				WLk coefficientU = new WLk();
				WLk plain = new WLk();
				reader.k(secretD, false);
				reader.k(primeP, false);
				reader.k(primeQ, false);
				reader.k(coefficientU, false);
				IIW derivedKey = new IIW();
				WLk passphraseBytes = new WLk();
				Wsy.F(passphraseBytes, passphrase);
				dkF hash = Wsy.C(1);
				Wsy.P(hash, passphraseBytes.x(), passphraseBytes.l());
				Wsy.Q(hash, derivedKey);
				dkF cipher = Wsy.k(this.a(), derivedKey.Y(), iv.x(), true, CipherMode.CFB, PaddingMode.None);
				plain.h();
				plain.n(cipher.F(secretD.x(), 0, secretD.l(), true));
				// The next IV is taken from secretD before TG replaces its ciphertext with the
				// plaintext; swapping these two steps would chain from the plaintext.
				iv.h(secretD.Tn(secretD.l() - iv.l()), iv.l());
				secretD.TG(plain);
				cipher = Wsy.k(this.a(), derivedKey.Y(), iv.x(), true, CipherMode.CFB, PaddingMode.None);
				plain.h();
				plain.n(cipher.F(primeP.x(), 0, primeP.l(), true));
				iv.h(primeP.Tn(primeP.l() - iv.l()), iv.l());
				primeP.TG(plain);
				cipher = Wsy.k(this.a(), derivedKey.Y(), iv.x(), true, CipherMode.CFB, PaddingMode.None);
				plain.h();
				plain.n(cipher.F(primeQ.x(), 0, primeQ.l(), true));
				iv.h(primeQ.Tn(primeQ.l() - iv.l()), iv.l());
				primeQ.TG(plain);
				cipher = Wsy.k(this.a(), derivedKey.Y(), iv.x(), true, CipherMode.CFB, PaddingMode.None);
				plain.h();
				plain.n(cipher.F(coefficientU.x(), 0, coefficientU.l(), true));
				coefficientU.TG(plain);
				body.h();
				Wem.T(body, secretD.x(), secretD.l());
				Wem.T(body, primeP.x(), primeP.l());
				Wem.T(body, primeQ.x(), primeQ.l());
				Wem.T(body, coefficientU.x(), coefficientU.l());
				WLk computedChecksum = new WLk();
				Wsy.n(body.x(), body.l(), computedChecksum);
				bool flag2 = checksum.a(computedChecksum.x(), computedChecksum.l());
				if (!flag2)
				{
					// On a check value mismatch, decryption still succeeds if d's length is not a
					// multiple of 8 and d round-trips a sample through RSA. In that case p, q and
					// u are cleared and only d is kept.
					flag2 = (secretD.l() % 8 == 0 || !this.IsValidPrivateExponent(secretD.x()));
					if (flag2)
					{
						throw new WIk(122, Wsy.yi(122));
					}
					primeP.h();
					primeQ.h();
					coefficientU.h();
				}
				this.jiv.TG(primeP);
				this.W.TG(primeQ);
				this.rsaU.TG(coefficientU);
				this.rsaD.TG(secretD);
			}
			catch (Exception ex)
			{
				throw new WIk(ex, 122, Wsy.yi(122));
			}
		}
		/// <summary>
		/// Asks the generator for key material of type 1 (RSA), 2 (DSA), 3 (ECC) or 4 (ElGamal) and
		/// loads it through pDb(object). Any other type loads nothing.
		/// </summary>
		private void ApplyGeneratedKey(string passphrase, bool encrypt)
		{
			this.keyGenerator.s(passphrase);
			int keyType = this.keyGenerator.v();
			bool flag = keyType == 1;
			if (flag)
			{
				System.Security.Cryptography.RSAParameters rsaParameters = default(System.Security.Cryptography.RSAParameters);
				this.keyGenerator.Y(ref rsaParameters);
				ddq.xP(ref rsaParameters);
				this.pDb(rsaParameters);
			}
			else
			{
				flag = (keyType == 2);
				if (flag)
				{
					System.Security.Cryptography.DSAParameters dsaParameters = default(System.Security.Cryptography.DSAParameters);
					this.keyGenerator.w(ref dsaParameters);
					ddq.xe(ref dsaParameters);
					this.pDb(dsaParameters);
				}
				else
				{
					flag = (keyType == 3);
					if (flag)
					{
						// pDb(object) overwrites the algorithm id with 18, 19 or 22. A key that
						// was already 18 or 19 gets its original id restored afterwards. For
						// example, a 19 key whose parameters report i() would otherwise become 18.
						byte algorithm = this.w();
						dWW eccParameters = new dWW();
						this.keyGenerator.v(ref eccParameters);
						this.pDb(eccParameters);
						flag = (algorithm == 18 || algorithm == 19);
						if (flag)
						{
							this.k(algorithm);
						}
					}
					else
					{
						flag = (keyType == 4);
						if (flag)
						{
							flag = Ozk.dwv;
							if (flag)
							{
								throw new WIk(109, "ElGamal is not a FIPS compliant algorithm.");
							}
							dIL elGamalParameters = new dIL();
							this.keyGenerator.n(ref elGamalParameters);
							this.pDb(elGamalParameters);
						}
					}
				}
			}
			flag = encrypt;
			if (flag)
			{
				this.EncryptSecretData(passphrase);
			}
		}
		/// <summary>
		/// Checks d by encrypting a fixed sample with the public exponent and modulus and seeing
		/// whether decryption returns it. Only CryptographicException counts as invalid; other
		/// exceptions propagate.
		/// </summary>
		private bool IsValidPrivateExponent(byte[] exponent)
		{
			try
			{
				dkF rsa = new dkF();
				System.Security.Cryptography.RSAParameters rsaParameters = default(System.Security.Cryptography.RSAParameters);
				rsaParameters.D = exponent;
				rsaParameters.Exponent = base.s();
				rsaParameters.Modulus = base.k();
				rsa.Y(rsaParameters);
				WLk sample = new WLk();
				sample.J("Hello Kitty");
				byte[] encrypted = rsa.d(sample.x());
				byte[] decrypted = rsa.cF(encrypted);
				return sample.TC(decrypted);
			}
			catch (CryptographicException)
			{
				bool result = false;
				return result;
			}
		}
		/// <summary>
		/// Version-3 packets store the algorithm id as the usage value and derive the key by
		/// hashing the passphrase with Wsy.C(1). Each of d, p, q, u is encrypted separately with
		/// CFB. Each cipher after the first uses the last IV-length bytes of the previous
		/// ciphertext as its IV.
		/// </summary>
		private void EncryptV3(string passphrase)
		{
			bool flag = this.w() != 1;
			if (flag)
			{
				throw new WIk(109, "Version 3 key packet only support RSA public-key algorithm.");
			}
			this.s(this.a());
			try
			{
				IIW derivedKey = new IIW();
				WLk passphraseBytes = new WLk();
				Wsy.F(passphraseBytes, passphrase);
				dkF hash = Wsy.C(1);
				Wsy.P(hash, passphraseBytes.x(), passphraseBytes.l());
				Wsy.Q(hash, derivedKey);
				WLk iv = new WLk();
				WLk chainIv = new WLk();
				Wsy.w(iv, Wsy.h(this.a()) / 8);
				dkF cipher = Wsy.k(this.a(), derivedKey.Y(), iv.x(), false, CipherMode.CFB, PaddingMode.None);
				WLk encryptedD = new WLk();
				encryptedD.n(cipher.v(this.k(), 0, this.l(), true));
				chainIv.h(encryptedD.Tn(encryptedD.l() - iv.l()), iv.l());
				WLk encryptedP = new WLk();
				cipher = Wsy.k(this.a(), derivedKey.Y(), chainIv.x(), false, CipherMode.CFB, PaddingMode.None);
				encryptedP.n(cipher.v(base.m(), 0, base.i(), true));
				chainIv.h(encryptedP.Tn(encryptedP.l() - iv.l()), iv.l());
				WLk encryptedQ = new WLk();
				cipher = Wsy.k(this.a(), derivedKey.Y(), chainIv.x(), false, CipherMode.CFB, PaddingMode.None);
				encryptedQ.n(cipher.v(this.J(), 0, base.C(), true));
				chainIv.h(encryptedQ.Tn(encryptedQ.l() - iv.l()), iv.l());
				WLk encryptedU = new WLk();
				cipher = Wsy.k(this.a(), derivedKey.Y(), chainIv.x(), false, CipherMode.CFB, PaddingMode.None);
				encryptedU.n(cipher.v(this.i(), 0, this.T(), true));
				// Output is the IV, then for each value its Wem.d header followed by its
				// ciphertext, then Wsy.n over the plaintext MPIs. DecryptV3 expects this same
				// order.
				this.encryptedSecretData.h();
				this.encryptedSecretData.x(iv.x(), iv.l());
				Wem.d(this.encryptedSecretData, this.k(), this.l());
				this.encryptedSecretData.x(encryptedD.x(), encryptedD.l());
				Wem.d(this.encryptedSecretData, base.m(), base.i());
				this.encryptedSecretData.x(encryptedP.x(), encryptedP.l());
				Wem.d(this.encryptedSecretData, this.J(), base.C());
				this.encryptedSecretData.x(encryptedQ.x(), encryptedQ.l());
				Wem.d(this.encryptedSecretData, this.i(), this.T());
				this.encryptedSecretData.x(encryptedU.x(), encryptedU.l());
				WLk plainData = new WLk();
				Wem.T(plainData, this.k(), this.l());
				Wem.T(plainData, base.m(), base.i());
				Wem.T(plainData, this.J(), base.C());
				Wem.T(plainData, this.i(), this.T());
				Wsy.n(plainData.x(), plainData.l(), this.encryptedSecretData);
				this.R();
			}
			catch (Exception ex)
			{
				throw new WIk(ex, 123, Wsy.yi(123));
			}
		}
		private void CheckVersion(int version)
		{
			// Only versions 3 and 4 pass; anything else throws 108.
			bool flag = version != 3 && version != 4;
			if (flag)
			{
				WLk message = new WLk();
				message.J("Do not support version ");
				message.C(version);
				message.T(" secret key or secret-subkey packet");
				throw new WIk(108, message.R());
			}
		}
		private bool IsPLessThanQ()
		{
			djI primeP = new djI(1, this.jiv.x());
			djI primeQ = new djI(1, this.W.x());
			return primeP.xF(primeQ) < 0;
		}
		/// <summary>
		/// Writes into result the inverse of value modulo modulus, using djI.xB and then Wsy.m to
		/// get the bytes.
		/// </summary>
		private void ComputeModInverse(WLk value, WLk modulus, WLk result)
		{
			djI number = new djI(1, value.x());
			djI modulusNumber = new djI(1, modulus.x());
			result.n(Wsy.m(number.xB(modulusNumber)));
		}
		/// <summary>
		/// Writes the usage byte, then the algorithm byte and specifier for 254/255, or only the
		/// algorithm byte for other non-zero usages, then the protected bytes. Throws 113 when
		/// there are no protected bytes and no generator.
		/// </summary>
		protected internal override void pDc(WLk output)
		{
			base.pDc(output);
			this.secretDataOffset = output.l();
			bool p = this.s2kUsage == 0;
			if (p)
			{
				Wem.v(output, this.s2kUsage, 1);
			}
			else
			{
				bool p2 = this.s2kUsage == 254 || this.s2kUsage == 255;
				if (p2)
				{
					Wem.v(output, this.s2kUsage, 1);
					Wem.v(output, this.symmetricAlgorithm, 1);
					Wem.P(output, this.s2kSpecifier);
				}
				else
				{
					Wem.v(output, this.symmetricAlgorithm, 1);
				}
			}
			p = (this.encryptedSecretData.l() <= 0 && !this.HasKeyGenerator());
			if (p)
			{
				throw new WIk(113, Wsy.yi(113));
			}
			output.x(this.encryptedSecretData.x(), this.encryptedSecretData.l());
		}
		protected internal override void pDr()
		{
			base.pDr();
			// The offset comes from Md() before the usage byte is consumed, mirroring pDc.
			this.secretDataOffset = this.Md();
			this.s2kUsage = this.m(1);
			bool p = this.s2kUsage == 0;
			if (p)
			{
				this.symmetricAlgorithm = 0;
			}
			else
			{
				bool p2 = this.s2kUsage == 254 || this.s2kUsage == 255;
				if (p2)
				{
					this.symmetricAlgorithm = this.m(1);
					this.s(this.s2kSpecifier);
				}
				else
				{
					this.symmetricAlgorithm = this.s2kUsage;
				}
			}
			this.encryptedSecretData.h();
			// The protected bytes are kept undecrypted; o(passphrase) decodes them later.
			this.d(this.encryptedSecretData, -1);
		}
		private bool HasKeyGenerator()
		{
			bool result = this.keyGenerator != null;
            return result;
		}
		public override string ToString()
		{
			base.ToString();
			base.j.T("\r\n\tS2K Usage: ");
			base.j.C(this.x());
			base.j.T("\r\n\tSecret-Key Encryption: ");
			bool flag = this.x() == 0;
			string result;
			if (flag)
			{
				base.j.T("Unencrypted");
			}
			else
			{
				bool flag2 = this.x() == 254 || this.x() == 255;
				if (flag2)
				{
					base.j.T("\r\n\t\tSymmetric Alg: ");
					base.j.T(Wsy.kO(this.a()));
					base.j.T("\r\n\t\tS2K: ");
					base.j.T(this.s2kSpecifier.ToString());
				}
				else
				{
					base.j.T("\r\n\t\tSymmetric Alg: ");
					base.j.T(Wsy.kO(this.a()));
				}
			}
			// Only d and x lengths are checked, so a key holding just an ECC secret is printed as
			// encrypted data.
			flag = (this.l() <= 0 && this.m() <= 0);
			if (flag)
			{
				base.j.T("\r\n\t[Encrypted Data] len: ");
				base.j.C(this.encryptedSecretData.l());
				result = base.j.R();
			}
			else
			{
				switch (this.w())
				{
				case 1:
				case 2:
				case 3:
					base.j.T("\r\n\td: ");
					Wsy.Y(this.k(), this.l(), base.j);
					base.j.T("\r\n\tp: ");
					Wsy.Y(base.m(), base.i(), base.j);
					base.j.T("\r\n\tq: ");
					Wsy.Y(this.J(), base.C(), base.j);
					base.j.T("\r\n\tu: ");
					Wsy.Y(this.i(), this.T(), base.j);
					break;
				case 16:
				case 17:
					base.j.T("\r\n\tx: ");
					Wsy.Y(this.d(), this.m(), base.j);
					break;
				case 18:
				case 19:
				case 22:
					base.j.T("\r\n\tsk: ");
					Wsy.Y(this.C(), this.P(), base.j);
					break;
				default:
					base.j.T("\r\n\tUnsupported public-key algorithm");
					break;
				}
				result = base.j.R();
			}
			return result;
		}
		public override void Vj(Wnm other)
		{
			base.Vj(other);
			// Copying happens only when the other packet's s() is 7 or 5, the values Wne and Wnq
			// pass to P; otherwise only the base copy runs.
			bool flag = ((Wem)other).s() == 7 || ((Wem)other).s() == 5;
			if (flag)
			{
				Wnq source = (Wnq)other;
                s2kUsage = source.s2kUsage;
				symmetricAlgorithm = source.symmetricAlgorithm;
				s2kSpecifier.a(source.s2kSpecifier);
				encryptedSecretData.TG(source.encryptedSecretData);
				rsaD.TG(source.rsaD);
				rsaU.TG(source.rsaU);
				dlogX.TG(source.dlogX);
				eccSecret.TG(source.eccSecret);
				secretDataOffset = source.secretDataOffset;
				bool flag2 = source.keyGenerator != null;
				if (flag2)
				{
					// The generator is copied into a new WnB rather than shared, and set to null
					// when the source has none.
					keyGenerator = new WnB();
					keyGenerator.Q(source.keyGenerator);
				}
				else
				{
					keyGenerator = null;
				}
			}
		}
	}
}
