using System;

namespace QueryEngine
{
	/// <summary>
	/// Provides utility methods for performing common operations on SQL trees. This class is
	/// used mainly by the Normalization step.
	/// </summary>
	internal sealed class TreeRewriter
	{
		/// <summary>
		/// Creates a conjunction of the given conditions; if one is null, the return
		/// value will just be the other condition. If both are null, null will be returned.
		/// </summary>
		/// <param name="left">The left operand.</param>
		/// <param name="right">The right operand.</param>
		/// <returns>The newly created SQL tree.</returns>
		public static ExpressionBase CombineWithAnd(ExpressionBase left, ExpressionBase right)
		{
			// CombineWithAnd(a, null) returns a itself, not a copy, so later changes to the result
			// also change a.
			ExpressionBase result;

			if (left != null && right != null)
			{
				result = new BinaryExpression(left, Connective.And, right);
			}
			else if (left != null)
			{
				result = left;
			}
			else
			{
				result = right;
			}

			return result;
		}

		/// <summary>Appends the given field at the end of the binding chain of the given field.</summary>
		public static QueryField AppendJoin(QueryField exp, QueryField topp, ExecMode children, bool ascending, bool nullsFirst, Expression weirdThing)
		{
			// Fields are rebuilt rather than changed in place, so every field along the chain down
			// to the appended binding is a new instance.
			QueryField result = exp;

			if (exp.GetTableRef() != null)
			{
				// Append to the deepest binding.
				Binding nexp = exp.GetTableRef();

				// Recursion stops at the first field without a binding, so the new field always
				// lands at the very end of the chain.
				Binding nNexp = new Binding(nexp.J(), AppendJoin(nexp.q(), topp, children, ascending, nullsFirst, weirdThing),
						nexp.O(), nexp.n(), nexp.v());

				result = new QueryField(result.GetSchemaName(), result.GetTableName(), result.GetColumnName(), result.GetAlias(), nNexp, result.GetParentField(), result.GetNestedQuery(), result.GetGroupSpec(), result.GetAggregateSpec(), result.GetSortSpec());
			}
			else
			{
				Binding nNexp = new Binding(children, topp, weirdThing, nullsFirst, ascending);
				result = new QueryField(result.GetSchemaName(), result.GetTableName(), result.GetColumnName(), result.GetAlias(), nNexp, result.GetParentField(), result.GetNestedQuery(), result.GetGroupSpec(), result.GetAggregateSpec(), result.GetSortSpec());
			}

			return result;
		}

		/// <summary>Replaces the given binding in the binding chain of the given field.</summary>
		public static QueryField ReplaceJoin(QueryField base_ex, Binding oexp, Binding nOexp)
		{
			QueryField result;

			// A null field or null binding leaves the field as it is.
			if (base_ex == null || oexp == null)
			{
				result = base_ex;
			}
			else if (oexp.Equals(base_ex.GetTableRef()))
			{
				// Replace with the new expression.
				result = new QueryField(base_ex.GetSchemaName(), base_ex.GetTableName(), base_ex.GetColumnName(), base_ex.GetAlias(), nOexp,
					base_ex.GetParentField(), base_ex.GetNestedQuery(), base_ex.GetGroupSpec(), base_ex.GetAggregateSpec(), base_ex.GetSortSpec());
			}
			else if (base_ex.GetTableRef() != null)
			{
				Binding current = base_ex.GetTableRef();

				QueryField child = ReplaceJoin(current.q(), oexp, nOexp);

				// Reference equality marks "nothing replaced", so unchanged chains keep their
				// original instances and callers can compare with the input.
				if (child != current.q())
				{
					result = new QueryField(base_ex.GetSchemaName(), base_ex.GetTableName(), base_ex.GetColumnName(), base_ex.GetAlias(), new Binding(current.J(), child, current.O(), current.n(), current.v()),
						base_ex.GetParentField(), base_ex.GetNestedQuery(), base_ex.GetGroupSpec(), base_ex.GetAggregateSpec(), base_ex.GetSortSpec());
				}
				else
				{
					result = base_ex;
				}
			}
			else
			{
				// Not found in chain.
				result = base_ex;
			}

			return result;
		}

		/// <summary>
		/// Executes a predicate on the given tree replacing each node with the given processor's result from the initial
		/// node set of the tree.
		/// </summary>
		/// <param name="subject">The SQL tree.</param>
		/// <param name="processor">The processor to perform the replacement operation with.</param>
		/// <returns>A modified SQL tree.</returns>
		public static ExpressionBase ReplaceSubtree(ExpressionBase subject, ExpressionBase current, IColumnMatcher processor)
		{
			// Each node is offered to the processor before its children are searched; once a node
			// is replaced, its children are not visited.
			ExpressionBase result = subject;

			if (processor.ly(subject, current))
			{
				result = processor.lV(subject, current);
			}
			else if (subject is BinaryExpression)
			{
				// Descend binary nodes
				BinaryExpression bop = (BinaryExpression)subject;

				ExpressionBase left = bop.v();
				ExpressionBase right = bop.t();

				// The parent passed down is the node being descended, so the processor always sees
				// a child together with its direct parent.
				left = ReplaceSubtree(left, subject, processor);
				right = ReplaceSubtree(right, subject, processor);

				// A new node is built only when a child instance changed; otherwise the original
				// subtree is returned, which keeps the identity checks in callers meaningful.
				if (left != bop.v() || right != bop.t())
				{
					result = new BinaryExpression(left, bop.a(), right);
				}
				else
				{
					result = subject;
				}
			}
			else if (subject is ChildRef)
			{
				// Descend with single child.
				ChildRef snode = (ChildRef)subject;
				ExpressionBase child = snode.L();

				child = ReplaceSubtree(child, subject, processor);

				if (child != snode.L())
				{
					result = new ChildRef(child, snode.Y(), snode.R(), snode.g());
				}
				else
				{
					result = subject;
				}
			}
			else if (subject is ParentRef)
			{
				// The same test was already made at the top, so a parent reference reaches this
				// point only when it was not matched, and it is returned unchanged.
				if (processor.ly(subject, current))
				{
					result = processor.lV(subject, current);
				}
				else
				{
					result = subject;
				}
			}
			else if (subject is ConditionWrapper)
			{
				// Descent with double referenced child.
				ConditionWrapper query = (ConditionWrapper)subject;
				ExpressionBase child = query.GetInner();

				child = ReplaceSubtree(child, subject, processor);

				if (child != query.GetInner())
				{
					result = new ConditionWrapper(child);
				}
				else
				{
					result = subject;
				}
			}
			else if (subject is LeafExpression)
			{
				// Descend with two children; must be a comparison
				LeafExpression comp = (LeafExpression)subject;

				ExpressionBase child1 = ReplaceSubtree(comp.L(), subject, processor);
				ExpressionBase child2 = ReplaceSubtree(comp.M(), subject, processor);

				if (child1 != comp.L() || child2 != comp.M())
				{
					result = new LeafExpression(child1, comp.g(), comp.u(), child2, comp.h());
				}
				else
				{
					result = subject;
				}
			}
			else if (subject is RoutineReference)
			{
				// Descend with each child.
				RoutineReference agg = (RoutineReference)subject;
				ColumnList<ExpressionBase> args = new ColumnList<ExpressionBase>();
				bool replaced = false;

				foreach (ExpressionBase arg in agg.GetArguments())
				{
					ExpressionBase modified = ReplaceSubtree(arg, agg, processor);
					args.Add(modified);

					if (modified != arg)
					{
						replaced = true;
					}
				}

				if (replaced)
				{
					result = new RoutineReference(agg.h(), agg.n(), args, agg.GetOptions());
				}
				else
				{
					result = subject;
				}
			}
			else if (subject is SchemaNode)
			{
				// Descend with Over
				SchemaNode over = (SchemaNode)subject;

				// The bounds are cast to the global BinaryExpression type, so a schema node whose
				// bounds are of another type throws here.
				ExpressionBase nval = RewriteBounds((global::BinaryExpression)over.wA(), subject, processor);

				if (nval != over.wA())
				{
					result = new SchemaNode(over.n(), (global::BinaryExpression)nval);
				}
				else
				{
					result = subject;
				}
			}
			else if (subject is global::BinaryExpression)
			{
				// Descend with over expression.
				result = RewriteBounds((global::BinaryExpression)subject, current, processor);
			}
			else if (subject is ColumnProjection || subject is ColumnReference2 || subject is FromItem)
			{
				// Nothing to do
				result = subject;
			}
			else
			{
				result = subject;
			}

			return result;
		}

		private static ExpressionBase RewriteBounds(global::BinaryExpression index, ExpressionBase current, IColumnMatcher processor)
		{
			// Recurse in two parts.
			ExpressionBase lp = index.p();
			ExpressionBase up = index.g();

			ExpressionBase nlp = ReplaceSubtree(lp, index, processor);
			ExpressionBase nup = ReplaceSubtree(up, index, processor);

			if (nlp != lp || nup != up)
			{
				// Create new index
				return new global::BinaryExpression(index.Y(), nlp, nup);
			}
			else
			{
				// No change.
				return index;
			}
		}

		/// <summary>Determines if the given condition implies the equality of each consecutive pair of fields.</summary>
		/// <param name="bc">Boolean Context</param>
		/// <param name="exps">Field Buffer</param>
		/// <returns>True if every pair is implied, false otherwise.</returns>
		public static bool CheckJoinPairs(Expression bc, ColumnList<QueryField> exps)
		{
			// Fields are checked pairwise along the list, (0,1), (1,2) and so on, so three fields
			// give two checks. Lists with fewer than two fields return true.
			bool result = true;

			int i = 0;

			while (i + 1 < exps.C() && result)
			{
				// ++i is evaluated as the second argument, so both arguments are read at indexes i
				// and i+1 before the next loop test.
				result = ImpliesJoinCondition(bc, exps.t(i), exps.t(++i));
			}

			return result;
		}

		/// <summary>
		/// Determines if the given boolean context evaluates to true under the condition that the expression with
		/// the first alias is equal to the expression with the second alias.
		/// </summary>
		public static bool ImpliesJoinCondition(Expression Context, QueryField a1, QueryField a2)
		{
			bool result = false;

			if (Context is BinaryExpression)
			{
				BinaryExpression bc = (BinaryExpression)Context;

				// Only conjunctions are searched; an OR, or an AND side that is not a pure
				// equality, never implies the join.
				if (bc.a() == Connective.And)
				{
					ExpressionBase left = bc.v();
					ExpressionBase right = bc.t();

					if (left is Expression && IsPureEquality((Expression)left))
					{
						result = ImpliesJoinCondition((Expression)left, a1, a2);
					}

					if (!result && right is Expression && IsPureEquality((Expression)right))
					{
						result = ImpliesJoinCondition((Expression)right, a1, a2);
					}
				}
			}
			else if (Context is LeafExpression && IsPureEquality(Context))
			{
				if (DataTypeMapper.t(a1) && DataTypeMapper.t(a2))
				{
					result = MatchesColumnPair((LeafExpression)Context, a1.GetAlias(), a2.GetAlias());
				}
				else if (DataTypeMapper.t(a1))
				{
					// When only one field passes the type test, a nested query on the other field
					// counts as implied without looking at the comparison.
					if (a2.HasNestedQuery())
					{
						result = true;
					}
				}
				else if (DataTypeMapper.t(a2))
				{
					if (a1.HasNestedQuery())
					{
						result = true;
					}
				}
				else
				{
					if (a1.HasNestedQuery() && a2.HasNestedQuery())
					{
						result = true;
					}
				}
			}
			
			return result;
		}

		/// <summary>Determines if the given comparison operation is against the given property names.</summary>
		public static bool MatchesColumnPair(LeafExpression cmp, string lpp, string upp)
		{
			bool result = false;

			// The casts throw unless both sides are columns; callers check this first with
			// IsPureEquality.
			ColumnBase i1 = (ColumnBase)cmp.L();
			ColumnBase i2 = (ColumnBase)cmp.M();

			// Operand order does not matter: either side may carry the first name, so a = b and b
			// = a both match.
			if (i1.GetTable() != null && StringUtil.Ql(lpp, i1.GetTable().R()) && i2.GetTable() != null && StringUtil.Ql(upp, i2.GetTable().R()))
			{
				result = true;
			}
			else if (i2.GetTable() != null && StringUtil.Ql(lpp, i2.GetTable().R()) && i1.GetTable() != null && StringUtil.Ql(upp, i1.GetTable().R()))
			{
				result = true;
			}

			return result;
		}

		/// <summary>Determines if the given boolean context expression is reducible under the given assumptions.</summary>
		public static bool IsPureEquality(Expression expr)
		{
			bool result = true;

			if (expr is LeafExpression)
			{
				// Ensure each side of the comparison is a Column Reference.
				LeafExpression cmp = (LeafExpression)expr;

				ExpressionBase child1 = cmp.L();
				ExpressionBase child2 = cmp.M();

				if (!(child1 is ResultColumn) || !(child2 is ResultColumn))
				{
					result = false;
				}
			}
			else if (expr is BinaryExpression)
			{
				BinaryExpression bop = (BinaryExpression)expr;

				// An OR is accepted as pure without looking at its operands. Any node that is
				// neither a comparison nor a binary node also yields true.
				if (Connective.Or == bop.a())
				{
					result = true;
				}
				else
				{
					// Ensure that both children are sources for references.
					result = IsPureEquality((Expression)bop.v());
					
					if (result)
					{
						result = IsPureEquality((Expression)bop.t());
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Given the boolean context under which comparisons will be evaluated, this method will
		/// identify any comparison operators that are equality operators. Both the
		/// identified ones and the ones that were not will be returned.
		/// </summary>
		public static void SplitPredicates(ExpressionBase ocond, ColumnList<LeafExpression> pp, ColumnList<LeafExpression> ppd)
		{
			// pp collects equalities whose sides are both table-bound columns; ppd collects every
			// other comparison.
			if (ocond is BinaryExpression)
			{
				BinaryExpression bop = (BinaryExpression)ocond;

				if (bop.a() == Connective.And)
				{
					SplitPredicates(bop.v(), pp, ppd);
					SplitPredicates(bop.t(), pp, ppd);
				}
				else
				{
					// Not recursable. Remove all previously found comparisons.
					pp.Clear();
				}
			}

			if (ocond is LeafExpression)
			{
				LeafExpression comp = (LeafExpression) ocond;

				if (comp.g() == AtomKind.Equals && comp.L() is ResultColumn && ((ResultColumn) comp.L())
					.GetTable() != null && comp.M() is ResultColumn && ((ResultColumn) comp.M())
					.GetTable() != null)
				{
					pp.Add((LeafExpression)ocond);
				}
				else
				{
					ppd.Add((LeafExpression)ocond);
				}
			}
		}
	}
}
