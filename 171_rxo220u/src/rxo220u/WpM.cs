/*
 * Computes a week number for a date that WJO.m converts from args[0]. An optional second integer
 * return type defaults to 1. The date is passed to WJG.W.U, then WJG.W.V(0, startDay) is returned.
 * Return type 1 maps to startDay 0 and type 2 to startDay 1; any other type returns WJR.W.
 */
using System;

namespace rxo220u
{
	internal sealed class WpM : WAX
	{
		public override bool tt(int index)
		{
			bool accepted = index == 1;
			return accepted;
		}

		public override object ov(object[] args, bool flag)
		{
			DateTime[] dates;
			int[] returnType;
			int baseValue, startDay;
			object result;
			dates = new DateTime[] { default(DateTime) };
			bool ok = WJO.m(args[0], dates, flag, true);
			if (!ok)
			{
				result = WJR.F;
				return result;
			}
			returnType = new int[] { 0 };
			returnType[0] = 1;
			if (args.Length > 1)
			{
				ok = WJO.V(args[1], returnType, flag);
				if (!ok)
				{
					result = WJR.F;
					return result;
				}
			}
			// The date reaches V only through the earlier U call on the same WJG.W, so these two
			// calls keep this order.
			WJG.W.U(dates[0]);
			baseValue = 0;
			switch (returnType[0])
			{
				case 1:
					startDay = 0;
					break;
				case 2:
					startDay = 1;
					break;
				default:
					result = WJR.w;
					return result;
			}
			result = WJG.W.V(baseValue, startDay);
			return result;
		}

		public override int Py()
		{
			int count = 2;
			return count;
		}

		public override int Pa()
		{
			int count = 1;
			return count;
		}

		public override string PD()
		{
			string name = "WEEKNUM";
			return name;
		}
	}
}
