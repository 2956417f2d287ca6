/*
 * Static predicates over parsed queries and table chains, used to decide whether a query shape can
 * be rewritten. The select-list checks recurse only through Call arguments, so an expression that
 * is not a call never counts as containing a function. The join-chain checks walk each table's
 * GetNext and GetJoin links recursively.
 */
namespace QueryRewriting
{
	/// <summary>
	/// Checks on the shape of a query that decide whether it can be rewritten.
	/// </summary>
	internal sealed class QueryShapeChecks
	{
		/// <summary>
		/// True as soon as any select item is an aggregate function call or has one nested inside
		/// its call arguments.
		/// </summary>
		public static bool ContainsUnsupportedItem(ItemList<ColumnReference2> items)
		{
			bool retVal = false;
			foreach (ColumnReference2 item in items)
			{
				if (ContainsUnsupportedCall(item))
				{
					retVal = true;
					break;
				}
			}
			return retVal;
		}

		public static bool ContainsUnsupportedCall(Expression expression)
		{
			bool retVal = false;
			if (expression is Call)
			{
				Call call = (Call)expression;
				ItemList<Expression> arguments = call.GetArguments();
				if (TableHelper.IsAggregateFunction(call.GetName()))
				{
					retVal = true;
				}
				else
				{
					foreach (Expression argument in arguments)
					{
						if (ContainsUnsupportedCall(argument))
						{
							retVal = true;
							break;
						}
					}
				}
			}
			return retVal;
		}

		public static bool ContainsAggregateItem(ItemList<ColumnReference2> items)
		{
			bool retVal = false;
			foreach (ColumnReference2 item in items)
			{
				if (ContainsAggregateCall(item))
				{
					retVal = true;
					break;
				}
			}
			return retVal;
		}

		/// <summary>
		/// The call itself is tested as analytic, but its arguments are searched with
		/// ContainsUnsupportedCall, so an aggregate nested inside the call also makes this true.
		/// </summary>
		public static bool ContainsAggregateCall(Expression expression)
		{
			bool retVal = false;
			if (expression is Call)
			{
				Call call = (Call)expression;
				ItemList<Expression> arguments = call.GetArguments();
				if (TableHelper.IsAnalyticFunction(call.GetName()))
				{
					retVal = true;
				}
				else
				{
					foreach (Expression argument in arguments)
					{
						if (ContainsUnsupportedCall(argument))
						{
							retVal = true;
							break;
						}
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// True only for a Builder with more than one entry in its source list.
		/// </summary>
		protected internal static bool HasMultipleColumns(JobHandle query)
		{
			bool retVal = false;
			if (query is Builder)
			{
				Builder builder = (Builder)query;
				if (builder.GetSources().Size() > 1)
				{
					retVal = true;
				}
			}
			return retVal;
		}

		/// <summary>
		/// True when at least one item qualifies and none disqualifies. Aggregates other than SUM,
		/// COUNT and COUNT_BIG qualify when their first argument is a literal, and named items
		/// qualify only in a query without a table. Other items that are not calls disqualify, and
		/// non-aggregate calls count neither way. For an aggregate A, A(1) passes and A(x) fails,
		/// and any GROUP BY fails.
		/// </summary>
		protected internal static bool IsSimpleAggregation(JobHandle query)
		{
			if (query.GetGroupBy().Size() > 0)
			{
				return false;
			}

			bool supported = false;
			bool unsupported = false;
			foreach (ColumnReference2 column in query.GetColumns())
			{
				if (column is Call)
				{
					Call call = (Call)column;
					string name = call.GetName();
					// Names are upper-cased first, so lower-case sum is rejected just like SUM.
					if (Compare.AreEqual("SUM", Compare.ToUpper(name)) || Compare.AreEqual("COUNT", Compare.ToUpper(name)) || Compare.AreEqual("COUNT_BIG", Compare.ToUpper(name)))
					{
						return false;
					}
					if (TableHelper.IsAggregateFunction(name))
					{
						ItemList<Expression> arguments = call.GetArguments();
						if (arguments.ItemAt(0) is Literal)
						{
							supported = true;
						}
						else
						{
							unsupported = true;
						}
					}
				}
				else if (column is NamedItem)
				{
					if (query.GetTable() == null || Compare.AreEqual("NO_TABLE_QUERY_TABLE", ((TableStatement)query).GetTableName()))
					{
						supported = true;
					}
				}
				else
				{
					unsupported = true;
				}
			}
			return unsupported ? false : supported;
		}

		/// <summary>
		/// Follows the join links and returns true once a table along them has a next link; a chain
		/// that ends without one gives false.
		/// </summary>
		protected internal static bool IsPlainTableChain(SqlTable table)
		{
			bool retVal = false;
			if (table.HasNext())
			{
				retVal = true;
			}
			else if (table.HasJoin())
			{
				SqlJoin join = table.GetJoin();
				retVal = IsPlainTableChain(join.GetTable());
			}
			return retVal;
		}

		/// <summary>
		/// Checks the next chain first. For a table with a join, the join condition must be absent
		/// or must pair the left side (this table, or the last joined table after its next link)
		/// with the last table chained from the join target. That target's own join must be of the
		/// same kind, and then the check recurses into it.
		/// </summary>
		protected internal static bool IsMergeableJoinChain(SqlTable table)
		{
			bool retVal;
			if (table.HasNext())
			{
				retVal = IsMergeableJoinChain(table.GetNext());
			}
			else
			{
				retVal = true;
			}

			if (retVal)
			{
				if (table.HasJoin())
				{
					SqlJoin join = table.GetJoin();
					SqlTable left = table;
					if (table.HasNext())
					{
						left = GetLastJoined(table.GetNext());
					}
					SqlTable right = GetLastChained(join.GetTable());
					bool keysMatch = IsJoinKeyMismatch(join.GetCondition(), left, right) || null == join.GetCondition();
					bool sameKind = right.HasJoin() ? join.GetKind() == right.GetJoin().GetKind() : true;
					retVal = keysMatch && sameKind;
					if (retVal)
					{
						retVal = IsMergeableJoinChain(right);
					}
				}
				else
				{
					retVal = true;
				}
			}
			return retVal;
		}

		/// <summary>
		/// Returns true when the condition is a trivial binary comparison whose two columns belong
		/// to the two given tables, matched by exposed name or by alias, in either orientation.
		/// </summary>
		protected internal static bool IsJoinKeyMismatch(Condition condition, SqlTable leftTable, SqlTable rightTable)
		{
			bool retVal = false;
			if (condition is Binary && ExpressionRewriter.IsTrivialCondition(condition))
			{
				ColumnReference left = (ColumnReference)((Binary)condition).GetLeft();
				ColumnReference right = (ColumnReference)((Binary)condition).GetRight();
				bool byName = Compare.AreEqual(leftTable.GetExposedName(), left.GetTableName()) && Compare.AreEqual(rightTable.GetExposedName(), right.GetTableName());
				bool byNameSwapped = Compare.AreEqual(leftTable.GetExposedName(), right.GetTableName()) && Compare.AreEqual(rightTable.GetExposedName(), left.GetTableName());
				bool byAlias = Compare.AreEqual(leftTable.GetAlias(), left.GetTable().GetAlias()) && Compare.AreEqual(rightTable.GetAlias(), right.GetTable().GetAlias());
				bool byAliasSwapped = Compare.AreEqual(leftTable.GetAlias(), right.GetTable().GetAlias()) && Compare.AreEqual(rightTable.GetAlias(), left.GetTable().GetAlias());
				if (byName || byNameSwapped || byAlias || byAliasSwapped)
				{
					retVal = true;
				}
			}
			return retVal;
		}

		/// <summary>
		/// A null join counts as true; otherwise every join down the chain must have a condition
		/// that IsTrivialCondition accepts.
		/// </summary>
		protected internal static bool HasOnlyTableSources(SqlJoin join)
		{
			bool retVal = true;
			if (join != null)
			{
				retVal = ExpressionRewriter.IsTrivialCondition(join.GetCondition());
				if (retVal)
				{
					retVal = HasOnlyTableSources(join.GetTable().GetJoin());
				}
			}
			return retVal;
		}

		private static SqlTable GetLastJoined(SqlTable table)
		{
			SqlTable retVal = table;
			if (table.HasJoin())
			{
				SqlJoin join = table.GetJoin();
				retVal = GetLastJoined(join.GetTable());
			}
			return retVal;
		}

		private static SqlTable GetLastChained(SqlTable table)
		{
			SqlTable retVal = table;
			if (table.HasNext())
			{
				retVal = GetLastChained(table.GetNext());
			}
			return retVal;
		}
	}
}
