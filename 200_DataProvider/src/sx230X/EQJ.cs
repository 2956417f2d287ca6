/*
 * Applies a rule list to expressions. Function calls (EgE) and columns are offered to each EQv
 * rule in turn, with fresh EQR options, and the first rule whose C accepts returns the result of
 * v. For columns, other rules rewrite in sequence through ST and Sl before the base NR runs.
 */
using System.Collections.Generic;

namespace sx230X
{
	internal sealed class EQJ : hU
	{
		private readonly IList<EQI> rules;

		public EQJ(IList<EQI> rules)
		{
			this.rules = rules;
		}

		protected override EvT NR(EvT expression)
		{
			if (expression is EgE)
			{
				foreach (EQI rule in rules)
				{
					if (rule is EQv)
					{
						EQv functionRule = (EQv)rule;
						EQR options = new EQR();
						options.m = bav;
						if (functionRule.C((EvW)expression, options))
						{
							return functionRule.v((EvW)expression, options);
						}
					}
				}
			}
			return base.NR(expression);
		}

		protected override EvW NR(EvW column)
		{
			foreach (EQI rule in rules)
			{
				if (rule is EQv)
				{
					EQv functionRule = (EQv)rule;
					EQR options = new EQR();
					options.m = bav;
					if (functionRule.C(column, options))
					{
						return (EvW)functionRule.v(column, options);
					}
				}
				else if (rule.ST(column))
				{
					// Later rules see the column as already rewritten by earlier ones.
					column = (EvW)rule.Sl(column);
				}
			}
			return base.NR(column);
		}
	}
}
