namespace App.Buffers {
    using System;

    /// <summary>
    /// Restful Query configuration
    /// </summary>
    internal class LookupResolver : ResolverBase {
        /// <summary>
        /// Columns to parameter mapping
        /// keyed by column name, value param name
        /// </summary>
        private KeyValueMap<string, string> parameterMap = null;

        /// <summary>
        /// Create a new restrict configuration.
        /// </summary>
        protected internal LookupResolver() {
            this.parameterMap = new KeyValueMap<string, string>();
        }

        /// <summary>
        /// Looks up a column 'name' for a particular query type.
        /// </summary>
        /// <param name="queryType">the query type</param>
        /// <param name="name">the column name</param>
        /// <returns>column or name mapped as a query parameter</returns>
        public string ResolveValue(string queryType, string name) {
            // The column name is returned unchanged unless the query type matches and the map
            // holds a non-empty parameter name for it.
            string result = name;
            // Calling Equals on queryType means a null query type throws instead of falling back
            // to the column name.
            if (queryType.Equals(ResourceLocale.t)) {
                string mapped = this.parameterMap.K(name);
                if (!StringHelper.Uh(mapped)) {
                    result = mapped;
                }
            }
            return (result);
        }

        /// <summary>
        /// May be updated to have persistent default settings
        /// </summary>
        public static LookupResolver Instance = new LookupResolver();
    }
}
