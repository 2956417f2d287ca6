using System;
using System.Collections.Generic;

namespace ApiDefinitions.Catalog
{
    /// <summary>
    /// Map of parameter names to attributes for each connection type.
    /// </summary>
    internal partial class EndpointCatalog
    {
        #region Mappings

        // Settings of each connection type, keyed by the upper-case type name.
        private static KeyedStore<string, KeyedStore<string, string>> settingsByType = null;

        // Attribute rows of each connection type, keyed by the upper-case type name.
        private static KeyedStore<string, List<string[]>> attributesByType = null;

        /// <summary>
        /// The settings of the loaded connection type.
        /// </summary>
        private KeyedStore<string, string> settings = null;

        /// <summary>
        /// The attribute rows of the loaded connection type.
        /// </summary>
        private List<string[]> attributes = null;

        /// <summary>
        /// Get a value based on a parameter name.
        /// </summary>
        /// <param name="param">The parameter name; matched case-insensitively.</param>
        /// <returns>null if not found.</returns>
        public String GetSetting(string param)
        {
            String result = null;
            // A null or empty name returns null without a lookup.
            if (!String.IsNullOrEmpty(param))
            {
                // Keys are stored upper-case, so the lookup is case-insensitive.
                String propname = param.ToUpper();
                if (settings.ContainsKey(propname))
                {
                    result = settings.p(propname);
                }
            }
            return result;
        }

        /// <summary>
        /// Get the attribute rows of the loaded connection type.
        /// </summary>
        /// <returns>The list of attribute rows.</returns>
        public List<String[]> GetRows()
        {
            return attributes;
        }

        /// <summary>
        /// Tells if a parameter name is supported in this dataset.
        /// </summary>
        /// <param name="param">String parameter name for lookup.</param>
        /// <returns>true if the parameter/property name exists in this object.</returns>
        public bool HasSetting(string param)
        {
            // A setting stored with a null value is reported as absent, the same as a missing one.
            return (GetSetting(param) != null);
        }

        /// <summary>
        /// Returns a copy of all values held by this object.
        /// </summary>
        /// <returns>String[] of values.</returns>
        public String[] GetValues()
        {
            RowReader reader = settings.V();
            String[] result = new String[settings.m()];
            int pos = 0;
            // pos advances once per value read, so the array must have room for every value the
            // reader yields.
            while (reader.Mu())
            {
                result[pos++] = (String)reader.vz();
            }
            return result;
        }

        /// <summary>
        /// Return an instance populated for the default connection type.
        /// </summary>
        /// <returns>A new instance.</returns>
        public static EndpointCatalog GetDefault()
        {
            // Load upper-cases the name, so this finds the type that Initialize registers as
            // "SAPCONCUR".
            return Load("SAPConcur");
        }

        /// <summary>
        /// Tells if a connection type is supported by this map.
        /// </summary>
        /// <param name="driverClassName">String connection type name for lookup.</param>
        /// <returns>true if the connection type exists in this object.</returns>
        public static bool Exists(string driverClassName)
        {
            string key = driverClassName.ToUpper();
            return settingsByType.ContainsKey(key);
        }

        /// <summary>
        /// Return an instance populated for the connection type.
        /// </summary>
        /// <returns>A new instance; left unpopulated if the type is not found.</returns>
        public static EndpointCatalog Load(string connectionType)
        {
            // Upper-casing matches the upper-case keys, so "sapconcur" and "SAPConcur" load the
            // same type.
            String key = connectionType.ToUpper();
            EndpointCatalog result = new EndpointCatalog();
            // For an unknown type, both settings and attributes stay null on the returned
            // instance.
            if (settingsByType.ContainsKey(key))
            {
                result.settings = settingsByType.p(key);
                result.attributes = attributesByType.p(key);
            }

            return result;
        }

        /// <summary>
        /// One time initialization of static tables.
        /// </summary>
        private static void Initialize()
        {
            List<string[]> attributes = new RowList<string[]>();
            // The list is registered before it is filled, so the rows AddEndpointDefinitions adds
            // go into the list stored for "SAPCONCUR".
            attributesByType.K("SAPConcur".ToUpper(), attributes);
            AddEndpointDefinitions(attributes);
        }
        #endregion
    }
}
