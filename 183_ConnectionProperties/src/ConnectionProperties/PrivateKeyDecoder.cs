/*
 * Turns a private key written as an S-expression into RSA, DSA, ECC or ElGamal parameters, and can
 * remove passphrase protection from it. The S-expression may be in length-prefixed form or in
 * quoted, space-separated form, and may follow a header block. LoadKeyFile or ParseKeyData resets
 * the decoder and hands the bytes to ParseSExpression. ParseSExpression sets keyType, fills the
 * matching parameter field through SetKeyParameter, and collects every token of a "protected"
 * list. UnprotectKey must be called after parsing: it decrypts using those collected tokens and
 * either parses the plaintext S-expression again or, for openpgp-native, reads the secret values
 * from the token list. The getters copy out the field that matches GetKeyType, and CopyFrom clones
 * the whole decoder state.
 */
using System;

namespace ConnectionProperties
{
	internal sealed class PrivateKeyDecoder : AuthenticationBase2
	{
		private System.Security.Cryptography.RSAParameters rsaParameters;

		private System.Security.Cryptography.DSAParameters dsaParameters;

		private ElGamalKey elGamalKey;

		private EcKey ecKey;

		/// <summary>
		/// Set by ParseSExpression from the algorithm name: 1 for "rsa", 2 for "dsa", 3 for "ecc",
		/// 4 for "elg"; 0 means no algorithm has been seen yet.
		/// </summary>
		private int keyType;

		/// <summary>
		/// Tokens that follow the word "protected", kept in file order. UnprotectKey reads them by
		/// position: mode, hash, salt, count, iv, ciphertext, or the openpgp-native layout.
		/// </summary>
		private System.Collections.Generic.List<byte[]> protectionParameters = new System.Collections.Generic.List<byte[]>();

		/// <summary>
		/// Parallel to extraValues by index; holds key parameters that SetKeyParameter does not
		/// recognise, so BuildKeySExpression can write them back in parse order.
		/// </summary>
		private StringList extraNames = new StringList();

		private StringList extraValues = new StringList();

		/// <summary>
		/// The curve name as written in the file, before it is lowercased for matching;
		/// BuildKeySExpression emits this text unchanged.
		/// </summary>
		private ByteBuffer2 curveName = new ByteBuffer2();

		private ByteBuffer2 eccFlags = new ByteBuffer2();

		/// <summary>
		/// Set only by LoadKeyFile and used only in error messages, so Reset leaves it alone.
		/// </summary>
		private ByteBuffer2 keyFileName = new ByteBuffer2();

		/// <summary>
		/// Value of a "protected-at" parameter; AddExtraParameter stores it here instead of in the
		/// extra lists.
		/// </summary>
		private ByteBuffer2 protectedAt = new ByteBuffer2();

		public PrivateKeyDecoder()
		{
			this.keyType = 0;
		}

		public int GetKeyType()
		{
			int result = this.keyType;
			return result;
		}

		/// <summary>
		/// Each getter reads its own field whatever keyType is, so call only the one that matches
		/// GetKeyType.
		/// </summary>
		public void GetRsaParameters(ref System.Security.Cryptography.RSAParameters parameters)
		{
			PrivateKeyDecoder.CopyRsaParameters(this.rsaParameters, ref parameters);
		}

		public void GetDsaParameters(ref System.Security.Cryptography.DSAParameters parameters)
		{
			PrivateKeyDecoder.CopyDsaParameters(this.dsaParameters, ref parameters);
		}

		public void GetEccParameters(ref EcKey parameters)
		{
			PrivateKeyDecoder.CopyEcParameters(this.ecKey, ref parameters);
		}

		public void GetElGamalParameters(ref ElGamalKey parameters)
		{
			PrivateKeyDecoder.CopyElGamalParameters(this.elGamalKey, ref parameters);
		}

		/// <summary>
		/// Key parameter fields and keyFileName are not touched here. Each key field is
		/// reinitialised only when ParseSExpression meets its algorithm name.
		/// </summary>
		public void Reset()
		{
			this.protectionParameters.Clear();
			this.extraNames.Clear();
			this.protectedAt.g();
			this.extraValues.Clear();
			this.curveName.g();
			this.eccFlags.g();
			this.keyType = 0;
		}

		/// <summary>
		/// Records the name for later error messages, lets CryptoHelper.x fill a buffer, and parses
		/// that buffer's bytes up to its reported length.
		/// </summary>
		public void LoadKeyFile(string text)
		{
			ByteBuffer2 obj = new ByteBuffer2();
			this.keyFileName.O(text);
			CryptoHelper.x(text, obj);
			this.ParseKeyData(obj.O(), (int)obj.E());
		}

		public void ParseKeyData(byte[] line, int len)
		{
			this.Reset();
			int pos = 0;
			// Skips leading spaces (32). A '(' (40) means the S-expression starts here; anything
			// else is treated as header lines that come before it.
			while (line[pos] == 32)
			{
				pos++;
			}
			if (line[pos] != 40)
			{
				ByteBuffer2 header = new ByteBuffer2();
				while (pos < len)
				{
					byte current = line[pos];
					// Header bytes are collected one by one, and a newline starts a new name. At a
					// ':' not preceded by a backslash (92), the collected name is tested against
					// "key"; on a match the S-expression starts right after the colon. A colon
					// that does not match is dropped, and scanning goes on.
					if (current == 58 && pos > 0 && line[pos - 1] != 92)
					{
						if (header.H("key"))
						{
							pos++;
							break;
						}
					}
					else if (current == 10)
					{
						header.g();
					}
					else
					{
						header.Q(current);
					}
					pos++;
				}
			}
			// The remaining length is passed as the count, so ParseSExpression never reads past
			// len.
			this.ParseSExpression(line, pos, len - pos);
		}

		public void UnprotectKey(string password)
		{
			ByteBuffer2 obj = new ByteBuffer2();
			// Zero tokens means no "protected" list was parsed. The key is taken as plain, and the
			// call fails only when CryptoHelper.Rs rejects the password.
			int count = this.protectionParameters.Count;
			if (count == 0)
			{
				if (!CryptoHelper.Rs(password))
				{
					throw new PgpException(148, "The key is not protected with passphrase.");
				}
				return;
			}
			// Every supported layout has at least six tokens: mode, hash name, salt, iteration
			// count, iv and ciphertext.
			if (count < 6)
			{
				obj.O("Unsupported key protection parameters. Parameter count: ");
				obj.a(count);
				obj.j(". Encryption mode: ");
				obj.D(this.protectionParameters[0]);
				obj.j(". Private key file: ");
				obj.j(this.keyFileName.a());
				throw new PgpException(148, obj.a());
			}
			string mode = StringUtil.nR(this.protectionParameters[0]);
			string hashName = StringUtil.nR(this.protectionParameters[1]);
			// openpgp-native has its own token layout and is dispatched before the hash name is
			// checked, because its token 1 is not a hash name.
			if (mode.Equals("openpgp-native"))
			{
				this.UnprotectNativeKey(password);
				return;
			}
			int hashAlgorithm;
			// "sha1" is the only hash name accepted, and it maps to hash id 2 for the S2K setup
			// below.
			if (hashName.Equals("sha1"))
			{
				hashAlgorithm = 2;
			}
			else
			{
				obj.O("Unsupported key protection hash algorithm: ");
				obj.j(hashName);
				obj.j(". Encryption mode: ");
				obj.j(mode);
				obj.j(". Private key file: ");
				obj.j(this.keyFileName.a());
				throw new PgpException(148, obj.a());
			}
			BufferWriter salt = new BufferWriter();
			BufferWriter iv = new BufferWriter();
			BufferWriter encrypted = new BufferWriter();
			// Salt, iv and ciphertext may be written as '#'-framed text; DecodeValueInto converts
			// them to raw bytes, and the iteration count is parsed as decimal text.
			byte[] array = this.protectionParameters[2];
			this.DecodeValueInto(array, array.Length, salt);
			int iterationCount = int.Parse(StringUtil.nR(this.protectionParameters[3]));
			array = this.protectionParameters[4];
			this.DecodeValueInto(array, array.Length, iv);
			array = this.protectionParameters[5];
			this.DecodeValueInto(array, array.Length, encrypted);
			BufferWriter key = new BufferWriter();
			S2kSpecifier s2k = new S2kSpecifier();
			// The S2K specifier gets mode value 3, the hash id, the iteration count and the salt.
			// The size later passed to w (128 or 256) follows the AES size in the mode name.
			s2k.b(3, hashAlgorithm, iterationCount, salt.GetBytes(), (int)salt.Length());
			ByteBuffer2 decrypted = new ByteBuffer2();
			try
			{
				if (mode.Equals("openpgp-s2k3-ocb-aes"))
				{
					s2k.w(key, password, 128);
					this.DecryptOcb(key, iv, encrypted, decrypted);
				}
				else if (mode.Equals("openpgp-s2k3-sha1-aes-cbc"))
				{
					s2k.w(key, password, 128);
					// The algorithm ids given to DecryptCbc are 7 for the 128-bit mode and 9 for
					// the 256-bit mode.
					this.DecryptCbc(7, key, iv, encrypted, decrypted);
				}
				else if (mode.Equals("openpgp-s2k3-sha1-aes256-cbc"))
				{
					s2k.w(key, password, 256);
					this.DecryptCbc(9, key, iv, encrypted, decrypted);
				}
				else
				{
					throw new PgpException(148, "Unsupported key protection mode.");
				}
			}
			catch (Exception ex)
			{
				obj.O("Cannot decrypt private key");
				if (this.keyFileName.E() > 0)
				{
					obj.j(" file ");
					obj.j(this.keyFileName.a());
				}
				obj.j(": ");
				obj.j(PgpException.c(ex));
				throw new PgpException(148, obj.a());
			}
			// A correct passphrase must give a plaintext of at least 12 bytes that starts with
			// three '(' bytes. Anything else is reported as error 122 and is not parsed.
			if (decrypted.E() < 12 || decrypted.DT(0) != 40 || decrypted.DT(1) != 40 || decrypted.DT(2) != 40)
			{
				throw new PgpException(122, CryptoHelper.RA(122));
			}
			// Parsing the plaintext adds the secret parameters to the public ones already set.
			// ParseSExpression does not call Reset, so values parsed earlier are kept.
			this.ParseSExpression(decrypted.O(), 0, (int)decrypted.E());
		}

		/// <summary>
		/// A state machine that reads one top-level list. depth counts open parentheses, and level
		/// is the depth of the list the current token belongs to. The first token of a list is its
		/// name, and later tokens are values. Only level-3 pairs become key parameters, such as (n
		/// ...) inside (rsa ...) inside (private-key ...). Parsing stops when depth returns to 0.
		/// </summary>
		private void ParseSExpression(byte[] line, int offset, int count)
		{
			int pos = offset;
			while (line[pos] == 32)
			{
				pos++;
			}
			if (line[pos] != 40)
			{
				throw new PgpException(148, "Cannot decode private key.");
			}
			// stateProtected is sticky. Once "protected" is seen, every token goes to
			// protectionParameters until the level-3 list that opened it closes, even across
			// nested parentheses.
			const int stateNone = 0;
			const int stateName = 1;
			const int stateValue = 2;
			const int stateProtected = 3;
			byte current = 0;
			BufferWriter token = new BufferWriter();
			ByteBuffer2 message = new ByteBuffer2();
			ByteBuffer2 name = new ByteBuffer2();
			int depth = 0;
			int level = 0;
			int state = stateNone;
			while (pos < offset + count)
			{
				byte previous = current;
				current = line[pos];
				pos++;
				// Quoted strings may contain backslash escapes, which AppendEscaped resolves. The
				// closing quote ends the string, but the token is finished only by a later
				// delimiter.
				if (current == 34)
				{
					bool escaped = false;
					while (pos < offset + count)
					{
						current = line[pos];
						pos++;
						if (current == 34)
						{
							break;
						}
						if (escaped)
						{
							this.AppendEscaped(current, token);
							escaped = false;
						}
						else if (current == 92)
						{
							escaped = true;
						}
						else
						{
							token.AppendByte(current);
						}
					}
				}
				else if (current == 58)
				{
					// In length-prefixed form, the digits collected so far give the byte count,
					// and exactly that many raw bytes are taken even if they include delimiters.
					// For example, "3:a)b" reads the value "a)b". A count that is negative or runs
					// past the end is rejected.
					int length = token.ToInt();
					if (length < 0 || length > offset + count - pos)
					{
						throw new PgpException(148, "Cannot decode private key.");
					}
					token.AppendByteSegment(line, pos, length);
					pos += length;
					if (state == stateNone)
					{
						state = stateName;
					}
				}
				else if (current == 40)
				{
					// Opening a list returns to stateNone, so the next token is read as that
					// list's name. The exception is inside a protected block, where the state must
					// survive.
					depth++;
					level = depth;
					if (state != stateProtected)
					{
						state = stateNone;
					}
					continue;
				}
				else if (current == 41)
				{
					// level takes the depth before the decrement, so a token ended by ')' is
					// credited to the list being closed.
					level = depth;
					depth--;
				}
				else if (current == 32)
				{
					// A space right after a newline is treated as indentation and does not end a
					// token, unless a '(' follows it.
					if (previous == 10 && pos < offset + count && line[pos] != 40)
					{
						continue;
					}
					// A space or a length-prefixed token ends the first token of a list and marks
					// it as the name.
					if (state == stateNone)
					{
						state = stateName;
					}
				}
				else
				{
					// CR and LF are dropped from unquoted tokens, so an unquoted value can be
					// wrapped across lines.
					if (current != 13 && current != 10)
					{
						token.AppendByte(current);
					}
					continue;
				}
				if (token.Length() > 0)
				{
					if (state == stateName)
					{
						token.ToLowerInPlace();
						// The outer list must be named private-key or protected-private-key; any
						// other format is rejected with its name in the message.
						if (level == 1)
						{
							if (!token.EqualsText("private-key") && !token.EqualsText("protected-private-key"))
							{
								message.O("Private key format ");
								message.j(token.GetText());
								message.j("is not supported.");
								throw new PgpException(148, message.a());
							}
						}
						else if (level == 2)
						{
							// At level 2 the name chooses the key type and replaces that type's
							// field with a fresh value. Values left over from an earlier parse of
							// another type are not cleared.
							if (token.EqualsText("rsa"))
							{
								this.keyType = 1;
								this.rsaParameters = default(System.Security.Cryptography.RSAParameters);
							}
							else if (token.EqualsText("dsa"))
							{
								this.keyType = 2;
								this.dsaParameters = default(System.Security.Cryptography.DSAParameters);
							}
							else if (token.EqualsText("ecc"))
							{
								this.keyType = 3;
								this.ecKey = new EcKey();
							}
							else if (token.EqualsText("elg"))
							{
								// ElGamal is refused when FIPS-compliant mode is on, before
								// keyType changes.
								if (ConfigurableBase.UseFipsCompliant)
								{
									throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
								}
								this.keyType = 4;
								this.elGamalKey = new ElGamalKey();
							}
						}
						else if (level == 3)
						{
							// The "protected" name itself is not stored; only the tokens after it
							// go into protectionParameters.
							if (token.EqualsText("protected"))
							{
								state = stateProtected;
							}
						}
						// The name is kept so the next value token at level 3 can be paired with
						// it in SetKeyParameter.
						name.g(token.GetBytes(), (int)token.Length());
						if (state == stateName)
						{
							state = stateValue;
						}
					}
					else if (state == stateValue)
					{
						if (level == 3)
						{
							this.SetKeyParameter(name, token, message);
						}
					}
					else if (state == stateProtected)
					{
						if (current == 41 && level == 3)
						{
							state = stateNone;
						}
						this.protectionParameters.Add(token.GetBytes());
					}
					token.Reset();
				}
				if (state == stateProtected && current == 41 && level == 3)
				{
					state = stateNone;
				}
				if (depth == 0)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Stores one level-3 name/value pair into the field for the current keyType, converting
		/// '#'-framed values through DecodeValue. RSA fills only Modulus, Exponent, D, P, Q and
		/// InverseQ (from "u"). Unrecognised names go to AddExtraParameter. When keyType is 0, the
		/// pair is ignored.
		/// </summary>
		private void SetKeyParameter(ByteBuffer2 name, BufferWriter value, ByteBuffer2 message)
		{
			if (this.keyType == 1)
			{
				if (name.R("n"))
				{
					this.rsaParameters.Modulus = this.DecodeValue(value.GetBytes(), (int)value.Length());
					return;
				}
				if (name.R("e"))
				{
					this.rsaParameters.Exponent = this.DecodeValue(value.GetBytes(), (int)value.Length());
					return;
				}
				if (name.R("d"))
				{
					this.rsaParameters.D = this.DecodeValue(value.GetBytes(), (int)value.Length());
					return;
				}
				if (name.R("p"))
				{
					this.rsaParameters.P = this.DecodeValue(value.GetBytes(), (int)value.Length());
					return;
				}
				if (name.R("q"))
				{
					this.rsaParameters.Q = this.DecodeValue(value.GetBytes(), (int)value.Length());
					return;
				}
				if (name.R("u"))
				{
					this.rsaParameters.InverseQ = this.DecodeValue(value.GetBytes(), (int)value.Length());
					return;
				}
				this.AddExtraParameter(name, value.GetText());
				return;
			}
			else if (this.keyType == 2)
			{
				if (name.R("p"))
				{
					this.dsaParameters.P = this.DecodeValue(value.GetBytes(), (int)value.Length());
					return;
				}
				if (name.R("q"))
				{
					this.dsaParameters.Q = this.DecodeValue(value.GetBytes(), (int)value.Length());
					return;
				}
				if (name.R("g"))
				{
					this.dsaParameters.G = this.DecodeValue(value.GetBytes(), (int)value.Length());
					return;
				}
				if (name.R("y"))
				{
					this.dsaParameters.Y = this.DecodeValue(value.GetBytes(), (int)value.Length());
					return;
				}
				if (name.R("x"))
				{
					this.dsaParameters.X = this.DecodeValue(value.GetBytes(), (int)value.Length());
					return;
				}
				this.AddExtraParameter(name, value.GetText());
				return;
			}
			else
			{
				if (this.keyType != 3)
				{
					if (this.keyType != 4)
					{
						return;
					}
					if (name.R("p"))
					{
						this.elGamalKey.M = this.DecodeValue(value.GetBytes(), (int)value.Length());
						return;
					}
					if (name.R("g"))
					{
						this.elGamalKey.B = this.DecodeValue(value.GetBytes(), (int)value.Length());
						return;
					}
					if (name.R("x"))
					{
						this.elGamalKey.D = this.DecodeValue(value.GetBytes(), (int)value.Length());
						return;
					}
					if (name.R("y"))
					{
						this.elGamalKey.H = this.DecodeValue(value.GetBytes(), (int)value.Length());
						return;
					}
					this.AddExtraParameter(name, value.GetText());
					return;
				}
				else
				{
					// For ECC the curve must come before "d" in the file, because the choice of
					// private-key field depends on CurveId.
					if (name.R("curve"))
					{
						// The original text is kept for messages and re-serialisation; only the
						// copy used for matching is lowercased.
						this.curveName.O(value.GetText());
						value.ToLowerInPlace();
						if (value.EqualsText("nist p-256"))
						{
							this.ecKey.CurveId = 0;
							return;
						}
						if (value.EqualsText("nist p-384"))
						{
							this.ecKey.CurveId = 1;
							return;
						}
						if (value.EqualsText("nist p-521"))
						{
							this.ecKey.CurveId = 2;
							return;
						}
						if (value.EqualsText("ed448"))
						{
							this.ecKey.CurveId = 4;
							return;
						}
						if (value.EqualsText("ed25519"))
						{
							this.ecKey.CurveId = 3;
							return;
						}
						if (value.EqualsText("curve25519"))
						{
							this.ecKey.CurveId = 5;
							return;
						}
						if (value.EqualsText("curve448"))
						{
							this.ecKey.CurveId = 6;
							return;
						}
						if (value.EqualsText("secp256k1"))
						{
							this.ecKey.CurveId = 10;
							return;
						}
						if (value.EqualsText("secp224k1"))
						{
							this.ecKey.CurveId = 9;
							return;
						}
						if (value.EqualsText("secp192k1"))
						{
							this.ecKey.CurveId = 8;
							return;
						}
						if (value.EqualsText("secp160k1"))
						{
							this.ecKey.CurveId = 7;
							return;
						}
						if (value.EqualsText("brainpoolp256r1"))
						{
							this.ecKey.CurveId = 14;
							return;
						}
						if (value.EqualsText("brainpoolp384r1"))
						{
							this.ecKey.CurveId = 16;
							return;
						}
						if (value.EqualsText("brainpoolp512r1"))
						{
							this.ecKey.CurveId = 17;
							return;
						}
						message.O("Unsupported ECC curve ");
						message.j(this.curveName.a());
						throw new PgpException(148, message.a());
					}
					else if (name.R("q"))
					{
						// The public point is decoded to bytes and stored by ParseEccPoint
						// according to the curve family.
						BufferWriter point = new BufferWriter();
						this.DecodeValueInto(value.GetBytes(), (int)value.Length(), point);
						this.SetEccPublicPoint(point);
						return;
					}
					else if (name.R("d"))
					{
						// These curve families keep the private key in EncodedPrivateKey and run
						// StringUtil.qy on it when the flags contain "djb-tweak". The flags must
						// therefore be parsed before "d" for this to apply.
						if (this.ecKey.Is448Family() || this.ecKey.Is25519Family())
						{
							this.ecKey.EncodedPrivateKey = this.DecodeValue(value.GetBytes(), (int)value.Length());
							if (this.eccFlags.Dy("djb-tweak"))
							{
								StringUtil.qy(this.ecKey.EncodedPrivateKey);
								return;
							}
						}
						else
						{
							this.ecKey.PrivateKey = this.DecodeValue(value.GetBytes(), (int)value.Length());
						}
					}
					else
					{
						if (name.R("flags"))
						{
							this.eccFlags.O(value.GetText());
							return;
						}
						this.AddExtraParameter(name, value.GetText());
						return;
					}
				}
			}
		}

		/// <summary>
		/// Rejected in FIPS mode or when CryptoHelper.w reports so. The public-only S-expression of
		/// the key is used as associated data, so the public parameters, protected-at and extra
		/// parameters must already be parsed exactly as stored.
		/// </summary>
		private void DecryptOcb(BufferWriter key, BufferWriter iv, BufferWriter encrypted, ByteBuffer2 output)
		{
			if (CryptoHelper.w() || ConfigurableBase.UseFipsCompliant)
			{
				throw new PgpException(125, "AES OCB mode is not a FIPS compliant algorithm.");
			}
			byte[] associatedData = this.BuildKeySExpression(true);
			byte[] tag = new byte[16];
			// The last 16 bytes of the protected data are the tag, and only the bytes before them
			// are fed to the cipher.
			IoUtil.CopyArray(encrypted.GetBytes(), (int)(encrypted.Length() - tag.Length), tag, 0, tag.Length);
			IAeadCipher cipher = (IAeadCipher)BlobHelper.c("aes-ocb");
			cipher.O(128);
			CipherTransform transform = cipher.nn(key.GetBytes(), iv.GetBytes(), associatedData, tag);
			byte[] array2 = transform.TransformFinalBlock(encrypted.GetBytes(), 0, (int)(encrypted.Length() - tag.Length));
			output.g(array2, (int)array2.LongLength);
		}

		private void DecryptCbc(int algorithm, BufferWriter key, BufferWriter iv, BufferWriter encrypted, ByteBuffer2 output)
		{
			// Decryption uses CBC with no padding removal. The caller checks only the leading
			// bytes of the result, so trailing padding does not stop the later parse.
			CipherEngine cipher = CryptoHelper.U(algorithm, key.GetBytes(), iv.GetBytes(), true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
			byte[] array = cipher.s(encrypted.GetBytes(), 0, (int)encrypted.Length(), true);
			output.g(array, (int)array.LongLength);
		}

		/// <summary>
		/// Handles the openpgp-native layout. Token 3 is a version that must be the single byte 52,
		/// token 5 names the algorithm, token 6 must be "skey", and tokens from 7 on hold marked
		/// values and a protection description.
		/// </summary>
		private void UnprotectNativeKey(string password)
		{
			S2kSpecifier s2k = new S2kSpecifier();
			ByteBuffer2 message = new ByteBuffer2();
			byte[] array = this.protectionParameters[3];
			if (array.Length != 1 || array[0] != 52)
			{
				message.O("Unsupported openpgp-native version ");
				message.a((int)array[0]);
				message.j(". Private key file: ");
				message.j(this.keyFileName.a());
				throw new PgpException(148, message.a());
			}
			int count = this.protectionParameters.Count;
			string algorithmName = StringUtil.nR(this.protectionParameters[5]);
			string format = StringUtil.nR(this.protectionParameters[6]);
			if (!this.NameEquals("skey", format))
			{
				throw new PgpException(148, "Invalid openpgp-native skey format.");
			}
			// Only RSA, DSA and ELG are accepted here; ECC keys in this layout are rejected.
			if (!this.NameEquals("RSA", algorithmName) && !this.NameEquals("DSA", algorithmName) && !this.NameEquals("ELG", algorithmName))
			{
				message.O("Unsupported openpgp-native asymmetric algorithm ");
				message.j(algorithmName);
				message.j(". Private key file: ");
				message.j(this.keyFileName.a());
				throw new PgpException(148, message.a());
			}
			int cipherAlgorithm = 0;
			int valueIndex = 0;
			bool unprotected = false;
			BufferWriter encryptedData = new BufferWriter();
			ByteBuffer2 encryptedValues = new ByteBuffer2();
			// Walks the tokens from 7. A one-byte marker 95 means the next token is a plain value,
			// and valueIndex counts these values. A marker 101 means the next token is an
			// encrypted value. The word "protection" starts the protection description.
			for (int i = 7; i < count; i++)
			{
				array = this.protectionParameters[i];
				int num2 = array.Length;
				if (num2 == 1 && array[0] == 95)
				{
					i++;
					array = this.protectionParameters[i];
					num2 = array.Length;
					// Plain values are matched to fields by position. For RSA, positions 2 to 5
					// are D, P, Q and InverseQ; for DSA, position 4 is X; for ElGamal, position 3
					// is D. The other positions are public values parsed elsewhere.
					if (this.keyType == 1)
					{
						if (valueIndex == 2)
						{
							byte[] array2 = this.DecodeValue(array, num2);
							this.rsaParameters.D = StringUtil.T(array2);
						}
						else if (valueIndex == 3)
						{
							byte[] array2 = this.DecodeValue(array, num2);
							this.rsaParameters.P = StringUtil.T(array2);
						}
						else if (valueIndex == 4)
						{
							byte[] array2 = this.DecodeValue(array, num2);
							this.rsaParameters.Q = StringUtil.T(array2);
						}
						else if (valueIndex == 5)
						{
							byte[] array2 = this.DecodeValue(array, num2);
							this.rsaParameters.InverseQ = StringUtil.T(array2);
						}
					}
					else if (this.keyType == 2 && valueIndex == 4)
					{
						byte[] array2 = this.DecodeValue(array, num2);
						this.dsaParameters.X = StringUtil.T(array2);
					}
					else if (this.keyType == 4 && valueIndex == 3)
					{
						byte[] array2 = this.DecodeValue(array, num2);
						this.elGamalKey.D = StringUtil.T(array2);
					}
					valueIndex++;
				}
				else if (num2 == 1 && array[0] == 101)
				{
					// Encrypted values are joined in order and decrypted together after the loop.
					i++;
					array = this.protectionParameters[i];
					byte[] array3 = this.DecodeValue(array, array.Length);
					encryptedValues.g(array3, array3.Length);
				}
				else if (num2 != 4 || array[0] != 99 || array[1] != 115 || array[2] != 117 || array[3] != 109)
				{
					// Apart from one four-byte token that is skipped, only a ten-byte token can be
					// "protection"; all other lengths are passed over.
					if (num2 != 10)
					{
						continue;
					}
					string text = StringUtil.nR(array);
					if (this.NameEquals("protection", text))
					{
						string protection = StringUtil.nR(this.protectionParameters[i + 1]);
						if (this.NameEquals("sum", protection))
						{
							message.O("Unsupported openpgp-native checksum algorithm sum. Private key file: ");
							message.j(this.keyFileName.a());
							throw new PgpException(148, message.a());
						}
						if (this.NameEquals("none", protection))
						{
							unprotected = true;
						}
						else
						{
							// After "protection" come cipher name, iv, S2K mode digit, hash name,
							// salt and iteration count at i+2 through i+7. The mode digit is an
							// ASCII character, so subtracting 48 gives its value, for example 3
							// from '3'.
							string cipherName = StringUtil.nR(this.protectionParameters[i + 2]);
							cipherAlgorithm = CryptoHelper.RP(cipherName);
							array = this.protectionParameters[i + 3];
							byte[] iv = this.DecodeValue(array, array.Length);
							encryptedData.AppendFirstBytes(iv, iv.Length);
							array = this.protectionParameters[i + 4];
							int s2kMode = (int)(array[0] - 48);
							string hashName = StringUtil.nR(this.protectionParameters[i + 5]);
							int hashAlgorithm = CryptoHelper.Rw(hashName);
							array = this.protectionParameters[i + 6];
							byte[] salt = this.DecodeValue(array, array.Length);
							int iterationCount = StringUtil.Gw(StringUtil.nR(this.protectionParameters[i + 7]));
							// Skips the seven tokens just consumed; the loop's own increment then
							// moves past the last of them.
							i += 7;
							s2k.b(s2kMode, hashAlgorithm, iterationCount, salt, salt.Length);
						}
					}
				}
			}
			// With protection "none", the plain values set in the loop are final and nothing is
			// decrypted.
			if (unprotected)
			{
				return;
			}
			// Type 254 makes DecryptSecretData derive the key through S2K and expect a 20-byte
			// trailing checksum.
			int checksumType = 254;
			ByteBuffer2 decrypted = new ByteBuffer2();
			// The iv goes first and the encrypted values follow, because DecryptSecretData takes
			// the first cipher block of the data as its IV.
			encryptedData.AppendBytesPrefix(encryptedValues.O(), (int)encryptedValues.E());
			ByteBuffer2 value = new ByteBuffer2();
			Packet reader = new Packet();
			try
			{
				PrivateKeyDecoder.DecryptSecretData(cipherAlgorithm, checksumType, password, s2k, encryptedData.GetBytes(), (int)encryptedData.Length(), decrypted);
				// The plaintext is read value by value in the order D, P, Q, InverseQ for RSA, or
				// a single value for DSA X and ElGamal D. Each RSA read reuses the same buffer
				// after g.
				reader.y(decrypted.O(), (int)decrypted.E());
				if (this.keyType == 1)
				{
					reader.s(value);
					this.rsaParameters.D = StringUtil.T(value.O());
					value.g();
					reader.s(value);
					this.rsaParameters.P = StringUtil.T(value.O());
					value.g();
					reader.s(value);
					this.rsaParameters.Q = StringUtil.T(value.O());
					value.g();
					reader.s(value);
					this.rsaParameters.InverseQ = StringUtil.T(value.O());
					value.g();
				}
				else if (this.keyType == 2)
				{
					reader.s(value);
					this.dsaParameters.X = StringUtil.T(value.O());
				}
				else if (this.keyType == 4)
				{
					reader.s(value);
					this.elGamalKey.D = StringUtil.T(value.O());
				}
			}
			catch (Exception ex)
			{
				// Any failure, such as a wrong passphrase or a checksum mismatch, becomes error
				// 123 carrying the inner message.
				throw new PgpException(ex, 123, CryptoHelper.j(123, PgpException.c(ex)));
			}
		}

		private bool NameEquals(string expected, string actual)
		{
			return expected.Equals(actual);
		}

		/// <summary>
		/// Writes the key in length-prefixed form, for example "(3:rsa(1:n256:&lt;256
		/// bytes&gt;)(1:e3:&lt;3 bytes&gt;))" for a 256-byte modulus. With publicOnly set, the
		/// secret values are left out. The outer private-key name is never written.
		/// </summary>
		private byte[] BuildKeySExpression(bool publicOnly)
		{
			BufferWriter builder = new BufferWriter();
			builder.AppendChar('(');
			if (this.keyType == 1)
			{
				builder.AppendText("3:rsa(1:n");
				builder.AppendInt(this.rsaParameters.Modulus.Length);
				builder.AppendChar(':');
				builder.AppendBytesPrefix(this.rsaParameters.Modulus, this.rsaParameters.Modulus.Length);
				builder.AppendText(")(1:e");
				builder.AppendInt(this.rsaParameters.Exponent.Length);
				builder.AppendChar(':');
				builder.AppendBytesPrefix(this.rsaParameters.Exponent, this.rsaParameters.Exponent.Length);
				builder.AppendChar(')');
				if (!publicOnly)
				{
					builder.AppendText("(1:d");
					builder.AppendInt(this.rsaParameters.D.Length);
					builder.AppendChar(':');
					builder.AppendBytesPrefix(this.rsaParameters.D, this.rsaParameters.D.Length);
					builder.AppendText(")(1:p");
					builder.AppendInt(this.rsaParameters.P.Length);
					builder.AppendChar(':');
					builder.AppendBytesPrefix(this.rsaParameters.P, this.rsaParameters.P.Length);
					builder.AppendText(")(1:q");
					builder.AppendInt(this.rsaParameters.Q.Length);
					builder.AppendChar(':');
					builder.AppendBytesPrefix(this.rsaParameters.Q, this.rsaParameters.Q.Length);
					builder.AppendText(")(1:u");
					builder.AppendInt(this.rsaParameters.InverseQ.Length);
					builder.AppendChar(':');
					builder.AppendBytesPrefix(this.rsaParameters.InverseQ, this.rsaParameters.InverseQ.Length);
					builder.AppendChar(')');
				}
			}
			else if (this.keyType == 2)
			{
				builder.AppendText("3:dsa(1:p");
				builder.AppendInt(this.dsaParameters.P.Length);
				builder.AppendChar(':');
				builder.AppendBytesPrefix(this.dsaParameters.P, this.dsaParameters.P.Length);
				builder.AppendText(")(1:q");
				builder.AppendInt(this.dsaParameters.Q.Length);
				builder.AppendChar(':');
				builder.AppendBytesPrefix(this.dsaParameters.Q, this.dsaParameters.Q.Length);
				builder.AppendText(")(1:g");
				builder.AppendInt(this.dsaParameters.G.Length);
				builder.AppendChar(':');
				builder.AppendBytesPrefix(this.dsaParameters.G, this.dsaParameters.G.Length);
				builder.AppendText(")(1:y");
				builder.AppendInt(this.dsaParameters.Y.Length);
				builder.AppendChar(':');
				builder.AppendBytesPrefix(this.dsaParameters.Y, this.dsaParameters.Y.Length);
				builder.AppendChar(')');
				if (!publicOnly)
				{
					builder.AppendText("(1:x");
					builder.AppendInt(this.dsaParameters.X.Length);
					builder.AppendChar(':');
					builder.AppendBytesPrefix(this.dsaParameters.X, this.dsaParameters.X.Length);
					builder.AppendChar(')');
				}
			}
			else if (this.keyType == 3)
			{
				builder.AppendText("3:ecc(5:curve");
				builder.AppendInt((int)this.curveName.E());
				builder.AppendChar(':');
				builder.AppendText(this.curveName.a());
				builder.AppendChar(')');
				// Curves in the 25519 and 448 families write flags only when some were parsed, and
				// prefix their public key with byte 64 ('@'). ParseEccPoint strips that prefix
				// again.
				bool flag = this.ecKey.Is448Family() || this.ecKey.Is25519Family();
				if (flag && this.eccFlags.E() > 0)
				{
					builder.AppendText("(5:flags");
					builder.AppendInt((int)this.eccFlags.E());
					builder.AppendChar(':');
					builder.AppendText(this.eccFlags.a());
					builder.AppendChar(')');
				}
				builder.AppendText("(1:q");
				ByteBuffer2 point = new ByteBuffer2();
				if (flag)
				{
					point.Q((byte)64);
					point.U(this.ecKey.EncodedPublicKey, this.ecKey.EncodedPublicKey.Length);
				}
				else
				{
					byte[] array = this.ecKey.EncodePoint(false);
					point.D(array);
				}
				builder.AppendInt((int)point.E());
				builder.AppendChar(':');
				builder.AppendBytesPrefix(point.O(), (int)point.E());
				builder.AppendChar(')');
				if (!publicOnly)
				{
					builder.AppendText("(1:d");
					if (flag)
					{
						builder.AppendInt(this.ecKey.EncodedPrivateKey.Length);
						builder.AppendChar(':');
						builder.AppendBytesPrefix(this.ecKey.EncodedPrivateKey, this.ecKey.EncodedPrivateKey.Length);
					}
					else
					{
						builder.AppendInt(this.ecKey.PrivateKey.Length);
						builder.AppendChar(':');
						builder.AppendBytesPrefix(this.ecKey.PrivateKey, this.ecKey.PrivateKey.Length);
					}
					builder.AppendChar(')');
				}
			}
			else if (this.keyType == 4)
			{
				builder.AppendText("3:elg(1:p");
				builder.AppendInt(this.elGamalKey.M.Length);
				builder.AppendChar(':');
				builder.AppendBytesPrefix(this.elGamalKey.M, this.elGamalKey.M.Length);
				builder.AppendText(")(1:g");
				builder.AppendInt(this.elGamalKey.B.Length);
				builder.AppendChar(':');
				builder.AppendBytesPrefix(this.elGamalKey.B, this.elGamalKey.B.Length);
				builder.AppendText(")(1:y");
				builder.AppendInt(this.elGamalKey.H.Length);
				builder.AppendChar(':');
				builder.AppendBytesPrefix(this.elGamalKey.H, this.elGamalKey.H.Length);
				builder.AppendChar(')');
				if (!publicOnly)
				{
					builder.AppendText("(1:x");
					builder.AppendInt(this.elGamalKey.D.Length);
					builder.AppendChar(':');
					builder.AppendBytesPrefix(this.elGamalKey.D, this.elGamalKey.D.Length);
					builder.AppendChar(')');
				}
			}
			// protected-at and then the extra parameters, in parse order, are written after the
			// key values so the output keeps them.
			if (this.protectedAt.E() > 0)
			{
				builder.AppendText("(12:protected-at");
				builder.AppendInt((int)this.protectedAt.E());
				builder.AppendChar(':');
				builder.AppendTextPrefix(this.protectedAt.a(), (int)this.protectedAt.E());
				builder.AppendChar(')');
			}
			int num = this.extraNames.Count();
			if (num > 0)
			{
				for (int i = 0; i < num; i++)
				{
					builder.AppendChar('(');
					string extraName = this.extraNames.GetItem(i);
					builder.AppendInt(this.extraNames.GetItemLength(i));
					builder.AppendChar(':');
					builder.AppendTextPrefix(extraName, this.extraNames.GetItemLength(i));
					builder.AppendInt(this.extraValues.GetItemLength(i));
					builder.AppendChar(':');
					builder.AppendTextPrefix(this.extraValues.GetItem(i), this.extraValues.GetItemLength(i));
					builder.AppendChar(')');
				}
			}
			// Closes the list opened at the start, so the result is one balanced list.
			builder.AppendChar(')');
			return builder.GetBytes();
		}

		private void SetEccPublicPoint(BufferWriter point)
		{
			PrivateKeyDecoder.ParseEccPoint(this.ecKey, point);
		}

		/// <summary>
		/// A value framed by '#' (byte 35) at both ends has its inner bytes converted through
		/// StringUtil.ww and StringUtil.nw. Any other value is returned as the same array, not a
		/// copy. A zero length would index before the array start.
		/// </summary>
		private byte[] DecodeValue(byte[] value, int length)
		{
			if (value[0] == 35 && value[length - 1] == 35)
			{
				string hex = StringUtil.ww(value, 1, length - 2);
				return StringUtil.nw(hex);
			}
			return value;
		}

		private void DecodeValueInto(byte[] value, int length, BufferWriter target)
		{
			target.SetBytes(this.DecodeValue(value, length));
		}

		/// <summary>
		/// Resolves a backslash escape inside a quoted string. For example "\n" gives a newline,
		/// while an unknown escape such as "\x" keeps both the backslash and the character.
		/// </summary>
		private void AppendEscaped(byte ch, BufferWriter target)
		{
			switch ((char)ch)
			{
			case '"':
			case '/':
			case '\\':
				target.AppendByte(ch);
				break;
			case 'b':
				target.AppendChar('\b');
				break;
			case 'f':
				target.AppendChar('\f');
				break;
			case 'n':
				target.AppendChar('\n');
				break;
			case 'r':
				target.AppendChar('\r');
				break;
			case 't':
				target.AppendChar('\t');
				break;
			default:
				target.AppendChar('\\');
				target.AppendByte(ch);
				break;
			}
		}

		/// <summary>
		/// "protected-at" is routed to its own field so BuildKeySExpression writes it once. Other
		/// names and values are appended as a pair at the same index.
		/// </summary>
		private void AddExtraParameter(ByteBuffer2 name, string value)
		{
			if (name.R("protected-at"))
			{
				this.protectedAt.O(value);
				return;
			}
			this.extraNames.Add(name.a());
			this.extraValues.Add(value);
		}

		private static void CopyRsaParameters(System.Security.Cryptography.RSAParameters source, ref System.Security.Cryptography.RSAParameters target)
		{
			target.Modulus = StringUtil.T(source.Modulus);
			target.Exponent = StringUtil.T(source.Exponent);
			target.D = StringUtil.T(source.D);
			target.P = StringUtil.T(source.P);
			target.Q = StringUtil.T(source.Q);
			target.InverseQ = StringUtil.T(source.InverseQ);
		}

		private static void CopyDsaParameters(System.Security.Cryptography.DSAParameters source, ref System.Security.Cryptography.DSAParameters target)
		{
			target.P = StringUtil.T(source.P);
			target.Q = StringUtil.T(source.Q);
			target.G = StringUtil.T(source.G);
			target.Y = StringUtil.T(source.Y);
			target.X = StringUtil.T(source.X);
		}

		private static void CopyElGamalParameters(ElGamalKey source, ref ElGamalKey target)
		{
			target.M = StringUtil.T(source.M);
			target.B = StringUtil.T(source.B);
			target.D = StringUtil.T(source.D);
			target.H = StringUtil.T(source.H);
		}

		/// <summary>
		/// The family test runs on the target after CurveId is copied, so the source curve decides
		/// which fields are copied.
		/// </summary>
		private static void CopyEcParameters(EcKey source, ref EcKey target)
		{
			target.CurveId = source.CurveId;
			if (target.Is25519Family() || target.Is448Family())
			{
				target.EncodedPublicKey = StringUtil.T(source.EncodedPublicKey);
				target.EncodedPrivateKey = StringUtil.T(source.EncodedPrivateKey);
				return;
			}
			target.PublicX = StringUtil.T(source.PublicX);
			target.PublicY = StringUtil.T(source.PublicY);
			target.PrivateKey = StringUtil.T(source.PrivateKey);
		}

		/// <summary>
		/// For 25519 and 448 curves, a leading '@' is dropped only when the point is exactly one
		/// byte longer than GetKeyByteLength. For example, with a key length of 32, a 33-byte point
		/// starting with '@' keeps its last 32 bytes, and any other point is kept whole. Other
		/// curves pass the bytes to LoadPrivateKey.
		/// </summary>
		public static void ParseEccPoint(EcKey key, BufferWriter point)
		{
			if (key.Is25519Family() || key.Is448Family())
			{
				if (point.CharAt(0) == '@' && point.Length() == key.GetKeyByteLength() + 1)
				{
					key.EncodedPublicKey = StringUtil.w(point.GetBytes(), 1, (int)(point.Length() - 1));
					return;
				}
				key.EncodedPublicKey = StringUtil.w(point.GetBytes(), 0, (int)point.Length());
				return;
			}
			key.LoadPrivateKey(point.GetBytes());
		}

		/// <summary>
		/// Decrypts a secret-key block and checks its trailing checksum, turning every failure into
		/// error 122. Type 0 means the data is not encrypted and ends in a 2-byte checksum.
		/// </summary>
		public static void DecryptSecretData(int algorithm, int checksumType, string password, S2kSpecifier s2k, byte[] data, int length, ByteBuffer2 output)
		{
			BufferWriter checksum = new BufferWriter();
			try
			{
				CipherEngine hash;
				if (checksumType == 0)
				{
					output.g(data, length - 2);
					checksum.AppendByteSegment(data, length - 2, 2);
				}
				else
				{
					BufferWriter key = new BufferWriter();
					// Types 254 and 255 derive the key through S2K at the key size given by
					// CryptoHelper.Rq. Other nonzero types use the password hashed with hash id 1.
					if (checksumType == 254 || checksumType == 255)
					{
						s2k.w(key, password, CryptoHelper.Rq(algorithm));
					}
					else
					{
						ByteBuffer2 passwordBytes = new ByteBuffer2();
						CryptoHelper.M(passwordBytes, password);
						hash = CryptoHelper.L(1);
						CryptoHelper.R(hash, passwordBytes.O(), (int)passwordBytes.E());
						CryptoHelper.s(hash, key);
					}
					// The first block of data is the IV, and the rest is decrypted in CFB mode.
					// For example, with a 128-bit block and 100 bytes of data, 16 bytes form the
					// IV and 84 are decrypted. Type 254 then takes the last 20 bytes as checksum
					// and leaves 64.
					int blockSize = CryptoHelper.K(algorithm) / 8;
					CipherEngine cipher = CryptoHelper.U(algorithm, key.GetBytes(), StringUtil.w(data, 0, blockSize), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
					output.E(cipher.s(data, blockSize, length - blockSize, true));
					// The checksum is split off the end of the plaintext, and the output is cut
					// back to the key material only.
					checksum.AppendFirstBytes(output.Dn((int)(output.E() - ((checksumType == 254) ? 20 : 2))), (checksumType == 254) ? 20 : 2);
					output.DQ((int)(output.E() - checksum.Length()));
				}
				// A 2-byte checksum is compared with the value computed by CryptoHelper.F. A
				// 20-byte checksum is compared with a hash id 2 digest of the plaintext.
				if (checksum.Length() == 2)
				{
					ByteBuffer2 computed = new ByteBuffer2();
					CryptoHelper.F(output.O(), (int)output.E(), computed);
					if (!checksum.StartsWithBytes(computed.O(), (int)computed.E()))
					{
						throw new PgpException(122, CryptoHelper.RA(122));
					}
				}
				else
				{
					hash = CryptoHelper.L(2);
					CryptoHelper.R(hash, output.O(), (int)output.E());
					BufferWriter digest = new BufferWriter();
					CryptoHelper.s(hash, digest);
					if (!digest.StartsWithBytes(checksum.GetBytes(), (int)checksum.Length()))
					{
						throw new PgpException(122, CryptoHelper.RA(122));
					}
				}
			}
			catch (Exception ex)
			{
				throw new PgpException(ex, 122, CryptoHelper.RA(122));
			}
		}

		/// <summary>
		/// Deep-copies the key parameters and the protection parameters into separate arrays.
		/// extraNames and extraValues are copied too.
		/// </summary>
		public void CopyFrom(PrivateKeyDecoder source)
		{
			// Only the field for the copied keyType is reinitialised and filled. Fields of other
			// key types keep whatever this instance held before.
			this.keyType = source.keyType;
			if (this.keyType == 1)
			{
				this.rsaParameters = default(System.Security.Cryptography.RSAParameters);
				PrivateKeyDecoder.CopyRsaParameters(source.rsaParameters, ref this.rsaParameters);
			}
			else if (this.keyType == 2)
			{
				this.dsaParameters = default(System.Security.Cryptography.DSAParameters);
				PrivateKeyDecoder.CopyDsaParameters(source.dsaParameters, ref this.dsaParameters);
			}
			else if (this.keyType == 4)
			{
				// ElGamal copies are refused in FIPS-compliant mode, in the same way as parsing an
				// "elg" key.
				if (ConfigurableBase.UseFipsCompliant)
				{
					throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				this.elGamalKey = new ElGamalKey();
				PrivateKeyDecoder.CopyElGamalParameters(source.elGamalKey, ref this.elGamalKey);
			}
			else if (this.keyType == 3)
			{
				this.ecKey = new EcKey();
				PrivateKeyDecoder.CopyEcParameters(source.ecKey, ref this.ecKey);
			}
			this.curveName.DW(source.curveName);
			this.eccFlags.DW(source.eccFlags);
			this.keyFileName.DW(source.keyFileName);
			this.protectedAt.DW(source.protectedAt);
			this.extraNames.Clear();
			this.extraValues.Clear();
			for (int i = 0; i < source.extraNames.Count(); i++)
			{
				this.extraNames.Add(source.extraNames.GetItem(i));
				this.extraValues.Add(source.extraValues.GetItem(i));
			}
			// The protection tokens are copied as well, so UnprotectKey can run on the copy.
			this.protectionParameters.Clear();
			for (int i = 0; i < source.protectionParameters.Count; i++)
			{
				byte[] array = source.protectionParameters[i];
				this.protectionParameters.Add(StringUtil.T(array));
			}
		}
	}
}
