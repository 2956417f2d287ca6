/*
 * Manages a PGP keyring and one selected key, and carries out key commands on them: list, load,
 * import, delete, create, add subkeys and user ids, sign, change validity or passphrase, export,
 * revoke and add revokers. Each public command packs its arguments into an object array and hands
 * a command number to Execute, which dispatches to a private worker, reports any PgpException
 * through ReportError and then rethrows it. Settings are read and written by name through
 * ApplyConfigOption and are used by later commands, so options must be set before the command that
 * needs them. Callbacks from the keyring and keys are filtered by logLevel and passed to an
 * optional IEngineListener, and listing callbacks add tab-separated rows to the shared output
 * buffer that the listing commands return. Most key commands work on currentKey, so a load, import
 * or create has to come first.
 */
using System;
using QueryRewriting;

namespace QueryRewriting
{
    /// <summary>
    /// Registers itself with keyRing as its listener, and with every key it makes current as that
    /// key's user id monitor and key store. The overrides near the end of the class are the
    /// engine's side of that arrangement.
    /// </summary>
    sealed class PgpKeyringEngine : KeyMonitor
    {
        /// <summary>
        /// The key that most commands act on. The constructor creates it, and SetCurrentKey puts an
        /// empty PgpKey in its place whenever it is given null.
        /// </summary>
        PgpKey currentKey;
        int publicKeyLength;
        /// <summary>
        /// A value of 0 means CreateKey and AddSubkeyToCurrentKey use publicKeyLength for the
        /// subkey as well. For example, 0 with a publicKeyLength of 3072 gives a 3072 subkey.
        /// </summary>
        int subKeyLength;
        /// <summary>
        /// Passed whole to keyRing.CreateKey, and also masked with 12 to give the encryption usage
        /// argument. The default of 15 therefore yields 12.
        /// </summary>
        int keyUsage;
        int subkeyUsage;
        /// <summary>
        /// Stored in days and converted with PgpHelpers.DaysToSeconds each time a key or subkey is
        /// created. The default is 365.
        /// </summary>
        int keyValidityDays;
        /// <summary>
        /// Sets how much is logged: level 1 passes OnPassphraseChanged, level 2 also passes
        /// OnKeyLoaded, OnKeyAdded and OnKeysExported, and level 3 adds OnKeyGenerated and the
        /// detailed dumps. Level 0 or below passes none of them.
        /// </summary>
        int logLevel;
        bool importAllKeys;
        bool autoSelectHashAlgorithm;
        bool createRsaSubkeyForEncrypt;
        bool allowEmptyPassword;
        /// <summary>
        /// Passed unchanged to currentKey.ChangePassphrase by SetPassphrase. The default is true.
        /// </summary>
        bool passphraseOption;
        bool useArgon2;
        /// <summary>
        /// Set through the RevocationCode option and passed to target.AddSubkey in RevokeKey.
        /// Reading that option returns the current key's revocation count instead of this field.
        /// </summary>
        int revocationCode;
        /// <summary>
        /// Passed to SignKeyFromIssuer, AddSubkey in RevokeKey, and AddRevoker. The constructor
        /// sets it to 2, and InitializeDefaults leaves it alone.
        /// </summary>
        int keySelectionMethod;
        /// <summary>
        /// A value of 1 selects the .gpg default file names. Any other value selects the other
        /// defaults in the getters, and only 2 sets the flag that SaveKeyringFiles passes to
        /// SaveKeyring.
        /// </summary>
        int keyringFormat;
        int keyBoxProtectionMode;
        /// <summary>
        /// Chooses the algorithm when publicKeyAlgorithm is "automatic" (3 gives RSA, 4 gives
        /// EdDSA, anything else gives Ed25519) and is passed to keyRing.CreateKey.
        /// </summary>
        int keyVersion;

        /// <summary>
        /// Receives the file name given to LoadKeyring, even when nothing was loaded, and is
        /// returned by GetInputText. LoadKeyringData and Reset call c() on it.
        /// </summary>
        TextBuilder2 inputText = new TextBuilder2();
        KeyRing keyRing = new KeyRing();
        /// <summary>
        /// Shared result buffer for ListKeysCore, ListSignatures and ListSubkeys. Each calls c() on
        /// it first, AppendRow writes the report rows into it, and its b() text is returned.
        /// </summary>
        TextBuilder2 output = new TextBuilder2();
        /// <summary>
        /// Holds the ASCII-armored revocation certificate built by RevokeKey. Its b() text is what
        /// RevokeKeyCommand returns.
        /// </summary>
        TextBuilder2 revocationOutput = new TextBuilder2();
        /// <summary>
        /// Configured signature hash name, "SHA256" by default. CreateKey and SelectSignatureHash
        /// turn it into an id and may replace it for one operation when autoSelectHashAlgorithm is
        /// on.
        /// </summary>
        TextBuilder2 signatureHashAlgorithm = new TextBuilder2();
        TextBuilder2 keyEncryptionAlgorithm = new TextBuilder2();
        TextBuilder2 publicKeyAlgorithm = new TextBuilder2();
        TextBuilder2 subKeyAlgorithm = new TextBuilder2();
        TextBuilder2 curve = new TextBuilder2();
        TextBuilder2 subkeyCurve = new TextBuilder2();
        /// <summary>
        /// Optional explicit public keyring name. When its S() is 0, GetPublicKeyringFile falls
        /// back to a default chosen by keyringFormat.
        /// </summary>
        TextBuilder2 publicKeyringFile = new TextBuilder2();
        TextBuilder2 secretKeyringFile = new TextBuilder2();
        /// <summary>
        /// Used by CreateKey only while useArgon2 is true; otherwise null is passed in its place.
        /// MemoryExponent is range-checked there, not when the option is set.
        /// </summary>
        Argon2Parameters argon2Parameters = new Argon2Parameters();
        TextBuilder2 revocationReason = new TextBuilder2();

        /// <summary>
        /// Stays null unless the constructor received an IEngineListener. Every Notify method and
        /// LogMessage checks it, so without one, reports and log text are dropped.
        /// </summary>
        IEngineListener listener = null;

        /// <summary>
        /// The order matters: defaults are set before keyRing.SetListener and before the first
        /// currentKey exists. keySelectionMethod, keyringFormat and keyBoxProtectionMode are set
        /// last because InitializeDefaults does not touch them.
        /// </summary>
        public PgpKeyringEngine(object listenerObject, object owner)
            : base(owner)
        {
            // Any other object type, including null, leaves listener unset instead of throwing.
            if (listenerObject is IEngineListener)
            {
                listener = (IEngineListener)listenerObject;
            }

            InitializeDefaults();
            keyRing.SetListener(this);

            // Created directly rather than through SetCurrentKey, so the next two lines do the
            // same registration that SetCurrentKey would.
            currentKey = new PgpKey();

            currentKey.SetUserIdMonitor(this);
            currentKey.SetKeyStore(this);

            keySelectionMethod = 2;
            keyringFormat = 1;
            keyBoxProtectionMode = 0;
        }

        public PgpKey GetCurrentKey()
        {
            return currentKey;
        }

        public void SetCurrentKey(PgpKey key)
        {
            // A null key becomes a fresh PgpKey. Registration is repeated for every key so that
            // keys returned by keyRing.FindKey also call back into this engine.
            currentKey = key != null ? key : new PgpKey();

            currentKey.SetUserIdMonitor(this);
            currentKey.SetKeyStore(this);
        }

        public string GetInputText()
        {
            return (inputText.b());
        }

        /// <summary>
        /// Reached through command 14. The keyring is emptied first, so a load that finds nothing
        /// still drops the previous keys.
        /// </summary>
        public void LoadKeyring(string fileName)
        {
            keyRing.ClearKeys();

            // Loading is attempted when a file name is given, or when either explicit keyring file
            // field has a non-zero S(). Otherwise the current key is reset to an empty key.
            if (!PgpHelpers.IsNullOrEmpty(fileName) || publicKeyringFile.S() != 0 || secretKeyringFile.S() != 0)
            {
                keyRing.LoadKeyring(fileName, publicKeyringFile.b(),
                    secretKeyringFile.b());

                // After loading, the key found for "*" becomes current. If FindKey returns null,
                // SetCurrentKey substitutes an empty key.
                SetCurrentKey(keyRing.FindKey("*"));
            }
            else
            {
                SetCurrentKey(null);
            }

            // Runs on both branches, so GetInputText reports the name that was asked for even when
            // nothing was loaded.
            inputText.V(fileName);
        }

        /// <summary>
        /// Reached through command 20. If both lengths are 0, no buffer is read and the current key
        /// becomes an empty key.
        /// </summary>
        public void LoadKeyringData(byte[] publicData, int publicLength, byte[] secretData, int secretLength)
        {
            keyRing.ClearKeys();
            inputText.c();


            if (publicLength != 0 || secretLength != 0)
            {
                keyRing.LoadKeysFromBuffers(publicData, publicLength, secretData, secretLength);

                SetCurrentKey(keyRing.FindKey("*"));
            }
            else
            {
                SetCurrentKey(null);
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

        public int GetCurrentKeyStatus()
        {
            return currentKey.GetValidity();
        }

        /// <summary>
        /// Every public command from here down pairs an object array with a command number, in the
        /// order Execute's matching case casts the items. A mismatch throws InvalidCastException,
        /// which Execute's catch does not intercept, so it is not reported through ReportError.
        /// </summary>
        public string ListKeys()
        {
            string ret = Execute(0, null);

            return ret;
        }

        public void OpenKeyring(string path)
        {
            object[] arr = new object[] { path };
            Execute(1, arr);
        }

        public void ImportKeyFile(string fileName, string userId)
        {
            object[] arr = new object[] { fileName, userId };
            Execute(2, arr);
        }

        public void ImportKeyBytes(byte[] data, string userId)
        {
            // data.Length throws a NullReferenceException for null data before Execute is reached.
            // LoadKeyringBytes, unlike this method, maps null to length 0.
            int length = data.Length;

            object[] arr = new object[] { data, length, userId };
            Execute(16, arr);
        }

        public void DeleteKeyByName(string userId)
        {
            object[] arr = new object[] { userId };
            Execute(3, arr);
        }

        public void GenerateKey(string userId, string passphrase)
        {
            object[] arr = new object[] { userId, passphrase };
            Execute(4, arr);
        }

        public void AddSubkey()
        {
            Execute(19, null);
        }

        public void LoadKeyringFile(string fileName)
        {
            object[] arr = new object[] { fileName };
            Execute(14, arr);
        }

        public void LoadKeyringBytes(byte[] publicData, byte[] secretData)
        {
            // A null array becomes length 0. When both are null, LoadKeyringData loads nothing and
            // resets the current key.
            int secretLength = (secretData == null) ? 0 : secretData.Length;
            int publicLength = (publicData == null) ? 0 : publicData.Length;

            object[] arr = new object[] { publicData, publicLength, secretData, secretLength };
            Execute(20, arr);
        }

        public void AddUserIdCommand(string userId)
        {
            object[] arr = new object[] { userId };
            Execute(5, arr);
        }

        public void ExportSecretKeyCommand(string fileName, bool armor)
        {
            object[] arr = new object[] { fileName, armor };
            Execute(6, arr);
        }

        public void SignUserIdCommand(string userId, string issuer)
        {
            object[] arr = new object[] { userId, issuer };
            Execute(7, arr);
        }

        public void SetValidityCommand(int days)
        {
            object[] arr = new object[] { days };
            Execute(8, arr);
        }

        public void SetPassphraseCommand(string passphrase)
        {
            object[] arr = new object[] { passphrase };
            Execute(9, arr);
        }

        public void ExportPublicKeyCommand(string fileName, bool armor)
        {
            object[] arr = new object[] { fileName, armor };
            Execute(10, arr);
        }

        public string ListSignaturesText()
        {
            string ret = Execute(11, null);

            return ret;
        }

        public string ListSubkeysText()
        {
            string ret = Execute(12, null);

            return ret;
        }

        public bool CheckPassphrase(string passphrase)
        {
            object[] arr = new object[] { passphrase };
            string ret = Execute(15, arr);
            // VerifyPassphrase returns "TRUE" on a successful unlock and "" otherwise, so only a
            // successful unlock gives true.
            bool valid = ret.Length > 0;

            return valid;
        }

        public string RevokeKeyCommand(string keyId)
        {
            object[] arr = new object[] { keyId };
            // The string returned is the armored revocation certificate collected in
            // revocationOutput.
            string certificate = Execute(17, arr);

            return certificate;
        }

        public void AddRevokerCommand(string revoker)
        {
            object[] arr = new object[] { revoker };
            Execute(18, arr);
        }

        public void ResetKeyring()
        {
            // Command 13 clears keys and buffers, but does not restore option defaults.
            Execute(13, null);
        }

        /// <summary>
        /// Tests option names in order, and the first match wins. In each pair branch, when
        /// option.k() holds, ret receives the current value as text (bools give "True" or "False");
        /// otherwise the field is set from option.l() for ints, option.X() for bools or option.J()
        /// for strings. Names that match no branch go to base.ApplyConfigOption.
        /// </summary>
        protected internal override string ApplyConfigOption(ConfigReader option)
        {
            string ret = "";

            if (option.U("PublicKeyLength"))
            {
                if (option.k())
                {
                    ret = (publicKeyLength).ToString();
                }
                else
                {
                    publicKeyLength = option.l();
                }
            }
            else if (option.U("DSAPublicSubKeyLength") || option.U("SubKeyLength"))
            {
                if (option.k())
                {
                    ret = (subKeyLength).ToString();
                }
                else
                {
                    subKeyLength = option.l();
                }
            }
            else if (option.U("KeyUsage"))
            {
                if (option.k())
                {
                    ret = (keyUsage).ToString();
                }
                else
                {
                    keyUsage = option.l();
                }
            }
            else if (option.U("SubkeyUsage"))
            {
                if (option.k())
                {
                    ret = (subkeyUsage).ToString();
                }
                else
                {
                    subkeyUsage = option.l();
                }
            }
            else if (option.k() && option.U("CurrentKeyPrimaryKeyUsageFlags"))
            {
                ret = GetCurrentKeyStatus().ToString();
            }
            else if (option.U("PublicKeySignatureHashAlgorithm"))
            {
                if (option.k())
                {
                    ret = signatureHashAlgorithm.b();
                }
                else
                {
                    signatureHashAlgorithm.V(option.J());
                }
            }
            else if (option.U("KeyEncryptionAlgorithm"))
            {
                if (option.k())
                {
                    ret = keyEncryptionAlgorithm.b();
                }
                else
                {
                    keyEncryptionAlgorithm.V(option.J());
                }
            }
            else if (option.U("PublicKeyAlgorithm"))
            {
                if (option.k())
                {
                    ret = publicKeyAlgorithm.b();
                }
                else
                {
                    publicKeyAlgorithm.V(option.J());
                }
            }
            else if (option.U("SubKeyAlgorithm"))
            {
                if (option.k())
                {
                    ret = subKeyAlgorithm.b();
                }
                else
                {
                    subKeyAlgorithm.V(option.J());
                }
            }
            else if (option.U("Curve"))
            {
                if (option.k())
                {
                    ret = curve.b();
                }
                else
                {
                    curve.V(option.J());
                }
            }
            else if (option.U("SubkeyCurve"))
            {
                if (option.k())
                {
                    ret = subkeyCurve.b();
                }
                else
                {
                    subkeyCurve.V(option.J());
                }
            }
            else if (option.U("KeyValidityTime"))
            {
                if (option.k())
                {
                    ret = (keyValidityDays).ToString();
                }
                else
                {
                    keyValidityDays = option.l();
                }
            }
            else if (option.U("RawKeyData") && option.k())
            {
                // A new builder is filled with the keyring dump and, when there is one, the
                // current key dump.
                TextBuilder2 raw = new TextBuilder2();

                WriteRawKeyData(raw);

                ret = raw.b();
            }
            else if (option.U("ImportAllKeys"))
            {
                // Passed to keyRing.ImportKeyFile and ImportKeyData on each import. The default is
                // true.
                if (option.k())
                {
                    ret = (importAllKeys).ToString();
                }
                else
                {
                    importAllKeys = option.X();
                }
            }
            else if (option.U("PublicKeyringFile"))
            {
                if (option.k())
                {
                    ret = GetPublicKeyringFile();
                }
                else
                {
                    // Goes through SetPublicKeyringFile, which may call c() on the stored name
                    // instead of storing it. Which branch runs depends on keyringFormat at the
                    // moment of the call, so set KeyringFormat first.
                    SetPublicKeyringFile(option.J());
                }
            }
            else if (option.U("SecretKeyringFile"))
            {
                if (option.k())
                {
                    ret = GetSecretKeyringFile();
                }
                else
                {
                    SetSecretKeyringFile(option.J());
                }
            }
            else if (option.U("VersionHeader"))
            {
                // Kept through static PgpHelpers members, so the setting is not held by this
                // engine instance.
                if (option.k())
                {
                    ret = PgpHelpers.GetVersion();
                }
                else
                {
                    PgpHelpers.SetVersion(option.J());
                }
            }
            else if (option.U("KeyIdLength"))
            {
                if (option.k())
                {
                    ret = (PgpHelpers.BufferUnit).ToString();
                }
                else
                {
                    // Only 4 is kept; every other value is stored as 8. For example, 16 becomes 8
                    // and 4 stays 4.
                    PgpHelpers.BufferUnit = (option.l() == 4) ? 4 : 8;
                }
            }
            else if (option.U("KeyPreferredSymmetricAlgorithms") && option.k())
            {
                // Each KeyPreferred* branch fills a fresh builder from the current key and formats
                // it with its own fixed first argument to FormatPreferences (11, 39, 21, 22).
                // These numbers must stay with their branches.
                TextBuilder2 prefs = new TextBuilder2();
                GetCurrentKey().WriteOwnerTrust(prefs);
                ret = PgpHelpers.FormatPreferences(11, prefs.Y());
            }
            else if (option.U("KeyPreferredAEADAlgorithms") && option.k())
            {
                TextBuilder2 prefs = new TextBuilder2();
                GetCurrentKey().WriteUserIds(prefs);
                ret = PgpHelpers.FormatPreferences(39, prefs.Y());
            }
            else if (option.U("KeyPreferredHashAlgorithms") && option.k())
            {
                TextBuilder2 prefs = new TextBuilder2();
                GetCurrentKey().WriteSignatureIds(prefs);
                ret = PgpHelpers.FormatPreferences(21, prefs.Y());
            }
            else if (option.U("KeyPreferredCompressionAlgorithms") && option.k())
            {
                TextBuilder2 prefs = new TextBuilder2();
                GetCurrentKey().WriteKeyAttributes(prefs);
                ret = PgpHelpers.FormatPreferences(22, prefs.Y());
            }
            else if (option.U("LogLevel"))
            {
                if (option.k())
                {
                    ret = (logLevel).ToString();
                }
                else
                {
                    logLevel = option.l();
                }
            }
            else if (option.U("PreferredSymmetricAlgorithms"))
            {
                if (option.k())
                {
                    // Reading and writing both pass 8 as the first StringHelper2 argument, so the
                    // text form and the byte form round-trip through the same conversion.
                    ret = StringHelper2.Uz(StringHelper2.O(8, PgpHelpers.GetKeyCacheBytes()));
                }
                else
                {
                    // The option text is parsed through StringHelper2.aG and then StringHelper2.c,
                    // and the resulting bytes with their full length go to
                    // PgpHelpers.AppendKeyCache.
                    byte[] values = StringHelper2.c(8, StringHelper2.aG(option.J()));

                    PgpHelpers.AppendKeyCache(values, values.Length);
                }
            }
            else if (option.U("PreferredAEADAlgorithms"))
            {
                if (option.k())
                {
                    ret = StringHelper2.Uz(StringHelper2.O(8, PgpHelpers.GetAltKeyCacheBytes()));
                }
                else
                {
                    byte[] values = StringHelper2.c(8, StringHelper2.aG(option.J()));

                    // The AEAD list must have an even number of bytes. For example, 3 bytes throws
                    // error 125 before AppendAltKeyCache runs, so nothing from that input is
                    // passed on.
                    if (values.Length % 2 != 0)
                    {
                        throw new PgpException(125, "Invalid preferred AEAD algorithms.");
                    }
                    PgpHelpers.AppendAltKeyCache(values, values.Length);
                }
            }
            else if (option.U("PreferredHashAlgorithms"))
            {
                if (option.k())
                {
                    ret = StringHelper2.Uz(StringHelper2.O(8, PgpHelpers.GetTagBytes()));
                }
                else
                {
                    byte[] values = StringHelper2.c(8, StringHelper2.aG(option.J()));

                    PgpHelpers.AppendTagBytes(values, values.Length);
                }
            }
            else if (option.U("PreferredCompressionAlgorithms"))
            {
                if (option.k())
                {
                    ret = StringHelper2.Uz(StringHelper2.O(8, PgpHelpers.GetIvCacheBytes()));
                }
                else
                {
                    byte[] values = StringHelper2.c(8, StringHelper2.aG(option.J()));

                    PgpHelpers.AppendIvCache(values, values.Length);
                }
            }
            else if (option.U("AutoSelectDSASignatureHashAlgorithm") || option.U("EnsureValidDSASignatureHashAlgorithm"))
            {
                if (option.k())
                {
                    ret = (autoSelectHashAlgorithm).ToString();
                }
                else
                {
                    autoSelectHashAlgorithm = option.X();
                }
            }
            else if (option.U("CreateRsaSubkeyForEncrypt"))
            {
                if (option.k())
                {
                    ret = (createRsaSubkeyForEncrypt).ToString();
                }
                else
                {
                    createRsaSubkeyForEncrypt = option.X();
                }
            }
            else if (option.U("AllowEmptyPassword"))
            {
                if (option.k())
                {
                    ret = (allowEmptyPassword).ToString();
                }
                else
                {
                    allowEmptyPassword = option.X();
                }
            }
            else if (option.U(""))
            {
                if (option.k())
                {
                    ret = (passphraseOption).ToString();
                }
                else
                {
                    passphraseOption = option.X();
                }
            }
            else if (option.U("UseArgon2"))
            {
                if (option.k())
                {
                    ret = (useArgon2).ToString();
                }
                else
                {
                    // The check comes before the assignment, so when it throws, useArgon2 keeps
                    // its earlier value.
                    if (evv && option.X())
                    {
                        throw new PgpException(9999, "Argon2 is not supported in FIPS mode.");
                    }

                    useArgon2 = option.X();
                }
            }
            else if (option.U("Argon2Iterations"))
            {
                if (option.k())
                {
                    ret = (argon2Parameters.Iterations).ToString();
                }
                else
                {
                    argon2Parameters.Iterations = option.l();
                }
            }
            else if (option.U("Argon2Parallelism"))
            {
                if (option.k())
                {
                    ret = (argon2Parameters.Parallelism).ToString();
                }
                else
                {
                    argon2Parameters.Parallelism = option.l();
                }
            }
            else if (option.U("Argon2MemorySizeExp"))
            {
                if (option.k())
                {
                    ret = (argon2Parameters.MemoryExponent).ToString();
                }
                else
                {
                    // Not checked here. CreateKey rejects values below 3 or above 31 when
                    // useArgon2 is true.
                    argon2Parameters.MemoryExponent = option.l();
                }
            }
            else if (option.U("Revoker") && option.k())
            {
                // Read-only: it gives the current key's revocation info, and a set request with
                // this name falls through to the base class.
                ret = GetCurrentKey().GetRevocationInfo();
            }
            else if (option.U("RevocationCode"))
            {
                if (option.k())
                {
                    // Reading gives currentKey.GetRevocationCount(), while writing sets
                    // revocationCode. The text read back is therefore not necessarily the value
                    // last written.
                    ret = (GetCurrentKey().GetRevocationCount()).ToString();
                }
                else
                {
                    revocationCode = option.l();
                }
            }
            else if (option.U("RevocationReason"))
            {
                if (option.k())
                {
                    // Reading gives the current key's GetTrustText(), while the value written is
                    // stored for RevokeKey to pass as the reason.
                    ret = GetCurrentKey().GetTrustText();
                }
                else
                {
                    revocationReason.V(option.J());
                }
            }
            else if (option.U("UseFIPSCompliantAPI"))
            {
                if (option.k())
                {
                    ret = base.ApplyConfigOption(option);
                }
                else
                {
                    // The base class is called only when the new value differs from evv. If evv is
                    // true after that call, ApplyFipsDefaults replaces an "automatic" public key
                    // algorithm with ECDSA.
                    if (evv != option.X())
                    {
                        base.ApplyConfigOption(option);

                        if (evv)
                        {
                            ApplyFipsDefaults();
                        }
                    }
                }
            }
            else if (option.U("ContinueOnInvalidKey"))
            {
                if (option.k())
                {
                    // This option name is forwarded to keyRing's strict flag in both directions,
                    // with no negation.
                    ret = (keyRing.GetStrict()).ToString();
                }
                else
                {
                    keyRing.SetStrict(option.X());
                }
            }
            else if (option.U("KeySelectionMethod"))
            {
                if (option.k())
                {
                    ret = (GetKeySelectionMethod()).ToString();
                }
                else
                {
                    SetKeySelectionMethod(option.l());
                }
            }
            else if (option.U("KeyringFormat"))
            {
                if (option.k())
                {
                    ret = (keyringFormat).ToString();
                }
                else
                {
                    // Affects the default names returned by the keyring file getters and the
                    // format flag passed to SaveKeyring. Explicit names already stored are not
                    // changed.
                    keyringFormat = option.l();
                }
            }
            else if (option.U("KeyBoxProtectionMode"))
            {
                if (option.k())
                {
                    ret = (keyBoxProtectionMode).ToString();
                }
                else
                {
                    keyBoxProtectionMode = option.l();
                }
            }
            else if (option.U("KeyVersion"))
            {
                if (option.k())
                {
                    ret = (keyVersion).ToString();
                }
                else
                {
                    keyVersion = option.l();
                }
            }
            else
            {
                ret = base.ApplyConfigOption(option);
            }

            return ret;
        }

        /// <summary>
        /// Maps a command number to a worker. Numbers without a case run nothing and return "".
        /// Only commands 0, 11, 12, 15 and 17 set result.
        /// </summary>
        string Execute(int command, object[] args)
        {
            string result = "";
            PgpException error = null;

            try
            {
                switch (command)
                {
                    case 0:
                        result = ListKeysCore();
                        break;
                    case 1:
                        SaveKeyringFiles((string)args[0]);
                        break;
                    case 14:
                        LoadKeyring((string)args[0]);
                        break;
                    case 20:
                        LoadKeyringData((byte[])args[0], (int)args[1], (byte[])args[2], (int)args[3]);
                        break;
                    case 2:
                        ImportFromFile((string)args[0], (string)args[1]);
                        break;

                    case 16:
                        ImportFromBytes((byte[])args[0], (int)args[1], (string)args[2]);
                        break;

                    case 3:
                        DeleteKey((string)args[0]);
                        break;
                    case 4:
                        CreateKey((string)args[0], (string)args[1]);
                        break;
                    case 19:
                        AddSubkeyToCurrentKey();
                        break;
                    case 5:
                        AddUserId((string)args[0]);
                        break;
                    case 6:
                        ExportSecretKey((string)args[0], (bool)args[1]);
                        break;
                    case 7:
                        SignUserId((string)args[0], (string)args[1]);
                        break;
                    case 8:
                        SetValidity((int)args[0]);
                        break;
                    case 9:
                        SetPassphrase((string)args[0]);
                        break;
                    case 10:
                        ExportPublicKey((string)args[0], (bool)args[1]);
                        break;
                    case 11:
                        result = ListSignatures();
                        break;
                    case 12:
                        result = ListSubkeys();
                        break;
                    case 13:
                        Reset();
                        break;
                    case 15:
                        result = VerifyPassphrase((string)args[0]);
                        break;
                    case 17:
                        result = RevokeKey((string)args[0]);
                        break;
                    case 18:
                        AddRevoker((string)args[0]);
                        break;
                }
            }
            catch (PgpException ex)
            {
                // Only PgpException is caught here. Other exceptions, including invalid casts of
                // args, leave error null and pass through unreported.
                error = ex;
            }
            finally
            {
                if (error != null)
                {
                    // The error is reported through ReportError, which logs it and notifies the
                    // listener before it is rethrown, so callers see it both as a callback and as
                    // an exception.
                    ReportError(error.D(), error.I());

                    throw error;
                }
            }

            return result;
        }

        string ListKeysCore()
        {
            // output is emptied before the loop so that the returned text holds only the rows
            // ReportKey adds during this listing.
            output.c();

            OnPassphraseChanged("Listing keys from current keyring");

            TextBuilder2 userIdText = new TextBuilder2();
            TextBuilder2 keyIdText = new TextBuilder2();
            TextBuilder2 fingerprintText = new TextBuilder2();

            ObjectList2 keys = keyRing.GetKeys();
            for (int index = 0; index < keys.Count; index++)
            {
                PgpKey key = (PgpKey)keys[index];

                // The three builders are reused for every key, so each one gets c() before it is
                // filled again.
                userIdText.c();
                keyIdText.c();
                fingerprintText.c();

                key.WriteExpiration(userIdText);
                key.WriteKeyInfo(keyIdText);
                key.WritePublicKey(fingerprintText);

                bool enc = key.HasSecretKey();
                // keyIdText is passed to PgpHelpers.TrimBuffer with the key's version before it is
                // reported.
                PgpHelpers.TrimBuffer(keyIdText, key.GetVersion());

                // The three builders supply ReportKey's user id, key id and fingerprint arguments.
                // GetKeyId, GetKeyVersion and GetEncodedKey fill its algorithm, keyLength and
                // curveName parameters, in that order.
                ReportKey(userIdText.b(), keyIdText.b(), fingerprintText.b(), enc,
                    key.GetKeyId(), key.GetKeyVersion(), key.GetEncodedKey());
                OnKeyAdded(key, true, true);
            }

            OnPassphraseChanged("Finished key listing");

            string ret = output.b();

            return ret;
        }

        void SaveKeyringFiles(string path)
        {
            // The getters supply the default names when none are stored. keyringFormat == 2 turns
            // into the boolean format flag, and keyBoxProtectionMode is passed unchanged.
            keyRing.SaveKeyring(path, GetPublicKeyringFile(), GetSecretKeyringFile(), (keyringFormat == 2), keyBoxProtectionMode);
        }

        void ImportFromFile(string fileName, string userId)
        {
            // The requested user id is put in a builder that is handed to ImportKeyFile. Whatever
            // it holds afterwards decides which key FindKey makes current.
            TextBuilder2 selected = new TextBuilder2();
            selected.V(userId);

            keyRing.ImportKeyFile(fileName, publicKeyringFile.b(), secretKeyringFile.b(), selected, importAllKeys);

            SetCurrentKey(keyRing.FindKey(selected.b()));

            if (currentKey != null)
            {
                OnKeyLoaded("Current key:");
                OnKeyAdded(currentKey, true, true);
            }
        }

        void ImportFromBytes(byte[] data, int length, string userId)
        {
            TextBuilder2 selected = new TextBuilder2();
            selected.V(userId);

            // Works like ImportFromFile, but reads from a byte buffer, and the explicit keyring
            // file names are not passed.
            keyRing.ImportKeyData(data, length, selected, importAllKeys);

            SetCurrentKey(keyRing.FindKey(selected.b()));

            if (currentKey != null)
            {
                OnKeyLoaded("Current key:");
                OnKeyAdded(currentKey, true, true);
            }
        }

        void DeleteKey(string userId)
        {
            // Whether the current key matches is decided before deletion, while it can still be
            // asked. If it matches, the key found for "*" becomes current afterwards; otherwise
            // the current key is kept.
            bool flag = false;

            if (currentKey != null)
            {
                flag = currentKey.HasUserId(userId) || currentKey.CanGenerateRevocation(userId);
            }

            keyRing.DeleteKey(userId);

            if (flag)
            {
                SetCurrentKey(keyRing.FindKey("*"));
            }
        }

        void CreateKey(string userId, string passphrase)
        {
            // A separate builder holds the hash name for this key, so the result of auto-selection
            // can be compared against the configured signatureHashAlgorithm further down.
            TextBuilder2 hashAlgorithm = new TextBuilder2();

            OnPassphraseChanged("Starting to create key");

            hashAlgorithm.ym(signatureHashAlgorithm);

            // ApplyFipsDefaults runs before publicKeyAlgorithm is read, so any change it makes is
            // what the automatic mapping below sees.
            if (evv)
            {
                ApplyFipsDefaults();
            }

            string algorithm = publicKeyAlgorithm.b();

            // Example: with "automatic" and keyVersion 4, the algorithm becomes "EdDSA"; with
            // keyVersion 3 it becomes "RSA"; with any other version it becomes "Ed25519".
            if (publicKeyAlgorithm.yU("automatic"))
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
                // The bit size guides hash selection. For algorithm ids 19, 22, 27 and 28 it comes
                // from the resolved curve. For any other id it is 256 when publicKeyLength is at
                // least 2048, otherwise 160; the default 3072 gives 256.
                int bits = 160;
                byte algorithmId = PgpHelpers.GetPublicKeyAlgorithmId(algorithm);

                switch (algorithmId)
                {
                    case 19:
                    case 22:
                    case 27:
                    case 28:
                        {
                            int curveId = PgpHelpers.ResolveEccCurve(algorithmId, curve.b());
                            bits = PgpHelpers.GetEccCurveBits(curveId);
                        }
                        break;
                    default:
                        if (publicKeyLength >= 2048)
                        {
                            bits = 256;
                        }
                        break;
                }

                // The configured hash id, the algorithm and the bit size go into
                // SelectHashAlgorithm, and the returned id is turned back into a name for the new
                // key.
                hashAlgorithm.V(PgpHelpers.GetHashName(PgpHelpers.SelectHashAlgorithm(algorithm, bits,
                    PgpHelpers.GetHashAlgorithmId(hashAlgorithm.b()))));

                // A log line is written only when the selected name differs from the configured
                // one. signatureHashAlgorithm itself is left unchanged.
                if (!hashAlgorithm.yU(signatureHashAlgorithm.b()))
                {
                    TextBuilder2 message = new TextBuilder2();

                    message.V("Auto change signature hash algorithm to \"");
                    message.R(hashAlgorithm.b());
                    message.R("\"");

                    OnPassphraseChanged(message.b());
                }
            }

            if (useArgon2)
            {
                if (evv)
                {
                    throw new PgpException(124, "Argon2 is not supported in FIPS mode.");
                }
                // The inclusive range is 3 to 31. For example, 2 or 32 throws error 124 before any
                // key is created.
                if (argon2Parameters.MemoryExponent < 3 || argon2Parameters.MemoryExponent > 31)
                {
                    throw new PgpException(124, "Invalid Argon2 Memory size exponent.");
                }
            }

            // Only the bits worth 4 and 8 are kept. The default 15 gives 12, and a keyUsage of 3
            // gives 0.
            int encryptionUsage = keyUsage & 12;
            PgpKey key = keyRing.CreateKey(keyVersion, userId, passphrase, publicKeyLength,
                (subKeyLength > 0) ? subKeyLength : publicKeyLength, keyUsage,
                hashAlgorithm.b(), keyEncryptionAlgorithm.b(), algorithm, curve.b(),
                subKeyAlgorithm.b(), subkeyCurve.b(), encryptionUsage,
                PgpHelpers.DaysToSeconds(keyValidityDays), createRsaSubkeyForEncrypt, allowEmptyPassword,
                useArgon2 ? argon2Parameters : null);

            // The new key replaces the current key. The previous current key stays wherever the
            // keyring keeps it.
            SetCurrentKey(key);
        }

        void AddSubkeyToCurrentKey()
        {
            // This builder is also handed to SelectSignatureHash, which can overwrite it with its
            // own log text.
            TextBuilder2 message = new TextBuilder2();

            message.V("Adding subkey to current key.");
            OnPassphraseChanged(message.b());

            if (evv)
            {
                ApplyFipsDefaults();
            }

            // Guards in order: a current key object, then secret key material, and only after both
            // is the hash chosen.
            if (currentKey == null)
            {
                throw new PgpException(114, "The key is empty.");
            }

            if (!currentKey.HasSecretKey())
            {
                throw new PgpException(114, "The secret key is not available in the current key.");
            }

            byte hashId = SelectSignatureHash(message);

            // The subkey is built from the subkey settings: algorithm, curve, length (falling back
            // to publicKeyLength when subKeyLength is 0), subkeyUsage, and a validity in seconds
            // from keyValidityDays.
            currentKey.AddUserIdSignature(subKeyAlgorithm.b(),
                subkeyCurve.b(), (subKeyLength > 0) ? subKeyLength : publicKeyLength, subkeyUsage,
                PgpHelpers.DaysToSeconds(keyValidityDays), hashId);
        }

        void AddUserId(string userId)
        {
            TextBuilder2 message = new TextBuilder2();

            message.V("Adding user id \"");
            message.R(userId);
            message.R("\" to current key");

            OnPassphraseChanged(message.b());

            if (currentKey == null)
            {
                throw new PgpException(114, "The key is empty.");
            }

            if (!currentKey.HasSecretKey())
            {
                throw new PgpException(114, "The secret key is not available in the current key.");
            }

            // The hash is chosen before the user id is checked, so an unsupported hash (126) is
            // reported ahead of an invalid user id (121).
            byte hashId = SelectSignatureHash(message);

            if (!PgpHelpers.MatchesUserIdPattern(userId))
            {
                throw new PgpException(121, PgpHelpers.GetErrorText(121));
            }

            // ChangeTrustLevel receives the new user id and the chosen hash id. After it returns,
            // the updated key is logged.
            currentKey.ChangeTrustLevel(userId, hashId);

            OnKeyLoaded("Current key:");
            OnKeyAdded(currentKey, true, true);

            OnPassphraseChanged("The user id is added to current key");
        }

        void ExportSecretKey(string fileName, bool armor)
        {
            TextBuilder2 message = new TextBuilder2();
            message.V("Exporting current secret key to \"");
            message.R(fileName);
            message.R("\" ");
            message.R((armor ? "with" : "without"));
            message.R(" ASCII armor");
            OnPassphraseChanged(message.b());

            if (currentKey == null)
            {
                throw new PgpException(114, "The key is empty.");
            }

            if (!currentKey.HasSecretKey())
            {
                throw new PgpException(114, "The secret key is not available in the current key.");
            }

            TextBuilder2 data = new TextBuilder2();

            OnKeyLoaded("Exporting current key");
            // SyncPassphrase runs before GetSecretKeyData is read, so the exported block is taken
            // after that step.
            currentKey.SyncPassphrase();
            KeyRing2.ExportKeyBlock(currentKey.GetSecretKeyData(), data);
            OnKeyAdded(currentKey, true, true);

            if (armor)
            {
                TextBuilder2 armored = new TextBuilder2();

                OnKeyLoaded("Starting ASCII armor encoding");
                // The last argument to ArmorDecoder.t is 2 for secret key export. Public key
                // export and revocation certificates pass 1.
                ArmorDecoder.t(armored, data.Y(), data.S(), 2);
                // data is then replaced from armored through ym, so WriteFile receives the armored
                // form.
                data.ym(armored);
                OnKeyLoaded("Finished ASCII armor encoding");
            }

            WriteFile(fileName, data);

            OnPassphraseChanged("Finished exporting secret key");
        }

        void SignUserId(string userId, string issuer)
        {
            TextBuilder2 message = new TextBuilder2();
            message.V("Signing user id \"");
            message.R(userId);
            message.R("\" of current key by key \"");
            message.R(issuer);
            message.R("\"");
            OnPassphraseChanged(message.b());

            if (currentKey == null)
            {
                throw new PgpException(114, "The key is empty.");
            }

            // Unlike the other key commands, this one does not require a secret key on the current
            // key. It is the issuer that must have one.
            TextBuilder2 userIdText = new TextBuilder2();
            byte hashId = SelectSignatureHash(message);

            userIdText.V(userId);
            // A user id for which yR("*") holds skips the membership check. Any other id must
            // exist on the current key, or error 114 is thrown.
            if (!userIdText.yR("*") && !currentKey.HasUserId(userId))
            {
                throw new PgpException(114, "The UserId does not exist in the current key.");
            }

            PgpKey issuerKey = keyRing.FindKey(issuer);
            if (issuerKey == null || !issuerKey.HasSecretKey())
            {
                throw new PgpException(114, "The secret key is not available in the issuer key.");
            }

            OnKeyLoaded("Issuer key:");
            OnKeyAdded(issuerKey, true, true);

            // The issuer came straight from keyRing.FindKey, so it is registered with this engine
            // the same way SetCurrentKey registers a key.
            issuerKey.SetUserIdMonitor(this);
            issuerKey.SetKeyStore(this);

            currentKey.SignKeyFromIssuer(userId, issuerKey, hashId, keySelectionMethod);

            OnKeyLoaded("Current key:");
            OnKeyAdded(currentKey, true, true);

            OnPassphraseChanged("Finished signing user id");
        }

        void SetValidity(int days)
        {
            if (currentKey == null)
            {
                throw new PgpException(114, "The key is empty.");
            }

            if (!currentKey.HasSecretKey())
            {
                throw new PgpException(114, "The secret key is not available in the current key.");
            }

            // The days are converted to seconds with PgpHelpers.DaysToSeconds and handed to the
            // current key.
            currentKey.ChangeExpiration(PgpHelpers.DaysToSeconds(days));

            OnKeyLoaded("Current key:");
            OnKeyAdded(currentKey, true, true);
        }

        void SetPassphrase(string passphrase)
        {
            // The empty-passphrase check comes first, so error 122 is thrown even before the key
            // guards when allowEmptyPassword is false.
            if (!allowEmptyPassword && PgpHelpers.IsNullOrEmpty(passphrase))
            {
                throw new PgpException(122, PgpHelpers.GetErrorText(122));
            }

            if (currentKey == null)
            {
                throw new PgpException(114, "The key is empty.");
            }

            if (!currentKey.HasSecretKey())
            {
                throw new PgpException(114, "The secret key is not available in the current key.");
            }

            currentKey.ChangePassphrase(passphrase, passphraseOption);
        }

        void ExportPublicKey(string fileName, bool armor)
        {
            TextBuilder2 message = new TextBuilder2();
            message.V("Exporting current public key to \"");
            message.R(fileName);
            message.R("\" ");
            message.R((armor ? "with" : "without"));
            message.R(" ASCII armor");
            OnPassphraseChanged(message.b());

            // Either public key data or a secret key is enough; the public block is what is
            // exported.
            if (currentKey == null || (!currentKey.HasPublicKeyData() && !currentKey.HasSecretKey()))
            {
                throw new PgpException(114, "The key is empty.");
            }

            TextBuilder2 data = new TextBuilder2();

            OnKeyLoaded("Exporting current key");
            KeyRing2.ExportKeyBlock(currentKey.GetPublicKeyData(), data);
            OnKeyAdded(currentKey, true, true);

            if (armor)
            {
                TextBuilder2 armored = new TextBuilder2();

                OnKeyLoaded("Starting ASCII armor encoding");
                ArmorDecoder.t(armored, data.Y(), data.S(), 1);
                data.ym(armored);
                OnKeyLoaded("Finished ASCII armor encoding");
            }

            WriteFile(fileName, data);

            OnPassphraseChanged("Finished exporting public key");
        }

        string ListSignatures()
        {
            OnPassphraseChanged("Listing signatures of current key");

            if (currentKey == null || (!currentKey.HasPublicKeyData() && !currentKey.HasSecretKey()))
            {
                throw new PgpException(114, "The key is empty.");
            }

            // output gets c() only after the key guard passes, and then collects whatever is added
            // while currentKey.ReportKeys runs.
            output.c();

            OnKeyLoaded("Current key:");
            OnKeyAdded(currentKey, true, true);

            currentKey.ReportKeys();

            OnPassphraseChanged("Finished signature listing");

            string ret = output.b();

            return ret;
        }

        string ListSubkeys()
        {
            OnPassphraseChanged("Listing subkeys of current key");

            if (currentKey == null || (!currentKey.HasPublicKeyData() && !currentKey.HasSecretKey()))
            {
                throw new PgpException(114, "The key is empty.");
            }

            output.c();

            OnKeyLoaded("Current key:");
            OnKeyAdded(currentKey, true, true);

            // Same pattern as ListSignatures, but the rows come from currentKey.ReportUserIds.
            currentKey.ReportUserIds();

            OnPassphraseChanged("Finished subkey listing");

            string ret = output.b();

            return ret;
        }

        string VerifyPassphrase(string passphrase)
        {
            if (currentKey == null)
            {
                throw new PgpException(114, "The key is empty.");
            }

            string result = "";

            OnPassphraseChanged("Starting verify passphrase of current key");

            OnKeyLoaded("Current key:");
            OnKeyAdded(currentKey, true, true);

            // "TRUE" on success and "" otherwise. CheckPassphrase turns that into a bool by
            // length.
            result = currentKey.TryUnlock(passphrase) ? "TRUE" : "";


            OnPassphraseChanged("Finished verify passphrase");


            string ret = result;

            return ret;
        }

        string RevokeKey(string keyId)
        {
            TextBuilder2 message = new TextBuilder2();

            message.V("Revoking key \"");
            message.R(keyId);
            message.R("\" by current key");

            OnPassphraseChanged(message.b());

            // revocationOutput gets c() before the guards run, so a failed revocation leaves no
            // earlier certificate to return.
            revocationOutput.c();

            if (currentKey == null)
            {
                throw new PgpException(114, "The key is empty.");
            }

            if (!currentKey.HasSecretKey())
            {
                throw new PgpException(114, "The secret key is not available in the current key.");
            }

            byte hashId = SelectSignatureHash(message);
            TextBuilder2 targetId = new TextBuilder2();

            targetId.V(keyId);
            // When targetId.S() is 0 or yR("*") holds, the target id is replaced by the current
            // key's WriteKeyInfo output, and the choice is logged using the message builder again.
            if (targetId.S() == 0 || targetId.yR("*"))
            {
                targetId.c();
                currentKey.WriteKeyInfo(targetId);

                message.V("Use key id \"");
                message.R(targetId.b());
                message.R("\"");

                OnKeyLoaded(message.b());
            }

            PgpKey target = null;

            // The current key itself is the target when it reports that it can generate a
            // revocation for the id. Otherwise the id is looked up in the keyring through
            // FindKeyByUserId.
            if (currentKey.CanGenerateRevocation(targetId.b()))
            {
                target = currentKey;
            }
            else
            {
                target = FindKeyByUserId(targetId.b());
            }

            if (target == null)
            {
                throw new PgpException(114, "Target key is not found.");
            }

            OnKeyLoaded("Current key:");
            OnKeyAdded(currentKey, true, true);

            // The current key acts as the revoking key, with revocationCode, revocationReason and
            // keySelectionMethod taken from the settings.
            target.AddSubkey(currentKey, targetId.b(), hashId, revocationCode, revocationReason.b(), keySelectionMethod);

            OnKeyLoaded("Revoked key:");
            OnKeyAdded(target, true, true);

            OnPassphraseChanged("The key is revoked");

            TextBuilder2 certificate = new TextBuilder2();

            // The certificate is generated for the same target id and armored with mode 1 into
            // revocationOutput. Its b() text is the return value.
            target.GenerateRevocationCert(targetId.b(), certificate);
            ArmorDecoder.t(revocationOutput, certificate.Y(), certificate.S(), 1);

            string ret = revocationOutput.b();

            return ret;
        }

        void AddRevoker(string revoker)
        {
            TextBuilder2 message = new TextBuilder2();

            message.V("Adding revoker \"");
            message.R(revoker);
            message.R("\" to current key");

            OnPassphraseChanged(message.b());

            if (currentKey == null)
            {
                throw new PgpException(114, "The key is empty.");
            }

            if (!currentKey.HasSecretKey())
            {
                throw new PgpException(114, "The secret key is not available in the current key.");
            }

            // A revoker id that the current key itself holds is rejected with error 138 before any
            // hash is chosen or any lookup is made.
            if (currentKey.HasUserId(revoker))
            {
                throw new PgpException(138, "You cannot appoint a key as its own designated revoker.");
            }

            byte hashId = SelectSignatureHash(message);

            PgpKey revokerKey = FindKeyByUserId(revoker);
            if (revokerKey == null)
            {
                throw new PgpException(114, "Revoker public key is not found.");
            }

            OnKeyLoaded("Revoker key:");
            OnKeyAdded(revokerKey, true, true);

            // The second argument is always false here. The revoker key, hash id and
            // keySelectionMethod are passed to the current key.
            currentKey.AddRevoker(revokerKey, false, hashId, keySelectionMethod);

            OnKeyLoaded("Current key:");
            OnKeyAdded(currentKey, true, true);

            OnPassphraseChanged("The revoker is added to current key");
        }

        /// <summary>
        /// Clears the key, the keyring and the buffers, but leaves every configured option as it
        /// was. InitializeDefaults is not called here.
        /// </summary>
        void Reset()
        {
            OnPassphraseChanged("Resetting");

            SetCurrentKey(null);

            inputText.c();
            keyRing.ClearKeys();

            output.c();
            revocationOutput.c();

            OnPassphraseChanged("Finished reset");
        }

        /// <summary>
        /// Called only from the constructor. subkeyCurve, keySelectionMethod, keyringFormat and
        /// keyBoxProtectionMode are not set here.
        /// </summary>
        void InitializeDefaults()
        {
            signatureHashAlgorithm.V("SHA256");
            keyEncryptionAlgorithm.V("AES128");
            publicKeyAlgorithm.V("automatic");
            subKeyAlgorithm.c();
            curve.c();

            inputText.c();

            output.c();
            revocationOutput.c();

            publicKeyringFile.c();
            secretKeyringFile.c();

            publicKeyLength = 3072;
            subKeyLength = 0;
            keyUsage = 15;
            subkeyUsage = 12;
            keyValidityDays = 365;
            keyVersion = 4;

            logLevel = 1;

            importAllKeys = true;
            autoSelectHashAlgorithm = true;
            createRsaSubkeyForEncrypt = true;
            allowEmptyPassword = false;
            passphraseOption = true;
            revocationCode = 0;

            revocationReason.c();

            useArgon2 = false;
            argon2Parameters.Reset();
        }

        /// <summary>
        /// Only the "automatic" choice is changed. An explicitly configured public key algorithm is
        /// kept.
        /// </summary>
        void ApplyFipsDefaults()
        {
            if (publicKeyAlgorithm.yR("automatic"))
            {
                publicKeyAlgorithm.V("ECDSA");
            }
        }

        /// <summary>
        /// Starts from the configured hash id and, if auto-selection is on, lets PgpHelpers choose
        /// using the current key's id and flags. The result must appear in
        /// PgpHelpers.GetTagDefault(), or error 126 is thrown. The caller's message builder is
        /// overwritten whenever a log or error text is built.
        /// </summary>
        byte SelectSignatureHash(TextBuilder2 message)
        {
            byte hashId = PgpHelpers.GetHashAlgorithmId(signatureHashAlgorithm.b());

            if (autoSelectHashAlgorithm)
            {
                byte selected = PgpHelpers.SelectHashAlgorithm(currentKey.GetKeyId(),
                    currentKey.GetKeyFlags(), hashId);

                // The log line is written only when the auto-selected id differs from the
                // configured one.
                if (selected != hashId)
                {
                    hashId = selected;

                    message.V("Auto change signature hash algorithm to \"");
                    message.R(PgpHelpers.GetHashName(hashId));
                    message.R("\"");

                    OnPassphraseChanged(message.b());
                }
            }

            if (!PgpHelpers.ContainsByte(PgpHelpers.GetTagDefault(), hashId))
            {
                message.V("Unsupported hash: ");
                message.R(PgpHelpers.GetHashName(hashId));

                // The error text gets the FIPS suffix only when evv is true. The error code is 126
                // either way.
                if (evv)
                {
                    message.R(" in FIPS compliant mode");
                }

                message.R(".");

                throw new PgpException(126, message.b());
            }

            return hashId;
        }

        void WriteRawKeyData(TextBuilder2 target)
        {
            // The headings separate the keyring dump from the current key dump in the RawKeyData
            // option value.
            target.R("=Keyring====================\r\n");
            target.R(keyRing.ToString());

            if (currentKey != null)
            {
                target.R("=Key====================\r\n");
                target.R(currentKey.ToString());
            }
        }

        void AppendRow(StringList3 row)
        {
            // Rows for which X() is 0 or less add nothing to output, not even a line ending.
            if (row.X() <= 0)
            {
                return;
            }

            // Each entry goes through output.N with row.c(index) and row.A(index). output.t('\t')
            // runs between entries but not after the last, and "\r\n" follows the final one.
            for (int index = 0; index < row.X(); index++)
            {
                output.N(row.c(index), row.A(index));

                if (index < (row.X() - 1))
                {
                    output.t('\t');
                }
            }

            output.R("\r\n");
        }

        void WriteFile(string fileName, TextBuilder2 data)
        {
            CertificateFileWriter writer = null;

            try
            {
                writer = new CertificateFileWriter(fileName);
                // The whole data buffer from offset 0 is written through writer.uu.
                writer.uu(data.Y(), 0, data.S());
            }
            catch (System.IO.IOException ex)
            {
                // An IOException is wrapped as a PgpException so that Execute reports it like any
                // other command failure.
                throw new PgpException(ex);
            }
            finally
            {
                if (writer != null)
                {
                    try
                    {
                        // An IOException here is swallowed so that it cannot replace an exception
                        // already leaving the try block.
                        writer.djr();
                    }
                    catch (System.IO.IOException) { }
                }
            }
        }

        string GetPublicKeyringFile()
        {
            string ret;

            // Default names: format 1 gives "pubring.gpg", any other format gives "pubring.kbx". A
            // stored explicit name takes priority.
            if (publicKeyringFile.S() == 0)
            {
                if (keyringFormat == 1)
                {
                    ret = "pubring.gpg";
                }
                else
                {
                    ret = "pubring.kbx";
                }
            }
            else
            {
                ret = publicKeyringFile.b();
            }

            return ret;
        }

        void SetPublicKeyringFile(string fileName)
        {
            // When D returns 0 for the active format's default name, the field gets c() instead of
            // storing the name. With formats other than 1 or 2, the name is always stored.
            if ((keyringFormat == 1 && D("pubring.gpg", fileName) == 0) ||
                (keyringFormat == 2 && D("pubring.kbx", fileName) == 0))
            {
                publicKeyringFile.c();
            }
            else
            {
                publicKeyringFile.V(fileName);
            }
        }

        string GetSecretKeyringFile()
        {
            string ret;

            // Default names: format 1 gives "secring.gpg", any other format gives
            // "private-keys-v1.d". A stored explicit name takes priority.
            if (secretKeyringFile.S() == 0)
            {
                if (keyringFormat == 1)
                {
                    ret = "secring.gpg";
                }
                else
                {
                    ret = "private-keys-v1.d";
                }
            }
            else
            {
                ret = secretKeyringFile.b();
            }

            return ret;
        }

        void SetSecretKeyringFile(string fileName)
        {
            // Mirrors SetPublicKeyringFile, using the secret keyring defaults.
            if ((keyringFormat == 1 && D("secring.gpg", fileName) == 0) ||
                (keyringFormat == 2 && D("private-keys-v1.d", fileName) == 0))
            {
                secretKeyringFile.c();
            }
            else
            {
                secretKeyringFile.V(fileName);
            }
        }

        public override PgpKey FindKeyByUserId(string userId)
        {
            PgpKey ret = keyRing.FindKey(userId);

            return ret;
        }

        public override void OnUserIdSet(string userId)
        {
            TextBuilder2 message = new TextBuilder2();

            message.V("Changing current key to \"");
            message.R(userId);
            message.R("\"");

            OnPassphraseChanged(message.b());

            // An unknown user id is reported and then thrown as error 114, and the current key
            // stays as it was. Only a found key replaces it.
            PgpKey key = keyRing.FindKey(userId);
            if (key == null)
            {
                ReportError(114, PgpHelpers.GetErrorText(114));

                throw new PgpException(114, PgpHelpers.GetErrorText(114));
            }

            OnPassphraseChanged("Finished changing key");

            SetCurrentKey(key);
        }

        public override void StoreSecretKey(string userId, string keyId, string fingerprint,
            string[] passphrases)
        {
            // Forwards to ReportPassphraseAttempt, which logs the key at level 2 and passes the
            // passphrases array to the listener.
            ReportPassphraseAttempt(userId, keyId, fingerprint, passphrases);
        }

        public override void OnUserIdSigned(string keyId, string fingerprint,
            string algorithm, int keyLength, string curveName, int keyFlags, string usage, string creationTime,
            string expirationTime, bool revoked)
        {
            // Forwards each subkey to ReportSubkeyInfo, which logs it, notifies the listener and
            // adds a row to output.
            ReportSubkeyInfo(keyId, fingerprint, algorithm, keyLength, curveName, keyFlags, usage, creationTime, expirationTime, revoked);
        }

        public override void OnKeyProcessed(string keyId, string fingerprint, string userId,
            string issuerFingerprint, string issuerKeyId, string issuerUserId, string algorithm, string curveName,
            string hashAlgorithm, string creationTime, int signatureClass, int validity)
        {
            // Forwards each signature to ReportSignatureInfo, which logs it, notifies the listener
            // and adds a row to output.
            ReportSignatureInfo(keyId, fingerprint, userId, issuerFingerprint, issuerKeyId, issuerUserId, algorithm, curveName, hashAlgorithm, creationTime, signatureClass, validity);
        }

        public override void OnPassphraseChanged(string text)
        {
            // The lowest log tier: it is shown at logLevel 1 and above. Progress messages and
            // errors use it.
            if (logLevel >= 1)
            {
                LogMessage(text);
            }
        }

        public override void OnKeyLoaded(string text)
        {
            if (logLevel >= 2)
            {
                LogMessage(text);
            }
        }

        public override void OnKeyGenerated(string text)
        {
            if (logLevel >= 3)
            {
                LogMessage(text);
            }
        }

        /// <summary>
        /// At level 2 a packet dump is logged. The final argument to WritePacketDump is true only
        /// at level 3 or above.
        /// </summary>
        public override void OnKeysExported(ObjectList2 packets)
        {
            if (logLevel >= 2)
            {
                TextBuilder2 ret = new TextBuilder2();

                Packet.WritePacketDump(ret, packets, (logLevel >= 3));

                LogMessage(ret.b());
            }
        }

        public override void OnKeysExported(Packet packet)
        {
            if (logLevel >= 2)
            {
                // Level 3 or above logs packet.ToString(), and level 2 logs packet.Describe().
                LogMessage((logLevel >= 3) ? packet.ToString() : packet.Describe());
            }
        }

        public override void OnKeyAdded(PgpKey key, bool showUserIds, bool showSubkeys)
        {
            if (logLevel >= 2)
            {
                // The detail flag passed to GetDescription is true only at level 3 or above. The
                // other two flags are passed as given.
                LogMessage(key.GetDescription((logLevel >= 3), showUserIds, showSubkeys));
            }
        }

        public override bool ConfirmAction(int level)
        {
            // Example: with logLevel 2, ConfirmAction(2) is true and ConfirmAction(3) is false.
            bool ret = (logLevel >= level);

            return ret;
        }

        protected internal void ReportSignatureInfo(string keyId, string fingerprint, string userId,
            string issuerFingerprint, string issuerKeyId, string issuerUserId, string algorithm, string curveName,
            string hashAlgorithm, string creationTime, int signatureClass, int validity)
        {
            StringList3 row = new StringList3();

            TextBuilder2 message = new TextBuilder2();

            message.V("Found signature info. User id is \"");
            message.R(userId);
            message.R("\", fingerprint is \"");
            message.R(fingerprint);
            message.R("\", key id is \"");
            message.R(keyId);
            message.R("\", issuer fingerprint is \"");
            message.R(issuerFingerprint);
            message.R("\", issuer key id is \"");
            message.R(issuerKeyId);
            message.R("\", issuer user id is \"");
            message.R(issuerUserId);
            message.R("\", public key algorithm is \"");
            message.R(algorithm);
            message.R("\", curve is \"");
            message.R(curveName);
            message.R("\", hash algorithm is \"");
            message.R(hashAlgorithm);
            message.R("\", creation time is \"");
            message.R(creationTime);
            message.R("\", signature class is \"");

            // Only classes 0x10 to 0x13 get a name. Any other value adds nothing between the
            // quotes.
            switch (signatureClass)
            {
                case 0x10:
                    message.R("Generic Signature");
                    break;
                case 0x11:
                    message.R("Personal Signature");
                    break;
                case 0x12:
                    message.R("Casual Signature");
                    break;
                case 0x13:
                    message.R("Positive Signature (self-signed)");
                    break;
            }

            message.R("\", validity status is \"");

            // Only validity values 1 to 3 get a description. Other values add nothing between the
            // quotes.
            switch (validity)
            {
                case 1:
                    message.R("Invalid");
                    break;
                case 2:
                    message.R("Valid");
                    break;
                case 3:
                    message.R("Unknown (the issuer's public key could not be found)");
                    break;
            }

            message.R("\"");

            OnKeyLoaded(message.b());

            NotifySignature(keyId, fingerprint, userId, issuerFingerprint, issuerKeyId, issuerUserId, algorithm,
                curveName, hashAlgorithm, creationTime, signatureClass, validity);

            // The row holds twelve entries in parameter order, with signatureClass and validity
            // added through row.b instead of row.F.
            row.F(keyId);
            row.F(fingerprint);
            row.F(userId);
            row.F(issuerFingerprint);
            row.F(issuerKeyId);
            row.F(issuerUserId);
            row.F(algorithm);
            row.F(curveName);
            row.F(hashAlgorithm);
            row.F(creationTime);
            row.b(signatureClass);
            row.b(validity);

            AppendRow(row);
        }

        public void ReportKey(string userId, string keyId, string fingerprint, bool hasSecretKey,
            string algorithm, int keyLength, string curveName)
        {
            StringList3 row = new StringList3();

            TextBuilder2 message = new TextBuilder2();

            message.V("Found a key.  User id is \"");
            message.R(userId);
            message.R("\", key id is \"");
            message.R(keyId);
            message.R("\", fingerprint is \"");
            message.R(fingerprint);
            message.R("\", ");
            message.R((hasSecretKey ? "has" : "no"));
            message.R(" secret key, public key algorithm is \"");
            message.R(algorithm);
            message.R("\", key length is \"");
            message.J(keyLength);
            message.R("\", curve is \"");
            message.R(curveName);
            message.R("\"");

            OnKeyLoaded(message.b());

            NotifyKey(userId, keyId, fingerprint, hasSecretKey, algorithm, keyLength, curveName);

            row.F(userId);
            row.F(keyId);
            row.F(fingerprint);
            // The secret key flag goes into the row as the text "True" or "False". The row holds
            // seven entries.
            row.F(hasSecretKey ? "True" : "False");
            row.F(algorithm);
            row.b(keyLength);
            row.F(curveName);

            AppendRow(row);
        }

        public void ReportPassphraseAttempt(string userId, string keyId, string fingerprint,
            string[] passphrases)
        {
            TextBuilder2 message = new TextBuilder2();

            message.V("Trying passphrase for key(");
            message.R(userId);
            message.R(", id=");
            message.R(keyId);
            message.R(", fingerprint=");
            message.R(fingerprint);
            message.R(")");

            OnKeyLoaded(message.b());

            NotifyPassphrase(userId, keyId, fingerprint, passphrases);
        }

        public void ReportSubkeyInfo(string keyId, string fingerprint, string algorithm,
            int keyLength, string curveName, int keyFlags, string usage, string creationTime,
            string expirationTime, bool revoked)
        {
            StringList3 row = new StringList3();

            TextBuilder2 message = new TextBuilder2();

            message.V("Found a subkey. Key id is \"");
            message.R(keyId);
            message.R("\", fingerprint is \"");
            message.R(fingerprint);
            message.R("\", public key algorithm is \"");
            message.R(algorithm);
            message.R("\", key length is \"");
            message.J(keyLength);
            message.R("\", curve is \"");
            message.R(curveName);
            message.R("\", key flags is \"");
            message.J(keyFlags);
            message.R("\", key usage is \"");
            message.R(usage);
            message.R("\", creation time is \"");
            message.R(creationTime);
            message.R("\", expiration time is \"");
            message.R(expirationTime);
            message.R("\", revoked is \"");
            message.R((revoked ? "True" : "False"));
            message.R("\"");

            OnKeyLoaded(message.b());

            NotifySubkey(keyId, fingerprint, algorithm, keyLength, curveName, keyFlags, usage, creationTime,
                expirationTime, revoked);

            // The row holds nine entries. usage is logged and sent to the listener but is not put
            // in the row.
            row.F(keyId);
            row.F(fingerprint);
            row.F(algorithm);
            row.b(keyLength);
            row.F(curveName);
            row.b(keyFlags);
            row.F(creationTime);
            row.F(expirationTime);
            row.F((revoked ? "True" : "False"));

            AppendRow(row);
        }

        public void ReportError(int code, string description)
        {
            TextBuilder2 message = new TextBuilder2();

            message.V("Error[");
            message.J(code);
            message.R("]: ");
            message.R(description);

            // Errors are logged at level 1 as "Error[code]: description", and the listener is
            // notified after that.
            OnPassphraseChanged(message.b());

            NotifyError(code, description);
        }

        public override void NotifyError(int code, string description)
        {
            // With no listener the error is dropped. ReportError has already logged it, but that
            // log also goes only through the listener.
            if (listener != null)
            {
                listener.fT(code, description);
            }
        }

        public void NotifySignature(string keyId, string fingerprint, string userId,
            string issuerFingerprint, string issuerKeyId, string issuerUserId, string algorithm, string curveName,
            string hashAlgorithm, string creationTime, int signatureClass, int validity)
        {
            if (listener != null)
            {
                listener.y(keyId, fingerprint, userId, issuerFingerprint, issuerKeyId, issuerUserId, algorithm,
                    curveName, hashAlgorithm, creationTime, signatureClass, validity);
            }
        }

        public void NotifyKey(string userId, string keyId, string fingerprint, bool hasSecretKey,
            string algorithm, int keyLength, string curveName)
        {
            if (listener != null)
            {
                listener.f(userId, keyId, fingerprint, hasSecretKey, algorithm, keyLength, curveName);
            }
        }

        public void NotifyPassphrase(string userId, string keyId, string fingerprint,
            string[] passphrases)
        {
            if (listener != null)
            {
                listener.gj(userId, keyId, fingerprint, passphrases);
            }
        }

        public void NotifySubkey(string keyId, string fingerprint, string algorithm,
            int keyLength, string curveName, int keyFlags, string usage, string creationTime,
            string expirationTime, bool revoked)
        {
            if (listener != null)
            {
                listener.T(keyId, fingerprint, algorithm, keyLength, curveName, keyFlags, usage, creationTime,
                    expirationTime, revoked);
            }
        }

        public void LogMessage(string text)
        {
            // All log output goes through the listener. Without one, nothing is logged whatever
            // logLevel is.
            if (listener != null)
            {
                listener.dKs(text);
            }
        }
    }
}
