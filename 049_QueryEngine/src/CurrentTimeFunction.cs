/*
 * Returns the current time of day, as a TimeValue when the CurrentTimeAsTime setting is on (it
 * defaults to off), and otherwise as a DateTimeValue offset from SchemaHelper.EpochTicks.
 */
using System;

namespace QueryEngine
{
	internal class CurrentTimeFunction : FunctionBase
	{
		public CurrentTimeFunction() : base("CURRENT_TIME", 17, 0, 0)
		{
		}

		public override object Evaluate(EvaluationContextBase context, object[] args)
		{
			CheckArguments(args);
			DateTimeValue now = DateTimeValue.Now();
			bool useTimeValue = GetBoolSetting(context.GetProvider(), SettingKey.CurrentTimeAsTime, false);
			if (useTimeValue)
			{
				return TimeValue.FromComponents(now.GetHour(), now.GetMinute(), now.GetSecond(), now.GetMillisecond());
			}
			// The modulo keeps the hour part of the offset within one day.
			int hour = now.GetHour() % 24;
			// For 13:05:30.250 the offset is 471,302,500,000 ticks, which is then added to
			// EpochTicks.
			long ticks = hour * TimeSpan.TicksPerHour
				+ now.GetMinute() * TimeSpan.TicksPerMinute
				+ now.GetSecond() * TimeSpan.TicksPerSecond
				+ now.GetMillisecond() * TimeSpan.TicksPerMillisecond
				+ SchemaHelper.EpochTicks;
			DateTimeValue time = new DateTimeValue(ticks, false);
			time.SetValueType(2);
			return time;
		}
	}
}
