/*
 * Runs DROP TABLE through the provider's cursor path, after a check that refuses it when
 * disallowed without the DDL capability. When ResetCacheOnDdl is on, the cache is reset after
 * execution. A failure there is logged at level 3 and does not change the returned result.
 */
using System;

namespace QueryEngine {

    internal sealed class DropTableStatement : StatementBase
    {
    protected internal override DbConnection2 ExecuteQuery() {
      SessionContext context = new SessionContext(m_cur, commandOptions, null, null);
      BaseProvider provider = GetProvider();
      CurrentHandle = CreateCursorQuery(provider, context);
      DbConnection2 result = provider.ExecuteReader(CurrentHandle, parameters, behavior);
      bool resetCache = connection.GetBool(SettingKey.ResetCacheOnDdl, false);
      if (resetCache) {
        try {
          ResetCache();
        } catch(Exception e) { connection.Log("Resetting cache in DROP TABLE statement is failed. Error: " + StringUtil.GetExceptionMessage(e), 3, "META", "Cache "); }
      }
      return result;
    }

    protected internal override void ValidateOperation() {
      base.ValidateOperation();
      if (isDisallowed && !connection.HasCapability(CacheOperationFlags.DdlFlag)) {
        throw ErrorFactory.Create("DropTableStatement", "The provider does not allow the \"{0}\" operation.",
          new object[] { "DROP" });
      }
    }
  }
}
