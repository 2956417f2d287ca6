/*
 * Applies identifier quoting to plain select queries. Matches defers to RewriteRule.IsPlainSelect.
 * Apply wraps the query in a QueryDefinition, runs an IdentifierQuoter visitor over it, and
 * appends any thrown exception to Errors instead of letting it escape.
 */
using System;

namespace QueryRewriting
{
	sealed class IdentifierQuoteRule : RewriteRule
	{
		public IdentifierQuoteRule(QueryContext context, ValueList<System.Exception> errors) : base (RewriteKind.IdentifierQuote, context, errors)
		{
		}

		public override void Apply(DbObject query, RewriteContext rewriteContext)
		{
			QueryDefinition definition = new QueryDefinition(query);
			try
				{
				IdentifierQuoter quoter = new IdentifierQuoter();
				quoter.Visit(definition);
				}
			catch (System.Exception exception)
				{
				Errors.Add(exception);
				}
		}

		protected internal override bool Matches(DbObject query)
		{
			bool result;
			result = RewriteRule.IsPlainSelect(query);
			return result;
		}

		internal static char[] ListSeparators;
	}
}
