/*
 * Moves the sync status row for one query into the current status table, using the backup table to
 * pass rows between layouts. FindStatusTable works out a table's layout by matching its columns
 * against the provider prototypes. It returns a fresh accessor bound to that table, or null when
 * the table can't be read or matches none. RecordStatus handles three cases: the current table is
 * missing, it is on an older layout, or it is on the latest one. In each case it reads the row
 * from the backup table and hands it to WriteStatusRow, which creates any new table with the first
 * provider.
 */
using System;
using System.Windows.Forms;

namespace QueryEngine {
internal class StatusTableManager {
    private static String SYNC_STATUS_TABLE = "EVDEFEN_SYNC_STATUS";
    private static String SYNC_STATUS_TABLE_BACKUP =  "EVDEFEN_SYNC_STATUS_BACKUP";

    private DataConnection source;
    private BaseProvider dest;
    private QueryField syncStatusTable;
    private QueryField backupSyncStatusTable;
    private ConnectionOptions log;

    /// <summary>
    /// Both specs take the source connection's schema and catalog and differ only in table name.
    /// </summary>
    public StatusTableManager(DataConnection s, BaseProvider d, ConnectionOptions log) {
        source = s;
        this.log = log;
        dest = d;
        String schema = source.GetSchema();
        String catalog = source.GetCatalog();
        syncStatusTable = new QueryField(schema, catalog, SYNC_STATUS_TABLE);
        backupSyncStatusTable = new QueryField(schema, catalog, SYNC_STATUS_TABLE_BACKUP);
    }

    /// <summary>
    /// Returns 1 when a backup row was written into the current table, and 0 when there was no
    /// backup table or no matching row. Each failure is rethrown, wrapped with a message naming the
    /// step.
    /// </summary>
    public int RecordStatus(SqlCommand query, string destTable, string destSchema) {
        int affectedRows = 0;
        StatusTableAccessor syncTableType = FindStatusTable(syncStatusTable);

        // With no current table, the backup is the only place to read from. WriteStatusRow
        // receives null and so creates the table in the initial layout before inserting.
        if (syncTableType == null) {
            // Destination has no status table, use the backup instead (if it exists)
            StatusTableAccessor backupSyncTableType = FindStatusTable(backupSyncStatusTable);

            if (backupSyncTableType != null) {
                // Found the backup, which hopefully is an older version, 
                // convert to new
                TableRow row;
                try {
                    row = backupSyncTableType.QueryStatus(query, destTable, destSchema);
                }
                catch (System.Exception e) {
                    throw new System.Exception("Unable to query the status table.", e);
                }
                if (row != null) {
                    try {
                       affectedRows = WriteStatusRow(syncTableType, row, query, destTable, destSchema);
                    }
                    catch (System.Exception e) {
                        throw new System.Exception("Unable to update the '" + SYNC_STATUS_TABLE + "' table.", e);
                    }
                }
            }
        } else if (!syncTableType.IsLatestVersion()) {
            // Found the status, which is an older version, use it
            // convert to new
            StatusTableAccessor backupSyncTableType = FindStatusTable(backupSyncStatusTable);

            // Any existing backup is dropped first, so the backup name is free for the older table
            // being retired.
            if (backupSyncTableType != null) {
                backupSyncTableType.RemoveTable();
                backupSyncTableType = null;
            }
            try {
                // BackupStatusTable returns the old layout's accessor bound to the backup table,
                // which is queried next. Clearing syncTableType makes WriteStatusRow create a new
                // current table in the initial layout.
                backupSyncTableType = BackupStatusTable(syncTableType);
                syncTableType = null;  // its now the backup status table
                // Back up old, create new
            }
            catch (System.Exception e) {
                throw new System.Exception("Failed to backup the old status row.", e);
            }           

            TableRow row;
            try {
                row = backupSyncTableType.QueryStatus(query, destTable, destSchema);
            }
            catch (System.Exception e) {
                throw new System.Exception("Unable to query the status table.", e);
            }
            if (row != null) {
                try {
                    affectedRows = WriteStatusRow(syncTableType, row, query, destTable, destSchema);
                }
                catch (System.Exception e) {
                    throw new System.Exception("Unable to update the '" + SYNC_STATUS_TABLE + "' table.", e);
                }
            }
        } else {      
            // Table of the correct type exists    
            StatusTableAccessor backupSyncTableType = FindStatusTable(backupSyncStatusTable);

            // Even when the current layout is the latest, a leftover backup row for this query is
            // copied across. The current row is updated if one exists.
            if (backupSyncTableType != null) {
                TableRow row;
                try {
                    row = backupSyncTableType.QueryStatus(query, destTable, destSchema);
                }
                catch (System.Exception e) {
                    throw new System.Exception("Unable to query the status table.", e);
                }
                if (row != null) {
                    try {
                        affectedRows = WriteStatusRow(syncTableType, row, query, destTable, destSchema);
                    }
                    catch (System.Exception e) {
                        throw new System.Exception("Unable to update the '" + SYNC_STATUS_TABLE + "' table.", e);
                    }
                }
            }
        }
        return affectedRows;
    }

    /// <summary>
    /// True only when a current table exists and its layout is not the latest; a missing table does
    /// not count as needing an upgrade.
    /// </summary>
    public bool NeedsUpgrade() {
        StatusTableAccessor syncTableType = FindStatusTable(syncStatusTable);
        return syncTableType != null && !syncTableType.IsLatestVersion();
    }

    private StatusTableAccessor FindStatusTable(QueryField tableSpec) {
        ColumnMetadata[] status;
        try {
            // Any exception, including the one for a table that doesn't exist, is treated as not
            // found.
            status = dest.GetColumns(tableSpec.GetSchemaName(), tableSpec.GetTableName(), tableSpec.GetColumnName());
        } catch (System.Exception) {
            // This needs to be quiet, we don't know the table does not exist
            // until we try it.
            return null;
        }

        // Providers are tried in array order and the first match wins. The array instances are
        // only prototypes, so CreateForTable builds a new accessor bound to tableSpec.
        foreach (StatusTableAccessor type in statusTableProviders) {
            if (type.MatchesColumns(status)) {
                return type.CreateForTable(source, dest, tableSpec, log);
            }
        }
        return null;
    }

    private int WriteStatusRow(StatusTableAccessor syncTableType, TableRow srcTble, SqlCommand query, String destTable, String destSchema) {
        // A null accessor creates the table from the initial version and inserts. On the latest
        // layout, it updates or inserts depending on whether QueryStatus finds a row. Any other
        // layout throws.
        if (syncTableType == null) {
            // No current table, create it from the table we found
            syncTableType = GetInitialVersion().CreateForTable(source, dest, syncStatusTable, log);
            syncTableType.CreateTable();
            syncTableType.InsertStatus(srcTble);
        } else if (syncTableType.IsLatestVersion()) {
            if (syncTableType.QueryStatus(query, destTable, destSchema) != null) {
                syncTableType.UpdateStatus(srcTble);
            } else {
                syncTableType.InsertStatus(srcTble);
            }
        } else {
            // Exterme Debug case, should not happen
            throw new System.Exception("Internal error: The '" + SYNC_STATUS_TABLE + "' table is not the latest version.");
        }
        // Reached only after a write has been made, so the count returned here is always 1.
        return 1;
    }

    private StatusTableAccessor BackupStatusTable(StatusTableAccessor syncTableType) {
        if (syncTableType == null)  {
            throw new System.Exception("Internal error: The '" + SYNC_STATUS_TABLE + "' table does not exist.");
        }
        if (syncTableType.IsLatestVersion()) {
            throw new System.Exception("Internal error: The '" + SYNC_STATUS_TABLE + "' table is already the latest version.");
        }
        TableHelper.DeleteRecords(dest, syncStatusTable, backupSyncStatusTable);
        return syncTableType.CreateForTable(source, dest, backupSyncStatusTable, log);
    }

    /// <summary>
    /// StatusTableV1 and StatusTableV2 decide IsLatestVersion by comparing against this first
    /// entry.
    /// </summary>
    internal static StatusTableAccessor GetInitialVersion() {
        return statusTableProviders[0];
    }

    /// <summary>
    /// Order matters twice: FindStatusTable stops at the first match, and element 0 is the layout
    /// that every new status table gets.
    /// </summary>
    private static StatusTableAccessor[] statusTableProviders = {new ReplicationTable(), new QueryStatusTable(), new StatusTableV2(), new StatusTableV1()};
}
}
