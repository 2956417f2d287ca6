/*
 * Simplifies a parsed query by removing a HAVING that only checks for at least one row; if
 * anything in that attempt throws, the query is returned unchanged. The helpers recognise
 * aggregates by a fixed list of names, an integer zero literal, and the row-count shapes SUM(1)
 * and one-argument COUNT.
 */
using System;
using System.Management;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Transactions;
using System.Security;
using System.Security.Cryptography;
using System.Web;
using System.Runtime.CompilerServices;

namespace dbo230h
{
	internal class ExY
	{
		public static SOa Q(SOa query)
		{
			SOa result;
			try
			{
				result = ExY.DropRowCountHaving(query);
			}
			catch (System.Exception)
			{
				result = query;
			}
			return result;
		}
		
		/// <summary>
		/// Drops a HAVING that only tests "row count &gt; 0" (or "0 &lt; row count") from a select
		/// without GROUP BY items and with no aggregate in its select list. The select is changed
		/// in place and the same object returned.
		/// </summary>
		private static SOa DropRowCountHaving(SOa query)
		{
			SOa result;
			if (!(query is SOC))
			{
				result = query;
			}
			else
			{
				SOC select = (SOC)(object)query;
				// With GROUP BY items the HAVING filters groups, so it is kept.
				bool flag = select.uj() == null || !(select.uj().B() > 0);
				if (!flag)
				{
					result = select;
				}
				else
				{
					bool hasAggregate = false;
					SfZ<Sih> items = select.xL().P();
					try
					{
						while (items.MoveNext())
						{
							Sih current = items.get_Current();
							// Only top-level select items are tested, so a call wrapped inside
							// another expression does not count.
							if (ExY.IsAggregateCall(current))
							{
								hasAggregate = true;
								break;
							}
						}
					}
					finally
					{
						if (items != null)
						{
							((System.IDisposable)items).Dispose();
						}
					}
					if (hasAggregate)
					{
						result = select;
					}
					else
					{
						SiN having = select.Q();
						if (having == null)
						{
							result = select;
						}
						else
						{
							// Any HAVING that is not a single Siu comparison is kept.
							if (!(having is Siu))
							{
								result = select;
							}
							else
							{
								Siu comparison = (Siu)(object)having;
								bool isRowCheck = false;
								SiS left = comparison.E();
								SiS right = comparison.d();
								// Both orders are accepted: SUM(1) > 0 and 0 < SUM(1) match, while
								// SUM(1) >= 0 and 0 > SUM(1) do not.
								if (ExY.IsRowCount(left) && ExY.IsZeroLiteral(right))
								{
									isRowCheck = (comparison.s() == SYf.GreaterThan);
								}
								else if (ExY.IsZeroLiteral(left) && ExY.IsRowCount(right))
								{
									isRowCheck = (comparison.s() == SYf.LessThan);
								}
								if (!isRowCheck)
								{
									result = select;
								}
								else
								{
									// For SELECT a FROM t HAVING SUM(1) > 0, d(true) is set and
									// R(null) drops the HAVING that Q() returned.
									select.d(true);
									select.R(null);
									result = select;
								}
							}
						}
					}
				}
			}
			return result;
		}
		
		private static bool IsAggregateCall(SiS expression)
		{
			bool result;
			if (!(expression is SiZ))
			{
				result = false;
			}
			else
			{
				SiZ function = (SiZ)(object)expression;
				string text = function.A().ToUpper();
				// Names are compared after upper-casing, so count and COUNT both match, and any
				// other function name is not an aggregate.
				result = (text.Equals("ANY_VALUE") || text.Equals("ARRAY_AGG") || text.Equals("ARRAY_CONCAT_AGG") || text.Equals("AVG") || text.Equals("BIT_AND") || text.Equals("BIT_OR") || text.Equals("BIT_XOR") || text.Equals("COUNT") || text.Equals("COUNTIF") || text.Equals("LOGICAL_AND") || text.Equals("LOGICAL_OR") || text.Equals("MIN") || text.Equals("MAX") || text.Equals("STRING_AGG") || text.Equals("SUM"));
			}
			return result;
		}
		
		private static bool IsZeroLiteral(SiS expression)
		{
			bool flag = expression.ug();
			bool result;
			if (!flag)
			{
				result = false;
			}
			else
			{
				SjE value = expression.uw();
				// A literal of another type, such as the string '0', does not count as zero.
				flag = (value.k() != SjW.Integer);
				if (flag)
				{
					result = false;
				}
				else
				{
					result = (value.Y(0) == 0);
				}
			}
			return result;
		}
		
		private static bool IsRowCount(SiS expression)
		{
			bool flag;
			bool result;
			if (!(expression is SiZ))
			{
				result = false;
			}
			else
			{
				SiZ function = (SiZ)(object)expression;
				string text = function.A().ToUpper();
				SfR<SiS> arguments = function.X();
				// SUM qualifies only with exactly one literal argument whose Y(0) value is 1, that
				// is SUM(1).
				flag = (!text.Equals("SUM") || arguments.B() != 1);
				if (flag)
				{
					flag = (!text.Equals("COUNT") || arguments.B() != 1);
					if (flag)
					{
						result = false;
					}
					else
					{
						SiS argument = arguments.P(0);
						// For one-argument COUNT, a nested call disqualifies and an SjP argument
						// qualifies. Any other argument must be a literal that is not NULL, so
						// COUNT(1) qualifies and COUNT(NULL) does not.
						flag = (argument is SiZ);
						if (flag)
						{
							result = false;
						}
						else
						{
							flag = (argument is SjP);
							if (flag)
							{
								result = true;
							}
							else
							{
								flag = !argument.ug();
								if (flag)
								{
									result = false;
								}
								else
								{
									SjE value = argument.uw();
									result = !(value.k() == SjW.Null);
								}
							}
						}
					}
				}
				else
				{
					SiS argument = arguments.P(0);
					result = (argument.ug() && argument.uw().Y(0) == 1);
				}
			}
			return result;
		}
		
		public ExY()
		{
		}
	}
}
