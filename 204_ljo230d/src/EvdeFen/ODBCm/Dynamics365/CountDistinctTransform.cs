/*
 * Replaces each select-list COUNT whose first argument is a DISTINCT function call with a
 * COUNT_DISTINCT call over the DISTINCT's arguments, keeping the COUNT's alias. Set operations are
 * rewritten branch by branch and subqueries are handled through a SubqueryRewriter first. A select
 * with no aggregates in its columns is left alone.
 */
using System;
using System.Collections.Generic;
using EvdeFen.ODBCm;

namespace EvdeFen.ODBCm.Dynamics365
{
	/// <summary>
	/// Transforms COUNT(distinct "foo") into COUNT_DISTINCT("foo")
	/// </summary>
	internal sealed class CountDistinctTransform : TranslationRewriter
	{

		public CountDistinctTransform(TranslationRewriter next, IList<Exception> exceptions) : base(next, exceptions) {
		}

		public override void Rewrite(QueryStatement statement, RewriteContext context)
		{
			if (!(statement is QueryExpression))
			{
				return;
			}
			if (statement is SetOperation)
			{
				Rewrite(((SetOperation)statement).GetLeft(), context);
				Rewrite(((SetOperation)statement).GetNext(), context);
				return;
			}

			// Any QueryExpression that is not a SetOperation is cast to SelectStatement here.
			SelectStatement select = (SelectStatement)statement;
			select.Accept(new SubqueryRewriter(this, Exceptions, context));
			if (!QueryInspector.HasAggregates(select.GetColumns()))
			{
				return;
			}

			for (int i = 0; i < select.GetColumns().Size(); i++)
			{
				SelectColumn column = select.GetColumns().Get(i);
				// The name match ignores case, so count(...) qualifies as well.
				if (!(column is FunctionCall) || !StringUtil.EqualsIgnoreCase("COUNT", column.GetName()))
				{
					continue;
				}
				FunctionCall fNode = (FunctionCall)column;
				// Only the first argument is inspected. Example: COUNT(DISTINCT(x)) AS n becomes
				// COUNT_DISTINCT(x) AS n.
				QueryNode argument = fNode.GetArguments().Get(0);
				//The function must be COUNT with a Distinct Function as an argument
				if (argument is FunctionCall) {
					FunctionCall distinctNode = (FunctionCall)argument;
					if (StringUtil.EqualsIgnoreCase("DISTINCT", distinctNode.GetName())) {
						FunctionCall newNode = new FunctionCall("COUNT_DISTINCT", fNode.GetAlias(), distinctNode.GetArguments());
						select.GetColumns().Set(i, newNode);
					}
				}
			}
		}

	}
}
