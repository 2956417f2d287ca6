/*
 * Holds an in-memory list of PgpKey objects, fills it from a keyring directory, a single key file,
 * byte buffers or imported key data, and writes it back out. Most loading goes through DecodeKeys,
 * which removes ASCII armor when present, parses key blocks with KeyRing2.ParseKeyBlock and passes
 * them to CombineKeys. CombineKeys puts the public and secret parts of a key under one PgpKey by
 * matching key IDs. The GPG2 directory layout instead parses pubring.kbx through KeyRingFile and
 * goes straight to CombineKeys. Imports use MergeKey, which updates a matching entry or appends a
 * new one. Each Load method clears the list first, and the optional listener receives log text,
 * warnings and key-change callbacks.
 */
using System;
using QueryRewriting;

namespace QueryRewriting
{
	/// <summary>
	/// Every lookup in FindKey, MergeKey and CombineKeys searches this one list in order, so the
	/// list order decides which key a '*' lookup returns.
	/// </summary>
	internal sealed class KeyRing : Asn1Base
	{
		/// <summary>
		/// Optional receiver for log messages, code 117 warnings and key-added callbacks; when it
		/// is null, every notification is skipped.
		/// </summary>
		private KeyMonitor listener = null;
		/// <summary>
		/// Passed to KeyRing2.ParseKeyBlock on each DecodeKeys call, so it must be set before
		/// loading to take effect.
		/// </summary>
		private bool strict = false;
		/// <summary>
		/// Holds PgpKey instances only; the casts in FindKey, WriteKeys, SaveGpg2Keyring and
		/// ToString rely on this.
		/// </summary>
		private ObjectList2 keyList = new ObjectList2();
		/// <summary>
		/// Reused by ToString, which clears it before building each result.
		/// </summary>
		private TextBuilder2 description = new TextBuilder2();

		// Constructors
		internal KeyRing()
		{
			this.listener = null;
			this.strict = false;
			this.ClearKeys();
		}
		
		/// <summary>
		/// Treats file as a keyring directory holding separate public and secret locations when
		/// PgpHelpers.IsEmptyOrExistingDirectory is true, and otherwise as one key file. Missing
		/// file names fall back to defaults chosen by the layout that KeyRingFile.A reports.
		/// </summary>
		public void LoadKeyring(string file, string pubKeyFileName, string secKeyFileName)
		{
			// True selects the pubring.kbx plus private-keys-v1.d defaults, and false selects the
			// pubring.gpg and secring.gpg pair.
			bool supportNewFormat = KeyRingFile.A(file);
			if (PgpHelpers.IsNullOrEmpty(pubKeyFileName))
			{
				pubKeyFileName = (supportNewFormat ? "pubring.kbx" : "pubring.gpg");
			}
			if (PgpHelpers.IsNullOrEmpty(secKeyFileName))
			{
				secKeyFileName = (supportNewFormat ? "private-keys-v1.d" : "secring.gpg");
			}
			// Runs before ClearKeys, so a path that fails with PgpException 115 leaves the current
			// keys intact.
			this.CheckKeyringPaths(file, pubKeyFileName, secKeyFileName, supportNewFormat);
			TextBuilder2 pubFile = new TextBuilder2();
			TextBuilder2 pubData = new TextBuilder2();
			TextBuilder2 logStr = new TextBuilder2();
			logStr.V("Starting to load keys from \"");
			logStr.R(file);
			logStr.R("\", secret key file name \"");
			logStr.R(secKeyFileName);
			logStr.R("\", public key file name \"");
			logStr.R(pubKeyFileName);
			logStr.R("\"");
			LogInfo(logStr.b());
			this.ClearKeys();
			if (PgpHelpers.IsEmptyOrExistingDirectory(file, pubKeyFileName, secKeyFileName))
			{
				PgpHelpers.AppendJoinedPath(file, pubKeyFileName, pubFile);
				string pubFileName = pubFile.b();
				// The public file is read only when IsEmptyPath returns true for it and it is not
				// a directory path. Otherwise a "not existed" message is logged and loading goes
				// on.
				if (PgpHelpers.IsEmptyPath(pubFileName) && !PgpHelpers.IsDirectoryPath(pubFileName))
				{
					logStr.V("Starting to load all public keys from \"");
					logStr.R(pubFileName);
					logStr.R("\"");
					LogInfo(logStr.b());
					PgpHelpers.ReadFileInto(pubFileName, pubData);
					if (supportNewFormat)
					{
						// The joined secret-key path built in pubFile is passed to CombineKeys as
						// its third argument, which sets it through SetPassphraseText on
						// public-only entries.
						PgpHelpers.AppendJoinedPath(file, secKeyFileName, pubFile);
						KeyRingFile pubHdrKeys = new KeyRingFile();
						pubHdrKeys.D(listener);
						pubHdrKeys.I(pubData.Y());
						// CombineKeys casts each element of this list to KeyRing2.
						ObjectList2 pubKeys = (ObjectList2)pubHdrKeys.D();
						// With false, no key is looked up by ID, so each parsed entry becomes a
						// new PgpKey.
						CombineKeys(pubKeys, false, pubFile.b());
					}
					else
					{
						DecodeKeys(pubData);
					}
				}
				else
				{
					logStr.V("Public keys file \"");
					logStr.R(pubFileName);
					logStr.R("\" not existed");
					LogInfo(logStr.b());
				}
				// Only the legacy layout reads a separate secret file. It is decoded after the
				// public keys, so the ID lookup in CombineKeys can attach secret parts to entries
				// that are already loaded.
				if (!supportNewFormat)
				{
					PgpHelpers.AppendJoinedPath(file, secKeyFileName, pubFile);
					pubFileName = pubFile.b();
					if (PgpHelpers.IsEmptyPath(pubFileName) && !PgpHelpers.IsDirectoryPath(pubFileName))
					{
						logStr.V("Starting to load all secret keys from \"");
						logStr.R(pubFileName);
						logStr.R("\"");
						LogInfo(logStr.b());
						PgpHelpers.ReadFileInto(pubFileName, pubData);
						DecodeKeys(pubData);
					}
					else
					{
						logStr.V("Secret keys file \"");
						logStr.R(pubFileName);
						logStr.R("\" not existed");
						LogInfo(logStr.b());
					}
				}
			}
			else
			{
				// The path is not a keyring directory, so it is read as one key file that may hold
				// both public and secret keys.
				PgpHelpers.ReadFileInto(file, pubData);
				DecodeKeys(pubData);
			}
			// An empty result is only logged and is not treated as an error.
			if (keyList.Count <= 0)
			{
				LogDebug("No key found in keyring");
			}
		}

		/// <summary>
		/// Secret data is decoded before public data. Because CombineKeys looks up each parsed key
		/// by ID, a public key whose ID matches an entry created from the secret data is set on
		/// that entry instead of being added again.
		/// </summary>
		public void LoadKeysFromBuffers(byte[] pubKeyData, int pubKeyDataLength, byte[] secKeyData, int secKeyDataLength)
		{
			TextBuilder2 keyData = new TextBuilder2();
			LogInfo("Starting to load keys from pubKeyData and secKeyData");
			this.ClearKeys();
			keyData.t(secKeyData, secKeyDataLength);
			DecodeKeys(keyData);
			keyData.t(pubKeyData, pubKeyDataLength);
			DecodeKeys(keyData);
		}
		
		/// <summary>
		/// Replaces the whole list with what DecodeKeys finds in the buffer. ImportKeyData uses it
		/// to parse into a scratch KeyRing.
		/// </summary>
		public void LoadKeysFromData(byte[] file, int len)
		{
			TextBuilder2 data = new TextBuilder2();
			LogInfo("Starting to load keys from data");
			this.ClearKeys();
			data.t(file, len);
			DecodeKeys(data);
		}
		
		/// <summary>
		/// Returns the live list rather than a copy, so a caller that changes it changes this ring.
		/// </summary>
		public ObjectList2 GetKeys()
		{
			ObjectList2 keys = this.keyList;
			return keys;
		}

		/// <summary>
		/// Takes effect only for later operations; keys created earlier keep the monitor they were
		/// given in CombineKeys.
		/// </summary>
		public void SetListener(KeyMonitor icm)
		{
			this.listener = icm;
		}

		public bool GetStrict()
		{
			bool strict = this.strict;
			return strict;
		}
		public void SetStrict(bool strict)
		{
			this.strict = strict;
		}
		
		/// <summary>
		/// Throws PgpException 115 only when both the public and the secret locations count as
		/// missing, so one usable location is enough. For a non-directory file, both count as
		/// missing when IsEmptyPath(file) is false.
		/// </summary>
		public void CheckKeyringPaths(string file, string pubKeyFileName, string secKeyFileName, bool supportNewFormat)
		{
			TextBuilder2 keyringFileName = new TextBuilder2();
			TextBuilder2 logStr = new TextBuilder2();
			bool pubKeyNotFound = false;
			bool secKeyNotFound = false;
			logStr.V("Starting to check keyring file \"");
			logStr.R(file);
			logStr.R("\", secret key file name \"");
			logStr.R(secKeyFileName);
			logStr.R("\", public key file name \"");
			logStr.R(pubKeyFileName);
			logStr.R("\"");
			LogInfo(logStr.b());
			if (PgpHelpers.IsEmptyOrExistingDirectory(file, pubKeyFileName, secKeyFileName))
			{
				PgpHelpers.AppendJoinedPath(file, pubKeyFileName, keyringFileName);
				// This is the inverse of the read condition in LoadKeyring: the location is
				// missing when IsEmptyPath is false or the path is a directory.
				if (!PgpHelpers.IsEmptyPath(keyringFileName.b()) || PgpHelpers.IsDirectoryPath(keyringFileName.b()))
				{
					pubKeyNotFound = true;
				}
				logStr.V("Public keys file \"");
				logStr.R(keyringFileName.b());
				logStr.R("\" ");
				logStr.R(pubKeyNotFound ? "not existed" : "OK");
				LogDebug(logStr.b());
				PgpHelpers.AppendJoinedPath(file, secKeyFileName, keyringFileName);
				logStr.V("Secret keys file \"");
				logStr.R(keyringFileName.b());
				// In the GPG2 layout the secret location is the private-keys directory, so only
				// IsEmptyPath decides and IsDirectoryPath is not checked.
				if (supportNewFormat)
				{
					if (!PgpHelpers.IsEmptyPath(keyringFileName.b()))
					{
						secKeyNotFound = true;
					}
				}
				else if (!PgpHelpers.IsEmptyPath(keyringFileName.b()) || PgpHelpers.IsDirectoryPath(keyringFileName.b()))
				{
					secKeyNotFound = true;
				}
				logStr.V("Secret keys file \"");
				logStr.R(keyringFileName.b());
				logStr.R("\" ");
				logStr.R(secKeyNotFound ? "not existed" : "OK");
				LogDebug(logStr.b());
			}
			else if (!PgpHelpers.IsEmptyPath(file))
			{
				secKeyNotFound = true;
				pubKeyNotFound = true;
			}
			if (pubKeyNotFound && secKeyNotFound)
			{
				throw new PgpException(115, "Invalid Keyring file path");
			}
		}
		
		/// <summary>
		/// Saves to a directory, either as a GPG2 layout or as separate public and secret files, or
		/// to one file holding both kinds of key. A GPG2 save to a plain file is refused with code
		/// 116. IOExceptions are rewrapped as PgpException 116, and other exceptions pass through
		/// unchanged.
		/// </summary>
		public void SaveKeyring(string file, string pubKeyFileName, string secKeyFileName, bool supportNewFormat, int compress)
		{
			TextBuilder2 tempFile = new TextBuilder2();
			tempFile.V("Starting to save current keyring to \"");
			tempFile.R(file);
			tempFile.R("\"");
			if (supportNewFormat)
			{
				tempFile.R(" in GPG2 format");
			}
			LogInfo(tempFile.b());
			try
			{
				if (PgpHelpers.IsEmptyOrExistingDirectory(file, pubKeyFileName, secKeyFileName))
				{
					if (supportNewFormat)
					{
						// compress is used only on this path; the legacy saves do not read it.
						SaveGpg2Keyring(file, compress);
					}
					else
					{
						TextBuilder2 keyringFileName = new TextBuilder2();
						PgpHelpers.AppendJoinedPath(file, pubKeyFileName, keyringFileName);
						// The second argument is a bit mask read by WriteKeys: 1 means public, 2
						// means secret and 3 means both.
						SaveKeysToFile(keyringFileName.b(), 1);
						PgpHelpers.AppendJoinedPath(file, secKeyFileName, keyringFileName);
						SaveKeysToFile(keyringFileName.b(), 2);
					}
				}
				else
				{
					if (supportNewFormat)
					{
						throw new PgpException(116, "Cannot save GPG2 keyring to a file.");
					}
					SaveKeysToFile(file, 3);
				}
				LogInfo("Finished saving current keyring");
			}
			catch (System.IO.IOException ex)
			{
				throw new PgpException(116, "Save keyring error: " + PgpException.D(ex));
			}
		}

		/// <summary>
		/// When revokeExist is set and keyId is empty or '*', every key in the source keyring is
		/// merged. Otherwise PgpKey.LoadKey loads one key selected by keyId, and that key is
		/// merged.
		/// </summary>
		public void ImportKeyFile(string file, string pubKeyFileName, string secKeyFileName, TextBuilder2 keyId, bool revokeExist)
		{
			TextBuilder2 sb = new TextBuilder2();
			sb.V("Starting to import key \"");
			sb.R(keyId.b());
			sb.R("\" from file \"");
			sb.R(file);
			sb.R("\", secret key file name \"");
			sb.R(secKeyFileName);
			sb.R("\", public key file name \"");
			sb.R(pubKeyFileName);
			sb.R("\"");
			LogInfo(sb.b());
			if (revokeExist && (keyId.S() == 0 || keyId.yR("*")))
			{
				// Import all keys and update
				KeyRing keyIcm = new KeyRing();
				keyIcm.LoadKeyring(file, pubKeyFileName, secKeyFileName);
				ObjectList2 impKeys = keyIcm.GetKeys();
				for (int i = 0; i < impKeys.Count; i++)
				{
					PgpKey key = (PgpKey)impKeys[i];
					// This overwrites the caller's keyId builder with the output of
					// WriteExpiration. The test is repeated for each key, so once keyId holds
					// anything other than empty or '*', later keys leave it unchanged.
					if (keyId.S() == 0 || keyId.yR("*"))
					{
						keyId.c();
						key.WriteExpiration(keyId);
					}
					MergeKey(key, keyId);
				}
			}
			else
			{
				// Just import this key
				PgpKey key = new PgpKey();
				key.LoadKey(file, pubKeyFileName, secKeyFileName, keyId.b());
				MergeKey(key, keyId);
			}
			LogInfo("Finished key importing");
		}
		
		/// <summary>
		/// Follows the same flow as ImportKeyFile, but reads the keys from a byte buffer through
		/// LoadKeysFromData or PgpKey.LoadKeyBytes.
		/// </summary>
		public void ImportKeyData(byte[] keyData, int keyDataLength, TextBuilder2 keyId, bool revokeExist)
		{
			TextBuilder2 sb = new TextBuilder2();
			sb.V("Starting to import key \"");
			sb.R(keyId.b());
			sb.R("\" from data (length = ");
			sb.J(keyDataLength);
			sb.R(")");
			LogInfo(sb.b());
			if (revokeExist && (keyId.S() == 0 || keyId.yR("*")))
			{
				// Import all keys and update
				KeyRing keyIcm = new KeyRing();
				keyIcm.LoadKeysFromData(keyData, keyDataLength);
				ObjectList2 impKeys = keyIcm.GetKeys();
				for (int i = 0; i < impKeys.Count; i++)
				{
					PgpKey key = (PgpKey)impKeys[i];
					if (keyId.S() == 0 || keyId.yR("*"))
					{
						keyId.c();
						key.WriteExpiration(keyId);
					}
					MergeKey(key, keyId);
				}
			}
			else
			{
				// Just import this key
				PgpKey key = new PgpKey();
				key.LoadKeyBytes(keyData, keyDataLength, keyId.b());
				MergeKey(key, keyId);
			}
			LogInfo("Finished key importing");
		}
		
		/// <summary>
		/// A null or empty keyId becomes '*' in FindKey, which selects the first key in the list.
		/// When no key is found, including on an empty list, PgpException 114 is thrown. The
		/// listener is notified with both flags before the key is removed.
		/// </summary>
		public void DeleteKey(string keyId)
		{
			TextBuilder2 strBuilder = new TextBuilder2();
			strBuilder.V("Starting to delete key \"");
			strBuilder.R(keyId);
			strBuilder.R("\"");
			LogInfo(strBuilder.b());
			// Find key
			PgpKey key = FindKey(keyId);
			if (key == null)
			{
				throw new PgpException(114, PgpHelpers.GetErrorText(114));
			}
			NotifyKeyChanged(key, true, true);
			keyList.Remove(key);
			LogInfo("The key is deleted");
		}
		
		/// <summary>
		/// Checks the parameters one by one and throws a PgpException at the first failure. It then
		/// builds the key with PgpKey.CreateFromParameters, notifies the listener and appends the
		/// key to the list. Version 6 adds checks on minimum RSA length and on algorithms that
		/// IsDeprecatedAlgorithm flags.
		/// </summary>
		public PgpKey CreateKey(int version, string userId, string passPhrase, int keyLength, int subKeyLength, int keyUsage, string signatureAlgorithm, string symmetricAlgorithm, string publicKeyAlgorithm, string curveOid, string subKeyAlgorithm, string subKeyCurveOid, int validityInDays, uint validityInSeconds, bool compatibleWithBouncyCastle, bool allowEmptyPassPhrase, Argon2Parameters argon2Params)
		{
			TextBuilder2 logStr = new TextBuilder2();
			logStr.V("UserId: ");
			logStr.R(userId);
			logStr.R(", KeyLength: ");
			logStr.J(keyLength);
			logStr.R(", SubKeyLength: ");
			logStr.J(subKeyLength);
			logStr.R(", KeyFlags: ");
			logStr.J(keyUsage);
			logStr.R(", Signature algorithm: ");
			logStr.R(signatureAlgorithm);
			logStr.R(", Symmetric algorithm: ");
			logStr.R(symmetricAlgorithm);
			logStr.R(", Public Key algorithm: ");
			logStr.R(publicKeyAlgorithm);
			logStr.J(keyLength);
			logStr.R(", ECC algorithm: ");
			logStr.R(curveOid);
			logStr.R(", SubKey algorithm: ");
			logStr.R(subKeyAlgorithm);
			logStr.R(", SubKey curve: ");
			logStr.R(subKeyCurveOid);
			logStr.R(", Validity Time: ");
			logStr.O(validityInSeconds);
			logStr.R(" sec");
			if (argon2Params != null)
			{
				logStr.R(", Argon2 params: ");
				logStr.R(argon2Params.ToString());
			}
			LogDebug(logStr.b());
			// An empty passphrase is rejected with code 122 unless allowEmptyPassPhrase is true.
			if (!allowEmptyPassPhrase && PgpHelpers.IsNullOrEmpty(passPhrase))
			{
				throw new PgpException(122, PgpHelpers.GetErrorText(122));
			}
			// keyUsage is a bit mask that must include 0x02: for example, 0x03 passes and 0x0C
			// fails with code 124.
			if ((keyUsage & 2) == 0)
			{
				throw new PgpException(124, "Key must support signing. KeyUsage flag must include 0x02.");
			}
			// Each algorithm name is mapped to an ID and checked against an allowed list from
			// PgpHelpers. When CryptoSettings.evv is set, the error text mentions FIPS mode.
			if (!PgpHelpers.ContainsByte(PgpHelpers.GetTagDefault(), PgpHelpers.GetHashAlgorithmId(signatureAlgorithm)))
			{
				logStr.V("Unsupported hash: ");
				logStr.R(signatureAlgorithm);
				if (CryptoSettings.evv)
				{
					logStr.R(" in FIPS compliant mode");
				}
				logStr.R(".");
				throw new PgpException(126, logStr.b());
			}
			if (!PgpHelpers.ContainsByte(PgpHelpers.GetDefaultKeyBytes(), PgpHelpers.GetSymmetricAlgorithmId(symmetricAlgorithm)))
			{
				logStr.V("Unsupported symmetric algorithm: ");
				logStr.R(symmetricAlgorithm);
				if (CryptoSettings.evv)
				{
					logStr.R(" in FIPS compliant mode");
				}
				logStr.R(".");
				throw new PgpException(125, logStr.b());
			}
			logStr.V(publicKeyAlgorithm);
			logStr.O();
			// The name is copied and O() is applied before the comparison. A match replaces the
			// algorithm with RSA and forces version 3, whatever version was passed in.
			if (logStr.yR("RSA-LEGACY"))
			{
				publicKeyAlgorithm = "RSA";
				version = 3;
			}
			if (!PgpHelpers.ContainsByte(PgpHelpers.GetSaltBytes(), PgpHelpers.GetPublicKeyAlgorithmId(publicKeyAlgorithm)))
			{
				logStr.V("Unsupported public key algorithm: ");
				logStr.R(publicKeyAlgorithm);
				if (CryptoSettings.evv)
				{
					logStr.R(" in FIPS compliant mode");
				}
				logStr.R(".");
				throw new PgpException(109, logStr.b());
			}
			byte publicKeyAlgId = PgpHelpers.GetPublicKeyAlgorithmId(publicKeyAlgorithm);
			// The user ID pattern is enforced only for versions below 6.
			if (version < 6 && !PgpHelpers.MatchesUserIdPattern(userId))
			{
				throw new PgpException(121, PgpHelpers.GetErrorText(121));
			}
			// curveOidId stays 0 and subKeyCurveOidId stays -1 unless one of the algorithm IDs
			// listed below requires a curve.
			int curveOidId = 0;
			int subKeyCurveOidId = -1;
			if (publicKeyAlgId == 19 || publicKeyAlgId == 22 || publicKeyAlgId == 27 || publicKeyAlgId == 28)
			{
				curveOidId = PgpHelpers.ResolveEccCurve(publicKeyAlgId, curveOid);
			}
			if (version == 6)
			{
				if (publicKeyAlgId == 1 && keyLength < 3072)
				{
					throw new PgpException(124, "Cannot create the key. KeyLength needs to be at least 3072 for RSA.");
				}
				if (IsDeprecatedAlgorithm((int)publicKeyAlgId, curveOidId, keyUsage))
				{
					throw new PgpException(124, "Cannot create the key with deprecated PublicKeyAlgorithm.");
				}
			}
			// The subkey algorithm ID returned here decides whether a subkey curve is resolved and
			// which version 6 checks apply.
			byte subKeyAlgId = PgpHelpers.ResolveSubkeyAlgorithm(publicKeyAlgId, subKeyAlgorithm, validityInDays);
			if (subKeyAlgId == 19 || subKeyAlgId == 22 || subKeyAlgId == 18 || subKeyAlgId == 27 || subKeyAlgId == 28 || subKeyAlgId == 25 || subKeyAlgId == 26)
			{
				subKeyCurveOidId = PgpHelpers.ResolveCurveId(subKeyAlgId, publicKeyAlgId, curveOid, subKeyAlgorithm, subKeyCurveOid, validityInDays);
			}
			if (version == 6)
			{
				// For subkey ID 1 with compatibleWithBouncyCastle set, validityInDays goes into
				// the keyUsage slot of IsDeprecatedAlgorithm, so a value of 2 or 12 is rejected.
				// In every other case 0 is passed, which never matches that rule.
				if (IsDeprecatedAlgorithm((int)subKeyAlgId, subKeyCurveOidId, (subKeyAlgId == 1 && compatibleWithBouncyCastle != false) ? validityInDays : 0))
				{
					throw new PgpException(124, "Cannot create the subkey with deprecated SubKeyAlgorithm.");
				}
				if (subKeyAlgId == 1 && subKeyLength < 3072)
				{
					throw new PgpException(124, "Cannot create the subkey. SubKeyLength needs to be at least 3072 for RSA.");
				}
			}
			byte symAlg = PgpHelpers.GetSymmetricAlgorithmId(symmetricAlgorithm);
			int packetEncType = PgpHelpers.GetAeadModeId(symmetricAlgorithm);
			// Subkey IDs 25 and 26, or any Argon2 use, require symmetric ID 7, 8 or 9, the AES
			// variants named in the message.
			if (((subKeyAlgId == 25 || subKeyAlgId == 26) || argon2Params != null) && !(symAlg == 7 || symAlg == 8 || symAlg == 9))
			{
				throw new PgpException(124, "Cannot create the subkey. KeyEncryptionAlgorithm must be AES128, AES192 or AES256.");
			}
			// When Argon2 is used, a zero mode ID from GetAeadModeId is rejected.
			if (argon2Params != null && packetEncType == 0)
			{
				throw new PgpException(124, "Invalid KeyEncryptionAlgorithm. An AEAD encryption algorithm must be specified when UseArgon2 is enabled.");
			}
			PgpKey key;
			try
			{
				key = PgpKey.CreateFromParameters(version, userId, passPhrase, keyUsage, PgpHelpers.GetHashAlgorithmId(signatureAlgorithm), symAlg, publicKeyAlgId, curveOidId, subKeyAlgId, subKeyCurveOidId, keyLength, subKeyLength, validityInSeconds, compatibleWithBouncyCastle, packetEncType, argon2Params);
				LogInfo("The key is created");
				// The listener is told before the key joins the list. A CryptographicException
				// during creation becomes PgpException 124 and leaves the list unchanged.
				NotifyKeyChanged(key, true, true);
				keyList.Add(key);
				return key;
			}
			catch (System.Security.Cryptography.CryptographicException e)
			{
				throw new PgpException(e, 124, "Cannot create key.");
			}
		}
		
		public void ClearKeys()
		{
			keyList.Clear();
		}

		/// <summary>
		/// WriteKeys serializes the keys into memory, and the whole buffer is then written in one
		/// PgpHelpers.WriteFile call.
		/// </summary>
		private void SaveKeysToFile(string file, int saveFlags)
		{
			TextBuilder2 data = new TextBuilder2();
			TextBuilder2 logStr = new TextBuilder2();
			logStr.V("Starting to save all ");
			switch (saveFlags)
			{
				case 1:
					logStr.R("public");
					break;
				case 2:
					logStr.R("secret");
					break;
				default:
					logStr.R("public and secret");
					break;
			}
			logStr.R(" keys to \"");
			logStr.R(file);
			logStr.R("\"");
			LogInfo(logStr.b());
			WriteKeys(saveFlags, data);
			PgpHelpers.WriteFile(file, data.Y(), data.S());
		}
		
		/// <summary>
		/// Collects the public and/or secret data of each key, in list order and as the saveFlags
		/// bits select, then exports them all in one KeyRing2.ExportKeyRings call. A key that lacks
		/// a requested part is skipped, but the listener is still notified for it.
		/// </summary>
		private void WriteKeys(int saveFlags, TextBuilder2 byteData)
		{
			ObjectList2 keys = new ObjectList2();
			TextBuilder2 logStr = new TextBuilder2();
			for (int i = 0; i < keyList.Count; i++)
			{
				PgpKey key = (PgpKey)keyList[i];
				logStr.V("Saving key: ");
				key.WriteExpiration(logStr);
				LogInfo(logStr.b());
				if ((saveFlags & 1) != 0)
				{
					NotifyKeyChanged(key, true, false);
					if (key.HasPublicKeyData())
					{
						keys.Add(key.GetPublicKeyData());
					}
				}
				if ((saveFlags & 2) != 0)
				{
					NotifyKeyChanged(key, false, true);
					if (key.HasSecretKey())
					{
						keys.Add(key.GetSecretKeyData());
					}
				}
			}
			KeyRing2.ExportKeyRings(keys, byteData);
		}

		/// <summary>
		/// Writes every key to pubring.kbx, then exports each key's files into private-keys-v1.d. A
		/// failure on one key is reported to the listener with code 117 and the loop goes on to the
		/// next key; without a listener the failure is not reported.
		/// </summary>
		private void SaveGpg2Keyring(string file, int compress)
		{
			TextBuilder2 logStr = new TextBuilder2();
			logStr.V("Starting to save all public and secret keys to \"");
			logStr.R(file);
			logStr.R("\"");
			LogInfo(logStr.b());
			TextBuilder2 pubDirName = new TextBuilder2();
			TextBuilder2 priDirName = new TextBuilder2();
			PgpHelpers.AppendJoinedPath(file, "pubring.kbx", pubDirName);
			KeyRingFile.D(pubDirName.b(), keyList);
			PgpHelpers.JoinPath(file, "private-keys-v1.d", priDirName);
			string dirName = priDirName.b();
			// The directory must exist before the per-key exports write into it.
			PgpHelpers.EnsureDirectory(dirName);
			for (int i = 0; i < keyList.Count; i++)
			{
				PgpKey key = (PgpKey)keyList[i];
				try
				{
					key.ExportKeyFiles(dirName, compress);
				}
				catch (Exception e)
				{
					TextBuilder2 tempStr = new TextBuilder2();
					tempStr.V("Cannot save private key: ");
					key.WritePublicKey(tempStr);
					tempStr.R(". ");
					tempStr.R(PgpException.D(e));
					if (listener != null)
						listener.s(117, tempStr.b());
				}
			}
		}

		/// <summary>
		/// Null or empty input does nothing. When IsOneOctetLength returns true for the first byte,
		/// the data is treated as ASCII armored and converted to binary before parsing.
		/// </summary>
		private void DecodeKeys(TextBuilder2 data)
		{
			if (data != null && data.S() > 0)
			{
				if (PgpHelpers.IsOneOctetLength(data.Y()[0]))
				{
					LogDebug("Key file is ASCII armored, starting to decode");
					ArmorDecoder armoredDec = new ArmorDecoder();
					TextBuilder2 binData = new TextBuilder2();
					// The loop ends only when data.S() reaches 0, so F must remove from data what
					// it decodes. The decoded parts are concatenated in order.
					while (data.S() > 0)
					{
						armoredDec.F(data, true);
						binData.R(armoredDec.J(), armoredDec.m());
					}
					data.ym(binData);
				}
				ObjectList2 keys = new ObjectList2();
				LogDebug("Starting to decode PGP keys");
				StringList3 gwS = new StringList3();
				// Warnings collected in gwS are forwarded as code 117 messages; parse exceptions
				// are not caught here.
				KeyRing2.ParseKeyBlock(data.Y(), data.S(), keys, strict, gwS);
				if (gwS.X() > 0 && listener != null)
				{
					for (int i = 0; i < gwS.X(); i++)
					{
						listener.s(117, gwS.c(i));
					}
				}
				LogDebug("Starting to combine public and secret keys");
				// With true, each key is looked up by ID so that the secret and public parts of
				// one key share a PgpKey.
				CombineKeys(keys, true, null);
			}
		}

		/// <summary>
		/// Turns parsed KeyRing2 entries into entries of keyList. A fully revoked entry always
		/// becomes a new PgpKey holding public data only. Otherwise, with the lookup flag set, an
		/// entry with the same key ID is reused, and the entry then receives secret or public data
		/// depending on HasSecretKey.
		/// </summary>
		private void CombineKeys(ObjectList2 pgpKeys, bool pgpKeysIncludeSecretKeyFlag, string defaultNewKeyKeyId)
		{
			if (pgpKeys != null && pgpKeys.Count > 0)
			{
				TextBuilder2 keyId = new TextBuilder2();
				for (int i = 0; i < pgpKeys.Count; i++)
				{
					KeyRing2 pgpKey = (KeyRing2)pgpKeys[i];
					PgpKey key = null;
					if (pgpKey.IsFullyRevoked())
					{
						LogDebug("Found a revocation certification");
						key = new PgpKey();
						keyList.Add(key);
						key.SetPublicKeyData(pgpKey);
						key.SetUserIdMonitor(listener);
					}
					else
					{
						if (pgpKeysIncludeSecretKeyFlag)
						{
							// keyId is reused across iterations, so it is cleared before
							// WriteKeyId fills it.
							keyId.c();
							pgpKey.WriteKeyId(keyId);
							// If WriteKeyId leaves keyId empty, FindKey treats it as '*' and
							// returns the first entry of a non-empty list.
							key = FindKey(keyId.b());
						}
						if (key == null)
						{
							key = new PgpKey();
							keyList.Add(key);
							key.SetUserIdMonitor(listener);
						}
						if (pgpKey.HasSecretKey())
						{
							key.SetSecretKeyData(pgpKey);
							NotifyKeyChanged(key, false, true);
						}
						else
						{
							// defaultNewKeyKeyId is applied only to public-only entries.
							if (!PgpHelpers.IsNullOrEmpty(defaultNewKeyKeyId))
							{
								key.SetPassphraseText(defaultNewKeyKeyId);
							}
							key.SetPublicKeyData(pgpKey);
							NotifyKeyChanged(key, true, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Finds the target by the text WritePublicKey produces; keyId plays no part in the lookup.
		/// An unmatched key is appended as it is, unless it is a revocation, which throws code 114.
		/// </summary>
		private void MergeKey(PgpKey key, TextBuilder2 keyId)
		{
			TextBuilder2 tempKeyId = new TextBuilder2();
			key.WritePublicKey(tempKeyId);
			PgpKey dstKey = FindKey(tempKeyId.b());
			if (dstKey != null)
			{
				if (key.IsRevocationKey())
				{
					// Update revoke certification
					dstKey.ApplyRevocation(key);
				}
				else
				{
					// Mask of the parts copied, passed to TransferSubkey: 1 for public, 2 for
					// secret, so 3 means both were copied.
					int existKeyType = 0;
					if (key.HasPublicKeyData())
					{
						existKeyType |= 0x01;
						dstKey.SetPublicKeyData(key.GetPublicKeyData());
					}
					if (key.HasSecretKey())
					{
						existKeyType |= 0x02;
						dstKey.SetSecretKeyData(key.GetSecretKeyData());
					}
					dstKey.TransferSubkey(existKeyType);
				}
			}
			else
			{
				if (key.IsRevocationKey())
				{
					throw new PgpException(114, "Cannot find the key to revoke.");
				}
				keyList.Add(key);
			}
		}
		
		/// <summary>
		/// Returns true for IDs 2, 3, 16, 17 and 22 in every case, for ID 1 only when keyUsage is
		/// exactly 2 or 12, and for ID 18 only with curve ID 5. For example, (1, 0, 3) gives false
		/// and (1, 0, 2) gives true.
		/// </summary>
		private bool IsDeprecatedAlgorithm(int algId, int oidId, int keyUsage)
		{
			if (algId == 17 || algId == 16 || algId == 2 || algId == 3 || (algId == 1 && (keyUsage == 2 || keyUsage == 12)) || algId == 22 || (algId == 18 && oidId == 5))
			{
				return true;
			}
			return false;

		}

		/// <summary>
		/// Info messages go to OnPassphraseChanged and debug messages to OnKeyLoaded; without a
		/// listener, both methods do nothing.
		/// </summary>
		private void LogInfo(string message)
		{
			if (listener != null)
			{
				listener.OnPassphraseChanged(message);
			}
		}
		
		private void LogDebug(string message)
		{
			if (listener != null)
			{
				listener.OnKeyLoaded(message);
			}
		}

		private void NotifyKeyChanged(PgpKey key, bool existPubKey, bool existSecKey)
		{
			if (listener != null)
			{
				listener.OnKeyAdded(key, existPubKey, existSecKey);
			}
		}
		
		/// <summary>
		/// Returns null when the list is empty, and the first key when keyId is null, empty or '*'.
		/// Otherwise it returns the first key in list order that CanGenerateRevocation or HasUserId
		/// accepts, so a later duplicate is never returned.
		/// </summary>
		internal PgpKey FindKey(string keyId)
		{
			TextBuilder2 logStr = new TextBuilder2();
			logStr.V("Trying find key \"");
			logStr.R(keyId);
			logStr.R("\"");
			LogInfo(logStr.b());
			if (keyList == null || keyList.Count <= 0)
			{
				return null;
			}
			String key = keyId;
			if (PgpHelpers.IsNullOrEmpty(key))
			{
				key = "*";
			}
			
			TextBuilder2 inKey = new TextBuilder2();
			inKey.V(key);
			if (inKey.yR("*") == true)
			{
				return (PgpKey)keyList[0];
			}
			for (int i = 0; i < keyList.Count; i++)
			{
				PgpKey tmpKey = (PgpKey)keyList[i];
				if (tmpKey.CanGenerateRevocation(key) || tmpKey.HasUserId(key))
				{
					LogDebug("Key is found");
					return tmpKey;
				}
			}
			LogDebug("Cannot find specified key");
			return null;
		}
		
		/// <summary>
		/// Joins the ToString output of each key with no separator.
		/// </summary>
		public override string ToString()
		{
			description.c();
			for (int i = 0; i < keyList.Count; i++)
			{
				PgpKey key = (PgpKey)keyList[i];
				description.R(key.ToString());
			}
			string result = description.b();
			return result;
		}
	}
}
