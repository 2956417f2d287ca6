/*
 * Simplifies a parsed select query by removing a condition that only tests whether the row count
 * is positive, such as COUNT(x) > 0 or 0 < SUM(1). Instead of keeping that condition, it calls
 * M(true) on the select and clears G(). The entry point l runs RemoveRowCountCondition and returns
 * the unchanged query if that throws. The rewrite is skipped for queries that are not wjb, when
 * dg() holds items, and when any hX() item is an aggregate call.
 */
using System;

namespace dbo220V
{
	internal class aZd
	{
		public static wji l(wji query)
		{
			wji result;
			try
			{
				result = dbo220V.aZd.RemoveRowCountCondition(query);
			}
			catch (Exception)
			{
				result = query;
			}
			return result;
		}

		private static wji RemoveRowCountCondition(wji query)
		{
			if (!(query is wjb))
			{
				return query;
			}
			wjb select = (wjb)query;
			// A non-empty dg() leaves the query untouched, so the row-count test stays in place.
			if (select.dg() != null && select.dg().p() > 0)
			{
				return select;
			}
			wba<wbF> enumerator = select.hX().I();
			try
			{
				while (enumerator.MoveNext())
				{
					// A single aggregate among the hX() items is enough to keep the condition as
					// written.
					if (dbo220V.aZd.IsAggregate(enumerator.Current))
					{
						return select;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			wbg condition = select.G();
			// The rewrite only applies when the whole condition is one wbR comparison; compound
			// conditions are returned unchanged.
			if (condition == null || !(condition is wbR))
			{
				return select;
			}
			wbR comparison = (wbR)condition;
			bool matches = false;
			wbl left = comparison.f();
			wbl right = comparison.N();
			// Only the two orders meaning "count above zero" match, count > 0 or 0 < count; for
			// example COUNT(x) >= 0 or 0 > COUNT(x) leave matches false.
			if (dbo220V.aZd.IsRowCount(left) && dbo220V.aZd.IsZero(right))
			{
				matches = comparison.D() == wgd.GreaterThan;
			}
			else if (dbo220V.aZd.IsZero(left) && dbo220V.aZd.IsRowCount(right))
			{
				matches = comparison.D() == wgd.LessThan;
			}
			if (matches)
			{
				// M(true) is set before G() is cleared, so the select does not drop the test
				// without also being marked.
				select.M(true);
				select.G((wbg)null);
			}
			return select;
		}

		private static bool IsAggregate(wbl expression)
		{
			bool flag;
			if (!(expression is wRs))
			{
				flag = false;
			}
			else
			{
				string name = ((wRs)expression).x().ToUpper();
				// Upper-casing makes the name check case-insensitive, so "sum" and "Sum" both
				// count as aggregates.
				flag = name.Equals("ANY_VALUE") || name.Equals("ARRAY_AGG") || name.Equals("ARRAY_CONCAT_AGG") || name.Equals("AVG") || name.Equals("BIT_AND") || name.Equals("BIT_OR") || name.Equals("BIT_XOR") || name.Equals("COUNT") || name.Equals("COUNTIF") || name.Equals("LOGICAL_AND") || name.Equals("LOGICAL_OR") || name.Equals("MIN") || name.Equals("MAX") || name.Equals("STRING_AGG") || name.Equals("SUM");
			}
			return flag;
		}

		private static bool IsZero(wbl expression)
		{
			bool flag;
			if (!expression.dQ())
			{
				flag = false;
			}
			else
			{
				wvl literal = expression.dV();
				// Only integer literals qualify, so a string '0' or a non-integer literal is not
				// treated as zero.
				if (literal.k() != wvU.Integer)
				{
					flag = false;
				}
				else
				{
					flag = literal.t(0) == 0;
				}
			}
			return flag;
		}

		private static bool IsRowCount(wbl expression)
		{
			if (!(expression is wRs))
			{
				return false;
			}
			wRs function = (wRs)expression;
			string name = function.x().ToUpper();
			wbw<wbl> arguments = function.j();
			if (name.Equals("SUM") && arguments.p() == 1)
			{
				wbl argument = arguments.PP(0);
				// SUM(1) counts one per row; the single argument must be a literal whose t(0)
				// value is 1.
				return argument.dQ() && argument.dV().t(0) == 1;
			}
			if (name.Equals("COUNT") && arguments.p() == 1)
			{
				wbl argument = arguments.PP(0);
				// COUNT of a nested call is rejected, while a wvH argument or any non-null
				// literal, as in COUNT(1), counts every row; COUNT(NULL) does not match.
				if (argument is wRs)
				{
					return false;
				}
				if (argument is wvH)
				{
					return true;
				}
				if (!argument.dQ())
				{
					return false;
				}
				wvl literal = argument.dV();
				return literal.k() != wvU.Null;
			}
			return false;
		}
	}
}
