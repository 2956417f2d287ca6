/*
 * Joins any number of argument strings by passing them all to HttpUtil.Yf with an empty first
 * argument.
 */
namespace Formatters
{
	internal class ConcatFunction : IFunction, IFormatter
	{
		public string Describe()
		{
			string result = "<rsb:info title='CONCAT(string_value1, string_value2 [, string_valueN])' desc='Returns the string that is the concatenation of two or more string values.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='string_value1' desc='The first string to be concatenated.' req=true/><input name='string_value2' desc='The second string to be concatenated.' req=true/><input name='*' desc='The optional additional strings to be concatenated.' /><output desc='The concatenated string.' /></rsb:info>";
			return result;
		}

		public override string Evaluate(string[] args)
		{
			// No count check is made here, so a call with zero or one argument is passed on as
			// well.
			string result = HttpUtil.Yf("", args);
			return result;
		}
	}
}
