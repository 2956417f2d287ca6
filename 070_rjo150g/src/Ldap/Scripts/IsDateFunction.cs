/*
 * Implements ISDATE by attempting to read the date text and reporting the outcome as 1 or 0: with
 * a format it calls DateValue.T, without one DateValue.d, and any exception from either means 0.
 * Neither call's return value is kept; only whether the call threw matters.
 */
using System;

namespace Ldap.Scripts
{
	class IsDateFunction : FunctionBase, IFunction
	{
		public string GetDescription()
		{
			string text = "<rsb:info title='ISDATE(date, [date_format])' desc='Returns 1 if the value is a valid date, time, or datetime value; otherwise, 0.'><ns prefix=SqlDate         name=http://www.scripts.example/formatters/string /><input name='date' desc='The datetime string.' req='true'/><input name='date_format' desc='The optional datetime format.' /><output desc='Returns 1 if the value is a valid date. Otherwise, 0.' xs:type='int'/></rsb:info>";
			return text;
		}
		public override string Evaluate(string[] args)
		{
			bool flag = args.Length < 1;
			checked
			{
				if (flag)
				{
					throw ErrorFactory.c(Xor.EQ(this), "At least one parameter is required.", new object[0]);
				}
				// Three or more arguments raise an error rather than returning 0.
				flag = (args.Length > 2);
				if (flag)
				{
					throw ErrorFactory.c(Xor.EQ(this), "You must set two parameters.", new object[0]);
				}
				string text = args[0];
				string text2 = "";
				flag = (args.Length > 1);
				if (flag)
				{
					text2 = args[1];
				}
				string result;
				// Null or empty date text gives 0 at once, with no attempt to read it.
				flag = (text == null || text.Length <= 0);
				if (flag)
				{
					result = "0";
				}
				else
				{
					string text3 = "0";
					try
					{
						// An empty second argument counts as no format.
						flag = !(text2 == null || text2.Length <= 0);
						if (flag)
						{
							DateValue.T(text, text2);
						}
						else
						{
							DateValue.d(text);
						}
						text3 = "1";
					}
					catch (Exception)
					{
						text3 = "0";
					}
					result = text3;
				}
				return result;
			}
		}
		internal static byte[] sharedBytes;
	}
}
