/*
 * Splits a join query so that chosen unsupported function fields are computed over a nested query.
 * A function's source terms become inner-query columns, and the function is rebuilt outside,
 * reading them through the nested alias. Subclasses pick which functions expand and which terms
 * they need, and ColumnReplacer swaps each term for a nested column. The result is a
 * DerivedQueryBuilder whose J() list is extended with the generated inner columns.
 */
using System;

namespace QueryRewriting {
  internal abstract class SubqueryRewriter : StatementHandler {
    /// <summary>
    /// When the constructor gets no alias, each CreateStatement call generates a unique one
    /// instead.
    /// </summary>
    private readonly string nestedAlias;

    protected abstract ExpressionList<Expression2> GetSourceTerms(QueryPlanner planner, SelectQuery table, AliasedColumn function);

    protected abstract bool ShouldExpand(QueryPlanner planner, AliasedColumn function);

    protected abstract string[] GetNameParts();

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public SubqueryRewriter(QueryPlanner planner) : this(planner, null) {
    }

    public SubqueryRewriter(QueryPlanner planner, string nestedAlias) : base(planner) {
      this.nestedAlias = nestedAlias;
    }

    protected override ColumnSetNode CreateStatement(QueryPlanner planner, IStateNode state) {
      ResultList<object> unsupported = planner.GetClauses(ContextKey.UnsupportedFunctions);

      // Nothing is rewritten unless the planner's unsupported-functions list exists and passes the
      // F() check, and the tree is a JoinNode.
      if (unsupported == null || unsupported.F()) {
        return null;
      }

      QueryNode tree = planner.GetQueryTree();

      if (!(tree is JoinNode)) {
        return null;
      }

      ExpressionList<Expression2> fields = tree.Th();
      Printer printer = Printer.b();
      // Existing fields are indexed by printed text, case-insensitively under the current culture,
      // so a term already selected can be reused rather than added.
      ComparerSortedMap<string, Expression2> fieldsByText = new ComparerSortedMap<string, Expression2>(StringComparer.CurrentCultureIgnoreCase);

      foreach (Expression2 field in fields) {
        string text = printer.CO(field);
        fieldsByText.Replace22(text, field);
      }

      ExpressionList<Expression2> addedFields = new ExpressionList<Expression2>();
      PropertyDictionary<string, Expression2> addedByText = new PropertyDictionary<string, Expression2>();
      ExpressionList<Expression2> innerFields = new ExpressionList<Expression2>();
      ExpressionList<Expression2> outerFields = new ExpressionList<Expression2>();

      string alias = (this.nestedAlias != null ? this.nestedAlias : StatementHandler.CreateUniqueName("NESTED_QUERY_mq1234567890"));

      foreach (Expression2 field in fields) {
        Expression2 copy = (Expression2)field.TT();

        // Only a function field that is in the unsupported list, passes the U().t() check and is
        // accepted by ShouldExpand is expanded; every other field goes inner as a copy.
        if (!((field is AliasedColumn) && !((AliasedColumn)field).U().t() && unsupported.Contains(field) && this.ShouldExpand(planner, (AliasedColumn)field))) {
          innerFields.Add(copy);
          continue;
        }

        ExpressionList<Expression2> sourceTerms = GetSourceTerms(planner, tree.Tv(), (AliasedColumn)copy);

        // A function whose source terms are null or fail the t() check also stays inner.
        if (sourceTerms != null && !sourceTerms.t()) {
          Expression2 rewritten = copy;

          foreach (Expression2 term in sourceTerms) {
            string termText = printer.CO(term);
            string qualifiedText = printer.Cl(tree.Tv()) + '.' + termText;
            string key;
            // Each term is looked up by its own text and then qualified by the printed table, e.g.
            // AMT and then T1.AMT; a hit reuses that field's t() name.
            if (fieldsByText.ContainsKey(termText)) {
              key = termText;
            } else if (fieldsByText.ContainsKey(qualifiedText)) {
              key = qualifiedText;
            } else {
              key = null;
            }

            string columnName;
            if (key != null) {
              columnName = fieldsByText.GetValue22(key).t();
            } else {
              // Unmatched terms are added once per text. The first gets a unique column name
              // (aliased unless it already carries it) and joins the inner fields; later equal
              // terms reuse that name.
              Expression2 added = addedByText.Y(termText);
              if (added == null) {
                columnName = StatementHandler.CreateUniqueName("HPC0123456789");
                Expression2 aliased = term;
                if (!columnName.Equals(term.t())) {
                  aliased = new AliasBuilder().WithExpression(term).WithAlias(columnName).Build();
                }

                addedFields.Add(aliased);
                addedByText.W(termText, aliased);
                innerFields.Add(aliased);
              } else {
                columnName = added.t();
              }
            }

            // ColumnReplacer finds the term by reference and puts alias.columnName in its place
            // within rewritten.
            rewritten = new ColumnReplacer(term, alias, columnName).Replace(rewritten);
          }

          outerFields.Add(rewritten);
        } else {
          innerFields.Add(copy);
        }
      }

      if (outerFields.t())
        return null;

      // The inner query starts from the tree's TT() after ApplyNameParts, then is wrapped and
      // given innerFields; the outer query reads it under alias.
      SelectNode inner = this.ApplyNameParts(planner, (SelectNode)tree.TT());

      inner = new DerivedQueryBuilder(inner, true, DerivedQueryBuilder.OutputFlags.Wrapped);
      inner.ix(innerFields);

      SelectNode outer = StatementHandler.CreateNamedNodeCore(inner, alias, null, outerFields);

      DerivedQueryBuilder result = new DerivedQueryBuilder(outer, false, DerivedQueryBuilder.OutputFlags.None);
      // The generated inner columns are appended to the result's J() list.
      result.J().X(addedFields);
      
      return result;
    }

    private SelectNode ApplyNameParts(QueryPlanner planner, SelectNode select) {
      string[] nameParts = GetNameParts();
      ArrayFactory factory = ArrayFactory.F(nameParts);
      DebugSettings settings = new DebugSettings();
      SelectNode result = (SelectNode)settings.X(factory, (QueryNode)select, (IConnectionHost)planner.GetSettings());
      return result;
    }

    #region Nested Types

    private sealed class ColumnReplacer : SqlTreeRewriter {
      private readonly Expression2 target;
      private readonly string tableAlias;
      private readonly string columnName;

      public ColumnReplacer(Expression2 target, string tableAlias, string columnName) {
        this.target = target;
        this.tableAlias = tableAlias;
        this.columnName = columnName;
      }

      public Expression2 Replace(Expression2 expression) {
        Expression2 result = this.RewriteExpression(expression);
        return result;
      }

      /// <summary>
      /// Variables and procedure calls are neither searched nor rewritten, and procedure call nodes
      /// are left whole.
      /// </summary>
      protected override Expression RewriteOperand(Expression operand) {
        Expression result;
        if (!(operand is VariableExpression) && !(operand is ProcedureCall)) {
          result = base.RewriteOperand(operand);
        } else {
          result = operand;
        }

        return result;
      }

      protected override Expression2 RewriteExpression(Expression2 expression) {
        Expression2 result;
        if (expression is ProcedureCallNode) {
          result = expression;
        } else {
          // Replacement is by reference: an equal but separate node is not replaced and goes to
          // the base rewriter instead.
          if (expression == target) {
            result = new ColumnReference(SelectQuery.StartBuilder(tableAlias).S(), columnName);
          } else {
            result = base.RewriteExpression(expression);
          }
        }

        return result;
      }
    }
    #endregion
  }
}
