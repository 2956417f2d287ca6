using System;
using System.IO;
using System.Security.Cryptography;

namespace QueryRewriting
{
	/// <summary>
	/// Holds the in-memory keyring (csKeys) and reports progress, warnings and key changes through
	/// the optional data connection; with no connection every report is silently dropped.
	/// </summary>
	internal sealed class KeyringManager : AsnCodecBase {

		private RecordSourceBase	privDataConnection = null;
		private bool		bUseGPG2KeyFormat = false;
		private AssertionList	csKeys = new AssertionList();
		private TextBuffer	tmp = new TextBuffer();
		

		/// <summary>
		/// The default constructor.
		/// </summary>
		internal KeyringManager() {
			privDataConnection = null;
			bUseGPG2KeyFormat = false;
			ClearKeys();
		}
		
		/// <summary>
		/// Load keys from a keyring file.
		/// This can be used to load the public keyring and the secret keyring at the same time.
		/// </summary>
		/// <param name="keyringFileName">The full path of keyring file.</param>
		/// <param name="pubKeyFileName">The public key file name.</param>
		/// <param name="secKeyFileName">The secret key file name.</param>
		public void LoadKeyring(string keyringFileName, string pubKeyFileName, string secKeyFileName) {
			bool bIsGPG2Keyring; 
		    // Format is detected from the keyring path before defaults are chosen, so the default
		    // file names always match the detected layout.
		    bIsGPG2Keyring = KeyRingWriter.v(keyringFileName);
		    if (CryptoUtil.iH(pubKeyFileName)) {
				pubKeyFileName = (bIsGPG2Keyring) ? "pubring.kbx" : "pubring.gpg";
			}
			if (CryptoUtil.iH(secKeyFileName)) {
				// In the newer layout the secret side is a directory of per-key files, not a
				// single keyring file.
				secKeyFileName = (bIsGPG2Keyring) ? "private-keys-v1.d" : "secring.gpg";
			}
			// Throws before any keys are cleared, so a bad path leaves the current keyring
			// untouched.
			CheckKeyringFiles(keyringFileName, pubKeyFileName, secKeyFileName, bIsGPG2Keyring);
			
			TextBuffer pubTmp;
			TextBuffer secTmp;
			TextBuffer strBld;
			string fileName; 
			KeyRingWriter parser;
			AssertionList newKeys;
			
			pubTmp = new TextBuffer();
			secTmp = new TextBuffer();
			strBld = new TextBuffer();
			strBld.k("Starting to load keys from \"");
			strBld.B(keyringFileName);
			strBld.B("\", secret key file name \"");
			strBld.B(secKeyFileName);
			strBld.B("\", public key file name \"");
			strBld.B(pubKeyFileName);
			strBld.B("\"");
			showMessage(strBld.L());
			// Loading replaces the keyring rather than merging into it.
			ClearKeys();
			// True when the keys live in separate public and secret files under a parent path;
			// otherwise keyringFileName is one combined file.
			if (CryptoUtil.j(keyringFileName, pubKeyFileName, secKeyFileName)) {
				//load public keys
				CryptoUtil.G(keyringFileName, pubKeyFileName, pubTmp); //load pubring.gpg, etc.
				fileName = pubTmp.L();
				if (CryptoUtil.iQ(fileName) && !CryptoUtil.ij(fileName)) {
					strBld.k("Starting to load all public keys from \"");
					strBld.B(fileName);
					strBld.B("\"");
					showMessage(strBld.L());
					CryptoUtil.ie(fileName, secTmp);

					if (bIsGPG2Keyring) {
						// Only the secret key path is resolved here; the keybox itself is parsed
						// from the bytes already read, and each key remembers the secret path.
						CryptoUtil.G(keyringFileName, secKeyFileName, pubTmp); //load private-keys-v1.d, etc.
						parser = new KeyRingWriter();
						parser.N(privDataConnection);
						parser.B(secTmp.M());
						newKeys = parser.j();
                        // Fixup is off, so every parsed key becomes a new entry without looking
                        // for an existing one to merge with.
                        CombineKeys(newKeys, false, pubTmp.L()); //no need to read secret keys for GPG 2.1
					} else {
						decodeKeys(secTmp);
					}
				} else {
					strBld.k("Public keys file \"");
					strBld.B(fileName);
					strBld.B("\" not existed");
					showMessage(strBld.L());
				}

				// Classic layout only; the newer layout's secret keys were handled above.
				if (!bIsGPG2Keyring) {
					//load secret keys
					CryptoUtil.G(keyringFileName, secKeyFileName, pubTmp); //load secring.gpg, etc.
					fileName = pubTmp.L();
					if (CryptoUtil.iQ(fileName) && !CryptoUtil.ij(fileName)) {
						strBld.k("Starting to load all secret keys from \"");
						strBld.B(fileName);
						strBld.B("\"");
						showMessage(strBld.L());
						CryptoUtil.ie(fileName, secTmp);
						decodeKeys(secTmp);
					} else {
						strBld.k("Secret keys file \"");
						strBld.B(fileName);
						strBld.B("\" not existed");
						showMessage(strBld.L());
					}
				}
			} else {
				//single file combined keyring
				CryptoUtil.ie(keyringFileName, secTmp);
				decodeKeys(secTmp);
			}

			// An empty keyring is reported, not treated as an error.
			if (csKeys.Count <= 0) {
				showMessageInfo("No key found in keyring");
			}
		}
		/// <summary>
		/// Load keys from keyring byte array data.
		/// This can be used to load the public keyring and/or the secret keyring at the same time.
		/// </summary>
		/// <param name="pubKeyData">The data of public key.</param>
		/// <param name="secKeyData">The data of secret key.</param>
		public void LoadKeyData(byte[] pubKeyData, int pubKeyLength, byte[] secKeyData, int secKeyLength) {
			TextBuffer tmp = new TextBuffer();
			showMessage("Starting to load keys from pubKeyData and secKeyData");
			ClearKeys();
			// Secret data is decoded first so the public packets that follow can merge into the
			// keys it created.
			tmp.k(secKeyData, secKeyLength);
			decodeKeys(tmp);
			
			tmp.k(pubKeyData, pubKeyLength);
			decodeKeys(tmp);
		}
		/// <summary>
		/// Load keys from keyring data.
		/// This can be used to load the public keyring or the secret keyring.
		/// </summary>
		/// <param name="keyData">The key data.</param>
		public void LoadKeyBytes(byte[] keyData, int keyLength) {
			TextBuffer tmp = new TextBuffer();
			showMessage("Starting to load keys from data");
			ClearKeys();
			tmp.k(keyData, keyLength);
			decodeKeys(tmp);
		}
		/// <summary>
		/// Get all keys found in the keyring file opened by LoadKeyring, or the data passed to LoadKeyData or LoadKeyBytes.
		/// </summary>
		/// <returns>All keys.</returns>
		public AssertionList GetKeys() {
			// Returns the live list, not a copy; callers that change it change this keyring.
			AssertionList vcAns = csKeys;
			return vcAns;
		}
		/// <summary>
		/// Set the data connection.
		/// </summary>
		/// <param name="privDataConnection"></param>
		public void SetListener(RecordSourceBase privDataConnection) {
			this.privDataConnection = privDataConnection;
		}
		/// <summary>
		/// Gets the lenient flag passed to the key parser.
		/// </summary>
		/// <returns></returns>
		public bool IsLenient() {
			bool bRtn = bUseGPG2KeyFormat;
			return bRtn;
		}
		/// <summary>
		/// Sets the lenient flag passed to the key parser.
		/// </summary>
		/// <param name="bUseGPG2KeyFormat"></param>
		public void SetLenient(bool bUseGPG2KeyFormat) {
			this.bUseGPG2KeyFormat = bUseGPG2KeyFormat;
		}
		/// <summary>
		/// Check if the given keyring files exist.
		/// </summary>
		/// <param name="keyringFileName">The full path of file.</param>
		/// <param name="bIsGPG2Keyring">GPG2 or not.</param>
		public void CheckKeyringFiles(string keyringFileName, string pubKeyFileName, string secKeyFileName, bool bIsGPG2Keyring) {
			TextBuffer ePath = new TextBuffer();
			TextBuffer strBld = new TextBuffer();
			bool bPubKeyNotExisted = false;
			bool bSecKeyNotExisted = false;

			strBld.k("Starting to check keyring file \"");
			strBld.B(keyringFileName);
			strBld.B("\", secret key file name \"");
			strBld.B(secKeyFileName);
			strBld.B("\", public key file name \"");
			strBld.B(pubKeyFileName);
			strBld.B("\"");
			showMessage(strBld.L());

			// For split files, either file missing is tolerated; only both missing raises an
			// error.
			if (CryptoUtil.j(keyringFileName, pubKeyFileName, secKeyFileName)) {
				//check public keys
				CryptoUtil.G(keyringFileName, pubKeyFileName, ePath);
				if (!CryptoUtil.iQ(ePath.L()) || CryptoUtil.ij(ePath.L()))
				{
					bPubKeyNotExisted = true;
				}
				strBld.v();
				strBld.B("Public keys file \"");
				strBld.B(ePath.L());
				strBld.B("\" ");
				strBld.B(bPubKeyNotExisted ? "not existed" : "OK");
				showMessageInfo(strBld.L());

				CryptoUtil.G(keyringFileName, secKeyFileName, ePath);
				strBld.v();
				strBld.B("Secret keys file \"");
				strBld.B(ePath.L());

				if (bIsGPG2Keyring)
				{
					// In the newer layout the secret path is a directory, so only its existence is
					// checked, not the second test applied to files.
					if (!CryptoUtil.iQ(ePath.L()))
					{
						bSecKeyNotExisted = true;
					}
				}
				else 
				{ 
					if(!CryptoUtil.iQ(ePath.L()) || CryptoUtil.ij(ePath.L()))
					{
						bSecKeyNotExisted=true;
					}
				}

				strBld.B("\" ");
				strBld.B(bSecKeyNotExisted ? "not existed" : "OK");
				showMessageInfo(strBld.L());
			} else if (!CryptoUtil.iQ(keyringFileName)) {
				//single file combined keyring 
				bSecKeyNotExisted = true;
				bPubKeyNotExisted = true;
			}
			if (bSecKeyNotExisted && bPubKeyNotExisted) {
				// Raised only when neither source of keys can be found.
				throw new As4Exception(115, "Invalid Keyring file path");
			} 
		}
		/// <summary>
		/// Dumps the given keys to keyring file.
		/// The previous keyring file will be replaced.
		/// This can be used to create public keyring and secret keyring files.
		/// </summary>
		/// <param name="keyringFileName">The full path of keyring file.</param>
		/// <param name="pubKeyFileName">The public key file name.</param>
		/// <param name="secKeyFileName">The secret key file name.</param>
		/// <param name="outputGPG2Format">Set if dumps the keys in GnuPG 2.x keyring format.</param>
		/// <param name="clientVersion">A client version number</param>
		public void SaveKeyring(string keyringFileName, string pubKeyFileName, string secKeyFileName, bool outputGPG2Format, int clientVersion) {
			TextBuffer strBld = new TextBuffer();
			strBld.k("Starting to save current keyring to \"");
			strBld.B(keyringFileName);
			strBld.B("\"");
			if (outputGPG2Format) {
				strBld.B(" in GPG2 format");
			}
			showMessage(strBld.L());

			try {
				// The newer format needs a parent directory; a single combined file can only be
				// written in the classic format.
				if (CryptoUtil.j(keyringFileName, pubKeyFileName, secKeyFileName)) {
					if (outputGPG2Format) {
						saveKeysG2(keyringFileName, clientVersion);
					} else {
						//separate public and secret keyring files
						TextBuffer ePath = new TextBuffer();
						CryptoUtil.G(keyringFileName, pubKeyFileName, ePath);
						// Section 1 writes public packets, 2 secret packets, 3 both; the values
						// are bit flags read by getEncodedKeys.
						saveKeysPart(ePath.L(), 1);
						CryptoUtil.G(keyringFileName, secKeyFileName, ePath);
						saveKeysPart(ePath.L(), 2);
					}
				} else {
					if (outputGPG2Format) {
						throw new As4Exception(116, "Cannot save GPG2 keyring to a file.");
					} else {
						saveKeysPart(keyringFileName, 3);
					}
				}
				showMessage("Finished saving current keyring");
			} catch (IOException ex) {
				throw new As4Exception(116, "Save keyring error: " + As4Exception.t(ex));
			}
		}
		/// <summary>
		/// Imports the given key to the given keyring.
		/// The given key attributes will be replaced by that of the key in the importing keyring.
		/// The signature information of the key in the importing keyring will be copied to the key to import. 
		/// </summary>
		/// <param name="keyringFileName">The full path of keyring file.</param>
		/// <param name="pubKeyFileName">The public key file name.</param>
		/// <param name="secKeyFileName">The secret key file name.</param>
		/// <param name="userId">The user ID of the key to import.</param>
		/// <param name="bMatchAll">Set if all keys must be imported when no user ID or "*" is given.</param>
		public void ImportKey(string keyringFileName, string pubKeyFileName, string secKeyFileName, TextBuffer userId, bool bMatchAll) {
			TextBuffer strBld = new TextBuffer();
			strBld.k("Starting to import key \"");
			strBld.B(userId.L());
			strBld.B("\" from file \"");
			strBld.B(keyringFileName);
			strBld.B("\", secret key file name \"");
			strBld.B(secKeyFileName);
			strBld.B("\", public key file name \"");
			strBld.B(pubKeyFileName);
			strBld.B("\"");
			showMessage(strBld.L());
			int n;
			// The whole source is imported only when matching all is allowed and the user ID is
			// empty or "*"; otherwise one matching key is loaded.
			if (bMatchAll && (userId.q() == 0 || userId.z("*"))) {
				//whole keyring is given, import all keys
				KeyringManager tmp = new KeyringManager();
				tmp.LoadKeyring(keyringFileName, pubKeyFileName, secKeyFileName);
				AssertionList keys = tmp.GetKeys();
				for (n = 0; n < keys.Count; n++) {
					Record keyNew = (Record)keys[n];
					if (userId.q() == 0 || userId.z("*")) {
						// The buffer is cleared and then filled from the key, so from the second
						// key onward the wildcard test fails and the previous key's ID is reused.
						userId.v();
						keyNew.z(userId);
					}
					importKey(keyNew, userId);
				}
			} else {
				Record keyNew = new Record();
				keyNew.M(keyringFileName, pubKeyFileName, secKeyFileName, userId.L());
				importKey(keyNew, userId);
			}
			showMessage("Finished key importing");
		}
		/// <summary>
		/// Imports the given key to the given keyring.
		/// The given key attributes will be replaced by that of the key in the importing keyring.
		/// The signature information of the key in the importing keyring will be copied to the key to import. 
		/// </summary>
		/// <param name="keyData">Non-keyring format data, only public and secret keys are imported.</param>
		/// <param name="userId">The user ID of the key to import.</param>
		/// <param name="bMatchAll">Set if all keys must be imported when no user ID or "*" is given.</param>
		public void ImportKeyData(byte[] keyData, int keyLength, TextBuffer userId, bool bMatchAll) {
			TextBuffer strBld = new TextBuffer();
			strBld.k("Starting to import key \"");
			strBld.B(userId.L());
			strBld.B("\" from data (length = ");
			strBld.N(keyLength);
			strBld.B(")");
			showMessage(strBld.L());
			int n;
			// Same rule as ImportKey: import all only for an empty or "*" user ID with matching
			// all allowed.
			if (bMatchAll && (userId.q() == 0 || userId.z("*"))) {
				//whole raw key data is given, import all keys
				KeyringManager tmp = new KeyringManager();
				tmp.LoadKeyBytes(keyData, keyLength);
				AssertionList keys = tmp.GetKeys();
				for (n = 0; n < keys.Count; n++) {
					Record keyNew = (Record)keys[n];
					if (userId.q() == 0 || userId.z("*")) {
						userId.v();
						keyNew.z(userId);
					}
					importKey(keyNew, userId);
				}
			} else {
				Record keyNew = new Record();
				keyNew.M(keyData, keyLength, userId.L());
				importKey(keyNew, userId);
			}
			showMessage("Finished key importing");
		}
		/// <summary>
		/// Deletes the given key from the keyring.
		/// </summary>
		/// <param name="userId">The user ID of key to delete.</param>
		public void DeleteKey(string userId) {
			TextBuffer strBld = new TextBuffer();
			strBld.k("Starting to delete key \"");
			strBld.B(userId);
			strBld.B("\"");
			showMessage(strBld.L());
			// An empty ID or "*" matches the first key, so DeleteKey("") removes whichever key is
			// first.
			Record key = FindKey(userId);
			if (key == null) {
				throw new As4Exception(114, CryptoUtil.iK(114));
			}
			// The listener is notified before the key leaves the list.
			resetHandler(key, true, true);
			csKeys.Remove(key); 
			showMessage("The key is deleted");
		}
		/// <summary>
		/// Creates a new key with the given attributes, and adds it to the current keyring.
		/// </summary>
		/// <param name="version">The key version.</param>
		/// <param name="userId">The user ID of the new key.</param>
		/// <param name="passphrase">The passphrase of the new key.</param>
		/// <param name="subKeyFlags">The flags used to choose and check the subkey algorithm.</param>
		/// <param name="bAllowEmptyPassphrase">Set if an empty passphrase is accepted.</param>
		/// <returns>The created key.</returns>
		public Record GenerateKey(int version, string userId, string passphrase, int keyLength, int subKeyLength, int keyFlags, 
			string signatureAlgorithm, string symmetricAlgorithm, string publicKeyAlgorithm, string eccAlgorithm, string subKeyAlgorithm, 
			string subKeyCurve, int subKeyFlags, uint n_2038Time, bool bUseSubKeyFlags, bool bAllowEmptyPassphrase, Argon2Parameters oArgon2Params, AssertionList alSubKeys) {
			TextBuffer strBld = new TextBuffer();
			strBld.k("UserId: ");
			strBld.B(userId);
			strBld.B(", KeyLength: ");
			strBld.N(keyLength);
			strBld.B(", SubKeyLength: ");
			strBld.N(subKeyLength);
			strBld.B(", KeyFlags: ");
			strBld.N(keyFlags);
			strBld.B(", Signature algorithm: ");
			strBld.B(signatureAlgorithm);
			strBld.B(", Symmetric algorithm: ");
			strBld.B(symmetricAlgorithm);
			strBld.B(", Public Key algorithm: ");
			strBld.B(publicKeyAlgorithm);
			strBld.N(keyLength);
			strBld.B(", ECC algorithm: ");
			strBld.B(eccAlgorithm);
			strBld.B(", SubKey algorithm: ");
			strBld.B(subKeyAlgorithm);
			strBld.B(", SubKey curve: ");
			strBld.B(subKeyCurve);
			strBld.B(", Validity Time: ");
			strBld.x(n_2038Time);
			strBld.B(" sec");
			if (oArgon2Params != null) {
				strBld.B(", Argon2 params: ");
				strBld.B(oArgon2Params.ToString());
			}
			showMessageInfo(strBld.L());

			// Checked before any algorithm validation, so a missing passphrase is reported first.
			if (!bAllowEmptyPassphrase && CryptoUtil.iH(passphrase)) {
				throw new As4Exception(122, CryptoUtil.iK(122));
			}
			// Bit 0x02 of the key flags is the signing bit; a primary key without it is refused.
			if ((keyFlags & 2) == 0) {
				throw new As4Exception(124, "Key must support signing. KeyUsage flag must include 0x02.");
			}
			if (!CryptoUtil.iQ(CryptoUtil.A(), CryptoUtil.Ni(signatureAlgorithm))) {
				strBld.k("Unsupported hash: ");
				strBld.B(signatureAlgorithm);
				if (EmptyArrays.isFipsEnabled) {
					strBld.B(" in FIPS compliant mode");
				}
				strBld.B(".");
				throw new As4Exception(126, strBld.L());
			}
			if (!CryptoUtil.iQ(CryptoUtil.Y(), CryptoUtil.NS(symmetricAlgorithm))) {
				strBld.k("Unsupported symmetric algorithm: ");
				strBld.B(symmetricAlgorithm);
				if (EmptyArrays.isFipsEnabled) {
					strBld.B(" in FIPS compliant mode");
				}
				strBld.B(".");
				throw new As4Exception(125, strBld.L());
			}
						
			strBld.k(publicKeyAlgorithm);
			strBld.i();
			// "RSA-LEGACY" is accepted case-insensitively only after upper-casing, and forces an
			// RSA version 3 key regardless of the version passed in.
			if (strBld.z("RSA-LEGACY")) {
				publicKeyAlgorithm = "RSA";
				version = 3;
			}

			if (!CryptoUtil.iQ(CryptoUtil.ii(), CryptoUtil.Nt(publicKeyAlgorithm))) {
				strBld.k("Unsupported public key algorithm: ");
				strBld.B(publicKeyAlgorithm);
				if (EmptyArrays.isFipsEnabled) {
					strBld.B(" in FIPS compliant mode");
				}
				strBld.B(".");
				throw new As4Exception(109, strBld.L());
			}

			byte nPublicKeyAlgorithm = CryptoUtil.Nt(publicKeyAlgorithm);

			// Before version 6 a user ID is mandatory; version 6 keys may be created without one.
			if (version < 6 && !CryptoUtil.ie(userId)) {
				throw new As4Exception(121, CryptoUtil.iK(121));
			}
						
			int nEccCurveId = 0;
			int nSubKeyCurveId = -1;

			switch (nPublicKeyAlgorithm)
			{
				// Only these public key algorithm codes need a curve; for others the curve id
				// stays 0.
				case 19: case 22: case 27: case 28:
				{
					// Determine ECC curve id
					nEccCurveId = CryptoUtil.iV(nPublicKeyAlgorithm, eccAlgorithm);
					break;
				}
						
				default:
				{
					break;
				}
			}

			if (version == 6)
			{
				// Version 6 keys require RSA moduli of at least 3072 bits; for example 2048 is
				// rejected.
				if (nPublicKeyAlgorithm == 1 && keyLength < 3072)
				{
					throw new As4Exception(124, "Cannot create the key. KeyLength needs to be at least 3072 for RSA.");
				}
				if (isUsingLegacyPubKeyAlgo(nPublicKeyAlgorithm, nEccCurveId, keyFlags))
				{
					throw new As4Exception(124, "Cannot create the key with deprecated PublicKeyAlgorithm.");
				}
			}

			byte nSubKeyAlgorithm = CryptoUtil.it(nPublicKeyAlgorithm, subKeyAlgorithm, subKeyFlags);

			switch (nSubKeyAlgorithm)
			{
				// Subkey algorithms needing a curve; the curve id stays -1 otherwise, which
				// differs from the primary key's 0.
				case 18: case 19: case 22: case 25: case 26: case 27: case 28:
				{
					// Determine ECC curve id
					nSubKeyCurveId = CryptoUtil.t(nSubKeyAlgorithm, nPublicKeyAlgorithm, eccAlgorithm, subKeyAlgorithm, subKeyCurve, subKeyFlags);
					break;
				}
					default: break;
			}

			if (version == 6)
			{
				// RSA subkey flags count toward the legacy test only when subkey flags are in use;
				// otherwise 0 is passed so the flag clauses cannot match.
				if (isUsingLegacyPubKeyAlgo(nSubKeyAlgorithm, nSubKeyCurveId, (nSubKeyAlgorithm == 1 && bUseSubKeyFlags) ? subKeyFlags : 0))
				{
					throw new As4Exception(124, "Cannot create the subkey with deprecated SubKeyAlgorithm.");
				}
				
				else if (nSubKeyAlgorithm == 1 && subKeyLength < 3072)
				{
					throw new As4Exception(124, "Cannot create the subkey. SubKeyLength needs to be at least 3072 for RSA.");
				}
			}
						
			byte nKeyEncType = CryptoUtil.NS(symmetricAlgorithm);
			int nKeyEncTypeOctets = CryptoUtil.Nj(symmetricAlgorithm);

			// Subkey algorithms 25 and 26, or any Argon2 use, require key encryption type 7, 8 or
			// 9, which the message names as AES128, AES192 and AES256.
			if (!((nSubKeyAlgorithm != 25 &&
				nSubKeyAlgorithm != 26 && 
				oArgon2Params == null) ||
				nKeyEncType == 7 || nKeyEncType == 8 || nKeyEncType == 9))
			{
				throw new As4Exception(124, "Cannot create the subkey. KeyEncryptionAlgorithm must be AES128, AES192 or AES256.");
			}

			// A zero octet count from the symmetric algorithm means no AEAD mode, which Argon2
			// protection cannot work without.
			if (oArgon2Params != null && nKeyEncTypeOctets == 0)
			{
				throw new As4Exception(124, "Invalid KeyEncryptionAlgorithm. An AEAD encryption algorithm must be specified when UseArgon2 is enabled.");
			}
			
			try {
				Record newKey = Record.e(version, userId, passphrase, keyFlags, CryptoUtil.Ni(signatureAlgorithm), nKeyEncType, 
											nPublicKeyAlgorithm, 
											nEccCurveId, 
											nSubKeyAlgorithm, 
											nSubKeyCurveId, 
											keyLength, subKeyLength, n_2038Time, 
											bUseSubKeyFlags,
											nKeyEncTypeOctets,
											oArgon2Params,
											alSubKeys
											);
				
				showMessage("The key is created");
				// The listener hears about the new key before it joins the list; a cryptographic
				// failure above adds nothing.
				resetHandler(newKey, true, true);
				csKeys.Add(newKey);
                return newKey;
			} catch (CryptographicException ex) {
				throw new As4Exception(ex, 124, "Cannot create key.");
			}
		}
		
		/// <summary>
		/// Delete all keys to reload
		/// </summary>
		public void ClearKeys() {
			csKeys.Clear();
		}
		//////
		//internal methods
		private void saveKeysPart(string path, int section) {
			TextBuffer buf = new TextBuffer();
			TextBuffer strBld = new TextBuffer();
			strBld.k("Starting to save all ");
			strBld.B((section == 1) ? "public" : ((section == 2) ? "secret" : "public and secret"));
			strBld.B(" keys to \"");
			strBld.B(path);
			strBld.B("\"");
			showMessage(strBld.L());

			getEncodedKeys(section, buf);
			CryptoUtil.A(path, buf.M(), buf.q());
		}
		private void getEncodedKeys(int section, TextBuffer buf) {
			AssertionList toSave = new AssertionList();
			TextBuffer strBld = new TextBuffer();
			for (int n = 0; n < csKeys.Count; n++) {
				Record key = (Record)csKeys[n];
				strBld.k("Saving key: ");
				key.z(strBld);
				showMessage(strBld.L());
				// Section is a bit mask, so 3 saves both public and secret packets of each key in
				// one stream.
				if ((section & 1) != 0) {
					resetHandler(key, true, false);
					if (key.it()) {
						toSave.Add(key.iR());
					}
				}
				if ((section & 2) != 0) {
					resetHandler(key, false, true);
					if (key.iN()) {
						toSave.Add(key.im());
					}
				}
			}
			KeyPacketCodec.o(toSave, buf);
		}
		private void saveKeysG2(string parentPath, int clientVersion) {
			TextBuffer strBld = new TextBuffer();
			strBld.k("Starting to save all public and secret keys to \"");
			strBld.B(parentPath);
			strBld.B("\"");
			showMessage(strBld.L());

			TextBuffer pubKeyringPath = new TextBuffer();
			TextBuffer secKeysPath = new TextBuffer();
			CryptoUtil.G(parentPath, "pubring.kbx", pubKeyringPath);
			// Every key goes into the keybox first; secret keys are then written one per key into
			// the directory.
			KeyRingWriter.W(pubKeyringPath.L(), csKeys);
			CryptoUtil.x(parentPath, "private-keys-v1.d", secKeysPath);
			string s = secKeysPath.L();
			// Makes sure the secret key directory is present before any key file is written into
			// it.
			CryptoUtil.iV(s);
			for (int n = 0; n < csKeys.Count; n++) {
				Record key = (Record)csKeys[n];
				try {
					key.s(s, clientVersion);
				}
				catch (Exception ex) {
					strBld = new TextBuffer();
					strBld.k("Cannot save private key: ");
					key.A(strBld);
					strBld.B(". ");
					strBld.B(As4Exception.t(ex));
					if (privDataConnection != null) {
						privDataConnection.l(117, strBld.L());
					}
				}
			}
		}
		private void decodeKeys(TextBuffer data) {
			if (data != null && data.q() > 0) {
				TextBuffer encoded;
				// The first byte decides whether the whole input is armored text or binary
				// packets.
				if (CryptoUtil.iD(data.M()[0])) {
					showMessageInfo("Key file is ASCII armored, starting to decode");
					ArmorEncoder dec = new ArmorEncoder();
					encoded = new TextBuffer();
					// Armored input may hold several blocks; each pass decodes one and appends its
					// binary form.
					while (data.q() > 0) {
						dec.N(data, true);
						encoded.F(dec.Y(), dec.L());
					}
					// The caller's buffer is overwritten with the decoded binary data.
					data.IE(encoded);
				}
				AssertionList v;
				v = new AssertionList();
				showMessageInfo("Starting to decode PGP keys");
				StringList pOutWarnings;
				
				pOutWarnings = new StringList();
				KeyPacketCodec.E(data.M(), data.q(), v, bUseGPG2KeyFormat, pOutWarnings);
				// Parser warnings go to the listener with code 117 and never stop loading.
				if (pOutWarnings.k() > 0 && privDataConnection != null)
				{
					for (int i = 0; i < pOutWarnings.k(); i++)
					{
						privDataConnection.l(117, pOutWarnings.E(i));
					}
				}
				showMessageInfo("Starting to combine public and secret keys");
				CombineKeys(v, true, null);
			}
		}
		private void CombineKeys(AssertionList keysFound, bool pbFixup, string pubKeyFileName)
		{
			TextBuffer id;
			if (keysFound != null && keysFound.Count > 0)
			{
				id = new TextBuffer();
				int n;
				for (n = 0; n < keysFound.Count; n++)
				{
					KeyPacketCodec key = (KeyPacketCodec)keysFound[n];
					Record keyToAdd = null;
					// Revocation certificates always become separate entries and are never merged
					// with a key.
					if (key.N())
					{
						showMessageInfo("Found a revocation certification");
						keyToAdd = new Record();
						csKeys.Add(keyToAdd);
						keyToAdd.WA(key);
						keyToAdd.Wm(privDataConnection);
					}
					else
					{
						// With fixup, a public or secret packet whose ID matches a loaded key is
						// merged into it; this is how a secret file and a public file combine into
						// one key.
						if (pbFixup)
						{
							id.v();
							key.q(id);
							keyToAdd = FindKey(id.L());
						}
						if (keyToAdd == null)
                        {
							keyToAdd = new Record();
							csKeys.Add(keyToAdd);
                            keyToAdd.Wm(privDataConnection);
                        }
						if (key.j())
						{
                            keyToAdd.WK(key);
							resetHandler(keyToAdd, false, true);
						}
						else
						{
							if (!CryptoUtil.iH(pubKeyFileName))
                            {
                                keyToAdd.WP(pubKeyFileName);
                            }
                            keyToAdd.WA(key);
							resetHandler(keyToAdd, true, false);
						}
					}
				}
			}
		}
		private void importKey(Record keyNew, TextBuffer userId) {
			TextBuffer mark = new TextBuffer();
			keyNew.A(mark);
			Record keyToAdd = FindKey(mark.L());
			if (keyToAdd != null) {
				if (keyNew.iD()) {
					keyToAdd.WG(keyNew);
				} else {
					int section = 0;
					if (keyNew.it()) {
						section |= 1;
						keyToAdd.WA(keyNew.iR());
					}
					if (keyNew.iN()) {
						section |= 2;
						keyToAdd.WK(keyNew.im());
					}
					keyToAdd.WE(section);
				}
			} else {
				if ( keyNew.iD()) {
					throw new As4Exception(114, "Cannot find the key to revoke.");
				}
				csKeys.Add(keyNew);
			}
		}

		/// <summary>
		/// Checks whether an algorithm is deprecated for key creation.
		/// </summary>
		/// <param name="pubKeyAlgo">Public Key Algorithm</param>
		/// <param name="curveId">ECC curve id</param>
		/// <param name="keyFlags">Key Flags</param>
		/// <returns>A Boolean value whether the algorithm is deprecated or not</returns>
		private bool isUsingLegacyPubKeyAlgo(int pubKeyAlgo, int curveId, int keyFlags)
		{
			// Version 6 rejects algorithms 16, 17, 2, 3 and 22 outright, RSA only for flag values
			// 2 or 12, and algorithm 18 only on curve id 5.
			return (pubKeyAlgo == 17 || pubKeyAlgo == 16 || pubKeyAlgo == 2 || pubKeyAlgo == 3) ||
					(pubKeyAlgo == 1 && (keyFlags == 2 || keyFlags == 12)) ||
					(pubKeyAlgo == 22) ||
					(pubKeyAlgo == 18 && curveId == 5);
		}
		private void showMessage(string pbstrMessage) {
			if (privDataConnection != null) {
				privDataConnection.Delete(pbstrMessage);
			}
		}
		private void showMessageInfo(string pbstrMessage) {
			if (privDataConnection != null) {
				privDataConnection.Rename(pbstrMessage);
			}
		}
		private void resetHandler(Record pOpenPgpKey, bool pbPublic, bool pbPriv)
        {
			if (privDataConnection != null)
            {
                privDataConnection.Update(pOpenPgpKey, pbPublic, pbPriv);
            }
        }
		//end of internal methods
		internal Record FindKey(string userId) {
			TextBuffer mark = new TextBuffer();
			mark.k("Trying find key \"");
			mark.B(userId);
			mark.B("\"");
			showMessage(mark.L());
			Record rtnKey;
			if (csKeys != null && csKeys.Count > 0) {
				if (CryptoUtil.iH(userId)) {
					userId = "*";
				}
				TextBuffer fmtStr = new TextBuffer();
				fmtStr.k(userId);
				if (fmtStr.z("*")) {
					rtnKey = (Record)csKeys[0];
				} else {
					for (int n = 0; n < csKeys.Count; n++) {
						Record key = (Record)csKeys[n];
						if (key.WV(userId) || key.Wf(userId)) {
				        	showMessageInfo("Key is found");
							return key;
						}
					}
				    showMessageInfo("Cannot find specified key");
					rtnKey = null;
				}
			} else {
				rtnKey = null;
			}
			return rtnKey;
		}

		/// <summary>
		/// Gets a string representation of this object.
		/// </summary>
		/// <returns>The keyring information.</returns>
		public override string ToString() {
			// The shared buffer is reset each call, so concurrent calls would interleave output.
			tmp.v();
			for (int n = 0; n < csKeys.Count; n++) {
				Record key = (Record)csKeys[n];
				tmp.B(key.ToString());
			}
			string sAns = tmp.L();
			return sAns;
		}
	}
}
