/*
 * Fills a WOa key object from key encodings: JSON web keys, PEM public and private blocks, PKCS#8
 * that may be password-encrypted, the SSH2 encrypted format, SSH public key lines and blobs, and
 * OpenSSH private keys. Each public method picks the algorithm and stores it in key.S using the
 * KeyType constants. It then writes the components into the matching sub-object: ekp for RSA, ekq
 * for DSA, ekr for EC and l for Edwards keys. Several paths chain together: LoadPkcs8 ends in
 * LoadPrivateKey, LoadSshPublicKeyLine ends in LoadSshPublicKeyBlob, and LoadPemPrivateKey and
 * LoadPrivateKey both end in DecodePrivateKey. Errors are raised as YKM exceptions.
 */
using System;
using System.Security.Cryptography;

namespace ODBCm.Security
{
	/// <summary>
	/// Decodes keys stored in JWK, PEM, PKCS#8 and SSH formats.
	/// </summary>
	internal sealed partial class KeyDecoder
	{
		/// <summary>
		/// Values stored in key.S. Every decoding path below compares key.S against these numbers
		/// to decide which component object receives the fields.
		/// </summary>
		private const int KeyTypeRsa = 1;
		private const int KeyTypeDsa = 2;
		private const int KeyTypeEc = 3;
		private const int KeyTypeEdwards = 4;

		/// <summary>
		/// Passed to WSv.D for OpenSSH cipher names that contain "-ctr".
		/// </summary>
		private const CipherMode CounterMode = (CipherMode)6;

		/// <summary>
		/// Loads a key from a JSON web key.
		/// </summary>
		public static void LoadJwk(WOa key, string json)
		{
			// The parser is configured and then given the JSON text. Every path query below, such
			// as "/json/kty", runs against that loaded document.
			WzQ parser = new WzQ(null, new object());
			parser.c(1);
			parser.vv(true);
			parser.x(true);
			parser.vI(json);

			// kty is read before any other member because the member loop dispatches on key.S. A
			// kty such as "oct", or any value other than RSA, EC or OKP, throws.
			if (!parser.vx("/json/kty"))
			{
				throw new YKM(271, "No 'kty' found.");
			}

			string keyType = parser.Tl();
			if (keyType.Equals("RSA"))
			{
				key.S = KeyTypeRsa;
			}
			else if (keyType.Equals("EC"))
			{
				key.S = KeyTypeEc;
			}
			else if (keyType.Equals("OKP"))
			{
				key.S = KeyTypeEdwards;
			}
			else
			{
				throw new YKM(271, "Unsupported 'kty'.");
			}

			// The parser moves to the root object and lists its members. Each member is then
			// selected by its path and its value is read as text with Tl.
			parser.vs("/json/");
			WQz properties = parser.TY();
			for (int index = 0; index < properties.i(); index++)
			{
				Wzp property = (Wzp)properties.c(index);
				string name = property.W();
				parser.vs("/json/" + name);
				string value = parser.Tl();

				// Each member is matched only against the branch for the chosen type, so for an
				// RSA key "crv" or "x" are ignored apart from being recorded in key.K. Unknown
				// names are skipped without error.
				if (key.S == KeyTypeEc)
				{
					if ("crv".Equals(name))
					{
						// The three NIST curve names map to H values 0, 1 and 2. Any other crv
						// value throws.
						if ("P-256".Equals(value))
						{
							key.ekr.H = 0;
						}
						else if ("P-384".Equals(value))
						{
							key.ekr.H = 1;
						}
						else if ("P-521".Equals(value))
						{
							key.ekr.H = 2;
						}
						else
						{
							throw new YKM(271, "Unsupported 'crv' value.");
						}
					}
					else if ("x".Equals(name))
					{
						key.ekr.dso = YKd.R(value);
					}
					else if ("y".Equals(name))
					{
						key.ekr.dsp = YKd.R(value);
					}
					else if ("d".Equals(name))
					{
						key.ekr.dsn = YKd.R(value);
					}
				}

				if (key.S == KeyTypeRsa)
				{
					// For an RSA key every member value goes through YKd.R before its name is
					// checked. Only the eight names listed below are stored.
					byte[] bytes = YKd.R(value);
					if ("n".Equals(name))
					{
						key.ekp.Modulus = bytes;
					}
					else if ("e".Equals(name))
					{
						key.ekp.Exponent = bytes;
					}
					else if ("d".Equals(name))
					{
						key.ekp.D = bytes;
					}
					else if ("p".Equals(name))
					{
						key.ekp.P = bytes;
					}
					else if ("q".Equals(name))
					{
						key.ekp.Q = bytes;
					}
					else if ("dp".Equals(name))
					{
						key.ekp.DP = bytes;
					}
					else if ("dq".Equals(name))
					{
						key.ekp.DQ = bytes;
					}
					else if ("qi".Equals(name))
					{
						key.ekp.InverseQ = bytes;
					}
				}

				if (key.S == KeyTypeEdwards)
				{
					if ("crv".Equals(name))
					{
						// Ed25519, Ed448 and X25519 set H to 3, 4 and 5. X448 is set through G
						// with an OID string instead.
						if ("Ed25519".Equals(value))
						{
							key.l.H = 3;
						}
						else if ("Ed448".Equals(value))
						{
							key.l.H = 4;
						}
						else if ("X25519".Equals(value))
						{
							key.l.H = 5;
						}
						else if ("X448".Equals(value))
						{
							key.l.G("1.3.101.111");
						}
						else
						{
							throw new YKM(271, "Unsupported 'crv' value.");
						}
					}
					else if ("x".Equals(name))
					{
						key.l.E = YKd.R(value);
					}
					else if ("d".Equals(name))
					{
						key.l.X = YKd.R(value);
					}
				}

				// Every member, including kty and any members ignored above, is also recorded in
				// key.K. The entry name is built from TI() and the member name, for example "JWK_"
				// + TI() + "_n" for the RSA modulus.
				YKj.c(key.K, "JWK_" + parser.TI() + "_" + name, value);
			}

			// These checks run after the loop because JSON members can arrive in any order. RSA
			// needs n and e, and EC needs x and y. OKP keys are not checked here.
			if (key.S == KeyTypeRsa && (key.ekp.Modulus == null || key.ekp.Exponent == null))
			{
				throw new YKM(271, "RSA's 'n' and/or 'e' header is missing.");
			}

			if (key.S == KeyTypeEc && (key.ekr.dso == null || key.ekr.dsp == null))
			{
				throw new YKM(271, "ECDSA's 'x' and/or 'y' header is missing.");
			}
		}

		/// <summary>
		/// Loads a key from PEM text.
		/// </summary>
		public static void LoadPemKey(WOa key, string pem)
		{
			// Any text containing "PRIVATE KEY" goes through pJ, and all other text goes through
			// pR. Both produce a WOC, which lM then loads into key.
			WOC decoded = pem.Contains("PRIVATE KEY") ? pJ(pem) : pR(pem);
			lM(key, decoded);
		}

		/// <summary>
		/// Loads a PKCS#8 private key, optionally password protected.
		/// </summary>
		public static void LoadPkcs8(WOa key, byte[] data, bool decode, bool encrypted, string password)
		{
			try
			{
				// When decode is set, the bytes pass through O before any ASN.1 parsing.
				if (decode)
				{
					data = O(data);
				}

				if (encrypted)
				{
					// For encrypted input, data is replaced by the payload taken via Y(0).j(1).
					// The scheme OID in the first nested element decides which branch reads the
					// KDF and cipher parameters.
					WQM encryptedInfo = new WQM(data);
					data = encryptedInfo.Y(0).j(1);
					string schemeOid = encryptedInfo.Y(0).Y(0).Y();
					WQM parameters;
					string cipher = "";
					byte[] iv = null;
					byte[] salt;
					int iterations;
					string hash = "";

					// This branch, whose error message names PBES2, reads the KDF OID, salt,
					// iteration count and optional PRF from the nested parameters. It then reads
					// the cipher OID and the IV.
					if (schemeOid.Equals("1.2.840.113549.1.5.13"))
					{
						string kdfOid = encryptedInfo.Y(0).Y(0).Y(1).Y(0).Y();
						parameters = encryptedInfo.Y(0).Y(0).Y(1).Y(0).Y(1);
						salt = parameters.D();
						iterations = parameters.x();
						hash = "hmacsha1";
						// The key length and PRF fields are optional in PBKDF2 parameters, so the PRF
						// may sit at index 2 or 3; when it is absent HMAC-SHA1 stays as the default.
						string prfOid = null;
						for (int prfIndex = 2; prfIndex < 4 && prfOid == null; prfIndex++)
						{
							try
							{
								prfOid = parameters.Y(prfIndex).Y();
							}
							catch (Exception)
							{
							}
						}
						// Only the OID mapped here switches the hash to hmacsha256. The other
						// accepted OID keeps hmacsha1, and any other PRF aborts with its OID in
						// the message.
						if (prfOid != null && prfOid.Equals("1.2.840.113549.2.9"))
						{
							hash = "hmacsha256";
						}
						else if (prfOid != null && !prfOid.Equals("1.2.840.113549.2.7"))
						{
							throw new YKM(271,
								"Failed to decode PKCS8 private key: Unsupported PBKDF2 PRF. (OID: " + prfOid + ")");
						}

						WQM cipherInfo = encryptedInfo.Y(0).Y(0).Y(1).Y(1);
						cipher = cipherInfo.Y();
						iv = cipherInfo.D();

						// Both OIDs must match. The scheme test repeats the branch condition, so
						// in practice this rejects only an unknown KDF.
						if (!(kdfOid.Equals("1.2.840.113549.1.5.12") && schemeOid.Equals("1.2.840.113549.1.5.13")))
						{
							throw new YKM(271, "Failed to decode PKCS8 private key: Unsupported PBKDF or PBES2 algorithm.");
						}

						// Only the three cipher OIDs listed are accepted. Each is renamed to the
						// cipher string that M receives.
						if (cipher.Equals("1.2.840.113549.3.7"))
						{
							cipher = "DES-EDE3-CBC";
						}
						else if (cipher.Equals("2.16.840.1.101.3.4.1.2"))
						{
							cipher = "AES-128-CBC";
						}
						else if (cipher.Equals("2.16.840.1.101.3.4.1.42"))
						{
							cipher = "AES-256-CBC";
						}
						else
						{
							throw new YKM(271, "Failed to decode PKCS8 private key: Unsupported encryption algorithm. (OID: " + cipher + ")");
						}
					}
					else
					{
						// In the single-step schemes, salt and iteration count sit directly under
						// the scheme parameters and there is no IV, so iv stays null. Each
						// accepted scheme OID fixes both cipher and hash; for example the one
						// ending in .5.3 gives DES-CBC with MD5.
						parameters = encryptedInfo.Y(0).Y(0).Y(1);
						salt = parameters.D();
						iterations = parameters.x();

						if (schemeOid.Equals("1.2.840.113549.1.5.1"))
						{
							cipher = "DES-CBC";
							hash = "MD2";
						}
						else if (schemeOid.Equals("1.2.840.113549.1.5.4"))
						{
							cipher = "RC2-CBC";
							hash = "MD2";
						}
						else if (schemeOid.Equals("1.2.840.113549.1.5.3"))
						{
							cipher = "DES-CBC";
							hash = "MD5";
						}
						else if (schemeOid.Equals("1.2.840.113549.1.5.6"))
						{
							cipher = "RC2-CBC";
							hash = "MD5";
						}
						else if (schemeOid.Equals("1.2.840.113549.1.5.10"))
						{
							cipher = "DES-CBC";
							hash = "SHA1";
						}
						else if (schemeOid.Equals("1.2.840.113549.1.5.11"))
						{
							cipher = "RC2-CBC";
							hash = "SHA1";
						}
						else
						{
							throw new YKM(271, "Failed to decode PKCS8 private key: Unsupported pbesType oid: " + schemeOid + ".");
						}
					}

					// The decrypted bytes replace data, so the type detection below runs on the
					// same kind of bytes whether or not the input was encrypted.
					data = M(data, password, cipher, salt, false, hash, iterations, iv);
				}

				// pU maps the string from pO to a key type, and LoadPrivateKey then parses the
				// fields.
				int keyType = pU(pO(data));
				LoadPrivateKey(key, keyType, data);
			}
			catch (Exception ex)
			{
				throw new YKM(271, "Failed to decode PKCS8 private key: " + YKM.K(ex));
			}
		}

		/// <summary>
		/// Loads a key from "SSH2 ENCRYPTED PRIVATE" data.
		/// </summary>
		public static void LoadSsh2EncryptedKey(WOa key, byte[] data, string password)
		{
			// After passing through O, the data must begin with the fixed 32-bit value checked
			// here. The following 32-bit value is read and discarded.
			data = O(data);
			Wau reader = new Wau(data);

			if (reader.Xa() != 1064303083)
			{
				throw new YKM(271, "Cannot open certificate store: Invalid header in \"SSH2 ENCRYPTED PRIVATE\" data.");
			}

			reader.Xa();
			// The key type and cipher names are read as strings, and the remaining blob is
			// decrypted by S with the password. The key type is lowercased, so the prefix tests
			// below ignore case.
			string keyTypeName = reader.XD();
			string cipher = reader.XD();
			data = reader.XY();
			data = S(data, password, cipher, (byte[])null, true);
			keyTypeName = keyTypeName.ToLower();
			Wau keyReader = new Wau(data);

			// In each branch, any read failure is reported as code 280 with an incorrect-password
			// message.
			if (keyTypeName.StartsWith("if-modn{sign{rsa"))
			{
				try
				{
					key.S = KeyTypeRsa;
					// After one skipped 32-bit value, the RSA fields arrive in a fixed order:
					// exponent, D, modulus, InverseQ, Q, P. Reordering these reads would swap key
					// components.
					keyReader.Xa();
					key.ekp.Exponent = keyReader.Xc();
					key.ekp.D = keyReader.Xc();
					key.ekp.Modulus = keyReader.Xc();
					key.ekp.InverseQ = keyReader.Xc();
					key.ekp.Q = keyReader.Xc();
					key.ekp.P = keyReader.Xc();
				}
				catch (Exception)
				{
					throw new YKM(280, "Error decoding key: Password was incorrect.");
				}
			}
			else if (keyTypeName.StartsWith("dl-modp{sign{dsa"))
			{
				try
				{
					key.S = KeyTypeDsa;
					// Two 32-bit values are skipped. G is read before Q here, unlike the DSA
					// public blob.
					keyReader.Xa();
					keyReader.Xa();
					key.ekq.P = keyReader.Xc();
					key.ekq.G = keyReader.Xc();
					key.ekq.Q = keyReader.Xc();
					key.ekq.Y = keyReader.Xc();
					key.ekq.X = keyReader.Xc();
				}
				catch (Exception)
				{
					throw new YKM(280, "Error decoding key: Password was incorrect.");
				}
			}
			else if (keyTypeName.StartsWith("ec-modp"))
			{
				try
				{
					key.S = KeyTypeEc;
					keyReader.Xa();
					keyReader.Xa();
					// The curve name is mapped to H first, and only after that is key.ekr.q()
					// passed to WSa.L with the private scalar.
					key.ekr.H = WOt.F(keyReader.XD());
					key.ekr.dsn = WSa.L(keyReader.Xc(), key.ekr.q());
				}
				catch (Exception)
				{
					throw new YKM(280, "Error decoding key: Password was incorrect.");
				}
			}
			else
			{
				throw new YKM(280, "Unsupported key type.");
			}
		}

		/// <summary>
		/// Loads a key from a single line of an SSH public key file.
		/// </summary>
		public static void LoadSshPublicKeyLine(WOa key, string line)
		{
			// Each accepted prefix includes a trailing space, so a line holding only the algorithm
			// name is rejected here.
			line = line.Trim();

			if (!line.StartsWith("ssh-rsa ") && !line.StartsWith("ssh-dsa ") && !line.StartsWith("ssh-dss ") && !line.StartsWith("ssh-ed25519 ") && !line.StartsWith("ssh-ed448 ") && !line.StartsWith("ecdsa-sha2-nistp256 ") && !line.StartsWith("ecdsa-sha2-nistp384 ") && !line.StartsWith("ecdsa-sha2-nistp521 "))
			{
				throw new YKM(271, "Cannot open certificate store: Unrecognized SSH public key algorithm.");
			}

			// For "ssh-rsa AAAA note", the first space is at 7, so start is 8, and the next space
			// is at 12. "note" is stored as Comment, and positions 8 and 12 bound the middle
			// field. With no second space, end is -1 and the field runs to the end of the line.
			int end = line.IndexOf(' ');
			int start = end + 1;
			end = line.IndexOf(' ', start);

			if (end > 0 && YKd.a(line, end + 1, line.Length).Trim().Length > 0)
			{
				YKj.c(key.K, "Comment", YKd.a(line, end + 1, line.Length).Trim());
			}

			line = YKd.a(line, start, end > 0 ? end : line.Length);
			LoadSshPublicKeyBlob(key, YKd.HR(line));
		}

		/// <summary>
		/// Loads a key from an SSH public key blob.
		/// </summary>
		public static void LoadSshPublicKeyBlob(WOa key, byte[] blob)
		{
			// The blob passes through O before the algorithm name is read. If that first read
			// fails, the YKM becomes a 271 error that keeps the inner exception.
			blob = O(blob);
			Wau reader = new Wau(blob);
			string algorithm = "";

			try
			{
				algorithm = reader.XD();
			}
			catch (YKM ex)
			{
				throw new YKM(ex, 271, "Cannot open certificate store: Unknown key structure. Please verify that the PEM data is correctly encoded.");
			}

			// RSA blobs hold the exponent before the modulus. DSA blobs hold P, Q, G, Y. EC blobs
			// hold a curve name, mapped by WOt.F, and a point passed to ekr.W.
			if (YKd.nk(algorithm, "ssh-rsa"))
			{
				try
				{
					key.S = KeyTypeRsa;
					key.ekp.Exponent = reader.XY();
					key.ekp.Modulus = reader.XY();
				}
				catch (Exception)
				{
					throw new YKM(280, "Error decoding key: Password was incorrect.");
				}
			}
			else if (YKd.nk(algorithm, "ssh-dss"))
			{
				try
				{
					key.S = KeyTypeDsa;
					key.ekq.P = reader.XY();
					key.ekq.Q = reader.XY();
					key.ekq.G = reader.XY();
					key.ekq.Y = reader.XY();
				}
				catch (Exception)
				{
					throw new YKM(280, "Error decoding key: Password was incorrect.");
				}
			}
			else if (algorithm.StartsWith("ecdsa-sha2-"))
			{
				try
				{
					key.S = KeyTypeEc;
					key.ekr.H = WOt.F(reader.XD());
					key.ekr.W(reader.XY());
				}
				catch (Exception)
				{
					throw new YKM(280, "Error decoding key: Password was incorrect.");
				}
			}
			else if (YKd.nk(algorithm, "ssh-ed25519"))
			{
				// Only public material is set: X is cleared and H is 3. This branch has no try
				// block, so read errors propagate unchanged to the outer caller.
				key.S = KeyTypeEdwards;
				key.l.H = 3;
				key.l.E = reader.XY();
				key.l.X = null;
			}
			else
			{
				throw new YKM(271, "Cannot open certificate store: Unrecognized SSH public key algorithm.");
			}
		}

		/// <summary>
		/// Loads a key from the OpenSSH private key format.
		/// </summary>
		public static void LoadOpenSshPrivateKey(WOa key, byte[] data, string password)
		{
			try
			{
				// cipherKey starts at 32 bytes and iv at 16. Only the aes128 and aes192 prefixes
				// shrink the key to 16 or 24 bytes.
				byte[] salt = new byte[0];
				byte[] cipherKey = new byte[32];
				byte[] iv = new byte[16];
				int rounds = 0;
				Wau reader = new Wau(data);

				string magic = reader.K();
				if (!YKd.nk(magic, "openssh-key-v1"))
				{
					throw new YKM("Error decoding MAGIC.");
				}

				string cipherName = reader.XD().ToLower();
				if (cipherName.StartsWith("aes128", StringComparison.Ordinal))
				{
					cipherKey = new byte[16];
				}
				else if (cipherName.StartsWith("aes192", StringComparison.Ordinal))
				{
					cipherKey = new byte[24];
				}
				// With the "none" KDF, one string is read and discarded. Otherwise a 32-bit value,
				// the salt and the round count are read.
				string kdfName = reader.XD();
				if (YKd.nk(kdfName, "none"))
				{
					reader.XD();
				}
				else
				{
					reader.Xa();
					salt = reader.XY();
					rounds = reader.Xa();
				}

				// Two 32-bit values are skipped. Yul.Q then receives the password, KDF name, salt,
				// rounds and the cipherKey and iv buffers that the decryptor uses later.
				reader.Xa();
				reader.Xa();
				Yul.Q(password, kdfName, salt, rounds, cipherKey, iv);

				// The public key copy is stepped over field by field according to its type,
				// because the private fields that follow are read from the same reader.
				string publicKeyType = reader.XD();
				if (YKd.nk(publicKeyType, "ssh-rsa"))
				{
					reader.XY();
					reader.XY();
				}
				else if (YKd.nk(publicKeyType, "ssh-dss"))
				{
					reader.XY();
					reader.XY();
					reader.XY();
					reader.XY();
				}
				else if (publicKeyType.StartsWith("ecdsa-sha2-"))
				{
					reader.XD();
					reader.XY();
				}
				else if (YKd.nk(publicKeyType, "ssh-ed25519") || YKd.nk(publicKeyType, "ssh-ed448"))
				{
					reader.XY();
				}

				int privateLength = reader.Xa();

				// Only bcrypt-protected keys are decrypted. The cipher name must start with "aes"
				// and contain "-cbc" or "-ctr" after its first character; otherwise it throws.
				if (YKd.nk(kdfName, "bcrypt"))
				{
					SymmetricAlgorithm cipher = null;
					if (!cipherName.StartsWith("aes"))
					{
						throw new YKM("Unsupported cipher name: " + cipherName);
					}

					try
					{
						cipher = WSv.a("aes");
					}
					catch (Exception ex)
					{
						throw new YKM(271, YKM.K(ex));
					}

					if (cipherName.IndexOf("-cbc") > 0)
					{
						WSv.D(cipher, CipherMode.CBC);
					}
					else if (cipherName.IndexOf("-ctr") > 0)
					{
						WSv.D(cipher, CounterMode);
					}
					else
					{
						throw new YKM("Unsupported cipher name: " + cipherName);
					}

					// No padding is removed, so all privateLength bytes come back and are parsed
					// directly.
					WSv.F(cipher, PaddingMode.None);
					ICryptoTransform decryptor = cipher.CreateDecryptor(cipherKey, iv);
					// TU takes privateLength bytes from the reader. The plaintext is then handed
					// back to the same reader through N and M, so the reads below operate on
					// decrypted data.
					byte[] decrypted = decryptor.TransformFinalBlock(reader.TU(privateLength), 0, privateLength);
					reader.N();
					reader.M(decrypted, 0, decrypted.Length);
				}

				// Two 32-bit values precede the key type and are read without being compared.
				reader.Xa();
				reader.Xa();
				string privateKeyType = reader.XD();

				if (YKd.nk(privateKeyType, "ssh-rsa"))
				{
					// The OpenSSH RSA order is modulus, exponent, D, InverseQ, P, Q, which differs
					// from the SSH2 encrypted layout.
					key.S = KeyTypeRsa;
					key.ekp.Modulus = reader.XY();
					key.ekp.Exponent = reader.XY();
					key.ekp.D = reader.XY();
					key.ekp.InverseQ = reader.XY();
					key.ekp.P = reader.XY();
					key.ekp.Q = reader.XY();
				}
				else if (YKd.nk(privateKeyType, "ssh-dss"))
				{
					key.S = KeyTypeDsa;
					key.ekq.P = reader.XY();
					key.ekq.Q = reader.XY();
					key.ekq.G = reader.XY();
					key.ekq.Y = reader.XY();
					key.ekq.X = reader.XY();
				}
				else if (privateKeyType.StartsWith("ecdsa-sha2-"))
				{
					key.S = KeyTypeEc;
					key.ekr.H = WOt.F(reader.XD());
					key.ekr.W(reader.XY());
					key.ekr.dsn = WSa.L(reader.XY(), key.ekr.q());
				}
				else if (YKd.nk(privateKeyType, "ssh-ed25519"))
				{
					byte[] publicKey = reader.XY();
					byte[] privateKey = reader.XY();
					string comment = reader.XD();
					// Only the first half of the stored private key is kept as the seed: a 64-byte
					// value gives a 32-byte seed. Ed448 halves the same way, for example 114 bytes
					// to 57.
					byte[] seed = new byte[privateKey.Length / 2];
					YXW.M(privateKey, 0, seed, 0, seed.Length);
					key.S = KeyTypeEdwards;
					key.l.H = 3;
					key.l.X = seed;
					key.l.E = publicKey;
					YKj.c(key.K, "comment", comment);
				}
				else if (YKd.nk(privateKeyType, "ssh-ed448"))
				{
					byte[] publicKey = reader.XY();
					byte[] privateKey = reader.XY();
					string comment = reader.XD();
					byte[] seed = new byte[privateKey.Length / 2];
					YXW.M(privateKey, 0, seed, 0, seed.Length);
					key.S = KeyTypeEdwards;
					key.l.H = 4;
					key.l.X = seed;
					key.l.E = publicKey;
					YKj.c(key.K, "comment", comment);
				}
			}
			catch (YKM)
			{
				throw;
			}
			catch (CryptographicException ex)
			{
				throw new YKM(271, "Failed to decode OpenSSH private key: " + YKM.K(ex));
			}
			catch (Exception ex)
			{
				throw new YKM(271, "Failed to decode OpenSSH private key: " + YKM.K(ex));
			}
		}

		/// <summary>
		/// Loads a public key from PEM text.
		/// </summary>
		public static void LoadPemPublicKey(WOa key, string pem)
		{
			byte[] data = null;
			bool pkcs8 = false;

			// Labels are tested from specific to generic. "PUBLIC KEY" also occurs inside the RSA,
			// DSA and EC labels, so the generic branch must come last.
			if (pem.Contains("RSA PUBLIC"))
			{
				data = YKd.a(YKd.HR(pem), "RSA PUBLIC KEY");
				key.S = KeyTypeRsa;
			}
			else if (pem.Contains("DSA PUBLIC"))
			{
				data = YKd.a(YKd.HR(pem), "DSA PUBLIC KEY");
				key.S = KeyTypeDsa;
			}
			else if (pem.Contains("EC PUBLIC"))
			{
				data = YKd.a(YKd.HR(pem), "EC PUBLIC KEY");
				key.S = KeyTypeEc;
			}
			else if (pem.Contains("PUBLIC KEY"))
			{
				pkcs8 = true;
				data = YKd.a(YKd.HR(pem), "PUBLIC KEY");
				// For the generic label, the algorithm comes from the OID returned by pQ. The
				// Edwards test accepts two literal OIDs plus WSa.s and WSa.t.
				string oid = pQ(data);
				if (oid.Equals("1.2.840.113549.1.1.1"))
				{
					key.S = KeyTypeRsa;
				}
				else if (oid.Equals("1.2.840.10040.4.1"))
				{
					key.S = KeyTypeDsa;
				}
				else if (oid.Equals("1.2.840.10045.2.1"))
				{
					key.S = KeyTypeEc;
				}
				else if (oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113") || oid.Equals(WSa.s) || oid.Equals(WSa.t))
				{
					key.S = KeyTypeEdwards;
				}
				else
				{
					throw new YKM(271, "Unknown algorithm OID: " + oid);
				}
			}
			else
			{
				throw new YKM(271, "Unknown key format.");
			}

			string error = "";
			// Any decode error is collected into error and rethrown after the try as a 280 error,
			// rather than as the inner exception.
			try
			{
				WQM sequence = new WQM(data);
				sequence.HL();

				if (key.S == KeyTypeRsa)
				{
					if (pkcs8)
					{
						if (!"1.2.840.113549.1.1.1".Equals(pQ(data)))
						{
							throw new Exception("Invalid PKCS8 RSA key data.");
						}

						// For PKCS#8 RSA, the inner key is re-parsed from the bytes of element 1,
						// and the modulus and exponent are read from it.
						sequence = new WQM(sequence.Ym(1).v());
						sequence.HL();
					}

					key.ekp.Modulus = sequence.Ym(0).D();
					key.ekp.Exponent = sequence.Ym(1).D();
				}
				else if (key.S == KeyTypeDsa)
				{
					if (pkcs8)
					{
						if (!"1.2.840.10040.4.1".Equals(pQ(data)))
						{
							throw new Exception("Invalid PKCS8 DSA key data");
						}

						// P, Q and G come from the parameters under element 0. Y comes from
						// re-parsing element 1.
						key.ekq.P = sequence.Ym(0).Ym(1).Ym(0).D();
						key.ekq.Q = sequence.Ym(0).Ym(1).Ym(1).D();
						key.ekq.G = sequence.Ym(0).Ym(1).Ym(2).D();
						sequence = new WQM(sequence.Ym(1).v());
						sequence.HL();
						key.ekq.Y = sequence.D();
					}
					else
					{
						key.ekq.P = sequence.Ym(0).D();
						key.ekq.Q = sequence.Ym(1).D();
						key.ekq.G = sequence.Ym(2).D();
						key.ekq.Y = sequence.Ym(3).D();
					}
				}
				else if (key.S == KeyTypeEc)
				{
					// The OID check runs for EC even when the label was "EC PUBLIC KEY" and pkcs8
					// is false.
					if (!"1.2.840.10045.2.1".Equals(pQ(data)))
					{
						throw new Exception("Invalid PKCS8 ECC key data");
					}

					// When the tag from j() is 48, the parameters go to pz and the result is
					// mapped by WOt.M. Otherwise they are read as a curve OID through G.
					if (sequence.Ym(0).Ym(1).j() == 48)
					{
						WtR curve = pz(sequence.Ym(0).Ym(1).D());
						key.ekr.H = WOt.M(curve);
					}
					else
					{
						key.ekr.G(sequence.Ym(0).Ym(1).Y());
					}

					key.ekr.W(sequence.Ym(1).v());
				}
				else if (key.S == KeyTypeEdwards)
				{
					// The curve OID comes from inside element 0, and the bytes of element 1 become
					// the public key.
					key.l.G(sequence.Ym(0).Ym(0).Y());
					key.l.E = sequence.Ym(1).v();
				}
				else
				{
					throw new YKM(280, "Unknown key type.");
				}
			}
			catch (Exception ex)
			{
				error = YKM.K(ex);
			}

			if (!YKd.Ht(error))
			{
				throw new YKM(280, "Error decoding key: " + error);
			}
		}

		/// <summary>
		/// Loads a private key from PEM text.
		/// </summary>
		public static void LoadPemPrivateKey(WOa key, string pem)
		{
			byte[] data = null;
			bool pkcs8 = false;

			// Same label ordering as the public loader: the generic "PRIVATE KEY" test must follow
			// the RSA, DSA and EC ones.
			if (pem.Contains("RSA PRIVATE"))
			{
				data = YKd.a(YKd.HR(pem), "RSA PRIVATE KEY");
				key.S = KeyTypeRsa;
			}
			else if (pem.Contains("DSA PRIVATE"))
			{
				data = YKd.a(YKd.HR(pem), "DSA PRIVATE KEY");
				key.S = KeyTypeDsa;
			}
			else if (pem.Contains("EC PRIVATE"))
			{
				data = YKd.a(YKd.HR(pem), "EC PRIVATE KEY");
				key.S = KeyTypeEc;
			}
			else if (pem.Contains("PRIVATE KEY"))
			{
				pkcs8 = true;
				data = YKd.a(YKd.HR(pem), "PRIVATE KEY");
				string oid = pO(data);
				if (oid.Equals("1.2.840.113549.1.1.1"))
				{
					key.S = KeyTypeRsa;
				}
				else if (oid.Equals("1.2.840.10040.4.1"))
				{
					key.S = KeyTypeDsa;
				}
				else if (oid.Equals("1.2.840.10045.2.1"))
				{
					key.S = KeyTypeEc;
				}
				else if (oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113") || oid.Equals(WSa.s) || oid.Equals(WSa.t))
				{
					key.S = KeyTypeEdwards;
				}
				else
				{
					throw new YKM(271, "Unknown algorithm OID: " + oid);
				}
			}
			else
			{
				throw new YKM(271, "Unknown key format.");
			}

			DecodePrivateKey(key, data, pkcs8);
		}

		/// <summary>
		/// Loads a private key of the given type from DER data.
		/// </summary>
		public static void LoadPrivateKey(WOa key, int keyType, byte[] data)
		{
			key.S = keyType;
			// PKCS#8 is inferred: a non-empty string from pO selects the PKCS#8 layout, and an
			// empty one selects the bare per-algorithm layout.
			DecodePrivateKey(key, data, pO(data) != "");
		}

		private static void DecodePrivateKey(WOa key, byte[] data, bool pkcs8)
		{
			string error = "";
			try
			{
				WQM sequence = new WQM(data);
				sequence.HL();

				if (key.S == KeyTypeRsa)
				{
					if (pkcs8)
					{
						if (!"1.2.840.113549.1.1.1".Equals(pO(data)))
						{
							throw new Exception("Invalid PKCS8 RSA key data");
						}

						sequence = new WQM(sequence.Ym(2).D());
						sequence.HL();
					}

					// Element 0 is skipped. Elements 1 to 8 hold the modulus through InverseQ in
					// this order, so their indexes must not shift.
					key.ekp.Modulus = sequence.Ym(1).D();
					key.ekp.Exponent = sequence.Ym(2).D();
					key.ekp.D = sequence.Ym(3).D();
					key.ekp.P = sequence.Ym(4).D();
					key.ekp.Q = sequence.Ym(5).D();
					key.ekp.DP = sequence.Ym(6).D();
					key.ekp.DQ = sequence.Ym(7).D();
					key.ekp.InverseQ = sequence.Ym(8).D();
				}
				else if (key.S == KeyTypeDsa)
				{
					if (pkcs8)
					{
						if (!"1.2.840.10040.4.1".Equals(pO(data)))
						{
							throw new Exception("Invalid PKCS8 DSA key data");
						}

						// For PKCS#8 DSA, P, Q and G come from the parameters under element 1. X
						// is re-parsed from element 2, and Y is not set.
						key.ekq.P = sequence.Ym(1).Ym(1).Ym(0).D();
						key.ekq.Q = sequence.Ym(1).Ym(1).Ym(1).D();
						key.ekq.G = sequence.Ym(1).Ym(1).Ym(2).D();
						sequence = new WQM(sequence.Ym(2).D());
						sequence.HL();
						key.ekq.X = sequence.D();
					}
					else
					{
						key.ekq.P = sequence.Ym(1).D();
						key.ekq.Q = sequence.Ym(2).D();
						key.ekq.G = sequence.Ym(3).D();
						key.ekq.Y = sequence.Ym(4).D();
						key.ekq.X = sequence.Ym(5).D();
					}
				}
				else if (key.S == KeyTypeEc)
				{
					if (pkcs8)
					{
						if (!"1.2.840.10045.2.1".Equals(pO(data)))
						{
							throw new Exception("Invalid PKCS8 ECC key data");
						}

						if (sequence.Ym(1).Ym(1).j() == 48)
						{
							WtR curve = pz(sequence.Ym(1).Ym(1).D());
							key.ekr.H = WOt.M(curve);
						}
						else
						{
							key.ekr.G(sequence.Ym(1).Ym(1).Y());
						}

						// b() on element 2 unwraps the PKCS#8 layer. The inner EC structure is
						// then read with the same indexes as a bare EC key.
						sequence = sequence.Ym(2).b();
						sequence.HL();
					}

					key.ekr.dsn = sequence.Ym(1).D();
					WQM parameters = null;
					WQM publicKey = null;

					// With four elements, parameters and public key are both present. With three,
					// the tag's low four bits decide which one: 0 means parameters, 1 means public
					// key. A tag of 161 passes the 32 test and has low bits 1, so it is read as
					// the public key.
					if (sequence.Hb() == 4)
					{
						parameters = sequence.Ym(2).Ym(0);
						publicKey = sequence.Ym(3).Ym(0);
					}
					else if (sequence.Hb() == 3)
					{
						if ((sequence.Ym(2).j() & 32) == 32 && (sequence.Ym(2).j() & 15) == 0)
						{
							parameters = sequence.Ym(2).Ym(0);
						}

						if ((sequence.Ym(2).j() & 32) == 32 && (sequence.Ym(2).j() & 15) == 1)
						{
							publicKey = sequence.Ym(2).Ym(0);
						}
					}

					if (parameters != null)
					{
						// When bit 16 of the tag is set, the parameters are passed to pz as in the
						// explicit-curve case. Otherwise they are read as a curve OID.
						if ((parameters.j() & 16) == 16)
						{
							WtR curve = pz(parameters.D());
							key.ekr.H = WOt.M(curve);
						}
						else
						{
							key.ekr.G(parameters.Y());
						}
					}

					if (publicKey != null)
					{
						key.ekr.W(publicKey.v());
					}
				}
				else if (key.S == KeyTypeEdwards)
				{
					// The curve OID comes from element 1. Element 2 is re-parsed, and Hs is
					// applied before its bytes become the private key.
					key.l.G(sequence.Ym(1).Ym(0).Y());
					WQM privateKey = new WQM(sequence.Ym(2).D());
					privateKey.Hs();
					key.l.X = privateKey.D();

					for (int index = 3; sequence.Hb() > index; index++)
					{
						// Optional elements from index 3 are scanned. An element whose tag lacks
						// bit 32 and has bits 128 and 1 is taken as the public key, and the last
						// match wins.
						if ((sequence.Ym(index).j() & 32) != 32 && (sequence.Ym(index).j() & 129) == 129)
						{
							key.l.E = sequence.Ym(index).D();
						}
					}

					// e() is called only after X and any public key have been set.
					key.l.e();
				}
				else
				{
					throw new YKM(280, "Unknown key type.");
				}
			}
			catch (Exception ex)
			{
				error = YKM.K(ex);
			}

			if (!YKd.Ht(error))
			{
				throw new YKM(280, "Error decoding key: " + error);
			}
		}
	}
}
