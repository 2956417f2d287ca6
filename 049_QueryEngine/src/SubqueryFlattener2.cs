/*
 * When every binding of a query block is an inner join and its primary field is not rooted at a
 * table, moves non-equality conditions out of the primary field's join chain into the having
 * condition and rebuilds the chain. It then rewrites the column items with the renamer, bound to a
 * field named by the primary alias. Single-element arrays serve as in-and-out parameters:
 * FlattenJoins replaces the field and the condition, and ExtractConditions splits one condition
 * into what stays and what is collected.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace QueryEngine
{
	internal sealed class SubqueryFlattener2 : ChainedVisitor
	{

	#region 'Variables'
		private ColumnRenamer renamer = new ColumnRenamer();
	#endregion

	#region 'Constructors'

		public SubqueryFlattener2(ChainedVisitor parent, IList<Exception> errors) : base(parent, errors)
		{

		}
	#endregion

	#region 'Methods'
		public override void Visit(IQueryNode node, Context context)
		{
			if (!(node is ColumnSource))
			{
				return;
			}
			else if (node is WrappedQuery)
			{
				Visit(((WrappedQuery)node).GetInnerQuery(), context);
				Visit(((WrappedQuery)node).GetRightQuery(), context);
			}
			else
			{
				QueryBlock query = ((QueryBlock)node);
				ErrorCollectingVisitor collector = new ErrorCollectingVisitor(this, Errors, context);
				query.Accept(collector);
				ColumnList<ColumnBase> columns = query.GetTableSources();
				Expression having = query.GetHavingCondition();
				QueryField primary = query.GetPrimaryField();
				ColumnList<Binding> bindings = query.GetIndexItems();
				bool allInner = true;
				// A null binding list counts as all inner.
				if (bindings != null)
				{
					foreach (Binding binding in bindings)
					{
						if (ExecMode.Inner != binding.GetJoinType())
						{
							allInner = false;
							break;
						}
					}
				}
				if (!allInner)
				{
					return;
				}

				if (primary == null || QueryShapeChecker.IsRootedAtTable(primary.GetTableRef()))
				{
					return;
				}

				var fields = new QueryField[1] { primary };
				var conditions = new Expression[1] { having };
				FlattenJoins(fields, conditions);

				// From here on, primary only carries the alias for the renamer; the block receives
				// the rebuilt chain held in fields[0].
				primary = new QueryField(primary.GetAlias());
				this.renamer.Bind(primary);

				var count = columns.Count();
				for (int k = 0; k < count; k++)
				{
					var column = columns.Get(k);
					var renamed = (ColumnBase)TreeRewriter.ReplaceSubtree(column, null, this.renamer);

					if (column != renamed)
					{
						columns.Set(k, renamed);
					}
				}

				query.SetTableSources(columns);
				query.SetHavingCondition(conditions[0]);
				query.SetPrimaryField(fields[0]);
			}

		}

		/// <summary>
		/// conditions[0] starts as the having condition and is cleared so that it gathers the parts
		/// taken from every join, in chain order; the original is ANDed back in front at the end.
		/// For example, with having h and a join condition a.id = b.id AND a.x &gt; 5 where
		/// IsPureEquality accepts only the first leaf, the join keeps a.id = b.id and the having
		/// condition becomes h AND a.x &gt; 5.
		/// </summary>
		private static void FlattenJoins(QueryField[] fields, Expression[] conditions)
		{
			var root = fields[0];
			var result = fields[0];
			var original = conditions[0];
			conditions[0] = null;

			var current = root;
			ValueList<QueryField> chain = new ValueList<QueryField>();
			var binding = current.GetTableRef();
			while (binding != null)
			{
				var condition = binding.GetCondition();
				bool pure = TreeRewriter.IsPureEquality(condition);
				if (!pure)
				{
					var extracted = new Expression[1] { condition };
					ExtractConditions(extracted, conditions);
					binding = new Binding(binding.GetJoinType(), binding.GetRightField(), extracted[0], binding.IsNatural(), binding.IsLateral());
				}

				// Each field that has a binding is copied with its possibly reduced binding. The
				// walk ends at the first field with no table ref, and that field is not added to
				// the chain.
				current = new QueryField(current.GetSchemaName(), current.GetTableName(), current.GetColumnName(), current.GetAlias(), binding, current.GetParentField(), current.GetNestedQuery(), current.GetGroupSpec(), current.GetAggregateSpec(), current.GetSortSpec());

				chain.Add(current);
				current = binding.GetRightField();
				binding = current.GetTableRef();
			}

			if (chain.Count() > 0)
			{
				result = chain.Get(0);
				// Relinks the copies from the end, giving each previous copy a new binding to the
				// rebuilt rest, while the last copy keeps its binding to the final field. With an
				// empty chain the root is returned unchanged, and with one copy that copy is
				// returned.
				for (var w = chain.Count() - 1; w >= 1; w--)
				{
					var next = w == chain.Count() - 1 ? chain.Get(w) : result;
					var previous = chain.Get(w - 1);
					var link = previous.GetTableRef();
					previous = new QueryField(previous.GetSchemaName(), previous.GetTableName(), previous.GetColumnName(), previous.GetAlias(), new Binding(link.GetJoinType(), next, link.GetCondition(), link.IsNatural(), link.IsLateral()), previous.GetParentField(), previous.GetNestedQuery(), previous.GetGroupSpec(), previous.GetAggregateSpec(), previous.GetSortSpec());
					result = previous;
				}
			}

			fields[0] = result;
			if (original != null)
			{
				if (conditions[0] != null)
				{
					conditions[0] = new BinaryExpression(original, Connective.And, conditions[0]);
				}
				else
				{
					conditions[0] = original;
				}
			}
		}

		/// <summary>
		/// Splits source[0] in place. Non-equality leaves under AND nodes move into extracted[0] joined with AND; an OR
		/// node stays whole. source[0] keeps the rest or becomes null when nothing remains.
		/// </summary>
		private static void ExtractConditions(Expression[] source, Expression[] extracted)
		{
			Expression original = source[0];
			Expression remaining = source[0];
			Expression previous = extracted[0];
			Expression collected = extracted[0];
			if (original is BinaryExpression && ((BinaryExpression)original).GetConnective() == Connective.And)
			{
				BinaryExpression binary = (BinaryExpression)source[0];
				var left = (Expression)binary.GetLeft();
				var leftHolder = new Expression[1] { left };
				var leftChanged = false;
				var rightChanged = false;
				var pure = TreeRewriter.IsPureEquality(left);
				if (!pure)
				{
					ExtractConditions(leftHolder, extracted);
					leftChanged = true;
				}
				var right = (Expression)binary.GetRight();
				var rightHolder = new Expression[1] { right };

				pure = TreeRewriter.IsPureEquality(right);
				if (!pure)
				{
					ExtractConditions(rightHolder, extracted);
					rightChanged = true;
				}

				bool unchanged = !leftChanged && !rightChanged;

				if (!unchanged)
				{
					if (leftHolder[0] != null && rightHolder[0] != null)
					{
						// The original AND connective joins whatever remains on both sides; an OR
						// node is never split.
						remaining = new BinaryExpression(leftHolder[0], binary.GetConnective(), rightHolder[0]);
						collected = extracted[0];
					}
					else if (leftHolder[0] != null)
					{
						remaining = leftHolder[0];
						collected = extracted[0];
					}
					else if (rightHolder[0] != null)
					{
						remaining = rightHolder[0];
						collected = extracted[0];
					}
					else
					{
						remaining = null;
						collected = extracted[0];
					}
				}
			}
			else if (original is LeafExpression)
			{
				LeafExpression comparison = (LeafExpression)original;
				if (!TreeRewriter.IsPureEquality(comparison))
				{
					remaining = null;
					if (collected != null)
					{
						// Collected parts are joined with AND in the order they are met. For
						// example, a.x > 5 AND a.y < 3 with both sides rejected yields that same
						// conjunction, and the source becomes null.
						collected = new BinaryExpression(previous, Connective.And, comparison);
					}
					else
					{
						collected = comparison;
					}
				}
			}

			source[0] = remaining;
			extracted[0] = collected;
		}

	#endregion

	#region 'Classes'

	#endregion
	}
}
