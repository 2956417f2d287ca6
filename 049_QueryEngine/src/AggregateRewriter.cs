using System;
using System.Collections.Generic;

namespace QueryEngine
{
	/// <summary>
	/// Provides common Normalization for SQL, such as translation of
	/// aggregate functions, etc.
	/// </summary>
	internal sealed class AggregateRewriter : ChainedVisitor
	{

		/// <summary>Initializes a new instance of AggregateRewriter with the specified srv and warnings.</summary>
		public AggregateRewriter(ChainedVisitor srv, IList<Exception> warnings) : base(srv, warnings)
		{
		}

		/// <summary>Performs the common step for a select expression.</summary>
		public override void Visit(IQueryNode resultNode, Context context)
		{

			if (!(resultNode is ColumnSource))
			{
				return;
			}

			if (resultNode is WrappedQuery)
			{
				Visit(((WrappedQuery)resultNode).GetInnerQuery(), context);
				Visit(((WrappedQuery) resultNode).GetRightQuery(), context);

				return;
			}

			QueryBlock queryBlock = (QueryBlock)resultNode;

			ErrorCollectingVisitor errorCollector = new ErrorCollectingVisitor(this, base.Errors, context);
			queryBlock.Accept(errorCollector);

			// A simple aggregate query has its projection, filters, joins and select items cleared
			// before the data source runs it.
			if (QueryShapeChecker.IsSimpleAggregateQuery(queryBlock))
			{
				// Remove all projection and selectivity information.
				queryBlock.SetPrimaryField(null);
				queryBlock.SetFieldList(new ColumnList<QueryField>());
				queryBlock.Y(null);
				queryBlock.t(null);
				queryBlock.SetWhereCondition(null);
				queryBlock.SetJoins(new ColumnList<ExpressionBase>(), false);
				queryBlock.SetSelectItems(new ColumnList<OrderItem>());
			}
			else
			{
				ColumnList<ColumnBase> itemList = queryBlock.GetTableSources();

				for (int idx = 0; idx < itemList.C(); idx++)
				{
					ColumnBase item = itemList.t(idx);

					if (!(item is RoutineReference))
					{
						continue;
					}

					// Translate Aggregates
					RoutineReference functionInvocation = (RoutineReference)item;
					string funcName = functionInvocation.h();
					bool dealtwith = false;

					// SUM is left as it is.
					if (StringUtil.Qn("SUM", StringUtil.cI(funcName)))
					{
						dealtwith = true;
					}

					// COUNT(DISTINCT x) => COUNT(1)
					if (StringUtil.Qn("COUNT", StringUtil.cI(funcName)) || StringUtil.Qn("COUNT_BIG", StringUtil.cI(funcName)))
					{
						// COUNT needs at least one argument; an empty argument list fails here.
						ExpressionBase arg = functionInvocation.GetArguments().t(0);

						if (arg is RoutineReference)
						{
							RoutineReference setfunc = (RoutineReference)arg;

							// COUNT(DISTINCT col) is replaced with a projection of the integer
							// literal 1 under the same name.
							if (StringUtil.Qn("DISTINCT", setfunc.h()) && setfunc.GetArguments().t(0) is ColumnRef)
							{
								ColumnRef ntz = new ColumnRef(new ColumnMeta(ValueKind.Integer, "1"));
								itemList.J(idx, new ColumnReference2(functionInvocation.n(), ntz));
								continue;
							}
						}
						dealtwith = true;
					}

					if (dealtwith)
					{
						continue;
					}

					// No need to process non-specialized functions.
					if (!DataTypeMapper.f(funcName))
					{
						continue;
					}

					// Only column reference arguments are replaced.
					if (functionInvocation.GetArguments().t(0) is ColumnRef)
					{
						itemList.J(idx, new ColumnReference2(functionInvocation.n(),
							(ColumnRef)functionInvocation.GetArguments().t(0)));
					}
				}
			}

		}
	}
}
