/*
 * Implements DAY by checking for exactly one argument and handing it, with an empty option array,
 * to a DateFunctionHelper shared by all instances; the helper's string is returned unchanged.
 */
namespace Ldap.Scripts
{
	class DayFunction : FunctionBase, IFunction
	{
		private static DateFunctionHelper helper = new DateFunctionHelper();
		public string GetDescription()
		{
			string text = "<rsb:info title='DAY(date)' desc='Returns the integer that specifies the day component of the specified date.'><ns prefix=SqlDate         name=http://www.scripts.example/formatters/string /><input name='date' desc='The datetime string that specifies the date.' req=true/><output desc='The integer that specifies the day of the specified date.' xs:type='int'/></rsb:info>";
			return text;
		}
		public override string Evaluate(string[] args)
		{
			bool flag = args.Length == 1;
			checked
			{
				if (!flag)
				{
					// The function name is passed as the literal DAY rather than taken from the
					// instance.
					throw ErrorFactory.c("DAY", "You must set one parameter.", new object[0]);
				}
				string text = DayFunction.helper.Lh(args[0], new string[0]);
				return text;
			}
		}
	}
}
