/*
 * Runs a Euy stage on statements that pass IsQueryWithSource, except for one case.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class MultipleSourceRule : NormalizationRule
	{
		private IList<Exception> errors;

		public MultipleSourceRule(cyb context, IList<Exception> errors)
		:base(Enn.bfm, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			ElE stage = new Euy(null, errors);
			stage.D(statement, Context);
		}

		protected internal override bool IsApplicable(EnZ statement)
		{
			bool flag;
			bool flag1;
			if (!NormalizationRule.IsQueryWithSource(statement))
			{
				flag1 = false;
			}
			else
			{
				ERR query = (ERR)statement;
				// The excluded case is an ERm whose XG().VV() holds and whose p().M() is exactly
				// 1. For example, an ERm with VV() true and p().M() of 2 still qualifies, and so
				// does any non-ERm ERR.
				if (!(query is ERm) || !query.XG().VV() || ((ERm)query).p().M() != 1)
				{
					flag = true;
				}
				else
				{
					flag = false;
				}
				flag1 = flag;
			}
			return flag1;
		}
	}
}
