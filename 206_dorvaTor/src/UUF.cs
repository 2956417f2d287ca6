/*
 * Describes and runs the deleted-rows operation. Ra returns its XML descriptor, with a required
 * connection input and parameters given either as param:* or as numbered paramname#, paramvalue#
 * and paramtype# inputs. YG passes itself, u and u.oD("connection") to Pr.v.
 */
namespace dorvaTor {
    class UUF : Fc, FS {
        public string Ra() {
            string feed = "<rsb:info desc='Gets deleted rows for a table.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name='param:*' desc='The parameters for the Query. It is not recommended to use this style of input for Java editions.'/> \r\n<input name='paramname#'  desc='The name of the parameter.'/> \r\n<input name='paramvalue#' desc='The value of the parameter.'/> \r\n<input name='paramtype#'  desc='The type of the parameter.'/><output name='*' desc='The results returned by the stored procedure.'/></rsb:info>";
            return feed;
        }

        public void YG(Ugx u) {
            Pr.v(this, u, u.oD("connection"));
        }
    }
}
