/*
 * Sets connection.a().X from a probe of system_schema.tables. When the result, after q() is
 * called, is a CqX, Cassandra1 is chosen if connection.S() is below 2 and Cassandra2 otherwise.
 * Any other result gives Cassandra3.
 */
namespace rcp240Y
{
    internal sealed class COJ
    {
        private CXb connection;
        private static readonly string ProbeQuery = "SELECT * FROM system_schema.tables LIMIT 1";

	    public COJ(CXb connection)
	    {
	        this.connection = connection;
	    }

	    public void j()
	    {
	        Ciz result = this.connection.a(ProbeQuery);
	        result.q();
	        if (result is CqX)
	        {
	            if (this.connection.S() < 2)
	            {
	                this.connection.a().X = CXP.Cassandra1;
	                return;
	            }
	            this.connection.a().X = CXP.Cassandra2;
	            return;
	        }
	        this.connection.a().X = CXP.Cassandra3;
	    }
    }
}
