/*
 * Describes and runs the column-listing operation. Ra returns a descriptor with required
 * connection and table inputs and a listpseudocolumns flag defaulting to FALSE. YG passes itself,
 * u and u.oD("connection") to PF.g.
 */
namespace dorvaTor {
    class UUc : Fc, FS {
        public string Ra() {
            string feed = "<rsb:info desc='Gets the column descriptor for the table specified. Uses the internal cache if applicable.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name=table desc='The table for which to list the columns.' req='true'/><input name=listpseudocolumns desc='Should be listing pseudo column?' value='TRUE, FALSE' def='FALSE'/><output name='*:*' desc='The column listing.'/></rsb:info>";
            return feed;
        }

        public void YG(Ugx u) {
            PF.g(this, u, u.oD("connection"));
        }
    }
}
