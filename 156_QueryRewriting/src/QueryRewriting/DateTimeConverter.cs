/*
 * Converts date and time values between type codes 5, 6, 16 and 17. CreateConverter picks the
 * converter class and input and output converters from the column's code and the connection
 * settings, and it chooses the value returned for empty input. ComputeValue formats through the
 * output converter, handles some source and target pairs specially, and for target 16 renders text
 * through the input converter.
 */
using System;
using System.Runtime.CompilerServices;
using QueryRewriting;

namespace QueryRewriting
{
	internal class DateTimeConverter : ComputedValueBase
	{
		private DateValue emptyValue;

		protected internal bool KeepRawStrings = false;

		private static DateValue MinimumDate = new DateValue(1, 1, 1, 0, 0, 0, 0);

		/// <summary>
		/// Input and output converters are cloned before being changed, so the shared ones from the
		/// connection are left untouched. The MinimumDateTime setting forces MinimumDate as the
		/// empty value. Otherwise the empty value is null when f.Z() returns true, and MinimumDate
		/// when it returns false.
		/// </summary>
		public static DateTimeConverter CreateConverter(ConnectionBase d, ColumnInfo2 f)
		{
			bool flag = d == null;
			if (flag)
			{
				throw new ArgumentException("Parameter conn is null");
			}
			ValueConverter2 inputConverter = ComputedValueBase.ResolveInput(d);
			ValueConverter2 outputConverter = ComputedValueBase.ResolveOutput(d);
			bool flag2 = d.GetSettingBool("MinimumDateTime", false);
			DateTimeConverter converter = null;
			switch (f.m())
			{
			case 6:
				converter = new DateTimeConverter();
				converter.SetIsExplicit(d.GetBoolOptionOr(OptionKey.ExplicitDateTimeValues, false));
				flag = StringUtil2.uD(f.ResolveText("useIndependentTime"), false);
				if (flag)
				{
					outputConverter = outputConverter.Clone();
					outputConverter.SetConvertDateTimeToGmt(false);
				}
				break;
			case 5:
				converter = new DateTimeConverter();
				inputConverter = inputConverter.Clone();
				inputConverter.SetDateTimeFormat("yyyy-MM-dd");
				break;
			case 17:
				converter = new TimeOnlyConverter();
				inputConverter = inputConverter.Clone();
				inputConverter.SetDateTimeFormat("HH:mm:ss.fff");
				converter.KeepRawStrings = ComputedValueBase.ContainsToken(d.GetSettingString("KeepRawStringDataTypes"), "TIME");
				break;
			}
			converter.Initialize(f, inputConverter, outputConverter);
			flag = flag2;
			if (flag)
			{
				converter.emptyValue = DateTimeConverter.MinimumDate;
			}
			else
			{
				flag = f != null;
				if (flag)
				{
					converter.emptyValue = (f.Z() ? null : DateTimeConverter.MinimumDate);
				}
			}
			return converter;
		}

		/// <summary>
		/// num is the source code taken from Request, and f is the target code. Null input or input
		/// rejected by StringUtil2.CZ yields emptyValue. Source 17 to target 5 throws.
		/// </summary>
		public override object ComputeValue(object d, int f, int g)
		{
			int num = base.Request.m();
			bool flag = f == 16;
			object result;
			if (flag)
			{
				object o2 = base.Output.Format(d, num, g);
				result = base.Input.ToText(o2);
			}
			else
			{
				flag = (num == 6 && f == 17);
				if (flag)
				{
					DateValue lF = (DateValue)base.Output.Format(d, 6, g);
					int num2 = lF.cD();
					int num3 = num2 % 24;
					// The value from cD() is used as hours: it is reduced modulo 24 and scaled by
					// 3600 seconds at 10,000,000 per second. The whole-day part goes to p. For
					// example, 26 gives 2 hours here and 26/24 = 1 is passed to p.
					long l = (long)num3 * 10000000L * 3600L + (long)lF.ci() * 10000000L * 60L + (long)lF.cO() * 10000000L + (long)lF.ck() * 10000L + (long)base.Output.GetTicksOrDefault();
					DateValue lF2 = new DateValue(l, false);
					lF2.p(num2 / 24);
					lF2.eB(2);
					result = lF2;
				}
				else
				{
					flag = (d == null || (d is string && StringUtil2.CZ((string)d)));
					if (flag)
					{
						result = this.emptyValue;
					}
					else
					{
						flag = (num == 5 && f == 6);
						if (flag)
						{
							result = base.Output.Format(d, 5, g);
						}
						else
						{
							flag = (num == 17 && f == 6);
							if (flag)
							{
								object obj = base.Output.Format(d, 17, g);
								flag = (obj is DateValue);
								if (flag)
								{
									DateValue lF3 = (DateValue)obj;
									// A time going to code 6 is placed on the fixed date
									// 1900-01-01, whether it arrives as DateValue or TimeOfDay.
									result = new DateValue(1900, 1, 1, lF3.cD(), lF3.ci(), lF3.cO(), lF3.ck());
								}
								else
								{
									flag = (obj is TimeOfDay);
									if (flag)
									{
										TimeOfDay pb = (TimeOfDay)obj;
										result = new DateValue(1900, 1, 1, pb.Hours(), pb.Minutes(), pb.Seconds(), pb.Milliseconds());
									}
									else
									{
										result = obj;
									}
								}
							}
							else
							{
								flag = (num == 17 && f == 5);
								if (flag)
								{
									throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.GeneralError, "The conversion from time to DATE is unsupported.", new object[0]);
								}
								result = base.Output.Format(d, f, g);
							}
						}
					}
				}
			}
			return result;
		}
	}
}
