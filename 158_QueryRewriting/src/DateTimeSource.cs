/*
 * Wraps a DateTime for formatting as a parameter value. The default constructor captures local
 * time, while Snapshot ignores the stored value and returns a new instance at the current UTC
 * time.
 */
using System;
namespace QueryRewriting
{
	internal class DateTimeSource : DateTimeParameterValue
	{
		private DateTime value;
		public DateTimeSource() : base()
		{
			value = DateTime.Now;
		}
		public DateTimeSource(DateTime dateTime) : base()
		{
			value = dateTime;
		}
		public override DateTimeParameterValue Snapshot()
		{
			return CreateUtc(null);
		}
		public DateTimeSource CreateUtc(object source)
		{
			DateTimeSource snapshot = new DateTimeSource(DateTime.UtcNow);
			return snapshot;
		}
		public override string Format(string format)
		{
			return value.ToString(format);
		}
	}
}
