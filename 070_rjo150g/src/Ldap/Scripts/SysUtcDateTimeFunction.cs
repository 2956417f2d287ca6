/*
 * Implements SYSUTCDATETIME, refusing any argument and returning the current UTC time as
 * DateTime.ToString text; GetDescription is virtual so that GetUtcDateFunction can replace the
 * help text while keeping this Evaluate.
 */
using System;

namespace Ldap.Scripts
{
	class SysUtcDateTimeFunction : FunctionBase, IFunction
	{
		public virtual string GetDescription()
		{
			string text = "<rsb:info title='SYSUTCDATETIME()' desc='Returns the current system date and time as a UTC datetime value. It is equal to GETUTCDATE.'><ns prefix=SqlDate         name=http://www.scripts.example/formatters/string /><output desc='The current system date formatted as specified.' xs:type='datetime'/></rsb:info>";
			return text;
		}
		public override string Evaluate(string[] args)
		{
			bool flag = args.Length == 0;
			checked
			{
				if (!flag)
				{
					throw ErrorFactory.c(Xor.EQ(this), "No parameters are accepted.", new object[0]);
				}
				// The parameterless ToString uses the current culture's general format, so the
				// layout of the text depends on the machine's culture.
				string result = DateTime.UtcNow.ToString();
				return result;
			}
		}
	}
}
