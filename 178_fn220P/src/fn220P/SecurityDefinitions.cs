/*
 * Holds up to seven security schemes, one per kind, and GetAll gathers the ones that are set into
 * a map keyed by Ioc. The setters here cover api key, basic, OAuth2, JWT bearer and mpic.
 */
namespace fn220P
{
    internal class SecurityDefinitions
    {
        private SecurityScheme apiKey;

        private SecurityScheme basic;

        private SecurityScheme oauth2;

        private SecurityScheme samlBearer;

        private SecurityScheme jwtBearer;

        private SecurityScheme mpic;

        private SecurityScheme oauthPkce;

        /// <summary>Gets the api key.</summary>
        /// <returns>the api key</returns>
        public SecurityScheme GetApiKey()
        {
            SecurityScheme result = apiKey;
            return result;
        }

        /// <summary>Sets the api key.</summary>
        /// <param name = "value">the new  key</param>
        public void SetApiKey(SecurityScheme value)
        {
            apiKey = value;
        }

        public void SetBasic(SecurityScheme value)
        {
            this.basic = value;
        }

        public void SetOAuth2(SecurityScheme value)
        {
            this.oauth2 = value;
        }

        public void SetJwtBearer(SecurityScheme value)
        {
            this.jwtBearer = value;
        }

        public void SetMpic(SecurityScheme value)
        {
            this.mpic = value;
        }

        /// <summary>
        /// Builds a new map on every call and adds an entry only for a non-null scheme. An instance
        /// with nothing set therefore yields an empty map rather than null, and changes to the
        /// returned map do not touch these fields.
        /// </summary>
        public kuf<Ioc, SecurityScheme> GetAll()
        {
            kuf<Ioc, SecurityScheme> schemes = new kuf<Ioc, SecurityScheme>();
            if (apiKey != null)
            {
                schemes.a(Ioc.ApiKey, apiKey);
            }

            if (this.basic != null)
            {
                schemes.a(Ioc.Basic, this.basic);
            }

            if (this.oauth2 != null)
            {
                schemes.a(Ioc.OAuth2, this.oauth2);
            }

            if (this.jwtBearer != null)
            {
                schemes.a(Ioc.JwtBearer, this.jwtBearer);
            }

            if (this.mpic != null)
            {
                schemes.a(Ioc.Mpic, this.mpic);
            }

            if (samlBearer != null)
            {
                schemes.a(Ioc.SamlBearer, samlBearer);
            }

            if (oauthPkce != null)
            {
                schemes.a(Ioc.OauthPkce, oauthPkce);
            }

            kuf<Ioc, SecurityScheme> result = schemes;
            return result;
        }

        /// <summary>Holds definable vendor extensions.</summary>
        private kuf<string, object> vendorExtensions = new kuf<string, object>();
    }
}
