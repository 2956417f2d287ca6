/*
 * Reads a private key written as a parenthesized, length-prefixed S-expression, possibly after
 * "name: value" header lines, and holds it as RSA, DSA, ECC or ElGamal parameters selected by
 * _eng. LoadFromFile or ParseKeyBytes must run first. They clear state and call ParseSExpression,
 * which fills the key fields through SetKeyParameter and keeps the tokens of a "protected" list in
 * _openPGPProps. UnprotectKey then reads those tokens, derives a key from the passphrase and
 * decrypts the secret part. The plaintext is either parsed again into the same fields or, for
 * openpgp-native, read with PacketBase. BuildKeyBlob writes the key back in the same notation, and
 * the Copy methods and CopyFrom pass each field through StringHelper2.K into another structure.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
#pragma warning disable 1591

	internal sealed class PgpPrivateKeyImporter : KeyBase
	{
		/// <summary>
		/// Values of _eng; 0 means no algorithm name has been parsed yet.
		/// </summary>
		private const int _ENGINE_RSA = 1;
		private const int _ENGINE_DSA = 2;
		private const int _ENGINE_ECC = 3;
		private const int _ENGINE_ELG = 4;

		/// <summary>
		/// Only the structure matching _eng is meaningful; Reset does not clear these, so the
		/// others keep whatever they held before.
		/// </summary>
		private System.Security.Cryptography.RSAParameters _rsaKey;
		private System.Security.Cryptography.DSAParameters _dsaKey;
		private ElgamalKey _elgKey;
		private EccKey _eccKey;
		/// <summary>
		/// Set from the algorithm name at depth 2 of the parsed expression; GetKeyType returns it,
		/// and every method touching key data branches on it.
		/// </summary>
		private int _eng;
		/// <summary>
		/// Raw tokens of the "protected" list in input order; UnprotectKey and UnprotectNativeKey
		/// read them by position, e.g. index 0 is the mode and index 1 the hash name.
		/// </summary>
		private List<byte[]> _openPGPProps = new List<byte[]>();
		/// <summary>
		/// Parallel to _protectedValues: entry i of one pairs with entry i of the other, because
		/// AddProperty and CopyFrom always add to both together.
		/// </summary>
		private StringList _protectedKeys = new StringList();
		private StringList _protectedValues = new StringList();
		/// <summary>
		/// Curve name exactly as read, kept so BuildKeyBlob can write it back and error messages
		/// can quote it.
		/// </summary>
		private TextBuffer _eccInternalCurve = new TextBuffer();
		private TextBuffer _eccFlags = new TextBuffer();
		/// <summary>
		/// Only used to name the file in error messages; ParseKeyBytes alone leaves it as it was.
		/// </summary>
		private TextBuffer _privateKeyFile = new TextBuffer();
		private TextBuffer _protectedAt = new TextBuffer();

		public PgpPrivateKeyImporter()
		{
			_eng = 0;
		}

		public int GetKeyType()
		{
			int def_ = _eng;
			return def_;
		}

		/// <summary>
		/// Each Copy method fills the caller's structure through the matching Clone helper rather
		/// than handing out this object's fields.
		/// </summary>
		public void CopyRsaParameters(ref System.Security.Cryptography.RSAParameters def_)
		{
			CloneRsaParameters(_rsaKey, ref def_);
		}

		public void CopyDsaParameters(ref System.Security.Cryptography.DSAParameters def_)
		{
			CloneDsaParameters(_dsaKey, ref def_);
		}

		public void CopyEccParameters(ref EccKey def_)
		{
			CloneEccParameters(_eccKey, ref def_);
		}

		public void CopyElgamalParameters(ref ElgamalKey def_)
		{
			CloneElgamalParameters(_elgKey, ref def_);
		}

		/// <summary>
		/// Clears parse results before a new parse; the key structures and _privateKeyFile are left
		/// alone, and a later algorithm name replaces the key structure instead.
		/// </summary>
		public void Reset()
		{
			_openPGPProps.Clear();
			_protectedKeys.m();
			_protectedAt.i();
			_protectedValues.m();
			_eccInternalCurve.i();
			_eccFlags.i();
			_eng = 0;
		}

		/// <summary>
		/// The path is stored for error messages before CryptoHelper2.A is called with it and
		/// def_4; def_4's m() bytes and K() length then go to ParseKeyBytes.
		/// </summary>
		public void LoadFromFile(string def_)
		{
			byte[] def_2 = null;
			int def_3 = default(int);
			TextBuffer def_4 = new TextBuffer();

			_privateKeyFile.U(def_);
			CryptoHelper2.A(def_, def_4);
			def_2 = def_4.m();
			def_3 = def_4.K();
			ParseKeyBytes(def_2, def_3);
		}

		/// <summary>
		/// Accepts either bare S-expression text or text that begins with header lines; for the
		/// latter it scans forward to the expression and hands the rest to ParseSExpression.
		/// </summary>
		public void ParseKeyBytes(byte[] def_, int def_2)
		{
			int def_3 = default(int);
			byte def_4 = default(byte);
			TextBuffer def_5 = default(TextBuffer);

			// Reset runs first so tokens and properties from an earlier key do not mix with this
			// one.
			Reset();
			def_3 = 0;

			while (def_3 < def_2 && def_[def_3] == ' ') { def_3++; }
			
			// Anything other than '(' after leading spaces is treated as header text.
			if (def_3 >= def_2 || def_[def_3] != '(')
			{
				def_5 = new TextBuffer();
				while (def_3 < def_2)
				{
					def_4 = def_[def_3];
					// A colon counts only when it is not at index 0 and not preceded by a
					// backslash; if the text gathered on the current line passes the ri test with
					// "key", scanning resumes just past that colon. If no line passes, def_3
					// reaches def_2 and ParseSExpression gets a zero length, which fails with
					// "Cannot decode private key.".
					if (def_4 == ':' && def_3 > 0 && (def_[def_3 - 1] != '\\'))
					{
						if ( def_5.ri("key")) 
						{
							def_3++;
							break;
						} 
					}
					else if (def_4 == '\n')
					{
						// A newline starts a new header line, so only text on the colon's own line
						// is tested.
						def_5.i();
					}
					else
					{
						def_5.D(def_4);
					}

					def_3++;
				}
			}

			ParseSExpression(def_, def_3, def_2 - def_3);
		}

		/// <summary>
		/// Needs a prior parse: it reads the protection tokens saved in _openPGPProps, derives a
		/// key from the passphrase def_ and decrypts the secret part.
		/// </summary>
		public void UnprotectKey(string def_)
		{
			int def_2 = 0;
			string def_3 = null;
			string def_4 = null;
			int def_5 = default(int);
			UploadStream def_6 = null;
			UploadStream def_7 = null;
			UploadStream def_8 = null;
			byte[] def_10 = null;
			int def_11 = default(int);
			UploadStream def_12 = null;
			S2kParameters def_13 = null;
			TextBuffer def_14 = null;

			TextBuffer def_15 = new TextBuffer();

			def_2 = _openPGPProps.Count;
			// With no protection tokens, CryptoHelper2.rS decides whether the passphrase is
			// acceptable; if it returns false the call fails with code 148.
			if (def_2 == 0)
			{
				if (CryptoHelper2.rS(def_))
					return;

				throw new InteropException(148, "The key is not protected with passphrase.");
			}
	
			// Fewer than six tokens cannot fill the fixed positions 0 to 5 read below, so the call
			// fails and the message quotes the count and mode.
			if (def_2 < 6)
			{
				def_15.U("Unsupported key protection parameters. Parameter count: ");
				def_15.i(def_2);
				def_15.L(". Encryption mode: ");
				def_15.m(_openPGPProps[0]);
				def_15.L(". Private key file: ");
				def_15.L(_privateKeyFile.L());

				throw new InteropException(148, def_15.L());
			}

			def_3 = StringHelper2.ic(_openPGPProps[0]);
			def_4 = StringHelper2.ic(_openPGPProps[1]);

			// openpgp-native keys use a different token layout and are handled entirely by
			// UnprotectNativeKey.
			if (def_3.Equals("openpgp-native"))
			{
				UnprotectNativeKey(def_);
				return;
			}

			// Only sha1 is accepted; def_5 is the value passed to S2kParameters.y for it.
			if (def_4.Equals("sha1"))
				def_5 = 2;
			else
			{
				def_15.U("Unsupported key protection hash algorithm: ");
				def_15.L(def_4);
				def_15.L(". Encryption mode: ");
				def_15.L(def_3);
				def_15.L(". Private key file: ");
				def_15.L(_privateKeyFile.L());

				throw new InteropException(148, def_15.L());
			}

			def_6 = new UploadStream();
			def_7 = new UploadStream();
			def_8 = new UploadStream();
			def_10 = _openPGPProps[2];
			DecodeInto(def_10, def_10.Length, def_6);

			// Index 3 must be decimal text; int.Parse throws FormatException otherwise, and this
			// call sits outside the try below.
			def_11 = int.Parse(StringHelper2.ic(_openPGPProps[3]));
			def_10 = _openPGPProps[4];
			DecodeInto(def_10, def_10.Length, def_7);

			def_10 = _openPGPProps[5];
			DecodeInto(def_10, def_10.Length, def_8);

			def_12 = new UploadStream();
			def_13 = new S2kParameters();
			// O is given def_12, the passphrase and a size of 128 or 256 bits for the mode, and
			// def_12 is then passed to the decryptor as its key.
			def_13.y(3, def_5, def_11, def_6.U(), def_6.c());

			def_14 = new TextBuffer();
			try
			{
				// The mode name selects both key size and decryptor; 7 and 9 are the cipher
				// identifiers passed to DecryptCbc for the 128-bit and 256-bit CBC modes.
				if (def_3.Equals("openpgp-s2k3-ocb-aes"))
				{
					def_13.O(def_12, def_, 128);
					DecryptOcb(def_12, def_7, def_8, def_14);
				}
				else if (def_3.Equals("openpgp-s2k3-sha1-aes-cbc"))
				{
					def_13.O(def_12, def_, 128);
					DecryptCbc(7, def_12, def_7, def_8, def_14);
				}
				else if (def_3.Equals("openpgp-s2k3-sha1-aes256-cbc"))
				{
					def_13.O(def_12, def_, 256);
					DecryptCbc(9, def_12, def_7, def_8, def_14);
				}
				else
				{
					// This throw is inside the try, so it reaches the caller wrapped in the
					// "Cannot decrypt private key" message with code 148.
					throw new InteropException(148, "Unsupported key protection mode.");
				}
			}
			catch(Exception def_16)
			{
				def_15.U("Cannot decrypt private key");
				// The file name is added only when the key came through LoadFromFile.
				if (_privateKeyFile.K() > 0)
				{
					def_15.L(" file ");
					def_15.L(_privateKeyFile.L());
				}

				def_15.L(": ");
				def_15.L(InteropException.GetFullMessage(def_16));
				throw new InteropException(148, def_15.L());
			}

			// A wrong passphrase is caught here: the plaintext must be at least 12 bytes and open
			// with three '(' bytes, or code 122 is raised.
			if (!(def_14.K() >= 12 && def_14.fU(0) == '(' && (def_14.fU(1) == '(' && def_14.fU(2) == '(')))
			{
				throw new InteropException(122, CryptoHelper2.rD(122));
			}

			// The plaintext opens with three brackets, so its first named list sits at depth 3 and
			// no format or algorithm name is seen. _eng and the public fields from the first parse
			// stay, and each secret value goes straight to SetKeyParameter.
			ParseSExpression(def_14.m(), 0, def_14.K());
		}

		// OpenPGP s-expression tokenizer
		private void ParseSExpression(byte[] def_, int def_2, int def_3)
		{
			int def_4 = 0;
			int def_5 = 0;
			byte def_6 = 0;
			byte def_7 = 0;
			UploadStream def_8 = null;
			int def_9 = 0;
			int def_10 = 0;
			// Parser states: def_5 waits for a list's name, def_11 means a name is ready, def_12
			// reads values of a named list, and def_13 collects every token of a "protected" list.
			// def_14 holds the current state.
			int def_11 = 1;
			int def_12 = 2;
			int def_13 = 3;
			int def_14 = def_5;
			bool def_15 = false;
			TextBuffer def_16 = null;
			TextBuffer def_17 = null;
			
			def_4 = def_2;
			while (def_4 < def_2 + def_3 && def_[def_4] == ' ') { def_4++; }

			// Input must start with '(' after optional spaces; otherwise, including an empty
			// range, decoding fails with code 148.
			if (def_4 >= def_2 + def_3 || def_[def_4] != '(')
			{
				throw new InteropException(148, "Cannot decode private key.");
			}

			def_6 = 0;
			def_8 = new UploadStream();
			def_16 = new TextBuffer();
			def_17 = new TextBuffer();

			def_10 = 0;
			def_9 = 0;
			def_14 = def_5;

			while (def_4 < def_2 + def_3)
			{		
				// def_7 keeps the previous byte for the indentation test below.
				def_7 = def_6;
				def_6 = def_[def_4];
				def_4++;

				// A quoted string: bytes up to the closing quote join the token, and a backslash
				// sends the next byte through AppendEscapedChar; an unterminated quote simply runs
				// to the end of the range.
				if (def_6 == 34)
				{
					def_15 = false;
					while (def_4 < def_2 + def_3)
					{
						def_6 = def_[def_4];
						++def_4;
						if (def_6 == 34)
						{
							break;
						}
						else if (def_15)
						{
							AppendEscapedChar(def_6, def_8);
							def_15 = false;
						}
						else if (def_6 == 92)
						{
							def_15 = true;
							continue;
						}
						else
						{
							def_8.L(def_6);
						}
					}
				}
				else if (def_6 == ':')
				{
					// At a colon, the value D returns for the token so far is used as a byte
					// count, and that many raw bytes are taken from the input, as in the 3:rsa
					// form BuildKeyBlob writes. A negative count or one past the range end fails
					// with code 148.
					int def_18 = def_8.D();
					if (def_18 < 0 || def_18 > (def_2 + def_3) - def_4)
					{
						throw new InteropException(148, "Cannot decode private key.");
					}
					def_8.A(def_, def_4, def_18);
					def_4 += def_18;
					// A length-prefixed token at the start of a list becomes its name.
					if (def_14 == def_5)
					{
						def_14 = def_11;
					}
				}
				else if (def_6 == '(')
				{
					// def_10 is the current depth and def_9 the depth the next token belongs to.
					// In (11:private-key(3:rsa(1:n ..., the names private-key, rsa and n arrive at
					// depths 1, 2 and 3.
					def_10++;
					def_9 = def_10;
					// Each new list starts by waiting for its name, except inside a protected
					// list, where every token is collected.
					if (def_14 != def_13)
					{
						def_14 = def_5;
					}
					continue;
				}
				else if (def_6 == ')')
				{
					// def_9 is taken before the decrement, so a token ended by ')' still counts as
					// part of the list it closes.
					def_9 = def_10;
					def_10--;
				}
				else if (def_6 == ' ')
				{
					// A space right after a newline is indentation in the advanced format and does
					// not end a token, unless a '(' follows it.
					if (def_7 == 10 && def_4 < def_2 + def_3 && def_[def_4] != 40)
					{
						continue;
					}

					if (def_14 == def_5)
					{
						def_14 = def_11;
					}
				}
				else if (def_6 != '\r' && def_6 != '\n')
				{
					// Ordinary bytes extend the current token; CR and LF are dropped without
					// ending it.
					def_8.L(def_6);
					continue;
				}
				else
				{
					continue;
				}

				// Reached after a quote, a colon, ')' or a token-ending space; a non-empty token
				// is then dispatched by state and depth.
				if (def_8.c() > 0)
				{
					if (def_14 == def_11)
					{
						def_8.L();
						// Depth 1 must name one of the two key formats, otherwise the parse fails
						// and the message quotes the name.
						if (def_9 == 1)
						{
							if (def_8.y("private-key"))
							{
							}
							else if (def_8.y("protected-private-key"))
							{
							}
							else
							{
								def_16.U("Private key format ");
								def_16.L(def_8.O());
								def_16.L("is not supported.");
								throw new InteropException(148, def_16.L());
							}
						}
						else if (def_9 == 2)
						{
							// The algorithm name at depth 2 sets _eng and replaces that
							// algorithm's key structure; an unknown name leaves _eng as it was.
							if (def_8.y("rsa"))
							{
								_eng = _ENGINE_RSA;
								_rsaKey = new System.Security.Cryptography.RSAParameters();
							}
							else if (def_8.y("dsa"))
							{
								_eng = _ENGINE_DSA;
								_dsaKey = new System.Security.Cryptography.DSAParameters();
							}
							else if (def_8.y("ecc"))
							{
								_eng = _ENGINE_ECC;
								_eccKey = new EccKey();
							}
							else if (def_8.y("elg"))
							{
								// With StringUtil.h set, ElGamal keys are refused with code 109
								// before any field is filled.
								if (StringUtil.h)
								{
									throw new InteropException(109, "ElGamal is not a FIPS compliant algorithm.");
								}
								_eng = _ENGINE_ELG;
								_elgKey = new ElgamalKey();
							}
						}
						else if (def_9 == 3)
						{
							// A "protected" list switches to collecting its tokens raw for
							// UnprotectKey instead of treating them as key parameters.
							if (def_8.y("protected"))
							{
								def_14 = def_13;
							}
						}

						// def_17 keeps the list name so the values that follow reach
						// SetKeyParameter under it.
						def_17.v(def_8.U(), def_8.c());
						if (def_14 == def_11)
						{
							def_14 = def_12; 
						}
					}
					else if (def_14 == def_12)
					{
						// Only values at depth 3, the parameter lists inside the algorithm list,
						// are stored.
						if (def_9 == 3)
						{
							SetKeyParameter(def_17, def_8, def_16);
						}
					}
					else if (def_14 == def_13)
					{
						// The token that closes the protected list is still kept before the state
						// returns to def_5.
						if (def_6 == ')' && (def_9 == 3))
						{
							def_14 = def_5;
						}
						_openPGPProps.Add(def_8.U());
					}
					def_8.v();
				}

				// Covers a protected list that closes with no token pending.
				if (def_14 == def_13 && def_6 == ')' && def_9 == 3)
				{
					def_14 = def_5;
				}

				// Parsing stops when the outermost list closes; any later bytes are ignored.
				if (def_10 == 0)
					break;
			}
		}

		/// <summary>
		/// Stores one value, named by a1, into the structure chosen by _eng. Names it does not know
		/// go to AddProperty, and while _eng is still 0 the value is dropped. a3 only serves as a
		/// buffer for an error message.
		/// </summary>
		private void SetKeyParameter(TextBuffer a1, UploadStream a2, TextBuffer a3)
		{		
			UploadStream def_ = null;

			if (_eng == _ENGINE_RSA)
			{
				if (a1.rm("n"))
				{
					_rsaKey.Modulus = DecodeValue(a2.U(), a2.c());
				}
				else if (a1.rm("e"))
				{
					_rsaKey.Exponent = DecodeValue(a2.U(), a2.c());
				}
				else if (a1.rm("d"))
				{
					_rsaKey.D = DecodeValue(a2.U(), a2.c());
				}
				else if (a1.rm("p"))
				{
					_rsaKey.P = DecodeValue(a2.U(), a2.c());
				}
				else if (a1.rm("q"))
				{
					_rsaKey.Q = DecodeValue(a2.U(), a2.c());
				}
				else if (a1.rm("u"))
				{
					_rsaKey.InverseQ = DecodeValue(a2.U(), a2.c());
				}
				else
				{
					AddProperty(a1, a2.O());
				}
			}
			else if (_eng == _ENGINE_DSA)
			{
				if (a1.rm("p"))
				{
					_dsaKey.P = DecodeValue(a2.U(), a2.c());		
				}
				else if (a1.rm("q"))
				{
					_dsaKey.Q = DecodeValue(a2.U(), a2.c());
				}
				else if (a1.rm("g"))
				{
					_dsaKey.G = DecodeValue(a2.U(), a2.c());
				}
				else if (a1.rm("y"))
				{
					_dsaKey.Y = DecodeValue(a2.U(), a2.c());
				}
				else if (a1.rm("x"))
				{
					_dsaKey.X = DecodeValue(a2.U(), a2.c());
				}
				else
				{
					AddProperty(a1, a2.O());
				}
			}
			else if (_eng == _ENGINE_ECC)
			{
				if (a1.rm("curve"))
				{
					// The raw name is stored before L() is applied to a2 for matching, so
					// BuildKeyBlob writes the curve exactly as it was read.
					_eccInternalCurve.U(a2.O());
					a2.L();
					// Each supported name maps to a fixed fkw value here; any other name fails
					// with code 148, quoting the stored name.
					if (a2.y("nist p-256"))
					{
						_eccKey.fkw = 0;
					}
					else if (a2.y("nist p-384"))
					{
						_eccKey.fkw = 1;
					}
					else if (a2.y("nist p-521"))
					{
						_eccKey.fkw = 2;
					}
					else if (a2.y("ed448"))
					{
						_eccKey.fkw = 4;
					}
					else if (a2.y("ed25519"))
					{
						_eccKey.fkw = 3;
					}
					else if (a2.y("curve25519"))
					{
						_eccKey.fkw = 5;
					}
					else if (a2.y("curve448"))
					{
						_eccKey.fkw = 6;
					}
					else if (a2.y("secp256k1"))
					{
						_eccKey.fkw = 10;
					}
					else if (a2.y("secp224k1"))
					{
						_eccKey.fkw = 9;
					}
					else if (a2.y("secp192k1"))
					{
						_eccKey.fkw = 8;
					}
					else if (a2.y("secp160k1"))
					{
						_eccKey.fkw = 7;
					}
					else if (a2.y("brainpoolp256r1"))
					{
						_eccKey.fkw = 14;
					}
					else if (a2.y("brainpoolp384r1"))
					{
						_eccKey.fkw = 16;
					}
					else if (a2.y("brainpoolp512r1"))
					{
						_eccKey.fkw = 17;
					}
					else
					{
						a3.U("Unsupported ECC curve ");
						a3.L(_eccInternalCurve.L());
						throw new InteropException(148, a3.L());
					}
				}
				else if (a1.rm("q"))
				{
					// The point is decoded and handed to AssignEccPoint, whose handling depends on
					// fkw, so the curve entry must come before q.
					def_ = new UploadStream();
					DecodeInto(a2.U(), a2.c(), def_);
					SetEccPoint(def_);
				}
				else if (a1.rm("d"))
				{
					// Which field receives d depends on WP and WO for the curve already set, and
					// the djb-tweak step depends on flags already seen, so curve and flags must
					// precede d.
					if (_eccKey.WP() || _eccKey.WO())
					{
						_eccKey.E = DecodeValue(a2.U(), a2.c());
						if (_eccFlags.fL("djb-tweak"))
						{
							StringHelper2.LK(_eccKey.E);
						}
					}
					else
					{
						_eccKey.fku = DecodeValue(a2.U(), a2.c());
					}
				}
				else if (a1.rm("flags"))
				{
					_eccFlags.U(a2.O());
				}
				else
				{
					AddProperty(a1, a2.O());
				}
			}
			else if (_eng == _ENGINE_ELG)
			{
				if (a1.rm("p"))
				{
					_elgKey.a = DecodeValue(a2.U(), a2.c());
				}
				else if (a1.rm("g"))
				{
					_elgKey.h = DecodeValue(a2.U(), a2.c());
				}
				else if (a1.rm("x"))
				{
					_elgKey.c = DecodeValue(a2.U(), a2.c());
				}
				else if (a1.rm("y"))
				{
					_elgKey.y = DecodeValue(a2.U(), a2.c());
				}
				else
				{
					AddProperty(a1, a2.O());
				}
			}
		}

		// Decrypt protected key data with AES-OCB
		private void DecryptOcb(UploadStream a1, UploadStream a2, UploadStream a3, TextBuffer a4)
		{
			byte[] def_ = null;
			byte[] def_2 = null;
			OcbTransform def_3 = null;
			AesOcbCipher def_4 = null; 
			byte[] def_5 = null;

			if (CryptoHelper2.y() || StringUtil.h)
			{
				throw new InteropException(125, "AES OCB mode is not a FIPS compliant algorithm.");
			}

			// The public-only blob from BuildKeyBlob(true) goes to ff with the key, a2 and the
			// last 16 bytes of a3, so the public fields must already be parsed.
			def_ = BuildKeyBlob(true);
			def_2 = new byte[16];
			ArrayHelper.b(a3.U(), a3.c() - def_2.Length, def_2, 0, def_2.Length);

			def_4 = (AesOcbCipher)CipherRegistry.v("aes-ocb");
			def_4.R(128);
			def_3 = def_4.ff(a1.U(), a2.U(), def_, def_2);

			// Only the bytes before that 16-byte tail are transformed; e.g. 80 bytes of input give
			// 64 to TransformFinalBlock.
			def_5 = def_3.TransformFinalBlock(a3.U(), 0, a3.c() - def_2.Length);

			a4.v(def_5, def_5.Length);
		}

		/// <summary>
		/// Passes cipher id a1, key a2 and a3 to CryptoHelper2.L for CBC without padding, then puts
		/// every decrypted byte of a4 into a5.
		/// </summary>
		private void DecryptCbc(
			int a1,
			UploadStream a2,
			UploadStream a3,
			UploadStream a4,
			TextBuffer a5)
		{
			byte[] def_ = null;
			BlockCipher def_2 = null;

			def_2 = CryptoHelper2.L(a1, a2.U(), a3.U(), true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
			def_ = def_2.e(a4.U(), 0, a4.c(), true);
			a5.v(def_, def_.Length);
		}

		/// <summary>
		/// Handles the openpgp-native layout, where the protected tokens carry a version, an
		/// algorithm name, an skey marker and a run of marked values. Only the secret fields of the
		/// key are filled here.
		/// </summary>
		private void UnprotectNativeKey(string a1)
		{
			S2kParameters def_ = new S2kParameters();
			TextBuffer def_2 = null;
			byte[] def_3 = null;
			int def_4 = 0;
			string def_5 = null;
			string def_6 = null;
			int def_7 = 0;
			int def_8 = 0;
			int def_9 = 0;
			bool def_10 = false;
			UploadStream def_11 = null;
			TextBuffer def_12 = null;
			byte[] def_14 = null;
			int def_15 = default(int);
			byte[] def_16 = null;
			byte[] def_17 = null;

			// Index 3 must be a single byte of one fixed value; the error reports that byte as a
			// number.
			if (!(_openPGPProps[3].Length == 1 && _openPGPProps[3][0] == 52))
			{
				def_2 = new TextBuffer();
				def_2.U("Unsupported openpgp-native version ");
				def_2.i((int)(_openPGPProps[3][0]));
				def_2.L(". Private key file: ");
				def_2.L(_privateKeyFile.L());
				throw new InteropException(148, def_2.L());
			}

			def_4 = _openPGPProps.Count;
			def_5 = StringHelper2.ic(_openPGPProps[5]);
			def_6 = StringHelper2.ic(_openPGPProps[6]);

			if (!TextEquals("skey", def_6))
			{
				throw new InteropException(148, "Invalid openpgp-native skey format.");
			}

			if (!TextEquals("RSA", def_5) && !TextEquals("DSA", def_5) && !TextEquals("ELG", def_5))
			{
				def_2 = new TextBuffer();
				def_2.U("Unsupported openpgp-native asymmetric algorithm ");
				def_2.L(def_5);
				def_2.L(". Private key file: ");
				def_2.L(_privateKeyFile.L());
				throw new InteropException(148, def_2.L());
			}

			def_7 = 0;
			def_8 = 7;
			def_9 = 0;
			def_10 = false;

			def_11 = new UploadStream();
			def_12 = new TextBuffer();

			// Tokens after index 6 are read in pairs: a one-byte marker 95 precedes a plain value,
			// marker 101 precedes encrypted data, and a ten-byte token may start the protection
			// settings.
			while (def_8 < def_4)
			{
				def_3 = _openPGPProps[def_8];
				def_15 = def_3.Length;
				if (def_15 == 1 && def_3[0] == 95)
				{
					def_8++;
					def_3 = _openPGPProps[def_8];
					def_15 = def_3.Length;
					if (_eng == _ENGINE_RSA)
					{
						// def_9 counts marker-95 values in order. RSA takes counts 2 to 5 as D, P,
						// Q and InverseQ, DSA count 4 as X, and ElGamal count 3 into c.
						if (def_9 == 2)
						{
							def_14 = DecodeValue(def_3, def_15);
							_rsaKey.D = StringHelper2.K(def_14);
						}
						else if (def_9 == 3)
						{
							def_14 = DecodeValue(def_3, def_15);
							_rsaKey.P = StringHelper2.K(def_14);
						}
						else if (def_9 == 4)
						{
							def_14 = DecodeValue(def_3, def_15);
							_rsaKey.Q = StringHelper2.K(def_14);
						}
						else if (def_9 == 5)
						{
							def_14 = DecodeValue(def_3, def_15);
							_rsaKey.InverseQ = StringHelper2.K(def_14);
						}
					}
					else if (_eng == _ENGINE_DSA && def_9 == 4)
					{
						def_14 = DecodeValue(def_3, def_15);
						_dsaKey.X = StringHelper2.K(def_14);
					}
					else if (_eng == _ENGINE_ELG && def_9 == 3)
					{
						def_14 = DecodeValue(def_3, def_15);
						_elgKey.c = StringHelper2.K(def_14);
					}
					def_9++;
				}
				else if (def_15 == 1 && def_3[0] == 101)
				{
					// Encrypted parts are gathered into def_12 in order for a single decryption
					// after the loop.
					def_8++;
					def_3 = _openPGPProps[def_8];
					def_16 = DecodeValue(def_3, def_3.Length);
					def_12.v(def_16, def_16.Length);
				}
				else if (def_15 == 4 && def_3[0] == 'c' && def_3[1] == 's' && def_3[2] == 'u' && def_3[3] == 'm')
				{
				}
				else if (def_15 == 10)
				{
					def_5 = StringHelper2.ic(def_3);
					if (TextEquals("protection", def_5))
					{
						def_6 = StringHelper2.ic(_openPGPProps[def_8 + 1]); // protection
						// A sum checksum is refused; none means nothing is encrypted, and the
						// method returns after the loop with the plain values already stored.
						if (TextEquals("sum", def_6))
						{
							def_2 = new TextBuffer();
							def_2.U("Unsupported openpgp-native checksum algorithm sum. Private key file: ");
							def_2.L(_privateKeyFile.L());
							throw new InteropException(148, def_2.L());
						}
						else if (TextEquals("none", def_6))
						{
							def_10 = true;
						}
						else
						{
							// The settings sit at fixed offsets after the protection token
							// (algorithm, iv, count, digest, salt and len at +2 to +7); def_8 += 7
							// plus the loop step moves past all of them.
							def_5 = StringHelper2.ic(_openPGPProps[def_8 + 2]); // algorithm
							def_7 = CryptoHelper2.mL(def_5);

							def_3 = _openPGPProps[def_8 + 3]; // iv
							def_16 = DecodeValue(def_3, def_3.Length);
							def_11.i(def_16, def_16.Length);

							def_3 = _openPGPProps[def_8 + 4]; // count
							def_17 = def_3;
							// Only the first byte of count is used, as a digit: "3" gives 3, and
							// "96" would give 9.
							def_15 = def_17[0] - '0';

							def_5 = StringHelper2.ic(_openPGPProps[def_8 + 5]); // digest
							int def_13 = CryptoHelper2.fA(def_5);

							def_3 = _openPGPProps[def_8 + 6]; // salt
							def_16 = DecodeValue(def_3, def_3.Length);

							def_5 = StringHelper2.ic(_openPGPProps[def_8 + 7]);
							int def_18 = StringHelper2.ip(def_5); // len
							
							def_8 += 7;

							def_.y(def_15, def_13, def_18, def_16, def_16.Length);
						}
					}
				}

				def_8++;
			}

			if (def_10)
				return;

			// 254 makes DecryptSecretData use the S2K settings and a 20-byte check value.
			int def_19 = 254;
			TextBuffer def_20 = new TextBuffer();
			// def_11 got the iv bytes through i earlier; DecryptSecretData takes the leading
			// block-size bytes of its input as the CFB start value and the rest as ciphertext.
			def_11.U(def_12.m(), def_12.K());

			TextBuffer def_21 = new TextBuffer();
			PacketBase def_22 = new PacketBase();
			try
			{
				DecryptSecretData(def_7, def_19, a1, def_, def_11.U(), def_11.c(), def_20);

				def_22.h(def_20.m(), def_20.K());
				
				// PacketBase reads the plaintext in a fixed order per algorithm, reusing def_21
				// between values; for RSA the order is D, P, Q, then InverseQ.
				if (_eng == _ENGINE_RSA)
				{
					def_22.e(def_21);
					_rsaKey.D = StringHelper2.K(def_21.m());
					def_21.i();

					def_22.e(def_21);
					_rsaKey.P = StringHelper2.K(def_21.m());
					def_21.i();

					def_22.e(def_21);
					_rsaKey.Q = StringHelper2.K(def_21.m());
					def_21.i();

					def_22.e(def_21);
					_rsaKey.InverseQ = StringHelper2.K(def_21.m());
					def_21.i();
				}
				else if (_eng == _ENGINE_DSA)
				{
					def_22.e(def_21);
					_dsaKey.X = StringHelper2.K(def_21.m());
				}
				else if (_eng == _ENGINE_ELG)
				{
					def_22.e(def_21);
					_elgKey.c = StringHelper2.K(def_21.m());
				}
			}
			catch (Exception ex)
			{
				// Any failure, a failed check included, leaves as code 123 with the inner message.
				throw new InteropException(ex, 123, CryptoHelper2.S(123, InteropException.GetFullMessage(ex)));
			}
		}

		/// <summary>
		/// Ordinal, case-sensitive comparison via string.Equals; def_ is a literal at every call
		/// site.
		/// </summary>
		private bool TextEquals(string def_, string def_2)
		{
			bool def_3 = def_.Equals(def_2);
			return def_3;
		}

		// Convert internal key to private/public key blob
		private byte[] BuildKeyBlob(bool def_)
		{
			UploadStream def_2 = new UploadStream();

			def_2.D('(');
			if (_eng == _ENGINE_RSA)
			{
				def_2.R("3:rsa(1:n");
				def_2.F(_rsaKey.Modulus.Length);
				def_2.D(':');
				def_2.U(_rsaKey.Modulus, _rsaKey.Modulus.Length);
				def_2.R(")(1:e");
				def_2.F(_rsaKey.Exponent.Length);
				def_2.D(':');
				def_2.U(_rsaKey.Exponent, _rsaKey.Exponent.Length);
				def_2.D(')');

				if (!def_)
				{
					def_2.R("(1:d");
					def_2.F(_rsaKey.D.Length);
					def_2.D(':');
					def_2.U(_rsaKey.D, _rsaKey.D.Length);
					def_2.R(")(1:p");
					def_2.F(_rsaKey.P.Length);
					def_2.D(':');
					def_2.U(_rsaKey.P, _rsaKey.P.Length);
					def_2.R(")(1:q");
					def_2.F(_rsaKey.Q.Length);
					def_2.D(':');
					def_2.U(_rsaKey.Q, _rsaKey.Q.Length);
					def_2.R(")(1:u");
					def_2.F(_rsaKey.InverseQ.Length);
					def_2.D(':');
					def_2.U(_rsaKey.InverseQ, _rsaKey.InverseQ.Length);
					def_2.D(')');
				}
			}
			else if (_eng == _ENGINE_DSA)
			{
				def_2.R("3:dsa(1:p");
				def_2.F(_dsaKey.P.Length);
				def_2.D(':');
				def_2.U(_dsaKey.P, _dsaKey.P.Length);
				def_2.R(")(1:q");
				def_2.F(_dsaKey.Q.Length);
				def_2.D(':');
				def_2.U(_dsaKey.Q, _dsaKey.Q.Length);
				def_2.R(")(1:g");
				def_2.F(_dsaKey.G.Length);
				def_2.D(':');
				def_2.U(_dsaKey.G, _dsaKey.G.Length);
				def_2.R(")(1:y");
				def_2.F(_dsaKey.Y.Length);
				def_2.D(':');
				def_2.U(_dsaKey.Y, _dsaKey.Y.Length);
				def_2.D(')');

				if (!def_)
				{
					def_2.R("(1:x");
					def_2.F(_dsaKey.X.Length);
					def_2.D(':');
					def_2.U(_dsaKey.X, _dsaKey.X.Length);
					def_2.D(')');
				}
			}
			else if (_eng == _ENGINE_ECC)
			{
				bool def_3 = false;
				byte[] def_4 = null;
				TextBuffer def_5 = null;

				def_2.R("3:ecc(5:curve");
				def_2.F(_eccInternalCurve.K());
				def_2.D(':');
				def_2.R(_eccInternalCurve.L());
				def_2.D(')');

				// When WP or WO holds, the flags list is written if present and q is a 0x40 byte
				// plus a; other curves write the bytes from g(false).
				def_3 = _eccKey.WP() || _eccKey.WO();
				if (def_3 && (_eccFlags.K() > 0))
				{
					def_2.R("(5:flags");
					def_2.F(_eccFlags.K());
					def_2.D(':');
					def_2.R(_eccFlags.L());
					def_2.D(')');
				}

				def_2.R("(1:q");
				def_5 = new TextBuffer();
				if (def_3)
				{
					def_5.D(0x40);
					def_5.Q(_eccKey.a, _eccKey.a.Length);
				}
				else
				{
					def_4 = _eccKey.g(false);
					def_5.m(def_4);
				}
				def_2.F(def_5.K());
				def_2.D(':');
				def_2.U(def_5.m(), def_5.K());
				def_2.D(')');

				if (!def_)
				{
					def_2.R("(1:d");
					// d comes from E or fku, the same fields SetKeyParameter fills for that kind
					// of curve.
					if (def_3)
					{
						def_2.F(_eccKey.E.Length);
						def_2.D(':');
						def_2.U(_eccKey.E, _eccKey.E.Length);
					}
					else
					{
						def_2.F(_eccKey.fku.Length);
						def_2.D(':');
						def_2.U(_eccKey.fku, _eccKey.fku.Length);
					}

					def_2.D(')');
				}
			}
			else if (_eng == _ENGINE_ELG)
			{
				def_2.R("3:elg(1:p");
				def_2.F(_elgKey.a.Length);
				def_2.D(':');
				def_2.U(_elgKey.a, _elgKey.a.Length);
				def_2.R(")(1:g");
				def_2.F(_elgKey.h.Length);
				def_2.D(':');
				def_2.U(_elgKey.h, _elgKey.h.Length);
				def_2.R(")(1:y");
				def_2.F(_elgKey.y.Length);
				def_2.D(':');
				def_2.U(_elgKey.y, _elgKey.y.Length);
				def_2.D(')');

				if (!def_)
				{
					def_2.R("(1:x");
					def_2.F(_elgKey.c.Length);
					def_2.D(':');
					def_2.U(_elgKey.c, _elgKey.c.Length);
					def_2.D(')');
				}
			}

			// protected-at and the other unknown properties follow the algorithm list, each as a
			// two-item list of name and value, in the order they were read.
			if (_protectedAt.K() > 0)
			{
				def_2.R("(12:protected-at");
				def_2.F(_protectedAt.K());
				def_2.D(':');
				def_2.O(_protectedAt.L(), _protectedAt.K());
				def_2.D(')');
			}

			int def_9 = _protectedKeys.L();
			if (def_9 > 0)
			{
				int def_6 = 0;
				string def_7 = null;
				for (def_6 = 0; def_6 < def_9; def_6++)
				{
					def_2.D('(');
					def_7 = _protectedKeys.D(def_6);
					def_2.F(_protectedKeys.v(def_6));
					def_2.D(':');
					def_2.O(def_7, _protectedKeys.v(def_6));
					def_2.F(_protectedValues.v(def_6));
					def_2.D(':');
					def_2.O(_protectedValues.D(def_6), _protectedValues.v(def_6));
					def_2.D(')');
				}
			}
			def_2.D(')');

			byte[] def_8 = def_2.U();
			return def_8;
		}

		private void SetEccPoint(UploadStream a1)
		{
			AssignEccPoint(_eccKey, a1);
		}

		/// <summary>
		/// A token with # at both ends has its inner a2 - 2 bytes passed to StringHelper2.rX and
		/// then iQ, so #0a0b# passes 0a0b; any other token returns a1 itself.
		/// </summary>
		private byte[] DecodeValue(byte[] a1, int a2)
		{
			string def_ = null;
			byte[] def_3 = null;

			if (a1[0] == '#' && (a1[a2 - 1] == '#'))
			{
				def_ = StringHelper2.rX(a1, 1, a2 - 2);
				def_3 = StringHelper2.iQ(def_);
			}
			else
			{
				def_3 = a1;
			}

			return def_3;
		}

		private void DecodeInto(byte[] a1, int a2, UploadStream a3)
		{
			byte[] def_ = DecodeValue(a1, a2);
			a3.Q(def_);
		}

		/// <summary>
		/// Handles the byte after a backslash in a quoted string. b, f, n, r and t become control
		/// characters, quote, backslash and slash stand for themselves, and any other byte keeps
		/// its backslash, so \q stays two bytes.
		/// </summary>
		private void AppendEscapedChar(byte a1, UploadStream a2)
		{
			switch ((char)a1)
			{
				case '"':
				case '\\':
				case '/':
				{
					a2.L(a1);
					break;
				}
				case 'b':
				{
					a2.D('\b');
					break;
				}
				case 'f':
				{
					a2.D('\f');
					break;
				}
				case 'n':
				{
					a2.D('\n');
					break;
				}
				case 'r':
				{
					a2.D('\r');
					break;
				}
				case 't':
				{
					a2.D('\t');
					break;
				}
				default:
				{
					a2.D('\\');
					a2.L(a1);
					break;
				}
			}
		}

		/// <summary>
		/// protected-at is kept apart because BuildKeyBlob writes it under its own name; every
		/// other name is added with its value at the same index of the two lists, and duplicates
		/// are kept.
		/// </summary>
		private void AddProperty(TextBuffer a1, string a2)
		{
			if (a1.rm("protected-at"))
				_protectedAt.U(a2);
			else
			{
				_protectedKeys.L(a1.L());
				_protectedValues.L(a2);
			}
		}

		/// <summary>
		/// Every field of a1 is passed through StringHelper2.K before being stored in a2.
		/// </summary>
		private static void CloneRsaParameters(System.Security.Cryptography.RSAParameters a1, ref System.Security.Cryptography.RSAParameters a2)
		{
			a2.Modulus = StringHelper2.K(a1.Modulus);
			a2.Exponent = StringHelper2.K(a1.Exponent);
			a2.D = StringHelper2.K(a1.D);
			a2.P = StringHelper2.K(a1.P);
			a2.Q = StringHelper2.K(a1.Q);
			a2.InverseQ = StringHelper2.K(a1.InverseQ);
		}

		private static void CloneDsaParameters(System.Security.Cryptography.DSAParameters a1, ref System.Security.Cryptography.DSAParameters a2)
		{
			a2.P = StringHelper2.K(a1.P);
			a2.Q = StringHelper2.K(a1.Q);
			a2.G = StringHelper2.K(a1.G);
			a2.Y = StringHelper2.K(a1.Y);
			a2.X = StringHelper2.K(a1.X);
		}

		private static void CloneElgamalParameters(ElgamalKey a1, ref ElgamalKey a2)
		{
			a2.a = StringHelper2.K(a1.a);
			a2.h = StringHelper2.K(a1.h);
			a2.c = StringHelper2.K(a1.c);
			a2.y = StringHelper2.K(a1.y);
		}

		/// <summary>
		/// a2.fkw is set first because the WO and WP tests on a2 decide which fields are carried
		/// over.
		/// </summary>
		private static void CloneEccParameters(EccKey a1, ref EccKey a2)
		{
			a2.fkw = a1.fkw;
			if (a2.WO() || a2.WP())
			{
				a2.a = StringHelper2.K(a1.a);
				a2.E = StringHelper2.K(a1.E);
			}
			else
			{
				a2.fkv = StringHelper2.K(a1.fkv);
				a2.d = StringHelper2.K(a1.d);
				a2.fku = StringHelper2.K(a1.fku);
			}
		}

		// Assign ECC public point
		public static void AssignEccPoint(EccKey a1, UploadStream a2)
		{
			if (a1.WO() || a1.WP())
			{
				if (a2.RB(0) == '@' && (a2.c() == a1.v() + 1))
				{
					a1.a = StringHelper2.c(a2.U(), 1, a2.c() - 1);
				}
				else
				{
					a1.a = StringHelper2.c(a2.U(), 0, a2.c());
				}
			}
			else
			{
				a1.c(a2.U());
			}
		}

		// Decrypt
		public static void DecryptSecretData(int a1, int a2, string a3, S2kParameters a4, byte[] a5, int a6, TextBuffer a7)
		{
			UploadStream def_ = new UploadStream();

			try
			{
				if (a2 == 0)
				{
					// With a2 of 0 nothing is decrypted: the last two bytes are the check and the
					// rest is copied as plaintext.
					def_.A(a5, a6 - 2, 2);
					a7.v(a5, a6 - 2);
				}
				else
				{
					UploadStream def_5 = new UploadStream();
					if (a2 == 254 || a2 == 255)
						a4.O(def_5, a3, CryptoHelper2.fL(a1));
					else
					{
						TextBuffer def_2 = new TextBuffer();
						CryptoHelper2.D(def_2, a3);

						BlockCipher def_3 = CryptoHelper2.w(1);
						CryptoHelper2.m(def_3, def_2.m(), def_2.K());
						CryptoHelper2.e(def_3, def_5);
					}

					// The size from U is divided by 8, so 128 gives 16; that many leading bytes of
					// a5 are the CFB start value, and the remainder is decrypted.
					int def_4 = CryptoHelper2.U(a1) / 8;
					BlockCipher def_6 = CryptoHelper2.L(a1, def_5.U(), StringHelper2.c(a5, 0, def_4), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
					a7.A(def_6.e(a5, def_4, a6 - def_4, true));

					// any specific check for mdc/sha1 is not required. hash check is sufficient.
					def_.i(a7.fO(a7.K() - ((a2 == 254) ? 20 : 2)), ((a2 == 254) ? 20 : 2));
					// fA is given the length without the check bytes, e.g. 80 when 100 bytes were
					// decrypted with a2 of 254.
					a7.fA(a7.K() - def_.c());
				}

				// A 2-byte check is compared with what CryptoHelper2.K computes from the
				// plaintext, and a 20-byte check with the result of w(2) run over it; a mismatch
				// raises code 122.
				if (def_.c() == 2)
				{
					TextBuffer def_7 = new TextBuffer();
					CryptoHelper2.K(a7.m(), a7.K(), def_7);
					if (!def_.c(def_7.m(), def_7.K()))
					{
						throw new InteropException(122, CryptoHelper2.rD(122));
					}
				}
				else
				{
					BlockCipher def_8 = CryptoHelper2.w(2);
					CryptoHelper2.m(def_8, a7.m(), a7.K());
					UploadStream def_9 = new UploadStream();
					CryptoHelper2.e(def_8, def_9);

					if (!def_9.c(def_.U(), def_.c()))
					{
						throw new InteropException(122, CryptoHelper2.rD(122));
					}
				}
			}
			catch (Exception def_10)
			{
				// Every failure, the check mismatch included, leaves as code 122 with the original
				// exception attached.
				throw new InteropException(def_10, 122, CryptoHelper2.rD(122));
			}
		}

		/// <summary>
		/// Replaces this object's state with values from a1: key fields go through the Clone
		/// helpers and tokens through StringHelper2.K. As in parsing, ElGamal is refused with code
		/// 109 when StringUtil.h is set.
		/// </summary>
		public void CopyFrom(PgpPrivateKeyImporter a1)
		{
			_eng = a1._eng;
			if (_eng == _ENGINE_RSA)
			{
				_rsaKey = new System.Security.Cryptography.RSAParameters();
				CloneRsaParameters(a1._rsaKey, ref _rsaKey);
			}
			else if (_eng == _ENGINE_DSA)
			{
				_dsaKey = new System.Security.Cryptography.DSAParameters();
				CloneDsaParameters(a1._dsaKey, ref _dsaKey);
			}
			else if (_eng == _ENGINE_ELG)
			{
				if (StringUtil.h)
				{
					throw new InteropException(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				_elgKey = new ElgamalKey();
				CloneElgamalParameters(a1._elgKey, ref _elgKey);
			}
			else if (_eng == _ENGINE_ECC)
			{
				_eccKey = new EccKey();
				CloneEccParameters(a1._eccKey, ref _eccKey);
			}
			_eccInternalCurve.rD(a1._eccInternalCurve);
			_eccFlags.rD(a1._eccFlags);
			_privateKeyFile.rD(a1._privateKeyFile);
			_protectedAt.rD(a1._protectedAt);
			_protectedKeys.m();
			_protectedValues.m();
			// Keys and values are added pairwise so their indexes stay aligned.
			for (int def_3 = 0; def_3 < a1._protectedKeys.L(); def_3++)
			{
				_protectedKeys.L(a1._protectedKeys.D(def_3));
				_protectedValues.L(a1._protectedValues.D(def_3));
			}
			_openPGPProps.Clear();
			int def_ = 0;
			byte[] def_2 = null;
			for (def_ = 0; def_ < a1._openPGPProps.Count; def_++)
			{
				def_2  = a1._openPGPProps[def_];
				_openPGPProps.Add(StringHelper2.K(def_2));
			}
		}
	}
}
