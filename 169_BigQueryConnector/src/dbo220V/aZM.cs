/*
 * Turns parsed SQL statements into BigQuery query text and decides whether a select can be pushed
 * down as it stands. Settings stored through the one-letter setters shape every later call. k
 * builds query text in one of three ways: through the esw builder when UseLegacySQL is off, by
 * rebuilding the tree with RewriteSelect for the aZp builder otherwise, or by binding parameters
 * into raw text in passthrough mode. w builds write text through esk. After a non-legacy build,
 * the parameter names and the column and table mappings it produced are kept for the w(), c() and
 * A() getters. c and A write per-column query metadata by walking the select's tables with r, b,
 * CollectColumns and AddTableColumns, and AddTableColumns needs the provider given to U(wMk).
 */
using System;
using System.Windows.Forms;

#pragma warning disable
namespace dbo220V
{
  internal class aZM : Mb
  {
    /// <summary>
    /// Keyed by lower-cased table name, matching the ToLower() applied before each lookup in this
    /// class.
    /// </summary>
    private kCw<string, dd> tableSchemas;
    /// <summary>
    /// Bound into passthrough text by ess, and handed to aZs.e when an insert reads from a source
    /// accepted by aZx.l.
    /// </summary>
    private wpw parameters;
    private bool queryPassthrough;
    /// <summary>
    /// When true, QualifyField leaves every field name without a table prefix.
    /// </summary>
    private bool skipTableQualifier;
    /// <summary>
    /// Any value above zero makes N refuse pushdown; the value is also handed to the esw builder in
    /// k.
    /// </summary>
    private int maxRows = 0;
    private string projectId;
    private string datasetId;
    /// <summary>
    /// This field and the two mapping fields below hold what the last non-legacy build in k
    /// produced, set to null when empty; legacy and passthrough builds leave them as they were.
    /// </summary>
    private wia<string> parameterNames;
    private kCw<string, string> columnMappings;
    private kCw<string, string> tableMappings;
    /// <summary>
    /// Supplies table columns to AddTableColumns and, when set, is given to the esw builder.
    /// </summary>
    private wMk metadataProvider;
    /// <summary>
    /// Read by IsPushableColumn and passed to both the esw and esk builders.
    /// </summary>
    private bool requirePartitionFilter;

    /// <summary>
    /// Null until k has run its non-legacy path, and null again when that build found no parameter
    /// names.
    /// </summary>
    public wia<string> w()
    {
      wia<string> _result = parameterNames;
      return _result;
    }

    public kCw<string, string> c()
    {
      kCw<string, string> _result = columnMappings;
      return _result;
    }

    public kCw<string, string> A()
    {
      kCw<string, string> _result = tableMappings;
      return _result;
    }

    public void w(bool value)
    {
      queryPassthrough = value;
    }

    public void c(kCw<string, dd> value)
    {
      tableSchemas = value;
    }

    public void A(string value)
    {
      projectId = value;
    }

    public void l(string value)
    {
      datasetId = value;
    }

    public void v(wpw value)
    {
      parameters = value;
    }

    public void f(bool value)
    {
      skipTableQualifier = value;
    }

    public void k(bool value)
    {
      requirePartitionFilter = value;
    }

    /// <summary>
    /// Zero, the default, leaves N free to accept pushdown; see the first check there.
    /// </summary>
    public void G(int value)
    {
      maxRows = value;
    }

    /// <summary>
    /// Checks one schema column in a fixed order. First it rejects the exact upper-case names
    /// _PARTITIONTIME and _PARTITIONDATE. Next it rejects columns whose other:partitionFilterReq
    /// value passes Uv.Cj while requirePartitionFilter is on. Then, when aggregates are not
    /// allowed, it rejects columns whose other:aggregate value passes Uv.Cj. A column that survives
    /// all three is decided by aZj.k on the upper-cased result of Uv.Cs over other:tableType and
    /// TABLE.
    /// </summary>
    private bool IsPushableColumn(wxa column, bool allowAggregates)
    {
      string name = column.x();
      if (name.Equals("_PARTITIONTIME") || name.Equals("_PARTITIONDATE"))
      {
        return false;
      }
      if (requirePartitionFilter && Uv.Cj(column.hh("other:partitionFilterReq"), false))
      {
        return false;
      }
      if (!allowAggregates)
      {
        string aggregate = column.hh("other:aggregate");
        if (Uv.Cj(aggregate, false))
        {
          return false;
        }
      }
      string tableType = Uv.Cs(column.hh("other:tableType"), "TABLE").ToUpper();
      return aZj.k(tableType);
    }

    public void U(wMk value)
    {
      metadataProvider = value;
    }

    /// <summary>
    /// Returns true only for a plain single-table select. Any of these refuses it: a positive
    /// maxRows, a non-wjb query, a non-null hz(), G() or x(), a true dL() or w(), a non-empty dg()
    /// or ds(), more than one entry in A(), or a FROM table that is null or has S(), c(), v() or
    /// k() set. The l() test depends on allowAggregates.
    /// </summary>
    public bool N(wjl statement, bool allowAggregates)
    {
      if (maxRows > 0)
      {
        return false;
      }
      wtq query = statement.M();
      if (!(query is wjb))
      {
        return false;
      }
      wjb select = (wjb)query;
      if (select.hz() != null)
      {
        return false;
      }
      if (select.dL())
      {
        return false;
      }
      if (select.w())
      {
        return false;
      }
      if (select.dg().p() > 0)
      {
        return false;
      }
      if (select.G() != null)
      {
        return false;
      }
      if (select.ds().p() > 0)
      {
        return false;
      }
      if (select.A().p() > 1)
      {
        return false;
      }
      if (select.x() != null)
      {
        return false;
      }
      wjq from = select.hT();
      if (from == null)
      {
        return false;
      }
      if (from.S() != null)
      {
        return false;
      }
      if (from.c() != null)
      {
        return false;
      }
      if (from.v() != null)
      {
        return false;
      }
      if (from.k() != null)
      {
        return false;
      }
      // With aggregates allowed, an l() is tolerated unless t() is -1; without them, any l()
      // refuses pushdown.
      if (allowAggregates)
      {
        if (select.l() != null && select.t() == -1)
        {
          return false;
        }
      }
      else if (select.l() != null)
      {
        return false;
      }
      // A table with no stored schema needs no column checks and is accepted.
      dd schema = tableSchemas.w(query.S().ToLower());
      if (schema == null)
      {
        return true;
      }
      wbw<wbF> columns = select.hX();
      // The column list must match the schema in count or be a single star. With a three-column
      // schema, three plain fields or one star pass the count test, but two fields fail it.
      bool sameCount = columns.p() == schema.w();
      bool isStar = columns.p() == 1 && (columns.PP(0) is wvH);
      if (!sameCount && !isStar)
      {
        return false;
      }
      if (!isStar)
      {
        // Every listed column must be a wRk that is not the wvH star and has no alias (dd()
        // false), and its schema entry must pass IsPushableColumn.
        for (int i = 0; i < columns.p(); i++)
        {
          wbF column = columns.PP(i);
          if (!(column is wRk))
          {
            return false;
          }
          if (column is wvH)
          {
            return false;
          }
          if (column.dd())
          {
            return false;
          }
          wxa schemaColumn = schema.w(column.x());
          if (!IsPushableColumn(schemaColumn, allowAggregates))
          {
            return false;
          }
        }
      }
      else
      {
        // A star stands for the whole schema, so every schema column must pass.
        for (int i = 0; i < schema.w(); i++)
        {
          wxa schemaColumn = schema.I(i);
          if (!IsPushableColumn(schemaColumn, allowAggregates))
          {
            return false;
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Produces the query text. Settings are read from the connection, the schema-only filter is
    /// applied when behavior asks for it, and then one of the three paths named in the opening
    /// runs. The tree work uses the object returned by hK(), while the passthrough target check
    /// reads the statement that was passed in.
    /// </summary>
    public string k(vw conn, wjl statement, kCw<string, string> options, int behavior, bool alternateMode)
    {
      bool useLegacySql = conn.BL("UseLegacySQL", true);
      wjl copy = (wjl)statement.hK();
      wtq query = copy.M();
      // When schemaOnly holds and the query is a wji, the 0 = 1 condition is set before either
      // builder sees the tree, so the text still names its columns but matches no rows.
      bool schemaOnly = yb.l(behavior);
      string result;
      if (schemaOnly && query is wji)
      {
        query = ApplySchemaOnlyFilter((wji)query);
      }
      if (!queryPassthrough)
      {
        try
        {
          if (!useLegacySql)
          {
            // The cast to wji means the non-legacy path needs a wji query here.
            query = aZd.l((wji)query);
            esw builder = new esw(wtx.p(new ann()));
            if (metadataProvider != null)
            {
              builder.D(metadataProvider);
            }
            builder.p(projectId);
            builder.U(datasetId);
            builder.I(tableSchemas);
            builder.c(schemaOnly);
            builder.H(requirePartitionFilter);
            builder.G(maxRows);
            if (alternateMode)
            {
              builder.A(false);
            }
            builder.E(query);
            result = builder.M();
            // A zero hm() or c() is turned into null, so the getters report null rather than an
            // empty collection.
            parameterNames = builder.H();
            if (parameterNames.hm() == 0)
            {
              parameterNames = null;
            }
            columnMappings = builder.c();
            if (columnMappings.c() == 0)
            {
              columnMappings = null;
            }
            tableMappings = builder.S();
            if (tableMappings.c() == 0)
            {
              tableMappings = null;
            }
          }
          else
          {
            aZp legacyBuilder = new aZp(wtx.D("Sqlite"));
            legacyBuilder.E().N(true);
            legacyBuilder.l(schemaOnly);
            // Legacy SQL takes only a wjb; this lj is caught just below and wrapped again.
            if (!(query is wjb))
            {
              throw new lj("GoogleBigQueryAttributeBuilder", "Invalid statement type, only SELECT statements are supported.");
            }
            legacyBuilder.E(RewriteSelect(options, (wjb)query));
            result = legacyBuilder.M();
          }
        }
        catch (Exception ex)
        {
          throw new lj("GoogleBigQuery", Uv.Rx(ex), ex);
        }
      }
      else
      {
        // Passthrough sends the statement's own text unchanged apart from parameter binding.
        result = copy.E();
        wjq target = null;
        // The target comes from N().U(), then JI().w(), then D().y(); the first one present wins.
        // The call is refused when wvw.f accepts that target's U().
        if (statement.N() != null && statement.N().U() != null)
        {
          target = statement.N().U().hT();
        }
        else if (statement.JI() != null && statement.JI().w() != null)
        {
          target = statement.JI().w().hT();
        }
        else if (statement.D() != null && statement.D().y() != null)
        {
          target = statement.D().y().hT();
        }
        if (target != null && wvw.f(target.U()))
        {
          throw new lj("GoogleBigQuery", "Bulk DML operations are not allowed, please disable QueryPassthrough");
        }
        bool allowAggregateParameters = conn.BL("AllowAggregateParameters", false);
        // ess receives the text, the stored parameters and the connection's
        // AllowAggregateParameters value; its D() result replaces the text.
        ess binder = new ess(result, parameters, allowAggregateParameters);
        result = binder.D();
      }
      return result;
    }

    /// <summary>
    /// Produces write text. For an Insert whose N().U() source is set, column metadata for that
    /// source is gathered first and given to esk through M(metadata). Passthrough returns the text
    /// unchanged.
    /// </summary>
    public string w(vw conn, kqR context, wjl statement)
    {
      wjl copy = (wjl)statement.hK();
      Md metadata = null;
      if (statement.k() == wvi.Insert && statement.N().U() != null)
      {
        Mo store = conn.QX();
        wjq source = statement.N().U().hT();
        if (wvw.f(source.U()))
        {
          try
          {
            // A failure here is swallowed, so metadata stays null and the build goes on without
            // it.
            metadata = store.N(source);
          }
          catch (Exception)
          {
          }
        }
        else if (aZx.l(source.U()))
        {
          try
          {
            // aZs.e fills a wjq named ViewLoadTable through the store. Its metadata is read before
            // store.lF receives it, so those two calls must stay in this order. Errors in this
            // branch are wrapped, unlike in the branch above.
            wjq viewTable = new wjq("ViewLoadTable");
            aZs.e(conn, context, statement, parameters, store, viewTable);
            metadata = store.N(viewTable);
            store.lF(viewTable);
          }
          catch (Exception ex)
          {
            throw new lj("BigQuery", Uv.Rx(ex), ex);
          }
        }
      }
      string sql;
      if (!queryPassthrough)
      {
        try
        {
          esk builder = new esk(wtx.D("MySQL"));
          builder.M(metadata);
          builder.I(tableSchemas);
          builder.p(projectId);
          builder.U(datasetId);
          builder.H(requirePartitionFilter);
          builder.k(copy.M());
          // q() runs only after M() has produced the text; an exception from M() skips it.
          sql = builder.M();
          builder.q();
        }
        catch (Exception ex)
        {
          // Wrapped with an empty first argument and knM.N's text, unlike the GoogleBigQuery tag
          // used in k.
          throw new lj("", knM.N(ex));
        }
      }
      else
      {
        sql = copy.E();
      }
      return sql;
    }

    /// <summary>
    /// Rebuilds a select for the legacy builder. The FROM table, columns, where, group-by, order-by
    /// and having parts are rewritten, and every other constructor argument is taken from the
    /// original.
    /// </summary>
    private wjb RewriteSelect(kCw<string, string> options, wjb statement)
    {
      wjq from = null;
      // Joins go through RewriteJoin. Table functions in S() round-trip through wRs so that their
      // arguments are rewritten. Subqueries in c() are rewritten recursively and rewrapped with
      // the same U() and y(). A plain table is reused as it is.
      if (statement.dL())
      {
        from = RewriteJoin(options, statement.hT());
      }
      else if (statement.hT().S() != null)
      {
        wRs function = ToFunctionCall(statement.hT().S());
        // dL() is always false on this branch, because the first branch takes every case where it
        // is true.
        function = RewriteFunction(function, statement.dL());
        from = new wjq(ToTableFunction(function));
      }
      else if (statement.hT().c() != null)
      {
        wjb inner = RewriteSelect(options, (wjb)statement.hT().c());
        from = new wjq((wji)inner, statement.hT().U(), statement.hT().y());
      }
      else
      {
        from = statement.hT();
      }
      wbw<wbF> columns = ExpandColumns(statement, statement.dL());
      // An empty column list after expansion becomes a single star column.
      if (columns.p() == 0)
      {
        columns.Add(new wvH());
      }
      // Where and having both go through RewriteCondition with this select as the query that
      // resolves table names.
      wbg where = (wbg)RewriteCondition((wtq)statement, (wbl)statement.hz(), statement.dL());
      wbw<wjk> orderBy = RewriteOrderBy(statement);
      wbw<wbl> groupBy = RewriteGroupBy(statement);
      wbg having = (wbg)RewriteCondition((wtq)statement, (wbl)statement.G(), statement.dL());
      wjb result = new wjb(columns, having, where, orderBy, groupBy, statement.dm(), from, ((wtq)statement).A(), statement.de(), statement.l(), statement.k(), statement.w(), ((wtq)statement).k());
      return result;
    }

    /// <summary>
    /// Follows o() down through nested wjj nodes and returns the first node that is not a wjj,
    /// which must be a wjb. For example, a wjj whose o() is another wjj whose o() is a wjb yields
    /// that wjb; any other end node throws.
    /// </summary>
    private wjb UnwrapSelect(wji statement)
    {
      wji current = statement;
      while (current is wjj)
      {
        current = ((wjj)current).o();
      }
      if (!(current is wjb))
      {
        throw new lj("GoogleBigQueryAttributeBuilder", "Invalid statement type, only SELECT or UNION statements are supported.");
      }
      return (wjb)current;
    }

    /// <summary>
    /// Fills per-column query metadata. names gives the parameter names in order: the i-th name
    /// maps to the alias "_evdefen_" + i, so with two names "_evdefen_1" stands for the second
    /// one.
    /// </summary>
    public void c(wjl statement, kdZ autoMeta, wia<string> names)
    {
      wjb source = UnwrapSelect((wji)statement.M());
      // Decides below whether joined columns report their own names and table-qualified keys.
      bool hasJoins = source.dL();
      kCw<string, string> aliases = new kCw<string, string>();
      if (names != null)
      {
        for (int i = 0; i < names.hm(); i++)
        {
          aliases.w("_evdefen_" + i, names.Re(i));
        }
      }
      wia<SelectedColumn> columns = new wia<SelectedColumn>();
      CollectColumns(source, columns);
      kCw<string, string> converted = new kCw<string, string>();
      kog<SelectedColumn> enumerator = columns.v();
      try
      {
        while (enumerator.MoveNext())
        {
          SelectedColumn column = enumerator.Current;
          string columnName = column.J;
          string fieldName = columnName;
          // The partition pseudo-columns get fixed field names. Any other _evdefen_ name is mapped
          // back through aliases unless column.l is set.
          if (Uv.CF("_PARTITIONTIME", fieldName))
          {
            fieldName = "_evdefen_PartitionTime";
          }
          else if (Uv.CF("_PARTITIONDATE", fieldName))
          {
            fieldName = "_evdefen_PartitionDate";
          }
          else if (fieldName.StartsWith("_evdefen_") && !column.l)
          {
            fieldName = aliases.w(fieldName);
          }
          bool renamed = false;
          int suffix = 1;
          // A duplicate field name, compared lower-cased, gets the lowest free numeric suffix.
          // With the columns id, ID and id, the fields become id, ID_1 and id_2.
          if (converted.ContainsKey(fieldName.ToLower()))
          {
            while (converted.ContainsKey(fieldName.ToLower() + "_" + suffix))
            {
              suffix++;
            }
            renamed = true;
            fieldName = fieldName + "_" + suffix;
          }
          // The stored key is lower case, matching the lookups above.
          converted.w(fieldName.ToLower(), fieldName);
          autoMeta.Ru("FieldQueryMeta", fieldName);
          autoMeta.Ru("TableQueryMeta", column.I);
          // With joins, a column whose R is false reports its own name and a lower-cased key of
          // the form table.column. Otherwise a renamed column reports its suffixed name; for ID
          // with suffix 1 that gives ColumnQueryMeta ID_1 and the key ID_1, not lower-cased.
          if (hasJoins && !column.R)
          {
            autoMeta.Ru("ColumnQueryMeta", columnName);
            autoMeta.Ru("KeyIndexQueryMeta", (column.I + "." + columnName).ToLower());
          }
          else if (renamed)
          {
            autoMeta.Ru("ColumnQueryMeta", columnName + "_" + suffix);
            autoMeta.Ru("KeyIndexQueryMeta", fieldName);
          }
          else
          {
            autoMeta.Ru("ColumnQueryMeta", columnName);
            autoMeta.Ru("KeyIndexQueryMeta", column.J.ToLower());
          }
        }
      }
      finally
      {
        if (enumerator != null)
        {
          ((IDisposable)enumerator).Dispose();
        }
      }
    }

    /// <summary>
    /// Writes the same four metadata entries as c, but from the column list alone. name is parsed
    /// with wjl.l, and when that yields no query the result of statement.hK() is used instead.
    /// Nothing is written unless the query is a wjb or a wjj.
    /// </summary>
    public void A(string name, wjl statement, kdZ autoMeta)
    {
      wjl parsed = wjl.l(name);
      if (parsed.M() == null)
      {
        parsed = (wjl)statement.hK();
      }
      wtq query = parsed.M();
      if (!(query is wjb || query is wjj))
      {
        return;
      }
      wjb source = UnwrapSelect((wji)query);
      wbw<wbF> columns = ExpandColumns(source, source.dL());
      wba<wbF> enumerator = columns.I();
      try
      {
        while (enumerator.MoveNext())
        {
          wbF column = enumerator.Current;
          // A star can remain after ExpandColumns only when its tables gave no schema or subquery
          // columns. In that case the method stops before writing anything.
          if (column is wvH)
          {
            return;
          }
        }
      }
      finally
      {
        if (enumerator != null)
        {
          ((IDisposable)enumerator).Dispose();
        }
      }
      wjq from = parsed.M().hT();
      enumerator = columns.I();
      try
      {
        while (enumerator.MoveNext())
        {
          wbF column = enumerator.Current;
          // An aliased column reports its alias H(), and any other column reports x(). Every
          // column reports the single FROM table's y(), or an empty string when hT() is null.
          string columnName = column.dd() ? column.H() : column.x();
          autoMeta.Ru("FieldQueryMeta", columnName);
          autoMeta.Ru("TableQueryMeta", from == null ? "" : from.y());
          autoMeta.Ru("ColumnQueryMeta", columnName);
          autoMeta.Ru("KeyIndexQueryMeta", columnName.ToLower());
        }
      }
      finally
      {
        if (enumerator != null)
        {
          ((IDisposable)enumerator).Dispose();
        }
      }
    }

    /// <summary>
    /// Gathers the selected columns of a select, or of the select found under wjj nodes, each
    /// tagged with the table it comes from. Stars are expanded through AddTableColumns, which
    /// recurses back here for subquery tables.
    /// </summary>
    private void CollectColumns(wtq query, wia<SelectedColumn> columns)
    {
      if (!(query is wjb || query is wjj))
      {
        return;
      }
      wjb select = UnwrapSelect((wji)query);
      wjq firstFrom = select.hT();
      wia<wjq> allTables = new wia<wjq>();
      wba<wjq> tables = select.A().I();
      try
      {
        while (tables.MoveNext())
        {
          wjq table = tables.Current;
          // The join trees are flattened first so that b can match any leaf table by name.
          r(table, allTables);
        }
      }
      finally
      {
        if (tables != null)
        {
          ((IDisposable)tables).Dispose();
        }
      }
      wba<wbF> selected = select.hX().I();
      try
      {
        while (selected.MoveNext())
        {
          wbF column = selected.Current;
          // Columns that are not wRk are attributed to the first FROM table under their H() name.
          if (!(column is wRk))
          {
            columns.Add(new SelectedColumn(firstFrom == null ? "" : firstFrom.y(), column.H(), true, false));
          }
          else if (column is wvH)
          {
            if (firstFrom == null)
            {
              throw new lj("GoogleBigQuery", "Asterisk invalid query with no table");
            }
            // An unqualified star takes the columns of every flattened table, in list order. A
            // qualified star takes only the table that b resolves from du().y().
            if (column.du() == null)
            {
              kog<wjq> allEnumerator = allTables.v();
              try
              {
                while (allEnumerator.MoveNext())
                {
                  wjq table = allEnumerator.Current;
                  AddTableColumns(table, columns);
                }
              }
              finally
              {
                if (allEnumerator != null)
                {
                  ((IDisposable)allEnumerator).Dispose();
                }
              }
            }
            else
            {
              wjq table = b(column.du().y(), allTables);
              AddTableColumns(table, columns);
            }
          }
          else
          {
            wRk field = (wRk)column;
            if (firstFrom == null)
            {
              throw new lj("GoogleBigQuery", "Column [" + field.x() + "] invalid in query with no table");
            }
            // With no du(), b receives a null name.
            string tableName = null;
            if (field.du() != null)
            {
              tableName = field.du().y();
            }
            wjq table = b(tableName, allTables);
            columns.Add(new SelectedColumn(table.y(), column.H(), column.dd(), false));
          }
        }
      }
      finally
      {
        if (selected != null)
        {
          ((IDisposable)selected).Dispose();
        }
      }
    }

    /// <summary>
    /// Flattens a table tree into its leaf tables, left side first. A node with lW() is replaced by
    /// the walk of its v() and is not added itself; with lH() the H().w() side is walked
    /// afterwards. So a node X with v() leaf A and H().w() leaf B gives [A, B], without X.
    /// </summary>
    public static void r(wjq table, wia<wjq> fromPickList)
    {
      if (table.lW())
      {
        r(table.v(), fromPickList);
      }
      else
      {
        fromPickList.Add(table);
      }
      if (table.lH())
      {
        r(table.H().w(), fromPickList);
      }
    }

    /// <summary>
    /// Resolves a table reference within a list of tables. A y() match returns at once, even when
    /// an earlier table matched by U(). If tables a (U() orders) and z (y() orders) appear in that
    /// order, the name orders resolves to z. The first U() match is only a fallback, and no match
    /// at all throws.
    /// </summary>
    public static wjq b(string name, wia<wjq> tables)
    {
      if (Uv.QK(name))
      {
        return tables.Re(0);
      }
      wjq byTableName = null;
      kog<wjq> enumerator = tables.v();
      try
      {
        while (enumerator.MoveNext())
        {
          wjq table = enumerator.Current;
          if (Uv.CF(name, table.y()))
          {
            return table;
          }
          if (byTableName == null && Uv.CF(name, table.U()))
          {
            byTableName = table;
          }
        }
      }
      finally
      {
        if (enumerator != null)
        {
          ((IDisposable)enumerator).Dispose();
        }
      }
      if (byTableName == null)
      {
        throw new lj("GoogleBigQuery", "Could not resolve table reference: " + name);
      }
      return byTableName;
    }

    /// <summary>
    /// Subquery tables (ll()) contribute their inner columns, relabelled with the outer table's
    /// y(). Other tables contribute every column the metadata provider lists, each marked with
    /// false then true.
    /// </summary>
    private void AddTableColumns(wjq table, wia<SelectedColumn> columns)
    {
      if (table.ll())
      {
        wia<SelectedColumn> columnsLocal = new wia<SelectedColumn>();
        CollectColumns(table.c(), columnsLocal);
        kog<SelectedColumn> enumerator = columnsLocal.v();
        try
        {
          while (enumerator.MoveNext())
          {
            SelectedColumn column = enumerator.Current;
            columns.Add(new SelectedColumn(table.y(), column.J, false, column.l));
          }
        }
        finally
        {
          if (enumerator != null)
          {
            ((IDisposable)enumerator).Dispose();
          }
        }
      }
      else
      {
        wxa[] tableColumns;
        try
        {
          // Needs metadataProvider to have been set through U(wMk) before this runs.
          tableColumns = metadataProvider.YF(table.l(), table.f(), table.U());
        }
        catch (lj)
        {
          // An lj passes through unchanged, so its own message is kept; anything else is wrapped
          // and names the table's N().
          throw;
        }
        catch (Exception ex)
        {
          throw new lj("GoogleBigQuery", "Could not find columns in table [" + table.N() + "]: " + Uv.Rx(ex), ex);
        }
        foreach (wxa column in tableColumns)
        {
          columns.Add(new SelectedColumn(table.y(), column.x(), false, true));
        }
      }
    }

    /// <summary>
    /// When the statement did not parse, the table is taken from the text after the first " FROM "
    /// in any case, line breaks and tabs counting as spaces, up to the next space, with one pair of
    /// square brackets removed. A missing " FROM " is not handled.
    /// </summary>
    public wjq Z(wjl statement)
    {
      wjq result;
      if (statement.M() == null || Uv.QK(statement.M().S()))
      {
        string querystring = statement.E();
        string fromSplitter = " FROM ";
        string scan = querystring.Replace('\r', ' ').Replace('\n', ' ').Replace('\t', ' ');
        // For example, select * from [Sales] where x = 1 gives [Sales] where x = 1, then [Sales],
        // then Sales.
        string tableString = koq.w(scan,
          scan.IndexOf(fromSplitter, StringComparison.OrdinalIgnoreCase) + fromSplitter.Length);
        // A second space straight after FROM sits at index 0, which fails the > 0 test, so the
        // text keeps its leading space and is not cut.
        if (tableString.IndexOf(" ") > 0)
        {
          tableString = koq.r(tableString, 0, tableString.IndexOf(" "));
        }
        if (tableString.StartsWith("[") && tableString.EndsWith("]"))
        {
          tableString = koq.r(tableString, 1, tableString.Length - 1);
        }
        result = new wjq(tableString);
      }
      else
      {
        result = statement.M().hT();
      }
      return result;
    }

    /// <summary>
    /// Appends the columns one table contributes. First come its stored schema columns, as wRk
    /// fields with the table attached when qualify is true. Then come its subquery's select columns
    /// with fields and functions rewritten. Unless singleTable is set, the v() and H().w() sides of
    /// a join node are walked too.
    /// </summary>
    private void ExpandTableColumns(wjq table, bool qualify, bool singleTable, wbw<wbF> columns)
    {
      if (tableSchemas.ContainsKey(table.U().ToLower()))
      {
        dd schemaTable = tableSchemas.w(table.U().ToLower());
        foreach (wxa column in schemaTable.p())
        {
          if (qualify)
          {
            columns.Add(QualifyField(new wRk(table, column.x()), qualify, true));
          }
          else
          {
            columns.Add(QualifyField(new wRk(column.x()), qualify, true));
          }
        }
      }
      if (table.c() != null)
      {
        wba<wbF> enumerator = table.c().hX().I();
        try
        {
          while (enumerator.MoveNext())
          {
            wbF column = enumerator.Current;
            if (column is wvH)
            {
              columns.Add(column);
            }
            else if (column is wRk)
            {
              columns.Add(QualifyField((wRk)column, qualify, true));
            }
            else if (column is wRs)
            {
              columns.Add(RewriteFunction((wRs)column, qualify));
            }
            else
            {
              columns.Add(column);
            }
          }
        }
        finally
        {
          if (enumerator != null)
          {
            ((IDisposable)enumerator).Dispose();
          }
        }
      }
      if (!singleTable)
      {
        if (table.lW())
        {
          ExpandTableColumns(table.v(), qualify, false, columns);
        }
        if (table.lH())
        {
          ExpandTableColumns(table.H().w(), qualify, false, columns);
        }
      }
    }

    /// <summary>
    /// Builds the rewritten select list. A star qualified with a table that select.PV finds expands
    /// to that table alone. Any other star expands across every A() table, including their join
    /// sides. Fields go through QualifyField with their aliases kept, functions go through
    /// RewriteFunction, and anything else is copied. For SELECT t.*, a where t's schema has x and
    /// y, the list becomes t's x and y followed by the rewritten a.
    /// </summary>
    private wbw<wbF> ExpandColumns(wjb select, bool qualify)
    {
      wbw<wbF> columns = new wbw<wbF>();
      wba<wbF> enumerator = select.hX().I();
      try
      {
        while (enumerator.MoveNext())
        {
          wbF column = enumerator.Current;
          if (column is wvH)
          {
            int countBefore = columns.p();
            wjq table = column.du();
            if (table != null)
            {
              table = select.PV(table.y());
            }
            if (table != null)
            {
              ExpandTableColumns(table, qualify, true, columns);
            }
            else
            {
              wba<wjq> tables = select.A().I();
              try
              {
                while (tables.MoveNext())
                {
                  wjq fromTable = tables.Current;
                  ExpandTableColumns(fromTable, qualify, false, columns);
                }
              }
              finally
              {
                if (tables != null)
                {
                  ((IDisposable)tables).Dispose();
                }
              }
            }
            // If the star added nothing, the star itself is kept, so a table with no known columns
            // leaves a star in the list.
            if (columns.p() == countBefore)
            {
              columns.Add(column);
            }
          }
          else if (column is wRk)
          {
            columns.Add(QualifyField((wRk)column, qualify, true));
          }
          else if (column is wRs)
          {
            columns.Add(RewriteFunction((wRs)column, qualify));
          }
          else
          {
            columns.Add(column);
          }
        }
      }
      finally
      {
        if (enumerator != null)
        {
          ((IDisposable)enumerator).Dispose();
        }
      }
      return columns;
    }

    /// <summary>
    /// The conversions here and in ToTableFunction move a table function into wRs form, where
    /// RewriteFunction can rewrite its arguments, and then back.
    /// </summary>
    private wRs ToFunctionCall(wjd function)
    {
      return new wRs(function.r(), function.I());
    }

    private wjd ToTableFunction(wRs function)
    {
      return new wjd(function.x(), function.j());
    }

    /// <summary>
    /// Returns a new call with the same x(), H() and v(). Field arguments are qualified with their
    /// aliases kept, and nested calls are rewritten recursively.
    /// </summary>
    private wRs RewriteFunction(wRs function, bool qualify)
    {
      wbw<wbl> arguments = new wbw<wbl>();
      wbw<wbl> original = function.j();
      wba<wbl> enumerator = original.I();
      try
      {
        while (enumerator.MoveNext())
        {
          wbl argument = enumerator.Current;
          if (argument is wRk)
          {
            wRk field = QualifyField((wRk)argument, qualify, true);
            arguments.Add(field);
          }
          else if (argument is wRs)
          {
            wRs inner = RewriteFunction((wRs)argument, qualify);
            arguments.Add(inner);
          }
          else
          {
            // Inside a function whose lower-cased S() is cast, a literal argument whose v() is -1
            // is dropped. Every other literal is kept.
            if (function.S().ToLower().Equals("cast") && argument is wvF && ((wvF)argument).v().Equals("-1"))
            {
              continue;
            }
            arguments.Add(argument);
          }
        }
      }
      finally
      {
        if (enumerator != null)
        {
          ((IDisposable)enumerator).Dispose();
        }
      }
      return new wRs(function.x(), function.H(), arguments, function.v());
    }

    /// <summary>
    /// The two-argument form never keeps an alias; conditions and join conditions use it.
    /// </summary>
    private wRk QualifyField(wRk field, bool qualify)
    {
      wRk result = QualifyField(field, qualify, false);
      return result;
    }

    /// <summary>
    /// The prefix is du().y() when du() is set and lg() holds, and field.f() otherwise. A field
    /// amount with f() s and no du() becomes s.amount, or stays amount when skipTableQualifier is
    /// on. keepAlias carries H() over only when dd() is set.
    /// </summary>
    private wRk QualifyField(wRk field, bool qualify, bool keepAlias)
    {
      string tName = null;
      if (!skipTableQualifier)
      {
        tName = (field.du() != null && field.du().lg()) ? field.du().y() : field.f();
      }
      string fName = tName == null ? field.x() : tName + "." + field.x();
      wRk result;
      if (keepAlias)
      {
        result = field.dd() ? new wRk(fName, field.H()) : new wRk(fName);
      }
      else
      {
        result = new wRk(fName);
      }
      return result;
    }

    /// <summary>
    /// Rebuilds a condition tree. wbt nodes rewrite both sides, and wbv nodes rewrite their one
    /// inner part. A wbR comparison has its field or function operands qualified or rewritten, and
    /// may have a literal right side reformatted. Any other node is returned as it is.
    /// </summary>
    private wbl RewriteCondition(wtq query, wbl condition, bool qualify)
    {
      wbl result;
      if (condition is wbt)
      {
        wbl left = ((wbt)condition).w();
        left = RewriteCondition(query, left, qualify);
        wbl right = ((wbt)condition).c();
        right = RewriteCondition(query, right, qualify);
        wRR logicalOperator = ((wbt)condition).A();
        result = new wbt(left, logicalOperator, right);
      }
      else if (condition is wbR)
      {
        wbl left = ((wbR)condition).f();
        string fName = null;
        string tName = null;
        if (left is wRk)
        {
          fName = ((wRk)left).x();
          tName = ((wRk)left).f();
          // An unqualified field is looked up under the query's own S() name.
          if (tName == null)
          {
            tName = query.S();
          }
          left = QualifyField((wRk)left, qualify);
        }
        else if (left is wRs)
        {
          left = RewriteFunction((wRs)left, qualify);
        }
        wbl right = ((wbR)condition).N();
        if (right is wvF && !((wvF)right).c())
        {
          if (!Uv.QK(fName))
          {
            string schemaName = tName;
            // The table name is resolved through PV() to its lower-cased U(). Otherwise the name
            // is used as written, and that schema's type code for the field decides the literal
            // rewrite.
            if (query.PV(tName) != null)
            {
              schemaName = query.PV(tName).U().ToLower();
            }
            dd mappedTable = tableSchemas.w(schemaName);
            if (mappedTable != null && mappedTable.t(fName, fName) != -1)
            {
              int dataType = mappedTable.o(fName);
              // When the code is 6, the literal's text is parsed by lM.X and replaced with an
              // unquoted string literal in the form yyyy-MM-dd HH:mm:ss UTC.
              if (dataType == 6)
              {
                string text = ((wvF)right).dV().N((string)null);
                lM timestamp = lM.X(text, false, true);
                wvl literal = new wvl(wvU.String, FormatTimestamp(timestamp, false));
                right = new wvF(literal);
              }
            }
          }
        }
        else if (right is wRk)
        {
          right = QualifyField((wRk)right, qualify);
        }
        else if (right is wRs)
        {
          right = RewriteFunction((wRs)right, qualify);
        }
        wgd comparison = ((wbR)condition).D();
        string operatorText = ((wbR)condition).q();
        result = new wbR(left, comparison, operatorText, right);
      }
      else if (condition is wbv)
      {
        wbl inner = ((wbv)condition).o();
        inner = RewriteCondition(query, inner, qualify);
        result = new wbv(inner);
      }
      else
      {
        result = condition;
      }
      return result;
    }

    /// <summary>
    /// Rebuilds one join node for the legacy builder. Its condition is qualified, and its joined
    /// side, left side and subquery are rewritten recursively. The node's own l(), f(), U(), y()
    /// and S() are kept.
    /// </summary>
    private wjq RewriteJoin(kCw<string, string> options, wjq table)
    {
      string implicitJoinAsUnion = options.w("gbqoImplicitJoinAsUnion");
      // The join stays implicit only when the gbqoImplicitJoinAsUnion option is present and passes
      // Uv.Cj. Without that option, an implicit join such as FROM a, b is rebuilt as a Cross join.
      bool joinAsUnion = implicitJoinAsUnion != null && Uv.Cj(implicitJoinAsUnion, false);
      wRC join = table.H();
      wbg condition = RewriteJoinCondition(join.r());
      wjq joined = join.w();
      if (joined.H() != null)
      {
        joined = RewriteJoin(options, joined);
      }
      else if (joined.c() != null)
      {
        wjb inner = RewriteSelect(options, (wjb)joined.c());
        joined = new wjq((wji)inner, joined.U(), joined.y());
      }
      wjq left = null;
      if (table.v() != null)
      {
        left = RewriteJoin(options, table.v());
      }
      wjb subquery = (wjb)table.c();
      if (table.c() != null)
      {
        subquery = RewriteSelect(options, (wjb)table.c());
      }
      wta joinType = join.p();
      if (joinType == wta.Implicit && !joinAsUnion)
      {
        joinType = wta.Cross;
      }
      wRC rewrittenJoin = new wRC(joinType, joined, condition, join.H());
      wjq result = new wjq(table.l(), table.f(), table.U(), table.y(), rewrittenJoin, left, (wji)subquery, table.S());
      return result;
    }

    /// <summary>
    /// Qualifies the field operands of join comparisons and recurses through logical nodes. Any
    /// node that is neither null nor wbR is cast to wbt, so join conditions must be built only from
    /// these kinds.
    /// </summary>
    private wbg RewriteJoinCondition(wbg condition)
    {
      wbg result;
      if (condition == null)
      {
        result = condition;
      }
      else if (condition is wbR)
      {
        wbl lhs = ((wbR)condition).f();
        if (lhs is wRk)
        {
          lhs = QualifyField((wRk)lhs, true);
        }
        wbl rhs = ((wbR)condition).N();
        if (rhs is wRk)
        {
          rhs = QualifyField((wRk)rhs, true);
        }
        wgd comparison = ((wbR)condition).D();
        string operatorText = ((wbR)condition).q();
        result = new wbR(lhs, comparison, operatorText, rhs);
      }
      else
      {
        wbg left = (wbg)((wbt)condition).w();
        left = RewriteJoinCondition(left);
        wbg right = (wbg)((wbt)condition).c();
        right = RewriteJoinCondition(right);
        wRR logicalOperator = ((wbt)condition).A();
        result = new wbt(left, logicalOperator, right);
      }
      return result;
    }

    /// <summary>
    /// Formats with yyyy-MM-dd HH:mm:ss and a UTC suffix. The quoted form wraps the whole result in
    /// single quotes; RewriteCondition uses the unquoted form.
    /// </summary>
    private static string FormatTimestamp(lM tsDate, bool quoted)
    {
      string result;
      if (quoted)
      {
        result = "'" + tsDate.U("yyyy-MM-dd HH:mm:ss", true) + " UTC'";
      }
      else
      {
        result = tsDate.U("yyyy-MM-dd HH:mm:ss", true) + " UTC";
      }
      return result;
    }

    /// <summary>
    /// Each order item keeps its f(), y() and H() settings while its field or function is
    /// rewritten, with aliases kept on fields. Any other kind of order expression throws.
    /// </summary>
    private wbw<wjk> RewriteOrderBy(wji statement)
    {
      if (statement == null)
      {
        return null;
      }
      wbw<wjk> orders = statement.ds();
      wbw<wjk> newOrders = new wbw<wjk>();
      wba<wjk> enumerator = orders.I();
      try
      {
        while (enumerator.MoveNext())
        {
          wjk order = enumerator.Current;
          wjk newOrder;
          if (order.U() is wRk)
          {
            newOrder = new wjk(QualifyField((wRk)order.U(), statement.dL(), true), order.f(), order.y(), order.H());
            newOrders.Add(newOrder);
          }
          else if (order.U() is wRs)
          {
            newOrder = new wjk(RewriteFunction((wRs)order.U(), statement.dL()), order.f(), order.y(), order.H());
            newOrders.Add(newOrder);
          }
          else
          {
            throw new lj("GoogleBigQueryAttributeBuilder", "Invalid Order By Clause '" + order.ToString() + "'");
          }
        }
      }
      finally
      {
        if (enumerator != null)
        {
          ((IDisposable)enumerator).Dispose();
        }
      }
      return newOrders;
    }

    /// <summary>
    /// Rewrites grouping fields and functions the same way RewriteOrderBy does. Any other
    /// expression throws, and the message is built from the whole group list.
    /// </summary>
    private wbw<wbl> RewriteGroupBy(wji statement)
    {
      if (statement == null)
      {
        return null;
      }
      wbw<wbl> groups = statement.dg();
      wbw<wbl> newGroups = new wbw<wbl>();
      wba<wbl> enumerator = groups.I();
      try
      {
        while (enumerator.MoveNext())
        {
          wbl group = enumerator.Current;
          wbl newGroup;
          if (group is wRk)
          {
            newGroup = QualifyField((wRk)group, statement.dL(), true);
            newGroups.Add(newGroup);
          }
          else if (group is wRs)
          {
            newGroup = RewriteFunction((wRs)group, statement.dL());
            newGroups.Add(newGroup);
          }
          else
          {
            throw new lj("GoogleBigQueryAttributeBuilder", "Invalid Group By Clause '" + groups.ToString() + "'");
          }
        }
      }
      finally
      {
        if (enumerator != null)
        {
          ((IDisposable)enumerator).Dispose();
        }
      }
      return newGroups;
    }

    /// <summary>
    /// Changes the select passed in and returns that same object. When hT() is null, PY is given
    /// null; otherwise PY gets 0 = 1, so the statement matches no rows. A null select gives null.
    /// </summary>
    private wtq ApplySchemaOnlyFilter(wji select)
    {
      wbR falseCondition;
      wtq result;
      if (select == null)
      {
        result = null;
      }
      else if (select.hT() == null)
      {
        select.PY(null);
        result = select;
      }
      else
      {
        falseCondition = new wbR(new wvF(new wvl(wvU.Integer, "0")), wgd.Equal, new wvF(new wvl(wvU.Integer, "1")));
        select.PY(falseCondition);
        result = select;
      }
      return result;
    }
  }
}
