/*
 * Runs CREATE, ALTER or DROP LOCAL VIEW through the provider. When the operation is disallowed and
 * the local-view DDL capability is missing, it refuses with an error naming the operation. The
 * name falls back to Unknown when no header matches or a drop targets another object type.
 */
using System;

namespace QueryEngine {

  internal sealed class UpdateViewStatement : StatementBase {
    protected internal override void ValidateOperation() {
      base.ValidateOperation();
      if (isDisallowed && !connection.HasCapability(CacheOperationFlags.LocalViewDdlFlag)) {
        String cmd = "Unknown";
        if (m_cur.GetCreViewHeader() != null) {
          cmd = "CREATE LOCAL VIEW";
        }
        else if (m_cur.GetAltViewHeader() != null) {
          cmd = "ALTER LOCAL VIEW";
        }
        else if (m_cur.GetDropHeader() != null) {
          DropStatement dropStatement = m_cur.GetDropHeader();
          // The object type is compared case-insensitively to LOCAL VIEW.
          if (StringUtil.EqualsIgnoreCase(dropStatement.GetObjectType(), "LOCAL VIEW")) {
            cmd = "DROP LOCAL VIEW";
          }
        }
        throw ErrorFactory.Create("UpdateViewStatement", "The provider does not allow the \"{0}\" operation.",
          new object[] { cmd });
      }
    }

    protected internal override DbConnection2 ExecuteQuery() {
      SessionContext context = new SessionContext(m_cur, commandOptions, null, null);
      BaseProvider provider = GetProvider();
      CurrentHandle = provider.CreateStatement(context);
      DbConnection2 result = provider.ExecuteReader(CurrentHandle, parameters, behavior);
      return result;
    }
  }
}
