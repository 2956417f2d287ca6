/*
 * Ties the AlloyDB source into the ProviderBase framework: one provider string serves as both the
 * provider name and the loader key, and a fixed data-access name is reported.
 */
using System;

namespace DataProviders
{
    internal class AlloyDbProvider : global::ProviderBase
    {
        public AlloyDbProvider(ConnectionProperties defn) : base(defn)
        {
        }

        protected internal override ProviderLoader CreateProviderInfo(String provider, String provider_version,
            TypeMap<String,String> options)
        {
            ProviderLoader _this = ProviderLoader.X("System.Data.CData.AlloyDB");
            return _this;
        }

        public override String GetProviderName()
        {
            return "System.Data.CData.AlloyDB";
        }
        
        /// <summary>
        /// Accepts a name only when KeywordValidator.uh is false for it and Qn matches either the
        /// short alias or the full provider string.
        /// </summary>
        public static bool IsAlloyDbName(String provider)
        {
            return ((!KeywordValidator.uh(provider))
                && (KeywordValidator.Qn(provider, "alloydb")
                    || KeywordValidator.Qn(provider, "System.Data.CData.AlloyDB")));
        }
        public override String GetDataAccessName()
        {
            return "CDATAAlloyDBDataAccess";
        }
    }
}
