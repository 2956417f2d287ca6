using System;

namespace QueryEngine
{

  /// <summary>
  /// A condition that negates the boolean value of the wrapped expression.
  /// </summary>
  internal sealed class ConditionWrapper : Expression
  {
    /// <summary>
    /// The wrapped expression.
    /// </summary>
    private readonly ExpressionBase inner;

    /// <summary>
    /// Initializes a new instance of the <see cref="ConditionWrapper"/> class.
    /// </summary>
    /// <param name="inner">The wrapped expression</param>
    public ConditionWrapper(ExpressionBase inner)
    {
      this.inner = inner;
    }

    /// <summary>
    /// Checks whether this object is constant.
    /// </summary>
    /// <returns>True</returns>
    public override bool IsConstant()
    {
      bool b = true;
      return b;
    }

    /// <summary>
    /// Prepares the wrapped expression, if it is a condition.
    /// </summary>
    public override void Prepare()
    {
      // Only an inner Expression is prepared; any other ExpressionBase is left as it is.
      bool c = !(inner is Expression);
      if (!c)
      {
        Expression expression = (Expression)inner;
        expression.Prepare();
      }
    }

    /// <summary>
    /// Checks whether the wrapped expression has a value.
    /// </summary>
    /// <returns>The result of the wrapped expression</returns>
    public override bool HasValue()
    {
      bool b = inner.HasValue();
      return b;
    }

    /// <summary>
    /// Evaluates the wrapped expression and negates it.
    /// </summary>
    /// <returns>"TRUE" or "FALSE", or a null value if the wrapped expression gives no logical value</returns>
    public override ColumnMeta Evaluate()
    {
      // Only a logical value is negated; a missing value or any other kind of value falls through
      // to the null value at the end.
      bool flag = this.inner.HasValue();
      ColumnMeta result;
      if (flag)
      {
        ColumnMeta value = this.inner.Evaluate();
        flag = value.n() == ValueKind.Logical;
        if (flag)
        {
          bool flag2 = false;
          try
          {
            // If the conversion throws, flag2 stays false, so the result is "TRUE" just as for a
            // false input.
            flag2 = value.p(false);
          }
          catch (System.Exception)
          {
          }
          flag = !flag2;
          if (flag)
          {
            result = new ColumnMeta(ValueKind.Logical, "TRUE");
            return result;
          }
          result = new ColumnMeta(ValueKind.Logical, "FALSE");
          return result;
        }
      }
      result = ColumnMeta.E();
      return result;
    }

    /// <summary>
    /// Passes the visitor on to the wrapped condition.
    /// </summary>
    /// <param name="s">The visitor</param>
    public override void Accept(IVisitor s)
    {
      // A visitor never reaches an inner value that is not an Expression.
      bool flag = this.inner is Expression;
      if (flag)
      {
        ((Expression)this.inner).Accept(s);
      }
    }

    /// <summary>
    /// Exposes the wrapped expression.
    /// </summary>
    /// <returns>The wrapped expression</returns>
    public ExpressionBase GetInner()
    {
      ExpressionBase result = this.inner;
      return result;
    }

    /// <summary>
    /// Creates a copy of this expression.
    /// </summary>
    /// <returns>A copy of this expression</returns>
    public override object Clone()
    {
      ExpressionBase expression = GetInner();
      // Only an inner Expression is deep copied; any other inner object is shared between the
      // original and the copy.
      bool flag = expression is Expression;
      if (flag)
      {
        expression = (ExpressionBase)((Expression)expression).Clone();
      }
      object result = new ConditionWrapper(expression);
      return result;
    }
  }

  /// <summary>
  /// A column that refers to a literal value.
  /// </summary>
  internal sealed class ColumnReference2 : ColumnBase, IVisitable
  {
    /// <summary>
    /// The referenced value.
    /// </summary>
    private readonly ColumnRef target;

    /// <summary>
    /// Constructs a ColumnReference2 without a name.
    /// </summary>
    /// <param name="target">The referenced value</param>
    public ColumnReference2(ColumnRef target)
      : base(null, null)
    {
      this.target = target;
    }

    /// <summary>
    /// Constructs a ColumnReference2 with a name.
    /// </summary>
    /// <param name="name">The column name</param>
    /// <param name="target">The referenced value</param>
    public ColumnReference2(string name, ColumnRef target)
      : base(name, name)
    {
      this.target = target;
    }

    /// <summary>
    /// Exposes the referenced value.
    /// </summary>
    /// <returns>The referenced value</returns>
    public override ExpressionBase GetTarget()
    {
      ExpressionBase result = target;
      return result;
    }

    /// <summary>
    /// Creates a copy of this column.
    /// </summary>
    /// <returns>A copy of this column</returns>
    public override object Clone()
    {
      // The copy shares the same target object rather than a copy of it.
      ColumnReference2 result = new ColumnReference2(this.n(), target);
      result.SetParent(this);
      object result2 = result;
      return result2;
    }

    /// <summary>
    /// Never matches a name.
    /// </summary>
    /// <param name="name">Ignored</param>
    /// <returns>Always false</returns>
    public override bool Equals(string name)
    {
      // Name lookup never matches this column, even when it was built with a name.
      bool result = false;
      return result;
    }

    /// <summary>
    /// Checks whether a value is referenced.
    /// </summary>
    /// <returns>True if a value is referenced</returns>
    public override bool HasValue()
    {
      bool result = !(target == null);
      return result;
    }

    /// <summary>
    /// Evaluates the referenced value.
    /// </summary>
    /// <returns>The value, or a null value if there is none</returns>
    public override ColumnMeta Evaluate()
    {
      ColumnMeta result;
      bool flag = target == null;
      if (!flag)
      {
        result = target.Evaluate();
      }
      else
      {
        result = ColumnMeta.E();
      }
      return result;
    }

    /// <summary>
    /// Checks whether this column has an alias.
    /// </summary>
    /// <returns>True if the column has an alias</returns>
    public override bool HasExplicitAlias()
    {
      bool result;
      // The name given to the two-argument constructor serves as the alias, so any named instance
      // counts as explicitly aliased.
      bool flag = this.n() == null;
      if (!flag)
      {
        result = true;
      }
      else
      {
        result = false;
      }
      return result;
    }
  }

  /// <summary>
  /// The COPY statement, which loads rows into a table from the standard input.
  /// </summary>
  internal class CopyStatement : IQueryNode
  {
    /// <summary>
    /// The source of the copied data.
    /// </summary>
    private string source;

    /// <summary>
    /// The options given after WITH.
    /// </summary>
    private string options;

    /// <summary>
    /// The statement text.
    /// </summary>
    private string text;

    /// <summary>
    /// The target columns.
    /// </summary>
    private ColumnList<ColumnBase> columns;

    /// <summary>
    /// Constructs a CopyStatement.
    /// </summary>
    /// <param name="table">The target table</param>
    /// <param name="columns">The target columns</param>
    /// <param name="source">The source of the copied data</param>
    /// <param name="options">The options given after WITH</param>
    /// <param name="dialect">The SQL dialect</param>
    public CopyStatement(QueryField table, ColumnList<ColumnBase> columns, string source, string options, SqlDialect2 dialect)
      : base(dialect)
    {
      fei = table;
      this.columns = columns;
      this.source = source;
      this.options = options;
      // The text is built once here; later changes to the shared column list do not show up in
      // ToString.
      text = BuildText();
    }

    /// <summary>
    /// Does nothing.
    /// </summary>
    /// <param name="s">Ignored</param>
    public override void Accept(IVisitor s)
    {
    }

    /// <summary>
    /// Creates a copy of this statement.
    /// </summary>
    /// <returns>A copy of this statement</returns>
    public override object Clone()
    {
      // The clone shares the table, the column list and the dialect with this statement.
      object result = new CopyStatement(fei, columns, source, options, fef);
      return result;
    }

    /// <summary>
    /// Builds the statement text.
    /// </summary>
    /// <returns>The statement text</returns>
    private string BuildText()
    {
      TextBuilder builder = new TextBuilder();
      builder.NV("COPY ").NV(fei.QualifyWith('"'));
      // The column list is left out when there are no columns or when the first one is a
      // projection, so the statement then targets every column.
      bool flag = columns == null || columns.C() <= 0 || columns.t(0) is ColumnProjection;
      if (!flag)
      {
        builder.NV("(");
        // Columns are joined with ", ", so for columns a and b this gives "(a, b)" with no
        // trailing separator.
        for (int i = 0; i < columns.C(); i++)
        {
          ColumnBase column = columns.t(i);
          builder.NV(column.h());
          flag = i == columns.C() - 1;
          if (!flag)
          {
            builder.NV(", ");
          }
        }
        builder.NV(")");
      }
      // The options are appended as given, so a null or empty value leaves "WITH " at the end.
      builder.NV(" FROM STDIN WITH " + options);
      string result = builder.ToString();
      return result;
    }

    /// <summary>
    /// Exposes the target columns.
    /// </summary>
    /// <returns>The target columns</returns>
    public override ColumnList<ColumnBase> GetColumns()
    {
      ColumnList<ColumnBase> result = columns;
      return result;
    }

    /// <summary>
    /// Returns the statement text.
    /// </summary>
    /// <returns>The statement text</returns>
    public override string ToString()
    {
      string result = text;
      return result;
    }
  }

  /// <summary>
  /// The CREATE TABLE statement, either with column definitions or with AS and a query.
  /// </summary>
  internal class CreateTableStatement2 : IQueryNode
  {
    /// <summary>
    /// Checks whether IF NOT EXISTS was given.
    /// </summary>
    /// <returns>True if IF NOT EXISTS was given</returns>
    public bool IsIfNotExists()
    {
      bool result = ifNotExists;
      return result;
    }

    /// <summary>
    /// Exposes the words given between CREATE and TABLE.
    /// </summary>
    /// <returns>The modifiers</returns>
    public string GetModifiers()
    {
      string result = modifiers;
      return result;
    }

    /// <summary>
    /// Sets the words given between CREATE and TABLE.
    /// </summary>
    /// <param name="value">The modifiers</param>
    public void SetModifiers(string value)
    {
      modifiers = value;
    }

    /// <summary>
    /// Sets the ON COMMIT action.
    /// </summary>
    /// <param name="value">The action</param>
    public void SetOnCommit(string value)
    {
      onCommit = value;
    }

    /// <summary>
    /// Exposes the ON COMMIT action.
    /// </summary>
    /// <returns>The action</returns>
    public string GetOnCommit()
    {
      string result = onCommit;
      return result;
    }

    /// <summary>
    /// Exposes the column definitions.
    /// </summary>
    /// <returns>The column definitions</returns>
    public ColumnList<ColumnDefinition2> GetColumnDefinitions()
    {
      ColumnList<ColumnDefinition2> result = columns;
      return result;
    }

    /// <summary>
    /// Exposes the query given after AS.
    /// </summary>
    /// <returns>The query</returns>
    public ColumnSource GetSourceQuery()
    {
      ColumnSource result = sourceQuery;
      return result;
    }

    /// <summary>
    /// Sets the column definitions.
    /// </summary>
    /// <param name="value">The column definitions</param>
    public void SetColumns(ColumnList<ColumnDefinition2> value)
    {
      columns = value;
    }

    /// <summary>
    /// Does nothing.
    /// </summary>
    /// <param name="s">Ignored</param>
    public override void Accept(IVisitor s)
    {
    }

    private ColumnList<ColumnDefinition2> columns = new ColumnList<ColumnDefinition2>();
    private bool ifNotExists = false;
    private ColumnSource sourceQuery = null;
    private string modifiers = "";
    private string onCommit = null;

    /// <summary>
    /// Constructs an empty CreateTableStatement2.
    /// </summary>
    /// <param name="dialect">The SQL dialect</param>
    public CreateTableStatement2(SqlDialect2 dialect)
      : base(dialect)
    {
    }

    /// <summary>
    /// Parses a CREATE TABLE statement.
    /// </summary>
    /// <param name="reader">The tokens of the statement</param>
    /// <param name="dialect">The SQL dialect</param>
    public CreateTableStatement2(TokenReader reader, SqlDialect2 dialect)
      : base(dialect)
    {
      // The first token is the CREATE keyword.
      reader.ReadToken();
      SqlToken token = reader.PeekToken();
      // Every word before TABLE is collected as a modifier; the loop also stops when the tokens
      // run out.
      bool flag = !token.TextEquals("TABLE") && !token.IsEmpty();
      while (flag)
      {
        // The first word is stored as is and later ones are joined with a space, so "CREATE GLOBAL
        // TEMPORARY TABLE" gives "GLOBAL TEMPORARY".
        bool flag2 = modifiers != null && modifiers.Length != 0;
        if (!flag2)
        {
          modifiers = token.text;
        }
        else
        {
          modifiers = modifiers + " " + token.text;
        }
        reader.ReadToken();
        token = reader.PeekToken();
        flag = !token.TextEquals("TABLE") && !token.IsEmpty();
      }
      reader.Consume("TABLE");
      ParseTableName(reader);
      token = reader.PeekToken();
      // With AS the table is defined by a query and the column definitions stay empty; otherwise
      // column definitions are parsed.
      flag = !token.TextEquals("AS");
      if (!flag)
      {
        reader.ReadToken();
        sourceQuery = ColumnRefHelper.qy(reader, dialect);
      }
      else
      {
        ColumnRefHelper.Y(reader, columns, fef);
      }
      token = reader.PeekToken();
      flag = !token.TextEquals("ON");
      if (!flag)
      {
        // For ON COMMIT DELETE ROWS the single word between COMMIT and ROWS, here "DELETE",
        // becomes the action.
        reader.ReadToken();
        reader.Consume("COMMIT");
        token = reader.ReadToken();
        onCommit = token.text;
        reader.Consume("ROWS");
      }
    }

    /// <summary>
    /// Parses the optional IF NOT EXISTS and the table name.
    /// </summary>
    /// <param name="reader">The tokens of the statement</param>
    private void ParseTableName(TokenReader reader)
    {
      SqlToken token = reader.PeekToken();
      bool flag = !token.TextEquals("IF");
      if (!flag)
      {
        reader.ReadToken();
        // After IF is read, NOT and EXISTS are handed back to the reader before the name is
        // parsed, and the flag records that the clause was given.
        reader.Prepend("NOT");
        reader.Prepend("EXISTS");
        ifNotExists = true;
        token = reader.PeekToken();
      }
      // An empty token here means the statement ended before the table name.
      flag = !token.IsEmpty();
      if (!flag)
      {
        throw reader.CreateError(ErrorFactory2.h("Expected table name but statement ended prematurely.", new object[0]));
      }
      QueryField field = ColumnRefHelper.qB(reader, C());
      feh = field.GetColumnName();
      // The column name of the parsed field serves as both name and alias of the table.
      fei = new QueryField(field.GetSchemaName(), field.GetTableName(), feh, feh);
    }

    /// <summary>
    /// Creates a copy of this statement.
    /// </summary>
    /// <returns>A copy of this statement</returns>
    public override object Clone()
    {
      CreateTableStatement2 result = new CreateTableStatement2((SqlDialect2)null);
      result.CopyFrom(this);
      object result2 = result;
      return result2;
    }

    /// <summary>
    /// Copies the state of another statement into this one.
    /// </summary>
    /// <param name="node">The statement to copy</param>
    protected override void CopyFrom(IQueryNode node)
    {
      base.CopyFrom(node);
      CreateTableStatement2 source = (CreateTableStatement2)node;
      // Column definitions and the source query are deep copied so a clone can be changed without
      // touching the original.
      columns = source.columns == null ? null : (ColumnList<ColumnDefinition2>)source.columns.Clone();
      ifNotExists = source.ifNotExists;
      modifiers = source.modifiers;
      onCommit = source.onCommit;
      sourceQuery = source.GetSourceQuery() == null ? null : (ColumnSource)source.GetSourceQuery().Clone();
    }
  }

  /// <summary>
  /// The CREATE [LOCAL] VIEW statement.
  /// </summary>
  internal class CreateViewStatement : IQueryNode
  {
    private bool isLocal = false;
    private ColumnList<ColumnBase> columns = null;
    private ColumnSource query = null;

    /// <summary>
    /// Parses a CREATE VIEW statement.
    /// </summary>
    /// <param name="reader">The tokens of the statement</param>
    /// <param name="dialect">The SQL dialect</param>
    public CreateViewStatement(TokenReader reader, SqlDialect2 dialect)
      : base(dialect)
    {
      this.Parse(reader);
    }

    /// <summary>
    /// Constructs an empty CreateViewStatement.
    /// </summary>
    /// <param name="dialect">The SQL dialect</param>
    public CreateViewStatement(SqlDialect2 dialect)
      : base(dialect)
    {
    }

    /// <summary>
    /// Parses the statement.
    /// </summary>
    /// <param name="reader">The tokens of the statement</param>
    private void Parse(TokenReader reader)
    {
      reader.ReadToken();
      SqlToken token = reader.PeekToken();
      bool flag = !token.TextEquals("LOCAL");
      if (!flag)
      {
        // LOCAL is optional and only sets the flag.
        reader.ReadToken();
        isLocal = true;
      }
      reader.Prepend("VIEW");
      fei = ColumnRefHelper.Z(reader, fef);
      feh = fei.GetColumnName();
      token = reader.PeekToken();
      // A column list in parentheses is optional.
      flag = !token.Equals(SqlToken.OpenParen);
      if (!flag)
      {
        reader.ReadToken();
        columns = ColumnRefHelper.R(reader, this);
        reader.Prepend(SqlToken.CloseParen.text);
      }
      reader.Prepend("AS");
      query = ColumnRefHelper.qy(reader, fef);
    }

    /// <summary>
    /// Does nothing.
    /// </summary>
    /// <param name="s">Ignored</param>
    public override void Accept(IVisitor s)
    {
    }

    /// <summary>
    /// Creates a copy of this statement.
    /// </summary>
    /// <returns>A copy of this statement</returns>
    public override object Clone()
    {
      CreateViewStatement result = new CreateViewStatement((SqlDialect2)null);
      result.CopyFrom(this);
      object result2 = result;
      return result2;
    }

    /// <summary>
    /// Exposes the view columns.
    /// </summary>
    /// <returns>The view columns</returns>
    public override ColumnList<ColumnBase> GetColumns()
    {
      ColumnList<ColumnBase> result = columns;
      return result;
    }

    /// <summary>
    /// Exposes the query of the view.
    /// </summary>
    /// <returns>The query</returns>
    public ColumnSource GetQuery()
    {
      ColumnSource result = query;
      return result;
    }

    /// <summary>
    /// Checks whether the view is local.
    /// </summary>
    /// <returns>True if LOCAL was given</returns>
    public bool IsLocal()
    {
      bool result = isLocal;
      return result;
    }

    /// <summary>
    /// Copies the state of another statement into this one.
    /// </summary>
    /// <param name="node">The statement to copy</param>
    protected override void CopyFrom(IQueryNode node)
    {
      base.CopyFrom(node);
      CreateViewStatement source = (CreateViewStatement)node;
      // Unlike the other statements, the copy shares the column list and the query with the source
      // instead of cloning them.
      columns = source.GetColumns();
      isLocal = source.IsLocal();
      query = source.GetQuery();
    }
  }

  /// <summary>
  /// A named scope of column definitions that belongs to a routine and may have a parent scope.
  /// </summary>
  internal sealed class NameScope : IValueSource
  {
    private readonly RoutineReference owner;
    private readonly string name;
    private readonly ColumnList<ColumnDefinition2> entries;
    private readonly NameScope parent;

    /// <summary>
    /// Constructs a NameScope.
    /// </summary>
    /// <param name="owner">The routine the scope belongs to</param>
    /// <param name="name">The name of the scope</param>
    /// <param name="entries">The column definitions</param>
    /// <param name="parent">The enclosing scope</param>
    public NameScope(RoutineReference owner, string name, ColumnList<ColumnDefinition2> entries, NameScope parent)
    {
      this.owner = owner;
      this.name = name;
      this.entries = entries;
      this.parent = parent;
    }

    public RoutineReference GetOwner()
    {
      RoutineReference result = owner;
      return result;
    }

    public string GetName()
    {
      string result = name;
      return result;
    }

    public NameScope GetParent()
    {
      NameScope result = parent;
      return result;
    }

    public ColumnList<ColumnDefinition2> GetEntries()
    {
      ColumnList<ColumnDefinition2> result = entries;
      return result;
    }

    /// <summary>
    /// Finds the column definition with the given name.
    /// </summary>
    /// <param name="columnName">The column name</param>
    /// <returns>The column definition, or null if there is none</returns>
    public ColumnDefinition2 FindEntry(string columnName)
    {
      // Entries are searched in order and the first name match wins; the enumerator is disposed
      // even when the search returns early.
      ItemSequence<ColumnDefinition2> items = entries.n();
      try
      {
        while (items.MoveNext())
        {
          ColumnDefinition2 entry = items.Current;
          bool flag = StringUtil.Qn(columnName, entry.u);
          if (flag)
          {
            return entry;
          }
        }
      }
      finally
      {
        bool flag = items == null;
        if (!flag)
        {
          ((IDisposable)items).Dispose();
        }
      }
      return null;
    }

    /// <summary>
    /// Finds the column definition a column refers to, if the column's table is this scope or not given.
    /// </summary>
    /// <param name="column">The column</param>
    /// <returns>The column definition, or null if there is none</returns>
    public ColumnDefinition2 FindEntryFor(ColumnBase column)
    {
      QueryField table = column.GetTable();
      string alias = "";
      bool flag = table == null;
      if (!flag)
      {
        alias = table.GetAlias();
      }
      ColumnDefinition2 result = null;
      // A column without a table alias is looked up here directly; a column with an alias is only
      // looked up when the alias matches this scope's name.
      flag = StringUtil.yv(alias);
      if (!flag)
      {
        flag = !StringUtil.Qn(alias, name);
        if (!flag)
        {
          result = FindEntry(column.h());
        }
      }
      else
      {
        result = FindEntry(column.h());
      }
      return result;
    }

    /// <summary>
    /// Checks whether a column can be resolved in this scope, optionally also in the enclosing scopes.
    /// </summary>
    /// <param name="column">The column</param>
    /// <param name="searchParents">Whether the enclosing scopes are searched too</param>
    /// <returns>True if the column was resolved</returns>
    public bool ResolveReference(ColumnBase column, bool searchParents)
    {
      ColumnDefinition2 entry = this.FindEntryFor(column);
      bool result;
      // The search goes to the enclosing scope only when nothing was found here, parents are
      // wanted and a parent exists; it ends at the outermost scope.
      bool flag = entry != null || !searchParents || parent == null;
      if (!flag)
      {
        result = parent.ResolveReference(column, searchParents);
      }
      else
      {
        result = !(entry == null);
      }
      return result;
    }

    /// <summary>
    /// Creates a copy of this scope.
    /// </summary>
    /// <returns>A copy of this scope</returns>
    public object GetValue()
    {
      // The copy shares the owner, the entries and the parent with this scope.
      object result = new NameScope(owner, name, entries, parent);
      return result;
    }

    /// <summary>
    /// Creates a field for the name of this scope.
    /// </summary>
    /// <returns>The field</returns>
    public QueryField GetIdentifier()
    {
      QueryField result = QueryField.FromName(name);
      return result;
    }
  }

  /// <summary>
  /// The DELETE statement.
  /// </summary>
  internal class DeleteStatement2 : IQueryNode
  {
    private ColumnSource query;
    private Expression condition;
    private ReturningClause returning;

    /// <summary>
    /// Passes the visitor to the table and the condition.
    /// </summary>
    /// <param name="s">The visitor</param>
    public override void Accept(IVisitor s)
    {
      s.VisitRequest(fei);
      s.VisitFault(condition);
    }

    public ReturningClause GetReturningClause()
    {
      ReturningClause result = returning;
      return result;
    }

    public override Expression GetCondition()
    {
      Expression result = condition;
      return result;
    }

    public override void SetCondition(Expression value)
    {
      condition = value;
    }

    /// <summary>
    /// Adds a condition, joined to the existing one with AND.
    /// </summary>
    /// <param name="value">The condition to add</param>
    public override void AddCondition(Expression value)
    {
      bool flag = !(condition == null);
      if (!flag)
      {
        condition = value;
      }
      else
      {
        // A new condition is joined to the existing one with AND, so repeated calls build a
        // left-nested chain.
        condition = new BinaryExpression(condition, Connective.And, value);
      }
    }

    /// <summary>
    /// Constructs an empty DeleteStatement2.
    /// </summary>
    /// <param name="dialect">The SQL dialect</param>
    public DeleteStatement2(SqlDialect2 dialect)
      : base(dialect)
    {
    }

    /// <summary>
    /// Parses a DELETE statement.
    /// </summary>
    /// <param name="reader">The tokens of the statement</param>
    /// <param name="dialect">The SQL dialect</param>
    public DeleteStatement2(TokenReader reader, SqlDialect2 dialect)
      : base(dialect)
    {
      reader.Consume("DELETE");
      ParseTable(reader);
      // The position is saved because two tokens are read ahead to look for WHERE EXISTS.
      int position = reader.GetPosition();
      // The second token is only read when the first is WHERE; for WHERE EXISTS the subquery is
      // kept and the condition stays null.
      bool flag = !reader.ReadToken().TextEquals("WHERE") || !reader.ReadToken().TextEquals("EXISTS");
      if (!flag)
      {
        query = ColumnRefHelper.qy(reader, dialect);
      }
      else
      {
        // Without WHERE EXISTS the reader is rewound so the condition parser sees the tokens from
        // the start again.
        reader.SetPosition(position);
        condition = ColumnRefHelper.W(reader, this);
        ColumnRefHelper.S(this, reader);
      }
    }

    public ColumnSource GetQuery()
    {
      ColumnSource result = query;
      return result;
    }

    public void SetQuery(ColumnSource value)
    {
      query = value;
    }

    /// <summary>
    /// Creates a copy of this statement.
    /// </summary>
    /// <returns>A copy of this statement</returns>
    public override object Clone()
    {
      DeleteStatement2 result = new DeleteStatement2((SqlDialect2)null);
      result.CopyFrom(this);
      object result2 = result;
      return result2;
    }

    /// <summary>
    /// Copies the state of another statement into this one.
    /// </summary>
    /// <param name="node">The statement to copy</param>
    protected override void CopyFrom(IQueryNode node)
    {
      base.CopyFrom(node);
      DeleteStatement2 source = (DeleteStatement2)node;
      query = source.query == null ? null : (ColumnSource)source.query.Clone();
      condition = source.condition == null ? null : (Expression)source.condition.Clone();
      returning = source.returning == null ? null : (ReturningClause)source.returning.Clone();
    }

    /// <summary>
    /// Parses the optional FROM, the table name and the returning clause.
    /// </summary>
    /// <param name="reader">The tokens of the statement</param>
    private void ParseTable(TokenReader reader)
    {
      SqlToken token = reader.PeekToken();
      bool flag = !token.TextEquals("FROM");
      if (!flag)
      {
        // An optional FROM after DELETE is handed back to the reader before the table name is
        // parsed.
        reader.Prepend("FROM");
      }
      QueryField field = ColumnRefHelper.qB(reader, fef);
      // An empty table name means the statement ended before the name.
      flag = !StringUtil.yv(field.GetColumnName());
      if (!flag)
      {
        throw reader.CreateError(ErrorFactory2.h("Expected table name but statement ended prematurely.", new object[0]));
      }
      feh = field.GetColumnName();
      fei = new QueryField(field.GetSchemaName(), field.GetTableName(), feh, feh);
      returning = ColumnRefHelper.J(reader, this);
    }
  }

  /// <summary>
  /// The DROP TABLE, DROP VIEW and DROP LOCAL VIEW statements.
  /// </summary>
  internal class DropStatement : IQueryNode
  {
    private bool ifExists = false;
    /// <summary>
    /// TABLE is the default kind until the parser finds another.
    /// </summary>
    private string objectType = "TABLE";

    /// <summary>
    /// Constructs an empty DropStatement.
    /// </summary>
    /// <param name="dialect">The SQL dialect</param>
    public DropStatement(SqlDialect2 dialect)
      : base(dialect)
    {
    }

    /// <summary>
    /// Checks whether IF EXISTS was given.
    /// </summary>
    /// <returns>True if IF EXISTS was given</returns>
    public bool IsIfExists()
    {
      bool result = ifExists;
      return result;
    }

    /// <summary>
    /// Does nothing.
    /// </summary>
    /// <param name="s">Ignored</param>
    public override void Accept(IVisitor s)
    {
    }

    /// <summary>
    /// Parses a DROP statement.
    /// </summary>
    /// <param name="reader">The tokens of the statement</param>
    /// <param name="dialect">The SQL dialect</param>
    public DropStatement(TokenReader reader, SqlDialect2 dialect)
      : base(dialect)
    {
      reader.ReadToken();
      SqlToken token = reader.PeekToken();
      bool flag = !token.TextEquals("TABLE");
      if (!flag)
      {
        reader.ReadToken();
        objectType = "TABLE";
      }
      else
      {
        // After DROP, TABLE gives a table, LOCAL gives a local view, and any other token is taken
        // as the start of a plain view.
        flag = !token.TextEquals("LOCAL");
        if (!flag)
        {
          reader.ReadToken();
          reader.Prepend("VIEW");
          objectType = "LOCAL VIEW";
        }
        else
        {
          reader.Prepend("VIEW");
          objectType = "VIEW";
        }
      }
      ParseTableName(reader);
    }

    /// <summary>
    /// Creates a copy of this statement.
    /// </summary>
    /// <returns>A copy of this statement</returns>
    public override object Clone()
    {
      DropStatement result = new DropStatement((SqlDialect2)null);
      result.CopyFrom(this);
      object result2 = result;
      return result2;
    }

    /// <summary>
    /// Exposes the kind of the dropped object.
    /// </summary>
    /// <returns>"TABLE", "VIEW" or "LOCAL VIEW"</returns>
    public string GetObjectType()
    {
      string result = objectType;
      return result;
    }

    /// <summary>
    /// Copies the state of another statement into this one.
    /// </summary>
    /// <param name="node">The statement to copy</param>
    protected override void CopyFrom(IQueryNode node)
    {
      base.CopyFrom(node);
      DropStatement source = (DropStatement)node;
      ifExists = source.ifExists;
      objectType = source.objectType;
    }

    /// <summary>
    /// Parses the optional IF EXISTS and the name of the dropped object.
    /// </summary>
    /// <param name="reader">The tokens of the statement</param>
    private void ParseTableName(TokenReader reader)
    {
      SqlToken token = reader.PeekToken();
      bool flag = !token.TextEquals("IF");
      if (!flag)
      {
        reader.ReadToken();
        // After IF is read, EXISTS is handed back to the reader before the name is parsed, and the
        // flag records that the clause was given.
        reader.Prepend("EXISTS");
        ifExists = true;
        token = reader.PeekToken();
      }
      flag = !token.IsEmpty();
      if (!flag)
      {
        throw reader.CreateError(ErrorFactory2.h("Expected table name but statement ended prematurely.", new object[0]));
      }
      QueryField field = ColumnRefHelper.qB(reader, C());
      feh = field.GetColumnName();
      fei = new QueryField(field.GetSchemaName(), field.GetTableName(), feh, feh);
    }
  }

  /// <summary>
  /// A call of a stored procedure with positional or named arguments.
  /// </summary>
  internal class ProcedureCall : IQueryNode
  {
    private ColumnList<ColumnBase> parameters;

    /// <summary>
    /// Parses a procedure call.
    /// </summary>
    /// <param name="reader">The tokens of the statement</param>
    /// <param name="dialect">The SQL dialect</param>
    public ProcedureCall(TokenReader reader, SqlDialect2 dialect)
      : base(dialect)
    {
      // The first token is the keyword that starts the call.
      reader.ReadToken();
      this.ParseName(reader);
      ParseArguments(reader);
    }

    /// <summary>
    /// Constructs a procedure call from its parts.
    /// </summary>
    /// <param name="procedure">The procedure</param>
    /// <param name="parameters">The arguments</param>
    /// <param name="dialect">The SQL dialect</param>
    public ProcedureCall(QueryField procedure, ColumnList<ColumnBase> parameters, SqlDialect2 dialect)
      : base(dialect)
    {
      this.parameters = parameters;
      fei = procedure;
      feh = procedure.GetColumnName();
    }

    /// <summary>
    /// Constructs an empty ProcedureCall.
    /// </summary>
    /// <param name="dialect">The SQL dialect</param>
    public ProcedureCall(SqlDialect2 dialect)
      : base(dialect)
    {
    }

    /// <summary>
    /// Passes the visitor to the procedure.
    /// </summary>
    /// <param name="s">The visitor</param>
    public override void Accept(IVisitor s)
    {
      fei.Accept(s);
    }

    /// <summary>
    /// Exposes the arguments of the call.
    /// </summary>
    /// <returns>The arguments, or the base columns if none were parsed</returns>
    public override ColumnList<ColumnBase> GetColumns()
    {
      ColumnList<ColumnBase> result;
      // When no arguments were parsed the list stays null and the base columns are returned
      // instead.
      bool flag = parameters == null;
      if (!flag)
      {
        result = parameters;
      }
      else
      {
        result = base.GetColumns();
      }
      return result;
    }

    /// <summary>
    /// Creates a copy of this call.
    /// </summary>
    /// <returns>A copy of this call</returns>
    public override object Clone()
    {
      ProcedureCall result = new ProcedureCall((SqlDialect2)null);
      result.CopyFrom(this);
      object result2 = result;
      return result2;
    }

    /// <summary>
    /// Copies the state of another call into this one.
    /// </summary>
    /// <param name="node">The call to copy</param>
    protected override void CopyFrom(IQueryNode node)
    {
      base.CopyFrom(node);
      ProcedureCall source = (ProcedureCall)node;
      // The argument list is deep copied so a clone can be changed without touching the original.
      parameters = source.parameters == null ? null : (ColumnList<ColumnBase>)source.parameters.Clone();
    }

    /// <summary>
    /// Parses the procedure name.
    /// </summary>
    /// <param name="reader">The tokens of the statement</param>
    private void ParseName(TokenReader reader)
    {
      QueryField field = ColumnRefHelper.qB(reader, fef);
      bool flag = !StringUtil.yv(field.GetColumnName());
      if (!flag)
      {
        throw reader.CreateError(ErrorFactory2.h("Expected stored procedure name but statement ended prematurely.", new object[0]));
      }
      feh = field.GetColumnName();
      fei = new QueryField(field.GetSchemaName(), field.GetTableName(), feh, feh);
    }

    /// <summary>
    /// Parses the comma separated arguments, each either a value or a name = value pair.
    /// </summary>
    /// <param name="reader">The tokens of the statement</param>
    private void ParseArguments(TokenReader reader)
    {
      bool flag = !reader.HasMoreTokens();
      if (flag)
      {
        return;
      }
      // An empty first token is consumed and the list stays null, so a call with no arguments
      // keeps no argument list.
      flag = reader.PeekToken().IsEmpty();
      if (flag)
      {
        reader.ReadToken();
        return;
      }
      parameters = new ColumnList<ColumnBase>();
      while (reader.HasMoreTokens())
      {
        ExpressionBase name = null;
        ExpressionBase value = null;
        SqlToken token = reader.PeekToken();
        // A "?" word is a parameter marker and is parsed as an expression; another word or
        // identifier may be an argument name.
        flag = token.kind == TokenKind.Word && token.TextEquals("?");
        if (flag)
        {
          name = ColumnRefHelper.f(reader, this);
        }
        else
        {
          flag = token.kind == TokenKind.Word || token.kind == TokenKind.Identifier;
          if (flag)
          {
            name = new ColumnRef(token.text);
            reader.ReadToken();
          }
        }
        token = reader.PeekToken();
        // With "=" the argument is named and the token after it gives the value; a string, null or
        // boolean token is taken as such and any other token as a number.
        flag = token.TextEquals("=");
        if (flag)
        {
          reader.ReadToken();
          token = reader.PeekToken();
          if (token.IsValueToken())
          {
            value = ColumnRefHelper.f(reader, this);
          }
          else if (token.kind == TokenKind.StringLiteral)
          {
            value = new ColumnRef(ValueKind.Text, token.text);
            reader.ReadToken();
          }
          else if (token.kind == TokenKind.Null)
          {
            value = new ColumnRef(ColumnMeta.E());
            reader.ReadToken();
          }
          else if (token.kind == TokenKind.BooleanLiteral)
          {
            value = new ColumnRef(ValueKind.Logical, token.text);
            reader.ReadToken();
          }
          else
          {
            value = new ColumnRef(ValueKind.Number, token.text);
            reader.ReadToken();
          }
        }
        else if (name == null)
        {
          if (token.kind == TokenKind.StringLiteral)
          {
            value = new ColumnRef(ValueKind.Text, token.text);
          }
          else if (token.kind == TokenKind.BooleanLiteral)
          {
            value = new ColumnRef(ValueKind.Logical, token.text);
          }
          else if (token.kind == TokenKind.Null)
          {
            value = new ColumnRef(ColumnMeta.E());
          }
          else
          {
            value = new ColumnRef(ValueKind.Number, token.text);
          }
          fej.Add((ColumnRef)value);
          reader.ReadToken();
        }
        else
        {
          // A word not followed by "=" is a positional value rather than a name; unless the
          // following symbol is "?", it is also kept in fej.
          flag = reader.ReadSymbol().TextEquals("?");
          if (!flag)
          {
            fej.Add((ColumnRef)name);
          }
          value = name;
          name = null;
        }
        // Only a named argument gets a column name; a positional one gets null.
        ResultColumn column = new ResultColumn(name != null ? ((ColumnRef)name).X() : null, value);
        parameters.Add(column);
        token = reader.PeekToken();
        // Arguments must be separated by commas; the first token that is not a comma ends the
        // list.
        flag = !token.TextEquals(",");
        if (flag)
        {
          break;
        }
        reader.ReadToken();
      }
    }
  }

  /// <summary>
  /// A list of expressions.
  /// </summary>
  internal sealed class ExpressionList : ExpressionBase
  {
    private readonly ExpressionBase[] items;

    /// <summary>
    /// Constructs an ExpressionList.
    /// </summary>
    /// <param name="items">The expressions</param>
    public ExpressionList(ExpressionBase[] items)
    {
      this.items = items;
    }

    public ExpressionBase[] GetItems()
    {
      ExpressionBase[] result = items;
      return result;
    }

    /// <summary>
    /// A list has no single value.
    /// </summary>
    /// <returns>Always false</returns>
    public override bool HasValue()
    {
      bool result = false;
      return result;
    }

    /// <summary>
    /// A list has no single value.
    /// </summary>
    /// <returns>A null value</returns>
    public override ColumnMeta Evaluate()
    {
      ColumnMeta result = ColumnMeta.E();
      return result;
    }

    /// <summary>
    /// Creates a copy of this list.
    /// </summary>
    /// <returns>A copy of this list</returns>
    public override object Clone()
    {
      // The copy shares the item array with this list.
      ExpressionList result = new ExpressionList(items);
      result.SetParent(this);
      object result2 = result;
      return result2;
    }

    /// <summary>
    /// Does nothing.
    /// </summary>
    /// <param name="other">Ignored</param>
    protected override void SetParent(ExpressionBase other)
    {
    }
  }

  /// <summary>
  /// A reference to a function or routine with its arguments. When no alias is given, one is built
  /// from the name and the arguments.
  /// </summary>
  internal sealed class RoutineReference : ColumnBase, IVisitable
  {
    private readonly ColumnList<ExpressionBase> arguments;
    private readonly bool hasExplicitAlias;
    private readonly ArgumentOptions options;

    /// <summary>
    /// Without an explicit alias, one is built from the name and arguments and the alias is marked
    /// as generated.
    /// </summary>
    public RoutineReference(string name, ColumnList<ExpressionBase> arguments)
      : this(name, BuildAlias(name, arguments), arguments, false, null)
    {
    }

    public RoutineReference(string name, ColumnList<ExpressionBase> arguments, ArgumentOptions options)
      : this(name, BuildAlias(name, arguments), arguments, false, options)
    {
    }

    public RoutineReference(string name, string alias, ColumnList<ExpressionBase> arguments)
      : this(name, alias, arguments, true, null)
    {
    }

    public RoutineReference(string name, string alias, ColumnList<ExpressionBase> arguments, ArgumentOptions options)
      : this(name, alias, arguments, true, options)
    {
    }

    public RoutineReference(string name, string alias, ColumnList<ExpressionBase> arguments, bool hasExplicitAlias, ArgumentOptions options)
      : base(name, alias)
    {
      this.arguments = arguments;
      this.hasExplicitAlias = hasExplicitAlias;
      this.options = options;
    }

    /// <summary>
    /// Checks whether the given name is the name of the routine.
    /// </summary>
    /// <param name="name">The name to check</param>
    /// <returns>True if the names match</returns>
    public override bool Equals(string name)
    {
      bool result;
      // An empty name never matches.
      bool flag = StringUtil.yv(name);
      if (!flag)
      {
        result = StringUtil2.k(name, h());
      }
      else
      {
        result = false;
      }
      return result;
    }

    public ColumnList<ExpressionBase> GetArguments()
    {
      ColumnList<ExpressionBase> result = arguments;
      return result;
    }

    public ArgumentOptions GetOptions()
    {
      ArgumentOptions result = options;
      return result;
    }

    /// <summary>
    /// A routine reference has no constant value.
    /// </summary>
    /// <returns>Always false</returns>
    public override bool HasValue()
    {
      bool result = false;
      return result;
    }

    /// <summary>
    /// A routine reference has no constant value.
    /// </summary>
    /// <returns>Always null</returns>
    public override ColumnMeta Evaluate()
    {
      // This returns null, not a null value, so callers must check HasValue before using the
      // result.
      ColumnMeta result = null;
      return result;
    }

    /// <summary>
    /// Creates a copy of this reference.
    /// </summary>
    /// <returns>A copy of this reference</returns>
    public override object Clone()
    {
      // The copy shares the argument list with this reference.
      RoutineReference result = new RoutineReference(h(), this.n(), GetArguments(), HasExplicitAlias(), options);
      result.SetParent(this);
      object result2 = result;
      return result2;
    }

    public override bool HasExplicitAlias()
    {
      bool result = hasExplicitAlias;
      return result;
    }

    /// <summary>
    /// Returns the part of the routine name before the last dot.
    /// </summary>
    /// <returns>The schema name, or null if the name has no dot</returns>
    public string GetSchemaName()
    {
      string name = h();
      bool flag = StringUtil.yv(name);
      if (!flag)
      {
        // Only the last dot separates the schema, so everything before it belongs to the schema
        // name.
        int index = name.LastIndexOf(".");
        flag = index <= -1;
        if (!flag)
        {
          return StringUtil2.C(name, 0, index);
        }
      }
      return null;
    }

    /// <summary>
    /// Checks whether the routine is written as an escaped function call.
    /// </summary>
    /// <returns>True if the name starts with "fn "</returns>
    public bool IsFunction()
    {
      string name = h();
      // The name must not be null here.
      bool result = name.StartsWith("fn ");
      return result;
    }

    /// <summary>
    /// Builds an alias from the routine name and its arguments. Literal arguments are only used
    /// for the functions in <see cref="LiteralAliasFunctions"/>.
    /// </summary>
    /// <param name="name">The routine name</param>
    /// <param name="arguments">The arguments</param>
    /// <returns>The alias</returns>
    private static string BuildAlias(string name, ColumnList<ExpressionBase> arguments)
    {
      TextBuilder builder = new TextBuilder();
      bool flag = name == null;
      if (!flag)
      {
        // Dots in the name become underscores, so "s.f" starts the alias as "s_f".
        builder.NV(StringUtil.Fd(name, ".", "_"));
        ItemSequence<ExpressionBase> items = arguments.n();
        try
        {
          while (items.MoveNext())
          {
            ExpressionBase argument = items.Current;
            bool include = false;
            // Any argument that is not a ColumnRef is always described; a ColumnRef only counts
            // for the functions in LiteralAliasFunctions.
            flag = !(argument is ColumnRef);
            if (!flag)
            {
              string[] functions = LiteralAliasFunctions;
              for (int i = 0; i < functions.Length; i++)
              {
                string function = functions[i];
                flag = StringUtil.Qn(function, name);
                if (flag)
                {
                  include = true;
                  break;
                }
              }
            }
            else
            {
              include = true;
            }
            if (include)
            {
              string part = DescribeArgument(argument);
              // An argument whose description is empty adds nothing, not even an underscore.
              flag = part == null || !(part.Length > 0);
              if (!flag)
              {
                builder.NV("_").NV(part);
              }
            }
          }
        }
        finally
        {
          flag = items == null;
          if (!flag)
          {
            ((IDisposable)items).Dispose();
          }
        }
      }
      string result = builder.ToString();
      return result;
    }

    /// <summary>
    /// Builds the part of an alias that describes an argument.
    /// </summary>
    /// <param name="argument">The argument</param>
    /// <returns>The description of the argument</returns>
    private static string DescribeArgument(ExpressionBase argument)
    {
      string result;
      if (argument is RoutineReference)
      {
        RoutineReference routine = (RoutineReference)argument;
        result = routine.n();
      }
      else if (argument is ColumnBase)
      {
        ColumnBase column = (ColumnBase)argument;
        string prefix = null;
        bool flag = column.GetTable() == null;
        if (!flag)
        {
          // The table part is built by the same alias rule with no arguments, so dots in the
          // qualified table name become underscores.
          prefix = BuildAlias(column.GetTable().GetQualifiedName(), new ColumnList<ExpressionBase>());
        }
        // Without a table, or when the table part is empty, only the normalized column name is
        // used.
        flag = prefix == null || !(prefix.Length > 0);
        if (!flag)
        {
          result = prefix + "_" + NormalizeName(column.h());
        }
        else
        {
          result = NormalizeName(column.h());
        }
      }
      else if (argument is global::BinaryExpression)
      {
        global::BinaryExpression binary = (global::BinaryExpression)argument;
        ExpressionBase left = binary.p();
        ExpressionBase right = binary.g();
        TextBuilder builder = new TextBuilder();
        // Each operand is described on its own and the parts are joined with underscores.
        builder.NV(DescribeArgument(left)).NV("_").NV(DescribeArgument(right));
        result = builder.ToString();
      }
      else if (argument is LeafExpression)
      {
        LeafExpression leaf = (LeafExpression)argument;
        ExpressionBase left = leaf.L();
        ExpressionBase right = leaf.M();
        TextBuilder builder = new TextBuilder();
        builder.NV(DescribeArgument(left)).NV("_").NV(leaf.i()).NV("_").NV(DescribeArgument(right));
        result = builder.ToString();
      }
      else if (argument is BinaryExpression)
      {
        BinaryExpression binary = (BinaryExpression)argument;
        ExpressionBase left = binary.v();
        ExpressionBase right = binary.t();
        TextBuilder builder = new TextBuilder();
        builder.NV(DescribeArgument(left)).NV("_").NV((object)binary.a()).NV("_").NV(DescribeArgument(right));
        result = builder.ToString();
      }
      else if (argument is ColumnRef && argument.HasValue())
      {
        // Only a ColumnRef that has a value contributes its text; any other argument adds an empty
        // part.
        result = argument.Evaluate().i("");
      }
      else
      {
        result = "";
      }
      return result;
    }

    /// <summary>
    /// Normalizes a column name for use in an alias.
    /// </summary>
    /// <param name="name">The column name</param>
    /// <returns>The normalized name</returns>
    private static string NormalizeName(string name)
    {
      string result = "";
      for (int i = 0; i < name.Length; i++)
      {
        // Each character is either appended as is or after StringUtil.cd, depending on
        // StringUtil.ce and on what has been built so far.
        bool flag = StringUtil.ce(name[i]) || StringUtil.vu(result);
        if (!flag)
        {
          result += StringUtil.cd(name[i]);
        }
        else
        {
          result = string.Concat(result, name[i]);
        }
      }
      return result;
    }

    /// <summary>
    /// The functions whose literal arguments are part of the generated alias.
    /// </summary>
    private static string[] LiteralAliasFunctions = new string[] { "EXPR", "FORMAT" };
  }

  /// <summary>
  /// The parts of an operator: its kind and its left and right operands.
  /// </summary>
  internal sealed class OperatorParts
  {
    private readonly OperatorKind kind;
    private readonly ReferencePair left;
    private readonly ReferencePair right;

    public OperatorParts(OperatorKind kind, ReferencePair left, ReferencePair right)
    {
      this.kind = kind;
      this.left = left;
      this.right = right;
    }

    public ReferencePair GetLeft()
    {
      ReferencePair result = this.left;
      return result;
    }

    public ReferencePair GetRight()
    {
      ReferencePair result = right;
      return result;
    }

    public OperatorKind GetKind()
    {
      OperatorKind result = kind;
      return result;
    }
  }

  /// <summary>
  /// A column of a result, optionally belonging to a table and optionally computed by an expression.
  /// </summary>
  internal class ResultColumn : ColumnBase, IVisitable
  {
    protected readonly QueryField Table;
    private readonly ExpressionBase expression;
    private readonly bool hasExplicitAlias;
    private readonly string tag;

    public ResultColumn(string name)
      : this(null, name, name, null, false)
    {
    }

    public ResultColumn(string name, string alias)
      : this(null, name, alias, null, true)
    {
    }

    public ResultColumn(string name, ExpressionBase expression)
      : this(null, name, name, expression, false)
    {
    }

    public ResultColumn(string name, string alias, ExpressionBase expression)
      : this(null, name, alias, expression, true)
    {
    }

    public ResultColumn(QueryField table, string name)
      : this(table, name, name, null, false)
    {
    }

    public ResultColumn(QueryField table, string name, string alias)
      : this(table, name, alias, null, true)
    {
    }

    public ResultColumn(QueryField table, string name, string alias, ExpressionBase expression)
      : this(table, name, alias, expression, true)
    {
    }

    public ResultColumn(QueryField table, string name, ExpressionBase expression)
      : this(table, name, name, expression, false)
    {
    }

    public ResultColumn(QueryField table, string name, string alias, ExpressionBase expression, bool hasExplicitAlias)
      : this(table, name, alias, expression, hasExplicitAlias, null)
    {
    }

    public ResultColumn(QueryField table, string name, string alias, ExpressionBase expression, bool hasExplicitAlias, string tag)
      : base(name, alias)
    {
      Table = table;
      this.expression = expression;
      this.hasExplicitAlias = hasExplicitAlias;
      this.tag = tag;
    }

    public override ExpressionBase GetExpression()
    {
      ExpressionBase result = expression;
      return result;
    }

    public override bool HasSubquery()
    {
      // Whether a subquery is present is decided from the expression alone.
      bool result = ColumnRefHelper.J(expression);
      return result;
    }

    /// <summary>
    /// Checks whether the expression of this column gives a boolean value.
    /// </summary>
    /// <returns>True if the value is boolean; false if it is not or cannot be evaluated</returns>
    public override bool IsBooleanExpression()
    {
      // An expression that is missing or that throws while evaluating counts as not boolean.
      try
      {
        ExpressionBase value = GetExpression();
        bool flag = value == null;
        if (!flag)
        {
          return value.Evaluate().n() == ValueKind.Boolean;
        }
      }
      catch (System.Exception)
      {
      }
      return false;
    }

    /// <summary>
    /// Creates a copy of this column.
    /// </summary>
    /// <returns>A copy of this column</returns>
    public override object Clone()
    {
      // The tag is not passed on, so the copy's tag is always null.
      ResultColumn result = new ResultColumn(Table, h(), this.n(), expression, hasExplicitAlias);
      result.SetParent(this);
      object result2 = result;
      return result2;
    }

    /// <summary>
    /// Checks whether the given name is the name of this column.
    /// </summary>
    /// <param name="name">The name to check</param>
    /// <returns>True if the names match</returns>
    public override bool Equals(string name)
    {
      bool result;
      // An empty name never matches.
      bool flag = StringUtil.yv(name);
      if (!flag)
      {
        result = StringUtil2.k(name, h());
      }
      else
      {
        result = false;
      }
      return result;
    }

    public override bool HasValue()
    {
      bool result = false;
      return result;
    }

    public override ColumnMeta Evaluate()
    {
      ColumnMeta result = ColumnMeta.E();
      return result;
    }

    public override QueryField GetTable()
    {
      QueryField result = Table;
      return result;
    }

    public override bool HasExplicitAlias()
    {
      bool result = hasExplicitAlias;
      return result;
    }
  }

  /// <summary>
  /// A statement of the form keyword FROM table [WHERE condition] followed by the clauses
  /// parsed by a query block.
  /// </summary>
  internal class SelectStatement2 : IQueryNode
  {
    private Expression condition;
    protected ExpressionBase SelectList;
    protected ExpressionBase TrailingClause;
    protected ColumnList<OrderItem> Joins = new ColumnList<OrderItem>();

    /// <summary>
    /// Parses the statement.
    /// </summary>
    /// <param name="reader">The tokens of the statement</param>
    /// <param name="dialect">The SQL dialect</param>
    public SelectStatement2(TokenReader reader, SqlDialect2 dialect)
      : base(dialect)
    {
      // The first token is the keyword that starts the statement; FROM is then handed back to the
      // reader before the table name is parsed.
      reader.ReadToken();
      reader.Prepend("FROM");
      ParseTableName(reader);
      // The condition is parsed right after the table name and before the clauses of the query
      // block.
      this.condition = ColumnRefHelper.W(reader, this);
      QueryBlock block = new QueryBlock(base.C());
      ColumnRefHelper.ql(block, reader);
      ColumnRefHelper.qZ(block, reader);
      Joins = block.GetSelectItems();
      SelectList = block.v();
      TrailingClause = block.a();
    }

    /// <summary>
    /// Constructs an empty SelectStatement2.
    /// </summary>
    /// <param name="dialect">The SQL dialect</param>
    public SelectStatement2(SqlDialect2 dialect)
      : base(dialect)
    {
    }

    /// <summary>
    /// Creates a copy of this statement.
    /// </summary>
    /// <returns>A copy of this statement</returns>
    public override object Clone()
    {
      SelectStatement2 result = new SelectStatement2((SqlDialect2)null);
      result.CopyFrom(this);
      object result2 = result;
      return result2;
    }

    /// <summary>
    /// Copies the state of another statement into this one.
    /// </summary>
    /// <param name="node">The statement to copy</param>
    protected override void CopyFrom(IQueryNode node)
    {
      base.CopyFrom(node);
      SelectStatement2 source = (SelectStatement2)node;
      this.condition = source.condition == null ? null : (Expression)source.condition.Clone();
      // All parts are deep copied so a clone can be changed without touching the original.
      Joins = source.Joins == null ? null : (ColumnList<OrderItem>)source.Joins.Clone();
      SelectList = source.SelectList == null ? null : (ExpressionBase)source.SelectList.Clone();
      TrailingClause = source.TrailingClause == null ? null : (ExpressionBase)source.TrailingClause.Clone();
    }

    /// <summary>
    /// Passes the visitor to the table and the condition.
    /// </summary>
    /// <param name="s">The visitor</param>
    public override void Accept(IVisitor s)
    {
      bool flag = fei == null;
      if (!flag)
      {
        fei.Accept(s);
      }
      flag = this.condition == null;
      if (!flag)
      {
        this.condition.Accept(s);
      }
    }

    public override Expression GetCondition()
    {
      Expression result = this.condition;
      return result;
    }

    public override void SetCondition(Expression value)
    {
      this.condition = value;
    }

    /// <summary>
    /// Adds a condition, joined to the existing one with AND.
    /// </summary>
    /// <param name="value">The condition to add</param>
    public override void AddCondition(Expression value)
    {
      bool flag = !(this.condition == null);
      if (!flag)
      {
        this.condition = value;
      }
      else
      {
        // A new condition is joined to the existing one with AND, so repeated calls build a
        // left-nested chain.
        this.condition = new BinaryExpression(this.condition, Connective.And, value);
      }
    }

    public ColumnList<OrderItem> GetJoins()
    {
      ColumnList<OrderItem> result = Joins;
      return result;
    }

    public ExpressionBase GetSelectList()
    {
      ExpressionBase result = SelectList;
      return result;
    }

    public ExpressionBase GetTrailingClause()
    {
      ExpressionBase result = TrailingClause;
      return result;
    }

    /// <summary>
    /// Parses the table name.
    /// </summary>
    /// <param name="reader">The tokens of the statement</param>
    private void ParseTableName(TokenReader reader)
    {
      SqlToken token = reader.PeekToken();
      bool flag = !token.IsEmpty();
      if (!flag)
      {
        throw reader.CreateError(ErrorFactory2.h("Expected table name but statement ended prematurely.", new object[0]));
      }
      // WHERE straight after the keyword means the table name is missing, which gets its own error
      // message.
      flag = !token.TextEquals("WHERE");
      if (!flag)
      {
        throw reader.CreateError(ErrorFactory2.h("Expected table name before WHERE keyword.", new object[0]));
      }
      QueryField field = ColumnRefHelper.qB(reader, base.C());
      feh = field.GetColumnName();
      fei = new QueryField(field.GetSchemaName(), field.GetTableName(), feh, feh);
    }
  }
}
