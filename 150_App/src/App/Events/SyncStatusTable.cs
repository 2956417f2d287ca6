/*
 * Lists sys_syncstatus rows from a JKe created with the connection and its mX() value. GetRows
 * passes the Query value T yields from the filter. When gx does not hold for it, that text is
 * parsed with SqlParser.V and the Rg() result is handed to the JKe through H; otherwise H gets
 * null. Each time V() returns true, one record is built with ten fields set by name. Timestamps
 * become text in yyyy-MM-dd'T'HH:mm:ssZ form, and AffectedRows becomes text.
 */
using System.Data.Common;




namespace App.Events {
  internal sealed class SyncStatusTable : JoA {

    public SyncStatusTable() : base("sys_syncstatus") {
    }

    public override void DefineColumns() {
      // Source, Destination, Query and Other take 4000 characters. LastModTime and LastRunTime use
      // l, and AffectedRows uses C, where the rest use i.
      this.bsw = new ColumnDescriptor[10];
      this.bsw[SyncStatusTable.ReplicateIdColumn] = i(SyncStatusTable.ReplicateIdColumn, "ReplicateId", 255);
      this.bsw[SyncStatusTable.SourceColumn] = i(SyncStatusTable.SourceColumn, "Source", 4000);
      this.bsw[SyncStatusTable.DestinationColumn] = i(SyncStatusTable.DestinationColumn, "Destination", 4000);
      this.bsw[SyncStatusTable.QueryColumn] = i(SyncStatusTable.QueryColumn, "Query", 4000);
      this.bsw[SyncStatusTable.LastModTimeColumn] = l(SyncStatusTable.LastModTimeColumn, "LastModTime");
      this.bsw[SyncStatusTable.LastRunTimeColumn] = l(SyncStatusTable.LastRunTimeColumn, "LastRunTime");
      this.bsw[SyncStatusTable.StatusColumn] = i(SyncStatusTable.StatusColumn, "Status", 255);
      this.bsw[SyncStatusTable.InfoColumn] = i(SyncStatusTable.InfoColumn, "Info", 255);
      this.bsw[SyncStatusTable.AffectedRowsColumn] = C(SyncStatusTable.AffectedRowsColumn, "AffectedRows");
      this.bsw[SyncStatusTable.OtherColumn] = i(SyncStatusTable.OtherColumn, "Other", 4000);
      base.DefineColumns();
    }

    public override RecordList<qyA> GetRows(ConnectionHandle intf, JZW filter, CommandParameterSet info) {
      DataConnection sqlInterface = (DataConnection)((Jol)intf).WX();
      string queryStr = T(filter, "Query", info);

      return GetSyncStatuses(queryStr, sqlInterface);
    }

    private RecordList<qyA> GetSyncStatuses(string queryStr, DataConnection sqlInterface) {
      RecordList<qyA> list = new RecordList<qyA>();

      JZA query = null;
      if (!KeywordValidator.gx(queryStr)) {
        query = SqlParser.V(queryStr).Rg();
      }

      JKe statuses = JKe.H(sqlInterface, sqlInterface.mX());
      // H is called once, before the V() loop starts reading from the same JKe.
      statuses.H(query);

      while (statuses.V()) {
        // Unlike the other tables, records come from JfW.r() and are filled by column name through
        // qe. The names passed here repeat those given in DefineColumns.
        qyA rec = JfW.r();
        rec.qe("ReplicateId", statuses.C());
        rec.qe("Source", statuses.J());
        rec.qe("Destination", statuses.w());
        rec.qe("Query", statuses.P());
        // A null timestamp is stored as a null string instead of being formatted; LastRunTime
        // follows the same rule.
        if (statuses.m() != null) {
          rec.qe("LastModTime", statuses.m().dp("yyyy-MM-dd'T'HH:mm:ssZ"));
        } else {
          rec.qe("LastModTime", (string) null);
        }
        if (statuses.s() != null) {
          rec.qe("LastRunTime", statuses.s().dp("yyyy-MM-dd'T'HH:mm:ssZ"));
        } else {
          rec.qe("LastRunTime", (string) null);
        }
        rec.qe("Status", statuses.o());
        rec.qe("Info", statuses.Q());
        rec.qe("AffectedRows", statuses.l() + "");
        rec.qe("Other", statuses.K());
        list.Add(rec);
      }

      return list;
    }

    public static readonly int ReplicateIdColumn = 0;
    public static readonly int SourceColumn = 1;
    public static readonly int DestinationColumn = 2;
    public static readonly int QueryColumn = 3;
    public static readonly int LastModTimeColumn = 4;
    public static readonly int LastRunTimeColumn = 5;
    public static readonly int StatusColumn = 6;
    public static readonly int InfoColumn = 7;
    public static readonly int AffectedRowsColumn = 8;
    public static readonly int OtherColumn = 9;
  }

}
