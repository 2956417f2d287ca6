/*
 * Describes and runs a stored procedure call. Ra returns a descriptor with required connection and
 * procedure inputs, plus parameters given as param:* or as numbered paramname#, paramvalue# and
 * paramtype# inputs. YG passes itself, u and u.oD("connection") to PU.r.
 */
namespace dorvaTor {
    class UUh : Fc, FS {
        public string Ra() {
            string feed = "<rsb:info desc='Execute a stored procedure.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name='param:*' desc='The parameters for the Query. It is not recommended to use this style of input for Java editions.'/> \r\n<input name='paramname#'  desc='The name of the parameter.'/> \r\n<input name='paramvalue#' desc='The value of the parameter.'/> \r\n<input name='paramtype#'  desc='The type of the parameter.'/><input name='procedure' desc='The name of the procedure to be executed.' req='true'/><output name='*' desc='The results returned by the stored procedure.'/></rsb:info>";
            return feed;
        }

        public void YG(Ugx u) {
            PU.r(this, u, u.oD("connection"));
        }
    }
}
