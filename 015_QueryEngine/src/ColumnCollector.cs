/*
 * Walks a condition tree and gathers every ColumnExpr node it reaches into one list. AddCondition,
 * AddTerm, AddValue, AddSource and AddClause call each other recursively. Each one tests the node
 * against its known types in order and passes the children to the matching walker. A node that
 * matches none of them adds nothing. The same list goes through every call, and Add is called once
 * for each place a column appears.
 */
namespace QueryEngine {
internal sealed class ColumnCollector
{
	public static Off<INode> CollectColumns(OrderSpec where)
	{
		Off<INode> al = new Off<INode>();
		AddCondition(al, where);
		return al;
	}

	/**
	 * Given a value expression, collect the columns that it uses.
	 */
	private static void AddValue(Off<INode> cols, INode lValue)
	{
		if (lValue is IGroupTerm)
		{
			using (IReferenceEnumerator<ITerm> elements = ((IGroupTerm) lValue).o().S())
			{
				while (elements.MoveNext())
				{
					AddTerm(cols, elements.Current);
				}
			}
		}
		else if (lValue is WrappedExpr || lValue is IExpressionColumn)
		{
			AddTerm(cols, lValue.vm());
		}
		else if (lValue is ColumnExpr)
		{
			cols.Add(lValue);
		}
	}

	/// <summary>
	/// The source from r() is always walked; the inner condition, the nested clause from C() and
	/// the value from e() are only visited when F() returns a condition.
	/// </summary>
	private static void AddClause(Off<INode> cols, IQueryClause orderby)
	{
		AddSource(cols, orderby.r());
		IReferenceCondition expList = orderby.F();
		if (null != expList)
		{
			AddCondition(cols, expList.q());
			AddClause(cols, expList.C());
			AddValue(cols, orderby.e());
		}
	}

	private static void AddSource(Off<INode> cols, ColumnDef fromTablePart)
	{
		// A join is split into its two sides. A group contributes its value list, then its
		// condition, then each of its clauses.
		if (fromTablePart is IReferenceJoin)
		{
			IReferenceJoin type = (IReferenceJoin) fromTablePart;
			AddSource(cols, type.M());
			AddSource(cols, type.L());
		}
		else if (fromTablePart is IReferenceGroup)
		{
			IReferenceGroup items = (IReferenceGroup) fromTablePart;

			using (IReferenceEnumerator<INode> cs = items.vv().S())
			{
				while (cs.MoveNext())
				{
					AddValue(cols, cs.Current);
				}
			}
			AddCondition(cols, items.vP());
			using (IReferenceEnumerator<IQueryClause> order = items.k().S())
			{
				while (order.MoveNext())
				{
					AddClause(cols, order.Current);
				}
			}
		}
	}

	private static void AddTerm(Off<INode> cols, ITerm lValue)
	{
		if (lValue is INode)
		{
			AddValue(cols, (INode) lValue);
		}
		else if (lValue is ExprWrapper)
		{
			AddSource(cols, ((ExprWrapper) lValue).S());
		}
		else if (lValue is ComparisonNode)
		{
			ComparisonNode bc = (ComparisonNode) lValue;
			AddTerm(cols, bc.C());
			AddTerm(cols, bc.r());
		}
		else if (lValue is OrderSpec)
		{
			AddCondition(cols, (OrderSpec) lValue);
		}
		else if (lValue is IArrayTerm)
		{
			ITerm[] exps = ((IArrayTerm) lValue).C();
			foreach (ITerm element in exps)
			{
				AddTerm(cols, element);
			}
		}
	}

	private static void AddCondition(Off<INode> cols, OrderSpec  @ref)
	{
		if (@ref is IPairTerm)
		{
			IPairTerm pair = (IPairTerm) @ref;
			AddTerm(cols, pair.n());
			AddTerm(cols, pair.r());
		}
		else if (@ref is IWrapTerm)
		{
			AddTerm(cols, ((IWrapTerm) @ref).p());
		}
		else if (@ref is IFieldExpression)
		{
			AddSource(cols, ((IFieldExpression) @ref).d());
		}
		else if (@ref is ExistsCondition)
		{
			ExistsCondition cr = (ExistsCondition) @ref;
			AddTerm(cols, cr.G());
			ITerm secondArgument = cr.H();
			// The second argument is optional; when it is present it is treated as an ExprWrapper
			// and its source is walked.
			if (null != secondArgument)
			{
				AddSource(cols, ((ExprWrapper) secondArgument).S());
			}
		}
		else if (@ref is ISpanTerm)
		{
			ISpanTerm cr = (ISpanTerm) @ref;
			if (null != cr.G())
			{
				AddTerm(cols, cr.G());
				// H() is skipped when StringHelper.mK matches B() with the text "PREDICT TRUE";
				// x() is visited in every case.
				if (!StringHelper.mK("PREDICT TRUE", cr.B()))
				{
					AddTerm(cols, cr.H());
				}
			}
			AddTerm(cols, cr.x());
		}
	}
}
}
