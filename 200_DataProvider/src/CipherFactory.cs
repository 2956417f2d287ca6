/*
 * Turns a case-insensitive algorithm name into a cipher object, applies the options in the
 * properties string to it, sets key, IV, feedback size, mode and padding, and then creates the
 * transform and stores it in Transformer. Names are lowered with the invariant culture. An unknown
 * name throws CryptographicException before any option is read. All options are read in one pass
 * before the key is set. An option that does not fit the chosen cipher type is ignored without
 * error.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Globalization;

namespace DataProvider {
	internal sealed class CipherFactory : SymmetricTransformBase {
		public override void Initialize (string algName, byte[] key, byte[] iv, bool isDecryptor, CipherMode mode, PaddingMode padding, string properties) {
			// With the invariant culture, "AES", "Aes" and "aes" all reach the first branch on any
			// machine locale.
			string algl = algName.ToLower(CultureInfo.InvariantCulture);

			if (algl.Equals("aes"))
				Algorithm = new AesCipher();
			else if (algl.Equals("3des") || algl.Equals("tripledes"))
				Algorithm = new TripleDesCipher();
			else if (algl.Equals("des"))
				Algorithm = new DesCipher();
			else if (algl.Equals("rc2"))
				Algorithm = new Rc2Core();
			else if (algl.Equals("cast5") || algl.Equals("cast128"))
				Algorithm = new Cast5Cipher();
			else if (algl.Equals("blowfish"))
				Algorithm = new BlowfishCipher();
			else if (algl.Equals("twofish"))
				Algorithm = new TwofishCipher();
			else if (algl.Equals("idea"))
				Algorithm = new IdeaCipher();
			else if (algl.Equals("rc4") || algl.Equals("arcfour"))
				Algorithm = new Rc4Cipher();
			else if (algl.Equals("tea"))
				Algorithm = new TeaCipher();
			else if (algl.Equals("xtea") || algl.Equals("blocktea"))
				Algorithm = new XteaCipher();
			else if (algl.Equals("xxtea") || algl.Equals("correctedblocktea"))
				Algorithm = new XxteaCipher();
			else if (algl.Equals("rijndael"))
				Algorithm = new RijndaelCipher();
			else if (algl.Equals("aes-gcm"))
				Algorithm = new AesGcmCipher();
			else if (algl.Equals("aes-ccm"))
				Algorithm = new AesCcmCipher();
			else if (algl.Equals("aes-ocb"))
				Algorithm = new AesOcbCipher();
			else if (algl.Equals("chacha20"))
				Algorithm = new ChaCha20Cipher();
			else if (algl.Equals("chacha20-poly1305"))
				Algorithm = new ChaCha20Poly1305Cipher();
			else if (algl.Equals("salsa20"))
				Algorithm = new Salsa20Cipher();
			else
				throw new CryptographicException("Could not create symmetric algorithm: \"" + algName + "\" not supported.");

			// These three values default to 0, and 0 means "leave the setting alone". The two XTS
			// values can only be applied after the transform exists, so they are held here until
			// the end.
			Int64 xtsTweakIniVec = 0;
			int xtsDataUni = 0;
			int feedback = 0;
			// An empty properties string skips parsing. Each comma-separated entry is used only
			// when it yields exactly two parts, a name and a value. Any other entry is skipped
			// silently.
			if (properties.Length > 0) {
				string[] values = StringUtil.OF(properties, ",");
				for (int i = 0; i < values.Length; i++) {
					string[] values2 = StringUtil.OF(values[i], "=");
					if (values2.Length != 2)
						continue;
					TextBuffer sname = new TextBuffer(), svalue = new TextBuffer();
					sname.C(values2[0]);
					svalue.C(values2[1]);

					if (sname.NK("AESXTSInitialTweak")) {
						xtsTweakIniVec = svalue.v();
					} else if (sname.NK("AESXTSDataUnitLength")) {
						xtsDataUni = svalue.K();
					} else if (sname.NK("ChaChaInitialCounter")) {
						// ChaChaInitialCounter reaches both ChaCha variants, each through its own
						// setter. For every other cipher it is read and dropped.
						if (Algorithm is ChaCha20Cipher) {
							((ChaCha20Cipher)Algorithm).r(svalue.v());
						} else if (Algorithm is ChaCha20Poly1305Cipher) {
							((ChaCha20Poly1305Cipher)Algorithm).U(svalue.v());
						}
					} else if (sname.NK("Salsa20Algorithm")) {
						if (Algorithm is Salsa20Cipher) {
							((Salsa20Cipher)Algorithm).s(svalue.K());
						}
					} else if (sname.NK("SgaldaVounds")) {
						if (Algorithm is Salsa20Cipher) {
							((Salsa20Cipher)Algorithm).I(svalue.K());
						}
					} else if (sname.NK("TeaRounds")) {
						// TeaRounds is applied to TeaCipher and XteaCipher instances. For other
						// cipher types it has no effect.
						if (Algorithm is TeaCipher) {
							((TeaCipher)Algorithm).m(svalue.K());
						} else if (Algorithm is XteaCipher) {
							((XteaCipher)Algorithm).r(svalue.K());
						}
					} else if (sname.NK("XTEAAlgorithm")) {
						if (Algorithm is XteaCipher) {
							((XteaCipher)Algorithm).x(svalue.K());
						}
					} else if (sname.NK("BlockSize"))
						Algorithm.BlockSize = svalue.K();
					else if (sname.NK("FeedbackSize"))
						feedback = svalue.K();
				}
			}

			((SymmetricAlgorithmBase)(SymmetricAlgorithm)Algorithm).SG(key);

			// An empty IV array skips the IV call entirely, so the IV is left as the algorithm
			// already has it.
			if (iv.Length > 0)
				((SymmetricAlgorithmBase)(SymmetricAlgorithm)Algorithm).Sy(iv);

			// Unlike BlockSize, the feedback size is applied only after key and IV are in place,
			// and only when it is positive.
			if (feedback > 0)
				Algorithm.FeedbackSize = feedback;

			// Mode and padding are assigned only for enum values above zero. A zero value keeps
			// the algorithm's current setting.
			if ((int)mode > 0)
				Algorithm.Mode = mode;

			if ((int)padding > 0)
				Algorithm.Padding = padding;
			IsEncrypting = isDecryptor;

			// The transform is created last so that it uses the key, IV, mode, padding and
			// feedback size set above.
			if (IsEncrypting)
				Transformer = Algorithm.CreateDecryptor();
			else
				Transformer = Algorithm.CreateEncryptor();

			// The XTS tweak and data unit length only take effect when the created transform is a
			// BlowfishTransform. For any other transform they are parsed but change nothing.
			if (Transformer is BlowfishTransform) {
				if (xtsTweakIniVec > 0)
					((BlowfishTransform)Transformer).SetCounter(xtsTweakIniVec);
				if (xtsDataUni > 0)
					((BlowfishTransform)Transformer).SetChunkSize(xtsDataUni);
			}
		}
	}
}
