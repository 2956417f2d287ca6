/*
 * Lists the keyspaces of the connection, each as a GCq bound to the catalog given at construction.
 * The query follows connection.a().X, which COJ.j sets. Cassandra3 reads system_schema.keyspaces;
 * Cassandra1, Cassandra2 or any other value reads the legacy system.schema_keyspaces.
 */
namespace rcp240Y
{
    internal sealed class COb
    {
        private static readonly string LegacyKeyspacesQuery = "SELECT keyspace_name FROM system.schema_keyspaces";
        private static readonly string KeyspacesQuery = "SELECT keyspace_name FROM system_schema.keyspaces";
        private readonly CXb connection;
        private readonly string catalog;

	    public COb(CXb connection, string catalog)
	    {
	        this.connection = connection;
	        this.catalog = catalog;
	    }

        public GCq[] F()
        {
            string query;
            if (this.connection.a().X == CXP.Cassandra3)
            {
                query = KeyspacesQuery;
            }
            else
            {
                query = LegacyKeyspacesQuery;
            }
	        Cqi reader = new Cqi(this.connection, query, false);
			KJV<GCq> keyspaces = new KJV<GCq>();
	        checked
	        {
	            while (reader.lN())
	            {
	                string name = (string)reader.yi(0);
	                keyspaces.Add(new GCq(this.catalog, name, null));
	            }
	            reader.lt();
	            GCq[] result = keyspaces.j(typeof(GCq));
	            return result;
	        }
	    }
    }
}
