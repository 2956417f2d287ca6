/*
 * Rewrites a query whose D() condition compares a row-count expression such as SUM(1) or
 * COUNT(col) with zero: it calls r(true) and O(null) on the query and leaves everything else as it
 * is. Rewrite wraps RewriteCore so that any exception hands back the input node. RewriteCore uses
 * IsAggregateFunction, IsRowCount and IsZeroLiteral to decide whether the rewrite applies. Every
 * path returns the object it received, whether changed in place or not, so callers can ignore
 * whether a rewrite happened.
 */
using System;
using System.CodeDom.Compiler;
using System.Configuration.Provider;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Runtime.Versioning;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using BigQueryConnector;
using ZU;
using mj;
using rq;
using z;

namespace BigQueryConnector
{
	internal class AggregateSubqueryRewriter
	{
		/// <summary>
		/// Any exception from RewriteCore is swallowed and the original node is returned, so a
		/// failure in the checks gives the caller its input instead of an exception.
		/// </summary>
		public static QueryNode Rewrite(QueryNode node)
		{
			try
			{
				return RewriteCore(node);
			}
			catch (Exception)
			{
				return node;
			}
		}

		private static QueryNode RewriteCore(QueryNode node)
		{
			// Nodes that are not QueryList instances are returned untouched.
			bool flag = !(node is QueryList);
			QueryNode result;
			if (flag)
			{
				result = node;
			}
			else
			{
				QueryList query = (QueryList)node;
				// A query whose uT() list holds at least one entry is left alone; a null list
				// counts the same as an empty one.
				flag = query.uT() != null && query.uT().t() > 0;
				if (flag)
				{
					result = query;
				}
				else
				{
					// If any select item is one of the names listed in IsAggregateFunction, the
					// rewrite is skipped; the finally block still disposes the cursor on this
					// early return.
					Cursor2<ColumnExpr> cursor = query.iH().O();
					try
					{
						while (cursor.MoveNext())
						{
							ColumnExpr current = cursor.Current;
							flag = IsAggregateFunction(current);
							if (flag)
							{
								result = query;
								return result;
							}
						}
					}
					finally
					{
						flag = cursor != null;
						if (flag)
						{
							((IDisposable)cursor).Dispose();
						}
					}
					// Only a single Comparison qualifies; a null condition or any other Condition
					// type returns the query unchanged.
					Condition condition = query.D();
					flag = condition == null;
					if (flag)
					{
						result = query;
					}
					else
					{
						flag = !(condition is Comparison);
						if (flag)
						{
							result = query;
						}
						else
						{
							Comparison comparison = (Comparison)condition;
							bool flag2 = false;
							ConditionOperand left = comparison.h();
							ConditionOperand right = comparison.N();
							// Both operand orders are accepted, each with its own operator. A row
							// count on the left needs GreaterThan and zero on the left needs
							// LessThan, so COUNT(x) > 0 and 0 < COUNT(x) qualify, while COUNT(x) <
							// 0 leaves flag2 false.
							flag = AggregateSubqueryRewriter.IsRowCount(left) && AggregateSubqueryRewriter.IsZeroLiteral(right);
							if (flag)
							{
								flag2 = (comparison.A() == ComparisonOp.GreaterThan);
							}
							else
							{
								flag = (AggregateSubqueryRewriter.IsZeroLiteral(left) && AggregateSubqueryRewriter.IsRowCount(right));
								if (flag)
								{
									flag2 = (comparison.A() == ComparisonOp.LessThan);
								}
							}
							flag = !flag2;
							if (flag)
							{
								result = query;
							}
							else
							{
								// These two calls run only after every check has passed, and they
								// change the query object that is then returned.
								query.r(true);
								query.O(null);
								result = query;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Compares the upper-cased function name with a fixed list of fifteen names, so "count"
		/// matches as well as "COUNT"; operands that are not Bar instances return false.
		/// </summary>
		private static bool IsAggregateFunction(ConditionOperand operand)
		{
			bool flag = !(operand is Bar);
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				Bar function = (Bar)operand;
				string text = function.p().ToUpper();
				result = (text.Equals("ANY_VALUE") || text.Equals("ARRAY_AGG") || text.Equals("ARRAY_CONCAT_AGG") || text.Equals("AVG") || text.Equals("BIT_AND") || text.Equals("BIT_OR") || text.Equals("BIT_XOR") || text.Equals("COUNT") || text.Equals("COUNTIF") || text.Equals("LOGICAL_AND") || text.Equals("LOGICAL_OR") || text.Equals("MIN") || text.Equals("MAX") || text.Equals("STRING_AGG") || text.Equals("SUM"));
			}
			return result;
		}

		/// <summary>
		/// True only when iq() holds, the literal kind is Number and D(0) equals 0; a String
		/// literal "0" returns false because its kind differs.
		/// </summary>
		private static bool IsZeroLiteral(ConditionOperand operand)
		{
			bool flag = !operand.iq();
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				LiteralData literal = operand.iY();
				flag = (literal.D() != LiteralKind.Number);
				if (flag)
				{
					result = false;
				}
				else
				{
					result = (literal.D(0) == 0);
				}
			}
			return result;
		}

		/// <summary>
		/// Accepts SUM with one argument whose literal D(0) is 1, and COUNT with exactly one
		/// argument that is a ColumnReference or a non-Null literal. For example, SUM(1) and
		/// COUNT(col) return true, while SUM(2), COUNT(SUM(x)), COUNT(NULL) and any other argument
		/// count return false.
		/// </summary>
		private static bool IsRowCount(ConditionOperand operand)
		{
			bool flag = !(operand is Bar);
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				Bar function = (Bar)operand;
				string name = function.p().ToUpper();
				ExpressionList<ConditionOperand> arguments = function.h();
				flag = (name.Equals("SUM") && arguments.t() == 1);
				if (flag)
				{
					ConditionOperand argument = arguments.D(0);
					// Unlike IsZeroLiteral, this branch checks only iq() and D(0), not the literal
					// kind.
					result = (argument.iq() && argument.iY().D(0) == 1);
				}
				else
				{
					flag = (name.Equals("COUNT") && arguments.t() == 1);
					if (flag)
					{
						ConditionOperand argument = arguments.D(0);
						flag = (argument is Bar);
						if (flag)
						{
							result = false;
						}
						else
						{
							flag = (argument is ColumnReference);
							if (flag)
							{
								result = true;
							}
							else
							{
								flag = !argument.iq();
								if (flag)
								{
									result = false;
								}
								else
								{
									LiteralData literal = argument.iY();
									result = (literal.D() != LiteralKind.Null);
								}
							}
						}
					}
					else
					{
						result = false;
					}
				}
			}
			return result;
		}
	}
}
