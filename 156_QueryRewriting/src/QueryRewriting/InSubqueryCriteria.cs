/*
 * Criteria for IN (SELECT ...) that turns its argument holders into rows of column expressions.
 * The rows are built once, cached, and can then be turned into rows of plain expressions. Each
 * nested IN criteria node must contribute exactly one row. Any unsupported argument, row overflow
 * or nesting that is too deep makes the whole result null.
 */
namespace QueryRewriting
{
	internal sealed class InSubqueryCriteria : CriteriaBase
	{
		private IObjectHolder2 target;

		private ResultList<ColumnExpression2[]> cachedRows;

		public InSubqueryCriteria(ITreeNode node)
			: base("IN(targets)", node, true)
		{
		}

		/// <summary>
		/// Only ColumnExpression2 arguments pass. For any other argument a warning is logged, and
		/// then false is returned when lenient, or an error record is thrown when not.
		/// </summary>
		private static bool IsSupportedArgument(IObjectHolder2 argument, IQueryTracer tracer, bool lenient)
		{
			bool result = true;
			if (argument is ColumnExpression2)
			{
				return result;
			}
			tracer.Qa("Unsupported expression is used as an argument of the [IN (SELECT ] criteria.", LogLevel.Warning);
			if (lenient)
			{
				result = false;
				return result;
			}
			throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(393217, "Unsupported expression is used as an argument of the [IN (SELECT ] criteria."));
		}

		/// <summary>
		/// With singleColumn, each column gets its own row: a, b, c give [a], [b], [c]. Otherwise
		/// all columns fill one shared row sized by this.ra(): with ra() at 3 they give [a, b, c],
		/// and a fourth column returns null.
		/// </summary>
		private ResultList<ColumnExpression2[]> CollectRows(IQueryTracer tracer, bool lenient, int depth, bool singleColumn)
		{
			ResultList<ColumnExpression2[]> rows = new ResultList<ColumnExpression2[]>();
			ColumnExpression2[] row = null;
			int position = 0;
			using (RowEnumerator<IObjectHolder2> enumerator = this.c())
			{
				while (enumerator.MoveNext())
				{
					IObjectHolder2 current = enumerator.Current;
					if (current is InSubqueryCriteria)
					{
						InSubqueryCriteria nested = (InSubqueryCriteria)current;
						// Nested nodes recurse only while depth is at most 1, and always in strict
						// mode, so an unsupported nested argument throws instead of returning
						// null.
						ResultList<ColumnExpression2[]> nestedRows = ((depth <= 1) ? nested.CollectRows(tracer, false, depth + 1, false) : null);
						if (nestedRows == null || nestedRows.ra() != 1)
						{
							return null;
						}
						rows.Add(nestedRows.LB(0));
						continue;
					}
					ColumnExpression2 column = (IsSupportedArgument(current, tracer, lenient) ? ((ColumnExpression2)current) : null);
					if (column == null)
					{
						return null;
					}
					if (singleColumn)
					{
						ColumnExpression2[] singleRow = new ColumnExpression2[1] { column };
						row = singleRow;
						rows.Add(row);
						continue;
					}
					if (row == null)
					{
						row = new ColumnExpression2[this.ra()];
						rows.Add(row);
					}
					if (position >= row.Length)
					{
						tracer.Qa("Unsupported expression is used as an argument of the [IN (SELECT ] criteria.", LogLevel.Warning);
						return null;
					}
					int index = position;
					position = index + 1;
					row[index] = column;
				}
			}
			return rows;
		}

		/// <summary>
		/// Only the first successful call is cached, so the singleColumn value from that call fixes
		/// the shape of the result. A null result is not stored and is rebuilt on the next call.
		/// </summary>
		public ResultList<ColumnExpression2[]> GetResults(IQueryTracer tracer, bool singleColumn)
		{
			ResultList<ColumnExpression2[]> result;
			if (cachedRows == null)
			{
				cachedRows = CollectRows(tracer, true, 0, singleColumn);
			}
			result = cachedRows;
			return result;
		}

		public ResultList<Expression[]> GetValueRows(IQueryTracer tracer, bool singleColumn)
		{
			ResultList<ColumnExpression2[]> rows = GetResults(tracer, singleColumn);
			ResultList<Expression[]> valueRows;
			// Returns null when there are no rows or when rows.F() is true. Otherwise each column
			// maps to its GetNodeB() value, keeping row and column order.
			if (rows == null || rows.F())
			{
				return null;
			}
			valueRows = new ResultList<Expression[]>();
			ColumnExpression2[] row;
			using (RowEnumerator<ColumnExpression2[]> enumerator = rows.c())
			{
				while (enumerator.MoveNext())
				{
					row = enumerator.Current;
					Expression[] values = new Expression[row.Length];
					int position = 0;
					ColumnExpression2[] columns = row;
					foreach (ColumnExpression2 column in columns)
					{
						int index = position;
						position = index + 1;
						values[index] = column.GetNodeB();
					}
					valueRows.Add(values);
				}
			}
			return valueRows;
		}

		public override bool IsResolved()
		{
			return true;
		}

		/// <summary>
		/// Follows Copy() until it returns null. The node is nested only if that final node is not
		/// this node and reports IsHidden().
		/// </summary>
		public override bool IsNested()
		{
			ITreeNode node = this;
			while (node.Copy() != null)
			{
				node = node.Copy();
			}
			return node != this && node.IsHidden();
		}

		/// <summary>
		/// Returns true at the first child whose IsLeaf() is true, and false for an empty child
		/// list.
		/// </summary>
		public override bool AnyChildMatches()
		{
			using (RowEnumerator<ILeafNode> enumerator = GetChildren().c())
			{
				ILeafNode child;
				while (enumerator.MoveNext())
				{
					child = enumerator.Current;
					if (child.IsLeaf())
					{
						return true;
					}
				}
			}
			return false;
		}

		public override IOrderedItems CreateBuilder(bool flag)
		{
			return (this.ra() > 1) ? new ListCriteriaBuilder() : base.CreateBuilder(flag);
		}

		/// <summary>
		/// Values given to a node that is not the root are dropped, so GetTarget on that node keeps
		/// returning null.
		/// </summary>
		protected override void SetTarget(IObjectHolder2 value)
		{
			if (IsRoot())
			{
				target = value;
			}
		}

		protected override IObjectHolder2 GetTarget()
		{
			return target;
		}
	}
}
