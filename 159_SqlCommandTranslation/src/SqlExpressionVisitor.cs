/*
 * Walks an Entity Framework command tree and collects three results in public fields: the source
 * table name, the filter condition and whether a count aggregate is present. Callers read these
 * fields after VisitExpression returns. Relational nodes recurse into their inputs, and a scan
 * sets the table name. The filter predicate is translated by a PredicateVisitor that shares this
 * visitor's manifest and pattern table. Most other node kinds are ignored, and some are rejected
 * through CommandTreeSqlGenerator.ThrowUnsupportedExpression.
 */
namespace SqlCommandTranslation
{
  using EvdeFen.Sql;
  using System;
  using System.Data.Entity.Core.Common;
  using System.Data.Entity.Core.Common.CommandTrees;
  using System.Data.Entity.Core.Common.CommandTrees.ExpressionBuilder;
  using System.Data.Entity.Core.Metadata.Edm;

  sealed class SqlExpressionVisitor : DbExpressionVisitor
  {
    //--> Name of the source table <--
    public string tableName = "";
    //--> The SqlConditionNode for Executing commands <--
    public SqlConditionNode condition = null;
    //--> Flag for counting the total <--
    public bool hasCountAggregate = false;
    //--> Value patterns of the parameters <--
    private TypedHashtable<string, string> patterns;
    private DbProviderManifest manifest;

    //-- Constructors --<
    public SqlExpressionVisitor(DbProviderManifest manifest, ref TypedHashtable<string, string> patterns)
    {
      // Keeps the table reference taken through ref. The same table is later passed to each
      // PredicateVisitor, so anything it adds there is visible to the caller.
      this.patterns = patterns;
      this.manifest = manifest;
    }

    public void VisitExpression(DbExpression expression)
    {
      expression.Accept(this);
    }

    public override void Visit(DbProjectExpression expression)
    {
      // The input is visited before the projection, so the table name is known before the
      // projection node is reached.
      expression.Input.Expression.Accept(this);
      expression.Projection.Accept(this);
    }
    public override void Visit(DbScanExpression expression)
    {
      System.Data.Entity.Core.Metadata.Edm.EntitySetBase eSet = expression.Target;

      // The annotation can be either a Table Name (<Schema>.<Table>), or a DefiningQuery:
      string table = MetadataAnnotations.GetAnnotation<string>(eSet, "Table");
      // A non-empty Table annotation takes precedence, and the DefiningQuery annotation is then
      // not examined.
      if (!string.IsNullOrEmpty(table))
      {
        this.tableName = table;
        return;
      }
      string query = MetadataAnnotations.GetAnnotation<string>(eSet, "DefiningQuery");
      if (!string.IsNullOrEmpty(query))
      {
        // Parse the Query, to determine the <Schema>.<Table> part at the FROM clause:
        // [Unsupported] E.g. Select * FROM (SELECT * FROM Schema.Customer) AS c
        // [Supported] E.g. Select * FROM Schema.Customer AS c
        try
        {
          var parser = EvdeFen.Sql.SqlParser.Parse(query);
          if (null != parser.GetSelect())
          {
            var stmt = parser.GetSelect();
            // Uses non-short-circuit &, so all three calls always run and GetGroupBy() and
            // GetJoins() must not return null. The table name is accepted only when there are no
            // criteria, no group-by entries and no joins.
            if (null == stmt.GetCriteria() & 0 == stmt.GetGroupBy().Size() & 0 == stmt.GetJoins().Size())
            {
              this.tableName = stmt.GetTableName();
              return;
            }
          }
        }
        catch (Exception) { }
        // Parser exceptions are swallowed above, so both unparseable queries and rejected query
        // shapes end in this exception.
        throw new NotSupportedException(MessageFormatter.Format("Scan expressions backed by DefiningQuery are not supported."));
      }  // If we are here, neither annotation was found. Looks for the default one. It maps 'FROM [Field]'
      else if (!string.IsNullOrEmpty(eSet.ElementType.Name))
      {
        this.tableName = eSet.ElementType.Name;
      }
    }

    public override void Visit(DbNewInstanceExpression expression)
    {
    }
    public override void Visit(DbFilterExpression expression)
    {
      // Get
      expression.Input.Expression.Accept(this);
      // Expand
      PredicateVisitor eSemanticState = new PredicateVisitor(this.manifest, ref this.patterns);
      // The input is visited first to set the table name. Each filter overwrites condition, so
      // with nested filters the last one visited wins.
      this.condition = (SqlConditionNode)expression.Predicate.Accept(eSemanticState);
    }
    public override void Visit(DbLimitExpression expression)
    {
      expression.Argument.Accept(this);
    }
    public override void Visit(DbSortExpression expression)
    {
      expression.Input.Expression.Accept(this);
    }
    public override void Visit(DbGroupByExpression expression)
    {
      expression.Input.Expression.Accept(this);
      // Handle Aggregations such as getting the count(*)
      foreach (DbAggregate agg in expression.Aggregates)
      {
        DbFunctionAggregate fa = agg as DbFunctionAggregate;
        if (null != fa)
        {
          // The name check is case-insensitive, so "Count" and "COUNT" also set the flag. Other
          // aggregates are ignored, and the flag is never reset once set.
          if (fa.Function.Name.ToLower() == "count")
            this.hasCountAggregate = true;
        }
      }
    }

    /// <summary>
    /// Fallback for any node without a more specific override.
    /// </summary>
    public override void Visit(DbExpression expression)
    {
      CommandTreeSqlGenerator.ThrowUnsupportedExpression(expression);
    }
    /// <summary>
    /// This empty override and the others like it contribute nothing here. Predicates are
    /// translated only through PredicateVisitor in Visit(DbFilterExpression).
    /// </summary>
    public override void Visit (DbAndExpression expression)
    {
    }
    public override void Visit(DbOrExpression expression)
    {
    }
    public override void Visit(DbIsNullExpression expression)
    {
    }
    public override void Visit (DbApplyExpression expression)
    {
    }
    public override void Visit(DbArithmeticExpression expression)
    {
    }
    public override void Visit(DbCaseExpression expression)
    {
    }
    public override void Visit(DbCastExpression expression)
    {
    }
    public override void Visit(DbComparisonExpression expression)
    {
    }
    public override void Visit(DbConstantExpression expression)
    {
    }
    public override void Visit(DbCrossJoinExpression expression)
    {
      // Inputs are visited in order, and each scan overwrites tableName, so the last input's table
      // is the one kept.
      foreach (var input in expression.Inputs)
      {
        input.Expression.Accept(this);
      }
    }
    public override void Visit(DbDerefExpression expression)
    {
    }
    public override void Visit(DbDistinctExpression expression)
    {
      expression.Argument.Accept(this);
    }
    public override void Visit(DbElementExpression expression)
    {
    }
    public override void Visit(DbEntityRefExpression expression)
    {
      expression.Argument.Accept(this);
    }
    public override void Visit(DbExceptExpression expression)
    {
    }
    public override void Visit(DbFunctionExpression expression)
    {
    }
    public override void Visit(DbIntersectExpression expression)
    {
      // Intersect is rejected outright, while Except is silently ignored.
      CommandTreeSqlGenerator.ThrowUnsupportedExpression(expression);
    }
    public override void Visit(DbIsEmptyExpression expression)
    {
      expression.Argument.Accept(this);
    }
    public override void Visit(DbIsOfExpression expression)
    {
    }
    public override void Visit(DbLikeExpression expression)
    {
    }
    public override void Visit(DbNotExpression expression)
    {
    }
    public override void Visit(DbNullExpression expression)
    {
    }
    public override void Visit(DbOfTypeExpression expression)
    {
    }
    public override void Visit(DbParameterReferenceExpression expression)
    {
    }
    public override void Visit(DbPropertyExpression expression)
    {
    }
    public override void Visit(DbQuantifierExpression expression)
    {
      expression.Input.Expression.Accept(this);
    }
    public override void Visit(DbRefExpression expression)
    {
      expression.Argument.Accept(this);
    }
    public override void Visit(DbRefKeyExpression expression)
    {
    }
    public override void Visit(DbRelationshipNavigationExpression expression)
    {
      CommandTreeSqlGenerator.ThrowUnsupportedExpression(expression);
    }
    public override void Visit(DbSkipExpression expression)
    {
      expression.Input.Expression.Accept(this);
    }
    public override void Visit(DbTreatExpression expression)
    {
    }
    public override void Visit(DbVariableReferenceExpression expression)
    {
    }
    public override void Visit(DbUnionAllExpression expression)
    {
      CommandTreeSqlGenerator.ThrowUnsupportedExpression(expression);
    }
    /// <summary>
    /// As with cross joins, the right side is visited after the left, so its table name overwrites
    /// the left one.
    /// </summary>
    public override void Visit(DbJoinExpression expression)
    {
      // Left
      expression.Left.Expression.Accept(this);

      // Right
      expression.Right.Expression.Accept(this);
    }
  }
}
