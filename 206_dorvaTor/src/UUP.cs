/*
 * Describes and runs the connection test. Ra returns a descriptor with a required connection
 * input, a failwitherror flag defaulting to true and a result output. YG passes itself, u and
 * u.oD("connection") to kM.j.
 */
namespace dorvaTor {
    class UUP : Fc, FS {
        public string Ra() {
            string feed = "<rsb:info desc='Tests the connection string parameter by attempting to establish a connection.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name=failwitherror desc='Whether or not the operation should throw an exception if attempt to connect fails.' def='true'/><output name='result' desc='True or False to indicate if the connection attempt succeded or failed.'/></rsb:info>";
            return feed;
        }

        public void YG(Ugx u) {
            kM.j(this, u, u.oD("connection"));
        }
    }
}
