/*
 * Wraps a keyring and one current key behind a small public API. Each public operation passes an
 * operation code and boxed arguments to Execute, which dispatches to a private Do* method;
 * As4Exception failures are reported to the listener and rethrown. ApplyOption reads and writes
 * the editor's settings by option name, and DoCreateKey, DoAddSubkey and the signing methods use
 * those settings. Callbacks from the keyring and key records come back through the overridden
 * members. They turn results into level-filtered log text, listener notifications and
 * tab-separated rows in outputBuffer, which the listing methods return. notationsDirty tells
 * GetKeyNotations when to re-read the current key's notations.
 */
using System;
using System.IO;

namespace QueryRewriting
{
	///
	/// <exclude/>
	///
	internal sealed class KeyEditor : RecordSourceBase
	{
		/// <summary>
		/// The key every Do* operation acts on. Only the constructor and SetCurrentKey assign it,
		/// and both supply a non-null Record.
		/// </summary>
		private Record currentKey;

		/// <summary>
		/// Holds the last text passed to ApplyKeySelection, for GetKeyBufferText. LoadKeyBlocks and
		/// DoReset reset it through v().
		/// </summary>
		private TextBuffer keyBuffer = new TextBuffer();
		private KeyringManager keyring = new KeyringManager();
		/// <summary>
		/// Collects the rows that AppendRow writes. DoListKeys, DoListSignatures and DoListSubkeys
		/// reset it first and then return its text, so each listing holds only its own rows.
		/// </summary>
		private TextBuffer outputBuffer = new TextBuffer();
		/// <summary>
		/// Receives the armored revocation that DoRevokeKey builds, and is reset at the start of
		/// each revocation.
		/// </summary>
		private TextBuffer revocationBuffer = new TextBuffer();

		/// <summary>
		/// Bit lengths for key generation. A subKeyLength of 0 or less means the subkey uses
		/// publicKeyLength. With the defaults, 0 and 3072, the subkey gets 3072.
		/// </summary>
		private int publicKeyLength;
		private int subKeyLength;

		/// <summary>
		/// Usage flags for the primary key and for added subkeys. DoCreateKey also passes keyUsage
		/// masked with 12, so the default of 15 gives 12.
		/// </summary>
		private int keyUsage;
		private int subkeyUsage;

		private TextBuffer signatureHashAlgorithm = new TextBuffer();
		private TextBuffer keyEncryptionAlgorithm = new TextBuffer();
		private TextBuffer publicKeyAlgorithm = new TextBuffer();
		private TextBuffer subKeyAlgorithm = new TextBuffer();
		private TextBuffer curve = new TextBuffer();
		private TextBuffer subkeyCurve = new TextBuffer();
		/// <summary>
		/// Validity for new keys and subkeys, passed through CryptoUtil.t before use.
		/// </summary>
		private int keyValidityTime;

		/// <summary>
		/// Threshold for every message: Delete logs at 1 or more, Rename, Update and Report at 2 or
		/// more, Reset at 3 or more, and level 3 also selects the detailed forms in Update and
		/// Report.
		/// </summary>
		private int logLevel;
		private bool importAllKeys;

		private TextBuffer publicKeyringFile = new TextBuffer();
		private TextBuffer secretKeyringFile = new TextBuffer();

		/// <summary>
		/// When true, DoCreateKey and SelectHashAlgorithm may replace signatureHashAlgorithm with
		/// one chosen from the key, and log the change.
		/// </summary>
		private bool autoSelectHashAlgorithm;
		private bool createRsaSubkeyForEncrypt;
		private bool allowEmptyPassword;
		private bool passphraseOption;
		private bool useArgon2;
		/// <summary>
		/// Passed to GenerateKey only when useArgon2 is true. DoCreateKey then requires
		/// MemoryExponent to be from 3 to 31.
		/// </summary>
		private Argon2Parameters argon2Parameters = new Argon2Parameters();

		/// <summary>
		/// Used by DoRevokeKey. When read back through ApplyOption, RevocationCode and
		/// RevocationReason come from the current key, not from these fields.
		/// </summary>
		private int revocationCode;
		private TextBuffer revocationReason = new TextBuffer();

		/// <summary>
		/// Passed on to user id signing, revocation and revoker appointment. Defaults to 2 in the
		/// constructor.
		/// </summary>
		private int keySelectionMethod;

		/// <summary>
		/// Value 1 selects the pubring.gpg and secring.gpg default names. Any other value selects
		/// pubring.kbx and private-keys-v1.d. DoSaveKeyring passes whether it equals 2.
		/// </summary>
		private int keyringFormat;

		private int keyBoxProtectionMode;

		private int keyVersion;

		/// <summary>
		/// signatureNotations is the editor's own list, filled through the SignatureNotation
		/// options and applied before each signing step. keySignatureNotations caches the current
		/// key's notations for the read-only KeySignatureNotation options.
		/// </summary>
		private AssertionList signatureNotations = new AssertionList();
		/// <summary>
		/// Set whenever the current key changes or is re-signed, so that the next GetKeyNotations
		/// call reloads keySignatureNotations.
		/// </summary>
		private bool notationsDirty;
		private AssertionList keySignatureNotations = new AssertionList();

		/// <summary>
		/// Stays null unless the first constructor argument implements IKeyEventListener. Every
		/// Notify* method and EmitMessage then does nothing.
		/// </summary>
		private IKeyEventListener listener = null;

		/// <summary>
		/// The second argument goes to the base class. Defaults are set before the keyring gets
		/// this editor as its listener, and a fresh Record with both registrations becomes the
		/// first current key.
		/// </summary>
		public KeyEditor(object b, object m) : base(m)
		{
			if (b is IKeyEventListener)
			{
				listener = (IKeyEventListener)b;
			}
			InitDefaults();

			keyring.SetListener(this);


			currentKey = new Record();
			currentKey.Wm(this);
			currentKey.WY(this);
			keySelectionMethod = 2;
			keyringFormat = 1;
			keyBoxProtectionMode = 0;
		}


		public Record GetCurrentKey()
		{
			return currentKey;
		}

		public void SetCurrentKey(Record key)
		{
			// Null is replaced by a fresh Record, so currentKey is never null. Each new key is
			// handed this editor through Wm and WY, just as the constructor does. The notations
			// are marked dirty because the cached list belonged to the previous key.
			this.currentKey = key != null ? key : new Record();
			currentKey.Wm(this);
			currentKey.WY(this);
			notationsDirty = true;
		}

		public string GetKeyBufferText()
		{
			return keyBuffer.L();
		}

		public void ApplyKeySelection(string keyData)
		{
			// The keyring is cleared before every selection, so keys from an earlier selection
			// never mix with the new one.
			keyring.ClearKeys(); // clear keys in keyring

			// When CryptoUtil.iH accepts keyData and both keyring file buffers report q() of 0,
			// there is nothing to load and the current key is reset. Otherwise the keyring is
			// loaded and the key found by the selector "*" becomes current.
			if (CryptoUtil.iH(keyData) && publicKeyringFile.q() == 0 && secretKeyringFile.q() == 0)
			{
				SetCurrentKey(null);
			}
			else
			{
				keyring.LoadKeyring(keyData, publicKeyringFile.L(), secretKeyringFile.L());
				SetCurrentKey(keyring.FindKey("*"));
			}

			// The key data is stored after loading, in both branches, so GetKeyBufferText reflects
			// the last call even when it reset the key.
			keyBuffer.k(keyData);
		}

		public void LoadKeyBlocks(byte[] publicData, int publicLength, byte[] secretData, int secretLength)
		{
			keyring.ClearKeys(); // clear keys in keyring
			keyBuffer.v();

			// Only when both lengths are 0 is the current key reset. A single non-empty block is
			// enough to load and reselect with "*".
			if (publicLength == 0 && secretLength == 0)
			{
				SetCurrentKey(null);
			}
			else
			{
				keyring.LoadKeyData(publicData, publicLength, secretData, secretLength);
				SetCurrentKey(keyring.FindKey("*"));
			}
		}

		public int GetKeySelectionMethod()
		{
			return keySelectionMethod;
		}

		public void SetKeySelectionMethod(int method)
		{
			keySelectionMethod = method;
		}

		public int GetCurrentKeyIndex()
		{
			// Reported by ApplyOption under the name CurrentKeyPrimaryKeyUsageFlags.
			return currentKey.ij();
		}

		public string ListKeys()
		{
			return Execute(0, null);
		}

		public void LoadKeyring(string fileName)
		{
			Execute(1, new object[] { fileName });
		}

		public void ImportKey(string fileName, string userId)
		{
			Execute(2, new object[] { fileName, userId });
		}

		public void ImportKeyBytes(byte[] data, string userId)
		{
			// Reads data.Length before Execute runs, so the length is fixed when the call is made.
			Execute(16, new object[] { data, data.Length, userId });
		}

		public void RemoveKey(string userId)
		{
			Execute(3, new object[] { userId });
		}

		public void CreateKey(string userId, string passphrase)
		{
			Execute(4, new object[] { userId, passphrase });
		}

		public void AddSubkey()
		{
			Execute(19, null);
		}

		public void SelectKey(string keyData)
		{
			Execute(14, new object[] { keyData });
		}

		public void ImportKeyBlocks(byte[] publicData, byte[] secretData)
		{
			// A null array is sent as length 0, so passing two nulls ends in LoadKeyBlocks
			// resetting the current key.
			Execute(20, new object[] { publicData, (publicData == null ? 0 : publicData.Length), secretData, (secretData == null ? 0 : secretData.Length) });
		}

		public void AddUserId(string userId)
		{
			Execute(5, new object[] { userId });
		}

		public void ExportSecretKey(string fileName, bool armor)
		{
			Execute(6, new object[] { fileName, armor });
		}

		public void SignUserId(string userId, string issuerId)
		{
			Execute(7, new object[] { userId, issuerId });
		}


		public void SetKeyValidity(int validity)
		{
			Execute(8, new object[] { validity });
		}

		public void SetPassphrase(string passphrase)
		{
			Execute(9, new object[] { passphrase });
		}

		public void ExportPublicKey(string fileName, bool armor)
		{
			Execute(10, new object[] { fileName, armor });
		}

		public string ListSignatures()
		{
			return Execute(11, null);
		}

		public string ListSubkeys()
		{
			return Execute(12, null);
		}

		public bool VerifyPassphrase(string passphrase)
		{
			// Execute returns "TRUE" from DoVerifyPassphrase on success and "" otherwise, so any
			// non-empty result counts as valid.
			String phrase = Execute(15, new object[] { passphrase });
			bool isValid = (phrase.Length > 0);
			return isValid;
		}

		public string RevokeKey(string keyId)
		{
			return Execute(17, new object[] { keyId });
		}

		public void AddRevoker(string revokerId)
		{
			Execute(18, new object[] { revokerId });
		}

		public void ResetKeyring()
		{
			Execute(13, null);
		}


		/// <summary>
		/// Each named branch returns the stored value as text when option.q() holds and otherwise
		/// stores the option's value and falls through to return "". Several names are readable
		/// only, because their condition also requires option.q(); for other input they fall to the
		/// base class. Names matched by no branch go to base.ApplyOption.
		/// </summary>
		protected internal override string ApplyOption(ConfigReader2 option)
		{
			if (option.k("PublicKeyLength"))
			{
				if (option.q())
				{
					return "" + this.publicKeyLength;
				}
				this.publicKeyLength = option.E();
			}
			else if (option.k("DSAPublicSubKeyLength") || option.k("SubKeyLength"))
			{
				if (option.q())
				{
					return "" + subKeyLength;
				}
				subKeyLength = option.E();
			}
			else if (option.k("KeyUsage"))
			{
				if (option.q())
				{
					return "" + this.keyUsage;
				}
				this.keyUsage = option.E();
			}
			else if (option.k("SubkeyUsage"))
			{
				if (option.q())
				{
					return "" + subkeyUsage;
				}
				subkeyUsage = option.E();
			}
			else if (option.q() && option.k("CurrentKeyPrimaryKeyUsageFlags"))
			{
				return "" + this.GetCurrentKeyIndex();
			}
			else if (option.k("PublicKeySignatureHashAlgorithm"))
			{
				if (option.q())
				{
					return signatureHashAlgorithm.L();
				}
				signatureHashAlgorithm.k(option.k());
			}
			else if (option.k("KeyEncryptionAlgorithm"))
			{
				if (option.q())
				{
					return keyEncryptionAlgorithm.L();
				}
				keyEncryptionAlgorithm.k(option.k());
			}
			else if (option.k("PublicKeyAlgorithm"))
			{
				if (option.q())
				{
					return publicKeyAlgorithm.L();
				}
				publicKeyAlgorithm.k(option.k());
			}
			else if (option.k("SubKeyAlgorithm"))
			{
				if (option.q())
				{
					return subKeyAlgorithm.L();
				}
				subKeyAlgorithm.k(option.k());
			}
			else if (option.k("Curve"))
			{
				if (option.q())
				{
					return curve.L();
				}
				curve.k(option.k());
			}
			else if (option.k("SubkeyCurve"))
			{
				if (option.q())
				{
					return subkeyCurve.L();
				}
				subkeyCurve.k(option.k());
			}
			else if (option.k("KeyValidityTime"))
			{
				if (option.q())
				{
					return "" + keyValidityTime;
				}
				keyValidityTime = option.E();
			}
			else if (option.k("RawKeyData") && option.q())
			{
				TextBuffer buffer;
				buffer = new TextBuffer();
				DumpRawKeyData(buffer);
				return buffer.L();
			}
			else if (option.k("ImportAllKeys"))
			{
				if (option.q())
				{
					return "" + importAllKeys;
				}
				importAllKeys = option.W();
			}
			else if (option.k("PublicKeyringFile"))
			{
				if (option.q())
				{
					return GetPublicKeyringFile();
				}
				SetPublicKeyringFile(option.k());
			}
			else if (option.k("SecretKeyringFile"))
			{
				if (option.q())
				{
					return GetSecretKeyringFile();
				}
				SetSecretKeyringFile(option.k());
			}
			else if (option.k("VersionHeader"))
			{
				if (option.q())
				{
					return CryptoUtil.i();
				}
				CryptoUtil.i(option.k());
			}
			else if (option.k("KeyIdLength"))
			{
				if (option.q())
				{
					return "" + CryptoUtil.h;
				}
				// Any value except 4 is stored as 8. For example, 16 becomes 8 and 4 stays 4.
				CryptoUtil.h = (option.E() == 4 ? 4 : 8);
			}
			else if (option.k("KeyPreferredSymmetricAlgorithms") && option.q())
			{
				TextBuffer buffer;
				buffer = new TextBuffer();
				GetCurrentKey().UY(buffer);
				// Each of these four read-only branches fills a buffer from the current key and
				// formats it with a different first argument to CryptoUtil.iH: 11, 39, 21 or 22.
				return CryptoUtil.iH(11, buffer.M());
			}
			else if (option.k("KeyPreferredAEADAlgorithms") && option.q())
			{
				TextBuffer buffer;
				buffer = new TextBuffer();
				GetCurrentKey().UE(buffer);
				return CryptoUtil.iH(39, buffer.M());
			}
			else if (option.k("KeyPreferredHashAlgorithms") && option.q())
			{
				TextBuffer buffer;
				buffer = new TextBuffer();
				GetCurrentKey().Ur(buffer);
				return CryptoUtil.iH(21, buffer.M());
			}
			else if (option.k("KeyPreferredCompressionAlgorithms") && option.q())
			{
				TextBuffer buffer;
				buffer = new TextBuffer();
				GetCurrentKey().Ux(buffer);
				return CryptoUtil.iH(22, buffer.M());
			}
			else if (option.k("LogLevel"))
			{
				if (option.q())
				{
					return "" + logLevel;
				}
				logLevel = option.E();
			}
			else if (option.k("PreferredSymmetricAlgorithms"))
			{
				if (option.q())
				{
					return StringHelper.qu(StringHelper.W(8, CryptoUtil.N()));
				}
				// The option text is parsed and converted the same way for all four
				// preferred-algorithm lists, and the resulting array and its length go to the
				// matching CryptoUtil setter.
				byte[] algorithms = StringHelper.G(8, StringHelper.qL(option.k()));
				CryptoUtil.i(algorithms, algorithms.Length);
			}
			else if (option.k("PreferredAEADAlgorithms"))
			{
				if (option.q())
				{
					return StringHelper.qu(StringHelper.W(8, CryptoUtil.D()));
				}
				byte[] algorithms = StringHelper.G(8, StringHelper.qL(option.k()));
				// The AEAD list must have an even number of bytes, so a 3-byte result throws code
				// 125 before anything is stored.
				if (algorithms.Length % 2 != 0)
				{
					throw new As4Exception(125, "Invalid preferred AEAD algorithms.");
				}

				CryptoUtil.N(algorithms, algorithms.Length);
			}
			else if (option.k("PreferredHashAlgorithms"))
			{
				if (option.q())
				{
					return StringHelper.qu(StringHelper.W(8, CryptoUtil.G()));
				}
				byte[] algorithms = StringHelper.G(8, StringHelper.qL(option.k()));
				CryptoUtil.t(algorithms, algorithms.Length);
			}
			else if (option.k("PreferredCompressionAlgorithms"))
			{
				if (option.q())
				{
					return StringHelper.qu(StringHelper.W(8, CryptoUtil.B()));
				}
				byte[] algorithms = StringHelper.G(8, StringHelper.qL(option.k()));
				CryptoUtil.D(algorithms, algorithms.Length);
			}
			else if (option.k("AutoSelectDSASignatureHashAlgorithm") || option.k("EnsureValidDSASignatureHashAlgorithm"))
			{
				if (option.q())
				{
					return "" + autoSelectHashAlgorithm;
				}
				autoSelectHashAlgorithm = option.W();
			}
			else if (option.k("CreateRsaSubkeyForEncrypt"))
			{
				if (option.q())
				{
					return "" + createRsaSubkeyForEncrypt;
				}
				createRsaSubkeyForEncrypt = option.W();
			}
			else if (option.k("AllowEmptyPassword"))
			{
				if (option.q())
				{
					return "" + allowEmptyPassword;
				}
				allowEmptyPassword = option.W();
			}
			else if (option.k(""))
			{
				if (option.q())
				{
					return "" + passphraseOption;
				}
				passphraseOption = option.W();
			}
			else if (option.k("UseArgon2"))
			{
				if (option.q())
				{
					return "" + useArgon2;
				}
				// Switching Argon2 on is refused while FIPS mode is on. Switching it off is always
				// accepted.
				if (EmptyArrays.isFipsEnabled && option.W())
				{
					throw new As4Exception(9999, "Argon2 is not supported in FIPS mode.");
				}
				useArgon2 = option.W();
			}
			else if (option.k("Argon2Iterations"))
			{
				if (option.q())
				{
					return "" + argon2Parameters.Iterations;
				}
				argon2Parameters.Iterations = option.E();
			}
			else if (option.k("Argon2Parallelism"))
			{
				if (option.q())
				{
					return "" + argon2Parameters.Parallelism;
				}
				argon2Parameters.Parallelism = option.E();
			}
			else if (option.k("Argon2MemorySizeExp"))
			{
				if (option.q())
				{
					return "" + argon2Parameters.MemoryExponent;
				}
				argon2Parameters.MemoryExponent = option.E();
			}
			else if (option.k("Revoker") && option.q())
			{
				return GetCurrentKey().il();
			}
			else if (option.k("RevocationCode"))
			{
				if (option.q())
				{
					return "" + GetCurrentKey().iO();
				}
				revocationCode = option.E();
			}
			else if (option.k("RevocationReason"))
			{
				if (option.q())
				{
					return GetCurrentKey().ip();
				}
				revocationReason.k(option.k());
			}
			else if (option.k("UseFIPSCompliantAPI"))
			{
				if (option.q())
				{
					return base.ApplyOption(option);
				}

				// The base class is called only when the requested state differs from the current
				// one, so setting the same state twice has no effect. After enabling FIPS, an
				// "automatic" public key algorithm becomes "ECDSA".
				if (EmptyArrays.isFipsEnabled != option.W())
				{
					base.ApplyOption(option);

					if (EmptyArrays.isFipsEnabled)
					{
						ApplyFipsAlgorithm();
					}
				}
			}
			else if (option.k("ContinueOnInvalidKey"))
			{
				if (option.q())
				{
					return "" + keyring.IsLenient();
				}
				// Sets how the keyring behaves with keys it cannot use.
				keyring.SetLenient(option.W());
			}
			else if (option.k("KeySelectionMethod"))
			{
				if (option.q())
				{
					return "" + GetKeySelectionMethod();
				}

				SetKeySelectionMethod(option.E());
			}
			else if (option.k("KeyringFormat"))
			{
				if (option.q())
				{
					return "" + keyringFormat;
				}

				keyringFormat = option.E();
			}
			else if (option.k("KeyBoxProtectionMode"))
			{
				if (option.q())
				{
					return "" + keyBoxProtectionMode;
				}
				keyBoxProtectionMode = option.E();
			}
			else if (option.k("KeyVersion"))
			{
				if (option.q())
				{
					return "" + keyVersion;
				}
				keyVersion = option.E();
			}
			else if (option.k("SignatureNotationCount"))
			{
				if (option.q())
				{
					return "" + signatureNotations.Count;
				}
				// SetNotationCount resizes the list, keeping existing entries. Name and value then
				// address entries by option.o(), and GetNotation throws on an index outside the
				// range.
				SetNotationCount(option.E());
			}
			else if (option.k("SignatureNotationName"))
			{
				int index = option.o();
				if (option.q())
				{
					return this.GetNotation(index).GetName();
				}
				this.GetNotation(index).SetName(option.k());
			}
			else if (option.k("SignatureNotationValue"))
			{
				int index = option.o();
				if (option.q())
				{
					return this.GetNotation(index).GetValue();
				}
				this.GetNotation(index).SetValue(option.k());
			}
			else if (option.k("KeySignatureNotationCount") && option.q())
			{
				// The key-side notation options read through GetKeyNotations, which reloads from
				// the current key only when notationsDirty is set.
				return this.GetKeyNotations().Count + "";
			}
			else if (option.k("KeySignatureNotationName") && option.q())
			{
				return this.GetKeyNotation(option.o()).GetName();
			}
			else if (option.k("KeySignatureNotationValue") && option.q())
			{
				return this.GetKeyNotation(option.o()).GetValue();
			}
			else return base.ApplyOption(option);

			return "";
		}

		/// <summary>
		/// Dispatches on the operation code. Codes with no case return "" and do nothing. Only
		/// As4Exception is caught: it is reported through ReportError with the exception's N() and
		/// t() values and then thrown again from finally. Other exceptions pass through unreported.
		/// </summary>
		private string Execute(int operation, object[] args)
		{
			string result = "";

			As4Exception error = null;
			try
			{
				switch (operation)
				{
					case 0:
						result = DoListKeys();
						break;
					case 1:
						DoSaveKeyring((string)args[0]);
						break;
					case 14:
						ApplyKeySelection((string)args[0]);
						break;

					case 20:
						// Code 20 runs LoadKeyBlocks, while code 16 imports bytes through
						// DoImportKeyBytes; the two are separate paths.
						LoadKeyBlocks((byte[])args[0], (int)args[1], (byte[])args[2], (int)args[3]);
						break;

					case 2:
						DoImportKey((string)args[0], (string)args[1]);
						break;

					case 16:
						DoImportKeyBytes((byte[])args[0], (int)args[1], (string)args[2]);
						break;

					case 3:
						DoRemoveKey((string)args[0]);
						break;

					case 4:
						DoCreateKey((string)args[0], (string)args[1]);
						break;

					case 19:
						DoAddSubkey();
						break;

					case 5:
						DoAddUserId((string)args[0]);
						break;

					case 6:
						DoExportSecretKey((string)args[0], (bool)args[1]);
						break;

					case 7:
						DoSignUserId((string)args[0], (string)args[1]);
						break;

					case 8:
						DoSetKeyValidity((int)args[0]);
						break;

					case 9:
						DoSetPassphrase((string)args[0]);
						break;

					case 10:
						DoExportPublicKey((string)args[0], (bool)args[1]);
						break;

					case 11:
						result = DoListSignatures();
						break;

					case 12:
						result = DoListSubkeys();
						break;

					case 13:
						DoReset();
						break;

					case 15:
						result = DoVerifyPassphrase((string)args[0]);
						break;

					case 17:
						result = DoRevokeKey((string)args[0]);
						break;

					case 18:
						DoAddRevoker((string)args[0]);
						break;
				}
			}
			catch (As4Exception ex)
			{
				error = ex;
			}
			finally
			{
				if (error != null)
				{
					ReportError(error.N(), error.t());

					throw error;
				}
			}

			return result;
		}

		private string DoListKeys()
		{
			// Clearing first means the returned text holds only rows that ReportKeyFound appends
			// during this loop.
			outputBuffer.v();

			Delete("Listing keys from current keyring");

			TextBuffer userIdText = new TextBuffer();
			TextBuffer keyIdText = new TextBuffer();
			TextBuffer fingerprintText = new TextBuffer();

			AssertionList keys;
			keys = keyring.GetKeys();
			int index = 0;
			while (index < keys.Count)
			{
				Record key = (Record)keys[index];

				userIdText.v();
				keyIdText.v();
				fingerprintText.v();
				key.z(userIdText);
				key.E(keyIdText);
				key.A(fingerprintText);
				bool hasSecretKey = key.iN();
				// The key id text is passed through CryptoUtil.Y together with key.iY() before it
				// is reported.
				CryptoUtil.Y(keyIdText, key.iY());
				// ReportKeyFound both notifies the listener and appends a tab-separated row to
				// outputBuffer, which forms the string this method returns.
				ReportKeyFound(userIdText.L(), keyIdText.L(), fingerprintText.L(), hasSecretKey, key.B(), key.ie(), key.t());
				Update(key, true, true);
				index++;
			}

			Delete("Finished key listing");

			return outputBuffer.L();
		}

		private void DoSaveKeyring(string fileName)
		{
			// Unset keyring file names are resolved to the format's default names here, and the
			// format flag is true only for keyringFormat 2.
			keyring.SaveKeyring(fileName, GetPublicKeyringFile(), GetSecretKeyringFile(), (keyringFormat == 2), keyBoxProtectionMode);
		}

		private void DoImportKey(string fileName, string userId)
		{
			TextBuffer selector = new TextBuffer();

			selector.k(userId);

			// The selector buffer is handed to ImportKey and read back afterwards, so the key that
			// becomes current is found with whatever the selector holds after the import.
			keyring.ImportKey(fileName, publicKeyringFile.L(), secretKeyringFile.L(), selector, importAllKeys);
			SetCurrentKey(keyring.FindKey(selector.L()));

			if (currentKey != null)
			{
				Rename("Current key:");
				Update(currentKey, true, true);
			}
		}

		private void DoImportKeyBytes(byte[] data, int length, string userId)
		{
			TextBuffer selector = new TextBuffer();

			selector.k(userId);

			keyring.ImportKeyData(data, length, selector, importAllKeys);
			SetCurrentKey(keyring.FindKey(selector.L()));

			if (currentKey != null)
			{
				Rename("Current key:");
				Update(currentKey, true, true);
			}
		}

		private void DoRemoveKey(string userId)
		{
			// Whether the key being removed is the current one is checked before deletion, because
			// after DeleteKey the match can no longer be tested. In that case the key found with
			// "*" becomes current.
			bool isCurrent = false;

			if (currentKey != null)
			{
				isCurrent = currentKey.Wf(userId) || currentKey.WV(userId);
			}

			keyring.DeleteKey(userId);

			if (isCurrent)
			{
				SetCurrentKey(keyring.FindKey("*"));
			}
		}

		private void DoCreateKey(string userId, string passphrase)
		{
			TextBuffer hashAlgorithm = new TextBuffer();

			Delete("Starting to create key");
			// A working copy of the configured hash name, so the automatic choice below never
			// changes signatureHashAlgorithm itself.
			hashAlgorithm.IE(signatureHashAlgorithm);

			// In FIPS mode an "automatic" algorithm is turned into "ECDSA" before the
			// version-based choice below, so that choice only applies outside FIPS mode.
			if (EmptyArrays.isFipsEnabled)
			{
				ApplyFipsAlgorithm();
			}

			string algorithm = publicKeyAlgorithm.L();
			// An automatic algorithm follows the key version: 3 gives RSA, 4 (the default) gives
			// EdDSA, and any other version gives Ed25519.
			if (publicKeyAlgorithm.IB("automatic"))
			{
				if (keyVersion == 3)
				{
					algorithm = "RSA";
				}
				else if (keyVersion == 4)
				{
					algorithm = "EdDSA";
				}
				else
				{
					algorithm = "Ed25519";
				}
			}

			if (autoSelectHashAlgorithm)
			{
				// The bit count starts at 160. For algorithm ids 19, 22, 27 and 28 it comes from
				// the curve, and otherwise a key length of 2048 or more raises it to 256. With the
				// defaults of EdDSA and 3072 bits, the curve decides.
				int hashBits = 160;
				byte algorithmId = CryptoUtil.Nt(algorithm);
				if (algorithmId == 19 || algorithmId == 22 || algorithmId == 27 || algorithmId == 28)
				{
					int curveId = CryptoUtil.iV(algorithmId, curve.L());

					hashBits = CryptoUtil.im(curveId);
				}
				else if (this.publicKeyLength >= 2048)
				{
					hashBits = 256;
				}

				hashAlgorithm.k(CryptoUtil.NV(CryptoUtil.t(algorithm, hashBits, CryptoUtil.Ni(hashAlgorithm.L()))));
				// The change is logged only when the chosen hash name differs from the configured
				// one.
				if (!hashAlgorithm.IB(signatureHashAlgorithm.L()))
				{
					TextBuffer message = new TextBuffer();
					message.k("Auto change signature hash algorithm to \"");
					message.B(hashAlgorithm.L());
					message.B("\"");
					Delete(message.L());
				}
			}

			if (useArgon2)
			{
				if (EmptyArrays.isFipsEnabled)
				{
					throw new As4Exception(124, "Argon2 is not supported in FIPS mode.");
				}
				// For example, an exponent of 2 or 32 is rejected with code 124, while 3 and 31
				// are accepted.
				if (argon2Parameters.MemoryExponent < 3 || argon2Parameters.MemoryExponent > 31)
				{
					throw new As4Exception(124, "Invalid Argon2 Memory size exponent.");
				}
			}

			int usageFlags = keyUsage & 12;
			// The subkey length falls back to publicKeyLength when subKeyLength is 0 or less.
			// Argon2 settings are passed only when enabled, and the editor's signature notations
			// go with the new key, which becomes current.
			Record key = keyring.GenerateKey(keyVersion, userId, passphrase, publicKeyLength, subKeyLength > 0 ? subKeyLength : publicKeyLength, keyUsage, hashAlgorithm.L(), keyEncryptionAlgorithm.L(), algorithm, curve.L(), subKeyAlgorithm.L(), subkeyCurve.L(), usageFlags, CryptoUtil.t(keyValidityTime), createRsaSubkeyForEncrypt, allowEmptyPassword, useArgon2 ? argon2Parameters : null, signatureNotations);
			SetCurrentKey(key);
		}


		private void DoAddSubkey()
		{
			TextBuffer message = new TextBuffer();

			message.k("Adding subkey to current key.");
			Delete(message.L());

			if (EmptyArrays.isFipsEnabled)
			{
				ApplyFipsAlgorithm();
			}

			// Each operation that changes the key checks the current key and the availability of
			// its secret key before doing any work. The hash choice comes after these checks
			// because it reads from currentKey.
			if (currentKey == null)
			{
				throw new As4Exception(114, "The key is empty.");
			}
			if (currentKey.iN() == false)
			{
				throw new As4Exception(114, "The secret key is not available in the current key.");
			}

			byte hashAlgorithm = SelectHashAlgorithm(message);

			// The subkey uses the subkey algorithm, curve and usage, with the same length fallback
			// as DoCreateKey.
			currentKey.N(subKeyAlgorithm.L(), subkeyCurve.L(), (subKeyLength > 0 ? subKeyLength : publicKeyLength), subkeyUsage, CryptoUtil.t(keyValidityTime), hashAlgorithm);
		}


		private void DoAddUserId(string userId)
		{
			TextBuffer message = new TextBuffer();

			message.k("Adding user id \"");
			message.B(userId);
			message.B("\" to current key");
			Delete(message.L());


			if (currentKey == null)
			{
				throw new As4Exception(114, "The key is empty.");
			}
			if (currentKey.iN() == false)
			{
				throw new As4Exception(114, "The secret key is not available in the current key.");
			}

			byte hashAlgorithm = SelectHashAlgorithm(message);

			// The user id is validated only after the hash algorithm has been chosen, so an
			// unsupported hash fails first with code 126.
			if (CryptoUtil.ie(userId) == false)
			{
				throw new As4Exception(121, CryptoUtil.iK(121));
			}

			// The editor's notations are applied to the key before the self-signature is made.
			// Afterwards the cached key notations are marked stale.
			ApplyNotations(currentKey);

			currentKey.F(userId, hashAlgorithm);
			notationsDirty = true;

			Rename("Current key:");
			Update(currentKey, true, true);

			Delete("The user id is added to current key");
		}

		private void DoExportSecretKey(string fileName, bool armor)
		{
			TextBuffer message = new TextBuffer();

			message.k("Exporting current secret key to \"");
			message.B(fileName);
			message.B("\" ");
			message.B(armor ? "with" : "without");
			message.B(" ASCII armor");
			Delete(message.L());


			if (currentKey == null)
			{
				throw new As4Exception(114, "The key is empty.");
			}
			if (currentKey.iN() == false)
			{
				throw new As4Exception(114, "The secret key is not available in the current key.");
			}

			TextBuffer keyData = new TextBuffer();
			Rename("Exporting current key");

			// The secret key is exported as the packets from currentKey.im(). ArmorEncoder below
			// gets 2 here and 1 for public keys and revocations.
			currentKey.iU();
			KeyPacketCodec.u(currentKey.im(), keyData);
			Update(currentKey, true, true);

			if (armor)
			{
				TextBuffer armored = new TextBuffer();
				Rename("Starting ASCII armor encoding");
				ArmorEncoder.k(armored, keyData.M(), keyData.q(), 2);
				// When armor is on, the armored text replaces the raw packet data, so only one
				// form is ever written.
				keyData.IE(armored);
				Rename("Finished ASCII armor encoding");
			}

			WriteToFile(fileName, keyData);

			Delete("Finished exporting secret key");
		}

		private void DoSignUserId(string userId, string issuerId)
		{
			TextBuffer message = new TextBuffer();

			message.k("Signing user id \"");
			message.B(userId);
			message.B("\" of current key by key \"");
			message.B(issuerId);
			message.B("\"");
			Delete(message.L());

			if (currentKey == null)
			{
				throw new As4Exception(114, "The key is empty.");
			}

			TextBuffer selector = new TextBuffer();
			byte hashAlgorithm = SelectHashAlgorithm(message);

			selector.k(userId);
			// A user id of "*" skips the existence check and is passed unchanged to the signing
			// call.
			if (selector.z("*") == false && currentKey.Wf(userId) == false)
			{
				throw new As4Exception(114, "The UserId does not exist in the current key.");
			}

			Record issuer = keyring.FindKey(issuerId);
			// The issuer must come from the keyring and pass the same iN() test that the current
			// key must pass elsewhere. The issuer is then given this editor through Wm and WY,
			// like a current key.
			if (issuer == null || issuer.iN() == false)
			{
				throw new As4Exception(114, "The secret key is not available in the issuer key.");
			}
			Rename("Issuer key:");
			Update(issuer, true, true);

			ApplyNotations(currentKey);
			issuer.Wm(this);
			issuer.WY(this);
			currentKey.u(userId, issuer, hashAlgorithm, keySelectionMethod);
			notationsDirty = true;

			Rename("Current key:");
			Update(currentKey, true, true);

			Delete("Finished signing user id");
		}
		private void DoSetKeyValidity(int validity)
		{
			if (currentKey == null)
			{
				throw new As4Exception(114, "The key is empty.");
			}
			if (currentKey.iN() == false)
			{
				throw new As4Exception(114, "The secret key is not available in the current key.");
			}

			ApplyNotations(currentKey);

			// The new validity is passed through CryptoUtil.t, the same conversion used for
			// keyValidityTime, and the re-signed key marks the notations stale.
			currentKey.WW(CryptoUtil.t(validity));
			notationsDirty = true;

			Rename("Current key:");
			Update(currentKey, true, true);
		}

		private void DoSetPassphrase(string passphrase)
		{
			// The passphrase is checked before the key, so a rejected passphrase fails with code
			// 122 even when there is no usable key.
			if (allowEmptyPassword == false && CryptoUtil.iH(passphrase))
			{
				throw new As4Exception(122, CryptoUtil.iK(122));
			}

			if (currentKey == null)
			{
				throw new As4Exception(114, "The key is empty.");
			}
			if (currentKey.iN() == false)
			{
				throw new As4Exception(114, "The secret key is not available in the current key.");
			}

			// passphraseOption is passed along with the passphrase.
			currentKey.E(passphrase, passphraseOption);
		}

		private void DoExportPublicKey(string fileName, bool armor)
		{
			TextBuffer message = new TextBuffer();

			message.k("Exporting current public key to \"");
			message.B(fileName);
			message.B("\" ");
			message.B(armor ? "with" : "without");
			message.B(" ASCII armor");
			Delete(message.L());

			// Exporting, listing signatures and listing subkeys need only it() or iN() to hold,
			// not the secret key specifically.
			if (currentKey == null || (currentKey.it() == false && currentKey.iN() == false))
			{
				throw new As4Exception(114, "The key is empty.");
			}

			TextBuffer keyData = new TextBuffer();
			Rename("Exporting current key");

			KeyPacketCodec.u(currentKey.iR(), keyData);
			Update(currentKey, true, true);


			if (armor)
			{
				Rename("Starting ASCII armor encoding");
				TextBuffer armored = new TextBuffer();
				ArmorEncoder.k(armored, keyData.M(), keyData.q(), 1);
				keyData.IE(armored);
				Rename("Finished ASCII armor encoding");
			}

			WriteToFile(fileName, keyData);

			Delete("Finished exporting public key");
		}

		private string DoListSignatures()
		{
			Delete("Listing signatures of current key");

			if (currentKey == null || (currentKey.it() == false && currentKey.iN() == false))
			{
				throw new As4Exception(114, "The key is empty.");
			}

			outputBuffer.v();

			Rename("Current key:");
			Update(currentKey, true, true);

			// Rows reach outputBuffer through the ImportRow callback and ReportSignatureInfo, so
			// the text read afterwards holds this key's signature rows.
			currentKey.iA();

			Delete("Finished signature listing");
			string result = outputBuffer.L();

			return result;
		}

		private string DoListSubkeys()
		{
			Delete("Listing subkeys of current key");

			if (currentKey == null || (currentKey.it() == false && currentKey.iN() == false))
			{
				throw new As4Exception(114, "The key is empty.");
			}

			outputBuffer.v();

			Rename("Current key:");
			Update(currentKey, true, true);


			// Subkey rows arrive the same way, through WriteRecord and ReportSubkeyInfo.
			currentKey.ic();

			Delete("Finished subkey listing");
			string result = outputBuffer.L();

			return result;
		}

		private string DoVerifyPassphrase(string passphrase)
		{
			if (currentKey == null)
			{
				throw new As4Exception(114, "The key is empty.");
			}

			string result;
			string verified = "";

			Delete("Starting verify passphrase of current key");
			Rename("Current key:");
			Update(currentKey, true, true);

			// "" stands for failure, which VerifyPassphrase turns back into false by checking the
			// length.
			verified = currentKey.WO(passphrase) ? "TRUE" : "";
			Delete("Finished verify passphrase");

			result = verified;

			return result;
		}


		private string DoRevokeKey(string keyId)
		{
			TextBuffer message = new TextBuffer();
			message.k("Revoking key \"");
			message.B(keyId);
			message.B("\" by current key");
			Delete(message.L());

			revocationBuffer.v();

			if (currentKey == null)
			{
				throw new As4Exception(114, "The key is empty.");
			}
			if (currentKey.iN() == false)
			{
				throw new As4Exception(114, "The secret key is not available in the current key.");
			}

			TextBuffer target = new TextBuffer();

			byte hashAlgorithm = SelectHashAlgorithm(message);

			target.k(keyId);

			// An empty key id or "*" means the current key's own id. target is reset and refilled
			// from currentKey.E, and the chosen id is logged.
			if (target.q() == 0 || target.z("*"))
			{
				target.v();
				currentKey.E(target);
				message.k("Use key id \"");
				message.B(target.L());
				message.B("\"");
				Rename(message.L());
			}

			Record revokedKey = null;
			// If the current key matches the target it revokes itself. Otherwise the target is
			// looked up in the keyring, and code 114 is thrown when it is not found.
			if (currentKey.WV(target.L()))
			{
				revokedKey = currentKey;
			}
			else
			{
				revokedKey = FindRecord(target.L());
			}

			if (revokedKey == null)
			{
				throw new As4Exception(114, "Target key is not found.");
			}

			Rename("Current key:");
			Update(currentKey, true, true);

			// The revocation uses the configured code and reason and the chosen hash algorithm.
			// Then the revocation data for the target is armored into revocationBuffer and
			// returned.
			revokedKey.u(currentKey, target.L(), hashAlgorithm, this.revocationCode, revocationReason.L(), keySelectionMethod);
			Rename("Revoked key:");
			Update(revokedKey, true, true);
			Delete("The key is revoked");

			TextBuffer revocation = new TextBuffer();
			revokedKey.t(target.L(), revocation);

			ArmorEncoder.k(revocationBuffer, revocation.M(), revocation.q(), 1);
			string result = revocationBuffer.L();
			return result;
		}

		private void DoAddRevoker(string revokerId)
		{
			TextBuffer message = new TextBuffer();

			message.k("Adding revoker \"");
			message.B(revokerId);
			message.B("\" to current key");
			Delete(message.L());


			if (currentKey == null)
			{
				throw new As4Exception(114, "The key is empty.");
			}
			if (currentKey.iN() == false)
			{
				throw new As4Exception(114, "The secret key is not available in the current key.");
			}

			// A key matching its own id cannot be its designated revoker, and this is refused with
			// code 138 before the keyring is searched.
			if (currentKey.Wf(revokerId))
			{
				throw new As4Exception(138, "You cannot appoint a key as its own designated revoker.");
			}

			byte hashAlgorithm = SelectHashAlgorithm(message);

			Record revoker = FindRecord(revokerId);
			if (revoker == null)
			{
				throw new As4Exception(114, "Revoker public key is not found.");
			}
			Rename("Revoker key:");
			Update(revoker, true, true);

			ApplyNotations(currentKey);

			currentKey.i(revoker, false, hashAlgorithm, keySelectionMethod);

			notationsDirty = true;

			Rename("Current key:");
			Update(currentKey, true, true);


			Delete("The revoker is added to current key");
		}

		private void DoReset()
		{
			Delete("Resetting");

			// The current key is reset before the keyring is cleared. Option values set through
			// ApplyOption, such as the algorithms, lengths and log level, are not reset here.
			SetCurrentKey(null);

			keyBuffer.v();
			keyring.ClearKeys();
			outputBuffer.v();
			revocationBuffer.v();

			signatureNotations.Clear();
			keySignatureNotations.Clear();

			notationsDirty = true;

			Delete("Finished reset");
		}

		private void InitDefaults()
		{
			// These defaults apply once, at construction. DoReset does not call this method again.
			signatureHashAlgorithm.k("SHA256");
			keyEncryptionAlgorithm.k("AES128");

			publicKeyAlgorithm.k("automatic");
			subKeyAlgorithm.v();
			curve.v();

			keyBuffer.v();
			outputBuffer.v();
			revocationBuffer.v();

			publicKeyringFile.v();
			secretKeyringFile.v();

			this.publicKeyLength = 3072;
			subKeyLength = 0;
			this.keyUsage = 15;
			subkeyUsage = 12;
			keyValidityTime = 365; // 1 year

			keyVersion = 4;
			logLevel = 1;
			importAllKeys = true;
			autoSelectHashAlgorithm = true;
			createRsaSubkeyForEncrypt = true;
			allowEmptyPassword = false;
			passphraseOption = true;

			revocationCode = 0; // No Revocation Code.
			revocationReason.v();

			useArgon2 = false;
			argon2Parameters.Reset();
		}

		private void SetNotationCount(int count)
		{
			// Negative counts throw code 202. Otherwise the list is trimmed from the end or padded
			// with new entries, so resizing from 3 to 1 drops entries 1 and 2 and keeps entry 0.
			if (count < 0)
			{
				throw new As4Exception(202, "Invalid SignatureNotationCount.");
			}
			while (signatureNotations.Count > count)
			{
				signatureNotations.RemoveAt(signatureNotations.Count - 1);
			}
			while (signatureNotations.Count < count)
			{
				signatureNotations.Add(new NotationEntry());
			}
		}

		private NotationEntry GetNotation(int index)
		{
			if (index < 0 || index >= signatureNotations.Count)
			{
				throw new As4Exception(202, "Invalid SignatureNotation index.");
			}

			return (NotationEntry)signatureNotations[index];
		}

		private void ApplyNotations(Record key)
		{
			if (key != null)
			{
				key.W(signatureNotations);
			}
		}

		private AssertionList GetKeyNotations()
		{
			// Reloads only when dirty, and stays empty when there is no key. The list returned
			// becomes the cached one until the next change marks it dirty.
			if (true == notationsDirty)
			{
				keySignatureNotations.Clear();
				if (currentKey != null)
				{
					keySignatureNotations = currentKey.N();
				}
				notationsDirty = false;
			}

			return keySignatureNotations;
		}

		private NotationEntry GetKeyNotation(int index)
		{
			AssertionList notations = this.GetKeyNotations();

			if (index < 0 || index >= notations.Count)
			{
				throw new As4Exception(202, "Invalid KeySignatureNotation index.");
			}

			return (NotationEntry)notations[index];
		}

		private void ApplyFipsAlgorithm()
		{
			// Only the "automatic" setting is replaced. An explicitly chosen algorithm is left as
			// it is, even in FIPS mode.
			if (publicKeyAlgorithm.z("automatic"))
			{
				publicKeyAlgorithm.k("ECDSA");
			}
		}

		private byte SelectHashAlgorithm(TextBuffer message)
		{
			// Starts from the configured hash. With auto selection, CryptoUtil.t may replace it
			// using the current key's B() and ii() values, and the change is logged. Then the hash
			// must pass CryptoUtil.iQ against CryptoUtil.A(), or code 126 is thrown with a message
			// that mentions FIPS mode when it is on.
			byte hashAlgorithm = CryptoUtil.Ni(signatureHashAlgorithm.L());
			if (autoSelectHashAlgorithm)
			{
				byte selected = CryptoUtil.t(currentKey.B(), currentKey.ii(), hashAlgorithm);
				if (selected != hashAlgorithm)
				{
					hashAlgorithm = selected;
					message.k("Auto change signature hash algorithm to \"");
					message.B(CryptoUtil.NV(hashAlgorithm));
					message.B("\"");
					Delete(message.L());
				}
			}

			if (CryptoUtil.iQ(CryptoUtil.A(), hashAlgorithm) == false)
			{
				message.k("Unsupported hash: ");
				message.B(CryptoUtil.NV(hashAlgorithm));
				if (EmptyArrays.isFipsEnabled)
				{
					message.B(" in FIPS compliant mode");
				}
				message.B(".");
				throw new As4Exception(126, message.L());
			}

			byte result = hashAlgorithm;

			return result;
		}

		private void DumpRawKeyData(TextBuffer output)
		{
			// The keyring section is always written. The key section follows it when there is a
			// current key.
			output.B("=Keyring" + "====================\r\n");
			output.B(keyring.ToString());
			if (currentKey != null)
			{
				output.B("=Key" + "====================\r\n");
				output.B(currentKey.ToString());
			}
		}

		private void AppendRow(StringList row)
		{
			// A row for which row.k() is 0 or less writes nothing, not even a line break.
			// Otherwise entries are separated by tabs, with none after the last, and the row ends
			// with CRLF.
			if (row.k() <= 0)
			{
				return;
			}
			for (int index = 0; index < row.k(); index++)
			{
				outputBuffer.q(row.E(index), row.L(index));

				if (index < row.k() - 1)
				{
					outputBuffer.D('\t');
				}
			}

			outputBuffer.B("\r\n");
		}

		private void WriteToFile(string fileName, TextBuffer data)
		{
			CertFileWriter output = null;
			try
			{
				output = new CertFileWriter(fileName);

				// The whole buffer is written in one call from offset 0. An IOException is wrapped
				// in As4Exception, which Execute then reports.
				output.pp(data.M(), 0, data.q());
			}
			catch (System.IO.IOException ex)
			{
				throw new As4Exception(ex);
			}
			finally
			{
				if (output != null)
				{
					try
					{
						// Errors from VKd in finally are swallowed, so they cannot replace the
						// outcome of the write itself.
						output.VKd();
					}
					catch (System.IO.IOException)
					{
					}
				}
			}
		}

		private string GetPublicKeyringFile()
		{
			string fileName;
			// An empty stored name stands for the default of the current format, so changing
			// keyringFormat later also changes the name that is returned.
			if (publicKeyringFile.q() == 0)
			{
				if (keyringFormat == 1)
				{
					fileName = "pubring.gpg";
				}
				else
				{
					fileName = "pubring.kbx";
				}
			}
			else
			{
				fileName = publicKeyringFile.L();
			}

			return fileName;
		}

		private void SetPublicKeyringFile(string fileName)
		{
			// When C gives 0 for the current format's default name, the stored name is cleared
			// instead, so the default keeps following the format.
			if ((keyringFormat == 1 && C("pubring.gpg", fileName) == 0) || (keyringFormat == 2 && C("pubring.kbx", fileName) == 0))
			{
				publicKeyringFile.v();

				return;
			}

			publicKeyringFile.k(fileName);
		}

		private string GetSecretKeyringFile()
		{
			string fileName;
			if (secretKeyringFile.q() == 0)
			{
				if (keyringFormat == 1)
				{
					fileName = "secring.gpg";
				}
				else
				{
					fileName = "private-keys-v1.d";
				}
			}
			else
			{
				fileName = secretKeyringFile.L();
			}

			return fileName;
		}

		private void SetSecretKeyringFile(string fileName)
		{
			// Works the same way as SetPublicKeyringFile, with the secret keyring's default names.
			if ((keyringFormat == 1 && C("secring.gpg", fileName) == 0) || (keyringFormat == 2 && C("private-keys-v1.d", fileName) == 0))
			{
				secretKeyringFile.v();

				return;
			}

			secretKeyringFile.k(fileName);

		}

		public override Record FindRecord(string userId)
		{
			Record key = keyring.FindKey(userId);

			return key;
		}

		public override void SetName(string userId)
		{
			TextBuffer message = new TextBuffer();
			message.k("Changing current key to \"");
			message.B(userId);
			message.B("\"");
			Delete(message.L());


			Record key = keyring.FindKey(userId);
			// This method is not called through Execute, so it reports the error itself before
			// throwing. The current key changes only after the key has been found.
			if (key == null)
			{
				ReportError(114, CryptoUtil.iK(114));
				throw new As4Exception(114, CryptoUtil.iK(114));
			}

			Delete("Finished changing key");

			SetCurrentKey(key);
		}

		public override void RequestPassphrase(string userId, string keyId, string fingerprint, string[] passphrase)
		{
			// Forwards the passphrase request to TryPassphrase, which logs it and notifies the
			// listener.
			TryPassphrase(userId, keyId, fingerprint, passphrase);
		}

		public override void WriteRecord(string keyId, string fingerprint, string publicKeyAlgorithm, int keyLength, string curve, int keyFlags, string usage, string creationTime, string expirationTime, bool revoked)
		{
			this.ReportSubkeyInfo(keyId, fingerprint, publicKeyAlgorithm, keyLength, curve, keyFlags, usage, creationTime, expirationTime, revoked);
		}

		public override void ImportRow(string keyId, string fingerprint, string userId, string issuerFingerprint, string issuerKeyId, string issuerUserId, string publicKeyAlgorithm, string curve, string hashAlgorithm, string creationTime, int signatureClass, int validity)
		{
			this.ReportSignatureInfo(keyId, fingerprint, userId, issuerFingerprint, issuerKeyId, issuerUserId, publicKeyAlgorithm, curve, hashAlgorithm, creationTime, signatureClass, validity);
		}

		public override void Delete(string message)
		{
			// Delete, Rename and Reset are the logging hooks. They differ only in the lowest
			// logLevel at which they pass the message on to EmitMessage.
			if (logLevel >= 1)
			{
				this.EmitMessage(message);
			}
		}

		public override void Rename(string message)
		{
			if (logLevel >= 2)
			{
				this.EmitMessage(message);
			}
		}

		public override void Reset(string message)
		{
			if (logLevel >= 3)
			{
				this.EmitMessage(message);
			}
		}

		public override void Report(AssertionList packets)
		{
			if (logLevel >= 2)
			{
				TextBuffer message = new TextBuffer();
				// At level 3 the packets are formatted with full detail, and at level 2 with the
				// shorter form.
				Failure.j(message, packets, (logLevel >= 3) ? true : false);
				this.EmitMessage(message.L());
			}
		}

		public override void Report(Failure packet)
		{
			if (logLevel >= 2)
			{
				this.EmitMessage((logLevel >= 3) ? packet.ToString() : packet.fD());
			}
		}

		public override void Update(Record key, bool showSubkeys, bool showUserIds)
		{
			if (logLevel >= 2)
			{
				// The detail flag follows logLevel, and the other two flags are passed through
				// unchanged.
				this.EmitMessage(key.P((logLevel >= 3) ? true : false, showSubkeys, showUserIds));
			}
		}

		public override bool IsAvailable(int level)
		{
			bool available = (logLevel >= level);
			return available;
		}

		protected internal void ReportSignatureInfo(string keyId, string fingerprint, string userId, string issuerFingerprint,
			string issuerKeyId, string issuerUserId, string publicKeyAlgorithm, string curve,
			string hashAlgorithm, string creationTime, int signatureClass, int validity)
		{
			StringList row = new StringList();

			TextBuffer message = new TextBuffer();

			message.k("Found signature info. User id is \"");
			message.B(userId);
			message.B("\", fingerprint is \"");
			message.B(fingerprint);
			message.B("\", key id is \"");
			message.B(keyId);
			message.B("\", issuer fingerprint is \"");
			message.B(issuerFingerprint);
			message.B("\", issuer key id is \"");
			message.B(issuerKeyId);
			message.B("\", issuer user id is \"");
			message.B(issuerUserId);
			message.B("\", public key algorithm is \"");
			message.B(publicKeyAlgorithm);
			message.B("\", curve is \"");
			message.B(curve);
			message.B("\", hash algorithm is \"");
			message.B(hashAlgorithm);
			message.B("\", creation time is \"");
			message.B(creationTime);
			message.B("\", signature class is \"");
			// Only classes 16 to 19 get a label. Any other class adds no text, so the message
			// shows empty quotes. The validity switch below works the same way for values outside
			// 1 to 3.
			switch (signatureClass)
			{
				case 16:
					message.B("Generic Signature");
					break;
				case 17:
					message.B("Personal Signature");
					break;
				case 18:
					message.B("Casual Signature");
					break;
				case 19:
					message.B("Positive Signature (self-signed)");
					break;
			}
			message.B("\", validity status is \"");
			switch (validity)
			{
				case 1:
					message.B("Invalid");
					break;
				case 2:
					message.B("Valid");
					break;
				case 3:
					message.B("Unknown (the issuer's public key could not be found)");
					break;
			}
			message.B("\"");

			Rename(message.L());

			// The listener receives the raw values, and the row keeps signatureClass and validity
			// as numbers, not labels, in twelve columns.
			NotifySignatureFound(keyId, fingerprint, userId, issuerFingerprint, issuerKeyId, issuerUserId, publicKeyAlgorithm, curve, hashAlgorithm, creationTime, signatureClass, validity);

			row.j(keyId);
			row.j(fingerprint);
			row.j(userId);
			row.j(issuerFingerprint);
			row.j(issuerKeyId);
			row.j(issuerUserId);
			row.j(publicKeyAlgorithm);
			row.j(curve);
			row.j(hashAlgorithm);
			row.j(creationTime);
			row.M(signatureClass);
			row.M(validity);
			AppendRow(row);
		}

		public void ReportKeyFound(string userId, string keyId, string fingerprint, bool hasSecretKey, string publicKeyAlgorithm, int keyLength, string curve)
		{
			StringList row = new StringList();

			TextBuffer message = new TextBuffer();

			message.k("Found a key.  User id is \"");
			message.B(userId);
			message.B("\", key id is \"");
			message.B(keyId);
			message.B("\", fingerprint is \"");
			message.B(fingerprint);
			message.B("\", ");
			message.B(hasSecretKey ? "has" : "no");
			message.B(" secret key, public key algorithm is \"");
			message.B(publicKeyAlgorithm);
			message.B("\", key length is \"");
			message.N(keyLength);
			message.B("\", curve is \"");
			message.B(curve);
			message.B("\"");
			Rename(message.L());

			NotifyKeyFound(userId, keyId, fingerprint, hasSecretKey, publicKeyAlgorithm, keyLength, curve);

			row.j(userId);
			row.j(keyId);
			row.j(fingerprint);
			// The row writes the secret-key flag as "True" or "False" in the fourth of seven
			// columns.
			row.j(hasSecretKey ? "True" : "False");
			row.j(publicKeyAlgorithm);
			row.M(keyLength);
			row.j(curve);
			AppendRow(row);
		}

		public void TryPassphrase(string userId, string keyId, string fingerprint, string[] passphrase)
		{
			TextBuffer message = new TextBuffer();
			message.k("Trying passphrase for key(");
			message.B(userId);
			message.B(", id=");
			message.B(keyId);
			message.B(", fingerprint=");
			message.B(fingerprint);
			message.B(")");
			Rename(message.L());

			// The passphrase array is passed to the listener as it is, and is not read here.
			NotifyPassphrase(userId, keyId, fingerprint, passphrase);
		}

		public void ReportSubkeyInfo(string keyId, string fingerprint, string publicKeyAlgorithm, int keyLength, string curve, int keyFlags, string usage,
			string creationTime, string expirationTime, bool revoked)
		{
			StringList row = new StringList();

			TextBuffer message = new TextBuffer();

			message.k("Found a subkey. Key id is \"");
			message.B(keyId);
			message.B("\", fingerprint is \"");
			message.B(fingerprint);
			message.B("\", public key algorithm is \"");
			message.B(publicKeyAlgorithm);
			message.B("\", key length is \"");
			message.N(keyLength);
			message.B("\", curve is \"");
			message.B(curve);
			message.B("\", key flags is \"");
			message.N(keyFlags);
			message.B("\", key usage is \"");
			message.B(usage);
			message.B("\", creation time is \"");
			message.B(creationTime);
			message.B("\", expiration time is \"");
			message.B(expirationTime);
			message.B("\", revoked is \"");
			message.B(revoked ? "True" : "False");
			message.B("\"");
			Rename(message.L());

			NotifySubkeyFound(keyId, fingerprint, publicKeyAlgorithm, keyLength, curve, keyFlags, usage, creationTime, expirationTime, revoked);

			// The row has nine columns. The usage text appears in the log message but not in the
			// row.
			row.j(keyId);
			row.j(fingerprint);
			row.j(publicKeyAlgorithm);
			row.M(keyLength);
			row.j(curve);
			row.M(keyFlags);
			row.j(creationTime);
			row.j(expirationTime);
			row.j(revoked ? "True" : "False");
			AppendRow(row);
		}

		public void ReportError(int code, string description)
		{
			TextBuffer message = new TextBuffer();
			message.k("Error[");
			message.N(code);
			message.B("]: ");
			message.B(description);
			// The error is logged at level 1, the same as Delete, and then sent to the listener.
			Delete(message.L());

			NotifyError(code, description);
		}

		public override void NotifyError(int code, string description)
		{
			if (listener != null)
			{
				// Only the error code and description are passed, through ff.
				listener.ff(code, description);
			}
		}

		public void NotifySignatureFound(string keyId, string fingerprint, string userId, string issuerFingerprint, string issuerKeyId, string issuerUserId, string publicKeyAlgorithm, string curve, string hashAlgorithm,
			string creationTime, int signatureClass, int validity)
		{
			if (listener != null)
			{
				listener.U(keyId, fingerprint, userId, issuerFingerprint, issuerKeyId, issuerUserId, publicKeyAlgorithm, curve, hashAlgorithm, creationTime, signatureClass, validity);
			}
		}

		public void NotifyKeyFound(string userId, string keyId, string fingerprint, bool hasSecretKey, string publicKeyAlgorithm, int keyLength, string curve)
		{
			if (listener != null)
			{
				listener.f(userId, keyId, fingerprint, hasSecretKey, publicKeyAlgorithm, keyLength, curve);
			}
		}

		public void NotifyPassphrase(string userId, string keyId, string fingerprint, string[] passphrase)
		{
			if (listener != null)
			{
				listener.nV(userId, keyId, fingerprint, passphrase);
			}
		}

		public void NotifySubkeyFound(string keyId, string fingerprint, string publicKeyAlgorithm, int keyLength, string curve, int keyFlags, string usage,
			string creationTime, string expirationTime, bool revoked)
		{
			if (listener != null)
			{
				listener.e(keyId, fingerprint, publicKeyAlgorithm, keyLength, curve, keyFlags, usage, creationTime, expirationTime, revoked);
			}
		}

		public void EmitMessage(string message)
		{
			if (listener != null)
			{
				// EmitMessage is the single exit point for every log message. Without a listener,
				// messages are dropped after formatting.
				listener.VQf(message);
			}
		}

	}
}
