/*
 * Lists query statistics as the sys_querystats table. GetRows reads Id and ConnectionId from the
 * clause and passes both to uIw.s, then CreateRow turns each returned entry into one row, in the
 * order of the returned array.
 */
namespace GoogleDrive.Metadata
{
  sealed class QueryStatsTable : uuP
  {
    public static readonly int IdIndex = 0;
    public static readonly int SqlIndex = 1;
    public static readonly int StartTimeIndex = 2;
    public static readonly int IsRunningIndex = 3;
    public static readonly int AffectedRowsIndex = 4;
    public QueryStatsTable() : base("sys_querystats")
    {
    }
    public override void BuildColumns()
    {
      // Five columns with k empty, so the index constants 0 to 4 fill dzo exactly.
      dzp = 5;
      k = new ujL[0];
      dzo = new ColumnInfo[dzp + k.Length];
      dzo[IdIndex] = o(IdIndex, "Id", 255);
      dzo[SqlIndex] = o(SqlIndex, "Sql", 255);
      dzo[StartTimeIndex] = rO(StartTimeIndex, "StartTime");
      dzo[IsRunningIndex] = rP(IsRunningIndex, "IsRunning");
      dzo[AffectedRowsIndex] = rd(AffectedRowsIndex, "AffectedRows");
      base.BuildColumns();
    }
    public override ChangeList<ChangeRow> GetRows(DatabaseConnection connection, ISqlClause clause, ExecutionOptions options)
    {
      string queryId = x(clause, "Id", options);
      string connectionId = x(clause, "ConnectionId", options);
      ChangeList<ChangeRow> rows = GetQueryStats(connectionId, queryId);
      return rows;
    }
    private ChangeList<ChangeRow> GetQueryStats(string connectionId, string queryId)
    {
      ChangeList<ChangeRow> rows = new ChangeList<ChangeRow>();
      uIa[] stats = uIw.s(connectionId, queryId);
      for (int i = 0; i < stats.Length; i++)
      {
        uIa stat = stats[i];
        rows.Add(this.CreateRow(stat));
      }
      ChangeList<ChangeRow> result = rows;
      return result;
    }
    private ChangeRow CreateRow(uIa stat)
    {
      jXu values = new jXu(dzo.Length);
      values.D(dzo.Length);
      values.V(IdIndex, stat.Q);
      values.V(SqlIndex, stat.e);
      // StartTime becomes yyyy-MM-dd HH:mm:ss text, or null when ebs is null.
      values.V(StartTimeIndex, ((stat.ebs == null) ? null : stat.ebs.vJ("yyyy-MM-dd HH:mm:ss")));
      // IsRunning is stored as the text true or false, and AffectedRows is stored as ebu converted
      // by string.Concat, so 12 becomes "12".
      values.V(IsRunningIndex, (stat.ebt ? "true" : "false"));
      values.V(AffectedRowsIndex, string.Concat(stat.ebu));
      ChangeRow row = new jYC(new jMI("", new jRt(false, base.t, values, (jXu)null)), true);
      return row;
    }
  }
}
