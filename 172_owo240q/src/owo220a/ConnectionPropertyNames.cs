/*
 * Holds two public static arrays of setting names: connection settings such as url, account and
 * user, and "_persist_" names for values kept from a connection response. Handlers here use the
 * same names as literals, such as "_persist_sessiondatabase" and "_persist_sessionschema" as
 * fallbacks.
 */
namespace owo220a
{
    internal class ConnectionPropertyNames
    {
        // JDBC properties.
        public static string[] h = { "url", "account", "user", "warehouse", "database", "schema", "ignorecase", "rolename", "enablearrow" };
        // Snowflake Connection response properties.
        public static string[] n = { "_persist_mastervalidityinseconds", "_persist_sessiontoken", "_persist_mastertoken",
            "_persist_sessionwarehouse", "_persist_sessiondatabase", "_persist_sessionschema", "_persist_jdbc_treat_decimal_as_int",
            "_persist_client_timestamp_mapping", "_persist_client_binding_threshold", "_persist_hornorclientz2ntz", "_persist_timezone",
            "_persist_dateformat", "_persist_timeformat", "_persist_timestampformat", "_persist_timestampltzformat", "_persist_timestampntzformat",
            "_persist_timestamptzformat", "_persist_queryresultformat", "_persist_sessionidentifier"
        };
    }
}
