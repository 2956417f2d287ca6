/*
 * Implements ISNULL for exactly two arguments, returning the second when the first is null or
 * empty and the first otherwise.
 */
namespace Ldap.Scripts
{
	class IsNullFunction : FunctionBase, IFunction
	{
		public string GetDescription()
		{
			string text = "<rsb:info title='ISNULL ( check_expression , replacement_value )' desc='Replaces null with the specified replacement value.'><ns prefix=SqlString         name=http://www.scripts.example/formatters/string /><input name='check_expression' desc='The expression to be checked for null.' required='true' /><input name='replacement_value' desc='The expression to be returned if check_expression is null.' required='true' /><output desc='Returns the value of check_expression if it is not null; otherwise, replacement_value is returned.'/></rsb:info>";
			return text;
		}
		public override string Evaluate(string[] args)
		{
			bool flag = args.Length == 2;
			checked
			{
				if (!flag)
				{
					throw ErrorFactory.c("isnull", "Two parameters are required.", new object[0]);
				}
				// Empty text is treated like null, so ISNULL('', 'x') returns x; the replacement
				// is returned even when it is itself null or empty.
				bool isEmpty = args[0] == null || args[0].Length <= 0;
				string result;
				if (isEmpty)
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
}
