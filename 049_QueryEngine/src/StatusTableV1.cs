/*
 * Maps a five-column status table layout onto the field names the status accessors share.
 * QueryStatus fetches the single row for a command's table and tags it with this accessor and the
 * command. GetFieldValue then takes each field from the stored values by position, or computes it
 * from the source connection and that command. This layout has no affected row count column, so
 * the count is parsed out of the Info text.
 */
using System;

namespace QueryEngine {

/// <summary>
/// Reads rows from the oldest layout of the sync status table, which
/// keeps the affected row count inside the info text.
/// </summary>
internal sealed class StatusTableV1 : StatusTableAccessor {
    private DataConnection source;
    private BaseProvider dest; 
    /// <summary>
    /// Column order fixes both the SELECT list built by JoinColumnNames and the Values indices used
    /// in GetFieldValue, from LastModTime at 1 to Info at 4. MatchesColumns compares only the count
    /// and the display names.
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
    };
    private QueryField statusTable;
    private ConnectionOptions log;

    public override bool IsLatestVersion() {
        // The class is sealed and the first provider is a ReplicationTable, so with the list as
        // declared this is false. The manager then treats such a table as needing migration.
        return StatusTableManager.GetInitialVersion() is StatusTableV1;
    }

    public override bool MatchesColumns(ColumnMetadata[] status) {
        // Five columns are required, so a six-column table never matches this layout.
        return ColumnsEqual(StatusColumns, status);
    }

    public override StatusTableAccessor CreateForTable(DataConnection source, BaseProvider dest, QueryField syncTable, ConnectionOptions log) {
        // Called on the prototype held by StatusTableManager. It returns a new instance bound to
        // the given connections and table, leaving the prototype's fields unset.
        StatusTableV1 type = new StatusTableV1();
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
        TableHelper.DropTableIfExists(dest, this.statusTable, false);
    }
   
    public override TableRow QueryStatus(SqlCommand query, string destTable, string destSchema) {
        // new mod, use a status row if found.
        string statusQuery = "SELECT {0} FROM {1} WHERE TableName = @p1";
        // {0} becomes the declared column names in order and {1} the table's qualified name. The
        // lookup value goes in separately as parameter @p1.
        string statusString = StringUtil.FormatMessage(statusQuery, new string[] {JoinColumnNames(StatusColumns), this.statusTable.GetQualifiedName()});

        DataValueCollection pkeySqlParam = new DataValueCollection();
        // @p1 is the name returned by query.GetTable().GetColumnName(), compared against
        // TableName.
        pkeySqlParam.Add(new DataValue("@p1", 16, query.GetTable().GetColumnName()));

        // Null means no matching row, which callers treat as nothing to migrate; QueryRow throws
        // if more than one row matches.
        object[] vals = QueryRow(dest, statusString, pkeySqlParam);
        if (vals != null) {
            TableRow foundRow = new TableRow(StatusColumns, vals);
            foundRow.SetOwner(this);
            // GetFieldValue later hashes and serializes the command stored here as the row's
            // context.
            foundRow.SetContext(query);
            return foundRow;
        }

        return null;
    }

    public override Object GetFieldValue(String name, TableRow row) {
        // Names are compared case-sensitively, and an unknown name throws. _id combines the
        // command hash with the source's settings key and settings hash rather than reading a
        // column.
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
            return  row.Values[2];            
        } else if (name.Equals("Status")) {
            return  row.Values[3];   
        } else if (name.Equals("Info")) {
            return  row.Values[4];
        } else if (name.Equals("AffectedRows")) {
            // Info text such as "Records affected: 42" yields 42.
            return ParseAffectedRows((string)row.Values[4]);            
        } else if (name.Equals("Other")) {
            return null;
        } else {
            throw new System.Exception("Unknown status table field.");
        }
    }

    private static int ParseAffectedRows(string info)
    {
        int rows = 0;
        if (info != null) {
            string records = "Records affected: ";
            // Only the first marker counts. A null Info, a missing marker or no digits after it
            // all give 0.
            int recIndex = info.IndexOf(records);
            if (recIndex > -1) {
                string digit = StringUtil2.ReadDigits(info, recIndex + records.Length);
                rows = StringUtil.ToInt(digit, 0);
            }
        }
        return rows;
    }    

    private static String SerializeQuery(SqlCommand query)
    {
        // Items are emptied on the clone, not on the row's command, before rendering and
        // ShortenLongQuery.
        SqlCommand clone = (SqlCommand)query.Clone();
        clone.SetItems(new ColumnList<IContextItem>());
        String queryXml = SyncStatusContext.ShortenLongQuery(SyncStatusContext.RenderCommand(clone));
        return queryXml;
    }
}
}
