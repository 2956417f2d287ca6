/*
 * Builds a signed JWT assertion from the settings on a RequestSigner. Build first checks the
 * algorithm and its key material, then runs the header JSON and the claims JSON through
 * StringUtil.Ix and joins them with a dot. That string is signed by an HMAC, certificate or
 * key-store signer, chosen by the algorithm's position in SupportedAlgorithms. The token is the
 * header, claims and signature joined by dots. Every error is thrown under the OAuthException
 * code.
 */
using System;

namespace DataProvider {
internal class JwtAssertionBuilder {
   /// <summary>
   /// The constructor is private, so this is the only way in, and each call gets a fresh builder
   /// bound to one signer's settings.
   /// </summary>
   public static string BuildAssertion(RequestSigner signer) {
      JwtAssertionBuilder builder = new JwtAssertionBuilder(signer);
      return builder.Build();
   }

   private JwtAssertionBuilder(RequestSigner signer) {
      settings = signer;
   }

   /// <summary>
   /// A result of -1 from StringUtil.ty throws. The index then drives every later branch: 0–2 use
   /// HMAC, 3–5 the certificate signer and 6–8 the key-store signer.
   /// </summary>
   private static int GetAlgorithmIndex(string algorithm) {
      int index = StringUtil.ty(SupportedAlgorithms, algorithm);
      if (index==-1) {
         throw ValidationHelper.q("OAuthException", "Unknown JWT signature algorithm.");
      }
      return index;
   }

   /// <summary>
   /// Index 0, 1 or 2 (HS256, HS384, HS512) picks the hash code passed to signer.q. Any exception
   /// is rethrown through ValidationHelper.r with StringUtil.xB's text of the cause.
   /// </summary>
   private byte[] SignWithHmac(string data, string key, int algorithm) {
      try {
         HmacSigner signer = new HmacSigner();

         if (algorithm == 0) {
            signer.q(13);
         }
         else if (algorithm == 1) {
            signer.q(14);
         }
         else if (algorithm == 2) {
            signer.q(15);
         }

         signer.C(false);
         signer.n(StringUtil.Iq(key));
         signer.W(data);
         signer.T();
         return signer.q();
      }
      catch (Exception e) {
         throw ValidationHelper.r(e, "OAuthException",
	        "Could not sign the JWT assertion: {0}",
	        StringUtil.xB(e));
      }
   }

   /// <summary>
   /// Serves RS256–RS512 (indices 3–5). If StringUtil.vO holds for the password, the certificate is
   /// loaded with an empty password and the UseInternalSecurityAPI=true option; otherwise it is
   /// loaded with the given password.
   /// </summary>
   private byte[] SignWithCertificate(string data, int certType, string cert, string certPassword, string certSubject, int algorithm) {
      try {
         CertificateSigner signer = new CertificateSigner((CertificateSource)null, new object());

         if (algorithm == 3) {
            signer.H(2);  /* SHA256 */
         }
         else if (algorithm == 4) {
            signer.H(3);   /* SHA384 */
         }
         else if (algorithm == 5) {
            signer.H(4);   /* SHA512 */

         }
         
         if(StringUtil.vO(certPassword)) {
            signer.r(certType, cert, "", certSubject, "UseInternalSecurityAPI=true");
         }
         else  {
           signer.U(certType, cert, certPassword, certSubject);
         }
         
         signer.p(data);
         signer.U();
         return signer.C();
      }
      catch (Exception e) {
         throw ValidationHelper.r(e, "OAuthException",
	        "Could not sign the JWT assertion: {0}",
	        StringUtil.xB(e));
      }
   }

   /// <summary>
   /// Serves ES256–ES512 (indices 6–8). The certificate goes into a KeyStoreAdapter with the same
   /// password split as SignWithCertificate, and the hash is set before the store's provider is
   /// handed to the signer.
   /// </summary>
   private byte[] SignWithKeyStore(string data, int certType, string cert, string certPassword, string certSubject, int algorithm) {
      try {
         KeyStoreAdapter keyStore = new KeyStoreAdapter();

         if(StringUtil.vO(certPassword)) {
            keyStore.AddFullRecord(certType, cert, "", certSubject, "UseInternalSecurityAPI=true");
         }
         else {
            keyStore.AddRecord(certType, cert, certPassword, certSubject);
         }
         RsaSigner signer = new RsaSigner();
         if (algorithm == 6) {
            signer.d(2);  /* SHA256 */
         }
         else if (algorithm == 7) {
            signer.d(3);  /* SHA384 */
         }
         else if (algorithm == 8) {
            signer.d(4);  /* SHA512 */

         }
         signer.l(keyStore.GetProvider());
         signer.W(data);
         signer.r();
         return signer.K();
      }
      catch (Exception e) {
         throw ValidationHelper.r(e, "OAuthException",
	        "Could not sign the JWT assertion: {0}",
	        StringUtil.xB(e));
      }
   }

   /// <summary>
   /// The header holds typ "JWT" and alg from the configured name, followed by any extra headers
   /// from settings.sD; AddClaim drops null or blank values.
   /// </summary>
   private string BuildHeader() {
      JsonBody header = new JsonBody();

      header.U(false);

      AddClaim(header, "typ", "JWT");
      AddClaim(header, "alg", settings.sF());

      CookieJar headers = settings.sD();
      foreach(string name in StringUtil.z(headers,true)) {
         AddClaim(header, name, headers.Y(name));
      }

      return header.ToString();
   }

   /// <summary>
   /// The exp claim is now plus settings.sc seconds, so now 1000 with lifetime 3600 gives iat 1000
   /// and exp 4600. A positive settings.sq replaces the clock as now. When settings.xw is set, iat
   /// and exp become StringUtil.tH's results for OAuthJWTIssuedAt and OAuthJWTExpiration, with the
   /// computed values as the second argument.
   /// </summary>
   private string BuildClaims() {
      JsonBody claims = new JsonBody();

      claims.U(false);

      int lifetime = settings.sc();
      System.DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
      System.DateTime utcNow  = DateTime.Now.ToUniversalTime();
      System.TimeSpan timeSpan  = utcNow.Subtract(epoch);
      // Whole seconds since the Unix epoch in UTC; the cast drops the fraction.
      long now  = (long)timeSpan.TotalSeconds;
      if(settings.sq() > 0) {
         now = settings.sq();
      }
      
      // The issuer is mandatory, while scope and aud are added only when set.
      if (StringUtil.vO(settings.sm())) { throw ValidationHelper.q("OAuthException", "The OAuthJWTIssuer property must be specified."); }
      
      if (!(StringUtil.vO(settings.sL()))) { AddClaim(claims, "scope", settings.sL()); }
      if (!(StringUtil.vO(settings.sG()))) { AddClaim(claims, "aud", settings.sG()); }

      long issuedAt = now;
      long expiration = now + lifetime;
    if(settings.xw() != null) {
        issuedAt = StringUtil.tH(settings.xw().La("OAuthJWTIssuedAt"), issuedAt);
        expiration = StringUtil.tH(settings.xw().La("OAuthJWTExpiration"), expiration);
    }
    
      AddClaim(claims, "iss", settings.sm());
      AddClaim(claims, "iat", issuedAt);
      AddClaim(claims, "exp", expiration);
      AddClaim(claims, "sub", settings.sV());

      CookieJar extraClaims = settings.sR();
      foreach(string name in StringUtil.z(extraClaims,true)) {
         AddClaim(claims, name, extraClaims.Y(name));
      }


      return claims.ToString();
   }

   /// <summary>
   /// The JSON kind follows the runtime type: string, boolean, numeric per
   /// ConnectionHelper.IsNumericValue, or a fallback kind. The value is always written as its
   /// ToString text under /json/name. Null values and strings that StringUtil.vO flags are skipped.
   /// </summary>
   private void AddClaim(JsonBody json, string name, object value) {
      if (value == null || (value is string && (StringUtil.vO(value.ToString())))) { return; }

      int kind;
      if (value is string)
         kind = JsonFieldNames<JsonNode>.ags;
      else if (value is Boolean)
         kind = JsonFieldNames<JsonNode>.u;
      else if (ConnectionHelper.IsNumericValue(value))
         kind = JsonFieldNames<JsonNode>.e;
      else
         kind = JsonFieldNames<JsonNode>.C;

      json.U("/json/" + name, value.ToString(), kind);
   }

   /// <summary>
   /// Validation runs before any JSON is built. HMAC needs the settings.sP key, and every other
   /// algorithm needs a non-negative cert type plus both a cert and a subject. The signing input is
   /// exactly the two encoded parts as they appear in the token, and the signature passes through
   /// StringUtil.Ik.
   /// </summary>
   private string Build() {
      int certType = settings.sz();
      string cert = settings.sy();
      string certPassword = settings.jI();
      string certSubject = settings.jO();
      int algorithm = GetAlgorithmIndex(settings.sF());
      string hmacKey = settings.sP();
      switch (algorithm) {
        case 0:
        case 1:
        case 2:
          if (StringUtil.vO(hmacKey)) {
             throw ValidationHelper.q("OAuthException", "The OAuthJWTEncryptionKey must be specified when using an HMAC signature.");
          }
          break;
        default:
          if (certType < 0) {
            throw ValidationHelper.q("OAuthException", "The OAuthJWTCertType must be specified.");
          }
          if (StringUtil.vO(cert) || StringUtil.vO(certSubject)) {
            throw ValidationHelper.q("OAuthException", "The OAuthJWTCert and OAuthJWTCertSubject properties must be specified when using a signing certificate.");
          }
          break;
      }

      string encodedHeader = StringUtil.Ix(BuildHeader());
      string encodedClaims = StringUtil.Ix(BuildClaims());

      string signingInput = encodedHeader + "." + encodedClaims;

      byte[] signature = null;

      switch (algorithm) {
         case 3:
         case 4:
         case 5:
            signature = SignWithCertificate(signingInput, certType, cert, certPassword, certSubject, algorithm);
            break;
         case 6:
         case 7:
         case 8:
            signature = SignWithKeyStore(signingInput, certType, cert, certPassword, certSubject, algorithm);
            break;
         case 0:
         case 1:
         case 2:
            signature = SignWithHmac(signingInput, hmacKey, algorithm);
            break;
      }     

      string encodedSignature = StringUtil.Ik(signature);
      return encodedHeader + "." + encodedClaims + "." + encodedSignature;
   }

   private RequestSigner settings;

   /// <summary>
   /// Position in this array is the algorithm index used throughout the class.
   /// </summary>
   private static String[] SupportedAlgorithms = {"HS256", "HS384", "HS512",
                                "RS256", "RS384", "RS512", 
                                "ES256", "ES384", "ES512"};

}

}
