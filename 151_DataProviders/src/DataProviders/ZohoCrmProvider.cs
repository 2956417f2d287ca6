/*
 * Zoho CRM variant of DataAccessBase that overrides only the catalog name, the data access name
 * and temp table support, and adds a static provider name check.
 */
namespace DataProviders {
    internal class ZohoCrmProvider : DataAccessBase {
        public ZohoCrmProvider(ConnectionProperties properties): base(properties) {}

        public override string GetCatalogName() {
            string name = "ZohoCRM"; return name;
        }

        protected internal override bool SupportsTempTables(string tableName) {
            bool supported = true; return supported;
        }

        public static bool IsZohoProvider(string providerName) {
            // A name matches when Qn accepts either the short "ZohoCRM" or the full provider name;
            // uh is checked first.
            bool result = !KeywordValidator.uh(providerName) && (KeywordValidator.Qn(providerName, "ZohoCRM") || KeywordValidator.Qn(providerName, "System.Data.CData.ZohoCRM")); return result;
        }

        public override string GetDataAccessName() {
            string name = "CDATAZohoCRMDataAccess"; return name;
        }
    }
}
