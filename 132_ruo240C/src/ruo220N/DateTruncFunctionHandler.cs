/*
 * Rewrites two-argument DATE_TRUNC2(part, value) into DATEADD(part, DATEDIFF(part, start, value),
 * start), which counts whole units from a start point and adds them back, dropping everything
 * finer. The part text must match an entry of supportedParts or an exception is thrown; parts in
 * timeParts use the value's own day as start, all others a literal '00:00:00'.
 */
using System;
using ruo220N;

namespace ruo220N
{
	internal sealed class DateTruncFunctionHandler : SqlFunctionHandler
	{
		private string functionName = "DATE_TRUNC2";

		/// <summary>
		/// Hour and minute forms appear here but not in timeParts, so they count from the fixed
		/// start.
		/// </summary>
		private string[] supportedParts = new string[]
		{
			"year",
			"yyyy",
			"yy",
			"quarter",
			"qq",
			"q",
			"month",
			"mm",
			"m",
			"day",
			"dd",
			"d",
			"hour",
			"hh",
			"minute",
			"mi",
			"n",
			"second",
			"ss",
			"s",
			"millisecond",
			"ms"
		};

		/// <summary>
		/// Sub-minute parts count from the value's own day, which keeps the DATEDIFF count small:
		/// seconds since a fixed base date can exceed the int range DATEDIFF returns.
		/// </summary>
		private string[] timeParts = new string[]
		{
			"second",
			"ss",
			"s",
			"millisecond",
			"ms"
		};

		public DateTruncFunctionHandler()
		{
			this.m = this.functionName;
		}

		public override RYH nS(RYM expression)
		{
			RYt<RYH> args = ((RwX)expression).s();
			bool flag = args.P() == 2;
			RYH result;
			if (flag)
			{
				// The cast requires the first argument to be an RwQ; any other node type makes it
				// throw InvalidCastException.
				string text = ((RwQ)args.h(0)).G();
				bool supported = false;
				string[] array = this.supportedParts;
				int i;
				for (i = 0; i < array.Length; i++)
				{
					string part = array[i];
					flag = Sc.Cf(text, part);
					if (flag)
					{
						supported = true;
						break;
					}
				}
				flag = !supported;
				if (flag)
				{
					throw new System.Exception("Unsupported date type: " + text);
				}
				bool isTimePart = false;
				array = this.timeParts;
				for (i = 0; i < array.Length; i++)
				{
					string part = array[i];
					flag = Sc.Cf(text, part);
					if (flag)
					{
						isTimePart = true;
						break;
					}
				}
				RYH start;
				flag = !isTimePart;
				if (flag)
				{
					start = new RkM((Rke)2, "00:00:00");
				}
				else
				{
					RYt<RYH> castArgs = new RYt<RYH>(2);
					castArgs.Add(args.h(1));
					castArgs.Add(new RkM((Rke)0, "date"));
					RwX cast = new RwX("CAST", castArgs);
					RYt<RYH> convertArgs = new RYt<RYH>(3);
					convertArgs.Add(new RwQ("varchar"));
					convertArgs.Add(cast);
					convertArgs.Add(new RkM((Rke)0, "23"));
					start = new RwX("CONVERT", convertArgs);
				}
				RYt<RYH> diffArgs = new RYt<RYH>(3);
				diffArgs.Add(args.h(0));
				diffArgs.Add(start);
				diffArgs.Add(args.h(1));
				RwX diff = new RwX("DATEDIFF", diffArgs);
				RYt<RYH> addArgs = new RYt<RYH>(3);
				addArgs.Add(args.h(0));
				addArgs.Add(diff);
				addArgs.Add(start);
				result = new RwX("DATEADD", expression.h(), addArgs);
			}
			else
			{
				result = base.nS(expression);
			}
			return result;
		}
	}
}
