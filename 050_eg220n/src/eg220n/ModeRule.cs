/*
 * Picks one Elm stage from this rule's kind. Enn.bwe gets a plain Elm with EnS.bsd, while bwd, bwc
 * and bwf each get an Elm wrapping an Elq and carrying EnS.bse, bsf or bsc. Any other kind builds
 * no stage, and Execute returns without touching the statement.
 */
using System;
using System.Collections.Generic;

namespace eg220n
{
	internal sealed class ModeRule : NormalizationRule
	{
		private IList<Exception> errors;

		public ModeRule(Enn kind, cyb context, IList<Exception> errors)
		:base(kind, context)
		{
			this.errors = errors;
		}

		protected internal override void Execute(EnZ statement)
		{
			Elm stage = null;
			if (Enn.bwe == Kind)
			{
				stage = new Elm(null, errors, EnS.bsd);
			}
			else if (Enn.bwd == Kind)
			{
				stage = new Elm(new Elq(null, errors), errors, EnS.bse);
			}
			else if (Enn.bwc == Kind)
			{
				stage = new Elm(new Elq(null, errors), errors, EnS.bsf);
			}
			else if (Enn.bwf == Kind)
			{
				stage = new Elm(new Elq(null, errors), errors, EnS.bsc);
			}
			if (stage == null)
			{
				return;
			}
			stage.D((ERR)statement, Context);
		}

		protected internal override bool IsApplicable(EnZ statement)
		{
			return NormalizationRule.IsQueryWithSource(statement);
		}
	}
}
