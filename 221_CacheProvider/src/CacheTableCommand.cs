/*
 * Fills a cache table from the statement. PrepareCommand makes sure the parameter list e exists
 * and, when pZ says so, reparses c through the Sqlite dialect. RunCommand requires session.bkn,
 * creates the target table if missing, then runs an xLA filler between Df() and De(), logging the
 * query and message on failure. connection.n() runs in the outer finally whatever happens.
 */
using System;

namespace CacheProvider {
  internal class CacheTableCommand : CacheCommandBase {
    protected internal override void PrepareCommand() {
      if (this.e == null) {
        this.e = new EntityList<xqx>();
      }

      pZ checker = new pZ(this.N, this.e);
      if (checker.P(this.c)) {
        xKG dialect = xKG.u("Sqlite");
        this.c = SqlStatement.Q(dialect.Sa(this.c.Y()));
      }

      this.t = this.g();

      base.PrepareCommand();
    }

    protected internal override CommandResult RunCommand() {
      CacheSession session = this.N.xF();
      if (session.bkn == null) {
        throw ExceptionFactory.S("ExecutionException", "Cannot execute command: Cache has not been " +
                "configured.");
      }

      CacheConnection connection = session.bkn;
      connection.x();

      try {
        if (this.c.n() != null) {
          EnsureCacheTable(this.N, connection, this.t.L(), this.c.n().TU(), this.e);
        }

        xLA filler = new xLA(this.N, connection);
        try {
          filler.Df();
          CommandResult result = filler.e(new xqt(this.c, (int) this.D), this.e, this.B);
          return result;
        }
        catch (System.Exception ex) {
          this.N.vH("Executed query: " + this.c.Q() + ". ", 0);
          this.N.vH("Cache failed: " + StringUtil.gW(ex) + ".", 0);
          throw ProviderErrors.M(ex);
        }
        finally {
          filler.De();
        }
      }
      finally {
        connection.n();
      }
    }

    private static void EnsureCacheTable(ConnectionContext context, CacheConnection connection, string tableName, ExpressionList<ColumnNode> columns, EntityList<xqx> parameters) {
      // Creation is skipped when connection.j reports the table. With SQLServer2012CacheSchemaOnly
      // on, a CREATE TABLE is built from the columns; otherwise a CACHE SCHEMA ONLY query runs
      // through a jx command.
      if (!connection.j(tableName)) {
        xEb dialect = connection.t();

        if (ConnectorRegistry.ProviderSettings.j(SettingKey.SQLServer2012CacheSchemaOnly, false)) {
          ResponseTextWriter columnList = new ResponseTextWriter();
          for (int i = 0; i < columns.t(); i++) {
            ColumnNode column = columns.Y(i);
            // Only Selector columns are written, and the separator goes before every column but
            // the first, so two columns give "name1 type1, name2 type2".
            if (column is Selector) {
              TypedValue value = column.x();
              ValueKind kind = value.GetKind();

              string columnType;
              if (kind == ValueKind.Decimal) {
                columnType = dialect.F(8, -1, -1, -1);
              }
              else if (kind == ValueKind.Decimal) {
                columnType = dialect.F(6, -1, -1, -1);
              }
              else {
                columnType = dialect.F(16, ushort.MaxValue, -1, -1);
              }

              if (columnList.I() > 0) {
                columnList.Cl(", ");
              }
              columnList.Cl(dialect.d(column.u())).Cl(" ").Cl(columnType);
            }
          }

          ResponseTextWriter createSql = new ResponseTextWriter();
          createSql.Cl("CREATE TABLE ").Cl(dialect.d(tableName)).Cl(" (").Cl(columnList).Cl(")");
          connection.u(createSql.ToString(), new EntityList<xqx>());
        }
        else {
          // Closing brackets are doubled inside the brackets, so a table named a]b becomes [a]]b].
          string schemaSql = "CACHE SCHEMA ONLY SELECT * " + "FROM [" + (tableName == null ? null : tableName.Replace("]", "]]")) + "]";
          CommandBase command = new jx().N(context, 1, schemaSql);

          try {
            CommandResult result = command.DJ(null);
            result.sb();
          }
          finally {
            // Y(true) and command.d() run even when the schema query fails.
            connection.t().Y(true);
            command.d();
          }
        }
      }
    }
  }
}
