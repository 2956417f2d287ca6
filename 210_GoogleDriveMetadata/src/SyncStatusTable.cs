/*
 * Reports replication status as the sys_syncstatus table. GetRows reads Query from the clause, and
 * GetSyncStatusRows walks the status entries, adding one row per entry with its source,
 * destination, query, times, status, info, affected rows and other text. Rows here are created by
 * uqM.D() and filled by column name, not by index.
 */
namespace GoogleDrive.Metadata
{
  sealed class SyncStatusTable : uuP
  {
    public static readonly int ReplicateIdIndex = 0;
    public static readonly int SourceIndex = 1;
    public static readonly int DestinationIndex = 2;
    public static readonly int QueryIndex = 3;
    public static readonly int LastModTimeIndex = 4;
    public static readonly int LastRunTimeIndex = 5;
    public static readonly int StatusIndex = 6;
    public static readonly int InfoIndex = 7;
    public static readonly int AffectedRowsIndex = 8;
    public static readonly int OtherIndex = 9;
    public SyncStatusTable() : base("sys_syncstatus")
    {
    }
    public override void BuildColumns()
    {
      // Ten columns with k empty, so dzo holds exactly the ten index positions.
      dzp = 10;
      k = new ujL[0];
      dzo = new ColumnInfo[dzp + k.Length];
      dzo[ReplicateIdIndex] = o(ReplicateIdIndex, "ReplicateId", 255);
      dzo[SourceIndex] = o(SourceIndex, "Source", 4000);
      dzo[DestinationIndex] = o(DestinationIndex, "Destination", 4000);
      dzo[QueryIndex] = o(QueryIndex, "Query", 4000);
      dzo[LastModTimeIndex] = rO(LastModTimeIndex, "LastModTime");
      dzo[LastRunTimeIndex] = rO(LastRunTimeIndex, "LastRunTime");
      dzo[StatusIndex] = o(StatusIndex, "Status", 255);
      dzo[InfoIndex] = o(InfoIndex, "Info", 255);
      dzo[AffectedRowsIndex] = rd(AffectedRowsIndex, "AffectedRows");
      dzo[OtherIndex] = o(OtherIndex, "Other", 4000);
      base.BuildColumns();
    }
    public override ChangeList<ChangeRow> GetRows(DatabaseConnection connection, ISqlClause clause, ExecutionOptions options)
    {
      FileConnection fileConnection = (FileConnection)((uuY)connection).Xc();
      string query = x(clause, "Query", options);
      ChangeList<ChangeRow> rows = GetSyncStatusRows(query, fileConnection);
      return rows;
    }
    private ChangeList<ChangeRow> GetSyncStatusRows(string query, FileConnection connection)
    {
      ChangeList<ChangeRow> rows = new ChangeList<ChangeRow>();
      ugO filter = null;
      // When BU holds for the query, no filter is built and null is passed to status.p.
      bool isEmpty = ConnectionStringUtil.BU(query);
      if (!isEmpty)
      {
        filter = QueryData.i(query).oI();
      }
      uIH status = uIH.p(connection, connection.yw());
      status.p(filter);
      // One row is added each time status.s() returns true.
      while (status.s())
      {
        ChangeRow row = uqM.D();
        row.BP("ReplicateId", status.p());
        row.BP("Source", status.l());
        row.BP("Destination", status.F());
        row.BP("Query", status.m());
        isEmpty = (status.j() == null);
        if (!isEmpty)
        {
          // Times are written in yyyy-MM-dd'T'HH:mm:ssZ form, or as null when the time is null;
          // isEmpty is reused for these null checks.
          row.BP("LastModTime", status.j().vJ("yyyy-MM-dd'T'HH:mm:ssZ"));
        }
        else
        {
          row.BP("LastModTime", ((string)(null)));
        }
        isEmpty = (status.Y() == null);
        if (!isEmpty)
        {
          row.BP("LastRunTime", status.Y().vJ("yyyy-MM-dd'T'HH:mm:ssZ"));
        }
        else
        {
          row.BP("LastRunTime", ((string)(null)));
        }
        row.BP("Status", status.D());
        row.BP("Info", status.H());
        // AffectedRows is converted to text with string.Concat.
        row.BP("AffectedRows", string.Concat(status.V()));
        row.BP("Other", status.A());
        rows.Add(row);
      }
      ChangeList<ChangeRow> result = rows;
      return result;
    }
  }
}
