/*
 * Answers link, schema and procedure lookups from three static arrays and ignores every argument;
 * ConnectionChainFactory wraps its chain in this provider only while useCache is true, so the
 * arrays should be set before that.
 */
namespace JiraConnector {
    internal class CachedMetadataProvider : MetadataProvider {
        public static SchemaDescriptor[] schemas;

        public static SettingsSource[] links;

        public static ColumnMetadata[] procedures;

        public CachedMetadataProvider(ConnectionInfo a, DataAccessChain b) : base(a, b) { }

        public override SettingsSource[] GetLinks(string a, string b, string d, string[] e) {
            return links;
        }

        public override SchemaDescriptor[] GetSchemas(string a) {
            return schemas;
        }

        public override ColumnMetadata[] GetProcedures(string a, string b, string d, string e) {
            return procedures;
        }

        public static bool useCache = false;
    }
}
