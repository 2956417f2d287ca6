/*
 * Implements SYSUTCDATETIME, which takes no arguments and returns DateTime.UtcNow as text; GetInfo
 * is virtual so a subclass can replace the description.
 */
using System;

namespace Formatters
{
	internal class SysUtcDateTimeFunction : IFunction, IFormatter
	{
		public virtual string GetInfo()
		{
			string info = "<rsb:info title='SYSUTCDATETIME()' desc='Returns the current system date and time as a UTC datetime value. It is equal to GETUTCDATE.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><output desc='The current system date formatted as specified.' xs:type='datetime'/></rsb:info>";
			return info;
		}

		public override string Invoke(string[] args)
		{
			if (args.Length != 0)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "No parameters are accepted.");
			}
			// The parameterless ToString uses the current culture's general pattern, so the layout
			// varies with culture rather than following a fixed pattern.
			string result = DateTime.UtcNow.ToString();
			return result;
		}
	}
}
