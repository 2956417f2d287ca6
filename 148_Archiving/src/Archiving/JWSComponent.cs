/*
 * Creates and reads JSON Web Tokens through two processors. jweProcessor backs DecryptPayload,
 * EncryptPayload and five-part tokens in DecodePayload, and jwsProcessor backs the other paths. To
 * produce a token, header entries from claimEntries are pushed into a processor, the payload comes
 * from InputMessage or else from BuildClaims, and the processor output lands in encodedJwt. To
 * read a token, the text comes from InputMessage or else EncodedJwt and is run through a
 * processor. The output is then stored in outputMessage, and ParseClaims refills the claim
 * buffers, passes each claim to LogClaim and applies the optional time and expected-value checks.
 * isEncrypted records which processor handled the last read and steers GetPayload and the shared
 * settings in GetParameter.
 */
using System;
using System.Data;

namespace Archiving {
internal sealed class JwtAuthenticator : AuthenticatorBase {
  private JwsProcessor2 jweProcessor = null;
  private ForwardingJwsProcessor jwsProcessor = null;

  private TextBuffer encodedJwt = new TextBuffer();
  private TextBuffer inputMessage = new TextBuffer();
  private TextBuffer outputMessage = new TextBuffer();
  private TextBuffer audience = new TextBuffer();
  private TextBuffer expiration = new TextBuffer();
  private TextBuffer issuedAt = new TextBuffer();
  private TextBuffer issuer = new TextBuffer();
  private TextBuffer jwtId = new TextBuffer();
  private TextBuffer notBefore = new TextBuffer();
  private TextBuffer subject = new TextBuffer();
  private ObjectList claims = new ObjectList();
  private ObjectList claimEntries = new ObjectList();
  private TextBuffer expectedAudience = new TextBuffer();
  private TextBuffer expectedExp = new TextBuffer();
  private TextBuffer expectedIssuer = new TextBuffer();
  private TextBuffer expectedSubject = new TextBuffer();
  private TextBuffer expectedNotBefore = new TextBuffer();
  private TextBuffer expectedIssuedAt = new TextBuffer();
  private TextBuffer expectedJwtId = new TextBuffer();
  /// <summary>
  /// Separator used both to split audience when BuildClaims writes the aud array and to join array
  /// items when ParseClaims reads aud. The constructor sets it to ";" after ClearAll, and ClearAll
  /// never touches it, so ResetState keeps a custom delimiter.
  /// </summary>
  private TextBuffer audienceDelimiter = new TextBuffer();

  /// <summary>
  /// DecryptPayload sets this to true, VerifyPayload to false and DecodePayload from the part
  /// count; ClearAll sets it false, so IsSigned reads "True" before any token is read.
  /// </summary>
  private bool isEncrypted = false;
  /// <summary>
  /// ParseClaims calls CheckClaimTime only when this is true; ClearAll leaves it unchanged.
  /// </summary>
  private bool validateClaimTime = false;

  /// <summary>
  /// The three keys are stored as given and ClearAll does not reset them. SignPayload and
  /// DecryptPayload pass signingKey, EncryptPayload passes verificationKey, VerifyPayload passes
  /// encryptionKey, and DecodePayload passes none.
  /// </summary>
  private KeyMaterial signingKey = null;
  private KeyMaterial encryptionKey = null;
  private KeyMaterial verificationKey = null;

  private ILogSink2 logSink;

  public JwtAuthenticator(object owner, object context) : base(context) {
    // Every log method checks logSink for null, so for an owner that is not an ILogSink2 OnError
    // and the Log methods do nothing.
    if(owner is ILogSink2) {
      this.logSink = (ILogSink2) owner;
    }

		jweProcessor = new JwsProcessor2(owner, context);
		jwsProcessor = new ForwardingJwsProcessor(owner, context);

		// ClearAll must run after both processors exist, because it calls V() on jweProcessor and
		// Reset() on jwsProcessor.
		ClearAll();

		audienceDelimiter.dRo(";");
    this.validateClaimTime = false;
  }

  public string GetAudience() {
		return audience.y();
	}

  public void AddAudience(string value) {
		audience.dRo(value);
	}

  public string GetExpiration() {
		return expiration.y();
  }

  public void AddExpiration(string value) {
		expiration.dRo(value);
	}

  public string GetIssuedAt() {
		return issuedAt.y();
	}

  public void AddIssuedAt(string value) {
		issuedAt.dRo(value);
	}

  public string GetIssuer() {
		return issuer.y();
	}

  public void AddIssuer(string value) {
		issuer.dRo(value);
	}

  public string GetJwtId() {
		return jwtId.y();
	}

  public void AddJwtId(string value) {
		jwtId.dRo(value);
	}

  public string GetNotBefore() {
		return notBefore.y();
	}

  public void AddNotBefore(string value) {
		notBefore.dRo(value);
	}

  public string GetSubject() {
		return subject.y();
	}

  public void AddSubject(string value) {
		subject.dRo(value);
	}

  public int GetJwsOption() {
    return jweProcessor.K();
	}

  public void SetJwsOption(int value) {
    jweProcessor.c(value);
	}

  public int GetJwsFlag() {
    return jweProcessor.s();
	}

  public void SetJwsFlag(int value) {
    jweProcessor.K(value);
	}

  public int GetJweOption() {
    return jwsProcessor.GetAlgorithm();
	}

  public void SetJweOption(int value) {
		jwsProcessor.SetAlgorithm(value);
	}

  public string GetKeyId() {
		return jweProcessor.H();
	}

  public void SetKeyId(string value) {
		jweProcessor.I(value);
	}

  public byte[] GetKeyBytes() {
		return jweProcessor.M();
	}

  /// <summary>
  /// Key bytes here, and the secret string in SetSecretKey, go to both processors so either path
  /// can use them; GetKeyBytes reads back only from jweProcessor.
  /// </summary>
  public void SetKeyBytes(byte[] value) {
    jweProcessor.D(value);
		jwsProcessor.SetKey(value);
	}

  /// <summary>
  /// The processor that answers depends on isEncrypted, so the result follows the last read path;
  /// after ClearAll it comes from jwsProcessor.
  /// </summary>
  public string GetPayload() {
  	return (isEncrypted ? jweProcessor.U() : jwsProcessor.GetKeyId());
	}

  public void SetSecretKey(string value) {
		jweProcessor.n(value);
		jwsProcessor.SetKeyId(value);
	}

  public string GetEncodedJwt() {
		return encodedJwt.y();
	}

  public void SetEncodedJwt(string value) {
		encodedJwt.dRo(value);
	}

  public void SetSigningKey(KeyMaterial key) {
  	this.signingKey = key;
	}

  public KeyMaterial GetSigningKey() {
  	return this.signingKey;
	}

  public void SetEncryptionKey(KeyMaterial key) {
    this.encryptionKey = key;
	}

  public KeyMaterial GetEncryptionKey() {
    return this.encryptionKey;
	}

  public void SetVerificationKey(KeyMaterial key) {
		this.verificationKey = key;
	}

  public KeyMaterial GetVerificationKey() {
		return this.verificationKey;
	}

  /// <summary>
  /// Returns the list object itself; LoadClaimEntries and ClearAll call Clear on that same list and
  /// refill it, so a held reference sees each later change.
  /// </summary>
  public ObjectList GetClaimEntries() {
    return claimEntries;
	}

  public ObjectList GetClaimList() {
    return claims;
	}

  /// <summary>
  /// In each branch item.dlz() being true means the current value is returned, otherwise the value
  /// taken from item is stored and an empty string is returned; names matched nowhere fall through
  /// to base.GetParameter.
  /// </summary>
  protected internal override string GetParameter(ConfigItem item) {
    string result = "";

		// For these shared names a read is answered by the processor matching isEncrypted, while a
		// write goes to both processors so the setting holds whichever path runs next.
		if(item.dCh("CloseInputStreamAfterProcess") || item.dCh("CloseOutputStreamAfterProcess") || item.dCh("KeyEncoding") || item.dCh("StrictValidation") || item.dCh("SerializationMethod") || item.dCh("RawHeader")) {
      if(item.dlz()) {
        if(isEncrypted) {
          result = jweProcessor.ddB(item);
        }
        else {
          result = jwsProcessor.ApplySetting(item);
        }
      }
      else {
        jweProcessor.ddB(item);
				jwsProcessor.ApplySetting(item);
			}
		}
    else if(item.dCh("PBES2Count") || item.dCh("PBES2SaltLength") || item.dCh("CompressionAlgorithm") || item.dCh("PartyUInfo") || item.dCh("PartyVInfo")) {
      result = jweProcessor.ddB(item);
    }
    else if(item.dCh("IssuerCerts") || item.dCh("IncludeCertificateFormat") || item.dCh("AllowedSigningAlgorithms")) {
      result = jwsProcessor.ApplySetting(item);
    }
    else if(item.dCh("AudienceDelimiter")) {
      if(item.dlz()) {
        result = audienceDelimiter.y();
      }
      else {
        audienceDelimiter.dRo(item.dSW());
			}
		}
    else if(item.dCh("InputMessage")) {
      if(item.dlz()) {
        result = inputMessage.y();
      }
      else {
        inputMessage.dRo(item.dSW());
			}
		}
    else if(item.dCh("OutputMessage") && item.dlz()) {
      result = GetOutputMessage();
		}
    else if(item.dCh("ValidateClaimTime")) {
      if(item.dlz()) {
        result = validateClaimTime + "";
      } else {
        validateClaimTime = item.dSi();
      }
    }
    else if(item.dCh("IsSigned") && item.dlz()) {
      result = (!isEncrypted) + "";
		}
    else if(item.dCh("IsEncrypted") && item.dlz()) {
      result = isEncrypted + "";
		}
    else if(item.dCh("ExpectedAudience")) {
      if(item.dlz()) {
        result = expectedAudience.y();
      }
      else {
        expectedAudience.dRo(item.dSd());
			}
		}
    else if(item.dCh("ExpectedExp")) {
      if(item.dlz()) {
        result = expectedExp.y();
      }
      else {
        expectedExp.dRo(item.dSd());
			}
		}
    else if(item.dCh("ExpectedIssuer")) {
      if(item.dlz()) {
        result = expectedIssuer.y();
      }
      else {
        expectedIssuer.dRo(item.dSd());
			}
		}
    else if(item.dCh("ExpectedSubject")) {
      if(item.dlz()) {
        result = expectedSubject.y();
      }
      else {
        expectedSubject.dRo(item.dSd());
			}
		}
    else if(item.dCh("ExpectedNotBefore")) {
      if(item.dlz()) {
        result = this.expectedNotBefore.y();
      }
      else {
        this.expectedNotBefore.dRo(item.dSd());
			}
		}
    else if(item.dCh("ExpectedIssuedAt")) {
      if(item.dlz()) {
        result = expectedIssuedAt.y();
      }
      else {
        expectedIssuedAt.dRo(item.dSd());
      }
		}
    else if(item.dCh("ExpectedJWTId")) {
      if(item.dlz()) {
        result = expectedJwtId.y();
      }
      else {
        expectedJwtId.dRo(item.dSd());
      }
		}
    else {
      result = base.GetParameter(item);
    }

    return result;
	}

  public void ResetState() {
  	ClearAll();
	}

  /// <summary>
  /// ProcessSign runs DecryptPayload, ProcessSignedPayload runs EncryptPayload, ProcessEncrypt runs
  /// SignPayload, ProcessDecrypt runs VerifyPayload and ProcessVerify runs DecodePayload.
  /// </summary>
  public void ProcessSign() {
  	DecryptPayload();
	}

  public void ProcessSignedPayload() {
  	EncryptPayload();
	}

  public void ProcessEncrypt() {
  	SignPayload();
	}

  public void ProcessDecrypt() {
  	VerifyPayload();
	}

  public void AddClaim(string name, string value, int valueType) {
  	AddClaimInternal(name, value, valueType);
	}

  public void AddClaimEntry(string name, string value, int valueType) {
  	JoseHeaderBase.AddHeaderParameter(claimEntries, name, value, valueType);
	}

  public void ProcessVerify() {
	  DecodePayload();
	}

  private void ClearAll() {
    audience.D();
		expiration.D();
		issuedAt.D();
		issuer.D();
		jwtId.D();
		notBefore.D();
		subject.D();

		inputMessage.D();
		outputMessage.D();
		encodedJwt.D();

		claims.Clear();
		claimEntries.Clear();

		expectedAudience.D();
		expectedExp.D();
		expectedIssuer.D();
		expectedIssuedAt.D();
		this.expectedNotBefore.D();
		expectedSubject.D();
		expectedJwtId.D();

    jweProcessor.V();
    jwsProcessor.Reset();

    isEncrypted = false;
	}

  /// <summary>
  /// When inputMessage.j() is positive its bytes are the payload, and the Add* buffers and AddClaim
  /// entries are not used.
  /// </summary>
  private void WritePayload(TextBuffer target) {
    if(inputMessage.j() > 0) {
      target.dRp(inputMessage.P());
    }
    else {
      BuildClaims(target);
		}
	}

  /// <summary>
  /// Read paths take the token from InputMessage first and fall back to EncodedJwt, so with both
  /// set EncodedJwt is ignored.
  /// </summary>
  private string GetInputJwt() {
    string result;

    if(inputMessage.j() > 0) {
      result = inputMessage.y();
    }
    else {
      result = encodedJwt.y();
    }

    return (result);
	}

  /// <summary>
  /// Sign and encrypt call outputMessage.D() after writing encodedJwt, and this getter returns
  /// encodedJwt whenever outputMessage.j() is not positive; after a read it returns the processor
  /// output held in outputMessage.
  /// </summary>
  private string GetOutputMessage() {
    string result;

    if(outputMessage.j() <= 0) {
      result = encodedJwt.y();
    }
    else {
      result = outputMessage.y();
    }

    return result;
	}

  private void EncryptPayload() {
		// Header entries are pushed before the key and payload are set; SignPayload keeps the same
		// order.
		for(int i = 0; i < claimEntries.Count; i++) {
      ClaimEntry entry = (ClaimEntry) claimEntries[i];
			jweProcessor.D(entry.n(), entry.c(), entry.b());
		}

    jweProcessor.X(verificationKey);

    TextBuffer payload = new TextBuffer();
    WritePayload(payload);
    jweProcessor.e(payload.P());

    jweProcessor.t();
    encodedJwt.dRp(jweProcessor.D());

    outputMessage.D();
	}

  /// <summary>
  /// ParseClaims runs before LoadClaimEntries and before isEncrypted is set, so a claim or
  /// expected-value exception leaves claimEntries and isEncrypted as they were; VerifyPayload
  /// behaves the same way.
  /// </summary>
  private void DecryptPayload() {
    string jwt = GetInputJwt();

    if(this.b(jwt) <= 0) {
      throw new EdiException(301, "EncodedJWT must be set before attempting this operation.");
		}

    jweProcessor.X(this.signingKey);
    jweProcessor.e(ByteConverter.sQ(jwt));

    jweProcessor.q();
    outputMessage.dRp(jweProcessor.D());

    ParseClaims(outputMessage.y());
    LoadClaimEntries(jweProcessor.b());

    isEncrypted = true;
	}

  private void SignPayload() {
	  for(int i = 0; i < claimEntries.Count; i++) {
      ClaimEntry entry = (ClaimEntry) claimEntries[i];
      jwsProcessor.AddHeader(entry.n(), entry.c(), entry.b());
	  }

    TextBuffer payload = new TextBuffer();
    jwsProcessor.SetCertificate(this.signingKey);
    WritePayload(payload);
    jwsProcessor.AppendInput(payload.P());

    jwsProcessor.Sign();
    encodedJwt.dRp(jwsProcessor.GetOutput());

    outputMessage.D();
	}

  private void VerifyPayload() {
    string jwt = GetInputJwt();

    if(this.b(jwt) <= 0) {
      throw new EdiException(301, "EncodedJWT must be set before attempting this operation.");
		}

    jwsProcessor.SetCertificate(this.encryptionKey);
    jwsProcessor.AppendInput(ByteConverter.sQ(jwt));
		jwsProcessor.VerifySignature();

    outputMessage.dRp(jwsProcessor.GetOutput());
	  ParseClaims(outputMessage.y());
	  LoadClaimEntries(jwsProcessor.GetHeaders());
	  isEncrypted = false;
	}

  /// <summary>
  /// No key is set on either processor here; jweProcessor.y() or jwsProcessor.ParseSignature is
  /// called instead of q() or VerifySignature.
  /// </summary>
  private void DecodePayload() {
    string jwt = GetInputJwt();
    if(this.b(jwt) <= 0) {
      throw new EdiException(301, "EncodedJWT must be set before attempting this operation.");
		}
    // Unlike the other read paths, isEncrypted and claimEntries are updated before ParseClaims, so
    // they reflect this token even when the claim checks throw.
    isEncrypted = IsJweFormat(jwt);
    if(isEncrypted) {
      jweProcessor.e(ByteConverter.sQ(jwt));
      jweProcessor.y();
      LoadClaimEntries(jweProcessor.b());
      outputMessage.dRp(jweProcessor.D());
    }
    else {
			jwsProcessor.AppendInput(ByteConverter.sQ(jwt));
			jwsProcessor.ParseSignature();
			LoadClaimEntries(jwsProcessor.GetHeaders());
			outputMessage.dRp(jwsProcessor.GetOutput());
		}
		ParseClaims(outputMessage.y());
	}

  /// <summary>
  /// Shared by AddClaim and by ParseClaims, which appends every payload member here.
  /// </summary>
  private void AddClaimInternal(string name, string value, int valueType) {
		JwtClaim claim = new JwtClaim();
		claim.SetName(name);
		claim.SetValue(value);
		claim.SetValueType(valueType);
		claims.Add(claim);
	}

  /// <summary>
  /// Copies each entry into claimEntries through AddHeaderParameter instead of keeping the
  /// processor's list object.
  /// </summary>
  private void LoadClaimEntries(ObjectList entries) {
    claimEntries.Clear();
    for(int i = 0; i < entries.Count; i++) {
      ClaimEntry entry = (ClaimEntry) entries[i];
      JoseHeaderBase.AddHeaderParameter(claimEntries, entry.n(), entry.c(), entry.b());
		}
	}

  /// <summary>
  /// Members are written in a fixed order. aud comes first as an array even for one value, then
  /// exp, iat and nbf, then iss, jti and sub, then AddClaim entries in insertion order. A
  /// registered claim is left out when its buffer's j() is not positive.
  /// </summary>
  private void BuildClaims(TextBuffer target) {
    JsonWebKey writer = new JsonWebKey(this, this);
    writer.xD();

    if(audience.j() > 0) {
      EdiPathParser parser = new EdiPathParser();
      parser.e(audience.y(), audienceDelimiter.y());
      parser.H(true);
      writer.dkl("aud");
      writer.BM();
      while(parser.M()) {
        // Each piece the parser yields from audience and audienceDelimiter becomes one array item
        // of type 2.
        writer.e(parser.b(), 2);
      }
      writer.Bn();
    }

    if(expiration.j() > 0) {
      // exp, iat and nbf are written with type 3; iss, jti and sub with type 2.
      writer.y("exp", expiration.y(), 3);
    }

    if(issuedAt.j() > 0) {
      writer.y("iat", issuedAt.y(), 3);
    }

    if(notBefore.j() > 0) {
      writer.y("nbf", notBefore.y(), 3);
    }

    if(issuer.j() > 0) {
      writer.y("iss", issuer.y(), 2);
    }

    if(jwtId.j() > 0) {
      writer.y("jti", jwtId.y(), 2);
    }

    if(subject.j() > 0) {
      writer.y("sub", subject.y(), 2);
    }

    for(int i = 0; i < claims.Count; i++) {
      JwtClaim claim = (JwtClaim) claims[i];
      writer.y(claim.GetName(), claim.GetValue(), claim.GetValueType());
		}

    writer.Bc();

    target.dRo(writer.n());
	}

  /// <summary>
  /// A parse failure is rethrown as code 302 with the original message from ex.r() appended.
  /// </summary>
  private void ParseClaims(string json) {
		// index counts members from 1: the first is reached by "/json/[1]", and later ones by the
		// relative paths "../[2]", "../[3]" and so on until dku returns false.
		int index = 1;
		TextBuffer itemPath = new TextBuffer();
		TextBuffer path = new TextBuffer();

    // Only claims is cleared. A registered buffer is overwritten only when its member is present,
    // so, for example, jti keeps its previous value when the payload lacks it, and that value then
    // meets CheckExpected.
    claims.Clear();

    JsonWebKey parser = new JsonWebKey(null, new object());
    parser.dhF(json);
    parser.dha(true);
    parser.dkk(1);
    parser.dkR(true);
    try {
      parser.xt();
    }
    catch(EdiException ex) {
      TextBuffer message = new TextBuffer();
      message.dRo("Failed to parse claims: ");
      message.dRu(ex.r());
      throw new EdiException(302, message.y());
    }

    path.dRo("/json/[1]");
    bool found = parser.dku(path.y());

    TextBuffer name = new TextBuffer();
    while(found) {
      string value = parser.xf();
      int valueType = parser.D();

      name.dRo(parser.P());
      AddClaimInternal(name.y(), value, valueType);

      if(name.dTW("iss")) {
        LogClaim("iss", value, valueType);
        issuer.dRo(value);
      }
      else if(name.dTW("sub")) {
        LogClaim("sub", value, valueType);
        subject.dRo(value);
      }
      else if(name.dTW("aud")) {
				// The aud member's path is saved before the parser steps into an array.
				path.dRo(parser.xn());

        audience.D();
        try {
          // An aud of type 2 is taken as is. Any other type is walked as an array from "[1]", with
          // audienceDelimiter between items, so three items give three pieces separated by two
          // delimiters.
          if(valueType == 2) {
            audience.dRo(value);
          }
          else {
            found = parser.dku("[1]");
            int itemIndex = 1;
            while(found) {
              if(audience.j() > 0) {
                audience.dRu(audienceDelimiter.y());
              }
              audience.dRu(parser.xf());
              itemPath.dRo("../[");
              // itemIndex is incremented before it is appended, so the step after "[1]" asks for
              // "../[2]".
              itemPath.dRJ(itemIndex = itemIndex + 1);
              itemPath.dRz(']');
              found = parser.dku(itemPath.y());
            }
          }

          LogClaim("aud", audience.y(), 2);
        }
        finally {
          // The saved path goes back to dkg in a finally block, so this runs even when reading the
          // array throws, before the outer loop builds its next "../[n]" path.
          parser.dkg(path.y());
        }
      }
      else if(name.dTW("exp")) {
        LogClaim("exp", value, valueType);
        expiration.dRo(value);
      }
      else if(name.dTW("nbf")) {
        LogClaim("nbf", value, valueType);
        notBefore.dRo(value);
      }
      else if(name.dTW("iat")) {
        LogClaim("iat", value, valueType);
        issuedAt.dRo(value);
      }
      else if(name.dTW("jti")) {
        LogClaim("jti", value, valueType);
        jwtId.dRo(value);
      }
      else {
        LogClaim(name.y(), value, valueType);
      }

      index++;

      path.dRo("../[");
      path.dRJ(index);
			path.dRz(']');

      found = parser.dku(path.y());
    }

    // Any nonzero result, -1 or 1, raises 303, and this happens before the Expected* checks.
    if(validateClaimTime && CheckClaimTime() != 0) {
      throw new EdiException(303, "The JWT Claim is not within its validity period.");
    }

    // The checks run in this order and the first mismatch throws 304, so the later ones are
    // skipped.
    CheckExpected("Issuer", expectedIssuer, issuer);
    CheckExpected("Subject", expectedSubject, subject);
    CheckExpected("Audience", expectedAudience, audience);
    CheckExpected("Expiration Time", expectedExp, expiration);
    CheckExpected("Not Before", this.expectedNotBefore, notBefore);
    CheckExpected("Issued At", expectedIssuedAt, issuedAt);
    CheckExpected("JWT ID", expectedJwtId, jwtId);
	}

  /// <summary>
  /// A token that SplitInto breaks into exactly five pieces takes the jweProcessor path; any other
  /// count, three included, takes the jwsProcessor path.
  /// </summary>
  private bool IsJweFormat(string jwt) {
    StringList parts = new StringList();
    JoseHelpers.SplitInto(jwt, parts);

    if(parts.r() == 5) {
      return true;
    }
    else {
      return false;
    }
	}

  private int CheckClaimTime() {
		long expires = 0;
    long notBeforeTime = 0;

    if(expiration.j() > 0) {
      // long.Parse throws FormatException for text such as "1.5", so such a claim ends validation
      // with that exception rather than 303.
      expires = long.Parse(expiration.y());
    }

    if(notBefore.j() > 0) {
      notBeforeTime = long.Parse(notBefore.y());
    }

    // Zero or negative values count as absent: with nbf unset and exp 0, the clock is not read and
    // 0 is returned.
    if(expires <= 0 && notBeforeTime <= 0) {
      return 0;
    }

		long now = GetUnixTime();

    // Example: nbf 100 and exp 200 give -1 at now 50, 0 at now 150 and 1 at now 250; now equal to
    // exp still gives 0.
    if(now < notBeforeTime) {
      return -1;
    }
		else if(expires > 0 && now > expires) {
  	  return 1;
  	}

  	return 0;
	}

  /// <summary>
  /// Compares only when expected.j() is positive; it either returns 0 or throws, and ParseClaims
  /// ignores the return value.
  /// </summary>
  private int CheckExpected(string claimName, TextBuffer expected, TextBuffer actual) {
		if(expected.j() > 0 && !expected.dTW(actual.y())) {
	    TextBuffer message = new TextBuffer();
	    message.t("Invalid claim (%s): The expected value is '%s', but is '%s'", claimName, expected.y(), actual.y());
	    throw new EdiException(304, message.y());
		}

		return 0;
	}

  private long GetUnixTime() {
		DateTime now = System.DateTime.UtcNow;
		DateTime epoch = new System.DateTime(1970, 1, 1);
		// The cast truncates fractional seconds, so 1.9 seconds counts as 1; the epoch's
		// unspecified Kind does not matter, because DateTime subtraction ignores Kind.
		long seconds = (long) (now - epoch).TotalSeconds;
    return seconds;
	}

  public override void OnError(int code, string message) {
    if(this.logSink != null) {
	    this.logSink.EF(code, message);
	  }
	}

  public void LogInfo(string name, string value) {
    if(this.logSink != null) {
	    this.logSink.Ep(name, value);
	  }
	}

  public void LogDebug(string name, string value) {
    if(this.logSink != null) {
	    this.logSink.Eo(name, value);
	  }
	}

  public void LogClaim(string name, string value, int valueType) {
    if(this.logSink != null) {
	    this.logSink.TY(name, value, valueType);
	  }
	}

  public void LogClaimEntry(string name, string value, int valueType) {
    if(this.logSink != null) {
	    this.logSink.Ta(name, value, valueType);
	  }
	}
}

/// <summary>
/// Holds a name, a value and a type code; AddClaim and ParseClaims create these, and BuildClaims
/// writes them back out.
/// </summary>
internal sealed class JwtClaim : ClaimBase {
  /// <summary>
  /// The constructor overwrites this 0 with 2, so a new claim has type 2, the type BuildClaims uses
  /// for iss, jti and sub.
  /// </summary>
  private int valueType = 0;

  private TextBuffer name = new TextBuffer();
  private TextBuffer value = new TextBuffer();

  public JwtClaim() {
  	this.valueType = 2;
	}

  public string GetName() {
    return this.name.y();
	}

  public void SetName(string text) {
  	this.name.dRo(text);
	}

  public string GetValue() {
    return this.value.y();
	}

  public void SetValue(string text) {
    this.value.dRo(text);
	}

  public int GetValueType() {
    return this.valueType;
	}

  public void SetValueType(int type) {
    this.valueType = type;
	}

  /// <summary>
  /// MemberwiseClone copies the buffer references, so fresh buffers are made and filled; without
  /// them the copy and the original would share name and value.
  /// </summary>
  public override Object Clone() {
    JwtClaim copy = (JwtClaim) base.MemberwiseClone();
    copy.name = new TextBuffer();
    copy.name.dRo(this.name.y());
    copy.value = new TextBuffer();
    copy.value.dRo(this.value.y());
    return(copy);
  }

  /// <summary>
  /// Equality needs name, value and type to match; against anything that is not a JwtClaim it falls
  /// back to base.Equals.
  /// </summary>
  public override bool Equals(Object obj) {
    if(obj is JwtClaim) {
      JwtClaim other = (JwtClaim) obj;
      return((other.name.dTk(this.name.P())) && (other.value.dTk(this.value.P())) && (other.valueType == this.valueType));
    }

    return(base.Equals(obj));
  }

  public override int GetHashCode() {
    // The hash code comes from the value type, which Equals also compares, so equal claims
    // share a hash code.
    return(this.valueType.GetHashCode());
  }
}
}
