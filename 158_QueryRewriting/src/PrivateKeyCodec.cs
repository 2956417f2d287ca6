/*
 * Converts private keys between in-memory RSA, DSA, ECC or ElGamal parameters and a wrapped
 * S-expression text, and adds or removes pass-phrase protection. ParseSexpKey and ParseSexp set
 * keyType, fill the matching parameter struct and collect the tokens of a protected group in
 * protectionParameters. DecryptProtectedKey reads those tokens, derives a key with an S2K
 * specifier, decrypts with AES-CBC, AES-OCB or an OpenPGP CFB packet, and parses the cleartext
 * into the same struct. EncryptProtectedKey refills protectionParameters, which WriteSexpKey then
 * prints. Curve name, flags, protected-at and comments feed both the printed text and the
 * canonical form used for hashing and OCB associated data.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace QueryRewriting {

  /**
   * Reads, writes and protects private keys stored as S-expressions.
   */
  internal sealed class PrivateKeyCodec : AsnCodecBase  {
    /// <summary>
    /// Key type codes kept in keyType. A value of 0 means no key type has been recognized; the
    /// constructor, ResetState and ImportKeyObject all set 0 before a type is chosen.
    /// </summary>
    const int RSA = 1;
    const int DSA = 2;
    const int ECC = 3;
    const int ELGAMAL = 4;

    /// <summary>
    /// Protection modes kept in protectionMode. DecryptProtectedKey sets it from the mode name it
    /// reads. EncryptProtectedKey maps PROTECTION_OPENPGP_NATIVE back to PROTECTION_AES_CBC.
    /// AppendProtection picks its output layout by comparing against PROTECTION_OPENPGP_NATIVE.
    /// </summary>
    const int PROTECTION_AES_CBC = 0;
    const int PROTECTION_AES256_CBC = 1;
    const int PROTECTION_AES_OCB = 2;
    const int PROTECTION_OPENPGP_NATIVE = 3;

    /// <summary>
    /// Algorithm numbers accepted by LoadOpenPgpNativeFields for ECC keys. Each maps to the
    /// upper-case name stored in the protection list, and any other number for an ECC key throws
    /// error 112.
    /// </summary>
    const int ALGORITHM_ECDH = 18;
    const int ALGORITHM_ECDSA = 19;
    const int ALGORITHM_EDDSA = 22;
    const int ALGORITHM_X25519 = 25;
    const int ALGORITHM_X448 = 26;
    const int ALGORITHM_ED25519 = 27;
    const int ALGORITHM_ED448 = 28;

    /// <summary>
    /// Curve codes stored in eccKey.fha. SetKeyParameter maps curve names read from text to these
    /// codes, and RefreshCurveName maps them back to the names written out. An fha value outside
    /// this list leaves curveName without a name when writing.
    /// </summary>
    const int CURVE_P256 = 0;
    const int CURVE_P384 = 1;
    const int CURVE_P521 = 2;
    const int CURVE_ED25519 = 3;
    const int CURVE_ED448 = 4;
    const int CURVE_X25519 = 5;
    const int CURVE_X448 = 6;
    const int CURVE_SECP160K1 = 7;
    const int CURVE_SECP192K1 = 8;
    const int CURVE_SECP224K1 = 9;
    const int CURVE_SECP256K1 = 10;
    const int CURVE_BRAINPOOLP256R1 = 14;
    const int CURVE_BRAINPOOLP384R1 = 16;
    const int CURVE_BRAINPOOLP512R1 = 17;

    /** RSA parameters. */
    RSAParameters rsaKey;
    /** DSA parameters. */
    DSAParameters dsaKey;
    /** ELGAMAL parameters. */
    ElGamalKey elgamalKey;
    /** ECC parameters. */
    EcKeyParameters eccKey;

    /** Key type. */
    int keyType;
    /** Key protection mode. */
    int protectionMode;
    /** Creation or last time used. */
    long creationTime;

    /** List of key protection parameters. */
    List<byte[]> protectionParameters = new List<byte[]>();

    /** Comments. */
    StringList commentNames = new StringList();
    /// <summary>
    /// Parallel to commentNames: entry i of both lists forms one (name value) pair for an
    /// unrecognized attribute. AddComment, ResetState, ImportKeyObject, RefreshCurveName and
    /// CopyFrom touch both lists together, and AppendAttributes and BuildCanonicalKey read them by
    /// the same index.
    /// </summary>
    StringList commentValues = new StringList();

    /** Curve name. */
    TextBuffer curveName = new TextBuffer();

    /** Flags. */
    TextBuffer flags = new TextBuffer();

    /** Private key file name. */
    TextBuffer keyFileName = new TextBuffer();

    /** Private key protected-at. */
    TextBuffer protectedAt = new TextBuffer();

    /**
     * Constructor.
     */
    public PrivateKeyCodec() {
      // Starts in the same state ResetState leaves: no key type, PROTECTION_AES_CBC as the mode,
      // and no fixed creation time, so FormatTimestamp uses the CryptoUtil.iD() value.
      keyType = 0;
      protectionMode = PROTECTION_AES_CBC;
      creationTime = 0;
    }

    /**
     * Return the key type.
     * @return the key type
     */
    public int GetKeyKind() {
      // Returns RSA, DSA, ECC or ELGAMAL (1 to 4). It returns 0 when nothing was imported or the
      // imported object had an unrecognized type.
      int kind = keyType;
      return kind;
    }

    /**
     * Set the protection mode.
     * @param protection
     *   the protection mode
     */
    public void SetProtectionMode(int protection) {
      // The mode is only stored. It takes effect on the next EncryptProtectedKey or WriteSexpKey,
      // and a later DecryptProtectedKey overwrites it with the mode found in the key.
      protectionMode = protection;
    }

    /**
     * Copy the RSA parameters.
     * @param rsaParameters
     *   receives the RSA parameters
     */
    public void ExportRsaParameters(ref RSAParameters rsaParameters) {
      // The values are meaningful only when keyType is RSA. For a protected key the private
      // members stay unset until DecryptProtectedKey has run, because parsing only fills n and e
      // before the protected group.
      CopyRsa(rsaKey, ref rsaParameters);
    }

    /**
     * Copy the DSA parameters.
     * @param dsaParameters
     *   receives the DSA parameters
     */
    public void ExportDsaParameters(ref DSAParameters dsaParameters) {
      CopyDsa(dsaKey, ref dsaParameters);
    }

    /**
     * Copy the ECC parameters.
     * @param eccParameters
     *   receives the ECC parameters
     */
    public void ExportEccKey(ref EcKeyParameters eccParameters) {
      // CopyEcc assigns fha first and then tests the target, so only the members belonging to that
      // kind of curve are filled.
      CopyEcc(eccKey, ref eccParameters);
    }

    /**
     * Copy the ELGAMAL parameters.
     * @param elgamalParameters
     *   receives the ELGAMAL parameters
     */
    public void ExportElGamalKey(ref ElGamalKey elgamalParameters) {
      CopyElGamal(elgamalKey, ref elgamalParameters);
    }

    /**
     * Set the Unix timestamp when the key was created or last time used.
     * @param timeStamp
     *   creation or last time used date
     */
    public void SetCreationTime(long timeStamp) {
      // FormatTimestamp uses a positive value for the Created line and the protected-at stamp.
      // Zero or a negative value makes it use the CryptoUtil.iD() value instead.
      creationTime = timeStamp;
    }

    /// <summary>
    /// Runs before every parse, so earlier protection tokens (List.Clear) and the numeric fields
    /// start over. keyFileName is not touched, which matters because ImportFromText stores it just
    /// before ParseSexpKey calls this method, and error messages quote it later. The rsaKey,
    /// dsaKey, eccKey and elgamalKey structs are also not touched here; ParseSexp replaces only the
    /// struct that matches the algorithm it reads.
    /// </summary>
    public void ResetState() {
      protectionParameters.Clear();
      commentNames.B();
      protectedAt.v();
      commentValues.B();
      curveName.v();
      flags.v();
      keyType = 0;
      protectionMode = PROTECTION_AES_CBC;
      creationTime = 0;
    }

    /**
     * Read a private key from a file.
     *
     * @param fileName
     *   the private key file
     * @throws As4Exception
     *   if format is incorrect
     */
    public void ImportFromText(string fileName) {
      TextBuffer rgo = new TextBuffer();
      // The name is stored before parsing so that DecryptProtectedKey and DecryptOpenPgpNative can
      // name the file in their error messages.
      keyFileName.k(fileName);
      CryptoUtil.ie(fileName, rgo);
      ParseSexpKey(rgo.M(), rgo.q());
    }

    /**
     * Read a private key from the data buffer.
     *
     * @param key
     *   the data buffer
     * @param length
     *   the data length
     * @throws As4Exception
     *   if format is incorrect
     */
    public void ParseSexpKey(byte[] key, int length) {
      // Starts from ResetState, so protection tokens from a previously parsed key cannot carry
      // over into this one.
      ResetState();

      int b = 0;
      while (key[b] == ' ')
        b++;

      // Text that does not open with '(' is taken as header lines of the form name: value. The
      // characters of the current line up to an unescaped colon collect in keyStart, which starts
      // over at each newline. When keyStart.IB("key") accepts the collected name, the scan stops
      // just past that colon and the S-expression is parsed from there. A colon preceded by a
      // backslash is kept as part of the name. Colons on other lines do not stop the scan.
      if (key[b] != '(') {
        // Skip the header lines up to the "key" attribute.
        TextBuffer keyStart = new TextBuffer();
        while (b < length) {
          byte c = key[b];
          if ((c == ':') && (b > 0) && (key[b - 1] != '\\')) {
            if (keyStart.IB("key")) {
              b++;
              break;
            }
          }
          else if (c == '\n')
            keyStart.v();
          else
            keyStart.M(c);
          b++;
        }
      }

      // Only the bytes after the header are passed: length - b bytes starting at index b.
      ParseSexp(key, b, length - b);
    }

    /**
     * Decrypt the protected private key.
     * @param passPhrase
     *   the pass phrase
     * @throws As4Exception
     *   if the protection is not supported or decrypting failed.
     */
    public void DecryptProtectedKey(string passPhrase) {
      TextBuffer message = new TextBuffer();
      int count = protectionParameters.Count;
      // With no protection tokens the key was stored in clear. The call then succeeds only when
      // CryptoUtil.iH accepts the pass phrase; otherwise it reports error 148.
      if (count == 0) {
        if (CryptoUtil.iH(passPhrase))
          return;
        throw new As4Exception(148, "The key is not protected with passphrase.");
      }

      // At this point count is between 1 and 5. Slot 0 therefore exists for the message, but the
      // six slots for mode, hash, salt, count, IV and ciphertext cannot all be present.
      if (count < 6) {
        message.k("Unsupported key protection parameters. Parameter count: ");
        message.N(count);
        message.B(". Encryption mode: ");
        message.A(protectionParameters[0]);
        message.B(". Private key file: ");
        message.B(keyFileName.L());
        throw new As4Exception(148, message.L());
      }

      // For a parsed key the list is the token stream of the protected group. For (protected
      // openpgp-s2k3-sha1-aes-cbc ((sha1 #salt# "count")#iv#)#data#) it is [mode, sha1, salt,
      // count, iv, data]. The openpgp-native branch is taken before the hash check because its
      // tokens follow a different layout, which DecryptOpenPgpNative reads itself.
      string mode = StringHelper.qu(protectionParameters[0]);
      string hashName = StringHelper.qu(protectionParameters[1]);
      if (mode.Equals("openpgp-native")) {
        protectionMode = PROTECTION_OPENPGP_NATIVE;
        DecryptOpenPgpNative(passPhrase);
        return;
      }

      int hashAlgorithm;
      // Only SHA-1 is accepted. It becomes hash id 2 for the S2K specifier, the same id
      // EncryptProtectedKey passes when it protects a key.
      if (hashName.Equals("sha1"))
        hashAlgorithm = 2;
      else {
        message.k("Unsupported key protection hash algorithm: ");
        message.B(hashName);
        message.B(". Encryption mode: ");
        message.B(mode);
        message.B(". Private key file: ");
        message.B(keyFileName.L());
        throw new As4Exception(148, message.L());
      }

      ByteBuffer salt = new ByteBuffer();
      ByteBuffer ivector = new ByteBuffer();
      ByteBuffer encryptedData = new ByteBuffer();
      // Salt, IV and ciphertext may be #hex# atoms or raw bytes; AppendDecodedValue handles both
      // through DecodeHexValue. The count must be decimal text. int.Parse throws FormatException
      // for anything else, and this happens before the try block below, so that exception is not
      // rewrapped.
      byte[] value = protectionParameters[2];
      AppendDecodedValue(value, value.Length, salt);
      int iterations = int.Parse(StringHelper.qu(protectionParameters[3]));
      value = protectionParameters[4];
      AppendDecodedValue(value, value.Length, ivector);
      value = protectionParameters[5];
      AppendDecodedValue(value, value.Length, encryptedData);

      ByteBuffer key = new ByteBuffer();
      // Uses S2K type 3 with the stored salt and count. The derived key length follows the mode
      // name: 128 bits for the OCB and aes-cbc names, 256 bits for the aes256 name.
      StringToKeySpecifier s2k = new StringToKeySpecifier();
      s2k.SetWithSalt(3, hashAlgorithm, iterations, salt.u(), salt.D());
      TextBuffer cleartext = new TextBuffer();
      // Every failure inside the try block, including an unknown mode name or a cipher error, is
      // rethrown as error 148. The file name is added when one is known.
      try {
        if (mode.Equals("openpgp-s2k3-ocb-aes")) {
          protectionMode = PROTECTION_AES_OCB;
          s2k.DeriveKey(key, passPhrase, 128);
          DecryptOcb(key, ivector, encryptedData, cleartext);
        }
        else if (mode.Equals("openpgp-s2k3-sha1-aes-cbc")) {
          protectionMode = PROTECTION_AES_CBC;
          s2k.DeriveKey(key, passPhrase, 128);
          DecryptCbc(7, key, ivector, encryptedData, cleartext);
        }
        else if (mode.Equals("openpgp-s2k3-sha1-aes256-cbc")) {
          protectionMode = PROTECTION_AES256_CBC;
          s2k.DeriveKey(key, passPhrase, 256);
          DecryptCbc(9, key, ivector, encryptedData, cleartext);
        }
        else
          throw new As4Exception(148, "Unsupported key protection mode.");
      }
      catch (Exception e) {
        message.k("Cannot decrypt private key");
        if (keyFileName.q() > 0) {
          message.B(" file ");
          message.B(keyFileName.L());
        }
        message.B(": ");
        message.B(As4Exception.t(e));
        throw new As4Exception(148, message.L());
      }

      // The plaintext built by BuildPrivateKeyData starts with "(((1:", so a result shorter than
      // 12 bytes or lacking three leading brackets is reported as error 122. DecryptCbc uses
      // PaddingMode.None, so the CBC step itself cannot tell that a pass phrase was wrong; for CBC
      // keys, this check is where a wrong pass phrase shows up.
      if (!((cleartext.q() >= 12) && (cleartext.JN(0) == '(') && (cleartext.JN(1) == '(') && (cleartext.JN(2) == '(')))
        throw new As4Exception(122, CryptoUtil.iK(122));

      // ParseSexp runs on the cleartext without ResetState. The public values and protection
      // tokens from the first parse are kept, and the private atoms such as d, p, q and u are
      // added from the depth-3 groups under the triple bracket.
      ParseSexp(cleartext.M(), 0, cleartext.q());
    }

    /**
     * Encrypt the private key with the pass phrase.
     * @param passPhrase
     *   the pass phrase; the key is left unprotected if it is empty
     * @throws As4Exception
     *   if encrypting failed.
     */
    public void EncryptProtectedKey(string passPhrase) {
      // Keys read in openpgp-native form are re-protected with PROTECTION_AES_CBC, and so is any
      // key when FIPS mode is on. cbcMode then chooses a 16-byte IV for CBC or a 12-byte nonce for
      // OCB. It also decides whether a SHA-1 hash is placed inside the plaintext.
      int keyProtection = protectionMode;
      if ((keyProtection == PROTECTION_OPENPGP_NATIVE) || EmptyArrays.isFipsEnabled)
        keyProtection = PROTECTION_AES_CBC;

      bool cbcMode = (keyProtection == PROTECTION_AES_CBC) || (keyProtection == PROTECTION_AES256_CBC);

      // Curve name and flags are rebuilt from eccKey.fha before anything feeds BuildCanonicalKey.
      // The canonical form is hashed into the CBC plaintext and used as OCB associated data, so it
      // must carry the same names WriteSexpKey will print.
      RefreshCurveName();

      // A null or empty pass phrase removes protection. The next WriteSexpKey then emits a plain
      // private-key with the private values in the text.
      if ((passPhrase == null) || (passPhrase.Length <= 0))
        protectionParameters.Clear();
      else {
        // UpdateProtectedAt runs after RefreshCurveName, which also acts on protectedAt. The new
        // stamp is therefore what both BuildCanonicalKey and AppendAttributes see.
        UpdateProtectedAt();

        byte[] salt = new byte[8];
        byte[] ivector;
        if (cbcMode)
          ivector = new byte[16];
        else
          ivector = new byte[12];

        // This count is passed to the S2K specifier and stored as decimal text in slot 3, so
        // DecryptProtectedKey reads back the same value.
        int count = 7695360;

        Platform.P(salt, 0, salt.Length);
        Platform.P(ivector, 0, ivector.Length);

        ByteBuffer privateKeyData = new ByteBuffer();
        // For CBC the plaintext carries its own SHA-1 hash of the full canonical key. OCB omits
        // it, because its tag over the ciphertext and associated data checks the result.
        BuildPrivateKeyData(privateKeyData, cbcMode);

        // CBC runs with PaddingMode.None, so the plaintext is extended to a multiple of 16 bytes.
        // For example, 83 bytes leave a remainder of 3, so 13 bytes from Platform.HG(13) are
        // appended, giving 96.
        if (cbcMode) {
          if (privateKeyData.D() % 16 != 0)
            privateKeyData.t(Platform.HG(16 - privateKeyData.D() % 16));
        }

        ByteBuffer key = new ByteBuffer();
        StringToKeySpecifier s2k = new StringToKeySpecifier();
        s2k.SetWithSalt(3, 2, count, salt, salt.Length);

        // Encrypt the data.
        TextBuffer encryptedData = new TextBuffer();
        try {
          s2k.DeriveKey(key, passPhrase, keyProtection == PROTECTION_AES256_CBC ? 256 : 128);
          if (cbcMode) {
            int cipherMode = (keyProtection == PROTECTION_AES256_CBC) ? 9 : 7;     // AES256 / AES128
            EncryptCbc(cipherMode, key, ivector, privateKeyData, encryptedData);
          }
          else
            EncryptOcb(key, ivector, privateKeyData, encryptedData);
        }
        catch (Exception e) {
          // Any derivation or cipher failure is rethrown as As4Exception. protectionParameters is
          // replaced only after success, so a failed call keeps the previous protection list.
          throw new As4Exception(e);
        }

        // The slot order matches what DecryptProtectedKey reads: mode name, hash name, salt, count
        // text, IV or nonce, then ciphertext. Salt and IV are stored as raw bytes, and
        // AppendProtection writes them as #hex# atoms.
        protectionParameters.Clear();
        if (keyProtection == PROTECTION_AES256_CBC)
          protectionParameters.Add(StringHelper.qL(""));
        else if (keyProtection == PROTECTION_AES_OCB)
          protectionParameters.Add(StringHelper.qL("openpgp-s2k3-ocb-aes"));
        else
          protectionParameters.Add(StringHelper.qL("openpgp-s2k3-sha1-aes-cbc"));
        protectionParameters.Add(StringHelper.qL("sha1"));
        protectionParameters.Add(salt);
        protectionParameters.Add(StringHelper.qL("" + count));
        protectionParameters.Add(ivector);
        protectionParameters.Add(encryptedData.M());
      }
    }

    /// <summary>
    /// Builds the list in the layout AppendProtection reads for openpgp-native output: [0] mode,
    /// [1] version, [2] algorithm name, [3] secret key data, [4] checksum, [5] S2K usage, [6]
    /// cipher name, [7] IV, [8] S2K type, [9] hash name, [10] salt, [11] count. A parsed
    /// openpgp-native key produces a different, token-stream layout, which DecryptOpenPgpNative
    /// expects. ImportKeyObject runs first, so keyType and the public values are set before the
    /// algorithm name is chosen.
    /// </summary>
    public void LoadOpenPgpNativeFields
      (int version,
      int algorithm,
      object publicKey,
      byte[] checksum,
      int s2kUsage,
      int symmetricAlgorithm,
      byte[] initVector,
      StringToKeySpecifier s2k,
      byte[] secretKeyData) {

      SetProtectionMode(PROTECTION_OPENPGP_NATIVE);
      ImportKeyObject(publicKey);
      protectionParameters.Clear();
      protectionParameters.Add(StringHelper.qr("openpgp-native"));
      protectionParameters.Add(StringHelper.qr("" + version));
      if (this.keyType == RSA)
        protectionParameters.Add(StringHelper.qr("RSA"));
      else if (this.keyType == DSA)
        protectionParameters.Add(StringHelper.qr("DSA"));
      else if (this.keyType == ELGAMAL)
        protectionParameters.Add(StringHelper.qr("ELG"));
      else if (this.keyType == ECC) {
        if (algorithm == ALGORITHM_ECDH)
          protectionParameters.Add(StringHelper.qr("ECDH"));
        else if (algorithm == ALGORITHM_ECDSA)
          protectionParameters.Add(StringHelper.qr("ECDSA"));
        else if (algorithm == ALGORITHM_EDDSA)
          protectionParameters.Add(StringHelper.qr("EDDSA"));
        else if (algorithm == ALGORITHM_X25519)
          protectionParameters.Add(StringHelper.qr("X25519"));
        else if (algorithm == ALGORITHM_X448)
          protectionParameters.Add(StringHelper.qr("X448"));
        else if (algorithm == ALGORITHM_ED25519)
          protectionParameters.Add(StringHelper.qr("ED25519"));
        else if (algorithm == ALGORITHM_ED448)
          protectionParameters.Add(StringHelper.qr("ED448"));
        else
          throw new As4Exception(112, "Unsupported ECC algorithm.");
      }
      protectionParameters.Add(secretKeyData);
      // A checksum of exactly two bytes is turned into a number through StringHelper.qM and qn and
      // stored in decimal. Anything else, including null, is stored as "0".
      if ((checksum == null) || (checksum.Length != 2))
        protectionParameters.Add(StringHelper.qr("0"));
      else {
        long value = StringHelper.qn(StringHelper.qM(checksum));
        protectionParameters.Add(StringHelper.qr("" + value));
      }
      // S2K usage octets 0, 254, 255 and 253 become none, sha1, checksum and aead. Any other value
      // is stored as an empty name.
      string usage = "";
      if (s2kUsage == 0)
        usage = "none";
      else if (s2kUsage == 254)
        usage = "sha1";
      else if (s2kUsage == 255)
        usage = "checksum";
      else if (s2kUsage == 253)
        usage = "aead";
      protectionParameters.Add(StringHelper.qr(usage));
      string algo = CryptoUtil.NK(symmetricAlgorithm);
      // The name "AES128" is written as "AES". DecryptOpenPgpNative turns "AES" back into "AES128"
      // before it looks up the cipher.
      if (algo.Equals("AES128"))
        algo = "AES";
      protectionParameters.Add(StringHelper.qr(algo));
      protectionParameters.Add(initVector);
      // S2K type, hash name, salt and count come from the specifier, so a later decryption can
      // repeat the same derivation.
      protectionParameters.Add(StringHelper.qr("" + s2k.GetS2kType()));
      protectionParameters.Add(StringHelper.qr(CryptoUtil.NV(s2k.GetHashAlgorithm())));
      protectionParameters.Add(s2k.GetSalt());
      protectionParameters.Add(StringHelper.qr("" + s2k.GetCount()));
    }

    /// <summary>
    /// Writes Key: (private-key (rsa (n #..#)(e #..#)(d #..#)(p #..#)(q #..#)(u #..#))) followed by
    /// a Created line, broken into lines of at most 71 characters by AppendWrapped. For a protected
    /// key only the public values are written. AppendProtection then closes the last public atom
    /// with ")(protected " and supplies its group's closing bracket. The final "))" closes the
    /// algorithm group and the outer group, after AppendAttributes has added protected-at and
    /// comments inside the algorithm group.
    /// </summary>
    public void WriteSexpKey(ByteBuffer encodedKey) {
      TextBuffer tmpStr = new TextBuffer();

      encodedKey.G();

      bool protectedKey = protectionParameters.Count > 0;
      if (protectedKey)
        AppendWrapped("Key: (protected-private-key (", encodedKey, true);
      else
        AppendWrapped("Key: (private-key (", encodedKey, true);

      if (keyType == RSA) {
        AppendWrapped("rsa (n ", encodedKey, true);
        this.AppendHexUnsigned(rsaKey.Modulus, tmpStr, encodedKey);
        AppendWrapped(")(e ", encodedKey, true);
        this.AppendHexUnsigned(rsaKey.Exponent, tmpStr, encodedKey);
        if (protectedKey)
          this.AppendProtection(tmpStr, encodedKey);
        else {
          AppendWrapped(")(d ", encodedKey, true);
          this.AppendHexUnsigned(rsaKey.D, tmpStr, encodedKey);
          AppendWrapped(")(p ", encodedKey, true);
          this.AppendHexUnsigned(rsaKey.P, tmpStr, encodedKey);
          AppendWrapped(")(q ", encodedKey, true);
          this.AppendHexUnsigned(rsaKey.Q, tmpStr, encodedKey);
          AppendWrapped(")(u ", encodedKey, true);
          this.AppendHexUnsigned(rsaKey.InverseQ, tmpStr, encodedKey);
          AppendWrapped(")", encodedKey, true);
        }
      }
      else if (keyType == DSA) {
        AppendWrapped("dsa (p ", encodedKey, true);
        this.AppendHexUnsigned(dsaKey.P, tmpStr, encodedKey);
        AppendWrapped(")(q ", encodedKey, true);
        this.AppendHexUnsigned(dsaKey.Q, tmpStr, encodedKey);
        AppendWrapped(")(g ", encodedKey, true);
        this.AppendHexUnsigned(dsaKey.G, tmpStr, encodedKey);
        AppendWrapped(")(y ", encodedKey, true);
        this.AppendHexUnsigned(dsaKey.Y, tmpStr, encodedKey);
        if (protectedKey)
          this.AppendProtection(tmpStr, encodedKey);
        else {
          AppendWrapped(")(x ", encodedKey, true);
          this.AppendHexUnsigned(dsaKey.X, tmpStr, encodedKey);
          AppendWrapped(")", encodedKey, true);
        }
      }
      else if (keyType == ECC) {
        AppendWrapped("ecc (curve ", encodedKey, true);
        // AppendToken quotes the curve name when it holds a space, as in NIST P-256, because
        // ParseSexp splits unquoted text at spaces.
        AppendToken(curveName.L(), encodedKey, false);

        if (flags.q() > 0) {
          AppendWrapped(")(flags ", encodedKey, true);
          AppendWrapped(flags.L(), encodedKey, true);
        }

        AppendWrapped(")(q ", encodedKey, true);
        // When eccKey.KD() or Ko() is true, q is written as the byte 0x40 followed by eccKey.p,
        // and ParseEccPoint strips that byte again when the length matches. Otherwise the point
        // bytes come from eccKey.t(false). BuildCanonicalKey and AppendProtection make the same
        // choice, so all three forms agree.
        bool cv25519 = this.eccKey.KD() || this.eccKey.Ko();
        TextBuffer q = new TextBuffer();
        if (cv25519) {
          q.M((byte) 0x40);
          q.A(this.eccKey.p);
        }
        else {
          byte[] ba = this.eccKey.t(false);
          q.A(ba);
        }
        AppendHex(q.M(), tmpStr, encodedKey);

        if (protectedKey)
          this.AppendProtection(tmpStr, encodedKey);
        else {
          AppendWrapped(")(d ", encodedKey, true);
          // The private scalar comes from eccKey.e or eccKey.fgy under the same test that
          // SetEccPrivateValue uses.
          if (cv25519)
            AppendHex(this.eccKey.e, tmpStr, encodedKey);
          else
            AppendHex(this.eccKey.fgy, tmpStr, encodedKey);
          AppendWrapped(")", encodedKey, true);
        }
      }
      else if (keyType == ELGAMAL) {
        AppendWrapped("elg (p ", encodedKey, true);
        this.AppendHexUnsigned(elgamalKey.o, tmpStr, encodedKey);
        AppendWrapped(")(g ", encodedKey, true);
        this.AppendHexUnsigned(elgamalKey.S, tmpStr, encodedKey);
        AppendWrapped(")(y ", encodedKey, true);
        this.AppendHexUnsigned(elgamalKey.C, tmpStr, encodedKey);
        if (protectedKey)
          this.AppendProtection(tmpStr, encodedKey);
        else {
          AppendWrapped(")(x ", encodedKey, true);
          this.AppendHexUnsigned(elgamalKey.y, tmpStr, encodedKey);
          AppendWrapped(")", encodedKey, true);
        }
      }

      AppendAttributes(tmpStr, encodedKey);
      AppendWrapped("))", encodedKey, true);
      // After the key text come a newline and a Created line. Its timestamp comes from
      // FormatTimestamp, so it shows creationTime or the CryptoUtil.iD() value.
      encodedKey.A('\n');
      tmpStr.v();
      this.FormatTimestamp(tmpStr);
      encodedKey.W("Created: ");
      encodedKey.W(tmpStr.L());
      encodedKey.A('\n');
    }

    /**
     * Set the private key.
     * @param privateKey
     *   the new private key
     */
    public void ImportKeyObject(object privateKey) {
      // keyType and the comment lists are reset first. An object of any other type therefore
      // leaves keyType at 0, and WriteSexpKey then writes no algorithm group.
      keyType = 0;
      commentNames.B();
      commentValues.B();

      if (privateKey is RSAParameters) {
        keyType = RSA;
        RSAParameters rsaParameters = (RSAParameters) privateKey;
        rsaKey = new RSAParameters();
        CopyRsa(rsaParameters, ref rsaKey);
      }
      else if (privateKey is DSAParameters) {
        keyType = DSA;
        DSAParameters dsaParameters = (DSAParameters) privateKey;
        dsaKey = new DSAParameters();
        CopyDsa(dsaParameters, ref dsaKey);
      }
      else if (privateKey is EcKeyParameters) {
        keyType = ECC;
        EcKeyParameters eccParameters = (EcKeyParameters) privateKey;
        this.eccKey = new EcKeyParameters();
        CopyEcc(eccParameters, ref eccKey);
        // For keys where eccKey.Ko() or KD() is true, the flags atom is chosen here. It is
        // "djb-tweak" when eccKey.B() or W() is true, after StringHelper.Xq has been applied to
        // eccKey.e, and "eddsa" otherwise. SetKeyParameter applies Xq again when it reads d with
        // the djb-tweak flag, so both directions take the same step.
        if (eccKey.Ko() || eccKey.KD()) {
          if (eccKey.B() || eccKey.W()) {
            StringHelper.Xq(eccKey.e);  // Normalize the key.
            flags.k("djb-tweak");
          }
          else
            flags.k("eddsa");
        }
        else
          flags.v();
      }
      else if (privateKey is ElGamalKey) {
        // The FIPS check comes before keyType is set, so a rejected ElGamal key leaves keyType at
        // 0.
        if (EmptyArrays.isFipsEnabled)
          throw new As4Exception(109, "ElGamal is not a FIPS compliant algorithm.");
        keyType = ELGAMAL;
        ElGamalKey elgamalParameters = (ElGamalKey) privateKey;
        elgamalKey = new ElGamalKey();
        CopyElGamal(elgamalParameters, ref elgamalKey);
      }
    }

    /// <summary>
    /// A single-pass state machine over the bytes. Token text builds up in keyString from quoted
    /// strings with escapes, from length-prefixed atoms N:bytes, or from plain characters. A token
    /// is acted on when ')', ':', a space or a closing quote ends it. depth counts open brackets,
    /// and tokenDepth is the level a token belongs to: names sit at 1 (private-key), 2 (algorithm)
    /// and 3 (parameters such as n, curve or protected). Parsing ends at the bracket that brings
    /// depth back to 0.
    /// </summary>
    void ParseSexp(byte[] b, int offset, int length) {
      int index = offset;
      while (b[index] == ' ')
        index++;

      if (b[index] != '(')
        throw new As4Exception(148, "Cannot decode private key.");

      byte c = 0; // Last character in key.
      ByteBuffer keyString = new ByteBuffer();
      TextBuffer message = new TextBuffer();
      TextBuffer tokenName = new TextBuffer();
      int depth = 0;  // ( - count
      int tokenDepth = 0;  // ( count of last string
      // TOKEN expects a name after '('. VALUE means the name is complete. SECTION collects the
      // values that follow a name. PROTECTION sends every token in the protected group to
      // protectionParameters until that group closes.
      const int TOKEN = 0;
      const int VALUE = 1;
      const int SECTION = 2;
      const int PROTECTION = 3;

      int state = TOKEN;
      while (index < (offset + length)) {
        byte previous = c;
        c = b[index];
        index++;

        // Quoted text runs to the next unescaped quote; after a backslash, AppendEscapedChar
        // handles the next byte. The closing quote then falls through to the token handling below,
        // so "count" inside a protected group becomes its own token.
        if (c == '"') {
          bool quotedString = false;
          while (index < (offset + length)) {
            c = b[index];
            index++;
            if (c == '"')
              break;

            if (quotedString) {
              AppendEscapedChar(c, keyString);
              quotedString = false;
            }
            else if (c == '\\') {
              quotedString = true;
            }
            else
              keyString.N(c);
          }
        }
        else if (c == ':') {
          // keyString.x() supplies valueLength, and that many bytes from b go to keyString.E and
          // are skipped over. The bytes of the atom are therefore never scanned for brackets,
          // quotes or spaces, which the binary decrypted plaintext needs.
          int valueLength = keyString.x();
          keyString.E(b, index, valueLength);
          index += valueLength;
          if (state == TOKEN)
            state = VALUE;
        }
        else if (c == '(') {
          // A new group starts with its name, so the state returns to TOKEN. The exception is
          // inside the protected group, where nested lists such as ((sha1 ...) must keep feeding
          // protectionParameters. No token is processed at an opening bracket.
          depth++;
          tokenDepth = depth;
          if (state != PROTECTION)
            state = TOKEN;
          continue;
        }
        else if (c == ')') {
          // tokenDepth is taken before the decrement, so a value ended by ')' is credited to the
          // group it sits in. For (n #00AB#) at depth 3, the value is handled with tokenDepth 3.
          tokenDepth = depth;
          depth--;
        }
        else if (c == ' ') {
          // AppendLineBreak starts each continuation line with one space, or with two when it
          // moved a trailing blank down. The first space after a newline is dropped so wrapped
          // atoms join up again, unless a '(' follows. A second space still separates tokens,
          // because previous is then a space rather than a newline.
          if (previous == '\n' && index < (offset + length) && b[index] != '(')
            continue;

          if (state == TOKEN)
            state = VALUE;
        }
        else {
          // Line breaks inside a token are ignored, so hex strings that AppendWrapped split across
          // lines come back as one value.
          if ((c == '\r') || (c == '\n'))
            continue;
          keyString.N(c);
          continue;
        }

        // Trace for (private-key (rsa (n #00AB#)...: "private-key" ends at a space in VALUE state
        // at depth 1 and is accepted. "rsa" at depth 2 sets keyType and a fresh rsaKey. "n" at
        // depth 3 becomes tokenName and moves the state to SECTION. "#00AB#", ended by ')', then
        // goes to SetKeyParameter as the value of n.
        if (keyString.D() > 0) { // keyStringLength
          if (state == VALUE) {
            keyString.i();
            if (tokenDepth == 1) {
              // Both key forms are accepted as they are. Any other name at depth 1 throws error
              // 148.
              if (keyString.G("private-key")) {
              }
              else if (keyString.G("protected-private-key")) {
              }
              else {
                message.k("Private key format ");
                message.B(keyString.r());
                message.B("is not supported.");
                throw new As4Exception(148, message.L());
              }
            }
            else if (tokenDepth == 2) {  // Key algorithms
              // An unknown algorithm name at depth 2 is not rejected. keyType keeps its value, and
              // SetKeyParameter later routes parameters by that value.
              if (keyString.G("rsa")) {
                keyType = RSA;
                rsaKey = new RSAParameters();
              }
              else if (keyString.G("dsa")) {
                keyType = DSA;
                dsaKey = new DSAParameters();
              }
              else if (keyString.G("ecc")) {
                keyType = ECC;
                eccKey = new EcKeyParameters();
              }
              else if (keyString.G("elg")) {
                // ElGamal is refused under FIPS, as it is in ImportKeyObject and CopyFrom.
                if (EmptyArrays.isFipsEnabled)
                  throw new As4Exception(109, "ElGamal is not a FIPS compliant algorithm.");
                keyType = ELGAMAL;
                elgamalKey = new ElGamalKey();
              }
            }
            else if (tokenDepth == 3) {
              // A "protected" name at depth 3 switches to PROTECTION. From then on, tokens go to
              // protectionParameters instead of SetKeyParameter until that group closes.
              if (keyString.G("protected"))
                state = PROTECTION;
            }

            tokenName.k(keyString.u(), keyString.D());
            if (state == VALUE)
              state = SECTION;
          }
          else if (state == SECTION) {
            // Values reach SetKeyParameter only when they sit in a depth-3 group such as (n ...)
            // or (curve ...). A value in SECTION state at another depth is dropped.
            if (tokenDepth == 3)
              SetKeyParameter(tokenName, keyString, message);
          }
          else if (state == PROTECTION) {
            // A ')' that closes the depth-3 protected group ends PROTECTION, and the token it
            // ended is still stored. The check below handles the same bracket when it arrives with
            // no pending token, as in the ")))" that ends an openpgp-native group.
            if (c == ')' && tokenDepth == 3)
              state = TOKEN;
            protectionParameters.Add(keyString.u());
          }

          keyString.G();
        }

        if (state == PROTECTION && c == ')' && tokenDepth == 3)
          state = TOKEN;

        // Stops at the bracket that closes the outer group. Text after it, such as the Created
        // line, is not read.
        if (depth == 0)  // Closing bracket
          break;  // Done
      }
    }

    /// <summary>
    /// Routes one value by keyType and the current parameter name. Names that are not parameters of
    /// the algorithm, such as protected-at or other attributes written by AppendAttributes, go to
    /// AddComment. With keyType 0 the value is dropped.
    /// </summary>
    void SetKeyParameter(TextBuffer name, ByteBuffer value, TextBuffer message) {
      if (keyType == RSA) {
        if (name.z("n"))
          rsaKey.Modulus = this.DecodeHexValue(value.u(), value.D());
        else if (name.z("e"))
          rsaKey.Exponent = this.DecodeHexValue(value.u(), value.D());
        else if (name.z("d"))
          rsaKey.D = this.DecodeHexValue(value.u(), value.D());
        else if (name.z("p"))
          rsaKey.P = this.DecodeHexValue(value.u(), value.D());
        else if (name.z("q"))
          rsaKey.Q = this.DecodeHexValue(value.u(), value.D());
        else if (name.z("u"))
          rsaKey.InverseQ = this.DecodeHexValue(value.u(), value.D());
        else
          AddComment(name, value.r());
      }
      else if (keyType == DSA) {
        if (name.z("p"))
          dsaKey.P = this.DecodeHexValue(value.u(), value.D());
        else if (name.z("q"))
          dsaKey.Q = this.DecodeHexValue(value.u(), value.D());
        else if (name.z("g"))
          dsaKey.G = this.DecodeHexValue(value.u(), value.D());
        else if (name.z("y"))
          dsaKey.Y = this.DecodeHexValue(value.u(), value.D());
        else if (name.z("x"))
          dsaKey.X = this.DecodeHexValue(value.u(), value.D());
        else
          AddComment(name, value.r());
      }
      else if (keyType == ECC) {
        // curveName keeps the name as written, before value.i() runs, and error messages print
        // that form. The match against the listed names uses the value after that call. A name
        // outside the list throws error 148. WriteSexpKey and BuildCanonicalKey both write curve
        // before flags, q and d.
        if (name.z("curve")) {
          curveName.k(value.r());
          value.i();
          if (value.G("nist p-256"))
            this.eccKey.fha = CURVE_P256;
          else if (value.G("nist p-384"))
            this.eccKey.fha = CURVE_P384;
          else if (value.G("nist p-521"))
            this.eccKey.fha = CURVE_P521;
          else if (value.G("ed448"))
            this.eccKey.fha = CURVE_ED448;
          else if (value.G("ed25519"))
            this.eccKey.fha = CURVE_ED25519;
          else if (value.G("curve25519"))
            this.eccKey.fha = CURVE_X25519;
          else if (value.G("curve448"))
            this.eccKey.fha = CURVE_X448;
          else if (value.G("secp256k1"))
            this.eccKey.fha = CURVE_SECP256K1;
          else if (value.G("secp224k1"))
            this.eccKey.fha = CURVE_SECP224K1;
          else if (value.G("secp192k1"))
            this.eccKey.fha = CURVE_SECP192K1;
          else if (value.G("secp160k1"))
            this.eccKey.fha = CURVE_SECP160K1;
          else if (value.G("brainpoolp256r1"))
            this.eccKey.fha = CURVE_BRAINPOOLP256R1;
          else if (value.G("brainpoolp384r1"))
            this.eccKey.fha = CURVE_BRAINPOOLP384R1;
          else if (value.G("brainpoolp512r1"))
            this.eccKey.fha = CURVE_BRAINPOOLP512R1;
          else {
            message.k("Unsupported ECC curve ");
            message.B(curveName.L());
            throw new As4Exception(148, message.L());
          }
        }
        else if (name.z("q")) {
          // q may be #hex# or raw bytes. It is decoded first, and ParseEccPoint then stores it
          // according to the curve.
          ByteBuffer point = new ByteBuffer();
          AppendDecodedValue(value.u(), value.D(), point);
          SetEccPublicPoint(point);
        }
        else if (name.z("d")) {
          // flags must already be known when d is read, because the djb-tweak test decides whether
          // StringHelper.Xq is applied. WriteSexpKey writes flags before q and d, which keeps that
          // order.
          if (this.eccKey.KD() || this.eccKey.Ko()) {
            this.eccKey.e = this.DecodeHexValue(value.u(), value.D());
            if (flags.Io("djb-tweak"))
              StringHelper.Xq(this.eccKey.e);
          }
          else
            this.eccKey.fgy = this.DecodeHexValue(value.u(), value.D());
        }
        else if (name.z("flags"))
          flags.k(value.r());
        else
          AddComment(name, value.r());
      }
      else if (keyType == ELGAMAL) {
        // The ElGamal members are paired p to o, g to S, x to y and y to C. WriteSexpKey and
        // BuildCanonicalKey use the same pairing.
        if (name.z("p"))
          elgamalKey.o = this.DecodeHexValue(value.u(), value.D());
        else if (name.z("g"))
          elgamalKey.S = this.DecodeHexValue(value.u(), value.D());
        else if (name.z("x"))
          elgamalKey.y = this.DecodeHexValue(value.u(), value.D());
        else if (name.z("y"))
          elgamalKey.C = this.DecodeHexValue(value.u(), value.D());
        else
          AddComment(name, value.r());
      }
    }

    /// <summary>
    /// Refused when CryptoUtil.iN() is true or FIPS mode is on. The last 16 bytes of the data are
    /// the tag and the rest is ciphertext; 100 bytes, for example, split into 84 and 16. The
    /// associated data is the public canonical key. Public values, curve, flags, protected-at and
    /// comments must therefore equal what EncryptOcb saw, or the tag will not match.
    /// </summary>
    void DecryptOcb(ByteBuffer key, ByteBuffer nonce, ByteBuffer encryptedData, TextBuffer cleartext) {
      if (CryptoUtil.iN() || EmptyArrays.isFipsEnabled)
        throw new As4Exception(125, "AES OCB mode is not a FIPS compliant algorithm.");

      byte[] associatedData = BuildCanonicalKey(true);
      byte[] tag = new byte[16];
      ArrayCopier.u(encryptedData.u(), encryptedData.D() - tag.Length, tag, 0, tag.Length);
      AeadCipher cipher = (AeadCipher) CipherFactory.W("aes-ocb");
      cipher.Y(128);
      AeadTransform transform = cipher.OK(key.u(), nonce.u(), associatedData, tag);
      byte[] result = transform.TransformFinalBlock(encryptedData.u(), 0, encryptedData.D() - tag.Length);
      cleartext.k(result, result.Length);
    }

    /// <summary>
    /// The output is the ciphertext followed by the 16-byte tag from transform.VTg(), which is the
    /// layout DecryptOcb splits again. The associated data is built exactly as it is on decryption.
    /// </summary>
    void EncryptOcb(ByteBuffer key, byte[] nonce, ByteBuffer privateKeyData, TextBuffer encryptedData) {
      if (CryptoUtil.iN() || EmptyArrays.isFipsEnabled)
        throw new As4Exception(125, "AES OCB mode is not a FIPS compliant algorithm.");

      byte[] associatedData = BuildCanonicalKey(true);
      AeadCipher cipher = (AeadCipher) CipherFactory.W("aes-ocb");
      cipher.Y(128);
      AeadTransform transform = cipher.pV(key.u(), nonce, associatedData);
      byte[] result = transform.TransformFinalBlock(privateKeyData.u(), 0, privateKeyData.D());
      encryptedData.E(result);
      encryptedData.F(transform.VTg(), 16);
    }

    /// <summary>
    /// No padding is removed, so the cleartext keeps any filler bytes EncryptProtectedKey appended.
    /// ParseSexp stops at the bracket that closes the outer group, so those bytes are never read.
    /// </summary>
    void DecryptCbc(int cipherMode, ByteBuffer key, ByteBuffer ivector, ByteBuffer encryptedData, TextBuffer cleartext) {
      Platform cipher = CryptoUtil.N(cipherMode, key.u(), ivector.u(), true, CipherMode.CBC, PaddingMode.None);
      byte[] result = cipher.G(encryptedData.u(), 0, encryptedData.D(), true);
      cleartext.k(result, result.Length);
    }

    /// <summary>
    /// The input length must already be a multiple of 16, because PaddingMode.None is used.
    /// EncryptProtectedKey pads before it calls this.
    /// </summary>
    void EncryptCbc(int cipherMode, ByteBuffer key, byte[] ivector, ByteBuffer privateKeyData, TextBuffer encryptedData) {
      Platform cipher = CryptoUtil.N(cipherMode, key.u(), ivector, false, CipherMode.CBC, PaddingMode.None);
      byte[] result = cipher.t(privateKeyData.u(), 0, privateKeyData.D(), true);
      encryptedData.k(result, result.Length);
    }

    /// <summary>
    /// Works on the token list from parsing an openpgp-native group: [0] openpgp-native, [1]
    /// openpgp-private-key, [2] version, [3] its value, [4] algo, [5] its value. Next comes skey at
    /// [6]; for ECC, curve and its name take [6] and [7] and skey is at [8]. Scanning starts just
    /// after skey.
    /// </summary>
    void DecryptOpenPgpNative(string passPhrase) {
      StringToKeySpecifier s2k = new StringToKeySpecifier();
      TextBuffer comment = new TextBuffer();

      byte[] version = protectionParameters[3];
      // Only a single-byte version "4" is accepted. The error message shows the first byte as its
      // character code.
      if ((version.Length != 1) || (version[0] != '4')) {
        comment.k("Unsupported openpgp-native version ");
        comment.N((int) version[0]);
        comment.B(". Private key file: ");
        comment.B(keyFileName.L());
        throw new As4Exception(148, comment.L());
      }

      int length = protectionParameters.Count;

      string skeyToken = "";
      int index = 7;
      if (keyType == ECC) {
        skeyToken = StringHelper.qu(protectionParameters[8]);
        index = 9;
      }
      else
        skeyToken = StringHelper.qu(protectionParameters[6]);

      if (IsEqual("skey", skeyToken) == false)
        throw new As4Exception(148, "Invalid openpgp-native skey format.");

      int symmetricAlgorithm = 0;
      int privateKeyIndex = 0;
      bool unprotected = false;
      ByteBuffer rawKey = new ByteBuffer();
      TextBuffer encryptedKey = new TextBuffer();

      // Each "_" marks a clear value, counted in privateKeyIndex in skey order. RSA n, e, d, p, q,
      // u puts d at 2; DSA p, q, g, y, x puts x at 4; ElGamal p, g, y, x puts x at 3; ECC q, d
      // puts d at 1. Only the private positions are stored, because the public values were already
      // set from the groups before the protected group.
      while (index < length) {
        byte[] token = protectionParameters[index];
        int tokenLength = token.Length;
        if ((tokenLength == 1) && (token[0] == '_')) {
          index++;
          token = protectionParameters[index];
          tokenLength = token.Length;
          if (keyType == RSA) {
            if (privateKeyIndex == 2) {
              byte[] value = this.DecodeHexValue(token, tokenLength);
              rsaKey.D = StringHelper.u(value);
            }
            else if (privateKeyIndex == 3) {
              byte[] value = this.DecodeHexValue(token, tokenLength);
              rsaKey.P = StringHelper.u(value);
            }
            else if (privateKeyIndex == 4) {
              byte[] value = this.DecodeHexValue(token, tokenLength);
              rsaKey.Q = StringHelper.u(value);
            }
            else if (privateKeyIndex == 5) {
              byte[] value = this.DecodeHexValue(token, tokenLength);
              rsaKey.InverseQ = StringHelper.u(value);
            }
          }
          else if (keyType == DSA && privateKeyIndex == 4) {
            byte[] value = this.DecodeHexValue(token, tokenLength);
            dsaKey.X = StringHelper.u(value);
          }
          else if (keyType == ELGAMAL && privateKeyIndex == 3) {
            byte[] value = this.DecodeHexValue(token, tokenLength);
            elgamalKey.y = StringHelper.u(value);
          }
          else if (keyType == ECC && privateKeyIndex == 1) {
            byte[] value = this.DecodeHexValue(token, tokenLength);
            this.SetEccPrivateValue(value);
          }
          privateKeyIndex++;
        }
        else if ((tokenLength == 1) && (token[0] == 'e')) {
          // The token after "e" is the encrypted secret block, which is decoded from hex and kept
          // in encryptedKey.
          index++;
          token = protectionParameters[index];
          byte[] encrypted = this.DecodeHexValue(token, token.Length);
          encryptedKey.k(encrypted, encrypted.Length);
        }
        else if ((tokenLength == 4) && (token[0] == 'c') && (token[1] == 's') && (token[2] == 'u') && (token[3] == 'm')) {
        }
        else if (tokenLength == 10) {
          string name = StringHelper.qu(token);

          if (IsEqual("protection", name)) {
            string kind = StringHelper.qu(protectionParameters[index + 1]);
            // Kind "sum" is refused, and "none" marks the secret values as stored in clear. Any
            // other kind reads the cipher and S2K settings.
            if (IsEqual("sum", kind)) {
              comment.k("Unsupported openpgp-native checksum algorithm sum. Private key file: ");
              comment.B(keyFileName.L());
              throw new As4Exception(148, comment.L());
            }
            else if (IsEqual("none", kind)) {
              unprotected = true;
            }
            else {
              string cipherName = StringHelper.qu(protectionParameters[index + 2]);
              if (cipherName.Equals("AES"))
                cipherName = "AES128";
              symmetricAlgorithm = CryptoUtil.NS(cipherName);
              token = protectionParameters[index + 3];
              byte[] ivector = this.DecodeHexValue(token, token.Length);
              // rawKey receives the IV here and the encrypted block at 1018. This matches
              // DecodeCfbPacket, which takes the first blockSize bytes of its input as the CFB IV.
              rawKey.G(ivector, ivector.Length);
              token = protectionParameters[index + 4];
              // The S2K type is a single decimal digit, read from the first byte only.
              int s2kType = token[0] - '0';

              string hashName = StringHelper.qu(protectionParameters[index + 5]);
              int hashAlgorithm = CryptoUtil.Ni(hashName);

              token = protectionParameters[index + 6];
              byte[] salt = this.DecodeHexValue(token, token.Length);
              int iterations = StringHelper.gr(StringHelper.qu(protectionParameters[index + 7]));
              index += 7;
              s2k.SetWithSalt(s2kType, hashAlgorithm, iterations, salt, salt.Length);
            }
          }
        }
        index++;
      }

      // With protection none, the private values already came in clear through the "_" entries, so
      // nothing is decrypted.
      if (unprotected)
        return;

      // 254 makes DecodeCfbPacket derive the key through S2K and expect a trailing 20-byte SHA-1
      // check value.
      int checkSum = 254; // sha-1
      TextBuffer cleartext = new TextBuffer();
      rawKey.u(encryptedKey.M(), encryptedKey.q());
      TextBuffer tmpStr = new TextBuffer();
      Failure cfbBuffer = new Failure();
      try {
        DecodeCfbPacket(version[0], symmetricAlgorithm, checkSum, passPhrase, s2k, rawKey.u(), rawKey.D(), cleartext);

        // Copy the unencrypted data back to the key parameters.
        cfbBuffer.B(cleartext.M(), cleartext.q());

        // Values are taken from cfbBuffer in the order the secret part holds them: d, p, q, u for
        // RSA, and one value for each other type.
        if (keyType == RSA) {
          cfbBuffer.t(tmpStr);
          rsaKey.D = StringHelper.u(tmpStr.M());
          tmpStr.v();
          cfbBuffer.t(tmpStr);
          rsaKey.P = StringHelper.u(tmpStr.M());
          tmpStr.v();
          cfbBuffer.t(tmpStr);
          rsaKey.Q = StringHelper.u(tmpStr.M());
          tmpStr.v();
          cfbBuffer.t(tmpStr);
          rsaKey.InverseQ = StringHelper.u(tmpStr.M());
          tmpStr.v();
        }
        else if (keyType == DSA) {
          cfbBuffer.t(tmpStr);
          dsaKey.X = StringHelper.u(tmpStr.M());
        }
        else if (keyType == ELGAMAL) {
          cfbBuffer.t(tmpStr);
          elgamalKey.y = StringHelper.u(tmpStr.M());
        }
        else if (keyType == ECC) {
          cfbBuffer.t(tmpStr);
          this.SetEccPrivateValue(tmpStr.M());
        }
      }
      catch (Exception e) {
        // Any failure here, including a checksum mismatch from DecodeCfbPacket, is reported as
        // error 123.
        throw new As4Exception(e, 123, CryptoUtil.it(123, As4Exception.t(e)));
      }
    }

    bool IsEqual(string first, string second) {
      bool result = first.Equals(second);
      return result;
    }

    /// <summary>
    /// Builds the key as a canonical S-expression of length-prefixed atoms, shaped like
    /// (3:rsa(1:nN:...)(1:eN:...)(12:protected-atN:...)). The public form (doPublicKey true) is the
    /// OCB associated data, and the full form is hashed into the CBC plaintext. Because it reads
    /// curveName, flags, protectedAt and the comments, encryption and decryption must see the same
    /// values for these.
    /// </summary>
    byte[] BuildCanonicalKey(bool doPublicKey) {
      ByteBuffer keyData = new ByteBuffer();
      keyData.A('(');
      if (keyType == RSA) {
        keyData.W("3:rsa(1:n");
        AppendLengthPrefixed(rsaKey.Modulus, keyData);
        keyData.W(")(1:e");
        AppendLengthPrefixed(rsaKey.Exponent, keyData);
        keyData.A(')');
        if (!doPublicKey) {
          keyData.W("(1:d");
          AppendLengthPrefixed(rsaKey.D, keyData);
          keyData.W(")(1:p");
          AppendLengthPrefixed(rsaKey.P, keyData);
          keyData.W(")(1:q");
          AppendLengthPrefixed(rsaKey.Q, keyData);
          keyData.W(")(1:u");
          AppendLengthPrefixed(rsaKey.InverseQ, keyData);
          keyData.A(')');
        }
      }
      else if (keyType == DSA) {
        keyData.W("3:dsa(1:p");
        AppendLengthPrefixed(dsaKey.P, keyData);
        keyData.W(")(1:q");
        AppendLengthPrefixed(dsaKey.Q, keyData);
        keyData.W(")(1:g");
        AppendLengthPrefixed(dsaKey.G, keyData);
        keyData.W(")(1:y");
        AppendLengthPrefixed(dsaKey.Y, keyData);
        keyData.A(')');
        if (!doPublicKey) {
          keyData.W("(1:x");
          AppendLengthPrefixed(dsaKey.X, keyData);
          keyData.A(')');
        }
      }
      else if (keyType == ECC) {
        // Flags are included here only when eccKey.KD() or Ko() is true. WriteSexpKey, by
        // contrast, prints any flags that are present.
        keyData.W("3:ecc(5:curve");
        keyData.k(curveName.q());
        keyData.A(':');
        keyData.W(curveName.L());
        keyData.A(')');
        bool cv25519 = this.eccKey.KD() || this.eccKey.Ko();
        if (cv25519 && (flags.q() > 0)) {
          keyData.W("(5:flags");
          keyData.k(flags.q());
          keyData.A(':');
          keyData.W(flags.L());
          keyData.A(')');
        }
        keyData.W("(1:q");
        TextBuffer dataBuf = new TextBuffer();
        if (cv25519) {
          dataBuf.M((byte) 0x40);
          dataBuf.F(eccKey.p, eccKey.p.Length);
        }
        else {
          byte[] ba = this.eccKey.t(false);
          dataBuf.A(ba);
        }
        keyData.k(dataBuf.q());
        keyData.A(':');
        keyData.u(dataBuf.M(), dataBuf.q());
        keyData.A(')');
        if (!doPublicKey) {
          keyData.W("(1:d");
          if (cv25519) {
            keyData.k(eccKey.e.Length);
            keyData.A(':');
            keyData.u(eccKey.e, eccKey.e.Length);
          }
          else {
            keyData.k(eccKey.fgy.Length);
            keyData.A(':');
            keyData.u(eccKey.fgy, eccKey.fgy.Length);
          }
          keyData.A(')');
        }
      }
      else if (keyType == ELGAMAL) {
        keyData.W("3:elg(1:p");
        AppendLengthPrefixed(elgamalKey.o, keyData);
        keyData.W(")(1:g");
        AppendLengthPrefixed(elgamalKey.S, keyData);
        keyData.W(")(1:y");
        AppendLengthPrefixed(elgamalKey.C, keyData);
        keyData.A(')');
        if (!doPublicKey) {
          keyData.W("(1:x");
          AppendLengthPrefixed(elgamalKey.y, keyData);
          keyData.A(')');
        }
      }

      // protected-at and the comments are part of the canonical data. This is why
      // EncryptProtectedKey sets protected-at before building it, and why any changed comment
      // gives different OCB associated data.
      if (protectedAt.q() > 0) {
        keyData.W("(12:protected-at");
        keyData.k(protectedAt.q());
        keyData.A(':');
        keyData.r(protectedAt.L(), protectedAt.q());
        keyData.A(')');
      }

      int length = this.commentNames.k();
      if (length > 0) {
        int i;
        for (i = 0; i < length; i++) {
          keyData.A('(');
          string comment = this.commentNames.E(i);
          keyData.k(this.commentNames.L(i));
          keyData.A(':');
          keyData.r(comment, this.commentNames.L(i));
          keyData.k(commentValues.L(i));
          keyData.A(':');
          keyData.r(commentValues.E(i), commentValues.L(i));
          keyData.A(')');
        }
      }

      keyData.A(')');

      byte[] keyDataBlock = keyData.u();

      return keyDataBlock;
    }

    /// <summary>
    /// Writes the value as returned by CipherFactory.xx, the same step AppendHexUnsigned takes
    /// before writing text, so the canonical and text forms carry the same bytes.
    /// </summary>
    void AppendLengthPrefixed(byte[] b, ByteBuffer keyData) {
      b = CipherFactory.xx(b);
      keyData.k(b.Length);
      keyData.A(':');
      keyData.t(b);
    }

    /// <summary>
    /// The same KD()/Ko() test used in the other ECC branches decides whether the scalar goes into
    /// e or fgy.
    /// </summary>
    void SetEccPrivateValue(byte[] key) {
      if (eccKey.KD() || eccKey.Ko())
        eccKey.e = StringHelper.u(key);
      else
        eccKey.fgy = StringHelper.u(key);
    }

    void SetEccPublicPoint(ByteBuffer q) {
      ParseEccPoint(eccKey, q);
    }

    /// <summary>
    /// A value with '#' at both ends has its inner text decoded by StringHelper.qf; "#0A1B#" of
    /// length 6, for example, passes "0A1B". Anything else is returned as the same array without
    /// decoding, so raw atoms pass through.
    /// </summary>
    byte[] DecodeHexValue(byte[] a, int length) {
      byte[] result;

      if (a[0] == '#' && a[length - 1] == '#') {
        // Hexadecimal value.
        string hex = StringHelper.LL(a, 1, length - 2);
        result = StringHelper.qf(hex);
      }
      else
        result = a;

      return result;
    }

    void AppendDecodedValue(byte[] d, int length, ByteBuffer e) {
      e.i(this.DecodeHexValue(d, length));
    }

    /**
     * Copy special characters.
     * @param c
     *   character to copy.
     * @param d
     *   destination
     */
    void AppendEscapedChar(byte c, ByteBuffer d) {
      // Handles the byte after a backslash in a quoted string. Quote, slash and backslash stand
      // for themselves, and b, f, n, r and t become control characters. Any other byte, including
      // s, keeps its backslash, so \q stays as the two bytes backslash and q.
      char chr = (char) c;
      switch (chr) {
        case '\"':  // quotation mark  U+0022
        case '/': // solidus U+002F
        case '\\':  // reverse solidus U+005C
          d.N(c);
          break;

        case 'b': // backspace U+0008
          d.A('\b');
          break;

        case 'f': // formfeed U+000C
          d.A('\f');
          break;

        case 'n': // line feed  U+000A
          d.A('\n');
          break;

        case 'r': // carriage return  U+000D
          d.A('\r');
          break;

        case 't': // horizontal tab  U+0009
          d.A('\t');
          break;

        case 's':
        default:
          d.A('\\');
          d.N(c);
          break;
      }
    }

    /// <summary>
    /// Uses creationTime when it is positive and otherwise the CryptoUtil.iD() value. The same
    /// routine feeds both the Created line and the protected-at stamp.
    /// </summary>
    void FormatTimestamp(TextBuffer q) {
      long date;
      if (creationTime > 0)
        date = creationTime;
      else
        date = CryptoUtil.iD();

      CryptoUtil.iY(date, "", q);
    }

    void UpdateProtectedAt() {
      protectedAt.v();
      this.FormatTimestamp(protectedAt);
    }

    /// <summary>
    /// Besides setting curveName and flags from eccKey.fha, this runs the same calls on the comment
    /// lists and protectedAt that ResetState uses. Callers that need protected-at therefore set it
    /// afterwards, as EncryptProtectedKey does. Ed25519 and Ed448 get the eddsa flag, Curve25519
    /// and Curve448 get djb-tweak, and the other listed curves get no flag.
    /// </summary>
    void RefreshCurveName() {
      this.commentNames.B();
      commentValues.B();
      protectedAt.v();
      curveName.v();
      flags.v();
      if (keyType == ECC) {
        if (eccKey.fha == CURVE_P256) {
          curveName.k("NIST P-256");
        }
        else if (eccKey.fha == CURVE_P384) {
          curveName.k("NIST P-384");
        }
        else if (eccKey.fha == CURVE_P521) {
          curveName.k("NIST P-521");
        }
        else if (eccKey.fha == CURVE_ED25519) {
          curveName.k("Ed25519");
          flags.k("eddsa");
        }
        else if (eccKey.fha == CURVE_ED448) {
          curveName.k("Ed448");
          flags.k("eddsa");
        }
        else if (eccKey.fha == CURVE_X25519) {
          curveName.k("Curve25519");
          flags.k("djb-tweak");
        }
        else if (eccKey.fha == CURVE_X448) {
          curveName.k("Curve448");
          flags.k("djb-tweak");
        }
        else if (eccKey.fha == CURVE_SECP256K1) {
          curveName.k("secp256k1");
        }
        else if (eccKey.fha == CURVE_SECP224K1) {
          curveName.k("secp224k1");
        }
        else if (eccKey.fha == CURVE_SECP192K1) {
          curveName.k("secp192k1");
        }
        else if (eccKey.fha == CURVE_SECP160K1) {
          curveName.k("secp160k1");
        }
        else if (eccKey.fha == CURVE_BRAINPOOLP256R1) {
          curveName.k("brainpoolP256r1");
        }
        else if (eccKey.fha == CURVE_BRAINPOOLP384R1) {
          curveName.k("brainpoolP384r1");
        }
        else if (eccKey.fha == CURVE_BRAINPOOLP512R1) {
          curveName.k("brainpoolP512r1");
        }
      }
    }

    /// <summary>
    /// A protected-at value read from a key goes to protectedAt instead of the comment lists. It is
    /// then written back through AppendAttributes and included in BuildCanonicalKey.
    /// </summary>
    void AddComment(TextBuffer keyString, string value) {
      if (keyString.z("protected-at")) {
        protectedAt.k(value);
      }
      else {
        this.commentNames.j(keyString.L());
        commentValues.j(value);
      }
    }

    /// <summary>
    /// Builds the plaintext to encrypt: "(((1:d" plus length-prefixed atoms for RSA d, p, q and u,
    /// or one x or d atom for the other types, then "))". With withHash it appends (4:hash4:sha120:
    /// followed by the 20-byte digest of the full canonical key and ')', and a final ')' closes it.
    /// DecryptProtectedKey checks the leading "(((", and ParseSexp reads the atoms back at depth 3.
    /// </summary>
    void BuildPrivateKeyData(ByteBuffer keyData, bool withHash) {
      keyData.W("(((1:");
      if (keyType == RSA) {
        keyData.A('d');
        this.AppendLengthPrefixed(rsaKey.D, keyData);
        keyData.W(")(1:p");
        this.AppendLengthPrefixed(rsaKey.P, keyData);
        keyData.W(")(1:q");
        this.AppendLengthPrefixed(rsaKey.Q, keyData);
        keyData.W(")(1:u");
        this.AppendLengthPrefixed(rsaKey.InverseQ, keyData);
      }
      else if (keyType == DSA) {
        keyData.A('x');
        this.AppendLengthPrefixed(dsaKey.X, keyData);
      }
      else if (keyType == ECC) {
        keyData.A('d');
        if (eccKey.Ko() || eccKey.KD()) {
          keyData.k(eccKey.e.Length);
          keyData.A(':');
          keyData.u(eccKey.e, eccKey.e.Length);
        }
        else {
          keyData.k(eccKey.fgy.Length);
          keyData.A(':');
          keyData.u(eccKey.fgy, eccKey.fgy.Length);
        }
      }
      else if (keyType == ELGAMAL) {
        keyData.A('x');
        this.AppendLengthPrefixed(elgamalKey.y, keyData);
      }
      keyData.W("))");
      if (withHash) {
        try {
          keyData.W("(4:hash");
          keyData.W("4:sha1");
          keyData.k(20);
          keyData.A(':');

          byte[] canonicalKey = BuildCanonicalKey(false);
          Platform sha = CryptoUtil.Y(2);
          CryptoUtil.N(sha, canonicalKey, canonicalKey.Length);
          CryptoUtil.G(sha, keyData);
          keyData.A(')');
        }
        catch (Exception e) {
          throw new As4Exception(e);
        }
      }
      keyData.A(')');
    }

    void AppendHexUnsigned(byte[] b, TextBuffer s, ByteBuffer d) {
      b = CipherFactory.xx(b);
      AppendHex(b, s, d);
    }

    /// <summary>
    /// Writes the text from CryptoUtil.iS between '#' marks, the form DecodeHexValue reads back.
    /// protect is true, so a long value may be split across lines; ParseSexp ignores the line
    /// breaks inside it.
    /// </summary>
    void AppendHex(byte[] b, TextBuffer s, ByteBuffer d) {
      s.v();
      s.D('#');
      CryptoUtil.iS(b, b.Length, s);
      s.D('#');
      AppendWrapped(s.L(), d, true);
    }

    /// <summary>
    /// Closes the last public atom with ")(protected ", writes the mode name from slot 0, then one
    /// of two layouts chosen by protectionMode. It relies on protectionParameters having the shape
    /// that EncryptProtectedKey or LoadOpenPgpNativeFields built for that mode.
    /// </summary>
    void AppendProtection(TextBuffer buffer, ByteBuffer d) {
      AppendWrapped(")(protected ", d, true);
      AppendWrapped(StringHelper.qp(protectionParameters[0]), d, false);
      if (protectionMode == PROTECTION_OPENPGP_NATIVE) {
        byte[] version = protectionParameters[1];
        byte[] algorithm = protectionParameters[2];
        byte[] secretKey = protectionParameters[3];
        byte[] checksum = protectionParameters[4];
        byte[] usage = protectionParameters[5];
        byte[] cipherName = protectionParameters[6];
        byte[] ivector = protectionParameters[7];
        byte[] s2kType = protectionParameters[8];
        byte[] hashName = protectionParameters[9];
        byte[] salt = protectionParameters[10];
        byte[] count = protectionParameters[11];
        // The openpgp-native output is (openpgp-private-key (version "4")(algo name)(skey _ #pub#
        // ... e #secret#)(csum "n")(protection usage cipher #iv# "type" hash #salt# "count")),
        // with a (curve name) group before skey for ECC. Each public value is marked "_" and the
        // secret block "e", which is the token sequence DecryptOpenPgpNative reads back.
        AppendWrapped(" (", d, true);
        AppendWrapped("openpgp-private-key", d, false);
        AppendWrapped(" (", d, true);
        AppendWrapped("version", d, false);
        AppendWrapped(" ", d, true);
        AppendQuotedBytes(version, d);
        AppendWrapped(")(", d, true);
        AppendWrapped("algo", d, false);
        AppendWrapped(" ", d, true);
        this.AppendBytes(algorithm, d, false);
        AppendWrapped(")(", d, true);
        if (keyType == RSA) {
          AppendWrapped("skey", d, false);
          AppendWrapped(" _ ", d, true);
          this.AppendHexUnsigned(rsaKey.Modulus, buffer, d);
          AppendWrapped(" _ ", d, true);
          this.AppendHexUnsigned(rsaKey.Exponent, buffer, d);
          AppendWrapped(" e ", d, true);
          AppendHex(secretKey, buffer, d);
          AppendWrapped(")", d, true);
        }
        else if (keyType == DSA) {
          AppendWrapped("skey", d, false);
          AppendWrapped(" _ ", d, true);
          this.AppendHexUnsigned(dsaKey.P, buffer, d);
          AppendWrapped(" _ ", d, true);
          this.AppendHexUnsigned(dsaKey.Q, buffer, d);
          AppendWrapped(" _ ", d, true);
          this.AppendHexUnsigned(dsaKey.G, buffer, d);
          AppendWrapped(" _ ", d, true);
          this.AppendHexUnsigned(dsaKey.Y, buffer, d);
          AppendWrapped(" e ", d, true);
          AppendHex(secretKey, buffer, d);
          AppendWrapped(")", d, true);
        }
        else if (keyType == ECC) {
          // curveName is set again from eccKey.fha, so the curve written here matches the key.
          RefreshCurveName();
          AppendWrapped("(", d, true);
          AppendWrapped("curve", d, false);
          AppendWrapped(" ", d, true);
          AppendToken(curveName.L(), d, false);
          AppendWrapped(")(", d, true);
          AppendWrapped("skey", d, false);
          AppendWrapped(" _ ", d, true);
          bool cv25519 = this.eccKey.KD() || this.eccKey.Ko();
          TextBuffer point = new TextBuffer();
          if (cv25519) {
            point.M((byte) 0x40);
            point.A(this.eccKey.p);
          }
          else {
            byte[] ba = this.eccKey.t(false);
            point.A(ba);
          }
          AppendHex(point.M(), buffer, d);
          AppendWrapped(" e ", d, true);
          AppendHex(secretKey, buffer, d);
          AppendWrapped(")", d, true);
        }
        else if (keyType == ELGAMAL) {
          AppendWrapped("skey", d, false);
          AppendWrapped(" _ ", d, true);
          this.AppendHexUnsigned(elgamalKey.o, buffer, d);
          AppendWrapped(" _ ", d, true);
          this.AppendHexUnsigned(elgamalKey.S, buffer, d);
          AppendWrapped(" _ ", d, true);
          this.AppendHexUnsigned(elgamalKey.C, buffer, d);
          AppendWrapped(" e ", d, true);
          AppendHex(secretKey, buffer, d);
          AppendWrapped(")", d, true);
        }
        else
          throw new As4Exception(112, "Unsupported key type.");

        AppendWrapped("(", d, true);
        AppendWrapped("csum", d, false);
        AppendWrapped(" ", d, true);
        AppendQuotedBytes(checksum, d);
        AppendWrapped(")(", d, true);
        AppendWrapped("protection", d, false);
        AppendWrapped(" ", d, true);
        this.AppendBytes(usage, d, false);
        AppendWrapped(" ", d, true);
        this.AppendBytes(cipherName, d, false);
        AppendWrapped(" ", d, true);
        AppendHex(ivector, buffer, d);
        AppendWrapped(" ", d, true);
        AppendQuotedBytes(s2kType, d);
        AppendWrapped(" ", d, true);
        this.AppendBytes(hashName, d, false);
        AppendWrapped(" ", d, true);
        AppendHex(salt, buffer, d);
        AppendWrapped(" ", d, true);
        AppendQuotedBytes(count, d);
        AppendWrapped(")))", d, true);
      }
      else {
        // Other modes produce ((sha1 #salt# "count")#iv#)#data#). A later ParseSexp therefore
        // yields the six tokens mode, sha1, salt, count, iv and data in the order
        // DecryptProtectedKey expects. The count is quoted so it stays one token.
        AppendWrapped(" ((", d, true);
        AppendWrapped(StringHelper.qp(protectionParameters[1]), d, true);
        byte[] salt = protectionParameters[2];
        byte[] ivector = protectionParameters[4];
        byte[] encryptedData = protectionParameters[5];
        AppendWrapped(" ", d, true);
        AppendHex(salt, buffer, d);
        buffer.v();
        buffer.k(" \"");
        buffer.A(protectionParameters[3]);
        buffer.B("\")");
        AppendWrapped(buffer.L(), d, false);
        AppendHex(ivector, buffer, d);
        AppendWrapped(")", d, true);
        AppendHex(encryptedData, buffer, d);
        AppendWrapped(")", d, true);
      }
    }

    /// <summary>
    /// protected-at is written quoted, so ParseSexp reads it as one token even if the stamp holds
    /// spaces. Comment names and values are written without quotes.
    /// </summary>
    void AppendAttributes(TextBuffer s, ByteBuffer d) {
      if (protectedAt.q() > 0) {
        AppendWrapped("(protected-at ", d, true);
        s.v();
        s.D('"');
        s.B(protectedAt.L());
        s.D('"');
        AppendWrapped(s.L(), d, false);
        AppendWrapped(")", d, true);
      }

      int index;
      for (index = 0; index < this.commentNames.k(); index++) {
        AppendWrapped("(", d, true);
        AppendWrapped(this.commentNames.E(index), d, true);
        AppendWrapped(" ", d, true);
        AppendWrapped(commentValues.E(index), d, true);
        AppendWrapped(")", d, true);
      }
    }

    void AppendToken(string text, ByteBuffer d, bool protect) {
      if (text.Contains(" ")) {
        AppendQuoted(text, d, protect);
        return;
      }

      AppendWrapped(text, d, protect);
    }

    void AppendQuotedBytes(byte[] b, ByteBuffer d) {
      AppendQuoted(StringHelper.qp(b), d, false);
    }

    void AppendQuoted(string text, ByteBuffer d, bool protect) {
      TextBuffer s = new TextBuffer();
      s.k("\"");
      s.B(text);
      s.B("\"");
      AppendWrapped(s.L(), d, protect);
    }

    void AppendBytes(byte[] b, ByteBuffer d, bool protect) {
      AppendWrapped(StringHelper.qp(b), d, protect);
    }

    /// <summary>
    /// Counts back from the end of d to the last newline, at most 71 bytes, to get the current line
    /// length. With protect false the text stays whole: if it does not fit, it starts a new line,
    /// where it may exceed 71. With protect true it is cut into pieces; at column 65, for example,
    /// an 18-character hex atom gets 6 characters, a line break, then the other 12. After a break
    /// 70 or 69 columns remain, matching the one- or two-character indent.
    /// </summary>
    void AppendWrapped(string text, ByteBuffer d, bool protect) {
      // Lines are at most 71 characters long.
      int dataLength = d.D();

      int lineLength;
      for (lineLength = 0; lineLength < 71 && lineLength < dataLength; lineLength++) {
        if (d.tW(dataLength - lineLength - 1) == '\n')
          break;
      }
      int available = 71 - lineLength;

      int textLength = text.Length;
      if (!protect && textLength > available) {
        this.AppendLineBreak(d);
        d.W(text);
      }
      else {
        while (textLength > 0) {
          // The test is strict, so text that exactly fills the rest of the line is written as one
          // piece and then followed by a line break.
          if (textLength < available) {
            d.W(text);
            break;
          }

          d.r(text, available);
          text = StringHelper.SD(text, available);
          textLength -= available;
          if (!this.AppendLineBreak(d))
            available = 70;
          else
            available = 69;
        }
      }
    }

    /// <summary>
    /// A space at the end of the line is taken off through buffer.tt and written after the indent
    /// space instead. It therefore still separates tokens when ParseSexp drops the first indent
    /// space. The return value reports whether the space was moved.
    /// </summary>
    bool AppendLineBreak(ByteBuffer buffer) {
      int length = buffer.D();

      bool blank = false;
      if ((length > 0) && (buffer.tW(length - 1) == ' ')) {
        buffer.tt(length - 1);
        blank = true;
      }
      buffer.A('\n');
      buffer.A(' ');  // Because the line begins with a '(', add a single blank to the beginning.
      if (blank)
        buffer.A(' ');
      bool result = blank;
      return result;
    }

    /// <summary>
    /// Each member goes through StringHelper.u. The target is passed by ref, so the caller's struct
    /// field is updated in place.
    /// </summary>
    static void CopyRsa(RSAParameters rsaParameters, ref RSAParameters newValue) {
      newValue.Modulus = StringHelper.u(rsaParameters.Modulus);
      newValue.Exponent = StringHelper.u(rsaParameters.Exponent);
      newValue.D = StringHelper.u(rsaParameters.D);
      newValue.P = StringHelper.u(rsaParameters.P);
      newValue.Q = StringHelper.u(rsaParameters.Q);
      newValue.InverseQ = StringHelper.u(rsaParameters.InverseQ);
    }

    static void CopyDsa(DSAParameters dsaParameters, ref DSAParameters newValue) {
      newValue.P = StringHelper.u(dsaParameters.P);
      newValue.Q = StringHelper.u(dsaParameters.Q);
      newValue.G = StringHelper.u(dsaParameters.G);
      newValue.Y = StringHelper.u(dsaParameters.Y);
      newValue.X = StringHelper.u(dsaParameters.X);
    }

    static void CopyElGamal(ElGamalKey elgamalParameters, ref ElGamalKey newValue) {
      newValue.o = StringHelper.u(elgamalParameters.o);
      newValue.S = StringHelper.u(elgamalParameters.S);
      newValue.y = StringHelper.u(elgamalParameters.y);
      newValue.C = StringHelper.u(elgamalParameters.C);
    }

    /// <summary>
    /// fha is assigned before the Ko()/KD() test on newValue, so the test runs on the target with
    /// its curve already set. Depending on the result, only p and e, or only L, a and fgy, are
    /// transferred.
    /// </summary>
    static void CopyEcc(EcKeyParameters eccParameters, ref EcKeyParameters newValue) {
      newValue.fha = eccParameters.fha;
      if (newValue.Ko() || newValue.KD()) {
        newValue.p = StringHelper.u(eccParameters.p);
        newValue.e = StringHelper.u(eccParameters.e);
      }
      else {
        newValue.L = StringHelper.u(eccParameters.L);
        newValue.a = StringHelper.u(eccParameters.a);
        newValue.fgy = StringHelper.u(eccParameters.fgy);
      }
    }

    /// <summary>
    /// For Ko()/KD() curves a leading 0x40 byte is dropped only when the length is exactly P() + 1.
    /// For example, 33 bytes with P() of 32 keep the last 32. Otherwise all bytes are kept, and
    /// other curves hand the bytes to eccParameters.v.
    /// </summary>
    public static void ParseEccPoint(EcKeyParameters eccParameters, ByteBuffer q) {
      if (eccParameters.Ko() || eccParameters.KD()) {
        if ((q.tW(0) == 0x40) && (q.D() == eccParameters.P() + 1)) {
          eccParameters.p = StringHelper.L(q.u(), 1, q.D() - 1);
        }
        else {
          eccParameters.p = StringHelper.L(q.u(), 0, q.D());
        }
      }
      else
        eccParameters.v(q.u());
    }

    public static void DecodeCfbPacket
      (int version,
      int symmetricAlgorithm,
      int checkSum,
      string passPhrase,
      StringToKeySpecifier decryptCipher,
      byte[] encryptedData,
      int dataLength,
      TextBuffer encodedKey) {
      ByteBuffer fp = new ByteBuffer();

      try {
        // checkSum 0 means the data is not encrypted. For version 3 or 4 the last two bytes are
        // the stored check value and the rest is key material.
        if (checkSum == 0) {
          if ((version == 3) || (version == 4)) {
            encodedKey.k(encryptedData, dataLength - 2);
            fp.E(encryptedData, dataLength - 2, 2);
          }
          else {
            encodedKey.k(encryptedData, dataLength);
          }
        }
        else {
          ByteBuffer passKey = new ByteBuffer();

          // Usage 254 and 255 derive the key through the S2K specifier, with the size from
          // CryptoUtil.ic. Other values hash the pass phrase with hash id 1 instead.
          if ((checkSum == 254) || (checkSum == 255)) {
            decryptCipher.DeriveKey(passKey, passPhrase, CryptoUtil.ic(symmetricAlgorithm));
          }
          else {
            ByteBuffer key = new ByteBuffer();
            CryptoUtil.iD(key, passPhrase);
            Platform hash = CryptoUtil.Y(1);
            CryptoUtil.N(hash, key.u(), key.D());
            CryptoUtil.G(hash, passKey);
          }

          // Example with a 16-byte block and 100 bytes of data: bytes 0 to 15 form the IV and 84
          // bytes are decrypted. For checkSum 254 the last 20 of those are the check value,
          // leaving 64 bytes of key material in encodedKey.
          int blockSize = CryptoUtil.G(symmetricAlgorithm) / 8;
          Platform aes = CryptoUtil.N(symmetricAlgorithm, passKey.u(), StringHelper.L(encryptedData, 0, blockSize), true, CipherMode.CFB, PaddingMode.None);
          encodedKey.E(aes.G(encryptedData, blockSize, dataLength - blockSize, true));
          fp.G(encodedKey.JW(encodedKey.q() - ((checkSum == 254) ? 20 : 2)), ((checkSum == 254) ? 20 : 2));
          encodedKey.JF(encodedKey.q() - fp.D());
        }

        // Verification happens only for version 3 or 4. A 2-byte check value is compared with the
        // sum from CryptoUtil.Y, and a 20-byte one with a SHA-1 digest (hash id 2) of the key
        // material.
        if ((version == 3) || (version == 4)) {
          if (fp.D() == 2) {
            TextBuffer sum = new TextBuffer();
            CryptoUtil.Y(encodedKey.M(), encodedKey.q(), sum);
            if (fp.i(sum.M(), sum.q()) == false)
              throw new As4Exception(122, CryptoUtil.iK(122)); // Invalid checksum of the private key.
          }
          else {
            Platform sha = CryptoUtil.Y(2);
            CryptoUtil.N(sha, encodedKey.M(), encodedKey.q());
            ByteBuffer digest = new ByteBuffer();
            CryptoUtil.G(sha, digest);
            if (digest.i(fp.u(), fp.D()) == false)
              throw new As4Exception(122, CryptoUtil.iK(122)); // Invalid checksum of the private key.
          }
        }
      }
      catch (Exception e) {
        // Every failure, including a checksum mismatch thrown just above, leaves this method as
        // error 122.
        throw new As4Exception(e, 122, CryptoUtil.iK(122));
      }
    }

    /**
     * Copy all key parameters from another private key.
     *
     * @param rhs
     *   The existing private key with the new key parameters.
     */
    public void CopyFrom(PrivateKeyCodec rhs) {
      // Takes over keyType, the matching parameter struct, curve name, flags, file name,
      // protected-at, comments and protection tokens from rhs. protectionMode and creationTime
      // keep this instance's values. Parameter structs of the other key types are left untouched.
      keyType = rhs.keyType;
      int index;
      if (keyType == RSA) {
        rsaKey = new RSAParameters();
        CopyRsa(rhs.rsaKey, ref rsaKey);
      }
      else if (keyType == DSA) {
        dsaKey = new DSAParameters();
        CopyDsa(rhs.dsaKey, ref dsaKey);
      }
      else if (keyType == ELGAMAL) {
        if (EmptyArrays.isFipsEnabled)
          throw new As4Exception(109, "ElGamal is not a FIPS compliant algorithm.");
        elgamalKey = new ElGamalKey();
        CopyElGamal(rhs.elgamalKey, ref this.elgamalKey);
      }
      else if (keyType == ECC) {
        eccKey = new EcKeyParameters();
        CopyEcc(rhs.eccKey, ref this.eccKey);
      }
      curveName.IE(rhs.curveName);
      flags.IE(rhs.flags);
      keyFileName.IE(rhs.keyFileName);
      protectedAt.IE(rhs.protectedAt);
      commentNames.B();
      commentValues.B();
      for (index = 0; index < rhs.commentNames.k(); index++) {
        commentNames.j(rhs.commentNames.E(index));
        commentValues.j(rhs.commentValues.E(index));
      }
      protectionParameters.Clear();
      for (index = 0; index < rhs.protectionParameters.Count; index++) {
        byte[] data = rhs.protectionParameters[index];
        protectionParameters.Add(StringHelper.u(data));
      }
    }
  }
}
