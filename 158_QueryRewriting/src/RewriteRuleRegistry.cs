/*
 * Holds the static rule lists: DefaultRules gets nine rules in a fixed order, and ExtendedRules
 * and AllRules are each filled from it through N. RewriteRuleApplier consults DefaultRules to
 * decide which rewrites skip the support check.
 */
using System.Data.Common;

namespace QueryRewriting
{
	internal sealed class RewriteRuleRegistry
	{
		public static ValueList<ISessionResolver> DefaultRules;
		public static ValueList<ISessionResolver> ExtendedRules;
		public static ValueList<ISessionResolver> AllRules;

		static RewriteRuleRegistry()
		{
			DefaultRules = new ValueList<ISessionResolver>();
			ExtendedRules = new ValueList<ISessionResolver>();
			AllRules = new ValueList<ISessionResolver>();
			DefaultRules.Add(new NullIfRule());
			DefaultRules.Add(new CoalesceRule());
			DefaultRules.Add(new ColumnNameResolver());
			DefaultRules.Add(new IifRule());
			DefaultRules.Add(new jMi());
			DefaultRules.Add(new jMX());
			DefaultRules.Add(new jMa());
			DefaultRules.Add(new jMf());
			DefaultRules.Add(new jMT());
			ExtendedRules.N(DefaultRules);
			AllRules.N(DefaultRules);
		}

		private RewriteRuleRegistry()
		{
		}
	}
}
