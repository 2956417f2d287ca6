/*
 * Runs a COUNT(*) over a statement's FROM and WHERE parts to get a row count, and checks whether a
 * statement selects any column reference named in a given set.
 */
using System;

namespace ellalix
{
    internal sealed class QueryHelper
    {
        public static int GetRowCount(Connection connection, SqlStatement statement, bool enhanced, bool allowFiltering)
        {
            int count = 0;
            SelectStatement countQuery = new SelectStatement((ParseContext)null);
            NodeList<SqlColumn> columns = new NodeList<SqlColumn>();
            NodeList<SqlExpression> arguments = new NodeList<SqlExpression>();
            arguments.Add(new SqlStar());
            columns.Add(new SqlFunction("COUNT", "COUNT", arguments));
            countQuery.SetColumns(columns);
            // The count query reuses the original FROM and WHERE nodes, so nothing else from the
            // original statement is included.
            countQuery.SetFrom(statement.GetFrom());
            countQuery.SetWhere(statement.GetWhere());

            QueryReader reader = null;
            try
            {
                // Since the statement is never null here, ALLOW FILTERING is appended whenever
                // allowFiltering is set.
                string sql = QueryBuilder.BuildQuery(countQuery, null, enhanced, allowFiltering);
                reader = new QueryReader(connection, sql, false);
                if (reader.Read())
                {
                    // An empty result, an unparsable value or any exception, which the empty catch
                    // swallows, leaves the count at 0.
                    count = Utils.ParseInt(reader.GetValue(0).ToString(), 0);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (reader != null)
                {
                    try
                    {
                        // Close failures are ignored so that they cannot replace the count already
                        // read.
                        reader.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return count;
        }

        public static bool ContainsMappedColumn(NameSet names, QueryStatement statement)
        {
            foreach (SqlColumn column in statement.GetColumns())
            {
                if (column is SqlColumnRef && names.Contains(column.GetName()))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
