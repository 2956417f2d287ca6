/*
 * Implements ISNULL for two string arguments, returning the second when the first is null or empty
 * and the first otherwise.
 */
namespace Formatters
{
	internal class IsNullFunction : IFunction, IFormatter
	{
		public string GetInfo()
		{
			string info = "<rsb:info title='ISNULL ( check_expression , replacement_value )' desc='Replaces null with the specified replacement value.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='check_expression' desc='The expression to be checked for null.' required='true' /><input name='replacement_value' desc='The expression to be returned if check_expression is null.' required='true' /><output desc='Returns the value of check_expression if it is not null; otherwise, replacement_value is returned.'/></rsb:info>";
			return info;
		}

		public override string Invoke(string[] args)
		{
			if (args.Length != 2)
			{
				throw ErrorFactory.L("isnull", "Two parameters are required.");
			}
			string result;
			// Empty text counts as null here, so ["", "x"] gives "x", while whitespace such as " "
			// is kept; the replacement is returned as is, even when it is null.
			if ((args[0] == null) || (args[0].Length <= 0))
			{
				result = args[1];
			}
			else
			{
				result = args[0];
			}
			return result;
		}
	}
}
