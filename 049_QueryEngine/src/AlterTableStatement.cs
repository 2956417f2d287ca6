/*
 * Runs an ALTER statement through the provider's cursor path. It first refuses the operation when
 * it is disallowed and the connection lacks the DDL capability, then builds a cursor from the
 * current statement and hands it to the provider's reader.
 */
namespace QueryEngine {
    internal sealed class AlterTableStatement : StatementBase
    {
    protected internal override void ValidateOperation() {
      base.ValidateOperation();

      if (isDisallowed && !connection.HasCapability(CacheOperationFlags.DdlFlag)) {
        throw ErrorFactory.Create("AlterTableStatement", "The provider does not allow the \"{0}\" operation.",
          new object[] { "ALTER" });
      }
    }

    protected internal override DbConnection2 ExecuteQuery() {
      SessionContext context = new SessionContext(m_cur, commandOptions, null, null);
      BaseProvider provider = GetProvider();
      CurrentHandle = CreateCursorQuery(provider, context);
      DbConnection2 result = provider.ExecuteReader(CurrentHandle, parameters, behavior);
      return result;
    }
  }
}
