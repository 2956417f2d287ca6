/*
 * Static helpers for cache tables reached through an NL connection: checking whether a table
 * exists by reading its column list, dropping a table, executing a statement built from two table
 * descriptions, selecting rows with an optional WHERE clause, and turning a column description
 * into a gIp. Statements are prepared with WA and executed with Wg, and the resulting reader and
 * statement are released in finally blocks where cleanup exceptions are swallowed. Table names in
 * hand-written SQL are rendered by a gIR instance cached in the static sqlBuilder field.
 */
using System;
using EvdeFen.Gaic.Buh;
using EvdeFen.Superjini.PHO;
using EvdeFen.Openjaw.WE.KGF.PhaCafe;
using EvdeFen.Dmbeh.KGF.Goph.KGPram.Pagoda.tl.dg;

namespace obdevan
{
    /// <summary>
    /// Collection of utility functions for the cache tables
    /// </summary>
    internal class CacheTableUtils
    {
        public static gIR sqlBuilder = null;

        /// <summary>
        /// Any exception from the column lookup, a null result or an empty column array all count
        /// as "table does not exist".
        /// </summary>
        public static bool TableExists(NL connection, gbJ table)
        {
            try {
                gKN[] columns = connection.A(table.K(), table.m(), table.l());
                return columns != null && columns.Length > 0;
            }
            catch (Exception) {
                return false;
            }
        }

        public static void DropTable(NL connection, gbJ table)
        {
            DropTable(connection, table, true);
        }

        /// <summary>
        /// With checkExists false the lookup is skipped and DROP TABLE is executed directly, so an
        /// exception from the execute still propagates after cleanup.
        /// </summary>
        public static void DropTable(NL connection, gbJ table, bool checkExists)
        {
            if (!checkExists || TableExists(connection, table)){
                ph statement = null;
                Tc reader = null;
                try{
                    string sql = "DROP TABLE " + GetSqlBuilder().MV(table);
                    statement = connection.WA(new gap(gbe.K(sql), 1));
                    reader = connection.Wg(statement, null, 2);
                }
                finally
                {
                    // Exceptions raised while closing are caught and dropped here, so they cannot
                    // replace an exception that is already propagating from the execute.
                    if (reader != null){
                        try{
                            reader.gH();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    if (statement != null){
                        try{
                            statement.io();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        public static void ExecuteTableStatement(NL connection, gbJ table, gbJ otherTable)
        {
            // This method builds its statement with a fresh gIR.t() instance instead of the cached
            // sqlBuilder.
            gIR builder = gIR.t();
            gph command = new gph((IN)null);
            command.RN(table);
            command.a(new gpm(otherTable.l()));
            ph statement = null;
            Tc reader = null;
            try{
                gap query = new gap(gbe.K(builder.Mw(command)), 1);
                statement = connection.WA(query);
                reader = connection.Wg(statement, null, 0);
            }
            finally{
                if (reader != null){
                    try{
                        reader.gH();
                    }
                    catch (Exception){
                    }
                }
                if (statement != null){
                    try{
                        statement.io();
                    }
                    catch (Exception){
                    }
                }
            }
        }

        public static Tc SelectRows(pN context, NL connection, gbJ table, string whereClause, gaF options)
        {
            string sql = "SELECT * FROM " + GetSqlBuilder().MV(table);
            // The where clause is appended as given, and a null or empty clause leaves the query
            // without a WHERE.
            if (whereClause != null && !whereClause.Equals("")){
                sql = sql + " WHERE " + whereClause;
            }
            ph statement = connection.WA(new gap(gbe.K(sql), 1));
            Tc reader;
            try{
                reader = connection.Wg(statement, options, 2);
            }
            finally{
                // The statement is released as soon as Wg returns or throws, while the returned
                // reader is left open for the caller to consume and release.
                statement.io();
            }
            return reader;
        }

        public static gIp CreateColumnInfo(gKN column)
        {
            int providerType = default;
            gIp info = new gIp();
            int dataType = column.d();
            // The name comes from NH() when that is not null and from e() otherwise.
            info.Y = column.NH() == null ? column.e() : column.NH();
            info.I = gWF.J(dataType);
            info.V = column.oe();
            info.S = column.ob();
            info.m = false;
            int typeValue;
            string providerTypeText;
            // The data type code selects which column value is stored in N. Codes 2, 7, 8, 10, 11,
            // 12 and 15 use a(), codes 5 and 6 use y(), and all other codes use v().
            switch (dataType)
            {
                case 2:
                case 7:
                case 8:
                case 10:
                case 11:
                case 12:
                case 15:
                    info.N = string.Concat(column.a());
                    break;
                case 5:
                case 6:
                    info.N = string.Concat(column.y());
                    break;
                default:
                    info.N = string.Concat(column.v());
                    break;
            }
            typeValue = column.y();
            // Only the value 255 is remapped. If the "ProviderType" property parses as 9 or 17,
            // the stored type becomes 4, for example y() = 255 with ProviderType "17" gives t =
            // "4". Any other provider type, or text that is not a number, keeps 255.
            if (typeValue == 255){
                providerTypeText = column.RV("ProviderType");
                if (!Lc.hh(providerTypeText) && int.TryParse(providerTypeText, out providerType)){
                    switch (providerType){
                        case 9:
                        case 17:
                            typeValue = 4;
                            break;
                    }
                }
            }
            info.t = string.Concat(typeValue);
            return info;
        }

        /// <summary>
        /// Creates the builder on first use and returns the same instance on every later call.
        /// </summary>
        private static gIR GetSqlBuilder(){
            gIR builder;
            if (sqlBuilder == null){
                sqlBuilder = gIR.t();
            }
            builder = sqlBuilder;
            return builder;
        }
    }
}
