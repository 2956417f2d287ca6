/*
 * Holds two static name tables that the static constructor fills once. g lists nine connection
 * setting names such as url, account, warehouse and rolename. q lists nineteen names, all with the
 * _persist_ prefix, for session tokens, session warehouse/database/schema, time zone, date and
 * time formats, and binding and result options.
 */
namespace owo230N {
internal class ConnectionPropertyNames {
    public static string[] g;
    public static string[] q;

    public ConnectionPropertyNames() 
    {
    }

    static ConnectionPropertyNames() {
        string[] values = new string[9];
        values[0] = "url";
        values[1] = "account";
        values[2] = "user";
        values[3] = "warehouse";
        values[4] = "database";
        values[5] = "schema";
        values[6] = "ignorecase";
        values[7] = "rolename";
        values[8] = "enablearrow";
        g = values;
        // The local is reused for the second table, but g already holds the first array, so
        // reassigning it leaves g unchanged.
        values = new string[19];
        values[0] = "_persist_mastervalidityinseconds";
        values[1] = "_persist_sessiontoken";
        values[2] = "_persist_mastertoken";
        values[3] = "_persist_sessionwarehouse";
        values[4] = "_persist_sessiondatabase";
        values[5] = "_persist_sessionschema";
        values[6] = "_persist_jdbc_treat_decimal_as_int";
        values[7] = "_persist_client_timestamp_mapping";
        values[8] = "_persist_client_binding_threshold";
        values[9] = "_persist_hornorclientz2ntz";
        values[10] = "_persist_timezone";
        values[11] = "_persist_dateformat";
        values[12] = "_persist_timeformat";
        values[13] = "_persist_timestampformat";
        values[14] = "_persist_timestampltzformat";
        values[15] = "_persist_timestampntzformat";
        values[16] = "_persist_timestamptzformat";
        values[17] = "_persist_queryresultformat";
        values[18] = "_persist_sessionidentifier";
        q = values;
    }
}
}
