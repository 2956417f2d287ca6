/*
 * Holds one private key (RSA, DSA, ECC or ElGamal) and reads and writes it as a text document
 * whose "Key:" entry is an S-expression, with optional passphrase protection. Loading runs M, then
 * T(byte[], int), then ParseKey and SetComponent, which fill the algorithm parameters and
 * attributes and, for a protected key, the raw protectionParams atoms; r(passphrase) then decrypts
 * those atoms and parses the result again to add the secret components. e(passphrase) encrypts the
 * secret part back into protectionParams, and j writes the document with 71-column wrapping
 * through AppendWrapped and WrapLine. h(...) records a key given in "openpgp-native" form, and HT
 * takes over another instance's state. keyType (1 RSA, 2 DSA, 3 ECC, 4 ElGamal, 0 after
 * construction or r()) selects the branch in many methods.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace rys250J {
	internal sealed class XQk : eej {
		/// <summary>
		/// Holds values only while keyType is 1. y, SetComponent, DecryptNative and HT set it.
		/// </summary>
		private RSAParameters rsaParams;
		private DSAParameters dsaParams;
		/// <summary>
		/// The ePY fields e, V, t and L are read and written as the p, g, y and x components.
		/// </summary>
		private ePY elgParams;
		/// <summary>
		/// When lH() or ll() is true (the code's "edwards" case), the public point is in fsj and
		/// the secret in fsk. Otherwise the secret is in fsg, and CopyEcc also carries fsh and S. B
		/// is the curve index that SetComponent and ResetAttributes map to curve names.
		/// </summary>
		private eXk eccKey;
		/// <summary>
		/// 1 RSA, 2 DSA, 3 ECC, 4 ElGamal; it is 0 after construction or r().
		/// </summary>
		private int keyType;
		/// <summary>
		/// 0 AES-128 CBC, 1 AES-256 CBC, 2 OCB, 3 openpgp-native, as set by r(passphrase) and h; e
		/// and WriteProtected read it.
		/// </summary>
		private int protectionMode;
		/// <summary>
		/// Zero makes FormatCreated use Xih.A() instead.
		/// </summary>
		private long createdTime;
		/// <summary>
		/// The atoms of the "(protected ...)" list in file order; an empty list means the key is
		/// unprotected. For the passphrase modes the layout is 0 mode name, 1 hash name, 2 salt, 3
		/// iteration count text, 4 IV, 5 ciphertext, which e writes and r reads. For
		/// openpgp-native, DecryptNative and WriteProtected read longer layouts by fixed index.
		/// </summary>
		private List<byte[]> protectionParams = new List<byte[]>();
		/// <summary>
		/// Parallel with attributeValues: entry t of each forms one extra (name value) pair that is
		/// not an algorithm component. protected-at is kept in protectedAt instead.
		/// </summary>
		private XWr attributeNames = new XWr();
		private XWr attributeValues = new XWr();
		/// <summary>
		/// The curve text as read from the key, or as ResetAttributes sets it. It is written into
		/// both the text and the canonical form.
		/// </summary>
		private hXc curveName = new hXc();
		/// <summary>
		/// "eddsa" or "djb-tweak" for keys where lH() or ll() is true. SetComponent tests it for
		/// "djb-tweak" when the secret d is read.
		/// </summary>
		private hXc eccFlags = new hXc();
		/// <summary>
		/// The file name given to M, used only in error messages. r() does not reset it.
		/// </summary>
		private hXc keyFile = new hXc();
		/// <summary>
		/// Timestamp text that e stamps when encrypting. BuildCanonicalKey and WriteAttributes
		/// include it only when it is non-empty.
		/// </summary>
		private hXc protectedAt = new hXc();

		public XQk() {
			keyType = 0;
			protectionMode = 0;
			createdTime = 0L;
		}
		public int V() {
			int type = keyType;
			return type;
		}
		/// <summary>
		/// e reads protectionMode to choose the cipher, so set the mode before calling e.
		/// </summary>
		public void k(int mode) {
			protectionMode = mode;
		}
		/// <summary>
		/// Each of these four accessors fills the caller's struct from its stored field through the
		/// Copy helpers, whatever keyType is; only the struct matching V() holds loaded values.
		/// </summary>
		public void c(ref RSAParameters target) {
			CopyRsa(rsaParams, ref target);
		}
		public void O(ref DSAParameters target) {
			CopyDsa(dsaParams, ref target);
		}
		public void T(ref eXk target) {
			CopyEcc(eccKey, ref target);
		}
		public void W(ref ePY target) {
			CopyElGamal(elgParams, ref target);
		}
		/// <summary>
		/// j writes this time on the "Created:" line; 0 makes it fall back to Xih.A().
		/// </summary>
		public void P(long time) {
			createdTime = time;
		}
		/// <summary>
		/// The algorithm parameter fields and keyFile are not touched here; ParseKey or y assign
		/// the parameter field when a new key type is read.
		/// </summary>
		public void r() {
			protectionParams.Clear();
			attributeNames.G();
			protectedAt.c();
			attributeValues.G();
			curveName.c();
			eccFlags.c();
			keyType = 0;
			protectionMode = 0;
			createdTime = 0L;
		}
		/// <summary>
		/// keyFile is set before reading, so failures in parsing or decryption can name the file.
		/// </summary>
		public void M(string fileName) {
			hXc content = new hXc();
			keyFile.c(fileName);
			Xih.A(fileName, content);
			T(content.s(), content.q());
		}
		/// <summary>
		/// Accepts either a bare S-expression or header lines of the form "Name: value". In the
		/// second case it scans header text until a colon, not preceded by a backslash, ends a
		/// header that LG matches with "key". A newline starts a new header name. For "Created:
		/// x\nKey: (private-key ...)", the text "Created" does not match, the newline starts over,
		/// and "Key" matches. ParseKey then starts just past that colon and skips the following
		/// space.
		/// </summary>
		public void T(byte[] data, int length) {
			// Reset first, so attributes and protection atoms from a previously loaded key cannot
			// mix with the new one.
			r();
			int pos = 0;
			while (data[pos] == 32) {
				pos++;
			}
			if (data[pos] != 40) {
				hXc header = new hXc();
				while (pos < length) {
					byte current = data[pos];
					// An escaped colon falls through to the last branch and becomes part of the
					// header name.
					if (current == 58 && pos > 0 && data[pos - 1] != 92) {
						if (header.LG("key")) {
							pos++;
							break;
						}
					} else if (current == 10) {
						header.c();
					} else {
						header.j(current);
					}
					pos++;
				}
			}
			ParseKey(data, pos, length - pos);
		}
		/// <summary>
		/// Unlocks a loaded key. With no protection atoms it only checks the passphrase through
		/// Xih.Vs and throws 148 when that returns false. Otherwise it derives a key from the
		/// passphrase, decrypts the ciphertext atom and parses the plaintext.
		/// </summary>
		public void r(string passphrase) {
			hXc message = new hXc();
			int count = protectionParams.Count;
			if (count == 0) {
				if (!Xih.Vs(passphrase)) throw new htc(148, "The key is not protected with passphrase.");
			} else {
				// Six atoms are needed: mode, hash, salt, iteration count, IV and ciphertext are
				// read by index below.
				if (count < 6) {
					message.c("Unsupported key protection parameters. Parameter count: ");
					message.i(count);
					message.G(". Encryption mode: ");
					message.V(protectionParams[0]);
					message.G(". Private key file: ");
					message.G(keyFile.V());
					throw new htc(148, message.V());
				}
				string mode = XYn.nHQ(protectionParams[0]);
				string hash = XYn.nHQ(protectionParams[1]);
				// openpgp-native keys use their own atom layout, which DecryptNative reads; the
				// index reads below do not apply to them.
				if (mode.Equals("openpgp-native")) {
					protectionMode = 3;
					DecryptNative(passphrase);
				} else {
					int hashAlgorithm;
					// Only "sha1" is accepted, and it is passed to Xit.M as hash algorithm 2.
					if (hash.Equals("sha1")) {
						hashAlgorithm = 2;
					} else {
						message.c("Unsupported key protection hash algorithm: ");
						message.G(hash);
						message.G(". Encryption mode: ");
						message.G(mode);
						message.G(". Private key file: ");
						message.G(keyFile.V());
						throw new htc(148, message.V());
					}
					XYZ salt = new XYZ();
					XYZ iv = new XYZ();
					XYZ encrypted = new XYZ();
					byte[] raw = protectionParams[2];
					// Salt, IV and ciphertext can be "#hex#" atoms or raw bytes; DecodeHexString
					// decodes only the "#" form.
					AppendDecoded(raw, raw.Length, salt);
					// The count is stored as decimal text. A parse failure here is not rewrapped,
					// because it happens before the try.
					int iterations = int.Parse(XYn.nHQ(protectionParams[3]));
					raw = protectionParams[4];
					AppendDecoded(raw, raw.Length, iv);
					raw = protectionParams[5];
					AppendDecoded(raw, raw.Length, encrypted);
					XYZ key = new XYZ();
					Xit s2k = new Xit();
					// The settings (3, hash 2, count, salt) match what e writes, so a key written
					// by e derives the same key here.
					s2k.M(3, hashAlgorithm, iterations, salt.j(), salt.A());
					hXc decrypted = new hXc();
					// Every failure inside, including the unsupported-mode throw, is rethrown as
					// 148 "Cannot decrypt private key" with the file name when one is known.
					try {
						if (mode.Equals("openpgp-s2k3-ocb-aes")) {
							protectionMode = 2;
							s2k.h(key, passphrase, 128);
							DecryptOcb(key, iv, encrypted, decrypted);
						} else if (mode.Equals("openpgp-s2k3-sha1-aes-cbc")) {
							protectionMode = 0;
							s2k.h(key, passphrase, 128);
							DecryptCbc(7, key, iv, encrypted, decrypted);
						} else if (mode.Equals("openpgp-s2k3-sha1-aes256-cbc")) {
							protectionMode = 1;
							s2k.h(key, passphrase, 256);
							DecryptCbc(9, key, iv, encrypted, decrypted);
						} else {
							throw new htc(148, "Unsupported key protection mode.");
						}
					} catch (Exception ex) {
						message.c("Cannot decrypt private key");
						if (keyFile.q() > 0) {
							message.G(" file ");
							message.G(keyFile.V());
						}
						message.G(": ");
						message.G(htc.T(ex));
						throw new htc(148, message.V());
					}
					// CBC runs with PaddingMode.None, so a wrong key yields bytes rather than a
					// cipher error. This shape test, at least 12 bytes starting "(((" as
					// AppendSecretPart writes, turns that into error 122.
					if (decrypted.q() < 12 || decrypted.Gi(0) != '(' || decrypted.Gi(1) != '(' || decrypted.Gi(2) != '(') throw new htc(122, Xih.VG(122));
					// ParseKey runs here without r(), so keyType, the public components,
					// attributes and curve flags from the outer parse stay. The level-3 items of
					// the plaintext add the secret components, and the hash list sits at level 2,
					// where values are ignored.
					ParseKey(decrypted.s(), 0, decrypted.q());
				}
			}
		}
		/// <summary>
		/// Encrypts the secret part with the passphrase and replaces protectionParams; an empty or
		/// null passphrase makes the key unprotected. Mode 3 and eBg.D both fall back to mode 0.
		/// Modes 0 and 1 use CBC, and mode 2 uses OCB.
		/// </summary>
		public void e(string passphrase) {
			int mode = protectionMode;
			if (mode == 3 || eBg.D) mode = 0;
			bool cbc = mode == 0 || mode == 1;
			// ResetAttributes runs before anything else, so attributes read from the file are
			// dropped. The curve name and flags are rebuilt from eccKey.B.
			ResetAttributes();
			if (passphrase == null || passphrase.Length <= 0) {
				protectionParams.Clear();
				return;
			}
			// protected-at has to be stamped before the plaintext is built. BuildCanonicalKey
			// includes it both in the SHA-1 input of the CBC hash list and in the OCB associated
			// data, and r must see the same value.
			StampProtectedAt();
			// An 8-byte salt. The IV is 16 bytes for CBC, the AES block size, and 12 for OCB;
			// edS.O fills both.
			byte[] salt = new byte[8];
			byte[] iv;
			if (cbc) {
				iv = new byte[16];
			} else {
				// OCB
				iv = new byte[12];
			}
			// A fixed count, stored as decimal text in atom 3, which r parses back.
			int iterations = 7695360;
			edS.O(salt, 0, salt.Length);
			edS.O(iv, 0, iv.Length);
			XYZ plain = new XYZ();
			// Only the CBC plaintext gets the "(4:hash ...)" list (withHash is cbc); OCB has its
			// tag instead.
			AppendSecretPart(plain, cbc);
			// CBC runs with PaddingMode.None, so the plaintext is extended to a multiple of 16
			// with bytes from edS.To. For example, 1000 % 16 = 8 appends 8 bytes, giving 1008.
			// ParseKey stops at depth 0, so these trailing bytes are ignored on decryption.
			if (cbc && (plain.A() % 16) != 0) {
				plain.j(edS.To(16 - (plain.A() % 16)));
			}
			XYZ key = new XYZ();
			Xit s2k = new Xit();
			s2k.M(3, 2, iterations, salt, salt.Length);
			hXc encrypted = new hXc();
			try {
				// A 256-bit key only for mode 1, matching the aes256 branch in r.
				s2k.h(key, passphrase, mode == 1 ? 256 : 128);
				if (cbc) {
					int algorithm;
					if (mode == 1) {
						algorithm = 9; // AES256
					} else {
						algorithm = 7; // AES128
					}
					EncryptCbc(algorithm, key, iv, plain, encrypted);
				} else {
					EncryptOcb(key, iv, plain, encrypted);
				}
			} catch (Exception ex) {
				throw new htc(ex);
			}
			// protectionParams changes only after encryption succeeded, so a failure leaves the
			// previous atoms in place. The order written is the six-atom layout that r reads.
			protectionParams.Clear();
			if (mode == 1) {
				protectionParams.Add(XYn.nHa("openpgp-s2k3-sha1-aes256-cbc"));
			} else if (mode == 2) {
				protectionParams.Add(XYn.nHa("openpgp-s2k3-ocb-aes"));
			} else {
				protectionParams.Add(XYn.nHa("openpgp-s2k3-sha1-aes-cbc"));
			}
			protectionParams.Add(XYn.nHa("sha1"));
			protectionParams.Add(salt);
			protectionParams.Add(XYn.nHa("" + iterations));
			protectionParams.Add(iv);
			protectionParams.Add(encrypted.s());
		}
		/// <summary>
		/// Records a key that arrives already protected in "openpgp-native" form. It sets mode 3
		/// and loads the public parameters through y, then builds the atom list from the arguments.
		/// y runs first because the algorithm name atom depends on the keyType it sets; with
		/// keyType 0 no name atom is added.
		/// </summary>
		public void h(int version, int algorithm, object keyParams, byte[] checksum, int checksumType, int cipher, byte[] iv, Xit s2k, byte[] encrypted) {
			k(3);
			y(keyParams);
			protectionParams.Clear();
			protectionParams.Add(XYn.nHB("openpgp-native"));
			protectionParams.Add(XYn.nHB("" + version));
			if (keyType == 1) {
				protectionParams.Add(XYn.nHB("RSA"));
			} else if (keyType == 2) {
				protectionParams.Add(XYn.nHB("DSA"));
			} else if (keyType == 4) {
				protectionParams.Add(XYn.nHB("ELG"));
			} else if (keyType == 3) {
				// For ECC the name comes from algorithm: 18 ECDH, 19 ECDSA, 22 EDDSA, 25 X25519,
				// 26 X448, 27 ED25519, 28 ED448. Any other value throws 112.
				if (algorithm == 18) {
					protectionParams.Add(XYn.nHB("ECDH"));
				} else if (algorithm == 19) {
					protectionParams.Add(XYn.nHB("ECDSA"));
				} else if (algorithm == 22) {
					protectionParams.Add(XYn.nHB("EDDSA"));
				} else if (algorithm == 25) {
					protectionParams.Add(XYn.nHB("X25519"));
				} else if (algorithm == 26) {
					protectionParams.Add(XYn.nHB("X448"));
				} else if (algorithm == 27) {
					protectionParams.Add(XYn.nHB("ED25519"));
				} else if (algorithm == 28) {
					protectionParams.Add(XYn.nHB("ED448"));
				} else {
					throw new htc(112, "Unsupported ECC algorithm.");
				}
			}
			protectionParams.Add(encrypted);
			// Only a 2-byte checksum is converted, through XYn.nHu and XYn.nHH, into a decimal
			// text atom; anything else is stored as "0".
			if (checksum == null || checksum.Length != 2) {
				protectionParams.Add(XYn.nHB("0"));
			} else {
				long checksumValue = XYn.nHH(XYn.nHu(checksum));
				protectionParams.Add(XYn.nHB("" + checksumValue));
			}
			string checksumName = "";
			// checksumType 0, 254, 255 and 253 map to names; any other value stores an empty name
			// atom.
			if (checksumType == 0) {
				checksumName = "none";
			} else if (checksumType == 254) {
				checksumName = "sha1";
			} else if (checksumType == 255) {
				checksumName = "checksum";
			} else if (checksumType == 253) {
				checksumName = "aead";
			}
			protectionParams.Add(XYn.nHB(checksumName));
			string cipherName = Xih.rG(cipher);
			// "AES128" is stored as "AES"; DecryptNative maps "AES" back to "AES128" before
			// calling Xih.VZ.
			if (cipherName.Equals("AES128")) cipherName = "AES";
			protectionParams.Add(XYn.nHB(cipherName));
			protectionParams.Add(iv);
			protectionParams.Add(XYn.nHB("" + s2k.V()));
			protectionParams.Add(XYn.nHB(Xih.rn(s2k.s())));
			protectionParams.Add(s2k.q());
			protectionParams.Add(XYn.nHB("" + s2k.c()));
		}
		/// <summary>
		/// Writes the document: a "Key:" line holding (private-key ...) or (protected-private-key
		/// ...) and then a "Created:" line. Components are written as "#hex#" atoms through
		/// AppendWrapped. A protected key writes only its public components followed by
		/// WriteProtected, so secret values held in the fields are not written.
		/// </summary>
		public void j(XYZ output) {
			hXc buffer = new hXc();
			output.s();
			bool isProtected = protectionParams.Count > 0;
			if (isProtected) {
				AppendWrapped("Key: (protected-private-key (", output, true);
			} else {
				AppendWrapped("Key: (private-key (", output, true);
			}
			if (keyType == 1) {
				// RSA
				AppendWrapped("rsa (n ", output, true);
				// AppendTrimmedHex first passes the value through eXh.j, the same call
				// AppendCanonical uses.
				AppendTrimmedHex(rsaParams.Modulus, buffer, output);
				AppendWrapped(")(e ", output, true);
				AppendTrimmedHex(rsaParams.Exponent, buffer, output);
				if (isProtected) {
					WriteProtected(buffer, output);
				} else {
					AppendWrapped(")(d ", output, true);
					AppendTrimmedHex(rsaParams.D, buffer, output);
					AppendWrapped(")(p ", output, true);
					AppendTrimmedHex(rsaParams.P, buffer, output);
					AppendWrapped(")(q ", output, true);
					AppendTrimmedHex(rsaParams.Q, buffer, output);
					AppendWrapped(")(u ", output, true);
					AppendTrimmedHex(rsaParams.InverseQ, buffer, output);
					AppendWrapped(")", output, true);
				}
			} else if (keyType == 2) {
				// DSA
				AppendWrapped("dsa (p ", output, true);
				AppendTrimmedHex(dsaParams.P, buffer, output);
				AppendWrapped(")(q ", output, true);
				AppendTrimmedHex(dsaParams.Q, buffer, output);
				AppendWrapped(")(g ", output, true);
				AppendTrimmedHex(dsaParams.G, buffer, output);
				AppendWrapped(")(y ", output, true);
				AppendTrimmedHex(dsaParams.Y, buffer, output);
				if (isProtected) {
					WriteProtected(buffer, output);
				} else {
					AppendWrapped(")(x ", output, true);
					AppendTrimmedHex(dsaParams.X, buffer, output);
					AppendWrapped(")", output, true);
				}
			} else if (keyType == 3) {
				// ECC
				AppendWrapped("ecc (curve ", output, true);
				// AppendToken quotes the name when it contains a space, so "NIST P-256" is written
				// with its quotes and reads back as one atom.
				AppendToken(curveName.V(), output, false);
				if (eccFlags.q() > 0) {
					AppendWrapped(")(flags ", output, true);
					AppendWrapped(eccFlags.V(), output, true);
				}
				AppendWrapped(")(q ", output, true);
				// The edwards q value is 0x40 ('@') followed by fsj. sT drops that prefix on read
				// when the length is key.P() + 1, so the point round-trips.
				bool edwards = eccKey.ll() || eccKey.lH();
				hXc point = new hXc();
				if (edwards) {
					point.j((byte)0x40);
					point.V(eccKey.fsj);
				} else {
					byte[] encoded = eccKey.V(false);
					point.V(encoded);
				}
				AppendHex(point.s(), buffer, output);
				if (isProtected) {
					WriteProtected(buffer, output);
				} else {
					AppendWrapped(")(d ", output, true);
					if (edwards) {
						AppendHex(eccKey.fsk, buffer, output);
					} else {
						AppendHex(eccKey.fsg, buffer, output);
					}
					AppendWrapped(")", output, true);
				}
			} else if (keyType == 4) {
				// ELG
				AppendWrapped("elg (p ", output, true);
				AppendTrimmedHex(elgParams.e, buffer, output);
				AppendWrapped(")(g ", output, true);
				AppendTrimmedHex(elgParams.V, buffer, output);
				AppendWrapped(")(y ", output, true);
				AppendTrimmedHex(elgParams.t, buffer, output);
				if (isProtected) {
					WriteProtected(buffer, output);
				} else {
					AppendWrapped(")(x ", output, true);
					AppendTrimmedHex(elgParams.L, buffer, output);
					AppendWrapped(")", output, true);
				}
			}
			// Attributes come after the algorithm list and inside the outer list; the "))" then
			// closes both.
			WriteAttributes(buffer, output);
			AppendWrapped("))", output, true);
			output.G('\n');
			buffer.c();
			// buffer is reused here for the Created timestamp.
			FormatCreated(buffer);
			output.T("Created: ");
			output.T(buffer.V());
			output.G('\n');
		}
		/// <summary>
		/// Loads a key from a parameter object chosen by its runtime type. An object of any other
		/// type leaves keyType 0. The attribute lists are reset first whatever the type.
		/// </summary>
		public void y(object keyParams) {
			keyType = 0;
			attributeNames.G();
			attributeValues.G();
			if (keyParams is RSAParameters) {
				keyType = 1;
				RSAParameters rsa = (RSAParameters)keyParams;
				rsaParams = default(RSAParameters);
				CopyRsa(rsa, ref rsaParams);
			} else if (keyParams is DSAParameters) {
				keyType = 2;
				DSAParameters dsa = (DSAParameters)keyParams;
				dsaParams = default(DSAParameters);
				CopyDsa(dsa, ref dsaParams);
			} else if (keyParams is eXk) {
				keyType = 3;
				eXk ecc = (eXk)keyParams;
				eccKey = new eXk();
				CopyEcc(ecc, ref eccKey);
				// Keys where lH() or ll() is true get "djb-tweak" when U() or F() holds, in which
				// case fsk is also passed through XYn.nHJ; the others get "eddsa". SetComponent
				// makes the same XYn.nHJ call when "djb-tweak" is read back.
				if (eccKey.lH() || eccKey.ll()) {
					if (eccKey.U() || eccKey.F()) {
						XYn.nHJ(eccKey.fsk);
						eccFlags.c("djb-tweak");
					} else {
						eccFlags.c("eddsa");
					}
				} else {
					eccFlags.c();
				}
			} else if (keyParams is ePY) {
				// ElGamal is refused while eBg.D is true; keyType is still 0 at this point.
				if (eBg.D) {
					throw new htc(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				keyType = 4;
				ePY elg = (ePY)keyParams;
				elgParams = new ePY();
				CopyElGamal(elg, ref elgParams);
			}
		}
		/// <summary>
		/// A hand-written S-expression tokenizer. Tokens are quoted strings with backslash escapes,
		/// length-prefixed "N:bytes" atoms, or runs of plain bytes ended by a space or a
		/// parenthesis. level is the depth of the list a token belongs to: level 1 names the
		/// format, level 2 the algorithm, and level 3 a component whose value follows as the next
		/// token. The state moves None, then Name, then Value; the name "protected" switches to
		/// Protected, which collects every following atom into protectionParams until its list
		/// closes.
		/// </summary>
		private void ParseKey(byte[] data, int offset, int length) {
			int pos = offset;
			while (data[pos] == 32) {
				pos++;
			}
			// Anything other than '(' after the leading spaces is rejected, which is why T skips
			// the header text first.
			if (data[pos] != 40) throw new htc(148, "Cannot decode private key.");
			byte current = 0;
			byte previous;
			XYZ token = new XYZ();
			hXc message = new hXc();
			hXc name = new hXc();
			int depth = 0;
			int level = 0;
			int stateNone = 0;
			int stateName = 1;
			int stateValue = 2;
			int stateProtected = 3;
			int state = stateNone;
			while (pos < offset + length) {
				previous = current;
				current = data[pos];
				pos++;
				// Inside quotes a backslash escapes the next byte through AppendEscaped; the
				// closing quote ends the token.
				if (current == 34) {
					bool escaped = false;
					while (pos < offset + length) {
						current = data[pos];
						pos++;
						if (current == 34) {
							break;
						}
						if (escaped) {
							AppendEscaped(current, token);
							escaped = false;
						} else if (current == 92) {
							escaped = true;
						} else {
							token.U(current);
						}
					}
				} else if (current == 58) {
					// The digits collected so far give the byte count from token.U(). Exactly that
					// many bytes are then taken as the atom, so parentheses or spaces inside it
					// are not parsed.
					int size = token.U();
					token.c(data, pos, size);
					pos += size;
					if (state == stateNone) {
						state = stateName;
					}
				} else if (current == 40) {
					// Opening a list does not end the pending token. Protected state survives
					// nested lists so that all atoms up to the closing of the protected list are
					// collected.
					depth++;
					level = depth;
					if (state != stateProtected) {
						state = stateNone;
					}
					continue;
				} else if (current == 41) {
					// level is taken before the decrement, so a token ended by ')' belongs to the
					// list being closed.
					level = depth;
					depth--;
				} else if (current == 32) {
					// Continuation lines from AppendWrapped start with one space. A space straight
					// after a newline, not followed by '(', is skipped, so "#AB\n CD#" becomes the
					// single atom "#ABCD#". The second space that WrapLine adds after a trailing
					// blank still separates tokens.
					if (previous == 10 && pos < offset + length && data[pos] != 40) {
						continue;
					}
					if (state == stateNone) {
						state = stateName;
					}
				} else {
					// Newlines and carriage returns are dropped without ending a token, which is
					// what joins wrapped atoms.
					if (current == 13 || current == 10) {
						continue;
					}
					token.U(current);
					continue;
				}
				if (token.A() > 0) {
					if (state == stateName) {
						token.G();
						if (level == 1) {
							// Only the two top-level forms that j writes are accepted.
							if (!token.V("private-key") && !token.V("protected-private-key")) {
								message.c("Private key format ");
								message.G(token.T());
								message.G("is not supported.");
								throw new htc(148, message.V());
							}
						} else if (level == 2) {
							// A level-2 algorithm keyword sets keyType and starts a fresh
							// parameter field. Other level-2 names, such as "hash" in decrypted
							// plaintext, leave keyType unchanged.
							if (token.V("rsa")) {
								keyType = 1;
								rsaParams = default(RSAParameters);
							} else if (token.V("dsa")) {
								keyType = 2;
								dsaParams = default(DSAParameters);
							} else if (token.V("ecc")) {
								keyType = 3;
								eccKey = new eXk();
							} else if (token.V("elg")) {
								if (eBg.D) {
									throw new htc(109, "ElGamal is not a FIPS compliant algorithm.");
								}
								keyType = 4;
								elgParams = new ePY();
							}
						} else if (level == 3) {
							if (token.V("protected")) {
								state = stateProtected;
							}
						}
						// The name is kept so that the next token at level 3 can be stored under
						// it.
						name.d(token.j(), token.A());
						if (state == stateName) {
							state = stateValue;
						}
					} else if (state == stateValue) {
						// Values at other levels are ignored, for example the "sha1" and digest
						// atoms of a decrypted hash list.
						if (level == 3) {
							SetComponent(name, token, message);
						}
					} else if (state == stateProtected) {
						if (current == 41 && level == 3) {
							state = stateNone;
						}
						protectionParams.Add(token.j());
					}
					token.s();
				}
				// Also handles a closing ')' with no pending token: leaving protected state at
				// level 3 stops further atoms being added.
				if (state == stateProtected && current == 41 && level == 3) {
					state = stateNone;
				}
				// Parsing stops when the outer list closes, so trailing bytes such as CBC padding
				// are not read.
				if (depth == 0) {
					break;
				}
			}
		}
		/// <summary>
		/// Stores one level-3 value under its name for the current keyType; names that are not
		/// components become attributes. Values in "#hex#" form are decoded through
		/// DecodeHexString.
		/// </summary>
		private void SetComponent(hXc name, XYZ value, hXc message) {
			XYZ point;
			if (keyType == 1) {
				if (name.z("n")) {
					rsaParams.Modulus = DecodeHexString(value.j(), value.A());
				} else if (name.z("e")) {
					rsaParams.Exponent = DecodeHexString(value.j(), value.A());
				} else if (name.z("d")) {
					rsaParams.D = DecodeHexString(value.j(), value.A());
				} else if (name.z("p")) {
					rsaParams.P = DecodeHexString(value.j(), value.A());
				} else if (name.z("q")) {
					rsaParams.Q = DecodeHexString(value.j(), value.A());
				} else if (name.z("u")) {
					rsaParams.InverseQ = DecodeHexString(value.j(), value.A());
				} else {
					AddAttribute(name, value.T());
				}
			} else if (keyType == 2) {
				if (name.z("p")) {
					dsaParams.P = DecodeHexString(value.j(), value.A());
				} else if (name.z("q")) {
					dsaParams.Q = DecodeHexString(value.j(), value.A());
				} else if (name.z("g")) {
					dsaParams.G = DecodeHexString(value.j(), value.A());
				} else if (name.z("y")) {
					dsaParams.Y = DecodeHexString(value.j(), value.A());
				} else if (name.z("x")) {
					dsaParams.X = DecodeHexString(value.j(), value.A());
				} else {
					AddAttribute(name, value.T());
				}
			} else if (keyType == 3) {
				// curveName keeps the text as read, while the lowercase names are compared after
				// value.G(). Any curve not listed throws 148. ResetAttributes maps each index back
				// to a display name.
				if (name.z("curve")) {
					curveName.c(value.T());
					value.G();
					if (value.V("nist p-256")) {
						eccKey.B = 0;
					} else if (value.V("nist p-384")) {
						eccKey.B = 1;
					} else if (value.V("nist p-521")) {
						eccKey.B = 2;
					} else if (value.V("ed448")) {
						eccKey.B = 4;
					} else if (value.V("ed25519")) {
						eccKey.B = 3;
					} else if (value.V("curve25519")) {
						eccKey.B = 5;
					} else if (value.V("curve448")) {
						eccKey.B = 6;
					} else if (value.V("secp256k1")) {
						eccKey.B = 10;
					} else if (value.V("secp224k1")) {
						eccKey.B = 9;
					} else if (value.V("secp192k1")) {
						eccKey.B = 8;
					} else if (value.V("secp160k1")) {
						eccKey.B = 7;
					} else if (value.V("brainpoolp256r1")) {
						eccKey.B = 14;
					} else if (value.V("brainpoolp384r1")) {
						eccKey.B = 16;
					} else if (value.V("brainpoolp512r1")) {
						eccKey.B = 17;
					} else {
						message.c("Unsupported ECC curve ");
						message.G(curveName.V());
						throw new htc(148, message.V());
					}
				} else if (name.z("q")) {
					point = new XYZ();
					AppendDecoded(value.j(), value.A(), point);
					SetEccPublic(point);
				} else if (name.z("d")) {
					// This branch depends on curve already having been read, so that lH() and ll()
					// reflect it. The "djb-tweak" test likewise needs flags read earlier, as j
					// writes flags before d and the outer parse supplies them before decryption.
					if (eccKey.ll() || eccKey.lH()) {
						eccKey.fsk = DecodeHexString(value.j(), value.A());
						if (eccFlags.Lr("djb-tweak")) {
							XYn.nHJ(eccKey.fsk);
						}
					} else {
						eccKey.fsg = DecodeHexString(value.j(), value.A());
					}
				} else if (name.z("flags")) {
					eccFlags.c(value.T());
				} else {
					AddAttribute(name, value.T());
				}
			} else if (keyType == 4) {
				if (name.z("p")) {
					elgParams.e = DecodeHexString(value.j(), value.A());
				} else if (name.z("g")) {
					elgParams.V = DecodeHexString(value.j(), value.A());
				} else if (name.z("x")) {
					elgParams.L = DecodeHexString(value.j(), value.A());
				} else if (name.z("y")) {
					elgParams.t = DecodeHexString(value.j(), value.A());
				} else {
					AddAttribute(name, value.T());
				}
			}
		}
		/// <summary>
		/// Uses the public canonical form, with protected-at and attributes, as associated data, so
		/// those values must match what EncryptOcb saw. The last 16 bytes of encrypted are the tag,
		/// and only the bytes before them are decrypted.
		/// </summary>
		private void DecryptOcb(XYZ key, XYZ iv, XYZ encrypted, hXc output) {
			if (Xih.W() || eBg.D) {
				throw new htc(125, "AES OCB mode is not a FIPS compliant algorithm.");
			}
			byte[] associatedData = BuildCanonicalKey(true);
			byte[] tag = new byte[16];
			XWP.h(encrypted.j(), encrypted.A() - tag.Length, tag, 0, tag.Length);
			ehr cipher = (ehr)eXh.b("aes-ocb");
			cipher.l(128);
			ehe transform = cipher.uZ(key.j(), iv.j(), associatedData, tag);
			byte[] plain = transform.TransformFinalBlock(encrypted.j(), 0, encrypted.A() - tag.Length);
			output.d(plain, plain.Length);
		}
		/// <summary>
		/// Refused under the same conditions as DecryptOcb. The output is the ciphertext followed
		/// by the 16-byte tag from transform.Jn(), the layout DecryptOcb splits.
		/// </summary>
		private void EncryptOcb(XYZ key, byte[] iv, XYZ plain, hXc output) {
			if (Xih.W() || eBg.D) {
				throw new htc(125, "AES OCB mode is not a FIPS compliant algorithm.");
			}
			byte[] associatedData = BuildCanonicalKey(true);
			ehr cipher = (ehr)eXh.b("aes-ocb");
			cipher.l(128);
			ehe transform = cipher.Ep(key.j(), iv, associatedData);
			byte[] encrypted = transform.TransformFinalBlock(plain.j(), 0, plain.A());
			output.y(encrypted);
			output.k(transform.Jn(), 16);
		}
		private void DecryptCbc(int algorithm, XYZ key, XYZ iv, XYZ encrypted, hXc output) {
			// No padding mode, so the input must be a multiple of 16 bytes; e pads the plaintext
			// before encrypting.
			edS cipher = Xih.r(algorithm, key.j(), iv.j(), true, CipherMode.CBC, PaddingMode.None);
			byte[] plain = cipher.X(encrypted.j(), 0, encrypted.A(), true);
			output.d(plain, plain.Length);
		}
		private void EncryptCbc(int algorithm, XYZ key, byte[] iv, XYZ plain, hXc output) {
			edS cipher = Xih.r(algorithm, key.j(), iv, false, CipherMode.CBC, PaddingMode.None);
			byte[] encrypted = cipher.h(plain.j(), 0, plain.A(), true);
			output.d(encrypted, encrypted.Length);
		}
		/// <summary>
		/// Reads the openpgp-native atoms as ParseKey collected them: index 3 holds the version,
		/// and "skey" sits at index 6, or 8 for ECC, where a curve pair comes first. Within the
		/// skey list, "_" marks a clear value and "e" an encrypted one, and "protection" introduces
		/// the cipher and S2K settings. The encrypted parts are joined after the IV and decrypted
		/// by the static h, which is always called with checksumType 254.
		/// </summary>
		private void DecryptNative(string passphrase) {
			Xit s2k = new Xit();
			hXc message = new hXc();
			byte[] version = protectionParams[3];
			// The version atom must be the single character '4'.
			if (version.Length != 1 || version[0] != 52) {
				message.c("Unsupported openpgp-native version ");
				message.i(version[0]);
				message.G(". Private key file: ");
				message.G(keyFile.V());
				throw new htc(148, message.V());
			}
			int count = protectionParams.Count;
			string skeyName = "";
			int index = 7;
			if (keyType == 3) {
				// ECC
				skeyName = XYn.nHQ(protectionParams[8]);
				index = 9;
			} else {
				skeyName = XYn.nHQ(protectionParams[6]);
			}
			if (!Matches("skey", skeyName)) throw new htc(148, "Invalid openpgp-native skey format.");
			int cipher = 0;
			int part = 0;
			bool unprotected = false;
			XYZ encrypted = new XYZ();
			hXc encryptedParts = new hXc();
			for (; index < count; index++) {
				byte[] item = protectionParams[index];
				int itemLength = item.Length;
				if (itemLength == 1 && item[0] == 95) { // "_"
					index++;
					item = protectionParams[index];
					itemLength = item.Length;
					// part counts the clear values in order. RSA has n, e, then d, p, q, u, so
					// parts 2 to 5 are secret. DSA has p, q, g, y, x, so part 4 is x. ElGamal has
					// p, g, y, x, so part 3 is x. ECC has q then the secret, so part 1 is the
					// secret. Public parts are skipped because the outer list already supplied
					// them.
					if (keyType == 1) {
						if (part == 2) {
							byte[] decoded = DecodeHexString(item, itemLength);
							rsaParams.D = XYn.nmw(decoded);
						} else if (part == 3) {
							byte[] decoded = DecodeHexString(item, itemLength);
							rsaParams.P = XYn.nmw(decoded);
						} else if (part == 4) {
							byte[] decoded = DecodeHexString(item, itemLength);
							rsaParams.Q = XYn.nmw(decoded);
						} else if (part == 5) {
							byte[] decoded = DecodeHexString(item, itemLength);
							rsaParams.InverseQ = XYn.nmw(decoded);
						}
					} else if (keyType == 2 && part == 4) {
						byte[] decoded = DecodeHexString(item, itemLength);
						dsaParams.X = XYn.nmw(decoded);
					} else if (keyType == 4 && part == 3) {
						byte[] decoded = DecodeHexString(item, itemLength);
						elgParams.L = XYn.nmw(decoded);
					} else if (keyType == 3 && part == 1) {
						byte[] decoded = DecodeHexString(item, itemLength);
						SetEccSecret(decoded);
					}
					part++;
				} else if (itemLength == 1 && item[0] == 101) { // "e"
					index++;
					item = protectionParams[index];
					byte[] decoded = DecodeHexString(item, item.Length);
					encryptedParts.d(decoded, decoded.Length);
				} else if (itemLength == 10) { // "protection"
					string itemName = XYn.nHQ(item);
					if (Matches("protection", itemName)) {
						string checksumName = XYn.nHQ(protectionParams[index + 1]);
						// The "sum" checksum is rejected; "none" means the values were all clear
						// and nothing is decrypted.
						if (Matches("sum", checksumName)) {
							message.c("Unsupported openpgp-native checksum algorithm sum. Private key file: ");
							message.G(keyFile.V());
							throw new htc(148, message.V());
						}
						if (Matches("none", checksumName)) {
							unprotected = true;
						} else {
							string cipherName = XYn.nHQ(protectionParams[index + 2]);
							if (cipherName.Equals("AES")) {
								cipherName = "AES128";
							}
							cipher = Xih.VZ(cipherName);
							item = protectionParams[index + 3];
							byte[] iv = DecodeHexString(item, item.Length);
							encrypted.s(iv, iv.Length);
							item = protectionParams[index + 4];
							// The S2K mode is one ASCII digit, converted by subtracting '0'. The
							// seven following atoms are consumed, so index jumps past them.
							int s2kMode = item[0] - 48;
							string hashName = XYn.nHQ(protectionParams[index + 5]);
							int hash = Xih.VH(hashName);
							item = protectionParams[index + 6];
							byte[] salt = DecodeHexString(item, item.Length);
							int iterations = XYn.nmI(XYn.nHQ(protectionParams[index + 7]));
							index = index + 7;
							s2k.M(s2kMode, hash, iterations, salt, salt.Length);
						}
					}
				}
			}
			if (!unprotected) { // Encrypted key
				int checksumType = 254;
				hXc decrypted = new hXc();
				// The IV was placed first and the encrypted parts follow, the layout h expects
				// when it takes the IV from the front.
				encrypted.r(encryptedParts.s(), encryptedParts.q());
				hXc value = new hXc();
				XBk reader = new XBk();
				try {
					h((int)version[0], cipher, checksumType, passphrase, s2k, encrypted.j(), encrypted.A(), decrypted);
					reader.q(decrypted.s(), decrypted.q());
					// The decrypted values are read by XBk in the same order as the clear parts:
					// RSA d, p, q, u, then the single secret for the other types.
					if (keyType == 1) {
						reader.c(value);
						rsaParams.D = XYn.nmw(value.s());
						value.c();
						reader.c(value);
						rsaParams.P = XYn.nmw(value.s());
						value.c();
						reader.c(value);
						rsaParams.Q = XYn.nmw(value.s());
						value.c();
						reader.c(value);
						rsaParams.InverseQ = XYn.nmw(value.s());
						value.c();
					} else if (keyType == 2) {
						reader.c(value);
						dsaParams.X = XYn.nmw(value.s());
					} else if (keyType == 4) {
						reader.c(value);
						elgParams.L = XYn.nmw(value.s());
					} else if (keyType == 3) {
						reader.c(value);
						SetEccSecret(value.s());
					}
				} catch (Exception ex) {
					throw new htc(ex, 123, Xih.N(123, htc.T(ex)));
				}
			}
		}
		/// <summary>
		/// Ordinal string equality; expected must not be null, but a null actual gives false.
		/// </summary>
		private bool Matches(string expected, string actual) {
			bool result = expected.Equals(actual);
			return result;
		}
		/// <summary>
		/// Builds the length-prefixed canonical S-expression of the key, such as
		/// "(3:rsa(1:n&lt;len&gt;:&lt;bytes&gt;)(1:e...)...)", followed by protected-at and the
		/// attributes. publicOnly leaves out the secret components. OCB uses the public form as
		/// associated data, and AppendSecretPart hashes the full form.
		/// </summary>
		private byte[] BuildCanonicalKey(bool publicOnly) {
			XYZ output = new XYZ();
			output.G('(');
			if (keyType == 1) {
				output.T("3:rsa(1:n");
				AppendCanonical(rsaParams.Modulus, output);
				output.T(")(1:e");
				AppendCanonical(rsaParams.Exponent, output);
				output.G(')');
				if (publicOnly == false) {
					output.T("(1:d");
					AppendCanonical(rsaParams.D, output);
					output.T(")(1:p");
					AppendCanonical(rsaParams.P, output);
					output.T(")(1:q");
					AppendCanonical(rsaParams.Q, output);
					output.T(")(1:u");
					AppendCanonical(rsaParams.InverseQ, output);
					output.G(')');
				}
			} else if (keyType == 2) {
				output.T("3:dsa(1:p");
				AppendCanonical(dsaParams.P, output);
				output.T(")(1:q");
				AppendCanonical(dsaParams.Q, output);
				output.T(")(1:g");
				AppendCanonical(dsaParams.G, output);
				output.T(")(1:y");
				AppendCanonical(dsaParams.Y, output);
				output.G(')');
				if (publicOnly == false) {
					output.T("(1:x");
					AppendCanonical(dsaParams.X, output);
					output.G(')');
				}
			} else if (keyType == 3) {
				output.T("3:ecc(5:curve");
				// Every atom is written as length, ':', then bytes; a 10-character curve name such
				// as "NIST P-256" gives "5:curve10:NIST P-256".
				output.e(curveName.q());
				output.G(':');
				output.T(curveName.V());
				output.G(')');
				bool edwards = eccKey.ll() || eccKey.lH();
				// Flags appear here only for lH()/ll() keys, while j writes them whenever they are
				// non-empty.
				if (edwards && eccFlags.q() > 0) {
					output.T("(5:flags");
					output.e(eccFlags.q());
					output.G(':');
					output.T(eccFlags.V());
					output.G(')');
				}
				output.T("(1:q");
				hXc point = new hXc();
				if (edwards) {
					point.j((byte)0x40);
					point.k(eccKey.fsj, eccKey.fsj.Length);
				} else {
					byte[] encoded = eccKey.V(false);
					point.V(encoded);
				}
				output.e(point.q());
				output.G(':');
				output.r(point.s(), point.q());
				output.G(')');
				if (publicOnly == false) {
					output.T("(1:d");
					if (edwards) {
						output.e(eccKey.fsk.Length);
						output.G(':');
						output.r(eccKey.fsk, eccKey.fsk.Length);
					} else {
						output.e(eccKey.fsg.Length);
						output.G(':');
						output.r(eccKey.fsg, eccKey.fsg.Length);
					}
					output.G(')');
				}
			} else if (keyType == 4) {
				output.T("3:elg(1:p");
				AppendCanonical(elgParams.e, output);
				output.T(")(1:g");
				AppendCanonical(elgParams.V, output);
				output.T(")(1:y");
				AppendCanonical(elgParams.t, output);
				output.G(')');
				if (publicOnly == false) {
					output.T("(1:x");
					AppendCanonical(elgParams.L, output);
					output.G(')');
				}
			}
			if (protectedAt.q() > 0) {
				output.T("(12:protected-at");
				output.e(protectedAt.q());
				output.G(':');
				output.V(protectedAt.V(), protectedAt.q());
				output.G(')');
			}
			int attributeCount = attributeNames.l();
			if (attributeCount > 0) {
				for (int t = 0; t < attributeCount; t++) {
					output.G('(');
					string attributeName = attributeNames.P(t);
					output.e(attributeNames.M(t));
					output.G(':');
					output.V(attributeName, attributeNames.M(t));
					output.e(attributeValues.M(t));
					output.G(':');
					output.V(attributeValues.P(t), attributeValues.M(t));
					output.G(')');
				}
			}
			output.G(')');
			byte[] result = output.j();
			return result;
		}
		/// <summary>
		/// Passes the value through eXh.j first, as the text form does, so the canonical and text
		/// forms write the same bytes.
		/// </summary>
		private void AppendCanonical(byte[] value, XYZ output) {
			value = eXh.j(value);
			output.e(value.Length);
			output.G(':');
			output.j(value);
		}
		private void SetEccSecret(byte[] value) {
			bool edwards = eccKey.ll() || eccKey.lH();
			if (edwards) {
				eccKey.fsk = XYn.nmw(value);
			} else {
				eccKey.fsg = XYn.nmw(value);
			}
		}
		private void SetEccPublic(XYZ point) {
			sT(eccKey, point);
		}
		/// <summary>
		/// Only a value both starting and ending with '#' is decoded: "#0A1B#" passes the four
		/// characters "0A1B" to XYn.nHE. Any other value is returned as the same array.
		/// </summary>
		private byte[] DecodeHexString(byte[] value, int length) {
			byte[] result = value;
			if (value[0] == 0x23 && value[length - 1] == 0x23) {  // '#'
				string hex = XYn.y(value, 1, length - 2);
				result = XYn.nHE(hex);
			}
			return result;
		}
		private void AppendDecoded(byte[] value, int length, XYZ output) {
			output.A(DecodeHexString(value, length));
		}
		/// <summary>
		/// Standard backslash escapes; for an unknown escape such as "\x", both the backslash and
		/// the byte are kept.
		/// </summary>
		private void AppendEscaped(byte value, XYZ output) {
			char escaped = (char)value;
			switch (escaped) {
				case 'n': {
						output.G('\n');
						break;
					}
				case 'r': {
						output.G('\r');
						break;
					}
				case 't': {
						output.G('\t');
						break;
					}
				case 'f': {
						output.G('\f');
						break;
					}
				case 'b': {
						output.G('\b');
						break;
					}
				case '\\':
				case '/':
				case '\"': {
						output.U(value);
						break;
					}
				default: {
						output.G('\\');
						output.U(value);
						break;
					}
			}
		}
		private void FormatCreated(hXc output) {
			long time;
			if (createdTime > 0L) {
				time = createdTime;
			} else {
				time = Xih.A();
			}
			Xih.HS(time, "", output);
		}
		/// <summary>
		/// The stamp uses the same time source as the Created line, so it is createdTime when that
		/// is set.
		/// </summary>
		private void StampProtectedAt() {
			protectedAt.c();
			FormatCreated(protectedAt);
		}
		/// <summary>
		/// Rebuilds curveName and eccFlags from eccKey.B, using display names that SetComponent's
		/// curve comparison accepts back. An index not listed leaves the curve name empty.
		/// </summary>
		private void ResetAttributes() {
			attributeNames.G();
			attributeValues.G();
			protectedAt.c();
			curveName.c();
			eccFlags.c();
			if (keyType == 3) {
				if (eccKey.B == 0) {
					curveName.c("NIST P-256");
				} else if (eccKey.B == 1) {
					curveName.c("NIST P-384");
				} else if (eccKey.B == 2) {
					curveName.c("NIST P-521");
				} else if (eccKey.B == 3) {
					curveName.c("Ed25519");
					eccFlags.c("eddsa");
				} else if (eccKey.B == 4) {
					curveName.c("Ed448");
					eccFlags.c("eddsa");
				} else if (eccKey.B == 5) {
					curveName.c("Curve25519");
					eccFlags.c("djb-tweak");
				} else if (eccKey.B == 6) {
					curveName.c("Curve448");
					eccFlags.c("djb-tweak");
				} else if (eccKey.B == 10) {
					curveName.c("secp256k1");
				} else if (eccKey.B == 9) {
					curveName.c("secp224k1");
				} else if (eccKey.B == 8) {
					curveName.c("secp192k1");
				} else if (eccKey.B == 7) {
					curveName.c("secp160k1");
				} else if (eccKey.B == 14) {
					curveName.c("brainpoolP256r1");
				} else if (eccKey.B == 16) {
					curveName.c("brainpoolP384r1");
				} else if (eccKey.B == 17) {
					curveName.c("brainpoolP512r1");
				}
			}
		}
		/// <summary>
		/// protected-at goes to its own field because BuildCanonicalKey and WriteAttributes write
		/// it separately, ahead of the other pairs.
		/// </summary>
		private void AddAttribute(hXc name, string value) {
			if (name.z("protected-at")) {
				protectedAt.c(value);
			} else {
				attributeNames.F(name.V());
				attributeValues.F(value);
			}
		}
		/// <summary>
		/// Writes the plaintext that e encrypts: "(((1:d..)(1:p..)(1:q..)(1:u..))" for RSA, or the
		/// single secret component for the other types. With withHash it adds
		/// "(4:hash4:sha120:&lt;digest&gt;)", a 20-byte digest of the full canonical key, and then
		/// a closing ")". The leading "(((" is the shape r checks after decrypting.
		/// </summary>
		private void AppendSecretPart(XYZ output, bool withHash) {
			output.T("(((1:");
			if (keyType == 1) {
				output.G('d');
				AppendCanonical(rsaParams.D, output);
				output.T(")(1:p");
				AppendCanonical(rsaParams.P, output);
				output.T(")(1:q");
				AppendCanonical(rsaParams.Q, output);
				output.T(")(1:u");
				AppendCanonical(rsaParams.InverseQ, output);
			} else if (keyType == 2) {
				output.G('x');
				AppendCanonical(dsaParams.X, output);
			} else if (keyType == 3) {
				output.G('d');
				bool edwards = eccKey.lH() || eccKey.ll();
				if (edwards) {
					output.e(eccKey.fsk.Length);
					output.G(':');
					output.r(eccKey.fsk, eccKey.fsk.Length);
				} else {
					output.e(eccKey.fsg.Length);
					output.G(':');
					output.r(eccKey.fsg, eccKey.fsg.Length);
				}
			} else if (keyType == 4) {
				output.G('x');
				AppendCanonical(elgParams.L, output);
			}
			output.T("))");
			if (withHash == true) {
				try {
					output.T("(4:hash");
					output.T("4:sha1");
					output.e(20); // Output size of SHA1 is 20 bytes
					output.G(':');
					// The full canonical form includes protected-at, so e stamps it before calling
					// this method.
					byte[] canonical = BuildCanonicalKey(false);
					edS hash = Xih.G(2);
					Xih.c(hash, canonical, canonical.Length);
					Xih.j(hash, output);
					output.G(')');
				} catch (Exception ex) {
					throw new htc(ex);
				}
			}
			output.G(')');
		}
		private void AppendTrimmedHex(byte[] value, hXc buffer, XYZ output) {
			value = eXh.j(value);
			AppendHex(value, buffer, output);
		}
		/// <summary>
		/// Writes "#" + hex + "#" as one atomic piece, so a long value is split across continuation
		/// lines instead of moved whole.
		/// </summary>
		private void AppendHex(byte[] value, hXc buffer, XYZ output) {
			buffer.c();
			buffer.r('#');
			Xih.HH(value, value.Length, buffer);
			buffer.r('#');
			AppendWrapped(buffer.V(), output, true);
		}
		/// <summary>
		/// Writes the "(protected ...)" list after the public components, starting with ")" to
		/// close the last of them. For openpgp-native it writes the "_" public values and the "e"
		/// encrypted blob, the markers DecryptNative reads, from atoms 1 to 11. Otherwise it writes
		/// "(protected MODE ((HASH #atom2# "atom3")#atom4#)#atom5#)", which ParseKey turns back
		/// into the same six atoms.
		/// </summary>
		private void WriteProtected(hXc buffer, XYZ output) {
			AppendWrapped(")(protected ", output, true);
			AppendWrapped(XYn.nHt(protectionParams[0]), output, false);
			byte[] version;
			byte[] algorithm;
			byte[] encrypted;
			byte[] checksum;
			byte[] protection;
			byte[] checksumName;
			byte[] cipherName;
			byte[] iv;
			byte[] s2kMode;
			byte[] hashName;
			byte[] salt;
			byte[] iterations;

			if (protectionMode == 3) {
				// openpgp-native
				version = protectionParams[1];
				algorithm = protectionParams[2];
				encrypted = protectionParams[3];
				checksum = protectionParams[4];
				protection = protectionParams[5];
				checksumName = protectionParams[6];
				cipherName = protectionParams[7];
				iv = protectionParams[8];
				s2kMode = protectionParams[9];
				hashName = protectionParams[10];
				salt = protectionParams[11];

				AppendWrapped(" (", output, true);  // Private key
				AppendWrapped("openpgp-private-key", output, false);
				AppendWrapped(" (", output, true);  // Version
				AppendWrapped("version", output, false);
				AppendWrapped(" ", output, true);
				AppendQuotedBytes(version, output);
				AppendWrapped(")(", output, true);  // Algo
				AppendWrapped("algo", output, false);
				AppendWrapped(" ", output, true);
				AppendBytesToken(algorithm, output, false);
				AppendWrapped(")(", output, true);  // Key

				if (keyType == 1) {
					// RSA
					AppendWrapped("skey", output, false);
					AppendWrapped(" _ ", output, true);
					AppendTrimmedHex(rsaParams.Modulus, buffer, output);
					AppendWrapped(" _ ", output, true);
					AppendTrimmedHex(rsaParams.Exponent, buffer, output);
					AppendWrapped(" e ", output, true);
					AppendHex(encrypted, buffer, output);
					AppendWrapped(")", output, true);
				} else if (keyType == 2) {
					// DSA
					AppendWrapped("skey", output, false);
					AppendWrapped(" _ ", output, true);
					AppendTrimmedHex(dsaParams.P, buffer, output);
					AppendWrapped(" _ ", output, true);
					AppendTrimmedHex(dsaParams.Q, buffer, output);
					AppendWrapped(" _ ", output, true);
					AppendTrimmedHex(dsaParams.G, buffer, output);
					AppendWrapped(" _ ", output, true);
					AppendTrimmedHex(dsaParams.Y, buffer, output);
					AppendWrapped(" e ", output, true);
					AppendHex(encrypted, buffer, output);
					AppendWrapped(")", output, true);
				} else if (keyType == 3) {
					// ECC
					ResetAttributes();
					AppendWrapped("(", output, true);  // Curve
					AppendWrapped("curve", output, false);
					AppendWrapped(" ", output, true);
					AppendToken(curveName.V(), output, false);
					AppendWrapped(")(", output, true);
					AppendWrapped("skey", output, false);
					AppendWrapped(" _ ", output, true);
					bool edwards = eccKey.ll() || eccKey.lH();
					hXc point = new hXc();
					if (edwards) {
						point.j((byte)0x40);
						point.V(eccKey.fsj);
					} else {
						byte[] encoded = eccKey.V(false);
						point.V(encoded);
					}
					AppendHex(point.s(), buffer, output);
					AppendWrapped(" e ", output, true);
					AppendHex(encrypted, buffer, output);
					AppendWrapped(")", output, true);
				} else if (keyType == 4) {
					// ELG
					AppendWrapped("skey", output, false);
					AppendWrapped(" _ ", output, true);
					AppendTrimmedHex(elgParams.e, buffer, output);
					AppendWrapped(" _ ", output, true);
					AppendTrimmedHex(elgParams.V, buffer, output);
					AppendWrapped(" _ ", output, true);
					AppendTrimmedHex(elgParams.t, buffer, output);
					AppendWrapped(" e ", output, true);
					AppendHex(encrypted, buffer, output);
					AppendWrapped(")", output, true);
				} else {
					throw new htc(112, "Unsupported key type.");
				}

				AppendWrapped("(", output, true);  // Checksum
				AppendWrapped("csum", output, false);
				AppendWrapped(" ", output, true);
				AppendQuotedBytes(checksum, output);
				AppendWrapped(")(", output, true);  // Protection
				AppendWrapped("protection", output, false);
				AppendWrapped(" ", output, true);
				AppendBytesToken(protection, output, false);
				AppendWrapped(" ", output, true);
				AppendBytesToken(checksumName, output, false);
				AppendWrapped(" ", output, true);
				AppendHex(cipherName, buffer, output);
				AppendWrapped(" ", output, true);
				AppendQuotedBytes(iv, output);
				AppendWrapped(" ", output, true);
				AppendBytesToken(s2kMode, output, false);
				AppendWrapped(" ", output, true);
				AppendHex(hashName, buffer, output);
				AppendWrapped(" ", output, true);
				AppendQuotedBytes(salt, output);
				AppendWrapped(")))", output, true);
			} else {
				AppendWrapped(" ((", output, true);  // Protected private key
				AppendWrapped(XYn.nHt(protectionParams[1]), output, true);
				version = protectionParams[2];
				algorithm = protectionParams[4];
				encrypted = protectionParams[5];
				AppendWrapped(" ", output, true);
				AppendHex(version, buffer, output);
				buffer.c();
				buffer.c(" \"");
				buffer.V(protectionParams[3]);
				buffer.G("\")");
				AppendWrapped(buffer.V(), output, false);
				AppendHex(algorithm, buffer, output);
				AppendWrapped(")", output, true);
				AppendHex(encrypted, buffer, output);
				AppendWrapped(")", output, true);
			}
		}
		/// <summary>
		/// protected-at is written as a quoted string; each attribute is written as "(name value)"
		/// with atomic pieces.
		/// </summary>
		private void WriteAttributes(hXc buffer, XYZ output) {
			if (protectedAt.q() > 0) {
				AppendWrapped("(protected-at ", output, true);
				buffer.c();
				buffer.r('\"');
				buffer.G(protectedAt.V());
				buffer.r('\"');
				AppendWrapped(buffer.V(), output, false);
				AppendWrapped(")", output, true);
			}
			for (int t = 0; t < attributeNames.l(); t++) {
				AppendWrapped("(", output, true);
				AppendWrapped(attributeNames.P(t), output, true);
				AppendWrapped(" ", output, true);
				AppendWrapped(attributeValues.P(t), output, true);
				AppendWrapped(")", output, true);
			}
		}
		private void AppendToken(string value, XYZ output, bool atomic) {
			if (value.Contains(" ")) {
				AppendQuoted(value, output, atomic);
			} else {
				AppendWrapped(value, output, atomic);
			}
		}
		private void AppendQuotedBytes(byte[] value, XYZ output) {
			AppendQuoted(XYn.nHt(value), output, false);
		}
		private void AppendQuoted(string value, XYZ output, bool atomic) {
			hXc quoted = new hXc();
			quoted.c("\"");
			quoted.G(value);
			quoted.G("\"");
			AppendWrapped(quoted.V(), output, atomic);
		}
		private void AppendBytesToken(byte[] value, XYZ output, bool atomic) {
			AppendWrapped(XYn.nHt(value), output, atomic);
		}
		/// <summary>
		/// Appends value while keeping lines within 71 columns. It measures the current line by
		/// scanning back up to 71 characters for a newline. A non-atomic value that does not fit
		/// starts a new line whole. Otherwise the value is split into pieces that fill each line,
		/// and continuation lines get 70 or 69 columns after WrapLine's one or two leading spaces.
		/// For example, at column 60 a 30-character atomic value puts 11 characters on this line
		/// and 19 on the next.
		/// </summary>
		private void AppendWrapped(string value, XYZ output, bool atomic) {
			int size = output.A();
			int lineLength = 0;
			while (lineLength < 71 && lineLength < size) {
				if (output.z(size - lineLength - 1) == '\n') break;
				++lineLength;
			}
			int room = 71 - lineLength;
			int remaining = value.Length;
			if (!atomic && remaining > room) {
				WrapLine(output);
				output.T(value);
			} else {
				while (remaining > 0) {
					// A value exactly as long as room is not written in one go: the full piece is
					// written and then WrapLine still adds a line break.
					if (remaining < room) {
						output.T(value);
						break;
					}
					output.V(value, room);
					value = XYn.lv(value, room);
					remaining -= room;
					if (WrapLine(output)) {
						room = 69;
					} else {
						room = 70;
					}
				}
			}
		}
		/// <summary>
		/// Ends the line and indents the next one with a space. A trailing space is moved after the
		/// newline as a second space, so ParseKey, which skips only the first space after a
		/// newline, still sees the separator. The result tells AppendWrapped whether one or two
		/// leading spaces were written.
		/// </summary>
		private bool WrapLine(XYZ output) {
			int size = output.A();
			bool trailingSpace = false;
			if (size > 0 && output.z(size - 1) == ' ') {
				output.TI(size - 1);  // Cut off trailing white space
				trailingSpace = true;
			}
			output.G('\n');
			output.G(' ');
			if (trailingSpace == true) {
				output.G(' ');
			}
			return trailingSpace;
		}
		/// <summary>
		/// Each field is assigned XYn.nmw of the matching source field; CopyDsa and CopyElGamal
		/// follow the same pattern.
		/// </summary>
		private static void CopyRsa(RSAParameters source, ref RSAParameters target) {
			target.Modulus = XYn.nmw(source.Modulus);
			target.Exponent = XYn.nmw(source.Exponent);
			target.D = XYn.nmw(source.D);
			target.P = XYn.nmw(source.P);
			target.Q = XYn.nmw(source.Q);
			target.InverseQ = XYn.nmw(source.InverseQ);
		}
		private static void CopyDsa(DSAParameters source, ref DSAParameters target) {
			target.P = XYn.nmw(source.P);
			target.Q = XYn.nmw(source.Q);
			target.G = XYn.nmw(source.G);
			target.Y = XYn.nmw(source.Y);
			target.X = XYn.nmw(source.X);
		}
		private static void CopyElGamal(ePY source, ref ePY target) {
			target.e = XYn.nmw(source.e);
			target.V = XYn.nmw(source.V);
			target.L = XYn.nmw(source.L);
			target.t = XYn.nmw(source.t);
		}
		/// <summary>
		/// B is assigned first, and the branch then tests target, so the fields carried depend on
		/// the source's curve.
		/// </summary>
		private static void CopyEcc(eXk source, ref eXk target) {
			target.B = source.B;
			if (target.lH() || target.ll()) {
				target.fsj = XYn.nmw(source.fsj);
				target.fsk = XYn.nmw(source.fsk);
			} else {
				target.fsh = XYn.nmw(source.fsh);
				target.S = XYn.nmw(source.S);
				target.fsg = XYn.nmw(source.fsg);
			}
		}
		/// <summary>
		/// For lH()/ll() keys, a leading '@' is dropped only when the point is exactly key.P() + 1
		/// bytes long. For example, 33 bytes when P() is 32 keeps bytes 1 to 32; otherwise the
		/// whole point is kept. Other keys get the point bytes through key.r.
		/// </summary>
		public static void sT(eXk key, XYZ point) {
			if (key.lH() || key.ll()) {
				if (point.z(0) == '@' && point.A() == key.P() + 1) {
					key.fsj = XYn.q(point.j(), 1, point.A() - 1);
				} else {
					key.fsj = XYn.q(point.j(), 0, point.A());
				}
			} else {
				key.r(point.j());
			}
		}
		/// <summary>
		/// Decrypts an openpgp-native secret blob into output and checks its checksum. With
		/// checksumType 0 nothing is decrypted, and for versions 3 and 4 the last 2 bytes are split
		/// off as the checksum. Otherwise the IV is the first Xih.c(cipher) / 8 bytes of data and
		/// the rest is decrypted in CFB mode. A trailing 20-byte (type 254) or 2-byte checksum is
		/// then cut off the plaintext. Every failure is rethrown as 122.
		/// </summary>
		public static void h(int version, int cipher, int checksumType, string passphrase, Xit s2k, byte[] data, int length, hXc output) {
			XYZ checksum = new XYZ();
			try {
				if (checksumType == 0) { // None
					if (version == 3 || version == 4) {
						output.d(data, length - 2);
						checksum.c(data, length - 2, 2);
					} else {
						output.d(data, length);
					}
				} else {
					XYZ key = new XYZ();
					// Types 254 and 255 derive the key through s2k. Any other non-zero type uses
					// the digest from Xih.G(1) over the passphrase bytes produced by Xih.sT.
					if (checksumType == 254 || checksumType == 255) {
						s2k.h(key, passphrase, Xih.VE(cipher));
					} else {
						XYZ keyMaterial = new XYZ();
						Xih.sT(keyMaterial, passphrase);
						edS digest = Xih.G(1);
						Xih.c(digest, keyMaterial.j(), keyMaterial.A());
						Xih.j(digest, key);
					}
					int ivLength = Xih.c(cipher) / 8;
					edS decryptor = Xih.r(cipher, key.j(), XYn.q(data, 0, ivLength), true, CipherMode.CFB, PaddingMode.None);
					output.y(decryptor.X(data, ivLength, length - ivLength, true));
					// For example, if Xih.c(cipher) returns 128, 100 input bytes become a 16-byte
					// IV and 84 decrypted bytes. Type 254 then takes the last 20 as the checksum,
					// leaving 64.
					checksum.s(output.GV(output.q() - (checksumType == 254 ? 20 : 2)), checksumType == 254 ? 20 : 2);
					output.Gt(output.q() - checksum.A());
				}
				// Checksums are compared only for versions 3 and 4. A 2-byte checksum is compared
				// with Xih.W over the plaintext, and a 20-byte one with the Xih.G(2) digest, the
				// same call AppendSecretPart uses for its SHA-1 hash.
				if (version == 3 || version == 4) {
					if (checksum.A() == 2) {
						hXc computed = new hXc();
						Xih.W(output.s(), output.q(), computed);
						if (checksum.P(computed.s(), computed.q()) == false) {
							throw new htc(122, Xih.VG(122));
						}
					} else {
						edS digest = Xih.G(2);
						Xih.c(digest, output.s(), output.q());
						XYZ computed = new XYZ();
						Xih.j(digest, computed);
						if (computed.P(checksum.j(), checksum.A()) == false) {
							throw new htc(122, Xih.VG(122));
						}
					}
				}
			} catch (Exception ex) {
				throw new htc(ex, 122, Xih.VG(122));
			}
		}
		/// <summary>
		/// Takes over source's key type, the matching parameter field, curve and flag text, file
		/// name, protected-at, attributes and protection atoms, each atom through XYn.nmw.
		/// protectionMode and createdTime are not taken from source.
		/// </summary>
		public void HT(XQk source) {
			keyType = source.keyType;
			if (keyType == 1) {
				rsaParams = default(RSAParameters);
				CopyRsa(source.rsaParams, ref rsaParams);
			} else if (keyType == 2) {
				dsaParams = default(DSAParameters);
				CopyDsa(source.dsaParams, ref dsaParams);
			} else if (keyType == 4) {
				// ElGamal is refused while eBg.D is true; keyType has already been changed to 4
				// when this throws.
				if (eBg.D) {
					throw new htc(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				elgParams = new ePY();
				CopyElGamal(source.elgParams, ref elgParams);
			} else if (keyType == 3) {
				eccKey = new eXk();
				CopyEcc(source.eccKey, ref eccKey);
			}
			curveName.LO(source.curveName);
			eccFlags.LO(source.eccFlags);
			keyFile.LO(source.keyFile);
			protectedAt.LO(source.protectedAt);
			attributeNames.G();
			attributeValues.G();
			for (int t = 0; t < source.attributeNames.l(); t++) {
				attributeNames.F(source.attributeNames.P(t));
				attributeValues.F(source.attributeValues.P(t));
			}
			protectionParams.Clear();
			for (int t = 0; t < source.protectionParams.Count; t++) {
				byte[] item = source.protectionParams[t];
				protectionParams.Add(XYn.nmw(item));
			}
		}
	}
}
