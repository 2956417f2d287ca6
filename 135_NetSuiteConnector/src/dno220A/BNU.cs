/*
 * Decides which parts of a parsed statement the ySW base treats as supported when converting. nB
 * installs a ySX function validator built from bow, then delegates to the base. The other
 * overrides answer questions about single nodes: several always accept, and np, nc, nw and nJ send
 * function nodes through IsSupportedFunction. nJ also rejects aggregate functions nested anywhere
 * in its expression, and nO rejects tables for which ff() or fk() is true.
 */
using System;

namespace dno220A
{
	internal class BNU : ySW
	{
		// conversion
		public override ySH nB(ypC statement)
		{
			// The field stays null until this line, and IsSupportedFunction dereferences it. So
			// every override that checks functions depends on nB having run first.
			functionValidator = new ySX((lR)(ND)(object)bow);
			bov = ySW.f;
			ySH result = base.nB(statement);
			return result;
		}

		// conversion
		protected internal override bool nF(yRi expression)
		{
			bool result = true;
			return result;
		}

		// conversion
		protected internal override bool nv(yRi expression)
		{
			bool result = true;
			return result;
		}

		// conversion
		protected internal override bool ne(yoq expression)
		{
			bool result = true;
			return result;
		}

		// conversion
		protected internal override bool np(yRN column)
		{
			bool result;
			// yNS columns are always rejected, yoX columns depend on the function validator, and
			// any other column is accepted.
			bool check = !(column is yNS);
			if (!check)
			{
				result = false;
			}
			else
			{
				check = !(column is yoX);
				if (!check)
				{
					result = IsSupportedFunction((yoX)column);
				}
				else
				{
					result = true;
				}
			}
			return result;
		}

		// conversion
		protected internal override bool nO(yNU table)
		{
			bool result;
			// A table is rejected when either ff() or fk() is true.
			bool check = !table.ff() && !table.fk();
			if (!check)
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}

		// conversion
		protected internal override bool nI(yRi expression)
		{
			bool result;
			// yRZ and yRG expressions are accepted without asking the base; every other expression
			// goes to base.nI.
			bool check = !(expression is yRZ) && !(expression is yRG);
			if (!check)
			{
				result = true;
			}
			else
			{
				result = base.nI(expression);
			}
			return result;
		}

		// conversion
		protected internal override bool nH(yRH expression)
		{
			bool result = true;
			return result;
		}

		// conversion
		protected internal override bool nJ(yil expression)
		{
			// Unlike nc, this walks the whole tree of A(), so an aggregate nested inside an
			// argument also makes the expression unsupported.
			bool result = IsSupportedExpression(expression.A());
			return result;
		}

		// conversion
		protected internal override bool nc(yRi expression)
		{
			bool result;
			bool check = !(expression is yoX);
			if (!check)
			{
				result = IsSupportedFunction((yoX)expression);
			}
			else
			{
				result = true;
			}
			return result;
		}

		// conversion
		protected internal override bool nw(yRi expression)
		{
			bool supported = true;
			// The function check runs first, and base.nw is consulted only when it passes.
			bool check = !(expression is yoX);
			if (!check)
			{
				yoX function = (yoX)expression;
				supported = IsSupportedFunction(function);
			}
			check = !supported;
			bool result;
			if (!check)
			{
				result = base.nw(expression);
			}
			else
			{
				result = false;
			}
			return result;
		}

		// conversion
		private bool IsSupportedExpression(yRi expression)
		{
			// A yoX must be a non-aggregate that the validator accepts, and then each argument is
			// checked recursively, stopping at the first failure. For a yiX, both s() and K() must
			// pass, and any other node is accepted. For example, UPPER(SUM(x)) fails at its SUM
			// argument.
			bool supported = true;
			bool result;
			bool check = !(expression is yoX);
			if (!check)
			{
				yoX function = (yoX)expression;
				supported = IsSupportedNonAggregate(function);
				using (yRR<yRi> enumerator = function.Oc().P())
				{
					while (enumerator.MoveNext())
					{
						yRi argument = enumerator.Current;
						check = supported;
						if (!check)
						{
							break;
						}
						supported = IsSupportedExpression(argument);
					}
				}
			}
			else
			{
				check = !(expression is yiX);
				if (!check)
				{
					supported = IsSupportedExpression((expression as yiX).s());
					check = !supported;
					if (!check)
					{
						supported = IsSupportedExpression((expression as yiX).K());
					}
				}
			}
			result = supported;
			return result;
		}

		// conversion
		private bool IsSupportedFunction(yoX function)
		{
			// The validator judges the function under its own Ot(), then each direct yoX argument
			// under the outer function's Ot(). Arguments that are not functions are not checked
			// here, and the loop stops once a check fails.
			bool supported = functionValidator.xu(function.Ot(), function);
			yRi argument;
			bool result;
			bool check;
			yRR<yRi> enumerator = function.Oc().P();
			try
			{
				while (true)
				{
					check = !enumerator.MoveNext();
					if (check)
					{
						break;
					}
					argument = enumerator.Current;
					check = supported;
					if (!check)
					{
						break;
					}
					check = !(argument is yoX);
					if (!check)
					{
						supported = functionValidator.xu(function.Ot(), (yoX)argument);
					}
				}
			}
			finally
			{
				check = enumerator == null;
				if (!check)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
			result = supported;
			return result;
		}

		// conversion
		private bool IsSupportedNonAggregate(yoX function)
		{
			string name = function.X();
			// Aggregate names matched by ap.IO are rejected before the validator is consulted.
			bool check = !ap.IO("AVG", name) && !ap.IO("COUNT", name) && !ap.IO("MIN", name) && !ap.IO("MAX", name) && !ap.IO("SUM", name) && !ap.IO("MEDIAN", name);
			bool result;
			if (!check)
			{
				result = false;
			}
			else
			{
				result = IsSupportedFunction(function);
			}
			return result;
		}

		/// <summary>
		/// Null until nB assigns it.
		/// </summary>
		private ySX functionValidator = null;
	}
}
