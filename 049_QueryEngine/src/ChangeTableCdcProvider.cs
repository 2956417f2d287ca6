/*
 * Builds SQL over a capture instance's cdc change table that returns the start LSN as a 0x text
 * position column, a deleted flag and the captured columns, for changes after the start position
 * and up to the end position.
 */
namespace QueryEngine {
    /// <summary>
    /// Simple replication without audit column dialect for Microsoft SQL Server
    /// </summary>
    internal sealed class ChangeTableCdcProvider : CdcProviderBase {
        public ChangeTableCdcProvider(RealDbConnectionBase exec) : base(exec) { }

        protected internal override string BuildChangeQuery(ProviderOptions config, TypedList<string> src_columns, TypedList<string> pk_columns) {
            string table_name = BuildTableName(null, "cdc", config.GetTableName() + "_CT");

            string fmt = " from ";
            TextBuilder q = new TextBuilder();
            q.Append("select convert(varchar(32), __$start_lsn, 1) as ").Append("position").Append(", ");
            // Operation 1 (delete) gives 1; every other kept operation gives 0.
            q.Append("cast ((CASE __$operation WHEN 1 THEN 1 else 0 END) as BIT) as ").Append("_cdatasync_deleted").Append(", ");

            for (int i = 0; i < src_columns.CountItems(); i++) {
                q.Append(database.QuoteIdentifier(src_columns.GetAt(i)));
                if (i != src_columns.CountItems() - 1) q.Append(", ");
            }
            q.Append(fmt);

            // With index columns, ROW_NUMBER keeps only the newest change per key. Example: key 5
            // inserted at 0x10 and deleted at 0x20 yields just the 0x20 row, with the deleted flag
            // set.
            if (pk_columns != null && pk_columns.CountItems() > 0) {
                q.Append("(select *, ROW_NUMBER() over(partition by ");

                for (int i = 0; i < pk_columns.CountItems(); i++) {
                    q.Append(pk_columns.GetAt(i));
                    if (i != pk_columns.CountItems() - 1) q.Append(", ");
                }
                q.Append(" order by __$start_lsn desc, __$command_id desc) as lastIndex from ").Append(table_name);

                // exclude update before image operations (3)
                q.Append(" where __$operation != 3");
                // The start bound is exclusive and the end bound inclusive, so passing the last
                // returned position as the next start skips rows already read.
                if (!StringUtil.IsNullOrEmpty(config.GetDatabaseName())) {
                    q.Append(" and __$start_lsn > ").Append(config.GetDatabaseName());
                }
                if (!StringUtil.IsNullOrEmpty(config.GetSchemaName())) {
                    q.Append(" and __$start_lsn <= ").Append(config.GetSchemaName());
                }
                q.Append(") temp where temp.lastIndex = 1");
            } else {
                // Without index columns, every change in range comes back, one row per change.
                q.Append(table_name);

                // exclude update before image operations (3)
                q.Append(" where __$operation != 3");
                if (!StringUtil.IsNullOrEmpty(config.GetDatabaseName())) {
                    q.Append(" and __$start_lsn > ").Append(config.GetDatabaseName());
                }
                if (!StringUtil.IsNullOrEmpty(config.GetSchemaName())) {
                    q.Append(" and __$start_lsn <= ").Append(config.GetSchemaName());
                }
            }

            string result = q.ToString();

            return result;
        }
    }
}
