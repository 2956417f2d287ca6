using System;

namespace rxo220u
{
	internal sealed class Wpn : WAX
	{
		public override bool tt(int index)
		{
			// Only the second argument, which is optional, is flagged by this check.
			bool accepted = index == 1;
			return accepted;
		}

		public override object ov(object[] args, bool flag)
		{
			DateTime[] dates;
			int[] returnType;
			int day;
			object result;
			dates = new DateTime[] { default(DateTime) };
			bool ok = WJO.m(args[0], dates, flag, true);
			if (!ok)
			{
				result = WJR.F;
				return result;
			}
			returnType = new int[] { 0 };
			// When no return type is supplied, it defaults to 1.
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
			WJG.W.U(dates[0]);
			day = WJG.W.i();
			// Shifts the weekday from W.i() by a fixed amount for each return type. Type 3 wraps
			// with "< 0" and types 2, 11 and 12 to 17 with "<= 0", so the two groups give
			// different ranges.
			switch (returnType[0])
			{
				case 1:
					break;
				case 2:
				case 11:
					// Example: a raw value of 1 becomes 0, and the "<=" wrap turns it into 7.
					day -= 1;
					if (day <= 0)
					{
						day += 7;
					}
					break;
				case 3:
					day -= 2;
					if (day < 0)
					{
						day += 7;
					}
					break;
				case 12:
					// Example: a raw value of 2 becomes 0, and the "<=" wrap turns it into 7.
					day -= 2;
					if (day <= 0)
					{
						day += 7;
					}
					break;
				case 13:
					day -= 3;
					if (day <= 0)
					{
						day += 7;
					}
					break;
				case 14:
					day -= 4;
					if (day <= 0)
					{
						day += 7;
					}
					break;
				case 15:
					day -= 5;
					if (day <= 0)
					{
						day += 7;
					}
					break;
				case 16:
					day -= 6;
					if (day <= 0)
					{
						day += 7;
					}
					break;
				case 17:
					day -= 7;
					if (day <= 0)
					{
						day += 7;
					}
					break;
				default:
					// Any return type not handled above gives WJR.w.
					result = WJR.w;
					return result;
			}
			result = day;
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
			string name = "WEEKDAY";
			return name;
		}
	}
}
