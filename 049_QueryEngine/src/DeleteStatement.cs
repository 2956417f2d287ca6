/*
 * Specializes the update pipeline for DELETE. It adds a capability check, lets a delete with no
 * condition be skipped by a setting, and supplies the target table and SQL text the batch logic
 * asks for. BuildInsertSelect produces a DELETE fed by a #Temp copy of the target table, while
 * BuildSelectSql yields a plain DELETE FROM.
 */
using System;

namespace QueryEngine {

  internal sealed class DeleteStatement : UpdateStatement {
    protected internal override void ValidateOperation() {
      base.ValidateOperation();

      if (isDisallowed && !connection.HasCapability(CacheOperationFlags.DeleteFlag) && m_cur.GetDeleteRowsStatement() != null) {
        throw ErrorFactory.Create("DeleteStatement",
          "The provider does not allow the \"{0}\" operation.", new object[] { "DELETE" });
      }
    }

    protected internal override int ResolveBatchMode(Context context, IQueryNode node) {
      // Batch mode 0 is returned only when the root has no condition and SkipUnfilteredDelete is
      // on (default false). Any other combination defers to the base choice.
      if ((m_cur.GetRoot().GetCondition() != null) || !connection.GetBool(SettingKey.SkipUnfilteredDelete, false)) {
        return base.ResolveBatchMode(context, node);
      }
      return 0;
    }

    protected internal override bool HasConnection() {
      return (m_cur != null) && (m_cur.GetDeleteRowsStatement() != null) && (m_cur.GetDeleteRowsStatement().GetQuery() != null);
    }

    protected internal override QueryField GetTransactionHandle() {
      QueryField tn = null;
      // Needs the delete statement and its query; otherwise returns null.
      if ((m_cur != null) && (m_cur.GetDeleteRowsStatement() != null) && (m_cur.GetDeleteRowsStatement().GetQuery() != null)) {
        ColumnSource target = m_cur.GetDeleteRowsStatement().GetQuery();
        tn = target.GetPrimaryField();
      }
      return tn;
    }

    /// <summary>
    /// The column list comes from the metadata display names. The source table keeps TableName's
    /// first two parts and appends #Temp to the last one, so Orders becomes Orders#Temp.
    /// </summary>
    protected internal override string BuildInsertSelect(ColumnList<ColumnBase> columns, ColumnMetadata[] metadata) {
      ColumnList<ColumnBase> cols = new ColumnList<ColumnBase>();
      foreach (ColumnMetadata column in metadata) {
        cols.Add(new ResultColumn(column.GetDisplayName()));
      }
      QueryBlock select = new QueryBlock((SqlDialect2)null);
      select.SetPrimaryField(new QueryField(TableName.GetSchemaName(), TableName.GetTableName(), TableName.GetColumnName() + "#Temp"));
      select.SetTableSources(cols);
      DeleteStatement2 delete = new DeleteStatement2((SqlDialect2)null);
      delete.SetPrimaryField(TableName);
      delete.SetQuery(select);

      FormulaPrinter printer = FormulaPrinter.Create();
      printer.Print(delete);
      string query = printer.GetText();
      return query;
    }

    protected internal override String BuildSelectSql(ColumnList<ColumnBase> columns) {
      FormulaPrinter printer = FormulaPrinter.Create();
      // The table name is formatted by the printer, so it is quoted by the printer's rules.
      String tableName = printer.FormatName(TableName);
      TextBuilder sql = new TextBuilder();
      sql.Append("DELETE FROM ").Append(tableName);
      String query = sql.ToString();
      return query;
    }

    protected internal override bool IsBulkInsertSupported() {
      // Bulk is used when the provider mode is General (case-insensitive) or when the supported
      // operations for the root include BULK_DELETE.
      bool useBulk = StringUtil.EqualsIgnoreCase("General", connection.GetString(SettingKey.ProviderMode)) ||
        StringUtil.ContainsToken(connection.GetSupportedOperations(m_cur.GetRoot()), "BULK_DELETE");
      return useBulk;
    }

    protected internal override int GetBatchSize() {
      int result = BatchSize;
      return result;
    }
  }

}
