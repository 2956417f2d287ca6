/*
 * Defines an alias-replacement rule. Its query pass walks an expression and collects, unchanged,
 * the references that name aliases. Its guard rejects expressions containing aggregate or ranking
 * functions or ignorable routine references. The collecting visitor stops descending at row
 * matches, ExistsPredicate nodes and every reference it collects, and it resolves a routine
 * reference without an owner against the default table passed in. Each call builds a fresh visitor
 * or validator, so no state carries between calls.
 */
using EvdeFen.Sql;

namespace QueryRewriting
{
	internal class AliasReplacementRule : AliasRuleBase
	{
		public AliasReplacementRule(DatabaseSession executionStatisticsHandler) : this(executionStatisticsHandler, null)
		{
		}

		public AliasReplacementRule(DatabaseSession executionStatisticsHandler, string schemaName) : base(executionStatisticsHandler, schemaName)
		{
		}

		protected override ColumnCollection<NamedReference> RewriteQuery(DatabaseSession executionStatisticsHandler, MappingSpec tableFactor, RoutineReference reference)
		{
			ColumnCollection<NamedReference> result = new AliasReplacementVisitor(executionStatisticsHandler, tableFactor).Collect(reference);
			return result;
		}

		protected override bool CanRewrite(DatabaseSession executionStatisticsHandler, RoutineReference column)
		{
			bool result = new SafeOrderValidator().IsSafe(column);
			return result;
		}

		protected override string[] GetRuleNames()
		{
			string[] result = new[] { "ReplaceAliasInOrderBy", "ReplaceAliasInGroupBy", "ReplaceAliasInHaving" };
			return result;
		}

		private sealed class AliasReplacementVisitor : BaseRewriter
		{
			private readonly DatabaseSession session;
			private readonly MappingSpec defaultTable;
			private readonly ColumnCollection<NamedReference> collected = new ColumnCollection<NamedReference>();

			public AliasReplacementVisitor(DatabaseSession executionStatisticsHandler, MappingSpec tableFactor)
			{
				session = executionStatisticsHandler;
				defaultTable = tableFactor;
			}

			public ColumnCollection<NamedReference> Collect(SchemaNode expression)
			{
				Rewrite(expression);
				ColumnCollection<NamedReference> result = collected;
				return result;
			}

			protected override bool VisitNode(DbObject expression)
			{
				bool result = true;
				return result;
			}

			protected override SchemaNode Rewrite(SchemaNode a)
			{
				SchemaNode result;
				// Row-match subtrees are returned without the base rewrite, so nothing inside them
				// is collected.
				if (a is RowMatch)
				{
					result = a;
				}
				else
				{
					result = base.Rewrite(a);
				}

				return result;
			}

			protected override NamedReference Rewrite(NamedReference a)
			{
				NamedReference result;
				if (a is ExistsPredicate)
				{
					result = a;
				}
				else if (a is NamedExpression)
				{
					// Named expressions are collected without visiting their children.
					collected.Add(a);
					result = a;
				}
				else if (a is RoutineReference)
				{
					TypeResolver refinedModel = StatementMocker.GetResolver(session);
					RoutineReference routine = (RoutineReference)a;
					MappingSpec tableFactor = routine.GetOwner();
					if (tableFactor == null)
					{
						tableFactor = defaultTable;
					}

					// Only references the resolver reports as aliases are collected; all others go
					// to the base rewriter's default handling.
					if (refinedModel.IsAliasReference(tableFactor, routine, false))
					{
						collected.Add(a);
						result = a;
					}
					else
					{
						result = base.Rewrite(a);
					}
				}
				else
				{
					result = base.Rewrite(a);
				}

				return result;
			}
		}

		private sealed class SafeOrderValidator : BaseRewriter
		{
			/// <summary>
			/// Starts true and only ever becomes false, so one unsafe node anywhere makes IsSafe
			/// return false.
			/// </summary>
			private bool isSafe = true;

			protected override NamedReference Rewrite(NamedReference a)
			{
				NamedReference result;
				if (a is IgnorableRoutineReference)
				{
					isSafe = false;
					result = a;
				}
				else
				{
					if (a is RoutineReference)
					{
						string columnName = a.GetName();
						// Aggregate and ranking calls are judged by name alone, and the walk does
						// not descend into a call once it is rejected.
						if (SqlHelpers.IsAggregateFunction(columnName) || SqlHelpers.IsRankingFunction(columnName))
						{
							isSafe = false;
							return a;
						}
					}

					result = base.Rewrite(a);
				}

				return result;
			}

			public bool IsSafe(NamedReference a)
			{
				Rewrite(a);
				bool result = isSafe;
				return result;
			}
		}
	}
}
