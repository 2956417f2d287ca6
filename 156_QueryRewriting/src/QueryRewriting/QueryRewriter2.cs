namespace QueryRewriting
{
  /// <summary>Rewrites table references, filling in default catalog and
  /// schema prefixes.</summary>
  internal sealed class QueryRewriter2 : SqlTreeRewriter
  {
    /// <summary>
    ///   An integer identifying the maximum table name length.
    /// </summary>
    private int maxNameLength;

    /// <summary>
    ///   An integer identifying the prefix options.
    /// </summary>
    private int aliasOptions;

    /// <summary>
    ///   A string identifying the default catalog prefix.
    /// </summary>
    private string sourcePrefix;

    /// <summary>
    ///   A string identifying the default schema prefix.
    /// </summary>
    private string replacementPrefix;

    /// <summary>
    ///   Initializes a new instance of the QueryRewriter2 class.
    /// </summary>
    public QueryRewriter2()
    {
      // A value of zero or less disables truncation of table names; nothing shown here sets a
      // positive limit.
      this.maxNameLength = -1;
      // Bit 4 turns on the catalog default and bit 2 the schema default, so 7 starts with both
      // enabled.
      aliasOptions = 7;
      sourcePrefix = null;
      replacementPrefix = null;
    }

    /// <summary>Sets the prefix options.</summary>
    /// <param name="options">An integer identifying the prefix options.</param>
    public void SetOptionFlags(int options)
    {
      aliasOptions = options;
    }

    /// <summary>Sets the default catalog prefix.</summary>
    /// <param name="prefix">A string containing the catalog prefix.</param>
    public void SetDefaultSchema(string prefix)
    {
      sourcePrefix = prefix;
    }

    /// <summary>Sets the default schema prefix.</summary>
    /// <param name="prefix">A string containing the schema prefix.</param>
    public void SetDefaultAlias(string prefix)
    {
      replacementPrefix = prefix;
    }

    /// <summary>Called by the statement walker to process a table reference.</summary>
    /// <returns>The given table reference if nothing needs to change,
    /// otherwise a new one with the proper prefixes.</returns>
    /// <param name="source">The table reference to walk.</param>
    protected override SelectQuery RewriteTableSource(SelectQuery source)
    {
      if (clauseKind == ResolveMode.Table)
      {
        string catalog = null;
        string originalCatalog = source.GetCatalog();
        // With bit 4 clear the catalog becomes null, so an existing catalog is dropped rather than
        // kept.
        if ((aliasOptions & 4) > 0)
        {
          catalog = originalCatalog;
          if (catalog == null)
          {
            catalog = sourcePrefix;
          }
        }

        string schema = null;
        string originalSchema = source.GetSchema();
        // With bit 2 clear the schema becomes null, so an existing schema is dropped rather than
        // kept.
        if ((aliasOptions & 2) > 0)
        {
          schema = originalSchema;
          if (schema == null)
          {
            schema = replacementPrefix;
          }
        }

        string originalName = source.GetName();
        string name = originalName;
        // Only names longer than the limit are cut, keeping the first maxNameLength characters; a
        // null name passes through.
        if (this.maxNameLength > 0 && name != null && name.Length > this.maxNameLength)
        {
          name = StringHelper.Y(name, 0, this.maxNameLength);
        }

        // A new node is built only when catalog, schema or name differ, so unchanged references
        // keep their original instance.
        bool changed = !(StringUtil2.uQ(originalCatalog, catalog) && StringUtil2.uQ(originalSchema, schema) && StringUtil2.uQ(originalName, name));
        if (changed)
        {
          // Without a distinct alias the original unprefixed name becomes the alias, so column
          // references qualified by the old name still resolve.
          source = SelectQuery.StartQualified(catalog, schema, name).N(source.HasDistinctAlias() ? source.GetAlias() : originalName).E(source.GetWhere()).G(source.GetParent()).H(source.GetNestedSource()).m(source.GetSource()).W(source.GetModifiers()).t(source.GetOrdering()).S();
        }
      }

      // The base walker runs on the result either way so nested parts of the reference are still
      // visited.
      return base.RewriteTableSource(source);
    }

    /// <summary>Called by the statement walker to process an expression.
    /// Procedure calls whose inner statement was rewritten are rebuilt.</summary>
    /// <returns>The given expression, or a new procedure call node.</returns>
    /// <param name="expression">The expression to walk.</param>
    protected override Expression2 RewriteExpression(Expression2 expression)
    {
      if (expression is ProcedureCallNode)
      {
        ColumnSetNode node = (ColumnSetNode)((ProcedureCall)expression.Ld()).N().GetResult();
        // The node is rebuilt only when walking the inner statement reports a change.
        if (this.VisitStatement(new ICommandText((QueryNode)node)))
        {
          expression = new ProcedureCallNode(expression.t(), new ProcedureCall(node));
        }
      }

      return base.RewriteExpression(expression);
    }
  }
}
