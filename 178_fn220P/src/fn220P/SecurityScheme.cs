namespace fn220P
{
    /// <summary>
    /// One security scheme entry. Parameters start as an empty list, while lookup and scopes stay
    /// null until set.
    /// </summary>
    internal class SecurityScheme
    {
        /// <summary>The lookup list.</summary>
        private kty<string> lookup;

        /// <summary>The security type.</summary>
        private string type;

        /// <summary>The in.</summary>
        private string @in;

        /// <summary>The scopes.</summary>
        private kuf<string, Scope> scopes;

        /// <summary>The flow.</summary>
        private string flow;

        public kty<string> GetLookup()
        {
            kty<string> result = lookup;
            return result;
        }

        public void SetLookup(kty<string> value)
        {
            lookup = value;
        }

        /// <summary>Sets the  type.</summary>
        /// <param name = "value">the new  type</param>
        public void SetType(string value)
        {
            this.type = value;
        }

        /// <summary>Sets the  in.</summary>
        /// <param name = "value">the new  in</param>
        public void SetIn(string value)
        {
            @in = value;
        }

        /// <summary>
        /// Parameters of the endpoint.
        /// </summary>
        /// <returns>the list of parameters</returns>
        public kty<IoI> GetParameters()
        {
            kty<IoI> result = this.parameters;
            return result;
        }

        /// <summary>Sets the parameters.</summary>
        /// <param name = "value">the list of parameters</param>
        public void SetParameters(kty<IoI> value)
        {
            // Replaces the list. After passing null, GetParameters returns null.
            this.parameters = value;
        }

        /// <summary>Scopes.</summary>
        /// <returns>the hash map</returns>
        public kuf<string, Scope> GetScopes()
        {
            kuf<string, Scope> result = scopes;
            return result;
        }

        /// <summary>Sets the scopes.</summary>
        /// <param name = "value">the scopes</param>
        public void SetScopes(kuf<string, Scope> value)
        {
            // Replaces the whole scope map. Null is stored as given.
            scopes = value;
        }

        /// <summary>Sets the flow.</summary>
        /// <param name = "value">the flow</param>
        public void SetFlow(string value)
        {
            flow = value;
        }

        /// <summary>Extensions.</summary>
        private kuf<string, object> vendorExtensions = new kuf<string, object>();

        /// <summary>List to hold parameters.</summary>
        private kty<IoI> parameters = new kty<IoI>();
    }
}
