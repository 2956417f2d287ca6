/*
 * Rewrites a cached statement into a plain SELECT and hands it to a jb store. PrepareCommand must
 * run first: it creates the store, picks operationKind from the inner statement type and stores
 * the rewritten SQL in fillStatement. RunCommand then wraps fillStatement in a ProviderCommand and
 * passes it to the store's Y.
 */
namespace CacheProvider {
  internal sealed class CacheFillCommand : CommandBase {
    protected internal override void PrepareCommand() {
      // The store is created once per command, keyed by cachePrefix plus N.O(true), and reused on
      // later prepares.
      if (this.cacheStore == null) {
        this.cacheStore = jb.k(this.cachePrefix + this.N.O(true));
      }
      this.cacheStore.V(-1);

      KeyNode statement = c.Y();
      string sql = null;
      if (statement is xtC) {
        sql = ((xtC)statement).F();

        KeyNode inner = SqlStatement.Q(sql).Y();
        // For xiF the wrapped statement is used and its table name goes to the store; the SELECT
        // is built without a WHERE clause.
        if (inner is xiF) {
          inner = ((xiF)inner).LL();
          this.cacheStore.L(inner.Tb().L());
          this.operationKind = 0;
          sql = BuildSelect(inner, false, this.operationKind);
        }
        else if (inner is SelectQuery) {
          this.operationKind = 0;
          sql = BuildSelect(inner, true, this.operationKind);
        }
        else if (inner is UpdateStatement) {
          // Kinds set here are 0 for xiF and SELECT, 2 for UPDATE and 3 for INSERT; any other
          // shape throws below.
          this.operationKind = 2;
          sql = BuildSelect(inner, true, this.operationKind);
        }
        else if (inner is InsertStatement) {
          this.operationKind = 3;
          sql = BuildSelect(inner, true, this.operationKind);
        }
        else {
          throw new ConnectorException("QueryCacheStatement", "Not Implemented.");
        }
      }
      else {
        throw new ConnectorException("QueryCacheStatement", "Not Implemented.");
      }

      this.fillStatement = SqlStatement.Q(sql);
    }

    protected internal override CommandResult RunCommand() {

      CommandBase command = new ProviderCommand();
      command.c = this.fillStatement;
      command.N = this.N;
      command.D = 1;
      command.Ds(0);
      command.DD(base.e);

      CommandResult result = this.cacheStore.Y(this.operationKind, command);

      // A null store result becomes a zero-row result.
      return result != null ? result : new RowCountResult(0);
    }

    private string BuildSelect(KeyNode statement, bool includeWhere, int kind) {
      xKG dialect = xKG.u("Sqlite");
      Scope scope = statement.Tb();
      ResponseTextWriter sql = new ResponseTextWriter();
      ExpressionList<ColumnNode> columns = new ExpressionList<ColumnNode>();

      sql.Cl("SELECT ");
      // A lone * is expanded to real columns only for kind 0; for UPDATE and INSERT it falls to
      // the else branch and becomes a Selector by name.
      if (statement.TU().t() == 1 && statement.TU().Y(0) is WildcardSelector &&
          kind == 0) {
        ColumnDescriptor[] descriptors = this.N.U(scope.g(), scope.Y(), scope.L());
        foreach (ColumnDescriptor descriptor in descriptors) {
          ColumnNode column;
          // Columns where HH() is true or the IsPseudoColumn property reads true (default false)
          // are left out of the list.
          if (descriptor.HH() || StringUtil.a(descriptor.V("IsPseudoColumn"), false)) {
            continue;
          }
          column = new Selector(descriptor.F());
          columns.Add(column);
        }
      }
      else {
        using (EntityCursor<ColumnNode> cursor = statement.TU().j()) {
          while (cursor.MoveNext()) {
            ColumnNode item = cursor.Current;
            ColumnNode column;
            if (item is DisableRestriction) {
              // Example: a function column whose u() matches "ISNULL" is rebuilt as IFNULL with
              // the same arguments; other functions pass through unchanged.
              if (StringUtil.JF("ISNULL", item.u())) {
                column = new DisableRestriction("IFNULL", item.Y(),
                                    ((DisableRestriction)item).g());
              }
              else {
                column = item;
              }
            }
            else {
              column = new Selector(item.u());
            }
            columns.Add(column);
          }
        }
      }

      sql.Cl(dialect.Sv(columns));

      sql.Cl(" FROM ");
      sql.Cl(dialect.SG(new Scope(scope.L())));

      if (includeWhere) {
        string condition = dialect.SS(statement.Ti());
        // The WHERE keyword is written only when the dialect returns non-empty condition text.
        if (condition.Length > 0) {
          sql.Cl(" WHERE ");
          sql.Cl(condition);
        }
      }

      string text = sql.ToString();
      return text;
    }

    private SqlStatement fillStatement;
    private int operationKind;
    private jb cacheStore = null;
    private string cachePrefix = "LocalCache:";
  }
}
