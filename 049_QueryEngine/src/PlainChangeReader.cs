/*
 * Builds the peek query that returns the xid and data of each change row for one table from a
 * logical replication slot, without commit timestamps. For test_decoding it filters rows by the
 * text prefix that comes before the table's changes. For wal2json it passes the table to the
 * plugin's 'add-tables' option. When a start LSN is given, only rows after it are returned, and
 * any other plugin raises a SinkException.
 */
namespace QueryEngine
{
    internal class PlainChangeReader : ReplicationReaderBase
    {
        public PlainChangeReader(ConnectionOptions2 database, string slotName, AdapterOptions adapterOptions) : base(database, slotName, adapterOptions)
        {
        }
        protected internal override string BuildChangeQuery(string slotName, QueryField table, string plugin, string startLsn)
        {
            bool flag = !StringUtil.Qn(plugin, "test_decoding");
            string query;
            if (flag == false)
            {
                // The prefix is compared with the start of test_decoding's data column, for
                // example "table public.orders: " when neither name needs quoting.
                string prefix = "table " + this.QuoteIdentifier(table.GetTableName()) + "." + this.QuoteIdentifier(table.GetColumnName()) + ": ";
                // When StringUtil.yv reports true for startLsn, the lsn filter is left out and the
                // query only filters on the prefix.
                flag = StringUtil.yv(startLsn);
                if (!flag)
                {
                    string[] values = new string[3];
                    // Each value goes through EscapeLiteral, which doubles single quotes, before
                    // StringUtil.mw places it at the matching {n} in the template.
                    values[0] = EscapeLiteral(slotName);
                    values[1] = EscapeLiteral(startLsn);
                    values[2] = EscapeLiteral(prefix);
                    query = StringUtil.mw("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL) where lsn > '{1}' and data like '{2}%'", values);
                }
                else
                {
                    string[] values = new string[2];
                    values[0] = EscapeLiteral(slotName);
                    values[1] = EscapeLiteral(prefix);
                    query = StringUtil.mw("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL) where data like '{1}%'", values);
                }
            }
            else
            {
                flag = !StringUtil.Qn(plugin, "wal2json");
                if (!flag)
                {
                    flag = StringUtil.yv(startLsn);
                    if (!flag)
                    {
                        string[] values = new string[3];
                        values[0] = EscapeLiteral(slotName);
                        // The 'add-tables' argument is built from the QueryField's table and
                        // column names joined by a dot.
                        values[1] = EscapeLiteral(table.GetTableName() + "." + table.GetColumnName());
                        values[2] = EscapeLiteral(startLsn);
                        query = StringUtil.mw("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'add-tables', '{1}') where lsn > '{2}'", values);
                    }
                    else
                    {
                        string[] values = new string[2];
                        values[0] = EscapeLiteral(slotName);
                        values[1] = EscapeLiteral(table.GetTableName() + "." + table.GetColumnName());
                        query = StringUtil.mw("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'add-tables', '{1}')", values);
                    }
                }
                else
                {
                    throw new SinkException("[PGSQL CDC]", "Unsupported decoding plugin: " + plugin);
                }
            }
            return query;
        }
    }
}
