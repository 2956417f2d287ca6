/*
 * Implements ENDSWITH by requiring exactly two arguments and forwarding the text, the suffix and
 * the strings 1 and 0 to a StringFunctionHelper shared across instances.
 */
namespace Ldap.Scripts
{
	class EndsWithFunction : FunctionBase, IFunction
	{
		private static StringFunctionHelper helper = new StringFunctionHelper();
		public string GetDescription()
		{
			string text = "<rsb:info title='ENDSWITH(character_expression, character_suffix)' desc='Returns 1 if character_expression ends with character_suffix; otherwise, 0.'><ns prefix=SqlString         name=http://www.scripts.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><input name='character_suffix' desc='The character suffix to search for.' req='true'/><output desc='Returns 1 if character_expression ends with character_suffix; otherwise, 0.' xs:type='int'/></rsb:info>";
			return text;
		}
		public override string Evaluate(string[] args)
		{
			bool flag = args.Length == 2;
			checked
			{
				if (!flag)
				{
					throw ErrorFactory.c(Xor.EQ(this), "Two parameters are required.", new object[0]);
				}
				// The description promises 1 or 0, and those two strings travel with the suffix in
				// the option array; whatever the helper returns is passed back as is.
				string result = EndsWithFunction.helper.Lh(args[0], new string[]
				{
					args[1],
					"1",
					"0"
				});
				return result;
			}
		}
	}
}
