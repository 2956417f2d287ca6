/*
 * Holds a literal comparer and a family of rewrite rules for plain select queries. Every rule's
 * Matches defers to RewriteRule.IsPlainSelect. Apply does one of two things: it runs a visitor
 * over a QueryDefinition wrapper inside a try/catch that appends the exception to Errors, or it
 * creates a RewriteStep pass with a null parent and the same Errors list and calls Run. Each
 * pass's Process splits a BinaryOperatorNode into its left and right sides recursively, visits a
 * single select with a RewriteScope, and then reshapes its columns, GROUP BY, joins or TOP in
 * place. ExpressionComparer reduces two literals to Greater, Less, Equal or Unknown, and falls
 * back to Unknown whenever the types differ, a value is NULL or a conversion throws.
 */
using System;
using System.Diagnostics;

namespace QueryRewriting
{
	internal abstract partial class ExpressionComparer
	{
		/// <summary>
		/// Passes -99 as the type code so that CompareValues derives it from the operands, and And
		/// as the logical context. The actual answer comes from the subclass's CompareNodes.
		/// </summary>
		public bool AreEquivalent(ComparisonExpression a, ComparisonExpression b)
		{
			return CompareNodes(a, b, -99, LogicalOperator.And);
		}

		public abstract bool CompareNodes(ComparisonExpression a, ComparisonExpression b, int typeCode, LogicalOperator op);

		/// <summary>
		/// Only two RowMatch nodes that both carry a value reach CompareValues. Any other node
		/// kind, or a RowMatch without a value, yields Unknown at once.
		/// </summary>
		public ComparisonResult CompareExpressions(SchemaNode a, SchemaNode b, int typeCode)
		{
			if (!(a is RowMatch) || !(b is RowMatch))
				return ComparisonResult.Unknown;
			RowMatch left = (RowMatch) a;
			RowMatch right = (RowMatch) b;
			if (!left.HasValue() || !right.HasValue())
				return ComparisonResult.Unknown;
			LiteralValue leftValue = left.GetSqlValue();
			LiteralValue rightValue = right.GetSqlValue();
			return CompareValues(leftValue, rightValue, typeCode);
		}

		/// <summary>
		/// Resolves in three gates. A NULL on either side gives Unknown. A -99 code is replaced by
		/// CommonTypeCode, and a code still at -99 gives Unknown. Any exception thrown inside
		/// CompareByTypeCode becomes Unknown rather than propagating.
		/// </summary>
		public virtual ComparisonResult CompareValues(LiteralValue leftValue, LiteralValue rightValue, int typeCode)
		{
			if (leftValue.GetKind() == LiteralKind.Null || rightValue.GetKind() == LiteralKind.Null)
				return ComparisonResult.Unknown;
			if (typeCode == -99)
				typeCode = CommonTypeCode(leftValue, rightValue);
			if (typeCode == -99)
				return ComparisonResult.Unknown;
			try
				{
				return CompareByTypeCode(leftValue, rightValue, typeCode);
				}
			catch (System.Exception)
				{
				return ComparisonResult.Unknown;
				}
		}

		/// <summary>
		/// Keeps only the sign of a CompareTo result: 7 gives Greater, -3 gives Less and 0 gives
		/// Equal.
		/// </summary>
		private static ComparisonResult ToComparisonResult(int comparison)
		{
			if (comparison > 0)
				return ComparisonResult.Greater;
			if (comparison < 0)
				return ComparisonResult.Less;
			return ComparisonResult.Equal;
		}

		/// <summary>
		/// Each group of type codes converts both literals to one CLR type with a fallback default
		/// and compares them, but only while its flag field is set. A cleared flag breaks out of
		/// the switch, and the method then returns Unknown, as it does for any unlisted code. For
		/// example, code 12 with CompareTypedValues true compares the two ToInt64 results; with the
		/// flag false the answer is Unknown.
		/// </summary>
		private ComparisonResult CompareByTypeCode(LiteralValue leftValue, LiteralValue rightValue, int typeCode)
		{
			switch (typeCode)
				{
				case 11:
				case 10:
				case 14:
					if (CompareTypedValues)
						return ToComparisonResult(((System.IComparable) leftValue.ToInt32(0)).CompareTo(rightValue.ToInt32(0)));
					else
						break;
				case 12:
					if (CompareTypedValues)
						return ToComparisonResult(((System.IComparable) leftValue.ToInt64(0L)).CompareTo(rightValue.ToInt64(0L)));
					else
						break;
				case 8:
					if (CompareTypedValues)
						return ToComparisonResult(((System.IComparable) leftValue.ToDouble(0.0)).CompareTo(rightValue.ToDouble(0.0)));
					else
						break;
				case 15:
					if (CompareTypedValues)
						return ToComparisonResult(((System.IComparable) leftValue.ToSingle(0f)).CompareTo(rightValue.ToSingle(0f)));
					else
						break;
				case 7:
				case 21:
					if (CompareTypedValues)
						return ToComparisonResult(((System.IComparable) leftValue.ToDecimal(StringUtil.DefaultDecimal)).CompareTo(rightValue.ToDecimal(StringUtil.DefaultDecimal)));
					else
						break;
				// Date codes are gated by CompareSubtrees, not CompareTypedValues. If either side
				// fails to convert to a DateTimeParameterValue, the result is Unknown rather than
				// a comparison against a default.
				case 6:
				case 5:
				case 17:
					if (CompareSubtrees)
						{
						DateTimeParameterValue leftDate = leftValue.ToDateTime((DateTimeParameterValue) null);
						if (leftDate != null)
							{
							DateTimeParameterValue rightDate = rightValue.ToDateTime((DateTimeParameterValue) null);
							if (rightDate != null)
								return ToComparisonResult(leftDate.CompareTo(rightDate));
							}
						return ComparisonResult.Unknown;
						}
					break;
				case 3:
					if (CompareBooleans)
						return ToComparisonResult(((System.IComparable) leftValue.ToBoolean(false)).CompareTo(rightValue.ToBoolean(false)));
					break;
				// Text codes compare the ToText results with string.Compare, which orders a null
				// string before any non-null one, so a null text on one side still produces Less
				// or Greater.
				case 23:
				case 16:
					if (CompareStrings)
						{
						string leftText = leftValue.ToText(null);
						string rightText = rightValue.ToText(null);
						if (IgnoreCase)
							return ToComparisonResult(string.Compare(leftText, rightText, false));
						else
							return ToComparisonResult(string.Compare(leftText, rightText, true));
						}
					break;
				}
			return ComparisonResult.Unknown;
		}

		/// <summary>
		/// Maps a literal to a code that CompareByTypeCode understands. Every number literal
		/// becomes 7 and is compared through ToDecimal, and booleans become 3. A literal whose own
		/// type code is 5, 6 or 17 keeps that code, any other date-time literal becomes 6, and
		/// everything else gives -99.
		/// </summary>
		protected virtual int TypeCodeOf(LiteralValue value)
		{
			LiteralKind kind = value.GetKind();
			if (kind == LiteralKind.Number)
				return 7;
			if (kind == LiteralKind.Boolean)
				return 3;
			int code = value.GetTypeCode();
			if (code == 5 || code == 6 || code == 17)
				return code;
			if (kind == LiteralKind.DateTime)
				return 6;
			return -99;
		}

		/// <summary>
		/// Returns a code only when both literals map to the same one. Two numbers give 7, while a
		/// number and a boolean give 7 and 3, so the result is -99 and the comparison ends as
		/// Unknown. The second literal is not inspected when the first already maps to -99.
		/// </summary>
		public virtual int CommonTypeCode(LiteralValue first, LiteralValue second)
			{
			int firstCode = TypeCodeOf(first);
			if (firstCode == -99)
				return -99;
			int secondCode = TypeCodeOf(second);
			if (firstCode != secondCode)
				return -99;
			return firstCode;
			}

		/// <summary>
		/// These flags enable each family of comparisons in CompareByTypeCode. All of them start
		/// false, so the base comparer answers Unknown for every typed pair until they are set.
		/// </summary>
		protected internal bool IgnoreCase = false;
		protected internal bool CompareStrings = false;
		protected internal bool CompareBooleans = false;
		protected internal bool CompareTypedValues = false;
		protected internal bool CompareSubtrees = false;
	}

	sealed class ExpressionVisitRule : RewriteRule
	{
		public ExpressionVisitRule(QueryContext context, ValueList<System.Exception> errors) : base(RewriteKind.PredicateRewrite, context, errors)
		{
		}

		/// <summary>
		/// Runs a PredicateRewriter over the wrapped query; an exception is recorded in Errors and
		/// does not leave Apply.
		/// </summary>
		public override void Apply(DbObject query, RewriteContext rewriteContext)
		{
			try
				{
				new PredicateRewriter().Visit(new QueryDefinition(query));
				}
			catch (System.Exception exception)
				{
				Errors.Add(exception);
				}
		}

		protected internal override bool Matches(DbObject query)
		{
			return RewriteRule.IsPlainSelect(query);
		}
	}

	sealed class CorrelatedSubqueryRule : RewriteRule
	{
		public CorrelatedSubqueryRule(QueryContext context, ValueList<System.Exception> errors) : base(RewriteKind.CorrelatedSubquery, context, errors)
		{
		}

		/// <summary>
		/// Runs SubqueryRewritePass as a top-level step that shares this rule's Errors list. The
		/// cast requires the query to be a SourceItem.
		/// </summary>
		public override void Apply(DbObject query, RewriteContext rewriteContext)
		{
			RewriteStep step = new SubqueryRewritePass(null, Errors);
			step.Run((SourceItem) query, Context, rewriteContext);
		}

		protected internal override bool Matches(DbObject query)
		{
			return RewriteRule.IsPlainSelect(query);
		}
	}

	/*
	 * Rewrites OR-concatenations in the select list into CONCAT_OR calls.
	 */
	sealed class SubqueryRewritePass : RewriteStep
	{
		private readonly ConcatOrRewriter concatOrRewriter = new ConcatOrRewriter();

		public SubqueryRewritePass(RewriteStep parent, ValueList<System.Exception> errors) : base(parent, errors)
		{
		}

		/// <summary>
		/// Ignores objects that are not SourceItem, and processes both sides of a binary operator
		/// node separately. For a single select, each column goes through ExpressionRewriter with
		/// the shared ConcatOrRewriter, only changed columns are replaced by index, and
		/// ApplyColumns writes the list back once after the loop.
		/// </summary>
		public override void Process(DbObject query, QueryContext context, RewriteContext rewriteContext)
		{
			if (!(query is SourceItem))
				return;
			if (query is BinaryOperatorNode)
				{
				Process((DbObject) ((BinaryOperatorNode) query).GetLeft(), context, rewriteContext);
				Process((DbObject) ((BinaryOperatorNode) query).GetRight(), context, rewriteContext);
				return;
				}
			ColumnCollection<NamedReference> columns = query.GetDefinitionColumns();
			for (int index = 0; index < columns.Count(); index++)
				{
				NamedReference column = query.GetDefinitionColumns().Get(index);
				NamedReference rewritten = (NamedReference) ExpressionRewriter.Rewrite((SchemaNode) column, (SchemaNode) null, concatOrRewriter);
				// Reference equality tells whether the rewriter built a new node; an unchanged
				// column keeps its original instance.
				if (!ReferenceEquals(column, rewritten))
					columns.Set(index, rewritten);
				}
			query.ApplyColumns(columns);
		}
	}

	/// <summary>
	/// Recognises chains made only of Concat ColumnPair nodes, possibly reached through an
	/// ExprWrapper whose parent node is the pair. It replaces the whole chain with a single
	/// CONCAT_OR routine call over the flattened operands.
	/// </summary>
	sealed class ConcatOrRewriter : ExpressionVisitor
	{
		/// <summary>
		/// Calls CollectOperands with a null list, so it tests only the shape of the chain and
		/// gathers nothing.
		/// </summary>
		public bool MatchesNode(SchemaNode node, SchemaNode parent)
		{
			return CollectOperands(node, null);
		}

		/// <summary>
		/// Walks left before right so that operands are gathered in source order: Concat(Concat(a,
		/// b), c) yields a, b, c. A nested ColumnPair with any other operator makes the whole chain
		/// return false, and by then the list may already hold some operands.
		/// </summary>
		private bool CollectOperands(SchemaNode node, ColumnCollection<SchemaNode> operands)
		{
			ColumnPair pair = null;
			if (node is ExprWrapper && ((ExprWrapper) node).GetParentNode() is ColumnPair)
				pair = (ColumnPair) ((ExprWrapper) node).GetParentNode();
			else if (node is ColumnPair)
				pair = (ColumnPair) node;
			else
				return false;
			if (pair.GetOperator() != BinaryOperator.Concat)
				return false;
			bool leftMatches = true;
			if (pair.GetLeft() is ColumnPair)
				leftMatches = CollectOperands(pair.GetLeft(), operands);
			else if (operands != null)
				operands.Add(pair.GetLeft());
			bool rightMatches = true;
			if (pair.GetRight() is ColumnPair)
				rightMatches = CollectOperands(pair.GetRight(), operands);
			else if (operands != null)
				operands.Add(pair.GetRight());
			return leftMatches && rightMatches;
		}

		/// <summary>
		/// An ExprWrapper is unwrapped to its ColumnPair and rewritten. If nothing changed, the
		/// wrapper itself is returned. If the wrapper was delimited and produced a routine, the
		/// routine is rebuilt with the wrapper's alias so the output column keeps its name. Any
		/// other node has its operands collected, each operand is rewritten recursively so that
		/// chains nested inside operands are converted too, and a new CONCAT_OR call is built.
		/// Nodes that do not match come back unchanged.
		/// </summary>
		public SchemaNode RewriteNode(SchemaNode node, SchemaNode parent)
		{
			if (node is ExprWrapper)
				{
				NamedReference wrapper = (NamedReference) node;
				ColumnPair pair = (ColumnPair) wrapper.GetParentNode();
				SchemaNode rewritten = RewriteNode(pair, wrapper);
				if (ReferenceEquals(rewritten, pair))
					return wrapper;
				else if (wrapper.IsDelimited() && rewritten is RoutineReference)
					return new RoutineReference(((NamedReference) rewritten).GetName(), wrapper.GetAlias(), ((RoutineReference) rewritten).GetArguments());
				else
					return rewritten;
				}
			else
				{
				ColumnCollection<SchemaNode> operands = new ColumnCollection<SchemaNode>();
				if (CollectOperands(node, operands))
					{
					for (int index = 0; index < operands.Count(); index++)
						{
						SchemaNode operand = operands.Get(index);
						SchemaNode rewritten = ExpressionRewriter.Rewrite(operand, node, this);
						if (!ReferenceEquals(rewritten, operand))
							operands.Set(index, rewritten);
						}
					return new RoutineReference("CONCAT_OR", operands);
					}
				return node;
				}
		}
	}

	sealed class DerivedTableRule : RewriteRule
	{
		public DerivedTableRule(QueryContext context, ValueList<System.Exception> errors) : base(RewriteKind.DerivedTable, context, errors)
		{
		}

		public override void Apply(DbObject query, RewriteContext rewriteContext)
		{
			// Runs a ReferenceVisitor step as a top-level step (null parent) with this rule's
			// Errors list.
			ReferenceVisitor step = new ReferenceVisitor(null, Errors);
			step.Run((SourceItem) query, Context, rewriteContext);
		}

		protected internal override bool Matches(DbObject query)
		{
			return RewriteRule.IsPlainSelect(query);
		}
	}

	/// <summary>
	/// Drops a select's GROUP BY when every grouping item is constant. An item counts as constant
	/// if it is a ConstNode, or a column whose alias names a ConstNode in the select list or in a
	/// subquery source beneath it.
	/// </summary>
	class JoinEliminationPass : RewriteStep
	{
		public JoinEliminationPass(RewriteStep parent, ValueList<System.Exception> errors) : base(parent, errors)
		{
		}

		/// <summary>
		/// The RewriteScope visit runs before the GROUP BY check, and a missing or empty GROUP BY
		/// is left alone. The loop returns at the first item that is neither a ConstNode nor a
		/// NamedExpression that resolves to a selected constant, so the list is replaced with an
		/// empty one only when all items qualify. For example, GROUP BY 1, x is removed when x
		/// aliases a constant column, and kept when x aliases a real column.
		/// </summary>
		public override void Process(DbObject query, QueryContext context, RewriteContext rewriteContext)
		{
			if (!(query is SourceItem))
				return;
			if (query is BinaryOperatorNode)
				{
				Process((DbObject) ((BinaryOperatorNode) query).GetLeft(), context, rewriteContext);
				Process((DbObject) ((BinaryOperatorNode) query).GetRight(), context, rewriteContext);
				return;
				}
			SelectStatement2 select = (SelectStatement2) query;
			RewriteScope scope = new RewriteScope(this, Errors, context, rewriteContext);
			scope.Visit(select);
			ColumnCollection<SchemaNode> groupBy = select.GetGroupByItems();
			if (groupBy == null || groupBy.Count() == 0)
				return;
			for (int index = 0; index < groupBy.Count(); index++)
			{
				SchemaNode item = groupBy.Get(index);
				if (item is ConstNode)
					continue;
				if (item is NamedExpression)
					{
					if (IsSelectedConstant((NamedExpression) item, select))
						continue;
					return;
					}
				return;
			}
			select.SetGroupByItems(new ColumnCollection<SchemaNode>(), false);
		}

		/// <summary>
		/// Compares the grouping column's alias with each select-list alias using
		/// StringUtil.NamesEqual. If no match is a ConstNode, it follows the FROM source into its
		/// subquery and repeats, and returns false once the source is not a subquery.
		/// </summary>
		private bool IsSelectedConstant(NamedExpression column, SourceItem source)
		{
			ColumnCollection<NamedReference> columns = source.GetDefinitionColumns();
			for (int index = 0; index < columns.Count(); index++)
				{
				NamedReference selected = columns.Get(index);
				if (StringUtil.NamesEqual(column.GetAlias(), selected.GetAlias()) && selected is ConstNode)
					return true;
				}
			MappingSpec identifier = source.GetIdentifier();
			if (identifier.IsSubquery())
				return IsSelectedConstant(column, identifier.GetSubquery());
			return false;
		}
	}

	sealed class ParameterizedPassRule : RewriteRule
	{
		/// <summary>
		/// Unlike the other rules, this one takes its RewriteKind from the caller, so one class can
		/// register under several kinds while always running JoinEliminationPass.
		/// </summary>
		public ParameterizedPassRule(QueryContext context, ValueList<System.Exception> errors, RewriteKind kind) : base(kind, context, errors)
		{
		}

		public override void Apply(DbObject query, RewriteContext rewriteContext)
		{
			JoinEliminationPass step = new JoinEliminationPass(null, Errors);
			step.Run(query, Context, rewriteContext);
		}

		protected internal override bool Matches(DbObject query)
		{
			return RewriteRule.IsPlainSelect(query);
		}
	}

	sealed class ValidationRule : RewriteRule
	{
		public ValidationRule(QueryContext context, ValueList<System.Exception> errors) : base(RewriteKind.DuplicateConditions, context, errors)
		{
		}

		protected internal override bool Matches(DbObject query)
		{
			return RewriteRule.IsPlainSelect(query);
		}

		/// <summary>
		/// Runs DuplicateConditionRewriter over a QueryDefinition wrapper and appends any thrown
		/// exception to Errors.
		/// </summary>
		public override void Apply(DbObject query, RewriteContext rewriteContext)
		{
			try
				{
				DuplicateConditionRewriter rewriter = new DuplicateConditionRewriter();
				rewriter.Visit(new QueryDefinition(query));
				}
			catch (System.Exception exception)
				{
				Errors.Add(exception);
				}
		}
	}

	/*
	 * Turns correlated aggregate subqueries in the select list into outer joins
	 * against a nested query grouped by the correlated columns.
	 */
	class AggregateSubqueryPass : RewriteStep
	{
		/// <summary>
		/// Counter for the generated NESTED_QUERYn aliases. It increments after each use, so two
		/// rewritten subqueries in one pass become NESTED_QUERY1 and NESTED_QUERY2.
		/// </summary>
		private int nextQueryNumber = 1;

		public AggregateSubqueryPass(RewriteStep parent, ValueList<System.Exception> errors) : base(parent, errors)
		{
		}

		/// <summary>
		/// Skips selects that already have a GROUP BY. Each select-list column that is an
		/// ExistsPredicate qualifies when its subquery's condition correlates on the inner table.
		/// The rewrite turns the subquery's first column into an aggregate, takes out its condition
		/// through AddRelation(null), and adds the correlated columns to both its select list and
		/// its GROUP BY. The outer FROM then becomes a left outer join against the subquery under a
		/// generated alias. The column itself is replaced by a reference to the nested query, or by
		/// a CASE for COUNT.
		/// </summary>
		public override void Process(DbObject query, QueryContext context, RewriteContext rewriteContext)
		{
			if (!(query is SourceItem))
				return;
			if (query is BinaryOperatorNode)
				{
				Process((DbObject) ((BinaryOperatorNode) query).GetLeft(), context, rewriteContext);
				Process((DbObject) ((BinaryOperatorNode) query).GetRight(), context, rewriteContext);
				return;
				}
			SelectStatement2 select = (SelectStatement2) query;
			RewriteScope scope = new RewriteScope(this, Errors, context, rewriteContext);
			scope.Visit(select);
			ColumnCollection<SchemaNode> groupBy = select.GetGroupByItems();
			if (groupBy != null && groupBy.Count() > 0)
				return;

			ColumnCollection<NamedReference> columns = select.GetDefinitionColumns();
			for (int index = 0; index < columns.Count(); index++)
			{
				NamedReference column = columns.Get(index);
				if (!(column is ExistsPredicate))
					continue;
				ExistsPredicate subqueryColumn = (ExistsPredicate) column;
				SourceItem subquery = ((ColumnReference) subqueryColumn.GetParentNode()).GetSubquery();
				MappingSpec outerTable = select.GetIdentifier();
				MappingSpec innerTable = subquery.GetIdentifier();
				ColumnCollection<NamedReference> correlated = new ColumnCollection<NamedReference>();
				if (!CollectCorrelatedColumns(subquery.GetRelation(), innerTable, correlated))
					continue;
				ColumnCollection<NamedReference> subqueryColumns = subquery.GetDefinitionColumns();
				NamedReference firstColumn = subqueryColumns.Get(0);
				// Only a delimited column's alias is carried over. Otherwise the alias comes from
				// the existing aggregate or from a generated MAX routine name.
				string alias = subqueryColumn.IsDelimited() ? subqueryColumn.GetAlias() : null;
				bool isCount = false;
				// An existing aggregate is kept and at most re-aliased. A non-aggregate first
				// column is wrapped in MAX so that the grouped subquery still yields one value per
				// correlated key.
				if (IsAggregate(firstColumn))
					{
					RoutineReference aggregate = (RoutineReference) firstColumn;
					// COUNT and COUNT_BIG are flagged so that the select column is later built by
					// BuildCountCase instead of a plain reference.
					if (StringUtil.NamesEqual("COUNT", ((NamedReference) aggregate).GetName()) || StringUtil.NamesEqual("COUNT_BIG", ((NamedReference) aggregate).GetName()))
						isCount = true;
					if (alias != null)
						subqueryColumns.Set(0, new RoutineReference(((NamedReference) aggregate).GetName(), alias, aggregate.GetArguments(), aggregate.IsDelimited(), aggregate.GetName()));
					else
						alias = firstColumn.GetAlias();
					}
				else
					{
					ColumnCollection<SchemaNode> arguments = new ColumnCollection<SchemaNode>();
					arguments.Add(subqueryColumns.Get(0));
					if (alias == null)
						alias = RoutineReference.BuildRoutineName("MAX", arguments);
					subqueryColumns.Set(0, new RoutineReference("MAX", alias, arguments));
					}

				TableRef relation = subquery.GetRelation();
				subquery.AddRelation(null);
				subqueryColumns.AddAll(correlated);
				for (int correlatedIndex = 0; correlatedIndex < correlated.Count(); correlatedIndex++)
					subquery.GetGroupByItems().Add(correlated.Get(correlatedIndex));
				int dependencies = subquery.GetDependencies();
				if (dependencies > 0)
					subquery.SetTop(null);
				string queryName = "NESTED_QUERY" + nextQueryNumber++;
				MappingSpec nestedTable = new MappingSpec.SelectBuilder(subquery).WithAlias(queryName).Build();
				// The original correlation condition becomes the join condition after
				// AliasReplacementVisitor moves every column owned by the inner table alias onto
				// the NESTED_QUERYn alias.
				TableRef joinCondition = (TableRef) ExpressionRewriter.Rewrite(relation, null, new AliasReplacementVisitor(innerTable, MappingSpec.ForAlias(queryName).Build()));
				MappingSpec joinedTable = ExpressionRewriter.CreateJoin(outerTable, nestedTable, JoinKind.LeftOuter, false, false, joinCondition);
				select.SetIdentifier(joinedTable);
				if (isCount)
					columns.Set(index, BuildCountCase(queryName, alias));
				else
					columns.Set(index, new NamedExpression(MappingSpec.ForAlias(queryName).Build(), alias));
				}
		}

		private bool IsAggregate(NamedReference column)
		{
			if (column is RoutineReference)
				{
				RoutineReference routine = (RoutineReference) column;
				if (SqlHelpers.IsAggregateFunction(((NamedReference) routine).GetName()))
					return true;
				}
			return false;
		}

		/// <summary>
		/// Recurses through LogicalExpression and NotNode, and a JoinSource or ColumnOperand
		/// anywhere rejects the subquery. Each comparison side that is a NamedExpression owned by
		/// the inner table alias is collected, so a.id = b.id with inner alias b adds b.id. The
		/// emptiness check runs at every level, so a branch returns false if nothing has been
		/// collected by the time it finishes.
		/// </summary>
		private bool CollectCorrelatedColumns(SchemaNode condition, MappingSpec table, ColumnCollection<NamedReference> columns)
		{
			if (condition is LogicalExpression)
				{
				LogicalExpression logical = (LogicalExpression) condition;
				if (!CollectCorrelatedColumns(logical.GetLeft(), table, columns))
					return false;
				if (!CollectCorrelatedColumns(logical.GetRight(), table, columns))
					return false;
				}
			else if (condition is JoinSource)
				return false;
			else if (condition is ColumnOperand)
				return false;
			else if (condition is NotNode)
				{
				NotNode not = (NotNode) condition;
				if (!CollectCorrelatedColumns(not.GetOperand(), table, columns))
					return false;
				}
			else if (condition is ComparisonExpression)
				{
				ComparisonExpression comparison = (ComparisonExpression) condition;
				if (comparison.GetLeft() is NamedExpression && ((NamedExpression) comparison.GetLeft()).GetOwner() != null)
					{
					NamedExpression left = (NamedExpression) comparison.GetLeft();
					if (StringUtil.NamesEqual(table.GetAlias(), left.GetOwner().GetAlias()))
						columns.Add(left);
					}
				if (comparison.GetRight() is NamedExpression && ((NamedExpression) comparison.GetRight()).GetOwner() != null)
					{
					NamedExpression right = (NamedExpression) comparison.GetRight();
					if (StringUtil.NamesEqual(table.GetAlias(), right.GetOwner().GetAlias()))
						columns.Add(right);
					}
				}
			if (columns.IsEmpty())
				return false;
			return true;
		}

		/// <summary>
		/// Builds a CASE routine aliased with the original column alias. Its arguments are, in
		/// order: a null entry, the IS NOT NULL test on the nested query's column, that column, and
		/// the number literal 0.
		/// </summary>
		private RoutineReference BuildCountCase(string queryName, string alias)
		{
			ColumnCollection<SchemaNode> arguments = new ColumnCollection<SchemaNode>();
			NamedExpression column = new NamedExpression(MappingSpec.ForAlias(queryName).Build(), alias);
			ComparisonExpression notNull = new ComparisonExpression(column, ComparisonOp.IsNot, RowMatch.CreateNull());
			arguments.Add(null);
			arguments.Add(notNull);
			arguments.Add(column);
			arguments.Add(new RowMatch(new LiteralValue(LiteralKind.Number, "0")));
			RoutineReference caseExpression = new RoutineReference("CASE", alias, arguments);
			return caseExpression;
		}
	}

	/// <summary>
	/// Retargets columns. Any NamedExpression whose owner alias matches the source alias under
	/// StringUtil.NamesEqual is rebuilt with the target as its owner, keeping its name, aliases,
	/// referenced node and delimiting. All other nodes pass through unchanged.
	/// </summary>
	sealed class AliasReplacementVisitor : ExpressionVisitor
	{
		internal MappingSpec sourceQuery;
		internal MappingSpec targetQuery;

		public AliasReplacementVisitor(MappingSpec source, MappingSpec target)
		{
			sourceQuery = source;
			this.targetQuery = target;
		}

		public bool MatchesColumn(SchemaNode node, SchemaNode parent)
		{
			if (node is NamedExpression)
				{
				NamedExpression column = (NamedExpression) node;
				if (column.GetOwner() != null && StringUtil.NamesEqual(column.GetOwner().GetAlias(), sourceQuery.GetAlias()))
					return true;
				}
			return false;
		}

		public SchemaNode ReplaceColumn(SchemaNode node, SchemaNode parent)
		{
			if (node is NamedExpression)
				{
				NamedExpression column = (NamedExpression) node;
				if (column.GetOwner() != null && StringUtil.NamesEqual(column.GetOwner().GetAlias(), sourceQuery.GetAlias()))
					return new NamedExpression(targetQuery, column.GetName(), column.GetAlias(), column.GetReferencedNode(), column.IsDelimited(), column.GetAlias2());
				}
			return node;
		}
	}

	sealed class AggregateRewriteRule : RewriteRule
	{
		public AggregateRewriteRule(QueryContext context, ValueList<System.Exception> errors) : base(RewriteKind.AggregateSubquery, context, errors)
		{
		}

		/// <summary>
		/// Creates a new pass for each call, so NESTED_QUERY numbering starts again at 1 for every
		/// query.
		/// </summary>
		public override void Apply(DbObject query, RewriteContext rewriteContext)
		{
			AggregateSubqueryPass step = new AggregateSubqueryPass(null, Errors);
			step.Run((SourceItem) query, Context, rewriteContext);
		}

		protected internal override bool Matches(DbObject query)
		{
			return RewriteRule.IsPlainSelect(query);
		}
	}

	/// <summary>
	/// Rewrites COUNT(DISTINCT ...) select columns into COUNT_DISTINCT calls.
	/// </summary>
	sealed class CountDistinctPass : RewriteStep
	{
		public CountDistinctPass(RewriteStep parent, ValueList<System.Exception> errors) : base(parent, errors)
		{
		}

		/// <summary>
		/// Acts only when GroupByChecker reports no grouped columns in the select list. A column
		/// qualifies when it is a routine named COUNT whose first argument is a routine named
		/// DISTINCT. For example, COUNT(DISTINCT a, b) AS n becomes COUNT_DISTINCT(a, b) AS n,
		/// reusing the DISTINCT argument list and the COUNT alias.
		/// </summary>
		public override void Process(DbObject query, QueryContext context, RewriteContext rewriteContext)
		{
			if (!(query is SourceItem))
				return;
			if (query is BinaryOperatorNode)
				{
				Process((DbObject) ((BinaryOperatorNode) query).GetLeft(), context, rewriteContext);
				Process((DbObject) ((BinaryOperatorNode) query).GetRight(), context, rewriteContext);
				return;
				}
			SelectStatement2 select = (SelectStatement2) query;
			RewriteScope scope = new RewriteScope(this, Errors, context, rewriteContext);
			scope.Visit(select);
			if (!GroupByChecker.HasGroupedColumns(select.GetDefinitionColumns()))
				{
				for (int index = 0; index < select.GetDefinitionColumns().Count(); index++)
					{
					NamedReference column = select.GetDefinitionColumns().Get(index);
					if (!(column is RoutineReference))
						continue;
					if (!StringUtil.NamesEqual("COUNT", column.GetName()))
						continue;
					RoutineReference count = (RoutineReference) column;
					SchemaNode argument = count.GetArguments().Get(0);
					if (!(argument is RoutineReference))
						continue;
					RoutineReference distinct = (RoutineReference) argument;
					if (!StringUtil.NamesEqual("DISTINCT", ((NamedReference) distinct).GetName()))
						continue;
					RoutineReference countDistinct = new RoutineReference("COUNT_DISTINCT", count.GetAlias(), distinct.GetArguments());
					select.GetDefinitionColumns().Set(index, countDistinct);
					}
				}
		}
	}

	sealed class CountDistinctRule : RewriteRule
	{
		public CountDistinctRule(QueryContext context, ValueList<System.Exception> errors) : base(RewriteKind.CountDistinct, context, errors)
		{
		}

		public override void Apply(DbObject query, RewriteContext rewriteContext)
		{
			CountDistinctPass step = new CountDistinctPass(null, Errors);
			step.Run((SourceItem) query, Context, rewriteContext);
		}

		protected internal override bool Matches(DbObject query)
		{
			return RewriteRule.IsPlainSelect(query);
		}
	}

	/// <summary>
	/// Moves the parts of inner join conditions that are not join predicates into the select's own
	/// condition, and rebinds select columns through a ColumnAliasRewriter to the FROM table's
	/// alias.
	/// </summary>
	sealed class SubqueryFlattenPass : RewriteStep
	{
		private ColumnAliasRewriter aliasRewriter = new ColumnAliasRewriter();

		public SubqueryFlattenPass(RewriteStep parent, ValueList<System.Exception> errors) : base(parent, errors)
		{
		}

		/// <summary>
		/// Returns early in three cases: there is no FROM table, any join in GetJoins is not inner,
		/// or GroupByChecker finds a nested join. Lifting a filter out of an outer join would
		/// change which rows survive, which is why only all-inner joins are handled. Otherwise the
		/// columns, the merged condition and the rebuilt table are written back in that order.
		/// </summary>
		public override void Process(DbObject query, QueryContext context, RewriteContext rewriteContext)
		{
			if (!(query is SourceItem))
				return;
			if (query is BinaryOperatorNode)
				{
				Process((DbObject) ((BinaryOperatorNode) query).GetLeft(), context, rewriteContext);
				Process((DbObject) ((BinaryOperatorNode) query).GetRight(), context, rewriteContext);
				return;
				}
			SelectStatement2 select = (SelectStatement2) query;
			RewriteScope scope = new RewriteScope(this, Errors, context, rewriteContext);
			scope.Visit(select);
			ColumnCollection<NamedReference> columns = select.GetDefinitionColumns();
			TableRef relation = select.GetRelation();
			MappingSpec table = select.GetIdentifier();
			if (table == null)
				return;
			ColumnCollection<Binding> joins = select.GetJoins();
			bool allInner = true;
			if (joins != null)
				foreach (Binding join in joins)
					if (JoinKind.Inner != join.GetJoinKind())
						{
						allInner = false;
						break;
						}
			if (!allInner)
				return;
			if (GroupByChecker.HasNestedJoin(table.GetJoin()))
				return;

			// Single-element arrays act as in/out parameters, so LiftJoinConditions can hand back
			// both a new table and a new condition.
			MappingSpec[] tables = {table};
			TableRef[] conditions = {relation};
			LiftJoinConditions(tables, conditions);
			string alias = table.GetAlias();
			MappingSpec aliasTable = MappingSpec.ForAlias(alias).Build();
			aliasRewriter.Bind(aliasTable);
			for (int index = 0; index < columns.Count(); index++)
				{
				NamedReference column = columns.Get(index);
				NamedReference rewritten = (NamedReference) ExpressionRewriter.Rewrite(column, null, aliasRewriter);
				if (!ReferenceEquals(rewritten, column))
					columns.Set(index, rewritten);
				}
			select.ApplyColumns(columns);
			select.AddRelation(conditions[0]);
			select.SetIdentifier(tables[0]);
		}

		/*
		 * Moves the join conditions that are not join predicates into the where condition.
		 */
		private static void LiftJoinConditions(MappingSpec[] tables, TableRef[] conditions)
		{
			// Walks the chain table, join, joined table, and so on. Each join whose condition is
			// not a pure join predicate is rebuilt with only the part that stays, and the lifted
			// parts accumulate in conditions[0], which starts as null. Because MappingSpec is
			// rebuilt rather than edited, each table in the walk is copied with its possibly new
			// join.
			MappingSpec firstTable = tables[0];
			MappingSpec result = tables[0];
			TableRef originalCondition = conditions[0];
			conditions[0] = null;
			MappingSpec current = firstTable;
			ItemList<MappingSpec> rebuilt = new ItemList<MappingSpec>();
			Binding join = current.GetJoin();
			while (join != null)
				{
				TableRef joinCondition = join.GetCondition();
				if (!ExpressionRewriter.IsJoinPredicate(joinCondition))
					{
					TableRef[] remaining = {joinCondition};
					SplitCondition(remaining, conditions);
					join = new Binding(join.GetJoinKind(), join.GetTable(), remaining[0], join.GetExtra(), join.GetOptions());
					}
				current = MappingSpec.Create(current.GetCatalog(), current.GetSchema(), current.GetName()).WithAlias(current.GetAlias()).WithJoin(join).WithHints(current.GetHints()).WithSubquery(current.GetSubquery()).WithColumnAliases(current.GetColumnAliases()).WithTableFunction(current.GetTableFunction()).WithPosition(current.GetPosition()).Build();
				rebuilt.Add(current);
				current = join.GetTable();
				join = current.GetJoin();
				}
			// The copies are relinked from the last one back to the first, so each table's join
			// points at its rebuilt successor. With no joins, the first table is returned as it
			// was.
			if (rebuilt.Count() > 0)
				{
				result = rebuilt.Get(rebuilt.Count() - 1);
				for (int index = rebuilt.Count() - 1; index >= 1; index--)
					{
					MappingSpec next = result;
					MappingSpec previous = rebuilt.Get(index - 1);
					Binding previousJoin = previous.GetJoin();
					previous = MappingSpec.Create(previous.GetCatalog(), previous.GetSchema(), previous.GetName()).WithAlias(previous.GetAlias()).WithJoin(new Binding(previousJoin.GetJoinKind(), next, previousJoin.GetCondition(), previousJoin.GetExtra(), previousJoin.GetOptions())).WithHints(previous.GetHints()).WithSubquery(previous.GetSubquery()).WithColumnAliases(previous.GetColumnAliases()).WithTableFunction(previous.GetTableFunction()).WithPosition(previous.GetPosition()).Build();
					result = previous;
					}
				}

			tables[0] = result;
			// The select's original condition comes first: an original p with a lifted q yields p
			// AND q.
			if (originalCondition != null)
				if (conditions[0] != null)
					conditions[0] = new LogicalExpression(originalCondition, LogicalOperator.And, conditions[0]);
				else
					conditions[0] = originalCondition;
		}

		/// <summary>
		/// An AND is split side by side, but only for sides that IsJoinPredicate rejects. A
		/// comparison that IsJoinPredicate rejects is removed entirely (remaining becomes null) and
		/// ANDed onto lifted[0]. Any other shape stays where it is. For x.id = y.id AND y.v &gt; 5,
		/// where only the first side is a join predicate, y.v &gt; 5 is lifted and x.id = y.id
		/// remains. If both sides are lifted, remaining becomes null.
		/// </summary>
		private static void SplitCondition(TableRef[] conditions, TableRef[] lifted)
		{
			TableRef condition = conditions[0];
			TableRef remaining = conditions[0];
			TableRef originalLifted = lifted[0];
			TableRef liftedResult = lifted[0];
			if (condition is LogicalExpression && ((LogicalExpression)condition).GetOperator() == LogicalOperator.And)
				{
				LogicalExpression logical = (LogicalExpression) conditions[0];
				TableRef left = (TableRef) logical.GetLeft();
				TableRef[] leftParts = {left};
				bool leftSplit = false;
				bool rightSplit = false;
				if (!ExpressionRewriter.IsJoinPredicate(left))
					{
					SplitCondition(leftParts, lifted);
					leftSplit = true;
					}
				TableRef right = (TableRef) logical.GetRight();
				TableRef[] rightParts = {right};
				if (!ExpressionRewriter.IsJoinPredicate(right))
					{
					SplitCondition(rightParts, lifted);
					rightSplit = true;
					}
				if (leftSplit || rightSplit)
					{
					if (leftParts[0] != null && rightParts[0] != null)
						{
						remaining = new LogicalExpression(leftParts[0], logical.GetOperator(), rightParts[0]);
						liftedResult = lifted[0];
						}
					else if (leftParts[0] != null)
						{
						remaining = leftParts[0];
						liftedResult = lifted[0];
						}
					else if (rightParts[0] != null)
						{
						remaining = rightParts[0];
						liftedResult = lifted[0];
						}
					else
						{
						remaining = null;
						liftedResult = lifted[0];
						}
					}
				}
			else if (condition is ComparisonExpression)
				{
				ComparisonExpression comparison = (ComparisonExpression) condition;
				if (!ExpressionRewriter.IsJoinPredicate((TableRef) comparison))
					{
					remaining = null;
					if (liftedResult != null)
						liftedResult = new LogicalExpression(originalLifted, LogicalOperator.And, comparison);
					else
						liftedResult = comparison;
					}
				}
			conditions[0] = remaining;
			lifted[0] = liftedResult;
		}
	}

	sealed class FlattenRule : RewriteRule
	{
		public FlattenRule(QueryContext context, ValueList<System.Exception> errors) : base(RewriteKind.SubqueryFlatten, context, errors)
		{
		}

		public override void Apply(DbObject query, RewriteContext rewriteContext)
		{
			SubqueryFlattenPass step = new SubqueryFlattenPass(null, Errors);
			step.Run((SourceItem) query, Context, rewriteContext);
		}

		protected internal override bool Matches(DbObject query)
		{
			return RewriteRule.IsPlainSelect(query);
		}
	}

	sealed class ProjectionRule : RewriteRule
	{
		public ProjectionRule(QueryContext context, ValueList<System.Exception> errors) : base(RewriteKind.ComparisonFlip, context, errors)
		{
		}

		/// <summary>
		/// Runs ComparisonFlipper over a QueryDefinition wrapper, collecting any exception in
		/// Errors.
		/// </summary>
		public override void Apply(DbObject query, RewriteContext rewriteContext)
		{
			QueryDefinition definition = new QueryDefinition(query);
			try
				{
				ComparisonFlipper flipper = new ComparisonFlipper();
				flipper.Visit(definition);
				}
			catch (System.Exception exception)
				{
				Errors.Add(exception);
				}
		}

		protected internal override bool Matches(DbObject query)
		{
			return RewriteRule.IsPlainSelect(query);
		}
	}

	sealed class OuterJoinRule : RewriteRule
	{
		public OuterJoinRule(QueryContext context, ValueList<System.Exception> errors) : base(RewriteKind.OuterJoin, context, errors)
		{
		}

		public override void Apply(DbObject query, RewriteContext rewriteContext)
		{
			// ExpressionNormalizer receives the kind it runs for, RewriteKind.OuterJoin, together
			// with the shared Errors list.
			ExpressionNormalizer step = new ExpressionNormalizer(RewriteKind.OuterJoin, null, Errors);
			step.Run((SourceItem) query, Context, rewriteContext);
		}

		protected internal override bool Matches(DbObject query)
		{
			return RewriteRule.IsPlainSelect(query);
		}
	}

	sealed class NullRewriteRule : RewriteRule
	{
		public NullRewriteRule(QueryContext context, ValueList<System.Exception> errors) : base(RewriteKind.DuplicateColumns, context, errors)
		{
		}

		public override void Apply(DbObject query, RewriteContext rewriteContext)
		{
			// Runs DuplicateColumnRemover over the wrapped query; an exception goes to Errors.
			try
				{
				new DuplicateColumnRemover().Visit(new QueryDefinition(query));
				}
			catch (System.Exception exception)
				{
				Errors.Add(exception);
				}
		}

		protected internal override bool Matches(DbObject query)
		{
			return RewriteRule.IsPlainSelect(query);
		}
	}

	/*
	 * Limits a select of a single constant to one row.
	 */
	sealed class ConstantTrueRewritePass : RewriteStep
	{
		/// <summary>
		/// A single static literal 1 is reused as the TOP value for every select this pass limits.
		/// </summary>
		private static readonly RowMatch constantOne = new RowMatch(new LiteralValue(LiteralKind.Number, "1"));

		public ConstantTrueRewritePass(RewriteStep parent, ValueList<System.Exception> errors) : base(parent, errors)
		{
		}

		/// <summary>
		/// After the scope visit, the query is cast straight to SelectStatement2, and a select
		/// without a FROM table is left alone. The limit applies only to an EXISTS subquery whose
		/// select list is exactly one ConstNode. In that case DISTINCT is switched off and TOP is
		/// set to 1, because the presence of one row decides EXISTS.
		/// </summary>
		public override void Process(DbObject query, QueryContext context, RewriteContext rewriteContext)
		{
			if (query is BinaryOperatorNode)
				{
				Process((DbObject) ((BinaryOperatorNode) query).GetLeft(), context, rewriteContext);
				Process((DbObject) ((BinaryOperatorNode) query).GetRight(), context, rewriteContext);
				return;
				}
			RewriteScope scope = new RewriteScope(this, Errors, context, rewriteContext);
			scope.Visit(query);
			SelectStatement2 select = (SelectStatement2) query;
			if (select.GetIdentifier() == null)
				return;
			if (select.IsExistsSubquery() && select.GetDefinitionColumns().Count() == 1 && select.GetDefinitionColumns().Get(0) is ConstNode)
				{
				select.SetDistinct(false);
				select.SetTop(constantOne);
				}
		}
	}
}
