/*
 * Translates between W3C XML Signature and XML Encryption algorithm identifiers and short
 * uppercase tokens such as C14N, SHA256, RSA-SHA256 or AES128GCM, in both directions and to small
 * integer codes. It also wraps a set of TextBuilder2 and LineReader string helpers. Every lookup
 * is a chain of MatchesToken tests checked in order: the first hit passes its answer to result.V
 * or returns it, and the chain stops there. Several string helpers share one private buffer, so
 * calls on the same instance must not run at the same time. The remaining methods forward
 * notifications and counter values to an optional ICounterState held in Context, and do nothing
 * while it is null.
 */
using System;

namespace QueryRewriting
{

    /// <summary>
    /// Derives from DavXmlReader, but the Read* helpers below work on a reader passed in as an
    /// argument, not on this instance.
    /// </summary>
    class CipherProcessorBase : DavXmlReader
    {
        /// <summary>
        /// Optional notification target, null after either constructor. While it is null, every
        /// Notify, Marker and Emit method does nothing and GetPositionA and GetPositionB return 0.
        /// </summary>
        protected internal ICounterState Context = null;

        /// <summary>
        /// Scratch builder shared by BufferMatches, the FormatBuffer methods, ReplaceInBuffer,
        /// TruncateBuffer, SubstringBuffer and FindInBuffer. Each of them passes its value argument
        /// to buffer.V first, so two calls running at once on one instance would interleave on the
        /// same builder.
        /// </summary>
        private TextBuilder2 buffer = new TextBuilder2();
        protected internal TextBuilder2 Output = new TextBuilder2();
        protected internal TextBuilder2 Scratch = new TextBuilder2();

        /// <summary>
        /// Gives DavXmlReader a null first argument and a new object as the second, and leaves
        /// Context unset.
        /// </summary>
        public CipherProcessorBase() : base(null, new object())
        {
            this.Context = null;
        }
        /// <summary>
        /// Passes both arguments straight to DavXmlReader. Context still starts null, so
        /// notifications have no effect until SetContext is called.
        /// </summary>
        public CipherProcessorBase(object h, object z) : base(h, z)
        {
            this.Context = null;
        }
        /// <summary>
        /// Maps a transform identifier to its token: enveloped signature, base64, or one of the six
        /// canonicalization forms. Unlike MapCanonicalUri, it always writes to result.
        /// </summary>
        public void MapTransformUri(string uri, TextBuilder2 result)
        {
            if (MatchesToken(uri, "http://www.w3.org/2000/09/xmldsig#enveloped-signature"))
            {
                result.V("ENVELOPED");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2000/09/xmldsig#base64"))
            {
                result.V("BASE64");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/TR/2001/REC-xml-c14n-20010315"))
            {
                result.V("C14N");
                return;
            }
            // The plain and #WithComments identifiers are separate entries, each tested against
            // its own literal and given its own token.
            if (MatchesToken(uri, "http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments"))
            {
                result.V("C14N_COMMENTS");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2006/12/xml-c14n11"))
            {
                result.V("C14N11");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2006/12/xml-c14n11#WithComments"))
            {
                result.V("C14N11_COMMENTS");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2001/10/xml-exc-c14n#"))
            {
                result.V("EXC_C14N");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2001/10/xml-exc-c14n#WithComments"))
            {
                result.V("EXC_C14N_COMMENTS");
                return;
            }
            // Fallback for anything unrecognised: uri itself goes to result.V, so an unknown
            // transform survives a round trip through MapTokenToTransformUri unchanged.
            result.V(uri);
        }
        /// <summary>
        /// Maps the five SHA identifiers to SHA1 through SHA512. SHA256 and SHA512 use the XML
        /// Encryption namespace, while SHA224 and SHA384 use the xmldsig-more namespace, following
        /// the W3C naming. There is no fallback, so for any other uri, including the MD5
        /// identifier, result keeps whatever it held before the call.
        /// </summary>
        public void MapDigestUri(string uri, TextBuilder2 result)
        {
            if (MatchesToken(uri, "http://www.w3.org/2000/09/xmldsig#sha1"))
            {
                result.V("SHA1");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2001/04/xmldsig-more#sha224"))
            {
                result.V("SHA224");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2001/04/xmlenc#sha256"))
            {
                result.V("SHA256");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2001/04/xmldsig-more#sha384"))
            {
                result.V("SHA384");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2001/04/xmlenc#sha512"))
            {
                result.V("SHA512");
                return;
            }
        }
        /// <summary>
        /// Gives the same token set as MapDigestUri, but for the XML Encryption 1.1 MGF1
        /// mask-generation identifiers. Unknown input leaves result untouched.
        /// </summary>
        public void MapMgf1DigestUri(string uri, TextBuilder2 result)
        {
            if (MatchesToken(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha1"))
            {
                result.V("SHA1");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha224"))
            {
                result.V("SHA224");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha256"))
            {
                result.V("SHA256");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha384"))
            {
                result.V("SHA384");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha512"))
            {
                result.V("SHA512");
                return;
            }
        }
        /// <summary>
        /// Handles only the canonicalization part of MapTransformUri: the same six mappings, while
        /// enveloped-signature, base64 and unknown identifiers write nothing.
        /// </summary>
        public void MapCanonicalUri(string uri, TextBuilder2 result)
        {
            if (MatchesToken(uri, "http://www.w3.org/TR/2001/REC-xml-c14n-20010315"))
            {
                result.V("C14N");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments"))
            {
                result.V("C14N_COMMENTS");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2006/12/xml-c14n11"))
            {
                result.V("C14N11");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2006/12/xml-c14n11#WithComments"))
            {
                result.V("C14N11_COMMENTS");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2001/10/xml-exc-c14n#"))
            {
                result.V("EXC_C14N");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2001/10/xml-exc-c14n#WithComments"))
            {
                result.V("EXC_C14N_COMMENTS");
                return;
            }
        }
        /// <summary>
        /// Covers fifteen identifiers: RSA with SHA1 to SHA512 and with MD5, DSA-SHA1, HMAC-SHA1,
        /// ECDSA with SHA1 to SHA512, and the Ed25519 and Ed448 EdDSA forms. Each maps to a
        /// hyphenated token. With no match, result is not written.
        /// </summary>
        public void MapSignatureUri(string uri, TextBuilder2 result)
        {
            if (MatchesToken(uri, "http://www.w3.org/2000/09/xmldsig#rsa-sha1"))
            {
                result.V("RSA-SHA1");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2001/04/xmldsig-more#rsa-sha224"))
            {
                result.V("RSA-SHA224");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256"))
            {
                result.V("RSA-SHA256");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384"))
            {
                result.V("RSA-SHA384");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512"))
            {
                result.V("RSA-SHA512");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2001/04/xmldsig-more#rsa-md5"))
            {
                result.V("RSA-MD5");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2000/09/xmldsig#dsa-sha1"))
            {
                result.V("DSA-SHA1");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2000/09/xmldsig#hmac-sha1"))
            {
                result.V("HMAC-SHA1");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha1"))
            {
                result.V("ECDSA-SHA1");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha224"))
            {
                result.V("ECDSA-SHA224");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256"))
            {
                result.V("ECDSA-SHA256");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha384"))
            {
                result.V("ECDSA-SHA384");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha512"))
            {
                result.V("ECDSA-SHA512");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2021/04/xmldsig-more#eddsa-ed25519"))
            {
                result.V("EDDSA-ED25519");
                return;
            }
            if (MatchesToken(uri, "http://www.w3.org/2021/04/xmldsig-more#eddsa-ed448"))
            {
                result.V("EDDSA-ED448");
                return;
            }
        }
        /// <summary>
        /// Inverse of MapTransformUri over the same eight tokens. Anything else is copied through,
        /// so C14N11_COMMENTS goes back to exactly the identifier MapTransformUri turned into it.
        /// </summary>
        public void MapTokenToTransformUri(string token, TextBuilder2 result)
        {
            if (MatchesToken(token, "ENVELOPED"))
            {
                result.V("http://www.w3.org/2000/09/xmldsig#enveloped-signature");
                return;
            }
            if (MatchesToken(token, "BASE64"))
            {
                result.V("http://www.w3.org/2000/09/xmldsig#base64");
                return;
            }
            if (MatchesToken(token, "C14N"))
            {
                result.V("http://www.w3.org/TR/2001/REC-xml-c14n-20010315");
                return;
            }
            if (MatchesToken(token, "C14N_COMMENTS"))
            {
                result.V("http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments");
                return;
            }
            if (MatchesToken(token, "C14N11"))
            {
                result.V("http://www.w3.org/2006/12/xml-c14n11");
                return;
            }
            if (MatchesToken(token, "C14N11_COMMENTS"))
            {
                result.V("http://www.w3.org/2006/12/xml-c14n11#WithComments");
                return;
            }
            if (MatchesToken(token, "EXC_C14N"))
            {
                result.V("http://www.w3.org/2001/10/xml-exc-c14n#");
                return;
            }
            if (MatchesToken(token, "EXC_C14N_COMMENTS"))
            {
                result.V("http://www.w3.org/2001/10/xml-exc-c14n#WithComments");
                return;
            }
            result.V(token);
        }
        /// <summary>
        /// Inverse of MapDigestUri, plus an MD5 entry. MapDigestUri has no entry for the MD5
        /// identifier this produces, so MD5 does not survive a round trip, while the five SHA
        /// tokens do.
        /// </summary>
        public void MapTokenToDigestUri(string token, TextBuilder2 result)
        {
            if (MatchesToken(token, "SHA1"))
            {
                result.V("http://www.w3.org/2000/09/xmldsig#sha1");
                return;
            }
            if (MatchesToken(token, "SHA224"))
            {
                result.V("http://www.w3.org/2001/04/xmldsig-more#sha224");
                return;
            }
            if (MatchesToken(token, "SHA256"))
            {
                result.V("http://www.w3.org/2001/04/xmlenc#sha256");
                return;
            }
            if (MatchesToken(token, "SHA384"))
            {
                result.V("http://www.w3.org/2001/04/xmldsig-more#sha384");
                return;
            }
            if (MatchesToken(token, "SHA512"))
            {
                result.V("http://www.w3.org/2001/04/xmlenc#sha512");
                return;
            }
            if (MatchesToken(token, "MD5"))
            {
                result.V("http://www.w3.org/2000/09/xmldsig#md5");
                return;
            }
        }
        /// <summary>
        /// Inverse of MapCanonicalUri. Unknown tokens leave result unwritten, whereas
        /// MapTokenToTransformUri would copy them through.
        /// </summary>
        public void MapTokenToCanonicalUri(string token, TextBuilder2 result)
        {
            if (MatchesToken(token, "C14N"))
            {
                result.V("http://www.w3.org/TR/2001/REC-xml-c14n-20010315");
                return;
            }
            if (MatchesToken(token, "C14N_COMMENTS"))
            {
                result.V("http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments");
                return;
            }
            if (MatchesToken(token, "C14N11"))
            {
                result.V("http://www.w3.org/2006/12/xml-c14n11");
                return;
            }
            if (MatchesToken(token, "C14N11_COMMENTS"))
            {
                result.V("http://www.w3.org/2006/12/xml-c14n11#WithComments");
                return;
            }
            if (MatchesToken(token, "EXC_C14N"))
            {
                result.V("http://www.w3.org/2001/10/xml-exc-c14n#");
                return;
            }
            if (MatchesToken(token, "EXC_C14N_COMMENTS"))
            {
                result.V("http://www.w3.org/2001/10/xml-exc-c14n#WithComments");
                return;
            }
        }
        /// <summary>
        /// Inverse of MapSignatureUri over the same fifteen tokens. RSA-MD5 maps to the same
        /// xmldsig-more identifier the forward lookup accepts, so all fifteen round-trip. With no
        /// match, result is not written.
        /// </summary>
        public void MapTokenToSignatureUri(string token, TextBuilder2 result)
        {
            if (MatchesToken(token, "RSA-SHA1"))
            {
                result.V("http://www.w3.org/2000/09/xmldsig#rsa-sha1");
                return;
            }
            if (MatchesToken(token, "RSA-SHA224"))
            {
                result.V("http://www.w3.org/2001/04/xmldsig-more#rsa-sha224");
                return;
            }
            if (MatchesToken(token, "RSA-SHA256"))
            {
                result.V("http://www.w3.org/2001/04/xmldsig-more#rsa-sha256");
                return;
            }
            if (MatchesToken(token, "RSA-SHA384"))
            {
                result.V("http://www.w3.org/2001/04/xmldsig-more#rsa-sha384");
                return;
            }
            if (MatchesToken(token, "RSA-SHA512"))
            {
                result.V("http://www.w3.org/2001/04/xmldsig-more#rsa-sha512");
                return;
            }
            if (MatchesToken(token, "RSA-MD5"))
            {
                result.V("http://www.w3.org/2001/04/xmldsig-more#rsa-md5");
                return;
            }
            if (MatchesToken(token, "DSA-SHA1"))
            {
                result.V("http://www.w3.org/2000/09/xmldsig#dsa-sha1");
                return;
            }
            if (MatchesToken(token, "HMAC-SHA1"))
            {
                result.V("http://www.w3.org/2000/09/xmldsig#hmac-sha1");
                return;
            }
            if (MatchesToken(token, "ECDSA-SHA1"))
            {
                result.V("http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha1");
                return;
            }
            if (MatchesToken(token, "ECDSA-SHA224"))
            {
                result.V("http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha224");
                return;
            }
            if (MatchesToken(token, "ECDSA-SHA256"))
            {
                result.V("http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256");
                return;
            }
            if (MatchesToken(token, "ECDSA-SHA384"))
            {
                result.V("http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha384");
                return;
            }
            if (MatchesToken(token, "ECDSA-SHA512"))
            {
                result.V("http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha512");
                return;
            }
            if (MatchesToken(token, "EDDSA-ED25519"))
            {
                result.V("http://www.w3.org/2021/04/xmldsig-more#eddsa-ed25519");
                return;
            }
            if (MatchesToken(token, "EDDSA-ED448"))
            {
                result.V("http://www.w3.org/2021/04/xmldsig-more#eddsa-ed448");
                return;
            }
        }
        /// <summary>
        /// Numbers the six canonicalization tokens 0 to 5, in the order C14N, C14N_COMMENTS,
        /// C14N11, C14N11_COMMENTS, EXC_C14N, EXC_C14N_COMMENTS. MapCanonicalCodeToToken relies on
        /// this same numbering, so both must change together.
        /// </summary>
        public int GetCanonicalCode(string token)
        {
            if (MatchesToken(token, "C14N"))
            {
                return 0;
            }
            if (MatchesToken(token, "C14N_COMMENTS"))
            {
                return 1;
            }
            if (MatchesToken(token, "C14N11"))
            {
                return 2;
            }
            if (MatchesToken(token, "C14N11_COMMENTS"))
            {
                return 3;
            }
            if (MatchesToken(token, "EXC_C14N"))
            {
                return 4;
            }
            if (MatchesToken(token, "EXC_C14N_COMMENTS"))
            {
                return 5;
            }
            // Unknown tokens share code 0 with C14N. For example, an unrecognised token yields 0,
            // and MapCanonicalCodeToToken then turns it into C14N.
            return 0;
        }
        /// <summary>
        /// Reverse of GetCanonicalCode, tested one value at a time.
        /// </summary>
        public void MapCanonicalCodeToToken(int code, TextBuilder2 result)
        {
            if (code == 0)
            {
                result.V("C14N");
                return;
            }
            if (code == 1)
            {
                result.V("C14N_COMMENTS");
                return;
            }
            if (code == 2)
            {
                result.V("C14N11");
                return;
            }
            if (code == 3)
            {
                result.V("C14N11_COMMENTS");
                return;
            }
            if (code == 4)
            {
                result.V("EXC_C14N");
                return;
            }
            if (code == 5)
            {
                result.V("EXC_C14N_COMMENTS");
                return;
            }
            // Any code outside 0 to 5, such as -1 or 6, falls back to C14N, so result is always
            // written.
            result.V("C14N");
        }
        /// <summary>
        /// Like MapTokenToDigestUri limited to SHA224 through SHA512. SHA1, MD5 and unknown tokens
        /// pass an empty string to result.V instead of leaving result alone. It is static and calls
        /// only the static MatchesToken, so it needs no instance.
        /// </summary>
        public static void MapSha2TokenToEmpty(string token, TextBuilder2 result)
        {
            if (MatchesToken(token, "SHA224"))
            {
                result.V("http://www.w3.org/2001/04/xmldsig-more#sha224");
                return;
            }
            if (MatchesToken(token, "SHA256"))
            {
                result.V("http://www.w3.org/2001/04/xmlenc#sha256");
                return;
            }
            if (MatchesToken(token, "SHA384"))
            {
                result.V("http://www.w3.org/2001/04/xmldsig-more#sha384");
                return;
            }
            if (MatchesToken(token, "SHA512"))
            {
                result.V("http://www.w3.org/2001/04/xmlenc#sha512");
                return;
            }
            result.V("");
        }
        /// <summary>
        /// Maps block-cipher identifiers to names: Triple DES, DES, and AES-128, AES-192 and
        /// AES-256 in both CBC and GCM mode, giving names such as AES256GCM.
        /// </summary>
        public string GetCipherName(string uri)
        {
            if (MatchesToken(uri, "http://www.w3.org/2001/04/xmlenc#tripledes-cbc"))
            {
                return "3DES";
            }
            if (MatchesToken(uri, "http://www.w3.org/2001/04/xmlenc#aes128-cbc"))
            {
                return "AES128";
            }
            if (MatchesToken(uri, "http://www.w3.org/2001/04/xmlenc#aes192-cbc"))
            {
                return "AES192";
            }
            if (MatchesToken(uri, "http://www.w3.org/2001/04/xmlenc#aes256-cbc"))
            {
                return "AES256";
            }
            if (MatchesToken(uri, "http://www.w3.org/2001/04/xmlenc#des-cbc"))
            {
                return "DES";
            }
            if (MatchesToken(uri, "http://www.w3.org/2009/xmlenc11#aes128-gcm"))
            {
                return "AES128GCM";
            }
            if (MatchesToken(uri, "http://www.w3.org/2009/xmlenc11#aes192-gcm"))
            {
                return "AES192GCM";
            }
            if (MatchesToken(uri, "http://www.w3.org/2009/xmlenc11#aes256-gcm"))
            {
                return "AES256GCM";
            }
            // Any other uri also returns 3DES, so the result cannot tell the Triple DES identifier
            // apart from an unrecognised one.
            return "3DES";
        }
        /// <summary>
        /// Returns 1 only for the XML Encryption Content type. The Element type and every other
        /// value return 0.
        /// </summary>
        public int GetReferenceTypeCode(string uri)
        {
            if (MatchesToken(uri, "http://www.w3.org/2001/04/xmlenc#Element"))
            {
                return 0;
            }
            if (MatchesToken(uri, "http://www.w3.org/2001/04/xmlenc#Content"))
            {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// The codes are SHA1=0, SHA224=1, SHA256=2, SHA384=3, SHA512=4 and MD5=7. Codes 5 and 6
        /// are never returned here. Testing SHA384 before SHA256 leaves the results unchanged,
        /// because each test compares against a different literal.
        /// </summary>
        public int GetDigestCode(string token)
        {
            if (MatchesToken(token, "SHA1"))
            {
                return 0;
            }
            if (MatchesToken(token, "SHA224"))
            {
                return 1;
            }
            if (MatchesToken(token, "SHA384"))
            {
                return 3;
            }
            if (MatchesToken(token, "SHA256"))
            {
                return 2;
            }
            if (MatchesToken(token, "SHA512"))
            {
                return 4;
            }
            if (MatchesToken(token, "MD5"))
            {
                return 7;
            }
            // Unknown tokens return 0, the same code as SHA1.
            return 0;
        }
        /// <summary>
        /// Both builders first receive the whole qualifiedName through V. The position that yO
        /// reports for ":" then picks one of three endings.
        /// </summary>
        public void SplitPrefixedName(string qualifiedName, TextBuilder2 prefix, TextBuilder2 localName)
        {
            localName.V(qualifiedName);
            prefix.V(qualifiedName);
            int colon = localName.yO(":");
            // A positive position trims the two builders around it: localName gets Z(colon + 1)
            // and prefix gets X(0, colon).
            if (colon > 0)
            {
                localName.Z(colon + 1);
                prefix.X(0, colon);
                return;
            }
            // A position of zero means the name starts with the colon: localName gets Z(1) and
            // prefix gets c().
            if (colon == 0)
            {
                localName.Z(1);
                prefix.c();
                return;
            }
            // For any other position, localName keeps the full qualifiedName and prefix gets c().
            prefix.c();
        }
        /// <summary>
        /// Calls tokens.t() before reading, then gives text and separators to a new LineReader.
        /// Each piece from reader.U() goes through a TextBuilder2 with E() applied.
        /// </summary>
        public void EnumerateTokens(string text, string separators, StringList3 tokens)
        {
            TextBuilder2 token = new TextBuilder2();
            LineReader reader = new LineReader();
            tokens.t();
            reader.S(text, separators);
            while (reader.F())
            {
                token.V(reader.U());
                token.E();
                // Only pieces whose builder reports a positive S() are added, so this method can
                // return fewer entries than EnumerateAllTokens does for the same input.
                if (token.S() > 0)
                {
                    tokens.F(token.b());
                }
            }
        }
        /// <summary>
        /// Same loop as EnumerateTokens, but it calls reader.A(false) before reading and adds every
        /// piece after E() with no S() check.
        /// </summary>
        public void EnumerateAllTokens(string text, string separators, StringList3 tokens)
        {
            TextBuilder2 token = new TextBuilder2();
            LineReader reader = new LineReader();
            tokens.t();
            reader.S(text, separators);
            reader.A(false);
            while (reader.F())
            {
                token.V(reader.U());
                token.E();
                tokens.F(token.b());
            }
        }
        /// <summary>
        /// Static, so the static MapSha2TokenToEmpty and IsRsaOaepUri can use it. It builds a new
        /// TextBuilder2 on each call rather than using buffer, so a lookup never disturbs the
        /// shared builder.
        /// </summary>
        public static bool MatchesToken(string value, string token)
        {
            TextBuilder2 text = new TextBuilder2();
            text.V(value);
            return text.yU(token);
        }
        /// <summary>
        /// Also uses its own builder, so it is independent of buffer. The result is whatever yR
        /// reports for search.
        /// </summary>
        public bool ContainsText(string value, string search)
        {
            TextBuilder2 text = new TextBuilder2();
            text.V(value);
            return text.yR(search);
        }
        /// <summary>
        /// Unlike MatchesToken and ContainsText, this goes through the shared buffer, so it follows
        /// the same rule against overlapping calls.
        /// </summary>
        public bool BufferMatches(string value, string search)
        {
            buffer.V(value);
            return buffer.yJ(search);
        }
        /// <summary>
        /// Passes the placeholder text "{0}" with its argument to buffer.A, then returns
        /// buffer.b().
        /// </summary>
        public string FormatBufferWithOne(string format, string arg0)
        {
            buffer.V(format);
            buffer.A("{0}", arg0);
            return buffer.b();
        }
        /// <summary>
        /// Placeholders go to buffer.A in index order, "{0}" before "{1}", on the single buffer
        /// loaded with format.
        /// </summary>
        public string FormatBufferWithTwo(string format, string arg0, string arg1)
        {
            buffer.V(format);
            buffer.A("{0}", arg0);
            buffer.A("{1}", arg1);
            return buffer.b();
        }
        /// <summary>
        /// arg2 is an int, so it is turned into text by a separate TextBuilder2 through J. That
        /// keeps the conversion out of buffer, which already holds the format being filled.
        /// </summary>
        public string FormatBufferWithThree(string format, string arg0, string arg1, int arg2)
        {
            TextBuilder2 number = new TextBuilder2();
            number.J(arg2);
            buffer.V(format);
            buffer.A("{0}", arg0);
            buffer.A("{1}", arg1);
            buffer.A("{2}", number.b());
            return buffer.b();
        }
        /// <summary>
        /// Takes no search argument: value goes into buffer, R receives text, and b() is returned.
        /// </summary>
        public string ReplaceInBuffer(string value, string text)
        {
            buffer.V(value);
            buffer.R(text);
            return buffer.b();
        }
        /// <summary>
        /// buffer is reloaded from value before the comparison, so S() describes this value and not
        /// text left over from an earlier call.
        /// </summary>
        public string TruncateBuffer(string value, int count)
        {
            buffer.V(value);
            // When count is at least S(), c() is called instead of Z. For example, a count of 10
            // against a value for which S() reports 5 takes this branch.
            if (count >= buffer.S())
            {
                buffer.c();
                return buffer.b();
            }
            // Only counts below S() reach Z(count), including zero and negative counts.
            buffer.Z(count);
            return buffer.b();
        }
        /// <summary>
        /// start and length go to buffer.X without checks, so any range handling is left to X.
        /// </summary>
        public string SubstringBuffer(string value, int start, int length)
        {
            buffer.V(value);
            buffer.X(start, length);
            return buffer.b();
        }
        /// <summary>
        /// Converts value in its own builder and delegates to FormatBufferWithOne, so only "{0}" is
        /// filled.
        /// </summary>
        public string FormatBufferWithInt(string format, int value)
        {
            TextBuilder2 number = new TextBuilder2();
            number.J(value);
            return FormatBufferWithOne(format, number.b());
        }
        /// <summary>
        /// search and start are passed to k on the reloaded buffer, and k's result is returned
        /// unchanged.
        /// </summary>
        public int FindInBuffer(string value, string search, int start)
        {
            buffer.V(value);
            return buffer.k(search, start);
        }
        /// <summary>
        /// True for either the XML Encryption 1.0 RSA-OAEP-MGF1P identifier or the 1.1 RSA-OAEP
        /// identifier. The 1.1 form is the one paired with the MGF1 digest identifiers that
        /// MapMgf1DigestUri handles.
        /// </summary>
        public static bool IsRsaOaepUri(string uri)
        {
            return MatchesToken(uri, "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p") || MatchesToken(uri, "http://www.w3.org/2009/xmlenc11#rsa-oaep");
        }
        /// <summary>
        /// Context is also protected internal, so subclasses and code in the same assembly can read
        /// or replace it without these accessors.
        /// </summary>
        public ICounterState GetContext()
        {
            ICounterState context = Context;
            return context;
        }
        public void SetContext(ICounterState context)
        {
            Context = context;
        }
        /// <summary>
        /// Shared null guard for the three Notify wrappers: with no Context, the call is dropped
        /// silently.
        /// </summary>
        public void NotifyContext(string name, int kind)
        {
            if (Context != null)
            {
                Context.SetCounterName(name, kind);
            }
        }
        /// <summary>
        /// NotifyOpen, NotifyClose and NotifyText pass kinds 1, 2 and 3. These constants are all
        /// that tells them apart in what SetCounterName receives.
        /// </summary>
        public void NotifyOpen(string name)
        {
            NotifyContext(name, 1);
        }
        public void NotifyClose(string name)
        {
            NotifyContext(name, 2);
        }
        public void NotifyText(string name)
        {
            NotifyContext(name, 3);
        }
        /// <summary>
        /// No stack is kept here. PushMarker sets counter B and PopMarker sets counter C, each
        /// overwriting the previous value, and GetPositionA and GetPositionB read them back.
        /// </summary>
        public void PushMarker(int value)
        {
            if (Context != null)
            {
                Context.SetCounterB(value);
            }
        }
        public void PopMarker(int value)
        {
            if (Context != null)
            {
                Context.SetCounterC(value);
            }
        }
        /// <summary>
        /// Returns 0 when Context is null, so a missing context looks the same as a stored 0.
        /// </summary>
        public int GetPositionA()
        {
            return Context != null ? Context.GetCounterB() : 0;
        }
        public int GetPositionB()
        {
            return Context != null ? Context.GetCounterC() : 0;
        }
        /// <summary>
        /// Sends the context's current long counter and its B and C values, followed by first and
        /// second, to SetCounterBlock. B and C therefore carry whatever PushMarker and PopMarker
        /// last stored.
        /// </summary>
        public void EmitPair(int first, int second)
        {
            if (Context != null)
            {
                // A new two-element flag array is allocated on every call. Setting element 0 to
                // false repeats the default of a new bool array, and element 1 also stays false.
                bool[] array = new bool[2];
                array[0] = false;
                Context.SetCounterBlock(Context.GetCounterLong(), Context.GetCounterB(), Context.GetCounterC(), first, second, array);
            }
        }
        /// <summary>
        /// Same as EmitPair, except that the four arguments take the place of the stored B and C
        /// values.
        /// </summary>
        public void EmitQuad(int first, int second, int third, int fourth)
        {
            if (Context != null)
            {
                bool[] array = new bool[2];
                array[0] = false;
                Context.SetCounterBlock(Context.GetCounterLong(), first, second, third, fourth, array);
            }
        }
        /// <summary>
        /// Adds delta to the long counter first, then reads it back, so SetCounterLongFlags
        /// receives whatever GetCounterLong returns after the update. For example, a counter at 100
        /// with delta 20 passes 120, provided the getter returns the stored value.
        /// </summary>
        public void EmitLong(long delta, int value)
        {
            if (Context != null)
            {
                bool[] array = new bool[2];
                array[0] = false;
                Context.SetCounterLong(Context.GetCounterLong() + delta);
                Context.SetCounterLongFlags(Context.GetCounterLong(), value, array);
            }
        }
        /// <summary>
        /// Only when reader.qh(path) is true does it call qR(path) and pass p(attribute, true) to
        /// result. Otherwise result is not written.
        /// </summary>
        public void ReadAttribute(DavXmlReader reader, string path, string attribute, TextBuilder2 result)
        {
            if (reader.qh(path))
            {
                reader.qR(path);
                result.V(reader.p(attribute, true));
            }
        }
        /// <summary>
        /// Same guard as ReadAttribute, but after qR it passes nW() to result.
        /// </summary>
        public void ReadContent(DavXmlReader reader, string path, TextBuilder2 result)
        {
            if (reader.qh(path))
            {
                reader.qR(path);
                result.V(reader.nW());
            }
        }
        /// <summary>
        /// Same guard again, but the value handed to result comes from YO().
        /// </summary>
        public void ReadTextValue(DavXmlReader reader, string path, TextBuilder2 result)
        {
            if (reader.qh(path))
            {
                reader.qR(path);
                result.V(reader.YO());
            }
        }
        /// <summary>
        /// If counter.J() already equals value, it calls counter.Y(); otherwise it calls
        /// counter.X(value). Exactly one of the two runs per call.
        /// </summary>
        public void AdvanceCounter(ByteBuffer3 counter, int value)
        {
            if (counter.J() == value)
            {
                counter.Y();
                return;
            }
            counter.X(value);
        }
        /// <summary>
        /// True when any of jC(), LA() or jV() has a non-zero Length. The || operator stops at the
        /// first non-empty one, so later getters are not called.
        /// </summary>
        public bool HasAnyData(Certificate certificate)
        {
            return certificate.jC().Length > 0 || certificate.LA().Length > 0 || certificate.jV().Length > 0;
        }
        /// <summary>
        /// Gets a handle from TempFileHandle.V with "ipw" and "tmp" and captures its Gx() text
        /// before W() is called. The captured string is what goes to result.
        /// </summary>
        public void WriteTempFileName(TextBuilder2 result)
        {
            TempFileHandle tempFile = TempFileHandle.V("ipw", "tmp");
            string str = tempFile.Gx();
            tempFile.W();
            result.V(str);
        }
        /// <summary>
        /// Null or empty paths return before any handle is built.
        /// </summary>
        public void DeleteTempFile(string path)
        {
            if (path == null || path.Length <= 0)
            {
                return;
            }
            // Every exception from building the handle or from W() is caught and discarded, so the
            // caller gets no sign of failure.
            try
            {
                new TempFileHandle(path).W();
            }
            catch (Exception)
            {
            }
        }
    }
}
