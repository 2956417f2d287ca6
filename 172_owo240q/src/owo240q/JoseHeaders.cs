/*
 * Builds the protected headers of JSON web encryption and JSON web signature objects from integer
 * algorithm codes and optional fields. Each header class keeps its settings in private fields and
 * turns its codes into JOSE names through a private lookup table. It writes only the parameters
 * that have a value when its QlQ(NhN) override is called with the target list. The JWE header can
 * also render an EC key as JSON web key text through WriteEcKey, and it accepts party info either
 * as given or tagged with [b64]. Both constructors call QlQ(), so a new header starts with every
 * integer code at 0.
 */
namespace owo240q
{
    /// <summary>
    /// JSON web encryption header.
    /// </summary>
    internal sealed class JweHeader : GhQ
    {
        /// <summary>
        /// Index into GetAlgorithmName, where codes 0 through 16 have a name and any other code
        /// gives an empty string. After a reset it is 0, so a fresh header reports RSA1_5 as its
        /// algorithm.
        /// </summary>
        private int algorithm;
        /// <summary>
        /// Index into GetEncryptionName, where codes 0 through 5 have a name. After a reset it is
        /// 0, so GetEncryption returns A128CBC-HS256 until SetEncryption is called.
        /// </summary>
        private int encryption;
        /// <summary>
        /// Written as p2c only when greater than zero; QlQ() sets it back to 0.
        /// </summary>
        private int iterationCount;
        private GOi compression = new GOi();
        /// <summary>
        /// Filled through AssignInput. When the header is written as apu, these bytes are passed
        /// through XmlMethods.EncodeUrl; partyVInfo works the same way for apv.
        /// </summary>
        private GOi partyUInfo = new GOi();
        private GOi partyVInfo = new GOi();
        private Ghu ephemeralKey = new Ghu();
        /// <summary>
        /// Written as p2s through XmlMethods.EncodeUrl, and only when salt.u() is positive.
        /// </summary>
        private OkQ salt = new OkQ();

        public JweHeader()
        {
            QlQ();
        }

        public string GetAlgorithm()
        {
            string name = GetAlgorithmName(algorithm);
            return name;
        }

        public void SetAlgorithm(int value)
        {
            algorithm = value;
        }

        public void SetCompression(string value)
        {
            compression.a(value);
        }

        public string GetCompression()
        {
            string value = compression.q();
            return value;
        }

        /// <summary>
        /// The input goes through AssignInput, so a value tagged with [b64] or [B64] is decoded
        /// rather than stored as typed.
        /// </summary>
        public void SetPartyUInfo(string value)
        {
            AssignInput(value, partyUInfo);
        }

        public string GetPartyUInfo()
        {
            string value = partyUInfo.q();
            return value;
        }

        public void SetPartyVInfo(string value)
        {
            AssignInput(value, partyVInfo);
        }

        public string GetPartyVInfo()
        {
            string value = partyVInfo.q();
            return value;
        }

        /// <summary>
        /// Fills result with the WriteEcKey JSON for ephemeralKey. It throws Gki 101 when the key's
        /// curve code is not one that WriteEcKey maps.
        /// </summary>
        public void GetEphemeralKey(GOi result)
        {
            WriteEcKey(ephemeralKey, result);
        }

        public void SetEncryption(int value)
        {
            encryption = value;
        }

        public string GetEncryption()
        {
            string name = GetEncryptionName(encryption);
            return name;
        }

        /// <summary>
        /// The base class is reset first. Afterwards, algorithm and encryption are back at 0, which
        /// is a valid code for both tables rather than an unset marker.
        /// </summary>
        public override void QlQ()
        {
            base.QlQ();
            compression.R();
            partyUInfo.R();
            partyVInfo.R();
            ephemeralKey.J();
            salt.K();
            iterationCount = 0;
            algorithm = 0;
            encryption = 0;
        }

        /// <summary>
        /// Writes the JWE parameters in a fixed order: alg always, then enc, zip, epk, apu, apv,
        /// p2c and p2s, each only when its source has a value. A single scratch object, value,
        /// serves all the later parameters, so value.R() runs before each one is filled.
        /// </summary>
        protected internal override void QlQ(NhN header)
        {
            GOi value = new GOi();
            // alg is written even when GetAlgorithm yields an empty string for an unknown code.
            GhQ.b(header, "alg", GetAlgorithm(), 2);
            string encryptionName = this.GetEncryption();
            // GetEncryptionName returns an empty string for codes outside 0–5. enc is left out
            // whenever Oku.tz accepts the name.
            if (!Oku.tz(encryptionName))
            {
                GhQ.b(header, "enc", encryptionName, 2);
            }
            if (compression.m() > 0)
            {
                GhQ.b(header, "zip", compression.q(), 2);
            }
            // epk is written only when ephemeralKey.c() is false. Its value is the full JSON text
            // from WriteEcKey, not an encoded byte string like apu or apv.
            if (!ephemeralKey.c())
            {
                value.R();
                GetEphemeralKey(value);
                GhQ.b(header, "epk", value.q(), 0);
            }
            if (partyUInfo.m() > 0)
            {
                value.R();
                // apu is re-encoded from the stored bytes. Input that AssignInput decoded from
                // [b64] form therefore leaves the header in XmlMethods.EncodeUrl form.
                XmlMethods.EncodeUrl(partyUInfo.w(), 0, partyUInfo.m(), value);
                GhQ.b(header, "apu", value.q(), 2);
            }
            if (partyVInfo.m() > 0)
            {
                value.R();
                XmlMethods.EncodeUrl(partyVInfo.w(), 0, partyVInfo.m(), value);
                GhQ.b(header, "apv", value.q(), 2);
            }
            if (iterationCount > 0)
            {
                value.R();
                value.R(iterationCount);
                GhQ.b(header, "p2c", value.q(), 3);
            }
            if (salt.u() > 0)
            {
                value.R();
                XmlMethods.EncodeUrl(salt.P(), 0, salt.u(), value);
                GhQ.b(header, "p2s", value.q(), 2);
            }
        }

        public override object Clone()
        {
            // MemberwiseClone makes a shallow copy. The clone shares the compression, party info,
            // ephemeral key and salt objects with this header, so changing one through either
            // header affects both; only the int fields are independent.
            object copy = MemberwiseClone();
            return copy;
        }

        /// <summary>
        /// Writes an EC key as a JSON web key.
        /// </summary>
        public static void WriteEcKey(Ghu key, GOi result)
        {
            // Curve codes map as follows: 0 to P-256, 1 to P-384, 2 to P-521 and 10 to secp256k1.
            // Any other code, such as 3, throws Gki 101 before any JSON is started.
            int curve = key.m();
            string curveName;
            Nzh json;
            GOi value;
            byte[] x, y, privateKey;
            if (curve == 0)
            {
                curveName = "P-256";
            }
            else if (curve == 1)
            {
                curveName = "P-384";
            }
            else if (curve == 2)
            {
                curveName = "P-521";
            }
            else if (curve == 10)
            {
                curveName = "secp256k1";
            }
            else
            {
                throw new Gki(101, "Invalid EC curve.");
            }
            json = new Nzh(null, new object());
            // The members are written between the YI and YY calls in the order kty, crv, x, y and
            // then d. json.R() is read only after YY has run.
            json.YI();
            json.o("kty", "EC", 2);
            json.o("crv", curveName, 2);
            // value is created fresh for x and then reused, which is why value.R() comes before y
            // and d are encoded.
            value = new GOi();
            x = key.w();
            XmlMethods.EncodeUrl(x, 0, x.Length, value);
            json.o("x", value.q(), 2);
            y = key.R();
            value.R();
            XmlMethods.EncodeUrl(y, 0, y.Length, value);
            json.o("y", value.q(), 2);
            // d comes from key.q() and is added only when key.f() is false. Otherwise, the JSON
            // holds just kty, crv, x and y.
            if (!key.f())
            {
                privateKey = key.q();
                value.R();
                XmlMethods.EncodeUrl(privateKey, 0, privateKey.Length, value);
                json.o("d", value.q(), 2);
            }
            json.YY();
            result.q(json.R());
        }

        /// <summary>
        /// Maps key management codes 0–16 to their JOSE names; for example, 7 gives ECDH-ES and 14
        /// gives PBES2-HS256+A128KW. Any other code gives an empty string rather than an error.
        /// </summary>
        private static string GetAlgorithmName(int value)
        {
            string name;
            switch (value)
            {
                case 0:
                    name = "RSA1_5";
                    break;
                case 1:
                    name = "RSA-OAEP";
                    break;
                case 2:
                    name = "RSA-OAEP-256";
                    break;
                case 3:
                    name = "A128KW";
                    break;
                case 4:
                    name = "A192KW";
                    break;
                case 5:
                    name = "A256KW";
                    break;
                case 6:
                    name = "dir";
                    break;
                case 7:
                    name = "ECDH-ES";
                    break;
                case 8:
                    name = "ECDH-ES+A128KW";
                    break;
                case 9:
                    name = "ECDH-ES+A192KW";
                    break;
                case 10:
                    name = "ECDH-ES+A256KW";
                    break;
                case 11:
                    name = "A128GCMKW";
                    break;
                case 12:
                    name = "A192GCMKW";
                    break;
                case 13:
                    name = "A256GCMKW";
                    break;
                case 14:
                    name = "PBES2-HS256+A128KW";
                    break;
                case 15:
                    name = "PBES2-HS384+A192KW";
                    break;
                case 16:
                    name = "PBES2-HS512+A256KW";
                    break;
                default:
                    name = "";
                    break;
            }
            return name;
        }

        /// <summary>
        /// Codes 0–2 map to the CBC-HMAC names and 3–5 to the GCM names; other codes give an empty
        /// string.
        /// </summary>
        private static string GetEncryptionName(int value)
        {
            string name;
            switch (value)
            {
                case 0:
                    name = "A128CBC-HS256";
                    break;
                case 1:
                    name = "A192CBC-HS384";
                    break;
                case 2:
                    name = "A256CBC-HS512";
                    break;
                case 3:
                    name = "A128GCM";
                    break;
                case 4:
                    name = "A192GCM";
                    break;
                case 5:
                    name = "A256GCM";
                    break;
                default:
                    name = "";
                    break;
            }
            return name;
        }

        /// <summary>
        /// Stores value in target. When target.h matches "[b64]" or "[B64]", the part returned by
        /// target.wG(5) (5 being the tag length) is decoded back into target through
        /// XmlMethods.DecodeUrl. Without a tag, target keeps the input unchanged.
        /// </summary>
        private static void AssignInput(string value, GOi target)
        {
            target.a(value);
            GOi encoded;
            if (target.h("[b64]") || target.h("[B64]"))
            {
                encoded = new GOi();
                // encoded holds its own copy, taken before target.R() runs. DecodeUrl reads from
                // that copy while writing into target.
                encoded.a(target.wG(5));
                target.R();
                XmlMethods.DecodeUrl(encoded.q(), target);
            }
        }
    }

    /// <summary>
    /// JSON web signature header.
    /// </summary>
    internal sealed class JwsHeader : GhQ
    {
        /// <summary>
        /// JWS algorithm code. Codes 0–12 and 99 have names in GetAlgorithmName, and IsRsaAlgorithm
        /// and IsEcAlgorithm test this field directly.
        /// </summary>
        private int algorithm;
        /// <summary>
        /// Bit flags: 1 is read by IncludesChain, 2 by IncludesThumbprint, 4 by
        /// IncludesThumbprintSha256 and 8 by IncludesJwk. For example, 6 asks for both thumbprints,
        /// while any value with bit 8 set makes header writing throw Gki 206.
        /// </summary>
        private int certificateFormat;
        /// <summary>
        /// Passed unchanged to Nhi.Ja when certificate output is written; QlQ() resets it.
        /// </summary>
        private GOi chainSetting = new GOi();

        public JwsHeader()
        {
            QlQ();
        }

        public void SetAlgorithm(int value)
        {
            algorithm = value;
        }

        public string GetAlgorithm()
        {
            string name = GetAlgorithmName(algorithm);
            return name;
        }

        public override void QlQ()
        {
            base.QlQ();
            algorithm = 0;
            certificateFormat = 0;
            chainSetting.R();
        }

        public bool IsRsaAlgorithm()
        {
            // Codes 3–5 and 9–11, which GetAlgorithmName maps to RS256–RS512 and PS256–PS512.
            bool isRsa = algorithm == 3 || algorithm == 4 || algorithm == 5 || algorithm == 9 || algorithm == 10 || algorithm == 11;
            return isRsa;
        }

        public bool IsEcAlgorithm()
        {
            // Codes 6–8 and 12, which map to ES256, ES384, ES512 and ES256K. The HMAC codes 0–2
            // and none (99) belong to neither group.
            bool isEc = algorithm == 6 || algorithm == 7 || algorithm == 8 || algorithm == 12;
            return isEc;
        }

        public void SetChainSetting(string value)
        {
            chainSetting.a(value);
        }

        public string GetChainSetting()
        {
            string value = chainSetting.q();
            return value;
        }

        public void SetCertificateFormat(int value)
        {
            certificateFormat = value;
        }

        public int GetCertificateFormat()
        {
            int value = certificateFormat;
            return value;
        }

        public bool IncludesChain()
        {
            bool included = (certificateFormat & 1) != 0;
            return included;
        }

        public bool IncludesThumbprint()
        {
            bool included = (certificateFormat & 2) != 0;
            return included;
        }

        public bool IncludesThumbprintSha256()
        {
            bool included = (certificateFormat & 4) != 0;
            return included;
        }

        public bool IncludesJwk()
        {
            bool included = (certificateFormat & 8) != 0;
            return included;
        }

        /// <summary>
        /// alg is always written. The chain walk and the JWK text run only for RSA or EC codes,
        /// while the thumbprint steps test just their own flags. The JWK flag is checked last, so
        /// it throws only after the other requested items have been applied.
        /// </summary>
        protected internal override void QlQ(NhN header)
        {
            GhQ.b(header, "alg", GetAlgorithm(), 2);
            NhN chain;
            int index;
            Oki key;
            GOi jwk;
            NhW certificate;
            if (this.GetCertificateFormat() != 0 && (IsEcAlgorithm() || IsRsaAlgorithm()))
            {
                // When chain or thumbprint bits are set and either d.JB() or Oku.tz(d.mp()) holds,
                // Gki 205 is thrown before E() and the chain walk run.
                if ((this.IncludesChain() || this.IncludesThumbprint() || IncludesThumbprintSha256()) && (d.JB() || Oku.tz(d.mp())))
                {
                    throw new Gki(205, "Certificate must be set to an X.509 certificate for the specified IncludeCertificateFormat.");
                }
                E();
                chain = new NhN();
                Nhi.Ja(d, chainSetting.q(), chain);
                // Each chain entry built from chainSetting is handed to G in chain order, after
                // its a() value has been converted through Oku.CN.
                for (index = 0; index < chain.Count; index++)
                {
                    this.G(Oku.CN(((NhW)chain[index]).a()));
                }
            }
            // The key from base.w() feeds both the JWK text for the chain case and the NhW objects
            // used for the thumbprints.
            key = base.w();
            if (this.IncludesChain() && (this.IsRsaAlgorithm() || IsEcAlgorithm()))
            {
                jwk = new GOi();
                GhQ.f(key, jwk);
                E(jwk.q());
            }
            if (this.IncludesThumbprint())
            {
                // Each thumbprint builds its own NhW from key.m(0) with the same arguments.
                // IncludesThumbprint sends JJ() to v, and IncludesThumbprintSha256 sends Jc() to
                // P.
                certificate = new NhW(7, key.m(0), "", "*");
                v(certificate.JJ());
            }
            if (IncludesThumbprintSha256())
            {
                certificate = new NhW(7, key.m(0), "", "*");
                P(certificate.Jc());
            }
            if (IncludesJwk())
            {
                throw new Gki(206, "JWK is not yet implemented for IncludeCertificateFormat.");
            }
        }

        /// <summary>
        /// Shallow copy: chainSetting is shared with the clone, and only the int fields are copied
        /// independently.
        /// </summary>
        public override object Clone()
        {
            object copy = MemberwiseClone();
            return copy;
        }

        /// <summary>
        /// Code 99 maps to none, and 12 maps to ES256K even though it is listed after 99. An
        /// unknown code gives an empty string, which QlQ(NhN) still writes as alg.
        /// </summary>
        private static string GetAlgorithmName(int value)
        {
            string name;
            switch (value)
            {
                case 0:
                    name = "HS256";
                    break;
                case 1:
                    name = "HS384";
                    break;
                case 2:
                    name = "HS512";
                    break;
                case 3:
                    name = "RS256";
                    break;
                case 4:
                    name = "RS384";
                    break;
                case 5:
                    name = "RS512";
                    break;
                case 6:
                    name = "ES256";
                    break;
                case 7:
                    name = "ES384";
                    break;
                case 8:
                    name = "ES512";
                    break;
                case 9:
                    name = "PS256";
                    break;
                case 10:
                    name = "PS384";
                    break;
                case 11:
                    name = "PS512";
                    break;
                case 99:
                    name = "none";
                    break;
                case 12:
                    name = "ES256K";
                    break;
                default:
                    name = "";
                    break;
            }
            return name;
        }
    }
}
