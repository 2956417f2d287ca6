/*
 * Runs a KindRewriter whose FeatureKind2 value is chosen from the rule's own code, when the spec
 * has columns and a table.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class KindRule : RuleBase
	{
		private IList<Exception> errors;
		public KindRule(RuleCode code, IQueryResolver options, IList<Exception> errors) : base(code, options)
		{
			this.errors = errors;
		}

		protected internal override void Apply(ColumnSpec spec)
		{
			KindRewriter kindRewriter = null;
			// Maps Kind2 to Kind4, Kind1 to Kind5, Kind0 to Kind6 and Kind3 to Kind3. For example,
			// a rule built with RuleCode.Kind1 rewrites with FeatureKind2.Kind5.
			if (RuleCode.Kind2 == base.Code)
			{
				kindRewriter = new KindRewriter(null, this.errors, FeatureKind2.Kind4);
			}
			else
			{
				if (RuleCode.Kind1 == base.Code)
				{
					kindRewriter = new KindRewriter(null, this.errors, FeatureKind2.Kind5);
				}
				else
				{
					if (RuleCode.Kind0 == base.Code)
					{
						kindRewriter = new KindRewriter(null, this.errors, FeatureKind2.Kind6);
					}
					else
					{
						if (RuleCode.Kind3 == base.Code)
						{
							kindRewriter = new KindRewriter(null, this.errors, FeatureKind2.Kind3);
						}
					}
				}
			}
			// Any other code leaves the rewriter null, so Apply does nothing.
			if (kindRewriter == null)
			{
				return;
			}
			kindRewriter.Rewrite((ColumnDef)spec, this.Options);
		}

		protected internal override bool IsApplicable(ColumnSpec spec)
		{
			bool result = RuleBase.HasValidShape(spec);
			return result;
		}
	}
}
