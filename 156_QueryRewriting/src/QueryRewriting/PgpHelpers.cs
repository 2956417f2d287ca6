/*
 * Static helpers for an OpenPGP-style layer that translate between algorithm names and numeric
 * ids, build hash, cipher, signing and verification engines, and handle files, paths, line endings
 * and display text. Shared state lives in static fields set by the static constructor. Four
 * preference buffers start empty and are filled with default id lists the first time their getter
 * runs. Engine creation and key generation first check a restricted mode, which is on when either
 * fipsMode or CryptoSettings.evv is true. In that mode only a small set of hash, cipher and AEAD
 * ids is accepted, and the rest are rejected with a PgpException.
 */
using System;
using System.IO;
using System.Globalization;
using System.Security.Cryptography;

namespace QueryRewriting
{
  internal sealed class PgpHelpers
  {

    /// <summary>
    /// Appended by AppendTrailingSeparator when a directory string does not already end in a slash
    /// or backslash.
    /// </summary>
    private static char pathSeparator;
    /// <summary>
    /// Read only by MatchesUserIdPattern; the pattern is compiled once in the static constructor.
    /// </summary>
    private static PatternMatcher userIdPattern;
    /// <summary>
    /// When true, CreateSymmetricCipher asks the platform whether it supports AES with the
    /// requested key, IV, mode and padding before building the engine.
    /// </summary>
    private static bool aesNative;
    private static TextBuilder2 version;
    /// <summary>
    /// Preference list returned by GetKeyCacheBytes; it is seeded lazily from GetDefaultKeyBytes
    /// and callers can extend it with AppendKeyCache.
    /// </summary>
    private static TextBuilder2 keyCache;
    /// <summary>
    /// Preference list behind GetAltKeyCacheBytes, seeded lazily from GetDefaultPublicBytes.
    /// </summary>
    private static TextBuilder2 altKeyCache;
    /// <summary>
    /// Preference list behind GetTagBytes; its first byte is also the id GetHashAlgorithmId returns
    /// for an empty name.
    /// </summary>
    private static TextBuilder2 tagCache;
    /// <summary>
    /// Preference list behind GetIvCacheBytes, seeded lazily with the first four bytes of
    /// AlgorithmTables.SpecialIds.
    /// </summary>
    private static TextBuilder2 ivCache;
    /// <summary>
    /// Read together with CryptoSettings.evv by every engine factory here; either flag being true
    /// switches on the restricted algorithm checks.
    /// </summary>
    private static bool fipsMode;
    /// <summary>
    /// TrimBuffer keeps buffers at most twice this value, so 16 bytes with the default of 8.
    /// </summary>
    public static int BufferUnit;
    public static int[] Crc24Table;

    // Static initialization
    static PgpHelpers()
    {
      pathSeparator = FileHandle.Gb();

      // User ID pattern: name, optional (comment), optional <email>
      userIdPattern = new PatternMatcher("^([^\\(\\)<>]{1,})(\\s+\\([^\\(\\)]+\\))?(\\s+<[^<>@]+@[^<>@]+>)?$");

      // Native AES checks stay off until SetAesNative is called.
      aesNative = false;

      // These buffers start empty on purpose: each cache getter treats a length of zero or less as
      // "not yet seeded" and fills in the defaults for the current mode.
      version = new TextBuilder2();
      keyCache = new TextBuilder2();
      altKeyCache = new TextBuilder2();
      tagCache = new TextBuilder2();
      ivCache = new TextBuilder2();

      fipsMode = false;

      BufferUnit = 8;
      Crc24Table = new int[] { 0, 8801531, 9098509, 825846, 9692897, 1419802, 1651692, 10452759, 10584377, 2608578, 2839604, 
        11344079, 3303384, 11807523, 12104405, 4128302, 12930697, 4391538, 5217156, 13227903, 5679208, 13690003, 
        14450021, 5910942, 6606768, 14844747, 15604413, 6837830, 16197969, 7431594, 8256604, 16494759, 840169, 
        9084178, 8783076, 18463, 10434312, 1670131, 1434117, 9678590, 11358416, 2825259, 2590173, 10602790, 4109873, 
        12122826, 11821884, 3289031, 13213536, 5231515, 4409965, 12912278, 5929345, 14431610, 13675660, 5693559, 
        6823513, 15618722, 14863188, 6588335, 16513208, 8238147, 7417269, 16212302, 1680338, 10481449, 9664223, 
        1391140, 9061683, 788936, 36926, 8838341, 12067563, 4091408, 3340262, 11844381, 2868234, 11372785, 10555655, 
        2579964, 14478683, 5939616, 5650518, 13661357, 5180346, 13190977, 12967607, 4428364, 8219746, 16457881, 
        16234863, 7468436, 15633027, 6866552, 6578062, 14816117, 1405499, 9649856, 10463030, 1698765, 8819930, 
        55329, 803287, 9047340, 11858690, 3325945, 4072975, 12086004, 2561507, 10574104, 11387118, 2853909, 13647026, 
        5664841, 5958079, 14460228, 4446803, 12949160, 13176670, 5194661, 7454091, 16249200, 16476294, 8201341, 
        14834538, 6559633, 6852199, 15647388, 3360676, 11864927, 12161705, 4185682, 10527045, 2551230, 2782280, 
        11286707, 9619101, 1346150, 1577872, 10379115, 73852, 8875143, 9172337, 899466, 16124205, 7357910, 8182816, 
        16421083, 6680524, 14918455, 15678145, 6911546, 5736468, 13747439, 14507289, 5968354, 12873461, 4334094, 
        5159928, 13170435, 4167245, 12180150, 11879232, 3346363, 11301036, 2767959, 2532769, 10545498, 10360692, 
        1596303, 1360505, 9604738, 913813, 9157998, 8856728, 92259, 16439492, 8164415, 7343561, 16138546, 6897189, 
        15692510, 14936872, 6662099, 5986813, 14488838, 13733104, 5750795, 13156124, 5174247, 4352529, 12855018, 
        2810998, 11315341, 10498427, 2522496, 12124823, 4148844, 3397530, 11901793, 9135439, 862644, 110658, 
        8912057, 1606574, 10407765, 9590435, 1317464, 15706879, 6940164, 6651890, 14889737, 8145950, 16384229, 
        16161043, 7394792, 5123014, 13133629, 12910283, 4370992, 14535975, 5997020, 5707818, 13718737, 2504095, 
        10516836, 11329682, 2796649, 11916158, 3383173, 4130419, 12143240, 8893606, 129117, 876971, 9121104, 1331783, 
        9576124, 10389322, 1625009, 14908182, 6633453, 6925851, 15721184, 7380471, 16175372, 16402682, 8127489, 
        4389423, 12891860, 13119266, 5137369, 13704398, 5722165, 6015427, 14517560 };

      // Seeds the version buffer with a default text; SetVersion writes a new value into the same
      // buffer later.
      version.V("IPWorks OpenPGP 2024");
    }

    // Public Methods
    /// <summary>
    ///   Gets the product version text.
    /// </summary>
    public static string GetVersion()
    {
      string result = version.b();

      return result;
    }

    public static void SetVersion(string value)
    {
      version.V(value);
    }

    public static byte[] GetKeyCacheBytes()
    {
      // Lazy seeding happens only while the cache is empty. If AppendKeyCache runs before the
      // first get, the appended bytes become the whole list and no defaults are added.
      if (keyCache.S() <= 0)
        keyCache.S(GetDefaultKeyBytes());

      // When the cache was seeded in normal mode and CryptoSettings.evv is on now, yq matches the
      // cache against the normal-mode table and swaps in the restricted list. The seed step above
      // runs first so that an empty cache is also covered.
      if (CryptoSettings.evv && keyCache.yq(AlgorithmTables.CompressionIds))
        keyCache.S(CryptoEngine.IsFipsOrLegacyAllowed() ? AlgorithmTables.CompressionIdsAlt : AlgorithmTables.CompressionIdsShort);

      byte[] result = keyCache.Y();

      return result;
    }

    public static int GetKeyCacheLength()
    {
      // Called only for its side effect: without it an unseeded cache would report a length of 0.
      GetKeyCacheBytes();
      int result = keyCache.S();

      return result;
    }

    public static void AppendKeyCache(byte[] data, int length)
    {
      // Appends to the existing list rather than replacing it, so ordering depends on whether
      // defaults were already seeded.
      keyCache.t(data, length);
    }

    public static byte[] GetAltKeyCacheBytes()
    {
      // Same lazy seeding as the key cache, using the public default list for the current mode.
      if (altKeyCache.S() <= 0)
        altKeyCache.S(GetDefaultPublicBytes());

      // Unlike the key cache, the restricted-mode case appends DefaultIds to the existing bytes
      // instead of replacing them, so the normal list stays at the front.
      if (CryptoSettings.evv && altKeyCache.yq(AlgorithmTables.SignatureIds))
        altKeyCache.t(AlgorithmTables.DefaultIds, AlgorithmTables.DefaultIds.Length);

      byte[] result = altKeyCache.Y();

      return result;
    }

    public static void AppendAltKeyCache(byte[] data, int length)
    {
      altKeyCache.t(data, length);
    }

    public static byte[] GetDefaultKeyBytes()
    {
      byte[] result;

      // The restricted list depends further on CryptoEngine.IsFipsOrLegacyAllowed;
      // GetKeyCacheBytes uses the same choice, so a seeded cache and a fresh default agree.
      if (CryptoSettings.evv)
        result = CryptoEngine.IsFipsOrLegacyAllowed() ? AlgorithmTables.CompressionIdsAlt : AlgorithmTables.CompressionIdsShort;
      else
        result = AlgorithmTables.CompressionIds;

      return result;
    }

    public static byte[] GetDefaultPublicBytes()
    {
      byte[] result = CryptoSettings.evv ? CryptoSettings.a : AlgorithmTables.SignatureIds;
      return result;
    }

    public static byte[] GetTagBytes()
    {
      // Seeds with the restricted or the normal list depending on CryptoSettings.evv at the time
      // of the first call.
      if (tagCache.S() <= 0)
        tagCache.S(CryptoSettings.evv ? AlgorithmTables.CipherIdsTiny : AlgorithmTables.CipherIdsShort);

      // If the cache was seeded with the normal list and restricted mode is on now, the first four
      // bytes of CipherIdsTiny are appended after the existing content.
      if (CryptoSettings.evv && tagCache.yq(AlgorithmTables.CipherIdsShort))
        tagCache.t(AlgorithmTables.CipherIdsTiny, 4);

      byte[] result = tagCache.Y();

      return result;
    }

    public static int GetTagLength()
    {
      GetTagBytes();
      int result = tagCache.S();

      return result;
    }

    public static void AppendTagBytes(byte[] data, int length)
    {
      tagCache.t(data, length);
    }

    public static byte[] GetTagDefault()
    {
      byte[] result = CryptoSettings.evv ? AlgorithmTables.CipherIdsTiny : AlgorithmTables.SymmetricCipherIds;
      return result;
    }

    public static byte[] GetIvCacheBytes()
    {
      if (ivCache.S() <= 0)
        ivCache.t(AlgorithmTables.SpecialIds, 4);

      byte[] result = ivCache.Y();

      return result;
    }

    public static int GetIvCacheLength()
    {
      // Forces the lazy seeding so that the reported length is never 0 just because the cache has
      // not been read yet.
      GetIvCacheBytes();
      int result = ivCache.S();

      return result;
    }

    public static void AppendIvCache(byte[] data, int length)
    {
      ivCache.t(data, length);
    }

    public static byte[] GetSaltBytes()
    {
      byte[] result = CryptoSettings.evv ? AlgorithmTables.HashIdsShort : AlgorithmTables.HashIds;
      return result;
    }

    public static bool IsFipsMode()
    {
      bool result = fipsMode;
      return result;
    }

    public static bool IsAesNative()
    {
      bool result = aesNative;
      return result;
    }

    public static void SetAesNative(bool value)
    {
      aesNative = value;
    }

    public static void TrimBuffer(TextBuilder2 buffer, int mode)
    {
      // With BufferUnit at 8 the limit is 16. Buffers at or under the limit are left unchanged.
      int limit = BufferUnit * 2;

      if (buffer.S() > limit)
      {
        // Mode 6 trims through RJ(limit). Any other mode drops the surplus through RL;
        // TrimLineEndings uses RL(1) to remove a leading character, so a 20-byte buffer loses its
        // first 4 bytes and keeps the last 16.
        if (mode == 6)
          buffer.RJ(limit);
        else
          buffer.RL(buffer.S() - limit);
      }
    }

    public static uint DaysToSeconds(int days)
    {
      // Multiplies before casting, so 30 days gives 2,592,000 seconds.
      uint result = (uint)(days * 86400);
      return result;
    }

    public static int SecondsToDays(uint seconds)
    {
      // Rounds up to whole days. 86,400 seconds gives 1, 86,401 gives 1 + 1 = 2, and 0 gives 0.
      int result = (int)(seconds / 86400U) + (seconds % 86400U == 0U ? 0 : 1);
      return result;
    }

    public static void WriteAll(CryptoEngine engine, byte[] data, int length)
    {
      WriteRange(engine, data, 0, length);
    }

    public static void WriteRange(CryptoEngine engine, byte[] data, int offset, int end)
    {
      // Null engines, null data and empty or reversed ranges are skipped without error. Otherwise
      // the length passed is end minus offset (offset 4, end 10 hashes 6 bytes), and the final
      // flag is false so the engine keeps accumulating.
      if (engine != null && data != null && end > offset)
        engine.HashChunk(data, offset, end - offset, false);
    }

    public static void FinishCipher(CryptoEngine engine, byte[] data, int length)
    {
      if (engine != null)
      {
        // A null buffer is replaced with CryptoSettings.a and a length of zero, so the closing
        // HashChunk call with the final flag set still happens and the engine is finalized.
        if (data == null)
        {
          data = CryptoSettings.a;
          length = 0;
        }

        engine.HashChunk(data, 0, length, true);
      }
    }

    public static void CopyOutput(CryptoEngine engine, TextBuilder2 output)
    {
      // Appends the engine's current hash result to the output buffer; ByteBuffer3 callers use
      // CopyOutputStream instead.
      output.U(engine.GetHash());
    }

    public static void CopyOutputStream(CryptoEngine engine, ByteBuffer3 output)
    {
      output.F(engine.GetHash());
    }

    public static CryptoEngine CreateHashAlgorithm(int hashId)
    {
      bool allowed = true;

      // In restricted mode only ids 2, 8, 9, 10 and 11 (SHA1, SHA256, SHA384, SHA512 and SHA224 by
      // GetHashName) are allowed. Any other id is rejected with code 126 and its display name.
      if (fipsMode || CryptoSettings.evv)
        allowed = hashId == 2 || hashId == 8 || hashId == 9 || hashId == 10 || hashId == 11;

      if (!allowed)
      {
        TextBuilder2 message = new TextBuilder2();

        message.V(GetHashName(hashId));

        message.R(" is not a FIPS compliant algorithm.");
        throw new PgpException(126, message.b());
      }

      CryptoEngine result;

      // The engine is looked up by the display name from GetHashName, so an id without a name
      // there reaches InitHashWithFlag as "Unsupported Hash Algorithm".
      try
      {
        CryptoEngine engine = new CryptoEngine();
        engine.InitHashWithFlag(GetHashName(hashId), true);
        result = engine;
      }
      catch (CryptographicException ex)
      {
        // Only CryptographicException is wrapped into a PgpException; other exceptions from the
        // engine pass through unchanged.
        throw new PgpException((Exception)ex);
      }

      return result;
    }

    public static CryptoEngine GetHashResult(CryptoEngine engine)
    {
      try
      {
        // Returns a clone of the engine. Any exception from cloning is wrapped into a
        // PgpException.
        return engine.Clone();
      }
      catch (Exception ex)
      {
        throw new PgpException(ex);
      }
    }

    public static bool VerifySignature(object key, byte[] r, int rLength, byte[] s, int sLength, byte[] hash, int hashLength, string hashAlgorithm)
    {
      // This plain r then s concatenation is used only by the RSA branch; the DSA and EC branches
      // clear it and rebuild it with padding.
      TextBuilder2 signature = new TextBuilder2();

      signature.R(r, rLength);
      signature.R(s, sLength);

      if (key is ElGamalKeyParams)
        throw new PgpException(134, "Could not create asymmetric algorithm: \"ElGamal\" signature not supported.");

      bool verified;

      // The key's runtime type chooses the branch; these are the same object types LoadPublicKey
      // returns.
      if (key is DSAParameters)
      {
        DSAParameters dsaParameters = (DSAParameters)key;

        // The hash must be at least as long as Q. A 20-byte Q with a 16-byte hash throws code 120,
        // and this error is thrown rather than turned into a false result.
        if (dsaParameters.Q.Length > hashLength)
          throw new PgpException(120, "Incorrect hash size for DSA.  Requires a " + dsaParameters.Q.Length * 8 + " bit or larger hash.");

        // A longer hash is cut to Q's length, keeping its first bytes. A 32-byte hash with a
        // 20-byte Q is reduced to its first 20 bytes, and hashLength becomes 20 for the padding
        // below.
        if (dsaParameters.Q.Length < hashLength)
        {
          hashLength = dsaParameters.Q.Length;
          hash = StringHelper2.W(hash, 0, hashLength);
        }

        signature.c();

        // Builds a fixed-width signature: r is left-padded with zero bytes to hashLength, then s
        // is padded so the total reaches twice that. With a 20-byte width and a 19-byte r, one
        // zero byte goes first. A part already longer than the width is copied without padding or
        // cutting.
        while (rLength + signature.S() < hashLength)
          signature.t('\0');

        signature.R(r, rLength);

        while (sLength + signature.S() < hashLength * 2)
          signature.t('\0');

        signature.R(s, sLength);

        // A CryptographicException during setup or verification gives false, so a malformed
        // signature reads as "not verified" rather than raising an error.
        try
        {
          CryptoEngine engine = new CryptoEngine();

          engine.InitDsa(dsaParameters);

          verified = engine.VerifyDsa(signature.Y(), hash, hashAlgorithm);
        }
        catch (CryptographicException)
        {
          verified = false;
        }
      }
      else if (key is EcKey)
      {
        EcKey ecKey = (EcKey)key;

        // The minimum hash length comes from the curve size. Curve 0 gives 256 / 8 = 32 bytes. A
        // curve GetEccCurveBits does not know throws code 144 before any verification.
        int hashBytes = GetEccCurveBits(ecKey.fzs) / 8;

        if (hashBytes > hashLength)
          throw new PgpException(120, "Incorrect hash size for ECDSA.  Requires a " + hashBytes * 8 + " bit or larger hash.");

        // Unlike the DSA branch, the hash is not cut here. r and s are padded to the key's own
        // part length from ecKey.X() instead of the hash length.
        signature.c();

        int partLength = ecKey.X();

        while (rLength + signature.S() < partLength)
          signature.t('\0');

        signature.R(r, rLength);

        while (sLength + signature.S() < partLength * 2)
          signature.t('\0');

        signature.R(s, sLength);

        try
        {
          CryptoEngine engine = new CryptoEngine();

          engine.InitEdDsa(ecKey);

          // yR on the key selects the context-taking verify call.
          if (ecKey.yR())
            verified = engine.EdVerifyWithContext(hash, signature.Y());
          else
            verified = engine.EdVerify(hash, signature.Y());
        }
        catch (CryptographicException)
        {
          verified = false;
        }
      }
      else if (key is RSAParameters)
      {
        RSAParameters rsaParameters = (RSAParameters)key;

        try
        {
          // RSA gets the unpadded r then s bytes from the start of the method.
          CryptoEngine engine = new CryptoEngine();

          engine.InitRsaParameters(rsaParameters);

          verified = engine.VerifyRsa(signature.Y(), hash, hashAlgorithm);
        }
        catch (CryptographicException)
        {
          verified = false;
        }
      }
      else
      {
        // Key types that none of the branches recognize give false, while ElGamal keys throw,
        // because that check comes first.
        verified = false;
      }

      return verified;
    }

    public static void SignHash(int algorithm, object key, byte[] hash, int hashLength, string hashAlgorithm, TextBuilder2 output)
    {
      // Signing follows the same type dispatch as VerifySignature. Engine errors are not caught
      // here, so a CryptographicException reaches the caller unwrapped.
      if (key is ElGamalKeyParams)
        throw new PgpException(134, "Could not create asymmetric algorithm: \"ElGamal\" signature not supported.");

      if (key is DSAParameters)
      {
        DSAParameters dsaParameters = (DSAParameters)key;

        // Same minimum-size rule as in verification, with the message built through TextBuilder2.
        // A 20-byte Q needs a hash of at least 160 bits.
        if (dsaParameters.Q.Length > hashLength)
        {
          TextBuilder2 message = new TextBuilder2();

          message.V("Incorrect hash size for DSA.  Requires a ");
          message.J(dsaParameters.Q.Length * 8);
          message.R(" bit or larger hash.");

          throw new PgpException(120, message.b());
        }

        // Cuts the hash to Q's length, keeping its first bytes, before signing.
        if (dsaParameters.Q.Length < hashLength)
        {
          hash = StringHelper2.W(hash, 0, dsaParameters.Q.Length);

          hashLength = dsaParameters.Q.Length;
        }

        CryptoEngine engine = new CryptoEngine();

        engine.InitDsa(dsaParameters);

        output.U(engine.SignDsa(hash, hashAlgorithm));
      }
      else if (key is EcKey)
      {
        EcKey ecKey = (EcKey)key;

        // Curve bits over 8 give the minimum hash length; curve 1 needs 384 / 8 = 48 bytes.
        int hashBytes = GetEccCurveBits(ecKey.fzs) / 8;

        if (hashBytes > hashLength)
        {
          TextBuilder2 message = new TextBuilder2();

          message.m("Incorrect hash size for ECDSA.  Requires a %d bit or larger hash.", new object[] { hashBytes * 8 });

          throw new PgpException(120, message.b());
        }

        // Only algorithm 19 cuts an over-long hash to the curve size. Other EC algorithm ids sign
        // the full hash.
        if (algorithm == 19 && hashBytes < hashLength)
        {
          hash = StringHelper2.W(hash, 0, hashBytes);

          hashLength = hashBytes;
        }

        CryptoEngine engine = new CryptoEngine();

        engine.InitEdDsa(ecKey);

        // yR on the key chooses the prehash signing call; otherwise the plain call is used.
        if (ecKey.yR())
          output.U(engine.EdSignPrehash(hash));
        else
          output.U(engine.EdSign(hash));
      }
      else if (key is RSAParameters)
      {
        RSAParameters rsaParameters = (RSAParameters)key;

        CryptoEngine engine = new CryptoEngine();

        engine.InitRsaParameters(rsaParameters);

        output.U(engine.SignHashRsa(hash, hashAlgorithm));
      }
      else
      {
        // Unlike VerifySignature, an unrecognized key type is an error here, code 134.
        throw new PgpException(134, "Unsupported asymmetric algorithm.");
      }
    }

    public static byte SelectHashAlgorithm(string publicKeyAlgorithm, int minBits, byte preferred)
    {
      // Falls back to id 1 when the name is unknown, because the PgpException is swallowed. An
      // empty name also gives 1. In both cases the preferred hash is returned unchanged.
      byte algorithm = 1;

      try
      {
        algorithm = GetPublicKeyAlgorithmId(publicKeyAlgorithm);
      }
      catch (PgpException)
      {
      }

      // Only ids 17, 19, 22, 27 and 28 require a large enough digest; every other algorithm takes
      // the preferred hash as is.
      bool needsMatchingHash = algorithm == 17 || algorithm == 19 || algorithm == 22 || algorithm == 27 || algorithm == 28;

      byte result;

      // Tries the preferred hash first, then SHA1, SHA224, SHA256, SHA384 and SHA512 in that
      // order, taking the first whose digest reaches minBits. With minBits 256 and preferred 2
      // (160 bits): 2 fails, 11 (224) fails, 8 (256) wins. If none reach minBits the preferred id
      // comes back, and an unknown preferred id throws from GetHashDigestBits.
      if (!needsMatchingHash)
        result = preferred;
      else if (GetHashDigestBits(preferred) >= minBits)
        result = preferred;
      else if (GetHashDigestBits(2) >= minBits)
        result = 2;
      else if (GetHashDigestBits(11) >= minBits)
        result = 11;
      else if (GetHashDigestBits(8) >= minBits)
        result = 8;
      else if (GetHashDigestBits(9) >= minBits)
        result = 9;
      else if (GetHashDigestBits(10) >= minBits)
        result = 10;
      else
        result = preferred;

      return result;
    }

    public static CryptoEngine CreateAeadCipher(int cipher, int aeadMode, byte[] key, byte[] nonce, byte[] additionalData, int nonceLength, bool encrypt)
    {
      // The engine name joins cipher and mode, so cipher 7 with mode 3 gives "AES-GCM".
      string name = GetCipherName(cipher) + "-" + GetAeadName(aeadMode);

      // In restricted mode only AEAD modes 3 (GCM) and 2 (OCB) pass; EAX and unknown modes are
      // rejected with code 125.
      if ((fipsMode || CryptoSettings.evv) && aeadMode != 3 && aeadMode != 2)
      {
        string message = name + " is not a FIPS compliant algorithm.";
        throw new PgpException(125, message);
      }

      CryptoEngine engine = new CryptoEngine();

      try
      {
        engine.InitSymmetric(name, key, nonce, encrypt, CipherMode.CBC, PaddingMode.PKCS7);
        // The nonce is passed twice: once as the IV to InitSymmetric, then with its explicit
        // length and the additional data to SetNonce. SetNonce must run after initialization.
        engine.SetNonce(nonce, nonceLength, additionalData);
      }
      catch (CryptographicException ex)
      {
        throw new PgpException((Exception)ex);
      }

      return engine;
    }

    public static CryptoEngine CreateSymmetricCipher(int cipher, byte[] key, byte[] iv, bool encrypt, CipherMode mode, PaddingMode padding)
    {
      bool allowed = true;

      // In restricted mode AES ids 7, 8 and 9 always pass, id 2 (TripleDES) passes only when
      // CryptoEngine.IsFipsOrLegacyAllowed allows it, and every other id is rejected with code
      // 125.
      if ((fipsMode || CryptoSettings.evv) && cipher != 7 && cipher != 8 && cipher != 9)
        allowed = cipher == 2 && CryptoEngine.IsFipsOrLegacyAllowed();

      if (!allowed)
      {
        TextBuilder2 message = new TextBuilder2();

        message.V(GetSymmetricName(cipher));
        message.R(" is not a FIPS compliant algorithm.");

        throw new PgpException(125, message.b());
      }

      CryptoEngine engine;

      try
      {
        engine = new CryptoEngine();

        // This PgpException is thrown inside the try block but is not a CryptographicException, so
        // it reaches the caller as is.
        if (aesNative && (cipher == 7 || cipher == 8 || cipher == 9))
        {
          if (!CryptoEngine.IsCipherSupported("aes", key.Length, iv.Length, mode, padding, ""))
            throw new PgpException("The platform AES implementation is not supported with this cipher and padding.");
        }

        // GetCipherName maps ids 7, 8 and 9 all to "AES", so the AES key size comes only from the
        // length of the key array.
        engine.InitSymmetricCore(GetCipherName(cipher), key, iv, encrypt, mode, padding, "");
      }
      catch (CryptographicException ex)
      {
        throw new PgpException((Exception)ex);
      }

      return engine;
    }

    public static int GetCipherBlockSize(int cipher)
    {
      // The block size is looked up by engine name. Ids 7 to 9 share "AES", and ids with no name
      // become "UNKNOWN Symmetric-Key Algorithm".
      int result = CryptoEngine.BlockSizeOf(GetCipherName(cipher));

      return result;
    }

    public static object LoadPublicKey(int algorithm, int keySize, int curve)
    {
      object result;

      // Generates new key material for the given algorithm. The object's runtime type
      // (RSAParameters, DSAParameters, ElGamalKeyParams or EcKey) is what the signing and
      // verifying methods dispatch on.
      if (IsRsaKeyAlgorithm(algorithm))
      {
        RSAParameters rsaParameters = CryptoEngine.GenerateRsaParameters(keySize);

        result = rsaParameters;
      }
      else if (algorithm == 17)
      {
        DSAParameters dsaParameters = CryptoEngine.GenerateDsaParameters(keySize);

        result = dsaParameters;
      }
      else if (algorithm == 16)
      {
        // ElGamal key generation is refused in restricted mode with code 109; RSA, DSA and EC
        // generation are not checked here.
        if (fipsMode || CryptoSettings.evv)
          throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");

        AsymmetricAlgorithm elGamal = (AsymmetricAlgorithm)RandomSource.U("ElGamal");

        elGamal.KeySize = keySize;

        ElGamalKeyParams elGamalKey = elGamal.dPg(true);

        result = elGamalKey;
      }
      else if (algorithm == 19 || algorithm == 22 || algorithm == 18 || algorithm == 25 || algorithm == 26 || algorithm == 27 || algorithm == 28)
      {
        // All EC-style ids share one path driven only by the curve id; keySize is not used for
        // them.
        EcKey ecKey = CryptoEngine.CreateEdCurve(curve);

        result = ecKey;
      }
      else
      {
        TextBuilder2 message = new TextBuilder2();

        message.V("Unsupported public key algorithm: ");
        message.J(algorithm);
        message.R(".");

        throw new PgpException(109, message.b());
      }

      return result;
    }

    public static byte[] GetKeyPacketBytes(BigNumber value)
    {
      byte[] result = RandomSource.Ct(value);

      return result;
    }

    public static void WriteCurveOid(ByteBuffer3 output, int length)
    {
      // Writes length bytes from CryptoEngine.RandomBytes to the stream; AppendCurveOid does the
      // same into a TextBuilder2.
      output.F(CryptoEngine.RandomBytes(length));
    }

    public static void AppendCurveOid(TextBuilder2 output, int length)
    {
      output.U(CryptoEngine.RandomBytes(length));
    }

    public static byte[] StripEdDsaPrefix(byte[] point)
    {
      // The leading byte must be 64. An empty array throws IndexOutOfRangeException on this index
      // before the PgpException can be raised.
      if (point[0] != 64)
        throw new PgpException(109, "Unsupported EdDSA point format.");

      // Returns everything after the prefix byte, so a 33-byte point becomes 32 bytes.
      // AddEdDsaPrefix does the reverse.
      byte[] result = StringHelper2.W(point, 1, point.Length - 1);
      return result;
    }

    public static byte[] AddEdDsaPrefix(byte[] point)
    {
      // Allocates one extra byte, so a 32-byte point becomes 33 bytes with 64 in front.
      byte[] result = new byte[point.Length + 1];

      result[0] = 64;

      ArrayUtil.U(point, 0, result, 1, point.Length);

      return result;
    }

    public static long GetNowUnixTime()
    {
      long result = ToUnixMilliseconds(DateTimeValue.CreateNow());

      return result;
    }

    public static void AppendChecksum16(byte[] data, int length, TextBuilder2 output)
    {
      int sum = 0;

      // Adds each byte as an unsigned value and keeps the sum below 65536 at every step. A null
      // array skips the loop and writes two zero bytes. A length larger than the array throws.
      for (int i = 0; data != null && i < length; i++)
      {
        sum += data[i] & 255;
        sum %= 65536;
      }

      // Writes the high byte first. Bytes 0xFF and 0x02 sum to 257, which is written as 0x01 0x01.
      output.N((byte)((sum & 65280) >> 8));
      output.N((byte)(sum & 255));
    }

    public static byte[] DeriveKeyMaterial(int algorithm, byte[] sharedSecret, byte[] publicData, byte[] parameters, int length)
    {
      // Builds the info block from the algorithm id, the public data and the parameters first,
      // then derives length bytes from it and the shared secret.
      byte[] info = KeyDeriver.S(algorithm, publicData, parameters);

      byte[] result = KeyDeriver.A(algorithm, info, sharedSecret, length);

      return result;
    }

    public static bool MatchesUserIdPattern(string userId)
    {
      // The pattern needs a name with no parentheses or angle brackets. After that come an
      // optional whitespace-led "(comment)" and an optional whitespace-led "<local@domain>" in
      // that order. Anything else, such as a name that contains '<', does not match.
      bool result = userIdPattern.D(userId);

      return result;
    }

    private static DateTimeValue FromUnixMilliseconds(long milliseconds)
    {
      DateTimeValue result = new DateTimeValue(new DateTime(DateTimeConverter.F(milliseconds)));

      return result;
    }

    private static long ToUnixMilliseconds(DateTimeValue value)
    {
      DateTime dateTime = value.GetDateTime();
      long result = DateTimeConverter.U(dateTime.Ticks);

      return result;
    }

    public static int SafeLength(byte[] data)
    {
      int result = data == null ? 0 : data.Length;
      return result;
    }

    public static bool IsOneOctetLength(byte header)
    {
      // True for header values below 128, because only bit 7 is tested.
      bool result = (header & 128) == 0;
      return result;
    }

    public static int GetPacketTagFromHeader(byte header)
    {
      int result;

      // If bit 6 is set the tag is the low six bits: 0xC2 gives 194 & 63 = 2. Otherwise the tag is
      // bits 2 to 5: 0x88 gives (136 & 60) >> 2 = 2.
      if (IsBitSet(header, 6))
        result = header & 63;
      else
        result = (header & 60) >> 2;

      return result;
    }

    public static bool IsEmptyOrExistingDirectory(string directory, string fileName, string extension)
    {
      bool result;

      // An empty or null directory always counts as valid; otherwise the result is FileHandle's
      // directory check.
      if (IsNullOrEmpty(directory))
        result = true;
      else
        result = IsDirectoryPath(directory);

      return result;
    }

    public static void AppendJoinedPath(string directory, string fileName, TextBuilder2 output)
    {
      // Three cases. With no directory, the file name is used alone. With an existing directory, a
      // rooted file name wins and a relative one is joined to it. With a directory string that is
      // not a directory, that string is used as the whole path.
      if (IsNullOrEmpty(directory))
      {
        output.V(fileName);
      }
      else if (IsDirectoryPath(directory))
      {
        if (IsRootedPath(fileName))
          output.V(fileName);
        else
          JoinPath(directory, fileName, output);
      }
      else
      {
        output.V(directory);
      }
    }

    public static bool IsRootedPath(string path)
    {
      TextBuilder2 text = new TextBuilder2();

      text.V(path);

      // An empty or null path is not rooted.
      if (text.S() == 0)
        return false;

      // A leading slash or backslash means rooted.
      if (text.yJ("\\") || text.yJ("/"))
        return true;

      // A colon at index 1, as in a drive letter path such as "C:\keys", also counts as rooted.
      // "keys/a" is not rooted.
      if (text.yX(':') == 1)
        return true;

      return false;
    }

    public static bool IsDirectoryPath(string path)
    {
      bool result = new FileHandle(path).Gt();

      return result;
    }

    public static bool IsEmptyPath(string path)
    {
      bool result = new FileHandle(path).c();

      return result;
    }

    public static void DeleteFileIfExists(string path)
    {
      // Deletes only after checking for the file, so a missing path is not an error.
      if (System.IO.File.Exists(path))
        System.IO.File.Delete(path);
    }

    public static void AppendTrailingSeparator(string directory, TextBuilder2 output)
    {
      // Writes the directory into the buffer first, so an empty directory leaves the buffer empty
      // and gets no separator.
      output.V(directory);

      if (output.S() == 0)
        return;

      // Adds the platform separator only when the text ends in neither a backslash nor a slash, so
      // "keys" gains one and "keys/" does not.
      if (!output.yc("\\") && !output.yc("/"))
        output.t(pathSeparator);
    }

    public static void JoinPath(string directory, string fileName, TextBuilder2 output)
    {
      // Clears the output first, so anything already in it is lost. "keys" and "a.asc" give
      // "keys", the separator, then "a.asc".
      output.c();

      AppendTrailingSeparator(directory, output);

      output.R(fileName);
    }

    public static void ReadFileInto(string path, TextBuilder2 output)
    {
      int count = 0;
      // Reads in 4096-byte chunks and appends each to output until dPM returns 0 or less. The
      // output is not cleared first.
      byte[] buffer = new byte[4096];

      FileReader reader = null;

      try
      {
        reader = new FileReader(path);

        while ((count = reader.dPM(buffer)) > 0)
          output.R(buffer, count);
      }
      catch (IOException ex)
      {
        // IO failures become code 115 with the underlying message attached.
        throw new PgpException(115, "Read key file error: " + PgpException.D((Exception)ex));
      }
      finally
      {
        if (reader != null)
        {
          try
          {
            // Errors while closing are ignored so that they cannot replace an earlier exception or
            // a successful read.
            reader.djr();
          }
          catch (IOException)
          {
          }
        }
      }
    }

    public static void WriteFile(string path, byte[] data, int length)
    {
      CertificateFileWriter writer = null;

      try
      {
        writer = new CertificateFileWriter(path);

        // Writes the first length bytes. Write errors are not wrapped, and close errors in the
        // finally block are ignored.
        writer.uu(data, 0, length);
      }
      finally
      {
        if (writer != null)
        {
          try
          {
            writer.djr();
          }
          catch (IOException)
          {
          }
        }
      }
    }

    public static void CopyFile(string sourcePath, string targetPath)
    {
      TextBuilder2 content = new TextBuilder2();

      // The whole source file is held in memory and then written out in one call.
      ReadFileInto(sourcePath, content);

      WriteFile(targetPath, content.Y(), content.S());
    }

    public static void EnsureDirectory(string path)
    {
      FileHandle file = new FileHandle(path);

      // Only runs when FileHandle.c() reports false. The directory to create comes from
      // FileHandle.GG() and is made absolute first.
      if (!file.c())
      {
        try
        {
          string directory = new FileHandle(path).GG();
          System.IO.Directory.CreateDirectory(System.IO.Path.GetFullPath(directory));
        }
        catch (Exception)
        {
          // Any failure, of any exception type, becomes code 116 naming the original path.
          throw new PgpException(116, "Cannot create directory " + path);
        }
      }
    }

    public static int GetStringLength(string value)
    {
      int result;

      if (IsNullOrEmpty(value))
        result = 0;
      else
        result = value.Length;

      return result;
    }

    public static void TrimLineEndings(TextBuilder2 text)
    {
      // Removes leading CR and LF one character at a time with RL(1), then trailing ones by
      // keeping all but the last character. "\r\nabc\n" becomes "abc"; spaces are kept.
      while (text.yJ("\r") || text.yJ("\n"))
        text.RL(1);

      while (text.yc("\r") || text.yc("\n"))
        text.X(0, text.S() - 1);
    }

    public static void WriteLinesWithCrlf(byte[] data, int length, ByteBuffer3 output)
    {
      for (int i = 0; i < length; i++)
      {
        char c = (char)data[i];

        // Inserts a CR only before an LF that is not already preceded by one, so "a\nb\r\nc"
        // becomes "a\r\nb\r\nc" and existing CRLF pairs are not doubled.
        if (c == '\n' && (i == 0 || data[i - 1] != 13))
          output.Y('\r');

        output.Y(c);
      }
    }

    public static void ConvertLineEndings(ByteBuffer3 input, ByteBuffer3 output)
    {
      // Runs SplitLines over the whole buffer with trailing-blank trimming on and no carry-over
      // buffer.
      SplitLines(input.c(), input.J(), true, output, null);
    }

    public static void SplitLines(byte[] data, int length, bool trimTrailing, ByteBuffer3 output, ByteBuffer3 pending)
    {
      int lineStart = 0;
      int contentEnd = 0;
      byte[] chunk = null;

      // Bytes carried over from an earlier call are put in front of the new data so that a line
      // split across calls is handled as one line.
      if (pending != null && pending.J() > 0)
      {
        chunk = new byte[length];
        ArrayUtil.U(data, 0, chunk, 0, length);

        length += pending.J();
        data = new byte[length];

        ArrayUtil.U(pending.c(), 0, data, 0, pending.J());
        ArrayUtil.U(chunk, 0, data, pending.J(), chunk.Length);
      }

      // contentEnd marks the end of the last character that is not a space or tab. At a CR or LF
      // only the text up to it is written, so trailing blanks on each line are dropped. Tracing
      // "ab  \r\n": "ab" and the CR are written at index 4, the LF alone at index 5, and the
      // output is "ab\r\n".
      for (int i = 0; i < length; i++)
      {
        char c = (char)data[i];

        if (c == '\r' || c == '\n')
        {
          // contentEnd is not reset per line. A line of blanks leaves it at or below lineStart, so
          // nothing but the line break is written for that line.
          if (contentEnd > lineStart)
          {
            chunk = new byte[contentEnd - lineStart];

            ArrayUtil.U(data, lineStart, chunk, 0, chunk.Length);

            output.F(chunk);
          }

          // Each CR and LF is written separately and unchanged; line breaks are not converted
          // here.
          output.Y(c);

          lineStart = i + 1;
        }
        else if (c != ' ' && c != '\t')
        {
          contentEnd = i + 1;
        }
      }

      // Text after the last line break is trimmed and written when trimTrailing is set. Otherwise
      // it is kept in pending, so a later call can finish the line.
      if (lineStart < length)
      {
        chunk = new byte[length - lineStart];

        ArrayUtil.U(data, lineStart, chunk, 0, chunk.Length);

        if (trimTrailing)
        {
          int end = chunk.Length - 1;

          while (end >= 0 && (chunk[end] == 32 || chunk[end] == 9))
            end--;

          output.k(chunk, end + 1);
        }
        else if (pending != null)
        {
          pending.b(chunk);
        }
      }
      else if (pending != null)
      {
        // When the data ends exactly on a line break, the carry-over buffer is cleared so that old
        // bytes are not prefixed next time.
        pending.Y();
      }
    }

    public static bool IsNullOrEmpty(string value)
    {
      bool result = value == null || value.Length == 0;
      return result;
    }

    public static string FormatErrorMessage(int code, string detail)
    {
      // Codes with no text, including several that this class throws such as 109, 125 and 126,
      // produce a result that starts with a space. 103 with "x" gives "Checksum failed. x".
      string result = GetErrorText(code) + " " + detail;
      return result;
    }

    public static string GetErrorText(int code)
    {
      string result;

      switch (code)
      {
        case 101:
          result = "Cannot decode ASCII Armor data.";
          break;

        case 102:
          result = "Unknown ASCII Armor data type.";
          break;

        case 103:
          result = "Checksum failed.";
          break;

        case 104:
          result = "Unknown ASCII Armor header.";
          break;

        case 105:
          result = "Cannot decode PGP Packet.";
          break;

        case 106:
          result = "Cannot encode PGP Packet.";
          break;

        case 107:
          result = "Unknown PGP Packet tag.";
          break;

        case 120:
          result = "Cannot create signature.";
          break;

        case 121:
          result = "Invalid UserId.";
          break;

        case 122:
          result = "Invalid passphrase.";
          break;

        case 123:
          result = "Data encryption failed.";
          break;

        case 111:
          result = "Internal error.";
          break;

        case 112:
          result = "Feature not supported.";
          break;

        case 113:
          result = "Secret data was not encrypted.";
          break;

        case 114:
          result = "Cannot find the key.";
          break;

        case 128:
          result = "Invalid key usage.";
          break;

        case 130:
          result = "Cannot decrypt data.";
          break;

        case 131:
          result = "Data is not compressed.";
          break;

        case 147:
          result = "Cannot decode kbx keyring.";
          break;

        case 129:
          result = "Component is busy.";
          break;

        case 141:
          result = "No input data.";
          break;

        // Unlisted codes give an empty string rather than an error.
        default:
          result = "";
          break;
      }

      return result;
    }

    public static void AppendBigEndianBytes(TextBuilder2 output, long value, int count)
    {
      byte[] bytes = new byte[count];

      // Writes exactly count bytes produced by StringHelper2.q from value.
      StringHelper2.q(value, bytes, 0, count);

      output.U(bytes);
    }

    public static int ReadPackedInt(byte[] data, int offset, int length)
    {
      int result = StringHelper2.E(data, offset, length);

      return result;
    }

    public static long ReadPackedLong(byte[] data, int offset, int length)
    {
      long result = StringHelper2.Cx(data, offset, length);

      return result;
    }

    public static void AppendSlice(TextBuilder2 output, byte[] data, int offset, int length)
    {
      output.R(StringHelper2.Ct(data, offset, length));
    }

    public static void WriteStringBytes(ByteBuffer3 output, string value)
    {
      output.F(GetStringBytes(value));
    }

    public static byte[] GetStringBytes(string value)
    {
      byte[] result = StringHelper2.aY(value);

      return result;
    }

    public static int GetAeadTagSize(int aeadMode)
    {
      int result;

      // All three AEAD modes use a 16-byte tag; any other mode throws code 125.
      if (aeadMode == 1 || aeadMode == 2 || aeadMode == 3)
        result = 16;
      else
        throw new PgpException(125, "Invalid AEAD algorithm.");

      return result;
    }

    public static int GetAeadNonceSize(int aeadMode)
    {
      int result;

      // Nonce length depends on the mode: 16 bytes for EAX, 15 for OCB and 12 for GCM. Unknown
      // modes throw code 125.
      if (aeadMode == 1)
        result = 16;
      else if (aeadMode == 2)
        result = 15;
      else if (aeadMode == 3)
        result = 12;
      else
        throw new PgpException(125, "Invalid AEAD algorithm.");

      return result;
    }

    public static int GetCipherKeyBytes(int algorithm)
    {
      int result;

      // Ids 8, 11 and 12 give 16 bytes, 9 gives 24, and 10 and 14 give 32; any other id gives 0.
      switch (algorithm)
      {
        case 8:
        case 11:
        case 12:
          result = 16;
          break;

        case 9:
          result = 24;
          break;

        case 10:
        case 14:
          result = 32;
          break;

        default:
          result = 0;
          break;
      }

      return result;
    }

    public static void AppendFileName(string path, TextBuilder2 output)
    {
      output.V(System.IO.Path.GetFileName(path));
    }

    public static bool IsBitSet(byte value, int bit)
    {
      // Bit 0 is the least significant bit, so IsBitSet(0x40, 6) is true.
      bool result = ((value & (1 << bit)) != 0);
      return result;
    }

    public static void CopyBytes(byte[] src, int src_offset, byte[] dst, int dst_offset, int length)
    {
      DictionaryHelper.D(src, src_offset, dst, dst_offset, length);
    }

    public static int Min(int a, int b)
    {
      int result = ((a < b) ? a : b);
      return result;
    }

    public static int GetCipherKeyBits(int cipher)
    {
      int result;

      // Key sizes in bits by symmetric id: 2 gives 192, 9 gives 256. Plaintext (0) and unknown ids
      // give 0.
      switch (cipher)
      {
        case 0:
          result = 0;
          break;

        case 1:
          result = 128;
          break;

        case 2:
          result = 192;
          break;

        case 3:
          result = 128;
          break;

        case 4:
          result = 128;
          break;

        case 7:
          result = 128;
          break;

        case 8:
          result = 192;
          break;

        case 9:
          result = 256;
          break;

        case 10:
          result = 256;
          break;

        default:
          result = 0;
          break;
      }

      return result;
    }

    public static bool ContainsByte(byte[] data, byte value)
    {
      if (data == null || data.Length == 0)
        return false;

      for (int i = 0; i < data.Length; i++)
      {
        if (data[i] == value)
          return true;
      }

      return false;
    }

    public static bool IsAlphanumeric(char c)
    {
      bool result;

      // Only ASCII letters and digits count; accented letters and other Unicode letters give
      // false.
      if (c >= 'a' && c <= 'z')
        result = true;
      else if (c >= 'A' && c <= 'Z')
        result = true;
      else if (c >= '0' && c <= '9')
        result = true;
      else
        result = false;

      return result;
    }

    public static int GetCurveIdFromOid(byte[] oid)
    {
      int result;

      // Compares the OID bytes against each known table and returns the first matching curve id,
      // or -1 when none matches.
      if (StringHelper2.GG(AlgorithmTables.EcPublicKeyOid, oid))
        result = 0;
      else if (StringHelper2.GG(AlgorithmTables.CurveOidA, oid))
        result = 1;
      else if (StringHelper2.GG(AlgorithmTables.CurveOidB, oid))
        result = 2;
      else if (StringHelper2.GG(AlgorithmTables.OidKeyA, oid))
        result = 3;
      else if (StringHelper2.GG(AlgorithmTables.OidKeyB, oid))
        result = 5;
      else if (StringHelper2.GG(AlgorithmTables.CurveOidC, oid))
        result = 10;
      else if (StringHelper2.GG(AlgorithmTables.OidCertA, oid))
        result = 14;
      else if (StringHelper2.GG(AlgorithmTables.OidCertB, oid))
        result = 16;
      else if (StringHelper2.GG(AlgorithmTables.OidCertC, oid))
        result = 17;
      else
        result = -1;

      return result;
    }

    public static byte[] GetCurveOid(int curve)
    {
      byte[] result;

      // Unknown curve ids, including 4 and 6, throw code 144.
      if (curve == 0)
        result = AlgorithmTables.EcPublicKeyOid;
      else if (curve == 1)
        result = AlgorithmTables.CurveOidA;
      else if (curve == 2)
        result = AlgorithmTables.CurveOidB;
      else if (curve == 3)
        result = AlgorithmTables.OidKeyA;
      else if (curve == 5)
        result = AlgorithmTables.OidKeyB;
      else if (curve == 10)
        result = AlgorithmTables.CurveOidC;
      else if (curve == 14)
        result = AlgorithmTables.OidCertB;
      else if (curve == 16)
        result = AlgorithmTables.OidCertC;
      else if (curve == 17)
        result = AlgorithmTables.OidCertA;
      else
        throw new PgpException(144, "Unknown ecc algorithm: " + curve + ".");

      return result;
    }

    public static int GetEccCurveBits(int curve)
    {
      int result;

      // The bit size sets the minimum hash length in SignHash and VerifySignature; curve 1 gives
      // 384 bits, so at least 48 bytes. Curves 5, 6, 14, 16 and 17 are not listed and throw code
      // 144.
      if (curve == 0)
        result = 256;
      else if (curve == 1)
        result = 384;
      else if (curve == 2)
        result = 512;
      else if (curve == 3)
        result = 256;
      else if (curve == 10)
        result = 256;
      else if (curve == 4)
        result = 512;
      else
        throw new PgpException(144, "Unknown algorithm: " + curve + ".");

      return result;
    }

    public static string GetSignatureTypeName(int type)
    {
      string result;

      // Display names for signature types; unknown values get a fixed fallback text rather than an
      // error.
      switch (type)
      {
        case 0:
          result = "Signature of a binary document";
          break;

        case 1:
          result = "Signature of a canonical text document";
          break;

        case 2:
          result = "Standalone signature";
          break;

        case 16:
          result = "Generic certification of a User ID and Public-Key packet";
          break;

        case 17:
          result = "Persona certification of a User ID and Public-Key packet";
          break;

        case 18:
          result = "Casual certification of a User ID and Public-Key packet";
          break;

        case 19:
          result = "Positive certification of a User ID and Public-Key packet";
          break;

        case 24:
          result = "Subkey Binding Signature";
          break;

        case 25:
          result = "Primary Key Binding Signature";
          break;

        case 31:
          result = "Signature directly on a key";
          break;

        case 32:
          result = "Key revocation signature";
          break;

        case 40:
          result = "Subkey revocation signature";
          break;

        case 48:
          result = "Certification revocation signature";
          break;

        case 64:
          result = "Timestamp signature";
          break;

        case 80:
          result = "Third-Party Confirmation signature";
          break;

        default:
          result = "Unsupported Signature Type";
          break;
      }

      return result;
    }

    public static string GetPacketTypeName(int type)
    {
      string result;

      // Display names for packet tags such as those from GetPacketTagFromHeader; unknown tags get
      // "UNKNOWN Packet".
      switch (type)
      {
        case 1:
          result = "Public-Key Encrypted Session Key Packet";
          break;

        case 2:
          result = "Signature Packet";
          break;

        case 3:
          result = "Symmetric-Key Encrypted Session Key Packet";
          break;

        case 4:
          result = "One-Pass Signature Packet";
          break;

        case 5:
          result = "Secret-Key Packet";
          break;

        case 6:
          result = "Public-Key Packet";
          break;

        case 7:
          result = "Secret-Subkey Packet";
          break;

        case 8:
          result = "Compressed Data Packet";
          break;

        case 9:
          result = "Symmetrically Encrypted Data Packet";
          break;

        case 10:
          result = "Marker Packet (Obsolete Literal Packet)";
          break;

        case 11:
          result = "Literal Data Packet";
          break;

        case 12:
          result = "Trust Packet";
          break;

        case 13:
          result = "User ID Packet";
          break;

        case 14:
          result = "Public-Subkey Packet";
          break;

        case 17:
          result = "User Attribute Packet";
          break;

        case 18:
          result = "Symmetrically Encrypted Integrity Protected Data Packet";
          break;

        case 19:
          result = "Modification Detection Code Packet";
          break;

        case 20:
          result = "Reserved (AEAD Encrypted Data Packet)";
          break;

        case 21:
          result = "Padding Packet";
          break;

        default:
          result = "UNKNOWN Packet";
          break;
      }

      return result;
    }

    public static string GetSubpacketTypeName(int type)
    {
      string result;

      // Display names for subpacket types; the preference types 11, 21, 22, 34 and 39 are also the
      // ones FormatPreferences accepts.
      switch (type)
      {
        case 2:
          result = "Signature Creation Time";
          break;

        case 3:
          result = "Signature Expiration Time";
          break;

        case 4:
          result = "Exportable Certification";
          break;

        case 5:
          result = "Trust Signature";
          break;

        case 6:
          result = "Regular Expression";
          break;

        case 7:
          result = "Revocable";
          break;

        case 9:
          result = "Key Expiration Time";
          break;

        case 10:
          result = "Placeholder for backward compatibility";
          break;

        case 11:
          result = "Preferred Symmetric Algorithms";
          break;

        case 12:
          result = "Revocation Key";
          break;

        case 16:
          result = "Issuer";
          break;

        case 20:
          result = "Notation Data";
          break;

        case 21:
          result = "Preferred Hash Algorithms";
          break;

        case 22:
          result = "Preferred Compression Algorithms";
          break;

        case 23:
          result = "Key Server Preferences";
          break;

        case 24:
          result = "Preferred Key Server";
          break;

        case 25:
          result = "Primary User ID";
          break;

        case 26:
          result = "Policy URI";
          break;

        case 27:
          result = "Key Flags";
          break;

        case 28:
          result = "Signer's User ID";
          break;

        case 29:
          result = "Reason for Revocation";
          break;

        case 30:
          result = "Features";
          break;

        case 31:
          result = "Signature Target";
          break;

        case 32:
          result = "Embedded Signature";
          break;

        case 33:
          result = "Issuer Fingerprint";
          break;

        case 34:
          result = "Reserved (Preferred AEAD Algorithms)";
          break;

        case 35:
          result = "Intended Recipient Fingerprint";
          break;

        case 39:
          result = "Preferred AEAD cipher suites";
          break;

        default:
          result = "UNKNOWN Subpacket";
          break;
      }

      return result;
    }

    public static byte GetHashAlgorithmId(string name)
    {
      // An empty name falls back to the first byte of the tag cache, which seeds that cache if it
      // is still empty.
      if (IsNullOrEmpty(name))
        return GetTagBytes()[0];

      TextBuilder2 text = new TextBuilder2();

      text.V(name);

      // After O(), the text is compared against uppercase names. Both SHA-3 spellings are
      // accepted, so "SHA3-256" gives 12. Unknown names throw code 126.
      text.O();

      byte result;

      if (text.yR("MD5"))
        result = 1;
      else if (text.yR("SHA1"))
        result = 2;
      else if (text.yR("RIPEMD160"))
        result = 3;
      else if (text.yR("SHA256"))
        result = 8;
      else if (text.yR("SHA384"))
        result = 9;
      else if (text.yR("SHA512"))
        result = 10;
      else if (text.yR("SHA224"))
        result = 11;
      else if (text.yR("SHA3_256") || text.yR("SHA3-256"))
        result = 12;
      else if (text.yR("SHA3_512") || text.yR("SHA3-512"))
        result = 14;
      else
        throw new PgpException(126, "Unknown hash: " + name + ".");

      return result;
    }

    public static bool IsRsaKeyAlgorithm(int algorithm)
    {
      bool result = algorithm == 1 || algorithm == 2 || algorithm == 3;

      return result;
    }

    public static byte GetPublicKeyAlgorithmId(string name)
    {
      // An empty name means RSA, id 1. SelectHashAlgorithm and ResolveSubkeyAlgorithm rely on this
      // fallback.
      if (IsNullOrEmpty(name))
        return 1;

      TextBuilder2 text = new TextBuilder2();

      text.V(name);

      text.O();

      byte result;

      // "RSA-LEGACY" maps to 255, which GetPublicKeyName shows as "RSA-Legacy". Unknown names
      // throw code 109.
      if (text.yR("RSA"))
        result = 1;
      else if (text.yR("RSA-LEGACY"))
        result = byte.MaxValue;
      else if (text.yR("RSA ENCRYPT-ONLY"))
        result = 2;
      else if (text.yR("RSA SIGN-ONLY"))
        result = 3;
      else if (text.yR("ELGAMAL"))
        result = 16;
      else if (text.yR("DSA"))
        result = 17;
      else if (text.yR("ECDH"))
        result = 18;
      else if (text.yR("ECDSA"))
        result = 19;
      else if (text.yR("EDDSA"))
        result = 22;
      else if (text.yR("X25519"))
        result = 25;
      else if (text.yR("X448"))
        result = 26;
      else if (text.yR("ED25519"))
        result = 27;
      else if (text.yR("ED448"))
        result = 28;
      else
        throw new PgpException(109, "Unknown public-key algorithm: " + name + ".");

      return result;
    }

    public static byte ResolveSubkeyAlgorithm(byte primaryAlgorithm, string algorithmName, int usage)
    {
      // Usage bits: 2 means sign, 32 means authenticate, and 4 or 8 means encrypt. The mask 12
      // covers the same two encrypt bits as the separate checks.
      bool canSign = ((usage & 2) != 0);
      bool canAuthenticate = ((usage & 32) != 0);
      bool canEncrypt = ((usage & 12) != 0 || (usage & 4) != 0 || (usage & 8) != 0);

      // With no algorithm name, the subkey algorithm is derived from the primary key and the
      // requested usage, and the usage check below is skipped.
      if (IsNullOrEmpty(algorithmName))
      {
        // A subkey that both signs or authenticates and encrypts can only be RSA.
        if ((canSign || canAuthenticate) && canEncrypt)
          return 1;

        if (IsRsaKeyAlgorithm(primaryAlgorithm))
          return 1;

        // A DSA primary keeps DSA for signing or authentication. For encryption it gets RSA in
        // restricted mode and ElGamal (16) otherwise.
        if (primaryAlgorithm == 17)
        {
          if (canAuthenticate || canSign)
            return 17;

          if (CryptoSettings.evv)
            return 1;

          return 16;
        }

        // ECDSA and EdDSA primaries get ECDH (18) for encryption. Ed25519 and Ed448 get X25519
        // (25) and X448 (26), so primary 27 with usage 4 gives 25.
        if (primaryAlgorithm == 19 || primaryAlgorithm == 22)
          return canEncrypt ? (byte)18 : primaryAlgorithm;

        if (primaryAlgorithm == 27)
          return canEncrypt ? (byte)25 : primaryAlgorithm;

        if (primaryAlgorithm == 28)
          return canEncrypt ? (byte)26 : primaryAlgorithm;
      }

      // Reached with an explicit name, or with no name when the primary is none of the cases
      // above; that case resolves to RSA through GetPublicKeyAlgorithmId's empty-name fallback.
      byte algorithm = GetPublicKeyAlgorithmId(algorithmName);

      // Passes zero key flags so the check is based only on the algorithm; DSA with an encrypt
      // usage fails with code 144.
      if (!IsKeyUsageValid(algorithm, 0, canEncrypt, canSign || canAuthenticate))
      {
        TextBuilder2 message = new TextBuilder2();

        message.Y("Provided subkey options are incompatible: Usage - 0x%02X, Algorithm - %s", new object[] { usage, algorithmName });

        throw new PgpException(144, message.b());
      }

      return algorithm;
    }

    public static bool IsKeyUsageValid(int algorithm, int keyFlags, bool encrypt, bool sign)
    {
      // With key flags present, the flags decide: encrypting needs bit 4 or 8, and signing needs
      // bit 2.
      if (keyFlags > 0)
      {
        if (encrypt && (keyFlags & 4) == 0 && (keyFlags & 8) == 0)
          return false;

        if (sign && (keyFlags & 2) == 0)
          return false;
      }
      else
      {
        // Without flags, sign-only algorithms (17, 3, 19, 22, 27, 28) cannot encrypt, and
        // encrypt-only ones (16, 2, 18, 25, 26) cannot sign.
        if (encrypt && (algorithm == 17 || algorithm == 3 || algorithm == 19 || algorithm == 22 || algorithm == 27 || algorithm == 28))
          return false;

        if (sign && (algorithm == 16 || algorithm == 2 || algorithm == 18 || algorithm == 25 || algorithm == 26))
          return false;
      }

      return true;
    }

    public static bool IsCurveAllowed(int algorithm, int curve)
    {
      bool result;

      // Allowed pairs: ECDSA with curves 0, 1, 2 or 10; EdDSA with 3 or 4; ECDH with 5, 0, 1, 2 or
      // 10; and the fixed pairs 27 with 3, 28 with 4, 25 with 5 and 26 with 6. So (18, 5) is
      // allowed and (22, 5) is not.
      if (algorithm == 19 && (curve == 0 || curve == 1 || curve == 2 || curve == 10))
        result = true;
      else if (algorithm == 22 && (curve == 3 || curve == 4))
        result = true;
      else if (algorithm == 18 && (curve == 5 || curve == 0 || curve == 1 || curve == 2 || curve == 10))
        result = true;
      else if ((algorithm == 27 && curve == 3) || (algorithm == 28 && curve == 4) || (algorithm == 25 && curve == 5) || (algorithm == 26 && curve == 6))
        result = true;
      else
        result = false;

      return result;
    }

    public static int ResolveCurveId(byte algorithm, byte primaryAlgorithm, string primaryCurve, string algorithmName, string curveName, int usage)
    {
      // Starts at -1. Every path that does not return early and leaves the value at -1 ends in the
      // code 144 error below.
      int curve = -1;

      bool canSign = ((usage & 2) != 0);
      bool canAuthenticate = ((usage & 32) != 0);
      bool canEncrypt = ((usage & 12) != 0 || (usage & 4) != 0 || (usage & 8) != 0);

      // An explicit curve name wins. It is reset to -1 when an algorithm name is also given and
      // the pair fails IsCurveAllowed; an unknown curve name is already -1.
      if (!IsNullOrEmpty(curveName))
      {
        curve = GetCurveIdFromName(curveName);

        if (!(IsNullOrEmpty(algorithmName) || IsCurveAllowed(GetPublicKeyAlgorithmId(algorithmName), curve)))
          curve = -1;
      }
      else if (!IsNullOrEmpty(algorithmName))
      {
        // With only an algorithm name, fixed defaults are used: ECDSA gets curve 0, EdDSA and
        // Ed25519 get 3, Ed448 gets 4, X25519 gets 5 and X448 gets 6.
        algorithm = GetPublicKeyAlgorithmId(algorithmName);

        if (algorithm == 19)
          return 0;

        if (algorithm == 22)
          return 3;

        // ECDH follows the primary curve but swaps between ids 3 and 5 by usage, so encryption
        // uses 5 and signing or authentication uses 3. With no primary curve it defaults to 0.
        if (algorithm == 18)
        {
          if (IsNullOrEmpty(primaryCurve))
            return 0;

          curve = GetCurveIdFromName(primaryCurve);

          if (curve == 3 && canEncrypt)
            curve = 5;
          else if (curve == 5 && (canSign || canAuthenticate))
            curve = 3;
        }
        else
        {
          // Names that map to none of these ids, such as "RSA", leave the curve at -1 and end in
          // the error.
          if (algorithm == 27)
            return 3;

          if (algorithm == 28)
            return 4;

          if (algorithm == 25)
            return 5;

          if (algorithm == 26)
            return 6;
        }
      }
      else
      {
        // With neither name, the curve comes from the primary key. ECDSA reuses the primary curve
        // or defaults to 0.
        if (primaryAlgorithm == 19)
        {
          if (IsNullOrEmpty(primaryCurve))
            return 0;

          curve = GetCurveIdFromName(primaryCurve);
        }
        else if (primaryAlgorithm == 22)
        {
          // An EdDSA primary gives 5 for encryption and 3 otherwise.
          return canEncrypt ? 5 : 3;
        }
        else if (primaryAlgorithm == 27 || primaryAlgorithm == 28 || primaryAlgorithm == 25 || primaryAlgorithm == 26)
        {
          // For these primaries the choice depends on the algorithm argument, not on the primary
          // id; an argument outside 25 to 28 falls through to the error.
          if (algorithm == 27)
            return 3;

          if (algorithm == 28)
            return 4;

          if (algorithm == 25)
            return 5;

          if (algorithm == 26)
            return 6;
        }
        else
        {
          return 0;
        }
      }

      // Reached only when no branch returned a curve; the message quotes the caller's algorithm
      // name and curve name as they were given.
      if (curve == -1)
      {
        TextBuilder2 message = new TextBuilder2();

        message.Y("Provided subkey options are incompatible: Algorithm - %s, Curve - %s", new object[] { algorithmName, curveName });

        throw new PgpException(144, message.b());
      }

      return curve;
    }

    public static int ResolveEccCurve(byte algorithm, string curveName)
    {
      int curve = -1;

      // ECDSA defaults to curve 0 and EdDSA to 3 when no curve name is given. Ed25519 and Ed448
      // always return 3 and 4 regardless of the name.
      if (algorithm == 19)
      {
        if (IsNullOrEmpty(curveName))
          return 0;

        curve = GetCurveIdFromName(curveName);
      }
      else if (algorithm == 22)
      {
        if (IsNullOrEmpty(curveName))
          return 3;

        curve = GetCurveIdFromName(curveName);
      }
      else
      {
        if (algorithm == 27)
          return 3;

        if (algorithm == 28)
          return 4;
      }

      // ECDSA accepts curves 0, 1, 2, 10, 14, 16 and 17. Every other algorithm, EdDSA included,
      // accepts only curve 3. Other ids keep -1 and always reach the error.
      if (algorithm == 19)
      {
        if (curve == 0 || curve == 1 || curve == 2 || curve == 10 || curve == 14 || curve == 16 || curve == 17)
          return curve;
      }
      else if (curve == 3)
      {
        return curve;
      }

      // The error quotes the curve name as given and the algorithm's display name, with code 144.
      TextBuilder2 message = new TextBuilder2();

      message.V("The curve '");
      message.R(curveName);
      message.R("' is unsupported for PublicKeyAlgorithm '");
      message.R(GetPublicKeyName(algorithm));
      message.R("'.");

      throw new PgpException(144, message.b());
    }

    // Misc Methods
    public static int GetCurveIdFromName(string name)
    {
      TextBuilder2 text = new TextBuilder2();
      text.V(name);
      // After q(), the text is compared against lowercase names; unknown names give -1 instead of
      // throwing.
      text.q();

      int result;

      if (text.yR("secp256r1"))
        result = 0;
      else if (text.yR("secp384r1"))
        result = 1;
      else if (text.yR("secp521r1"))
        result = 2;
      else if (text.yR("ed25519"))
        result = 3;
      else if (text.yR("curve25519"))
        result = 5;
      else if (text.yR("curve448"))
        result = 6;
      else if (text.yR("secp256k1"))
        result = 10;
      else if (text.yR("brainpoolp256r1"))
        result = 14;
      else if (text.yR("brainpoolp384r1"))
        result = 16;
      else if (text.yR("brainpoolp512r1"))
        result = 17;
      else
        result = -1;

      return result;
    }

    public static string GetCurveName(int curve)
    {
      string result;

      // Reverse lookup for display; unknown ids give an empty string.
      if (curve == 0)
        result = "secp256r1";
      else if (curve == 1)
        result = "secp384r1";
      else if (curve == 2)
        result = "secp521r1";
      else if (curve == 3)
        result = "Ed25519";
      else if (curve == 4)
        result = "Ed448";
      else if (curve == 5)
        result = "Curve25519";
      else if (curve == 6)
        result = "Curve448";
      else if (curve == 10)
        result = "secp256k1";
      else if (curve == 14)
        result = "BrainpoolP256r1";
      else if (curve == 16)
        result = "BrainpoolP384r1";
      else if (curve == 17)
        result = "BrainpoolP512r1";
      else
        result = "";

      return result;
    }

    public static byte GetSymmetricAlgorithmId(string name)
    {
      // An empty name falls back to the first byte of the current default key list, which depends
      // on restricted mode.
      if (IsNullOrEmpty(name))
        return GetDefaultKeyBytes()[0];

      TextBuilder2 text = new TextBuilder2();

      text.V(name);

      text.O();

      byte result;

      // Exact names are checked first, so "AES128" alone gives 7. TRIPLEDES and 3DES both give 2,
      // and CAST5 and CAST both give 3.
      if (text.yR("PLAINTEXT"))
        result = 0;
      else if (text.yR("IDEA"))
        result = 1;
      else if (text.yR("TRIPLEDES") || text.yR("3DES"))
        result = 2;
      else if (text.yR("CAST5") || text.yR("CAST"))
        result = 3;
      else if (text.yR("BLOWFISH"))
        result = 4;
      else if (text.yR("AES128"))
        result = 7;
      else if (text.yR("AES192"))
        result = 8;
      else if (text.yR("AES256"))
        result = 9;
      else if (text.yR("TWOFISH"))
        result = 10;
      else if (text.yc("OCB") || text.yc("GCM") || text.yc("EAX"))
      {
        // A name ending in OCB, GCM or EAX is accepted when it starts with an AES size, so
        // "AES256-GCM" gives 9. Any other prefix throws code 109 with the AEAD wording.
        if (text.yJ("AES128"))
          result = 7;
        else if (text.yJ("AES192"))
          result = 8;
        else if (text.yJ("AES256"))
          result = 9;
        else
          throw new PgpException(109, "Unknown AEAD symmetric algorithm: " + name + ".");
      }
      else
        throw new PgpException(109, "Unknown symmetric algorithm: " + name + ".");

      return result;
    }

    public static int GetAeadModeId(string name)
    {
      // A null name throws here. Only the suffix matters: "AES128-OCB" gives 2, GCM gives 3, EAX
      // gives 1, and anything else gives 0.
      string upper = name.ToUpper(CultureInfo.InvariantCulture);

      int result;

      if (upper.EndsWith("OCB", StringComparison.Ordinal))
        result = 2;
      else if (upper.EndsWith("GCM", StringComparison.Ordinal))
        result = 3;
      else if (upper.EndsWith("EAX", StringComparison.Ordinal))
        result = 1;
      else
        result = 0;

      return result;
    }

    public static void AppendExpirationDate(uint seconds, long baseMilliseconds, TextBuilder2 output)
    {
      // Zero seconds means no expiry, and nothing is written. Otherwise the seconds are converted
      // to milliseconds and added to the base, so a base of 1,000,000 with 60 seconds gives
      // 1,060,000.
      if (seconds != 0U)
        AppendFormattedDate(baseMilliseconds + (seconds & 4294967295L) * 1000L, "dd-MMM-yyyy HH:mm:ss", output);
    }

    public static void AppendFormattedDate(long milliseconds, string format, TextBuilder2 output)
    {
      // Converts Unix milliseconds back to a date and formats it with the given pattern; the
      // output is appended, not replaced.
      output.R(DateTimeValue.FormatDateWithOffset(FromUnixMilliseconds(milliseconds).GetDateTime(), format));
    }

    public static void AppendEncodedBytes(byte[] data, int length, TextBuilder2 output)
    {
      output.R(StringHelper2.Uz(StringHelper2.O(8, data, true)));
    }

    public static void AppendDecodedBytes(string text, TextBuilder2 output)
    {
      output.U(StringHelper2.c(8, StringHelper2.aG(text)));
    }

    public static string GetLiteralFormatName(int format)
    {
      string result;

      // Unknown literal format values give a fallback text rather than an error.
      switch (format)
      {
        case 98:
          result = "Binary";
          break;

        case 116:
          result = "Text";
          break;

        case 117:
          result = "UTF8";
          break;

        case 108:
          result = "Local";
          break;

        default:
          result = "Unsupported Literal Format";
          break;
      }

      return result;
    }

    public static void AppendKeyFlags(int flags, TextBuilder2 output)
    {
      // The starting length tells whether anything was added, so existing buffer content is kept
      // and never trimmed.
      int startLength = output.S();

      if ((flags & 1) != 0)
        output.R("Certifying other Certificates, ");

      if ((flags & 2) != 0)
        output.R("Signing Emails and Files, ");

      if ((flags & 4) != 0 || (flags & 8) != 0)
        output.R("Encrypting Emails and Files, ");

      if ((flags & 16) != 0)
        output.R("Split Key, ");

      if ((flags & 32) != 0)
        output.R("Authenticate against Servers, ");

      if ((flags & 128) != 0)
        output.R("Group Key, ");

      // Each entry ends in ", ", and the last two characters are dropped once. Flags 3 give
      // "Certifying other Certificates, Signing Emails and Files". Bits 4 and 8 share one entry,
      // and bit 64 adds nothing.
      if (output.S() > startLength)
        output.X(0, output.S() - 2);
    }

    public static int GetHashDigestBits(int hashId)
    {
      int result;

      // Digest sizes in bits for SelectHashAlgorithm. Unknown ids throw code 126 and name the hash
      // as "Unsupported Hash Algorithm".
      switch (hashId)
      {
        case 1:
          result = 128;
          break;

        case 2:
          result = 160;
          break;

        case 3:
          result = 160;
          break;

        case 8:
          result = 256;
          break;

        case 9:
          result = 384;
          break;

        case 10:
          result = 512;
          break;

        case 11:
          result = 224;
          break;

        case 12:
          result = 256;
          break;

        case 14:
          result = 512;
          break;

        default:
          throw new PgpException(126, "Unknown hash: " + GetHashName(hashId) + ".");
      }

      return result;
    }

    public static string GetHashName(int hashId)
    {
      string result;

      // These names are the ones passed to the hash engine in CreateHashAlgorithm as well as shown
      // in messages, so changing a name changes the engine lookup.
      switch (hashId)
      {
        case 1:
          result = "MD5";
          break;

        case 2:
          result = "SHA1";
          break;

        case 3:
          result = "RIPEMD160";
          break;

        case 8:
          result = "SHA256";
          break;

        case 9:
          result = "SHA384";
          break;

        case 10:
          result = "SHA512";
          break;

        case 11:
          result = "SHA224";
          break;

        case 12:
          result = "SHA3_256";
          break;

        case 14:
          result = "SHA3_512";
          break;

        default:
          result = "Unsupported Hash Algorithm";
          break;
      }

      return result;
    }

    public static string GetPublicKeyName(int algorithm)
    {
      string result;

      // 255 is the RSA-LEGACY id from GetPublicKeyAlgorithmId; unknown ids get a fallback text.
      switch (algorithm)
      {
        case 1:
          result = "RSA";
          break;

        case 2:
          result = "RSA Encrypt-Only";
          break;

        case 3:
          result = "RSA Sign-Only";
          break;

        case 16:
          result = "ElGamal";
          break;

        case 17:
          result = "DSA";
          break;

        case 18:
          result = "ECDH";
          break;

        case 19:
          result = "ECDSA";
          break;

        case 22:
          result = "EdDSA";
          break;

        case 255:
          result = "RSA-Legacy";
          break;

        case 27:
          result = "Ed25519";
          break;

        case 28:
          result = "Ed448";
          break;

        case 25:
          result = "X25519";
          break;

        case 26:
          result = "X448";
          break;

        default:
          result = "Unsupported public-key Algorithm";
          break;
      }

      return result;
    }

    public static byte GetCompressionAlgorithmId(string name)
    {
      // An empty name falls back to the first byte of AlgorithmTables.SpecialIds, the same table
      // the IV cache is seeded from.
      if (IsNullOrEmpty(name))
        return AlgorithmTables.SpecialIds[0];

      TextBuilder2 text = new TextBuilder2();

      text.V(name);

      text.O();

      byte result;

      // NONE and UNCOMPRESSED both give 0; unknown names throw code 109.
      if (text.yR("NONE") || text.yR("UNCOMPRESSED"))
        result = 0;
      else if (text.yR("ZIP"))
        result = 1;
      else if (text.yR("ZLIB"))
        result = 2;
      else if (text.yR("BZIP2"))
        result = 3;
      else
        throw new PgpException(109, "Unknown compression algorithm: " + name + ".");

      return result;
    }

    public static string GetCompressionName(int algorithm)
    {
      string result;

      switch (algorithm)
      {
        case 0:
          result = "Uncompressed";
          break;

        case 1:
          result = "ZIP";
          break;

        case 2:
          result = "ZLIB";
          break;

        case 3:
          result = "BZip2";
          break;

        default:
          result = "UNKNOWN Compression Algorithm";
          break;
      }

      return result;
    }

    public static string GetSymmetricName(int algorithm)
    {
      string result;

      // Display names keep the AES key sizes apart and include Plaintext, unlike GetCipherName,
      // which is used for engine lookup.
      switch (algorithm)
      {
        case 0:
          result = "Plaintext";
          break;

        case 1:
          result = "IDEA";
          break;

        case 2:
          result = "TripleDES";
          break;

        case 3:
          result = "CAST5";
          break;

        case 4:
          result = "Blowfish";
          break;

        case 7:
          result = "AES128";
          break;

        case 8:
          result = "AES192";
          break;

        case 9:
          result = "AES256";
          break;

        case 10:
          result = "Twofish";
          break;

        default:
          result = "UNKNOWN Symmetric-Key Algorithm";
          break;
      }

      return result;
    }

    public static string GetCipherName(int algorithm)
    {
      string result;

      // Used to look up engines, so all AES sizes share the name "AES" and key size is left to the
      // key array; plaintext and unknown ids get the fallback text.
      switch (algorithm)
      {
        case 1:
          result = "IDEA";
          break;

        case 2:
          result = "TripleDES";
          break;

        case 3:
          result = "CAST5";
          break;

        case 4:
          result = "Blowfish";
          break;

        case 7:
        case 8:
        case 9:
          result = "AES";
          break;

        case 10:
          result = "Twofish";
          break;

        default:
          result = "UNKNOWN Symmetric-Key Algorithm";
          break;
      }

      return result;
    }

    public static string GetAeadName(int mode)
    {
      string result;

      switch (mode)
      {
        case 1:
          result = "EAX";
          break;

        case 2:
          result = "OCB";
          break;

        case 3:
          result = "GCM";
          break;

        default:
          result = "UNKNOWN AEAD Algorithm";
          break;
      }

      return result;
    }

    public static string FormatPreferences(int subpacketType, byte[] values)
    {
      TextBuilder2 text = new TextBuilder2();

      // A null array throws here; an empty one gives an empty string for the listed types.
      int count = values.Length;

      // Each listed subpacket type formats its byte values with the matching name lookup and joins
      // them with ", "; unlisted types return an empty string.
      switch (subpacketType)
      {
        case 11:
          for (int i = 0; i < count; i++)
          {
            text.R(GetSymmetricName(values[i]));
            text.R((i == count - 1) ? "" : ", ");
          }
          break;

        case 21:
          for (int i = 0; i < count; i++)
          {
            text.R(GetHashName(values[i]));
            text.R((i == count - 1) ? "" : ", ");
          }
          break;

        case 22:
          for (int i = 0; i < count; i++)
          {
            text.R(GetCompressionName(values[i]));
            text.R((i == count - 1) ? "" : ", ");
          }
          break;

        case 34:
          for (int i = 0; i < count; i++)
          {
            text.R(GetAeadName(values[i]));
            text.R((i == count - 1) ? "" : ", ");
          }
          break;

        case 39:
          // Type 39 reads values in pairs of symmetric id and AEAD mode, so {9, 3} gives
          // "AES256-GCM". An odd count throws when reading values[i + 1].
          for (int i = 0; i < count; i += 2)
          {
            text.R(GetSymmetricName(values[i]));
            text.R("-");
            text.R(GetAeadName(values[i + 1]));
            text.R((i == count - 2) ? "" : ", ");
          }
          break;

        default:
          return "";
      }

      string result = text.b();

      return result;
    }
  }
}
