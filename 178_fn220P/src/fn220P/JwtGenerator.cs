/*
 * Builds a signed JWT from the settings in Iuw. It writes a header and a claims object as JSON
 * text, encodes each with fc.UH, signs "header.body" with a certificate from the configured store,
 * and joins the three parts with dots. Generate is the entry point, and each call uses a fresh
 * instance bound to one settings object. Only "RS256" is accepted, and a missing store, subject or
 * issuer raises an OAuth exception.
 */
using System;
using System.Runtime.CompilerServices;

namespace fn220P
{
    internal class JwtGenerator
    {
        private Iuw settings;

        private JwtGenerator(Iuw settings)
        {
            this.settings = settings;
        }

        public static string Generate(Iuw settings)
        {
            JwtGenerator generator = new JwtGenerator(settings);
            string token = generator.Build();
            return token;
        }

        /// <summary>
        /// Signs the data with the certificate from the configured store.
        /// </summary>
        /// <param name="data">Data to sign.</param>
        /// <param name="storeType">Certificate store type.</param>
        /// <param name="storePath">Certificate store path.</param>
        /// <param name="storePassword">Certificate store password.</param>
        /// <param name="subject">Certificate subject.</param>
        /// <returns>The signature.</returns>
        private byte[] Sign(string data, int storeType, string storePath, string storePassword, string subject)
        {
            Plf signer = new Plf((PlR)null, new object());
            signer.a(2);
            byte[] signature;
            // There are two ways to open the certificate. When fc.UY holds for the password (the
            // same test used here for missing values), an empty password is passed along with an
            // extra option string; otherwise the given password is used. The data is then fed to
            // the signer, and the signature bytes are returned.
            if (fc.UY(storePassword))
            {
                signer.e(storeType, storePath, "", subject, "UseInternalSecurityAPI=true");
            }
            else
            {
                signer.v(storeType, storePath, storePassword, subject);
            }

            signer.e(data);
            signer.d();
            signature = signer.H();
            return signature;
        }

        /// <summary>
        /// Returns the header of the JWT with the signature method set.
        /// </summary>
        /// <returns>JWT Header.</returns>
        private string BuildHeader()
        {
            // "typ" and "alg" are written first, then every custom header from settings.OK() in
            // iteration order.
            kqk json = new kqk();
            BeginObject(json);
            AppendValue(json, "typ", "JWT");
            AppendValue(json, "alg", settings.OZ());
            ktS headers = settings.OK();
            ktg keys = headers.m();
            while (keys.wk())
            {
                string key = keys.ww().ToString();
                AppendValue(json, key, headers.W(key));
            }

            string header = EndObject(json);
            return header;
        }

        /// <summary>Returns the body of the JWT with the Claim information appended.</summary>
        /// <returns>JWT Body</returns>
        private string BuildClaims()
        {
            kqk json = new kqk();
            BeginObject(json);
            int lifetime = settings.DO();
            System.DateTime epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            System.DateTime now = System.DateTime.Now.ToUniversalTime();
            // Whole seconds since the Unix epoch in UTC; a positive settings.Dn() replaces the
            // current time.
            long timestamp = (long)now.Subtract(epoch).TotalSeconds;
            if (settings.Dn() > 0L)
            {
                timestamp = settings.Dn();
            }

            // The issuer is the one claim that must be present; scope and audience are written
            // only when set.
            if (fc.UY(settings.OE()))
            {
                throw OAuthResources.CreateException("OAuthException", "The OAuth JWT Issuer, OAuth JWT Scope, OAuth JWT Audience properties must be specified.");
            }

            if (!fc.UY(settings.OM()))
            {
                AppendValue(json, "scope", settings.OM());
            }

            if (!fc.UY(settings.Op()))
            {
                AppendValue(json, "aud", settings.Op());
            }

            // Example: a timestamp of 1000 and a lifetime of 3600 give iat 1000 and exp 4600. If
            // nA() is set, its OAuthJWTIssuedAt and OAuthJWTExpiration entries go through fc.ww
            // with these numbers as the second argument.
            long issuedAt = timestamp;
            long expiration = timestamp + lifetime;
            if (settings.nA() != null)
            {
                issuedAt = fc.ww(settings.nA().fl("OAuthJWTIssuedAt"), issuedAt);
                expiration = fc.ww(settings.nA().fl("OAuthJWTExpiration"), expiration);
            }

            AppendValue(json, "iss", settings.OE());
            AppendValue(json, "iat", issuedAt);
            AppendValue(json, "exp", expiration);
            AppendValue(json, "sub", settings.Os());
            ktS claims = settings.Oj();
            ktg keys = claims.m();
            while (keys.wk())
            {
                string key = keys.ww().ToString();
                AppendValue(json, key, claims.W(key));
            }

            string body = EndObject(json);
            return body;
        }

        private void BeginObject(kqk json)
        {
            json.Tz("{");
        }

        /// <summary>
        /// Null values, and strings for which fc.UY holds, are skipped, so no key is written for
        /// them. Strings are quoted, booleans are written in lower case, and other values such as
        /// longs are written bare. Each value passes through fc.wn and is followed by a comma.
        /// </summary>
        private void AppendValue(kqk json, string name, object value)
        {
            if (value == null || (value is string && fc.UY(value.ToString())))
            {
                return; 
            }

            json.Tz("\"" + name + "\":");
            if (value is string)
            {
                json.Tz("\"");
            }

            if (value is bool)
            {
                json.Tz(fc.wn(value.ToString().ToLower(), false));
            }
            else
            {
                json.Tz(fc.wn(value.ToString(), false));
            }

            if (value is string)
            {
                json.Tz("\"");
            }

            json.Tz(",");
        }

        /// <summary>
        /// Example: with nothing appended, the text is just "{" and becomes "{}". Otherwise it ends
        /// in the comma left by the last AppendValue, which is cut before "}" is added.
        /// </summary>
        private string EndObject(kqk json)
        {
            string result;
            if (ktq.Rq(json, json.a() - 1).Equals(","))
            {
                json.s(json.a() - 1, json.a());
            }

            if (!ktq.Rq(json, json.a() - 1).Equals("}"))
            {
                json.Tz("}");
            }

            result = json.ToString();
            return result;
        }

        /// <summary>
        /// Prepares and returns the JWT.
        /// </summary>
        /// <returns>Prepared Signed JWT.</returns>
        private string Build()
        {
            // The store type must be positive and the store path and subject must be set; the
            // password may be empty because Sign handles that case.
            int storeType = settings.Dv();
            string storePath = settings.Dx();
            string storePassword = settings.DC();
            string subject = settings.DL();
            string algorithm = settings.OZ();
            if (fc.UY(storePath) || fc.UY(subject) || storeType <= 0)
            {
                throw OAuthResources.CreateException("OAuthException", "The OAuth JWT Store Path, OAuth JWT Store Password, OAuth JWT Scope properties must be specified.");
            }

            string header = fc.UH(BuildHeader());
            string body = fc.UH(BuildClaims());
            string signature;
            // Any algorithm other than exactly "RS256", including a missing one, is rejected, but
            // only after header and body are built.
            if (!fc.UY(algorithm) && algorithm.Equals("RS256"))
            {
                // The signature covers the encoded header and body joined by a dot; its bytes are
                // encoded with fc.UL, the same encoder PkceHelper uses for the challenge hash.
                signature = fc.UL(Sign(header + "." + body, storeType, storePath, storePassword, subject));
            }
            else
            {
                throw OAuthResources.CreateException("OAuthException", "Unknown JWT signature algorithm.");
            }

            string token = header + "." + body + "." + signature;
            return token;
        }
    }
}
