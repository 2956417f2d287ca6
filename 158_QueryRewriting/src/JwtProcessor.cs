/*
 * Builds and reads tokens. Claim fields, custom claims and header parameters are set on the
 * processor; Sign and Encrypt turn them, or inputMessage when set, into a payload, give it and the
 * headers to JwsEngine or JweEngine, and store the resulting token in encodedToken. Verify,
 * Decrypt and Parse go the other way: they take inputMessage or else encodedToken, run the
 * matching engine, keep its output in outputMessage, fill the claim fields and claims list,
 * replace headerParameters with the token's headers and record in isEncrypted which engine
 * produced the result. ResolveSetting reads and writes named settings, several of which go
 * straight to the engines, and events reach an IJwtListener when the owner implements one.
 */
using System;

namespace QueryRewriting {

    internal sealed class JwtProcessor : EmptyArrays {
        private JweEngine jweEngine = null;
        private JwsEngine jwsEngine = null;
        /// <summary>
        /// With this on and exactly one audience, aud is written as a single value instead of
        /// through the array branch of BuildClaimsJson.
        /// </summary>
        private bool audienceAsString = false;
        /// <summary>
        /// Set by DecryptCore, VerifyCore and ParseCore; GetPayload and the shared settings in
        /// ResolveSetting choose their engine from it, and IsSigned reports its negation.
        /// </summary>
        private bool isEncrypted = false;
        /// <summary>
        /// ClearState touches neither this nor audienceDelimiter, so both keep their values across
        /// Reset.
        /// </summary>
        private bool validateClaimTime = false;
        private bool escapeForwardSlashes = true;
        private CertificateFingerprint encryptionCertificate = null;
        private CertificateFingerprint signingCertificate = null;
        private CertificateFingerprint decryptionCertificate = null;
        private IJwtListener listener = null;
        private TextBuffer encodedToken = new TextBuffer();
        private TextBuffer inputMessage = new TextBuffer();
        private TextBuffer outputMessage = new TextBuffer();
        private TextBuffer audience = new TextBuffer();
        private TextBuffer expiration = new TextBuffer();
        private TextBuffer issuedAt = new TextBuffer();
        private TextBuffer issuer = new TextBuffer();
        private TextBuffer tokenId = new TextBuffer();
        private TextBuffer notBefore = new TextBuffer();
        private TextBuffer subject = new TextBuffer();
        /// <summary>
        /// Holds JwtClaim objects; ParseClaims clears it and adds every top-level member,
        /// registered names included, while AddClaim appends without checking for duplicates.
        /// </summary>
        private AssertionList claims = new AssertionList();
        private AssertionList headerParameters = new AssertionList();
        /// <summary>
        /// The expected values are compared by ValidateExpectedClaim after parsing; one whose q()
        /// is not positive is not checked.
        /// </summary>
        private TextBuffer expectedAudience = new TextBuffer();
        private TextBuffer expectedExpiration = new TextBuffer();
        private TextBuffer expectedIssuer = new TextBuffer();
        private TextBuffer expectedSubject = new TextBuffer();
        private TextBuffer expectedNotBefore = new TextBuffer();
        private TextBuffer expectedIssuedAt = new TextBuffer();
        private TextBuffer expectedTokenId = new TextBuffer();
        private TextBuffer audienceDelimiter = new TextBuffer();

        /// <summary>
        /// The engines must exist before ClearState, which calls jweEngine.i() and jwsEngine.s();
        /// calling it earlier would hit null fields. The ';' delimiter is set afterwards because
        /// ClearState does not set it.
        /// </summary>
        public JwtProcessor(object owner, object context) : base(context) {
            if (owner is IJwtListener) {
                this.listener = ((IJwtListener)owner);
            }
            this.jweEngine = new JweEngine(owner, context);
            this.jwsEngine = new JwsEngine(owner, context);
            this.ClearState();
            this.audienceDelimiter.k(";");
            this.validateClaimTime = false;
        }

        public string GetAudience() {
            string value = this.audience.L();
            return value;
        }

        public void SetAudience(string value) {
            this.audience.k(value);
        }

        public string GetExpiration() {
            string value = this.expiration.L();
            return value;
        }

        public void SetExpiration(string value) {
            this.expiration.k(value);
        }

        public string GetIssuedAt() {
            string value = this.issuedAt.L();
            return value;
        }

        public void SetIssuedAt(string value) {
            this.issuedAt.k(value);
        }

        public string GetIssuer() {
            string value = this.issuer.L();
            return value;
        }

        public void SetIssuer(string value) {
            this.issuer.k(value);
        }

        public string GetTokenId() {
            string value = this.tokenId.L();
            return value;
        }

        public void SetTokenId(string value) {
            this.tokenId.k(value);
        }

        public string GetNotBefore() {
            string value = this.notBefore.L();
            return value;
        }

        public void SetNotBefore(string value) {
            this.notBefore.k(value);
        }

        public string GetSubject() {
            string value = this.subject.L();
            return value;
        }

        public void SetSubject(string value) {
            this.subject.k(value);
        }

        public int GetPbes2Count() {
            int value = this.jweEngine.N();
            return value;
        }

        public void SetPbes2Count(int value) {
            this.jweEngine.Y(value);
        }

        public int GetPbes2SaltLength() {
            int value = this.jweEngine.q();
            return value;
        }

        public void SetPbes2SaltLength(int value) {
            this.jweEngine.P(value);
        }

        public int GetSignatureSetting() {
            int value = this.jwsEngine.E();
            return value;
        }

        public void SetSignatureSetting(int value) {
            this.jwsEngine.C(value);
        }

        public string GetEncryptionParameter() {
            string value = this.jweEngine.t();
            return value;
        }

        public void SetEncryptionParameter(string value) {
            this.jweEngine.D(value);
        }

        public byte[] GetEncryptionKey() {
            byte[] value = this.jweEngine.B();
            return value;
        }

        /// <summary>
        /// The same bytes go to both engines, whereas the EncryptionKey setting in ResolveSetting
        /// changes only jweEngine and SignatureKey only jwsEngine.
        /// </summary>
        public void SetEncryptionKey(byte[] value) {
            this.jweEngine.k(value);
            this.jwsEngine.i(value);
        }

        /// <summary>
        /// Reads from the engine that last produced a result: jweEngine after Decrypt, or after
        /// Parse of a five-part token; jwsEngine otherwise, including before any token is
        /// processed.
        /// </summary>
        public string GetPayload() {
            string value = (this.isEncrypted ? this.jweEngine.x() : this.jwsEngine.F());
            return value;
        }

        /// <summary>
        /// Passed to both engines, so whichever operation runs next receives it.
        /// </summary>
        public void SetPayload(string value) {
            this.jweEngine.F(value);
            this.jwsEngine.u(value);
        }

        public string GetEncodedToken() {
            string value = this.encodedToken.L();
            return value;
        }

        public void SetEncodedToken(string value) {
            this.encodedToken.k(value);
        }

        public void SetEncryptionCertificate(CertificateFingerprint value) {
            this.encryptionCertificate = value;
        }

        public CertificateFingerprint GetEncryptionCertificate() {
            CertificateFingerprint value = this.encryptionCertificate;
            return value;
        }

        public void SetSigningCertificate(CertificateFingerprint value) {
            this.signingCertificate = value;
        }

        public CertificateFingerprint GetSigningCertificate() {
            CertificateFingerprint value = this.signingCertificate;
            return value;
        }

        public void SetDecryptionCertificate(CertificateFingerprint value) {
            this.decryptionCertificate = value;
        }

        public CertificateFingerprint GetDecryptionCertificate() {
            CertificateFingerprint value = this.decryptionCertificate;
            return value;
        }

        public AssertionList GetHeaderParameters() {
            AssertionList value = this.headerParameters;
            return value;
        }

        public AssertionList GetClaims() {
            AssertionList value = this.claims;
            return value;
        }

        /// <summary>
        /// For each known name, setting.q() chooses between returning the current value and storing
        /// a new one taken from the setting, after which "" is returned; unknown names go to
        /// base.ResolveSetting.
        /// </summary>
        protected internal override string ResolveSetting(ConfigReader2 setting) {
            string result;
            // These names apply to both engines: a read comes from the engine chosen by
            // isEncrypted, and a write goes to both.
            if (setting.k("CloseInputStreamAfterProcess") || setting.k("CloseOutputStreamAfterProcess") || setting.k("KeyEncoding") || setting.k("StrictValidation") || setting.k("SerializationMethod") || setting.k("RawHeader")) {
                if (setting.q()) {
                    result = (this.isEncrypted ? this.jweEngine.ResolveSetting(setting) : this.jwsEngine.ResolveSetting(setting));
                    return result;
                }
                this.jweEngine.ResolveSetting(setting);
                this.jwsEngine.ResolveSetting(setting);
            } else if (setting.k("PBES2Count") || setting.k("PBES2SaltLength") || setting.k("CompressionAlgorithm") || setting.k("PartyUInfo") || setting.k("PartyVInfo")) {
                result = this.jweEngine.ResolveSetting(setting);
                return result;
            } else if (setting.k("IssuerCerts") || setting.k("IncludeCertificateFormat") || setting.k("AllowedSigningAlgorithms")) {
                result = this.jwsEngine.ResolveSetting(setting);
                return result;
            } else if (setting.k("AudienceDelimiter")) {
                if (setting.q()) {
                    result = this.audienceDelimiter.L();
                    return result;
                }
                this.audienceDelimiter.k(setting.P());
            } else if (setting.k("AudienceAsString")) {
                if (setting.q()) {
                    // Bool values are returned as "" + bool, which gives "True" or "False".
                    result = "" + this.audienceAsString;
                    return result;
                }
                this.audienceAsString = setting.W();
            } else if (setting.k("InputMessage")) {
                if (setting.q()) {
                    result = this.inputMessage.L();
                    return result;
                }
                this.inputMessage.k(setting.P());
            } else if (setting.k("OutputMessage")) {
                if (!setting.q()) {
                    result = base.ResolveSetting(setting);
                    return result;
                }
                result = this.GetOutputMessage();
                return result;
            } else if (setting.k("ValidateClaimTime")) {
                if (setting.q()) {
                    result = "" + this.validateClaimTime;
                    return result;
                }
                this.validateClaimTime = setting.W();
            } else if (setting.k("IsSigned")) {
                if (!setting.q()) {
                    result = base.ResolveSetting(setting);
                    return result;
                }
                // isEncrypted starts out false, so IsSigned reads "True" before any token has been
                // processed.
                result = "" + (!this.isEncrypted);
                return result;
            } else if (setting.k("IsEncrypted")) {
                if (!setting.q()) {
                    result = base.ResolveSetting(setting);
                    return result;
                }
                result = "" + this.isEncrypted;
                return result;
            } else if (setting.k("ExpectedAudience")) {
                if (setting.q()) {
                    result = this.expectedAudience.L();
                    return result;
                }
                this.expectedAudience.k(setting.k());
            } else if (setting.k("ExpectedExp")) {
                if (setting.q()) {
                    result = this.expectedExpiration.L();
                    return result;
                }
                this.expectedExpiration.k(setting.k());
            } else if (setting.k("ExpectedIssuer")) {
                if (setting.q()) {
                    result = this.expectedIssuer.L();
                    return result;
                }
                this.expectedIssuer.k(setting.k());
            } else if (setting.k("ExpectedSubject")) {
                if (setting.q()) {
                    result = this.expectedSubject.L();
                    return result;
                }
                this.expectedSubject.k(setting.k());
            } else if (setting.k("ExpectedNotBefore")) {
                if (setting.q()) {
                    result = this.expectedNotBefore.L();
                    return result;
                }
                this.expectedNotBefore.k(setting.k());
            } else if (setting.k("ExpectedIssuedAt")) {
                if (setting.q()) {
                    result = this.expectedIssuedAt.L();
                    return result;
                }
                this.expectedIssuedAt.k(setting.k());
            } else if (setting.k("ExpectedJWTId")) {
                if (setting.q()) {
                    result = this.expectedTokenId.L();
                    return result;
                }
                this.expectedTokenId.k(setting.k());
            } else if (setting.k("EscapeForwardSlashes")) {
                if (setting.q()) {
                    result = "" + this.escapeForwardSlashes;
                    return result;
                }
                this.escapeForwardSlashes = setting.W();
            } else if (setting.k("SignAndEncrypt")) {
                if (!setting.q()) {
                    result = base.ResolveSetting(setting);
                    return result;
                }
                this.SignAndEncrypt();
            } else if (setting.k("DecryptAndVerify")) {
                if (!setting.q()) {
                    result = base.ResolveSetting(setting);
                    return result;
                }
                this.DecryptAndVerify();
            } else if (setting.k("EncryptionKey")) {
                if (setting.q()) {
                    // Key bytes pass through StringHelper.qM on reads, and the setting's text
                    // passes through StringHelper.qf on writes.
                    result = StringHelper.qM(this.jweEngine.B());
                    return result;
                }
                this.jweEngine.k(StringHelper.qf(setting.k()));
            } else if (setting.k("SignatureKey")) {
                if (setting.q()) {
                    result = StringHelper.qM(this.jwsEngine.D());
                    return result;
                }
                this.jwsEngine.i(StringHelper.qf(setting.k()));
            } else {
                result = base.ResolveSetting(setting);
                return result;
            }

            result = "";
            return result;
        }

        public void Reset() {
            this.ClearState();
        }

        public void Decrypt() {
            this.DecryptCore();
        }

        public void Encrypt() {
            this.EncryptCore();
        }

        public void Sign() {
            this.SignCore();
        }

        public void Verify() {
            this.VerifyCore();
        }

        /// <summary>
        /// Sign leaves its token in encodedToken, which is passed to inputMessage.IE before Encrypt
        /// because WritePayload uses inputMessage in place of the claims JSON whenever its q() is
        /// positive. The cty header is added only after Sign, so it reaches the encryption headers
        /// but not the signed ones, and since AddHeader appends, each call adds one more cty entry.
        /// </summary>
        public void SignAndEncrypt() {
            this.Sign();
            this.inputMessage.IE(this.encodedToken);
            this.AddHeader("cty", "JWT", 2);
            this.Encrypt();
        }

        /// <summary>
        /// When the decrypted content is a nested token, DecryptCore stores it in encodedToken,
        /// which Verify then reads through GetInputToken as long as inputMessage.q() is not
        /// positive. Content that does not split into three parts throws As4Exception 201 before
        /// Verify runs.
        /// </summary>
        public void DecryptAndVerify() {
            this.Decrypt();
            bool signed = this.IsSignedToken(this.outputMessage.L());

            if (!signed) {
                throw new As4Exception(201, "Cannot find the signature after the decryption.");
            }

            this.Verify();
        }

        public void AddClaim(string name, string value, int valueType) {
            this.AddClaimInternal(name, value, valueType);
        }

        /// <summary>
        /// Appends to headerParameters, which the next Sign or Encrypt passes to its engine;
        /// Decrypt, Verify and Parse replace the list with the headers of the token they read.
        /// </summary>
        public void AddHeader(string name, string value, int valueType) {
            JoseHeader.AppendParameter(this.headerParameters, name, value, valueType);
        }

        public void Parse() {
            this.ParseCore();
        }

        /// <summary>
        /// Runs v() on each claim, message and expected buffer, clears claims and headerParameters,
        /// calls jweEngine.i() and jwsEngine.s(), and sets the three flags back to their starting
        /// values.
        /// </summary>
        private void ClearState() {
            this.audience.v();
            this.expiration.v();
            this.issuedAt.v();
            this.issuer.v();
            this.tokenId.v();
            this.notBefore.v();
            this.subject.v();
            this.inputMessage.v();
            this.outputMessage.v();
            this.encodedToken.v();
            this.claims.Clear();
            this.headerParameters.Clear();
            this.expectedAudience.v();
            this.expectedExpiration.v();
            this.expectedIssuer.v();
            this.expectedIssuedAt.v();
            this.expectedNotBefore.v();
            this.expectedSubject.v();
            this.expectedTokenId.v();
            this.jweEngine.i();
            this.jwsEngine.s();
            this.audienceAsString = false;
            this.isEncrypted = false;
            this.escapeForwardSlashes = true;
        }

        /// <summary>
        /// inputMessage takes priority over the claim fields: when its q() is positive its bytes
        /// are the payload and no claims JSON is built.
        /// </summary>
        private void WritePayload(TextBuffer output) {
            if (this.inputMessage.q() > 0) {
                output.E(this.inputMessage.M());
            } else {
                this.BuildClaimsJson(output);
            }
        }

        /// <summary>
        /// inputMessage takes priority over encodedToken, so a value left in inputMessage is read
        /// again even after encodedToken has changed.
        /// </summary>
        private string GetInputToken() {
            string token;
            if (this.inputMessage.q() > 0) {
                token = this.inputMessage.L();
            } else {
                token = this.encodedToken.L();
            }

            return token;
        }

        /// <summary>
        /// SignCore and EncryptCore call outputMessage.v() after storing their token, and the
        /// OutputMessage setting then returns encodedToken through this fallback.
        /// </summary>
        private string GetOutputMessage() {
            string message;
            if (this.outputMessage.q() > 0) {
                message = this.outputMessage.L();
            } else {
                message = this.encodedToken.L();
            }

            return message;
        }

        /// <summary>
        /// Header parameters are handed to jweEngine again on every call; the certificate given
        /// here is decryptionCertificate, while DecryptCore gives encryptionCertificate.
        /// </summary>
        private void EncryptCore() {
            int index;
            for (index = 0; index < this.headerParameters.Count; index++) {
                HeaderParameter parameter = (HeaderParameter)this.headerParameters[index];
                this.jweEngine.M(parameter.v(), parameter.x(), parameter.u());
            }

            this.jweEngine.h(this.decryptionCertificate);
            TextBuffer payload = new TextBuffer();
            this.WritePayload(payload);
            this.jweEngine.r(payload.M());
            this.jweEngine.A();
            this.encodedToken.E(this.jweEngine.j());
            this.outputMessage.v();
        }

        private void DecryptCore() {
            string token = this.GetInputToken();
            // When A(token) is not positive, As4Exception 301 is thrown before any engine call;
            // VerifyCore and ParseCore make the same check.
            if (this.A(token) <= 0) {
                throw new As4Exception(301, "EncodedJWT must be set before attempting this operation.");
            }

            this.jweEngine.h(this.encryptionCertificate);
            this.jweEngine.r(StringHelper.qL(token));
            this.jweEngine.Y();
            this.outputMessage.E(this.jweEngine.j());
            // If the decrypted content is itself a five-part or three-part token, it is kept as
            // the new encodedToken for a following Verify or Decrypt, and no claims are read from
            // it. Otherwise the content is parsed as the claims JSON; content that starts with "{"
            // is claims JSON even when dots in its values split it into three or five parts.
            bool isToken = this.IsEncryptedToken(this.outputMessage.L()) || this.IsSignedToken(this.outputMessage.L());
            if (isToken && !this.outputMessage.L().TrimStart().StartsWith("{", StringComparison.Ordinal)) {
                this.encodedToken.k(this.outputMessage.L());
            } else {
                this.ParseClaims(this.outputMessage.L());
            }

            // The headers are copied after the content is handled, so headerParameters holds the
            // encrypted token's header even when the content was a nested token.
            this.CopyHeaderParameters(this.jweEngine.W());
            this.isEncrypted = true;
        }

        /// <summary>
        /// The certificate given to jwsEngine for signing is encryptionCertificate; VerifyCore
        /// gives signingCertificate instead.
        /// </summary>
        private void SignCore() {
            for (int index = 0; index < this.headerParameters.Count; index++) {
                HeaderParameter parameter = (HeaderParameter)this.headerParameters[index];
                this.jwsEngine.q(parameter.v(), parameter.x(), parameter.u());
            }

            TextBuffer payload = new TextBuffer();
            this.jwsEngine.Y(this.encryptionCertificate);
            this.WritePayload(payload);
            this.jwsEngine.r(payload.M());
            this.jwsEngine.z();
            this.encodedToken.E(this.jwsEngine.r());
            this.outputMessage.v();
        }

        private void VerifyCore() {
            string token = this.GetInputToken();
            if (this.A(token) <= 0) {
                throw new As4Exception(301, "EncodedJWT must be set before attempting this operation.");
            }

            this.jwsEngine.Y(this.signingCertificate);
            this.jwsEngine.r(StringHelper.qL(token));
            this.jwsEngine.nr();
            this.outputMessage.E(this.jwsEngine.r());
            this.ParseClaims(this.outputMessage.L());
            this.CopyHeaderParameters(this.jwsEngine.i());
            // From here on GetPayload and the shared settings read from jwsEngine.
            this.isEncrypted = false;
        }

        /// <summary>
        /// Exactly five dot-separated parts select jweEngine; every other count, malformed input
        /// included, goes to jwsEngine. No certificate is given to either engine here, unlike
        /// DecryptCore and VerifyCore, and the claims are parsed from outputMessage in both cases.
        /// </summary>
        private void ParseCore() {
            string token = this.GetInputToken();
            if (this.A(token) <= 0) {
                throw new As4Exception(301, "EncodedJWT must be set before attempting this operation.");
            }

            this.isEncrypted = this.IsEncryptedToken(token);
            if (this.isEncrypted) {
                this.jweEngine.r(StringHelper.qL(token));
                this.jweEngine.v();
                this.CopyHeaderParameters(this.jweEngine.W());
                this.outputMessage.E(this.jweEngine.j());
            } else {
                this.jwsEngine.r(StringHelper.qL(token));
                this.jwsEngine.nF();
                this.CopyHeaderParameters(this.jwsEngine.i());
                this.outputMessage.E(this.jwsEngine.r());
            }

            this.ParseClaims(this.outputMessage.L());
        }

        private void AddClaimInternal(string name, string value, int valueType) {
            JwtClaim claim = new JwtClaim();
            claim.SetName(name);
            claim.SetValue(value);
            claim.SetValueType(valueType);
            this.claims.Add(claim);
        }

        /// <summary>
        /// Builds new HeaderParameter objects from the source entries rather than sharing them, and
        /// drops every header present before, including those from AddHeader.
        /// </summary>
        private void CopyHeaderParameters(AssertionList source) {
            this.headerParameters.Clear();
            for (int index = 0; index < source.Count; index++) {
                HeaderParameter parameter = (HeaderParameter)source[index];
                JoseHeader.AppendParameter(this.headerParameters, parameter.v(), parameter.x(), parameter.u());
            }

        }

        /// <summary>
        /// Registered claims are written in a fixed order (aud, exp, iat, nbf, iss, jti, sub), exp,
        /// iat and nbf with value type 3 and the rest with 2, followed by the custom claims in
        /// insertion order. A custom claim with a registered name is written a second time, since
        /// nothing here removes duplicates.
        /// </summary>
        private void BuildClaimsJson(TextBuffer output) {
            XmlPayloadWriter writer = new XmlPayloadWriter(this, this);
            // EscapeForwardSlashes reaches the writer before mB(), so it applies to everything
            // written after.
            writer.i(this.escapeForwardSlashes);
            writer.mB();
            if (this.audience.q() > 0) {
                LineReader tokenizer = new LineReader();
                // The tokenizer gets the audience with audienceDelimiter, the same delimiter
                // ParseClaims uses to join an aud array. The mz()/AW() branch is taken unless
                // AudienceAsString is on and VlK() returns exactly 1.
                tokenizer.N(this.audience.L(), this.audienceDelimiter.L());
                tokenizer.k(true);
                writer.F("aud");
                int count = tokenizer.VlK();
                if (this.audienceAsString && count == 1) {
                    writer.k(tokenizer.VyH(), 2);
                } else {
                    writer.mz();
                    while (tokenizer.VlT()) {
                        writer.k(tokenizer.VyH(), 2);
                    }

                    writer.AW();
                }
            }

            if (this.expiration.q() > 0) {
                writer.L("exp", this.expiration.L(), 3);
            }

            if (this.issuedAt.q() > 0) {
                writer.L("iat", this.issuedAt.L(), 3);
            }

            if (this.notBefore.q() > 0) {
                writer.L("nbf", this.notBefore.L(), 3);
            }

            if (this.issuer.q() > 0) {
                writer.L("iss", this.issuer.L(), 2);
            }

            if (this.tokenId.q() > 0) {
                writer.L("jti", this.tokenId.L(), 2);
            }

            if (this.subject.q() > 0) {
                writer.L("sub", this.subject.L(), 2);
            }

            for (int index = 0; index < this.claims.Count; index++) {
                JwtClaim claim = (JwtClaim)this.claims[index];
                writer.L(claim.GetName(), claim.GetValue(), claim.GetValueType());
            }

            writer.mq();
            output.k(writer.G());
        }

        /// <summary>
        /// Every top-level member is reached by walking /json/[1], ../[2], ../[3] and so on until
        /// xp returns false; each becomes a JwtClaim, and registered names are also copied into
        /// their fields. Fields are assigned only when their claim is present, so a claim missing
        /// from this token leaves its field with its earlier value.
        /// </summary>
        private void ParseClaims(string json) {
            int position = 1;
            TextBuffer itemPath = new TextBuffer();
            TextBuffer path = new TextBuffer();
            this.claims.Clear();
            XmlPayloadWriter reader = new XmlPayloadWriter(null, new object());
            reader.x(json);
            reader.v(true);
            reader.k(1);
            reader.M(true);

            TextBuffer message;
            // A failure from mY() is rethrown as As4Exception 302, with ex.t() added after the
            // "Failed to parse claims: " prefix.
            try {
                reader.mY();
            } catch (As4Exception ex) {
                message = new TextBuffer();
                message.k("Failed to parse claims: ");
                message.B(ex.t());
                throw new As4Exception(302, message.L());
            }

            path.k("/json/[1]");
            bool found = reader.xp(path.L());

            TextBuffer claimName = new TextBuffer();
            while (found) {
                string text = reader.mP();
                int num = reader.q();
                claimName.k(reader.s());
                this.AddClaimInternal(claimName.L(), text, num);

                if (claimName.z("iss")) {
                    this.LogEntry("iss", text, num);
                    this.issuer.k(text);
                } else if (claimName.z("sub")) {
                    this.LogEntry("sub", text, num);
                    this.subject.k(text);
                } else if (claimName.z("aud")) {
                    // The aud handling moves the reader into the array, so the value of
                    // reader.mA() is kept in path and given back to reader.o in the finally block;
                    // the outer loop's relative ../[n] step depends on being back at the aud
                    // member, and it then overwrites path.
                    path.k(reader.mA());
                    this.audience.v();

                    try {
                        // Value type 2 is kept as one audience; any other type is walked as an
                        // array through [1], ../[2] and so on, with entries joined by
                        // audienceDelimiter, so entries a and b with ';' give audience a;b.
                        if (num == 2) {
                            {
                                this.audience.k(text);
                            }
                        }
                        else {

                            found = reader.xp("[1]");
                            int index = 1;
                            while (found) {
                                if (this.audience.q() > 0) {
                                    this.audience.B(this.audienceDelimiter.L());
                                }

                                this.audience.B(reader.mP());
                                itemPath.k("../[");
                                itemPath.N(index = index + 1);
                                itemPath.D(']');
                                found = reader.xp(itemPath.L());
                            }
                        }

                        LogEntry("aud", this.audience.L(), 2);
                    } finally {
                        reader.o(path.L());
                    }
                } else if (claimName.z("exp")) {
                    this.LogEntry("exp", text, num);
                    this.expiration.k(text);
                } else if (claimName.z("nbf")) {
                    this.LogEntry("nbf", text, num);
                    this.notBefore.k(text);
                } else if (claimName.z("iat")) {
                    this.LogEntry("iat", text, num);
                    this.issuedAt.k(text);
                } else if (claimName.z("jti")) {
                    this.LogEntry("jti", text, num);
                    this.tokenId.k(text);
                } else {
                    this.LogEntry(claimName.L(), text, num);
                }

                position++;
                path.k("../[");
                path.N(position);
                path.D(']');
                found = reader.xp(path.L());
            }

            // The validity check runs only with ValidateClaimTime on and throws 303; otherwise the
            // expected-value checks run in the order below and the first mismatch throws 304.
            // Claims and fields are already updated when either is thrown, and Audience is
            // compared as the joined text, so audiences a and b must be expected as a;b.
            if (this.validateClaimTime && this.CheckValidityPeriod() != 0) {
                throw new As4Exception(303, "The JWT Claim is not within its validity period.");
            } else {
                this.ValidateExpectedClaim("Issuer", this.expectedIssuer, this.issuer);
                this.ValidateExpectedClaim("Subject", this.expectedSubject, this.subject);
                this.ValidateExpectedClaim("Audience", this.expectedAudience, this.audience);
                this.ValidateExpectedClaim("Expiration Time", this.expectedExpiration, this.expiration);
                this.ValidateExpectedClaim("Not Before", this.expectedNotBefore, this.notBefore);
                this.ValidateExpectedClaim("Issued At", this.expectedIssuedAt, this.issuedAt);
                this.ValidateExpectedClaim("JWT ID", this.expectedTokenId, this.tokenId);
            }
        }

        private bool IsEncryptedToken(string token) {
            StringList parts = new StringList();
            JwtUtility.SplitTokenParts(token, parts);
            bool result;
            if (parts.k() == 5) {
                result = true;
            } else {
                result = false;
            }

            return result;
        }

        private bool IsSignedToken(string token) {
            StringList parts = new StringList();
            JwtUtility.SplitTokenParts(token, parts);
            bool result;
            if (parts.k() == 3) {
                result = true;
            } else {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Returns -1 before nbf, 1 after exp and 0 otherwise, in whole seconds with no leeway; a
        /// zero or absent value turns its check off, and with both off the clock is not read. For
        /// nbf 100 and exp 200: now 50 gives -1, now 150 or 200 gives 0, now 201 gives 1.
        /// long.Parse throws FormatException on text that is not an integer.
        /// </summary>
        private int CheckValidityPeriod() {
            long val = 0L;
            long val2 = 0L;
            if (this.expiration.q() > 0) {
                val = long.Parse(this.expiration.L());
            }

            if (this.notBefore.q() > 0) {
                val2 = long.Parse(this.notBefore.L());
            }

            int result;
            if (val <= 0L && val2 <= 0L) {
                result = 0;
            } else {
                long val3 = this.GetUnixTime();
                if (val3 < val2) {
                    result = -1;
                } else if (val > 0L && val3 > val) {
                    result = 1;
                } else {
                    result = 0;
                }
            }

            return result;
        }

        /// <summary>
        /// Only checks when expected.q() is positive, and returns 0 whenever it does not throw. For
        /// Subject with alice expected and bob found, the message reads: Invalid claim (Subject):
        /// The expected value is 'alice', but is 'bob'.
        /// </summary>
        private int ValidateExpectedClaim(string text, TextBuffer expected, TextBuffer actual) {
            if (expected.q() > 0 && !expected.z(actual.L())) {
                TextBuffer message = new TextBuffer();
                message.C("Invalid claim (%s): The expected value is '%s', but is '%s'", text, expected.L(), actual.L());
                throw new As4Exception(304, message.L());
            }

            return 0;
        }

        private long GetUnixTime() {
            DateTime utcNow = DateTime.UtcNow;
            // Whole seconds since the Unix epoch in UTC; the cast to long drops the fractional
            // part.
            long totalSeconds = (long)(utcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            return totalSeconds;
        }

        /// <summary>
        /// OnError and the Log methods forward to the listener only when the owner passed to the
        /// constructor implements IJwtListener, and do nothing otherwise.
        /// </summary>
        public override void OnError(int messageType, string eventMessage) {
            if (this.listener != null) {
                this.listener.fT(messageType, eventMessage);
            }

        }

        public void LogMessage(string name, string value) {
            if (this.listener != null) {
                this.listener.fK(name, value);
            }

        }

        public void LogDetail(string name, string value) {
            if (this.listener != null) {
                this.listener.fV(name, value);
            }

        }

        public void LogEntry(string name, string value, int valueType) {
            if (this.listener != null) {
                this.listener.yw(name, value, valueType);
            }

        }

        public void LogTagged(string name, string value, int valueType) {
            if (this.listener != null) {
                this.listener.yI(name, value, valueType);
            }

        }
    }
}
