/*
 * Handles time values. For target 16 it returns the input unchanged when KeepRawStrings is set,
 * and otherwise formats HH:mm:ss, adding milliseconds only when they are nonzero; every other
 * target goes to DateTimeConverter.
 */
using System.Runtime.CompilerServices;
using QueryRewriting;

namespace QueryRewriting
{
	internal sealed class TimeOnlyConverter : DateTimeConverter
	{
		public override object ComputeValue(object d, int f, int g)
		{
			bool flag = f == 16;
			object result;
			if (flag)
			{
				flag = base.KeepRawStrings;
				if (flag)
				{
					result = d;
				}
				else
				{
					object obj = base.Output.Format(d, base.Request.m(), g);
					string text = "HH:mm:ss";
					// For example, 12:30:05.250 becomes "12:30:05.250" while 12:30:05.000 becomes
					// "12:30:05".
					flag = (((obj is DateValue && ((DateValue)obj).ck() > 0) || (obj is TimeOfDay && ((TimeOfDay)obj).Milliseconds() > 0)));
					if (flag)
					{
						text = "HH:mm:ss.fff";
					}
					result = base.Input.FormatAs(obj, text);
				}
			}
			else
			{
				result = base.ComputeValue(d, f, g);
			}
			return result;
		}
	}
}
