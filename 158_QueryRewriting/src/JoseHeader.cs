/*
 * Keeps the parameters of a JOSE header (typ, cty, kid, the x5 certificate fields, iv, tag and
 * custom entries) in TextBuffer fields filled through the Set methods, and ToString turns them
 * into one header text built with XmlPayloadWriter, or returns a stored raw header instead.
 * Subclasses supply their own leading entries through WriteParameters, which ToString calls before
 * the shared ones. WriteX5cChain, WriteCertificateArray and VerifyCertificateChain handle the x5c
 * certificate chain: reading it into PEM strings, writing PEM strings back as a quoted array, and
 * checking a chain through CrlChecker. The constructor and Reset both go through ClearFields.
 */
namespace QueryRewriting {
    internal abstract class JoseHeader : AsnCodecBase {
        private TextBuffer contentType = new TextBuffer();
        private TextBuffer critical = new TextBuffer();
        private TextBuffer jwk = new TextBuffer();
        private TextBuffer jwkSetUrl = new TextBuffer();
        private TextBuffer keyId = new TextBuffer();
        private TextBuffer typeHeader = new TextBuffer();
        private TextBuffer certificateChain = new TextBuffer();
        private TextBuffer x5t = new TextBuffer();
        private TextBuffer x5tS256 = new TextBuffer();
        private TextBuffer x5u = new TextBuffer();
        private TextBuffer initializationVector = new TextBuffer();
        private TextBuffer authTag = new TextBuffer();
        /// <summary>
        /// Holds the header in base64url form: ToString decodes it with
        /// EncodingHelper.DecodeBase64Url and WriteHeaderTo passes it on unchanged. Whenever its
        /// q() is positive it takes the place of every other field.
        /// </summary>
        private TextBuffer rawHeader = new TextBuffer();
        /// <summary>
        /// Custom entries from AddParameter or SetParameters; ToString appends them after all
        /// standard fields, with no check against names already present.
        /// </summary>
        private AssertionList parameters = new AssertionList();
        private StringList requiredEntries = new StringList();
        private StringList availableEntries = new StringList();
        /// <summary>
        /// PEM strings filled by WriteX5cChain or AddCertificateString; GetCertificateStrings
        /// returns this same list object, so changes the caller makes to it show up here.
        /// </summary>
        private StringList certificateStrings = new StringList();
        /// <summary>
        /// Filled only by AddChainCertificate, and ClearFields does not touch it, so its entries
        /// survive Reset.
        /// </summary>
        private AssertionList chainCertificates = new AssertionList();
        /// <summary>
        /// Set by SetVerificationCertificate and set back to null by ClearFields; being protected
        /// internal, subclasses read it directly.
        /// </summary>
        protected internal CertificateFingerprint verificationCertificate = null;

        public JoseHeader() {
            this.ClearFields();
        }

        public void SetContentType(string value) {
            this.contentType.k(value);
        }

        public void SetCritical(string value) {
            this.critical.k(value);
        }

        public void SetJwk(string value) {
            this.jwk.k(value);
        }

        public void SetJwkSetUrl(string value) {
            this.jwkSetUrl.k(value);
        }

        public void SetKeyId(string value) {
            this.keyId.k(value);
        }

        public string GetKeyId() {
            string result = this.keyId.L();
            return result;
        }

        public void SetTypeHeader(string value) {
            this.typeHeader.k(value);
        }

        /// <summary>
        /// ToString writes certificateChain as the x5c entry with value type 1, the same type it
        /// uses for crit, while most other entries use 2.
        /// </summary>
        public void AddCertificateToChain(string value) {
            this.certificateChain.k(value);
        }

        public void SetX5t(string value) {
            this.x5t.k(value);
        }

        /// <summary>
        /// Unlike SetX5t, the value goes through EncodeThumbprint, which runs it through
        /// EncodingHelper.AppendHex and then EncodingHelper.Decompress before storing it in x5t.
        /// </summary>
        public void SetX5tEncoded(string value) {
            this.EncodeThumbprint(value, this.x5t);
        }

        public void SetX5tS256(string value) {
            this.x5tS256.k(value);
        }

        public void SetX5tS256Encoded(string value) {
            this.EncodeThumbprint(value, this.x5tS256);
        }

        public void SetX5u(string value) {
            this.x5u.k(value);
        }

        /// <summary>
        /// The iv and tag are kept as bytes; ToString converts them to text with
        /// EncodingHelper.Decompress only when the header is written.
        /// </summary>
        public void SetInitializationVector(byte[] value) {
            this.initializationVector.E(value);
        }

        public byte[] GetInitializationVector() {
            byte[] result = this.initializationVector.M();
            return result;
        }

        public void SetAuthTag(byte[] value) {
            this.authTag.E(value);
        }

        public byte[] GetAuthTag() {
            byte[] result = this.authTag.M();
            return result;
        }

        public void SetRawHeader(string value) {
            this.rawHeader.k(value);
        }

        public StringList GetCertificateStrings() {
            StringList result = this.certificateStrings;
            return result;
        }

        public void AddCertificateString(string value) {
            this.certificateStrings.j(value);
        }

        public void ClearCertificateStrings() {
            this.certificateStrings.B();
        }

        public AssertionList GetChainCertificates() {
            AssertionList result = this.chainCertificates;
            return result;
        }

        public void AddChainCertificate(string value) {
            // Each value is wrapped in a new CertificateFingerprint built from 9, the value, an
            // empty string and "*"; every call adds one more entry, duplicates included.
            CertificateFingerprint certificate = new CertificateFingerprint(9, value, "", "*");
            this.chainCertificates.Add(certificate);
        }

        public void SetVerificationCertificate(CertificateFingerprint certificate) {
            this.verificationCertificate = certificate;
        }

        /// <summary>
        /// Virtual so subclasses can clear their own state as well; an override that skips this
        /// base call leaves every field of this class as it was.
        /// </summary>
        public virtual void Reset() {
            this.ClearFields();
        }

        public void AddParameter(string name, string value, int valueType) {
            AppendParameter(this.parameters, name, value, valueType);
        }

        /// <summary>
        /// Copies each element reference from source into the field's own list, so later Add or
        /// Clear calls on source do not change it, while the elements themselves are shared.
        /// </summary>
        public void SetParameters(AssertionList source) {
            this.parameters.Clear();
            for (int index = 0; index < source.Count; index++) {
                this.parameters.Add(source[index]);
            }

        }

        public bool CertificateChainMatches() {
            if (this.requiredEntries.k() > 0) {
                for (int index = 0; index < this.requiredEntries.k(); index++) {
                    if (this.availableEntries.o(this.requiredEntries.E(index)) < 0) {
                        bool result;
                        result = false;
                        return result;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Key order follows the code below: subclass entries from WriteParameters, then typ, cty,
        /// crit, kid, jku, jwk, x5u, x5t, x5t#S256, x5c, iv, tag, and last the custom parameters in
        /// insertion order. A field is written only when its q() is positive.
        /// </summary>
        public override string ToString() {
            TextBuffer output = new TextBuffer();
            // A stored raw header wins over all fields, so fields set next to SetRawHeader do not
            // reach the output until Reset.
            if (this.rawHeader.q() > 0) {
                EncodingHelper.DecodeBase64Url(this.rawHeader.L(), output);
                return output.L();
            }
            else {
                AssertionList list = new AssertionList();
                this.WriteParameters(list);
                if (this.typeHeader.q() > 0) {
                    AppendParameter(list, "typ", this.typeHeader.L(), 2);
                }

                if (this.contentType.q() > 0) {
                    AppendParameter(list, "cty", this.contentType.L(), 2);
                }

                if (this.critical.q() > 0) {
                    AppendParameter(list, "crit", this.critical.L(), 1);
                }

                if (this.keyId.q() > 0) {
                    AppendParameter(list, "kid", this.keyId.L(), 2);
                }

                if (this.jwkSetUrl.q() > 0) {
                    AppendParameter(list, "jku", this.jwkSetUrl.L(), 2);
                }

                if (this.jwk.q() > 0) {
                    AppendParameter(list, "jwk", this.jwk.L(), 2);
                }

                if (this.x5u.q() > 0) {
                    AppendParameter(list, "x5u", this.x5u.L(), 2);
                }

                if (this.x5t.q() > 0) {
                    AppendParameter(list, "x5t", this.x5t.L(), 2);
                }

                if (this.x5tS256.q() > 0) {
                    AppendParameter(list, "x5t#S256", this.x5tS256.L(), 2);
                }

                if (this.certificateChain.q() > 0) {
                    AppendParameter(list, "x5c", this.certificateChain.L(), 1);
                }

                // Both byte fields are converted over their full q() range and added with value
                // type 2.
                if (this.initializationVector.q() > 0) {
                    TextBuffer encoded = new TextBuffer();
                    EncodingHelper.Decompress(this.initializationVector.M(), 0, this.initializationVector.q(), encoded);
                    AppendParameter(list, "iv", encoded.L(), 2);
                }

                if (this.authTag.q() > 0) {
                    TextBuffer encoded = new TextBuffer();
                    EncodingHelper.Decompress(this.authTag.M(), 0, this.authTag.q(), encoded);
                    AppendParameter(list, "tag", encoded.L(), 2);
                }

                for (int index = 0; index < this.parameters.Count; index++) {
                    HeaderParameter parameter = (HeaderParameter)this.parameters[index];
                    AppendParameter(list, parameter.v(), parameter.x(), parameter.u());
                }

                // The writer gets this header as both constructor arguments; every entry is passed
                // to writer.L between mB() and mq(), and writer.G() becomes the returned text.
                XmlPayloadWriter writer = new XmlPayloadWriter(this, this);
                writer.mB();
                for (int index = 0; index < list.Count; index++) {
                    HeaderParameter parameter = (HeaderParameter)list[index];
                    writer.L(parameter.v(), parameter.x(), parameter.u());
                }

                writer.mq();
                output.k(writer.G());
                return output.L();
            }
        }

        /// <summary>
        /// The raw header is passed to output.r as stored, while a built header goes through
        /// ToString and then EncodingHelper.DecompressString.
        /// </summary>
        public void WriteHeaderTo(TextBuffer output) {
            if (this.rawHeader.q() > 0) {
                output.r(this.rawHeader.L(), this.rawHeader.q());
            } else {
                string text = this.ToString();
                EncodingHelper.DecompressString(text, output);
            }
        }

        /// <summary>
        /// Walks the x5c array through the paths /json/x5c/[1], ../[2], ../[3] and so on until xp
        /// returns false, wrapping each element from mP() in PEM BEGIN and END CERTIFICATE lines
        /// joined by '\n'. The value of reader.mA() is saved first and given back to reader.o at
        /// the end, so the caller's reader position is restored. certificateStrings.B() runs before
        /// the loop, the same call ClearCertificateStrings makes.
        /// </summary>
        public void WriteX5cChain(XmlPayloadWriter reader) {
            TextBuffer originalPath = new TextBuffer();
            TextBuffer itemPath = new TextBuffer();
            TextBuffer pem = new TextBuffer();
            string text = "-----BEGIN CERTIFICATE-----";
            string text2 = "-----END CERTIFICATE-----";
            int num = 1;
            originalPath.k(reader.mA());
            reader.o("/json/x5c");
            this.certificateStrings.B();

            for (bool flag = reader.xp("/json/x5c/[1]"); flag; flag = reader.xp(itemPath.L())) {
                pem.k(text);
                pem.D('\n');
                pem.B(reader.mP());
                pem.D('\n');
                pem.B(text2);
                this.certificateStrings.j(pem.L());
                itemPath.k("../[");
                // num starts at 1 because the first element is reached by the absolute path, so
                // the first relative step asks for [2].
                itemPath.N(num = num + 1);
                itemPath.D(']');
            }

            reader.o(originalPath.L());
        }

        /// <summary>
        /// Always adds a new HeaderParameter, even when the name is already in the list;
        /// JwtProcessor builds its header list with this method too.
        /// </summary>
        public static void AppendParameter(AssertionList list, string name, string value, int valueType) {
            HeaderParameter parameter = new HeaderParameter();
            parameter.i(name);
            parameter.N(value);
            parameter.t(valueType);
            list.Add(parameter);
        }

        /// <summary>
        /// Nothing is written when certificates.k() is 0, not even brackets. Otherwise the
        /// characters passed to output.D are '[', a ',' before each entry after the first, a '"' on
        /// both sides of each entry, and ']'.
        /// </summary>
        public static void WriteCertificateArray(StringList certificates, TextBuffer output) {
            if (certificates.k() != 0) {
                TextBuffer certificate = new TextBuffer();
                output.D('[');
                for (int index = 0; index < certificates.k(); index++) {
                    if (index > 0) {
                        output.D(',');
                    }

                    output.D('"');
                    certificate.k(certificates.E(index));
                    // Each PEM string is given to t() paired with an empty string for its BEGIN
                    // marker, its END marker and "\r\n".
                    certificate.t("-----BEGIN CERTIFICATE-----", "");
                    certificate.t("-----END CERTIFICATE-----", "");
                    certificate.t("\r\n", "");
                    certificate.k();
                    output.B(certificate.L());
                    output.D('"');
                }

                output.D(']');
            }
        }

        /// <summary>
        /// flags is copied to num so the caller's value is kept; when trustedCertificates has
        /// entries, num &amp;= -17 clears the 16 bit, so for example flags 19 becomes 3.
        /// </summary>
        public static void VerifyCertificateChain(CertificateFingerprint certificate, StringList chain, AssertionList trustedCertificates, int flags) {
            int num = flags;
            if (trustedCertificates.Count > 0) {
                num &= -17;
            }

            CertificateFingerprint target = certificate;
            // With more than one chain entry, all entries are joined with "\r\n" after each and
            // verified as one new CertificateFingerprint carrying certificate.NI(); with zero or
            // one entry the given certificate is verified as it is.
            if (chain.k() > 1) {
                string text = "";
                for (int index = 0; index < chain.k(); index++) {
                    text = text + chain.E(index) + "\r\n";
                }

                target = new CertificateFingerprint(9, text, "", certificate.NI(), "UseInternalSecurityAPI=True");
            }

            // Each trusted certificate's fr() value goes through StringHelper.qp and gets "\r\n"
            // after it before the whole text is passed to verifier.C; an empty trusted list gives
            // an empty string.
            string text2 = "";
            for (int index = 0; index < trustedCertificates.Count; index++) {
                text2 = text2 + StringHelper.qp(((CertificateFingerprint)trustedCertificates[index]).fr()) + "\r\n";
            }

            CrlChecker verifier = new CrlChecker();
            verifier.C(text2);
            verifier.F(num);
            verifier.W(false);
            // A non-zero result from verifier.o throws As4Exception 401; the message ends with "."
            // or with ": " and the text from CertEncoder.Sr, as StringHelper.qE decides.
            uint num2 = verifier.o(target, new string[1], new string[1]);
            if (num2 != 0u) {
                string text3 = CertEncoder.Sr(num2);
                throw new As4Exception(401, "Failed to verify the certificate chain" + (StringHelper.qE(text3) ? "." : ": " + text3));
            }
        }

        /// <summary>
        /// Runs v() on every TextBuffer and clears every list except chainCertificates, then sets
        /// verificationCertificate back to null.
        /// </summary>
        private void ClearFields() {
            this.contentType.v();
            this.critical.v();
            this.jwk.v();
            this.jwkSetUrl.v();
            this.keyId.v();
            this.typeHeader.v();
            this.certificateChain.v();
            this.x5t.v();
            this.x5tS256.v();
            this.x5u.v();
            this.initializationVector.v();
            this.authTag.v();
            this.rawHeader.v();
            this.parameters.Clear();
            this.certificateStrings.B();
            this.requiredEntries.B();
            this.availableEntries.B();
            this.verificationCertificate = null;
        }

        /// <summary>
        /// Subclasses add their own entries to the given list; ToString calls this before adding
        /// any shared entry, so those entries come first in its output.
        /// </summary>
        protected internal abstract void WriteParameters(AssertionList parameters);

        /// <summary>
        /// target.v() runs first, then the value goes through EncodingHelper.AppendHex into a
        /// scratch buffer whose bytes EncodingHelper.Decompress writes into target.
        /// </summary>
        private void EncodeThumbprint(string value, TextBuffer target) {
            TextBuffer buffer = new TextBuffer();
            target.v();
            EncodingHelper.AppendHex(value, buffer);
            EncodingHelper.Decompress(buffer.M(), 0, buffer.q(), target);
        }
    }
}
