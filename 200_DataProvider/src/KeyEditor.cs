/*
 * Keeps the settings used to create and edit PGP keys, reads and writes them by name through
 * ApplyOption, and turns key, subkey, signature, passphrase, error and log events into messages
 * for an optional listener. In ApplyOption a bare key reads a setting as text, a key with a value
 * writes it, and names it does not handle go to the base class. The constructor runs Initialize
 * for the defaults and makes this editor the host and callback of the current key, and
 * SetCurrentKey repeats that wiring for any key put in later. Event methods build a message that
 * m_logLevel gates, send trimmed ids to the Notify methods, which forward only when a listener is
 * present, and add tab-separated rows to m_stateLog.
 */
namespace DataProvider
{
    using System;

    /// <summary>
    /// Holds the key editing settings and forwards key events to the listener.
    /// </summary>
    sealed class KeyEditor : PgpKeyStoreHost
    {
        /// <summary>
        /// Constructs a new key editor and initializes the fields to default values.
        /// </summary>
        public KeyEditor(object connectionLock, object nativeHandle) : base(nativeHandle)
        {
            // Only an object that implements IEditorListener is kept. Any other object, including
            // null, leaves m_connectionLock null, and every Notify method and EmitStatus then does
            // nothing.
            if (connectionLock is IEditorListener) {
                m_connectionLock = (IEditorListener)connectionLock;
            }

            // Initialize sets every default except the key selection method and the keyring
            // format, which are set at the end of this constructor.
            Initialize();

            // m_keyring comes from its field initializer, so it already exists here when this
            // editor is passed to its p.
            m_keyring.p(this);
            // The first current key gets this editor as both host and callback, the same wiring
            // SetCurrentKey gives to a key passed in later.
            m_currentKey = new PgpKeyStore();
            m_currentKey.SetHost(this);
            m_currentKey.SetCallback(this);
          
            // GNUPG is the default for a new context
            m_keySelctionMethod = 2;
            // Format 1 makes the keyring file getters return pubring.gpg and secring.gpg when
            // nothing is stored. Any other value makes them return pubring.kbx and
            // private-keys-v1.d.
            m_keyringFormat = 1;
        }

        
        /// <summary>
        /// Gets the current key.
        /// </summary>
        public PgpKeyStore GetCurrentKey() {
           return m_currentKey;
        }
        
        /// <summary>
        /// Sets the current key.
        /// </summary>
        public void SetCurrentKey(PgpKeyStore value) {
          // A null argument does not clear the current key. A fresh PgpKeyStore takes its place,
          // so the constructor and this setter, the only places that assign m_currentKey, always
          // leave it non-null.
          m_currentKey = (value != null) ? value : new PgpKeyStore();
          // Host and callback are set again on every call, including for a key taken from the
          // keyring by OnKeyAdded.
          m_currentKey.SetHost(this);
          m_currentKey.SetCallback(this);
        }
        
        /// <summary>
        /// Returns the stored integer as it is. SetKeySelectionMethod and the KeySelectionMethod
        /// option store any value without a range check, and the constructor starts it at 2.
        /// </summary>
        public int GetKeySelectionMethod()
        {
          return m_keySelctionMethod;
        }

        public void SetKeySelectionMethod(int value)
        {
          m_keySelctionMethod = value;
        }
        
        /// <summary>
        /// Gets the current key usage flags (which will be primary).
        /// </summary>
        public int GetCurrentKeyFlags() {
            return m_currentKey.GetKeyAlgorithm();
        }

        /// <summary>
        /// Handles one setting named by propInfo. When IsBareKey is true, the current value comes
        /// back as text. Otherwise the value is read with GetInt, GetBoolean or GetValue and
        /// stored, and control reaches the final empty-string return. Names that can only be read
        /// are tested together with IsBareKey, so a write to one of them fails that test and keeps
        /// matching later branches. If no later branch matches, it reaches base.ApplyOption. For
        /// example, writing RawKeyData or Revoker ends up in the base class.
        /// </summary>
        protected internal override string ApplyOption(ConfigEntry propInfo)
        {
            // One byte buffer for each of the three preference-list writes. Each buffer is filled
            // only in its own branch.
            byte[] buffer;
            byte[] buffer2;
            byte[] buffer3;
            if (propInfo.KeyIs("PublicKeyLength"))
            {
                if (!propInfo.IsBareKey())
                {
                    // GetInt's result is stored without a check. If enableFIPSMode runs later, a
                    // stored 1024 becomes 2048, whether it was written here or came from
                    // Initialize.
                    m_defaultPublicKeyBitLength = propInfo.GetInt();
                }
                else
                {
                    return m_defaultPublicKeyBitLength.ToString();
                }
            }
            else if (propInfo.KeyIs("DSAPublicSubKeyLength"))
            {
                if (!propInfo.IsBareKey())
                {
                    m_defaultDSAPublicSubKeyBitLength = propInfo.GetInt();
                }
                else
                {
                    return m_defaultDSAPublicSubKeyBitLength.ToString();
                }
            }
            else if (propInfo.KeyIs("KeyUsage"))
            {
                if (!propInfo.IsBareKey())
                {
                    m_defaultPublicKeyUsageFlags = propInfo.GetInt();
                }
                else
                {
                    return m_defaultPublicKeyUsageFlags.ToString();
                }
            }
            else if (propInfo.KeyIs("SubkeyUsage"))
            {
                if (!propInfo.IsBareKey())
                {
                    m_subkeyUsageFlags = propInfo.GetInt();
                }
                else
                {
                    return m_subkeyUsageFlags.ToString();
                }
            }
            else if (propInfo.IsBareKey() && propInfo.KeyIs("CurrentKeyPrimaryKeyUsageFlags"))
            {
                // The number comes from GetCurrentKeyFlags, which returns the current key's
                // GetKeyAlgorithm value.
                return GetCurrentKeyFlags().ToString();
            }
            else if (propInfo.KeyIs("PublicKeySignatureHashAlgorithm"))
            {
                if (!propInfo.IsBareKey())
                {
                    m_publicKeySignatureHashAlgorithm.C(propInfo.GetValue());
                }
                else
                {
                    return m_publicKeySignatureHashAlgorithm.E();
                }
            }
            else if (propInfo.KeyIs("KeyEncryptionAlgorithm"))
            {
                if (!propInfo.IsBareKey())
                {
                    m_keyEncryptionAlgorithm.C(propInfo.GetValue());
                }
                else
                {
                    return m_keyEncryptionAlgorithm.E();
                }
            }
            else if (propInfo.KeyIs("PublicKeyAlgorithm"))
            {
                if (!propInfo.IsBareKey())
                {
                    m_publicKeyAlgorithm.C(propInfo.GetValue());
                }
                else
                {
                    return m_publicKeyAlgorithm.E();
                }
            }
            else if (propInfo.KeyIs("SubKeyAlgorithm"))
            {
                if (!propInfo.IsBareKey())
                {
                    m_publicSubKeyAlgorithm.C(propInfo.GetValue());
                }
                else
                {
                    return m_publicSubKeyAlgorithm.E();
                }
            }
            else if (propInfo.KeyIs("Curve"))
            {
                if (!propInfo.IsBareKey())
                {
                    m_curveName.C(propInfo.GetValue());
                }
                else
                {
                    return m_curveName.E();
                }
            }
            else if (propInfo.KeyIs("SubkeyCurve"))
            {
                if (!propInfo.IsBareKey())
                {
                    m_subkeyCurveName.C(propInfo.GetValue());
                }
                else
                {
                    return m_subkeyCurveName.E();
                }
            }
            else if (propInfo.KeyIs("KeyValidityTime"))
            {
                if (!propInfo.IsBareKey())
                {
                    m_defaultKeyValidityTime = propInfo.GetInt();
                }
                else
                {
                    return m_defaultKeyValidityTime.ToString();
                }
            }
            else if (propInfo.KeyIs("RawKeyData") && propInfo.IsBareKey())
            {
                // A new builder receives a keyring dump under its banner line, then, when a
                // current key exists, that key under its own banner. The builder's E result is
                // returned.
                TextBuilder value = new TextBuilder();
                GetPgpDataString(value);
                return value.E();
            }

            else if (propInfo.KeyIs("ImportAllKeys"))
            {
                if (!propInfo.IsBareKey())
                {
                    // Boolean reads use bool.ToString(), so callers get True or False with a
                    // capital first letter.
                    m_importAllKeys = propInfo.GetBoolean();
                }
                else
                {
                    return m_importAllKeys.ToString();
                }
            }
            else if (propInfo.KeyIs("PublicKeyringFile"))
            {
                if (!propInfo.IsBareKey())
                {
                    // SetPublicKeyringFile checks the value with d against the default name for
                    // the m_keyringFormat in force at this moment. Writing KeyringFormat
                    // afterwards changes which name counts as the default.
                    SetPublicKeyringFile(propInfo.GetValue());
                }
                else
                {
                    // Falls back to the format's default name when the stored builder's x returns
                    // 0.
                    return getPublicKeyringFile();
                }
            }
            else if (propInfo.KeyIs("SecretKeyringFile"))
            {
                if (!propInfo.IsBareKey())
                {
                    SetSecretKeyringFile(propInfo.GetValue());
                }
                else
                {
                    return getSecretKeyringFile();
                }
            }

            else if (propInfo.KeyIs("VersionHeader"))
            {
                if (!propInfo.IsBareKey())
                {
                    PgpUtility.SetLastStatus(propInfo.GetValue());
                }
                else
                {
                    return PgpUtility.GetLastStatus();
                }
            }
            else if (propInfo.KeyIs("KeyIdLength"))
            {
                if (!propInfo.IsBareKey())
                {
                    // Only 8 is kept. Any other integer, such as 16, 0 or a negative number,
                    // stores 4, so after any write through this branch BufferFactor holds 4 or 8.
                    PgpUtility.BufferFactor = (propInfo.GetInt() == 8) ? 8 : 4;
                }
                else
                {
                    return PgpUtility.BufferFactor.ToString();
                }
            }
            else if (propInfo.KeyIs("KeyPreferredSymmetricAlgorithms") && propInfo.IsBareKey())
            {
                // The three KeyPreferred reads each have the current key write into a new builder,
                // then pass the builder's l result and a fixed code number to
                // PgpUtility.GetAlgorithmList. They differ only in the key method called and the
                // number passed.
                TextBuilder value = new TextBuilder();
                GetCurrentKey().WriteSignature(value);
                return PgpUtility.GetAlgorithmList(11, value.l());
            }
            else if (propInfo.KeyIs("KeyPreferredHashAlgorithms") && propInfo.IsBareKey())
            {
                TextBuilder value = new TextBuilder();
                GetCurrentKey().ReadData(value);
                return PgpUtility.GetAlgorithmList(0x15, value.l());
            }
            else if (propInfo.KeyIs("KeyPreferredCompressionAlgorithms") && propInfo.IsBareKey())
            {
                TextBuilder value = new TextBuilder();
                GetCurrentKey().DecryptInto(value);
                return PgpUtility.GetAlgorithmList(0x16, value.l());
            }
            else if (propInfo.KeyIs("LogLevel"))
            {
                if (!propInfo.IsBareKey())
                {
                    m_logLevel = propInfo.GetInt();
                }
                else
                {
                    return m_logLevel.ToString();
                }
            }
            else if (propInfo.KeyIs("PreferredSymmetricAlgorithms"))
            {
                if (!propInfo.IsBareKey())
                {
                    // The written value is not kept in a field of this editor. The whole converted
                    // array goes to PgpUtility, and the read branch asks PgpUtility for it again.
                    // The next two option names follow the same pattern with their own PgpUtility
                    // pair.
                    buffer = StringHelper.T(8, StringHelper.rZ(propInfo.GetValue()));
                    PgpUtility.AddEntropy(buffer, buffer.Length);
                }
                else
                {
                    return StringHelper.rf(StringHelper.q(8, PgpUtility.GetEntropy()));
                }
            }
            else if (propInfo.KeyIs("PreferredHashAlgorithms"))
            {
                if (!propInfo.IsBareKey())
                {
                    buffer2 = StringHelper.T(8, StringHelper.rZ(propInfo.GetValue()));
                    PgpUtility.AddNonce(buffer2, buffer2.Length);
                }
                else
                {
                    return StringHelper.rf(StringHelper.q(8, PgpUtility.GetNonce()));
                }
            }
            else if (propInfo.KeyIs("PreferredCompressionAlgorithms"))
            {
                if (!propInfo.IsBareKey())
                {
                    buffer3 = StringHelper.T(8, StringHelper.rZ(propInfo.GetValue()));
                    PgpUtility.AddHeader(buffer3, buffer3.Length);
                }
                else
                {
                    return StringHelper.rf(StringHelper.q(8, PgpUtility.GetHeader()));
                }
            }
            else if (propInfo.KeyIs("AutoSelectDSASignatureHashAlgorithm") || propInfo.KeyIs("EnsureValidDSASignatureHashAlgorithm"))
            {
                // Two option names share this branch and one field, so writing either one changes
                // what both read back.
                if (!propInfo.IsBareKey())
                {
                    m_ensureValidDSASignatureHashAlgorithm = propInfo.GetBoolean();
                }
                else
                {
                    return m_ensureValidDSASignatureHashAlgorithm.ToString();
                }
            }
            else if (propInfo.KeyIs("CreateRsaSubkeyForEncrypt"))
            {
                if (!propInfo.IsBareKey())
                {
                    m_createRsaSubkeyForEncrypt = propInfo.GetBoolean();
                }
                else
                {
                    return m_createRsaSubkeyForEncrypt.ToString();
                }
            }
            else if (propInfo.KeyIs("AllowEmptyPassword"))
            {
                if (!propInfo.IsBareKey())
                {
                    m_allowEmptyPassword = propInfo.GetBoolean();
                }
                else
                {
                    return m_allowEmptyPassword.ToString();
                }
            }
            else if (propInfo.KeyIs("UsernameIsId"))
            {
                if (!propInfo.IsBareKey())
                {
                    m_usernameIsId = propInfo.GetBoolean();
                }
                else
                {
                    return m_usernameIsId.ToString();
                }
            }
            else if (propInfo.KeyIs("Revoker") && propInfo.IsBareKey())
            {
                return GetCurrentKey().ExportKey();
            }
            else if (propInfo.KeyIs("RevocationCode"))
            {
                if (!propInfo.IsBareKey())
                {
                    m_revocationCode = propInfo.GetInt();
                }
                else
                {
                    return GetCurrentKey().GetPublicKeyLength().ToString();
                }
            }
            else if (propInfo.KeyIs("RevocationReason"))
            {
                if (!propInfo.IsBareKey())
                {
                    m_revocationReason.C(propInfo.GetValue());
                }
                else
                {
                    return GetCurrentKey().ExportPublicKey();
                }
            }
            else if (propInfo.KeyIs("UseFipsCompliantAlgorithms"))
            {
                if (!propInfo.IsBareKey())
                {
                    // The FIPS flag is set first, so the IsFipsMode check below sees the new
                    // value. Turning FIPS off leaves the key encryption algorithm untouched.
                    PgpUtility.SetFipsMode(propInfo.GetBoolean());

                    if (PgpUtility.IsFipsMode() && m_keyEncryptionAlgorithm.NK("CAST5"))
                    {
                        m_keyEncryptionAlgorithm.C("AES128");
                    }
                }
                else
                {
                    return PgpUtility.IsFipsMode().ToString();
                }
            }
            else if (propInfo.KeyIs("UseFIPSCompliantAPI"))
            {
                // A read of this name is handed entirely to the base class and its answer is
                // returned.
                if (propInfo.IsBareKey())
                {
                    return base.ApplyOption(propInfo);
                }

                // Nothing happens when the requested value already equals
                // ProtocolConstants.AllowLegacyHash. A repeated write with the same value
                // therefore calls neither the base nor enableFIPSMode again.
                if (ProtocolConstants.AllowLegacyHash != propInfo.GetBoolean())
                {
                    base.ApplyOption(propInfo);

                    // AllowLegacyHash is read again after base.ApplyOption has run, and
                    // enableFIPSMode runs only when it is true at that point. Either way this
                    // branch returns an empty string.
                    if (ProtocolConstants.AllowLegacyHash)
                    {
                        enableFIPSMode();
                    }
                }
            }
            else if (propInfo.KeyIs("ContinueOnInvalidKey"))
            {
                if (!propInfo.IsBareKey())
                {
                    // This setting is stored on the keyring object through m and read back through
                    // H, not kept in a field of this editor.
                    m_keyring.m(propInfo.GetBoolean());
                }
                else
                {
                    return m_keyring.H().ToString();
                }
            }
            else if (propInfo.KeyIs("KeySelectionMethod"))
            {
                if (!propInfo.IsBareKey())
                {
                    this.SetKeySelectionMethod(propInfo.GetInt());
                }
                else
                {
                    return GetKeySelectionMethod().ToString();
                }
            }
            else if (propInfo.KeyIs("KeyringFormat"))
            {
                if (!propInfo.IsBareKey())
                {
                    // Any integer is stored. The keyring file getters treat 1 as one format and
                    // every other value as the second. The setters check defaults only for 1 and
                    // 2, and store every value under any other format.
                    m_keyringFormat = propInfo.GetInt();
                }
                else
                {
                    return m_keyringFormat.ToString();
                }
            }
            else
            {
                // Any name not matched above, and any write to a read-only name, is answered by
                // the base class.
                return base.ApplyOption(propInfo);
            }
            // Every write handled in this method returns here, including the UseFIPSCompliantAPI
            // write path.
            return "";
        }

        /// <summary>
        /// Initialize the default settings.
        /// </summary>
        private void Initialize()
        {
            // Three text settings get named defaults: SHA256 for the signature hash, CAST5 for key
            // encryption and RSA for the public key algorithm. The builders on the next lines go
            // through s instead.
            m_publicKeySignatureHashAlgorithm.C("SHA256");
            m_keyEncryptionAlgorithm.C("CAST5");
            m_publicKeyAlgorithm.C("RSA");

            m_publicSubKeyAlgorithm.s();
            m_curveName.s();
            m_versionHeader.s();
            m_stateLog.s();
            m_ringPath.s();
          
            m_publicKeyringFile.s();
            m_secretKeyringFile.s();
          
            // Numeric and boolean defaults. The 1024 bit length is the exact value enableFIPSMode
            // raises to 2048, and log level 1 lets only OnKeyRemoved messages through.
            m_defaultPublicKeyBitLength = 1024;
            m_defaultDSAPublicSubKeyBitLength = 0;
            m_defaultPublicKeyUsageFlags = 15;
            m_subkeyUsageFlags = 12;
            m_defaultKeyValidityTime = 365;
            m_logLevel = 1;
            m_importAllKeys = true;
            m_ensureValidDSASignatureHashAlgorithm = true;
            m_createRsaSubkeyForEncrypt = true;
            m_allowEmptyPassword = false;
            m_usernameIsId = true;
            m_revocationCode = 0;
            m_revocationReason.s();
        }

        /// <summary>
        /// Enable FIPS compliant algorithms.
        /// </summary>
        private void enableFIPSMode()
        {
            // The same CAST5 to AES128 step as the UseFipsCompliantAlgorithms write, applied here
            // when the UseFIPSCompliantAPI branch calls this method.
            if (m_keyEncryptionAlgorithm.NK("CAST5")) {
              m_keyEncryptionAlgorithm.C("AES128");
            }

            // Only the exact value 1024 is raised. 1024 becomes 2048, while 512 or 3072 stay as
            // they are.
            if (m_defaultPublicKeyBitLength == 1024) {
              m_defaultPublicKeyBitLength = 2048;
            }
        }

        /// <summary>
        /// Called used to dump a key for logging
        /// </summary>
        private void GetPgpDataString(TextBuilder value)
        {
          // The keyring part is always written. The key part depends on m_currentKey, which the
          // constructor and SetCurrentKey keep non-null.
          value.q("=Keyring====================\r\n");
          value.q(m_keyring.ToString());
          
          if (m_currentKey != null) {
            value.q("=Key====================\r\n");
            value.q(m_currentKey.ToString());
          }
        }

        /// <summary>
        /// Appends a tab delimited row to the state log.
        /// </summary>
        private void printPreferenceList(StringList value)
        {
          // An empty list adds nothing, not even the line break, so m_stateLog gets no blank rows.
          if (value.Count() <= 0) {
            return;
          }
          
          for (int idx = 0; idx < value.Count(); idx++) {
            m_stateLog.Y(value.GetItem(idx), value.GetLength(idx));
            // The tab goes only between items, never after the last one. Three values give value,
            // tab, value, tab, value, then the CRLF added after the loop.
            if (idx < value.Count() - 1) {
              m_stateLog.Np('\t');
            }
          }
          
          m_stateLog.q("\r\n");
        }

        private string getPublicKeyringFile()
        {
          // The default follows the keyring format at read time: format 1 gives pubring.gpg, and 2
          // or any other value gives pubring.kbx.
          if (m_publicKeyringFile.x() == 0) {
            return (m_keyringFormat == 1) ?
                "pubring.gpg" : "pubring.kbx";
          }
          
          return m_publicKeyringFile.E();
        }

        /// <summary>
        /// Sets the keyring file that will be used to read and write public keys.
        /// </summary>
        /// <param name="value">The keyring file (pubring.gpg for example).</param>
        private void SetPublicKeyringFile(string value)
        {
          // If d returns 0 for the current format's default name, the value is not kept and the
          // builder goes through s. Under a format other than 1 or 2, every value is passed to C.
          if ((m_keyringFormat == 1 && d("pubring.gpg", value) == 0) ||
              (m_keyringFormat == 2 && d("pubring.kbx", value) == 0)) {
            m_publicKeyringFile.s();
          } else {
            m_publicKeyringFile.C(value);
          }
        }
        
        private string getSecretKeyringFile()
        {
          // The same rule as getPublicKeyringFile: format 1 gives secring.gpg, and any other value
          // gives private-keys-v1.d.
          if (m_secretKeyringFile.x() == 0) {
            return (m_keyringFormat == 1) ?
                "secring.gpg" : "private-keys-v1.d";
          }
          
          return m_secretKeyringFile.E();
        }

        /// <summary>
        /// Sets the keyring file that will be used to write secret keys.
        /// </summary>
        /// <param name="value">The keyring file (secring.gpg for example).</param>
        private void SetSecretKeyringFile(string value)
        {
          // Mirrors SetPublicKeyringFile, with secring.gpg and private-keys-v1.d as the two
          // default names.
          if ((m_keyringFormat == 1 && d("secring.gpg", value) == 0) ||
              (m_keyringFormat == 2 && d("private-keys-v1.d", value) == 0)) {
            m_secretKeyringFile.s();
          } else {
            m_secretKeyringFile.C(value);       
          }
        }
        
        /// <summary>
        /// Gets a entry in the keyring by id. 
        /// </summary>
        /// <param name="keyId">The id of the key.</param>
        /// <returns>The entry with the matching id or null if the key with the id could not be found.</returns>
        public override PgpKeyStore FindKeyById(string keyId)
        {
          // The lookup goes to the keyring's d. OnKeyAdded makes the same call and treats a null
          // result as a missing key.
          return m_keyring.d(keyId);
        }

        /// <summary>
        /// Selects the key with the given id as the current key.
        /// </summary>
        public override void OnKeyAdded(string key)
        {
          // Progress is logged through OnKeyRemoved before and after the lookup, so both lines
          // appear at log level 1 and above.
          OnKeyRemoved("Changing current key to \"" + key + "\"");

          PgpKeyStore currentKey = m_keyring.d(key);

          // When nothing matches, ReportError logs error 114 and sends it to the listener. The
          // same code and message are then thrown as ArchiveException, and the current key stays
          // as it was.
          if (currentKey == null)
          {
            ReportError(114, PgpUtility.GetErrorMessage(114));
                 
            throw new ArchiveException(114, PgpUtility.GetErrorMessage(114));
          }

          OnKeyRemoved("Finished changing key");
          
          // Reached only after a successful lookup, so SetCurrentKey gets a non-null key and wires
          // it to this editor.
          SetCurrentKey(currentKey);
        }
        
        /// <summary>
        /// Called when a passphrase is being tried for a key.
        /// </summary>
        /// <param name="keyName">The user id of the key.</param>
        /// <param name="keyId">The key id.</param>
        /// <param name="passwords">The list of passwords that will be tried.</param>
        public override void UpdateKeyEntry(string keyName, string keyId, string[] passwords)
        {
          // Forwards without a level check. ReportPassphrase logs at level 2 and above but
          // notifies the listener at every level.
          ReportPassphrase(keyName, keyId, passwords);
        }

      /// <summary>
      /// Called when a subkey has been found.
      /// </summary>
      public override void OnKeyData(string keyId, string fingerprint, string publicKeyAlgorithm, int keyBitLength,
          string curveName, int keyFlags, string keyUsage, string creationTime, string expirationTime, bool isRevoked)
      {

          // The key id goes into LogSubkey's keyName and the fingerprint into its keyId, and
          // LogSubkey labels and forwards them in that order.
          LogSubkey(keyId, fingerprint, publicKeyAlgorithm, keyBitLength, curveName,
            keyFlags, keyUsage, creationTime, expirationTime, isRevoked);
      } 

      /// <summary>
      /// Called when signature information has been found.
      /// </summary>
      public override void OnKeyFound(string userId, string issuerKeyId, string issuerUserId,
          string publicKeyAlgorithm, string curveName, string hashAlgorithm, string creationTime,
          int signatureClass, int signatureValidity)
      {
        LogSignature(userId, issuerKeyId, issuerUserId,
          publicKeyAlgorithm, curveName, hashAlgorithm, creationTime, signatureClass, signatureValidity);
      }
              
      /// <summary>
      /// Logs a message at level 1 or above.
      /// </summary>
      public override void OnKeyRemoved(string text)
      {
        // Level 0 silences all three log methods. OnKeyRemoved, OnWarning and OnError need at
        // least 1, 2 and 3 respectively.
        if (m_logLevel >= 1)
        {
          EmitStatus(text);
        }
      }

      /// <summary>
      /// Logs a message at level 2 or above.
      /// </summary>
      public override void OnWarning(string text)
      {
        if (m_logLevel >= 2)
        {
          EmitStatus(text);
        }
      }

      /// <summary>
      /// Logs a message at level 3 or above.
      /// </summary>
      public override void OnError(string text)
      {
        if (m_logLevel >= 3)
        {
          EmitStatus(text);
        }
      }

      /// <summary>
      /// Called to dump a list of packets.
      /// </summary>
      public override void WriteDetails(ItemList keyData)
      {
        // The third argument is true only at level 3 or above. WriteDetailsBlock and OnKeyChanged
        // make the same split.
        if (m_logLevel >= 2)
        {
          TextBuilder value = new TextBuilder();
          PacketBase.WritePacketList(value, keyData, (m_logLevel >= 3));
          EmitStatus(value.E());
        }
      }
      
      /// <summary>
      /// Called to dump a packet.
      /// </summary>
      public override void WriteDetailsBlock(PacketBase keyStatus)
      {
        if (m_logLevel >= 2)
        {
          // Level 3 and above emit the packet's ToString, while level 2 emits its Describe text.
          EmitStatus((m_logLevel >= 3)? keyStatus.ToString() : keyStatus.Describe());
        }
      }

      /// <summary>
      /// Called when the keyring is dumped.
      /// </summary>
      public override void OnKeyChanged(PgpKeyStore keyring, bool includeKeyData, bool isFullLog)
      {
        if (m_logLevel >= 2)
        {
          EmitStatus(keyring.Describe((m_logLevel >= 3),
              includeKeyData, isFullLog));
        }
      }
      
      public override bool HasStatus(int logLevel)
      {     
        // Lets callers test a level before building log text. At level 2, HasStatus(1) and
        // HasStatus(2) are true and HasStatus(3) is false.
        return m_logLevel >= logLevel;
      }
      
      /// <summary>
      /// Called when signature information was found on a key.
      /// </summary>
      protected internal void LogSignature(string keyName, string issuerKeyId,
        string issuerKeyUserId, string publicKeyAlgorithm, string curveName, string hashAlgorithm, string creationTime,
        int signatureClass, int signatureValidity)
      {
        // strBuffer holds the readable message, logBuffer the trimmed issuer key id, and values
        // the row for the state log.
        TextBuilder logBuffer = new TextBuilder();
        StringList values = new StringList();
        TextBuilder strBuffer = new TextBuilder();


        strBuffer.C("Found signature info. User id is \"");
        strBuffer.q(keyName);
        strBuffer.q("\", issuer key id is \"");
        strBuffer.q(issuerKeyId);
        strBuffer.q("\", issuer user id is \"");
        strBuffer.q(issuerKeyUserId);
        strBuffer.q("\", public key algorithm is \"");
        strBuffer.q(publicKeyAlgorithm);
        strBuffer.q("\", curve is \"");
        strBuffer.q(curveName);
        strBuffer.q("\", hash algorithm is \"");
        strBuffer.q(hashAlgorithm);
        strBuffer.q("\", creation time is \"");
        strBuffer.q(creationTime);
        strBuffer.q("\", signature class is \"");
        // A class outside 16 to 19 appends nothing and leaves an empty label between the quotes.
        // The validity switch below does the same for values outside 1 to 3.
        switch (signatureClass)
        {
          case 16: strBuffer.q("Generic Signature"); break;
          case 17: strBuffer.q("Personal Signature"); break;
          case 18: strBuffer.q("Casual Signature"); break;
          case 19: strBuffer.q("Positive Signature (self-signed)"); break;
        }
        
        strBuffer.q("\", validity status is \"");
        switch (signatureValidity)
        {
          case 1: strBuffer.q("Invalid"); break;
          case 2: strBuffer.q("Valid"); break;
          case 3: strBuffer.q("Unknown (the issuer's public key could not be found)"); break;
        }
        strBuffer.q("\"");


        // The message appears only at log level 2 or above. The listener call and the state log
        // row below happen at every level.
        OnWarning(strBuffer.E());

        logBuffer.C(issuerKeyId);
        // The listener and the state log get the id after TrimBuffer, while the message above
        // shows it exactly as passed in.
        PgpUtility.TrimBuffer(logBuffer);

        NotifySignature(keyName, logBuffer.E(), issuerKeyUserId, publicKeyAlgorithm, curveName, hashAlgorithm,
            creationTime, signatureClass, signatureValidity);
        
        // The row holds nine values in this order: user id, trimmed issuer id, issuer user id,
        // algorithm, curve, hash, creation time, class and validity.
        values.Add(keyName);
        values.Add(logBuffer.E());
        values.Add(issuerKeyUserId);
        values.Add(publicKeyAlgorithm);
        values.Add(curveName);
        values.Add(hashAlgorithm);
        values.Add(creationTime);
        values.AddInt(signatureClass);
        values.AddInt(signatureValidity);

        printPreferenceList(values);
      }

      /// <summary>
      /// Called when a key has been found.
      /// </summary>
      public void LogKey(string keyName, string keyId, string fingerprint,
         bool hassecret, string publicKeyAlgorithm, int keyBitLength, string curveName)
      {
        // Follows the LogSignature pattern: a message at level 2, then the trimmed key id to
        // NotifyKey and to the state log row.
        TextBuilder logBuffer = new TextBuilder();
        StringList values = new StringList();
        TextBuilder strBuffer = new TextBuilder();


        strBuffer.C("Found a key.  User id is \"");
        strBuffer.q(keyName);
        strBuffer.q("\", key id is \"");
        strBuffer.q(keyId);
        strBuffer.q("\", fingerprint is \"");
        strBuffer.q(fingerprint);
        strBuffer.q("\", ");
        // The message reads has or no secret key, while the state log row further down holds True
        // or False.
        strBuffer.q((hassecret) ? "has" : "no");
        strBuffer.q(" secret key, public key algorithm is \"");
        strBuffer.q(publicKeyAlgorithm);
        strBuffer.q("\", key length is \"");
        strBuffer.H(keyBitLength);
        strBuffer.q("\", curve is \"");
        strBuffer.q(curveName);
        strBuffer.q("\"");


        OnWarning(strBuffer.E());

        logBuffer.C(keyId);
        PgpUtility.TrimBuffer(logBuffer);

        NotifyKey(keyName, logBuffer.E(), fingerprint, hassecret, publicKeyAlgorithm, keyBitLength,
               curveName);
        
        values.Add(keyName);
        values.Add(logBuffer.E());
        values.Add(fingerprint);
        values.Add((hassecret) ? "True" : "False");
        values.Add(publicKeyAlgorithm);
        values.AddInt(keyBitLength);
        values.Add(curveName);

        printPreferenceList(values);
      }

      /// <summary>
      /// Called when a passphrase is being tried.
      /// </summary>
      public void ReportPassphrase(string keyName, string keyId, string[] passwords)
      {
        // Unlike the other event methods this writes no state log row. The password list goes only
        // to the listener and never into the message.
        TextBuilder logBuffer = new TextBuilder();
        TextBuilder strBuffer = new TextBuilder();


        strBuffer.C("Trying passphrase for key(");
        strBuffer.q(keyName);
        strBuffer.q(", id=");
        strBuffer.q(keyId);
        strBuffer.q(")");

        OnWarning(strBuffer.E());

        logBuffer.C(keyId);
        PgpUtility.TrimBuffer(logBuffer);

        NotifyPassphrase(keyName, logBuffer.E(), passwords);
      }
      
      /// <summary>
      /// Called when a subkey has been found.
      /// </summary>
      public void LogSubkey(string keyName, string keyId, string publicKeyAlgorithm, int keyBitLength,
        string curveName, int keyFlags, string keyUsage, string creationTime, string expirationTime,
        bool isRevoked)
      {
        TextBuilder logBuffer = new TextBuilder();
        StringList values = new StringList();
        TextBuilder strBuffer = new TextBuilder();


        // The labels follow the parameters: keyName is shown as the key id and keyId as the
        // fingerprint, matching what OnKeyData passes in.
        strBuffer.C("Found a subkey. Key id is \"");
        strBuffer.q(keyName);
        strBuffer.q("\", fingerprint is \"");
        strBuffer.q(keyId);
        strBuffer.q("\", public key algorithm is \"");
        strBuffer.q(publicKeyAlgorithm);
        strBuffer.q("\", key length is \"");
        strBuffer.H(keyBitLength);
        strBuffer.q("\", curve is \"");
        strBuffer.q(curveName);
        strBuffer.q("\", key flags is \"");
        strBuffer.H(keyFlags);
        strBuffer.q("\", key usage is \"");
        strBuffer.q(keyUsage);
        strBuffer.q("\", creation time is \"");
        strBuffer.q(creationTime);
        strBuffer.q("\", expiration time is \"");
        strBuffer.q(expirationTime);
        strBuffer.q("\", revoked is \"");
        strBuffer.q((isRevoked) ? "True" : "False");
        strBuffer.q("\"");
        
        OnWarning(strBuffer.E());
        
        // keyName is the trimmed value because it carries the key id. The untrimmed keyId goes to
        // the listener and the row unchanged.
        logBuffer.C(keyName);
        PgpUtility.TrimBuffer(logBuffer);

        NotifySubkey(logBuffer.E(), keyId, publicKeyAlgorithm, keyBitLength, curveName, keyFlags,
              keyUsage, creationTime, expirationTime, isRevoked);
        
        values.Add(logBuffer.E());
        values.Add(keyId);
        values.Add(publicKeyAlgorithm);
        values.AddInt(keyBitLength);
        values.Add(curveName);
        values.AddInt(keyFlags);
        values.Add(creationTime);
        values.Add(expirationTime);
        values.Add((isRevoked) ? "True" : "False");

        printPreferenceList(values);
      }

      /// <summary>
      /// Builds a line starting with Error[, then the code, then ]: and the description, and logs
      /// it through OnKeyRemoved at level 1 or above. The same pair then goes to NotifyError.
      /// </summary>
      public void ReportError(int errorCode, string errorDescription)
      {
        TextBuilder logBuffer = new TextBuilder();


        logBuffer.C("Error[");
        logBuffer.H(errorCode);
        logBuffer.q("]: ");
        logBuffer.q(errorDescription);
            
        

        OnKeyRemoved(logBuffer.E());

          this.NotifyError(errorCode, errorDescription);
      }

      /// <summary>
      /// Passes an error on to the listener.
      /// </summary>
      public override void NotifyError(int errorCode, string errorDescription)
      {
        // Each Notify method and EmitStatus checks for null, because the constructor leaves
        // m_connectionLock null when no IEditorListener was passed.
        if (m_connectionLock != null)
        {
            m_connectionLock.NV(errorCode, errorDescription);
        }
      }
        
      /// <summary>
      /// Passes signature information on to the listener.
      /// </summary>
      public void NotifySignature(string keyName, string issuerKeyId, string issuerKeyUserId,
          string publicKeyAlgorithm, string curveName, string hashAlgorithm, string creationTime,
          int signatureClass, int signatureValidity)
      {
        if (m_connectionLock != null)
        {
          m_connectionLock.h(keyName, issuerKeyId, issuerKeyUserId, publicKeyAlgorithm, curveName,
              hashAlgorithm, creationTime, signatureClass, signatureValidity);
        }
      }
      
      /// <summary>
      /// Passes a found key on to the listener.
      /// </summary>
      public void NotifyKey(string keyName, string keyId, string fingerprint, bool hasSecretKey,
          string publicKeyAlgorithm, int keyBitLength, string curveName)
      {
        if (m_connectionLock != null)
        {
          m_connectionLock.S(keyName, keyId, fingerprint, hasSecretKey, publicKeyAlgorithm,
              keyBitLength, curveName);
        }
      }
      
      /// <summary>
      /// Passes the passphrases being tried on to the listener.
      /// </summary>
      public void NotifyPassphrase(string keyName, string keyId, string[] passwords)
      {
        if (m_connectionLock != null)
        {
          m_connectionLock.aR(keyName, keyId, passwords);
        }
      }
      
      /// <summary>
      /// Passes a found subkey on to the listener.
      /// </summary>
      public void NotifySubkey(string keyName, string keyId, string publicKeyAlgorithm,
          int keyBitLength, string curveName, int keyFlags, string keyUsage, string creationTime,
          string expirationTime, bool isRevoked)
      {
        if (m_connectionLock != null)
        {
          m_connectionLock.J(keyName, keyId, publicKeyAlgorithm, keyBitLength,
            curveName, keyFlags, keyUsage, creationTime, expirationTime, isRevoked);
        }
      }
      
      /// <summary>
      /// Passes a log message on to the listener.
      /// </summary>
      public void EmitStatus(string text)
      {
        // Every line from OnKeyRemoved, OnWarning, OnError and the dump methods ends here. Without
        // a listener that output is dropped, while m_stateLog rows are still added.
        if (m_connectionLock != null)
        {
          m_connectionLock.bhV(text);
        }
      }

      /// <summary>
      /// Assigned only in the constructor and SetCurrentKey, both of which store a non-null key.
      /// </summary>
      private PgpKeyStore m_currentKey;
      private int m_defaultPublicKeyBitLength;
      private int m_defaultDSAPublicSubKeyBitLength;
      private int m_defaultPublicKeyUsageFlags;
      private int m_subkeyUsageFlags;
      private int m_defaultKeyValidityTime;
      /// <summary>
      /// Threshold for the log methods: 1 by default, 0 silences them all, and 3 or more also
      /// switches the dumps to their full form.
      /// </summary>
      private int m_logLevel;
      private bool m_importAllKeys;
      private bool m_ensureValidDSASignatureHashAlgorithm;
      private bool m_createRsaSubkeyForEncrypt;
      private bool m_allowEmptyPassword;
      private bool m_usernameIsId;
      private int m_revocationCode;
      /// <summary>
      /// Read and written both through the Get and Set methods above and through the
      /// KeySelectionMethod option.
      /// </summary>
      private int m_keySelctionMethod;
      /// <summary>
      /// Checked each time a keyring file getter or setter runs, not when a file name is stored.
      /// </summary>
      private int m_keyringFormat;
      private TextBuilder m_versionHeader = new TextBuilder();
      /// <summary>
      /// Created with the object, so it exists before the constructor body passes this editor to
      /// it.
      /// </summary>
      private KeyStore2 m_keyring = new KeyStore2();
      /// <summary>
      /// Collects the tab-separated rows written by printPreferenceList for signatures, keys and
      /// subkeys.
      /// </summary>
      private TextBuilder m_stateLog = new TextBuilder();
      private TextBuilder m_ringPath = new TextBuilder();
      private TextBuilder m_publicKeySignatureHashAlgorithm = new TextBuilder();
      private TextBuilder m_keyEncryptionAlgorithm = new TextBuilder();
      private TextBuilder m_publicKeyAlgorithm = new TextBuilder();
      private TextBuilder m_publicSubKeyAlgorithm = new TextBuilder();
      private TextBuilder m_curveName = new TextBuilder();
      private TextBuilder m_subkeyCurveName = new TextBuilder();
      private TextBuilder m_publicKeyringFile = new TextBuilder();
      private TextBuilder m_secretKeyringFile = new TextBuilder();
      private TextBuilder m_revocationReason = new TextBuilder();

      /// <summary>
      /// Null unless the constructor's first argument implements IEditorListener. While null, every
      /// forward becomes a no-op.
      /// </summary>
      private IEditorListener m_connectionLock = null;

    }
    
    /// <summary>
    /// Holds a depth counter starting at 0, a packet list and a text builder as public fields, with
    /// no behaviour of its own.
    /// </summary>
    sealed class EditorState : BaseComponent
    {
      public int depth;
      public ItemList packet = new ItemList();

      public TextBuilder text = new TextBuilder();

      public EditorState()
      {
        depth = 0;
      }
    }
}
