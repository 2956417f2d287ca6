/*
 * Adapts the update pipeline for UPSERT. It binds and resolves the table name, checks the upsert
 * capability, and always returns batch mode 0. Bulk upsert is used only when BULK_UPSERT is among
 * the supported operations and the provider mode is not General. The key-filter, insert-select and
 * select SQL builders all return null.
 */
namespace QueryEngine {
  internal sealed class UpsertStatement : UpdateStatement {
    protected internal override void PrepareSelect() {
      Bind();

      // TableName is re-resolved only when ApplyColumnOptions returns true.
      if (ApplyColumnOptions()) {
        TableName = ResolveTableName();
      }
    }

    protected internal override void ValidateOperation() {
      base.ValidateOperation();

      if (isDisallowed && !connection.HasCapability(CacheOperationFlags.UpsertFlag) && m_cur.GetUpsertIntoStatement() != null) {
        throw ErrorFactory.Create("UpsertStatement",
          "The provider does not allow the \"{0}\" operation.", new object[] { "UPSERT" });
      }
    }

    protected internal override bool IsBulkInsertSupported() {
      return (StringUtil.ContainsToken(connection.GetSupportedOperations(m_cur.GetRoot()), "BULK_UPSERT") && !StringUtil.EqualsIgnoreCase("General", connection.GetString(SettingKey.ProviderMode)));
    }

    protected internal override int ResolveBatchMode(Context context, IQueryNode node) {
      return 0;
    }

    protected internal override bool HasConnection() {
      return (m_cur != null) && (m_cur.GetUpsertIntoStatement() != null) && (m_cur.GetUpsertIntoStatement().GetTarget() != null);
    }

    protected internal override QueryField GetTransactionHandle() {
      QueryField tn = null;
      // Returns null when the upsert statement or its target is missing, and otherwise the
      // target's primary field.
      if ((m_cur != null) && (m_cur.GetUpsertIntoStatement() != null) && (m_cur.GetUpsertIntoStatement().GetTarget() != null)) {
        ColumnSource target = m_cur.GetUpsertIntoStatement().GetTarget();
        tn = target.GetPrimaryField();
      }
      return tn;
    }

    protected internal override string BuildKeyFilterSql(ColumnList<ColumnBase> columns) {
      return null;
    }
    protected internal override string BuildInsertSelect(ColumnList<ColumnBase> columns, ColumnMetadata[] metadata) {
      return null;
    }
    protected internal override string BuildSelectSql(ColumnList<ColumnBase> columns) {
      return null;
    }
  }


}
