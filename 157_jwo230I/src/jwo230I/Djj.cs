/*
 * Turns a parsed select statement into query text for one table, plus a limit/offset query string.
 * U drives the build: it works out limit and offset, then assembles SELECT, WHERE, FROM, GROUP BY,
 * HAVING and ORDER BY in that order. Conditions on prompt columns are left out of WHERE and handed
 * to a DjM, which renders them after the table name, so WHERE must be built before FROM.
 * BuildSelect records columns flagged isfake instead of selecting them, and H later appends these
 * to the prompt parameters. The V, Q and M flags take effect only if set before U runs.
 */
using System;

namespace jwo230I
{
  internal class Djj
  {
    private string tableName;
    private KI columns;
    /// <summary>
    /// Paging spec read by U as "offset|limit", split on "|".
    /// </summary>
    private string pageRange;
    private int maxRows;
    private wD logger;
    /// <summary>
    /// Parallel lists: the alias at an index belongs to the column or function text at the same
    /// index; both are rebuilt by BuildSelect.
    /// </summary>
    private Egx<string> selectColumns;
    private Egx<string> selectAliases;
    /// <summary>
    /// Columns flagged isfake, kept out of SELECT and reported by H with a null value.
    /// </summary>
    private Egx<string> fakeColumns;
    private DjM prompts;
    private bool appendLimit;
    private bool ignoreQueryLimit;
    private bool decodeDescriptors;

    public Djj(string table, KI columnInfo, int rowLimit, string range, wD log)
    {
      this.tableName = table;
      this.columns = columnInfo;
      this.prompts = new DjM(columnInfo);
      this.fakeColumns = new Egx<string>();
      this.maxRows = rowLimit;
      this.pageRange = range;
      this.logger = log;
    }

    /// <summary>
    /// Builds a JSON body with a single query key whose value is the query after Hw.Ig has handled
    /// it.
    /// </summary>
    public static string H(string query)
    {
      DDv builder = new DDv();
      builder.Kh("{\"query\":");
      Hw.Ig(query, builder);
      builder.Kh("}");
      string result = builder.ToString();
      return result;
    }

    /// <summary>
    /// Returns the prompt column and value pairs, followed by one (name, null) pair per fake column
    /// when there are any; fake columns come from BuildSelect, so call this after U.
    /// </summary>
    public Egx<string> H()
    {
      Egx<string> parameters = this.prompts.g();
      Egx<string> result;
      if (this.fakeColumns.cE() != 0)
      {
        Egx<string> combined = new Egx<string>((System.Collections.Generic.IEnumerable<string>)parameters);
        Dfl<string> enumerator = this.fakeColumns.I();
        try
        {
          while (enumerator.MoveNext())
          {
            string current = enumerator.get_Current();
            combined.Add(current);
            combined.Add((string)null);
          }
        }
        finally
        {
          if (enumerator != null)
            ((System.IDisposable) enumerator).Dispose();
        }
        result = combined;
      }
      else
        result = parameters;
      return result;
    }

    public void V(bool value)
    {
      this.appendLimit = value;
    }

    public void Q(bool value)
    {
      this.ignoreQueryLimit = value;
    }

    public void M(bool value)
    {
      this.decodeDescriptors = value;
    }

    /// <summary>
    /// Rewrites a one-item IN or NOT IN (operators 12, 13 in GetOperator) as = or !=, e.g. "x IN
    /// (5)" becomes "x = 5"; anything else is returned unchanged.
    /// </summary>
    public static Ecf b(Ecf condition)
    {
      if (condition.V() is Eco)
      {
        Eco list = (Eco) condition.V();
        ERU[] items = list.f();
        if (items.Length == 1)
        {
          Eow op = condition.J();
          if (op == (Eow) 12 || op == (Eow) 13)
          {
            Eow single = (Eow) (op == (Eow) 12 ? 1 : 6);
            return new Ecf(condition.H(), single, items[0]);
          }
        }
      }
      return condition;
    }

    public string U(END statement, ENq table, DDv queryString)
    {
      DDv sql = new DDv();
      try
      {
        ERx<ERN> selectList = statement.cT();
        // The statement's own limit can only lower maxRows, and only when positive and not
        // ignored.
        int limit = this.maxRows;
        if (!this.ignoreQueryLimit && statement.C() > 0)
          limit = System.Math.Min(statement.C(), limit);
        int offset = 0;
        // A paging range replaces the statement limit entirely, capped at maxRows; e.g. "1000|500"
        // gives offset 1000, limit 500.
        if (!Hw.Fe(this.pageRange))
        {
          string[] parts = Hw.Iw(this.pageRange, "|");
          offset = Hw.FC(parts[0]);
          limit = System.Math.Min(Hw.FC(parts[1]), this.maxRows);
        }
        // Offsets at or past the 1,000,000 row ceiling log a warning and yield an empty query;
        // without a logger the build carries on.
        if (offset >= 1000000 && this.logger != null)
        {
          this.logger.uG(2, "", "WQL queries return a maximum of 1,000,000 rows.");
          return "";
        }
        // Keeps the last row at or under 1,000,000: offset 999,000 with limit 5,000 becomes limit
        // 1,000.
        if (limit + offset > 1000000)
          limit = 1000000 - offset;
        string limitParam = this.BuildLimit(limit);
        queryString.Kh(limitParam);
        // A zero offset gives an empty parameter, so with limit 500 the query string is just
        // "limit=500"; otherwise "limit=500&offset=1000".
        string offsetParam = this.BuildOffset(offset);
        if (!Hw.Fe(offsetParam) && queryString.b() > 0)
          queryString.Kh("&");
        queryString.Kh(offsetParam);
        sql.Kh(this.BuildSelect(table, selectList));
        // WHERE is built before FROM because building it is what hands prompt values to DjM, which
        // BuildFrom then renders.
        string whereClause = this.BuildWhere(statement.cw());
        sql.Kh(this.BuildFrom());
        sql.Kh(whereClause);
        sql.Kh(this.BuildGroupBy(statement.ss()));
        sql.Kh(this.BuildHaving(statement.H()));
        sql.Kh(this.BuildOrderBy(statement.sv()));
        if (this.appendLimit)
          sql.Kh(" LIMIT 1000000");
        return sql.ToString();
      }
      catch (System.Exception ex)
      {
        // Any failure, including the DND errors thrown by the builders, is passed through DND.D.
        throw DND.D(ex);
      }
    }

    /// <summary>
    /// When AppendCondition reports the whole condition as handled (prompts only), no WHERE clause
    /// is written at all.
    /// </summary>
    private string BuildWhere(ERU condition)
    {
      DDv conditionText = new DDv();
      DDv clause = new DDv();
      if (condition != null && !this.AppendCondition(condition, conditionText))
      {
        clause.Kh(" WHERE ");
        clause.Kh(conditionText).Kh(" ");
      }
      return clause.ToString();
    }

    /// <summary>
    /// Returns true when the condition produced no text of its own: it was consumed as a prompt
    /// value or dropped. Callers then discard output for that branch.
    /// </summary>
    private bool AppendCondition(ERU condition, DDv output)
    {
      if (condition is EcI)
      {
        DDv leftText = new DDv();
        DDv rightText = new DDv();
        EcI logical = (EcI) condition;
        EUY logicalOp = logical.U();
        // Both sides are walked first, so prompt values are recorded before the OR check below can
        // throw.
        bool leftHandled = this.AppendCondition(logical.e(), leftText);
        bool rightHandled = this.AppendCondition(logical.S(), rightText);
        // EUY 2 is the operator rendered as " Or ": a prompt can't be satisfied inside an OR, so
        // any handled side is rejected.
        if (logicalOp == (EUY) 2 && (leftHandled || rightHandled))
          throw DND.H("Prompt values cannot be inside an OR.", new string[0]);
        if (leftHandled && rightHandled)
          return true;
        // Only when both sides produce text are they joined and parenthesised; with one side
        // handled, e.g. "Org = 'x' AND Amount > 5" where Org is a prompt, just "Amount > 5"
        // remains.
        if (!leftHandled && !rightHandled)
          output.Kh("(");
        if (!leftHandled)
          output.Kh(leftText);
        if (!leftHandled && !rightHandled)
        {
          if (logicalOp == (EUY) 1)
            output.Kh(" And ");
          else
            output.Kh(" Or ");
        }
        if (!rightHandled)
          output.Kh(rightText);
        if (!leftHandled && !rightHandled)
          output.Kh(")");
      }
      else
      {
        Ecf comparison = Djj.b((Ecf) condition);
        // A function on either side is written as expression, operator, expression, with no prompt
        // handling.
        if (comparison.H() is EcR || comparison.V() is EcR)
        {
          output.Kh(this.BuildExpression(comparison.H(), true));
          if (!Hw.Fe(this.GetOperator(comparison.J())))
            output.Kh(" ").Kh(this.GetOperator(comparison.J()));
          else
            throw DND.H("The following function is not supported: {0}.", new string[0]);
          output.Kh(" ").Kh(this.BuildExpression(comparison.V(), true));
        }
        else
        {
          zS column = new zS();
          zS value = new zS();
          Eow op = comparison.J();
          lP.C(comparison, (zP) column, (zP) value, this.columns, op, (string) null);
          // Prompt comparisons write nothing here: multipleid IN goes to DjM.k, = goes to DjM.g,
          // anything else throws.
          if (this.prompts.H(column.K))
          {
            if (this.prompts.t(column.K) && op == (Eow) 12)
            {
              if (comparison.V() is Eco)
                this.prompts.k(column.K, (Eco) comparison.V());
              else
                throw DND.H("Prompt [{0}] requires a list or subquery when filtering with IN.", new string[1]
                {
                  column.N.e()
                });
            }
            else if (op == (Eow) 1)
              this.prompts.g(column.K, value.K);
            else
              throw DND.H("Prompt [{0}] does not support the {1} operator.", new string[2]
              {
                column.N.e(),
                Ecf.b(op)
              });
            return true;
          }
          // When the column is on the right, it is written first and the operator mirrored (<=
          // with >=, < with >), so "5 < amount" becomes "amount > 5".
          if (comparison.H() is EcU || comparison.H() is EcR)
            output.Kh(this.BuildExpression(comparison.H(), true));
          else
          {
            output.Kh(this.BuildExpression(comparison.V(), true));
            if (op == (Eow) 4)
              op = (Eow) 2;
            else if (op == (Eow) 5)
              op = (Eow) 3;
            else if (op == (Eow) 2)
              op = (Eow) 4;
            else if (op == (Eow) 3)
              op = (Eow) 5;
          }
          // IN and NOT IN render the whole list using the column's data type.
          if (op == (Eow) 12 || op == (Eow) 13)
          {
            output.Kh(" ").Kh(this.GetOperator(op)).Kh(" ").Kh(this.BuildList(this.columns.k(column.K).y(), (Eco) comparison.V()));
          }
          else
          {
            if (Hw.Fe(this.GetOperator(op)))
              throw new wv("", op.ToString() + " NOT YET IMPLEMENTED");
            output.Kh(" ").Kh(this.GetOperator(op)).Kh(" ");
            // Operators 8 and 7 (is empty, is not empty) take no value operand.
            if (op == (Eow) 8 || op == (Eow) 7)
              return false;
            Ezf columnInfo = this.columns.k(column.K);
            // With decodeDescriptors set, .descriptor columns pass their value through Djf.b; a
            // null result drops the comparison by reporting it as handled.
            if (this.decodeDescriptors && columnInfo.e().EndsWith(".descriptor"))
            {
              value.K = Djf.b(value.K);
              if (value.K == null)
                return true;
            }
            int dataType = columnInfo.y();
            output.Kh(Djj.M(value.K, dataType));
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Relies on BuildWhere having run first, so the prompt block holds the values taken from the
    /// conditions.
    /// </summary>
    private string BuildFrom()
    {
      DDv builder = new DDv();
      builder.Kh(" FROM ").Kh(this.tableName);
      this.prompts.l(builder);
      string result = builder.ToString();
      return result;
    }

    private string BuildSelect(ENq table, ERx<ERN> selectList)
    {
      DDv builder = new DDv();
      this.selectColumns = new Egx<string>();
      this.selectAliases = new Egx<string>();
      for (int i = 0; i < selectList.f(); ++i)
      {
        // An ENK item expands to every column in the set; columns flagged isfake are set aside,
        // and repeated aliases are added once.
        if (selectList.l(i) is ENK)
        {
          for (int index = 0; index < this.columns.O(); ++index)
          {
            Ezf columnInfo = this.columns.t(index);
            if (Hw.Hs(columnInfo.Lr("other:isfake"), false))
              this.fakeColumns.Add(columnInfo.e());
            else if (!this.selectColumns.Contains(columnInfo.Lr("other:alias")))
            {
              this.selectColumns.Add(columnInfo.Lr("other:alias"));
              this.selectAliases.Add("");
            }
          }
        }
        else if (selectList.l(i) is EcU)
        {
          string columnName = selectList.l(i).X();
          // Named columns must exist in the column set; functions get their own alias from R().
          if (!((Mo<Ezf>) this.columns).f(columnName))
            throw DND.H("No column found with column name matching: {0}.", new string[1]
            {
              columnName
            });
          Ezf columnInfo = this.columns.k(columnName);
          if (Hw.Hs(columnInfo.Lr("other:isfake"), false))
            this.fakeColumns.Add(columnInfo.e());
          else if (!this.selectColumns.Contains(columnInfo.Lr("other:alias")))
          {
            this.selectColumns.Add(columnInfo.Lr("other:alias"));
            this.selectAliases.Add("");
          }
        }
        else if (selectList.l(i) is EcR)
        {
          this.selectColumns.Add(this.BuildFunction((EcR) selectList.l(i)));
          this.selectAliases.Add(selectList.l(i).R());
        }
      }
      builder.Kh("SELECT ");
      int count = 0;
      for (int index = 0; index < this.selectColumns.cE(); ++index)
      {
        if (!Hw.Fe(this.selectColumns.vw(index)))
        {
          string columnText = this.selectColumns.vw(index);
          string alias = this.selectAliases.vw(index);
          // Prompt columns are left out of SELECT; if nothing else remains, workdayID is selected
          // so the clause is never empty.
          if (!this.prompts.H(columnText))
          {
            if (count > 0)
              builder.Kh(",");
            ++count;
            builder.Kh(columnText);
            if (!Hw.Fe(alias))
              builder.Kh(" as ").Kh(alias);
          }
        }
      }
      if (count == 0)
        builder.Kh("workdayID");
      string result = builder.ToString();
      return result;
    }

    /// <summary>
    /// Renders a function from its first ERN argument: a nested function recurses, a column becomes
    /// name(alias), and count drops the alias, e.g. "sum(amount_alias)" or "count()". A call with
    /// no ERN argument throws.
    /// </summary>
    private string BuildFunction(EcR function)
    {
      ERR<ERU> enumerator = function.R().J();
      try
      {
        while (enumerator.MoveNext())
        {
          ERU current = enumerator.get_Current();
          if (current is ERN)
          {
            ERN argument = (ERN) current;
            if (argument is EcR)
            {
              string inner = this.BuildFunction((EcR) argument);
              return function.X() + "(" + inner + ")";
            }
            // An ENK argument is only allowed for count.
            if (argument is ENK)
            {
              if (Hw.HY(function.X(), "count"))
                return function.X() + "()";
              throw DND.H("The following function is not supported: {0}.", new string[1]
              {
                function.X()
              });
            }
            else
            {
              if (this.prompts.H(argument.X()))
                throw DND.H("Unsupported use of prompt [{0}].", new string[1]
                {
                  argument.X()
                });
              // Column names are lowercased before the lookup.
              string lower = argument.X().ToLower();
              Ezf columnInfo = this.columns.k(lower);
              string alias = columnInfo.Lr("other:alias");
              if (Hw.HY(function.X(), "count"))
                alias = "";
              return function.X() + "(" + alias + ")";
            }
          }
        }
      }
      finally
      {
        if (enumerator != null)
          ((System.IDisposable) enumerator).Dispose();
      }
      throw DND.H("The following function is not supported: {0}.", new string[1]
      {
        function.X()
      });
    }

    /// <summary>
    /// Renders a column reference as its alias, a function through BuildFunction, or a literal
    /// through lP.l; any other node gives "". allowMultiInstance is false only for GROUP BY, where
    /// multi-instance and currency columns and all functions are rejected.
    /// </summary>
    private string BuildExpression(ERU expression, bool allowMultiInstance)
    {
      string result = "";
      if (expression is EcU)
      {
        EcU columnRef = (EcU) expression;
        if (this.prompts.H(columnRef.X()))
          throw DND.H("Unsupported use of prompt [{0}].", new string[1]
          {
            columnRef.X()
          });
        Ezf columnInfo = this.columns.k(columnRef.X());
        string type = columnInfo.Lr("type");
        if ((Hw.HY(type, "Multi-instance") || Hw.HY(type, "currency")) && !allowMultiInstance)
          throw DND.H("The following attribute is multi-instance and Group By is not supported: {0}.", new string[1]
          {
            columnInfo.e()
          });
        result += columnInfo.Lr("other:alias");
      }
      if (expression is EcR)
      {
        if (!allowMultiInstance)
          throw DND.H("The following function is not supported: {0}.", new string[1]
          {
            ((EcR) expression).X()
          });
        result = this.BuildFunction((EcR) expression);
      }
      if (expression is ENM)
      {
        zS literal = new zS();
        lP.l((ENM) expression, (zP) literal);
        result = literal.K;
      }
      return result;
    }

    /// <summary>
    /// Formats a value by column data type: 3 gives TRUE or FALSE from Hw.Hs with a false default,
    /// 5 and 6 are quoted using the Djb patterns (every Z becomes -0000 for 6), 16 is quoted and
    /// escaped by p, and any other type is returned as is.
    /// </summary>
    public static string M(string value, int dataType)
    {
      switch (dataType)
      {
        case 3:
          return Hw.Hs(value, false) ? "TRUE" : "FALSE";
        case 5:
          return "'" + ww.e(value).@is(Djb.F) + "'";
        case 6:
          return "'" + ww.e(value).@is(Djb.g).Replace("Z", "-0000") + "'";
        case 16:
          return "'" + Djj.p(value) + "'";
        default:
          return value;
      }
    }

    /// <summary>
    /// Backslashes are doubled before quotes are escaped, so the backslash added for a quote isn't
    /// doubled again: O'Brien becomes O\'Brien, a\b becomes a\\b.
    /// </summary>
    public static string p(string value)
    {
      string result = value.Replace("\\", "\\\\").Replace("'", "\\'");
      return result;
    }

    /// <summary>
    /// Returns null for operators with no mapping; every caller throws on that.
    /// </summary>
    private string GetOperator(Eow op)
    {
      switch (op)
      {
        case (Eow) 1:
          return "=";
        case (Eow) 6:
          return "!=";
        case (Eow) 2:
          return ">=";
        case (Eow) 4:
          return "<=";
        case (Eow) 5:
          return "<";
        case (Eow) 3:
          return ">";
        case (Eow) 8:
          return "is empty";
        case (Eow) 7:
          return "is not empty";
        case (Eow) 12:
          return "in";
        case (Eow) 13:
          return "not in";
        case (Eow) 14:
          return "contains";
        default:
          return (string) null;
      }
    }

    /// <summary>
    /// Every list item is cast to ENM and formatted with the column's data type, e.g. "(1,2)" for a
    /// numeric column.
    /// </summary>
    private string BuildList(int dataType, Eco list)
    {
      ERU[] items = list.f();
      DDv builder = new DDv();
      builder.Kh("(");
      foreach (ERU item in items)
      {
        if (builder.b() > 1)
          builder.Kh(",");
        builder.Kh(Djj.M(((ENM) item).t(), dataType));
      }
      builder.Kh(")");
      string result = builder.ToString();
      return result;
    }

    /// <summary>
    /// Zero or negative offsets and limits give an empty parameter, so nothing is sent for them.
    /// </summary>
    private string BuildOffset(int offset)
    {
      string result = "";
      if (offset > 0)
        result = "offset=" + (object) offset;
      return result;
    }

    private string BuildLimit(int limit)
    {
      string result = "";
      if (limit > 0)
        result = "limit=" + (object) limit;
      return result;
    }

    /// <summary>
    /// A HAVING condition can't contain prompt values; if AppendCondition reports it as handled,
    /// the build fails.
    /// </summary>
    private string BuildHaving(ERz condition)
    {
      DDv builder = new DDv();
      if (condition != null)
      {
        builder.Kh(" HAVING ");
        if (this.AppendCondition((ERU) condition, builder))
          throw DND.H("Unsupported condition in {0} clause.", new string[1]
          {
            "HAVING"
          });
      }
      string result = builder.ToString();
      return result;
    }

    private string BuildGroupBy(ERx<ERU> groupBy)
    {
      DDv builder = new DDv();
      if (groupBy.f() > 0)
      {
        builder.Kh(" GROUP BY ");
        for (int i = 0; i < groupBy.f(); ++i)
        {
          if (i > 0)
            builder.Kh(" , ");
          // GROUP BY passes false, which rejects functions and multi-instance or currency columns.
          builder.Kh(this.BuildExpression(groupBy.l(i), false));
        }
        builder.Kh(" ");
      }
      string result = builder.ToString();
      return result;
    }

    private string BuildOrderBy(ERx<EUU> orderBy)
    {
      DDv builder = new DDv();
      if (orderBy.f() > 0)
      {
        builder.Kh(" ORDER BY ");
        for (int i = 0; i < orderBy.f(); ++i)
        {
          if (i > 0)
            builder.Kh(" , ");
          builder.Kh(this.BuildExpression(orderBy.l(i).a(), true));
          // ERD 0 sorts ascending; every other direction value is written as Desc.
          if (orderBy.l(i).O() == (ERD) 0)
            builder.Kh(" Asc");
          else
            builder.Kh(" Desc");
        }
        builder.Kh(" ");
      }
      string result = builder.ToString();
      return result;
    }
  }
}
