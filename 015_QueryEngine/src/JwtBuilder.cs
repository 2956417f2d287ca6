/*
 * Builds a signed JSON Web Token from a JwtSettings object. CreateFromSettings makes a one-off
 * builder and calls Build, which checks the certificate settings, base64url-encodes a header and a
 * payload assembled as JSON text, signs header.payload with the certificate and joins the three
 * parts with dots. Header and payload share one property writer, which skips null and empty values
 * and leaves a trailing comma that CloseObject removes before closing the brace. The only
 * algorithm accepted is RS256; any other value, or an empty one, throws.
 */
namespace QueryEngine
{
    using System;
    using System.Security.Cryptography;
    internal class JwtBuilder
    {

        private JwtSettings settings;

        /// <summary>
        /// The constructor is private, so instances exist only inside CreateFromSettings, each
        /// bound to one settings object.
        /// </summary>
        private JwtBuilder(JwtSettings jwtSettings)
        {
            settings = jwtSettings;
        }

        public static string CreateFromSettings(JwtSettings jwtSettings)
        {
            JwtBuilder builder = new JwtBuilder(jwtSettings);
            string token = builder.Build();
            return token;
        }

        /// <summary>
        /// Signs the bytes of input with a signer keyed by the certificate type, store, password
        /// and subject, and returns the raw signature bytes, which Build then base64url-encodes.
        /// </summary>
        private byte[] Sign(string input, int certType, string certStore, string certPassword, string certSubject)
        {
            byte[] signature = null;
            HmacSigner signer = new HmacSigner(null, new object());
            signer.SetMode(2);
            signer.SetKey(new SigningParameters(certType, certStore, certPassword, certSubject));
            signer.Update(StringHelper.GetBytes(input));
            signer.ComputeSignature();
            signature = signer.GetSignature();
            byte[] result = signature;
            return result;
        }

        /// <summary>
        /// Writes typ as JWT and alg from the settings, then each extra header claim in the order
        /// the key enumerator yields them; an empty alg is left out by AppendProperty.
        /// </summary>
        private string BuildHeader()
        {
            TextBuilder builder = new TextBuilder();
            OpenObject(builder);
            this.AppendProperty(builder, "typ", "JWT");
            this.AppendProperty(builder, "alg", settings.GetAlgorithm());
            ConnectionParams claims = settings.GetHeaderClaims();
            IValueHolder keys = claims.GetKeys();
            while (keys.MoveNext())
            {
                string key = keys.GetCurrent().ToString();
                this.AppendProperty(builder, key, claims.Get(key));
            }
            string header;
            CloseObject(builder);
            header = builder.ToString();
            return header;
        }

        private string BuildPayload()
        {
            TextBuilder builder = new TextBuilder();
            OpenObject(builder);
            int lifetime = settings.GetExpiration();
            // The iat value is whole seconds since the Unix epoch in UTC, and the cast to long
            // drops the fraction.
            System.DateTime epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            System.DateTime now = System.DateTime.Now.ToUniversalTime();
            long issuedAt = (long)now.Subtract(epoch).TotalSeconds;
            ConnectionParams claims;
            IValueHolder keys;
            string key;
            string payload;
            {
                // The issuer is required, and a missing one throws; scope and audience are written
                // only when they are non-empty.
                bool check = !StringHelper.IsNullOrEmpty(settings.GetIssuer());
                if (!check)
                {
                    throw ExceptionFactory.Create("OAuthException", "The OAuth JWT Issuer, OAuth JWT Scope, OAuth JWT Audience properties must be specified.", new object[0]);
                }
                check = StringHelper.IsNullOrEmpty(settings.GetScope());
                if (!check)
                {
                    this.AppendProperty(builder, "scope", settings.GetScope());
                }
                check = StringHelper.IsNullOrEmpty(settings.GetAudience());
                if (!check)
                {
                    this.AppendProperty(builder, "aud", settings.GetAudience());
                }
                this.AppendProperty(builder, "iss", settings.GetIssuer());
                this.AppendProperty(builder, "iat", issuedAt);
                // The exp claim adds the configured lifetime in seconds to iat, so iat 1000 with a
                // lifetime of 3600 gives exp 4600.
                this.AppendProperty(builder, "exp", issuedAt + lifetime);
                // A null or empty subject is left out by AppendProperty and not written as an
                // empty string.
                this.AppendProperty(builder, "sub", settings.GetSubject());
                claims = settings.GetPayloadClaims();
                keys = claims.GetKeys();
                while (keys.MoveNext())
                {
                    key = keys.GetCurrent().ToString();
                    this.AppendProperty(builder, key, claims.Get(key));
                }
                CloseObject(builder);
                payload = builder.ToString();
                return payload;
            }
        }

        private void OpenObject(TextBuilder builder)
        {
            builder.Append("{");
        }

        /// <summary>
        /// Writes name:value followed by a comma, for any non-null value that is not an empty
        /// string. Strings are quoted, booleans are lowercased, other values use ToString, and all
        /// text passes through EscapeJson. For example, typ with JWT gives "typ":"JWT", and a bool
        /// true gives "flag":true, with a trailing comma.
        /// </summary>
        private void AppendProperty(TextBuilder builder, string name, object value)
        {
            bool check = value != null && (!(value is string) || !StringHelper.IsNullOrEmpty(value.ToString()));
            if (!check)
            {
                return;
            }
            builder.Append("\"" + name + "\":");
            check = !(value is string);
            if (!check)
            {
                builder.Append("\"");
            }
            check = !(value is bool);
            if (!check)
            {
                builder.Append(StringHelper.EscapeJson(value.ToString().ToLower(), false));
            }
            else
            {
                builder.Append(StringHelper.EscapeJson(value.ToString(), false));
            }
            check = !(value is string);
            if (!check)
            {
                builder.Append("\"");
            }
            builder.Append(",");
        }

        private string CloseObject(TextBuilder builder)
        {
            string result;
            // Drops the trailing comma left by the last AppendProperty call, then adds the closing
            // brace unless the text already ends with one.
            bool check = !TextUtil.CharAt(builder, builder.Length() - 1).Equals(",");
            if (!check)
            {
                builder.Remove(builder.Length() - 1, builder.Length());
            }
            check = TextUtil.CharAt(builder, builder.Length() - 1).Equals("}");
            if (!check)
            {
                builder.Append("}");
            }
            result = builder.ToString();
            return result;
        }

        private string Build()
        {
            int certType = settings.GetCertType();
            string certStore = settings.GetCertStore();
            string certPassword = settings.GetCertPassword();
            string certSubject = settings.GetCertSubject();
            string algorithm = settings.GetAlgorithm();
            string header;
            string payload;
            string signature;
            string token;
            // A certificate store, a subject and a positive certificate type are required before
            // any token text is built.
            bool check = !StringHelper.IsNullOrEmpty(certStore) && !StringHelper.IsNullOrEmpty(certSubject) && certType > 0;
            if (!check)
            {
                throw ExceptionFactory.Create("OAuthException", "The OAuth JWT Store Path, OAuth JWT Store Password, OAuth JWT Scope properties must be specified.", new object[0]);
            }
            header = StringHelper.Base64UrlEncodeString(BuildHeader());
            payload = StringHelper.Base64UrlEncodeString(BuildPayload());
            // Signing happens only when the algorithm is exactly RS256.
            check = StringHelper.IsNullOrEmpty(algorithm) || !algorithm.Equals("RS256");
            if (!check)
            {
                signature = StringHelper.Base64UrlEncode(Sign(header + "." + payload, certType, certStore, certPassword, certSubject));
            }
            else
            {
                throw ExceptionFactory.Create("OAuthException", "Unknown JWT signature algorithm.", new object[0]);
            }
            // Joins header, payload and signature with dots into the compact form
            // header.payload.signature.
            string[] parts = new string[5];
            parts[0] = header;
            parts[1] = ".";
            parts[2] = payload;
            parts[3] = ".";
            parts[4] = signature;
            token = string.Concat(parts);
            return token;
        }
    }
}
