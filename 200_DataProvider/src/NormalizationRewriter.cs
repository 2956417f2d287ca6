/*
 * Flattens the FROM tables of a select so that each becomes a single chain of joins, and holds the
 * shared helpers that rewrite stages use on join chains and predicate trees. Visit walks each
 * table's subtree, then rebuilds any table that has a parent or a nested join through Flatten,
 * which appends joins with AppendOperator. A nested join that QueryShapeChecks does not report as
 * flattenable makes Visit throw. ExpressionTreeUtil builds new names and expressions where it
 * changes a tree instead of editing the given ones.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
namespace DataProvider {
  internal sealed class NormalizationRewriter : RewriteStage {

    public NormalizationRewriter(RewriteStage parent, RecordList2<Exception> errors)
      : base(parent, errors) {
    }

    public override void Visit(ColumnSchemaRow node, ILookupProvider lookup) {
      if (!(node is  SelectStatement)) {
        return;
      }
      if (node is CompoundSource) {
        Visit(((CompoundSource)node).GetLeft(), lookup);
        Visit(((CompoundSource)node).GetRight(), lookup);
      } else {
        DerivedTable table = (DerivedTable)node;
        SubtreeWalker walker = new SubtreeWalker(this, Errors, lookup);
        table.Accept(walker);

        ItemList2<QualifiedName> tables = table.GetTables();
        bool changed = false;
        int i = 0;
        // Each table is first lifted out of its parent chain and then checked again, so a nested
        // join inside the flattened result is still caught.
        while ((i < tables.GetCount())) {
          QualifiedName current = tables.GetAt(i);
          if (current.HasParent()) {
            QualifiedName flattened = Flatten(current);
            tables.SetAt(i, flattened);
            changed = true;
            current = flattened;
          }
          if (QueryShapeChecks.HasNestedJoin(current)) {
            bool flattenable = QueryShapeChecks.IsFlattenable(current);
            if (flattenable) {
              QualifiedName flattened = Flatten(current);
              tables.SetAt(i, flattened);
              changed = true;
            }
            else {
              // The error message includes the statement's text.
              string title = "Normalization No Support Exception";
              string message = "Normalization is not supported for the SQL statement '{0}'.";
              object[] arguments = new object[1];
              arguments[0] = table.ToString();
              throw ErrorFormatter.Create(title, message, arguments);
            }
          }
          i = (i + 1);
        }
        if (changed) {
          table.SetTables(tables);
        }
      }
    }
    /// <summary>
    /// Rebuilds a name as a join chain: a name with a parent starts from its flattened parent, and
    /// a name without one starts from a copy with no join or parent. The name's own joins are then
    /// appended to the end of that chain.
    /// </summary>
    private static QualifiedName Flatten(QualifiedName name) {
      QualifiedName result = name;
      if (name.HasParent()) {
        QualifiedName parent = name.GetParent();
        result = (Flatten(parent));
        // A name with a distinct alias puts its own alias on the flattened parent; otherwise the
        // parent's alias stays.
        if (name.HasDistinctAlias()) {
          result = (QualifiedName.BeginWithParts(result.GetCatalog(), result.GetSchema(), result.GetName()).WithAlias(name.GetAlias()).WithCondition(result.GetCondition()).WithParent(result.GetParent()).WithSource(result.GetSource()).WithOptions(result.GetOptions()).WithOrdering(result.GetOrdering()).WithHint(result.GetHint()).Create());
        }
      }
      else {
        result = (QualifiedName.BeginWithParts(name.GetCatalog(), name.GetSchema(), name.GetName()).WithAlias(name.GetAlias()).WithCondition(null).WithParent(null).WithSource(name.GetSource()).WithOptions(name.GetOptions()).WithOrdering(name.GetOrdering()).WithHint(name.GetHint()).Create());
      }
      // In a flattenable name, every join reached from the first condition, including those
      // NameRules.CollectJoins gathers from its table, is appended in order, and each joined table
      // is replaced by a plain copy of its outermost parent.
      if (QueryShapeChecks.IsFlattenable(name)) {
        ItemList2<Projection> joins = new ItemList2<Projection>();
        if (name.HasCondition()) {
          joins.Add(name.GetCondition());
          NameRules.CollectJoins(joins, name.GetCondition().GetTable());
        }
        int i = 0;
        while ((i < joins.GetCount())) {
          Projection join = joins.GetAt(i);
          QualifiedName joined = join.GetTable();
          while (joined.HasParent()) {
            joined = joined.GetParent();
          }
          QualifiedName plain = (QualifiedName.BeginWithParts(joined.GetCatalog(), joined.GetSchema(), joined.GetName()).WithAlias(joined.GetAlias()).WithCondition(null).WithParent(null).WithSource(joined.GetSource()).WithOptions(joined.GetOptions()).WithOrdering(joined.GetOrdering()).WithHint(joined.GetHint()).Create());
          result = (ExpressionTreeUtil.AppendOperator(result, plain, join.GetJoinKind(), join.IsNatural(), join.IsOuter(), join.GetCondition()));
          i = (i + 1);
        }
      }
      else {
        // Otherwise only the first join is kept, and its table is flattened recursively. A name
        // without a join condition is returned as rebuilt above.
        Projection join = name.GetCondition();
        if (join == null) {
          return result;
        }
        QualifiedName joined = join.GetTable();
        // Only a joined table with a parent is flattened; otherwise it is attached as it is, along
        // with whatever joins it holds.
        if ((joined != null) && joined.HasParent()) {
          joined = Flatten(joined);
        }
        result = (ExpressionTreeUtil.AppendOperator(result, joined, join.GetJoinKind(), join.IsNatural(), join.IsOuter(), join.GetCondition()));
      }
      return result;
    }
  }

  internal sealed class ExpressionTreeUtil {

    /// <summary>
    /// Joins two predicates with AND, returns whichever one is not null, or returns null when both
    /// are.
    /// </summary>
    public static Expression ConjoinPredicates(Expression left, Expression right) {
      if (left != null && right != null) {
        return (new BinaryPredicate(left, CompareOperator.And, right));
      }
      else if (left != null) {
        return left;
      }
      else {
        return right;
      }
    }
    /// <summary>
    /// Recurses down the chain of join links to the last one and attaches the new join there,
    /// rebuilding every name on the way back. For example, a joined to b, with c appended, becomes
    /// a joined to b joined to c, with new objects for a and b.
    /// </summary>
    public static QualifiedName AppendOperator(QualifiedName name, QualifiedName joined, ColumnKind kind, bool natural, bool outer, Predicate condition) {
      QualifiedName result = name;
      if (name.GetCondition() != null) {
        Projection link = name.GetCondition();
        QualifiedName tail = AppendOperator(link.GetTable(), joined, kind, natural, outer, condition);
        Projection relinked = (new Projection(link.GetJoinKind(), tail, link.GetCondition(), link.IsOuter(), link.IsNatural()));
        result = (QualifiedName.BeginWithParts(result.GetCatalog(), result.GetSchema(), result.GetName()).WithAlias(result.GetAlias()).WithCondition(relinked).WithParent(result.GetParent()).WithSource(result.GetSource()).WithOptions(result.GetOptions()).WithOrdering(result.GetOrdering()).WithHint(result.GetHint()).Create());
      }
      else {
        Projection link = (new Projection(kind, joined, condition, outer, natural));
        result = (QualifiedName.BeginWithParts(result.GetCatalog(), result.GetSchema(), result.GetName()).WithAlias(result.GetAlias()).WithCondition(link).WithParent(result.GetParent()).WithSource(result.GetSource()).WithOptions(result.GetOptions()).WithOrdering(result.GetOrdering()).WithHint(result.GetHint()).Create());
      }
      return result;
    }

    /// <summary>
    /// Walks the chain to the link equal to target and swaps in replacement, which brings its own
    /// table and the rest of the chain after it. Names on the path are rebuilt; when no link
    /// matches, the same instance comes back, which the ReferenceEquals check uses to tell that
    /// nothing changed below.
    /// </summary>
    public static QualifiedName ReplaceChainLink(QualifiedName name, Projection target, Projection replacement) {
      if (null == name) {
        return name;
      }
      if (null == target) {
        return name;
      }
      if (target.Equals(name.GetCondition())) {
        return (QualifiedName.BeginWithParts(name.GetCatalog(), name.GetSchema(), name.GetName()).WithAlias(name.GetAlias()).WithCondition(replacement).WithParent(name.GetParent()).WithSource(name.GetSource()).WithOptions(name.GetOptions()).WithOrdering(name.GetOrdering()).WithHint(name.GetHint()).Create());
      }
      if (name.GetCondition() != null) {
        Projection link = name.GetCondition();
        QualifiedName next = link.GetTable();
        QualifiedName replaced = (ReplaceChainLink(next, target, replacement));
        if (!ReferenceEquals(replaced, next)) {
          return (QualifiedName.BeginWithParts(name.GetCatalog(), name.GetSchema(), name.GetName()).WithAlias(name.GetAlias()).WithCondition(new Projection(link.GetJoinKind(), replaced, link.GetCondition(), link.IsOuter(), link.IsNatural())).WithParent(name.GetParent()).WithSource(name.GetSource()).WithOptions(name.GetOptions()).WithOrdering(name.GetOrdering()).WithHint(name.GetHint()).Create());
        }
      }
      return name;
    }

    /// <summary>
    /// Asks the matcher about a node first and returns its replacement without visiting the
    /// children; otherwise it descends by node type, the first matching type test deciding the
    /// branch. A node is rebuilt only when a child comes back as a different instance, so unchanged
    /// subtrees keep their identity and callers can compare references to detect a change.
    /// </summary>
    public static Expression RewriteWithMatcher(Expression expression, Expression parent, IOrderer matcher) {
      if (matcher.ShouldReplace(expression, parent)) {
        return matcher.ReplaceNode(expression, parent);
      }
      else if (expression is BinaryPredicate) {
        BinaryPredicate binary = (BinaryPredicate)expression;
        Expression left = binary.GetLeft();
        Expression right = binary.GetRight();
        left = RewriteWithMatcher(left, expression, matcher);
        right = RewriteWithMatcher(right, expression, matcher);
        if (left != binary.GetLeft() || right != binary.GetRight()) {
          return (new BinaryPredicate(left, binary.GetOperator(), right));
        }
        else {
          return expression;
        }
      }
      else if (expression is IJoinNode) {
        Expression operand = ((IJoinNode)expression).GetOperand();
        Expression rewritten = RewriteWithMatcher(operand, expression, matcher);
        if (rewritten != operand) {
          return (new IJoinNode(rewritten, ((IJoinNode)expression).GetKind(), ((IJoinNode)expression).GetValues(), ((IJoinNode)expression).IsNegated()));
        }
        else {
          return expression;
        }
      }
      else if (expression is ValuePredicate) {
        if (matcher.ShouldReplace(expression, parent)) {
          return matcher.ReplaceNode(expression, parent);
        }
        return expression;
      }
      else if (expression is PredicateWrapper2) {
        PredicateWrapper2 wrapper = (PredicateWrapper2)expression;
        Expression inner = wrapper.GetInner();
        Expression rewritten = RewriteWithMatcher(inner, expression, matcher);
        if (rewritten != inner) {
          return (new PredicateWrapper2(rewritten));
        }
        else {
          return expression;
        }
      }
      else if (expression is ComparePredicate) {
        ComparePredicate comparison = (ComparePredicate)expression;
        Expression left = RewriteWithMatcher(comparison.GetLeft(), expression, matcher);
        Expression right = RewriteWithMatcher(comparison.GetRight(), expression, matcher);
        if (left != comparison.GetLeft() || right != comparison.GetRight()) {
          return (new ComparePredicate(left, comparison.GetComparison(), comparison.GetQuantifier(), right, comparison.GetEscape()));
        }
        else {
          return expression;
        }
      }
      else if (expression is FunctionCall) {
        FunctionCall call = ((FunctionCall)expression);
        ItemList2<Expression> arguments = new ItemList2<Expression>();
        bool changed = false;
        foreach (Expression argument in call.GetArguments()) {
          Expression rewritten = RewriteWithMatcher(argument, call, matcher);
          arguments.Add(rewritten);
          if (rewritten != argument) {
            changed = true;
          }
        }
        if (changed) {
          // A NamedColumn is rebuilt as a NamedColumn, keeping its qualifier, rather than as a
          // plain FunctionCall.
          if (expression is NamedColumn) {
            NamedColumn named = (NamedColumn)expression;
            return (new NamedColumn(named.GetFunctionName(), named.GetOutputName(), arguments, named.HasAlias(), named.GetWindow(), named.GetQualifier()));
          } else {
            return (new FunctionCall(call.GetFunctionName(), call.GetOutputName(), arguments, call.HasAlias(), call.GetWindow()));
          }
        }
        else {
          return expression;
        }
      }
      else if (expression is ExpressionWrapper) {
        ExpressionWrapper wrapper = (ExpressionWrapper)expression;
        // The wrapped expression is cast to BinaryExpression and rewritten with the wrapper as
        // parent; prefix and suffix are kept.
        Expression rewritten = RewriteBinary(((BinaryExpression)wrapper.GetExpression()), expression, matcher);
        if (rewritten != wrapper.GetExpression()) {
          return (new ExpressionWrapper(wrapper.GetPrefix(), (BinaryExpression)rewritten, wrapper.GetSuffix()));
        }
        else {
          return expression;
        }
      }
      else if (expression is BinaryExpression) {
        // A bare BinaryExpression keeps the caller's parent; its operands get the binary itself as
        // parent in RewriteBinary.
        return RewriteBinary(((BinaryExpression)expression), parent, matcher);
      }
      else {
        return expression;
      }
    }
    private static Expression RewriteBinary(BinaryExpression binary, Expression parent, IOrderer matcher) {
      Expression left = binary.GetLeft();
      Expression right = binary.GetRight();
      Expression newLeft = RewriteWithMatcher(left, binary, matcher);
      Expression newRight = RewriteWithMatcher(right, binary, matcher);
      if (newLeft != left || newRight != right) {
        return (new BinaryExpression(binary.GetOperatorKind(), newLeft, newRight));
      }
      return binary;
    }
    /// <summary>
    /// True only when the predicate matches every adjacent pair of tables, checked as (0, 1), (1,
    /// 2) and so on, stopping at the first failure. With fewer than two tables there is no pair to
    /// check and the result is true.
    /// </summary>
    public static bool HasMatchingPair(Predicate predicate, ItemList2<QualifiedName> tables) {
      int i = 0;
      bool matches = true;
      while ((i + 1 < tables.GetCount())) {
        QualifiedName left = tables.GetAt(i);
        QualifiedName right = tables.GetAt((i + 1));
        matches = MatchesJoinPair(predicate, left, right);
        if (!(matches)) {
          break;
        }
        i++;
      }
      return matches;
    }
    /// <summary>
    /// An AND is matched by trying its left part, then its right part, each only if it passes
    /// IsSimpleEquality; any other operator gives false. A single comparison compares aliases when
    /// both tables pass SqlTypeMapper.IsPlainColumn, and otherwise matches when each table failing
    /// that test has a source.
    /// </summary>
    public static bool MatchesJoinPair(Predicate predicate, QualifiedName left, QualifiedName right) {
      bool matches = false;
      if (predicate is BinaryPredicate) {
        BinaryPredicate binary = (BinaryPredicate)predicate;
        if (binary.GetOperator() == CompareOperator.And) {
          Expression leftPart = binary.GetLeft();
          Expression rightPart = binary.GetRight();
          if (((leftPart is Predicate) && IsSimpleEquality((Predicate)leftPart))) {
            matches = MatchesJoinPair((Predicate)leftPart, left, right);
          }
          if ((!matches && (rightPart is Predicate) && IsSimpleEquality((Predicate)rightPart))) {
            matches = MatchesJoinPair((Predicate)rightPart, left, right);
          }
        }
      }
      else if (((predicate is ComparePredicate) && IsSimpleEquality(predicate))) {
        if ((SqlTypeMapper.IsPlainColumn(left) && SqlTypeMapper.IsPlainColumn(right))) {
          matches = IsSameColumnPair((ComparePredicate)predicate, left.GetAlias(), right.GetAlias());
        }
        else if (SqlTypeMapper.IsPlainColumn(left)) {
          if (right.HasSource()) {
            matches = true;
          }
        }
        else if (SqlTypeMapper.IsPlainColumn(right)) {
          if (left.HasSource()) {
            matches = true;
          }
        }
        else if (left.HasSource() && right.HasSource()) {
          matches = true;
        }
      }
      return matches;
    }
    /// <summary>
    /// Compares aliases without regard to case and accepts the pair in either order; a side whose
    /// column has no table never matches.
    /// </summary>
    public static bool IsSameColumnPair(ComparePredicate predicate, string leftAlias, string rightAlias) {
      bool matches = false;
      SqlNode left = ((SqlNode)predicate.GetLeft());
      SqlNode right = ((SqlNode)predicate.GetRight());
      if ((left.GetTable() != null && StringUtil.EqualsIgnoreCase(leftAlias, left.GetTable().GetAlias()) && right.GetTable() != null && StringUtil.EqualsIgnoreCase(rightAlias, right.GetTable().GetAlias()))) {
        matches = true;
      }
      else if ((left.GetTable() != null && right.GetTable() != null && StringUtil.EqualsIgnoreCase(leftAlias, right.GetTable().GetAlias()) && StringUtil.EqualsIgnoreCase(rightAlias, left.GetTable().GetAlias()))) {
        matches = true;
      }
      return matches;
    }
    /// <summary>
    /// A comparison counts only when both sides are column expressions, an OR always counts, and
    /// any other operator counts when both sides do, each cast to Predicate. Other predicate types
    /// count too. For example, a.x = b.x AND a.y = 5 fails because 5 is not a column expression.
    /// </summary>
    public static bool IsSimpleEquality(Predicate predicate) {
      bool simple = true;
      if (predicate is ComparePredicate) {
        ComparePredicate comparison = (ComparePredicate)predicate;
        Expression left = comparison.GetLeft();
        Expression right = comparison.GetRight();
        if (!(left is ColumnExpression && right is ColumnExpression)) {
          simple = false;
        }
      }
      else if (predicate is BinaryPredicate) {
        BinaryPredicate binary = (BinaryPredicate)predicate;
        if (CompareOperator.Or == binary.GetOperator()) {
          simple = true;
        }
        else {
          simple = IsSimpleEquality((Predicate)binary.GetLeft());
          if (simple) {
            simple = IsSimpleEquality((Predicate)binary.GetRight());
          }
        }
      }
      return simple;
    }
    /// <summary>
    /// Sorts an AND tree into table-to-table column equalities and other predicates. An OR goes
    /// whole to the other predicates.
    /// </summary>
    public static void SplitConditions(Expression expression, ItemList2<ComparePredicate> equalities, ItemList2<Predicate> others) {
      // Only an Equal comparison of two column expressions that both name a table goes to
      // equalities. For example, a.x = b.x AND a.z > 1 yields equalities [a.x = b.x] and others
      // [a.z > 1]; a null or non-predicate expression adds nothing.
      if (expression is BinaryPredicate) {
        BinaryPredicate binary = (BinaryPredicate)expression;
        if (binary.GetOperator() == CompareOperator.And) {
          SplitConditions(binary.GetLeft(), equalities, others);
          SplitConditions(binary.GetRight(), equalities, others);
        }
        else {
          others.Add(binary);
        }
      }
      else if (expression is ComparePredicate) {
        ComparePredicate comparison = (ComparePredicate)expression;
        if ((comparison.GetComparison() == ComparisonKind.Equal) && (comparison.GetLeft() is ColumnExpression) && ((ColumnExpression)comparison.GetLeft()).GetTable() != null && (comparison.GetRight() is ColumnExpression) && ((ColumnExpression)comparison.GetRight()).GetTable() != null) {
          equalities.Add(comparison);
        }
        else {
          others.Add(comparison);
        }
        
      }
      else if (expression is Predicate) {
        others.Add((Predicate)expression);
      }
    }
  }
}
