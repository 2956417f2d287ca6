/*
 * Maps a six-column status table layout onto the shared status field names; this layout keeps the
 * affected row count in its own AffectedRows column. QueryStatus reads at most one row, keyed by
 * the command's table name, and tags it with this accessor and the command. GetFieldValue reads
 * stored fields by position and computes the identity fields from the source connection and that
 * command.
 */
using System;

namespace QueryEngine {

/// <summary>
/// Reads rows from an older layout of the sync status table, which
/// keeps the affected row count in its own column.
/// </summary>
internal sealed class StatusTableV2 : StatusTableAccessor {
    private DataConnection source;
    private BaseProvider dest; 
    /// <summary>
    /// AffectedRows is the sixth column, index 5 in Values. Because ColumnsEqual needs equal
    /// counts, this layout and the five-column one never match the same table.
    /// </summary>
    private static ColumnMetadata[] StatusColumns = {
        new ColumnMetadata(1, "", "", "", "", "TableName", null, 
                16, 250, -1, -1, false, false, false, true, true, false, false, 
                null, null, null),
        new ColumnMetadata(2, "", "", "", "", "LastModTime", null,
                6, 20, -1, -1, false, false, false, true, true, false, false, 
                null, null, null),
        new ColumnMetadata(3, "", "", "", "", "LastRunTime", null,
                6, 20, -1, -1, false, false, false, true, true, false, false, 
                null, null, null),
        new ColumnMetadata(4, "", "", "", "", "Status", null, 
                16, 1, -1, -1, false, false, false, true, true, false, false, 
                null, null, null),
        new ColumnMetadata(5, "", "", "", "", "Info", null, 
                16, 4000, -1, -1, false, false, false, true, true, false, false, 
                null, null, null),
        new ColumnMetadata(6, "", "", "", "", "AffectedRows", null, 
                11, 11, 10, 0, false, false, false, true, true, false, false, 
                null, null, null),
    };

    private QueryField statusTable;
    private ConnectionOptions log;

    public override bool IsLatestVersion() {
        // The class is sealed and ReplicationTable is first in the provider list, so this is false
        // as declared, and a table in this layout is backed up and migrated.
        return StatusTableManager.GetInitialVersion() is StatusTableV2;
    }

    public override  bool MatchesColumns(ColumnMetadata[] status) {
        return ColumnsEqual(StatusColumns, status);
    }

    /// <summary>
    /// Builds a bound instance from the prototype; the prototype's own fields stay unset.
    /// </summary>
    public override StatusTableAccessor CreateForTable(DataConnection source, BaseProvider dest, QueryField syncTable, ConnectionOptions log) {
        StatusTableV2 type = new StatusTableV2();
        type.source = source;
        type.dest = dest;
        type.statusTable = syncTable;
        type.log = log;
        return type;
    }

    /// <summary>
    /// Drops the status table. 
    /// </summary>
    public override void RemoveTable() {
        TableHelper.DropTableIfExists(this.dest, statusTable, false);
    }
   
    public override TableRow QueryStatus(SqlCommand query, string destTable, string destSchema) {
        // new mod, use a status row if found.
        string statsuQuery = "SELECT {0} FROM {1} WHERE TableName = @p1";
        // The SELECT lists the six columns in declared order, which matches the indices read in
        // GetFieldValue.
        string statusString = StringUtil.FormatMessage(statsuQuery, new string[] {JoinColumnNames(StatusColumns), statusTable.GetQualifiedName()});

        DataValueCollection pkeySqlParam = new DataValueCollection();
        // @p1 carries the name from query.GetTable().GetColumnName(), matched against TableName.
        pkeySqlParam.Add(new DataValue("@p1", 16, query.GetTable().GetColumnName()));

        // Null means no match; QueryRow throws when more than one row comes back.
        object[] vals = QueryRow(this.dest, statusString, pkeySqlParam);
        if (vals != null) {
            TableRow foundRow = new TableRow(StatusColumns, vals);
            foundRow.SetOwner(this);
            foundRow.SetContext(query);
            return foundRow;
        }

        return null;
    }

    public override Object GetFieldValue(String name, TableRow row) {
        // Dispatch is case-sensitive. _id, ReplicateId, Source, Destination and Query are derived
        // from the source and the row's command, not read from the table.
        if (name.Equals("_id")) {
           String cat = SyncStatusContext.BuildSettingsKey(source);
           String sch = SyncStatusContext.ComputeSettingsHash((IConnectionSettings)source);
           return  SyncStatusContext.HashKey(SyncStatusContext.ComputeCommandHash(row.GetContext()), cat, sch);
        } else if (name.Equals("ReplicateId")) {
            return SyncStatusContext.ComputeCommandHash(row.GetContext());
        } else if (name.Equals("Source")) {
            return SyncStatusContext.BuildSettingsKey(source);
        } else if (name.Equals("Destination")) {
            return SyncStatusContext.ComputeSettingsHash((IConnectionSettings)source);
        } else if (name.Equals("Query")) { 
            return SerializeQuery(row.GetContext());
        } else if (name.Equals("LastModTime")) {
            return row.Values[1];
        } else if (name.Equals("LastRunTime")) {
            return row.Values[2];
        } else if (name.Equals("Status")) {
            return row.Values[3];
        } else if (name.Equals("Info")) {
            return row.Values[4];
        } else if (name.Equals("AffectedRows")) {
            // Read straight from its own column, with no parsing of Info.
            return row.Values[5];
        } else if (name.Equals("Other")) {
            // This layout stores nothing for Other, so it reports null.
            return null;
        } else {
            throw new System.Exception("Unknown status table field.");
        }
    }

    private static String SerializeQuery(SqlCommand query) {
        // Items are emptied on the clone only; the result is rendered and then shortened by
        // ShortenLongQuery.
        SqlCommand clone = (SqlCommand)query.Clone();
        clone.SetItems(new ColumnList<IContextItem>());
        String queryXml = SyncStatusContext.ShortenLongQuery(SyncStatusContext.RenderCommand(clone));
        return queryXml;
    }
}
}
