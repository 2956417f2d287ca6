/*
 * Edits OpenPGP keys held in a KeyringManager and reports what it finds to an optional
 * IMessageClient. Each public operation packs its arguments into an object array and passes them
 * to RunCommand. RunCommand dispatches on the Command enum to a private Core method, and on
 * EdiException it logs and forwards the code and message before rethrowing. Most operations act on
 * currentKey, which keyring loads, imports, key creation and key removal replace. Key generation
 * and signing use settings that ApplyConfiguration reads and writes by name. The listing
 * operations clear the shared output buffer; the report callbacks then append tab-separated rows
 * to it and send the same data to the client, with log text filtered by logLevel.
 */
using System;

namespace Archiving
{
    /// <summary>
    /// OpenPGP key editor
    /// </summary>
    internal sealed class KeyEditor : PgpKeyMonitor
    {
        /// <summary>
        /// Error codes given to EdiException and ReportError. KeyErrorCode is used for every
        /// empty-key, missing-secret-key and key-not-found failure in this class. Each of the other
        /// codes is thrown from one place only.
        /// </summary>
        private const int KeyErrorCode = 114;
        private const int InvalidUserIdCode = 121;
        private const int EmptyPassphraseCode = 122;
        private const int UnsupportedHashCode = 126;
        private const int OwnRevokerCode = 138;
        /// <summary>
        /// Compared with the byte from PgpHelpers.ParsePublicKeyAlgorithm in CreateKeyCore. For
        /// these two algorithms the automatic hash size comes from the curve's bit length rather
        /// than from publicKeyLength.
        /// </summary>
        private const byte EcdsaAlgorithm = 19;
        private const byte EdDsaAlgorithm = 22;

        /// <summary>
        /// Set to a fresh PgpKey in the constructor and afterwards assigned only in SetCurrentKey,
        /// which puts an empty PgpKey in place of null. So it never holds null once construction
        /// has finished.
        /// </summary>
        private PgpKey currentKey = null;   // current key
        private int publicKeyLength;        // public key length
        /// <summary>
        /// Zero means the subkey uses publicKeyLength. CreateKeyCore and AddSubkeyCore take this
        /// value only when it is greater than 0.
        /// </summary>
        private int subkeyLength;           // subkey length value
        private int keyUsage;               // key usage value
        private int subkeyUsage;            // subkey usage value
        /// <summary>
        /// Converted with PgpHelpers.DaysToSeconds and used as the validity of newly created keys
        /// and added subkeys. SetKeyFlags passes its own day count instead and does not read this
        /// field.
        /// </summary>
        private int keyValidityDays;        // key valid time value
        /// <summary>
        /// Controls the notification overrides. LogProgress needs 1 or more; OnKeyAdded,
        /// OnKeysChanged, OnTrustChanged and OnKeyUpdated need 2; OnKeyRemoved needs 3. A value of
        /// 0 silences them all, but ReportError still reaches the client through OnError.
        /// </summary>
        private int logLevel;               // log level value
        private bool importAllKeys;         // import all keys value
        /// <summary>
        /// When true, CreateKeyCore and ResolveSignatureHash may replace the configured
        /// signatureHashAlgorithm with the result of PgpHelpers.SelectHashAlgorithm, and they log
        /// the change.
        /// </summary>
        private bool autoSelectHash;        // auto select DSA signature hash algorithm value
        private bool createRsaEncryptSubkey; // create RSA subkey for encryption value
        /// <summary>
        /// When false, ChangePassphraseCore rejects a null or empty passphrase with
        /// EmptyPassphraseCode. The value is also passed as the last argument to keyring.CreateKey.
        /// </summary>
        private bool allowEmptyPassword;    // allow empty password value
        private bool changeSubkeyPassphrase; // change subkey passphrase value
        /// <summary>
        /// Passed, together with revocationReason and keySelectionMethod, to SignUserId on the key
        /// being revoked in RevokeKeyCore.
        /// </summary>
        private int revocationCode;         // revocation code value
        /// <summary>
        /// Passed unchanged to CertifyKey, SignUserId and AddRevoker. The constructor sets it to 2;
        /// InitializeDefaults and ResetCore leave it alone.
        /// </summary>
        private int keySelectionMethod;     // key selection method
        /// <summary>
        /// With 1, the default keyring file names are pubring.gpg and secring.gpg; with any other
        /// value they are pubring.kbx and private-keys-v1.d. OpenKeyringCore passes keyringFormat
        /// == 2 as SaveKeyring's last argument.
        /// </summary>
        private int keyringFormat;          // keyring format

        /// <summary>
        /// Written by SelectKeyring, cleared by ImportKeyDataCore and ResetCore, and returned as
        /// text by GetOutput.
        /// </summary>
        private TextBuffer keyringPath = new TextBuffer(); // current keyring file full path name
        private KeyringManager keyring = new KeyringManager();  // current keyring

        /// <summary>
        /// Shared by ListKeysCore, ListSignaturesCore and ListSubkeysCore. Each of them clears it,
        /// the report callbacks append rows to it through AppendOutputLine, and its text is then
        /// returned.
        /// </summary>
        private TextBuffer output = new TextBuffer();  // result of list key operation
        /// <summary>
        /// Cleared at the start of every RevokeKeyCore run. On success it receives the armored
        /// revocation certificate, which is also the value returned.
        /// </summary>
        private TextBuffer revocationOutput = new TextBuffer();  // result of revoke key operation

        /// <summary>
        /// Key-generation defaults set by InitializeDefaults and changed by name through
        /// ApplyConfiguration. The algorithm names are parsed only when CreateKeyCore,
        /// AddSubkeyCore or ResolveSignatureHash use them.
        /// </summary>
        private TextBuffer signatureHashAlgorithm = new TextBuffer();    // default preferred hash algorithm
        private TextBuffer encryptionAlgorithm = new TextBuffer();      // default cipher algorithm
        private TextBuffer publicKeyAlgorithm = new TextBuffer();    // default public key algorithm
        private TextBuffer subkeyAlgorithm = new TextBuffer();    // default subkey algorithm
        private TextBuffer curve = new TextBuffer();      // default key curve
        private TextBuffer subkeyCurve = new TextBuffer();    // default subkey curve
        /// <summary>
        /// Holds a custom name only. SetPublicKeyringFile and SetSecretKeyringFile leave a buffer
        /// empty when the name equals the current format's default, and the getters then return
        /// that default.
        /// </summary>
        private TextBuffer publicKeyringFile = new TextBuffer();      // public keyring file name
        private TextBuffer secretKeyringFile = new TextBuffer();    // private keyring file name

        private TextBuffer revocationReason = new TextBuffer();    // revocation reason string

        /// <summary>
        /// Set with an "as" cast. An object that does not implement IMessageClient leaves it null,
        /// and every Notify method and OnError then does nothing.
        /// </summary>
        private IMessageClient client = null;

        /// constructor
        public KeyEditor(object client, object settings) : base(settings)
        {
            this.client = client as IMessageClient;
            // Sets the algorithm, length, usage and flag defaults before the keyring listener and
            // the first current key are wired up.
            InitializeDefaults();
            this.keyring.SetListener(this);

            // The initial current key is wired to this editor through SetMonitor and SetCallbacks,
            // the same wiring SetCurrentKey applies to every later key.
            currentKey = new PgpKey();
            currentKey.SetMonitor(this);
            currentKey.SetCallbacks(this);
            // These two settings are assigned only here. ResetCore does not touch them, so they
            // keep any value set through ApplyConfiguration.
            keySelectionMethod = 2;
            keyringFormat = 1;
        }

        // current key properties
        public PgpKey GetCurrentKey()
        {
            return currentKey;
        }

        // set current key with a new PgpKey object
        public void SetCurrentKey(PgpKey key)
        {
            // A null argument gives an empty PgpKey, which keeps currentKey non-null. Every key,
            // whether new or passed in, is wired back to this editor so that its monitor and
            // callback calls reach the overrides in this class.
            currentKey = key != null ? key : new PgpKey();
            currentKey.SetMonitor(this);
            currentKey.SetCallbacks(this);
        }

        public string GetOutput()
        {
            // Returns the text of the keyring path stored by the last SelectKeyring call, or what
            // is left after ImportKeyDataCore or ResetCore cleared it.
            return keyringPath.y();
        }

        /// <summary>
        /// set current keyring file path name
        /// </summary>
        /// <param name="path">a string represents the new current keyring file path name</param>
        public void SelectKeyring(string path)
        {
            // The previous keys are cleared before anything is loaded, so keys from an earlier
            // keyring do not stay alongside the new ones.
            this.keyring.ClearKeys();
            // Loading happens when path is non-empty, or when either keyring file buffer has a
            // non-zero j(). For example, an empty path with a custom public keyring file name
            // still loads. With none of these, the current key becomes an empty PgpKey.
            bool load = !PgpHelpers.IsNullOrEmpty(path) || this.publicKeyringFile.j() != 0 || secretKeyringFile.j() != 0;
            if (!load)
            {
                SetCurrentKey(null);
            }
            else
            {
                this.keyring.LoadKeyring(path, this.publicKeyringFile.y(), secretKeyringFile.y());
                // The key that FindKey returns for "*" becomes current. If it returns null,
                // SetCurrentKey puts an empty key in its place.
                SetCurrentKey(this.keyring.FindKey("*"));
            }
            // The path is recorded even when nothing was loaded, so GetOutput reflects the
            // argument of the last call.
            keyringPath.dRo(path);
        }

        /// <summary>
        /// set current keyring file with buffers
        /// </summary>
        /// <param name="publicData">byte buffer of the public keyring</param>
        /// <param name="publicLength">length of the public keyring buffer</param>
        /// <param name="secretData">byte buffer of the secret keyring</param>
        /// <param name="secretLength">length of the secret keyring buffer</param>
        public void ImportKeyDataCore(byte[] publicData, int publicLength, byte[] secretData, int secretLength)
        {
            this.keyring.ClearKeys();
            // Unlike SelectKeyring, loading from buffers clears the stored keyring path instead of
            // setting it.
            keyringPath.D();
            // Both lengths zero means there is nothing to load. ImportKeyData maps a null array to
            // length 0, so passing two nulls only empties the keyring and resets the current key.
            if (publicLength == 0 && secretLength == 0)
            {
                SetCurrentKey(null);
            }
            else
            {
                this.keyring.LoadFromKeyData(publicData, publicLength, secretData, secretLength);
                SetCurrentKey(this.keyring.FindKey("*"));
            }
        }

        public int GetKeySelectionMethod()
        {
            return keySelectionMethod;
        }

        /// <summary>
        /// set current key's selection method
        /// </summary>
        /// <param name="method">method of the new current key's selection method</param>
        public void SetKeySelectionMethod(int method)
        {
            // No range check is made; the value goes as given to CertifyKey, SignUserId and
            // AddRevoker.
            keySelectionMethod = method;
        }

        public int GetCurrentKeyUsageFlags()
        {
            // Also returned as text by the CurrentKeyPrimaryKeyUsageFlags getter in
            // ApplyConfiguration.
            return currentKey.GetKeyUsageFlags();
        }

        /// <summary>
        /// ListKeys method implementation
        /// </summary>
        /// <returns>A string of key information</returns>
        public string ListKeys()
        {
            // The text holds one tab-separated row per key in the keyring, built while
            // ListKeysCore runs.
            return RunCommand(Command.ListKeys, null);
        }

        /// <summary>
        /// opens a keyring by its descriptor
        /// </summary>
        /// <param name="descriptor">keyring descriptor</param>
        public void OpenKeyring(string descriptor)
        {
            // OpenKeyringCore hands the descriptor, together with the resolved keyring file names,
            // to keyring.SaveKeyring.
            RunCommand(Command.OpenKeyring, new object[] { descriptor });
        }

        /// <summary>
        /// imports keys from the given source and selects the key with the given id
        /// </summary>
        /// <param name="source">key source</param>
        /// <param name="keyId">key id</param>
        public void SelectKey(string source, string keyId)
        {
            // Imports from source using the configured keyring file names and the ImportAllKeys
            // setting, then makes the key found for keyId the current key.
            RunCommand(Command.SelectKey, new object[] { source, keyId });
        }

        /// <summary>
        /// imports keys from a buffer and selects the key with the given id
        /// </summary>
        /// <param name="data">buffer of the key data</param>
        /// <param name="keyId">key id</param>
        public void ImportKeyBlock(byte[] data, string keyId)
        {
            // data.Length is read before RunCommand, so a null array throws NullReferenceException
            // here, outside the error reporting in RunCommand.
            int length = data.Length;
            RunCommand(Command.ImportKeyBlock, new object[] { data, length, keyId });
        }

        /// <summary>
        /// removes a key from the keyring
        /// </summary>
        /// <param name="keyId">key id</param>
        public void RemoveKey(string keyId)
        {
            RunCommand(Command.RemoveKey, new object[] { keyId });
        }

        /// <summary>
        /// creates a new key
        /// </summary>
        /// <param name="userId">User Id</param>
        /// <param name="passphrase">passphrase</param>
        public void CreateKey(string userId, string passphrase)
        {
            // Key lengths, usages, algorithms, curves and validity come from the settings held by
            // ApplyConfiguration. The created key replaces the current key.
            RunCommand(Command.CreateKey, new object[] { userId, passphrase });
        }

        /// <summary>
        /// AddSubkey method implementation
        /// </summary>
        public void AddSubkey()
        {
            // Requires a current key with a secret part. The subkey algorithm, curve, length,
            // usage and validity come from configuration.
            RunCommand(Command.AddSubkey, null);
        }

        /// <summary>
        /// sets the current keyring file path name
        /// </summary>
        /// <param name="path">keyring file path name</param>
        public void SetKeyringFile(string path)
        {
            // Going through RunCommand means an EdiException from SelectKeyring is logged and sent
            // to the client before it is rethrown.
            RunCommand(Command.SetKeyringFile, new object[] { path });
        }

        /// <summary>
        /// set current keyring with buffers
        /// </summary>
        /// <param name="publicData">buffer of the public keyring</param>
        /// <param name="secretData">buffer of the secret keyring</param>
        public void ImportKeyData(byte[] publicData, byte[] secretData)
        {
            // Null arrays count as length 0, so either keyring may be omitted.
            int secretLength = secretData == null ? 0 : secretData.Length;
            int publicLength = publicData == null ? 0 : publicData.Length;
            RunCommand(Command.SetKeyringData, new object[] { publicData, publicLength, secretData, secretLength });
        }

        /// <summary>
        /// adds a user id to the current key
        /// </summary>
        /// <param name="userId">user id</param>
        public void AddUserId(string userId)
        {
            RunCommand(Command.AddUserId, new object[] { userId });
        }

        /// <summary>
        /// exports the current secret key to a file
        /// </summary>
        /// <param name="path">target file path</param>
        /// <param name="armor">whether ASCII armor is applied</param>
        public void ExportSecretKey(string path, bool armor)
        {
            // The current key must have a secret part. The export is written to path, armored when
            // armor is true.
            RunCommand(Command.ExportSecretKey, new object[] { path, armor });
        }

        /// <summary>
        /// signs a user id of the current key by another key
        /// </summary>
        /// <param name="userId">user id to sign</param>
        /// <param name="issuerKeyId">id of the issuer key</param>
        public void SignUserId(string userId, string issuerKeyId)
        {
            // issuerKeyId must name a key in the loaded keyring that has a secret part. userId
            // must belong to the current key unless the dTW test against "*" holds in
            // SignUserIdCore.
            RunCommand(Command.SignUserId, new object[] { userId, issuerKeyId });
        }

        /// <summary>
        /// sets the expiration of the current key
        /// </summary>
        /// <param name="days">validity in days</param>
        public void SetKeyFlags(int days)
        {
            // Runs SetExpiration: the day count is converted with PgpHelpers.DaysToSeconds and set
            // as the current key's expiration time.
            RunCommand(Command.SetExpiration, new object[] { days });
        }

        /// <summary>
        /// changes the passphrase of the current key
        /// </summary>
        /// <param name="passphrase">the new passphrase</param>
        public void ChangePassphrase(string passphrase)
        {
            // Whether the ChangeSubkeyPassphrase setting applies is decided in
            // ChangePassphraseCore, which passes it on to the key.
            RunCommand(Command.ChangePassphrase, new object[] { passphrase });
        }

        /// <summary>
        /// exports the current public key to a file
        /// </summary>
        /// <param name="path">target file path</param>
        /// <param name="armor">whether ASCII armor is applied</param>
        public void ExportPublicKey(string path, bool armor)
        {
            RunCommand(Command.ExportPublicKey, new object[] { path, armor });
        }

        /// <summary>
        /// lists the signatures of the current key
        /// </summary>
        /// <returns>signature information</returns>
        public string ListSignatures()
        {
            // The returned text contains only the rows appended while ListSignaturesCore runs,
            // because that method clears output first.
            return RunCommand(Command.ListSignatures, null);
        }

        /// <summary>
        /// lists the subkeys of the current key
        /// </summary>
        /// <returns>subkey information</returns>
        public string ListSubkeys()
        {
            // Like ListSignatures, this returns only the rows appended during this call.
            return RunCommand(Command.ListSubkeys, null);
        }

        /// <summary>
        /// VerifyPassphrase method implementation
        /// </summary>
        /// <param name="passphrase">passphrase to check</param>
        /// <returns>whether the passphrase unlocks the current key</returns>
        public bool CheckPassphrase(string passphrase)
        {
            string result = RunCommand(Command.VerifyPassphrase, new object[] { passphrase });
            // CheckPassphraseCore returns "TRUE" when TryUnlockSecretKey succeeds and an empty
            // string otherwise, so a non-empty result means the passphrase unlocked the key.
            return result.Length > 0;
        }

        /// <summary>
        /// RevokeKey method implementation
        /// </summary>
        /// <param name="keyId">key to revoke</param>
        /// <returns>generated revocation certificate</returns>
        public string RevokeKey(string keyId)
        {
            // An empty keyId, or one that passes the dTW test against "*", targets the id the
            // current key exports through ExportCertificate.
            return RunCommand(Command.RevokeKey, new object[] { keyId });
        }

        /// <summary>
        /// AddRevoker method implementation
        /// </summary>
        /// <param name="revokerId">revoker key</param>
        public void AddRevoker(string revokerId)
        {
            // The revoker must be found in the keyring and must not match one of the current key's
            // own user ids.
            RunCommand(Command.AddRevoker, new object[] { revokerId });
        }

        /// <summary>
        /// reset method implementation
        /// </summary>
        public void Reset()
        {
            // Clears the current key, the keyring, the stored path and both output buffers. All
            // configuration values are kept.
            RunCommand(Command.Reset, null);
        }

        // get or set key generate parameters
        protected internal override string ApplyConfiguration(ConfigItem item)
        {
            // Each branch matches item by name through item.dCh. When item.dlz() holds, the branch
            // returns the current value as text; otherwise it stores the new value and execution
            // reaches the empty-string return at the end. Names that match no branch go to
            // base.ApplyConfiguration.
            TextBuffer buffer;
            byte[] data;
            if (item.dCh("PublicKeyLength"))
            {
                if (item.dlz())
                {
                    return publicKeyLength + "";
                }
                // Integer settings take item.dSg() with no range check here, so the value reaches
                // keyring.CreateKey or AddSubkey as given.
                publicKeyLength = item.dSg();
            }
            else if (item.dCh("DSAPublicSubKeyLength"))
            {
                if (item.dlz())
                {
                    return subkeyLength + "";
                }
                subkeyLength = item.dSg();
            }
            else if (item.dCh("KeyUsage"))
            {
                if (item.dlz())
                {
                    return keyUsage + "";
                }
                keyUsage = item.dSg();
            }
            else if (item.dCh("SubkeyUsage"))
            {
                if (item.dlz())
                {
                    return subkeyUsage + "";
                }
                subkeyUsage = item.dSg();
            }
            else if (item.dlz() && item.dCh("CurrentKeyPrimaryKeyUsageFlags"))
            {
                return GetCurrentKeyUsageFlags() + "";
            }
            else if (item.dCh("PublicKeySignatureHashAlgorithm"))
            {
                if (item.dlz())
                {
                    return signatureHashAlgorithm.y();
                }
                // String settings copy item.dSd() into their buffer without checking it. The name
                // is parsed only when a key is created or a signature hash is resolved.
                signatureHashAlgorithm.dRo(item.dSd());
            }
            else if (item.dCh("KeyEncryptionAlgorithm"))
            {
                if (item.dlz())
                {
                    return encryptionAlgorithm.y();
                }
                encryptionAlgorithm.dRo(item.dSd());
            }
            else if (item.dCh("PublicKeyAlgorithm"))
            {
                if (item.dlz())
                {
                    return publicKeyAlgorithm.y();
                }
                publicKeyAlgorithm.dRo(item.dSd());
            }
            else if (item.dCh("SubKeyAlgorithm"))
            {
                if (item.dlz())
                {
                    return subkeyAlgorithm.y();
                }
                subkeyAlgorithm.dRo(item.dSd());
            }
            else if (item.dCh("Curve"))
            {
                if (item.dlz())
                {
                    return curve.y();
                }
                curve.dRo(item.dSd());
            }
            else if (item.dCh("SubkeyCurve"))
            {
                if (item.dlz())
                {
                    return subkeyCurve.y();
                }
                subkeyCurve.dRo(item.dSd());
            }
            else if (item.dCh("KeyValidityTime"))
            {
                if (item.dlz())
                {
                    return keyValidityDays + "";
                }
                keyValidityDays = item.dSg();
            }
            else if (item.dCh("RawKeyData") && item.dlz())
            {
                // A fresh buffer per request, so the dump holds only the keyring and current-key
                // text written by DumpRawKeyData.
                buffer = new TextBuffer();
                DumpRawKeyData(buffer);
                return buffer.y();
            }
            else if (item.dCh("ImportAllKeys"))
            {
                if (item.dlz())
                {
                    // Boolean values are turned into text with bool.ToString, so the getter
                    // returns "True" or "False". Setters take item.dSi().
                    return importAllKeys + "";
                }
                importAllKeys = item.dSi();
            }
            else if (item.dCh("PublicKeyringFile"))
            {
                if (item.dlz())
                {
                    // When no custom name is stored, the getter returns the default file name for
                    // the current keyringFormat.
                    return this.GetPublicKeyringFile();
                }
                // SetPublicKeyringFile compares the name with the default for keyringFormat at the
                // time of the call, so the order of setting KeyringFormat and the file names
                // affects what is stored.
                SetPublicKeyringFile(item.dSd());
            }
            else if (item.dCh("SecretKeyringFile"))
            {
                if (item.dlz())
                {
                    return this.GetSecretKeyringFile();
                }
                SetSecretKeyringFile(item.dSd());
            }
            else if (item.dCh("VersionHeader"))
            {
                if (item.dlz())
                {
                    // PgpHelpers is called through its type name, so this setting is shared by
                    // every KeyEditor rather than held per instance.
                    return PgpHelpers.GetProviderInfo();
                }
                PgpHelpers.SetProviderInfo(item.dSd());
            }
            else if (item.dCh("KeyIdLength"))
            {
                if (item.dlz())
                {
                    return PgpHelpers.maxBufferBlocks + "";
                }
                // Any value other than 8 is stored as 4; for example, 16 gives 4. The field is
                // static on PgpHelpers, so the change affects every user of it.
                PgpHelpers.maxBufferBlocks = item.dSg() == 8 ? 8 : 4;
            }
            else if (item.dCh("KeyPreferredSymmetricAlgorithms") && item.dlz())
            {
                buffer = new TextBuffer();
                this.GetCurrentKey().ExportSignatures(buffer);
                // The three KeyPreferred entries each export data from the current key into a
                // fresh buffer and format its P() bytes with PgpHelpers.FormatAlgorithmList. They
                // use the first argument 11, 21 or 22 respectively.
                return PgpHelpers.FormatAlgorithmList(11, buffer.P());
            }
            else if (item.dCh("KeyPreferredHashAlgorithms") && item.dlz())
            {
                buffer = new TextBuffer();
                this.GetCurrentKey().ExportUserAttributes(buffer);
                return PgpHelpers.FormatAlgorithmList(21, buffer.P());
            }
            else if (item.dCh("KeyPreferredCompressionAlgorithms") && item.dlz())
            {
                buffer = new TextBuffer();
                this.GetCurrentKey().ExportSubkeyPackets(buffer);
                return PgpHelpers.FormatAlgorithmList(22, buffer.P());
            }
            else if (item.dCh("LogLevel"))
            {
                if (item.dlz())
                {
                    return logLevel + "";
                }
                logLevel = item.dSg();
            }
            else if (item.dCh("PreferredSymmetricAlgorithms"))
            {
                if (item.dlz())
                {
                    // These three entries follow one pattern, each with its own PgpHelpers buffer.
                    // A set converts item.dSd() through ByteConverter.sQ and aW(8, ...) and passes
                    // the resulting array and its length to a PgpHelpers Append method. A get
                    // reads the buffer through ByteConverter.ak(8, ...) and sI.
                    return ByteConverter.sI(ByteConverter.ak(8, PgpHelpers.GetSessionKeyBuffer()));
                }
                data = ByteConverter.aW(8, ByteConverter.sQ(item.dSd()));
                PgpHelpers.AppendSessionKey(data, data.Length);
            }
            else if (item.dCh("PreferredHashAlgorithms"))
            {
                if (item.dlz())
                {
                    return ByteConverter.sI(ByteConverter.ak(8, PgpHelpers.GetSaltBuffer()));
                }
                data = ByteConverter.aW(8, ByteConverter.sQ(item.dSd()));
                PgpHelpers.AppendSalt(data, data.Length);
            }
            else if (item.dCh("PreferredCompressionAlgorithms"))
            {
                if (item.dlz())
                {
                    return ByteConverter.sI(ByteConverter.ak(8, PgpHelpers.GetCounterBuffer()));
                }
                data = ByteConverter.aW(8, ByteConverter.sQ(item.dSd()));
                PgpHelpers.AppendCounter(data, data.Length);
            }
            else if (item.dCh("AutoSelectDSASignatureHashAlgorithm") || item.dCh("EnsureValidDSASignatureHashAlgorithm"))
            {
                if (item.dlz())
                {
                    return autoSelectHash + "";
                }
                autoSelectHash = item.dSi();
            }
            else if (item.dCh("CreateRsaSubkeyForEncrypt"))
            {
                if (item.dlz())
                {
                    return createRsaEncryptSubkey + "";
                }
                createRsaEncryptSubkey = item.dSi();
            }
            else if (item.dCh("AllowEmptyPassword"))
            {
                if (item.dlz())
                {
                    return allowEmptyPassword + "";
                }
                allowEmptyPassword = item.dSi();
            }
            else if (item.dCh("ChangeSubkeyPassphrase"))
            {
                if (item.dlz())
                {
                    return changeSubkeyPassphrase + "";
                }
                changeSubkeyPassphrase = item.dSi();
            }
            else if (item.dCh("Revoker") && item.dlz())
            {
                // Read-only: the getter returns the current key's ExportPublicSubkeyBlock text,
                // and a set falls through to the base class.
                return this.GetCurrentKey().ExportPublicSubkeyBlock();
            }
            else if (item.dCh("RevocationCode"))
            {
                if (item.dlz())
                {
                    return this.GetCurrentKey().GetPublicKeyAlgorithm() + "";
                }
                revocationCode = item.dSg();
            }
            else if (item.dCh("RevocationReason"))
            {
                if (item.dlz())
                {
                    return this.GetCurrentKey().ExportSubkeyFingerprints();
                }
                // The stored text is passed to SignUserId as the revocation reason during
                // RevokeKeyCore.
                revocationReason.dRo(item.dSd());
            }
            else if (item.dCh("UseFipsCompliantAlgorithms"))
            {
                if (item.dlz())
                {
                    return PgpHelpers.IsFipsMode() + "";
                }
                PgpHelpers.SetFipsMode(item.dSi());
                // After the FIPS mode flag in PgpHelpers is updated, a cipher setting that passes
                // the dTi test against "CAST5" is switched to AES128. Unlike ApplyFipsDefaults,
                // the key length is left unchanged.
                if (PgpHelpers.IsFipsMode() && encryptionAlgorithm.dTi("CAST5"))
                {
                    encryptionAlgorithm.dRo("AES128");
                }
            }
            else if (item.dCh("UseFIPSCompliantAPI"))
            {
                if (item.dlz())
                {
                    // Reading this setting is handled entirely by the base class.
                    return base.ApplyConfiguration(item);
                }
                // The base class is called only when the new value differs from
                // AuthenticatorBase.eeh. If eeh is true afterwards, ApplyFipsDefaults raises the
                // CAST5 cipher and the 1024-bit length defaults.
                if (AuthenticatorBase.eeh != item.dSi())
                {
                    base.ApplyConfiguration(item);
                    if (AuthenticatorBase.eeh)
                    {
                        this.ApplyFipsDefaults();
                    }
                }
            }
            else if (item.dCh("ContinueOnInvalidKey"))
            {
                if (item.dlz())
                {
                    return this.keyring.GetTrustAll() + "";
                }
                // This setting lives on the keyring as its TrustAll flag, not on this editor.
                this.keyring.SetTrustAll(item.dSi());
            }
            else if (item.dCh("KeySelectionMethod"))
            {
                if (item.dlz())
                {
                    return this.GetKeySelectionMethod() + "";
                }
                SetKeySelectionMethod(item.dSg());
            }
            else if (item.dCh("KeyringFormat"))
            {
                if (item.dlz())
                {
                    return keyringFormat + "";
                }
                // Changing the format changes the default names that GetPublicKeyringFile and
                // GetSecretKeyringFile fall back to. Custom names already stored are not checked
                // again.
                keyringFormat = item.dSg();
            }
            else
            {
                return base.ApplyConfiguration(item);
            }
            // Reached after every set branch. Every get branch returns before getting here.
            return "";
        }

        /// <summary>
        /// runs a command
        /// </summary>
        /// <param name="command">command to run</param>
        /// <param name="args">method parameters</param>
        /// <returns>return value</returns>
        private string RunCommand(Command command, object[] args)
        {
            // Commands that produce no text, and the default case, return this empty string.
            string result = "";

            try
            {
                // Each case unboxes args with direct casts, so the array built by the public
                // wrapper must match these positions and types exactly. A wrong type throws
                // InvalidCastException, which the catch below does not handle.
                switch (command)
                {
                    case Command.ListKeys:
                        result = ListKeysCore();
                        break;
                    case Command.OpenKeyring:
                        OpenKeyringCore((string) args[0]);
                        break;
                    case Command.SetKeyringFile:
                        SelectKeyring((string) args[0]);
                        break;
                    case Command.SetKeyringData:
                        ImportKeyDataCore((byte[])args[0], (int)args[1],
                            (byte[])args[2], (int)args[3]);
                        break;
                    case Command.SelectKey:
                        this.SelectKeyCore((string) args[0], (string) args[1]);
                        break;
                    case Command.ImportKeyBlock:
                        ImportKeyBlockCore((byte[]) args[0], (int) args[1],
                            (string) args[2]);
                        break;
                    case Command.RemoveKey:
                        RemoveKeyCore((string) args[0]);
                        break;
                    case Command.CreateKey:
                        CreateKeyCore((string) args[0], (string) args[1]);
                        break;
                    case Command.AddSubkey:
                        this.AddSubkeyCore();
                        break;
                    case Command.AddUserId:
                        AddUserIdCore((string) args[0]);
                        break;
                    case Command.ExportSecretKey:
                        ExportSecretKeyCore((string) args[0], (bool) args[1]);
                        break;
                    case Command.SignUserId:
                        SignUserIdCore((string) args[0], (string) args[1]);
                        break;
                    case Command.SetExpiration:
                        SetExpirationCore((int) args[0]);
                        break;
                    case Command.ChangePassphrase:
                        ChangePassphraseCore((string) args[0]);
                        break;
                    case Command.ExportPublicKey:
                        ExportPublicKeyCore((string) args[0], (bool) args[1]);
                        break;
                    case Command.ListSignatures:
                        result = ListSignaturesCore();
                        break;
                    case Command.ListSubkeys:
                        result = ListSubkeysCore();
                        break;
                    case Command.Reset:
                        this.ResetCore();
                        break;
                    case Command.VerifyPassphrase:
                        result = CheckPassphraseCore((string) args[0]);
                        break;
                    case Command.RevokeKey:
                        result = RevokeKeyCore((string) args[0]);
                        break;
                    case Command.AddRevoker:
                        AddRevokerCore((string) args[0]);
                        break;
                    default:
                        break;
                }
            }
            catch (EdiException error)
            {
                // Only EdiException is logged and sent to the client. The bare throw rethrows it
                // with its original stack trace, so the caller still sees the failure.
                ReportError(error.G(), error.r());
                throw;
            }
            return result;
        }

        /// <summary>
        /// commands run by RunCommand
        /// </summary>
        private enum Command
        {
            ListKeys = 0,
            OpenKeyring = 1,
            SelectKey = 2,
            RemoveKey = 3,
            CreateKey = 4,
            AddUserId = 5,
            ExportSecretKey = 6,
            SignUserId = 7,
            SetExpiration = 8,
            ChangePassphrase = 9,
            ExportPublicKey = 10,
            ListSignatures = 11,
            ListSubkeys = 12,
            Reset = 13,
            SetKeyringFile = 14,
            VerifyPassphrase = 15,
            ImportKeyBlock = 16,
            RevokeKey = 17,
            AddRevoker = 18,
            AddSubkey = 19,
            SetKeyringData = 20
        }

        /// <summary>
        /// list keys
        /// </summary>
        /// <returns>key information</returns>
        private string ListKeysCore()
        {
            // Clearing first means the returned text holds only the rows appended during this
            // listing.
            output.D();
            LogProgress("Listing keys from current keyring");

            // These three buffers are reused for every key and cleared at the top of each pass.
            TextBuffer userId = new TextBuffer();
            TextBuffer keyId = new TextBuffer();
            TextBuffer fingerprint = new TextBuffer();
            ObjectList keys = this.keyring.GetKeys();
            int index = 0;

            while (index < keys.Count)
            {
                PgpKey key = (PgpKey) keys[index];

                userId.D();
                keyId.D();
                fingerprint.D();
                // Matched by position to ReportKey's parameters: ExportSubkeyBlock fills the user
                // id column, ExportCertificate fills the key id column, and ExportKeyPackets fills
                // the fingerprint column.
                key.ExportSubkeyBlock(userId);
                key.ExportCertificate(keyId);
                key.ExportKeyPackets(fingerprint);
                bool hasSecretKey = key.HasSecretKey();
                // ReportKey logs the key, notifies the client with a trimmed key id and appends
                // one row to output. The last three arguments come from GetKeyName, GetKeyStrength
                // and GetKeyFingerprint.
                ReportKey(userId.y(), keyId.y(), fingerprint.y(), hasSecretKey, key.GetKeyName(), key.GetKeyStrength(), key.GetKeyFingerprint());
                // OnKeyUpdated writes the key's description only at logLevel 2 or higher.
                OnKeyUpdated(key, true, true);
                index++;
            }
            LogProgress("Finished key listing");
            return output.y();
        }

        /// <summary>
        /// set current keyring file using keyring descriptor
        /// </summary>
        /// <param name="descriptor">keyring descriptor</param>
        private void OpenKeyringCore(string descriptor)
        {
            // Keyring file names not set resolve to the defaults for keyringFormat. The final
            // argument is true only for format 2.
            this.keyring.SaveKeyring(descriptor, this.GetPublicKeyringFile(), this.GetSecretKeyringFile(), keyringFormat == 2);
        }

        /// <summary>
        /// imports keys from a source and selects a key
        /// </summary>
        /// <param name="source">key source</param>
        /// <param name="keyId">key id</param>
        private void SelectKeyCore(string source, string keyId)
        {
            TextBuffer keyIdBuffer = new TextBuffer();
            // ImportKey takes the key id as a buffer. The FindKey call afterwards reads that same
            // buffer rather than the original keyId string.
            keyIdBuffer.dRo(keyId);

            this.keyring.ImportKey(source, this.publicKeyringFile.y(), secretKeyringFile.y(), keyIdBuffer, importAllKeys);

            // Whatever FindKey returns becomes current. A null result gives an empty key through
            // SetCurrentKey.
            SetCurrentKey(this.keyring.FindKey(keyIdBuffer.y()));

            if (currentKey != null)
            {
                OnKeyAdded("Current key:");
                OnKeyUpdated(currentKey, true, true);
            }
        }

        /// <summary>
        /// imports keys from a buffer and selects a key
        /// </summary>
        /// <param name="data">buffer of the key data</param>
        /// <param name="length">length of the buffer</param>
        /// <param name="keyId">key id</param>
        private void ImportKeyBlockCore(byte[] data, int length, string keyId)
        {
            TextBuffer keyIdBuffer = new TextBuffer();
            keyIdBuffer.dRo(keyId);
            // Same pattern as SelectKeyCore, but the keys come from the first length bytes of data
            // instead of from a source and the keyring file names.
            this.keyring.ImportKeyFromData(data, length, keyIdBuffer, importAllKeys);

            SetCurrentKey(this.keyring.FindKey(keyIdBuffer.y()));

            if (currentKey != null)
            {
                OnKeyAdded("Current key:");
                OnKeyUpdated(currentKey, true, true);
            }
        }

        private void RemoveKeyCore(string keyId)
        {
            bool isCurrentKey = false;
            if (currentKey != null)
            {
                // The current key counts as affected when keyId matches one of its user ids or is
                // accepted by CanGenerateRevocation. This is decided before DeleteKey runs, while
                // the key is still in the keyring.
                isCurrentKey = currentKey.HasUserId(keyId) || currentKey.CanGenerateRevocation(keyId);
            }
            this.keyring.DeleteKey(keyId);

            if (isCurrentKey)
            {
                // Only when the removed key was current is it replaced, using whatever FindKey
                // returns for "*". Otherwise the current key stays as it was.
                SetCurrentKey(this.keyring.FindKey("*"));
            }
        }

        private void CreateKeyCore(string userId, string passphrase)
        {
            TextBuffer hashAlgorithm = new TextBuffer();
            LogProgress("Starting to create key");

            // The working hash name starts as a copy of the configured signatureHashAlgorithm. The
            // configured setting itself is never changed by this method.
            hashAlgorithm.dTN(signatureHashAlgorithm);

            // FIPS defaults are applied before the hash size is chosen. For example, a 1024-bit
            // RSA request raised to 2048 also lands on the 256-bit hash threshold below.
            if (AuthenticatorBase.eeh)
            {
                this.ApplyFipsDefaults();
            }

            if (autoSelectHash)
            {
                // The bit size given to SelectHashAlgorithm is the curve's bit length for ECDSA
                // and EdDSA, 256 when publicKeyLength is 2048 or more, and 160 otherwise. For
                // example, RSA at 3072 gives 256 and RSA at 1024 gives 160.
                int hashBits = 160;
                byte algorithm = PgpHelpers.ParsePublicKeyAlgorithm(publicKeyAlgorithm.y());
                if (algorithm == EcdsaAlgorithm || algorithm == EdDsaAlgorithm)
                {
                    int curveId = PgpHelpers.ResolveCurveIdForAlgorithm(algorithm, curve.y());
                    hashBits = PgpHelpers.GetCurveBitLength(curveId);
                }
                else if (publicKeyLength >= 2048)
                {
                    hashBits = 256;
                }
                hashAlgorithm.dRo(PgpHelpers.GetHashName(PgpHelpers.SelectHashAlgorithm(publicKeyAlgorithm.y(), hashBits, PgpHelpers.ParseHashAlgorithm(hashAlgorithm.y()))));

                // The log line is written only when the chosen name fails the dTi test against the
                // configured name.
                if (!hashAlgorithm.dTi(signatureHashAlgorithm.y()))
                {
                    TextBuffer message = new TextBuffer();
                    message.dRo("Auto change signature hash algorithm to \"");
                    message.dRu(hashAlgorithm.y());
                    message.dRu("\"");
                    LogProgress(message.y());
                }
            }

            // A subkeyLength of 0 reuses publicKeyLength; with the defaults of 1024 and 0, the
            // subkey is 1024 bits as well. Validity days are converted to seconds before the call.
            PgpKey key = this.keyring.CreateKey(userId, passphrase, publicKeyLength, subkeyLength > 0 ? subkeyLength : publicKeyLength, this.keyUsage, hashAlgorithm.y(), encryptionAlgorithm.y(), publicKeyAlgorithm.y(), curve.y(), subkeyAlgorithm.y(), subkeyCurve.y(), this.subkeyUsage,
                PgpHelpers.DaysToSeconds(keyValidityDays), createRsaEncryptSubkey, this.allowEmptyPassword);
            // The newly created key becomes the current key and is wired to this editor.
            SetCurrentKey(key);
        }

        private void AddSubkeyCore()
        {
            TextBuffer message = new TextBuffer();
            message.dRo("Adding subkey to current key.");
            // This message buffer is passed to ResolveSignatureHash below, which reuses it for its
            // own log and error text.
            LogProgress(message.y());

            // Same FIPS adjustment as in CreateKeyCore, so the subkey length fallback sees the
            // raised public key length.
            if (AuthenticatorBase.eeh)
            {
                this.ApplyFipsDefaults();
            }

            if (currentKey == null)
            {
                throw new EdiException(KeyErrorCode, "The key is empty.");
            }

            if (!currentKey.HasSecretKey())
            {
                throw new EdiException(KeyErrorCode, "The secret key is not available in the current key.");
            }

            // The hash is resolved against the current key and checked before the subkey is added.
            // An unsupported hash throws UnsupportedHashCode and adds nothing.
            byte hash = ResolveSignatureHash(message);

            currentKey.AddSubkey(subkeyAlgorithm.y(), subkeyCurve.y(), subkeyLength > 0 ? subkeyLength : publicKeyLength, this.subkeyUsage, PgpHelpers.DaysToSeconds(keyValidityDays), hash);
        }

        private void AddUserIdCore(string userId)
        {
            TextBuffer message = new TextBuffer();
            message.dRo("Adding user id \"");
            message.dRu(userId);
            message.dRu("\" to current key");
            LogProgress(message.y());

            if (currentKey == null)
            {
                throw new EdiException(KeyErrorCode, "The key is empty.");
            }

            if (!currentKey.HasSecretKey())
            {
                throw new EdiException(KeyErrorCode, "The secret key is not available in the current key.");
            }

            // The hash is resolved before the user id is validated, so an unsupported hash is
            // reported ahead of an invalid user id.
            byte hash = ResolveSignatureHash(message);

            if (!PgpHelpers.IsValidUserId(userId))
            {
                throw new EdiException(InvalidUserIdCode, PgpHelpers.GetErrorText(InvalidUserIdCode));
            }

            // The user id and the resolved hash are passed to SetKeyPreferences. Only then is the
            // key's description logged at level 2.
            currentKey.SetKeyPreferences(userId, hash);

            OnKeyAdded("Current key:");
            OnKeyUpdated(currentKey, true, true);
            LogProgress("The user id is added to current key");
        }

        private void ExportSecretKeyCore(string path, bool armor)
        {
            TextBuffer message = new TextBuffer();
            message.dRo("Exporting current secret key to \"");
            message.dRu(path);
            message.dRu("\" ");
            message.dRu(armor ? "with" : "without");
            message.dRu(" ASCII armor");
            // The log line is written before the key checks, so it appears even when the export
            // then fails.
            LogProgress(message.y());

            if (currentKey == null)
            {
                throw new EdiException(KeyErrorCode, "The key is empty.");
            }

            if (!currentKey.HasSecretKey())
            {
                throw new EdiException(KeyErrorCode, "The secret key is not available in the current key.");
            }

            TextBuffer data = new TextBuffer();
            OnKeyAdded("Exporting current key");
            // ApplyUserIdToSecretKey runs on the current key before its secret key is exported
            // into data.
            currentKey.ApplyUserIdToSecretKey();
            PgpKeyRing.ExportKey(currentKey.GetSecretKey(), data);
            OnKeyUpdated(currentKey, true, true);

            if (armor)
            {
                TextBuffer armored = new TextBuffer();
                OnKeyAdded("Starting ASCII armor encoding");
                // Secret keys are armored with a final argument of 2; public keys and revocation
                // certificates use 1. The armored text then replaces the raw bytes in data through
                // dTN, so one WriteFile call serves both cases.
                ArmorDecoder.n(armored, data.P(), data.j(), 2);
                data.dTN(armored);
                OnKeyAdded("Finished ASCII armor encoding");
            }

            // Without armor, the raw exported bytes are written. Any IOException becomes an
            // EdiException in WriteFile.
            this.WriteFile(path, data);
            LogProgress("Finished exporting secret key");
        }

        private void SignUserIdCore(string userId, string issuerKeyId)
        {
            TextBuffer message = new TextBuffer();
            message.dRo("Signing user id \"");
            message.dRu(userId);
            message.dRu("\" of current key by key \"");
            message.dRu(issuerKeyId);
            message.dRu("\"");
            LogProgress(message.y());

            if (currentKey == null)
            {
                throw new EdiException(KeyErrorCode, "The key is empty.");
            }

            TextBuffer userIdBuffer = new TextBuffer();
            // The hash is resolved before the user id check, so an unsupported hash fails first.
            byte hash = ResolveSignatureHash(message);
            userIdBuffer.dRo(userId);
            // Unless the dTW test against "*" holds, userId must be one of the current key's user
            // ids.
            if (!userIdBuffer.dTW("*") && !currentKey.HasUserId(userId))
            {
                throw new EdiException(KeyErrorCode, "The UserId does not exist in the current key.");
            }

            // The issuer is looked up in the same keyring. Only a key with a secret part can sign.
            PgpKey issuer = this.keyring.FindKey(issuerKeyId);
            if (issuer == null || !issuer.HasSecretKey())
            {
                throw new EdiException(KeyErrorCode, "The secret key is not available in the issuer key.");
            }

            OnKeyAdded("Issuer key:");
            OnKeyUpdated(issuer, true, true);

            // The issuer is wired to this editor the same way as the current key, so its monitor
            // and callback calls during CertifyKey reach the overrides in this class.
            issuer.SetMonitor(this);
            issuer.SetCallbacks(this);

            // The current key keeps the certification. The issuer, the resolved hash and
            // keySelectionMethod go to CertifyKey.
            currentKey.CertifyKey(userId, issuer, hash, keySelectionMethod);

            OnKeyAdded("Current key:");
            OnKeyUpdated(currentKey, true, true);
            LogProgress("Finished signing user id");
        }

        private void SetExpirationCore(int days)
        {
            if (currentKey == null)
            {
                throw new EdiException(KeyErrorCode, "The key is empty.");
            }

            if (!currentKey.HasSecretKey())
            {
                throw new EdiException(KeyErrorCode, "The secret key is not available in the current key.");
            }

            // Unlike the other edit operations, this writes no progress line and resolves no
            // signature hash.
            currentKey.SetExpirationTime(PgpHelpers.DaysToSeconds(days));

            OnKeyAdded("Current key:");
            OnKeyUpdated(currentKey, true, true);
        }

        private void ChangePassphraseCore(string passphrase)
        {
            // The empty-passphrase check runs before the key checks, so it is reported even when
            // the current key has no secret part.
            if (!this.allowEmptyPassword && PgpHelpers.IsNullOrEmpty(passphrase))
            {
                throw new EdiException(EmptyPassphraseCode, PgpHelpers.GetErrorText(EmptyPassphraseCode));
            }

            if (currentKey == null)
            {
                throw new EdiException(KeyErrorCode, "The key is empty.");
            }

            if (!currentKey.HasSecretKey())
            {
                throw new EdiException(KeyErrorCode, "The secret key is not available in the current key.");
            }

            // The second argument is the ChangeSubkeyPassphrase setting, passed on as stored.
            currentKey.ChangePassphrase(passphrase, changeSubkeyPassphrase);
        }

        private void ExportPublicKeyCore(string path, bool armor)
        {
            TextBuffer message = new TextBuffer();
            message.dRo("Exporting current public key to \"");
            message.dRu(path);
            message.dRu("\" ");
            message.dRu(armor ? "with" : "without");
            message.dRu(" ASCII armor");
            LogProgress(message.y());

            // A key with either a public or a secret part passes this check. Secret export instead
            // requires the secret part.
            if (currentKey == null || !(currentKey.HasPublicKey() || currentKey.HasSecretKey()))
            {
                throw new EdiException(KeyErrorCode, "The key is empty.");
            }

            TextBuffer data = new TextBuffer();
            OnKeyAdded("Exporting current key");
            // The data from GetPublicKeyData is exported; the export does not take the
            // ApplyUserIdToSecretKey step used for secret keys.
            PgpKeyRing.ExportKey(currentKey.GetPublicKeyData(), data);
            OnKeyUpdated(currentKey, true, true);

            if (armor)
            {
                TextBuffer armored = new TextBuffer();
                OnKeyAdded("Starting ASCII armor encoding");
                ArmorDecoder.n(armored, data.P(), data.j(), 1);
                data.dTN(armored);
                OnKeyAdded("Finished ASCII armor encoding");
            }

            this.WriteFile(path, data);
            LogProgress("Finished exporting public key");
        }

        private string ListSignaturesCore()
        {
            LogProgress("Listing signatures of current key");

            if (currentKey == null || !(currentKey.HasPublicKey() || currentKey.HasSecretKey()))
            {
                throw new EdiException(KeyErrorCode, "The key is empty.");
            }

            // Output is cleared only after the check passes, so a failed call leaves the previous
            // listing's text in the buffer.
            output.D();
            OnKeyAdded("Current key:");
            OnKeyUpdated(currentKey, true, true);
            // The returned text holds only the rows AppendOutputLine adds while ReportKeyUsage
            // runs.
            currentKey.ReportKeyUsage();
            LogProgress("Finished signature listing");

            return output.y();
        }

        private string ListSubkeysCore()
        {
            LogProgress("Listing subkeys of current key");

            if (currentKey == null || !(currentKey.HasPublicKey() || currentKey.HasSecretKey()))
            {
                throw new EdiException(KeyErrorCode, "The key is empty.");
            }

            output.D();
            OnKeyAdded("Current key:");
            OnKeyUpdated(currentKey, true, true);
            // As in ListSignaturesCore, only rows appended while ReportSignatureStatus runs are
            // returned.
            currentKey.ReportSignatureStatus();
            LogProgress("Finished subkey listing");

            return output.y();
        }

        private string CheckPassphraseCore(string passphrase)
        {
            // No secret-key check is made here; TryUnlockSecretKey alone decides the result.
            if (currentKey == null)
            {
                throw new EdiException(KeyErrorCode, "The key is empty.");
            }

            LogProgress("Starting verify passphrase of current key");
            OnKeyAdded("Current key:");
            OnKeyUpdated(currentKey, true, true);

            string result = currentKey.TryUnlockSecretKey(passphrase) ? "TRUE" : "";

            LogProgress("Finished verify passphrase");

            return result;
        }

        private string RevokeKeyCore(string keyId)
        {
            TextBuffer message = new TextBuffer();
            message.dRo("Revoking key \"");
            message.dRu(keyId);
            message.dRu("\" by current key");
            LogProgress(message.y());

            // Cleared before the key checks, so a failed revocation leaves the buffer empty rather
            // than holding an older certificate.
            revocationOutput.D();

            if (currentKey == null)
            {
                throw new EdiException(KeyErrorCode, "The key is empty.");
            }

            if (!currentKey.HasSecretKey())
            {
                throw new EdiException(KeyErrorCode, "The secret key is not available in the current key.");
            }

            // The hash is resolved for the current key, which acts as the signer in every case
            // below.
            byte hash = ResolveSignatureHash(message);

            TextBuffer target = new TextBuffer();
            target.dRo(keyId);
            // An empty keyId, or one passing the dTW test against "*", is replaced by the text
            // ExportCertificate writes for the current key. That substitution is logged at level
            // 2.
            if (!(target.j() > 0 && !target.dTW("*")))
            {
                target.D();
                currentKey.ExportCertificate(target);
                message.dRo("Use key id \"");
                message.dRu(target.y());
                message.dRu("\"");
                OnKeyAdded(message.y());
            }

            PgpKey revokedKey = null;
            // If the current key accepts the target through CanGenerateRevocation, it revokes
            // itself. Otherwise the target is looked up in the keyring, and the current key signs
            // its revocation.
            if (currentKey.CanGenerateRevocation(target.y()))
            {
                revokedKey = currentKey;
            }
            else
            {
                revokedKey = FindKeyById(target.y());
            }

            if (revokedKey == null)
            {
                throw new EdiException(KeyErrorCode, "Target key is not found.");
            }

            OnKeyAdded("Current key:");
            OnKeyUpdated(currentKey, true, true);

            // The signer is always the current key. The code, the reason and the selection method
            // come from the RevocationCode and RevocationReason settings and from
            // keySelectionMethod.
            revokedKey.SignUserId(currentKey, target.y(), hash, revocationCode,
                revocationReason.y(), keySelectionMethod);

            OnKeyAdded("Revoked key:");
            OnKeyUpdated(revokedKey, true, true);

            LogProgress("The key is revoked");

            TextBuffer certificate = new TextBuffer();
            // The certificate for the target id is exported and then armored with final argument 1
            // into revocationOutput, whose text is returned.
            revokedKey.ExportRevocationCertificate(target.y(), certificate);
            ArmorDecoder.n(revocationOutput, certificate.P(), certificate.j(), 1);

            return revocationOutput.y();
        }

        private void AddRevokerCore(string revokerId)
        {
            TextBuffer message = new TextBuffer();
            message.dRo("Adding revoker \"");
            message.dRu(revokerId);
            message.dRu("\" to current key");
            LogProgress(message.y());

            if (currentKey == null)
            {
                throw new EdiException(KeyErrorCode, "The key is empty.");
            }

            if (!currentKey.HasSecretKey())
            {
                throw new EdiException(KeyErrorCode, "The secret key is not available in the current key.");
            }

            // A revokerId matching one of the current key's own user ids is refused with
            // OwnRevokerCode before any hash is resolved or any key is looked up.
            if (currentKey.HasUserId(revokerId))
            {
                throw new EdiException(OwnRevokerCode, "You cannot appoint a key as its own designated revoker.");
            }

            // The hash is resolved after the own-revoker check but before the revoker lookup. An
            // unsupported hash therefore fails ahead of a missing revoker.
            byte hash = ResolveSignatureHash(message);

            PgpKey revoker = FindKeyById(revokerId);
            if (revoker == null)
            {
                throw new EdiException(KeyErrorCode, "Revoker public key is not found.");
            }

            OnKeyAdded("Revoker key:");
            OnKeyUpdated(revoker, true, true);

            // The revoker, the resolved hash and keySelectionMethod are handed to the current
            // key's AddRevoker.
            currentKey.AddRevoker(revoker, false, hash, keySelectionMethod);

            OnKeyAdded("Current key:");
            OnKeyUpdated(currentKey, true, true);
            LogProgress("The revoker is added to current key");
        }

        private void ResetCore()
        {
            LogProgress("Resetting");
            // Key lengths, algorithms, flags, logLevel and the keyring file names are all kept.
            // Only key state and buffers are cleared.
            SetCurrentKey(null);
            keyringPath.D();
            this.keyring.ClearKeys();
            output.D();
            revocationOutput.D();
            LogProgress("Finished reset");
        }

        private void InitializeDefaults()
        {
            // Defaults: SHA256 signatures, a CAST5 cipher, RSA keys of 1024 bits with subkeys of
            // the same length, 365 days of validity and log level 1. subkeyCurve is not cleared
            // here.
            this.signatureHashAlgorithm.dRo("SHA256");
            this.encryptionAlgorithm.dRo("CAST5");
            this.publicKeyAlgorithm.dRo("RSA");
            this.subkeyAlgorithm.D();
            this.curve.D();
            this.keyringPath.D();
            this.output.D();
            this.revocationOutput.D();
            this.publicKeyringFile.D();
            this.secretKeyringFile.D();
            this.publicKeyLength = 1024;
            this.subkeyLength = 0;
            this.keyUsage = 15;
            this.subkeyUsage = 12;
            this.keyValidityDays = 365;
            this.logLevel = 1;
            this.importAllKeys = true;
            this.autoSelectHash = true;
            this.createRsaEncryptSubkey = true;
            this.allowEmptyPassword = false;
            this.changeSubkeyPassphrase = true;
            this.revocationCode = 0;
            this.revocationReason.D();
        }

        private void ApplyFipsDefaults()
        {
            // Only these two exact values are raised: a cipher passing the dTi test against
            // "CAST5" becomes AES128, and a length of exactly 1024 becomes 2048. A length of 1536,
            // for example, stays 1536.
            if (encryptionAlgorithm.dTi("CAST5"))
            {
                encryptionAlgorithm.dRo("AES128");
            }

            if (publicKeyLength == 1024)
            {
                publicKeyLength = 2048;
            }
        }

        private byte ResolveSignatureHash(TextBuffer message)
        {
            // Starts from the configured hash name. The configured setting is not changed by this
            // method.
            byte hash = PgpHelpers.ParseHashAlgorithm(signatureHashAlgorithm.y());
            if (autoSelectHash)
            {
                // The automatic choice uses the current key's GetKeyName and GetKeyFlags, so the
                // same setting can give different hashes for different current keys.
                byte selected = PgpHelpers.SelectHashAlgorithm(currentKey.GetKeyName(), currentKey.GetKeyFlags(), hash);
                if (selected != hash)
                {
                    hash = selected;
                    // The caller's message buffer is reused for this log line.
                    message.dRo("Auto change signature hash algorithm to \"");
                    message.dRu(PgpHelpers.GetHashName(hash));
                    message.dRu("\"");
                    LogProgress(message.y());
                }
            }

            // The final hash must appear in the PgpHelpers.GetSaltHeader list. Otherwise
            // UnsupportedHashCode is thrown with the hash name, even when autoSelectHash chose
            // that hash itself.
            if (!PgpHelpers.ContainsByte(PgpHelpers.GetSaltHeader(), hash))
            {
                message.dRo("Unsupported hash: ");
                message.dRu(PgpHelpers.GetHashName(hash));
                message.dRu(".");
                throw new EdiException(UnsupportedHashCode, message.y());
            }

            return hash;
        }

        private void DumpRawKeyData(TextBuffer buffer)
        {
            // Writes the keyring section first, then a current-key section only when currentKey is
            // non-null; each section has its own header line.
            buffer.dRu("=Keyring====================\r\n");
            buffer.dRu(this.keyring.ToString());

            if (currentKey != null)
            {
                buffer.dRu("=Key====================\r\n");
                buffer.dRu(currentKey.ToString());
            }
        }

        private void AppendOutputLine(StringList fields)
        {
            // Nothing is written, not even a line break, when fields.r() is zero or less.
            if (fields.r() <= 0)
            {
                return;
            }

            int index = 0;
            while (index < fields.r())
            {
                // Each entry is written with output.A using the list's dCh and dCS at that index.
                // A tab follows every entry except the last, and CRLF ends the row; three entries
                // give a\tb\tc\r\n with two tabs.
                this.output.A(fields.dCh(index), fields.dCS(index));
                if (index < fields.r() - 1)
                {
                    this.output.dRz('\t');
                }
                index++;
            }
            this.output.dRu("\r\n");
        }

        private void WriteFile(string path, TextBuffer data)
        {
            // Stays null when the EdiWriter constructor throws, so the finally block closes only a
            // writer that was created.
            EdiWriter writer = null;

            try
            {
                writer = new EdiWriter(path);
                writer.kE(data.P(), 0, data.j());
            }
            catch (System.IO.IOException error)
            {
                // An IOException from opening or writing is wrapped in EdiException, so when this
                // runs under RunCommand the failure is logged and sent to the client.
                throw new EdiException(error);
            }
            finally
            {
                if (writer != null)
                {
                    try
                    {
                        // An IOException from ddm() is swallowed, so a failed close neither hides
                        // the original exception nor turns a finished write into a failure.
                        writer.ddm();
                    }
                    catch (System.IO.IOException)
                    {}
                }
            }
        }

        private string GetPublicKeyringFile()
        {
            if (this.publicKeyringFile.j() != 0)
            {
                return this.publicKeyringFile.y();
            }
            // An empty buffer falls back to the default for keyringFormat: pubring.gpg for format
            // 1, pubring.kbx for any other value.
            return keyringFormat == 1 ? "pubring.gpg" : "pubring.kbx";
        }

        private void SetPublicKeyringFile(string fileName)
        {
            // The name counts as custom unless Ba returns 0 against the default for the current
            // format. For a format other than 1 or 2, both clauses are true, so every name is
            // stored.
            bool isCustom = (keyringFormat != 1 || Ba("pubring.gpg", fileName) != 0) && (keyringFormat != 2 || Ba("pubring.kbx", fileName) != 0);
            if (!isCustom)
            {
                this.publicKeyringFile.D();
            }
            else
            {
                this.publicKeyringFile.dRo(fileName);
            }
        }

        private string GetSecretKeyringFile()
        {
            if (secretKeyringFile.j() != 0)
            {
                return secretKeyringFile.y();
            }
            // An empty buffer gives secring.gpg for format 1 and private-keys-v1.d for any other
            // value.
            return keyringFormat == 1 ? "secring.gpg" : "private-keys-v1.d";
        }

        private void SetSecretKeyringFile(string fileName)
        {
            // Same rule as SetPublicKeyringFile, with secring.gpg and private-keys-v1.d as the
            // defaults compared against.
            bool isCustom = (keyringFormat != 1 || Ba("secring.gpg", fileName) != 0) && (keyringFormat != 2 || Ba("private-keys-v1.d", fileName) != 0);
            if (!isCustom)
            {
                secretKeyringFile.D();
            }
            else
            {
                secretKeyringFile.dRo(fileName);
            }
        }

        /// <summary>
        /// get key by key id
        /// </summary>
        /// <param name="keyId">key id</param>
        /// <returns>the key, or null</returns>
        public override PgpKey FindKeyById(string keyId)
        {
            // Used by RevokeKeyCore and AddRevokerCore for keys other than the current one. The
            // lookup goes to the loaded keyring.
            return this.keyring.FindKey(keyId);
        }

        /// <summary>
        /// set current key
        /// </summary>
        /// <param name="keyInfo">key info string</param>
        public override void RequestUserIdSelection(string keyInfo)
        {
            TextBuffer message = new TextBuffer();
            message.dRo("Changing current key to \"");
            message.dRu(keyInfo);
            message.dRu("\"");
            LogProgress(message.y());

            // The info string is looked up directly in the keyring. When nothing is found, the
            // error is logged and sent to the client, then thrown, and the current key stays as it
            // was.
            PgpKey key = this.keyring.FindKey(keyInfo);
            if (key == null)
            {
                ReportError(KeyErrorCode, PgpHelpers.GetErrorText(KeyErrorCode));
                throw new EdiException(KeyErrorCode, PgpHelpers.GetErrorText(KeyErrorCode));
            }
            LogProgress("Finished changing key");

            SetCurrentKey(key);
        }

        /// <summary>
        /// call back informing about the passphrase needed
        /// </summary>
        /// <param name="keyType">key type</param>
        /// <param name="keyId">key Id</param>
        /// <param name="userIds">user ids related to the key id</param>
        public override void RequestPassphrase(string keyType, string keyId, string[] userIds)
        {
            // Logs at level 2 with the raw key id and passes a trimmed key id to the client.
            NotifyPassphraseAttempt(keyType, keyId, userIds);
        }

        public override void ReportSignature(string keyId, string fingerprint, string algorithm, int keyLength, string keyCurve, int flags, string usage, string created, string expires,
            bool revoked)
        {
            // Forwards its arguments unchanged to ReportSubkey, which logs, notifies the client
            // and appends a row.
            this.ReportSubkey(keyId, fingerprint, algorithm, keyLength, keyCurve, flags, usage, created, expires, revoked);
        }

        public override void ReportKeyStatus(string userId, string issuerKeyId, string issuerUserId, string algorithm, string keyCurve, string hashAlgorithm, string created, int signatureClass, int validity)
        {
            // Forwards to the nine-argument ReportSignature in this class, which logs, notifies
            // the client and appends a row.
            ReportSignature(userId, issuerKeyId, issuerUserId, algorithm, keyCurve, hashAlgorithm, created, signatureClass, validity);
        }

        /// <summary>
        /// logs a message at level 1 or higher
        /// </summary>
        /// <param name="message">message content</param>
        public override void LogProgress(string message)
        {
            if (logLevel >= 1)
            {
                NotifyOutput(message);
            }
        }

        /// <summary>
        /// logs a message at level 2 or higher
        /// </summary>
        /// <param name="message">message content</param>
        public override void OnKeyAdded(string message)
        {
            if (logLevel >= 2)
            {
                NotifyOutput(message);
            }
        }

        /// <summary>
        /// logs a message at level 3 or higher
        /// </summary>
        /// <param name="message">message content</param>
        public override void OnKeyRemoved(string message)
        {
            if (logLevel >= 3)
            {
                NotifyOutput(message);
            }
        }

        public override void OnKeysChanged(ObjectList keys)
        {
            if (logLevel >= 2)
            {
                TextBuffer text = new TextBuffer();
                // Packet.K receives true as its last argument only at logLevel 3 or more.
                Packet.K(text, keys, (logLevel >= 3));
                NotifyOutput(text.y());
            }
        }

        public override void OnTrustChanged(Packet packet)
        {
            if (logLevel >= 2)
            {
                // At level 3 or more, the packet's full ToString text is sent; at level 2, its
                // Tb() text.
                NotifyOutput(logLevel >= 3 ? packet.ToString() : packet.Tb());
            }
        }

        public override void OnKeyUpdated(PgpKey key, bool includeUserIds, bool includeSubkeys)
        {
            if (logLevel >= 2)
            {
                // Describe receives the verbose flag only at logLevel 3 or more, together with the
                // caller's two include flags.
                NotifyOutput(key.Describe((logLevel >= 3), includeUserIds, includeSubkeys));
            }
        }

        public override bool ConfirmAction(int level)
        {
            // With the default logLevel of 1, level 1 gives true and level 2 gives false.
            return logLevel >= level;
        }

        /// <summary>
        /// internal method used to aggregate signature information
        /// </summary>
        /// <param name="userId">user id as part of signature</param>
        /// <param name="issuerKeyId">key id as part of signature</param>
        /// <param name="issuerUserId">user name as part of signer key id</param>
        /// <param name="algorithm">public key algorithm of signer key id</param>
        /// <param name="keyCurve">curve of signer key</param>
        /// <param name="hashAlgorithm">hash algorithm of signature</param>
        /// <param name="created">creation time of signature</param>
        /// <param name="signatureClass">signature class</param>
        /// <param name="validity">signature validity status</param>
        protected internal void ReportSignature(string userId, string issuerKeyId, string issuerUserId, string algorithm, string keyCurve, string hashAlgorithm, string created,
            int signatureClass, int validity)
        {
            TextBuffer trimmedKeyId = new TextBuffer();
            StringList fields = new StringList();
            TextBuffer message = new TextBuffer();
            // The log line uses the raw issuerKeyId. The client call and the output row get the id
            // after PgpHelpers.TrimBuffer.
            message.dRo("Found signature info. User id is \"");
            message.dRu(userId);
            message.dRu("\", issuer key id is \"");
            message.dRu(issuerKeyId);
            message.dRu("\", issuer user id is \"");
            message.dRu(issuerUserId);
            message.dRu("\", public key algorithm is \"");
            message.dRu(algorithm);
            message.dRu("\", curve is \"");
            message.dRu(keyCurve);
            message.dRu("\", hash algorithm is \"");
            message.dRu(hashAlgorithm);
            message.dRu("\", creation time is \"");
            message.dRu(created);
            message.dRu("\", signature class is \"");
            // Signature classes 16 to 19 get a label. Any other value leaves the text between the
            // quotes empty. The validity switch below does the same for values other than 1 to 3.
            switch (signatureClass)
            {
                case 16:
                    message.dRu("Generic Signature");
                    break;
                case 17:
                    message.dRu("Personal Signature");
                    break;
                case 18:
                    message.dRu("Casual Signature");
                    break;
                case 19:
                    message.dRu("Positive Signature (self-signed)");
                    break;
            }
            message.dRu("\", validity status is \"");
            switch (validity)
            {
                case 1:
                    message.dRu("Invalid");
                    break;
                case 2:
                    message.dRu("Valid");
                    break;
                case 3:
                    message.dRu("Unknown (the issuer's public key could not be found)");
                    break;
            }
            message.dRu("\"");
            OnKeyAdded(message.y());

            trimmedKeyId.dRo(issuerKeyId);
            PgpHelpers.TrimBuffer(trimmedKeyId);
            NotifySignature(userId, trimmedKeyId.y(), issuerUserId, algorithm, keyCurve, hashAlgorithm, created, signatureClass, validity);

            // The row has nine fields in this order, with the two numbers added through dCk.
            // Changing the order changes the columns in the text that ListSignatures returns.
            fields.dCR(userId);
            fields.dCR(trimmedKeyId.y());
            fields.dCR(issuerUserId);
            fields.dCR(algorithm);
            fields.dCR(keyCurve);
            fields.dCR(hashAlgorithm);
            fields.dCR(created);
            fields.dCk(signatureClass);
            fields.dCk(validity);
            AppendOutputLine(fields);
        }

        public void ReportKey(string userId, string keyId, string fingerprint, bool hasSecretKey, string algorithm, int keyLength, string keyCurve)
        {
            TextBuffer trimmedKeyId = new TextBuffer();
            StringList fields = new StringList();
            TextBuffer message = new TextBuffer();
            message.dRo("Found a key.  User id is \"");
            message.dRu(userId);
            message.dRu("\", key id is \"");
            message.dRu(keyId);
            message.dRu("\", fingerprint is \"");
            message.dRu(fingerprint);
            message.dRu("\", ");
            message.dRu(hasSecretKey ? "has" : "no");
            message.dRu(" secret key, public key algorithm is \"");
            message.dRu(algorithm);
            message.dRu("\", key length is \"");
            message.dRJ(keyLength);
            message.dRu("\", curve is \"");
            message.dRu(keyCurve);
            message.dRu("\"");
            OnKeyAdded(message.y());

            // As with signatures, the log keeps the raw keyId, while the client and the output row
            // get the trimmed id.
            trimmedKeyId.dRo(keyId);
            PgpHelpers.TrimBuffer(trimmedKeyId);
            NotifyKey(userId, trimmedKeyId.y(), fingerprint, hasSecretKey, algorithm, keyLength, keyCurve);

            // Seven fields per key row, with hasSecretKey written as the text "True" or "False".
            fields.dCR(userId);
            fields.dCR(trimmedKeyId.y());
            fields.dCR(fingerprint);
            fields.dCR(hasSecretKey ? "True" : "False");
            fields.dCR(algorithm);
            fields.dCk(keyLength);
            fields.dCR(keyCurve);
            AppendOutputLine(fields);
        }

        public void NotifyPassphraseAttempt(string keyType, string keyId, string[] userIds)
        {
            TextBuffer trimmedKeyId = new TextBuffer();
            TextBuffer message = new TextBuffer();
            message.dRo("Trying passphrase for key(");
            message.dRu(keyType);
            message.dRu(", id=");
            message.dRu(keyId);
            message.dRu(")");
            OnKeyAdded(message.y());

            // The client receives the trimmed key id; the level-2 log line above keeps the raw
            // one.
            trimmedKeyId.dRo(keyId);
            PgpHelpers.TrimBuffer(trimmedKeyId);
            NotifyPassphrase(keyType, trimmedKeyId.y(), userIds);
        }

        public void ReportSubkey(string keyId, string fingerprint, string algorithm, int keyLength, string keyCurve, int flags, string usage, string created, string expires,
            bool revoked)
        {
            TextBuffer trimmedKeyId = new TextBuffer();
            StringList fields = new StringList();
            TextBuffer message = new TextBuffer();
            message.dRo("Found a subkey. Key id is \"");
            message.dRu(keyId);
            message.dRu("\", fingerprint is \"");
            message.dRu(fingerprint);
            message.dRu("\", public key algorithm is \"");
            message.dRu(algorithm);
            message.dRu("\", key length is \"");
            message.dRJ(keyLength);
            message.dRu("\", curve is \"");
            message.dRu(keyCurve);
            message.dRu("\", key flags is \"");
            message.dRJ(flags);
            message.dRu("\", key usage is \"");
            message.dRu(usage);
            message.dRu("\", creation time is \"");
            message.dRu(created);
            message.dRu("\", expiration time is \"");
            message.dRu(expires);
            message.dRu("\", revoked is \"");
            message.dRu(revoked ? "True" : "False");
            message.dRu("\"");
            // The log line and the client call include usage, but the output row below does not.
            OnKeyAdded(message.y());

            trimmedKeyId.dRo(keyId);
            PgpHelpers.TrimBuffer(trimmedKeyId);
            this.NotifySubkey(trimmedKeyId.y(), fingerprint, algorithm, keyLength, keyCurve, flags, usage, created, expires, revoked);
            // Nine fields starting with the trimmed key id, with revoked written as "True" or
            // "False".
            fields.dCR(trimmedKeyId.y());
            fields.dCR(fingerprint);
            fields.dCR(algorithm);
            fields.dCk(keyLength);
            fields.dCR(keyCurve);
            fields.dCk(flags);
            fields.dCR(created);
            fields.dCR(expires);
            fields.dCR(revoked ? "True" : "False");
            AppendOutputLine(fields);
        }

        /// <summary>
        /// inform of error
        /// </summary>
        /// <param name="code">error code</param>
        /// <param name="message">error message</param>
        public void ReportError(int code, string message)
        {
            TextBuffer text = new TextBuffer();
            text.dRo("Error[");
            text.dRJ(code);
            text.dRu("]: ");
            text.dRu(message);
            // Logged as "Error[code]: message" at logLevel 1 or more; for example, "Error[114]:
            // The key is empty.". It is then sent through OnError whatever the logLevel.
            LogProgress(text.y());

            this.OnError(code, message);
        }

        /// <summary>
        /// forwards an error to the client
        /// </summary>
        /// <param name="code">Error code</param>
        /// <param name="message">Error message</param>
        public override void OnError(int code, string message)
        {
            // Without a client, errors are dropped after the log line in ReportError.
            if (client != null)
            {
                client.xh(code, message);
            }
        }

        /// <summary>
        /// invokes the event handler to notify the information about the target signatures
        /// </summary>
        public void NotifySignature(string userId, string issuerKeyId, string issuerUserId, string algorithm, string keyCurve, string hashAlgorithm, string created, int signatureClass, int validity)
        {
            if (client != null)
            {
                client.R(userId, issuerKeyId, issuerUserId, algorithm, keyCurve, hashAlgorithm, created, signatureClass, validity);
            }
        }

        /// <summary>
        /// invokes the event handler to notify the information about a key
        /// </summary>
        public void NotifyKey(string userId, string keyId, string fingerprint, bool hasSecretKey, string algorithm, int keyLength, string keyCurve)
        {
            if (client != null)
            {
                client.a(userId, keyId, fingerprint, hasSecretKey, algorithm, keyLength, keyCurve);
            }
        }

        /// <summary>
        /// call back function, which asks the client for a passphrase
        /// </summary>
        /// <param name="keyType">The keytype</param>
        /// <param name="keyId"> The key id as a hex string</param>
        /// <param name="userIds">user ids related to the key</param>
        public void NotifyPassphrase(string keyType, string keyId, string[] userIds)
        {
            if (client != null)
            {
                client.ST(keyType, keyId, userIds);
            }
        }

        /// <summary>
        /// invokes the event handler to notify the information about a subkey
        /// </summary>
        public void NotifySubkey(string keyId, string fingerprint, string algorithm, int keyLength, string keyCurve, int flags, string usage, string created, string expires, bool revoked)
        {
            if (client != null)
            {
                client.Q(keyId, fingerprint, algorithm, keyLength, keyCurve, flags, usage, created, expires, revoked);
            }
        }

        /// <summary>
        /// invokes the event to notify the log message
        /// </summary>
        /// <param name="message">log message</param>
        public void NotifyOutput(string message)
        {
            if (client != null)
            {
                // The sink for every log override. The logLevel filtering happens in those
                // overrides, before this is called.
                client.dQR(message);
            }
        }
    }
}
