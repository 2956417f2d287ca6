/*
 * Signs, verifies and derives shared secrets with elliptic-curve keys, using one EccKeyBlob held
 * in the key field as the state that every instance method reads. The sign and verify entry points
 * branch on key.DF(). When it returns true, work goes to SignEdDsa or VerifyEdDsa, which pick the
 * 64-byte routines by key.Dv() or the 114-byte routines by key.Do(). Otherwise work goes to
 * SignEcdsa or VerifyEcdsa, which parse the CurveDomain from key.W() into BigNumber values and
 * call CurveArithmetic for one of two field types. Key agreement first validates the key, calls
 * key.K with the peer, computes a raw secret with ComputeSharedSecret, and then hands it to a
 * TLS-style PRF, a counter-based hash KDF or ArrayUtil, depending on the caller. A key must be
 * imported, or produced by ExportCurveParameters, before any signing or derivation call can
 * succeed.
 */
namespace DataProvider {
using System;
using System.Security;
using System.Security.Cryptography;

internal sealed class EdwardsEcdsaAlgorithm : AsymmetricAlgorithm 
{
  // Fields
  private EccKeyBlob key = new EccKeyBlob(); // This is our main ECC object
  /// <summary>
  /// A value of 0 makes SignEcdsa emit the two encoded halves concatenated, and any other value
  /// routes them through ArrayUtil.RF. A value of 1 also lets reduceDigest pick the modular digest
  /// branch. It is changed only by SetEncodingMode, which does no range check.
  /// </summary>
  private int encodingMode = 0;
  private bool validateParameters = false; // Whether to perform explicit parameter validation
  /// <summary>
  /// Chooses between reducing the digest against the order and handing excess bits to BigNumber.W.
  /// See the digest step in SignEcdsa and in VerifyEcdsa.
  /// </summary>
  private bool reduceDigest = false;

  public EdwardsEcdsaAlgorithm() : base()
  {
  }

  /// <summary>
  /// Takes effect on the next SignEcdsa call. VerifyEcdsa does not read this value; it probes the
  /// incoming signature with ArrayUtil.RK instead.
  /// </summary>
  public void SetEncodingMode(int mode)
  {
    this.encodingMode = mode;
  }

  /// <summary>
  /// Stores the kind in key.fkl and changes nothing else about the current key.
  /// ExportCurveParameters later passes this value to EccKeyBlob.FT when key.v() returns false.
  /// </summary>
  public void SetCurveKind(int kind)
  {
    this.key.fkl = kind;
  }

  public override void FromXmlString(string xmlString)
  {
  }

  public override string ToXmlString(bool includePrivateParameters)
  {
    string xml = "";
    return xml;
  }

  public EccKeyBlob GetCurveParameters()
  {
    EccKeyBlob result = this.key;
    return result;
  }

  /// <summary>
  /// When key.v() is false, key is first replaced by EccKeyBlob.FT built from the stored fkl, so on
  /// a fresh instance this call changes the instance state as a side effect. The returned blob is a
  /// separate new EccKeyBlob on which s is called with key and the includePrivate flag.
  /// </summary>
  public EccKeyBlob ExportCurveParameters(bool includePrivate)
  {
    EccKeyBlob exported;
    EccKeyBlob result;
    bool hasKey = this.key.v();
    if (hasKey != true)
    {
      this.key = EccKeyBlob.FT(this.key.fkl);
    }
    exported = new EccKeyBlob();
    exported.s(this.key, includePrivate);
    result = exported;
    return result;
  }

  // Note: Can throw CryptographicException if the parameters are not valid
  public void ImportCurveParameters(EccKeyBlob parameters)
  {
    // The check runs before key.s, and validateParameters is passed through to C. A rejected blob
    // throws before this method reaches key.
    bool valid = parameters.C(this.validateParameters);
    if (valid != true)
    {
      throw new System.Security.Cryptography.CryptographicException("Specified ECC parameters are invalid.");
    }
    this.key.s(parameters, true);
  }

  /// <summary>
  /// Edwards keys sign the raw data as a pure message with the shared empty context. Other keys
  /// hash the data with the Sha1 class and sign that digest through SignHash, so the presence
  /// checks there still apply.
  /// </summary>
  public byte[] SignData(byte[] data)
  {
    System.Security.Cryptography.HashAlgorithm hash;
    byte[] signature;
    bool isEdwards = this.key.DF();
    if (isEdwards != false)
    {
      signature = this.SignEdDsa(data, false, EdwardsEcdsaAlgorithm.EmptyBytes);
    }
    else
    {
      hash = new Sha1();
      signature = this.SignHash(hash.ComputeHash(data));
    }
    return signature;
  }

  /// <summary>
  /// Takes the same branch as SignData for the same key. The Edwards path checks the raw data with
  /// the empty context; otherwise a Sha1 digest goes to VerifyHash.
  /// </summary>
  public bool VerifyData(byte[] data, byte[] signature)
  {
    System.Security.Cryptography.HashAlgorithm hash;
    bool valid;
    bool isEdwards = this.key.DF();
    if (isEdwards != false)
    {
      valid = this.VerifyEdDsa(data, signature, false, EdwardsEcdsaAlgorithm.EmptyBytes);
    }
    else
    {
      hash = new Sha1();
      valid = this.VerifyHash(hash.ComputeHash(data), signature);
    }
    return valid;
  }

  // Creates an ECDsa signature for the hash value passed in
  // Note: Can throw ArgumentNullException if rgbHash is null
  //  CryptographicException on a general problem
  //    - if the ECC parameters have not been specified
  //    - if we don't have our private key available
  public byte[] SignHash(byte[] hash)
  {
    byte[] signature;
    // On the Edwards path the hash goes to SignEdDsa with prehashed set, so the Ph signers require
    // exactly 64 bytes and throw otherwise. The null and presence checks below apply only to the
    // other path.
    bool check = this.key.DF();
    if (check != false)
    {
      signature = this.SignEdDsa(hash, true, EdwardsEcdsaAlgorithm.EmptyBytes);
    }
    else
    {
      if (hash == null) { throw new ArgumentNullException("rgbHash"); }

      // b and fkh are the values VerifyEcdsa parses as publicX and publicY. Signing also requires
      // both to be present, and reports their absence as invalid parameters.
      check = this.key.b != null && this.key.fkh != null;
      if (check != true) { throw new CryptographicException("Specified ECC parameters are invalid."); }
      // fkg is the value SignEcdsa parses as the private scalar. Its absence gets a separate
      // message from missing public values.
      check = this.key.fkg != null;
      if (check != true) { throw new CryptographicException("Cannot sign without a private key."); }

      signature = this.SignEcdsa(hash);
    }

    return signature;
  }

  // Verifies an ECDsa signature against the hash value passed in
  // Note: Can throw CryptographicException in following cases
  //       - if ECC parameters not specified
  //       - if we don't have our public key available
  // Note: Can throw ArgumentNullException if rgbHash or rgbSignature are null
  public bool VerifyHash(byte[] hash, byte[] signature)
  {
    bool valid;
    // As in SignHash, the Edwards branch passes prehashed true, so a 64-byte hash is expected
    // there. Wrong key or signature lengths come back as false from VerifyEdDsa instead of
    // throwing.
    bool check = this.key.DF();
    if (check != false)
    {
      valid = this.VerifyEdDsa(hash, signature, true, EdwardsEcdsaAlgorithm.EmptyBytes);
    }
    else
    {
      if (hash == null)
      {
        throw new System.ArgumentNullException("rgbHash");
      }
      if (signature == null)
      {
        throw new System.ArgumentNullException("rgbSignature");
      }
      // Only the public values are required here; fkg is never read on the verify path.
      check = this.key.b != null && this.key.fkh != null;
      if (check != true)
      {
        throw new System.Security.Cryptography.CryptographicException("Specified ECC parameters are invalid.");
      }
      valid = this.VerifyEcdsa(hash, signature);
    }

    return valid;
  }

  /// <summary>
  /// Forwards unchanged to DeriveSecret. Derivation 12 selects the TLS PRF with a 48-byte output,
  /// 99 returns the raw shared secret, and every other code goes to ArrayUtil.o.
  /// </summary>
  public byte[] DeriveTlsSecret(EccKeyBlob otherKey, int derivation, byte[] label, byte[] seed, byte[] extra)
  {
    byte[] secret;
    secret = this.DeriveSecret(otherKey, derivation, label, seed, extra);
    return secret;
  }

  public byte[] DeriveKeyMaterial(EccKeyBlob otherKey, string hashName, byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] suppPubInfo, byte[] suppPrivInfo)
  {
    byte[] material;
    // A null or empty name falls back to SHA256. Any other name is passed to DeriveConcatKdf
    // exactly as given, with no trimming or case change.
    bool useDefault = hashName == null || hashName.Length == 0;
    if (useDefault != false)
    {
      hashName = "SHA256";
    }

    material = this.DeriveConcatKdf(otherKey, hashName, algorithmId, partyUInfo, partyVInfo, suppPubInfo, suppPrivInfo);
    return material;
  }

  // Retrieves the name of the signature algorithm
  public override string SignatureAlgorithm
  {
    // The name is fixed and stays the same when the key takes the Edwards path.
    get
    {
      string name = "ECDsa";
      return name;
    }
  }

  // Retrieves the name of the key exchange algorithm
  public override string KeyExchangeAlgorithm
  {
    get
    {
      string name = null;
      return name;
    }
  }

  ~EdwardsEcdsaAlgorithm()
  {
  }

  protected override void Dispose(bool disposing)
  {
  }

  // This function checks a number of things and throws an exception if any of these
  // things are not right.
  // - The curve is properly initialized
  // - The key is valid
  // Note: Can throw CryptographicException if validation fails
  private void ValidateKey()
  {
    // W() is called twice, and both calls must yield a non-null domain for which U() is true
    // before C runs. Each failure throws its own message, so a domain problem can be told apart
    // from a key problem.
    bool valid = this.key.W() != null && this.key.W().U();
    if (valid != true)
    {
      throw new System.Security.Cryptography.CryptographicException("Invalid curve parameters");
    }

    valid = this.key.C(this.validateParameters);
    if (valid != true)
    {
      throw new System.Security.Cryptography.CryptographicException("The key is invalid");
    }
  }

  /// <summary>
  /// Signs an already hashed value on the key's CurveDomain. It parses domain and key bytes, fits
  /// the digest to the order, draws nonces until rValue passes, combines the nonce inverse, private
  /// key and digest into sValue, and then encodes the pair.
  /// </summary>
  private byte[] SignEcdsa(byte[] hash)
  {
    CurveDomain domain = this.key.W();
    byte[] orderBytes = domain.Q;
    byte[] primeBytes = domain.fli;
    byte[] privateKeyBytes = this.key.fkg;
    byte[] coefABytes = domain.N;
    byte[] coefBBytes = domain.t;
    byte[] baseXBytes = domain.f;
    byte[] baseYBytes = domain.W;
    int fieldBits = domain.flo;
    int fieldType = domain.flp;
    BigNumber digest;
    BigNumber baseX;
    BigNumber baseY;
    BigNumber coefA;
    BigNumber coefB;
    BigNumber order;
    BigNumber prime;
    BigNumber privateKey;
    BigNumber rValue;
    BigNumber sValue;
    BigNumber pointX;
    BigNumber pointY;
    BigNumber nonce;
    BigNumber nonceInverse;
    BigNumber remainder;
    int orderLength;
    int excessBits;
    byte[] rBytes;
    byte[] sBytes;
    byte[] result;
    // Every domain value and the private bytes must be present and non-empty. This runs before
    // ValidateKey, so missing material is reported as Bad key material rather than as a curve
    // error.
    bool check = orderBytes != null && orderBytes.Length != 0 && primeBytes != null && primeBytes.Length != 0 && privateKeyBytes != null && privateKeyBytes.Length != 0 && coefABytes != null && coefABytes.Length != 0 && coefBBytes != null && coefBBytes.Length != 0 && baseXBytes != null && baseXBytes.Length != 0 && baseYBytes != null && baseYBytes.Length != 0;
    if (check != true) { throw new System.Security.Cryptography.CryptographicException("Bad key material."); }
    this.ValidateKey();

    digest = new BigNumber();
    baseX = new BigNumber();
    baseY = new BigNumber();
    coefA = new BigNumber();
    coefB = new BigNumber();
    order = new BigNumber();
    prime = new BigNumber();
    privateKey = new BigNumber();
    rValue = new BigNumber();
    sValue = new BigNumber();
    pointX = new BigNumber();
    pointY = new BigNumber();
    nonce = new BigNumber();
    nonceInverse = new BigNumber();
    remainder = new BigNumber();

    // Prime and order are read straight from bytes, while the base coordinates and both
    // coefficients go through CurveDomain.j with the prime. The prime must therefore be parsed
    // first.
    BigNumber.r(primeBytes, 0, primeBytes.Length, prime);
    BigNumber.r(orderBytes, 0, orderBytes.Length, order);
    CurveDomain.j(baseXBytes, prime, ref baseX);
    CurveDomain.j(baseYBytes, prime, ref baseY);
    CurveDomain.j(coefABytes, prime, ref coefA);
    CurveDomain.j(coefBBytes, prime, ref coefB);
    // The order size in whole bytes is (bits + 7) >> 3, because + binds tighter than >>. A 256-bit
    // order gives 263 >> 3 = 32 and a 521-bit order gives 66. This length fixes the size of each
    // encoded half below.
    orderLength = BigNumber.I(order) + 7 >> 3;
    BigNumber.r(hash, 0, hash.Length, digest);
    BigNumber.r(privateKeyBytes, 0, privateKeyBytes.Length, privateKey);
    // The modular branch runs only when encodingMode is 1 and reduceDigest is true; every other
    // combination takes the excess-bit branch.
    check = this.encodingMode != 1 || this.reduceDigest != true;
    if (check != true)
    {
      check = BigNumber.A(digest, order);
      if (check != false)
      {
        BigNumber.p(digest, order, ref remainder);
        BigNumber.o(ref digest, remainder);
      }
    }
    else
    {
      // The hash length in bits minus the order bits goes to BigNumber.W only when it is positive.
      // A 64-byte hash with a 256-bit order gives 512 - 256 = 256. A 32-byte hash with the same
      // order gives 0 and leaves digest as parsed.
      excessBits = (hash.Length << 3) - BigNumber.I(order);
      check = excessBits > 0;
      if (check != false)
      {
        BigNumber.W(digest, excessBits);
      }
    }

    // The loop repeats while BigNumber.r reports true for rValue. Each pass draws a fresh nonce,
    // so a rejected rValue never leads to the same nonce being reused for the final signature.
    do
    {
      // The size argument is ((orderLength + 3) >> 2) + 2; a 32-byte order gives (35 >> 2) + 2 =
      // 10. The draw then goes through BigNumber.p with the order. If remainder tests true, nonce
      // is rebuilt by BigNumber.g with 1; otherwise it takes the remainder through BigNumber.o.
      BigNumber.q(nonce, (orderLength + 3 >> 2) + 2);
      BigNumber.p(nonce, order, ref remainder);
      check = BigNumber.r(remainder);
      if (check != false)
      {
        BigNumber.g(remainder, 1u, nonce);
      }
      else
      {
        BigNumber.o(ref nonce, remainder);
      }

      // Field type 24577 uses CurveArithmetic.P with coefA only, and 24578 uses CurveArithmetic.M,
      // which also takes coefB. Any other value throws inside the loop, before any signature bytes
      // exist.
      check = fieldType == 24577;
      if (check != false)
      {
        CurveArithmetic.P(baseX, baseY, prime, coefA, nonce, fieldBits, ref pointX, ref pointY);
      }
      else
      {
        check = fieldType == 24578;
        if (check != false)
        {
          CurveArithmetic.M(baseX, baseY, coefA, coefB, prime, nonce, fieldBits, ref pointX, ref pointY);
        }
        else
        {
          throw new System.Security.Cryptography.CryptographicException("Unsupported field");
        }
      }

      BigNumber.p(pointX, order, ref rValue);
      check = BigNumber.r(rValue);
    }
    while (check != false);

    // pointX and pointY are reused as scratch from here on, so the point values are lost after
    // this line. The chain feeds privateKey, rValue, digest and nonceInverse in turn, and ends
    // with sValue from BigNumber.p against the order.
    BigNumber.d(nonce, order, ref remainder, ref nonceInverse);
    BigNumber.d(privateKey, rValue, ref pointY);
    BigNumber.j(pointY, digest, pointX);
    BigNumber.d(pointX, nonceInverse, ref pointY);
    BigNumber.p(pointY, order, ref sValue);
    // Both halves are encoded to orderLength bytes. With a 32-byte order, mode 0 yields 64 bytes:
    // rValue in bytes 0–31 and sValue in bytes 32–63.
    rBytes = CurveArithmetic.H(rValue, orderLength);
    sBytes = CurveArithmetic.H(sValue, orderLength);

    // VerifyEcdsa tries ArrayUtil.RK first and otherwise splits the signature in half, which
    // matches the layout this mode-0 branch produces.
    check = this.encodingMode == 0;
    if (check != false)
    {
      result = new byte[rBytes.Length + sBytes.Length];
      System.Array.Copy(rBytes, 0, result, 0, rBytes.Length);
      System.Array.Copy(sBytes, 0, result, rBytes.Length, sBytes.Length);
    }
    else
    {
      result = ArrayUtil.RF(rBytes, sBytes);
    }

    return result;
  }

  /// <summary>
  /// ValidateKey runs before the signature is parsed, so an invalid key throws even when the
  /// signature is malformed.
  /// </summary>
  private bool VerifyEcdsa(byte[] hash, byte[] signature)
  {
    CurveDomain domain = this.key.W();

    this.ValidateKey();

    KeyIvPair parts = new KeyIvPair();
    // When ArrayUtil.RK returns false, the signature is read as two raw halves: halfLength is
    // length >> 1 and the rest takes any odd byte. A 64-byte signature splits 32/32 and a 65-byte
    // one 32/33. Only an empty signature returns false at this point.
    bool isEncoded = ArrayUtil.RK(signature, parts);
    if (!isEncoded)
    {
      int halfLength = signature.Length >> 1;
      int restLength = signature.Length - halfLength;
      if (restLength <= 0) { return false; }
      parts.Key = new byte[halfLength];
      parts.Iv = new byte[restLength];
      System.Array.Copy(signature, 0, parts.Key, 0, halfLength);
      System.Array.Copy(signature, halfLength, parts.Iv, 0, restLength);
    }

    byte[] orderBytes = domain.Q;
    byte[] primeBytes = domain.fli;
    byte[] coefABytes = domain.N;
    byte[] coefBBytes = domain.t;
    byte[] baseXBytes = domain.f;
    byte[] baseYBytes = domain.W;
    byte[] publicXBytes = this.key.b;
    byte[] publicYBytes = this.key.fkh;
    int fieldBits = domain.flo;
    int fieldType = domain.flp;

    // Unlike signing, the private value is not required here. Both public coordinates, b and fkh,
    // must be present and non-empty.
    bool check = orderBytes != null && orderBytes.Length != 0 && primeBytes != null && primeBytes.Length != 0 && coefABytes != null && coefABytes.Length != 0 && coefBBytes != null && coefBBytes.Length != 0 && baseXBytes != null && baseXBytes.Length != 0 && baseYBytes != null && baseYBytes.Length != 0 && publicXBytes != null && publicXBytes.Length != 0 && publicYBytes != null && publicYBytes.Length != 0;
    if (check != true) { throw new System.Security.Cryptography.CryptographicException("Bad key material."); }

    BigNumber digest = new BigNumber();
    BigNumber baseX = new BigNumber();
    BigNumber baseY = new BigNumber();
    BigNumber coefA = new BigNumber();
    BigNumber coefB = new BigNumber();
    BigNumber order = new BigNumber();
    BigNumber prime = new BigNumber();
    BigNumber publicX = new BigNumber();
    BigNumber publicY = new BigNumber();
    BigNumber rValue = new BigNumber();
    BigNumber sValue = new BigNumber();
    BigNumber sInverse = new BigNumber();
    BigNumber point1X = new BigNumber();
    BigNumber point1Y = new BigNumber();
    BigNumber point2X = new BigNumber();
    BigNumber point2Y = new BigNumber();
    BigNumber u1 = new BigNumber();
    BigNumber u2 = new BigNumber();
    BigNumber temp = new BigNumber();
    bool result;

    BigNumber.r(primeBytes, 0, primeBytes.Length, prime);
    BigNumber.r(orderBytes, 0, orderBytes.Length, order);
    CurveDomain.j(baseXBytes, prime, ref baseX);
    CurveDomain.j(baseYBytes, prime, ref baseY);
    CurveDomain.j(coefABytes, prime, ref coefA);
    CurveDomain.j(coefBBytes, prime, ref coefB);
    // The coordinate size in bytes comes from the prime, with the same rounding as orderLength in
    // SignEcdsa. A longer public coordinate makes the result false instead of throwing.
    int primeLength = BigNumber.I(prime) + 7 >> 3;

    check = publicXBytes.Length <= primeLength && publicYBytes.Length <= primeLength;
    if (check != true)
    {
      result = false;
    }
    else
    {
      CurveDomain.j(publicXBytes, prime, ref publicX);
      CurveDomain.j(publicYBytes, prime, ref publicY);
      BigNumber.r(hash, 0, hash.Length, digest);
      BigNumber.r(parts.Key, 0, parts.Key.Length, rValue);
      BigNumber.r(parts.Iv, 0, parts.Iv.Length, sValue);

      // The modular digest branch runs only when RK did not recognise the signature and
      // reduceDigest is set. encodingMode is not consulted on this side.
      check = isEncoded || this.reduceDigest != true;
      if (check != true)
      {
        check = BigNumber.A(digest, order);
        if (check != false)
        {
          BigNumber.p(digest, order, ref temp);
          BigNumber.o(ref digest, temp);
        }
      }
      else
      {
        int excessBits = (hash.Length << 3) - BigNumber.I(order);
        check = excessBits > 0;
        if (check != false)
        {
          BigNumber.W(digest, excessBits);
        }
      }

      // rValue and sValue are screened with BigNumber.A against the order and with BigNumber.r on
      // their own. Any hit returns false before the inverse is computed.
      check = BigNumber.A(rValue, order) || BigNumber.A(sValue, order) || BigNumber.r(rValue) || BigNumber.r(sValue);
      if (check != false)
      {
        result = false;
      }
      else
      {
        // u1 and u2 both derive from sInverse and are reduced against the order. temp is
        // overwritten at each step, so the order of these calls must be kept.
        BigNumber.d(sValue, order, ref temp, ref sInverse);
        BigNumber.d(sInverse, digest, ref temp);
        BigNumber.p(temp, order, ref u1);

        BigNumber.d(sInverse, rValue, ref temp);
        BigNumber.p(temp, order, ref u2);
        check = fieldType == 24577;
        if (check != false)
        {
          CurveArithmetic.P(baseX, baseY, prime, coefA, u1, fieldBits, ref point1X, ref point1Y);
          CurveArithmetic.P(publicX, publicY, prime, coefA, u2, fieldBits, ref point2X, ref point2Y);
          // The combined point is written back into baseX and baseY, so the base point values are
          // gone after this call.
          CurveArithmetic.x(point1X, point1Y, point2X, point2Y, prime, coefA, fieldBits, ref baseX, ref baseY);
        }
        else
        {
          check = fieldType == 24578;
          if (check != false)
          {
            CurveArithmetic.M(baseX, baseY, coefA, coefB, prime, u1, fieldBits, ref point1X, ref point1Y);
            CurveArithmetic.M(publicX, publicY, coefA, coefB, prime, u2, fieldBits, ref point2X, ref point2Y);
            // As in the 24577 branch, K writes the combined point over baseX and baseY, which the
            // check below then reads.
            CurveArithmetic.K(point1X, point1Y, point2X, point2Y, coefA, prime, fieldBits, ref baseX, ref baseY);
          }
          else
          {
            throw new System.Security.Cryptography.CryptographicException("Unsupported field");
          }
        }

        // A combined x with fmo equal to zero is rejected outright. Otherwise x goes through
        // BigNumber.p with the order and is compared with rValue by the two-argument BigNumber.r.
        check = baseX.fmo == 0;
        if (check != false)
        {
          result = false;
        }
        else
        {
          BigNumber.p(baseX, order, ref temp);
          result = BigNumber.r(temp, rValue);
        }
      }
    }

    return result;
  }

  /// <summary>
  /// For derivation 12, label and seed are checked before any key work, and the seed must be
  /// exactly 64 bytes; other codes skip those checks. ValidateKey and key.K(otherKey) then run
  /// before the secret is computed.
  /// </summary>
  private byte[] DeriveSecret(EccKeyBlob otherKey, int derivation, byte[] label, byte[] seed, byte[] extra)
  {
    byte[] shared;
    byte[] derived;
    byte[] result;
    bool check = derivation == 12;
    if (check != false)
    {
      check = label != null && seed != null && seed.Length != 0 && label.Length != 0;
      if (check != true) { throw new CryptographicException("TLSSeed and TLSLabel must be set."); }
      check = seed.Length == 64;
      if (check != true) { throw new CryptographicException("TLSSeed must be 64 bytes long."); }
      check = label != null && label.Length > 0;
      if (check != true) { throw new CryptographicException("TLSLabel must be specified."); }
    }

    this.ValidateKey();
    this.key.K(otherKey);

    // The private input is key.m(), the public side comes from otherKey, and the cofactor step is
    // always off on this path.
    shared = EdwardsEcdsaAlgorithm.ComputeSharedSecret(this.key.m(), otherKey, false);
    check = derivation == 12;
    if (check != false)
    {
      // TlsPrf passes 48 through as the length argument of HmacHelper.C, with the label checked
      // above.
      derived = EdwardsEcdsaAlgorithm.TlsPrf(shared, label, seed, 48);
    }
    else
    {
      check = derivation == 99;
      if (check != false)
      {
        // Code 99 returns the shared secret exactly as computed, with no further processing.
        derived = shared;
      }
      else
      {
        // For every other code, label, shared secret, seed and extra go to ArrayUtil.o together
        // with the code itself.
        derived = ArrayUtil.o(derivation, label, shared, seed, extra);
      }
    }

    result = derived;
    return result;
  }

  /// <summary>
  /// ValidateKey and key.K(otherKey) run before the argument checks, so key problems are reported
  /// ahead of a missing AlgorithmID, PartyUInfo or PartyVInfo. suppPubInfo and suppPrivInfo are not
  /// checked here.
  /// </summary>
  private byte[] DeriveConcatKdf(EccKeyBlob otherKey, string hashName, byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] suppPubInfo, byte[] suppPrivInfo)
  {
    this.ValidateKey();
    this.key.K(otherKey);

    byte[] shared;
    byte[] otherInfo;
    System.Security.Cryptography.HashAlgorithm hash;
    int keyLength;
    byte[] result;
    bool check = algorithmId != null && algorithmId.Length > 0;
    if (check != true) { throw new CryptographicException("AlgorithmID must be specified."); }
    check = partyUInfo != null && partyUInfo.Length > 0;
    if (check != true) { throw new CryptographicException("PartyUInfo must be specified."); }
    check = partyVInfo != null && partyVInfo.Length > 0;
    if (check != true) { throw new CryptographicException("PartyVInfo  must be specified."); }

    shared = EdwardsEcdsaAlgorithm.ComputeSharedSecret(this.key.m(), otherKey, false);
    // otherInfo is built by EccKeyBlob.v from the five inputs in the order given. It is fed to the
    // hash after the counter and the secret.
    otherInfo = EccKeyBlob.v(algorithmId, partyUInfo, partyVInfo, suppPubInfo, suppPrivInfo);
    hash = ArrayUtil.o(hashName);
    // keyLength is computed the same way ConcatKdf computes hashLength, so blockCount comes out as
    // 1. If n yields 256, both are 32 and a single 32-byte block is produced.
    keyLength = ArrayUtil.n(hash) / 8;
    result = EdwardsEcdsaAlgorithm.ConcatKdf(shared, hash, keyLength, otherInfo);
    return result;
  }

  /// <summary>
  /// Each block hashes a 4-byte counter from StringHelper.z, then the shared secret, then
  /// otherInfo, with the counter starting at 1. The block's hashLength bytes land in output at
  /// (counter - 1) * hashLength. blockCount is keyLength / hashLength with integer division, raised
  /// to 1 when smaller; keyLength 64 with hashLength 32 gives two blocks, at offsets 0 and 32.
  /// </summary>
  private static byte[] ConcatKdf(byte[] sharedSecret, System.Security.Cryptography.HashAlgorithm hash, int keyLength, byte[] otherInfo)
  {
    int hashLength = ArrayUtil.n(hash) / 8;
    int blockCount = keyLength / hashLength;
    byte[] output;
    byte[] counterBytes;
    byte[] block;
    byte[] result;
    bool check = blockCount >= 1;
    if (check != true)
    {
      blockCount = 1;
    }

    output = new byte[keyLength];
    // A null otherInfo is replaced by the shared empty array, so TransformFinalBlock always
    // receives a buffer.
    check = otherInfo == null;
    if (check != false)
    {
      otherInfo = EdwardsEcdsaAlgorithm.EmptyBytes;
    }

    for (int counter = 1; counter <= blockCount; counter++)
    {
      counterBytes = StringHelper.z(counter, 4);
      // The shared hash object is reset at the top of every block, so earlier blocks do not carry
      // into later ones.
      hash.Initialize();
      hash.TransformBlock(counterBytes, 0, counterBytes.Length, counterBytes, 0);
      hash.TransformBlock(sharedSecret, 0, sharedSecret.Length, sharedSecret, 0);
      hash.TransformFinalBlock(otherInfo, 0, otherInfo.Length);
      block = ArrayUtil.A(hash);
      System.Array.Copy(block, 0, output, (counter - 1) * hashLength, hashLength);
    }

    result = output;
    return result;
  }

  /// <summary>
  /// The label is prepended to the seed in a new buffer; with a null or empty label, the seed array
  /// itself is passed on. A 13-byte label with a 64-byte seed gives a 77-byte input. HmacHelper.C
  /// receives the secret, that buffer and the requested length.
  /// </summary>
  private static byte[] TlsPrf(byte[] secret, byte[] label, byte[] seed, int length)
  {
    byte[] labelAndSeed = seed;
    byte[] result;
    bool noLabel = label == null || label.Length > 0 != true;
    if (noLabel != true)
    {
      labelAndSeed = new byte[seed.Length + label.Length];
      System.Array.Copy(label, 0, labelAndSeed, 0, label.Length);
      System.Array.Copy(seed, 0, labelAndSeed, label.Length, seed.Length);
    }

    result = HmacHelper.C(secret, labelAndSeed, length);
    return result;
  }

  // Computes the shared secret.
  // Note: Can throw CryptographicException if the ECC parameters are not valid
  public static byte[] ComputeSharedSecret(byte[] privateKey, EccKeyBlob peerKey, bool applyCofactor)
  {
    byte[] secret;
    byte[] result;
    // peerKey.Dn() selects EdMath.T with a 32-byte output, and peerKey.Dm() selects EdMath.gH with
    // 56 bytes; both use the peer's fkj. Otherwise the peer coordinates b and fkh and the private
    // bytes go through CurveArithmetic on the domain from peerKey.W().
    bool check = peerKey.Dn();
    if (check != false)
    {
      secret = new byte[32];
      EdMath.T(privateKey, peerKey.fkj, secret);
      result = secret;
    }
    else
    {
      check = peerKey.Dm();
      if (check != false)
      {
        secret = new byte[56];
        EdMath.gH(privateKey, peerKey.fkj, secret);
        result = secret;
      }
      else
      {
        CurveDomain domain = peerKey.W();
        byte[] peerXBytes = peerKey.b;
        byte[] peerYBytes = peerKey.fkh;
        byte[] orderBytes = domain.Q;
        byte[] primeBytes = domain.fli;
        byte[] coefABytes = domain.N;
        byte[] coefBBytes = domain.t;
        int fieldBits = domain.flo;
        int fieldType = domain.flp;
        BigNumber peerX = new BigNumber();
        BigNumber peerY = new BigNumber();
        BigNumber coefA = new BigNumber();
        BigNumber coefB = new BigNumber();
        BigNumber order = new BigNumber();
        BigNumber prime = new BigNumber();
        BigNumber scalar = new BigNumber();
        BigNumber sharedX = new BigNumber();
        BigNumber sharedY = new BigNumber();
        int byteCount;
        byte[] encoded;
        int keyLength;
        // Coefficients are parsed directly with BigNumber.r here, whereas SignEcdsa and
        // VerifyEcdsa pass them through CurveDomain.j with the prime.
        BigNumber.r(peerXBytes, 0, peerXBytes.Length, peerX);
        BigNumber.r(peerYBytes, 0, peerYBytes.Length, peerY);
        BigNumber.r(orderBytes, 0, orderBytes.Length, order);
        BigNumber.r(privateKey, 0, privateKey.Length, scalar);
        BigNumber.r(primeBytes, 0, primeBytes.Length, prime);
        BigNumber.r(coefABytes, 0, coefABytes.Length, coefA);
        BigNumber.r(coefBBytes, 0, coefBBytes.Length, coefB);

        // With applyCofactor set and flj above 1, BigNumber.j runs flj - 1 times, each time with
        // the copied original scalar; flj 4 runs steps 2, 3 and 4. The callers in this class pass
        // false.
        check = applyCofactor && domain.flj > 1;
        if (check != false)
        {
          BigNumber baseScalar = new BigNumber();
          BigNumber.o(ref baseScalar, scalar);
          for (int step = 2; step <= domain.flj; step++)
          {
            BigNumber.j(scalar, baseScalar, scalar);
          }
        }

        // The same two field types as the signing path are accepted; any other throws before a
        // secret is produced.
        check = fieldType == 24577;
        if (check != false)
        {
          CurveArithmetic.P(peerX, peerY, prime, coefA, scalar, fieldBits, ref sharedX, ref sharedY);
        }
        else
        {
          check = fieldType == 24578;
          if (check != false)
          {
            CurveArithmetic.M(peerX, peerY, coefA, coefB, prime, scalar, fieldBits, ref sharedX, ref sharedY);
          }
          else
          {
            throw new System.Security.Cryptography.CryptographicException("Unsupported field");
          }
        }

        // The encoded x is sized at fmo * 4 bytes and then fitted to (x() + 7) >> 3 bytes. A
        // longer encoding keeps its last keyLength bytes, and a shorter one is right-aligned in a
        // zero-filled array. With keyLength 66, a 68-byte encoding drops its first 2 bytes; a
        // 28-byte encoding placed into 32 bytes gets 4 leading zeros.
        byteCount = sharedX.fmo * 4;
        encoded = CurveArithmetic.H(sharedX, byteCount);
        keyLength = domain.x();
        keyLength = keyLength + 7 >> 3;
        check = encoded.Length <= keyLength;
        if (check != true)
        {
          secret = new byte[keyLength];
          System.Array.Copy(encoded, encoded.Length - keyLength, secret, 0, keyLength);
          result = secret;
        }
        else
        {
          secret = new byte[keyLength];
          System.Array.Copy(encoded, 0, secret, keyLength - encoded.Length, encoded.Length);
          result = secret;
        }
      }
    }

    return result;
  }

  /// <summary>
  /// fkk and fkj must both exist and have equal length. fkj is passed as the publicKey argument and
  /// fkk as the privateKey argument of the static signers. Dv selects the 64-byte form and Do the
  /// 114-byte form; if neither holds, Bad key material is thrown.
  /// </summary>
  public byte[] SignEdDsa(byte[] message, bool prehashed, byte[] context)
  {
    bool check = this.key.fkk != null && this.key.fkj != null && this.key.fkk.Length == this.key.fkj.Length;
    if (check != true) { throw new CryptographicException("Bad key material."); }
    check = this.key.Dv();
    byte[] signature;
    if (check != false)
    {
      signature = new byte[64];
      // With prehashed set, the Ph signer treats the message as a 64-byte hash. Otherwise a null
      // or empty context selects the pure form and a non-empty one the ctx form.
      check = prehashed;
      if (check != false)
      {
        EdwardsEcdsaAlgorithm.SignEd25519Ph(message, 0, message.Length, true, context, this.key.fkj, this.key.fkk, signature);
      }
      else
      {
        check = context != null && context.Length != 0;
        if (check != true)
        {
          EdwardsEcdsaAlgorithm.SignEd25519(message, 0, message.Length, this.key.fkj, this.key.fkk, signature);
        }
        else
        {
          EdwardsEcdsaAlgorithm.SignEd25519Ctx(message, 0, message.Length, context, this.key.fkj, this.key.fkk, signature);
        }
      }
    }
    else
    {
      check = this.key.Do();
      if (check != false)
      {
        signature = new byte[114];
        // The 114-byte form has no separate ctx routine: the pure signer takes the context
        // directly, which is why SignData passes the shared empty array.
        check = prehashed;
        if (check != false)
        {
          EdwardsEcdsaAlgorithm.SignEd448Ph(message, 0, message.Length, true, context, this.key.fkj, this.key.fkk, signature);
        }
        else
        {
          EdwardsEcdsaAlgorithm.SignEd448(message, 0, message.Length, context, this.key.fkj, this.key.fkk, signature);
        }
      }
      else
      {
        throw new System.Security.Cryptography.CryptographicException("Bad key material.");
      }
    }

    return signature;
  }

  /// <summary>
  /// A key length that differs from key.p(), a wrong signature length, or a key that is neither Dv
  /// nor Do all yield false here. The static verifiers would throw on such lengths, so checking
  /// first keeps this method from throwing in those cases.
  /// </summary>
  public bool VerifyEdDsa(byte[] message, byte[] signature, bool prehashed, byte[] context)
  {
    bool check = this.key.fkj != null && this.key.fkj.Length == this.key.p();
    bool valid;
    if (check != true)
    {
      valid = false;
    }
    else
    {
      check = this.key.Dv();
      if (check != false)
      {
        check = signature.Length == 64;
        if (check != true)
        {
          valid = false;
        }
        else
        {
          check = prehashed;
          if (check != false)
          {
            valid = EdwardsEcdsaAlgorithm.VerifyEd25519Ph(message, 0, message.Length, true, context, this.key.fkj, signature);
          }
          else
          {
            check = context != null && context.Length != 0;
            if (check != true)
            {
              valid = EdwardsEcdsaAlgorithm.VerifyEd25519(message, 0, message.Length, this.key.fkj, signature);
            }
            else
            {
              valid = EdwardsEcdsaAlgorithm.VerifyEd25519Ctx(message, 0, message.Length, context, this.key.fkj, signature);
            }
          }
        }
      }
      else
      {
        check = this.key.Do();
        if (check != false)
        {
          check = signature.Length == 114;
          if (check != true)
          {
            valid = false;
          }
          else
          {
            check = prehashed;
            if (check != false)
            {
              valid = EdwardsEcdsaAlgorithm.VerifyEd448Ph(message, 0, message.Length, true, context, this.key.fkj, signature);
            }
            else
            {
              valid = EdwardsEcdsaAlgorithm.VerifyEd448(message, 0, message.Length, context, this.key.fkj, signature);
            }
          }
        }
        else
        {
          valid = false;
        }
      }
    }

    return valid;
  }

  /// <summary>
  /// Key and signature lengths are checked first; signature may be longer than 64 bytes, and only
  /// its first 64 are written. The private key is hashed with the object named SHA512 into
  /// expandedKey. Its low half is clamped and its high half starts the nonce hash.
  /// </summary>
  private static void SignEd25519(byte[] message, int offset, int count, byte[] publicKey, byte[] privateKey, byte[] signature)
  {
    EdPoint point;
    byte[] expandedKey;
    byte[] nonceHash;
    byte[] challenge;
    System.Security.Cryptography.HashAlgorithm sha512;
    bool check = privateKey.Length == 32 && publicKey.Length == 32;
    if (check != true) { throw new CryptographicException("Bad key parameter length"); }
    check = signature.Length >= 64;
    if (check != true) { throw new CryptographicException("Bad signature parameter length"); }
    point = new EdPoint();
    sha512 = ArrayUtil.o("SHA512");
    expandedKey = sha512.ComputeHash(privateKey, 0, privateKey.Length);
    // & 248 clears the three lowest bits of byte 0, and & 63 | 64 clears bit 7 and sets bit 6 of
    // byte 31.
    expandedKey[0] = (byte)(expandedKey[0] & 248);
    expandedKey[31] = (byte)(expandedKey[31] & 63 | 64);
    sha512.Initialize();
    // Passing the same array and offset as the output leaves the bytes unchanged. Only bytes 32–63
    // of expandedKey are hashed, ahead of the message.
    sha512.TransformBlock(expandedKey, 32, 32, expandedKey, 32);
    sha512.TransformFinalBlock(message, offset, count);
    nonceHash = ArrayUtil.A(sha512);
    // EdMath.g works on nonceHash in place before LQ reads it; the same pattern follows for the
    // challenge.
    EdMath.g(nonceHash);

    EdMath.LQ(ref point, nonceHash);
    // The challenge hash below reads signature bytes 0–31, so this write must come first.
    EdMath.s(signature, point);

    // The object was finished by the nonce hash and is initialized again before the challenge is
    // built.
    sha512.Initialize();
    sha512.TransformBlock(signature, 0, 32, signature, 0);
    sha512.TransformBlock(publicKey, 0, 32, publicKey, 0);
    sha512.TransformFinalBlock(message, offset, count);
    challenge = ArrayUtil.A(sha512);
    EdMath.g(challenge);

    // Writes from offset 32 using challenge, the clamped expandedKey and nonceHash, completing the
    // 64 bytes.
    EdMath.s(signature, 32, challenge, expandedKey, nonceHash);
  }

  /// <summary>
  /// Same flow as SignEd25519, but both hashes start with Ed25519CtxPrefix, the context length from
  /// StringHelper.ru, and the context itself.
  /// </summary>
  private static void SignEd25519Ctx(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] privateKey, byte[] signature)
  {
    EdPoint point;
    byte[] expandedKey;
    byte[] nonceHash;
    byte[] challenge;
    byte[] contextLength;
    System.Security.Cryptography.HashAlgorithm sha512;
    bool check = privateKey.Length == 32 && publicKey.Length == 32;
    if (check != true) { throw new CryptographicException("Bad key parameter length"); }
    // A context of length 0 or above 255 throws. The ph form accepts an empty context.
    check = context.Length != 0 && context.Length > 255 != true;
    if (check != true) { throw new CryptographicException("Bad context parameter length"); }
    check = signature.Length >= 64;
    if (check != true) { throw new CryptographicException("Bad signature parameter length"); }
    point = new EdPoint();
    sha512 = ArrayUtil.o("SHA512");
    expandedKey = sha512.ComputeHash(privateKey);
    expandedKey[0] = (byte)(expandedKey[0] & 248);
    expandedKey[31] = (byte)(expandedKey[31] & 63 | 64);
    sha512.Initialize();
    sha512.TransformBlock(EdwardsEcdsaAlgorithm.Ed25519CtxPrefix, 0, EdwardsEcdsaAlgorithm.Ed25519CtxPrefix.Length, EdwardsEcdsaAlgorithm.Ed25519CtxPrefix, 0);
    // contextLength is computed once and reused in the challenge hash, so both hashes carry the
    // same encoding.
    contextLength = StringHelper.ru(context.Length);
    sha512.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
    sha512.TransformBlock(context, 0, context.Length, context, 0);
    sha512.TransformBlock(expandedKey, 32, 32, expandedKey, 32);
    sha512.TransformFinalBlock(message, offset, count);
    nonceHash = ArrayUtil.A(sha512);
    EdMath.g(nonceHash);

    EdMath.LQ(ref point, nonceHash);
    EdMath.s(signature, point);

    sha512.Initialize();
    sha512.TransformBlock(EdwardsEcdsaAlgorithm.Ed25519CtxPrefix, 0, EdwardsEcdsaAlgorithm.Ed25519CtxPrefix.Length, EdwardsEcdsaAlgorithm.Ed25519CtxPrefix, 0);
    sha512.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
    sha512.TransformBlock(context, 0, context.Length, context, 0);
    sha512.TransformBlock(signature, 0, 32, signature, 0);
    sha512.TransformBlock(publicKey, 0, 32, publicKey, 0);
    sha512.TransformFinalBlock(message, offset, count);
    challenge = ArrayUtil.A(sha512);
    EdMath.g(challenge);

    EdMath.s(signature, 32, challenge, expandedKey, nonceHash);
  }

  /// <summary>
  /// SignEdDsa always calls this with prehashed true, so message must hold exactly count = 64
  /// bytes; otherwise the message is hashed here first. The rest matches SignEd25519Ctx, with
  /// Ed25519PhPrefix and messageHash in place of the message.
  /// </summary>
  private static void SignEd25519Ph(byte[] message, int offset, int count, bool prehashed, byte[] context, byte[] publicKey, byte[] privateKey, byte[] signature)
  {
    EdPoint point;
    byte[] expandedKey;
    byte[] nonceHash;
    byte[] challenge;
    byte[] contextLength;
    byte[] messageHash;
    System.Security.Cryptography.HashAlgorithm sha512;
    bool check = privateKey.Length == 32 && publicKey.Length == 32;
    if (check != true) { throw new CryptographicException("Bad key parameter length"); }
    // The context may be empty here; only lengths above 255 are rejected.
    check = context.Length <= 255;
    if (check != true) { throw new CryptographicException("Bad context parameter length"); }
    check = signature.Length >= 64;
    if (check != true) { throw new CryptographicException("Bad signature parameter length"); }
    point = new EdPoint();
    sha512 = ArrayUtil.o("SHA512");
    check = prehashed;
    if (check != false)
    {
      check = count == 64;
      if (check != true) { throw new CryptographicException("Bad message hash length"); }
      messageHash = new byte[count];
      System.Array.Copy(message, offset, messageHash, 0, count);
    }
    else
    {
      // The object is initialized again before being reused for the key expansion just below.
      messageHash = sha512.ComputeHash(message, offset, count);
      sha512.Initialize();
    }

    expandedKey = sha512.ComputeHash(privateKey, 0, privateKey.Length);
    expandedKey[0] = (byte)(expandedKey[0] & 248);
    expandedKey[31] = (byte)(expandedKey[31] & 63 | 64);
    sha512.Initialize();
    sha512.TransformBlock(EdwardsEcdsaAlgorithm.Ed25519PhPrefix, 0, EdwardsEcdsaAlgorithm.Ed25519PhPrefix.Length, EdwardsEcdsaAlgorithm.Ed25519PhPrefix, 0);
    contextLength = StringHelper.ru(context.Length);
    sha512.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
    sha512.TransformBlock(context, 0, context.Length, context, 0);
    sha512.TransformBlock(expandedKey, 32, 32, expandedKey, 32);
    sha512.TransformFinalBlock(messageHash, 0, messageHash.Length);
    nonceHash = ArrayUtil.A(sha512);
    EdMath.g(nonceHash);

    EdMath.LQ(ref point, nonceHash);
    EdMath.s(signature, point);

    sha512.Initialize();
    sha512.TransformBlock(EdwardsEcdsaAlgorithm.Ed25519PhPrefix, 0, EdwardsEcdsaAlgorithm.Ed25519PhPrefix.Length, EdwardsEcdsaAlgorithm.Ed25519PhPrefix, 0);
    sha512.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
    sha512.TransformBlock(context, 0, context.Length, context, 0);
    sha512.TransformBlock(signature, 0, 32, signature, 0);
    sha512.TransformBlock(publicKey, 0, 32, publicKey, 0);
    sha512.TransformFinalBlock(messageHash, 0, messageHash.Length);
    challenge = ArrayUtil.A(sha512);

    EdMath.g(challenge);
    EdMath.s(signature, 32, challenge, expandedKey, nonceHash);
  }

  // PureEdDSA verification for Ed25519 (RFC 8032)
  private static bool VerifyEd25519(byte[] message, int offset, int count, byte[] publicKey, byte[] signature)
  {
    EdPoint publicPoint;
    EdPointExtended checkPoint;
    byte[] scalar;
    byte[] encoded;
    byte[] challenge;
    System.Security.Cryptography.HashAlgorithm sha512;
    // Wrong key or signature lengths throw, while a key or signature that fails the checks below
    // returns false.
    bool check = publicKey.Length == 32;
    if (check != true) { throw new CryptographicException("Bad public key parameter length"); }
    check = signature.Length == 64;
    if (check != true) { throw new CryptographicException("Bad signature parameter length"); }
    publicPoint = new EdPoint();
    checkPoint = new EdPointExtended();
    sha512 = ArrayUtil.o("SHA512");
    // 224 masks the top three bits of the last signature byte, and all three must be clear.
    // EdMath.Lp must also accept the public key into publicPoint, and both checks happen before
    // any hashing.
    bool validKey = (signature[63] & 224) == 0 && EdMath.Lp(ref publicPoint, publicKey);
    if (validKey != true)
    {
      return false;
    }

    // scalar holds signature bytes 32–63. The freshly obtained hash object needs no Initialize
    // before its first block.
    scalar = new byte[32];
    System.Array.Copy(signature, 32, scalar, 0, 32);
    sha512.TransformBlock(signature, 0, 32, signature, 0);
    sha512.TransformBlock(publicKey, 0, 32, publicKey, 0);
    sha512.TransformFinalBlock(message, offset, count);
    challenge = ArrayUtil.A(sha512);
    EdMath.g(challenge);

    EdMath.U(ref checkPoint, challenge, publicPoint, scalar);
    encoded = new byte[32];
    EdMath.v(encoded, checkPoint);
    // Compares the recomputed encoding with signature bytes 0–31 byte by byte, returning false at
    // the first difference.
    for (int index = 0; index < 32; index++)
    {
      if (encoded[index] != signature[index])
      {
        return false;
      }
    }

    return true;
  }

  // Ed25519ctx verification (RFC 8032)
  private static bool VerifyEd25519Ctx(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] signature)
  {
    EdPoint publicPoint;
    EdPointExtended checkPoint;
    byte[] scalar;
    byte[] encoded;
    byte[] challenge;
    System.Security.Cryptography.HashAlgorithm sha512;
    byte[] contextLength;
    bool check = publicKey.Length == 32;
    if (check != true) { throw new CryptographicException("Bad public key parameter length"); }
    check = signature.Length == 64;
    if (check != true) { throw new CryptographicException("Bad signature parameter length"); }
    // As in signing, the context must be 1 to 255 bytes long.
    check = context.Length != 0 && context.Length > 255 != true;
    if (check != true) { throw new CryptographicException("Bad context parameter length"); }
    publicPoint = new EdPoint();
    checkPoint = new EdPointExtended();
    sha512 = ArrayUtil.o("SHA512");

    bool validKey = (signature[63] & 224) == 0 && EdMath.Lp(ref publicPoint, publicKey);
    if (validKey != true)
    {
      return false;
    }

    scalar = new byte[32];
    System.Array.Copy(signature, 32, scalar, 0, 32);
    contextLength = StringHelper.ru(context.Length);
    // The hash input order must match SignEd25519Ctx exactly: prefix, context length, context,
    // signature bytes 0–31, public key, message.
    sha512.TransformBlock(EdwardsEcdsaAlgorithm.Ed25519CtxPrefix, 0, EdwardsEcdsaAlgorithm.Ed25519CtxPrefix.Length, EdwardsEcdsaAlgorithm.Ed25519CtxPrefix, 0);
    sha512.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
    sha512.TransformBlock(context, 0, context.Length, context, 0);
    sha512.TransformBlock(signature, 0, 32, signature, 0);
    sha512.TransformBlock(publicKey, 0, 32, publicKey, 0);
    sha512.TransformFinalBlock(message, offset, count);
    challenge = ArrayUtil.A(sha512);
    EdMath.g(challenge);

    EdMath.U(ref checkPoint, challenge, publicPoint, scalar);
    encoded = new byte[32];
    EdMath.v(encoded, checkPoint);
    for (int index = 0; index < 32; index++)
    {
      if (encoded[index] != signature[index])
      {
        return false;
      }
    }

    return true;
  }

  // Ed25519ph verification (RFC 8032)
  private static bool VerifyEd25519Ph(byte[] message, int offset, int count, bool prehashed, byte[] context, byte[] publicKey, byte[] signature)
  {
    EdPoint publicPoint;
    EdPointExtended checkPoint;
    byte[] scalar;
    byte[] encoded;
    byte[] challenge;
    byte[] messageHash;
    System.Security.Cryptography.HashAlgorithm sha512;
    byte[] contextLength;
    bool check = publicKey.Length == 32;
    if (check != true) { throw new CryptographicException("Bad public key parameter length"); }
    check = signature.Length == 64;
    if (check != true) { throw new CryptographicException("Bad signature parameter length"); }
    // An empty context is allowed. The key and signature format checks run before the message is
    // hashed.
    check = context.Length <= 255;
    if (check != true) { throw new CryptographicException("Bad context parameter length"); }
    publicPoint = new EdPoint();
    checkPoint = new EdPointExtended();

    bool validKey = (signature[63] & 224) == 0 && EdMath.Lp(ref publicPoint, publicKey);
    if (validKey != true)
    {
      return false;
    }

    sha512 = ArrayUtil.o("SHA512");
    check = prehashed;
    if (check != false)
    {
      // With prehashed set, the input must be exactly 64 bytes, the same as SignEd25519Ph accepts.
      check = count == 64;
      if (check != true) { throw new CryptographicException("Bad message hash length"); }
      messageHash = new byte[count];
      System.Array.Copy(message, offset, messageHash, 0, count);
    }
    else
    {
      messageHash = sha512.ComputeHash(message, offset, count);
      sha512.Initialize();
    }

    scalar = new byte[32];
    System.Array.Copy(signature, 32, scalar, 0, 32);
    contextLength = StringHelper.ru(context.Length);
    sha512.TransformBlock(EdwardsEcdsaAlgorithm.Ed25519PhPrefix, 0, EdwardsEcdsaAlgorithm.Ed25519PhPrefix.Length, EdwardsEcdsaAlgorithm.Ed25519PhPrefix, 0);
    sha512.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
    sha512.TransformBlock(context, 0, context.Length, context, 0);
    sha512.TransformBlock(signature, 0, 32, signature, 0);
    sha512.TransformBlock(publicKey, 0, 32, publicKey, 0);
    sha512.TransformFinalBlock(messageHash, 0, messageHash.Length);
    challenge = ArrayUtil.A(sha512);
    EdMath.g(challenge);

    EdMath.U(ref checkPoint, challenge, publicPoint, scalar);
    encoded = new byte[32];
    EdMath.v(encoded, checkPoint);
    for (int index = 0; index < 32; index++)
    {
      if (encoded[index] != signature[index])
      {
        return false;
      }
    }

    return true;
  }

  // PureEdDSA for Ed448
  private static void SignEd448(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] privateKey, byte[] signature)
  {
    uint[] privateScalar;
    uint[] challengeScalar;
    uint[] nonceScalar;
    Ed448Field point;
    byte[] expandedKey;
    byte[] nonceHash;
    byte[] challenge;
    byte[] sEncoded;
    byte[] contextLength;
    Shake256 shake;
    // Keys are 57 bytes and the signature buffer must be exactly 114; unlike the Ed25519 signers,
    // a longer buffer throws. The context may be empty because this routine serves both pure and
    // context signing.
    bool check = privateKey.Length == 57 && publicKey.Length == 57;
    if (check != true) { throw new CryptographicException("Bad key parameter length"); }
    check = context.Length <= 255;
    if (check != true) { throw new CryptographicException("Bad context parameter length"); }
    check = signature.Length == 114;
    if (check != true) { throw new CryptographicException("Bad signature parameter length"); }
    point = new Ed448Field();
    shake = new Shake256();

    // r(912) is set before every hash in this method, including after each Initialize. Keep that
    // pairing when adding a hash step.
    shake.r(912);
    expandedKey = shake.ComputeHash(privateKey, 0, 57);
    // & 252 clears the two lowest bits of byte 0, and | 128 sets the top bit of byte 55, before gB
    // reads the key into the 14-word privateScalar.
    expandedKey[0] = (byte)(expandedKey[0] & 252);
    expandedKey[55] = (byte)(expandedKey[55] | 128);
    privateScalar = new uint[14];
    EdMath.gB(ref privateScalar, expandedKey);
    shake.Initialize();
    shake.r(912);
    shake.TransformBlock(EdwardsEcdsaAlgorithm.Ed448Prefix, 0, EdwardsEcdsaAlgorithm.Ed448Prefix.Length, EdwardsEcdsaAlgorithm.Ed448Prefix, 0);
    contextLength = StringHelper.ru(context.Length);
    shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
    shake.TransformBlock(context, 0, context.Length, context, 0);
    // Bytes 57–113 of expandedKey, which the clamping does not touch, go into the nonce hash ahead
    // of the message.
    shake.TransformBlock(expandedKey, 57, 57, expandedKey, 57);
    shake.TransformFinalBlock(message, offset, count);
    nonceHash = ArrayUtil.A((System.Security.Cryptography.HashAlgorithm)shake);
    nonceScalar = new uint[14];
    EdMath.gu(ref nonceScalar, nonceHash, nonceHash.Length);
    EdMath.gR(point, nonceScalar);
    // EdMath.Lw fills the start of signature, and the challenge hash reads its first 57 bytes, so
    // this order is required.
    EdMath.Lw(signature, point);
    shake.Initialize();
    shake.r(912);
    shake.TransformBlock(EdwardsEcdsaAlgorithm.Ed448Prefix, 0, EdwardsEcdsaAlgorithm.Ed448Prefix.Length, EdwardsEcdsaAlgorithm.Ed448Prefix, 0);
    shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
    shake.TransformBlock(context, 0, context.Length, context, 0);
    shake.TransformBlock(signature, 0, 57, signature, 0);
    shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
    shake.TransformFinalBlock(message, offset, count);
    challenge = ArrayUtil.A((System.Security.Cryptography.HashAlgorithm)shake);
    challengeScalar = new uint[14];
    EdMath.gu(ref challengeScalar, challenge, challenge.Length);
    // The 14 words hold 14 × 32 = 448 bits, which gT writes as 56 bytes. Those bytes are copied to
    // signature bytes 57–112.
    EdMath.I(ref nonceScalar, 14, challengeScalar, 14, privateScalar, 14, -1);
    sEncoded = new byte[56];
    EdMath.gT(ref sEncoded, nonceScalar, 56);
    System.Array.Copy(sEncoded, 0, signature, 57, 56);
    // The final byte is always zero here, and both 114-byte verifiers reject a signature whose
    // byte 113 is not zero.
    signature[113] = 0;
  }

  // Ed448ph signing
  private static void SignEd448Ph(byte[] message, int offset, int count, bool prehashed, byte[] context, byte[] publicKey, byte[] privateKey, byte[] signature)
  {
    uint[] privateScalar;
    uint[] challengeScalar;
    uint[] nonceScalar;
    Ed448Field point;
    byte[] expandedKey;
    byte[] nonceHash;
    byte[] challenge;
    byte[] sEncoded;
    byte[] contextLength;
    byte[] messageHash;
    Shake256 shake;
    bool check = privateKey.Length == 57 && publicKey.Length == 57;
    if (check != true) { throw new CryptographicException("Bad key parameter length"); }
    check = context.Length <= 255;
    if (check != true) { throw new CryptographicException("Bad context parameter length"); }
    check = signature.Length == 114;
    if (check != true) { throw new CryptographicException("Bad signature parameter length"); }
    point = new Ed448Field();
    shake = new Shake256();

    // With prehashed set, exactly 64 bytes are copied. Otherwise the message is hashed after
    // r(512), and the object is then initialized and set to r(912) before the key expansion.
    check = prehashed;
    if (check != false)
    {
      check = count == 64;
      if (check != true) { throw new CryptographicException("Bad message hash length"); }
      messageHash = new byte[count];
      System.Array.Copy(message, offset, messageHash, 0, count);
    }
    else
    {
      shake.r(512);
      messageHash = shake.ComputeHash(message, offset, count);
    }

    shake.Initialize();
    shake.r(912);
    expandedKey = shake.ComputeHash(privateKey, 0, 57);
    expandedKey[0] = (byte)(expandedKey[0] & 252);
    expandedKey[55] = (byte)(expandedKey[55] | 128);
    privateScalar = new uint[14];
    EdMath.gB(ref privateScalar, expandedKey);
    shake.Initialize();
    shake.r(912);
    // From here the flow matches SignEd448, with Ed448PhPrefix and messageHash replacing the
    // message in both hashes.
    shake.TransformBlock(EdwardsEcdsaAlgorithm.Ed448PhPrefix, 0, EdwardsEcdsaAlgorithm.Ed448PhPrefix.Length, EdwardsEcdsaAlgorithm.Ed448PhPrefix, 0);
    contextLength = StringHelper.ru(context.Length);
    shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
    shake.TransformBlock(context, 0, context.Length, context, 0);
    shake.TransformBlock(expandedKey, 57, 57, expandedKey, 57);
    shake.TransformFinalBlock(messageHash, 0, messageHash.Length);
    nonceHash = ArrayUtil.A((System.Security.Cryptography.HashAlgorithm)shake);
    nonceScalar = new uint[14];
    EdMath.gu(ref nonceScalar, nonceHash, nonceHash.Length);
    EdMath.gR(point, nonceScalar);
    EdMath.Lw(signature, point);
    shake.Initialize();
    shake.r(912);
    shake.TransformBlock(EdwardsEcdsaAlgorithm.Ed448PhPrefix, 0, EdwardsEcdsaAlgorithm.Ed448PhPrefix.Length, EdwardsEcdsaAlgorithm.Ed448PhPrefix, 0);
    shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
    shake.TransformBlock(context, 0, context.Length, context, 0);
    shake.TransformBlock(signature, 0, 57, signature, 0);
    shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
    shake.TransformFinalBlock(messageHash, 0, messageHash.Length);
    challenge = ArrayUtil.A((System.Security.Cryptography.HashAlgorithm)shake);
    challengeScalar = new uint[14];
    EdMath.gu(ref challengeScalar, challenge, challenge.Length);
    EdMath.I(ref nonceScalar, 14, challengeScalar, 14, privateScalar, 14, -1);
    sEncoded = new byte[56];
    EdMath.gT(ref sEncoded, nonceScalar, 56);
    System.Array.Copy(sEncoded, 0, signature, 57, 56);
    signature[113] = 0;
  }

  // PureEdDSA verification for Ed448 (RFC 8032)
  private static bool VerifyEd448(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] signature)
  {
    Ed448Point sumPoint, rPoint, sbPoint;
    Ed448Coordinates rCoordinates;
    Ed448Field publicField, rField;
    uint[] encodedScalar, challengeScalar, sScalar;
    byte[] sBytes, challenge, contextLength;
    Shake256 shake;
    bool valid;
    bool check = publicKey.Length == 57;
    if (check != true) { throw new CryptographicException("Bad public key parameter length"); }
    check = signature.Length == 114;
    if (check != true) { throw new CryptographicException("Bad signature parameter length"); }
    check = context.Length <= 255;
    if (check != true) { throw new CryptographicException("Bad context parameter length"); }
    sumPoint = new Ed448Point();
    rPoint = new Ed448Point();
    sbPoint = new Ed448Point();
    rCoordinates = new Ed448Coordinates();
    publicField = new Ed448Field();
    rField = new Ed448Field();

    // Byte 113 must be zero, and EdMath.Lj must accept both the public key and the signature; any
    // failure returns false without hashing.
    check = (signature[113] == 0) && EdMath.Lj(ref publicField, publicKey) && EdMath.Lj(ref rField, signature);
    if (check != true)
    {
      return false;
    }

    sBytes = new byte[57];
    sScalar = new uint[14];
    // sBytes takes signature bytes 57–113, including the zero last byte. A result of 0 from gB
    // rejects the signature.
    System.Array.Copy(signature, 57, sBytes, 0, 57);
    check = EdMath.gB(ref sScalar, sBytes) == 0;
    if (check != false)
    {
      return false;
    }

    // The hash input order must match SignEd448: r(912) first, then prefix, context length,
    // context, signature bytes 0–56, public key, message.
    shake = new Shake256();
    shake.r(912);
    shake.TransformBlock(EdwardsEcdsaAlgorithm.Ed448Prefix, 0, EdwardsEcdsaAlgorithm.Ed448Prefix.Length, EdwardsEcdsaAlgorithm.Ed448Prefix, 0);
    contextLength = StringHelper.ru(context.Length);
    shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
    shake.TransformBlock(context, 0, context.Length, context, 0);
    shake.TransformBlock(signature, 0, 57, signature, 0);
    shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
    shake.TransformFinalBlock(message, offset, count);
    challenge = ArrayUtil.A((System.Security.Cryptography.HashAlgorithm)shake);
    challengeScalar = new uint[14];
    EdMath.gu(ref challengeScalar, challenge, challenge.Length);
    encodedScalar = new uint[14];
    EdMath.gB(ref encodedScalar, signature);
    // The result rests on gF comparing sumPoint, built from the public key, the challenge and
    // rPoint, with sbPoint, built from sScalar with 448. Both pass through fp before the
    // comparison.
    EdMath.gB(ref sbPoint, sScalar, 448);
    EdMath.ga(ref sumPoint, publicField);
    EdMath.gu(ref sumPoint, challengeScalar);
    EdMath.ga(ref rPoint, rField);
    EdMath.gp(ref rCoordinates, rPoint);
    EdMath.gt(ref sumPoint, rCoordinates);
    EdMath.fp(sbPoint);
    EdMath.fp(sumPoint);
    valid = EdMath.gF(sumPoint, sbPoint);

    return valid;
  }

  // Ed448ph verification (RFC 8032)
  private static bool VerifyEd448Ph(byte[] message, int offset, int count, bool prehashed, byte[] context, byte[] publicKey, byte[] signature)
  {
    Ed448Point sumPoint, rPoint, sbPoint;
    Ed448Coordinates rCoordinates;
    Ed448Field publicField, rField;
    uint[] encodedScalar, challengeScalar, sScalar;
    byte[] sBytes, challenge, contextLength, messageHash;
    Shake256 shake;
    bool valid;
    bool check = publicKey.Length == 57;
    if (check != true) { throw new CryptographicException("Bad public key parameter length"); }
    check = signature.Length == 114;
    if (check != true) { throw new CryptographicException("Bad signature parameter length"); }
    check = context.Length <= 255;
    if (check != true) { throw new CryptographicException("Bad context parameter length"); }
    sumPoint = new Ed448Point();
    rPoint = new Ed448Point();
    sbPoint = new Ed448Point();
    rCoordinates = new Ed448Coordinates();
    publicField = new Ed448Field();
    rField = new Ed448Field();

    // Rejects on the same format checks as VerifyEd448, before any message hashing takes place.
    check = (signature[113] == 0) && EdMath.Lj(ref publicField, publicKey) && EdMath.Lj(ref rField, signature);
    if (check != true)
    {
      return false;
    }

    sBytes = new byte[57];
    sScalar = new uint[14];
    System.Array.Copy(signature, 57, sBytes, 0, 57);
    check = EdMath.gB(ref sScalar, sBytes) == 0;
    if (check != false)
    {
      return false;
    }

    // Message handling matches SignEd448Ph, so the same 64-byte or freshly hashed input reaches
    // the challenge hash.
    shake = new Shake256();
    check = prehashed;
    if (check != false)
    {
      check = count == 64;
      if (check != true) { throw new CryptographicException("Bad message hash length"); }
      messageHash = new byte[count];
      System.Array.Copy(message, offset, messageHash, 0, count);
    }
    else
    {
      shake.r(512);
      messageHash = shake.ComputeHash(message, offset, count);
    }

    shake.Initialize();
    shake.r(912);
    shake.TransformBlock(EdwardsEcdsaAlgorithm.Ed448PhPrefix, 0, EdwardsEcdsaAlgorithm.Ed448PhPrefix.Length, EdwardsEcdsaAlgorithm.Ed448PhPrefix, 0);
    contextLength = StringHelper.ru(context.Length);
    shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
    shake.TransformBlock(context, 0, context.Length, context, 0);
    shake.TransformBlock(signature, 0, 57, signature, 0);
    shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
    shake.TransformFinalBlock(messageHash, 0, messageHash.Length);
    challenge = ArrayUtil.A((System.Security.Cryptography.HashAlgorithm)shake);
    challengeScalar = new uint[14];
    EdMath.gu(ref challengeScalar, challenge, challenge.Length);
    encodedScalar = new uint[14];
    EdMath.gB(ref encodedScalar, signature);
    EdMath.gB(ref sbPoint, sScalar, 448);
    EdMath.ga(ref sumPoint, publicField);
    EdMath.gu(ref sumPoint, challengeScalar);
    EdMath.ga(ref rPoint, rField);
    EdMath.gp(ref rCoordinates, rPoint);
    EdMath.gt(ref sumPoint, rCoordinates);
    EdMath.fp(sbPoint);
    EdMath.fp(sumPoint);
    valid = EdMath.gF(sumPoint, sbPoint);

    return valid;
  }

  /// <summary>
  /// A shared zero-length array. SignData, VerifyData, SignHash and VerifyHash pass it as the
  /// context, and ConcatKdf uses it in place of a null otherInfo.
  /// </summary>
  private static byte[] EmptyBytes = new byte[0];

	/// <summary>
	/// Hashed first, ahead of the context length and context, in both Ed25519 ctx hashes, and must
	/// be identical between signing and verifying.
	/// </summary>
	private static byte[] Ed25519CtxPrefix = new byte[] {
		0x53, 0x69, 0x67, 0x45, 0x64, 0x32, 0x35, 0x35, // "SigEd25519 no Ed25519 collisions"
		0x31, 0x39, 0x20, 0x6E, 0x6F, 0x20, 0x45, 0x64,
		0x32, 0x35, 0x35, 0x31, 0x39, 0x20, 0x63, 0x6F,
		0x6C, 0x6C, 0x69, 0x73, 0x69, 0x6F, 0x6E, 0x73,
		0x00
	};

	/// <summary>
	/// Used by SignEd25519Ph and VerifyEd25519Ph in the same position as the ctx prefix.
	/// </summary>
	private static byte[] Ed25519PhPrefix = new byte[] {
		0x53, 0x69, 0x67, 0x45, 0x64, 0x32, 0x35, 0x35, // "SigEd25519 no Ed25519 collisions"
		0x31, 0x39, 0x20, 0x6E, 0x6F, 0x20, 0x45, 0x64,
		0x32, 0x35, 0x35, 0x31, 0x39, 0x20, 0x63, 0x6F,
		0x6C, 0x6C, 0x69, 0x73, 0x69, 0x6F, 0x6E, 0x73,
		0x01
	};

	/// <summary>
	/// Hashed first in both SignEd448 hashes and in the VerifyEd448 challenge.
	/// </summary>
	private static byte[] Ed448Prefix = new byte[] {
		0x53, 0x69, 0x67, 0x45, 0x64, 0x34, 0x34, 0x38, // "SigEd448"
		0x00
	};

	/// <summary>
	/// Used in the same position by SignEd448Ph and VerifyEd448Ph.
	/// </summary>
	private static byte[] Ed448PhPrefix = new byte[] {
		0x53, 0x69, 0x67, 0x45, 0x64, 0x34, 0x34, 0x38, // "SigEd448"
		0x01
	};
}
}
