/*
 * Replaces a top-level WHERE or HAVING condition with ComparisonExpression.f when it can be shown
 * never to hold. That covers a column IS_DISTINCT_FROM itself, a BOOLEAN literal whose x(true) is
 * false, a FALSE test, or two comparisons under one AND chain that matcher.AreEquivalent pairs up.
 * Comparisons are grouped by ConditionMatcher column key in a table that holds either one
 * comparison or a list of them.
 */
using System.Data.Common;

namespace QueryRewriting
{
	internal sealed class DuplicateConditionRewriter : ScopedRewriterBase
	{
		private readonly ConditionMatcher matcher;

		public DuplicateConditionRewriter()
		{
			matcher = new ConditionMatcher();
		}

		protected internal override TableRef RewriteNode(TableRef condition)
		{
			bool flag;
			if (condition is ComparisonExpression)
			{
				flag = matcher.IsSameColumnRef((ComparisonExpression)condition);
			}
			else
			{
				// A fresh table is created per condition, so comparisons are only matched within
				// it.
				LookupTable<string, object> dictionary = new LookupTable<string, object>();
				flag = IsAlwaysFalse(condition, dictionary);
			}
			return flag ? ComparisonExpression.f : condition;
		}

		private bool IsAlwaysFalse(SchemaNode node, LookupTable<string, object> dictionary)
		{
			if (node is RowMatch)
			{
				RowMatch literal = (RowMatch)node;
				if (literal.HasValue())
				{
					LiteralValue value = literal.GetSqlValue();
					return value.r() == LiteralKind.BOOLEAN && !value.x(true);
				}
			}
			else if (node is ComparisonExpression)
			{
				ComparisonExpression comparison = (ComparisonExpression)node;
				if (comparison.W() == ComparisonOp.FALSE)
					return true;

				SchemaNode left = comparison.D();
				if (left is NamedExpression)
				{
					SchemaNode right = comparison.L();
					if (right is RowMatch || right is ArrayExpression)
					{
						string key = matcher.GetColumnKey((NamedExpression)left);
						object existing = dictionary.t(key);
						if (existing == null)
							dictionary.j(key, comparison);
						else if (existing is ComparisonExpression)
						{
							ComparisonExpression previous = (ComparisonExpression)existing;
							// An unsafe earlier entry is displaced by the new one; an unsafe new
							// comparison facing a safe entry is not recorded.
							if (!matcher.IsSafeOperand(previous))
							{
								dictionary.j(key, comparison);
							}
							else if (matcher.IsSafeOperand(comparison))
							{
								if (matcher.AreEquivalent(comparison, previous))
									return true;
								// Once two safe comparisons share a key the entry becomes a list,
								// and later comparisons are checked against every member.
								ValueList<ComparisonExpression> flist = new ValueList<ComparisonExpression>(2);
								flist.Add(previous);
								flist.Add(comparison);
								dictionary.j(key, flist);
							}
						}
						else if (matcher.IsSafeOperand(comparison))
						{
							ValueList<ComparisonExpression> flist = (ValueList<ComparisonExpression>)existing;
							foreach (ComparisonExpression previous in flist)
							{
								if (matcher.AreEquivalent(comparison, previous))
									return true;
							}

							flist.Add(comparison);
						}
					}
				}
			}
			else if (node is LogicalExpression)
			{
				LogicalExpression logical = (LogicalExpression)node;
				// Only AND is searched, left side first, with the shared table; OR and any other
				// node give false.
				if (logical.F() == LogicalOperator.AND)
				{
					if (!IsAlwaysFalse(logical.o(), dictionary))
					{
						return IsAlwaysFalse(logical.s(), dictionary);
					}
					return true;
				}
			}
			return false;
		}
	}
}
