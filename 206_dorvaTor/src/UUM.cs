/*
 * Describes and runs the table-listing operation. Ra returns a descriptor with a required
 * connection and a tableorview choice of ALL, TABLES or VIEWS, defaulting to ALL. YG passes
 * itself, u and u.oD("connection") to Pc.v.
 */
namespace dorvaTor {
    class UUM : Fc, FS {
        public string Ra() {
            string feed = "<rsb:info desc='Gets the tables available in the provider.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name='tableorview' desc='The types (tables or views) that should be listed.' def='ALL' values='ALL, TABLES, VIEWS'/><output name='*:*' desc='The table listing.'/></rsb:info>";
            return feed;
        }

        public void YG(Ugx u) {
            Pc.v(this, u, u.oD("connection"));
        }
    }
}
