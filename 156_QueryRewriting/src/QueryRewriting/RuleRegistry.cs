/*
 * Holds static rule lists that the static constructor fills once, and the private constructor
 * keeps any instance from being made.
 */
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
	sealed class RuleRegistry
	{
		public static ResultList<IResolver2> AllRules;
		public static ResultList<IResolver2> FirstPassRules;
		public static ResultList<IResolver2> SecondPassRules;
		static RuleRegistry()
		{
			RuleRegistry.AllRules = new ResultList<IResolver2>();
			RuleRegistry.FirstPassRules = new ResultList<IResolver2>();
			RuleRegistry.SecondPassRules = new ResultList<IResolver2>();
			// These nine resolvers are the ones FunctionRewriter.IsResolvable checks an original
			// node against before accepting a replacement.
			RuleRegistry.AllRules.Add(new NullIfRule());
			RuleRegistry.AllRules.Add(new CoalesceRule());
			RuleRegistry.AllRules.Add(new SystemVariableHandler());
			RuleRegistry.AllRules.Add(new IifRule());
			RuleRegistry.AllRules.Add(new IfRule());
			RuleRegistry.AllRules.Add(new StdDevRule());
			RuleRegistry.AllRules.Add(new StdDevPopRule());
			RuleRegistry.AllRules.Add(new VarianceRule());
			RuleRegistry.AllRules.Add(new VariancePopRule());
			// FirstPassRules and SecondPassRules are each given AllRules through c() only after
			// all nine rules have been added.
			RuleRegistry.FirstPassRules.c((System.Collections.Generic.ICollection<IResolver2>)RuleRegistry.AllRules);
			RuleRegistry.SecondPassRules.c((System.Collections.Generic.ICollection<IResolver2>)RuleRegistry.AllRules);
		}
		private RuleRegistry()
		{
		}
	}
}
