/*
 * Keeps a list of PgpKey objects that it loads, saves, imports, deletes and creates, reporting to
 * an optional PgpKeyMonitor. Loaders clear the list and pass raw bytes to LoadFromBuffer, which
 * strips ASCII armor, parses rings with PgpKeyRing.ReadKeyRing and lets CombineKeys join the
 * public and secret rings of one key; a GPG2 keybox goes through KeyringReader. Imports build keys
 * in a temporary manager or a lone PgpKey and fold each in with MergeKey. Saving gathers rings by
 * bit mask in WriteKeys or writes a GPG2 keybox plus per-key secret files. Without a listener
 * every log and warning is dropped.
 */
using System;

namespace Archiving
{
	/// <summary>
	/// The keys list is the one collection every method here reads or changes; loaders replace its
	/// contents, while imports and CreateKey append to it.
	/// </summary>
	internal sealed class KeyringManager : ClaimBase
	{
		/// <summary>
		/// Optional; while null, logging, key notifications and parser warnings are skipped, and
		/// KeyringReader and new keys get null as their monitor.
		/// </summary>
		private PgpKeyMonitor listener;
		/// <summary>
		/// Passed to PgpKeyRing.ReadKeyRing on each buffer load, so it must be set before loading
		/// to affect the parsed keys.
		/// </summary>
		private bool trustAll;
		private ObjectList keys;
		/// <summary>
		/// Reused by every ToString call rather than allocated per call.
		/// </summary>
		private TextBuffer output;
		internal KeyringManager()
		{
			listener = null;
			trustAll = false;
			keys = new ObjectList();
			output = new TextBuffer();
			ClearKeys();
		}

		public void LoadKeyring(string keyringPath, string publicKeyFile, string secretKeyFile)
		{
			// The result of KeyringReader.A picks the GPG2 layout, which changes both the default
			// file names and how the public file is parsed.
			bool isGpg2 = KeyringReader.A(keyringPath);
			TextBuffer filePath; TextBuffer fileData; TextBuffer message; string fileName; KeyringReader reader; ObjectList keyRings;

			// Empty names get defaults: a GPG2 keyring uses pubring.kbx and the private-keys-v1.d
			// folder for secrets, the older layout pubring.gpg and secring.gpg.
			if (PgpHelpers.IsNullOrEmpty(publicKeyFile))
				publicKeyFile = isGpg2 ? "pubring.kbx" : "pubring.gpg";
			if (PgpHelpers.IsNullOrEmpty(secretKeyFile))
				secretKeyFile = isGpg2 ? "private-keys-v1.d" : "secring.gpg";

			// The check runs before ClearKeys, so when it throws 115 the keys already held stay
			// untouched.
			CheckKeyringFiles(keyringPath, publicKeyFile, secretKeyFile, isGpg2);

			filePath = new TextBuffer();
			fileData = new TextBuffer();
			message = new TextBuffer();
			message.dRo("Starting to load keys from \"");
			message.dRu(keyringPath);
			message.dRu("\", secret key file name \"");
			message.dRu(secretKeyFile);
			message.dRu("\", public key file name \"");
			message.dRu(publicKeyFile);
			message.dRu("\"");
			LogInfo(message.y());
			ClearKeys();
			// When this holds, keyringPath is treated as a folder holding separate public and
			// secret files; otherwise keyringPath itself is read as one keyring file that may hold
			// both.
			if (PgpHelpers.IsEmptyOrDirectory(keyringPath, publicKeyFile, secretKeyFile))
			{
				PgpHelpers.ResolveFilePath(keyringPath, publicKeyFile, filePath);
				fileName = filePath.y();
				// A file that does not resolve to an absolute, non-directory path is only logged,
				// so in the older layout the secret file below still loads.
				if (PgpHelpers.IsAbsolutePath(fileName) && !PgpHelpers.IsDirectoryPath(fileName))
				{
					message.dRo("Starting to load all public keys from \"");
					message.dRu(fileName);
					message.dRu("\"");
					LogInfo(message.y());
					PgpHelpers.ReadFileInto(fileName, fileData);
					// The GPG2 secret directory is not read here: its path goes to CombineKeys
					// with merging off, which records it with AddKeyFile on each public-only key.
					if (isGpg2)
					{
						PgpHelpers.ResolveFilePath(keyringPath, secretKeyFile, filePath);
						reader = new KeyringReader();
						reader.r(listener);
						reader.y(fileData.P());
						keyRings = reader.q();
						CombineKeys(keyRings, false, filePath.y());
					}
					else
						LoadFromBuffer(fileData);
				}
				else
				{
					message.dRo("Public keys file \"");
					message.dRu(fileName);
					message.dRu("\" not existed");
					LogInfo(message.y());
				}
				// Secret rings load after public ones; CombineKeys merges by the ring's
				// WriteArmoredKey text, so a secret ring with the same text joins the key its
				// public ring created.
				if (!isGpg2)
				{
					PgpHelpers.ResolveFilePath(keyringPath, secretKeyFile, filePath);
					fileName = filePath.y();
					if (PgpHelpers.IsAbsolutePath(fileName) && !PgpHelpers.IsDirectoryPath(fileName))
					{
						message.dRo("Starting to load all secret keys from \"");
						message.dRu(fileName);
						message.dRu("\"");
						LogInfo(message.y());
						PgpHelpers.ReadFileInto(fileName, fileData);
						LoadFromBuffer(fileData);
					}
					else
					{
						message.dRo("Secret keys file \"");
						message.dRu(fileName);
						message.dRu("\" not existed");
						LogInfo(message.y());
					}
				}
			}
			else
			{
				PgpHelpers.ReadFileInto(keyringPath, fileData);
				LoadFromBuffer(fileData);
			}

			// An empty result is not an error; it is only logged.
			if (keys.Count <= 0)
				LogDetail("No key found in keyring");
		}
		/// <summary>
		/// Secret data is parsed before public data; because LoadFromBuffer merges, a public ring
		/// matching a loaded secret ring completes that key instead of adding another.
		/// </summary>
		public void LoadFromKeyData(byte[] publicKeyData, int publicKeyLength, byte[] secretKeyData, int secretKeyLength)
		{
			TextBuffer buffer;

			buffer = new TextBuffer();
			LogInfo("Starting to load keys from pubKeyData and secKeyData");
			ClearKeys();
			buffer.H(secretKeyData, secretKeyLength);
			LoadFromBuffer(buffer);
			buffer.H(publicKeyData, publicKeyLength);
			LoadFromBuffer(buffer);
		}
		/// <summary>
		/// Replaces the list with whatever one buffer holds, armored or binary.
		/// </summary>
		public void LoadFromBytes(byte[] data, int length)
		{
			TextBuffer buffer;

			buffer = new TextBuffer();
			LogInfo("Starting to load keys from data");
			ClearKeys();
			buffer.H(data, length);
			LoadFromBuffer(buffer);
		}
		/// <summary>
		/// Returns the field itself, so callers that add or remove entries change this manager's
		/// key set.
		/// </summary>
		public ObjectList GetKeys()
		{
			return keys;
		}
		public void SetListener(PgpKeyMonitor value)
		{
			listener = value;
		}
		public bool GetTrustAll()
		{
			return trustAll;
		}
		public void SetTrustAll(bool value)
		{
			trustAll = value;
		}

		/// <summary>
		/// Throws 115 only when both sides are missing; one missing file is just logged. Example: a
		/// GPG2 folder without pubring.kbx but whose private-keys-v1.d resolves to an absolute path
		/// passes.
		/// </summary>
		public void CheckKeyringFiles(string keyringPath, string publicKeyFile, string secretKeyFile, bool isGpg2)
		{
			TextBuffer filePath; TextBuffer message; bool publicMissing; bool secretMissing;

			filePath = new TextBuffer();
			message = new TextBuffer();
			publicMissing = false;
			secretMissing = false;
			message.dRo("Starting to check keyring file \"");
			message.dRu(keyringPath);
			message.dRu("\", secret key file name \"");
			message.dRu(secretKeyFile);
			message.dRu("\", public key file name \"");
			message.dRu(publicKeyFile);
			message.dRu("\"");
			LogInfo(message.y());

			if (PgpHelpers.IsEmptyOrDirectory(keyringPath, publicKeyFile, secretKeyFile))
			{
				PgpHelpers.ResolveFilePath(keyringPath, publicKeyFile, filePath);
				if (!PgpHelpers.IsAbsolutePath(filePath.y()) || PgpHelpers.IsDirectoryPath(filePath.y()))
					publicMissing = true;
				message.dRo("Public keys file \"");
				message.dRu(filePath.y());
				message.dRu("\" ");
				message.dRu(publicMissing ? "not existed" : "OK");
				LogDetail(message.y());

				PgpHelpers.ResolveFilePath(keyringPath, secretKeyFile, filePath);
				message.dRo("Secret keys file \"");
				message.dRu(filePath.y());
				// In GPG2 the secret path names a folder, so a directory is accepted and only the
				// absolute-path test applies.
				if (isGpg2)
				{
					if (!PgpHelpers.IsAbsolutePath(filePath.y()))
						secretMissing = true;
				}
				else
				{
					if (!PgpHelpers.IsAbsolutePath(filePath.y()) || PgpHelpers.IsDirectoryPath(filePath.y()))
						secretMissing = true;
				}
				message.dRo("Secret keys file \"");
				message.dRu(filePath.y());
				message.dRu("\" ");
				message.dRu(secretMissing ? "not existed" : "OK");
				LogDetail(message.y());
			}
			else
			{
				// Single-file mode has one path, so a non-absolute path marks both sides missing
				// and triggers the throw below.
				if (!PgpHelpers.IsAbsolutePath(keyringPath))
				{
					secretMissing = true;
					publicMissing = true;
				}
			}
			if (publicMissing && secretMissing)
				throw new EdiException(115, "Invalid Keyring file path");
		}

		/// <summary>
		/// Folder mode writes either the GPG2 layout or two files (mask 1 public, 2 secret);
		/// single-file mode writes mask 3, both parts, and rejects GPG2 with 116. Only IOException
		/// is rewrapped as 116; other exceptions pass through unchanged.
		/// </summary>
		public void SaveKeyring(string keyringPath, string publicKeyFile, string secretKeyFile, bool gpg2Format)
		{
			TextBuffer message; TextBuffer filePath;

			message = new TextBuffer();
			message.dRo("Starting to save current keyring to \"");
			message.dRu(keyringPath);
			message.dRu("\"");
			if (gpg2Format)
				message.dRu(" in GPG2 format");
			LogInfo(message.y());

			try
			{
				if (PgpHelpers.IsEmptyOrDirectory(keyringPath, publicKeyFile, secretKeyFile))
				{
					if (gpg2Format)
						SaveGpg2Keyring(keyringPath);
					else
					{
						filePath = new TextBuffer();
						PgpHelpers.ResolveFilePath(keyringPath, publicKeyFile, filePath);
						SaveKeysToFile(filePath.y(), 1);
						PgpHelpers.ResolveFilePath(keyringPath, secretKeyFile, filePath);
						SaveKeysToFile(filePath.y(), 2);
					}
				}
				else
				{
					if (gpg2Format)
						throw new EdiException(116, "Cannot save GPG2 keyring to a file.");
					SaveKeysToFile(keyringPath, 3);
				}
				LogInfo("Finished saving current keyring");
			}
			catch (System.IO.IOException error)
			{
				throw new EdiException(116, "Save keyring error: " + EdiException.j(error));
			}
		}
		public void ImportKey(string keyringPath, string publicKeyFile, string secretKeyFile, TextBuffer keyId, bool importAll)
		{
			TextBuffer message; KeyringManager source; ObjectList sourceKeys; int index; PgpKey key; PgpKey loadedKey;

			message = new TextBuffer();
			message.dRo("Starting to import key \"");
			message.dRu(keyId.y());
			message.dRu("\" from file \"");
			message.dRu(keyringPath);
			message.dRu("\", secret key file name \"");
			message.dRu(secretKeyFile);
			message.dRu("\", public key file name \"");
			message.dRu(publicKeyFile);
			message.dRu("\"");
			LogInfo(message.y());

			// Only importAll together with an empty or "*" id imports every key of the source; any
			// other id loads one matching key through PgpKey.LoadFromKeyRing.
			if (importAll && (keyId.j() == 0 || keyId.dTW("*")))
			{
				source = new KeyringManager();
				source.LoadKeyring(keyringPath, publicKeyFile, secretKeyFile);
				sourceKeys = source.GetKeys();
				for (index = 0; index < sourceKeys.Count; index++)
				{
					key = (PgpKey)sourceKeys[index];
					// keyId is rewritten only while it is still empty or "*", so once the first
					// key's ExportSubkeyBlock fills it with other text, later keys leave it and
					// the caller sees that text.
					if (keyId.j() == 0 || keyId.dTW("*"))
					{
						keyId.D();
						key.ExportSubkeyBlock(keyId);
					}
					MergeKey(key, keyId);
				}
			}
			else
			{
				loadedKey = new PgpKey();
				loadedKey.LoadFromKeyRing(keyringPath, publicKeyFile, secretKeyFile, keyId.y());
				MergeKey(loadedKey, keyId);
			}
			LogInfo("Finished key importing");
		}
		/// <summary>
		/// Byte-based twin of ImportKey: the same import-all rule, with LoadFromBytes or
		/// PgpKey.LoadFromBytes as the source.
		/// </summary>
		public void ImportKeyFromData(byte[] data, int length, TextBuffer keyId, bool importAll)
		{
			TextBuffer message; KeyringManager source; ObjectList sourceKeys; int index; PgpKey key; PgpKey loadedKey;

			message = new TextBuffer();
			message.dRo("Starting to import key \"");
			message.dRu(keyId.y());
			message.dRu("\" from data (length = ");
			message.dRJ(length);
			message.dRu(")");
			LogInfo(message.y());

			if (importAll && (keyId.j() == 0 || keyId.dTW("*")))
			{
				source = new KeyringManager();
				source.LoadFromBytes(data, length);
				sourceKeys = source.GetKeys();
				for (index = 0; index < sourceKeys.Count; index++)
				{
					key = (PgpKey)sourceKeys[index];
					if (keyId.j() == 0 || keyId.dTW("*"))
					{
						keyId.D();
						key.ExportSubkeyBlock(keyId);
					}
					MergeKey(key, keyId);
				}
			}
			else
			{
				loadedKey = new PgpKey();
				loadedKey.LoadFromBytes(data, length, keyId.y());
				MergeKey(loadedKey, keyId);
			}
			LogInfo("Finished key importing");
		}
		public void DeleteKey(string keyId)
		{
			TextBuffer message; PgpKey key;

			message = new TextBuffer();
			message.dRo("Starting to delete key \"");
			message.dRu(keyId);
			message.dRu("\"");
			LogInfo(message.y());

			// FindKey maps an empty or "*" id to the first key, so such a call deletes keys[0]; an
			// unknown id or an empty list throws 114.
			key = FindKey(keyId);
			if (key == null)
				throw new EdiException(114, PgpHelpers.GetErrorText(114));
			NotifyKeyUpdated(key, true, true);
			keys.Remove(key);
			LogInfo("The key is deleted");
		}
		/// <summary>
		/// Checks run in this order: user id (121), passphrase unless allowEmptyPassphrase (122),
		/// signing flag (124), hash (126), symmetric (125), public-key algorithm (109). Example:
		/// keyFlags 0x0C fails because 0x0C &amp; 0x02 is 0.
		/// </summary>
		public PgpKey CreateKey(string userId, string passphrase, int keyLength, int subKeyLength, int keyFlags, string hashAlgorithm, string symmetricAlgorithm, string publicKeyAlgorithm, string eccAlgorithm, string subKeyAlgorithm, string subKeyCurve, int subKeyOption, uint validityTime, bool createOption, bool allowEmptyPassphrase)
		{
			bool legacyRsa = false;
			TextBuffer message; byte algorithm; byte subAlgorithm; int curveId; int subKeyCurveId;
			PgpKey created; PgpKey result;

			message = new TextBuffer();

			message.dRo("UserId: ");
			message.dRu(userId);
			message.dRu(", KeyLength: ");
			message.dRJ(keyLength);
			message.dRu(", SubKeyLength: ");
			message.dRJ(subKeyLength);
			message.dRu(", KeyFlags: ");
			message.dRJ(keyFlags);
			message.dRu(", Signature algorithm: ");
			message.dRu(hashAlgorithm);
			message.dRu(", Symmetric algorithm: ");
			message.dRu(symmetricAlgorithm);
			message.dRu(", Public Key algorithm: ");
			message.dRu(publicKeyAlgorithm);
			message.dRJ(keyLength);
			message.dRu(", ECC algorithm: ");
			message.dRu(eccAlgorithm);
			message.dRu(", SubKey algorithm: ");
			message.dRu(subKeyAlgorithm);
			message.dRu(", SubKey curve: ");
			message.dRu(subKeyCurve);
			message.dRu(", Validity Time: ");
			message.dRY(validityTime);
			message.dRu(" sec");
			LogDetail(message.y());

			if (!PgpHelpers.IsValidUserId(userId))
				throw new EdiException(121, PgpHelpers.GetErrorText(121));
			if (!allowEmptyPassphrase && PgpHelpers.IsNullOrEmpty(passphrase))
				throw new EdiException(122, PgpHelpers.GetErrorText(122));
			if ((keyFlags & 0x02) == 0)
				throw new EdiException(124, "Key must support signing. KeyUsage flag must include 0x02.");
			// Each parsed algorithm byte must appear in the table returned by its PgpHelpers
			// getter; the symmetric and public-key checks below follow the same pattern.
			if (!PgpHelpers.ContainsByte(PgpHelpers.GetSaltHeader(), PgpHelpers.ParseHashAlgorithm(hashAlgorithm)))
			{
				message.dRo("Unsupported hash: ");
				message.dRu(hashAlgorithm);
				message.dRu(".");
				throw new EdiException(126, message.y());
			}
			if (!PgpHelpers.ContainsByte(PgpHelpers.GetSessionKeyHeader(), PgpHelpers.ParseSymmetricAlgorithm(symmetricAlgorithm)))
			{
				message.dRo("Unsupported symmetric algorithm: ");
				message.dRu(symmetricAlgorithm);
				message.dRu(".");
				throw new EdiException(125, message.y());
			}
			// The message buffer is reused to compare the name; RSA-LEGACY becomes RSA with
			// legacyRsa set, which PgpKey.CreateKey receives.
			message.dRo(publicKeyAlgorithm);
			message.w();
			if (message.dTW("RSA-LEGACY"))
			{
				publicKeyAlgorithm = "RSA";
				legacyRsa = true;
			}
			if (!PgpHelpers.ContainsByte(PgpHelpers.GetIvPrefix(), PgpHelpers.ParsePublicKeyAlgorithm(publicKeyAlgorithm)))
			{
				message.dRo("Unsupported public key algorithm: ");
				message.dRu(publicKeyAlgorithm);
				message.dRu(".");
				throw new EdiException(109, message.y());
			}
			algorithm = PgpHelpers.ParsePublicKeyAlgorithm(publicKeyAlgorithm);
			subAlgorithm = PgpHelpers.ResolveSubkeyAlgorithm(algorithm, subKeyAlgorithm, subKeyOption);
			curveId = 0;
			subKeyCurveId = -1;
			// Only primary algorithms 19 and 22 resolve a curve, others keep 0; a subkey curve is
			// resolved for 19, 22 and 18 only, else it stays -1.
			if (algorithm == 19 || algorithm == 22)
				curveId = PgpHelpers.ResolveCurveIdForAlgorithm(algorithm, eccAlgorithm);
			if (subAlgorithm == 19 || subAlgorithm == 22 || subAlgorithm == 18)
				subKeyCurveId = PgpHelpers.ResolveCurveId(algorithm, eccAlgorithm, subKeyAlgorithm, subKeyCurve);
			// Only CryptographicException is rewrapped as 124; the key is added and announced only
			// after creation succeeds.
			try
			{
				created = PgpKey.CreateKey(userId, passphrase, keyFlags, PgpHelpers.ParseHashAlgorithm(hashAlgorithm), PgpHelpers.ParseSymmetricAlgorithm(symmetricAlgorithm), algorithm, curveId, subAlgorithm, subKeyCurveId, keyLength, subKeyLength, validityTime, legacyRsa, createOption);
				LogInfo("The key is created");
				NotifyKeyUpdated(created, true, true);
				keys.Add(created);
				result = created;
			}
			catch (System.Security.Cryptography.CryptographicException error)
			{
				throw new EdiException(error, 124, "Cannot create key.");
			}
			return result;
		}

		public void ClearKeys()
		{
			keys.Clear();
		}

		/// <summary>
		/// keyTypes 1 and 2 log public or secret; any other value logs both, and WriteKeys treats
		/// it as a bit mask, so 3 writes both.
		/// </summary>
		private void SaveKeysToFile(string fileName, int keyTypes)
		{
			TextBuffer content; TextBuffer message;

			content = new TextBuffer();
			message = new TextBuffer();
			message.dRo("Starting to save all ");
			switch (keyTypes)
			{
				case 1:
					message.dRu("public");
					break;
				case 2:
					message.dRu("secret");
					break;
				default:
					message.dRu("public and secret");
					break;
			}

			message.dRu(" keys to \"");
			message.dRu(fileName);
			message.dRu("\"");
			LogInfo(message.y());
			WriteKeys(keyTypes, content);
			PgpHelpers.WriteFileBytes(fileName, content.P(), content.j());
		}
		/// <summary>
		/// Rings are collected in list order, public before secret for each key when both bits are
		/// set; the listener is notified even when a key lacks the requested part.
		/// </summary>
		private void WriteKeys(int keyTypes, TextBuffer target)
		{
			ObjectList keyRings; TextBuffer message; int index; PgpKey key;

			keyRings = new ObjectList();
			message = new TextBuffer();
			for (index = 0; index < keys.Count; index++)
			{
				key = (PgpKey)keys[index];
				message.dRo("Saving key: ");
				key.ExportSubkeyBlock(message);
				LogInfo(message.y());
				if ((keyTypes & 0x01) != 0)
				{
					NotifyKeyUpdated(key, true, false);
					if (key.HasPublicKey())
						keyRings.Add(key.GetPublicKeyData());
				}
				if ((keyTypes & 0x02) != 0)
				{
					NotifyKeyUpdated(key, false, true);
					if (key.HasSecretKey())
						keyRings.Add(key.GetSecretKey());
				}
			}
			PgpKeyRing.ExportKeys(keyRings, target);
		}
		/// <summary>
		/// The keybox is written whole by KeyringReader.I; secret files go into private-keys-v1.d,
		/// created if missing. A key that fails becomes warning 117 to the listener, or is skipped
		/// silently without one, and the loop goes on.
		/// </summary>
		private void SaveGpg2Keyring(string directory)
		{
			TextBuffer message; TextBuffer publicPath; TextBuffer secretPath; string secretDirectory; int index; PgpKey key;

			message = new TextBuffer();
			message.dRo("Starting to save all public and secret keys to \"");
			message.dRu(directory);
			message.dRu("\"");
			LogInfo(message.y());

			publicPath = new TextBuffer();
			secretPath = new TextBuffer();

			PgpHelpers.ResolveFilePath(directory, "pubring.kbx", publicPath);
			KeyringReader.I(publicPath.y(), keys);

			PgpHelpers.BuildFilePath(directory, "private-keys-v1.d", secretPath);
			secretDirectory = secretPath.y();
			PgpHelpers.EnsureDirectoryExists(secretDirectory);
			for (index = 0; index < keys.Count; index++)
			{
				key = (PgpKey)keys[index];
				try
				{
					key.WriteKeyFiles(secretDirectory);
				}
				catch (Exception error)
				{
					TextBuffer warning = new TextBuffer();
					warning.dRo("Cannot save private key: ");
					key.ExportKeyPackets(warning);
					warning.dRu(". ");
					warning.dRu(EdiException.j(error));
					if (listener != null)
						listener.l(117, warning.y());
				}
			}
		}

		private void LoadFromBuffer(TextBuffer data)
		{
			ArmorDecoder decoder; TextBuffer decoded; ObjectList keyRings; StringList warnings; int index;
			// Null or empty input adds nothing and leaves the list as it is.
			if (data == null || data.j() <= 0)
				return;
			// A first byte passing IsOneOctetLength marks armored text; every armored part is
			// decoded into one buffer, which dTN then places in data for parsing.
			if (PgpHelpers.IsOneOctetLength(data.P()[0]))
			{
				LogDetail("Key file is ASCII armored, starting to decode");
				decoder = new ArmorDecoder();
				decoded = new TextBuffer();
				while (data.j() > 0)
				{
					decoder.c(data, true);
					decoded.w(decoder.s(), decoder.H());
				}
				data.dTN(decoded);
			}

			keyRings = new ObjectList();
			LogDetail("Starting to decode PGP keys");
			warnings = new StringList();
			PgpKeyRing.ReadKeyRing(data.P(), data.j(), keyRings, trustAll, warnings);
			// Parser warnings go to the listener under code 117 and are dropped without one.
			if (warnings.r() > 0 && listener != null)
			{
				for (index = 0; index < warnings.r(); index++)
					listener.l(117, warnings.dCh(index));
			}
			LogDetail("Starting to combine public and secret keys");
			CombineKeys(keyRings, true, null);
		}
		/// <summary>
		/// Each ring becomes or joins a PgpKey. With mergeExisting, the ring's WriteArmoredKey text
		/// looks up an existing key, so a public and a secret ring with the same text share one
		/// key. If that text is empty, FindKey returns the first key.
		/// </summary>
		private void CombineKeys(ObjectList keyRings, bool mergeExisting, string keyFile)
		{
			TextBuffer keyId; int index; PgpKeyRing keyRing; PgpKey key;
			if (keyRings == null || keyRings.Count <= 0)
				return;
			keyId = new TextBuffer();
			for (index = 0; index < keyRings.Count; index++)
			{
				keyRing = (PgpKeyRing)keyRings[index];
				key = null;
				// An empty ring is logged as a revocation certificate and always gets its own new
				// key, never merged.
				if (keyRing.IsEmptyKeyRing())
				{
					LogDetail("Found a revocation certification");
					key = new PgpKey();
					keys.Add(key);
					key.SetPublicKey(keyRing);
					key.SetMonitor(listener);
				}
				else
				{
					if (mergeExisting)
					{
						keyId.D();
						keyRing.WriteArmoredKey(keyId);
						key = FindKey(keyId.y());
					}
					if (key == null)
					{
						key = new PgpKey();
						keys.Add(key);
						key.SetMonitor(listener);
					}

					if (keyRing.HasSecretKey())
					{
						key.SetSecretKey(keyRing);
						NotifyKeyUpdated(key, false, true);
					}
					else
					{
						// keyFile is attached only to public-only rings; LoadFromBuffer passes
						// null, so only the GPG2 path records it.
						if (!PgpHelpers.IsNullOrEmpty(keyFile))
							key.AddKeyFile(keyFile);
						key.SetPublicKey(keyRing);
						NotifyKeyUpdated(key, true, false);
					}
				}
			}
		}
		/// <summary>
		/// Matches by the key's ExportKeyPackets text. A match takes the new public and secret
		/// parts and ReassignKeyRole gets a mask (1 public, 2 secret, 3 both), or, for a
		/// revocation, RemoveRevocationKey is called. Without a match a revocation throws 114,
		/// otherwise the key object itself is appended.
		/// </summary>
		private void MergeKey(PgpKey key, TextBuffer keyId)
		{
			TextBuffer keyText; PgpKey existing; int roles;
			keyText = new TextBuffer();
			key.ExportKeyPackets(keyText);

			existing = FindKey(keyText.y());
			if (existing != null)
			{
				if (key.HasRevocation())
					existing.RemoveRevocationKey(key);
				else
				{
					roles = 0;
					if (key.HasPublicKey())
					{
						roles |= 0x01;
						existing.SetPublicKey(key.GetPublicKeyData());
					}
					if (key.HasSecretKey())
					{
						roles |= 0x02;
						existing.SetSecretKey(key.GetSecretKey());
					}
					existing.ReassignKeyRole(roles);
				}
			}
			else
			{
				if (key.HasRevocation())
					throw new EdiException(114, "Cannot find the key to revoke.");
				keys.Add(key);
			}
		}

		/// <summary>
		/// LogInfo and LogDetail route text to LogProgress and OnKeyAdded; like NotifyKeyUpdated
		/// they do nothing without a listener.
		/// </summary>
		private void LogInfo(string message)
		{
			if (listener != null)
				listener.LogProgress(message);
		}
		private void LogDetail(string message)
		{
			if (listener != null)
				listener.OnKeyAdded(message);
		}
		private void NotifyKeyUpdated(PgpKey key, bool publicPart, bool secretPart)
		{
			if (listener != null)
				listener.OnKeyUpdated(key, publicPart, secretPart);
		}
		/// <summary>
		/// An empty list gives null. A null or empty id becomes "*" and returns the first key;
		/// otherwise the first key in list order whose CanGenerateRevocation or HasUserId accepts
		/// the id wins.
		/// </summary>
		internal PgpKey FindKey(string keyId)
		{
			TextBuffer message; int index; PgpKey key;
			message = new TextBuffer();
			message.dRo("Trying find key \"");
			message.dRu(keyId);
			message.dRu("\"");
			LogInfo(message.y());

			if (keys != null && keys.Count > 0)
			{
				if (PgpHelpers.IsNullOrEmpty(keyId))
					keyId = "*";
				TextBuffer pattern = new TextBuffer();
				pattern.dRo(keyId);
				if (pattern.dTW("*"))
					return (PgpKey)keys[0];
				else
				{
					for (index = 0; index < keys.Count; index++)
					{
						key = (PgpKey)keys[index];
						if (key.CanGenerateRevocation(keyId) || key.HasUserId(keyId))
						{
							LogDetail("Key is found");
							return key;
						}
					}
				}
				LogDetail("Cannot find specified key");
			}
			return null;
		}
		/// <summary>
		/// Concatenates each key's ToString in list order with no separator between them.
		/// </summary>
		public override string ToString()
		{
			int index;
			PgpKey key;

			output.D();
			for (index = 0; index < keys.Count; index++)
			{
				key = (PgpKey)keys[index];
				output.dRu(key.ToString());
			}
			string result = output.y();
			return result;
		}
	}
}
