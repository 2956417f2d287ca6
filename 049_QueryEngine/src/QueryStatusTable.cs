/*
 * Reads sync status rows from a nine-column table keyed by rendered query text plus optional
 * source and destination values. CreateForTable returns an instance bound to a connection,
 * provider, table and options. On that instance, QueryStatus selects one matching row and wraps it
 * in a TableRow that points back to this accessor and carries the command. Field lookups on the
 * row return through GetFieldValue, which maps names to positions in Columns and derives _id and
 * ReplicateId from the command and connection settings instead of stored columns.
 */
namespace QueryEngine
{

    using System;
    internal sealed class QueryStatusTable : StatusTableAccessor
    {
        // Fields
        private static ColumnMetadata[] Columns = new ColumnMetadata[] { new ColumnMetadata(1, "", "", "", "", "Source", null, 0x10, 0xfa0, -1, -1, false, false, false, true, true, false, false, null, null, null), new ColumnMetadata(2, "", "", "", "", "Destination", null, 0x10, 0xfa0, -1, -1, false, false, false, true, true, false, false, null, null, null), new ColumnMetadata(3, "", "", "", "", "Query", null, 0x10, 0xfa0, -1, -1, false, false, false, true, true, false, false, null, null, null), new ColumnMetadata(4, "", "", "", "", "LastModTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null), new ColumnMetadata(5, "", "", "", "", "LastRunTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null), new ColumnMetadata(6, "", "", "", "", "Status", null, 0x10, 1, -1, -1, false, false, false, true, true, false, false, null, null, null), new ColumnMetadata(7, "", "", "", "", "Info", null, 0x10, 0xfa0, -1, -1, false, false, false, true, true, false, false, null, null, null), new ColumnMetadata(8, "", "", "", "", "AffectedRows", null, 11, 11, 10, 0, false, false, false, true, true, false, false, null, null, null), new ColumnMetadata(9, "", "", "", "", "Other", null, 0x10, 0xfa0, -1, -1, false, false, false, true, true, false, false, null, null, null) };
        private DataConnection connection;
        private BaseProvider provider;
        private ConnectionOptions options;
        private QueryField table;

        // Methods
        public override bool IsLatestVersion()
        {
            // True only while the manager's initial version object is itself a QueryStatusTable.
            return (StatusTableManager.GetInitialVersion() is QueryStatusTable);
        }

        public override bool MatchesColumns(ColumnMetadata[] columns) {
            return ColumnsEqual(Columns, columns);
        }

        public override StatusTableAccessor CreateForTable(DataConnection newConnection, BaseProvider newProvider, QueryField newTable, ConnectionOptions newOptions) {
            // Each call returns a new accessor holding the given connection, provider, table and
            // options. RemoveTable, QueryStatus and GetFieldValue read those fields, so they need
            // such a bound instance.
            return new QueryStatusTable { connection = newConnection, provider = newProvider, table = newTable, options = newOptions };
        }

        public override void RemoveTable() {
            TableHelper.DropTableIfExists(provider, table, false);
        }

        public override TableRow QueryStatus(SqlCommand command, string sourceValue, string destinationValue) {
            string cmdText = StringUtil.Format("SELECT {0} FROM {1}", new string[] { JoinColumnNames(Columns), table.GetQualifiedName() });
            DataValueCollection values = new DataValueCollection();
            // The Query column is matched against the rendered command text, not against the
            // command hash used by ReplicationTable.
            string replicateId = QueryStatusTable.GetQueryKey(command);
            string source = sourceValue;
            string destination = destinationValue;
            // There are three cases. With both source and destination, a row matches if its
            // Destination equals the destination or is NULL. With only a source, Destination must
            // be NULL. With no source, both columns must be NULL, and any destination given is
            // ignored. Example: a source "S" with a null destination binds only p1 and p2.
            if ((source != null) && (destination != null)) {
                cmdText = cmdText + " WHERE Query = @p1 AND Source = @p2 AND (Destination = @p3 OR Destination IS NULL)";
                values.Add(new DataValue("p1", 0x10, (object)replicateId));
                values.Add(new DataValue("p2", 0x10, (object)source));
                values.Add(new DataValue("p3", 0x10, (object)destination));
            } else if (source != null) {
                cmdText = cmdText + " WHERE Query = @p1 AND Source = @p2 AND Destination IS NULL";
                values.Add(new DataValue("p1", 0x10, (object)replicateId));
                values.Add(new DataValue("p2", 0x10, (object)source));
            } else {
                cmdText = cmdText + " WHERE Query = @p1 AND Source IS NULL AND Destination IS NULL";
                values.Add(new DataValue("p1", 0x10, (object)replicateId));
            }
            // A null record gives a null result. Otherwise the row gets this accessor as its
            // owner, so its GetValue calls resolve here. It also gets the command as context,
            // which GetFieldValue needs to compute _id and ReplicateId.
            object[] record = QueryRow(provider, cmdText, values);
            if (record != null) {
                TableRow row = new TableRow(Columns, record);
                row.SetOwner((StatusTableAccessor)this);
                row.SetContext(command);
                return row;
            }
            return null;
        }

        public override object GetFieldValue(string field, TableRow row) {
            // _id and ReplicateId are not stored in this table. Both are recomputed from the row's
            // command hash, and _id also uses the connection's settings key and settings hash.
            if (field.Equals("_id")) {
                string settingsKey = SyncStatusContext.BuildSettingsKey((IConnectionSettings)this.connection);
                string settingsHash = SyncStatusContext.ComputeSettingsHash((IConnectionSettings)this.connection);
                return SyncStatusContext.HashKey(SyncStatusContext.ComputeCommandHash(row.GetContext()), settingsKey, settingsHash);
            }
            if (field.Equals("ReplicateId")) {
                return SyncStatusContext.ComputeCommandHash(row.GetContext());
            }
            if (field.Equals("Source")) {
                return row.Values[0];
            }
            if (field.Equals("Destination")) {
                // A stored NULL destination is reported as the connection's settings hash instead
                // of null.
                if (row.Values[1] == null) {
                    return SyncStatusContext.ComputeSettingsHash((IConnectionSettings)this.connection);
                }
                return row.Values[1];
            }
            if (field.Equals("Query")) {
                return row.Values[2];
            }
            if (field.Equals("LastModTime")) {
                return row.Values[3];
            }
            if (field.Equals("LastRunTime")) {
                return row.Values[4];
            }
            if (field.Equals("Status")) {
                return row.Values[5];
            }
            if (field.Equals("Info")) {
                return row.Values[6];
            }
            if (field.Equals("AffectedRows")) {
                return row.Values[7];
            }
            // Names are compared with case-sensitive string.Equals, so anything not listed above,
            // including lower-case variants, throws.
            if (!field.Equals("Other")) {
                throw new Exception("Unknown status table field.");
            }
            return row.Values[8];
        }

        private static string GetQueryKey(SqlCommand command) {
            // The items are cleared on a clone before rendering, so the key reflects the command
            // without them. The rendered text then passes through ShortenLongQuery.
            SqlCommand copy = (SqlCommand)command.Clone();
            copy.SetItems(new ColumnList<IContextItem>());
            return SyncStatusContext.ShortenLongQuery(SyncStatusContext.RenderCommand(copy));
        }
    }
}
