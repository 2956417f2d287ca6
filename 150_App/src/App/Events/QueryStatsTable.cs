/*
 * Lists sys_querystats rows, one per Jer that JeS.x returns for the Id and ConnectionId values T
 * yields from the filter. Each Jer becomes a five-column record holding Id, Sql and a StartTime
 * text in yyyy-MM-dd HH:mm:ss form. IsRunning is stored as true or false text, and AffectedRows as
 * text.
 */
using System.Data.Common;




namespace App.Events {
  internal sealed class QueryStatsTable : JoA {

    public QueryStatsTable() : base("sys_querystats") {
    }

    public override void DefineColumns() {
      this.bsw = new ColumnDescriptor[5];
      this.bsw[QueryStatsTable.IdColumn] = i(QueryStatsTable.IdColumn, "Id", 255);
      this.bsw[QueryStatsTable.SqlColumn] = i(QueryStatsTable.SqlColumn, "Sql", 255);
      // StartTime, IsRunning and AffectedRows use l, D and C where the other columns use i.
      // CreateRow still writes text into all three.
      this.bsw[QueryStatsTable.StartTimeColumn] = l(QueryStatsTable.StartTimeColumn, "StartTime");
      this.bsw[QueryStatsTable.IsRunningColumn] = D(QueryStatsTable.IsRunningColumn, "IsRunning");
      this.bsw[QueryStatsTable.AffectedRowsColumn] = C(QueryStatsTable.AffectedRowsColumn, "AffectedRows");
      base.DefineColumns();
    }

    public override RecordList<qyA> GetRows(ConnectionHandle intf, JZW filter, CommandParameterSet info) {
      string queryId = T(filter, "Id", info);
      string connectionId = T(filter, "ConnectionId", info);

      return GetQueryStats(connectionId, queryId);
    }

    private RecordList<qyA> GetQueryStats(string connectionId, string queryId) {
      RecordList<qyA> list = new RecordList<qyA>();
      foreach (Jer qs in JeS.x(connectionId, queryId)) {
        list.Add(CreateRow(qs));
      }
      return list;
    }

    private qyA CreateRow(Jer qs) {
      // The column set and sr are rebuilt for every row rather than shared across the loop in
      // GetQueryStats.
      ColumnDescriptor[] cols = r(bsw, null);
      UserInputStore sr = T(cols);

      qeK rec = new qeK(cols.Length);
      rec.s(cols.Length);
      rec.n(QueryStatsTable.IdColumn, qs.w);
      rec.n(QueryStatsTable.SqlColumn, qs.P);
      // A null bum leaves StartTime null. Concatenating bun with an empty string stores
      // AffectedRows as text, e.g. 5 becomes "5".
      rec.n(QueryStatsTable.StartTimeColumn, qs.bum == null ? null : qs.bum.dp("yyyy-MM-dd HH:mm:ss"));
      rec.n(QueryStatsTable.IsRunningColumn, qs.B ? "true" : "false");
      rec.n(QueryStatsTable.AffectedRowsColumn, qs.bun + "");

      return new qyt(new qoy("", new qyn(false, sr, rec, null)), true);
    }

    public static readonly int IdColumn = 0;
    public static readonly int SqlColumn = 1;
    public static readonly int StartTimeColumn = 2;
    public static readonly int IsRunningColumn = 3;
    public static readonly int AffectedRowsColumn = 4;
  }
}
