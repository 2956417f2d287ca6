/*
 * Lists the connection's table type names as sys_tableTypes. Each table type name gets one row
 * tagged TABLE, and each view type name gets one row tagged VIEW. When the connection returns no
 * type set, the single defaults TABLE and VIEW are used, giving two rows. Columns are built
 * directly with uEg rather than through the helper calls the other tables use.
 */
using System;

namespace GoogleDrive.Metadata
{
  sealed class TableTypesTable : uuP
  {
    public static readonly int TableNameIndex = 0;
    public static readonly int TableTypeIndex = 1;
    public TableTypesTable() : base("sys_tableTypes")
    {
    }
    public override void BuildColumns()
    {
      dzp = 2;
      k = new ujL[0];
      dzo = new ColumnInfo[dzp + k.Length];
      // Both columns use the same literal name parts and sizes; each name passes through hz when
      // u.G is true and is used as it is otherwise. Name takes position 0 and Type position 1.
      dzo[TableNameIndex] = new uEg(TableNameIndex, ((!this.u.G) ? "EvdeFen" : ConnectionStringUtil.hz("EvdeFen")), ((!this.u.G) ? "GoogleDrive" : ConnectionStringUtil.hz("GoogleDrive")), ((!this.u.G) ? q : ConnectionStringUtil.hz(q)), ((!this.u.G) ? q : ConnectionStringUtil.hz(q)), ((!this.u.G) ? "Name" : ConnectionStringUtil.hz("Name")), ((!this.u.G) ? "Name" : ConnectionStringUtil.hz("Name")), 16, 0, 50, 0, 0, false, false, false, false, false, false, false, null, null, null);
      dzo[TableTypeIndex] = new uEg(TableTypeIndex, ((!this.u.G) ? "EvdeFen" : ConnectionStringUtil.hz("EvdeFen")), ((!this.u.G) ? "GoogleDrive" : ConnectionStringUtil.hz("GoogleDrive")), ((!this.u.G) ? q : ConnectionStringUtil.hz(q)), ((!this.u.G) ? q : ConnectionStringUtil.hz(q)), ((!this.u.G) ? "Type" : ConnectionStringUtil.hz("Type")), ((!this.u.G) ? "Type" : ConnectionStringUtil.hz("Type")), 16, 0, 50, 0, 0, false, false, false, false, false, false, false, null, null, null);
      base.BuildColumns();
    }
    public override ChangeList<ChangeRow> GetRows(DatabaseConnection connection, ISqlClause clause, ExecutionOptions options)
    {
      FileConnection fileConnection = (FileConnection)((uuY)connection).Xc();
      ufO tableTypes = fileConnection.kP();
      string[] tableNames;
      string[] viewNames;
      // With null tableTypes, the defaults are one TABLE name and one VIEW name.
      if (tableTypes != null)
      {
        tableNames = tableTypes.fk();
        viewNames = tableTypes.fI();
      }
      else
      {
        tableNames = new string[] { "TABLE" };
        viewNames = new string[] { "VIEW" };
      }
      ChangeList<ChangeRow> rows = new ChangeList<ChangeRow>();
      ChangeRow row;
      for (int i = 0; i < tableNames.Length; i++)
      {
        jXu values = new jXu(dzo.Length);
        // Values are appended in column order rather than set by index, so the name must be added
        // before the type tag.
        values.Add(tableNames[i]);
        values.Add("TABLE");
        row = new jYC(new jMI("", new jRt(false, t, values, (jXu)null)), true);
        rows.Add(row);
      }
      // View rows follow all table rows in the result.
      for (int i = 0; i < viewNames.Length; i++)
      {
        jXu values = new jXu(dzo.Length);
        values.Add(viewNames[i]);
        values.Add("VIEW");
        row = new jYC(new jMI("", new jRt(false, t, values, (jXu)null)), true);
        rows.Add(row);
      }
      ChangeList<ChangeRow> result = rows;
      return result;
    }
  }
}
